/// <summary>
/// Carries the joining player's login time and whether they are logged in.
/// </summary>
public class Coop2PLoginData : Coop2PSocketDataBase
{
	// ルームに参加したプレイヤーのログイン時間
	public long loginTime;

	/// <summary>
	/// ログイン中かどうか
	/// </summary>
	public bool IsLogin { set; get; }
}
