/*
 * Requests one page of the total ranking and parses it in the same way as the team ranking, but
 * into DefenceRankingData entries passed to ReceiveDefenceTotalRanking.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceTotalRankingAction : AbstractNetworkAction
{
	public void request2Server(int pageNo)
	{
		// startOrder is always 1 and only the page varies: pageNo 3 gives HOST +
		// "/defendersranking/total?startOrder=1&pageNo=3".
		url = HOST + "/defendersranking/total" + "?startOrder=1" + "&pageNo=" + pageNo.ToString();
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceRankingInfoData info = new DefenceRankingInfoData();
		List<DefenceRankingData> list = new List<DefenceRankingData>();

		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			// On a negative code the info is null and the list stays empty.
			NetworkRequestManager.GetInstance().ReceiveDefenceTotalRanking(apiResult,null,list);
			return;
		}

		info.json2Data(json);

		if (json.HasField("rankings"))
		{
			JSONObject jsonObjRankings = json.GetField("rankings");
			foreach (JSONObject jsonRankings in jsonObjRankings.list)
			{
				DefenceRankingData data = new DefenceRankingData();
				data.Json2Data(jsonRankings);
				list.Add(data);
			}

		}

		NetworkRequestManager.GetInstance().ReceiveDefenceTotalRanking(apiResult,info, list);
	}

}
