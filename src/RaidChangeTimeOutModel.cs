/// <summary>
/// Serializes a node time-out change, writing m_isChange as 1 or 0 under PKT_K_NODE_CHANGE_TIME_OUT
/// before the base class adds the common header fields and returns the text.
/// </summary>
public class RaidChangeTimeOutModel : RaidModelBase
{
    //----------------------------------
    // Fields
    //----------------------------------
    public bool m_isChange;


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize( JSONObject obj )
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        obj.AddField(PKT_K_NODE_CHANGE_TIME_OUT, m_isChange ? 1 : 0);

        return base.Serialize(obj);
    }
}
