/*
 * Builds and parses the full-recover skill packet. The parameterized constructor fills a
 * Coop2PSkillFullRecoverData and sets the packet detail. Serialize writes the recover fields into
 * one JSON object and copies the skill and target types into the base model's data, so
 * Coop2PSkillModelBase.Serialize adds the shared fields. The static Deserialize reads the same
 * keys back.
 */
using System;

/// <summary>
/// co-op2p スキル ブーストリカバリ実行
/// </summary>
public class Coop2PSkillFullRecoverModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillFullRecoverData data = new Coop2PSkillFullRecoverData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillFullRecoverModel(){}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillFullRecoverModel(RaidSkillData.SkillType recoverType, int attr, int recoverValue, int statusBitFlag, int resurrectValue, int recoverAttrFlag, SkillData.Target _target) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_FULL_RECOVER;
		// The skill type is fixed to FullRecover. The caller's recoverType travels separately
		// under PKT_K_SS_PARAM_TYPE.
		data.skillType = RaidSkillData.SkillType.FullRecover;
		data.targetType = _target;
		data.recoverAttr = attr;
		data.recoverParam = recoverValue;
		data.recoverParamType = recoverType;
		data.statusBitFlag = statusBitFlag;
		data.resurrectParam = resurrectValue;
		data.recoverAttrFlag = recoverAttrFlag;
	}

	///<summary>
	///json初期化
	///</summary>
	public override string Serialize( JSONObject obj ) {
		// Callers may pass null. The fields from this class and from base.Serialize still end up
		// in a single object.
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( PKT_K_SS_ATTR, data.recoverAttr );
		obj.AddField( PKT_K_SS_PARAM_1, data.recoverParam );
		obj.AddField( PKT_K_SS_PARAM_2, data.statusBitFlag );
		int type = (int)data.recoverParamType;
		obj.AddField( PKT_K_SS_PARAM_TYPE, type );
		obj.AddField( PKT_K_SS_PARAM_3, data.resurrectParam );
		obj.AddField( PKT_K_SS_PARAM_4, data.recoverAttrFlag );

		// This class's data field hides the base one. Without this copy, base.Serialize would
		// write whatever type and target base.data last held.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}

	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillFullRecoverModel Deserialize( JSONObject obj ) {
		var packet = new Coop2PSkillFullRecoverModel();
		var setData = packet.data;

		// Any missing key reads as 0, including the parameter type, which is then cast to
		// SkillType value 0.
		setData.recoverAttr		= obj.GetInt( PKT_K_SS_ATTR, 0 );
		setData.recoverParam	= obj.GetInt( PKT_K_SS_PARAM_1, 0 );
		int type = obj.GetInt( PKT_K_SS_PARAM_TYPE, 0 );
		setData.recoverParamType = (RaidSkillData.SkillType)type;
		setData.statusBitFlag	= obj.GetInt( PKT_K_SS_PARAM_2, 0 );
		setData.resurrectParam	= obj.GetInt( PKT_K_SS_PARAM_3, 0 );
		setData.recoverAttrFlag = obj.GetInt( PKT_K_SS_PARAM_4, 0 );
		
		setData.Deserialize( obj );

		return packet;
	}
}
