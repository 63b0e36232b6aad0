// YesNo系クイズ(QTE)の回答
public class RaidQuizYesNoData : ReceiveDataBase
{
	public static readonly string MEMBER_ID = "ynmid";
	public static readonly string CORRECT_PARAM = "ynprm";
	public static readonly string IS_CORRECT = "yncrt";
	public static readonly string FINISH_FLAG = "ynfin";

	public long memberId;		// 回答したメンバー
	public int correctParam;	// 回答の値
	public int isCorrect;		// 正解なら1
	public int finishFlag;		// 最終回答なら1

	public RaidQuizYesNoData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		memberId = jsonObj.GetLong( MEMBER_ID, 0 );
		correctParam = jsonObj.GetInt( CORRECT_PARAM, 0 );
		isCorrect = jsonObj.GetInt( IS_CORRECT, 0 );
		finishFlag = jsonObj.GetInt( FINISH_FLAG, 0 );
	}
}
