/// <summary>
/// Reads the recovery attribute from "ssattr" and the amount from "ssp1", defaulting to zero, then
/// the base skill fields.
/// </summary>
public class RaidSkillRecoverData : RaidSkillData
{
	public int recoverAttr;
	public int recoverParam;
	
	public RaidSkillRecoverData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		recoverAttr  = obj.GetInt( "ssattr" , 0 );
		recoverParam = obj.GetInt( "ssp1"   , 0 );

		base.Deserialize( obj );
	}
}
