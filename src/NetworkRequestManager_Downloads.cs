/*
 * Sends game server requests for serial codes, ranking event pages and history, age checks,
 * NewGamePlus confirmation and vote info, and downloads dungeon, card, badge and tips images. Most
 * requests share one pattern: build an action, call request2Server, wrap WaitForNetworkConnection
 * in an IteratorTasks task and run it as a coroutine on gameObject. The caller's delegate is kept
 * in a field and handed over once, either by the task's error path or by the matching receive
 * method, and then cleared. Status fields move from 0 to 1 to 2, and the error path stores the
 * code from ExceptionHandler instead. Dungeon image lists count finished tasks in a
 * DungeonTextureCount until every expected texture is in.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NetworkRequestManager {

	/**
	* @brief シリアルコードリスト取得
	* 
	*/
	public void requestSendSerialList(RequestSerialListDelegate _requestSerialListDelegate)
	{	
		// Status is 0 while the request is built and 1 once the task is queued.
		// recieveSendSerialList sets it to 2, and the error path replaces it with an
		// ExceptionHandler code.
		requestSendSerialListStatus = 0;
		// The delegate lives in a field rather than a closure so the error path or
		// recieveSendSerialList can deliver it. Whichever runs first clears it, and a new request
		// made before the first finishes replaces it.
		requestSerialListDelegate = _requestSerialListDelegate;
		
		ListSerialAction lsAction = new ListSerialAction();
		lsAction.preparePostData(null, null);
		lsAction.request2Server();
		
		// The task handles only failure; a successful reply reaches the caller through
		// recieveSendSerialList.
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(lsAction.WaitForNetworkConnection)
			.OnComplete( t => 
		{
			if(t.Error != null){
				requestSendSerialListStatus = ExceptionHandler(t.Error);
				if (requestSerialListDelegate != null){
					// The list is null on failure, so the callback must check the result code
					// before reading it.
					requestSerialListDelegate(requestSendSerialListStatus, null);
					requestSerialListDelegate = null;
				}
			}
		});
		// This is set after OnComplete is attached and just before the coroutine starts, so code
		// polling the status sees 1 for the whole wait.
		requestSendSerialListStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* @brief シリアルコードリスト取得内通信部分
	* 
	*/
	public void recieveSendSerialList(int result,List<SerialData> serialList)
	{
		// Nulling after the call makes the callback fire at most once. If the error path already
		// delivered, the field is null here and only the status changes.
		if (requestSerialListDelegate != null){
			requestSerialListDelegate(result, serialList);
			requestSerialListDelegate = null;
		}
		requestSendSerialListStatus = 2;
	}
	
	/**
	* @brief シリアルコード入力 
	*
	*/ 
	public void requestInputSerial(
		int id, string code,RequestInputSerialDelegate _requestInputSerialDelegate)
	{
		requestSendInputSerialStatus = 0;
		requestInputSerialDelegate = _requestInputSerialDelegate;

		ArrayList postDataArray = new ArrayList();
		postDataArray.Add(new PostData("id", id));
		// The code is URL-encoded before it is posted, while the numeric id is sent as is.
		postDataArray.Add(new PostData("code", AbstractNetworkAction.urlEncode(code)));
		
		InputSerialAction input = new InputSerialAction();
		input.preparePostData(postDataArray, null);
		input.request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(input.WaitForNetworkConnection)
			.OnComplete( t => 
		{
			if(t.Error != null){
				requestSendInputSerialStatus = ExceptionHandler(t.Error);
				if (requestInputSerialDelegate != null){
					requestInputSerialDelegate(requestSendInputSerialStatus);
					requestInputSerialDelegate = null;
				}
			}
		});
		requestSendInputSerialStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/**
	* @brief シリアルコード入力
	* 
	*/
	public void recieveInputSerial(int result)
	{
		if (requestInputSerialDelegate != null){
			requestInputSerialDelegate(result);
			requestInputSerialDelegate = null;
		}
		requestSendInputSerialStatus = 2;
	}
	
	/**
	* @brief    ランキングイベント　ランキング取得
	* @param  _requestPvnEventRankingDelegate   コールバック関数
	*/
	public void requestPvnEventRanking(PvnEventRankingAction.RankingTarget target, int startOrder, int pageNo, int numPerPage, int ruleType, int teamId, RequestPvnEventRankingDelegate _requestPvnEventRankingDelegate)
	{	
		requestPvnEventRankingStatus = 0;
		requestPvnEventRankingDelegate = _requestPvnEventRankingDelegate;
		
		PvnEventRankingAction rankAction = new PvnEventRankingAction();
		// No post data is passed in below, so the target and paging values are set on the action
		// before preparePostData and request2Server run.
		rankAction.setRankTarget(target);

		rankAction.StartOrder = startOrder;
		rankAction.PageNo = pageNo;
		rankAction.NumPerPage = numPerPage;
		rankAction.RuleType = ruleType;
		rankAction.TeamId = teamId;

		rankAction.preparePostData(null, null);
		rankAction.request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(rankAction.WaitForNetworkConnection)
			.OnComplete( t => 
		{
			if(t.Error != null){
				requestPvnEventRankingStatus = ExceptionHandler(t.Error);
				if (requestPvnEventRankingDelegate != null){
					// On failure isEnable is reported as true, with no event, user rank or list,
					// so the result code is the only sign of the error.
					requestPvnEventRankingDelegate(requestPvnEventRankingStatus, true, null, null, null);
					requestPvnEventRankingDelegate = null;
				}
			}
		});
		requestPvnEventRankingStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* @brief    ランキングイベント　ランキング取得レスポンス
	*/
	public void receivePvnEventRanking(int result, bool isEnable, PvnEventRankInfoData eventInfo, PvnEventRankData userRank, List<PvnEventRankData> rankList)
	{
		if (requestPvnEventRankingDelegate != null){
			requestPvnEventRankingDelegate(result, isEnable, eventInfo, userRank, rankList);
			requestPvnEventRankingDelegate = null;
		}
		requestPvnEventRankingStatus = 2;
	}
	
	/**
	* @brief    ランキングイベント　履歴取得
	* @param  _requestPvnEventHistoryDelegate   コールバック関数
	*/
	public void requestPvnEventHistory(int pageNo, int numPerPage, RequestPvnEventHistoryDelegate _requestPvnEventHistoryDelegate)
	{	
		requestPvnEventHistoryStatus = 0;
		requestPvnEventHistoryDelegate = _requestPvnEventHistoryDelegate;
		
		PvnEventHistoryAction historyAction = new PvnEventHistoryAction();
		historyAction.PageNo = pageNo;
		historyAction.NumPerPage = numPerPage;

		historyAction.preparePostData(null, null);
		historyAction.request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(historyAction.WaitForNetworkConnection)
			.OnComplete( t => 
		{
			if(t.Error != null){
				requestPvnEventHistoryStatus = ExceptionHandler(t.Error);
				if (requestPvnEventHistoryDelegate != null){
					// This failure follows the ranking shape: isEnable true, zero total records
					// and a null list.
					requestPvnEventHistoryDelegate(requestPvnEventHistoryStatus, true, 0, null);
					requestPvnEventHistoryDelegate = null;
				}
			}
		});
		requestPvnEventHistoryStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* @brief    ランキングイベント　履歴取得レスポンス
	*/
	public void receivePvnEventHistory(int result, bool isEnable, int totalRecords, List<PvnEventHistoryData> historyList)
	{
		if (requestPvnEventHistoryDelegate != null){
			requestPvnEventHistoryDelegate(result, isEnable, totalRecords, historyList);
			requestPvnEventHistoryDelegate = null;
		}
		requestPvnEventHistoryStatus = 2;
	}

	/**
	* @brief 年齢判定情報取得 
	*
	*/ 
	public void CheckUserAge(Action<int,bool,bool> onCompleteHandle)
	{
		// The handler is a parameter captured by the lambda rather than a field, so overlapping
		// age checks each keep their own handler.
		CheckUserAgeAction act = new CheckUserAgeAction();

		// The action stays in m_ActionList while the request runs and is removed after the handler
		// returns.
		m_ActionList.Add(act);
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection);
		task.OnComplete( t =>
			{
				// The handler runs whether or not the task failed. It gets whatever Result,
				// Community and Charge the action holds at that moment.
				onCompleteHandle.Invoke(act.Result, act.Community, act.Charge);

				m_ActionList.Remove(act);
			});
		gameObject.StartCoroutine(task);
	}

	/**
	* @brief 西暦・月情報送信 
	*
	*/ 
	public void RequestSetUserAge(int year,int month,Action<int> onCompleteHandle)
	{
		// year and month go to the action's constructor, and the reply code is read from
		// act.Result when the task completes.
		SetUserAgeAction act = new SetUserAgeAction(year,month);

		m_ActionList.Add(act);
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(act.WaitForNetworkConnection);
		task.OnComplete( t =>
			{
				onCompleteHandle.Invoke(act.Result);

				m_ActionList.Remove(act);
			});
		gameObject.StartCoroutine(task);
	}

/// <summary>
/// キャラクターエディター用ダンジョン画像リスト作成
/// </summary>
	private ArrayList CreateDungeonImageRequestList(Texture2D[] texList, string[] textureNameList, string dir,
													Action<int> OnComplete, DungeonTextureCount dungeonTextureCount,
													int reqRetryCnt=0)
	{
		// Tasks are only created here, not started; the caller runs the returned list. A null name
		// list gives an empty list.
		ArrayList requestList = new ArrayList();

		if (textureNameList == null)
		{
			return requestList;
		}

		// 画像のDownload
		for (int i = 0; i < textureNameList.Length; i++)
		{
			// A null or empty name makes no task and leaves its slot in texList untouched.
			if (textureNameList[i] == null || textureNameList[i] == string.Empty)
			{
				continue;
			}
			
			RequestImageAction requestImageAct = CreateDungeounImageRequestForEditor(i,
																					 dir,
																					 textureNameList);
			// index ties the result back to slot i of texList, because tasks can finish in any
			// order.
			requestImageAct.index = i;
			
			IteratorTasks.Task task = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection)
			 .OnComplete(w => {
				// 画像が取れていないものがある場合、リトライする
				// (リクエスト時にエラーを返さないように)
				if ((requestImageAct != null && requestImageAct.imgTexture == null)
					|| w.Error != null)
				{
					if (w.Error != null)
					{
						// On error this status is reset to 0 rather than set to an
						// ExceptionHandler code.
						requestDungeonTextureListForCheckerStatus = 0;
					}

					// On this branch a texture is kept only if one arrived together with an error
					// while retryCount is still below 2.
					if (requestImageAct.retryCount < 2)
					{
						if (requestImageAct.imgTexture != null)
						{
							texList[requestImageAct.index] = requestImageAct.imgTexture;
							if (requestImageAct.imgTexture != null)
							{
								dungeonTextureCount.retrievedCount++;
							}
						}
					}
					
					// Both branches report here, so every finished task advances the shared
					// completion count.
					CheckAndSendResultDungeonForEditor(ref dungeonTextureCount, textureNameList.Length,
													   ref requestDungeonTextureListForCheckerStatus, OnComplete,
													   ref reqRetryCnt);
				}
				else
				{
					texList[requestImageAct.index] = requestImageAct.imgTexture;
					dungeonTextureCount.retrievedCount++;

					CheckAndSendResultDungeonForEditor(ref dungeonTextureCount, textureNameList.Length,
													   ref requestDungeonTextureListForCheckerStatus, OnComplete,
													   ref reqRetryCnt);
				}
			});
			
			requestList.Add(task);
		}
		
		return requestList;
	}

/// <summary>
/// ダンジョン画像リスト作成
/// </summary>
	private ArrayList createDungeonImageRequestList(QuestData currentQuestData,
													string[] textureNameList, string path, int totalTextureNum,
													CreateDungeonImageRequest createImageRequest,
													ImageRequestDelegate imageRequestDelegate,
													DungeonTextureCount dungeonTextureCount,
													int reqRetryCnt=0)
	{
		// Tasks are built but not started, and a null name list gives an empty list.
		ArrayList requestList = new ArrayList();

		if (textureNameList == null)
		{
			return requestList;
		}

		// 画像のDownload
		for (int i = 0; i < textureNameList.Length; i++)
		{
			if (textureNameList[i] == null || textureNameList[i] == string.Empty)
			{
				continue;
			}
			
			// createImageRequest decides how each request is built, so this one loop serves more
			// than one image source.
			RequestImageAction requestImageAct = createImageRequest(i,
																	path,
																	textureNameList);
			requestImageAct.index = i;
			
			IteratorTasks.Task task = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection)
			.OnComplete( w => {
				// 画像が取れていないものがある場合、リトライする
				// (リクエスト時にエラーを返さないように)
				if((requestImageAct != null && requestImageAct.imgTexture == null)
					|| w.Error != null) {
					if (w.Error != null)
					{
						requestDungeonTextureListStatus = ExceptionHandler(w.Error);
					}
					if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
					}
					else
					{
						// A missing texture, or one whose request has already retried twice, is
						// replaced with the dummy texture so the slot is still filled and saved.
						requestImageAct.imgTexture = RequestImageAction.getDummyTexture();
						saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
					}

					// The local function captures the quest, delegate and reqRetryCnt, so
					// checkAndSendResultDungeon can restart the whole list without knowing its
					// inputs.
					void retryRequestDungeonTextureList()
					{
						requestDungeonTextureList(currentQuestData, imageRequestDelegate, reqRetryCnt);
					}
					
					checkAndSendResultDungeon(ref dungeonTextureCount, totalTextureNum,
											  ref requestDungeonTextureListStatus, ref imageRequestDelegate,
											  ref reqRetryCnt, retryRequestDungeonTextureList);

				} else {
					saveDungeonTextures(ref dungeonTextureCount, ref requestImageAct, ref currentQuestData, ref path);
					void retryRequestDungeonTextureList()
					{
						requestDungeonTextureList(currentQuestData, imageRequestDelegate, reqRetryCnt);
					}
					
					checkAndSendResultDungeon(ref dungeonTextureCount, totalTextureNum,
											  ref requestDungeonTextureListStatus, ref imageRequestDelegate,
											  ref reqRetryCnt, retryRequestDungeonTextureList);
				}
				
			});
			
			requestList.Add(task);
		}
		
		return requestList;
	}

/// <summary>
/// ダンジョン画像保存
/// <param name="dungeonTextureCount">Dungeon texture count.</param>
/// <param name="requestImageAct">Request image act.</param>
/// <param name="currentQuestData">Current quest data.</param>
/// <param name="path">Path.</param>
/// </summary>
	public void saveDungeonTextures(ref DungeonTextureCount dungeonTextureCount, ref RequestImageAction requestImageAct, ref QuestData currentQuestData, ref string path) {
		// path picks the list that gets the texture: "battle" fills bTexture2dList and "dungeon"
		// fills dTexture2dList. Any other path stores nothing but can still count.
		if (path == "battle") {
			currentQuestData.bTexture2dList[requestImageAct.index] = requestImageAct.imgTexture;
		} else if (path == "dungeon") {
			currentQuestData.dTexture2dList[requestImageAct.index] = requestImageAct.imgTexture;
		}
		// Only non-null textures raise retrievedCount, which the result check compares against the
		// expected total.
		if (requestImageAct.imgTexture != null) {
			dungeonTextureCount.retrievedCount++;
		}
	}

/// <summary>
/// 正確にダンジョン画像を取り出しているかチェックし、送信する
/// </summary>
	private void checkAndSendResultDungeon(ref DungeonTextureCount dungeonTextureCount,int totalTextureNum, ref int requestDungeonTextureListStatus, ref ImageRequestDelegate imageRequestDelegate,ref int reqRetryCnt, OnRetryRequestImageDelegate onRetry) {

		// While images are still outstanding, each completion sets the not-found status. It stays
		// that way unless the final check finds every image retrieved.
		if (dungeonTextureCount.retrievedCount != totalTextureNum)
		{
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		

		// index counts finished tasks, and the block runs on the completion that makes it reach
		// the total. For example, with a total of 3, the third completion takes index from 2 to 3.
		if (++dungeonTextureCount.index >= totalTextureNum)
		{
			// For example, a total of 3 with only 2 textures counted fails here and leads to a
			// retry.
			bool imageRetrieveFailed = dungeonTextureCount.retrievedCount != totalTextureNum;
			if (imageRetrieveFailed)
			{
				// reqRetryCnt goes from 0 to 1 to 2 across automatic retries. It is passed by ref
				// and captured by the retry local function, so the next round starts with the
				// raised count.
				if (reqRetryCnt < 2)
				{
					reqRetryCnt++;
					onRetry();
				}
				else
				{
					// After two automatic retries the counter resets and the user decides: No
					// switches to the FATAL scene, and any other answer retries from zero.
					reqRetryCnt = 0;
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
						DialogManager.TYPE_YESNO, -1113, 
						(int first) =>
						{
							if (first == DialogManager.RESULT_NO)
							{
								EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
							}
							else
							{
								onRetry();
							}
						}, 0);
				}
			}
			else
			{
				// Every image is counted, so status becomes 2 and the delegate receives it.
				requestDungeonTextureListStatus = 2;
				imageRequestDelegate(requestDungeonTextureListStatus);
			}
		}
	}

/// <summary>
/// 正確にダンジョン画像を取り出しているかチェックし、送信する
/// </summary>
	private void CheckAndSendResultDungeonForEditor(ref DungeonTextureCount dungeonTextureCount,int totalTextureNum, ref int requestDungeonTextureListStatus, Action<int> OnComplete, ref int reqRetryCnt) {

		if (dungeonTextureCount.retrievedCount != totalTextureNum)
		{
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		

		// This uses the same count as checkAndSendResultDungeon but has no retry or dialog. If the
		// final count falls short, OnComplete is not called and the status keeps the not-found
		// code.
		if (++dungeonTextureCount.index >= totalTextureNum)
		{
			bool imageRetrieveFailed = dungeonTextureCount.retrievedCount != totalTextureNum;
			if (!imageRetrieveFailed)
			{
				requestDungeonTextureListStatus = 2;
				OnComplete(requestDungeonTextureListStatus);
			}
		}
	}
	
/// <summary>
/// カード画像リクエスト作成
/// <param name="imgData">Image data.</param>
///  <param name="imageSizeType">Image size type.</param>
/// </summary>
	public RequestImageAction createCardImageRequest(object imgData, int imageSizeType)
	{
		// imgData must be a CardData; any other object makes the cast throw InvalidCastException.
		CardData cardData = (CardData)imgData;
		RequestImageAction imgAct = new RequestImageAction();
		// Rarity 9 or higher combined with size type 3 takes its path from middleImg2. Every other
		// card uses the size-based image.
		if (cardData.rarity >= 9 && imageSizeType == 3) {
			imgAct.setImagePath(Cards.GetExtra2ImagePath(cardData.middleImg2));
		} else {
			imgAct.setImagePathBySize(imageSizeType, cardData.getImageAccordingtoSizeType(imageSizeType));
		}
		imgAct.imgSize = imageSizeType;
		// The request starts here, and the caller waits on the returned action.
		imgAct.request2Server(); 
		return imgAct;
	}

/// <summary>
/// 敵画像SubAttrリクエスト作成
/// <param name="imgData">Image data.</param>
///  <param name="imageSizeType">Image size type.</param>
/// </summary>
	public RequestImageAction createEnemySubAttrCardImageRequest(object imgData, int imageSizeType)
	{
		RequestImageAction imgAct = new RequestImageAction();
		EnemyData enemyData = (EnemyData)imgData;
		// The method returns null when the enemy has no ai or angryAttr is -1, so callers must
		// check before waiting on the result.
		if(enemyData.ai != null && enemyData.ai.angryAttr != -1)
		{
			imgAct.setImagePath(Cards.GetEnemySubAttrImagePath(enemyData.middleImg));
			imgAct.imgSize = imageSizeType;
			imgAct.request2Server(); 
			return imgAct;
		} 
		return null;
	}

/// <summary>
/// カードの画像情報をUseCardDataにセットします。
/// カード画像リクエスト終了時の処理です。
/// <param name="result">Result.</param>
/// <param name="texture">Texture.</param>
///  <param name="imgData">Image data.</param>
///  <param name="imageSizeType">Image size type.</param>
/// </summary>
	public void setUserCardImage(int result, Texture2D texture, object imgData, int imageSizeType, RecieveImage recieveImage)
	{
		UserCardData useCardData = (UserCardData)imgData;
		useCardData.setTextureBySizeType(texture, imageSizeType);
		// cardCount is a shared field that is not reset here. recieveImage fires on the call that
		// reaches totalUserCardCount and on any later call; with a total of 4, it first fires on
		// the fourth call.
		cardCount++;
		if(cardCount >= totalUserCardCount)
		{
			recieveImage(result, imageSizeType);
		}
	}

	/**
	* @brief エラーハンドラ
	* 
	*/
	public static int ExceptionHandler(IteratorTasks.AggregateException aggregateException)
	{
		// Exceptions are checked in list order, and the first whose exact type matches decides,
		// since GetType is compared for equality and subclasses don't match. An empty list, or one
		// with no known type, yields NETWORKREQUESTSTATUS_SYSTEMERROR.
		foreach (System.Exception e in aggregateException.Exceptions) {
			System.Type exceptionType = e.GetType();

			if (exceptionType == typeof(MaintenanceException)) {
				return -999;
			}
			
			if (exceptionType == typeof(ImageNotFoundException)) {
				// Besides returning its code, a missing image starts a retry of the failed action.
				retryImage(((ImageNotFoundException)e).action);
				return NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}

			if (exceptionType == typeof(DummyImageException)) {
				// The message is kept in the static field m_strImageRecvFailedNotFound.
				m_strImageRecvFailedNotFound = e.Message;
				return -1119;
			}

			if (exceptionType == typeof(CacheException)) {
				return -1121;
			}
			
			if (exceptionType == typeof(VersionException)) {
				return NETWORKREQUESTSTATUS_VERSIONERROR;
			}
			
			if (exceptionType == typeof(DecryptException)) {
				return NETWORKREQUESTSTATUS_DECRYPTIONERROR;
			}
			
			if (exceptionType == typeof(System.NullReferenceException)) {
				return NETWORKREQUESTSTATUS_NULL_EXCEPTION;
			}
			
			if (exceptionType == typeof(ResponseChecksumException)) {
				return NETWORKREQUESTSTATUS_CHECKSUMERROR_EXCEPTION;
			}

			if (exceptionType == typeof(ConnectionException)) {
				return NETWORKREQUESTSTATUS_CONNECTION_EXCEPTION;
			}
		}
		return NETWORKREQUESTSTATUS_SYSTEMERROR;
	}
	private static void retryImage(RequestImageAction imageAction) {
		// retryCount is raised before each restart and a failed retry calls this method again.
		// Starting from 0, that allows at most two retries.
		if (imageAction.retryCount < 2) {
			IteratorTasks.Task task = new IteratorTasks.Task<WWW>(imageAction.WaitForNetworkConnection)
			.OnComplete( t => {
				if(t.Error != null) {
					retryImage(imageAction);
				}
			});
			imageAction.retryCount++;
			gameObject.StartCoroutine(task);
		}
	}
	/**
	 * @brief NewGamePlus 引き継ぎ確認画面情報　リクエスト
	 * 
	 */
	public void getNewGamePlusConfirm(GetNewGamePlusConfirmDelegate _getNewGamePlusConfirmDelegate)
	{
		// This follows the same status and single-delivery delegate pattern as the serial list
		// request.
		getNewGamePlusStatus = 0;
		getNewGamePlusConfirmDelegate = _getNewGamePlusConfirmDelegate;
		
		GetNewGamePlusConfirmAction gnpAction = new GetNewGamePlusConfirmAction();
		gnpAction.request2Server();
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(gnpAction.WaitForNetworkConnection)
			.OnComplete( t => 
		{
			if(t.Error != null){
				getNewGamePlusStatus = ExceptionHandler(t.Error);
				if (getNewGamePlusConfirmDelegate != null){
					// Data is null on failure, so the callback must check the status first.
					getNewGamePlusConfirmDelegate(getNewGamePlusStatus, null);
					getNewGamePlusConfirmDelegate = null;
				}	
			}
		});
		getNewGamePlusStatus = 1;
		gameObject.StartCoroutine(task);
	}
	
	
	/**
	 * @brief NewGamePlus 引き継ぎ確認画面情報　リクエスト
	 * 
	 */
	public void getNewGamePlusConfirmRegistered(int status, GetNewGamePlusConfirmData newGamePlusConfirmData)
	{
		if (getNewGamePlusConfirmDelegate != null){
			getNewGamePlusConfirmDelegate(status, newGamePlusConfirmData);
			getNewGamePlusConfirmDelegate = null;
		}
		getNewGamePlusStatus = 2;
	}
	
    /**
    * @brief	ガチャの詳細画面で表示するバッジ画像のダウンロード
    * 
	* @param imgBadgeName	画像名
    * @param callbackFinish	終了時コールバック
    *     下記２つの引数あり
    *      Texture2D imgTexture	DL完了画像データ
    */
    public void RequestDownloadGachaBadgeImg(string imgBadgeName, DownloadGachaBadgeDelegate callbackFinish)
    {
		// Only one gacha badge download runs at a time. A call while status is 1, or with an empty
		// name, returns without ever calling callbackFinish.
		if(requestDownloadGachaBadgeStatus == 1) return;	//既に実行中の場合は終了
		if(string.IsNullOrEmpty(imgBadgeName)) return;	// nullの場合

        requestDownloadGachaBadgeStatus = 0;
        m_downloadGachaBadgeDelegate = callbackFinish;

        RequestImageAction imageAct = new RequestImageAction();
        imageAct.setImagePath("gacha/badge", imgBadgeName + ".png");
        imageAct.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(imageAct.WaitForNetworkConnection)
		.OnComplete(t => {
			// Status returns to 2 before the callback runs, so the callback itself can start
			// another badge download.
			requestDownloadGachaBadgeStatus = 2;
			Texture2D imageTexture = null;
			// Both a missing texture and an error give the callback null.
			if((imageAct != null && imageAct.imgTexture == null) || t.Error != null) {
				//画像がないときは何もしない。
			}else {
				imageTexture = imageAct.imgTexture;	//テクスチャを保持しておく。
			}
			if (m_downloadGachaBadgeDelegate != null) {
				m_downloadGachaBadgeDelegate(imageTexture);
				m_downloadGachaBadgeDelegate = null;
			}
		});
        requestDownloadGachaBadgeStatus = 1;
        gameObject.StartCoroutine(task);
    }
	
	/**
	* @brief	コラボクエストの一覧画面で表示するバッジ画像のダウンロード
	* 
	* @param imgBadgeName	画像名
	* @param callbackFinish	終了時コールバック
	*     下記２つの引数あり
	*      Texture2D imgTexture	DL完了画像データ
	*/
	public void RequestDownloadRaidBadgeImg(string imgBadgeName, DownloadRaidBadgeDelegate callbackFinish)
	{
		if(requestDownloadRaidBadgeStatus == 1) return;	//既に実行中の場合は終了
		if(string.IsNullOrEmpty(imgBadgeName)) return;	// nullの場合
		
		requestDownloadRaidBadgeStatus = 0;
		m_downloadRaidBadgeDelegate = callbackFinish;
		
		RequestImageAction imageAct = new RequestImageAction();
		// This reads from the same "gacha/badge" folder as gacha badges but keeps its own status
		// and delegate, so one of each kind can run at once.
		imageAct.setImagePath("gacha/badge", imgBadgeName + ".png");
		imageAct.request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(imageAct.WaitForNetworkConnection)
			.OnComplete(t => {
				requestDownloadRaidBadgeStatus = 2;
				Texture2D imageTexture = null;
				if((imageAct != null && imageAct.imgTexture == null) || t.Error != null) {
					//画像がないときは何もしない。
				}else {
					imageTexture = imageAct.imgTexture;	//テクスチャを保持しておく。
				}
				if (m_downloadRaidBadgeDelegate != null) {
					m_downloadRaidBadgeDelegate(imageTexture);
					m_downloadRaidBadgeDelegate = null;
				}
			});
		requestDownloadRaidBadgeStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/**
	 * @brief Tipsの情報をDLする処理
	 *
	 */
	public void RequestDownloadTips()
	{
		requestTipsDownloadStatus = 0;

		// The follow-up handler is stored in downloadTipsDelegate before the request starts.
		downloadTipsDelegate = AfterRequestDownloadTips;

		AdditionalTipsAction action = new AdditionalTipsAction();
		action.request2Server();

		// A separate state object carries the action and this manager into the completion handler.
		TipsDownloadState state = new TipsDownloadState();
		state.additionalTipsAction = action;
		state.owner = this;
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection)
			.OnComplete(state.OnTipsReceived);

		requestTipsDownloadStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/**
	 * @brief Tipsのダウンロードリクエスト後に行う処理
	 *
	 */
	public void AfterRequestDownloadTips()
	{
		//TipsDataから、画像があるデータを取得する
		IEnumerable<TipsData> tipsList = TipsCommon.GetImageContainTipsList();
		// With no tips list, no image downloads start.
		if(tipsList == null)
		{
			return;
		}
		RequestDownloadTipsImages(tipsList);
	}

	/**
	 * @brief Tipsの画像をDLする処理
	 *
	 */
	public void RequestDownloadTipsImages(System.Collections.Generic.IEnumerable<TipsData> tipsList)
	{
		requestTipsImageStatus = 0;
		// counter counts only downloads that actually start.
		int counter = 0;

		//リストの数分DL処理を行うが、同時に行うと時間がかかるので、数を減らす
		foreach(var tips in tipsList)
		{
			// Tips without an image, or whose image already exists in ImageSave, are skipped and
			// don't count toward the limit. requestTipsImageStatus stays 0 if nothing starts.
			if(tips != null && tips.ContainsImg() && !ImageSave.Exists(tips.ImgName))
			{
				requestTipsImageStatus = 1;
				this.RequestTipsImage(tips);
				++counter;
			}
			// The limit is checked after each item, so the loop stops right after the fifth
			// download starts; the remaining tips wait for a later call.
			if(counter >= 5)
			{
				break;
			}
		}
	}

	/**
	 * @brief Tips画像をリクエストする
	 *
	 */
	public void RequestTipsImage(TipsData tips, Action onEnd = null)
	{
		TipsImageAction requestImageAct = new TipsImageAction();
		requestImageAct.setImagePath("tips", tips.ImgName.ToString());
		requestImageAct.request2Server();

		// Each image gets its own state object, so concurrent downloads keep their action, tips
		// and onEnd apart.
		TipsImageState state = new TipsImageState();
		state.requestImageAct = requestImageAct;
		state.tips = tips;
		state.onEnd = onEnd;
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection)
			.OnComplete(state.OnTipsImageReceived);
		gameObject.StartCoroutine(task);
	}

	/**
	 * @brief 投票情報リクエスト
	 *
	 */
	public void RequestVoteInfo(int userId, VoteInfoDelegate _voteInfoDelegate)
	{
		requestVoteInfoStatus = 0;
		voteInfoDelegate = _voteInfoDelegate;
		
		VoteInfoAction action = new VoteInfoAction();

		ArrayList ListPostData = new ArrayList();
		
		AreaData areaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();

		// contestId stays 0 when there is no current area. Otherwise the area id is tried first,
		// and the event area type only if that gives 0.
		int contestId = 0;
		if(areaData != null){
			contestId = VoteUtils.GetContestIdByAreaId(areaData.id);
			if(contestId == 0){
				contestId = VoteUtils.GetContestIdByEventAreaType(areaData.eventAreaType);
			}
		}
		
		ListPostData.Add(new PostData("i", userId));
		ListPostData.Add(new PostData("contestId", contestId));

		//ステータスメッセージ変更画面追加対応
		StageData stageData = EL_Singleton<GameManager>.GetInstance().SpecialStageData;
		// vsts is added only when a special stage exists: RESULT if IsVoteResult accepts its asset
		// name, OPEN otherwise.
		if(stageData != null)
		{
			if(VoteUtils.IsVoteResult(stageData.assetName))
			{
				ListPostData.Add(new PostData("vsts", (int)(VoteConsts.CONTEST_STATUS.RESULT)));
			}
			else
			{
				ListPostData.Add(new PostData("vsts", (int)(VoteConsts.CONTEST_STATUS.OPEN)));
			}
		}


		action.preparePostData(ListPostData, null);

		action.Request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection)
			.OnComplete( t => 
			{
				if(t.Error != null){
					requestVoteInfoStatus = ExceptionHandler(t.Error);
					if (voteInfoDelegate != null){
						// On failure the delegate gets an empty VoteEvData rather than null.
						voteInfoDelegate(requestVoteInfoStatus, new VoteEvData());
						voteInfoDelegate = null;
					}	
				}
			});
		requestVoteInfoStatus = 1;
		gameObject.StartCoroutine(task);

	}

	/**
	 * @brief 投票情報リクエストレスポンス
	 *
	 */
	public void ReceiveVoteInfo(int result, VoteEvData voteEvData)
	{
		// The delegate is delivered once and cleared, then the status moves to 2 even if the error
		// path already reported.
		if (voteInfoDelegate != null){
			voteInfoDelegate(result, voteEvData);
			voteInfoDelegate = null;
		}
		requestVoteInfoStatus = 2;

	}

}
