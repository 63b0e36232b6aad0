// メンバーが他のメンバーのログアウトを知らせる
public class RaidLocalLogoutData : ReceiveDataBase
{
	public static readonly string LOGOUT_MEMBER_ID = "lomid";	// ログアウトしたメンバーのID

	public long memberID;

	public RaidLocalLogoutData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		memberID = jsonObj.GetLong( LOGOUT_MEMBER_ID, 0 );
	}
}
