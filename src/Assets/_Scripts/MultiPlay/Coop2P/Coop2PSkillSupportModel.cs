/*
 * Carries a support skill packet consisting only of the SkillData. Serialize embeds it as raid
 * JSON and syncs the skill and target types into the base data. Deserialize rebuilds a fresh
 * SkillData from that JSON.
 */
using System;

/// <summary>
/// co-op2p スキル サポート
/// </summary>
public class Coop2PSkillSupportModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillSupportData data = new Coop2PSkillSupportData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillSupportModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillSupportModel(SkillData skillData) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_SUPPORT;
		data.skillData = skillData;
		
		data.skillType = RaidSkillData.SkillType.Support;
		// The target is cast from the skill's own target field, so the packet's target follows the
		// skill.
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
		
		// Required because this data field hides base.data, which base.Serialize writes from.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}
	
	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillSupportModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillSupportModel();
		var setData = packet.data;

		setData.skillData = new SkillData();
		setData.skillData.json2RaidSkill( obj.GetField(PKT_K_SS_SKILLDATA) );

		setData.Deserialize( obj );

		return packet;
	}
}
