/*
 * Reads a JSON array and keeps a single message string from it; validation always passes and the
 * string form is empty.
 */
using System.Collections;

public class EventDungeonOpenData : AbstractData
{
	public string msg = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		ArrayList objectList = jsonObject.list;

		// Each element overwrites msg, so the last element's message is the one kept.
		foreach(JSONObject curJsonObject in objectList)
		{
			msg    = convertJSONUnicode2UTF8(getJsonStrField(curJsonObject, "msg"   ));
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public override string ToString()
	{
		return string.Empty;
	}
}
