/*
 * Requests defence room info and passes the result code to ReceiveDefenceRoomInfo, with a parsed
 * DefenceRoomInfoData or, when the code is negative, null; request2Server is virtual and may be
 * overridden.
 */
using UnityEngine;

public class DefenceRoomInfoAction : AbstractNetworkAction
{
	public virtual void request2Server()
	{
		url = HOST + "/defenders/info";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceRoomInfoData data = new DefenceRoomInfoData();

		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceRoomInfo(apiResult, null);
			return;
		}

		data.Json2Data(json);
        
		NetworkRequestManager.GetInstance().ReceiveDefenceRoomInfo(apiResult,data);
	}
}
