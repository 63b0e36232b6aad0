/*
 * Builds a time-bomb skill packet. The skill, target enemy indices and damage parameters are set
 * through Initialize instead of a constructor. Serialize writes them with the raid time-bomb field
 * names and passes the object to the base, which adds the skill and target types.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// co-op2p スキル 爆弾魔
/// </summary>
public class Coop2PSkillTimeBomModel : Coop2PSkillModelBase {

	//各種データ
	private Coop2PSkillTimeBomData m_timeBomData = new Coop2PSkillTimeBomData();

	//コンストラクタ
	public Coop2PSkillTimeBomModel(){}

	//初期化
	public void Initialize( SkillData skillData, List<int> targets, int baseDamage, int fixAdditiveDamage, int buffDamageUpRate, int buffDamageUpValue ) {
		// Serialize reads skillData and targets, so Initialize has to run before it.
		PacketDetail = PACKET_TYPE_DETAIL.SS_TIMEBOM;
		m_timeBomData.skillData = skillData;
		m_timeBomData.targets = targets;
		m_timeBomData.baseDamage = baseDamage;
		m_timeBomData.fixAdditiveDamage = fixAdditiveDamage;
		m_timeBomData.buffDamageUpRate = buffDamageUpRate;
		m_timeBomData.buffDamageUpValue = buffDamageUpValue;

		// Written straight to base.data because this class has no hiding data field.
		data.skillType = RaidSkillData.SkillType.TimeBom;
		data.targetType = (SkillData.Target)skillData.target;
	}

	///<summary>
	///json初期化
	///</summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}
		obj.AddField( PKT_K_SS_SKILLDATA, m_timeBomData.skillData.ToRaidJson());
		// Each target gets its own key made of the prefix and its position. For example, targets
		// [4,7] write prefix0=4 and prefix1=7.
		for( int i = 0; i < m_timeBomData.targets.Count; i++ ) {
			int targetIndex = m_timeBomData.targets[i];
			obj.AddField( PKT_C2_ENEMY_INDEX+i.ToString(), targetIndex );
		}
		obj.AddField( RaidSkillTimeBomData.FIELDNAME_BASE_DAMAGE, m_timeBomData.baseDamage );
		obj.AddField( RaidSkillTimeBomData.FIELDNAME_FIX_ADDITIVE_DAMAGE, m_timeBomData.fixAdditiveDamage );
		obj.AddField( RaidSkillTimeBomData.FIELDNAME_BUFF_DAMAGE_UP_RATE, m_timeBomData.buffDamageUpRate );
		obj.AddField( RaidSkillTimeBomData.FIELDNAME_BUFF_DAMAGE_UP_VALUE, m_timeBomData.buffDamageUpValue );
		
		return base.Serialize( obj );
	}
} // Coop2PSkillTimeBomModel
