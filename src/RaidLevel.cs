/*
 * Runs a Unity popup that shows one raid quest's level button, opens a deck selector and asks for
 * confirmation before reporting back to its caller. Open stores the quest data, portal and close
 * callback, builds the level button and tweens the title and window in. When the window tween
 * ends, OnSelectHelperComplete loads deck textures, shows the deck selector and slides the button
 * into place, and then the Yes/No buttons grow and the guard collider is hidden. Yes opens a
 * confirmation dialog, and confirming sets m_pressedYes and scales the whole object shut. No and
 * Back close without confirming, and OnCloseComplete destroys the button and passes m_pressedYes
 * to the callback. iTween calls each oncomplete method by its name on this gameObject, so those
 * names must match the methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidLevel : MonoBehaviour {

	//--- Serialfied Property ----------------

	///title area
	[SerializeField] private GameObject obj_title_level;
	[SerializeField] private SysFontText m_titleText;
	[SerializeField] private GameObject obj_title;
	[SerializeField] private GameObject obj_window;
	[SerializeField] private GameObject obj_questListRoot;
	[SerializeField] private EX2D_Button ButtonYes;
	[SerializeField] private EX2D_Button ButtonNo;
	[SerializeField] private EX2D_Button ButtonBack;
	[SerializeField] private DeckSelector Deck;
	[SerializeField] private GameObject m_confirmDialog;
	[SerializeField] private GameObject m_confirmButtonYes;
	[SerializeField] private GameObject m_confirmButtonNo;

	[SerializeField] private SysFontText m_explainText;
	[SerializeField] private GameObject m_explainNpc;

	[SerializeField] private GameObject m_titleIcon;
	[SerializeField] private GameObject m_normalIcon;
	[SerializeField] private GameObject m_eventIcon;

    [SerializeField] private GameObject m_AnimationGuardCollider;
	
	///quest icon list pos
	static readonly float SELECTED_POS_Y = -70.0f;

	//--- Property ----------------
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	private List<GuildEventQuestList> obj_list;
	private List<Vector2> obj_list_pos;
	private ArrayList m_LevelList;
	private TouchCollision m_levelCol;
	private QuestListManager m_levelList;
	
	private int current_quest_index;
	private QuestDataForEventDungeon current_quest_data;
	
	private	STATE currentState;
	
	private	GameObject	levelObject;
	
	private	RaidPortal	m_RaidPortal;
	private	QuestData	m_QuestData;
	private	bool		m_IsEvent;
    /// <summary>
    /// Set true by No and Back to block repeated presses while the close tween runs; only Open
    /// clears it.
    /// </summary>
    private	bool		m_IsAnimation;
	/// <summary>
	/// Value handed to the close callback; it is true only after the confirmation dialog's Yes, and
	/// Open, ResetFlagAndScale and No clear it.
	/// </summary>
	private	bool		m_pressedYes;

	public bool IsAnimation {
		get {
			return m_IsAnimation;
		}
	}


	/// <summary>
	/// Cleared and set by the deck selector's card tap callbacks, and read back by the deck through
	/// IsEnableToViewCharaStatus.
	/// </summary>
	private bool m_IsEnableToViewCharaStatus = true;
	public void SetViewCharaStatusFlag()
	{
		m_IsEnableToViewCharaStatus = false;
	}
	public void ResetViewCharaStatusFlag()
	{
		m_IsEnableToViewCharaStatus = true;
	}
	public bool IsEnableToViewCharaStatus()
	{
		return m_IsEnableToViewCharaStatus;
	}


	//--- Initialize Methods ----------------
	void Awake() {
	}
	
	void Start() {
		// The dialog stays hidden until Yes is pressed, and the guard collider blocks input until
		// the Yes/No buttons finish growing.
		m_confirmDialog.SetActive(false);
        m_AnimationGuardCollider.SetActive(true);
	}

	public void Init(string explainText, Texture2D explainNpc)
	{
		m_explainText.Text = explainText;
		m_explainNpc.renderer.material.mainTexture = explainNpc;
	}
	
	/// <summary>
	/// Reopens after the object was scaled shut: it restores the y scale, rebuilds the level button
	/// and slides it in from x -600 to 0.
	/// </summary>
	public void ResetFlagAndScale() {
	    m_pressedYes = false;

		iTween.ScaleTo(gameObject, iTween.Hash("y", 1.0f, "time", 0.2f, "islocal", true, "easetype"
		                , iTween.EaseType.easeOutQuad));

		InstantiateLevelObject();
		iTween.MoveTo(levelObject, iTween.Hash("x", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}

	public void Open(OnCloseCompleteDelegate handle, bool isEvent, QuestData data, string eventTitle, RaidPortal raidPortal = null) {

		m_RaidPortal = raidPortal;
		m_IsEvent = isEvent;
		m_QuestData = data;
		onCloseCompleteDelegate = handle;

	    m_pressedYes = false;
	    
	    if (m_IsEvent) {
	    	m_eventIcon.SetActive(true);
		    m_normalIcon.SetActive(false);
		} else {
	    	m_eventIcon.SetActive(false);
		    m_normalIcon.SetActive(true);
		}
		m_titleText.Text = eventTitle;

		// The Back button starts off to the left and is tweened to x -181 below.
		ButtonBack.gameObject.transform.localPosition = new Vector3(-400, 226, -5);

		// InstantiateLevelObject reads m_QuestData, m_IsEvent and m_RaidPortal, so they must be
		// assigned first.
		InstantiateLevelObject();

		Deck.gameObject.SetActive(false);
        m_AnimationGuardCollider.SetActive(true);

		m_IsAnimation = false;
		
		gameObject.transform.localScale = Vector3.one;
		// The title grows from zero and the window grows from a flat y scale, both over 0.2s; only
		// the window's tween chains into OnSelectHelperComplete.
		obj_title.transform.localScale = Vector3.zero;
		obj_window.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(obj_title, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(obj_window, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnSelectHelperComplete", "oncompletetarget", gameObject));
		iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", -181.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));

		Deck.SetForceNotToOpenStatusView(false);
		ResetViewCharaStatusFlag();
	}

	private void InstantiateLevelObject() {
    	if (levelObject != null) {
    		GameObject.Destroy(levelObject);	    	
    	}

		// The prefab depends on whether the quest has a raid submission; both are expected to
		// carry a RaidLevelButton component.
		if (m_QuestData.isExistRaidSubmission) {
	    	levelObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidLevelButton"));
		} else {
			levelObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidLevelButtonBasis"));
		}

	    var t = levelObject.transform;
	    t.parent = obj_window.transform;
	    t.localPosition = new Vector3(-600.0f, SELECTED_POS_Y, -2.0f);
	    t.localScale = Vector3.one;
	    t.localRotation = Quaternion.identity;

	    var raidList = levelObject.GetComponent<RaidLevelButton>();
	    raidList.SetData(m_QuestData, m_IsEvent, null);
	    raidList.SetRaidPortalForSubmission(m_RaidPortal);
	    // The button's collider is turned off so taps on it do nothing in this popup.
	    levelObject.collider.enabled = false;
	    
	    var levelButtonTransforms = levelObject.GetComponentsInChildren<Transform>();
	    if (levelButtonTransforms != null) {
		    // GetComponentsInChildren includes the root, so the button and all of its children
		    // move to the QuizUI layer.
		    int uiLayer = LayerMask.NameToLayer("QuizUI");
		    foreach ( var transform in levelButtonTransforms )
		    {
				transform.gameObject.layer = uiLayer;	   	
		    }
		}
	}

	private void OnPressedLevelList(int result) {
		    
		// A non-negative result is taken as a quest index; a negative one closes the popup with
		// that result.
		if (result >= 0) {
				current_quest_index = result;
				OpenDialog();
		} else {
			Close(result);
		}
	}

	private void OpenDialog() {
		// For example, with 3 entries and index 1, entry 0 slides right at once, entry 2 after
		// 0.2s, and the selected entry moves to 20 below entry 0's stored y after (3-1)*0.1 =
		// 0.2s, then its tween calls OnOpenListComplete.
		for (int i = 0; i < obj_list.Count; i++) {
			if (i == current_quest_index) {
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("y", obj_list_pos[0].y - 20.0f, "islocal", true, "time", 0.2f, "delay", (obj_list.Count-1)*0.1f
				                              , "easetype", iTween.EaseType.linear, "oncomplete", "OnOpenListComplete", "oncompletetarget", gameObject));
			} else {
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 500, "islocal", true, "time", 0.2f, "delay", i*0.1f
			                                              , "easetype", iTween.EaseType.linear));
			}
   		}
   		
   		// With no entries, the list manager disables its buttons and runs the selection itself,
   		// calling OnOpenListComplete when done.
   		if (obj_list.Count == 0) {
   			m_levelList.SetAllButton(false);
			m_levelList.SelectQuest(OnOpenListComplete, current_quest_index);
		}
		
	}
	
	private void OnOpenListComplete() {
		OnSelectHelperComplete();
	}
	
	///---
	///デッキ選択を開く
	///---
	public void OnSelectHelperComplete() {
		GameManager manager = EL_Singleton<GameManager>.GetInstance();
		// All deck setup waits until the users' small deck textures have loaded.
		manager.LoadAllUserDeckSmallTextures(() => {
			Deck.gameObject.SetActive(true);

			Deck.InitDeck(() => {
				OnOpenDeckComplete();
			}, null, null);

			// The two tap callbacks clear and set the view flag, and the third lets the deck ask
			// whether the status view may open.
			Deck.SetCardTapCallBacks(
				() => {
					SetViewCharaStatusFlag();
				},
				() => {
					ResetViewCharaStatusFlag();
				},
				IsEnableToViewCharaStatus);

			// Yes and No start collapsed in x so OnOpenDeckComplete can grow them once the deck is
			// ready.
			ButtonYes.gameObject.transform.localScale = new Vector3(0, 1, 1);
			ButtonNo.gameObject.transform.localScale = new Vector3(0, 1, 1);
			
			iTween.MoveTo(levelObject, iTween.Hash("x", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
		});
	}

	private void OnOpenDeckComplete() {
	    // Both tweens last 0.1s, so only Yes carries the oncomplete that removes the guard
	    // collider.
	    iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash("x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnYesNoButtonOpenAnimComplete", "oncompletetarget", gameObject));
	    iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash("x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear));
	}

	private void OnYesNoButtonOpenAnimComplete() {
		m_AnimationGuardCollider.SetActive(false);
	}
	
	private void OnExplainComplete() {
		m_levelList.OpenList(0.2f);
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1.0f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnQuestWindowComplete"
		                , "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Unlike No and Back, this does not check m_IsAnimation; it blocks the card status view and
	/// covers the portal while the dialog is up.
	/// </summary>
	public void OnPressedYes(EX2D_Button button) {
		if(Deck!=null) {
			Deck.SetForceNotToOpenStatusView(true);
		}
		if (m_RaidPortal != null) {
			m_RaidPortal.setActiveCover(true);
		}
		m_confirmDialog.SetActive(true);
		m_confirmDialog.transform.localScale = new Vector3(1,0,1);
		iTween.ScaleTo(m_confirmDialog, iTween.Hash("y", 1, "time", 0.2f));
	}
	
	public void OnPressedNo(EX2D_Button button) {

		// The press is ignored while closing, while a card status view is open or while the deck
		// is moving.
		if( m_IsAnimation )
			return;

		if (Deck != null) {
			if (Deck.IsOpenCardStatusView) {
				return;
			}

			if (Deck.isMoving) {
				return;
			}

			Deck.SetForceNotToOpenStatusView(true);
			Deck.lockDeck = true;
		}
		m_IsAnimation = true;
		m_pressedYes = false;
		Close(0);
	}

	private void OnBackButton(EX2D_Button button) {

		if( m_IsAnimation )
			return;


		if (Deck != null) {
			if (Deck.IsOpenCardStatusView) {
				return;
			}

			if (Deck.isMoving) {
				return;
			}

			Deck.SetForceNotToOpenStatusView(true);
			Deck.lockDeck = true;
		}
		m_IsAnimation = true;
		// Back collapses only the window, not the whole object; its tween ends in OnCloseDeck,
		// which runs the same finishing step.
		CloseWindow(-1);
	}

	private void OnPressedConfirmYesButton(EX2D_Button button) {
		// Must be set before the close tween ends so OnCloseComplete reports true.
		m_pressedYes = true;
		Close(0);
		CloseConfirmDialog();
	}

	private void OnPressedConfirmNoButton(EX2D_Button button) {
		// Undoes what OnPressedYes set, so the deck and portal are usable again.
		Deck.SetForceNotToOpenStatusView(false);
		if (m_RaidPortal != null) {
			m_RaidPortal.setActiveCover(false);
		}
		CloseConfirmDialog();
	}

	private void CloseConfirmDialog() {
		iTween.ScaleTo(m_confirmDialog, iTween.Hash("y", 0, "time", 0.2f, "oncomplete", "OnCompleteCloseConfirmDialog", "oncompletetarget", gameObject));
	}

	private void OnCompleteCloseConfirmDialog() {
		m_confirmDialog.SetActive(false);
	}

	private void CloseWindow(int result) {
		// iTween passes oncompleteparams to OnCloseDeck, so result reaches OnCloseComplete.
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseDeck"
		                , "oncompletetarget", gameObject, "oncompleteparams", result));
		
	}

	private void OnCloseDeck(int result) {
		OnCloseComplete(result);
	}

	private void OnCloseComplete(int result) {
		// When Yes was confirmed the portal's scroll camera is disabled; otherwise its depth is
		// adjusted for showing it again.
		if(null != m_RaidPortal) {
			if(m_pressedYes) {
				m_RaidPortal.EnableScrollCamera(false);
			}
			else {
				m_RaidPortal.AdjustScrollCameraDepthForDisplaying(true);
			}
		}

        // Cleared so the next Open or ResetFlagAndScale builds a new button.
        GameObject.Destroy(levelObject);
        levelObject = null;
        if (onCloseCompleteDelegate != null) {
        	onCloseCompleteDelegate(m_pressedYes);
        }
	}

	public void OnBeforeQuestConfirm() {
		Deck.lockDeck = true;
    	QuestConfirm();
	}

	private void QuestConfirm() {
	    // The step handler ignores all of its arguments, so zero, nulls and false are passed.
	    this.OnEventDungeonStepComplete(0, null, null, null, null, null, null, false, false);
	}

	/****** 連続戦闘ダンジョンクエスト関数 ******/
	private void OnEventDungeonStepComplete(
		int resultu,
		QuestStepData data,
		System.Collections.ArrayList _userDeckDataList,
		System.Collections.ArrayList _quiz,
		UserStatusData userStatusData,
		UserStatusData helpUserStatusData,
		UserCardData helperLeaderCard,
		bool isHelperFollow,
		bool isHelperFollower) {

	    Close(current_quest_index);
	}

	private void OnQuestConfirmComplete() {
		Deck.lockDeck = false;
	}

	/****** デッキNo返却 ******/
	public int getDeckNo() {

		// Deck number currently chosen in the deck selector.
		return Deck.currentDeckNo;
	}

	private void Close(int result) {
		// Collapses the whole popup in y over 0.3s; result goes to OnCloseComplete, which ignores
		// it.
		iTween.ScaleTo(gameObject, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseComplete"
		                , "oncompletetarget", gameObject, "oncompleteparams", result));
	}

	private void OnConfirmCollision(){
	}

	/// <summary>
	/// Receives m_pressedYes when the popup has finished closing.
	/// </summary>
	public delegate void OnCloseCompleteDelegate(bool pressedYES);


	private enum STATE {
		OPEN,
		SELECT,
		SELECT_QUEST,
		LIST_MOVE,
		SELECT_HELPER,
		PREPARATION,
		CONFIRM,
		BEFORE_CONFIRM,
		CLOSE
	}
}
