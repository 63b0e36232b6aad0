/*
 * Fetches /clear-deck/get-list and always passes a ClearDeckData to
 * NetworkRequestManager.recieveClearDeckDataByQuest, unfilled when the result is negative and
 * otherwise filled from the whole reply.
 */
using UnityEngine;

/// <summary>
/// クリアデッキを特定クエストで取得するアクション
/// </summary>
public class ClearDeckDataByQuestAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = HOST + "/clear-deck/get-list";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        // Created before the result check so the failure path still hands over a non-null object.
        ClearDeckData clearDeckData = new ClearDeckData();
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;

        if(resultNum < 0)
        {
            NetworkRequestManager.GetInstance().recieveClearDeckDataByQuest(resultNum, clearDeckData);

            return;
        }
        clearDeckData.json2Data(jsonObject);
        NetworkRequestManager.GetInstance().recieveClearDeckDataByQuest(resultNum, clearDeckData);
    }
}
