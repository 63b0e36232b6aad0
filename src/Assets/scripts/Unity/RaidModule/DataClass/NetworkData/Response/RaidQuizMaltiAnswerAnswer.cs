// 複数回答クイズの回答
public class RaidQuizMaltiAnswerAnswer : ReceiveDataBase
{
	public static readonly string ANSWER_INDEX = "maidx";
	public static readonly string MEMBER_ID = "mamid";

	public int answerIndex;		// 選んだ回答
	public long memberId;		// 回答したメンバー

	public RaidQuizMaltiAnswerAnswer()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		answerIndex = jsonObj.GetInt( ANSWER_INDEX, 0 );
		memberId = jsonObj.GetLong( MEMBER_ID, 0 );
	}
}
