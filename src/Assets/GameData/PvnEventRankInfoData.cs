/// <summary>
/// Holds the header of a PvN event ranking, filled from JSON by json2Data and printed by ToString.
/// json2Data never writes startDate or endDate, so they keep whatever was last assigned, which is 0
/// on a new object. entryCount is read from the "entryUsers" key.
/// </summary>
public class PvnEventRankInfoData : AbstractData
{
	public int id = 0;
	public string title = string.Empty;
	public string bannerImg = string.Empty;
	public string rankbannerImg = string.Empty;
	public string rewardAndRuleUrl = string.Empty;
	public int startDate = 0;
	public int endDate = 0;
	public int calculationType = 0;
	public int entryCount = 0;
    
	public override void json2Data(JSONObject jsonObject)
	{
		id						= getJsonIntField(jsonObject, "id");
		title					= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		bannerImg				= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
		rankbannerImg			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rankbannerImg"));
		rewardAndRuleUrl		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rewardAndRuleUrl"));
		calculationType			= getJsonIntField(jsonObject, "calculationType");
		// The field name differs from its JSON key, so a search for "entryCount" in the payload
		// finds nothing.
		entryCount				= getJsonIntField(jsonObject, "entryUsers");
	}

	public override bool validateData()
	{
		// No field is checked, so any parsed header counts as valid.
		return true;
	}
    
	public override string ToString()
	{
		return ""
		+ " id:" + id
		+ " title:" + title
		+ " bannerImg:" + bannerImg
		+ " rankbannerImg" + rankbannerImg
		+ " startDate:" + startDate
		+ " endDate:" + endDate
		+ " rewardAndRuleUrl:" + rewardAndRuleUrl
		+ " calculationType" + calculationType
		+ " entryUsers" + entryCount;
	}
}
