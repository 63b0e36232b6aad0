/*
 * Shows an Ex awake equip ball whose base sprite is chosen from the card's main attribute and
 * looked up by name in the atlas already set on m_baseSprite.
 */
using UnityEngine;

/// <summary>
/// カード詳細用Exアウェイク装備表示球体クラス
/// </summary>
public class CardExAwakeEquipBall : MonoBehaviour
{
	private const string ICON_SET_SPRITE_NAME = "icon_exawake_set";

	[SerializeField] private exSprite m_baseSprite;
	[SerializeField] private exSprite m_setSprite;

	public void SetBall(int mainAttr)
	{
		var spriteName = GetSpriteName (mainAttr);
		var atlas = m_baseSprite.atlas;
		var index = atlas.GetIndexByName (spriteName);
		m_baseSprite.SetSprite (atlas, index, false);
		m_baseSprite.Commit ();
	}

	private string GetSpriteName(int mainAttr)
	{
		var spriteName = "icon_exawake_base_";

		var attr = (Consts.ATTR_INDEX)mainAttr;
		// Fire, water and thunder map to their own names, and any other value falls back to fire;
		// for example, W gives "icon_exawake_base_water".
		switch (attr) {
		case Consts.ATTR_INDEX.F:
			spriteName += "fire";
			break;
		case Consts.ATTR_INDEX.W:
			spriteName += "water";
			break;
		case Consts.ATTR_INDEX.T:
			spriteName += "thunder";
			break;
		default:
			spriteName += "fire";
			break;
		}

		return spriteName;
	}
}
