/*
 * Holds one card's data as fields, fills them from a JSONObject through json2CardData or
 * json2CardDataWithId (both hand off to json2CardBody), and writes most of them back with
 * CardDataToJson. JSON key names live in static, non-readonly strings. changeVariableName swaps
 * them to short keys whenever isShortJsonVersion() is true, so the key set is shared by every
 * instance and must be switched before any field is read or written. Rarity, attribute, sub
 * attribute and the special skill can be overridden for a while through the Prepare/Reset
 * temporary methods, which the charge fields also feed; getters such as rarity, attr and
 * spSkillData return the override when one is set. Textures are kept per size slot and the old one
 * is handed to Utils.DestroyTexture on replacement, while SetCardData and SetCardRefelence copy
 * values or share references from another instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/**
 *  カードの情報を格納するクラス
 */
public class CardData : AbstractData
{
	/**
	 * 属性 (attr の値)
	 */
	public enum Attribute
	{
		/// <summary>
		/// NONE is -1, the same value the temporary attribute fields use for "no override". The
		/// others count up from 0, so FIRE through LIGHT become bit positions 0 to 4 when used as
		/// attr in GetAttributeBit.
		/// </summary>
		NONE = -1,
		FIRE = 0,
		WATER,
		THUNDER,
		DARK,
		LIGHT,
	}

	/**
	 * 攻撃エフェクトの種類
	 */
	public enum AttackEffectType
	{
		/// <summary>
		/// Stored in m_atkEffectType. json2CardBody and SetAttackEffectType cast a plain int to
		/// this enum without a range check, so any other number is kept as an unnamed enum value.
		/// </summary>
		None = 0,
		Slash
	}

	/**
	 * 進化タイプ（効果演出で使用
	 */
	public enum AwakeEvoType
	{
		/// <summary>
		/// Read from AWAKE_EVO_TYPE by a plain cast. IsAwokeChara counts AwokeToNormal and
		/// AwokeToAwake, the two values that start from the awoke state, as awoken.
		/// </summary>
		Normal = 0,
		NormalToAwake = 1,
		AwokeToNormal = 2,
		AwokeToAwake = 3,
	}

	/**
	 *	入手フラッシュ判定タイプ
	 */
	public enum FlashIconType : int
	{
		/// <summary>
		/// Parsed from FLASH_ICON_TYPE by an int cast; it is None when the key is absent.
		/// </summary>
		None = 0
		,Present = 1
	}
	//==========================================================================
	//                              Keys
	//==========================================================================
	public static string ID = 					"id";
	/// <summary>
	/// These key strings are static and writable. changeVariableName overwrites many of them with
	/// the short keys below, and because the whole class shares them, every CardData uses the new
	/// keys from then on; nothing here switches them back. Keys it does not touch, such as EVOL_NOW
	/// or RESET_CARD_TYPE, keep their long text in both modes.
	/// </summary>
	public static string CARDID =							"cardId";
	public static string NAME =							"name";
	public static string RARITY	 =					"rarity";
	public static string ATTRIBUTE =						"attr";
	public static string SUBATTRIBUTE =						"attrSub";
	public static string GENRE =							"genre";
	public static string RACE =							"race";
	public static string MINATTACK =						"minAttack";
	public static string MAXATTACK =						"maxAttack";
	public static string ATTACKLINE =						"attackLine";
	public static string MINHEALTH =						"minHealth";
	public static string MAXHEALTH =						"maxHealth";
	public static string HEALTHLINE =						"healthLine";
	public static string COST =							"cost";
	public static string PRICE =							"price";
	public static string COMPOEXP =							"compoExp";
	public static string EVOL_NOW =						"evoNow";
	public static string EVOL_MAX =						"evoMax";
	public static string NEXTEVOCARDID =				"nextEvoCardId";
	public static string NEXTEVOCARDRANDOMGROUPID =				"nextEvoCardRandomGroupId";
	public static string NEXTEVOMONEY =				"nextEvoMoney";
	public static string REQUIREDCARDID =					"requiredCardId";
	/// <summary>
	/// json2CardBody reads the numbered keys one by one. CardDataToJson instead builds them as the
	/// unnumbered key plus the slot number, e.g. "requiredCardId" + "1". Both give the same string,
	/// and they still agree after the short-key swap turns them into "ri" + "1".
	/// </summary>
	public static string REQUIREDCARDID_1 =				"requiredCardId1";
	public static string REQUIREDCARDID_2 =				"requiredCardId2";
	public static string REQUIREDCARDID_3 =				"requiredCardId3";
	public static string REQUIREDCARDID_4 =				"requiredCardId4";
	public static string REQUIREDCARDID_5 =				"requiredCardId5";
	public static string REQUIREDCARDID_6 =				"requiredCardId6";
	public static string REQUIREDCARDID_7 =				"requiredCardId7";
	public static string REQUIREDCARDID_8 =				"requiredCardId8";
	public static string REQUIREDCARDIMG =					"requiredCardImg";
	public static string REQUIREDCARDIMG_1 =				"requiredCardImg1";
	public static string REQUIREDCARDIMG_2 =				"requiredCardImg2";
	public static string REQUIREDCARDIMG_3 =				"requiredCardImg3";
	public static string REQUIREDCARDIMG_4 =				"requiredCardImg4";
	public static string REQUIREDCARDIMG_5 =				"requiredCardImg5";
	public static string REQUIREDCARDIMG_6 =				"requiredCardImg6";
	public static string REQUIREDCARDIMG_7 =				"requiredCardImg7";
	public static string REQUIREDCARDIMG_8 =				"requiredCardImg8";
	public static string REQUIREDCARDATTR =				"requiredCardAttr";
	public static string REQUIREDCARDATTR_1 =				"requiredCardAttr1";
	public static string REQUIREDCARDATTR_2 =				"requiredCardAttr2";
	public static string REQUIREDCARDATTR_3 =				"requiredCardAttr3";
	public static string REQUIREDCARDATTR_4 =				"requiredCardAttr4";
	public static string REQUIREDCARDATTR_5 =				"requiredCardAttr5";
	public static string REQUIREDCARDATTR_6 =				"requiredCardAttr6";
	public static string REQUIREDCARDATTR_7 =				"requiredCardAttr7";
	public static string REQUIREDCARDATTR_8 =				"requiredCardAttr8";
	/// <summary>
	/// Unlike the other required-card keys, the sub-attribute keys have no short counterpart, and
	/// changeVariableName leaves them unchanged.
	/// </summary>
	public static string REQUIREDCARDSUBATTR =				"rcats";
	public static string REQUIREDCARDSUBATTR_1 =			"rcats1";
	public static string REQUIREDCARDSUBATTR_2 =			"rcats2";
	public static string REQUIREDCARDSUBATTR_3 =			"rcats3";
	public static string REQUIREDCARDSUBATTR_4 =			"rcats4";
	public static string REQUIREDCARDSUBATTR_5 =			"rcats5";
	public static string REQUIREDCARDSUBATTR_6 =			"rcats6";
	public static string REQUIREDCARDSUBATTR_7 =			"rcats7";
	public static string REQUIREDCARDSUBATTR_8 =			"rcats8";
	public static string REQUIREDCARDRARELITY =			"requiredCardRarelity";
	public static string REQUIREDCARDRARELITY_1 =			"requiredCardRarelity1";
	public static string REQUIREDCARDRARELITY_2 =			"requiredCardRarelity2";
	public static string REQUIREDCARDRARELITY_3 =			"requiredCardRarelity3";
	public static string REQUIREDCARDRARELITY_4 =			"requiredCardRarelity4";
	public static string REQUIREDCARDRARELITY_5 =			"requiredCardRarelity5";
	public static string REQUIREDCARDRARELITY_6 =			"requiredCardRarelity6";
	public static string REQUIREDCARDRARELITY_7 =			"requiredCardRarelity7";
	public static string REQUIREDCARDRARELITY_8 =			"requiredCardRarelity8";
	public static string ILLUSTRATOR =						"illustrator";
	public static string TEXT =							"text";
	public static string SMALLIMG =						"smallImg";
	public static string MIDDLEIMG =						"middleImg";
	public static string MIDDLEIMG2 =						"middleImg2";
	public static string BIGIMG =							"bigImg";
	public static string BASE_CHARA_ID =			"baseId";
	public static string COMPOCOSTRATIO =	"compoCostRatio";
	public static string BREEDNUM =					"breed";
	public static string BREEDNAME =					"breedName";
	public static string AWAKEPROB =					"awakeProb";
	public static string PLUSSTATUS =					"plus";
	public static string PLUSSTATUSLIMIT =					"pLmt";
	public static string PLUSLIMITTYPE =					"pLT";
	public static string PLUSLIMITVALUE =					"pLV";
	public static string EVAWAKETYPE =					"evat";
	public static string EVAWAKEPROB =					"evap";
	public static string MAXREQEXP =						"maxReqExp";
	/// <summary>
	/// json2CardBody reads these enable flags with GetBool. The answer, special, advanced special
	/// and advanced answer flags default to true when the key is missing; the legend-mode button
	/// flag defaults to false.
	/// </summary>
	public static string ANSWER_SKILL_ENABLE =				"asFlg";
	public static string SPECIAL_SKILL_ENABLE =				"ssFlg";
	public static string ADVANCED_ANSWER_SKILL_ENABLE =				"adasFlg";
	public static string ADVANCED_SPECIAL_SKILL_ENABLE =				"adssUpd";
	public static string LEGEND_MODE_BUTTON_ENABLED =		"adssFlg";
	public static string IS_ADD_SSACTIVE =					"isAdSSActive";
	public static string ATTACK_EFFECT_TYPE =				"attackEffectType";
	public static string VOICE =					"voice";
	public static string CHARAVOICE =					"characterVoice";
	public static string COLLECTIONID =					"cardCollectionId";
	public static string FIRST_APPER_EVENT	="firstAppearEvent";
	public static string IS_SHOW_VOICE_BUTTON ="isShowVoiceButton";
	public static string IS_SHOW_DETAIL_BUTTON ="isShowDetailButton";

	public static string ADVANCED_ATTACKADDITION =			"advAttackAddition";
	public static string ADVANCED_HEALTHADDITION =			"advHealthAddition";
	public static string ADVANCED_COSTBONUS =			"advancedCostBonus";
	public static string EXCEED_AWAKESKILLNUM =				"easn";
	public static string DECOMPOSE_DESTINATION_1 =			"dcd1";
	public static string DECOMPOSE_DESTINATION_2 =			"dcd2";
	public static string DECOMPOSE_DESTINATION_3 =			"dcd3";
	public static string DECOMPOSE_MONEY =					"dcm";
	public static string DECOMPOSE_RANDOM =					"dcr";
	/// <summary>
	/// The two bulk-evolve keys are readonly and never remapped. json2CardBody turns each one into
	/// a bool that is true only when the stored number is exactly 1.
	/// </summary>
	public static readonly string KEY_CAN_BULK_EVOLVE = "bkv";
	public static readonly string KEY_CAN_BULK_EVOLVE_DECOMPO = "bkd";
	public		static string USER_ACTION_WARNING_TYPE =		"userActionWarningType";
	public static string VIEW_CHANGE_FLG =					"viewChangeFlg";
	public static string IS_INFINITE_EVO =					"lpe";
	public static string IS_BRANCH_EVOL =					"bre";
	public static string AWAKE_EVO_TYPE	=					"ltbk";
	public static string NEXT_CARD_CHECK =					"nxCdChk";
	public static string FLASH_ICON_TYPE =					"fIcn";
	/// <summary>
	/// json2CardBody reads the extension effect name and version. CardDataToJson does not write
	/// them and SetCardData does not copy them.
	/// </summary>
	public static string EXTENSION_EFFECT_NAME =			"au";
	public static string EXTENSION_EFFECT_VERSION =			"av";
	public static string RESET_CARD_TYPE			=		"rstMat";

	//==========================================================================
	//                              Minified Keys
	//==========================================================================
	public static readonly string SHORT_KEY_ID =			"a";
	/// <summary>
	/// Used when isShortJsonVersion() is true; changeVariableName copies them over the long keys.
	/// SHORT_KEY_MINATTACK, SHORT_KEY_MINHEALTH and SHORT_KEY_ILLUSTRATOR hold the same text as
	/// their long forms, so those three fields use one key in both modes.
	/// </summary>
	public static readonly string SHORT_KEY_CARDID =				"ag";
	public static readonly string SHORT_KEY_NAME =			"b";
	public static readonly string SHORT_KEY_RARITY =		"c";
	public static readonly string SHORT_KEY_ATTRIBUTE =				"d";
	public static readonly string SHORT_KEY_GENRE =				"e";
	public static readonly string SHORT_KEY_RACE =				"f";
	public static readonly string SHORT_KEY_MINATTACK =				"minAttack";
	public static readonly string SHORT_KEY_MAXATTACK =				"g";
	public static readonly string SHORT_KEY_ATTACKLINE =				"h";
	public static readonly string SHORT_KEY_MINHEALTH =				"minHealth";
	public static readonly string SHORT_KEY_MAXHEALTH =				"i";
	public static readonly string SHORT_KEY_HEALTHLINE =				"j";
	public static readonly string SHORT_KEY_COST =				"k";
	public static readonly string SHORT_KEY_PRICE =				"l";
	public static readonly string SHORT_KEY_COMPOEXP =				"m";
	public static readonly string SHORT_KEY_NEXTEVOCARDID =			"p";
	/// <summary>
	/// This is the short key for NEXTEVOCARDRANDOMGROUPID, so in short mode the random group id is
	/// read from and written to "pr".
	/// </summary>
	public static readonly string SHORT_KEY_NEXTEVOISRANDOM =		"pr";
	public static readonly string SHORT_KEY_NEXTEVOMONEY =			"q";
	public static readonly string SHORT_KEY_REQUIREDCARDID =			"ri";
	/// <summary>
	/// changeVariableName builds the numbered short keys by appending the digit to the unnumbered
	/// short key. That produces the same strings as these constants.
	/// </summary>
	public static readonly string SHORT_KEY_REQUIREDCARDID_1 =		"ri1";
	public static readonly string SHORT_KEY_REQUIREDCARDID_2 =		"ri2";
	public static readonly string SHORT_KEY_REQUIREDCARDID_3 =		"ri3";
	public static readonly string SHORT_KEY_REQUIREDCARDID_4 =		"ri4";
	public static readonly string SHORT_KEY_REQUIREDCARDID_5 =		"ri5";
	public static readonly string SHORT_KEY_REQUIREDCARDID_6 =		"ri6";
	public static readonly string SHORT_KEY_REQUIREDCARDID_7 =		"ri7";
	public static readonly string SHORT_KEY_REQUIREDCARDID_8 =		"ri8";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG =		"rm";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_1 =		"rm1";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_2 =		"rm2";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_3 =		"rm3";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_4 =		"rm4";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_5 =		"rm5";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_6 =		"rm6";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_7 =		"rm7";
	public static readonly string SHORT_KEY_REQUIREDCARDIMG_8 =		"rm8";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR =		"rt";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_1 =	"rt1";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_2 =	"rt2";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_3 =	"rt3";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_4 =	"rt4";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_5 =	"rt5";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_6 =	"rt6";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_7 =	"rt7";
	public static readonly string SHORT_KEY_REQUIREDCARDATTR_8 =	"rt8";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY =		"rr";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_1 =	"rr1";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_2 =	"rr2";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_3 =	"rr3";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_4 =	"rr4";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_5 =	"rr5";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_6 =	"rr6";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_7 =	"rr7";
	public static readonly string SHORT_KEY_REQUIREDCARDRARELITY_8 =	"rr8";
	public static readonly string SHORT_KEY_ILLUSTRATOR =			"illustrator";
	public static readonly string SHORT_KEY_TEXT =			"aa";
	public static readonly string SHORT_KEY_SMALLIMG =		"ab";
	public static readonly string SHORT_KEY_MIDDLEIMG =		"ac";
	public static readonly string SHORT_KEY_MIDDLEIMG2 =	"ad";
	public static readonly string SHORT_KEY_BIGIMG =		"ae";
	public static readonly string SHORT_KEY_BASE_CHARA_ID =	"af";
	public static readonly string SHORT_KEY_COMPOCOSTRATIO ="am";
	public static readonly string SHORT_KEY_MAXREQEXP =		"mre";
	public static readonly string SHORT_KEY_SUBATTRIBUTE =	"bd";
	public static readonly string SHORT_KEY_ATTACK_EFFECT_TYPE =	"s";
	public static readonly string SHORT_KEY_VOICE =	"v";
	/// <summary>
	/// CHARAVOICE is looked up inside the voice dictionary, not on the card object. Its short text
	/// matching SHORT_KEY_NEXTEVOMONEY therefore does not make the two fields read each other's
	/// value.
	/// </summary>
	public static readonly string SHORT_KEY_CHARAVOICE =	"q";
	public static readonly string SHORT_KEY_FIRST_APPER_EVENT = "ape";
	public static readonly string SHORT_KEY_IS_SHOW_VOICE_BUTTON = "vf";
	public static readonly string SHORT_KEY_IS_SHOW_DETAIL_BUTTON = "df";
	public static readonly string SHORT_KEY_USER_ACTION_WARNING_TYPE = "uaw";

	// CardId
	public		int						cardId				= 0;
	public		int							deliveredId			= 0;
	/// <summary>
	/// json2CardBody sets charaId and baseCharaId from the same BASE_CHARA_ID text. charaId is the
	/// string hash of the whole text; baseCharaId is the number after its first five characters.
	/// </summary>
	public		int							charaId				= 0;
	public		int							baseCharaId			= 0;//元のキャラID（進化前がもってるキャラIDでアフターをとるための暫定的措置）
	public		string						name;
	// rarity
	private		int						m_rarity			= 0;
	// attr
	private		int						m_attr				= 0;
	public		int							genre				= 0;
	public		int							race				= 0;
	public		int							minAttack			= 0;
	public		int							maxAttack			= 0;
	public		int							attackLine			= 0;
	public		int							minHealth			= 0;
	public		int							maxHealth			= 0;
	public		int							healthLine			= 0;
	public		int							cost				= 0;
	public		int							price				= 0;
	public		int							compoExp			= 0;
	public		int							breedNum			= 0;
	public		string						breedName;
	public		int							awakeProb			= 0;
	public		int							plusStatus			= 0;
	public		int							plusStatusLimit = 0;//限界突破
	public		int							plusLmtType	= 0;
	public		int							plusLmtValue = 0;
	public		int							evAwakeType			= 0;
	public		int							evAwakeProb			= 0;
	/// <summary>
	/// maxReqExp defaults to -1, not 0, when its key is absent.
	/// </summary>
	public		int							maxReqExp			= 0;
	/// <summary>
	/// Read from RESET_CARD_TYPE, a key that is never shortened. It is not written back by
	/// CardDataToJson.
	/// </summary>
	public		int							resetType   = 0;
	public		bool						canBulkEvolve;
	public		bool						canBulkEvolveDecompo;
	/// <summary>
	/// Sum of currentPlusMana over manaPlusLimitDataList, recomputed at the end of json2CardBody.
	/// It is 0 when that list is null or empty.
	/// </summary>
	public		int							manaPlusLimit		= 0;//マナプラス上限
	private		AttackEffectType			m_atkEffectType		= AttackEffectType.None;
	/// <summary>
	/// Stored AdSS state. IsAdSSActiveFlag may answer differently while a temporary rarity is set,
	/// whereas IsBasisAdSSActiveFlag and IsCopyActionSkill read this field directly.
	/// </summary>
	private		bool						m_isAdSSActive		= false;
	/// <summary>
	/// SetAdSSActiveFlag sets this only on a false-to-true change, and ResetAdSSInvokeEffectFlag
	/// clears it. Together with m_isLegendModeByOtherProc it drives IsNeedInvokeAdSSEffect.
	/// </summary>
	private		bool						m_isNeedInvokeAdSSEffect = false;
	private 	bool						m_isLegendModeByOtherProc = false;
	/// <summary>
	/// answerSkillData returns element 0 of this list, or null when the list is null or empty.
	/// </summary>
	private		SkillData[]					m_answerSkillDataList				= null;
	private		SkillData[]					m_advAnswerSkillDataList			= null;
	/// <summary>
	/// spSkillData returns the base special skill when neither a temporary skill nor an active
	/// advanced skill applies, and its setter writes here.
	/// </summary>
	public		SkillData					m_baseSpSkillData					= null;
	public		SkillData					m_advancedSpSkillData				= null;
	/// <summary>
	/// IsContainAwake and HasExAwakeSupporter search this array by comparing each entry's type with
	/// a SkillData.AwakeType value.
	/// </summary>
	public		SkillData[]					AwakeSkills						= null;	// 覚醒スキル

	public		bool					answerSkillEnabled;
	public		bool					specialSkillEnabled;
	public		bool					advancedSpecialSkillEnabled;
	public		bool					advancedAnswerSkilllEnabled;
	public		string					extensionEffectName				= null;
	public		int						extensionEffectVersion			= 0;
	public		bool					isEnabledLegendModeButton		= false;
	private		SkillData[]					m_advancedStatusSkills				= null;
	public		int						advancedAttackAddition			= 0;
	public		int						advancedHealthAddition			= 0;
	public		int						advancedCostBonus			= 0;
	public		int						exceedAwakeSkillSlotNum			= 0;
	public		SkillData[]					exceedAwakeSkills				= null;	// 超覚醒スキル
	public		int						decomposeDestination1			= 0;
	public		int						decomposeDestination2			= 0;
	public		int						decomposeDestination3			= 0;
	public		int						decomposeMoney					= 0;
	public		int						decomposeRandom					= 0;
	/// <summary>
	/// IsPrecious is true only when this value is exactly 1.
	/// </summary>
	private		int						m_userActionWarningType			= 0;	// ユーザー操作への警告表示をするフラグ
	/// <summary>
	/// json2CardBody overwrites this only when VIEW_CHANGE_FLG is present, so a parse without that
	/// key keeps the earlier value. CardDataToJson writes it as 1 or 0.
	/// </summary>
	public		bool						IsShowChangeView			= false;
	public		int						evoNow							= 0;	//現在進化回数
	public		int						evoMax							= 0;	//最大進化回数
	public		int						nextEvoCardId					= 0;	//次進化カードID
	public		int						nextEvoCardRandomGroupId		= 0;
	public		int						nextEvoMoney					= 0;	//進化コスト
	public		string						illustrator;	//絵師
	public		string						text;	//カードテキスト
	public		string						smallImg;
	public		string						middleImg;
	public		string						middleImg2;
	public		string						bigImg;
	/// <summary>
	/// Not read from JSON; within this class only SetCardData assigns it.
	/// </summary>
	private		string						deletedAt;		// 削除日時
	public		float						compoCostRatio					= 0.0f;		//合成時のコスト消費量補正

	/// <summary>
	/// Each size slot owns its texture. setTextureBySizeType and setSubAttrTexture pass the
	/// previous texture to Utils.DestroyTexture before storing the new one, and ReleaseAllTexture
	/// does this for all five slots. SetCardData and SetCardRefelence copy these references, so two
	/// instances can hold the same Texture2D.
	/// </summary>
	public Texture2D smallTexture = null;
	public Texture2D middleTexture = null;
	public Texture2D middle2Texture = null;
	public Texture2D middleSubAttrTexture = null;
	public Texture2D bigTexture = null;
	// ボイス
	public Dictionary<string, string> voice = null;			// ボイスファイル名情報
	/// <summary>
	/// Taken from the CHARAVOICE entry of voice after the UTF-8 conversion. It is null when voice
	/// is null or lacks that entry.
	/// </summary>
	public string characterVoiceName = null; // キャラ音声のファイル名

	public bool isShowVoiceButton;  // ボイスボタン表示
	// コレクション
	public int collectionId;	// カードのコレクションID
	// 新規取得演出イベント名称
	public string firstAppearEventName;
	public bool isShowDetailButton;	// 詳細ボタン表示
	
	//=============================================
	//===============無限進化カード=================
	public 	bool 						isInfiniteEvoCard = false;	// 無限進化可能フラグ
	//=============================================

	public	List<ManaPlusLimitData>		manaPlusLimitDataList = null;		// マナ限界突破リスト
	/// <summary>
	/// Parsed from "mmInfo" and written back under the same literal key. Like "mmPlus", this key is
	/// outside the short-key swap.
	/// </summary>
	public	ManaPlusLimitTargetData manaPlusLimitTargetData = null;

	/// <summary>
	/// Fixes the length of the five required-card arrays and the write loop in CardDataToJson.
	/// json2CardBody fills exactly eight slots line by line, so changing this constant also
	/// requires changing that code.
	/// </summary>
	private	const	int	REQUIRED_EVOLVE_CARD_MAX	= 8;

	/// <summary>
	/// Index i holds numbered slot i+1; for example, requiredCardIdArray[0] comes from the key
	/// ending in 1. Missing slots read as 0, except sub attributes, which read as -1.
	/// </summary>
	public	int[]						requiredCardIdArray		= new int[REQUIRED_EVOLVE_CARD_MAX];										// 進化時必要カードID（進化用素材カード）
	public	string[]						requiredCardNameArray	= new string[REQUIRED_EVOLVE_CARD_MAX];									// 進化時必要カード画像名（進化用素材カード）
	public	int[]						requiredCardAttrArray	= new int[REQUIRED_EVOLVE_CARD_MAX];										// 進化時必要カード属性（進化用素材カード）
	public	int[]						requiredCardSubAttrArray	= new int[REQUIRED_EVOLVE_CARD_MAX];
	public	int[]						requiredCardRarelityArray	= new int[REQUIRED_EVOLVE_CARD_MAX];										// 進化時必要カードレアリティ（進化用素材カード）

	public 	FlashIconType				flashIconType = FlashIconType.None;		// 入手フラッシュアイコン判定タイプ
	public	GachaCardAdditionData		gachaCardAdditionData = null;	// ガチャカード拡張情報
	public	AwakeEvoType				awakeEvoType = AwakeEvoType.Normal;	// 進化タイプ
	//==========================================================================
	//                              PRIVATE VARS
	//==========================================================================
	private	int	m_subAttr = -1;
	/// <summary>
	/// A non-null m_tmpSpSkillData replaces spSkillData. m_tmpRarity replaces rarity unless it is
	/// 0. m_tmpAttr and m_tmpSubAttr replace attr and the sub attribute unless they are -1. The
	/// PrepareTemporary methods set these fields and the ResetTemporary methods return them to
	/// those sentinels.
	/// </summary>
	private	SkillData	m_tmpSpSkillData = null;
	private	int	m_tmpRarity = 0;
	private	int	m_tmpAttr = -1;
	private	int	m_tmpSubAttr = -1;
	/**
	 *	攻撃エフェクトタイプを取ってくる
	 */
	public AttackEffectType GetAttackEffectType()
	{
		return m_atkEffectType;
	}


	/**
	 *	攻撃エフェクトタイプを設定する
	 */
	public void SetAttackEffectType(int type)
	{
		m_atkEffectType = (AttackEffectType)type;
	}


	/**
	 *	AdSS有効フラグを設定
	 */
	public void	SetAdSSActiveFlag( bool enable )
	{
		// The effect request is raised only on a false-to-true change. If m_isAdSSActive is false,
		// SetAdSSActiveFlag(true) sets it; if the state was already true, or the call disables it,
		// the request becomes false. The request is computed before m_isAdSSActive is overwritten,
		// because the comparison needs the old state.
		m_isNeedInvokeAdSSEffect = enable && !m_isAdSSActive;
		m_isAdSSActive = enable;
	}

	/// <summary>
	/// Clears both sources of IsNeedInvokeAdSSEffect. json2CardBody calls this, so a freshly parsed
	/// card never asks for the effect.
	/// </summary>
	public	void	ResetAdSSInvokeEffectFlag()
	{
		m_isNeedInvokeAdSSEffect = false;
		m_isLegendModeByOtherProc = false;
	}

	/// <summary>
	/// True when SetAdSSActiveFlag saw a rising change or ActivateLegendModeByOtherProc was called
	/// since the last ResetAdSSInvokeEffectFlag.
	/// </summary>
	public	bool	IsNeedInvokeAdSSEffect
	{
		get { return m_isNeedInvokeAdSSEffect || m_isLegendModeByOtherProc; }
	}

	/// <summary>
	/// Direct access to the stored state: setting it raises no effect request, and reading it
	/// ignores the temporary-rarity logic of IsAdSSActiveFlag.
	/// </summary>
	public	bool	IsBasisAdSSActiveFlag
	{
		get { return m_isAdSSActive; }
		set { m_isAdSSActive = value; }
	}

	/// <summary>
	/// Sets a request that stays until ResetAdSSInvokeEffectFlag, whatever m_isAdSSActive holds.
	/// </summary>
	public	void	ActivateLegendModeByOtherProc()
	{
		m_isLegendModeByOtherProc = true;
	}

	/**
	*	カードの回答スキルを取ってくる
	*/
	public SkillData answerSkillData
	{
		get {return m_answerSkillDataList == null || 0 >= m_answerSkillDataList.Length ? null : m_answerSkillDataList[0];}
	}
	public SkillData[] GetAnswerSkillList()
	{
		return m_answerSkillDataList;
	}

	/**
	 *	カードの回答スキルを設定する
	 */
	public void SetAnswerSkillList(SkillData[] skillDataList)
	{
		m_answerSkillDataList = skillDataList;
	}
	
	public SkillData[] GetAdvancedAnswerSkillList()
	{
		return m_advAnswerSkillDataList;
	}
	public void SetAdvancedAnswerSkillList(SkillData[] skillDataList)
	{
		m_advAnswerSkillDataList = skillDataList;
	}

	/// <summary>
	/// Checks only whether an advanced skill is stored, not whether AdSS is active.
	/// </summary>
	public	bool	HasAdvancedSpSkill
	{
		get { return m_advancedSpSkillData != null; }
	}

	public	SkillData[]	GetAdvancedStatusSkills()
	{
		return m_advancedStatusSkills;
	}
	public	void	SetAdvancedStatusSkills( SkillData[] skillDataList )
	{
		m_advancedStatusSkills = skillDataList;
	}
	/**
	 * Precious状態の取得
	 */
	public bool IsPrecious
	{
		get { return this.m_userActionWarningType == 1; }
	}
#region カードデータ操作
	/// <summary> 
	///  Jsonからクラスに値を作成
	/// <summary/>
	///  @param jsonObject gacha_data_Schema.jsonカードと同じ形
	///  @param isMinifySkill スキルを最小化して保持するならtrue
	/// <returns/> None
	public void json2CardData( JSONObject jsonObject , bool isMinifySkill = false )
	{
		// The key swap has to come before any getJson call, because every key read below comes
		// from the shared static strings.
		if(isShortJsonVersion())
		{
			changeVariableName();
		}
		
		cardId 	= getJsonIntField( jsonObject , CARDID, 0);
		json2CardBody(jsonObject,isMinifySkill);
		
	}
	
	/// <summary>
	/// Same as json2CardData except that the id comes from ID instead of CARDID, and the full skill
	/// parser is always used.
	/// </summary>
	public void json2CardDataWithId( JSONObject jsonObject )
	{
		if(isShortJsonVersion())
		{
			changeVariableName();
		}
		cardId 	= getJsonIntField( jsonObject , ID, 0);
		json2CardBody(jsonObject,false);
	}
	
	/// <summary>
	/// Fills every field except cardId from jsonObject. A missing key gives a default (0, -1, true,
	/// or a GameManager value) for most fields. For the skill arrays and skills,
	/// manaPlusLimitDataList, manaPlusLimitTargetData and IsShowChangeView, a missing key keeps
	/// whatever the instance held before, so reusing an instance for another card can leave old
	/// values there.
	/// </summary>
	private void json2CardBody(JSONObject jsonObject, bool isMinifySkill = false)
	{
		name 	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , NAME),false );
		// Example: "card_1203" is longer than 5 characters, so its first five characters are
		// removed, whatever they are, and baseCharaId becomes 1203. A text of 5 or fewer
		// characters leaves baseCharaId unchanged. A longer text whose remainder is not a number
		// sets it to 0, because TryParse writes 0 when it fails.
		string tmpBaseCharaId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , BASE_CHARA_ID), false );
		if (!string.IsNullOrEmpty(tmpBaseCharaId)) {
			if ("card_".Length < tmpBaseCharaId.Length) {
				int.TryParse(tmpBaseCharaId.Remove(0, "card_".Length), out baseCharaId);
			}
		}
		// Hashes the whole converted text, so equal BASE_CHARA_ID texts give equal charaId values;
		// this is not the number parsed into baseCharaId above.
		charaId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, BASE_CHARA_ID), false).GetHashCode();

		m_rarity 				= getJsonIntField( jsonObject , RARITY ,0);
		m_attr 				= getJsonIntField( jsonObject , ATTRIBUTE, 0);
		genre					= getJsonIntField( jsonObject , GENRE, 0);
		race 					= getJsonIntField( jsonObject , RACE ,0);
		minAttack 				= getJsonIntField( jsonObject , MINATTACK ,0);
		maxAttack				= getJsonIntField( jsonObject , MAXATTACK,0);
		attackLine				= getJsonIntField( jsonObject , ATTACKLINE,0);
		minHealth				= getJsonIntField( jsonObject , MINHEALTH,0);
		maxHealth				= getJsonIntField( jsonObject , MAXHEALTH ,0);
		healthLine				= getJsonIntField( jsonObject , HEALTHLINE ,0);
		cost					= getJsonIntField( jsonObject , COST ,0);
		price 					= getJsonIntField( jsonObject , PRICE ,0);
		compoExp				= getJsonIntField( jsonObject , COMPOEXP ,0);
		// maxReqExp and the sub attribute default to -1 when absent, while the other numeric
		// fields above default to 0.
		maxReqExp				= getJsonIntField( jsonObject , MAXREQEXP ,-1);
		m_subAttr				= getJsonIntField( jsonObject , SUBATTRIBUTE, -1 );

		
		resetType			= getJsonIntField( jsonObject , RESET_CARD_TYPE, 0 );

		canBulkEvolve = getJsonIntField(jsonObject, KEY_CAN_BULK_EVOLVE, 0) == 1;
		canBulkEvolveDecompo = getJsonIntField(jsonObject, KEY_CAN_BULK_EVOLVE_DECOMPO, 0) == 1;
		//一括編集JSONから回答スキルを解析
		JSONObject answerObj = jsonObject.GetField(SkillData.ANSWERSKILLS_JSON);
		// The list key takes priority. The single-skill key is read only when the list is absent,
		// and its skill is wrapped in a one-element array so answerSkillData and
		// GetAnswerSkillList behave the same for both formats. If neither key exists, the previous
		// list is kept.
		if (answerObj != null)
		{
			List<SkillData> skillDataList = new List<SkillData>();
			
			foreach (JSONObject skill in answerObj.list)
			{
				SkillData	skillData	= new SkillData();

				// isMinifySkill selects json2SkillMini instead of json2Skill for every skill this
				// method parses.
				if( isMinifySkill )
					skillData.json2SkillMini( skill );
				else
					skillData.json2Skill( skill );

				skillDataList.Add(skillData);
			}
			//回答スキルの変数保持
			m_answerSkillDataList = skillDataList.ToArray();
		}
		else
		{
			//旧データ互換用
			JSONObject skillObj = jsonObject.GetField(SkillData.ANSWERSKILL_JSON);
			if (skillObj != null)
			{
				SkillData	skillData	= new SkillData();

				if( isMinifySkill )
					skillData.json2SkillMini( skillObj );
				else
					skillData.json2Skill( skillObj );
				//回答スキルの変数保持
				m_answerSkillDataList = new SkillData[1]{ skillData };
			}
		}

		//一括編集JSONから上級回答スキルを解析
		{
			// The advanced answer, special, advanced special, status, awake and exceed-awake
			// skills all follow this pattern: they are parsed only when their key exists, and
			// otherwise the previous value stays.
			JSONObject adAnswerObj = jsonObject.GetField(SkillData.ADVANCEDANSWERSKILL_JSON);
			if( adAnswerObj != null )
			{
				List<SkillData> skillDataList = new List<SkillData>();
				
				foreach (JSONObject skill in adAnswerObj.list)
				{
					SkillData	skillData	= new SkillData();
					
					if( isMinifySkill )
						skillData.json2SkillMini( skill );
					else
						skillData.json2Skill( skill );
					
					skillDataList.Add(skillData);
				}
				//上級回答スキルの変数保持
				m_advAnswerSkillDataList = skillDataList.ToArray();
			}
		}

		//一括編集JSONからスペシャルスキルを解析
		{
			JSONObject spSkillObj = jsonObject.GetField( SkillData.SPECIALSKILL_JSON );
			if( spSkillObj != null )
			{
				m_baseSpSkillData = new SkillData();
				
				if( isMinifySkill )
					m_baseSpSkillData.json2SkillMini( spSkillObj );
				else
					m_baseSpSkillData.json2Skill( spSkillObj );
			}
		}

		//一括編集JSONから進化時上級SPスキルを解析
		{
			JSONObject advancedSpSkillObj = jsonObject.GetField( SkillData.ADVANCEDSPECIALSKILL_JSON );
			if( advancedSpSkillObj != null )
			{
				m_advancedSpSkillData = new SkillData();
				
				if( isMinifySkill )
					m_advancedSpSkillData.json2SkillMini( advancedSpSkillObj );
				else
					m_advancedSpSkillData.json2Skill( advancedSpSkillObj );
			}
		}

		//一括編集JSONから進化時追加ステータス付与スキルを解析
		{
			JSONObject spSkillObj = jsonObject.GetField( SkillData.ADVANCEDSTATUSSKILLS_JSON );
			if( spSkillObj != null )
			{
				List<SkillData> skillDataList = new List<SkillData>();
				
				foreach (JSONObject skill in spSkillObj.list)
				{
					SkillData	skillData	= new SkillData();
					
					if( isMinifySkill )
					{
						skillData.json2SkillMini( skill );
					}
					else
					{
						skillData.json2Skill( skill );
					}

					skillDataList.Add(skillData);
				}
				
				m_advancedStatusSkills = skillDataList.ToArray();
			}
		}

		advancedAttackAddition		= getJsonIntField( jsonObject , ADVANCED_ATTACKADDITION ,0);
		advancedHealthAddition	= getJsonIntField( jsonObject , ADVANCED_HEALTHADDITION ,0);
		advancedCostBonus			= getJsonIntField( jsonObject , ADVANCED_COSTBONUS ,0);


		//一括編集Jsonから覚醒スキルを解析
		{
			JSONObject awakeSkillObj = jsonObject.GetField( SkillData.AWAKESKILLS_JSON);

			if (awakeSkillObj != null)
			{
				List<SkillData> skillDataList = new List<SkillData>();
				
				foreach (JSONObject skill in awakeSkillObj.list)
				{
					SkillData	skillData	= new SkillData();

					if( isMinifySkill )
					{
						skillData.json2SkillMini( skill );
					}
					else
					{
						skillData.json2Skill( skill );
					}

					skillDataList.Add(skillData);
				}

				AwakeSkills = skillDataList.ToArray();				
			}

			// Decompose destinations, money and random value default to 0 when absent, and
			// CardDataToJson writes all five back.
			exceedAwakeSkillSlotNum = jsonObject.GetInt( EXCEED_AWAKESKILLNUM, 0 );
			decomposeDestination1 = jsonObject.GetInt( DECOMPOSE_DESTINATION_1, 0 );
			decomposeDestination2 = jsonObject.GetInt( DECOMPOSE_DESTINATION_2, 0 );
			decomposeDestination3 = jsonObject.GetInt( DECOMPOSE_DESTINATION_3, 0 );
			decomposeMoney = jsonObject.GetInt( DECOMPOSE_MONEY, 0 );
			decomposeRandom = jsonObject.GetInt( DECOMPOSE_RANDOM, 0 );
			
			// 拡張効果
			extensionEffectName				= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, EXTENSION_EFFECT_NAME), false);
			extensionEffectVersion			= jsonObject.GetInt( EXTENSION_EFFECT_VERSION, 0 );
			
			// Resetting to 0 first means a card without the key is never left Precious from an
			// earlier parse.
			m_userActionWarningType = 0;
			if(jsonObject.HasField( USER_ACTION_WARNING_TYPE ))
			{
				m_userActionWarningType = jsonObject.GetInt( USER_ACTION_WARNING_TYPE, 0 );
			}
			
			// 公開フラグ
			if(jsonObject.HasField(VIEW_CHANGE_FLG))
				IsShowChangeView = jsonObject.GetInt(VIEW_CHANGE_FLG, 0) == 1 ? true : false;
			
			// 超覚醒スキル
			{
				JSONObject exceedAwakeSkillObj = jsonObject.GetField( SkillData.EXCEEDAWAKESKILLS_JSON);

				if (exceedAwakeSkillObj != null)
				{
					List<SkillData> skillDataList = new List<SkillData>();
					
					foreach (JSONObject skill in exceedAwakeSkillObj.list)
					{
						SkillData	skillData	= new SkillData();

						if( isMinifySkill )
						{
							skillData.json2SkillMini( skill );
						}
						else
						{
							skillData.json2Skill( skill );
						}

						skillDataList.Add(skillData);
					}
					
					exceedAwakeSkills = skillDataList.ToArray();				
				}
			}

			
			// 各スロットの有効フラグ
			answerSkillEnabled				= jsonObject.GetBool( ANSWER_SKILL_ENABLE, true );
			specialSkillEnabled				= jsonObject.GetBool( SPECIAL_SKILL_ENABLE, true );
			advancedSpecialSkillEnabled		= jsonObject.GetBool( ADVANCED_SPECIAL_SKILL_ENABLE, true );
			advancedAnswerSkilllEnabled		= jsonObject.GetBool( ADVANCED_ANSWER_SKILL_ENABLE , true );
			isEnabledLegendModeButton		= jsonObject.GetBool( LEGEND_MODE_BUTTON_ENABLED , false );
			

			evoNow					= getJsonIntField( jsonObject , EVOL_NOW , 0);
			evoMax					= getJsonIntField( jsonObject , EVOL_MAX , 0);
			nextEvoCardId 		= getJsonIntField( jsonObject , NEXTEVOCARDID, 0);
			nextEvoCardRandomGroupId = getJsonIntField( jsonObject, NEXTEVOCARDRANDOMGROUPID, 0);
			nextEvoMoney 		= getJsonIntField( jsonObject , NEXTEVOMONEY, 0);
			
			requiredCardIdArray[0]  = getJsonIntField( jsonObject , REQUIREDCARDID_1 ,0);
			requiredCardIdArray[1]  = getJsonIntField( jsonObject , REQUIREDCARDID_2 ,0);
			requiredCardIdArray[2]  = getJsonIntField( jsonObject , REQUIREDCARDID_3 ,0);
			requiredCardIdArray[3]  = getJsonIntField( jsonObject , REQUIREDCARDID_4 ,0);
			requiredCardIdArray[4]  = getJsonIntField( jsonObject , REQUIREDCARDID_5 ,0);
			requiredCardIdArray[5]  = getJsonIntField( jsonObject , REQUIREDCARDID_6 ,0);
			requiredCardIdArray[6]  = getJsonIntField( jsonObject , REQUIREDCARDID_7 ,0);
			requiredCardIdArray[7]  = getJsonIntField( jsonObject , REQUIREDCARDID_8 ,0);
			
			// Required-card image names are stored as read, without the
			// convertJSONUnicode2UTF8WithoutEncoding step applied to the card's own image names
			// below.
			requiredCardNameArray[0]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_1);
			requiredCardNameArray[1]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_2);
			requiredCardNameArray[2]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_3);
			requiredCardNameArray[3]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_4);
			requiredCardNameArray[4]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_5);
			requiredCardNameArray[5]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_6);
			requiredCardNameArray[6]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_7);
			requiredCardNameArray[7]  = getJsonStrField( jsonObject , REQUIREDCARDIMG_8);
			
			requiredCardAttrArray[0]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_1 ,0);
			requiredCardAttrArray[1]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_2 ,0);
			requiredCardAttrArray[2]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_3 ,0);
			requiredCardAttrArray[3]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_4 ,0);
			requiredCardAttrArray[4]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_5 ,0);
			requiredCardAttrArray[5]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_6 ,0);
			requiredCardAttrArray[6]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_7 ,0);
			requiredCardAttrArray[7]  = getJsonIntField( jsonObject , REQUIREDCARDATTR_8 ,0);
			
			// Sub-attribute slots default to -1, the no-sub-attribute value, whereas ids,
			// attributes and rarities default to 0.
			requiredCardSubAttrArray[0]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_1 , -1);
			requiredCardSubAttrArray[1]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_2 , -1);
			requiredCardSubAttrArray[2]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_3 , -1);
			requiredCardSubAttrArray[3]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_4 , -1);
			requiredCardSubAttrArray[4]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_5 , -1);
			requiredCardSubAttrArray[5]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_6 , -1);
			requiredCardSubAttrArray[6]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_7 , -1);
			requiredCardSubAttrArray[7]  = getJsonIntField( jsonObject , REQUIREDCARDSUBATTR_8 , -1);
			
			requiredCardRarelityArray[0]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_1 ,0);
			requiredCardRarelityArray[1]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_2 ,0);
			requiredCardRarelityArray[2]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_3 ,0);
			requiredCardRarelityArray[3]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_4 ,0);
			requiredCardRarelityArray[4]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_5 ,0);
			requiredCardRarelityArray[5]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_6 ,0);
			requiredCardRarelityArray[6]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_7 ,0);
			requiredCardRarelityArray[7]  = getJsonIntField( jsonObject , REQUIREDCARDRARELITY_8 ,0);
			
			illustrator 		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , ILLUSTRATOR), false);
			text          	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , TEXT), false );
			smallImg			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , SMALLIMG ), false);
			middleImg		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , MIDDLEIMG ), false);
			middleImg2		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , MIDDLEIMG2 ), false);
			bigImg				= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , BIGIMG ), false);
			
			breedNum	= getJsonIntField( jsonObject , BREEDNUM, 0);
			breedName	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject , BREEDNAME), false);
			
			awakeProb   = getJsonIntField( jsonObject , AWAKEPROB ,0);
			plusStatus 	= getJsonIntField( jsonObject , PLUSSTATUS , 0);
			// Falls back to GameManager's MaxPlusStatusBase through EL_Singleton, so that instance
			// must be reachable whenever a card is parsed.
			plusStatusLimit = jsonObject.GetInt( PLUSSTATUSLIMIT , EL_Singleton<GameManager>.GetInstance().MaxPlusStatusBase);
			plusLmtType	= getJsonIntField( jsonObject, PLUSLIMITTYPE, 0);
			plusLmtValue = getJsonIntField( jsonObject, PLUSLIMITVALUE, 0);
			
			evAwakeType = getJsonIntField( jsonObject , EVAWAKETYPE , 0);
			evAwakeProb = getJsonIntField( jsonObject , EVAWAKEPROB , 0);
			
			// AdSS発動状態フラグ
			m_isAdSSActive = getJsonIntField(jsonObject, IS_ADD_SSACTIVE, 0) == 1;
			// AdSS発動演出要求フラグを落とす
			ResetAdSSInvokeEffectFlag();
			// 攻撃エフェクトタイプ
			m_atkEffectType		= (AttackEffectType)getJsonIntField(jsonObject, ATTACK_EFFECT_TYPE , 0);
			
			//一括編集JSONからコンポーズキャラゲージ消費補正を解析
			compoCostRatio		= getJsonFloatField( jsonObject , COMPOCOSTRATIO , 0.0f);

			// ボイス
			voice = null;
			{
				// voice is cleared first, so a card without the key drops any earlier dictionary;
				// characterVoiceName and firstAppearEventName are cleared the same way.
				JSONObject voiceJson = jsonObject.GetField(VOICE);
				if( voiceJson != null ) {
					voice = voiceJson.ToDictionary();
				}
			}

			// ボイス再生名をキャラ音声にするか
			characterVoiceName = null;
			if(voice != null && voice.ContainsKey(CHARAVOICE)) {
				characterVoiceName = convertJSONUnicode2UTF8WithoutEncoding(voice[CHARAVOICE],false);
			}

			// コレクション
			collectionId = getJsonIntField( jsonObject , COLLECTIONID, -1);

			// 新規取得演出イベント名称
			firstAppearEventName = null;
			{
				JSONObject jsonEventName = jsonObject.GetField(FIRST_APPER_EVENT);
				if(jsonEventName != null)
					firstAppearEventName = convertJSONUnicode2UTF8WithoutEncoding(jsonEventName.str,false);
			}

			// ボイスボタンを出すかどうか
			isShowVoiceButton = getJsonBoolField(jsonObject, IS_SHOW_VOICE_BUTTON, false);
			// 詳細ボタンを出すかどうか
			isShowDetailButton = getJsonBoolField(jsonObject, IS_SHOW_DETAIL_BUTTON, false);
			
			// 無限進化可能カードか？
			isInfiniteEvoCard = getJsonIntField( jsonObject , IS_INFINITE_EVO ,0) == 1 ? true : false;
			// 進化タイプを取得
			awakeEvoType = (AwakeEvoType)getJsonIntField( jsonObject , AWAKE_EVO_TYPE ,0);
			// 新規アイコンを表示するかどうか
			flashIconType = (FlashIconType)getJsonIntField( jsonObject , FLASH_ICON_TYPE ,0);

			{
				// Each element of "mmPlus" becomes one ManaPlusLimitData, and the list is rebuilt
				// only when the key exists.
				JSONObject manaPlusJson = jsonObject.GetField("mmPlus");
				if(manaPlusJson != null)
				{
					manaPlusLimitDataList = new List<ManaPlusLimitData>();
					foreach(JSONObject data in manaPlusJson.list)
					{
						ManaPlusLimitData tmpData = new ManaPlusLimitData();
						tmpData.json2Data(data);

						manaPlusLimitDataList.Add(tmpData);
					}
				}
			}

			{
				JSONObject manaPlusJson = jsonObject.GetField("mmInfo");
				if(manaPlusJson != null)
				{
					manaPlusLimitTargetData = new ManaPlusLimitTargetData();
					manaPlusLimitTargetData.json2Data(manaPlusJson);
				}
				// Example: entries with currentPlusMana 3 and 5 give manaPlusLimit 8. The sum is
				// taken after the list is parsed; when "mmPlus" is missing, it is taken over the
				// list kept from before.
				manaPlusLimit = 0;
				if(this.manaPlusLimitDataList != null &&  this.manaPlusLimitDataList.Count > 0)
				{
					for(int i = 0; i < this.manaPlusLimitDataList.Count; ++i)
					{
						manaPlusLimit += this.manaPlusLimitDataList[i].currentPlusMana;
					}
				}
			}
		}
	}


	/**
	 *	クラスから Jsonデータに変換
	 */
	public JSONObject CardDataToJson()
	{
		// Uses the same key swap as parsing, so output uses short keys exactly when input would.
		if(isShortJsonVersion())
		{
			changeVariableName();
		}
		
		// Rarity, attribute and sub attribute are written from the base fields, so temporary
		// overrides never reach the JSON. cardId is added at the end under CARDID, never under ID.
		JSONObject carddata = new JSONObject( JSONObject.Type.OBJECT );
		
		carddata.AddField(NAME,				AbstractData.EncodeUTF8ToUnicode(name));
		carddata.AddField(RARITY,				m_rarity);
		carddata.AddField(ATTRIBUTE,			m_attr);
		carddata.AddField(SUBATTRIBUTE,			m_subAttr);
		carddata.AddField(GENRE,				genre);
		carddata.AddField(RACE,					race);	
		carddata.AddField(MINATTACK,			minAttack);	
		carddata.AddField(MAXATTACK,			maxAttack);
		carddata.AddField(ATTACKLINE,			attackLine);	
		carddata.AddField(MINHEALTH,			minHealth);	
		carddata.AddField(MAXHEALTH,			maxHealth);	
		carddata.AddField(HEALTHLINE,			healthLine);	
		carddata.AddField(COST,					cost);	
		carddata.AddField(PRICE,				price);	
		carddata.AddField(COMPOEXP,			compoExp);	
		
		//回答スキル
		if( answerSkillData != null)
			carddata.AddField(SkillData.ANSWERSKILL_JSON, answerSkillData.ToJson());

		// The first answer skill is also written under the single-skill key above. A reader taking
		// the single-skill branch of json2CardBody still finds it, while json2CardBody prefers
		// this list key when both are present.
		if(m_answerSkillDataList != null)
		{
			JSONObject answerskills = new JSONObject( JSONObject.Type.ARRAY );

			foreach(SkillData data in m_answerSkillDataList)
			{
				answerskills.Add(data.ToJson());
			}
			carddata.AddField(SkillData.ANSWERSKILLS_JSON, answerskills);
		}
		if(m_advAnswerSkillDataList != null)
		{
			JSONObject answerskills = new JSONObject( JSONObject.Type.ARRAY );
			
			foreach(SkillData data in m_advAnswerSkillDataList)
			{
				answerskills.Add(data.ToJson());
			}
			carddata.AddField(SkillData.ADVANCEDANSWERSKILL_JSON, answerskills);
		}
		// Mana plus data and target info are written under the literal keys that json2CardBody
		// reads.
		if(manaPlusLimitDataList != null)
		{
			JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
			ManaPlusLimitData[] array =manaPlusLimitDataList.ToArray();
			foreach(ManaPlusLimitData data in array)
			{
				json.Add(data.ToJson());
			}
			carddata.AddField("mmPlus",json);
		}
		if(manaPlusLimitTargetData != null)
		{
			carddata.AddField("mmInfo",manaPlusLimitTargetData.ToJson());
		}



		//スペシャルスキル
		if( m_baseSpSkillData != null)
			carddata.AddField( SkillData.SPECIALSKILL_JSON, m_baseSpSkillData.ToJson());

		//進化時SPスキル
		if( m_advancedSpSkillData != null)
			carddata.AddField( SkillData.ADVANCEDSPECIALSKILL_JSON, m_advancedSpSkillData.ToJson());

		//進化時追加ステータス付与スキル
		if (m_advancedStatusSkills != null)
		{
			JSONObject statusskills = new JSONObject(JSONObject.Type.ARRAY);
			foreach (SkillData data in m_advancedStatusSkills)
			{
				statusskills.Add(data.ToJson());
			}
			carddata.AddField(SkillData.ADVANCEDSTATUSSKILLS_JSON, statusskills);
		}
		//覚醒スキル
		if (AwakeSkills != null)
		{
			JSONObject skills = new JSONObject(JSONObject.Type.ARRAY);
			foreach (SkillData data in AwakeSkills)
			{
				skills.Add(data.ToJson());
			}
			carddata.AddField(SkillData.AWAKESKILLS_JSON, skills);
		}
		//超覚醒スキル
		if (exceedAwakeSkills != null)
		{
			JSONObject skills = new JSONObject(JSONObject.Type.ARRAY);
			foreach (SkillData data in exceedAwakeSkills)
			{
				skills.Add(data.ToJson());
			}
			carddata.AddField(SkillData.EXCEEDAWAKESKILLS_JSON, skills);
		}
		
		carddata.AddField(EXCEED_AWAKESKILLNUM, exceedAwakeSkillSlotNum);
		
		carddata.AddField(DECOMPOSE_DESTINATION_1, decomposeDestination1);
		carddata.AddField(DECOMPOSE_DESTINATION_2, decomposeDestination2);
		carddata.AddField(DECOMPOSE_DESTINATION_3, decomposeDestination3);
		carddata.AddField(DECOMPOSE_MONEY, decomposeMoney);
		carddata.AddField(DECOMPOSE_RANDOM, decomposeRandom);

		carddata.AddField(USER_ACTION_WARNING_TYPE, m_userActionWarningType);

		carddata.AddField(VIEW_CHANGE_FLG, IsShowChangeView == true ? 1 : 0);

		carddata.AddField(EVOL_NOW, evoNow);	
		carddata.AddField(EVOL_MAX, evoMax);	
		carddata.AddField(NEXTEVOCARDID,       nextEvoCardId);
		carddata.AddField(NEXTEVOCARDRANDOMGROUPID,       nextEvoCardRandomGroupId);
		carddata.AddField(NEXTEVOMONEY,       nextEvoMoney);
		
		// Builds numbered keys from the base key; for example, i = 0 gives REQUIREDCARDID + "1",
		// which matches REQUIREDCARDID_1 in both key modes. Sub attributes use the "rcats" prefix,
		// which is never shortened.
		for(int i = 0; i < REQUIRED_EVOLVE_CARD_MAX; i++)
		{
			int num = i + 1;
			carddata.AddField(REQUIREDCARDID + num.ToString(),	 requiredCardIdArray[i]);
			carddata.AddField(REQUIREDCARDIMG + num.ToString(),	requiredCardNameArray[i]);
			carddata.AddField(REQUIREDCARDATTR + num.ToString(),	requiredCardAttrArray[i]);
			carddata.AddField(REQUIREDCARDSUBATTR + num.ToString(),	requiredCardSubAttrArray[i]);
			carddata.AddField(REQUIREDCARDRARELITY + num.ToString(),	requiredCardRarelityArray[i]);
		}
		
		carddata.AddField(ILLUSTRATOR,		AbstractData.EncodeUTF8ToUnicode(illustrator));
		carddata.AddField(TEXT, AbstractData.EncodeUTF8ToUnicode(text));
		carddata.AddField(SMALLIMG, AbstractData.EncodeUTF8ToUnicode(smallImg));
		carddata.AddField(MIDDLEIMG, AbstractData.EncodeUTF8ToUnicode(middleImg));	
		carddata.AddField(MIDDLEIMG2, AbstractData.EncodeUTF8ToUnicode(middleImg2));	
		carddata.AddField(BIGIMG, AbstractData.EncodeUTF8ToUnicode(bigImg));	
		
		carddata.AddField(COMPOCOSTRATIO,		compoCostRatio);	

		carddata.AddField(BREEDNUM,			breedNum);	
		carddata.AddField(BREEDNAME,  breedName);	
		
		carddata.AddField(AWAKEPROB,			awakeProb);	
		carddata.AddField(PLUSSTATUS,			plusStatus);
		carddata.AddField(PLUSSTATUSLIMIT,			plusStatusLimit);

		carddata.AddField(PLUSLIMITTYPE,			plusLmtType);
		carddata.AddField(PLUSLIMITVALUE,			plusLmtValue);

		// The stored AdSS state is written as 1 or 0, and json2CardBody reads it back as true only
		// for 1.
		carddata.AddField(IS_ADD_SSACTIVE,			m_isAdSSActive == true ? 1 : 0);
		carddata.AddField(ATTACK_EFFECT_TYPE,		(int)m_atkEffectType);

		// Voice entries are copied as plain string fields. characterVoiceName is not written
		// separately, because parsing rebuilds it from this dictionary.
		if( voice != null ) {
			JSONObject voiceObject = new JSONObject(JSONObject.Type.OBJECT);
			foreach( KeyValuePair<string, string> data in voice ) {
				voiceObject.AddField(data.Key, data.Value);
			}
			carddata.AddField(VOICE, voiceObject);
		}
		
		carddata.AddField(NAME,	AbstractData.EncodeUTF8ToUnicode(name));
		carddata.AddField(COLLECTIONID,collectionId);	// カードのコレクションID
		carddata.AddField(FIRST_APPER_EVENT,AbstractData.EncodeUTF8ToUnicode(firstAppearEventName));	// 新規取得演出イベント名称
		carddata.AddField(IS_SHOW_VOICE_BUTTON,isShowVoiceButton);  // ボイスボタン表示
		carddata.AddField(IS_SHOW_DETAIL_BUTTON,isShowDetailButton);// 詳細ボタン表示
		
		carddata.AddField(CARDID,cardId);
		
		return	carddata;
	}

	#endregion
#region カードデータテクスチャ
	/**
	 * 画像名からIDを抜き出します
	 * 
	 * @param imgName  画像名
	 */
	public static int getIdFromImageName(string imgName)
	{
		//画像名を_で分割
		string[] imgNameArray = imgName.Split(new string[]{ "_" }, StringSplitOptions.None);
		// Returns the second "_"-separated part as an int: "card_42" gives 42, and so does
		// "card_42_s". Convert.ToInt32 throws on a non-numeric part, and a name without "_" makes
		// index 1 out of range.
		return Convert.ToInt32(imgNameArray[1]);
	}

	/**
	* 各サイズの画像名を取得します
	* 通常、情報ページで使われます
	*/
	public string getImageAccordingtoSizeType(int imgSizeType)
	{
		// Size types are 0 for small, 1 for middle and 3 for middle2; every other value, 2
		// included, returns the big image name.
		if (imgSizeType == 0)
		{
			return getSmallImageName();

		}
		else if (imgSizeType == 1)
		{
			return getMiddleImageName();

		}
		else if (imgSizeType == 3)
		{
			return getMiddleImage2Name();

		}
		else
		{
			return getBigImageName();
		}
	}

	public string getSmallImageName()
	{
		return this.smallImg;
	}

	public string getMiddleImageName()
	{
			
			return this.middleImg;

	}

	public string getBigImageName()
	{
			
			return this.bigImg;
	}

	public string getMiddleImage2Name()
	{

		return this.middleImg2;
	}



	/**
	 * サイズごとにTextureをセットします
	 * @param texture
	 * @param imageSizeType
	 */
	public void setTextureBySizeType( Texture2D texture, int imageSizeType )
	{
		// Only 0 to 3 are handled here. Any other size type leaves every slot unchanged and the
		// passed texture is not stored. In a handled case, the old texture in the slot is
		// destroyed before the new one is assigned.
		switch(imageSizeType) {
		case 0:
			Utils.DestroyTexture(ref this.smallTexture);
			this.smallTexture = texture;
			break;
		case 1:
			Utils.DestroyTexture(ref this.middleTexture);
			this.middleTexture = texture;
			break;
		case 2:
			Utils.DestroyTexture(ref this.bigTexture);
			this.bigTexture = texture;
			break;
		case 3:
			Utils.DestroyTexture(ref this.middle2Texture);
			this.middle2Texture = texture;
			break;
		}
	}

	/**
	 * サブ属性のTextureを設定します
	 * @param tex
	 */
	public void setSubAttrTexture( Texture2D tex )
	{
		Utils.DestroyTexture(ref this.middleSubAttrTexture);
		this.middleSubAttrTexture = tex;
	}

	/**
	* 全てのTextureを削除します
	*/
	public void ReleaseAllTexture()
	{
		// Handles each of the five slots. Instances that share these references through
		// SetCardData or SetCardRefelence still point at the same Texture2D objects.
		Utils.DestroyTexture(ref this.smallTexture);
		Utils.DestroyTexture(ref this.middle2Texture);
		Utils.DestroyTexture(ref this.middleTexture);
		Utils.DestroyTexture(ref this.middleSubAttrTexture);
		Utils.DestroyTexture(ref this.bigTexture);
	}
#endregion
#region obsolete -カード情報をプリントデバック用-
	/**
	 * カード情報をプリントデバック用
	 */
	public void printCardData()
	{
	}
#endregion
#region AbstractData実装部
	/**
	 *	データの正当性をチェック（実装
	 */
	public override bool validateData()
	{
		// A card counts as valid only with a positive cardId; 0, which is the default when the id
		// key is missing, fails.
		if( cardId > 0 )
			return true;

		return false;
	}
	/**
	 * 進化カードかどうか
	 *　@return true:進化カード、false:進化カードではない
	 */
	public bool isEvolutionCard()
	{
		// In these four checks, race values 1, 2, 3 and 4 select evolution, awake, exp and
		// ex-awake cards; any other value matches none of them.
		return race == 1;
	}
	/**
	 * 覚醒カードかどうか
	 *　@return true:覚醒カード、false:覚醒カードではない
	 */
	public bool isAwakeCard()
	{
		return race == 2;
	}
	/**
	 * 限界突破カードかどうか
	 * @return true:リミットブレイクカード,false::リミットブレイクカードではない
	 */
	public bool isExpCard()
	{
		return race == 3;
	}
	/**
	 * 超限界突破カードかどうか
	 * @return true:リミットブレイクカード,false::リミットブレイクカードではない
	 */
	public bool isExAwakeCard()
	{
		return race == 4;
	}
	
	/**
	* 変数名を短縮して通信量を抑える対応したJSON名になる
	*/
	private void changeVariableName()
	{
		// Overwrites the shared static keys, so every instance reads and writes short keys
		// afterwards. Numbered required-card keys are built as short prefix plus digit, e.g. "rt"
		// + "3" = "rt3". The required sub-attribute keys, evolution counts and skill-slot enable
		// flags keep their long text.
		ID 			= SHORT_KEY_ID;
		CARDID 		= SHORT_KEY_CARDID;
		NAME 			= SHORT_KEY_NAME;
		RARITY 		= SHORT_KEY_RARITY;
		ATTRIBUTE		= SHORT_KEY_ATTRIBUTE;
		GENRE 			= SHORT_KEY_GENRE;
		RACE 			= SHORT_KEY_RACE;
		MINATTACK 		= SHORT_KEY_MINATTACK;
		MAXATTACK 		= SHORT_KEY_MAXATTACK;
		ATTACKLINE 	= SHORT_KEY_ATTACKLINE;
		MINHEALTH 		= SHORT_KEY_MINHEALTH;
		MAXHEALTH 		= SHORT_KEY_MAXHEALTH;
		HEALTHLINE 	= SHORT_KEY_HEALTHLINE;
		COST 			= SHORT_KEY_COST;
		PRICE 			= SHORT_KEY_PRICE;
		COMPOEXP 		= SHORT_KEY_COMPOEXP;
		NEXTEVOCARDID	= SHORT_KEY_NEXTEVOCARDID;
		
		NEXTEVOCARDRANDOMGROUPID = SHORT_KEY_NEXTEVOISRANDOM;

		NEXTEVOMONEY	= SHORT_KEY_NEXTEVOMONEY;
		REQUIREDCARDID		= SHORT_KEY_REQUIREDCARDID;
		REQUIREDCARDID_1 	= SHORT_KEY_REQUIREDCARDID + "1";
		REQUIREDCARDID_2 	= SHORT_KEY_REQUIREDCARDID + "2";
		REQUIREDCARDID_3 	= SHORT_KEY_REQUIREDCARDID + "3";
		REQUIREDCARDID_4 	= SHORT_KEY_REQUIREDCARDID + "4";
		REQUIREDCARDID_5 	= SHORT_KEY_REQUIREDCARDID + "5";
		REQUIREDCARDID_6 	= SHORT_KEY_REQUIREDCARDID + "6";
		REQUIREDCARDID_7 	= SHORT_KEY_REQUIREDCARDID + "7";
		REQUIREDCARDID_8 	= SHORT_KEY_REQUIREDCARDID + "8";
		
		REQUIREDCARDIMG		= SHORT_KEY_REQUIREDCARDIMG;
		REQUIREDCARDIMG_1 	= SHORT_KEY_REQUIREDCARDIMG + "1";
		REQUIREDCARDIMG_2 	= SHORT_KEY_REQUIREDCARDIMG + "2";
		REQUIREDCARDIMG_3 	= SHORT_KEY_REQUIREDCARDIMG + "3";
		REQUIREDCARDIMG_4 	= SHORT_KEY_REQUIREDCARDIMG + "4";
		REQUIREDCARDIMG_5 	= SHORT_KEY_REQUIREDCARDIMG + "5";
		REQUIREDCARDIMG_6 	= SHORT_KEY_REQUIREDCARDIMG + "6";
		REQUIREDCARDIMG_7 	= SHORT_KEY_REQUIREDCARDIMG + "7";
		REQUIREDCARDIMG_8 	= SHORT_KEY_REQUIREDCARDIMG + "8";
		
		REQUIREDCARDATTR	= SHORT_KEY_REQUIREDCARDATTR;
		REQUIREDCARDATTR_1 	= SHORT_KEY_REQUIREDCARDATTR + "1";
		REQUIREDCARDATTR_2 	= SHORT_KEY_REQUIREDCARDATTR + "2";
		REQUIREDCARDATTR_3 	= SHORT_KEY_REQUIREDCARDATTR + "3";
		REQUIREDCARDATTR_4 	= SHORT_KEY_REQUIREDCARDATTR + "4";
		REQUIREDCARDATTR_5 	= SHORT_KEY_REQUIREDCARDATTR + "5";
		REQUIREDCARDATTR_6 	= SHORT_KEY_REQUIREDCARDATTR + "6";
		REQUIREDCARDATTR_7 	= SHORT_KEY_REQUIREDCARDATTR + "7";
		REQUIREDCARDATTR_8 	= SHORT_KEY_REQUIREDCARDATTR + "8";
		
		REQUIREDCARDRARELITY 	= SHORT_KEY_REQUIREDCARDRARELITY;
		REQUIREDCARDRARELITY_1 = SHORT_KEY_REQUIREDCARDRARELITY + "1";
		REQUIREDCARDRARELITY_2 = SHORT_KEY_REQUIREDCARDRARELITY + "2";
		REQUIREDCARDRARELITY_3 = SHORT_KEY_REQUIREDCARDRARELITY + "3";
		REQUIREDCARDRARELITY_4 = SHORT_KEY_REQUIREDCARDRARELITY + "4";
		REQUIREDCARDRARELITY_5 = SHORT_KEY_REQUIREDCARDRARELITY + "5";
		REQUIREDCARDRARELITY_6 = SHORT_KEY_REQUIREDCARDRARELITY + "6";
		REQUIREDCARDRARELITY_7 = SHORT_KEY_REQUIREDCARDRARELITY + "7";
		REQUIREDCARDRARELITY_8 = SHORT_KEY_REQUIREDCARDRARELITY + "8";

		ILLUSTRATOR		= "illustrator";
		TEXT				= SHORT_KEY_TEXT;
		SMALLIMG 			= SHORT_KEY_SMALLIMG;
		MIDDLEIMG 			= SHORT_KEY_MIDDLEIMG;
		MIDDLEIMG2 			= SHORT_KEY_MIDDLEIMG2;
		BIGIMG 			= SHORT_KEY_BIGIMG;
		BASE_CHARA_ID = SHORT_KEY_BASE_CHARA_ID;
		COMPOCOSTRATIO = SHORT_KEY_COMPOCOSTRATIO;
		
		MAXREQEXP 			= SHORT_KEY_MAXREQEXP;
		
		SUBATTRIBUTE 		= SHORT_KEY_SUBATTRIBUTE;
		
		ATTACK_EFFECT_TYPE 		= SHORT_KEY_ATTACK_EFFECT_TYPE;

		VOICE = SHORT_KEY_VOICE;
		CHARAVOICE = SHORT_KEY_CHARAVOICE;

		FIRST_APPER_EVENT = SHORT_KEY_FIRST_APPER_EVENT;
		IS_SHOW_VOICE_BUTTON = SHORT_KEY_IS_SHOW_VOICE_BUTTON;
		IS_SHOW_DETAIL_BUTTON = SHORT_KEY_IS_SHOW_DETAIL_BUTTON;

		USER_ACTION_WARNING_TYPE = SHORT_KEY_USER_ACTION_WARNING_TYPE;
	}
#endregion

#region SpSkillTemporary
	public void ResetTemporarySpSkillData()
	{
		// Clearing the temporary skill also clears the temporary rarity and attributes.
		// ResetTemporaryParam alone leaves the skill override in place.
		m_tmpSpSkillData = null;
		ResetTemporaryParam();
	}
	public	void	ResetTemporaryParam()
	{
		m_tmpAttr = -1;
		m_tmpSubAttr = -1;
		m_tmpRarity = 0;
	}
	public void PrepareTemporarySpSkillData(SkillData targetSkillData)
	{
		// Keeps the passed SkillData by reference; spSkillData returns it until
		// ResetTemporarySpSkillData.
		m_tmpSpSkillData = targetSkillData;
	}

	public	void	PrepareTemporaryParam( int targetRarity, int targetAttr, int targetSubAttr )
	{
		// Pass 0 for rarity and -1 for an attribute to leave that value un-overridden, since the
		// getters treat those as unset.
		m_tmpAttr = targetAttr;
		m_tmpRarity = targetRarity;
		m_tmpSubAttr = targetSubAttr;
	}

	public bool IsCopyActionSkill()
	{
		// Uses the advanced skill only when it exists and the stored AdSS state is on, otherwise
		// the base skill, and checks it for COPY_MAGIC. Unlike spSkillData, it ignores the
		// temporary skill from PrepareTemporarySpSkillData.
		if(m_advancedSpSkillData != null && m_isAdSSActive)
		{
			return m_advancedSpSkillData == null ? false : m_advancedSpSkillData.type == (int)SkillData.Type.COPY_MAGIC;
		}
		else
		{
			return m_baseSpSkillData == null ? false : m_baseSpSkillData.type == (int)SkillData.Type.COPY_MAGIC;
		}
	}

	public SkillData spSkillData
	{
		get
		{
			// Priority order: the temporary skill, then the advanced skill when the stored AdSS
			// state is on, then the base skill, which may be null.
			if (m_tmpSpSkillData != null)
				return m_tmpSpSkillData;
			else if (m_advancedSpSkillData != null && m_isAdSSActive)
				return m_advancedSpSkillData;
			else
				return m_baseSpSkillData;
		}
		set
		{
			// The setter always writes the base skill, so reading right after a set can still
			// return the temporary or advanced skill.
			m_baseSpSkillData = value;
		}
	}

	public	int		rarity
	{
		// 0 means no temporary rarity. The setter changes only the base value, which BasisRarity
		// reads directly.
		get { return m_tmpRarity == 0 ? m_rarity : m_tmpRarity; }
		set { m_rarity = value; }
	}
	public	int		attr
	{
		// -1 means no temporary attribute, and the setter changes only the base value.
		get { return m_tmpAttr  == -1 ? m_attr : m_tmpAttr; }
		set { m_attr = value; }
	}
	public	int		GetSubAttribute()
	{
		if( m_tmpSubAttr != -1 ) return m_tmpSubAttr;
		return m_subAttr;
	}
	public	int		GetSubAttributeForChainSlash()
	{
		// The override here is gated on m_tmpAttr, not m_tmpSubAttr. After
		// PrepareTemporaryParam(r, 2, -1) this returns -1, while GetSubAttribute returns the base
		// sub attribute.
		if( m_tmpAttr != -1 ) return m_tmpSubAttr;
		return m_subAttr;
	}
	public	int		GetAttributeBit()
	{
		// Example: attr 1 and sub attribute 3 give 0b10 | 0b1000 = 10; with no sub attribute (-1),
		// only the main bit is set. The sub attribute is masked with & 31 before shifting, and C#
		// masks an int shift count the same way, so attr -1 gives 1 << 31.
		int	attrBit = 1 << attr;
		int	subAttr = GetSubAttribute();
		
		if( subAttr != -1 )
			attrBit |= 1 << (subAttr & 31);

		return	attrBit;
	}
	public	void	SetSubAttribute( int _subAttr )
	{
		m_subAttr = _subAttr;
	}
	/// <summary>
	/// Looks only at the base sub attribute and ignores any temporary override.
	/// </summary>
	public	bool	HasSubAttribute { get { return m_subAttr != -1; } }

	/// <summary>
	/// 現在有効なAdSS状態かを返します（一時的なデータ補正などが入っていた場合もこちらを参照してください。
	/// </summary>
	/// <value></value>
	public	bool		IsAdSSActiveFlag
	{
		get
		{
			// When a temporary rarity is set, a completed charge returns isChargeAdSSActiveFlag.
			// Otherwise, a temporary rarity of L on a card whose base rarity is not L counts as
			// active. Every other case falls back to the stored flag.
			if(m_tmpRarity != 0)
			{
				Consts.RARITY tmpRarity = (Consts.RARITY)m_tmpRarity;
				Consts.RARITY tmpRarity2 = (Consts.RARITY)BasisRarity;
				if(isChargeComplete)
				{
					return isChargeAdSSActiveFlag;
				}
				if(tmpRarity2 != Consts.RARITY.L && tmpRarity == Consts.RARITY.L)
				{
					return true;
				}
			}

			return m_isAdSSActive;
		}
	}

	/// <summary>
	/// 有効なSPスキルを保持しているか
	/// </summary>
	/// <returns></returns>
	public	bool		HasValidSpSkillData()
	{
		// A base skill is required. When the effective rarity, including any temporary override,
		// is IDOL, an advanced skill is required as well.
		if( m_baseSpSkillData == null )
			return false;
		if( rarity == (int)Consts.RARITY.IDOL && m_advancedSpSkillData == null )
			return false;
		return true;
	}

	/**
	 * 基礎レアリティを取得
	 */
	public	int	BasisRarity
	{ get	{ return m_rarity; } }

	/**
	 * 基礎属性を取得
	 */
	public	int	BasisAttr
	{ get	{ return m_attr; } }

	/**
	 * 基礎サブ属性を取得
	 */
	public	int	BasisSubAttr
	{ get	{ return m_subAttr; } }
#endregion
#region Clone用設定
	/// <summary>
	/// Copies field by field from data. Arrays, lists, skill objects, the voice dictionary and
	/// textures are shared by reference, so changing an element through one instance shows in the
	/// other. The sub attribute comes through data.GetSubAttribute(), so a temporary sub attribute
	/// on the source becomes this card's base value. Temporary overrides, charge fields,
	/// flashIconType, isInfiniteEvoCard, gachaCardAdditionData, the extension effect fields and
	/// IsShowChangeView are not copied.
	/// </summary>
	public void SetCardData(CardData data)
	{
		cardId = data.cardId;
		deliveredId = data.deliveredId;
		charaId = data.charaId;
		baseCharaId = data.baseCharaId;
		name = data.name;
		m_rarity = data.m_rarity;
		m_attr = data.m_attr;
		genre = data.genre;
		race = data.race;
		minAttack = data.minAttack;
		maxAttack = data.maxAttack;
		attackLine = data.attackLine;
		minHealth = data.minHealth;
		maxHealth = data.maxHealth;
		healthLine = data.healthLine;
		cost = data.cost;
		price = data.price;
		compoExp = data.compoExp;
		
		
		breedNum = data.breedNum;
		breedName = data.breedName;
		awakeProb = data.awakeProb;
		plusStatus = data.plusStatus;
		plusStatusLimit = data.plusStatusLimit;
		plusLmtType = data.plusLmtType;
		plusLmtValue = data.plusLmtValue;
		evAwakeType = data.evAwakeType;
		evAwakeProb = data.evAwakeProb;
		maxReqExp = data.maxReqExp;
		
		manaPlusLimit = data.manaPlusLimit;
		manaPlusLimitDataList = data.manaPlusLimitDataList;
		manaPlusLimitTargetData = data.manaPlusLimitTargetData;
		
		SetSubAttribute (data.GetSubAttribute());
		SetAttackEffectType((int)data.GetAttackEffectType());
		
		
		IsBasisAdSSActiveFlag = data.IsBasisAdSSActiveFlag;
		m_isAdSSActive = data.m_isAdSSActive;
		m_isNeedInvokeAdSSEffect = data.m_isNeedInvokeAdSSEffect;
		m_isLegendModeByOtherProc = data.m_isLegendModeByOtherProc;
		
		SetAnswerSkillList (data.GetAnswerSkillList());
		SetAdvancedAnswerSkillList (data.GetAdvancedAnswerSkillList());
		
		m_baseSpSkillData = data.m_baseSpSkillData;
		m_advancedSpSkillData = data.m_advancedSpSkillData;
		
		AwakeSkills = data.AwakeSkills;
		exceedAwakeSkills = data.exceedAwakeSkills;
		answerSkillEnabled = data.answerSkillEnabled;
		specialSkillEnabled = data.specialSkillEnabled;
		advancedSpecialSkillEnabled = data.advancedSpecialSkillEnabled;
		advancedAnswerSkilllEnabled = data.advancedAnswerSkilllEnabled;
		
		m_advancedSpSkillData = data.m_advancedSpSkillData;
		isEnabledLegendModeButton = data.isEnabledLegendModeButton;
		
		SetAdvancedStatusSkills (data.GetAdvancedStatusSkills());
		advancedAttackAddition = data.advancedAttackAddition;
		advancedHealthAddition = data.advancedHealthAddition;
		advancedCostBonus = data.advancedCostBonus;
		
		evoNow = data.evoNow;
		evoMax = data.evoMax;
		nextEvoCardId = data.nextEvoCardId;
		nextEvoCardRandomGroupId = data.nextEvoCardRandomGroupId;
		nextEvoMoney = data.nextEvoMoney;
		
		requiredCardIdArray = data.requiredCardIdArray;
		requiredCardNameArray = data.requiredCardNameArray;
		requiredCardAttrArray = data.requiredCardAttrArray;
		requiredCardSubAttrArray = data.requiredCardSubAttrArray;
		requiredCardRarelityArray = data.requiredCardRarelityArray;
		
		illustrator		= data.illustrator;
		text			= data.text;
		smallImg			= data.smallImg;
		middleImg		= data.middleImg;
		middleImg2		= data.middleImg2;
		bigImg			= data.bigImg;
		deletedAt		= data.deletedAt;
		compoCostRatio	= data.compoCostRatio;
		
		smallTexture		= data.smallTexture;
		middleTexture		= data.middleTexture;
		middle2Texture		= data.middle2Texture;
		middleSubAttrTexture	= data.middleSubAttrTexture;
		bigTexture		= data.bigTexture;

		voice = data.voice;
		characterVoiceName = data.characterVoiceName;
		isShowVoiceButton = data.isShowVoiceButton;
		
		collectionId = data.collectionId;	// カードのコレクションID
		firstAppearEventName = data.firstAppearEventName;	// 新規取得演出イベント名称

		isShowDetailButton = data.isShowDetailButton;// 詳細ボタン表示
		
		decomposeDestination1 = data.decomposeDestination1;
		decomposeDestination2 = data.decomposeDestination2;
		decomposeDestination3 = data.decomposeDestination3;
		decomposeMoney = data.decomposeMoney;
		decomposeRandom = data.decomposeRandom;

		m_userActionWarningType = data.m_userActionWarningType;
		canBulkEvolve = data.canBulkEvolve;
		canBulkEvolveDecompo = data.canBulkEvolveDecompo;
		resetType = data.resetType;
		awakeEvoType = data.awakeEvoType;
		exceedAwakeSkillSlotNum = data.exceedAwakeSkillSlotNum;
	}

	/// <summary>
	/// Shares only the skill data, textures and voice dictionary with data. Numbers, flags and
	/// string fields of this instance stay unchanged.
	/// </summary>
	public void SetCardRefelence(CardData data)
	{
		m_answerSkillDataList = data.m_answerSkillDataList;
		m_advAnswerSkillDataList = data.m_advAnswerSkillDataList;
		
		m_baseSpSkillData = data.m_baseSpSkillData;
		m_advancedSpSkillData = data.m_advancedSpSkillData;

		AwakeSkills = data.AwakeSkills;
		m_advancedStatusSkills = data.m_advancedStatusSkills;
		exceedAwakeSkills = data.exceedAwakeSkills;
		
		smallTexture		= data.smallTexture;
		middleTexture		= data.middleTexture;
		middle2Texture		= data.middle2Texture;
		middleSubAttrTexture	= data.middleSubAttrTexture;
		bigTexture		= data.bigTexture;
		
		voice = data.voice;
	}
#endregion
	public	void	PrepareTemporarySpChargeSkillData()
	{
		// Does nothing when DeckManager has no valid instance or no skill matches chargeSkillId.
		// Otherwise it installs the found skill and the charge rarity and attributes as temporary
		// overrides, so spSkillData, rarity, attr and IsAdSSActiveFlag can start reporting the
		// charge state.
		if(!EL_Singleton<DeckManager>.IsValid())
			return;

		SkillData skillData = EL_Singleton<DeckManager>.GetInstance().SearchSkillData(null,chargeSkillId,-1);

		if(skillData != null)
		{
			PrepareTemporarySpSkillData(skillData);
			PrepareTemporaryParam(chargeRarity,chargeAttr,chargeSubAttr);
		}

		
	}

	/// <summary>
	/// PrepareTemporarySpChargeSkillData applies these values. chargeAttr and chargeSubAttr start
	/// at -1, so when applied unchanged they override nothing.
	/// </summary>
	public int chargeSkillId;
	public int chargeRarity;
	public int chargeAttr = -1;
	public int chargeSubAttr =-1;
	/// <summary>
	/// While a temporary rarity is set, IsAdSSActiveFlag returns isChargeAdSSActiveFlag whenever
	/// this is true.
	/// </summary>
	public bool isChargeComplete;
	public bool isChargeAdSSActiveFlag;
	public bool isChargeResumeDestroy;
	public Card.SpSkillParam chargeParam;
	public bool isChargeOwner;

	public void ResetChargeParam()
	{
		// Returns the charge fields to their initial values. isChargeOwner is left as it is, and
		// temporary overrides already applied stay until ResetTemporarySpSkillData.
		this.chargeSkillId = 0;
		this.chargeRarity = 0;
		this.chargeAttr = -1;
		this.chargeSubAttr = -1;
		this.isChargeComplete = false;
		this.isChargeAdSSActiveFlag = false;
		this.isChargeResumeDestroy = false;
		this.chargeParam = null;
	}

	public bool IsAwokeChara()
	{
		if(this.awakeEvoType == AwakeEvoType.AwokeToAwake || this.awakeEvoType == AwakeEvoType.AwokeToNormal)
		{
			return true;
		}

		return false;
	}


	public bool isUsedStock;

	/// <summary>
	/// Check whether the gacha-card has voice object.
	/// </summary>
	/// <returns>
	/// 	<c>true</c> if this instance has gacha voice; otherwise, <c>false</c>.
	/// </returns>
	public	bool HasGachaVoice()
	{
		// True only when there is addition data whose voiceList has at least one entry.
		return (this.gachaCardAdditionData != null && this.gachaCardAdditionData.voiceList != null && this.gachaCardAdditionData.voiceList.Count > 0);
	}

	/// <summary>
	/// スペシャルスキルのLISTを返します
	/// </summary>
	/// <returns></returns>
	public List<SkillData> GetSpSkillList()
	{
		// Adds the base skill first, then the advanced one, skipping nulls, so the list has zero,
		// one or two entries whatever the AdSS state or temporary skill.
		List<SkillData> result = new List<SkillData>(2);
		var baseSp = this.m_baseSpSkillData;
		if(baseSp != null)
		{
			result.Add(baseSp);
		}
		var advSp  = this.m_advancedSpSkillData;
		if(advSp != null)
		{
			result.Add(advSp);
		}
		return result;
	}

	#region カード覚醒用メンバ変数等
	/// <summary>
	/// 覚醒スキル所持判定
	/// </summary>
	/// <returns>指定タイプの覚醒スキルを持っていればtrue</returns>
	/// <param name="awakeType">Awake type.</param>
	public bool IsContainAwake(SkillData.AwakeType awakeType)
	{
		// A linear scan comparing each awake skill's type with the enum value; a null AwakeSkills
		// gives false.
		if (this.AwakeSkills == null)
		{
			return false;
		}
		for (int count = 0; count < this.AwakeSkills.Length; ++count)
		{
			if (this.AwakeSkills[count].type == (int)awakeType)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	

	/// <summary>
	/// Cards.GetExtra2ImagePathを内部的に呼ぶラッパーです
	/// カードデータからcurrentExtraSetやownerを踏まえてフィギュアパスを取得したい場合はCardクラスのメソッドを介したほうが良いかもしれません。
	/// </summary>
	/// <returns>The card image path.</returns>
	/// <param name="imageSizeType">Image size type.</param>
	public string GetCardImagePath(int imageSizeType)
	{
		// Uses the effective rarity, including any temporary override. At 9 or above, size type 3
		// goes through Cards.GetExtra2ImagePath with middleImg2; every other case falls through to
		// getImageAccordingtoSizeType.
		if(this.rarity >= 9 && imageSizeType == 3)
		{
			return Cards.GetExtra2ImagePath(this.middleImg2);
		}
		return this.getImageAccordingtoSizeType(imageSizeType);
	}

	public bool HasExAwakeSupporter()
	{
		// The same check as IsContainAwake(SkillData.AwakeType.EX_AWAKE), with an extra early exit
		// for an empty array.
		if( this.AwakeSkills == null || this.AwakeSkills.Length <= 0 )
		{
			return false;
		}
		for( int count = this.AwakeSkills.Length, i = 0; i < count; i++ ) {
			if( this.AwakeSkills[i].type == (int)SkillData.AwakeType.EX_AWAKE ) {
				return true;
			}
		}
		return false;
	}
}
