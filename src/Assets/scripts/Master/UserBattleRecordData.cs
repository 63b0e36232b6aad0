/*
 * Reads a user's battle and win counts, passing 0 as the default for each field; a record is valid
 * only when userId is positive.
 */
using UnityEngine;

public class UserBattleRecordData : AbstractData {
	public int userId;

	public int battleCount;

	public int winCount;

	public UserBattleRecordData() {}
	
	public override void json2Data(JSONObject jsonObject) {
		userId = getJsonIntField(jsonObject, "userId", 0);
		
		battleCount = getJsonIntField(jsonObject, "battleCount", 0);
		
		winCount = getJsonIntField(jsonObject, "winCount", 0);
	}

	public void printData() {
	}

	public override bool validateData () {
		if (userId > 0) {
			return true;
		}
		return false;
	}
}
