/// <summary>
/// Builds a SkillData from the "ssdata" field, then lets the base class read the common skill
/// fields.
/// </summary>
public class RaidSkillEnemyStatusData : RaidSkillData
{
	public SkillData skillData;
	
	public RaidSkillEnemyStatusData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillData	= new SkillData();
		skillData.json2RaidSkill( obj.GetField( "ssdata" ) );
		
		base.Deserialize( obj );
	}
}
