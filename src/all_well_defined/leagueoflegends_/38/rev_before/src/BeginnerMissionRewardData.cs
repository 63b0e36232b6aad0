/// <summary>
/// ビギナーズミッションの表示用データ (BeginnerMissionItemData から作る)
/// </summary>
public class BeginnerMissionRewardData
{
	public int missionID;
	public int dialogType;
	public bool m_isAchieve;
	public bool isGotReward;
	public Consts.PRESENT_TYPE m_type;
	public int rewardCount;
	public string rewardValUnit;
	public string m_rewardImage;
	public string shoutImage;
	public CardData m_cardData;

	public BeginnerMissionRewardData(BeginnerMissionItemData item)
	{
		missionID = item.missionID;
		dialogType = item.dialogType;
		m_isAchieve = item.isAchieve;
		isGotReward = item.IsGotReward();
		m_type = (Consts.PRESENT_TYPE)item.rewardType;
		rewardCount = item.rewardCount;
		rewardValUnit = item.rewardValUnit;
		m_rewardImage = item.rewardImage;
		shoutImage = item.shoutImage;
		m_cardData = item.rewardCard;
	}

	public bool HasImage()
	{
		return !string.IsNullOrEmpty(m_rewardImage);
	}

	public bool HasShoutImage()
	{
		return !string.IsNullOrEmpty(shoutImage);
	}
}
