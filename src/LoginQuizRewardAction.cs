/*
 * Fetches the login-quiz reward table and the player's count of correct answers, and passes both
 * to NetworkRequestManager.
 */
using System.Collections.Generic;

public class LoginQuizRewardAction : AbstractNetworkAction
{
	readonly string REWARD_LIST = "loginQuizRewards";
	readonly string CORRECT_TOTAL = "correctAnswerTotal";

	public void request2Server()
	{
		this.url = AbstractNetworkAction.HOST + "/loginquiz/rewardlist";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		// Failure sends 0 as the correct total, together with an empty reward list.
		if (result < 0) {
			NetworkRequestManager.GetInstance().receiveLoginQuizReward(result, 0, new List<LoginQuizRewardData>());
			return;
		}

		JSONObject loginQuizRewardsJso = jsonObject.GetField(REWARD_LIST);
		List<LoginQuizRewardData> loginQuizRewards = new List<LoginQuizRewardData>();
		foreach (JSONObject loginQuizRewardJso in loginQuizRewardsJso.list) {
			LoginQuizRewardData data = new LoginQuizRewardData();
			data.json2Data(loginQuizRewardJso);
			loginQuizRewards.Add (data);
		}

		// The second argument, -1, is the fallback used when correctAnswerTotal is absent, which
		// keeps it distinct from a real total of 0.
		int correctTotal = jsonObject.GetInt(CORRECT_TOTAL, -1);
		NetworkRequestManager.GetInstance().receiveLoginQuizReward(result, correctTotal, loginQuizRewards);
	}
}
