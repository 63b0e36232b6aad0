/// <summary>
/// Parses one reward entry: its type from "tp" and its count from "val". The card is parsed only
/// when the type is 4 and "card" is present; otherwise cardData stays the initial empty CardData.
/// </summary>
public class ActScoreQuestItemData : AbstractData
{
	public const string TYPE = "tp";

	public const string COUNT = "val";

	public const string CARD = "card";

	public int type;

	public int itemCount;

	public CardData cardData = new CardData();

	public override void json2Data(JSONObject jsonObj)
	{
		this.type = AbstractData.getJsonIntField(jsonObj, "tp", 0);
		this.itemCount = AbstractData.getJsonIntField(jsonObj, "val", 0);
		if (this.type == 4 && jsonObj.HasField("card"))
		{
			this.cardData = new CardData();
			this.cardData.json2CardData(jsonObj.GetField("card"), false);
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
