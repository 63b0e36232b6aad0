// ログインしましたアピール
public class RaidLoginModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidLoginStatusData data = new RaidLoginStatusData();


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

        //ログイン状態
        obj.AddField(PKT_K_LOGIN_STATUS, data.IsLogin ? 1 : 0);
        //ログイン時刻
        if (data.IsLogin)
        {
            // The login time is written only while logged in and is sent as text, so a logged-out
            // packet carries status 0 and no time field.
            obj.AddField(PKT_K_LOGIN_TIME, data.loginTime.ToString());
        }

        // Returns the JSON text once the base class adds the header.
        return base.Serialize(obj);
    }
}
