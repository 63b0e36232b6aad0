// 開始QTEの同期
public class RaidMemberStartQteData : ReceiveDataBase
{
	public long FromID;		// 送信したメンバー
	public bool isFinish;	// 開始QTEが終わったか

	public RaidMemberStartQteData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		FromID = jsonObj.GetLong( "f", 0 );
		isFinish = true;
	}
}
