using UnityEngine;

/// <summary>
/// うぃーくりーミッションのガチャの確認ダイアログ (Prefabs/Mission/WeeklyMissionGachaConfirmDialog).
/// 魔女バッジが揃っていればOKでガチャへ、揃っていなければ案内だけを出して閉じます.
/// </summary>
public class WeeklyMissionGachaConfirmDialog : MonoBehaviour
{
	[SerializeField] private SysFontText m_titleText = null;
	[SerializeField] private SysFontText m_messageText = null;
	// タイトル画像 (あればタイトル文字の代わりに出す)
	[SerializeField] private Renderer m_titleImage = null;
	// OKボタン (ガチャへ進める時だけ出す)
	[SerializeField] private GameObject m_okButton = null;

	private System.Action m_onOk = null;

	public void SetOkBtnCallBack(System.Action onOk)
	{
		m_onOk = onOk;
	}

	public void Initialize(string title, string message, Texture2D titleTexture)
	{
		m_titleText.Text = title;
		m_messageText.Text = message;
		if (m_titleImage != null)
		{
			m_titleImage.gameObject.SetActive(titleTexture != null);
			m_titleText.gameObject.SetActive(titleTexture == null);
			if (titleTexture != null)
			{
				m_titleImage.material.mainTexture = titleTexture;
			}
		}
		if (m_okButton != null)
		{
			m_okButton.SetActive(m_onOk != null);
		}
	}

	private void OnPressedOk(EX2D_Button button)
	{
		System.Action onOk = m_onOk;
		m_onOk = null;
		Destroy(gameObject);
		if (onOk != null)
		{
			onOk();
		}
	}

	private void OnPressedClose(EX2D_Button button)
	{
		Destroy(gameObject);
	}
}
