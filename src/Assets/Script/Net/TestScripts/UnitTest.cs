/*
 * A static test harness in which each request method builds fixed inputs and sends one call
 * through the NetworkRequestManager singleton, passing a callback from the delegateFunc,
 * delegateFunc2 or delegateFunc3 family. The compiler picks the delegateFunc overload from the
 * delegate type each request parameter declares, and most overloads just print whatever data
 * arrives. Two static fields carry state between calls: userId feeds every request that takes a
 * user id, and dataList receives the list from the two delegateFunc overloads that take an
 * ArrayList first and then more arguments. The image helpers read dataList back, so the matching
 * list request must finish first, and each helper then acknowledges a status flag by resetting it
 * to 0.
 */
using UnityEngine;
using System.Collections;

public class UnitTest
{
	/// <summary>
	/// Shared by every request below that takes a user id and by the QuizLogData entries, so
	/// changing it retargets all of them at once.
	/// </summary>
	public static int userId = 61;
	/// <summary>
	/// Replaced, not appended to, by the delegateFunc overloads at 447 and 459;
	/// requestUserDeckImage, requestDungeonImages and requestUserCardImages then send this same
	/// list back to the server.
	/// </summary>
	public static ArrayList dataList = new ArrayList();

	/**
	 * Users.CreateUserを呼ぶテスト関数
	 */
	public static void registerUser(MonoBehaviour gameobject){
		// Clears every locally stored PlayerPrefs key before registering, so the call starts from
		// an empty local store.
		PlayerPrefs.DeleteAll();

		UserFromAttributeData fromAttributeData = new UserFromAttributeData();
		fromAttributeData.fromCode = "aaa";
		fromAttributeData.fromParam = "fff";
		fromAttributeData.fromAffiliate = "dddd";

		// All arguments are fixed test values; the delegateFunc overload used here is the one
		// whose signature matches the callback type registerUser declares.
		NetworkRequestManager.GetInstance().registerUser("testplayer",true,true,2000,12,string.Empty, true, 234, fromAttributeData,
           delegateFunc );
	}

	public static void requestGoogleAccount(MonoBehaviour gameobject){
		// Only the first returned account is used, so the array must hold at least one entry or
		// indexing 0 throws.
		NetworkNative.GoogleAccount[] accounts = NetworkNative.getGoogleAccounts();
		NetworkRequestManager.GetInstance().createGoogleAccount(accounts[0].name, accounts[0].key, 
		delegateFunc);
	}

	public static void requestAuthGoogleAccount(MonoBehaviour gameobject){
		NetworkNative.GoogleAccount[] accounts = NetworkNative.getGoogleAccounts();
		// The device id goes with the first account's name and key, so the auth request ties that
		// account to this device.
		string deviceToken = NetworkNative.getUniqueDeviceId();
		NetworkRequestManager.GetInstance().authGoogleAccount(accounts[0].name, accounts[0].key, deviceToken,
             delegateFunc);
	}

	public static void requestGoogleAccountSetPasswordAction(){
		NetworkRequestManager.GetInstance().setPasswordGoogleAccount(string.Empty, "test123", "test123", 
             delegateFunc);
	}

	public static void requestGoogleAuthForIosAction(){
		NetworkRequestManager.GetInstance().googleAuthForIos("test_0@mail.example", "test123", "testdevice", 
             delegateFunc);
	}

	public static void requestCreateQuizAccount(MonoBehaviour gameobject){
		string email = "quiz.tester3@mail.example";
		string password = "hoge11";
		string passwordConfirm = "hoge11";
		int questionId = 1;
		// In a verbatim string a doubled quote becomes one quote and the backslash stays literal,
		// so the answer carries both characters.
		string answer = @"hoge!#""$\";
		
		NetworkRequestManager.GetInstance().createQuizAccount(email,password,passwordConfirm,questionId,answer,
             delegateFunc);
	}
	
	public static void requestAuthQuizAccount(MonoBehaviour gameobject){
		// Local preferences are wiped before authenticating, as in registerUser.
		PlayerPrefs.DeleteAll();
		string email = "quiz.tester@mail.example";
		string password = "hoge11";
		NetworkRequestManager.GetInstance().authQuizAccount(email,password, 
			delegateFunc);
	}
	
	public static void requestchangeQuizAccountPassword(MonoBehaviour gameobject){
		string currentPassword = "test123";
		string newPassword = "123456";
		string newPasswordConfirm = "123456";
		NetworkRequestManager.GetInstance().changeQuizAccountPassword(currentPassword,newPassword,newPasswordConfirm, 
			delegateFunc);
	}

	public static void requestChangeQuizAccountQuestion(MonoBehaviour gameobject){
		int questionId = 1;
		// Same verbatim-string rules as in requestCreateQuizAccount, so this answer also contains
		// a literal quote and backslash.
		string answer = @"\""%$%#";
		NetworkRequestManager.GetInstance().changeQuizAccountQuestion(questionId,answer,
			delegateFunc);
	}
	
	public static void requestCheckRegister(MonoBehaviour gameobject){
	}
	
	public static void requestUserDeckData(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestUserDeckData(userId,
             delegateFunc);
	}

	public static void requestUserDeckImage(){

		// Runs only once the deck list status reads 2, and it sends dataList, which at that point
		// should hold the list stored by the callback of requestUserDeckData.
		if(NetworkRequestManager.requestUserDeckDataListStatus == 2){
			NetworkRequestManager.GetInstance().requestUserDeckImageSmall( dataList,
			delegateFunc );
			// Resetting to 0 keeps repeated calls from sending the image request again for the
			// same list.
			NetworkRequestManager.requestUserDeckDataListStatus = 0;
		}else
		if(NetworkRequestManager.requestUserDeckImageSmallStatus == 2){
			NetworkRequestManager.requestUserDeckImageSmallStatus = 0;
		}
	}

	public static void reciveEnemyImage(){
		// Only acknowledges the flag; no data is read here.
		if(NetworkRequestManager.requestEnemyImageStatus == 2){
			NetworkRequestManager.requestEnemyImageStatus = 0;
		}
	}

	public static void requestUserCardList(MonoBehaviour gameobject){
	}

	public static void requestQuestStep(MonoBehaviour gameobject){
		// Builds a QuestData with fixed ids but sends no request.
		QuestData data = new QuestData();
		data.id = 3;
		data.id4StepGen = 3;
	}

	public static void requestQuestData(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestQuestDataList(1,userId,
             delegateFunc);
	}

	public static void requestDungeonImages(MonoBehaviour gameobject){
		if(NetworkRequestManager.requestQuestDataListStatus == 2){
			// dataList[0] must be a QuestData, which holds after requestQuestData's callback
			// stored its list; an empty list throws on the index and any other element type throws
			// on the cast.
			NetworkRequestManager.GetInstance().requestDungeonTextureList(( (QuestData)dataList[0]), 
             delegateFunc, 0);
			NetworkRequestManager.requestQuestDataListStatus = 0;
		}

		// A separate if rather than an else, so both flags can be reset in the same call.
		if(NetworkRequestManager.requestDungeonTextureListStatus == 2){
			NetworkRequestManager.requestDungeonTextureListStatus = 0;
		}
	}

	public static void requestUserCardData(MonoBehaviour gameobject){
	}

	public static void requestUserCardImages(MonoBehaviour gameobject){
		

		if(NetworkRequestManager.requestUserCardDataListStatus == 2){
			// Sends the stored card list with 3 as the second argument, while requestUserCard
			// sends 0.
			NetworkRequestManager.GetInstance().requestUserCardImage(dataList, 3, delegateFunc);
			NetworkRequestManager.requestUserCardDataListStatus = 0;
		}
		if(NetworkRequestManager.requestUserCardMiddleImage2Status == 2){ ///requestUserCardMiddleImage2をやったかどうか --- 詳細カードのリクエスト
			NetworkRequestManager.requestUserCardMiddleImage2Status = 0;
		}
	}

	public static void requestAdditionalQuiz(MonoBehaviour gameobject){
		ArrayList quizLogDataArray = new ArrayList();
		// Three log entries that differ only in the second argument, 1 to 3.
		quizLogDataArray.Add(new QuizLogData(userId, 1,  1,  1, 1));
		quizLogDataArray.Add(new QuizLogData(userId, 2,  1,  1, 1));
		quizLogDataArray.Add(new QuizLogData(userId, 3,  1,  1, 1));

		NetworkRequestManager.GetInstance().requestAdditionalQuiz(1, quizLogDataArray,
             delegateFunc);
	}

	public static void requestUserDeckChange(MonoBehaviour gameobject){
        // Sends five fixed card ids with empty anonymous callbacks, so results and state changes
        // are ignored.
        NetworkRequestManager.GetInstance().requestUserDeckChange(new long[]{71, 72, 73, 74, 75}, 0,
                delegate(int result, long[][] decks, int mainDeckNo) {},
                delegate(int state) {});

	}
	public static void requestCardSell(MonoBehaviour gameobject){

	}
	public static void requestCardCompo(MonoBehaviour gameobject){
        // The ids go into the ArrayList as boxed ints; nothing is sent.
        ArrayList destroyUserCardIdArray = new ArrayList();
		destroyUserCardIdArray.Add(130);
		destroyUserCardIdArray.Add(131);
	}
	public static void requestCardEvo(MonoBehaviour gameobject){

	}
	public static void requestCardNewTagUpdate(MonoBehaviour gameObject){
		// A generic List of long is used here, unlike the ArrayList inputs elsewhere, because this
		// request takes that type.
		System.Collections.Generic.List<long> userCardIdList = new System.Collections.Generic.List<long>();
		userCardIdList.Add(21L);
		userCardIdList.Add(22L);
		NetworkRequestManager.GetInstance().requestCardNewTagUpdate(userCardIdList,
			delegateFunc);
	}
	public static void requestUserCard(MonoBehaviour gameobject){
		// This local list shadows the static dataList, so these hand-built cards never reach the
		// shared field from this method.
		ArrayList dataList = new ArrayList();
		UserCardData userCardData = new UserCardData();
		// Only smallImg is set; every other field keeps its default.
		userCardData.smallImg = "card_00005_0";
		dataList.Add(userCardData);
		UserCardData userCardData2 = new UserCardData();
		userCardData2.smallImg = "card_00286_0";
		dataList.Add(userCardData2);
		NetworkRequestManager.GetInstance().requestUserCardImage(dataList, 0, 
             delegateFunc );
	}
	public static void requestAddFollow(MonoBehaviour gameobject){
		ArrayList friendIdList = new ArrayList();
		friendIdList.Add(3);
		// The same method group is passed for both callback parameters, and the compiler resolves
		// each one against its own delegate type, so the two can bind to different overloads.
		NetworkRequestManager.GetInstance().requestAddFollowUser(friendIdList, 
               delegateFunc
               , delegateFunc );
	}
	public static void requestDeleteFollow(MonoBehaviour gameobject){
		ArrayList friendIdList = new ArrayList();
		friendIdList.Add(1);
		NetworkRequestManager.GetInstance().requestDeleteFollowUser(friendIdList, 
               delegateFunc
               , delegateFunc );
	}
	public static void requestListFollowing(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestListFollowing(1, 
              delegateFunc
              , delegateFunc );
	}
	public static void requestListFollower(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestListFollower(1, 
             delegateFunc
             , delegateFunc );
	}
	public static void requestFriendDetail(MonoBehaviour gameobject){
		
	}
	public static void requestFriendCandidateByLevelDetail(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestFriendCandidatesByLevel(1,1, 
             delegateFunc);
	}
	public static void requestFriendCandidateByNameDetail(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestFriendCandidatesByName(1,"kane", 
             delegateFunc );
	}
	public static void requestSendGreeting(MonoBehaviour gameobject){
		// Sends the greeting to two ids in one call.
		NetworkRequestManager.GetInstance().requestSendGreeting(new int[] {1,2}, 
             delegateFunc);
	}
	public static void requestListMessageSendFriend(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestListMessageSendFriend(1, 
             delegateFunc );
	}
	public static void requestSendMessage(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestSendMessage(new int[] {3}, "hello6", 
             delegateFunc);
	}
	public static void requestListMessage(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestListMessage(3,1,
               delegateFunc);
	}
	public static void requestListGacha(MonoBehaviour  gameobject){
		NetworkRequestManager.GetInstance().requestGachaListData(
			delegateFunc, -1);
	}
	public static void requestLExeGacha(MonoBehaviour gameobject){
		// DateTime.Now.GetHashCode gives a value that varies from call to call; the delegateFunc2
		// overload is chosen by the callback type.
		NetworkRequestManager.GetInstance().requestGachaExe(1,string.Empty ,System.DateTime.Now.GetHashCode(),0,
              delegateFunc2);
	}
	public static void requestWorldData(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestWorldData(1,userId,
             delegateFunc);
	}
	public static void requestAreaData(MonoBehaviour gameobject){
	}
	public static void requestAreaTexture(MonoBehaviour gameobject){
		AreaData areaData = new AreaData();
		areaData.worldId = 1;
		areaData.imgName = "area_00001.png";
		areaData.cardId= 139;
        NetworkRequestManager.GetInstance().requestAreaTexture(areaData,
		delegateFunc); 
    }

	public static void requestStageData(MonoBehaviour gameobject){

	}
	public static void requestGuildInfo(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestGuildInfo(1, 
              delegateFunc);
	}

	public static void requestPvnMatchUser(MonoBehaviour gameobject){
		// A fresh token from Utils.GenerateQuestToken is sent with each match request.
		NetworkRequestManager.GetInstance().requestPvnMatchUser(Utils.GenerateQuestToken(), delegateFunc,
			Consts.PVN_EV_RULE.INVALID, 0, 0);
	}

	public static void requestPvnStep(MonoBehaviour gameobject){
		// The callback argument is null, so nothing here observes the result.
		NetworkRequestManager.GetInstance().requestPvnStep(0,
			Utils.GenerateQuestToken(), null, 0, false);
	}

	public static void requestPvnLogSend(MonoBehaviour gameobject){
		ArrayList quizList = new ArrayList();
		quizList.Add(new QuizLogData(userId, 1,  1,  1, 1));
		quizList.Add(new QuizLogData(userId, 2,  1,  1, 1));
		quizList.Add(new QuizLogData(userId, 3,  1,  1, 1));
		ArrayList cardAttack = new ArrayList();
		// Each string holds three "|" separated groups of three comma-separated numbers, sent
		// alongside three quiz log entries and an empty card attack list; the last callback is
		// null.
		NetworkRequestManager.GetInstance().requestPvnLogSendResult(true, quizList, "1,1,0|1,0,1|1,0,1", 
			"10,10,5|10,5,10|10,5,10", cardAttack, delegateFunc, null);
	}

	public static void requestPvnHistory() {
        // The lambda walks historyList with an empty body, so a null list would throw.
        NetworkRequestManager.GetInstance().requestPvnEventHistory(1, 10,
            delegate(int status, bool isEnable, int totalRecords, System.Collections.Generic.List<PvnEventHistoryData> historyList){
                historyList.ForEach(his => { });
        });
	}

	public static void requestListEventDungeon(MonoBehaviour gameobject){
        NetworkRequestManager.GetInstance().requestListEventDungeon(4,
            delegateFunc, 0, false);
	}
	public static void requestListEvent(MonoBehaviour gameobject){
        // The explicit type argument selects the generic overload at 745 with T set to
        // DungeonData; that overload only prints when the first element is a SerialData.
        NetworkRequestManager.GetInstance().requestListEvent(delegateFunc<DungeonData>);
	}
	public static void requestEventDungeonStep(MonoBehaviour gameobject){
		QuestDataForEventDungeon questData = new QuestDataForEventDungeon();
		questData.id = 100030;
		// Uses a QuestDataForEventDungeon rather than a QuestData; most remaining arguments are
		// empty strings, zeros or null.
		questData.id4StepGen = 4;
		NetworkRequestManager.GetInstance().requestEventDungeonStep(questData, 0, 
			string.Empty,0, string.Empty, null, false, 0, 0, 0, string.Empty , -1);
	}
	public static void requestPresentList(MonoBehaviour gameobject){
        NetworkRequestManager.GetInstance().requestPresentList(userId, 1,
               delegateFunc);
	}
	public static void requestPresentAccept(MonoBehaviour gameobject){
	}

	public static void requestDungeonImage2(MonoBehaviour gameobject){
		// Ten b_texture and ten d_texture fields are added, and only the first of each group gets
		// a non-empty name.
		JSONObject json = new JSONObject();
		json.AddField("b_texture1","btlmap01tex");
		json.AddField("b_texture2",string.Empty);
		json.AddField("b_texture3",string.Empty);
		json.AddField("b_texture4",string.Empty);
		json.AddField("b_texture5",string.Empty);
		json.AddField("b_texture6",string.Empty);
		json.AddField("b_texture7",string.Empty);
		json.AddField("b_texture8",string.Empty);
		json.AddField("b_texture9",string.Empty);
		json.AddField("b_texture10",string.Empty);
		json.AddField("d_texture1", "jimencolbake");
		json.AddField("d_texture2",string.Empty);
		json.AddField("d_texture3",string.Empty);
		json.AddField("d_texture4",string.Empty);
		json.AddField("d_texture5",string.Empty);
		json.AddField("d_texture6",string.Empty);
		json.AddField("d_texture7",string.Empty);
		json.AddField("d_texture8",string.Empty);
		json.AddField("d_texture9",string.Empty);
		json.AddField("d_texture10",string.Empty);
		QuestData questData = new QuestData();
		// json2Data fills the QuestData from these fields before it is sent.
		questData.json2Data(json);
		// delegateFunc3 is passed as the factory that creates each image request, with
		// delegateFunc as the completion callback.
		NetworkRequestManager.GetInstance().requestDungeonImageData(questData, delegateFunc3,
                delegateFunc, 0);
	}
	public static void requestImageTexture(MonoBehaviour gameobject){
		// The array holds one empty name.
		string[] imgNameArray = {string.Empty};
		NetworkRequestManager.GetInstance().requestImagesByPath(imgNameArray, delegateFunc, 0, false);
	}

	public static void requestUserStatus(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestUserStatus(userId, 
             delegateFunc);
	}

	public static void requestUserCommentUpdate(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestUserCommentUpdate("testestest",
             delegateFunc);
	}
	public static void requestStampGet(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestStampGet(false,
             delegateFunc2);
	}
	public static void requestNotification(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestNotificationRegistration("YOUR_DEVICE_TOKEN","test2","1",
			delegateFunc);
	}
	public static void requestFollowerFollowingNum(MonoBehaviour gameobject){
		// Building the delegate explicitly fixes which delegateFunc overload is wrapped: the one
		// matching FollowerFollowingNumDelegate.
		NetworkRequestManager.GetInstance().requestFollowerFollowingNum(new NetworkRequestManager.FollowerFollowingNumDelegate(delegateFunc));
	}
	public static void requestCrystal(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestUsingCrystal(2, 
             delegateFunc, 0);
	}
	public static void requestCheckPurchase(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestCheckPurchase("jp.brarovik.quizwiz.crystal1",1, 1, 
             delegateFunc);
	}
	public static void requestCheckContinue(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestCheckContinue(
             delegateFunc );
	}

	public static void requestSetParentPassword(MonoBehaviour gameobject){
		// The third argument is null and the fourth is 0.
		NetworkRequestManager.GetInstance().requestSetParentPassword("test", "test", null, 0,
			delegateFunc);
	}

	public static void requestCheckParentPassword(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestCheckParentPassword("test",
             delegateFunc);
	}

	public static void requestSetOptionSettings(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestSetOptionSettings(1, 1,
             delegateFunc);
	}

	public static void requestSetParentalPassFlag(){
		NetworkRequestManager.GetInstance().requestSetParentalPassFlag(0,
             delegateFunc);
	}
	public static void requestSetStopperFlag(){
		NetworkRequestManager.GetInstance().requestSetStopperFlag(0,
             delegateFunc);
	}

	public static void requestStoreTutorial(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().storeFinishedTutorialStep(4,
             delegateFunc);
	}
	public static void requestTutorialChoosingCard(MonoBehaviour gameobject){
		// Local preferences are cleared before the tutorial card list is requested.
		PlayerPrefs.DeleteAll();
		NetworkRequestManager.GetInstance().requestTutorialChoosingCardList(
             delegateFunc);
	}

	public static void requestTutorialBossEnemy(MonoBehaviour gameobject){
		NetworkRequestManager.GetInstance().requestTutorialBossEnemy(
             delegateFunc);

	}

	public static void nativeGetDefaultUserAgent(){
		// The user agent is read and then discarded.
		string defaultUserAgent = NetworkNative.getDefaultUserAgent();
	}

	public static void requestSerialList(){
		NetworkRequestManager.GetInstance().requestSendSerialList(delegateFunc<SerialData>);

	}

	/// <summary>
	/// Unlike the other methods, the id and code come from the caller.
	/// </summary>
	public static void requestInputSerial(int id, string code){
	    NetworkRequestManager.GetInstance().requestInputSerial(
            id,code,delegateFunc);
	}

	// -- delegateFunc -------------------------------------------
	public static void delegateFunc(int result, ArrayList arrayList,
	                                System.Collections.Generic.List<System.Collections.Generic.List<string>> asskillFilterData,
	                                System.Collections.Generic.List<System.Collections.Generic.List<string>> ssskillFilterData){
		// The field takes the callback's list reference, so later reads see this exact list.
		// Elements print only when their runtime type is exactly AreaData or QuestData, so
		// subclasses are skipped; a null element throws on GetType. Both skill-filter lists are
		// unused.
		dataList = arrayList;
		for(int i = 0;i < arrayList.Count;i++){
			if(arrayList[i].GetType() == typeof(AreaData)){
				((AreaData)arrayList[i]).printAreaData();
			} else
			if(arrayList[i].GetType() == typeof(QuestData)){
				((QuestData)arrayList[i]).printQuest();
			}
		}
	}

	/// <summary>
	/// Stores arrayList the same way as the overload above but prints AreaData and UserCardData;
	/// dungeonList is not stored and only prints DungeonData and UserDeckData elements.
	/// </summary>
	public static void delegateFunc(int result, ArrayList arrayList, ArrayList dungeonList){
		dataList = arrayList;
		for(int i = 0;i < arrayList.Count;i++){
			if(arrayList[i].GetType() == typeof(AreaData)){
				((AreaData)arrayList[i]).printAreaData();
			}else
			if(arrayList[i].GetType() == typeof(UserCardData)){
				((UserCardData)arrayList[i]).printData();
			}
		}

		for(int i = 0;i < dungeonList.Count;i++){
			if(dungeonList[i].GetType() == typeof(DungeonData)) {
				((DungeonData)dungeonList[i]).printData();
			}
			else
			if(dungeonList[i].GetType() == typeof(UserDeckData)){
				((UserDeckData)dungeonList[i]).printData();
			}
		}
	}

	/// <summary>
	/// Accepts a status alone and does nothing, for requests whose callback carries no data.
	/// </summary>
	public static void delegateFunc(int status){

	}

	/// <summary>
	/// ageLimitData is not null-checked.
	/// </summary>
	public static void delegateFunc(int status, AgeLimitData ageLimitData){
		ageLimitData.printData();
	}


	/// <summary>
	/// Neither object is null-checked before printing.
	/// </summary>
	public static void delegateFunc(int status,UserStatusData userStatusData, FriendTotalNumData friendTotalNumData){
		userStatusData.printUser();
		friendTotalNumData.printData();
	}

	public static void delegateFunc(int result, bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList, GachaEventData evData,
        ArrayList gachaBannerDataList, ArrayList multiEventGachaDataList, ArrayList gachaUserStatusList, GachaProbInfo probInfo
        , GachaExplainData explainData, GachaNewData gachaNewData, System.Collections.Generic.List<GachaTabInfoData> gachaTabInfoDataList, int tutorialTenShotID,
        GachaMenuNew.GACHATAB idx){
		// Of all the gacha list parameters, only userStatusData is used.
		userStatusData.printUser();
	}

	/// <summary>
	/// Prints the user status, the totals and each follow-status entry; every element must be a
	/// FriendFollowStatusData or the cast throws.
	/// </summary>
	public static void delegateFunc(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList){
		userStatusData.printUser();
		friendTotalNumData.printData();
		for(int i= 0; i < friendFollowStatusDataList.Count; i++){
			((FriendFollowStatusData)friendFollowStatusDataList[i]).printData();
		}
	}

	/// <summary>
	/// Null-guarded, unlike most overloads that print a UserStatusData.
	/// </summary>
	public static void delegateFunc(int status, UserStatusData userStatusData){
		if(userStatusData != null){
			userStatusData.printUser();
		}
	}

	public static void delegateFunc(int status, ArrayList arrayList){
		//ここでカードデータを受け取る
		if(arrayList.Count > 0){
			// Only the first element's type picks a branch, and the branch casts every element; a
			// mixed list throws on the first element of another type.
			if(arrayList[0].GetType() == typeof(UserCardData)){
				for(int i = 0; i< arrayList.Count;i++){
					((UserCardData)arrayList[i]).printData();
				}
			}
			if(arrayList[0].GetType() == typeof(UserDeckData)){
				for(int i = 0; i< arrayList.Count;i++){
					((UserDeckData)arrayList[i]).printData();
				}
			}
		}
	}

	/// <summary>
	/// Every element must be a UserCardData, and battleEnemyData must be non-null.
	/// </summary>
	public static void delegateFunc(int status, ArrayList arrayList, BattleEnemyData battleEnemyData){
		for(int i = 0; i< arrayList.Count;i++){
			((UserCardData)arrayList[i]).printData();
		}
		battleEnemyData.printData();
	}

	/// <summary>
	/// Every element must be a FriendData.
	/// </summary>
	public static void delegateFunc(int status, ArrayList arrayList, FriendTotalNumData friendTotalNumData){
		for(int i =0; i < arrayList.Count; i++){
			((FriendData)arrayList[i]).printData();
		}
		friendTotalNumData.printData();
	}

	public static void delegateFunc(int sales, int totalMoney){

	}

	public static void delegateFunc(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList){

	}
	/// <summary>
	/// Only levelUpInfoDataArray is printed, and each element must be a LevelUpInfoData.
	/// </summary>
	public static void delegateFunc(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray){
		for(int i = 0; i < levelUpInfoDataArray.Count; i++){
			((LevelUpInfoData)levelUpInfoDataArray[i]).printData();
		}
	}

	public static void delegateFunc(int resultu, QuestStepData questStepData){
		questStepData.printQuestStepData();
	}

	/// <summary>
	/// The four rewards are null-checked, but userStatusData and levelDataList are used without a
	/// check.
	/// </summary>
	public static void delegateFunc(int result, RewardData questData, RewardData stageData, RewardData areaData, RewardData treasureData, UserStatusData userStatusData, ArrayList levelDataList){
		if(questData != null){
			questData.printReward();
		}
		if(stageData != null){
			stageData.printReward();
		}
		if(areaData != null){
			areaData.printReward();
		}
		if(treasureData != null){
			treasureData.printReward();
		}
		userStatusData.printUser();
		for(int i = 0; i < levelDataList.Count; i++){
			((LevelData)levelDataList[i]).printData();
		}
	}

	public static void delegateFunc(ArrayList arrayList, UserStatusData userStatusData){
		userStatusData.printUser();
	}

 	public static void delegateFunc(bool free, ArrayList gachaDataList, UserStatusData userStatusData, string gachaInfo, ArrayList cardDataArrayList , ArrayList gachaBannerDataArrayList){
		userStatusData.printUser();
		for(int i = 0; i < cardDataArrayList.Count; i++){
			((CardData)cardDataArrayList[i]).printCardData();
		}
		for(int i = 0; i < gachaBannerDataArrayList.Count; i++){
			((GachaBannerData)gachaBannerDataArrayList[i]).printData();
		}
	}

	public static void delegateFunc(int result, UserData userData, UserStatusData userStatusData ,ArrayList userQuizRecordDataList,
          UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag){
		// userData and userStatusData are used without a check, userBattleRecordData is
		// null-guarded, and the quiz record list and flags are unused.
		userData.printData();
		userStatusData.printUser();
		if(userBattleRecordData != null){
			userBattleRecordData.printData();
		}
		for(int i = 0; i < pvnRecordDataList.Count;i++){
			((PvnRecordData)pvnRecordDataList[i]).printData();
		}
	}

	public static void delegateFunc(int result, int pageMax, ArrayList friendCandidateList){

	}

	public static void delegateFunc(int result, int total, int pageMax, ArrayList presentList){

	}

	public static void delegateFunc(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helperUserStatusData, UserCardData helperLeaderCard, bool isHelperFollow, bool isHelperFollower, SpecialPanelData spPanelData, NewQuizPanelData nQPanelData, DifficultyPanelData dPanelData, SpecialPanelData[] charSpPanelDataList, MultiAnswerQuizData[] multiAnswerQuizDataList, SpecialPanelData[] enemySpPanelDataList, RevivalEffectData revivalEffectData, RevivalEnemyData revivalEnemyData, bool againFlag){
		// Of the many step parameters, only the quest step, deck list and both user statuses are
		// printed; helperUserStatusData is not null-checked.
		questStepData.printQuestStepData();
		for(int i = 0; i < userDeckDataList.Count; i++){
			((UserDeckData)userDeckDataList[i]).printData();
		}
		userStatusData.printUser();
		helperUserStatusData.printUser();
	}

	/// <summary>
	/// Takes nearly the same data as the overload above in a different order; the helper leader
	/// card is printed only when present.
	/// </summary>
	public static void delegateFunc(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard , ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helperUserStatusData, bool isHelperFollow, bool isHelperFollower){
		questStepData.printQuestStepData();
		if(helperLeaderCard != null){
			helperLeaderCard.printCardData();
		}
		for(int i = 0; i < userDeckDataList.Count; i++){
			((UserDeckData)userDeckDataList[i]).printData();
		}
		userStatusData.printUser();
		helperUserStatusData.printUser();
	}

	/*Event */
	public static void delegateFunc(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList,
                                    UserStatusData userStatusData, SpecialPanelData spPanelData, NewQuizPanelData nQPanelData,
                                    DifficultyPanelData dPanelData, SpecialPanelData[] charSpPanelDataList,
                                    MultiAnswerQuizData[] multiAnswerQuizDataList, SpecialPanelData[] enemySpPanelDataList,
                                    RevivalEffectData revivalEffectData, RevivalEnemyData revivalEnemyData, bool againFlag){
		// Prints the same parts as the overload above, minus any helper data.
		questStepData.printQuestStepData();
		for(int i = 0; i < userDeckDataList.Count; i++){
			((UserDeckData)userDeckDataList[i]).printData();
		}
		userStatusData.printUser();
	}

	public static void delegateFunc(int result, NetworkRequestManager.GuildInfoData info){
		// Reads three nested members of info, each of which must be non-null.
		info.guildMasterData.printData();
		info.pvnData.printData();
		info.userStatusData.printUser();
	}

	/// <summary>
	/// The loop body is empty, so the textures are received but not used.
	/// </summary>
	public static void delegateFunc(int result, Texture2D[] textureArray){
		for(int i = 0; i < textureArray.Length; i ++){

		}
	}
	public static void delegateFunc(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData, QuestDataForPvn questData, PvnBestScoreData bestScore){
		// Only the user status is printed.
		userStatusData.printUser();
	}

	public static void delegateFunc(UserStatusData userStatusData){
		userStatusData.printUser();
	}

	public static void delegateFunc(int result, RewardData questReward, UserStatusData userStatusData, 
	    PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList, PvnEvResultData evResultData){
		// questReward and pvnUserResultData are null-guarded, while userStatusData and both lists
		// are not.
		if(questReward != null){
			questReward.printReward();
		}
		userStatusData.printUser();
		if(pvnUserResultData != null){
			pvnUserResultData.printData();
		}
		for(int i = 0; i < pvnMatchUserResultDataList.Count; i++){
			PvnMatchUserResultData matchUserResultData = (PvnMatchUserResultData)pvnMatchUserResultDataList[i];
			matchUserResultData.printData();
		}
		for(int i=0; i < levelDataList.Count; i++){
			((LevelData)levelDataList[i]).printData();
		}
	}

	public static void delegateFunc(ArrayList friendMessageDataList,int pageMax){
		for(int i = 0; i < friendMessageDataList.Count; i++){
			// Only FriendMessageData and FriendData elements are printed; any other type is passed
			// over.
			if(friendMessageDataList[i].GetType() == typeof(FriendMessageData)){
				FriendMessageData fmsd = (FriendMessageData)friendMessageDataList[i];
				fmsd.printData();
			} else if(friendMessageDataList[i].GetType() == typeof(FriendData)) {
				FriendData fd = (FriendData)friendMessageDataList[i];
				fd.printData();
			}
		}
	}

	/// <summary>
	/// friendTotalNumData is not null-checked.
	/// </summary>
	public static void delegateFunc(int result, FriendTotalNumData friendTotalNumData){
		friendTotalNumData.printData();
	}

	public static void delegateFunc(int status, ArrayList arrayList, int pageMax){
		for(int i = 0; i < arrayList.Count; i++){
			// Only MessagedUserData and FriendMessageData elements are printed; pageMax is unused.
			if(arrayList[i].GetType() == typeof(MessagedUserData)){
				((MessagedUserData)arrayList[i]).printData();
			} else if(arrayList[i].GetType() == typeof(FriendMessageData)){
				((FriendMessageData)arrayList[i]).printData();
			}
		}
	}

	/// <summary>
	/// The userId parameter hides the static field inside this method.
	/// </summary>
	public static void delegateFunc(int status, int userId, AdvancedUserData advancedUserData){
		if(advancedUserData != null){
			advancedUserData.printData();
		}
	}

	/// <summary>
	/// Every element of the two lists must be a StampPresentData or a StampItemListData; the other
	/// values are unused.
	/// </summary>
	public static void delegateFunc2(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampAllList, int stampGoAround, System.Collections.Generic.List<string> preNewsUrlList){
		for(int i = 0; i < stampPresentDataList.Count; i++){
			StampPresentData stampPresentData = (StampPresentData)stampPresentDataList[i];
			stampPresentData.printData();
		}

		for(int i = 0; i < stampAllList.Count; i++){
			((StampItemListData)stampAllList[i]).printData();
		}
	}

	/// <summary>
	/// Each result must be a GachaUserCardData; only the cards and the user status are printed.
	/// </summary>
	public static void delegateFunc2(int resultu, ArrayList gachaResultList, UserStatusData userStatusData, int nextGachaCost, bool shouldReloadMenu , ArrayList gachaUserStatusList, bool noAgainButton){
		for(int i = 0; i < gachaResultList.Count; i++){
			GachaUserCardData gachaUserCardData = (GachaUserCardData)gachaResultList[i];
			gachaUserCardData.printCardData();
		}
		userStatusData.printUser();
	}

	/// <summary>
	/// Builds an image request for imgNameArray[index] under path, sends it right away and returns
	/// it; index must lie inside the array.
	/// </summary>
	public static RequestImageAction delegateFunc3(int index, string path, string[] imgNameArray){
		RequestImageAction requestImageAction = new RequestImageAction();
		requestImageAction.setImagePath(path, imgNameArray[index]);
		requestImageAction.request2Server();
		return requestImageAction;
	}


	/// <summary>
	/// Nothing runs for an empty list, and only a list whose first element is a SerialData is
	/// walked; the ToString results are discarded.
	/// </summary>
	public static void delegateFunc<T>(int result, System.Collections.Generic.List<T> genericList){
		if(genericList.Count > 0){
			if(genericList[0].GetType() == typeof(SerialData)){
				foreach(T h in genericList){
					h.ToString();
				}
			}
		}
	}
	/// <summary>
	/// Same null guard as the three-argument AdvancedUserData overload, without the user id.
	/// </summary>
	public static void delegateFunc(int result, AdvancedUserData advancedUserData){
		if(advancedUserData != null){
			advancedUserData.printData();
		}
	}
}
