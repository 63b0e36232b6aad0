/// <summary>
/// Sends the raid battle start request. A negative result, swapped for the secondary code when
/// present, is reported alone. Otherwise the reply becomes a RaidLockRoomData, kept in the public
/// field and passed on.
/// </summary>
public class RaidLockRoomAction : AbstractNetworkAction{
	public RaidLockRoomData data;

	public RaidLockRoomAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/start";
		openConnection();
	}

	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				result = (int) jsonObject.GetField(SECONDARY_RESULTDATA).n;
			}
			NetworkRequestManager.GetInstance().ReceiveRaidLockRoom(result);
		}
		else{
			data = new RaidLockRoomData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidLockRoom(result, data);
		}
	}
}
