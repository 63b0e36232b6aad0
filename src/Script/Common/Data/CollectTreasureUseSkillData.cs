/// <summary>
/// トレジャー集めてスキル：溢れ回避用のデータ (クエストステップの "crrntPrm"、"prmLmtCnt")
/// </summary>
public class CollectTreasureUseSkillData
{
	public int currentParam;		// 現在の所持数
	public int paramLimitCount;		// 所持上限
	public int useParam;			// スキルで使った数
}
