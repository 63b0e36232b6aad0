/// <summary>
/// ビギナーズミッション1件 (beginnerMission の "BeginnerMissionItem")
/// </summary>
public class BeginnerMissionItemData : AbstractData
{
	public int missionID;
	public string mainText = string.Empty;
	public string subText = string.Empty;
	public string detailText = string.Empty;
	public string errorMessage = string.Empty;
	public string tipsImageName = string.Empty;
	public string evolutionPageURL = string.Empty;
	public int dialogType;
	public int jumpSceneType;				// 遷移先
	public int jumpSubSceneType;
	public int jumpSubSceneType2;
	public bool isAchieve;					// 達成済み
	public bool isGotReward;				// 受領済み

	// 報酬
	public int rewardType;					// Consts.PRESENT_TYPE
	public int rewardCount;
	public string rewardValUnit = string.Empty;
	public string rewardImage = string.Empty;
	public string shoutImage = string.Empty;
	public CardData rewardCard;

	public override void json2Data(JSONObject jsonObject)
	{
		missionID = getJsonIntField(jsonObject, "missionId", 0);
		mainText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "mainText"), true);
		subText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "subText"), true);
		detailText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "detailText"), true);
		errorMessage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "errMsg"), true);
		tipsImageName = getJsonStrField(jsonObject, "tipsImg");
		evolutionPageURL = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evolUrl"));
		dialogType = getJsonIntField(jsonObject, "dialogType", 0);
		jumpSceneType = getJsonIntField(jsonObject, "jumpScene", 0);
		jumpSubSceneType = getJsonIntField(jsonObject, "jumpSubScene", 0);
		jumpSubSceneType2 = getJsonIntField(jsonObject, "jumpSubScene2", 0);
		isAchieve = getJsonBoolField(jsonObject, "isAchieve", false);
		isGotReward = getJsonBoolField(jsonObject, "isGotReward", false);

		rewardType = getJsonIntField(jsonObject, "rwdType", 0);
		rewardCount = getJsonIntField(jsonObject, "rwdNum", 0);
		rewardValUnit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rwdUnit"));
		rewardImage = getJsonStrField(jsonObject, "rwdImg");
		shoutImage = getJsonStrField(jsonObject, "shoutImg");
		if (jsonObject.HasField("card"))
		{
			rewardCard = new CardData();
			rewardCard.json2CardDataWithId(jsonObject.GetField("card"));
		}
	}

	public bool IsGotReward()
	{
		return isGotReward;
	}

	public override bool validateData()
	{
		return missionID > 0;
	}
}
