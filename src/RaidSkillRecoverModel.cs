/// <summary>
/// Serializes a recovery skill with its attribute and amount under PKT_K_SS_ATTR and
/// PKT_K_SS_PARAM_1, the same keys the full and status recovery models use, then hands skill and
/// target types to RaidSkillModel for the skill header.
/// </summary>
public class RaidSkillRecoverModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillRecoverData data = new RaidSkillRecoverData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //回復情報
        obj.AddField(PKT_K_SS_ATTR, data.recoverAttr);
        obj.AddField(PKT_K_SS_PARAM_1, data.recoverParam);

		//スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }

}
