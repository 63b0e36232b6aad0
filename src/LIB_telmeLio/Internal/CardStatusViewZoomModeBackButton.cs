using UnityEngine;

/// <summary>
/// カード拡大表示(ズームモード)の戻るボタン。画面外から出入りし、出ている間だけ押せる
/// </summary>
public class CardStatusViewZoomModeBackButton : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_button;
	[SerializeField]
	private Vector3 m_outPos = new Vector3(0f, -200f, 0f);		// 隠れている位置（出ている位置からの差）

	private Vector3 m_inPos;
	private System.Action<EX2D_Button> m_onClick;
	private System.Action m_onMoveComplete;
	private bool m_isClickEnabled = true;

	public bool IsEnabledButton { get; private set; }

	public bool IsClickEnabled
	{
		get { return m_isClickEnabled; }
		set { m_isClickEnabled = value; }
	}

	public void Initialize(System.Action<EX2D_Button> onClick)
	{
		m_onClick = onClick;
		m_inPos = transform.localPosition;
		transform.localPosition = m_inPos + m_outPos;
		IsEnabledButton = false;
		collider.enabled = false;
	}

	public void PlayMoveIn(float time, float delay, iTween.EaseType easeType, System.Action onComplete = null)
	{
		IsEnabledButton = true;
		collider.enabled = true;
		Move(m_inPos, time, delay, easeType, onComplete);
	}

	public void PlayMoveOut(float time, float delay, iTween.EaseType easeType, System.Action onComplete = null)
	{
		IsEnabledButton = false;
		collider.enabled = false;
		Move(m_inPos + m_outPos, time, delay, easeType, onComplete);
	}

	private void Move(Vector3 pos, float time, float delay, iTween.EaseType easeType, System.Action onComplete)
	{
		m_onMoveComplete = onComplete;
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "time", time, "delay", delay, "easetype", easeType,
			"oncomplete", "OnMoveComplete", "oncompletetarget", gameObject));
	}

	private void OnMoveComplete()
	{
		if (m_onMoveComplete != null)
		{
			System.Action onComplete = m_onMoveComplete;
			m_onMoveComplete = null;
			onComplete();
		}
	}

	private void OnPressButton(EX2D_Button button)
	{
		if (IsEnabledButton && m_isClickEnabled && m_onClick != null)
		{
			m_onClick(button);
		}
	}
}
