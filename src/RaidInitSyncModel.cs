/// <summary>
/// Serializes an initial battle sync: enemy HP, enemy ailment, the current raid quiz number and the
/// quiz gauge are written as flat fields, then RaidModelBase adds the header and converts the whole
/// object to text.
/// </summary>
public class RaidInitSyncModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidInitSyncData data = new RaidInitSyncData();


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
        obj.AddField(PKT_K_ENEMY_HP, data.enemyHP);

        //状態異常
        obj.AddField(PKT_K_ENEMY_AILMENT, data.enemyAilment);
        obj.AddField(PKT_K_RAID_QUIZ_NO, data.raidQuizNo);
        obj.AddField(PKT_K_RAID_QUIZ_GAUGE, data.raidQuizGauge);

        return base.Serialize(obj);
    }
}
