// フィールドスキル
public class RaidSkillFieldBuffData : RaidSkillData
{
	public SkillData skillData;
	public int FLDAttackValue;
	public int FLDAttackUpValue;
	public Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
	public long userCardID;

	public RaidSkillFieldBuffData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillData = new SkillData();
		skillData.json2RaidSkill( obj.GetField( "ssdata" ) );
		FLDAttackValue = obj.GetInt( "fav", 0 );
		FLDAttackUpValue = obj.GetInt( "fauv", 0 );
		damageUpParam.damageUpRate = obj.GetInt( "faar", 0 );
		damageUpParam.damageUpValue = obj.GetInt( "faav", 0 );
		userCardID = obj.GetLong( "ucid", -1 );
		base.Deserialize( obj );
	}
}
