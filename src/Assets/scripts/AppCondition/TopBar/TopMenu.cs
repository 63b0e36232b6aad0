/*
 * Runs the top menu button, which opens and closes a menu list panel built from the
 * TopMenu_MenuList prefab. The menu_mode field moves from DISABLE to OPEN when a tap creates the
 * panel and starts an iTween scale-in. It becomes ENABLE when the tween's completion callback
 * runs, or after a notification dialog is confirmed, and goes back to DISABLE when
 * TopMenuList_Button_PushBack destroys the panel. While the panel scales in, GUI input is turned
 * off and the area view is deactivated. Outside code can subscribe to open and close through
 * duplicate-free Action lists.
 */
using UnityEngine;
using System;

public class TopMenu : EL_Singleton<TopMenu>
{
	public enum MENU_MODE {
		DISABLE=0,
		OPEN,
		ENABLE,
	};
	GameObject TopMenuList_Obj;
	TopMenuList TopMenuList;
	/// <summary>
	/// Tapped while DISABLE, the button opens the panel; in any other mode the same tap closes it.
	/// </summary>
	TopMenu.MENU_MODE menu_mode;
	GameObject TopMenuButton_EF;
    /// <summary>
    /// True from the start of the scale-in tween until OnMenuList_CompleteHandler runs.
    /// </summary>
    private bool m_isScalingList = false;
    private Action m_onOpenMenuHandler;
    private Action m_onCloseMenuHandler;

    public bool IsScalingList {
        get {
            return m_isScalingList;
        }
    }

	protected override void Initialize()
	{

	}

	void Start () {
		// On 16:9 Android screens the whole menu is shifted up by 30 units.
		if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9){
			this.transform.Translate(Vector3.up * 30);	
		}
	}
	
	void Update () {

	}

	public TopMenu.MENU_MODE GetMenuMode(){
		return menu_mode;
	}

    /// <summary>
    /// Called by name through iTween's "oncomplete" once the panel reaches full height. GUI input
    /// is turned back on first, so the dialog and the list can take taps.
    /// </summary>
    private void OnMenuList_CompleteHandler()
    {
        m_isScalingList = false;
        EL_Singleton<EX2D_GUIController>.I.enable = true;

        PlayersStatus pStatus = PlayersStatus.GetInstance();
        int complete = pStatus.GetCompleteFriendMove();
        // The one-time friend-button notice takes priority. Menu_mode stays OPEN until the user
        // confirms the dialog, and the tutorial finger is not shown on this pass.
        if (pStatus.needNotificationFriendMoveFlag && complete == 0)
        {
            Utils.ShowSimpleOkDialog(GameString.GetString("FRIEND_BUTTON_MOVE_NOTIFICATION"), () =>
            {
                pStatus.SetCompleteFriendMove();
                // After confirming, the sweep-line effect on the menu button is removed, if one
                // exists.
                SweepLineController sweepLineController = TopMenuManager.GetInstance().Menu.GetComponent<SweepLineController>();
                if (sweepLineController != null)
                {
                    GameObject.Destroy(sweepLineController);
                }
                menu_mode = TopMenu.MENU_MODE.ENABLE;
            });
            return;
        }

        if (TopMenuList != null)
        {
            TopMenuList.InvokeMenuFinger();
        }
        menu_mode = TopMenu.MENU_MODE.ENABLE;
    }

	private void TopMenuButton_EF_CompleteHandler()
	{
	}
	
	private void OnReleased(Vector3 dest)
	{
	}

    private void OnMenuList(EX2D_Button button)
    {
        if (menu_mode == TopMenu.MENU_MODE.DISABLE)
        {
            menu_mode = TopMenu.MENU_MODE.OPEN;
            // Any earlier panel is destroyed before a new one is built, so only one list exists at
            // a time.
            GameObject.Destroy(TopMenuList_Obj);
            TopMenuList = null;
            TopMenuList_Obj = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenu_MenuList"));
            TopMenuList_Obj.transform.parent 		= transform;
            TopMenuList_Obj.transform.position 		= new Vector3(TopMenuList_Obj.transform.position.x
                                                                    , TopMenuList_Obj.transform.position.y
                                                                    , -420);
            // The panel starts at one tenth of its prefab height, and the tween scales it to ten
            // times that. For example, a y scale of 1 starts at 0.1 and tweens back to 1.0 over
            // 0.5 seconds.
            TopMenuList_Obj.transform.localScale 	= new Vector3(TopMenuList_Obj.transform.localScale.x
                                                                    , TopMenuList_Obj.transform.localScale.y * 0.1f
                                                                    , TopMenuList_Obj.transform.localScale.z);
            TopMenuList 							= TopMenuList_Obj.GetComponent<TopMenuList>();
            iTween.ScaleTo(TopMenuList_Obj, iTween.Hash("y", TopMenuList_Obj.transform.localScale.y * 10
                , "time", 0.5f
                , "oncomplete", "OnMenuList_CompleteHandler"
                , "oncompletetarget", this.gameObject
                ));

            EventPortalManager manager = EventPortalManager.GetInstance();
            if (manager != null)
            {
                EventPortalUI portalUI = manager.GetPortalUI();
                if (portalUI != null)
                {
                    portalUI.AdjustScrollCameraDepthForDisplaying(false);
                }
            }

            if (m_onOpenMenuHandler != null)
            {
                m_onOpenMenuHandler();
            }

            AreaManager am = AreaManager.GetInstance();
            if( am != null )
            {
                am.SetActive( false );
            }

            // GUI input stays off during the tween and is turned back on in
            // OnMenuList_CompleteHandler.
            EL_Singleton<EX2D_GUIController>.I.enable = false;
            m_isScalingList = true;
        }
        else
        {
            TopMenuList_Button_PushBack();

            AreaManager am = AreaManager.GetInstance();
            if( am != null )
            {
                am.SetActive( true );
            }
        }
    }

	/// <summary>
	/// Shared close path, also called by TopMenuList buttons. Close subscribers run before the
	/// panel is destroyed. Destroying the panel runs TopMenuList.OnDestroy, which turns swipe input
	/// back on.
	/// </summary>
	public void TopMenuList_Button_PushBack()
    {
        if (m_onCloseMenuHandler != null)
        {
            m_onCloseMenuHandler();
        }

        EventPortalManager manager = EventPortalManager.GetInstance();
        if (manager != null)
        {
            EventPortalUI portalUI = manager.GetPortalUI();
            if (portalUI != null)
            {
                portalUI.AdjustScrollCameraDepthForDisplaying(true);
            }
        }

        GameObject.Destroy(TopMenuList_Obj);
		menu_mode = TopMenu.MENU_MODE.DISABLE;
	}

    public void AddOpenMenuHandler(Action onOpen)
    {
        AddHandler(ref m_onOpenMenuHandler, onOpen);
    }

    public void RemoveOpenMenuHandler(Action onOpen)
    {
        // RemoveHandler reads the invocation list without a null check, so an empty handler
        // returns here.
        if (m_onOpenMenuHandler == null)
        {
            return;
        }

        RemoveHandler(ref m_onOpenMenuHandler, onOpen);
    }

    public void AddCloseMenuHandler(Action onClose)
    {
        AddHandler(ref m_onCloseMenuHandler, onClose);
    }

    public void RemoveCloseMenuHandler(Action onClose)
    {
        if (m_onCloseMenuHandler == null)
        {
            return;
        }

        RemoveHandler(ref m_onCloseMenuHandler, onClose);
    }

    /// <summary>
    /// Adds method only when an equal delegate is not already in the invocation list. A handler
    /// registered twice therefore still runs once per event.
    /// </summary>
    private void AddHandler(ref Action handler, Action method)
    {
        if (handler != null)
        {
            foreach (Delegate existHandler in handler.GetInvocationList())
            {
                if (method.Equals(existHandler))
                {
                    return;
                }
            }
        }

        handler = (Action)Delegate.Combine(handler, method);
        return;
    }

    /// <summary>
    /// Requires handler to be non-null. It removes the delegate only when it is found, and nothing
    /// changes when it is absent.
    /// </summary>
    private void RemoveHandler(ref Action handler, Action method)
    {
        foreach (Delegate existHandler in handler.GetInvocationList())
        {
            if (method.Equals(existHandler))
            {
                handler = (Action)Delegate.Remove(handler, method);
                break;
            }
        }
    }
}
