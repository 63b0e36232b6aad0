/// <summary>
/// Carries four attribute values and a change type for a panel change. Serialize writes them as
/// five integer fields beside the header, and Deserialize casts the last integer back to the type
/// enum.
/// </summary>
public class Coop2PPanelChangeModel : Coop2PModelBase
{
	public Coop2PPanelChangeData data = new Coop2PPanelChangeData();

	public Coop2PPanelChangeModel() { }

	/// <summary>
	/// The type defaults to Default when the caller passes only the four attributes.
	/// </summary>
	public Coop2PPanelChangeModel(int _attr1, int _attr2, int _attr3, int _attr4, Coop2PPanelChangeData.Type _type = Coop2PPanelChangeData.Type.Default)
	{
		PacketDetail = PACKET_TYPE_DETAIL.SS_PANEL_CHANGE;
		data.attr1 = _attr1;
		data.attr2 = _attr2;
		data.attr3 = _attr3;
		data.attr4 = _attr4;
		data.type = _type;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);
		
		obj.AddField(PKT_K_SS_PANEL_ATTR1, data.attr1);
		obj.AddField(PKT_K_SS_PANEL_ATTR2, data.attr2);
		obj.AddField(PKT_K_SS_PANEL_ATTR3, data.attr3);
		obj.AddField(PKT_K_SS_PANEL_ATTR4, data.attr4);
		// The enum is sent as its integer value, so sender and receiver must share the same enum
		// numbering.
		obj.AddField(PKT_K_SS_PANEL_CHANGE_TYPE, (int)data.type);
		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PPanelChangeModel Deserialize(JSONObject jsonObj)
	{
		Coop2PPanelChangeModel model = new Coop2PPanelChangeModel();
		Coop2PPanelChangeData data = model.data;
		data.attr1 = jsonObj.GetInt(PKT_K_SS_PANEL_ATTR1, 0);
		data.attr2 = jsonObj.GetInt(PKT_K_SS_PANEL_ATTR2, 0);
		data.attr3 = jsonObj.GetInt(PKT_K_SS_PANEL_ATTR3, 0);
		data.attr4 = jsonObj.GetInt(PKT_K_SS_PANEL_ATTR4, 0);
		// An absent type field gives the enum value 0. The integer is cast without a range check,
		// so a number with no matching member becomes an unnamed enum value.
		data.type = (Coop2PPanelChangeData.Type)jsonObj.GetInt(PKT_K_SS_PANEL_CHANGE_TYPE, 0);

		return model;
	}
}
