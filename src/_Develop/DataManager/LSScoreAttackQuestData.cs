using System.Collections.Generic;

/// <summary>
/// LocalSaveスコアアタック用のデータ.
/// </summary>
public class LSScoreAttackQuestData
{
	public int currentScore;
	public int initScore;
	public int excellentScore;
	public int inCorrectScore;
	public int deadCardScore;
	public Dictionary<string, int> difficultScoreDict;
	public Dictionary<int, int> killEnemyScoreDict;
	public Dictionary<int, int> killOrderScoreDict;
	public int useSkillPoint;
	public bool isAlreadyGetBonus;
	public List<ScoreAttackQuestData.ScoreAttackRankInfo> rankInfoList;
	public int scoreMin;
	public int scoreMax;
	public int effectLevelThrsM;
	public int effectLevelThrsL;
	public string rulePageUrl;
	public string rulePageTitle;
	public string bgImage;
}
