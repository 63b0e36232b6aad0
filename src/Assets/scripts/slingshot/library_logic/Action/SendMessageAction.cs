/*
 * Sends a message through /Userboard/setusermessage and reports a single code to
 * recieveSendMessage.
 */
using UnityEngine;

public class SendMessageAction : AbstractNetworkAction
{
	/// <summary>
	/// The post key is friendId, which holds a single id.
	/// </summary>
	public const string POSTDATA_FRIENDIDLIST = "friendId";
	
	public const string POSTDATA_MESSAGE = "message";
	
	public SendMessageAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/Userboard/setusermessage";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		// Both branches below choose the code the same way: SECONDARY_RESULTDATA when present,
		// else RESULTDATA. For example, result 1 with secondary -5 reports -5, and result -2 with
		// no secondary reports -2.
		if (result < 0) {
			
			if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
				int secondaryResult = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSendMessage (secondaryResult);
			} else {
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSendMessage (result);
			}
		} else {
		
			if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
				int secondaryResult = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSendMessage (secondaryResult);
			} else {
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance ();
				networkRequestManager.recieveSendMessage (result);
			}
		
		}
	}
}
