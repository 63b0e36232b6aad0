using UnityEngine;

/// <summary>
/// ジャンルごとのクイズの成績 (friendDetail の "QuizRecord")
/// </summary>
public class UserQuizRecordData : AbstractData {
	public int userId;

	public int genre;

	public int answerCount;

	public int correctCount;

	public UserQuizRecordData() {}

	public override void json2Data(JSONObject jsonObject) {
		userId = getJsonIntField(jsonObject, "userId", 0);

		genre = getJsonIntField(jsonObject, "genre", 0);

		answerCount = getJsonIntField(jsonObject, "answerCount", 0);

		correctCount = getJsonIntField(jsonObject, "correctCount", 0);
	}

	public override bool validateData () {
		if (userId > 0) {
			return true;
		}
		return false;
	}
}
