/*
 * Carries an enemy-status skill and the indices of the enemies it targets in a JSON packet, and
 * rebuilds it on receipt. Serialize writes the skill data and one numbered field per target before
 * handing the object to the base class. Deserialize reads those numbered fields back in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Coop2PSkillEnemyStatusModel : Coop2PSkillModelBase
{
	public Coop2PSkillEnemyStatusData data = new Coop2PSkillEnemyStatusData();

	public Coop2PSkillEnemyStatusModel() {

	}

	public Coop2PSkillEnemyStatusModel( SkillData skillData, List<int> targets )
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.SS_ENEMY_STATUS;

		this.data.skillData = skillData;
		// The caller's list is stored by reference, so later changes to it show up in this packet.
		this.data.targets = targets;
		
		this.data.skillType = RaidSkillData.SkillType.EnemyStatus;
		this.data.targetType = ( SkillData.Target )skillData.target;
	}

	public override string Serialize(JSONObject obj = null)
	{

		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField( PKT_K_SS_SKILLDATA, this.data.skillData.ToRaidJson());
		for ( int i = 0; i < this.data.targets.Count; ++i ) {
			int idx = data.targets[i];
			
			obj.AddField( PKT_C2_ENEMY_INDEX + i.ToString(), idx );
		}
		
		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;
		

		return base.Serialize( obj );
	}

	public static Coop2PSkillEnemyStatusModel Deserialize(JSONObject obj)
	{

		Coop2PSkillEnemyStatusModel model = new Coop2PSkillEnemyStatusModel();
		Coop2PSkillEnemyStatusData dat = model.data;
		
		dat.skillData = new SkillData();
		dat.skillData.json2RaidSkill( obj.GetField( PKT_K_SS_SKILLDATA ) );
		// Reads the index key followed by 0, 1, 2 and so on until a key is absent or null, so a
		// gap in the numbering ends the list there.
		for ( int i = 0; ; ++i ) {
			JSONObject idxObj = obj.GetField( PKT_C2_ENEMY_INDEX + i.ToString() );
			if ( idxObj == null || idxObj.type == JSONObject.Type.NULL ) break;
			dat.targets.Add( ( int )idxObj.n );
		}
		
		dat.Deserialize( obj );

		return model;
	}
}
