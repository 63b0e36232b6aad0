/*
 * Sends a set-password request for a Google account and reports the result code to
 * receiveSetPasswordGoogleAccount. On failure the secondary code is preferred.
 */
using UnityEngine;

public class GoogleAccountSetPasswordAction : AbstractNetworkAction {

	public GoogleAccountSetPasswordAction() : base() {
        
	}

	/// <summary>
    /// サーバーに登録データを送る
    /// </summary>
	public void request2Server () {
		// URL結合
		url = HOST + "/advanced/setgooglepassword";
		
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject) {
		// 成功の場合
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0) {
			
			// The secondary code, when present, replaces the negative primary result.
			if(jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				int sub_result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(sub_result);
			}
			else
			{
				NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(result);
			}
			
			return;
		}
		
		NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(result);
	}
}
