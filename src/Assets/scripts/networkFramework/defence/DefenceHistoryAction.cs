/*
 * Requests the defence history and turns the decrypted reply into a DefenceHistoryInfoData plus a
 * list with one DefenceHistoryData for each element of HistoryData. It then hands both, with the
 * result code, to NetworkRequestManager.ReceiveDefenceHistory.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceHistoryAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = HOST + "/";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceHistoryInfoData infoData = new DefenceHistoryInfoData();
		List<DefenceHistoryData> list = new List<DefenceHistoryData>();

		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			// A negative result code stops parsing here; the receiver gets null info and an empty
			// list, never a null list.
			NetworkRequestManager.GetInstance().ReceiveDefenceHistory(apiResult,null,list);
			return;
		}

		infoData.Json2Data(json);

		if (json.HasField("HistoryData"))
		{
			JSONObject jsonObjHistory = json.GetField("HistoryData");
			foreach (JSONObject jsonHis in jsonObjHistory.list)
			{
				DefenceHistoryData historyData = new DefenceHistoryData();
				historyData.Json2Data(jsonHis);
				list.Add(historyData);
			}

		}

		NetworkRequestManager.GetInstance().ReceiveDefenceHistory(apiResult,infoData, list);
	}

}
