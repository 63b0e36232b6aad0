/*
 * Reads an attack skill result: a SkillData built from "ssdata" and, only when "ssdamage" exists,
 * a new list of damage entries, then the common skill fields through the base class. Without
 * "ssdamage", damages is left as it was. The DMGKEY constants are public and are also used by the
 * support attack parser.
 */
using System.Collections;
using System.Collections.Generic;
using Damage = RaidDamageSimulator.Damage;

public class RaidSkillAttackData : RaidSkillData
{
	public const string		DMGKEY_ATTR		= "a";
	public const string		DMGKEY_DAMAGE	= "b";
	public const string		DMGKEY_ENEMYID	= "c";
	public const string		DMGKEY_TARGETID	= "d";

	public SkillData skillData;
	public List<Damage> damages;
	
	public RaidSkillAttackData()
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
				damage.attr = objDamage.GetInt (DMGKEY_ATTR, 0);
				damage.damage = objDamage.GetInt (DMGKEY_DAMAGE, 0);
				// Key "c" fills partsId and key "d" fills enemyId here.
				damage.partsId = objDamage.GetInt (DMGKEY_ENEMYID, 0);
				damage.enemyId = objDamage.GetInt (DMGKEY_TARGETID, 0);
				damages.Add (damage);
			}
		}
		base.Deserialize( obj );
	}
}
