/*
 * Builds and tears down an event-expansion scene. Initialize parents the manager under the GUI
 * controller, reads the expansion data from the game manager, and adds a child object with the
 * scene component matching the data's extension type. That component's Setup reports back through
 * two callbacks: success shows the return button, hides the menus and fades in, while failure
 * shows an error dialog and moves to the fatal scene. Return, error, software reset and
 * destruction all end in Release, which restores the menus, clears the stored data and destroys
 * this object.
 */
using UnityEngine;

public class EventExpansionSceneManager : EL_Singleton<EventExpansionSceneManager> 
{
	[SerializeField]
	private EX2D_Button m_returnButton;
	[SerializeField]
	exAtlas m_detailCloseAtlas;

	static readonly string DEFAULT_EVENT_NAME = "EventExpansionScene";
	static readonly string RELOADED2_EVENT_NAME = "Reloaded2";
    static readonly string MARELESS_REVERIE_EVENT_NAME = "MarelessReverie";

    static readonly string EVENT_NAME_SUFFIX = "Base";
	public static void CreateInstance()
	{
		GameObject.Instantiate(Resources.Load("Prefabs/Event/Common/EventExpansionSceneManager"));
	}
	
	EventExpansionSceneBase m_base;

    Transform m_cachedTransform;

    public Transform CachedTransform { get { return m_cachedTransform; } }

    /// <summary>
    /// Parenting and the transform reset happen before the data check, so the manager sits under
    /// the GUI controller even when no data is stored and no scene is built.
    /// </summary>
    protected override void Initialize () 
	{        
		m_cachedTransform = this.transform;
        m_cachedTransform.parent = EX2D_GUIController.I.transform;
        Utils.InitTransform(m_cachedTransform);

		EventExpansionSceneData data = GameManager.I.GetEventExpansionSceneData();
		if (data == null)
		{
			return;
		}

		EventExpansionSceneData.ExtensionType type = data.extensionType;

		m_base = CreateBaseObject(type);

		if (m_base == null)
		{
			return;
		}

		m_base.transform.parent = this.transform;
		m_base.transform.localPosition = Vector3.zero;
		m_base.Setup(OnCompleteBaseSetup, OnErrorExit);
	}

	/// <summary>
	/// The object name is the event name plus the suffix, e.g. RELOADED2 gives "Reloaded2Base"; any
	/// unmatched type keeps the default name.
	/// </summary>
	private static EventExpansionSceneBase CreateBaseObject(EventExpansionSceneData.ExtensionType extensionType)
	{
		string instanceName = DEFAULT_EVENT_NAME;

		switch(extensionType)
		{
		case EventExpansionSceneData.ExtensionType.RELOADED2:
			instanceName = RELOADED2_EVENT_NAME;
			break;
		case EventExpansionSceneData.ExtensionType.MARELESS_REVERIE:
			instanceName = MARELESS_REVERIE_EVENT_NAME;
			break;
		}
        
		var baseObj = new GameObject(instanceName + EVENT_NAME_SUFFIX);

		return AddEventComponent(ref baseObj, extensionType);
	}

	/// <summary>
	/// Returns null for any extension type other than the two handled, which makes Initialize stop
	/// before calling Setup.
	/// </summary>
	private static EventExpansionSceneBase AddEventComponent(ref GameObject baseObj, EventExpansionSceneData.ExtensionType extensionType)
	{
		EventExpansionSceneBase ret = null;

		switch(extensionType)
		{
		case EventExpansionSceneData.ExtensionType.RELOADED2:
			ret = baseObj.AddComponent<Reloaded2ExpansionScene>();
			break;
		case EventExpansionSceneData.ExtensionType.MARELESS_REVERIE:
			ret = baseObj.AddComponent<MarelessReverieExpansionScene>();
			break;
		}
		return ret;	
	}

	void OnCompleteBaseSetup()
	{
		EX2D_GUIController.I.PushBackButton(m_returnButton);

		GameManager.I.ActiveTopMenu(false);
		GameManager.I.ActiveBottomMenu(false);

		FaderManager.I.FadeIn_Master();
	}

	public void SetReturnButtonLocalPosition(Vector3 pos)
	{
		m_returnButton.transform.localPosition = pos;
	}

	public exAtlas GetDetailCloseAtlas()
	{
		return m_detailCloseAtlas;
	}
	
	/// <summary>
	/// The scene change and Release wait until the dialog is dismissed.
	/// </summary>
	void OnErrorExit()
	{
		DialogManager.GetInstance().InvokeCommonErrorDialog(DialogManager.TYPE_OK, -1, (int _result) =>
		{
			GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
			Release();
		});
	}

	/// <summary>
	/// m_base is set to null after its release, so a later call such as the one from OnDestroy does
	/// not release the child scene again.
	/// </summary>
	void Release()
	{
		if (m_base != null)
		{
			m_base.Release();
			m_base = null;
		}

		FaderManager.I.ResetForceDisableUpdateFlag();

		GameManager.I.ActiveTopMenu(true);
		GameManager.I.ActiveBottomMenu(true);
		
		GameManager.I.SetEventExpansionSceneData(null);
		Destroy(gameObject);
	}

    public void OnSoftwareReset()
    {
        Release();
        GameManager.I.ResetBackFromDeckData();
        GameManager.I.reOpenEventDungeonIndex = -1;
        PlayersStatus.GetInstance().isLastOpenTalkQuest = false;
    }

	/// <summary>
	/// Release runs inside the fade-out callback, so the scene is torn down only once the fade
	/// completes.
	/// </summary>
	void OnClickReturn()
	{
		FaderManager.GetInstance().FadeOut_Master(() =>
		{
			GameManager.GetInstance().ChangeAreaScene(true);
			Release();
		});
	}

	void OnDestroy()
	{
		Release();
	}
}
