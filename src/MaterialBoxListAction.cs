/*
 * Fetches the contents of the material box and reports the card list to NetworkRequestManager,
 * plus awakening sell-reward data when that feature is enabled.
 */
using System.Collections;

public class MaterialBoxListAction : AbstractNetworkAction
{
    public void request2Server()
    {
        //urlを決める
        url = AbstractNetworkAction.HOST + "/material-box/list";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        if (result < 0)
        {
            // A negative result passes null for both the card list and the reward data.
            NetworkRequestManager.GetInstance().recieveMaterialBoxList(result, null, null);
        }
        else
        {            
            ArrayList userCardList = JsonManager.parseMaterialBoxCardArray(jsonObject);

            SellRewardData awakeSellRewardDataDict = null;
            // The reward data is parsed only while the player's isEnableExAwakeEvol flag is on;
            // otherwise null is sent in its place.
            if (EL_Singleton<PlayersStatus>.GetInstance().isEnableExAwakeEvol)
            {
                awakeSellRewardDataDict = JsonManager.parseAwakeSellRewardDataDict(jsonObject);
            }

            NetworkRequestManager.GetInstance().recieveMaterialBoxList(result, userCardList, awakeSellRewardDataDict);
        }
    }
}
