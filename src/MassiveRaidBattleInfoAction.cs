/*
 * Requests the member info of a raid room and reports it to NetworkRequestManager as
 * MassiveRaidBattleInfoData objects. A negative result passes null, and a successful reply without
 * "memberInfo" passes an empty list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MassiveRaidBattleInfoAction : AbstractNetworkAction
{
	public const string EP_ID = "epId";
	public const string BATTLE_INFO = "memberInfo";

	public virtual void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/eachonebattle/get-room-info";

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if (result < 0) 
		{
			NetworkRequestManager.GetInstance().recieveMassiveRaidBattleInfoList(result, null);
			return;
		}

		var battleInfoDataList = new List<MassiveRaidBattleInfoData>();

		if (jsonObject.HasField(BATTLE_INFO))
		{
			ArrayList battleInfoJsons = jsonObject.GetField(BATTLE_INFO).list;

			// Each element of the memberInfo array is parsed into its own
			// MassiveRaidBattleInfoData and kept in the server's order.
			foreach (JSONObject battleInfoJson in battleInfoJsons) 
			{
				var battleInfoData = new MassiveRaidBattleInfoData();
				battleInfoData.json2Data(battleInfoJson);

				battleInfoDataList.Add(battleInfoData);
			}
		}

		NetworkRequestManager.GetInstance().recieveMassiveRaidBattleInfoList(result, battleInfoDataList);
	}
}
