/// <summary>
/// Serializes a panel change: the four panel attributes and the change type, cast from its enum to
/// an int, are written as flat fields, then the base class adds the header and returns the text.
/// RaidSkillSpecialPanelModel writes the same four attribute keys.
/// </summary>
public class RaidPanelChangeModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidPanelChangeData data = new RaidPanelChangeData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //パネル交換情報
        obj.AddField(PKT_K_SS_PANEL_ATTR1, data.attr1);
        obj.AddField(PKT_K_SS_PANEL_ATTR2, data.attr2);
        obj.AddField(PKT_K_SS_PANEL_ATTR3, data.attr3);
        obj.AddField(PKT_K_SS_PANEL_ATTR4, data.attr4);
		obj.AddField(PKT_K_SS_PANEL_CHANGE_TYPE, (int)data.type);

        return base.Serialize(obj);
    }
}
