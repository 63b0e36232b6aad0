/*
 * Sends quiz answers for the good-genre quiz and receives a follow-up quiz list. preparePostData
 * builds a JSON body with the quest id, each answer entry and the step id. It then encrypts the
 * body with the stored network hash into encryptedPostData. doAction parses the Quiz array on a
 * non-negative result and forwards it to recieveGoodGenreQuiz.
 */
using UnityEngine;
using System.Collections;

public class GoodGenreQuizQuizAction : AbstractNetworkAction {

    /// <summary>
    /// These key names match the literals used in createQuizLogDataJson for quiz id, type and
    /// genre.
    /// </summary>
    public const string POSTDATA_QUIZRESULT = "QuizResult";
    public const string POSTDATA_QUIZID = "z";
	public const string POSTDATA_QUIZTYPE = "zy";
    public const string POSTDATA_GENRE = "gn";

    public virtual void request2Server () {
        url = AbstractNetworkAction.HOST + "/battlelog/additionalgoodgenrequiz";

        openConnection();
	}

    /// <summary>
    /// Each list entry is cast to QuizLogData, so any other element type throws during the cast.
    /// </summary>
    public virtual void preparePostData(int questId, System.Collections.ArrayList quizLogDataList) {

        JSONObject quizResultJson = new JSONObject(JSONObject.Type.ARRAY);
        for(int i = 0; i < quizLogDataList.Count; i++) {
            JSONObject quizLogDataJson = createQuizLogDataJson( (QuizLogData) quizLogDataList[i]);
            quizResultJson.Add(quizLogDataJson);
        }

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("q",questId);

        // An empty answer list omits QuizResult entirely, leaving only q and possibly the step id.
        if(quizLogDataList.Count > 0) {
            json.AddField(POSTDATA_QUIZRESULT, quizResultJson);
        }

        setStepId(json);

        // Reloads the key from PlayerPrefs on each call, falling back to DEFAULTNHASH, so a hash
        // saved by an auth response is picked up here.
        sKy  = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        encryptedPostData = SimpleHash.EncryptRJ128(sKy,sIV128,json.print());
       
    }

    /// <summary>
    /// サーバーへ送る情報にJSON結合
    /// </summary>
    protected  JSONObject createQuizLogDataJson(QuizLogData quizLogData) {
        JSONObject quizDataJson;
        quizDataJson = new JSONObject(JSONObject.Type.OBJECT);
        // Field order and keys define the per-answer shape the server receives.
        quizDataJson.AddField("i",quizLogData.userId);
        quizDataJson.AddField("z",quizLogData.quizId);
        quizDataJson.AddField("zy", quizLogData.quizType);
        quizDataJson.AddField("gn", quizLogData.genreId);
        quizDataJson.AddField("r",quizLogData.result);
        return quizDataJson;
    }

	/// <summary>
	/// レスポンスのJson文字列を解析
	/// </summary>
    protected override void doAction(JSONObject jsonObject) {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if(result < 0) {
            // Failure still sends a non-null empty list.
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(result, new System.Collections.ArrayList());
        } else {
            System.Collections.ArrayList quizDataList = JsonManager.parseJson("Quiz", jsonObject);
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(result, quizDataList);
		}


    }

    protected void setStepId(JSONObject logSendJson) {
		
        // Only a positive stepId is added; 0 or below leaves the field out.
        if(QuestStepAction.stepId > 0)    {
            logSendJson.AddField(CLEAR_DECK_QUEST_ID, QuestStepAction.stepId);
		}
		
    }
}
