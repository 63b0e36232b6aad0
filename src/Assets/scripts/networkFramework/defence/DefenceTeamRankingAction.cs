/*
 * Requests the team ranking, reading the top-level fields into a DefenceRankingInfoData and each
 * rankings element into a DefenceRankingTeamData. It then passes both, with the result code, to
 * ReceiveDefenceTeamRanking.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceTeamRankingAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = HOST + "/defendersranking/team";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceRankingInfoData info = new DefenceRankingInfoData();
		List<DefenceRankingTeamData> list = new List<DefenceRankingTeamData>();

		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			// Negative result codes skip parsing; the receiver gets null info and an empty list,
			// never a null list.
			NetworkRequestManager.GetInstance().ReceiveDefenceTeamRanking(apiResult, null, list);
			return;
		}

		info.json2Data(json);

		if (json.HasField("rankings"))
		{
			JSONObject jsonObjRankings = json.GetField("rankings");
			foreach (JSONObject jsonRankings in jsonObjRankings.list)
			{
				DefenceRankingTeamData data = new DefenceRankingTeamData();
				data.Json2Data(jsonRankings);
				list.Add(data);
			}

		}

		NetworkRequestManager.GetInstance().ReceiveDefenceTeamRanking(apiResult, info, list);
	}

}
