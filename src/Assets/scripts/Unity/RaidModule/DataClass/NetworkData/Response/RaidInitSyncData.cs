// 初期同期データ
public class RaidInitSyncData : ReceiveDataBase
{
	public int enemyHP;			// 敵HP
	public int enemyAilment;	// 敵状態異常
	public int raidQuizNo;		// レイドクイズ番号
	public int raidQuizGauge;	// レイドクイズゲージ

	public RaidInitSyncData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		enemyHP = jsonObj.GetInt( WebSocketBase.PKT_K_ENEMY_HP, 0 );
		enemyAilment = jsonObj.GetInt( WebSocketBase.PKT_K_ENEMY_AILMENT, 0 );
		raidQuizNo = jsonObj.GetInt( WebSocketBase.PKT_K_RAID_QUIZ_NO, 0 );
		raidQuizGauge = jsonObj.GetInt( WebSocketBase.PKT_K_RAID_QUIZ_GAUGE, 0 );
	}
}
