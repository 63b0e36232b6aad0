/*
 * Claims the reward of one mission by posting MissionID as "missionId". It reports the result
 * code, a resultStatus value and an isUpdate flag.
 */
using System.Collections;

public class MissionGetRewardAction : AbstractNetworkAction
{
	private int missionID;

	public int MissionID
	{
		get { return missionID; }
		set { missionID = value; }
	}

	public void request2Server()
	{
		this.url = AbstractNetworkAction.HOST + "/mission/get-reward";

		ArrayList datas = new ArrayList();
		datas.Add (new PostData ("missionId", this.missionID.ToString ()));

		this.preparePostData (datas, null);

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		// A reply without RESULTDATA gives RESULT_DATAERROR as the code; on failure the status is
		// reported as 0 and isUpdate as false.
		int result = jsonObject.GetInt (RESULTDATA, RESULT_DATAERROR);
		if (result < 0) {
			NetworkRequestManager.GetInstance().receiveMissionGetReward(result, 0, false);
			return;
		}

		int resultStatus = jsonObject.GetInt("resultStatus", 0);
		// isUpdate is true only when rfrshTab equals exactly 1; a missing field counts as 0.
		bool isUpdate = (jsonObject.GetInt("rfrshTab", 0) == 1) ? true : false;
		NetworkRequestManager.GetInstance().receiveMissionGetReward(result, resultStatus, isUpdate);
	}
}
