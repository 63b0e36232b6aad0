/// <summary>
/// 購入できるか (checkPurchase の "PurchaseStatus")
/// </summary>
public class AgeLimitData : AbstractData
{
	public bool canPurchase;		// 購入できる
	public int remaining;			// 今月の残りの購入可能額 (-1:上限なし)

	public override void json2Data(JSONObject jsonObject)
	{
		canPurchase = getJsonBoolField(jsonObject, "canPurchase", false);
		remaining = getJsonIntField(jsonObject, "remaining", 0);
	}

	public override void printData()
	{
		UnityEngine.Debug.Log("AgeLimitData canPurchase:" + canPurchase + " remaining:" + remaining);
	}

	public override bool validateData()
	{
		return true;
	}
}
