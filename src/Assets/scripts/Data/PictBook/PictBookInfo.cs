/// <summary>
/// 図鑑の集計
/// </summary>
public class PictBookInfo : AbstractData
{
	public int collectCount;		// 集めた数
	public int totalCardNum;		// 全数

	public void json2PictBookInfo(JSONObject jsonObject)
	{
		collectCount = getJsonIntField(jsonObject, "collectCount", 0);
		totalCardNum = getJsonIntField(jsonObject, "totalCardNum", 0);
	}

	public override bool validateData()
	{
		return true;
	}
}
