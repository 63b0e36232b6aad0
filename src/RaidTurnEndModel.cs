/// <summary>
/// Reads turn-end state from a received JSON object: the dead flag, the death attribute and the
/// resurrection count; the died key is reused by RaidMemberInfoModel, and the count key comes from
/// RaidDiedData.
/// </summary>
public class RaidTurnEndData : ReceiveDataBase
{
    //----------------------------------
    // Fields
    //----------------------------------
    public bool isDied;	// 死んでいるかどうか
    public int isDeadAttr;	// 死んだかどうか（攻撃属性)
    public int resurrectionCount;		// 復活数カウント

    public static readonly string RAID_IS_DIED = "died"; //ターン終了時の死んでいるかどうか
    public static readonly string RAID_IS_DEAD_ATTR = "da"; //死んだかどうか（攻撃属性)、無い場合0

    public override void Deserialize(JSONObject jsonObj)
    {
        isDied = jsonObj.GetBool(RAID_IS_DIED);
        isDeadAttr = jsonObj.GetInt(RAID_IS_DEAD_ATTR);
        resurrectionCount = jsonObj.GetInt(RaidDiedData.RESURRECTION_COUNT);
    }
}
