/*
 * Packs an attack skill's data and its per-enemy damage entries into a JSON packet and rebuilds
 * the model from one. The parameterised constructor copies each incoming attack record into a
 * simulator damage entry. Serialize writes the skill data and damages, copies the skill and target
 * type into the base data, and then hands the object to the base class. Deserialize reads the same
 * keys back and then lets the data object read its own fields from the whole JSON object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Coop2PSkillAttackModel : Coop2PSkillModelBase
{
	public Coop2PSkillAttackData data = new Coop2PSkillAttackData();

	public Coop2PSkillAttackModel() {

	}

	/// <summary>
	/// Sets the packet kind to an attack and fixes the skill type to Attack, whatever the skill
	/// data holds.
	/// </summary>
	public Coop2PSkillAttackModel( SkillData skillData, List<Coop2PAttackData> damages ) {
		this.PacketDetail = PACKET_TYPE_DETAIL.SS_ATTACK;

		this.data.skillData = skillData;
		this.data.damages = new List<Coop2PDamageSimulator.Damage>();
		foreach ( var dmg in damages )
		{
			Coop2PDamageSimulator.Damage d = new Coop2PDamageSimulator.Damage();
			d.attr = dmg.attr;
			d.damage = dmg.damage;
			d.index = dmg.index;
			d.enemyId = dmg.enemy_id;
			this.data.damages.Add( d );
		}

		this.data.skillType = RaidSkillData.SkillType.Attack;
		this.data.targetType = ( SkillData.Target )skillData.target;
	}

	public override string Serialize( JSONObject obj = null ) {

		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}
		
		obj.AddField( PKT_K_SS_SKILLDATA, this.data.skillData.ToRaidJson() );
		
		JSONObject objs = new JSONObject( JSONObject.Type.OBJECT );
		foreach ( var dmg in this.data.damages ) {
			objs.Add( this.SerializeDamage( dmg ) );
		}
		obj.AddField ( PKT_K_SS_DAMAGE, objs );

		// These are copied just before base.Serialize so that the base data it receives carries
		// this model's skill and target type.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;
		
		return base.Serialize( obj );
	}

	private JSONObject SerializeDamage( Coop2PDamageSimulator.Damage _dmg ) {
		JSONObject jsonObj = new JSONObject( JSONObject.Type.OBJECT );
		// The single-letter keys a to d must stay in step with the reads in Deserialize, which
		// fall back to 0 for any key that is missing.
		jsonObj.AddField( "a", _dmg.attr );
		jsonObj.AddField( "b", _dmg.damage );
		jsonObj.AddField( "c", _dmg.index );
		jsonObj.AddField( "d", _dmg.enemyId );
		return jsonObj;
	}

	public static Coop2PSkillAttackModel Deserialize(JSONObject jsonObj)
	{

		Coop2PSkillAttackModel model = new Coop2PSkillAttackModel();
		Coop2PSkillAttackData dat = model.data;
		
		dat.skillData = new SkillData();
		dat.skillData.json2RaidSkill( jsonObj.GetField( PKT_K_SS_SKILLDATA ) );
		if ( jsonObj.HasField( PKT_K_SS_DAMAGE ) )
		{
			dat.damages = new List<Coop2PDamageSimulator.Damage>();
			ArrayList dmgs = jsonObj.GetField( PKT_K_SS_DAMAGE ).list;
			foreach ( JSONObject dmgObj in dmgs ) {
				Coop2PDamageSimulator.Damage dmg = new Coop2PDamageSimulator.Damage();
				dmg.attr = dmgObj.GetInt( "a", 0 );
				dmg.damage = dmgObj.GetInt( "b", 0 );
				dmg.index = dmgObj.GetInt( "c", 0 );
				dmg.enemyId = dmgObj.GetInt( "d", 0 );
				dat.damages.Add( dmg );
			}
		}
		
		dat.Deserialize( jsonObj );

		return model;
	}
}
