/*
 * Fetches beginner mission data and its list of mission items, then passes both, with the result
 * code, to NetworkRequestManager. On an error result both objects are null. Otherwise each part is
 * parsed only when its key is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary> 初心者ミッションデータを取得するアクション </summary>
public class BeginnerMissionDataAction : AbstractNetworkAction
{
	/// <summary>response用</summary>
	private readonly string BEGINNER_MISSION_DATA = "BeginnerData";
	/// <summary>response用</summary>
	private readonly string BEGINNER_MISSION_ITEM_DATA = "mission";



	/// <summary> 初心者ミッションデータ取得 実行 </summary>
	public void request2Server()
	{
		this.url = HOST + "/mission/get-beginners";
		this.openConnection();
	}



	/// <summary> このアクションを実行したときのレスポンス時に実行される </summary>
	/// <param name="jsonObject">レスポンスのjsonデータ</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultStatus = (int)jsonObject.GetField(RESULTDATA).n;
		if (resultStatus < 0)
		{
			// On error the manager receives null for both the mission data and the item list.
			NetworkRequestManager.GetInstance().RecieveBeginnerMissionData(resultStatus, null, null);
		}
		else
		{
			BeginnerMissionData beginnerMissionData = null;
			// BeginnerData is optional; when it is absent, the mission data passed on stays null.
			if (jsonObject.HasField(BEGINNER_MISSION_DATA))
			{
				var dataJson = jsonObject.GetField(BEGINNER_MISSION_DATA);
				if (dataJson != null)
				{
					beginnerMissionData = new BeginnerMissionData();
					beginnerMissionData.json2Data(dataJson);
				}
			}

			List<BeginnerMissionItemData> beginnerMissionItemDataList = null;
			// The item list is null when the mission key is absent, and empty when the key holds
			// an empty array. Each element must be a JSONObject, because the foreach casts it, and
			// becomes one BeginnerMissionItemData.
			if (jsonObject.HasField(BEGINNER_MISSION_ITEM_DATA))
			{
				beginnerMissionItemDataList = new List<BeginnerMissionItemData>();
				ArrayList itemJsonList = jsonObject.GetField(BEGINNER_MISSION_ITEM_DATA).list;
				foreach (JSONObject itemJson in itemJsonList)
				{
					BeginnerMissionItemData beginnerMissionItemData = new BeginnerMissionItemData();
					beginnerMissionItemData.json2Data(itemJson);
					beginnerMissionItemDataList.Add(beginnerMissionItemData);
				}
			}
			NetworkRequestManager.GetInstance().RecieveBeginnerMissionData(resultStatus, beginnerMissionData, beginnerMissionItemDataList);
		}
	}
}
