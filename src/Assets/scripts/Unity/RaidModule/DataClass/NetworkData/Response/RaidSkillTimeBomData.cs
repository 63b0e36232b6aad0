/// <summary>
/// Reads a time bomb skill result: a SkillData built from "ssdata", then a base damage, a fixed
/// additive damage, and a buff damage rate and value. Each uses a key from the static field names
/// below and defaults to zero. The base class then reads the skill type, target type and enemy id.
/// </summary>
public class RaidSkillTimeBomData : RaidSkillData
{
	public SkillData skillData;
	public int baseDamage;
	public int fixAdditiveDamage;
	public int buffDamageUpRate;
	public int buffDamageUpValue;
	
	public static readonly string FIELDNAME_BASE_DAMAGE = "bd";
	public static readonly string FIELDNAME_FIX_ADDITIVE_DAMAGE = "ad";
	public static readonly string FIELDNAME_BUFF_DAMAGE_UP_RATE = "bdur";
	public static readonly string FIELDNAME_BUFF_DAMAGE_UP_VALUE = "bduv";

	public RaidSkillTimeBomData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		skillData = new SkillData();
		skillData.json2RaidSkill( jsonObj.GetField( "ssdata" ) );
		baseDamage = jsonObj.GetInt( FIELDNAME_BASE_DAMAGE, 0 );
		fixAdditiveDamage = jsonObj.GetInt( FIELDNAME_FIX_ADDITIVE_DAMAGE, 0 );
		buffDamageUpRate = jsonObj.GetInt( FIELDNAME_BUFF_DAMAGE_UP_RATE, 0 );
		buffDamageUpValue = jsonObj.GetInt( FIELDNAME_BUFF_DAMAGE_UP_VALUE, 0 );
		
		base.Deserialize( jsonObj );
	}
}
