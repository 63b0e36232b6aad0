using UnityEngine;
using System;

/// <summary>
/// 友情ポイントガチャの表示
/// </summary>
public class GachaMateContainer : MonoBehaviour
{
	[SerializeField] private GachaList m_gachaButton;		// 1回
	[SerializeField] private GachaList m_gacha10Button;		// 10回
	[SerializeField] private GachaList_mate m_mateInfo;

	public void SetInfo(bool isFree, GachaData gachaData, GachaData gacha10Data, Action<Consts.GACHA_ID, string> onPressed)
	{
		m_mateInfo.SetInfo(isFree);
		GachaCrystalContainer.SetButton(m_gachaButton, gachaData, onPressed);
		GachaCrystalContainer.SetButton(m_gacha10Button, gacha10Data, onPressed);
	}

	public void ReleaseMateGachaResource()
	{
		// 友情ガチャはダウンロードした画像を持たない
	}
}
