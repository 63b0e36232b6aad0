using System.Collections;

/// <summary>
/// プレイヤー対戦のランク情報 ("PvnInfo")
/// </summary>
public class PvnData : AbstractData
{
	public int id;
	public string name = string.Empty;			// ランク名
	public string title = string.Empty;			// 称号
	public int nextBattlePoint;					// 次のランクまでのポイント
	public int upBattlePoint;					// 今のランクになったポイント
	public QuestDataForPvn questDataForPvn;
	public ArrayList pvnRewardList = new ArrayList();

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		nextBattlePoint = getJsonIntField(jsonObject, "nextBattlePoint", 0);
		upBattlePoint = getJsonIntField(jsonObject, "upBattlePoint", 0);

		questDataForPvn = null;
		if (jsonObject.HasField("Quest"))
		{
			questDataForPvn = new QuestDataForPvn();
			questDataForPvn.json2Data(jsonObject.GetField("Quest"));
		}

		pvnRewardList = new ArrayList();
		if (jsonObject.HasField("Reward"))
		{
			foreach (JSONObject rewardJson in jsonObject.GetField("Reward").list)
			{
				PvnRewardData reward = new PvnRewardData();
				reward.jsonToReward(rewardJson);
				pvnRewardList.Add(reward);
			}
		}
	}

	public override void printData()
	{
		UnityEngine.Debug.Log("PvnData id:" + id + " name:" + name + " next:" + nextBattlePoint);
	}

	public override bool validateData()
	{
		return true;
	}
}
