/*
 * Keeps the quest screen's shared state as a singleton: state codes, the progress bar, background
 * music choice, sub-mission counters and the event controllers attached to a quest. Progress is a
 * percent value that drives both the bar's width and its numeric label. Field, battle and boss
 * music each come from the current quest data unless a stored continue parameter overrides them,
 * and the continue type decides which of the three may be overridden. Event controllers live on a
 * child observer object created by InitializeQuestEventobserver; most later event calls do nothing
 * while that observer is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuestManager : EL_Singleton<QuestManager>
{
	public const int DEFAULT_QUEST_STEP_MAX = 5;

	public const float MODEL_OFFSETZ_NORMAL = 60f;

	public const float MODEL_OFFSETZ_LONG = 120f;

	public const float MODEL_DELTA_ROTATE = 6f;

	public const float MODEL_POS_RESET_DISTANCE = -50f;

	public const int DEFAULT_MODEL_MAX = 5;

	public const int ACE_COLLABO_MODEL_MAX = 4;

	public const string POSTFIX_BG_IMAGE_NAME = "_bg.png";

	/// <summary>
	/// State codes stored in the public state field. Single-player codes run from 0 to 23, the
	/// debug boss code is 99, and the two-player co-op codes start at 1000 so the two ranges never
	/// collide.
	/// </summary>
	public const int STATE_INIT = 0;

	public const int STATE_START = 1;

	public const int STATE_PROGRESS = 2;

	public const int STATE_ENCOUNT = 3;

	public const int STATE_TRESURE = 4;

	public const int STATE_BOSS = 5;

	public const int STATE_GOAL = 6;

	public const int STATE_RESUME = 7;

	public const int STATE_DESTROY = 8;

	public const int STATE_SUSPEND = 9;

	public const int STATE_RESULT = 10;

	public const int STATE_MENU = 11;

	public const int STATE_PVN_RESULT = 12;

	public const int STATE_BOSS_ENCOUNT = 13;

	public const int STATE_EVENT_BOSS_BEFORE = 14;

	public const int STATE_EVENT_BOSS_CONNECT = 15;

	public const int STATE_EVENT_BOSS_CONNECT2 = 16;

	public const int STATE_EVENT_BOSS_BATTLE = 17;

	public const int STATE_EVENT_BOSS_AFTER = 18;

	public const int STATE_RETIRE = 19;

	public const int STATE_TALK_BOSS_AFTER = 20;

	public const int STATE_PVN_EVENT_ENTRY = 21;

	public const int STATE_PVN_TALK = 22;

	public const int STATE_CLEAR_DIALOG = 23;

	public const int STATE_DEBUG_BOSS = 99;

	/// <summary>
	/// Co-op codes sit in a separate range starting at 1000, so they can be told apart from the
	/// single-player states by value alone.
	/// </summary>
	public const int STATE_COOP2P_WAIT = 1000;

	public const int STATE_COOP2P_SYNC = 1001;

	public const int STATE_COOP2P_WAITDIALOG = 1002;

	public const int STATE_COOP2P_WAIT_FINISH = 1003;

	private const float SKIP_TIME_MIN_RATIO = 3f;

	private const float SKIP_TIME_MAX_RATIO = 4f;

	private const float SKIP_UPDATE_TIME_BOSS_ONLY_QUEST = 0.01f;

	public const string PATH_PVN_BATTLE_MANAGER = "Prefabs/Battle/PvnBattleManager";

	public const string PATH_PVN_MUSOU_BATTLE_UI_MANAGER = "Prefabs/Battle/DistinguishedPvn/PvnMusouBattleUIManager";

	private const float CAMERA_BASE_FOV = 60f;

	private const int EVENT_BOSS_BATTLE = 10;

	public const float WALK_TIME_RATE = 10f;

	public const float SKY_TIME_RATE = 1.2f;

	public const float WALK_RATE_Y = 0.06f;

	private const int ROLLING_FILED_MODEL_NUM = 2;

	private const float HILL_FILED_MODEL_ROTATION_X = 60f;

	/// <summary>
	/// Scene references assigned in the Unity inspector; the progress methods below write to
	/// progressBar and progressNumber without null checks, so both must be set.
	/// </summary>
	public SysFontText stageTitle;

	public SysFontText questTitle;

	public exSpriteFont progressNumber;

	public GameObject progressBar;

	public Shader ImageEffect_Vortex;

	public Shader ImageEffect_FishEye;

	public Shader[] ImageEffect_Common;

	public GameObject logoClear;

	[SerializeField]
	private GameObject bundleLogoClear;

	public GameObject info;

	[SerializeField]
	private GameObject obj_bottom_bar;

	[SerializeField]
	private GameObject obj_menu;

	private Coop2PTurnList m_Coop2PTurnList;

	/// <summary>
	/// Resource paths for the two boss effect prefab variants; they are static readonly rather than
	/// const, so they are set when the class is first used.
	/// </summary>
	protected static readonly string PATH_BOSS_EFFECT_OLD = "Prefabs/Quest/boss";

	protected static readonly string PATH_BOSS_EFFECT_NEW = "Prefabs/Quest/boss2";

	public QuestStep currentQuestStep;

	private QuestManager.Navigator m_navigator;

	private Vector3 m_cameraOriginPos = Vector3.zero;

	private Vector3 m_bossAppearPos = Vector3.zero;

	private GameObject pvn;

	private GameObject pvnResult;

	public TreasureBoxManager tresureBoxMan;

	private GameObject treasureQuizObject;

	private TresureQuizBase treasureQuiz;

	private GameObject bossEncountEffect;

	private bool fogBk;

	private GameObject drop;

	/// <summary>
	/// Quest progress in percent, kept in an XorInt and read back through its int conversion when
	/// the bar and label are updated.
	/// </summary>
	public XorInt progress;

	private int loadSkipIntervalProgress;

	private int prevProgress = -1;

	private float progressTime;

	private float progressPace;

	public float m_ScrollTime;

	/// <summary>
	/// Scroll speed multiplier, starting at 1 so scrolling runs at normal speed until changed; the
	/// backup field beside it has the same starting value.
	/// </summary>
	private float m_ScrollSpeedRate = 1f;

	private float m_backupSclollSpeedRate = 1f;

	private bool encounted;

	public int currentStep;

	private int m_EncountNum;

	private int m_EncountInterval;

	private bool m_BeginProgress;

	private bool m_IsBossBattleOnlyQuest;

	/// <summary>
	/// Starts at 10, the same value as WALK_TIME_RATE.
	/// </summary>
	private float walkTimeRate = 10f;

	private float walkTimeNow;

	private static readonly float STAIR_HEIGHT = 90f;

	private static readonly float STAIR_MOVE_ROT = -16f;

	/// <summary>
	/// Static initializers run in declaration order, so STAIR_HEIGHT and STAIR_MOVE_ROT must stay
	/// above this line or they would read as 0. Worked value: 360 / -16 = -22.5 steps per turn, 90
	/// / -22.5 = -4, negated gives 4 units per rotation step, so one full turn of -16 degree steps
	/// climbs 90.
	/// </summary>
	private static readonly float STAIR_MOVE_SPEED = -(QuestManager.STAIR_HEIGHT / (360f / QuestManager.STAIR_MOVE_ROT));

	private static readonly float STAIR_MG_MOVE_ROT = -4f;

	private static readonly int MaxTwirlNum = 3;

	/// <summary>
	/// Holds three entries, one for each of the MaxTwirlNum slots; all coordinates lie between 0
	/// and 1.
	/// </summary>
	private static readonly Vector2[] TwirlCenterPos = new Vector2[]
	{
		new Vector2(0.3f, 0.25f),
		new Vector2(0.8f, 0.55f),
		new Vector2(0.16f, 0.83f)
	};

	private QuestManager.MoveType m_moveType;

	private QuestManager.MapType m_mapType;

	private QuestData m_questData;

	/// <summary>
	/// Array length 5, the same value as DEFAULT_MODEL_MAX.
	/// </summary>
	private GameObject[] m_fieldModel = new GameObject[5];

	private GameObject m_fieldBg;

	private GameObject m_fieldSubBg;

	private GameObject m_middleGround;

	public float m_QuestAttPercentageUpBuff;

	public int m_QuestAttValueUpBuff;

	/// <summary>
	/// Starts as an empty list; SetShownQuizOverrideInfoIDList replaces the reference rather than
	/// copying items into it.
	/// </summary>
	private List<int> m_shownQuizOverrideInfoIDList = new List<int>();

	private int m_quizOverrideImmortalModeIdx;

	public int battleNum;

	private float timeSpawn;

	public int state;

	/// <summary>
	/// Separate saved states for the normal flow and for co-op two-player handling, so each can be
	/// restored without overwriting the other.
	/// </summary>
	private int state_bk;

	private int state_bk_coop2p;

	private bool isChanged;

	public GameObject changeCharQuizObject;

	private string m_clearDialogMessage = string.Empty;

	private bool m_isCameraWalk = true;

	private float m_battleIntroBGMLength;

	private float m_bossIntroBGMLength;

	private Cmd_BgmContinue.Type m_bgmContinueType;

	private SoundManager.BgmParam m_bgmContinueParam;

	private SoundManager.BGM m_battleBGM = SoundManager.BGM.Battle;

	private SoundManager.BGM m_battleIntroBGM = SoundManager.BGM.Silent;

	private SoundManager.BGM m_bossBGM = SoundManager.BGM.BossM;

	private SoundManager.BGM m_bossIntroBGM = SoundManager.BGM.Silent;

	private GameObject m_QuestMenuObj;

	private IQuestMenu m_QuestMenu;

	public ArrayList treasureArrayList = new ArrayList();

	public QuestManager.QuestResult m_questResult;

	public QuestManager.LoseType m_loseType;

	private GameObject weatherEffect;

	private bool m_isWeatherEffect = true;

	[SerializeField]
	public int currentBattleTurn;

	[SerializeField]
	public int totalAnswerCnt;

	[SerializeField]
	public int totalCorrectCnt;

	[SerializeField]
	public int totalClearTurn;

	[SerializeField]
	public int totalDeadCnt;

	[SerializeField]
	public int continueCnt;

	[SerializeField]
	public int smComboNum;

	[SerializeField]
	public int smComboNumMax;

	/// <summary>
	/// Neither dictionary is given a value here, so both hold null until something assigns them.
	/// </summary>
	public Dictionary<int, int> genreCorrectList;

	public Dictionary<int, int> quizTypeCorrectList;

	[SerializeField]
	private float m_smSumAnswerTime;

	[SerializeField]
	private int m_smTotalExcellentCnt;

	[SerializeField]
	private QuestManager.KillType m_smKillType;

	private int m_smGutsCount;

	private int m_smBossAngryCount;

	public SubMissionParameterData m_subMissionParams = new SubMissionParameterData();

	private SmKillOrderContainer m_smKillOrderContainer;

	private QuestManager.BackupQuizSubmissionData m_backupQuizSmData;

	private int m_totalEnemyKillCount;

	private bool m_skipAllTalkQuestFlag;

	private int m_questWinCount;

	private int m_countUpDarkCount;

	private int m_countUpLightCount;

	public List<int> escapedEnemyIdList = new List<int>();

	public int totalMultipleStick;

	private float m_singleQteSpeed = 1f;

	private GameObject m_questEventObserverObject;

	private QuestEventObserver m_questEventObserver;

	private int _comboNum;

	private int _comboMax;

	private int _negativeComboNum;

	private int _totalCorrectNum;

	private int m_totalRaidResurrectionCount;

	private int m_totalQuizTimeupNum;

	/// <summary>
	/// Euler angles in degrees; 354.4 on X is a small upward tilt of -5.6 degrees.
	/// </summary>
	private readonly Vector3 m_upperCameraEuler = new Vector3(354.4f, 21.3f, 0f);

	private QuestMapManager m_mapManager;

	private float m_bgmPauseTime;

	private bool m_IsPlayingIntro;

	public List<CameraQuestTwirl> m_twirlList = new List<CameraQuestTwirl>();

	public bool m_twirlFlag;

	public CameraQuestNoise m_noise = new CameraQuestNoise();

	public bool m_noiseFlag;

	private bool m_distortionFlag;

	private bool m_spotLightMapFlag;

	[SerializeField]
	private Transform m_battleSpeedButtonRoot;

	private BattleSpeedButton m_battleSpeedButton;

	private List<QuestManager.MapAngryEffectReserveData> m_MAEReserveDataList = new List<QuestManager.MapAngryEffectReserveData>();

	private QuestManager.NaviInfo[] m_NaviInfoList;

	private bool m_isActiveNavigator;

	private int m_totalEnemyCount;

	private List<int> m_exQuizComboCountList = new List<int>();

	private List<int> m_exQuizJunreList = new List<int>();

	private List<int> m_exQuizSubJunreList = new List<int>();

	/// <summary>
	/// Starts at -1, which is never a valid list index, so the first navigator update cannot match
	/// a stored index.
	/// </summary>
	private int m_lastUpdateNaviIndex = -1;

	private bool isEnemyDataAttached;

	private bool isEnemyImageAttached;

	private bool isEnemyAttached;

	private QuestManager.CONNECT_MODE connectMode;

	private GameObject debugBossEffect;

	private Coroutine dispBossEffectCoroutine;

	private int debug_prevState = -1;

	/// <summary>
	/// Reads straight through currentQuestStep, so a quest step must be assigned before this is
	/// called.
	/// </summary>
	public List<QuizData> GetTreasureQuiz()
	{
		return this.currentQuestStep.treasureQuizDataList;
	}

	public GameObject GetTreasureQuizObject()
	{
		return this.treasureQuizObject;
	}

	/// <summary>
	/// Stores the component in treasureQuiz; treasureQuizObject, which GetTreasureQuizObject
	/// returns, is not changed by this call.
	/// </summary>
	public void SetTreasureQuizObject(TresureQuizBase quizBase)
	{
		this.treasureQuiz = quizBase;
	}

	/// <summary>
	/// Adds one percent, then rescales the bar on X by progress / 100 and rewrites the label. For
	/// example 36 becomes 37, giving a scale of 0.37 and the text "37%". Nothing clamps the value,
	/// so increments past 100 stretch the bar beyond full width.
	/// </summary>
	public void IncrProgress()
	{
		this.progress.value++;
		this.progressBar.transform.localScale = new Vector3((float)((int)this.progress) / 100f, 1f, 1f);
		this.progressNumber.text = this.progress + "%";
		// Commit is called after each text change, matching setProgressNum, so the label shows the
		// new string.
		this.progressNumber.Commit();
	}

	/// <summary>
	/// Same bar and label update as IncrProgress, but it sets an absolute percent instead of adding
	/// one; the int converts implicitly to XorInt, and no range check is applied.
	/// </summary>
	private void setProgressNum(int num)
	{
		this.progress = num;
		this.progressBar.transform.localScale = new Vector3((float)((int)this.progress) / 100f, 1f, 1f);
		this.progressNumber.text = this.progress + "%";
		this.progressNumber.Commit();
	}

	public float ScrollSpeedRate
	{
		get
		{
			return this.m_ScrollSpeedRate;
		}
	}

	public int EncountNum
	{
		get
		{
			return this.m_EncountNum;
		}
	}

	public void SetEncountNum(int _count)
	{
		this.m_EncountNum = _count;
	}

	public int GetEncountInterval
	{
		get
		{
			return this.m_EncountInterval;
		}
	}

	public bool IsBossBattleOnly
	{
		get
		{
			return this.m_IsBossBattleOnlyQuest;
		}
	}

	public QuestManager.MapType getMapType()
	{
		return this.m_mapType;
	}

	public GameObject GetFieldBg()
	{
		return this.m_fieldBg;
	}

	public GameObject GetMiddleGround()
	{
		return this.m_middleGround;
	}

	public float GetQuestAttPercentageUpBuff()
	{
		return this.m_QuestAttPercentageUpBuff;
	}

	/// <summary>
	/// The stored buff is an int; it is widened to float only on return.
	/// </summary>
	public float GetQuestAttValueUpBuff()
	{
		return this.m_QuestAttValueUpBuff;
	}

	public List<int> GetShownQuizOverrideInfoIDList()
	{
		return this.m_shownQuizOverrideInfoIDList;
	}

	public void SetShownQuizOverrideInfoIDList(List<int> list)
	{
		this.m_shownQuizOverrideInfoIDList = list;
	}

	public int GetquizOverrideImmortalModeIdx()
	{
		return this.m_quizOverrideImmortalModeIdx;
	}

	public void SetquizOverrideImmortalModeIdx(int idx)
	{
		this.m_quizOverrideImmortalModeIdx = idx;
	}

	public string ClearDialogMessage
	{
		get
		{
			return this.m_clearDialogMessage;
		}
		set
		{
			this.m_clearDialogMessage = value;
		}
	}

	/// <summary>
	/// When skip mode is on and the state goes from 4 (STATE_TRESURE) back to 2 (STATE_PROGRESS),
	/// ChangeSpeed(true) runs before the new state is stored, so leaving a treasure during skipping
	/// restores the speed change first. Any other transition just assigns the state.
	/// </summary>
	public void SetState(int s)
	{
		if (this.IsSkipMode() && this.state == 4 && s == 2)
		{
			this.ChangeSpeed(true);
		}
		this.state = s;
	}

	public void SetBgmContinueType(Cmd_BgmContinue.Type type)
	{
		this.m_bgmContinueType = type;
	}

	public void SetBgmContinueParam(SoundManager.BgmParam bgmParam)
	{
		this.m_bgmContinueParam = bgmParam;
	}

	/// <summary>
	/// Returns without playing anything when no SoundManager instance exists.
	/// </summary>
	private void playFieldBgm()
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		instance.PlayBgmWithParam(this.GetFieldBgm(), null);
	}

	/// <summary>
	/// Any continue type other than NONE lets a stored continue parameter replace the field music;
	/// if no parameter was stored, the quest's own field music is used.
	/// </summary>
	public SoundManager.BgmParam GetFieldBgm()
	{
		if (this.m_bgmContinueType == Cmd_BgmContinue.Type.NONE)
		{
			return this.GetFieldBgmOriginal();
		}
		if (this.m_bgmContinueParam == null)
		{
			return this.GetFieldBgmOriginal();
		}
		return this.m_bgmContinueParam;
	}

	/// <summary>
	/// Without current quest data only the fixed id 3 is set and the intro fields keep their
	/// defaults; otherwise the quest's field music id and its intro id and length are copied.
	/// </summary>
	private SoundManager.BgmParam GetFieldBgmOriginal()
	{
		SoundManager.BgmParam bgmParam = new SoundManager.BgmParam();
		QuestData plData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (plData == null)
		{
			bgmParam.bgmId = 3;
		}
		else
		{
			bgmParam.bgmId = plData.bgmId;
			bgmParam.introBgmId = plData.IntroFieldBgmId;
			bgmParam.introSecLength = plData.IntroFieldBgmLength;
		}
		return bgmParam;
	}

	/// <summary>
	/// Battle music uses the continue parameter unless the type is NONE or IGNOREBATTLE. For
	/// example, with IGNOREBATTLE the field music carries on, battles use the quest's battle music,
	/// and GetBossBgm also falls back because the type is not ALL.
	/// </summary>
	public SoundManager.BgmParam GetBattleBgm()
	{
		if (this.m_bgmContinueType == Cmd_BgmContinue.Type.IGNOREBATTLE || this.m_bgmContinueType == Cmd_BgmContinue.Type.NONE)
		{
			return this.GetBattleBgmOriginal();
		}
		if (this.m_bgmContinueParam == null)
		{
			return this.GetBattleBgmOriginal();
		}
		return this.m_bgmContinueParam;
	}

	/// <summary>
	/// Same fallback shape as the field version, using fixed id 6 and the quest's battle music
	/// fields.
	/// </summary>
	private SoundManager.BgmParam GetBattleBgmOriginal()
	{
		SoundManager.BgmParam bgmParam = new SoundManager.BgmParam();
		QuestData plData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (plData == null)
		{
			bgmParam.bgmId = 6;
		}
		else
		{
			bgmParam.bgmId = plData.btlBgmId;
			bgmParam.introBgmId = plData.IntroBattleBgmId;
			bgmParam.introSecLength = plData.IntroBattleBgmLength;
		}
		return bgmParam;
	}

	/// <summary>
	/// The boss is the strictest of the three: only the ALL continue type, together with a stored
	/// parameter, keeps the continued music through a boss fight.
	/// </summary>
	public SoundManager.BgmParam GetBossBgm()
	{
		if (this.m_bgmContinueType != Cmd_BgmContinue.Type.ALL)
		{
			return this.GetBossBgmOriginal();
		}
		if (this.m_bgmContinueParam == null)
		{
			return this.GetBossBgmOriginal();
		}
		return this.m_bgmContinueParam;
	}

	/// <summary>
	/// Same fallback shape again, using fixed id 7 and the quest's boss music fields.
	/// </summary>
	private SoundManager.BgmParam GetBossBgmOriginal()
	{
		SoundManager.BgmParam bgmParam = new SoundManager.BgmParam();
		QuestData plData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (plData == null)
		{
			bgmParam.bgmId = 7;
		}
		else
		{
			bgmParam.bgmId = plData.bossBgmId;
			bgmParam.introBgmId = plData.IntroBossBgmId;
			bgmParam.introSecLength = plData.IntroBossBgmLength;
		}
		return bgmParam;
	}

	public void SetTreasureResultList(ArrayList list)
	{
		this.treasureArrayList = list;
	}

	/// <summary>
	/// The lose type defaults to None, so recording a result without one also clears any earlier
	/// lose type.
	/// </summary>
	public void SetResultType(QuestManager.QuestResult result, QuestManager.LoseType type = QuestManager.LoseType.None)
	{
		this.m_questResult = result;
		this.m_loseType = type;
	}

	public float GetSmSumAnswerTime()
	{
		return this.m_smSumAnswerTime;
	}

	public void SetSmSumAnswerTime(float sumAnswerTime)
	{
		this.m_smSumAnswerTime = sumAnswerTime;
	}

	public void AddSmAnswerTime(float answerTime)
	{
		this.m_smSumAnswerTime += answerTime;
	}

	public int GetSmTotalExcellentCnt()
	{
		return this.m_smTotalExcellentCnt;
	}

	public void SetSmTotalExcellentCnt(int totalExcellentCnt)
	{
		this.m_smTotalExcellentCnt = totalExcellentCnt;
	}

	public void IncremantSmTotalExlCnt()
	{
		this.m_smTotalExcellentCnt++;
	}

	public QuestManager.KillType GetSmKillType()
	{
		return this.m_smKillType;
	}

	public void SetSmKilltype(QuestManager.KillType killType)
	{
		this.m_smKillType = killType;
	}

	public int GetSmGutsCount()
	{
		return this.m_smGutsCount;
	}

	public void SetSmGutsCount(int c)
	{
		this.m_smGutsCount = c;
	}

	public void IncrementSmGutsCount()
	{
		this.m_smGutsCount++;
	}

	public int GetSmBossAngryCount()
	{
		return this.m_smBossAngryCount;
	}

	public void SetSmBossAngryCount(int c)
	{
		this.m_smBossAngryCount = c;
	}

	public void IncrementSmBossAngryCount()
	{
		this.m_smBossAngryCount++;
	}

	public SubMissionParameterData SubMissionParams
	{
		get
		{
			return this.m_subMissionParams;
		}
	}

	public void SetSMParamData(SubMissionParameterData _param)
	{
		this.m_subMissionParams = _param;
	}

	public SmKillOrderContainer KillOrderContainer
	{
		get
		{
			return this.m_smKillOrderContainer;
		}
	}

	/// <summary>
	/// Does nothing while no kill-order container exists; the string is expected to come from
	/// GetSmKillOrderStr's Export output.
	/// </summary>
	public void SetSmKillOrderStr(string exportedStr)
	{
		if (this.m_smKillOrderContainer != null)
		{
			this.m_smKillOrderContainer.Import(exportedStr);
		}
	}

	/// <summary>
	/// Returns an empty string rather than null when no container exists.
	/// </summary>
	public string GetSmKillOrderStr()
	{
		return (this.m_smKillOrderContainer != null) ? this.m_smKillOrderContainer.Export() : string.Empty;
	}

	/// <summary>
	/// Snapshots the quiz sub-mission counters so RestoreBackupQuizSubmissionData can roll them
	/// back. The two dictionaries are reference types, so only their references are stored: entries
	/// changed in those same dictionaries afterwards are not undone by a restore.
	/// </summary>
	public void MakeBackupQuizSubmissionData()
	{
		this.m_backupQuizSmData.smComboNum = this.smComboNum;
		this.m_backupQuizSmData.smComboNumMax = this.smComboNumMax;
		this.m_backupQuizSmData.genreCorrectList = this.genreCorrectList;
		this.m_backupQuizSmData.quizTypeCorrectList = this.quizTypeCorrectList;
		this.m_backupQuizSmData.smTotalExcellentCnt = this.m_smTotalExcellentCnt;
		this.m_backupQuizSmData.smSumAnswerTime = this.m_smSumAnswerTime;
	}

	/// <summary>
	/// Reverses MakeBackupQuizSubmissionData field for field; it should be called only after a
	/// backup has been made.
	/// </summary>
	public void RestoreBackupQuizSubmissionData()
	{
		this.smComboNum = this.m_backupQuizSmData.smComboNum;
		this.smComboNumMax = this.m_backupQuizSmData.smComboNumMax;
		this.genreCorrectList = this.m_backupQuizSmData.genreCorrectList;
		this.quizTypeCorrectList = this.m_backupQuizSmData.quizTypeCorrectList;
		this.m_smTotalExcellentCnt = this.m_backupQuizSmData.smTotalExcellentCnt;
		this.m_smSumAnswerTime = this.m_backupQuizSmData.smSumAnswerTime;
	}

	/// <summary>
	/// The maximum is updated on every increment, so it never lags behind the running combo.
	/// </summary>
	public void IncrementSmComboNum()
	{
		this.smComboNum++;
		this.UpdateSmComboMax();
	}

	/// <summary>
	/// Only the running combo is cleared; the maximum is kept. For example, combos of 1, 2, 3, then
	/// a reset, then 1 leave smComboNumMax at 3.
	/// </summary>
	public void ResetSmComboNum()
	{
		this.smComboNum = 0;
	}

	public void UpdateSmComboMax()
	{
		if (this.smComboNum > this.smComboNumMax)
		{
			this.smComboNumMax = this.smComboNum;
		}
	}

	/// <summary>
	/// Joins the escaped enemy ids with commas and trims the last comma. For example, [12, 7]
	/// builds "12,7," and returns "12,7"; an empty list skips the loop and the trim and returns an
	/// empty string.
	/// </summary>
	public string GetEscapedEnemyIdListString()
	{
		string text = string.Empty;
		if (this.escapedEnemyIdList.Count > 0)
		{
			int i = 0;
			while (i < this.escapedEnemyIdList.Count)
			{
				text = text + this.escapedEnemyIdList[i].ToString() + ",";
				i++;
			}
			text = text.Substring(0, text.Length - 1);
		}
		return text;
	}

	public int GetTotalEnemyKillCount()
	{
		return this.m_totalEnemyKillCount;
	}

	public void SetTotalEnemyKillCount(int c)
	{
		this.m_totalEnemyKillCount = c;
	}

	public void IncrementTotalEnemyKillCount()
	{
		this.m_totalEnemyKillCount++;
	}

	/// <summary>
	/// Sets the flag only when the player status allows skipping all talk; otherwise an earlier
	/// value is left as it is. DisableSkipAllTalkQuest clears it unconditionally.
	/// </summary>
	public void EnableSkipAllTalkQuest()
	{
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSkipAllTalkQuestEnabled)
		{
			this.m_skipAllTalkQuestFlag = true;
		}
	}

	public void DisableSkipAllTalkQuest()
	{
		this.m_skipAllTalkQuestFlag = false;
	}

	private bool IsTalkScriptSkipped()
	{
		return this.m_skipAllTalkQuestFlag;
	}

	public int GetQuestWinCount()
	{
		return this.m_questWinCount;
	}

	public void SetQuestWinCount(int c)
	{
		this.m_questWinCount = c;
	}

	public void IncrementQuestWinCount()
	{
		this.m_questWinCount++;
	}

	public int CountUpDarkCount
	{
		get
		{
			return this.m_countUpDarkCount;
		}
		set
		{
			this.m_countUpDarkCount = value;
		}
	}

	public int CountUpLightCount
	{
		get
		{
			return this.m_countUpLightCount;
		}
		set
		{
			this.m_countUpLightCount = value;
		}
	}

	public float SingleQteSpeed
	{
		get
		{
			return this.m_singleQteSpeed;
		}
		set
		{
			this.m_singleQteSpeed = value;
		}
	}

	/// <summary>
	/// Creates the observer from its prefab and parents it under this manager, then registers
	/// controllers from up to three sources. These are the quest's additional event type if it is
	/// in the listed set, KillReward when the current step's event area asks for it, and
	/// DefenseLineBattle for that 3D battle event. More than one controller can be registered for
	/// the same quest.
	/// </summary>
	private void InitializeQuestEventobserver(QuestData questData, bool isResume)
	{
		this.m_questEventObserverObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestEventObserver")) as GameObject);
		this.m_questEventObserver = this.m_questEventObserverObject.GetComponent<QuestEventObserver>();
		this.m_questEventObserverObject.transform.parent = base.gameObject.transform;
		// A null questData skips only the quest-type controllers; the step and 3D battle checks
		// below still run.
		if (questData != null)
		{
			QuestData.AdditionalEventType additionalEventType = (QuestData.AdditionalEventType)questData.additionalEventType;
			// Additional event types that are not listed here get no controller from the quest
			// data.
			switch (additionalEventType)
			{
			case QuestData.AdditionalEventType.TimeAttack:
			case QuestData.AdditionalEventType.OverKill:
			case QuestData.AdditionalEventType.ScoreAttack:
			case QuestData.AdditionalEventType.ScoreAttackNoRank:
			case QuestData.AdditionalEventType.CollectTreasureUseSkill:
			case QuestData.AdditionalEventType.CollectCoinsScore:
			case QuestData.AdditionalEventType.NewSuzaku:
			case QuestData.AdditionalEventType.EndlessBattle:
			case QuestData.AdditionalEventType.Estrella2:
			case QuestData.AdditionalEventType.EndlessBattleWithOrb:
			case QuestData.AdditionalEventType.TurnStartAction:
			case QuestData.AdditionalEventType.IdolCats2:
			case QuestData.AdditionalEventType.TowerDungeon:
			case QuestData.AdditionalEventType.CPC:
			case QuestData.AdditionalEventType.CollectVariousPiece:
			case QuestData.AdditionalEventType.Hagan4:
				this.m_questEventObserver.SetUpController(additionalEventType, isResume);
				break;
			}
		}
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		QuestStepData currentQuestStepData = instance.GetCurrentQuestStepData();
		if (currentQuestStepData != null && currentQuestStepData.eventInfo != null)
		{
			Consts.EVENT_AREA_TYPE eventAreaType = currentQuestStepData.eventInfo.eventAreaType;
			if (eventAreaType == Consts.EVENT_AREA_TYPE.KILL_REWARD)
			{
				this.m_questEventObserver.SetUpController(QuestData.AdditionalEventType.KillReward, isResume);
			}
		}
		Single3dBattleData single3dBattleData = instance.GetSingle3dBattleData();
		if (single3dBattleData != null)
		{
			Single3dBattleData.EventType eventType = single3dBattleData.GetSingle3dEventType();
			if (eventType == Single3dBattleData.EventType.DefenseLineBattle)
			{
				this.m_questEventObserver.SetUpController(QuestData.AdditionalEventType.DefenseLineBattle, isResume);
			}
		}
	}

	/// <summary>
	/// Returns the observer through its QuestEventMediator type, so callers see only the mediator
	/// view; the result is null before initialization.
	/// </summary>
	public QuestEventMediator GetQuestEventMediator()
	{
		return this.m_questEventObserver;
	}

	/// <summary>
	/// Uses Unity's equality check, so a missing or destroyed observer makes this return false
	/// instead of throwing.
	/// </summary>
	public bool IsEventType(QuestData.AdditionalEventType type)
	{
		return !(this.m_questEventObserver == null) && this.m_questEventObserver.IsContainsEventType(type);
	}

	public void NotifyObserver(EventData data)
	{
		if (this.m_questEventObserver != null)
		{
			this.m_questEventObserver.UpdateEvent(data);
		}
	}

	public void SetExAwakeSupporterToController(ExAwakeSupporter exAwakeSupporter)
	{
		if (this.m_questEventObserver != null)
		{
			this.m_questEventObserver.SetExAwakeSupporterToController(exAwakeSupporter);
		}
	}

	public void ChangeEventControllerPos(QuestData.AdditionalEventType type, Vector3 pos)
	{
		if (this.m_questEventObserver == null)
		{
			return;
		}
		this.m_questEventObserver.ChangePosObj(type, pos);
	}

	/// <summary>
	/// Does nothing when there is no observer or no controller for the given type.
	/// </summary>
	public void SetActiveEventController(QuestData.AdditionalEventType type, bool isActive)
	{
		if (this.m_questEventObserver == null)
		{
			return;
		}
		GameObject controllerObject = this.m_questEventObserver.GetControllerObject(type);
		if (controllerObject != null)
		{
			controllerObject.SetActive(isActive);
		}
	}

	public void ChangeEventControllerViewMode(QuestData.AdditionalEventType type, QuestEventControllerBase.VIEW_MODE mode)
	{
		if (this.m_questEventObserver == null)
		{
			return;
		}
		this.m_questEventObserver.ChangeViewMode(type, mode);
	}

	public GameObject GetEventControllerObject(QuestData.AdditionalEventType type)
	{
		return (!(this.m_questEventObserver != null)) ? null : this.m_questEventObserver.GetControllerObject(type);
	}

	/// <summary>
	/// Looks up the controller for the stored quest data's event type, so m_questData must be
	/// assigned whenever an observer exists.
	/// </summary>
	public GameObject GetCurrentEventControllerObject()
	{
		return (!(this.m_questEventObserver != null)) ? null : this.m_questEventObserver.GetControllerObject((QuestData.AdditionalEventType)this.m_questData.additionalEventType);
	}

	/// <summary>
	/// Moves the time attack controller and then makes it visible; with no observer nothing is
	/// moved or shown.
	/// </summary>
	public void ChangeTAControllerPos(Vector3 pos)
	{
		if (this.m_questEventObserver != null)
		{
			this.m_questEventObserver.ChangePosObj(QuestData.AdditionalEventType.TimeAttack, pos);
			this.SetActiveTAController(true);
		}
	}

	public void SetActiveTAController(bool isActive)
	{
		if (this.m_questEventObserver != null)
		{
			GameObject controllerObject = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.TimeAttack);
			if (controllerObject != null)
			{
				controllerObject.SetActive(isActive);
			}
		}
	}

	/// <summary>
	/// Returns null when there is no observer or no time attack controller.
	/// </summary>
	public GameObject GetTAControllerObject()
	{
		GameObject result = null;
		if (this.m_questEventObserver != null)
		{
			result = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.TimeAttack);
		}
		return result;
	}

	/// <summary>
	/// Same move-then-show pattern as the time attack version, for the over-kill controller.
	/// </summary>
	public void ChangeOverKillControllerPos(Vector3 pos)
	{
		if (this.m_questEventObserver != null)
		{
			this.m_questEventObserver.ChangePosObj(QuestData.AdditionalEventType.OverKill, pos);
			this.SetActiveOverKillController(true);
		}
	}

	public void SetActiveOverKillController(bool isActive)
	{
		if (this.m_questEventObserver != null)
		{
			GameObject controllerObject = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.OverKill);
			if (controllerObject != null)
			{
				controllerObject.SetActive(isActive);
			}
		}
	}

	public GameObject GetOverKillControllerObject()
	{
		GameObject result = null;
		if (this.m_questEventObserver != null)
		{
			result = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.OverKill);
		}
		return result;
	}

	/// <summary>
	/// Moves both the ranked and the no-rank score attack controllers, since either one may be the
	/// one registered, then shows whichever exists.
	/// </summary>
	public void ChangeScoreAttackControllerPos(Vector3 pos)
	{
		if (this.m_questEventObserver != null)
		{
			this.m_questEventObserver.ChangePosObj(QuestData.AdditionalEventType.ScoreAttack, pos);
			this.m_questEventObserver.ChangePosObj(QuestData.AdditionalEventType.ScoreAttackNoRank, pos);
			this.SetActiveScoreAttackController(true);
		}
	}

	/// <summary>
	/// Toggles the ranked controller when it exists and falls back to the no-rank one only when it
	/// does not, so at most one of them changes per call.
	/// </summary>
	public void SetActiveScoreAttackController(bool isActive)
	{
		if (this.m_questEventObserver != null)
		{
			GameObject gameObject = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.ScoreAttack);
			if (gameObject != null)
			{
				gameObject.SetActive(isActive);
			}
			else
			{
				gameObject = this.m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.ScoreAttackNoRank);
				if (gameObject != null)
				{
					gameObject.SetActive(isActive);
				}
			}
		}
	}
}
