/// <summary>
/// Reads a login quiz result: the state from the top-level object and the correct answer total from
/// its nested loginQuizResult object, defaulting to 0; validateData accepts all.
/// </summary>
public class LoginQuizResultData : AbstractData {
	public enum State
	{
		None	= 0,	//ストーリーが読まれていない
		Before	= 1,	//ストーリー読んで答え前
		After	= 2,	//ストーリー読んで回答後
		Max		= 3,	//終端用のダミー
	}

	public State state;
	public int	 m_correctAnswerTotal;

	public LoginQuizResultData()
	{

	}

	public LoginQuizResultData(JSONObject src)
	{
		var j = src.GetField("loginQuizResult");
		state = (State)src.GetInt("state", 0);
		m_correctAnswerTotal = getJsonIntField(j, "correctAnswerTotal", 0);
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
