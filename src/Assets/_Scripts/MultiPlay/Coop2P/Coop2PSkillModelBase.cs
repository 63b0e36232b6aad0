/*
 * Base skill packet. Serialize writes data's skill and target types as ints, then defers to
 * Coop2PModelBase. Subclasses must fill base.data before calling it.
 */
using System;

public class Coop2PSkillModelBase : Coop2PModelBase
{
	public Coop2PSkillDataBase data = new Coop2PSkillDataBase();

	public Coop2PSkillModelBase () {
	}

	///<summary>
	///スキル共通json初期化
	///@override
	///</summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		int type = (int)data.skillType;
		obj.AddField( PKT_K_SS_TYPE, type );
		int target = (int)data.targetType;
		obj.AddField( PKT_K_SS_TARGET_TYPE, target );

		return base.Serialize( obj );
	}
}
