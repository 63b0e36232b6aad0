/*
 * Sends card-evolution and follow/friend requests to the server and hands the results back to
 * callers through delegates. Most request methods follow one sequence: set a per-request status
 * field to 0, keep the success callback in a field, build PostData parameters, create an action
 * object, call request2Server, wrap its WaitForNetworkConnection iterator in an IteratorTasks Task
 * whose OnComplete reports only errors, set the status to 1 and start the task as a coroutine. The
 * matching recieve method takes the parsed results, calls the stored callback once, clears it and
 * sets the status to 2. Some state is shared: requestCommonStatus serves both bulk-evolve
 * requests, and friendCandidateListDelegate serves all three candidate searches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;


public partial class NetworkRequestManager
{
	

	

	


	/// <summary>
	/// Builds the evolve request from one base card, an optional list of consumed user cards and
	/// optional material-box entries. cardIdList must hold boxed long values, because each element
	/// is unboxed with a (long) cast. The three materiaBox lists are read in parallel by index, so
	/// the count and hold-count lists need at least as many entries as materiaBoxCardIDs.
	/// </summary>
	public void requestCardEvolve(long baseUserCardId, int materialBaseCardID, int selectNextCardID, ArrayList cardIdList, ArrayList materiaBoxCardIDs, ArrayList materiaBoxCardCount, ArrayList materiaBoxCardholdCount, CardEvolveDelegate _cardEvolveDelegate, CardEvolveErrorDelegate _cardEvolveErrorDelegate)
	{
		// Status runs 0 while the request is prepared, 1 once the task is started and 2 after
		// recieveCardEvolve; on a network error it holds whatever ExceptionHandler returns.
		requestCardEvolveStatus = 0;

		// Only the success callback is kept in a field, because recieveCardEvolve runs later and
		// has no other way to reach it; a second call before the response replaces it.
		cardEvolveDelegate = _cardEvolveDelegate;

		string tempCardIdList		= string.Empty;
		string tempMateriaCardIdList = string.Empty;

		ArrayList parameterArrayList = new ArrayList();

		long baseUserCardIdtmp = baseUserCardId;

		// When a material base card is chosen, the user card ID is sent as -1 alongside
		// basematcardid. Example: materialBaseCardID 500 gives basematcardid=500 and
		// baseusercardid=-1, whatever baseUserCardId was.
		if (materialBaseCardID != -1) {
			baseUserCardIdtmp = -1;
			parameterArrayList.Add(new PostData("basematcardid", materialBaseCardID.ToString()));
		}
		//基準カード通知追加
		if (selectNextCardID != -1) {
			// cardId is posted only when a next card is selected; -1 means no selection and omits
			// the parameter.
			parameterArrayList.Add(new PostData("cardId", selectNextCardID.ToString()));
		}
		
		parameterArrayList.Add(new PostData("baseusercardid", baseUserCardIdtmp.ToString()));
		
		// The Count > 0 guard keeps the string non-empty, so the trailing-comma Substring below
		// always has a comma to remove. Example: [10, 11, 12] builds "10,11,12," and is posted as
		// usercardid=10,11,12.
		if (cardIdList.Count > 0)
		{
			for(int i=0; i<cardIdList.Count; i++)
			{
				long cardId = (long)cardIdList[i];
				tempCardIdList		= tempCardIdList + cardId + ",";
			}
			
			tempCardIdList = tempCardIdList.Substring(0,tempCardIdList.Length-1);
			parameterArrayList.Add(new PostData("usercardid",tempCardIdList));
		}
		if (materiaBoxCardIDs.Count > 0)
		{
			for(int i=0; i<materiaBoxCardIDs.Count; i++)
			{
				// Each material entry is encoded as id|count|hold. Example: IDs [7, 8], counts [2,
				// 1], hold counts [5, 3] give "7|2|5,8|1|3" after the last comma is stripped.
				tempMateriaCardIdList = tempMateriaCardIdList + materiaBoxCardIDs[i] + "|" + materiaBoxCardCount[i] + "|" + materiaBoxCardholdCount[i] + ",";
			}
			
			tempMateriaCardIdList = tempMateriaCardIdList.Substring(0,tempMateriaCardIdList.Length-1);
			parameterArrayList.Add(new PostData("mtrialBoxData", tempMateriaCardIdList.ToString()));
		}
		CardEvolveAction cardEvolveAction = new CardEvolveAction();

		// The error callback is given to the action and is also captured by the OnComplete lambda
		// below, so both hold a reference to it.
		cardEvolveAction.cardEvolveErrorDelegate = _cardEvolveErrorDelegate;

		cardEvolveAction.preparePostData(parameterArrayList);
		cardEvolveAction.request2Server();
		
		// OnComplete runs when the WaitForNetworkConnection iterator ends. Only the error branch
		// is handled here; a successful reply is delivered through recieveCardEvolve. Clearing the
		// captured parameter after the call stops this closure from invoking it twice.
		Task task = new Task<WWW>(cardEvolveAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestCardEvolveStatus = ExceptionHandler(t.Error);
					if(_cardEvolveErrorDelegate != null) {
						_cardEvolveErrorDelegate(requestCardEvolveStatus);
						_cardEvolveErrorDelegate = null;

					}
				}
			});
		// Status becomes 1 before the task is started, so an error status written later by
		// OnComplete is never overwritten by this line.
		requestCardEvolveStatus = 1;
		gameObject.StartCoroutine(task);
	}

	
	/// <summary>
	/// Calls the stored callback at most once and clears it, so a repeated response does not notify
	/// the caller again; the status becomes 2 even when no callback was waiting.
	/// </summary>
	public void recieveCardEvolve(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, int addPlace)
	{
		if(cardEvolveDelegate != null) {
			cardEvolveDelegate(totalMoney, composedCardData, userCardDataList, addPlace);
			cardEvolveDelegate = null;
		}
		requestCardEvolveStatus = 2;
	}
	/// <summary>
	/// Unlike the other requests, both callbacks are handed to the action and none is stored in a
	/// field, and targetCardId goes straight to request2Server instead of into PostData. The status
	/// field follows the same 0, 1, error-code sequence as the other requests.
	/// </summary>
	public void RequestCardEvolveHint(int targetCardId, CardEvolveHintAction.CardEvolveHintDelegate cardEvolveHintDelegate, CardEvolveHintAction.CardEvolveHintErrorDelegate cardEvolveHintErrorDelegate)
	{
		requestCardEvolveHintStatus = 0;

		CardEvolveHintAction cardEvolveHintAction = new CardEvolveHintAction();
		cardEvolveHintAction.cardEvolveHintDelegate = cardEvolveHintDelegate;
		cardEvolveHintAction.cardEvolveHintErrorDelegate = cardEvolveHintErrorDelegate;

		cardEvolveHintAction.request2Server(targetCardId);
		
		Task task = new Task<WWW>(cardEvolveHintAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestCardEvolveHintStatus = ExceptionHandler(t.Error);
					if(cardEvolveHintErrorDelegate != null) {
						cardEvolveHintErrorDelegate(requestCardEvolveHintStatus);
						cardEvolveHintErrorDelegate = null;
					}
				}
			});
		requestCardEvolveHintStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	/// <summary>
	/// カード進化素材要求リクエスト
	/// </summary>
	/// <param name="baseUserCardId">ベースのユーザーカードID</param>
	/// <param name="materialBaseCardID">素材にしたいカードの基準カードID</param>
	/// <param name="onComp">完了時コールバック</param>
	public void requestCardBulkEvolveMaterial(long baseUserCardId,int materialBaseCardID,CardBulkEvolveRequestMaterialDelegate onComp)
	{
		// requestCommonStatus is shared with requestCardBulkEvolve, so running both requests at
		// once leaves it showing whichever one wrote last.
		requestCommonStatus = 0;
		
		// There is no separate error callback: on a network error this same delegate receives the
		// error status and null data, so callers must accept null.
		m_cardBulkEvolveRequestMaterialDelegate = onComp;
		
		ArrayList parameterArrayList				= new ArrayList();

		// Same -1 substitution as in requestCardEvolve, but here the baseUserCardId parameter
		// itself is overwritten before it is posted.
		if (materialBaseCardID != -1) {
			baseUserCardId = -1;
			parameterArrayList.Add(new PostData("basematcardid", materialBaseCardID.ToString()));
		}
		parameterArrayList.Add(new PostData("baseusercardid", baseUserCardId.ToString()));

		
		CardBulkEvolveRequestMaterialAction cardBulkEvolveRequestMaterialAction = new CardBulkEvolveRequestMaterialAction();
		cardBulkEvolveRequestMaterialAction.preparePostData(parameterArrayList);
		cardBulkEvolveRequestMaterialAction.request2Server();
		
		Task task = new Task<WWW>(cardBulkEvolveRequestMaterialAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestCommonStatus = ExceptionHandler(t.Error);
					if(m_cardBulkEvolveRequestMaterialDelegate != null) {
						// Error path: the status from ExceptionHandler is passed as the result,
						// with null in place of material data.
						m_cardBulkEvolveRequestMaterialDelegate(requestCommonStatus,null);
						m_cardBulkEvolveRequestMaterialDelegate = null;
					}
				}
			});
		requestCommonStatus = 1;
		gameObject.StartCoroutine(task);
		
	}
	/// <summary>
	/// カード進化素材要求リクエストのレスポンス
	/// </summary>
	public void recieveCardBulkEvolveMaterial(int result,CardBulkEvolveRequestMaterialData data)
	{
		// Delivers the server's result and material data to the callback saved by
		// requestCardBulkEvolveMaterial, then clears it so it fires only once.
		if(m_cardBulkEvolveRequestMaterialDelegate != null) {
			m_cardBulkEvolveRequestMaterialDelegate(result,data);
			m_cardBulkEvolveRequestMaterialDelegate = null;
		}
		requestCommonStatus = 2;
	}
	/// <summary>
	/// 一括カード進化のリクエスト
	/// </summary>
	public void requestCardBulkEvolve(long baseUserCardId, int materialBaseCardID, List<PostMaterialData> materialList, CardBulkEvolveDelegate _cardEvolveDelegate)
	{
		// Shares requestCommonStatus with requestCardBulkEvolveMaterial; the callback, though, is
		// kept in its own field, m_cardBulkEvoloveDelegate.
		requestCommonStatus = 0;


		m_cardBulkEvoloveDelegate = _cardEvolveDelegate;
		
		
		ArrayList parameterArrayList = new ArrayList();

		if (materialBaseCardID != -1) {
			baseUserCardId = -1;
			parameterArrayList.Add(new PostData("basematcardid", materialBaseCardID.ToString()));
		}

		
		parameterArrayList.Add(new PostData("baseusercardid", baseUserCardId.ToString()));

		//素材情報
		if (materialList.Count > 0) {
			// Same id|count|hold encoding as requestCardEvolve, built from PostMaterialData
			// entries. Example: one entry with cardId 3, count 2 and holdCount 9 gives "3|2|9".
			System.Text.StringBuilder sb =  new System.Text.StringBuilder();
			for(int i = 0,iMax = materialList.Count; i < iMax; ++i) {
				PostMaterialData data = materialList[i];
				sb.Append(data.cardId);
				sb.Append("|");
				sb.Append(data.count);
				sb.Append("|");
				sb.Append(data.holdCount);
				sb.Append(",");
			}
			string tempMateriaCardIdList = sb.ToString();
			
			// The string is never empty here because materialList.Count > 0, so removing the final
			// comma cannot fail.
			tempMateriaCardIdList = tempMateriaCardIdList.Substring(0,tempMateriaCardIdList.Length-1);
			parameterArrayList.Add(new PostData("mtrialBoxData", tempMateriaCardIdList.ToString()));
		}


		CardBulkEvolveAction cardEvolveAction = new CardBulkEvolveAction();

		cardEvolveAction.preparePostData(parameterArrayList);
		cardEvolveAction.request2Server();
		
		Task task = new Task<WWW>(cardEvolveAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestCommonStatus = ExceptionHandler(t.Error);
					if(m_cardBulkEvoloveDelegate != null) {
						// On error the callback gets the error status and null in place of
						// RecieveCardEvolveData.
						m_cardBulkEvoloveDelegate(requestCommonStatus,null);
						m_cardBulkEvoloveDelegate = null;
					}
				}
			});
		requestCommonStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	/// <summary>
	/// Passes the result and evolve data to the stored bulk-evolve callback, clears it so it fires
	/// only once, and sets the shared status to 2.
	/// </summary>
	public void recieveCardBulkEvolve(int result,RecieveCardEvolveData data)
	{
		if(m_cardBulkEvoloveDelegate != null) {
			m_cardBulkEvoloveDelegate(result,data);
			m_cardBulkEvoloveDelegate = null;
		}
		requestCommonStatus = 2;
	}

	// フォロー追加
	public void requestAddFollowUser(ArrayList friendIdList, AddFollowUserDelegate _addFollowUserDelegate, AddFollowUserErrorDelegate _addFollowUserErrorDelegate)
	{
		requestAddFollowUserStatus = 0;

		addFollowUserDelegate = _addFollowUserDelegate;

		// Joins the IDs with commas using each element's string form. Example: [101, 205] gives
		// "101,205". The list must not be empty: with no entries result stays empty and Substring
		// with length -1 throws ArgumentOutOfRangeException before any request is sent.
		string result = string.Empty;
		for (int i = 0; i < friendIdList.Count; i++ ) {
			result += friendIdList[i] + ",";
		}
		result = result.Substring(0, result.Length - 1);

		FollowUserAction followUserAction = new FollowUserAction();
		ArrayList parameterArrayList = new ArrayList();
		parameterArrayList.Add(new PostData("friendId", result));
		// The error callback goes to the action and is also captured by the OnComplete lambda; the
		// success callback lives in addFollowUserDelegate until recieveFollowUser.
		followUserAction.addFollowUserErrorDelegate = _addFollowUserErrorDelegate;
		followUserAction.preparePostData(parameterArrayList);
		followUserAction.request2Server();

		Task task = new Task<WWW>(followUserAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestAddFollowUserStatus = ExceptionHandler(t.Error);
					if (_addFollowUserErrorDelegate != null) {
						_addFollowUserErrorDelegate(requestAddFollowUserStatus);
						_addFollowUserErrorDelegate = null;
					}
				}
			});
		requestAddFollowUserStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Hands the updated user status, friend totals and per-friend follow states to the stored
	/// callback once, then sets the status to 2.
	/// </summary>
	public void recieveFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
	{
		if(addFollowUserDelegate != null) {
			addFollowUserDelegate(status, userStatusData, friendTotalNumData, friendFollowStatusDataList);
			addFollowUserDelegate = null;
		}
		requestAddFollowUserStatus = 2;
	}

	// フォロー解除
	public void requestDeleteFollowUser(ArrayList friendIdList, DeleteFollowUserDelegate _deleteFollowUserDelegate, DeleteFollowUserErrorDelegate _deleteFollowUserErrorDelegate)
	{
		requestDeleteFollowUserStatus = 0;

		deleteFollowUserDelegate = _deleteFollowUserDelegate;

		// Same comma join as requestAddFollowUser, with the same requirement that friendIdList
		// holds at least one entry.
		string result = string.Empty;
		for(int i = 0; i < friendIdList.Count; i++)
		{
			result += friendIdList[i] + ",";
		}
		result = result.Substring(0, result.Length - 1);

		DeleteFollowUserAction deleteFollowUserAction = new DeleteFollowUserAction();
		ArrayList parameterArrayList = new ArrayList();
		parameterArrayList.Add(new PostData("friendId", result));
		deleteFollowUserAction.deleteFollowUserErrorDelegate = _deleteFollowUserErrorDelegate;
		deleteFollowUserAction.preparePostData(parameterArrayList);
		deleteFollowUserAction.request2Server();

		Task task = new Task<WWW>(deleteFollowUserAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestDeleteFollowUserStatus = ExceptionHandler(t.Error);
					if (_deleteFollowUserErrorDelegate != null) {
						_deleteFollowUserErrorDelegate(requestDeleteFollowUserStatus);
						_deleteFollowUserErrorDelegate = null;
					}
				}
			});
		requestDeleteFollowUserStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Delivers the result of the unfollow request to its stored callback once and sets the status
	/// to 2.
	/// </summary>
	public void recieveDeleteFollowUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		if(deleteFollowUserDelegate != null) {
			deleteFollowUserDelegate(status, userStatusData, friendTotalNumData);
			deleteFollowUserDelegate = null;
		}
		requestDeleteFollowUserStatus = 2;
	}

	// フォロワー拒否
	public void requestDeleteFollowerUser(ArrayList friendIdList, DeleteFollowerUserDelegate _deleteFollowerUserDelegate, DeleteFollowerUserErrorDelegate _deleteFollowerUserErrorDelegate )
	{
		requestDeleteFollowerUserStatus = 0;

		deleteFollowerUserDelegate = _deleteFollowerUserDelegate;

		// Same comma join again; an empty friendIdList makes Substring throw before the request is
		// built.
		string result = string.Empty;
		for(int i = 0; i < friendIdList.Count; i++)
		{
			result += friendIdList[i] + ",";
		}
		result = result.Substring(0, result.Length - 1);

		DeleteFollowerUserAction deleteFollowerUserAction = new DeleteFollowerUserAction();
		ArrayList parameterArrayList = new ArrayList();
		parameterArrayList.Add(new PostData("friendId", result));
		deleteFollowerUserAction.deleteFollowerUserErrorDelegate = _deleteFollowerUserErrorDelegate;
		deleteFollowerUserAction.preparePostData(parameterArrayList);
		deleteFollowerUserAction.request2Server();
		
		Task task = new Task<WWW>(deleteFollowerUserAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestDeleteFollowerUserStatus = ExceptionHandler(t.Error);
					if (_deleteFollowerUserErrorDelegate != null) {
						_deleteFollowerUserErrorDelegate(requestDeleteFollowerUserStatus);
						_deleteFollowerUserErrorDelegate = null;
					}
				}
			});
		requestDeleteFollowerUserStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Delivers the result of the follower refusal to its stored callback once and sets the status
	/// to 2.
	/// </summary>
	public void recieveDeleteFollowerUser(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		if(deleteFollowerUserDelegate != null) {
			deleteFollowerUserDelegate(status, userStatusData, friendTotalNumData);
			deleteFollowerUserDelegate = null;
		}
		requestDeleteFollowerUserStatus = 2;
	}

	// フォロー中一覧取得
	public void requestListFollowing(int pageNo, ListFriendDelegate _listFollowingDelegate, ListFriendErrorDelegate _listFollowingErrorDelegate)
	{
		requestListFollowingStatus = 0;

		listFollowingDelegate = _listFollowingDelegate;

		// No PostData is prepared; the page number is set as a field on the action rather than
		// posted as a parameter.
		ListFollowingAction listFollowingAction = new ListFollowingAction();
		listFollowingAction.pageNo = pageNo;
		listFollowingAction.listFriendErrorDelegate = _listFollowingErrorDelegate;
		listFollowingAction.request2Server();

		Task task = new Task<WWW>(listFollowingAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestListFollowingStatus = ExceptionHandler(t.Error);
					if (_listFollowingErrorDelegate != null) {
						_listFollowingErrorDelegate(requestListFollowingStatus);
						_listFollowingErrorDelegate = null;
					}
				}
			});
		requestListFollowingStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// maxPage and the friend list come from the response; the callback is cleared after one call
	/// so a later reply cannot reach it.
	/// </summary>
	public void recieveListFollowing(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		if(listFollowingDelegate != null) {
			listFollowingDelegate(maxPage, friendDataList, friendTotalNumData);
			listFollowingDelegate = null;
		}
		requestListFollowingStatus = 2;
	}

	// フォロワー一覧取得
	public void requestListFollower(int pageNo, ListFriendDelegate _listFollowerDelegate, ListFriendErrorDelegate _listFollowerErrorDelegate)
	{
		requestListFollowerStatus = 0;

		listFollowerDelegate = _listFollowerDelegate;

		// Same flow as requestListFollowing, but with its own status and delegate fields, so the
		// two lists can be requested independently.
		ListFollowerAction listFollowerAction = new ListFollowerAction();
		listFollowerAction.pageNo = pageNo;
		listFollowerAction.listFriendErrorDelegate = _listFollowerErrorDelegate;
		listFollowerAction.request2Server();

		Task task = new Task<WWW>(listFollowerAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestListFollowerStatus = ExceptionHandler(t.Error);
					if (_listFollowerErrorDelegate != null) {
						_listFollowerErrorDelegate(requestListFollowerStatus);
						_listFollowerErrorDelegate = null;
					}
				}
			});
		requestListFollowerStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Delivers one page of followers to the stored callback once and sets
	/// requestListFollowerStatus to 2.
	/// </summary>
	public void recieveListFollower(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		if(listFollowerDelegate != null) {
			listFollowerDelegate(maxPage, friendDataList, friendTotalNumData);
			listFollowerDelegate = null;
		}
		requestListFollowerStatus = 2;
	}


	// 友達詳細情報取得
	public void requestFriendDetail(int friendId, FriendDetailDelegate _friendDetailDelegate)
	{
		requestFriendDetailStatus = 0;

		// There is no error callback, so on failure the success callback is called with filler
		// values instead.
		friendDetailDelegate = _friendDetailDelegate;

		FriendDetailAction friendDetailAction = new FriendDetailAction();
		ArrayList parameterArrayList = new ArrayList();
		// friendId is passed to PostData as an int, while the other requests here pass strings.
		parameterArrayList.Add(new PostData("friendId", friendId));
		friendDetailAction.preparePostData(parameterArrayList);
		friendDetailAction.request2Server();
		
		Task task = new Task<WWW>(friendDetailAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestFriendDetailStatus = ExceptionHandler(t.Error);
					if(friendDetailDelegate != null) {
						// Error filler: nulls for the data objects, empty ArrayLists for the
						// record lists, 0 following count, false for every flag and -1 for
						// bestGenreId, with the error status as the result.
						friendDetailDelegate(requestFriendDetailStatus, null, null, new ArrayList(), null, 0, false, false, new ArrayList(), false, false, -1, null);
						friendDetailDelegate = null;
					}
				}
			});
		requestFriendDetailStatus = 1;
		gameObject.StartCoroutine(task);
	}


	public void recieveFriendDetail(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail)
	{
		if(friendDetailDelegate != null) {
			friendDetailDelegate(result, userData, userStatusData, userQuizRecordDataList, userBattleRecordData
                                 , friendFollowingNum, isFollowing, isFollower, pvnRecordDataList, messagePossibility, greetingFlag, bestGenreId, leaderCardDetail);
			friendDetailDelegate = null;
		}
		requestFriendDetailStatus = 2;
	}


	// 友達候補一覧情報取得1（会員レベル）
	public void requestFriendCandidatesByLevel(int pageNo, int lvType, FriendCandidateListDelegate _friendCandidateListDelegate)
	{
		requestFriendCandidateByLevelStatus = 0;
		
		// All three candidate searches write this one delegate field, so starting another search
		// before a reply replaces the earlier caller's callback; each search keeps its own status
		// field.
		friendCandidateListDelegate = _friendCandidateListDelegate;
		
		ListFollowingCandidateAction listFollowingCandidateAction = new ListFollowingCandidateAction();
		// requestType selects the search mode on the shared candidate action: 0 here for level, 1
		// for name and 2 for invite code. The level search posts nothing and sends its page and
		// lvType as fields on the action.
		listFollowingCandidateAction.requestType = 0;
		listFollowingCandidateAction.pageNo = pageNo;
		listFollowingCandidateAction.lvType = lvType;

		listFollowingCandidateAction.request2Server();
		
		Task task = new Task<WWW>(listFollowingCandidateAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestFriendCandidateByLevelStatus = ExceptionHandler(t.Error);
					if(friendCandidateListDelegate != null) {
						// On error the callback gets the error status, a page count of 0 and an
						// empty list, so callers never receive a null list from this path.
						friendCandidateListDelegate(requestFriendCandidateByLevelStatus, 0, new ArrayList());
						friendCandidateListDelegate = null;
					}
				}
			});
		requestFriendCandidateByLevelStatus = 1;
		gameObject.StartCoroutine(task);
	}


	public void recieveFriendCandidateByLevelList(int result, int pageMax, ArrayList friendCandidateList)
	{
		if(friendCandidateListDelegate != null) {
			friendCandidateListDelegate(result, pageMax, friendCandidateList);
			friendCandidateListDelegate = null;
		}
		requestFriendCandidateByLevelStatus = 2;
	}


	// 友達候補一覧情報取得2（会員名検索）
	public void requestFriendCandidatesByName(int pageNo, string name, FriendCandidateListDelegate _friendCandidateListDelegate)
	{
		requestFriendCandidateByNameStatus = 0;
		
		friendCandidateListDelegate = _friendCandidateListDelegate;
		
		ListFollowingCandidateAction listFollowingCandidateAction = new ListFollowingCandidateAction();
		// requestType 1 is the name search; the name itself goes in PostData, while pageNo stays a
		// field on the action.
		listFollowingCandidateAction.requestType = 1;
		listFollowingCandidateAction.pageNo = pageNo;
		ArrayList parameterArrayList = new ArrayList();
		parameterArrayList.Add(new PostData("name", name));
		listFollowingCandidateAction.preparePostData(parameterArrayList);
		listFollowingCandidateAction.request2Server();
		
		Task task = new Task<WWW>(listFollowingCandidateAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestFriendCandidateByNameStatus = ExceptionHandler(t.Error);
					if(friendCandidateListDelegate != null) {
						friendCandidateListDelegate(requestFriendCandidateByNameStatus, 0, new ArrayList());
						friendCandidateListDelegate = null;
					}
				}
			});
		requestFriendCandidateByNameStatus = 1;
		gameObject.StartCoroutine(task);
	}


	public void recieveFriendCandidateByNameList(int result, int pageMax, ArrayList friendCandidateList)
	{
		if(friendCandidateListDelegate != null) {
			friendCandidateListDelegate(result, pageMax, friendCandidateList);
			friendCandidateListDelegate = null;
		}
		requestFriendCandidateByNameStatus = 2;
	}


	// 友達候補一覧情報取得3（招待コード検索）
	public void requestFriendCandidatesByInviteCode(int pageNo, string inviteCode, FriendCandidateListDelegate _friendCandidateListDelegate)
	{
		requestFriendCandidateByInviteCodeStatus = 0;
		
		friendCandidateListDelegate = _friendCandidateListDelegate;
		
		ListFollowingCandidateAction listFollowingCandidateAction = new ListFollowingCandidateAction();
		// requestType 2 is the invite-code search, with the code sent as PostData.
		listFollowingCandidateAction.requestType = 2;
		listFollowingCandidateAction.pageNo = pageNo;
		ArrayList parameterArrayList = new ArrayList();
		parameterArrayList.Add(new PostData("inviteCode", inviteCode));
		listFollowingCandidateAction.preparePostData(parameterArrayList);
		listFollowingCandidateAction.request2Server();
		
		Task task = new Task<WWW>(listFollowingCandidateAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestFriendCandidateByInviteCodeStatus = ExceptionHandler(t.Error);
					if(friendCandidateListDelegate != null) {
						friendCandidateListDelegate(requestFriendCandidateByInviteCodeStatus, 0, new ArrayList());
						friendCandidateListDelegate = null;
					}
				}
			});
		requestFriendCandidateByInviteCodeStatus = 1;
		gameObject.StartCoroutine(task);
	}


	public void recieveFriendCandidateByInviteCodeList(int result, int pageMax, ArrayList friendCandidateList)
	{
		if(friendCandidateListDelegate != null) {
			friendCandidateListDelegate(result, pageMax, friendCandidateList);
			friendCandidateListDelegate = null;
		}
		requestFriendCandidateByInviteCodeStatus = 2;
	}

	
	// あいさつ送信
	public void requestSendGreeting(int[] friendIdArray, SendGreetingDelegate _sendGreetingDelegate)
	{
		requestSendGreetingStatus = 0;

		sendGreetingDelegate = _sendGreetingDelegate;

		ArrayList parameterArrayList = new ArrayList();

		string friendIdListStr = string.Empty;
		
		// Example: {4, 9} becomes "4,9". An empty array makes Substring throw before the greeting
		// is sent.
		foreach(int friendId in friendIdArray) {
			friendIdListStr += friendId + ",";		
		}
		friendIdListStr = friendIdListStr.Substring(0,friendIdListStr.Length-1);
		parameterArrayList.Add(new PostData("friendIdList", friendIdListStr));

		SendGreetingAction sendGreetingAction = new SendGreetingAction();
		sendGreetingAction.preparePostData(parameterArrayList);
		sendGreetingAction.request2Server();
		
		Task task = new Task<WWW>(sendGreetingAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestSendGreetingStatus = ExceptionHandler(t.Error);
					if(sendGreetingDelegate != null) {
						// On error pointTotal is reported as 0 together with the error status.
						sendGreetingDelegate(requestSendGreetingStatus, 0);
						sendGreetingDelegate = null;
					}
				}
			});
		requestSendGreetingStatus = 1;
		gameObject.StartCoroutine(task);
	}


	/// <summary>
	/// Passes the result and the point total to the stored greeting callback once, then sets
	/// requestSendGreetingStatus to 2.
	/// </summary>
	public void recieveSendGreeting(int result, int pointTotal)
	{
		if(sendGreetingDelegate != null) {
			sendGreetingDelegate(result, pointTotal);
			sendGreetingDelegate = null;
		}
		requestSendGreetingStatus = 2;
	}


	public void requestListMessageSendFriend(int pageNo, ListMessageSendFriendDelegate _listMessageSendFriendDelegate)
	{
		requestListMessageSendFriendStatus = 0;
		
		listMessageSendFriendDelegate = _listMessageSendFriendDelegate;
		
		// Posts nothing; only the page number is set on the action before the request is sent.
		ListMessageSendFriendAction listMessageSendFriendAction = new ListMessageSendFriendAction();
		listMessageSendFriendAction.pageNo = pageNo;
		
		listMessageSendFriendAction.request2Server();
		
		Task task = new Task<WWW>(listMessageSendFriendAction.WaitForNetworkConnection).OnComplete((t) => {
				if (t.Error != null) {
					requestListMessageSendFriendStatus = ExceptionHandler(t.Error);
					if(listMessageSendFriendDelegate != null) {
						// On error the callback receives the status, an empty list and a page
						// count of 0.
						listMessageSendFriendDelegate(requestListMessageSendFriendStatus, new ArrayList(), 0);
						listMessageSendFriendDelegate = null;
					}
				}
			});
		requestListMessageSendFriendStatus = 1;
		gameObject.StartCoroutine(task);
	}
	#region recieveListMessageSendFriend
	/// <summary>
	/// Recieves the list message send friend.
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="friendDataList">Friend data list.</param>
	/// <param name="pageMax">Page max.</param>
	public void recieveListMessageSendFriend(int result, ArrayList friendDataList, int pageMax)
	{
		// Calls the stored callback with the page of friends and the page count once, clears it,
		// then sets the status to 2.
		if(listMessageSendFriendDelegate != null) {
			listMessageSendFriendDelegate(result, friendDataList, pageMax);
			listMessageSendFriendDelegate = null;
		}
		requestListMessageSendFriendStatus = 2;
	}
	#endregion
}
