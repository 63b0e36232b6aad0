/*
 * Fetches the complete-collection reward list from the server and passes it to
 * NetworkRequestManager.receivePictBookReward. A negative result code is passed on with an empty
 * list. Otherwise each entry of the reward field is parsed into PictBookRewardData.
 */
using System.Collections.Generic;
using UnityEngine;

public class PictBookRewardAction : AbstractNetworkAction
{
    private readonly string REWARD_LIST = "CollectionRewards";

    public PictBookRewardAction()
        : base()
    {
    }

    //サーバリクエスト
    public void request2Server()
    {
        url = HOST + "/cardcollect/usercompleterewardlist";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            NetworkRequestManager.GetInstance().receivePictBookReward(result, new List<PictBookRewardData>());
            return;
        }

        // Unlike the optional fields of the card list response, this field is read without a
        // HasField check, so a non-negative response must contain it.
        JSONObject rewardList = jsonObject.GetField(REWARD_LIST);
        List<PictBookRewardData> pbRewardList = new List<PictBookRewardData>();
        foreach(JSONObject rewardObject in rewardList.list)
        {
            PictBookRewardData rwData = new PictBookRewardData();
            rwData.json2Data(rewardObject);
            pbRewardList.Add(rwData);
        }

        NetworkRequestManager.GetInstance().receivePictBookReward(result, pbRewardList);
    }
}
