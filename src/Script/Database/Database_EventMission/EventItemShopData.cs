/*
 * Holds one entry of an event point exchange shop, parsed from JSON, and answers what the shop
 * screen asks of it: whether it is sold out, whether it is affordable, how many can be exchanged
 * now, whether a given count is allowed, and how to draw it. The product and the requested product
 * are nested ItemCommon objects, built only when their keys are present. Throughout, a limit of 0
 * means there is no total cap. PURCHASE_LIMIT caps any count computed here at 9999.
 */
using UnityEngine;
using SUBMISSION_REWARD_TYPE = Consts.SUBMISSION_REWARD_TYPE;

// イベントミッションポイント交換所
public class EventItemShopData : AbstractData
{
	/// <summary>
	/// Ceiling on the count returned by GetAblePurchaseLimit, whatever the points or limits would
	/// allow.
	/// </summary>
	const int PURCHASE_LIMIT = 9999;
	
	const string ID = "id";
	const string NAME = "name";
	const string DESCRIPTION = "detail";
	const string ICON_IMAGE = "icon";
	const string PRICE = "price";
	const string LIMIT = "limit";
	const string ONCE_PURCHASE_LIMIT = "oncePurchaseLimit";
	const string PURCHASED_COUNT = "purchased";
	const string STOCK_COUNT = "stock";
	const string PRODUCT = "product";
	const string REQUEST_PRODUCT = "reqProduct";
	const string LIMIT_DATE = "limitTimeInfo";
	const string WARNING_TEXT = "warningText";
	const string USER_HAS_COUNT = "usrHasCnt";

	public int id = 0;
	public string name = string.Empty;
	public string description = string.Empty;
	public string iconImage = string.Empty;
	public int price = 0;
	public string limitDate = string.Empty;
	public int limit = 0;
	public int oncePurchaseLimit = 0;
	public int purchasedCount = 0;
	public int stockCount = 0;
	public string warningText = string.Empty;
	public ItemCommon product = null;
	public ItemCommon requestProduct = null;
	public Texture2D iconTexture = null;
	public Texture2D requestProductTexture = null;
	public int userHasCount = 0;
	
	public enum ITEM_ICON_TYPE
	{
		NORMAL,
		CARD,
		OTHER,
	}

	public override void json2Data(JSONObject jsonObj)
	{
		id = getJsonIntField( jsonObj, ID, 0 );
		name = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, NAME ) );
		description = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, DESCRIPTION ) );
		iconImage = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, ICON_IMAGE ) ); 

		price = getJsonIntField( jsonObj, PRICE, 0 );
		limit = getJsonIntField( jsonObj, LIMIT, 0 );
		oncePurchaseLimit = getJsonIntField( jsonObj, ONCE_PURCHASE_LIMIT, 0 );
		purchasedCount = getJsonIntField( jsonObj, PURCHASED_COUNT, 0 );
		stockCount = getJsonIntField( jsonObj, STOCK_COUNT, 0 );
		limitDate = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, LIMIT_DATE ) );
		warningText = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, WARNING_TEXT ) );

		// product stays null when the key is missing; GetItemType and GetIconType both check for
		// that.
		if( jsonObj.HasField( PRODUCT ) )
		{
			JSONObject productObj = jsonObj.GetField( PRODUCT );
			product = new ItemCommon();
			product.json2Data( productObj );
		}

		if( jsonObj.HasField( REQUEST_PRODUCT ) )
		{
			JSONObject requestObj = jsonObj.GetField( REQUEST_PRODUCT );
			requestProduct = new ItemCommon();
			requestProduct.json2Data( requestObj );
		}

		userHasCount = getJsonIntField( jsonObj, USER_HAS_COUNT, 0 );
	}

	public override bool validateData()
	{
		return true;
	}
	
	// 画像があるか
	public bool HasImage()
	{
		return !string.IsNullOrEmpty( iconImage );
	}

	// この商品が在庫なしか
	public bool IsSoldOut()
	{
		// 在庫なし
		if( stockCount == 0 ){
			// A stock of exactly 0 counts as sold out. Negative stock does not, because only
			// equality is tested.
			return true;
		}

		// 指定の個数以上交換済み
		if( limit != 0 && purchasedCount >= limit ){
			// With limit 0 this total cap is skipped. For example, limit 5 with purchasedCount 5
			// reports sold out.
			return true;
		}

		return false;
	}

	// ポイント足りてるか
	public bool IsPointEnough( int currentPoint )
	{
		// Having exactly price points is enough; for example, price 100 with 100 points returns
		// true.
		if( currentPoint < price ){
			return false;
		}
		return true;
	}

	// 現在の交換可能個数
	public int GetAblePurchaseLimit( int currentPoint )
	{
		// Both operands are int, so the division already floors. Callers must keep price nonzero,
		// because integer division by 0 throws.
		int ablePriceLimit = Mathf.FloorToInt( currentPoint / price ); // ポイントから見た交換可能個数
		// Can be negative when purchasedCount exceeds limit, and is used only in branches where
		// limit is nonzero.
		int rest = limit - purchasedCount; // 残り交換個数
		int limitCount;

		// Example: oncePurchaseLimit 10, limit 20, purchasedCount 15, price 30 and 1000 points
		// give ablePriceLimit 33 and rest 5, so the result is min(10, 5, 33) = 5.
		if( oncePurchaseLimit > 0 )
		{
			if( limit == 0 ){
				if( ablePriceLimit > PURCHASE_LIMIT ){
					return Mathf.Min( oncePurchaseLimit, PURCHASE_LIMIT );
				}
				return Mathf.Min( oncePurchaseLimit, ablePriceLimit );
			}
			
			limitCount = Mathf.Min( Mathf.Min( oncePurchaseLimit, rest ), ablePriceLimit ); // 1度に交換可能な上限を出す
			return Mathf.Min( limitCount, PURCHASE_LIMIT );
		}
		else
		{
			// Without a per-exchange cap, only points, the remaining total and 9999 apply; for
			// example, limit 0, price 1 and 50000 points return 9999.
			if( limit == 0 )
			{
				if( ablePriceLimit > PURCHASE_LIMIT ){
					return PURCHASE_LIMIT;
				}
				return ablePriceLimit;
			}

			limitCount = Mathf.Min( ablePriceLimit, rest );
			if( limitCount > PURCHASE_LIMIT ){
				return PURCHASE_LIMIT;
			}
			return limitCount;
		}
	}
	
	// この数が交換できるか
	public bool GetIsAllowPurchase( int count )
	{
		// Only the remaining total is checked here; points and oncePurchaseLimit are not. Example:
		// limit 3, purchasedCount 1 allows count 2 and refuses count 3.
		if( limit == 0 ){
			return true;
		}
		
		if( limit != 0 && count > (limit - purchasedCount) ){
			return false;
		}

		return true;
	}
	
	// 交換するアイテムの種類
	public SUBMISSION_REWARD_TYPE GetItemType()
	{
		if( product == null )
		{
			return Consts.SUBMISSION_REWARD_TYPE.NONE;
		}
		
		// The raw type value is cast straight to the enum, so a value with no named member passes
		// through unchanged.
		int type = product.type;
		return ( Consts.SUBMISSION_REWARD_TYPE )type;
	}

	// 交換するアイテムの表示タイプ
	public ITEM_ICON_TYPE GetIconType()
	{
		// カード
		if( product != null && product.cardData != null )
		{
			// The card check comes first, so a card product shows as CARD even when iconImage is
			// set.
			return ITEM_ICON_TYPE.CARD;
		}

		// 画像がある場合は画像
		if( HasImage() )
		{
			return ITEM_ICON_TYPE.OTHER;
		}
		
		// それ以外
		return ITEM_ICON_TYPE.NORMAL;
	}
}
