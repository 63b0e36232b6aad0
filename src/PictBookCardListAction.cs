/*
 * Fetches the user's card collection from the server and passes the parsed result to
 * NetworkRequestManager.receivePictBookCardList. request2Server builds the url from HOST and opens
 * the connection, and the doAction override parses the response JSON. A negative result code is
 * passed on with a zero count and empty lists. Otherwise a PictBookInfo supplies the collect
 * count, and the card and reward lists are built from their own fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class PictBookCardListAction : AbstractNetworkAction
{
    private readonly string CARD_LIST = "cardCollection";
    private readonly string REWARD_LIST = "recievedReward";

    public PictBookCardListAction()
        : base()
    {
    }

    //サーバリクエスト
    public void request2Server()
    {
        url = HOST + "/cardcollect/usercardcollectlist";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // On failure no field other than the result is read, but the receiver still gets
            // non-null empty lists.
            NetworkRequestManager.GetInstance().receivePictBookCardList(result, 0, new List<PictBookCardData>(), new List<PictBookRewardData>());
            return;
        }

        PictBookInfo pictBookInfo = new PictBookInfo();
        List<PictBookCardData> pbCardList = new List<PictBookCardData>();
        List<PictBookRewardData> pbRewardList = new List<PictBookRewardData>();

        pictBookInfo.json2PictBookInfo(jsonObject);

        // Both list fields are optional: if one is missing, its list is passed on empty rather
        // than failing.
        if(jsonObject.HasField(CARD_LIST))
        {
            JSONObject dataList = jsonObject.GetField(CARD_LIST);
            foreach(JSONObject dataObj in dataList.list)
            {
                PictBookCardData pbData = new PictBookCardData();
                pbData.json2PictBookCardData(dataObj);
                pbCardList.Add(pbData);
            }
        }

        if(jsonObject.HasField(REWARD_LIST))
        {
            JSONObject rewardList = jsonObject.GetField(REWARD_LIST);
            foreach(JSONObject rewardObject in rewardList.list)
            {
                PictBookRewardData rwData = new PictBookRewardData();
                rwData.json2Data(rewardObject);
                pbRewardList.Add(rwData);
            }
        }


        // The collect count comes from the PictBookInfo filled from the whole response object, not
        // from the length of the card list.
        NetworkRequestManager.GetInstance().receivePictBookCardList(result, pictBookInfo.collectCount, pbCardList, pbRewardList);
    }
}
