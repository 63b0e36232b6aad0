// 新規プレイヤの受信時に参加人数をサーバに通知する
public class RaidMemberFromServerModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる
    public RaidMemberFromServerData data = new RaidMemberFromServerData();


    /// <summary>
    /// Writes the participant count under PKT_K_NODE_MEMBER_NUM on top of the shared header fields
    /// and returns the resulting JSON text.
    /// </summary>
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //参加人数
        obj.AddField(PKT_K_NODE_MEMBER_NUM, data.memberNum);

        return base.Serialize(obj);
    }
}
