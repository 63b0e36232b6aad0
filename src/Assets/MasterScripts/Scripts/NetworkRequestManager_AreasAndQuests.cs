/*
 * Sends the area, stage, quest, deck, facility, growth and image requests of NetworkRequestManager
 * and passes their results back through callbacks. Most request methods move a status field from
 * INIT to ONGOING, store the caller's delegate in a field, build PostData parameters, start the
 * action with request2Server and run its WaitForNetworkConnection as a coroutine Task. If that
 * task ends with an error, the OnComplete handler maps the error through ExceptionHandler and
 * calls the stored delegate with fallback values. Otherwise a matching receive method later calls
 * the delegate with the parsed data and sets RECIEVED. Most delegates are cleared after use, and
 * each request kind has a single field, so a new request replaces the callback of a pending one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;
using UnityEngine;

public partial class NetworkRequestManager
{
	/// <summary>
	/// Sends one quest step request. When retry is true, the earlier timestamp is reused and the
	/// retry counter is incremented, so every attempt of one step shares the same tms value.
	/// </summary>
	public void requestQuestStepData(QuestData questData, int userId, int deckNo, string helperVersion, int helperUserId, string token, QuestStepDataDelegate _questStepDataDelegate,
			bool retry = false, int retryAgain = 0, int retryAgainInfo = 0)
	{
		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_INIT;
		questStepDataDelegate = _questStepDataDelegate;

		if (!retry) {
			// Milliseconds since 1970-01-01 are measured from the local clock. For example, a
			// first call sends rcnt 0, and two later calls with retry=true send the same tms with
			// rcnt 1 and then 2.
			qsdReqTimeStamp = (ulong)(System.DateTime.Now - new System.DateTime (1970, 1, 1)).TotalMilliseconds;
			qsdRetryCount = 0;
		} else {
			qsdRetryCount += 1;
		}

		ArrayList parameterList = new ArrayList ();


		parameterList.Add (new PostData ("QuestStep", 1));
		parameterList.Add (new PostData ("i", userId));

		parameterList.Add (new PostData ("deck", deckNo + 1)); // deckNoは{0,1,2}だがサーバーでは{1,2,3}で扱う

		parameterList.Add (new PostData ("huver", helperVersion));
		parameterList.Add (new PostData ("huid", helperUserId));

		parameterList.Add (new PostData ("tms", qsdReqTimeStamp.ToString ()));

		parameterList.Add (new PostData ("rcnt", qsdRetryCount.ToString ()));

        // グリモン獲得通知
        parameterList.Add(new PostData("notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE()));

        // アクション復活通知
        parameterList.Add(new PostData("notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));

		parameterList.Add (new PostData ("questToken", token));
		parameterList.Add (new PostData ("TreasureBox", 1));


		// The retry fields are only sent when retryAgain is nonzero. For example, retryAgain=0
		// with retryAgainInfo=5 sends neither field.
		if(retryAgain != 0) {
			parameterList.Add(new PostData("again", retryAgain)); //リトライフラグ
			parameterList.Add(new PostData("againfs", retryAgainInfo));
		}


		Task task = null;
		// The step id comes from the quest's id4StepGen, and the server path is chosen from its
		// additionalEventType.
		parameterList.Add (new PostData ("qsi", questData.id4StepGen));

		QuestStepAction questStepAction = new QuestStepAction ();
		questStepAction.preparePostData (parameterList);
		questStepAction.request2Server (questData.additionalEventType);



		task = new Task<WWW>(questStepAction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				// A null Error means the download finished. The result then arrives through
				// recieveQuestStepData, not through this handler.
				if(t.Error != null)
				{
					requestQuestStepDataStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(questStepDataDelegate != null)
					{
						// On failure the callback gets the mapped status and no result data, so it
						// must handle null.
						questStepDataDelegate( requestQuestStepDataStatus, null );
						questStepDataDelegate = null;
					}
				}
			}
		);

		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// This is the success path for requestQuestStepData. The delegate is called once and cleared,
	/// so a later error or a duplicate receive cannot call it again.
	/// </summary>
	public void recieveQuestStepData(int resultu, QuestStepResultData resultData)
	{
		// コールバック用デリゲート呼び出し
		if(questStepDataDelegate != null)
		{
			questStepDataDelegate( resultu, resultData );
			questStepDataDelegate = null;
		}

		requestQuestStepDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	/// <summary>
	/// Fetches the data for one world. Only the user id and world id are posted.
	/// </summary>
	public void requestWorldData(int worldId, int userId, WorldDataDelegate _worldDataDelegate)
	{
		requestWorldDataStatus = NETWORKREQUESTSTATUS_INIT;
		worldDataDelegate = _worldDataDelegate;

		DataRequestAction dataaction = new DataRequestAction ();

		ArrayList parameterList = new ArrayList ();


		parameterList.Add (new PostData ("World", 1));
		parameterList.Add (new PostData ("i", userId));


		parameterList.Add (new PostData ("w", worldId));

		dataaction.preparePostData (parameterList);
		dataaction.request2Server ();

		Task task = null;
		task = new Task<WWW>(dataaction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				if(t.Error != null)
				{
					requestWorldDataStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(worldDataDelegate != null)
					{
						// The callback gets NETWORKREQUESTSTATUS_SYSTEMERROR here, while the
						// status field keeps the value that ExceptionHandler returned.
						worldDataDelegate( NETWORKREQUESTSTATUS_SYSTEMERROR, null );
						worldDataDelegate = null;
					}
				}
			}
		);

		requestWorldDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}

	public void recieveWorldData(int result, ArrayList worldDataList)
	{
		// コールバック用デリゲート呼び出し
		if(worldDataDelegate != null)
		{
			worldDataDelegate( result, worldDataList );
			worldDataDelegate = null;
		}

		requestWorldDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	/// <summary>
	/// Fetches the area list of a world, including event quest areas.
	/// </summary>
	public void requestAreaDataList (int worldId, int userId, AreaDataListDelegate _areaDataListDelegate, bool _isNeedEffectRequest = true)
	{
		requestAreaDataListStatus = NETWORKREQUESTSTATUS_INIT;
		areaDataListDelegate = _areaDataListDelegate;

		DataRequestAction dataaction = new DataRequestAction ();
		ArrayList parameterList = new ArrayList ();

		parameterList.Add (new PostData ("Area", 1));
		parameterList.Add (new PostData ("eventQuestArea", 1));
		parameterList.Add (new PostData ("i", userId));


		parameterList.Add (new PostData ("w", worldId));

		// The ew flag is true only if the caller asks for it and
		// NotificationAreaLinkManager.GetInstance() returns null. For example, passing true while
		// that manager exists sends false.
		bool isNeedEffectRequest = _isNeedEffectRequest && NotificationAreaLinkManager.GetInstance () == null;
		parameterList.Add (new PostData ("ew", isNeedEffectRequest));


		dataaction.preparePostData (parameterList);
		dataaction.request2Server ();


		Task task = null;
		task = new Task<WWW>(dataaction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				if(t.Error != null)
				{
					requestAreaDataListStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(areaDataListDelegate != null)
					{
						// An empty ResponseAreaData is passed instead of null, so callbacks can
						// read it without a null check.
						areaDataListDelegate( requestAreaDataListStatus, new ResponseAreaData() );
						areaDataListDelegate = null;
					}
				}
			}
		);

		requestAreaDataListStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}


	public void recieveAreaDataList(int result, ResponseAreaData responseData)
	{
		// コールバック用デリゲート呼び出し
		if(areaDataListDelegate != null)
		{
			areaDataListDelegate( result, responseData );
			areaDataListDelegate = null;
		}

		requestAreaDataListStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}


	/// <summary>
	/// Fetches the stages of one area. It stores a separate delegate for each event kind, and the
	/// receive methods below call those delegates as their data arrives.
	/// </summary>
	public void requestStageDataList(int worldId, int areaId, int userId, StageDataListDelegate _stageDataListDelegate, CatMessageDataListDelegate _catMessageDataListDelegate,
	                                 DieEventDataDelegate _dieEventDataDelegate, ImageRequestDelegate imageRequestDelegate, 
	                                 KonyEventDataDelegate _konyEventDataDelegate, EVEEventDataDelegate _evaEventDataDelegate,
	                                 SacredWorldEventDataDelegate _sacredWorldEventDataDelegate, UHGEventDataDelegate _uhgEventDataDelegate,
	                                 EsterellaEventDataDelegate _esterellaEventDataDelegate, MarelessRiverieEventDataDelegate _marelessReverieEventDataDelegate) //CatMessage追加
	{
		// The event delegates are assigned before the request starts. Their receive methods check
		// these fields and skip the call when a field is null.
		requestStageDataListStatus = NETWORKREQUESTSTATUS_INIT;
		stageDataListDelegate = _stageDataListDelegate;  
		catMessageDataListDelegate = _catMessageDataListDelegate; //CatMessage追加
		dieEventDataDelegate = _dieEventDataDelegate;
		// Kony Event フィールド流し対応：リクエストの処理にも流すとこ、デリゲートの直接の受け取りがあるため、デリゲートを常時アクセス出来るようにセットする
		konyEventDataDelegate = _konyEventDataDelegate;
		// Eve Event フィールド流し対応
		eveEventDataDelegate = _evaEventDataDelegate;
		// Kong Event  SacredWorld
		sacredWorldEventDataDelegate = _sacredWorldEventDataDelegate;
        uhgEventDataDelegate = _uhgEventDataDelegate;
		esterellaEventDataDelegate = _esterellaEventDataDelegate;
		// Events: Mareless Reverie
		marelessReverieEventDataDelegate = _marelessReverieEventDataDelegate;

		DataRequestAction dataaction = new DataRequestAction ();

		ArrayList parameterList = new ArrayList ();


		parameterList.Add (new PostData ("Stage", 1));
		parameterList.Add (new PostData ("i", userId));


		parameterList.Add (new PostData ("w", worldId));

		parameterList.Add (new PostData ("a", areaId));



		dataaction.preparePostData (parameterList);
		dataaction.request2Server ();


		Task task = null;

		task = new Task<WWW>(dataaction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				if(t.Error != null)
				{
					requestStageDataListStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(stageDataListDelegate != null)
					{
						// CatMessage追加で三つ目はsmAreaCompのため0を送る
						stageDataListDelegate( requestStageDataListStatus, new ArrayList(), 0 , false, 0);
						stageDataListDelegate = null;
					}
					// Image loading is told the same error status, so anything waiting on the area
					// images stops as well.
					imageRequestDelegate( requestStageDataListStatus );

				}
			}
		);

		requestStageDataListStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Passes a null stage list on as an empty ArrayList, so the callback always gets a list.
	/// </summary>
	public void recieveStageDataList(int result, ArrayList stageDataList, int smAreaComp, bool areaClearFlg, int areaClearMode)
	{
		// コールバック用デリゲート呼び出し
		if(stageDataListDelegate != null)
		{
			// CatMessage追加でsmAreaComp追加
			stageDataListDelegate( result, stageDataList != null ? stageDataList : new ArrayList(), smAreaComp, areaClearFlg, areaClearMode );
			stageDataListDelegate = null;
		}

		requestStageDataListStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	//CatMessage追加
	public void recieveCatMessageDataList(ArrayList catMessageDataList)
	{
		// コールバック用デリゲート呼び出し
		if(catMessageDataListDelegate != null)
		{
			// A null message list is also replaced with an empty one.
			catMessageDataListDelegate( catMessageDataList != null ? catMessageDataList : new ArrayList() );
			catMessageDataListDelegate = null;
		}
	}
	
	/// <summary>
	/// The die event callback runs once and is cleared. Data that arrives after that is dropped.
	/// </summary>
	public void receiveDieEventInfoData(DieEventAreaData data)
	{
		if (dieEventDataDelegate != null)
		{
			dieEventDataDelegate (data);
			dieEventDataDelegate = null;
		}
	}

	/// <summary>
	/// The delegate stored by requestStageDataList is used first and then cleared. After that,
	/// updateDelegate gets the data, so later results only refresh what is already shown.
	/// </summary>
	public void recieveKonyEventInfoData(KonyEventAreaData data, KonyEventDataDelegate updateDelegate = null)
	{
		// 未取得のデリゲートを優先する
		if (konyEventDataDelegate != null)
		{
			konyEventDataDelegate (data);
			konyEventDataDelegate = null;
		}
		else if(updateDelegate != null)
		{
			// リクエスト結果を流して、中身の更新のみ
			updateDelegate(data);
		}
	}
	
	public void recieveEVEEventInfoData(EVEEventAreaData data)
	{
		if (eveEventDataDelegate != null)
		{
			eveEventDataDelegate (data);
			eveEventDataDelegate = null;
		}
	}
	// Kong Event Sacred World
	public void recieveSacredWorldEventInfoData(SacredWorldEventAreaData data){
		if( sacredWorldEventDataDelegate != null){
			sacredWorldEventDataDelegate( data );
			sacredWorldEventDataDelegate = null;
		}
	}
    // UltimateHero
    public void recieveUHGEventInfoData(UHGEventAreaData data)
	{
		// Unlike the die, EVE and Sacred World handlers, the UHG, Esterella and Mareless Reverie
		// handlers do not clear their delegate. Each later call reaches the same callback until
		// requestStageDataList stores a new one.
		if( uhgEventDataDelegate != null){
			uhgEventDataDelegate( data );
		}
	}

	public void recieveEsterellaEventInfoData(EsterellaEventAreaData data)
	{
		if (esterellaEventDataDelegate != null)
		{
			esterellaEventDataDelegate(data);
		}
	}

    // Events: Mareless Reverie
	public void recieveMarelessReverieEventInfoData(MarelessReverieEventAreaData data)
	{
		if (marelessReverieEventDataDelegate != null)
		{
			marelessReverieEventDataDelegate(data);
		}
	}


	/// <summary>
	/// Fetches the quests of a stage. The stage id is set on the action and is also the value of
	/// the Stage parameter.
	/// </summary>
	public void requestQuestDataList(int stageId, int userId, QuestDataListDelegate _questDataListDelegate)
	{
		requestQuestDataListStatus = NETWORKREQUESTSTATUS_INIT;
		questDataListDelegate = _questDataListDelegate;

		QuestAction questAction = new QuestAction ();
		questAction.stageId = stageId;

		ArrayList parameterList = new ArrayList ();


		parameterList.Add (new PostData ("Stage", stageId));

		parameterList.Add (new PostData ("i", userId));



		questAction.preparePostData (parameterList);

		questAction.request2Server ();


		Task task = null;
		task = new Task<WWW>(questAction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				if(t.Error != null) // サーバ接続の遮断やタイムアウトの場合はリトライ要求ダイアログ
				{
					requestQuestDataListStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(questDataListDelegate != null)
					{
						// An empty list is passed on failure, so callers can iterate it without a
						// null check.
						questDataListDelegate( requestQuestDataListStatus, new ArrayList() );
						questDataListDelegate = null;
					}
				}
			}
		);

		requestQuestDataListStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}

	/// <summary>
	/// Unlike the other list receivers, this passes questDataList on unchanged, so the callback can
	/// receive null.
	/// </summary>
	public void recieveQuestDataList(int result, ArrayList questDataList)
	{
		// コールバック用デリゲート呼び出し
		if(questDataListDelegate != null)
		{
			questDataListDelegate( result, questDataList );
			questDataListDelegate = null;
		}

		requestQuestDataListStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	/// <summary>
	/// Fetches the awakening facility state of one area, using only areaId as the parameter.
	/// </summary>
	public void requestAreaAwakeFacilityInfo(int areaId, AreaAwakeFacilityDataDelegate _areaAwakeFacilityDataDelegate)
	{
		this.requestAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_INIT;
		this.areaAwakeFacilityDataDelegate = _areaAwakeFacilityDataDelegate;

		AreaAwakeFacilityDataAction action = new AreaAwakeFacilityDataAction();

		ArrayList parameterList = new ArrayList();

		parameterList.Add(new PostData("areaId", areaId));

		action.preparePostData(parameterList);
		action.request2Server();

		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					this.requestAreaAwakeFacilityDataStatus = ExceptionHandler(t.Error);

					if (this.areaAwakeFacilityDataDelegate != null)
					{
						// The callback gets null data on failure.
						this.areaAwakeFacilityDataDelegate(this.requestAreaAwakeFacilityDataStatus, null);
						this.areaAwakeFacilityDataDelegate = null;
					}
				}
			}
		);

		this.requestAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine(task);
	}

	public void retrieveAreaAwakeFacilityData(int result, AreaAwakeFacilityEventData data)
	{
		if (this.areaAwakeFacilityDataDelegate != null)
		{
			this.areaAwakeFacilityDataDelegate(result, data);
			this.areaAwakeFacilityDataDelegate = null;
		}

		this.requestAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}




	/// <summary>
	/// Asks the server to raise one facility to a target level. The current point total is sent
	/// along with it.
	/// </summary>
	public void requestAreaAwakeFacilityImprove(
		int areaId,
		int currentFacilityPoint,
		int targetFacilityId,
		int targetLevel,
		ImproveAreaAwakeFacilityDataDelegate _improveAreaAwakeFacilityDataDelegate)
	{
		this.requestImproveAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_INIT;
		this.improveAreaAwakeFacilityDataDelegate = _improveAreaAwakeFacilityDataDelegate;

		ImproveAreaAwakeFacilityAction action = new ImproveAreaAwakeFacilityAction();

		ArrayList parameterList = new ArrayList();

		parameterList.Add(new PostData("areaId", areaId));
		// The short keys map as follows: a is the facility id, b is the target level and c is the
		// current facility point count.
		parameterList.Add(new PostData("a", targetFacilityId));
		parameterList.Add(new PostData("b", targetLevel));
		parameterList.Add(new PostData("c", currentFacilityPoint));

		action.preparePostData(parameterList);
		action.request2Server();

		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					this.requestImproveAreaAwakeFacilityDataStatus = ExceptionHandler(t.Error);

					if (this.improveAreaAwakeFacilityDataDelegate != null)
					{
						this.improveAreaAwakeFacilityDataDelegate(this.requestImproveAreaAwakeFacilityDataStatus, null);
						this.improveAreaAwakeFacilityDataDelegate = null;
					}
				}
			});

		this.requestImproveAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine(task);
	}


	public void retrieveImproveAreaAwakeFacilityData(int result, ImproveAreaAwakeFacilityResultData resultData)
	{
		if (this.improveAreaAwakeFacilityDataDelegate != null)
		{
			this.improveAreaAwakeFacilityDataDelegate(result, resultData);
			this.improveAreaAwakeFacilityDataDelegate = null;
		}

		this.requestImproveAreaAwakeFacilityDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}




	/// <summary>
	/// Fetches the event expansion scene for an event id.
	/// </summary>
	public void RequestEventExpansionSeceneData(int eventId, EventExpansionSceneDelegate eventExpansionSceneDelegate)
	{
		requestEventExpansionSceneStatus = NETWORKREQUESTSTATUS_INIT;
		m_eventExpansionSceneDelegate = eventExpansionSceneDelegate;

		ArrayList parameterList = new ArrayList();
		parameterList.Add(new PostData("evId", eventId));

		EventDungeonExtensionAction action = new EventDungeonExtensionAction();
		action.extensionType = EventDungeonExtensionAction.ExtensionType.EVENT_EXPANTION_SCENE;
		action.preparePostData(parameterList);
		action.Request2Server();

		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestEventExpansionSceneStatus = ExceptionHandler(t.Error);

					if (m_eventExpansionSceneDelegate != null)
					{
						m_eventExpansionSceneDelegate(requestEventExpansionSceneStatus);
						m_eventExpansionSceneDelegate = null;
					}
				}
			}
		);

		this.requestEventExpansionSceneStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine(task);
	}

	public void ReceiveEventExpansionSceneData(int result, EventExpansionSceneData data)
	{
		// The data is stored in GameManager only when it is present. The callback receives just
		// the result code, so callers read the scene data from GameManager.
		if (data != null)
		{
			GameManager.GetInstance().SetEventExpansionSceneData(data);
		}

		if (m_eventExpansionSceneDelegate != null)
		{
			m_eventExpansionSceneDelegate(result);
			m_eventExpansionSceneDelegate = null;
		}

		requestEventExpansionSceneStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	/// <summary>
	/// Uses the same status field and delegate as RequestEventExpansionSeceneData, so only one of
	/// the two can be pending at a time.
	/// </summary>
	public void RequestEventAreaExpansionSceneData(int areaId, EventExpansionSceneDelegate eventExpansionSceneDelegate)
	{
		requestEventExpansionSceneStatus = NETWORKREQUESTSTATUS_INIT;
		m_eventExpansionSceneDelegate = eventExpansionSceneDelegate;

		ArrayList parameterList = new ArrayList();
		parameterList.Add(new PostData("areaId", areaId));

		EventAreaExtensionAction action = new EventAreaExtensionAction();
		// The area action is given the extension type enum declared on
		// EventDungeonExtensionAction.
		action.extensionType = EventDungeonExtensionAction.ExtensionType.EVENT_EXPANTION_SCENE;
		action.preparePostData(parameterList);
		action.Request2Server();

		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestEventExpansionSceneStatus = ExceptionHandler(t.Error);

					if (m_eventExpansionSceneDelegate != null)
					{
						m_eventExpansionSceneDelegate(requestEventExpansionSceneStatus);
						m_eventExpansionSceneDelegate = null;
					}
				}
			}
		);

		this.requestEventExpansionSceneStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine(task);
	}


	
	/// <summary>
	/// Sends a growth request for an avatar in an event dungeon. The action is built by
	/// MakeGrowUpAvatarAction.
	/// </summary>
	public void requestGrowUpAvatar(int eventId, int avatarId, int growthId, GrowUpAvatarDataDelegate _growUpAvatarDataDelegate)
	{
		requestGrowUpAvatarDataStatus = NETWORKREQUESTSTATUS_INIT;
		growUpAvatarDataDelegate = _growUpAvatarDataDelegate;

		GrowUpAvatarAction action = MakeGrowUpAvatarAction(eventId, avatarId, growthId);
		action.request2Server();

		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestGrowUpAvatarDataStatus = ExceptionHandler(t.Error);
					// The error path goes through the same completion method as success, which
					// calls the delegate with null data and clears it.
					OnCompleteGrowUpAvatar(requestGrowUpAvatarDataStatus, null);
				}
				// The status becomes RECIEVED whenever the download task ends, with or without an
				// error, and this overwrites the value set by ExceptionHandler.
				requestGrowUpAvatarDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
			}
		);

		requestGrowUpAvatarDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine (task);
	}
	
	/// <summary>
	/// Returns an action with its post data already prepared. The caller must still call
	/// request2Server on it.
	/// </summary>
	private static GrowUpAvatarAction MakeGrowUpAvatarAction(int eventId, int avatarId, int growthId)
	{
		GrowUpAvatarAction action = new GrowUpAvatarAction ();
		ArrayList parameterList = new ArrayList ();
		parameterList.Add (new PostData (GrowUpAvatarAction.POST_DATA_EVENT_DUNGEON_ID, eventId));
		parameterList.Add (new PostData (GrowUpAvatarAction.POST_DATA_AVATAR_ID, avatarId));
		parameterList.Add (new PostData (GrowUpAvatarAction.POST_DATA_GROWTH_ID, growthId));
		action.preparePostData (parameterList);
		return action;
	}
	
	/// <summary>
	/// Completion for avatar growth. It is called both from the error handler and on success, and
	/// the null check ensures the delegate runs only once.
	/// </summary>
	public void OnCompleteGrowUpAvatar(int result, GrowUpAvatarResultData resultData)
	{
		if (growUpAvatarDataDelegate != null)
		{
			growUpAvatarDataDelegate (result, resultData);
			growUpAvatarDataDelegate = null;
		}
		
		requestGrowUpAvatarDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}
	
	
	/// <summary>
	/// Same flow as requestGrowUpAvatar, but keyed by area id and with the parameters built inline.
	/// </summary>
	public void requestGrowUpCharacter(int areaId, int avatarId, int growthId, GrowUpCharacterDataDelegate _growUpCharacterDataDelegate)
	{
		requestGrowUpCharacterDataStatus = NETWORKREQUESTSTATUS_INIT;
		growUpCharacterDataDelegate = _growUpCharacterDataDelegate;
		
		ArrayList parameterList = new ArrayList ();
		parameterList.Add (new PostData (GrowUpCharacterAction.POST_DATA_AREA_ID, areaId));
		parameterList.Add (new PostData (GrowUpCharacterAction.POST_DATA_AVATAR_ID, avatarId));
		parameterList.Add (new PostData (GrowUpCharacterAction.POST_DATA_GROWTH_ID, growthId));
		
		GrowUpCharacterAction action = new GrowUpCharacterAction ();
		action.preparePostData (parameterList);
		action.request2Server ();
		
		Task task = null;
		task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(
			(t) =>
			{
				if (t.Error != null)
				{
					requestGrowUpCharacterDataStatus = ExceptionHandler(t.Error);
					OnCompleteGrowUpCharacter(requestGrowUpCharacterDataStatus, null);
				}
				// As in the avatar case, the status ends as RECIEVED once the task finishes.
				requestGrowUpCharacterDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
			}
		);

		requestGrowUpCharacterDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine (task);
	}
	
	
	public void OnCompleteGrowUpCharacter(int result, GrowUpCharacterResultData resultData)
	{
		if (growUpCharacterDataDelegate != null)
		{
			growUpCharacterDataDelegate (result, resultData);
			growUpCharacterDataDelegate = null;
		}
		requestGrowUpCharacterDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}
	


	/// <summary>
	/// The room and enemy ids go straight into request2Server, without a PostData list.
	/// </summary>
	public void RequestDefenderQuestData(long roomID, int enemyID, DefenderQuestDataDelegate defenderQuestDelegate)
	{
		this.requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_INIT;
		this.defenderQuestDataDelegate = defenderQuestDelegate;

		DefenderQuestAction action = new DefenderQuestAction ();
		action.request2Server (roomID, enemyID);

		Task task = null;
		task = new Task<WWW> (action.WaitForNetworkConnection).OnComplete (
			(t) => {
				if (t.Error != null) {
					requestDefenderQuestDataStatus = ExceptionHandler (t.Error);

					// コールバック用デリゲート呼び出し
					if (defenderQuestDataDelegate != null) {
						// On failure the callback gets an empty QuestData and an empty member
						// list, not nulls.
						defenderQuestDataDelegate (requestDefenderQuestDataStatus, new QuestData (), new List<DefenceQuestMemberData> ());
						defenderQuestDataDelegate = null;
					}
				}
			}
		);

		requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine (task);
	}







	public void recieveDefenderQuestData(int result, QuestData defenderQuestData, List<DefenceQuestMemberData> memberData)
	{
		// コールバック用デリゲート呼び出し
		if(defenderQuestDataDelegate != null)
		{
			defenderQuestDataDelegate( result, defenderQuestData, memberData );
			defenderQuestDataDelegate = null;
		}

		requestDefenderQuestDataStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}

	/// <summary>
	/// Loads the background of one area. There is no Task here: requestImageData drives the
	/// download through the given factory and setter delegates.
	/// </summary>
	public void requestAreaTexture(AreaData currentAreaData, ImageRequestDelegate imageRequestDelegate)
	{
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_INIT;

		requestImageData (currentAreaData, new CreateCommonImageRequest (createAreaBgImageRequest), new SetCommonImage (setAreaBgImage), imageRequestDelegate);

		// The status moves to RECIEVED only when setAreaBgImage has assigned the texture.
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_ONGOING;
	}

	public RequestImageAction createAreaBgImageRequest(object imgContainingData)
	{
		RequestImageAction requestImageAction = new RequestImageAction ();
		// imgContainingData must be an AreaData, otherwise the cast throws InvalidCastException.
		requestImageAction.setImagePath (AreaData.BG_AREA_PATH, ((AreaData)imgContainingData).imgName);
		requestImageAction.request2Server ();

		return requestImageAction;
	}

	public void setAreaBgImage(object imgContainingData, Texture2D texture)
	{
		((AreaData)imgContainingData).setTexture (texture);
		requestAreaTextureListStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}


	/*ダンジョンチェッカー専用メソッド　ここから*/
	//画像の処理をまとめて行える
	//setBoardTexture or BoardAnimationTexture の呼び出しはコールバック先でなにか問題ないかを判定させる
	//切断やタイムアウトの判定もない
	public void RequestDungeonTextureList(Texture2D[] texList, string[] texNameList, string dir, Action<int> OnCompleteRequest, int reqRetryCnt = 0)
	{
		// For the dungeon checker. If the helper reports that nothing needs fetching, the status
		// goes straight to RECIEVED and the callback runs before this method returns.
		requestDungeonTextureListForCheckerStatus = NETWORKREQUESTSTATUS_INIT;

		bool hasRequests = RequestDungeonImageData(texList, texNameList, dir, OnCompleteRequest, reqRetryCnt);

		if (hasRequests)
		{
			requestDungeonTextureListForCheckerStatus = NETWORKREQUESTSTATUS_ONGOING;
		}
		else
		{
			requestDungeonTextureListForCheckerStatus = NETWORKREQUESTSTATUS_RECIEVED;
			OnCompleteRequest(requestDungeonTextureListForCheckerStatus);
		}
	}
	/*ダンジョンチェッカー専用メソッド　ここまで*/


	public void requestDungeonTextureList(QuestData currentQuestData, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		// Loads the textures of a quest's dungeon. When no request is needed, imageRequestDelegate
		// is called synchronously with RECIEVED.
		requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_INIT;

		bool hasRequests = requestDungeonImageData(currentQuestData, new CreateDungeonImageRequest(createDungeonImageRequest), imageRequestDelegate, reqRetryCnt);

		if (hasRequests)
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_ONGOING;
		else
		{
			requestDungeonTextureListStatus = NETWORKREQUESTSTATUS_RECIEVED;
			imageRequestDelegate(requestDungeonTextureListStatus);
		}
	}

	/// <summary>
	/// The index must be within imgNameArray, otherwise IndexOutOfRangeException is thrown before
	/// any request is made.
	/// </summary>
	public RequestImageAction createDungeonImageRequest(int index, string path, string[] imgNameArray)
	{
		RequestImageAction requestImageAction = new RequestImageAction ();
		requestImageAction.setImagePath (path, imgNameArray[index]);
		requestImageAction.request2Server ();
		
		return requestImageAction;
	}
	
	/// <summary>
	/// Matches createDungeonImageRequest, except that the path is set through
	/// SetImagePathForEditor.
	/// </summary>
	public RequestImageAction CreateDungeounImageRequestForEditor(int index, string path, string[] imgNameArray)
	{
		RequestImageAction requestImageAction = new RequestImageAction ();
		requestImageAction.SetImagePathForEditor (path, imgNameArray[index]);
		requestImageAction.request2Server ();

		return requestImageAction;
	}



	/// <summary>
	/// Fetches the user's deck list, posting only the user id.
	/// </summary>
	public void requestUserDeckData(int userId, UserDeckDataListDelegate _userDeckDataListDelegate)
	{
		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_INIT;
		userDeckDataListDelegate = _userDeckDataListDelegate;

		DataRequestAction dataaction = new DataRequestAction ();

		ArrayList parameterList = new ArrayList ();


		parameterList.Add (new PostData ("UserDeck", 1));
		parameterList.Add (new PostData ("i", userId));


		dataaction.preparePostData (parameterList);
		dataaction.request2Server ();

		Task task = null;
		task = new Task<WWW>(dataaction.WaitForNetworkConnection).OnComplete(
			delegate(Task<WWW> t)
			{
				if(t.Error != null)
				{
					requestUserDeckDataListStatus = ExceptionHandler(t.Error);

					// コールバック用デリゲート呼び出し
					if(userDeckDataListDelegate != null)
					{
						// An empty list is passed on failure so callers can iterate it safely.
						userDeckDataListDelegate( requestUserDeckDataListStatus, new ArrayList() );
						userDeckDataListDelegate = null;
					}
				}
			}
		);

		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_ONGOING;
		gameObject.StartCoroutine( task );
	}

	public void recieveUserDeckData(int result, ArrayList userDeckDataList)
	{
		// コールバック用デリゲート呼び出し
		if(userDeckDataListDelegate != null)
		{
			// A null deck list is passed on as an empty ArrayList.
			userDeckDataListDelegate( result, userDeckDataList != null ? userDeckDataList : new ArrayList() );
			userDeckDataListDelegate = null;
		}

		requestUserDeckDataListStatus = NETWORKREQUESTSTATUS_RECIEVED;
	}
}
