/*
 * Holds game-wide constants as public const fields, static readonly tables and nested enums, plus
 * a few static helpers that read them. The only real logic is the attribute matchup:
 * GetAttrDamageRate calls GetAttrEffectivity, which reads the private 5x5 ATTR_EFFECTIVITY_CHART
 * by attacker and defender index and turns the result into the same multipliers stored in AISHOU.
 * The helpers write no state, need no instance and can be called in any order. Several enums and
 * const blocks reuse one another's values, so one integer can carry more than one name.
 */
using UnityEngine;

/// <summary>
/// Derives from MonoBehaviour, yet every member is a const, static field, nested enum or static
/// method, so callers write Consts.X without an instance.
/// </summary>
public class Consts : MonoBehaviour
{
	/// <summary>
	/// WORLD_1 and WORLD_2 take 1 and 2. BUILTIN_MAX is set to 3, one past WORLD_2, and EVENT_WORLD
	/// sits far above at 10000.
	/// </summary>
	public enum WORLD_ID
	{
		UNKNOWN,
		WORLD_1 = 1,
		WORLD_2,
		BUILTIN_MAX = 3,
		EVENT_WORLD = 10000
	}

	/// <summary>
	/// Built-in areas run from 0 to 8 in declaration order, and BUILTIN_MAX 9 is one past Velta.
	/// getAreaID turns an index into an ID by adding one. The event-only entries jump to 10000 and
	/// 10007.
	/// </summary>
	public enum AREA_INDEX
	{
		UNKNOWN = -1,
		Torricca,
		Wilitna,
		Laridon,
		Ivius,
		Psyone,
		Lorenzio,
		orlandi,
		Ayu_Tara,
		Velta,
		BUILTIN_MAX = 9,
		ChroMagV = 10000,
		MaterialArea = 10007
	}

	public enum PROGRESS
	{
		LOCKED,
		NEW,
		NORMAL,
		JUST_CLEARD,
		CLEARD
	}

	public enum CONTEST_INDEX
	{
		None,
		ChroMagV,
		Kony,
		AwardGP3,
		Award2016,
		Award2017,
		Award2018_First,
		Award2018_Second,
		EvolFestival
	}

	public enum EVENT_AREA_TYPE
	{
		NONE,
		CMG,
		DIE,
		KONY,
		EVE,
		SACRED_WORLD,
		KILL_REWARD,
		UHG,
		ESTERELLA,
		QUIZ_POINT,
		MARELESS_REVERIE
	}

	/// <summary>
	/// Positive values are counted limits such as CONTINUE_CNT, while the deck restrictions use
	/// negative codes from -100 downward.
	/// </summary>
	public enum LIMIT_QUEST_TYPE
	{
		ATTR_CNT = -100,
		DECK_COST = -101,
		DECK_CARD_CNT = -102,
		NONE = 0,
		CONTINUE_CNT = 1
	}

	/// <summary>
	/// GetAttrDamageRate maps GOOD, NORMAL and BAD to 1.5, 1 and 0.5, the same figures as
	/// AISHOU_GOOD, AISHOU_NORMAL and AISHOU_BAD.
	/// </summary>
	public enum ATTR_EFFECTIVITY
	{
		GOOD = 0,
		NORMAL = 1,
		BAD = 2
	}

	public enum STAGE_ICON_ANIM_TYPE
	{
		NOCLEAR_FLOAT_SHADOW,
		ALWAYS_NOMOVE,
		ALWAYS_FLOAT_SHADOW,
		ALWAYS_FLOAT,
		NONE_NUMBER
	}

	/// <summary>
	/// Members count up from NONE at 0 in declaration order, so inserting a member shifts every
	/// later value. COMPLETE is fixed at 33, which is also the number EX_1_07_OPEN gets implicitly.
	/// The aliases below reuse numbers of earlier members rather than adding new ones.
	/// </summary>
	public enum TUTORIAL_ID
	{
		NONE,
		DUMMY_01,
		DUMMY_02,
		DUMMY_03,
		DUMMY_04,
		DUMMY_05,
		DUMMY_06,
		DUMMY_07,
		CHOOSE_FIRST_CARD,
		AREA_OPEN,
		AREA,
		HELPER_SELECT,
		BATTLE_1,
		DUMMY_13,
		DUMMY_14,
		DUMMY_15,
		CARD_OPEN,
		CARD_1,
		CARD_2,
		CARD_DECK,
		CARD_POWERUP,
		CARD_SALE,
		FRIEND_OPEN,
		FRIEND,
		CARD_EVOL_OPEN,
		CARD_EVOL_1,
		CARD_EVOL_2,
		TOURNAMENT_OPEN,
		TOURNAMENT,
		TOURNAMENT_CLEAR,
		EVENT_BOSS,
		EVENT_BOSS_BATTLE,
		EVENT_WIZ_CAT,
		EX_1_07_OPEN,
		EX_1_07_CLEAR,
		EX_1_10_OPEN,
		EX_1_10_CLEAR,
		EX_2_OPEN,
		EX_2_04_OPEN,
		EX_2_04_CLEAR,
		EX_2_07_OPEN,
		EX_2_07_CLEAR,
		EX_2_10_OPEN,
		EX_2_10_BOSS,
		EX_2_10_CLEAR,
		EX_3_OPEN,
		EX_3_02_CLEAR,
		EX_3_03_CLEAR,
		EX_3_05_CLEAR,
		EX_3_06_BOSS,
		EX_3_06_CLEAR,
		EX_3_09_CLEAR,
		EX_3_10_BOSS,
		EX_3_13_CLEAR,
		EX_3_14_BOSS,
		EX_3_14_CLEAR,
		EX_3_15_BOSS,
		EX_3_15_CLEAR,
		EX_4_OPEN,
		EX_4_03_CLEAR,
		EX_4_04_CLEAR,
		EX_4_07_CLEAR,
		EX_4_08_BOSS_BEFORE,
		EX_4_08_BOSS_AFTER,
		EX_4_08_CLEAR,
		EX_4_10_CLEAR,
		EX_4_11_BOSS_BEFORE,
		EX_4_11_BOSS_AFTER,
		EX_4_11_CLEAR,
		EX_4_13_CLEAR,
		EX_4_14_BOSS_BEFORE,
		EX_4_14_BOSS_AFTER,
		EX_4_14_CLEAR,
		EX_4_15_BOSS_BEFORE,
		EX_4_15_BOSS_AFTER,
		EX_4_15_CLEAR,
		EX_5_OPEN,
		EX_5_01_BOSS_BEFORE,
		EX_5_01_BOSS_AFTER,
		EX_5_01_CLEAR,
		EX_5_03_CLEAR,
		EX_5_05_CLEAR,
		EX_5_06_BOSS_AFTER,
		EX_5_07_03_BOSS_AFTER,
		EX_5_07_04_BOSS_AFTER,
		EX_5_07_CLEAR,
		EX_5_08_BOSS_AFTER,
		EX_5_08_CLEAR,
		EX_5_09_BOSS_BEFORE,
		EX_5_09_BOSS_AFTER,
		EX_5_09_CLEAR,
		EX_5_10_BOSS_BEFORE,
		EX_5_10_BOSS_AFTER,
		EX_5_10_CLEAR,
		EX_5_12_CLEAR,
		EX_5_13_CLEAR,
		EX_5_14_BOSS_BEFORE,
		EX_5_14_BOSS_AFTER,
		EX_5_15_START,
		EX_5_15_BOSS_BEFORE,
		EX_5_15_BOSS_AFTER,
		EX_5_15_CLEAR,
		EX_6_00_OPEN,
		EX_6_01_START,
		EX_6_02_START,
		EX_6_03_CLEAR,
		EX_6_06_START,
		EX_6_06_CLEAR,
		EX_6_07_START,
		EX_6_07_01_START,
		EX_6_07_04_START,
		EX_6_07_BOSS_BEFORE,
		EX_6_07_BOSS_AFTER,
		EX_6_08_START,
		EX_6_09_CLEAR,
		EX_6_10_START,
		EX_6_11_CLEAR,
		EX_6_12_START,
		EX_6_12_CLEAR,
		EX_6_13_START,
		EX_6_13_01_START,
		EX_6_13_CLEAR,
		EX_6_14_START,
		EX_6_14_04_START,
		EX_6_14_BOSS_BEFORE,
		EX_6_14_BOSS_AFTER,
		EX_6_15_START,
		EX_6_15_01_START,
		EX_6_15_BOSS_BEFORE,
		EX_6_15_BOSS_AFTER,
		EX_6_15_CLEAR,
		STORY_7_STG00_OPEN,
		STORY_7_STG03_START,
		STORY_7_STG05_START,
		STORY_7_STG05_04_START,
		STORY_7_STG05_04_BOSS_BEFORE,
		STORY_7_STG05_04_BOSS_AFTER,
		STORY_7_STG06_START,
		STORY_7_STG08_START,
		STORY_7_STG10_START,
		STORY_7_STG10_04_BOSS_BEFORE,
		STORY_7_STG10_04_BOSS_AFTER,
		STORY_7_STG11_START,
		STORY_7_STG12_START,
		STORY_7_STG12_CLEAR,
		STORY_7_STG13_START,
		STORY_7_STG15_START,
		STORY_7_STG15_04_BOSS_BEFORE,
		STORY_7_STG15_04_BOSS_AFTER,
		STORY_7_STG15_END,
		STORY_8_STG00_OPEN,
		STORY_8_STG01_START,
		STORY_8_STG02_CLEAR,
		STORY_8_STG04_CLEAR,
		STORY_8_STG05_04_START,
		STORY_8_STG05_04_BOSS_BEFORE,
		STORY_8_STG05_04_BOSS_AFTER,
		STORY_8_STG06_START,
		STORY_8_STG09_CLEAR,
		STORY_8_STG10_START,
		STORY_8_STG10_04_BOSS_BEFORE,
		STORY_8_STG10_04_BOSS_AFTER,
		STORY_8_STG10_CLEAR,
		STORY_8_STG12_CLEAR,
		STORY_8_STG13_START,
		STORY_8_STG13_CLEAR,
		STORY_8_STG14_START,
		STORY_8_STG14_CLEAR,
		STORY_8_STG15_START,
		STORY_8_STG15_04_BOSS_BEFORE,
		STORY_8_STG15_04_BOSS_AFTER,
		STORY_8_STG15_END,
		/// <summary>
		/// MAX gets the number after STORY_8_STG15_END, one past the last real step.
		/// </summary>
		MAX,
		COMPLETE = 33,
		// 別の版の名前
		BATTLE_SKILLAUTO = FRIEND_OPEN,
		// フレンドを閉じるチュートリアルの間: この版でメニューを閉じる大会のチュートリアル (BottomMenuManager.CheckButtonEnableQuest)
		BATTLE_TATE = TOURNAMENT,
		/// <summary>
		/// Like the aliases above, each of these shares its number with the member on the right, so
		/// a value cast back to TUTORIAL_ID may print under either name.
		/// </summary>
		TOWER_END = TOURNAMENT_CLEAR,
		AFTER_GAMECLEAR_TUTORIAL = COMPLETE,
		FIRSTHELPERSELECT = HELPER_SELECT,
		ALL_RELEASE_AREA = COMPLETE,		// 全エリア開放の設定が効くのはチュートリアルを終えてから
		TUTORIAL_32 = EVENT_WIZ_CAT
	}

	// 属性(ATTR_INDEX の並び)
	public enum ELEMENT
	{
		/// <summary>
		/// Each element is tied to its ATTR_INDEX_* const, so the values 0 to 4 can index AISHOU
		/// and ATTR_EFFECTIVITY_CHART directly.
		/// </summary>
		FIRE = ATTR_INDEX_F,
		WATER = ATTR_INDEX_W,
		THUNDER = ATTR_INDEX_T,
		DARK = ATTR_INDEX_D,
		LIGHT = ATTR_INDEX_L
	}

	public enum ATTRIBUTE
	{
		/// <summary>
		/// Holds the same numbers as ELEMENT, so casting between the two enums keeps the attribute.
		/// </summary>
		FIRE = ATTR_INDEX_F,
		WATER = ATTR_INDEX_W,
		THUNDER = ATTR_INDEX_T,
		DARK = ATTR_INDEX_D,
		LIGHT = ATTR_INDEX_L
	}

	// 2人協力のクエスト(QuestData.twMnClQst)
	public enum QUEST_COOP2P
	{
		ALL_PLAYER = 0,
		ONLY2P = 2
	}

	// 会話のみのクエスト(QuestData.onlyTalkFlg)
	public enum QUEST_ONLY_TALK_STATE
	{
		OFF = 0,
		ON = 1
	}

	// かんたんクイズの設定(PlayersStatus.EASY_QUIZ の並び)
	public enum QUIZ_EASY_MODE_CONFIG
	{
		NOT_OPEN = 0,
		OFF = 1,
		ON = 2
	}

	// ダイアログを閉じたボタン
	public enum DIALOG_RESULT
	{
		NO = DialogManager.RESULT_NO,
		YES = DialogManager.RESULT_YES
	}

	// 魔法石を使う種類
	public enum USING_CRYSTAL_TYPE
	{
		PRIVATE_MP = UsingCrystalAction.ACTION_HEAL
	}

	// カード画像の大きさ(画像ファイルの番号の並び)
	public enum CardSizeKind
	{
		SMALL,
		MIDDLE,
		BIG,
		MIDDLE2
	}

	/// <summary>
	/// Single attributes take 0 to 4, the ten pairs 5 to 14, the ten triples 15 to 24, the five
	/// quads 25 to 29 and all five together 30. That gives the 31 combinations counted by MAX, with
	/// one entry per value in the two FILENAME tables. Only 0 to 4 are valid rows or columns of the
	/// attribute charts.
	/// </summary>
	public enum ATTR_INDEX
	{
		NONE = -1,
		F = 0,
		W = 1,
		T = 2,
		D = 3,
		L = 4,
		FW = 5,
		FT = 6,
		WT = 7,
		FD = 8,
		FL = 9,
		WD = 10,
		WL = 11,
		TD = 12,
		TL = 13,
		DL = 14,
		FWT = 15,
		FWD = 16,
		FTD = 17,
		WTD = 18,
		FWL = 19,
		FTL = 20,
		WTL = 21,
		FDL = 22,
		WDL = 23,
		TDL = 24,
		FWTD = 25,
		FWTL = 26,
		FWDL = 27,
		FTDL = 28,
		WTDL = 29,
		FWTDL = 30,
		MAX = 31
	}

	/// <summary>
	/// Numbers rise with rank from C at 1 to L at 11, and IDOL follows at 12. IsLrare and the
	/// RARITY_* consts read these numbers.
	/// </summary>
	public enum RARITY
	{
		NONE,
		C,
		C_PLUS,
		B,
		B_PLUS,
		A,
		A_PLUS,
		S,
		S_PLUS,
		SS,
		SS_PLUS,
		L,
		IDOL		// アイドル(SPスキルは強化後のものがそろって有効)
	}

	/// <summary>
	/// Every member has an explicit number with gaps between them, so an int cast to this enum may
	/// have no named member.
	/// </summary>
	public enum BREED_TYPE
	{
		DRAGON = 0,
		GOD = 1,
		DEVIL = 2,
		ANGEL = 4,
		FIARY = 11,
		DEMI_HUMAN = 13,
		MATERIAL = 19,
		MAGICAL_CREATURE = 20,
		WARRIOR = 21,
		SORCERER = 25,
		ITEM = 26,
		AbCd = 31
	}

	public enum RESET_TYPE
	{
		NONE,
		LV,
		AWAKE
	}

	public enum CARD_RACE
	{
		NONE,
		EVOL,
		AWAKE,
		EXP,
		EXAWAKE,
		BREAKMANAPLUSLIMIT,
		/// <summary>
		/// FRIEND is -1, outside the 0 to 5 range of the other members.
		/// </summary>
		FRIEND = -1		// 別の版のフレンドから貰ったカード (この版のカードには付かない)
	}

	/// <summary>
	/// Numbers follow in order only up to CARD at 4. The rest are fixed at 7 to 10, 100 and 1000.
	/// </summary>
	public enum PRESENT_TYPE
	{
		NONE,
		MONEY,
		CRYSTAL,
		FP,
		CARD,
		EXP = 7,
		COSTUP = 8,
		CARDLIMITUP = 9,
		STAMP = 10,
		RESERVE_EVENT_POINT = 100,
		EVENT_POINT = 1000
	}

	public enum CARD_IMAGE_LIST
	{
		CARD,
		BIG_IMAGE,
		BIG_HIGH,
		MAX
	}

	public enum MISSION_TYPE
	{
		NONE,
		NORMAL,
		EVENT,
		WEEKLY
	}

	/// <summary>
	/// NONE is -1, so TUTORIAL starts at 0 and the others follow as 1 to 6.
	/// </summary>
	public enum GACHA_ID
	{
		NONE = -1,
		TUTORIAL,
		FRIEND,
		CRYSTAL,
		CARD_10,
		EVENT,
		EVENT_10,
		FRIEND_10
	}

	public enum REWARD_DISP_TYPE
	{
		NONE,
		CRYSTAL,
		MATE,
		CARD,
		GOLD,
		EXP,
		COSTUP,
		CARDLIMITUP
	}

	public enum ENEMY_FEATURE
	{
		NONE,
		REGIST_DEATH
	}

	// クエストの種類(QuestRetryData.questType)
	public enum QUEST_TYPE
	{
		MAN = 1,		// 通常クエスト
		DUNGEON = 2,	// イベントダンジョン
		QUICK = 3		// クイッククエスト(もう一度なし)
	}

	/// <summary>
	/// NORMAL starts at 1 and the rest follow as 2 to 5, so 0 has no member.
	/// </summary>
	public enum EVENT_QUEST_TYPE
	{
		NORMAL = 1,
		AREA,
		PORTAL,
		MATERIALAREA,
		TOWER
	}

	/// <summary>
	/// INVALID is -1, so NORMAL is 0, and MAX counts the eight rules from NORMAL through MUSOU.
	/// </summary>
	public enum PVN_EV_RULE
	{
		INVALID = -1,
		NORMAL,
		LIMITED_CARD_NUM,
		TIME_ATTACK,
		LIMITED_DECK_COST,
		HIGH_LEVEL_01,
		HIGH_LEVEL_02,
		HIGH_LEVEL_03,
		MUSOU,
		MAX
	}

	public enum RAID_EVENT_TALK_ID
	{
		NONE = -1,
		FIRST_TALK,
		END_TALK
	}

	public enum USERWARNING_TYPE
	{
		NONE,
		PRECIOUS
	}

	/// <summary>
	/// COMPLETE is -1, below FIRST at 0, so the steps count up from 0 and the finished state lies
	/// outside that range.
	/// </summary>
	public enum RAID_TUTORIAL_ID
	{
		COMPLETE = -1,
		FIRST,
		SELECT_QUEST,
		SELECT_ROOM,
		START_BATTLE,
		BATTLE_INIT,
		BATTLE_PLAYING,
		BATTLE_END,
		BATTLE_END_TALK
	}

	/// <summary>
	/// TURNSTART_ACTION is fixed at 7 and CORRECT_QUIZ_FOR_USE_SKILL at 10, with CPC and
	/// HAGAN_PANIC following as 11 and 12. The numbers 6, 8 and 9 have no member.
	/// </summary>
	public enum EVENT_DUNGEON_PLAY_TYPE
	{
		NONE,
		DIETRICH2,
		AI,
		GATLIN,
		COLLECT_TREASURE_USE_SKILL,
		SYNCHRO_RATE_PANEL,
		TURNSTART_ACTION = 7,
		CORRECT_QUIZ_FOR_USE_SKILL = 10,
		CPC,
		HAGAN_PANIC
	}

	public enum STAGE_TYPE
	{
		NONE,
		DEFULT,
		SPECIAL,
		TALK,
		PICTBOOK,
		ULTIMA,
		ITEM_SHOP
	}

	public enum SUBMISSION_REWARD_TYPE
	{
		NONE,
		CRYSTAL,
		MONEY,
		MATE,
		CARD,
		EXP,
		BOX,
		COST,
		E_POINT
	}

	public enum SUBMISSION_MODE
	{
		NORMAL,
		SUBMISSION_TASK,
		SUBMISSION_REWARD
	}

	public enum STAGE_ICON_TYPE
	{
		NORMAL,
		TRIAL,
		BOSS,
		TUTORIAL_BOSS,
		SECRET
	}

	public enum STAGE_ICON_SIZE
	{
		_72x86,
		_128x128,
		_79x86
	}

	public enum STAGE_SMSTATE
	{
		UNCOMPLETED,
		JUST_COMPLETED,
		COMPLETED
	}

	public const string QUIZDATA_ATTRBIT_MIN_VERSION = "1.8.8";

	/// <summary>
	/// This is a three-attribute numbering: F, W and T take 0 to 2, and their combinations take 3
	/// to 6. It agrees with ATTR_INDEX only for 0 to 2. Above that, the same number names a
	/// different set; for example 3 is FW here but D in ATTR_INDEX.
	/// </summary>
	public const int ATTR_F = 0;

	public const int ATTR_W = 1;

	public const int ATTR_T = 2;

	public const int ATTR_FW = 3;

	public const int ATTR_FT = 4;

	public const int ATTR_WT = 5;

	public const int ATTR_FWT = 6;

	/// <summary>
	/// -1 is the value that GetAttrEffectivity checks for on either side and treats as no
	/// attribute.
	/// </summary>
	public const int ATTR_NONE = -1;

	public const int ATTR_INVALID = -99999;

	/// <summary>
	/// These are the single-attribute indexes. ELEMENT, ATTRIBUTE and the later DARK and LIGHT
	/// consts take their values from here.
	/// </summary>
	public const int ATTR_INDEX_F = 0;

	public const int ATTR_INDEX_W = 1;

	public const int ATTR_INDEX_T = 2;

	public const int ATTR_INDEX_D = 3;

	public const int ATTR_INDEX_L = 4;

	/// <summary>
	/// These are bit flags with attribute i at bit 1 &lt;&lt; i, so F is 1 and L is 16. A
	/// combination is the OR of its parts, as in FW = 1 | 2 = 3 and FWTDL = 1 | 2 | 4 | 8 | 16 =
	/// 31.
	/// </summary>
	public const int CARD_ATTR_BIT_NONE = 0;

	public const int CARD_ATTR_BIT_F = 1;

	public const int CARD_ATTR_BIT_W = 2;

	public const int CARD_ATTR_BIT_T = 4;

	public const int CARD_ATTR_BIT_D = 8;

	public const int CARD_ATTR_BIT_L = 16;

	public const int CARD_ATTR_BIT_FW = 3;

	public const int CARD_ATTR_BIT_FT = 5;

	public const int CARD_ATTR_BIT_WT = 6;

	public const int CARD_ATTR_BIT_FD = 9;

	public const int CARD_ATTR_BIT_FL = 17;

	public const int CARD_ATTR_BIT_WD = 10;

	public const int CARD_ATTR_BIT_WL = 18;

	public const int CARD_ATTR_BIT_TD = 12;

	public const int CARD_ATTR_BIT_TL = 20;

	public const int CARD_ATTR_BIT_FWT = 7;

	public const int CARD_ATTR_BIT_FWTD = 15;

	public const int CARD_ATTR_BIT_FWTL = 23;

	public const int CARD_ATTR_BIT_FWTDL = 31;

	/// <summary>
	/// 65535 has the low 16 bits set, so it covers the five attribute bits and every higher bit up
	/// to 15.
	/// </summary>
	public const int CARD_ATTR_BIT_ALL = 65535;

	/// <summary>
	/// These equal the cells of AISHOU and the results of GetAttrDamageRate for GOOD, NORMAL and
	/// BAD.
	/// </summary>
	public const float AISHOU_GOOD = 1.5f;

	public const float AISHOU_NORMAL = 1f;

	public const float AISHOU_BAD = 0.5f;

	/// <summary>
	/// These bound three gacha ID ranges, 100 to 199, 200 to 299 and 1000 to 1999, which do not
	/// overlap.
	/// </summary>
	public const int MULTI_EVENT_GACHA_ID_TOP = 100;

	public const int MULTI_EVENT_GACHA_ID_BOTTOM = 199;

	public const int MULTI_EVENT_POINT_GACHA_ID_TOP = 200;

	public const int MULTI_EVENT_POINT_GACHA_ID_BOTTOM = 299;

	public const int MULTI_EVENT_GACHA_ID_TOP_EXPAND = 1000;

	public const int MULTI_EVENT_GACHA_ID_BOTTOM_EXPAND = 1999;

	public const int GACHA_TYPE_SINGLE = 1;

	public const int GACHA_TYPE_10LEN = 10;

	public const int PVN_INVALID_EVENT_QUEST_ID = 0;

	public const int PVN_INVALID_PVN_RANK = 0;

	public const int STAGE_ID_EVENT = 998;

	public const int STAGE_ID_PVN = 999;

	/// <summary>
	/// Each ten-draw cost is ten times its single counterpart where one exists: 200 against 2000
	/// for mate, and 5 against 50 for event draws.
	/// </summary>
	public const int GACHA_EXEC_COST_MATE = 200;

	public const int GACHA_EXEC_COST_MATE_10 = 2000;

	public const int GACHA_EXEC_COST_CRYSTAL = 5;

	public const int GACHA_EXEC_COST_CARD_10 = 50;

	public const int GACHA_EXEC_COST_EVENT = 5;

	public const int GACHA_EXEC_COST_EVENT_10LEN = 50;

	public const int USER_NAME_LENGTH_MAX = 10;

	public const int INVITE_COSE_LENGTH_MAX = 8;

	public const int PROFILE_COMMENT_LENGTH_MAX = 40;

	public const int FRIEND_MESSAGE_LENGTH_MAX = 512;

	public const int ADVANCED_EMAIL_LENGTH_MAX = 50;

	public const int ADVANCED_ANSWER_LENGTH_MAX = 50;

	public const int ADVANCED_PASSWORD_LENGTH_MAX = 16;

	public const int ADVANCED_PASSWORD_LENGTH_MIN = 6;

	// 保護者の暗証番号の桁数
	public const int USER_PASSWORD_LENGTH = 4;

	// 課金ストッパー(ConfigStatus_STOPPER)がONの値
	public const int StopperState_ON = 1;

	public const int CLEAR_DECK_MAX_LENGTH = 50;

	public const int MANAELEMENT_CARDID = 3714;

	public const float ANIAMTION_DEFAULT_SAMPLE_FRAME_RATE = 30f;

	/// <summary>
	/// Each status flag is one bit, from 1 up to 4096, so several can be combined in one int and
	/// tested with &amp;. STATUS_BIT_ALL is int.MaxValue, which sets every bit except the sign bit.
	/// </summary>
	public const int STATUS_BIT_WEAKENATTR = 1;

	public const int STATUS_BIT_STUN = 2;

	public const int STATUS_BIT_SKILLSTUN = 4;

	public const int STATUS_BIT_POISON = 8;

	public const int STATUS_BIT_DEATHSEND = 16;

	public const int STATUS_BIT_ANSWER_SKILLSTUN = 32;

	public const int STATUS_BIT_CURSE = 64;

	public const int STATUS_BIT_ZOMBI = 128;

	public const int STATUS_BIT_CONFUSE = 256;

	public const int STATUS_BIT_INVERSE_ATTR = 512;

	public const int STATUS_BIT_FEAR = 1024;

	public const int STATUS_BIT_FEAR_SKILLSTUN = 2048;

	public const int STATUS_BIT_FEAR_ANSWER_SKILLSTUN = 4096;

	public const int STATUS_BIT_ALL = int.MaxValue;

	/// <summary>
	/// Each enemy dispel flag is one bit, from 1 to 131072. DISPEL_ENEMY_STATUS_BIT_ALL, at
	/// int.MaxValue, selects all of them at once.
	/// </summary>
	public const int DISPEL_ENEMY_STATUS_BIT_GUARD = 1;

	public const int DISPEL_ENEMY_STATUS_BIT_ATTACKCOUNTER = 2;

	public const int DISPEL_ENEMY_STATUS_BIT_SKILLCOUNTER = 4;

	public const int DISPEL_ENEMY_STATUS_BIT_CHARGEUP = 8;

	public const int DISPEL_ENEMY_STATUS_BIT_DAMAGEBLOCK = 16;

	public const int DISPEL_ENEMY_STATUS_BIT_ATTACKCOUNTERTOAI = 32;

	public const int DISPEL_ENEMY_STATUS_BIT_SKILLCOUNTERTOAI = 64;

	public const int DISPEL_ENEMY_STATUS_BIT_ABSOLUTEDEFENSE = 128;

	public const int DISPEL_ENEMY_STATUS_BIT_ATTACKCOUNTER_MULTI = 256;

	public const int DISPEL_ENEMY_STATUS_BIT_DEATHWARRANT = 512;

	public const int DISPEL_ENEMY_STATUS_BIT_POWERUP = 1024;

	public const int DISPEL_ENEMY_STATUS_BIT_ATTRIBUTEABSORPTION = 2048;

	public const int DISPEL_ENEMY_STATUS_BIT_ACCUMULATEBLOCK = 4096;

	public const int DISPEL_ENEMY_STATUS_BIT_ABSOLUTELAYERBLOCK = 8192;

	public const int DISPEL_ENEMY_STATUS_BIT_PROVOCATION = 16384;

	public const int DISPEL_ENEMY_STATUS_BIT_ABSOLUTEGOLDDEFENSE = 32768;

	public const int DISPEL_ENEMY_STATUS_BIT_ESCAPE = 65536;

	public const int DISPEL_ENEMY_STATUS_BIT_ATTRINCREASEGUARD = 131072;

	public const int DISPEL_ENEMY_STATUS_BIT_ALL = int.MaxValue;

	/// <summary>
	/// Player dispel flags use their own bit space, separate from the enemy flags. The same number,
	/// such as 1 for GUARD, means a different status depending on which side it applies to.
	/// </summary>
	public const int DISPEL_PLAYER_STATUS_BIT_GUARD = 1;

	public const int DISPEL_PLAYER_STATUS_BIT_PROVOKING = 2;

	public const int DISPEL_PLAYER_STATUS_BIT_PARTYATFILED = 4;

	public const int DISPEL_PLAYER_STATUS_BIT_ATTACKBOOST = 8;

	public const int DISPEL_PLAYER_STATUS_BIT_REGENERATION = 16;

	public const int DISPEL_PLAYER_STATUS_BIT_RERAISE = 32;

	public const int DISPEL_PLAYER_STATUS_BIT_ATTACKREFLECTION = 64;

	public const int DISPEL_PLAYER_STATUS_BIT_SKILLREFLECTION = 128;

	public const int DISPEL_PLAYER_STATUS_BIT_POWERUP = 256;

	public const int DISPEL_PLAYER_STATUS_BIT_STATUSGUARD = 512;

	public const int DISPEL_ENEMY_STATUS_BIT_AWAKEDAMAGEBLOCK = 1024;

	public const int DISPEL_PLAYER_STATUS_BIT_BERSERK = 2048;

	public const int DISPEL_PLAYER_STATUS_BIT_SPSUPPORT = 4096;

	public const int DISPEL_PLAYER_STATUS_BIT_ABSOLUTEGUARD = 8192;

	public const int DISPEL_PLAYER_STATUS_BIT_AWAKEDAMAGEBLOCK_SUPER = 16384;

	public const int DISPEL_PLAYER_STATUS_BIT_GAMBLECRITICAL = 32768;

	public const int DISPEL_PLAYER_STATUS_BIT_SKILLSTOCK = 65536;

	public const int DISPEL_PLAYER_STATUS_BIT_EVASION = 131072;

	public const int DISPEL_PLAYER_STATUS_BIT_MULTIPLEQUIZ = 262144;

	public const int DISPEL_PLAYER_STATUS_BIT_MORALEENHANCE = 524288;

	public const int DISPEL_PLAYER_STATUS_BIT_ASDAMAGEENHANCE = 1048576;

	public const int DISPEL_PLAYER_STATUS_BIT_COUNTSTOP = 2097152;

	public const int DISPEL_PLAYER_STATUS_BIT_AWAKECRITICALUP = 4194304;

	public const int DISPEL_PLAYER_STATUS_BIT_KILLENEMYATTACKBOOST = 8388608;

	public const int DISPEL_PLAYER_STATUS_BIT_ALL = int.MaxValue;

	public const float STATUS_EFFECT_DISPLAY_OFFSET_Z = -25f;

	public const int CHEAT_PARAM_THREASHOLD = 5000;

	public const int DECK_NAME_LENGTH_MAX = 12;

	public const int RAID_STUN_UP_POINT = 1;

	public const float PANEL_WINDOW_POSITION_HIDE = -450f;

	public const float PANEL_WINDOW_POSITION_LINEMUTCHING_END = -510f;

	public const float TIMEATTACK_SCORE_LIMIT = 5999.99f;

	public const float OVERKILL_SCORE_LIMIT = 9999999f;

	public const int COLLECT_COINS_SCORE_LIMIT = 9999999;

	/// <summary>
	/// Rows are the attacker's index and columns the defender's, both 0 to 4 in ATTR_INDEX order.
	/// Each cell holds the multiplier that GetAttrDamageRate gives for that pair; for example, row
	/// 0, column 2 is 1.5.
	/// </summary>
	public static readonly float[,] AISHOU = new float[5, 5]
	{
		{ 1f, 0.5f, 1.5f, 1f, 1f },
		{ 1.5f, 1f, 0.5f, 1f, 1f },
		{ 0.5f, 1.5f, 1f, 1f, 1f },
		{ 1f, 1f, 1f, 1f, 1.5f },
		{ 1f, 1f, 1f, 1.5f, 1f }
	};

	public static readonly int STAGE_ID_EVENT_DEFENCE = 997;

	/// <summary>
	/// Has 31 entries, one for each ATTR_INDEX value from F at 0 to FWTDL at 30. Any index outside
	/// 0 to 30, including NONE at -1, throws IndexOutOfRangeException.
	/// </summary>
	public static readonly string[] GENRE_FILENAME = new string[31]
	{
		"3", "1", "4", "2", "5", "6", "7", "8", "8", "8",
		"8", "8", "8", "8", "7", "16", "16", "16", "16", "16",
		"16", "16", "16", "16", "16", "16", "16", "16", "16", "16",
		"7"
	};

	/// <summary>
	/// Has the same length and contents as GENRE_FILENAME and is indexed the same way.
	/// </summary>
	public static readonly string[] WEAKEN_ATTRIBUTE_FILENAME = new string[31]
	{
		"3", "1", "4", "2", "5", "6", "7", "8", "8", "8",
		"8", "8", "8", "8", "7", "16", "16", "16", "16", "16",
		"16", "16", "16", "16", "16", "16", "16", "16", "16", "16",
		"7"
	};

	/// <summary>
	/// Read only through GetAttrEffectivity, with rows for the attacker and columns for the
	/// defender. F is GOOD against T, W against F, and T against W, and each reverse pairing is
	/// BAD. D and L are GOOD against each other, and every other cell is NORMAL.
	/// </summary>
	private static readonly ATTR_EFFECTIVITY[,] ATTR_EFFECTIVITY_CHART = new ATTR_EFFECTIVITY[5, 5]
	{
		{
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.BAD,
			ATTR_EFFECTIVITY.GOOD,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL
		},
		{
			ATTR_EFFECTIVITY.GOOD,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.BAD,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL
		},
		{
			ATTR_EFFECTIVITY.BAD,
			ATTR_EFFECTIVITY.GOOD,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL
		},
		{
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.GOOD
		},
		{
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.NORMAL,
			ATTR_EFFECTIVITY.GOOD,
			ATTR_EFFECTIVITY.NORMAL
		}
	};

	public static readonly string NEWLINE_JSON = "@@";

	/// <summary>
	/// NEWLINE_STR and NEWLINE_CHAR both hold a single line feed, as a string and as a char.
	/// </summary>
	public static readonly string NEWLINE_STR = "\n";

	public static readonly char NEWLINE_CHAR = '\n';

	public const int QUEST_DISPLAY_MODE_MAX = 3;

	/// <summary>
	/// The retry limits are bit flags, 1, 2, 4 and 8, so several can be ORed into one int.
	/// </summary>
	public const int RETRY_LIMIT_RESULT = 1;

	public const int RETRY_LIMIT_QUEST = 2;

	public const int RETRY_LIMIT_GAMEOVER = 4;

	public const int RETRY_LIMIT_EVENT_RESULT = 8;

	/// <summary>
	/// 33554432 is 1 &lt;&lt; 25, a mask with only bit 25 set; Unity layer masks use one bit per
	/// layer.
	/// </summary>
	public const int LAYER_MASK_CUSTOMUI = 33554432;

	public static readonly string LAYNER_NAME_EXTERNAL_UI_CAERA = "CullBattleOrthoEffect";

	/// <summary>
	/// Returns NORMAL when either side is -1; otherwise it reads the chart cell directly. Other
	/// arguments must lie in 0 to 4, and a combined ATTR_INDEX such as FW at 5 throws
	/// IndexOutOfRangeException. Example: attack 1 (W) against defense 0 (F) reads row 1, column 0
	/// and returns GOOD.
	/// </summary>
	public static ATTR_EFFECTIVITY GetAttrEffectivity(int attackAttr, int defenseAttr)
	{
		// Checking for -1 first keeps the chart lookup from ever using a negative index.
		if (attackAttr == -1 || defenseAttr == -1)
		{
			return ATTR_EFFECTIVITY.NORMAL;
		}
		return ATTR_EFFECTIVITY_CHART[attackAttr, defenseAttr];
	}

	/// <summary>
	/// Turns the effectivity for the pair into a damage multiplier. Because a -1 side yields
	/// NORMAL, a missing attribute always gives 1. Example: attack 0 (F) against defense 1 (W) is
	/// BAD, so the result is 0.5.
	/// </summary>
	public static float GetAttrDamageRate(int attackAttr, int defenseAttr)
	{
		ATTR_EFFECTIVITY attrEffectivity = GetAttrEffectivity(attackAttr, defenseAttr);
		switch (attrEffectivity)
		{
		case ATTR_EFFECTIVITY.GOOD:
			return 1.5f;
		case ATTR_EFFECTIVITY.BAD:
			return 0.5f;
		default:
			return 1f;
		}
	}

	/// <summary>
	/// Casts any int to RARITY without a range check and returns true only for 11, the value of L.
	/// IDOL at 12 and numbers outside the enum return false.
	/// </summary>
	public static bool IsLrare(int _rarity)
	{
		return RARITY.L == (RARITY)_rarity;
	}

	// 属性(Utils の名前)
	public const int FIRE = ATTR_F;
	public const int WATER = ATTR_W;
	public const int THUNDER = ATTR_T;
	/// <summary>
	/// DARK and LIGHT come from the ATTR_INDEX_* numbering rather than ATTR_*. That makes DARK 3,
	/// the same number as FIRE_WATER, and LIGHT 4, the same as FIRE_THUNDER.
	/// </summary>
	public const int DARK = ATTR_INDEX_D;
	public const int LIGHT = ATTR_INDEX_L;
	public const int NONE_ATTR = ATTR_NONE;
	public const int FIRE_WATER = ATTR_FW;
	public const int FIRE_THUNDER = ATTR_FT;
	public const int WATER_THUNDER = ATTR_WT;
	public const int ALL_ATTR = ATTR_FWT;
	/// <summary>
	/// These are the single-attribute bits, 1 to 16, for testing against the CARD_ATTR_BIT_* masks
	/// with &amp;.
	/// </summary>
	public const int FIRE_BIT = CARD_ATTR_BIT_F;
	public const int WATER_BIT = CARD_ATTR_BIT_W;
	public const int THUNDER_BIT = CARD_ATTR_BIT_T;
	public const int DARK_BIT = CARD_ATTR_BIT_D;
	public const int LIGHT_BIT = CARD_ATTR_BIT_L;

	// 強化の付与色(属性の色)
	public const int POWERUP_APPEND_COLOR_TYPE_FIRE = ATTR_F;
	public const int POWERUP_APPEND_COLOR_TYPE_WATER = ATTR_W;
	public const int POWERUP_APPEND_COLOR_TYPE_THUNDER = ATTR_T;

	// レアリティ(Utils の名前)
	public const int RARITY_C = (int)RARITY.C;
	/// <summary>
	/// These rarity consts copy their RARITY members' numbers, so RARITY_C is 1 and RARITY_LEGEND
	/// is 11. Reordering the enum changes all of them.
	/// </summary>
	public const int RARITY_CP = (int)RARITY.C_PLUS;
	public const int RARITY_B = (int)RARITY.B;
	public const int RARITY_BP = (int)RARITY.B_PLUS;
	public const int RARITY_A = (int)RARITY.A;
	public const int RARITY_AP = (int)RARITY.A_PLUS;
	public const int RARITY_S = (int)RARITY.S;
	public const int RARITY_SP = (int)RARITY.S_PLUS;
	public const int RARITY_SS = (int)RARITY.SS;
	public const int RARITY_SSP = (int)RARITY.SS_PLUS;
	public const int RARITY_LEGEND = (int)RARITY.L;

	// スキルの値の種類
	public const int PERCENT = SkillData.PARAM_PERCENT;
	public const int DIRECT_VALUE = SkillData.PARAM_VALUE;

	public const int NUMERAL_ZERO = 0;

	/// <summary>
	/// Overload for a typed rarity. It is true only for L and gives the same result as the int
	/// version for the same value.
	/// </summary>
	public static bool IsLrare(RARITY _rarity)
	{
		return RARITY.L == _rarity;
	}

	/// <summary>
	/// Returns 9, the same number as AREA_INDEX.BUILTIN_MAX and as getAreaID(Velta).
	/// </summary>
	public static int getNewestArea()
	{
		return 9;
	}

	/// <summary>
	/// Adds one to the index, so Torricca at 0 gives ID 1, Velta at 8 gives 9, and UNKNOWN at -1
	/// gives 0. Event entries follow the same rule, so ChroMagV at 10000 gives 10001.
	/// </summary>
	public static int getAreaID(AREA_INDEX idx)
	{
		return (int)(idx + 1);
	}

	/// <summary>
	/// Returns true only for 6 and 7, the numbers of CONTEST_INDEX.Award2018_First and
	/// Award2018_Second. Every other id, including those of earlier awards, gives false.
	/// </summary>
	public static bool IsAward2018(int contestId)
	{
		if (contestId == 6)
		{
			return true;
		}
		if (contestId == 7)
		{
			return true;
		}
		return false;
	}
}
