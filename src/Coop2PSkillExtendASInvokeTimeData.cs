/*
 * Skill data whose Deserialize reads an extend time and a turn count, each 0 when absent, before
 * the base class reads the rest.
 */
using System;

[Serializable]
public class Coop2PSkillExtendASInvokeTimeData : Coop2PSkillDataBase
{
    public const string RAID_EXTEND_TIME = "extm";
    public const string RAID_NUM_TURN = "nmtn";

    public float extendTime;
    public int numTurn;

    public override void Deserialize(JSONObject jsonObj)
    {
        this.extendTime = jsonObj.GetFloat(RAID_EXTEND_TIME, 0);
        this.numTurn = jsonObj.GetInt(RAID_NUM_TURN, 0);
        base.Deserialize(jsonObj);
    }
}
