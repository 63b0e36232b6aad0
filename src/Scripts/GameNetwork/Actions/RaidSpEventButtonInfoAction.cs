/// <summary>
/// Posts to the co-op raid tweet endpoint and forwards only the primary result code, with no other
/// reply parsing.
/// </summary>
public class RaidAreaLZEventButtonInfoAction : AbstractNetworkAction{
	public RaidAreaLZEventButtonInfoAction(){
		
	}
	
	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2/tweet";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		NetworkRequestManager.GetInstance().ReceiveSpEventButtonInfo(result);
	}
}
