using System;
using UnityEngine;

/// <summary>
/// 拡大表示(ズームモード)の戻るボタン.
/// 画面外から滑り込んで現れ(PlayMoveIn)、しばらく触らないと画面外へ退きます(PlayMoveOut).
/// 出ている間だけコライダーを有効にします.
/// </summary>
public class CardStatusViewZoomModeBackButton : MonoBehaviour
{
	// 退いた時の位置
	[SerializeField] private Vector3 m_hidePosition = new Vector3(0.0f, -700.0f, 0.0f);

	private Vector3 m_showPosition = Vector3.zero;
	private Action<EX2D_Button> m_onClick = null;
	private bool m_isClickEnabled = true;

	/// <summary>押されたらデリゲートを呼ぶか</summary>
	public bool IsClickEnabled
	{
		get { return m_isClickEnabled; }
		set { m_isClickEnabled = value; }
	}

	/// <summary>出ていて押せるか</summary>
	public bool IsEnabledButton
	{
		get { return collider != null && collider.enabled; }
	}

	void Awake()
	{
		// The position set in the scene at Awake becomes the shown position; Initialize moves the
		// button away afterwards.
		m_showPosition = transform.localPosition;
	}

	public void Initialize(Action<EX2D_Button> onClick)
	{
		m_onClick = onClick;
		EX2D_Button button = GetComponent<EX2D_Button>();
		button.CallBackClass = gameObject;
		button.MethodToInvoke = "OnClick";
		// Starts hidden and untouchable until PlayMoveIn.
		SetColliderEnabled(false);
		transform.localPosition = m_hidePosition;
	}

	public void PlayMoveIn(float time, float delay, iTween.EaseType easeType, Action onComplete = null)
	{
		// The collider turns on as the slide in starts, so the button can be pressed while still
		// moving in.
		SetColliderEnabled(true);
		Move(m_showPosition, time, delay, easeType, onComplete);
	}

	public void PlayMoveOut(float time, float delay, iTween.EaseType easeType, Action onComplete = null)
	{
		// The collider turns off before sliding out, so it cannot be pressed on the way out.
		SetColliderEnabled(false);
		Move(m_hidePosition, time, delay, easeType, onComplete);
	}

	private void Move(Vector3 position, float time, float delay, iTween.EaseType easeType, Action onComplete)
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", position, "islocal", true, "time", time, "delay", delay, "easetype", easeType,
			"oncomplete", (Action)(() => {
				if (onComplete != null)
				{
					onComplete();
				}
			})));
	}

	private void SetColliderEnabled(bool isEnabled)
	{
		if (collider != null)
		{
			collider.enabled = isEnabled;
		}
	}

	private void OnClick(EX2D_Button button)
	{
		// IsClickEnabled suppresses the callback without hiding the button.
		if (m_isClickEnabled && m_onClick != null)
		{
			m_onClick(button);
		}
	}
}
