/*
 * Posts a greeting through /usergreeting/setgreeting and forwards the reply to
 * recieveSendGreeting. The code it reports is read from SECONDARY_RESULTDATA, not RESULTDATA, and
 * is passed with pointTotal without any sign check.
 */
using UnityEngine;

public class SendGreetingAction : AbstractNetworkAction
{
	public const string POSTDATA_FRIENDIDLIST = "friendIdList";

	public SendGreetingAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/usergreeting/setgreeting";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
		int point = (int)jsonObject.GetField ("pointTotal").n;
		
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.recieveSendGreeting(result, point);
	}
}
