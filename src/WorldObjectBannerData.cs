/// <summary>
/// ワールドマップに置くバナー (dataRequest の "wAreaBnr")
/// </summary>
public class WorldObjectBannerData : AbstractData
{
	public int id;
	public float posX;
	public float posY;
	public string assetName = string.Empty;
	public int assetVer;
	public string url = string.Empty;
	public string dialogTitle = string.Empty;
	public string dialogMsg = string.Empty;

	/// <summary>
	/// Missing numbers fall back to 0, so a banner without x or y sits at the map origin; only
	/// dlgMsg passes true to the conversion.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		posX = getJsonFloatField(jsonObject, "x", 0f);
		posY = getJsonFloatField(jsonObject, "y", 0f);
		assetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "astName"));
		assetVer = getJsonIntField(jsonObject, "astVer", 0);
		url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));
		dialogTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "dlgTitle"));
		dialogMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "dlgMsg"), true);
	}

	/// <summary>
	/// Every parsed banner is accepted.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
