/*
 * Sets the parental password flag through /parentalpassword/setparentalpassflag. It passes the raw
 * primary result, with no sign check, to recieveSetOptionSettings, the same receiver the
 * option-flag request uses.
 */
using UnityEngine;

public class SetParentalPassFlagAction : AbstractNetworkAction
{
	public SetParentalPassFlagAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/parentalpassword/setparentalpassflag";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
	
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.recieveSetOptionSettings(result);
	}
}
