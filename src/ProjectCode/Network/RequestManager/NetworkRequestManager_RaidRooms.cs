/*
 * Sends raid, raid-room and co-op quest-step requests to the server and routes each outcome back
 * to the caller's callback. Every Request method follows the same sequence. It sets its status
 * field to 0 and stores the callback in a field. It builds an ArrayList of PostData, passes it to
 * a new action object through preparePostData, and calls request2Server. It then wraps the
 * action's WaitForNetworkConnection in an IteratorTasks.Task, sets the status to 1, and starts the
 * task as a coroutine. The task's OnComplete handles only the error path. Results arrive through
 * the matching Receive method, which invokes the stored callback once, clears it and sets the
 * status to 2.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  通信リクエストクラス
/// </summary>
public partial class NetworkRequestManager
{
	

    #region QSD2pCoop　(協力バトルダメージ計算用データ)
    /// <summary>
    /// Sends one step request for an event dungeon quest, including the chosen deck, the helper's
    /// version and user id, and the quest token. When the request fails, the stored delegate
    /// receives the status from ExceptionHandler and an empty QuestStepResultData. The action
    /// object is local, not kept in a field, unlike the raid requests below.
    /// </summary>
    public void requestCoop2PDungeonStep(QuestDataForEventDungeon questData, 
                     int deckNo,
                     string helperVersion,
                     int helperUserId,
                     string token, 
                     EventDungeonStepDelegate _eventDungeonStepDelegate, 
                     bool retry = false, 
                     int retryAgain = 0, 
                     int retryAgainInfo = 0)
    {
        // 処理開始は0
        requestEventDungeonStepStatus = 0;
        // The lambda reads this field when the request finishes rather than capturing it now. If
        // this method is called again before completion, the newer delegate is the one that gets
        // notified.
        eventDungeonStepDelegate = _eventDungeonStepDelegate;
        
        // On a first attempt, the timestamp is the milliseconds from 1970-01-01 to the local
        // DateTime.Now, and the retry counter restarts. On a retry, the earlier timestamp is kept
        // and only the counter grows. For example, a first call and two retries all send the same
        // tms, with rcnt values 0, 1 and 2.
        if(!retry) {
            // タイムスタンプを作成
            evdReqTimeStamp = (ulong)(System.DateTime.Now - new System.DateTime (1970, 1, 1)).TotalMilliseconds;
            evdRetryCount = 0;
        }
        else {
            evdRetryCount++;
        }

        EventDungeonStepAction action = new EventDungeonStepAction();
        
        ArrayList actionData = new ArrayList();
        actionData.Add(new PostData("qdi", questData.id4StepGen));
        actionData.Add(new PostData("tms", evdReqTimeStamp.ToString()));
        actionData.Add(new PostData("rcnt", evdRetryCount.ToString()));
        // The caller's deck number is zero-based, and the server receives it one-based, so deckNo
        // 0 is sent as "1".
        actionData.Add(new PostData("deck", deckNo + 1));
        actionData.Add(new PostData("huver", helperVersion));
        actionData.Add(new PostData("huid", helperUserId));
        
        // プレイヤーの設定情報（ステモリ通知有無・AP通知時間）をPOSTデータに追加
        actionData.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
        actionData.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));

        actionData.Add(new PostData("questToken", token));
        // The again fields are sent only for a nonzero retryAgain. In that case retryAgainInfo
        // goes along with it; otherwise retryAgainInfo is not sent at all.
        if(retryAgain != 0) {
            actionData.Add(new PostData("again", retryAgain));
            actionData.Add(new PostData("againfs", retryAgainInfo));
        }
        actionData.Add(new PostData("twMnClRq", 1));

        action.preparePostData(actionData, null);
        // The quest's additionalEventType is passed through to request2Server, whereas the raid
        // step request below passes a fixed 0.
        action.request2Server(questData.additionalEventType);
        
        // 送受信完了を待ち受ける
        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection)
        .OnComplete(t => {
            // Only the failure case is handled here, so when there is no error this completion
            // handler does nothing with the response.
            if(t.Error != null) {
                // 通信失敗：エラー発生。
                requestEventDungeonStepStatus = ExceptionHandler(t.Error);
                
                // エラーを通知する
                if(eventDungeonStepDelegate != null) {
                    // The delegate gets a new empty result object rather than null on failure. It
                    // is then cleared so the same delegate is not invoked twice.
                    eventDungeonStepDelegate(requestEventDungeonStepStatus, new QuestStepResultData());
                    eventDungeonStepDelegate = null;
                }
            }
        });
        
        // 受信処理中は1
        requestEventDungeonStepStatus = 1;
        
        // 通信ぐるぐるUI　最後に表示
        gameObject.StartCoroutine((IEnumerator)task);
    }
    #endregion

	#region グランドバトルエリアデータの要求
	/// <summary>
	/// grバトルエリアに必要なデータのリクエスト
	/// </summary>
	public void RequestRaidAreaData(System.Action<int, UserStatusData, RaidAreaData> onCompleted, bool isAgain, bool isDeckJump){
		
		// Status protocol shared by every request in this file: 0 while the request is being
		// built, 1 once the task is ready, 2 after the Receive method has run, or the
		// ExceptionHandler code after a failed transfer.
		requestRaidAreaDataStatus = 0;	
		m_OnCompleteRaidAreaData = onCompleted;
		
		// The action is kept in a field and replaced on every call, so only the most recent
		// raid-area request is referenced.
		m_RaidAreaDataAction = new RaidAreaDataAction();
		
		ArrayList actionData = new ArrayList();
		
		// Booleans are sent as integers, so true becomes 1 and false becomes 0, the same
		// convention used for every flag below.
		actionData.Add(new PostData("isAgain", isAgain == false ? 0 : 1));
		actionData.Add(new PostData("isDeckJump", isDeckJump == false ? 0 : 1));
		
		m_RaidAreaDataAction.preparePostData(actionData, null);
		m_RaidAreaDataAction.request2Server();
		
		// 通信成功・失敗を待ち受ける
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_RaidAreaDataAction.WaitForNetworkConnection)
		.OnComplete(t => {
			if (t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidAreaDataStatus = ExceptionHandler(t.Error);
				
				// エラーを通知する
				if (m_OnCompleteRaidAreaData != null) {
					// On failure the callback still receives both data arguments, as null, so
					// callers must check the result code before touching them.
					m_OnCompleteRaidAreaData(requestRaidAreaDataStatus, null, null);
					m_OnCompleteRaidAreaData = null;
				}
			}
		});
		
		// 受信処理中は1
		requestRaidAreaDataStatus = 1;

		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// 通信で受け取った値を、リクエストしたクラスへ渡す.
	/// </summary>
	public void ReceiveRaidAreaData(int result, UserStatusData userData = null, RaidAreaData data = null) {
		// The success counterpart of the error path. The callback runs before the status becomes
		// 2, so code inside it still reads the in-progress value 1.
		if (m_OnCompleteRaidAreaData != null) {
			m_OnCompleteRaidAreaData(result, userData, data);
			m_OnCompleteRaidAreaData = null;
		}
		requestRaidAreaDataStatus = 2;
	}
	#endregion

	#region grバトルボスデータ要求
	/// <summary>
	/// grバトルボスに必要なデータをリクエストする
	/// </summary>
	/// <param name="bossId">Boss identifier.</param>
	/// <param name="enemyId">Enemy identifier.</param>
	/// <param name="isAgain">If set to <c>true</c> is again.</param>
	/// <param name="onCompleted">On completed.</param>
	public void RequestRaidBossInfo(int bossId, int enemyId, bool isAgain, System.Action<int, RaidBossInfo> onCompleted){
		// Requests data for one boss. On failure, the callback receives the ExceptionHandler
		// status and a null RaidBossInfo.
		requestRaidBossInfoStatus = 0;
		m_OnCompleteRaidBossInfo = onCompleted;

		m_RaidAreaBossInfoAction = new RaidAreaBossInfoAction();

		ArrayList actionData = new ArrayList();
		// The boss id is posted under the key "grId".
		actionData.Add(new PostData("grId", bossId));
		actionData.Add(new PostData("enemyId", enemyId));
		actionData.Add(new PostData("isAgain", isAgain == false ? 0 : 1));

		m_RaidAreaBossInfoAction.preparePostData(actionData, null);
		m_RaidAreaBossInfoAction.request2Server();

		// 通信成功・失敗を待ち受ける
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_RaidAreaBossInfoAction.WaitForNetworkConnection)
				.OnComplete(t => {
			if (t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidBossInfoStatus = ExceptionHandler(t.Error);

				// エラーを通知する
				if (m_OnCompleteRaidBossInfo != null) {
					m_OnCompleteRaidBossInfo(requestRaidBossInfoStatus, null);
					m_OnCompleteRaidBossInfo = null;
				}
			}
		});

		// 受信処理中は1
		requestRaidBossInfoStatus = 1;

		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}

	/// <summary>
	/// 通信で受け取った値を、リクエストしたクラスへ渡す.
	/// </summary>
	public void ReceiveRaidBossInfoData(int result, RaidBossInfo data = null) {
		// The stored boss-info callback is invoked at most once here, because it is cleared
		// immediately after the call.
		if (m_OnCompleteRaidBossInfo != null) {
			m_OnCompleteRaidBossInfo(result, data);
			m_OnCompleteRaidBossInfo = null;
		}
		requestRaidBossInfoStatus = 2;
	}
	#endregion
	
	/// <summary>
	/// Requests the special event button information. No post data is prepared for this request,
	/// and the callback receives only an int result.
	/// </summary>
	public void RequestRaidSpEventButtonInfo(System.Action<int> onCompleted)
	{
		requestRaidSpEventButtonInfoStatus = 0;
		m_OnCompleteSpEventButtonInfo = onCompleted;
		
		m_raidAreaLZEventButtonInfoAction = new RaidAreaLZEventButtonInfoAction();
		
		// request2Server is called without a preparePostData step, unlike the other requests in
		// this file.
		m_raidAreaLZEventButtonInfoAction.request2Server();
		
		// 通信成功・失敗を待ち受ける
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidAreaLZEventButtonInfoAction.WaitForNetworkConnection)
		.OnComplete(t => {
			if (t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidSpEventButtonInfoStatus = ExceptionHandler(t.Error);
				
				// エラーを通知する
				if (m_OnCompleteSpEventButtonInfo != null) {
					m_OnCompleteSpEventButtonInfo(requestRaidSpEventButtonInfoStatus);
					m_OnCompleteSpEventButtonInfo = null;
				}
			}
		});
		
		// 受信処理中は1
		requestRaidSpEventButtonInfoStatus = 1;
		
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	/// <summary>
	/// Passes the result code to the button-info callback, clears it, and marks the request
	/// finished with status 2.
	/// </summary>
	public void ReceiveSpEventButtonInfo(int result)
	{
		if (m_OnCompleteSpEventButtonInfo != null) {
			m_OnCompleteSpEventButtonInfo(result);
			m_OnCompleteSpEventButtonInfo = null;
		}
		requestRaidSpEventButtonInfoStatus = 2;
	}
	
	#region レイドチェッカー

	/// <summary>
	/// レイドチェッカーリクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	/// <param name="_difficulty">難易度</param>
	/// <param name="_deckNo">選択したデッキ番号</param>
	public void RequestRaidChecker(System.Action<int, UserStatusData> _act, int _questID,int _difficulty, int _deckNo, bool _isChangeDeck)
	{
		// Sends the selected quest, difficulty and deck, together with whether the deck was
		// changed, so the server can check entry before a raid starts.
		requestRaidCheckerStatus = 0;
		
		OnRaidChecker = _act;
		
		// リクエヌトマネージャの生成
		m_raidCheckerAction = new RaidCheckerAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();

		// The difficulty key comes from the action object's own constant. The quest-id key is the
		// shared RAID_QUEST_ID, which is also used by the create, join, state-update and lock
		// requests.
		actionData.Add(new PostData(m_raidCheckerAction.POST_DATA_DIFFICULTY, _difficulty));
		// The zero-based deck index is shifted to one-based, so _deckNo 2 is sent as 3.
		actionData.Add(new PostData("deck", _deckNo + 1));		
		actionData.Add(new PostData(RAID_QUEST_ID, _questID));
		actionData.Add(new PostData(RAID_CHANGE_DECK, _isChangeDeck == false ? 0 : 1));

		m_raidCheckerAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidCheckerAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidCheckerAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidCheckerStatus = ExceptionHandler(t.Error);
			
				if(OnRaidChecker != null) {
					// 通信失敗のコールバック
					OnRaidChecker(requestRaidCheckerStatus, null);
					OnRaidChecker = null;
				}
			}
		});
		
		requestRaidCheckerStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドチェッカーレスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidChecker(int result, UserStatusData data = null)
	{
		// The player status is updated with the received data before the callback runs, even when
		// data is left at its null default. The callback therefore observes the already-updated
		// PlayersStatus.
		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(data, true);
		
		if(OnRaidChecker != null) {
			OnRaidChecker(result, data);
			OnRaidChecker = null;
		}
		
		// Marked complete only after both the status update and the callback have run.
		requestRaidCheckerStatus = 2;
	}
	#endregion

	
	#region レイドイベント
	/// <summary>
	/// エリアボス登場アニメ リクエスト
	/// </summary>
	/// <param name="id">レイドエリアID</param>
	/// <param name="_act">取得データ</param>
	public void RequestRaidEnemyEventData(int id, System.Action<int, RaidAnimEventData> _act)
	{
		// 実行中です
		requestRaidAnimEventStatus = 0;
		
		// 通信終わった時に呼ばれるハンドラを指定
		OnRaidAnimEvent = _act;


		// リクエストマネージャの生成
		m_raidAnimEventAction = new RaidAnimEventAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();
		// POSTデータにエリアIDをセット
		actionData.Add(new PostData(m_raidAnimEventAction.SEND_ID, id));
		
		// Only the raid area id is posted, under the action's SEND_ID key.
		m_raidAnimEventAction.preparePostData(actionData, null);
		
		// 送信
		m_raidAnimEventAction.request2Server();
		
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidAnimEventAction.WaitForNetworkConnection)
			.OnComplete(t => {
				if (t.Error != null) {
					// 通信失敗：エラー発生。
					requestRaidAnimEventStatus = ExceptionHandler(t.Error);
					
					// エラーの通知
					if (OnRaidAnimEvent != null) {
						// On failure, the animation callback is given the error status and a null
						// RaidAnimEventData.
						OnRaidAnimEvent(requestRaidAnimEventStatus, null);
						OnRaidAnimEvent = null;
					}
				}
			});
			
		// 通信終了待ち
		requestRaidAnimEventStatus = 1;
		
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// ボスイベントレスポンスデータ
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidEnemyEventData(int _result, RaidAnimEventData _evData = null)
	{
		// The boss-animation callback is cleared after use, so a later Receive call without a new
		// request notifies no one but still sets the status to 2.
		if (OnRaidAnimEvent != null) {
			// リクエストをしたクラスへ通知
			OnRaidAnimEvent(_result, _evData);
			OnRaidAnimEvent = null;
		}
		// 通信処理完了
		requestRaidAnimEventStatus = 2;
	}
	#endregion
	
	#region レイドルーム作成
	/// <summary>
	/// レイドルーム作成リクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	/// <param name="_deckNo">選択したデッキ番号</param>
	public void RequestRaidCreateRoom(System.Action<int, int, RaidRoomData> _act, int _questID ,int _difficulty, int _searchingType, int _deckNo, bool isContinue = false)
	{
		// Creates a raid room for the given quest and difficulty using the selected deck. The
		// isContinue flag is forwarded as 0 or 1.
		requestRaidCreateRoomStatus = 0;
		
		OnRaidCreateRoom = _act;
		
		// リクエヌトマネージャの生成
		m_raidCreateRoomAction = new RaidCreateRoomAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();
	

		actionData.Add(new PostData(RAID_QUEST_ID, _questID));
		
		// Difficulty is posted under the literal key "dif", not through an action constant.
		actionData.Add(new PostData("dif",_difficulty));

		// The isPass field is added, as the string "1", only for the NEARING searching type. For
		// any other type the key is omitted entirely rather than sent as 0.
		if(_searchingType == (int)RaidAreaRoomList.SEARCHING_TYPE.NEARING) {
			actionData.Add(new PostData("isPass", "1"));
		}
		
		actionData.Add(new PostData("deck", _deckNo + 1));

		actionData.Add(new PostData("isContinue", isContinue == false ? 0 : 1));
		
		m_raidCreateRoomAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidCreateRoomAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidCreateRoomAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidCreateRoomStatus = ExceptionHandler(t.Error);
			
				if(OnRaidCreateRoom != null) {
					// 通信失敗のコールバック
					OnRaidCreateRoom(requestRaidCreateRoomStatus, 0, null);
					OnRaidCreateRoom = null;
				}
			}
		});
		
		requestRaidCreateRoomStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルーム作成レスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidCreateRoom(int result, int secondaryResult, RaidRoomData data = null)
	{
		// Both result codes and the room data from the response are forwarded unchanged to the
		// room-creation callback.
		if(OnRaidCreateRoom != null) {
			OnRaidCreateRoom(result, secondaryResult, data);
			OnRaidCreateRoom = null;
		}
		
		requestRaidCreateRoomStatus = 2;
	}
	#endregion
	
	#region レイドルーム参戦
	/// <summary>
	/// レイドルーム参戦リクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	/// <param name="_roomID">ルームID</param>
	/// <param name="_dbID">DBID(ルーム作成者のユーザーID)</param>
	public void RequestRaidJoinRoom(System.Action<int, RaidRoomData> _act, int _questID,int _roomID, int _dbID, bool isPass = false)
	{
		// Joins an existing room identified by the room id and the creator's user id, within the
		// given quest.
		requestRaidJoinRoomStatus = 0;
		
		OnRaidJoinRoom = _act;
		
		// リクエヌトマネージャの生成
		m_raidJoinRoomAction = new RaidJoinRoomAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();

		actionData.Add(new PostData(RAID_QUEST_ID, _questID));

		// The room-id, db-id and pass keys are constants of the join action. The state-update and
		// room-info requests use the same pattern with their own action classes.
		actionData.Add(new PostData(m_raidJoinRoomAction.POST_DATA_ROOM_ID, _roomID));

		actionData.Add(new PostData(m_raidJoinRoomAction.POST_DATA_DB_ID, _dbID));
		
		// Unlike room creation, this request always posts the pass flag, as 1 or 0.
		actionData.Add(new PostData(m_raidJoinRoomAction.POST_DATA_IS_PASS, isPass == false ? 0 : 1));
		
		m_raidJoinRoomAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidJoinRoomAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidJoinRoomAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidJoinRoomStatus = ExceptionHandler(t.Error);
			
				if(OnRaidJoinRoom != null) {
					// 通信失敗のコールバック
					OnRaidJoinRoom(requestRaidJoinRoomStatus, null);
					OnRaidJoinRoom = null;
				}
			}
		});
		
		requestRaidJoinRoomStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルーム参戦レスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_roomData">取得データ</param>
	public void ReceiveRaidJoinRoom(int result, RaidRoomData data = null)
	{
		// Delivers the joined room's data to the waiting caller, then clears the callback so it
		// fires only once.
		if(OnRaidJoinRoom != null) {
			OnRaidJoinRoom(result, data);
			OnRaidJoinRoom = null;
		}
		
		requestRaidJoinRoomStatus = 2;
	}
	#endregion

	#region レイドルームステータス更新
	/// <summary>
	/// レイドルームステータス更新リクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	/// <param name="_roomID">ルームID</param>
	/// <param name="_dbID">DBID(ルーム作成者のユーザーID)</param>
	public void RequestRaidUpdateJoinRoomState(System.Action<int> _act, int _questID, int _roomID, int _dbID)
	{
		// Sends the quest id, room id and creator id so the server can update the join state of
		// that room. The callback receives only an int result.
		requestUpdateJoinRoomStatus = 0;
		
		OnRaidUpdateJoinRoomState = _act;
		
		// リクエヌトマネージャの生成
		m_raidUpadteJoinRoomStateAction = new RaidUpdateJoinRoomStateAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();
		
		actionData.Add(new PostData(RAID_QUEST_ID, _questID));
		
		// The same room id and creator id pair identifies the room here as in the join request.
		actionData.Add(new PostData(m_raidUpadteJoinRoomStateAction.POST_DATA_ROOM_ID, _roomID));

		actionData.Add(new PostData(m_raidUpadteJoinRoomStateAction.POST_DATA_DB_ID, _dbID));
		
		m_raidUpadteJoinRoomStateAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidUpadteJoinRoomStateAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidUpadteJoinRoomStateAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestUpdateJoinRoomStatus = ExceptionHandler(t.Error);
			
				if(OnRaidUpdateJoinRoomState != null) {
					// 通信失敗のコールバック
					OnRaidUpdateJoinRoomState(requestUpdateJoinRoomStatus);
					OnRaidUpdateJoinRoomState = null;
				}
			}
		});
		
		requestUpdateJoinRoomStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルーム更新レスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	public void ReceiveRaidUpdateJoinRoomState(int result)
	{
		if(OnRaidUpdateJoinRoomState != null) {
			OnRaidUpdateJoinRoomState(result);
			OnRaidUpdateJoinRoomState = null;
		}
		
		requestUpdateJoinRoomStatus = 2;
	}
	#endregion
	
	#region レイドルームリスト取得
	/// <summary>
	/// レイドルームリスト取得リクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	public void RequestRaidGetRoomList(System.Action<int, RaidRoomListData> _act, int _filterReqLevel, int _filterTags, int _filterGrId, int _filterDiff, int _isAndSearch, int _searchingType = 0, string pass = "")
	{
		// Fetches a filtered list of rooms. The level, tag, boss, difficulty and AND-search
		// filters are posted on every call as the given ints.
		requestRaidRoomListStatus = 0;
		
		OnRaidRoomList = _act;
		
		// リクエヌトマネージャの生成
		m_raidRoomListAction = new RaidRoomListAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();

		// For the NEARING searching type, the pass flag and the pass code are added. For other
		// types the pass argument is ignored and neither key is sent.
		if(_searchingType == (int)RaidAreaRoomList.SEARCHING_TYPE.NEARING) {
			actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_IS_PASS, "1"));
			actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_PASS_CODE, pass));
		}

		actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_REQ_LEVEL, _filterReqLevel));
		actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_TAGS, _filterTags));
		actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_BOSSID, _filterGrId));
		
		actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_DIFFICULTY, _filterDiff));
		// _isAndSearch is forwarded as an int exactly as the caller supplied it, with no boolean
		// conversion.
		actionData.Add(new PostData(m_raidRoomListAction.POST_DATA_IS_AND_SERACH, _isAndSearch));



		m_raidRoomListAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidRoomListAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidRoomListAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidRoomListStatus = ExceptionHandler(t.Error);
			
				if(OnRaidRoomList != null) {
					// 通信失敗のコールバック
					OnRaidRoomList(requestRaidRoomListStatus, null);
					OnRaidRoomList = null;
				}
			}
		});
		
		requestRaidRoomListStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルームリスト取得 レスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidGetRoomList(int result, RaidRoomListData data = null)
	{
		if(OnRaidRoomList != null) {
			OnRaidRoomList(result, data);
			OnRaidRoomList = null;
		}
		
		requestRaidRoomListStatus = 2;
	}
	#endregion
	
	#region レイドルーム情報取得
	/// <summary>
	/// レイドルーム情報取得リクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	public void RequestRaidGetRoomInfo(System.Action<int, RaidRoomInfoData> _act, int _roomID, int _dbID)
	{
		// Requests details of a single room by room id and creator id. Unlike the join and
		// state-update requests, this one posts no quest id.
		requestRaidRoomInfoStatus = 0;
		
		OnRaidRoomInfo = _act;
		
		// リクエヌトマネージャの生成
		m_raidRoomInfoAction = new RaidRoomInfoAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();
		
		actionData.Add(new PostData(m_raidRoomInfoAction.POST_DATA_ROOM_ID, _roomID));
		actionData.Add(new PostData(m_raidRoomInfoAction.POST_DATA_DB_ID, _dbID));
		

		m_raidRoomInfoAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidRoomInfoAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidRoomInfoAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidRoomInfoStatus = ExceptionHandler(t.Error);
			
				if(OnRaidRoomInfo != null) {
					// 通信失敗のコールバック
					OnRaidRoomInfo(requestRaidRoomInfoStatus, null);
					OnRaidRoomInfo = null;
				}
			}
		});
		
		requestRaidRoomInfoStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルーム情報取得 レスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidGetRoomInfo(int result, RaidRoomInfoData data = null)
	{
		// Passes the room details to the caller once, then clears the stored callback.
		if(OnRaidRoomInfo != null) {
			OnRaidRoomInfo(result, data);
			OnRaidRoomInfo = null;
		}
		
		requestRaidRoomInfoStatus = 2;
	}
	#endregion

	#region レイドルームロック
	/// <summary>
	/// レイドルームロックリクエスト
	/// </summary>
	/// <param name="_act">コールバック</param>
	public void RequestRaidLockRoom(int _questID, System.Action<int, RaidLockRoomData> _act)
	{
		// Sends only the quest id to request a room lock. Note that the callback is the second
		// parameter here, unlike the other requests, which take it first.
		requestRaidLockRoomStatus = 0;
		
		OnRaidLockRoom = _act;
		
		// リクエヌトマネージャの生成
		m_raidLockRoomAction = new RaidLockRoomAction();
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();

		actionData.Add(new PostData(RAID_QUEST_ID, _questID));
		
		m_raidLockRoomAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidLockRoomAction.request2Server();
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidLockRoomAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidLockRoomStatus = ExceptionHandler(t.Error);
			
				if(OnRaidLockRoom != null) {
					// 通信失敗のコールバック
					OnRaidLockRoom(requestRaidLockRoomStatus, null);
					OnRaidLockRoom = null;
				}
			}
		});
		
		requestRaidLockRoomStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// レイドルームロックレスポンス
	/// </summary>
	/// <param name="_result">レスポンス結果</param>
	/// <param name="_evData">取得データ</param>
	public void ReceiveRaidLockRoom(int result, RaidLockRoomData data = null)
	{
		// Forwards the lock result and its data to the stored callback, clears it, and sets the
		// status to 2.
		if(OnRaidLockRoom != null) {
			OnRaidLockRoom(result, data);
			OnRaidLockRoom = null;
		}
		
		requestRaidLockRoomStatus = 2;
	}
	#endregion
	
	#region レイドルーム レイドステップ

	/// <summary>
	/// Sends a raid step request with the selected deck and the player's notification settings. It
	/// keeps a separate timestamp and retry pair from the event-dungeon step, so retries of one
	/// step request never change the tms or rcnt of the other.
	/// </summary>
	public void RequestRaidStepData(int userId, int deckNo, DelegateRaidStep _delegate, bool retry = false)
	{
		requestRaidStepStatus = 0;
		
		OnRaidStep = _delegate;
		
		// Same retry rule as the co-op step. A fresh call stamps the current local time in
		// milliseconds since 1970 and resets the counter to 0, while a retry keeps that stamp and
		// adds one to the counter.
		if(!retry) {
			// タイムスタンプを作成
			qsdReqTimeStamp = (ulong)(System.DateTime.Now - new System.DateTime (1970, 1, 1)).TotalMilliseconds;
			qsdRetryCount = 0;
		}
		else {
			qsdRetryCount++;
		}
		
		// 送信する情報を生成
		ArrayList		actionData = new ArrayList();

		actionData.Add(new PostData("deck", deckNo + 1));
		actionData.Add(new PostData("tms", qsdReqTimeStamp.ToString()));
		actionData.Add(new PostData("rcnt", qsdRetryCount.ToString()));
		
		// プレイヤーの設定情報（ステモリ通知有無・AP通知時間）をPOSTデータに追加
		actionData.Add(new PostData("notifGrimore", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		actionData.Add(new PostData("notifRecover", EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));

		// The action object is created only after the post data has been assembled. It is stored
		// in a field that is replaced on each call.
		m_raidStepAction = new RaidStepAction();
		
		m_raidStepAction.preparePostData(actionData, null);
		
		// 送信リクエスト
		m_raidStepAction.request2Server(0);
		
		// レスポンスを待つ
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(m_raidStepAction.WaitForNetworkConnection)
			.OnComplete(t => {
			if(t.Error != null) {
				// 通信失敗：エラー発生。
				requestRaidStepStatus = ExceptionHandler(t.Error);
			
				if(OnRaidStep != null) {
					// 通信失敗のコールバック
					OnRaidStep(requestRaidStepStatus, new QuestStepResultData());
					OnRaidStep = null;
				}
			}
		});
		
		requestRaidStepStatus = 1;
		// 通信中UIを表示する
		gameObject.StartCoroutine((IEnumerator)task);
	}
	
	/// <summary>
	/// Passes the step result to the stored delegate and clears it. Because the status becomes 2
	/// only after the delegate returns, code running inside the delegate still sees 1.
	/// </summary>
	public void receiveRaidStepData(int resultu, QuestStepResultData resultData)
	{
		// リクエストをしたクラスへ通知
		if (OnRaidStep != null) {
			OnRaidStep(resultu, resultData);
			OnRaidStep = null;
		}
		
		// 通信処理完了
		requestRaidStepStatus = 2;
	}
	#endregion
}
