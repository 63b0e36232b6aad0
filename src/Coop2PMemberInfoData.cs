/**
 * チームメイト情報
 **/
public class Coop2PMemberInfoData : Coop2PSocketDataBase
{
	/// <summary>
	/// Teammate summary: overall HP ratio and the dead flag.
	/// </summary>
	public float allHpRatio;		// 全体のHPの割合
	public bool isDead;			// 死んだかどうか
}
