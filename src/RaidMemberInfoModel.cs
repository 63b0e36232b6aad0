/// <summary>
/// Serializes a member status update: the overall HP ratio, the died-info sync flag, the dead flag
/// and the resurrection count; the last two keys come from RaidTurnEndData and RaidDiedData, so
/// receivers read them the same way as in those packets.
/// </summary>
public class RaidMemberInfoModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidMemberInfoData data = new RaidMemberInfoData();

    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //HP
        obj.AddField(PKT_K_MEMBER_ALL_HP_RATIO, data.allHpRatio);

		obj.AddField(RaidMemberInfoData.IS_SYNC_DIED_INFO, data.isSyncDiedInfo);
        obj.AddField(RaidTurnEndData.RAID_IS_DIED, data.isDied);
        obj.AddField(RaidDiedData.RESURRECTION_COUNT, data.resurrectionCount);

        return base.Serialize(obj);
    }
}
