// 2014-05-23
// ショウトパケット
// 生成して渡されたデータのシリアライズ

public class RaidNewShoutModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public NewShoutData data = new NewShoutData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a new object; otherwise the shout ID and type are appended to the
        // caller's object.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //ショウトID
        obj.AddField(PKT_K_NEW_SHOUT_ID, data.shoutID);
        //ショウトタイプ
        obj.AddField(PKT_K_NEW_SHOUT_TYPE, data.shoutType);

        // Both shout fields sit at top level beside the header that the base call adds before
        // returning the JSON text.
        return base.Serialize(obj);
    }
}
