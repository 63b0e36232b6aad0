/// <summary>
/// 図鑑の収集報酬
/// </summary>
public class PictBookRewardData : AbstractData
{
	public int cardCount;			// 必要な収集数
	public string mainText = string.Empty;
	public bool isGetReward;		// 達成済みか
	public int rewardType;			// Consts.PRESENT_TYPE
	public int rewardNum;
	public CardData cardData;

	public override void json2Data(JSONObject jsonObject)
	{
		cardCount = getJsonIntField(jsonObject, "cardCount", 0);
		mainText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "mainText"));
		isGetReward = getJsonBoolField(jsonObject, "isGetReward", false);
		rewardType = getJsonIntField(jsonObject, "rwdType", 0);
		rewardNum = getJsonIntField(jsonObject, "rwdNum", 0);
		if (jsonObject.HasField("card"))
		{
			cardData = new CardData();
			cardData.json2CardDataWithId(jsonObject.GetField("card"));
		}
	}

	public Consts.PRESENT_TYPE getRewardType()
	{
		return (Consts.PRESENT_TYPE)rewardType;
	}

	public override bool validateData()
	{
		return cardCount > 0;
	}
}
