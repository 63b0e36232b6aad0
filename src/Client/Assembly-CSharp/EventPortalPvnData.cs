/*
 * Reads a player-versus-player event round from JSON: border rank, round index, four asset name
 * and version pairs, and one EventPortalMatchUserData per element of "MachingData". validateData
 * passes only when that list is non-empty, so the data is usable only after json2Data has found at
 * least one match user.
 */
using System.Collections.Generic;

/// <summary>
/// イベントポータル対人データ.
/// </summary>
public class EventPortalPvnData : AbstractData
{
    public const string KEY_BORDER_RANK = "border";
    public const string KEY_ROUND_INDEX = "round";
    public const string KEY_COMMON_ASSET_NAME = "cmAst";
    public const string KEY_COMMON_ASSET_VER  = "cmAstVer";

    public const string KEY_QUEST_ASSET_NAME = "qtAst";
    public const string KEY_QUEST_ASSET_VER  = "qtAstVer";
    public const string KEY_BG_ASSET_NAME = "bgAst";
    public const string KEY_BG_ASSET_VER  = "bgAstVer";
    public const string KEY_RESULT_ASSET_NAME = "rankAst";
    public const string KEY_RESULT_ASSET_VER  = "rankAstVer";
    public const string KEY_MATCH_USER = "MachingData";

    /// <summary>
    /// Integers default to 0 when their key is missing; the asset names come from getJsonStrField
    /// with no explicit default.
    /// </summary>
    public int boaderRank;
    public int roundIndex;
    public string commonAssetName;
    public int commonAssetVer;
    public string questAssetName;
    public int questAssetVer;
    public string bgAssetName;
    public int bgAssetVer;
    public string resultAssetName;
    public int resultAssetVer;
    public List<EventPortalMatchUserData> matchDataList = new List<EventPortalMatchUserData>();

    /**
     * JSONデータからオブジェクトを構築.
     */
    public override void json2Data(JSONObject jsonObject)
    {
        this.boaderRank = getJsonIntField(jsonObject, KEY_BORDER_RANK, 0);
        this.roundIndex = getJsonIntField(jsonObject, KEY_ROUND_INDEX, 0);
        this.commonAssetName = getJsonStrField(jsonObject, KEY_COMMON_ASSET_NAME);
        this.commonAssetVer = getJsonIntField(jsonObject, KEY_COMMON_ASSET_VER, 0);

        this.questAssetName = getJsonStrField(jsonObject, KEY_QUEST_ASSET_NAME);
        this.questAssetVer = getJsonIntField(jsonObject, KEY_QUEST_ASSET_VER, 0);
        this.bgAssetName = getJsonStrField(jsonObject, KEY_BG_ASSET_NAME);
        this.bgAssetVer = getJsonIntField(jsonObject, KEY_BG_ASSET_VER, 0);
        this.resultAssetName = getJsonStrField(jsonObject, KEY_RESULT_ASSET_NAME);
        this.resultAssetVer = getJsonIntField(jsonObject, KEY_RESULT_ASSET_VER, 0);

        // The list is cleared rather than replaced, so a repeated parse does not append to earlier
        // matches, and any reference held to this list sees the new contents.
        matchDataList.Clear();
        if (jsonObject.HasField(KEY_MATCH_USER))
        {
            JSONObject matchUserObj = jsonObject.GetField(KEY_MATCH_USER);
            // Each element is cast to JSONObject and parsed in array order.
            var enumer = matchUserObj.list.GetEnumerator();
            while (enumer.MoveNext())
            {
                EventPortalMatchUserData data = new EventPortalMatchUserData();
                data.json2Data((JSONObject)enumer.Current);
                this.matchDataList.Add(data);
            }
        }
    }

    /**
     * データ検証.
     */
    public override bool validateData()
    {
        // Fails when "MachingData" was absent or held no elements.
        if (matchDataList.Count > 0)
        {
            return true;
        }
        return false;
    }
}
