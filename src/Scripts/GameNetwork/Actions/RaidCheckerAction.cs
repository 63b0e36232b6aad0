/*
 * Asks the server whether a raid action may proceed and reports a result code, plus the user
 * status on success.
 */
using System.Collections;

public class RaidCheckerAction : AbstractNetworkAction{
	public readonly string POST_DATA_DIFFICULTY    = "dif";

	private readonly string CHECK_DECK_COST        = "deckCostCheck";
	private readonly string CHECK_ACTION_COST      = "actionCostCheck";
	private readonly int    ACTION_CHECK_FAILED    = -200;
	
	public RaidCheckerAction(){
		
	}

	public void request2Server() {
		url = AbstractNetworkAction.HOST + "/coopraidv2/actioncheck";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		int secondaryResult;
		int checkDeckCost;
		int checkActionCost;
			
		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				// For -200 the two check flags narrow the code. A deckCostCheck of 0 gives -2;
				// otherwise an actionCostCheck of 0 gives -1; otherwise -200 stays. Missing flags
				// count as 0, so flags 1 and 0 report -1.
				if(secondaryResult == ACTION_CHECK_FAILED){
					checkDeckCost   = jsonObject.GetInt(CHECK_DECK_COST, 0);
					checkActionCost = jsonObject.GetInt(CHECK_ACTION_COST, 0);
					if(checkDeckCost == 0)	secondaryResult = -2;
			     	else if (checkActionCost == 0) secondaryResult = -1;
				}
				NetworkRequestManager.GetInstance().ReceiveRaidChecker(secondaryResult);
			}
			else{
				// Without a secondary code, the primary negative result is reported.
				NetworkRequestManager.GetInstance().ReceiveRaidChecker(result);
			}
		}
		else{
			ArrayList userObj = JsonManager.parseJson("UserStatus", jsonObject);
			NetworkRequestManager.GetInstance().ReceiveRaidChecker(result, (UserStatusData)userObj[0]);
		}
	}
}
