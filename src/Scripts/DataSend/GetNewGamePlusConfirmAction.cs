/*
 * Requests the new-game-plus confirmation and passes a result code plus the parsed data, or null
 * on failure, to getNewGamePlusConfirmRegistered.
 */
using UnityEngine;

public class GetNewGamePlusConfirmAction : AbstractNetworkAction {


	public void request2Server() {
		// URL結合
		url = HOST + "/item/get-new-game-plus-confirm";
		
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject) {
		// 成功の場合
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0) {
			
			// On failure the secondary code, when present, is reported instead of the primary one;
			// either way the data argument is null.
			if(jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				int sub_result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				NetworkRequestManager.GetInstance().getNewGamePlusConfirmRegistered(sub_result,null);
			}
			else
			{
				NetworkRequestManager.GetInstance().getNewGamePlusConfirmRegistered(result,null);
			}
			
			return;
		}
		
		// レスポンス解析
		GetNewGamePlusConfirmData getNewgamePlusConfirmData = new GetNewGamePlusConfirmData();
		// The whole response object is handed to json2Data, not a subfield.
		getNewgamePlusConfirmData.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().getNewGamePlusConfirmRegistered(result,getNewgamePlusConfirmData);
	}
}
