/*
 * Holds the skill and the per-enemy damage list of a 2P attack skill. Deserialize builds the
 * SkillData from the ssdata field and reads the optional ssdamage array into Damage entries keyed
 * by single letters. It then lets the base class read its own fields from the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class Coop2PSkillAttackData : Coop2PSkillDataBase
{
    public const string DMGKEY_ATTR = "a";
    public const string DMGKEY_DAMAGE = "b";
    public const string DMGKEY_ENEMYID = "c";
    public const string DMGKEY_ENEMYUID = "d";
    public SkillData skillData;
    public List<Coop2PDamageSimulator.Damage> damages;

    public override void Deserialize(JSONObject obj)
    {
        this.skillData = new SkillData();
        this.skillData.json2RaidSkill(obj.GetField("ssdata"));
        // Without ssdamage the damages list is left untouched, so on a fresh instance it stays
        // null.
        if (obj.HasField("ssdamage"))
        {
            this.damages = new List<Coop2PDamageSimulator.Damage>();
            ArrayList values = obj.GetField("ssdamage").list;
            for (int i = 0; i < values.Count; i++)
            {
                Coop2PDamageSimulator.Damage damage = new Coop2PDamageSimulator.Damage();
                damage.attr = ((JSONObject)values[i]).GetInt(DMGKEY_ATTR, 0);
                damage.damage = ((JSONObject)values[i]).GetInt(DMGKEY_DAMAGE, 0);
                // Key c fills index and key d fills enemyId; any missing key gives 0.
                damage.index = ((JSONObject)values[i]).GetInt(DMGKEY_ENEMYID, 0);
                damage.enemyId = ((JSONObject)values[i]).GetInt(DMGKEY_ENEMYUID, 0);
                this.damages.Add(damage);
            }
        }
        base.Deserialize(obj);
    }
}
