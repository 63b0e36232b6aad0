/// <summary>
/// Requests raid battle reconnection. On failure the secondary code is reported only when it is
/// itself negative, otherwise the primary result is reported, so a result of -1 with secondary 5
/// reports -1. On success a RaidReconnectData parsed from the whole reply goes to the manager.
/// </summary>
public class RaidReconnectAction : AbstractNetworkAction{
	public RaidReconnectAction(){
		
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/reconnect";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		int secondaryResult;
		
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
                secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                if (secondaryResult < 0)
                {
                    NetworkRequestManager.GetInstance().ReceiveRaidReconnect(secondaryResult);
                    return;
                }
            }
            NetworkRequestManager.GetInstance().ReceiveRaidReconnect(result);
		}
		else{
			RaidReconnectData data = new RaidReconnectData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidReconnect(result, data);
		}
	}
}
