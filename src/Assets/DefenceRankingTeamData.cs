/*
 * Holds one row of the team defence-battle ranking: team number and name, the team's rank and its
 * points, all read by Json2Data from one JSON object.
 */
using UnityEngine;

public class DefenceRankingTeamData : AbstractData
{
    //エビ決戦：防衛合戦ランキング情報
    public int teamNo;                               //チーム番号
    public string teamName = string.Empty;                         //表示チーム名
    public int teamRank;                           //チーム順位
    public int point;                          //獲得ポイント

    public void Json2Data(JSONObject jsonObject)
    {
        this.teamNo = getJsonIntField(jsonObject, "tNo");
        this.teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"));
        // The rank comes from the key "order" and the points from "eventPoint", the same keys an
        // individual ranking row uses.
        this.teamRank = getJsonIntField(jsonObject, "order");
        this.point = getJsonIntField(jsonObject, "eventPoint");
    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
