/*
 * Holds a recovery parameter type, attribute and value read from JSON. A null object leaves all
 * three unchanged, and missing keys give 0.
 */
using UnityEngine;

public class Coop2PRecoverData : MonoBehaviour
{
	public const string KEY_PARAM_TYPE		= "rcpt";
	public const string KEY_PARAM_ATTR		= "rcpa";
	public const string KEY_PARAM_VALUE		= "rcpv";

	public int paramType = 0;
	public int attr = 0;
	public int param = 0;

	public void Deserialize(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		paramType = jsonObj.GetInt(KEY_PARAM_TYPE, 0);
		attr = jsonObj.GetInt(KEY_PARAM_ATTR, 0);
		param = jsonObj.GetInt(KEY_PARAM_VALUE, 0);
	}
}
