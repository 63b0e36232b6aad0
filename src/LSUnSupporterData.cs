/// <summary>
/// Declares plain public-field holders for saved un-supporter data: a condition, a battle action
/// that nests that condition with enemy skill data and special panels, and the top-level record.
/// </summary>
public class LSUnSupportActionCondition
{
	public int percent;
	public int[] quizTypes;
	public bool isBossOnly;
}

public class LSUnSupportBattleActionData
{
	public string assetName;
	public int assetVersion;
	public string panelImg;
	public string panelBgImg;
	public LSUnSupportActionCondition condition;
	public LSEnemySkillData skillData;
	public int enemyActionInterval;
	public LSSpecialPanelData[] enemySpPanelDataList;
}

public class LSUnSupporterData
{
	public int id;
	public LSUnSupportBattleActionData battleAction;
	public int unSupporterType;
	public int currentTurn;
	public bool isDonePanelChange;
	public bool isFirstTurnUpdate;
	public int buttleTurnCount;
}
