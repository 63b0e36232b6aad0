/*
 * Holds what a raid portal screen shows, parsed from a reply that carries either an event block
 * (evInfo) or a normal block (rgInfo); evInfo wins when both are present. json2Data first reads
 * the fields shared by both blocks through DeserializeCommonData, then the block-specific ones.
 * For events these are ranking, limits, rewards and a flat quest list; for normal raids they are
 * boss groups, each with its own quests. json2Data ends by building imagePaths, the PNG resources
 * to load. SearchQuestData and SearchNormalQuestData look quests up by ID in whichever structure
 * raidType says was filled, so they rely on json2Data having run first.
 */
using System.Collections.Generic;

public class RaidPortalData : AbstractData
{
	private const string EVENT_DATA         = "evInfo";
	private const string NORMAL_DATA        = "rgInfo";
	private const string SKILL_COMMON_ASSET_VERSION_ID	  = "sklCmVrId";
	private const string CMM_BG_ID              = "c_type";
	private const string CMM_BG_TEX             = "c_texture";
	private const string BG_ASSET_NAME  		= "c_assetName";
	private const string BG_ASSET_VERSION_ID	= "c_versionId";
	private const string RULE_URL               = "rewardAndRuleUrl";
	private const string NPC_IMAGE              = "npc_img";
	private const string NPC_MESSAGE            = "msg";
	private const string NPC_FULL_IMAGE         = "npcFImg";
	private const string MESSAGE_SD             = "msgSD";
	private const string MESSAGE_SR             = "msgSR";
	private const string MESSAGE_WS             = "msgWS";
	private const string EVENT_TITLE            = "title";
	private const string PORTAL_BGMID           = "prtlBgmId";
	private const string NPC_OFFSET_X           = "npcOffSetX";
	private const string NPC_OFFSET_Y           = "npcOffSetY";
	private const string EVENT_LIMIT            = "evLimit";
	private const string RANK_POINT             = "pt";
	private const string RANK_ORDER             = "order";
	private const string BANNER_IMAGE           = "bannerImg";
	private const string REST_TIME              = "restTime";
	private const string PSNL_REWARD            = "psnlRwd";
	private const string EVENT_APK_VER			= "eventApkVer";
	private const string CPR_APK_VER			= "cprApkVer";
	private const string EVENT_APK_MIN_VER       = "qMinVer";

	/// <summary>
	/// json2Data sets only EVENT or NORMAL; MAX is never assigned by parsing.
	/// </summary>
	public enum RAID_TYPE
	{
		EVENT,
		NORMAL,
		MAX
	}

	public int                      bgID;                       	// 背景のリソースID c_​type
	public string                   npcName;                    	// NPCの画像名 npc_​img

	public string                   npcFullImg;                  	// NPCのフル画像名 npcFImg

	public string                   npcMsg;                     	// NPCのメッセージ
	public string					msgSD;							// 全滅時のメッセージ msgSD
	public string					msgSR;							// 成功時のメッセージ msgSR
	public string					msgWS;							// 勝利時のメッセージ msgWS
	public string                   ruleUrl;                    	// ランキング規約URL rewardAndRuleUrl

	// イベント中は以下、通常ダンジョンでは下の情報は空の文字列
	public string                   eventTitle;                 	// タイトル title
	public float                    npcOffsetX;                 	// NPCの表示位置オフセットX npcOffSetX
	public float                    npcOffsetY;                 	// NPCの表示位置オフセットY npcOffSetY

	public int              		bgAssetVersionId = 0;			// c_versionId
	public string           		bgAssetName = string.Empty;		// c_assetName
	public List<string>				bgTexList = new List<string>();			// c_texture

	/// <summary>
	/// -1 marks a value that was not given; DeserializeCommonData turns any negative value into 18.
	/// </summary>
	public int              portalBgmID = -1;						// prtlBgmId

	/// <summary>
	/// Filled only for normal raids, with one entry per BossGroup element.
	/// </summary>
	public List<NormalQuestData> normalQuestList = new List<NormalQuestData>();//アビスのボスグループ情報

	/// <summary>
	/// Filled only for event raids.
	/// </summary>
	public List<QuestData>  	questList = new List<QuestData>();	// 降臨クエスト情報

	private readonly string  	IS_EVENT_OPEN = "openEvent";
	private readonly string  	EVENT_BTN     = "moveEventBtn";
	private readonly string  	BOSS_GROUP    = "BossGroup";

	public bool                 isEventEnable		= false;      	// アビスがあるかないか
	public string           	eventButton;                     	// アビス遷移ボタンのリソース

	public string           	bannerImg;                          // クリアしたときと、クリア失敗したときのリソース
	public string           	eventLimit;						 	// イベント期限　evLimit
	public string          		restTime;							// 残回数　restTime

	public int						point;								//ランキングポイント
	public int						order;								//順位

	/// <summary>
	/// Null unless the event block carries psnlRwd.
	/// </summary>
	public TotalScore				totalData;							//累計報酬データ

	/// <summary>
	/// Built at the end of json2Data and holds zero to three paths: the NPC image, the full NPC
	/// image, and a banner or button.
	/// </summary>
	public string[]					imagePaths;							//降臨で使う画像
	/// <summary>
	/// Starts as EVENT, so a search before json2Data looks in the still-empty questList.
	/// </summary>
	public RAID_TYPE				raidType    = RAID_TYPE.EVENT;		//イベントアビスか通常アビスか

	public bool                     isInvalidEvent = false;                 //イベントAPK不足
	public bool                     isInvalidPortal = false;                //降臨AP不足
	public int                      skillCommonAssetVerId;
	
	/// <summary>
	/// Lists are appended to and never cleared, so calling this twice on one instance adds the
	/// second reply's quests and textures to those from the first.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		List<string> resList = new List<string>();
		bool isEventData = false;
		// evInfo is checked first, so when both blocks exist rgInfo is ignored and raidType
		// becomes EVENT.
		if (jsonObject.HasField(EVENT_DATA))
		{
			isEventData = true;
			JSONObject eventObj = jsonObject.GetField(EVENT_DATA);
			DeserializeCommonData(eventObj);

			raidType = RAID_TYPE.EVENT;

			point = getJsonIntField(eventObj, RANK_POINT);
			order = getJsonIntField(eventObj, RANK_ORDER);
			bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(eventObj, BANNER_IMAGE));
			eventLimit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(eventObj, EVENT_LIMIT));
			restTime = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(eventObj, REST_TIME));
			// Each quest gets the value from NetworkNative.convertNativeVersionNameToInt as its
			// minimum version, unless qMinVer is present; then qMinVer replaces it for every quest
			// in the block.
			int apkVer = NetworkNative.convertNativeVersionNameToInt();
			if(eventObj.HasField(EVENT_APK_MIN_VER)){
				apkVer = getJsonIntField(eventObj, EVENT_APK_MIN_VER);
			}

			// This local shadows the questList field, hence this.questList inside the loop.
			var questList = JsonManager.parseJson("Quest", eventObj) as System.Collections.ArrayList;

			foreach (QuestData questData in questList)
			{
				questData.raidApkMinVer = apkVer;
				this.questList.Add(questData);
			}

			// Reset first so that an earlier value does not survive a reply without psnlRwd.
			totalData = null;
			if(eventObj.HasField(PSNL_REWARD))
			{
				totalData = new TotalScore();
				totalData.json2Data(eventObj.GetField(PSNL_REWARD));
			}

		}
		else if (jsonObject.HasField(NORMAL_DATA))
		{
			JSONObject normalObj = jsonObject.GetField(NORMAL_DATA);
			DeserializeCommonData(normalObj);
			raidType = RAID_TYPE.NORMAL;
			// Only the value 1 enables the event; 0 or 2 leave it false.
			isEventEnable = getJsonIntField(normalObj, IS_EVENT_OPEN) == 1;
			eventButton = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(normalObj, EVENT_BTN));

			// Each BossGroup element becomes one NormalQuestData with its own quest list, filled
			// by Deserialize.
			if (normalObj.HasField(BOSS_GROUP))
			{
				var bossGroup = normalObj.GetField(BOSS_GROUP).list;
				foreach (JSONObject grp in bossGroup)
				{
					NormalQuestData qData = new NormalQuestData();
					qData.Deserialize(grp);
					normalQuestList.Add(qData);
				}
			}
		}
		
		// Read from the top level of the reply, not from either block, with 0 as the GetInt
		// fallback.
		if( jsonObject.HasField( SKILL_COMMON_ASSET_VERSION_ID ) )
		{
			skillCommonAssetVerId = jsonObject.GetInt( SKILL_COMMON_ASSET_VERSION_ID, 0 );
		}

		// npcName "abc" yields "coopraid/npc/abc.png"; an empty name adds nothing.
		if( npcName.Length > 0 ) resList.Add( "coopraid/npc/" + npcName + ".png" );
		if( npcFullImg.Length > 0 ) resList.Add( "coopraid/npc/" + npcFullImg + ".png" );

		// Event replies add the banner image and normal replies the event button image, each only
		// when the name is non-empty.
		if (isEventData)
		{
			if (!string.IsNullOrEmpty(bannerImg)) resList.Add("coopraid/banner/" + bannerImg + ".png");
		}
		else
		{
			if (!string.IsNullOrEmpty(eventButton)) resList.Add("coopraid/btn/" + eventButton + ".png");
		}

		imagePaths = resList.ToArray();
	}
	
	/// <summary>
	/// Reads the fields that evInfo and rgInfo share; json2Data calls it before reading the
	/// block-specific fields.
	/// </summary>
	public void DeserializeCommonData(JSONObject obj)
	{
		npcName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, NPC_IMAGE));
		npcFullImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, NPC_FULL_IMAGE));
		// "@@" in server text marks a line break: "Win@@Next" becomes "Win" and "Next" on two
		// lines.
		npcMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, NPC_MESSAGE)).Replace("@@", "\n");
		
		msgSD = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, MESSAGE_SD)).Replace("@@", "\n");
		msgSR = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, MESSAGE_SR)).Replace("@@", "\n");
		msgWS = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, MESSAGE_WS)).Replace("@@", "\n");
		eventTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, EVENT_TITLE));
		ruleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, RULE_URL));

		isInvalidEvent = getJsonBoolField(obj, EVENT_APK_VER);
		isInvalidPortal = getJsonBoolField(obj, CPR_APK_VER);
		// 城背景
		bgAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, BG_ASSET_NAME));
		bgAssetVersionId = getJsonIntField(obj, BG_ASSET_VERSION_ID);
		// A version ID of 0 or below is raised to 1, so both -2 and 0 become 1.
		if(bgAssetVersionId <= 0)
		{
			bgAssetVersionId = 1;
		}
		
		// 降臨BGM ID
		if (obj.HasField(PORTAL_BGMID))
		{
			portalBgmID = getJsonIntField(obj, PORTAL_BGMID);
		}
		// Without prtlBgmId the field keeps its previous value, -1 on a fresh instance, and any
		// negative value ends up as 18; a reply with 7 keeps 7.
		if (portalBgmID < 0)
		{
			portalBgmID = 18;	// バトルBGM
		}

		npcOffsetX = getJsonFloatField(obj, NPC_OFFSET_X);
		npcOffsetY = getJsonFloatField(obj, NPC_OFFSET_Y);

		// 城に置くオブジェテクスチャー
		if (obj.HasField(CMM_BG_TEX))
		{
			// Each c_texture element's string is converted and appended to bgTexList in reply
			// order.
			var list = obj.GetField(CMM_BG_TEX).list;
			foreach (JSONObject d in list)
			{
				bgTexList.Add(convertJSONUnicode2UTF8WithoutEncoding(d.str));
			}
		}
	}

	/// <summary>
	/// Finds the quest with this ID. Event raids scan questList and normal raids scan each boss
	/// group's quests in order; null entries are skipped, the first match wins, and null is
	/// returned when nothing matches.
	/// </summary>
	public QuestData SearchQuestData(int questId)
	{
		if (raidType == RAID_TYPE.EVENT)
		{
			if (questList == null) return null;

			foreach (var quest in questList)
			{
				if (quest == null) continue;
				if (quest.id == questId)
					return quest;
			}

		}
		else
		{
			foreach (var normalQuest in normalQuestList)
			{
				List<QuestData> tmpQuestList = normalQuest.questList;

				if (tmpQuestList == null) continue;

				foreach (var quest in tmpQuestList)
				{
					if (quest == null) continue;
					if (quest.id == questId)
					{
						return quest;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the boss group that contains the quest with this ID, using the same scan as
	/// SearchQuestData; event raids have no groups, so the result is null.
	/// </summary>
	public NormalQuestData SearchNormalQuestData(int questId)
	{
		if (raidType == RAID_TYPE.EVENT)
		{
			return null;
		}
		else
		{
			foreach (var normalQuest in normalQuestList)
			{
				List<QuestData> tmpQuestList = normalQuest.questList;
				
				if (tmpQuestList == null) continue;
				
				foreach (var quest in tmpQuestList)
				{
					if (quest == null) continue;
					if (quest.id == questId)
					{
						return normalQuest;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Always reports the data as valid.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

	public virtual void print()
	{
		
	}

	/// <summary>
	/// Read from psnlRwd: nxtPt goes into nextPoint, tp into rewardType and txt into rewardText.
	/// </summary>
	public class TotalScore : AbstractData
	{
		public int      nextPoint;
		public int      rewardType;
		public string   rewardText;
		public override void json2Data(JSONObject jsonObject)
		{
			nextPoint = getJsonIntField(jsonObject, "nxtPt");
			rewardType = getJsonIntField(jsonObject, "tp");
			rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "txt"));
		}
		public override bool validateData()
		{
			return true;
		}

	}


	/// <summary>
	/// One boss group of a normal raid, filled by Deserialize from one BossGroup element and
	/// scanned by SearchQuestData and SearchNormalQuestData.
	/// </summary>
	public class NormalQuestData : AbstractData
	{
		private const string GR_APK_VER              = "grApkVer";
		private const string APK_MIN_VER             = "apkMinVer";
		
		/// <summary>
		/// Only TYPE_NORMAL_BOSS has an initializer; TYPE_EVENT_BOSS keeps the default 0.
		/// </summary>
		public static readonly int TYPE_EVENT_BOSS, TYPE_NORMAL_BOSS = 1;
		
		private readonly string   BOSS_TYPE = "bossType";
		private readonly string   TOP_BANNER_IMG = "topBnrImg";
		private readonly string   BANNER_IMG = "bnrImg";
		private readonly string   TITLE = "title";
		private readonly string   SUB_TEXT = "subTxt";
		
		public int                bossType;
		public string             topBannerImgName;
		public string             image;
		public string             title			= string.Empty;
		public string             subText;
		public List<QuestData>    questList = new List<QuestData>();

		public bool            	  isInvalidVersion	= false;                 //ボスAPK不足

		public void Deserialize(JSONObject obj)
		{
			bossType = getJsonIntField(obj, BOSS_TYPE);
			image = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, BANNER_IMG));
			title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, TITLE));
			subText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, SUB_TEXT));
			isInvalidVersion = getJsonBoolField(obj, GR_APK_VER);
			// Same rule as for events: the group's quests take the native version value unless
			// apkMinVer overrides it for the whole group.
			int apkVer = NetworkNative.convertNativeVersionNameToInt();
			if(obj.HasField(APK_MIN_VER)){
				apkVer = getJsonIntField(obj, APK_MIN_VER);
			}

			// The local questList shadows the field, so quests are appended through
			// this.questList.
			var questList = JsonManager.parseJson("Quest", obj) as System.Collections.ArrayList;
			
			foreach (QuestData questData in questList)
			{
				questData.raidApkMinVer = apkVer;
				this.questList.Add(questData);
			}

			// Unlike the other strings, this one is read with GetString and an empty default,
			// without the Unicode conversion.
			topBannerImgName = obj.GetString(TOP_BANNER_IMG, string.Empty);

		}

		public override bool validateData()
		{
			return true;
		}
	}
}
