using UnityEngine;

/// <summary>
/// プレゼントボックスの移行中にタイトルで出すメニュー (Prefabs/Present/PresentMigrateMenu).
/// 移行中の説明を出し、retryMoveCheck 秒たつと移行の状態を問い合わせなおします.
/// </summary>
public class PresentMigrateMenu : EL_Singleton<PresentMigrateMenu>
{
	/// <summary>移行中の説明.</summary>
	[SerializeField] private SysFontText m_moveText = null;

	/// <summary>問い合わせなおす処理.</summary>
	private System.Action m_onRetry = null;

	/// <summary>問い合わせなおすまでの秒数.</summary>
	private float m_retryTime = 0f;

	/// <summary>
	/// メニューを開く.
	/// </summary>
	public void Open(NewPresentStatusData data, System.Action onRetry)
	{
		ApplyParam(data, onRetry);
	}

	/// <summary>
	/// 問い合わせの結果(まだ移行中)を反映する.
	/// </summary>
	public void ApplyParam(NewPresentStatusData data, System.Action onRetry)
	{
		m_onRetry = onRetry;
		m_retryTime = data.retryMoveCheck;
		if (m_moveText != null)
		{
			m_moveText.Text = data.moveText;
		}
	}

	/// <summary>
	/// 移行が済んだのでメニューを閉じる.
	/// </summary>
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
		m_retryTime -= Time.deltaTime;
		if (m_retryTime <= 0f)
		{
			System.Action onRetry = m_onRetry;
			m_onRetry = null;
			onRetry();
		}
	}
}
