using UnityEngine;
using System.Collections;

/// <summary>
/// 追加クイズ (the quest's quizzes fetched again when few are left, QuizManager.CheckNeedDownloadQuizData)
/// </summary>
public class AdditionalQuizAction : AbstractNetworkAction {

    public const string POSTDATA_QUIZRESULT = "QuizResult";

    public virtual void request2Server () {
        url = AbstractNetworkAction.HOST + "/battlelog/additionalquiz";

        openConnection();
    }

    public virtual void preparePostData(int questId, ArrayList quizLogDataList) {

        JSONObject quizResultJson = new JSONObject(JSONObject.Type.ARRAY);
        for(int i = 0; i < quizLogDataList.Count; i++) {
            QuizLogData quizLogData = (QuizLogData)quizLogDataList[i];
            JSONObject quizDataJson = new JSONObject(JSONObject.Type.OBJECT);
            quizDataJson.AddField("i",quizLogData.userId);
            quizDataJson.AddField("z",quizLogData.quizId);
            quizDataJson.AddField("zy", quizLogData.quizType);
            quizDataJson.AddField("gn", quizLogData.genreId);
            quizDataJson.AddField("r",quizLogData.result);
            quizResultJson.Add(quizDataJson);
        }

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("q",questId);

        if(quizLogDataList.Count > 0) {
            json.AddField(POSTDATA_QUIZRESULT, quizResultJson);
        }

        if(QuestStepAction.stepId > 0) {
            json.AddField("stid", QuestStepAction.stepId);
        }

        sKy  = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        encryptedPostData = SimpleHash.EncryptRJ128(sKy,sIV128,json.print());
    }

    protected override void doAction(JSONObject jsonObject) {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if(result < 0) {
            NetworkRequestManager.GetInstance().recieveAdditionalQuiz(result, new ArrayList());
        } else {
            NetworkRequestManager.GetInstance().recieveAdditionalQuiz(result, JsonManager.parseJson("Quiz", jsonObject));
        }
    }
}
