/*
 * Queries /item/checkpurchaselimit and reports to NetworkRequestManager.recieveCheckPurchase. On a
 * negative result no data is sent, and the secondary result code replaces the primary one when the
 * reply has it. Otherwise the PurchaseStatus object is read into an AgeLimitData and passed on
 * with the result code.
 */
using UnityEngine;

public class CheckPurchaseAction : AbstractNetworkAction
{
	public const string POSTDATA_STOPPERFLAG = "stopperFlag";
	public const string POSTDATA_PRODUCTID = "productId";
	public const string POSTDATA_ISANDROID = "isAndroid";
	
	public CheckPurchaseAction()
	{
	}

	public virtual void request2Server()
    {
        this.url = HOST + "/item/checkpurchaselimit";
        this.openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;
		int checkPurchaseResult;
        if(resultNum < 0)
        {
            // Example: with result -1 and a secondary code of 7, the manager receives 7, not -1.
            if(jsonObject.HasField(SECONDARY_RESULTDATA))
            {
				checkPurchaseResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCheckPurchase(checkPurchaseResult, null);
                return;            
            }else{
                NetworkRequestManager.GetInstance().recieveCheckPurchase(resultNum, null);
                return;
            }
        }

        // Only reached on a zero or positive result, so PurchaseStatus is read only from replies
        // that passed the check.
        JSONObject control = jsonObject.GetField("PurchaseStatus");
		AgeLimitData json2Data = new AgeLimitData();
		json2Data.json2Data(control);
        NetworkRequestManager.GetInstance().recieveCheckPurchase(resultNum, json2Data);
    }
}
