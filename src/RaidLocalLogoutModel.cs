// プレイヤログアウトを伝える
public class RaidLocalLogoutModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidLocalLogoutData data = new RaidLocalLogoutData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a fresh object, so the packet holds only the logout member field
        // and the shared header.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //誰が落ちたか
        obj.AddField(RaidLocalLogoutData.LOGOUT_MEMBER_ID, data.memberID.ToString());

        // Returns the base class's JSON text with room, sender and recipient fields added.
        return base.Serialize(obj);
    }
}
