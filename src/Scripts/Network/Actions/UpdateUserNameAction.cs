/// <summary>
/// Sends the rename request and reports one code: a negative result, else a negative secondary
/// result when present, else the result itself. For example, result 0 with secondary -2 reports -2.
/// </summary>
public class UpdateUserNameAction : AbstractNetworkAction
{
	public UpdateUserNameAction ()
	{
	}
	
	public void request2Server ()
	{
		url = HOST + "/user/rename";
		
		openConnection ();
	}
	
	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		if (result < 0) {
			NetworkRequestManager.GetInstance ().recieveUserNameUpdate (result);
			return;
		}
		
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			int result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
			
			if (result2 < 0) {
				NetworkRequestManager.GetInstance ().recieveUserNameUpdate (result2);
				return;
			}
		}
		
		NetworkRequestManager.GetInstance ().recieveUserNameUpdate (result);
		
	}
}
