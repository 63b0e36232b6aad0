/*
 * Declares the callback signatures nested in the NetworkRequestManager partial class; there is no
 * logic or state here, only delegate types that code outside can name as NetworkRequestManager.X.
 * Most signatures lead with an int result, resultu or status, followed by the data objects for
 * that call. Several operations instead have a separate error delegate that receives just an int
 * state. Three delegates return a RequestImageAction rather than void. Because each delegate is a
 * distinct type, one method with matching parameters can be bound to any of them, but an instance
 * of one cannot be assigned to another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Network request manager.
/// 通信用のパラメータが共通している処理
/// </summary>
public partial class NetworkRequestManager
{
	public delegate void AuthQuizAccountDelegate(int status, AdvancedUserData advancedUserData);

	/// <summary>
	/// Takes eight required arguments followed by seven optional ones. Defaults on a delegate's
	/// parameters apply at the invocation, whatever defaults the bound method declares, so a call
	/// passing only the first eight arguments hands the target null for all six optional data
	/// objects and -1 for overwriteLimitType.
	/// </summary>
	public delegate void BattleLogSendDelegate(int result, RewardData questRewardData, RewardData stageRewardData, RewardData worldRewardData, RewardData treasureRewardData, RewardAdData adData, UserStatusData userStatuasData, ArrayList levelDataList, SubmissionReceiveData smRecvData = null, EvDungeonPointData evDungeonPointData = null, ActScoreQuestData actScoreQuestData = null, EventResultData evaEventResultData = null, EventPictBookResultData eventPictBookResultData = null, AdditionalResultUesrStatusData addResultUserStatusData = null, int overwriteLimitType = -1);

	public delegate void CardBulkEvolveDelegate(int result, RecieveCardEvolveData data);

	public delegate void CardBulkEvolveRequestMaterialDelegate(int result, CardBulkEvolveRequestMaterialData data);

	/// <summary>
	/// Reports the composition outcome with before and after values side by side:
	/// oldAwakeSkillLevel/newAwakeSkillLevel, oldPlusLimit/newPlusLimit and
	/// oldPlusStatus/newPlusStatus, next to the isAwakeSkillUp flag. It has no result code; the
	/// separate CardCompoErrorDelegate below carries only an int state.
	/// </summary>
	public delegate void CardCompoDelegate(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel, int oldPlusLimit, int newPlusLimit, int oldPlusStatus, int newPlusStatus, CardCompoAction.ComposedExAwakeData exAwakeData);

	public delegate void CardCompoErrorDelegate(int state);

	public delegate void CardDecompoDelegate(int result,int totalMoney, ArrayList userCardDataList, int addPlace, string url, string title);

	public delegate void CardDecompoDstDelegate(ArrayList cardDataList, int randomCount);

	public delegate void CardDecompoDstErrorDelegate(int state);

	public delegate void CardDecompoErrorDelegate(int state);

	/// <summary>
	/// The space before the parameter list is only formatting. Like the other success/error pairs,
	/// the success form carries data objects and no status code, while
	/// CardDetachExAwakeErrorDelegate takes just an int.
	/// </summary>
	public delegate void CardDetachExAwakeDelegate (UserCardData baseUserCard, UserCardData detachedUserCard, int addPlace);

	public delegate void CardDetachExAwakeErrorDelegate (int state);

	public delegate void CardEvolveDelegate(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, int addPlace);

	public delegate void CardEvolveErrorDelegate(int state);

	/// <summary>
	/// Some signatures, such as this one, use a typed List&lt;UserCardData&gt;. Others, such as
	/// CardNewTagUpdateDelegate, pass an ArrayList whose elements arrive as object, so those
	/// targets must cast each entry to the type they expect.
	/// </summary>
	public delegate void CardExchangeExecDelegate(int result, List<UserCardData> userCardDataList);

	public delegate void CardExchangeListDelegate(int result, CardExchangeListData data);

	public delegate void CardExchangeStatusDelegate(int result);

	public delegate void CardExchangeTargetDelegate(int result, string groupName, List<UserCardData> userCardDataList);

	public delegate void CardNewTagUpdateDelegate(int result, ArrayList userCardDataList);

	public delegate void CardResetManaDelegate(int result, UserCardData cardData);

	public delegate void CardSellDelegate(int sales,int totalMoney);

	public delegate void CardSellErrorDelegate(int state);

	/// <summary>
	/// Success delegates with no parameters, such as this one and CardWarehouseDrawDelegate,
	/// deliver no data at all; the call itself is the only signal, and any code goes to the
	/// matching ErrorDelegate.
	/// </summary>
	public delegate void CardWarehouseDelegate();

	public delegate void CardWarehouseDrawDelegate();

	public delegate void CardWarehouseDrawErrorDelegate(int state);

	public delegate void CardWarehouseErrorDelegate(int state);

	public delegate void CatMessageDataListDelegate(ArrayList catMessageDataList);

	public delegate void ChangeQuizAccountPasswordDelegate(int result);

	public delegate void CheckContinueDelegate(int result, UserStatusData userStatusData);

	public delegate void CheckEvolveDecompoDelegate(int result, DecompoMaterialCardData data);

	public delegate void CheckPurchaseDelegate(int result, AgeLimitData ageLimitData);

	/// <summary>
	/// The last two parameters are optional, so an invocation may stop after advancedUserData. The
	/// target then receives -1 for resultu and null for presentStatusData, and must treat both as
	/// possibly absent.
	/// </summary>
	public delegate void CheckRegisteredDelegate(int status, int userId, AdvancedUserData advancedUserData, int resultu = -1, NewPresentStatusData presentStatusData = null);

	public delegate void ClearDeckDataByQuestDelegate(int result, ClearDeckData data);

	public delegate void ClearDeckDataPostDelegate(int result);

	public delegate void ClearDeckPostFavoriteDelegate(int result);

	public delegate void CollectionEventItemRackDelegate(int result);

	/// <summary>
	/// Unlike the void callbacks, the three Create...Request delegates return a RequestImageAction.
	/// This makes them factories: the bound method builds the request object and hands it back to
	/// whoever invokes the delegate.
	/// </summary>
	public delegate RequestImageAction CreateCommonImageRequest(object imgContainingData);

	public delegate RequestImageAction CreateDungeonImageRequest(int index, string path, string[] imgNameArray);

	/// <summary>
	/// CreateImageRequest takes the same object imgData and int imageSizeType that SetImage
	/// receives. SetCommonImage likewise matches CreateCommonImageRequest through object
	/// imgContainingData, so one data object can be carried from request creation to texture
	/// delivery.
	/// </summary>
	public delegate RequestImageAction CreateImageRequest(object imgData, int imageSizeType);

	public delegate void CreateQuizAccountDelegate(int status);

	public delegate void DefenderQuestDataDelegate(int result, QuestData questData, List<DefenceQuestMemberData> memberData);

	/// <summary>
	/// Shares its first eight parameters with BattleLogSendDelegate but has no optional ones. Every
	/// invocation must therefore supply all eleven arguments, including the three defence and raid
	/// result objects.
	/// </summary>
	public delegate void DelegateLogSend(int result, RewardData questRewardData, RewardData stageRewardData, RewardData worldRewardData, RewardData treasureRewardData, RewardAdData adData, UserStatusData userStatuasData, ArrayList levelDataList, DefenceBattleRewardData battleRewardData, DefenceDamageRankingData battleDamageRankingData, RaidSubmissionResultReceiveData smResultRecvData);

	/// <summary>
	/// DelegateRaidStep, EventDungeonStepDelegate, PvnStepDelegate and QuestStepDataDelegate all
	/// have the signature (int resultu, QuestStepResultData). One method can be bound to any of
	/// them, but a variable of one type cannot be assigned to another without wrapping it in a new
	/// delegate.
	/// </summary>
	public delegate void DelegateRaidStep(int resultu, QuestStepResultData resultData);

	public delegate void DeleteFollowUserDelegate(int status, UserStatusData userStatusData,FriendTotalNumData friendTotalNumData);

	public delegate void DeleteFollowUserErrorDelegate(int status);

	public delegate void DeleteFollowerUserDelegate(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);

	public delegate void DeleteFollowerUserErrorDelegate(int status);

	/// <summary>
	/// Event area delegates such as this one, EVEEventDataDelegate, KonyEventDataDelegate and
	/// UHGEventDataDelegate take only the area data object and no result code, so a target has
	/// nothing but that object to inspect.
	/// </summary>
	public delegate void DieEventDataDelegate(DieEventAreaData data);

	public delegate void DieEventHQDelegate(int result, DieEventHQData data);

	public delegate void DieEventMoveTeamDelegate( int result, AreaData area );

	/// <summary>
	/// Texture callbacks take a UnityEngine Texture2D directly, while DownloadTipsDelegate below
	/// takes no parameters at all.
	/// </summary>
	public delegate void DownloadGachaBadgeDelegate(Texture2D texture);

	public delegate void DownloadRaidBadgeDelegate(Texture2D texture);

	public delegate void DownloadTipsDelegate();

	public delegate void EVEEventDataDelegate( EVEEventAreaData data );

	/// <summary>
	/// Carries two status integers, result and resultu, as do FriendMutualFollowDelegate,
	/// PurchaseLockDelegate, RaidShoutNewEditDelegate and UpdatePurchaseLockDelegate. Both are
	/// passed on every invocation, so the target decides which one it checks.
	/// </summary>
	public delegate void EditDeckExAwakeEquipDelegate(int result, int resultu, ArrayList userCardDataList, int totalMoney);

	/// <summary>
	/// The received data arrives as an array of the nested
	/// EditDeckExAwakeSupporterEquipContainer.RecieveData type, together with that container's
	/// TutorialInfo.
	/// </summary>
	public delegate void EditDeckExAwakeSupporterEquipDelegate(int result, int resultu, EditDeckExAwakeSupporterEquipContainer.RecieveData[] recieveDatas, EditDeckExAwakeSupporterEquipContainer.TutorialInfo tutorialInfo);

	public delegate void EsterellaEventDataDelegate(EsterellaEventAreaData data);

	public delegate void EventAreaExpansionSceneDelegate( int result );

	public delegate void EventDungeonPrologTalkScriptDelegate(int resultu, TalkScriptData talkScriptData);

	public delegate void EventDungeonStepDelegate(int resultu, QuestStepResultData resultData);

	public delegate void EventDungeonTalkScriptDelegate(int resultu, List<TalkScriptData> talkScriptList, bool clearPresentFlg);

	public delegate void EventExpansionSceneDelegate( int result );

	public delegate void EvolMapDataDelegate(int result, EvolMapData data);

	public delegate void FavoriteClearDeckDataDelegate(int result, FavoriteClearDeckData data);

	public delegate void FollowerFollowingNumDelegate(int result, FriendTotalNumData friendTotalNumData);

	public delegate void FriendCandidateListDelegate(int result, int pageMax, ArrayList friendCandidateList);

	/// <summary>
	/// Spans two lines and takes thirteen positional parameters. isFollowing and isFollower are
	/// adjacent bools, as are messagePossibility and greetingFlag, so swapping either pair at an
	/// invocation compiles without error.
	/// </summary>
	public delegate void FriendDetailDelegate(int result,UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
	                                          int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility,bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail);

	public delegate void FriendFollowDelegate(int result, FriendFollowData friendFollowData);

	public delegate void FriendMutualFollowDelegate(int result, int resultu);

	/// <summary>
	/// With sixteen parameters, this is the widest signature here. gachaBannerDataList,
	/// multiEventGachaList and gachaUserStatusList are adjacent ArrayLists, so a misordered
	/// argument still compiles. The last parameter, tagIdx, has the nested type
	/// GachaMenuNew.GACHATAB.
	/// </summary>
	public delegate void GachaDataListDelegate(int result, bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData evGachaData, ArrayList gachaBannerDataList, ArrayList multiEventGachaList, ArrayList gachaUserStatusList, GachaProbInfo probInfo, GachaExplainData explainData, GachaNewData gachaNewData, List<GachaTabInfoData> gachaTabInfoDataList, int tutorialTenShotID, GachaMenuNew.GACHATAB tagIdx);

	public delegate void GachaExeDelegate(int resultu, ArrayList gachaResultList, UserStatusData userStatusData, int nextGachaCost, bool shouldReloadMenu, ArrayList gachaUserStatusList, bool noAgainButton);

	public delegate void GeneratePrizeBoxPointDelegate(int result, PrizeBoxPointGenerateData data);

	public delegate void GetAreaEventPictBookDelegate(int result, EventPictBookData pBookData, string bannerPath);

	public delegate void GetBeginnerMissionCompDelegate(int result, string header, string message);

	public delegate void GetBeginnerMissionDelegate(int result, BeginnerMissionData missionData, List<BeginnerMissionItemData> missionList);

	public delegate void GetEVEInfoListDelegate( int result, EVEListData data );

	public delegate void GetMassiveRaidBattleInfoDelegate( int result, List<MassiveRaidBattleInfoData> infoList );

	public delegate void GetNewGamePlusConfirmDelegate(int status, GetNewGamePlusConfirmData newGamePlusConfirmData);

	public delegate void GetPrizeBoxDelegate(int result, PrizeBoxData data);

	public delegate void GetRaidShoutNewInfoDelegate(int result, RaidShoutNewInfoData info);

	public delegate void GetShopInfoDelegate(int result, EventShopData shopData, List<EventItemShopData> itemList);

	public delegate void GoodGenreQuizDelegate(int result, ArrayList quizDataList);

	public delegate void GoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData);

	public delegate void GrowUpAvatarDataDelegate(int result, GrowUpAvatarResultData resultData);

	public delegate void GrowUpCharacterDataDelegate(int result, GrowUpCharacterResultData resultData);

	public delegate void GuildInfoDelegate(int result, GuildInfoData guildInfo);

	public delegate void IdolCats2EventDelegate( int result );

	public delegate void ImageCacheFinished(int result);

	public delegate void ImageRequestDelegate(int status);

	public delegate void ImproveAreaAwakeFacilityDataDelegate(int result, ImproveAreaAwakeFacilityResultData resultData);

	public delegate void KonyEventDataDelegate( KonyEventAreaData data );

	public delegate void ListEventDelegate( int result, List<DungeonData> dungeonDataList );

	public delegate void ListEventDungeonDelegate( int result, ArrayList questDataEventDungeonList );

	/// <summary>
	/// Unlike ListMessageDelegate, which puts result first and pageMax last, this one opens with
	/// maxPage and has no result code; a status goes only to ListFriendErrorDelegate.
	/// </summary>
	public delegate void ListFriendDelegate(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData);

	public delegate void ListFriendErrorDelegate(int status);

	public delegate void ListMemoirsDelegate(int result, List<MemoirsData> memoirsList, int areaId);

	public delegate void ListMemoirsTalkDataDelegate(int result, ListMemoirsTalkData memoirsTalkData);

	public delegate void ListMessageDelegate(int result, ArrayList friendMessageDataList, int pageMax);

	public delegate void ListMessageSendFriendDelegate(int result, ArrayList friendDataList, int pageMax);

	public delegate void ListPurchaseItemDelegate(int result, List<PurchaseItemData> pucrchaseItemList);

	public delegate void ListTalkQuestDataDelegate(int resultu, ListTalkQuestData talkScriptData);

	public delegate void MarelessRiverieEventDataDelegate(MarelessReverieEventAreaData data);

	public delegate void MassiveRaidHistoryDelegate(int result, List<MassiveRaidHistoryData> historyList);

	public delegate void MassiveRaidReinforcementDelegate(int result);

	public delegate void MaterialBoListDelegate(int result, ArrayList materialBoxList, SellRewardData sellRewardDataSet, int categoryId, string filterEvolType, string filterAttrType);

	public delegate void MaterialBoxPutInDelegate();

	public delegate void MaterialBoxPutInErrorDelegate(int state);

	/// <summary>
	/// Materials arrive in a Dictionary keyed by int, so a target can look one up directly instead
	/// of scanning a list.
	/// </summary>
	public delegate void MaterialListDataDelegate(int result, Dictionary<int, MaterialListData> dict);

	public delegate void NewGamePlusDelegate(int status);

	public delegate void NewNHashDelegate(int status);

	/// <summary>
	/// Repeats PresentDataListDelegate's parameters in the same order and appends filterTotal after
	/// the list. The two are separate types, so an instance of one cannot be assigned to the other.
	/// </summary>
	public delegate void NewPresentListDelegate(int result, int total, int pageMax, ArrayList presentDataList, int filterTotal);

	public delegate void NotificationRegistrationDelegate( int result );

	public delegate void OnRetryRequestImageDelegate();

	public delegate void OnVoteAcceptPresent(int result);

	public delegate void OnVoteComplete(int result, VoteResponseData data);

	public delegate void OpenPrizeBoxDelegate(int result, PrizeBoxData data);

	public delegate void ParentalPasswordDelegate(int result, UserStatusData userStatusData);

	public delegate void PresentAcceptDelegate(int result, ArrayList presentAcceptList, ArrayList lvUpList, string resultMessage);

	public delegate void PresentDataListDelegate(int result, int total, int pageMax, ArrayList presentDataList);

	public delegate void PurchaseLockDelegate(int result, int resultu, string msg);

	public delegate void PurchasedEventItemDelegate(int result, PurchaseEventItemData data);

	public delegate void PvnGetQuestDelegate(int resultu, List<QuestDataForPvn> questDataList, string rankupComment, string bannerImg, string bonusTagImg, string ruleText);

	public delegate void PvnLogSendDelegate(int result, RewardData questReward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList, PvnEvResultData evResultData);

	public delegate void PvnLoseSendDelegate(int result, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, PvnEvResultData evResultData);

	public delegate void PvnMatchUserDelegate(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData, QuestDataForPvn questData, PvnBestScoreData bestScore);

	public delegate void PvnStepDelegate(int resultu, QuestStepResultData resultData);

	public delegate void QuestDataListDelegate(int result, ArrayList questDataList);

	public delegate void QuestStepDataDelegate(int resultu, QuestStepResultData resultData);

	public delegate void RaidShoutNewEditDelegate(int result, int resultu);

	public delegate void RecieveImage(int result, int imageSizeType);

	/// <summary>
	/// Delivers all textures as one Texture2D array with a single result code for the whole batch.
	/// </summary>
	public delegate void RecievedAllTextures(int result, Texture2D[] textureArray);

	public delegate void RegisterUserDelegate(int status);

	public delegate void RequestInputSerialDelegate(int result);

	public delegate void RequestPvnEventHistoryDelegate(int status, bool isEnable, int totalRecords, List<PvnEventHistoryData> historyList);

	public delegate void RequestPvnEventRankingDelegate(int status, bool isEnable, PvnEventRankInfoData eventInfo, PvnEventRankData userRank, List<PvnEventRankData> rankList);

	public delegate void RequestRaidValidatePublicRoomDelegate(int result, int publicState);

	public delegate void RequestSerialListDelegate(int status, List<SerialData> serialList);

	public delegate void ReserveCardListDelegate(int result, ArrayList reserveCardListDelegate);

	public delegate void ResetPrizeBoxDelegate(int result, PrizeBoxData data);

	public delegate void SacredWorldEventDataDelegate(SacredWorldEventAreaData data);

	public delegate void SendGreetingDelegate(int result,int pointTotal);

	public delegate void SendMessageDelegate(int result);

	public delegate void SetCommonImage(object imgContainingData, Texture2D texture);

	public delegate void SetEVESkillDelegate(int result, List<EVELCLItemData> eveLCLItemData);

	/// <summary>
	/// The last parameter is itself a delegate. Its RecieveImage type takes (int result, int
	/// imageSizeType), the same types as SetImage's own result and imageSizeType, so the bound
	/// method receives that callback together with the texture and imgData.
	/// </summary>
	public delegate void SetImage(int result, Texture2D texture, object imgData, int imageSizeType, RecieveImage recieveImage);

	public delegate void SetOptionSettingsDelegate(int result);

	public delegate void SetPasswordGoogleAccountDelegate(int result);

	public delegate void SetReserveCardDelegate(int result);

	public delegate void SetServerOptionParamDelegate(int result);

	public delegate void SetSupportSkillDelegate( int result );

	/// <summary>
	/// Three optional parameters default to 0, false and 0. An invocation passing only result and
	/// stageDataList hands the target smCompArea 0, areaClearFlg false and areaClearMode 0.
	/// </summary>
	public delegate void StageDataListDelegate(int result, ArrayList stageDataList, int smCompArea = 0, bool areaClearFlg = false, int areaClearMode = 0);

	/// <summary>
	/// Stamp progress comes as separate ints stampOrder, stampDay and stampGoAround.
	/// afterStampUrlList is the only typed List among the ArrayList payloads.
	/// </summary>
	public delegate void StampGetDelegate(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampItemListDataList, int stampGoAround, List<string> afterStampUrlList);

	public delegate void TopBannerEventDataDelegate( int resultu, TopBannerEventData topBannerEventData );

	public delegate void TowerDungeonEventDelegate(int result);

	public delegate void TowerDungeonFloorDelegate(int result);

	public delegate void TutorialBossEnemyDelegate(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData);

	public delegate void TutorialChoosingCardDelegate(int result, ArrayList userCardDataList);

	public delegate void TutorialStepDelegate(int result);

	public delegate void UHGEventDataDelegate( UHGEventAreaData data );

	public delegate void UpdatePurchaseLockDelegate(int result, int resultu, string msg);

	/// <summary>
	/// asList and ssList are nested List&lt;List&lt;string&gt;&gt; values: each outer element is
	/// itself a List&lt;string&gt;. They are passed beside the typed card list.
	/// </summary>
	public delegate void UserCardListDelegate(int result, List<UserCardData> userCardDataList, List<List<string>> asList, List<List<string>> ssList);

	public delegate void UserCommentUpdateDelegate(int result);

	/// <summary>
	/// Decks arrive as a jagged long[][] array, so the inner arrays may differ in length;
	/// mainDeckNo follows as a plain int.
	/// </summary>
	public delegate void UserDeckChangeDelegate(int result, long[][] decks, int mainDeckNo);

	public delegate void UserDeckChangeErrorDelegate(int state);

	public delegate void UserDeckDataListDelegate(int result, ArrayList userDeckDataList);

	/// <summary>
	/// Uses the same jagged layout as UserDeckChangeDelegate but with UserDeckData elements, and
	/// mainDeckNo comes before the decks rather than after them.
	/// </summary>
	public delegate void UserMultiDeckDataListDelegate(int result, int mainDeckNo, UserDeckData[][] userDecks);

	public delegate void UserNameUpdateDelegate(int result);

	public delegate void UserStatusDelegate(int result, UserStatusData userStatusData);

	public delegate void UserWarehouseCardListDelegate(int result, ArrayList userWarehouseCardDataList);

	public delegate void UserWarehouseStatusDelegate(int result);

	public delegate void UsingCrystalDelegate(int result, UserStatusData userStatusData);

	public delegate void VoteInfoDelegate(int result, VoteEvData voteEvData);

	/// <summary>
	/// Like most list callbacks here, the world data arrives as an untyped ArrayList after the int
	/// result.
	/// </summary>
	public delegate void WorldDataDelegate(int result, ArrayList worldDataList);
}
