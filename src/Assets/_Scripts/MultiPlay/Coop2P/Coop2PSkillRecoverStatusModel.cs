/*
 * Carries a recover-with-status packet: attribute, recover value, recover parameter type and a
 * status bit flag. The constructor fixes the skill type to RecoverStatus. Serialize writes the
 * four fields and syncs the types to the base data before base.Serialize. Deserialize mirrors the
 * same keys.
 */
using System;

/// <summary>
/// co-op2p スキル ブーストリカバリ実行
/// </summary>
public class Coop2PSkillRecoverStatusModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillRecoverStatusData data = new Coop2PSkillRecoverStatusData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillRecoverStatusModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillRecoverStatusModel(RaidSkillData.SkillType recoverType, int attr, int val, int statusBitFlag, SkillData.Target _target) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_RECOVER_STATUS;
		// Fixed to RecoverStatus. The caller's recoverType is kept apart and sent under
		// PKT_K_SS_PARAM_TYPE.
		data.skillType = RaidSkillData.SkillType.RecoverStatus;
		data.targetType = _target;
		data.recoverAttr = attr;
		data.recoverParam = val;
		data.recoverParamType = recoverType;
		data.statusBitFlag = statusBitFlag;
	}

	///<summary>
	///json初期化
	///</summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( PKT_K_SS_ATTR, data.recoverAttr );
		obj.AddField( PKT_K_SS_PARAM_1, data.recoverParam );
		// The bit flag is sent as a single int, so every status bit travels together under
		// PARAM_2.
		obj.AddField( PKT_K_SS_PARAM_2, data.statusBitFlag );
		int type = (int)data.recoverParamType;
		obj.AddField( PKT_K_SS_PARAM_TYPE, type );

		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}

	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillRecoverStatusModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillRecoverStatusModel();
		var setData = packet.data;

		setData.recoverAttr		= obj.GetInt( PKT_K_SS_ATTR, 0 );
		setData.recoverParam	= obj.GetInt( PKT_K_SS_PARAM_1, 0 );
		// An absent type reads as 0 and is cast as-is to SkillType.
		int type = obj.GetInt( PKT_K_SS_PARAM_TYPE, 0 );
		setData.recoverParamType = (RaidSkillData.SkillType)type;
		setData.statusBitFlag	= obj.GetInt( PKT_K_SS_PARAM_2, 0 );

		setData.Deserialize( obj );

		return packet;
	}
}
