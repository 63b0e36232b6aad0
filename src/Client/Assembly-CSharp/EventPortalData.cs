/*
 * Parses the event portal screen's JSON into plain fields. EventPortalData reads the top-level
 * rule, map asset and tutorial values, then builds one PortalInfo per element of the "portals"
 * array. Each PortalInfo reads its BGM, character messages, voices, image paths and asset bundle.
 * For the "tr" object it also fills one TournamentUIInfo per difficulty key. TalkData separately
 * reads one talk line's text, image, sound, effect and UI type. Every class here returns true from
 * validateData, so any JSON shape is accepted and missing keys fall back to the defaults passed to
 * each getter.
 */
using System.Collections.Generic;
using UnityEngine;
public class EventPortalData : AbstractData
{
    private const string KEY_RULE_URL = "ruleUrl";
    private const string KEY_RULE_TITLE = "ruleTitle";
    private const string KEY_CURRENT_INDEX = "crrntIdex";
    private const string KEY_PORTAL_DATA = "portals";
    private const string KEY_OPENING_TALK = "openingTalkData";
    private const string KEY_MAP_ASSET_NAME = "mapAstNm";
    private const string KEY_MAP_ASSET_VER = "mapAstVer";
    private const string KEY_TUTOLIAL_STEP = "tStep";
    private const string KEY_TUTOLIAL_TEXT = "tMes";
    /// <summary>
    /// The defaults here apply only until json2Data runs; that method overwrites every one of these
    /// fields except hasMissionData.
    /// </summary>
    public string ruleURL = string.Empty;
    public string ruleTitle = string.Empty;
    public int currentIndex = 0;
    /// <summary>
    /// Null until json2Data runs; after that it is always a fresh list, which is empty when
    /// "portals" is missing.
    /// </summary>
    public List<PortalInfo> portalInfoList;
    public string mapAssetName = string.Empty;
    public int mapAssetVer = 0;
    public int tutolialStep = 0;
    public string tutolialMessage = string.Empty;
    public bool hasMissionData = false;

    public override bool validateData()
    {
        return true;
    }

    public override void json2Data(JSONObject jsonObject)
    {
        // The two rule strings and the tutorial message pass through convertJSONUnicode2UTF8,
        // while the map asset name is stored exactly as read.
        ruleTitle = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_RULE_TITLE, string.Empty));
        ruleURL = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_RULE_URL, string.Empty));
        // Missing integer keys give 0, so currentIndex, mapAssetVer and tutolialStep cannot tell
        // an absent key from an explicit zero.
        currentIndex = jsonObject.GetInt(KEY_CURRENT_INDEX, 0);
        mapAssetName = jsonObject.GetString(KEY_MAP_ASSET_NAME, string.Empty);
        mapAssetVer = jsonObject.GetInt(KEY_MAP_ASSET_VER, 0);
        tutolialStep = jsonObject.GetInt(KEY_TUTOLIAL_STEP, 0);
        tutolialMessage = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_TUTOLIAL_TEXT, string.Empty));

        // The list is rebuilt on every call, so portals from an earlier parse never carry over.
        portalInfoList = new List<PortalInfo>();
        if (jsonObject.HasField(KEY_PORTAL_DATA))
        {
            JSONObject jObject = jsonObject.GetField(KEY_PORTAL_DATA);
            var jArray = jObject.list;
            // Elements are parsed in array order, so portalInfoList[i] corresponds to the i-th
            // entry of "portals".
            for (var i = 0; i < jArray.Count; i++)
            {
                PortalInfo currentPortalInfo = new PortalInfo();
                currentPortalInfo.json2Data(jObject[i]);
                this.portalInfoList.Add(currentPortalInfo);
            }
        }
    }

    /// <summary>
    /// One portal entry. json2Data overwrites most fields through getters with defaults, but
    /// charaMassage, voiceList, bundleData and the tournamentDict entries change only when their
    /// keys are present.
    /// </summary>
    public class PortalInfo : AbstractData
    {
        private const string KEY_PORTAL_TYPE = "ptlType";
        private const string KEY_BGM_INDEX = "bgm";
        private const string KEY_INTRO_INDEX = "intrId";
        private const string KEY_INTRO_LENGTH = "intrLength";
        private const string KEY_CAMERA_ROT_Y = "camRoty";
        private const string KEY_BANNER_IMAGE = "bnrImg";
        private const string KEY_CHARA_IMAGE = "charaImg";
        private const string FIELD_VOICE = "voiceAstNm";
        private const string KEY_CHARA_MESSAGE = "charaMsgs";
        private const string KEY_BUNDLE_FILE_DATA_PATH = "cmAst";
        private const string KEY_BUNDLE_FILE_DATA_VERSION = "cmAstVer";
        private const string KEY_EVENTDUNGEON_ID = "typeId";
        
        /// <summary>
        /// portalType keeps the raw int from JSON rather than this enum, so a number outside these
        /// three values is stored unchanged.
        /// </summary>
        public enum PORTAL_TYPE
        {
            NONE = 0,
            NORMAL = 1,
            TOURNAMENT = 2
        }

        public string bannerImage = string.Empty;
        public string charaImage = string.Empty;
        public int eventDuneonId = 0;
        public int portalType = 0;
        public int introIndex = 0;
        public int bgmIndex = 0;
        public float introLength = 0;
        /// <summary>
        /// Each of these two lists is replaced only when its key ("charaMsgs" or "voiceAstNm") is
        /// present; otherwise it stays the empty list from this initializer.
        /// </summary>
        public List<string> charaMassage = new List<string>();
        public List<string> voiceList = new List<string>();
        public float camera_rot_y = 0;
        /// <summary>
        /// プロローグ再現試合時の演出タイプ（通常 or 魔王戦）
        /// </summary>
        public int prologeTalkId = 0;

        /// <summary>
        /// Null unless "cmAst" holds a non-empty path.
        /// </summary>
        public AssetFileData bundleData;
        /// <summary>
        /// Keyed by difficulty; a difficulty gets an entry only when its "m" key appears under
        /// "tr".
        /// </summary>
        public Dictionary<DifficultyMode, TournamentUIInfo> tournamentDict = new Dictionary<DifficultyMode, TournamentUIInfo>();

        public override void json2Data(JSONObject jsonObject)
        {
            bgmIndex = jsonObject.GetInt(KEY_BGM_INDEX, 0);

            // When "bgmIntr" is absent, introIndex is reset to -1 and introLength to 0. These are
            // the same values the getters return when the object exists but lacks "id" or "lngth".
            if (jsonObject.HasField("bgmIntr"))
            {
                JSONObject xObj = jsonObject.GetField("bgmIntr");
                introIndex = xObj.GetInt("id", -1);
                introLength = xObj.GetFloat("lngth", 0f);
            }
            else
            {
                introIndex = -1;
                introLength = 0f;
            }

            if (jsonObject.HasField(KEY_CHARA_MESSAGE))
            {
                JSONObject charaMsgdObj = jsonObject.GetField(KEY_CHARA_MESSAGE);
                var charaMsgdList = charaMsgdObj.list;
                charaMassage = new List<string>();
                // Entries that convert to null or empty are skipped, so positions in charaMassage
                // can differ from the JSON array. For example, ["a","","b"] yields two messages at
                // indices 0 and 1. Kept messages pass through Utils.ReplaceReturnCodeToLocal.
                for (int i = 0, count = charaMsgdList.Count; i < count; i++)
                {
                    var message = convertJSONUnicode2UTF8(charaMsgdObj[i].str);
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = Utils.ReplaceReturnCodeToLocal(message);
                        charaMassage.Add(message);
                    }
                }
            }

            if (jsonObject.HasField(FIELD_VOICE))
            {
                JSONObject voiceObj = jsonObject.GetField(FIELD_VOICE);
                var voiceList = voiceObj.list;
                this.voiceList = new List<string>();
                // Empty entries are skipped as for the messages, but without the return-code
                // replacement. Because each list skips independently, a voice and a message at the
                // same index need not belong together.
                for (int i = 0, count = voiceList.Count; i < count; i++)
                {
                    var message = convertJSONUnicode2UTF8(voiceObj[i].str);
                    if (!string.IsNullOrEmpty(message))
                    {
                        this.voiceList.Add(message);
                    }
                }
            }

            this.portalType = jsonObject.GetInt(KEY_PORTAL_TYPE, 0);
            this.eventDuneonId = jsonObject.GetInt(KEY_EVENTDUNGEON_ID, 0);
            camera_rot_y = jsonObject.GetFloat(KEY_CAMERA_ROT_Y, 0);
            // Only non-empty names become paths: "p01" becomes "event/portal/p01.png", while an
            // empty value stays empty rather than turning into "event/portal/.png".
            bannerImage = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_BANNER_IMAGE, string.Empty));
            if (!string.IsNullOrEmpty(bannerImage))
            {
                bannerImage = MakePathString(bannerImage);
            }
            charaImage = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_CHARA_IMAGE, string.Empty));
            if (!string.IsNullOrEmpty(charaImage))
            {
                charaImage = MakePathString(charaImage);
            }

            // The version defaults to 0 and is used only when a path exists.
            string dataPath = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_BUNDLE_FILE_DATA_PATH, string.Empty));
            int dataVersion = jsonObject.GetInt(KEY_BUNDLE_FILE_DATA_VERSION, 0);
            if (!string.IsNullOrEmpty(dataPath))
            {
                bundleData = new AssetFileData(dataPath, dataVersion);
            }

            prologeTalkId = jsonObject.GetInt("prologetalkId", 0);

            // Key "m0" maps to Normal, "m1" to Easy and "m2" to Hard; any of them may be absent.
            if(jsonObject.HasField("tr"))
            {
                JSONObject trObj = jsonObject.GetField("tr");
                // 難易度毎にトーナメント進行度のデータを取ってくる.
                if (trObj.HasField("m0"))
                {
                    JSONObject obj = trObj.GetField("m0");
                    TournamentUIInfo info = new TournamentUIInfo();
                    info.json2Data(obj);
                    tournamentDict.Add(DifficultyMode.Normal, info);
                }
                if( trObj.HasField("m1"))
                {
                    JSONObject obj = trObj.GetField("m1");
                    TournamentUIInfo info = new TournamentUIInfo();
                    info.json2Data(obj);
                    tournamentDict.Add(DifficultyMode.Easy, info);
                }
                if( trObj.HasField("m2"))
                {
                    JSONObject obj = trObj.GetField("m2");
                    TournamentUIInfo info = new TournamentUIInfo();
                    info.json2Data(obj);
                    tournamentDict.Add(DifficultyMode.Hard, info);
                }
            }
        }

        /// <summary>
        /// Returns an empty string for null or empty input, so callers can pass unchecked values.
        /// </summary>
        private string MakePathString(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return "event/portal/" + name + ".png";
            }
            return string.Empty;
        }

        public override bool validateData()
        {
            return true;
        }

        /// <summary>
        /// Per-difficulty progress, read from the keys "n0" to "n7".
        /// </summary>
        public class TournamentUIInfo : AbstractData
        {
            private const string PREFIX_INDEX = "n";
            private const int MAX_COUNT = 8;
            
            public Dictionary<int, int> stairsDict; 

            public override void json2Data( JSONObject obj )
            {
                // Always ends with exactly MAX_COUNT entries keyed 0 to 7, so a lookup by any
                // index in that range never misses. For example, {"n2":5} gives 5 for key 2 and 0
                // for keys 0, 1 and 3 to 7.
                stairsDict = new Dictionary<int, int>();

                for (int i = 0; i < MAX_COUNT; ++i )
                {
                    int index = 0;
                    if (obj.HasField(PREFIX_INDEX + i))
                    {
                        index = obj.GetInt(PREFIX_INDEX + i, 0);
                    }
                    
                    stairsDict.Add( i, index );
                }
            }

            public override bool validateData()
            {
                return true;
            }
        }
    }

    /// <summary>
    /// This is the data of the hold event talk.
    /// </summary>
    public class TalkData : AbstractData
    {
        /// <summary>
        /// Gets or sets the message that is displayed in the talk.
        /// </summary>
        public string script;

        /// <summary>
        /// Gets or sets the image name that is displayed in the talk.
        /// </summary>
        public string images;

        /// <summary>
        /// Gets or sets the name of the sound.
        /// </summary>
        public string sounds;

        /// <summary>
        /// Gets or sets the name of the sound effect.
        /// </summary>
        public string ses;

        public int uiType;

        /// <summary>
        /// All four strings go through the same conversion call with false; uiType is 0 when its
        /// key is missing.
        /// </summary>
        public override void json2Data(JSONObject jsonObj)
        {
            // 変換後に改行文字が必要になる可能性があるためそちらだけ変換する。
            script = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText"), false);
            images = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg"), false);
            sounds = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound"), false);
            ses = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE"), false);
            uiType = getJsonIntField(jsonObj, "uiType", 0);
        }

        public override bool validateData()
        {
            return true;
        }
    }
}
