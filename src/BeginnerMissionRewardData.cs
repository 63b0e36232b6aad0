/// <summary>
/// ビギナーズミッションの報酬表示用データ (BeginnerMissionItemData から作る)
/// </summary>
public class BeginnerMissionRewardData : AbstractRewardWindow.RewardData
{
	public int missionID;
	public int dialogType;
	public bool isGotReward;
	public int rewardCount;
	public string rewardValUnit;

	public BeginnerMissionRewardData(BeginnerMissionItemData item)
	{
		missionID = item.missionID;
		dialogType = item.dialogType;
		isGotReward = item.IsGotReward();
		rewardCount = item.rewardCount;
		rewardValUnit = item.rewardValUnit;

		// The fields from here on fill the base RewardData members used by the shared reward
		// window. rewardCount goes to both rewardCount and m_rewardNum.
		m_isAchieve = item.isAchieve;
		m_rewardNum = item.rewardCount;
		m_rewardMainText = item.mainText;
		m_rewardSubText = item.subText;
		m_rewardImage = item.rewardImage;
		m_cardData = item.rewardCard;
		// rewardType must hold a Consts.PRESENT_TYPE value.
		m_type = (Consts.PRESENT_TYPE)item.rewardType;
		shoutImage = item.shoutImage;
	}
}
