/*
 * Saves a raid shout through /shout/set and reports both the primary result and
 * SECONDARY_RESULTDATA to ReceiveSetRaidShoutNewEdit.
 */
using UnityEngine;

public class SetRaidShoutNewStatusAction : AbstractNetworkAction
{
	public SetRaidShoutNewStatusAction()
	{
	}
	
	public void Request2Server()
	{	
		url = AbstractNetworkAction.HOST + "/shout/set";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{	
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		// Stays 0 when the reply carries no secondary code. The receiver gets the same pair
		// whether the primary result is negative or not.
		int secondaryResult = 0;
		
		if (jsonObject.HasField (SECONDARY_RESULTDATA))
		{
			secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
		}
		
		if (result < 0) {
			NetworkRequestManager.GetInstance().ReceiveSetRaidShoutNewEdit(result, secondaryResult);
			
			return;
		}
		
		NetworkRequestManager.GetInstance().ReceiveSetRaidShoutNewEdit(result, secondaryResult);
	}
}
