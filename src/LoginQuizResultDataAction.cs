/// <summary>
/// Sends the player's login-quiz answer as the query parameters correct, quizid and select, then
/// reports a LoginQuizResultData to NetworkRequestManager. Failure follows the same rule as the
/// quiz fetch: a negative SECONDARY_RESULTDATA decides when that field exists, otherwise a negative
/// RESULTDATA, and a blank LoginQuizResultData is sent. On success the whole reply goes to the
/// LoginQuizResultData constructor.
/// </summary>
public class LoginQuizResultDataAction : AbstractNetworkAction
{
	public void request2Server(LoginQuizData.ResultRequestParam requestParam)
	{
		this.url = AbstractNetworkAction.HOST + string.Format("/loginquiz/result?correct={0}&quizid={1}&select={2}",requestParam.IsCorrect, requestParam.QuizId, requestParam.SelectID);
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		LoginQuizResultData resultData = null;
		int result = 0;

		// 一度クイズ回答したらサーバー側でセカンドスルーが発生する。
		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int resltSec = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if (resltSec < 0) {
				NetworkRequestManager.GetInstance().recieveLoginQuizResultData(resltSec, new LoginQuizResultData());
				return;
			}
		} 
		else {
			result = (int)jsonObject.GetField(RESULTDATA).n;
			if (result < 0) {
				NetworkRequestManager.GetInstance().recieveLoginQuizResultData(result, new LoginQuizResultData());
				return;
			}
		}

		result = (int)jsonObject.GetField (RESULTDATA).n;

		// クイズ報酬だし
		resultData = new LoginQuizResultData(jsonObject);

		NetworkRequestManager.GetInstance().recieveLoginQuizResultData(result, resultData);
	}
}
