using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MiniJSON;
using IteratorTasks;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class NetworkRequestManager
{
	//--------------------------------------------------------------
	// メッセージ送信
	//	対象フレンド: friendIdArrayString
	//	送るメッセージ: message
	//	⇒ONSENDMESSAGE
	//--------------------------------------------------------------
	public void requestSendMessage(int[] friendIdArray, string message, SendMessageDelegate _sendMessageDelegate)
	{
		// ステータス初期化
		requestSendMessageStatus = 0;
		// 返り値送信用デリゲートを初期化
		sendMessageDelegate = _sendMessageDelegate;
		// 配列をカンマ区切りの文字列に変更
		string friendIdArrayString = string.Empty;
		foreach (int friendId in friendIdArray)
		{
			friendIdArrayString += friendId + ",";
		}
		friendIdArrayString = friendIdArrayString.Substring(0, friendIdArrayString.Length - 1);
		// プレイヤーのステータス保存
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("friendId", friendIdArrayString));
		arg.Add(new PostData("message", AbstractNetworkAction.urlEncode(message)));
		// 通信アクション準備
		SendMessageAction action = new SendMessageAction();
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestSendMessageStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (sendMessageDelegate != null)
				{
					sendMessageDelegate(requestSendMessageStatus);
					sendMessageDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestSendMessageStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// メッセージ送信
	//--------------------------------------------------------------
	public void recieveSendMessage(int result)
	{
		// 返り値送信
		if (sendMessageDelegate != null)
		{
			sendMessageDelegate(result);
			sendMessageDelegate = null;
		}
		// ステータスを受信後に変更
		requestSendMessageStatus = 2;
	}
	
	//--------------------------------------------------------------
	// メッセージ一覧
	//	対象フレンド: friendId
	//	表示するページ: pageNo
	//	⇒ONLISTMESSAGE
	//--------------------------------------------------------------
	public void requestListMessage(int friendId, int pageNo, ListMessageDelegate _listMessageDelegate)
	{
		// ステータス初期化
		requestListMessageStatus = 0;
		// 返り値送信用デリゲートを初期化
		listMessageDelegate = _listMessageDelegate;
		// プレイヤーのステータス保存
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("pageNo", pageNo));
		arg.Add(new PostData("numPerPage", 10));
		arg.Add(new PostData("friendId", friendId));
		// 通信アクション準備
		ListMessageAction action = new ListMessageAction();
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListMessageStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listMessageDelegate != null)
				{
					listMessageDelegate(requestListMessageStatus, new ArrayList(), 0);
					listMessageDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListMessageStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// メッセージ一覧
	//--------------------------------------------------------------
	public void recieveListMessage(int result, ArrayList friendMessageDataList, int pageMax)
	{
		// 返り値送信
		if (listMessageDelegate != null)
		{
			listMessageDelegate(result, friendMessageDataList, pageMax);
			listMessageDelegate = null;
		}
		// ステータスを受信後に変更
		requestListMessageStatus = 2;
	}
	
	//--------------------------------------------------------------
	// ギルド情報
	//	ギルド情報を要求
	//--------------------------------------------------------------
	public void requestGuildInfo(int areaId, GuildInfoDelegate _guildInfoDelegate)
	{
		// ステータス初期化
		requestGuildInfoStatus = 0;
		// 返り値送信用デリゲートを初期化
		guildInfoDelegate = _guildInfoDelegate;
		// 通信アクション準備
		GuildInfoAction action = new GuildInfoAction();
		action.areaId = areaId;
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestGuildInfoStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (guildInfoDelegate != null)
				{
					guildInfoDelegate(requestGuildInfoStatus, new GuildInfoData());
					guildInfoDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestGuildInfoStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// ギルド情報
	//--------------------------------------------------------------
	public void recieveGuildInfo(int result, GuildInfoData guildInfo)
	{
		// 返り値送信
		if (guildInfoDelegate != null)
		{
			guildInfoDelegate(result, guildInfo);
			guildInfoDelegate = null;
		}
		// ステータスを受信後に変更
		requestGuildInfoStatus = 2;
	}
	
	//--------------------------------------------------------------
	// PvP のクエストデータ取得
	//	現在のランク+1のクエスト取得
	//--------------------------------------------------------------
	public void requestPvnGetQuest(NetworkRequestManager.PvnGetQuestDelegate _delegate, int questGroupId)
	{
		// ステータス初期化
		requestPvnGetQuestStatus = 0;
		// 返り値送信用デリゲートを初期化
		pvnGetQuestDelegate = _delegate;
		// 通信アクション準備
		PvnGetQuestAction action = new PvnGetQuestAction();
		ArrayList arg = new ArrayList();
		if (questGroupId > 0)
		{
			arg.Add(new PostData("questGroupId", questGroupId));
		}
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestPvnGetQuestStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (pvnGetQuestDelegate != null)
				{
					pvnGetQuestDelegate(requestPvnGetQuestStatus, null, string.Empty, string.Empty, string.Empty, string.Empty);
					pvnGetQuestDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestPvnGetQuestStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// PvP のクエストデータ取得
	//--------------------------------------------------------------
	public void recievePvnGetQuest(int resultu, List<QuestDataForPvn> questDataList, string rankupComment, string bannerImg, string bonusTagImg, string ruleText) 
	{
		// 返り値送信
		if (pvnGetQuestDelegate != null)
		{
			pvnGetQuestDelegate(resultu, questDataList, rankupComment, bannerImg, bonusTagImg, ruleText);
			pvnGetQuestDelegate = null;
		}
		// ステータスを受信後に変更
		requestPvnGetQuestStatus = 2;
	}

	//--------------------------------------------------------------
	// 対戦ユーザー取得
	//--------------------------------------------------------------
	public void requestPvnMatchUser(string token, NetworkRequestManager.PvnMatchUserDelegate _pvnMatchUserDelegate, Consts.PVN_EV_RULE rule, int pvnEventQuestId = 0, int pvnRank = 0)
	{
		// ステータス初期化
		requestPvnMatchUserStatus = 0;
		// 返り値送信用デリゲートを初期化
		pvnMatchUserDelegate = _pvnMatchUserDelegate;
		// 通信アクション準備
		PvnMatchingAction action = new PvnMatchingAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("questToken", token));
		if (rule != Consts.PVN_EV_RULE.INVALID)
		{
			arg.Add(new PostData("ruleType", (int)rule));
		}
		if (pvnEventQuestId != 0)
		{
			arg.Add(new PostData("qpei", pvnEventQuestId));
		}
		if (pvnRank != 0)
		{
			arg.Add(new PostData("pvnRank", pvnRank));
		}
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestPvnMatchUserStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (pvnMatchUserDelegate != null)
				{
					pvnMatchUserDelegate(requestPvnMatchUserStatus, null, new ArrayList(), null, null,null);
					pvnMatchUserDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestPvnMatchUserStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// 対戦ユーザー取得
	//--------------------------------------------------------------
	public void recievePvnMatchUser(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData, QuestDataForPvn questData, PvnBestScoreData bestScore) 
	{
		// 返り値送信
		if (pvnMatchUserDelegate != null)
		{
			pvnMatchUserDelegate(result, rankUpComment, matchUserDataList, userStatusData, questData, bestScore);
			pvnMatchUserDelegate = null;
		}
		// ステータスを受信後に変更
		requestPvnMatchUserStatus = 2;
	}

	//--------------------------------------------------------------
	// ステップ
	//--------------------------------------------------------------
	public void requestPvnStep(int deckNo, string token, NetworkRequestManager.PvnStepDelegate _pvnStepDelegate, int pvnEventQuestId, bool retry = false)
	{
		// ステータス初期化
		requestPvnStepStatus = 0;
		// 返り値送信用デリゲートを初期化
		pvnStepDelegate = _pvnStepDelegate;
		
		// リトライでない場合はタイムスタンプのセットなど初期化処理
		if (!retry)
		{
			// リクエスト時刻を記憶
			pvnqReqTimeStamp = (UInt64)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
			// リトライカウントを初期化
			pvnqRetryCount = 0;
		}
		else
		{
			// リトライカウント
			++pvnqRetryCount;
		}
		
		// 通信アクション準備
		PvnStepAction action = new PvnStepAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("tms", pvnqReqTimeStamp.ToString())); // UNIXタイムスタンプ付加
		arg.Add(new PostData("rcnt", pvnqRetryCount.ToString())); // リトライカウント付加
		arg.Add(new PostData("deck", deckNo + 1));
		arg.Add(new PostData("notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		arg.Add(new PostData("notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		arg.Add(new PostData("questToken", token));
		if (pvnEventQuestId != 0)
		{
			arg.Add(new PostData("qpei", pvnEventQuestId));
		}
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server(0);
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestPvnStepStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (pvnStepDelegate != null)
				{
					pvnStepDelegate(requestPvnStepStatus, null);
					pvnStepDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestPvnStepStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// ステップ
	//--------------------------------------------------------------
	public void recievePvnStep(int resultu, QuestStepResultData resultData) 
	{
		// 返り値送信
		if (pvnStepDelegate != null)
		{
			pvnStepDelegate(resultu, resultData);
			pvnStepDelegate = null;
		}
		// ステータスを受信後に変更
		requestPvnStepStatus = 2;
	}

	//--------------------------------------------------------------
	// クエスト終了（報酬本.クイズ結果等）
	//--------------------------------------------------------------
	public void requestPvnLogSendResult(bool questFinished, ArrayList quizLogDataList, 
	                                    string quizResultListStr, string quizTimeListStr, 
	                                    ArrayList treasureResultDataList, 
	                                    NetworkRequestManager.PvnLogSendDelegate _pvnLogSendDelegate,
	                                    MissionStatusResultData missionStatusResultData)
	{
		// ステータス初期化
		requestPvnLogSendStatus = 0;
		// 返り値送信用デリゲートを初期化
		pvnLogSendDelegate = _pvnLogSendDelegate;
		// 通信アクション準備
		PvnLogSendAction action = new PvnLogSendAction();
		action.preparePostData(questFinished, quizLogDataList, 
		                       quizResultListStr, quizTimeListStr,
		                       treasureResultDataList, missionStatusResultData);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestPvnLogSendStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (pvnLogSendDelegate != null)
				{
					pvnLogSendDelegate(requestPvnLogSendStatus, null, null, null, new ArrayList(), new ArrayList(), null);
					pvnLogSendDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestPvnLogSendStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// クエスト終了（報酬本.クイズ結果等）
	//--------------------------------------------------------------
	public void recievePvnLogResult(int result, RewardData questReward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList, PvnEvResultData evResultData) 
	{
		// 返り値送信
		if (pvnLogSendDelegate != null)
		{
			pvnLogSendDelegate(result, questReward, userStatusData, pvnUserResultData, pvnMatchUserResultDataList, levelDataList, evResultData);
			pvnLogSendDelegate = null;
		}
		// ステータスを受信後に変更
		requestPvnLogSendStatus = 2;
	}

	//--------------------------------------------------------------
	// クエスト敗北
	//--------------------------------------------------------------
	public void requestPvnLoseSendResult(bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList, NetworkRequestManager.PvnLoseSendDelegate _pvnLoseSendDelegate)
	{
		// ステータス初期化
		requestPvnLoseSendStatus = 0;
		// 返り値送信用デリゲートを初期化
		pvnLoseSendDelegate = _pvnLoseSendDelegate;
		// 通信アクション準備
		PvnLoseSendAction action = new PvnLoseSendAction();
		action.preparePostData(questFinished, loseType, quizLogDataList);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestPvnLoseSendStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (pvnLoseSendDelegate != null)
				{
					pvnLoseSendDelegate(requestPvnLoseSendStatus, null, null, null, null);
					pvnLoseSendDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestPvnLoseSendStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// クエスト敗北
	//--------------------------------------------------------------
	public void recievePvnLoseResult(int result, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, PvnEvResultData evResultData) 
	{
		// 返り値送信
		if (pvnLoseSendDelegate != null)
		{
			pvnLoseSendDelegate(result, userStatusData, pvnUserResultData, levelDataList, evResultData);
			pvnLoseSendDelegate = null;
		}
		// ステータスを受信後に変更
		requestPvnLoseSendStatus = 2;
	}

	//--------------------------------------------------------------
	// レイド一覧取得/マルチライン2P対戦
	//--------------------------------------------------------------
	public void requestListEventDungeon(int evid, ListEventDungeonDelegate _listEventDungeonDelegate, int coop2pFlag, bool retryFlag = false)
	{
		// ステータス初期化
		requestListEventDungeonStatus = 0;
		// 返り値送信用デリゲートを初期化
		listEventDungeonDelegate = _listEventDungeonDelegate;
		// 通信アクション準備
		ListEventDungeonAction action = new ListEventDungeonAction();
		action.evid = evid;
		ArrayList arg = new ArrayList();
		if (coop2pFlag != 0)
		{
			arg.Add(new PostData("twMnClRq", coop2pFlag));
		}
		if (retryFlag)
		{
			arg.Add (new PostData ("fromRetry", true));
		}
		if (arg.Count > 0) 
		{
			action.preparePostData (arg);
		}
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListEventDungeonStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listEventDungeonDelegate != null)
				{
					listEventDungeonDelegate(requestListEventDungeonStatus, new ArrayList());
					listEventDungeonDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListEventDungeonStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// レイド一覧取得
	//--------------------------------------------------------------
	public void recieveListEventDungeon(int result, ArrayList questDataEventDungeonList)
	{
		// 返り値送信
		if (listEventDungeonDelegate != null)
		{
			listEventDungeonDelegate(result, questDataEventDungeonList);
			listEventDungeonDelegate = null;
		}
		// ステータスを受信後に変更
		requestListEventDungeonStatus = 2;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void requestListEvent(ListEventDelegate _listEventDelegate)
	{
		// ステータス初期化
		requestListEventStatus = 0;
		// 返り値送信用デリゲートを初期化
		listEventDelegate = _listEventDelegate;
		// 通信アクション準備
		ListEventAction action = new ListEventAction();
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListEventStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listEventDelegate != null)
				{
					listEventDelegate(requestListEventStatus, new List<DungeonData>());
					listEventDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListEventStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void recieveListEvent(int result, List<DungeonData> dungeonDataList)
	{
		// 返り値送信
		if (listEventDelegate != null)
		{
			listEventDelegate(result, dungeonDataList);
			listEventDelegate = null;
		}
		// ステータスを受信後に変更
		requestListEventStatus = 2;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void requestListMemoirs(int areaId, ListMemoirsDelegate _listMemoirsDelegate)
	{
		// ステータス初期化
		requestListMemoirsStatus = 0;
		// 返り値送信用デリゲートを初期化
		listMemoirsDelegate = _listMemoirsDelegate;
		// 通信アクション準備
		ListMemoirsAction action = new ListMemoirsAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("i", AbstractNetworkAction.userId));
		arg.Add(new PostData("areaId", areaId));
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListMemoirsStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listMemoirsDelegate != null)
				{
					listMemoirsDelegate(requestListMemoirsStatus, new List<MemoirsData>(), areaId);
					listMemoirsDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListMemoirsStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void recieveListMemoirs(int result, List<MemoirsData> memoirsList, int areaId)
	{
		// 返り値送信
		if (listMemoirsDelegate != null)
		{
			listMemoirsDelegate(result, memoirsList, areaId);
			listMemoirsDelegate = null;
		}
		// ステータスを受信後に変更
		requestListMemoirsStatus = 2;
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void requestListTalkDataMemoirs(MemoirsData memo, ListMemoirsTalkDataDelegate _listMemoirsTalkDataDelegate)
	{
		// ステータス初期化
		requestListMemoirsTalkDataStatus = 0;
		// 返り値送信用デリゲートを初期化
		listMemoirsTalkDataDelegate = _listMemoirsTalkDataDelegate;
		// 通信アクション準備
		ListMemoirsTalkDataAction action = new ListMemoirsTalkDataAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("i", AbstractNetworkAction.userId));
		arg.Add(new PostData("type", memo.talkType));
		arg.Add(new PostData("id", memo.id));
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListMemoirsTalkDataStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listMemoirsTalkDataDelegate != null)
				{
					listMemoirsTalkDataDelegate(requestListMemoirsTalkDataStatus, new ListMemoirsTalkData());
					listMemoirsTalkDataDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListMemoirsTalkDataStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void recieveListMemoirsTalkData(int result, ListMemoirsTalkData memoirsTalkData)
	{
		// 返り値送信
		if (listMemoirsTalkDataDelegate != null)
		{
			listMemoirsTalkDataDelegate(result, memoirsTalkData);
			listMemoirsTalkDataDelegate = null;
		}
		// ステータスを受信後に変更
		requestListMemoirsTalkDataStatus = 2;
	}
	
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void requestListTalkQuestData(QuestData questData, ListTalkQuestDataDelegate _listTalkQuestDataDelegate)
	{
		// ステータス初期化
		requestListTalkQuestDataStatus = 0;
		// 返り値送信用デリゲートを初期化
		listTalkQuestDataDelegate = _listTalkQuestDataDelegate;
		// 通信アクション準備
		ListTalkQuestAction action = new ListTalkQuestAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("i", AbstractNetworkAction.userId));
		arg.Add(new PostData("qsi", questData.id4StepGen));
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestListTalkQuestDataStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (listTalkQuestDataDelegate != null)
				{
					listTalkQuestDataDelegate(requestListTalkQuestDataStatus, new ListTalkQuestData());
					listTalkQuestDataDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestListTalkQuestDataStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void recieveListTalkQuestData(int stageQuestId, ListTalkQuestData talkQuestData)
	{
		// 返り値送信
		if (listTalkQuestDataDelegate != null)
		{
			listTalkQuestDataDelegate(stageQuestId, talkQuestData);
			listTalkQuestDataDelegate = null;
		}
		// ステータスを受信後に変更
		requestListTalkQuestDataStatus = 2;
	}

	//--------------------------------------------------------------
	// ステップ
	//--------------------------------------------------------------
	public void requestEventDungeonStep(QuestDataForEventDungeon questData, int deckNo, string helperVersion, int helperUserId, string token, NetworkRequestManager.EventDungeonStepDelegate _eventDungeonStepDelegate
	                                    , bool retry = false, int retryAgain = 0, int retryAgainInfo = 0, int helperUserNoneFlag = 0, string mrRoomID = "", int conditionFlg = -1)
	{
		// ステータス初期化
		requestEventDungeonStepStatus = 0;
		// 返り値送信用デリゲートを初期化
		eventDungeonStepDelegate = _eventDungeonStepDelegate;

		// リトライでない場合はタイムスタンプのセットなど初期化処理
		if (!retry)
		{
			// リクエスト時刻を記憶
			evdReqTimeStamp = (UInt64)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
			// リトライカウントを初期化
			evdRetryCount = 0;
		}
		else
		{
			// リトライカウント
			++evdRetryCount;
		}
		
		// 通信アクション準備
		EventDungeonStepAction action = new EventDungeonStepAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("qdi", questData.id4StepGen));
		arg.Add(new PostData("tms", evdReqTimeStamp.ToString())); // UNIXタイムスタンプ付加
		arg.Add(new PostData("rcnt", evdRetryCount.ToString())); // リトライカウント付加
		arg.Add(new PostData("deck", deckNo + 1));
		arg.Add(new PostData("huver", helperVersion));
		arg.Add(new PostData("huid", helperUserId));
		arg.Add(new PostData("notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
		arg.Add(new PostData("notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
		arg.Add(new PostData("questToken", token));
		if (retryAgain != 0)
		{
			arg.Add(new PostData("again", retryAgain));
			arg.Add(new PostData("againfs", retryAgainInfo));
		}
		// フレンドがいない状態で送信走ったら
		if( helperUserNoneFlag == 1 )
		{
			arg.Add(new PostData("hunf", 1));
		}

		// ウィンターフェスのコンペイトトークン
		if (!string.IsNullOrEmpty(mrRoomID))
		{
			arg.Add(new PostData("epId", mrRoomID));
		}

		// イベントオーメン
		if (conditionFlg >= 0) {
			arg.Add(new PostData("evcf", conditionFlg));
		}
		
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server(questData.additionalEventType);
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestEventDungeonStepStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (eventDungeonStepDelegate != null)
				{
					eventDungeonStepDelegate(requestEventDungeonStepStatus, new QuestStepResultData());
					eventDungeonStepDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestEventDungeonStepStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	// ステップ
	//--------------------------------------------------------------
	public void recieveEventDungeonStep(int resultu, QuestStepResultData resultData) 
	{
		// 返り値送信
		if (eventDungeonStepDelegate != null)
		{
			eventDungeonStepDelegate(resultu, resultData);
			eventDungeonStepDelegate = null;
		}
		// ステータスを受信後に変更
		requestEventDungeonStepStatus = 2;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void requestEventDungeonPrologTalkScript(int id, int userId, NetworkRequestManager.EventDungeonPrologTalkScriptDelegate _eventDungeonPrologTalkScriptDelegate)
	{
		// ステータス初期化
		requestEventDungeonPrologTalkScriptStatus = 0;
		// 返り値送信用デリゲートを初期化
		eventDungeonPrologTalkScriptDelegate = _eventDungeonPrologTalkScriptDelegate;
		// 通信アクション準備
		EventDungeonPrologTalkScriptAction action = new EventDungeonPrologTalkScriptAction();
		ArrayList arg = new ArrayList();
		arg.Add(new PostData("i", userId));
		arg.Add(new PostData("tallkScriptId", id));
		action.preparePostData(arg);
		// アクション情報送信
		action.request2Server();
		// ネットワークができるまで待ち
		IteratorTasks.Task<WWW> task = new IteratorTasks.Task<WWW>(action.WaitForNetworkConnection);
		IteratorTasks.Task connection = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		                {
			// エラーだった場合
			if (t.Error != null)
			{
				// エラー通知
				requestEventDungeonPrologTalkScriptStatus = ExceptionHandler(t.Error);
				// エラー送信
				if (eventDungeonPrologTalkScriptDelegate != null)
				{
					eventDungeonPrologTalkScriptDelegate(requestEventDungeonPrologTalkScriptStatus, new TalkScriptData());
					eventDungeonPrologTalkScriptDelegate = null;
				}
			}
		});
		// ステータスを送信中に変更
		requestEventDungeonPrologTalkScriptStatus = 1;
		// 通信スタート
		gameObject.StartCoroutine(connection);
	}
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	public void recieveEventDungeonPrologTalkScript(int result, TalkScriptData talkScriptData)
	{
		// 返り値送信
		if (eventDungeonPrologTalkScriptDelegate != null)
		{
			eventDungeonPrologTalkScriptDelegate(result, talkScriptData);
			eventDungeonPrologTalkScriptDelegate = null;
		}
		// ステータスを受信後に変更
		requestEventDungeonPrologTalkScriptStatus = 2;
	}
}
