/// <summary>
/// イベントバナー (dataRequest の "banner")
/// </summary>
public class BannerData : AbstractData
{
	public int id;
	public string img = string.Empty;
	public string url = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		img = getJsonStrField(jsonObject, "img");
		url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));
	}

	public override bool validateData()
	{
		return true;
	}
}
