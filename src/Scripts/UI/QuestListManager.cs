/*
 * Builds and drives a vertically scrolling list of quest rows: event quests, raid rows,
 * talk-script stories, memoir and dungeon entries. It instantiates row prefabs under a swipe root,
 * stacking them downward from a base y, and converts the final y into a scroll range for the
 * nested QuestListCtrl. Each frame, Update advances that controller's glide and mirrors its
 * position on the scroll bar. Touches are raycast through the list camera to whichever row
 * component was hit. Difficulty-mode switching, the submission and clear-deck menu, and
 * select/cancel slide animations all work on m_questObjList, so a caller runs Setup before any
 * Set*Data method and then OpenList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestListManager : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_questListRoot = null;
	[SerializeField]
	protected ScrollBarCtrl m_scrollBarRoot = null;
	[SerializeField]
	protected GameObject m_swipeRoot = null;
	[SerializeField]
	protected Camera m_questListCamera = null;
	
	protected ResizeCamera m_ResizeCamera = null;
	protected GameObject m_WindowObj = null;
	protected exSpriteBorder m_BgTexture = null;
	protected exSprite m_HelperTitleTexture = null;

	/// <summary>
	/// Rows in build order; with no massive-raid data, entry i matches quest index i, followed by
	/// story rows and the story line. Index-based methods such as SelectQuest depend on this order.
	/// </summary>
	protected List<GameObject> m_questObjList = new List<GameObject>();
	private List<GameObject> m_storyList = new List<GameObject>();
	private List<GameObject> m_clearDeckObjectList = new List<GameObject>();
	
	/// <summary>
	/// Toggle state for the per-row clear-deck buttons; OnPressClearDeckButton flips it and
	/// SetQuestListMenuActive(false) resets it.
	/// </summary>
	private bool m_isShowClearDeckButton = false;


	private GuildEventQuestPictBook m_pictBook;

	/// <summary>
	/// Inertial vertical scroller: it moves the swipe root by a decaying per-frame step, clamped to
	/// [min, max], until the step runs out.
	/// </summary>
	public class QuestListCtrl
	{
		public enum State
		{
			IDLE,
			SWIPE,
			MAX
		};

		private State m_state;
		private GameObject m_swipeRoot;
		private float m_swipeMin;
		private float m_swipeMax;
		private float m_swipeMove;
		private float m_speed;
		private float m_dist;
		/// <summary>
		/// Amount removed from the step each frame, so a glide started at speed 5 moves 5+4+3+2+1 =
		/// 15 units over five frames, then goes idle.
		/// </summary>
		private float m_brake = 1f;

		public QuestListCtrl(GameObject swipeRoot, float min, float max)
		{
			m_swipeMin = min;
			m_swipeMax = max;
			m_swipeRoot = swipeRoot;
		}

		public State state
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
			}
		}

		/// <summary>
		/// The setter splits a signed swipe delta into magnitude and direction. For example, -6
		/// stores speed 6 and m_dist -1, so the list glides down.
		/// </summary>
		public float speed
		{
			get
			{
				return m_speed;
			}
			set
			{
				m_speed = Mathf.Abs(value);
				m_dist = value < 0f ? -1f : 1f;
			}
		}

		public void Update()
		{
			switch (m_state)
			{
				case State.SWIPE:
					UpdateSwipe();
					break;
			}
		}

		/// <summary>
		/// Returns scroll progress as localPosition.y / (max - min), e.g. y 73.5 with range 0..147
		/// gives 0.5. It returns 0 when the range is empty, which avoids dividing by zero.
		/// </summary>
		public float GetSwipeRange()
		{
			if(m_swipeMax == m_swipeMin)
			{
				return 0f;
			}

			return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
		}

		/// <summary>
		/// Called only in SWIPE state; it applies the current speed, then decreases it by the brake
		/// for the next frame.
		/// </summary>
		private void UpdateSwipe()
		{
			if (m_swipeRoot != null)
			{
				Vector3 pos = m_swipeRoot.transform.localPosition;
				m_swipeMove = m_speed;
				m_speed -= m_brake;

				float y = pos.y + m_swipeMove * m_dist;
				// Clamps into [m_swipeMin, m_swipeMax]; when max is below min (short list),
				// Mathf.Max wins and the root stays at min, 0.
				y = Mathf.Max(m_swipeMin, Mathf.Min(y, m_swipeMax));

				m_swipeRoot.transform.localPosition = new Vector3(pos.x, y, pos.z);

				// Stops once the applied step drops below 0.001, putting the controller back to
				// IDLE so Update does nothing more.
				if (m_swipeMove < 0.001f)
				{
					m_swipeMove = 0f;
					m_state = State.IDLE;
				}
			}
		}
	}

	/// <summary>
	/// Layout constants in the swipe root's local units: rows start at LIST_BASE_Y and move down by
	/// a per-row height that depends on the row type.
	/// </summary>
	protected static readonly float BASE_POS_Y = 223.75f;
	protected static readonly float LIST_RIGHT = 0f;
	protected static readonly float LIST_LEFT = -1000f;
	protected static readonly float LIST_BASE_Y = -43.75f;
	public static readonly float LIST_HEIGHT = 97.5f;
	protected static readonly float MASSIVERAID_LIST_HEIGHT = 140f;
	protected static readonly float LIST_DUNGEON_HEIGHT = 89.5f;
	protected static readonly float LIST_TOP = 110f;
	protected static readonly float LIST_BOTTOM = -440f;
	protected static readonly float SELECTED_POS_Y = -43.75f;
	protected static readonly float LIST_STORY_HEIGHT = 80f;
	/// <summary>
	/// The pict book sits above the first row, in this object's space rather than the swipe root's,
	/// so it does not scroll with the list.
	/// </summary>
	protected static readonly Vector3 EVENT_PICTBOOK_POS = new Vector3(LIST_RIGHT, 233.75f, 210f);

	private float m_swipeMin;
	private float m_swipeMax;
	/// <summary>
	/// Recreated by every SetupSwipeRange call; it stays null until a Set*Data method has run, so
	/// Update skips it before then.
	/// </summary>
	protected QuestListCtrl m_swipeListCtrl = null;
	/// <summary>
	/// When true, OnSwipe ignores drags. It is set when a row is pressed, and cleared by Setup,
	/// SetEnableScroll and CancelQuestComplete.
	/// </summary>
	protected bool m_swipeBlock = false;
	/// <summary>
	/// When false, OnTouch only lets GuildEventQuestList rows react to their background, and other
	/// buttons ignore presses.
	/// </summary>
	protected bool m_pressEnable = false;
	/// <summary>
	/// Local y of the selected row, saved before it slides out, so that CancelQuest and
	/// FixQuestPosition can put it back in its slot.
	/// </summary>
	private float m_questSelectPosY;
	private Action m_questSelectComplete = null;
	private Action m_questCancelComplete = null;
	private Action m_questHideComplete = null;
	private GuildEventQuest m_guildEventQuestOwner = null;
	private MemoirsQuest m_memoirsEventQuestOwner = null;
	private Vector3 m_orgQuestListRootPos = Vector3.zero;
	private GuildEventQuestList.OnCloseCompleteDelegate m_onPressedAction;
	private GuildEventQuestTalkScriptList.OnCloseCompleteDelegate m_onPressedTalkScriptAction;
	private GuildEventQuestList.OnCloseCompleteDelegate m_onPressedRaidAction;
	private GuildEventQuestPictBook.OnCloseCompleteDelegate m_onPressedEventPictBookAction;
	private GuildEventQuestMassiveRaidList.OnCloseCompleteDelegate m_onPressedEventMassiveRaidAction = null;
	private Calculator m_Calculator;

	public System.Action OnJoinRoom = null;

	/// <summary>
	/// Quest lists keyed by difficulty mode, taken from GameManager in SetQuestData. Its key count
	/// decides whether the mode switch button is shown.
	/// </summary>
	private Dictionary<DifficultyMode, ArrayList> questDataDict = new Dictionary<DifficultyMode, ArrayList>();


	public Action OnChangeDifficultyMode = null;

	private QuestListMenu m_QuestListMenu = null;
	/// <summary>
	/// Cleared while the pict book is open so background presses on quest rows do nothing; the pict
	/// book close callback sets it again.
	/// </summary>
	protected bool m_questListBGChangeAllowed = true;

	bool isExistSubmission = false;

    public Camera QuestListCamera
    {
        get { return this.m_questListCamera; }
    }

	public List<GameObject> QuestObjList
	{
		get { return m_questObjList; }
	}

	public GuildEventQuest GuildEventQuestOwner
	{
		get { return m_guildEventQuestOwner; }
	}
	
	//---------------------------------------------------------------
	/**
	@brief 初期化
	*/
	//---------------------------------------------------------------
	private void Awake()
	{
		// Captures the designed root position once, so every Initialize offsets from this value
		// instead of stacking BASE_POS_Y on top of earlier calls.
		m_orgQuestListRootPos = m_questListRoot.transform.localPosition;
	}

	public virtual void Initialize()
	{
		m_questListRoot.transform.localPosition = m_orgQuestListRootPos + new Vector3(0f, BASE_POS_Y, 0f);
		m_scrollBarRoot.Initialize(new Vector3(0f, 0f, -1f), new Vector3(0f, -388f, -1f));

		// Compares the UI camera's orthographic size with 400 and shrinks the list camera's
		// viewport by fixed factors of that difference. When the size is 400, the rect is left as
		// it is.
		float offset = GameManager.GetInstance().UICamera.orthographicSize - 400f;
		m_questListCamera.orthographicSize = 230f;
		m_questListCamera.rect = new Rect(m_questListCamera.rect.x, m_questListCamera.rect.y + offset * 0.0010666667f, m_questListCamera.rect.width, m_questListCamera.rect.height - offset * 0.0013333334f);

		// Looks the dialog camera up by name. OnTouch uses its letterbox to narrow the hit rect,
		// and is skipped when the lookup component is missing.
		m_ResizeCamera = GameObject.Find("UICameraDialog").GetComponent<ResizeCamera>();
	}

	/// <summary>
	/// Stores the owner used by raid rows, menu callbacks and RewardTap calls; the SetQuestData,
	/// touch and selection paths need it to be non-null.
	/// </summary>
	public void Initialize(GuildEventQuest guildEventQuestOwner)
	{
		m_guildEventQuestOwner = guildEventQuestOwner;

		Initialize();
	}

	public void Initialize(MemoirsQuest guildEventQuestOwner)
	{
		m_memoirsEventQuestOwner = guildEventQuestOwner;

		Initialize();
    }

    //---------------------------------------------------------------
    /**
	@brief セットアップ
	*/
	//---------------------------------------------------------------
    public virtual void Setup()
	{
		// Clears any existing rows and resets scroll and input flags. Set*Data methods only
		// append, so without this call old rows would remain in the list.
		m_swipeBlock = false;
		m_pressEnable = true;

		if (m_questObjList != null)
		{
			foreach (GameObject p in m_questObjList)
			{
				Destroy(p);
			}

			m_questObjList.Clear();
		}

		if (m_storyList != null)
		{
			foreach (GameObject s in m_storyList)
			{
				Destroy(s);
			}

			m_storyList.Clear();
		}

		// Collapses the list and scroll bar to zero height so OpenList can animate them back to
		// y-scale 1.
		m_questListRoot.transform.localScale = new Vector3(1f, 0f, 1f);
		m_scrollBarRoot.transform.localScale = new Vector3(1f, 0f, 1f);
		m_swipeRoot.transform.localPosition = new Vector3(m_swipeRoot.transform.localPosition.x, 0f, m_swipeRoot.transform.localPosition.z);
	}

	//---------------------------------------------------------------
	/**
	@brief アップデート
	*/
	//---------------------------------------------------------------
	protected virtual void Update()
	{
		// Steps the glide and then updates the scroll bar knob, so it follows the list on every
		// frame that a controller exists.
		if ( m_swipeListCtrl != null)
		{
			m_swipeListCtrl.Update();
			m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
		}
	}

	public Vector3 GetScrollPosition()
	{
		return m_swipeRoot.transform.localPosition;
	}

	public void SetScrollPosition(Vector3 position)
	{
		m_swipeRoot.transform.localPosition = position;
	}

	//---------------------------------------------------------------
	/**
	@brief メモリアルイベントリストのデータセット
	*/
	//---------------------------------------------------------------
	public void SetMemoirsData(List<MemoirsData> list, MemoreisScriptList.OnCloseCompleteDelegate onPressedAction)
	{
		// Memoir rows stack every LIST_DUNGEON_HEIGHT: with 3 rows they sit at -43.75, -133.25 and
		// -222.75, and the final -312.25 gives a negative swipe max, so no scrolling happens.
		float posY = LIST_BASE_Y; // リストの座標
		// Memoir lists hide the quest list menu and reset submission display and background colour
		// to the Normal look.
		SetQuestListMenuActive(false);
		SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);
		isExistSubmission = false;
		SwitchTextureColorByMode(DifficultyMode.Normal);

		for (int i = 0; i < list.Count; i++)
		{
			GameObject list_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Memoirs/MemoreisScriptList"));
			list_obj.transform.parent = m_swipeRoot.transform;
			list_obj.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1f);
			list_obj.transform.localScale = Vector3.one;

			MemoreisScriptList memoires_list = list_obj.GetComponent<MemoreisScriptList>();
			MemoirsData md = list[i];

			memoires_list.Open(i, md.id, md.talkType, md.title, onPressedAction);

			m_questObjList.Add(list_obj);
			posY -= LIST_DUNGEON_HEIGHT;
		}
		SetupSwipeRange(Mathf.Abs(posY));

    }


#region リストセットアップ
	//---------------------------------------------------------------
	/**
	@brief リストのデータセット
	*/
	//---------------------------------------------------------------
	public void SetDungeonData(List<DungeonData> list, GuildEventQuestList.OnCloseCompleteDelegate onPressedAction)
	{
		float posY = LIST_BASE_Y; // リストの座標
		SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);
		isExistSubmission = false;
		SwitchTextureColorByMode(DifficultyMode.Normal);
		// Dungeon lists never show the event pict book, so any pict book left from an earlier
		// quest list is destroyed first.
		if (m_pictBook != null)
		{
			Destroy(m_pictBook.gameObject);
			m_pictBook = null;
		}

		for (int i = 0; i < list.Count; i++)
		{
			GameObject list_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestList"));
			list_obj.transform.parent = m_swipeRoot.transform;
			list_obj.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1f);
			list_obj.transform.localScale = Vector3.one;

			GuildEventQuestList guild_list = list_obj.GetComponent<GuildEventQuestList>();
			guild_list.Open(i, list[i], onPressedAction);

			m_questObjList.Add(list_obj);

			posY -= LIST_DUNGEON_HEIGHT;
		}
		// With 6 dungeon rows posY ends at -580.75, giving swipe max 580.75 - 43.75 - 390 = 147,
		// and the scroll bar is shown.
		SetupSwipeRange(Mathf.Abs(posY));
	}


	/// <summary>
	/// Stores every row callback and the window and texture references used by later SetQuestData()
	/// rebuilds, such as a mode switch. The no-argument overload relies on these being set here
	/// first.
	/// </summary>
	public void SetQuestData(ArrayList list, GuildEventQuestList.OnCloseCompleteDelegate onPressedAction, GuildEventQuestTalkScriptList.OnCloseCompleteDelegate onPressedTalkScriptAction, GuildEventQuestList.OnCloseCompleteDelegate onPressedRaidAction, GuildEventQuestPictBook.OnCloseCompleteDelegate onPressedEventPictBookAction, GuildEventQuestMassiveRaidList.OnCloseCompleteDelegate onPressedEventMassiveRaidAction, GameObject windowObj, exSpriteBorder bgTexture, exSprite helperTitleTexture)
	{
		m_onPressedAction = onPressedAction;
		m_onPressedTalkScriptAction = onPressedTalkScriptAction;
		m_onPressedRaidAction = onPressedRaidAction;
		m_onPressedEventPictBookAction = onPressedEventPictBookAction;
		m_onPressedEventMassiveRaidAction = onPressedEventMassiveRaidAction;
		m_WindowObj = windowObj;
		m_BgTexture = bgTexture;
		m_HelperTitleTexture = helperTitleTexture;
		SetQuestListMenuActive(false);
		isExistSubmission = false;
		SetQuestData();
	}

	/// <summary>
	/// Rebuilds the event quest list for the current difficulty mode. It lays out an optional pict
	/// book, then quest rows or massive-raid rows, then story rows, and sets the scroll range from
	/// the final y.
	/// </summary>
	public void SetQuestData()
	{
		bool isBossBattle = false;
		SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);

		GameManager gm = GameManager.GetInstance();
		questDataDict = gm.GetQuestDataDictByMode();

		// A user-chosen mode wins when it has data. If the current mode still has no data, the
		// code falls back to Normal, and questDataDict must then contain Normal or the lookup
		// below throws.
		if (questDataDict.ContainsKey(gm.GetUserDifficultyMode()))
		{
			gm.SetCurrentDifficultyMode(gm.GetUserDifficultyMode());
		}

		if (!questDataDict.ContainsKey(gm.GetCurrentDifficultyMode()))
		{
			SwitchDifficultyMode(DifficultyMode.Normal, true, false);
		}

		SwitchTextureColorByMode(gm.GetCurrentDifficultyMode());
		var questList = questDataDict[gm.GetCurrentDifficultyMode()];

		// Co-op play keeps only quests whose twMnClQst is above ALL_PLAYER and are not talk-only.
		// Solo play drops quests marked ONLY2P.
		if (GameManager.GetInstance().IsCoop2P())
		{
			questList = SetupCoop2PQuestList(questList);
		} else
		{
			questList = SetupSingleQuestList(questList);
		}

		float posY = LIST_BASE_Y; // リストの座標
		// The menu is created only when m_WindowObj is set; SetupClearDeckButton right after needs
		// it, so this path requires the SetQuestData overload with a window.
		this.CreateQuestListMenu();
		this.DestroyClearDeckButton();
		// Destroyed buttons were dropped from the old list, so a new list starts empty for this
		// build.
		m_clearDeckObjectList = new List<GameObject>();
		UnityEngine.Object clearDeckButtonPrefab = Resources.Load("Prefabs/ClearDeck/ClearDeckButton");
		m_QuestListMenu.SetupClearDeckButton(this.OnPressClearDeckButton, this.SetActiveQuestListMenu, this.CheckCurrentClearDeckButtonState);
		    EventPictBookData pictBook = gm.getEventPictBookData();
        if (pictBook != null)
        {
            if (m_pictBook == null)
            {
                GameObject pictBookObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestPictBook"));
                pictBookObj.transform.parent = this.transform;
                pictBookObj.transform.localPosition = EVENT_PICTBOOK_POS;

                m_pictBook = pictBookObj.GetComponent<GuildEventQuestPictBook>();
            }

            // Starts at zero height like the list root so OpenList grows it. Its close callback
            // re-enables scrolling, presses, background changes and owner reward taps.
            m_pictBook.transform.localScale = new Vector3(1f, 0f, 1f);
            
            m_pictBook.Initialize(pictBook, m_onPressedEventPictBookAction, () => { this.SetEnableScroll(); this.SetAllButton(true); this.m_questListBGChangeAllowed = true; m_guildEventQuestOwner.RewardTap(true); });
            m_pictBook.SetParent(this.m_WindowObj);
            // The pict book takes one LIST_HEIGHT slot, pushing the first quest row down by 97.5.
            posY -= LIST_HEIGHT;
        }

        MassiveRaidEventInfoData data = gm.GetMassiveRaidEventInfoData();
        if (data != null)
        {
            // When massive-raid data exists, it replaces the normal per-quest rows entirely and
            // returns the y below the last raid row.
            posY = this.SetupMassiveRaidList(questList, data, posY);
        } else
        {
            for (int i = 0; i < questList.Count; i++)
            {
                // A default quest row is created first for every quest; special kinds hide it and
                // put a different prefab at the same y.
                GameObject questListObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestList"));
                questListObj.transform.parent = m_swipeRoot.transform;
                questListObj.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1f);
                questListObj.transform.localScale = Vector3.one;

                var quest = (QuestData)questList[i];
                // Talk-only quests show a talk row only while uncleared (clearCount 0), taking
                // LIST_STORY_HEIGHT. A cleared one keeps only the hidden default row and takes no
                // height, but still fills index i of m_questObjList.
                if (quest.onlyTalkFlg == 1)
                {
                    questListObj.SetActive(false);

                    if (quest.clearCount == 0)
                    {

                        questListObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestTalkScriptListWithNew"));
                        questListObj.transform.parent = m_swipeRoot.transform;
                        questListObj.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1f);
                        questListObj.transform.localScale = Vector3.one;

                        GuildEventQuestTalkScriptList script_list = questListObj.GetComponent<GuildEventQuestTalkScriptList>();
                        script_list.Open(i, (QuestData)questList[i], m_onPressedTalkScriptAction, true);

                        posY -= LIST_STORY_HEIGHT;
                    }
                }
                else
                {
                    QuestData questData = quest;
                    // Raid-boss quests use the raid prefab. Height is consumed only when the
                    // prefab has a GuildEventQuestRaidList component.
                    if (questData.HasEventQuestRaidBossID())
                    {
                        questListObj.SetActive(false);

                        questListObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestRaidList"));
                        questListObj.transform.parent = m_swipeRoot.transform;
                        questListObj.transform.localPosition = new Vector3(LIST_RIGHT, posY, -1f);
                        questListObj.transform.localScale = Vector3.one;

                        GuildEventQuestRaidList raid_list = questListObj.GetComponent<GuildEventQuestRaidList>();
                        if (raid_list != null)
                        {
                            raid_list.Open(i, questData, m_onPressedRaidAction, m_guildEventQuestOwner);

                            posY -= (LIST_HEIGHT + questData.GetVariableTextSpaceHeight());
                        }

                        // Set for every non-talk quest row, raid or normal. It decides below
                        // whether a story separator line is added.
                        isBossBattle = true;
                    }
                    else
                    {
                        GuildEventQuestList list = questListObj.GetComponent<GuildEventQuestList>();
                        isBossBattle = true;

                        // Presses are routed through OnPressLevelButton so the stored delegate is
                        // read when the press happens, not when the row is built.
                        list.Open(i, questData, OnPressLevelButton, m_guildEventQuestOwner);

                        // Row height is LIST_HEIGHT plus extra text space from the quest data, so
                        // rows with longer text push later rows further down.
                        posY -= (LIST_HEIGHT + questData.GetVariableTextSpaceHeight());

                        if (questData.OpenClearDeck())
                        {
                            // The clear-deck button is a hidden child of this row, shown later by
                            // the menu toggle.
                            this.CreateClearDeckButton(questData, clearDeckButtonPrefab, questListObj.transform);
                        }
                    }
                }

                // Exactly one object is added per quest in this loop, which keeps list index equal
                // to quest index.
                m_questObjList.Add(questListObj);

				// Any quest with a sub mission enables the submission info button when the menu
				// becomes active.
				if (quest.isExistSubMission)
				{
					isExistSubmission = true;

					if (m_QuestListMenu != null)
					{
						m_QuestListMenu.ResetCenterIcon();
					}
				}
            }
        }

        // Story rows are placed from storyBasePosY - 80 * n with n starting at 1. Without quest
        // rows the base is raised by 80, so the first story lands exactly at posY.
        float storyBasePosY = posY;
        if (isBossBattle == false)
        {
            storyBasePosY = posY + LIST_STORY_HEIGHT;
        }


        // Stories are taken from the unfiltered mode list, so co-op filtering does not affect
        // which talk scripts are found. Co-op play gets no stories at all.
        var originalQuestList = questDataDict[gm.GetCurrentDifficultyMode()];


        List<GameObject> storyList = null;

        if (GameManager.GetInstance().IsCoop2P())
        {
            storyList = new List<GameObject>();
        } else
        {
            storyList = getStoryList(originalQuestList, gm.GetCurrentDifficultyMode(), storyBasePosY, m_onPressedTalkScriptAction);
        }

		if (storyList != null && storyList.Count > 0)
		{
			// With quest rows, the separator line takes the slot at storyBasePosY and stories
			// start one row below it. For example, posY -336.25 puts the line there and the first
			// story at -416.25.
			if (isBossBattle)
			{
				GameObject storyLine = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/StoryLine"));
				storyLine.transform.parent = m_swipeRoot.transform;
				storyLine.transform.localPosition = new Vector3(LIST_RIGHT, storyBasePosY, -1f);
				storyLine.transform.localScale = Vector3.one;
				storyList.Add(storyLine);
			}

			m_questObjList.AddRange(storyList);

			// The count includes the separator, so posY moves down by 80 for each story object
			// plus the line.
			posY -= LIST_STORY_HEIGHT * storyList.Count;
		}

		// The menu's clear-deck toggle is shown only if at least one row got a clear-deck button.
		m_QuestListMenu.SetActiveClearDeckButton(m_clearDeckObjectList.Count > 0);


		SetupSwipeRange(Mathf.Abs(posY));
	}

	/// <summary>
	/// Forwards a quest row's level press to the delegate stored by SetQuestData, and ignores the
	/// press when none was given.
	/// </summary>
	private void OnPressLevelButton(int result)
	{
		if (m_onPressedAction != null)
		{
			m_onPressedAction(result);
		}
	}
	#endregion
	
	/// <summary>
	/// ストーリー（会話イベント）の
	/// クエストデータ作成
	/// </summary>
	/// <param name="list"></param>
	/// <param name="mode"></param>
	/// <param name="storyBaseY"></param>
	/// <param name="onPressedTalkScriptAction"></param>
	/// <returns></returns>
	private List<GameObject> getStoryList(ArrayList list, DifficultyMode mode, float storyBaseY, GuildEventQuestTalkScriptList.OnCloseCompleteDelegate onPressedTalkScriptAction)
	{
		List<GameObject> storyList = new List<GameObject>();

		// Stories are built only when the native app version is at least 1.6.4. The Version
		// constructor throws if the native version string cannot be parsed.
		var currentNatVerString = NetworkNative.getNativeVersionName();
		var currentNatVersion = new Version(currentNatVerString);
		var requiredNatVersion = new Version("1.6.4");

		if (currentNatVersion >= requiredNatVersion) // ネイティブバージョンが後方互換を解除したバージョンであるか
		{
			var areaManager = EL_Singleton<AreaManager>.GetInstance();
			var dungeonIndex = areaManager.Dungeon_index;

			var gameManager = EL_Singleton<GameManager>.GetInstance();
			var dungeonList = gameManager.GetDungeonDataList();
			// The story list depends on the dungeon at AreaManager's current index; that index
			// must be valid for GameManager's dungeon list.
			var dungeon = dungeonList[dungeonIndex];

			int talkStoryIndex = 1;

			// In Normal mode, a dungeon with a talk script gets a prologue row first, opened with
			// index -1 and a new QuestData that only has a title. Later stories then start at
			// offset 2.
			if (dungeon.talkScriptId > 0 && mode == DifficultyMode.Normal)
			{
				var storyObj = getTalkScriptQurstObj(storyBaseY, talkStoryIndex);

				var guildTalk = storyObj.GetComponent<GuildEventQuestTalkScriptList>();

				var prologueData = new QuestData();
				prologueData.title = GameString.GetString("TALK_PROLOGUE");

				guildTalk.Open(-1, prologueData, onPressedTalkScriptAction, false);

				storyList.Add(storyObj);

				talkStoryIndex = 2;
			}

			var storyCounter = 0;
			for (int i = 0; i < list.Count; i++)
			{
				var data = (QuestData)list[i];
				// Each talk-script quest adds one story row, keeping its index in the mode list so
				// the callback gets that quest's index.
				if (data.isTalkScript)
				{
					var storyObj = getTalkScriptQurstObj(storyBaseY, storyCounter + talkStoryIndex);

					var guildTalk = storyObj.GetComponent<GuildEventQuestTalkScriptList>();
					guildTalk.Open(i, (QuestData)list[i], onPressedTalkScriptAction, false);
					storyList.Add(storyObj);

					storyCounter++;
				}
			}
		}

		return storyList;
	}
	
	/// <summary>
	/// Creates a story row under the swipe root at storyBaseY minus LIST_STORY_HEIGHT per offset,
	/// e.g. offset 2 from -300 places it at -460.
	/// </summary>
	private GameObject getTalkScriptQurstObj(float storyBaseY, int heightOffset)
	{
		GameObject storyObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestTalkScriptListWithNew"));
		storyObj.transform.parent = m_swipeRoot.transform;
		storyObj.transform.localPosition = new Vector3(LIST_RIGHT, storyBaseY - LIST_STORY_HEIGHT * heightOffset, -1f);
		storyObj.transform.localScale = Vector3.one;
		return storyObj;
	}

	//---------------------------------------------------------------
	/**
	@brief リストを開く
	*/
	//---------------------------------------------------------------
	public virtual void OpenList(float time)
	{
		// Grows list, scroll bar and pict book from y-scale 0 to 1 over the given time; the pict
		// book is reactivated first because CloseList disables it.
		iTween.ScaleTo(m_questListRoot, iTween.Hash("y", 1f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 1f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));

		if (m_pictBook != null)
		{
			m_pictBook.gameObject.SetActive(true);
			iTween.ScaleTo(m_pictBook.gameObject, iTween.Hash("y", 1f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	/// <summary>
	/// Same end state as OpenList, but it sets y-scale 1 right away and keeps the x and z scales.
	/// </summary>
	public void OpenListWithoutAnimation()
	{
		Vector3 scale = m_questListRoot.transform.localScale;
		m_questListRoot.transform.localScale = new Vector3(scale.x, 1f, scale.z);
		Vector3 scrollScale = m_scrollBarRoot.transform.localScale;
		m_scrollBarRoot.transform.localScale = new Vector3(scrollScale.x, 1f, scrollScale.z);
		if (m_pictBook != null)
		{
			Vector3 pictBookScale = m_pictBook.transform.localScale;
			m_pictBook.transform.localScale = new Vector3(pictBookScale.x, 1f, pictBookScale.z);
		}
	}

	//---------------------------------------------------------------
	/**
	@brief リストを閉じる
	*/
	//---------------------------------------------------------------
	public virtual void CloseList(float time)
	{
		iTween.ScaleTo(m_questListRoot, iTween.Hash("y", 0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));

		if (m_pictBook != null)
		{
			// Only the pict book tween has a completion callback, which deactivates it once it has
			// shrunk to zero.
			iTween.ScaleTo(m_pictBook.gameObject, iTween.Hash("y", 0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteCloseList", "oncompleteparams", m_pictBook.gameObject));
		}
	}
	
	private void OnCompleteCloseList(GameObject pictBookObj){
		pictBookObj.SetActive(false);
	}

	//---------------------------------------------------------------
	/**
	@brief リストを表示
	*/
	//---------------------------------------------------------------
	public void ShowList(float time, int index = -1)
	{
		// Works out which animated row is last, so its tween calls OnShowListComplete. If the
		// skipped index is the final row, the one before it is used: with 5 rows and index 4 it is
		// 3, and with index 2 it is 4.
		int lastIndex = (index == m_questObjList.Count - 1) ? index - 1 : m_questObjList.Count - 1;
		// With no rows left to animate (empty list, or a single row that is the skipped index),
		// the menu is reactivated at once.
		if (lastIndex < 0)
		{
			OnShowListComplete();
		}
		for (int i = 0; i < m_questObjList.Count; i++)
		{
			if(i == index)
			{
				continue;
			}

			iTween.MoveTo(m_questObjList[i], iTween.Hash("x", 0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", (i != lastIndex) ? "dummy" : "OnShowListComplete", "oncompletetarget", gameObject));
		}

		if (m_pictBook != null)
		{
			iTween.MoveTo(m_pictBook.gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	private void OnShowListComplete()
	{
		this.SetQuestListMenuActive(true);
	}
	/// <summary>
	/// Slides the selected row left by 500 and all others, plus the pict book, right by 600. Only
	/// the selected row's tween completes the selection.
	/// </summary>
	private void HideList(float time, int index)
	{
		for (int i = 0; i < m_questObjList.Count; i++)
		{
			if (i == index)
			{
				iTween.MoveAdd(m_questObjList[i], iTween.Hash("x", -500f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "SelectQuestComplete", "oncompletetarget", gameObject));
			}
			else
			{
				iTween.MoveAdd(m_questObjList[i], iTween.Hash("x", 600f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}

		if (m_pictBook != null)
		{
			iTween.MoveAdd(m_pictBook.gameObject, iTween.Hash("x", 600f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	/// <summary>
	/// Puts rows at the same x values HideList tweens toward, and assumes they started at x 0.
	/// </summary>
	private void HideListWithoutAnimation(int index){
		for (int i = 0; i < m_questObjList.Count; i++)
		{
			Vector3 pos = m_questObjList[i].transform.localPosition;
			if (i == index)
			{
				m_questObjList[i].transform.localPosition = new Vector3(-500, pos.y, pos.z);
			}
			else
			{
				m_questObjList[i].transform.localPosition = new Vector3(600, pos.y, pos.z);
			}
		}

		if (m_pictBook != null)
		{
			Vector3 pos = m_pictBook.transform.localPosition;
			m_pictBook.transform.localPosition = new Vector3(600, pos.y, pos.z);
		}
	}


	//---------------------------------------------------------------
	/**
	@brief QuestListManagerの操作可能フラグ
	*/
	//---------------------------------------------------------------
	public void SetAllButton(bool isEnable)
	{
		m_pressEnable = isEnable;
	}

	public void SetEnableScroll()
	{
		m_swipeBlock = false;
	}

	public void SetDisableScroll()
	{
		m_swipeBlock = true;
	}

	//---------------------------------------------------------------
	/**
	@brief カードを選択する
	*/
	//---------------------------------------------------------------
	public void SelectQuest(Action _complete, int index, bool withAnimation = true)
	{
		// Records the row's y before anything moves it; CancelQuest and FixQuestPosition return
		// the row to this y.
		m_questSelectComplete = _complete;
		m_questSelectPosY = m_questObjList[index].transform.localPosition.y;
		if (withAnimation)
		{
			HideList(0.3f, index);
		}
		else
		{
			HideListWithoutAnimation(index);
			// With no animation, completion runs at once, so the callback fires before this method
			// returns.
			SelectQuestComplete();

		}
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	//---------------------------------------------------------------
	/**
	@brief カードの選択を解除する
	*/
	//---------------------------------------------------------------
	public void CancelQuest(Action _complete, int index)
	{
		m_questCancelComplete = _complete;
		// Moves the selected row back vertically to its recorded slot, while ShowList slides every
		// other row back to x 0.
		iTween.MoveTo(m_questObjList[index], iTween.Hash("y", m_questSelectPosY, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "CancelQuestComplete", "oncompletetarget", gameObject));
		ShowList(0.3f, index);
	}

	/// <summary>
	/// Returns null when index is past the end; the component is also null for rows that are not
	/// GuildEventQuestList, such as story or raid rows.
	/// </summary>
	public GuildEventQuestList GetQuestListObject(int index)
	{
		if (m_questObjList.Count <= index)
		{
			return null;
		}

		return m_questObjList[index].GetComponent<GuildEventQuestList>();
	}

	//---------------------------------------------------------------
	/**
	@brief 選択されたカードを表示する
	*/
	//---------------------------------------------------------------
	public void ShowSelectedQuest(int index)
	{
		// Shows the selected row at the fixed selection y; when not coming from the deck scene it
		// slides in from x -600 and triggers the owner's banner and quest-id notification.
		float baseY = SELECTED_POS_Y;
		if (GameManager.GetInstance().getIsFromeDeckScene())
		{
			m_questObjList[index].transform.localPosition = new Vector3(0f, baseY, -1f);

		}
		else
		{
			m_guildEventQuestOwner.CreateSubEventBanner(true);
			m_guildEventQuestOwner.NotifyEventDungeonQuestId();
			m_questObjList[index].transform.localPosition = new Vector3(-600f, baseY, -1f);
			iTween.MoveTo(m_questObjList[index], iTween.Hash("x", 0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
		}

	}

	//---------------------------------------------------------------
	/**
	@brief 選択されたカードを隠す
	*/
	//---------------------------------------------------------------
	public void HideSelectedQuest(int index, Action callback)
	{
		// Clear-deck buttons are destroyed here because they are children of rows that are moving
		// off screen.
		m_questHideComplete = callback;
		this.DestroyClearDeckButton();
		iTween.MoveAdd(m_questObjList[index], iTween.Hash("x", -500f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "FixQuestPosition", "oncompleteparams", index, "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Called when the hide tween finishes; it snaps the row to x -500 at its recorded y, then runs
	/// the stored callback once, which must be non-null.
	/// </summary>
	private void FixQuestPosition(int index){
		m_questObjList[index].transform.localPosition = new Vector3(-500f, m_questSelectPosY, -1f);
		m_questHideComplete();
		m_questHideComplete = null;
	}

	//---------------------------------------------------------------
	/**
	@brief 選択されたカードを一瞬表示する
	*/
	//---------------------------------------------------------------
	public void ForceShowSelectedQuest(int index)
	{
		m_questObjList[index].SetActive(true);
	}

	//---------------------------------------------------------------
	/**
	@brief 選択されたカードを非表示にする
	*/
	//---------------------------------------------------------------
	public void ForceHideSelectedQuest(int index)
	{
		m_questObjList[index].SetActive(false);
	}
	
	//---------------------------------------------------------------
	/**
	@brief カードを選択する（選択終了）
	*/
	//---------------------------------------------------------------
	private void SelectQuestComplete()
	{
		// The callback runs at most once per selection. The swipe root then goes back to 0, so
		// saved row y values are again in unscrolled list space.
		if (m_questSelectComplete != null)
		{
			m_questSelectComplete();
			m_questSelectComplete = null;
		}
		m_swipeRoot.transform.localPosition = Vector3.zero;
	}

	//---------------------------------------------------------------
	/**
	@brief カードの選択を解除する（選択解除終了）
	*/
	//---------------------------------------------------------------
	public void CancelQuestComplete()
	{
		// Here the scroll bar shows for 5 or more row objects, a count that includes hidden and
		// story rows, unlike the range check in SetupSwipeRange.
		m_scrollBarRoot.gameObject.SetActive(m_questObjList.Count >= 5);
		if (m_questCancelComplete != null)
		{
			m_questCancelComplete();
			m_questCancelComplete = null;
		}
		m_swipeBlock = false;
	}


	//---------------------------------------------------------------
	/**
	@brief スワイプ可能な位置を計算
	*/
	//---------------------------------------------------------------
	protected void SetupSwipeRange(float rangeHeight = 0f)
	{
		m_swipeMin = 0f;
		// The visible window takes four LIST_HEIGHT rows below LIST_BASE_Y, so max = height -
		// 433.75. A list that ends 580.75 down can scroll 147, while one ending above 433.75 gets
		// a negative max and no scroll bar.
		m_swipeMax = rangeHeight + LIST_BASE_Y - 4 * LIST_HEIGHT;
		m_swipeListCtrl = new QuestListCtrl(m_swipeRoot, m_swipeMin, m_swipeMax);
		m_scrollBarRoot.gameObject.SetActive(m_swipeMax > 0f);
	}

	//---------------------------------------------------------------
	/**
	@brief タッチした時の処理
	*/
	//---------------------------------------------------------------
	protected virtual void OnTouch(TouchCollision.TouchParam param)
	{
		// Converts the touch into viewport coordinates of the list camera so the ray hits objects
		// that camera renders.
		Vector3 pos = param.pos;

		// 下側のレターボックス部分にタッチ判定があるので削る
		if (m_ResizeCamera != null)
		{
			// Widens or narrows the hit rect to twice the right letterbox's x, which removes the
			// letterbox strip from the touch area.
			param.hitColl.width = m_ResizeCamera.LetterBoxR.transform.position.x * 2f;
		}
		Vector3 hitCollCenter = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f);
		Vector3 hitCollLeftBottom = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f) - new Vector3( param.hitColl.width/ 2f,  param.hitColl.height / 2f, 0);
		Vector3 hitCollRightTop = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0f) +  new Vector3(param.hitColl.width / 2f, param.hitColl.height / 2f, 0);
		var spriteSize = new Vector2(hitCollRightTop.x - hitCollLeftBottom.x, hitCollRightTop.y - hitCollLeftBottom.y);

		// Normalizes the touch to [-1, 1] around the rect centre and then to [0, 1]: the centre
		// maps to (0.5, 0.5) and the right edge to x 1.
		var vpPoint = new Vector2((pos.x - hitCollCenter.x) / (spriteSize.x / 2.0f), (pos.y - hitCollCenter.y) / (spriteSize.y / 2.0f));
		vpPoint  = (vpPoint + new Vector2( 1.0f,  1.0f))/2.0f;
		pos.x = vpPoint.x;
		pos.y = vpPoint.y;

		pos.z = m_questListCamera.transform.position.z - m_questListCamera.nearClipPlane;

		Ray ray = m_questListCamera.ViewportPointToRay(pos);
		RaycastHit hit;

		// While presses are disabled, only a quest row's background can react, and only when
		// background changes are allowed.
		if (m_pressEnable == false)
		{
			if (Physics.Raycast(ray, out hit, 1000f))
			{
				// Hit colliders are children of the row objects, so each row component is looked
				// up on the collider's parent.
				GuildEventQuestList guildEQList = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();

				if (guildEQList != null && m_questListBGChangeAllowed)
				{
					guildEQList.OnPressedBgEx(null);
				}
			}
		}
		else
		{
			if (Physics.Raycast(ray, out hit, 1000f))
			{
				ClearDeckButton clearDeckButton = hit.collider.gameObject.transform.parent.gameObject.GetComponent<ClearDeckButton>();
				if (clearDeckButton != null)
				{
					// Every accepted press stops the glide immediately by zeroing speed and
					// forcing IDLE; m_swipeListCtrl must exist, which SetupSwipeRange ensures.
					m_swipeListCtrl.speed = 0f;
					m_swipeListCtrl.state = QuestListCtrl.State.IDLE;
					SetAllButton(false);
					m_guildEventQuestOwner.RewardTap(false);
					clearDeckButton.OnPressedButton(null);
					SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
				}
				// Memoir rows are recognised by collider name and not by component, and they skip
				// the other row checks.
				if (hit.collider.name == "TalkMemoirs")
				{
					m_swipeBlock = true;
					m_swipeListCtrl.speed = 0f;
					m_swipeListCtrl.state = QuestListCtrl.State.IDLE;
					MemoreisScriptList memoires_list = hit.collider.gameObject.transform.parent.gameObject.GetComponent<MemoreisScriptList>();

					memoires_list.OnPressedBG(null);
				}
				else
				{
					GuildEventQuestList guildEQList = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();
					if (guildEQList != null)
					{
						m_swipeBlock = true;
						m_swipeListCtrl.speed = 0f;
						m_swipeListCtrl.state = QuestListCtrl.State.IDLE;

						guildEQList.OnPressedBG(null);
					}

					GuildEventQuestTalkScriptList script_list = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestTalkScriptList>();
					if (script_list != null)
					{
						m_swipeBlock = true;
						m_swipeListCtrl.speed = 0f;
						m_swipeListCtrl.state = QuestListCtrl.State.IDLE;

						script_list.OnPressedBG(null);
					}


					GuildEventQuestPictBook guildEventQuestPictBook = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestPictBook>();
					// Pict book buttons work only while scrolling is not blocked. A "BG" hit
					// returns before the decide sound at the end of this method, so it stays
					// silent.
					if (guildEventQuestPictBook != null && !m_swipeBlock)
					{
						var go = hit.collider.gameObject;
						switch(go.name) {
							case "PictBookButton":
								// Opening the pict book blocks scroll, presses and background
								// changes until its close callback turns them back on.
								m_swipeBlock = true;
								this.SetAllButton(false);
								m_questListBGChangeAllowed = false;
								m_swipeListCtrl.speed = 0f;
								m_swipeListCtrl.state = QuestListCtrl.State.IDLE;
								guildEventQuestPictBook.OnPressedPictBook(null);
						break;
						case "RewardButton":
							guildEventQuestPictBook.OnPressedReward(null);
						break;
						case "BG":
						return;
						}
					}

					GuildEventQuestMassiveRaidList massive_raid_list = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestMassiveRaidList>();
					if (massive_raid_list != null)
					{
						m_swipeBlock = true;
						m_swipeListCtrl.speed = 0f;
						m_swipeListCtrl.state = QuestListCtrl.State.IDLE;

						massive_raid_list.OnPressedBG(null);
					}
				}
				SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
			}
		}
	}

	//---------------------------------------------------------------
	/**
	@brief スワイプ操作
	*/
	//---------------------------------------------------------------
	private void OnSwipe(TouchCollision.MoveParam param)
	{
		// Each move event restarts the glide from the latest drag delta; its sign sets direction
		// and its size the starting speed.
		if ( m_swipeListCtrl != null && m_swipeBlock == false)
		{
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;
		}
	}

#region クエストリストメニュー操作
	private void CreateQuestListMenu()
	{
		// Creates the menu at most once, and only under a window object; later calls leave the
		// existing menu in place.
		if (m_WindowObj == null || m_QuestListMenu != null)
		{
			return;
		}

		GameObject questListMenuObj = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestListMenu"));
		m_QuestListMenu = questListMenuObj.GetComponent<QuestListMenu>();
		m_QuestListMenu.transform.parent = m_WindowObj.transform;
		m_QuestListMenu.transform.localPosition = new Vector3(0f, -290f, -10f);
		m_QuestListMenu.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void SetQuestListMenuActive(bool active)
	{
		// Activation creates the menu on demand; deactivation never creates one.
		if (active == true && m_QuestListMenu == null)
		{
			this.CreateQuestListMenu();
		}

		if (m_QuestListMenu != null)
		{
			if (active)
			{
				// On activation, connects the submission info callback and the mode switch button,
				// using the current mode and every mode that has data.
				m_QuestListMenu.SetupSubMissionInfoButton(this.SwitchDisplaySubmissionInfo);
				m_QuestListMenu.SetupSwitchModeButton(GameManager.GetInstance().GetCurrentDifficultyMode(), questDataDict.Keys.ToArray(), null, SwitchDifficultyMode, SwitchModeButton.Direction.UP);
			}
			else
			{
				m_QuestListMenu.ResetModeOpened();
			}

			// Each menu button shows only when active and it has something to act on: sub
			// missions, more than one mode, or clear-deck buttons.
			m_QuestListMenu.SetActiveSubMissionInfoButton(active && isExistSubmission);

			m_QuestListMenu.SetActiveSwitchModeButton(active && questDataDict.Count > 1);
			// Hiding the menu also hides any clear-deck buttons the user had shown, and resets the
			// toggle.
			if (!active && m_isShowClearDeckButton)
			{
				m_isShowClearDeckButton = false;
				this.SetActiveClearDeckButton(active);
			}

			m_QuestListMenu.SetActiveClearDeckButton(active && m_clearDeckObjectList.Count > 0);
		}
	}

	///-----------------------------------------------
	///<summary>
	///<para>クエストを任務表示モードにするかどうか</para>
	///</summary>
	///-----------------------------------------------
	private void SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE value)
	{
		if (m_QuestListMenu != null)
		{
			m_QuestListMenu.SetDisplaySubMissionMode(value);
		}
	}

	///-----------------------------------------------
	///<summary>
	///<para>クエスト攻略情報と任務情報を切り替えるコールバック</para>
	///</summary>
	///-----------------------------------------------
	public void SwitchDisplaySubmissionInfo(Consts.SUBMISSION_MODE displaySubmissionMode)
	{
		// Only GuildEventQuestList rows switch their displayed info; story, raid and other rows
		// are skipped.
		foreach (GameObject obj in this.m_questObjList)
		{
			GuildEventQuestList list = obj.GetComponent<GuildEventQuestList>();

			if (list != null)
			{
				switch (displaySubmissionMode)
				{
					case Consts.SUBMISSION_MODE.NORMAL:
					{
						list.RequestDisplayMainInfo();
					}
					break;
					case Consts.SUBMISSION_MODE.SUBMISSION_TASK:
					{
						list.RequestDisplaySubmissionCondition();
					}
					break;
					case Consts.SUBMISSION_MODE.SUBMISSION_REWARD:
					{
						list.RequestDisplaySumissionReward();
					}
					break;
				}
			}
		}

		return;
	}

	///-----------------------------------------------
	///<summary>
	///<para>各クエストの表示内容をクエスト情報に戻す</para>
	///</summary>
	///-----------------------------------------------
	public void RestoreDisplayMainInfo()
	{
		if (m_QuestListMenu != null)
		{
			// When the menu is already in NORMAL display mode there is nothing to undo. A missing
			// menu does not stop the reset.
			if (m_QuestListMenu.GetDisplaySubMissionMode() == Consts.SUBMISSION_MODE.NORMAL)
			{
				return;
			}
		}

		// Rows only change display when some quest has a sub mission, so otherwise the method does
		// nothing.
		if (this.isExistSubmission == true)
		{
			foreach (GameObject obj in this.m_questObjList)
			{
				GuildEventQuestList list = obj.GetComponent<GuildEventQuestList>();

				if (list != null)
				{
					list.RequestDisplayMainInfo();
				}
			}

			this.SetDisplaySubmissionCondition(Consts.SUBMISSION_MODE.NORMAL);
		}

		return;
	}
#endregion

#region 難易度（モード）切り替え操作
	///-----------------------------------------------
	///<summary>
	///<para>外から(sideSceneからとか)クエストリストの難易度（モード）切り替え操作</para>
	///</summary>
	///-----------------------------------------------
	public void SwitchModeOutside(DifficultyMode newMode)
	{
		if (m_QuestListMenu != null)
		{
			// Rebuilds the list only if the menu reports that its displayed mode actually changed.
			if (m_QuestListMenu.SwitchModeDisplay(newMode))
			{
				Setup();
				SetQuestData();
			}
		}
	}
	///-----------------------------------------------
	///<summary>
	///<para>モード切り替えボタンからのクエストリストの難易度（モード）切り替え操作</para>
	///</summary>
	///-----------------------------------------------
	private void SwitchDifficultyMode(DifficultyMode newMode)
	{
		// Button presses count as user choices: they are saved as the user mode and the list
		// rebuilds with animation.
		this.SwitchDifficultyMode(newMode, false, true);
	}
	///-----------------------------------------------
	///<summary>
	///<para>クエストリストの難易度（モード）切り替え操作</para>
	///</summary>
	///-----------------------------------------------
	private void SwitchDifficultyMode(DifficultyMode newMode, bool isInit, bool isUserTrigger)
	{
		GameManager gameManager = GameManager.GetInstance();
		// The user mode is saved only for user-triggered switches, so SetQuestData's fallback to
		// Normal keeps the user's earlier choice.
		if (isUserTrigger)
		{
			gameManager.SetUserDifficultyMode(newMode);
		}
		gameManager.SetCurrentDifficultyMode(newMode);

		// The initial fallback inside SetQuestData skips the rebuild because that build is already
		// running; later switches start the animated rebuild.
		if (!isInit)
		{
			StartCoroutine(SwitchQuestListByMode());
			SwitchTextureColorByMode(newMode);
		}
		if (isUserTrigger)
		{
			AreaManager areaManager = EL_Singleton<AreaManager>.GetInstance();
			if (areaManager != null)
			{
				areaManager.ReflectSwichModeToAreaIcons(newMode);
			}
		}
		// Listeners are notified on every switch, including the initial fallback.
		if (this.OnChangeDifficultyMode != null)
		{
			this.OnChangeDifficultyMode();
		}
	}

	///-----------------------------------------------
	///<summary>
	///<para>難易度（モード）切り替えで変わるクエストのリスト切り替え処理</para>
	///</summary>
	///-----------------------------------------------
	private IEnumerator SwitchQuestListByMode()
	{
		// Input is off while the list closes over 0.3 s, is rebuilt, and starts reopening; it is
		// turned back on right after OpenList is called.
		m_pressEnable = false; 
		this.CloseList((float)0.3);

		yield return new WaitForSeconds(0.3f);

		this.Setup();
		this.SetQuestData();
		OpenList(0.3f);
		if (!m_pressEnable)
		{
			m_pressEnable = true;
		}

		yield break;
	}
	
	///-----------------------------------------------
	///<summary>
	///<para>難易度（モード）切り替えで変わるクエスト選択画面のテクスチャの色を切り替える</para>
	///</summary>
	///-----------------------------------------------
	void SwitchTextureColorByMode(DifficultyMode mode)
	{
		if (m_BgTexture == null || m_HelperTitleTexture == null)
		{
			return;
		}

		// The mode's integer value indexes the colour table, so every DifficultyMode value needs
		// an entry there.
		var color = DifficultyOption.QUEST_LIST_BG_TEX_COLOR[(int)mode];
		m_BgTexture.color = color;
		m_HelperTitleTexture.color = color;
		// Commit is called after the colour change on both sprites.
		m_BgTexture.Commit();
		m_HelperTitleTexture.Commit();
	}
#endregion


#region クリア編成
	private void CreateClearDeckButton(QuestData questData, UnityEngine.Object prefab, Transform parent)
	{
		GameObject questClearDeckButton = UnityEngine.Object.Instantiate(prefab) as GameObject;
		Transform questClearDeckButtonTransform = questClearDeckButton.transform;
		questClearDeckButtonTransform.parent = parent;
		// Placed 20 units toward the camera in front of its row and left hidden until the menu
		// toggle shows it.
		questClearDeckButtonTransform.localPosition = Vector3.back * 20f;
		questClearDeckButton.SetActive(false);
		m_clearDeckObjectList.Add(questClearDeckButton);

		ClearDeckButton clearDeckButton = questClearDeckButton.GetComponent<ClearDeckButton>();
		clearDeckButton.SetQuestIdAndOnPressDelegate(questData, this.OnPressQuestClearDeckButton);
	}
	/// <summary>
	/// Destroys the buttons but leaves the list as it is; later loops skip entries that are
	/// destroyed, since Unity compares them equal to null.
	/// </summary>
	public void DestroyClearDeckButton()
	{
		m_isShowClearDeckButton = false;
		if (m_clearDeckObjectList == null)
		{
			return;
		}

		foreach (GameObject clearButton in m_clearDeckObjectList)
		{
			if (null == clearButton) continue;
			Destroy(clearButton);
		}
	}
	private void SetActiveClearDeckButton(bool isActive)
	{
		int count = m_clearDeckObjectList.Count;
		for (int i = 0; i < count; ++i)
		{
			GameObject clearDeckButton = m_clearDeckObjectList[i];
			if (clearDeckButton == null)
			{
				continue;
			}

			if (isActive)
			{
				// Scale is set back to one before showing a button.
				clearDeckButton.transform.localScale = Vector3.one;
			}

			clearDeckButton.SetActive(isActive);
		}
	}
	private void OnPressClearDeckButton()
	{
		if (m_clearDeckObjectList == null)
		{
			return;
		}

		// Each press flips between showing and hiding all clear-deck buttons.
		bool isActive = !m_isShowClearDeckButton;
		this.SetActiveClearDeckButton(isActive);
		m_isShowClearDeckButton = !m_isShowClearDeckButton;
	}
	private bool CheckCurrentClearDeckButtonState()
	{
		return m_isShowClearDeckButton;
	}
	/// <summary>
	/// Pressing a row's clear-deck button blocks list presses and reward taps, then hands the quest
	/// to the menu.
	/// </summary>
	private void OnPressQuestClearDeckButton(QuestData questData)
	{
		SetAllButton(false);
		m_guildEventQuestOwner.RewardTap(false);
		m_QuestListMenu.RequestClearDeckByQuest(questData);
	}

	public void SetActiveQuestListMenu(bool isActive)
	{
		// Turns this whole list object, the pict book, the menu buttons, list presses and owner
		// reward taps on or off together; the owner must be set.
		this.gameObject.SetActive(isActive);
		if (m_pictBook != null)
		{
			m_pictBook.gameObject.SetActive(isActive);
		}
		
		if (m_QuestListMenu != null)
		{
			m_QuestListMenu.SetActiveSubMissionInfoButton(isActive && isExistSubmission);
			m_QuestListMenu.SetActiveSwitchModeButton(isActive && questDataDict.Count > 1);
			m_QuestListMenu.SetActiveClearDeckButton(isActive && m_clearDeckObjectList.Count > 0);
		}
		
		this.SetAllButton(isActive);
		m_guildEventQuestOwner.RewardTap(isActive);
	}
#endregion

	///<summary>
	///<para>クエスト一覧(お手伝い以外)表示中のクエストメニューだけ非表示とする</para>
	///</summary>
	public void SetActiveOnlyQuestListMenuObj(bool isActive)
	{
		if (m_QuestListMenu == null)
		{
			return;
		}

		m_QuestListMenu.gameObject.SetActive(isActive);

		return;
	}
	///<summary>
	///<para>クエスト一覧(お手伝い以外)表示中のクエストメニューが表示されているかどうか</para>
	///<para>返り値：表示されていればtrue</para>
	///</summary>
	public bool GetActiveOnlyQuestListMenuObj()
	{
		if (m_QuestListMenu == null)
		{
			return false;
		}

		return m_QuestListMenu.gameObject.activeSelf;
	}

	/// <summary>
	/// Returns a new list without quests marked ONLY2P; the source list is not changed.
	/// </summary>
	private ArrayList SetupSingleQuestList(ArrayList questList)
	{
		var singleOnlyQuestList = new ArrayList();
		foreach (QuestData quest in questList)
		{
			if (quest.twMnClQst != (int)Consts.QUEST_COOP2P.ONLY2P)
			{
				singleOnlyQuestList.Add(quest);
			}

		}
		return singleOnlyQuestList;
	}

	private ArrayList SetupCoop2PQuestList(ArrayList questList)
	{
		var coop2POnlyQuestList = new ArrayList();
		foreach (QuestData quest in questList)
		{
			if (quest.twMnClQst > (int)Consts.QUEST_COOP2P.ALL_PLAYER &&
					quest.onlyTalkFlg != (int)Consts.QUEST_ONLY_TALK_STATE.ON)
			{
				coop2POnlyQuestList.Add(quest);
			}
		}
		return coop2POnlyQuestList;
	}

	/// <summary>
	/// Returns currentPosY unchanged when there is no data. Otherwise it adds one row per matched
	/// room, each taking 140 plus its quest's extra text space: two rooms with no extra text move
	/// -43.75 to -323.75.
	/// </summary>
	private float SetupMassiveRaidList(System.Collections.ArrayList questDataList, MassiveRaidEventInfoData data, float currentPosY)
	{
		if (questDataList == null || data == null)
		{
			return currentPosY;
		}

		List<MassiveRaidEventInfoData.MassiveRaidRoomListData> matchRoomList = data.GetMatchRoomListData(questDataList);

		for (int key = 0; key < matchRoomList.Count; key++)
		{
			var roomListData = matchRoomList[key];

			GameObject massiveRaidListObj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuestMassiveRaidList"));
			massiveRaidListObj.transform.parent = m_swipeRoot.transform;
			massiveRaidListObj.transform.localPosition = new Vector3(LIST_RIGHT, currentPosY, -1f);
			massiveRaidListObj.transform.localScale = Vector3.one;

			QuestData matchQuestData = roomListData.GetMatchQuestData(questDataList);
			int matchQuestDataIndex = roomListData.GetMatchQuestDataIndex(questDataList);
			GuildEventQuestMassiveRaidList massive_raid_list = massiveRaidListObj.GetComponent<GuildEventQuestMassiveRaidList>();
			// Row order comes from the matched room list, so the key differs from the quest's
			// index, which is passed separately.
			massive_raid_list.Initialize(key, matchQuestDataIndex, matchQuestData, roomListData, m_onPressedEventMassiveRaidAction, m_guildEventQuestOwner);

			currentPosY -= (MASSIVERAID_LIST_HEIGHT + matchQuestData.GetVariableTextSpaceHeight());

			// These rows take the place of per-quest rows, so in this path list indices follow
			// room order, not quest order.
			m_questObjList.Add(massiveRaidListObj);
		}

		return currentPosY;
	}

	///-----------------------------------------------
	///<summary>
	///<para>クエストリストの本数取得</para>
	///</summary>
	///-----------------------------------------------
	public int GetQuestListCount()
	{
		// Counts every row object, including hidden default rows, story rows and the story
		// separator line; it returns 0 when the list is null.
		int count = 0;
		if (m_questObjList != null)
		{
			count = m_questObjList.Count;
		}
		return count;
	}
}
