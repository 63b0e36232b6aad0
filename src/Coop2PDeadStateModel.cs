/*
 * Reports a member's death state, HP ratio and resurrection count as a 2P packet. The
 * three-argument constructor sets the DIED packet type. Serialize writes the three values under
 * their keys before the base serializer runs. Deserialize reads them back into a new model, giving
 * false or zero for each absent key.
 */
using UnityEngine;
using System;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]
public class Coop2PDeadStateModel : Coop2PModelBase 
{
	public Coop2PDeadStateData data = new Coop2PDeadStateData();
 

	public Coop2PDeadStateModel() {}
	public Coop2PDeadStateModel(bool isDead, float hpRatio, int resurrectionCnt)
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.DIED;
		
		this.data.isDead = isDead;
		this.data.hpRatio = hpRatio;
		this.data.resurrectionCnt = resurrectionCnt;
	}


	public override string Serialize (JSONObject obj)
	{
		if(obj == null)
			obj = new JSONObject(JSONObject.Type.OBJECT);
		
		// Stored as 1 or 0; Deserialize maps any non-zero value back to true.
		obj.AddField(PKT_K_IS_DEAD, (data.isDead ? 1 : 0));
		obj.AddField(PKT_K_MEMBER_ALL_HP_RATIO, data.hpRatio);  // HP
		obj.AddField(Coop2PDeadStateData.PKT_K_MEMBER_RESURRECTION_CNT, data.resurrectionCnt);
		
		return base.Serialize (obj);
	}

	public static Coop2PDeadStateModel Deserialize(JSONObject jsonObj)
	{
		Coop2PDeadStateModel model = new Coop2PDeadStateModel();
		Coop2PDeadStateData data = model.data;
		
		data.isDead = jsonObj.GetInt(PKT_K_IS_DEAD, 0) == 0 ? false : true;
		data.hpRatio = jsonObj.GetFloat(PKT_K_MEMBER_ALL_HP_RATIO, 0);
		data.resurrectionCnt = jsonObj.GetInt(Coop2PDeadStateData.PKT_K_MEMBER_RESURRECTION_CNT, 0);

		return model;
	}
}
