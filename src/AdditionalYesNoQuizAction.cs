/*
 * Sends the player's quiz log for a quest to the additional yes/no quiz endpoint and passes the
 * yes/no quizzes in the reply to NetworkRequestManager.recieveAdditionalQuiz. preparePostData
 * turns each QuizLogData into a short-keyed JSON object and wraps the array with the quest id, the
 * raid fields and the step id. It then encrypts the JSON text into the inherited
 * encryptedPostData. request2Server only sets the URL and calls openConnection, so the payload has
 * to be in place before it runs. doAction always reports back, with an empty list on an error
 * result.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 追加ynクイズ
/// </summary>
public class AdditionalYesNoQuizAction : AbstractNetworkAction {

	/// <summary>
	/// リクエストポストデータ名(大クイズ結果文字列)
	/// </summary>
	public const string POSTDATA_QUIZRESULT = "QuizResult";

	/// <summary>
	/// リクエストポストデータ名(大クイズID)
	/// </summary>
	public const string POSTDATA_QUIZID = "z";

	/// <summary>
	/// リクエストポストデータ名(大クイズ種別)
	/// </summary>
	public const string POSTDATA_QUIZTYPE = "zy";

	/// <summary>
	/// リクエストポストデータ名(大クイズジャンル)
	/// </summary>
	public const string POSTDATA_GENRE = "gn";

	/// <summary>
	/// リクエストポストデータ名(降臨戦フラグ)
	/// </summary>
	public const string POSTDATA_IS_RAID = "crr";

	/// <summary>
	/// リクエストポストデータ名(降臨戦追加クイズ数)
	/// </summary>
	public const string POSTDATA_RAID_QNUM = "cnt";

	/// <summary>
	/// 追加ynクイズリクエスト
	/// </summary>
	public virtual void request2Server(){
		url = HOST + "/battlelog/additionalynquiz";
		openConnection();
	}

	/// <summary>
	/// リクエスト用データ作成
	/// </summary>
	/// <param name="questId">クエストID</param>
	/// <param name="quizLogDataList">クイズログリスト</param>
	public virtual void preparePostData(int questId, ArrayList quizLogDataList) {

		// クイズログデータ(配列)
		JSONObject logArrayJson = new JSONObject(JSONObject.Type.ARRAY);
		// Entries keep their list order, and each element must be a QuizLogData or the cast throws
		// InvalidCastException.
		for(int i = 0; i < quizLogDataList.Count; i++) {
			JSONObject logJson = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
			logArrayJson.Add(logJson);
		}
		
		// リクエストパラメータ作成
		JSONObject logSendJson = new JSONObject(JSONObject.Type.OBJECT);
		// The quest id is always sent under "q", even when the log list is empty and QuizResult is
		// left out.
		logSendJson.AddField("q", questId);

		// YESNOクイズ存在時のみ
		if(quizLogDataList.Count > 0)
			logSendJson.AddField(POSTDATA_QUIZRESULT, logArrayJson);

		// 降臨用パラメータ追加
		if(EL_Singleton<GameManager>.GetInstance().IsDefender()){ // 降臨戦の判定
			// The raid flag (always 1) and the raid quiz count are added only when IsDefender() is
			// true; otherwise neither key is sent.
			logSendJson.AddField(POSTDATA_IS_RAID, 1);
			logSendJson.AddField(POSTDATA_RAID_QNUM, EL_Singleton<QuizManager>.GetInstance().GetRaidAdditionalYesNoQuizNum());
		}

		setStepId(logSendJson);

		// 送信データ暗号化
		sKy	= UnityEngine.PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);	// 送信データの暗号に使用するキー
		// The printed JSON is encrypted with the key stored in PlayerPrefs under NETWORKHASH,
		// falling back to DEFAULTNHASH, and the shared sIV128.
		encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, logSendJson.print());
	}

	/// <summary>
	/// クイズログデータ作成
	/// </summary>
	/// <returns>クイズログデータ(JSON)</returns>
	protected JSONObject createQuizLogDataJson(QuizLogData quizLogData)
	{
		// The keys "z", "zy" and "gn" match the POSTDATA_QUIZID, POSTDATA_QUIZTYPE and
		// POSTDATA_GENRE constants.
		JSONObject quizLogDataJson = new JSONObject(JSONObject.Type.OBJECT);
		quizLogDataJson.AddField("i", quizLogData.userId);
		quizLogDataJson.AddField("z", quizLogData.quizId);
		quizLogDataJson.AddField("zy", quizLogData.quizType);
		quizLogDataJson.AddField("gn", quizLogData.genreId);
		quizLogDataJson.AddField("r", quizLogData.result);
		
		return quizLogDataJson;
	}

	protected override void doAction(string rawDecryptedData){
		JSONObject json = decrypt2JSON(rawDecryptedData);
		int apiResult = (int)json.GetField(RESULTDATA).n;
		if(apiResult < 0){
			// A negative result still gets a non-null empty list, so the receiver can iterate it
			// without a null check.
			NetworkRequestManager.GetInstance().recieveAdditionalQuiz(apiResult, new ArrayList());
			return;
		}

		ArrayList ynQuizList = new ArrayList();

		// Yes/Noクイズ
		if(json.HasField("ynQuiz")) {
			// 配列処理
			ArrayList ynQuizArrayList = json.GetField("ynQuiz").list;
			List<YesNoQuizData> resultList = QuestStepAction.MakeYesNoQuizArray(ynQuizArrayList);
			ynQuizList.AddRange(resultList.ToArray());
		}

		// When "ynQuiz" is absent, a non-negative result is reported with an empty list.
		NetworkRequestManager.GetInstance().recieveAdditionalQuiz(apiResult, ynQuizList);
	}

	/// <summary>
	/// ステップID設定
	/// </summary>
	protected void setStepId(JSONObject logSendJson)
	{
		// The step id is shared static state on QuestStepAction, and "stid" is added only when it
		// is positive.
		if (QuestStepAction.stepId > 0)
		{
			logSendJson.AddField("stid", QuestStepAction.stepId);
		}
	}

}
