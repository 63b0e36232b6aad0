/*
 * Saves option flags through /parentalpassword/setoptionflags and reports one code to
 * recieveSetOptionSettings.
 */
using UnityEngine;

public class SetOptionSettingsAction : AbstractNetworkAction
{
	public SetOptionSettingsAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/parentalpassword/setoptionflags";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		// On failure the secondary code takes precedence when present, so result -1 with secondary
		// -4 reports -4. On success only the primary result is reported, and any secondary code is
		// ignored.
		if (result < 0) {
			
			if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
				int secondaryResult = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSetOptionSettings (secondaryResult);
			} else {
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSetOptionSettings (result);
			}
		} else {
			//解除のリザルト
			NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
			networkRequestManager.recieveSetOptionSettings (result);
		}
	}
}
