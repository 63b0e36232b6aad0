/// <summary>
/// ワールドマップのイベントショップ (dataRequest の "wPtStrs")
/// </summary>
public class WorldItemShopData : AbstractData
{
	public int shopId;
	public string img = string.Empty;
	public float x;
	public float y;
	public int newIconFlg;			// 1:NEWを出す

	public override void json2Data(JSONObject jsonObject)
	{
		shopId = getJsonIntField(jsonObject, "shopId", 0);
		img = getJsonStrField(jsonObject, "img");
		x = getJsonFloatField(jsonObject, "x", 0f);
		y = getJsonFloatField(jsonObject, "y", 0f);
		newIconFlg = getJsonIntField(jsonObject, "newIcnFlg", 0);
	}

	public override bool validateData()
	{
		// A missing shopId is read as 0, so entries without a positive id fail validation and are
		// not treated as usable shops.
		return shopId > 0;
	}
}
