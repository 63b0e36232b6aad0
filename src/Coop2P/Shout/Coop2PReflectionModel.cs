/*
 * Sends reflection attack damage as a list of attack entries, using the same data type and damage
 * key as the member attack model.
 */
using System.Collections.Generic;

public class Coop2PReflectionModel : Coop2PModelBase
{
	public Coop2PMemberAttackData data = new Coop2PMemberAttackData();

	public Coop2PReflectionModel() { }

	public Coop2PReflectionModel(List<Coop2PAttackData> damageList)
	{
		PacketDetail = PACKET_TYPE_DETAIL.REFLECTION_ATTACK_DAMAGE;
		// Entries are added in the caller's order.
		foreach (Coop2PAttackData dmg in damageList)
			data.damageList.Add(dmg);
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		// Unlike the member attack model, this writes the damage key even when the list is empty.
		JSONObject damageObj = new JSONObject(JSONObject.Type.OBJECT);
		foreach (Coop2PAttackData dmg in data.damageList)
			damageObj.Add(dmg.Serialize());
		obj.AddField(PKT_K_ATK_DMG, damageObj);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PReflectionModel Deserialize(JSONObject jsonObj)
	{
		Coop2PReflectionModel model = new Coop2PReflectionModel();
		Coop2PMemberAttackData atkData = model.data;
		// Without the key, the model keeps an empty damage list.
		if (jsonObj.HasField(PKT_K_ATK_DMG))
		{
			System.Collections.ArrayList dmgList = jsonObj.GetField(PKT_K_ATK_DMG).list;
			foreach (JSONObject dmg in dmgList)
			{
				Coop2PAttackData data = new Coop2PAttackData();
				data.Deserialize(dmg);
				atkData.damageList.Add(data);
			}
		}

		return model;
	}
}
