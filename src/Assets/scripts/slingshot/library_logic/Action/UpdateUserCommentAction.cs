/*
 * Saves the user's appeal comment through /userappealcomment/setappealcomment and reports one code
 * to recieveUserCommentUpdate.
 */
using UnityEngine;

public class UpdateUserCommentAction : AbstractNetworkAction
{
	public UpdateUserCommentAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/userappealcomment/setappealcomment";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		// A negative primary result is reported first. Otherwise a negative secondary code is
		// reported, else the primary one, so result 1 with secondary -3 reports -3, and result 1
		// with secondary 2 reports 1.
		if (result < 0) {
			NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
			networkRequestManager.recieveUserCommentUpdate (result);
		} else {
		
			if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
				int secondaryResult = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
				if (secondaryResult < 0) {
					NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
					networkRequestManager.recieveUserCommentUpdate (secondaryResult);
					return;
				}
			}
			NetworkRequestManager networkRequestManager1 = NetworkRequestManager.GetInstance ();
			networkRequestManager1.recieveUserCommentUpdate (result);
		
		}
	}
}
