// スタンプシャウト
public class NewShoutData : ReceiveDataBase
{
	public enum ShoutType
	{
		RAID_ROOM = ShoutChoice.SHOUT_TYPE.COMMON_SHOUT,	// 討伐ルームで送るスタンプ
	}

	public int shoutID;		// スタンプID
	public int shoutType;	// スタンプの種類

	public NewShoutData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		shoutID = jsonObj.GetInt( WebSocketBase.PKT_K_NEW_SHOUT_ID, 0 );
		shoutType = jsonObj.GetInt( WebSocketBase.PKT_K_NEW_SHOUT_TYPE, 0 );
	}
}
