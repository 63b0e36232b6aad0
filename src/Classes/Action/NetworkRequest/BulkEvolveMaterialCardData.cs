//--------------------------------------
// 一括進化で使う素材カードデータ
//--------------------------------------
public class BulkEvolveMaterialCardData : MaterialCardData
{
	public int race;
	public string middleImg = string.Empty;
	public string middleImg2 = string.Empty;
	public int requiredConut;		// 必要な枚数
	public bool satisfied;			// 足りているか

	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data(jsonObject);

		if (jsonObject == null) return;

		race = jsonObject.GetInt(CardData.SHORT_KEY_RACE, 0);
		middleImg = jsonObject.GetString(CardData.SHORT_KEY_MIDDLEIMG, string.Empty);
		middleImg2 = jsonObject.GetString(CardData.SHORT_KEY_MIDDLEIMG2, string.Empty);
		requiredConut = jsonObject.GetInt("reqCnt", 0);
		satisfied = count >= requiredConut;
	}
}
