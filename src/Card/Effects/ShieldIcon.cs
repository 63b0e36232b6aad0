using UnityEngine;

/// <summary>
/// 防御アップのアイコン (Prefabs/Battle/Effect/ShieldIcon): 絵の名前と属性.
/// </summary>
public class ShieldIcon : MonoBehaviour
{
	public string spriteName = string.Empty;
	public int attr = -1;

	//!< 絵を差し替え, 属性の色にする.
	public void SetAttribute(string name, int attr)
	{
		this.spriteName = name;
		this.attr = attr;
		exSprite sprite = GetComponentInChildren<exSprite>();
		if (sprite == null) {
			return;
		}
		if (!string.IsNullOrEmpty(name)) {
			Utils.ReplaceSpriteByName(sprite, name, false, true);
		}
		sprite.color = (attr >= 0 && attr < DamageFont.ATTR_COLORS.Length) ? DamageFont.ATTR_COLORS[attr] : Color.white;
	}
}
