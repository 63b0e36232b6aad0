using System.Collections;

/// <summary>
/// 追加クイズ (the quest's quizzes fetched again when few are left, QuizManager.CheckNeedDownloadQuizData)
/// </summary>
public class AdditionalQuizAction : AdditionalYesNoQuizAction {

	/// <summary>
	/// 追加クイズリクエスト
	/// </summary>
	public override void request2Server(){
		url = HOST + "/battlelog/additionalquiz";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData){
		JSONObject json = decrypt2JSON(rawDecryptedData);
		int apiResult = (int)json.GetField(RESULTDATA).n;
		// A negative result is passed on with an empty list and the quiz data is not parsed, so
		// the receiver always gets a list.
		if(apiResult < 0){
			NetworkRequestManager.GetInstance().recieveAdditionalQuiz(apiResult, new ArrayList());
			return;
		}

		// The parsed quiz data is handed over as-is; only a negative result replaces it with an
		// empty list.
		NetworkRequestManager.GetInstance().recieveAdditionalQuiz(apiResult, JsonManager.parseJson(JsonManager.QUIZDATA, json));
	}
}
