/*
 * Parses a PvN result response into ranking and score fields. It also builds a nested PvnData from
 * the "pvninfo" object and, when present, a PvnRewardData from "reward". json2Data must run before
 * printData, which dereferences pvnData.
 */
using UnityEngine;

public class PvnUserResultData : AbstractData
{
    public const string PVNINFO = "pvninfo";

    public const string PVNREWARD_DATA = "reward";

    // ランキング
    public int order;

    // 実行したクエストの得点
    public int qScore;

    // トータルスコア
    public int tScore;

    // 順位変動前の順位
    public int bfPvnRank;

    // 順位変動後の順位
    public int afPvnRank;

    public PvnData pvnData;

    public PvnRewardData rewardData;

    public PvnUserResultData()
    {
    }

    public override void json2Data(JSONObject jsonObject)
    {
        // The server key "rank" fills order; each integer field falls back to 0 when its key is
        // missing.
        order = getJsonIntField(jsonObject, "rank", 0);
        qScore = getJsonIntField(jsonObject, "qScore", 0);
        tScore = getJsonIntField(jsonObject, "tScore", 0);
        bfPvnRank = getJsonIntField(jsonObject, "bfPvnRank", 0);
        afPvnRank = getJsonIntField(jsonObject, "afPvnRank", 0);
        pvnData = new PvnData();
        pvnData.json2Data(jsonObject.GetField(PVNINFO));
        // rewardData stays null when "reward" is absent, which is why printData checks it before
        // printing.
        if (jsonObject.HasField(PVNREWARD_DATA))
        {
            rewardData = new PvnRewardData();
            rewardData.jsonToReward(jsonObject.GetField(PVNREWARD_DATA));
        }
    }

    public override bool validateData()
    {
        return true;
    }

    public void printData()
    {
        pvnData.printData();
        if (rewardData != null)
        {
            rewardData.printReward();
        }
    }
}
