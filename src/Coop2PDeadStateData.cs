/// <summary>
/// Reports a member's incapacitated flag, HP ratio and resurrection count to peers.
/// </summary>
public class Coop2PDeadStateData : Coop2PSocketDataBase
{
	public bool isDead;				//戦闘不能かどうか
	public float hpRatio;			//ＨＰの割合

	public int resurrectionCnt;		//蘇生回数

	public static readonly string PKT_K_MEMBER_RESURRECTION_CNT = "rcount";
}
