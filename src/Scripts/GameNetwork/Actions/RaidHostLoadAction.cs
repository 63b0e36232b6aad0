/// <summary>
/// Fetches the saved raid battle state. A negative result reports the secondary code when present,
/// else the primary one, with null data. On success the crbi field, if present, is deserialized
/// into RaidReconnectSyncData with a true flag; without it, null accompanies the result. POST_KEY
/// and ERR_NO_DATA are public for callers.
/// </summary>
public class RaidHostLoadAction : AbstractNetworkAction{
	public RaidHostLoadAction(){
	}

	public static readonly int ERR_NO_DATA = -14040112;
	public static readonly string POST_KEY 	= "rd";
	public static readonly string LOAD_KEY 	= "crbi";
	
	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/battlestate";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				int secondaryResult = (int) jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().ReceiveRaidLoadHost(secondaryResult,null);
			}
			else{
				NetworkRequestManager.GetInstance().ReceiveRaidLoadHost(result,null);		
			}
		}
		else{
			RaidReconnectSyncData data = null;

			if(jsonObject.HasField(LOAD_KEY))
			{
				JSONObject tmpObj = jsonObject.GetField(LOAD_KEY);

				data = new RaidReconnectSyncData();
				data.Deserialize(tmpObj, true);
			}
			NetworkRequestManager.GetInstance().ReceiveRaidLoadHost(result,data);
		}
	}
}
