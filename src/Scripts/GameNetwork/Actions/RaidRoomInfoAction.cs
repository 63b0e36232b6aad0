/// <summary>
/// Fetches information on one raid room, keyed by the room and db constants. A negative result is
/// reported alone. Otherwise the reply is parsed into RaidRoomInfoData, kept in the public data
/// field and passed on.
/// </summary>
public class RaidRoomInfoAction : AbstractNetworkAction{
	public readonly string POST_DATA_ROOM_ID		= "ri";
	public readonly string POST_DATA_DB_ID			= "edn";

	public RaidRoomInfoData data;

	public RaidRoomInfoAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/roominfo";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomInfo(result);
		}
		else{

			data = new RaidRoomInfoData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomInfo(result, data);
		}
	}
}
