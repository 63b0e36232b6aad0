using UnityEngine;

/// <summary>
/// 大規模レイドの討伐履歴の1件
/// </summary>
public class MassiveRaidBattleLogContainer : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_name;
	[SerializeField]
	private SysFontText m_level;
	[SerializeField]
	private SysFontText m_date;
	[SerializeField]
	private GameObject m_iconRoot;

	private CardIconBase m_charaIcon;

	public void SetupInfo(MassiveRaidHistoryData data)
	{
		m_name.Text = data.name;
		m_level.Text = GameString.GetString("CARD_LV") + data.level;
		m_date.Text = data.date;

		if (m_charaIcon == null)
		{
			m_charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_charaIcon.transform.parent = m_iconRoot.transform;
			m_charaIcon.transform.localPosition = Vector3.zero;
			m_charaIcon.transform.localScale = Vector3.one;
		}
		m_charaIcon.gameObject.SetActive(data.bossCardData != null);
		if (data.bossCardData != null)
		{
			SetupInfo info = new SetupInfo();
			info.elem = data.bossCardData.attr;
			info.subElem = data.bossCardData.subAttr;
			info.rarity = data.bossCardData.rarity;
			m_charaIcon.SetupCardIconParam(info, data.bossCardData.iconTexture, null);
		}
	}
}
