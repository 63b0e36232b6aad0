/// <summary>
/// Creates a fresh SkillData from "ssdata" before the base class reads the shared skill type,
/// target and enemy id.
/// </summary>
public class RaidSkillPartyATFiledData : RaidSkillData
{
	public SkillData skillData;
	
	public RaidSkillPartyATFiledData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillData	= new SkillData();
		skillData.json2RaidSkill( obj.GetField( "ssdata" ) );
		
		base.Deserialize( obj );
	}
}
