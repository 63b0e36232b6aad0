// 死亡通知（死亡状態だけでなく、復活状態も送信）
public class RaidDiedData : ReceiveDataBase
{
	public static readonly string DIE_NO = "dno";				// 何回目の死亡か
	public static readonly string RESURRECTION_COUNT = "rcount";	// 復活数カウント

	public int dno;
	public int resurrectionCount;

	public RaidDiedData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		dno = jsonObj.GetInt( DIE_NO, 0 );
		resurrectionCount = jsonObj.GetInt( RESURRECTION_COUNT, 0 );
	}
}
