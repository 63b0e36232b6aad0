/// <summary>
/// Updates a purchase lock through /item/update-purchase-lock-state. It reports the result, a
/// reason id and a message to ReceiveUpdatePurchaseLockState.
/// </summary>
public class UpdatePurchaseLockStateAction : AbstractNetworkAction
{
	public const string POSTDATA_LOCK_PRODUCTID = "productId";
	public const string POSTDATA_LOCK_TOKEN = "token";
	public const string POSTDATA_UNLOCK_REASON = "unlockReason";
	
	public const string KEY_MSG = "message";
	
	public UpdatePurchaseLockStateAction()
	{
	}
	
	public void Request2Server()
	{
		url = AbstractNetworkAction.HOST + "/item/update-purchase-lock-state";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		// Defaults to 0 when SECONDARY_RESULTDATA is absent, and the message likewise stays empty
		// when there is no message field. All three values are forwarded whatever the sign of the
		// result.
		int reasonId = 0;

		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			reasonId = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
		}

		string msg = string.Empty;

		if (jsonObject.HasField(KEY_MSG))
		{
			msg = jsonObject.GetString(KEY_MSG, string.Empty);
		}

		NetworkRequestManager.GetInstance().ReceiveUpdatePurchaseLockState(result, reasonId, msg);
	}
}
