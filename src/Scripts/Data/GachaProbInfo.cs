/// <summary>
/// ガチャの説明 - 確立情報(やこうかく)
/// KL-862やこうかくFIX対応
/// </summary>
public class GachaProbInfo : AbstractData
{
	public string linkTitle = string.Empty;  // リンクタイトル
	public string notifyTitle = string.Empty;  // 通知のタイトル
	public string url = string.Empty; // URL

    /// <summary>
    /// Reads three strings under the short keys "lTitle", "nTitle" and "url", each passed through
    /// convertJSONUnicode2UTF8WithoutEncoding. validateData accepts anything, even all-empty
    /// values.
    /// </summary>
    public override void json2Data(JSONObject jsonObject)
    {
		linkTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "lTitle"));
		notifyTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "nTitle"));
		url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));
    }
	
	public override bool validateData()
	{
		return true;
	}
}
