/*
 * Carries a list of attack damage entries. Each entry serializes itself, the model gathers the
 * results under one damage key, and Deserialize rebuilds each entry in the order received.
 */
using System.Collections.Generic;

public class Coop2PMemberAttackModel : Coop2PModelBase
{
	public Coop2PMemberAttackData atkData = new Coop2PMemberAttackData();

	public Coop2PMemberAttackModel() { }

	public Coop2PMemberAttackModel(List<Coop2PAttackData> damageList)
	{
		PacketDetail = PACKET_TYPE_DETAIL.MEMBER_ATTACK_DATA;
		// A null list leaves the damage list empty.
		if (damageList != null)
		{
			foreach (Coop2PAttackData dmg in damageList)
				atkData.damageList.Add(dmg);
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

		// With no entries the damage key is left out entirely, and Deserialize then returns an
		// empty list because it checks HasField first.
		if (atkData.damageList.Count > 0)
		{
			JSONObject damageObj = new JSONObject(JSONObject.Type.OBJECT);
			foreach (Coop2PAttackData dmg in atkData.damageList)
				damageObj.Add(dmg.Serialize());
			obj.AddField(PKT_K_ATK_DMG, damageObj);
		}

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PMemberAttackModel Deserialize(JSONObject jsonObj)
	{
		Coop2PMemberAttackModel model = new Coop2PMemberAttackModel();
		if (jsonObj.HasField(PKT_K_ATK_DMG))
		{
			JSONObject dmgList = jsonObj.GetField(PKT_K_ATK_DMG);
			// Each element of the received container is handed to a fresh entry's own Deserialize.
			foreach (JSONObject dmg in dmgList.list)
			{
				Coop2PAttackData data = new Coop2PAttackData();
				data.Deserialize(dmg);
				model.atkData.damageList.Add(data);
			}
		}

		return model;
	}
}
