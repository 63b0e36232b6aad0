/// <summary>
/// Sends the raid battle finish request. The string fields are short keys for per-member figures
/// such as damage, heal, correct answers, alive state and team accuracy, exposed for whoever builds
/// the post data. A negative result is reported alone. Otherwise the reply is parsed into a new
/// RaidCloseRoomData, kept in the public data field for later reads and passed to the manager.
/// </summary>
public class RaidCloseRoomAction : AbstractNetworkAction{
	public RaidCloseRoomData data;

	public readonly string PRE_MEMBER_DAMAGE    = "dm";
	public readonly string PRE_MEMBER_ID        = "mb";
	public readonly string PRE_MEMBER_CORRECT_POINT = "pt";
	public readonly string PRE_MEMBER_HEAL      = "hl";
	public readonly string PRE_MEMBER_TOTAL_TIME = "ct";
	public readonly string PRE_MEMBER_SINGLE_CORRECT = "cc";
	public readonly string PRE_MEMBER_FAST_CORRECT = "fcc";
	public readonly string PRE_MEMBER_SUPPORT   = "sc";
	public readonly string PRE_MEMBER_ASSIST    = "ap";

	public readonly string TEAM_ACCURACY_RATE   = "cr";
	public readonly string PRE_MEMBER_IS_ALIVE  = "ial";
	public readonly string PRE_MEMBER_CORRECT_NUM = "cn";

	public readonly string PRE_MEMBER_EXCELENT_NUM     = "en";
	public readonly string PRE_MEMBER_NON_HPMAX_NUM     = "nhm";
	
	public RaidCloseRoomAction(){
		
	}
	
	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/finish";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0){
			NetworkRequestManager.GetInstance().receiveRaidCloseRoom(result);
		}
		else{
			data = new RaidCloseRoomData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().receiveRaidCloseRoom(result, data);
		}
	}
}
