/*
 * Holds per-area fields of memoirs data as public defaults: empty strings, zero ids and counts,
 * default DateTime values and a false read flag.
 */
using System;
public partial class MemoirsData
{
	// ----- メンバー変数 -----
	public string name = string.Empty;
	public string bgImg = string.Empty;
	public Int32 requiredRating = 0;
	public Int32 requiredArea = 0;
	public DateTime openAt = new DateTime();
	public DateTime closeAt = new DateTime();
	public DateTime areaCloseAt = new DateTime();
	public int closedFlag = 0;
	public Int32 nextAreaId = 0;
    public int isTutorial = 0;
    public int order = 0;
    public bool isReadTalkScript = false;
    public Int32 areaId = 0;
    public string symbol = string.Empty;
}
