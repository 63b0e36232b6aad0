/*
 * Holds a recovery request's type, attribute and value as integers. Serialize adds them under
 * three short keys to the given JSON object, or to a new one when it is null. Deserialize reads
 * them back, with zero passed as each default.
 */
using System;


public class RaidRecoverData : RaidModelBase
{
	public const string KEY_PARAM_TYPE = "rcpt";
	public const string KEY_PARAM_ATTR = "rcpa";
	public const string KEY_PARAM_VALUE = "rcpv";
	
	public int paramType;
	public int attr;
	public int param;
	
	public RaidRecoverData()
	{
	}
	
	public override string Serialize(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject (JSONObject.Type.OBJECT);
		}
		
		obj.AddField(KEY_PARAM_TYPE, paramType);
		obj.AddField(KEY_PARAM_ATTR, attr);
		obj.AddField(KEY_PARAM_VALUE, param);
		
		// Returns whatever the base Serialize makes of the object once these three fields are
		// added.
		return base.Serialize(obj);
	}
	
	public void Deserialize(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			return;
		}
		
		paramType = jsonObj.GetInt(KEY_PARAM_TYPE, 0);
		attr = jsonObj.GetInt(KEY_PARAM_ATTR, 0);
		param = jsonObj.GetInt(KEY_PARAM_VALUE, 0);
	}
}
