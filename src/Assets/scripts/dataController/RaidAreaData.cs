/*
 * Turns one area's server JSON into public fields that screens read, and for raid areas it also
 * builds boss groups, event details and tap-voice assets. RaidAreaData.json2Data always reads the
 * common area fields. It stops early unless the payload has an "rgInfo" object; after that, the
 * rule URL, BGM and boss groups come from rgInfo, while the mission, effect and event fields come
 * from the top level. EventInfo appends its own boss groups to the same list, which is passed by
 * reference, and its rule URL replaces the raid one when it is non-empty. Reading the mission
 * block also pushes its new/clear flags into the GameManager singleton as a side effect.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

// RAIDアリアのデータ
/// <summary>
/// Raidエリアデータ
/// </summary>
public class RaidAreaData : AbstractData
{
	/// <summary>
	/// Whether this key is present decides if the payload is treated as a raid area; without it,
	/// json2Data stops after the common fields.
	/// </summary>
	private const string KEY_RGINFO = "rgInfo"; // レイド依頼
	private const string KEY_RULE_URL = "rewardAndRuleUrl"; // 報酬・ルールURL

	private const string KEY_HOME_ICON = "homeIcon"; // ホームへ戻るアイコン
	private const string KEY_HOME_ICON_X = "homeX";
	private const string KEY_HOME_ICON_Y = "homeY";

	/// <summary>
	/// Unlike the rule URL, BGM and boss-group keys, this key and the mission and effect keys are
	/// looked up on the top-level object, not inside rgInfo.
	/// </summary>
	private const string KEY_EVENT_INFO = "evInfo"; // イベント情報
	private const string KEY_BOSS_GROUP = "BossGroup"; // グループ（ボス物羅列版）
	private const string KEY_SKILL_AB_VER = "sklCmVrId"; // パートナースキル素材用バージョン
	private const string KEY_BGM_INDEX = "prtlBgmId"; // BGM設定
	private const string KEY_FIRST_VIEW_X = "firstViewX";

	/// <summary>
	/// ホームアイコンX座標
	/// </summary>
	public float homeIconX;

	/// <summary>
	/// ホームアイコンY座標
	/// </summary>
	public float homeIconY;

	/// <summary>
	/// イベント情報
	/// </summary>
	public RaidAreaData.EventInfo eventInfo;

	/// <summary>
	/// パートナースキル素材用バージョン
	/// </summary>
	public int skillAssetBundleVersion;

	/// <summary>
	/// エリアに対するBGM指定
	/// </summary>
	public int areaBgmIndex;

	/// <summary>
	/// エリアアセットID
	/// </summary>
	public int areaAssetVer;

	/// <summary>
	/// チュートリアルステート
	/// </summary>
	public int tutorialState;

	/// <summary>
	/// ミッションx座標
	/// </summary>
	public float missionX;

	/// <summary>
	/// ミッションy座標
	/// </summary>
	public float missionY;

	/// <summary>
	/// ミッションデータ
	/// </summary>
	public bool hasMissionData;
	
	private string KEY_AREA_AB_NAME = "areaAssetName";
	private string KEY_AREA_AB_VER = "areaAssetVr";
	private string KEY_AREA_CHARA_IMG = "npcFImg";

	private string KEY_TUTORIAL_STATE = "cprtUserSt";
	private string KEY_TIPS_STR = "tipsStr";
	private string KEY_MISSION_X = "missionX";
	private string KEY_MISSION_Y = "missionY";
	private string KEY_MISSION_DATA = "mission";

	// 演出エフェクト情報
	private string KEY_BUNDLE_EFFECT_NAME = "opnAnmAstNm";
	private string KEY_BUNDLE_EFFECT_VER = "opnAnmAstVer";

	/// <summary>
	/// ルールURL
	/// </summary>
	public string ruleUrl = string.Empty;

	/// <summary>
	/// ホームアイコン名
	/// </summary>
	public string homeIconName = string.Empty;
	/// <summary>
	/// Keeps -200 whenever the payload has no firstViewX.
	/// </summary>
	public float firstViewPosX = -200f;
	
	/// <summary>
	/// Holds the raid groups first and the event groups after them. It is never cleared, so a
	/// second json2Data call on the same instance appends to the existing entries.
	/// </summary>
	public List<BossGroup> bossGroupList = new List<BossGroup>();

	// アリアアセット名
	public string areaAssetName = string.Empty;
	public string areaCharaImg = string.Empty;

	/// <summary>
	/// Gets only non-empty tips, after Unicode conversion and after Utils.ReplaceReturnCodeToLocal
	/// has rewritten line breaks; like bossGroupList, repeated parsing appends.
	/// </summary>
	public List<string> tipsStr = new List<string>();

	public string bundleEffectName = string.Empty;
	public int bundleEffectVer;

	/// <summary>
	/// constructor
	/// </summary>
	public RaidAreaData()
	{

	}

	/// <summary>
	/// json2 data.
	/// </summary>
	/// <param name="jsonObject">JSONオブジェクト</param>
	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject.HasField(KEY_HOME_ICON))
		{
			homeIconName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_HOME_ICON));
		}
		if (jsonObject.HasField(KEY_HOME_ICON_X))
		{
			homeIconX = jsonObject.GetFloat(KEY_HOME_ICON_X);
		}
		if(jsonObject.HasField(KEY_HOME_ICON_Y))
		{
			homeIconY = jsonObject.GetFloat(KEY_HOME_ICON_Y);
		}
		if (jsonObject.HasField(KEY_FIRST_VIEW_X))
		{
			// Read with GetInt and stored in a float field.
			firstViewPosX = jsonObject.GetInt(KEY_FIRST_VIEW_X);
		}
		if (jsonObject.HasField(KEY_AREA_AB_NAME))
		{
			areaAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_AREA_AB_NAME));
		}
		if (jsonObject.HasField(KEY_AREA_AB_VER))
		{
			areaAssetVer = jsonObject.GetInt(KEY_AREA_AB_VER);
		}
		if (jsonObject.HasField(KEY_TIPS_STR))
		{
			var tips = jsonObject.GetField(KEY_TIPS_STR).list;

			foreach (JSONObject node in tips)
			{
				string text = convertJSONUnicode2UTF8WithoutEncoding(node.str);
				// A tip that is empty after conversion is skipped, so tipsStr can hold fewer
				// entries than the JSON array.
				if (!string.IsNullOrEmpty(text))
				{
					tipsStr.Add(Utils.ReplaceReturnCodeToLocal(text));
				}
			}
		}

		if (jsonObject.HasField(KEY_SKILL_AB_VER))
		{
			skillAssetBundleVersion = jsonObject.GetInt(KEY_SKILL_AB_VER);
		}

		if (jsonObject.HasField(KEY_AREA_CHARA_IMG))
		{
			areaCharaImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_AREA_CHARA_IMG));
		}

		// レイドの場合のみ
		if (!jsonObject.HasField(KEY_RGINFO))
		{
			// A non-raid area returns here. tutorialState, ruleUrl, areaBgmIndex, the mission
			// fields and the effect fields keep their defaults, bossGroupList keeps whatever it
			// already held, and eventInfo stays null.
			return;
		}

		if (jsonObject.HasField(KEY_TUTORIAL_STATE))
		{
			tutorialState = jsonObject.GetInt(KEY_TUTORIAL_STATE);
		}
		// レイド
		{

			JSONObject rgInfo = jsonObject.GetField(KEY_RGINFO);

			if (rgInfo.HasField(KEY_RULE_URL))
			{
				ruleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(rgInfo, KEY_RULE_URL));
			}

			if (rgInfo.HasField(KEY_BGM_INDEX))
			{
				// When prtlBgmId is absent this line is skipped and areaBgmIndex stays 0; 18 is
				// only the fallback handed to GetInt.
				areaBgmIndex = rgInfo.GetInt(KEY_BGM_INDEX, 18);
			}

			if (rgInfo.HasField(KEY_BOSS_GROUP))
			{
				JSONObject boss = rgInfo.GetField(KEY_BOSS_GROUP);

				ArrayList bosses = boss.list;
				foreach (JSONObject node in bosses)
				{
					BossGroup group = new BossGroup();
					// The group is parsed before its type is set, so the next line overrides any
					// bossType it read: every raid-side group ends up NORMAL.
					group.json2Data(node);
					group.bossType = BossGroup.BOSS_TYPE.NORMAL;	// ボスのみ＝デフォルト
					bossGroupList.Add(group);
				}
			}

			if (jsonObject.HasField(KEY_MISSION_X))
			{
				missionX = jsonObject.GetFloat(KEY_MISSION_X);
			}
			if (jsonObject.HasField(KEY_MISSION_Y))
			{
				missionY = jsonObject.GetFloat(KEY_MISSION_Y);
			}
			if (jsonObject.HasField(KEY_MISSION_DATA))
			{
				// Presence of the mission object alone sets this flag; the two values below count
				// as true only when they equal 1, so 0, 2 or a missing value all give false.
				hasMissionData = true;
				JSONObject mission = jsonObject.GetField(KEY_MISSION_DATA);
				int newIconFlg = mission.GetInt("newIconFlg");
				int clearStatusFlg = mission.GetInt("clearStatusFlg");

				// Parsing writes directly into global GameManager state here, so the mission
				// badges change as soon as this data is loaded.
				GameManager gm = EL_Singleton<GameManager>.GetInstance();
				gm.SetMissionDisplayNew(newIconFlg == 1);
				gm.SetMissionDisplayClear(clearStatusFlg == 1);
			}


			if (jsonObject.HasField(KEY_BUNDLE_EFFECT_NAME))
			{
				bundleEffectName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_BUNDLE_EFFECT_NAME));
			}
			if (jsonObject.HasField(KEY_BUNDLE_EFFECT_VER))
			{
				bundleEffectVer = jsonObject.GetInt(KEY_BUNDLE_EFFECT_VER);
			}


			if (jsonObject.HasField(KEY_EVENT_INFO))
			{
				JSONObject eventJson = jsonObject.GetField(KEY_EVENT_INFO);

				eventInfo = new EventInfo();
				// The list is passed by reference, so event groups are appended after the raid
				// groups. For example, 2 groups in rgInfo and 3 in evInfo give 5 entries: indices
				// 0–1 NORMAL and 2–4 EVENT unless their JSON says otherwise.
				eventInfo.json2Data(eventJson, ref bossGroupList);

				if (!string.IsNullOrEmpty(eventInfo.ruleUrl))
				{
					// The event's rule URL wins over the one from rgInfo, but only when it is
					// non-empty.
					ruleUrl = eventInfo.ruleUrl;
				}
			}
		}
	}


	/// <summary>
	/// Validates the data.
	/// </summary>
	/// <returns><c>true</c>, if data was validated,valid<c>false</c> otherwise invalid.</returns>
	public override bool validateData()
	{
		// Only the skill bundle version is checked. A payload without sklCmVrId leaves it at 0 and
		// fails validation even if everything else parsed.
		if(skillAssetBundleVersion <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// イベント情報
	/// </summary>
	public class EventInfo : AbstractData
	{

		/// <summary>
		/// Uses the same key as the outer class, read here from the evInfo object.
		/// </summary>
		private const string KEY_FIRST_VIEW_X = "firstViewX";

		/// <summary>
		/// イベントID
		/// </summary>
		public int eventId;

		/// <summary>
		/// 現在地でのチュートリアルフラグ
		/// </summary>
		public bool hasFirstAreaInTalk;

		// エリア独自のタイプ別フィールド
		public float firstViewPosX;			// 始めの座標

		private string KEY_EVENTID = "eventId";
		private string KEY_HAS_AREAIN_TALK = "evTutoTalkFlg";
		private string KEY_LIMIT_TEXT = "evLimit";
		/// <summary>
		/// Stays empty unless evLimit is present.
		/// </summary>
		public string limitMsg = string.Empty;	// 残り時間文字列

		private string KEY_CURRENT_POINT = "pt";
		public int currentPoint;

		private string KEY_CURRENT_ORDER = "order";
		public int currentOrder;
		
		// 国内APKバージョン一致判定
		private string KEY_VALID_APK_VER = "grApkVer";
		/// <summary>
		/// Holds the raw boolean read from grApkVer. BossGroup reads the same key into a field with
		/// the same name.
		/// </summary>
		public bool isInvalidApkVer;
		
		private string KEY_BANNER_IMG = "bannerImg";
		private string KEY_TICKER_IMG = "tickerImg";
		private string KEY_RULE_URL = "rewardAndRuleUrl";
		private string KEY_TITLE = "title";
		private string KEY_BGM_ID = "prtlBgmId";
		private string KEY_INTRO_BGM = "prtlBgmIntr";	// イントロBGM
		private string KEY_INTRO_BGM_ID = "id";			//	イントロBGMのID
		private string KEY_INTRO_BGM_LENGTH = "lngth";	//	イントロBGMのループ地点

		private string KEY_BGM_ASSET_VER = "prtlBgmVer"; // BGMのアセットバージョン

		private string KEY_AREA_AB_NAME = "areaAssetName";
		private string KEY_AREA_AB_VER = "areaAssetVr";

		private string KEY_REWARDS = "psnlRwd"; // 総合スコア（Next/Reward）

		private string KEY_AREA_CHARA_IMG = "npcFImg"; // エリアでのキャラクター全身絵

		/// <summary>
		/// These two keys have the same strings as KEY_AREA_AB_NAME and KEY_AREA_AB_VER, so
		/// areaGDAssetName/areaGDAssetVer and areaAssetName/areaAssetVer receive identical values
		/// from one payload.
		/// </summary>
		private string KEY_AREA_EVENT_ASSET_NAME = "areaAssetName"; // 特殊演出エリアアセット名
		private string KEY_AREA_EVENT_ASSET_VER = "areaAssetVr"; // 特殊演出エリアアセットバージョン
		private string KEY_AREA_EVENT_ASSET_POS_X = "areaAssetX"; // 特殊演出エリアアセットX座標
		private string KEY_AREA_EVENT_ASSET_POS_Y = "areaAssetY"; // 特殊演出エリアアセットY座標

		private string KEY_NPC_IMG = "npc_img"; // エリアキャラ絵画像ファイル名
		private string KEY_NPC_DECKSELECTOR_SERIF = "msgSD"; // エリアキャラの台詞(デッキ選択画面時)
		private string KEY_NPC_ROOM = "msgWS"; // エリアキャラの台詞(待機ルーム画面時)

		private string KEY_NPC_TAP_VOICE = "voice"; // タップ時ボイス関連
		private string KEY_NPC_TAP_VOICE_ASSET_VER = "astVer"; // アセットバージョン

        private string KEY_SP_EVENT_TYPE = "portalUIType";
		
		/// <summary>
		/// このエリアのイベントタイトル画像名
		/// </summary>
		public string bannerImageName = string.Empty;
		public string tickerImg = string.Empty;

		/// <summary>
		/// ルールURL
		/// </summary>
		public string ruleUrl = string.Empty;

		/// <summary>
		/// イベントタイトル
		/// </summary>
		public string title = string.Empty;

		public Bgm areaBgm = new Bgm();

		// アリアアセット名
		public string areaAssetName = string.Empty;

		// エリアアセットバージョン
		public int areaAssetVer;

		public string areaCharaImg = string.Empty;

		/// <summary>
		/// 累積合計値情報
		/// </summary>
		public TotalScore totalScore;

		public string areaGDAssetName = string.Empty;
		public int areaGDAssetVer;
		public int areaGDAssetX;
		public int areaGDAssetY;

		public string smallCharaImg = string.Empty; // エリアキャラの画像

		public string deckSelectorNpcSerif = string.Empty;
		public string roomNpcSerif = string.Empty;

		/// <summary>
		/// Filled by ParseVoiceInfo with one ANGRY and one NORMAL entry when the payload has a
		/// "voice" object; otherwise it stays empty.
		/// </summary>
		public Dictionary<CharaTapControllerBase.VoiceType, CharaTapControllerBase.VoiceAsset> voiceDict = new Dictionary<CharaTapControllerBase.VoiceType, CharaTapControllerBase.VoiceAsset>(); // ボイスアセット名・バージョン情報

        /// <summary>
        /// 対になっているSPイベントの種類
        /// </summary>
        public int spEventType = (int)SP_EVENT_TYPE.NONE;

        /// <summary>
        /// ～SPイベントの種類～
        /// </summary>
        /// <remarks>
        /// intにキャストしてあるので並びなどを変更しないこと！
        /// </remarks>
		public enum SP_EVENT_TYPE
		{
            /// <summary>
            /// Values are implicitly NONE = 0, LZ = 1, HKT = 2 and are stored in spEventType as
            /// ints, so reordering changes what server numbers mean.
            /// </summary>
            NONE, //通常のイベント地でないか、通常イベント
            LZ,
            HKT
		}

        /// <summary>
        /// LzではじめEvent情報
        /// </summary>
        public LzData lzData = null;

		/// <summary>
		/// constructor
		/// </summary>
		public EventInfo()
		{

		}


		/// <summary>
		/// json2 data.
		/// </summary>
		/// <param name="jsonObject">Json object.</param>
		public override void json2Data(JSONObject jsonObj)
		{
			// Without a caller's list, event boss groups are parsed into a local list and
			// discarded once this returns; only RaidAreaData passes its own list.
			List<BossGroup> bossGroupList = new List<BossGroup>();
			json2Data(jsonObj, ref bossGroupList);
		}

		public void json2Data(JSONObject jsonObj, ref List<BossGroup> bossGroupList)
		{
			if (jsonObj.HasField(KEY_EVENTID))
			{
				eventId = jsonObj.GetInt(KEY_EVENTID);
			}

			if (jsonObj.HasField(KEY_FIRST_VIEW_X))
			{
				firstViewPosX = jsonObj.GetInt(KEY_FIRST_VIEW_X);
			}

			if (jsonObj.HasField(KEY_HAS_AREAIN_TALK))
			{
				// Only the value 1 turns the flag on; any other number leaves it false.
				hasFirstAreaInTalk = jsonObj.GetInt(KEY_HAS_AREAIN_TALK) == 1;
			}

			if (jsonObj.HasField(KEY_LIMIT_TEXT))
			{
				limitMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_LIMIT_TEXT));
			}

			if (jsonObj.HasField(KEY_CURRENT_POINT))
			{
				currentPoint = jsonObj.GetInt(KEY_CURRENT_POINT);
			}

			if (jsonObj.HasField(KEY_CURRENT_ORDER))
			{
				currentOrder = jsonObj.GetInt(KEY_CURRENT_ORDER);
			}
			
			if (jsonObj.HasField(KEY_VALID_APK_VER))
			{
				isInvalidApkVer = jsonObj.GetBool(KEY_VALID_APK_VER);
			}
			
			if (jsonObj.HasField(KEY_BANNER_IMG))
			{
				bannerImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_BANNER_IMG));
			}

			if (jsonObj.HasField(KEY_TICKER_IMG))
			{
				tickerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TICKER_IMG));
			}

			if (jsonObj.HasField(KEY_AREA_CHARA_IMG))
			{
				areaCharaImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_AREA_CHARA_IMG));
			}

			if (jsonObj.HasField(KEY_NPC_IMG))
			{
				smallCharaImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_NPC_IMG));
			}

			if (jsonObj.HasField(KEY_NPC_DECKSELECTOR_SERIF))
			{
				// "@@" in the server text marks a line break and is turned into "\n"; the room
				// line below gets the same treatment.
				deckSelectorNpcSerif = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_NPC_DECKSELECTOR_SERIF)).Replace("@@", "\n");
			}

			if (jsonObj.HasField(KEY_NPC_ROOM))
			{
				roomNpcSerif = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_NPC_ROOM)).Replace("@@", "\n");
			}

			if (jsonObj.HasField(KEY_RULE_URL))
			{
				ruleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_RULE_URL));
			}

			if (jsonObj.HasField(KEY_TITLE))
			{
				title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TITLE));
			}

			// Runs whether or not the BGM keys exist, so bgmId and assetVerId are always
			// reassigned, falling back to 18 and 1.
			ParseBGMInfo(jsonObj);

			ParseVoiceInfo(jsonObj);

			if (jsonObj.HasField(KEY_AREA_EVENT_ASSET_NAME))
			{
				areaGDAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_AREA_EVENT_ASSET_NAME));
			}

			if (jsonObj.HasField(KEY_AREA_EVENT_ASSET_VER))
			{
				areaGDAssetVer = jsonObj.GetInt(KEY_AREA_EVENT_ASSET_VER);
			}

			if (jsonObj.HasField(KEY_AREA_EVENT_ASSET_POS_X))
			{
				areaGDAssetX = jsonObj.GetInt(KEY_AREA_EVENT_ASSET_POS_X);
			}

			if (jsonObj.HasField(KEY_AREA_EVENT_ASSET_POS_Y))
			{
				areaGDAssetY = jsonObj.GetInt(KEY_AREA_EVENT_ASSET_POS_Y);
			}

            if (jsonObj.HasField(KEY_AREA_AB_NAME))
            {
                areaAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_AREA_AB_NAME));
            }

            if (jsonObj.HasField(KEY_AREA_AB_VER))
            {
                areaAssetVer = jsonObj.GetInt(KEY_AREA_AB_VER);
            }

			if (jsonObj.HasField(KEY_REWARDS))
			{
				// Left null when psnlRwd is absent, so readers of totalScore need a null check.
				totalScore = new TotalScore();
				totalScore.json2Data(jsonObj.GetField(KEY_REWARDS));
			}

			// This key is the outer class's private constant "BossGroup", which the nested class
			// can see.
			if (jsonObj.HasField(KEY_BOSS_GROUP))
			{
				JSONObject boss = jsonObj.GetField(KEY_BOSS_GROUP);

				ArrayList bosses = boss.list;
				foreach (JSONObject node in bosses)
				{
					BossGroup group = new BossGroup();
					// Set before json2Data, so a bossType in the group's JSON replaces EVENT. This
					// is the reverse of the raid-side order.
					group.bossType = BossGroup.BOSS_TYPE.EVENT;
					group.json2Data(node);
					bossGroupList.Add(group);
				}
			}

			if (jsonObj.HasField(KEY_SP_EVENT_TYPE))
			{
				// Any integer is accepted; nothing checks it against the enum's range.
				spEventType = getJsonIntField(jsonObj, KEY_SP_EVENT_TYPE, (int)SP_EVENT_TYPE.NONE);
			}
			// Every non-zero type, LZ, HKT or an unnamed number, builds LzData from the same event
			// JSON object.
			if(spEventType != (int)SP_EVENT_TYPE.NONE)
			{
				lzData = new LzData();
				lzData.json2Data(jsonObj);
			}


		}

		private void ParseBGMInfo(JSONObject jsonObject)
		{
			// Returns with areaBgm untouched when there is no object.
			if (jsonObject == null)
            {
                return;
            }

			areaBgm.bgmId = jsonObject.GetInt(KEY_BGM_ID, 18);

			if (jsonObject.HasField(KEY_INTRO_BGM))
			{
				JSONObject introBgm = jsonObject.GetField(KEY_INTRO_BGM);
				// The intro fields are only updated when prtlBgmIntr exists; otherwise they keep
				// Bgm's defaults of -1 and 0.
				areaBgm.introBgmId = introBgm.GetInt(KEY_INTRO_BGM_ID, -1);
				areaBgm.introBgmLength = introBgm.GetFloat(KEY_INTRO_BGM_LENGTH);
			}

			areaBgm.assetVerId = jsonObject.GetInt(KEY_BGM_ASSET_VER, 1);

		}

		private void ParseVoiceInfo(JSONObject jsonObject)
		{
			if (!jsonObject.HasField(KEY_NPC_TAP_VOICE))
			{
				return;
			}

			JSONObject voiceObj = jsonObject.GetField(KEY_NPC_TAP_VOICE);
			// Recreates the dictionary if it was set to null, so the Add calls below have a
			// target.
			voiceDict = voiceDict ?? new Dictionary<CharaTapControllerBase.VoiceType, CharaTapControllerBase.VoiceAsset>();

			CharaTapControllerBase.VoiceAsset normalAsset = new CharaTapControllerBase.VoiceAsset();
			CharaTapControllerBase.VoiceAsset angryAsset = new CharaTapControllerBase.VoiceAsset();

			// One asset version, falling back to 1, is shared by both the angry and the normal
			// assets.
			int assetVersion = voiceObj.GetInt(KEY_NPC_TAP_VOICE_ASSET_VER, 1);

			// 怒りのセリフだけ1つしかない
			string angryVoice = convertJSONUnicode2UTF8WithoutEncoding(voiceObj.GetString(CharaTapVoiceUtils.VOICE_KEYS.ANGRY, string.Empty));
			// The angry asset gets at most one key; an empty or missing string leaves its list
			// empty.
			if (!string.IsNullOrEmpty(angryVoice))
			{
				angryAsset.keyList.Add(angryVoice);
			}
			angryAsset.assetVersion = assetVersion;


			// 通常のセリフは3つ
			for (int i=1; i <= 3; i++)
			{
				// Builds the key as the NORMAL prefix followed by a two-digit index, so i = 1..3
				// gives suffixes "01", "02", "03". Missing entries are skipped, leaving 0 to 3
				// keys.
				string currentKey = string.Format(CharaTapVoiceUtils.VOICE_KEYS.NORMAL + "{0:D2}", i);
				string normalVoice = convertJSONUnicode2UTF8WithoutEncoding(voiceObj.GetString(currentKey, string.Empty));
				if (string.IsNullOrEmpty(normalVoice))
				{
					continue;
				}
				
				normalAsset.keyList.Add(normalVoice);
			}
			normalAsset.assetVersion = assetVersion;

			// Both entries are added even when their key lists are empty. Dictionary.Add throws if
			// the key already exists, so a second voice parse on the same instance would fail
			// here.
			voiceDict.Add(CharaTapControllerBase.VoiceType.ANGRY, angryAsset);
			voiceDict.Add(CharaTapControllerBase.VoiceType.NORMAL, normalAsset);
		}

		/// <summary>
		/// Validates the data.
		/// </summary>
		/// <returns><c>true</c>, if data was validated,valid<c>false</c> otherwise invalid.</returns>
		public override bool validateData()
		{
			return true;
		}

		/// <summary>
		/// 累積合計値情報
		/// </summary>
		public class TotalScore : AbstractData
		{
			private string KEY_NEXT_POINT = "nxtPt";
			private string KEY_REWARD_TYPE = "tp";
			private string KEY_REWARD_TEXT = "txt";

			/// <summary>
			/// 累積獲得ポイント
			/// </summary>
			/// 累積ポイント
			public int nextPoint;

			/// <summary>
			/// レアリティ
			/// </summary>
			public int rewardType;

			/// <summary>
			/// テキスト
			/// </summary>
			/// text
			public string rewardText;

			/// <summary>
			/// constructor
			/// </summary>
			/// Initializes a new instance of the <see cref="TotalScore"/> class.
			public TotalScore()
			{

			}

			/// <summary>
			/// json2 data.
			/// </summary>
			/// <param name="jsonObject">Json object.</param>
			public override void json2Data(JSONObject jsonObject)
			{
				if (jsonObject.HasField(KEY_NEXT_POINT))
				{
					// Falls back to 0 through getJsonIntField when the value cannot be read.
					nextPoint = getJsonIntField(jsonObject, KEY_NEXT_POINT, 0);
				}

				if (jsonObject.HasField(KEY_REWARD_TYPE))
				{
					rewardType = getJsonIntField(jsonObject, KEY_REWARD_TYPE, 0);
				}


				if (jsonObject.HasField(KEY_REWARD_TEXT))
				{
					// Without txt, rewardText stays null, not empty, because the field has no
					// initializer.
					rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_REWARD_TEXT));
				}
			}


			/// <summary>
			/// データの妥当性検証
			/// </summary>
			/// <returns><c>true</c>,妥当性あり; <c>false</c>, otherwise.</returns>
			/// is valid
			public override bool validateData()
			{
				return true;
			}
		}
	}

	/// <summary>
	/// ボスグループ
	/// </summary>
	public class BossGroup : AbstractData
	{
		private const string KEY_ID = "grId";
		private const string KEY_TITLE = "title";
		private const string KEY_ICON_NAME = "grIcon";
		private const string KEY_ICON_X = "grX";
		private const string KEY_ICON_Y = "grY";
		private const string KEY_BOSS_TYPE = "bossType";
		private const string KEY_VALID_APK_VER = "grApkVer";
		private const string KEY_APK_MIN_VER = "apkMinVer";

		private const string KEY_SIMPLE_QUEST = "Quest";
		private const string KEY_BOSS_BANNER = "bnrImg";
		private const string KEY_BOSS_END_STR = "endStr";

		// ID
		public int id;
		// タイトル
		public string title = string.Empty;
		// アイコンファイル名
		public string iconName = string.Empty;
		public float iconX;
		public float iconY;
		// ボスの種類（特別演出エリアかなどのチェック）
		public BossGroup.BOSS_TYPE bossType = BossGroup.BOSS_TYPE.NORMAL;//=> enum 0.エリアボス、1.共闘ボス
		// 有効APKバージョン
		public bool isInvalidApkVer;
		// APK最低バージョン
		public string apkMinVer = string.Empty;
		// SimpleQuest用
		public List<SimpleQuestData> simpleQuestList = new List<SimpleQuestData>();

		// ボスページのレイドキャラ絵
		public string bossBannerImg = string.Empty;

		// ボスページのバナーの文言(レイド討伐中)
		public string endStr = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="BossGroup"/> class.
		/// </summary>
		public BossGroup()
		{

		}

		/// <summary>
		/// json2 data.
		/// </summary>
		/// <param name="jsonObject">Json object.</param>
		public override void json2Data(JSONObject jsonObj)
		{

			if (jsonObj.HasField(KEY_ID))
			{
				id = jsonObj.GetInt(KEY_ID);
			}

			if (jsonObj.HasField(KEY_TITLE))
			{
				title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TITLE));
			}

			if (jsonObj.HasField(KEY_ICON_NAME))
			{
				iconName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_ICON_NAME));
			}

			if (jsonObj.HasField(KEY_ICON_X))
			{
				iconX = jsonObj.GetFloat(KEY_ICON_X);
			}

			if (jsonObj.HasField(KEY_ICON_Y))
			{
				iconY = jsonObj.GetFloat(KEY_ICON_Y);
			}

			if (jsonObj.HasField(KEY_BOSS_TYPE))
			{
				// The int is cast with no range check; a value other than 0 or 1 is stored as an
				// unnamed BOSS_TYPE value.
				bossType = (BossGroup.BOSS_TYPE)jsonObj.GetInt(KEY_BOSS_TYPE);
			}

			if (jsonObj.HasField(KEY_VALID_APK_VER))
			{
				isInvalidApkVer = jsonObj.GetBool(KEY_VALID_APK_VER);
			}

			if (jsonObj.HasField(KEY_APK_MIN_VER))
			{
				// Kept as a string; no version comparison is done during parsing.
				apkMinVer = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_APK_MIN_VER));
			}

			if(jsonObj.HasField(KEY_BOSS_BANNER))
			{
				bossBannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_BOSS_BANNER));
			}

			if(jsonObj.HasField(KEY_BOSS_END_STR))
			{
				endStr = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_BOSS_END_STR));
			}

			if (jsonObj.HasField(KEY_SIMPLE_QUEST))
			{
				var simpleQuestArray = jsonObj.GetField(KEY_SIMPLE_QUEST).list;
				foreach (JSONObject node in simpleQuestArray)
				{
					SimpleQuestData simpleQuestData = new SimpleQuestData();
					simpleQuestData.json2Data(node);
					// Entries are appended in JSON order, and parsing the same instance again adds
					// duplicates.
					simpleQuestList.Add(simpleQuestData);
				}
			}
		}
		/// <summary>
		/// Validates the data.
		/// </summary>
		/// <returns><c>true</c>, if data was validated,valid<c>false</c> otherwise invalid.</returns>
		public override bool validateData()
		{
			return true;
		}

		// simpleQuest用
		public class SimpleQuestData : AbstractData
		{
			private const string KEY_ID = "id";
			private const string KEY_TITLE = "title";
			private const string KEY_TEXT = "text";
			private const string KEY_DIF = "dif";
			private const string KEY_LABEL_DIF = "lblDif";

			public int id;
			public string title = string.Empty;
			/// <summary>
			/// No initializer, so text is null when the JSON has no "text".
			/// </summary>
			public string text;
			public int dif;
			public int lblDif;
			public RaidSubmissionReceiveData raidSubmissionRecvData;

			public SimpleQuestData()
			{

			}

			/// <summary>
			/// json2 data.
			/// </summary>
			/// <param name="jsonObject">Json object.</param>
			public override void json2Data(JSONObject jsonObj)
			{

				if (jsonObj.HasField(KEY_ID))
				{
					id = jsonObj.GetInt(KEY_ID);
				}

				if (jsonObj.HasField(KEY_TITLE))
				{
					title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TITLE));
				}

				if (jsonObj.HasField(KEY_TEXT))
				{
					text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TEXT));
				}

				if (jsonObj.HasField(KEY_DIF))
				{
					dif = jsonObj.GetInt(KEY_DIF);
				}

				if (jsonObj.HasField(KEY_LABEL_DIF))
				{
					lblDif = jsonObj.GetInt(KEY_LABEL_DIF);
				}
				// Only quests carrying a "cpSm" object get submission data; for the rest
				// raidSubmissionRecvData stays null.
				if (jsonObj.HasField("cpSm"))
				{
					raidSubmissionRecvData = new RaidSubmissionReceiveData();
					raidSubmissionRecvData.json2Data(jsonObj.GetField("cpSm"));
				}
			}
			/// <summary>
			/// Validates the data.
			/// </summary>
			/// <returns><c>true</c>, if data was validated,valid<c>false</c> otherwise invalid.</returns>
			public override bool validateData()
			{
				return true;
			}
		}

		/// <summary>
		/// Declaration order fixes EVENT = 0 and NORMAL = 1, which the cast of bossType depends on.
		/// </summary>
		public enum BOSS_TYPE
		{
			EVENT,	// エリアボス
			NORMAL, // 共闘ボス
		}
	}

    // BGM情報
public class Bgm
	{
		// BGMID
		public int bgmId = 18;
        /// イントロBGMのID
		public int introBgmId = -1;
        /// イントロBGMのループ地点
        public float introBgmLength = 0;

		// BGMのアセットVersion
		public int assetVerId = 1;

		/// <summary>
		/// The field defaults (bgm 18, intro -1, length 0, asset version 1) match the fallbacks
		/// ParseBGMInfo passes to GetInt, so a missing key reads the same as a fresh Bgm.
		/// </summary>
		public Bgm()
		{

		}
	}
}
