/// <summary>
/// Changes the account secret question. A non-negative result is forwarded as is. A negative one is
/// replaced by the secondary result code when present, so -1 with a secondary -3 forwards -3, and
/// -1 alone forwards -1.
/// </summary>
public class ChangeQuizAccountQuestionAction : AbstractNetworkAction
{
	public ChangeQuizAccountQuestionAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/advanced/changesecretquestion";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		int			resultData = (int)jsonObject.GetField (RESULTDATA).n;

		// 正常なら、以後処理せず終了
		if (0 <= resultData) {
			NetworkRequestManager.GetInstance().recieveChangeQuizAccount (resultData);
			return;
		}//end if

		// エラー時の処理
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
			// 通信マネージャに通知
			NetworkRequestManager.GetInstance().recieveChangeQuizAccount (result2);
		} else {
			NetworkRequestManager.GetInstance().recieveChangeQuizAccount (resultData);
		}//end if
		
	}
}
