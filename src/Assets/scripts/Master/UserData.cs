/*
 * Reads a user's profile summary and leader card stats from JSON; the record is valid only when id
 * is positive.
 */
using UnityEngine;

public class UserData : AbstractData {
	public int id;
	
	public int status;

	public string name;
	
	public string appealComment;
	
	public string leaderCardImg;

	public bool greetingFlag;
	
	public int leaderCardAttr;

	public int leaderCardSubAttr;

	public int leaderCardHealth;

	public int leaderCardAttack;

	public int leaderCardRarity;

	public static string SUBATTRIBUTE = "lcba";

	public UserData() {}

	public override void json2Data(JSONObject jsonObject) {
		id = getJsonIntField(jsonObject, "id", 0);
		
		status = getJsonIntField(jsonObject, "status", 0);
		
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		
		appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
		
		// Unlike name and appealComment, the image name is stored without Unicode conversion.
		leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");

		greetingFlag = getJsonBoolField(jsonObject, "greetingFlag", false);

		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr", 0);

		// A missing "lcba" key gives -1, so callers can tell an absent sub-attribute from a
		// present value such as 0.
		if(jsonObject.HasField(SUBATTRIBUTE))
		{
			leaderCardSubAttr = getJsonIntField(jsonObject, SUBATTRIBUTE, 0);
		}
		else
		{
			leaderCardSubAttr = -1;
		}

		leaderCardHealth = getJsonIntField(jsonObject, "leaderCardHealth", 0);

		leaderCardAttack = getJsonIntField(jsonObject, "leaderCardAttack", 0);

		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity", 0);
	}

	public void printData() {
	}

	public override bool validateData () {
		// An id of 0 or below fails, including the 0 default used when the key is missing.
		if (id > 0) {
			return true;
		}
		return false;
	}
}
