/*
 * Fetches the list of purchasable items and passes it to NetworkRequestManager as PurchaseItemData
 * objects, along with the result code. Failures pass null instead of a list.
 */
using System.Collections;
using System.Collections.Generic;

public class ListPurhcaseItemAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/item/purchaseitemlist";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        // A missing reply, or a reply without RESULTDATA, is reported as RESULT_SERVERERROR
        // because the server has sent no code to forward.
        if (jsonObject == null)
        {
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null);
            return;
        }

        if (jsonObject.HasField(RESULTDATA) == false)
        {
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null);
            return;
        }

        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(result, null);
            return;
        }

        // The "ItemShp" array is parsed in order, and each element becomes one PurchaseItemData
        // through json2Data.
        ArrayList purchaseItemJsonList = jsonObject.GetField("ItemShp").list;
        List<PurchaseItemData> purchaseItemList = new List<PurchaseItemData>();
        for (int i = 0; i < purchaseItemJsonList.Count; i++)
        {
            PurchaseItemData purchaseItemData = new PurchaseItemData();
            purchaseItemData.json2Data((JSONObject)purchaseItemJsonList[i]);
            purchaseItemList.Add(purchaseItemData);
        }

        NetworkRequestManager.GetInstance().recieveListPurchaseItem(result, purchaseItemList);
    }
}
