/*
 * Reads a support attack result in the same order as RaidSkillAttackData: a SkillData from
 * "ssdata", damage entries only when "ssdamage" exists, then the base skill fields.
 */
using System.Collections;
using System.Collections.Generic;
using Damage = RaidDamageSimulator.Damage;

public class RaidSkillSupportAttackData : RaidSkillData
{
	public SkillData skillData;
	public List<Damage> damages;
	
	public RaidSkillSupportAttackData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		skillData	= new SkillData();
		skillData.json2RaidSkill( obj.GetField( "ssdata" ) );
		if (obj.HasField ("ssdamage")) {
			damages = new List<Damage> ();
			ArrayList arrayList = obj.GetField ("ssdamage").list;
			foreach(JSONObject objDamage in arrayList){
				Damage damage = new Damage();
				damage.attr = objDamage.GetInt (RaidSkillAttackData.DMGKEY_ATTR, 0);
				damage.damage = objDamage.GetInt (RaidSkillAttackData.DMGKEY_DAMAGE, 0);
				// Unlike RaidSkillAttackData, key "c" goes to enemyId here, and partsId keeps
				// whatever new Damage() gives it.
				damage.enemyId = objDamage.GetInt (RaidSkillAttackData.DMGKEY_ENEMYID, 0);
				damages.Add (damage);
			}
		}

		base.Deserialize( obj );
	}
}
