/*
 * Overrides CardIconOption's high and normal rarity icon positions, and its sub-attribute icon
 * shift for normal rarity.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOptionAtReward : CardIconOption
{
	protected override Vector3 GetHighRarityPos(){
		return new Vector3(-7.30f, 23.02f, -3.2f); // SS ~ SSPのアイコン
	}
	
	protected override Vector3 GetNormalRarityPos(){
		return new Vector3(-7.89f, 22.17f, -3.2f); // それ以外はこっち
	}
	/// <summary>
	/// For example, (0, 0) becomes (-0.23, 0.482), and z is unchanged.
	/// </summary>
	protected override Vector3 SetSubAttrIconPosInNormalRarity(Vector3 vec){
		vec.x = vec.x - 0.23f;
		vec.y = vec.y + 0.482f;

		return vec;
	}
}
