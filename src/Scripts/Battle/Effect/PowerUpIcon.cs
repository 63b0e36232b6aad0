using UnityEngine;

/// <summary>
/// 強化・弱体のアイコン. 0:HPアップ 1:HPダウン 2:攻撃アップ 3:攻撃ダウン
/// </summary>
public class PowerUpIcon : MonoBehaviour
{
	private static readonly string[] SPRITE_NAMES = { "icon_hp_up", "icon_hp_down", "icon_atk_up", "icon_atk_down" };

	public void SetPowerUpType(int type)
	{
		exSprite sprite = GetComponent<exSprite>();
		if (sprite == null || sprite.atlas == null || type < 0 || type >= SPRITE_NAMES.Length)
		{
			return;
		}
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(SPRITE_NAMES[type]), false);
		sprite.Commit();
	}
}
