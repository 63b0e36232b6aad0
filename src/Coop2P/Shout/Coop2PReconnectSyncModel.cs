/// <summary>
/// Sends reconnect sync data addressed to one member, using the data object's own serialization.
/// </summary>
public class Coop2PReconnectSyncModel : Coop2PModelBase
{
	public Coop2PReconnectSyncData data = new Coop2PReconnectSyncData();

	public Coop2PReconnectSyncModel() { }

	public Coop2PReconnectSyncModel(long memberId, Coop2PReconnectSyncData syncData)
	{
		PacketDetail = PACKET_TYPE_DETAIL.SYNC_DATA_RECONNECT;
		// The caller's data object takes the place of the default one.
		this.data = syncData;
		// The member is added to the recipient list, which the base Serialize joins into the "t"
		// field.
		ToID.Add(memberId);
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (null == obj) obj = new JSONObject(JSONObject.Type.OBJECT);

		// The data writes its fields into the object before the header is added.
		data.Serialize(obj, false);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PReconnectSyncModel Deserialize(JSONObject jsonObj)
	{
		Coop2PReconnectSyncModel model = new Coop2PReconnectSyncModel();
		Coop2PReconnectSyncData data = model.data;
		data.Deserialize(jsonObj);

		return model;
	}
}
