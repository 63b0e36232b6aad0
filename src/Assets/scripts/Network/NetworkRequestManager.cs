/*
 * Acts as the single client-side entry point for server requests. Each request method records an
 * ongoing status, keeps the caller's callback in a field, builds a network action with its post
 * data, and runs the action's wait as an IteratorTasks Task coroutine on the MonoBehaviour host
 * that GetInstance binds. A transport error is caught in the task's OnComplete, turned into a
 * status code by ExceptionHandler, and reported through the stored callback with empty placeholder
 * data. A successful reply arrives through the matching receive method, which invokes and clears
 * the callback and marks the status as received. isConnecting reads these status fields together
 * with the list of registered actions to tell whether any request is still in flight.
 */
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;
using UnityEngine;

public partial class NetworkRequestManager {
    /// <summary>
    /// Lifecycle values for the per-request status fields below. A request method resets its field
    /// to 0, sets it to 1 around the start of its coroutine, and the receive side sets it to 2.
    /// isConnecting tests only for 1.
    /// </summary>
    public const int NETWORKREQUESTSTATUS_INIT = 0;
    public const int NETWORKREQUESTSTATUS_ONGOING = 1;
    public const int NETWORKREQUESTSTATUS_RECIEVED = 2;
    /// <summary>
    /// These carry the same numbers 0, 1 and 2 as the three constants above, so comparing a status
    /// against either name gives the same result.
    /// </summary>
    public const int NETWORKREQUESTSTATUS_ACCEPTED = 0;
    public const int NETWORKREQUESTSTATUS_REQUESTED = 1;
    public const int NETWORKREQUESTSTATUS_REQUESTEND = 2;
    /// <summary>
    /// Step codes 0 to 2. They share their numbers with the request status values, so a bare int
    /// alone does not tell which set it belongs to.
    /// </summary>
    public const int STATUS_CONNECTING = 0;
    public const int STATUS_PERPARING = 1;
    public const int STATUS_WRITE_DATA = 2;
    /// <summary>
    /// Failure codes are all negative, which keeps them apart from the non-negative lifecycle
    /// values. ReceiveTowerDungeonData relies on this split when it stores data only for a result
    /// of 0 or more.
    /// </summary>
    public const int NETWORKREQUESTSTATUS_SYSTEMERROR = -50000;
    public const int NETWORKREQUESTSTATUS_NULL_EXCEPTION = -50001;
    public const int NETWORKREQUESTSTATUS_CONNECTION_EXCEPTION = -50002;
    public const int NETWORKREQUESTSTATUS_CHECKSUMERROR_EXCEPTION = -50003;
    public const int NETWORKREQUESTSTATUS_VERSIONERROR = -60000;
    public const int NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR = -70000;
    public const int NETWORKREQUESTSTATUS_DECRYPTIONERROR = -80000;
    public const int NETWORKREQUESTSTATUS_TIMEOUT = -100000;
    /// <summary>
    /// Image size selectors re-exported from RequestImageAction, so callers can pick a size through
    /// this class. Their values follow whatever that class defines.
    /// </summary>
    public const int IMAGETYPE_SMALL = RequestImageAction.IMG_SMALL;
    public const int IMAGETYPE_MIDDLE = RequestImageAction.IMG_MIDDLE;
    public const int IMAGETYPE_BIG = RequestImageAction.IMG_BIG;
    public const int IMAGETYPE_MIDDLE2 = RequestImageAction.IMG_MIDDLE2;
    /// <summary>
    /// Aliases of UsingCrystalAction's continue action codes: one for the plain continue and one
    /// for the raid variant.
    /// </summary>
    public const int ACTION_CONTINUE_BEGIN = UsingCrystalAction.ACTION_CONTINUE;
    public const int ACTION_DEF2_CONTINUE_BEGIN = UsingCrystalAction.ACTION_RAID_CONTINUE;
    /// <summary>
    /// The raid quest id key reuses AbstractNetworkAction's event quest id key, so the two
    /// parameter names cannot drift apart.
    /// </summary>
    private const string RAID_QUEST_ID = AbstractNetworkAction.POSRDATA_EVENTQUESTID;
    private const string RAID_CHANGE_DECK = "isChangeDeck";

    // 通信アクションの状態
    public enum MANAGER_QUEST_STATUS {
        REQUEST_PROCESSING = 1,
        END = 2,
    }

    // ダンジョン画像の取得数
    public class DungeonTextureCount {
        public int retrievedCount;
        public int index;
    }

    // 追加Tips (AdditionalTipsActionで取得したもの)
    public static class TipsCommon {
        /// <summary>
        /// Static, so the stored tips outlive any particular use of the manager. AddTips only
        /// appends: adding the same list twice stores every entry twice.
        /// </summary>
        private static List<TipsData> m_tipsList = new List<TipsData>();

        /// <summary>
        /// List.AddRange throws ArgumentNullException for a null tipsList, so callers must pass a
        /// list, even an empty one.
        /// </summary>
        public static void AddTips(List<TipsData> tipsList) {
            m_tipsList.AddRange(tipsList);
        }

        /// <summary>
        /// FindAll builds a new List on each call, so callers can change the result without
        /// touching the stored tips. For example, three stored tips of which two contain an image
        /// yield a two-element list, and an empty store yields an empty list, not null.
        /// </summary>
        public static IEnumerable<TipsData> GetImageContainTipsList() {
            return m_tipsList.FindAll(tips => tips.ContainsImg());
        }
    }

    /// <summary>
    /// Created on the first GetInstance call and returned from then on.
    /// </summary>
    private static NetworkRequestManager manager;
    /// <summary>
    /// Not a GameObject despite the name: it is the MonoBehaviour whose StartCoroutine runs the
    /// request tasks. GetInstance takes it from the BattleDataManager singleton.
    /// </summary>
    private static MonoBehaviour gameObject;
    /// <summary>
    /// Actions registered through AddAction. While this list has any entry, isConnecting reports
    /// true, so each added action has to be removed once it is done.
    /// </summary>
    private List<AbstractNetworkAction> m_ActionList = new List<AbstractNetworkAction>();

    /// <summary>
    /// One status per request kind. Each holds 0, 1, 2, or the value ExceptionHandler returned
    /// after a transport error. isConnecting treats only 1 as busy, so a field left at an error
    /// value counts as idle.
    /// </summary>
    private int authQuizAccountStatus;
    private int changeQuizAccountStatus;
    private int checkContinueStatus;
    private int checkPurchaseStatus;
    private int checkRegisteredStatus;
    private int createQuizAccountStatus;
    private int getNewGamePlusStatus;
    private int googleAuthForIosStatus;
    private int m_requestRaidValidatePublicRoomStatus;
    private int newGamePlusStatus;
    private int parentalPasswordStatus;
    private int registerUserStatus;
    /// <summary>
    /// Being static, this status is shared by every NetworkRequestManager object and can be read or
    /// set by other classes without going through GetInstance.
    /// </summary>
    public static int requestAddFollowUserStatus;
    private int requestAdditionalQuizStatus;
    private int requestAreaAwakeFacilityDataStatus;
    private int requestAreaDataListStatus;
    private int requestAreaEventPictBookSatus;
    private int requestAreaTextureListStatus;
    private int requestAtlasVersionDataStatus;
    private int requestBattleLogSendStatus;
    public static int requestBattleStatus;
    private int requestBeginnerMissionCompRewardStatus;
    private int requestBeginnerMissionDataStatus;
    public static int requestCardCompoStatus;
    public static int requestCardDecompoDstStatus;
    public static int requestCardDecompoStatus;
    public static int requestCardDetachExAwakeStatus;
    public static int requestCardEvolveHintStatus;
    public static int requestCardEvolveStatus;
    private int requestCardNewTagUpdateStatus;
    private int requestCardResetManaStatus;
    public static int requestCardSellStatus;
    public static int requestCardWarehouseDrawStatus;
    public static int requestCardWarehouseStatus;
    private int requestClearDeckPostFavoriteStatus;
    private int requestClearDeckPostStatus;
    private int requestCommonStatus;
    private int requestDefenderQuestDataStatus;
    public static int requestDeleteFollowerUserStatus;
    public static int requestDeleteFollowUserStatus;
    private int requestDieEventStatus;
    private int requestDownloadGachaBadgeStatus;
    private int requestDownloadRaidBadgeStatus;
    private int requestDungeonTextureListForCheckerStatus;
    private int requestDungeonTextureListStatus;
    private int requestEditDeckExAwakeEquipStatus;
    private int requestEditDeckExAwakeSupporterEquipStatus;
    private int requestEnemyImageStatus;
    private int requestEVEEventStatus;
    private int requestEventDungeonPrologTalkScriptStatus;
    private int requestEventDungeonStepStatus;
    private int requestEventDungeonTalkScriptStatus;
    private int requestEventExpansionSceneStatus;
    private int requestEventShopInfoStatus;
    private int requestEvolMapStatus;
    private int requestFavoriteClearDeckStatus;
    private int requestFollowerFollowingNumStatus;
    private int requestFriendCandidateByInviteCodeStatus;
    private int requestFriendCandidateByLevelStatus;
    private int requestFriendCandidateByNameStatus;
    private int requestFriendDetailStatus;
    private int requestFriendFollowStatus;
    private int requestFriendMutualFollowStatus;
    private int requestGachaDataListStatus;
    private int requestGachaExeStatus;
    private int requestGeneratePrizeBoxPointStatus;
    private int requestGoodGenreQuizStatus;
    private int requestGrowUpAvatarDataStatus;
    private int requestGrowUpCharacterDataStatus;
    private int requestGuildInfoStatus;
    private int requestGuildMasterImageStatus;
    private int requestImageStatus;
    private int requestImproveAreaAwakeFacilityDataStatus;
    private int requestListEventDungeonStatus;
    private int requestListEventStatus;
    public static int requestListFollowerStatus;
    public static int requestListFollowingStatus;
    private int requestListMemoirsStatus;
    private int requestListMemoirsTalkDataStatus;
    private int requestListMessageSendFriendStatus;
    private int requestListMessageStatus;
    private int requestListMessageUserStatus;
    private int requestListPurchaseItemStatus;
    private int requestListTalkQuestDataStatus;
    private int requestLoginQuizDataStatus;
    private int requestLoginQuizImageStatus;
    private int requestLoginQuizResultDataStatus;
    private int requestLoginQuizRewardStatus;
    private int requestMassiveRaidBattleInfoStatus;
    private int requestMassiveRaidHistoryStatus;
    private int requestMassiveRaidReinforcementStatus;
    private int requestMaterialBoxPutInStatus;
    private int requestMissionGetRewardStatus;
    private int requestMissionListStatus;
    private int requestNewHashStatus;
    private int requestNewPictBookCardListStatus;
    public static int requestNoErrorImageStatus;
    private int requestNotificationRegistrationStatus;
    private int requestOpenPrizeBoxStatus;
    private int requestPictBookCardListStatus;
    private int requestPictBookRewardStatus;
    private int requestPrizeBoxStatus;
    private int requestPurchasedEventItemStatus;
    private int requestPurchaseLockStateStatus;
    private int requestPvnEventHistoryStatus;
    private int requestPvnEventRankingStatus;
    private int requestPvnGetQuestStatus;
    private int requestPvnLogSendStatus;
    private int requestPvnLoseSendStatus;
    private int requestPvnMatchUserStatus;
    private int requestPvnStepStatus;
    private int requestQuestDataListStatus;
    private int requestQuestStepDataStatus;
    private int requestRaidAnimEventStatus;
    private int requestRaidAreaDataStatus;
    private int requestRaidBossInfoStatus;
    private int requestRaidCheckerStatus;
    private int requestRaidCloseRoomStatus;
    private int requestRaidCreateRoomStatus;
    private int requestRaidFirstSaveStatus;
    private int requestRaidJoinRoomStatus;
    private int requestRaidLockRoomStatus;
    private int requestRaidPortalAgainStatus;
    private int requestRaidPortalStatus;
    private int requestRaidRankingStatus;
    private int requestRaidReconnectStatus;
    private int requestRaidResultStatus;
    private int requestRaidRoomInfoStatus;
    private int requestRaidRoomListStatus;
    private int requestRaidSaveLoadStatus;
    private int requestRaidShoutNewInfoStatus;
    private int requestRaidSpEventButtonInfoStatus;
    private int requestRaidStepStatus;
    private int requestRaidTalkStatus;
    private int requestReserveCardListStatus;
    private int requestResetPrizeBoxStatus;
    private int requestSendGreetingStatus;
    private int requestSendInputSerialStatus;
    private int requestSendMessageStatus;
    private int requestSendSerialListStatus;
    private int requestSetReserveCardStatus;
    private int requestSetSupportSkillStatus;
    private int requestStageDataListStatus;
    private int requestStampGetStatus;
    public static int requestTipsDownloadStatus;
    public static int requestTipsImageStatus;
    private int requestTopBannerEventDataStatus;
    private int requestTutorialBossEnemyStatus;
    private int requestTutorialChoosingCardStatus;
    private int requestUpdateJoinRoomStatus;
    private int requestUpdatePurchaseLockStateStatus;
    private int requestUploadDataStatus;
    private int requestUserCardBigImageStatus;
    private int requestUserCardImageStatus;
    private int requestUserCardMiddleImage2Status;
    private int requestUserCardMiddleImageStatus;
    private int requestUserCardSmallImageStatus;
    private int requestUserCommentUpdateStatus;
    private int requestUserDeckChangeStatus;
    private int requestUserDeckDataListStatus;
    private int requestUserDeckImageBigStatus;
    private int requestUserDeckImageSmallStatus;
    private int requestUserMultiDeckDataListStatus;
    private int requestUserNameUpdateStatus;
    private int requestUserStatusStatus;
    private int requestVoteInfoStatus;
    private int requestWorldDataStatus;
    private int setOptionSettingsStatus;
    private int setPasswordGoogleAccountStatus;
    private int setServerOptionParamStatus;
    private int storeFinishedTutorialStepStatus;
    private int usingCrystalDelegateStatus;

    /// <summary>
    /// One stored callback per request kind. A new request of the same kind overwrites the field,
    /// so only its latest caller is answered. The receive and error paths clear the field after
    /// calling it, so a stored callback runs at most once.
    /// </summary>
    private AddFollowUserDelegate addFollowUserDelegate;
    private AdditionalQuizDelegate additionalQuizDelegate;
    private AreaAwakeFacilityDataDelegate areaAwakeFacilityDataDelegate;
    private AreaDataListDelegate areaDataListDelegate;
    private GetAreaEventPictBookDelegate areaEventPictBookDelegate;
    private AuthQuizAccountDelegate authQuizAccountDelegate;
    private BattleLogSendDelegate battleLogSendDelegate;
    private CardCompoDelegate cardCompoDelegate;
    private CardDecompoDelegate cardDecompoDelegate;
    private CardDecompoDstDelegate cardDecompoDstDelegate;
    private CardDetachExAwakeDelegate cardDetachExAwakeDelegate;
    private CardEvolveDelegate cardEvolveDelegate;
    private CardNewTagUpdateDelegate cardNewTagUpdateDelegate;
    private CardResetManaDelegate cardResetManaDelegate;
    private CardSellDelegate cardSellDelegate;
    private CardWarehouseDelegate cardWarehouseDelegate;
    private CardWarehouseDrawDelegate cardWarehouseDrawDelegate;
    private CatMessageDataListDelegate catMessageDataListDelegate;
    private ChangeQuizAccountPasswordDelegate changeQuizAccountPasswordDelegate;
    private CheckContinueDelegate checkContinueDelegate;
    private CheckEvolveDecompoDelegate checkEvolveDecompoDelegate;
    private CheckPurchaseDelegate checkPurchaseDelegate;
    private CheckRegisteredDelegate checkRegisteredDelegate;
    private CreateQuizAccountDelegate createQuizAccountDelegate;
    private DefenderQuestDataDelegate defenderQuestDataDelegate;
    private DeleteFollowerUserDelegate deleteFollowerUserDelegate;
    private DeleteFollowUserDelegate deleteFollowUserDelegate;
    private DieEventDataDelegate dieEventDataDelegate;
    private DieEventHQDelegate dieEventHQDelegate;
    private DieEventMoveTeamDelegate dieEventMoveTeamDelegate;
    private EsterellaEventDataDelegate esterellaEventDataDelegate;
    private EVEEventDataDelegate eveEventDataDelegate;
    private EventDungeonPrologTalkScriptDelegate eventDungeonPrologTalkScriptDelegate;
    private EventDungeonStepDelegate eventDungeonStepDelegate;
    private EventDungeonTalkScriptDelegate eventDungeonTalkScriptDelegate;
    private FollowerFollowingNumDelegate followerFollowingNumDelegate;
    private FriendCandidateListDelegate friendCandidateListDelegate;
    private FriendDetailDelegate friendDetailDelegate;
    private FriendFollowDelegate friendFollowDelegate;
    private FriendMutualFollowDelegate friendMutualFollowDelegate;
    private GachaDataListDelegate gachaDataListDelegate;
    private GachaExeDelegate gachaExeDelegate;
    private GetEVEInfoListDelegate getEVEInfoListDelegate;
    private GetNewGamePlusConfirmDelegate getNewGamePlusConfirmDelegate;
    private GoodGenreQuizDelegate goodGenreQuizDelegate;
    private GoogleAuthForIosDelegate googleAuthForIosDelegate;
    private GrowUpAvatarDataDelegate growUpAvatarDataDelegate;
    private GrowUpCharacterDataDelegate growUpCharacterDataDelegate;
    private GuildInfoDelegate guildInfoDelegate;
    private ImproveAreaAwakeFacilityDataDelegate improveAreaAwakeFacilityDataDelegate;
    private KonyEventDataDelegate konyEventDataDelegate;
    private ListEventDelegate listEventDelegate;
    private ListEventDungeonDelegate listEventDungeonDelegate;
    /// <summary>
    /// The follower and following lists use the same delegate type but separate fields, so both can
    /// be pending at once, each with its own callback.
    /// </summary>
    private ListFriendDelegate listFollowerDelegate;
    private ListFriendDelegate listFollowingDelegate;
    private ListMemoirsDelegate listMemoirsDelegate;
    private ListMemoirsTalkDataDelegate listMemoirsTalkDataDelegate;
    private ListMessageDelegate listMessageDelegate;
    private ListMessageSendFriendDelegate listMessageSendFriendDelegate;
    private ListPurchaseItemDelegate listPurchaseItemDelegate;
    private ListTalkQuestDataDelegate listTalkQuestDataDelegate;
    private System.Action<int, int, List<LoginQuizRewardData>> loginQuizRewardDelegate;
    private AtlasVersionDataDelegate m_atlasVersionDataDelegate;
    private CardBulkEvolveDelegate m_cardBulkEvoloveDelegate;
    private CardBulkEvolveRequestMaterialDelegate m_cardBulkEvolveRequestMaterialDelegate;
    private ClearDeckDataPostDelegate m_clearDeckDataPostDelegate;
    private ClearDeckPostFavoriteDelegate m_clearDeckPostFavoriteDelegate;
    private DownloadGachaBadgeDelegate m_downloadGachaBadgeDelegate;
    private DownloadRaidBadgeDelegate m_downloadRaidBadgeDelegate;
    private EventExpansionSceneDelegate m_eventExpansionSceneDelegate;
    private EvolMapDataDelegate m_evolMapDelegate;
    private FavoriteClearDeckDataDelegate m_favoriteClearDeckDataDelegate;
    private GetBeginnerMissionCompDelegate m_getBeginnerMissionCompDelegate;
    private GetBeginnerMissionDelegate m_getBeginnerMissionDelegate;
    private GetShopInfoDelegate m_GetEventItemShopListDelegate;
    private GetMassiveRaidBattleInfoDelegate m_getMassiveRaidBattleInfoDelegate;
    private MassiveRaidHistoryDelegate m_massiveRaidHistoryDelegate;
    private MassiveRaidReinforcementDelegate m_massiveRaidReinforcementDelegate;
    private System.Action<int, UserStatusData, RaidAreaData> m_OnCompleteRaidAreaData;
    private System.Action<int, RaidBossInfo> m_OnCompleteRaidBossInfo;
    private System.Action<int> m_OnCompleteSpEventButtonInfo;
    private PurchasedEventItemDelegate m_PurchasedEventItemDelegate;
    private System.Action<int, Texture2D> m_receiveSingleAction;
    private RecievedAllTextures m_receiveTextureAction;
    private RequestRaidValidatePublicRoomDelegate m_requestRaidValidatePublicRoomDelegate;
    private System.Action<int, int> m_uploadDataAction;
    private MarelessRiverieEventDataDelegate marelessReverieEventDataDelegate;
    private MaterialBoxPutInDelegate materialBoxPutInDelegate;
    private System.Action<int, int, bool> missionGetRewardDelegate;
    private System.Action<int, List<int>> missionGetRewardTogetherDelegate;
    private System.Action<int, List<MissionData>> missionListDelegate;
    private NewGamePlusDelegate newGamePlusDelegate;
    private NewNHashDelegate newNHashDelegate;
    private System.Action<int, PictBookInfo, List<NewPictBookCardList.PictBookPageData>, List<PictBookRewardData>> newPictBookCardListDelegate;
    private NotificationRegistrationDelegate notificationRegistrationDelegate;
    private System.Action<int, RaidAnimEventData> OnRaidAnimEvent;
    private System.Action<int, UserStatusData> OnRaidChecker;
    private System.Action<int, RaidCloseRoomData> OnRaidCloseRoom;
    private System.Action<int, int, RaidRoomData> OnRaidCreateRoom;
    private System.Action<int> OnRaidFirstSaveHost;
    private System.Action<int, RaidRoomData> OnRaidJoinRoom;
    private System.Action<int, RaidReconnectSyncData> OnRaidLoadHost;
    private System.Action<int, RaidLockRoomData> OnRaidLockRoom;
    private System.Action<int, RaidReconnectData> OnRaidReconnect;
    private System.Action<int, RaidRoomInfoData> OnRaidRoomInfo;
    private System.Action<int, RaidRoomListData> OnRaidRoomList;
    private System.Action<int> OnRaidSaveHost;
    private DelegateRaidStep OnRaidStep;
    private System.Action<int, RaidTalkData> OnRaidTalk;
    private System.Action<int> OnRaidUpdateJoinRoomState;
    private System.Action<int, LoginQuizData> onRecieveLoginQuizData;
    private System.Action<int, LoginQuizResultData> onRecieveLoginQuizResultData;
    private OnVoteAcceptPresent onVoteAcceptPresent;
    private OnVoteComplete onVoteCompleteDelegate;
    private ParentalPasswordDelegate parentalPasswordDelegate;
    private System.Action<int, int, List<PictBookCardData>, List<PictBookRewardData>> pictBookCardListDelegate;
    private System.Action<int, List<PictBookRewardData>> pictBookRewardDelegate;
    private PvnGetQuestDelegate pvnGetQuestDelegate;
    private PvnLogSendDelegate pvnLogSendDelegate;
    private PvnLoseSendDelegate pvnLoseSendDelegate;
    private PvnMatchUserDelegate pvnMatchUserDelegate;
    private PvnStepDelegate pvnStepDelegate;
    private QuestDataListDelegate questDataListDelegate;
    private QuestStepDataDelegate questStepDataDelegate;
    private RegisterUserDelegate registerUserDelegate;
    private RequestInputSerialDelegate requestInputSerialDelegate;
    private RequestPvnEventHistoryDelegate requestPvnEventHistoryDelegate;
    private RequestPvnEventRankingDelegate requestPvnEventRankingDelegate;
    private RequestSerialListDelegate requestSerialListDelegate;
    private ReserveCardListDelegate reserveCardListDelegate;
    private SacredWorldEventDataDelegate sacredWorldEventDataDelegate;
    private SendGreetingDelegate sendGreetingDelegate;
    private SendMessageDelegate sendMessageDelegate;
    private SetEVESkillDelegate setEVESkillDelegate;
    private SetOptionSettingsDelegate setOptionSettingsDelegate;
    private SetPasswordGoogleAccountDelegate setPasswordGoogleAccountDelegate;
    private SetReserveCardDelegate setReserveCardDelegate;
    private SetServerOptionParamDelegate setServerOptionParamDelegate;
    private SetSupportSkillDelegate setSupportSkillDelegate;
    private StageDataListDelegate stageDataListDelegate;
    private StampGetDelegate stampGetDelegate;
    private TopBannerEventDataDelegate topBannerEventDataDelegate;
    private TutorialBossEnemyDelegate tutorialBossEnemyDelegate;
    private TutorialChoosingCardDelegate tutorialChoosingCardDelegate;
    private TutorialStepDelegate tutorialStepDelegate;
    private UHGEventDataDelegate uhgEventDataDelegate;
    private UserCommentUpdateDelegate userCommentUpdateDelegate;
    private UserDeckChangeDelegate userDeckChangeDelegate;
    private UserDeckDataListDelegate userDeckDataListDelegate;
    private UserMultiDeckDataListDelegate userMultiDeckDataListDelegate;
    private UserNameUpdateDelegate userNameUpdateDelegate;
    private UserStatusDelegate userStatusDelegate;
    private UsingCrystalDelegate usingCrystalDelegate;
    private VoteInfoDelegate voteInfoDelegate;
    private WorldDataDelegate worldDataDelegate;

    private DownloadTipsDelegate downloadTipsDelegate;
    private DelegateLogSend m_delegateLogSend;
    private static string m_strImageRecvFailedNotFound;
    private int cardCount;
    private int totalUserCardCount;
    private int qsdRetryCount;
    private ulong qsdReqTimeStamp;
    private int evdRetryCount;
    private ulong evdReqTimeStamp;
    private int pvnqRetryCount;
    private ulong pvnqReqTimeStamp;
    private Texture2D[] m_imageTable;
    private int m_imageRetryCount;
    private bool m_isImageCacheError;
    private bool m_isImageLoadCancel;
    private string currentImageRoutineGUID;
    private List<string> cancelRequestGUIDs = new List<string>();
    private List<RequestImageAction> m_imageReqList = new List<RequestImageAction>();
    private List<Task> m_imageTaskList = new List<Task>();
    private List<Task> m_imageFailTaskList = new List<Task>();

    private RaidAnimEventAction m_raidAnimEventAction;
    private RaidAreaBossInfoAction m_RaidAreaBossInfoAction;
    private RaidAreaDataAction m_RaidAreaDataAction;
    private RaidAreaLZEventButtonInfoAction m_raidAreaLZEventButtonInfoAction;
    private RaidCheckerAction m_raidCheckerAction;
    private RaidCloseRoomAction m_raidCloseRoomAction;
    private RaidCreateRoomAction m_raidCreateRoomAction;
    private RaidHostFirstSaveAction m_raidHostFirstSaveAction;
    private RaidHostLoadAction m_raidHostLoadAction;
    private RaidHostSaveAction m_raidHostSaveAction;
    private RaidJoinRoomAction m_raidJoinRoomAction;
    private RaidLockRoomAction m_raidLockRoomAction;
    private RaidLogSendAction m_raidLogSendAction;
    private RaidReconnectAction m_raidReconnectAction;
    private RaidRoomInfoAction m_raidRoomInfoAction;
    private RaidRoomListAction m_raidRoomListAction;
    private RaidStepAction m_raidStepAction;
    private RaidTalkAction m_raidTalkAction;
    private RaidUpdateJoinRoomStateAction m_raidUpadteJoinRoomStateAction;

    /// <summary>
    /// Status fields for the co-op, defence and tower requests. IsConnectCoop2P reads the three
    /// co-op ones. The tower statuses are not among the fields isConnecting compares directly.
    /// </summary>
    private int requestCoop2PCreateRoomStatus;
    private int requestCoop2PEnterRoomStatus;
    private int requestCoop2PRoomInfoStatus;
    private int requestDefenceMainAutoStatus;
    private int requestDefenceRoomInfoStatus;
    private int requestDefenceMemberStatus;
    private int requestDefenceHistoryStatus;
    private int requestDefenceRankingStatus;
    private int requestDefenceSendDamageStatus;
    private int requestDefenceRecvDamageStatus;
    private int requestTowerDungeonDataStatus;
    private int requestTowerDungeonFloorStatus;
    /// <summary>
    /// On a transport error these callbacks get the error status and null data objects. The
    /// list-typed ones (defence main and rankings) get new empty lists instead of null.
    /// </summary>
    private System.Action<int, Coop2PRoomData> coop2PCreateRoomDelegate;
    private System.Action<int, int, Coop2PRoomData> coop2PEnterRoomDelegate;
    private System.Action<int, Coop2PRoomInfoData> coop2PRoomInfoDelegate;
    private System.Action<int, DefenceRoomData, List<DefenceEnemyData>, List<DefenceLogData>> defenceMainAutoDelegate;
    private System.Action<int, DefenceRoomInfoData> defenceRoomInfoDelegate;
    private System.Action<int, DefenceRankingInfoData, List<DefenceRankingData>> defenceRankingDelegate;
    private System.Action<int, DefenceRankingInfoData, List<DefenceRankingTeamData>> defenceTeamRankingDelegate;
    private System.Action<int> defenceSendDamageDelegate;
    private System.Action<int, DefenceRecvDamageData> defenceRecvDamageDelegate;
    private GetPrizeBoxDelegate getPrizeBoxDelegate;
    private OpenPrizeBoxDelegate openPrizeBoxDelegate;
    private ResetPrizeBoxDelegate resetPrizeBoxDelegate;
    private GeneratePrizeBoxPointDelegate generatePrizeBoxPointDelegate;
    private EditDeckExAwakeEquipDelegate editDeckExAwakeEquipDelegate;
    private EditDeckExAwakeSupporterEquipDelegate editDeckExAwakeSupporterEquipDelegate;
    private TowerDungeonEventDelegate towerDungeonEventDelegate;
    private TowerDungeonFloorDelegate towerDungeonFloorDelegate;
    private IdolCats2EventDelegate idolCats2EventDelegate;

    /// <summary>
    /// Returns true while any listed status equals 1, while IsRequestingNewPresentBoxAction,
    /// IsConnectEvDefence or IsConnectCoop2P reports true, or while m_ActionList has entries. A
    /// finished or failed request counts as idle because its field holds 2 or a negative code. For
    /// example, once registerUser's error path stores a negative code, registerUserStatus no longer
    /// keeps this true. Most receive methods set 2 only after their callback returns, so a check
    /// made inside that callback still sees its own request as busy.
    /// </summary>
    public bool isConnecting() {
        return IsRequestingNewPresentBoxAction() || registerUserStatus == 1 || checkRegisteredStatus == 1 || newGamePlusStatus == 1 || requestBattleStatus == 1 || requestImageStatus == 1 || requestTipsImageStatus == 1 || requestNoErrorImageStatus == 1 || createQuizAccountStatus == 1 || authQuizAccountStatus == 1 || requestNewHashStatus == 1 || requestTutorialChoosingCardStatus == 1 || requestTutorialBossEnemyStatus == 1 || requestWorldDataStatus == 1 || requestAreaDataListStatus == 1 || requestStageDataListStatus == 1 || requestQuestDataListStatus == 1 || requestDefenderQuestDataStatus == 1 || requestAreaAwakeFacilityDataStatus == 1 || requestImproveAreaAwakeFacilityDataStatus == 1 || requestUserDeckDataListStatus == 1 || requestUserMultiDeckDataListStatus == 1 || requestUserDeckImageSmallStatus == 1 || requestUserDeckImageBigStatus == 1 || requestUserDeckChangeStatus == 1 || requestGachaDataListStatus == 1 || requestGachaExeStatus == 1 || requestPresentDataListStatus == 1 || requestPresentAcceptDataListStatus == 1 || requestQuestStepDataStatus == 1 || requestCardSellStatus == 1 || requestCardWarehouseStatus == 1 || requestCardWarehouseDrawStatus == 1 || requestCardCompoStatus == 1 || requestCardEvolveStatus == 1 || requestCardEvolveHintStatus == 1 || requestUserCardDataListStatus == 1 || requestUserWarehouseStatusStatus == 1 || requestUserWarehouseCardDataListStatus == 1 || requestMaterialBoxListStatus == 1 || setServerOptionParamStatus == 1 || requestReserveCardListStatus == 1 || requestSetReserveCardStatus == 1 || requestUserCardImageStatus == 1 || requestCardNewTagUpdateStatus == 1 || requestPictBookCardListStatus == 1 || requestPictBookRewardStatus == 1 || requestNewPictBookCardListStatus == 1 || requestMissionListStatus == 1 || requestMissionGetRewardStatus == 1 || requestUserCardSmallImageStatus == 1 || requestUserCardMiddleImageStatus == 1 || requestUserCardBigImageStatus == 1 || requestUserCardMiddleImage2Status == 1 || requestBattleLogSendStatus == 1 || requestEnemyImageStatus == 1 || requestAreaTextureListStatus == 1 || requestDungeonTextureListStatus == 1 || requestDungeonTextureListForCheckerStatus == 1 || requestAddFollowUserStatus == 1 || requestDeleteFollowUserStatus == 1 || requestDeleteFollowerUserStatus == 1 || requestListFollowingStatus == 1 || requestListFollowerStatus == 1 || requestFriendDetailStatus == 1 || requestFriendCandidateByLevelStatus == 1 || requestFriendCandidateByNameStatus == 1 || requestSendGreetingStatus == 1 || requestListMessageSendFriendStatus == 1 || requestSendMessageStatus == 1 || requestListMessageStatus == 1 || requestListMessageUserStatus == 1 || requestGuildInfoStatus == 1 || requestGuildMasterImageStatus == 1 || requestPvnGetQuestStatus == 1 || requestPvnMatchUserStatus == 1 || requestPvnStepStatus == 1 || requestPvnLogSendStatus == 1 || requestListEventDungeonStatus == 1 || requestEventDungeonStepStatus == 1 || requestEventDungeonTalkScriptStatus == 1 || requestTopBannerEventDataStatus == 1 || requestEventDungeonPrologTalkScriptStatus == 1 || requestUserStatusStatus == 1 || requestUserCommentUpdateStatus == 1 || requestUserNameUpdateStatus == 1 || requestStampGetStatus == 1 || requestLoginQuizDataStatus == 1 || requestLoginQuizImageStatus == 1 || requestLoginQuizResultDataStatus == 1 || requestLoginQuizRewardStatus == 1 || requestNotificationRegistrationStatus == 1 || requestAdditionalQuizStatus == 1 || requestFollowerFollowingNumStatus == 1 || storeFinishedTutorialStepStatus == 1 || usingCrystalDelegateStatus == 1 || checkPurchaseStatus == 1 || checkContinueStatus == 1 || parentalPasswordStatus == 1 || changeQuizAccountStatus == 1 || requestListPurchaseItemStatus == 1 || requestSendSerialListStatus == 1 || requestSendInputSerialStatus == 1 || setPasswordGoogleAccountStatus == 1 || googleAuthForIosStatus == 1 || requestPvnEventRankingStatus == 1 || requestPvnEventHistoryStatus == 1 || requestListEventStatus == 1 || requestListMemoirsStatus == 1 || requestListMemoirsTalkDataStatus == 1 || requestListTalkQuestDataStatus == 1 || requestRaidPortalStatus == 1 || requestRaidPortalAgainStatus == 1 || requestRaidCheckerStatus == 1 || requestRaidRoomListStatus == 1 || requestRaidCreateRoomStatus == 1 || requestRaidJoinRoomStatus == 1 || requestRaidLockRoomStatus == 1 || requestRaidStepStatus == 1 || requestRaidRoomInfoStatus == 1 || requestRaidTalkStatus == 1 || requestRaidSaveLoadStatus == 1 || requestRaidRankingStatus == 1 || m_requestRaidValidatePublicRoomStatus == 1 || requestUploadDataStatus == 1 || getNewGamePlusStatus == 1 || requestTipsDownloadStatus == 1 || requestVoteInfoStatus == 1 || requestDieEventStatus == 1 || requestEVEEventStatus == 1 || requestSetSupportSkillStatus == 1 || requestClearDeckByQuestStatus == 1 || requestFavoriteClearDeckStatus == 1 || requestClearDeckPostStatus == 1 || requestClearDeckPostFavoriteStatus == 1 || requestAreaEventPictBookSatus == 1 || requestDownloadGachaBadgeStatus == 1 || requestDownloadRaidBadgeStatus == 1 || requestCardDecompoStatus == 1 || requestCardDecompoDstStatus == 1 || requestCardDetachExAwakeStatus == 1 || requestRaidBossInfoStatus == 1 || requestAddWarehouseStatus == 1 || requestUpdateJoinRoomStatus == 1 || requestEventShopInfoStatus == 1 || requestPurchasedEventItemStatus == 1 || requestMassiveRaidBattleInfoStatus == 1 || requestMassiveRaidReinforcementStatus == 1 || requestMassiveRaidHistoryStatus == 1 || requestRaidShoutNewInfoStatus == 1 || requestPrizeBoxStatus == 1 || requestOpenPrizeBoxStatus == 1 || requestResetPrizeBoxStatus == 1 || requestGeneratePrizeBoxPointStatus == 1 || requestUpdatePurchaseLockStateStatus == 1 || requestPurchaseLockStateStatus == 1 || requestEditDeckExAwakeEquipStatus == 1 || requestEditDeckExAwakeSupporterEquipStatus == 1 || requestCardExchangeStateStatus == 1 || requestCardExchangeListStatus == 1 || requestCardExchangeExecStatus == 1 || requestCardExchangeTargetStatus == 1 || requestCommonStatus == 1 || IsConnectEvDefence() || IsConnectCoop2P() || m_ActionList.Count > 0;
    }

    /// <summary>
    /// Runs any IteratorTasks task on the shared coroutine host, so callers need no MonoBehaviour
    /// of their own. The host is set in GetInstance, which therefore has to have run first.
    /// </summary>
    public void Task(Task task) {
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Registering an action keeps isConnecting true until RemoveAction is called. The list accepts
    /// duplicates, so an action added twice needs two removals.
    /// </summary>
    public void AddAction(AbstractNetworkAction action) {
        m_ActionList.Add(action);
    }

    /// <summary>
    /// List.Remove drops only the first matching entry, and does nothing when the action is not in
    /// the list.
    /// </summary>
    public void RemoveAction(AbstractNetworkAction action) {
        m_ActionList.Remove(action);
    }

    /// <summary>
    /// Creates the manager on the first call and binds the coroutine host at the same time. The
    /// BattleDataManager singleton must be available at that moment, because later StartCoroutine
    /// calls all go through it.
    /// </summary>
    public static NetworkRequestManager GetInstance() {
        if (manager == null) {
            manager = new NetworkRequestManager();
            gameObject = EL_Singleton<BattleDataManager>.GetInstance();
        }
        return manager;
    }

    /// <summary>
    /// Sends the registration form. Only the name and the invite code go through urlEncode; the
    /// other values are copied onto the action as they are. A successful reply comes back through
    /// recieveRegisterUser.
    /// </summary>
    public void registerUser(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode,
        bool hasKtB, int chosenCardId, UserFromAttributeData userFromAttributeData, RegisterUserDelegate _registerUserDelegate) {
        registerUserStatus = 0;
        registerUserDelegate = _registerUserDelegate;
        CreateUserAction action = new CreateUserAction();
        action.name = AbstractNetworkAction.urlEncode(name);
        action.agreement = agreement;
        action.above18 = above18;
        action.birthYear = birthYear;
        action.birthMonth = birthMonth;
        action.inviteCode = AbstractNetworkAction.urlEncode(inviteCode);
        action.hasKtB = hasKtB;
        action.chosenCardId = chosenCardId;
        action.userFromAttributeData = userFromAttributeData;
        // The action is told to send first. The Task below then wraps its WaitForNetworkConnection
        // iterator so the wait runs as a coroutine.
        action.request2Server();
        // This handler reacts only to errors. When t.Error is null it does nothing, because the
        // success path reports through recieveRegisterUser instead.
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                registerUserStatus = ExceptionHandler(t.Error);
                if (registerUserDelegate != null) {
                    // The callback is called with the error code and then cleared, so a late
                    // recieveRegisterUser finds no callback and the caller is not answered twice.
                    registerUserDelegate(registerUserStatus);
                    registerUserDelegate = null;
                }
            }
        });
        // Set just before the coroutine starts, so isConnecting sees the request as busy from here
        // on.
        registerUserStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Completes a registration. The callback runs and is cleared first, then the status becomes 2,
    /// so code inside the callback still sees registerUserStatus as 1.
    /// </summary>
    public void recieveRegisterUser(int status) {
        if (registerUserDelegate != null) {
            registerUserDelegate(status);
            registerUserDelegate = null;
        }
        registerUserStatus = 2;
    }

    /// <summary>
    /// Sends the same form fields, with the same url-encoding, as registerUser. It goes through
    /// NewGamePlusAction with its own status and callback and is completed by recieveNewGamePlus.
    /// </summary>
    public void newGamePlus(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode,
        bool hasKtB, int chosenCardId, UserFromAttributeData userFromAttributeData, NewGamePlusDelegate _newGamePlusDelegate) {
        newGamePlusStatus = 0;
        newGamePlusDelegate = _newGamePlusDelegate;
        NewGamePlusAction action = new NewGamePlusAction();
        action.name = AbstractNetworkAction.urlEncode(name);
        action.agreement = agreement;
        action.above18 = above18;
        action.birthYear = birthYear;
        action.birthMonth = birthMonth;
        action.inviteCode = AbstractNetworkAction.urlEncode(inviteCode);
        action.hasKtB = hasKtB;
        action.chosenCardId = chosenCardId;
        action.userFromAttributeData = userFromAttributeData;
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                newGamePlusStatus = ExceptionHandler(t.Error);
                if (newGamePlusDelegate != null) {
                    newGamePlusDelegate(newGamePlusStatus);
                    newGamePlusDelegate = null;
                }
            }
        });
        newGamePlusStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Same completion order as recieveRegisterUser: callback, then clear, then status 2.
    /// </summary>
    public void recieveNewGamePlus(int status) {
        if (newGamePlusDelegate != null) {
            newGamePlusDelegate(status);
            newGamePlusDelegate = null;
        }
        newGamePlusStatus = 2;
    }

    /// <summary>
    /// Posts a single field, rtcheck, holding Native.checkRootedDevice converted to int, and waits
    /// for recieveCheckRegistered.
    /// </summary>
    public void checkRegister(CheckRegisteredDelegate _checkRegisteredDelegate) {
        checkRegisteredStatus = 0;
        checkRegisteredDelegate = _checkRegisteredDelegate;
        CheckRegisterAction action = new CheckRegisterAction();
        int rt = (int) Native.checkRootedDevice();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("rtcheck", rt));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                checkRegisteredStatus = ExceptionHandler(t.Error);
                if (checkRegisteredDelegate != null) {
                    // The error placeholders are -1 for both the user id and the extra result, and
                    // null for both data objects. These mirror the default arguments of
                    // recieveCheckRegistered.
                    checkRegisteredDelegate(checkRegisteredStatus, -1, null, -1, null);
                    checkRegisteredDelegate = null;
                }
            }
        });
        checkRegisteredStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Reports the check first. Then, with the status already at 2, it starts RequestDownloadTips
    /// when PlayersStatus allows tips. The tips download starts whatever status is passed in, but
    /// checkRegister's transport-error path never comes here, so it does not trigger the download.
    /// </summary>
    public void recieveCheckRegistered(int status, int userId, AdvancedUserData advancedUserData, int resultu = -1, NewPresentStatusData presentStatusData = null) {
        if (checkRegisteredDelegate != null) {
            checkRegisteredDelegate(status, userId, advancedUserData, resultu, presentStatusData);
            checkRegisteredDelegate = null;
        }
        checkRegisteredStatus = 2;
        if (EL_Singleton<PlayersStatus>.GetInstance().IsViewTipsEnabled()) {
            GetInstance().RequestDownloadTips();
        }
    }

    /// <summary>
    /// Posts the email and both passwords as given, but url-encodes the secret answer.
    /// createGoogleAccount uses the same status and callback fields, and both finish in
    /// recieveCreateQuizAccount, so only one of the two can be pending at a time.
    /// </summary>
    public void createQuizAccount(string email, string password, string confirmPassword, int secretQuestionType, string secretQuestionAnswer, CreateQuizAccountDelegate _createQuizAccountDelegate) {
        createQuizAccountStatus = 0;
        createQuizAccountDelegate = _createQuizAccountDelegate;
        QuizAccountCreateAction action = new QuizAccountCreateAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("email", email));
        postDataList.Add(new PostData("password", password));
        postDataList.Add(new PostData("confirmPassword", confirmPassword));
        postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
        postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                createQuizAccountStatus = ExceptionHandler(t.Error);
                if (createQuizAccountDelegate != null) {
                    createQuizAccountDelegate(createQuizAccountStatus);
                    createQuizAccountDelegate = null;
                }
            }
        });
        createQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveCreateQuizAccount(int status) {
        if (createQuizAccountDelegate != null) {
            createQuizAccountDelegate(status);
            createQuizAccountDelegate = null;
        }
        createQuizAccountStatus = 2;
    }

    /// <summary>
    /// Shares authQuizAccountStatus and authQuizAccountDelegate with authGoogleAccount, and both
    /// are answered by recieveAuthQuizAccount. On a transport error the callback gets null user
    /// data.
    /// </summary>
    public void authQuizAccount(string email, string password, AuthQuizAccountDelegate _authQuizAccountDelegate) {
        authQuizAccountStatus = 0;
        authQuizAccountDelegate = _authQuizAccountDelegate;
        QuizAccountAuthAction action = new QuizAccountAuthAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("email", email));
        postDataList.Add(new PostData("password", password));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                authQuizAccountStatus = ExceptionHandler(t.Error);
                if (authQuizAccountDelegate != null) {
                    authQuizAccountDelegate(authQuizAccountStatus, null);
                    authQuizAccountDelegate = null;
                }
            }
        });
        authQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// The user data defaults to null, matching what the error path passes.
    /// </summary>
    public void recieveAuthQuizAccount(int status, AdvancedUserData advancedUserData = null) {
        if (authQuizAccountDelegate != null) {
            authQuizAccountDelegate(status, advancedUserData);
            authQuizAccountDelegate = null;
        }
        authQuizAccountStatus = 2;
    }

    /// <summary>
    /// Url-encodes all three passwords. This method and changeQuizAccountQuestion share one status
    /// and one callback field, and recieveChangeQuizAccount completes both, so starting one
    /// replaces a pending callback of the other.
    /// </summary>
    public void changeQuizAccountPassword(string currentPassword, string newPassword, string newPasswordConfirm, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
        changeQuizAccountStatus = 0;
        changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
        ChangeQuizAccountPasswordAction action = new ChangeQuizAccountPasswordAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(currentPassword)));
        postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(newPassword)));
        postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(newPasswordConfirm)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                changeQuizAccountStatus = ExceptionHandler(t.Error);
                if (changeQuizAccountPasswordDelegate != null) {
                    changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
                    changeQuizAccountPasswordDelegate = null;
                }
            }
        });
        changeQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveChangeQuizAccount(int result) {
        if (changeQuizAccountPasswordDelegate != null) {
            changeQuizAccountPasswordDelegate(result);
            changeQuizAccountPasswordDelegate = null;
        }
        changeQuizAccountStatus = 2;
    }

    /// <summary>
    /// Changes the secret question by posting its type and the url-encoded answer. It uses the same
    /// changeQuizAccountStatus and ChangeQuizAccountPasswordDelegate slots as the password change.
    /// </summary>
    public void changeQuizAccountQuestion(int secretQuestionType, string secretQuestionAnswer, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
        changeQuizAccountStatus = 0;
        changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
        ChangeQuizAccountQuestionAction action = new ChangeQuizAccountQuestionAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
        postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                changeQuizAccountStatus = ExceptionHandler(t.Error);
                if (changeQuizAccountPasswordDelegate != null) {
                    changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
                    changeQuizAccountPasswordDelegate = null;
                }
            }
        });
        changeQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Posts the account and key unencoded through GoogleAccountCreateAction. It reports through
    /// the quiz account creation slots, so recieveCreateQuizAccount finishes it.
    /// </summary>
    public void createGoogleAccount(string account, string accountKey, CreateQuizAccountDelegate _createQuizAccountDelegate) {
        createQuizAccountStatus = 0;
        createQuizAccountDelegate = _createQuizAccountDelegate;
        GoogleAccountCreateAction action = new GoogleAccountCreateAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", account));
        postDataList.Add(new PostData("accountKey", accountKey));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                createQuizAccountStatus = ExceptionHandler(t.Error);
                if (createQuizAccountDelegate != null) {
                    createQuizAccountDelegate(createQuizAccountStatus);
                    createQuizAccountDelegate = null;
                }
            }
        });
        createQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Posts the account, key and uniqueId unencoded. It completes through recieveAuthQuizAccount,
    /// sharing its slots with authQuizAccount.
    /// </summary>
    public void authGoogleAccount(string account, string accountKey, string uniqueId, AuthQuizAccountDelegate _authQuizAccountDelegate) {
        authQuizAccountStatus = 0;
        authQuizAccountDelegate = _authQuizAccountDelegate;
        GoogleAccountAuthAction action = new GoogleAccountAuthAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", account));
        postDataList.Add(new PostData("accountKey", accountKey));
        postDataList.Add(new PostData("uniqueId", uniqueId));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                authQuizAccountStatus = ExceptionHandler(t.Error);
                if (authQuizAccountDelegate != null) {
                    authQuizAccountDelegate(authQuizAccountStatus, null);
                    authQuizAccountDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        authQuizAccountStatus = 1;
    }

    /// <summary>
    /// Posts the current password and the new password twice, all url-encoded. It completes through
    /// receiveSetPasswordGoogleAccount.
    /// </summary>
    public void setPasswordGoogleAccount(string CurrentPaswword, string Password, string Password2, SetPasswordGoogleAccountDelegate _setPasswordGoogleAccountDelegate) {
        setPasswordGoogleAccountStatus = 0;
        setPasswordGoogleAccountDelegate = _setPasswordGoogleAccountDelegate;
        GoogleAccountSetPasswordAction action = new GoogleAccountSetPasswordAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(CurrentPaswword)));
        postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(Password)));
        postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(Password2)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setPasswordGoogleAccountStatus = ExceptionHandler(t.Error);
                if (setPasswordGoogleAccountDelegate != null) {
                    setPasswordGoogleAccountDelegate(setPasswordGoogleAccountStatus);
                    setPasswordGoogleAccountDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        setPasswordGoogleAccountStatus = 1;
    }

    public void receiveSetPasswordGoogleAccount(int result) {
        if (setPasswordGoogleAccountDelegate != null) {
            setPasswordGoogleAccountDelegate(result);
            setPasswordGoogleAccountDelegate = null;
        }
        setPasswordGoogleAccountStatus = 2;
    }

    /// <summary>
    /// Url-encodes all three values before posting. On error the callback gets the error code and
    /// null user data; on success receiveGoogleAuthForIosDelegate passes the user data on.
    /// </summary>
    public void googleAuthForIos(string account, string password, string uniqueId, GoogleAuthForIosDelegate _googleAuthForIosDelegate) {
        googleAuthForIosStatus = 0;
        googleAuthForIosDelegate = _googleAuthForIosDelegate;
        GoogleAuthForIosAction action = new GoogleAuthForIosAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", AbstractNetworkAction.urlEncode(account)));
        postDataList.Add(new PostData("password", AbstractNetworkAction.urlEncode(password)));
        postDataList.Add(new PostData("uniqueId", AbstractNetworkAction.urlEncode(uniqueId)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                googleAuthForIosStatus = ExceptionHandler(t.Error);
                if (googleAuthForIosDelegate != null) {
                    googleAuthForIosDelegate(googleAuthForIosStatus, null);
                    googleAuthForIosDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        googleAuthForIosStatus = 1;
    }

    public void receiveGoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData) {
        if (googleAuthForIosDelegate != null) {
            googleAuthForIosDelegate(result, advancedUserData);
            googleAuthForIosDelegate = null;
        }
        googleAuthForIosStatus = 2;
    }

    /// <summary>
    /// Posts the user id under the single key "i" and completes through recieveNewNHash.
    /// </summary>
    public void requestNewNHash(int userId, NewNHashDelegate _newNHashDelegate) {
        requestNewHashStatus = 0;
        newNHashDelegate = _newNHashDelegate;
        NewNHashAction action = new NewNHashAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("i", userId));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestNewHashStatus = ExceptionHandler(t.Error);
                if (newNHashDelegate != null) {
                    newNHashDelegate(requestNewHashStatus);
                    newNHashDelegate = null;
                }
            }
        });
        requestNewHashStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveNewNHash(int status) {
        if (newNHashDelegate != null) {
            newNHashDelegate(status);
            newNHashDelegate = null;
        }
        requestNewHashStatus = 2;
    }

    /// <summary>
    /// Starts no task of its own. It hands the enemy list, recieveEnemyImage as the completion
    /// callback, and the caller's delegate to BattleDataManager.setBattleEnemyData; the status set
    /// around that call exists only so isConnecting can read it.
    /// </summary>
    public void requestEnemyImage(ArrayList battleEnemyDataList, ImageRequestDelegate imageRequestDelegate) {
        requestEnemyImageStatus = 0;
        EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(battleEnemyDataList, new RecieveImage(recieveEnemyImage), imageRequestDelegate);
        requestEnemyImageStatus = 1;
    }

    /// <summary>
    /// Ignores the result and the size type and only marks the enemy image request as received. The
    /// caller's delegate was given to BattleDataManager and is not stored here.
    /// </summary>
    public void recieveEnemyImage(int result, int imageSizeType) {
        requestEnemyImageStatus = 2;
    }

    /// <summary>
    /// True while any of the three co-op request statuses is 1. isConnecting includes this check.
    /// </summary>
    public bool IsConnectCoop2P() {
        return requestCoop2PCreateRoomStatus == 1 || requestCoop2PEnterRoomStatus == 1 || requestCoop2PRoomInfoStatus == 1;
    }

    /// <summary>
    /// The action builds its own post list from the quest and deck ids through generatePostData.
    /// The request then follows the usual pattern and completes in ReceiveCoop2PCreateRoom.
    /// </summary>
    public void RequestCoop2PCreateRoom(System.Action<int, Coop2PRoomData> _coop2PCreateRoomDelegate, int questId, int deckId) {
        requestCoop2PCreateRoomStatus = 0;
        coop2PCreateRoomDelegate = _coop2PCreateRoomDelegate;
        Coop2PCreateRoomAction action = new Coop2PCreateRoomAction();
        action.preparePostData(action.generatePostData(questId, deckId), null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestCoop2PCreateRoomStatus = ExceptionHandler(t.Error);
                if (coop2PCreateRoomDelegate != null) {
                    coop2PCreateRoomDelegate(requestCoop2PCreateRoomStatus, null);
                    coop2PCreateRoomDelegate = null;
                }
            }
        });
        requestCoop2PCreateRoomStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveCoop2PCreateRoom(int result, Coop2PRoomData data) {
        if (coop2PCreateRoomDelegate != null) {
            coop2PCreateRoomDelegate(result, data);
            coop2PCreateRoomDelegate = null;
        }
        requestCoop2PCreateRoomStatus = 2;
    }

    /// <summary>
    /// Enters a room by its pass number. The error path reports 0 as the second result and null
    /// room data.
    /// </summary>
    public void RequestCoop2PEnterRoom(System.Action<int, int, Coop2PRoomData> _coop2PEnterRoomDelegate, int pass) {
        requestCoop2PEnterRoomStatus = 0;
        coop2PEnterRoomDelegate = _coop2PEnterRoomDelegate;
        Coop2PEnterRoomAction action = new Coop2PEnterRoomAction();
        action.preparePostData(action.generatePostData(pass), null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestCoop2PEnterRoomStatus = ExceptionHandler(t.Error);
                if (coop2PEnterRoomDelegate != null) {
                    coop2PEnterRoomDelegate(requestCoop2PEnterRoomStatus, 0, null);
                    coop2PEnterRoomDelegate = null;
                }
            }
        });
        requestCoop2PEnterRoomStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveCoop2PEnterRoom(int result, int resultu, Coop2PRoomData data) {
        if (coop2PEnterRoomDelegate != null) {
            coop2PEnterRoomDelegate(result, resultu, data);
            coop2PEnterRoomDelegate = null;
        }
        requestCoop2PEnterRoomStatus = 2;
    }

    /// <summary>
    /// Asks for room details by room id and dbId, both turned into post data by the action. It
    /// completes in ReceiveCoop2PRoomInfo.
    /// </summary>
    public void RequestCoop2PRoomInfo(System.Action<int, Coop2PRoomInfoData> _coop2PRoomInfoDelegate, int roomId, int dbId) {
        requestCoop2PRoomInfoStatus = 0;
        coop2PRoomInfoDelegate = _coop2PRoomInfoDelegate;
        Coop2PRoomInfoAction action = new Coop2PRoomInfoAction();
        action.preparePostData(action.generatePostData(roomId, dbId), null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestCoop2PRoomInfoStatus = ExceptionHandler(t.Error);
                if (coop2PRoomInfoDelegate != null) {
                    coop2PRoomInfoDelegate(requestCoop2PRoomInfoStatus, null);
                    coop2PRoomInfoDelegate = null;
                }
            }
        });
        requestCoop2PRoomInfoStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveCoop2PRoomInfo(int result, Coop2PRoomInfoData data) {
        if (coop2PRoomInfoDelegate != null) {
            coop2PRoomInfoDelegate(result, data);
            coop2PRoomInfoDelegate = null;
        }
        requestCoop2PRoomInfoStatus = 2;
    }

    /// <summary>
    /// Sends no post data. On a transport error the callback gets null room data but new empty
    /// enemy and log lists, so in that case it can loop over the lists without a null check.
    /// </summary>
    public void requestDefenceMainAuto(System.Action<int, DefenceRoomData, List<DefenceEnemyData>, List<DefenceLogData>> _defenceMainAutoDelegate) {
        requestDefenceMainAutoStatus = 0;
        defenceMainAutoDelegate = _defenceMainAutoDelegate;
        DefenceMainDataAutoAction action = new DefenceMainDataAutoAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceMainAutoStatus = ExceptionHandler(t.Error);
                if (defenceMainAutoDelegate != null) {
                    defenceMainAutoDelegate(requestDefenceMainAutoStatus, null, new List<DefenceEnemyData>(), new List<DefenceLogData>());
                    defenceMainAutoDelegate = null;
                }
            }
        });
        requestDefenceMainAutoStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceMainAuto(int result, DefenceRoomData data, List<DefenceEnemyData> enemyList, List<DefenceLogData> logList) {
        if (defenceMainAutoDelegate != null) {
            defenceMainAutoDelegate(result, data, enemyList, logList);
            defenceMainAutoDelegate = null;
        }
        requestDefenceMainAutoStatus = 2;
    }

    /// <summary>
    /// Sends no post data. It completes in ReceiveDefenceRoomInfo, or reports null data on error.
    /// </summary>
    public void requestDefenceRoomInfo(System.Action<int, DefenceRoomInfoData> _defenceRoomInfoDelegate) {
        requestDefenceRoomInfoStatus = 0;
        defenceRoomInfoDelegate = _defenceRoomInfoDelegate;
        DefenceRoomInfoAction action = new DefenceRoomInfoAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceRoomInfoStatus = ExceptionHandler(t.Error);
                if (defenceRoomInfoDelegate != null) {
                    defenceRoomInfoDelegate(requestDefenceRoomInfoStatus, null);
                    defenceRoomInfoDelegate = null;
                }
            }
        });
        requestDefenceRoomInfoStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceRoomInfo(int result, DefenceRoomInfoData data) {
        if (defenceRoomInfoDelegate != null) {
            defenceRoomInfoDelegate(result, data);
            defenceRoomInfoDelegate = null;
        }
        requestDefenceRoomInfoStatus = 2;
    }

    /// <summary>
    /// Drops the main and room info callbacks, so later replies or errors for pending requests
    /// reach no one. The status fields are left as they are and still move to 2 or an error code
    /// when those requests end.
    /// </summary>
    public void DisposeDefenceMain() {
        defenceMainAutoDelegate = null;
        defenceRoomInfoDelegate = null;
    }

    /// <summary>
    /// Only marks the member request as received; the result and data are not used here.
    /// </summary>
    public void ReceiveDefenceMember(int result, DefenceMemberInfoData info, List<DefenceMemberData> list) {
        requestDefenceMemberStatus = 2;
    }

    /// <summary>
    /// Only marks the history request as received; the result and data are not used here.
    /// </summary>
    public void ReceiveDefenceHistory(int result, DefenceHistoryInfoData info, List<DefenceHistoryData> list) {
        requestDefenceHistoryStatus = 2;
    }

    /// <summary>
    /// The page number goes to request2Server rather than into post data. This method,
    /// requestDefenceTotalRanking and requestDefenceTeamRanking all write
    /// requestDefenceRankingStatus, so one ranking finishing sets it to 2 even while another is
    /// still pending.
    /// </summary>
    public void requestDefenceRanking(int pageNo, System.Action<int, DefenceRankingInfoData, List<DefenceRankingData>> _defenceRankingDelegate) {
        requestDefenceRankingStatus = 0;
        defenceRankingDelegate = _defenceRankingDelegate;
        DefenceRankingAction action = new DefenceRankingAction();
        action.request2Server(pageNo);
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceRankingStatus = ExceptionHandler(t.Error);
                if (defenceRankingDelegate != null) {
                    defenceRankingDelegate(requestDefenceRankingStatus, null, new List<DefenceRankingData>());
                    defenceRankingDelegate = null;
                }
            }
        });
        requestDefenceRankingStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceRanking(int result, DefenceRankingInfoData info, List<DefenceRankingData> list) {
        if (defenceRankingDelegate != null) {
            defenceRankingDelegate(result, info, list);
            defenceRankingDelegate = null;
        }
        requestDefenceRankingStatus = 2;
    }

    /// <summary>
    /// Uses DefenceTotalRankingAction but the same status and callback fields as
    /// requestDefenceRanking. ReceiveDefenceTotalRanking forwards to ReceiveDefenceRanking, so both
    /// kinds finish in one place.
    /// </summary>
    public void requestDefenceTotalRanking(int pageNo, System.Action<int, DefenceRankingInfoData, List<DefenceRankingData>> _defenceRankingDelegate) {
        requestDefenceRankingStatus = 0;
        defenceRankingDelegate = _defenceRankingDelegate;
        DefenceTotalRankingAction action = new DefenceTotalRankingAction();
        action.request2Server(pageNo);
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceRankingStatus = ExceptionHandler(t.Error);
                if (defenceRankingDelegate != null) {
                    defenceRankingDelegate(requestDefenceRankingStatus, null, new List<DefenceRankingData>());
                    defenceRankingDelegate = null;
                }
            }
        });
        requestDefenceRankingStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwarding keeps a single completion path for both ranking kinds: callback, clear, status 2.
    /// </summary>
    public void ReceiveDefenceTotalRanking(int result, DefenceRankingInfoData info, List<DefenceRankingData> list) {
        ReceiveDefenceRanking(result, info, list);
    }

    /// <summary>
    /// Has its own callback field for team entries but shares requestDefenceRankingStatus with the
    /// other two ranking requests. On error the callback gets null info and an empty team list.
    /// </summary>
    public void requestDefenceTeamRanking(System.Action<int, DefenceRankingInfoData, List<DefenceRankingTeamData>> _defenceTeamRankingDelegate) {
        requestDefenceRankingStatus = 0;
        defenceTeamRankingDelegate = _defenceTeamRankingDelegate;
        DefenceTeamRankingAction action = new DefenceTeamRankingAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceRankingStatus = ExceptionHandler(t.Error);
                if (defenceTeamRankingDelegate != null) {
                    defenceTeamRankingDelegate(requestDefenceRankingStatus, null, new List<DefenceRankingTeamData>());
                    defenceTeamRankingDelegate = null;
                }
            }
        });
        requestDefenceRankingStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceTeamRanking(int result, DefenceRankingInfoData info, List<DefenceRankingTeamData> list) {
        if (defenceTeamRankingDelegate != null) {
            defenceTeamRankingDelegate(result, info, list);
            defenceTeamRankingDelegate = null;
        }
        requestDefenceRankingStatus = 2;
    }

    /// <summary>
    /// Posts the value under "damage". It completes through ReceiveDefenceSendDamage, whose
    /// callback gets only the result.
    /// </summary>
    public void RequestDefenceSendDamage(int damage, System.Action<int> _defenceSendDamageDelegate) {
        requestDefenceSendDamageStatus = 0;
        defenceSendDamageDelegate = _defenceSendDamageDelegate;
        DefenceSendDamageAction action = new DefenceSendDamageAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("damage", damage));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceSendDamageStatus = ExceptionHandler(t.Error);
                if (defenceSendDamageDelegate != null) {
                    defenceSendDamageDelegate(requestDefenceSendDamageStatus);
                    defenceSendDamageDelegate = null;
                }
            }
        });
        requestDefenceSendDamageStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceSendDamage(int result) {
        if (defenceSendDamageDelegate != null) {
            defenceSendDamageDelegate(result);
            defenceSendDamageDelegate = null;
        }
        requestDefenceSendDamageStatus = 2;
    }

    /// <summary>
    /// Sends no post data. It completes in ReceiveDefenceRecvDamage, or reports null data on error.
    /// </summary>
    public void RequestDefenceRecvDamage(System.Action<int, DefenceRecvDamageData> _defenceRecvDamageDelegate) {
        requestDefenceRecvDamageStatus = 0;
        defenceRecvDamageDelegate = _defenceRecvDamageDelegate;
        DefenceRecvDamageAction action = new DefenceRecvDamageAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestDefenceRecvDamageStatus = ExceptionHandler(t.Error);
                if (defenceRecvDamageDelegate != null) {
                    defenceRecvDamageDelegate(requestDefenceRecvDamageStatus, null);
                    defenceRecvDamageDelegate = null;
                }
            }
        });
        requestDefenceRecvDamageStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveDefenceRecvDamage(int result, DefenceRecvDamageData data) {
        if (defenceRecvDamageDelegate != null) {
            defenceRecvDamageDelegate(result, data);
            defenceRecvDamageDelegate = null;
        }
        requestDefenceRecvDamageStatus = 2;
    }

    /// <summary>
    /// Fetches one prize box by posting its id, and starts the send with the action's
    /// Request2Server. Each prize box request kind has its own status and callback.
    /// </summary>
    public void RequestPrizeBox(GetPrizeBoxDelegate _getPrizeBoxDelegate, int boxId) {
        requestPrizeBoxStatus = 0;
        getPrizeBoxDelegate = _getPrizeBoxDelegate;
        PrizeBoxAction action = new PrizeBoxAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("id", boxId));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestPrizeBoxStatus = ExceptionHandler(t.Error);
                if (getPrizeBoxDelegate != null) {
                    getPrizeBoxDelegate(requestPrizeBoxStatus, null);
                    getPrizeBoxDelegate = null;
                }
            }
        });
        requestPrizeBoxStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceivePrizeBox(int result, PrizeBoxData data) {
        if (getPrizeBoxDelegate != null) {
            getPrizeBoxDelegate(result, data);
            getPrizeBoxDelegate = null;
        }
        requestPrizeBoxStatus = 2;
    }

    /// <summary>
    /// Posts the box id, the count num and the token under "tok". The callback gets the resulting
    /// box data on success and null on error.
    /// </summary>
    public void RequestOpenPrizeBox(OpenPrizeBoxDelegate _openPrizeBoxDelegate, int boxId, int num, string token) {
        requestOpenPrizeBoxStatus = 0;
        openPrizeBoxDelegate = _openPrizeBoxDelegate;
        OpenPrizeBoxAction action = new OpenPrizeBoxAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("id", boxId));
        postDataList.Add(new PostData("num", num));
        postDataList.Add(new PostData("tok", token));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestOpenPrizeBoxStatus = ExceptionHandler(t.Error);
                if (openPrizeBoxDelegate != null) {
                    openPrizeBoxDelegate(requestOpenPrizeBoxStatus, null);
                    openPrizeBoxDelegate = null;
                }
            }
        });
        requestOpenPrizeBoxStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveOpenPrizeBox(int result, PrizeBoxData data) {
        if (openPrizeBoxDelegate != null) {
            openPrizeBoxDelegate(result, data);
            openPrizeBoxDelegate = null;
        }
        requestOpenPrizeBoxStatus = 2;
    }

    /// <summary>
    /// Posts only the box id and the token under "tok". It completes in ReceiveResetPrizeBox with
    /// the box data.
    /// </summary>
    public void RequestResetPrizeBox(ResetPrizeBoxDelegate _resetPrizeBoxDelegate, int boxId, string token) {
        requestResetPrizeBoxStatus = 0;
        resetPrizeBoxDelegate = _resetPrizeBoxDelegate;
        ResetPrizeBoxAction action = new ResetPrizeBoxAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("id", boxId));
        postDataList.Add(new PostData("tok", token));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestResetPrizeBoxStatus = ExceptionHandler(t.Error);
                if (resetPrizeBoxDelegate != null) {
                    resetPrizeBoxDelegate(requestResetPrizeBoxStatus, null);
                    resetPrizeBoxDelegate = null;
                }
            }
        });
        requestResetPrizeBoxStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveResetPrizeBox(int result, PrizeBoxData data) {
        if (resetPrizeBoxDelegate != null) {
            resetPrizeBoxDelegate(result, data);
            resetPrizeBoxDelegate = null;
        }
        requestResetPrizeBoxStatus = 2;
    }

    /// <summary>
    /// Posts the area id. The callback gets PrizeBoxPointGenerateData on success and null on error.
    /// </summary>
    public void RequestGeneratePrizeBoxPoint(int areaId, GeneratePrizeBoxPointDelegate _generatePrizeBoxPointDelegate) {
        requestGeneratePrizeBoxPointStatus = 0;
        generatePrizeBoxPointDelegate = _generatePrizeBoxPointDelegate;
        GeneratePrizeBoxPointAction action = new GeneratePrizeBoxPointAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("areaId", areaId));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestGeneratePrizeBoxPointStatus = ExceptionHandler(t.Error);
                if (generatePrizeBoxPointDelegate != null) {
                    generatePrizeBoxPointDelegate(requestGeneratePrizeBoxPointStatus, null);
                    generatePrizeBoxPointDelegate = null;
                }
            }
        });
        requestGeneratePrizeBoxPointStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void ReceiveGeneratePrizeBoxPoint(int result, PrizeBoxPointGenerateData data) {
        if (generatePrizeBoxPointDelegate != null) {
            generatePrizeBoxPointDelegate(result, data);
            generatePrizeBoxPointDelegate = null;
        }
        requestGeneratePrizeBoxPointStatus = 2;
    }

    /// <summary>
    /// Unlike the list-based requests, the request data becomes a JSON object through
    /// Parse2JsonObject and goes in as the second argument of preparePostData, with a null list.
    /// The error path reports resultu 0, a null card list and a total money of 0.
    /// </summary>
    public void RequestEditDeckExAwakeEquip(EditDeckExAwakeEquipContainer.RequestData requestData, EditDeckExAwakeEquipDelegate _editDeckExAwakeEquipDelegate) {
        requestEditDeckExAwakeEquipStatus = 0;
        editDeckExAwakeEquipDelegate = _editDeckExAwakeEquipDelegate;
        EditDeckExAwakeEquipAction action = new EditDeckExAwakeEquipAction();
        action.preparePostData(null, action.Parse2JsonObject(requestData));
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestEditDeckExAwakeEquipStatus = ExceptionHandler(t.Error);
                if (editDeckExAwakeEquipDelegate != null) {
                    editDeckExAwakeEquipDelegate(requestEditDeckExAwakeEquipStatus, 0, null, 0);
                    editDeckExAwakeEquipDelegate = null;
                }
            }
        });
        requestEditDeckExAwakeEquipStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void RecieveEditDeckExAwakeEquip(int result, int resultu, ArrayList userCardDataList, int totalMoney) {
        if (editDeckExAwakeEquipDelegate != null) {
            editDeckExAwakeEquipDelegate(result, resultu, userCardDataList, totalMoney);
            editDeckExAwakeEquipDelegate = null;
        }
        requestEditDeckExAwakeEquipStatus = 2;
    }

    // requestData が null なら取得、あれば更新
    public void RequestEditDeckExAwakeSupporterEquip(EditDeckExAwakeSupporterEquipContainer.RequestData requestData, EditDeckExAwakeSupporterEquipDelegate _editDeckExAwakeSupporterEquipDelegate) {
        requestEditDeckExAwakeSupporterEquipStatus = 0;
        editDeckExAwakeSupporterEquipDelegate = _editDeckExAwakeSupporterEquipDelegate;
        EditDeckExAwakeSupporterEquipAction action = new EditDeckExAwakeSupporterEquipAction();
        // For a fetch, preparePostData gets null and request2Server gets false. For an update, the
        // list comes from Parse2PostDataList and request2Server gets true.
        action.preparePostData(requestData != null ? action.Parse2PostDataList(requestData) : null);
        action.request2Server(requestData != null);
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestEditDeckExAwakeSupporterEquipStatus = ExceptionHandler(t.Error);
                if (editDeckExAwakeSupporterEquipDelegate != null) {
                    // Error placeholders: resultu 0, null receive data and null tutorial info.
                    editDeckExAwakeSupporterEquipDelegate(requestEditDeckExAwakeSupporterEquipStatus, 0, null, null);
                    editDeckExAwakeSupporterEquipDelegate = null;
                }
            }
        });
        requestEditDeckExAwakeSupporterEquipStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void RecieveEditDeckExAwakeSupporterEquip(int result, int resultu, EditDeckExAwakeSupporterEquipContainer.RecieveData[] recieveDatas, EditDeckExAwakeSupporterEquipContainer.TutorialInfo tutorialInfo) {
        if (editDeckExAwakeSupporterEquipDelegate != null) {
            editDeckExAwakeSupporterEquipDelegate(result, resultu, recieveDatas, tutorialInfo);
            editDeckExAwakeSupporterEquipDelegate = null;
        }
        requestEditDeckExAwakeSupporterEquipStatus = 2;
    }

    /// <summary>
    /// Reuses the shared extension action with extensionType set to TOWERDUNGEON before posting the
    /// event id. RequestIdolCats2Data uses the same action class with another type.
    /// </summary>
    public void RequestTowerDungeonData(int eventId, TowerDungeonEventDelegate _towerDungeonEventDelegate) {
        requestTowerDungeonDataStatus = 0;
        towerDungeonEventDelegate = _towerDungeonEventDelegate;
        EventDungeonExtensionAction action = new EventDungeonExtensionAction();
        action.extensionType = EventDungeonExtensionAction.ExtensionType.TOWERDUNGEON;
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData(EventDungeonExtensionAction.API_PARAM_EVENT_ID, eventId));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestTowerDungeonDataStatus = ExceptionHandler(t.Error);
                if (towerDungeonEventDelegate != null) {
                    towerDungeonEventDelegate(requestTowerDungeonDataStatus);
                    towerDungeonEventDelegate = null;
                }
            }
        });
        requestTowerDungeonDataStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Stores the floor list in TowerDungeonManager before calling back, so the callback can read
    /// it there. The callback itself gets only the result. A negative result, such as -50002, skips
    /// the store.
    /// </summary>
    public void ReceiveTowerDungeonData(int result, TowerDungeonFloorListData data) {
        if (result >= 0) {
            EL_Singleton<TowerDungeonManager>.GetInstance().SetTowerDungeonFloorListData(data);
        }
        if (towerDungeonEventDelegate != null) {
            towerDungeonEventDelegate(result);
            towerDungeonEventDelegate = null;
        }
        requestTowerDungeonDataStatus = 2;
    }

    /// <summary>
    /// Has no separate receive method; the OnComplete handler finishes both outcomes. On success
    /// the status becomes 2 and the callback gets 1. On error the ExceptionHandler code goes into
    /// the status and is passed to the callback too.
    /// </summary>
    public void SetTowerDungeonFloor(int eventId, int floor, TowerDungeonFloorDelegate _towerDungeonFloorDelegate) {
        requestTowerDungeonFloorStatus = 0;
        towerDungeonFloorDelegate = _towerDungeonFloorDelegate;
        SetEventDungeonExtensionAction action = new SetEventDungeonExtensionAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData(SetEventDungeonExtensionAction.API_PARAM_EVENT_ID, eventId));
        postDataList.Add(new PostData(SetEventDungeonExtensionAction.API_PARAM_EVENT_FLOOR, floor));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            requestTowerDungeonFloorStatus = t.Error != null ? ExceptionHandler(t.Error) : 2;
            if (towerDungeonFloorDelegate != null) {
                towerDungeonFloorDelegate(t.Error != null ? requestTowerDungeonFloorStatus : 1);
                towerDungeonFloorDelegate = null;
            }
        });
        requestTowerDungeonFloorStatus = 1;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Keeps no status field, so none of the status comparisons tracks this request; only the
    /// callback is stored. The error handler calls the callback only when there was an error and a
    /// callback is still set.
    /// </summary>
    public void RequestIdolCats2Data(int eventId, IdolCats2EventDelegate _idolCats2EventDelegate) {
        idolCats2EventDelegate = _idolCats2EventDelegate;
        EventDungeonExtensionAction action = new EventDungeonExtensionAction();
        action.extensionType = EventDungeonExtensionAction.ExtensionType.IDOL_CATS2;
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData(EventDungeonExtensionAction.API_PARAM_EVENT_ID, eventId));
        action.preparePostData(postDataList, null);
        action.Request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null && idolCats2EventDelegate != null) {
                idolCats2EventDelegate(ExceptionHandler(t.Error));
                idolCats2EventDelegate = null;
            }
        });
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Stores non-null data on GameManager whatever the result is, then calls back with the result
    /// alone. Null data skips the store.
    /// </summary>
    public void ReceiveIdolCats2Data(int result, IdolCats2Data data) {
        if (data != null) {
            EL_Singleton<GameManager>.GetInstance().SetIdolCats2Data(data);
        }
        if (idolCats2EventDelegate != null) {
            idolCats2EventDelegate(result);
            idolCats2EventDelegate = null;
        }
    }

    /// <summary>
    /// Stores non-null collection data on GameManager. It has no callback or status field, and the
    /// result is not used.
    /// </summary>
    public void ReceiveCollectionEventItemRack(int result, CollectionData data) {
        if (data != null) {
            EL_Singleton<GameManager>.GetInstance().SetCollectionData(data);
        }
    }

    /// <summary>
    /// Ignores the reply and only marks the raid shout request as received.
    /// ReceiveSetRaidShoutNewEdit writes the same status field.
    /// </summary>
    public void ReceiveRaidShoutNewInfo(int result, RaidShoutNewInfoData info) {
        requestRaidShoutNewInfoStatus = 2;
    }

    /// <summary>
    /// Shares requestRaidShoutNewInfoStatus with ReceiveRaidShoutNewInfo, so either reply clears
    /// the same busy flag.
    /// </summary>
    public void ReceiveSetRaidShoutNewEdit(int result, int resultu) {
        requestRaidShoutNewInfoStatus = 2;
    }

    /// <summary>
    /// Only marks the purchase lock state request as received; the result codes and message are not
    /// used here.
    /// </summary>
    public void ReceivePurchaseLockState(int result, int resultu, string msg) {
        requestPurchaseLockStateStatus = 2;
    }

    /// <summary>
    /// Only marks the update request as received; it ignores its arguments like
    /// ReceivePurchaseLockState.
    /// </summary>
    public void ReceiveUpdatePurchaseLockState(int result, int resultu, string msg) {
        requestUpdatePurchaseLockStateStatus = 2;
    }

    /// <summary>
    /// Ignores the user status and portal data and only sets the raid portal status to 2.
    /// </summary>
    public void ReceiveRaidPortal(int result, UserStatusData userStatusData, RaidPortalData data) {
        requestRaidPortalStatus = 2;
    }

    /// <summary>
    /// Sets its own requestRaidPortalAgainStatus, not the raid portal status, although it takes the
    /// same argument types.
    /// </summary>
    public void ReceiveRaidAgain(int result, UserStatusData userStatusData, RaidPortalData data) {
        requestRaidPortalAgainStatus = 2;
    }

    /// <summary>
    /// Ignores the ranking data and only marks the raid ranking request as received.
    /// </summary>
    public void receiveRaidRanking(int result, bool isComplete, RaidRankInfoData info, RaidRankData userRank, List<RaidRankData> rankList) {
        requestRaidRankingStatus = 2;
    }
}
