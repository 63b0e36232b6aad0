/*
 * Turn-end sync values: a death flag and attribute, a resurrection count, a genre selector, and
 * HP, ID and turn arrays for up to five enemies, plus their JSON key names.
 */
using System;


[Serializable]
public class Coop2PTurnEndData : Coop2PSocketDataBase
{
    public bool isDied = false;
	public int isDeadAttr = 0;
	public int resurrectionCnt = 0;
	public int genreSelectorNo;

    /// <summary>
    /// All three arrays get ENEMY_MAX slots, zero-filled until set.
    /// </summary>
    private const int ENEMY_MAX = 5;

    public int[] enemiesHp = new int[ENEMY_MAX];
    public int[] enemiesID = new int[ENEMY_MAX];
    public int[] enemiesTurn = new int[ENEMY_MAX];

	public static readonly string RAID_IS_DIED = "died";
    public static readonly string RAID_IS_DEAD_ATTR = "da";
    public static readonly string RAID_RESURRECTION_COUNT = "rcount";

    public static readonly string SYNC_ENEMY_ID = "seid";
    public static readonly string SYNC_ENEMY_HP = "sehp";
    public static readonly string SYNC_ENEMY_TURN = "seturn";
    public static readonly string SYNC_GENRE_SELECTOR = "sgsr";
}
