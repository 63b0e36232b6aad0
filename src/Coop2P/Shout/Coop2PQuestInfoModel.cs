/// <summary>
/// Wraps a quest info data object holding a quest id, event id, dungeon index and dungeon title.
/// Both directions are delegated to that object's own Serialize and Deserialize, working on the
/// same flat JSON object as the header.
/// </summary>
public class Coop2PQuestInfoModel : Coop2PModelBase
{
	public Coop2PQuestInfoData data = new Coop2PQuestInfoData();

	public Coop2PQuestInfoModel() { }

	public Coop2PQuestInfoModel(int qid, int eid, int dix, string dtl)
	{
		PacketDetail = PACKET_TYPE_DETAIL.ROOM_QUEST_INFO;
		data.questID = qid;
		data.eventID = eid;
		data.dungeonIndex = dix;
		data.dungeonTitle = dtl;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);
		
		// The data writes its fields first, then the base adds the header to the same object.
		data.Serialize(obj);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PQuestInfoModel Deserialize(JSONObject jsonObj)
	{
		Coop2PQuestInfoModel model = new Coop2PQuestInfoModel();
		Coop2PQuestInfoData data = model.data;
		data.Deserialize(jsonObj);

		return model;
	}
}
