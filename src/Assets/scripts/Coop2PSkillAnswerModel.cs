/*
 * Carries an answer skill between the two co-op players as JSON. The parameterised constructor
 * fills the payload and packet detail. Serialize writes the remove-index array and attr, then
 * copies skill and target type into the base data and hands off to the base. Deserialize rebuilds
 * a model from a received object.
 */
using System;
using UnityEngine;

public class Coop2PSkillAnswerModel : Coop2PSkillModelBase
{
	public Coop2PSkillAnswerData data = new Coop2PSkillAnswerData();

	public Coop2PSkillAnswerModel() {

	}

	public Coop2PSkillAnswerModel( int [] removeIndexes, int attr ) {
		this.PacketDetail = PACKET_TYPE_DETAIL.SS_ANSWER;

		data.removeIndexes = removeIndexes;
		data.attr = attr;
		
		data.skillType = RaidSkillData.SkillType.Answer;
		data.targetType = SkillData.Target.UNDEFINED;
	}

	public override string Serialize( JSONObject obj = null ) {

		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}
		
		// リスト化
		JSONObject indexList = new JSONObject( JSONObject.Type.ARRAY );
		foreach ( int idx in data.removeIndexes ) {
			indexList.AddField( idx );
		}
		
		obj.AddField( PKT_K_SS_REMOVE_INDEXES, indexList );

		obj.AddField( PKT_K_SS_ATTR, data.attr);

		// The base data is set just before base.Serialize, so the base writes this subclass's
		// skill and target types.
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;
		
		return base.Serialize( obj );
	}

	public static Coop2PSkillAnswerModel Deserialize(JSONObject obj)
	{

		Coop2PSkillAnswerModel model = new Coop2PSkillAnswerModel();
		Coop2PSkillAnswerData dat = model.data;
		

		// インデックスリスト
		JSONObject indexList = obj.GetField( PKT_K_SS_REMOVE_INDEXES );
		// Indexes are read back in array order, and each numeric value is cast to int, so 2.0
		// becomes 2.
		dat.removeIndexes = new int[indexList.list.Count];
		for ( int i = 0; i < indexList.list.Count; ++i ) {
			JSONObject idObj = ( JSONObject )indexList.list[i];
			dat.removeIndexes[i] = ( int )idObj.n;
		}

		dat.attr = obj.GetInt( PKT_K_SS_ATTR, 0);

		dat.Deserialize( obj );

		return model;
	}

}
