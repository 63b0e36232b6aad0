/// <summary>
/// Sends only the login time held in lt, as a string, beside the header; this model has no
/// Deserialize.
/// </summary>
public class Coop2PRegisterModel : Coop2PModelBase
{
	public long lt;
	public Coop2PRegisterModel() { }

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(PKT_K_LOGIN_TIME, lt.ToString());

		return base.Serialize(obj);
	}
}
