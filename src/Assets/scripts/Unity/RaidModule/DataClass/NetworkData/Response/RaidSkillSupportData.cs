/// <summary>
/// Builds a SkillData from the nested "ssdata" object, then reads the shared skill fields.
/// </summary>
public class RaidSkillSupportData : RaidSkillData
{
	public SkillData skillData;
	
	public RaidSkillSupportData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillData	= new SkillData();
		skillData.json2RaidSkill( obj.GetField( "ssdata" ) );
		
		base.Deserialize( obj );
	}
}
