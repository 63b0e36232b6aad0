/// <summary>
/// Holds one event present-total entry read from JSON: the "order" key fills rank, and validateData
/// accepts the entry only when rank is positive.
/// </summary>
public class PvnEventPresentTotalData : AbstractData
{
	public int rank = 0;
	public bool present = false;
	public string bannerImg;
	public override void json2Data(JSONObject jsonObject)
	{
		rank = getJsonIntField(jsonObject, "order");
		present = getJsonBoolField(jsonObject, "presentAdded");
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
	}
	public void printData()
	{
	}

	public override bool validateData()
	{
		return (rank>0);
	}
}
