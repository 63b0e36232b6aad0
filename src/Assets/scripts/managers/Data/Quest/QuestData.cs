/*
 * Turns one quest record from server JSON into public fields for display, map and battle views,
 * sound, limits and raid or PvN assets. json2Data is the entry point. It reads plain fields in
 * order, calls ParseBGM and ParseJINGLE, and stores one TalkData per TalkType through SetTalkData.
 * It then builds three submissions with parseSubmissionReward and calls json2raiddata, falling
 * back to single-enemy keys when no enemy list exists. The nested classes parse their own
 * sub-objects in the same way, and the query members below only read this parsed state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CheckLimit = Consts.LIMIT_QUEST_TYPE;

[Serializable]
public class QuestData : AbstractData
{
	/// <summary>
	/// Scenery kinds numbered from 0 in declaration order, with Max after the last real entry, so
	/// inserting a member shifts every later value.
	/// </summary>
	public enum FIELD_MODEL : int
	{
		DUNGEON = 0,
		GRASS,
		FOREST,
		HIGHWAY,
		DESERT,
		NIGHT_DESERT,
		ICE,
		WATERSIDE,
		RAID_BATTLE,
		STAIR,
		NIGHT_STAIR,
		RUINS,
		CITY,
		FOREST_XMAS,
		SANGOKU,
		WORLD_ZERO,
		TOWER_THUNDER,
		SHRINE,
		TOWER_THUNDER_ROOF,
		BASEBALL_PASSAGE,
		BASEBALL_DOME,
		BASEBALL_DOME_NIGHT,
		STREET,
		STREET_FLAMES,
		FOREST_RUINS,
		CHURCH,
		CHURCH_FLAMES,
		SOCCER,
		BEACH,
		RYOKAN,
		SK_CITY,
		SK_SHINRIN,
		SK_CITY_02,
		HILL,
		ORLANDI_BRIDGE,
		ORLANDI_STAIR,
		ORLANDI_ALTAR,
		ORLANDI_ALTAR_COLLAPSE,
		HILL_COLLAPSE,
		ORLANDI_BRIDGE_02,
		SNOW_RUINS,
		UNDERSEA_RUINS,
		SKY,
		SKY_CLOUD,
		RALTETRO,
		ACE,
		UNDER_CITY,
		OVER_CITY,
		PHAM_DAY,
		PHAM_NIGHT,
		PHAM_FLOWER,
		PHAM_FOREST,
		RAID_WCAT_RUIN,
		RAID_WCAT_PLAIN,
		WCAT_RUIN,
		WCAT_PLAIN,
		ABYSS_CODE03,
		ORLHA_REPORT02,
		DF_HYOUGA,
		DF_SABAKU,
		Max,
	}

	/// <summary>
	/// b_TimeZone and d_TimeZone are cast straight from the "b_timeZone" and "d_timeZone" integers,
	/// so this order must match the server numbering, with 0 meaning None.
	/// </summary>
	public enum TimeZone : int
	{
		None = 0,
		Morning,
		Daytime,
		Evening,
		Night,
		Other,
		Max
	}

	/// <summary>
	/// Cast directly from "b_weather" and "d_weather", so the numeric order of these members is
	/// what the server values map onto.
	/// </summary>
	public enum Weather : int
	{
		None = 0,
		Fine,				//晴れ
		Cloudy,				//曇り
		Rain,				//雨
		Thunder,			//雷
		Snow,				//雪
		Dark,				//闇
		SandStorm,			//砂嵐
		SnowSmall,			//小雪
		SnowStorm,			//吹雪
		Sparks,				//火の粉
		ZeroWorld,			//0の領域
		Wind,				//風
		Fireworks,			//花火
		Ghost,				//幽霊
		Bubble,				//泡が舞う
		Max,
	}
	
	/// <summary>
	/// Each member indexes one slot of m_talkdata. json2Data reads slot i from keys suffixed with
	/// i+1, so StartQuest uses "talkText1" and StartBoss uses "talkText5". Max sizes the array and
	/// bounds SetTalkData.
	/// </summary>
	public enum TalkType : int
	{
		StartQuest = 0,
		BeforBoss,
		FinishQuest,
		AfterBoss,
		StartBoss,
		Max,
	}

	/// <summary>
	/// Values are explicit and not sequential: KillReward and DefenseLineBattle sit at 10001 and
	/// 10002, while later members continue from 7. Compare additionalEventType against the cast
	/// value and never rely on declaration order.
	/// </summary>
	public enum AdditionalEventType : int
	{
		None 				= 0,		// 追加イベントなし
		TimeAttack			= 1,		// タイムアタック
		HighQuiz 			= 2,		// クイズ(ハイスコア記録)
		Rouret 				= 3,		// ルーレット
		TurnReward 			= 4,		// ターン毎にもらうカードか変わるイベント
		Die2 				= 5,		// インスタントメタル2 竜宮城
		OverKill			= 6,		// 法眼4、ワンターンキル
		KillReward			= 10001,	// E13追加報酬
		ScoreAttack			= 7,		// スコアアタック
		ScoreAttackNoRank	= 8,		// スコアアタック(ランキングなし)
		DefenseLineBattle 	= 10002,	// ディフェンスライン
		QTERightBrainScoreAndTurn	= 9,	// イナバウアー /エクスターミネーター
		CollectTreasureUseSkill = 10,	// 冒険者の宝
		CollectCoinsScore	= 11,		// トレジャー・ハンター・メタル
		ScoreAndTurnCoin	= 12,		// チャレンジ・ジュエラー
		Die3				= 13,		// インスタントメタル3 竜宮城2
		NewSuzaku			= 14,		// 新 朱雀りゅーと
		TurnAndAverageNoRank= 15,		// コーディネーター(ランキングなし)
		EndlessBattle		= 16,		// エンドレスバトル / ログボ
		ScoreAndTurnPieceCollect	= 17,	// チャレンジ・ジュエラー2
		Estrella2			= 18,		// エストレージャ2
		EndlessBattleWithOrb= 19,		// エンドレスバトル（オーブ）
		TurnStartAction		= 20,		// ターンスタートアクション
		IdolCats2			= 21,		// アイドルキャッツ2
		TowerDungeon		= 22,		// とあるタワーダンジョン
		AirPirates			= 23,		// エア・パイレーツ
		CPC					= 24,		// CPチャレンジ
		CollectVariousPiece	= 25,		// 希望と苦悩の星 (クラシックネコアルクとモンストカオス)
		SendPiece			= 26,		// 希望と苦悩の星 (配布配布)
		Hagan4				= 27,		// 法眼イベント第4章
	}

	/// <summary>
	/// Numbered from 0 in order. conditionType holds the raw "type" from the clientDeckCondition
	/// object, and is -1 when that object is absent.
	/// </summary>
	public enum ConditionEventType : int
	{
		Name = 0,
		CostOddOrEven,
		CardApart,
		BreedApart,
		SpecificBreed,
		OnlyOneAttr,
		OnlyMultiAttr,
		SpecifitNotBreed,
		SpecificExAwake,
		AllAttr,
		LimitedAttrCount,
	}
	
	/// <summary>
	/// Keys read by ParseBGM. The three intro keys name sub-objects whose own "id" and "lngth"
	/// entries are read through KEY_INTRO_BGM_ID and KEY_INTRO_BGM_LENGTH.
	/// </summary>
	private static readonly string KEY_FIELD_BGM 			= "bgmId";
	private static readonly string KEY_BATTLE_BGM 		= "btlBgmId";
	private static readonly string KEY_BOSS_BGM 			= "bossBgmId";
	private static readonly string KEY_FIELD_INTRO_BGM 	= "bgmIntr";
	private static readonly string KEY_BATTLE_INTRO_BGM 	= "btlBgmIntr";
	private static readonly string KEY_BOSS_INTRO_BGM 	= "bossBgmIntr";
	private static readonly string KEY_INTRO_BGM_ID		= "id";
	private static readonly string KEY_INTRO_BGM_LENGTH	= "lngth";
	/// <summary>
	/// Read into fieldSkipFlag, which only the value 1 turns on.
	/// </summary>
	private static readonly string FIELDSKIPFLAG			= "fldSkpFlg";

	/// <summary>
	/// Keys read by ParseJINGLE. Each one overrides its jingle field only when present.
	/// </summary>
	private static readonly string KEY_BATTLE_JINGLE		= "trpNrSeIdx";
	private static readonly string KEY_BOSS_BATTLE_JINGLE	= "trpBsSeIdx";
	private static readonly string KEY_CLEAR_JINGLE		= "qcSeIdx";
	
	/// <summary>
	/// The object under this key is parsed into notEntryQuestData.
	/// </summary>
	private static readonly string KEY_LIMIT_OPTION		= "lmtOpt";

	/// <summary>
	/// Key of an object whose type, value and text entries fill conditionType, conditionValue and
	/// conditionText.
	/// </summary>
	private static readonly string KEY_CLIENT_DECK_CONDITION = "clientDeckCondition";
	private static readonly string KEY_CLIENT_DECK_CONDITION_TYPE = "type";
	private static readonly string KEY_CLIENT_DECK_CONDITION_VALUE = "value";
	private static readonly string KEY_CLIENT_DECK_CONDITION_TEXT = "text";
	
	private static readonly string KEY_PVNMUSOU_QUEST_APPEND_DATA = "enemyCorpsQuestInfo";

	/// <summary>
	/// Matches the three sm1 to sm3 key groups that json2Data reads into subMissionDataList.
	/// </summary>
	public const int SUBMISSION_MAX = 3;

	//--------------------------------
	[Serializable]
	public class ClientCheckLimit : AbstractData
	{
		/// <summary>
		/// The defaults give a NONE limit with an empty value, which is how json2Data creates each
		/// entry before calling json2Data on it.
		/// </summary>
		public ClientCheckLimit( Consts.LIMIT_QUEST_TYPE type = Consts.LIMIT_QUEST_TYPE.NONE, string value = "" )
		{
			TYPE = type;
			VALUE = value;
		}
		
		public Consts.LIMIT_QUEST_TYPE TYPE { get; set; }
		public string VALUE { get; set; }
		
		/// <summary>
		/// The numeric "type" is cast to the enum without a range check, so an unknown number still
		/// becomes a LIMIT_QUEST_TYPE value. validateData rejects only negatives.
		/// </summary>
		public override void json2Data( JSONObject jsonObject )
		{
			TYPE 	= (Consts.LIMIT_QUEST_TYPE)getJsonIntField( jsonObject, "type" );
			VALUE 	= getJsonStrField( jsonObject, "value" );
		}
		
		/// <summary>
		/// Writes the same two keys that json2Data reads, so a round trip keeps TYPE and VALUE.
		/// </summary>
		public JSONObject data2Json()
		{
			JSONObject obj = new JSONObject( JSONObject.Type.OBJECT );
			obj.AddField( "type", (int)TYPE );
			obj.AddField( "value", VALUE );
			return obj;
		}
		
		public override bool validateData()
		{
			return (0 <= (int)TYPE);
		}
		
		/// <summary>
		/// VALUE is stored as text. int.TryParse leaves ret at 0 on failure, so "3" gives 3 while
		/// "" or "abc" give 0. CheckContinueEnable then treats that 0 as an allowance of zero
		/// continues.
		/// </summary>
		public int getIntValue()
		{
			int ret = 0;
			int.TryParse( VALUE, out ret );
			return ret;
		}
	}

	[Serializable]
	public class PvnMusouQuestAppendData : AbstractData
	{
		/// <summary>
		/// Sentinel for a missing "clearTurn". GetQuestLimitTurn passes it through, and
		/// GetVariableTextRowNum treats any value at or below 0 as no turn row.
		/// </summary>
		public const int NO_DEFINED_CLEAR_TURN	= -1;
		public const int DEFAULT_ASSET_VERSION	= 1;

		public int			clearTurn		= NO_DEFINED_CLEAR_TURN;
		public int			assetVersion	= 1;
		public string		cameraAsset;
		/// <summary>
		/// Maps short asset keys to asset names. It is null until json2Data runs and is never null
		/// afterwards, because the branch for an absent group assigns an empty dictionary.
		/// </summary>
		public Dictionary<string, string>	assetDict		= null;

		/// <summary>
		/// Reads the clear turn and the asset group version with defaults, then copies the "ast"
		/// object into assetDict. The camera entry is moved into cameraAsset and removed from the
		/// dictionary; if "ast" has no camera entry, cameraAsset keeps its earlier value, null on a
		/// fresh instance. Without "ast", cameraAsset is empty and every name getter returns an
		/// empty string.
		/// </summary>
		public override void json2Data( JSONObject jsonObject )
		{
			clearTurn = jsonObject.GetInt( KEY_BATTLE_LIMIT_TURN, 							NO_DEFINED_CLEAR_TURN );
			assetVersion = jsonObject.GetInt( KEY_ASSET_GROUP_VER, 							DEFAULT_ASSET_VERSION );

			if ( jsonObject.HasField( KEY_ASSET_GROUP ) ) {
				assetDict = jsonObject.GetField( KEY_ASSET_GROUP ).ToDictionary();

				if ( assetDict.ContainsKey( KEY_ASSET_BATTLE_CAM ) ) {
					cameraAsset = assetDict[KEY_ASSET_BATTLE_CAM];
					assetDict.Remove( KEY_ASSET_BATTLE_CAM );

				}

				// These two entries are added whatever the server sent. Whenever the group exists,
				// GetNewRecordAssetName and GetFinishTextAssetName return these fixed names.
				assetDict.Add( KEY_ASSET_NEW_RECORD, "NewRecord_Total" );
				assetDict.Add( KEY_ASSET_FINISH_TEXT, "EF_FINISH" );	// ターン終了は使用できないので追加

			} else {
				cameraAsset	= string.Empty;
				assetDict	= new Dictionary<string, string>();
			}
		}
		
		/// <summary>
		/// Fails when astVer is below 1, or when assetDict was never set because json2Data has not
		/// run.
		/// </summary>
		public override bool validateData()
		{
			if ( assetVersion < DEFAULT_ASSET_VERSION ) {
				// バージョンが正しくない
				return false;
			}

			if ( assetDict == null ) {
				// アセットがない
				return false;
			}

			return true;
		}
		
		public string GetCameraAssetName()
		{
			return cameraAsset;
		}

		public string GetBlowAwayAssetName()
		{
			return GetAssetName( KEY_ASSET_BLOW_AWAY );
		}
		public string GetDamageFontAssetName()
		{
			return GetAssetName( KEY_ASSET_DAMAGE_FONT );
		}
		public string GetAttackEffectAssetName()
		{
			return GetAssetName( KEY_ASSET_ATTACK_EFFECT );
		}
		public string GetSkillExplosionAssetName()
		{
			return GetAssetName( KEY_ASSET_SKILL_EXPLOSION );
		}
		public string GetEncountAssetName()
		{
			return GetAssetName( KEY_ASSET_ENCOUNT );
		}
		public string GetEncountEnemyAssetName()
		{
			return GetAssetName( KEY_ASSET_ENCOUNT_ENEMY );
		}
		public string GetBossAppearAssetName()
		{
			return GetAssetName( KEY_ASSET_BOSS_APPEAR );
		}
		public string GetSkillCountAssetName()
		{
			return GetAssetName( KEY_ASSET_SKILL_COUNT );
		}
		public string GetRestTurnAssetName()
		{
			return GetAssetName( KEY_ASSET_REST_TURN );
		}
		public string GetNewRecordAssetName()
		{
			return GetAssetName( KEY_ASSET_NEW_RECORD );
		}
		public string GetFinishTextAssetName()
		{
			return GetAssetName( KEY_ASSET_FINISH_TEXT );
		}

		/// <summary>
		/// Shared lookup behind the named getters. It returns an empty string for a missing or
		/// empty dictionary, for a null or empty key, and for an absent key, so callers test the
		/// result with IsNullOrEmpty.
		/// </summary>
		protected string GetAssetName( string _key )
		{
			if ( assetDict == null || assetDict.Count < 1 ) {
				return string.Empty;
			}

			if ( string.IsNullOrEmpty( _key ) ) {
				return string.Empty;
			}

			string	assetName	= string.Empty;
			if ( !assetDict.TryGetValue( _key, out assetName ) ) {
				// On a miss, TryGetValue writes null into assetName, so it is reset here to keep
				// the empty-string result.
				assetName	= string.Empty;
			}
				  
			return assetName;
		}

		/// <summary>
		/// KEY_BATTLE_LIMIT_TURN and KEY_ASSET_GROUP_VER are read from the parent object beside
		/// "ast". The other keys index assetDict, where json2Data itself inserts the new-record and
		/// finish-text entries.
		/// </summary>
		protected static readonly string	KEY_BATTLE_LIMIT_TURN			= "clearTurn";
		protected static readonly string	KEY_ASSET_GROUP					= "ast";
		protected static readonly string	KEY_ASSET_GROUP_VER				= "astVer";
		protected static readonly string	KEY_ASSET_BATTLE_CAM			= "cmr";
		protected static readonly string	KEY_ASSET_BLOW_AWAY				= "blw";
		protected static readonly string	KEY_ASSET_DAMAGE_FONT			= "dmg";
		protected static readonly string	KEY_ASSET_ATTACK_EFFECT			= "atflt";
		protected static readonly string	KEY_ASSET_SKILL_EXPLOSION		= "spep";
		protected static readonly string	KEY_ASSET_ENCOUNT				= "encut";
		protected static readonly string	KEY_ASSET_ENCOUNT_ENEMY			= "enemy";
		protected static readonly string	KEY_ASSET_BOSS_APPEAR			= "boss";
		protected static readonly string	KEY_ASSET_SKILL_COUNT			= "spcnt";
		protected static readonly string	KEY_ASSET_REST_TURN				= "lmtrn";
		protected static readonly string	KEY_ASSET_NEW_RECORD			= "HOGE";
		protected static readonly string	KEY_ASSET_FINISH_TEXT			= "FUGA";
	}

	public class TalkData
	{
		public string	talkText; // 会話
		public string	talkImg; // 話者画像
		public string	talkSound; // ボイスキュー
		public string	talkSE; // SEキュー
		public int      talkId;
        public int      uiType;

		/// <summary>
		/// A null object or an empty talkText counts as empty even when talkId is set.
		/// HasTalkScript differs: it looks only at talkId.
		/// </summary>
		public static bool IsNullOrEmpty( TalkData talkData )
		{
			if ( talkData == null ) {
				return true;
			}

			if ( string.IsNullOrEmpty( talkData.talkText ) ) {
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// json2Data builds this only when "requiredActionPoint" is present, and IsItemConsumingQuest
	/// tests for its presence.
	/// </summary>
	public class RequiredActionPoint
	{
		public string useStrHead;
		public string useStrUnit;
		public int usePt;
		public string ptUnit;
	}
	
	public enum CoopType : int
	{
		Single = 0,		// ソロ
		Coop,			// 協力
		SingleWithCoop,	// ソロだか、協力の表示が出る
		
		Max,
	}

	/// <summary>
	/// One entry of "repopEnmyAsstList", built by json2raiddata.
	/// </summary>
	public class RaidRepopEnemyAssetBundleData : AbstractData
	{
		public string enemyAnimAssetName;
		public int enemyAnimVersionId;
		public string enemyModelAssetName;
		public int enemyModelVersionId;
		public string aiScriptAssetName;
		public int aiScriptVersionId;
		public int dependEnemyId = -1;

		/// <summary>
		/// When "id" is missing, dependEnemyId falls back to 0 here rather than to the -1 field
		/// initializer. The model and AI version keys also default to 0, while "anmVer" is read
		/// directly from the field's number.
		/// </summary>
		public override void json2Data( JSONObject jsonObject )
		{
			// RESTでの仕様書とキー名が違う
			dependEnemyId		= jsonObject.GetInt( "id", 0 );
			enemyAnimAssetName	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "anmAsstNm" ) );
			enemyAnimVersionId	= (int)jsonObject.GetField( "anmVer" ).n;
			enemyModelAssetName	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "mdlAsstNm" ) );
			enemyModelVersionId	= jsonObject.GetInt( "mdlVer", 0 );
			aiScriptAssetName 	= convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "emAiSctAsstNm" ) );
			aiScriptVersionId 	= jsonObject.GetInt( "emAiSctVer", 0 );
		}

		/// <summary>
		/// Accepts every entry, whatever its content.
		/// </summary>
		public override bool validateData()
		{
			return true;
		}
	}
	
	//--
	public int 		id;
	public int		id4StepGen;		//フィールド系の面生成用（仕様変更）
	public int		bossType;		//ボス面のタイプ
	public string 	title;
	public string 	secondTitle;
	public string 	stageTitle;
	public string 	text;
	public int requiredAction;
	public int step;
	public int onlyTalkFlg;
	public int clearCount;		//このクエストをクリアした回数
	public int m_FirstClear;	//イベントクエストの初回クリアフラグ　値がnullの場合アリ -1:nullアリ
	public string	msg1;
	public int	progressMsg1;
	public string 	msg2;
	public int	progressMsg2;
	public string	msg3;
	public int	progressMsg3;
	public string	msg4;
	public int	progressMsg4;
	/// <summary>
	/// json2Data overwrites this from "stepTime", falling back to DEFAULT_PROGRESS_TIME, so the
	/// initializer only matters before parsing.
	/// </summary>
	public float progressTime = 2f;		//マス移動の早さ
	public RequiredActionPoint requiredActionPoint;
	/// <summary>
	/// Set to null at the start of parsing and replaced by the "nvgAssetList" object when that key
	/// is present. HasBossEffectAsset and GetBossEffectAssetName read it.
	/// </summary>
	public Dictionary<string, string> nvgAssetList;

	/// <summary>
	/// Key and default for Is_NewGenrePanelType. Any non-zero value turns it on.
	/// </summary>
	public const string	IS_NEW_GENRE_PANEL_UI_KEY_FOR_ANSWER4	= "frChicQizUi";
	public const int		IS_NEW_GENRE_PANEL_UI_FOR_ANSWER4		= 0;

	/// <summary>
	/// Key and default for Is_EnableDispDarkLightIcon. The default of 0 leaves the icon off.
	/// </summary>
	public const string	IS_DISP_DARK_LIGHT_RELATION_KEY			= "attrLDic";
	public const int		UNDISPLAY_DARK_LIGHT_ICON				= 0;
	
	// クエスト制約
	public int requiredRating;		//必要レート
	
	// PvN用
	public bool isPvnMode = false;
	public string pvnRatingInfo;	// PvNの三角形

	public int additionalEventType;
	private const string KEY_ADDITIONAL_EVENT_TYPE = "addEvType";
	private const string KEY_CLEARDECK_STATUS_QUEST = "clrDkQst";
	public int clearDeckStatusQuest;	// デッキ合成中表示応援クエスト
	public int eventQuestRaidBossID;
	public string raidDepartureVoice = string.Empty;	// エクストラモンスター出撃ボイス
	public const string	KEY_QUEST_DEPARTURE_VOICE				= "qstSrt";
	public int raidDepartureVoiceAssetVer;
	public const string	KEY_QUEST_DEPARTURE_VOICE_ASSET_VER		= "qstSrtVer";
	public const string	KEY_EVENTQUEST_RAIDBOSSID				= "crGrId";
	
	public int bgmId;
	/// <summary>
	/// -1 means not given. ParseBGM replaces -1 with a fixed ID chosen by isPvnMode.
	/// </summary>
	public int btlBgmId = -1;
	public int bossBgmId = -1;
	/// <summary>
	/// Intro IDs use -1 for none, which HasFieldIntroBGM and its siblings test. ParseBGM resets
	/// them when their keys are absent.
	/// </summary>
	private int m_introBgmId = -1;
	private int m_introBtlBgmId = -1;
	private int m_introBossBgmId = -1;
	public const string	KEY_QUESTPROGRESS_TIME					= "stepTime";
	public const float DEFAULT_PROGRESS_TIME								= 2.0f;
	private float m_introBgmLength;
	private float m_introBtlBgmLength;
	private float m_introBossBgmLength;
	
	/// <summary>
	/// Continue limits for each puzzle kind. Each is read from its MAX_PANEL_COUNT_KEY_* key with a
	/// default of 2.
	/// </summary>
	public int MaxPanelCount_Slide;
	public int MaxPanelCount_ChangeChara;
	public int MaxPanelCount_LineMatch;
	public int MAxPanelCount_MultiAnswer;
	public int MaxPanelCount_JudgeGroup;
	public int MaxPanelCount_TraceChara;
	public bool Is_NewGenrePanelType;
	
	public bool isPanelAllAttrMode;
	
	// 4パズル用コンティニュー回数制限
	public const string	MAX_PANEL_COUNT_KEY_SLIDE		= "4PlMxSldQzCnt";
	public const string	MAX_PANEL_COUNT_KEY_CHANGECHARA	= "4PlMxChChrQzCnt";
	public const string	MAX_PANEL_COUNT_KEY_LINEMATCH	= "4PlMxLnMtchQzCnt";
	public const string	MAX_PANEL_COUNT_KEY_MULTIANSWER	= "4PlMxMltAnsQzCnt";
	public const string	MAX_PANEL_COUNT_KEY_JUDGEGROUP	= "4PlMxGrQzCnt";
	public const string	MAX_PANEL_COUNT_KEY_TRACECHARA	= "4PlMxTrChrQzCnt";
	public const int 		MAX_PANEL_COUNT_SLIDE			= 2;
	public const int		MAX_PANEL_COUNT_CHANGECHARA		= 2;
	public const int		MAX_PANEL_COUNT_LINEMATCH		= 2;
	public const int		MAX_PANEL_COUNT_MULTIANSWER		= 2;
	public const int		MAX_PANEL_COUNT_JUDGEGROUP		= 2;
	public const int		MAX_PANEL_COUNT_TRACECHARA		= 2;
	
	
	public string eventStr;
	public int eventCol_r;
	public int eventCol_g;
	public int eventCol_b;
	/// <summary>
	/// Converts the 0-255 integers from "cpStrColor" on every read. For example, r = 255, g = 128,
	/// b = 0 gives roughly (1.0, 0.502, 0.0).
	/// </summary>
	public UnityEngine.Color eventColor { get { return new UnityEngine.Color(eventCol_r / 255.0f, eventCol_g / 255.0f, eventCol_b / 255.0f); } }
	
	public  string				limitStr;		// 制限表示テキスト
	public	bool				limitColChanged;// 制限表示は指定カラー
	public	float				limitCol_r;		// 制限表示カラー
	public	float				limitCol_g;		// 制限表示カラー
	public	float				limitCol_b;		// 制限表示カラー
	/// <summary>
	/// Unlike eventColor, these components are already divided by 255 at parse time, so they are
	/// used as they are. They stay 0, which is black, unless "lmtStrColor" is present.
	/// </summary>
	public	UnityEngine.Color	limitColor { get { return new UnityEngine.Color( limitCol_r, limitCol_g, limitCol_b ); } }

	/// <summary>
	/// json2Data recreates this list on every parse, so after parsing it is never null, even when
	/// there are no limits.
	/// </summary>
	public List<ClientCheckLimit> limitConditions;			// クライアントで判断する制限条件(複数条件を制限として持つ)
	public List<int> serverAllowedDeckNoList;				// サーバ判定したデッキ番号リスト（今はないかもしれない）
	public bool Is_EnableDispDarkLightIcon;					// ライトダーク表示のON / OFF

	/// <summary>
	/// Holds three entries when sm1Status, sm2Status and sm3Status are all present. Otherwise
	/// json2Data does not assign it, and isExistSubMission tests it for null.
	/// </summary>
	public SubMissionData[] subMissionDataList;

	public RaidSubmissionReceiveData raidSubmissionRecvData;
	public int raidDif;
	
	/// <summary>
	/// Changed only when "enableQuest" exists, and then it is true only for the value 1.
	/// </summary>
	public bool serverAllowedQuest = true;	// このクエストはサーバが許可している
	
	public int eventptRatio;
	public string DropIconTexture;
	public string DropTreasureTexture;
	public List<string> DropUI_Texture;
	public List<Texture2D> DropUITexture2dList;
	
	/// <summary>
	/// json2Data sets this to true before building submissions. parseSubmissionReward clears it
	/// when any of the three RewardDetail objects is missing.
	/// </summary>
	public bool isCanShowSubmissionReward = true;


	/// <summary>
	/// True only when "clrDkQst" equals 1. The key defaults to 0 when absent.
	/// </summary>
	public bool OpenClearDeck()
	{
		return clearDeckStatusQuest == 1;
	}

	/// <summary>
	/// Reads "crGrId", which is 0 when absent. Any non-zero ID counts.
	/// </summary>
	public bool HasEventQuestRaidBossID()
	{
		return (eventQuestRaidBossID==0) ? false:true;
	}
	
	//---------------------------------------
	//マップ・戦闘ビューのモデル・テクスチャ
	public int		b_modelType;
	/// <summary>
	/// Two parallel model sets, b_ and d_, each read from keys carrying that prefix.
	/// </summary>
	public int		b_versionId;
	public string	b_assetName;
	/// <summary>
	/// Ten slots that match the keys b_texture1 to b_texture10. Only bTexNum of them are filled,
	/// and not necessarily the first ones.
	/// </summary>
	public string[]	b_texture 			= new string[10];
	public Texture2D[] 	bTexture2dList		= new Texture2D[10];
	/// <summary>
	/// Incremented once for each usable texture key in json2Data.
	/// </summary>
	public int		bTexNum;
	public TimeZone	b_TimeZone;
	public Weather	b_Weather;
	
	public int		d_modelType;
	public int		d_versionId;
	public string	d_assetName;
	public string[]	d_texture 			= new string[10];
	public Texture2D[] 	dTexture2dList		= new Texture2D[10];
	public int		dTexNum;
	public TimeZone	d_TimeZone;
	public Weather	d_Weather;

	public int raidApkMinVer;
	public int raidEffectVersion;
	public int raidBossId;
	public int raidBossType = 1;
	/// <summary>
	/// Parsed from the comma-separated "d_fieldSpeed". fieldSpeedListMax holds its length.
	/// </summary>
	public float[] fieldSpeedList;
	public int fieldSpeedListMax;

	// PvN戦闘用アセット情報
	public string[] enemyAnimAssetNameList;
	public int[] enemyAnimVersionIdList;
	public string[] enemyModelAssetNameList;
	public int[] enemyModelVersionIdList;
	public string[] aiScriptAssetNameList;
	public int[] aiScriptVersionIdList;
	/// <summary>
	/// Starts empty and is replaced only when json2raiddata finds "repopEnmyAsstList".
	/// </summary>
	public List<RaidRepopEnemyAssetBundleData> raidRepopEnemyAssetBundleDataList = new List<RaidRepopEnemyAssetBundleData>();
	public string camAnimAssetName = string.Empty;
	public int camAnimVersionId;
	public string battleMapAssetName = string.Empty;
	public int battleMapVersionId;
	public string seAssetName = string.Empty;
	public int seAssetVersionId;
	/// <summary>
	/// -1 means no extra BGM. hasRaidExBgmID also requires a positive version.
	/// </summary>
	public int exBgmId = -1;
	public int exBgmVersionId;
	public string avatarModelAssetName = string.Empty;
	public int avatarModelVersionId;
	public bool isRaidNoContinue;	// コンティニュー可能回数がない
	
	/// <summary>
	/// Set only when "snglQstCpRd" is present, after that object's raid assets have been parsed.
	/// </summary>
	public bool singleRaidFlag = false;
	public string singleRaidPanelAssetName = string.Empty;
	public int singleRaidPanelVersionId;	// シングル勝負エフェクトアセットのバージョンタグ
	public bool fieldSkipFlag;
	
	public bool isTalkScript;
	public bool HasNotViewTalkScript;
	/// <summary>
	/// Raw quest state from the server. IsNormalQuestCleared compares it against 2, and the
	/// talk-script check in json2Data compares it against 4.
	/// </summary>
	public int state;

	//	PvN用ミッションフラグ(エンドレスバトルだか、現状厄災戦では使っておらず、エンドレスバトルで使的状態)
	public int twMnClQst;

	public DifficultyMode difficultyMode;

	public List<RaidEnemyPartsData> raidPartsDataList;

	// クエスト順番数	（降臨は降臨番号）
	public int questOrder;

	/// <summary>
	/// Null rather than empty when the server list is empty, so a single null check covers both
	/// cases.
	/// </summary>
	public List<SupporterData> supporterList;		// サポーター情報リスト
	public List<UnSupporterData> unSupporterList;	// 不参加サポーター情報リスト

	// タイムアタッククリア情報
	public QuestBestTimeData questBestTimeData = null;

	public bool isDoneSetAwakeChainProtection;
	public bool isRemainAwakeChainProtection;

	public string victoryAssetName = string.Empty;
	public int victoryAssetVer;

	/// <summary>
	/// Present only for quests that carry "enemyCorpsQuestInfo". Without it, GetQuestLimitTurn
	/// returns -1.
	/// </summary>
	public PvnMusouQuestAppendData	musouAppendData = null;

	public bool qtMemChk;

	/// <summary>
	/// True when json2Data found "requiredActionPoint".
	/// </summary>
	public bool IsItemConsumingQuest
	{
		get{return requiredActionPoint!=null;}
	}
	
	// クリア後のボス発生警告演出の表示
	public RaidShoutNewLocalData	raidShoutNewLocalData = null;

	// 攻撃アクション前カットイン再生済みフラグ
	public bool isAlreadyPlayedBeforeAttackCuttInEffect = false;
	// ターンスタートカットイン再生済みフラグ
	public bool isAlreadyPlayedTurnStartCuttInEffect = false;
	// ターンスタートエフェクト再生済みフラグ
	public bool isAlreadyPlayedTurnStartEffect = false;
	
	/// <summary>
	/// Rebuilt by json2raiddata from "extraMdlAstLst", and null otherwise.
	/// </summary>
	public RaidExtraAssetData	raidExtraAssetData = null;

	/// <summary>
	/// -1 unless a clientDeckCondition object supplies a type.
	/// </summary>
	public int conditionType = -1;
	public bool isEnabledQuizEasyMode;
	public string conditionText;
	public string conditionValue;
	public int linkingPanelNum;
	public NotEntryQuestData notEntryQuestData;
	/// <summary>
	/// Per-skill counters keyed by awake skill ID, changed only through GetCountUseAwakeSkill and
	/// SetCountUseAwakeSkill. json2Data does not touch them.
	/// </summary>
	public Dictionary<int, int> countUseAwakeSkillDict = new Dictionary<int, int>();

	public string confirmCostOverQuestEntryText = string.Empty;

	public int moveAssetVer;
	public string moveAssetPath = string.Empty;

	/// <summary>
	/// Keys for entries of nvgAssetList and related assets. NVG_BOSS_EFFECT_ASSET_KEY is the one
	/// read by HasBossEffectAsset and GetBossEffectAssetName.
	/// </summary>
	public const int		NVG_MSG_MAX						= 4;
	public const string		NVG_BUNDLE_KEY					= "image";
	public const string		NVG_BUNDLE_NEKOWIZ_KEY			= "asset";
	public const string 	NVG_VOICE_KEY_BASE				= "msg";
	public const string 	NVG_VERSION_KEY					= "ver";
	public const string		NVG_CLEAR_ASSET_KEY				= "clearAsset";
	public const string		NVG_CLEAR_VER_KEY				= "clearVer";
	public const string		NVG_BOSSENCOUNT_ASSET_KEY		= "bossEncountAsset";
	public const string		NVG_BOSSENCOUNT_VER_KEY			= "bossEncountVer";
	public const string		NVG_BOSS_EFFECT_ASSET_KEY		= "bossEncntEffctAst";
	public const string		NVG_BOSS_EFFECT_VER_KEY			= "bossEncntEffctAstVer";

	/// <summary>
	/// Key for linkingPanelNum, which defaults to 0.
	/// </summary>
	public const string		IS_LINKING_PANEL_NUM			= "heroOvDr";
	public const string		CUT_IN_EFFECT_ASSET_NAME		= "cutinAst";
	public const string		CUT_IN_EFFECT_ASSET_VER			= "cutinAstVer";

	/// <summary>
	/// These defaults stay unless ParseJINGLE finds the matching key.
	/// </summary>
	public int triumphJingleId = 2;
	public int triumphBossJingleId = 2;
	public int clearJingleId = 1;

	/// <summary>
	/// True for any state above 2, so a state of 3 or more counts as cleared.
	/// </summary>
	public bool IsNormalQuestCleared()
	{
		return (2 < this.state);
	}

	/// <summary>
	/// True only when nvgAssetList exists, is non-empty, and holds a non-empty name under the boss
	/// effect key.
	/// </summary>
	public bool HasBossEffectAsset
	{
		get
		{
			if( (null == nvgAssetList) || (nvgAssetList.Count < 1) ) {
				return false;
			}

			string assetName = string.Empty;
			bool isGetName = nvgAssetList.TryGetValue( NVG_BOSS_EFFECT_ASSET_KEY, out assetName );
			if( !isGetName ) {
				return false;
			}

			return (!string.IsNullOrEmpty(assetName));
		}
	}

	/// <summary>
	/// Returns empty for a missing or empty dictionary. When the dictionary has entries but lacks
	/// the key, TryGetValue leaves null, so callers should test with IsNullOrEmpty or check
	/// HasBossEffectAsset first.
	/// </summary>
	public string GetBossEffectAssetName()
	{
		if( (null == nvgAssetList) || (nvgAssetList.Count < 1) ) {
			return string.Empty;
		}

		string assetName = string.Empty;
		nvgAssetList.TryGetValue( NVG_BOSS_EFFECT_ASSET_KEY, out assetName );
		return assetName;
	}

	/// <summary>
	/// Returns 0 for an unknown skill, because TryGetValue writes default(int) on a miss. It also
	/// returns 0 when the dictionary is null.
	/// </summary>
	public int GetCountUseAwakeSkill(int awakeSkillId)
	{
		int count = 0;
		if(countUseAwakeSkillDict != null)
		{
			countUseAwakeSkillDict.TryGetValue(awakeSkillId, out count);
		}
		return count;
	}

	/// <summary>
	/// Overwrites an existing count or adds a new one, and does nothing when the dictionary is
	/// null.
	/// </summary>
	public void SetCountUseAwakeSkill(int awakeSkillId, int count)
	{
		if(countUseAwakeSkillDict != null)
		{
			if(countUseAwakeSkillDict.ContainsKey(awakeSkillId))
				countUseAwakeSkillDict[awakeSkillId] = count;
			else
				countUseAwakeSkillDict.Add(awakeSkillId, count);
		}
	}

	/// <summary>
	/// Reads the whole record in a fixed order: identity and texts, costs, sound, limits, map and
	/// battle view data, talk slots, submissions, raid assets, then the remaining flags. Many
	/// fields are assigned only when their key is present, so on a reused instance those keep
	/// earlier values. Fields such as nvgAssetList, limitConditions and raidSubmissionRecvData are
	/// reset here and start fresh on each call.
	/// </summary>
	public override void json2Data( JSONObject jsonObject )
	{
		id = getJsonIntField( jsonObject, "id" );
		// Called right after id, so a subclass that overrides setId can read the step-generation
		// ID differently before anything else is parsed.
		setId( jsonObject );

		bossType = getJsonIntField( jsonObject, "bossType" );
		title = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "title" ), false );
		secondTitle = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "sndTitle" ), false );
		text = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "text" ), false );
		requiredAction = getJsonIntField( jsonObject, "requiredAction" );
		step = getJsonIntField( jsonObject, "step" );
		clearCount = getJsonIntField( jsonObject, "clearCount" );

		msg1 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg1" ), false );
		progressMsg1 = getJsonIntField( jsonObject, "progressMsg1" );

		msg2 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg2" ), false );
		progressMsg2 = getJsonIntField( jsonObject, "progressMsg2" );

		msg3 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg3" ), false );
		progressMsg3 = getJsonIntField( jsonObject, "progressMsg3" );

		msg4 = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "msg4" ), false );
		progressMsg4 = getJsonIntField( jsonObject, "progressMsg4" );

		if( jsonObject.HasField( "requiredActionPoint" ) ) {
			requiredActionPoint = new RequiredActionPoint();
			JSONObject requiredActionPointJO = jsonObject.GetField( "requiredActionPoint" );
			
			requiredActionPoint.useStrHead = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( requiredActionPointJO, "useStrHead" ), false );
			requiredActionPoint.useStrUnit = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( requiredActionPointJO, "useStrUnit" ), false );
			requiredActionPoint.usePt = getJsonIntField( requiredActionPointJO, "usePt" );
			requiredActionPoint.ptUnit = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( requiredActionPointJO, "ptUnit" ), false );
		}
		
		//音声
		nvgAssetList = null;
		// When the key is missing, nvgAssetList stays null, which the boss-effect helpers treat as
		// no asset.
		if( jsonObject.HasField( "nvgAssetList" ) ) {
			JSONObject nvgJO = jsonObject.GetField( "nvgAssetList" );
			nvgAssetList = nvgJO.ToDictionary();
		}
		
		state = getJsonIntField( jsonObject, "state" );
		// difficultyMode and questOrder keep their previous values when their keys are absent.
		if (jsonObject.HasField("mode")) {
			difficultyMode = (DifficultyMode)getJsonIntField( jsonObject, "mode" );
		}
		
		if( jsonObject.HasField("order") ) {
			questOrder = getJsonIntField( jsonObject, "order" );
		}
		
		pvnRatingInfo = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "pvnRatingInfo" ), false );
		
		// ドロップ景品
		if(jsonObject.HasField("eventPtRatio"))
		{
			eventptRatio = getJsonIntField( jsonObject, "eventPtRatio" );
		}
		
		// ドロップイベント表示
		DropUI_Texture = new List<string>();
		// フレンドチョコ@暫定対応(二つそれぞれにパスが必要)
		JSONObject eventPtJO = jsonObject.GetField("eventPt");
		// The prefix is added only to non-empty names, so dropMenuIconImg "icon01" becomes
		// "event/point/icon01". An empty name stays empty, and IsEventDropUiDraw then depends on
		// eventptRatio.
		if( eventPtJO != null )
		{
			DropIconTexture = getJsonStrField( eventPtJO, "dropMenuIconImg" );
			if(!String.IsNullOrEmpty(DropIconTexture))
				DropIconTexture = "event/point/" + DropIconTexture;
			
			DropTreasureTexture = getJsonStrField( eventPtJO, "treasureBoxImg" );
			if(!String.IsNullOrEmpty(DropTreasureTexture))
				DropTreasureTexture = "event/point/" + DropTreasureTexture;
		}
		
		// ドロップイベント表示　画廊
		JSONObject glyDropJO = jsonObject.GetField("glyDrop");
		// Runs after the event-point block, so a quest that has both "eventPt" and "glyDrop" ends
		// up with the gallery paths.
		if( glyDropJO != null )
		{
			DropIconTexture = getJsonStrField( glyDropJO, "dropMenuIconImg" );
			if(!String.IsNullOrEmpty(DropIconTexture))
				DropIconTexture = "gallery/quest/" + DropIconTexture;
			
			DropTreasureTexture = getJsonStrField( glyDropJO, "treasureBoxImg" );
			if(!String.IsNullOrEmpty(DropTreasureTexture))
				DropTreasureTexture = "gallery/quest/" + DropTreasureTexture;
		}
		
		eventStr = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "cpStr" ), false );
		JSONObject jsonObject2 = jsonObject.GetField("cpStrColor");
		// Without "cpStrColor", the three components keep their values, 0 on a fresh instance, so
		// eventColor is black.
		if(jsonObject2 != null)
		{			
			eventCol_r = getJsonIntField( jsonObject2, "r" );
			eventCol_g = getJsonIntField( jsonObject2, "g" );
			eventCol_b = getJsonIntField( jsonObject2, "b" );
		}
		
		// ストーリーに移動する
		if(jsonObject.HasField("onlyTalkFlg"))
		{
			onlyTalkFlg = getJsonIntField( jsonObject, "onlyTalkFlg" );
		}

		// Assigned only when present. Otherwise it keeps its previous value, 0 (None) on a fresh
		// instance.
		if( jsonObject.HasField( KEY_ADDITIONAL_EVENT_TYPE ) ) {
			additionalEventType = jsonObject.GetInt( KEY_ADDITIONAL_EVENT_TYPE, (int)AdditionalEventType.None );
		}

		clearDeckStatusQuest = jsonObject.GetInt( KEY_CLEARDECK_STATUS_QUEST, 0 );
		
		// イベントクエストでガチャ引く時に使うベースボスID 現在の仕様では不要になり、使われない
		eventQuestRaidBossID = jsonObject.GetInt( KEY_EVENTQUEST_RAIDBOSSID, 0 );
		
		// マス移動速度変更　マス移動速度を変更したいクエストに設定
		progressTime = jsonObject.GetFloat( KEY_QUESTPROGRESS_TIME, DEFAULT_PROGRESS_TIME );
		
		requiredRating = getJsonIntField( jsonObject, "requiredRating" );

		// ParseBGM picks its fallback IDs from isPvnMode, which json2Data never assigns, so it
		// must already hold the right value when parsing starts.
		ParseBGM(jsonObject);
		ParseJINGLE( jsonObject );
		limitStr = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "lmtStr" ), false );
		
		JSONObject limitColJO = jsonObject.GetField("lmtStrColor");
		// The presence of the object alone sets limitColChanged. Each component is divided by 255
		// here, so r = 255 is stored as 1.0.
		if(limitColJO != null)
		{
			limitColChanged = true;
			limitCol_r = getJsonFloatField( limitColJO, "r" ) / 255.0f;
			limitCol_g = getJsonFloatField( limitColJO, "g" ) / 255.0f;
			limitCol_b = getJsonFloatField( limitColJO, "b" ) / 255.0f;
		}
		
		// クエスト制限Data作成
		limitConditions = new List<ClientCheckLimit>();
		
		// Each array element becomes one ClientCheckLimit. A missing key leaves the freshly
		// created list empty.
		if( jsonObject.HasField( "lmClientCheckVal" ) ) 
		{
			ArrayList jsonArray = jsonObject.GetField( "lmClientCheckVal" ).list;
			
			if( jsonArray != null )
			{
				foreach( JSONObject j in jsonArray ) 
				{
					ClientCheckLimit limit = new ClientCheckLimit();
					limit.json2Data( j );
					limitConditions.Add( limit );
				}
			}
		}

		if( jsonObject.HasField( "enableQuest" ) ) 
		{
			serverAllowedQuest = jsonObject.GetInt( "enableQuest", 1 ) == 1;
		}
		
		// Builds the list only when the key holds an array. Null and non-number entries are
		// skipped, and numbers are truncated by the int cast, so 2.9 becomes 2. A non-null list
		// makes getDeckLimiter use server judgement.
		if( jsonObject.HasField( "enableUserDeckNoArray" ) )
		{
			ArrayList jsonArray = jsonObject.GetField( "enableUserDeckNoArray" ).list;
			
			if( jsonArray != null )
			{
				serverAllowedDeckNoList = new List<int>();
				
				foreach( JSONObject j in jsonArray )
				{
					if( j == null || j.type != JSONObject.Type.NUMBER ) {
						continue;
					}
					
					serverAllowedDeckNoList.Add( (int)j.n );
				}
			}
		}
		
		// マップビュー用
		b_modelType = getJsonIntField( jsonObject, "b_modelType" );
		
		// b_texture	
		for( int i = 0; i < b_texture.Length; ++i ) 
		{
			// Keys run from b_texture1 to b_texture10, and null, empty or a lone comma means no
			// texture. With texture1 "a", texture2 empty and texture3 "c", b_texture becomes
			// a.png, null, c.png and bTexNum is 2, so the count is not an index bound.
			String tex = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "b_texture" + (i + 1) ), false );
			if( tex == null || tex == String.Empty || tex == "," ) {
				continue;
			}
			
			b_texture[ i ] = tex + ".png";
			++bTexNum;
		}
		b_TimeZone = (TimeZone)getJsonIntField( jsonObject, "b_timeZone" );
		b_Weather = (Weather)getJsonIntField( jsonObject, "b_weather" );
		b_versionId = getJsonIntField( jsonObject, "b_versionId" );
		b_assetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField(jsonObject, "b_assetName"), false );
		
		d_modelType = getJsonIntField( jsonObject, "d_modelType" );
		// Same rules as the b_ textures, applied to the d_ keys.
		for( int i = 0; i < d_texture.Length; ++i ) 
		{
			String tex = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "d_texture" + (i + 1) ), false );
			if( tex == null || tex == String.Empty || tex == "," ) {
				continue;
			}
			
			d_texture[ i ] = tex + ".png";
			++dTexNum;
		}
		d_TimeZone = (TimeZone)getJsonIntField( jsonObject, "d_timeZone" );
		d_Weather = (Weather)getJsonIntField( jsonObject, "d_weather" );
		d_versionId = getJsonIntField( jsonObject, "d_versionId" );
		d_assetName = getJsonStrField(jsonObject, "d_assetName" );
		
		// Talk
		for( int i = 0; i < (int)TalkType.Max; i++ ) {
			// Every slot gets a fresh TalkData even without talk keys, so HasTalkScript never
			// meets null after parsing. talkId is read whether or not talkText exists. Image,
			// sound, SE and uiType are read only when talkText is present.
			TalkData talkdata = new TalkData();
			string num = ( i + 1 ).ToString();
			
			talkdata.talkId = getJsonIntField( jsonObject, "talkScriptId" + num );

			if( jsonObject.HasField( "talkText" + num ) ) {
				// トーク情報の取得
				talkdata.talkText = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkText" + num ), false );
				if( jsonObject.HasField( "talkImg" + num ) ) {
					talkdata.talkImg = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkImg" + num ), false );
				}
				
				if( jsonObject.HasField( "talkSound" + num ) ) {
					talkdata.talkSound = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkSound" + num ), false );
				}
				
				if( jsonObject.HasField( "talkSE" + num ) ) {
					talkdata.talkSE = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "talkSE" + num ), false );
				}
                if (jsonObject.HasField("uiType" + num))
                {
                    talkdata.uiType = getJsonIntField(jsonObject, "uiType" + num);
                }
			}
			
			SetTalkData( i, talkdata );
		}
		
		// とくば地球の周回カウント
		if (jsonObject.HasField ("dif")) {
			raidDif = getJsonIntField (jsonObject, "dif");
		}
		
		{
			//達成条件
			if( jsonObject.HasField( "sm1Status" ) && jsonObject.HasField( "sm2Status" ) && jsonObject.HasField( "sm3Status" ) )
			{
				// All three status keys must exist, or the list is not built. For each i, the
				// status, optional ID, text and reward detail come from keys such as "sm1Status",
				// "sm1", "sm1Text" and "sm1RewardDetail".
				subMissionDataList = new SubMissionData[ 3 ];
				
				isCanShowSubmissionReward = true;
				
				for( int i = 0; i < 3; ++i )
				{
					SubMissionData sbd = new SubMissionData();
					
					// The status number is cast to int. isCompleteSubMission treats only 1 as
					// cleared.
					sbd.clearFlag = (int)jsonObject.GetField( "sm" + (1 + i) + "Status" ).n;
	                //サーバー修正対応（smIdのパラメータなし）
	                if( jsonObject.HasField("sm" + (1 + i)) )
	                {
	                    sbd.smId = (int)jsonObject.GetField( "sm" + (1 + i) ).n;
	                }
					sbd.conditionText = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, "sm" + (1 + i) + "Text" ) );
					
					parseSubmissionReward(ref sbd, jsonObject, "sm" + (1 + i) + "RewardDetail");
					subMissionDataList[ i ] = sbd;
				}
			}
			
			//レイド戦のミッション達成数
			raidSubmissionRecvData = null;
			// Reset to null just above, so isExistRaidSubmission reflects only this record.
			if( jsonObject.HasField( "cpSm" ) ) {
				raidSubmissionRecvData = new RaidSubmissionReceiveData();
				raidSubmissionRecvData.json2Data( jsonObject.GetField( "cpSm" ) );
			}

			// 敵アセットリストがなければ単体の敵アセット情報を使う
			if( !json2raiddata( jsonObject ) ) {
				// Reached when json2raiddata returned false because "enmyAsstList" is missing.
				// Each parallel array is then built with exactly one entry from the top-level
				// enemy keys. A missing name-version pair yields an empty name and version 0,
				// which hasAIScriptAsset reports as no asset.
				List<string> animAsstNmList		= new List<string>();
				List<int> animVerList			= new List<int>();
				List<string> mdlAsstNmList		= new List<string>();
				List<int> mdlVerList			= new List<int>();
				List<string> aiAsstNmList		= new List<string>();
				List<int> aiVerList				= new List<int>();

				string animAsstNm = string.Empty;
				int animVer = 0;
				if( jsonObject.HasField( "enmyAnmAsstNm" ) && jsonObject.HasField( "enmyAnmVer" ) ) {
					animAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "enmyAnmAsstNm" ), false );
					animVer = (int)jsonObject.GetField( "enmyAnmVer" ).n;
				}
				animAsstNmList.Add( animAsstNm );
				animVerList.Add( animVer );

				string mdlAsstNm = string.Empty;
				int mdlVer = 0;
				if( jsonObject.HasField( "enmyMdlAsstNm" ) && jsonObject.HasField( "enmyMdlVer" ) ) {
					mdlAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "enmyMdlAsstNm" ), false );
					mdlVer = jsonObject.GetInt( "enmyMdlVer", 0 );
				}
				mdlAsstNmList.Add( mdlAsstNm );
				mdlVerList.Add( mdlVer );

				string aiAsstNm = string.Empty;
				int aiVer = 0;
				if( jsonObject.HasField( "aiSctAsstNm" ) && jsonObject.HasField( "aiSctVer" ) ) {
					aiAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "aiSctAsstNm" ), false );
					aiVer = jsonObject.GetInt( "aiSctVer", 0 );
				}
				aiAsstNmList.Add( aiAsstNm );
				aiVerList.Add( aiVer );

				enemyAnimVersionIdList	= animVerList.ToArray();
				enemyAnimAssetNameList	= animAsstNmList.ToArray();
				enemyModelAssetNameList	= mdlAsstNmList.ToArray();
				enemyModelVersionIdList	= mdlVerList.ToArray();
				aiScriptAssetNameList	= aiAsstNmList.ToArray();
				aiScriptVersionIdList	= aiVerList.ToArray();
			}

			// 初回クリアフラグ
			m_FirstClear = -1;
			// m_FirstClear was reset to -1 just before, so IsEventQuestAlreadyCleared is false
			// unless "firstclear" is exactly 1.
			if( jsonObject.HasField( "firstclear" ) ) {
				m_FirstClear = getJsonIntField( jsonObject, "firstclear" );
			}

			// Depends on the talk slots filled above and on m_FirstClear. HasNotViewTalkScript is
			// reset to false first. With at least one non-zero talkId, a cleared event quest sets
			// isTalkScript; otherwise a state below 4 sets HasNotViewTalkScript.
			HasNotViewTalkScript = false;
			if( HasTalkScript() ) {
				if( IsEventQuestAlreadyCleared() ) {
					isTalkScript = true;
				} else if( state < 4 ) {
					HasNotViewTalkScript = true;
				}
			}

			// マス移動速度リスト
			if( jsonObject.HasField( "d_fieldSpeed" ) ) {
				string fieldSpeedStr = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "d_fieldSpeed" ), false );
				if( fieldSpeedStr != string.Empty ) {
					// The string is split on commas and parsed with the invariant culture, so
					// "1.5" reads the same under every device locale. "1.0,0.5,2" gives three
					// entries and fieldSpeedListMax 3. A non-numeric item makes float.Parse throw
					// out of json2Data.
					string[] speedStrList = fieldSpeedStr.Split( ',' );
					int speedNum = speedStrList.Length;
					if( speedNum > 0 ) {
						int index = 0;
						fieldSpeedList = new float[ speedNum ];
						foreach( string speedStr in speedStrList ) {
							fieldSpeedList[ index ] = float.Parse( speedStr, System.Globalization.CultureInfo.InvariantCulture );
							index++;
						}
					}
					fieldSpeedListMax = speedNum;
				}
			}

			MaxPanelCount_Slide			= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_SLIDE, MAX_PANEL_COUNT_SLIDE );
			MaxPanelCount_ChangeChara	= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_CHANGECHARA, MAX_PANEL_COUNT_CHANGECHARA );
			MaxPanelCount_LineMatch		= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_LINEMATCH, MAX_PANEL_COUNT_LINEMATCH );
			MAxPanelCount_MultiAnswer	= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_MULTIANSWER, MAX_PANEL_COUNT_MULTIANSWER );
			MaxPanelCount_JudgeGroup	= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_JUDGEGROUP, MAX_PANEL_COUNT_JUDGEGROUP );
			MaxPanelCount_TraceChara	= jsonObject.GetInt( MAX_PANEL_COUNT_KEY_TRACECHARA, MAX_PANEL_COUNT_TRACECHARA );

			// Any non-zero value enables the mode, and an absent key counts as 0.
			isPanelAllAttrMode = jsonObject.GetInt( IS_PANEL_ALL_ATTRIBUTE_MODE, 0 ) != 0;

			Is_NewGenrePanelType = jsonObject.GetInt( IS_NEW_GENRE_PANEL_UI_KEY_FOR_ANSWER4, IS_NEW_GENRE_PANEL_UI_FOR_ANSWER4 ) != 0;

			// サポーター情報
			List<SupporterData> supporters = jsonObject.GetDataList<SupporterData>( "supporters" );
			supporterList = ( supporters.Count <= 0 ) ? null : supporters;

			List<UnSupporterData> unSupporters = jsonObject.GetDataList<UnSupporterData>( "unSupporters" );
			unSupporterList = ( unSupporters.Count <= 0 ) ? null : unSupporters;

			Is_EnableDispDarkLightIcon = jsonObject.GetInt( IS_DISP_DARK_LIGHT_RELATION_KEY, UNDISPLAY_DARK_LIGHT_ICON ) != 0;

			if( jsonObject.HasField( "twMnClQst" ) ) {
				twMnClQst = jsonObject.GetInt( "twMnClQst", 0 );
			}
			
			// クエストの制限時間表示
			if( jsonObject.HasField( KEY_TIMEATTACK_BESTSCORE ) ) {
				// Created only when "bstScr" exists. GetVariableTextSpaceHeight then reserves a
				// single row.
				questBestTimeData = new QuestBestTimeData();
				questBestTimeData.json2Data( jsonObject.GetField( KEY_TIMEATTACK_BESTSCORE ) );
			}
			
			// PvN遠征クエストのミッション
			if( jsonObject.HasField( KEY_PVNMUSOU_QUEST_APPEND_DATA ) ) {
				JSONObject	musouAppendDataEx	= jsonObject.GetField( KEY_PVNMUSOU_QUEST_APPEND_DATA );
				musouAppendData	= new PvnMusouQuestAppendData();
				musouAppendData.json2Data( musouAppendDataEx );
			}
			
			// Reset first. When "snglQstCpRd" exists, json2raiddata runs a second time on that
			// sub-object and its return value is ignored. That run resets and overwrites the
			// camera, battle map, SE, BGM, avatar, parts, voice and extra asset fields, and
			// replaces the enemy arrays only if the sub-object has its own list. The panel asset
			// name falls back to a fixed default.
			singleRaidFlag = false;
			if( jsonObject.HasField( "snglQstCpRd" ) ) {
				JSONObject singleQuestCpRaid = jsonObject.GetField( "snglQstCpRd" );
				json2raiddata( singleQuestCpRaid );
				singleRaidPanelAssetName = singleQuestCpRaid.GetString( "snglQstPnlAsstNm", "UIP_StickPanelEffect" );
				singleRaidPanelVersionId = singleQuestCpRaid.GetInt( "snglQstPnlVer", 0 );
				singleRaidFlag = true;
			}
			
			// ストーリースキップフラグ
			fieldSkipFlag = jsonObject.GetInt(FIELDSKIPFLAG, 0) == 1;
			
			// エクストラモンスターUI注視表示文言
			if( jsonObject.HasField( "dcoStDwnDlgStr" ) ) {
				// Replaces the default empty text only when the key exists.
				confirmCostOverQuestEntryText = AbstractData.convertJSONUnicode2UTF8( jsonObject.GetString( "dcoStDwnDlgStr", string.Empty ) );
			}
			
			// 鉄心一刀の綱打ちアセットチェックの分離フラグ
			qtMemChk = jsonObject.GetInt( "QtMemChk", 0 ) == 1;
			
			// 旗艦による賞金稼ぎ対応
			eventLogoIcon = AbstractData.convertJSONUnicode2UTF8( jsonObject.GetString( "evtLogo", string.Empty ) );
			
			//ベース用データパース
			if( jsonObject.HasField( "imgRpInfo" ) ) {
				JSONObject imgRp = jsonObject.GetField( "imgRpInfo" );
				eventQuestButtonAll = AbstractData.convertJSONUnicode2UTF8( imgRp.GetString( "allImg", string.Empty ) );
				// A showTitle above 0 sets isShowTitleText. Inside this block a missing showTitle
				// makes it false, while a missing "imgRpInfo" keeps the default of true.
				isShowTitleText = imgRp.GetInt( "showTitle", 0 ) > 0;
			}

	 		// クリア後のボスの発生警告演出　画像テクスチャ
			raidShoutNewLocalData = null;
			// Reset just above, so HasNewShoutData is false unless this record carries
			// "raidShoutData".
			if (jsonObject.HasField ("raidShoutData")) {
				raidShoutNewLocalData = new RaidShoutNewLocalData();
				raidShoutNewLocalData.json2Data (jsonObject.GetField ("raidShoutData"));
			}

			victoryAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "victoryAssetName" ), false );
			victoryAssetVer = jsonObject.GetInt( "victoryAssetVer", 0 );

			isEnabledQuizEasyMode = jsonObject.GetInt( "isEasyQuiz", 0 ) > 0;
			
			// エンドレス
			linkingPanelNum = jsonObject.GetInt(IS_LINKING_PANEL_NUM, 0);
			
			// Reset to null and rebuilt only from the "lmtOpt" object.
			notEntryQuestData = null;
			if(jsonObject.HasField(KEY_LIMIT_OPTION))
			{
				notEntryQuestData = new NotEntryQuestData();
				notEntryQuestData.json2Data(jsonObject.GetField(KEY_LIMIT_OPTION));
			}
			if( jsonObject.HasField( KEY_CLIENT_DECK_CONDITION ) ) {
				JSONObject deckCondParam = jsonObject.GetField( KEY_CLIENT_DECK_CONDITION );
				conditionType = deckCondParam.GetInt( KEY_CLIENT_DECK_CONDITION_TYPE, -1 );
				conditionValue = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( deckCondParam.GetString( KEY_CLIENT_DECK_CONDITION_VALUE, string.Empty ), false );
				conditionText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( deckCondParam.GetString( KEY_CLIENT_DECK_CONDITION_TEXT, string.Empty ), false );
				// Each "@@" in the decoded text becomes a newline, so "A@@B" shows on two lines.
				conditionText = conditionText.Replace("@@", "\n");
			}
		}
	}

	/// <summary>
	/// Reads raid and PvN battle assets from the given object. It returns true only when
	/// "enmyAsstList" exists, in which case the six enemy arrays are replaced with one entry per
	/// list element. The camera, battle map, SE, extra BGM, avatar, continue flag, parts, departure
	/// voice, encounter effect and extra asset fields are reset and then read whether or not the
	/// list exists. A null object returns false with no changes.
	/// </summary>
	private bool json2raiddata( JSONObject jsonObject )
	{
		bool ret = false;
		if( jsonObject != null ) {
			if( jsonObject.HasField( "enmyAsstList" ) ) {
				JSONObject enmyAsstListData			= jsonObject.GetField( "enmyAsstList" );
				List<string> tmp_animAsstNmList		= new List<string>();
				List<int> tmp_animVerList			= new List<int>();
				List<string> tmp_mdlAsstNmList		= new List<string>();
				List<int> tmp_mdlVerList			= new List<int>();
				List<string> tmp_aiAsstNmList		= new List<string>();
				List<int> tmp_aiVerList				= new List<int>();
				ArrayList enemyAniAssetArray	= enmyAsstListData.list;
				// Each element appends to all six lists even when a name-version pair is missing,
				// using an empty name and version 0, so index j stays aligned across the arrays.
				// An empty name with both keys present is only logged.
				for( int j = 0; j < enemyAniAssetArray.Count; j++ ) {
					JSONObject ci = (JSONObject)enemyAniAssetArray[j];

					string tmp_animAsstNm = string.Empty;
					int tmp_animVer = 0;
					if( ci.HasField( "anmAsstNm" ) && ci.HasField( "anmVer" ) ) {
						tmp_animAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( ci, "anmAsstNm" ), false );
						tmp_animVer = (int)ci.GetField( "anmVer" ).n;
						if( string.IsNullOrEmpty( tmp_animAsstNm ) ) {
							PrefsUtil.DebugWriteLine("[error] ParseData :: Bad AnimationAsset Path");
						}
					}
					tmp_animAsstNmList.Add( tmp_animAsstNm );
					tmp_animVerList.Add( tmp_animVer );

					string tmp_mdlAsstNm = string.Empty;
					int tmp_mdlVer = 0;
					if( ci.HasField( "mdlAsstNm" ) && ci.HasField( "mdlVer" ) ) {
						tmp_mdlAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( ci, "mdlAsstNm" ), false );
						tmp_mdlVer = ci.GetInt( "mdlVer", 0 );
						if( string.IsNullOrEmpty( tmp_mdlAsstNm ) ) {
							PrefsUtil.DebugWriteLine("[error] ParseData :: Bad ModelAsset Path");
						}
					}
					tmp_mdlAsstNmList.Add( tmp_mdlAsstNm );
					tmp_mdlVerList.Add( tmp_mdlVer );

					string tmp_emAiSctAsstNm = string.Empty;
					int tmp_emAiSctVer = 0;
					if( ci.HasField( "emAiSctAsstNm" ) && ci.HasField( "emAiSctVer" ) ) {
						tmp_emAiSctAsstNm = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( ci, "emAiSctAsstNm" ), false );
						tmp_emAiSctVer = ci.GetInt( "emAiSctVer", 0 );
						if( string.IsNullOrEmpty( tmp_emAiSctAsstNm ) ) {
							PrefsUtil.DebugWriteLine("[error] ParseData :: Bad AiSctAsset Path");
						}
					}
					tmp_aiAsstNmList.Add( tmp_emAiSctAsstNm );
					tmp_aiVerList.Add( tmp_emAiSctVer );

					// Assigned inside the loop, so the last element's "efctVer" wins. When that
					// element lacks it, the native app version converted to an int is used.
					raidEffectVersion	= ci.GetInt( "efctVer", NetworkNative.convertNativeVersionNameToInt() );
				}// end for
				enemyAnimVersionIdList	= tmp_animVerList.ToArray();
				enemyAnimAssetNameList	= tmp_animAsstNmList.ToArray();
				enemyModelAssetNameList	= tmp_mdlAsstNmList.ToArray();
				enemyModelVersionIdList	= tmp_mdlVerList.ToArray();
				aiScriptAssetNameList	= tmp_aiAsstNmList.ToArray();
				aiScriptVersionIdList	= tmp_aiVerList.ToArray();

				ret = true;
			}

			// Replaces the repop list only when the key exists. Otherwise the previous list stays,
			// which starts out empty.
			if( jsonObject.HasField( "repopEnmyAsstList" ) ) {
				JSONObject	repopAsstList		= jsonObject.GetField( "repopEnmyAsstList" );
				ArrayList	repopAsstListArray	= repopAsstList.list;
				raidRepopEnemyAssetBundleDataList	= new List<RaidRepopEnemyAssetBundleData>();
				for( int i = 0; i < repopAsstListArray.Count; ++i ) {
					JSONObject		asstJo	= (JSONObject)repopAsstListArray[i];
					RaidRepopEnemyAssetBundleData	data	= new RaidRepopEnemyAssetBundleData();
					data.json2Data( asstJo );
					raidRepopEnemyAssetBundleDataList.Add( data );
				}
			}

			// カメラアニメーション
			camAnimAssetName = string.Empty;
			camAnimVersionId = 0;
			if( jsonObject.HasField( "camAnmAsstNm" ) && jsonObject.HasField( "camAnmVer" ) ) {
				camAnimAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "camAnmAsstNm" ), false );
				camAnimVersionId = jsonObject.GetInt( "camAnmVer", 0 );
				if( string.IsNullOrEmpty( camAnimAssetName ) ) {
					PrefsUtil.DebugWriteLine("[error] ParseData :: Bad CameraAnimAsset Path");
				}
			}

			// 近接攻撃用戦闘背景（もう攻撃方法に限らないのだが修正困難）
			battleMapAssetName = string.Empty;
			battleMapVersionId = 0;
			if( jsonObject.HasField( "btlBgAsstNm" ) && jsonObject.HasField( "btlBgVer" ) ) {
				battleMapAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "btlBgAsstNm" ), false );
				battleMapVersionId = jsonObject.GetInt( "btlBgVer", 0 );
				if( string.IsNullOrEmpty( battleMapAssetName ) ) {
					PrefsUtil.DebugWriteLine("[error] ParseData :: Bad BattleMapAsset Path");
				}
			}

			// 汎用SEアセットバンドル名
			seAssetName = string.Empty;
			seAssetVersionId = 0;
			if( jsonObject.HasField( "raidSeAsstNm" ) && jsonObject.HasField( "raidSeVer" ) ) {
				seAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "raidSeAsstNm" ), false );
				seAssetVersionId = jsonObject.GetInt( "raidSeVer", 0 );
				if( string.IsNullOrEmpty( seAssetName ) ) {
					PrefsUtil.DebugWriteLine("[error] ParseData :: Bad SEAsset Path");
				}
			}

			// ボスエンカウント演出のBGMのID
			exBgmId = -1;
			exBgmVersionId = 0;
			if( jsonObject.HasField( "raidExBgmId" ) && jsonObject.HasField( "raidExBgmVer" ) ) {
				exBgmId = jsonObject.GetInt( "raidExBgmId", -1 );
				exBgmVersionId = jsonObject.GetInt( "raidExBgmVer", 0 );
			}

			// PVNアバターの通常正面絵
			avatarModelAssetName = string.Empty;
			avatarModelVersionId = 0;
			if( jsonObject.HasField( "avtMdlAsstNm" ) && jsonObject.HasField( "avtMdlVer" ) ) {
				avatarModelAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "avtMdlAsstNm" ), false );
				avatarModelVersionId = jsonObject.GetInt( "avtMdlVer", 0 );
			}
			// Falls back to the "dfAvt" pair when the primary name is empty or its version is 0 or
			// less. If the fallback keys are missing too, whatever the first pair gave remains.
			if( string.IsNullOrEmpty( avatarModelAssetName ) || avatarModelVersionId <= 0 ) {
				if( jsonObject.HasField( "dfAvtMdlAsstNm" ) && jsonObject.HasField( "dfAvtMdlVer" ) ) {
					avatarModelAssetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, "dfAvtMdlAsstNm" ), false );
					avatarModelVersionId = jsonObject.GetInt( "dfAvtMdlVer", 0 );
				}
			}

			isRaidNoContinue	= false;
			if( jsonObject.HasField( "noCnt" ) ) {
				// Continuing is blocked only when "noCnt" equals 1.
				isRaidNoContinue = jsonObject.GetInt( "noCnt", 0 ) == 1;
			}

			// Always a new list, possibly empty, which is why HasPartsData checks the count.
			raidPartsDataList	= new List<RaidEnemyPartsData>();
			if( jsonObject.HasField( "enmyParts" ) ) {
				ArrayList JOs	= jsonObject.GetField( "enmyParts" ).list;
				if( JOs != null ) {
					foreach( JSONObject childJO in JOs ) {
						RaidEnemyPartsData	enemyPartsData	= new RaidEnemyPartsData();
						enemyPartsData.json2Data( childJO );
						raidPartsDataList.Add( enemyPartsData );
					}
				}
			}

			// エクストラモンスター出撃ボイス
			raidDepartureVoice = convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_QUEST_DEPARTURE_VOICE, string.Empty ), false );
			raidDepartureVoiceAssetVer = jsonObject.GetInt( KEY_QUEST_DEPARTURE_VOICE_ASSET_VER, 0 );
			
			// エンカウントエフェクトの切替
			raidEfid = 0;
			// The field initializer is -1, but each pass through here stores 0 when "enmyEfId" is
			// absent.
			if( jsonObject.HasField( "enmyEfId" ) ) {
				raidEfid = jsonObject.GetInt( "enmyEfId", -1 );
			}

			// エクストラモンスター確認時に使うアセットの情報
			raidExtraAssetData = null;
			string	emAstListStr	= "extraMdlAstLst";
			if( jsonObject.HasField( emAstListStr ) ) {
				raidExtraAssetData = new RaidExtraAssetData();
				raidExtraAssetData.json2Data( jsonObject.GetField( "extraMdlAstLst" ) );
			}

		}
		return ret;
	}

	/// <summary>
	/// Fills the field, battle and boss BGM IDs plus three optional intros. A battle ID that is -1,
	/// including a missing key on a fresh instance, becomes 6, or 10 in PvN mode. A boss ID of -1
	/// becomes 7, or 11 in PvN mode, so no "btlBgmId" with isPvnMode false gives 6. An intro whose
	/// key is absent is reset to ID -1 and length 0.
	/// </summary>
	private void ParseBGM (JSONObject jsonObject)
	{
		bgmId		= getJsonIntField( jsonObject, KEY_FIELD_BGM );

		if( jsonObject.HasField( KEY_BATTLE_BGM ) ) {
			btlBgmId	= jsonObject.GetInt( KEY_BATTLE_BGM, -1 );
		}

		if( btlBgmId == -1 ) {
			btlBgmId = ( !isPvnMode ) ? 6 : 10;
		}

		if( jsonObject.HasField( KEY_BOSS_BGM ) ) {
			bossBgmId	= jsonObject.GetInt( KEY_BOSS_BGM, -1 );
		}

		if( bossBgmId == -1 ) {
			bossBgmId = ( !isPvnMode ) ? 7 : 11;
		}

		if( jsonObject.HasField( KEY_FIELD_INTRO_BGM ) ) {
			JSONObject	fieldIntroBgm	= jsonObject.GetField( KEY_FIELD_INTRO_BGM );
			m_introBgmId	= fieldIntroBgm.GetInt( KEY_INTRO_BGM_ID, -1 );
			m_introBgmLength	= fieldIntroBgm.GetFloat( KEY_INTRO_BGM_LENGTH, 0.0f );
		} else {
			m_introBgmId	= -1;
			m_introBgmLength	= 0.0f;
		}

		if( jsonObject.HasField( KEY_BATTLE_INTRO_BGM ) ) {
			JSONObject	fieldIntroBgm	= jsonObject.GetField( KEY_BATTLE_INTRO_BGM );
			m_introBtlBgmId	= fieldIntroBgm.GetInt( KEY_INTRO_BGM_ID, -1 );
			m_introBtlBgmLength	= fieldIntroBgm.GetFloat( KEY_INTRO_BGM_LENGTH, 0.0f );
		} else {
			m_introBtlBgmId	= -1;
			m_introBtlBgmLength	= 0.0f;
		}

		if( jsonObject.HasField( KEY_BOSS_INTRO_BGM ) ) {
			JSONObject	fieldIntroBgm	= jsonObject.GetField( KEY_BOSS_INTRO_BGM );
			m_introBossBgmId	= fieldIntroBgm.GetInt( KEY_INTRO_BGM_ID, -1 );
			m_introBossBgmLength	= fieldIntroBgm.GetFloat( KEY_INTRO_BGM_LENGTH, 0.0f );
		} else {
			m_introBossBgmId	= -1;
			m_introBossBgmLength	= 0.0f;
		}
	}

	/// <summary>
	/// Overrides each jingle ID only when its key exists. The field initializers 2, 2 and 1 are the
	/// fallbacks.
	/// </summary>
	private void ParseJINGLE (JSONObject jsonObject)
	{
		if( jsonObject.HasField( KEY_BATTLE_JINGLE ) ) {
			triumphJingleId = jsonObject.GetInt( KEY_BATTLE_JINGLE, 2 );
		}

		if( jsonObject.HasField( KEY_BOSS_BATTLE_JINGLE ) ) {
			triumphBossJingleId = jsonObject.GetInt( KEY_BOSS_BATTLE_JINGLE, 2 );
		}

		if( jsonObject.HasField( KEY_CLEAR_JINGLE ) ) {
			clearJingleId = jsonObject.GetInt( KEY_CLEAR_JINGLE, 1 );
		}
	}
	
	/// <summary>
	/// Fills the reward of one submission from the object under target. submissionReward is always
	/// a new three-slot array holding type, typeValue and plus, each 0 when absent, and cardData is
	/// null unless a "card" object exists. Each "mmPlus" element adds its currentPlusMana to
	/// smData.manaPlusLimit, so values 10 and 5 add 15 to what was there. A missing target clears
	/// isCanShowSubmissionReward for the whole quest but still assigns the zeroed array.
	/// </summary>
	public void parseSubmissionReward(ref SubMissionData smData, JSONObject jsonObject, string target)
	{
		int[] submissionReward = new int[3];
		CardData card = null;
		
		if(jsonObject.HasField( target ) ) 
		{
			JSONObject jo = jsonObject.GetField( target );
			
			if(jo.HasField( "type" ) )
				submissionReward[ 0 ] = jo.GetInt( "type", 0 );
			
			if( jo.HasField( "typeValue" ) )
				submissionReward[ 1 ] = jo.GetInt( "typeValue", 0 );
			
			if( jo.HasField( "plus" ) )
				submissionReward[ 2 ] = jo.GetInt( "plus", 0 );
			
			if( jo.HasField( "card" ) ) 
			{
				card = new CardData();
				card.json2CardData( jo.GetField( "card" ), false );
			}
			
			if (jo.HasField("mmPlus")) {
				JSONObject submissionPlusesData = jo.GetField("mmPlus");
				if (submissionPlusesData != null) {
					foreach (JSONObject mmPlusJO in submissionPlusesData.list) {
						ManaPlusLimitData mmPlus = new ManaPlusLimitData();
						mmPlus.json2Data(mmPlusJO);
						smData.manaPlusLimit += mmPlus.currentPlusMana;
					}
				}
			}
		}
		else
		{
			isCanShowSubmissionReward = false;
		}
		
		smData.submissionReward = submissionReward;
		smData.cardData = card;
	}

	
	/// <summary>
	/// Virtual, so subclasses can change where id4StepGen comes from. json2Data calls it right
	/// after reading id.
	/// </summary>
	public virtual void setId( JSONObject jsonObject ) 
	{
		id4StepGen = getJsonIntField( jsonObject, "qsi" );
	}
	
	/// <summary>
	/// Valid only for a positive id; 0 and negative IDs fail.
	/// </summary>
	public override bool validateData()
	{
		if( 0 < id ) {
			return true;
		}
		
		return false;
	}
	
	public virtual void printQuest()
	{
	}

	//--------------------------------------
	//クリア後のボス発生警告演出　画像テクスチャを返します
	public bool HasNewShoutData()
	{
		// Requires both the shout data object and image data inside it.
		if(raidShoutNewLocalData != null && raidShoutNewLocalData.HaveImgData())
			return true;
		else{
			return false;
		}
	}

	//--------------------------------------
	public bool HasTalkScript()
	{
		// True as soon as any slot has a non-zero talkId. It assumes every slot is non-null, which
		// json2Data ensures by filling all TalkType.Max slots. Called before parsing, the null
		// entries would throw.
		foreach( TalkData talkData in m_talkdata ) {
			if( 0 != talkData.talkId ) { return true; }
		}

		return false;
	}

	/// <summary>
	/// One slot per TalkType, created with null entries.
	/// </summary>
	private TalkData[] m_talkdata = new TalkData[(int)TalkType.Max];

	/// <summary>
	/// Never returns null. An empty slot is filled with a blank TalkData and stored, so later calls
	/// see the same instance.
	/// </summary>
	public TalkData GetTalkData( TalkType type )
	{
		if( m_talkdata[(int)type] == null ) {
			m_talkdata[(int)type] = new TalkData();
		}

		return m_talkdata[(int)type];
	}

	public void SetTalkData(int index, TalkData data)
	{
		// Out-of-range indices are ignored without error. The data passed in may itself be null.
		if (index < 0 || index >= (int)(TalkType.Max))
		{
			return;
		}

		m_talkdata[index] = data;
	}
	
	//--------------------------------------
	public bool isExistSubMission
	{
		get{return subMissionDataList != null;}
	}
	
	//達成ミッションが全て達成済みになっているかを返します（メニューのベース画像表示に必要）
	public bool isCompleteSubMission() 
	{
		// False when there are no submissions. Otherwise it is true only if every clearFlag equals
		// 1, so flags 1, 1, 0 give false.
		if ( subMissionDataList == null ) return false;

		foreach( SubMissionData submission in subMissionDataList ) {
			if ( submission.clearFlag != 1 ) return false;
		}

		return true;
	}
	
	//--------------------------------------
	public bool isExistRaidSubmission
	{
		get{return (null != raidSubmissionRecvData);}
	}

	public bool IsEventQuestAlreadyCleared()
	{
		// Both -1, meaning no "firstclear", and 0 mean not cleared.
		return (1 == m_FirstClear);
	}

	//--------------------------------------
	//  クライアント条件として残っているlimitConditionsからIDeckLimiterを取得（インスタンス化します）
	public IDeckLimiter getDeckLimiter()
	{
		// A server list takes precedence even when it is empty. Otherwise the client limit list,
		// which is non-null after json2Data, is judged on the client.
		if( serverAllowedDeckNoList != null ) {
			return new DeckLimiterServerJudge( serverAllowedDeckNoList );
		}
		return new DeckLimiterClientJudge( limitConditions );

	}

	//--------------------------------------
	//	コンティニュー可能かを返します：(continueCt > continueEnableCt) == false
	public bool CheckContinueEnable( int currentContinueCount )
	{
		// Null limits, which occur only before parsing, allow continuing. Every CONTINUE_CNT entry
		// is checked, and continuing stops once the count reaches its value: with value "3", a
		// count of 2 is allowed and 3 is denied. An unparsable value reads as 0, which denies any
		// count of 0 or more.
		if( null == limitConditions ) {
			return true;
		}

		foreach( ClientCheckLimit limit in limitConditions ) {
			if( limit.TYPE == CheckLimit.CONTINUE_CNT ) {
				if( limit.getIntValue() <= currentContinueCount ) {
					return false;
				}
			}
		}
		return true;
	}

	// クライアント制限クエストコンティニュー可能回数を返します
	public int GetContinueEnableCount()
	{
		// Returns the value of the first CONTINUE_CNT entry only, or -1 when the list is null or
		// has no such entry. CheckContinueEnable, by contrast, checks all such entries.
		if( null == limitConditions ) {
			return -1;
		}

		foreach( ClientCheckLimit limit in limitConditions ) {
			if( limit.TYPE == CheckLimit.CONTINUE_CNT ) {
				return limit.getIntValue();
			}
		}
		return -1;
	}

	//--------------------------------------

	public float GetVariableTextSpaceHeight()
	{
		// With a best-time record, a single row of LIMIT_TEXT_ROW_HEIGHT is reserved. Otherwise
		// the height is rows times 20, so 3 rows give 60.
		if (questBestTimeData == null)
			return GetVariableTextRowNum() * LIMIT_TEXT_ROW_HEIGHT;
		else
			return LIMIT_TEXT_ROW_HEIGHT;
	}

	public int GetVariableTextRowNum()
	{
		// Counts one row for the turn limit when GetQuestLimitTurn is positive. limitStr adds
		// nothing when empty, two rows when it contains "@@" or exceeds 20 characters, and one
		// otherwise. A 25-character text with a 10-turn limit gives 3 rows.
		int rownum = (GetQuestLimitTurn() <= 0) ? 0 :1;		// ターンの文字

		if (string.IsNullOrEmpty (limitStr))
			rownum = rownum;
		else if ( limitStr.Contains("@@") || limitStr.Length > LIMIT_TEXT_MAX_COL_CHAR )
			rownum += 2;	//20文字＋改行は2行
		else
			rownum ++;
		return rownum;
	}

	// クエストのクリア制限ターン数を返します（なければ-1）
	public int GetQuestLimitTurn()
	{
		// Returns -1 without musou data. The musou default is also -1 when "clearTurn" is missing.
		return ( musouAppendData == null ) ? -1 : musouAppendData.clearTurn;
	}

	// ドロップイベントのUIを表示するかを返します
	public bool IsEventDropUiDraw()
	{
		// True for a non-zero event point ratio, or when both drop textures are set; one texture
		// alone is not enough.
		return eventptRatio != 0 || ( !string.IsNullOrEmpty( DropIconTexture ) && !string.IsNullOrEmpty( DropTreasureTexture ) );
	}

	//--------------------------------------
	// ステップデータのサポーター情報を取り込みます
	public void ConvertSupporterListFromQuestStepData( QuestStepData questStepData )
	{
		// Only one of the two lists is taken. A non-null supporter list replaces supporterList and
		// returns, leaving unSupporterList as it was. The unsupporter list is used only when the
		// step has no supporter list.
		if( questStepData == null ) {
			return;
		}

		if( questStepData.eventInfo == null ) {
			return;
		}

		if( questStepData.eventInfo.supporterList == null && questStepData.eventInfo.unSupporterList == null ) {
			return;
		}

		if( questStepData.eventInfo.supporterList != null ) {
			supporterList = questStepData.eventInfo.supporterList;
			return;
		}

		if( questStepData.eventInfo.unSupporterList != null ) {
			unSupporterList = questStepData.eventInfo.unSupporterList;
		}
	}

	// 討伐報酬スキルを持つサポーターがいるかを返します
	public bool hasSupporterKillReward()
	{
		bool hasKillReward = false;
		// Stops at the first supporter of type KillRewardSpSkill. A null list gives false.
		if( supporterList != null ) {
			for( int i = 0, count = supporterList.Count; i < count; i++ ) {
				if( supporterList[ i ].supporterType == Supporter.SupporterType.KillRewardSpSkill ) {
					hasKillReward = true;
					break;
				}
			}
		}
		return hasKillReward;
	}


	//--------------------------------------
	public const int LIMIT_TEXT_MAX_COL_CHAR			= 20;
	/// <summary>
	/// Used by GetVariableTextSpaceHeight and GetVariableTextRowNum: a limit text longer than 20
	/// characters takes two rows of 20 units each.
	/// </summary>
	public const float LIMIT_TEXT_ROW_HEIGHT			= 20;

	/// <summary>
	/// Key of the best-time object that is parsed into questBestTimeData.
	/// </summary>
	private const string KEY_TIMEATTACK_BESTSCORE				= "bstScr";

	//--------------------------------------
	public const string IS_PANEL_ALL_ATTRIBUTE_MODE		= "plAllAttr";
	
	// ----------------------------
	public int raidEfid = -1;
	
	// クエストホール用追加データ
	//------------------------
	public string eventQuestButtonAll = "";
	/// <summary>
	/// json2Data always overwrites this from "evtLogo", leaving it empty when the key is absent.
	/// </summary>
	public string eventLogoIcon = string.Empty;
	
	//------------------------
	//フレンドの条件付きクエスト文字かぶり対応
	public bool isShowTitleText = true;

	/// <summary>
	/// Compares bgmId with the last BGM index played by the SoundManager singleton, and returns
	/// false when no instance exists. The battle and boss variants below do the same with btlBgmId
	/// and bossBgmId.
	/// </summary>
	public bool IsFieldBgmSameToCurrentBGM()
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		return soundManager != null && soundManager.GetLastPlayBgmIndex() == bgmId;
	}
	
	public bool IsBattleBgmSameToCurrentBGM()
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		return soundManager != null && soundManager.GetLastPlayBgmIndex() == btlBgmId;
	}
	
	public bool IsBossBgmSameToCurrentBGM()
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		return soundManager != null && soundManager.GetLastPlayBgmIndex() == bossBgmId;
	}
	
	/// <summary>
	/// -1 is the no-intro sentinel shared with ParseBGM and the setters below.
	/// </summary>
	public bool HasFieldIntroBGM
	{
		get{return m_introBgmId != -1;}
	}

	public bool HasBattleIntroBGM
	{
		get{return m_introBtlBgmId != -1;}
	}
	
	public bool HasBossIntroBGM
	{
		get{return m_introBossBgmId!=-1;}
	}
	
	/// <summary>
	/// These setters let callers override the parsed intro values. Setting -1 makes the matching
	/// Has...IntroBGM property false.
	/// </summary>
	public void SetFieldIntroBgmId( int _id ) {
		m_introBgmId = _id;
	}
	
	public void SetBattleIntroBgmId( int _id ) {
		m_introBtlBgmId = _id;
	}
	
	public void SetBossIntroBgmId( int _id ) {
		m_introBossBgmId = _id;
	}
	
	public void SetFieldIntroBgmLength( float _len ) {
		m_introBgmLength	= _len;
	}
	
	public void SetBattleIntroBgmLength( float _len ) {
		m_introBtlBgmLength = _len;
	}
	
	public void SetBossIntroBgmLength( float _len ) {
		m_introBossBgmLength = _len;
	}
	
	public int IntroFieldBgmId
	{
		get{return m_introBgmId;}
	}
	
	public int IntroBattleBgmId
	{
		get{return m_introBtlBgmId;}
	}
	
	public int IntroBossBgmId
	{
		get{return m_introBossBgmId;}
	}
	
	public float IntroFieldBgmLength
	{
		get{return m_introBgmLength;}
	}
	
	public float IntroBattleBgmLength
	{
		get{return m_introBtlBgmLength;}
	}
	
	public float IntroBossBgmLength
	{
		get{return m_introBossBgmLength;}
	}
	
	/// <summary>
	/// Checks only index 0: the first enemy must have a non-empty AI script name and a positive
	/// version. The single-entry fallback arrays built without AI keys hold "" and 0, so this
	/// returns false for them.
	/// </summary>
	public bool hasAIScriptAsset
	{
		get
		{
			if( null == aiScriptAssetNameList || null == aiScriptVersionIdList ) {
				return false;
			}
			if( aiScriptAssetNameList.Length <= 0 || aiScriptVersionIdList.Length <= 0 ) {
				return false;
			}
			if( string.IsNullOrEmpty( aiScriptAssetNameList[ 0 ] ) || aiScriptVersionIdList[ 0 ] <= 0 ) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Requires both a name and a positive version. json2raiddata leaves an empty name and 0 when
	/// the SE pair is missing.
	/// </summary>
	public bool hasAssetSE
	{
		get
		{
			return string.IsNullOrEmpty( seAssetName ) == false && seAssetVersionId > 0;
		}
	}

	/// <summary>
	/// Both the ID and the version must be set. json2raiddata resets them to -1 and 0 before
	/// reading.
	/// </summary>
	public bool hasRaidExBgmID
	{
		get
		{
			return exBgmId != -1 && exBgmVersionId > 0;
		}
	}

	/// <summary>
	/// Same test as hasAssetSE, applied to the avatar after json2raiddata's dfAvt fallback.
	/// </summary>
	public bool hasAvatarModelAsset
	{
		get
		{
			return string.IsNullOrEmpty( avatarModelAssetName ) == false && avatarModelVersionId > 0;
		}
	}

	/// <summary>
	/// False while the list is still null before any raid parsing, and also when no "enmyParts"
	/// were given.
	/// </summary>
	public bool HasPartsData
	{
		get
		{
			return raidPartsDataList != null && raidPartsDataList.Count > 0;
		}
	}
}
