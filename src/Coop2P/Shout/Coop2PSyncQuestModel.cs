/// <summary>
/// Syncs a quest's boost colour collection. Serialize writes each colour as one element of a JSON
/// array, and Deserialize parses every element back and appends it in array order.
/// </summary>
public class Coop2PSyncQuestModel : Coop2PModelBase
{
	public Coop2PSyncQuestData data = new Coop2PSyncQuestData();

	public Coop2PSyncQuestModel() { }

	public Coop2PSyncQuestModel(Coop2PSyncQuestData quest)
	{
		PacketDetail = PACKET_TYPE_DETAIL.SYNC_QUEST_DATA;
		// The given data object takes the place of the default one.
		data = quest;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (null == obj) obj = new JSONObject(JSONObject.Type.OBJECT);

		//クエスト固有データパラメータシリアライズ
		JSONObject boostObj = new JSONObject(JSONObject.Type.ARRAY);
		// The elements go into the array in the collection's enumeration order, which is the order
		// Deserialize appends them.
		foreach(int color in data.boostColorStack)
		{
			boostObj.AddField(color);
		}
		obj.AddField(Coop2PSyncQuestData.PKT_BOOST_STACK, boostObj);
		
		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PSyncQuestModel Deserialize(JSONObject jsonObj)
	{
		Coop2PSyncQuestModel model = new Coop2PSyncQuestModel();
		Coop2PSyncQuestData data = model.data;

		//クエスト固有データパラメータデシリアライズ
		JSONObject boostObj = jsonObj.GetField(Coop2PSyncQuestData.PKT_BOOST_STACK);
		System.Collections.ArrayList list = boostObj.list;
		foreach(JSONObject obj in list)
		{
			// Each element is turned back into text, parsed as an integer and appended to the new
			// model's collection.
			data.boostColorStack.Add(int.Parse(obj.ToString()));
		}

		return model;
	}
}
