/// <summary>
/// Reads a status recovery result: attribute, value, a SkillType cast from "ssptyp" and a status
/// bit flag from "ssp2", all defaulting to zero, so a missing "ssptyp" yields SkillType.None; then
/// the base skill fields.
/// </summary>
public class RaidSkillRecoverStatusData : RaidSkillData
{
	public RaidSkillData.SkillType	recoverParamType;
	public int						recoverAttr;
	public int						recoverParam;
	public int						statusBitFlag;
	
	public RaidSkillRecoverStatusData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		recoverAttr				= obj.GetInt( "ssattr" , 0 );
		recoverParam			= obj.GetInt( "ssp1"   , 0 );
		recoverParamType		= (RaidSkillData.SkillType)obj.GetInt( "ssptyp", 0 );
		statusBitFlag			= obj.GetInt( "ssp2"   , 0 );

		base.Deserialize( obj );
	}
}
