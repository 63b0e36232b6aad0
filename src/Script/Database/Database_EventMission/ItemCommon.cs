/// <summary>
/// 報酬や商品のアイテム (種類と数、カードの場合はカード)
/// </summary>
public class ItemCommon : AbstractData
{
	public int type;				// Consts.PRESENT_TYPE
	public int typeValue;			// 数
	public int plus;				// カードのプラス値
	public int limitPlus;			// カードの限界突破
	public CardData cardData;

	public override void json2Data(JSONObject jsonObject)
	{
		type = getJsonIntField(jsonObject, "type", 0);
		typeValue = getJsonIntField(jsonObject, "typeValue", 0);
		plus = getJsonIntField(jsonObject, "plus", 0);
		limitPlus = getJsonIntField(jsonObject, "limitPlus", 0);

		cardData = null;
		if (jsonObject.HasField("card"))
		{
			cardData = new CardData();
			cardData.json2CardData(jsonObject.GetField("card"));
			cardData.plusStatus = plus;
		}
	}

	public override bool validateData()
	{
		return type != 0;
	}
}
