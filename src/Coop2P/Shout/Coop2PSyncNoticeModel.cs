/// <summary>
/// Sends one integer state under the base model's state key as a sync notice.
/// </summary>
public class Coop2PSyncNoticeModel : Coop2PModelBase
{
	public Coop2PSyncNoticeData data = new Coop2PSyncNoticeData();

	public Coop2PSyncNoticeModel() { }

	public Coop2PSyncNoticeModel(int state)
	{
		PacketDetail = PACKET_TYPE_DETAIL.SYNC_CURRENT;
		data.m_state = state;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(PKT_C2_STATE, data.m_state);
		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PSyncNoticeModel Deserialize(JSONObject jsonObj)
	{
		Coop2PSyncNoticeModel model = new Coop2PSyncNoticeModel();
		Coop2PSyncNoticeData data = model.data;

		// An absent state reads as 0.
		data.m_state = jsonObj.GetInt(PKT_C2_STATE, 0);

		return model;
	}
}
