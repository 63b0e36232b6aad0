public class RaidSkillData : ReceiveDataBase
{
	public enum SkillType
	{
		None,				// 無し
		RecoverPercent,		// HP回復( % )
		RecoverValue,		// HP回復( 数値 )
		Support,			// 支援
		Attack,				// 攻撃
		EnemyStatus,		// 敵ステータス
		Answer,				// 答え表示
		RecoverStatus,		// 状態回復
		PartyATFiled,		// 自動攻撃フィールド状態変更( 部隊全体に変色付与 )
		ExtendASInvokeTime,	// 自動攻撃延長
		SpecialPanel,		// スペシャルパネル
		FullRecover,		// クイズフルHP回復
		SupportAttack,		// 支援攻撃
		FieldBuff,			// 全員に再生攻撃(ステ&クイズ回復)
		TimeBom,			// 時限爆弾
		Max
	}

	public SkillType	skillType;
	public SkillData.Target targetType; 
	public int			enemyId;
	public RaidSkillData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillType	= (SkillType)obj.GetInt( "sst", 0 );
		targetType  = (SkillData.Target)obj.GetInt( "sstt", -1 );
		enemyId		= obj.GetInt( "ssemid", 0 );
	}
}
