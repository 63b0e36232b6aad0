/*
 * Supplies fixed rarity positions and icon scales for this icon option by overriding the
 * CardIconOption hooks with constant vectors.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOptionSmall : CardIconOption
{
    protected override Vector3 GetLegendRarityPos() { return new Vector3(-22.988f, 38.86f, -2.2f); }
	protected override Vector3 GetHighRarityPos() { return new Vector3(-23.927f, 39.29f, -2.2f); }
	protected override Vector3 GetNormalRarityPos() { return new Vector3(-24.561f, 38.63f, -2.2f); }
	protected override Vector3 GetLegendIconScale() { return new Vector3(0.90f, 0.90f, 1f); }
	protected override Vector3 GetHighRarityIconScale() { return new Vector3(0.85f, 0.85f, 1f); }
	protected override Vector3 GetNormalIconScale() { return new Vector3(0.90f, 0.90f, 1f); }
	/// <summary>
	/// Passes the given position back unchanged, so this layout makes no adjustment for normal
	/// rarity.
	/// </summary>
	protected override Vector3 SetSubAttrIconPosInNormalRarity(Vector3 vec) { return vec; }
}
