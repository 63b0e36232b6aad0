/*
 * Carries a support-attack skill packet with the estimated damages. The constructor converts
 * Coop2PAttackData entries into simulator Damage records. Serialize embeds the skill as raid JSON
 * plus one small object per damage, then syncs the types to the base data. Deserialize rebuilds
 * the SkillData and the damage list from the same keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// co-op2p スキル サポート攻撃
/// </summary>
public class Coop2PSkillSupportAttackModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillSupportAttackData data = new Coop2PSkillSupportAttackData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillSupportAttackModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillSupportAttackModel(SkillData skillData, List<Coop2PAttackData> damages) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_SUPPORT_ATTACK;
		data.skillData = skillData;
		//推定ダメージ算出
		data.damages = new List<Coop2PDamageSimulator.Damage>();
		// Copies only attr, damage, index and enemy_id, so other fields of the attack data are not
		// sent.
		foreach(Coop2PAttackData atkData in damages) {
			Coop2PDamageSimulator.Damage dmg = new Coop2PDamageSimulator.Damage();
			dmg.attr = atkData.attr;
			dmg.damage = atkData.damage;
			dmg.index = atkData.index;
			dmg.enemyId = atkData.enemy_id;
			data.damages.Add( dmg );
		}
		
		data.skillType = RaidSkillData.SkillType.SupportAttack;
		data.targetType = (SkillData.Target)skillData.target;
	}

	///<summary>
	///json初期化
	///</summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( PKT_K_SS_SKILLDATA, data.skillData.ToRaidJson() );
		
		// Damages are appended in list order and Deserialize reads them back through the
		// container's list, so order survives the round trip.
		var damages = new JSONObject( JSONObject.Type.OBJECT );
		foreach( Coop2PDamageSimulator.Damage dmg in data.damages ) {
			damages.Add( SerializeDamage(dmg) );
		}
		obj.AddField( PKT_K_SS_DAMAGE, damages );

		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}

	/// <summary>
	/// The keys a to d carry attr, damage, index and enemyId. Deserialize reads the same letters
	/// and defaults each to 0.
	/// </summary>
	private JSONObject SerializeDamage( Coop2PDamageSimulator.Damage _dmg ) {
		JSONObject jsonData = new JSONObject();
		jsonData.AddField( "a", _dmg.attr );
		jsonData.AddField( "b", _dmg.damage );
		jsonData.AddField( "c", _dmg.index );
		jsonData.AddField( "d", _dmg.enemyId );
		return jsonData;
	}
	
	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillSupportAttackModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillSupportAttackModel();
		var setData = packet.data;

		setData.skillData = new SkillData();
		setData.skillData.json2RaidSkill( obj.GetField(PKT_K_SS_SKILLDATA) );
		
		//推定ダメージ
		if (obj.HasField(PKT_K_SS_DAMAGE)) {
			setData.damages = new List<Coop2PDamageSimulator.Damage>();
			ArrayList damageList = obj.GetField( PKT_K_SS_DAMAGE ).list;
			foreach( JSONObject data in damageList ) {
				var dmg = new Coop2PDamageSimulator.Damage();
				dmg.attr = data.GetInt("a", 0);
				dmg.damage = data.GetInt("b", 0);
				dmg.index = data.GetInt("c", 0);
				dmg.enemyId = data.GetInt("d", 0);
				setData.damages.Add( dmg );
			}
		}

		setData.Deserialize( obj );

		return packet;
	}
}
