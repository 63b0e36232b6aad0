/*
 * Saves a user option through /user/set-option and passes the primary result unchanged to
 * recieveSetServerOptionParam. Any handling of negative codes is left to that receiver.
 */
using UnityEngine;

public class SetServerOptionParamAction : AbstractNetworkAction
{
	public SetServerOptionParamAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/set-option";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
	
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.recieveSetServerOptionParam(result);
	}
}
