using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// プレイヤーの状態: サーバーから受け取ったユーザーステータスと、端末に保存する値のキー.
/// </summary>
public partial class PlayersStatus : EL_Singleton<PlayersStatus>
{
	//--------------------------------------------------------------
	// 保存キー
	//--------------------------------------------------------------
	#region save_key

	public const string QUEST_DATA_LS					= "QUEST_DATA_LS";
	public const string QUEST_STEP_DATA_LS				= "QUEST_STEP_DATA_LS";
	public const string QUIZ_DATA_LS					= "QUIZ_DATA_LS";
	public const string USER_DECK_DATA_LS				= "USER_DECK_DATA_LS";
	public const string HELPER_DATA_LS					= "HELPER_DATA_LS";
	public const string RAID_BATTLE_DATA_LS				= "RAID_BATTLE_DATA_LS";
	public const string RAID_SHOUT_LOG_LS				= "RAID_SHOUT_LOG_LS";
	public const string RAID_ADDITIONAL_REWARD_REQUEST_COUNT = "RAID_ADDITIONAL_REWARD_REQUEST_COUNT";
	public const string TREASURE_RESULT_DATA_LS			= "TREASURE_RESULT_DATA_LS";

	#endregion

	//--------------------------------------------------------------
	// 状態の種類
	//--------------------------------------------------------------
	#region status_type

	/// <summary>コンティニューの値がこれならフリー</summary>

	/// <summary>お気に入りのクリアデッキ</summary>
	public enum CLEAR_DECK_FAVORITE_STATUS
	{
		DISABLE = 0,
		ENABLE,
	}

	/// <summary>クリアデッキ</summary>
	public static class ClearDeckStatus
	{
		public const int CLOSE = 0;
		public const int OPEN = 1;
	}

	/// <summary>リトライ</summary>
	public enum RETRY_STATUS
	{
		NO = 0,
		YES,
	}

	/// <summary>リトライ</summary>
	public static class RetryStatus
	{
		public const int RETRY_STATUS_DEFAULT = 1;
	}

	/// <summary>次元覚醒の取り外し</summary>
	public enum DETACH_STATUS
	{
		DISABLE = 0,
		ENABLE,
	}

	/// <summary>素材ボックスの設定</summary>
	public enum MaterialBoxSetting
	{
		AutoAwakeOff = 0,
		AutoAwakeOn,
	}

	/// <summary>引き継ぎアカウントの種類 (the account's type as the server and the options read it: 3 quiz, 4 Google)</summary>
	public enum EnumAdvancedUserType
	{
		NONE = 0,
		GOOGLE_PLAY_GAMES = 4,
		QUIZ = 3,
	}

	/// <summary>エモートウィンドウの種類</summary>
	public enum EmoWindowType
	{
		Adv = 0,
		Stamp,
	}

	#endregion

	//--------------------------------------------------------------
	// ユーザーステータス
	//--------------------------------------------------------------
	#region user_status

	public static PlayersStatus Instance
	{
		get { return GetInstance(); }
	}

	public int UserId;
	public string Comment = string.Empty;
	public int UserCostMax;
	public int GuildRankPoint;
	public string InviteCode = string.Empty;
	public bool FriendMask;
	public bool HasParentPass;

	// サーバー時刻(受信時)と受信からの経過秒
	// スタミナ1回復の秒数

	// サーバーの設定
	public int shopStatus;
	public int newUI;
	public int isDownloadBgm;
	public int gachaEventStatus;
	public int gachaEventStatusEnd;
	public string gachaEventIconImg = string.Empty;
	public string raidEventIconImg = string.Empty;
	public bool isDefenceNormal;
	public bool isTournamentEvent;
	public bool isInvalidDefenceVersion;
	public int bulkEvolUserOpenStatus;
	public int cardSkillFilterStatus;
	private int cardBaseFilterStatus;
	private int cardExchangeStatus;
	public int decompoStatus;
	public int mixAfterEvolStatus;
	public int mixExpBoost;
	public int detachStatus;
	public int clearDeckStatus;
	public int clearDeckFavoriteStatus;
	public float clearDeckSleepTime;
	public int retryStatus;
	public int continueValue;
	public int showCardHpStatus;
	public int loginQuizVer;
	public bool crdCllctn2ApiFlg;
	public int crdCllctnPgNm;
	public float criticalDamageRatio;
	public int sessionReportInterval;
	public int assetBundleErrorSendDataMax;
	public float assetBundleErrorSendInterval;
	public bool IsEnableSendAssetBundleErrorLog;
	public bool IsEnableSendSkipKPI;
	public bool IsEnableRaidPostCalcDamageEnemyBuff;
	public bool IsEnableRecommendDeck;
	public bool IsEnableExAwakeEquipUI;
	public bool IsEnableExAwakeSupporterUI;
	public bool IsEnableDecompoRandomUI;
	public bool IsEnabledHighQualityTexture;
	public bool IsEnabledQualitySettings;
	public bool IsEnabledEasyQuizMode;
	public bool IsEnabledNewSkipMode;
	public bool IsFirstTimeSkipMode;
	public bool IsSkipAllTalkQuestEnabled;
	public bool IsValidStartMovingNewPresentBox;
	public bool IsNewPresentBox;
	private bool m_isEnableStampShout;
	private bool m_isEnableCostOverStatusDown;
	private int m_costOverStatusDownRatio;
	private bool m_isAllowDeckJump;
	private bool m_isChangeSkillCopySpecification;
	private bool m_isEnableBeginnerMission;
	private bool m_isEnableManaReset;
	private bool m_isEnableTravelJournal;
	private int m_isNewGacha;
	private bool m_isCoop2PEnable;
	private float m_coop2PGenreSelectLimitTime;
	private bool m_isEnableReleaseAllArea;
	private bool m_isEnableSelectGenre;
	private bool m_isEnableStandardMaterial;
	private bool m_isTalkMemoriesOpen;
	private bool m_isSearchableCard;
	private int m_levelType;
	private Consts.TUTORIAL_ID m_purchaseTutorialId = Consts.TUTORIAL_ID.NONE;

	// 進行
	public bool IsNewGamePlusStart;
	public bool IsSimpleCardTutorial;
	public bool isLastOpenTalkQuest;
	public bool isLastQuestRetired;
	public bool needNotificationFriendMoveFlag;
	public int currentStageId = -1;
	public int currentEventPoint;
	public int currentGateEnemyId;
	public RegisterUserParam register_user_param = new RegisterUserParam { name = string.Empty, invite = string.Empty };

	// 引き継ぎアカウント

	// アプリの中断
	private UnityAction m_onPauseHandler = delegate {};
	private UnityAction m_onResumeHandler = delegate {};

	protected override void Initialize()
	{
		LoadCommonData();
	}

	/// <summary>
	/// ユーザーステータス(SetUserStatusData)の残り: ID、コメント、チュートリアルと、
	/// ユーザーステータスに付いてくるサーバーの設定.
	/// </summary>
	private void SetUserStatusSettings(UserStatusData data)
	{
		UserId = data.userId;
		Comment = data.appealComment;
		TutorialId = (Consts.TUTORIAL_ID)data.tutorialId;

		JSONObject json = data.LastUserStatusJSONObject;
		UserStatus = GetStatusInt(json, "status", UserStatus);
		UserCostMax = GetStatusInt(json, "costMax", UserCostMax);
		GuildRankPoint = GetStatusInt(json, "guildRankPoint", GuildRankPoint);
		InviteCode = GetStatusString(json, "inviteCode", InviteCode);
		FriendMask = GetStatusInt(json, "friendMask", FriendMask ? 1 : 0) == 1;
		HasParentPass = GetStatusInt(json, "parentPass", HasParentPass ? 1 : 0) == 1;
		shopStatus = GetStatusInt(json, "shopStatus", shopStatus);
		newUI = GetStatusInt(json, "newUI", newUI);
		isDownloadBgm = GetStatusInt(json, "dlBgm", isDownloadBgm);
		gachaEventStatus = GetStatusInt(json, "gachaEventStatus", gachaEventStatus);
		gachaEventStatusEnd = GetStatusInt(json, "gachaEventStatusEnd", gachaEventStatusEnd);
		gachaEventIconImg = GetStatusString(json, "gachaEventIconImg", gachaEventIconImg);
		raidEventIconImg = GetStatusString(json, "raidEventIconImg", raidEventIconImg);
		isDefenceNormal = GetStatusInt(json, "defenceNormal", isDefenceNormal ? 1 : 0) == 1;
		isTournamentEvent = GetStatusInt(json, "tournamentEvent", isTournamentEvent ? 1 : 0) == 1;
		isInvalidDefenceVersion = GetStatusInt(json, "invalidDefenceVersion", isInvalidDefenceVersion ? 1 : 0) == 1;
		warehouseStatus = GetStatusInt(json, "warehouseStatus", warehouseStatus);
		warehouseNo = GetStatusInt(json, "warehouseNo", warehouseNo);
		warehouseNowCard = GetStatusInt(json, "warehouseNowCard", warehouseNowCard);
		warehouseMaxCard = GetStatusInt(json, "warehouseMaxCard", warehouseMaxCard);
		if(json != null && json.HasField("warehouseExt"))
		{
			warehouseExt = new List<WarehouseExtInfo>();
			foreach(JSONObject ext in json.GetField("warehouseExt").list)
			{
				WarehouseExtInfo item = new WarehouseExtInfo();
				item.m_warehouseNo = GetStatusInt(ext, "warehouseNo", 0);
				item.m_warehouseStatus = GetStatusInt(ext, "warehouseStatus", 0);
				item.m_warehouseNowCard = GetStatusInt(ext, "warehouseNowCard", 0);
				item.m_warehouseMaxCard = GetStatusInt(ext, "warehouseMaxCard", 0);
				warehouseExt.Add(item);
			}
		}
		bulkEvolveStatus = GetStatusInt(json, "bulkEvolveStatus", bulkEvolveStatus);
		bulkEvolveFilterStatus = GetStatusInt(json, "bulkEvolveFilterStatus", bulkEvolveFilterStatus);
		bulkEvolUserOpenStatus = GetStatusInt(json, "bulkEvolUserOpenStatus", bulkEvolUserOpenStatus);
		cardSkillFilterStatus = GetStatusInt(json, "cardSkillFilterStatus", cardSkillFilterStatus);
		cardBaseFilterStatus = GetStatusInt(json, "cardBaseFilterStatus", cardBaseFilterStatus);
		cardExchangeStatus = GetStatusInt(json, "cardExchangeStatus", cardExchangeStatus);
		decompoStatus = GetStatusInt(json, "decompoStatus", decompoStatus);
		mixAfterEvolStatus = GetStatusInt(json, "mixAfterEvolStatus", mixAfterEvolStatus);
		mixExpBoost = GetStatusInt(json, "mixExpBoost", mixExpBoost);
		detachStatus = GetStatusInt(json, "detachStatus", detachStatus);
		clearDeckStatus = GetStatusInt(json, "clearDeckStatus", clearDeckStatus);
		clearDeckFavoriteStatus = GetStatusInt(json, "clearDeckFavoriteStatus", clearDeckFavoriteStatus);
		clearDeckSleepTime = GetStatusFloat(json, "clearDeckSleepTime", clearDeckSleepTime);
		retryStatus = GetStatusInt(json, "retryStatus", retryStatus);
		continueValue = GetStatusInt(json, "continueValue", continueValue);
		missionStatus = GetStatusInt(json, "missionStatus", missionStatus);
		isAgeLimitOver = GetStatusInt(json, "ageLimitOver", isAgeLimitOver);
		showCardHpStatus = GetStatusInt(json, "showCardHpStatus", showCardHpStatus);
		loginQuizVer = GetStatusInt(json, "loginQuizVer", loginQuizVer);
		crdCllctn2ApiFlg = GetStatusInt(json, "crdCllctn2ApiFlg", crdCllctn2ApiFlg ? 1 : 0) == 1;
		crdCllctnPgNm = GetStatusInt(json, "crdCllctnPgNm", crdCllctnPgNm);
		criticalDamageRatio = GetStatusFloat(json, "criticalDamageRatio", criticalDamageRatio);
		sessionReportInterval = GetStatusInt(json, "sessionReportInterval", sessionReportInterval);
		assetBundleErrorSendDataMax = GetStatusInt(json, "abErrSendMax", assetBundleErrorSendDataMax);
		assetBundleErrorSendInterval = GetStatusFloat(json, "abErrSendInterval", assetBundleErrorSendInterval);
		isEnableExAwakeEvol = GetStatusFlag(json, "exAwakeEvol", isEnableExAwakeEvol);
		IsEnableSendAssetBundleErrorLog = GetStatusFlag(json, "abErrSend", IsEnableSendAssetBundleErrorLog);
		IsEnableSendSkipKPI = GetStatusFlag(json, "skipKpi", IsEnableSendSkipKPI);
		IsEnableRaidPostCalcDamageEnemyBuff = GetStatusFlag(json, "raidPostCalcDamageEnemyBuff", IsEnableRaidPostCalcDamageEnemyBuff);
		IsEnableRecommendDeck = GetStatusFlag(json, "recommendDeck", IsEnableRecommendDeck);
		IsEnableExAwakeEquipUI = GetStatusFlag(json, "exAwakeEquipUI", IsEnableExAwakeEquipUI);
		IsEnableExAwakeSupporterUI = GetStatusFlag(json, "exAwakeSupporterUI", IsEnableExAwakeSupporterUI);
		IsEnableDecompoRandomUI = GetStatusFlag(json, "decompoRandomUI", IsEnableDecompoRandomUI);
		IsEnabledHighQualityTexture = GetStatusFlag(json, "highQualityTexture", IsEnabledHighQualityTexture);
		IsEnabledQualitySettings = GetStatusFlag(json, "qualitySettings", IsEnabledQualitySettings);
		IsEnabledEasyQuizMode = GetStatusFlag(json, "easyQuizMode", IsEnabledEasyQuizMode);
		IsSkipAllTalkQuestEnabled = GetStatusFlag(json, "skipAllTalkQuest", IsSkipAllTalkQuestEnabled);
		IsValidStartMovingNewPresentBox = GetStatusFlag(json, "startMovingNewPresentBox", IsValidStartMovingNewPresentBox);
		IsNewPresentBox = GetStatusFlag(json, "newPresentBox", IsNewPresentBox);
		m_isEnableStampShout = GetStatusFlag(json, "stampShout", m_isEnableStampShout);
		m_isEnableCostOverStatusDown = GetStatusFlag(json, "costOverStatusDown", m_isEnableCostOverStatusDown);
		m_costOverStatusDownRatio = GetStatusInt(json, "costOverStatusDownRatio", m_costOverStatusDownRatio);
		m_isAllowDeckJump = GetStatusFlag(json, "deckJump", m_isAllowDeckJump);
		m_isChangeSkillCopySpecification = GetStatusFlag(json, "skillCopySpec", m_isChangeSkillCopySpecification);
		m_isEnableBeginnerMission = GetStatusFlag(json, "beginnerMission", m_isEnableBeginnerMission);
		m_isEnableManaReset = GetStatusFlag(json, "manaReset", m_isEnableManaReset);
		m_isEnableTravelJournal = GetStatusFlag(json, "travelJournal", m_isEnableTravelJournal);
		m_isNewGacha = GetStatusInt(json, "newGacha", m_isNewGacha);
		m_isCoop2PEnable = GetStatusFlag(json, "coop2p", m_isCoop2PEnable);
		m_coop2PGenreSelectLimitTime = GetStatusFloat(json, "coop2pGenreSelectTime", m_coop2PGenreSelectLimitTime);
		m_isEnableReleaseAllArea = GetStatusFlag(json, "releaseAllArea", m_isEnableReleaseAllArea);
		m_isEnableSelectGenre = GetStatusFlag(json, "selectGenre", m_isEnableSelectGenre);
		m_isEnableStandardMaterial = GetStatusFlag(json, "standardMaterial", m_isEnableStandardMaterial);
		m_isTalkMemoriesOpen = GetStatusFlag(json, "talkMemories", m_isTalkMemoriesOpen);
		m_isSearchableCard = GetStatusFlag(json, "searchableCard", m_isSearchableCard);
		m_levelType = GetStatusInt(json, "levelType", m_levelType);
		m_purchaseTutorialId = (Consts.TUTORIAL_ID)GetStatusInt(json, "purchaseTutorialId", (int)m_purchaseTutorialId);
	}

	private static int GetStatusInt(JSONObject json, string key, int defaultValue)
	{
		if(json == null || !json.HasField(key))
		{
			return defaultValue;
		}
		JSONObject field = json.GetField(key);
		if(field.type == JSONObject.Type.STRING)
		{
			int val;
			return int.TryParse(field.str, out val) ? val : defaultValue;
		}
		return (int)field.n;
	}

	private static float GetStatusFloat(JSONObject json, string key, float defaultValue)
	{
		if(json == null || !json.HasField(key))
		{
			return defaultValue;
		}
		return (float)json.GetField(key).n;
	}

	private static bool GetStatusFlag(JSONObject json, string key, bool defaultValue)
	{
		return GetStatusInt(json, key, defaultValue ? 1 : 0) > 0;
	}

	private static string GetStatusString(JSONObject json, string key, string defaultValue)
	{
		if(json == null || !json.HasField(key))
		{
			return defaultValue;
		}
		return json.GetField(key).str;
	}

	/// <summary>
	/// 上部/下部メニューの表示を今のステータスにする.
	/// </summary>
	public void RefreshMenu()
	{
		TopMenuManager topMenuManager = TopMenuManager.GetInstance();
		if(topMenuManager != null)
		{
			topMenuManager.RefreshTopMenu();
		}
		BottomMenuManager bottomMenuManager = BottomMenuManager.GetInstance();
		if(bottomMenuManager != null)
		{
			bottomMenuManager.Refresh();
		}
	}

	public void SetWorldId(int worldId)
	{
		currentWorldId = worldId;
	}

	public void SetAreaId(int areaId)
	{
		currentAreaId = areaId;
	}

	public void SetStageId(int stageId)
	{
		currentStageId = stageId;
	}

	public int getCardSkillFilterStatus()
	{
		return cardSkillFilterStatus;
	}

	public int GetCardBaseFilterStatus()
	{
		return cardBaseFilterStatus;
	}

	public int GetCardExchangeStatus()
	{
		return cardExchangeStatus;
	}

	public void SetCardExchangeStatus(int status)
	{
		cardExchangeStatus = status;
	}

	public bool isEnableStampShout()						{ return m_isEnableStampShout; }
	public bool GetIsEnableCostOverStatusDown()				{ return m_isEnableCostOverStatusDown; }
	public int GetCostOverStatusDownRatio()					{ return m_costOverStatusDownRatio; }
	public bool getIsAllowDeckJump()						{ return m_isAllowDeckJump; }
	public bool GetIsChangeSkillCopySpecification()			{ return m_isChangeSkillCopySpecification; }
	public bool GetIsEnableBeginnerMission()				{ return m_isEnableBeginnerMission; }
	public bool getIsEnableManaReset()						{ return m_isEnableManaReset; }
	public bool GetIsEnableTravelJournal()					{ return m_isEnableTravelJournal; }
	public int getIsNewGacha()								{ return m_isNewGacha; }
	public bool IsCoop2PEnable()							{ return m_isCoop2PEnable; }
	public float Coop2PGenreSelectLimitTime()				{ return m_coop2PGenreSelectLimitTime; }
	public bool IsEnableStandardMaterial()					{ return m_isEnableStandardMaterial; }
	public bool IsTalkMemoreisOpen()						{ return m_isTalkMemoriesOpen; }
	public bool IsSearchableCard()							{ return m_isSearchableCard; }
	public int GetLevelType()								{ return m_levelType; }
	public Consts.TUTORIAL_ID GetPurchaseTutorialID()		{ return m_purchaseTutorialId; }

	public string GetPurchaseTutorialStopText()
	{
		return GameString.GetString("SHOP_TUTORIAL_STOP");
	}

	/// <summary>
	/// PvNの無双モード(高難度クイズのPvN)か
	/// </summary>
	public bool IsPvnMusouMode()
	{
		GameManager gameManager = GameManager.GetInstance();
		return gameManager != null && gameManager.IsHighQuizPvn();
	}

	public void ResetGachaEventIconImg()
	{
		gachaEventIconImg = string.Empty;
	}

	public void ResetRaidEventIconImg()
	{
		raidEventIconImg = string.Empty;
	}

	public string GetContinueToken()
	{
		return ContinueToken;
	}

	#endregion

	//--------------------------------------------------------------
	// 端末の設定
	//--------------------------------------------------------------
	#region config

	public bool IsEasyQuizModeDisabledDialogNeverAgain
	{
		get { return Game.SaveData.GetIntNotEncrypt("EASYQUIZ_DISABLED_DIALOG_NEVER", 0) == 1; }
		set { Game.SaveData.SetIntNotEncrypt("EASYQUIZ_DISABLED_DIALOG_NEVER", value ? 1 : 0); }
	}

	public void SetConfigStatus_EasyQuiz(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("EASY_QUIZ", in_param);
	}
	public int GetConfigStatus_EasyQuiz()
	{
		return Game.SaveData.GetIntNotEncrypt("EASY_QUIZ", (int)(IsEnabledEasyQuizMode ? EASY_QUIZ.DISABLE : EASY_QUIZ.NOT_OPEN));
	}

	public void SetOptionTutorial_EasyQuizButton(int in_param = 0)
	{
		Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_EASYQUIZBUTTON", in_param);
	}
	public int GetOptionTutorial_EasyQuizButton()
	{
		return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_EASYQUIZBUTTON", 0);
	}

	public int GetConfigStatus_PERTEXTURE()
	{
		return Game.SaveData.GetIntNotEncrypt("PERFORMANCE_TEXTURE", 0);
	}

	public int GetConfigStatus_PEREFFECT()
	{
		return Game.SaveData.GetIntNotEncrypt("PERFORMANCE_EFFECT", 0);
	}

	public int GetConfigStatus_PERFPS()
	{
		return Game.SaveData.GetIntNotEncrypt("PERFORMANCE_FPS", 0);
	}

	/// <summary>高画質のカード画像を使うか</summary>
	public bool IsHighQualityTextureMode
	{
		get { return IsEnabledHighQualityTexture && GetConfigStatus_PERTEXTURE() > 0; }
	}

	/// <summary>エフェクトを減らすか</summary>
	public bool IsLowEffectMode
	{
		get { return GetConfigStatus_PEREFFECT() > 0; }
	}

	/// <summary>フレームレートを変えているか</summary>
	public bool IsChangeFPSMode
	{
		get { return GetConfigStatus_PERFPS() > 0; }
	}

	public void AddOnPauseHandler(UnityAction handler)
	{
		m_onPauseHandler += handler;
	}

	public void RemoveOnPauseHandler(UnityAction handler)
	{
		m_onPauseHandler -= handler;
	}

	public void AddOnResumeHandler(UnityAction handler)
	{
		m_onResumeHandler += handler;
	}

	public void RemoveOnResumeHandler(UnityAction handler)
	{
		m_onResumeHandler -= handler;
	}

	/// <summary>
	/// ローカル通知(スタミナ全回復など)を設定し直す.
	/// </summary>
	public void setUserLocalNotifications()
	{
		cancelAllLocalNotification();
		if(GetConfigStatus_NOTIFACTIONFULL() == (int)NOTIFACTIONFULL_ENABLE.ON && StaminaView < MaxStamina && SecondsBeforeFullRecovery > 0)
		{
			// 端末の通知は出せないので、予定だけ残す
			Debug.Log("LocalNotification: stamina full after " + SecondsBeforeFullRecovery + "s");
		}
	}

	public void cancelAllLocalNotification()
	{
		Debug.Log("LocalNotification: cancel all");
	}

	#endregion
	//--------------------------------------------------------------
	// クエスト・戦闘の状態
	//--------------------------------------------------------------
	#region battle

	public ArrayList quizLog = new ArrayList();
	public JSONObject questPrepaidData;
	public int isSaverFollow;
	public int isSaverFollower;

	// ドロップ
	public int dropMoneyNum;
	public int dropCardNum;
	public int dropEventPointNum;
	public List<int> dropCardList = new List<int>();

	// PvN

	// 最後に発動したスペシャルスキル

	// AS発動時間の拡張

	private bool m_isCorrectQuestion;
	private bool m_isUnsettledQuestion;
	private bool m_isRequestRarelyLegendModeAwakeCountUp;

	// 素材ボックス・贈り物のフィルター

	public int MaterialBoxFilterCategoryID
	{
		get { return GetMaterialBoxFilterCategoryID(); }
		set { SetMaterialBoxFilterCategoryID(value); }
	}

	public string MaterialBoxFilterEvolType
	{
		get { return GetMaterialBoxFilterEvolType(); }
		set { SetMaterialBoxFilterEvolType(value); }
	}

	public string MaterialBoxFilterAttr
	{
		get { return GetMaterialBoxFilterAttr(); }
		set { SetMaterialBoxFilterAttr(value); }
	}

	public int MaterialBoxSortID
	{
		get { return GetMaterialBoxSortID(); }
		set { SetMaterialBoxSortID(value); }
	}

	public int MaterialBoxSortOrder
	{
		get { return GetMaterialBoxSortOrder(); }
		set { SetMaterialBoxSortOrder(value); }
	}

	public void SetQuestDrops(int moneyNum, int[] cardList)
	{
		dropMoneyNum = moneyNum;
		dropCardList = (cardList != null) ? new List<int>(cardList) : new List<int>();
		dropCardNum = dropCardList.Count;
	}

	public float GetFieldAnimElapsedTime()
	{
		return Game.SaveData.GetFloat("FIELD_ANIM_ELAPSED_TIME", 0f);
	}

	public int GetQuestState()
	{
		return Game.SaveData.GetInt("QUEST_STATE", 0);
	}

	public int GetCurrentStep()
	{
		return Game.SaveData.GetInt("QUEST_CURRENT_STEP", 0);
	}

	public string GetQuestStartVersionID()
	{
		return Game.SaveData.GetString("QUEST_START_VERSION", string.Empty);
	}

	public int GetQuestConditionClearState()
	{
		return Game.SaveData.GetInt("QUEST_CONDITION_CLEAR_STATE", 0);
	}

	public void SetQuestConditionClearState(int state)
	{
		Game.SaveData.SetInt("QUEST_CONDITION_CLEAR_STATE", state);
	}

	//--- 戦闘の集計(中断しても残す) ---
	private void AddSaveInt(string key, int add)
	{
		Game.SaveData.SetInt(key, Game.SaveData.GetInt(key, 0) + add);
	}

	// クエスト中の集計はQuestManagerが持ち、SaveAllPlayerStatusが保存する
	private QuestManager Quest { get { return EL_Singleton<QuestManager>.GetInstance(); } }

	public void IncrementCurrentBattleTurn()	{ Quest.currentBattleTurn++; }
	public void DecrementCurrentBattleTurn()	{ Quest.currentBattleTurn--; }
	public void IncrementTotalAnswerCnt()		{ Quest.totalAnswerCnt++; }
	public void DecrementTotalAnswerCnt()		{ Quest.totalAnswerCnt--; }
	public void IncrementTotalCorrectCnt()		{ Quest.totalCorrectCnt++; }
	public void DecrementTotalCorrectCnt()		{ Quest.totalCorrectCnt--; }
	public void IncrementTotalMultipleStick()	{ Quest.totalMultipleStick++; }
	public void DecrementTotalMultipleStick()	{ Quest.totalMultipleStick--; }
	public void IncrementTotalClearTurn()		{ Quest.totalClearTurn++; }
	public void DecrementTotalClearTurn()		{ Quest.totalClearTurn--; }
	public void IncrementTotalDeadCnt()			{ Quest.totalDeadCnt++; }
	public void IncrementContinueCnt()			{ Quest.continueCnt++; }

	public int GetTotalAnswerCnt()
	{
		return Quest.totalAnswerCnt;
	}

	public int GetTotalCorrectCnt()
	{
		return Quest.totalCorrectCnt;
	}

	public int GetRaidResurreectionCount()
	{
		return Game.SaveData.GetInt("RAID_T_RESURREC_CNT", 0);
	}

	//--- サポーターの使用回数 ---
	public void SetSupporterUseCountList(List<int> list)
	{
		Game.SaveData.SetString("SUPPORTER_USE_COUNT", (list != null) ? string.Join(",", list.ConvertAll(x => x.ToString()).ToArray()) : string.Empty);
	}

	public void SupporterCountAdd(int no)
	{
		List<int> list = new List<int>();
		foreach(string str in GetSupporterUseCountCSV().Split(','))
		{
			int val;
			if(int.TryParse(str, out val))
			{
				list.Add(val);
			}
		}
		while(list.Count <= no)
		{
			list.Add(0);
		}
		list[no]++;
		SetSupporterUseCountList(list);
	}

	public string GetSupporterUseCountCSV()
	{
		return Game.SaveData.GetString("SUPPORTER_USE_COUNT", string.Empty);
	}

	//--- レアリティ・レジェンドモードの覚醒回数 ---
	public bool IsRequestRarelyLegendModeAwakeCountUp()
	{
		return m_isRequestRarelyLegendModeAwakeCountUp;
	}

	public void RequestRarelyLegendModeAwakeCountUp(bool isRequest)
	{
		m_isRequestRarelyLegendModeAwakeCountUp = isRequest;
	}

	public void AddRarelyLegendModeAwakeCount()
	{
		AddSaveInt("RARELY_LEGEND_MODE_AWAKE_COUNT", 1);
	}

	//--- 共闘 ---
	public int LoadRaidAdditionalRewardRequestCount()
	{
		return Game.SaveData.GetInt(RAID_ADDITIONAL_REWARD_REQUEST_COUNT, 0);
	}

	public List<int> LoadRaidShoutLog()
	{
		List<int> list = new List<int>();
		foreach(string str in Game.SaveData.GetString(RAID_SHOUT_LOG_LS, string.Empty).Split(','))
		{
			int val;
			if(int.TryParse(str, out val))
			{
				list.Add(val);
			}
		}
		return list;
	}

	/// <summary>
	/// 共闘の再接続に使う部屋の情報を保存する.
	/// </summary>
	private void SaveRaidBattleData()
	{
		RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.GetInstance();
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		if(holder == null || holder.RoomData == null || gameManager == null)
		{
			return;
		}
		RaidSaveData data = new RaidSaveData();
		data.memberID = holder.RoomData.memberID;
		data.roomID = holder.RoomData.roomID;
		data.dbID = holder.RoomData.dbID;
		data.passCode = holder.RoomData.passCode;
		data.url = holder.RoomData.hostAddr;
		data.port1 = holder.RoomData.port1;
		data.port2 = holder.RoomData.port2;
		data.endAddr = holder.RoomData.endAddr;
		data.stepData = gameManager.m_RaidStepData;
		data.skillCommonAssetVerId = gameManager.raidSkillCommonAssetVerId;
		data.isValidAppVersion = true;
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		Game.SaveData.SetString(RAID_BATTLE_DATA_LS, packer.PackAndStringizing(data));
	}

	public RaidSaveData LoadRaidBattleData()
	{
		string str = Game.SaveData.GetString(RAID_BATTLE_DATA_LS, string.Empty);
		if(string.IsNullOrEmpty(str))
		{
			return new RaidSaveData();
		}
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		return packer.Unpack<RaidSaveData>(packer.GetBytes(str));
	}

	//--- クエストの中断データ ---

	/// <summary>
	/// クエストの途中のデータ(ステップ、問題、デッキ)を保存する.
	/// </summary>
	private void SaveQuestData()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		if(gameManager == null)
		{
			return;
		}
		Game.SaveData.SetInt(QUEST_MODE, (int)gameManager.GetQuestMode());
		Game.SaveData.SetString("QUEST_START_VERSION", NetworkNative.getNativeVersionName());

		QuestStepData stepData = gameManager.GetCurrentQuestStepData();
		Game.SaveData.SetString(QUEST_STEP_DATA_LS, (stepData != null) ? LSQuestStepDataManager.MakeSaveString(stepData) : string.Empty);

		JSONObject quizJson = QuizDataListToJson();
		Game.SaveData.SetString(QUIZ_DATA_LS, (quizJson != null) ? quizJson.print() : string.Empty);

		JSONObject multiQuizJson = MultiAnswerQuizDataListToJson();
		Game.SaveData.SetString("MULTIANSWER_" + QUIZ_DATA_LS, (multiQuizJson != null) ? multiQuizJson.print() : string.Empty);

		JSONObject deckJson = UserDeckDataListToJSON(false);
		Game.SaveData.SetString(USER_DECK_DATA_LS, (deckJson != null) ? deckJson.print() : string.Empty);

		if(QuestManager.GetInstance() != null)
		{
			Game.SaveData.SetString(TREASURE_RESULT_DATA_LS, LSTreasureResultDataManager.MakeSaveString(QuestManager.GetInstance()));
		}

		if(questPrepaidData != null)
		{
			Game.SaveData.SetString("QUEST_PREPAID_DATA", questPrepaidData.print());
		}
		Game.SaveData.SetInt("SAVER_FOLLOW", isSaverFollow);
		Game.SaveData.SetInt("SAVER_FOLLOWER", isSaverFollower);
	}

	/// <summary>
	/// 保存したクエストの途中のデータを戻す.
	/// </summary>
	private bool LoadQuestData()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		string stepStr = Game.SaveData.GetString(QUEST_STEP_DATA_LS, string.Empty);
		string quizStr = Game.SaveData.GetString(QUIZ_DATA_LS, string.Empty);
		string deckStr = Game.SaveData.GetString(USER_DECK_DATA_LS, string.Empty);
		if(gameManager == null || string.IsNullOrEmpty(stepStr) || string.IsNullOrEmpty(quizStr) || string.IsNullOrEmpty(deckStr))
		{
			return false;
		}

		gameManager.SetCurrentQuestStepData(LSQuestStepDataManager.Parse(stepStr));
		gameManager.SetCurrentQuizDataList(JsonToQuizDataList(quizStr));

		string multiQuizStr = Game.SaveData.GetString("MULTIANSWER_" + QUIZ_DATA_LS, string.Empty);
		if(!string.IsNullOrEmpty(multiQuizStr))
		{
			gameManager.SetCurrentMultiAnswerQuizDataList(JsonToMultiAnswerQuizDataList(multiQuizStr).ToArray());
		}

		JSONObject deckJson = new JSONObject(deckStr);
		int deckLength = (int)deckJson.GetField("USER_DECK_LENGTH").n;
		ArrayList deckList = new ArrayList(deckLength);
		for(int i = 0; i < deckLength; i++)
		{
			deckList.Add(GetUserDeckDataByJson(i, deckJson));
		}
		gameManager.SetUserDeckDataList(deckList);

		string prepaid = Game.SaveData.GetString("QUEST_PREPAID_DATA", string.Empty);
		questPrepaidData = string.IsNullOrEmpty(prepaid) ? null : new JSONObject(prepaid);
		isSaverFollow = Game.SaveData.GetInt("SAVER_FOLLOW", 0);
		isSaverFollower = Game.SaveData.GetInt("SAVER_FOLLOWER", 0);
		saversIndex = Game.SaveData.GetInt("SAVERS_INDEX", 0);
		LoadDeckData();

		extendASInvokeTime = Game.SaveData.GetFloat("EXTEND_AS_INVOKE_TIME", 0f);
		extendASInvokeNumTurn = Game.SaveData.GetInt("EXTEND_AS_INVOKE_NUM_TURN", 0);
		m_lastExecSpSkillType = Game.SaveData.GetInt("LAST_EXEC_SPSKILL_TYPE", 0);
		m_lastExecSpSkillID = Game.SaveData.GetInt("LAST_EXEC_SPSKILLID", 0);
		m_lastExecSpSkillRarity = Game.SaveData.GetInt("LAST_EXEC_SPSKILL_RARITY", 0);
		m_lastExecSpSkillMainAttr = Game.SaveData.GetInt("LAST_EXEC_SPSKILL_MAIN_ATTR", 0);
		m_lastExecSpSkillSubAttr = Game.SaveData.GetInt("LAST_EXEC_SPSKILL_SUB_ATTR", 0);
		long userCardID;
		m_lastExecSpSkillUserCardID = long.TryParse(Game.SaveData.GetString("LAST_EXEC_SPSKILL_USERCARDID", string.Empty), out userCardID) ? userCardID : -1L;
		return true;
	}

	/// <summary>
	/// クエストの途中のデータを消す.
	/// </summary>
	private void ClearQuestData()
	{
		Game.SaveData.SetString(QUEST_STEP_DATA_LS, string.Empty);
		Game.SaveData.SetString(QUIZ_DATA_LS, string.Empty);
		Game.SaveData.SetString("MULTIANSWER_" + QUIZ_DATA_LS, string.Empty);
		Game.SaveData.SetString(USER_DECK_DATA_LS, string.Empty);
		Game.SaveData.SetString(HELPER_DATA_LS, string.Empty);
		Game.SaveData.SetString("QUEST_PREPAID_DATA", string.Empty);
		Game.SaveData.SetString(TREASURE_RESULT_DATA_LS, string.Empty);
		Game.SaveData.SetString(RAID_BATTLE_DATA_LS, string.Empty);
		Game.SaveData.SetInt(RAID_ADDITIONAL_REWARD_REQUEST_COUNT, 0);
		Game.SaveData.SetString(RAID_SHOUT_LOG_LS, string.Empty);
		Game.SaveData.SetString("SUPPORTER_USE_COUNT", string.Empty);
		quizLog.Clear();
	}

	/// <summary>
	/// 味方(高難度PvNの相手)のデータを戻す.
	/// </summary>
	private void LoadHelperData()
	{
		string str = Game.SaveData.GetString(HELPER_DATA_LS, string.Empty);
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		if(string.IsNullOrEmpty(str) || gameManager == null)
		{
			return;
		}
		gameManager.SetPvnMatchUserDataList(LSPVNDataManager.Parse(str));
	}

	/// <summary>
	/// 複数デッキのデータを(クエスト開始時の)デッキとして保存する.
	/// </summary>
	public void SaveMultiDeckData()
	{
		JSONObject deckJson = UserDeckDataListToJSON(true);
		Game.SaveData.SetString(DECK_DATA_LS, (deckJson != null) ? deckJson.print() : string.Empty);
		SaveQuizStatusValue(Game.SaveData.GetString(DECK_DATA_LS, string.Empty));
		Game.SaveData.Save();
	}

	/// <summary>
	/// 戦闘中のデッキの情報(並びと退避)を消す.
	/// </summary>
	private void ResetDeckData()
	{
		deckCardID = new long[0];
		escapeCardID = -1L;
		saversIndex = 0;
		ClearDeckData();
	}

	public void LoadTreasureResultDataFromLS()
	{
		QuestManager questManager = QuestManager.GetInstance();
		string str = Game.SaveData.GetString(TREASURE_RESULT_DATA_LS, string.Empty);
		if(questManager == null || string.IsNullOrEmpty(str))
		{
			return;
		}
		questManager.treasureArrayList = LSTreasureResultDataManager.Parse(str);
	}

	/// <summary>
	/// 設問スキル(防御)の状態を戻す.
	/// </summary>
	public void LoadAnswerSkillData()
	{
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		List<LSAnswerSkillData> list = LSAnswerSkillDataManager.Parse(Game.SaveData.GetString(ANSWER_SKILL_DATA_LS, string.Empty));
		if(deckManager == null || list == null)
		{
			return;
		}
		List<Card> cardList = deckManager.GetCardList();
		foreach(LSAnswerSkillData data in list)
		{
			if(0 <= data.cardIndex && data.cardIndex < cardList.Count && cardList[data.cardIndex] != null)
			{
				cardList[data.cardIndex].guardDataList = (data.guardDataList != null) ? data.guardDataList : new List<Card.AsGuardData>();
			}
		}
	}

	/// <summary>
	/// アクション覚醒スキルの状態を戻す(無ければ初期化).
	/// </summary>
	public void LoadActionAwakeSkillData()
	{
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if(deckManager == null)
		{
			return;
		}
		Dictionary<int, List<LSActionAwakeSkillData>> dict = LSActionAwakeSkillDataManager.Parse(Game.SaveData.GetString(ACTION_AWAKE_SKILL_DATA_LS, string.Empty));
		List<Card> cardList = deckManager.GetCardListAll();
		for(int i = 0; i < cardList.Count; ++i)
		{
			Card card = cardList[i];
			if(card == null)
			{
				continue;
			}
			List<LSActionAwakeSkillData> dataList;
			if(dict == null || !dict.TryGetValue(i, out dataList))
			{
				card.InitializeActionAwakeSkill();
				continue;
			}
			List<ActionAwakeSkill> skillList = new List<ActionAwakeSkill>();
			foreach(LSActionAwakeSkillData data in dataList)
			{
				ActionAwakeSkill skill = card.CreateActionAwakeSkill((SkillData.AwakeCategory)data.category, data.index, data.intValues);
				if(skill != null)
				{
					skillList.Add(skill);
				}
			}
			card.SetActiveAwakeSkillExecutorList(skillList);
		}
	}

	/// <summary>
	/// カードのバフを戻す(中断から戻った時).
	/// </summary>
	public void LoadBattleBuffData(bool is_resume)
	{
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if(!is_resume || deckManager == null)
		{
			return;
		}
		LSBuffDataManager.Parse(Game.SaveData.GetString(BUFF_DATA_LS, string.Empty), deckManager.GetCardListAll());
		if(EL_Singleton<FieldBuffManager>.GetInstance() != null)
		{
			LSFieldBuffManager.Parse(Game.SaveData.GetString(FIELD_BUFF_DATA_LS, string.Empty), EL_Singleton<FieldBuffManager>.GetInstance().FieldBuffList);
		}
	}

	/// <summary>
	/// 敵のバフを戻す(中断から戻った時).
	/// </summary>
	public void LoadBattleEnemyBuffData(bool is_resume)
	{
		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
		if(!is_resume || enemyManager == null)
		{
			return;
		}
		LSBasisEnemyBuffDataManager.Parse(Game.SaveData.GetString(ENEMY_BUFF_DATA_LS, string.Empty), enemyManager.enemys);
	}

	#endregion
}
