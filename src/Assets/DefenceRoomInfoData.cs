/*
 * Holds defence room settings read by Json2Data: the room ID as a long and two intervals.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceRoomInfoData : AbstractData {
    public long roomID = 0;
    public long createTime;
    public List<string> fieldTextures;
    public int autoInterval;
    public int shoutInterval;
   
    public void Json2Data(JSONObject jsonObject)
    {
        this.roomID = this.getJsonLongField(jsonObject, "roomId");

        // The automatic interval comes from "intervalAi" and the shout interval from "intervalSh".
        // Both are stored as ints with no unit applied.
        this.autoInterval = getJsonIntField(jsonObject, "intervalAi");
        this.shoutInterval = getJsonIntField(jsonObject, "intervalSh");
    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
