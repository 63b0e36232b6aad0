// チームメイト情報
public class RaidMemberInfoData : ReceiveDataBase
{
	public static readonly string IS_SYNC_DIED_INFO = "sdi";	// 死亡情報を同期するか

	public float allHpRatio;		// 全体のHPの割合
	public bool isSyncDiedInfo;
	public bool isDied;				// 死んだかどうか
	public int resurrectionCount;	// 復活数カウント

	public RaidMemberInfoData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		allHpRatio = jsonObj.GetFloat( WebSocketBase.PKT_K_MEMBER_ALL_HP_RATIO, 0f );
		isSyncDiedInfo = jsonObj.GetBool( IS_SYNC_DIED_INFO, false );
		isDied = jsonObj.GetBool( RaidTurnEndData.RAID_IS_DIED, false );
		resurrectionCount = jsonObj.GetInt( RaidDiedData.RESURRECTION_COUNT, 0 );
	}
}
