/// <summary>
/// Holds one player's quiz answer: the chosen answer number, the quiz number and the answer time,
/// defaulting to -1, -1 and 20; the two-argument constructor leaves the quiz number at -1.
/// </summary>
public class Coop2PAnswerData
{
	public int answerNo	= -1;
	public int answerQuizNo = -1;	//自タイムアウトした際に使用
	public float answerTime = 20;

	public Coop2PAnswerData()
	{
		answerNo = -1;
		answerQuizNo = -1;
		answerTime = 20;
	}

	public Coop2PAnswerData(int _no, int _quizNo, float _time)
	{
		answerNo = _no;
		answerQuizNo = _quizNo;
		answerTime = _time;
	}

	public Coop2PAnswerData(int _no, float _time)
	{
		answerNo = _no;
		answerTime = _time;
		answerQuizNo = -1;
	}
}
