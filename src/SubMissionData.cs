/// <summary>
/// Plain container of sub-mission fields with no parsing or behaviour.
/// </summary>
public class SubMissionData {
	public int clearFlag;
	public int smId;
	public string conditionText;
	public int[] submissionReward;
	public CardData cardData;
	public int manaPlusLimit;
}
