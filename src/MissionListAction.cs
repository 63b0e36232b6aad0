/*
 * Fetches the mission list, posting resetNew=1 with the request, and reports the missions as
 * MissionData objects.
 */
using System.Collections;
using System.Collections.Generic;

public class MissionListAction : AbstractNetworkAction
{
	readonly string MISSION_LIST = "list";

	public void request2Server()
	{
		this.url = AbstractNetworkAction.HOST + "/mission/get-list";

		ArrayList datas = new ArrayList();
		datas.Add (new PostData ("resetNew", 1));

		this.preparePostData (datas, null);
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = jsonObject.GetInt(RESULTDATA, RESULT_DATAERROR);
		// A missing RESULTDATA counts as RESULT_DATAERROR, and failures send an empty list.
		if (result < 0) {
			NetworkRequestManager.GetInstance().receiveMissionList(result, new List<MissionData>());
			return;
		}

		// On success each element of the "list" array becomes one MissionData, kept in the
		// server's order.
		JSONObject missionJso = jsonObject.GetField (MISSION_LIST);
		List<MissionData> missions = new List<MissionData> ();
		foreach (JSONObject json in missionJso.list) {
			MissionData data = new MissionData();
			data.json2Data(json);
			missions.Add (data);
		}

		NetworkRequestManager.GetInstance().receiveMissionList(result, missions);
	}
}
