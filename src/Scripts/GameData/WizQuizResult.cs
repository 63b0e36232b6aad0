/*
 * Reads the server's reply to a submitted quiz answer: whether it was correct, the running correct
 * total, and two reward lists. Reward parsing goes to LoginQuizRewardInfo.ParseRewards, tagged
 * CORRECT for CountReward and MISS for MissReward. A missing section leaves its field null, and
 * IsCorrect reports false when QuizInfo is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class WizQuizResult : AbstractData
{
	public QuizInfo quizInfo;
	public LoginQuizRewardInfo.Reward[] countReward;
	public LoginQuizRewardInfo.Reward[] missReward;

	public override void json2Data(JSONObject jsonObject)
	{
		JSONObject loginQuiz = jsonObject.GetField("LoginQuiz");
		if (loginQuiz == null) {
			return;
		}

		JSONObject quizInfo = loginQuiz.GetField("QuizInfo");
		if (quizInfo != null) {
			this.quizInfo = new QuizInfo();
			this.quizInfo.isCorrect = getJsonBoolField(quizInfo, "isCorrect", false);
			this.quizInfo.totalCorrectCnt = getJsonIntField(quizInfo, "totalCorrectCnt", 0);
		}

		JSONObject countReward = loginQuiz.GetField("CountReward");
		if (countReward != null) {
			this.countReward = LoginQuizRewardInfo.ParseRewards(countReward, LoginQuizRewardInfo.Reward.Kind.CORRECT).ToArray();
		}

		JSONObject missReward = loginQuiz.GetField("MissReward");
		if (missReward != null) {
			this.missReward = LoginQuizRewardInfo.ParseRewards(missReward, LoginQuizRewardInfo.Reward.Kind.MISS).ToArray();
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public bool IsCorrect {
		get {
			return this.quizInfo != null && this.quizInfo.isCorrect;
		}
	}

	public List<string> GetTextureList()
	{
		// Always returns a new empty list.
		return new List<string>();
	}

	public class QuizInfo
	{
		public bool isCorrect;
		public int totalCorrectCnt;
	}
}
