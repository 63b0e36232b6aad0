/// <summary>
/// 団体戦イベントの報酬 (dataRequest の "pvnEveReward")
/// </summary>
public class PvnEventPresent : AbstractData
{
	public int rank = 0;
	public bool present = false;
	public int date = 0;
	public string bannerImg;

	public override void json2Data(JSONObject jsonObject)
	{
		rank = getJsonIntField(jsonObject, "order");
		present = getJsonBoolField(jsonObject, "presentAdded");
		date = getJsonIntField(jsonObject, "date");
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
	}

	public override bool validateData()
	{
		return (rank > 0);
	}
}
