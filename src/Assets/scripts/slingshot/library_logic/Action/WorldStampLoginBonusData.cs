using System.Collections.Generic;

/// <summary>
/// ログインボーナス1件 (stampGet の "LoginBonus")
/// </summary>
public class WorldStampLoginBonusData : AbstractData
{
	/// <summary>
	/// 報酬1日分
	/// </summary>
	public class RewardInfo
	{
		public int type;				// Consts.SUBMISSION_REWARD_TYPE
		public int val;
		public int receiveStatus;		// 0:未受領 1:受領済み
		public CardData card;
	}

	/// <summary>
	/// ログインボーナスのガチャ
	/// </summary>
	public class LoginBonusGachaInfo
	{
		public int loginBonusId;
		public int gachaId;
		public string token = string.Empty;
	}

	public int id;
	public string title = string.Empty;
	public string bodyText = string.Empty;
	public string imgName = string.Empty;
	public int day;						// 今日の日数
	public List<RewardInfo> rewardList = new List<RewardInfo>();
	public LoginBonusGachaInfo gachaInfo;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		bodyText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"), true);
		imgName = getJsonStrField(jsonObject, "img");
		day = getJsonIntField(jsonObject, "day", 0);

		rewardList = new List<RewardInfo>();
		if (jsonObject.HasField("reward"))
		{
			foreach (JSONObject rewardJson in jsonObject.GetField("reward").list)
			{
				RewardInfo reward = new RewardInfo();
				reward.type = getJsonIntField(rewardJson, "type", 0);
				reward.val = getJsonIntField(rewardJson, "val", 0);
				reward.receiveStatus = getJsonIntField(rewardJson, "rcvStatus", 0);
				if (rewardJson.HasField("card"))
				{
					reward.card = new CardData();
					reward.card.json2CardDataWithId(rewardJson.GetField("card"));
				}
				rewardList.Add(reward);
			}
		}

		gachaInfo = null;
		if (jsonObject.HasField("gacha"))
		{
			JSONObject gachaJson = jsonObject.GetField("gacha");
			gachaInfo = new LoginBonusGachaInfo();
			gachaInfo.loginBonusId = id;
			gachaInfo.gachaId = getJsonIntField(gachaJson, "gachaId", 0);
			gachaInfo.token = getJsonStrField(gachaJson, "token");
		}
	}

	public override bool validateData()
	{
		return id > 0;
	}
}
