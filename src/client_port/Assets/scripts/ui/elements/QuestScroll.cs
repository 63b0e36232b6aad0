/*
 * Builds and scrolls the quest list for the current stage. Setup picks the quest data for the
 * current difficulty mode, creates one row per visible quest under the swipe root, and records
 * each row and its position in StageManager's shared lists. A nested controller moves the swipe
 * root each frame from a speed set by swipes, brakes it, and clamps it to a range based on the
 * total row height; Update passes the normalized position to the scroll bar. Touches are mapped
 * into the viewport of a dedicated list camera and raycast to find rows and buttons. Switching
 * difficulty closes the list, destroys and rebuilds the rows, then reopens it.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestScroll : MonoBehaviour
{

	public const float QUEST_ITEM_OFFSETX = 530.0f;
	/// <summary>
	/// Local y of the first row; each later row is placed lower than this.
	/// </summary>
	public const float QUEST_LIST_OFFSETY = -55.0f;
	/// <summary>
	/// Vertical step between rows. Quest rows also add their own variable text height to this step;
	/// talk-only rows do not.
	/// </summary>
	public const float QUEST_LINE_HEIGHT = 97.5f;
	
    /// <summary>
    /// Inertial scroller for the swipe root. Its speed is set from swipe input, loses m_brake each
    /// SWIPE update, and the root's y is clamped to [m_swipeMin, m_swipeMax].
    /// </summary>
    private class QuestScrollListCtrl
    {
        public enum State
        {
            IDLE = 0,
            SWIPE,
            MAX,
        }

        private State m_state;

        private GameObject m_swipeRoot;

        private float m_swipeMin;
        private float m_swipeMax;
        private float m_swipeMove;
        /// <summary>
        /// Magnitude of the current speed; the sign is kept separately in m_dist as -1 or +1.
        /// </summary>
        private float m_speed;
        private float m_dist;
        
        /// <summary>
        /// Amount subtracted from the speed on every SWIPE update. With speed 10 the root moves 10,
        /// 9, ..., 1, then 0, and the controller returns to IDLE.
        /// </summary>
        private float m_brake = 1.0f;

        public QuestScrollListCtrl(GameObject swipeRoot, float min, float max)
        {
            m_swipeMin = min;
            m_swipeMax = max;
            m_swipeRoot = swipeRoot;
        }

        public State state
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public float speed
        {
            get { return m_speed; }
            set
            {
                // A speed of -12 is stored as m_speed 12 with m_dist -1, so a negative value
                // scrolls downward.
                m_speed = Mathf.Abs(value);
                m_dist = value < 0.0f ? -1.0f : 1.0f;
            }
        }

        public void Update()
        {
            switch (m_state)
            {
                case State.IDLE: break;
                case State.SWIPE: UpdateSwipe(); break;
            }
        }

        /// <summary>
        /// Gives the root's y divided by the range length, for the scroll bar knob. Because
        /// SetupSwipeRange sets min to 0, this runs from 0 to 1: max 200 and y 50 give 0.25. An
        /// empty range returns 0 instead of dividing by zero.
        /// </summary>
        public float GetSwipeRange()
        {
            if (m_swipeMax == m_swipeMin)
            {
                return 0f;
            }
            return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
        }

        private void UpdateSwipe()
        {
            if (m_swipeRoot != null)
            {
                var pos = m_swipeRoot.transform.localPosition;

                // The move for this frame uses the speed before braking is applied.
                m_swipeMove = m_speed;
                m_speed -= m_brake;

                //画面スワイプの値を代入
                float tmp = pos.y + (m_swipeMove * m_dist);
                // Clamps y into [min, max]. If max is below min, Min then Max leaves y at min, so
                // a short list cannot scroll.
                tmp = Mathf.Max(m_swipeMin, Mathf.Min(tmp, m_swipeMax));
                m_swipeRoot.transform.localPosition = new Vector3(pos.x, tmp, pos.z);

                // Once the step has decayed to about zero, the controller stops so Update no
                // longer moves the root.
                if (m_swipeMove < 0.001f)
                {
                    m_swipeMove = 0.0f;
                    m_state = State.IDLE;
                }
            }
        }
    }

	[SerializeField]
	protected GameObject m_scrollListRoot;

	[SerializeField]
	protected ScrollBarCtrl m_scrollBarRoot;

	[SerializeField]
	public GameObject m_swipeRoot;
    private QuestScrollListCtrl m_swipeListCtrl;

    private float m_swipeMin;
    private float m_swipeMax;
    /// <summary>
    /// Top margin, added to the content height when SetupSwipeRange computes the scroll limit.
    /// </summary>
    [SerializeField] private float LIST_TOP_SPACE = -80.0f;
    /// <summary>
    /// Row height; four of these are subtracted from the content height, so the first four rows'
    /// worth of height never needs scrolling.
    /// </summary>
    [SerializeField] private float LIST_HEIGHT = 87.5f;
    /// <summary>
    /// When true, OnSwipe ignores input. It is set after a quest or talk row is pressed and while
    /// the scroll bar is hidden; Setup clears it.
    /// </summary>
    private bool m_swipeBlock;

	[SerializeField]
	private Camera m_scrollListCamera;

	[SerializeField]
	protected GameObject m_WindowObj;
	[SerializeField]
	protected exSpriteBorder m_BgTexture;
	[SerializeField]
	protected exSprite m_BgLeftTexture;
	[SerializeField]
	protected exSprite m_BgRightTexture;
	[SerializeField]
	protected exSprite m_HelperTitleTexture;

	/// <summary>
	/// Quest lists keyed by difficulty mode. More than one key shows the mode switch button.
	/// </summary>
	private Dictionary<DifficultyMode, ArrayList> questDataDict = new Dictionary<DifficultyMode,ArrayList>();

	/// <summary>
	/// Gates OnTouch. It stays false while the list is rebuilt for a mode switch and after a
	/// clear-deck button press, until Setup, ReOpenList or SetActiveQuestListMenu sets it again.
	/// </summary>
	private bool m_pressEnable;

	private MemoreisScriptList.OnCloseCompleteDelegate m_onPressedTalkScriptAction;
	/// <summary>
	/// Whether the clear-deck buttons are currently shown; OnPressClearDeckButton toggles it.
	/// </summary>
	private bool m_isShowClearDeckButton = false;
	/// <summary>
	/// Clear-deck buttons, each a child of its quest row, so they are destroyed along with the
	/// rows.
	/// </summary>
	private List<GameObject> m_clearDeckObjectList = new List<GameObject>();

	[SerializeField]
	private GameObject scrollViewTop;
	[SerializeField]
	private GameObject scrollViewBottom;

	private QuestListMenu m_QuestListMenu;
	public GameObject SubmissionInfoButton;
	private bool isExistSubmission = false;

    /// <summary>
    /// Destroys every row held in StageManager's shared lists and empties both lists.
    /// SwitchQuestListByMode calls it before ReSetup so old rows do not stay under the swipe root.
    /// </summary>
    private void Clear()
    {
    	var stageManager = EL_Singleton<StageManager>.GetInstance();
        foreach (var data in stageManager.stageQuestList)
        {
            if (data == null)
                continue;
            
            Destroy(data);
        }
        stageManager.stageQuestList.Clear();
        stageManager.stageQuest_pos.Clear();
    }
    
    /// <summary>
    /// Rebuilds from the current stage data and reuses the talk callback stored by the last Setup.
    /// </summary>
    public void ReSetup()
    {
    	if(m_QuestListMenu != null){
        	m_QuestListMenu.ResetCenterIcon();
		 }
        Setup(
        	EL_Singleton<GameManager>.GetInstance().GetCurrentStageData(),
            m_onPressedTalkScriptAction);
    }

    /// <summary>
    /// Resets scroll and input state, settles the difficulty mode, recreates the menu, then lays
    /// out rows from the top. Rows and positions go into new StageManager lists in display order.
    /// The scroll range comes from the height used.
    /// </summary>
    public void Setup(StageData stage_data, MemoreisScriptList.OnCloseCompleteDelegate onPressedTalkScriptAction)
    {
        m_swipeBlock = false;
        m_pressEnable = true;
        m_onPressedTalkScriptAction = onPressedTalkScriptAction;
        
        m_scrollListRoot.transform.localScale = Vector3.one;
            
        // Returns the list to its top position, keeping x and z.
        m_swipeRoot.transform.localPosition = new Vector3(
        	m_swipeRoot.transform.localPosition.x,
        	0.0f,
        	m_swipeRoot.transform.localPosition.z);

        EL_Singleton<GameManager>.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);
        SetQuestListMenuActive(false);

		SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);
		isExistSubmission = false;

        var stageManager = EL_Singleton<StageManager>.GetInstance();
        var gameManager = EL_Singleton<GameManager>.GetInstance();
		this.questDataDict = gameManager.GetQuestDataDictByMode();
		// The user's chosen mode is used when the data has it; otherwise Normal is used. isInit
		// true makes SwitchDifficultyMode skip the rebuild coroutine, because rows are built
		// below.
		if (this.questDataDict.ContainsKey (gameManager.GetUserDifficultyMode())) {
			gameManager.SetCurrentDifficultyMode (gameManager.GetUserDifficultyMode());
		}
		if (!this.questDataDict.ContainsKey (gameManager.GetCurrentDifficultyMode ())) {
			var isReflectArea = stage_data.stageType != (int)AreaData.STAGE_TYPE.EX; 
			this.SwitchDifficultyMode (DifficultyMode.Normal, true, false, isReflectArea);
		}
		// Needed here because the isInit path of SwitchDifficultyMode does not recolor.
		this.SwitchTextureColorByMode(gameManager.GetCurrentDifficultyMode());

		var questList = this.CurrentQuestDataList;
        stageManager.stageQuestList = new List<GameObject>();
        stageManager.stageQuest_pos = new List<Vector2>();

		this.CreateQuestListMenu();
		this.m_clearDeckObjectList = new List<GameObject> ();
		// Loaded once and shared by every CreateClearDeckButton call in the loop.
		var clearDeckObject = Resources.Load ("Prefabs/ClearDeck/ClearDeckButton");
		this.m_QuestListMenu.SetupClearDeckButton(
			this.OnPressClearDeckButton,
			this.SetActiveQuestListMenu,
			this.CheckCurrentClearDeckButtonState
		);

		var questPrefab = (GameObject)Resources.Load("Prefabs/Stage/StageQuest");
		int count = questList.Count;
        float offsetY = QUEST_LIST_OFFSETY;
        // Quests with state 0 are skipped without a row, but the index i passed to rows still
        // counts them.
        for (int i = 0; i < count; i++)
        {
            QuestData data = (QuestData)questList[i];
            if (data.state == 0)
    			continue;
			
            if (data.isExistSubMission)
            {
				isExistSubmission = true;
            }

            Vector2 pos = new Vector2 (0, offsetY);
            // Talk-only quests get a talk list row in place of a StageQuest row, and they never
            // get a clear-deck button.
            if (data.onlyTalkFlg == 1)
            {
                var talkObj = (GameObject)Instantiate (Resources.Load("Prefabs/Memoirs/MemoreisScriptListWithNew"));
                Transform talkTr = talkObj.transform;
                talkTr.parent = m_swipeRoot.transform;
                talkTr.localPosition = new Vector3(0.0f, pos.y, -10.0f);
                talkTr.localScale = Vector3.one;

                MemoreisScriptList script_list = talkObj.GetComponent<MemoreisScriptList>();
                script_list.OpenNormal(i, (QuestData)questList[i], onPressedTalkScriptAction);

                offsetY -= QUEST_LINE_HEIGHT;

                stageManager.stageQuestList.Add(talkObj);
                stageManager.stageQuest_pos.Add(pos);
            }
            else
            {
                var obj = (GameObject)Instantiate (questPrefab);
                Transform tr = obj.transform;
                tr.parent = m_swipeRoot.transform;
                tr.localPosition = new Vector3(0.0f, pos.y, -10.0f);
                tr.localScale = Vector3.one;

                StageQuest unit = obj.GetComponent<StageQuest>();
                unit.SetQuestInfo(i, stage_data, data);
                
                // Example: with offsetY -55 and an extra text height of 20, the next row goes at
                // -55 - 117.5 = -172.5.
                offsetY -= QUEST_LINE_HEIGHT + data.GetVariableTextSpaceHeight();

                stageManager.stageQuestList.Add(obj);
                stageManager.stageQuest_pos.Add(pos);
                if (data.OpenClearDeck ()) {
                    CreateClearDeckButton (data, clearDeckObject, obj.transform);
                }
            }
		}
		this.m_QuestListMenu.SetActiveClearDeckButton (this.m_clearDeckObjectList.Count > 0);
		
		// offsetY ends negative, so its absolute value is the total laid-out height. Three plain
		// rows give 55 + 3 × 97.5 = 347.5.
		this.SetupSwipeRange(Mathf.Abs(offsetY));
    }
    
    /// <summary>
    /// The Dictionary indexer throws if the current mode is not a key. Setup tries to make it one
    /// before reading this.
    /// </summary>
    public ArrayList CurrentQuestDataList
    {
    	get{
    		return this.questDataDict[EL_Singleton<GameManager>.I.GetCurrentDifficultyMode()];
    	}
    }

    /// <summary>
    /// Places the list camera below this object by its orthographic size, so the top of the
    /// camera's view lines up with the object. Then it limits the camera's viewport to the band
    /// between the top and bottom markers as seen by the UI camera. For example, top 0.8 and bottom
    /// 0.2 give a rect at y 0.2 with height 0.6.
    /// </summary>
    public void Initialize()
    {
    	m_scrollBarRoot.Initialize(-1f);
        m_scrollListCamera.transform.position = transform.position + new Vector3(0f, -m_scrollListCamera.orthographicSize, 0f);

		var uiCam = EL_Singleton<GameManager>.GetInstance().UICamera;
		float scrollViewTopBorder, scrollViewBottomBorder, camHeightRate;
		var pos = uiCam.WorldToViewportPoint (this.scrollViewTop.transform.position);
		scrollViewTopBorder = pos.y;
		scrollViewBottomBorder = uiCam.WorldToViewportPoint (this.scrollViewBottom.transform.position).y;
		camHeightRate = scrollViewTopBorder - scrollViewBottomBorder;
		this.m_scrollListCamera.rect = new Rect (0, scrollViewBottomBorder, 1, camHeightRate);
    }

    void Update()
    {
        if (m_swipeListCtrl != null)
        {
            m_swipeListCtrl.Update();
            // The knob follows the list every frame, whether it moves by inertia or by a reset.
            m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
        }
    }
    
    /// <summary>
    /// The maximum is the content height plus top space minus four rows. With the defaults, a
    /// height of 347.5 gives 347.5 - 80 - 350 = -82.5, so there is no scrolling and the bar is
    /// hidden. A height of 800 gives 370.
    /// </summary>
    public void SetupSwipeRange(float rangeHeight = 0f)
    {
        m_swipeMin = 0f;
        m_swipeMax = rangeHeight + LIST_TOP_SPACE - 4f * LIST_HEIGHT;
        m_swipeListCtrl = new QuestScrollListCtrl(m_swipeRoot, m_swipeMin, m_swipeMax);
        m_scrollBarRoot.gameObject.SetActive (m_swipeMax > 0f);
    }

    /// <summary>
    /// Turns the touch into a 0 to 1 position inside the hit collider's rectangle and uses it as a
    /// viewport point of the list camera. This treats the collider as covering that camera's view.
    /// It then raycasts to find what was pressed. It uses m_swipeListCtrl, which Setup creates.
    /// </summary>
    private void OnTouch(TouchCollision.TouchParam param)
    {
        if (m_pressEnable == false)
            return;

		Vector3 pos = param.pos;
		Vector3 coll_pos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f);
		Vector3 coll_size_pos_min = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f) - new Vector3(param.hitColl.width/2, param.hitColl.height/2, 0f);
		Vector3 coll_size_pos_max = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f) + new Vector3(param.hitColl.width/2, param.hitColl.height/2, 0f);
		
		Vector2 worldSize = new Vector2(coll_size_pos_max.x-coll_size_pos_min.x, coll_size_pos_max.y-coll_size_pos_min.y);
		// Offset from the collider centre in half-widths, from -1 to 1. A touch on the right edge
		// gives 1, which the next step maps to 1; the centre maps to 0.5.
		Vector2 pos_viewRate = new Vector2((pos.x - coll_pos.x)/(worldSize.x/2), (pos.y - coll_pos.y)/(worldSize.y/2));
		// 0~1の間に変換
		pos_viewRate = (pos_viewRate + Vector2.one)/2;
		pos.x = pos_viewRate.x;
		pos.y = pos_viewRate.y;

		// Gives the ray origin a depth based on the camera's z and near clip plane.
		pos.z = m_scrollListCamera.transform.position.z - m_scrollListCamera.nearClipPlane;
        Ray ray = m_scrollListCamera.ViewportPointToRay(pos);
        RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 1000f))
        {
			// The clear-deck button sits on the hit collider's parent. Pressing one stops
			// scrolling and turns off m_pressEnable, so later touches are ignored until something
			// re-enables it.
			var clearDeckButton = hit.collider.gameObject.transform.parent.gameObject.GetComponent<ClearDeckButton> ();
			if(clearDeckButton != null){
				this.m_swipeListCtrl.speed = 0.0f;
				this.m_pressEnable = false;
                this.m_swipeListCtrl.state = QuestScrollListCtrl.State.IDLE;
				clearDeckButton.OnPressedButton (null);
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			}
			
            // A collider named TalkBG marks a talk-only row; its parent holds the
            // MemoreisScriptList.
            if (hit.collider.name == "TalkBG")
            {
				m_swipeBlock = true;
				this.m_swipeListCtrl.speed = 0.0f;
                this.m_swipeListCtrl.state = QuestScrollListCtrl.State.IDLE;
                MemoreisScriptList script_list = hit.collider.gameObject.transform.parent.gameObject.GetComponent<MemoreisScriptList>();
                script_list.OnPressedBG(null);
            }
            else
            {
                GameObject obj = hit.collider.gameObject;
                EX2D_Button button = obj.GetComponent<EX2D_Button>();
                // A quest press needs both an EX2D_Button on the hit object and a StageQuest on
                // its parent.
                StageQuest quest = obj.transform.parent.gameObject.GetComponent<StageQuest>();
                if (button != null && quest != null)
                {
					m_swipeBlock = true;
                    this.m_swipeListCtrl.speed = 0.0f;
                    this.m_swipeListCtrl.state = QuestScrollListCtrl.State.IDLE;
                    quest.OnQuestPressed(button);
                }
            }
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
        }
        else
        {
            this.m_swipeListCtrl.speed = 0.0f;
            this.m_swipeListCtrl.state = QuestScrollListCtrl.State.IDLE;
        }
    }

    private void OnSwipe(TouchCollision.MoveParam param)
    {
        if (m_swipeListCtrl != null && !m_swipeBlock)
        {
            // Each swipe event restarts inertia from this frame's vertical move, replacing any
            // speed left over.
            this.m_swipeListCtrl.speed = param.curMove.y;
            this.m_swipeListCtrl.state = QuestScrollListCtrl.State.SWIPE;
        }
    }
    
    public float GetScrolledLength()
    {
    	return this.m_swipeRoot.transform.localPosition.y;
    }
    
    /// <summary>
    /// Hiding the bar also resets the swipe root to the origin and blocks swiping. Showing it again
    /// follows the same rule as SetupSwipeRange.
    /// </summary>
    public void SetScrollBarRootActive(bool active)
    {
        if (active)
        {
            m_scrollBarRoot.gameObject.SetActive(m_swipeMax > 0f);
        }
        else
        {
            m_scrollBarRoot.gameObject.SetActive(false);
            m_swipeRoot.transform.localPosition = Vector3.zero;
        }
        
        m_swipeBlock = !active;
    }
    
    /// <summary>
    /// Tweens only the y scale of the list and the scroll bar, unfolding them vertically; CloseList
    /// folds them to 0.
    /// </summary>
    public void OpenList(float time)
    {
        iTween.ScaleTo(m_swipeRoot, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
    }

    public void CloseList(float time)
    {
        iTween.ScaleTo(m_swipeRoot, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
	}

	/// <summary>
	/// Creates the menu only once and then reparents it under the window. Without a window object
	/// it does nothing and leaves the menu null.
	/// </summary>
	private void CreateQuestListMenu()
	{
		if (this.m_WindowObj == null) {
			return;
		}

		if (this.m_QuestListMenu == null) {
			var obj = (GameObject)Instantiate (Resources.Load("Prefabs/Quest/QuestListMenu"));
			this.m_QuestListMenu = obj.GetComponent<QuestListMenu> ();
		}
		this.m_QuestListMenu.transform.parent = this.m_WindowObj.transform;
		if(this.isSacredEventArea()){
			// The menu's z depends on whether the area is a sacred event area.
			this.m_QuestListMenu.transform.localPosition = new Vector3(0f, -365f, -30f);
		}else{
			this.m_QuestListMenu.transform.localPosition = new Vector3(0f, -365f, -170f);
		}
		this.m_QuestListMenu.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void SetQuestListMenuActive(bool active)
	{
		if (active && this.m_QuestListMenu == null) {
			this.CreateQuestListMenu ();
		}
		
		if (this.m_QuestListMenu != null) {
			if (active) {
				this.m_QuestListMenu.SetupSubMissionInfoButton (this.SwitchDisplaySubmissionInfo);
				this.m_QuestListMenu.SetupSwitchModeButton (
					EL_Singleton<GameManager>.GetInstance ().GetCurrentDifficultyMode (),
					this.questDataDict.Keys.ToArray (),
					null,
					SwitchDifficultyMode,
					SwitchModeButton.Direction.UP
				);
			}
			this.m_QuestListMenu.SetActiveSubMissionInfoButton (active && this.isExistSubmission);
			this.m_QuestListMenu.SetActiveSwitchModeButton (
				active && this.questDataDict.Count > 1);
			// Hiding the menu while clear-deck buttons are shown hides them and clears the flag,
			// so the next toggle starts from hidden.
			if(!active && m_isShowClearDeckButton)
			{
				m_isShowClearDeckButton = false;
				this.SetActiveClearDEckButton(active);
			}
			this.m_QuestListMenu.SetActiveClearDeckButton (
				active && this.m_clearDeckObjectList.Count > 0
			);
		}
	}

	private bool isSacredEventArea()
	{
		var areaData = EL_Singleton<GameManager>.GetInstance ().GetCurrentAreaData ();
		if (areaData == null) {
			return false;
		}
		// Counts as a sacred area only when an AreaManager instance is also valid.
		if (areaData.eventAreaType == (int)AreaData.AREA_EVENT_TYPE.SACRED_WOLRD && EL_Singleton<AreaManager>.IsValid()) {
			return true;
		}
		return false;
	}

	private void SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE value)
	{
		if (this.m_QuestListMenu != null) {
			this.m_QuestListMenu.SetDisplaySubMissionMode (value);
		}
	}

	/// <summary>
	/// Menu callback that switches every StageQuest row to its main, condition or reward display.
	/// Talk rows have no StageQuest and are skipped.
	/// </summary>
	private void SwitchDisplaySubmissionInfo(Consts.SUBMISSION_MODE displaySubmissionMode)
	{
		var stageManager = EL_Singleton<StageManager>.GetInstance();
        foreach (var obj in stageManager.stageQuestList)
        {
			var stageQuest = obj.GetComponent<StageQuest> ();
			if (stageQuest != null) {
				switch (displaySubmissionMode) {
				case Consts.SUBMISSION_MODE.NORMAL:
					stageQuest.RequestDisplayMainInfo ();
					break;
				case Consts.SUBMISSION_MODE.SUBMISSION_TASK:
					stageQuest.RequestDisplaySubmissionCondition ();
					break;
				case Consts.SUBMISSION_MODE.SUBMISSION_REWARD:
					stageQuest.RequestDisplaySumissionReward ();
					break;
				}
			}
		}
	}

	public void RestoreDisplayMainInfo()
	{
		// Returns early when the menu is already in normal mode; with no menu it goes on.
		if ((this.m_QuestListMenu != null) && (this.m_QuestListMenu.GetDisplaySubMissionMode () == Consts.SUBMISSION_MODE.NORMAL)) {
						return;
				}
		if (this.isExistSubmission) {
			var stageManager = EL_Singleton<StageManager> .GetInstance ();
			foreach (var obj in stageManager.stageQuestList) {
				var stageQuest = obj.GetComponent<StageQuest> ();
				if (stageQuest != null) {
					stageQuest.RequestDisplayMainInfo ();
				}
			}
			this.SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);
		}
	}

	/// <summary>
	/// Entry point for the menu's mode button: counts as a user choice, rebuilds the list and
	/// updates the area icons.
	/// </summary>
	private void SwitchDifficultyMode(DifficultyMode newMode)
	{
		this.SwitchDifficultyMode (newMode, false, true, true);
	}

	private void SwitchDifficultyMode(DifficultyMode newMode, bool isInit, bool isUserTrigger, bool isReflectArea)
	{
		var gameManager = EL_Singleton<GameManager>.GetInstance();
		// In a sacred event area, the mode is handled by that area manager and nothing here is
		// changed or rebuilt.
		if (this.isSacredEventArea()) 
		{
			var sacredWorldArea = EL_Singleton<AreaManager>.GetInstance() as SacredWorldEventAreaManager;
			sacredWorldArea.ReflectSwichModeToAreaIconsInSacredWorldEvent(newMode);
			return;
		}
		if(isUserTrigger){
			gameManager.SetUserDifficultyMode(newMode);
		}
		gameManager.SetCurrentDifficultyMode (newMode);
		// On init the caller builds rows itself; otherwise the list is rebuilt asynchronously and
		// recolored.
		if (!isInit) {
			StartCoroutine (this.SwitchQuestListByMode ());
			this.SwitchTextureColorByMode(newMode);
		}
		if (isReflectArea) {
			var areaManager = EL_Singleton<AreaManager>.GetInstance ();
			if(areaManager != null){
				areaManager.ReflectSwichModeToAreaIcons(newMode);
			}
		}
	}

	/// <summary>
	/// Blocks touches, folds the list for 0.3 s and waits for that tween. Then it destroys and
	/// rebuilds the rows and hands ReOpenList to StageManager.ReplaceQuestButton as its callback.
	/// </summary>
	IEnumerator SwitchQuestListByMode ()
	{
		this.m_pressEnable = false;
		this.CloseList (0.3f);
		yield return new WaitForSeconds (0.3f);
		this.Clear ();
		this.ReSetup ();
		EL_Singleton<StageManager> .I.ReplaceQuestButton(this.ReOpenList);
	}

	/// <summary>
	/// Unfolds the list, restores touches and menu buttons, then slides each row to local x 0 with
	/// a 0.1 s delay per index. The fourth row starts after 0.3 s.
	/// </summary>
	private void ReOpenList()
	{
		this.OpenList (0.3f);
		if (!this.m_pressEnable) {
			this.m_pressEnable = true;
		}
		this.SetQuestListMenuActive (true);
		var stageManager = EL_Singleton<StageManager> .GetInstance();
		for (int i = 0; i < stageManager.stageQuestList.Count; i++) {
			iTween.MoveTo(stageManager.stageQuestList[i], iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "delay", i * 0.1f, "easetype", iTween.EaseType.linear));
		}
	}

	private void SwitchTextureColorByMode (DifficultyMode mode)
	{
		if(m_BgTexture == null || m_BgLeftTexture == null || m_BgRightTexture == null || m_HelperTitleTexture == null){
			return;
		}

		// The colour table is indexed by the mode's integer value.
		Color modeColor = DifficultyOption.QUEST_LIST_BG_TEX_COLOR [(int)mode];
        m_BgTexture.color = modeColor;
		this.m_BgLeftTexture.color = modeColor;
		this.m_BgRightTexture.color = modeColor;
		this.m_HelperTitleTexture.color = modeColor;
		
		this.m_BgTexture.Commit();
       	this.m_BgLeftTexture.Commit();
		this.m_BgRightTexture.Commit();
		this.m_HelperTitleTexture.Commit();
	}
    
	/// <summary>
	/// Each button starts hidden, 20 units toward the camera in front of its quest row.
	/// </summary>
	private void CreateClearDeckButton(QuestData questData, Object prefab, Transform parent)
	{
		GameObject obj = Instantiate (prefab) as GameObject;
        Transform tr = obj.transform;
        tr.parent = parent;
        tr.localPosition = Vector3.back * 20f;
        obj.SetActive (false);
        this.m_clearDeckObjectList.Add (obj);
        ClearDeckButton button = obj.GetComponent<ClearDeckButton>();
        button.SetQuestIdAndOnPressDelegate(questData, this.OnPressQuestClearDeckButton);
	}

	private void SetActiveClearDEckButton(bool isActive)
	{
		for (int i = 0; i< this.m_clearDeckObjectList.Count; i++) {
			GameObject deckObj = this.m_clearDeckObjectList[i];
			if(deckObj == null){
				continue;
			}
			if(isActive){
				// Scale is reset to one before showing.
				deckObj.transform.localScale = Vector3.one;
			}
			deckObj.SetActive (isActive);
		}
	}

	private void OnPressClearDeckButton()
	{
		if (this.m_clearDeckObjectList == null) {
			return;
		}
		// Toggles visibility of all clear-deck buttons together.
		bool show_flg = !this.m_isShowClearDeckButton;

		this.SetActiveClearDEckButton (show_flg);
		this.m_isShowClearDeckButton = !this.m_isShowClearDeckButton;
	}

	/// <summary>
	/// Given to the menu so it can read whether the buttons are shown.
	/// </summary>
	private bool CheckCurrentClearDeckButtonState()
	{
		return this.m_isShowClearDeckButton;
	}

	private void OnPressQuestClearDeckButton(QuestData questData)
	{
		this.m_QuestListMenu.RequestClearDeckByQuest (questData, true);
	}

	/// <summary>
	/// Also turns off this whole object, which stops Update and so inertial scrolling. The menu
	/// buttons follow the same visibility rules as SetQuestListMenuActive.
	/// </summary>
	public void SetActiveQuestListMenu(bool isActive)
	{
		this.m_pressEnable = isActive;
		this.gameObject.SetActive (isActive);
		if (this.m_QuestListMenu != null) {
			this.m_QuestListMenu.SetActiveSubMissionInfoButton (isActive && this.isExistSubmission);
			this.m_QuestListMenu.SetActiveSwitchModeButton (
				isActive && this.questDataDict.Count > 1);
			this.m_QuestListMenu.SetActiveClearDeckButton (
				isActive && this.m_clearDeckObjectList.Count > 0
			);
		}
	}

	public void SetActiveQuestListMenuOnly(bool isActive) 
	{
		if (this.m_QuestListMenu != null) {
			this.m_QuestListMenu.gameObject.SetActive (isActive);
		}
	}

	public void SetScrollListCameraActive(bool isActive)
	{
		if (this.m_scrollListCamera != null) {
			this.m_scrollListCamera.enabled = isActive;
		}
	}
}
