/// <summary>
/// Reads a full recovery skill result: attribute, value, a SkillType cast from "ssptyp", a status
/// bit flag and two more integers from "ssp3" and "ssp4", each defaulting to zero. A missing
/// "ssptyp" therefore gives SkillType.None, and the base class then reads the shared fields.
/// </summary>
public class RaidSkillFullRecoverData : RaidSkillData
{
	// スキルの対象とする属性を限定するビットフラグ
	public const int FLAG_HEAL_ALL_ATTR = 1;

	public RaidSkillData.SkillType	recoverParamType;
	public int						recoverAttr;
	public int						recoverParam;
	public int						statusBitFlag;
	public int						resurrectParam;
	public int						recoverAttrFlag;

	
	public RaidSkillFullRecoverData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		recoverAttr				= obj.GetInt( "ssattr" , 0 );
		recoverParam			= obj.GetInt( "ssp1"   , 0 );
		recoverParamType		= (RaidSkillData.SkillType)obj.GetInt( "ssptyp", 0 );
		statusBitFlag			= obj.GetInt( "ssp2"   , 0 );
		resurrectParam			= obj.GetInt( "ssp3"   , 0 );
		recoverAttrFlag			= obj.GetInt( "ssp4"   , 0 );

		base.Deserialize( obj );
	}
}
