// 2014-01-14
// ショウトパケット
public class RaidShoutModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidShoutData data = new RaidShoutData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a new object; otherwise the shout type is added to the caller's
        // object.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //ショウトタイプ
        obj.AddField(PKT_K_SHOUT_TYPE, (int)data.type);

        // The shout type enum travels as an int; the base call adds the header and returns the
        // JSON text.
        return base.Serialize(obj);
    }
}
