/// <summary>
/// Fetches the login quiz and reports a LoginQuizData with the result code to
/// NetworkRequestManager. When SECONDARY_RESULTDATA is present, only that field decides failure;
/// otherwise a negative RESULTDATA does. Either failure sends its code with an empty LoginQuizData.
/// On success the quiz is built from "loginQuiz" if that field exists, and otherwise the empty
/// instance is sent.
/// </summary>
public class LoginQuizDataAction : AbstractNetworkAction
{
	public void request2Server()
	{
		this.url = AbstractNetworkAction.HOST + "/loginquiz/get";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		LoginQuizData loginQuizData = new LoginQuizData();
		int result = 0;

		// 一度クイズ回答したらサーバー側でセカンドスルーが発生する。
		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int resltSec = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if (resltSec < 0) {
				NetworkRequestManager.GetInstance().recieveLoginQuizData(resltSec, loginQuizData);
				return;
			}
		} 
		else {
			result = (int)jsonObject.GetField(RESULTDATA).n;
			if (result < 0) {
				NetworkRequestManager.GetInstance().recieveLoginQuizData(result, loginQuizData);
				return;
			}
		}

		result = (int)jsonObject.GetField(RESULTDATA).n;

		// クイズデータ
		if(jsonObject.HasField("loginQuiz")) {
			loginQuizData = new LoginQuizData(jsonObject.GetField("loginQuiz"));
		}

		NetworkRequestManager.GetInstance().recieveLoginQuizData(result, loginQuizData);
	}
}
