/*
 * Parses the main event payload from JSON into one object: banner and asset names with versions,
 * the player's points and rank, map areas, team ranking, headquarters, opening talk, entry buttons
 * and sub-missions. json2Data reads the flat fields first, then builds nested objects only when
 * their keys exist, and each nested type parses its own slice. The teamRanking, areaList and
 * subMissionDataList lists are cleared before they are refilled, so a second parse replaces them,
 * while single nested objects keep their previous value when a key is absent. validateData accepts
 * the payload only when rank is positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class PvnOlyEvData : AbstractData
{
	public string imgName;
	public string openBannerImgName;
	public string url;
	public string rankingRuleTextImg;
	public int status;
    public long pt;
    public int rank;
    public string msg1;
    public string msg2;
    public string dayText;
    public int dayNum;
    public int entryDayCount = 0;
    public List<PvnOlyEvAreaData> areaList = new List<PvnOlyEvAreaData>();
    public List<TeamInfo> teamRanking = new List<TeamInfo>();
	public string worldMapAssetName;
	public int worldMapAssetVer = 0;
	public string openingActAssetName;
	public int openingActAssetVer = 0;
	public string dailyEntryActAssetName;
	public int dailyEntryActAssetVer = 0;
    public string medalAct1AssetName;
    public int medalAct1AssetVer = 0;
    public string medalAct2AssetName;
    public int medalAct2AssetVer = 0;
    public string medalAct3AssetName;
    public int medalAct3AssetVer = 0;
	/// <summary>
	/// Keeps its default value, or the one from an earlier parse, when getJsonDateTime returns null
	/// for "nowTime".
	/// </summary>
	public DateTime nowTime;
	/// <summary>
	/// json2Data sets this to true only when "orderSt" reads as 0; any other value marks the event
	/// as stopped.
	/// </summary>
	public bool isEnable;

    /// <summary>
    /// personalInfo, teamInfo and hq stay null until their JSON keys appear, and a later parse
    /// without the key leaves the earlier object in place.
    /// </summary>
    public PersonalInfo personalInfo;
    public TeamInfo teamInfo;
    public PvnOlyEvHQData hq;
    
    /// <summary>
    /// Starts empty and is overwritten only when "infoUrl" is present.
    /// </summary>
    public string openWebViewUrl = string.Empty;

    public OpeningTalkData openingTalkData;

    public string openEffectAssetName;
    public int openEffectAssetVer = 0;

    /// <summary>
    /// Starts at 2, but json2Data assigns it from "worldBgmId" on every parse, so this default only
    /// holds before the first parse.
    /// </summary>
    public int worldBgmId = 2;

    /// <summary>
    /// Stays null until a parse finds "entryList" with a "normal" object.
    /// </summary>
    public ButtonData normalButtonData = null;
    public List<ButtonData> eventButtonDataList = new List<ButtonData>();
    public List<SubMissionData> subMissionDataList = new List<SubMissionData>();


	public override void json2Data(JSONObject jsonObject)
	{
        imgName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
        openBannerImgName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "openBannerImg"));
        url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rewardAndRuleUrl"));
		rankingRuleTextImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ruleTextImg"));
		status = getJsonIntField(jsonObject, "st");
		pt = getJsonLongField(jsonObject, "pt");
		// rank reads the "order" key, and validateData depends on it being positive.
		rank = getJsonIntField(jsonObject, "order");
		msg1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "gmsg1"));
        // msg1, msg2 and dayText are decoded first, then passed through
        // Utils.ReplaceReturnCodeToLocal, and the returned string is stored.
        msg1 = Utils.ReplaceReturnCodeToLocal(msg1);
		msg2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "gmsg2"));
        msg2 = Utils.ReplaceReturnCodeToLocal(msg2);
        dayText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "dayText"));
        dayText = Utils.ReplaceReturnCodeToLocal(dayText);
		dayNum = getJsonIntField(jsonObject, "dayNum");
		entryDayCount = getJsonIntField(jsonObject, "entDay");

		worldMapAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "worldMapAsstNm"));
		worldMapAssetVer = getJsonIntField(jsonObject, "worldMapVer");

		// "openEffectAsstNm" and "openEffectVer" feed these opening fields here and also
		// openEffectAssetName and openEffectAssetVer at the end of json2Data, so the two pairs
		// match after each parse.
		openingActAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "openEffectAsstNm"));
		openingActAssetVer = getJsonIntField(jsonObject, "openEffectVer");

		dailyEntryActAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "dailyEntryAsstNm"));
		dailyEntryActAssetVer = getJsonIntField(jsonObject, "dailyEntryAsstVer");

        medalAct1AssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "medalEffect1AsstNm"));
        medalAct1AssetVer = getJsonIntField(jsonObject, "medalEffect1Ver");

        medalAct2AssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "medalEffect2AsstNm"));
        medalAct2AssetVer = getJsonIntField(jsonObject, "medalEffect2Ver");

        medalAct3AssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "medalEffect3AsstNm"));
        medalAct3AssetVer = getJsonIntField(jsonObject, "medalEffect3Ver");

		// getJsonDateTime returns a nullable value, and nowTime is only assigned when it is
		// present.
		DateTime? dt = getJsonDateTime(jsonObject, "nowTime");
		if (dt != null) {
			nowTime = (DateTime)dt;
		}
		
		// 停止中チェック
		isEnable = getJsonIntField(jsonObject, "orderSt") == 0 ? true : false;

		// A new PersonalInfo is created on each parse that has the key, so fields from an earlier
		// parse do not carry over into it.
		if (jsonObject.HasField("pvnEvntPsnlInfo")){
			personalInfo = new PersonalInfo();
			personalInfo.json2Data(jsonObject.GetField("pvnEvntPsnlInfo"));
		}
		
		if (jsonObject.HasField("pvnEvntTmInfo")){
			teamInfo = new TeamInfo();
			teamInfo.json2Data(jsonObject.GetField("pvnEvntTmInfo"));
		}
        
        // Cleared before the key check, so a payload without "pvnEvntTeamRanking" leaves an empty
        // ranking.
        teamRanking.Clear();
		if (jsonObject.HasField("pvnEvntTeamRanking")) {
			ArrayList teamRankingDatas = jsonObject.GetField("pvnEvntTeamRanking").list;
			// Elements are parsed in array order without calling validateData, so every entry is
			// kept and the list order matches the JSON order.
			for (int i = 0; i < teamRankingDatas.Count; i++) {
				TeamInfo t = new TeamInfo();
				t.json2Data((JSONObject)teamRankingDatas[i]);
				teamRanking.Add(t);
			}
		}

		if (jsonObject.HasField("pvnEvntHq")){
			hq = new PvnOlyEvHQData();
			hq.json2Data(jsonObject.GetField("pvnEvntHq"));
		}
        
        // Cleared before the key check, like teamRanking; each area then parses its own personal
        // score and rewards.
        areaList.Clear();
		if (jsonObject.HasField("pvnEvntAreas")) {
			ArrayList areaDatas = jsonObject.GetField("pvnEvntAreas").list;
			for (int i = 0; i < areaDatas.Count; i++) {
				PvnOlyEvAreaData a = new PvnOlyEvAreaData();
				a.json2Data((JSONObject)areaDatas[i]);
				areaList.Add(a);
			}
		}

        // openingTalkData is rebuilt only when "tks" exists; otherwise it keeps its previous value
        // or null.
        if (jsonObject.HasField("tks")) {
            // 開催挨拶時トーク情報の解析
            openingTalkData = new OpeningTalkData();
            openingTalkData.json2Data(jsonObject.GetField("tks"));
        }
        
        if (jsonObject.HasField("infoUrl")) { 
            openWebViewUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "infoUrl"));
        }

        // normalButtonData is replaced only when "normal" is present. eventButtonDataList is
        // cleared only inside this block, so a payload without "entryList" keeps the earlier event
        // buttons.
        if ( jsonObject.HasField( "entryList" ) ) {
            JSONObject entryListObject = jsonObject.GetField( "entryList" );
            if ( entryListObject.HasField( "normal" ) ) {
                JSONObject normalObj = entryListObject.GetField( "normal" );
                normalButtonData = new ButtonData();
                normalButtonData.json2Data( normalObj );
            }

            eventButtonDataList.Clear();
            if ( entryListObject.HasField( "event" ) ) {
                ArrayList list = entryListObject.GetField( "event" ).list;
                for ( int i = 0 ; i < list.Count ; i++ ) {
                    ButtonData data = new ButtonData();
                    // ButtonData.validateData is not applied here, so buttons with a questGroupId
                    // of 0 are still added.
                    data.json2Data( (JSONObject)list[i] );
                    eventButtonDataList.Add( data );
                }
            }
        }

        // Cleared before the checks below, so it ends up empty unless both "subMission" and its
        // nested "list" are present.
        subMissionDataList.Clear();
        if ( jsonObject.HasField( "subMission" ) ) {
            JSONObject subMissionObject = jsonObject.GetField( "subMission" );
            if ( subMissionObject.HasField( "list" ) ) {
                ArrayList list = subMissionObject.GetField( "list" ).list;
                for ( int i = 0 ; i < list.Count ; i++ ) {
                    SubMissionData data = new SubMissionData();
                    data.json2Data( (JSONObject)list[i] );
                    subMissionDataList.Add( data );
                }
            }
        }

        // These read the same keys as openingActAssetName and openingActAssetVer above.
        openEffectAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject, "openEffectAsstNm" ));
        openEffectAssetVer = getJsonIntField( jsonObject, "openEffectVer" );
        // Assigned on every parse, replacing the initial value of 2 with whatever the helper
        // returns for "worldBgmId".
        worldBgmId = getJsonIntField( jsonObject, "worldBgmId" );
    }

	public void printData()
	{
	}

	public override bool validateData()
	{
		// Depends only on rank, which is read from "order"; the lists and nested objects play no
		// part.
		return rank > 0 ;
	}

	/**
	 * 個人戦力情報クラス
	 */
	public class PersonalInfo : AbstractData
	{
        /// <summary>累積スコア</summary>
		public int totalScore;
        /// <summary>次へのポイント数</summary>
		public int nextPoint;
        /// <summary>報酬を得た回数</summary>
		public int rewardType;
        /// <summary>報酬を得た回数表示テキスト</summary>
		public string rewardText;
        /// <summary>本日合計ポイント数</summary>
		public long dailyPoint;
        /// <summary>getしたメダルの取得日を格納した(yyyyMMdd)</summary>
        public uint[] medals = new uint[3];

        /// <summary>
        /// rewardType reads "tp" and dailyPoint reads "daily" as a long, while totalScore and
        /// nextPoint are ints.
        /// </summary>
        public override void json2Data(JSONObject jsonObject)
		{
			totalScore = getJsonIntField(jsonObject, "total");
			nextPoint = getJsonIntField(jsonObject, "nxtPt");
			rewardType = getJsonIntField(jsonObject, "tp");
			rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "txt"));
			dailyPoint = getJsonLongField(jsonObject, "daily");
			// Element i's long value is cast to uint into slot i of the three-slot medals array. A
			// yyyyMMdd value has eight digits, so it stays below 100000000, well within uint's
			// limit of 4294967295. Slots past the end of the list keep their earlier values.
			if ( jsonObject.HasField( "medal" ) ) {
				ArrayList list = jsonObject.GetField( "medal" ).list;
				for ( int i = 0 ; i < list.Count ; ++i ) {
					JSONObject medal = (JSONObject)list[i];
					medals[i] = (uint)medal.l;
				}
			}
		}

		public override bool validateData()
		{
			return true;
		}
	}

	/**
	 * 鯖チーム情報クラス
	 */
	public class TeamInfo : AbstractData
	{
		/// <summary> サーバーID </summary>
		public int id;
		/// <summary> 鯖名 </summary>
		public string name;
		/// <summary> 鯖画像 </summary>
		public string gmImg;
        /// <summary> 鯖バナー画像 </summary>
        public string gmBannerImg;
        /// <summary> ギルド背景画像 </summary>
        public string guildBgImg;
		/// <summary> チームロゴ画像 </summary>
		public string logoImg;
		/// <summary> チームロゴ小さい版画像 </summary>
		public string logoImgS;
		/// <summary> yyyyMMddHHmm:fileName </summary>
		public Dictionary<string, string> gmVoiceDict;
		/// <summary> 鯖順 </summary>
		public int order;
		/// <summary> メダルの累積ポイント数 </summary>
		public long medalPoint;
		/// <summary>getしたメダルの取得日を格納した(yyyyMMdd)</summary>
		public uint[] medals = new uint[3];
		/// <summary> メダルチームカラー </summary>
		public int[] color = new int[3];
        
		/// <summary>
		/// Used both for the player's own team ("pvnEvntTmInfo") and for every entry of
		/// teamRanking.
		/// </summary>
		public override void json2Data(JSONObject jsonObject)
		{
			id = getJsonIntField(jsonObject, "id");
	        name	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
			gmImg	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "gmImg"));
			gmBannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "gmBannerImg"));
            guildBgImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "guildBgImg"));
			logoImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "logoImg"));
			logoImgS = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "logoImgS"));
			// Reset to null on each parse, so a payload without "gmVoice" clears a dictionary from
			// an earlier parse.
			gmVoiceDict = null;
			if ( jsonObject.HasField( "gmVoice" )) {
				gmVoiceDict = jsonObject.GetField( "gmVoice" ).ToDictionary();
			}
			order = getJsonIntField(jsonObject, "order");
            medalPoint = getJsonLongField(jsonObject, "mpt");
            // Same medal handling as PersonalInfo: element i's long value is cast to uint into
            // slot i, and slots without an element keep their earlier values.
            if ( jsonObject.HasField( "medal" ) ) {
				ArrayList list = jsonObject.GetField( "medal" ).list;
				for ( int i = 0 ; i < list.Count ; ++i ) {
					JSONObject medal = (JSONObject)list[i];
					medals[i] = (uint)medal.l;
				}
			}
            // Each channel falls back to 0 when its key is missing inside "color"; if "color"
            // itself is absent, the array keeps its previous values, which start as zeros.
            if ( jsonObject.HasField( "color" ) ) {
                JSONObject colorObj = jsonObject.GetField( "color" );
                color[0] = getJsonIntField(colorObj, "r", 0);
                color[1] = getJsonIntField(colorObj, "g", 0);
                color[2] = getJsonIntField(colorObj, "b", 0);
            }
        }
        
		public override bool validateData()
		{
			return true;
        }
	}

    /**
     * 開催時挨拶情報クラス
     */
    public class OpeningTalkData : AbstractData
    {

        public string script_1 = null;
        public string images_1 = null;
        public string sounds_1 = null;
        public string ses_1 = null;
        public int uiType_1 = 0;

        public string script_2 = null;
        public string images_2 = null;
        public string sounds_2 = null;
        public string ses_2 = null;
        public int uiType_2 = 0;

        /// <summary>
        /// Reads two parallel sets of keys ending in 1 and 2, one per speaker, into the _1 and _2
        /// fields.
        /// </summary>
        public override void json2Data(JSONObject jsonObj)
		{
			// 1人目の情報の格納
			script_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText1"));
			images_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg1"));
			sounds_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound1"));
			ses_1		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE1"));
			uiType_1	= getJsonIntField(jsonObj, "uiType1");

			// 2人目の情報の格納
			script_2	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText2"));
			images_2	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg2"));
			sounds_2	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound2"));
			ses_2		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE2"));
			uiType_2	= getJsonIntField(jsonObj, "uiType2");
        }

		public override bool validateData()
		{
			return true;
        }

        /// <summary>
        /// True only when script_1 is neither null nor empty; the other first-speaker fields are
        /// not checked.
        /// </summary>
        public bool IsValidFirstTalk()
        {
            return script_1 != null && !string.IsNullOrEmpty( script_1 );
        }

        /// <summary>
        /// True only when the second speaker's script_2 is neither null nor empty.
        /// </summary>
        public bool IsValidTeamTalk()
        {
            return script_2 != null && !string.IsNullOrEmpty( script_2 );
        }
    }

    /// <summary>
    /// One entry button: the "normal" object becomes normalButtonData, and each "event" element
    /// becomes an item of eventButtonDataList.
    /// </summary>
    public class ButtonData : AbstractData
    {
        public string imgName = null;
        public string bonusTagImg = null;
        public int questGroupId = 0;

        public override void json2Data( JSONObject jsonObj )
        {
            imgName         = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObj, "btnImg" ) );
            bonusTagImg     = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObj, "bonusTagImg" ) );
            questGroupId    = getJsonIntField( jsonObj, "questGroupId" );
        }

        /// <summary>
        /// A button counts as valid only with a positive questGroupId, but PvnOlyEvData.json2Data
        /// adds buttons without calling this.
        /// </summary>
        public override bool validateData()
        {
            return questGroupId > 0;
        }
    }

    public class SubMissionData : AbstractData
    {
        public string name = null;

        /// <summary>
        /// Only the "name" key is read; each element of "subMission.list" becomes one instance.
        /// </summary>
        public override void json2Data( JSONObject jsonObj )
        {
            name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObj, "name") );
        }

        public override bool validateData()
        {
            return true;
        }
    }
}
