using UnityEngine;

/// <summary>
/// おすすめデッキダイアログ（属性を選ぶと手持ちからデッキを組む）
/// </summary>
public class EditCardRecommendDeckDialog : MonoBehaviour
{
	private System.Action<EditCardInfo[]> m_onComplete;

	public void Initialize(System.Action<EditCardInfo[]> onComplete)
	{
		m_onComplete = onComplete;
	}

	// 属性ボタン（ButtonID は属性、全属性は Consts.ALL_ATTR）
	private void OnPressAttrButton(EX2D_Button button)
	{
		Close(new RecommendDeckController().GetCards(button.ButtonID));
	}

	private void OnPressCloseButton(EX2D_Button button)
	{
		Close(new EditCardInfo[0]);
	}

	private void Close(EditCardInfo[] cards)
	{
		Destroy(gameObject);
		if (m_onComplete != null)
		{
			m_onComplete(cards);
		}
	}
}
