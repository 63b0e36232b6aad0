/// <summary>
/// Requests entry into a raid room using the room, db and pass keys exposed here. A negative
/// result, replaced by the secondary code when present, is reported alone. Otherwise the reply is
/// parsed into a new RaidRoomData, held in the public data field and sent with the result.
/// </summary>
public class RaidJoinRoomAction : AbstractNetworkAction{
	public readonly string POST_DATA_ROOM_ID		= "ri";
	public readonly string POST_DATA_DB_ID			= "edn";
    public readonly string POST_DATA_IS_PASS        = "isPass";

	public RaidRoomData data;

	public RaidJoinRoomAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/enterroom";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		int secondaryResult;
		
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				secondaryResult = (int) jsonObject.GetField(SECONDARY_RESULTDATA).n;
				result = secondaryResult;
			}
			NetworkRequestManager.GetInstance().ReceiveRaidJoinRoom(result);
		}
		else{
			data = new RaidRoomData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidJoinRoom(result, data);
		}
	}
}
