// 2014-10-27
// レイド参加要求

public class RaidRegisterModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる


    //----------------------------------
    // Fields
    //----------------------------------
	public long lt;	// ログイン時刻

	//----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        // The login time goes out as text under PKT_K_LOGIN_TIME, the same key and format
        // RaidLoginModel uses.
        obj.AddField(PKT_K_LOGIN_TIME, lt.ToString());

        // The base call adds the header and returns the JSON string.
        return base.Serialize(obj);
    }
}
