/*
 * Holds the JSON-backed state of the area awakening facility event: the UI asset bundle name and
 * version, current facility points, a per-facility data list, a completion flag, and whether and
 * where to show a rule page first. json2Data fills these public fields from one JSONObject and
 * hands each facility list entry to AreaAwakeFacilityData to parse.
 */
using System.Collections.Generic;

/// <summary>
/// エリア覚醒施設のイベントデータ.
/// </summary>
public class AreaAwakeFacilityEventData : AbstractData
{
    //json key
    /// <summary>
    /// AssetBundle名.
    /// </summary>
    private const string KEY_ASSET_NAME = "UIAssetName";

    /// <summary>
    /// AssetBundleバージョン.
    /// </summary>
    private const string KEY_ASSET_VER = "UIAssetVer";

    /// <summary>
    /// 現在の施設ポイント.
    /// </summary>
    private const string KEY_FACILITY_POINT = "crrntPt";

    /// <summary>
    /// AssetBundle内の施設名リストのListKey.
    /// </summary>
    private const string KEY_ASSET_FACILITY_LIST = "AttractionData";

    /// <summary>
    /// 各施設の覚醒解放されているかどうか(備考)データのProperty名.
    /// </summary>
    private const string KEY_IS_COMP = "comp";

    /// <summary>
    /// 初回表示の際にルールページを表示するかどうか.
    /// </summary>
    private const string KEY_NEED_RULE_FIRST = "ruleShow";

    /// <summary>
    /// ルールページのURL.
    /// </summary>
    private const string KEY_RULE_PAGE = "ruleUrl";

    /// <summary>
    /// ルールページのページタイトル.
    /// </summary>
    private const string KEY_RULE_PAGE_TITLE = "ruleTitle";

    /// <summary>
    /// 使用するAssetBundle名.
    /// </summary>
    public string facilityAssetName;

    /// <summary>
    /// 施設ポイント.
    /// </summary>
    public int currentFacilityPoint;

    /// <summary>
    /// 使用するAssetBundleバージョン.
    /// </summary>
    public int facilityAssetVer;

    /// <summary>
    /// 各施設の覚醒に使用するデータ.
    /// </summary>
    public List<AreaAwakeFacilityData> facilityList;

    /// <summary>
    /// 覚醒解放されているかどうか（備考）.
    /// </summary>
    public bool isComp;

    /// <summary>
    /// イベント開始時にヘルプ表示をするか.
    /// </summary>
    public bool isNeedShowRulePageFirst;

    /// <summary>
    /// ヘルプで表示するページURL.
    /// </summary>
    public string ruleUrl;

    /// <summary>
    /// ヘルプで表示するページのタイトル.
    /// </summary>
    public string ruleTitle;

    /// <summary>
    /// Json から生成.
    /// </summary>
    /// <param name="jsonObj">json.</param>
    public override void json2Data(JSONObject jsonObj)
    {
        // Each key is read only when present, so a field whose key is missing keeps its previous
        // value rather than being reset; calling this twice with partial JSON merges the two.
        if (jsonObj.HasField(KEY_ASSET_NAME)) {
            this.facilityAssetName = jsonObj.GetString(KEY_ASSET_NAME, string.Empty);
        }

        if (jsonObj.HasField(KEY_ASSET_VER)) {
            this.facilityAssetVer = jsonObj.GetInt(KEY_ASSET_VER, 0);
        }

        if (jsonObj.HasField(KEY_FACILITY_POINT)) {
            this.currentFacilityPoint = jsonObj.GetInt(KEY_FACILITY_POINT, 0);
        }

        if (jsonObj.HasField(KEY_ASSET_FACILITY_LIST)) {
            // A fresh list replaces any earlier one only when the key exists; each array element
            // is parsed by its own AreaAwakeFacilityData.json2Data in array order, so list index
            // follows the JSON order.
            this.facilityList = new List<AreaAwakeFacilityData>();
            JSONObject tempJsonObj = jsonObj.GetField(KEY_ASSET_FACILITY_LIST);

            foreach (JSONObject elem in tempJsonObj.list) {
                AreaAwakeFacilityData temp = new AreaAwakeFacilityData();
                temp.json2Data(elem);
                this.facilityList.Add(temp);
            }
        }

        if (jsonObj.HasField(KEY_IS_COMP)) {
            this.isComp = jsonObj.GetBool(KEY_IS_COMP, false);
        }

        if (jsonObj.HasField(KEY_NEED_RULE_FIRST)) {
            this.isNeedShowRulePageFirst = jsonObj.GetBool(KEY_NEED_RULE_FIRST, false);
        }

        if (jsonObj.HasField(KEY_RULE_PAGE)) {
            // The rule page URL and, below, its title are passed through convertJSONUnicode2UTF8
            // before storing, unlike the asset name, which is stored as read.
            this.ruleUrl = AbstractData.convertJSONUnicode2UTF8(jsonObj.GetString(KEY_RULE_PAGE, string.Empty));
        }

        if (jsonObj.HasField(KEY_RULE_PAGE_TITLE)) {
            this.ruleTitle = AbstractData.convertJSONUnicode2UTF8(jsonObj.GetString(KEY_RULE_PAGE_TITLE, string.Empty));
        }
    }

    /// <summary>
    /// データの妥当性を調べる.
    /// </summary>
    /// <returns>The data.</returns>
    public override bool validateData()
    {
        // Performs no checks and accepts any parsed state, including one where no key was present.
        return true;
    }
}
