/*
 * Holds a rule banner's texts, links, image paths, design type and the textures shown for it.
 * json2Data reads the JSON fields and then turns the banner and icon names into resource paths.
 * json2Data never assigns the textures; Release destroys them.
 */
using UnityEngine;

public class EventRuleBannerData : AbstractData
{
    private static readonly string KEY_BANNER_IMG = "bannerImg";
    private static readonly string KEY_RULE_URL = "ruleUrl";
    private static readonly string KEY_RULE_TITLE = "ruleTitle";
    private static readonly string KEY_EXT_URL = "extUrl";
    private static readonly string KEY_EXT_TITLE = "extTitle";
    private static readonly string KEY_ICON_IMG = "iconImg";
    private static readonly string KEY_TEXT = "text";
    private static readonly string KEY_DESIGN_TYPE = "designType";

    /// <summary>
    /// 置き換えする画像パスの形式
    /// </summary>
    private static readonly string FORMAT_IMG_PATH = "event/questListTop/{0}.png"; 

    /// <summary>
    /// デザインの種類 (designType の値)
    /// </summary>
    public static class DESIGN_TYPE
    {
        // アクションボタンで extUrl のWebビューを開く
        public const int DESIGN_BIWA = 1;
    }

    public string bannerImgPath = string.Empty;
    public string ruleUrl = string.Empty;
    public string ruleTitle = string.Empty;
    public string extUrl = string.Empty;
    public string extTitle = string.Empty;
    public string iconImgPath = string.Empty;
    /// <summary>
    /// Defaults to 0 when missing, which matches no constant in DESIGN_TYPE.
    /// </summary>
    public int designType = 0;
    public string text = string.Empty;

    /// <summary>
    /// バナーに使用するテクスチャ
    /// </summary>
    public Texture2D topBannerTexture;

    /// <summary>
    /// アイコンに使用するテクスチャ
    /// </summary>
    public Texture2D iconImgTexture;

    public override void json2Data(JSONObject jsonObj)
    {
        bannerImgPath = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_BANNER_IMG), false);
        ruleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_RULE_URL), false);
        ruleTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_RULE_TITLE), false);
        extUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_EXT_URL), false);
        extTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_EXT_TITLE), false);
        text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TEXT), false);
        // Unlike the other strings, the icon name is stored as read, without the Unicode
        // conversion.
        iconImgPath = jsonObj.GetString(KEY_ICON_IMG, string.Empty);
        designType = jsonObj.GetInt(KEY_DESIGN_TYPE, 0);
        // Must run last because it formats the two names just read: "top01" becomes
        // "event/questListTop/top01.png".
        completeImagePath();
    }

    public void DebugDump()
    {
    }

    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    /// 画像パスの補完処理 
    /// </summary>
    private void completeImagePath()
    {
        // Empty names stay empty, so a missing image never becomes "event/questListTop/.png". The
        // banner and the icon share the same folder format.
        if (!string.IsNullOrEmpty(bannerImgPath))
        {
            bannerImgPath = string.Format(FORMAT_IMG_PATH, bannerImgPath);
        }
        if (!string.IsNullOrEmpty(iconImgPath))
        {
            iconImgPath = string.Format(FORMAT_IMG_PATH, iconImgPath);
        }
    }

    public virtual void Release()
    {
        // Each texture is passed by ref to Utils.DestroyTexture and then set to null, so later
        // code holds no stale reference.
        Utils.DestroyTexture(ref topBannerTexture);
        topBannerTexture = null;
        Utils.DestroyTexture(ref iconImgTexture);
        iconImgTexture = null;
    }
}
