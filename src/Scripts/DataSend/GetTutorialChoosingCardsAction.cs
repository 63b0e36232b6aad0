/*
 * Requests the tutorial card choices and forwards the result code and card list to
 * recieveTutorialChoosingCard.
 */
using UnityEngine;
using System.Collections;

public class GetTutorialChoosingCardsAction : AbstractNetworkAction {

    public void request2Server() {
        // URL結合
        url = AbstractNetworkAction.HOST + "/tutorial/cardinfo";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject) {
        int result = (int) jsonObject.GetField(RESULTDATA).n;
        System.Collections.ArrayList cardDataList = new System.Collections.ArrayList();
        // Only a strictly positive result parses cards, so a result of 0 sends an empty list.
        if(result > 0) {
            cardDataList = JsonManager.parseJson("UserCard", jsonObject);
        }       
        
        NetworkRequestManager.GetInstance().recieveTutorialChoosingCard(result, cardDataList);
    }
}
