/*
 * Requests the raid portal data; a negative result is forwarded alone, and any secondary code is
 * ignored.
 */
using System.Collections;

public class RaidAreaDataAction : AbstractNetworkAction{
	public const string KEY_AGAIN = "isAgain";
	public const string KEY_DECKJUMP = "isDeckJump";

	private RaidAreaData data;

	public RaidAreaDataAction(){
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2/portal";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0){
			NetworkRequestManager.GetInstance().ReceiveRaidAreaData(result);
		}
		else{
			// Success expects a UserStatus entry at index 0 of the parsed list; it is passed along
			// with RaidAreaData read from the whole reply.
			ArrayList userObj = JsonManager.parseJson("UserStatus", jsonObject);

			data = new RaidAreaData();
			data.json2Data(jsonObject);

			NetworkRequestManager.GetInstance().ReceiveRaidAreaData(result, (UserStatusData)userObj[0], data);
		}
	}
}
