/*
 * Builds the battle-log request for the server's /battlelog endpoint after a quest, and turns the
 * server's reply into reward, status and event objects for NetworkRequestManager. preparePostData
 * gathers quiz and treasure logs, mission results, cheat findings and quest counters from
 * GameManager, QuestManager and PlayersStatus into one JSON object, then stores it encrypted in
 * encryptedPostData. request2Server only sets the URL and opens the connection. The reply arrives
 * in doAction, which reports a negative result at once or passes the JSON to
 * parseAndRecieveResult. Several pieces of the sent and received JSON are also kept on GameManager
 * for other code to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Battle Log Send Action</summary>
public class BattleLogSendAction : AbstractNetworkAction
{
	/// <summary>Request Data: type</summary>
	public const string POSTDATA_TYPE = "type";
	/// <summary>Request Data: typeId</summary>
	public const string POSTDATA_TYPEID = "typeid";
	/// <summary>Request Data: QuestFinished</summary>
	public const string POSTDATA_QUESTFINISHED = "questfinished";
	/// <summary>Request Data: BattleResult</summary>
	public const string POSTDATA_BATTLERESULT = "BattleResult";
	/// <summary>Request Data: Battle Id</summary>
	public const string POSTDATA_BATTLEID = "bid";
	/// <summary> Request Data: RewardMoney</summary>
	public const string POSTDATA_REWARDMONEY = "money";
	/// <summary> Request Data: Reward Card</summary>
	public const string POSTDATA_REWARDCARD = "card";
	/// <summary>Request Data: Result</summary>
	public const string POSTDATA_RESULT = "r";
	/// <summary>Request Data: QuizResult</summary>
	public const string POSTDATA_QUIZRESULT = "QuizResult";
	/// <summary>Request Data: QuizId</summary>
	public const string POSTDATA_QUIZID = "z";
	/// <summary>Request Data: Quiz Type</summary>
	public const string POSTDATA_QUIZTYPE = "zy";
	/// <summary>Request Data: Quiz Genre ID</summary>
	public const string POSTDATA_GENRE = "gn";
	/// <summary>Request Data: リタイア/負け</summary>
	public const string POSTDATA_LOSETYPE = "loseType";
	/// <summary>Request Data: QuizResultList</summary>
	public const string POSTDATA_QUIZRESULTLIST = "qr";
	/// <summary>Request Data: QuizTimeList</summary>
	public const string POSTDATA_QUIZTIMELIST = "qt";
	/// <summary>Request Data: TreasureResult</summary>
	public const string POSTDATA_TREASURERESULT = "TreasureResult";
	/// <summary>Request Data: StepNum</summary>
	public const string POSTDATA_STEPNUM = "stpnum";
	//------------------以下ミッション機能に必要な項目------------------//
	/// <summary> Request Data: Submission Result</summary>
	public const string POSTDATA_SUBMISSION_RESULT = "SubmissionResult";
	/// <summary>Request Data: sm Answer Num</summary>
	public const string POSTDATA_SM_ANSWER_NUM = "smasn";
	/// <summary>Request Data: sm Multiple Quiz Num</summary>
	public const string POSTDATA_SM_MULTIPLE_QUIZ_NUM = "smmqn";
	/// <summary>Request Data: sm Correct Num</summary>
	public const string POSTDATA_SM_CORRECT_NUM = "smcrn";
	/// <summary>Request Data: sm Card Num</summary>
	public const string POSTDATA_SM_CARD_NUM = "smcdn";
	/// <summary>Request Data: sm Dead Num</summary>
	public const string POSTDATA_SM_DEAD_NUM = "smddn";
	/// <summary>Request Data: sm Continue Num</summary>
	public const string POSTDATA_SM_CONTINUE_NUM = "smcon";
	/// <summary>Request Data: sm Color Num</summary>
	public const string POSTDATA_SM_COLOR_NUM = "smcln";
	/// <summary>Request Data: sm Clear Turn Num</summary>
	public const string POSTDATA_SM_CLEARTURN_NUM = "smctn";
	/// <summary>Request Data: sm Chain Num</summary>
	public const string POSTDATA_SM_CHAIN_NUM = "smchn";
	/// <summary>Request Data: sm Breed List</summary>
	public const string POSTDATA_SM_BREEDS = "smbrd";
	/// <summary>Request Data: sm Card Num List</summary>
	public const string POSTDATA_SM_CARD_IDS = "smcid";
	/// <summary>Request Data: sm Card Cost List</summary>
	public const string POSTDATA_SM_CARD_COSTS = "smcst";
	/// <summary>Request Data: Submission数による、個別ミッションのクリア判定に必要なID</summary>
	public const string POSTDATA_SM_IDS = "smids";
	/// <summary>Request Data: クエスト内問題の答えた時間の合計</summary>
	public const string POSTDATA_SM_ANSWER_TIME_SUM = "smats";
	/// <summary>Request Data: 早答え正解数</summary>
	public const string POSTDATA_SM_ANSWER_EXLT_NUM = "smaen";
	/// <summary>Request Data: アンナップ（スキルを使わないでクリア）判定</summary>
	public const string POSTDATA_SM_KILL_TYPE = "smktp";
	/// <summary>Request Data: 5問タイムアップ後の正解数（ほぼイってる、ガッツあり）判定</summary>
	public const string POSTDATA_SM_GUTS_COUNT = "sm91c";
	/// <summary>Request Data: ボス2ブレイク以上回数（ボス激怒）判定</summary>
	public const string POSTDATA_SM_BOSS_ANGRY_COUNT = "smbsa";
	/// <summary>Request Data: クエスト終了時の味方カードの生存情報</summary>
	public const string POSTDATA_SM_CARD_STATUS = "smcstatus";
	/// <summary>Request Data: ボスの撃破順序</summary>
	public const string POSTDATA_SM_BOSS_KILL_ORDER = "smklorder";
	/// <summary>Request Data: 上記クエスト終了時カードのHPレート</summary>
	public const string POSTDATA_SM_CARD_HP_RATIO = "smhprt";
	/// <summary>Request Data: タイムアタック クエストスコア ラウンド2クリアVer用</summary>
	public const string POSTDATA_SM_TIMEATTACK_SCORE = "smtascr";
	/// <summary>Request Data: オーバーキル クエストスコア ラウンド2クリアVer用</summary>
	public const string POSTDATA_SM_OVER_KILL_SCORE = "smtaok";
	/// <summary>Request Data: スコアアタック クエストスコア ラウンド2クリアVer用</summary>
	public const string POSTDATA_SM_SCOREATTACK_SCORE = "smtacs";
	/// <summary> Request Data: コレクトレジャー消費スキル本来の効果量</summary>
	public const string POSTDATA_SM_COLLECT_TREASURE_USE_SKILL_CURRENT_PARAM = "smctuscrrntprm";
	/// <summary> Request Data: コレクトレジャー消費スキル発動で得られた効果量</summary>
	public const string POSTDATA_SM_COLLECT_TREASURE_USE_SKILL_USE_PARAM = "smctususeprm";
	/// <summary>Request Data: SPスキル発動回数数(合計)</summary>
	public const string POSTDATA_SM_SPSKILL_COUNT = "smssc";
	/// <summary>Request Data: SPスキル発動回数リスト </summary>
	public const string POSTDATA_SM_SPSKILL_COUNT_LIST = "smsscls";
	/// <summary>Request Data: ジャンル3問ストック 問題正解回数</summary>
	public const string POSTDATA_SM_EX_QUIZ_COMBO_COUNT = "smcqcc";
	/// <summary>Request Data: ジャンル3問ストック 問題正解ジャンルリスト</summary>
	public const string POSTDATA_SM_EX_QUIZ_COMBO_AND_JUNRE_LIST = "smcqaa";
	/// <summary>Request Data: 退路子リストリスト</summary>
	public const string POSTDATA_SM_ESCAPED_EMNEMY_ID_LIST = "smeeid";
	/// <summary>Request Data: 闇問搭乗（カウントアップ型闇問用）</summary>
	public const string POSTDATA_SM_COUNTUP_QUIZ_DARK_COUNT = "smcqdc";
	/// <summary>Request Data: 光問搭乗（カウントアップ型光問用）</summary>
	public const string POSTDATA_SM_COUNTUP_QUIZ_LIGHT_COUNT = "smcqlc";
	/// <summary>Request Data: 総与ダメ数</summary>
	public const string POSTDATA_SM_TOTAL_DAMAGE = "smttldmg";
	/// <summary>Request Data: 撃破数</summary>
	public const string POSTDATA_SM_KILL_COUNT = "smkllcnt";
	/// <summary>Request Data: クライアントスコアCSV形式で送る</summary>
	public const string POSTDATA_SM_CLIENT_SCORE_CSV = "smcsc";
	/// <summary>Request ReceivedData: Submission</summary>
	public const string RECEIVEDDATA_SUBMISSION = "SubMission";
	/// <summary>Request ReceivedData: Submission1 Status</summary>
	public const string RECEIVEDDATA_SM_STATUS1 = "sm1Status";
	/// <summary>Request ReceivedData: Submission2 Status</summary>
	public const string RECEIVEDDATA_SM_STATUS2 = "sm2Status";
	/// <summary>Request ReceivedData: Submission3 Status</summary>
	public const string RECEIVEDDATA_SM_STATUS3 = "sm3Status";
	/// <summary>Request ReceivedData: Submission Complite Stage Id</summary>
	public const string RECEIVEDDATA_SM_COMPSTAGEID = "compStageId";
	//------------------以上ミッション機能に必要な項目------------------//
	//------------------以下初心者ミッション機能に必要な項目------------------//
	/// <summary> Reuest Data: 初心者ミッション Result</summary>
	public const string POSTDATA_M_STATUS_RESULT = "MissionStatusResult";
	/// <summary>Reuest Data: 初心者ミッション Chain Num</summary>
	public const string POSTDATA_M_STATUS_CHAIN_NUM = "mschn";
	/// <summary>Reuest Data: 初心者ミッション 各ジャンルの正解数</summary>
	public const string POSTDATA_M_STATUS_GENRE_CORRECT_LIST = "gcl";
	/// <summary>Reuest Data: 初心者ミッション 各QuizTypeの正解数</summary>
	public const string POSTDATA_M_STATUS_QUIZTYPE_CORRECT_LIST = "qtl";
	//------------------以上初心者ミッション機能に必要な項目------------------//
	/// <summary> 闇ダンジョン Request ReceivedData: evPt</summary>
	public const string EVDUNGEON_POINT_DATA = "evPt";
	/// <summary> アクションスコアイベント Request ReceivedData: qstActScrEvent</summary>
	public const string ACT_SCORE_EVET_DATA = "qstActScrEvent";
    /// <summary> アイドルきゃっつ２ Request ReceivedData: idlCtsEvnt2</summary>
    public const string ACT_SCORE_EVET_DATA_IDOL2 = "idlCtsEvnt2";
	/// <summary> イベント情報(お題カード)  Request ReceivedData: evInfo</summary>
	public const string EVENT_RESULT_DATA = "evInfo";
	/// <summary> イベント情報(図鑑カード) Request ReceivedData: DialogInfo</summary>
	public const string EVENT_PICT_BOOK_RESULT_DATA = "DialogInfo";
	/// <summary> ワンダーコレクション  Request ReceivedData: GalleryEvent</summary>
	public const string GALLERY_EVENT = "GalleryEvent";
	/// <summary> 図鑑コレクション Request ReceivedData: ItemRackEvent</summary>
	public const string COLLECTION_EVENT = "ItemRackEvent";
    // ---- アイドルきゃっつ２ ------------ 
    /// <summary> アイドルきゃっつ２ Request ReceivedData</summary>
    public const string EVENT_IDOLCATS2_DATA = "idlCtsEvnt2";
    // ---- アイドルきゃっつ２ ------------ 
	/// <summary>Request ReceivedData: BattleResult</summary>
	public const string REWARDDATA_BATTLEREWARD = "BattleResult";
	/// <summary>Request ReceivedData: QuestReward</summary>
	public const string REWARDDATA_QUEST = "QuestReward";
	/// <summary>Request ReceivedData: StageReward</summary>
	public const string REWARDDATA_STAGE = "StageReward";
	/// <summary>Request ReceivedData: AreaReward</summary>
	public const string REWARDDATA_AREA = "AreaReward";
	/// <summary>Request ReceivedData: TreasureReward</summary>
	public const string REWARDDATA_TREASURE = "TreasureReward";
	/// <summary>Request ReceivedData: AdReward</summary>
	public const string REWARDDATA_AD = "Collabo";
	/// <summary>Request ReceivedData: UserStatus</summary>
	public const string USERSTATUS_DATA = "UserStatus";
	/// <summary>Request Data: クリアDECK返送製作用ヘルパーユーザID</summary>
	public const string POSTDATA_HELPERUSER = "HelperUserId";
	/// <summary>Request ReceivedData: LevelUp</summary>
	public const string RECIEVEDDATA_LEVELUP = "LvUp";
	/// <summary>Request Data: 正解クイズ数</summary>
	public const string PUSTDATA_QUIZANSWEREDNUM = "QAnsNm";
	/// <summary>レイドバトルで蘇生した回数のレポート用</summary>
	public const string POSTDATA_TOTAL_RAID_RESURRECTION_COUNT = "trrrtCnt";
	/// <summary>タイムアップした回数のレポート用</summary>
	public const string POSTDATA_TOTAL_QUIZ_TIMEUP_COUNT = "tqtuCnt";
	/// <summary>チートフラグ</summary>
	public const string CHEAT_INFO = "cheat";
	/// <summary>レイドで使う フラグ </summary>
	public const string IS_RAID_BATTLE = "crr";
	/// <summary>アクションスコア用</summary>
	public const string ACTSCREVENT = "qstActScrEvent";
    /// <summary>パーシャル上限オーバー用送信キー</summary>
    private const string OVERWRITE_PARCIAL_LIMIT_TYPE = "againD";
	/// <summary>追加される図鑑カードの情報</summary>
	private const string ADD_DIALOG_INFO = "AddDialogInfo";
	
	/// <summary>
	/// Optional hook that receives the finished JSON once per preparePostData call. It runs after
	/// the step id is added but before the answered-quiz count, coop flag and battle-speed fields.
	/// It is then cleared, so it does not fire again until it is set anew.
	/// </summary>
	protected Action<JSONObject> m_postAction;

	/// <summary>通信開始</summary>
	public virtual void request2Server()
	{
		// Only the URL is set here; the request body is built separately by preparePostData.
		this.url = AbstractNetworkAction.HOST + "/battlelog";
		this.openConnection();
	}

	/// <summary>post data を作成</summary>
	/// <param name="questFinished">クエストクリア判定</param>
	/// <param name="quizLogDataList">クイズLogデータリスト</param>
	/// <param name="quizResultListStr">string：cheatで使うだけ</param>
	/// <param name="quizTimeListStr">string：cheatで使うだけ</param>
	/// <param name="treasureResultDataList">他ステップのお宝LogのArrayL</param>
	/// <param name="battleLogSendJson">渡されたらそこに追加して返す</param>
	/// <param name="missionResultData">submissionデータ</param>
	/// <param name="missionStatusResultData">初心者のミッションデータ</param>
	public virtual void preparePostData(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr, 
		int helperUserId, ArrayList treasureResultDataList, JSONObject battleLogSendJson = null, SubmissionResultData missionResultData = null, MissionStatusResultData missionStatusResultData = null, int coop2pFlag = 0)
	{
		// gameMgr receives the mission JSON and the cached quest counters further down.
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();


		// If the caller passes an existing object, fields are appended to it and the whole object
		// is encrypted; otherwise a fresh object is started.
		if (battleLogSendJson == null)
		{
			battleLogSendJson = new JSONObject(JSONObject.Type.OBJECT);
		}

		// QuestResult
		JSONObject quizLogListJson = new JSONObject(JSONObject.Type.ARRAY);
		// quizLogDataList and treasureResultDataList must be non-null because their Count is read.
		// Each element is cast to QuizLogData, so an element of any other type throws
		// InvalidCastException.
		for (int i = 0; i < quizLogDataList.Count; i++)
		{
			QuizLogData quizLogData = (QuizLogData)quizLogDataList[i];
			JSONObject quizLogDataJson = this.createQuizLogDataJson(quizLogData);
			quizLogListJson.Add(quizLogDataJson);
		}

		//TreasureResult
		JSONObject trasureResultListJson = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < treasureResultDataList.Count; i++)
		{
			// Each treasure entry becomes a {stpnum, r} object, and elements must be
			// TreasureResultData.
			JSONObject trasureResultDataJson = this.createTreasureResultDataJson((TreasureResultData)treasureResultDataList[i]);
			trasureResultListJson.Add(trasureResultDataJson);
		}

		// questfinished is always sent. The quiz and treasure arrays are added only when they have
		// entries.
		battleLogSendJson.AddField(POSTDATA_QUESTFINISHED, questFinished);

		if (quizLogDataList.Count > 0)
		{
			battleLogSendJson.AddField(POSTDATA_QUIZRESULT, quizLogListJson);
		}

		JSONObject missionDataJson = null;
		// The submission JSON is built here but is attached to the request and stored on
		// GameManager further down. With no mission data, nothing is sent under SubmissionResult.
		if (missionResultData != null)
		{
			missionDataJson = this.createSubmissionResultDataJson(missionResultData);
		}

		bool isNotLimitedTime = true;
		// Cheat info is attached only when the client version recorded at quest start equals the
		// running native version. If they differ, the cheat string is still built but dropped.
		isNotLimitedTime = (EL_Singleton<PlayersStatus>.GetInstance().GetQuestStartVersionID()
		                    == NetworkNative.getNativeVersionName());// limit time event dont cheat check

		// In debug builds, the DebugManager setting can suppress the cheat field even when the
		// versions match. It never turns the field on when they differ.
		if(isNotLimitedTime && DebugManager.IsOnDebug)
		{
			isNotLimitedTime = !EL_Singleton<DebugManager>.GetInstance().isIgnoreCheatCheck;
		}
	   
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		// The deck parameter comparison runs first, so its findings are already in cheatPattern
		// when that value is read below.
		gm.CheckDeckParamMightCheatUser(); // quest-deck-attack-parameter-mismatch

		// cheatPattern is a bit set. The string starts with the numeric value of all flags, adds
		// one tagged mismatch log for each flag that is set, and ends with the raw quiz result and
		// time strings.
		if (gm.cheatPattern != GameManager.CheatPattern.None)
		{
			// For example, with AttackFalsification and QuizStatusValueMismatch set, the string
			// reads "flg:<value> atk:<log> qsv:<log> qr:<results> qt:<times>".
			string cheatInfo = "flg:" + (int)gm.cheatPattern;

			if ((gm.cheatPattern & GameManager.CheatPattern.AttackFalsification) > 0)
			{
				cheatInfo += " atk:" + gm.attackMismatchLog;
			}
			if ((gm.cheatPattern & GameManager.CheatPattern.MaxHPFalsification) > 0)
			{
				cheatInfo += " mhp:" + gm.maxHPMismatchLog;
			}
			if ((gm.cheatPattern & GameManager.CheatPattern.SpecialSkillTurnFalsification) > 0)
			{
				cheatInfo += " sst:" + gm.spesialSkillTurnMismatchLog;
			}
            if ((gm.cheatPattern & GameManager.CheatPattern.SpecialSkillTurnFocusChangeParamMismatch) > 0)
            {
                cheatInfo += " sft:" + gm.spesialSkillTurnFocusMismatchLog;
            }
			if ((gm.cheatPattern & GameManager.CheatPattern.QuizStatusValueMismatch) > 0)
			{
				cheatInfo += " qsv:" + gm.quizStatusLogMismatchLog;
			}
			cheatInfo += " qr:" + quizResultListStr;
			cheatInfo += " qt:" + quizTimeListStr;
			if (isNotLimitedTime)
			{// limited time event delete data
				battleLogSendJson.AddField(BattleLogSendAction.CHEAT_INFO, cheatInfo);
			}
		}
		// The helper user id is always sent, whatever its value.
		battleLogSendJson.AddField(POSTDATA_HELPERUSER, helperUserId);
		if (treasureResultDataList.Count > 0)
		{
			battleLogSendJson.AddField(POSTDATA_TREASURERESULT, trasureResultListJson);
		}

		// ---- レイドバトル ----------
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			// Raid battles are flagged with crr=1. They also report resurrection and quiz time-up
			// totals when a QuestManager instance is returned.
			battleLogSendJson.AddField(IS_RAID_BATTLE, 1);

			// 蘇生回数とタイムアップ回数のレポート
			QuestManager questMngr = EL_Singleton<QuestManager>.GetInstance();
			if(questMngr != null)
			{
				battleLogSendJson.AddField(POSTDATA_TOTAL_RAID_RESURRECTION_COUNT, questMngr.totalRaidResurrectionCount);
				battleLogSendJson.AddField(POSTDATA_TOTAL_QUIZ_TIMEUP_COUNT, questMngr.totalQuizTimeupNum);
			}
		}
		// ----------------- ----------
		if (missionDataJson != null)
		{
			// The mission JSON that is sent is also kept on GameManager as subMissionJson. The
			// beginner mission JSON below is kept the same way, as missionStatusJson.
			battleLogSendJson.AddField(POSTDATA_SUBMISSION_RESULT, missionDataJson);
			gameMgr.subMissionJson = missionDataJson;
		}
		// 初心者ミッション用
		if (missionStatusResultData != null)
		{
			JSONObject missionStatusResultDataJson = this.createMissionStatusResultDataJson(missionStatusResultData);
			battleLogSendJson.AddField(POSTDATA_M_STATUS_RESULT, missionStatusResultDataJson);
			gameMgr.missionStatusJson = missionStatusResultDataJson;
		}

		var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		if (playerStatus != null && playerStatus.questPrepaidData != null)
		{
			// Prepaid quest data is forwarded under ppd only when PlayersStatus has it.
			battleLogSendJson.AddField("ppd", playerStatus.questPrepaidData);
		}
		QuestManager questmgr = EL_Singleton<QuestManager>.GetInstance();
		// Continue and clear-turn counts are cached on GameManager before the send. Clear turns
		// exclude multiple-stick answers, so 12 answers with 3 multiple sticks give 9.
		gameMgr.cacheContinueCnt = questmgr.continueCnt;
		gameMgr.cacheClearTurn = questmgr.totalAnswerCnt - questmgr.totalMultipleStick;
	
		// Adds the step id only if one is recorded.
		this.setStepId(battleLogSendJson);

		if ( m_postAction != null )
		{
			m_postAction(battleLogSendJson);
			m_postAction = null;
		}

		if ( EL_Singleton<QuestManager>.GetInstance() != null )
		{
			// The total of correct answers goes out as QAnsNm whenever a QuestManager instance is
			// returned.
			battleLogSendJson.AddField(PUSTDATA_QUIZANSWEREDNUM, EL_Singleton<QuestManager>.GetInstance().totalCorrectNum);
		}

		if (coop2pFlag != 0)
		{
			// The coop flag is sent under twMnClRq only when it is non-zero, so the default of 0
			// leaves the field out.
			battleLogSendJson.AddField("twMnClRq",coop2pFlag);
		}

		// バトルスピードの情報
		if(TimeScaleController.CanChangeTimeScaleBattleState())
		{
			// When the battle speed can be changed, the current speed and the number of speed
			// changes are sent together as the qckBtl object.
			var battleSpeedInfo = new JSONObject(JSONObject.Type.OBJECT);
			battleSpeedInfo.AddField("spd" , TimeScaleController.I.GetCurrentBattleSpeed());
			battleSpeedInfo.AddField("cnt" , TimeScaleController.I.ChangeCount);

			battleLogSendJson.AddField("qckBtl" , battleSpeedInfo);
		}

		// Encryption is the last step. The key comes from PlayerPrefs under NETWORKHASH, falling
		// back to DEFAULTNHASH, and the printed JSON is encrypted with that key and sIV128. Any
		// field added after this line would not be sent.
		this.sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		this.encryptedPostData = SimpleHash.EncryptRJ128(this.sKy, sIV128, battleLogSendJson.print());
	}

	/// <summary> クリア時ポスト用 </summary>
	protected void setStepId(JSONObject battleLogSendJson)
	{
		// A stepId of 0 or less means no step is recorded, and CLEAR_DECK_QUEST_ID is left out.
		if (QuestStepAction.stepId > 0 )
		{
			battleLogSendJson.AddField(CLEAR_DECK_QUEST_ID, QuestStepAction.stepId);
		}
	}

	/// <summary> クイズ結果dataをjsonに変換 </summary>
	/// <param name="quizLogData"></param>
	protected JSONObject createQuizLogDataJson(QuizLogData quizLogData)
	{
		// Each quiz entry is a small object of the form {i: user id, z: quiz id, zy: quiz type,
		// gn: genre id, r: result}.
		JSONObject quizLogJson = new JSONObject(JSONObject.Type.OBJECT);
		quizLogJson.AddField("i", quizLogData.userId);
		quizLogJson.AddField(POSTDATA_QUIZID, quizLogData.quizId);
		quizLogJson.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
		quizLogJson.AddField(POSTDATA_GENRE, quizLogData.genreId);
		quizLogJson.AddField(POSTDATA_RESULT, quizLogData.result);
		return quizLogJson;
	}

	/// <summary>お宝logをjsonに変換</summary>
	/// <param name="treasureResultData"></param>
	/// <returns></returns>
	protected JSONObject createTreasureResultDataJson(TreasureResultData treasureResultData)
	{
		JSONObject treasureResultJson = new JSONObject(JSONObject.Type.OBJECT);
		treasureResultJson.AddField(POSTDATA_STEPNUM, treasureResultData.stepNum);
		treasureResultJson.AddField(POSTDATA_RESULT, treasureResultData.result);
		return treasureResultJson;
	}

	/// <summary>ミッション用結果データJson 生成</summary>
	/// <param name="missionResultData">ミッションを見るためのjson</param>
	protected JSONObject createSubmissionResultDataJson(SubmissionResultData missionResultData)
	{
		// Every submission counter and list is written unconditionally. Only the two extra-quiz
		// combo entries are omitted, when their getters return null.
		JSONObject resultJson = new JSONObject(JSONObject.Type.OBJECT);
		resultJson.AddField(POSTDATA_SM_ANSWER_NUM, missionResultData.numAnswer);
		resultJson.AddField(POSTDATA_SM_MULTIPLE_QUIZ_NUM, missionResultData.numMultipleStick);
		resultJson.AddField(POSTDATA_SM_CORRECT_NUM, missionResultData.numCorrect);
		resultJson.AddField(POSTDATA_SM_CARD_NUM, missionResultData.numCard);
		resultJson.AddField(POSTDATA_SM_DEAD_NUM, missionResultData.numDead);
		resultJson.AddField(POSTDATA_SM_CONTINUE_NUM, missionResultData.numContinue);
		resultJson.AddField(POSTDATA_SM_COLOR_NUM, missionResultData.colorList);
		resultJson.AddField(POSTDATA_SM_BREEDS, missionResultData.breedList);
		resultJson.AddField(POSTDATA_SM_CARD_IDS, missionResultData.cardIdList);
		resultJson.AddField(POSTDATA_SM_CARD_COSTS, missionResultData.cardCostList);
		resultJson.AddField(POSTDATA_SM_CLEARTURN_NUM, missionResultData.numClearTurn);
		resultJson.AddField(POSTDATA_SM_CHAIN_NUM, missionResultData.numChain);
		resultJson.AddField(POSTDATA_SM_IDS, missionResultData.smIdList);
		resultJson.AddField(POSTDATA_SM_ANSWER_TIME_SUM, missionResultData.GetSumAnswerTime());
		resultJson.AddField(POSTDATA_SM_ANSWER_EXLT_NUM, missionResultData.GetCountExcellent());
		resultJson.AddField(POSTDATA_SM_KILL_TYPE, (int)missionResultData.GetKillType());
		resultJson.AddField(POSTDATA_SM_GUTS_COUNT, missionResultData.GetGutsCount());
		resultJson.AddField(POSTDATA_SM_BOSS_ANGRY_COUNT, missionResultData.GetBossAngryCount());
		resultJson.AddField(POSTDATA_SM_CARD_STATUS, missionResultData.GetCardStatusList());
		resultJson.AddField(POSTDATA_SM_BOSS_KILL_ORDER, missionResultData.GetBossKillOrder());
		resultJson.AddField(POSTDATA_SM_CARD_HP_RATIO, missionResultData.GetCardHpRatioList());
		resultJson.AddField(POSTDATA_SM_TIMEATTACK_SCORE, missionResultData.GetTimeAttackScore());
		resultJson.AddField(POSTDATA_SM_OVER_KILL_SCORE, missionResultData.GetOverKillScore());
		resultJson.AddField(POSTDATA_SM_SCOREATTACK_SCORE, missionResultData.GetScoreAttackScore());
		resultJson.AddField(POSTDATA_SM_COLLECT_TREASURE_USE_SKILL_CURRENT_PARAM, missionResultData.GetCollecttreasureUseSkillCurrentParam());
		resultJson.AddField(POSTDATA_SM_COLLECT_TREASURE_USE_SKILL_USE_PARAM, missionResultData.GetCollecttreasureUseSkillUseParam());
		resultJson.AddField(POSTDATA_SM_SPSKILL_COUNT, missionResultData.GetSpSkillTotalCount);
		resultJson.AddField(POSTDATA_SM_SPSKILL_COUNT_LIST, missionResultData.GetSpSkillCountList());
		resultJson.AddField(POSTDATA_SM_CLIENT_SCORE_CSV, missionResultData.GetClientScoreCSV());
		resultJson.AddField(POSTDATA_SM_COUNTUP_QUIZ_DARK_COUNT, missionResultData.GetCountUpDarkCount());
		resultJson.AddField(POSTDATA_SM_COUNTUP_QUIZ_LIGHT_COUNT, missionResultData.GetCountUpLightCount());
		resultJson.AddField(POSTDATA_SM_TOTAL_DAMAGE, missionResultData.GetTotalDamage());
		resultJson.AddField(POSTDATA_SM_KILL_COUNT, missionResultData.GetKillCount());

		JSONObject exQuizCountJsonObj = missionResultData.GetExQuizComboCountList();
		if(exQuizCountJsonObj != null)
		{
			resultJson.AddField(POSTDATA_SM_EX_QUIZ_COMBO_COUNT,missionResultData.GetExQuizComboCountList());
		}

		JSONObject exQuizCountAndJunreJsonObj = missionResultData.GetExQuizComboCountAndJunreList();
		if(exQuizCountAndJunreJsonObj != null)
		{
			resultJson.AddField(POSTDATA_SM_EX_QUIZ_COMBO_AND_JUNRE_LIST,exQuizCountAndJunreJsonObj);
		}

		resultJson.AddField(POSTDATA_SM_ESCAPED_EMNEMY_ID_LIST, missionResultData.GetEscapedEnemyIdList());
		return resultJson;
	}

	/// <summary>初心者ミッション用結果データJson 生成</summary>
	/// <param name="missionStatusResultData">初心者ミッションを見るためのjson</param>
	protected JSONObject createMissionStatusResultDataJson(MissionStatusResultData missionStatusResultData)
	{
		// The chain count is always present. The per-genre and per-quiz-type correct counts are
		// added only when their dictionaries are non-null and non-empty.
		JSONObject resultJson = new JSONObject(JSONObject.Type.OBJECT);
		resultJson.AddField(POSTDATA_M_STATUS_CHAIN_NUM, missionStatusResultData.numChain);
		Dictionary<int, int> genreCorrectList = missionStatusResultData.genreCorrectList;
		if (genreCorrectList != null && genreCorrectList.Count > 0)
		{
			JSONObject genreCorrectListJson = new JSONObject(JSONObject.Type.ARRAY);
			// Each dictionary entry becomes one array element, in the dictionary's enumeration
			// order. For example, {3: 5, 7: 2} yields [{gn:3, cn:5}, {gn:7, cn:2}].
			foreach (int key in genreCorrectList.Keys)
			{
				int correctcount = genreCorrectList[key];
				JSONObject genreCount = new JSONObject(JSONObject.Type.OBJECT);
				genreCount.AddField(POSTDATA_GENRE, key);
				genreCount.AddField("cn", correctcount);
				genreCorrectListJson.Add(genreCount);
			}
			resultJson.AddField(POSTDATA_M_STATUS_GENRE_CORRECT_LIST, genreCorrectListJson);
		}
		Dictionary<int, int> quizTypeCorrectList = missionStatusResultData.quizTypeCorrectList;
		if (quizTypeCorrectList != null && quizTypeCorrectList.Count > 0)
		{
			JSONObject quizTypeCorrectListJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach (int key in quizTypeCorrectList.Keys)
			{
				int correctcount = quizTypeCorrectList[key];
				JSONObject genreCount = new JSONObject(JSONObject.Type.OBJECT);
				// Same layout as the genre list, but each element is keyed by qt, the quiz type.
				genreCount.AddField("qt", key);
				genreCount.AddField("cn", correctcount);
				quizTypeCorrectListJson.Add(genreCount);
			}
			resultJson.AddField(POSTDATA_M_STATUS_QUIZTYPE_CORRECT_LIST, quizTypeCorrectListJson);
		}
		return resultJson;
	}

	/// <summary>アクション・レシーブ処理</summary>
	/// <param name="jsonObject">サーバーレスポンス</param>
	protected override void doAction(JSONObject jsonObject)
	{
		// A negative result is an error. The manager then gets nulls for every reward, an empty
		// level-up list and -1 for the overwrite limit type, and the body is not parsed. Zero and
		// positive values go to parseAndRecieveResult.
		int result = (int)(jsonObject.GetField(RESULTDATA).n);
		if (result < 0)
		{
			NetworkRequestManager.GetInstance().recieveBattleLogResult(
				result, null, null, null, null, null, null, new ArrayList(), null, null, null, null, null, null, -1);
		}
		else
		{
			this.parseAndRecieveResult(jsonObject);
		}
	}

	/// <summary> データをパースしてマネージャーに引渡し</summary>
	/// <param name="jsonObject">サーバーレスポンス</param>
	protected virtual void parseAndRecieveResult(JSONObject jsonObject)
	{
		// BattleResult is read without a presence check, so every later HasField on it assumes the
		// server sent this object.
		JSONObject battleResult = jsonObject.GetField(BattleLogSendAction.POSTDATA_BATTLERESULT);

		// クエスト報酬
		RewardData questReward = null;
		// A QuestReward key always produces a RewardData, but it is filled only when it carries
		// exp. Otherwise the manager receives an empty reward rather than null.
		if (battleResult.HasField(REWARDDATA_QUEST))
		{
			JSONObject rewardData = battleResult.GetField(REWARDDATA_QUEST);
			questReward = new RewardData();
			if (rewardData.HasField("exp"))
			{
				questReward.jsonToReward(rewardData);
			}
		}

		// ステップ報酬
		RewardData stepReward = null;
		// Step and area rewards follow the same rule: each is filled only when it carries money.
		if (battleResult.HasField(REWARDDATA_STAGE))
		{
			stepReward = new RewardData();
			JSONObject rewardData = battleResult.GetField(REWARDDATA_STAGE);
			if (rewardData.HasField(POSTDATA_REWARDMONEY))
			{
				stepReward.jsonToReward(rewardData);
			}
		}

		// エリア報酬 (ステージ最後のクリアのみ）
		RewardData areaReward = null;
		if (battleResult.HasField(REWARDDATA_AREA))
		{
			areaReward = new RewardData();
			JSONObject rewardData = battleResult.GetField(REWARDDATA_AREA);
			if (rewardData.HasField(POSTDATA_REWARDMONEY))
			{
				areaReward.jsonToReward(rewardData);
			}
		}

		// お宝報酬(成功したカードのみ)
		RewardData treasureReward = null;
		if (battleResult.HasField(REWARDDATA_TREASURE))
		{
			// The treasure reward is filled whenever its key exists, with no check on inner
			// fields.
			treasureReward = new RewardData();
			JSONObject rewardData = battleResult.GetField(REWARDDATA_TREASURE);
			treasureReward.jsonToReward(rewardData);
		}

        // 疑似広告
        RewardAdData adReward = null;
        if (battleResult.HasField(REWARDDATA_AD))
        {
            // A Collabo entry, when present, is parsed into RewardAdData.
            adReward = new RewardAdData();
            adReward.parseJson(battleResult.GetField(REWARDDATA_AD));
        }
		// userStatusData is never null. The UserStatus object itself must be present, and its
		// fields are copied only when it contains the user id key.
		UserStatusData userStatusData = new UserStatusData();
		JSONObject userstatusfield = battleResult.GetField(USERSTATUS_DATA);
		if (userstatusfield.HasField(USERID))
		{
			userStatusData.json2User(userstatusfield);
		}


		// Level-ups become a list of LevelData, one per array element. With no LvUp key the list
		// is empty rather than null.
		ArrayList levelUpDataList = new ArrayList();
		if (battleResult.HasField(RECIEVEDDATA_LEVELUP))
		{
			ArrayList levelUpList = battleResult.GetField(RECIEVEDDATA_LEVELUP).list;
			for (int i = 0;i < levelUpList.Count;i++)
			{
				LevelData levelData = new LevelData();
				levelData.json2Data((JSONObject)levelUpList[i]);
				levelUpDataList.Add(levelData);
			}
		}

		SubmissionReceiveData submissionData = null;
		if (battleResult.HasField(RECEIVEDDATA_SUBMISSION))
		{
			JSONObject submissionField = battleResult.GetField(RECEIVEDDATA_SUBMISSION);
			submissionData = new SubmissionReceiveData();
			// The three mission statuses are read without checks, so a SubMission object must
			// carry all of them. compStageId is optional and keeps its default when absent.
			submissionData.sm1Status = (int)submissionField.GetField(RECEIVEDDATA_SM_STATUS1).n;
			submissionData.sm2Status = (int)submissionField.GetField(RECEIVEDDATA_SM_STATUS2).n;
			submissionData.sm3Status = (int)submissionField.GetField(RECEIVEDDATA_SM_STATUS3).n;
			if (submissionField.HasField(RECEIVEDDATA_SM_COMPSTAGEID))
			{
				submissionData.compStageId = (int)submissionField.GetField(RECEIVEDDATA_SM_COMPSTAGEID).n;
			}
			// The raw SubMission JSON is kept on GameManager.
			EL_Singleton<GameManager>.GetInstance().subMissionStatusJson = submissionField;
		}

		//　メタリオンダンジョン闇
		EvDungeonPointData evDungeonPointData1 = null;
		// Each event block (evPt, qstActScrEvent, evInfo, DialogInfo) stays null unless its key is
		// present in BattleResult.
		if (battleResult.HasField(BattleLogSendAction.EVDUNGEON_POINT_DATA))
		{
			JSONObject evDungeonPointDataField = battleResult.GetField(BattleLogSendAction.EVDUNGEON_POINT_DATA);
			evDungeonPointData1 = new EvDungeonPointData();
			evDungeonPointData1.json2Data(evDungeonPointDataField);
		}
		// アクションスコアイベント
		ActScoreQuestData actScoreData = null;
		if (battleResult.HasField(BattleLogSendAction.ACT_SCORE_EVET_DATA))
		{
			JSONObject actScoreEvField = battleResult.GetField(BattleLogSendAction.ACT_SCORE_EVET_DATA);
			actScoreData = new ActScoreQuestData();
			actScoreData.json2Data(actScoreEvField);
		}

		// イベント情報
		EventResultData eventData = null;
		if (battleResult.HasField(BattleLogSendAction.EVENT_RESULT_DATA))
		{
			JSONObject eventDataField = battleResult.GetField(BattleLogSendAction.EVENT_RESULT_DATA);
			eventData = new EventResultData();
			eventData.json2Data(eventDataField);
		}

		// 図鑑イベント
		EventPictBookResultData eventPictBookData = null;
		if (battleResult.HasField(BattleLogSendAction.EVENT_PICT_BOOK_RESULT_DATA))
		{
			JSONObject eventPictBookDataField = battleResult.GetField(BattleLogSendAction.EVENT_PICT_BOOK_RESULT_DATA);
			eventPictBookData = new EventPictBookResultData();
			eventPictBookData.json2Data(eventPictBookDataField);
		}

		//　ステージのクリアの報酬などの表記から外す用のデータ
		AdditionalResultUesrStatusData addResultUserStatusData  = new AdditionalResultUesrStatusData();
		// Parses from the whole BattleResult object, unconditionally.
		addResultUserStatusData.json2Data(battleResult);


        // Read from the top-level response, not from BattleResult. The value is -1 when againD is
        // absent.
        int overWriteLimitType = jsonObject.GetInt(BattleLogSendAction.OVERWRITE_PARCIAL_LIMIT_TYPE, -1);

		/// ワンダーコレクションイベント
		if (battleResult.HasField(GALLERY_EVENT))
		{
			// Gallery data is set on GameManager only when present; otherwise any earlier value is
			// left in place.
			var galleryJson = battleResult.GetField(GALLERY_EVENT);
			var galleryData = new GalleryData();
			galleryData.json2Data(galleryJson);

			EL_Singleton<GameManager>.GetInstance().SetGalleryData(galleryData);
		}

		/// 図鑑コレクションイベント
		if (battleResult.HasField(COLLECTION_EVENT))
		{
			var collectionJson = battleResult.GetField(COLLECTION_EVENT);
			var collectionData = new CollectionData();
			collectionData.json2Data(collectionJson);

			EL_Singleton<GameManager>.GetInstance().SetCollectionData(collectionData);
		}
		else if (EL_Singleton<GameManager>.GetInstance().GetCollectionData() != null)
		{
			// Without an ItemRackEvent in this response, any collection data left from before is
			// released and cleared, so GameManager holds none afterwards.
			CollectionData collectionDataInRelease = EL_Singleton<GameManager>.GetInstance().GetCollectionData();
			collectionDataInRelease.Release();
			EL_Singleton<GameManager>.GetInstance().SetCollectionData(null);
			collectionDataInRelease = null;
		}
			
		if (battleResult.HasField(ADD_DIALOG_INFO))
		{
			// AddDialogInfo, when present, is stored on GameManager rather than passed in the
			// manager call.
			var dialogJson = battleResult.GetField(ADD_DIALOG_INFO);
			var dialogData = new AddResultDialogData();
			dialogData.json2Data(dialogJson);

			EL_Singleton<GameManager>.GetInstance().SetAddResultDialogData(dialogData);
		}
		// Only a positive result is forwarded. Because doAction handles negative results itself, a
		// result of 0 is what reaches the throw below.
		if (jsonObject.HasField(RESULTDATA) && ((int)jsonObject.GetField(RESULTDATA).n) > 0)
		{
			NetworkRequestManager networkManager = NetworkRequestManager.GetInstance();
			networkManager.recieveBattleLogResult((int)jsonObject.GetField(RESULTDATA).n,
			                                      questReward, stepReward, areaReward, treasureReward,
                                                  adReward,
			                                      userStatusData, levelUpDataList, submissionData, evDungeonPointData1, actScoreData, eventData, eventPictBookData, addResultUserStatusData,overWriteLimitType);
		}
		else
		{
			throw new System.Exception("No result returned!");
		}
	}
}
