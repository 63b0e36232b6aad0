/*
 * Time-bomb skill data read from a 2P packet. Deserialize builds the SkillData, collects numbered
 * targets and reads four damage values under RaidSkillTimeBomData's key names. It then lets the
 * base class read its own fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PSkillTimeBomData : Coop2PSkillDataBase
{
    public SkillData skillData;
    public int baseDamage;
    public int fixAdditiveDamage;
    public int buffDamageUpRate;
    public int buffDamageUpValue;
    public List<int> targets = new List<int>();

    public override void Deserialize(JSONObject obj)
    {
        this.skillData = new SkillData();
        this.skillData.json2RaidSkill(obj.GetField("ssdata"));
        int i = 0;
        // Reads c2ei0, c2ei1 and so on until a key is missing or null. With c2ei0 and c2ei1
        // present it adds two targets and stops at c2ei2. Targets are appended, so a second call
        // on the same instance adds to the list.
        while (true)
        {
            JSONObject target = obj.GetField("c2ei" + i);
            if (target == null || target.type == JSONObject.Type.NULL) break;
            this.targets.Add((int)target.n);
            i++;
        }
        this.baseDamage = obj.GetInt(RaidSkillTimeBomData.FIELDNAME_BASE_DAMAGE, 0);
        this.fixAdditiveDamage = obj.GetInt(RaidSkillTimeBomData.FIELDNAME_FIX_ADDITIVE_DAMAGE, 0);
        this.buffDamageUpRate = obj.GetInt(RaidSkillTimeBomData.FIELDNAME_BUFF_DAMAGE_UP_RATE, 0);
        this.buffDamageUpValue = obj.GetInt(RaidSkillTimeBomData.FIELDNAME_BUFF_DAMAGE_UP_VALUE, 0);
        base.Deserialize(obj);
    }
}
