/**
 * クイズの回答
 **/
public class Coop2PMemberAnswerData : Coop2PSocketDataBase
{
	public int answerNo;	// 回答番号
	public int quizNo;		// 問題NO
	public float answerTime;	// 回答にかかった時間
	
	/// <summary>
	/// These key strings are static readonly rather than const, so they resolve at runtime from
	/// this class.
	/// </summary>
	public static readonly string PACKET_ANSWER_QUIZ_NO = "qn";
	public static readonly string PACKET_ANSWER_TIME = "anst";
	public static readonly string PACKET_ANSWER_CUR_PT = "acp";
}
