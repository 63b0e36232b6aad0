/// <summary>
/// Serializes a full recovery skill: recovery attribute and amount, the status bit flag, the
/// recovery type as an int, the revived member's ID and the recovery attribute flag go under the
/// PARAM keys, then skill and target types are copied into RaidSkillModel's data before the base
/// chain adds its header.
/// </summary>
public class RaidSkillFullRecoverModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillFullRecoverData data = new RaidSkillFullRecoverData();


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

		//状態異常（レイドでは「ブレイク状態」のBitFlagのみ）
		obj.AddField(PKT_K_SS_PARAM_2, data.statusBitFlag);

		//状態異常タイプ
		int type = (int)data.recoverParamType;
		obj.AddField(PKT_K_SS_PARAM_TYPE, type);

		//蘇生：蘇生したメンバーのID
		obj.AddField(PKT_K_SS_PARAM_3, data.resurrectParam);

		//回復属性
		obj.AddField(PKT_K_SS_PARAM_4, data.recoverAttrFlag);

		//スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }

}
