// プレイヤーへのダメージ判定
public class RaidDamagedData : ReceiveDataBase
{
	public bool IsDead { get; set; }

	public RaidDamagedData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		IsDead = jsonObj.GetBool( WebSocketBase.PKT_K_IS_DEAD, false );
	}
}
