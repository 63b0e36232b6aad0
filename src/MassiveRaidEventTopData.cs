/*
 * Holds the images, rule link and current point display for the raid event's top screen, read from
 * JSON. json2Data stores the raw image names and then completeImagePath turns them into relative
 * .png paths; the two textures are not set here, and Release destroys them.
 */
using UnityEngine;

public class MassiveRaidEventTopData : AbstractData {
    #region define
    public const string TOP_BANNER_IMG = "backBannerImg"; // 赤背景バナー画像
    public const string INFO_BUTTON_IMG = "infoButtonImg"; // インフォメーションボタン画像
    public const string RULE_URL = "ruleUrl"; // ルールWEBビュー
    public const string RULE_TITLE = "ruleTitle"; // ルールボタンタイトル言語データキー.
    public const string CURRENT_POINT = "crrntPt"; // 現在ポイント
    public const string POINT_POS_OFFSET_X = "offsx"; // 現在ポイントの位置オフセットX
    public const string POINT_POS_OFFSET_Y = "offsy"; // 現在ポイントの位置オフセットY
    #endregion define

    public string topBannerImgPath = string.Empty;
    public string infoButtonImgPath = string.Empty;
    public string ruleUrl = string.Empty;
    public string ruleTitle = string.Empty;
    public int currentPoint;
    public float pointPosOffsetX;
    public float pointPosOffsetY;
    public Texture2D topBannerTexture;
    public Texture2D infoButtonTexture;

	#region methods

	/// <summary>
	/// A null object leaves all fields unchanged; the point offsets are read as floats with 0.0 as
	/// the default.
	/// </summary>
	public override void json2Data(JSONObject jsonObj) {
		if (jsonObj != null) {
            this.topBannerImgPath = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, TOP_BANNER_IMG));
            this.infoButtonImgPath = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, INFO_BUTTON_IMG));
            this.ruleUrl = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RULE_URL));
            this.ruleTitle = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RULE_TITLE));
            this.currentPoint = jsonObj.GetInt(CURRENT_POINT, 0);
            this.pointPosOffsetX = jsonObj.GetFloat(POINT_POS_OFFSET_X, 0.0f);
            this.pointPosOffsetY = jsonObj.GetFloat(POINT_POS_OFFSET_Y, 0.0f);
            this.completeImagePath();
		}
	}

	public override bool validateData () {
		return true;
	}
    /// <summary>
    /// Wraps both names in the folder prefix and extension, e.g. "banner01" becomes
    /// "event/questListTop/banner01.png"; it is private and only called after json2Data has re-read
    /// the raw names, so the prefix is applied once per parse.
    /// </summary>
    private void completeImagePath() {
        this.topBannerImgPath = "event/questListTop/" + this.topBannerImgPath + ".png";
        this.infoButtonImgPath = "event/questListTop/" + this.infoButtonImgPath + ".png";
    }
    public virtual void Release() {
        Utils.DestroyTexture(ref this.topBannerTexture);
        this.topBannerTexture = null;

        Utils.DestroyTexture(ref this.infoButtonTexture);
        this.infoButtonTexture = null;
    }
	#endregion methods
}
