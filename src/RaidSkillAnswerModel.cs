// 攻撃スキル未対象
public class RaidSkillAnswerModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillAnswerData data = new RaidSkillAnswerData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

		// WA, WC, AIにて使用するIndexのリスト
		JSONObject usedIndexData = new JSONObject(JSONObject.Type.ARRAY);
		// Indexes are appended to a JSON array in the order of data.removeIndexes; an empty list
		// still writes the key with an empty array.
		foreach (int index in data.removeIndexes)
		{
			usedIndexData.AddField(index);
		}
		obj.AddField(PKT_K_SS_REMOVE_INDEXES, usedIndexData);

		// ストロングAIのタイプ
		obj.AddField(PKT_K_SS_ATTR, data.attr);

		// スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		// These copies must happen before base.Serialize, because RaidSkillModel writes the skill
		// and target types from its own data field, not from this one.
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }

}
