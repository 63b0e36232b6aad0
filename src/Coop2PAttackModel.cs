/*
 * Turns a list of attack damage entries into a 2P attack packet. The constructor copies the
 * entries into data.damageList. Serialize collects each entry's own serialized JSON into one
 * object under PKT_K_ATK_DMG, then lets the base serializer complete the packet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]
public class Coop2PAttackModel : Coop2PModelBase 
{ 
	public Coop2PMemberAttackData data = new Coop2PMemberAttackData();
	
	public Coop2PAttackModel(List<Coop2PAttackData> damageList) 
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.ATTACK_DAMAGE;
		foreach (Coop2PAttackData element in damageList)
		{
			data.damageList.Add(element);
		}
	}

	public override string Serialize (JSONObject obj)
	{
		if(obj == null)
			obj = new JSONObject(JSONObject.Type.OBJECT);
		
		JSONObject dmg_obj = new JSONObject(JSONObject.Type.OBJECT);

		foreach (Coop2PAttackData element in data.damageList)
		{
			dmg_obj.Add(element.Serialize());
		}
		
		obj.AddField(PKT_K_ATK_DMG, dmg_obj);
		return base.Serialize (obj);
	}
}
