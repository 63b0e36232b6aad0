using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーの状態：端末に保存する値 (Game.SaveData のキーと、それに保存する値)
/// </summary>
public partial class PlayersStatus
{
	// Game.SaveData のキー
	public const string ACTION_AWAKE_SKILL_DATA_LS = "ACTION_AWAKE_SKILL_DATA_LS";
	public const string ANSWER_SKILL_DATA_LS = "ANSWER_SKILL_DATA_LS";
	public const string APP_VERSION_NAME = "APP_VERSION_NAME";
	public const string BATTLE_QUIZ_NUM = "BATTLE_QUIZ_NUM";
	public const string BUFF_DATA_LS = "BUFF_DATA_LS";
	public const string CARD_EVOL_HINT_FLAG = "CARD_EVOL_HINT_FLAG";
	public const string CLEAR_DECK_FAVORITE_SELECT_ID = "CLEAR_DECK_FAVORITE_SELECT_ID";
	public const string CLEAR_DECK_SHOWED_FAVORITE_OVERFLOW_FIRST_WARNING = "CLEAR_DECK_SHOWED_FAVORITE_OVERFLOW_FIRST_WARNING";
	public const string COMING_SOON_VIEWED = "COMING_SOON_VIEWED";
	public const string COMING_SOON_VIEWED_WORLDID = "COMING_SOON_VIEWED_WORLDID";
	public const string CONTINUE_TOKEN = "CONTINUE_TOKEN";
	public const string COOP_OVERRIDE_QUIZ_PANEL_INFO = "COOP_OVERRIDE_QUIZ_PANEL_INFO";
	public const string CRRENT_SINGLE_QTE_NO_LS = "CRRENT_SINGLE_QTE_NO_LS";
	public const string CURRENT_AREA_ID = "CURRENT_AREA_ID";
	public const string CURRENT_WORLD_ID = "CURRENT_WORLD_ID";
	public const string DEATH_AWAKE_DATAKEYLIST_LS = "DEATH_AWAKE_DATAKEYLIST_LS";
	public const string DEATH_AWAKE_DATAVALUELIST_LS = "DEATH_AWAKE_DATAVALUELIST_LS";
	public const string DECK_DATA_LS = "DECK_DATA_LS";
	public const string DECK_PLUS_STATUS_FLAG = "DECK_PLUS_STATUS_FLAG";
	public const string DEFENDER_TUTORIAL_STATUS = "DEFENDER_TUTORIAL_STATUS";
	public const string EMO_WINDOW_TYPE_KEY = "EMO_WINDOW_TYPE_KEY";
	public const string ENEMY_BUFF_DATA_LS = "ENEMY_BUFF_DATA_LS";
	public const string ESCAPED_ENEMY_ID_LIST = "ESCAPED_ENEMY_ID_LIST";
	public const string ESTERELLA_AREA_FIRST_ENTRY = "ESTERELLA_AREA_FIRST_ENTRY";
	public const string EVENT_PORTAL_AREA_ID = "EVENT_PORTAL_AREA_ID";
	public const string EVENT_PORTAL_AREA_TYPE = "EVENT_PORTAL_AREA_TYPE";
	public const string EXP = "EXP";
	public const string FAVORITE_CARD_PREFIX = "FAVORITE_CARD_PREFIX";
	public const string FAVORITE_FIRST = "FAVORITE_FIRST";
	public const string FIELD_BUFF_DATA_LS = "FIELD_BUFF_DATA_LS";
	public const string FIRST = "FIRST";
	public const string GOOD_GENRE_QUIZ_DATA = "GOOD_GENRE_QUIZ_DATA";
	public const string HAS_SAVEDATA = "HAS_SAVEDATA";
	public const string KEY_AWARD_PAGE_VIEW_2018_KEY = "KEY_AWARD_PAGE_VIEW_2018_KEY";
	public const string KEY_AWARD_PAGE_VIEW_KEY = "KEY_AWARD_PAGE_VIEW_KEY";
	public const string KEY_FRIEND_FOLLOW_URL_SAVE_DATA = "FRIEND_FOLLOW_URL";
	public const string KEY_PVN_BATTLE_NUM = "KEY_PVN_BATTLE_NUM";
	public const string KEY_PVN_MAX_BATTLE_NUM = "KEY_PVN_MAX_BATTLE_NUM";
	public const string KEY_PVN_SEND_LOG_HIT = "KEY_PVN_SEND_LOG_HIT";
	public const string KEY_SM_COUNTUP_QUIZ_DARK_COUNT = "KEY_SM_COUNTUP_QUIZ_DARK_COUNT";
	public const string KEY_SM_COUNTUP_QUIZ_LIGHT_COUNT = "KEY_SM_COUNTUP_QUIZ_LIGHT_COUNT";
	public const string KEY_SM_EX_QUIZ_COMBO_COUNT = "KEY_SM_EX_QUIZ_COMBO_COUNT";
	public const string KEY_SM_EX_QUIZ_JUNRE_LIST = "KEY_SM_EX_QUIZ_JUNRE_LIST";
	public const string KEY_SM_EX_QUIZ_SUBJUNRE_LIST = "KEY_SM_EX_QUIZ_SUBJUNRE_LIST";
	public const string KEY_SM_PARAM_DATA = "KEY_SM_PARAM_DATA";
	public const string KONY_HAS_EVENT_UI_SAVEDATA = "KONY_HAS_EVENT_UI_SAVEDATA";
	public const string KONY_SKETCHMAP_LAYOUT_SAVEDATA = "KONY_SKETCHMAP_LAYOUT_SAVEDATA";
	public const string MISSION_TYPE_CORRECT_NUM_KEY = "MISSION_TYPE_CORRECT_NUM_KEY";
	public const string MISSION_TYPE_ID_KEY = "MISSION_TYPE_ID_KEY";
	public const string MULIPLE_QUIZ_STICK_INFO = "MULIPLE_QUIZ_STICK_INFO";
	public const string NEW_GAME_PLUS_COUNT = "NEW_GAME_PLUS_COUNT";
	public const string PGS_AUTO_LOGIN = "PGS_AUTO_LOGIN";
	public const string PRE_QUIZ_STATUS_VALUE = "PRE_QUIZ_STATUS_VALUE";
	public const string PVN_CONTINUE_DISABLED = "PVN_CONTINUE_DISABLED";
	public const string PVN_DATA = "PVN_DATA";
	public const string PVN_DATA_LS = "PVN_DATA_LS";
	public const string QUEST_MENU_PLUS_FLAG = "QUEST_MENU_PLUS_FLAG";
	public const string QUEST_MODE = "QUEST_MODE";
	public const string QUIZINFOS_STACKID_1_LS = "QUIZINFOS_STACKID_1_LS";
	public const string QUIZINFOS_STACKID_2_LS = "QUIZINFOS_STACKID_2_LS";
	public const string QUIZINFOS_STACKID_3_LS = "QUIZINFOS_STACKID_3_LS";
	public const string QUIZINFOS_STACKID_4_LS = "QUIZINFOS_STACKID_4_LS";
	public const string QUIZ_STATUS_VALUE = "QUIZ_STATUS_VALUE";
	public const string RAIDAREA_FIRSTIN_TALK_EVID = "RAIDAREA_FIRSTIN_TALK_EVID";
	public const string RAID_EVENT_TALLK_STATUS = "RAID_EVENT_TALLK_STATUS";
	public const string SELECTED_WAREHOUSE_NO = "SELECTED_WAREHOUSE_NO";
	public const string SINGLE_COLOR_STACK = "SINGLE_COLOR_STACK";
	public const string SINGLERAID_ENEMY_DATA_LS = "SINGLERAID_ENEMY_DATA_LS";
	public const string SINGLERAID_MAP_INDEX_LS = "SINGLERAID_MAP_INDEX_LS";
	public const string TALK_IN_BATTLE_DATA_LS = "TALK_IN_BATTLE_DATA_LS";
	public const string TIMESCALE_CHANGE_COUNT = "TIMESCALE_CHANGE_COUNT";
	public const string TIMESCALE_SETTING_DATA = "TIMESCALE_SETTING_DATA";
	public const string VIEW_NEW_GAME_PLUS = "VIEW_NEW_GAME_PLUS";
	public const string VIEW_TIPS_FADEIN_DELAY = "VIEW_TIPS_FADEIN_DELAY";
	public const string VIEW_TIPS_FLAG = "VIEW_TIPS_FLAG";
	// 難易度モードのキー (エリアタイプで分ける)
	public const string KEY_USER_DIFFICULTY_MODE = "USER_DIFFICULTY_MODE";
	public const string KEY_USER_AREA_DIFFICULTY_MODE = "USER_AREA_DIFFICULTY_MODE_{0}";

	/// <summary>コンティニューの値：無料</summary>
	public const int CONTINUE_VALUE_FREE = 0;

	/// <summary>
	/// 倉庫(拡張分)1つ分の状態
	/// </summary>
	public class WarehouseExtInfo
	{
		public int m_warehouseNo;
		public int m_warehouseStatus;		// 1:開放済み
		public int m_warehouseNowCard;
		public int m_warehouseMaxCard;
	}

	/// <summary>
	/// プレイヤー対戦の自分のログの退避用
	/// </summary>
	public class UserPvnLogData
	{
		public int pvnMyTotalTurn;
		public float pvnMyTotalTime;
		public string pvnSendLogTime = string.Empty;
		public string pvnSendLogCollect = string.Empty;
	}

	// BAN状態 (3:BAN)
	public int UserStatus;
	public string ContinueToken = string.Empty;
	public int saversIndex;
	public int missionStatus;
	public int bulkEvolveStatus;
	public int bulkEvolveFilterStatus;
	public bool isEnableExAwakeEvol;
	public bool isFavoriteFirst = true;

	// 引き継ぎ
	public string googleAccount = string.Empty;
	public string quizAccount = string.Empty;
	public bool isPasswordSet;
	public int secretQuestionType;
	public string secretQuestionAnswer = string.Empty;

	// ワールド、エリア
	public int currentWorldId;
	public int currentAreaId;
	public int m_ComingSoonViewed;
	public int m_ComingSoonViewedWroldId;

	// デッキ
	public long[] deckCardID = new long[0];
	public long escapeCardID;

	// 倉庫
	public int warehouseNo;
	public int warehouseStatus;
	public int warehouseNowCard;
	public int warehouseMaxCard;
	public List<WarehouseExtInfo> warehouseExt;

	// 素材ボックス、プレゼント、覚醒のフィルター
	public int materialBoxFilterCategoryID = 1;
	public string materialBoxFilterEvolType = "-1";
	public string materialBoxFilterAttr = "-1";
	public int materialBoxSortID;
	public int materialBoxSortOrder = 1;
	public int presentFilterCategoryID = 1;
	public string presentFilterEvolType = "-1";
	public string presentFilterAttr = "-1";
	public int showMaterialTypeID;
	public int exAwakeEquipFilterCategoryID = 1;
	public string exAwakeEquipFilterAttr = "-1";
	public int exAwakeEquipSortID;
	public int exAwakeEquipSortOrder = 1;
	public int exAwakeSupporterFilterCategoryID = 1;
	public string exAwakeSupporterFilterAttr = "-1";
	public int exAwakeSupporterSortID;
	public int exAwakeSupporterSortOrder = 1;

	// バトル中断用
	public float extendASInvokeTime;
	public int extendASInvokeNumTurn;
	public int m_lastExecSpSkillID;
	public int m_lastExecSpSkillType;
	public int m_lastExecSpSkillRarity;
	public int m_lastExecSpSkillMainAttr;
	public int m_lastExecSpSkillSubAttr;
	public long m_lastExecSpSkillUserCardID = -1L;

	// プレイヤー対戦
	public int pvnPlayerNum;
	public int pvnBattleCnt;
	public int pvnMaxBattleCnt;
	public int pvnRule;
	public int pvnMyTotalTurn;
	public float pvnMyTotalTime;
	public float pvnMyBestTime;
	public int pvnMyTotalCardDeadCnt;
	public string pvnSendLogTime = string.Empty;
	public string pvnSendLogCollect = string.Empty;
	public string pvnSendLogHit = string.Empty;
	public int[] pvnTotalTurn = new int[0];
	public float[] pvnTotalTime = new float[0];
	private int m_MusouSkillCount;
	private UserPvnLogData m_backupUserPvnLogData = new UserPvnLogData();

	// レイドのルーム検索条件
	private RaidAreaDataHolder.FilterInfo m_RaidRoomFilterInfo = new RaidAreaDataHolder.FilterInfo();

	// アプリの一時停止
	private DateTime pauseTimer = DateTime.Now;
	private bool soundResumeFlag;
}
