using UnityEngine;
using System.Collections.Generic;

// ルームの他のメンバーのデッキ（カードアイコンの並び）
public class MemberDeckSelector : MonoBehaviour
{
	[SerializeField]
	private Transform[] m_cardRoots;		// カードを置く位置

	private List<CardIconBase> m_iconList = new List<CardIconBase>();

	public void Setup(Coop2PMemberData data)
	{
		foreach (CardIconBase icon in m_iconList)
		{
			Destroy(icon.gameObject);
		}
		m_iconList.Clear();

		// まだメンバーがいない
		if (data == null)
		{
			return;
		}

		Coop2PUserCardInfoData[] cards = data.userInfo.Cards;
		List<string> dlList = new List<string>();
		for (int i = 0; i < cards.Length && i < m_cardRoots.Length; i++)
		{
			if (cards[i] == null)
			{
				continue;
			}
			CardIconBase icon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			icon.transform.parent = m_cardRoots[i];
			icon.transform.localPosition = Vector3.zero;

			SetupInfo info = new SetupInfo();
			info.rarity = cards[i].cardRare;
			info.elem = cards[i].cardAttr;
			info.subElem = cards[i].cardSubAttr;
			icon.SetupCardIconParam(info, null, null);

			m_iconList.Add(icon);
			dlList.Add(Utils.GetCardIconPath(cards[i].cardName));
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(dlList.ToArray(), LoadCardImgCompleted, 0, false);
	}

	private void LoadCardImgCompleted(int result, Texture2D[] tex)
	{
		if (result < 0 || tex == null)
		{
			return;
		}
		for (int i = 0; i < tex.Length && i < m_iconList.Count; i++)
		{
			if (m_iconList[i] != null)
			{
				m_iconList[i].RefreshChara(tex[i]);
			}
		}
	}
}
