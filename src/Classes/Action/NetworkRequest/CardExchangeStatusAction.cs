/// <summary>
/// Sends a user status update to the server and forwards the returned result code to the request
/// manager without checking it.
/// </summary>
public class CardExchangeStatusAction : AbstractNetworkAction
{
	public CardExchangeStatusAction ()
	{
	}
	public static 	readonly string POST_CARDEXCHANGE_OPEN_STATUS = "cdExOpnSt";

	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/update-status";
		
		openConnection ();
	}
	
    protected override void doAction(JSONObject jsonObject)
	{
		int resultCode = (int)jsonObject.GetField(RESULTDATA).n;
		NetworkRequestManager.GetInstance().receiveCardExchangeStatus (resultCode);
	}
}
