/*
 * Holds one defence-battle log line, a time and a message, read from the JSON keys "time" and
 * "msg".
 */
using UnityEngine;

public class DefenceLogData : AbstractData
{
    public string time;
    public string logText;

    /// <summary>
    /// The time stays a converted string and is never parsed into a DateTime.
    /// </summary>
    public void Json2Data(JSONObject jsonObject) {
        this.time = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "time"));
        this.logText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "msg"));
    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
