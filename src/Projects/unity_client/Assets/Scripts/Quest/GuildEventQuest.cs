/*
 * Runs the event-quest selection window as a state machine. Open takes either a dungeon list or a
 * quest list, fills a QuestListManager and animates the window in. Taps then lead the player
 * through quest, helper and deck selection, and QuestConfirm finally sends the dungeon-step
 * request. Single and coop (Multi) modes each keep their own filtered copies of the dungeon and
 * quest lists, and current_quest_index is used as an index into whichever list the current mode
 * selects. ChangeState decides which buttons respond, and many steps are chained through iTween
 * completion callbacks that name private methods as strings, so renaming those methods breaks the
 * chain. Every close ends in OnCloseComplete, which passes a result code to the delegate set by
 * SetCloseCompleteDelegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildEventQuest : MonoBehaviour
{
	/// <summary>
	/// Also serves as the current phase of the flow. Open sets DUNGEON or LEVEL, OpenHelperList
	/// switches to HELPER, the deck InitDeck callback briefly sets LEVEL, and OnOpenDeckComplete
	/// sets DECK. OnOpenComplete branches on this value to decide what to enable once an opening
	/// animation ends.
	/// </summary>
	public enum TYPE
	{
		DUNGEON,
		LEVEL,
		HELPER,
		DECK
	}

	/// <summary>
	/// Passed to ChangeState, which sets the button enablement for each state. OPEN, LIST_MOVE,
	/// CONFIRM, BEFORE_CONFIRM and CLOSE all fall into its default branch, which disables the list
	/// entries, Yes, No, Back and the banner controls. Several handlers compare currentState
	/// against these values to ignore input while a transition is running.
	/// </summary>
	public enum STATE
	{
		OPEN,
		SELECT,
		SELECT_QUEST,
		LIST_MOVE,
		SELECT_HELPER,
		PREPARATION,
		CONFIRM,
		BEFORE_CONFIRM,
		COOP2P_ROOM,
		CLOSE
	}

	/// <summary>
	/// Receives the code given to Close or CloseWindow. A non-negative value is a list index; the
	/// negative codes are -1 to go back, -2 to leave a coop room, and -3 when a coop session ends.
	/// </summary>
	public delegate void OnCloseCompleteDelegate(int result);

	/// <summary>
	/// Single is the default value of m_currentSelectMode. Multi switches the window to the coop
	/// room flow and to the coop-filtered dungeon and quest lists.
	/// </summary>
	private enum SelectMode
	{
		Single,
		Multi,
		Max
	}

	/// <summary>
	/// Matches the 88.5 literals that place the reward explanation panel below the window and slide
	/// it up and back down again.
	/// </summary>
	public const float REWARDBANNERPOSY = 88.5f;

	/// <summary>
	/// Matches the 0.15 second duration of the reward panel's MoveAdd slides.
	/// </summary>
	public const float REWARDMOVESPEED = 0.15f;

	/// <summary>
	/// The code passes these codes as literals. -1 comes from Back and from negative list taps, and
	/// OnCloseComplete treats it as a return to the world menu. -2 comes from leaving a coop room
	/// with Back. -3 comes from Update and from OnQuestConfirmComplete when coop ends, and
	/// OnCloseCompleteFromRoomToQuest forwards it to the saved delegate.
	/// </summary>
	public const int SELECT_CANCEL = -1;

	public const int SELECT_CLOSE_ROOM = -2;

	public const int FORCE_CLOSE_ROOM = -3;

	[SerializeField]
	private GameObject obj_title_quest;

	[SerializeField]
	private GameObject obj_title_level;

	[SerializeField]
	private GameObject obj_title;

	[SerializeField]
	private GameObject obj_window;

	[SerializeField]
	private GameObject obj_questListRoot;

	[SerializeField]
	private DeckSelector Deck;

	[SerializeField]
	private HelperListManager helperList;

	[SerializeField]
	private EX2D_Button ButtonYes;

	[SerializeField]
	private EX2D_Button ButtonNo;

	[SerializeField]
	private EX2D_Button ButtonBack;

	[SerializeField]
	private SysFontText m_titleText;

	[SerializeField]
	private SysFontText m_detailText;

	[SerializeField]
	private exSpriteFont m_NotFoundText;

	[SerializeField]
	private GameObject helperTitleObject;

	[SerializeField]
	private exSpriteFont helperTitle;

	[SerializeField]
	private TouchCollision helperTouchCollision;

	[SerializeField]
	private TouchCollision helperDetailTouchCollision;

	[SerializeField]
	private Camera scrollViewCamera;

	[SerializeField]
	private GameObject obj_quest_list_window;

	[SerializeField]
	private exSpriteBorder m_BgTexture;

	[SerializeField]
	private exSprite m_HelperTitleTexture;

	[SerializeField]
	private GameObject m_Chara;

	[SerializeField]
	private GameObject m_BannerRoot;

	[SerializeField]
	private GameObject m_BannerImage;

	/// <summary>
	/// Hidden by SetTopBannerButton unless the top banner has a non-zero dungeon choice that
	/// GameManager reports as tappable. Its collider is what RewardTap switches on and off.
	/// </summary>
	[SerializeField]
	private GameObject m_kuwasiku;

	/// <summary>
	/// Cached at the end of each Open. StartQuestFromCoop2PSyncData reads it without a null check,
	/// so Open must have run before a coop quest starts.
	/// </summary>
	private BoxCollider m_kuwasikuCollider;

	/// <summary>
	/// Panel created after a successful top-banner data request. It is also registered with
	/// GameManager, so StartQuestFromCoop2PSyncData can close it through GameManager.
	/// _OnCompMoveClose destroys it and clears both references.
	/// </summary>
	private GameObject m_questRewardExplain;

	private Coop2PRoom m_coop2PRoom;

	private EventTopBannerBase m_eventBanner;

	/// <summary>
	/// Conditional banner built by CreateSubEventBanner. While it is non-null no second one is
	/// created. IsShowEventBanner(false) destroys it and sets the field back to null.
	/// </summary>
	private EventTopBannerBase m_eventBanner_sub;

	/// <summary>
	/// Set while CreateSubEventBanner waits for its textures, so a second call during the load does
	/// not start another load or build a duplicate banner.
	/// </summary>
	private bool m_isCreatingEventBannerSub;

	/// <summary>
	/// Set by the no-animation return path in Open, so the sub banner created in OnOpenDeckComplete
	/// is switched on directly instead of animated. It is cleared once a sub banner has been built.
	/// </summary>
	private bool m_noAnimationEventSubBanner;

	private BattleShipController m_battleShipController;

	private AceKillCountController m_aceKillCountController;

	/// <summary>
	/// Default look for a MassiveRaidEventBanner. OnOpenComplete sets NORMAL, or ENEMY when
	/// returning from the deck scene, and ShowEventBanner applies it.
	/// </summary>
	private MassiveRaidEventBanner.BANNER_TYPE m_massiveRaidEventBannerType;

	[SerializeField]
	private GameObject m_multiRoot;

	[SerializeField]
	private GameObject m_singleButton;

	[SerializeField]
	private GameObject m_multiButton;

	[SerializeField]
	private GameObject m_eventTitle;

	[SerializeField]
	private GameObject m_eventIcon;

	[SerializeField]
	private GameObject m_multiIcon;

	public float list_default_y = 130f;

	public float list_line_height = 87.5f;

	/// <summary>
	/// Both banners share the same x and y. The sub banner is offset only on z, so the two occupy
	/// the same place and are swapped by hiding one and showing the other.
	/// </summary>
	private readonly static Vector3 EVENT_BANNER_POS = new Vector3(0f, 230f, 0f);

	private readonly static Vector3 EVENT_BANNER_SUB_POS = new Vector3(0f, 230f, -5f);

	private TYPE type;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	/// <summary>
	/// Replaced by a new empty list on each Open. OnQuestWindowComplete, OpenDialog and
	/// OnCloseDeckComplete each have an obj_list.Count == 0 branch that hands the animation to
	/// m_questList instead.
	/// </summary>
	private List<GuildEventQuestList> obj_list;

	/// <summary>
	/// OpenDialog reads element 0 and OnCloseDeckComplete reads element i, so this list must stay
	/// in step with obj_list whenever entries exist.
	/// </summary>
	private List<Vector2> obj_list_pos;

	/// <summary>
	/// Unfiltered dungeon list from the last Open(List). It feeds both filtered lists and is
	/// searched by id in OnFinishRequestEventListGuest to find a banner texture.
	/// </summary>
	private List<DungeonData> m_DungeonDataList;

	/// <summary>
	/// Quest list from the last Open(ArrayList), passed unchanged to m_questList.SetQuestData.
	/// </summary>
	private ArrayList m_LevelList;

	/// <summary>
	/// Index into m_singleQuestDataList or m_coop2PQuestDataList, depending on the mode.
	/// OnFinishRequestEventListGuest sets it to -1 while it searches for the guest's quest.
	/// </summary>
	private int current_quest_index;

	private QuestDataForEventDungeon current_quest_data;

	/// <summary>
	/// Room index, used as the list index in place of current_quest_index whenever
	/// current_mr_room_data is non-null. Every non-raid selection resets it to 0 and clears the
	/// room data.
	/// </summary>
	private int current_mr_room_index;

	private MassiveRaidEventInfoData.MassiveRaidRoomListData current_mr_room_data;

	private bool m_isInitialize;

	private bool m_isPrologue;

	private TouchCollision m_questCol;

	private QuestListManager m_questList;

	/// <summary>
	/// Scroll offset of the dungeon list, saved in Open only while a dungeon list is showing.
	/// Open(List) restores it after the list has been rebuilt.
	/// </summary>
	private Vector3 m_dungeonListScrollPosition = Vector3.zero;

	/// <summary>
	/// Lets the reward panel open its list only after both OnCompQuestRewardOpen and
	/// OnOpenCompleteReward have run. Whichever runs first finds true and just clears it; the
	/// second finds false and calls ListOpen.
	/// </summary>
	private bool isRewardMove = true;

	/// <summary>
	/// A new token is made on every Open and sent with the step, talk-script and top-banner
	/// requests, so retries within one opening of the window reuse the same value.
	/// </summary>
	private string token = string.Empty;

	/// <summary>
	/// -1 means no helper chosen. It is set from the tapped helper's userId, sent with the step
	/// request, and used to reposition or hide that helper's entry.
	/// </summary>
	private int selectedHelperUserId = -1;

	/// <summary>
	/// Lets the helper tap callback act only once per visit to the helper list. OpenHelperList and
	/// PreparationToHelperSelect clear it.
	/// </summary>
	private bool isHelperSelected;

	/// <summary>
	/// True while the list shown is a dungeon list. Open reads it before updating it, so the scroll
	/// position is saved only when leaving a dungeon list.
	/// </summary>
	private bool m_isDungeonType = true;

	private STATE currentState;

	/// <summary>
	/// Set only by Back in single-mode SELECT. OnCloseComplete then switches WorldMenu to SWIPE,
	/// but only when the close result is -1.
	/// </summary>
	private bool enabledWorldBanner;

	/// <summary>
	/// True from a top-banner tap until OnCompQuestRewardClose. IsRewardTap returns it, and most
	/// tap handlers do nothing while it is set.
	/// </summary>
	private bool eventBannerTapFlag;

	/// <summary>
	/// Set while the deck jump list is showing, which blocks OnPressedYes. obj_questListRoot and
	/// the helper list are hidden for the same period.
	/// </summary>
	private bool m_isShowingDeckJumpList;

	/// <summary>
	/// Cleared by the card-tap callbacks while a card status view is open. The deck and helper
	/// lists read it through IsEnableToViewCharaStatus.
	/// </summary>
	private bool m_IsEnableToViewCharaStatus = true;

	/// <summary>
	/// Texture last assigned to the top banner. OnPressedEventPictBook returns it.
	/// </summary>
	private Texture2D m_currentBannerTexture;

	public DeckListManager m_deckListManager;

	private SelectMode m_currentSelectMode;

	private GameObject m_selectMakeJoinObj;

	private Coop2P_SelectMakeJoinDialog m_selectMakeJoinDialog;

	/// <summary>
	/// These four lists are reused. The Setup methods clear and refill them and return the same
	/// instance, so a reference taken from an earlier call changes when a later call refills the
	/// list.
	/// </summary>
	private List<DungeonData> m_singleDungeonDataList = new List<DungeonData>();

	private List<QuestDataForEventDungeon> m_singleQuestDataList = new List<QuestDataForEventDungeon>();

	private List<DungeonData> m_coop2PDungeonDataList = new List<DungeonData>();

	private List<QuestDataForEventDungeon> m_coop2PQuestDataList = new List<QuestDataForEventDungeon>();

	/// <summary>
	/// Read and reset by the next Open when coop is enabled, so each request to skip straight to
	/// the coop make/join dialog applies to one opening only.
	/// </summary>
	private bool m_isForceOpenSelectMakeJoiun;

	/// <summary>
	/// Holds the original close delegate while StartQuestFromCoop2PSyncData swaps in
	/// OnCloseCompleteFromRoomToQuest. A -3 close passes its code back to this delegate.
	/// </summary>
	private OnCloseCompleteDelegate onCloseCompleteDelegateBackup;

	/// <summary>
	/// Set when a dungeon is tapped. ShowEventBanner clears it after notifying, so the banner shown
	/// right after a dungeon tap is not sent the id of the quest chosen earlier.
	/// </summary>
	private bool m_isFromQuestList;

	/// <summary>
	/// Starts with an empty handler, so OnLegend has a target to invoke even with no subscribers.
	/// </summary>
	public event Action<bool> OnLegendActive = delegate
	{
	};

	public void SetCloseCompleteDelegate(OnCloseCompleteDelegate _act)
	{
		onCloseCompleteDelegate = _act;
	}

	/// <summary>
	/// In a massive-raid room the list shows rooms, so the room index identifies the selected
	/// entry. Example: room 2, quest 5 gives 2; with no room data it gives 5.
	/// </summary>
	private int GetQuestListIndex()
	{
		return (current_mr_room_data == null) ? current_quest_index : current_mr_room_index;
	}

	public void SetActiveOnlyQuestListMenuObj(bool isActive)
	{
		m_questList.SetActiveOnlyQuestListMenuObj(isActive);
	}

	public bool GetActiveOnlyQuestListMenuObj()
	{
		return m_questList.GetActiveOnlyQuestListMenuObj();
	}

	public void SetActiveQuestListCamera(bool isActive)
	{
		m_questList.QuestListCamera.enabled = isActive;
	}

	public bool GetActiveQuestListCamera()
	{
		return m_questList.QuestListCamera.enabled;
	}

	public HelperListManager HelperList => helperList;

	public void OnLegend(bool isLegend)
	{
		this.OnLegendActive?.Invoke(isLegend);
	}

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

	public bool IsSingleMode => m_currentSelectMode == SelectMode.Single;

	public bool IsCoop2PMode => m_currentSelectMode == SelectMode.Multi;

	public void SetForceOpenSelectMakeJoin(bool isOpen)
	{
		m_isForceOpenSelectMakeJoiun = isOpen;
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Checked every frame. When Multi mode is in its room but GameManager no longer reports coop,
	/// the window returns to Single and closes with -3. Setting Single first keeps this from firing
	/// again on the next frame. StopAllCoroutines stops only this component's routines, not those
	/// started on GameManager or Coop2PManager.
	/// </summary>
	private void Update()
	{
		if (m_currentSelectMode == SelectMode.Multi && !EL_Singleton<GameManager>.GetInstance().IsCoop2P() && currentState == STATE.COOP2P_ROOM)
		{
			m_currentSelectMode = SelectMode.Single;
			StopAllCoroutines();
			Close(-3);
		}
	}

	/// <summary>
	/// Both filtered dungeon lists are built before Open runs. The character and detail text are
	/// hidden when a top banner exists. The saved dungeon scroll position is applied after Open,
	/// because Open rebuilds the list contents.
	/// </summary>
	public void Open(List<DungeonData> _data_list)
	{
		m_DungeonDataList = _data_list;
		SetupCoop2PDungeonDataList(m_DungeonDataList);
		SetupSingleDungeonDataList(m_DungeonDataList);
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance != null)
		{
			SetActiveCatAndDetailText(!instance.hasTopBanner());
		}
		type = TYPE.DUNGEON;
		Open();
		if (m_questList != null)
		{
			m_questList.SetScrollPosition(m_dungeonListScrollPosition);
		}
	}

	/// <summary>
	/// Only the coop quest list is built here; GetQuestListCount inside Open rebuilds both quest
	/// lists from GameManager's current difficulty.
	/// </summary>
	public void Open(ArrayList _data_list)
	{
		m_LevelList = _data_list;
		SetupCoop2PQuestDataList(_data_list);
		type = TYPE.LEVEL;
		Open();
	}

	private void Open()
	{
		// Stays OPEN except on the no-animation return path, which switches to SELECT_QUEST when
		// the stored quest index no longer exists. The final ChangeState applies whichever value
		// remains.
		STATE state = STATE.OPEN;
		if (!EL_Singleton<PlayersStatus>.GetInstance().IsCoop2PEnable())
		{
			m_multiRoot.SetActive(false);
			m_eventTitle.SetActive(true);
		}
		m_deckListManager.setShowDeckListDelegate(showDeckListDelegate);
		m_deckListManager.setHideDeckListDelegate(hideDeckListDelegate);
		m_deckListManager.setOnClickDeckChangeBtn(onClickDeckChangeBtn);
		// False when returning from the deck scene during an event. That case skips the opening
		// animation and reselects the previous quest directly.
		bool flag = true;
		if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene() && EL_Singleton<GameManager>.GetInstance().getIsEvent())
		{
			flag = false;
		}
		// Taken from m_isForceOpenSelectMakeJoiun only when coop is enabled, and the field is
		// reset here, so the skip-to-dialog request is used once.
		bool flag2 = false;
		if (EL_Singleton<PlayersStatus>.GetInstance().IsCoop2PEnable())
		{
			flag2 = m_isForceOpenSelectMakeJoiun;
			m_isForceOpenSelectMakeJoiun = false;
		}
		EL_Singleton<GameManager>.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.OPEN);
		m_titleText.Text = GameString.GetString((m_currentSelectMode == SelectMode.Single) ? "EVENT_QUEST_TITLE" : "COOP2P_ROOM_TITLE");
		m_detailText.Text = GameString.GetString((type == TYPE.LEVEL) ? "EVENT_STAGE_DETAIL" : "EVENT_QUEST_DETAIL");
		obj_list = new List<GuildEventQuestList>();
		obj_list_pos = new List<Vector2>();
		int list_num = 0;
		// The dungeon lists are rebuilt again here because Open is also reached from the
		// OnFailedCreateRoom handler, which does not pass fresh data.
		if (type == TYPE.DUNGEON)
		{
			SetupSingleDungeonDataList(m_DungeonDataList);
			SetupCoop2PDungeonDataList(m_DungeonDataList);
			if (m_currentSelectMode == SelectMode.Single)
			{
				list_num = m_singleDungeonDataList.Count;
			}
			else
			{
				list_num = m_coop2PDungeonDataList.Count;
			}
		}
		else
		{
			m_multiRoot.SetActive(false);
			list_num = GetQuestListCount();
		}
		// The collision and list prefabs are created only on the first Open and reused afterwards;
		// the list is parented under the collision object.
		if (m_questCol == null)
		{
			m_questCol = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestListCollision"))).GetComponent<TouchCollision>();
			m_questCol.transform.parent = obj_questListRoot.transform;
			m_questCol.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		if (m_questList == null)
		{
			m_questList = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestList"))).GetComponent<QuestListManager>();
			// The prefab's own local position is read before reparenting and added back
			// afterwards, so its offset is kept relative to the collision object.
			Vector3 localPosition = m_questList.transform.localPosition;
			m_questList.transform.parent = m_questCol.transform;
			m_questList.transform.localPosition += localPosition;
			m_questList.Initialize(this);
			// A difficulty change recounts the quests for the current mode and shows the not-found
			// text when the count is zero. The closure writes to the captured list_num.
			m_questList.OnChangeDifficultyMode = delegate
			{
				list_num = GetQuestListCount();
				m_NotFoundText.gameObject.SetActive(list_num <= 0);
			};
		}
		// The scroll position is saved before m_isDungeonType is updated, so the value recorded
		// belongs to the list being replaced.
		if (m_isDungeonType)
		{
			m_dungeonListScrollPosition = m_questList.GetScrollPosition();
		}
		m_isDungeonType = (type == TYPE.DUNGEON);
		m_questList.Setup();
		if (type == TYPE.DUNGEON)
		{
			if (m_currentSelectMode == SelectMode.Single)
			{
				m_questList.SetDungeonData(m_singleDungeonDataList, OnPressedQuestList);
			}
			else
			{
				m_questList.SetDungeonData(m_coop2PDungeonDataList, OnPressedQuestList);
			}
			m_questList.DestroyClearDeckButton();
		}
		else
		{
			if (m_currentSelectMode == SelectMode.Single)
			{
				m_questList.SetQuestData(m_LevelList, OnPressedLevelList, OnPressedLeveTalkScriptlList, OnPressedLevelRaidList, OnPressedEventPictBook, OnPressedMassiveRaidList, obj_quest_list_window, m_BgTexture, m_HelperTitleTexture);
			}
			else
			{
				m_questList.SetQuestData(m_LevelList, OnPressedLevelList, OnPressedLeveTalkScriptlList, OnPressedLevelRaidList, OnPressedEventPictBook, OnPressedMassiveRaidList, obj_quest_list_window, m_BgTexture, m_HelperTitleTexture);
			}
			list_num = GetQuestListCount();
		}
		// Touch and swipe on the collision are sent by name to the list's OnTouch and OnSwipe
		// methods.
		m_questCol.Initialize(m_questList.gameObject, "OnTouch", "OnSwipe");
		obj_title_quest.SetActive(type == TYPE.DUNGEON);
		obj_title_level.SetActive(type == TYPE.LEVEL);
		SetTopBannerImg(flag, IsCoop2PMode);
		SetTopBannerButton();
		m_NotFoundText.gameObject.SetActive(list_num <= 0);
		Deck.gameObject.SetActive(false);
		// Switching decks re-runs the quest condition check, so the conditional banner and the
		// stored clear state follow the chosen deck.
		Deck.SetChangeDeckCallbackWithNextDeckNo(delegate(int nextDeckNo)
		{
			CheckConditionalQuest(nextDeckNo);
		});
		// The first Open plays or skips the intro. Later Opens, after OnOpenComplete has set
		// m_isInitialize, go to the branches below instead.
		if (!m_isInitialize)
		{
			Deck.setShowDeckListDelegate(showDeckList);
			// Title and window start collapsed, so both the animated path and the direct paths
			// grow them from zero.
			obj_title.transform.localScale = Vector3.zero;
			obj_window.transform.localScale = new Vector3(1f, 0f, 1f);
			// Forced make/join path: the window appears at full scale at once. Back gets the same
			// +500 x shift that OnQuestWindowComplete would animate, and Multi mode opens without
			// the close tween.
			if (flag2)
			{
				OnOpenComplete();
				obj_window.transform.localScale = Vector3.one;
				obj_title.transform.localScale = Vector3.one;
				Vector3 localPosition2 = ButtonBack.gameObject.transform.localPosition;
				ButtonBack.transform.localPosition = new Vector3(localPosition2.x + 500f, localPosition2.y, localPosition2.z);
				SwitchMultiMode(false);
			}
			else if (flag)
			{
				// Animated chain: title scale, then OnExplainComplete opens the window, then
				// OnQuestWindowComplete, then OnOpenComplete. Each step is named as an iTween
				// completion target on this object.
				iTween.ScaleTo(obj_title, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnExplainComplete", "oncompletetarget", base.gameObject));
			}
			else
			{
				// Return from the deck scene: the list and window are shown at once, and the quest
				// index, room index and room data are restored from GameManager so the earlier
				// selection can resume.
				obj_title.transform.localScale = Vector3.one;
				m_questList.OpenListWithoutAnimation();
				Vector3 localScale = obj_window.transform.localScale;
				obj_window.transform.localScale = new Vector3(localScale.x, 1f, localScale.z);
				Vector3 localPosition3 = ButtonBack.gameObject.transform.localPosition;
				ButtonBack.transform.localPosition = new Vector3(localPosition3.x + 500f, localPosition3.y, localPosition3.z);
				OnOpenComplete();
				m_questList.SetQuestListMenuActive(false);
				GameManager instance = EL_Singleton<GameManager>.GetInstance();
				current_quest_index = instance.getNowQuestIndex();
				current_mr_room_index = instance.getNowMRRoomIndex();
				MassiveRaidEventInfoData massiveRaidEventInfoData = instance.GetMassiveRaidEventInfoData();
				current_mr_room_data = null;
				if (massiveRaidEventInfoData != null)
				{
					current_mr_room_data = massiveRaidEventInfoData.GetRoomListData(current_mr_room_index);
				}
				if (m_currentSelectMode == SelectMode.Single)
				{
					current_quest_data = SetupSingleQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				else
				{
					current_quest_data = SetupCoop2PQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				// If the restored index still exists, SelectQuest resumes at OnOpenListComplete
				// with buttons and scrolling disabled. Otherwise the deck-scene flag is cleared,
				// the current dungeon's big banner is shown, and the window stays at quest
				// selection.
				int questListIndex = GetQuestListIndex();
				if (m_questList.GetQuestListCount() > questListIndex)
				{
					m_noAnimationEventSubBanner = true;
					m_questList.SetAllButton(false);
					m_questList.SelectQuest(OnOpenListComplete, questListIndex, false);
					m_questList.SetDisableScroll();
				}
				else
				{
					instance.setIsFromeDeckScene(false);
					int dungeon_index = EL_Singleton<AreaManager>.GetInstance().Dungeon_index;
					List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
					if (dungeonDataList != null && dungeonDataList.Count > dungeon_index)
					{
						DungeonData dungeonData = dungeonDataList[dungeon_index];
						if (dungeonData != null)
						{
							instance.SetTopBannerTexture(dungeonData.bigBannerTexture);
						}
						SetTopBannerImg(withAnimation: false);
					}
					state = STATE.SELECT_QUEST;
				}
			}
		}
		else if (flag2)
		{
			OnOpenComplete();
			obj_window.transform.localScale = Vector3.one;
			obj_title.transform.localScale = Vector3.one;
			Vector3 localPosition4 = ButtonBack.gameObject.transform.localPosition;
			ButtonBack.transform.localPosition = new Vector3(localPosition4.x + 500f, localPosition4.y, localPosition4.z);
			SwitchMultiMode(false);
		}
		else if (m_isPrologue)
		{
			iTween.ScaleTo(base.gameObject, iTween.Hash("y", 1f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnExplainComplete", "oncompletetarget", base.gameObject));
		}
		else
		{
			OnExplainComplete();
		}
		// The helper collision's box is made as wide as the screen. orthographicSize*2 is the view
		// height and the aspect ratio converts it to width; for example, a size of 320 at
		// 1920x1080 gives 640*1.778 ≈ 1138 units.
		BoxCollider componentInChildren = helperTouchCollision.GetComponentInChildren<BoxCollider>();
		if (componentInChildren != null)
		{
			float num = EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize * 2f * ((float)Screen.width / (float)Screen.height);
			Vector3 size2 = componentInChildren.size;
			componentInChildren.size = new Vector3(num, size2.y, size2.z);
		}
		token = Utils.GenerateQuestToken();
		m_kuwasikuCollider = m_kuwasiku.GetComponent<BoxCollider>();
		UpdateModeButtonColors();
		// ChangeState runs last, so button enablement reflects the finished setup; for any state
		// other than OPEN it also toggles the multi root.
		ChangeState(state);
	}

	/// <summary>
	/// Hides the button first, then shows it only when the dungeon choice is non-zero, GameManager
	/// reports it tappable, and no helper card view is open.
	/// </summary>
	public void SetTopBannerButton()
	{
		m_kuwasiku.SetActive(value: false);
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		if (instance.GetEventQuestTopBannerEventDungeonIdChoice() == 0)
		{
			return;
		}
		if (!instance.IsQuestBannerTap(instance.GetEventQuestTopBannerEventDungeonIdChoice().ToString()))
		{
			return;
		}
		if (helperList != null && helperList.IsCardView())
		{
			return;
		}
		m_kuwasiku.SetActive(value: true);
	}

	/// <summary>
	/// With animation, the root's current scale is saved as the target, y is collapsed to 0, and
	/// the root tweens back over 0.4 seconds. Coop mode uses the coop banner texture, and the
	/// chosen texture is remembered for OnPressedEventPictBook.
	/// </summary>
	public void SetTopBannerImg(bool withAnimation = true, bool isCoop2p = false)
	{
		Vector3 localScale = m_BannerRoot.transform.localScale;
		Vector3 result = localScale;
		localScale.y = 0f;
		if (withAnimation)
		{
			m_BannerRoot.transform.localScale = localScale;
		}
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance != null)
		{
			Texture2D texture2D = instance.eventQuestTopBanner;
			if (isCoop2p)
			{
				texture2D = instance.Coop2pEventTopBannerTexture;
			}
			m_BannerImage.renderer.material.mainTexture = texture2D;
			m_currentBannerTexture = texture2D;
		}
		if (withAnimation)
		{
			iTween.ScaleTo(m_BannerRoot, iTween.Hash("scale", result, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	public void SetActiveCatAndDetailText(bool flg)
	{
		m_Chara.SetActive(flg);
		m_detailText.gameObject.SetActive(flg);
	}

	/// <summary>
	/// Called by name when the title animation ends. It opens the list and grows the window, and
	/// the window's completion calls OnQuestWindowComplete.
	/// </summary>
	private void OnExplainComplete()
	{
		m_questList.OpenList(0.2f);
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnQuestWindowComplete", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Entries slide in with a 0.1 second stagger per index, and only the last entry's tween calls
	/// OnOpenComplete. On the first open Back slides 500 to the right; with no entries, Back's
	/// tween is what calls OnOpenComplete. Later opens with no entries call it directly.
	/// </summary>
	private void OnQuestWindowComplete()
	{
		for (int i = 0; i < obj_list.Count; i++)
		{
			iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "delay", (float)i * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", (i != obj_list.Count - 1) ? "dummy" : "OnOpenComplete", "oncompletetarget", base.gameObject));
		}
		if (!m_isInitialize)
		{
			if (obj_list.Count == 0)
			{
				iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", ButtonBack.transform.localPosition.x + 500f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnOpenComplete", "oncompletetarget", base.gameObject));
			}
			else
			{
				iTween.MoveTo(ButtonBack.gameObject, iTween.Hash("x", ButtonBack.transform.localPosition.x + 500f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		else if (obj_list.Count == 0)
		{
			OnOpenComplete();
		}
	}

	/// <summary>
	/// Marks the window initialized, so later Opens skip the intro. DUNGEON enables dungeon
	/// selection, LEVEL enables quest selection and shows the event banner, and DECK brings up the
	/// battle-ship or ace-kill menu in place of the event banner.
	/// </summary>
	private void OnOpenComplete()
	{
		m_isInitialize = true;
		if (type == TYPE.DUNGEON)
		{
			ChangeState(STATE.SELECT);
		}
		else if (type == TYPE.LEVEL)
		{
			ChangeState(STATE.SELECT_QUEST);
			m_questList.SetQuestListMenuActive(true);
			m_massiveRaidEventBannerType = MassiveRaidEventBanner.BANNER_TYPE.NORMAL;
			if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
			{
				m_massiveRaidEventBannerType = MassiveRaidEventBanner.BANNER_TYPE.ENEMY;
			}
			IsShowEventBanner();
		}
		else if (type == TYPE.DECK)
		{
			if (IsNeedBattleShipController())
			{
				IsShowEventBanner(isShow: false);
				isShowBattleShipMenu(isActive: true);
			}
			else if (IsNeedAceKillCountController())
			{
				IsShowEventBanner(isShow: false);
				SetActiveAceKillCountMenu(isActive: true);
			}
		}
	}

	/// <summary>
	/// The whole object collapses in y over 0.3 seconds, and the result code reaches
	/// OnCloseComplete through iTween's oncompleteparams.
	/// </summary>
	private void Close(int result)
	{
		ChangeState(STATE.CLOSE);
		m_questList.CloseList(0.3f);
		iTween.ScaleTo(base.gameObject, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseComplete", "oncompletetarget", base.gameObject, "oncompleteparams", result));
	}

	/// <summary>
	/// A non-negative result indexes the mode's filtered dungeon list. A dungeon that needs an
	/// update offers the store and, on No, only re-enables scrolling. A dungeon with qtMemChk shows
	/// the low-quality dialog first on low-quality settings, unless noQualityCheck is set.
	/// </summary>
	private void CloseWindow(int result, bool noQualityCheck = false)
	{
		DungeonData selected = null;
		if (result >= 0)
		{
			if (m_currentSelectMode == SelectMode.Single)
			{
				selected = m_singleDungeonDataList[result];
			}
			else
			{
				selected = m_coop2PDungeonDataList[result];
			}
		}
		if (selected != null && selected.needUpdate)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("EVENT_DUNGEON_ERROR_VERSION"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				if (_result == DialogManager.RESULT_YES)
				{
					Native.launchMyselfMarket();
				}
				else
				{
					m_questList.SetEnableScroll();
				}
			});
		}
		else
		{
			if (selected != null && !noQualityCheck && selected.qtMemChk)
			{
				bool isLowerQuality = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
				if (isLowerQuality)
				{
					Utils.ShowLowQualityDialog(delegate
					{
						CompleteCloseWindow(selected, result);
					});
					return;
				}
			}
			CompleteCloseWindow(selected, result);
		}
	}

	/// <summary>
	/// Stores the stage index and marks the flow as an event before closing. A selected dungeon
	/// with talk text sets m_isPrologue, which collapses the whole object instead of just the
	/// window and makes the next Open scale it back. Both paths end in OnCloseDeck.
	/// </summary>
	private void CompleteCloseWindow(DungeonData selected, int result)
	{
		EL_Singleton<GameManager>.GetInstance().setNowStageIndex(result);
		EL_Singleton<GameManager>.GetInstance().setIsEvent(true);
		ChangeState(STATE.CLOSE);
		m_questList.CloseList(0.3f);
		m_isPrologue = false;
		if (result >= 0 && type == TYPE.DUNGEON)
		{
			DungeonData dungeonData = selected;
			if (dungeonData.talkText != null && dungeonData.talkText.Length > 0)
			{
				m_isPrologue = true;
			}
		}
		if (m_isPrologue)
		{
			iTween.ScaleTo(base.gameObject, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseDeck", "oncompletetarget", base.gameObject, "oncompleteparams", result));
		}
		else
		{
			iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseDeck", "oncompletetarget", base.gameObject, "oncompleteparams", result));
		}
	}

	/// <summary>
	/// Closes normally, then hides the selected helper's entry with no delay.
	/// </summary>
	private void OnCloseDeck(int result)
	{
		OnCloseComplete(result);
		helperList.HiddenItem(0f, selectedHelperUserId);
	}

	/// <summary>
	/// Closes from the helper step. The helper list shrinks, the quest collision is re-enabled, and
	/// the window collapses before OnCloseComplete receives the result.
	/// </summary>
	private void CloseHelperList(int result)
	{
		ChangeState(STATE.CLOSE);
		helperList.CloseScaleAnimation();
		m_questCol.gameObject.SetActive(true);
		helperTitleObject.SetActive(false);
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCloseComplete", "oncompletetarget", base.gameObject, "oncompleteparams", result));
	}

	/// <summary>
	/// Destroys any list entries, then looks up the world menu by its instance name. Only a -1
	/// result after Back from dungeon selection switches the world menu to SWIPE. The stored
	/// delegate receives the result last.
	/// </summary>
	private void OnCloseComplete(int result)
	{
		if ((bool)EL_Singleton<NotificationManager>.GetInstance())
		{
			EL_Singleton<NotificationManager>.GetInstance().Close();
		}
		for (int i = 0; i < obj_list.Count; i++)
		{
			UnityEngine.Object.Destroy(obj_list[i].gameObject);
		}
		GameObject gameObject = GameObject.Find("WorldMenu(Clone)");
		if ((gameObject != null && result == -1) && enabledWorldBanner)
		{
			enabledWorldBanner = false;
			WorldMenu component = gameObject.GetComponent<WorldMenu>();
			component.ChangeState(WorldMenu.STATE.SWIPE);
		}
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(result);
		}
	}

	/// <summary>
	/// Ignored during a banner tap. In coop, GameManager's dungeon list is filtered the same way as
	/// m_coop2PDungeonDataList, so the tapped index picks the same dungeon, whose id and title are
	/// stored on Coop2PManager before the window closes.
	/// </summary>
	private void OnPressedQuestList(int result)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			if (EL_Singleton<Coop2PManager>.GetInstance() != null && result >= 0)
			{
				List<DungeonData> list = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
				if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
				{
					list = SetupCoop2PQuestList(list);
				}
				if (list.Count > result)
				{
					DungeonData dungeonData = list[result];
					EL_Singleton<Coop2PManager>.GetInstance().EventID = dungeonData.id;
					EL_Singleton<Coop2PManager>.GetInstance().DungeonTitle = dungeonData.title;
				}
			}
			m_isFromQuestList = true;
			CloseWindow(result);
		}
	}

	/// <summary>
	/// A non-negative index selects a quest from the mode's filtered list and clears any room
	/// selection. A negative index closes with that code.
	/// </summary>
	private void OnPressedLevelList(int result)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			m_questList.SetQuestListMenuActive(false);
			if (result >= 0)
			{
				current_quest_index = result;
				current_mr_room_index = 0;
				current_mr_room_data = null;
				GameManager instance = EL_Singleton<GameManager>.GetInstance();
				instance.setNowQuestIndex(result);
				if (m_currentSelectMode == SelectMode.Single)
				{
					current_quest_data = SetupSingleQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				else
				{
					current_quest_data = SetupCoop2PQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				if (current_quest_data.qtMemChk)
				{
					bool isLowerQuality = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
					if (isLowerQuality)
					{
						Utils.ShowLowQualityDialog(delegate
						{
							OpenDialog();
						});
						return;
					}
				}
				OpenDialog();
			}
			else
			{
				Close(result);
			}
		}
	}

	/// <summary>
	/// A non-negative index sends the talk script request for that quest, with the list in
	/// LIST_MOVE. -1 instead requests the current dungeon's prologue script by its talkScriptId.
	/// Other negative values do nothing.
	/// </summary>
	public void OnPressedLeveTalkScriptlList(int result)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			int num = result;
			if (num >= 0)
			{
				ChangeState(STATE.LIST_MOVE);
				current_quest_index = num;
				current_mr_room_index = 0;
				current_mr_room_data = null;
				if (m_currentSelectMode == SelectMode.Single)
				{
					current_quest_data = SetupSingleQuestDataList(EL_Singleton<GameManager>.GetInstance().GetQuestDataList(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()))[current_quest_index];
				}
				else
				{
					current_quest_data = SetupCoop2PQuestDataList(EL_Singleton<GameManager>.GetInstance().GetQuestDataList(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()))[current_quest_index];
				}
				NetworkRequestManager.GetInstance().requestEventDungeonTalkScript(current_quest_data, AbstractNetworkAction.userId, token, OnEventDungeonTalkScriptComplete);
			}
			else if (result == -1)
			{
				RewardTap(active: false);
				int dungeon_index = EL_Singleton<AreaManager>.GetInstance().Dungeon_index;
				List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
				DungeonData dungeonData = dungeonDataList[dungeon_index];
				int talkScriptId = dungeonData.talkScriptId;
				NetworkRequestManager.GetInstance().requestEventDungeonPrologTalkScript(talkScriptId, AbstractNetworkAction.userId, OnEventDungeonPrologTalkScriptComplete);
			}
		}
	}

	/// <summary>
	/// Selects a raid quest and flags GameManager with its raid boss id. The close delegate is
	/// replaced with OnCloseCompleteRaidList, so this close leads to the raid battle scene instead
	/// of the caller's delegate.
	/// </summary>
	public void OnPressedLevelRaidList(int result)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			int num = result;
			if (num >= 0)
			{
				GameManager instance = EL_Singleton<GameManager>.GetInstance();
				current_quest_index = num;
				current_mr_room_index = 0;
				current_mr_room_data = null;
				instance.setNowQuestIndex(num);
				if (m_currentSelectMode == SelectMode.Single)
				{
					current_quest_data = SetupSingleQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				else
				{
					current_quest_data = SetupCoop2PQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				instance.SetCurrentQuestData(current_quest_data);
				instance.SetFromQuestListToRaidData(flag: true, current_quest_data.eventQuestRaidBossID);
				SetCloseCompleteDelegate(OnCloseCompleteRaidList);
				Close(result);
			}
			else
			{
				Close(result);
			}
		}
	}

	/// <summary>
	/// Returns null while a banner tap is in progress; otherwise it disables banner input and
	/// returns the banner texture last set by SetTopBannerImg.
	/// </summary>
	public Texture2D OnPressedEventPictBook()
	{
		if (IsRewardTap())
		{
			return null;
		}
		RewardTap(active: false);
		return m_currentBannerTexture;
	}

	/// <summary>
	/// Stores both the room and the quest indexes and passes the room data to GameManager, so
	/// GetQuestListIndex and the step request use the room. A negative roomIndex closes with that
	/// value.
	/// </summary>
	public void OnPressedMassiveRaidList(int roomIndex, int questIndex)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			m_questList.SetQuestListMenuActive(false);
			if (roomIndex >= 0)
			{
				current_mr_room_index = roomIndex;
				current_quest_index = questIndex;
				GameManager instance = EL_Singleton<GameManager>.GetInstance();
				instance.setNowMRRoomIndex(roomIndex);
				instance.setNowQuestIndex(questIndex);
				MassiveRaidEventInfoData massiveRaidEventInfoData = instance.GetMassiveRaidEventInfoData();
				current_mr_room_data = null;
				if (massiveRaidEventInfoData != null)
				{
					current_mr_room_data = massiveRaidEventInfoData.GetRoomListData(current_mr_room_index);
				}
				if (m_currentSelectMode == SelectMode.Single)
				{
					current_quest_data = SetupSingleQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				else
				{
					current_quest_data = SetupCoop2PQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()))[current_quest_index];
				}
				instance.SetCurrentQuestData(current_quest_data);
				instance.SetCurrentMassiveRaidRoomData(current_mr_room_data);
				if (current_quest_data.qtMemChk)
				{
					bool isLowerQuality = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
					if (isLowerQuality)
					{
						Utils.ShowLowQualityDialog(delegate
						{
							OpenDialog();
						});
						return;
					}
				}
				OpenDialog();
			}
			else
			{
				Close(roomIndex);
			}
		}
	}

	/// <summary>
	/// With entries, the selected one slides to 20 below the first entry's y after the others have
	/// left, and the rest slide out to x 500. With no entries, the list manager animates the
	/// selection and calls OnOpenListComplete. Either way the raid banner switches to ENEMY.
	/// </summary>
	private void OpenDialog()
	{
		ChangeState(STATE.LIST_MOVE);
		for (int i = 0; i < obj_list.Count; i++)
		{
			if (i == GetQuestListIndex())
			{
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("y", obj_list_pos[0].y - 20f, "islocal", true, "time", 0.2f, "delay", (float)(obj_list.Count - 1) * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnOpenListComplete", "oncompletetarget", base.gameObject));
			}
			else
			{
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", 500, "islocal", true, "time", 0.2f, "delay", (float)i * 0.1f, "easetype", iTween.EaseType.linear));
			}
		}
		if (obj_list.Count == 0)
		{
			m_questList.SetAllButton(false);
			m_questList.SelectQuest(OnOpenListComplete, GetQuestListIndex(), true);
		}
		ChangeMassiveRaidEventBanner(MassiveRaidEventBanner.BANNER_TYPE.ENEMY);
	}

	/// <summary>
	/// Single mode goes to the helper list, except in massive-raid events, where InvalidHelper
	/// skips it. Coop mode takes the quest from the coop list and starts room creation on
	/// GameManager, whose OnCreateRoom callback starts the room UI routine on this object.
	/// </summary>
	private void OnOpenListComplete()
	{
		if (m_currentSelectMode == SelectMode.Single)
		{
			if (current_quest_data != null && InvalidHelper())
			{
				StartCoroutine(SkipHelperList());
			}
			else
			{
				OpenHelperList();
			}
		}
		else
		{
			ButtonBack.ButtonEnable = false;
			current_quest_data = m_coop2PQuestDataList[current_quest_index];
			EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(current_quest_data);
			EL_Singleton<Coop2PManager>.GetInstance().QuestID = current_quest_data.id4StepGen;
			EL_Singleton<Coop2PManager>.GetInstance().OnCreateRoom = delegate
			{
				StartCoroutine("ShowRoomUIRouitne");
			};
			EL_Singleton<GameManager>.GetInstance().StartCoroutine(EL_Singleton<Coop2PManager>.GetInstance().MakeRoomRoutine(current_quest_data.id4StepGen, 1));
		}
		if (m_questList != null)
		{
			m_questList.RestoreDisplayMainInfo();
		}
	}

	/// <summary>
	/// Waits 0.3 seconds only when returning from the deck scene, then goes straight to deck
	/// selection as if a helper had been picked.
	/// </summary>
	private IEnumerator SkipHelperList()
	{
		if (EL_Singleton<GameManager>.I.getIsFromeDeckScene())
		{
			yield return new WaitForSeconds(0.3f);
		}
		OnSelectHelperComplete();
	}

	/// <summary>
	/// Switches to the helper step. The quest collision is turned off and the helper collision
	/// takes over touch. The helper callback acts on the first tap only: it records the helper's
	/// userId, closes the list, and moves on to the deck.
	/// </summary>
	private void OpenHelperList()
	{
		type = TYPE.HELPER;
		ChangeState(STATE.SELECT_HELPER);
		isHelperSelected = false;
		helperList.Initialize();
		helperList.Setup();
		helperList.transform.localScale = Vector3.one;
		helperList.SetHelperListData(EL_Singleton<GameManager>.GetInstance().GetHelpersWithoutExpired(), delegate(HelperData helperData)
		{
			if (!IsRewardTap())
			{
				if (!isHelperSelected)
				{
					ButtonBack.ButtonEnable = false;
					isHelperSelected = true;
					selectedHelperUserId = helperData.status.userId;
					helperList.CloseList(0.3f, helperData.status.userId, -210f);
					OnHelperCloseComplete();
					RewardTap(active: false);
				}
			}
		});
		helperList.SetCardTapCallBacks(delegate
		{
			SetViewCharaStatusFlag();
		}, delegate
		{
			ResetViewCharaStatusFlag();
		}, IsEnableToViewCharaStatus);
		m_questCol.gameObject.SetActive(false);
		helperTouchCollision.gameObject.SetActive(true);
		helperTouchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe");
		if (helperDetailTouchCollision != null)
		{
			helperDetailTouchCollision.gameObject.SetActive(false);
			helperDetailTouchCollision.Initialize(helperList.gameObject, "OnCardTap", string.Empty);
		}
		helperTitleObject.SetActive(true);
		helperTitle.text = GameString.GetString("HELPER_SELECT_TITLE");
		helperTitle.Commit();
		helperList.OpenList(0.3f);
	}

	/// <summary>
	/// Restores the quest collision and the detail tap collision, then grows the window, whose
	/// completion calls OnSelectHelperComplete.
	/// </summary>
	private void OnHelperCloseComplete()
	{
		m_questCol.gameObject.SetActive(true);
		helperTitleObject.SetActive(false);
		helperTouchCollision.gameObject.SetActive(false);
		if (helperDetailTouchCollision != null)
		{
			helperDetailTouchCollision.gameObject.SetActive(true);
		}
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnSelectHelperComplete", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Yes and No are collapsed on x until OnOpenDeckComplete grows them. The deck collision stays
	/// off until the deck has opened. The deck is offset by -50 in massive-raid events. The
	/// deck-scene flag is cleared right after the texture load request is issued.
	/// </summary>
	private void OnSelectHelperComplete()
	{
		ButtonYes.gameObject.transform.localScale = new Vector3(0f, 1f, 1f);
		ButtonNo.gameObject.transform.localScale = new Vector3(0f, 1f, 1f);
		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(delegate
		{
			Deck.gameObject.SetActive(true);
			GameObject deckCollisiion = Deck.GetDeckCollisiion();
			if ((bool)deckCollisiion)
			{
				deckCollisiion.SetActive(false);
			}
			Deck.InitDeck(delegate
			{
				type = TYPE.LEVEL;
				OnOpenDeckComplete();
			}, current_quest_data, current_quest_data.getDeckLimiter(), (!IsMassiveRaidEvent()) ? 0f : (-50f));
			Deck.SetCardTapCallBacks(delegate
			{
				SetViewCharaStatusFlag();
			}, delegate
			{
				ResetViewCharaStatusFlag();
			}, IsEnableToViewCharaStatus);
			m_questList.ShowSelectedQuest(GetQuestListIndex());
		});
		EL_Singleton<GameManager>.GetInstance().setIsFromeDeckScene(false);
	}

	/// <summary>
	/// Moves to DECK and PREPARATION, which enables Yes and No. The buttons appear instantly after
	/// a deck-scene return and tween in otherwise. The conditional sub banner is built without
	/// animation when Open took the no-animation path.
	/// </summary>
	private void OnOpenDeckComplete()
	{
		type = TYPE.DECK;
		if (IsNeedBattleShipController())
		{
			IsShowEventBanner(isShow: false);
			isShowBattleShipMenu(isActive: true);
		}
		else if (IsNeedAceKillCountController())
		{
			IsShowEventBanner(isShow: false);
			SetActiveAceKillCountMenu(isActive: true);
		}
		ChangeState(STATE.PREPARATION);
		if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
		{
			ButtonYes.gameObject.transform.localScale = Vector3.one;
			ButtonNo.gameObject.transform.localScale = Vector3.one;
		}
		else
		{
			iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash("x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash("x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear));
		}
		GameObject deckCollisiion = Deck.GetDeckCollisiion();
		if ((bool)deckCollisiion)
		{
			deckCollisiion.SetActive(true);
		}
		CreateSubEventBanner(!m_noAnimationEventSubBanner);
	}

	/// <summary>
	/// Hides the helper entry and closes the deck, then OnCloseDeckComplete returns to helper
	/// selection.
	/// </summary>
	private void CloseDialog()
	{
		ChangeState(STATE.LIST_MOVE);
		helperList.HiddenItem(0.2f, selectedHelperUserId);
		Deck.CloseAnimation(delegate
		{
			OnCloseDeckComplete();
		});
	}

	/// <summary>
	/// Entries tween back to their saved positions, with the selected one moving first. With no
	/// entries, the list manager cancels the selection and OnCloseQuestComplete re-enables its
	/// buttons.
	/// </summary>
	private void OnCloseDeckComplete()
	{
		ChangeState(STATE.SELECT_HELPER);
		Deck.gameObject.SetActive(false);
		for (int i = 0; i < obj_list.Count; i++)
		{
			iTween.MoveTo(obj_list[i].gameObject, iTween.Hash("x", obj_list_pos[i].x, "y", obj_list_pos[i].y, "islocal", true, "time", 0.2f, "delay", (i == GetQuestListIndex()) ? 0f : ((float)i * 0.1f), "easetype", iTween.EaseType.linear));
		}
		if (obj_list.Count == 0)
		{
			m_questList.CancelQuest(OnCloseQuestComplete, GetQuestListIndex());
		}
	}

	public void OnCloseQuestComplete()
	{
		m_questList.SetAllButton(true);
	}

	/// <summary>
	/// Locks the deck and fixes up area data. A current area with id or worldId 0 is replaced by a
	/// temporary area, and a pending open-after-clear area becomes the next area. The talk images
	/// of up to five talk types are joined with '|'. Example: types 0 and 3 with images a and b
	/// give "a|b", with uiType taken from type 3.
	/// </summary>
	public void OnBeforeQuestConfirm()
	{
		ChangeState(STATE.BEFORE_CONFIRM);
		Deck.lockDeck = true;
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance != null)
		{
			AreaData currentAreaData = instance.GetCurrentAreaData();
			if (currentAreaData != null && (currentAreaData.id == 0 || currentAreaData.worldId == 0))
			{
				AreaData areaData = instance.PickUpTemporaryAreaData(true);
				instance.SetCurrentAreaData(areaData);
				instance.SetNextAreaData(areaData);
			}
			AreaData openAfterClearAreaData = instance.getOpenAfterClearAreaData();
			if (openAfterClearAreaData != null)
			{
				instance.SetNextAreaData(openAfterClearAreaData);
				instance.setOpenAfterClearAreaData(null);
				instance.setIsOpenAreaAfterClear(true);
				instance.SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);
			}
		}
		string text = string.Empty;
		string text2 = string.Empty;
		int uiType = 1;
		if (current_quest_data != null)
		{
			for (int i = 0; i < 5; i++)
			{
				QuestData.TalkData talkData = current_quest_data.GetTalkData((QuestData.TalkType)i);
				if (talkData != null && talkData.talkImg != null && talkData.talkImg.Length > 0)
				{
					text = text + text2 + talkData.talkImg;
					text2 = "|";
					uiType = talkData.uiType;
				}
			}
		}
		if (text != null && text.Length > 0)
		{
			downloadPrologueTextures(text, 0, uiType);
		}
		else
		{
			DownloadSpecialTipsTexture();
		}
	}

	/// <summary>
	/// Downloads one image per request, in order. On failure the network error dialog retries the
	/// same index. On success the textures go straight to Utils.DestroyTexture and the next index
	/// follows. Example "a|b": index 0 fetches talkstory/a.png, index 1 is the last, so
	/// DownloadSpecialTipsTexture runs next.
	/// </summary>
	private void downloadPrologueTextures(string imgListForTalk, int index, int uiType)
	{
		string arg = "talkstory/";
		string[] array = imgListForTalk.Split('|');
		string[] path_list = new string[1]
		{
			arg + array[index] + ".png"
		};
		NetworkRequestManager.GetInstance().requestImagesByPath(path_list, delegate(int result, Texture2D[] textureArray)
		{
			if (textureArray == null || textureArray.Length != 1)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate
				{
					downloadPrologueTextures(imgListForTalk, index, uiType);
				});
			}
			else
			{
				Utils.DestroyTexture(ref textureArray);
				if (index >= imgListForTalk.Split('|').Length - 1)
				{
					DownloadSpecialTipsTexture();
				}
				else
				{
					downloadPrologueTextures(imgListForTalk, index + 1, uiType);
				}
			}
		});
	}

	/// <summary>
	/// Fetches the special tips image when the tips data has one, then continues to QuestConfirm;
	/// otherwise it continues at once.
	/// </summary>
	private void DownloadSpecialTipsTexture()
	{
		TipsData specialTipsData = EL_Singleton<GameManager>.GetInstance().getSpecialTipsData();
		if (specialTipsData != null && specialTipsData.ContainsImg())
		{
			NetworkRequestManager.GetInstance().RequestTipsImage(specialTipsData, delegate
			{
				QuestConfirm();
			});
		}
		else
		{
			QuestConfirm();
		}
	}

	/// <summary>
	/// Ignored while the deck jump list or a banner tap is active. An invalid deck makes the
	/// quest's entry show its limit text. A quest without easy quiz mode, with the easy quiz config
	/// at 2 and the dialog not suppressed, shows that dialog before confirming.
	/// </summary>
	public void OnPressedYes(EX2D_Button button)
	{
		if (!m_isShowingDeckJumpList)
		{
			if (!IsRewardTap())
			{
				if (!Deck.IsValidDeck())
				{
					if (m_questList != null)
					{
						GuildEventQuestList questListObject = m_questList.GetQuestListObject(GetQuestListIndex());
						if (questListObject != null)
						{
							questListObject.AppealLimitText();
						}
					}
				}
				else if (!current_quest_data.isEnabledQuizEasyMode && EL_Singleton<PlayersStatus>.I.GetConfigStatus_EasyQuiz() == 2 && !EL_Singleton<PlayersStatus>.I.IsEasyQuizModeDisabledDialogNeverAgain)
				{
					EL_Singleton<DialogManager>.I.OpenQuizEasyModeDisabledDialog(OnCompletePressedYes);
				}
				else
				{
					OnCompletePressedYes();
				}
			}
		}
	}

	/// <summary>
	/// Banner input is switched off first. The state check stops a second tap from starting another
	/// confirmation while one is in BEFORE_CONFIRM or CONFIRM.
	/// </summary>
	private void OnCompletePressedYes()
	{
		m_kuwasiku.SetActive(value: false);
		SetTouchEnableScoreEventBanner(isEnabled: false);
		SetButtonEnableMassiveRaidEventBanner(isEnabled: false);
		SetButtonEnableExtentionBanner(isEnabled: false);
		bool flag = currentState != STATE.BEFORE_CONFIRM && currentState != STATE.CONFIRM;
		if (!Deck.isMoving && flag)
		{
			Deck.SetForceNotToOpenStatusView(true);
			helperDetailTouchCollision.gameObject.SetActive(false);
			OnBeforeQuestConfirm();
		}
	}

	/// <summary>
	/// Leaves the deck step. Massive-raid events go straight back to quest selection, since they
	/// skip the helper step; others return to helper selection with the main banner restored. The
	/// battle-ship or ace-kill menu is swapped back for the event banner.
	/// </summary>
	public void OnPressedNo(EX2D_Button button)
	{
		if (!IsRewardTap())
		{
			bool flag = currentState != STATE.BEFORE_CONFIRM && currentState != STATE.CONFIRM;
			if (!Deck.isMoving && flag)
			{
				ChangeMassiveRaidEventBanner(MassiveRaidEventBanner.BANNER_TYPE.NORMAL);
				if (current_quest_data != null && InvalidHelper())
				{
					PreparationToQuestSelect();
				}
				else
				{
					ExchangeTopBannerToMain();
					PreparationToHelperSelect();
				}
				if (IsNeedBattleShipController())
				{
					IsShowEventBanner();
					isShowBattleShipMenu(isActive: false);
				}
				else if (IsNeedAceKillCountController())
				{
					IsShowEventBanner();
					SetActiveAceKillCountMenu(isActive: false);
				}
			}
		}
	}

	/// <summary>
	/// What Back does depends on the state. SELECT closes with -1 in single mode or reopens the
	/// coop make/join dialog. SELECT_QUEST returns to dungeon selection. SELECT_HELPER returns to
	/// quest selection. PREPARATION works like No. COOP2P_ROOM leaves the room.
	/// </summary>
	private void OnBackButton(EX2D_Button button)
	{
		if (!IsRewardTap())
		{
			RewardTap(active: false);
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			if (instance != null)
			{
				instance.SetTopBannerTexture(null);
			}
			if (currentState == STATE.SELECT_QUEST && instance != null && instance.hasTopBanner())
			{
				SetActiveCatAndDetailText(false);
			}
			m_questList.SetQuestListMenuActive(false);
			enabledWorldBanner = false;
			if (currentState == STATE.SELECT)
			{
				if (IsSingleMode)
				{
					EL_Singleton<GameManager>.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);
					enabledWorldBanner = true;
					CloseWindow(-1);
				}
				else
				{
					SwitchMultiMode(withAnimation: true);
				}
			}
			else if (currentState == STATE.SELECT_QUEST)
			{
				BackDungeonSelect();
			}
			else if (currentState == STATE.SELECT_HELPER)
			{
				HelperSelectToQuestSelect();
			}
			else if (currentState == STATE.PREPARATION)
			{
				ChangeMassiveRaidEventBanner(MassiveRaidEventBanner.BANNER_TYPE.NORMAL);
				if (IsNeedBattleShipController())
				{
					IsShowEventBanner();
					isShowBattleShipMenu(isActive: false);
				}
				else if (IsNeedAceKillCountController())
				{
					IsShowEventBanner();
					SetActiveAceKillCountMenu(isActive: false);
				}
				if (current_quest_data != null && InvalidHelper())
				{
					PreparationToQuestSelect();
				}
				else
				{
					ExchangeTopBannerToMain();
					PreparationToHelperSelect();
				}
			}
			else if (currentState == STATE.COOP2P_ROOM)
			{
				ProcessBackToSelectMakeJoinDialog();
			}
		}
	}

	/// <summary>
	/// Destroys the room UI, leaves coop mode, and closes with -2.
	/// </summary>
	private void ProcessBackToSelectMakeJoinDialog()
	{
		IsShowEventBanner(isShow: false);
		if (m_coop2PRoom != null)
		{
			UnityEngine.Object.Destroy(m_coop2PRoom.gameObject);
		}
		m_currentSelectMode = SelectMode.Single;
		EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();
		Close(-2);
	}

	/// <summary>
	/// Both mode buttons are ignored while a banner tap is in progress.
	/// </summary>
	public void OnPressedSingle(EX2D_Button button)
	{
		if (!eventBannerTapFlag)
		{
			SwitchSingleMode();
		}
	}

	public void OnPressedMulti(EX2D_Button button)
	{
		if (!eventBannerTapFlag)
		{
			SwitchMultiMode(withAnimation: true);
		}
	}

	/// <summary>
	/// Forgets the chosen helper, closes the helper list and its collisions, then brings the quest
	/// list back through ShowQuestSelect.
	/// </summary>
	private void HelperSelectToQuestSelect()
	{
		ResetSelectedHelper();
		float num = 0.3f;
		ButtonBack.ButtonEnable = false;
		RewardTap(active: false);
		helperList.CloseList(num);
		helperTitleObject.SetActive(false);
		helperTouchCollision.gameObject.SetActive(false);
		if (helperDetailTouchCollision != null)
		{
			helperDetailTouchCollision.gameObject.SetActive(false);
		}
		StartCoroutine(ShowQuestSelect());
	}

	/// <summary>
	/// The SELECT_QUEST state, which re-enables Back and the entries, is applied only after the 0.3
	/// second list animation has had time to finish.
	/// </summary>
	private IEnumerator ShowQuestSelect()
	{
		float listOutInTime = 0.3f;
		m_questList.ShowList(listOutInTime);
		m_questList.SetAllButton(true);
		m_questCol.gameObject.SetActive(true);
		m_questList.CancelQuestComplete();
		yield return new WaitForSeconds(listOutInTime);
		ChangeState(STATE.SELECT_QUEST);
	}

	/// <summary>
	/// The kuwasiku collider is changed only while that object is active. The score, massive-raid
	/// and extension banners are updated only when m_eventBanner is of that type.
	/// </summary>
	public void RewardTap(bool active)
	{
		if (m_kuwasiku.activeSelf && m_kuwasikuCollider != null)
		{
			m_kuwasikuCollider.enabled = active;
		}
		SetTouchEnableScoreEventBanner(active);
		SetButtonEnableMassiveRaidEventBanner(active);
		SetButtonEnableExtentionBanner(active);
	}

	public void RewardHelperTap(bool active)
	{
		if (helperList != null)
		{
			helperList.CardViewTap(active);
		}
	}

	public bool IsRewardTap()
	{
		return eventBannerTapFlag;
	}

	/// <summary>
	/// Shared teardown of the deck step. Back and banner input are disabled, the deck closes and is
	/// deactivated, banner input returns once it has closed, and Yes and No collapse on x.
	/// </summary>
	private void PreparationTo()
	{
		ButtonBack.ButtonEnable = false;
		RewardTap(active: false);
		m_questList.SetQuestListMenuActive(false);
		Deck.CloseAnimation(delegate
		{
			Deck.gameObject.SetActive(false);
			RewardTap(active: true);
		});
		ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
		iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// The SELECT_HELPER state is applied only once the selected quest has been hidden, so helper
	/// taps cannot arrive during that animation.
	/// </summary>
	private void PreparationToHelperSelect()
	{
		PreparationTo();
		m_questList.HideSelectedQuest(GetQuestListIndex(), delegate
		{
			m_questCol.gameObject.SetActive(false);
			ChangeState(STATE.SELECT_HELPER);
		});
		isHelperSelected = false;
		helperTitleObject.SetActive(true);
		helperTouchCollision.gameObject.SetActive(true);
		helperList.Reposition(0.2f, selectedHelperUserId);
		if (helperDetailTouchCollision != null)
		{
			helperDetailTouchCollision.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// After the selected quest is hidden, ShowQuestSelect restores the list and ends in
	/// SELECT_QUEST.
	/// </summary>
	private void PreparationToQuestSelect()
	{
		PreparationTo();
		m_questList.HideSelectedQuest(GetQuestListIndex(), delegate
		{
			m_questCol.gameObject.SetActive(false);
			StartCoroutine(ShowQuestSelect());
		});
	}

	/// <summary>
	/// Only result 0 returns to PREPARATION. Any other result leaves the state at CONFIRM.
	/// </summary>
	private void OnCardLimitConfirmComplete(int result)
	{
		if (result == 0)
		{
			OnQuestConfirmComplete();
		}
	}

	/// <summary>
	/// Checks run in a fixed order, and the first failing one shows its dialog: card limit,
	/// required action above max stamina, required rating above guild rank, the device check (which
	/// moves to the FATAL scene), then an over-cost deck when the quest has confirmation text. Only
	/// when none apply is the step sent directly.
	/// </summary>
	private void QuestConfirm()
	{
		ChangeState(STATE.CONFIRM);
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		Game.Error.Code code = Game.Device.Injustice.Check();
		if (instance.IsOverCardLimit)
		{
			Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);
		}
		else if (current_quest_data.requiredAction > instance.MaxStamina)
		{
			Utils.OpenRankErrorDialog(OnQuestConfirmComplete);
		}
		else if (current_quest_data.requiredRating > instance.GuildRank)
		{
			Utils.OpenGuildRankErrorDialog(OnQuestConfirmComplete);
		}
		else if (code != Game.Error.Code.NONE)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(DialogManager.TYPE_OK, (int)code, delegate
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		}
		else if (Deck != null && Deck.IsDeckCostOver() && !string.IsNullOrEmpty(current_quest_data.confirmCostOverQuestEntryText))
		{
			Utils.ConfirmCostOverQuestEntry(current_quest_data.confirmCostOverQuestEntryText, base.transform, RequestEventDungeonStep, OnQuestConfirmComplete);
		}
		else
		{
			RequestEventDungeonStep();
		}
	}

	/// <summary>
	/// Coop sends the room's deck and stops the local timeout check. Single sends the deck, helper
	/// and condition-clear state; supportType is 1 in massive-raid events and 0 otherwise, and the
	/// room's epid is sent when a room is selected.
	/// </summary>
	private void RequestEventDungeonStep()
	{
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			EL_Singleton<Coop2PManager>.GetInstance().StopCheckLocalTimeOut();
			NetworkRequestManager.GetInstance().requestCoop2PDungeonStep(current_quest_data, m_coop2PRoom.GetCurrentDeckNo(), string.Empty, 0, token, OnEventDungeonStepComplete);
		}
		else
		{
			int supportType = (!InvalidHelper()) ? 0 : 1;
			string eEPID = string.Empty;
			if (current_mr_room_data != null)
			{
				eEPID = current_mr_room_data.epid;
			}
			int questConditionClearState = EL_Singleton<PlayersStatus>.GetInstance().GetQuestConditionClearState();
			NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, OnEventDungeonStepComplete, false, 0, 0, supportType, eEPID, questConditionClearState);
		}
	}

	/// <summary>
	/// Hides Back during the prologue and plays it with the last BGM index. TalkComp reopens the
	/// quest list afterwards.
	/// </summary>
	private void OnStartPrologTalk(TalkScriptData talkScriptData)
	{
		ButtonBack.gameObject.SetActive(false);
		ShowStoryPrologue(talkScriptData.talkText, talkScriptData.imgList, delegate
		{
			TalkComp();
		}, EL_Singleton<SoundManager>.GetInstance().LastBgmIndex, talkScriptData.soundList, talkScriptData.seList, talkScriptData.id);
	}

	/// <summary>
	/// Brings back the quest list window, Back and list touch, then re-enables quest selection and
	/// banner input.
	/// </summary>
	private void TalkComp()
	{
		iTween.ScaleTo(obj_quest_list_window, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
		m_questList.OpenList(0.3f);
		ButtonBack.gameObject.SetActive(true);
		m_questList.SetAllButton(true);
		m_questCol.gameObject.SetActive(true);
		m_questList.CancelQuestComplete();
		ChangeState(STATE.SELECT_QUEST);
		RewardTap(active: true);
	}

	/// <summary>
	/// Only a script with text closes the list and starts the prologue. The script is handed to
	/// OnStartPrologTalk through oncompleteparams.
	/// </summary>
	private void OnEventDungeonPrologTalkScriptComplete(int resultu, TalkScriptData talkScriptData)
	{
		if (talkScriptData != null && talkScriptData.talkText != null && talkScriptData.talkText.Length > 0)
		{
			ChangeState(STATE.CLOSE);
			m_questList.CloseList(0.3f);
			iTween.ScaleTo(obj_quest_list_window, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnStartPrologTalk", "oncompletetarget", base.gameObject, "oncompleteparams", talkScriptData));
		}
	}

	private void GenTalkObject()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, -410f);
	}

	/// <summary>
	/// Requests all images in one call. A missing array, or a count different from the number of
	/// names, shows the network error dialog, whose callback retries the whole call. Otherwise the
	/// textures are stored on GameManager before the story starts.
	/// </summary>
	private void ShowStoryPrologue(string scriptText, string imgList, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete, int endBgmId = -1, string _bgmStrings = null, string _seStrings = null, int _scriptId = 0)
	{
		if (imgList != null && imgList.Length > 0)
		{
			string[] array = imgList.Split('|');
			string[] array2 = new string[array.Length];
			string text = "talkstory/";
			for (int i = 0; i < array.Length; i++)
			{
				array2[i] = text + array[i] + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(array2, delegate(int result, Texture2D[] textureArray)
			{
				if (textureArray == null || imgList.Split('|').Length != textureArray.Length)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate
					{
						ShowStoryPrologue(scriptText, imgList, onCloseComplete, endBgmId, _bgmStrings, _seStrings, _scriptId);
					});
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textureArray);
					StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings, _scriptId);
				}
			});
		}
		else
		{
			StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings, _scriptId);
		}
	}

	/// <summary>
	/// Splits _bgmStrings and _seStrings on '|' and requests them as VOICE and SE downloads. The
	/// story object is created and opened only after both downloads report back. endBgmId -1 leaves
	/// the talk manager's end BGM unchanged.
	/// </summary>
	private void StartStoryPrologue(string scriptText, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete, int endBgmId = -1, string _bgmStrings = null, string _seStrings = null, int _scriptId = 0)
	{
		List<string> voiceList = null;
		if (_bgmStrings != null)
		{
			string[] array = _bgmStrings.Split('|');
			voiceList = new List<string>();
			string[] array2 = array;
			foreach (string item in array2)
			{
				voiceList.Add(item);
			}
		}
		List<string> seList = null;
		if (_seStrings != null)
		{
			string[] array3 = _seStrings.Split('|');
			seList = new List<string>();
			string[] array4 = array3;
			foreach (string item2 in array4)
			{
				seList.Add(item2);
			}
		}
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(voiceList, SoundManager.VOICE_GROUP.Talk, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadSE(seList, SoundManager.SE_GROUP.Talk, delegate
			{
				EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();
				GenTalkStoryObject();
				EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, base.gameObject, onCloseComplete, false, scriptText, false, _scriptId);
				if (endBgmId != -1)
				{
					EL_Singleton<TalkStoryManager>.GetInstance().EndReBgmId = endBgmId;
				}
			});
		});
	}

	private void GenTalkStoryObject()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, -410f);
	}

	/// <summary>
	/// Marks the selected quest as an event talk script run, stores the script list and present
	/// flag on GameManager, and closes with the selected list index.
	/// </summary>
	private void OnEventDungeonTalkScriptComplete(int resultu, List<TalkScriptData> talkScriptList, bool _presentFlag)
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		StageData currentStageData = instance.GetCurrentStageData();
		current_quest_data.stageTitle = currentStageData.name;
		instance.SetTalkQuestPresentFlag(_presentFlag);
		instance.SetCurrentQuestData(current_quest_data);
		instance.SetQuestMode(GameManager.QUEST_MODE.EVENT_TALK_SCRIPT);
		instance.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
		instance.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
		instance.SetTalkScriptList(talkScriptList);
		Close(GetQuestListIndex());
	}

	/// <summary>
	/// Negative results select an error dialog: -1 stamina, -2 deck cost (Yes goes to the card
	/// scene), -4 invalid deck, -7 item shortage, the two massive-raid codes return to dungeon
	/// selection, -9 shows the quest's entry limit text, and any other negative value offers a
	/// retry. Success prepares the quest data, saves player state and closes.
	/// </summary>
	private void OnEventDungeonStepComplete(int resultu, QuestStepResultData resultData)
	{
		// Read before the result is examined, so the retry request below sends the same
		// condition-clear state as the original request.
		int questConditionClearState = EL_Singleton<PlayersStatus>.GetInstance().GetQuestConditionClearState();
		if (resultu == -1)
		{
			if (m_currentSelectMode != SelectMode.Single)
			{
				EL_Singleton<Coop2PManager>.GetInstance().StartCheckLocalTimeOut(120f);
			}
			Utils.OpenStaminaErrorDialog(OnStaminaDialogComplete);
		}
		else if (resultu == -2)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				if (result == DialogManager.RESULT_YES)
				{
					if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
					{
						onCloseCompleteDelegateBackup = null;
						EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();
					}
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					OnQuestConfirmComplete();
				}
			});
		}
		else if (resultu == -4)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_ERROR_INVALID_DECK"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
			{
				OnQuestConfirmComplete();
			});
		}
		else if (resultu == -7)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			Utils.ShowSimpleOkDialog(string.Format(GameString.GetString("STAGE_ERROR_ITEM"), current_quest_data.requiredActionPoint.useStrUnit), OnQuestConfirmComplete);
		}
		else if (resultu == -14040104)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			Utils.ShowSimpleOkDialog(GameString.GetString("STAGE_ERROR_MASSIVERAID_FULL_ROOM"), delegate
			{
				OnQuestConfirmComplete();
				InitBackDungeonSelect();
				BackDungeonSelect();
			});
		}
		else if (resultu == -14040109)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			Utils.ShowSimpleOkDialog(GameString.GetString("STAGE_ERROR_MASSIVERAID_BATTLE_DATA_NULL"), delegate
			{
				OnQuestConfirmComplete();
				InitBackDungeonSelect();
				BackDungeonSelect();
			});
		}
		else if (resultu == -9)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			Utils.ShowSimpleOkDialog(current_quest_data.notEntryQuestData.limitDialogText, OnQuestConfirmComplete);
		}
		else if (resultu < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, resultu, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					OnQuestConfirmComplete();
				}
				else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
				{
					EL_Singleton<Coop2PManager>.GetInstance().StopCheckLocalTimeOut();
					NetworkRequestManager.GetInstance().requestCoop2PDungeonStep(current_quest_data, m_coop2PRoom.GetCurrentDeckNo(), string.Empty, 0, token, OnEventDungeonStepComplete);
				}
				else
				{
					int supportType = (!InvalidHelper()) ? 0 : 1;
					string eEPID = string.Empty;
					if (current_mr_room_data != null)
					{
						eEPID = current_mr_room_data.epid;
					}
					NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, OnEventDungeonStepComplete, true, 0, 0, supportType, eEPID, questConditionClearState);
				}
			});
		}
		else
		{
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			StageData currentStageData = instance.GetCurrentStageData();
			if (m_currentSelectMode != SelectMode.Single)
			{
				DataUtils.SetupDataForEventQuest(resultData, current_quest_data, currentStageData.name, GameManager.QUEST_MODE.COOP_2P);
			}
			else
			{
				DataUtils.SetupDataForEventQuest(resultData, current_quest_data, currentStageData.name, GameManager.QUEST_MODE.EVENT);
			}
			instance.SetMainDeckNo(Deck.currentDeckNo);
			if (instance.IsCoop2P())
			{
				int currentDeckNo = EL_Singleton<Coop2PManager>.GetInstance().CurrentDeckNo;
				if (currentDeckNo != -1)
				{
					instance.SetMainDeckNo(currentDeckNo);
				}
			}
			string text = string.Empty;
			if (current_mr_room_data != null)
			{
				text = current_mr_room_data.epid;
			}
			QuestRetryData questRetryData = new QuestRetryData();
			questRetryData.SetupForEventDungeon(EL_Singleton<AreaManager>.GetInstance().currentDungeonId, current_quest_index, currentStageData.name, text, resultData, questConditionClearState);
			instance.SetCurrentQuestRetryData(questRetryData);
			PlayersStatus instance2 = EL_Singleton<PlayersStatus>.GetInstance();
			instance.SetGotoInGame(true);
			instance2.ClearBuffData();
			instance2.SaveMultiDeckData();
			instance2.SaveAllPlayerStatus(false);
			Close(GetQuestListIndex());
		}
	}

	/// <summary>
	/// Result 1 spends crystals (the request passes 3) to recover stamina; any other result returns
	/// to PREPARATION, or closes with -3 in coop.
	/// </summary>
	private void OnStaminaDialogComplete(int result)
	{
		if (result == 1)
		{
			NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
			return;
		}
		OnQuestConfirmComplete();
	}

	/// <summary>
	/// -1 means not enough crystals and offers the shop. Other negative values offer a retry.
	/// Success updates the player status, shows the recovery dialog, and sends the step request
	/// again once it is dismissed.
	/// </summary>
	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		if (result == -1)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
		}
		else if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					OnQuestConfirmComplete();
				}
				else
				{
					NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
				}
			});
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_HEAL_MP"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
			{
				if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
				{
					EL_Singleton<Coop2PManager>.GetInstance().StopCheckLocalTimeOut();
					NetworkRequestManager.GetInstance().requestCoop2PDungeonStep(current_quest_data, m_coop2PRoom.GetCurrentDeckNo(), string.Empty, 0, token, OnEventDungeonStepComplete);
				}
				else
				{
					int supportType = (!InvalidHelper()) ? 0 : 1;
					string eEPID = string.Empty;
					if (current_mr_room_data != null)
					{
						eEPID = current_mr_room_data.epid;
					}
					int questConditionClearState = EL_Singleton<PlayersStatus>.GetInstance().GetQuestConditionClearState();
					NetworkRequestManager.GetInstance().requestEventDungeonStep(current_quest_data, Deck.currentDeckNo, EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, OnEventDungeonStepComplete, false, 0, 0, supportType, eEPID, questConditionClearState);
				}
			});
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
		}
	}

	/// <summary>
	/// Result 1 opens the shop, and in coop also stops the local timeout. Single mode returns to
	/// PREPARATION whatever the result. In coop, OnShopClosed restarts the quest from the synced
	/// data.
	/// </summary>
	private void OnShopDialogComplete(int result)
	{
		if (result == 1)
		{
			if (m_currentSelectMode != SelectMode.Single)
			{
				EL_Singleton<Coop2PManager>.GetInstance().StopCheckLocalTimeOut();
			}
			OnShopOpen();
			Utils.OpenShop(new Vector3(0f, 0f, -450f), OnShopClosed);
		}
		if (m_currentSelectMode == SelectMode.Single)
		{
			OnQuestConfirmComplete();
		}
	}

	/// <summary>
	/// Coop cannot go back to deck editing, so it closes with -3. Single mode returns to
	/// PREPARATION and unlocks the deck and status views.
	/// </summary>
	private void OnQuestConfirmComplete()
	{
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			Close(-3);
			return;
		}
		ChangeState(STATE.PREPARATION);
		Deck.lockDeck = false;
		Deck.SetForceNotToOpenStatusView(false);
		helperDetailTouchCollision.gameObject.SetActive(true);
	}

	/// <summary>
	/// -3 leaves coop and passes the code to the original delegate saved in
	/// StartQuestFromCoop2PSyncData. Any other result goes to the quest scene. The host also clears
	/// reOpenEventDungeonIndex when no area is opening after the clear.
	/// </summary>
	private void OnCloseCompleteFromRoomToQuest(int result)
	{
		if (result == -3)
		{
			EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();
			if (onCloseCompleteDelegateBackup != null)
			{
				onCloseCompleteDelegateBackup(-3);
			}
			return;
		}
		EL_Singleton<AreaManager>.GetInstance().ChangeSceneToQuest();
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (!instance.getIsOpenAreaAfterClear() && EL_Singleton<Coop2PManager>.GetInstance().IsHost())
		{
			instance.reOpenEventDungeonIndex = -1;
		}
		instance.setIsOpenAreaAfterClear(false);
	}

	/// <summary>
	/// Remembers the current dungeon index so the event window can be reopened later, then fades
	/// and loads the raid battle scene.
	/// </summary>
	private void OnCloseCompleteRaidList(int result)
	{
		EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex = EL_Singleton<AreaManager>.GetInstance().Dungeon_index;
		EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
	}

	/// <summary>
	/// The state itself is stored last, after the buttons are set. SELECT, SELECT_QUEST and
	/// SELECT_HELPER enable entries and Back. PREPARATION enables Yes, No and Back. COOP2P_ROOM
	/// enables only Back.
	/// </summary>
	private void ChangeState(STATE state)
	{
		switch (state)
		{
		default:
		{
			for (int i = 0; i < obj_list.Count; i++)
			{
				obj_list[i].SetButtonEnable(false);
			}
			ButtonYes.ButtonEnable = false;
			ButtonNo.ButtonEnable = false;
			ButtonBack.ButtonEnable = false;
			RewardTap(active: false);
			break;
		}
		case STATE.SELECT:
		case STATE.SELECT_QUEST:
		case STATE.SELECT_HELPER:
		{
			for (int j = 0; j < obj_list.Count; j++)
			{
				obj_list[j].SetButtonEnable(true);
			}
			ButtonYes.ButtonEnable = false;
			ButtonNo.ButtonEnable = false;
			ButtonBack.ButtonEnable = true;
			RewardTap(active: true);
			break;
		}
		case STATE.PREPARATION:
		{
			for (int k = 0; k < obj_list.Count; k++)
			{
				obj_list[k].SetButtonEnable(false);
			}
			ButtonYes.ButtonEnable = true;
			ButtonNo.ButtonEnable = true;
			ButtonBack.ButtonEnable = true;
			RewardTap(active: true);
			break;
		}
		case STATE.COOP2P_ROOM:
		{
			for (int l = 0; l < obj_list.Count; l++)
			{
				obj_list[l].SetButtonEnable(false);
			}
			ButtonYes.ButtonEnable = false;
			ButtonNo.ButtonEnable = false;
			ButtonBack.ButtonEnable = true;
			RewardTap(active: true);
			break;
		}
		}
		// With coop enabled, the single/multi switch is shown only in SELECT; every other state
		// except OPEN shows the event title instead.
		if (EL_Singleton<PlayersStatus>.GetInstance().IsCoop2PEnable() && state != STATE.OPEN)
		{
			if (state == STATE.SELECT)
			{
				m_multiRoot.SetActive(true);
				m_eventTitle.SetActive(false);
			}
			else
			{
				m_multiRoot.SetActive(false);
				m_eventTitle.SetActive(true);
			}
		}
		currentState = state;
	}

	/// <summary>
	/// The scroll camera is disabled while the shop is open, and in single mode the selected quest
	/// is hidden too.
	/// </summary>
	private void OnShopOpen()
	{
		scrollViewCamera.enabled = false;
		if (m_currentSelectMode == SelectMode.Single)
		{
			m_questList.ForceHideSelectedQuest(GetQuestListIndex());
		}
	}

	/// <summary>
	/// Single mode shows the selected quest again. In coop, closing the shop restarts the quest
	/// from Coop2PManager's event and quest ids.
	/// </summary>
	private void OnShopClosed()
	{
		scrollViewCamera.enabled = true;
		if (m_currentSelectMode == SelectMode.Single)
		{
			m_questList.ForceShowSelectedQuest(GetQuestListIndex());
		}
		else
		{
			StartQuestFromCoop2PSyncData(EL_Singleton<Coop2PManager>.GetInstance().EventID, EL_Singleton<Coop2PManager>.GetInstance().QuestID);
		}
	}

	public STATE GetCurrentState()
	{
		return currentState;
	}

	public int GetCurrentQuestListIndex()
	{
		return GetQuestListIndex();
	}

	/// <summary>
	/// Acts only when the banner choice is tappable, no banner tap is already running, no helper
	/// card view is open, and the deck is not being edited. Input is locked, the banner scales to
	/// 1.07 and back, and then the reward data is requested.
	/// </summary>
	private void OnTopBannerEventButton()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (!(instance == null) && instance.GetEventQuestTopBannerEventDungeonIdChoice() != 0 && instance.IsQuestBannerTap(instance.GetEventQuestTopBannerEventDungeonIdChoice().ToString()) && !eventBannerTapFlag && (!(helperList != null) || !helperList.IsCardView()) && !IsDeckEditing())
		{
			SetTouchEnableScoreEventBanner(isEnabled: false);
			SetButtonEnableMassiveRaidEventBanner(isEnabled: false);
			SetButtonEnableExtentionBanner(isEnabled: false);
			Deck.lockDeck = true;
			Deck.SetForceNotToOpenStatusView(true);
			eventBannerTapFlag = true;
			RewardHelperTap(active: false);
			touchCokkishion(active: true);
			iTween.ScaleTo(m_BannerRoot, iTween.Hash("x", 1.07, "y", 1.07, "time", 0.1f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnBannerRootScaleStartComplete", "oncompletetarget", base.gameObject));
			if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				EL_Singleton<Coop2PManager>.GetInstance().SetActiveEmo(false);
			}
		}
	}

	/// <summary>
	/// Counts as editing while the deck is moving or its status view is locked.
	/// </summary>
	private bool IsDeckEditing()
	{
		if (Deck == null)
		{
			return false;
		}
		if (Deck.isMoving)
		{
			return true;
		}
		if (Deck.IsForceNotToOpenStatusView())
		{
			return true;
		}
		return false;
	}

	private void OnBannerRootScaleStartComplete()
	{
		iTween.ScaleTo(m_BannerRoot, iTween.Hash("x", 1, "y", 1, "time", 0.07f, "easetype", iTween.EaseType.easeInOutQuad));
		RequestTopBannerEventData();
	}

	private void RequestTopBannerEventData()
	{
		NetworkRequestManager.GetInstance().requestTopBannerEventData(EL_Singleton<GameManager>.GetInstance().GetEventQuestTopBannerEventDungeonIdChoice(), AbstractNetworkAction.userId, token, OnTopBannerEventButtonComplete);
	}

	/// <summary>
	/// Any result of 0 or below is an error. No moves to the FATAL scene and Yes retries. On
	/// success the list and window close, and the reward panel is created below the window and set
	/// up with this object's callbacks.
	/// </summary>
	private void OnTopBannerEventButtonComplete(int result, TopBannerEventData topBannerEventData)
	{
		if (result <= 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestTopBannerEventData();
				}
			});
			return;
		}
		m_questList.CloseList(0.3f);
		int p = result;
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompQuestRewardOpen", "oncompletetarget", base.gameObject, "oncompleteparams", p));
		isRewardMove = true;
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplain"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = new Vector3(0f, -88.5f, -20f);
		gameObject.GetComponent<QuestRewardExplain>().SetUp(topBannerEventData, OnCompQuestRewardExplain, m_BannerImage, OnOpenCompleteReward, m_questList);
		m_questRewardExplain = gameObject;
		EL_Singleton<GameManager>.GetInstance().SetQuestRewardExplain(gameObject);
		ButtonBack.gameObject.SetActive(false);
		obj_title.SetActive(false);
	}

	/// <summary>
	/// Called when the window has collapsed. The list window is hidden and the reward panel slides
	/// up 88.5 over 0.15 seconds.
	/// </summary>
	private void OnCompQuestRewardOpen()
	{
		if (!isRewardMove)
		{
			m_questRewardExplain.GetComponent<QuestRewardExplain>().ListOpen();
		}
		isRewardMove = false;
		obj_quest_list_window.SetActive(false);
		iTween.MoveAdd(m_questRewardExplain, iTween.Hash("y", 88.5f, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompMove", "oncompletetarget", base.gameObject));
	}

	private void OnCompMove()
	{
	}

	/// <summary>
	/// Called by the reward panel once it has opened; it re-enables the banner controls.
	/// </summary>
	private void OnOpenCompleteReward()
	{
		if (!isRewardMove)
		{
			m_questRewardExplain.GetComponent<QuestRewardExplain>().ListOpen();
		}
		isRewardMove = false;
		SetTouchEnableScoreEventBanner(isEnabled: true);
		SetButtonEnableMassiveRaidEventBanner(isEnabled: true);
		SetButtonEnableExtentionBanner(isEnabled: true);
	}

	/// <summary>
	/// Slides the reward panel back down 88.5; OnCompMoveClose then starts the teardown routine.
	/// </summary>
	private void OnCompQuestRewardExplain()
	{
		iTween.MoveAdd(m_questRewardExplain, iTween.Hash("y", -88.5f, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompMoveClose", "oncompletetarget", base.gameObject));
	}

	private void OnCompMoveClose()
	{
		StartCoroutine("_OnCompMoveClose");
	}

	/// <summary>
	/// After 0.3 seconds, Back and the title return and the panel is destroyed. The quest list
	/// reopens only outside the coop room, and the window grows back before OnCompQuestRewardClose
	/// releases input.
	/// </summary>
	private IEnumerator _OnCompMoveClose()
	{
		yield return new WaitForSeconds(0.3f);
		ButtonBack.gameObject.SetActive(true);
		obj_title.SetActive(true);
		if (m_questRewardExplain != null)
		{
			UnityEngine.Object.Destroy(m_questRewardExplain);
			EL_Singleton<GameManager>.GetInstance().SetQuestRewardExplain(null);
			m_questRewardExplain = null;
		}
		obj_quest_list_window.SetActive(true);
		if (currentState != STATE.COOP2P_ROOM)
		{
			m_questList.OpenList(0.3f);
		}
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompQuestRewardClose", "oncompletetarget", base.gameObject));
	}

	/// <summary>
	/// Undoes everything OnTopBannerEventButton locked. Coop emotes come back only while in the
	/// room.
	/// </summary>
	private void OnCompQuestRewardClose()
	{
		eventBannerTapFlag = false;
		RewardHelperTap(active: true);
		Deck.lockDeck = false;
		Deck.SetForceNotToOpenStatusView(false);
		touchCokkishion(active: false);
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P() && currentState == STATE.COOP2P_ROOM)
		{
			EL_Singleton<Coop2PManager>.GetInstance().SetActiveEmo(true);
		}
		SetTouchEnableScoreEventBanner(isEnabled: true);
		SetButtonEnableMassiveRaidEventBanner(isEnabled: true);
		SetButtonEnableExtentionBanner(isEnabled: true);
	}

	/// <summary>
	/// The score, massive-raid and extension banners each expose a different enable method, so each
	/// setter first checks the banner's runtime type.
	/// </summary>
	private void SetTouchEnableScoreEventBanner(bool isEnabled)
	{
		if (m_eventBanner != null && m_eventBanner is ScoreEventBanner)
		{
			ScoreEventBanner scoreEventBanner = m_eventBanner as ScoreEventBanner;
			scoreEventBanner.SetTouchEnable(isEnabled);
		}
	}

	private void SetButtonEnableMassiveRaidEventBanner(bool isEnabled)
	{
		if (m_eventBanner != null && m_eventBanner is MassiveRaidEventBanner)
		{
			MassiveRaidEventBanner massiveRaidEventBanner = m_eventBanner as MassiveRaidEventBanner;
			massiveRaidEventBanner.SetButtonEnable(isEnabled);
		}
	}

	private void SetButtonEnableExtentionBanner(bool isEnabled)
	{
		if (m_eventBanner != null && m_eventBanner is EventExtentionBanner)
		{
			EventExtentionBanner eventExtentionBanner = m_eventBanner as EventExtentionBanner;
			eventExtentionBanner.SetEnableButtons(isEnabled);
		}
	}

	/// <summary>
	/// Sets the release lock on the quest collision if it is active, otherwise on the helper
	/// collision, and also on the detail collision when that is active.
	/// </summary>
	private void touchCokkishion(bool active)
	{
		if (m_questCol.gameObject.activeSelf)
		{
			m_questCol.SetReleasedLock(active);
		}
		else if (helperTouchCollision.gameObject.activeSelf)
		{
			helperTouchCollision.SetReleasedLock(active);
		}
		if (helperDetailTouchCollision != null && helperDetailTouchCollision.gameObject.activeSelf)
		{
			helperDetailTouchCollision.SetReleasedLock(active);
		}
	}

	public void showDeckList(int deckNo)
	{
		toggleDeckList(isDisplay: true, deckNo);
	}

	public void hideDeckList()
	{
		toggleDeckList(isDisplay: false);
	}

	/// <summary>
	/// Does nothing when no deck list manager is assigned.
	/// </summary>
	private void toggleDeckList(bool isDisplay, int deckNo = 0)
	{
		if (!(m_deckListManager == null))
		{
			if (isDisplay)
			{
				m_deckListManager.showDeckList(deckNo);
			}
			else
			{
				m_deckListManager.NonDisplayDeckList();
			}
		}
	}

	public void onClickDeckChangeBtn(EX2D_Button btn)
	{
		Deck.onClickJumpBtn(btn);
	}

	/// <summary>
	/// Hides the quest list and helper list while the deck jump list is open, and blocks
	/// OnPressedYes until hideDeckListDelegate runs.
	/// </summary>
	public void showDeckListDelegate()
	{
		m_isShowingDeckJumpList = true;
		obj_questListRoot.SetActive(false);
		helperList.EnableDisplay(false);
	}

	public void hideDeckListDelegate()
	{
		obj_questListRoot.SetActive(true);
		helperList.EnableDisplay(true);
		m_isShowingDeckJumpList = false;
	}

	private void OpenQuestListWindow()
	{
		iTween.ScaleTo(obj_quest_list_window, iTween.Hash("y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
	}

	private void CloseQuestListWindow()
	{
		iTween.ScaleTo(obj_quest_list_window, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
	}

	/// <summary>
	/// Stops this object's coroutines even when already in Single mode. The rest runs only on an
	/// actual mode change or when isForce is set: the list reopens, coop mode is cleared, and the
	/// make/join dialog and room UI are destroyed.
	/// </summary>
	private void SwitchSingleMode(bool isForce = false)
	{
		StopAllCoroutines();
		if (m_currentSelectMode != SelectMode.Single || isForce)
		{
			m_currentSelectMode = SelectMode.Single;
			StartCoroutine(ReOpenChangeModeRoutin());
			EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();
			DeleteSelectMakeJoinDialog();
			UpdateModeButtonColors();
			if (m_coop2PRoom != null)
			{
				UnityEngine.Object.Destroy(m_coop2PRoom.gameObject);
				EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI().SetActiveEmo(false);
			}
		}
	}

	/// <summary>
	/// Without animation, the window's running iTween is destroyed and the window is collapsed
	/// directly, so CreateSelectMakeJoinRoutine, which waits for no iTween to remain, goes ahead on
	/// the next frame.
	/// </summary>
	private void SwitchMultiMode(bool withAnimation)
	{
		StopAllCoroutines();
		if (withAnimation)
		{
			CloseQuestListWindow();
		}
		else
		{
			iTween component = obj_quest_list_window.GetComponent<iTween>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
			obj_quest_list_window.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		ButtonBack.gameObject.SetActive(false);
		StartCoroutine("CreateSelectMakeJoinRoutine");
		EL_Singleton<GameManager>.GetInstance().SetCoop2PMode();
		m_currentSelectMode = SelectMode.Multi;
		EL_Singleton<GameManager>.GetInstance().SetCoop2PMode();
		SetupCoop2PDelegate();
		UpdateModeButtonColors();
	}

	/// <summary>
	/// Registers the coop callbacks. Creating a room does nothing here until OnOpenListComplete
	/// sets a new handler. Joining starts the quest sync. Each join failure closes the dialog,
	/// shows a message chosen by its code, then restores Back and Single mode. A create failure
	/// reopens the window.
	/// </summary>
	private void SetupCoop2PDelegate()
	{
		EL_Singleton<Coop2PManager>.GetInstance().OnCreateRoom = delegate
		{
		};
		EL_Singleton<Coop2PManager>.GetInstance().OnJoinRoom = delegate
		{
			StartCoroutine("SyncQuestInfoRoutine");
		};
		EL_Singleton<Coop2PManager>.GetInstance().OnFailedJoinRoom = delegate(int resultu)
		{
			if (resultu == -14040107)
			{
				m_selectMakeJoinDialog.CloseWindow(delegate
				{
					GameObject original6 = (GameObject)Resources.Load("Prefabs/System/Dialog");
					UnityEngine.Object.Instantiate(original6);
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("COOP2P_ERROR_BATTLE_STARTED"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
					{
						ButtonBack.gameObject.SetActive(true);
						SwitchSingleMode();
					});
				});
				return;
			}
			switch (resultu)
			{
			case -14040102:
				m_selectMakeJoinDialog.CloseWindow(delegate
				{
					GameObject original5 = (GameObject)Resources.Load("Prefabs/System/Dialog");
					UnityEngine.Object.Instantiate(original5);
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("COOP2P_ERROR_NOT_FOUND_ROOM"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
					{
						ButtonBack.gameObject.SetActive(true);
						SwitchSingleMode();
					});
				});
				break;
			case -4200:
				m_selectMakeJoinDialog.CloseWindow(delegate
				{
					GameObject original3 = (GameObject)Resources.Load("Prefabs/System/Dialog");
					UnityEngine.Object.Instantiate(original3);
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("COOP2P_ERROR_VERSION_MISMATCH"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
					{
						ButtonBack.gameObject.SetActive(true);
						SwitchSingleMode();
					});
				});
				break;
			default:
				m_selectMakeJoinDialog.CloseWindow(delegate
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, resultu, delegate(int _result)
					{
						ButtonBack.gameObject.SetActive(true);
						SwitchSingleMode();
					});
				});
				break;
			}
		};
		EL_Singleton<Coop2PManager>.GetInstance().OnFailedCreateRoom = delegate(int reuslt)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, reuslt, delegate
			{
				ChangeState(STATE.SELECT_QUEST);
				Open();
			});
		};
		EL_Singleton<Coop2PManager>.GetInstance().OnLoadMemberIconRoom = OnLoadMemberIconRoom;
	}

	/// <summary>
	/// Waits until the window's close tween component is gone before showing the make/join dialog.
	/// </summary>
	private IEnumerator CreateSelectMakeJoinRoutine()
	{
		while (obj_quest_list_window.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		m_multiRoot.SetActive(false);
		CreateSelectMakeJoinDialog();
	}

	/// <summary>
	/// Disconnects any earlier session before creating the dialog. Make sets host mode and reopens
	/// the list in Multi. Join sets guest mode and shows the calculator. Single returns to single
	/// mode. Close destroys the dialog and regrows the window.
	/// </summary>
	private void CreateSelectMakeJoinDialog()
	{
		DeleteSelectMakeJoinDialog();
		EL_Singleton<Coop2PManager>.GetInstance().DistConnect();
		m_selectMakeJoinObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Coop2P/SelectMakeJoinDialog"));
		m_selectMakeJoinDialog = m_selectMakeJoinObj.GetComponent<Coop2P_SelectMakeJoinDialog>();
		Action callbackMake = delegate
		{
			if (EL_Singleton<PlayersStatus>.GetInstance().IsCoop2PEnable())
			{
				EL_Singleton<Coop2PManager>.GetInstance().SetMode(Coop2PManager.PlayerMode.Host);
				m_selectMakeJoinDialog.CloseWindow(delegate
				{
					m_currentSelectMode = SelectMode.Multi;
					StartCoroutine(ReOpenChangeModeRoutin());
					UnityEngine.Object.Destroy(m_selectMakeJoinObj.gameObject);
				});
			}
		};
		Action callbackJoin = delegate
		{
			if (EL_Singleton<PlayersStatus>.GetInstance().IsCoop2PEnable())
			{
				EL_Singleton<Coop2PManager>.GetInstance().SetMode(Coop2PManager.PlayerMode.Guest);
				m_selectMakeJoinDialog.ShowCalculator();
			}
		};
		Action callbackSingle = delegate
		{
			SwitchSingleMode();
		};
		Action callbackClose = delegate
		{
			UnityEngine.Object.Destroy(m_selectMakeJoinObj);
			OpenQuestListWindow();
		};
		m_selectMakeJoinDialog.Initialize(base.transform, callbackMake, callbackJoin, callbackSingle, callbackClose);
		m_selectMakeJoinObj.transform.localPosition = new Vector3(0f, 0f, -10f);
	}

	/// <summary>
	/// Yields one frame if a request is still running, then shows loading for up to 30 seconds
	/// while waiting for the quest sync. After that, non-positive ids show the room-not-found
	/// dialog, and an event outside the coop list shows the validation error; otherwise the event's
	/// quest list is requested.
	/// </summary>
	private IEnumerator SyncQuestInfoRoutine()
	{
		Coop2PManager c2pMng = EL_Singleton<Coop2PManager>.GetInstance();
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			yield return 0;
		}
		EL_Singleton<GameManager>.GetInstance().SetLoading(isLoading: true);
		float start = Time.time;
		while (!EL_Singleton<Coop2PManager>.GetInstance().IsSyncQuestInfo())
		{
			if (Time.time - start > 30f)
			{
				break;
			}
			yield return 0;
		}
		EL_Singleton<GameManager>.GetInstance().SetLoading(isLoading: false);
		if (c2pMng.QuestID <= 0 || c2pMng.EventID <= 0)
		{
			EL_Singleton<Coop2PManager>.GetInstance().StopAllCoroutines();
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("COOP2P_ERROR_NOT_FOUND_ROOM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
			{
				ButtonBack.gameObject.SetActive(true);
				SwitchSingleMode();
			});
			yield break;
		}
		string errorText;
		if (!Coop2PUtils.IsValidEventDungeon(m_coop2PDungeonDataList, c2pMng.EventID, out errorText))
		{
			CreateErrorDialogForCoop2P(errorText);
			yield break;
		}
		NetworkRequestManager.GetInstance().requestListEventDungeon(c2pMng.EventID, OnFinishRequestEventListGuest, 2);
	}

	/// <summary>
	/// Any result other than 1 offers a retry. The quest list is stored, and the room's quest is
	/// looked up by id4StepGen in the coop list. A non-empty DungeonTitle replaces the quest title
	/// as the stage name. If nothing matches, validation receives null and -1. The room UI opens
	/// only if still connected after deck textures load.
	/// </summary>
	private void OnFinishRequestEventListGuest(int res, ArrayList list)
	{
		Coop2PManager c2pMng = EL_Singleton<Coop2PManager>.GetInstance();
		if (res != 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, res, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					OnQuestConfirmComplete();
				}
				else
				{
					NetworkRequestManager.GetInstance().requestListEventDungeon(c2pMng.EventID, OnFinishRequestEventListGuest, 2);
				}
			});
			return;
		}
		EL_Singleton<GameManager>.GetInstance().SetQuestDataList(list);
		current_quest_data = null;
		current_quest_index = -1;
		List<QuestDataForEventDungeon> list2 = SetupCoop2PQuestDataList(list);
		for (int i = 0; i < list2.Count; i++)
		{
			QuestDataForEventDungeon questDataForEventDungeon = list2[i];
			if (questDataForEventDungeon.id4StepGen == c2pMng.QuestID)
			{
				StageData stageData = new StageData();
				stageData.name = questDataForEventDungeon.title;
				if (EL_Singleton<Coop2PManager>.GetInstance().DungeonTitle != string.Empty)
				{
					stageData.name = EL_Singleton<Coop2PManager>.GetInstance().DungeonTitle;
				}
				stageData.text = questDataForEventDungeon.text;
				EL_Singleton<GameManager>.GetInstance().SetCurrentStageData(stageData);
				current_quest_data = questDataForEventDungeon;
				current_quest_index = i;
				current_quest_data.stageTitle = EL_Singleton<Coop2PManager>.GetInstance().DungeonTitle;
				EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(current_quest_data);
				break;
			}
		}
		string errorText;
		if (!Coop2PUtils.IsValidEventQuest(current_quest_data, current_quest_index, out errorText))
		{
			CreateErrorDialogForCoop2P(errorText);
			return;
		}
		EL_Singleton<Coop2PManager>.GetInstance().IsSendUserInfo = true;
		EL_Singleton<GameManager>.GetInstance().SetEventQuestTopBannerEventDungeonIdChoice(c2pMng.EventID);
		foreach (DungeonData dungeonData in m_DungeonDataList)
		{
			if (dungeonData.id == c2pMng.EventID)
			{
				EL_Singleton<GameManager>.GetInstance().SetTopBannerTexture(dungeonData.bigBannerTexture);
				break;
			}
		}
		IsShowEventBanner();
		m_titleText.Text = GameString.GetString((m_currentSelectMode != SelectMode.Single) ? "COOP2P_ROOM_TITLE" : "EVENT_QUEST_TITLE");
		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(delegate
		{
			if (EL_Singleton<Coop2PManager>.GetInstance().IsConnect())
			{
				SetTopBannerImg(withAnimation: true, IsCoop2PMode);
				SetTopBannerButton();
				ButtonBack.gameObject.SetActive(true);
				StartCoroutine("ShowRoomUIRouitne");
			}
			else
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("COOP2P_ROOM_NETWORK_DISCONECTED"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
				{
					ButtonBack.gameObject.SetActive(true);
					SwitchSingleMode();
				});
			}
		});
	}

	/// <summary>
	/// Stops Coop2PManager's routines, shows the message, then restores Back and Single mode.
	/// </summary>
	private void CreateErrorDialogForCoop2P(string errorText)
	{
		EL_Singleton<Coop2PManager>.GetInstance().StopAllCoroutines();
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, errorText);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
		{
			ButtonBack.gameObject.SetActive(true);
			SwitchSingleMode();
		});
	}

	private void DeleteSelectMakeJoinDialog()
	{
		if (m_selectMakeJoinObj != null)
		{
			UnityEngine.Object.Destroy(m_selectMakeJoinObj);
		}
	}

	/// <summary>
	/// The active mode's button sprites become white and the other mode's gray. Inactive children
	/// are included, so hidden parts are recolored too.
	/// </summary>
	private void UpdateModeButtonColors()
	{
		Color white = Color.white;
		Color gray = Color.gray;
		exSprite[] componentsInChildren = m_singleButton.GetComponentsInChildren<exSprite>(includeInactive: true);
		exSprite[] componentsInChildren2 = m_multiButton.GetComponentsInChildren<exSprite>(includeInactive: true);
		if (m_currentSelectMode == SelectMode.Single)
		{
			white = Color.white;
			gray = Color.gray;
		}
		else if (m_currentSelectMode == SelectMode.Multi)
		{
			white = Color.gray;
			gray = Color.white;
		}
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].color = white;
		}
		for (int j = 0; j < componentsInChildren2.Length; j++)
		{
			componentsInChildren2[j].color = gray;
		}
	}

	/// <summary>
	/// Starts the quest on Coop2PManager and runs the readiness check on that manager, so this
	/// object's StopAllCoroutines does not end it.
	/// </summary>
	private void Coop2PStartQuestRequest()
	{
		EL_Singleton<Coop2PManager>.GetInstance().StartQuest();
		EL_Singleton<Coop2PManager>.GetInstance().StartCoroutine(CheckReadyCoop2PQuestRoutine());
	}

	private void Coop2PReadyQuestRequest()
	{
		EL_Singleton<Coop2PManager>.GetInstance().StartQuest();
		EL_Singleton<Coop2PManager>.GetInstance().StartCoroutine(CheckReadyCoop2PQuestRoutine());
	}

	private void Coop2PChancelQuestRequest()
	{
		EL_Singleton<Coop2PManager>.GetInstance().ChancelQuest();
	}

	/// <summary>
	/// Sends the user status, then polls each frame until the SyncPortalStart state is confirmed. A
	/// solo session cancels the quest; otherwise the cancel button is disabled and the step request
	/// is sent.
	/// </summary>
	private IEnumerator CheckReadyCoop2PQuestRoutine()
	{
		Coop2PManager c2pMng = EL_Singleton<Coop2PManager>.GetInstance();
		c2pMng.SendUserStatusInfo();
		while (!c2pMng.CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncPortalStart))
		{
			yield return 0;
		}
		if (c2pMng.IsSinglePlay)
		{
			Coop2PChancelQuestRequest();
		}
		else
		{
			if (m_coop2PRoom != null)
			{
				m_coop2PRoom.SetEnableButtonChancel(false);
			}
			StartQuestFromCoop2PSyncData(c2pMng.EventID, c2pMng.QuestID);
		}
	}

	/// <summary>
	/// Closes any open card status view and reward panel through SendMessage. The quest is found by
	/// id4StepGen in GameManager's list and stored there. The caller's close delegate is saved
	/// before OnCloseCompleteFromRoomToQuest replaces it.
	/// </summary>
	private void StartQuestFromCoop2PSyncData(int eventId, int questId)
	{
		ButtonBack.ButtonEnable = false;
		m_kuwasikuCollider.enabled = false;
		cardStatusView componentInChildren = EL_Singleton<EX2D_GUIController>.GetInstance().transform.GetComponentInChildren<cardStatusView>();
		if (componentInChildren != null)
		{
			componentInChildren.SendMessage("CloseAction", 0);
		}
		GameObject questRewardExplain = EL_Singleton<GameManager>.GetInstance().GetQuestRewardExplain();
		if (questRewardExplain != null)
		{
			questRewardExplain.SendMessage("OnButtonPressed_Close");
		}
		ArrayList questDataList = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
		StageData currentStageData = EL_Singleton<GameManager>.GetInstance().GetCurrentStageData();
		foreach (QuestData item in questDataList)
		{
			if (item.id4StepGen == questId)
			{
				current_quest_data = (QuestDataForEventDungeon)item;
				current_quest_data.stageTitle = currentStageData.name;
				EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(item);
				break;
			}
		}
		current_quest_index = 1;
		onCloseCompleteDelegateBackup = onCloseCompleteDelegate;
		SetCloseCompleteDelegate(OnCloseCompleteFromRoomToQuest);
		EL_Singleton<Coop2PManager>.GetInstance().StopCheckLocalTimeOut();
		NetworkRequestManager.GetInstance().requestCoop2PDungeonStep((QuestDataForEventDungeon)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData(), m_coop2PRoom.GetCurrentDeckNo(), string.Empty, 0, token, OnEventDungeonStepComplete);
	}

	/// <summary>
	/// Destroying the reward panel and running the slide-down callback forces the reward view
	/// closed when the host starts.
	/// </summary>
	public void ForceStartByHost()
	{
		if (m_questRewardExplain != null)
		{
			UnityEngine.Object.Destroy(m_questRewardExplain.gameObject);
			OnCompQuestRewardExplain();
		}
	}

	/// <summary>
	/// The loop waits on the tween component captured once. Unity's == reports a destroyed
	/// component as null, so the loop ends when that tween finishes. The room UI is created only
	/// after that.
	/// </summary>
	private IEnumerator ShowRoomUIRouitne()
	{
		if (m_selectMakeJoinObj != null)
		{
			UnityEngine.Object.Destroy(m_selectMakeJoinObj);
		}
		m_questList.Setup();
		OpenQuestListWindow();
		iTween tw = obj_quest_list_window.GetComponent<iTween>();
		while (tw != null)
		{
			yield return 0;
		}
		CreateRoomUI();
		m_coop2PRoom.Show();
		EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI().SetActiveEmo(true);
		ChangeState(STATE.COOP2P_ROOM);
	}

	/// <summary>
	/// The room UI is parented under the background texture and given the helper overlay camera
	/// when the deck has one. Start, ready and cancel are wired to the coop request methods.
	/// </summary>
	private void CreateRoomUI()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Coop2P/Coop2PRoom"));
		gameObject.transform.parent = m_BgTexture.transform;
		gameObject.transform.localPosition = new Vector3(0f, -178f, -10f);
		gameObject.transform.localScale = Vector3.one;
		m_coop2PRoom = gameObject.GetComponent<Coop2PRoom>();
		QuestData currentQuestData_Coop2P = GetCurrentQuestData_Coop2P();
		if (Deck != null)
		{
			Camera helperListOverLayCamera = Deck.GetHelperListOverLayCamera();
			if (helperListOverLayCamera != null)
			{
				m_coop2PRoom.setHelperListOverLayCamera(helperListOverLayCamera);
			}
		}
		m_coop2PRoom.Initialize(currentQuestData_Coop2P);
		m_coop2PRoom.startCallback = delegate
		{
			Coop2PStartQuestRequest();
		};
		m_coop2PRoom.readyCallback = delegate
		{
			Coop2PReadyQuestRequest();
		};
		m_coop2PRoom.chancelCallback = delegate
		{
			Coop2PChancelQuestRequest();
		};
	}

	/// <summary>
	/// Returns the first quest in GameManager's list whose id4StepGen matches the room's QuestID,
	/// or null.
	/// </summary>
	private QuestData GetCurrentQuestData_Coop2P()
	{
		Coop2PManager instance = EL_Singleton<Coop2PManager>.GetInstance();
		ArrayList questDataList = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
		for (int i = 0; i < questDataList.Count; i++)
		{
			QuestDataForEventDungeon questDataForEventDungeon = (QuestDataForEventDungeon)questDataList[i];
			if (questDataForEventDungeon.id4StepGen == instance.QuestID)
			{
				return questDataForEventDungeon;
			}
		}
		return null;
	}

	/// <summary>
	/// Waits for the window to collapse, then rebuilds the dungeon list and banner for the new
	/// mode. Each mode uses its own top-banner dungeon id. Back is shown and enabled only after the
	/// list's tween ends.
	/// </summary>
	private IEnumerator ReOpenChangeModeRoutin()
	{
		CloseQuestListWindow();
		while (obj_quest_list_window.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		ChangeState(STATE.SELECT);
		type = TYPE.DUNGEON;
		m_questList.Setup();
		if (m_currentSelectMode == SelectMode.Single)
		{
			SetTopBannerImg(withAnimation: false);
			EL_Singleton<GameManager>.I.SetEventQuestTopBannerEventDungeonIdChoice(EL_Singleton<GameManager>.I.GetEventQuestTopBannerEventDungeonId());
			SetTopBannerButton();
			m_questList.SetDungeonData(m_singleDungeonDataList, OnPressedQuestList);
		}
		else
		{
			SetTopBannerImg(withAnimation: false, isCoop2p: true);
			EL_Singleton<GameManager>.I.SetEventQuestTopBannerEventDungeonIdChoice(EL_Singleton<GameManager>.I.Coop2pTopBannerEventDungeonId);
			SetTopBannerButton();
			m_questList.SetDungeonData(m_coop2PDungeonDataList, OnPressedQuestList);
		}
		m_questList.OpenList(0.3f);
		OpenQuestListWindow();
		iTween tw = m_questList.GetComponent<iTween>();
		while (tw != null)
		{
			yield return 0;
		}
		ButtonBack.gameObject.SetActive(true);
		ButtonBack.ButtonEnable = true;
	}

	/// <summary>
	/// Stored on Coop2PManager as a callback, so it first checks that this component still exists.
	/// A host left alone moves back to the Portal state. The room then refreshes its player
	/// display.
	/// </summary>
	public void OnLoadMemberIconRoom()
	{
		if (!(this == null))
		{
			if (EL_Singleton<Coop2PManager>.GetInstance().IsHost() && EL_Singleton<Coop2PManager>.GetInstance().MemberDataList.Count <= 1)
			{
				StopCoroutine("CheckReadyCoop2PQuestRoutine");
				EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.Portal);
			}
			if (m_coop2PRoom != null)
			{
				m_coop2PRoom.OnUpdatePlayers();
			}
		}
	}

	/// <summary>
	/// Only these three play types count as needing the rule banner; anything else, or a missing
	/// GameManager, returns false.
	/// </summary>
	public bool IsNeedEventRuleBanner()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance == null)
		{
			return false;
		}
		switch (instance.eventDungeonPlayType)
		{
		case GameManager.EVENT_DUNGEON_PLAY_TYPE.RADIANT_RULE_PAGE:
		case GameManager.EVENT_DUNGEON_PLAY_TYPE.RULE_AND_PICT_BOOK:
		case GameManager.EVENT_DUNGEON_PLAY_TYPE.RULE_AND_BUTTON:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Hiding keeps the main banner object but destroys the sub banner. Showing prefers an
	/// asset-bundle banner when a name is set. Otherwise a prefab is chosen by data priority: rule
	/// banner, score banner (designType 4 gives the gallery variant), treasure, then massive raid.
	/// An old banner is torn down only when a new one has been created.
	/// </summary>
	private void IsShowEventBanner(bool isShow = true)
	{
		if (!isShow)
		{
			if (m_eventBanner != null)
			{
				m_eventBanner.isShowEventBanner(flag: false);
			}
			if (m_eventBanner_sub != null)
			{
				UnityEngine.Object.Destroy(m_eventBanner_sub.gameObject);
				m_eventBanner_sub = null;
			}
		}
		else
		{
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			if (!string.IsNullOrEmpty(instance.eventBannerAssetName))
			{
				DownloadEventBannerAssetBundle();
				return;
			}
			GameObject gameObject = null;
			if (instance.getEventRuleBannerData() != null)
			{
				gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/EventRuleBanner")) as GameObject);
			}
			else if (instance.getActScoreEventTop() != null)
			{
				gameObject = ((instance.getActScoreEventTop().designType != 4) ? (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/ScoreEventBanner")) as GameObject) : (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/GalleryEventBanner")) as GameObject));
			}
			else if (instance.GetCollectTreasureEventTop() != null)
			{
				gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/CollectTreasureEventBanner")) as GameObject);
			}
			else if (instance.GetMassiveRaidEventTopData() != null)
			{
				gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/MassiveRaidEventBanner")) as GameObject);
			}
			if (!(gameObject == null))
			{
				gameObject.transform.parent = obj_window.transform;
				gameObject.transform.localPosition = EVENT_BANNER_POS;
				if (m_eventBanner != null)
				{
					m_eventBanner.ForceCloseAnimStopAndDestroy();
				}
				m_eventBanner = gameObject.GetComponent<EventTopBannerBase>();
				ShowEventBanner();
			}
		}
	}

	/// <summary>
	/// Non-rule banners are shown when this is called. An EventRuleBanner is shown by the second
	/// check whatever IsNeedEventRuleBanner returns. The quest id is sent before m_isFromQuestList
	/// is cleared.
	/// </summary>
	private void ShowEventBanner(bool isAssetBundle = false)
	{
		if (m_eventBanner != null)
		{
			if (m_eventBanner is MassiveRaidEventBanner)
			{
				MassiveRaidEventBanner massiveRaidEventBanner = m_eventBanner as MassiveRaidEventBanner;
				massiveRaidEventBanner.SetDefaultBannerType(m_massiveRaidEventBannerType);
			}
			if (!(m_eventBanner is EventRuleBanner) || IsNeedEventRuleBanner())
			{
				m_eventBanner.isShowEventBanner(flag: true, isAssetBundle);
			}
			if (m_eventBanner is EventRuleBanner)
			{
				m_eventBanner.isShowEventBanner(flag: true, isAssetBundle);
			}
			NotifyEventDungeonQuestId();
		}
		m_isFromQuestList = false;
	}

	/// <summary>
	/// Does nothing right after a dungeon tap or when no quest is selected; otherwise it sends the
	/// quest's id4StepGen to both banners.
	/// </summary>
	public void NotifyEventDungeonQuestId()
	{
		if (!m_isFromQuestList && current_quest_data != null)
		{
			int id4StepGen = current_quest_data.id4StepGen;
			if (m_eventBanner != null)
			{
				m_eventBanner.ReceivedEventDungeonQuestId(id4StepGen);
			}
			if (m_eventBanner_sub != null)
			{
				m_eventBanner_sub.ReceivedEventDungeonQuestId(id4StepGen);
			}
		}
	}

	/// <summary>
	/// The bundle key is "uip_" followed by the banner asset name. Back stays disabled until
	/// loading ends, and the loaded resources are disposed once the banner has been instantiated.
	/// </summary>
	private void DownloadEventBannerAssetBundle(Action<bool> onCompleted = null)
	{
		ButtonBack.ButtonEnable = false;
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		List<LoadCommand> list = new List<LoadCommand>();
		string key = "uip_" + instance.eventBannerAssetName;
		list.Add(new LoadCommand(key, instance.eventBannerAssetVer));
		EL_Singleton<ResourceManager>.GetInstance().Load(list, delegate(Dictionary<string, ResourceHolder> loadedResourceDictionary)
		{
			OnDownloadEventBannerAssetBundleCompleted(loadedResourceDictionary, delegate(bool success)
			{
				if (loadedResourceDictionary != null)
				{
					foreach (ResourceHolder value2 in loadedResourceDictionary.Values)
					{
						value2.Dispose();
					}
					loadedResourceDictionary = null;
				}
				if (onCompleted != null)
				{
					onCompleted(success);
				}
				ButtonBack.ButtonEnable = true;
			});
		});
	}

	/// <summary>
	/// Reports false when nothing loaded, the key is missing, or the resource is not a GameObject.
	/// Otherwise the banner script is added by the same data priority as the prefab path, with an
	/// extension banner as the last choice.
	/// </summary>
	private void OnDownloadEventBannerAssetBundleCompleted(Dictionary<string, ResourceHolder> loadedResourceList, Action<bool> onCompleted)
	{
		if (loadedResourceList == null || loadedResourceList.Count <= 0)
		{
			if (onCompleted != null)
			{
				onCompleted(obj: false);
			}
		}
		else
		{
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			string key = "uip_" + instance.eventBannerAssetName;
			if (!loadedResourceList.ContainsKey(key))
			{
				if (onCompleted != null)
				{
					onCompleted(obj: false);
				}
			}
			else
			{
				ResourceHolder resourceHolder = loadedResourceList[key];
				GameObject gameObject = (UnityEngine.Object.Instantiate(resourceHolder.Resource) as GameObject);
				if (gameObject == null)
				{
					if (onCompleted != null)
					{
						onCompleted(obj: false);
					}
				}
				else
				{
					gameObject.transform.parent = obj_window.transform;
					gameObject.transform.localPosition = EVENT_BANNER_POS;
					if (instance.getEventRuleBannerData() != null)
					{
						m_eventBanner = gameObject.AddComponent<EventRuleBanner>();
					}
					else if (instance.getActScoreEventTop() != null)
					{
						m_eventBanner = gameObject.AddComponent<ScoreEventBanner>();
					}
					else if (instance.GetCollectTreasureEventTop() != null)
					{
						m_eventBanner = gameObject.AddComponent<CollectTreasureEventBanner>();
					}
					else if (instance.GetMassiveRaidEventTopData() != null)
					{
						m_eventBanner = gameObject.AddComponent<MassiveRaidEventBanner>();
					}
					else if (instance.GetEventExtentionTopData() != null)
					{
						m_eventBanner = gameObject.AddComponent<EventExtentionBanner>();
					}
					ShowEventBanner(isAssetBundle: true);
					if (onCompleted != null)
					{
						onCompleted(obj: true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only a massive-raid event whose banner is a MassiveRaidEventBanner changes its look.
	/// </summary>
	private void ChangeMassiveRaidEventBanner(MassiveRaidEventBanner.BANNER_TYPE type)
	{
		if (EL_Singleton<GameManager>.GetInstance().GetMassiveRaidEventTopData() != null && m_eventBanner is MassiveRaidEventBanner)
		{
			MassiveRaidEventBanner massiveRaidEventBanner = m_eventBanner as MassiveRaidEventBanner;
			massiveRaidEventBanner.ChangeBanner(type);
		}
	}

	/// <summary>
	/// True only with battle-ship data present and the SPSKILL_SUPPORTER play type.
	/// </summary>
	public bool IsNeedBattleShipController()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance == null)
		{
			return false;
		}
		BattleShipData battleShipData = instance.getBattleShipData();
		if (battleShipData == null)
		{
			return false;
		}
		if (instance.eventDungeonPlayType == GameManager.EVENT_DUNGEON_PLAY_TYPE.SPSKILL_SUPPORTER)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The controller is created once, at 220 above the window. It is given SetUICamearaSetActive
	/// so it can switch the list cameras. If no controller could be obtained, onCompleteInitialize
	/// runs at once so the caller can continue.
	/// </summary>
	public void CreateBattleShipController(Action onCompleteInitialize)
	{
		if (m_battleShipController == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Die2/BattleShipController"));
			if (gameObject != null)
			{
				Transform transform = gameObject.transform;
				transform.parent = obj_window.gameObject.transform;
				transform.localPosition = new Vector3(0f, 220f, -10f);
				m_battleShipController = gameObject.GetComponent<BattleShipController>();
			}
		}
		if (m_battleShipController != null)
		{
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			BattleShipData battleShipData = instance.getBattleShipData();
			m_battleShipController.Initialize(battleShipData, SetUICamearaSetActive, onCompleteInitialize);
		}
		else
		{
			onCompleteInitialize();
		}
	}

	private void isShowBattleShipMenu(bool isActive)
	{
		if (!(m_battleShipController == null) && IsNeedBattleShipController())
		{
			m_battleShipController.PrepareOpen(isActive);
		}
	}

	/// <summary>
	/// Toggles the quest list camera and the scroll view camera, skipping any that are missing.
	/// </summary>
	private void SetUICamearaSetActive(bool isActive)
	{
		if (m_questList != null && m_questList.QuestListCamera != null)
		{
			m_questList.QuestListCamera.enabled = isActive;
		}
		if (scrollViewCamera != null)
		{
			scrollViewCamera.enabled = isActive;
		}
	}

	/// <summary>
	/// True only with ace-kill data present and the ACE_KILL_COUNT play type.
	/// </summary>
	public bool IsNeedAceKillCountController()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance != null && instance.getAceKillCountData() != null && instance.eventDungeonPlayType == GameManager.EVENT_DUNGEON_PLAY_TYPE.ACE_KILL_COUNT)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Created once, like the battle-ship controller. It stays inactive unless ace-kill data
	/// exists, in which case it is activated and initialized.
	/// </summary>
	public void CreateAceKillCountController(Action onCompleteInitialize)
	{
		if (m_aceKillCountController == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/AirPirates/AceKillCountController"));
			if (gameObject != null)
			{
				Transform transform = gameObject.transform;
				transform.parent = obj_window.gameObject.transform;
				transform.localPosition = new Vector3(0f, 220f, -10f);
				m_aceKillCountController = gameObject.GetComponent<AceKillCountController>();
			}
		}
		if (m_aceKillCountController != null)
		{
			m_aceKillCountController.gameObject.SetActive(false);
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			AceKillCountData aceKillCountData = instance.getAceKillCountData();
			if (aceKillCountData != null)
			{
				m_aceKillCountController.gameObject.SetActive(true);
				m_aceKillCountController.Initialize(aceKillCountData, SetUICamearaSetActive, onCompleteInitialize);
			}
		}
		else
		{
			onCompleteInitialize();
		}
	}

	private void SetActiveAceKillCountMenu(bool isActive)
	{
		if (!(m_aceKillCountController == null) && IsNeedAceKillCountController())
		{
			m_aceKillCountController.PrepareOpen(isActive, current_quest_data.id4StepGen);
		}
	}

	/// <summary>
	/// Keeps every dungeon whose twMnClDng is not 2. With the coop filter (greater than 0), a value
	/// of 1 appears in both lists, 2 only in coop, and 0 only in single.
	/// </summary>
	private List<DungeonData> SetupSingleDungeonDataList(List<DungeonData> dungeonList)
	{
		m_singleDungeonDataList.Clear();
		foreach (DungeonData dungeon in dungeonList)
		{
			if (dungeon.twMnClDng != 2)
			{
				m_singleDungeonDataList.Add(dungeon);
			}
		}
		return m_singleDungeonDataList;
	}

	/// <summary>
	/// Same rule as the single dungeon filter, applied to twMnClQst.
	/// </summary>
	private List<QuestDataForEventDungeon> SetupSingleQuestDataList(ArrayList questList)
	{
		m_singleQuestDataList.Clear();
		foreach (QuestDataForEventDungeon quest in questList)
		{
			if (quest.twMnClQst != 2)
			{
				m_singleQuestDataList.Add(quest);
			}
		}
		return m_singleQuestDataList;
	}

	private List<DungeonData> SetupCoop2PDungeonDataList(List<DungeonData> dungeonList)
	{
		m_coop2PDungeonDataList.Clear();
		foreach (DungeonData dungeon in dungeonList)
		{
			if (dungeon.twMnClDng > 0)
			{
				m_coop2PDungeonDataList.Add(dungeon);
			}
		}
		return m_coop2PDungeonDataList;
	}

	/// <summary>
	/// Keeps quests with twMnClQst above 0, except those whose onlyTalkFlg is 1, so a coop room
	/// never starts a talk-only quest.
	/// </summary>
	private List<QuestDataForEventDungeon> SetupCoop2PQuestDataList(ArrayList questList)
	{
		m_coop2PQuestDataList.Clear();
		foreach (QuestDataForEventDungeon quest in questList)
		{
			if (quest.twMnClQst > 0 && quest.onlyTalkFlg != 1)
			{
				m_coop2PQuestDataList.Add(quest);
			}
		}
		return m_coop2PQuestDataList;
	}

	/// <summary>
	/// Rebuilds both quest lists for the current difficulty. Single mode in a massive-raid event
	/// counts list entries through GetListNum instead of counting quests.
	/// </summary>
	private int GetQuestListCount()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		SetupSingleQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()));
		SetupCoop2PQuestDataList(instance.GetQuestDataList(instance.GetCurrentDifficultyMode()));
		if (m_currentSelectMode == SelectMode.Single)
		{
			MassiveRaidEventInfoData massiveRaidEventInfoData = instance.GetMassiveRaidEventInfoData();
			if (massiveRaidEventInfoData != null)
			{
				return massiveRaidEventInfoData.GetListNum(m_singleQuestDataList);
			}
			return m_singleQuestDataList.Count;
		}
		return m_coop2PQuestDataList.Count;
	}

	/// <summary>
	/// Same filter as SetupCoop2PDungeonDataList, but into a new list, so m_coop2PDungeonDataList
	/// is left unchanged.
	/// </summary>
	private List<DungeonData> SetupCoop2PQuestList(List<DungeonData> dungeonData)
	{
		List<DungeonData> list = new List<DungeonData>();
		foreach (DungeonData dungeonDatum in dungeonData)
		{
			if (dungeonDatum.twMnClDng > 0)
			{
				list.Add(dungeonDatum);
			}
		}
		return list;
	}

	private void ResetSelectedHelper()
	{
		selectedHelperUserId = -1;
	}

	/// <summary>
	/// True only in massive-raid events, which skip the helper step and send supportType 1.
	/// </summary>
	private bool InvalidHelper()
	{
		bool result = false;
		if (IsMassiveRaidEvent())
		{
			result = true;
		}
		return result;
	}

	private bool IsMassiveRaidEvent()
	{
		bool result = false;
		MassiveRaidEventInfoData massiveRaidEventInfoData = EL_Singleton<GameManager>.I.GetMassiveRaidEventInfoData();
		if (massiveRaidEventInfoData != null)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Restores the mode's default top-banner dungeon id, closes with -1 and removes the event
	/// banners.
	/// </summary>
	private void BackDungeonSelect()
	{
		GameManager instance = EL_Singleton<GameManager>.I;
		if (IsCoop2PMode)
		{
			instance.SetEventQuestTopBannerEventDungeonIdChoice(instance.Coop2pTopBannerEventDungeonId);
		}
		else
		{
			instance.SetEventQuestTopBannerEventDungeonIdChoice(instance.GetEventQuestTopBannerEventDungeonId());
		}
		CloseWindow(-1);
		IsShowEventBanner(isShow: false);
	}

	/// <summary>
	/// Clears the top banner texture and the list menu before an error path returns to dungeon
	/// selection.
	/// </summary>
	private void InitBackDungeonSelect()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance != null)
		{
			instance.SetTopBannerTexture(null);
			if (instance.hasTopBanner())
			{
				SetActiveCatAndDetailText(false);
			}
		}
		m_questList.SetQuestListMenuActive(false);
		enabledWorldBanner = false;
	}

	/// <summary>
	/// The main banner reappears only when a sub banner was covering it. The sub banner is hidden,
	/// and both banners are told the player left the deck.
	/// </summary>
	public void ExchangeTopBannerToMain()
	{
		if (m_eventBanner != null && m_eventBanner_sub != null)
		{
			m_eventBanner.Appear();
		}
		if (m_eventBanner_sub != null)
		{
			m_eventBanner_sub.isShowEventBanner(flag: false);
		}
		if (m_eventBanner != null)
		{
			m_eventBanner.ReceivedBackFromDeckNotification();
		}
		if (m_eventBanner_sub != null)
		{
			m_eventBanner_sub.ReceivedBackFromDeckNotification();
		}
	}

	/// <summary>
	/// A quest counts as conditional when one is selected and its conditionType is 0 or more.
	/// </summary>
	private bool IsQuestIncludeCondition()
	{
		if (current_quest_data == null)
		{
			return false;
		}
		if (current_quest_data.conditionType < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Needs all three extension images. If fewer paths are set or the load fails, only the
	/// condition check runs. The textures arrive in the order added: frame, OK, NG. The main banner
	/// is hidden and the sub banner shown, either animated or switched directly.
	/// </summary>
	public void CreateSubEventBanner(bool isAnimated = true)
	{
		if (IsQuestIncludeCondition() && !m_isCreatingEventBannerSub && !(m_eventBanner_sub != null))
		{
			m_isCreatingEventBannerSub = true;
			List<string> imgPathArray = new List<string>();
			EventExtentionTopData eventExtentionTopData = EL_Singleton<GameManager>.GetInstance().GetEventExtentionTopData();
			if (!string.IsNullOrEmpty(eventExtentionTopData.frameImagePath))
			{
				imgPathArray.Add(eventExtentionTopData.GetFrameImagePath());
			}
			if (!string.IsNullOrEmpty(eventExtentionTopData.okIconImagePath))
			{
				imgPathArray.Add(eventExtentionTopData.GetOKIconImagePath());
			}
			if (!string.IsNullOrEmpty(eventExtentionTopData.ngIconImagePath))
			{
				imgPathArray.Add(eventExtentionTopData.GetNGIconImagePath());
			}
			if (imgPathArray.Count == 0)
			{
				CheckConditionalQuest(Deck.currentDeckNo);
				m_isCreatingEventBannerSub = false;
			}
			else
			{
				ResourceManager.LoadTextures(imgPathArray, delegate(int result, Texture2D[] textureArray)
				{
					m_isCreatingEventBannerSub = false;
					if (result < 0 || imgPathArray.Count < 3)
					{
						CheckConditionalQuest(Deck.currentDeckNo);
					}
					else if (imgPathArray.Count == 3)
					{
						Texture2D frameTexture = textureArray[0];
						Texture2D okIconTexture = textureArray[1];
						Texture2D ngIconTexture = textureArray[2];
						GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/ConditionalEventBanner")) as GameObject;
						gameObject.transform.parent = obj_window.transform;
						gameObject.transform.localPosition = EVENT_BANNER_SUB_POS;
						ConditionalEventBanner component = gameObject.GetComponent<ConditionalEventBanner>();
						component.Initialize(current_quest_data.conditionText, frameTexture, ngIconTexture, okIconTexture);
						m_eventBanner_sub = component;
						CheckConditionalQuest(Deck.currentDeckNo);
						if (m_eventBanner != null)
						{
							if (isAnimated)
							{
								m_eventBanner.Hide();
							}
							else
							{
								m_eventBanner.gameObject.SetActive(value: false);
							}
						}
						if (m_eventBanner_sub != null)
						{
							if (isAnimated)
							{
								m_eventBanner_sub.Appear();
							}
							else
							{
								m_eventBanner_sub.gameObject.SetActive(value: true);
							}
						}
						m_noAnimationEventSubBanner = false;
					}
				});
			}
		}
	}

	/// <summary>
	/// Resets the stored clear state to 0, then tests the deck against the quest's condition and
	/// stores 1 on a pass. Example: costs 3+4+6=13 with value "1" is odd, so it passes. An empty
	/// deck passes the apart, breed-set, attribute-only and attribute-count checks, and fails the
	/// name, all-attribute and ex-awake checks.
	/// </summary>
	public bool CheckConditionalQuest(int deckNo)
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetQuestConditionClearState(0);
		bool flag = false;
		if (IsQuestIncludeCondition())
		{
			UserDeckData[] userDeck = EL_Singleton<GameManager>.GetInstance().GetUserDeck(deckNo);
			QuestData.ConditionEventType conditionEventType = (QuestData.ConditionEventType)current_quest_data.conditionType;
			switch (conditionEventType)
			{
			// Passes when any card's name contains conditionValue as a substring.
			case QuestData.ConditionEventType.Name:
				for (int j = 0; j < userDeck.Length; j++)
				{
					UserDeckData userDeckData3 = userDeck[j];
					if (userDeckData3.name.Contains(current_quest_data.conditionValue))
					{
						flag = true;
						break;
					}
				}
				break;
			// A non-zero value asks for an odd total cost and zero asks for an even one; an empty
			// deck totals 0 and counts as even.
			case QuestData.ConditionEventType.CostOddOrEven:
			{
				int num3 = 0;
				for (int k = 0; k < userDeck.Length; k++)
				{
					UserDeckData userDeckData4 = userDeck[k];
					num3 += userDeckData4.cost;
				}
				int num4 = int.Parse(current_quest_data.conditionValue);
				if (num4 != 0)
				{
					flag = (num3 % 2 == 1);
				}
				else
				{
					flag = (num3 % 2 == 0);
				}
				break;
			}
			// Fails on the first card that repeats a breedNum already seen.
			case QuestData.ConditionEventType.BreedApart:
			{
				flag = true;
				List<int> list = new List<int>();
				for (int n = 0; n < userDeck.Length; n++)
				{
					UserDeckData userDeckData5 = userDeck[n];
					if (!list.Contains(userDeckData5.breedNum))
					{
						list.Add(userDeckData5.breedNum);
						continue;
					}
					flag = false;
					break;
				}
				break;
			}
			// conditionValue is a comma-separated list of breed numbers. The specific variant
			// fails on any card outside the list, and the not variant fails on any card inside it.
			case QuestData.ConditionEventType.SpecificBreed:
			case QuestData.ConditionEventType.SpecifitNotBreed:
			{
				string[] array = current_quest_data.conditionValue.Split(',');
				List<int> list2 = new List<int>();
				string[] array2 = array;
				foreach (string s in array2)
				{
					list2.Add(int.Parse(s));
				}
				flag = true;
				for (int num = 0; num < userDeck.Length; num++)
				{
					UserDeckData userDeckData2 = userDeck[num];
					if (conditionEventType == QuestData.ConditionEventType.SpecificBreed && !list2.Contains(userDeckData2.breedNum))
					{
						flag = false;
						break;
					}
					if (conditionEventType == QuestData.ConditionEventType.SpecifitNotBreed && list2.Contains(userDeckData2.breedNum))
					{
						flag = false;
						break;
					}
				}
				break;
			}
			// A sub attribute of -1 means the card has none. The single-attribute variant fails on
			// any card that has one, and the multi variant fails on any card without one.
			case QuestData.ConditionEventType.OnlyOneAttr:
			case QuestData.ConditionEventType.OnlyMultiAttr:
				flag = true;
				for (int m = 0; m < userDeck.Length; m++)
				{
					UserDeckData userDeckData = userDeck[m];
					if (conditionEventType == QuestData.ConditionEventType.OnlyMultiAttr && userDeckData.GetSubAttribute() == -1)
					{
						flag = false;
						break;
					}
					if (conditionEventType == QuestData.ConditionEventType.OnlyOneAttr && userDeckData.GetSubAttribute() != -1)
					{
						flag = false;
						break;
					}
				}
				break;
			// Collects distinct main and sub attributes and passes as soon as five are found.
			// Example: three cards with attributes 0/1, 2/3 and 4 reach five on the third card.
			case QuestData.ConditionEventType.AllAttr:
			{
				List<int> list3 = new List<int>();
				for (int i = 0; i < userDeck.Length; i++)
				{
					UserDeckData userDeckData6 = userDeck[i];
					int basisAttr = userDeckData6.BasisAttr;
					if (!list3.Contains(basisAttr))
					{
						list3.Add(basisAttr);
					}
					int basisSubAttr = userDeckData6.BasisSubAttr;
					if (basisSubAttr != -1 && !list3.Contains(basisSubAttr))
					{
						list3.Add(basisSubAttr);
					}
					if (list3.Count == 5)
					{
						flag = true;
						break;
					}
				}
				break;
			}
			// Fails when two cards share a cardId.
			case QuestData.ConditionEventType.CardApart:
			{
				flag = true;
				List<long> list4 = new List<long>();
				for (int num2 = 0; num2 < userDeck.Length; num2++)
				{
					UserDeckData userDeckData7 = userDeck[num2];
					int cardId = userDeckData7.cardId;
					if (list4.Contains(cardId))
					{
						flag = false;
						break;
					}
					list4.Add(cardId);
				}
				break;
			}
			// Passes when any card with exceed-awake slots has a skill whose id equals
			// conditionValue.
			case QuestData.ConditionEventType.SpecificExAwake:
			{
				int num5 = int.Parse(current_quest_data.conditionValue);
				for (int num6 = 0; num6 < userDeck.Length; num6++)
				{
					UserDeckData userDeckData8 = userDeck[num6];
					if (userDeckData8.exceedAwakeSkillSlotNum <= 0 || userDeckData8.exceedAwakeSkills == null)
					{
						continue;
					}
					SkillData[] exceedAwakeSkills = userDeckData8.exceedAwakeSkills;
					foreach (SkillData skillData in exceedAwakeSkills)
					{
						if (skillData.id == num5)
						{
							flag = true;
							break;
						}
					}
				}
				break;
			}
			// Each of attributes 0, 1 and 2 may appear conditionValue times. Example: a value of 2
			// with three cards of attribute 0 drops the count to -1 on the third card and fails.
			// An attr outside 0 to 2 has no entry, and the dictionary indexer then throws
			// KeyNotFoundException.
			case QuestData.ConditionEventType.LimitedAttrCount:
			{
				int num7 = int.Parse(current_quest_data.conditionValue);
				flag = true;
				Dictionary<int, int> dictionary = new Dictionary<int, int>
				{
					{
						0,
						num7
					},
					{
						1,
						num7
					},
					{
						2,
						num7
					}
				};
				for (int num = 0; num < userDeck.Length; num++)
				{
					UserDeckData userDeckData = userDeck[num];
					int num8 = dictionary[userDeckData.attr];
					num8--;
					if (num8 < 0)
					{
						flag = false;
						break;
					}
					dictionary[userDeckData.attr] = num8;
				}
				break;
			}
			}
			// The sub banner shows the result, and the clear state sent with the step request
			// becomes 1 on a pass.
			if (m_eventBanner_sub != null)
			{
				(m_eventBanner_sub as ConditionalEventBanner).SetConditionClear(flag);
			}
			int eState = (!flag) ? 0 : 1;
			EL_Singleton<PlayersStatus>.GetInstance().SetQuestConditionClearState(eState);
		}
		return flag;
	}
}
