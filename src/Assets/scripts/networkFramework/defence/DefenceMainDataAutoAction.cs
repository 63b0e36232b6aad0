/*
 * Requests automatic defence room data and builds three results: a DefenceRoomData, a
 * DefenceEnemyData list from info and a DefenceLogData list from board. All three go with the
 * result code to ReceiveDefenceMainAuto. On a negative code the room data is null and both lists
 * go out empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenceMainDataAutoAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = HOST + "/defenders/autoinfo";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceRoomData data = new DefenceRoomData();
		List<DefenceEnemyData> list = new List<DefenceEnemyData>();
		List<DefenceLogData> listLog = new List<DefenceLogData>();
		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveDefenceMainAuto(apiResult, null, list, listLog);
			return;
		}

		data.Json2Data(json);

		if (json.HasField("info"))
		{
			ArrayList arrayJson = json.GetField("info").list;
			
			foreach (JSONObject jsonInfo in arrayJson)
			{
				DefenceEnemyData enemyData = new DefenceEnemyData();
				enemyData.Json2Data(jsonInfo);
				// The room data is parsed before this loop so that each enemy can carry its room
				// ID.
				enemyData.roomID = data.roomID;
				list.Add(enemyData);
				
			}
		}


		if (json.HasField("board"))
		{
			ArrayList arrayJson = json.GetField("board").list;

			foreach (JSONObject jsonLog in arrayJson)
			{
				DefenceLogData logData = new DefenceLogData();
				logData.Json2Data(jsonLog);
				listLog.Add(logData);
				
			}
		}
		
		NetworkRequestManager.GetInstance().ReceiveDefenceMainAuto(apiResult, data, list, listLog);
	}

}
