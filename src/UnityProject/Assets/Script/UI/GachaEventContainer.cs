using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// イベントガチャ1つ分の表示（ピックアップカードの切り替え、10連無料ボタン、福袋ガチャボタン）
/// </summary>
public class GachaEventContainer : MonoBehaviour
{
	[SerializeField] private GachaList m_gachaButton;				// 1回
	[SerializeField] private GachaList m_gacha10Button;				// 10回
	[SerializeField] private GachaList m_free10ShotButton;			// 10連無料
	[SerializeField] private GameObject m_grabBagGachaButton;		// 福袋ガチャ
	[SerializeField] private Transform m_buttonRoot;				// ボタンの親
	[SerializeField] private MeshRenderer m_titleRenderer;
	[SerializeField] private MeshRenderer m_ribbonRenderer;
	[SerializeField] private MeshRenderer m_cardRenderer;			// ピックアップカード
	[SerializeField] private MeshRenderer m_charaRenderer;			// キャラ画像

	private GachaEventDisplayData m_displayData;
	private GachaData m_gacha10Data;
	private int m_cardIdx;
	private int m_nextIdx;

	public void SetInfo(GachaMenuNew menu, GachaEventDisplayData displayData, GachaData gachaData, GachaData gacha10Data, Action<Consts.GACHA_ID, string> onPressed)
	{
		m_displayData = displayData;
		m_gacha10Data = gacha10Data;
		GachaCrystalContainer.SetButton(m_gachaButton, gachaData, onPressed);
		GachaCrystalContainer.SetButton(m_gacha10Button, gacha10Data, onPressed);
		GachaCrystalContainer.SetButton(m_free10ShotButton, (gacha10Data != null && gacha10Data.gachaFree10ShotData != null) ? gacha10Data : null, onPressed);
		m_grabBagGachaButton.SetActive(gacha10Data != null && gacha10Data.IsExistGrabBagGachaData());

		Utils.SetRendererMainTexture(m_titleRenderer, displayData.titleBGTexture, false);
		Utils.SetRendererMainTexture(m_ribbonRenderer, displayData.ribbonTexture, false);
		m_cardIdx = 0;
		m_nextIdx = 0;
		ShowCard();
	}

	public GachaEventDisplayData GetDisplayData()
	{
		return m_displayData;
	}

	private int CardCount
	{
		get { return (m_displayData.data.cardList == null) ? 0 : m_displayData.data.cardList.Count; }
	}

	// 次に出すカード（カードが1枚以下なら切り替えない）
	public KeyValuePair<int, GachaEventDisplayData> IncrementIdxAndReturnData()
	{
		if (CardCount <= 1)
		{
			return default(KeyValuePair<int, GachaEventDisplayData>);
		}
		m_nextIdx = (m_cardIdx + 1) % CardCount;
		return new KeyValuePair<int, GachaEventDisplayData>(m_nextIdx, m_displayData);
	}

	public void StartChangeCard()
	{
		m_cardIdx = m_nextIdx;
		ShowCard();
	}

	private void ShowCard()
	{
		Utils.SetRendererMainTexture(m_cardRenderer, GachaCrystalContainer.GetTexture(m_displayData.cardTextureList, m_cardIdx), false);
		Utils.SetRendererMainTexture(m_charaRenderer, GachaCrystalContainer.GetTexture(m_displayData.charaTextureList, m_cardIdx), false);
	}

	public void ReleaseEventGachaResource()
	{
		m_displayData.ReleaseTexture();
	}

	public GameObject GetFree10ShotGachaButton()
	{
		return m_free10ShotButton.gameObject;
	}

	public void SetFree10ShotButtonShowEnable(bool isShow)
	{
		m_free10ShotButton.gameObject.SetActive(isShow && m_gacha10Data != null && m_gacha10Data.gachaFree10ShotData != null);
	}

	public void SetGrabBagGachaButtonIsEnable(bool isEnable)
	{
		m_grabBagGachaButton.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
	}

	public Transform GetEventContainerButtonRoot()
	{
		return m_buttonRoot;
	}
}
