/// <summary>
/// 団体戦イベントの戦闘結果 (pvnLogSend の "evResult")
/// </summary>
public class PvnEvResultData : AbstractData
{
	public bool isEnable;					// 集計中でない
	public int pt;							// 今回のポイント
	public int totalPt;						// 累計ポイント
	public int rank;
	public int upRank;						// 上がった順位
	public string endDate = string.Empty;
	public string bannerName = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		isEnable = getJsonIntField(jsonObject, "orderSt", 0) == 0;
		pt = getJsonIntField(jsonObject, "pt", 0);
		totalPt = getJsonIntField(jsonObject, "totalPt", 0);
		rank = getJsonIntField(jsonObject, "order", 0);
		upRank = getJsonIntField(jsonObject, "upOrder", 0);
		endDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "endDate"));
		bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
	}

	public override bool validateData()
	{
		return true;
	}
}
