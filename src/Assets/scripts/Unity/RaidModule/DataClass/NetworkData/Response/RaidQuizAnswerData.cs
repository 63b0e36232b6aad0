// レイドクイズの回答
public class RaidQuizAnswerData : ReceiveDataBase
{
	public int no;			// どのクイズか
	public int collectNum;	// 正解数

	public RaidQuizAnswerData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		no = jsonObj.GetInt( WebSocketBase.PKT_K_RAID_QUIZ_NO, 0 );
		collectNum = jsonObj.GetInt( WebSocketBase.PKT_K_RAID_QUIZ_COLLECT_NUM, 0 );
	}
}
