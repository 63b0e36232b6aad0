/// <summary>
/// イベントショップで交換した結果 (eventItemShop)
/// </summary>
public class PurchaseEventItemData : AbstractData
{
	public int nextStoreId;			// 次に開くショップ (0:なし)
	public int gotoType;
	public string message = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		nextStoreId = getJsonIntField(jsonObject, "nextStoreId", 0);
		gotoType = getJsonIntField(jsonObject, "gotoType", 0);
		message = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "message"), true);
	}

	public override bool validateData()
	{
		return true;
	}
}
