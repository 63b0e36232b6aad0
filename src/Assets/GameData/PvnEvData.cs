/// <summary>
/// 団体戦イベントの自分の情報 (guildInfo の "evInfo")
/// </summary>
public class PvnEvData : AbstractData
{
	/// <summary>
	/// 累計報酬
	/// </summary>
	public class TotalData : AbstractData
	{
		public int totalScore;
		public int nextPoint;
		public int rewardType;
		public string rewardText = string.Empty;

		public override void json2Data(JSONObject jsonObject)
		{
			totalScore = getJsonIntField(jsonObject, "total", 0);
			nextPoint = getJsonIntField(jsonObject, "nxtPt", 0);
			rewardType = getJsonIntField(jsonObject, "tp", 0);
			rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "txt"));
		}

		public override bool validateData()
		{
			return true;
		}
	}

	public bool isEnable;					// 集計中でない
	public int pt;
	public int rank;
	public string msg2 = string.Empty;
	public string imgName = string.Empty;
	public string url = string.Empty;
	public TotalData totalData;

	public override void json2Data(JSONObject jsonObject)
	{
		isEnable = getJsonIntField(jsonObject, "orderSt", 0) == 0;
		pt = getJsonIntField(jsonObject, "pt", 0);
		rank = getJsonIntField(jsonObject, "order", 0);
		msg2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "msg2"), true);
		imgName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "imgName"));
		url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));

		totalData = null;
		if (jsonObject.HasField("psnlRwd"))
		{
			totalData = new TotalData();
			totalData.json2Data(jsonObject.GetField("psnlRwd"));
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
