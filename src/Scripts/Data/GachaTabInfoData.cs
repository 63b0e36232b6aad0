/// <summary>
/// Holds a gacha tab's label and the web URL opened when the tab is tapped. json2Data reads both
/// with an empty default and converts only the title. On null input it leaves both fields
/// unchanged.
/// </summary>
public class GachaTabInfoData : AbstractData
{
	private const string DETAIL_TITLE	= "detailTitle";			// タブの文言
	private const string DETAIL_URL = "detailUrl";					// タブ押下時に開くWEBURL

	public string detailTitle = string.Empty;							// タブの文言
	public string detailUrl = string.Empty;								// タブ押下時に開くWEBURL

	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject != null)
		{
			detailTitle = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(DETAIL_TITLE, string.Empty));
			detailUrl = jsonObject.GetString(DETAIL_URL, string.Empty);
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
