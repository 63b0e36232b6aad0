/*
 * Root singleton of the evidence screen. On creation it lifts the menu mask, spawns the
 * evidence-list and sketch-map UI managers as children, and shows the list tab. A single bottom
 * button toggles between the two tabs. SwitchTab swaps the title and button sprites and shows one
 * child manager while hiding the other. It also steps the UI tutorial: each step sets the area
 * manager's tutorial state, plays the talk entry indexed by that state, and then places a finger
 * cursor. The back button destroys the object, and OnDestroy runs the registered callback and
 * restores the mask.
 */
using UnityEngine;

public class KonyEvidenceManager : EL_Singleton<KonyEvidenceManager>
{
	public enum STATE
	{
		NONE = -1,

		EVIDENCE_LIST = 0,
		SKETCH_MAP,

		MAX,
	}

	public enum OBJ_TYPE
	{
		UNDEFINED = -1,

		// Go to EvidenceList Dialog
		EVIDENCE = 0,
		WITNESS ,

		// Go to SketchMap Dialog
		CORNER,
		TABLE,
		MEMBER,

		MAX,
	}

	[SerializeField] private exSprite m_UIButtonSprite = null;
	[SerializeField] private exSprite m_TitleLabelSprite = null;
	[SerializeField] private GameObject m_backButtonObj = null;
	private KonyEventAreaManager konyAreaMgr;

	private const int Z_POS = -410;

	/// <summary>
	/// Places the evidence list manager 37 units below this root.
	/// </summary>
	private const int EVIDENCE_LIST_MANAGER_POS_Y = -37;
	
	/// 現在のUIの種類
	private STATE m_state = STATE.NONE;
	private void SetState(STATE _s) {
		m_state = _s;
	}
	public STATE State {
		get {
			return m_state;
		}
	}
	public bool IsEvidenceListUIMode()
	{
		return State == STATE.EVIDENCE_LIST;
	}
	public bool IsSketchMapUIMode()
	{
		return State == STATE.SKETCH_MAP;
	}
	
	private System.Action m_onDestroyCallback;
	public void SetDestroyCallback(System.Action _act) {
		m_onDestroyCallback = _act;
	}
	
	/// <summary>
	/// Guards the bottom button and the back button against re-entry.
	/// </summary>
	private bool m_buttonTapped = false;
	public void SetLock()
	{
		m_buttonTapped = true;
	}
	public void ResetLock()
	{
		m_buttonTapped = false;
	}
	public bool IsLocked
	{
		get
		{
			return m_buttonTapped;
		}
	}
		
	protected override void Initialize()
	{
		SetState(STATE.NONE);
		
		// いきなりマスクがかかるので、強制的に外す
		if (EL_Singleton<FaderManager>.IsValid())
		{
			EL_Singleton<FaderManager>.I.FadeOut_MaskingMenu();
		}

		// Without an area manager the screen destroys itself. OnDestroy then still restores the
		// menu mask.
		if (!EL_Singleton<AreaManager>.IsValid())
		{
			Object.Destroy(this.gameObject);
			return;
		}
		konyAreaMgr = EL_Singleton<AreaManager>.I as KonyEventAreaManager;

		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceListUIManager"));
		Transform transform = go.transform;
		transform.parent = this.transform;
		transform.localPosition = new Vector3(0f, (float)EVIDENCE_LIST_MANAGER_POS_Y, -1f);
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		transform.localScale = Vector3.one;

		go = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Event/Kony/KonySketchMapUIManager"));
		transform = go.transform;
		transform.parent = this.transform;
		transform.localPosition = Vector3.back;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		transform.localScale = Vector3.one;

		// With the state still NONE this switches to EVIDENCE_LIST. Both child managers are
		// created above so that SwitchTab can reach them through their singletons.
		OnUIButtonPressed();

		// Tutorial start: unless the state is already OPEN_DETAIL_DIALOG, set it, play its talk,
		// then point at the first witness tile.
		if (konyAreaMgr.IsUITutorial && konyAreaMgr.TutorialState != KonyEventAreaManager.TUTORIAL_STATE.OPEN_DETAIL_DIALOG)
		{
			konyAreaMgr.SetTutorialState(KonyEventAreaManager.TUTORIAL_STATE.OPEN_DETAIL_DIALOG);
			GenerateTalkManager(
				delegate() {
					EL_Singleton<KonyEvidenceListUIManager>.I.SetCursorOnEvidence();
				}
			);
		}
	}

	private void OnDestroy()
	{
		// The callback is cleared after it runs, so it fires at most once.
		if (m_onDestroyCallback != null)
		{
			m_onDestroyCallback();
			m_onDestroyCallback = null;
		}

		// ボタンマスクが戻します
		if (EL_Singleton<FaderManager>.IsValid())
		{
			EL_Singleton<FaderManager>.I.FadeIn_MaskingMenu();
		}
	}

	/// <summary>
	/// The talk entry index is the numeric value of the current TutorialState. With no UI data, no
	/// talk data, or an index outside the list, the completion callback runs immediately. For
	/// example, a state value of 3 with only three entries skips straight to the callback.
	/// </summary>
	public void GenerateTalkManager(System.Action _onTalkComplete)
	{
		if (konyAreaMgr.KonyEviUIData == null)
		{
			_onTalkComplete();
			return;
		}

		KonyTutorialTalkData tutorialTalkData = konyAreaMgr.KonyEviUIData.talkData;
		int listNum = (int)konyAreaMgr.TutorialState;

		if (tutorialTalkData != null && 0 <= listNum && listNum < tutorialTalkData.talkDataList.Count)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));

			Transform transform = go.transform;
			transform.parent = this.transform;
			transform.localPosition = new Vector3(0f, 0f, -10);

			KonyTutorialTalkData.TalkData talk = tutorialTalkData.talkDataList[listNum];
			TalkStoryManager.CreateAndOpen(
				this.gameObject,
				delegate()
				{
					_onTalkComplete();
				},
				talk.TalkImg,
				talk.TalkSound,
				talk.TalkSE,
				talk.TalkText
				);
		}
		else
		{
			_onTalkComplete();
		}
	}

	public void SetCursorOnSketchMapTab()
	{
		// Parents the finger to the bottom button sprite, which is the tab switch button.
		m_fingerIcon = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
		Transform transform = m_fingerIcon.transform;
		transform.parent = m_UIButtonSprite.transform;
		transform.localPosition = new Vector3(0f, 0f, -10);
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	public void DestroyFingerIcon()
	{
		if (m_fingerIcon != null)
		{
			Destroy(m_fingerIcon);
			m_fingerIcon = null;
		}
	}

//
// ButtonEvents
//
	// ボタン切り替え
	public const string TITLE_LABEL_EVIDENCELIST = "txt_ttl_tante";
	public const string TITLE_LABEL_SKETCHMAP = "txt_ttl_kaijo";
	/// <summary>
	/// The bottom button always shows the label of the tab it will switch to, so its sprites are
	/// the opposite of the title's in SwitchTab.
	/// </summary>
	public const string BUTTON_LABEL_EVIDENCELIST = "txt_btn_tante";
	public const string BUTTON_LABEL_SKETCHMAP = "txt_btn_kaijo";
	private GameObject m_fingerIcon;

	/// <summary>
	/// 下部にあるボタンクリック。
	/// </summary>
	private void OnUIButtonPressed()
	{
		if (IsLocked)
		{
			return;
		}
		SetLock();

		// In the tutorial, after the first switch from NONE: a press on the sketch map tab does
		// nothing. A press on the list tab works only at SWITCH_TO_SKETCHMAP, which advances the
		// state to SET_MEMBER and, after its talk, points at a sketch map object.
		if (konyAreaMgr.IsUITutorial && State != STATE.NONE)
		{
			if (State == STATE.SKETCH_MAP)
			{
				ResetLock();
				return;
			}
			if (konyAreaMgr.TutorialState != KonyEventAreaManager.TUTORIAL_STATE.SWITCH_TO_SKETCHMAP)
			{
				ResetLock();
				return;
			}
			konyAreaMgr.SetTutorialState(KonyEventAreaManager.TUTORIAL_STATE.SET_MEMBER);
			GenerateTalkManager(
				delegate() {
					EL_Singleton<KonySketchMapUIManager>.I.SetCursorOnObject();
				}
			);
		}

		// Toggle: NONE or SKETCH_MAP goes to the list, and the list goes to the sketch map.
		if(State == STATE.NONE || State == STATE.SKETCH_MAP)
		{
			SetState(STATE.EVIDENCE_LIST);
		}
		else if(State == STATE.EVIDENCE_LIST)
		{
			SetState(STATE.SKETCH_MAP);
		}
		
		SwitchTab();
		
		ResetLock();

		// Removes this manager's finger after every switch, including the one pointing at the tab.
		DestroyFingerIcon();
	}

	/// <summary>
	///  戻るボタンをクリック
	/// </summary>
	public void OnBackButtonPressed()
	{
		if (IsLocked)
		{
			return;
		}
		// During the tutorial the back button is ignored until END_TUTORIAL.
		if (konyAreaMgr.IsUITutorial && konyAreaMgr.TutorialState != KonyEventAreaManager.TUTORIAL_STATE.END_TUTORIAL)
		{
			return;
		}
		SetLock();

		SetState(STATE.NONE);
		
		// Destroying the root also destroys the child UI managers parented to it and triggers
		// OnDestroy.
		Object.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// 各UIオブジェクトのタブを切り替える
	/// </summary>
	private void SwitchTab()
	{
		// With the state NONE neither branch runs, so nothing changes.
		if (IsEvidenceListUIMode())
		{
			Utils.ReplaceSpriteByName(m_TitleLabelSprite, TITLE_LABEL_EVIDENCELIST);
			Utils.ReplaceSpriteByName(m_UIButtonSprite, BUTTON_LABEL_SKETCHMAP);
			if (EL_Singleton<KonyEvidenceListUIManager>.IsValid())
			{
				EL_Singleton<KonyEvidenceListUIManager>.I.SetVisible();
			}
			if (EL_Singleton<KonySketchMapUIManager>.IsValid())
			{
				EL_Singleton<KonySketchMapUIManager>.I.SetInvisible();
			}
		}
		else if (IsSketchMapUIMode())
		{
			Utils.ReplaceSpriteByName(m_TitleLabelSprite, TITLE_LABEL_SKETCHMAP);
			Utils.ReplaceSpriteByName(m_UIButtonSprite, BUTTON_LABEL_EVIDENCELIST);
			if (EL_Singleton<KonyEvidenceListUIManager>.IsValid())
			{
				EL_Singleton<KonyEvidenceListUIManager>.I.SetInvisible();
			}
			if (EL_Singleton<KonySketchMapUIManager>.IsValid())
			{
				EL_Singleton<KonySketchMapUIManager>.I.SetVisible();
			}
		}
	}
}
