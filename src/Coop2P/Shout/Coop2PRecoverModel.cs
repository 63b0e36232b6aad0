/// <summary>
/// Carries a recovery as three integers: a parameter type, an attribute and a value, each under a
/// short key.
/// </summary>
public class Coop2PRecoverModel : Coop2PModelBase
{
	public Coop2PRecoverData data = new Coop2PRecoverData();

	public Coop2PRecoverModel() { }

	public Coop2PRecoverModel(int paramType, int attr, int param)
	{
		PacketDetail = PACKET_TYPE_DETAIL.RECOVER_DATA;
		data.paramType = paramType;
		data.attr = attr;
		data.param = param;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);
		
		// Deserialize reads these same three keys, so a key renamed here must also be renamed
		// there.
		obj.AddField("rcpt", data.paramType);
		obj.AddField("rcpa", data.attr);
		obj.AddField("rcpv", data.param);
		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PRecoverModel Deserialize(JSONObject jsonObj)
	{
		Coop2PRecoverModel model = new Coop2PRecoverModel();
		Coop2PRecoverData data = model.data;
		// A null object yields a model with default data rather than an exception.
		if (jsonObj != null)
		{
			data.paramType = jsonObj.GetInt("rcpt", 0);
			data.attr = jsonObj.GetInt("rcpa", 0);
			data.param = jsonObj.GetInt("rcpv", 0);
		}

		return model;
	}
}
