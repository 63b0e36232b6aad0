/*
 * Converts a time value and an AnimationCurve's keyframes to and from a JSONObject, with the time
 * under "a" and an array of keys under "b", each key holding time, value, in-tangent and
 * out-tangent.
 */
using System.Collections;
using UnityEngine;

public class RaidAnimationCurveInfo
{
	public float time;
	public AnimationCurve curve;

	public RaidAnimationCurveInfo()
	{
		curve = new AnimationCurve();
	}

	public JSONObject Serialize()
	{
		JSONObject temp = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject list = new JSONObject(JSONObject.Type.ARRAY);

		foreach (Keyframe key in curve.keys)
		{
			JSONObject point = new JSONObject(JSONObject.Type.OBJECT);
			point.AddField("ka", key.time);      // key time
			point.AddField("kb", key.value);     // key value
			point.AddField("kc", key.inTangent); // key inTangent
			point.AddField("kd", key.outTangent);// key outTangent
			list.Add(point);
		}

		temp.AddField("a", time);
		temp.AddField("b", list);

		return temp;
	}

	public void Deserialize(JSONObject jsonData)
	{
		if (jsonData.HasField("a"))
		{
			time = jsonData.GetFloat("a", 0);
		}

		if (jsonData.HasField("b"))
		{
			var list = jsonData.GetField("b").list as ArrayList;
			if (list != null)
			{
				foreach (JSONObject point in list)
				{
					float kt = point.GetFloat("ka", 0);
					float kv = point.GetFloat("kb", 0);
					float kin = point.GetFloat("kc", 0);
					float kout = point.GetFloat("kd", 0);

					Keyframe key = new Keyframe(kt, kv, kin, kout);
					// AddKey adds to the keys the curve already holds, so deserializing into a
					// used instance merges keys instead of replacing them. Missing key fields read
					// as 0.
					curve.AddKey(key);
				}
			}
		}
	}

}
