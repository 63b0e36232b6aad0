/// <summary>
/// Serializes a member attack packet: every entry in data.damageList serializes itself into one
/// object under PKT_K_ATK_DMG, then RaidModelBase adds the shared header and returns the JSON text.
/// </summary>
public class RaidAttackModel : RaidModelBase
{
    //----------------------------------
    // Fields
    //----------------------------------
    public RaidMemberAttackData data = new RaidMemberAttackData();

    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //ダメージ
        JSONObject damageObj = new JSONObject(JSONObject.Type.OBJECT);
        // An empty damage list still writes the key, holding an object with nothing added.
        foreach (var m_damageInfo in data.damageList)
        {
            damageObj.Add(m_damageInfo.Serialize());
        }
        obj.AddField(PKT_K_ATK_DMG, damageObj);

        return base.Serialize(obj);
    }
}
