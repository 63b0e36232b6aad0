// クイズの回答
public class RaidMemberAnswerData : ReceiveDataBase
{
	public static readonly string PACKET_ANSWER_QUIZ_NO = "qn";
	public static readonly string PACKET_ANSWER_TIME = "anst";
	public static readonly string PACKET_ANSWER_CUR_PT = "acp";

	public int answerNo;		// 回答番号
	public int quizNo;			// 問題NO
	public float answerTime;	// 回答にかかった時間
	public int curPt;			// 現在ポイント

	public RaidMemberAnswerData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		answerNo = jsonObj.GetInt( WebSocketBase.PKT_K_ANSWER_NO, 0 );
		quizNo = jsonObj.GetInt( PACKET_ANSWER_QUIZ_NO, 0 );
		answerTime = jsonObj.GetFloat( PACKET_ANSWER_TIME, 0f );
		curPt = jsonObj.GetInt( PACKET_ANSWER_CUR_PT, 0 );
	}
}

// スポットロケーションクイズの回答
public class RaidMemberAnswerData_SpotPictureQuiz : RaidMemberAnswerData
{
	public static readonly string PACKET_ANSWER_POINT_X = "apx";
	public static readonly string PACKET_ANSWER_POINT_Y = "apy";

	public float answerPosX;	// 回答した位置
	public float answerPosY;

	public override void Deserialize( JSONObject jsonObj )
	{
		base.Deserialize( jsonObj );
		answerPosX = jsonObj.GetFloat( PACKET_ANSWER_POINT_X, 0f );
		answerPosY = jsonObj.GetFloat( PACKET_ANSWER_POINT_Y, 0f );
	}
}
