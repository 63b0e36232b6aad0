/// <summary>
/// ワールドマップのWebView(お知らせ等)ボタン (dataRequest の "btns")
/// </summary>
public class WorldWebViewIconData : AbstractData
{
	public int id;
	public string img = string.Empty;
	public string url = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		// img is kept without the unicode conversion, because WorldMenu passes it as an image path
		// to requestImagesByPath.
		img = getJsonStrField(jsonObject, "img");
		url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));
	}

	public override bool validateData()
	{
		return true;
	}
}
