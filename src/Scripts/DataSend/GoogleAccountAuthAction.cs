/*
 * Authenticates with a Google account and stores the returned session values. On success the guest
 * token and network hash go into PlayerPrefs, the user id into userId and the hash into sKy.
 * Optional GoogleUser data is then passed with the result to recieveAuthQuizAccount.
 */
using UnityEngine;

public class GoogleAccountAuthAction : AbstractNetworkAction {

	public GoogleAccountAuthAction() : base() {
        
	}

	public void request2Server () {
		// URL結合
		url = HOST + "/register/authgoogle";
		
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject) {
		// 成功の場合
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0) {
			
			// The secondary code replaces the primary one when present, and no user data is sent.
			if(jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				int sub_result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveAuthQuizAccount(sub_result, null);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, null);
			}
			
			return;
		}

        JSONObject guestUserTokenField = jsonObject.GetField(GUESTUSERTOKEN);
        // Each value is stored only if its field exists, so a missing field keeps the previous
        // stored value.
        if(guestUserTokenField != null) {
            PlayerPrefs.SetString(GUESTUSERTOKEN, guestUserTokenField.str);
        }

        JSONObject userIdField = jsonObject.GetField(USERID);
        if(userIdField != null) {
            userId = (int)userIdField.n;
        }

        JSONObject networkHashField = jsonObject.GetField(NETWORKHASH);
        if(networkHashField != null) {
            PlayerPrefs.SetString(NETWORKHASH, networkHashField.str);
            // Updating sKy as well as PlayerPrefs lets this instance use the new hash without
            // rereading storage.
            sKy = networkHashField.str;
        }
        // Flushes the token and hash to disk in one save after all updates.
        PlayerPrefs.Save();

        AdvancedUserData googleUserInfo = null;
		// Without GoogleUser, success is still reported but with null user info.
		if(jsonObject.HasField("GoogleUser")) {
			googleUserInfo = new AdvancedUserData();
			googleUserInfo.type = 4;
            googleUserInfo.json2Data(jsonObject.GetField("GoogleUser"));
        }

        NetworkRequestManager.GetInstance().recieveAuthQuizAccount(result, googleUserInfo);
	}
}
