// リマッチルームパケット
public class RaidRematchReplyModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidRematchReplyData data = new RaidRematchReplyData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a fresh object.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        // reuqest status	0->not start, 1->request, 2->reject, 3->ok
        obj.AddField("rst", data.status);

        // The reply status sits under rst beside the shared header fields, and the base call
        // returns the complete JSON text for the packet.
        return base.Serialize(obj);
    }
}
