using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 追加複数回答クイズ
/// </summary>
public class AdditionalMultiAnswerQuizAction : AdditionalYesNoQuizAction {

	/// <summary>
	/// 追加複数回答クイズリクエスト
	/// </summary>
	public override void request2Server(){
		url = HOST + "/battlelog/additionalmaquiz";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData){
		JSONObject json = decrypt2JSON(rawDecryptedData);
		int apiResult = (int)json.GetField(RESULTDATA).n;
		// A negative result still calls the receiver, with an empty list, so the waiting side
		// always gets an answer and never has to handle a null list.
		if(apiResult < 0){
			NetworkRequestManager.GetInstance().receiveAdditionalMultiAnswerQuiz(apiResult, new ArrayList());
			return;
		}

		ArrayList maQuizList = new ArrayList();

		// 複数回答クイズ
		if(json.HasField(QuestStepAction.MULTIANSWER_QUIZDATA)) {
			List<MultiAnswerQuizData> resultList = QuestStepAction.MakeMultiAnswerQuizArray(json.GetField(QuestStepAction.MULTIANSWER_QUIZDATA).list);
			// If the builder returns null, the list stays empty and is still delivered with the
			// positive result.
			if(resultList != null)
				maQuizList.AddRange(resultList.ToArray());
		}

		NetworkRequestManager.GetInstance().receiveAdditionalMultiAnswerQuiz(apiResult, maQuizList);
	}
}
