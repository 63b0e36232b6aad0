/*
 * Requests the tutorial boss battle data, parses the UserCard and Enemies arrays, and forwards
 * them with the result to recieveTutorialBossEnemy.
 */
using UnityEngine;

public class GetTutorialBossCardsAction : AbstractNetworkAction {

    public void request2Server() {
        // URL結合
        url = AbstractNetworkAction.HOST + "/tutorial/battle";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject) {
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if(result < 0) {
			// Failure sends an empty card list and null enemy data.
			NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(result, new System.Collections.ArrayList(), null);
			return;
		}

		System.Collections.ArrayList cardDataList = JsonManager.parseJson("UserCard", jsonObject);
		System.Collections.ArrayList enemyDataList = JsonManager.parseJson("Enemies", jsonObject);
		// The enemy array is wrapped in a BattleEnemyData so the receiver gets one object.
		BattleEnemyData enemyData = new BattleEnemyData();
		enemyData.enemyDataList = enemyDataList;
		NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(result, cardDataList, enemyData);
	}
}
