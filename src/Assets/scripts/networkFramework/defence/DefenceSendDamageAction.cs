/*
 * Sends a damage request and forwards only the reply's result code to ReceiveDefenceSendDamage,
 * with no separate error branch.
 */
using UnityEngine;

public class DefenceSendDamageAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = HOST + "/defenders/adddamage";
		openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		JSONObject json = decrypt2JSON(rawDecryptedData);
		NetworkRequestManager.GetInstance().ReceiveDefenceSendDamage((int)json.GetField("resultData").n);
	}

}
