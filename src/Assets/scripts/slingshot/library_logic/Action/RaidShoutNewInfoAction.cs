/*
 * Fetches the raid shout list from /shout/get-list and hands it to
 * NetworkRequestManager.ReceiveRaidShoutNewInfo. A negative result code passes null as the data.
 * Otherwise the reply is parsed into a new RaidShoutNewInfoData, which is also kept in the public
 * data field.
 */
using UnityEngine;

public class GetRaidShoutNewInfoAction : AbstractNetworkAction
{
	public RaidShoutNewInfoData data;
	
	public GetRaidShoutNewInfoAction()
	{
	}
	
	public void Request2Server()
	{	
		url = AbstractNetworkAction.HOST + "/shout/get-list";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{	
		int result = (int)jsonObject.GetField(RESULTDATA).n;
	
		if (result < 0) {
			NetworkRequestManager.GetInstance().ReceiveRaidShoutNewInfo(result, null);
			
			return;
		}
		
		data = new RaidShoutNewInfoData();
		data.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().ReceiveRaidShoutNewInfo(result, data);
	}
}
