/*
 * Carries a room's integer tag value, written under "tg" when serializing and read back only when
 * that key exists, so a missing key leaves tags unchanged.
 */
using System;
using UnityEngine;

[UnityEngine.SerializeField]
public class RaidRoomPublicData : RaidModelBase
{
	private const string KEY_TAGS				= "tg";
	
	public int tags;	
	
	public RaidRoomPublicData()
	{
	}

	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject (JSONObject.Type.OBJECT);
		}

		obj.AddField(KEY_TAGS, tags);

		return base.Serialize(obj);
	}
	
	public void Deserialize(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			return;
		}

		if (jsonObj.HasField(KEY_TAGS))
		{
			tags = jsonObj.GetInt(KEY_TAGS, 0);
		}

	}
}
