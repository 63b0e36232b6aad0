/*
 * Sends the quiz-account authentication request and handles its reply. A negative result is
 * reported as is, or replaced by the secondary code when the reply has one. On success the
 * optional guest token, user id and network hash are stored before the manager is told, so
 * listeners can read the saved values.
 */
using UnityEngine;

public class QuizAccountAuthAction : AbstractNetworkAction{
	public QuizAccountAuthAction(){
	}

	public void request2Server() {
		url = HOST + "/register/authquiz";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		int secondaryResult;

		if(result < 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				result = secondaryResult;
			}

			NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result);
		}
		else{
			JSONObject guestUserTokenObj = jsonObject.GetField(GUESTUSERTOKEN);

			if(guestUserTokenObj != null){
				PlayerPrefs.SetString(GUESTUSERTOKEN, guestUserTokenObj.str);
			}

			JSONObject userIdObj = jsonObject.GetField(USERID);

			if(userIdObj != null){
				userId = (int)userIdObj.n;
			}

			JSONObject networkHashObj = jsonObject.GetField(NETWORKHASH);

			if(networkHashObj != null){
				PlayerPrefs.SetString(NETWORKHASH, networkHashObj.str);
				sKy = networkHashObj.str;
			}

			// Saves once after all the optional fields, so a reply missing some of them still
			// persists whatever did arrive.
			PlayerPrefs.Save();
			NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result);
		}
	}
}
