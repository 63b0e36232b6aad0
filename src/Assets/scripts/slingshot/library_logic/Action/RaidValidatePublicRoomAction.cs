/// <summary>
/// Asks /coopraidv2battle/roompublic whether a raid room may be made public. It reports a result
/// code and one of the two status constants to NetworkRequestManager.receiveRaidValidatePublicRoom.
/// </summary>
public class RaidValidatePublicRoomAction : AbstractNetworkAction
{
	// 公開済み
	public const int PUBLIC_FAILED = 0;
	// 公開できる
	public const int PUBLIC_SUCCEEDED = 1;

	public const string PARAM_QUESTID = "qid";
	public const string PARAM_TAG = "tags";

	public RaidValidatePublicRoomAction()
	{
	}
	
	public void request2Server(){
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/roompublic";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		
		if (result < 0)
		{
			networkRequestManager.receiveRaidValidatePublicRoom(result, PUBLIC_FAILED);
		
			return;	
		}
		// A success reply without pubSt counts as PUBLIC_FAILED, the same value that every
		// negative result sends.
		int publicStatus = PUBLIC_FAILED;

		if(jsonObject.HasField("pubSt"))
		{
			publicStatus = jsonObject.GetInt("pubSt", PUBLIC_FAILED);
		}

		networkRequestManager.receiveRaidValidatePublicRoom(result, publicStatus);
	}
}
