/*
 * Queries the purchase-lock state endpoint and forwards the result code, a step value and a
 * message to NetworkRequestManager. The step comes from the secondary result field and defaults to
 * 0, and the message defaults to empty when its key is absent. A negative result goes through the
 * same parsing and is passed on unchanged.
 */
using UnityEngine;

public class PurchaseLockStateAction : AbstractNetworkAction
{
	public const string POSTDATA_LOCK_PRODUCTID = "productId";
	public const string POSTDATA_LOCK_TOKEN		= "token";
	
	public const string KEY_MSG					= "message";
	
	public PurchaseLockStateAction() : base()
	{
	}
	
	public void Request2Server()
	{
		url = HOST + "/item/lock-purchase-state";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		int step = 0;
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			step = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n	;
		}
		
		string msg = string.Empty;
		if(jsonObject.HasField(KEY_MSG))
		{
			msg = jsonObject.GetString(KEY_MSG, string.Empty);	
		}
		
		NetworkRequestManager.GetInstance().ReceivePurchaseLockState(result, step, msg);
	}
}
