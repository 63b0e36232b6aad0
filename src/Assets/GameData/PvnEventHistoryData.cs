/// <summary>
/// 団体戦イベントの過去の成績 (pvnEventHistory の1件)
/// </summary>
public class PvnEventHistoryData : AbstractData
{
	/// <summary>
	/// オリンピック形式のときのメダル
	/// </summary>
	public class EvOInfo
	{
		public string teamLogoImg = string.Empty;
		public int[] teamMedals = new int[0];			// 金、銀、銅
		public int[] personalMedals = new int[0];
	}

	public int rank;
	public int point;
	public string pvnEventDate = string.Empty;
	public string bannerImg = string.Empty;
	public EvOInfo olyInfo;

	public override void json2Data(JSONObject jsonObject)
	{
		rank = getJsonIntField(jsonObject, "order", 0);
		point = getJsonIntField(jsonObject, "pt", 0);
		pvnEventDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "date"));
		bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));

		olyInfo = null;
		if (jsonObject.HasField("olyInfo"))
		{
			JSONObject olyJson = jsonObject.GetField("olyInfo");
			olyInfo = new EvOInfo();
			olyInfo.teamLogoImg = getJsonStrField(olyJson, "teamLogoImg");
			olyInfo.teamMedals = olyJson.GetIntArray("teamMedals") ?? new int[0];
			olyInfo.personalMedals = olyJson.GetIntArray("personalMedals") ?? new int[0];
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
