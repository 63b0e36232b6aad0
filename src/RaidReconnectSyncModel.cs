/// <summary>
/// Serializes reconnect sync state by letting data write its own fields into the same object,
/// passing false as the second argument, before the base class appends the header and returns the
/// JSON text.
/// </summary>
public class RaidReconnectSyncModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidReconnectSyncData data = new RaidReconnectSyncData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        data.Serialize(obj, false);

        return base.Serialize(obj);
    }
}
