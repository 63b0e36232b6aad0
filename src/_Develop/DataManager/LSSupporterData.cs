/*
 * Declares the data shapes for a supporter's saved state. LSSupporterData holds one
 * LSSupportBattleActionData, which in turn holds an LSSupportActionCondition, an LSSkillData and
 * an array of LSSpecialPanelData.
 */
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LocalSave支援キャラ用のデータ保持クラス.
/// </summary>
public class LSSupportActionCondition
{
    public int percent;
    public int[] quizTypes;
    public bool isBossOnly;
    /// <summary>
    /// Starts as an empty array, so a new instance has no trigger enemies rather than a null array.
    /// </summary>
    public int[] triggerEnemies = new int[0];
}

/// <summary>
/// LocalSave支援キャラ用のデータ保持クラス.
/// </summary>
public class LSSupportBattleActionData
{
    public string assetName;
	public int assetVersion;
	public string panelImg;
	public string panelBgImg;
	public LSSupportActionCondition condition;
	public LSSkillData skillData;
	public LSSpecialPanelData[] spPanelDataList;
	public int actionInterval;
    public string assetNameAdditional;
	public int assetVersionAdditional;
}

public class LSSupporterData
{
	public int id;
	public LSSupportBattleActionData battleAction;
    public string cardAssetName = string.Empty;
	public int cardAssetVer;
	public int supporterType;
	/// <summary>
	/// currentSpTurn is an XorInt, not a plain int like the other turn counters.
	/// </summary>
	public XorInt currentSpTurn;
	public int currentQuizTurn;
	public bool isFirstTurnUpdate;
	public int buttleTurnCount;
	public bool isHighlight;
	public bool isRuntimeSupporterSkill;
    public string naviText1 = string.Empty;
    public string naviText2 = string.Empty;
	public int currentSkillLimit;
	public int maxSkillLimit;
	public int canUseSkillState;
}
