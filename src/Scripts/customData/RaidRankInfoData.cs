/// <summary>
/// Holds the header of a raid ranking, parsed from JSON: its id, title, two banner images and the
/// participant count read from the "entryUsers" key. The text fields pass through
/// convertJSONUnicode2UTF8WithoutEncoding, validateData accepts every instance, and ToString lists
/// every field for debugging.
/// </summary>
public class RaidRankInfoData : AbstractData
{
	public int id;
	public string title = string.Empty;
	public string bannerImg = string.Empty;
	public string rankbannerImg = string.Empty;
	public int startDate;
	public int endDate;
	public int entryCount;
	
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
		rankbannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rankbannerImg"));
		entryCount = getJsonIntField(jsonObject, "entryUsers");
	}
	
	public override bool validateData()
	{
		return true;
	}

	public override string ToString()
	{
		return " id:" + id + " title:" + title + " bannerImg:" + bannerImg + " rankbannerImg" + rankbannerImg + " startDate:"
			 + startDate  + " endDate:" + endDate + " entryUsers" + entryCount;
	}
}
