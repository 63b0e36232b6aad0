/// <summary>
/// プレイヤー対戦の自己ベスト (pvnMatching の "bestScore")
/// </summary>
public class PvnBestScoreData : AbstractData
{
	public int turn;
	public string quizTime = string.Empty;		// 解答時間 (バトルは'|'、問題は','区切り)

	public override void json2Data(JSONObject jsonObject)
	{
		turn = getJsonIntField(jsonObject, "turn", 0);
		quizTime = getJsonStrField(jsonObject, "quizTime");
	}

	public override bool validateData()
	{
		return true;
	}
}
