/*
 * Parses one avatar record and its growth nodes from a JSONObject into public fields, and turns a
 * JSON array under a given key into a list of such records. jsonList2AvatarList builds one
 * AvatarData per element and calls json2Data on it. That call passes the "growthList" array to
 * GrowthData.jsonList2GrowthDataList, so one call fills the whole tree. Text fields go through
 * convertJSONUnicode2UTF8WithoutEncoding before being stored, and the longer texts also go through
 * Utils.ReplaceReturnCodeToLocal.
 */
using System.Collections.Generic;

public class AvatarData : AbstractData
{
    /// <summary>
    /// Numbering starts at 1, so REGULU=1, TAISHI=2, FALSA=3, TERRA=4 and ALL=5; json2Data casts
    /// the raw "id" integer without checking that it is in this range.
    /// </summary>
    public enum AvatarId
    {
        REGULU = 1,
        TAISHI,
        FALSA,
        TERRA,
        ALL
    }

    public static readonly string KEY_ID = "id";
    public static readonly string KEY_TARGET_TYPE_IDS = "targetTypeIds";
    public static readonly string KEY_SKILL_ID = "skillId";
    public static readonly string KEY_SUPPORTER_ASSET_NAME = "supporterAssetName";
    public static readonly string KEY_COMPLETE_VOICE = "compVoice";
    public static readonly string KEY_NAME_IMAGE = "nameImg";
    public static readonly string KEY_OPEN_REQUIRE_TEXT = "openReqTxt";
    public static readonly string KEY_OPEN_REQUIRE_TITLE = "openReqTitle";
    public static readonly string KEY_GROWTH_LIST = "growthList";
    public static readonly string KEY_SKILL_INFO = "skillInfo";
    public static readonly string KEY_SKILL_INFO_NAME = "name";
    public static readonly string KEY_SKILL_INFO_INFO = "info";
    public static readonly string KEY_SKILL_INFO_TIMING = "timing";
    public static readonly string KEY_IS_ACTIVE = "isActive";

    public AvatarId id;
    /// <summary>
    /// Filled from the "targetTypeIds" field.
    /// </summary>
    public int[] eventDungeonQuestIdArray;
    public int skillId;
    public string supporterAssetName;
    public string completeVoice;
    public string nameImagePath;
    public string openRequireTitle;
    public string openRequireText;
    /// <summary>
    /// Stays null when the record has no "growthList" field; an empty JSON array gives an empty
    /// list instead.
    /// </summary>
    public List<GrowthData> growthList = null;
    public string skillName;
    public string skillInfo;
    public int skillTiming;
    public int isActive;

    public override void json2Data(JSONObject jsonObj)
    {
        this.id = (AvatarId)getJsonIntField(jsonObj, KEY_ID);
        this.eventDungeonQuestIdArray = jsonObj.GetIntArray(KEY_TARGET_TYPE_IDS);
        this.skillId = jsonObj.GetInt(KEY_SKILL_ID);
        this.supporterAssetName = getJsonStrField(jsonObj, KEY_SUPPORTER_ASSET_NAME);
        this.growthList = GrowthData.jsonList2GrowthDataList(jsonObj, KEY_GROWTH_LIST);
        this.openRequireTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_OPEN_REQUIRE_TITLE));
        this.openRequireText = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_OPEN_REQUIRE_TEXT)));
        this.completeVoice = getJsonStrField(jsonObj, KEY_COMPLETE_VOICE);
        this.nameImagePath = getJsonStrField(jsonObj, KEY_NAME_IMAGE);
        //Skill情報
        if (jsonObj.HasField(KEY_SKILL_INFO))
        {
            // The skill fields are assigned only when "skillInfo" exists; otherwise skillName,
            // skillInfo and skillTiming keep whatever they held, which on a fresh instance is
            // null, null and 0.
            var skillInfoJson = jsonObj.GetField(KEY_SKILL_INFO);
            this.skillName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(skillInfoJson, KEY_SKILL_INFO_NAME));
            this.skillInfo = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(skillInfoJson, KEY_SKILL_INFO_INFO)));
            this.skillTiming = skillInfoJson.GetInt(KEY_SKILL_INFO_TIMING);
        }
        // Kept as the int that was sent, not converted to a bool.
        this.isActive = getJsonIntField(jsonObj, KEY_IS_ACTIVE);
    }

    public override bool validateData()
    {
        // Always reports valid; no field is checked.
        return true;
    }

    public static List<AvatarData> jsonList2AvatarList(JSONObject jsonObj, string key)
    {
        // A missing key yields null rather than an empty list, so callers can tell an absent field
        // from an empty array.
        if (!jsonObj.HasField(key))
        {
            return null;
        }
        var jsonList = jsonObj.GetField(key).list;
        var list = new List<AvatarData>();
        // Elements are parsed in array order, each into a new instance, so the result keeps the
        // order of the JSON array.
        for (var i = 0; i < jsonList.Count; ++i)
        {
            var data = new AvatarData();
            data.json2Data((JSONObject)jsonList[i]);
            list.Add(data);
        }
        return list;
    }
    
    /// <summary>
    /// AvatarData内のGrowthList内のクラス
    /// </summary>
    public class GrowthData : AbstractData
    {
        public static readonly string KEY_ID = "id";
        public static readonly string KEY_TYPE = "type";
        public static readonly string KEY_OPEN_REQUIRED_POINT = "reqPt";
        public static readonly string KEY_VOICE = "voice";
        public static readonly string KEY_GROW_UP_NODE_INFO = "info";
        public static readonly string KEY_STATUS = "status";
        public static readonly string KEY_CONFIRM_DIALOG_MESSAGE = "cfmDlgMsg";

        /// <summary>
        /// SPECIAL_SKILL=1, AWAKE_SKILL=2, matching the integer cast in json2Data.
        /// </summary>
        public enum Type
        {
            SPECIAL_SKILL = 1,
            AWAKE_SKILL,
        }

        /// <summary>
        /// LOCK=-1, ACTIVE=0, COMPLETE=1; GrowUpAvatarBoard shows a node's circuit only for
        /// COMPLETE.
        /// </summary>
        public enum Status
        {
            LOCK = -1,
            ACTIVE,
            COMPLETE,
        }

        public int id;
        public Type type;
        public int requiredPoint;
        public string voice;
        /// <summary>
        /// Created along with the object; each json2Data call refills this same SkillData through
        /// json2SkillMini instead of replacing it.
        /// </summary>
        public SkillData growUpNodeData = new SkillData();
        public Status status;
        public string confirmDialogMessage;

        public override void json2Data(JSONObject jsonObj)
        {
            id = getJsonIntField(jsonObj, KEY_ID);
            type = (Type)getJsonIntField(jsonObj, KEY_TYPE);
            requiredPoint = getJsonIntField(jsonObj, KEY_OPEN_REQUIRED_POINT);
            voice = getJsonStrField(jsonObj, KEY_VOICE);
            growUpNodeData.json2SkillMini(jsonObj.GetField(KEY_GROW_UP_NODE_INFO));
            status = (Status)getJsonIntField(jsonObj, KEY_STATUS);
            confirmDialogMessage = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_CONFIRM_DIALOG_MESSAGE)));
        }

        public override bool validateData()
        {
            return true;
        }

        public static List<GrowthData> jsonList2GrowthDataList(JSONObject jsonObj, string key)
        {
            // Same contract as jsonList2AvatarList: null when the key is missing, otherwise one
            // GrowthData per element, in order.
            if (!jsonObj.HasField(key))
            {
                return null;
            }
            var jsonList = jsonObj.GetField(key).list;
            var list = new List<GrowthData>();
            for (var i = 0; i < jsonList.Count; ++i)
            {
                var data = new GrowthData();
                data.json2Data((JSONObject)jsonList[i]);
                list.Add(data);
            }
            return list;
        }
    }
}
