/*
 * Carries an all-party recover skill packet made of an attribute and a recover value. Serialize
 * writes both fields, syncs the skill and target types into the base data, and lets the base add
 * them. Deserialize reads the two values back, defaulting each to 0.
 */
using System;

/// <summary>
/// co-op2p スキル 味方全体回復
/// </summary>
public class Coop2PSkillRecoverModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillRecoverData data = new Coop2PSkillRecoverData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillRecoverModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillRecoverModel( RaidSkillData.SkillType type, int attr, int val, SkillData.Target _target ) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_RECOVER;
		data.recoverAttr = attr;
		data.recoverParam = val;
		// Unlike the full-recover and status-recover models, the skill type comes from the caller
		// instead of being fixed.
		data.skillType = type;
		data.targetType = _target;
	}

	///<summary>
	///json初期化
	///<summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( PKT_K_SS_ATTR, data.recoverAttr );
		obj.AddField( PKT_K_SS_PARAM_1, data.recoverParam );
		// The subclass data hides base.data, so both types must be copied before base.Serialize.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;
	
		return base.Serialize( obj );
	}

	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillRecoverModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillRecoverModel();
		var setData = packet.data;

		setData.recoverAttr = obj.GetInt( PKT_K_SS_ATTR, 0 );
		setData.recoverParam = obj.GetInt( PKT_K_SS_PARAM_1, 0 );

		setData.Deserialize( obj );

		return packet;	
	}
}
