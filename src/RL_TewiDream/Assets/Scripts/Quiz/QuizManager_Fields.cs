using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// QuizManager のメンバ変数・定数
//-------------------------------------------------------------------
public partial class QuizManager : EL_Singleton< QuizManager >
{
    //################################################################
    // const.
    //################################################################
    public const float kDefaultQuizTime = 10.0f;
    private const float kDefaultGoodLimitTime = 3.0f;
    public const float DefaultQuizTime = kDefaultQuizTime;
    private const float PANEL_IN_TIME = 0.3f;
    private const float PANEL_SELECT_ACT_INTERVAL = 0.1f;
    private const float PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION = 0.5f;
    private const float SKILL_BOOST_EFFECT_DELAY = 0.5f;
    private const float RAID_MEMBER_SKILL_AVATER_MOTION_WAIT = 1.0f;
    public const float ENCOUNT_CAMERA_END_POS_Z = -10.0f;
    public const float ENCOUNT_CAMERA_END_POS_Z_EX = -14.0f;
    public const float EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X = 0.0f;
    public const float EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y = 60.0f;
    private const float NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y = 30.0f;
    private const float TOUKO2_CARD_EFFECT_POS_Z = -1.0f;
    private const int STICK_MAX = 4;
    private const int defaultSingleColorStackSize = (int)Quiz.Type.TraceChara;
    private const string PATH_PREFAB_CARD_SELECTOR = "Prefabs/Battle/SkillSingleTargetSelector";
    private const string SCREEN_CAMERA_SET_PATH = "Prefabs/Battle/ScreenCameraSet";
    private const string COOP_OVERRIDE_QUIZ_PANEL_BUNDLE_NAME = "CoopOverrideQuizPanel";
    private const string SPECIAL_GENRECIRCLE_SHADER = "Custom/SpecialGenreCircle";
    private const string ON_CLOSE_SELECT_ENEMIES_VIEW_OBJECT_ANIMATION_TRIGGER_NAME = "Close";
    private const string UIP_SPE_IN_FIRE = "UIP_SPE_IN_Fire";
    private const string UIP_SPE_IN_WATER = "UIP_SPE_IN_Water";
    private const string UIP_SPE_IN_THUNDER = "UIP_SPE_IN_Thunder";
    private const string UIP_SPE_IN_FWT = "UIP_SPE_IN_FWT";
    private const string UIP_SPE_LOOP_FIRE = "UIP_SPE_LOOP_Fire";
    private const string UIP_SPE_LOOP_WATER = "UIP_SPE_LOOP_Water";
    private const string UIP_SPE_LOOP_THUNDER = "UIP_SPE_LOOP_Thunder";
    private const string UIP_SPE_LOOP_FWT = "UIP_SPE_LOOP_FWT";
    private const string UIP_SPE_LOOP_FLAME1P = "UIP_SPE_LOOP_Flame1P";
    private const string UIP_SPE_LOOP_FLAME2P = "UIP_SPE_LOOP_Flame2P";
    private const string UIP_SPE_ACT_FIRE = "UIP_SPE_ACT_Fire";
    private const string UIP_SPE_ACT_WATER = "UIP_SPE_ACT_Water";
    private const string UIP_SPE_ACT_THUNDER = "UIP_SPE_ACT_Thunder";
    private const string UIP_SPE_ACT_FWT = "UIP_SPE_ACT_FWT";
    private const string UIP_SPE_OUT_FLAME1P = "UIP_SPE_OUT_Flame1P";
    private const string UIP_SPE_OUT_FLAME2P = "UIP_SPE_OUT_Flame2P";
    private const string UIP_SPE_LINK_TOP = "UIP_SPE_LINK_Top";
    private const string UIP_SPE_LINK_BOTTOM = "UIP_SPE_LINK_Bottom";
    private const string UIP_SPE_LINK_LEFT = "UIP_SPE_LINK_Left";
    private const string UIP_SPE_LINK_RIGHT = "UIP_SPE_LINK_Right";

    //!< Quiz.Type の並びのクイズ種別アイコン.
    public static readonly string[] QUIZ_TYPE_FILENAME = new string[] {
        "icon_quiz_answers4", "icon_quiz_marubatsu", "icon_quiz_multi", "icon_quiz_sort", "icon_quiz_slide",
        "icon_quiz_changechara", "icon_quiz_qsmulti", "icon_quiz_qsyesno", "icon_quiz_linematching", "icon_quiz_judgegroup",
        "icon_quiz_qte", "icon_quiz_qtemulti", "icon_quiz_tracechara", "icon_quiz_newmarubatsu", "icon_quiz_qte",
        "icon_quiz_panelqte", "icon_quiz_blankpicture", "icon_quiz_spotpicture", "icon_quiz_spotpicture", "icon_quiz_qte",
    };
    private static readonly Vector3 CARD_SELECTOR_LOCAL_POS = new Vector3(0f, 0f, -50f);
    private static readonly Vector3 COUNTSTOP_ROOT_POS = new Vector3(0f, 150f, -20f);
    private static readonly Vector3 SELECT_ENEMIES_VIEW_CANCEL_BUTTON_LOCAL_POSITION = new Vector3(0f, -400f, -10f);
    private static readonly Vector3 DialogPosition = new Vector3(0f, 0f, -100f);
    public static readonly Vector3[] GENRE_START_POS_ARRAY = new Vector3[] {
        new Vector3(-1.2f, -3.0f, 0f), new Vector3(1.2f, -3.0f, 0f), new Vector3(-1.2f, -4.6f, 0f), new Vector3(1.2f, -4.6f, 0f),
    };
    public static readonly Vector3[] GENRE_END_POS_ARRAY = new Vector3[] {
        new Vector3(-1.2f, -1.0f, 0f), new Vector3(1.2f, -1.0f, 0f), new Vector3(-1.2f, -2.6f, 0f), new Vector3(1.2f, -2.6f, 0f),
    };
    private static readonly Vector3[] RAID_JUDGE_GROUP_DESTINATION_POS = new Vector3[] {
        new Vector3(-200f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(200f, 0f, 0f),
    };

    public static QuizManager Instance { get { return GetInstance(); } }

    //################################################################
    // 状態.
    //################################################################
    private State state;
    private State state_backup;
    private State prevState;
    private State stateBackupDefenceLineBattle;
    private State m_backupStateAfterEncountEffect;
    private State m_backupStateForSelectEnemiesView;
    private State m_raidGameOverRetState;
    private State m_raidSkillState;
    private State m_coop2PBackupAngryState;
    private State m_coop2PGameOverBackState;
    private State m_coop2PResumeState;
    private State m_coop2PSkillState;
    private StateBase _state;
    private TimeState timeState;
    private CONNECT_MODE connectMode = CONNECT_MODE.NONE;
    private ReflectionType m_ReflectionType;
    private GameManager gameMan;
    private RaidManager raidMan;

    private float effectTime;
    private float _counter;
    private float pretime;
    private float m_time;
    private float m_effectDelay;
    private float m_changeStateTime;
    private float m_rebornEffectTime;
    private static float m_totalQuizTime;
    private float m_memberQuizTime;
    private float m_invokeASLimitTime;
    private float m_extendASInvokeTime;
    private int m_extendASInvokeNumTurn;
    private float m_multiSpPanelDelay;
    private float m_MultiSpPanelDelay;
    private float m_MultipleAttackRatio = 1.0f;
    private float[] m_answerTimeList;
    private float raidQuizTime;
    private float m_raidAnswerTime;
    private float m_raidDeckEntranceDelay;
    private float m_hidingAnswerWindowPreviewLocalPositionY;
    private float m_hidingUIPanelLocalPositionY;
    private float firstEnemyTapTime;
    private Vector3 pos_AnswerWindow;
    private Vector3 m_panelPrevPosFromBottomScreen;

    //################################################################
    // クイズ.
    //################################################################
    private ArrayList quizStack;
    private ArrayList goodGenreQuizStack;
    public QuizInfo[] quizInfoList = new QuizInfo[0];
    private List<QuizData> additionalCurrentQuizList;
    public QuizData currentQuiz;
    private Quiz.Base m_question;
    private Quiz.Base CurrentQuestion { get { return m_question; } }
    private SingleColor[] singleColorStack;
    private int singleColorStackIndex;
    private int m_currentQuizNum;
    private int m_viewTurnIndex;
    private int m_genreSelectNo = 0;
    private int m_genrePanelCount;
    private int m_legendModeState;
    private int m_nextEnemyStateID;
    private int m_percentageAttackBaseValue;
    private int m_selectStickGroup;
    private int m_numMaxCanSelectEnemies;
    private int cnt;
    private int enemyTapCount;
    private int[] m_selectPanelIndexList;
    private int m_CurrentSlideQuizCnt;
    private int m_CurrentChangeCharaQuizCnt;
    private int m_CurrentLineMatchQuizCnt;
    private int m_CurrentMultiAnswerQuizCnt;
    private int m_CurrentJudgeGroupQuizCnt;
    private int m_CurrentTraceCharaQuizCnt;
    private Dictionary<int, string> m_genreStrings;
    private Dictionary<int, List<int>> m_usedOverrideSpotPictureQuizAnswerIndexList;
    private string m_questionTextItweenName = "QuestionText";
    private SpPanelResult[] m_spPanelResultList;
    private List<GameObject> m_panelEffectObjList = new List<GameObject>();
    private Queue<int> m_killEnemyQueue;
    private List<BuffWrapper> m_processBuffList = new List<BuffWrapper>();
    private BuffWrapper m_processingBuff;
    private List<Action> m_afterEncountEffectList;
    private List<Action> m_rewindQuizActionList;
    private AnimEnemyStateData m_animEnemyStateData;
    private Card sSkillCard;
    private Card m_skillSingleTarget;
    private Enemy tappedEnemy;
    private List<Enemy> m_selectableEnemyList;
    private List<Enemy> m_selectedEnemiesList;
    private List<GameObject> m_selectEnemiesViewObjects;
    private DeckManager.DeckAnalyzeState m_deckAnalyzeState;
    private SkillData m_meteorSkillData;
    private SkillData m_percentDamageSkillData;
    private Coroutine m_enemyPanicActionRoutine;

    //################################################################
    // フラグ.
    //################################################################
    public bool isAnswered;
    private bool isCorrect;
    private bool isTimeOver;
    private bool isHiding;
    private bool isSpSkillAvailable;
    private bool isPlaySpecialPanelEffect;
    public bool isDoneAwakeSkillRecoverHp;
    private bool enemyTapped;
    private bool enemyPushed;
    private bool m_isProcessingBuff;
    public bool IsProcessingBuff { set { m_isProcessingBuff = value; } }
    public bool m_afterPanelBomber;
    public bool m_doingActionAwakeSkill;
    public bool m_existAttacker;
    public bool m_isExecuteDeathActionByProcessBuff;
    public bool m_isExecutedEnemyEscape;
    public bool m_isRaidStunAnimEnd;
    private bool m_actQuizStickTrigger;
    private bool m_isActQuizStickEnd;
    private bool m_isAdditionalQuizRequesting;
    private bool m_isAllReadyShowSelector;
    private bool m_isAlreadySentSessionRequest;
    private bool m_isCalcRandomAttackParam;
    private bool m_canDisplayQuizAccuracyRate;
    public bool CanDisplayQuizAccuracyRate { get { return m_canDisplayQuizAccuracyRate; } }
    private bool m_canInvokeSpPanelEffectWhenCorrected;
    private bool m_canSendSubmissionData;
    private bool m_isContinued;
    private bool m_isContinueForSupporter;
    private bool m_isCoop2PPanelChangeEnd;
    private bool m_isCorrectDelay;
    private bool m_isCorrectLastQuestion;
    private bool m_isCorrectMember;
    private bool m_isDelayCutInEffect;
    private bool m_isDelaySpPanelEffect;
    private bool m_isEnableSpecialPanelEffect;
    private bool m_isEndPlayEnemyProvocationEffect;
    private bool m_IsEnemySetupTurn;
    private bool m_isFreezingAnswerTime;
    private bool m_isHidingAnswerWindow;
    private bool m_isHidingUIPanel;
    private bool m_IsMultipleQuiz;
    private bool m_isPanelHiding;
    private bool m_IsPlayEndPlayerVoice;
    private bool m_isPlayingCutInEffect;
    private bool m_isPlayMassiveRaidHelperAttack;
    private bool m_isProcessingAfterEncountEffect;
    private bool m_isProcessingAngryFromReflection;
    private bool m_isProcessingRewindQuizAction;
    private bool m_isProcessResetInverseAttrEffect;
    private bool m_isPassedReflectionState;
    private bool IsProcessResetInverseAttrEffect { get { return m_isProcessResetInverseAttrEffect; } }
    private bool m_isSomeoneWillDestroyInverseAttrBuff;
    private bool IsSomeoneWillDestroyInverseAttrBuff { get { return m_isSomeoneWillDestroyInverseAttrBuff; } }
    private bool m_preGenreEntryTrigger;
    public bool IsPreGenreEntryTrigger { get { return m_preGenreEntryTrigger; } }
    private bool m_isReflectioned;
    private bool m_isResume;
    private bool m_isResumeBGM;
    private bool m_isResumeForSupporter;
    private bool m_isRevivalEnemyKilledBySpSkill;
    private bool m_isSendBattleStartObserver;
    private bool m_isSentEffectiveMemberSS;
    private bool m_isShowTalkInBattle;
    public bool IsShowTalkInBattle { set { m_isShowTalkInBattle = value; } }
    private bool m_isSkillBoost;
    private bool m_isSkipPanelCloseAnimation;
    private bool m_isSkipTurnStartVoice;
    private bool m_isUpdateAfterState;
    private bool m_isWaitChangeState;
    private bool m_didSSFindAnswerOnThisTurn;
    private bool m_WaitDestoryMulipleBuff;
    private bool m_selectEnemiesViewCancelFlag;
    private bool m_showCardHp;
    private bool[] m_PreviousActiveOfQuizType;
    private bool[] m_lastAnswerWindowsEnables;

    public bool IsCorrectQuestion { get { return m_question != null && m_question.GetCorrectState() == Quiz.CorrectState.Correct; } }
    public bool IsUnsettledQuestion { get { return m_question == null || m_question.GetCorrectState() == Quiz.CorrectState.Unsettled; } }
    public TimeState NowTimeState { get { return timeState; } }
    public float SSQuizRemainTime { get; set; }

    //################################################################
    // UI.
    //################################################################
    public GameObject AnswerWindow;
    public exSpriteBorder AnswerWindow_ExAwSpt;
    public GameObject[] AnswerMessage;
    public GameObject Panel;
    public GameObject Panel_ExAwSpt;
    public GameObject Collect;
    public GameObject InCollect;
    public GameObject Victory;
    public GameObject Reborn;
    public SysFontText sysFontText;
    public SysFontText sysFontText_ExAwSpt;
    public SysFontText timeText;
    public SysFontText timeText_ExAwSpt;
    public SysFontText GenreText;
    public SysFontText GenreText_ExAwSpt;
    public SysFontText DifficultyText;
    public SysFontText DifficultyText_ExAwSpt;
    public GameObject timeBar;
    public GameObject timeBar_ExAwSpt;
    public GameObject timeBarHiLight;
    public GameObject timeBarHiLight_ExAwSpt;
    public QuizTimeGauge quizTimeGauge;
    public QuizTimeGauge quizTimeGauge_ExAwSpt;
    public Number num;
    public Number num_ExAwSpt;
    public QuizGenrePanelFlash genrePanelFlash;
    private GameObject flasher;
    private GameObject winEffect;
    private GameObject goodGenreFlashObject;
    [SerializeField] private GameObject m_genreSelect;
    [SerializeField] private GameObject[] m_genrePanelObj;
    [SerializeField] private GenrePanel[] m_genrePanel;
    private GenrePanel m_genrePanelSample;
    private GameObject m_genrePanelSampleTextRoot;
    private exSprite m_genrePanelSampleSphere;
    private exSprite m_genrePanelSampleCircle;
    private exSprite m_genrePanelSampleAddSphere;
    private exSprite m_genrePanelSampleAddCircle;
    private exSprite m_genrePanelSampleQuizType;
    private GameObject[] m_bundlePanel;
    private GameObject[] m_AccurancyRateObj;
    [SerializeField] private GameObject[] m_genreSphereAdd;
    [SerializeField] private GameObject[] m_genreCircleAdd;
    private exSprite[] m_GenreSphereSprite;
    private exSprite[] m_GenreCircleSprite;
    private exSprite[] m_GenreSphereSpriteAdditional;
    private exSprite[] m_GenreCircleSpriteAdditional;
    private exSprite[] m_GenrePanelSprite;
    private exSprite[] m_QuizTypeSprite;
    private exSprite[] m_SupporterSphereSprite;
    private exSprite[] m_SupporterPanelSprite;
    private Renderer[] m_answerWindowChildrenRenderers;
    private GameObject m_QuestMenu;
    private GameObject m_countStopRootObj;
    private GameObject m_loopCountStopObj;
    private GameObject m_recoveryWaitObj;
    private GameObject m_exAwakeSupporterQuizEffect;
    private GameObject m_singleQteCounterAttack;
    private GameObject m_singleRaidPanelEffectOriginal;
    private GameObject raidAnswerGlowLeft;
    private GameObject raidAnswerGlowRight;
    private GameObject[] m_raidAnswerGlowEffectObjs;
    private NowLoadingText m_loadingObj;
    private PanelController m_panelController;
    private QuizController m_quizController;
    private MultipleQuizUI m_MultipleQuizUI;
    private SpQuizController m_spQuizCtrl;
    private SingleQteEffect m_singleQteEffect;
    public SingleQteEffect QteEffect { get { return m_singleQteEffect; } }
    private SkillSingleTargetSelectorDialog m_selectDialog;
    private SingleRaidTotalQuizNumText m_totalQuizNumText;
    private ScreenCameraSetController m_screenCameraSet;
    private FieldBuffManager m_fieldBuffMgr;

    //################################################################
    // レイド・協力プレイ.
    //################################################################
    private RaidWebSocket m_webSocket;
    private RaidBattleUIBase m_raidUI;
    private RaidBattleParty m_partyManager;
    public RaidBattleParty raidPartyManager { get { return m_partyManager; } }
    private RaidBattleQueue m_raidQue;
    private RaidBattleTurnList m_raidBattleTurnList;
    private CameraController m_raidCameraController;
    private Ball m_raidPanelChangeBall;
    private List<RaidMemberSkill> m_raidMemberSkill = new List<RaidMemberSkill>();
    private List<PanelChangeData> m_raidPanelChange = new List<PanelChangeData>();
    private Dictionary<long, RaidMemberSyncData> m_raidSyncList = new Dictionary<long, RaidMemberSyncData>();
    private Dictionary<int, List<RaidMemberCursor>> m_raidAnswerCursorList = new Dictionary<int, List<RaidMemberCursor>>();
    private List<RaidAnswerBufferData> raidAnswerBuffer = new List<RaidAnswerBufferData>();
    private List<RaidDamageInfo> m_localTurnDamage = new List<RaidDamageInfo>();
    private List<RaidBattleQueue.CommandDataLogin> m_reconnectList = new List<RaidBattleQueue.CommandDataLogin>();
    private List<long> m_reconnectDefer = new List<long>();
    private RaidEnemyDead m_RaidEnemyDeadCache = new RaidEnemyDead();
    private Queue<OnRaidSSAnswerCallbackClass> m_callbackQueue = new Queue<OnRaidSSAnswerCallbackClass>();
    private Coop2PDamageSimulator m_simulator = new Coop2PDamageSimulator();
    private List<int> m_raidFastPt;
    private long m_curFastMemberID;
    private int m_raidGenreNo = -1;
    private int m_raidDieCount;
    private int m_raidResurrectionCount;
    private int m_raidSaveRetryCount;
    private int m_raidSaveTurn;
    private int m_raidLastCorrectMemberNum;
    private int m_raidPowerUpHpMaxValue;
    private int m_raidPowerUpAtkMaxValue;
    private int raidAbsorptionMaxValue;
    public State RaidSkillState { get { return m_raidSkillState; } }
    private bool m_raidInitFlag;
    private bool m_isRaidDieAnimEnd;
    private bool m_isRaidDieCamEnd;
    private bool m_isRaidMemberSkillEnd;
    private bool m_isRaidPanelChangeEnd;
    private bool m_isRaidReconnect;
    private bool m_isRaidReconnectForWaitForResurrection;
    private bool m_isRaidRoomClose;
    private bool m_isRaidStateChange;
    private bool m_isRaidTurnStart;
    private bool m_isSaveHost;
    private bool m_IsCompleteAfterAttackEnemyDataSync;
    private bool m_IsCompleteRaidEnemyDieSync;
    private bool m_IsCompleteRaidEnemyResurrectSync;
    private bool m_IsCompleteRaidMemberBuffs;
    private bool m_IsCompleteRaidProcessBuff;
    private bool m_IsCompleteRaidResurrectionSync;
    private bool m_IsCompleteSyncGenelalWait;
    private bool m_IsCompleteRaidSyncEnemyInfo;
    private Action<int> crx;
    private Action<int> cre;
    private List<StickInfo> m_singleRaidStickInfoList;
    private List<EffectInfo> m_singleRaidEffInfoLoopAttrList;
    private List<EffectInfo> m_singleRaidEffInfoLoopFlameList;
    private List<List<int>> m_singleRaidPanelStickIndex;
    private List<int> m_singleRaidPanelSelectPriority;
    private Coop2PWebSocket m_coop2PWebSocket;
    private Coop2PUI m_coop2PUI;
    private Coop2PTurnList m_coop2PTurnList;
    private Coop2PBattleQueue m_coop2PQue;
    private Coop2PSkillManager m_coop2PSkillManager;
    private Coop2PMemberAtkEffectCtrl m_coop2PAtkEffectCtrl;
    private List<Coop2PMemberData> m_memberDataList;
    private Coop2PDieSyncCache m_Coop2PDieSyncCache = new Coop2PDieSyncCache();
    private List<int> m_skillAnswerEffectedList = new List<int>();
}
