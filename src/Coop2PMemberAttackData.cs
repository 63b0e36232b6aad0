/*
 * Describes attack results exchanged between co-op peers. Coop2PAttackData holds one hit: its
 * type, attribute and damage are sent together with the target index and enemy ID, while the hit
 * position and card ID stay on the client. Two factory methods build a hit from either an
 * Enemy.Damage or a simulator Damage. Coop2PMemberAttackData bundles a list of these hits into one
 * socket packet.
 */
using UnityEngine;
using System.Collections.Generic;

// 攻撃ダメージ計算結果
public class Coop2PAttackData
{
    public enum Type
    {
        None,
        Normal,
        Poison,
        AttrNoneAttack,
        PercentageAttack,
        Meteor,
        SpecialSkill,
        Reflection,
    }
	
	private const string TYPEKEY = "t";
	private const string ATTRKEY = "a";
	private const string DAMAGEKEY = "d";
	private const string STUNKEY = "s";
	private const string TARGET_INDEX = "ti";
	private const string ENEMY_ID = "eid";

	//////////////////////////////////////
	// 基底server送受信フィールド
	//////////////////////////////////////
	public int type;
	public int attr;
	public int damage;

	//////////////////////////////////////
	// クライアント内だけで持つフィールド
	//////////////////////////////////////
	public bool isSpecificHitPos;
	public Vector3 hitPosition = Vector3.zero;
	public long card_id;				// 計算元となるカードのID

	public int index;					// 何番目のターゲット

	public int enemy_id;				// どの敵に向けられたか

	public JSONObject Serialize()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(TYPEKEY, type);
		obj.AddField(ATTRKEY, attr);
		obj.AddField(DAMAGEKEY, damage);
		obj.AddField(TARGET_INDEX, index);
		obj.AddField(ENEMY_ID, enemy_id);

		return obj;
	}

	public void Deserialize(JSONObject json)
	{
		type = json.GetInt(TYPEKEY, 0);
		// The attribute defaults to -1 when absent, unlike the other fields, which default to 0.
		attr = json.GetInt(ATTRKEY, -1);
		damage = json.GetInt(DAMAGEKEY, 0);
		index = json.GetInt(TARGET_INDEX, 0);
		enemy_id = json.GetInt(ENEMY_ID, 0);
	}

	/// <summary>
	/// Takes the target index as an argument, whereas the simulated-damage variant reads it from
	/// the damage record.
	/// </summary>
	public static Coop2PAttackData CreateAttackDataFromDamage(Enemy.Damage damage, Type type, int index, int cardID, int enemyID)
	{
		Coop2PAttackData data = new Coop2PAttackData();
		data.attr = damage.attr;
		data.damage = damage.val;
		data.type = (int)type;
		// card_id is a long filled from an int; Serialize does not write it, so it stays local.
		data.card_id = cardID;

		data.index = index;
		data.enemy_id = enemyID;

		return data;
	}

	public static Coop2PAttackData CreateAttackDataFromSimulatedDamage(Coop2PDamageSimulator.Damage data, Type type, int cardID, int enemyID)
	{
		Coop2PAttackData attackData = new Coop2PAttackData();
		attackData.attr = data.attr;
		attackData.damage = data.damage;
		attackData.type = (int)type;
		attackData.card_id = cardID;

		attackData.index = data.index;
		attackData.enemy_id = enemyID;

		return attackData;
	}
}

public class Coop2PMemberAttackData : Coop2PSocketDataBase
{
	public List<Coop2PAttackData> damageList = new List<Coop2PAttackData>();
}
