/// <summary>
/// Posts an update of the raid battle state and reports only the primary result code, negative or
/// not, without reading any other reply field.
/// </summary>
public class RaidHostSaveAction : AbstractNetworkAction{
	public RaidHostSaveAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/updatebattlestate";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidSaveHost(result);
		}
		else{
			NetworkRequestManager.GetInstance().ReceiveRaidSaveHost(result);
		}
	}
}
