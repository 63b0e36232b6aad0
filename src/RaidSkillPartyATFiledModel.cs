/// <summary>
/// Serializes a party skill by adding the skill data's raid JSON, then copies skill and target
/// types into RaidSkillModel's data so the base chain writes them with the common envelope.
/// </summary>
public class RaidSkillPartyATFiledModel : RaidSkillModel
{
    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillPartyATFiledData data = new RaidSkillPartyATFiledData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //スキルデータ
        obj.AddField(PKT_K_SS_SKILLDATA, data.skillData.ToRaidJson());

		//スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }
}
