/*
 * Starts in-app purchases and relays purchase events to MonoBehaviours that implement IPurchase.
 * requestPurchase uses the native purchase call in release builds and otherwise grants the item at
 * once through addItem. Native results reach buyItem, buyItemStart and buyItemError, and each is
 * broadcast to the IPurchase objects found. Promotion code results arrive as JSON and go to
 * OnConsumePromotionFinished.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテム購入
/// </summary>
public class ItemShop : EL_Singleton<ItemShop>
{
    public const string currentUrl = "jp.brarovik.quizwiz/purchase";
    public System.Action<bool, int> OnConsumePromotionFinished = null;

    protected override void Initialize()
    {
    }

    //購入開始
    public static void requestPurchase(string productId, string productName)
    {
        // The token saved under the "token" key in PlayerPrefs is handed to the native network
        // layer before each request.
        NetworkNative.setSidToken(PlayerPrefs.GetString("token", null));
        NetworkNative.setHost();
        if (Property.release)
        {
            Native.RequestPurchase(productName, Property.BundleIdentifier + "." + productId, currentUrl);
        }
        else
        {
            // Outside release builds nothing is bought; the product is delivered to listeners
            // immediately.
            addItem(productId);
        }
    }

    //ネイティブからのコールバック
	public void buyItem(string productId)
	{
        string shortId = productId ?? string.Empty;
        // Native ids carry the bundle identifier plus a dot. Stripping it gives the short id that
        // listeners expect, and a null id becomes empty.
        shortId = shortId.Replace(Property.BundleIdentifier + ".", string.Empty);
        addItem(shortId);
    }

    //MonoBehaviour の子全てに対して購入成功を伝える仕組み
    public static void addItem(string shortId)
    {
        // FindObjectsOfType searches only active loaded objects, so inactive listeners get no
        // notice.
        MonoBehaviour[] objList = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
        if (objList == null) { return; }

        foreach (MonoBehaviour baseMo in objList)
        {
            IPurchase purchase = baseMo as IPurchase;
            if (purchase == null) { continue; }
            purchase.BuyItemComplete(shortId);
        }
    }

	//ネイティブからのエラー
	public void buyItemError(string errtype)
	{
		MonoBehaviour[] objList = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
		if (objList == null) { return; }

		foreach (MonoBehaviour baseMo in objList)
		{
			IPurchase purchase = baseMo as IPurchase;
			if (purchase == null) { continue; }
			purchase.BuyItemError(errtype);
		}
	}

	//購入開始
	public void buyItemStart(string keyString)
	{
		MonoBehaviour[] objList = FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[];
		if (objList == null) { return; }

		foreach (MonoBehaviour baseMo in objList)
		{
			IPurchase purchase = baseMo as IPurchase;
			if (purchase == null) { continue; }
			purchase.BuyItemStart(keyString);
		}
	}

    //プロモーションコード購入完了
    public void consumePromotionFinished(string jsonString)
    {
        JSONObject data = new JSONObject(jsonString);

        // Missing keys fall back to failure and a count of 0; nothing is called when no handler is
        // assigned.
        bool isSuccess = data.GetBool("success", false);
        int consumedCount = data.GetInt("consumedCount", 0);

        if (OnConsumePromotionFinished != null)
        {
            OnConsumePromotionFinished(isSuccess, consumedCount);
        }
    }
}
