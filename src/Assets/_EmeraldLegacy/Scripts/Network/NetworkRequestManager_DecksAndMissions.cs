/*
 * Sends the game's server requests for decks, deck images, card "new" tags, picture book pages,
 * missions, travel journal data, beginner missions, gacha lists and draws, and presents, then
 * hands each answer back through a stored callback. Almost every request method sets its status
 * field to 0, keeps the caller's delegate in a field, builds a PostData list, calls
 * request2Server, wraps WaitForNetworkConnection in a Task<WWW> and starts it as a coroutine after
 * setting the status to 1. The OnComplete handler only deals with errors: it sets the status from
 * ExceptionHandler and calls the delegate with empty or default values. Successful results arrive
 * through the matching receive method, which calls the stored delegate, clears it in most cases
 * and sets the status to 2. Each delegate field holds one callback, so a second request of the
 * same kind made before the first is answered replaces the first caller's callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;

public partial class NetworkRequestManager
{
	/// <summary>
	/// Posts "UserDecks" = 1 with the user id under "i"; the answer comes back through
	/// recieveUserMultiDeckData, which uses the delegate stored here.
	/// </summary>
	public void requestUserMultiDeckData(int userId, UserMultiDeckDataListDelegate _userMultiDeckDataListDelegate)
	{
		requestUserMultiDeckDataListStatus = 0;
		userMultiDeckDataListDelegate = _userMultiDeckDataListDelegate;
		
		var action = new DataRequestAction();
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("UserDecks", 1));
		postDatas.Add(new PostData("i", userId));
		action.preparePostData(postDatas);
		action.request2Server();
		// The task yields on the action's connection wait, and the OnComplete handler runs only
		// after that wait ends; successful data is not read here.
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					// The code returned by ExceptionHandler becomes both the status and the result
					// handed to the caller, with -1 as the main deck index and null decks.
					requestUserMultiDeckDataListStatus = ExceptionHandler(t.Error);
					if (userMultiDeckDataListDelegate != null)
					{
						userMultiDeckDataListDelegate(requestUserMultiDeckDataListStatus, -1, null);
						// Clearing the field makes a later recieveUserMultiDeckData call skip the
						// callback, so the caller is notified at most once per stored delegate.
						userMultiDeckDataListDelegate = null;
					}
				}
			});
		
		// Status 1 marks the request as in flight; it is set before the coroutine starts so the
		// handler's error status or the receive method's 2 can overwrite it.
		requestUserMultiDeckDataListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void recieveUserMultiDeckData(int result, ArrayList userMultiDeckDataList)
	{
		if (userMultiDeckDataListDelegate != null)
		{
			// A list with fewer than two entries carries no deck arrays, so the caller gets -1 and
			// null just as on a network error.
			if (userMultiDeckDataList.Count < 2)
			{
				userMultiDeckDataListDelegate(result, -1, null);
			}
			else
			{
				// The first element is shifted down by one to give a zero-based index, so a stored
				// 3 becomes main deck index 2.
				int mainDeckNo = (int)userMultiDeckDataList[0] - 1;
				
				List<UserDeckData[]> userDeckDataArrayList = new List<UserDeckData[]>();
				// Every element after the first is cast to a UserDeckData array; a list of [3, a,
				// b] yields main index 2 and two deck arrays.
				for(int i=1; i<userMultiDeckDataList.Count; i++)
				{
					userDeckDataArrayList.Add((UserDeckData[])userMultiDeckDataList[i]);
				}

				userMultiDeckDataListDelegate( result, mainDeckNo, userDeckDataArrayList.ToArray() );
			}
			// The delegate is cleared on both branches, including the short-list case.
			userMultiDeckDataListDelegate = null;
		}
		// Status becomes 2 even when no delegate was waiting.
		requestUserMultiDeckDataListStatus = 2;
	}
	
	/// <summary>
	/// Image loading is handed to BattleDataManager; recieveDeckImageSmall is passed in only so the
	/// status can reach 2, while the caller's imageRequestDelegate is forwarded untouched.
	/// </summary>
	public void requestUserDeckImageSmall(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate)
	{
		requestUserDeckImageSmallStatus = 0;
		BattleDataManager bdMng = BattleDataManager.GetInstance();
		bdMng.retrieveUserDeckImageSmall(userDeckDataList, new RecieveImage(recieveDeckImageSmall), imageRequestDelegate);
		// Status 1 is set after retrieveUserDeckImageSmall returns, so it reflects the call having
		// been issued, not the image having arrived.
		requestUserDeckImageSmallStatus = 1;
	}
	
	/// <summary>
	/// Both arguments are ignored; only the status changes.
	/// </summary>
	public void recieveDeckImageSmall(int result, int imageSizeType)
	{
		requestUserDeckImageSmallStatus = 2;
	}

	/// <summary>
	/// Same flow as requestUserDeckImageSmall, with its own status field and recieveDeckImageBig as
	/// the completion callback.
	/// </summary>
	public void requestUserDeckImageBig(ArrayList userDeckDataList, ImageRequestDelegate imageRequestDelegate)
	{
		requestUserDeckImageBigStatus = 0;
		BattleDataManager bdMng = BattleDataManager.GetInstance();
		bdMng.retrieveUserDeckImageBig(userDeckDataList, new RecieveImage(recieveDeckImageBig), imageRequestDelegate);
		requestUserDeckImageBigStatus = 1;
	}
	
	public void recieveDeckImageBig(int result, int imageSizeType)
	{
		requestUserDeckImageBigStatus = 2;
	}

	/// <summary>
	/// Only the success delegate is kept in a field; the error delegate is given to the action and
	/// also captured by the OnComplete handler below.
	/// </summary>
	public void requestUserDeckChange(long[] userCardIdArray, int deckNo, UserDeckChangeDelegate _userDeckChangeDelegate, UserDeckChangeErrorDelegate _userDeckChangeErrorDelegate)
	{
		requestUserDeckChangeStatus = 0;
		userDeckChangeDelegate = _userDeckChangeDelegate;

		var action = new UserDeckChangeAction();
		action.userDeckChangeErrorDelegate = _userDeckChangeErrorDelegate;

		// Card ids are joined with commas and the trailing comma is cut off, so [10, 20] becomes
		// "10,20," and then "10,20".
		string strUdc = string.Empty;
		for(int i=0; i<userCardIdArray.Length; i++)
			strUdc += userCardIdArray[i] + ",";
		strUdc = strUdc.Substring(0, strUdc.Length - 1);
		
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("udc", strUdc));
		postDatas.Add(new PostData("deck", deckNo));
		action.preparePostData(postDatas);
		action.request2Server();
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestUserDeckChangeStatus = ExceptionHandler(t.Error);
					// The handler clears its captured copy of the error delegate; the reference
					// stored on the action stays as it is.
					if (_userDeckChangeErrorDelegate != null) {
						_userDeckChangeErrorDelegate(requestUserDeckChangeStatus);
						_userDeckChangeErrorDelegate = null;
					}
				}
			});
		requestUserDeckChangeStatus = 1;
		gameObject.StartCoroutine( task );		
	}
	
	/// <summary>
	/// Unlike recieveUserMultiDeckData, the main deck number is passed through without being
	/// shifted.
	/// </summary>
	public void recieveUserDeckChange(int status, long[][] decks, int mainDeckNo)
	{
		if (userDeckChangeDelegate != null) {
			userDeckChangeDelegate(status, decks, mainDeckNo);
			userDeckChangeDelegate = null;
		}
		requestUserDeckChangeStatus = 2;
	}

	/// <summary>
	/// Sends the card ids in one request under "usercardid"; the answer comes back through
	/// recieveCardNewTagUpdate.
	/// </summary>
	public void requestCardNewTagUpdate(System.Collections.Generic.List<long> userCardIdList, CardNewTagUpdateDelegate _cardNewTagUpdateDelegate)
	{
		requestCardNewTagUpdateStatus = 0;
		cardNewTagUpdateDelegate = _cardNewTagUpdateDelegate;

		string userCardIdListStr = string.Empty;
		// Same comma join as requestUserDeckChange: [7, 8, 9] gives "7,8,9".
		for (int i = 0; i < userCardIdList.Count; i++) userCardIdListStr += userCardIdList[i] + ",";
		userCardIdListStr = userCardIdListStr.Substring(0, userCardIdListStr.Length - 1);
		
		var action = new CardNewTagUpdateAction();
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("usercardid", userCardIdListStr));
		action.preparePostData(postDatas);
		action.request2Server();
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestCardNewTagUpdateStatus = ExceptionHandler(t.Error);
					if (cardNewTagUpdateDelegate != null) {
						// On failure the caller gets an empty ArrayList rather than null.
						cardNewTagUpdateDelegate(requestCardNewTagUpdateStatus, new ArrayList());
						cardNewTagUpdateDelegate = null;
					}
				}
			});
		requestCardNewTagUpdateStatus = 1;
		gameObject.StartCoroutine( task );		
	}
	
	public void recieveCardNewTagUpdate(int result, ArrayList userCardDataList)
	{
		if (cardNewTagUpdateDelegate != null) {
			cardNewTagUpdateDelegate(result, userCardDataList);
			cardNewTagUpdateDelegate = null;
		}
		requestCardNewTagUpdateStatus = 2;
	}
	
	/// <summary>
	/// No post data is prepared; the action is sent as it is.
	/// </summary>
	public void requestPictBookCardList(Action<int, int, List<PictBookCardData>, List<PictBookRewardData>> _delegate)
	{
		requestPictBookCardListStatus = 0;
		pictBookCardListDelegate = _delegate;
		
		var action = new PictBookCardListAction();
		action.request2Server();

		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestPictBookCardListStatus = ExceptionHandler(t.Error);
					if (pictBookCardListDelegate != null)
					{
						// The error path hands over a count of 0 and empty lists, so callers can
						// iterate without null checks.
						pictBookCardListDelegate(requestPictBookCardListStatus, 0, new List<PictBookCardData>(), new List<PictBookRewardData>());
						pictBookCardListDelegate = null;
					}
				}
			});
		
		requestPictBookCardListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void receivePictBookCardList(int result, int count, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
	{
		if (pictBookCardListDelegate != null)
		{
			pictBookCardListDelegate(result, count, cardList, rewardList);
			pictBookCardListDelegate = null;
		}
		requestPictBookCardListStatus = 2;
	}

	/// <summary>
	/// Same flow as requestPictBookCardList, with only a reward list in the callback.
	/// </summary>
	public void requestPictBookReward(Action<int, List<PictBookRewardData>> _delegate)
	{
		requestPictBookRewardStatus = 0;
		pictBookRewardDelegate = _delegate;
		
		var action = new PictBookRewardAction();
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestPictBookRewardStatus = ExceptionHandler(t.Error);
					if (pictBookRewardDelegate != null)
					{
						// The failure callback gets an empty reward list, not null.
						pictBookRewardDelegate(requestPictBookRewardStatus, new List<PictBookRewardData>());
						pictBookRewardDelegate = null;
					}
				}
			});
		
		requestPictBookRewardStatus = 1;
		gameObject.StartCoroutine( task );

	}
	
	public void receivePictBookReward(int result, List<PictBookRewardData> rewardList)
	{
		if (pictBookRewardDelegate != null)
		{
			pictBookRewardDelegate(result, rewardList);
			pictBookRewardDelegate = null;
		}
		requestPictBookRewardStatus = 2;
	}


	/// <summary>
	/// Unlike the other list requests, a null or empty index list is accepted and sends an empty
	/// page string.
	/// </summary>
	public void requestNewPictBookCardList(List<int> requestIndexList, Action<int, PictBookInfo , List<NewPictBookCardList.PictBookPageData> , List<PictBookRewardData>> _delegate)
	{
		requestNewPictBookCardListStatus = 0;
		newPictBookCardListDelegate = _delegate;

		var requestString = "";
		// The Length check keeps Substring from running on an empty string; [1, 4] becomes "1,4",
		// and an empty list stays "".
		if (requestIndexList != null){
			for (int i = 0; i < requestIndexList.Count; i++) {
				requestString += requestIndexList [i].ToString () + ",";
			}
			if(requestString.Length > 0){
				requestString = requestString.Substring (0, requestString.Length - 1);
			}
		}
		var action = new NewPictBookCardListAction();
		var postDatas = new ArrayList();
		// The key comes from the action's REQUEST_PAGE constant rather than a literal.
		postDatas.Add (new PostData (NewPictBookCardListAction.REQUEST_PAGE, requestString));
		action.preparePostData(postDatas);
		action.request2Server();

		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestNewPictBookCardListStatus = ExceptionHandler(t.Error);
					if (newPictBookCardListDelegate != null)
					{
						// The info argument is null on failure; the delegate is not cleared here,
						// so it stays stored after the error callback.
						newPictBookCardListDelegate(requestNewPictBookCardListStatus, null , new List<NewPictBookCardList.PictBookPageData>() , new List<PictBookRewardData>());
					}
				}
			});
		requestNewPictBookCardListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void receiveNewPictBookCardList(int result, PictBookInfo info, List<NewPictBookCardList.PictBookPageData> pageList, List<PictBookRewardData> rewardList)
	{
		// The delegate is not cleared after the call, so each later receiveNewPictBookCardList
		// call invokes it again until a new request replaces it.
		if (newPictBookCardListDelegate != null)
		{
			newPictBookCardListDelegate(result, info, pageList, rewardList);
		}
		requestNewPictBookCardListStatus = 2;
	}


	/// <summary>
	/// Same flow as the picture book requests; the result arrives through receiveMissionList.
	/// </summary>
	public void requestMissionList(Action<int, List<MissionData>> _delegate)
	{
		requestMissionListStatus = 0;
		missionListDelegate = _delegate;
		
		var action = new MissionListAction();
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestMissionListStatus = ExceptionHandler(t.Error);
					if (missionListDelegate != null)
					{
						// The failure callback gets an empty list, not null.
						missionListDelegate(requestMissionListStatus, new List<MissionData>());
						missionListDelegate = null;
					}
				}
			});
		
		requestMissionListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void receiveMissionList(int result, List<MissionData> missionList)
	{
		if (missionListDelegate != null)
		{
			missionListDelegate(result, missionList);
			missionListDelegate = null;
		}
		requestMissionListStatus = 2;
	}

	/// <summary>
	/// The mission id is set as a property on the action instead of being sent through
	/// preparePostData.
	/// </summary>
	public void requestMissionGetReward(int missionID, Action<int, int, bool> _delegate)
	{
		requestMissionGetRewardStatus = 0;
		missionGetRewardDelegate = _delegate;
		
		var action = new MissionGetRewardAction();
		action.MissionID = missionID;
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestMissionGetRewardStatus = ExceptionHandler(t.Error);
					if (missionGetRewardDelegate != null)
					{
						// On failure the caller gets -1 as the result status and false for the
						// tab-refresh flag.
						missionGetRewardDelegate(requestMissionGetRewardStatus, -1, false);
						missionGetRewardDelegate = null;
					}
				}
			});
		
		requestMissionGetRewardStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void receiveMissionGetReward(int result, int resultStatus, bool isNeedTabNetworkRequest)
	{
		if (missionGetRewardDelegate != null)
		{
			missionGetRewardDelegate(result, resultStatus, isNeedTabNetworkRequest);
			missionGetRewardDelegate = null;
		}
		requestMissionGetRewardStatus = 2;
	}

	/// <summary>
	/// The travel journal results go to MissionManager instead of a stored delegate; each of the
	/// three receive methods sets requestMissionListStatus, the same field that requestMissionList
	/// uses.
	/// </summary>
	public void ReceiveTravelJournalNormalMissionList(int result, TravelJournalData journalData, TravelJournalNormalData normalData)
	{
		MissionManager missionMng = MissionManager.GetInstance();

		missionMng.LoadTravelJournalNormalDataComplete(result, journalData, normalData);

		requestMissionListStatus = 2;
	}

	public void ReceiveTravelJournalEventMissionList(int result, TravelJournalData journalData, TravelJournalEventData eventData)
	{
		MissionManager missionMng = MissionManager.GetInstance();

		missionMng.LoadTravelJournalEventDataComplete(result, journalData, eventData);

		requestMissionListStatus = 2;
	}
	
	public void ReceiveTravelJournalWeeklyMissionList(int result, TravelJournalData journalData, TravelJournalWeeklyData weeklyData)
	{
		MissionManager missionMng = MissionManager.GetInstance();

		missionMng.LoadTravelJournalWeeklyDataComplete(result, journalData, weeklyData);

		requestMissionListStatus = 2;
	}

	/// <summary>
	/// Shares requestMissionListStatus with requestMissionList, so the two flows cannot be told
	/// apart by status alone.
	/// </summary>
	public void RequestTravelJournalDataList(Consts.MISSION_TYPE missionType, TravelJournalData.MissionEntryScene entryScene, int currentAreaId)
	{
		requestMissionListStatus = 0;
		
		MissionManager missionMng = MissionManager.GetInstance();
		// The book-data flag is read from MissionManager before the request and passed to
		// request2Server with the mission type, scene and area id, instead of through
		// preparePostData.
		bool isBookDataLoad = missionMng.GetIsNeedBookData();
				
		var action = new TravelJournalDataAction();
		action.request2Server(missionType, isBookDataLoad, entryScene, currentAreaId);
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestMissionListStatus = ExceptionHandler(t.Error);
					// Errors are reported to MissionManager.LoadDataFailureProcess, which receives
					// the ExceptionHandler code; the manager instance is captured by the handler.
					missionMng.LoadDataFailureProcess(requestMissionListStatus);
				}
			});
		
		requestMissionListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	/// <summary>
	/// Shares requestMissionGetRewardStatus with requestMissionGetReward but keeps its own delegate
	/// field.
	/// </summary>
	public void requestMissionGetRewardTogether(List<TravelJournalMissionBase.JournalMissionData> missionIDs, Action<int, List<int>> _delegate)
	{
		requestMissionGetRewardStatus = 0;
		missionGetRewardTogetherDelegate = _delegate;
		
		var action = new MissionGetRewardMultAction();
		var postDatas = new ArrayList();
		
		// Each mission id is turned into a string and String.Join adds the commas, so no trailing
		// comma needs trimming; ids 5 and 9 give "5,9", and an empty list gives "".
		string[] temp = new string[missionIDs.Count];
		for (int i = 0; i < missionIDs.Count; i++)
		{
			temp [i] = Convert.ToString(missionIDs [i].missionID);
		}
		
		string mIds = String.Join(",", temp);
		postDatas.Add(new PostData("missionIds", mIds));		
		action.preparePostData(postDatas);
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestMissionGetRewardStatus = ExceptionHandler(t.Error);
					if (missionGetRewardTogetherDelegate != null)
					{
						// The failure callback gets an empty status list, not null.
						missionGetRewardTogetherDelegate(requestMissionGetRewardStatus, new List<int>());
						missionGetRewardTogetherDelegate = null;
					}
				}
			});
		requestMissionGetRewardStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void receiveMissionGetRewardTogether(int result, List<int> resultStatus)
	{
		if (missionGetRewardTogetherDelegate != null)
		{
			missionGetRewardTogetherDelegate(result, resultStatus);
			missionGetRewardTogetherDelegate = null;
		}
		requestMissionGetRewardStatus = 2;
	}

	/// <summary>
	/// Same flow as the other requests; the result arrives through RecieveBeginnerMissionData.
	/// </summary>
	public void RequestBeginnerMissionData(GetBeginnerMissionDelegate getBeginnerMissionDelegate)
	{
		requestBeginnerMissionDataStatus = 0;
		m_getBeginnerMissionDelegate = getBeginnerMissionDelegate;
		
		var action = new BeginnerMissionDataAction();
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestBeginnerMissionDataStatus = ExceptionHandler(t.Error);
					if (m_getBeginnerMissionDelegate != null)
					{
						// Both the mission data and the item list are null on failure, unlike the
						// empty lists used by the mission list requests.
						m_getBeginnerMissionDelegate(requestBeginnerMissionDataStatus, null, null);
						m_getBeginnerMissionDelegate = null;
					}
				}
			});
		
		requestBeginnerMissionDataStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void RecieveBeginnerMissionData(int result, BeginnerMissionData missionData, List<BeginnerMissionItemData> missionList)
	{
		if (m_getBeginnerMissionDelegate != null)
		{
			m_getBeginnerMissionDelegate(result, missionData, missionList);
			m_getBeginnerMissionDelegate = null;			
		}		
		requestBeginnerMissionDataStatus = 2;
	}

	/// <summary>
	/// The completion reward result arrives through RecieveBeginnerMissionCompRewardData as a
	/// header and message.
	/// </summary>
	public void RequestBeginnerMissionCompRewardData(GetBeginnerMissionCompDelegate getBeginnerMissionCompDelegate)
	{
		requestBeginnerMissionCompRewardStatus = 0;
		
		m_getBeginnerMissionCompDelegate = getBeginnerMissionCompDelegate;
		var action = new BeginnerMissionCompRewardAction();
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestBeginnerMissionCompRewardStatus = ExceptionHandler(t.Error);
					if (m_getBeginnerMissionCompDelegate != null)
					{
						// The header and message are null on failure.
						m_getBeginnerMissionCompDelegate(requestBeginnerMissionCompRewardStatus, null, null);
						m_getBeginnerMissionCompDelegate = null;
					}
				}
			});
		
		requestBeginnerMissionCompRewardStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void RecieveBeginnerMissionCompRewardData(int result, string header, string message)
	{
		if (m_getBeginnerMissionCompDelegate != null)
		{
			m_getBeginnerMissionCompDelegate(result, header, message);
			m_getBeginnerMissionCompDelegate = null;
		}
		requestBeginnerMissionCompRewardStatus = 2;
	}
	
	/// <summary>
	/// With the default loginBonusId of -1 no post data is prepared at all; any other value is sent
	/// as "lbonus".
	/// </summary>
	public void requestGachaListData(GachaDataListDelegate _gachaDataListDelegate, int loginBonusId=-1)
	{
		requestGachaDataListStatus = 0;
		gachaDataListDelegate = _gachaDataListDelegate;
		
		var action = new GachaListAction();
		if (loginBonusId != -1) {
			var postDatas = new ArrayList();
			postDatas.Add(new PostData("lbonus", loginBonusId));
			action.preparePostData(postDatas);
		}
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestGachaDataListStatus = ExceptionHandler(t.Error);
					if (gachaDataListDelegate != null)
					{
						// The sixteen-argument failure callback gets empty ArrayLists for the list
						// arguments, null for the data objects, 0 for the tutorial id and the MATE
						// tab.
						gachaDataListDelegate(requestGachaDataListStatus, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList(), new ArrayList(), null, null, null, null, null, 0, GachaMenuNew.GACHATAB.MATE);
						gachaDataListDelegate = null;
					}
				}
			});
		
		requestGachaDataListStatus = 1;
		gameObject.StartCoroutine( task );
	}
	
	public void recieveGachaListData(int result,  bool free , ArrayList gachaDataList, UserStatusData userStatusData , string gachaInfo, ArrayList cardDataArrayList, GachaEventData evGachaData, System.Collections.ArrayList gachaBannerDataList, System.Collections.ArrayList multiEventGachaList, System.Collections.ArrayList gachaUserStatusList, GachaProbInfo probInfo, GachaExplainData explainData, GachaNewData gachaNewData, List<GachaTabInfoData> gachaTabInfoDataList, int tutorialTenShotID, GachaMenuNew.GACHATAB tagIdx)
	{
		if (gachaDataListDelegate != null)
		{
			gachaDataListDelegate( result, free, gachaDataList, userStatusData, gachaInfo, cardDataArrayList, evGachaData, gachaBannerDataList, multiEventGachaList, gachaUserStatusList, probInfo, explainData, gachaNewData, gachaTabInfoDataList, tutorialTenShotID, tagIdx);
			gachaDataListDelegate = null;
		}
		requestGachaDataListStatus = 2;
	}


	/// <summary>
	/// Always sends "gachaid"; "journal" and "evTok" are added only when non-empty and "lbonus"
	/// only when not -1. This method and requestGachaExe share gachaExeDelegate and
	/// requestGachaExeStatus, and both are answered through recieveGachaExe.
	/// </summary>
	public void requestGachaFromJournalOrLoginBonusExe(int gachaId, string data, int loginBonusId, string token, GachaExeDelegate _gachaExeDelegate)
	{
		requestGachaExeStatus = 0;
		gachaExeDelegate = _gachaExeDelegate;
		
		var action = new GachaExeAction();
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("gachaid", gachaId));
		if (!string.IsNullOrEmpty (data)) {
			postDatas.Add (new PostData ("journal", data));
		}
		if (loginBonusId != -1) {
			postDatas.Add (new PostData ("lbonus", loginBonusId));
		}
		if (!string.IsNullOrEmpty (token)) {
			postDatas.Add (new PostData ("evTok", token));
		}
		action.preparePostData(postDatas);
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestGachaExeStatus = ExceptionHandler(t.Error);
					if (gachaExeDelegate != null)
					{
						// The failure callback gets an empty result list, -1 as the next cost and
						// false for both flags.
						gachaExeDelegate(requestGachaExeStatus, new ArrayList(), null, -1, false, null, false);
						gachaExeDelegate = null;
					}
				}
			});
		
		requestGachaExeStatus = 1;
		gameObject.StartCoroutine( task );		
	}

	/// <summary>
	/// Always posts "gachaid", "gachakey" and "crystal"; "evTok" is added only when the token is
	/// non-empty.
	/// </summary>
	public void requestGachaExe(int gachaId, string token, int hash, int crystal, GachaExeDelegate _gachaExeDelegate)
	{
		requestGachaExeStatus = 0;
		gachaExeDelegate = _gachaExeDelegate;
		
		var action = new GachaExeAction();
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("gachaid", gachaId));
		postDatas.Add(new PostData("gachakey", hash));
		postDatas.Add(new PostData("crystal", crystal));
		if (!string.IsNullOrEmpty (token)) {
			postDatas.Add (new PostData ("evTok", token));
		}
		action.preparePostData(postDatas);
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestGachaExeStatus = ExceptionHandler(t.Error);
					if (gachaExeDelegate != null)
					{
						gachaExeDelegate(requestGachaExeStatus, new ArrayList(), null, -1, false, null, false);
						gachaExeDelegate = null;
					}
				}
			});
		
		requestGachaExeStatus = 1;
		gameObject.StartCoroutine( task );		
	}
	
	/// <summary>
	/// Serves both gacha draw requests; the status is set to 2 even when no delegate is waiting.
	/// </summary>
	public void recieveGachaExe(int resultu, ArrayList gachaExeList , UserStatusData userStatusData, int nextGachaCost, bool shouldReloadMenu, ArrayList gachaUserStatusList, bool noAgainButton)
	{
		if (gachaExeDelegate != null)
		{
			gachaExeDelegate(resultu, gachaExeList, userStatusData, nextGachaCost, shouldReloadMenu, gachaUserStatusList, noAgainButton);
			gachaExeDelegate = null;
		}
		requestGachaExeStatus = 2;
	}

	/// <summary>
	/// Posts the user id under "i" and the page number under "pg".
	/// </summary>
	public void requestPresentList(int userId, int pageId, PresentDataListDelegate _presentDataListDelegate)
	{
		requestPresentDataListStatus = 0;
		presentDataListDelegate = _presentDataListDelegate;
		
		var action = new PresentListAction();
		var postDatas = new ArrayList();
		postDatas.Add(new PostData("i" , userId));
		postDatas.Add(new PostData("pg" , pageId));
		action.preparePostData(postDatas);
		action.request2Server();
		
		var request = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = request.OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestPresentDataListStatus = ExceptionHandler(t.Error);
					if (presentDataListDelegate != null)
					{
						// On failure both counts are 0 and the list is empty.
						presentDataListDelegate(requestPresentDataListStatus, 0, 0, new ArrayList());
						presentDataListDelegate = null;
					}
				}
			});
		
		requestPresentDataListStatus = 1;
		gameObject.StartCoroutine( task );
	}
}
