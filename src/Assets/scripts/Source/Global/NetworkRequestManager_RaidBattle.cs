/*
 * Raid-battle server requests, plus the plain data holders and download-state classes that go with
 * them. Every Request method follows one sequence: reset its status field to 0, store the caller's
 * callback, build a fresh action object, optionally prepare form or JSON post data, send, then
 * wrap WaitForNetworkConnection in an IteratorTasks Task whose OnComplete handles only errors, set
 * the status to 1 and start the coroutine. On failure the status takes ExceptionHandler's value
 * and the callback fires with empty data. Otherwise the matching Receive method invokes the stored
 * callback once, clears it and sets the status to 2. The nested state classes hold per-request
 * context for image and tips downloads and report through static status fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;

public partial class NetworkRequestManager
{

	/// <summary>
	/// Each of these callbacks takes an int result code as its first argument, followed by the
	/// parsed response payload, if any.
	/// </summary>
	public delegate void AreaAwakeFacilityDataDelegate (int result, AreaAwakeFacilityEventData data);
	public delegate void AreaDataListDelegate (int result, ResponseAreaData data);
	public delegate void AtlasVersionDataDelegate (int result, List<AtlasVersionData> atlasVersionDataList);

	// add follow user
	public delegate void AddFollowUserDelegate(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, System.Collections.ArrayList friendFollowStatusDataList);
	/// <summary>
	/// Error-only variant of the follow callback: it carries just the status code and no payload.
	/// </summary>
	public delegate void AddFollowUserErrorDelegate(int status);
	
	// add the warehouse expand
	public delegate void AddWarehouseDelegate(int result);
	public delegate void AdditionalQuizDelegate(int result, System.Collections.ArrayList quizDataList);
	
	#region area data
	/// <summary>
	/// Holder for the area-list response. Two lists and the effect queue start empty instead of
	/// null, string fields start as string.Empty, and the two version ints start at 1. Every other
	/// reference field stays null until filled.
	/// </summary>
	public class ResponseAreaData
	{
		public System.Collections.ArrayList areaDataList;
		public System.Collections.ArrayList eventQuestAreaList;
		public System.Collections.ArrayList dungeonDataList;
		public List<BannerData> bannerDataList;
		public List<WorldObjectBannerData> worldObjectBannerDataList;
		public List<WorldWebViewIconData> worldWebViewIconDataList;
		//個別にプレゼントが切られたとき
		public List<PvnEventPresentPersonalData> personalPresent = new List<PvnEventPresentPersonalData>();
		//全体にプレゼントが切られたとき
		public PvnEventPresentTotalData totalPresent;

		/// <summary>
		/// Raid reward totals; stays null unless assigned.
		/// </summary>
		public RaidPresentTotalData raidReward;

		//ドロップアイテム用
		public PvnEventPresent pvnEventPresent;

		public EventDungeonOpenData eventDungeonOpenData;

		//地域コロシアム用追加
		public DataRequestAction.RaidAreaData raidAreaData;

		public PvnEventEndingTalk pvnEventEndingTalk;
		public PvnEventPresentTotalData pvnEvTeamPresent;

		public DataRequestAction.GoldDungeonAreaData goldDungeonAreaData;
		public DataRequestAction.EventPortalAreaData eventPortalAreaData;
		public List<WorldItemShopData> worldItemShopDataList;

		/// <summary>
		/// Image name fields default to string.Empty, so string.IsNullOrEmpty checks treat unset
		/// and blank the same way.
		/// </summary>
		public string worldImage = string.Empty;
		public string nextStoryImage = string.Empty;

		public string worldAssetName = string.Empty;
		/// <summary>
		/// Starts at 1 rather than the C# default of 0.
		/// </summary>
		public int worldAssetVersion = 1;
	
		//ワールドマップ開幕演出
		public string firstWorldOpenEffect = string.Empty;
		public int firstWorldOpenEffectVersion = 1;

		/// <summary>
		/// Created empty rather than left null, so items can be enqueued and counted without a null
		/// check.
		/// </summary>
		public Queue<WorldEffectData> worldEffectDataQueue = new Queue<WorldEffectData>();

		public string worldContestButtonIconName = string.Empty;

		public SoundManager.BgmParam wldSpecialBgm;

		/// <summary>
		/// Plain int with no initializer, so it reads as 0 until assigned.
		/// </summary>
		public int worldContestId;

		//観光モードワールドマップ拡張で追加
		public bool needNotificationRaidMoveFlag;
		/// <summary>
		/// The view-point flag and X coordinate default to false and 0f.
		/// </summary>
		public bool isEnableWorldViewPoint;
		public float worldViewPointX;
	}
	#endregion
	
	#region Raid
	/// <summary>
	/// Builds the end-of-raid report for five fixed member slots and posts it. Each slot's keys are
	/// a RaidCloseRoomAction prefix plus the slot number 1 to 5. The same loop fills
	/// RaidLogManager.m_closeData when a log manager exists. The callback fires either from the
	/// error handler below or from receiveRaidCloseRoom, never from both, because each clears it
	/// after calling.
	/// </summary>
	public void RequestRaidCloseRoom(System.Action<int, RaidCloseRoomData> _act)
	{
		// Status cycle used by all requests here: 0 while preparing, 1 once the coroutine is
		// started, 2 after the Receive method runs, or ExceptionHandler's result on a network
		// error.
		requestRaidCloseRoomStatus = 0;

		OnRaidCloseRoom = _act;

		// A new action per call, so data posted by an earlier close request is not reused.
		m_raidCloseRoomAction = new RaidCloseRoomAction();

		RaidLogManager logManager = EL_Singleton<RaidLogManager>.GetInstance();

		RaidManager raidManager = EL_Singleton<RaidManager>.GetInstance();

		// Form fields are collected here in order and handed to preparePostData once, after both
		// branches.
		ArrayList modelPostDataList = new ArrayList();
		if (raidManager != null)
		{
			// Team-wide aggregates: max values are taken across every filled slot, logged-out
			// members included, and counts are summed.
			bool isGameOver = false;
			int numDeadCnt = 0;
			int numAliveChar = 0;
			int numUsedSpSkill = 0;

			int maxTotalQuiz = 0;
			int maxDamageParTurn = 0;
			int maxEnemyStateTurn = 0;
			int maxCorrectCntStreak = 0;
			// Floats, so the accuracy division below is not integer division.
			float totalMemberCount = 0f; //問題参加者の合計人数
			float totalMemberCorrectCount = 0f; //問題参加者者の合計人数のうち正解した人数

			// Slots are 1-based because the number becomes part of each key; the list index is
			// i-1.
			for (int i = 1; i <= 5; i++)
			{
				// A slot counts as empty when the list has fewer than i entries or the member ID
				// there is 0. Checking Count first keeps the indexer in range. For example, with
				// three members, slots 4 and 5 post zeros.
				if (raidManager.MemberDataList.Count < i || raidManager.MemberDataList[i-1].memberID == 0)
				{
					// An empty slot still posts all thirteen keys with "0", so the request always
					// carries the full set of keys for slots 1 to 5.
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_DAMAGE + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ID + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_CORRECT_POINT + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_HEAL + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_TOTAL_TIME + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SINGLE_CORRECT + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_FAST_CORRECT + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SUPPORT + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ASSIST + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_IS_ALIVE + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_CORRECT_NUM + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_EXCELENT_NUM + i, "0"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_NON_HPMAX_NUM + i, "0"));
					// An isNone placeholder keeps the log's member list aligned with slot numbers.
					if (logManager != null)
					{
						RaidLogManager.CloseData.CloseMember noneCloseMemberData = new RaidLogManager.CloseData.CloseMember();
						noneCloseMemberData.isNone = true;

						logManager.m_closeData.member.Add(noneCloseMemberData);
					}
				}
				else
				{
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_DAMAGE + i, raidManager.MemberDataList[i-1].totalDamage.ToString()));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ID + i, raidManager.MemberDataList[i-1].memberID.ToString()));
					// The correct-point key and the fast-correct key below both send
					// fastCorrectPt.
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_CORRECT_POINT + i, raidManager.MemberDataList[i-1].fastCorrectPt));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_HEAL + i, raidManager.MemberDataList[i-1].healPoint));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_TOTAL_TIME + i, raidManager.MemberDataList[i-1].totalTime));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SINGLE_CORRECT + i, raidManager.MemberDataList[i-1].singleCorrectNum));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_FAST_CORRECT + i, raidManager.MemberDataList[i-1].fastCorrectPt));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SUPPORT + i, raidManager.MemberDataList[i-1].supportPoint));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ASSIST + i, raidManager.MemberDataList[i-1].assistPoint));
					// The alive flag is the inverse of isLogout: a logged-out member posts "0".
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_IS_ALIVE + i, raidManager.MemberDataList[i-1].isLogout ? "0" : "1"));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_CORRECT_NUM + i, raidManager.MemberDataList[i-1].correctCount));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_EXCELENT_NUM + i, raidManager.MemberDataList[i-1].excellentNum));
					modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_NON_HPMAX_NUM + i, raidManager.MemberDataList[i-1].nonHpMaxNum));
					// Only members still logged in feed the accuracy totals, so a disconnected
					// member's quizzes do not lower the team rate.
					if(!raidManager.MemberDataList[i-1].isLogout) {
						totalMemberCount += raidManager.MemberDataList[i-1].totalQuiz;
						totalMemberCorrectCount += raidManager.MemberDataList[i-1].correctCount;
					}
					RaidManager.RaidMemberCtrlData memberCtlData = raidManager.MemberDataList[i - 1];
					if(memberCtlData.totalQuiz > maxTotalQuiz) maxTotalQuiz = memberCtlData.totalQuiz;
					if(memberCtlData.totalDamagePerTurn > maxDamageParTurn) maxDamageParTurn = memberCtlData.totalDamagePerTurn;
					if(memberCtlData.numEnemyChangeState > maxEnemyStateTurn) maxEnemyStateTurn = memberCtlData.numEnemyChangeState;
					if(memberCtlData.totalCorrectAll > maxCorrectCntStreak) maxCorrectCntStreak = memberCtlData.totalCorrectAll;
					// Once any member reports game over, the flag stays true for the rest of the
					// loop.
					if(isGameOver == false) isGameOver = memberCtlData.isGameOver;
					numDeadCnt += memberCtlData.numDeadCnt;
					numAliveChar += memberCtlData.numAliveChar;
					numUsedSpSkill += memberCtlData.numUsedSpSkill;

					if (logManager != null)
					{
						RaidLogManager.CloseData.CloseMember closeMemberData = new RaidLogManager.CloseData.CloseMember();

						closeMemberData.isNone = false;
						closeMemberData.dmg = raidManager.MemberDataList[i-1].totalDamage;
						closeMemberData.mid = raidManager.MemberDataList[i-1].memberID;
						closeMemberData.pt = raidManager.MemberDataList[i-1].fastCorrectPt;
						closeMemberData.heal = raidManager.MemberDataList[i-1].healPoint;
						closeMemberData.time = raidManager.MemberDataList[i-1].totalTime;
						closeMemberData.single = raidManager.MemberDataList[i-1].singleCorrectNum;
						closeMemberData.fast = raidManager.MemberDataList[i-1].fastCorrectPt;
						closeMemberData.alive = raidManager.MemberDataList[i-1].isLogout ? 0 : 1;
						closeMemberData.totalQuiz = raidManager.MemberDataList[i-1].totalQuiz;
						closeMemberData.totalCorrect = raidManager.MemberDataList[i-1].correctCount;

						logManager.m_closeData.member.Add(closeMemberData);
					}
				}
			}
			//リアルタイム集計問題参加者の合計人数で・・・
			int finalRate = totalMemberCount == 0f ? 0 : Mathf.RoundToInt(totalMemberCorrectCount / totalMemberCount * 100); 
			// Clamps the rate to the 0–100 range.
			if (finalRate < 0) finalRate = 0;
			else if (finalRate > 100) finalRate = 100;

			modelPostDataList.Add(new PostData(m_raidCloseRoomAction.TEAM_ACCURACY_RATE, finalRate.ToString()));

			// The log manager is fetched again here rather than reusing the local reference; it
			// records the same rate that is posted.
			if(EL_Singleton<RaidLogManager>.GetInstance() != null) {
				EL_Singleton<RaidLogManager>.GetInstance().m_closeData.teamAcc = finalRate;
			}


			// The highest per-member quiz count is sent for every quest.
			modelPostDataList.Add(new PostData("csmnct",  maxTotalQuiz));
			QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
			// The remaining aggregates are posted only when the current quest has a raid
			// submission; other quests send just the fields above.
			if (questData != null && questData.isExistRaidSubmission)
			{
				modelPostDataList.Add(new PostData("csmnst",  maxEnemyStateTurn));
				modelPostDataList.Add(new PostData("csmtcr",  finalRate));//finalRate リアルタイム集計の時の正解率
				modelPostDataList.Add(new PostData("csmtmd",  maxDamageParTurn));
				modelPostDataList.Add(new PostData("csmgmo",  isGameOver ? 1 : 0));
				modelPostDataList.Add(new PostData("csmtdc",  numDeadCnt));
				modelPostDataList.Add(new PostData("csmtac",  numAliveChar));
				modelPostDataList.Add(new PostData("csmtus",  numUsedSpSkill));
				modelPostDataList.Add(new PostData("csmnca",  maxCorrectCntStreak));
				// The broken-parts list is sent only when the log manager has a non-empty value.
				if (logManager != null && !string.IsNullOrEmpty(logManager.BrokePartsIDList))
				{
					modelPostDataList.Add(new PostData("csmbpl", logManager.BrokePartsIDList));
				}
			}
		}
		else // Error
		{
			// Without a RaidManager, zeros are posted for ten per-slot keys. The correct-count,
			// excellent and non-HP-max keys are not included here, and the log is flagged with
			// isError.
			for (int i = 1; i <= 5; i++)
			{
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_DAMAGE + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ID + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_CORRECT_POINT + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_HEAL + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_TOTAL_TIME + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SINGLE_CORRECT + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_FAST_CORRECT + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_SUPPORT + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_ASSIST + i, "0"));
				modelPostDataList.Add(new PostData(m_raidCloseRoomAction.PRE_MEMBER_IS_ALIVE + i, "0"));
			}
			modelPostDataList.Add(new PostData(m_raidCloseRoomAction.TEAM_ACCURACY_RATE, "0"));
			if(EL_Singleton<RaidLogManager>.GetInstance() != null) {
				EL_Singleton<RaidLogManager>.GetInstance().m_closeData.isError = true;
			}
		}
		// The form list goes in as post data; the JSON argument is null.
		m_raidCloseRoomAction.preparePostData(modelPostDataList, null);

		m_raidCloseRoomAction.request2Server();

		// The IteratorTasks Task drives WaitForNetworkConnection as a coroutine. OnComplete
		// handles only the error case; a successful response reaches receiveRaidCloseRoom by
		// another route.
		Task<WWW> connectTask = new Task<WWW>(m_raidCloseRoomAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				// The status becomes the error code from ExceptionHandler, and the callback gets
				// that code with null data. Nulling the callback afterwards means a later receive
				// call cannot fire it a second time.
				requestRaidCloseRoomStatus = ExceptionHandler(t.Error);
				if(OnRaidCloseRoom != null)
				{
					OnRaidCloseRoom(requestRaidCloseRoomStatus, null);
					OnRaidCloseRoom = null;
				}
			}
		});
		// Set before StartCoroutine, so callers see the request as running from the moment it is
		// started.
		requestRaidCloseRoomStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Success path for the close-room request: hands the result and optional data to the stored
	/// callback once, then marks the request done.
	/// </summary>
	public void receiveRaidCloseRoom(int result, RaidCloseRoomData _data = null)
	{
		if (OnRaidCloseRoom != null)
		{
			OnRaidCloseRoom(result, _data);
			OnRaidCloseRoom = null;
		}
		requestRaidCloseRoomStatus = 2;
	}

	/// <summary>
	/// Requests reconnect data for a raid. No post data is prepared; the action is sent as created.
	/// </summary>
	public void RequestRaidReconnect(System.Action<int, RaidReconnectData> _act)
	{
		requestRaidReconnectStatus = 0;

		OnRaidReconnect = _act;

		m_raidReconnectAction = new RaidReconnectAction();

		m_raidReconnectAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidReconnectAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidReconnectStatus = ExceptionHandler(t.Error);
				if(OnRaidReconnect != null)
				{
					OnRaidReconnect(requestRaidReconnectStatus, null);
					OnRaidReconnect = null;
				}
			}
		});
		requestRaidReconnectStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Completes the reconnect request: the callback fires at most once and the status moves to 2.
	/// </summary>
	public void ReceiveRaidReconnect(int _result, RaidReconnectData _data = null)
	{
		if (OnRaidReconnect != null)
		{
			OnRaidReconnect(_result, _data);
			OnRaidReconnect = null;
		}
		requestRaidReconnectStatus = 2;
	}

	/// <summary>
	/// Serializes the member data into a fresh JSONObject and sends it as the request body. _data
	/// must not be null, since Serialize is called on it directly.
	/// </summary>
	public void RequestRaidFirstSaveHost(RaidReconnectMemberData _data, System.Action<int> _act)
	{
		requestRaidFirstSaveStatus = 0;

		OnRaidFirstSaveHost = _act;

		m_raidHostFirstSaveAction = new RaidHostFirstSaveAction();

		JSONObject json = new JSONObject();
		_data.Serialize(json);

		// JSON-only body; the form list argument is null.
		m_raidHostFirstSaveAction.preparePostData(null, json);

		m_raidHostFirstSaveAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidHostFirstSaveAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidFirstSaveStatus = ExceptionHandler(t.Error);
				if(OnRaidFirstSaveHost != null)
				{
					OnRaidFirstSaveHost(requestRaidFirstSaveStatus);
					OnRaidFirstSaveHost = null;
				}
			}
		});
		requestRaidFirstSaveStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Completes the first-save request and clears its callback.
	/// </summary>
	public void ReceiveRaidFirstSaveHost(int result)
	{
		if (OnRaidFirstSaveHost != null)
		{
			OnRaidFirstSaveHost(result);
			OnRaidFirstSaveHost = null;
		}
		requestRaidFirstSaveStatus = 2;
	}

	/// <summary>
	/// Save and load share requestRaidSaveLoadStatus, so starting either resets the status the
	/// other one reported.
	/// </summary>
	public void RequestRaidSaveHost(RaidReconnectSyncData _data, System.Action<int> _act)
	{
		requestRaidSaveLoadStatus = 0;

		OnRaidSaveHost = _act;

		m_raidHostSaveAction = new RaidHostSaveAction();

		JSONObject json = new JSONObject();
		// The extra true argument to Serialize selects a serialization mode of
		// RaidReconnectSyncData that this call relies on.
		_data.Serialize(json, true);

		m_raidHostSaveAction.preparePostData(null, json);

		m_raidHostSaveAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidHostSaveAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidSaveLoadStatus = ExceptionHandler(t.Error);
				if(OnRaidSaveHost != null)
				{
					OnRaidSaveHost(requestRaidSaveLoadStatus);
					OnRaidSaveHost = null;
				}
			}
		});
		requestRaidSaveLoadStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Completes the save request; it sets the shared save/load status to 2.
	/// </summary>
	public void ReceiveRaidSaveHost(int result)
	{
		if (OnRaidSaveHost != null)
		{
			OnRaidSaveHost(result);
			OnRaidSaveHost = null;
		}
		requestRaidSaveLoadStatus = 2;
	}

	/// <summary>
	/// Loads the saved sync data. It resets the same status field that RequestRaidSaveHost uses.
	/// </summary>
	public void RequestRaidLoadHost(System.Action<int, RaidReconnectSyncData> _act)
	{
		requestRaidSaveLoadStatus = 0;

		OnRaidLoadHost = _act;

		m_raidHostLoadAction = new RaidHostLoadAction();

		m_raidHostLoadAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidHostLoadAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidSaveLoadStatus = ExceptionHandler(t.Error);
				if(OnRaidLoadHost != null)
				{
					OnRaidLoadHost(requestRaidSaveLoadStatus, null);
					OnRaidLoadHost = null;
				}
			}
		});
		requestRaidSaveLoadStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Passes the loaded sync data to the callback once and sets the shared save/load status to 2.
	/// </summary>
	public void ReceiveRaidLoadHost(int result, RaidReconnectSyncData _data)
	{
		if (OnRaidLoadHost != null)
		{
			OnRaidLoadHost(result, _data);
			OnRaidLoadHost = null;
		}
		requestRaidSaveLoadStatus = 2;
	}

	/// <summary>
	/// Fetches raid talk data with no post body, following the same request sequence as the other
	/// calls.
	/// </summary>
	public void RequestRaidTalk(System.Action<int, RaidTalkData> _act)
	{
		requestRaidTalkStatus = 0;

		OnRaidTalk = _act;

		m_raidTalkAction = new RaidTalkAction();

		m_raidTalkAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidTalkAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidTalkStatus = ExceptionHandler(t.Error);
				if(OnRaidTalk != null)
				{
					OnRaidTalk(requestRaidTalkStatus, null);
					OnRaidTalk = null;
				}
			}
		});
		requestRaidTalkStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Completes the talk request and clears its callback.
	/// </summary>
	public void ReceiveRaidTalk(int result, RaidTalkData data)
	{
		if (OnRaidTalk != null)
		{
			OnRaidTalk(result, data);
			OnRaidTalk = null;
		}
		requestRaidTalkStatus = 2;
	}
	#endregion
	
	//防衛戦レイドバトルラストアタック中
	public bool IsConnectEvDefence() {
		// True only while the result request is in flight (status 1). It is false before sending,
		// after ReceiveRaidResult (2) and after an error, where the status holds
		// ExceptionHandler's code.
		return requestRaidResultStatus == 1;
	}

		#region Battle Log
	//バトル終了後の情報の送信
	public void requestRaidResult(RaidLogSendAction.PostData _data, DelegateLogSend _battleLogSendDelegate) {
		// Sends the post-battle log. The log manager records the fast-correct point that is about
		// to be sent, so its finish data matches the request.
		requestRaidResultStatus = 0;

		m_delegateLogSend = _battleLogSendDelegate;

		if(EL_Singleton<RaidLogManager>.GetInstance() != null) {
			EL_Singleton<RaidLogManager>.GetInstance().m_finishData.sendPt = _data.fastCorrectPoint;
		}

		m_raidLogSendAction = new RaidLogSendAction ();
		// Setup runs before postData fills the request, and both run before request2Server sends
		// it.
		m_raidLogSendAction.Setup();
		m_raidLogSendAction.postData(_data);
		m_raidLogSendAction.request2Server();

		Task<WWW> connectTask = new Task<WWW>(m_raidLogSendAction.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				requestRaidResultStatus = ExceptionHandler(t.Error);
				if(m_delegateLogSend != null)
				{
					// On a network error the callback gets the error code, null for every reward,
					// status and ranking argument, and an empty ArrayList for the level list, so
					// code that iterates the list needs no null check there.
					m_delegateLogSend(requestRaidResultStatus, null, null, null, null, null, null, new System.Collections.ArrayList(), null, null, null);
					m_delegateLogSend = null;
				}
			}
		});
		requestRaidResultStatus = 1;
		gameObject.StartCoroutine(task);
	}
	/// <summary>
	/// Success path for the battle log: forwards every reward, status and ranking object unchanged
	/// to the stored callback, clears it and sets the status to 2, which ends IsConnectEvDefence's
	/// in-flight window.
	/// </summary>
	public void ReceiveRaidResult(int result, RewardData questRewardData, RewardData stageRewardData, RewardData worldRewardData, RewardData treasureRewardData, RewardAdData adData, UserStatusData userStatuasData, ArrayList levelDataList, DefenceBattleRewardData battleRewardData, DefenceDamageRankingData battleDamageRankingData, RaidSubmissionResultReceiveData smResultRecvData) {
		if (m_delegateLogSend != null)
		{
			m_delegateLogSend(result, questRewardData, stageRewardData, worldRewardData, treasureRewardData, adData, userStatuasData, levelDataList, battleRewardData, battleDamageRankingData, smResultRecvData);
			m_delegateLogSend = null;
		}
		requestRaidResultStatus = 2;
	}

	#endregion
	
	
	#region GuildInfo

	/// <summary>
	/// Guild info response holder; every reference field starts null, the shop flag starts false
	/// and the shop ints start at 0.
	/// </summary>
	public class GuildInfoData
	{
		public GuildMasterData		guildMasterData = null;

		public PvnData				pvnData = null;
		public PvnEvData			pvnEvData = null;	
		public PvnOlyEvData			pvnOlyEvData = null;	
	
		public UserStatusData		userStatusData = null;

		//ドロップアイテム用
		public PvnEventPresent pvnEvPresent = null;
		public List<PvnEventPresentPersonalData> pvnEvPersonal = null;
		public PvnEventPresentTotalData pvnEvTotal = null;
		public PvnEventPresentTotalData pvnEvTeamPresent = null;
		public PvnEventEndingTalk endingTalkData;

		public bool isOpenedPvnOlyShop;
		public int  pvnOlyShopId;
		public int  pvnOlyShopPoint;
	}

	#endregion
	
	#region ClearDock
	
	/// <summary>
	/// Post fields for saving a deck for a quest.
	/// </summary>
	public class ClearDeckPostData
	{
		public int questId; // quest id
		public int deckNo; // dock no
		public string comment; // comment
	}
	
	#endregion
	
	#region Card Evolve
	
	// add the material data
	public class PostMaterialData
	{
		/// <summary>
		/// Card ID with a requested count and a held count for one evolve material.
		/// </summary>
		public int	cardId; 
		public int	count;
		public int	holdCount;
	}
	
	// receive of the ApiCardEvolve
	public class RecieveCardEvolveData
	{
		public int totalMoney; // use money
		public ComposedCardData composedCardData; // evolve card 
		public ArrayList userCardDataList;//持っているカード
		public int addPlace; //0:指定Place か位置指定 1:ちょっとBOXかそこに入らせる
	}
	
	#endregion
	
	#region ServerOptionParamater

	// server option parameter
	public class ServerOptionParam
	{
		// material-box flag
		public int materialBoxFlag = -1;

		// follow-block flag
		public int followBlockFlag = -1;

		// release-all-area flag
		public int releaseAllAreaFlag = -1;
		
		// selected genre.
		public string selectedGenreStr = string.Empty;

		// same-evol-material-box flag
		public int sameEvolMaterialBoxFlag = -1;
	}

	#endregion

	#region Realtime Raid Ranking

	//パブリック/フレンド/一般　検査
	public void requestRaidValidatePublicRoom(int questId, int tag, RequestRaidValidatePublicRoomDelegate requestRaidValidatePublicRoomDelegate) {
		// The action is kept only in a local variable; the delegate field holds the callback until
		// receiveRaidValidatePublicRoom runs.
		m_requestRaidValidatePublicRoomStatus = 0;

		m_requestRaidValidatePublicRoomDelegate = requestRaidValidatePublicRoomDelegate;

		RaidValidatePublicRoomAction action = new RaidValidatePublicRoomAction();

		ArrayList modelPostDataList = new ArrayList();
		// Quest ID and room tag are sent as the form fields "qid" and "tags".
		modelPostDataList.Add(new PostData("qid", questId));//production パブリックキー問題のid
		modelPostDataList.Add(new PostData("tags", tag));//production ルームプロパティタグ
		action.preparePostData(modelPostDataList, null);

		action.request2Server();

		Task<WWW> connectTask = new Task<WWW>(action.WaitForNetworkConnection);
		Task task = connectTask.OnComplete((Task<WWW> t) => {
			if (t.Error != null)
			{
				m_requestRaidValidatePublicRoomStatus = ExceptionHandler(t.Error);
				if(requestRaidValidatePublicRoomDelegate != null)
				{
					// On a network error the callback gets the error code and a public state of 0.
					requestRaidValidatePublicRoomDelegate(m_requestRaidValidatePublicRoomStatus, 0);
					requestRaidValidatePublicRoomDelegate = null;
				}
			}
		});
		m_requestRaidValidatePublicRoomStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Completes the validation request with the server's public state, then clears the stored
	/// delegate and sets the status to 2.
	/// </summary>
	public void receiveRaidValidatePublicRoom(int result, int publicState) {

		if (m_requestRaidValidatePublicRoomDelegate != null)
		{
			m_requestRaidValidatePublicRoomDelegate(result, publicState);
			m_requestRaidValidatePublicRoomDelegate = null;
		}
		m_requestRaidValidatePublicRoomStatus = 2;
	}
 
	#endregion
	
	#region Texture 

	/// <summary>
	/// Shared state for one batch of image downloads: the result array, a completion counter, the
	/// requested paths and the final callback. Every ImageRequestState in the batch points to the
	/// same instance.
	/// </summary>
	private sealed class ImageListRequestState
	{
		internal UnityEngine.Texture2D[] texture2DList;
		internal int index;
		internal string[] imagePathArray;
		internal NetworkRequestManager.RecievedAllTextures recievedAllTextures;
		public ImageListRequestState() {}
		
	}
	/// <summary>
	/// Per-image state that links one TipsImageAction to the shared batch it belongs to.
	/// </summary>
	private sealed class ImageRequestState
	{
		internal TipsImageAction requestImageAct;
		internal NetworkRequestManager.ImageListRequestState listState;
		public ImageRequestState() {}
		
		/// <summary>
		/// Runs once per finished image. The texture goes into its own slot, chosen by the action's
		/// index, so images may finish in any order.
		/// </summary>
		internal void OnImageReceived(IteratorTasks.Task t)
		{
			// Static field, so it is shared by all batches and records the latest completion.
			NetworkRequestManager.requestNoErrorImageStatus = 2;
			// A network error or a missing texture is logged as IMAGE_ERROR and replaced with the
			// dummy texture, so the batch never holds a null slot for a failed image.
			if((this.requestImageAct != null && this.requestImageAct.imgTexture == null) || t.Error != null)
			{
				if(t.Error != null)
				{
					EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, "Message:Image by Path Without Dialog Receive Failed. " + t.Error.Message);
				}
				else
				{
					EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, "Message:Image by Path Without Dialog Receive Failed. Cannot Get Image Texture.");
				}
				this.listState.texture2DList[this.requestImageAct.index] = RequestImageAction.getDummyTexture();
			}
			else
			{
				this.listState.texture2DList[this.requestImageAct.index] = this.requestImageAct.imgTexture;
			}
			// Counts completions, not positions. Example: with three paths, the third completion
			// brings index to 3, which meets the array length and fires the callback with all
			// three textures.
			this.listState.index++;
			if(this.listState.index >= this.listState.imagePathArray.Length)
			{
				this.listState.recievedAllTextures(NetworkRequestManager.requestNoErrorImageStatus, this.listState.texture2DList);
			}
		}
	}
	

	
	#endregion
	
	#region Additional Tips Download 
	
	/// <summary>
	/// Context for the additional-tips download; owner is the manager whose downloadTipsDelegate is
	/// notified when the download ends.
	/// </summary>
	private sealed class TipsDownloadState
	{
		internal AdditionalTipsAction additionalTipsAction;
		internal NetworkRequestManager owner;
		
		public TipsDownloadState() {}
		
		internal void OnTipsReceived(IteratorTasks.Task<WWW> t)
		{
			// The status becomes 2 on success and on failure alike.
			NetworkRequestManager.requestTipsDownloadStatus = 2;
			if(t.Error != null)
			{
				EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, "Message:Tips Receive Failed. " + t.Error.Message);
			}
			else
			{
				// Tips are added only when the action and its list exist; an error skips adding
				// but still reaches the callback below.
				if(this.additionalTipsAction != null && this.additionalTipsAction.additionalTipsList != null)
				{
					TipsCommon.AddTips(this.additionalTipsAction.additionalTipsList);
				}
			}
			// The owner's callback runs on every outcome and is cleared afterwards, so it fires
			// once per download.
			if(this.owner.downloadTipsDelegate != null)
			{
				this.owner.downloadTipsDelegate();
				this.owner.downloadTipsDelegate = null;
			}
		}
	}
	/// <summary>
	/// Context for one tip image download: the action, the tip whose image name is used for saving,
	/// and an end callback.
	/// </summary>
	private sealed class TipsImageState
	{
		internal TipsImageAction requestImageAct;
		internal TipsData tips;
		internal System.Action onEnd;
		public TipsImageState() {}
		
		/// <summary>
		/// Sets the shared tips-image status to 2 whatever the outcome, then either logs the
		/// failure or stores the image.
		/// </summary>
		internal void OnTipsImageReceived(IteratorTasks.Task<WWW> w)
		{
			NetworkRequestManager.requestTipsImageStatus = 2;
			if((this.requestImageAct != null && this.requestImageAct.imgTexture == null) || w.Error != null)
			{
				if(w.Error != null)
				{
					EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, "Message:Tips Image Receive Failed. " + w.Error.Message);
				}
				else
				{
					EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, "Message:Tips Image Receive Failed. Cannot Get Image Texture.");
				}
			}
			else if(this.requestImageAct != null && this.requestImageAct.imgTexture != null)
			{
				// The texture is PNG-encoded and saved under the tip's image name. Nothing is
				// saved on failure.
				ImageSave.Save(this.tips.ImgName.ToString(), this.requestImageAct.imgTexture.EncodeToPNG());
			}
			// onEnd runs after success and after failure, so callers can continue without checking
			// which one happened.
			if(this.onEnd != null)
			{
				this.onEnd();
			}
		}
	}
	#endregion
}
