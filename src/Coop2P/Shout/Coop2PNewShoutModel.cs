/// <summary>
/// Carries a shout id and a shout type as two integer fields. No constructor here sets
/// PacketDetail, so the caller fills the data and the header before serializing.
/// </summary>
public class Coop2PNewShoutModel : Coop2PModelBase
{
	public Coop2PNewShoutData data = new Coop2PNewShoutData();

	public Coop2PNewShoutModel() { }

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);
		
		obj.AddField(PKT_K_NEW_SHOUT_ID, data.shoutID);
		obj.AddField(PKT_K_NEW_SHOUT_TYPE, data.shoutType);
		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PNewShoutModel Deserialize(JSONObject jsonObj)
	{
		Coop2PNewShoutModel model = new Coop2PNewShoutModel();
		Coop2PNewShoutData data = model.data;
		// Absent fields read as 0.
		data.shoutID = jsonObj.GetInt(PKT_K_NEW_SHOUT_ID, 0);
		data.shoutType = jsonObj.GetInt(PKT_K_NEW_SHOUT_TYPE, 0);

		return model;
	}
}
