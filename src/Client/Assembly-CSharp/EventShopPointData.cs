/// <summary>
/// イベント交換所ポイント情報
/// </summary>
public class EventShopPointData : AbstractData
{
    private const string TITLE = "title";
    private const string UNIT = "unit";
    /// <summary>
    /// The icon name is read from the "img" key and stored without any path prefix.
    /// </summary>
    private const string ICON_IMG = "img";
    private const string USER_PT = "userPt";

    /// <summary>
    /// ガチャポイント欄タイトル
    /// </summary>
    public string title = string.Empty;

    /// <summary>
    /// ガチャポイント欄単位
    /// </summary>
    public string unit = string.Empty;

    /// <summary>
    /// 参照先アイコン画像
    /// </summary>
    public string iconImg = string.Empty;

    /// <summary>
    /// 所持ポイント
    /// </summary>
    public int userPt;

    /// <summary>
    /// Reads the point panel's title, unit and icon name through the same conversion call. userPt
    /// is 0 when missing, so a missing count and zero points look the same.
    /// </summary>
    public override void json2Data(JSONObject jsonObj)
    {
        title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TITLE), false);
        unit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, UNIT), false);
        iconImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, ICON_IMG), false);
        userPt = getJsonIntField(jsonObj, USER_PT, 0);
    }

    public override bool validateData()
    {
        return true;
    }
}
