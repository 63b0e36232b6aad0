/*
 * Requests the beginner mission completion reward and passes the result code, header text and
 * message text to NetworkRequestManager.
 */
using UnityEngine;


/// <summary> アクション </summary>
public class BeginnerMissionCompRewardAction : AbstractNetworkAction
{
	/// <summary>response用</summary>
	private readonly string HEADER_TEXT = "headerTitle";
	/// <summary>response用</summary>
	private readonly string MESSAGE_TEXT = "message";



	/// <summary> 初心者ミッション 達成報酬 データ取得 実行 </summary>
	public void request2Server()
	{
		this.url = HOST + "/mission/get-beginners-reward";
		this.openConnection();
	}



	/// <summary> このアクションを実行したときのレスポンス時に実行される </summary>
	/// <param name="jsonObject">レスポンスのjsonデータ</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultStatus = (int)jsonObject.GetField(RESULTDATA).n;
		if (resultStatus < 0)
		{
			// On failure the manager gets empty strings rather than null.
			NetworkRequestManager.GetInstance().RecieveBeginnerMissionCompRewardData(resultStatus, string.Empty, string.Empty);
		}
		else
		{
			// Missing fields default to empty strings, and JSON unicode escapes are converted
			// before use.
			string headerText = AbstractData.convertJSONUnicode2UTF8(jsonObject.GetString(HEADER_TEXT, string.Empty));
			string messageText = AbstractData.convertJSONUnicode2UTF8(jsonObject.GetString(MESSAGE_TEXT, string.Empty));
			// Line-break codes are localised in the message only; the header is passed through as
			// decoded.
			messageText = Utils.ReplaceReturnCodeToLocal(messageText);
			NetworkRequestManager.GetInstance().RecieveBeginnerMissionCompRewardData(resultStatus, headerText, messageText);
		}
	}
}
