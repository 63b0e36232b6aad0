using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームマネージャ: シーンをまたいで持ち回るデータ.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager>
{
	//--------------------------------------------------------------
	// クエストの種類
	//--------------------------------------------------------------
	#region quest_mode

	/// <summary>クエストの種類</summary>
	public enum QUEST_MODE
	{
		NORMAL = 0,			//!< 通常クエスト
		EVENT,				//!< イベントクエスト
		PVN,				//!< PvN
		DISTINGUISHED_PVN,	//!< 殊勲PvN
		SP_PVN,				//!< スペシャルPvN
		SP_PVN_EX,			//!< スペシャルPvN(EX)
		TOURNAMENT,			//!< トーナメント
		DEFENDER,			//!< 防衛戦(レイド)
		SINGLE_RAID,		//!< シングルレイド(3Dバトル)
		COOP_2P,			//!< 2人協力
		TALK_QUEST,			//!< 会話のみのクエスト
		EVENT_TALK_SCRIPT,	//!< イベントの会話
	}

	/// <summary>クエストの追加の種類</summary>
	public enum QUEST_EX_MODE
	{
		NONE = 0,
	}

	/// <summary>PvNの追加の種類</summary>
	public enum PVN_EX_MODE
	{
		NONE = 0,
		HIGH_QUIZ,	//!< 高難度クイズ
	}

	/// <summary>イベントダンジョン一覧の遊び方(サーバーの evntDngnPlayType, Consts.EVENT_DUNGEON_PLAY_TYPE と同じ値)</summary>
	public enum EVENT_DUNGEON_PLAY_TYPE
	{
		NONE = Consts.EVENT_DUNGEON_PLAY_TYPE.NONE,
		DIETRICH2 = Consts.EVENT_DUNGEON_PLAY_TYPE.DIETRICH2,
		AI = Consts.EVENT_DUNGEON_PLAY_TYPE.AI,
		GATLIN = Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN,
		COLLECT_TREASURE_USE_SKILL = Consts.EVENT_DUNGEON_PLAY_TYPE.COLLECT_TREASURE_USE_SKILL,
		SYNCHRO_RATE_PANEL = Consts.EVENT_DUNGEON_PLAY_TYPE.SYNCHRO_RATE_PANEL,
		TURNSTART_ACTION = Consts.EVENT_DUNGEON_PLAY_TYPE.TURNSTART_ACTION,
		CORRECT_QUIZ_FOR_USE_SKILL = Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL,
		CPC = Consts.EVENT_DUNGEON_PLAY_TYPE.CPC,
		HAGAN_PANIC = Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC,
		RADIANT_RULE_PAGE,
		RULE_AND_PICT_BOOK,
		RULE_AND_BUTTON,
		SPSKILL_SUPPORTER,
		ACE_KILL_COUNT,
	}

	/// <summary>会話スクリプトのUIの開閉</summary>
	public enum TAKLSCRIPT_UITYPE
	{
		OPEN = 0,
		CLOSE,
	}

	/// <summary>バトルログのチート判定の種類(ビットで重ねる)</summary>
	[Flags]
	public enum CheatPattern
	{
		None = 0,
		AttackFalsification = 1 << 0,
		MaxHPFalsification = 1 << 1,
		QuizStatusValueMismatch = 1 << 2,
		SpecialSkillTurnFalsification = 1 << 3,
		SpecialSkillTurnFocusChangeParamMismatch = 1 << 4,
	}

	private QUEST_MODE m_questMode = QUEST_MODE.NORMAL;
	private QUEST_EX_MODE m_questExMode = QUEST_EX_MODE.NONE;
	private PVN_EX_MODE m_pvnExMode = PVN_EX_MODE.NONE;

	public void SetQuestMode(QUEST_MODE mode)
	{
		m_questMode = mode;
	}

	public QUEST_MODE GetQuestMode()
	{
		return m_questMode;
	}

	public void SetQuestExMode(QUEST_EX_MODE mode)
	{
		m_questExMode = mode;
	}

	public void SetPvnExMode(PVN_EX_MODE mode)
	{
		m_pvnExMode = mode;
	}

	public PVN_EX_MODE GetPvnExMode()
	{
		return m_pvnExMode;
	}

	public void SetCoop2PMode()
	{
		m_questMode = QUEST_MODE.COOP_2P;
	}

	public void ClearCoop2PMode()
	{
		if(m_questMode == QUEST_MODE.COOP_2P)
		{
			m_questMode = QUEST_MODE.NORMAL;
		}
	}

	public bool IsNormalQuest()
	{
		return m_questMode == QUEST_MODE.NORMAL;
	}

	public bool IsEventQuest()
	{
		return m_questMode == QUEST_MODE.EVENT;
	}

	public bool IsNormalPvn()
	{
		return m_questMode == QUEST_MODE.PVN;
	}

	public bool IsDistinguishedPVN()
	{
		return m_questMode == QUEST_MODE.DISTINGUISHED_PVN;
	}

	public bool IsHighQuizPvn()
	{
		return m_pvnExMode == PVN_EX_MODE.HIGH_QUIZ;
	}

	/// <summary>a battle against other players: the guild's PvN (set as PVN or DISTINGUISHED_PVN by GuildPvN) or the tournament</summary>
	public bool IsTournament()
	{
		return m_questMode == QUEST_MODE.PVN || m_questMode == QUEST_MODE.DISTINGUISHED_PVN || m_questMode == QUEST_MODE.TOURNAMENT;
	}

	public bool IsDefender()
	{
		return m_questMode == QUEST_MODE.DEFENDER;
	}

	/// <summary>大規模レイドでない防衛戦</summary>
	public bool IsNormalDefender()
	{
		return IsDefender() && !IsMassiveRaid();
	}

	/// <summary>大規模レイド</summary>
	public bool IsMassiveRaid()
	{
		return IsDefender() && m_massiveRaidData != null;
	}

	public bool IsSingleRaid()
	{
		return m_questMode == QUEST_MODE.SINGLE_RAID;
	}

	public bool IsSingle3dBattle()
	{
		return m_questMode == QUEST_MODE.SINGLE_RAID;
	}

	public bool IsCoop2P()
	{
		return m_questMode == QUEST_MODE.COOP_2P;
	}

	public bool IsTalkQuest()
	{
		return m_questMode == QUEST_MODE.TALK_QUEST;
	}

	public bool IsEventTalkScript()
	{
		return m_questMode == QUEST_MODE.EVENT_TALK_SCRIPT;
	}

	#endregion

	//--------------------------------------------------------------
	// 持ち回るデータ
	//--------------------------------------------------------------
	#region data

	public delegate void OnFinishedCrystalResourceDownloadDelegate(bool isFinished);
	public delegate void OnFinishedCrystalResourceDownloadByChangeCardDelegate(bool isFinished);
	public delegate void OnRequestPresentListDelegate();

	private static FaderManager.OnFaderCompleteDelegate dzj;
	private List<MultiAnswerQuizData> currentMultiAnswerQuizDataList;

	public CameraAttachObjectController BattleCamAttachObjCtrl;
	public Camera BattleCamera;
	public MemoirsData CurrentMemoirs;
	public int DefenceAutoLoadInterval;
	private bool IS_CHANGE_DECK;
	public bool IsRaidSpeedMode;
	public Texture2D[] RaidAreaIconTex;
	public Texture2D RaidBannerTex;
	public Texture2D[] RaidBossBannerTex;
	public Texture2D[] RaidNPCTex;
	public Texture2D RaidSpEventButtonTex;
	public Texture2D RaidTickerTex;
	public List<ResourceHolder> ResourceHolderAIScriptList = new List<ResourceHolder>();
	public ResourceHolder ResourceHolderAvatarModel;
	public ResourceHolder ResourceHolderBattleMap;
	public ResourceHolder ResourceHolderCameraAnimation;
	public List<ResourceHolder> ResourceHolderEnemyAnimationList;
	public List<ResourceHolder> ResourceHolderEnemyModelList;
	public Dictionary<string, ResourceHolder> ResourceHolderExtraAssetDict;
	public Dictionary<string, ResourceHolder> ResourceHolderRepopAIScriptDict;
	public Dictionary<string, ResourceHolder> ResourceHolderRepopEnemyAnimationDict;
	public Dictionary<string, ResourceHolder> ResourceHolderRepopEnemyModelDict;
	public ResourceHolder ResourceHolderSe;
	public StageData SpecialStageData;
	public Camera UICameraDialog;
	public Color addBGColor;
	private ArrayList areaDataList;
	public string attackMismatchLog;
	private List<BannerData> bannerDataList;
	private Texture2D[] bannerTextureArray;
	public int cacheClearTurn;
	public int cacheContinueCnt;
	private int catMessageIndex;
	private int costOverDeckStatusDownType;
	private AreaData currentAreaData;
	private DifficultyMode currentDifficultyMode;
	public UserStatusData currentHelpUserStatusData;
	public UserCardData currentHelper;
	public JSONObject currentHelperJSONObject;
	public int currentHelperUserId;
	private MassiveRaidEventInfoData.MassiveRaidRoomListData currentMassiveRaidRoomData;
	private Texture2D[] currentPrologueTexutre;
	private QuestData currentQuestData;
	private QuestRetryData currentQuestRetryData;
	private QuestStepData currentQuestStepData;
	private StageData currentStageData;
	private Texture2D[] currentStageNpcTexture;
	private DungeonData currentTowerDungeonData;
	private int currentWorldId;
	public Color defaultAddBGColor;
	public Color defaultMulBGColor;
	public int defenderTotalDamageNum;
	private List<DungeonData> dungeonDataList;
	public string eventBannerAssetName;
	public EVENT_DUNGEON_PLAY_TYPE eventDungeonPlayType;
	private ArrayList eventQuestAreaList;
	public Texture2D eventQuestTopBanner;
	private int eventQuestTopBannerEventDungeonId;
	private int eventQuestTopBannerEventDungeonIdChoice;
	private string eventQuestTopBannerPath;
	private ArrayList eventUserDeckDataList;
	private ArrayList gachaCardDataArrayList;
	private Texture2D[] gachaCardDataTexture;
	private Texture2D[] gachaCardIconTexture;
	private int[] gm_deck_set;
	public int immediateOpenEventDungeonId = -1;
	private bool isGotoInGame;
	private bool isGotoOutGame;
	private bool isJumpFromJournalGacha;
	private bool isJumpFromPrizeBox;
	public bool isPlayedKonyOpening;
	private bool isResumeGame;
	public bool isRetry;
	private SoundManager.BgmParam lastPlayAreaBgmParam;
	private ActScoreEventTop m_ActScoreEventTop;
	private ActScoreEventTopWithRewardItemData m_ActScoreEventTopWithRewardItemData;
	private bool m_AreaClearFlag;
	private DifficultyMode m_AreaClearMode;
	private CollectTreasureEventTop m_CollectTreasureEventTop;
	private int m_CrystalTargetIdx;
	private GachaMenuNew.GACHATAB m_CurrentGachaTab;
	private Dictionary<string, ResourceHolder> m_GachaBGAsset;
	private Dictionary<string, ResourceHolder> m_GachaFree10ShotButtonAsset;
	private GachaNewData m_GachaNewData;
	private List<GachaTabInfoData> m_GachaTabInfoDataList;
	private Dictionary<string, ResourceHolder> m_GrabBagGachaButtonAsset;
	private bool m_IsEvent;
	private bool m_IsFromDeckScene;
	private bool m_IsFromeGachaResult;
	private bool m_IsOpenAreaAfterClear;
	private bool m_IsPlayWithFriend;
	private bool m_IsRaidEvent;
	private Dictionary<string, bool> m_IsquestBannerTap = new Dictionary<string, bool>();
	private int m_MaxPlusStatusBase;
	private Texture2D[] m_NewGachaCrystalCardTexture;
	private Texture2D[] m_NewGachaCrystalCharaTexture;
	private Texture2D m_NewGachaCrystalDiscountIconTexture;
	private int m_NowMRRoomIndex;
	private int m_NowQuestIndex;
	private int m_NowSelectedDeckNo;
	private int m_NowStageIndex;
	private OnFinishedCrystalResourceDownloadByChangeCardDelegate m_OnFinishedCrystalResourceDownloadByChangeCardDelegate;
	private OnFinishedCrystalResourceDownloadDelegate m_OnFinishedCrystalResourceDownloadDelegate;
	private GameManager.OnFinishedEventResourceDownloadByChangeCardDelegate m_OnFinishedEventResourceDownloadByChangeCardDelegate;
	private GameManager.OnFinishedMultiEventResourceDownloadDelegate m_OnFinishedMultiEventResourceDownloadDelegate;
	private AreaData m_OpenAfterClearAreaData;
	private GachaMenuNew.GACHATAB m_PreExeGachaTab;
	private List<QuizOverrideInfo> m_QuizOverrideInfoList;
	private QuizOverrideOption m_QuizOverrideOption;
	public RaidStepData m_RaidStepData;
	private List<GachaEventDisplayData> m_TargetGachaEventDisplayData;
	private List<int> m_TargetGachaEventDisplayIdx;
	private AceKillCountData m_aceKillCountData;
	private ActScoreQuestData m_actScoreQuestData;
	private AddResultDialogData m_addResultDialogData;
	private AdditionalResultUesrStatusData m_addResultUserStatusData;
	private bool m_aleadyLoadQueryData;
	private AreaAwakeFacilityEventData m_areaAwakeFacilityEventData;
	private AwardDataContainer m_awardDataContainer;
	private BattleShipData m_battleShipData;
	private string m_beginnerMissionIconAssetName;
	private int m_beginnerMissionIconAssetVer;
	private CardIdGroupData m_cardIdGroupData;
	private SpecialPanelData[] m_charSpPanelList;
	private SpSupportData[] m_charSpSupportDataList;
	private CollectCoinsScoreData m_collectCoinsScoreData;
	private CollectPieceOfWishQuestData m_collectPieceOfWishQuestData;
	private CollectVariousPieceQuestData m_collectVariousPieceQuestData;
	private CollectionData m_collectionData;
	private int m_completeSubmissionStageId;
	private Texture2D m_coop2pEventTopBannerTexture;
	private string m_coop2pEventTopBannnerPath;
	private int m_coop2pTopBannerEventDungeonId;
	private ArrayList m_coopBrainQuizDataList;
	private ArrayList m_coopMultiQuizDataList;
	private ArrayList m_coopQuizDataList;
	private ArrayList m_coopSpotPictureQuizDataList;
	private ArrayList m_coopYesNoQuizDataList;
	private ArrayList currentEnemyDataList;
	private ArrayList currentQuizDataList;
	private ArrayList m_currentSSQuizInfosList;
	private CutInEffectData m_cutInEffectData;
	private Texture2D[] m_defBanner;
	private DefenceDamageRankingData m_defDamageRankingData;
	public List<DefenceEnemyData> m_defOldEnemyList;
	private DefenceBattleRewardData m_defRewardData;
	public DefenceRoomInfoData m_defRoomInfo;
	private List<CommonIconData> m_defenceIconList;
	private DifficultyPanelData m_difficultyPanelData;
	private EVEQuestData m_eVEQuestData;
	private EndlessBattleData m_endlessBattleData;
	private SpecialPanelData[] m_enemySpPanelList;
	private EvDungeonPointData m_evDungeonPointData;
	private EventResultData m_eveEventResultData;
	private bool m_eventDungeonDisplayNew;
	private EventExpansionSceneData m_eventExpansionSceneData;
	private EventExtentionTopData m_eventExtentionTopData;
	private ArrayList m_eventGachaCardDataList;
	private Texture2D[] m_eventGachaCardDataTexture;
	private EventPictBookData m_eventPictBookData;
	private EventPictBookResultData m_eventPictBookResultData;
	private DataRequestAction.EventPortalAreaData m_eventPortalAreaData;
	private EventPortalData m_eventPortalData;
	private EventPortalPvnData m_eventPortalPvnData;
	private EventRuleBannerData m_eventRuleBannerData;
	private ExGenrePanelData m_exGenrePanelData;
	private string m_firstWorldOpenEffect;
	private int m_firstWorldOpenEffectVersion;
	private FriendTotalNumData m_friendTotalNumData;
	private int m_fromQuestListToRaidBossID;
	private GachaExplainData m_gachaExplainData;
	private bool m_gachaFree;
	private GachaProbInfo m_gachaProbInfo;
	private ArrayList m_gachaUserStatusList;
	private GalleryData m_galleryData;
	private GoldDungeonAcceptReward m_goldDungeonAcceptReward;
	private DataRequestAction.GoldDungeonAreaData m_goldDungeonAreaData;
	private Dictionary<string, ResourceHolder> m_goldDungeonAssets;
	private GoldDungeonBuyProduct m_goldDungeonBuyProduct;
	private GoldDungeonGroupInfo m_GoldDungeonGroupInfo;
	private GoldDungeonGroupList m_goldDungeonGroupList;
	private GoldDungeonProductInfo m_GoldDungeonProductInfo;
	private GuildMasterData m_guildMasterData;
	private string m_helperVersion;
	private HelperData[] m_helpers;
	private IdolCats2Data m_idolCats2Data;
	private IngameRuleData m_ingameRuleData;
	private bool m_isChangeSceneFriendMinFromNotification;
	private bool m_isDownloadingMapResource;
	private bool m_isDownloadingNavigatorResource;
	private bool m_isDownloadingQuizOverrideInfoPanelData;
	private bool m_isDownloadingRaidResource;
	private bool m_isDownloadingSpotPictureQuizImage;
	private bool m_isEnableCustomWorldViewPoint;
	private bool m_isFromQuestListToRaid;
	private bool m_isJumpFromLoginBonusGacha;
	private bool m_isLoading;
	private bool m_isPlayAfterBossStartTalk;
	private bool m_isPlayFriend;
	private bool m_isRematchHost;
	private bool m_isRoomMaker;
	private bool m_isSoftwareReset;
	private KillRewardQuestData m_killRewardData;
	private List<int> m_linkingPanelFinalAttackRatioList;
	private WorldStampLoginBonusData.LoginBonusGachaInfo m_loginBonusGachaData;
	private MarelessReverieFacilityData m_marelessReverieEventData;
	private MassiveRaidData m_massiveRaidData;
	private MassiveRaidEventInfoData m_massiveRaidEventInfoData;
	private MassiveRaidEventTopData m_massiveRaidEventTopData;
	private bool m_missionDisplayClear;
	private bool m_missionDisplayNew;
	private int m_multiEventGachaIndex;
	private bool m_needNotificationRaidMoveFlag;
	private NewQuizPanelData m_newQuizPanelData;
	private HelperData m_nowHelperData;
	private OverKillQuestData m_overKillData;
	private int m_overwriteLimitType;
	private GameManager.SceneState m_prevQuestScene;
	private PvnBestScoreData m_pvnBestScoreData;
	private PvnData m_pvnData;
	private PvnEventEndingTalk m_pvnEndingTalkData;
	private PvnEvData pvnEvData;
	private int[] m_pvnLastRank;
	private ArrayList m_pvnMatchUserDataList;
	private Texture2D[] m_pvnMatchUserTexture;
	private PvnOlyEvData pvnOlyEvData;
	private int m_pvnOlyShopPoint;
	private string m_pvnRankUpComment;
	private QuestStepDialogData m_questStepDialogData;
	public int m_quizCheatCount;
	public string m_quizCheatStr;
	private QuizGenrePanelData m_quizGenrePanelData;
	private List<CardData> m_raidAdditionalRewardCardList;
	private bool m_raidAgainFlag;
	private RaidRoomData m_raidAreaRoomDataDeckJump;
	private Texture2D m_raidBannerTexture { get { return m_texRaidTotalBanner; } }
	private UserStatusData m_raidBattleUserStatudData;
	private RaidBossInfo m_raidBossInfo;
	private QuestData m_raidQuest;
	private RaidRoomListData m_raidRoomListData;
	private int m_raidSkillCommonAssetVerId;
	private RaidSubmissionResultReceiveData m_raidSmResultRecvData;
	private RaidRoomData m_raidRematchRoomData;
	private RepopEnemyData m_repopEnemyData;
	private ResourceHolder m_resourceHolderAreaBG;
	private ResourceHolder m_resourceHolderPortalMapModel;
	private Texture2D[] resultCardTextures;
	private RevivalEffectData m_revivalEffectData;
	private RevivalEnemyData m_revivalEnemyData;
	private RewardAdData m_rewardAdData;
	private ResultAdImages m_rewardAdImages;
	private ScoreAttackQuestData m_scoreAttackData;
	private int m_selectBossID;
	private int m_selectEnemyID;
	private bool m_showMaterialHasNum;
	private Single3dBattleData m_single3dBattleData;
	private int m_singleQuestPercentageAttackBase;
	private ResourceHolder m_singleRaidPanelAsset;
	private int m_singleRaidPercentageAttackBase;
	private SpQuizData m_spQuizData;
	private SpecialPanelData m_specialPanelData;
	private TipsData m_specialTipsData;
	private int m_submissionClearIndex = -1;
	private bool m_submissionPostFlag;
	private SubmissionReceiveData m_submissionRecvData;
	private TalkInBattleData m_talkInBattleData;
	private Texture2D m_texPvnEvBanner;
	private Texture2D m_texPvnEvLogoBanner;
	private Texture2D m_texPvnEvOBanner;
	private Texture2D m_texPvnEvPresentBanner;
	private Texture2D m_texPvnEvTeamPresent;
	private Texture2D m_texPvnEvTotalBanner;
	private Texture2D m_texRaidTotalBanner;
	private TimeAttackQuestData m_timeattackData;
	private Texture2D m_topBannerTexture;
	private TowerDungeonData m_towerDungeonData;
	private TowerDungeonFloorData m_towerDungeonFloorData;
	private List<TreasureBoxData> m_treasureBoxList;
	private bool m_triumphBossSEOff;
	private bool m_triumphNormalSEOff;
	private TurnStartActionData m_turnStartActionData;
	private List<QueryDataBase> m_urlSchemeFriendFollowQueryDataList;
	private UserExAwakeInfo m_userExAwakeInfo;
	private List<SingleQteData> m_wholeSingleQteList;
	private WizQuizData m_wizQuizData;
	private WizQuizResult m_wizQuizResult;
	private WizQuizStatus m_wizQuizStatus;
	private SoundManager.BgmParam m_worldBGMParam;
	private string m_worldContestButtonIconName;
	private int m_worldContestId;
	private WorldDownloadInfo m_worldDownloadInfo = new WorldDownloadInfo();
	private Queue<WorldStampLoginBonusData> m_worldStampLoginBonusDataQueue;
	private float m_worldViewPointX;
	private int mainDeckNo;
	private int maxDeckNum;
	public string maxHPMismatchLog;
	private List<MemoirsData> memoirsList;
	public JSONObject missionStatusJson;
	public Color mulBGColor;
	private AreaData nextAreaData;
	private int nextWorldId;
	private OnRequestPresentListDelegate onRequestPresentListDelegate;
	private bool onlyTalkQuestClearPresent;
	private int presentFilterTotal;
	private ArrayList presentList;
	private int presentNum;
	private int presentPageMax;
	private List<Texture2D> presentTexture;
	private ArrayList presentTextureIndex;
	private int present_page;
	private PrizeBoxData prizeBoxData;
	private PvnEvResultData pvnEvResultData;
	private PvnOlyConsts.Medal pvnLastGetMedal;
	private ArrayList pvnMatchUserResultDataList;
	private PvnUserResultData pvnUserResultData;
	private SceneState questButtonScene;
	private ArrayList questDataList;
	private ArrayList questLevelUp;
	private RewardData questReward;
	private GameObject questRewardExplain;
	public string questStatusCorrectNum;
	public string questStatusExcelentNum;
	public string quizStatusLogMismatchLog;
	public int raidSkillCommonAssetVerId;
	public int reOpenEventDungeonIndex = -1;
	private List<SerialData> serialDataList;
	public string spesialSkillTurnFocusMismatchLog;
	public string spesialSkillTurnMismatchLog;
	private int stageClearIndex = -1;
	private bool stageClearIsSkip;
	private DifficultyMode stageClearMode;
	private string stageClearTalkImg;
	private string stageClearTalkSE;
	private string stageClearTalkSound;
	private string stageClearTalkText;
	private Texture2D[] stageClearTexture;
	private int stageClearUiType;
	private StageData[] stageDataList;
	private int stokLeaderAttr;
	private Texture2D stokLeaderSmallTexture;
	public JSONObject subMissionJson;
	public JSONObject subMissionStatusJson;
	private List<TalkScriptData> talkScriptList;
	private TravelJournalWeeklyGachaData travelJournalWeeklyGachaData;
	private ArrayList tutorialChoosingCardList;
	private Texture2D[] tutorialChoosingCardTexture;
	private ArrayList userDeckDataList;
	private ArrayList userDeckQuestStart;
	private DifficultyMode userDifficultyMode;
	private bool userDifficultyModeCached;
	private UserDeckData[][] userMultiDeckData;
	private List<WorldItemShopData> worldItemShopDataList;
	private List<WorldObjectBannerData> worldObjectBannerDataList;
	private List<WorldWebViewIconData> worldWebViewIconDataList;

	#endregion

	//--------------------------------------------------------------
	// デッキ画面から戻る時のデータ
	//--------------------------------------------------------------
	#region back_from_deck

	/// <summary>デッキ画面へ移る前のシーン</summary>
	public enum PreviousScene
	{
		PreviousSceneNone = 0,
		PreviousSceneQuest,
		PreviousSceneRaid,
		PreviousSceneEventPortal,
		PreviousSceneTournament,
		PreviousSceneTowerDungeon,
	}

	private PreviousScene m_PreviousScene = PreviousScene.PreviousSceneNone;

	/// <summary>
	/// デッキ画面から戻るためのデータを消す.
	/// </summary>
	public void ResetBackFromDeckData()
	{
		m_IsFromDeckScene = false;
		m_PreviousScene = PreviousScene.PreviousSceneNone;
		m_NowSelectedDeckNo = 0;
		m_NowStageIndex = 0;
		m_NowQuestIndex = 0;
		m_NowMRRoomIndex = 0;
		m_IsEvent = false;
	}

	#endregion

	//--------------------------------------------------------------
	// デッキのカード画像(小)
	//--------------------------------------------------------------
	#region deck_texture

	/// <summary>
	/// デッキ番号のカード一覧.
	/// </summary>
	public UserDeckData[] GetUserDeck(int deckNo)
	{
		if(userMultiDeckData == null || deckNo < 0 || deckNo >= userMultiDeckData.Length)
		{
			return null;
		}
		return userMultiDeckData[deckNo];
	}

	/// <summary>
	/// 全デッキのリーダーカードの画像(小)を読み込む.
	/// </summary>
	public void LoadUserDeckSmallTexturesOfLeaderCards(System.Action onComplete)
	{
		List<UserDeckData> cards = new List<UserDeckData>();
		if(userMultiDeckData != null)
		{
			foreach(UserDeckData[] deck in userMultiDeckData)
			{
				if(deck != null && deck.Length > 0 && deck[0] != null)
				{
					cards.Add(deck[0]);
				}
			}
		}
		LoadUserDeckSmallTextures(cards, onComplete);
	}

	/// <summary>
	/// 全デッキの全カードの画像(小)を読み込む.
	/// </summary>
	public void LoadAllUserDeckSmallTextures(System.Action onComplete)
	{
		List<UserDeckData> cards = new List<UserDeckData>();
		if(userMultiDeckData != null)
		{
			foreach(UserDeckData[] deck in userMultiDeckData)
			{
				if(deck == null)
				{
					continue;
				}
				foreach(UserDeckData card in deck)
				{
					if(card != null)
					{
						cards.Add(card);
					}
				}
			}
		}
		LoadUserDeckSmallTextures(cards, onComplete);
	}

	/// <summary>
	/// リーダー以外のカードの画像(小)を解放する.
	/// </summary>
	public void ReleaseUserDeckSmallTextureExceptLeaderCard()
	{
		if(userMultiDeckData == null)
		{
			return;
		}
		foreach(UserDeckData[] deck in userMultiDeckData)
		{
			if(deck == null)
			{
				continue;
			}
			for(int i = 1; i < deck.Length; i++)
			{
				if(deck[i] != null)
				{
					Utils.DestroyTexture(ref deck[i].smallTexture);
				}
			}
		}
	}

	private void LoadUserDeckSmallTextures(List<UserDeckData> cards, System.Action onComplete)
	{
		List<UserDeckData> targets = new List<UserDeckData>();
		List<string> paths = new List<string>();
		foreach(UserDeckData card in cards)
		{
			if(card.smallTexture == null && !string.IsNullOrEmpty(card.smallImg))
			{
				targets.Add(card);
				paths.Add(Utils.GetCardIconPath(card.smallImg));
			}
		}
		if(paths.Count <= 0)
		{
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] textures) => {
			if(result < 0 || textures == null)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
					{
						if(_result == DialogManager.RESULT_NO)
							ChangeScene(SceneState.FATAL);
						else
							LoadUserDeckSmallTextures(cards, onComplete);
					}
				);
				return;
			}
			for(int i = 0; i < targets.Count && i < textures.Length; i++)
			{
				targets[i].setTextureBySizeType(textures[i], 0);
			}
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}

	#endregion

	//--------------------------------------------------------------
	// データの出し入れ
	//--------------------------------------------------------------
	#region accessor

	public void SetCurrentMultiAnswerQuizDataList(MultiAnswerQuizData[] data)
	{
		currentMultiAnswerQuizDataList = (data != null) ? new List<MultiAnswerQuizData>(data) : null;
	}

	public List<MultiAnswerQuizData> GetCurrentMultiAnswerQuizDataList()
	{
		return currentMultiAnswerQuizDataList;
	}

	public ActScoreQuestData GetActScoreQuestData()
	{
		return m_actScoreQuestData;
	}

	public AddResultDialogData GetAddResultDialogData()
	{
		return m_addResultDialogData;
	}

	public void SetAddResultDialogData(AddResultDialogData data)
	{
		m_addResultDialogData = data;
	}

	public AdditionalResultUesrStatusData GetAdditionalResultUesrStatusData()
	{
		return m_addResultUserStatusData;
	}

	public AwardDataContainer GetAwardDataContainer()
	{
		return m_awardDataContainer;
	}

	public void SetAwardDataContainer(AwardDataContainer data)
	{
		m_awardDataContainer = data;
	}

	public string GetBeginnerMissionIconAssetName()
	{
		return m_beginnerMissionIconAssetName;
	}

	public void SetBeginnerMissionIconAssetName(string data)
	{
		m_beginnerMissionIconAssetName = data;
	}

	public CollectionData GetCollectionData()
	{
		return m_collectionData;
	}

	public void SetCollectionData(CollectionData data)
	{
		m_collectionData = data;
	}

	public ArrayList GetCoopBrainQuizDataList()
	{
		return m_coopBrainQuizDataList;
	}

	public void SetCoopBrainQuizDataList(ArrayList data)
	{
		m_coopBrainQuizDataList = data;
	}

	public ArrayList GetCoopMultiQuizDataList()
	{
		return m_coopMultiQuizDataList;
	}

	public void SetCoopMultiQuizDataList(ArrayList data)
	{
		m_coopMultiQuizDataList = data;
	}

	public ArrayList GetCoopQuizDataList()
	{
		return m_coopQuizDataList;
	}

	public void SetCoopQuizDataList(ArrayList data)
	{
		m_coopQuizDataList = data;
	}

	public ArrayList GetCoopSpotPictureQuizDataList()
	{
		return m_coopSpotPictureQuizDataList;
	}

	public void SetCoopSpotPictureQuizDataList(ArrayList data)
	{
		m_coopSpotPictureQuizDataList = data;
	}

	public ArrayList GetCoopYesNoQuizDataList()
	{
		return m_coopYesNoQuizDataList;
	}

	public void SetCoopYesNoQuizDataList(ArrayList data)
	{
		m_coopYesNoQuizDataList = data;
	}

	public ArrayList GetCurrentEnemyDataList()
	{
		return currentEnemyDataList;
	}

	public ArrayList GetCurrentQuizDataList()
	{
		return currentQuizDataList;
	}

	public void SetCurrentQuizDataList(ArrayList data)
	{
		currentQuizDataList = data;
	}

	public DefenceDamageRankingData GetDefDamageRankingData()
	{
		return m_defDamageRankingData;
	}

	public DefenceBattleRewardData GetDefResultData()
	{
		return m_defRewardData;
	}

	public EVEQuestData GetEVEEventQuestData()
	{
		return m_eVEQuestData;
	}

	public Consts.EVENT_DUNGEON_PLAY_TYPE GetEventDungeonPlayType()
	{
		return (Consts.EVENT_DUNGEON_PLAY_TYPE)eventDungeonPlayType;
	}

	public EventExpansionSceneData GetEventExpansionSceneData()
	{
		return m_eventExpansionSceneData;
	}

	public void SetEventExpansionSceneData(EventExpansionSceneData data)
	{
		m_eventExpansionSceneData = data;
	}

	public ArrayList GetEventGachaCardDataList()
	{
		return m_eventGachaCardDataList;
	}

	public Texture2D[] GetEventGachaCardDataTexture()
	{
		return m_eventGachaCardDataTexture;
	}

	public DataRequestAction.EventPortalAreaData GetEventPortalAreaData()
	{
		return m_eventPortalAreaData;
	}

	public void SetEventPortalAreaData(DataRequestAction.EventPortalAreaData data)
	{
		m_eventPortalAreaData = data;
	}

	public EventPortalPvnData GetEventPortalPvnData()
	{
		return m_eventPortalPvnData;
	}

	public void SetEventPortalPvnData(EventPortalPvnData data)
	{
		m_eventPortalPvnData = data;
	}

	public FriendTotalNumData GetFriendTotalNumData()
	{
		return m_friendTotalNumData;
	}

	public void SetFriendTotalNumData(FriendTotalNumData data)
	{
		m_friendTotalNumData = data;
	}

	public GachaExplainData GetGachaExplainData()
	{
		return m_gachaExplainData;
	}

	public GachaProbInfo GetGachaProbInfo()
	{
		return m_gachaProbInfo;
	}

	public GalleryData GetGalleryData()
	{
		return m_galleryData;
	}

	public void SetGalleryData(GalleryData data)
	{
		m_galleryData = data;
	}

	public DataRequestAction.GoldDungeonAreaData GetGoldDungeonAreaData()
	{
		return m_goldDungeonAreaData;
	}

	public Dictionary<string, ResourceHolder> GetGoldDungeonAssets()
	{
		return m_goldDungeonAssets;
	}

	public GoldDungeonGroupList GetGoldDungeonGroupList()
	{
		return m_goldDungeonGroupList;
	}

	public void SetGoldDungeonGroupList(GoldDungeonGroupList data)
	{
		m_goldDungeonGroupList = data;
	}

	public GoldDungeonProductInfo GetGoldDungeonProductInfo()
	{
		return m_GoldDungeonProductInfo;
	}

	public void SetGoldDungeonProductInfo(GoldDungeonProductInfo data)
	{
		m_GoldDungeonProductInfo = data;
	}

	public GuildMasterData GetGuildMasterData()
	{
		return m_guildMasterData;
	}

	public HelperData[] GetHelpers()
	{
		return m_helpers;
	}

	public void SetHelpers(HelperData[] data)
	{
		m_helpers = data;
	}

	public IdolCats2Data GetIdolCats2Data()
	{
		return m_idolCats2Data;
	}

	public void SetIdolCats2Data(IdolCats2Data data)
	{
		m_idolCats2Data = data;
	}

	public bool GetIsJumpFromJournalGacha()
	{
		return isJumpFromJournalGacha;
	}

	public void SetIsJumpFromJournalGacha(bool data)
	{
		isJumpFromJournalGacha = data;
	}

	public bool GetIsJumpFromLoginBonusGacha()
	{
		return m_isJumpFromLoginBonusGacha;
	}

	public void SetIsJumpFromLoginBonusGacha(bool data)
	{
		m_isJumpFromLoginBonusGacha = data;
	}

	public bool GetIsJumpFromPrizeBox()
	{
		return isJumpFromPrizeBox;
	}

	public void SetIsJumpFromPrizeBox(bool data)
	{
		isJumpFromPrizeBox = data;
	}

	public bool GetIsPlayFriend()
	{
		return m_isPlayFriend;
	}

	public bool GetIsRoomMaker()
	{
		return m_isRoomMaker;
	}

	public List<int> GetLinkingPanelFinalAttackRatioList()
	{
		return m_linkingPanelFinalAttackRatioList;
	}

	public void SetLinkingPanelFinalAttackRatioList(List<int> data)
	{
		m_linkingPanelFinalAttackRatioList = data;
	}

	public int GetPresentFilterTotal()
	{
		return presentFilterTotal;
	}

	public ArrayList GetPresentList()
	{
		return presentList;
	}

	public int GetPresentNum()
	{
		return presentNum;
	}

	public int GetPresentPageMax()
	{
		return presentPageMax;
	}

	public List<Texture2D> GetPresentTexture()
	{
		return presentTexture;
	}

	public PvnData GetPvnData()
	{
		return m_pvnData;
	}

	public PvnEventEndingTalk GetPvnEndingTalkData()
	{
		return m_pvnEndingTalkData;
	}

	public PvnEvData GetPvnEvData()
	{
		return pvnEvData;
	}

	public PvnOlyConsts.Medal GetPvnLastGetMedal()
	{
		return pvnLastGetMedal;
	}

	public void SetPvnLastGetMedal(PvnOlyConsts.Medal data)
	{
		pvnLastGetMedal = data;
	}

	public int[] GetPvnLastRank()
	{
		return m_pvnLastRank;
	}

	public ArrayList GetPvnMatchUserDataList()
	{
		return m_pvnMatchUserDataList;
	}

	public void SetPvnMatchUserDataList(ArrayList data)
	{
		m_pvnMatchUserDataList = data;
	}

	public Texture2D[] GetPvnMatchUserTexture()
	{
		return m_pvnMatchUserTexture;
	}

	public void SetPvnMatchUserTexture(Texture2D[] data)
	{
		m_pvnMatchUserTexture = data;
	}

	public PvnOlyEvData GetPvnOlyEvData()
	{
		return pvnOlyEvData;
	}

	public string GetPvnRankUpComment()
	{
		return m_pvnRankUpComment;
	}

	public void SetPvnRankUpComment(string data)
	{
		m_pvnRankUpComment = data;
	}

	public PvnEvResultData GetPvnResultData()
	{
		return pvnEvResultData;
	}

	public RaidRoomData GetRaidAreaRoomDataDeckJump()
	{
		return m_raidAreaRoomDataDeckJump;
	}

	public RaidBossInfo GetRaidBossInfo()
	{
		return m_raidBossInfo;
	}

	public RaidRoomListData GetRaidRoomListData()
	{
		return m_raidRoomListData;
	}

	public RaidSubmissionResultReceiveData GetRaidSubmissionResultReceiveData()
	{
		return m_raidSmResultRecvData;
	}

	public ResourceHolder GetResourceHolderAreaBG()
	{
		return m_resourceHolderAreaBG;
	}

	public ResourceHolder GetResourceHolderPortalMapModel()
	{
		return m_resourceHolderPortalMapModel;
	}

	public Texture2D[] GetResultCardTextures()
	{
		return resultCardTextures;
	}

	public void SetResultCardTextures(Texture2D[] data)
	{
		resultCardTextures = data;
	}

	public int GetSelectBossID()
	{
		return m_selectBossID;
	}

	public int GetSelectEnemyID()
	{
		return m_selectEnemyID;
	}

	public List<SerialData> GetSerialDataList()
	{
		return serialDataList;
	}

	public bool GetShowMaterialHasNum()
	{
		return m_showMaterialHasNum;
	}

	public void SetShowMaterialHasNum(bool data)
	{
		m_showMaterialHasNum = data;
	}

	public int GetSubmissionClearIndex()
	{
		return m_submissionClearIndex;
	}

	public void SetSubmissionClearIndex(int data)
	{
		m_submissionClearIndex = data;
	}

	public WizQuizStatus GetWizQuizStatus()
	{
		return m_wizQuizStatus;
	}

	public void SetWizQuizStatus(WizQuizStatus data)
	{
		m_wizQuizStatus = data;
	}

	public void SetBeginnerMissionIconAssetVer(int data)
	{
		m_beginnerMissionIconAssetVer = data;
	}

	public void SetCurrentSSQuizInfosList(ArrayList data)
	{
		m_currentSSQuizInfosList = data;
	}

	public void SetDefenceIconList(List<CommonIconData> data)
	{
		m_defenceIconList = data;
	}

	public void SetEVEQuestData(EVEQuestData data)
	{
		m_eVEQuestData = data;
	}

	public void SetEventDungeonDisplayNew(bool data)
	{
		m_eventDungeonDisplayNew = data;
	}

	public void SetEventPortalData(EventPortalData data)
	{
		m_eventPortalData = data;
	}

	public void SetGachaFree(bool data)
	{
		m_gachaFree = data;
	}

	public void SetGachaUserStatusList(ArrayList data)
	{
		m_gachaUserStatusList = data;
	}

	public GoldDungeonAcceptReward GetGoldDungeonAcceptReward()
	{
		return m_goldDungeonAcceptReward;
	}

	public void SetGoldDungeonAcceptReward(GoldDungeonAcceptReward data)
	{
		m_goldDungeonAcceptReward = data;
	}

	public GoldDungeonBuyProduct GetGoldDungeonBuyProduct()
	{
		return m_goldDungeonBuyProduct;
	}

	public void SetGoldDungeonBuyProduct(GoldDungeonBuyProduct data)
	{
		m_goldDungeonBuyProduct = data;
	}

	public GoldDungeonGroupInfo GetGoldDungeonGroupInfo()
	{
		return m_GoldDungeonGroupInfo;
	}

	public void SetGoldDungeonGroupInfo(GoldDungeonGroupInfo data)
	{
		m_GoldDungeonGroupInfo = data;
	}

	public void SetHelperVersion(string data)
	{
		m_helperVersion = data;
	}

	public void SetMissionDisplayClear(bool data)
	{
		m_missionDisplayClear = data;
	}

	public void SetMissionDisplayNew(bool data)
	{
		m_missionDisplayNew = data;
	}

	public void SetPrevQuestScene(GameManager.SceneState data)
	{
		m_prevQuestScene = data;
	}

	public void SetPvnBestScoreData(PvnBestScoreData data)
	{
		m_pvnBestScoreData = data;
	}

	public void SetPvnOlyShopPoint(int data)
	{
		m_pvnOlyShopPoint = data;
	}

	public void SetRaidAdditionalRewardCardList(List<CardData> data)
	{
		m_raidAdditionalRewardCardList = data;
	}

	public void SetRaidAgainFlag(bool data)
	{
		m_raidAgainFlag = data;
	}

	public void SetRematchRoomData(RaidRoomData data)
	{
		m_raidRematchRoomData = data;
	}

	public void SetTopBannerTexture(Texture2D data)
	{
		m_topBannerTexture = data;
	}

	public void SetTowerDungeonData(TowerDungeonData data)
	{
		m_towerDungeonData = data;
	}

	public WizQuizData GetWizQuizData()
	{
		return m_wizQuizData;
	}

	public void SetWizQuizData(WizQuizData data)
	{
		m_wizQuizData = data;
	}

	public WizQuizResult GetWizQuizResult()
	{
		return m_wizQuizResult;
	}

	public void SetWizQuizResult(WizQuizResult data)
	{
		m_wizQuizResult = data;
	}

	public void SetWorldStampLoginBonusDataQueue(Queue<WorldStampLoginBonusData> data)
	{
		m_worldStampLoginBonusDataQueue = data;
	}

	#endregion
}
