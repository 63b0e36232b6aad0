/// <summary>
/// Requests the co-op raid effect-control data. On a negative result only a code goes to the
/// manager: the secondary code when present, otherwise the primary one. On success the data field,
/// if present, is parsed into RaidAnimEventData and passed with the result; when the field is
/// missing, null is passed instead.
/// </summary>
public class RaidAnimEventAction : AbstractNetworkAction{
	public readonly string SEND_ID = "efId";

	private readonly string DATA 		= "data";

	public RaidAnimEventAction(){
		
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/effectcontrol/coopraid";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		int secondaryResult;

		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().ReceiveRaidEnemyEventData(secondaryResult);
			}
			else{
				NetworkRequestManager.GetInstance().ReceiveRaidEnemyEventData(result);
			}
		}
		else{
			RaidAnimEventData receiveData = null;
			if(jsonObject.HasField(DATA)){
				JSONObject tmpObj = jsonObject.GetField(DATA);
				receiveData = new RaidAnimEventData();
				receiveData.json2Data(tmpObj);
			}
			NetworkRequestManager.GetInstance().ReceiveRaidEnemyEventData(result, receiveData);
		}
	}
}
