/// <summary>
/// Posts a user status update for a raid room, keyed by the room and db constants. A negative
/// result is swapped for the secondary code when present; either way only the code reaches the
/// manager.
/// </summary>
public class RaidUpdateJoinRoomStateAction : AbstractNetworkAction{
	public readonly string POST_DATA_ROOM_ID		= "ri";
	public readonly string POST_DATA_DB_ID			= "edn";

	public RaidUpdateJoinRoomStateAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/updateuserstatus";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			}
			NetworkRequestManager.GetInstance().ReceiveRaidUpdateJoinRoomState(result);
		}
		else{
			NetworkRequestManager.GetInstance().ReceiveRaidUpdateJoinRoomState(result);
		}
	}
}
