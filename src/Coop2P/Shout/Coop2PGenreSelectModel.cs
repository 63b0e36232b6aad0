/*
 * Carries one genre number between players. The constructor marks the packet as a genre selection,
 * Serialize adds the number beside the header fields, and Deserialize reads it back.
 */
using UnityEngine;

public class Coop2PGenreSelectModel : Coop2PModelBase
{
	public Coop2PGenreSelectData data = new Coop2PGenreSelectData();

	public Coop2PGenreSelectModel() { }

	public Coop2PGenreSelectModel(int no)
	{
		PacketDetail = PACKET_TYPE_DETAIL.GENRE_SELECT;
		data.genreNo = no;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(PKT_K_GENRE_NO, data.genreNo);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PGenreSelectModel Deserialize(JSONObject jsonObj)
	{
		Coop2PGenreSelectModel model = new Coop2PGenreSelectModel();
		Coop2PGenreSelectData data = model.data;
		// If the field is absent, the genre is 0.
		data.genreNo = jsonObj.GetInt(PKT_K_GENRE_NO, 0);

		return model;
	}
}
