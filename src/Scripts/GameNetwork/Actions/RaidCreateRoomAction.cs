/// <summary>
/// Requests creation of a raid battle room. The secondary code is read first, defaulting to 0, and
/// goes to the manager on both paths beside the primary result. Only a non-negative result also
/// parses the reply into RaidRoomData, which is kept in the public data field.
/// </summary>
public class RaidCreateRoomAction : AbstractNetworkAction{
	public const string POST_DATA_DIFFICULTY		= "dif";
	public const string POST_DATA_ISPASS			= "isPass";
	public const string POST_DATA_ISCONTINUE		= "isContinue";

	public RaidRoomData data;

	public RaidCreateRoomAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/createroom";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int secondaryResult = 0;

		if(jsonObject.HasField(SECONDARY_RESULTDATA)){
			secondaryResult = jsonObject.GetInt(SECONDARY_RESULTDATA,0);
		}
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidCreateRoom(result, secondaryResult);
		}
		else{

			data = new RaidRoomData();
			data.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().ReceiveRaidCreateRoom(result, secondaryResult, data);
		}
	}
}
