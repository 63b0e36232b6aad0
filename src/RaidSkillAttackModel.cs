/// <summary>
/// Serializes an attack skill: the skill data's raid JSON and each precomputed damage entry are
/// written, skill and target types are copied into RaidSkillModel's data, and the chain through
/// RaidSkillModel and RaidModelBase adds the skill header and envelope.
/// </summary>
public class RaidSkillAttackModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillAttackData data = new RaidSkillAttackData();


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

		//ダメージ計算済み情報
		JSONObject damagesJSON = new JSONObject(JSONObject.Type.OBJECT);
		foreach (RaidDamageSimulator.Damage dmg in data.damages)
		{
			damagesJSON.Add(SerializeDamage(dmg));
		}
		obj.AddField(PKT_K_SS_DAMAGE, damagesJSON);

		//スキルタイプ, 対象モード, 敵のID
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }

	/// <summary>
	/// Writes one damage result as a small object with keys a to d; being nested, these do not
	/// collide with the top-level header keys c and d.
	/// </summary>
	private JSONObject SerializeDamage(RaidDamageSimulator.Damage _dmg)
	{
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		jsonObj.AddField("a", _dmg.attr);		// atrribute
		jsonObj.AddField("b", _dmg.damage);		// damage
		jsonObj.AddField("c", _dmg.partsId);	// parts id
		jsonObj.AddField("d", _dmg.enemyId);	// enemy id
		return jsonObj;
	}
}
