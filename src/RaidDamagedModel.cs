/// <summary>
/// Serializes a damage notice that carries only data.IsDead under PKT_K_IS_DEAD; the base class
/// then adds room, sender, recipient and packet type fields and produces the JSON string.
/// </summary>
public class RaidDamagedModel : RaidModelBase
{
    //----------------------------------
    // Fields
    //----------------------------------
    public RaidDamagedData data = new RaidDamagedData();

    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //HP同期用フィールド追加
        obj.AddField(PKT_K_IS_DEAD, data.IsDead);

        return base.Serialize(obj);
    }
}
