/*
 * Holds defence room state: the server time, the room ID, two limit strings and a quest message,
 * all filled by Json2Data. validateData returns true for any state.
 */
using UnityEngine;
using System;

/// <summary>
/// エビ決戦：防衛合戦ルーム情報
/// </summary>
public class DefenceRoomData : AbstractData
{
    public DateTime nowTime;
    public long roomID = 0;                                             // ルームID
    public string dayLimit;
    public string evLimit;
    public string questMsg;

    public void Json2Data(JSONObject jsonObject)
    {
        // The time is read as a nullable value. When it is null, nowTime keeps its earlier value,
        // which is default(DateTime) on a fresh instance.
        DateTime? nullableDateTime = getJsonDateTime(jsonObject, "nowTime");
        if (nullableDateTime != null)
        {
            this.nowTime = (DateTime)nullableDateTime;
        }

        // The room ID is read as a long, unlike the int IDs elsewhere.
        this.roomID = this.getJsonLongField(jsonObject, "roomId");
        // The day limit ("lmt") and event limit ("elmt") are kept as converted text and are not
        // parsed as times.
        this.dayLimit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "lmt"));
        this.evLimit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "elmt"));
        this.questMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "questMsg"));
    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
