// メンバーのログイン状態
public class RaidLoginStatusData : ReceiveDataBase
{
	public long loginTime;		// ルームに参加したプレイヤーのログイン時間

	public RaidLoginStatusData()
	{
	}

	/// <summary>
	/// ログイン中かどうか
	/// </summary>
	public bool IsLogin { get; set; }

	public override void Deserialize( JSONObject jsonObj )
	{
		IsLogin = jsonObj.GetInt( WebSocketBase.PKT_K_LOGIN_STATUS, 0 ) != 0;
		loginTime = jsonObj.GetLong( WebSocketBase.PKT_K_LOGIN_TIME, 0 );
	}
}
