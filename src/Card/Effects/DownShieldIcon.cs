using UnityEngine;

/// <summary>
/// 防御ダウンのアイコン (Prefabs/Battle/Effect/DownShieldIcon): 属性の色.
/// attr はビット(7 = 火水雷)のことも番号のこともある.
/// </summary>
public class DownShieldIcon : MonoBehaviour
{
	public int attr = -1;

	public void SetAttribute(int attr)
	{
		this.attr = attr;
		exSprite sprite = GetComponentInChildren<exSprite>();
		if (sprite == null) {
			return;
		}
		sprite.color = (attr >= 0 && attr < DamageFont.ATTR_COLORS.Length) ? DamageFont.ATTR_COLORS[attr] : Color.white;
	}
}
