/// <summary>
/// Fetches the raid room list. The string fields are the post keys for filters such as pass flag
/// and code, required level, tags, group id, difficulty label and and-search. A negative result is
/// reported alone; otherwise the reply becomes RaidRoomListData, stored in the public field and
/// sent with the result.
/// </summary>
public class RaidRoomListAction : AbstractNetworkAction{
	public readonly string POST_DATA_IS_PASS		= "isPass";
	public readonly string POST_DATA_PASS_CODE		= "pass";
	public readonly string POST_DATA_REQ_LEVEL		= "rqLevel";
	public readonly string POST_DATA_TAGS		    = "tags";

	public readonly string POST_DATA_BOSSID     	= "grId";
	public readonly string POST_DATA_DIFFICULTY 	= "lblDif";

	public readonly string POST_DATA_IS_AND_SERACH 	= "isAndSearch";

	public RaidRoomListData data;
	
	public RaidRoomListAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/roomlist";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomList(result);
		}
		else{
			data = new RaidRoomListData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidGetRoomList(result, data);
		}
	}
}
