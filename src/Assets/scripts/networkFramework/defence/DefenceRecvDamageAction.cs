/*
 * Requests the member turn result and, unless the result code is negative, reads the whole reply
 * into a DefenceRecvDamageData for ReceiveDefenceRecvDamage; on error the receiver gets null
 * instead.
 */
using UnityEngine;

public class DefenceRecvDamageAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = HOST + "/defenders/mamberturnresult";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceRecvDamage(apiResult, null);
			return;
		}

		DefenceRecvDamageData data = new DefenceRecvDamageData();

		data.json2Data(json);
        
		NetworkRequestManager.GetInstance().ReceiveDefenceRecvDamage(apiResult, data);
	}

}
