/*
 * Runs the area map scene. It builds stage, guild, memoir, mission, special, picture-book and
 * item-shop icons from the area's stage data, sets up swiping and scroll arrows, and plays the
 * area BGM and background effects. ChangeState reads flags left in GameManager and PlayersStatus,
 * such as stage clears, submission clears, tutorial progress and stage or dungeon ids to reopen,
 * and picks one STATE. Update waits for the master fade to end, then starts the matching event or
 * tutorial talk and parks in an EXEC or wait state while callbacks run; most events end by calling
 * ChangeState again. Opening a stage, the guild event list, memoirs or the picture book runs a
 * chain of network requests whose callbacks build the next window, with Suspend and Resume turning
 * map buttons off and on around it. SetStageData uses m_AreaData without a null check, so Init (or
 * a subclass) must set it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリアシーンを管理するクラス
/// </summary>
public class AreaManager : EL_Singleton<AreaManager>
{
    /// <summary>
    /// States driven by Update. Several have no case there: MAIN, PROLOGUE, AREA_START_ANIMATION,
    /// WAIT_OPNE_QUESTLIST, SUBMISSION_CLEAR_AREA_DIALOG and most EXEC states. In those, Update
    /// only refreshes the arrows, and the state changes only when a callback sets m_State or calls
    /// ChangeState. The back button works only in MAIN, so every other state also blocks it.
    /// </summary>
    public enum STATE
    {
        INIT,
        MAIN,
        STAGE_OPEN_EVENT_BEGIN,
        STAGE_OPEN_EVENT_EXEC,
        STAGE_CLEAR_EVENT_BEGIN,
        STAGE_CLEAR_EVENT_EXEC,
        /// <summary>
        /// Set by ChangeState when an area clear is pending. Update then builds the hidden
        /// AreaClearEvent and moves to PRELOAD_EXEC until its preload finishes.
        /// </summary>
        AREA_CLEAR_EVENT_PRELOAD,
        AREA_CLEAR_EVENT_PRELOAD_EXEC,
        AREA_CLEAR_EVENT_BEGIN,
        AREA_CLEAR_EVENT_EXEC,
        TUTORIAL_AREA,
        TUTORIAL_CARD_OPEN,
        TUTORIAL_FRIEND_OPEN,
        TUTORIAL_CARD_EVOL_OPEN,
        TUTORIAL_TOURNAMENT_OPEN,
        TUTORIAL_EVENT_BOSS,
        TUTORIAL_EVENT_WIZ_CAT,
        TUTORIAL_EX,
        /// <summary>
        /// Shared waiting state for every tutorial talk. Update ignores it; the talk's close
        /// callback calls ChangeState, changes scene or hands over to WizCatTalkComp.
        /// </summary>
        TUTORIAL_EXEC,
        /// <summary>
        /// Set when a stage id waits to be reopened after returning from a quest. Update searches
        /// the built stages for that id and calls InvokeStage once the master fade has finished.
        /// </summary>
        IMMEDIATE_OPEN_STAGE,
        /// <summary>
        /// Uses InvokeGuild instead of a stage lookup. immediateOpenStageId is set to 998 alongside
        /// this state so InvokeGuild_Impl takes its re-entry branch.
        /// </summary>
        IMMEDIATE_OPEN_EVENT_DUNGEON,
        PROLOGUE,
        SUBMISSION_CLEAR_STAGE_BEGIN,
        SUBMISSION_CLEAR_STAGE_EXEC,
        SUBMISSION_CLEAR_AREA_BEGIN,
        SUBMISSION_CLEAR_AREA_EXEC,
        SUBMISSION_CLEAR_AREA_DIALOG,
        AREA_START_ANIMATION,
        SPECIAL_STAGE_OPEN_BEGIN,
        SPECIAL_STAGE_OPEN_EXEC,
        /// <summary>
        /// Entered after an immediate stage or guild open. InvokeStage_Impl, InvokeGuild_Impl or a
        /// failed dungeon check moves it on to MAIN.
        /// </summary>
        WAIT_OPNE_QUESTLIST,
        MAP_EVENT_BEGIN,
        MAP_EVENT_EXEC,
        ITEM_SHOP_OPEN_EVENT_BEGIN,
        ITEM_SHOP_OPEN_EVENT_EXEC,
    }

    public enum TalkType
    {
        /// <summary>
        /// PROLOG and MAX both have the value -1.
        /// </summary>
        PROLOG = -1,
        EPILOGUE = -2,
        MAX = -1,//epiにあわせ-1とする
    }

    public delegate void OnCloseCompleteDelegate(int result);
    /// <summary>
    /// Callback type for ShowPrologue and StartPrologue. It is invoked once the TalkStoryManager
    /// window closes.
    /// </summary>
    public delegate void OnPrologueEndDelegate();

    /// <summary>
    /// Scroll target. The swipe controller, iTween moves and ClampMapScrollPos all act on its local
    /// position, and stage, guild, memoir and effect objects are parented under it so they scroll
    /// together.
    /// </summary>
    public GameObject BG;
    /// <summary>
    /// Background quad. SetDefaultBackground puts the area texture on its material, and
    /// SetStageData resets its transform and, for tall areas, swaps its mesh and scale.
    /// </summary>
    public GameObject BG_map;
    public Mesh LongVerticalMesh;
    /// <summary>
    /// Reallocated by GenerateAreaIcons to the length of m_StageData. Only indices below stageNum
    /// are filled, and entries for special, picture-book and item-shop types stay null, so every
    /// loop over it checks for null. WizCatTalkComp later fills the indices at stageNum and above.
    /// </summary>
    public GameObject[] StageObj;
    [NonSerialized]
    public GameObject GuildObj;
    [NonSerialized]
    public GameObject MemoirsObj;
    [NonSerialized]
    public GameObject MissionObj;
    /// <summary>
    /// Serialized list that GenerateAreaIcons only appends to. ChangeState scans it for new
    /// vote-station specials and TalkUiActive toggles every non-null entry.
    /// </summary>
    public List<GameObject> SpecialObjList;
    /// <summary>
    /// Special icon picked by the last matching entry in ChangeState's scan.
    /// MoveBgToOpenSpecialStage scrolls to it.
    /// </summary>
    GameObject SpecialObj = null;
    List<GameObject> PictBookObjList;
    /// <summary>
    /// Created on the first item-shop icon and null when the area has none, so each user checks for
    /// null.
    /// </summary>
    List<GameObject> m_itemShopObjList;
    /// <summary>
    /// Item-shop icon whose stage state is new, picked by the last match in ChangeState.
    /// StartMoveBgToOpenItemShop scrolls to it.
    /// </summary>
    GameObject m_itemShopObj = null;
    public exSprite m_AreaTitle;
    protected AreaData m_AreaData = null;
    private StageData[] m_StageData;
    
    /// <summary>
    /// Number of stage entries built as icons. SetStageData sets it to Min(3, length) while the
    /// tutorial id is below 33, or to the full length otherwise. Example: 10 stages at tutorial id
    /// 20 gives 3. Loops that refresh or look up stages stop here.
    /// </summary>
    protected int stageNum;
    CatMessageData[] catMessageData;
    public GameObject BackButton;
    /// <summary>
    /// Back button x recorded by Init. BackButtonAnimation slides the button between this x and
    /// 1000 units further left.
    /// </summary>
    float BackButtonPositionX;
    Vector3 posBGPress;
    public GameObject ArrowTop;
    public GameObject ArrowBottom;
    public GameObject ArrowLeft;
    public GameObject ArrowRight;
    
    /// <summary>
    /// When true, Update skips the per-frame arrow refresh and initImmediateOpenStage does not
    /// re-show the back button and cat. TalkUiActive and SetChildActive set it.
    /// </summary>
    private bool forceDeactivateChildren = false;
    
    protected GameObject m_AreaModeButtonObj = null;

    /// <summary>
    /// Last visibility requested through SetAreaModeButtonActive. DisplayAreaModeButton reads it
    /// after its delay so a later hide request wins.
    /// </summary>
    private bool m_IsAreaModeButtonActive;

    protected GameObject cat = null;
    GameObject finger = null;
    /// <summary>
    /// Result of the last YES/NO confirm dialog during a tutorial talk. 1 sends the card or friend
    /// tutorial into its scene change; any other value continues the tutorial on the map.
    /// </summary>
    int tutorial_result = 0;
    public string catsTalk = "";
    
    /// <summary>
    /// True when PlayersStatus still held a stage id (&gt;= 0) at SetStageData time. The INIT case
    /// then checks the card limit before reopening anything.
    /// </summary>
    bool isQuestReturn = false;
    GameObject currentStage;
    /// <summary>
    /// Input blocker shown while the map scrolls to an icon. Only one exists at a time; each finish
    /// handler destroys it after 0.5 seconds and clears the field.
    /// </summary>
    protected GameObject blockerObj;
    /// <summary>
    /// Index into m_StageData of the stage being opened. The quest-list retry and
    /// DelegateQuestDataList use it after the request returns.
    /// </summary>
    int currentStageIndex;
    /// <summary>
    /// Index picked in the event dungeon list. It is applied to the filtered single or co-op list,
    /// not the full list, in OnEventQuestCloseComplete and its retries.
    /// </summary>
    int dungeon_index;
    /// <summary>
    /// Id of the dungeon last chosen, read through currentDungeonId.
    /// </summary>
    private int m_currentdungeonId;
    /// <summary>
    /// Stage window built by InvokeStage_Impl. OnCloseStageComplete destroys it when the player
    /// backs out.
    /// </summary>
    private GameObject stage;
    /// <summary>
    /// GuildEventQuest object, created lazily by CreateGuildEventQuestObject or
    /// PreCreateGuildEventQuestObject and destroyed when the event list closes. Both creators
    /// return early while it exists.
    /// </summary>
    private GameObject guild;
    /// <summary>
    /// Memoir window, created on the first memoir list and reused on later ones until a negative
    /// close result destroys it.
    /// </summary>
    private GameObject memoirsQuest;
    /// <summary>
    /// Component cached from guild when it is created. The accessor methods forward to it and
    /// return defaults while it is null.
    /// </summary>
    private GuildEventQuest m_guildEventQuest;
    private Consts.TUTORIAL_ID m_NextTutorialID;
    /// <summary>
    /// Stage icon targeted by the current scroll-and-effect sequence, read later by the submission
    /// completion callbacks.
    /// </summary>
    private AreaStage currentAreaStage;
    private AreaEffectAllComp areaEffectAllComp;
    /// <summary>
    /// GUI camera position saved by InvokeSubmissionAllCompleteEffect before it pushes the camera
    /// to z -800; OnCompleteAreaEffect restores it.
    /// </summary>
    private Vector3 storeUICameraPos;
    /// <summary>
    /// Holds one pending callback for RequestHelperCardTexture. A second call before the first
    /// request finishes replaces it.
    /// </summary>
    private Action OnRequestHelperTextureCompleteAction;
    /// <summary>
    /// Quest picked in OnPressedLeveTalkScriptlList. Its retry re-sends it and
    /// DelegateTalkQuestDataList later stores it in GameManager.
    /// </summary>
    private QuestData current_quest_data;
    private OnCloseCompleteDelegate onCloseCompleteDelegate;
    private ListTalkQuestData m_lisTalkQuestData;
    /// <summary>
    /// Current state, read by Update every frame and by GetBottomMenuBackButtonEnable.
    /// </summary>
    protected STATE m_State;
    /// <summary>
    /// The one area-clear or stage-clear event object alive at a time. Each creator destroys the
    /// previous instance first.
    /// </summary>
    private GameObject clear_event_obj;
    /// <summary>
    /// Copied from GameManager at each ChangeState; -1 means no stage clear is pending.
    /// STAGE_CLEAR_EVENT_BEGIN indexes m_StageData with it.
    /// </summary>
    private int clear_stage_index;
    /// <summary>
    /// Difficulty the cleared stage was played at. It chooses which crystal count is read and which
    /// submission-complete prefab is loaded.
    /// </summary>
    private DifficultyMode m_ClearStageMode;
    /// <summary>
    /// True when SetStageData queued at least one stage-open animation.
    /// </summary>
    protected bool m_isOpenEvent;
    private MaterialListDialog m_materialListDialog;
    private Action OnRequestEventQuestBannerTextureCompleteAction;
    
    /// <summary>
    /// Scale and centring constants for the tall background mesh. The 4:3 screen type gets a 320
    /// horizontal scale; 16:9 and all other types get 250, with the same 1287 vertical scale.
    /// </summary>
    protected const float BG_VERTICAL_SCALE_IPHONE5 = 1287f;
    protected const float BG_HORIZONTAL_SCALE_IPHONE5 = 250f;
    protected const float BG_VERTICAL_SCALE_iPad   = 1287f;
    protected const float BG_HORIZONTAL_SCALE_iPad = 320f;
    protected const float BG_VERTICAL_SCALE   = 1287f;
    protected const float BG_HORIZONTAL_SCALE = 250f;
    /// <summary>
    /// Upward offset applied to BG_map when the tall mesh is used.
    /// </summary>
    private const float BG_CENTER_POSITION    = 884f;

    /// <summary>
    /// Horizontal scroll limits for BG. With these, ClampMapScrollPos keeps x in [-240, 240] and
    /// Update shows the left arrow while x &lt; 240 and the right arrow while x &gt; -240.
    /// </summary>
    public const float BG_LIMIT_LEFT   = -240f;
    public const float BG_LIMIT_RIGHT  = 240f;
    /// <summary>
    /// Vertical limits: y may run from 0 (top) down to the bottom value, which SetupSwipeInfo may
    /// replace with the deeper 16:9 limit.
    /// </summary>
    private const  float BG_LIMIT_TOP    = 0f;
    private const  float BG_LIMIT_BOTTOM = -1765f;
    
 
    /// <summary>
    /// Current lower y limit in vertical mode. SetupSwipeInfo resets it to -1765, or to -1890 on
    /// 16:9 screens, and ClampMapScrollPos and the bottom arrow read it.
    /// </summary>
    private float m_BG_LIMIT_VALUE = BG_LIMIT_BOTTOM;

    private const float BG_LIMIT_BOTTOM_ON_iPhone5 = -1890f;

    /// <summary>
    /// Chooses the scroll axis. True means x-only scrolling with the left and right arrows; false
    /// means y-only scrolling with the top and bottom arrows.
    /// </summary>
    protected bool  isHorizontalArrowsMode = true;

    /// <summary>
    /// Stage id to open right after the map is ready; -1 means none. The value 998 makes
    /// initImmediateOpenStage and InvokeGuild_Impl take the event-dungeon path instead of a stage
    /// lookup.
    /// </summary>
    int immediateOpenStageId = -1;
    /// <summary>
    /// Dungeon id copied from GameManager by ChangeState only while the state is INIT. Any value
    /// &gt;= 0 makes initImmediateOpenStage pick IMMEDIATE_OPEN_EVENT_DUNGEON.
    /// </summary>
    int immediateOpenEventDungeonId = -1;

    public const int TUTORIAL_BATTLE_STAGE_INDEX = 0; //第0ステージはチュートリアルバトル
    
    public const int TUTORIAL_EVENT_BATTLE_STAGE_INDEX = 2;

    public const int TUTORIAL_BATTLE_STAGE_ID = 1;
    
    public const int TUTORIAL_EVENT_BATTLE_STAGE_ID = 3;

    /// <summary>
    /// Position Init gives BG through SetBGLocalPosition, so currentBgPosition starts at zero as
    /// well.
    /// </summary>
    private readonly Vector3 BG_INIT_LOCAL_POSITION = Vector3.zero;

    /// <summary>
    /// Flag read and written only through SetIsAllowToTittle and GetIsAllowToTittle.
    /// </summary>
    private bool m_IsAllowToTitle = true;
    /// <summary>
    /// Position last set through SetBGLocalPosition. The scroll-to-icon methods subtract the icon's
    /// local position from it. Example: zero and an icon at (100, -300) give (-100, 300), which
    /// horizontal mode clamps to (-100, 0).
    /// </summary>
    private Vector3 currentBgPosition = Vector3.zero;
    /// <summary>
    /// Stage indices waiting for their open animation, in ascending order. SetStageData and
    /// WizCatTalkComp fill it, and each STAGE_OPEN_EVENT cycle dequeues one until ChangeState sees
    /// it empty.
    /// </summary>
    private Queue<int> m_openEventStageIndexQue = new Queue<int>();

    /// <summary>
    /// All three events start with a no-op handler, so they can be raised without a null check even
    /// when nobody subscribed.
    /// </summary>
    public event Action OnEventQuestOpen = () => { return; };

    public event Action OnEventQuestClose = () => { return; };

    /// <summary>
    /// Raised only when a new GuildEventQuest object is created, not when an existing one is
    /// reused.
    /// </summary>
    public event Action<GuildEventQuest> OnEventQuestCreated = (GuildEventQuest a) => { return; };

    /// <summary>
    /// Uniform 1 + 3/100 = 1.03 scale applied to BG_map before any tall-area override.
    /// </summary>
    private Vector3 GetDefaultBGmapScale()
    {
        return Vector3.one * (1 + 3 / 100.0f); 
    }

    // Areaのステージデータ配列
    protected StageData[] StageDataArray
    {
        get
        {
            return m_StageData;
        }
    }
    
    /// <summary>
    /// Id of the dungeon last chosen in the event list, or 0 before any choice.
    /// </summary>
    public int currentDungeonId 
    {
        get
        {
            return m_currentdungeonId;
        }
    }

    public int Dungeon_index
    {
        get
        {
            return dungeon_index;
        }
    }

    private DungeonData m_currentDungeonData;
    private string m_pBookBannerPath = string.Empty;
    private Dictionary<string, Texture2D> m_pBookTextureCache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Reports CLOSE whenever no guild quest object exists, so callers need no null check.
    /// </summary>
    public GuildEventQuest.STATE GuildEventQuestState
    {
        get
        {
            return m_guildEventQuest != null
                ? m_guildEventQuest.GetCurrentState()
                : GuildEventQuest.STATE.CLOSE;
        }
    }

    /// <summary>
    /// These proxy methods forward to the guild event quest. The setters do nothing and the getters
    /// return false while it has not been created.
    /// </summary>
    public void SetActiveOnlyQuestListMenuObj(bool isActive)
    {
        if (m_guildEventQuest == null)
        {
            return;
        }

        m_guildEventQuest.SetActiveOnlyQuestListMenuObj(isActive);
    }

    public bool GetActiveOnlyQuestListMenuObj()
    {
        if (m_guildEventQuest == null)
        {
            return false;
        }

        return m_guildEventQuest.GetActiveOnlyQuestListMenuObj();
    }

    public void SetActiveQuestListCamera(bool isActive)
    {
        if (m_guildEventQuest == null)
        {
            return;
        }

        m_guildEventQuest.SetActiveQuestListCamera(isActive);
    }

    public bool GetActiveQuestListCamera()
    {
        if (m_guildEventQuest == null)
        {
            return false;
        }

        return m_guildEventQuest.GetActiveQuestListCamera();
    }

    /// <summary>
    /// The helper list lives inside the guild quest, so both objects are checked before the helper
    /// scroll camera is touched.
    /// </summary>
    public void SetActiveHelperListCamera(bool isActive)
    {
        if (m_guildEventQuest == null ||
            m_guildEventQuest.HelperList == null)
        {
            return;
        }

        m_guildEventQuest.HelperList.SetActiveScrollListCamera(isActive);
    }

    public bool GetActiveHelperListCamera()
    {
        if (m_guildEventQuest == null ||
            m_guildEventQuest.HelperList == null)
        {
            return false;
        }

        return m_guildEventQuest.HelperList.GetActiveScrollListCamera();
    }

    /// <summary>
    /// Stores the flag only; nothing in this class reads it apart from GetIsAllowToTittle.
    /// </summary>
    public void SetIsAllowToTittle(bool value)
    {
        m_IsAllowToTitle = value;
    }

    public bool GetIsAllowToTittle()
    {
        return m_IsAllowToTitle;
    }

    public DungeonData GetCurrentDungeonData()
    {
        return m_currentDungeonData;
    }

    /// <summary>
    /// Called by OnEventQuestCloseComplete only when the chosen dungeon has no talk text to play
    /// first.
    /// </summary>
    public void SetCurrentDungeonData(DungeonData data)
    {
        m_currentDungeonData = data;
    }

    public STATE State { get { return m_State; } }

    // Use this for initialization
    protected override void Initialize()
    {
        EL_Singleton<GameManager>.GetInstance().ClearPrevQuestScene();

        //from questlist to raid. 判定用に設定していたダミー値、フラグを消去
        if (EL_Singleton<GameManager>.I.GetFromQuestListToRaidFlag() == true)
        {
            EL_Singleton<GameManager>.I.SetFromQuestListToRaidData(false, 0);
            EL_Singleton<GameManager>.I.reOpenEventDungeonIndex = -1;
        }
    }

    /// <summary>
    /// result is an index into the quest list, or a negative error code. On error the network
    /// dialog reloads the current scene. Otherwise the quest is taken from the list for the current
    /// difficulty, falling back to the default list when that list is null or empty, and its talk
    /// script data is requested; the index must be within that list.
    /// </summary>
    public void OnPressedLeveTalkScriptlList(int result)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.DEFAULT, result, _result =>
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(EL_Singleton<GameManager>.GetInstance().GetCurrentScene());
            });
            return;
        }

        ArrayList questDatas = null;

        questDatas = EL_Singleton<GameManager>.GetInstance().GetQuestDataList(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());

        if (questDatas == null || questDatas.Count <= 0)
        {
            questDatas = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
        }

        current_quest_data = (QuestData)questDatas[result];
        // The response is stored first, because DelegateTalkQuestDataList reads m_lisTalkQuestData
        // instead of taking it as a parameter.
        NetworkRequestManager.GetInstance().requestListTalkQuestData(current_quest_data, (resultStatus, listTalkQuestData) =>
        {
            m_lisTalkQuestData = listTalkQuestData;
            this.DelegateTalkQuestDataList(resultStatus);
        });
    }

    /// <summary>
    /// Handles the talk-quest response. A negative result offers retry, which re-sends the same
    /// request, or NO, which goes to the FATAL scene. Success stores the quest in TALK_QUEST mode
    /// with the extra modes cleared, copies each talk script entry in order, and changes to the
    /// quest scene.
    /// </summary>
    void DelegateTalkQuestDataList(int result)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
            {
                if (_result == DialogManager.RESULT_NO)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    NetworkRequestManager.GetInstance().requestListTalkQuestData(current_quest_data, (resultStatus, listTalkQuestData) =>
                    {
                        m_lisTalkQuestData = listTalkQuestData;
                        this.DelegateTalkQuestDataList(resultStatus);
                    });
                }
            });
            return;
        }

        var gameManager = EL_Singleton<GameManager>.GetInstance();
        StageData stageData = gameManager.GetCurrentStageData();

        // The quest takes its title from the current stage in GameManager, so that stage must have
        // been set earlier.
        current_quest_data.stageTitle = stageData.name;
        gameManager.SetCurrentQuestData(current_quest_data);
        gameManager.SetQuestMode(GameManager.QUEST_MODE.TALK_QUEST);
        gameManager.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
        gameManager.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
        var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        playerStatus.SetStageId(stageData.id);

        /** 各シーンで利用するデータを格納します。 **/List<TalkScriptData> talkScriptDatas = new List<TalkScriptData>();
        foreach (var actionTalkScript in m_lisTalkQuestData.talkScript)
        {
            var talkScript = new TalkScriptData();
            talkScript.talkText = actionTalkScript.talkText;
            talkScript.imgList = actionTalkScript.talkImg;
            talkScript.soundList = actionTalkScript.talkSound;
            talkScript.seList = actionTalkScript.talkSE;
            talkScript.id = actionTalkScript.id;
            talkScript.uiType = actionTalkScript.uiType;
            talkScriptDatas.Add(talkScript);
        }
        gameManager.SetTalkScriptList(talkScriptDatas);

        EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();

        this.ChangeSceneToQuest();
    }

    /// <summary>
    /// イベントウイザードキャットクリア演出
    /// </summary>
    /// <param name="_clearPresentFlg"></param>
    private void onCompleteTalkQuest(bool _clearPresentFlg)
    {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        gameManager.SetTalkQuestPresentFlag(_clearPresentFlg);
        if (gameManager.GetTalkQuestPresentFlag())
        {
            gameManager.SetTalkQuestPresentFlag(false);
            DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
            GameObject obj = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;

            dialogManager.SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("MISSION_CLEAR_DIALOG_MESSAGE"));
            dialogManager.SetAutoDestroy(true);

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);

            GameObject obj2 = Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle")) as GameObject;

            dialogManager.SetOnCloseCompleteDelegate((int result) =>
            {
                onCompleteTalkQuestChangeScene();
            });
        }
        else
        {
            onCompleteTalkQuestChangeScene();
        }
    }

    /// <summary>
    /// Marks that a talk quest was the last one opened and reloads the current scene. After the
    /// reload, ChangeState sees the flag and moves to an immediate stage or dungeon open.
    /// </summary>
    private void onCompleteTalkQuestChangeScene()
    {
        EL_Singleton<PlayersStatus>.GetInstance().isLastOpenTalkQuest = true;
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        gameManager.ChangeScene(gameManager.GetCurrentScene());
    }

    /// <summary>
    /// ステージに入る前のStory(プロローグ)を表示
    /// なければすぐフェードアウトしてエリア復帰
    /// </summary>
    private void ShowStoryPrologue(string scriptText, string imgList, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete, int endBgmId = -1, string _bgmStrings = null, string _seStrings = null, bool needBackImg = false)
    {
        // 画像パスを作成
        if (imgList != null && imgList.Length > 0)
        {
            var strList = imgList.Split('|');

            int pathMaxIndex = strList.Length;
            
            if (needBackImg)
            {
                pathMaxIndex = strList.Length + 1;
            }

            var path = new string[pathMaxIndex];
            var pathPrefix = "talkstory/";

            for (int i = 0; i < strList.Length; i++)
            {
                path[i] = pathPrefix + strList[i] + ".png";
            }

            if (needBackImg)
            {
                path[pathMaxIndex - 1] = EL_Singleton<AreaManager>.GetInstance().GetTalkBackImgString();
            }

            NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate (int result, Texture2D[] textureArray)
            {
                if (pathMaxIndex != textureArray.Length)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.DEFAULT, result, delegate (int _result)
                    {
                        this.ShowStoryPrologue(scriptText, imgList, onCloseComplete, endBgmId, _bgmStrings, _seStrings, needBackImg);
                    });
                }
                else
                {
                    if (needBackImg)
                    {
                        // The last texture is the back image. The prologue array keeps the full
                        // length, with its last slot left null after the copy.
                        EL_Singleton<AreaManager>.GetInstance().SetTalkBackTexture(textureArray[textureArray.Length - 1]);
                        Texture2D[] textures = new Texture2D[textureArray.Length];
                        Array.Copy(textureArray, 0, textures, 0, textureArray.Length - 1);
                        EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textures);
                    }
                    else
                    {
                        EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textureArray);
                    }

                    this.StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings);
                }
            });

        }
        else
        {
            StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings);
        }
    }

    /// <summary>
    /// Closes the stage popup, splits the '|'-separated voice and SE names (a null string gives a
    /// null list), and creates the TalkStory popup beside this object. It then downloads voices,
    /// then SEs, and only after both opens the talk. On close it restores the map UI when the
    /// background-map download mode is on, runs the caller's callback and removes the menu mask.
    /// </summary>
    private void StartStoryPrologue(string scriptText, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete, int endBgmId = -1, string _bgmStrings = null, string _seStrings = null)
    {
        // ステージ用ポップアップ解除
        EL_Singleton<StageManager>.GetInstance().CloseWindow();

        // BGMをプールする
        List<string> bgmList = null;
        if (_bgmStrings != null)
        {
            string[] bgms = _bgmStrings.Split('|');
            bgmList = new List<string>();
            foreach (var str in bgms)
            {
                bgmList.Add(str);
            }
        }
        // SEをプールする
        List<string> seList = null;
        if (_seStrings != null)
        {
            string[] ses = _seStrings.Split('|');
            seList = new List<string>();
            foreach (var str in ses)
            {
                seList.Add(str);
            }
        }

        // ポップアップ生成
        GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
        dialogObj.transform.parent = base.transform.parent;
        dialogObj.transform.localPosition = new Vector3(0, 0, -10);

        // ポップアップのボイスファイルをキャッシュ
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk,
        delegate (int result)
        {
            EL_Singleton<SoundManager>.GetInstance().RequestDownloadSE(seList, SoundManager.SE_GROUP.Talk,
            delegate (int result_se)
            {
                EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();
                // When the talk uses the downloaded background-map mode, the whole map UI is
                // hidden for the talk and restored in the close callback.
                if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload())
                {
                    TalkUiActive(false);
                }
                // トーク表示開始
                EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, this.gameObject,
                    () =>
                    {
                        if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload())
                        {
                            TalkUiActive(true);
                        }
                        onCloseComplete();
                        EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();
                    }, true, scriptText, false);
                // -1 means no end BGM was requested, so the manager's value is left as it is.
                if (endBgmId != -1)
                {
                    EL_Singleton<TalkStoryManager>.GetInstance().EndReBgmId = endBgmId;
                }
            }, false);
        }, false);
    }

    /// <summary>
    /// Records the requested visibility and, when area data exists, forces Normal difficulty if the
    /// current one is not offered. It rebuilds the switch button when more than one mode exists.
    /// Hiding takes effect at once. Showing also starts a 0.5 second delayed re-show, because an
    /// event that hides and re-shows the map can reset the button to inactive in between.
    /// </summary>
    public void SetAreaModeButtonActive(bool active)
    {
        m_IsAreaModeButtonActive = active;

        if (m_AreaData == null) return;

        List<DifficultyMode> availableModes = m_AreaData.GetAvailableModes();
        if (!availableModes.Contains(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()))
        {
            EL_Singleton<GameManager>.GetInstance().SetCurrentDifficultyMode(DifficultyMode.Normal);
        }

        //ノーマルハードの切り替え判定
        if (availableModes.Count > 1)
        {
            CreateSwitchModeButton(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode(), availableModes.ToArray());
        }

        if (m_AreaModeButtonObj != null)
        {
            m_AreaModeButtonObj.SetActive(active);
        }

        // 注意: イベントクリア演出など、エリアマップが非表示になる→表示になるケースに
        // m_AreaModeButtonObj.activeがtrueになってしまってもdisactive初期化をするので、
        // Activeするとき固定Durationで遅延生成する。
        if (active)
        {
            // Started by name with a single argument, so it can also be stopped by name.
            StartCoroutine("DisplayAreaModeButton", 0.5f);
        }

    }

    /// <summary>
    /// Returns at once when no button exists. After the delay it shows the button only if no later
    /// call has asked to hide it.
    /// </summary>
    private IEnumerator DisplayAreaModeButton(float delay)
    {
        if(m_AreaModeButtonObj == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(delay);

        if (!m_IsAreaModeButtonActive)
        {
            yield break;
        }

        m_AreaModeButtonObj.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the map UI around talks: top and bottom menus, guild, memoir, mission, cat,
    /// stage icons, special and item-shop icons, arrows and back button. stageIndex &gt;= 0 limits
    /// stage handling to indices 0..stageIndex; for example, 0 touches only the first stage. Locked
    /// stages are skipped, so they keep whatever active state they had. The mode button is only
    /// hidden here, never shown.
    /// </summary>
    public virtual void TalkUiActive(bool active, int stageIndex = -1, bool memoriFlag = false)
    {
        EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(active);
        EL_Singleton<GameManager>.GetInstance().ActiveBottomMenu(active);
        if (this.GuildObj != null)
        {
            this.GuildObj.SetActive(active);
        }
        if (this.MemoirsObj != null)
        {
            this.MemoirsObj.SetActive(active);
        }
        if (this.MissionObj != null)
        {
            this.MissionObj.SetActive(active);
        }
        if (this.cat != null)
        {
            this.cat.SetActive(active);
        }
        if (!active)
        {
            SetAreaModeButtonActive(active);
        }
        // With the default -1, every stage slot is visited.
        int count = StageObj.Length - 1;
        if (stageIndex >= 0)
        {
            count = stageIndex;
        }
        for (int i = 0; i <= count; i++)
        {
            if (StageObj[i] != null)
            {
                var areaStage = StageObj[i].GetComponent<AreaStage>();
                {
                    if (areaStage != null && areaStage.isLocked)
                    {
                        continue;
                    }

                    StageObj[i].SetActive(active);
                }
            }
        }
        foreach (var item in SpecialObjList)
        {
            if (item == null)
            {
                continue;
            }
            else
            {
                item.SetActive(active);
            }
        }

        if (m_itemShopObjList != null)
        {
            for (int i = 0, count2 = m_itemShopObjList.Count; i < count2; i++)
            {
                GameObject item = m_itemShopObjList[i];
                if (item == null)
                {
                    continue;
                }

                item.SetActive(active);
            }
        }
        // While the UI is hidden, Update must stop re-enabling arrows every frame, so the force
        // flag is set to the opposite of active.
        ForceDeactivateArrowObject(!active);   // 矢印の表示切替え
        if (ArrowLeft != null)
        {
            ArrowLeft.SetActive(active);
        }
        if (ArrowRight != null)
        {
            ArrowRight.SetActive(active);
        }
        if (ArrowTop != null)
        {
            ArrowTop.SetActive(active);
        }
        if (ArrowBottom != null)
        {
            ArrowBottom.SetActive(active);
        }

        if (BackButton != null)
        {
            BackButton.SetActive(active);
        }

        // Showing the UI again under the new talk UI re-applies the swipe settings, which also
        // resets which arrows are visible, unless the caller is the memoir path.
        if (active && EL_Singleton<GameManager>.GetInstance().IsTalkStoryNewUI(1) && !memoriFlag)
        {
            SetupSwipeInfo(false);
        }

        // 会話UIの表示開始時にマスク
        if (!active)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
        }
    }

    /// <summary>
    /// 会話中はステージを非表示に（ENABLE消した省略版）
    /// </summary>
    /// <param name="active"></param>
    /// <param name="stageIndex"></param>
    void SetIconActiveForTalk(bool active, int stageIndex = -1)
    {
        if (this.GuildObj != null)
        {
            this.GuildObj.SetActive(active);
        }
        if (this.MemoirsObj != null)
        {
            this.MemoirsObj.SetActive(active);
        }
        if (this.MissionObj != null)
        {
            this.MissionObj.SetActive(active);
        }
        int count = StageObj.Length - 1;
        if (stageIndex >= 0)
        {
            count = stageIndex;
        }
        for (int i = 0; i <= count; i++)
        {
            if (StageObj[i] != null)
            {
                var areaStage = StageObj[i].GetComponent<AreaStage>();
                {
                    if (areaStage != null && areaStage.isLocked)
                    {
                        continue;
                    }

                    StageObj[i].SetActive(active);
                }
            }
        }
        foreach (var item in SpecialObjList)
        {
            if (item == null)
            {
                continue;
            }
            else
            {
                item.SetActive(active);
            }
        }

        if (m_itemShopObjList != null)
        {
            for (int i = 0, count2 = m_itemShopObjList.Count; i < count2; i++)
            {
                GameObject item = m_itemShopObjList[i];
                if (item == null)
                {
                    continue;
                }

                item.SetActive(active);
            }
        }

    }

    /// <summary>
    /// Stores the area data and puts BG back at its initial position, which also resets
    /// currentBgPosition. It records the back button's x for its slide animation and creates the
    /// difficulty button only if none exists yet. onEndInit runs once the area BGM has started
    /// playing, not when Init returns.
    /// </summary>
    public virtual void Init(AreaData areaData, Action onEndInit)
    {
        m_AreaData = areaData;

        this.SetBGLocalPosition(BG_INIT_LOCAL_POSITION);
        // Must run before any SetActive call, because BackButtonAnimation slides relative to this
        // stored x.
        this.BackButtonPositionX = this.BackButton.transform.localPosition.x;
        // ノーマルハードの切り替え
        if ((m_AreaModeButtonObj == null) && (m_AreaData != null))
        {
            var availableModes = m_AreaData.GetAvailableModes();

            // Falls back to Normal when the stored difficulty is not offered by this area, so
            // icons never show a missing mode.
            if (!availableModes.Contains(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()))
            {
                EL_Singleton<GameManager>.GetInstance().SetCurrentDifficultyMode(DifficultyMode.Normal);
            }

            if (availableModes.Count > 1)
            {
                CreateSwitchModeButton(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode(), availableModes.ToArray());
            }
        }

        this.PlayCurrentBGM(() =>
    {
        if (onEndInit != null)
        {
            onEndInit.Invoke();
        }
    });
    }

    public string GetImgName()
    {
        if (null == m_AreaData)
        {
            return string.Empty;
        }
        return m_AreaData.imgName;
    }

    /// <summary>
    /// Destroys the mission manager object if one exists, the cat, the mode button and the cached
    /// picture-book textures. The area's own textures are released only when the next scene differs
    /// from the current one, so reloading the same scene keeps them.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (EL_Singleton<MissionManager>.GetInstance() != null)
        {
            Destroy(EL_Singleton<MissionManager>.GetInstance().gameObject);
            this.MissionObj = null;
        }

        if (this.cat != null)
        {
            Destroy(this.cat);
            this.cat = null;
        }

        Destroy(m_AreaModeButtonObj);

        if (m_pBookTextureCache != null)
        {
            Utils.DestroyTexture(ref m_pBookTextureCache);
        }

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if (m_AreaData != null && gameManager.GetCurrentScene() != gameManager.GetNextScene())
        {
            m_AreaData.DestroyTexture(true);
        }
    }

    /// <summary>
    /// Passes false to the area data's texture release; OnDestroy passes true. Nothing happens
    /// without area data.
    /// </summary>
    public void AreaMapDestroyTexture()
    {
        if (m_AreaData != null)
            m_AreaData.DestroyTexture(false);
    }
    
    public void AreaMapSetTexture(Texture2D texture)
    {
        if (m_AreaData != null)
            m_AreaData.setTexture(texture);
    }

    

    /// <summary>
    /// 出現時背景のファイル名を取得
    /// </summary>
    public string GetTalkBackImgString()
    {
        if (null == m_AreaData)
        {
            return string.Empty;
        }

        return m_AreaData.GetTalkBackImgName(false);
    }
    /// <summary>
    /// 出現時背景のファイル名を保存
    /// </summary>
    public void SetTalkBackImgString(string imgName)
    {
        if (null == m_AreaData)
        {
            return ;
        }

        m_AreaData.SetTalkBackImgName(imgName);
    }

    /// <summary>
    /// セーブいらない行動パターン出現時背景を保存
    /// </summary>
    /// <param name="texture"></param>
    public void SetTalkBackTexture(Texture2D texture)
    {
        if (null == m_AreaData)
        {
            return;
        }
        // A null texture is ignored, so a failed download leaves any earlier back texture in
        // place.
        if (texture != null)
        {
            m_AreaData.SetTalkBackTexture(texture);
        }
    }
    /// <summary>
    /// セーブいらない行動パターン出現時背景を破棄
    /// </summary>
    public void DestroyTalkBackTexture()
    {
        if (null == m_AreaData)
        {
            return;
        }
        m_AreaData.DestroyTalkBackTexture();
    }
    /// <summary>
    /// セーブいらない行動パターン出現時背景を取得
    /// </summary>
    public Texture2D GetTalkBackTexture()
    {
        if (null == m_AreaData)
        {
            return null;
        }

        return m_AreaData.GetTalkBackTexture();
    }


    /// <summary>
    /// エリアの背景を変更する
    /// </summary>
    public virtual void SetDefaultBackground()
    {
        if (null == m_AreaData)
        {
            return;
        }

        BG_map.renderer.material.mainTexture = m_AreaData.getTexture();
    }

    /// <summary>
    /// Returns the looping BGM id and reports an intro through the out values. bgmIntroId &gt;= 0
    /// returns bgmId with that intro and its length. Otherwise a bgmId &gt;= 0 is returned with
    /// intro -1. Without area data, or with both ids negative, it returns 1. Example: intro 5 and
    /// bgm 6 give introBgmId 5 and return 6.
    /// </summary>
    protected virtual int GetCurrentBGM(out int introBgmId, out float introLength)
    {
        introBgmId = -1;
        introLength = 0;
        if (m_AreaData != null)
        {
            if (m_AreaData.bgm.bgmIntroId >= 0)
            {
                introBgmId = m_AreaData.bgm.bgmIntroId;
                introLength = m_AreaData.bgm.bgmIntroLength;
                return m_AreaData.bgm.bgmId;
            }else if (m_AreaData.bgm.bgmId >= 0)
            {
                return m_AreaData.bgm.bgmId;
            }
        }
        return 1;
    }

    /// <summary>
    /// Falls back to version 1 without area data, matching GetCurrentBGM's fallback.
    /// </summary>
    protected virtual int GetCurrentBgmVersion()
    {
        if (m_AreaData != null)
        {
            return m_AreaData.bgmVer;
        }
        return 1;
    }

    /// <summary>
    /// Plays the area BGM with its intro when GetCurrentBGM reports one, otherwise plays it
    /// directly, and passes onStartPlay on to the SoundManager. The chosen ids and intro length are
    /// then stored in GameManager as the last area BGM.
    /// </summary>
    private void PlayCurrentBGM(Action onStartPlay = null)
    {
        int area_intro_id;
        float area_intro_length;
        int area_id = this.GetCurrentBGM(out area_intro_id, out area_intro_length);
        if (area_intro_id != -1)
        {
            EL_Singleton<SoundManager>.GetInstance().PlayBGMwithIntro((SoundManager.BGM)area_intro_id,
                                    (SoundManager.BGM)area_id, area_intro_length, 0f, 1f, onStartPlay, this.GetCurrentBgmVersion());
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)area_id, 0f, onStartPlay, this.GetCurrentBgmVersion());
        }

        var gm = EL_Singleton<GameManager>.GetInstance();
        SoundManager.BgmParam param = new SoundManager.BgmParam();
        param.bgmId = area_id;
        param.introBgmId = area_intro_id;
        param.introSecLength = area_intro_length;
        gm.SetLastPlayAreaBgmParam(param);
    }

    /// <summary>
    /// Builds the whole map for an area. It resets the background transform, swaps to the tall mesh
    /// for tall areas, stores the stage data, chooses the difficulty, creates icons, cat, tutorial
    /// fingers and effects, queues stage-open animations and picks the first state. The steps run
    /// in this order because ChangeState reads the queue and the created icons, and a return from
    /// the deck scene needs the state already chosen.
    /// </summary>
    public virtual void SetStageData(AreaData area_data, StageData[] stageData, string _catsTalk, Action onEnd)
    {
        catsTalk = _catsTalk;

        // Reset first so a previous tall layout does not carry over into a normal area.
        this.BG_map.transform.localPosition = Vector3.zero;
        this.BG_map.transform.localScale = GetDefaultBGmapScale();

        // 画面縦長サイズのエリアに対応
        bool isLongVerticalScale = false;
        // Tall layout applies to the Ayu_Tara area and to the EVE and SACRED_WORLD event area
        // types; SetupSwipeInfo uses the same test for vertical scrolling.
        if (area_data.id == Consts.getAreaID(Consts.AREA_INDEX.Ayu_Tara))
        {
            isLongVerticalScale = true;
        }
        else
        {
            switch ((Consts.EVENT_AREA_TYPE)area_data.eventAreaType)
            {
                case Consts.EVENT_AREA_TYPE.EVE:
                case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
                    isLongVerticalScale = true;
                    break;
            }
        }
        if (isLongVerticalScale)
        {
            var meshFilter = BG_map.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                meshFilter.mesh = LongVerticalMesh;
            }
            var t = BG_map.transform;
            t.localPosition = Vector3.up * BG_CENTER_POSITION;
            // 4:3 screens get the wider horizontal scale. 16:9 and every other screen type get the
            // same smaller values.
            switch (Utils.getAndroidScreenType())
            {
                case Utils.AndroidScreenType.AndroidScreenType_4_3:
                    t.localScale = new Vector3(BG_HORIZONTAL_SCALE_iPad, BG_VERTICAL_SCALE_iPad, 1);
                    break;
                case Utils.AndroidScreenType.AndroidScreenType_16_9:
                    t.localScale = new Vector3(BG_HORIZONTAL_SCALE_IPHONE5, BG_VERTICAL_SCALE_IPHONE5, 1);
                    break;
                default:
                    t.localScale = new Vector3(BG_HORIZONTAL_SCALE_IPHONE5, BG_VERTICAL_SCALE_IPHONE5, 1);
                    break;
            }
        }

        this.SetDefaultBackground();

        m_StageData = stageData;

        var tutorialID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        var tutorialSubID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
        // Below tutorial id 33 only the first three stages are built. Min then guards areas with
        // fewer stages: a 2-stage area gives stageNum 2.
        int arrayNum = ((int)tutorialID < 33) ? 3 : m_StageData.Length;//ステージ開放はメインチュートリアル終了時なので33
        stageNum = Mathf.Min(arrayNum, m_StageData.Length);

        // ノーマルハードの切り替え
        var availableModes = m_AreaData.GetAvailableModes();
        // The user's saved difficulty wins when this area offers it. Otherwise the current mode is
        // kept if offered, else Normal is used.
        if (availableModes.Contains(EL_Singleton<GameManager>.GetInstance().GetUserDifficultyMode()))
        {
            EL_Singleton<GameManager>.GetInstance().SetCurrentDifficultyMode(EL_Singleton<GameManager>.GetInstance().GetUserDifficultyMode());
        }
        if (!availableModes.Contains(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()))
        {
            EL_Singleton<GameManager>.GetInstance().SetCurrentDifficultyMode(DifficultyMode.Normal);
        }

        if (availableModes.Count > 1)
        {
            CreateSwitchModeButton(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode(), availableModes.ToArray());
        }
        else
        {
            // With a single mode there is nothing to switch, so an old button from a previous area
            // is removed.
            if (m_AreaModeButtonObj != null)
            {
                Destroy(m_AreaModeButtonObj);
            }
        }

        this.GenerateAreaIcons(BG.transform, Vector3.one);

        // Called after the icons exist, so the arrow objects are toggled for the chosen scroll
        // axis.
        this.SetupSwipeInfo(false);

        cat = InstantiateCat();

        //ステージ生成関連
        if (this.isTutorialTrriger(Consts.TUTORIAL_ID.HELPER_SELECT) || this.isTutorialTrriger(Consts.TUTORIAL_ID.BATTLE_1)) // ステージ選択が出来るようになる
        {
            SetTutorialFingerQuest();
        }
        else if (this.isTutorialTrriger(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE)) // イベントボスバトルが出来るようになる
        {
            this.SetTutorialFingerEventBossBattle();
        }

        // When the tournament tutorial has not started its sub-step and the third stage's state is
        // 3 or more, the sub id is raised to 1. This reads m_StageData[2], so the area must have
        // at least three stages when this holds.
        if ((tutorialID == Consts.TUTORIAL_ID.TOURNAMENT_OPEN) &&
            (tutorialSubID < 1) &&
            this.m_StageData[2].state >= 3)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 1, null, false);    // ギルド開放進行中にする
        }

        if (area_data.effEnable)
        {
            this.BootAreaEffect(area_data.id);
        }

        // EX2D_Anchorの位置調整の後に実行したいため、次のフレームを待つ
        StartCoroutine(Utils.WaitForOneFrame(() => {
            if (!this.IsNeedPlayAreaFirstViewAnimation()) {
                StageData maxStage = null;
                for (int i = StageDataArray.Length - 1; i >= 0; i--)
                {
                    if (StageDataArray[i].stageType == 1 || StageDataArray[i].stageType == 5)
                    {
                        maxStage = StageDataArray[i];
                        break;
                    }
                }
                // BG moves opposite to the stage position: a stage at (120, -400) gives (-120,
                // 400) before clamping.
                this.BG.transform.localPosition = this.ClampMapScrollPos(new Vector3(-maxStage.x, -maxStage.y, 0));
            }
    
            if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
            {
                this.BG.transform.localScale = new Vector3(1.07f, 1.07f, 1.07f);
            }
        }));
        
        // Any stage whose state for the current difficulty is 1 and that has an icon gets an open
        // animation queued, in ascending index order.
        m_openEventStageIndexQue.Clear();
        for (var i = 0; i < stageData.Length; i++)
        {
            if (stageData[i].GetState(EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode()) == 1 &&
                StageObj[i] != null)
            {
                this.EnqueOpenStageAnimation(i);
            }
        }

        m_isOpenEvent = m_openEventStageIndexQue.Count > 0;
        isQuestReturn = EL_Singleton<PlayersStatus>.GetInstance().currentStageId >= 0;

        // Runs before onEnd, so callers see the chosen m_State.
        this.ChangeState();

        if (onEnd != null)
        {
            onEnd.Invoke();
        }

        // Returning from the deck scene reopens what the player came from. The tournament tutorial
        // only clears the deck data, since that state opens its own window. An event return
        // re-requests the event list and suspends the map, and any other return reopens the stage
        // at the saved index.
        if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
        {
            // TUTORIAL_TOURNAMENT_OPENは必ずステージを開くので、ステージを開かない
            if (m_State == STATE.TUTORIAL_TOURNAMENT_OPEN)
            {
                EL_Singleton<GameManager>.GetInstance().ResetBackFromDeckData();
            }
            else if (EL_Singleton<GameManager>.GetInstance().getIsEvent())
            {
                EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);
                // イベント一覧要求
                NetworkRequestManager.GetInstance().requestListEvent(new NetworkRequestManager.ListEventDelegate(this.OnRequestListEventComplete));
                Suspend();
            }
            else
            {
                InvokeStage(EL_Singleton<GameManager>.GetInstance().getNowStageIndex());
            }
        }

        // 各エリアのエフェクトマテリアルをEnableにするロジックがここにないため、ここで処理
        SetEffectEnable(true);
        // 次のフレームで実行されるEX2D_Anchorの位置調整の後に、位置を再調整する
        StartCoroutine(Utils.WaitForOneFrame(() => { BundleSetBGLocalPosition(); }));
    }

    /// <summary>
    /// Queues an index and prepares that icon's open effect, so StageObj[stageIndex] must already
    /// exist. A missing AreaStage component only skips the preparation.
    /// </summary>
    void EnqueOpenStageAnimation(int stageIndex)
    {
        m_openEventStageIndexQue.Enqueue(stageIndex);
        var stage = StageObj[stageIndex].GetComponent<AreaStage>();
        if (stage != null)
        {
            stage.PrepareStageOpenEffect();
        }
    }

    /// <summary>
    /// Counts as multi-mode when any of easy, hard or extra is offered. This changes how
    /// ChangeState decides between stage-clear and area-clear events.
    /// </summary>
    public bool IsCurrentAreaHasMultiMode()
    {
        if (m_AreaData == null) return false;

        return (m_AreaData.hasEasyMode || m_AreaData.hasHardMode || m_AreaData.hasExtraMode);
    }

    /// <summary>
    /// Creates the navigator cat at y 1720, adjusted by the phone-type position helper, and gives
    /// it catsTalk, which PlayersStatus also keeps. It stays hidden while a dungeon is waiting to
    /// be reopened (reOpenEventDungeonIndex other than -1).
    /// </summary>
    protected virtual GameObject InstantiateCat()
    {
        var cat = (GameObject)Instantiate(Resources.Load("Prefabs/System/Neko/Neko"));
        cat.transform.localPosition = new Vector3(0, 860 * 2, -200);
        cat.transform.localPosition = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetNavigatorPos(cat.transform.localPosition);

        EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(catsTalk);
        cat.GetComponent<NekoManager>().setNekoMessage(catsTalk, -1, 0);

        bool isActive = false;
        if (EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex == -1)
        {
            isActive = true;
        }
        cat.SetActive(isActive);

        return cat;
    }

    /// <summary>
    /// Handler passed to the mode button. A mode the area does not offer is ignored. Otherwise the
    /// mode is saved as both the user's choice and the current mode, and every built stage icon is
    /// activated and redrawn for it.
    /// </summary>
    protected virtual void SwitchDifficultyMode(DifficultyMode newMode)
    {
        if (m_AreaData == null) return;

        List<DifficultyMode> availableModes = m_AreaData.GetAvailableModes();

        if (!availableModes.Contains(newMode)) return;

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        // 最終プレイのノーマル・ハードを保存
        gameManager.SetUserDifficultyMode(newMode);

        gameManager.SetCurrentDifficultyMode(newMode);

        for (var i = 0; i < this.stageNum; i++)
        {
            if (this.StageObj[i] == null)
            {
                continue;
            }

            this.StageObj[i].SetActive(true);
            this.StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i], newMode);
        }
    }

    /// <summary>
    /// Redraws the stage icons and the button display for a mode without saving it as the user's
    /// choice. Modes the area does not offer are ignored.
    /// </summary>
    public virtual void ReflectSwichModeToAreaIcons(DifficultyMode mode)
    {
        if (m_AreaData == null) return;

        List<DifficultyMode> availableModes = m_AreaData.GetAvailableModes();

        if (!availableModes.Contains(mode)) return;

        for (int i = 0; i < stageNum; i++)
        {
            if (StageObj[i] == null)
            {
                continue;
            }

            StageObj[i].SetActive(true);
            StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i], mode);
        }
        
        if (m_AreaModeButtonObj != null)
        {
            AreaModeButton areaModeButton = m_AreaModeButtonObj.GetComponent<AreaModeButton>();
            areaModeButton.SwitchModeDisplay(mode);
        }

    }

    /// <summary>
    /// Creates one icon per stage index below stageNum. Type 2 makes a special icon and type 4 a
    /// picture-book icon, but only after the tutorial and in an event area; otherwise they fall
    /// through to a normal stage icon. Type 6 goes to SetupItemShopIcon. A stage with an icon image
    /// gets a hidden alternate prefab until its texture arrives. Guild, memoir, mission and
    /// material UI follow.
    /// </summary>
    protected virtual void GenerateAreaIcons(Transform iconParent, Vector3 iconScale)
    {
        StageObj = new GameObject[m_StageData.Length];

        List<string> downloadStgIconList = new List<string>();
        Dictionary<int, GameObject> updateStageObjectDic = new Dictionary<int, GameObject>();
        // ==
        // 可変ステージ数だけ生成する
        for (int i = 0; i < this.stageNum; i++)
        {
            StageData stgData = m_StageData[i];

            // スペシャルステージの場合
            if (stgData.stageType == 2)
            {
                if (this.IsCompleteTutorial() && this.IsEventQuestArea())
                {
                    var tmpSpecialObj = this.InstantiateAreaSpecialIcon("Prefabs/Area/AreaSpecial", iconParent, iconScale, stgData);
                    var areaSpecial = tmpSpecialObj.GetComponent<AreaSpecial>();
                    // Kept hidden until its texture arrives. With no icon image the loop moves on
                    // before Open and before the list add, so the icon stays hidden and untracked.
                    tmpSpecialObj.SetActive(false);
                    if (string.IsNullOrEmpty(stgData.iconImg))
                    {
                        continue;
                    }
                    var path = new string[] { VoteUtils.GetSpecialStageIconPath(stgData.iconImg) };
                    NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate (int result, Texture2D[] texList)
                    {
                        if (result < 0)
                        {
                            return;
                        }

                        if (texList.Length > 0)
                        {
                            areaSpecial.m_Icon.renderer.material.mainTexture = texList[0];
                        }

                        tmpSpecialObj.gameObject.SetActive(true);
                        // A talk window may have opened while the texture downloaded, so the icon
                        // is hidden again to stay out of the talk.
                        if (EL_Singleton<TalkStoryManager>.GetInstance() != null)
                        {
                            tmpSpecialObj.gameObject.SetActive(false);
                        }
                    });
                    if (EL_Singleton<GameManager>.GetInstance() != null)
                    {
                        areaSpecial.SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
                        areaSpecial.m_stageData = stgData;
                    }
                    areaSpecial.Open(this.InvokeStageSpecial);
                    SpecialObjList.Add(tmpSpecialObj);
                    continue;
                }
            }
            else if (stgData.stageType == 4)//図鑑アイコン
            {
                if (this.IsCompleteTutorial() && this.IsEventQuestArea())
                {
                    // 図鑑アイコンオブジェクト生成
                    var tmpPictBookObj = this.InstantiateAreaSpecialIcon("Prefabs/Area/AreaPictBook", iconParent, iconScale, stgData);
                    var areaPictBook = tmpPictBookObj.GetComponent<AreaPictBook>();
                    tmpPictBookObj.SetActive(false);
                    if (string.IsNullOrEmpty(stgData.iconImg))
                    {
                        continue;
                    }
                    var path = new string[] { VoteUtils.GetSpecialStageIconPath(stgData.iconImg) };

                    NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate (int result, Texture2D[] texList)
                    {
                        if (result < 0)
                        {
                            return;
                        }
                        if (texList.Length > 0)
                        {
                            areaPictBook.m_Icon.renderer.material.mainTexture = texList[0];
                        }
                        tmpPictBookObj.gameObject.SetActive(true);
                        //会話中はアイコン表示せず
                        if (EL_Singleton<TalkStoryManager>.GetInstance() != null)
                        {
                            tmpPictBookObj.gameObject.SetActive(false);
                        }
                    });

                    if (EL_Singleton<GameManager>.GetInstance() != null)
                    {
                        areaPictBook.SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
                        areaPictBook.m_stageData = stgData;
                    }

                    areaPictBook.Open(this.InvokeStagePictBook);
                    if (PictBookObjList == null)
                    {
                        PictBookObjList = new List<GameObject>();
                    }
                    PictBookObjList.Add(tmpPictBookObj);
                    continue;
                }
            }
            else if (stgData.stageType == 6)//アイテムショップアイコン
            {
                // Item shops never fall through to a normal stage icon; without the tutorial or an
                // image nothing is created.
                this.SetupItemShopIcon(iconParent, iconScale, stgData);
                continue;
            }

            // 画像ファイル名がついていればアイテムステージ
            if (!string.IsNullOrEmpty(stgData.iconImg))
            {
                // Prefabを用意

                switch ((Consts.STAGE_ICON_SIZE)stgData.iconSize)
                {
                    case Consts.STAGE_ICON_SIZE._72x86:
                        StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStageAlt_72x86"));
                        break;
                    case Consts.STAGE_ICON_SIZE._128x128:
                        StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStageAlt_128x128"));
                        break;
                    case Consts.STAGE_ICON_SIZE._79x86:
                        StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStageAlt_79x86"));
                        break;
                    default:
                        StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStageAlt"));
                        break;
                }


                // Kept hidden until DownloadStageIconImages delivers its texture.
                StageObj[i].SetActive(false);

                // Paths and objects are both added in ascending index order, which
                // DownloadStageIconImages relies on to pair textures with icons.
                downloadStgIconList.Add(VoteUtils.GetSpecialStageIconPath(stgData.iconImg));
                if (!updateStageObjectDic.ContainsKey(i))
                {
                    updateStageObjectDic.Add(i, StageObj[i]);
                }
            }
            else
            {
                // Prefabを用意
                StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
            }

            // 親を指定する
            StageObj[i].transform.parent = iconParent;

            // 小さが場合があるので補正をかける
            StageObj[i].transform.localScale = iconScale;

            // 情報を設定する
            StageObj[i].GetComponent<AreaStage>().SetInfo(i, stgData, EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());
        }

        // 可変ステージ数ここまで
        // ==

        // 素材エリア
        if (EL_Singleton<GameManager>.GetInstance().GetShowMaterialHasNum() && m_AreaData.id == 10007)
        {
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaFixingUI"));
            Transform objTransform = obj.transform;

            objTransform.parent = this.transform;
            objTransform.localPosition = new Vector3(194f, 201f, -90);
            objTransform.localScale = Vector3.one;

            EX2D_Button eX2DButton = obj.GetComponent<EX2D_Button>();
            if (eX2DButton != null)
            {
                eX2DButton.CallBackClass = this.gameObject;
            }
        }

        if (downloadStgIconList.Count > 0)
        {
            DownloadStageIconImages(downloadStgIconList, updateStageObjectDic);
        }

        // ギルド生成
        if (this.IsCompleteTutorial())
        {
            GuildObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaGuild"));
            var GuildObjTransform = GuildObj.transform;
            GuildObjTransform.parent = iconParent;
            GuildObjTransform.localPosition = new Vector3(m_AreaData.guildX, m_AreaData.guildY, -20.0f);
            GuildObjTransform.localScale = iconScale;
            if (EL_Singleton<GameManager>.GetInstance() != null)
            {
                GuildObj.GetComponent<AreaGuild>().SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
            }
            GuildObj.GetComponent<AreaGuild>().Open(this.InvokeGuild);
        }

        // 思い出生成
        if (this.IsCompleteTutorial() && EL_Singleton<PlayersStatus>.GetInstance().IsTalkMemoreisOpen())
        {
            MemoirsObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaMemoirs"));
            var MemoirsObjTransform = MemoirsObj.transform;
            MemoirsObjTransform.parent = iconParent;
            MemoirsObjTransform.localPosition = new Vector3(m_AreaData.recollectionX, m_AreaData.recollectionY, -20.0f);
            MemoirsObjTransform.localScale = iconScale;
            MemoirsObj.GetComponent<AreaMemoirs>().Open(this.InvokeMemoirs);
        }

        // ミッション
        if (this.IsCompleteTutorial() && EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission() && m_AreaData.missionX != 0 && m_AreaData.missionY != 0)
        {
            MissionObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/MissionIcon"));
            Transform MissionObjTransform = MissionObj.transform;
            MissionObjTransform.parent = iconParent;
            MissionObjTransform.localPosition = new Vector3(m_AreaData.missionX, m_AreaData.missionY, -20.0f);
            MissionObjTransform.localScale = iconScale;
            MissionIcon missionIconCom = MissionObj.GetComponent<MissionIcon>();
            if (missionIconCom != null)
            {
                missionIconCom.UpdateAppealState();
                missionIconCom.SetAreaFlag(true);
                missionIconCom.SetOnPressed(OnPressedMissionIcon);
            }
        }
    }

    /// <summary>
    /// Creates an item-shop icon only after the tutorial and only when the stage has an icon image.
    /// The icon stays hidden until OnFinishLoadItemShopIcon applies the texture, and it is added to
    /// m_itemShopObjList for TalkUiActive, SetActive and ChangeState.
    /// </summary>
    private void SetupItemShopIcon(Transform iconParent, Vector3 iconScale, StageData stageData)
    {
        if (!this.IsCompleteTutorial())
        {
            return;
        }
        if (string.IsNullOrEmpty(stageData.iconImg))
        {
            return;
        }
        var itemShopIconObj = this.InstantiateAreaSpecialIcon("Prefabs/Area/AreaItemShop", iconParent, iconScale, stageData);
        itemShopIconObj.SetActive(false);
        string[] path = { VoteUtils.GetSpecialStageIconPath(stageData.iconImg) };
        NetworkRequestManager networkRequestManagerInstance = NetworkRequestManager.GetInstance();
        networkRequestManagerInstance.requestImagesByPath(path, delegate (int result, Texture2D[] texList)
        {
            this.OnFinishLoadItemShopIcon(result, texList, itemShopIconObj);
        });
        var itemShopIcon = itemShopIconObj.GetComponent<AreaItemShop>();
        if (EL_Singleton<GameManager>.GetInstance() != null)
        {
            itemShopIcon.SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
            itemShopIcon.m_stageData = stageData;
        }
        itemShopIcon.Open(this.InvokeStageItemShop);
        if (m_itemShopObjList == null)
        {
            m_itemShopObjList = new List<GameObject>();
        }
        m_itemShopObjList.Add(itemShopIconObj);
    }

    /// <summary>
    /// A failed request leaves the icon hidden. An empty texture list still shows it without an
    /// image, unless a talk window is open.
    /// </summary>
    private void OnFinishLoadItemShopIcon(int result, Texture2D[] texList, GameObject itemShopIconObj)
    {
        if (result < 0)
        {
            return;
        }
        if (texList.Length > 0)
        {
            itemShopIconObj.GetComponent<AreaItemShop>().m_Icon.renderer.material.mainTexture = texList[0];
        }
        itemShopIconObj.SetActive(true);
        //会話中はアイコン表示せず
        if (EL_Singleton<TalkStoryManager>.GetInstance() != null)
        {
            itemShopIconObj.SetActive(false);
        }
    }

    /// <summary>
    /// Tutorial id 33 or higher counts as complete; SetStageData uses the same threshold for
    /// stageNum.
    /// </summary>
    private bool IsCompleteTutorial()
    {
        var player = EL_Singleton<PlayersStatus>.GetInstance();
        var tutorialID = player.GetTutorialId();
        return (int)tutorialID >= 33;
    }

    /// <summary>
    /// Places an icon at the stage's map coordinates with z -20, under the given parent and scale.
    /// </summary>
    private GameObject InstantiateAreaSpecialIcon(string prefabPath, Transform iconParent, Vector3 iconScale, StageData stageData)
    {
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        var objTransform = obj.transform;
        objTransform.parent = iconParent;
        objTransform.localPosition = new Vector3(stageData.x, stageData.y, -20);
        objTransform.localScale = iconScale;
        return obj;
    }

    /// <summary>
    /// Orders the waiting icons by ascending stage index, the same order their paths were added, so
    /// texture j belongs to icon j. Example: stages 1 and 4 give icons [obj1, obj4] and paths [p1,
    /// p4]. A failed request leaves them hidden.
    /// </summary>
    private void DownloadStageIconImages(List<string> downloadStgIconList, Dictionary<int, GameObject> updateStageObjectDic)
    {
        GameObject[] updateIcons = new GameObject[downloadStgIconList.Count];
        int index = 0;
        for (int i = 0; i < this.stageNum; i++)
        {
            if (updateStageObjectDic.ContainsKey(i))
            {
                updateStageObjectDic.TryGetValue(i, out updateIcons[index++]);
            }
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(downloadStgIconList.ToArray(), delegate (int result, Texture2D[] texList)
        {
            if (result < 0)
            {
                return;
            }
            SetStageIconImages(updateIcons, texList);
        });
    }

    /// <summary>
    /// Assigns texture i to icon i and shows unlocked icons. Icons are hidden again while a talk
    /// window exists.
    /// </summary>
    private void SetStageIconImages(GameObject[] updateIcons, Texture2D[] texList)
    {
        int count = texList.Length;
        for (int index = 0; index < count; index++)
        {
            GameObject currentObj = updateIcons[index];
            if (currentObj == null)
            {
                continue;
            }
            var areaStage = currentObj.GetComponent<AreaStage>();
            if (areaStage == null)
            {
                continue;
            }

            areaStage.iconSprite.renderer.material.mainTexture = texList[index];
            if (!areaStage.isLocked)
            {
                currentObj.SetActive(true);
            }
            if (EL_Singleton<TalkStoryManager>.GetInstance() != null)
            {
                currentObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates the button once under the GUI controller root; later calls only run its setup again
    /// with the selected mode and SwitchDifficultyMode as the switch handler.
    /// </summary>
    private void CreateSwitchModeButton(DifficultyMode selectedMode, DifficultyMode[] availableModes)
    {
        if (m_AreaModeButtonObj == null)
        {
            m_AreaModeButtonObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaModeButton"));
            m_AreaModeButtonObj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
        }

        var areaModeButton = m_AreaModeButtonObj.GetComponent<AreaModeButton>();
        areaModeButton.SetupSwitchModeButton(selectedMode, availableModes, null, SwitchDifficultyMode, SwitchModeButton.Direction.DOWN);
    }

    /// <summary>
    /// Suspends the map and creates the mission manager after the menu fade. When it closes: in an
    /// event area where a reward was taken, the area scene reloads with cloned area data; a jump
    /// request opens the guild after fading in; otherwise the map resumes.
    /// </summary>
    protected void OnPressedMissionIcon()
    {
        if (EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission())
        {
            SetActive(false);
            // Cleared so the next picture-book tap downloads fresh data instead of reusing the
            // cache.
            m_isUsePictBookCache = false;
            TravelJournalData.MissionEntryScene missionEntryScene = TravelJournalData.MissionEntryScene.AREA;
            if (EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA)
            {
                missionEntryScene = TravelJournalData.MissionEntryScene.EVENT_QUEST_AREA;
            }

            EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(delegate
            {
                GameObject missionObj = Instantiate(Resources.Load("Prefabs/Mission/MissionManager")) as GameObject;
                missionObj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
                missionObj.transform.localPosition = new Vector3(0, 0, -450);
                EL_Singleton<MissionManager>.GetInstance().Show(delegate
                {
                    MissionManager missionManager = EL_Singleton<MissionManager>.GetInstance();
                    if (IsEventQuestArea() && missionManager != null && missionManager.HasPushedRewardButton())
                    {
                        EL_Singleton<GameManager>.GetInstance().SetNextAreaData(m_AreaData.Clone());
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_QUEST_AREA);
                    }
                    else
                    {
                        bool jumpToGuild = missionManager.GetIsJumpButtonPressed();
                        if (jumpToGuild)
                        {
                            missionManager.SetIsJumpButtonPressed(false);
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(InvokeGuild);
                        }
                        else
                        {
                            SetActive(true);
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
                        }
                    }
                }, missionEntryScene, EL_Singleton<PlayersStatus>.GetInstance().currentAreaId);
            });
        }
    }

    /// <summary>
    /// Chooses between x-only and y-only scrolling. Without area data, or for areas that are not
    /// map-controllable, BG swipes on x within [-240, 240]. EVE and SACRED_WORLD areas scroll on y
    /// with AdjustSwipe left to subclasses. forceDefault and the Ayu_Tara area scroll on y from 0
    /// down to the bottom limit, which is -1890 on 16:9 screens.
    /// </summary>
    public void SetupSwipeInfo(bool forceDefault = false)
    {
        var isMapContrallable = false;
        if (m_AreaData != null)
        {
            if (forceDefault)
            {
                isMapContrallable = true;
            }
            else if (m_AreaData.id == Consts.getAreaID(Consts.AREA_INDEX.Ayu_Tara))
            {
                isMapContrallable = true;
            }
            else
            {
                switch ((Consts.EVENT_AREA_TYPE)m_AreaData.eventAreaType)
                {
                    case Consts.EVENT_AREA_TYPE.EVE:
                    case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
                        isMapContrallable = true;
                        break;
                }
            }
        }
        if (!isMapContrallable)
        {
            this.isHorizontalArrowsMode = true;

            var swipeInfo = new EX2D_SwipeController.SwipeInfo();
            swipeInfo.target = this.BG;

            var xLimitVec = new Vector2(BG_LIMIT_RIGHT, 0);
            var negXLimitVec = new Vector2(BG_LIMIT_LEFT, 0);

            swipeInfo.pos_max = xLimitVec;
            swipeInfo.pos_min = negXLimitVec;
            swipeInfo.pos_max_limit = swipeInfo.pos_max;
            swipeInfo.pos_min_limit = swipeInfo.pos_min;
            swipeInfo.type = EX2D_SwipeController.SwipeInfo.TYPE.X;

            EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
            SetHorizontalArrow(true);   // 横矢印
            SetVerticalArrow(false);    // 縦矢印
        }
        else if (HasInitAdjustSwipeEventArea((Consts.EVENT_AREA_TYPE)m_AreaData.eventAreaType))
        {
            this.isHorizontalArrowsMode = false;
            this.m_BG_LIMIT_VALUE = BG_LIMIT_BOTTOM;   // 上からスワイプ出来るエリアでは、アイコン追加でBG_LIMIT_BOTTOM値が変化する為、実行判定フラグとして使用
            this.m_BG_LIMIT_VALUE = (Utils.getAndroidScreenType() != Utils.AndroidScreenType.AndroidScreenType_16_9) ? BG_LIMIT_BOTTOM : BG_LIMIT_BOTTOM_ON_iPhone5;

            SetHorizontalArrow(false);   // 横矢印
            SetVerticalArrow(true);      // 縦矢印
            AdjustSwipe();
        }
        else
        {
            this.isHorizontalArrowsMode = false;
            this.m_BG_LIMIT_VALUE = BG_LIMIT_BOTTOM;   // 上からスワイプ出来るエリアでは、アイコン追加でBG_LIMIT_BOTTOM値が変化する為、実行判定フラグとして使用
            this.m_BG_LIMIT_VALUE = (Utils.getAndroidScreenType() != Utils.AndroidScreenType.AndroidScreenType_16_9) ? BG_LIMIT_BOTTOM : BG_LIMIT_BOTTOM_ON_iPhone5;

            var swipeInfo = new EX2D_SwipeController.SwipeInfo();

            var yLimitVec = new Vector2(0, 0);
            var negYLimitVec = new Vector2(0, this.m_BG_LIMIT_VALUE);

            swipeInfo.target = this.BG;
            swipeInfo.pos_max = yLimitVec;
            swipeInfo.pos_max_limit = yLimitVec;
            swipeInfo.pos_min = negYLimitVec;
            swipeInfo.pos_min_limit = negYLimitVec;

            swipeInfo.type = EX2D_SwipeController.SwipeInfo.TYPE.Y;
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
            SetHorizontalArrow(false);   // 横矢印
            SetVerticalArrow(true);      // 縦矢印
        }
    }

    /// <summary>
    /// True only for the EVE and SACRED_WORLD event area types, whose swipe range subclasses set in
    /// AdjustSwipe.
    /// </summary>
    private bool HasInitAdjustSwipeEventArea(Consts.EVENT_AREA_TYPE eventArea)
    {
        bool isAllow = false;

        switch (eventArea)
        {
            case Consts.EVENT_AREA_TYPE.EVE:
            case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
                isAllow = true;
                break;
        }

        return isAllow;
    }

    protected void DeactivateAllArrows()
    {
        SetHorizontalArrow(false);
        SetVerticalArrow(false);
    }

    /// <summary>
    /// Unlike TalkUiActive, these arrow setters do not check for null, so all four arrow objects
    /// must be assigned.
    /// </summary>
    protected void SetHorizontalArrow(bool flag)
    {
        ArrowLeft.SetActive(flag);
        ArrowRight.SetActive(flag);
    }

    protected void SetVerticalArrow(bool flag)
    {
        ArrowTop.SetActive(flag);
        ArrowBottom.SetActive(flag);
    }

    /// <summary>
    /// エリアID毎のエフェクト表示
    /// </summary>
    /// <param name="areaId"></param>
    private void BootAreaEffect(int areaId)
    {
        switch (areaId)
        {
            case 1: // タイトルエリア用Eff
                var objChimney = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSmoke"));
                objChimney.transform.parent = this.BG.transform;
                objChimney.transform.localPosition = new Vector3(-176f, 0, -10);
                break;
            case 3:
                var posSmoke = new Vector2[]
                {
                    new Vector2(215.5f, -56.8f),
                    new Vector2(332f, -180f),
                    new Vector2(157f, 192f),
                    new Vector2(-172f, 183f),
                    new Vector2(-154f, 24.5f),
                };
                foreach (var pos in posSmoke)
                {
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        var objSmoke = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSmoke"));
                        objSmoke.transform.parent = this.BG.transform;
                        objSmoke.transform.localPosition = new Vector3(pos.x, pos.y, -10);
                    }
                }
                break;
            case 4:
                var posWaterFall = new Vector2[] {
                    new Vector2(-351.7f, -12.12f),
                    new Vector2(323.28f, -158.30f),
                    new Vector2(441.2f, 27.8f),
                };
                int arrayCount = 0;
                foreach (var pos in posWaterFall)
                {
                    var objWaterFall = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaWaterFall" + arrayCount));
                    objWaterFall.transform.parent = this.BG.transform;
                    objWaterFall.transform.localPosition = new Vector3(pos.x, pos.y, -10);
                    arrayCount++;
                }

                var posSprash = new Vector2[] {
                    new Vector2(-350.8f, -104.4f),
                    new Vector2(316.5f, -272.1f),
                    new Vector2(415f, -251.8f),
                };
                foreach (var pos in posSprash)
                {
                    var objSprash = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSprash"));
                    objSprash.transform.parent = this.BG.transform;
                    objSprash.transform.localPosition = new Vector3(pos.x, pos.y, -10);
                }
                break;
            case 5:
                var posSprash2 = new Vector3(184.5f, -218.2f, -8.8f);
                var objSshash_S = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSprash_S"));
                objSshash_S.transform.parent = this.BG.transform;
                objSshash_S.transform.localPosition = posSprash2;

                var posClock = new Vector3(66.8f, -35.75f, -11);
                var scaleClock = new Vector3(0.76f, 0.785f, 1);
                var objClock = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/clockTower"));
                objClock.transform.parent = this.BG.transform;
                objClock.transform.localPosition = posClock;
                objClock.transform.localScale = scaleClock;

                var posLift0 = new Vector3[] { new Vector3(-272.3f, 189.5f, -8), new Vector3(150f, 203.2f, -8) };
                var pos_li = new Vector3[] { new Vector3(-115.8f, -132.9f, -8f), new Vector3(70.4f, -94.6f, -8f) };

                // Lift i runs from posLift0[i] to pos_li[i]; the second lift gets a different
                // sprite and a loop period of 15 * 2 = 30 seconds.
                for (int i = 0; i < 2; i++)
                {
                    var lift = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Elevator_5"));
                    var aniLift = lift.GetComponent<Lift>();
                    lift.transform.parent = this.BG.transform;
                    lift.transform.localPosition = posLift0[i];
                    if (i == 1)
                    {
                        var changeSprite = lift.GetComponent<exSprite>();
                        changeSprite.SetSprite(changeSprite.atlas, changeSprite.atlas.GetIndexByName("area_object_3"), false);
                    }
                    aniLift.SetRail(posLift0[i], pos_li[i]);
                    aniLift.SetLoop(true, 15f * (i + 1));
                    aniLift.Play(false);
                }

                //時計台
                var posC = new Vector3(67.41f, 96.30f, -23.75f);
                var rotC = new Vector3(350.30f, 294.34f, 6.95f);
                var effC = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Clock"));
                effC.transform.parent = this.BG.transform;
                effC.transform.localPosition = posC;
                effC.transform.localRotation = Quaternion.Euler(rotC);

                //地下室煙
                var posEffS = new Vector3[] { new Vector3(-263f, -244f, -10), new Vector3(-170, -273, -10) };
                var ltEffSw = new Vector3(0f, 0f, -10);
                foreach (var posZ in posEffS)
                {
                    var effS = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Smoke"));
                    effS.transform.parent = this.BG.transform;
                    effS.transform.localPosition = posZ;
                }
                var effSw = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/SmokeWind"));
                effSw.transform.parent = this.BG.transform;
                effSw.transform.localPosition = ltEffSw;
                break;
            case 7:
                var posWindMillSet = new Vector3[]
                {
                    new Vector3(-486f, 179f, 150f),
                    new Vector3(-358f, 187f, 150f),
                    new Vector3(-112f, 206f, 250f),
                    new Vector3(-25f, 197f, 250f),
                    new Vector3(63f, 100f, 120f),
                    new Vector3(319f, 250f, 150f),
                    new Vector3(441f, 191f, 150f),
                };
                var rot = new Vector3[]
                {
                    new Vector3(0f,313f,0f),
                    new Vector3(0f,313f,10f),
                    new Vector3(0f,330f,23f),
                    new Vector3(0f,351f,8f),
                    new Vector3(347.3513f,41.82198f,30f),  //メインウィンドミル
                    new Vector3(0,65,33),
                    new Vector3(0,40,40),
                };
                var scale = new Vector3[]
                {
                    new Vector3(0.25f,0.25f,0.25f),
                    new Vector3(0.20f,0.20f,0.20f),
                    new Vector3(0.08f,0.08f,0.08f),
                    new Vector3(0.07f,0.07f,0.07f),
                    new Vector3(0.80f,0.80f,0.80f),  //メインウィンドミル
                    new Vector3(0.10f,0.10f,0.10f),
                    new Vector3(0.24f,0.24f,0.24f)
                };
                int count = posWindMillSet.Length;
                var windMill = Resources.Load("Prefabs/Area/Area7_windmill");

                for (int i = 0; i < count; i++)
                {
                    var effWM = (GameObject)Instantiate(windMill);
                    effWM.transform.parent = this.BG.transform;
                    effWM.transform.localPosition = posWindMillSet[i];
                    effWM.transform.localRotation = Quaternion.Euler(rot[i]);
                    effWM.transform.localScale = scale[i];
                    if (i == 4)//メインウィンドミル
                    {
                        effWM.name = "MainWindMill";

                        var tutorialID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
                        // For tutorial ids 142 through 148 the main windmill's wing animation is
                        // stopped.
                        if (142 <= (int)tutorialID && (int)tutorialID < 149)
                        {
                            effWM.transform.FindChild("Area7_windmill_wing").GetComponent<Animation>().Stop();
                        }
                    }
                }
                break;
            case 8: // 大魔女の住処用Eff
                var tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
                var stages = EL_Singleton<GameManager>.GetInstance().GetStageDataList();
                GameObject areaStageEffect;
                // 6 to 14 stages use Effect02; 15 or more with the last stage's state below 3 use
                // Effect03; everything else, including a null list, uses Effect01. Example: 20
                // stages with the last at state 3 gives Effect01.
                if(stages != null && 6 <= stages.Length && stages.Length < 15 )
                {
                    areaStageEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area8_Gimmick/Effect02"));
                }
                else if (stages != null && 15 <= stages.Length && stages[stages.Length-1].state < 3)
                {
                    areaStageEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area8_Gimmick/Effect03"));
                }
                else
                {
                    areaStageEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area8_Gimmick/Effect01"));
                }
                var areaTransform = areaStageEffect.transform;
                areaTransform.parent = this.BG_map.transform;
                areaTransform.localPosition = Vector3.zero;
                areaTransform.localScale = Vector3.one;
                break;
        }
    }

    /// <summary>
    /// Runs after the progress update is saved. It builds plain stage icons for the indices the
    /// tutorial cap skipped (stageNum to the end) and queues their open animations. It then adds
    /// guild, memoir and mission icons, re-applies swipe settings for the new talk UI and picks the
    /// next state. stageNum itself stays unchanged.
    /// </summary>
    private void WizCatTalkComp()
    {
        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.EX_1_07_OPEN, 0, () =>
        {
            for (var i = this.stageNum; i < this.StageObj.Length; i++)
            {
                this.StageObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
                this.StageObj[i].transform.parent = this.BG.transform;
                this.StageObj[i].GetComponent<AreaStage>().SetInfo(i, m_StageData[i], EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());
                this.EnqueOpenStageAnimation(i);
            }

            //ギルド生成
            this.GuildObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaGuild"));
            this.GuildObj.transform.parent = this.BG.transform;
            this.GuildObj.transform.localPosition = new Vector3(m_AreaData.guildX, m_AreaData.guildY, -20.0f);
            // Guild and mission start with zero x and y scale and grow to full size over 0.25
            // seconds.
            this.GuildObj.transform.localScale = Vector3.forward;//最初は0のみ
            iTween.ScaleTo(this.GuildObj, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f));
            if (EL_Singleton<GameManager>.GetInstance() != null)
            {
                GuildObj.GetComponent<AreaGuild>().SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
            }
            GuildObj.GetComponent<AreaGuild>().Open(this.InvokeGuild);

            //思い出生成
            if (EL_Singleton<PlayersStatus>.GetInstance().IsTalkMemoreisOpen())
            {
                this.MemoirsObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaMemoirs"));
                this.MemoirsObj.transform.parent = this.BG.transform;
                this.MemoirsObj.transform.localPosition = new Vector3(m_AreaData.recollectionX, m_AreaData.recollectionY, -20.0f);
                this.MemoirsObj.transform.localScale = Vector3.one;
                iTween.ScaleTo(this.MemoirsObj, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f));
                MemoirsObj.GetComponent<AreaMemoirs>().Open(this.InvokeMemoirs);
            }

            //ミッション解放なら
            if (EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission() && m_AreaData.missionX != 0 && m_AreaData.missionY != 0)
            {
                this.MissionObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/MissionIcon"));
                var MissionObjTransform = this.MissionObj.transform;
                MissionObjTransform.parent = this.BG.transform;
                MissionObjTransform.localPosition = new Vector3(m_AreaData.missionX, m_AreaData.missionY, -20.0f);
                MissionObjTransform.localScale = Vector3.forward;//最初は0のみ
                iTween.ScaleTo(this.MissionObj, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.25f));
                var missionIconCom = this.MissionObj.GetComponent<MissionIcon>();
                if (missionIconCom != null)
                {
                    missionIconCom.UpdateAppealState();
                    missionIconCom.SetAreaFlag(true);
                    missionIconCom.SetOnPressed(OnPressedMissionIcon);
                }
            }

            if (EL_Singleton<GameManager>.GetInstance().IsTalkStoryNewUI(1))
            {
                this.SetupSwipeInfo(false);
            }

            this.ChangeState();
        }, true);
    }

    /// <summary>
    /// Picks the next state from shared flags. The first-view animation, a pending stage-clear talk
    /// and a submission clear return early. After that, later checks overwrite earlier ones: area
    /// clear, tutorial triggers, new special stage, new item shop, area talk, stage clear. A
    /// stage-open animation is chosen only if nothing else did, and immediate reopen only from
    /// INIT.
    /// </summary>
    protected void ChangeState()
    {
        this.m_State = STATE.INIT;

        // Read again on every call, so a clear index reset during an event is seen the next time
        // round.
        clear_stage_index = EL_Singleton<GameManager>.GetInstance().GetStageClearIndex();
        m_ClearStageMode = EL_Singleton<GameManager>.GetInstance().GetStageClearMode();

        if (this.IsNeedPlayAreaFirstViewAnimation())
        {
            this.SetStatePlayAreaFirstViewAnimation();
            return;
        }
        else if (EL_Singleton<GameManager>.GetInstance().HasStageClearTalk())
        {
            //プロローグ処理
            this.m_State = STATE.PROLOGUE;
            // After the talk, the flag is cleared, the state is re-chosen, and Init runs again to
            // restore the BGM and mode button before the UI comes back.
            string talkText = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText();
            string talkImg = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkImg();
            string talkBgm = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkSound();
            string talkSe = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkSE();
            int talkUiType = EL_Singleton<GameManager>.GetInstance().GetStageClearTalkUiType();
            bool isSkip = EL_Singleton<GameManager>.GetInstance().GetStageClearIsSkip();
            this.TalkUiActive(false);
            this.ShowPrologue(talkText, talkImg, true, () =>
            {
                EL_Singleton<GameManager>.GetInstance().ClearStageClearTalk();
                this.ChangeState();
                this.Init(EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData(), null);
                EL_Singleton<GameManager>.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);
                this.TalkUiActive(true);
            }, isSkip, talkBgm, talkSe, talkUiType, EL_Singleton<GameManager>.GetInstance().IsNeedTalkBackImg());
            return;
        }
        // 褒章・サブミッションの報酬コンプリート条件をクリアしているか
        else if (EL_Singleton<GameManager>.GetInstance().GetSubmissionClearIndex() >= 0)
        {
            this.m_State = STATE.SUBMISSION_CLEAR_STAGE_BEGIN;
            // The stage id is cleared so that coming back after the completion effect does not
            // reopen the stage selected before it.
            EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);//コンプ演出見て復帰しても直前選択ステージが表示されないように前後関係に制限されていたものを削除。reOpenStage→ステージコンプ演出→ステージ詳細画面表示の順序になったということ
            return;
        }
        else if (EL_Singleton<GameManager>.GetInstance().isCompleteSubmissionArea())
        {
            this.m_State = STATE.SUBMISSION_CLEAR_AREA_BEGIN;
            EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);
            return;
        }
        else if (this.IsCurrentAreaHasMultiMode())
        {
            if (EL_Singleton<GameManager>.GetInstance().IsAreaClear())
            {
                this.m_State = STATE.AREA_CLEAR_EVENT_PRELOAD;
            }
        }
        else if (this.clear_stage_index >= 0 && this.m_StageData[this.clear_stage_index].boss)
        {
            this.m_State = STATE.AREA_CLEAR_EVENT_PRELOAD;
        }

        var tutorialTopMenu = Consts.TUTORIAL_ID.MAX;

        // Scans tutorial ids from NONE up to 171 and keeps the first one whose trigger holds; only
        // the seven ids in the switch below change the state.
        for (var id = Consts.TUTORIAL_ID.NONE; (int)id < 172; id++)
        {
            if (this.isTutorialTrriger(id))
            {
                tutorialTopMenu = id;
                break;
            }
        }


        switch (tutorialTopMenu)
        {
            case Consts.TUTORIAL_ID.FRIEND_OPEN:
                this.m_State = STATE.TUTORIAL_FRIEND_OPEN;
                break;

            case Consts.TUTORIAL_ID.CARD_EVOL_OPEN:
                this.m_State = STATE.TUTORIAL_CARD_EVOL_OPEN;
                break;

            case Consts.TUTORIAL_ID.TOURNAMENT_OPEN:
                this.m_State = STATE.TUTORIAL_TOURNAMENT_OPEN;
                break;

            case Consts.TUTORIAL_ID.EVENT_BOSS:
                this.m_State = STATE.TUTORIAL_EVENT_BOSS;
                break;

            case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
                this.m_State = STATE.TUTORIAL_EVENT_WIZ_CAT;
                break;

            case Consts.TUTORIAL_ID.AREA:
                this.m_State = STATE.TUTORIAL_AREA;
                break;

            case Consts.TUTORIAL_ID.CARD_OPEN:
                this.m_State = STATE.TUTORIAL_CARD_OPEN;
                break;
        }

        if (SpecialObjList != null)
        {
            // The last matching special wins, and both the chosen object and the state are
            // overwritten by later matches.
            foreach (var obj in SpecialObjList)
            {
                var areaSpecial = obj.GetComponent<AreaSpecial>();
                if (VoteUtils.IsStateNew(areaSpecial.m_stageData.state) && VoteUtils.IsVoteStation(areaSpecial.m_stageData.assetName))
                {
                    this.SpecialObj = obj;
                    this.m_State = STATE.SPECIAL_STAGE_OPEN_BEGIN;
                }
            }
        }

        if (m_itemShopObjList != null)
        {
            for (int count = 0; count < m_itemShopObjList.Count; count++)
            {
                GameObject obj = m_itemShopObjList[count];
                var itemShop = obj.GetComponent<AreaItemShop>();
                if (VoteUtils.IsStateNew(itemShop.m_stageData.state))
                {
                    this.m_itemShopObj = obj;
                    this.m_State = STATE.ITEM_SHOP_OPEN_EVENT_BEGIN;
                }
            }
        }
        // An area talk flag outranks the tutorial and special choices above. After the first-view
        // animation, this is the path that plays the area talk.
        if (m_AreaData.playTalkScriptFlg)
        {
            this.m_State = STATE.TUTORIAL_EX;
        }

        // ステージクリア演出
        if (this.IsCurrentAreaHasMultiMode())
        {
            if (clear_stage_index >= 0 &&
                m_StageData[clear_stage_index].GetCrystal(m_ClearStageMode) > 0 &&
                !EL_Singleton<GameManager>.GetInstance().IsAreaClear())
            {
                this.m_State = STATE.STAGE_CLEAR_EVENT_BEGIN;
            }
        }
        else if (clear_stage_index >= 0 &&
            m_StageData[clear_stage_index].GetCrystal(m_ClearStageMode) > 0 &&
            !m_StageData[clear_stage_index].boss)
        {
            this.m_State = STATE.STAGE_CLEAR_EVENT_BEGIN;
        }

        //イベントステージ開放
        if ((this.m_State == STATE.INIT) &&
            m_openEventStageIndexQue.Count > 0)
        {
            this.m_State = STATE.STAGE_OPEN_EVENT_BEGIN;
        }

        int reOpenStageID = EL_Singleton<PlayersStatus>.GetInstance().currentStageId;
        // Example: PlayersStatus holds 998 in INIT. The first check stores 998 and the
        // special-level check below skips the second assignment, so 998 remains for the dungeon
        // path.
        if (reOpenStageID > 0 && (int)this.m_State == (int)STATE.INIT)
        {
            immediateOpenStageId = reOpenStageID;
        }

        Predicate<int> IsSpecialLevel = i => (i == 998 || i == 999 || i == Consts.STAGE_ID_EVENT_DEFENCE);
        // Cleared here so the next ChangeState does not reopen the same stage.
        EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);

        if ((int)this.m_State == (int)STATE.INIT && !IsSpecialLevel(reOpenStageID))
        {
            immediateOpenStageId = reOpenStageID;
        }

        // エリアに戻ってきてダンジョンに潜る場合があるので分岐
        int reOpenDungeonID = EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId;
        EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = -1;
        if ((int)this.m_State == (int)STATE.INIT)
        {
            immediateOpenEventDungeonId = reOpenDungeonID;
        }

        // クエスト後戻ってきた時に光る処理悪影響が出たのでその回避。
        RenderSettings.ambientLight = Color.white;

        ResetReOpenStage();

        // After a talk quest, the area reopens either the dungeon (when no stage id is set and a
        // dungeon index is stored) or the stored stage.
        if ((int)this.m_State == (int)STATE.INIT && EL_Singleton<PlayersStatus>.GetInstance().isLastOpenTalkQuest)
        {
            immediateOpenStageId = reOpenStageID;
            EL_Singleton<PlayersStatus>.GetInstance().isLastOpenTalkQuest = false;
            if (immediateOpenStageId <= 0 && EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex >= 0)
            {
                this.m_State = STATE.IMMEDIATE_OPEN_EVENT_DUNGEON;
                immediateOpenStageId = 998;
            }
            else
            {
                this.m_State = STATE.IMMEDIATE_OPEN_STAGE;
            }
        }

        
        // GUI input stays off from here until the TUTORIAL_EX case re-enables it right before the
        // talk opens.
        if (m_State == STATE.TUTORIAL_EX)
        {
            EL_Singleton<EX2D_GUIController>.I.enable = false;
        }
    }

    
    /// <summary>
    /// If the last quest was retired, all reopen markers are cleared so the map stays on the area.
    /// The retired flag is always reset afterwards.
    /// </summary>
    private void ResetReOpenStage()
    {
        if (EL_Singleton<PlayersStatus>.GetInstance().isLastQuestRetired)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetStageId(-1);
            immediateOpenStageId = -1;
            EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex = -1;
        }

        EL_Singleton<PlayersStatus>.GetInstance().isLastQuestRetired = false;
    }

    /// <summary>
    /// Set once the first-view animation has run, so the animation plays at most once per manager
    /// instance.
    /// </summary>
    bool m_HasAlreadyPlayedEnteringAnimation = false;

    /// <summary>
    /// True only while the animation has not played and the area still has its talk flag. After it
    /// plays, ChangeState reaches the TUTORIAL_EX branch instead, so the animation comes first and
    /// the area talk second.
    /// </summary>
    private bool IsNeedPlayAreaFirstViewAnimation()
    {
        if (m_AreaData == null) return false;
        return !m_HasAlreadyPlayedEnteringAnimation && m_AreaData.playTalkScriptFlg;
    }
    
    /// <summary>
    /// エリア初回演出再生ステートを指定。
    /// </summary>
    private void SetStatePlayAreaFirstViewAnimation()
    {
        m_State = STATE.AREA_START_ANIMATION;
        TalkUiActive(false);
        DeactivateAllArrows();


        if (IsEnableFirstViewAnimation())
        {
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
            var anim = StartPlayFirstViewAnimation();
            StartCoroutine(WaitAnimationAndResetState(anim));
        }
        else
        {
            TalkUiActive(true);
            OnEndAreaFirstViewAnimtion();
        }
    }

    /// <summary>
    /// 演出再生有効かどうか
    /// アニメーションなければ判定されない。
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsEnableFirstViewAnimation()
    {
        string fileName = GetAnimationFileName();

        Animation anim = BG.GetComponent<Animation>();
        if (anim != null && !string.IsNullOrEmpty(fileName))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// エリア入場時の演出を開始する
    /// </summary>
    /// <returns>再生するアニメ</returns>
    protected virtual Animation StartPlayFirstViewAnimation()
    {
        string fileName = GetAnimationFileName();
        Animation anim = BG.GetComponent<Animation>();

        if (anim != null && !string.IsNullOrEmpty(fileName))
        {
            // Vector3.back * -100 places the title at (0, 0, 100) before it is parented to BG.
            var areaTitleGO = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaTitle"),
                                                        UnityEngine.Vector3.back * -100,
                                                        UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
            var areaTitle = areaTitleGO.transform;
            areaTitle.parent = this.BG.transform;
            areaTitle.localScale = UnityEngine.Vector3.one;
            var areaTitleComp = areaTitleGO.GetComponent<AreaTitleAnimation>();
            if (areaTitleComp != null)
            {
                areaTitleComp.SetAreaSprite(m_AreaData.id);
            }

            foreach (AnimationState state in anim)
            {
                //アニメーション名が部分一致する物を再生
                if (!state.name.Contains(fileName))
                {
                    continue;
                }
                anim.Stop();
                anim.Play(state.name);
                if (areaTitleComp != null)
                {
                    areaTitleComp.PlayAnimation();
                }
            }
            return anim;
        }
        return null;
    }
    
    /// <summary>
    /// Polls once per frame until the animation stops; a null animation skips the wait. It then
    /// fades the master layer out, and OnEndAreaFirstViewAnimtion fades it back in.
    /// </summary>
    protected IEnumerator WaitAnimationAndResetState(Animation anim)
    {
        if (anim != null)
        {
            while (anim.isPlaying)
            {
                yield return null;
            }
        }
        EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() =>
        {
            OnEndAreaFirstViewAnimtion();
        });
    }

    /// <summary>
    /// Re-enables swipe, fades in, marks the animation as played, and re-runs ChangeState, which
    /// now moves on to the area talk.
    /// </summary>
    protected virtual void OnEndAreaFirstViewAnimtion()
    {
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
        m_HasAlreadyPlayedEnteringAnimation = true;

        ChangeState();
    }

    /// <summary>
    /// チュートリアル中のエリア名のアニメーション再生指定。
    /// </summary>
    /// <returns></returns>
    string GetAnimationFileName()
    {
        PlayersStatus playerData = EL_Singleton<PlayersStatus>.GetInstance();

        if (playerData == null)
        {
            return string.Empty;
        }
        var tutorialID = playerData.GetTutorialId();

        string fileName = string.Empty;
        if (m_AreaData.id == Consts.getAreaID(Consts.AREA_INDEX.Ayu_Tara) && tutorialID == Consts.TUTORIAL_ID.STORY_8_STG00_OPEN)
        {
            fileName = "AyuTara";
        }
        else
        {
            fileName = string.Empty;
        }

        return fileName;
    }

    /// <summary>
    /// クエスト終了時の処理を初期化
    /// </summary>
    void initImmediateOpenStage()
    {
        if (immediateOpenStageId > 0 &&
            immediateOpenStageId != 998 &&
            immediateOpenStageId != 999 &&
            immediateOpenStageId != Consts.STAGE_ID_EVENT_DEFENCE)
        {
            m_State = STATE.IMMEDIATE_OPEN_STAGE;
        }
        else if (EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex >= 0 && immediateOpenStageId == 998)
        {
            m_State = STATE.IMMEDIATE_OPEN_EVENT_DUNGEON;
        }
        else
        {
            m_State = immediateOpenEventDungeonId >= 0 ? STATE.IMMEDIATE_OPEN_EVENT_DUNGEON : STATE.MAIN;
        }

        // クエスト前はUi全てInActiveなため行う。
        if (!this.forceDeactivateChildren)
        {
            this.BackButton.SetActive(true);

            if (this.cat != null)
            {
                this.cat.SetActive(true);
            }
        }
    }

    /// <summary>
    /// カード所持上限の確認ダイアログを閉じた後の処理
    /// </summary>
    /// <param name="result"></param>
    private void OnCardLimitConfirmComplete(int result)
    {
        if (result == 0)
        {
            this.initImmediateOpenStage();
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        int uiType = 1;

        switch (m_State)
        {
            case STATE.INIT: // マップ初期化
                this.ResetReOpenStage();
                // After a quest, an over-limit card count shows its dialog first, and the reopen
                // only happens if that dialog returns 0.
                if (isQuestReturn && EL_Singleton<PlayersStatus>.GetInstance().IsOverCardLimit)
                {
                    m_State = STATE.MAIN;
                    Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);
                    EL_Singleton<DialogManager>.GetInstance().GetDialog().AddZPos(100f);
                    break;
                }
                this.initImmediateOpenStage();
                break;
            // 
            case STATE.IMMEDIATE_OPEN_STAGE:   // ステージ即オープン
                if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    break;
                }
                // Only stages below stageNum are searched. An id not found there resets the marker
                // and drops to MAIN.
                for (int i = 0; m_StageData != null && i < stageNum; i++)
                {
                    if (m_StageData[i].id != immediateOpenStageId)
                    {
                        continue;
                    }
                    this.InvokeStage(i);
                    immediateOpenStageId = -1;
                    // The loop ends after the first match, because stage ids are looked up one at
                    // a time.
                    m_State = STATE.WAIT_OPNE_QUESTLIST; //クエストリスト表示まで問題時にモーダル表示させるための待ち状態
                    break;
                }
                if (m_State == STATE.IMMEDIATE_OPEN_STAGE)
                {
                    immediateOpenStageId = -1;
                    m_State = STATE.MAIN;
                }
                break;
            case STATE.IMMEDIATE_OPEN_EVENT_DUNGEON:
                if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    break;
                }
                this.InvokeGuild();
                m_State = STATE.WAIT_OPNE_QUESTLIST;//クエストリスト表示まで問題時にモーダル表示させるための待ち状態
                break;
            case STATE.AREA_CLEAR_EVENT_PRELOAD:
                {
                    // イベント終了演出
                    // イベント終了演出のスケジュール画像リクエスト前に停止
                    // (イベント終了演出は最初非表示開始設計)
                    SetAreaModeButtonActive(false);
                    // Hidden at creation and loaded before display. The mode button is hidden
                    // first because the event is built to start hidden.
                    Destroy(clear_event_obj);
                    clear_event_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaClearEvent"));
                    clear_event_obj.transform.parent = this.gameObject.transform;
                    clear_event_obj.transform.localPosition = new Vector3(0, 0, -450);

                    var areaClearEvent = clear_event_obj.GetComponent<AreaClearEvent>();
                    areaClearEvent.isAutoOpen = false;
                    clear_event_obj.SetActive(false);
                    StartCoroutine(areaClearEvent.PreLoad(this.m_AreaData));
                    m_State = STATE.AREA_CLEAR_EVENT_PRELOAD_EXEC;
                }
                break;
            case STATE.AREA_CLEAR_EVENT_PRELOAD_EXEC:
                if (clear_event_obj.GetComponent<AreaClearEvent>().IsPreLoading)
                {
                    break;
                }
                m_State = STATE.AREA_CLEAR_EVENT_BEGIN;
                break;
            case STATE.AREA_CLEAR_EVENT_BEGIN:    // エリアクリアイベント開始
                {
                    // フェードアウト待ち
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    // エリアクリアイベント開始
                    m_State = STATE.AREA_CLEAR_EVENT_EXEC;

                    // 表示
                    clear_event_obj.SetActive(true);

                    // Multi-mode areas take the clear mode from GameManager; single-mode areas use
                    // the mode of the stage just cleared.
                    DifficultyMode areaClearMode = this.m_ClearStageMode;
                    if (IsCurrentAreaHasMultiMode())
                    {
                        areaClearMode = EL_Singleton<GameManager>.GetInstance().GetAreaClearMode();
                    }

                    // 開始
                    EL_Singleton<GameManager>.GetInstance().SetStageClearIndex(-1);
                    clear_event_obj.GetComponent<AreaClearEvent>().Open(this.m_AreaData, areaClearMode, () =>
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                    });
                    break;
                }
            // ステージ開放イベント
            case STATE.STAGE_OPEN_EVENT_BEGIN:
                if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    break;
                }
                this.StartMoveBgToOpenStageIcon();
                break;
            // ステージクリアイベント開始
            case STATE.STAGE_CLEAR_EVENT_BEGIN:
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    m_State = STATE.STAGE_CLEAR_EVENT_EXEC;

                    // イベント終了演出
                    SetAreaModeButtonActive(false);
                    Destroy(clear_event_obj);
                    clear_event_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Stage/StageClearEvent"));
                    clear_event_obj.transform.parent = this.gameObject.transform;
                    clear_event_obj.transform.localPosition = new Vector3(0, 0, -450);
                    clear_event_obj.GetComponent<StageClearEvent>().isAutoOpen = false;


                    // ステージクリアイベント開始
                    EL_Singleton<GameManager>.GetInstance().SetStageClearIndex(-1);
                    Texture2D[] clear_texture_array = EL_Singleton<GameManager>.GetInstance().GetStageClearTexture();
                    clear_event_obj.GetComponent<StageClearEvent>().Open(this.clear_stage_index, clear_texture_array, m_StageData[this.clear_stage_index].GetCrystal(this.m_ClearStageMode), this.OnEndStageClearEvent);
                    break;
                }
            // エリア初回演出開始
            case STATE.TUTORIAL_AREA:
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }
                    this.m_State = STATE.TUTORIAL_EXEC;
                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.AREA, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("area", this.gameObject,
                                    () =>
                                    {
                                        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.HELPER_SELECT, 0,
                                            () =>
                                            {
                                                // Only the first stage is shown, with the finger
                                                // pointing at it.
                                                this.TalkUiActive(true, 0);
                                                SetTutorialFingerQuest();
                                                this.ChangeState();
                                            }, true);
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_CARD_OPEN:      // カードチュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    // The voice list comes from the DUMMY_15 tutorial entry.
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.DUMMY_15, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("card_open", this.gameObject,
                                    () =>
                                    {
                                        // YES (1) moves on to the card tutorial scene. Any other
                                        // answer skips to the friend step and sets the simple card
                                        // tutorial flag.
                                        if (this.tutorial_result == 1)
                                        {
                                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_2, 0,
                                                () =>
                                                {
                                                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                                                    this.TalkUiActive(true, 0);
                                                }, true);
                                        }
                                        else
                                        {
                                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND_OPEN, 0,
                                                () =>
                                                {
                                                    this.TalkUiActive(true, 0);
                                                    this.ChangeState();
                                                    EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial = true;//CardAndNaviで判断
                                                }, true);
                                        }
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_FRIEND_OPEN:    // フレンドカードチュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.FRIEND_OPEN, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("friend_open", this.gameObject,
                                    () =>
                                    {
                                        if (this.tutorial_result == 1)
                                        {
                                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND, 0,
                                                () =>
                                                {
                                                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FRIEND_MAIN);
                                                    // A stageIndex of 1 shows stages 0 and 1.
                                                    this.TalkUiActive(true, 1);
                                                }, true);
                                        }
                                        else
                                        {
                                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 0,
                                                () =>
                                                {
                                                    this.TalkUiActive(true, 1);
                                                    this.ChangeState();
                                                }, true);
                                        }
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_CARD_EVOL_OPEN:     // 合成チュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.CARD_EVOL_OPEN, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("card_evol_open", this.gameObject,
                                    () =>
                                    {
                                        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, 0,
                                            () =>
                                            {
                                                this.TalkUiActive(true);
                                                this.ChangeState();
                                            }, true);
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_TOURNAMENT_OPEN:    // 大会チュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.TOURNAMENT_OPEN, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("tournament_open", this.gameObject,
                                    () =>
                                    {
                                        // 大会チュートリアルへ進める
                                        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT, 0,
                                            () =>
                                            {
                                                this.TalkUiActive(true);
                                                // This tutorial always leaves the map for the guild
                                                // scene once its progress is saved.
                                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
                                            }, true);
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_EVENT_BOSS:         // イベントボスチュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.EVENT_BOSS, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("event_boss", this.gameObject,
                                    () =>
                                    {
                                        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE, 0,
                                            () =>
                                            {
                                                this.TalkUiActive(true);
                                                SetTutorialFingerEventBossBattle();
                                                this.ChangeState();
                                            }, true);
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_EVENT_WIZ_CAT:      // イベントウィズチュートリアル表示
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }
                    // Unlocks the tutorial-clear achievement before the talk starts.
                    EL_Singleton<AchievementManager>.GetInstance().UnlockTutorialClearAchievement();
                    this.m_State = STATE.TUTORIAL_EXEC;

                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    this.TalkUiActive(false);
                    List<string> loadingBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.EVENT_WIZ_CAT, string.Empty);
                    EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(loadingBgmList, SoundManager.VOICE_GROUP.Talk,
                        delegate (int result)
                        {
                            TutorialAreaImg(delegate ()
                            {
                                EL_Singleton<TalkStoryManager>.GetInstance().Open("event_wiz_cat", this.gameObject,
                                    () =>
                                    {
                                        this.TalkUiActive(true);
                                        // WizCatTalkComp saves progress, builds the remaining
                                        // stages and guild, and re-runs ChangeState.
                                        WizCatTalkComp();
                                    }, true);
                            });
                        }, false);
                    break;
                }
            case STATE.TUTORIAL_EX:
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }
                    this.m_State = STATE.TUTORIAL_EXEC;

                    string talkText = m_AreaData.talkText;
                    string talkImg = m_AreaData.talkImg;
                    // An area with no talk text drops its talk flag and goes straight to MAIN,
                    // overwriting the TUTORIAL_EXEC set just above.
                    if (talkText == string.Empty)
                    {
                        m_AreaData.playTalkScriptFlg = false;
                        m_State = STATE.MAIN;
                        break;
                    }
                    //ポップアップ生成
                    GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
                    uiType = m_AreaData.talkUiType;
                    dialogObj.transform.parent = this.transform;
                    dialogObj.transform.localPosition = new Vector3(0, 0, -410);
                    EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();

                    // 新会話UI対応
                    if (!EL_Singleton<GameManager>.GetInstance().IsCheckTalkSctiptUiType())
                    {
                        EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, () => { }, true);
                    }
                    EL_Singleton<EX2D_GUIController>.I.enable = true;
                    TalkUiActive(false);
                    ShowPrologue(talkText, talkImg, true, () =>
                    {
                        // The flag is cleared first so the next ChangeState does not return here.
                        // The UI comes back after the fade, then the state is re-chosen and the
                        // area BGM restarted.
                        m_AreaData.playTalkScriptFlg = false;
                        EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(() =>
                        {
                            if (EL_Singleton<GameManager>.GetInstance() != null)
                            {
                                EL_Singleton<GameManager>.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);
                            }
                            this.TalkUiActive(true);
                            ChangeState();
                            this.PlayCurrentBGM();
                        });
                    }, false, m_AreaData.talkSound, m_AreaData.talkSE, uiType, EL_Singleton<GameManager>.GetInstance().IsNeedTalkBackImg());
                    break;
                }
            // 「褒章／サブミッションコンプリート演出待ち」状態
            case STATE.SUBMISSION_CLEAR_STAGE_BEGIN:
                {
                    // フェードアウト待ち
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    // 該当ステージのアイコンまで、背景をスクロール
                    MoveBgToSubmissionCompletedStageIcon();
                    break;
                }
            case STATE.SUBMISSION_CLEAR_AREA_BEGIN:
                {
                    // フェードアウト待ち
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    InvokeSubmissionAllCompleteEffect();
                    break;
                }
            //スペシャルステージオープン演出開始
            case STATE.SPECIAL_STAGE_OPEN_BEGIN:
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    MoveBgToOpenSpecialStage();
                    break;
                }
            case STATE.MAP_EVENT_BEGIN:     // マップイベント演出開始
                this.m_State = STATE.MAP_EVENT_EXEC;

                // The state moves to MAP_EVENT_EXEC before the hook runs, so the begin hook runs
                // once. The base hooks do nothing; subclasses that use these states supply both.
                this.OnMapEventBeginAction();
                break;
            case STATE.MAP_EVENT_EXEC:      // マップイベント終了
                this.OnMapEventExecAction();
                break;
            //アイテムショップオープン演出開始
            case STATE.ITEM_SHOP_OPEN_EVENT_BEGIN:
                {
                    if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                    {
                        break;
                    }

                    StartMoveBgToOpenItemShop();
                    break;
                }
        }

        // Skipped while the force flag is set, so arrows stay as TalkUiActive left them.
        // Horizontal example: x = 240 hides the left arrow and x = -240 hides the right. Vertical:
        // the top arrow shows below y = 0 and the bottom one above the lower limit.
        if (!this.forceDeactivateChildren)
        {
            // 矢印表示処理
            if (this.isHorizontalArrowsMode)
            {
                this.ArrowLeft.SetActive(this.BG.transform.localPosition.x < BG_LIMIT_RIGHT);
                this.ArrowRight.SetActive(this.BG.transform.localPosition.x > BG_LIMIT_LEFT);
            }
            else
            {
                this.ArrowTop.SetActive((this.BG.transform.localPosition.y) < -float.Epsilon);
                this.ArrowBottom.SetActive((this.BG.transform.localPosition.y) > this.m_BG_LIMIT_VALUE - float.Epsilon);
                this.SetArrowActive(this.ArrowTop, this.ArrowBottom);
            }
        }
    }

    /// <summary>
    /// With an empty queue this only re-runs ChangeState. Otherwise it disables swipe, adds the
    /// blocker, dequeues one index and scrolls BG to that icon over 0.3 seconds. iTween then calls
    /// OnCompleteMoveBgForOpenStage by name with the AreaStage as its argument.
    /// </summary>
    private void StartMoveBgToOpenStageIcon()
    {
        if (this.m_openEventStageIndexQue.Count <= 0)
        {
            this.ChangeState();
            return;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        blockerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSubMissionCompStageBlocker"));
        Transform blockerTransform = blockerObj.transform;
        blockerTransform.parent = this.gameObject.transform;
        blockerTransform.localPosition = new Vector3(0, 0, -310);        // 他のゲームオブジェクトの前面へ表示
        blockerTransform.localScale = Vector3.one;
        var stageIndex = this.m_openEventStageIndexQue.Dequeue();
        currentAreaStage = StageObj[stageIndex].GetComponent<AreaStage>();
        Vector3 temp = currentBgPosition - currentAreaStage.transform.localPosition;
        temp = ClampMapScrollPos(temp);
        iTween.MoveTo(BG, iTween.Hash("position", temp, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad,
                                        "islocal", true, "oncomplete", "OnCompleteMoveBgForOpenStage", "oncompletetarget", this.gameObject, "oncompleteparams", currentAreaStage));
        this.m_State = STATE.STAGE_OPEN_EVENT_EXEC;
    }

    /// <summary>
    /// A null stage skips the effect and finishes at once. Otherwise the effect plays, then an OK
    /// dialog names the stage, and OnCompleteOpenStageDialog runs when it closes.
    /// </summary>
    private void OnCompleteMoveBgForOpenStage(AreaStage stage)
    {
        if (stage == null)
        {
            OnCompleteOpenStageDialog();
            return;
        }

        stage.InvokeStageOpenEffect(() =>
        {
            string str = GameString.GetString("AREA_OPEN_NEW_STAGE");
            str = string.Format(str, stage.StageName);

            Utils.ShowSimpleOkDialog(str, OnCompleteOpenStageDialog);

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
        });
    }

    /// <summary>
    /// Removes the blocker after 0.5 seconds and re-enables swipe. The following ChangeState moves
    /// back to STAGE_OPEN_EVENT_BEGIN while the queue still has entries, so stages open one after
    /// another.
    /// </summary>
    protected virtual void OnCompleteOpenStageDialog()
    {
        if (blockerObj != null)
        {
            Destroy(blockerObj, 0.5f);
            blockerObj = null;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        this.ChangeState();
    }

    /// <summary>
    /// Runs when the stage-clear event closes; ChangeState then picks any open animation or other
    /// event still pending.
    /// </summary>
    protected virtual void OnEndStageClearEvent()
    {
        ChangeState();
    }

    /// <summary>
    /// Scrolls to the stage whose submissions were completed, using GameManager's submission index,
    /// with swipe disabled and the blocker shown.
    /// </summary>
    private void MoveBgToSubmissionCompletedStageIcon()
    {
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        blockerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSubMissionCompStageBlocker"));
        Transform blockerTransform = blockerObj.transform;
        blockerTransform.parent = this.gameObject.transform;
        blockerTransform.localPosition = new Vector3(0, 0, -310);        // 他のゲームオブジェクトの前面へ表示
        blockerTransform.localScale = Vector3.one;
        int stageIndex = EL_Singleton<GameManager>.GetInstance().GetSubmissionClearIndex();
        currentAreaStage = StageObj[stageIndex].GetComponent<AreaStage>();
        Vector3 temp = currentBgPosition - currentAreaStage.transform.localPosition;
        temp = ClampMapScrollPos(temp);
        iTween.MoveTo(BG, iTween.Hash("position", temp, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad,
                                        "islocal", true, "oncomplete", "OnCompleteMoveBgForSubmission", "oncompletetarget", this.gameObject));
        this.m_State = STATE.SUBMISSION_CLEAR_STAGE_EXEC;
    }

    /// <summary>
    /// The submission index and completed stage id are cleared right away, so the next ChangeState
    /// does not pick this stage again.
    /// </summary>
    private void OnCompleteMoveBgForSubmission()
    {
        currentAreaStage.InvokeSubmissionCompleteEffect(new AreaStage.CompleteEffectDelegate(OnCompleteEffectForSubmission));
        var gameManager = EL_Singleton<GameManager>.GetInstance();
        gameManager.SetSubmissionClearIndex(-1);
        gameManager.ResetCompleteSubmissionStageID();
    }

    /// <summary>
    /// Shows an OK dialog naming the stage, with particles and a sound; closing it removes the
    /// blocker and re-chooses the state.
    /// </summary>
    private void OnCompleteEffectForSubmission()
    {
        string str = string.Format(GameString.GetString("SUBMISSION_REWARD_CONFIRM_STAGE"), currentAreaStage.StageName);
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, str);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
        {
            OnCompleteCloseSubmissionStageDialog();
        });

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
        obj.transform.position = new Vector3(0, 2000, -580);

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
    }

    private void OnCompleteCloseSubmissionStageDialog()
    {
        if (blockerObj != null)
        {
            Destroy(blockerObj, 0.5f);
            blockerObj = null;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        this.ChangeState();
    }

    /// <summary>
    /// Picks the completion prefab by mode: Easy, Hard or Extra (which share one), or Normal for
    /// everything else. Clears the area completion flag, saves the GUI camera position and pushes
    /// the camera to z -800 while the effect plays.
    /// </summary>
    private void InvokeSubmissionAllCompleteEffect()
    {
        SetAreaModeButtonActive(false);
        string prefabPath = "Prefabs/Area/SubQuestAllComp_Rank_Normal";
        if (m_ClearStageMode == DifficultyMode.Easy) prefabPath = "Prefabs/Area/SubQuestAllComp_Rank_Easy";
        else if (m_ClearStageMode == DifficultyMode.Hard || m_ClearStageMode == DifficultyMode.Extra) prefabPath = "Prefabs/Area/SubQuestAllComp_Rank_Hard";

        GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath));
        Transform transform = obj.transform;
        transform.parent = this.gameObject.transform;
        transform.localPosition = new Vector3(0, 0, -310);      // 他のゲームオブジェクトの前面へ表示
        transform.localScale = Vector3.one;
        areaEffectAllComp = obj.GetComponent<AreaEffectAllComp>();
        areaEffectAllComp.StartEffect(new AreaEffectAllComp.CompleteAreaEffectDelegate(this.OnCompleteAreaEffect));
        EL_Singleton<GameManager>.GetInstance().ResetCompleteSubmissionAreaFlag();

        // 演出用のカメラの奥行き距離問題。地味ーに計算してみて、いけるカメラ距離が１だったので、
        // 戻す処理を追加。
        var guiCamera = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
        var camTransform = guiCamera.transform;
        Vector3 camPos = camTransform.localPosition;
        storeUICameraPos = camPos;
        camPos.z = -800.0f;
        camTransform.localPosition = camPos;

        m_State = STATE.SUBMISSION_CLEAR_AREA_EXEC;
    }

    /// <summary>
    /// Restores the camera, shows the area reward dialog with particles and a sound, and waits in
    /// SUBMISSION_CLEAR_AREA_DIALOG until the dialog closes.
    /// </summary>
    private void OnCompleteAreaEffect()
    {
        // → 演出用のカメラの奥行き距離問題
        var guiCamera = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
        guiCamera.transform.localPosition = storeUICameraPos;

        string str = string.Format(GameString.GetString("SUBMISSION_REWARD_CONFIRM_AREA"), this.m_AreaData.name);
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, str);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
        {
            OnCloseAllCompRewardDialog();
        });

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
        obj.transform.position = new Vector3(0, 2000, -580);

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);

        m_State = STATE.SUBMISSION_CLEAR_AREA_DIALOG;
    }

    /// <summary>
    /// Removes the effect object, shows the mode button again and re-chooses the state.
    /// </summary>
    private void OnCloseAllCompRewardDialog()
    {
        if (areaEffectAllComp != null)
        {
            // 自分でdestroy
            Destroy(areaEffectAllComp.gameObject);
            areaEffectAllComp = null;
        }
        SetAreaModeButtonActive(true);
        ChangeState();
    }

    /// <summary>
    /// Pending stage-open animations run first: the state switches to them and the special open is
    /// tried again through a later ChangeState. Otherwise BG scrolls to the special icon with swipe
    /// disabled.
    /// </summary>
    private void MoveBgToOpenSpecialStage()
    {
        if (this.SpecialObj == null)
        {
            return;
        }
        if (m_openEventStageIndexQue.Count > 0)
        {
            this.m_State = STATE.STAGE_OPEN_EVENT_BEGIN;
            return;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        blockerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSubMissionCompStageBlocker"));
        Transform blockerTransform = blockerObj.transform;
        blockerTransform.parent = this.gameObject.transform;
        blockerTransform.localPosition = new Vector3(0, 0, -310);        // 他のゲームオブジェクトの前面へ表示
        blockerTransform.localScale = Vector3.one;
        Vector3 temp = currentBgPosition - this.SpecialObj.transform.localPosition;
        temp = ClampMapScrollPos(temp);
        iTween.MoveTo(BG, iTween.Hash("position", temp, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad,
                                        "islocal", true, "oncomplete", "OnCompleteMoveBgForSpecialStage", "oncompletetarget", this.gameObject));
        this.m_State = STATE.SPECIAL_STAGE_OPEN_EXEC;
    }

    /// <summary>
    /// Ends the special open without an effect or dialog.
    /// </summary>
    private void OnCompleteMoveBgForSpecialStage()
    {
        //スペシャル演出は無しで。
        OnCompleteCloseOpenSpecialStage();
    }

    /// <summary>
    /// Finishes in MAIN directly, without calling ChangeState.
    /// </summary>
    private void OnCompleteCloseOpenSpecialStage()
    {
        if (blockerObj != null)
        {
            Destroy(blockerObj, 0.5f);
            blockerObj = null;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        m_State = STATE.MAIN;
    }


    /// <summary>
    /// Without a target icon this finishes at once. Otherwise the icon is hidden and BG scrolls to
    /// it; the open effect and a dialog follow when the scroll ends.
    /// </summary>
    private void StartMoveBgToOpenItemShop()
    {
        if (this.m_itemShopObj == null)
        {
            OnCompleteOpenItemShopDialog();
            return;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        blockerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSubMissionCompStageBlocker"));
        Transform blockerTransform = blockerObj.transform;
        blockerTransform.parent = this.gameObject.transform;
        blockerTransform.localPosition = new Vector3(0, 0, -310);        // 他のゲームオブジェクトの前面へ表示
        blockerTransform.localScale = Vector3.one;
        Vector3 temp = currentBgPosition - this.m_itemShopObj.transform.localPosition;
        temp = ClampMapScrollPos(temp);
        this.m_itemShopObj.SetActive(false);
        iTween.MoveTo(BG, iTween.Hash("position", temp, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad,
                                        "islocal", true, "oncomplete", "OnCompleteMoveBgToOpenItemShop", "oncompletetarget", this.gameObject));
        this.m_State = STATE.ITEM_SHOP_OPEN_EVENT_EXEC;
    }

    private void OnCompleteMoveBgToOpenItemShop()
    {
        if (this.m_itemShopObj == null)
        {
            OnCompleteOpenItemShopDialog();
            return;
        }

        AreaItemShop itemShop = this.m_itemShopObj.GetComponent<AreaItemShop>();

        itemShop.InvokeItemShopOpenEffect(() =>
        {
            string str = GameString.GetString("AREA_OPEN_NEW_STAGE");
            str = string.Format(str, itemShop.m_stageData.name);

            Utils.ShowSimpleOkDialog(str, OnCompleteOpenItemShopDialog);

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
        });
    }

    /// <summary>
    /// Like the special-stage finish, this ends in MAIN without re-running ChangeState.
    /// </summary>
    private void OnCompleteOpenItemShopDialog()
    {
        if (blockerObj != null)
        {
            Destroy(blockerObj, 0.5f);
            blockerObj = null;
        }
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        m_State = STATE.MAIN;
    }

    //カード説明
    void OnEventCardMenuConfirm(TalkStoryManager manager)
    {
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("TUTORIAL_CARD_CONF"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
        {
            this.tutorial_result = result;
            manager.Next();
        });
    }
    //フレンド説明
    void OnEventFriendMenuConfirm(TalkStoryManager manager)
    {
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("TUTORIAL_FRIEND_CONF"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
        {
            this.tutorial_result = result;
            manager.Next();
        });
    }

    /// <summary>
    /// Records the stage index and clears the event flag. A stage with a pending talk script plays
    /// it first: the flag is cleared so it plays only once, the tutorial id may move up by one, and
    /// the stage opens in the talk's close callback. Otherwise the stage opens directly.
    /// </summary>
    public virtual void InvokeStage(int _index)
    {
        EL_Singleton<GameManager>.GetInstance().setNowStageIndex(_index);
        EL_Singleton<GameManager>.GetInstance().setIsEvent(false);
        if (m_StageData[_index].playTalkScriptFlg)
        {
            m_StageData[_index].playTalkScriptFlg = false;
            if (!EL_Singleton<GameManager>.GetInstance().IsCheckTalkSctiptUiType())
            {
                EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() + 1, 0, () => { }, true);
            }
            if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload())
            {
                TalkUiActive(false);
            }
            ShowPrologue(m_StageData[_index].talkText, m_StageData[_index].talkImg, true, () =>
            {
                OpenStage(_index);
                if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload())
                {
                    TalkUiActive(true);
                }
                this.PlayCurrentBGM();
            }, true, m_StageData[_index].talkSound, m_StageData[_index].talkSE, m_StageData[_index].talkUiType, EL_Singleton<GameManager>.GetInstance().IsNeedTalkBackImg());

        }
        else
        {
            OpenStage(_index);
        }
    }

    /// <summary>
    /// Fades out the menu, requests the stage's quest list and suspends the map.
    /// DelegateQuestDataList continues when the response arrives.
    /// </summary>
    private void OpenStage(int _index)
    {
        EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();

        this.currentStageIndex = _index;

        NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[this.currentStageIndex].id, AbstractNetworkAction.userId, new NetworkRequestManager.QuestDataListDelegate(this.DelegateQuestDataList));

        this.Suspend();
    }

    /// <summary>
    /// Some errors send the player to the WORLD scene. Others offer retry, or NO, which is treated
    /// like closing the stage window. On success the stage's new-quest mark is cleared and its icon
    /// redrawn, the stage and quests are stored, and the NPC image is requested.
    /// </summary>
    void DelegateQuestDataList(int result, ArrayList list)
    {
        if (result < 0)
        {
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
            if (gameManager.IsNeedAreaEventGoToWorld(result))
            {
                gameManager.ChangeScene(GameManager.SceneState.WORLD);
            }
            else
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        this.OnCloseStageComplete(-1);
                    }
                    else
                    {
                        NetworkRequestManager.GetInstance().requestQuestDataList(m_StageData[this.currentStageIndex].id, AbstractNetworkAction.userId, new NetworkRequestManager.QuestDataListDelegate(this.DelegateQuestDataList));
                    }
                });
            }
        }
        else
        {
            m_StageData[this.currentStageIndex].questNew = false;
            this.StageObj[this.currentStageIndex].GetComponent<AreaStage>().SetInfo(this.currentStageIndex, m_StageData[this.currentStageIndex], EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());

            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
            gameManager.SetCurrentStageData(m_StageData[currentStageIndex]);
            gameManager.SetQuestDataList(list);
            string[] path = new string[1] { Utils.GetNpcPath(gameManager.GetCurrentStageData().npcImg) };
            NetworkRequestManager.GetInstance().requestImagesByPath(path, new NetworkRequestManager.RecievedAllTextures(this.OnImagesByPathComplete));
        }
    }

    /// <summary>
    /// The result is not checked; the textures are stored as they are. User deck textures and
    /// missing helper leader textures load next, and only then is the stage window built.
    /// </summary>
    protected virtual void OnImagesByPathComplete(int result, Texture2D[] textureArray)
    {
        EL_Singleton<GameManager>.GetInstance().SetCurrentStageNpcTexture(textureArray);

        //ヘルパーのテクスチャとして、ユーザーデッキの情報を更新する
        EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(() =>
        {
            this.RequestHelperCardTexture(() =>
            {
                this.InvokeStage_Impl();
            });
        });
    }

    /// <summary>
    /// Collects image paths for helpers whose leader card has no small texture. With none missing,
    /// the callback runs at once without a request.
    /// </summary>
    private void RequestHelperCardTexture(System.Action callback)
    {
        OnRequestHelperTextureCompleteAction = callback;
        List<string> path_list = new List<string>();
        HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpers();
        foreach (var _helper in helpers)
        {
            if (_helper.leaderCard.smallTexture == null)
            {
                path_list.Add(Cards.GetImagePath(_helper.leaderCard.smallImg));
            }
        }

        if (path_list.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(path_list.ToArray(), new NetworkRequestManager.RecievedAllTextures(this.OnRequestHelperCardTextureComplete));
        }
        else
        {
            OnRequestHelperTextureCompleteAction.Invoke();
        }
    }

    /// <summary>
    /// Hands the textures out in order to helpers still missing one. Example: helpers [A loaded, B
    /// missing, C missing] and textures [t0, t1] give B = t0 and C = t1.
    /// </summary>
    private void OnRequestHelperCardTextureComplete(int result, Texture2D[] textureArray)
    {
        int i = 0;
        HelperData[] helpers = EL_Singleton<GameManager>.GetInstance().GetHelpers();
        for (int j = 0; j < helpers.Length; j++)
        {
            if (helpers[j].leaderCard.smallTexture == null)
            {
                helpers[j].leaderCard.smallTexture = textureArray[i++];
            }
            if (i >= textureArray.Length)
            {
                break;
            }
        }

        EL_Singleton<GameManager>.GetInstance().SetHelpers(helpers);

        OnRequestHelperTextureCompleteAction.Invoke();
    }

    /// <summary>
    /// Creates the stage window at z -410, registers OnCloseStageComplete and moves to MAIN so the
    /// back button works again.
    /// </summary>
    private void InvokeStage_Impl()
    {
        // ステージ
        this.stage = (GameObject)Instantiate(Resources.Load("Prefabs/Stage/Stage"));
        this.stage.transform.parent = this.gameObject.transform;
        this.stage.transform.localPosition = new Vector3(0, 0, -410);

        EL_Singleton<StageManager>.GetInstance().SetCloseStageCompleteDelegate(this.OnCloseStageComplete);
        EL_Singleton<StageManager>.GetInstance().Init();

        this.m_State = STATE.MAIN;
    }

    /// <summary>
    /// At the tournament tutorial sub-step 1, the tournament tutorial state is set once the fade-in
    /// finishes. A negative result destroys the stage window and resumes the map; any other result
    /// starts the quest.
    /// </summary>
    void OnCloseStageComplete(int result)
    {
        Consts.TUTORIAL_ID tutorialID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        int tutorial_main_status = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();

        var is_tournament_open_complete = (tutorialID == Consts.TUTORIAL_ID.TOURNAMENT_OPEN && tutorial_main_status == 1);
        if (is_tournament_open_complete)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(() =>
            {
                this.m_State = STATE.TUTORIAL_TOURNAMENT_OPEN;
            });
        }
        else
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
        }

        if (result < 0)
        {
            Destroy(this.stage);
            this.stage = null;
            this.Resume();
            this.SetupSwipeInfo(false);
        }
        else
        {
            this.ChangeSceneToQuest();
        }
    }

    // SCENE TO GUILDがイベントもメインに来るようになったので、名前変えて内容後方関数化
    public void InvokeGuild()
    {
        OnEventQuestOpen();

        if (!EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASKING_MENU))
        {
            EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();
        }

        NetworkRequestManager.GetInstance().requestListEvent(new NetworkRequestManager.ListEventDelegate(OnRequestListEventComplete));

        Suspend();
    }

    //エリア遷移で戻ってきてPVPをする場合に呼ばれる
    public void InvokeGuildImmediate()
    {
        if (immediateOpenStageId <= 0 && EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex >= 0)
        {
            m_State = STATE.IMMEDIATE_OPEN_EVENT_DUNGEON;
            immediateOpenStageId = 998; // AreaManager.m_stagedataにないので回避
        }
        else if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
        {
            InvokeGuild();
        }
    }

    /// <summary>
    /// On success, a stored dungeon index (or the deck scene's index) is checked against the new
    /// list. The dungeon id at that index must match the previous list; if either id is missing or
    /// they differ, the reopen is cancelled back to the map. Example: old [2] id 50 and new [2] id
    /// 51 cancel. Then images and banners load.
    /// </summary>
    void OnRequestListEventComplete(int result, List<DungeonData> dungeonDataList)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
            {
                if (_result == DialogManager.RESULT_NO)
                {
                    OnEventQuestCloseComplete(-1);
                }
                else
                {
                    NetworkRequestManager.GetInstance().requestListEvent(new NetworkRequestManager.ListEventDelegate(OnRequestListEventComplete));
                }
            });
        }
        else
        {
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

            int reOpendDungeonIndex = gameManager.reOpenEventDungeonIndex;
            if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
            {
                reOpendDungeonIndex = EL_Singleton<GameManager>.GetInstance().getNowStageIndex();
            }
            if (reOpendDungeonIndex >= 0)
            {
                int oldDngID = -1;
                int newDngID = -1;
                List<DungeonData> lastList = gameManager.GetDungeonDataList();
                if (lastList != null && lastList.Count > reOpendDungeonIndex)
                {
                    oldDngID = lastList[reOpendDungeonIndex].id;
                }
                if (dungeonDataList != null && dungeonDataList.Count > reOpendDungeonIndex)
                {
                    newDngID = dungeonDataList[reOpendDungeonIndex].id;
                }

                // 結果データが無い、期間外などの理由でIDが違う結果になるので、その場のリトライを殺し、エリアに返す。
                if (oldDngID < 0 || newDngID < 0 || oldDngID != newDngID)
                {
                    gameManager.reOpenEventDungeonIndex = -1;
                    immediateOpenStageId = -1;

                    // -1 takes the cancel branch, which closes any guild object and resumes the
                    // map.
                    OnEventQuestCloseComplete(-1);
                    m_State = STATE.MAIN;
                    EL_Singleton<GameManager>.GetInstance().setIsFromeDeckScene(false);
                    return;
                }

            }

            gameManager.SetDungeonDataList(dungeonDataList);
            gameManager.LoadAllImagesOfEventQuest(() =>
            {
                this.RequestEventQuestBannerTexture(() =>
                {
                    this.OnRequestEventQuestBannerComplete();
                });
            });
        }
    }

    /// <summary>
    /// Masks the menu, requests this area's memoir list and suspends the map.
    /// </summary>
    public void InvokeMemoirs()
    {
        EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();

        NetworkRequestManager.GetInstance().requestListMemoirs(this.m_AreaData.id, new NetworkRequestManager.ListMemoirsDelegate(this.OnRequestMemoirsComplete));

        this.Suspend();
    }

    /// <summary>
    /// Errors go to WORLD or offer retry for the same area id; NO closes through
    /// OnEventQuestCloseComplete(-1). On success the list is stored and the memoir window is
    /// created once and opened.
    /// </summary>
    void OnRequestMemoirsComplete(int result, List<MemoirsData> memoirsList, int areaId)
    {
        if (result < 0)
        {
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
            if (gameManager.IsNeedAreaEventGoToWorld(result))
            {
                gameManager.ChangeScene(GameManager.SceneState.WORLD);
            }
            else
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        this.OnEventQuestCloseComplete(-1);
                    }
                    else
                    {
                        NetworkRequestManager.GetInstance().requestListMemoirs(areaId, new NetworkRequestManager.ListMemoirsDelegate(this.OnRequestMemoirsComplete));
                    }
                });
            }
        }
        else
        {
            //思い出一覧
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
            gameManager.SetAreaMemoirsList(memoirsList);

            // 思い出クエスト生成
            if (memoirsQuest == null)
            {
                memoirsQuest = (GameObject)Instantiate(Resources.Load("Prefabs/Memoirs/MemoirsQuest"));
                memoirsQuest.transform.parent = this.gameObject.transform;
                memoirsQuest.transform.localPosition = new Vector3(0, 0, -410);
            }
            memoirsQuest.GetComponent<MemoirsQuest>().Open(memoirsList, new MemoirsQuest.OnCloseCompleteDelegate(OnMemoirsQuestCloseComplete));
        }
    }

    /// <summary>
    /// A negative result closes the window and resumes the map. A non-negative result starts a
    /// quest only when the current memoir's talkType is 3; other results do nothing here.
    /// </summary>
    public void OnMemoirsQuestCloseComplete(int _result)
    {
        if (_result < 0)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
            Destroy(this.memoirsQuest);
            this.memoirsQuest = null;
            this.Resume();
        }
        else
        {
            if (EL_Singleton<GameManager>.GetInstance().CurrentMemoirs != null && EL_Singleton<GameManager>.GetInstance().CurrentMemoirs.talkType == 3)
            {
                EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
                this.ChangeSceneToQuest();
            }
        }
    }

    public virtual void InvokeStageSpecial()
    {
        EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_VOTE);
    }

    /// <summary>
    /// Suspends the map and turns swipe off. When a card list exists and the cache flag is set, the
    /// window reopens with the cached textures; otherwise the picture-book data is requested again.
    /// </summary>
    public virtual void InvokeStagePictBook()
    {
        SetActive(false);
        EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);

        if (m_pBookCardList != null && m_isUsePictBookCache)
        {
            StartCoroutine(OpenPictBook(this.m_pBookCardList));
            return;
        }

        NetworkRequestManager.GetInstance().requestAreaEventPictBook(m_AreaData.id, new NetworkRequestManager.GetAreaEventPictBookDelegate(OnCompleteGetPictBookData));

    }

    private EventPictBookData m_pBookData = null;
    private GuildEventPictBookWindow m_pBookWindow = null;
    private GoldDungeonProductInfo.ProductCompleteCard m_pBookCardList = null;
    private List<string> m_pBookImagePathList = null;
    private PictBookTextureSet m_pBookTextureSet = null;
    /// <summary>
    /// Set once the textures are downloaded and cleared by the mission icon handler, which forces a
    /// fresh download on the next open.
    /// </summary>
    private bool m_isUsePictBookCache = false; // テクスチャを外すか外さないかの設定

    /// <summary>
    /// Textures for one picture-book window; any of them stays null when its path was empty.
    /// </summary>
    private class PictBookTextureSet
    {
        public Texture2D bannerTexture = null;
        public Texture2D frameTexture = null;
        public Texture2D collectFrameTexture = null;
        public Texture2D barTexture = null;
    }

    /// <summary>
    /// Errors offer retry or go to FATAL. On success the data is kept, a card list with id 0
    /// carries its completion flag, and the banner path is stored before the images are requested.
    /// </summary>
    protected virtual void OnCompleteGetPictBookData(int result, EventPictBookData evPictBookData,string bannerPath)
    {
        if (result < 0 || evPictBookData == null)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) => 
            {
				if (_result == DialogManager.RESULT_NO) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance ().requestAreaEventPictBook (m_AreaData.id, new NetworkRequestManager.GetAreaEventPictBookDelegate (OnCompleteGetPictBookData));
				}
			});
            return;
        }
        m_pBookData = evPictBookData;

        if (m_pBookData != null)
        {
            this.m_pBookCardList = new GoldDungeonProductInfo.ProductCompleteCard();
            m_pBookCardList.id = 0;
            m_pBookCardList.complete = m_pBookData.complete;
        }

        m_pBookBannerPath = bannerPath;
        RequestPictBookImage(evPictBookData);
    }

    /// <summary>
    /// Collects the frame, collect-frame, bar and banner paths in that order, skipping empty ones.
    /// With none left, the completion handler runs with result 1 and no textures, so the window
    /// opens without images.
    /// </summary>
    protected virtual void RequestPictBookImage(EventPictBookData evPictBookData)
    {
        m_pBookImagePathList = new List<string>();
        if (!string.IsNullOrEmpty(evPictBookData.pictBookFrameImgPath))
        {
            m_pBookImagePathList.Add(evPictBookData.pictBookFrameImgPath);
        }
        if (!string.IsNullOrEmpty(evPictBookData.pictBookCollectFrameImgPath))
        {
            m_pBookImagePathList.Add(evPictBookData.pictBookCollectFrameImgPath);
        }
        if (!string.IsNullOrEmpty(evPictBookData.pictBookBarImgPath))
        {
            m_pBookImagePathList.Add(evPictBookData.pictBookBarImgPath);
        }
        if (!string.IsNullOrEmpty(m_pBookBannerPath))
        {
            m_pBookImagePathList.Add(m_pBookBannerPath);
        }

        if (m_pBookImagePathList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(m_pBookImagePathList, OnCompleteRequestPictBookImage);
            return;
        }
        OnCompleteRequestPictBookImage(1, null);
    }

    /// <summary>
    /// Errors offer retry or go to FATAL. A texture count that differs from the path count also
    /// goes to FATAL. Each texture is set to clamp wrapping and cached by its path, then looked up
    /// by path into the texture set. Example: paths [bar, banner] give cache[bar] = t0 and
    /// cache[banner] = t1.
    /// </summary>
    private void OnCompleteRequestPictBookImage(int result, Texture2D[] textures)
    {
        if (result < 0)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) => 
            {
				if (_result == DialogManager.RESULT_NO) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance().requestImagesByPath(m_pBookImagePathList, OnCompleteRequestPictBookImage);
				}
			});
            return;
        }

        m_pBookTextureSet = new PictBookTextureSet();

        if (textures != null)
        {
            if (m_pBookImagePathList.Count != textures.Length)
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                return;
            }
            for (int i = 0; i < m_pBookImagePathList.Count; ++i)
            {
                textures[i].wrapMode = TextureWrapMode.Clamp;
                m_pBookTextureCache[m_pBookImagePathList[i]] = textures[i];
            }

            Texture2D outTex = null;

            if (!string.IsNullOrEmpty(m_pBookData.pictBookFrameImgPath) && m_pBookTextureCache.TryGetValue(m_pBookData.pictBookFrameImgPath, out outTex) && outTex != null)
                m_pBookTextureSet.frameTexture = outTex;

            if (!string.IsNullOrEmpty(m_pBookData.pictBookCollectFrameImgPath) && m_pBookTextureCache.TryGetValue(m_pBookData.pictBookCollectFrameImgPath, out outTex) && outTex != null)
                m_pBookTextureSet.collectFrameTexture = outTex;

            if (!string.IsNullOrEmpty(m_pBookData.pictBookBarImgPath) && m_pBookTextureCache.TryGetValue(m_pBookData.pictBookBarImgPath, out outTex) && outTex != null)
                m_pBookTextureSet.barTexture = outTex;

            if (!string.IsNullOrEmpty(m_pBookBannerPath) && m_pBookTextureCache.TryGetValue(m_pBookBannerPath, out outTex) && outTex != null)
                m_pBookTextureSet.bannerTexture = outTex;
        }
        m_isUsePictBookCache = true;
        StartCoroutine(OpenPictBook(this.m_pBookCardList));
    }

    /// <summary>
    /// Creates the window once and reactivates it on later opens. It places the window at z -470
    /// under this object, initializes it with the card list, textures and reward info, and opens it
    /// over 0.2 seconds. The close callback resumes the map, swipe and menu.
    /// </summary>
    private IEnumerator OpenPictBook(GoldDungeonProductInfo.ProductCompleteCard cardList)
    {
        if (m_pBookWindow == null)
        {
            UnityEngine.Object res = Resources.Load("Prefabs/Guild/GuildEventPictBookWindow");
            GameObject obj = (GameObject)Instantiate(res);
            m_pBookWindow = obj.GetComponent<GuildEventPictBookWindow>();
        }
        else
        {
            m_pBookWindow.gameObject.SetActive(true);
        }

        m_pBookWindow.transform.parent = this.transform;
        Vector3 position = m_pBookWindow.transform.localPosition;
        position.z = -470f;
        m_pBookWindow.transform.localPosition = position;
        var description = new GoldDungeonPictBookWindow.Description();

        description.cardList = cardList;

        if (m_pBookTextureSet.bannerTexture != null)
        {
            description.topBanner = m_pBookTextureSet.bannerTexture;
        }


        yield return this.StartCoroutine(m_pBookWindow.Initialize(description, m_pBookTextureSet.frameTexture, m_pBookTextureSet.collectFrameTexture, m_pBookTextureSet.barTexture, m_pBookData.rewardUrl, m_pBookData.rewardTitle, () =>
        {
            this.SetActive(true);
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
        }));

        yield return this.StartCoroutine(m_pBookWindow.Open(0.2f));
    }


    /// <summary>
    /// Suspends the map and creates the item-shop controller under the GUI manager at z -500.
    /// OnStageItenShopClosed resumes everything when the shop closes.
    /// </summary>
    public virtual void InvokeStageItemShop(int shopId)
    {
        SetActive(false);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();

        var obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/EventItemShop"));
        var itemShopTransform = obj.transform;
        itemShopTransform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        itemShopTransform.localPosition = new Vector3(0, 0, -500);
        itemShopTransform.localScale = Vector3.one;
        var eventItemShopController = obj.GetComponent<EventItemShopController>();
        eventItemShopController.Setup(shopId, this.OnStageItenShopClosed);
    }

    private void OnStageItenShopClosed(EventShopData shopData)
    {
        SetActive(true);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
    }

    /// <summary>
    /// Requests banners only for dungeons that have a banner name and no texture yet; with none
    /// missing, the callback runs at once.
    /// </summary>
    private void RequestEventQuestBannerTexture(System.Action callback)
    {
        OnRequestEventQuestBannerTextureCompleteAction = callback;
        List<string> path_list = new List<string>();
        var dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
        foreach (var dungeonData in dungeonDataList)
        {
            if (dungeonData.bannerTexture == null && !string.IsNullOrEmpty(dungeonData.bannerImg))
            {
                path_list.Add(Cards.GetImagePath(dungeonData.bannerImg));
            }
        }

        if (path_list.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(path_list.ToArray(), new NetworkRequestManager.RecievedAllTextures(this.OnRequestEventQuestBannerTextureComplete));
        }
        else
        {
            OnRequestEventQuestBannerTextureCompleteAction.Invoke();
        }
    }

    /// <summary>
    /// Hands the textures out in order to dungeons whose bannerTexture is still null, stopping when
    /// the textures run out, then stores the list back in GameManager.
    /// </summary>
    private void OnRequestEventQuestBannerTextureComplete(int result, Texture2D[] textureArray)
    {
        int i = 0;
        var dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
        for (int j = 0; j < dungeonDataList.Count; j++)
        {
            if (dungeonDataList[j].bannerTexture == null)
            {
                dungeonDataList[j].bannerTexture = textureArray[i++];
            }
            if (i >= textureArray.Length)
            {
                break;
            }
        }

        EL_Singleton<GameManager>.GetInstance().SetDungeonDataList(dungeonDataList);

        OnRequestEventQuestBannerTextureCompleteAction.Invoke();
    }

    /// <summary>
    /// A deck-scene return selects the saved dungeon directly; otherwise the dungeon list window
    /// opens.
    /// </summary>
    private void OnRequestEventQuestBannerComplete()
    {
        if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
        {
            int deckDungeon = EL_Singleton<GameManager>.GetInstance().getNowStageIndex();
            this.OnEventQuestCloseComplete(deckDungeon);
        }
        else
        {
            this.InvokeGuild_Impl();
        }
    }

    /// <summary>
    /// For a reopen (stored index with the 998 marker), the stored dungeon is selected at once, its
    /// big banner set as the top banner, and both markers cleared. Otherwise the guild object is
    /// created if needed and opened with the full dungeon list. Both paths end in MAIN.
    /// </summary>
    private void InvokeGuild_Impl()
    {
        //イベントダンジョン一覧
        List<DungeonData> dngData = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
        // 入り直しするポータルを１つ
        if (EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex >= 0 && immediateOpenStageId == 998)
        {
            OnEventQuestCloseComplete(EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex);
            EL_Singleton<GameManager>.GetInstance().SetTopBannerTexture(dngData[EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex].bigBannerTexture);
            EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex = -1;
            immediateOpenStageId = -1;
        }
        else
        {
            // イベントダンジョン生成
            CreateGuildEventQuestObject();
            GuildEventQuest guildEventQuest = this.guild.GetComponent<GuildEventQuest>();
            guildEventQuest.Open(dngData);
            guildEventQuest.SetCloseCompleteDelegate(new GuildEventQuest.OnCloseCompleteDelegate(this.OnEventQuestCloseComplete));
        }

        this.m_State = STATE.MAIN;
    }

    /// <summary>
    /// Does nothing while a guild object exists. Otherwise it creates one at z -410, caches its
    /// component and raises OnEventQuestCreated.
    /// </summary>
    private void CreateGuildEventQuestObject()
    {
        if (this.guild != null)
        {
            return;
        }

        this.guild = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
        this.guild.transform.parent = this.gameObject.transform;
        this.guild.transform.localPosition = new Vector3(0, 0, -410);
        m_guildEventQuest = this.guild.GetComponent<GuildEventQuest>();

        OnEventQuestCreated.Invoke(this.m_guildEventQuest);
    }

    /// <summary>
    /// イベントクエスト選択キャンセル時の処理
    /// </summary>
    protected virtual void OnEventQuestCloseComplete_SELECT_CANCEL()
    {
        //各エリアで継承先でオーバーライド
    }

    /// <summary>
    /// Negative results: -2 clears co-op mode and rebuilds the list forced to the select, make or
    /// join view; -3 clears co-op mode, closes and resumes after the fade. Any other negative
    /// closes and resumes, running the cancel hook for -1. A non-negative index is applied to the
    /// filtered list for the current play mode.
    /// </summary>
    private void OnEventQuestCloseComplete(int _result)
    {
        if (_result < 0)
        {
            switch (_result)
            {
                case -2:
                    // 全滅
                    EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();

                    if (this.guild != null)
                    {
                        Destroy(this.guild);
                        this.guild = null;
                    }

                    var dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
                    this.CreateGuildEventQuestObject();
                    var guildEvent = this.guild.GetComponent<GuildEventQuest>();
                    guildEvent.SetForceOpenSelectMakeJoin(true);
                    guildEvent.Open(dungeonDataList);
                    guildEvent.SetCloseCompleteDelegate(this.OnEventQuestCloseComplete);
                    break;
                case -3:
                    // 終了がクリア
                    EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();

                    if (this.guild != null)
                    {
                        Destroy(this.guild);
                        this.guild = null;
                    }

                    EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(() =>
                    {
                        this.Resume();
                    });

                    if (EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.AREA ||
                        EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA)
                    {
                        this.SetupSwipeInfo(false);
                    }

                    if (this.OnEventQuestClose != null)
                    {
                        this.OnEventQuestClose();
                    }

                    break;
                default:
                    if (_result == -1)
                    {
                        // 終了ボタン
                        OnEventQuestCloseComplete_SELECT_CANCEL();
                    }
                    EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();
                    Destroy(this.guild);
                    this.guild = null;
                    this.Resume();

                    if (EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.AREA ||
                        EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA)
                    {
                        this.SetupSwipeInfo(false);
                    }

                    this.OnEventQuestClose();
                    break;
            }
        }
        else
        {
            this.dungeon_index = _result;
            DungeonData dungeonData = null;
            List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
            if (dungeonDataList != null && this.dungeon_index < dungeonDataList.Count)
            {
                dungeonData = dungeonDataList[this.dungeon_index];
            }
            // The filtered lists drop entries, so the same index can point at a different dungeon
            // than in the full list. Example: full [A(0), B(2), C(1)] by twMnClDng; the single
            // list is [A, C] and the co-op list is [B, C], so index 1 is C in both.
            if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
            {
                dungeonDataList = this.SetupCoop2PQuestList(EL_Singleton<GameManager>.GetInstance().GetDungeonDataList());
                if (dungeonDataList != null && this.dungeon_index < dungeonDataList.Count)
                {
                    dungeonData = dungeonDataList[this.dungeon_index];
                }
            }
            else
            {
                dungeonDataList = this.SetupSingleQuestList(EL_Singleton<GameManager>.GetInstance().GetDungeonDataList());
                if (dungeonDataList != null && this.dungeon_index < dungeonDataList.Count)
                {
                    dungeonData = dungeonDataList[this.dungeon_index];
                }
            }

            if (dungeonData != null)
            {
                EL_Singleton<GameManager>.GetInstance().SetEventQuestTopBannerEventDungeonIdChoice(dungeonData.id);
                StageData stageData = new StageData();
                stageData.name = dungeonData.title;
                stageData.text = dungeonData.text;
                EL_Singleton<GameManager>.GetInstance().SetCurrentStageData(stageData);
                m_currentdungeonId = dungeonData.id;

                // Talk text is cleared after it plays, so choosing the same dungeon again skips
                // the talk.
                if (dungeonData.talkText != null && dungeonData.talkText.Length > 0)
                {
                    ShowPrologue(dungeonData.talkText, dungeonData.talkImg, false, () =>
                    {
                        dungeonData.talkText = string.Empty;
                        dungeonData.talkImg = string.Empty;
                        this.SetIconActiveForTalk(true);
                        this.PlayCurrentBGM();
                        // 0 requests the single-player list, 1 the co-op host list and 2 the co-op
                        // guest list.
                        int coopMode = 0;
                        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                        {
                            coopMode = EL_Singleton<Coop2PManager>.GetInstance().IsHost() ? 1 : 2;
                        }
                        NetworkRequestManager.GetInstance().requestListEventDungeon(dungeonData.id, new NetworkRequestManager.ListEventDungeonDelegate(this.OnListEventDungeonDelegate), coopMode, false);
                    }, true, dungeonData.talkSound, dungeonData.talkSE, dungeonData.uiType, false);
                }
                else
                {
                    int coopMode = 0;
                    if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                    {
                        coopMode = EL_Singleton<Coop2PManager>.GetInstance().IsHost() ? 1 : 2;
                    }
                    this.SetCurrentDungeonData(dungeonData);
                    NetworkRequestManager.GetInstance().requestListEventDungeon(dungeonData.id, new NetworkRequestManager.ListEventDungeonDelegate(this.OnListEventDungeonDelegate), coopMode, false);
                }
            }
            else
            {
                // No dungeon at that index closes the list the same way as a cancel.
                OnEventQuestCloseComplete(-1);
            }
        }
    }

    /// <summary>
    /// Errors offer retry, which looks the dungeon up again through the same filtered list, or NO,
    /// which closes. On success it loads deck textures, helper textures and any battle-ship or
    /// ace-kill controller, then shows the guild object at full scale with the dungeon's quests.
    /// Its close result goes to OnEventLevelCloseComplete.
    /// </summary>
    private void OnListEventDungeonDelegate(int result, ArrayList questDataEventDungeonList)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
            {
                if (_result == DialogManager.RESULT_NO)
                {
                    this.OnEventQuestCloseComplete(-1);
                }
                else
                {
                    List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
                    DungeonData dungeonData = dungeonDataList[this.dungeon_index];
                    int coopMode = 0;
                    if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                    {
                        dungeonData = this.SetupCoop2PQuestList(EL_Singleton<GameManager>.GetInstance().GetDungeonDataList())[this.dungeon_index];
                        coopMode = EL_Singleton<Coop2PManager>.GetInstance().IsHost() ? 1 : 2;
                    }
                    else
                    {
                        dungeonData = this.SetupSingleQuestList(dungeonDataList)[this.dungeon_index];
                    }
                    NetworkRequestManager.GetInstance().requestListEventDungeon(dungeonData.id, new NetworkRequestManager.ListEventDungeonDelegate(this.OnListEventDungeonDelegate), coopMode, false);
                }
            });
        }
        else
        {
            EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(() =>
            {
                this.RequestHelperCardTexture(() =>
                {
                    this.CreateQuestDeckSelectTopMenuResource(() =>
                    {
                        // PreCreateGuildEventQuestObject may have squashed a new guild object to
                        // zero height, so the scale is restored before it opens.
                        this.guild.transform.localScale = new Vector3(1f, 1f, 1f);
                        EL_Singleton<GameManager>.GetInstance().SetQuestDataList(questDataEventDungeonList);
                        this.CreateGuildEventQuestObject();
                        m_guildEventQuest.Open(questDataEventDungeonList);
                        m_guildEventQuest.SetCloseCompleteDelegate(new GuildEventQuest.OnCloseCompleteDelegate(this.OnEventLevelCloseComplete));
                        m_guildEventQuest.SetActiveCatAndDetailText(false);
                        if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
                        {
                            List<DungeonData> dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
                            DungeonData dungeonData = dungeonDataList[this.dungeon_index];
                            if (dungeonData.bigBannerTexture != null)
                            {
                                EL_Singleton<GameManager>.GetInstance().SetTopBannerTexture(dungeonData.bigBannerTexture);
                            }
                            m_guildEventQuest.SetTopBannerImg(false, false);
                        }
                        this.m_State = STATE.MAIN;
                    });
                });
            });
        }
    }

    /// <summary>
    /// 会話(プロローグ)を表示する
    /// </summary>
    private void ShowPrologue(string _talkText, string _talkImg, bool _needFadeOut, OnPrologueEndDelegate _callback, bool isSkip = false, string _bgmStrings = null, string _seStrings = null, int uiType = 1, bool needBackImg = false)
    {
        string talkImg = _talkImg;
        if (talkImg == null)
        {
            talkImg = string.Empty;
        }

        var pathPrefix = "talkstory/";
        if (talkImg.Length > 0)
        {
            var strList = talkImg.Split('|');

            int pathMaxIndex = needBackImg ? strList.Length + 1 : strList.Length;

            var path = new string[pathMaxIndex];
            for (int i = 0; i < strList.Length; i++)
            {
                path[i] = pathPrefix + strList[i] + ".png";
            }

            if (needBackImg)
            {
                path[pathMaxIndex - 1] = EL_Singleton<AreaManager>.GetInstance().GetTalkBackImgString();
            }

            NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate (int result, Texture2D[] textureArray)
            {
                if (pathMaxIndex != textureArray.Length)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.DEFAULT, result, delegate (int _result)
                    {
                        // Retries with the normalised image string, so a null image list never
                        // reaches the retry as null.
                        this.ShowPrologue(_talkText, talkImg, _needFadeOut, _callback, isSkip, _bgmStrings, _seStrings, uiType, needBackImg);
                    });
                }
                else
                {
                    if (needBackImg)
                    {
                        EL_Singleton<AreaManager>.GetInstance().SetTalkBackTexture(textureArray[textureArray.Length - 1]);
                        Texture2D[] textures = new Texture2D[textureArray.Length];
                        Array.Copy(textureArray, 0, textures, 0, textureArray.Length - 1);
                        EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textures);
                    }
                    else
                    {
                        EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textureArray);
                    }

                    this.StartPrologue(_talkText, _needFadeOut, _callback, isSkip, _bgmStrings, _seStrings, uiType);
                }
            });
        }
        else
        {
            StartPrologue(_talkText, _needFadeOut, _callback, isSkip, _bgmStrings, _seStrings, uiType);
        }
    }

    /// <summary>
    /// Hides the map icons and creates the TalkStory popup under this object at z -410. Empty voice
    /// or SE strings count as none. After both downloads the talk opens; on close only the caller's
    /// callback runs, so the caller must restore the icons.
    /// </summary>
    private void StartPrologue(string _talkText, bool _needFadeOut, OnPrologueEndDelegate _callback, bool isSkip = false, string _bgmStrings = null, string _seStrings = null, int uiType = 1)
    {
        // 会話中はアイコンを非表示
        SetIconActiveForTalk(false);

        // ポップアップ生成
        GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
        dialogObj.transform.parent = this.transform;
        dialogObj.transform.localPosition = new Vector3(0, 0, -410);

        // BGMをプールする
        List<string> bgmList = null;
        if (!string.IsNullOrEmpty(_bgmStrings))
        {
            string[] bgms = _bgmStrings.Split('|');
            bgmList = new List<string>();
            for (int i = 0, count = bgms.Length; i < count; i++)
            {
                bgmList.Add(bgms[i]);
            }
        }
        // SEをプールする
        List<string> seList = null;
        if (!string.IsNullOrEmpty(_seStrings))
        {
            string[] ses = _seStrings.Split('|');
            seList = new List<string>();
            for (int i = 0, count = ses.Length; i < count; i++)
            {
                seList.Add(ses[i]);
            }
        }

        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk,
        delegate (int result)
        {
            EL_Singleton<SoundManager>.GetInstance().RequestDownloadSE(seList, SoundManager.SE_GROUP.Talk,
            delegate (int result_se)
            {
                EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();
                EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, this.gameObject,
                    () =>
                    {
                        _callback();
                    }, _needFadeOut, _talkText, isSkip);
            }, false);
        }, false);
    }

    /// <summary>
    /// Opens the guild object on GameManager's current quest list with OnEventLevelCloseComplete as
    /// its close handler.
    /// </summary>
    private void ShowEventDungeonQuestList()
    {
        CreateGuildEventQuestObject();
        m_guildEventQuest.Open(EL_Singleton<GameManager>.GetInstance().GetQuestDataList());
        m_guildEventQuest.SetCloseCompleteDelegate(new GuildEventQuest.OnCloseCompleteDelegate(this.OnEventLevelCloseComplete));
    }

    /// <summary>
    /// -2 and -3 are handled as in OnEventQuestCloseComplete. Other negatives return to the dungeon
    /// list. A non-negative result starts the quest and, unless GameManager asked to open the area
    /// after a clear, stores the dungeon index so the same dungeon reopens after the quest. That
    /// request flag is always reset.
    /// </summary>
    private void OnEventLevelCloseComplete(int result)
    {
        if (result < 0)
        {
            switch (result)
            {
                case -2:
                    // 全滅
                    EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();

                    if (this.guild != null)
                    {
                        Destroy(this.guild);
                        this.guild = null;
                    }

                    var dungeonDataList = EL_Singleton<GameManager>.GetInstance().GetDungeonDataList();
                    this.CreateGuildEventQuestObject();
                    var guildEvent = this.guild.GetComponent<GuildEventQuest>();
                    guildEvent.SetForceOpenSelectMakeJoin(true);
                    guildEvent.Open(dungeonDataList);
                    guildEvent.SetCloseCompleteDelegate(this.OnEventQuestCloseComplete);
                    break;
                case -3:
                    // 終了がクリア
                    EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode();

                    if (this.guild != null)
                    {
                        Destroy(this.guild);
                        this.guild = null;
                    }

                    EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(() =>
                    {
                        this.Resume();
                    });

                    if (EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.AREA ||
                        EL_Singleton<GameManager>.GetInstance().GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA)
                    {
                        this.SetupSwipeInfo(false);
                    }

                    if (this.OnEventQuestClose != null)
                    {
                        this.OnEventQuestClose();
                    }
                    break;
                default:
                    // ダンジョン一覧に戻る
                    this.InvokeGuild_Impl();
                    break;
            }
        }
        else
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu();

            this.ChangeSceneToQuest();

            var gameManager = EL_Singleton<GameManager>.GetInstance();
            if (!gameManager.getIsOpenAreaAfterClear())
            {
                // クエスト後に同じダンジョンを開き直す
                gameManager.reOpenEventDungeonIndex = this.dungeon_index;
            }
            gameManager.setIsOpenAreaAfterClear(false);
        }
    }

    /// <summary>
    /// Records the current scene as the one to return to, switches to QUEST, and if the sound
    /// manager exists stops the BGM and plays the quest-start jingle.
    /// </summary>
    public void ChangeSceneToQuest()
    {
        GameManager.SceneState sceneState = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
        EL_Singleton<GameManager>.GetInstance().SetPrevQuestScene(sceneState);
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

        if (SoundManager.IsValid())
        {
            SoundManager sound = SoundManager.GetInstance();
            sound.StopBGM();
            sound.PlayJingle(SoundManager.JINGLE.QuestStart);
        }
    }

    /// <summary>
    /// Turns map input on or off. It slides the back button, toggles its input, the cat and the
    /// mode button, and sets ButtonEnable on every EX2D_Button under the map icons. Stage icons
    /// also include inactive children; guild, memoir, mission, picture-book and item-shop icons
    /// only reach active ones.
    /// </summary>
    public virtual void SetActive(bool flg)
    {
        this.BackButtonAnimation(flg);
        this.BackButton.GetComponent<EX2D_Button>().ButtonEnable = flg;
        if (this.cat != null)
        {
            this.cat.SetActive(flg);
        }

        SetAreaModeButtonActive(flg);

        for (int i = 0; i < StageObj.Length; i++)
        {
            if (null == StageObj[i])
            {
                continue;
            }

            EX2D_Button[] eX2D_ButtonArray = StageObj[i].GetComponentsInChildren<EX2D_Button>(true);
            if (null == eX2D_ButtonArray)
            {
                continue;
            }

            for (int j = 0; j < eX2D_ButtonArray.Length; j++)
            {
                eX2D_ButtonArray[j].ButtonEnable = flg;
            }
        }

        if (this.GuildObj != null)
        {
            EX2D_Button[] eX2D_ButtonArray = GuildObj.GetComponentsInChildren<EX2D_Button>();
            if (null != eX2D_ButtonArray)
            {
                foreach (EX2D_Button eX2D_Button in eX2D_ButtonArray)
                {
                    eX2D_Button.ButtonEnable = flg;
                }
            }
        }

        if (this.MemoirsObj != null)
        {
            EX2D_Button[] eX2D_ButtonArray = MemoirsObj.GetComponentsInChildren<EX2D_Button>();
            if (null != eX2D_ButtonArray)
            {
                foreach (EX2D_Button eX2D_Button in eX2D_ButtonArray)
                {
                    eX2D_Button.ButtonEnable = flg;
                }
            }
        }

        if (this.MissionObj != null)
        {
            EX2D_Button[] eX2D_ButtonArray = MissionObj.GetComponentsInChildren<EX2D_Button>();
            if (null != eX2D_ButtonArray)
            {
                foreach (EX2D_Button eX2D_Button in eX2D_ButtonArray)
                {
                    eX2D_Button.ButtonEnable = flg;
                }
            }
        }

        if (PictBookObjList != null)
        {
            for (int count = 0, count2 = PictBookObjList.Count; count < count2; count++)
            {
                EX2D_Button[] eX2D_ButtonArray = PictBookObjList[count].GetComponentsInChildren<EX2D_Button>();
                if (null != eX2D_ButtonArray)
                {
                    foreach (EX2D_Button eX2D_Button in eX2D_ButtonArray)
                    {
                        eX2D_Button.ButtonEnable = flg;
                    }
                }
            }
        }

        if (m_itemShopObjList != null)
        {
            for (int count = 0, count2 = m_itemShopObjList.Count; count < count2; count++)
            {
                EX2D_Button[] eX2D_ButtonArray = m_itemShopObjList[count].GetComponentsInChildren<EX2D_Button>();
                if (null != eX2D_ButtonArray)
                {
                    for (int count3 = 0; count3 < eX2D_ButtonArray.Length; count3++)
                    {
                        EX2D_Button eX2D_Button = eX2D_ButtonArray[count3];
                        eX2D_Button.ButtonEnable = flg;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves only the local x over 0.3 seconds: back to the stored x when showing, 1000 units
    /// further left when hiding.
    /// </summary>
    private void BackButtonAnimation(bool isIn)
    {
        iTween.MoveTo(this.BackButton.gameObject, iTween.Hash("x", isIn ? this.BackButtonPositionX : this.BackButtonPositionX - 1000.0f, "time", 0.30f, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
    }

    private void OnBannerPressed(EX2D_Button button)
    {

    }

    /// <summary>
    /// Leaves for WORLD only while no request is running and the state is MAIN.
    /// </summary>
    protected virtual void OnBackButton(EX2D_Button button)
    {
        if (this.GetBottomMenuBackButtonEnable())
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
        }
    }

    /// <summary>
    /// Handles the fixed UI button created for area 10007 by opening the material list.
    /// </summary>
    protected virtual void OnPressFixingUIButton(EX2D_Button button)
    {
        if (m_AreaData != null && this.m_AreaData.id == 10007)
        {
            this.PrepareMaterialAreaListDialog();
        }
    }

    /// <summary>
    /// Suspends the map. The first call creates the dialog, plays its open animation and requests
    /// the material list. Later calls reactivate the stored dialog and set it up again, with a
    /// close callback that resumes the map and hides the dialog.
    /// </summary>
    private void PrepareMaterialAreaListDialog()
    {
        this.SetActive(false);

        if (m_materialListDialog == null)
        {
            GameObject materialAreaObj = Instantiate(Resources.Load("Prefabs/Area/Event/MaterialArea/MaterialListDialog")) as GameObject;
            Transform materialAreaTransform = materialAreaObj.transform;
            materialAreaTransform.parent = this.gameObject.transform;
            materialAreaTransform.localPosition = new Vector3(0f, 50f, -500f);

            this.m_materialListDialog = materialAreaObj.GetComponent<MaterialListDialog>();
            if (this.m_materialListDialog != null)
            {
                this.m_materialListDialog.OpenAnimation();
            }

            NetworkRequestManager.GetInstance().requestMaterialListData(AbstractNetworkAction.userId, new NetworkRequestManager.MaterialListDataDelegate(this.OnCompleteRequestMaterialList));
        }
        else
        {
            this.m_materialListDialog.gameObject.SetActive(true);

            if (this.m_materialListDialog != null)
            {
                this.m_materialListDialog.ReSetup(() => {
                    this.SetActive(true);
                    this.m_materialListDialog.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// On NO after an error the map resumes and the dialog object is destroyed. The field then
    /// compares equal to null under Unity's rules, so the next tap creates a new dialog. On success
    /// the dialog is filled, with the same resume-and-hide close callback.
    /// </summary>
    private void OnCompleteRequestMaterialList(int result, Dictionary<int, MaterialListData> materialListDict)
    {
        if (result < 0)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.RETRY, result, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO)
				{
					this.SetActive(true);
					Destroy(this.m_materialListDialog.gameObject);
				}
				else
				{
                    NetworkRequestManager.GetInstance().requestMaterialListData(AbstractNetworkAction.userId, new NetworkRequestManager.MaterialListDataDelegate(this.OnCompleteRequestMaterialList));
                }
			});
        }
        else
        {
            MaterialListDialog matListDialog = this.m_materialListDialog.GetComponent<MaterialListDialog>();

            if (matListDialog != null)
            {
                matListDialog.SetUp(materialListDict, () => 
                {
                    this.SetActive(true);
                    this.m_materialListDialog.gameObject.SetActive(false);
				});
            }
        }
    }

    /// <summary>
    /// Suspend and Resume are shorthands for SetActive(false) and SetActive(true), used around
    /// every window opened from the map.
    /// </summary>
    public void Suspend()
    {
        this.SetActive(false);
    }

    public void Resume()
    {
        this.SetActive(true);
    }

    /// <summary>
    /// Only sets the flag; Update reads it on the next frame.
    /// </summary>
    public void ForceDeactivateArrowObject(bool flg)
    {
        this.forceDeactivateChildren = flg;
    }

    /// <summary>
    /// チュートリアルの中身とトリガー(identifier)->チュートリアル進行状態と太字ボタンの対応を取る
    /// トリガーがtrue:進行中にしたいボタン想定
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool isTutorialTrriger(Consts.TUTORIAL_ID id)
    {
        Consts.TUTORIAL_ID tutorialID = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
        int tutorial_main_status = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();

        switch (id)
        {
            case Consts.TUTORIAL_ID.FRIEND_OPEN:   //イベントクエスト表示解放
                // These conditions read m_StageData[1] and [2], so they need an area with enough
                // stages whenever the tutorial id matches.
                return (tutorialID == id && this.m_AreaData.id == 1 && this.m_StageData[1].state > 0);
            case Consts.TUTORIAL_ID.CARD_EVOL_OPEN:
                return (tutorialID == id && this.m_AreaData.id == 1 && this.m_StageData[2].state > 0);
            case Consts.TUTORIAL_ID.TOURNAMENT_OPEN:
                return (tutorialID == id && tutorial_main_status == 1); //解放済みでやり残ししている(statusがLOCKではなくCLOSE)時
            case Consts.TUTORIAL_ID.EVENT_BOSS:    //イベントボス開始全般
                return (tutorialID == id && this.m_AreaData.id == 1 && (this.m_StageData[2].questClearTotal >= 3 /*クエスト+バトルのクリア数がすべてクリア完了している*/ || this.m_StageData[2].iconType == 3/*任意イベント時出現*/));
            case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:
                return (tutorialID == id && this.m_AreaData.id == 1 && (this.m_StageData[2].questClearTotal >= 3 || this.m_StageData[2].iconType == 3));
            case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:     
                return (tutorialID == id); //ウィズと飼い猫説明
            case Consts.TUTORIAL_ID.AREA:
                return (tutorialID == id); //BG変化,ステージ生成,ギルド誘導
            case Consts.TUTORIAL_ID.HELPER_SELECT:
            case Consts.TUTORIAL_ID.BATTLE_1:
                return ((int)tutorialID >= 11 && (int)tutorialID < 16); //解放済みでやり残ししている時
            case Consts.TUTORIAL_ID.CARD_OPEN:
                return (tutorialID == id);
            default:
                return false;
        }
    }

    /// <summary>
    /// Replaces any previous finger and pins a new one at z -100 on the first stage icon; nothing
    /// is created when there are no stage slots.
    /// </summary>
    void SetTutorialFingerQuest()
    {
        Destroy(finger);

        if (this.StageObj.Length > 0)
        {
            finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
            GameObject stageObj = this.StageObj[0];

            finger.transform.parent = stageObj.transform;
            finger.transform.localPosition = new Vector3(0, 0, -100);
        }
    }

    /// <summary>
    /// Same as SetTutorialFingerQuest, but on the third stage icon and only when at least three
    /// slots exist.
    /// </summary>
    void SetTutorialFingerEventBossBattle()
    {
        Destroy(finger);

        if (this.StageObj.Length > 2)
        {
            finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
            GameObject stageObj = this.StageObj[2];

            finger.transform.parent = stageObj.transform;
            finger.transform.localPosition = new Vector3(0, 0, -100);
        }
    }

    /// <summary>
    /// Downloads the area's talk-back image and stores it before the tutorial talk opens. A count
    /// mismatch shows an error and retries; without area data the callback runs at once.
    /// </summary>
    void TutorialAreaImg(System.Action OnComp)
    {
        if (m_AreaData == null)
        {
            OnComp();
            return;
        }

        int pathMaxIndex = 1;
        var path = new string[pathMaxIndex];
        path[pathMaxIndex - 1] = m_AreaData.GetTalkBackImgName(false);
        NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate (int result, Texture2D[] textureArray)
        {
            if (pathMaxIndex != textureArray.Length)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(NetworkErrorDialog.Type.DEFAULT, result, delegate (int _result)
                {
                    TutorialAreaImg(OnComp);
                });
            }
            else
            {
                EL_Singleton<AreaManager>.GetInstance().SetTalkBackTexture(textureArray[0]);
                OnComp();
            }
        });
    }

    /// <summary>
    /// If this area is event quest, returns true.
    /// </summary>
    protected bool IsEventQuestArea()
    {
        // Relies on the area data's own event flag and is false without area data.
        return m_AreaData != null && m_AreaData.IsEventArea() == true;
    }

    public bool GetBottomMenuBackButtonEnable()
    {
        // The back button works only when no network request is running and the state machine is
        // idle in MAIN.
        return !NetworkRequestManager.GetInstance().isConnecting() && this.m_State == STATE.MAIN;
    }

    protected virtual void OnMapEventBeginAction()
    {
        // 何もしない
    }

    protected virtual void OnMapEventExecAction()
    {
        // 何もしない
    }

    /// <summary>
    /// Keeps a scroll target inside the current axis's range and zeroes the other components.
    /// Horizontal: x is clamped to [-240, 240]. Vertical: y is clamped between the lower limit and
    /// 0. Example: vertical, limit -1765, y -2000 gives about -1765, and y 50 gives about 0.
    /// </summary>
    protected virtual Vector3 ClampMapScrollPos(Vector3 pos)
    {
        if (isHorizontalArrowsMode)
        {
            pos.x = Mathf.Clamp(pos.x, BG_LIMIT_LEFT, BG_LIMIT_RIGHT);
            pos.y = 0;
            pos.z = 0;
        }
        else
        {
            pos.x = 0;
            pos.y = Mathf.Clamp(pos.y, m_BG_LIMIT_VALUE + float.Epsilon, -float.Epsilon);
            pos.z = 0;
        }

        return pos;
    }

    /// <summary>
    /// The base class has no area effects, so this hook is empty; SetStageData calls it for
    /// subclasses.
    /// </summary>
    public virtual void SetEffectEnable(bool enable)
    {
        // デフォルトはEFFECT開放エリアではないので、何もしない
    }

    /// <summary>
    /// Called by SetupSwipeInfo for EVE and SACRED_WORLD areas, which set their own swipe range in
    /// subclasses.
    /// </summary>
    protected virtual void AdjustSwipe()
    {
        // デフォルトでは上からスワイプ出来るエリアではないので、何もしない
    }

    /// <summary>
    /// Called every frame in vertical mode after the top and bottom arrows are set, so subclasses
    /// can override them.
    /// </summary>
    protected virtual void SetArrowActive(GameObject arrow1, GameObject arrow2)
    {
        // 上からスワイプ出来るエリアのみ設定
    }

    /// <summary>
    /// The only place in this class that updates currentBgPosition, which the scroll-to-icon
    /// methods start from.
    /// </summary>
    public void SetBGLocalPosition(Vector3 pos)
    {
        this.BG.transform.localPosition = pos;
        currentBgPosition = pos;
    }

    /// <summary>
    /// 回転しながら表示したり、高さがずれるのを回避するため、
    /// エリア開始時のエフェクトON OFF処理後に、
    /// EX2D_Anchorの位置調整呼び出し処理後、
    /// このメソッドを呼んで、位置の再調整を行います。
    /// 
    /// エフェクトをON OFFにくるプログラムがAreaManager.SetStageDataメソッド以外になかった為、
    /// 本方法での対応となります
    /// </summary>
    public virtual void BundleSetBGLocalPosition()
    {
        // エリアタイプごとに位置調整
    }

    /// <summary>
    /// ステージ数から最小開放ステージインデックスを取得します
    /// </summary>
    public int GetMinOpendStageIndex()
    {
        int _minOpendStageIndex = 0;

        for (int i = 0; i < m_StageData.Length; i++)
        {
            if (m_StageData[i].state > 0)
            {
                _minOpendStageIndex = i + 1;
                break;
            }
        }

        return _minOpendStageIndex;
    }

    /// <summary>
    /// ステージ数から最大開放ステージインデックスを取得します
    /// </summary>
    public int GetMaxOpendStageIndex()
    {
        int _maxOpendStageIndex = 0;

        for (int i = 0; i < m_StageData.Length; i++)
        {
            if (m_StageData[i].state > 0)
            {
                _maxOpendStageIndex = i + 1;
            }
        }

        return _maxOpendStageIndex;
    }

    /// <summary>
    /// Active状態設定
    /// </summary>
    public void SetChildActive(bool active)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        }

        // 矢印はActive→inactive初期化でonActiveになるので、別途呼び出しが必要
        ForceDeactivateArrowObject(!active);
    }

#region

    /// <summary>
    /// Returns a new list without the entries whose twMnClDng is 2, keeping the order; the input
    /// list is not changed.
    /// </summary>
    private List<DungeonData> SetupSingleQuestList(List<DungeonData> dungeonData)
    {
        List<DungeonData> newList = new List<DungeonData>();
        foreach (var item in dungeonData)
        {
            if (item.twMnClDng != 2)
            {
                newList.Add(item);
            }
        }
        return newList;
    }

    /// <summary>
    /// Returns a new list of the entries whose twMnClDng is above 0, keeping the order.
    /// </summary>
    private List<DungeonData> SetupCoop2PQuestList(List<DungeonData> dungeonData)
    {
        List<DungeonData> newList = new List<DungeonData>();
        foreach (var item in dungeonData)
        {
            if (item.twMnClDng > 0)
            {
                newList.Add(item);
            }
        }
        return newList;
    }

    /// <summary>
    /// ギルドイベントクエストを作るが、表示は後でコントロールする為、開始処理
    /// をしない
    /// </summary>
    /// <returns></returns>
    private bool PreCreateGuildEventQuestObject()
    {
        if (this.guild != null)
        {
            return true;
        }

        this.guild = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventQuest"));
        this.guild.transform.parent = this.gameObject.transform;
        this.guild.transform.localPosition = new Vector3(0, 0, -410);
        m_guildEventQuest = this.guild.GetComponent<GuildEventQuest>();

        OnEventQuestCreated.Invoke(this.m_guildEventQuest);
        return false;
    }

    /// <summary>
    /// A newly created guild object is squashed to zero height until OnListEventDungeonDelegate
    /// restores it. Battle-ship or ace-kill controllers are built first when the quest needs them;
    /// onComplete runs after that, or at once when neither is needed.
    /// </summary>
    private void CreateQuestDeckSelectTopMenuResource(System.Action onComplete)
    {
        if (!this.PreCreateGuildEventQuestObject())
        {
            this.guild.gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
        }

        GuildEventQuest quest = this.guild.GetComponent<GuildEventQuest>();
        if (quest.IsNeedBattleShipController())
        {
            quest.CreateBattleShipController(onComplete);
        }
        else if (quest.IsNeedAceKillCountController())
        {
            quest.CreateAceKillCountController(onComplete);
        }
        else
        {
            onComplete.Invoke();
        }
    }
#endregion

    /// <summary>
    /// レジェンドボタン切り替え時処理
    /// </summary>
    public virtual void OnTapLegendButton(bool _isLegend)
    {
        bool isActiveFlg = (_isLegend == false);
        this.gameObject.SetActive(isActiveFlg);
    }

    /// <summary>
    /// Tweens the guild object's height to 1 or 0 over 0.2 seconds and does nothing without one.
    /// Closing hides the helper card icon extras at once. Opening re-shows them in
    /// OnOpenGuildEventQuest, which iTween calls by name when the tween ends.
    /// </summary>
    public void EnableGuildEventQuest(bool isOpen)
    {
        if (guild == null)
        {
            return;
        }

        float newScaleY = 0.0f;
        if (isOpen)
        {
            newScaleY = 1.0f;
        }

        Hashtable originalTable = new Hashtable();
        originalTable.Add("y", newScaleY);
        originalTable.Add("islocal", true);
        originalTable.Add("time", 0.2f);
        originalTable.Add("easetype", iTween.EaseType.easeInOutQuad);
        if (isOpen)
        {
            originalTable.Add("oncomplete", "OnOpenGuildEventQuest");
            originalTable.Add("oncompletetarget", gameObject);
        }
        else
        {
            m_guildEventQuest.HelperList.SetActiveCardIconAppends(false);
        }

        iTween.ScaleTo(guild, originalTable);
    }

    /// <summary>
    /// Runs only as the iTween completion callback for an open in EnableGuildEventQuest.
    /// </summary>
    private void OnOpenGuildEventQuest()
    {
        m_guildEventQuest.HelperList.SetActiveCardIconAppends(true);
    }
}
