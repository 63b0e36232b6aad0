/// <summary>
/// Posts to the create-quiz-account endpoint and forwards a single result code to the manager; a
/// negative result is swapped for the secondary code when the reply carries one.
/// </summary>
public class QuizAccountCreateAction : AbstractNetworkAction{
	public QuizAccountCreateAction(){
	}

	public void request2Server() {
		url = HOST + "/register/createquizaccount";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if(result < 0 && jsonObject.HasField(SECONDARY_RESULTDATA)){
			int secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			result = secondaryResult;
		}
		
		NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result);
	}
}
