using UnityEngine;

/// <summary>
/// 図鑑の1枚分のアイコン
/// </summary>
public class PictBookCardIcon : MonoBehaviour
{
	private static readonly Color GRAY_OUT_COLOR = new Color(0.4f, 0.4f, 0.4f, 1f);

	[SerializeField] private CardIconBase m_cardIcon;		// カードアイコン
	[SerializeField] private GameObject m_unknownObj;		// 未入手の表示
	[SerializeField] private exSpriteFont m_numberLabel;	// 図鑑番号
	[SerializeField] private GameObject m_materialMark;		// 素材カードの印
	[SerializeField] private EX2D_Button m_button;

	private int m_cardID = -1;
	private Vector3 m_touchPos;
	private System.Action<int> m_onView;
	private System.Action<PictBookCardIcon> m_onPressed;
	private System.Action<PictBookCardIcon> m_onReleased;
	private System.Func<bool> m_isPressed;

	public void setCard(int collectID, int cardId, Texture2D tex, int attr, int subAttr, bool isMaterial, Consts.RARITY rarity)
	{
		m_cardID = cardId;
		SetNumber(collectID);
		m_unknownObj.SetActive(false);
		m_cardIcon.gameObject.SetActive(true);

		SetupInfo info = new SetupInfo();
		info.rarity = (int)rarity;
		info.elem = attr;
		info.subElem = subAttr;
		m_cardIcon.SetupCardIconParam(info, tex);
		m_materialMark.SetActive(isMaterial);
		m_button.ButtonEnable = true;
	}

	// 入手したことがあるが今は持っていないカード
	public void setCardGrayOut(int collectID, int cardId, Texture2D tex, int attr, int subAttr, bool isMaterial, Consts.RARITY rarity)
	{
		setCard(collectID, cardId, tex, attr, subAttr, isMaterial, rarity);
		m_cardIcon.SetCharaColor(GRAY_OUT_COLOR);
	}

	public void resetCardColor()
	{
		m_cardIcon.SetCharaColor(Color.white);
	}

	public void setUnknownCard(int collectID)
	{
		m_cardID = -1;
		SetNumber(collectID);
		m_unknownObj.SetActive(true);
		m_cardIcon.gameObject.SetActive(false);
		m_materialMark.SetActive(false);
		m_button.ButtonEnable = false;
	}

	// 未入手のままカードを見られるようにする
	public void ResetCardIDAndButtonEnable(int cardId)
	{
		m_cardID = cardId;
		m_button.ButtonEnable = true;
	}

	private void SetNumber(int collectID)
	{
		m_numberLabel.text = string.Format("No.{0:D4}", collectID);
		m_numberLabel.Commit();
	}

	public void setViewStatus(System.Action<int> onView)
	{
		m_onView = onView;
	}

	public void setTouchAction(System.Action<PictBookCardIcon> onPressed, System.Action<PictBookCardIcon> onReleased, System.Func<bool> isPressed)
	{
		m_onPressed = onPressed;
		m_onReleased = onReleased;
		m_isPressed = isPressed;
	}

	public int GetCardID()
	{
		return m_cardID;
	}

	public Vector3 GetTouchPos()
	{
		return m_touchPos;
	}

	private void OnPressButton(Vector3 pos)
	{
		m_touchPos = pos;
		if (m_onPressed != null)
		{
			m_onPressed(this);
		}
	}

	private void OnReleaseButton(Vector3 pos)
	{
		m_touchPos = pos;
		if (m_onReleased != null)
		{
			m_onReleased(this);
		}
		// 押したまま動かさずに離したらカードを見る
		if (m_cardID >= 0 && m_isPressed != null && m_isPressed() && m_onView != null)
		{
			m_onView(m_cardID);
		}
	}
}
