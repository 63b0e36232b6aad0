/// <summary>
/// Parses one rank reward row: the before and next point thresholds, the reward type and count, and
/// a card only when the type is 4 and "card" is present (otherwise cardData is null).
/// ActScoreQuestData keeps such rows only when nextRankPoint exceeds the points held before the
/// result, and also uses this class for its single "nextReward" row.
/// </summary>
public class ActScroreQuestRankData : AbstractData
{
	public const string BEFORE_POINT = "bfrPt";

	public const string NEXT_POINT = "nxtPt";

	public const string TYPE = "tp";

	public const string COUNT = "val";

	public const string CARD = "card";

	public int beforePoint;

	public int nextRankPoint;

	public int type;

	public int itemCount;

	public CardData cardData;

	public override void json2Data(JSONObject jsonObj)
	{
		this.beforePoint = AbstractData.getJsonIntField(jsonObj, "bfrPt", 0);
		this.nextRankPoint = AbstractData.getJsonIntField(jsonObj, "nxtPt", 0);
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
