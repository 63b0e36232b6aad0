/*
 * Packs an extend-invoke-time skill, an extra time and a turn count, for the co-op link. Serialize
 * writes them under the short keys extm and nmtn, then passes skill and target type to the base
 * serializer. Deserialize reads the same keys back before the data object parses the shared
 * fields.
 */
using System;
using UnityEngine;

public class Coop2PSkillExtendASInvokeTimeModel : Coop2PSkillModelBase
{
	public Coop2PSkillExtendASInvokeTimeData data = new Coop2PSkillExtendASInvokeTimeData();

	public Coop2PSkillExtendASInvokeTimeModel() {

	}

	public Coop2PSkillExtendASInvokeTimeModel( float extendTime, int numTurn )
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.SS_EXTEND_AS_INVOKE_TIME;

		this.data.skillType = RaidSkillData.SkillType.ExtendASInvokeTime;
		this.data.targetType = SkillData.Target.UNDEFINED;
		this.data.extendTime = extendTime;
		this.data.numTurn = numTurn;
	}

	public override string Serialize(JSONObject obj = null)
	{

		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField( "extm", this.data.extendTime );
		obj.AddField( "nmtn", this.data.numTurn );

		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}

	public static Coop2PSkillExtendASInvokeTimeModel Deserialize(JSONObject obj)
	{

		Coop2PSkillExtendASInvokeTimeModel model = new Coop2PSkillExtendASInvokeTimeModel();
		Coop2PSkillExtendASInvokeTimeData dat = model.data;
		
		// These keys must match the ones Serialize writes. A missing key yields 0 rather than an
		// error.
		dat.extendTime = (float)obj.GetFloat( "extm", 0.0f );
		dat.numTurn = (int)obj.GetInt( "nmtn", 0 );

		dat.Deserialize( obj );

		return model;
	}
}
