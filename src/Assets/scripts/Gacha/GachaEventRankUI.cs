using UnityEngine;

/// <summary>
/// ガチャで出たカードのレアリティ表示
/// </summary>
public class GachaEventRankUI : MonoBehaviour
{
	private const float OPEN_TIME = 0.3f;

	[SerializeField] private exSprite m_raritySprite;

	public void OpenRarity(Consts.RARITY rarity)
	{
		gameObject.SetActive(true);
		Utils.ReplaceSpriteByName(m_raritySprite, Utils.GetRareIconName((int)rarity), false, true);
		transform.localScale = Vector3.one * 2f;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", OPEN_TIME, "easetype", iTween.EaseType.easeOutBack));
	}

	public void CloseRarity()
	{
		Destroy(gameObject);
	}
}
