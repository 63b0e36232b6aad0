/// <summary>
/// Serializes a death notice with the member's dno and resurrection count, keyed by constants on
/// RaidDiedData; RaidMemberInfoModel and RaidTurnEndData reuse the same resurrection count key.
/// </summary>
public class RaidDiedModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidDiedData data = new RaidDiedData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //誰が死んだか
        obj.AddField(RaidDiedData.DIE_NO, data.dno);
        obj.AddField(RaidDiedData.RESURRECTION_COUNT, data.resurrectionCount);

        return base.Serialize(obj);
    }
}
