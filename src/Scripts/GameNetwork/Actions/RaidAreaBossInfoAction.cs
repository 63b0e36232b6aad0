/// <summary>
/// Requests raid group information. A negative result, replaced by the secondary code when present,
/// is sent alone. Otherwise the whole reply is parsed into a new RaidBossInfo, kept in the private
/// field and passed to the manager. The POST constants name the request keys.
/// </summary>
public class RaidAreaBossInfoAction : AbstractNetworkAction{
	public const string POST_BOSS_ID	= "grId";
	public const string POST_ENEMY_ID     = "enemyId";
	public const string POST_AGAIN       = "isAgain";

	private RaidBossInfo data;

	public RaidAreaBossInfoAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2/groupinfo";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			}
			NetworkRequestManager.GetInstance().ReceiveRaidBossInfoData(result);
		}
		else{
			data = new RaidBossInfo();
			data.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().ReceiveRaidBossInfoData(result, data);
		}
	}
}
