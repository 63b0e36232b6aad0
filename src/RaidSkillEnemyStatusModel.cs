/// <summary>
/// Serializes an enemy status skill: skill type, target type and enemy id are copied into
/// RaidSkillModel's data, which writes them as the skill header, and the skill data's raid JSON is
/// added; it is the only skill model here that copies enemyId.
/// </summary>
public class RaidSkillEnemyStatusModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillEnemyStatusData data = new RaidSkillEnemyStatusData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
	        obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;
		base.data.enemyId = data.enemyId;

        //スキルデータ
        obj.AddField(PKT_K_SS_SKILLDATA, data.skillData.ToRaidJson());

        return base.Serialize(obj);
    }

}
