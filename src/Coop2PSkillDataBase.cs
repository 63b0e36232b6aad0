/// <summary>
/// Empty subclass of RaidSkillData, used as the shared base of the 2P skill data types.
/// </summary>
public class Coop2PSkillDataBase : RaidSkillData
{
}
