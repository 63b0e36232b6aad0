// 攻撃終了の同期
public class RaidMemberAttackFinishData : ReceiveDataBase
{
	public static readonly string DEAD_CARD_NUM = "dcn";

	public long FromID;			// 送信したメンバー
	public bool isFinish;		// 攻撃が終わったか
	public float allHpRatio;	// 全体のHPの割合
	public int deadCardNum;		// 戦闘不能のカード数

	public RaidMemberAttackFinishData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		FromID = jsonObj.GetLong( "f", 0 );
		isFinish = true;
		allHpRatio = jsonObj.GetFloat( WebSocketBase.PKT_K_MEMBER_ALL_HP_RATIO, 1.0f );
		deadCardNum = jsonObj.GetInt( DEAD_CARD_NUM, 0 );
	}
}
