/*
 * Packs each enemy's id and current hit points into the two fixed-size arrays of a turn-end data
 * object, and sends them as two comma-joined strings. The constructor fills the arrays by
 * position. Serialize adds both strings to the object before the base class adds the header.
 * Deserialize splits the strings back into the same positions.
 */
using UnityEngine;

public class Coop2PEnemyInfoModel : Coop2PModelBase
{
	public Coop2PTurnEndData data = new Coop2PTurnEndData();

	public Coop2PEnemyInfoModel() { }

	public Coop2PEnemyInfoModel(Enemy[] enemies)
	{
		PacketDetail = PACKET_TYPE_DETAIL.COOP2P_ENEMY_INFO;
		// Slots are positional. For enemies [A(id 7, hp 120), null, B(id 9, hp 40)] the id array
		// becomes 7,0,9 and the hp array becomes 120,0,40.
		int index = 0;
		foreach (Enemy enemy in enemies)
		{
			// Enemies beyond the hp array's capacity are skipped.
			if (data.enemiesHp.Length <= index) continue;
			// A missing enemy still takes a slot, filled with zeros, so later enemies keep their
			// index.
			if (enemy == null || enemy.param == null)
			{
				data.enemiesID[index] = 0;
				data.enemiesHp[index] = 0;
				index++;
				continue;
			}
			data.enemiesID[index] = enemy.param.id;
			data.enemiesHp[index] = enemy.param.currentHp;
			index++;
		}
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		string hpString = string.Empty;
		for (int i = 0; i < data.enemiesHp.Length; i++)
		{
			// Values are joined with no trailing comma, so hp 120,0,40 becomes "120,0,40".
			hpString += data.enemiesHp[i];
			if (i < data.enemiesHp.Length - 1)
				hpString += ",";
		}
		obj.AddField(Coop2PTurnEndData.SYNC_ENEMY_HP, hpString);

		string idString = string.Empty;
		for (int i = 0; i < data.enemiesID.Length; i++)
		{
			idString += data.enemiesID[i];
			if (i < data.enemiesID.Length - 1)
				idString += ",";
		}
		obj.AddField(Coop2PTurnEndData.SYNC_ENEMY_ID, idString);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PEnemyInfoModel Deserialize(JSONObject jsonObj)
	{
		Coop2PEnemyInfoModel model = new Coop2PEnemyInfoModel();
		Coop2PTurnEndData data = model.data;
		int i = 0;
		string[] hp = jsonObj
			.GetString(Coop2PTurnEndData.SYNC_ENEMY_HP, string.Empty)
			.Split(',');
		foreach (string h in hp)
		{
			// Values past the array capacity are dropped. Slots that get no incoming value keep
			// their initial content.
			if (data.enemiesHp.Length <= i) break;
			data.enemiesHp[i] = int.Parse(h.Replace(",", string.Empty));
			i++;
		}
		i = 0;
		string[] id = jsonObj
			.GetString(Coop2PTurnEndData.SYNC_ENEMY_ID, string.Empty)
			.Split(',');
		foreach (string s in id)
		{
			if (data.enemiesID.Length <= i) break;
			data.enemiesID[i] = int.Parse(s.Replace(",", string.Empty));
			i++;
		}

		return model;
	}
}
