/*
 * Claims the rewards of several missions in one request and reports to NetworkRequestManager one
 * resultStatus for each entry of "resultStatusArray".
 */
using System.Collections;
using System.Collections.Generic;

public class MissionGetRewardMultAction : AbstractNetworkAction
{
	public void request2Server()
	{
		this.url = AbstractNetworkAction.HOST + "/mission/get-reward-multi";

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		List<int> resultStatues = new List<int> ();

		int result = jsonObject.GetInt(RESULTDATA, RESULT_DATAERROR);
		// Failure sends the still-empty status list rather than null.
		if (result < 0) {
			NetworkRequestManager.GetInstance().receiveMissionGetRewardTogether(result, resultStatues);
			return;
		}

		if (jsonObject.HasField ("resultStatusArray")) {
			ArrayList jsonList = jsonObject.GetField("resultStatusArray").list;
			if (jsonList != null && jsonList.Count > 0) {
				foreach (JSONObject json in jsonList) {
					// An entry without resultStatus adds 0, so the list has the same length as the
					// array.
					int resultStatus = json.GetInt("resultStatus", 0);
					resultStatues.Add(resultStatus);
				}
			}
		}

		NetworkRequestManager.GetInstance().receiveMissionGetRewardTogether(result, resultStatues);
	}
}
