/*
 * Addresses battle sync data to a single member: the constructor sets the sync packet type, stores
 * the given data and adds the member id to ToID. Serialize lets the data write its fields straight
 * into the packet object before the base serializer runs, and Deserialize fills a new model's data
 * from JSON.
 */
using UnityEngine;
using System;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]
public class Coop2PBattleSyncModel : Coop2PModelBase 
{
    public Coop2PBattleSyncData data = new Coop2PBattleSyncData();

	public Coop2PBattleSyncModel() {}
	public Coop2PBattleSyncModel(long memberId, Coop2PBattleSyncData syncData)
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.SYNC_BATTLE_DATA;
		
		this.data = syncData;
		
		this.ToID.Add(memberId);
	}

	public override string Serialize (JSONObject obj)
	{
		if(obj == null)
			obj = new JSONObject(JSONObject.Type.OBJECT);

		this.data.Serialize(obj, false);
		
		return base.Serialize (obj);
	}

	public static Coop2PBattleSyncModel Deserialize(JSONObject jsonObj)
	{
		Coop2PBattleSyncModel model = new Coop2PBattleSyncModel();
		Coop2PBattleSyncData data = model.data;

		data.Deserialize(jsonObj);
		
		return model;
	}
}
