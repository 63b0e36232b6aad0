/// <summary>
/// Carries a group shout type as its integer value.
/// </summary>
public class Coop2PShoutModel : Coop2PModelBase
{
	public Coop2PShoutData data = new Coop2PShoutData();

	public Coop2PShoutModel() { }

	public Coop2PShoutModel(Coop2PShoutData.Type type)
	{
		PacketDetail = PACKET_TYPE_DETAIL.GROUP_SHOUT;
		data.type = type;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(PKT_K_SHOUT_TYPE, (int)data.type);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PShoutModel Deserialize(JSONObject jsonObj)
	{
		Coop2PShoutModel model = new Coop2PShoutModel();
		Coop2PShoutData data = model.data;
		// An absent field gives type 0, and the integer is cast without a range check.
		data.type = (Coop2PShoutData.Type)jsonObj.GetInt(PKT_K_SHOUT_TYPE, 0);

		return model;
	}
}
