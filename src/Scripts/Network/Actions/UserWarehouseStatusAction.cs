/// <summary>
/// Sends the warehouse newupdate request and forwards the result code, negative or not, without
/// other parsing.
/// </summary>
public class UserWarehouseStatusAction : AbstractNetworkAction
{
    public UserWarehouseStatusAction ()
	{
		
	}
	
	public void request2Server ()
	{
        url = HOST + "/cardwarehouse/newupdate";

        openConnection ();
    }
	
	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;

        NetworkRequestManager.GetInstance ().recieveUserWarehouseStatus (result);

	}
}
