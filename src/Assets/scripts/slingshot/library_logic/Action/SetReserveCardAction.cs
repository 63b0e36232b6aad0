/// <summary>
/// Stores the chosen reserve card through /card/set-view-card-id and forwards the primary result,
/// negative or not, to receiveSetReserveCard.
/// </summary>
public class SetReserveCardAction : AbstractNetworkAction
{
	public SetReserveCardAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/card/set-view-card-id";
		
		this.openConnection();
    }

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
	
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.receiveSetReserveCard(result);
		
	}
}
