/*
 * Requests defence member data, reading the top-level fields into a DefenceMemberInfoData and each
 * element of member into a DefenceMemberData. It then passes both, with the result code, to
 * ReceiveDefenceMember.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceMemberDataAction : AbstractNetworkAction
{

	public void request2Server()
	{
		url = HOST + "/defenders/member";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		DefenceMemberInfoData memberInfo = new DefenceMemberInfoData();
		List<DefenceMemberData> list = new List<DefenceMemberData>();

		JSONObject json = decrypt2JSON(rawDecryptedData);

		int apiResult = (int)json.GetField("resultData").n;

		//エラー
		if (apiResult < 0)
		{
			// A negative result code ends here with null info and the still-empty member list.
			NetworkRequestManager.GetInstance().ReceiveDefenceMember(apiResult, null, list);
			return;
		}

		memberInfo.Json2Data(json);

		if (json.HasField("member"))
		{
			JSONObject jsonObjMember = json.GetField("member");
			foreach (JSONObject jsonMem in jsonObjMember.list)
			{
				DefenceMemberData memberData = new DefenceMemberData();
				memberData.Json2Data(jsonMem);
				list.Add(memberData);
			}

		}

		NetworkRequestManager.GetInstance().ReceiveDefenceMember(apiResult, memberInfo, list);
	}

}
