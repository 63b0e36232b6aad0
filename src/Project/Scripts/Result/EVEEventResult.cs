using System;
using UnityEngine;

/// <summary>
/// EVEイベントのリザルト. タップで閉じて次へ進む.
/// </summary>
public class EVEEventResult : MonoBehaviour
{
	private Action m_onCompleted;

	public void SetupInfo(Action onCompleted)
	{
		m_onCompleted = onCompleted;
		// 結果を開く前に消したフェーダーを戻す
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
	}

	void Update()
	{
		if (m_onCompleted == null || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		Action onCompleted = m_onCompleted;
		m_onCompleted = null;
		Destroy(gameObject);
		onCompleted();
	}
}
