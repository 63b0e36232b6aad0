/// <summary>
/// ショップの課金アイテム1件 (listPurchaseItem の "ItemShp")
/// </summary>
public class PurchaseItemData : AbstractData
{
	public int id;
	public string productId = string.Empty;		// ストアの商品ID
	public string productName = string.Empty;
	public string name = string.Empty;
	public string iconImg = string.Empty;
	public int price;
	public int priceIncludeTax;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		productId = getJsonStrField(jsonObject, "productId");
		productName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "productName"));
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		iconImg = getJsonStrField(jsonObject, "iconImg");
		price = getJsonIntField(jsonObject, "price", 0);
		// The JSON key is "priceInTax", not the field name; if it is missing, the untaxed price is
		// used.
		priceIncludeTax = getJsonIntField(jsonObject, "priceInTax", price);
	}

	public override bool validateData()
	{
		// A price of 0 fails here, so free items need validateDataAllowFree instead.
		return validateDataAllowFree() && price > 0;
	}

	/// <summary>
	/// 無料(0円)の商品も有効とする
	/// </summary>
	public bool validateDataAllowFree()
	{
		return !string.IsNullOrEmpty(productId);
	}
}
