/*
 * Requests the quest list for a room and an enemy. It parses the quest, the defended members and
 * the helper info, stores the helpers on GameManager and hands the rest to NetworkRequestManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//迎撃クエストレスポンス
public class DefenderQuestAction : AbstractNetworkAction
{
	public DefenderQuestAction()
	{
	}


	//リクエスト
	public void request2Server(long roomID, int enemy_unique_id)
	{
		//URL
		url = HOST + "/quest/list?esid=" + enemy_unique_id.ToString() + "&rmid=" + roomID.ToString();

		//データ取得開始
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		List<DefenceQuestMemberData> memberDataList = new List<DefenceQuestMemberData>();

		// Reads RESULTDATA directly. A negative value returns early with null quest data and an
		// empty member list.
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		//エラー発生時は早期リターン
		if (result < 0)
		{
			NetworkRequestManager.GetInstance().recieveDefenderQuestData(result, null, memberDataList);
			return;
		}

		//データモデル化、送信実施
		QuestData questData = (QuestData)JsonManager.parseJson("Quest", jsonObject)[0];
        
        //防衛対象のメンバーの情報を取る
        if(jsonObject.HasField("defmember"))
        {
			ArrayList defenseMembersInfoArray = jsonObject.GetField("defmember").list;
			foreach (JSONObject dmObject in defenseMembersInfoArray)
			{
				var menberData = new DefenceQuestMemberData();
				menberData.Json2Data(dmObject);
				memberDataList.Add(menberData);
			}
		}

		//HelperVersion Helper情報を受け取る
		ArrayList helperInfo = JsonManager.parseJson("helpinfo", jsonObject);
		// Helpers are set only when helpinfo parses to at least two items, a version string first
		// and a HelperData array second. Otherwise GameManager's helper state is left as it was.
		if(helperInfo != null && helperInfo.Count >= 2)
		{
			string helperVersion = (string)helperInfo[0];
			HelperData[] helpers = (HelperData[])helperInfo[1];
			GameManager.GetInstance().SetHelperVersion(helperVersion);
			GameManager.GetInstance().SetHelpers(helpers);
		}

		NetworkRequestManager.GetInstance().recieveDefenderQuestData(result, questData, memberDataList);
	}
}
