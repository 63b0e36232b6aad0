/*
 * Carries the room's battle speed mode as an integer under "btlspd". Serialize adds it to the
 * given or a new JSON object before the base serializer runs. Deserialize overwrites it only when
 * the key is present.
 */
using System;
using UnityEngine;

[UnityEngine.SerializeField]
public class RaidRoomSyncData : RaidModelBase
{
	private const string KEY_BATTLE_SPEED				= "btlspd";

	public int battleSpeedMode;
	public RaidRoomSyncData()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject (JSONObject.Type.OBJECT);
		}

		obj.AddField(KEY_BATTLE_SPEED, battleSpeedMode);

		return base.Serialize(obj);
	}

	public void Deserialize(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			return;
		}
		if (jsonObj.HasField(KEY_BATTLE_SPEED))
		{
			battleSpeedMode = jsonObj.GetInt(KEY_BATTLE_SPEED, 0);
		}
	}
}
