/*
 * Parses an area-type event's settings from a server JSON object: area type, unlock and loading
 * asset names with versions, two image paths, a rule link and title, and a list of EVELCLItemData
 * entries under the eve key. Every field is guarded by HasField, so a key the server leaves out
 * keeps the field's previous value or its initializer.
 */
using System.Collections.Generic;

public class EVEEventAreaData : AbstractData
{
    private const string KEY_EVENT_AREA_TYPE = "evArType";
    private const string KEY_UNLOCK_ASSET_NAME = "unLckAsset";
    private const string KEY_UNLOCK_ASSET_VER = "unLckAssetVer";
    private const string KEY_LOADING_ASSET_NAME = "loadingAsset";
    private const string KEY_LOADING_ASSET_VER = "loadingAssetVer";
    private const string KEY_EDIT_BUTTON_IMGAGE = "editBtnImg";
    private const string KEY_NO_SUPPORT_IMG = "questNoSupportImg";
    private const string KEY_RULE_URL = "ruleUrl";
    private const string KEY_TITLE = "ruleTtl";

    public int eventAreaType = 0;
    public int unlockAssetVer = 0;
    public int openingAssetVer = 0;
    public int loadingAssetVer = 0;
    public string unlockAssetName = string.Empty;
    public string editBtnImg = string.Empty;
    public string questNoSupportImg = string.Empty;
    public string openingAssetName = string.Empty;
    public string loadingAsset = string.Empty;
    public string ruleURL = string.Empty;
    public string ruleTitle = string.Empty;

    public List<EVELCLItemData> eveList = new List<EVELCLItemData>();

    /// <summary>
    /// jsonObject must be non-null, since HasField is called on it before any check.
    /// </summary>
    public override void json2Data(JSONObject jsonObject)
    {
        if (jsonObject.HasField(KEY_EVENT_AREA_TYPE))
        {
            // GetInt gets 0 as its second argument, matching the field initializer.
            eventAreaType = jsonObject.GetInt(KEY_EVENT_AREA_TYPE, 0);
        }
        if (jsonObject.HasField(KEY_UNLOCK_ASSET_NAME))
        {
            unlockAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_UNLOCK_ASSET_NAME));
        }
        if (jsonObject.HasField(KEY_UNLOCK_ASSET_VER))
        {
            unlockAssetVer = getJsonIntField(jsonObject, KEY_UNLOCK_ASSET_VER);
        }
        if (jsonObject.HasField(KEY_EDIT_BUTTON_IMGAGE))
        {
            editBtnImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_EDIT_BUTTON_IMGAGE));
            // The bare name becomes a path under event/areaEvent, e.g. "edit01" becomes
            // "event/areaEvent/edit01.png". Unlike EVELCLItemData.AutoCompleteFilePrefix, this
            // also wraps an empty name.
            editBtnImg = "event/areaEvent/" + editBtnImg + ".png";
        }
        if (jsonObject.HasField(KEY_NO_SUPPORT_IMG))
        {
            questNoSupportImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NO_SUPPORT_IMG));
            // Same path building as editBtnImg, e.g. "nosup" becomes "event/areaEvent/nosup.png".
            questNoSupportImg = "event/areaEvent/" + questNoSupportImg + ".png";
        }

        if (jsonObject.HasField(KEY_LOADING_ASSET_NAME))
        {
            // Unlike the other strings here, the loading asset name uses convertJSONUnicode2UTF8
            // rather than the WithoutEncoding variant.
            loadingAsset = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, KEY_LOADING_ASSET_NAME));
        }
        if (jsonObject.HasField(KEY_LOADING_ASSET_VER))
        {
            loadingAssetVer = getJsonIntField(jsonObject, KEY_LOADING_ASSET_VER);
        }

        if(jsonObject.HasField(KEY_RULE_URL))
        {
            ruleURL = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_RULE_URL));
        }

        if (jsonObject.HasField(KEY_TITLE))
        {
            ruleTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_TITLE));
        }

        // A new list replaces the old one only when eve exists. Without the key, eveList keeps its
        // earlier contents, which is an empty list on a fresh instance.
        if (jsonObject.HasField("eve") == true)
        {
            eveList = new List<EVELCLItemData>();

            JSONObject eventsArray = jsonObject.GetField("eve");
            if (eventsArray != null)
            {
                // The foreach casts each element to JSONObject and parses it into its own
                // EVELCLItemData, keeping server order.
                foreach (JSONObject dataObj in eventsArray.list)
                {
                    EVELCLItemData eveCLEntryData = new EVELCLItemData();
                    eveCLEntryData.json2Data(dataObj);
                    eveList.Add(eveCLEntryData);
                }
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
