/*
 * Holds one defence-battle history row: the team's display rank and name, the player's own rank,
 * points earned and a date kept as text. validateData returns true for any state.
 */
using UnityEngine;

public class DefenceHistoryData : AbstractData
{
    //エビ決戦：防衛合戦ランキング情報
    public int teamOrder;                               //表示チーム順位
    public string teamName;                         //表示チーム名
    public int personalOrder;                           //個人順位
    public int eventPoint;                          //獲得ポイント
    public string date;

    public void Json2Data(JSONObject jsonObject)
    {

    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
