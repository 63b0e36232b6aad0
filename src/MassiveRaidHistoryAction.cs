/*
 * Requests the raid history list and reports it to NetworkRequestManager as MassiveRaidHistoryData
 * objects. A negative result passes null, and a reply without "history" passes an empty list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MassiveRaidHistoryAction : AbstractNetworkAction
{
	public const string TOTAL_NUM = "totalNum";
	public const string HISTORY_INFO = "history";

	/// <summary>
	/// Set from totalNum on each successful reply, and 0 when that field is absent; a failed reply
	/// leaves the previous value in place.
	/// </summary>
	private int totalNum = 0;

	public virtual void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/eachonebattle/history";

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if (result < 0) 
		{
			NetworkRequestManager.GetInstance().recieveMassiveRaidHistory(result, null);
			return;
		}

		totalNum = jsonObject.GetInt(TOTAL_NUM, 0);

		var historyDataList = new List<MassiveRaidHistoryData>();

		if (jsonObject.HasField(HISTORY_INFO))
		{
			ArrayList historyJsons = jsonObject.GetField(HISTORY_INFO).list;

			// History entries are parsed one at a time, in array order.
			foreach (JSONObject historyJson in historyJsons) 
			{
				var historyData = new MassiveRaidHistoryData();
				historyData.json2Data(historyJson);

				historyDataList.Add(historyData);
			}
		}

		NetworkRequestManager.GetInstance().recieveMassiveRaidHistory(result, historyDataList);
	}
}
