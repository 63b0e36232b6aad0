/// <summary>
/// Holds one login quiz reward tier parsed from JSON: its correct-answer count, text, numeric
/// rewards, optional card and whether it was already received. json2Data fills the fields through
/// the private keys, and getRewardType picks the one reward type to show.
/// </summary>
public class LoginQuizRewardData : AbstractData {
	public int id;
	public int correctCount;
	public string mainText;
	public int rewardCrystal;
	public int rewardFriendPt;
	public int rewardGoldPt;
	public int rewardExp;
	public CardData cardData;
	public bool isGetReward;

	private readonly string ID = "id";
	private readonly string CORRECT_COUNT = "correctCnt";
	private readonly string MAIN_TEXT = "mainText";
	private readonly string REWARD_CRYSTAL = "rewardCrystalCnt";
	private readonly string REWARD_FRIEND = "rewardFriendPt";
	private readonly string REWARD_GOLD = "rewardGoldPt";
	private readonly string REWARD_EXP = "rewardExp";
	private readonly string REWARD_CARD = "rewardCard";
	private readonly string STATUS = "rewardStatus";

	public LoginQuizRewardData()
	{
		
	}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, ID);
		correctCount = getJsonIntField(jsonObject, CORRECT_COUNT);
		mainText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, MAIN_TEXT));
		rewardCrystal = getJsonIntField(jsonObject, REWARD_CRYSTAL);
		rewardFriendPt = getJsonIntField(jsonObject, REWARD_FRIEND);
		rewardGoldPt = getJsonIntField(jsonObject, REWARD_GOLD);
		rewardExp = getJsonIntField(jsonObject, REWARD_EXP);
		// Any nonzero status counts as received, e.g. 2 gives true and 0 gives false.
		isGetReward = (getJsonIntField(jsonObject, STATUS) != 0);

		JSONObject card = jsonObject.GetField(REWARD_CARD);
		// The card field must be present; a JSON null leaves cardData null, otherwise a new
		// CardData is parsed from it.
		if (card.type != JSONObject.Type.NULL)
		{
			cardData = new CardData();
			cardData.json2CardData(card);
		}
	}

	public void printData()
	{
		if (cardData != null)
		{
			cardData.printCardData();
		}
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// プレゼントの種類を返却する
	/// </summary>
	/// <returns>カードかクリスタルかFPかGPかEXP</returns>
	public Consts.PRESENT_TYPE getRewardType()
	{
		// Checks in a fixed priority: card, crystal, friend points, gold, exp; e.g. crystal 0,
		// friend points 5 and gold 100 give FP. With nothing positive it still returns MONEY.
		if(cardData != null){
			return Consts.PRESENT_TYPE.CARD;
		}else if(rewardCrystal > 0){
			return Consts.PRESENT_TYPE.CRYSTAL;
		}else if(rewardFriendPt > 0){
			return Consts.PRESENT_TYPE.FP;
		}else if(rewardGoldPt > 0){
			return Consts.PRESENT_TYPE.MONEY;
		}else if(rewardExp > 0){
			return Consts.PRESENT_TYPE.EXP;
		}
		//存在しない場合はゴールドを表示
		return Consts.PRESENT_TYPE.MONEY;
	}
}
