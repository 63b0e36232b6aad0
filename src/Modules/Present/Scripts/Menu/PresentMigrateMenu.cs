using System;
using UnityEngine;

/// <summary>
/// プレゼントボックス移行中の案内 (Prefabs/Present/PresentMigrateMenu).
/// 移行の状況を表示し、指定の秒数(retryMoveCheck)が経ったら確認をやり直すデリゲートを呼びます.
/// 問い合わせのメールを開くボタンを持ちます.
/// </summary>
public class PresentMigrateMenu : EL_Singleton<PresentMigrateMenu>
{
	[SerializeField] private SysFontText m_messageText = null;
	[SerializeField] private SysFontText m_mailLinkText = null;
	[SerializeField] private GameObject m_mailButton = null;

	private NewPresentStatusData m_data = null;
	private Action m_onRetry = null;
	private float m_waitTime = 0.0f;

	/// <summary>
	/// 案内を開きます.
	/// </summary>
	public void Open(NewPresentStatusData data, Action onRetry)
	{
		ApplyParam(data, onRetry);
	}

	/// <summary>
	/// 移行の状況を更新し、次の確認を待ちます.
	/// </summary>
	public void ApplyParam(NewPresentStatusData data, Action onRetry)
	{
		m_data = data;
		m_onRetry = onRetry;
		m_waitTime = data.retryMoveCheck;

		m_messageText.Text = data.moveText;
		m_mailLinkText.Text = data.mailLinkTitle;
		m_mailButton.SetActive(!string.IsNullOrEmpty(data.mailAddr));
	}

	public void Close()
	{
		m_onRetry = null;
		Destroy(gameObject);
	}

	void Update()
	{
		if (m_onRetry == null)
		{
			return;
		}
		m_waitTime -= Time.deltaTime;
		if (m_waitTime <= 0.0f)
		{
			Action onRetry = m_onRetry;
			m_onRetry = null;
			onRetry();
		}
	}

	// 問い合わせメール
	private void OnPressedMail(EX2D_Button button)
	{
		if (m_data == null || string.IsNullOrEmpty(m_data.mailAddr))
		{
			return;
		}
		Application.OpenURL("mailto:" + m_data.mailAddr + "?subject=" + WWW.EscapeURL(m_data.mailSubject) + "&body=" + WWW.EscapeURL(m_data.mailBody));
	}
}
