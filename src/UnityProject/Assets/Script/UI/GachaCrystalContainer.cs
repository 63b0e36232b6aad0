using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 魔法石ガチャの表示（ピックアップカードを順に切り替える）
/// </summary>
public class GachaCrystalContainer : MonoBehaviour
{
	[SerializeField] private GachaList m_gachaButton;			// 1回
	[SerializeField] private GachaList m_gacha10Button;			// 10回
	[SerializeField] private MeshRenderer m_cardRenderer;		// ピックアップカード
	[SerializeField] private MeshRenderer m_charaRenderer;		// キャラ画像
	[SerializeField] private MeshRenderer m_discountRenderer;	// 10回の割引アイコン

	private int m_cardIdx;
	private int m_nextIdx;

	public static void SetButton(GachaList button, GachaData data, Action<Consts.GACHA_ID, string> onPressed)
	{
		button.gameObject.SetActive(data != null);
		if (data != null)
		{
			button.SetInfo(data, onPressed);
		}
	}

	public void SetInfo(GachaMenuNew menu, GachaData gachaData, GachaData gacha10Data, Action<Consts.GACHA_ID, string> onPressed)
	{
		SetButton(m_gachaButton, gachaData, onPressed);
		SetButton(m_gacha10Button, gacha10Data, onPressed);

		Texture2D discount = EL_Singleton<GameManager>.GetInstance().GetNewGachaCrystalDiscountIconTexture();
		m_discountRenderer.gameObject.SetActive(discount != null);
		Utils.SetRendererMainTexture(m_discountRenderer, discount, false);

		m_cardIdx = 0;
		m_nextIdx = 0;
		ShowCard();
	}

	private int CardCount
	{
		get
		{
			ArrayList list = EL_Singleton<GameManager>.GetInstance().GetGachaCardDataList();
			return (list == null) ? 0 : list.Count;
		}
	}

	// 次に出すカード
	public int IncrementIdxAndReturn()
	{
		m_nextIdx = (CardCount <= 0) ? 0 : (m_cardIdx + 1) % CardCount;
		return m_nextIdx;
	}

	// 次のカードの画像が揃ったので切り替える
	public void StartChangeCard()
	{
		m_cardIdx = m_nextIdx;
		ShowCard();
	}

	private void ShowCard()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		Utils.SetRendererMainTexture(m_cardRenderer, GetTexture(gameManager.GetNewGachaCrystalCardTexture(), m_cardIdx), false);
		Utils.SetRendererMainTexture(m_charaRenderer, GetTexture(gameManager.GetNewGachaCrystalCharaTexture(), m_cardIdx), false);
	}

	public static Texture2D GetTexture(Texture2D[] textures, int idx)
	{
		return (textures == null || idx < 0 || idx >= textures.Length) ? null : textures[idx];
	}

	public void ReleaseCrystalGachaResource()
	{
		// 画像は GameManager が持っているので、表示から外すだけ
		m_cardRenderer.material.mainTexture = null;
		m_charaRenderer.material.mainTexture = null;
		m_discountRenderer.material.mainTexture = null;
	}
}
