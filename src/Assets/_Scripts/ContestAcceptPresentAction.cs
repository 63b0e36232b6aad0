/// <summary>
/// 投票に対するお祝い品受け取りアクション
/// </summary>
public class ContestAcceptPresentAction : AbstractNetworkAction
{
	/// <summary>
	/// 投票のinitData.jsonに定義されているID
	/// </summary>
	public static string CONTEST_ID = "contestId";

	/// <summary>
	/// お祝い品を受け取るためのURL
	/// </summary>
	public void Request2Server()
	{
		url = DataRequestAction.HOST + "/contest/get-present";
		openConnection();
	}
	
	/// <summary>
	/// レスポンスに対する振る舞い
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		NetworkRequestManager.GetInstance().VoteAcceptPresentResponce(resultData);
	}
}
