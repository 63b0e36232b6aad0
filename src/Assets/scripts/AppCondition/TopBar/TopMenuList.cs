/*
 * Builds and drives the contents of the top menu list panel that TopMenu creates. Start places the
 * buttons at positions from FixButtonParam, hides or greys out features that are not available,
 * and adds the present, message, shop-crystal and option "new" markers. Each button handler first
 * disables every button, then opens a scene, web notification, dialog or overlay, and turns the
 * buttons back on from that screen's close callback, or right away when the screen opens
 * synchronously. Swipe input is turned off for the panel's lifetime and turned back on in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TopMenuList : MonoBehaviour {
	/// <summary>
	/// Local z used for the shop, option and login-quiz overlays, which are placed under this
	/// panel's grandparent.
	/// </summary>
	private const float CONFIG_POS_Z = -450;
	
	/// <summary>
	/// The values up to FRIEND index m_ButtonPosition. MAX is used as the list capacity.
	/// </summary>
	public enum BUTTON {
		INFOMATION,
		STATUS,
		PRESENT,
		SHOP,
		OPTION,
		HELP,
		SERIAL,
		LOGIN_QUIZ_REWARD,
		FRIEND,
		MAX,
	};
	
	public GameObject MenuSetContainer;
	GameObject option_obj;		// オプション画面
	
	public GameObject ListPresent;	
	public EX2D_Button button_back;
	public EX2D_Button button_infomation;
	public EX2D_Button button_status;
	public EX2D_Button button_present;
	public EX2D_Button button_shop;
	public EX2D_Button button_option;
	public EX2D_Button button_help;
	public EX2D_Button button_serial;
	public EX2D_Button button_loginQuizReward;
	public EX2D_Button button_friend;
	

	[SerializeField]
	private exSprite[] crystalBadge;

	[SerializeField]
	private exSprite crystalBadgeRight;

	[SerializeField]
	private exSprite m_optionNewIcon;
	    
	/// <summary>
	/// Filled by FixButtonParam in BUTTON order, and must be set before Start reads from it.
	/// </summary>
	private List<Vector3> m_ButtonPosition= null;

	private bool mIsEnableSerialCode;
	
	GameObject m_finger;
	
	/// <summary>
	/// Picks one of two grids. When a serial code or login quiz button is visible, the grid is
	/// taller and includes a bottom row. Serial sits at x 110 beside the login quiz button, or at x
	/// 0 when that button is hidden. Otherwise both extra slots are (0,0,0) because neither button
	/// is shown.
	/// </summary>
	private void FixButtonParam()
	{
		mIsEnableSerialCode = CheckRegisterAction.IsEnableSerialCode();
		if(mIsEnableSerialCode || ShouldShowLoginQuizBtn){
			m_ButtonPosition = new List<Vector3>((int)TopMenuList.BUTTON.MAX);
			m_ButtonPosition.Add(new Vector3(-110, 235, 0));
			m_ButtonPosition.Add(new Vector3(110, 235, 0));
			
			m_ButtonPosition.Add(new Vector3(-110, 105, 0));
			m_ButtonPosition.Add(new Vector3(110, 105, 0));
			
			m_ButtonPosition.Add(new Vector3(-110, -25, 0));
			m_ButtonPosition.Add(new Vector3(110, -25, 0));
			
			m_ButtonPosition.Add(new Vector3(ShouldShowLoginQuizBtn?110:0, -270, 0));		
			m_ButtonPosition.Add(new Vector3(-110, -270, 0));		
			m_ButtonPosition.Add(new Vector3(-110, -155, 0));
		}else{
			m_ButtonPosition = new List<Vector3>((int)TopMenuList.BUTTON.MAX);
			m_ButtonPosition.Add(new Vector3(-110, 195, 0));
			m_ButtonPosition.Add(new Vector3(110, 195, 0));
			
			m_ButtonPosition.Add(new Vector3(-110, 65, 0));
			m_ButtonPosition.Add(new Vector3(110, 65, 0));
			
			m_ButtonPosition.Add(new Vector3(-110, -65, 0));
			m_ButtonPosition.Add(new Vector3(110, -65, 0));
			
			m_ButtonPosition.Add(new Vector3(0, 0, 0));		
			m_ButtonPosition.Add(new Vector3(0, 0, 0));		
			m_ButtonPosition.Add(new Vector3(-110, -195, 0));
		}
	}
	
	void Start () {
		FixButtonParam();
				
		PlayersStatus player = PlayersStatus.GetInstance();
		
		// The present count badge is added only when there is at least one present.
		if (player.PresentNum > 0) {
			GameObject obj_badge = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
			obj_badge.transform.parent = ListPresent.transform;
			obj_badge.transform.localPosition = new Vector3(-90f, 40f, -1f);
			obj_badge.transform.localScale = Vector3.one;
			obj_badge.GetComponent<Badge>().SetNumber(player.PresentNum, 99);
		}
		
		// Swipe is disabled for this object while the menu exists. OnDestroy passes true to
		// restore it.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);	

		this.button_infomation.transform.localPosition 	= m_ButtonPosition[(int)BUTTON.INFOMATION];
		this.button_status.transform.localPosition 		= m_ButtonPosition[(int)BUTTON.STATUS];
		this.button_present.transform.localPosition 	= m_ButtonPosition[(int)BUTTON.PRESENT];
		this.button_shop.transform.localPosition 			= m_ButtonPosition[(int)BUTTON.SHOP];
		this.button_option.transform.localPosition 		= m_ButtonPosition[(int)BUTTON.OPTION];
		this.button_help.transform.localPosition 			= m_ButtonPosition[(int)BUTTON.HELP];
		this.button_serial.transform.localPosition 		= m_ButtonPosition[(int)BUTTON.SERIAL];
		this.button_serial.gameObject.SetActive(mIsEnableSerialCode);
		
		this.button_loginQuizReward.transform.localPosition 	= m_ButtonPosition[(int)BUTTON.LOGIN_QUIZ_REWARD];
		this.button_loginQuizReward.gameObject.SetActive(ShouldShowLoginQuizBtn);
		
		// フレンド
		this.button_friend.transform.localPosition 		= m_ButtonPosition[(int)BUTTON.FRIEND];
		bool enable = PlayersStatus.GetInstance().IsOpenFriend();
		button_friend.ButtonEnable = enable;
		// The message badge is shown only when the friend feature is open and there are messages.
		// A locked friend button is greyed out below.
		if(enable)
		{
			int MessageTotalNum = PlayersStatus.GetInstance().MessageTotalNum;
			if (MessageTotalNum > 0)
			{
				GameObject obj_badge_frd = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
				obj_badge_frd.transform.parent = this.button_friend.transform;
				obj_badge_frd.transform.localPosition = new Vector3(-90f, 40f, -1f);
				obj_badge_frd.transform.localScale = Vector3.one;
				obj_badge_frd.GetComponent<Badge>().SetNumber(MessageTotalNum, 99);
			}
		}
		exSprite[] exSprites = this.button_friend.GetComponentsInChildren<exSprite>();
		if(exSprites != null && exSprites.Length > 0)
		{
			for(int i = 0; i < exSprites.Length; i++)
			{
				exSprites[i].color = (enable == false) ? Color.gray : Color.white;
			}
		}
		SetCrystalBadge();

		// The option "new" icon shows when any relevant option tutorial flag is still 0. Flags for
		// features that can be switched off count only while that feature is enabled.
		bool isOptionNew = false;
		isOptionNew |= player.GetOptionTutorial_QuestButton() == 0;
		isOptionNew |= player.GetOptionTutorial_QualityButton() == 0 && player.IsEnabledQualitySettings;
		isOptionNew |= player.GetOptionTutorial_EasyQuizButton() == 0 && player.IsEnabledEasyQuizMode;
        isOptionNew |= player.GetOptionTutorial_SelectGenre() == 0 && player.IsEnableSelectGenre();
        isOptionNew |= player.GetOptionTutorial_ReleaseAllArea() == 0 && player.IsEnableReleaseAllArea();
        isOptionNew |= player.GetOption_SameEvolMaterialAllocationButton() == 0;
        m_optionNewIcon.gameObject.SetActive(isOptionNew);
        // The render camera and Commit are set only when the icon is visible.
        if (m_optionNewIcon.gameObject.activeSelf)
        {
            m_optionNewIcon.renderCamera = GameManager.GetInstance().UICamera;
            m_optionNewIcon.Commit();
        }
	}
	
	/// <summary>
	/// Called by TopMenu after the scale-in finishes. Any existing finger is destroyed first, so
	/// repeated calls never stack. A new finger is added to the friend button only during the
	/// FRIEND tutorial, and only when the friend scene is not already the next scene.
	/// </summary>
	public void InvokeMenuFinger()
	{
		Utils.SafeDestroy(ref m_finger);
		Consts.TUTORIAL_ID finger = PlayersStatus.GetInstance().GetTutorialId();
		if(finger == Consts.TUTORIAL_ID.FRIEND &&
			GameManager.GetInstance().GetNextScene() != GameManager.SceneState.FRIEND_MAIN)
		{
			m_finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			m_finger.transform.parent = this.button_friend.transform;
			m_finger.transform.localPosition = new Vector3(0f, 0f, -5f);
		}
	}

	/// <summary>
	/// shopStatus from 1 to crystalBadge.Length picks the single sprite at index shopStatus-1 and
	/// shows the right badge. For example, a status of 2 with 3 sprites enables only
	/// crystalBadge[1]. A status of 0, a negative status or one past the end hides them all.
	/// </summary>
	private void SetCrystalBadge()
	{
		if (this.crystalBadge != null&& this.crystalBadge.Length > 0) {
			int serverShopStatus = PlayersStatus.GetInstance().shopStatus;
			if (serverShopStatus > 0 && serverShopStatus <= this.crystalBadge.Length) {
				for (int i=0; i<this.crystalBadge.Length; ++i) {
					int index = serverShopStatus-1;
					if (i == index) {
						this.crystalBadge[i].enabled = true;
					} else {
						this.crystalBadge[i].enabled = false;
					}
				}
				this.crystalBadgeRight.enabled = true;
			} else {
				for (int i=0; i<this.crystalBadge.Length; ++i) {
					this.crystalBadge[i].enabled = false;
				}
				this.crystalBadgeRight.enabled = false;
			}
		}
	}

	private void OnDestroy()
	{
		// The option overlay is parented outside this panel, so it is destroyed here explicitly.
		if (option_obj != null)
		{
			Destroy(option_obj);
			option_obj = null;
		}

		if (LoginQuizRewardManager.GetInstance() != null)
		{
			GameObject.Destroy(LoginQuizRewardManager.GetInstance().gameObject);
		}
		
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
	}

	void Update () {
	}
	
	private void OnButtonPressed(Vector3 dest)
	{
	}
	
	private void OnButtonMoved(Vector3 dest)
	{
	}
	
	private void OnButtonReleased(Vector3 dest)
	{
	}

	/// <summary>
	/// Buttons come back only when the notification window reports that it has closed.
	/// </summary>
	private void OnInfomationButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"), true);
		NotificationManager.GetInstance().SetCloseCompleteDelegate((result, isChangeScene) => {
			SetButtonEnable(true);
		});
	}
	
	private void OnStatusButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		// Buttons are re-enabled in OnFriendDetailComplete, on both the error path and the success
		// path.
		NetworkRequestManager.GetInstance().requestFriendDetail(AbstractNetworkAction.userId, OnFriendDetailComplete);
	}
	
	private void OnPresentButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.PRESENT_MAIN);
		// The scene change is requested before the menu is closed through TopMenu.
		TopMenu.GetInstance().TopMenuList_Button_PushBack();
	}
	
	private void OnSerialButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.SERIAL_CODE);
		TopMenu.GetInstance().TopMenuList_Button_PushBack();
	}
	
	private void OnShopButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		
		// The shop is parented to this panel's grandparent. Buttons are re-enabled right after the
		// call returns.
		Utils.OpenShop(new Vector3(0f, 0f, CONFIG_POS_Z), null, this.gameObject.transform.parent.parent.gameObject.transform);
		
		SetButtonEnable(true);		
	}
	
	private void OnOptionButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/ConfigLoadskipAdd_v2"));

		Transform option_trans = option_obj.transform;
		option_trans.parent = this.transform.parent.parent;
		option_trans.localPosition = Vector3.forward * CONFIG_POS_Z;
		
		ConfigLoadSkipAdd cfg = option_obj.GetComponent<ConfigLoadSkipAdd>();
		cfg.Init();
		
		// Runs when the option screen completes. It recomputes the "new" icon only while the icon
		// is shown, so this callback can hide the icon but not show it again.
		cfg.onComplete = () => {
			if (m_optionNewIcon.gameObject.activeSelf)
			{
				PlayersStatus pStatus = PlayersStatus.GetInstance();
				bool isOptionNew = false;
				isOptionNew |= pStatus.GetOptionTutorial_QuestButton() == 0;
				isOptionNew |= pStatus.GetOptionTutorial_QualityButton() == 0 && pStatus.IsEnabledQualitySettings;
				isOptionNew |= pStatus.GetOptionTutorial_SelectGenre() == 0 && pStatus.IsEnableSelectGenre();
                isOptionNew |= pStatus.IsEnabledEasyQuizMode;
                isOptionNew |= pStatus.GetOptionTutorial_ReleaseAllArea() == 0 && pStatus.IsEnableReleaseAllArea();
                isOptionNew |= pStatus.GetOption_SameEvolMaterialAllocationButton() == 0;
				m_optionNewIcon.gameObject.SetActive(isOptionNew);
			}
		};
        // The option instance is exposed through GameManager.configInstance.
        GameManager.GetInstance().configInstance = cfg;
		
		SetButtonEnable(true);
	}
	
	private void OnHelpButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/help/list", GameString.GetString("NOTIFY_HELP"), true);
		NotificationManager.GetInstance().SetCloseCompleteDelegate((result, isChangeScene) => {
			SetButtonEnable(true);
		});
	}

	private void OnLoginQuizRewardButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		
		// The overlay is parented to the grandparent at CONFIG_POS_Z. Show receives
		// OnDestroyLoginQuizRewardManager, which turns the buttons back on.
		GameObject loginQuizRewardObj = Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizRewardManager")) as GameObject;
		loginQuizRewardObj.transform.parent = this.gameObject.transform.parent.parent.gameObject.transform;
		loginQuizRewardObj.transform.localPosition = new Vector3(0f, 0f, CONFIG_POS_Z);
		LoginQuizRewardManager.GetInstance().Show(OnDestroyLoginQuizRewardManager);
	}
	
	private void OnFriendButton(EX2D_Button button)
	{
		SetButtonEnable(false);
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
		// Passing null reuses the close path, which closes the menu and reactivates the area view.
		OnCloseButton(null);
	}
	
	private void OnDestroyLoginQuizRewardManager()
	{
		SetButtonEnable(true);
	}

	private void TopMenuList_CompleteHandler()
	{
	}
	
	private void OnMenuSet(EX2D_Button button)
	{
	}
	
	private void OnCloseButton(EX2D_Button button)
	{	
		TopMenu.GetInstance().TopMenuList_Button_PushBack();

		AreaManager am = AreaManager.GetInstance();
		if( am != null )
		{
			am.SetActive( true );
		}
	}

    private void OnFriendDetailComplete(
		int result, UserData userData, UserStatusData userStatusData, 
		ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, 
		bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, 
		int bestGenreId, UserDeckData leaderCardDetail)
	{
		// A negative result means the request failed. The error dialog's callback turns the
		// buttons back on.
		if (result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.DIALOG_TYPE.OK, result
				, (_result) => 
				{
					SetButtonEnable(true);
				}
				);	
		}
		else
		{
			// Loads the ProfileSelf prefab before ProfileManager.Open is called. Closing the
			// profile turns the buttons back on.
			GameObject Profile = Instantiate(Resources.Load("Prefabs/System/ProfileSelf")) as GameObject;
			ProfileManager.GetInstance().Open(PlayersStatus.GetInstance(), GameManager.GetInstance().GetLeaderUserDeckData(), 
			userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing,
			isFollower, pvnRecordDataList, messagePossibility, bestGenreId, () => 
			{
				SetButtonEnable(true);
			}
			);
		}
	}
	
	/// <summary>
	/// When enabling, the serial and friend buttons stay off unless their feature is available. The
	/// login-quiz button is not changed here.
	/// </summary>
	private void SetButtonEnable(bool isEnable)
	{
		button_back.ButtonEnable 			= isEnable;
		button_infomation.ButtonEnable 		= isEnable;
		button_status.ButtonEnable 			= isEnable;
		button_present.ButtonEnable 		= isEnable;
		button_shop.ButtonEnable 			= isEnable;
		button_option.ButtonEnable 			= isEnable;
		button_help.ButtonEnable 			= isEnable;
		button_serial.ButtonEnable 			= mIsEnableSerialCode == true ? isEnable : false;
		
		button_friend.ButtonEnable = PlayersStatus.I.IsOpenFriend() == true ? isEnable : false;
	}

	private bool ShouldShowLoginQuizBtn {
		get {
			return PlayersStatus.GetInstance().IsActiveLoginQuiz && PlayersStatus.GetInstance().IsHoldLoginQuiz;
		}
	}
}
