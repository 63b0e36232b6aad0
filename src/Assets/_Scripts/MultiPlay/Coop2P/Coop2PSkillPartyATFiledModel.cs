/*
 * Carries a party attack-up skill packet. The constructor stores the SkillData and derives the
 * skill and target types from it. Serialize embeds the skill as raid JSON and syncs both types
 * into the base data. Deserialize rebuilds a fresh SkillData from that embedded JSON.
 */
using System;

/// <summary>
/// co-op2p スキル パーティ攻撃倍率アップ
/// </summary>
public class Coop2PSkillPartyATFiledModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillPartyATFiledData data = new Coop2PSkillPartyATFiledData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillPartyATFiledModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillPartyATFiledModel(SkillData skillData, int value=0, int upValue=0) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_PARTYATFILED;
		data.skillData = skillData;
		data.skillType = RaidSkillData.SkillType.PartyATFiled;
		// The target is cast from the skill's own target field, so the packet's target always
		// matches the skill.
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

		// Needed because this data field hides base.data, which base.Serialize reads.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}
	
	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillPartyATFiledModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillPartyATFiledModel();
		var setData = packet.data;

		setData.skillData = new SkillData();
		setData.skillData.json2RaidSkill( obj.GetField(PKT_K_SS_SKILLDATA) );

		setData.Deserialize( obj );

		return packet;
	}
}
