/*
 * Holds two request classes for an event point store: EventItemShopAction loads the store info and
 * its product list, and PurchaseEventItemAction buys an item. Each sets its URL and opens the
 * connection. Its doAction turns the reply into data objects for a NetworkRequestManager callback,
 * with null data on a negative result. The purchase reply is checked on its secondary result and
 * then on its main result, so either being negative stops parsing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 件名イベントのミッション報酬交換リスト取得リクエストを管理するクラス。
/// 通常のレアメダルショップ(PrizeListAction)とはほとんど同じ作り。
/// </summary>
public class EventItemShopAction : AbstractNetworkAction
{
	/// <summary>
	/// SHOP_ID is a post key; SHOP and PRODUCTS_INFO are the reply fields that doAction reads.
	/// </summary>
	public const string SHOP_ID = "id";
	public const string SHOP = "StoreInfo";
	private const string PRODUCTS_INFO = "ProductsInfo";
	
	public EventItemShopAction ()
	{
	}
	
	/// <summary>
	/// Virtual, so a subclass can override which endpoint is called.
	/// </summary>
	public virtual void request2Server()
	{
		this.url = HOST + "/point-store";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//リザルト取得
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		//失敗はresultへ
		if(resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveEventItemShopList(resultu, null, null);
			return;
		}
		
		//イベントの件名ショップデータ取得
		EventShopData eventShop = null;
		// eventShop stays null without StoreInfo, and shopList stays null without ProductsInfo. A
		// non-negative result can still carry either part as null.
		if(jsonObject.HasField(SHOP))
		{
			JSONObject shopJson = jsonObject.GetField(SHOP);
			eventShop = new EventShopData();
			eventShop.json2Data(shopJson);
		}
		
		// 件名ショップ商品リスト取得
		List<EventItemShopData> shopList = null;
		if (jsonObject.HasField(PRODUCTS_INFO))
		{
			shopList = new List<EventItemShopData>();
			ArrayList shopJsonList = jsonObject.GetField(PRODUCTS_INFO).list;
			foreach(JSONObject json in shopJsonList)
			{
				EventItemShopData eventItemData = new EventItemShopData();
				eventItemData.json2Data(json);
				shopList.Add(eventItemData);
			}
		}
		NetworkRequestManager.GetInstance().recieveEventItemShopList(resultu, eventShop, shopList);
	}
}

/// <summary>
/// PurchaseEventItemAction.
/// </summary>
public class PurchaseEventItemAction : AbstractNetworkAction
{
	public PurchaseEventItemAction ()
	{
	}
	
	public virtual void request2Server()
	{
		this.url = HOST + "/point-store/purchase";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//第2リザルト取得
		int resultSecondary;
		// A non-negative secondary result decides nothing on its own; the main result below is
		// still checked.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			resultSecondary = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if(resultSecondary < 0)
			{
				NetworkRequestManager.GetInstance().recievePurchasedEventItem(resultSecondary, null);
				return;
			}
		}

		// リザルト取得
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		//失敗はresultへ
		if(resultu < 0){
			NetworkRequestManager.GetInstance().recievePurchasedEventItem(resultu, null);
			return;
		}
		
		PurchaseEventItemData data = new PurchaseEventItemData();
		// Parsed from the whole reply object rather than from a named sub-field.
		data.json2Data(jsonObject);
		NetworkRequestManager.GetInstance().recievePurchasedEventItem(resultu, data);
	}
}
