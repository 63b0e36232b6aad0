/*
 * Parses an event result from JSON, but only when the area type read from evArType is EVE; for any
 * other type every field keeps its default. ParseEveEventData fills the asset bundle, the image
 * paths, the experience and level values, the message and the level-up list. The four Texture2D
 * fields are not assigned in this class. Release passes each of them to Utils.DestroyTexture and
 * then clears the reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventResultData : AbstractData {

    public const string EVENT_AREA_TYPE = "evArType";
    public const string ASSET_BUNDLE_NAME = "rsltAsset";
    public const string ASSET_BUNDLE_VER = "rsltAssetVer";
    public const string LCL_ICON_IMG = "lclImg";
    public const string SYNCHRO_UP = "synchroUp";
    public const string GET_EXP = "getExp";
    public const string NEXT_LV_EXP = "nextExp";
    public const string BEFORE_LV = "bfrLevel";
    public const string BEFORE_LV_EXP = "bfrExp";
    public const string AFTER_LV = "aftLevel";
    public const string AFTER_LV_EXP = "aftExp";
    public const string LCL_LVUP_INFO = "lvUpInfo";
    public const string RESULT_MESSAGE = "rsltMsg";

    public const string BANNER_IMG = "bannerImg";
    public const string LOGO_IMG = "logoImg";
    public const string UNIT_IMG = "unitImg";
    public const string REWARD_BG_IMG = "rewardBgImg";
    public const string EVE_ID = "eveId";

    public Consts.EVENT_AREA_TYPE eventAreaType;
	public string assetBundleName = string.Empty;
	public int assetBundleVer;
    public List<EVEEventResultLCLLvUpData> lclLvUpDataList = new List<EVEEventResultLCLLvUpData>();
    public int getExp;
    public int nextExp;
    public string resultMessage = string.Empty;
    public int beforeLevel;
    public int beforeExp;
    public int afterLevel;
    public int afterExp;
    public Texture2D bannerTexture;
    public Texture2D logoTexture;
    public Texture2D unitTexture;
    public Texture2D rewardBgTexture;
    public int eveId; //EVE_ID

    public string bannerName = string.Empty;
    public string logoName = string.Empty;
    public string unitName = string.Empty;
    public string rewardBgName = string.Empty;

    public EventResultData()
	{
		
	}

	public override void json2Data(JSONObject jsonObj)
	{
        // A missing key gives 0, which is cast to the enum like any other number.
        eventAreaType = (Consts.EVENT_AREA_TYPE)jsonObj.GetInt(EVENT_AREA_TYPE, 0);

        switch (eventAreaType)
        {
            case Consts.EVENT_AREA_TYPE.EVE:
                ParseEveEventData(jsonObj);
                break;
            default:
                break;
        }
	}

    /// <summary>
    /// Each image name gets a folder by its use: banner and unit images go under event/areaEvent,
    /// the logo under event/icon, and the reward background under event/point. For example, logo7
    /// becomes event/icon/logo7.png. Empty names stay empty.
    /// </summary>
    private void ParseEveEventData(JSONObject jsonObj)
    {
        assetBundleName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, ASSET_BUNDLE_NAME));
        assetBundleVer = getJsonIntField(jsonObj, ASSET_BUNDLE_VER, 0);

        bannerName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, BANNER_IMG));
        if (!string.IsNullOrEmpty(bannerName))
        {
            bannerName = "event/areaEvent/" + bannerName + ".png";
        }

        logoName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, LOGO_IMG));
        if (!string.IsNullOrEmpty(logoName))
        {
            logoName = "event/icon/" + logoName + ".png";
        }

        unitName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, UNIT_IMG));
        if (!string.IsNullOrEmpty(unitName))
        {
            unitName = "event/areaEvent/" + unitName + ".png";
        }

        rewardBgName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, REWARD_BG_IMG));
        if (!string.IsNullOrEmpty(rewardBgName))
        {
            rewardBgName = "event/point/" + rewardBgName + ".png";
        }

        eveId = jsonObj.GetInt(EVE_ID, 0);

        // Level and experience before and after the event come as separate pairs, with getExp and
        // nextExp beside them. Each is read with 0 as its default.
        this.getExp = getJsonIntField(jsonObj, GET_EXP, 0);
        this.beforeLevel = getJsonIntField(jsonObj, BEFORE_LV, 0);
        this.beforeExp = getJsonIntField(jsonObj, BEFORE_LV_EXP, 0);
        this.afterLevel = getJsonIntField(jsonObj, AFTER_LV, 0);
        this.afterExp = getJsonIntField(jsonObj, AFTER_LV_EXP, 0);
        this.nextExp = getJsonIntField(jsonObj, NEXT_LV_EXP, 0);

        this.resultMessage = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RESULT_MESSAGE));
        // Only a non-empty message is passed to Utils.ReplaceReturnCodeToLocal, so an empty one
        // stays empty.
        if (!string.IsNullOrEmpty(this.resultMessage))
            this.resultMessage = Utils.ReplaceReturnCodeToLocal(this.resultMessage);
        
        // Each element of lvUpInfo is cast to JSONObject and parsed by EVEEventResultLCLLvUpData.
        // Results are appended, so earlier entries remain.
        if (jsonObj.HasField(LCL_LVUP_INFO))
        {
            ArrayList timeList = jsonObj.GetField(LCL_LVUP_INFO).list;
            for (int j = 0; j < timeList.Count; ++j)
            {
                EVEEventResultLCLLvUpData lclLvData = new EVEEventResultLCLLvUpData();

                lclLvData.json2Data((JSONObject)timeList[j]);
                lclLvUpDataList.Add(lclLvData);
            }
        }

    }

    /// <summary>
    /// Each texture is passed by ref to Utils.DestroyTexture, and the field is then explicitly set
    /// to null.
    /// </summary>
    public void Release()
    {
        Utils.DestroyTexture(ref bannerTexture);
        bannerTexture = null;
           
        Utils.DestroyTexture(ref logoTexture);
        logoTexture = null;

        Utils.DestroyTexture(ref unitTexture);
        unitTexture = null;

        Utils.DestroyTexture(ref rewardBgTexture);
        rewardBgTexture = null;
    }
	
	/// <summary>
	/// Accepts any parsed result; no field is checked.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

}
