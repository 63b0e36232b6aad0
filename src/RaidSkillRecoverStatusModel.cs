/// <summary>
/// Serializes a status recovery skill: recovery attribute, amount, status bit flag and recovery
/// type as an int, using the same keys as RaidSkillFullRecoverModel but without its resurrection
/// and attribute flag fields; skill and target types are copied into RaidSkillModel's data before
/// the base chain runs.
/// </summary>
public class RaidSkillRecoverStatusModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillRecoverStatusData data = new RaidSkillRecoverStatusData();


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
		obj.AddField(PKT_K_SS_PARAM_2, data.statusBitFlag);
		int type = (int)data.recoverParamType;
		obj.AddField(PKT_K_SS_PARAM_TYPE, type);

		//スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }

}
