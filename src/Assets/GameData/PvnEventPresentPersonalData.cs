/// <summary>
/// 団体戦イベントの個人報酬
/// </summary>
public class PvnEventPresentPersonalData : AbstractData
{
	public int score = 0;
	public bool present = false;
	public string bannerImg;

	public override void json2Data(JSONObject jsonObject)
	{
		score = getJsonIntField(jsonObject, "score");
		present = getJsonBoolField(jsonObject, "presentAdded");
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
	}

	public override bool validateData()
	{
		return (score > 0);
	}
}
