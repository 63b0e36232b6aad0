/// <summary>
/// Requests raid talk data. A negative result sends null data; otherwise the reply is parsed into
/// RaidTalkData, kept in the public field and passed with the result.
/// </summary>
public class RaidTalkAction : AbstractNetworkAction{
	public RaidTalkData data;

	public RaidTalkAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2/talk";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidTalk(result, null);
		}
		else{
			data = new RaidTalkData();
			data.json2Data(jsonObject);
			
			NetworkRequestManager.GetInstance().ReceiveRaidTalk(result, data);
		}
	}
}
