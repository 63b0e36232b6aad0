/*
 * Overrides CardIconOption's legend, high and normal rarity icon positions, all at z -3.2. It also
 * shrinks the legend icon to 0.95 in x and y, and returns its own base sprite names for the fire,
 * water and thunder sub-attribute icons.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOptionLarge : CardIconOption
{
	const string SUB_ATTR_F_BASE_NANE_LARGE = "base_m2_fire";
	const string SUB_ATTR_W_BASE_NANE_LARGE = "base_m2_water";
	const string SUB_ATTR_T_BASE_NANE_LARGE = "base_m2_thunder";

	protected override Vector3 GetLegendRarityPos(){
		return new Vector3(-30.063f, 100.215f, -3.2f); // レジェンドのアイコン
	}

	protected override Vector3 GetHighRarityPos(){
		return new Vector3(-28.959f, 100.215f, -3.2f); // SS ~ SSPのアイコン
	}

	protected override Vector3 GetNormalRarityPos(){
		return new Vector3(-28.865f, 99.767f, -3.2f); // それ以外はこっち
	}

	protected override Vector3 GetLegendIconScale(){
		return new Vector3( 0.95f, 0.95f, 1.0f ); // レジェンドのアイコン
	}

	protected override string GetBaseIconName_F(){
		return SUB_ATTR_F_BASE_NANE_LARGE;
	}
	protected override string GetBaseIconName_W(){
		return SUB_ATTR_W_BASE_NANE_LARGE;
	}
	protected override string GetBaseIconName_T(){
		return SUB_ATTR_T_BASE_NANE_LARGE;
	}
}
