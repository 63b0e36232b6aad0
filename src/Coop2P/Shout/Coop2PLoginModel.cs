/// <summary>
/// Sends a login status flag and, only when logged in, the login time, which travels as a string
/// and is parsed back to a long.
/// </summary>
public class Coop2PLoginModel : Coop2PModelBase
{
	public Coop2PLoginData data = new Coop2PLoginData();

	public Coop2PLoginModel() { }

	public Coop2PLoginModel(long loginTime)
	{
		// Marks the packet as reconnect-ready.
		PacketDetail = PACKET_TYPE_DETAIL.RECONNECT_READY;
		data.loginTime = loginTime;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		// The status is written as 1 or 0. The receiver treats any nonzero value as logged in.
		obj.AddField(PKT_K_LOGIN_STATUS, data.IsLogin ? 1 : 0);
		// The time field is left out when not logged in, and the receiver reads the time only
		// after seeing a nonzero status.
		if (data.IsLogin)
			obj.AddField(PKT_K_LOGIN_TIME, data.loginTime.ToString());

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PLoginModel Deserialize(JSONObject jsonObj)
	{
		Coop2PLoginModel model = new Coop2PLoginModel();
		Coop2PLoginData data = model.data;
		data.IsLogin = jsonObj.GetInt(PKT_K_LOGIN_STATUS, 0) != 0 ? true : false;
		if (data.IsLogin)
			data.loginTime = long.Parse(jsonObj.GetString(PKT_K_LOGIN_TIME, string.Empty));

		return model;
	}
}
