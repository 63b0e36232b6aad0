/// <summary>
/// シンクロ率パネルの情報 (クエストステップの "countUpPtInfo")
/// </summary>
public class SynchroRateDate : AbstractData
{
	public int currentPoint;		// 現在のシンクロ率
	public int maxPoint;			// 最大

	public override void json2Data(JSONObject jsonObject)
	{
		// Missing fields read as 0. A maxPoint of 0 makes the controller use its default limit.
		currentPoint = getJsonIntField(jsonObject, "crrntPt", 0);
		maxPoint = getJsonIntField(jsonObject, "maxPt", 0);
	}

	public override bool validateData()
	{
		return true;
	}
}
