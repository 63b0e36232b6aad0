/*
 * Asks the server to create a Google-linked account and reports only a result code to
 * recieveCreateQuizAccount. The error constants name the negative codes callers can compare
 * against.
 */
using UnityEngine;

public class GoogleAccountCreateAction : AbstractNetworkAction {

	public const int ERROR_ALREADYADVANCEDUSER = -1; //すでにアドバンスドユーザーに登録されている
	public const int ERROR_NOTVALIDGOOGLEACCOUNT = -2; //引き継げるアカウントじゃない。
	public const int ERROR_GOOGLEACCOUNTALREADYREGISTERED = -3; //アカウント引き継ぎでもアカウントが登録済み

	public GoogleAccountCreateAction() : base() {
        
	}

	/// <summary>
    /// サーバーに登録データを送る
    /// </summary>
	public void request2Server () {
		// URL結合
		url = HOST + "/register/creategoogleaccount";
		
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject) {
		// 成功の場合
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0) {
			
			// When a secondary code exists it is reported instead of the primary negative result.
			if(jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				int sub_result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().recieveCreateQuizAccount(sub_result);
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result);
			}
			
			return;
		}
		
		// Success passes only the result code; the response body is not read further.
		NetworkRequestManager.GetInstance().recieveCreateQuizAccount(result);
	}
}
