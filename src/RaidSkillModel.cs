/// <summary>
/// Writes the skill header for the skill packet models, skill type and target type as ints plus the
/// enemy id, from its own data field; subclasses hide that field with their own and copy values
/// into it before calling this.
/// </summary>
public class RaidSkillModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillData data = new RaidSkillData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
	        obj = new JSONObject(JSONObject.Type.OBJECT);
        }

		int skillType = (int)data.skillType;
		obj.AddField(PKT_K_SS_TYPE, skillType);
		int targetType = (int)data.targetType;
		obj.AddField(PKT_K_SS_TARGET_TYPE, targetType);
		obj.AddField(PKT_K_SS_ENEMY_ID, data.enemyId);

        return base.Serialize(obj);
    }

}
