/*
 * Sets the stopper flag through /parentalpassword/setstopperflag. It forwards the primary result,
 * with no sign check, to recieveSetOptionSettings, the receiver shared with the option-flag and
 * parental-pass-flag requests.
 */
using UnityEngine;

public class SetStopperFlagAction : AbstractNetworkAction
{
	public SetStopperFlagAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/parentalpassword/setstopperflag";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
	
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.recieveSetOptionSettings(result);
	}
}
