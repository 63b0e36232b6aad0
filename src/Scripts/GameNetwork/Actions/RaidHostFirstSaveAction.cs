/// <summary>
/// Posts the initial member state of a raid battle and reports only the primary result code; both
/// branches pass it unchanged, and no reply data is parsed.
/// </summary>
public class RaidHostFirstSaveAction : AbstractNetworkAction{
	public RaidHostFirstSaveAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/savememberstate";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidFirstSaveHost(result);
		}
		else{
			NetworkRequestManager.GetInstance().ReceiveRaidFirstSaveHost(result);
		}
	}
}
