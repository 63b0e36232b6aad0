/*
 * Packs a field buff skill for the co-op link. The constructor stores the skill data, its target,
 * four attack-strengthening values and a user card ID. Serialize writes the skill as raid JSON and
 * adds the four values only when the skill type is 68. Deserialize rebuilds everything, and any
 * value that is absent comes back as 0.
 */
using System;
using UnityEngine;

public class Coop2PSkillFieldBuffModel : Coop2PSkillModelBase
{
	public Coop2PSkillFieldBuffData data = new Coop2PSkillFieldBuffData();

	public Coop2PSkillFieldBuffModel() {

	}

	public Coop2PSkillFieldBuffModel( SkillData skillData, int value = 0, int upValue = 0, int awakeUpRate = 0, int awakeUpValue = 0, long userCardID = (long)-1 )
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.SS_FIELD_BUFF;

		this.data.skillData = skillData;
		
		this.data.skillType = RaidSkillData.SkillType.FieldBuff;
		this.data.targetType = ( SkillData.Target )skillData.target;
		//FLD攻撃強化が必要なデータの場合に各変数に格納
		this.data.FLDAttackValue = value;
		this.data.FLDAttackUpValue = upValue;
		this.data.FLDAttackAwakeUpRate = awakeUpRate;
		this.data.FLDAttackAwakeUpValue = awakeUpValue;

		this.data.userCardID = userCardID;
	}

	public override string Serialize(JSONObject obj = null)
	{

		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}

		obj.AddField( PKT_K_SS_SKILLDATA, this.data.skillData.ToRaidJson() );
		// Only type 68 carries the four extra values, so for every other type these keys are not
		// present in the packet.
		if( this.data.skillData.type == 68 ){ //FLD攻撃強化の場合はそれぞれ値を送る
			obj.AddField( "fav", this.data.FLDAttackValue );
			obj.AddField( "fauv", this.data.FLDAttackUpValue );
			obj.AddField( "faar" , this.data.FLDAttackAwakeUpRate );
			obj.AddField( "faav", this.data.FLDAttackAwakeUpValue );
		}
		// The long card ID is sent as a decimal string and parsed back with long.TryParse.
		obj.AddField( "ucid", this.data.userCardID.ToString() );

		base.data.skillType = data.skillType;
		base.data.targetType = data.targetType;

		return base.Serialize( obj );
	}

	public static Coop2PSkillFieldBuffModel Deserialize(JSONObject obj)
	{

		Coop2PSkillFieldBuffModel model = new Coop2PSkillFieldBuffModel();
		Coop2PSkillFieldBuffData dat = model.data;
		
		dat.skillData = new SkillData();
		dat.skillData.json2RaidSkill( obj.GetField( PKT_K_SS_SKILLDATA ) );
		// For skill types other than 68 these keys were never written, so all four values come
		// back as 0.
		dat.FLDAttackValue = (int)obj.GetInt( "fav", 0 );
		dat.FLDAttackUpValue = (int)obj.GetInt( "fauv", 0 );
		dat.FLDAttackAwakeUpRate = (int)obj.GetInt( "faar", 0 );
		dat.FLDAttackAwakeUpValue = (int)obj.GetInt( "faav", 0 );
		// If ucid is missing or not a number, TryParse sets userCardID to 0, not to the
		// constructor default of -1.
		if (!long.TryParse(obj.GetString( "ucid", string.Empty ), out dat.userCardID)) { }

		dat.Deserialize( obj );

		return model;
	}
}
