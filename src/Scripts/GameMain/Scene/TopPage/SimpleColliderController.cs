using System;
using UnityEngine;

/// <summary>
/// コライダーだけのシンプルなボタン (ワールドのアイコン等).
/// 押した時と、押して離した時にデリゲートを呼びます. 非表示の間はタッチできません.
/// </summary>
public class SimpleColliderController : EX2D_Button
{
	private Action m_onPressed;
	private Action m_onClick;
	private bool m_isInvisible = false;

	/// <summary>非表示のためタッチできない</summary>
	public bool IsForceDisableTouch
	{
		get { return m_isInvisible; }
	}

	/// <summary>タッチできる</summary>
	public bool IsEnableTouchAction
	{
		get { return ButtonEnable; }
	}

	public void Initialize(Action onPressed, Action onClick)
	{
		m_onPressed = onPressed;
		m_onClick = onClick;
		CallBackClass = gameObject;
		MethodToInvoke = "OnClick";
	}

	public override void OnPressed(Vector3 pos)
	{
		base.OnPressed(pos);
		if (ButtonEnable && !m_isInvisible && m_onPressed != null)
		{
			m_onPressed();
		}
	}

	private void OnClick(EX2D_Button button)
	{
		if (!m_isInvisible && m_onClick != null)
		{
			m_onClick();
		}
	}

	public void DisableTouch()
	{
		ButtonEnable = false;
	}

	public void EnableTouch()
	{
		ButtonEnable = true;
	}

	public void SetVisible()
	{
		SetRendererEnable(true);
	}

	public void SetInvisible()
	{
		SetRendererEnable(false);
	}

	private void SetRendererEnable(bool isVisible)
	{
		m_isInvisible = !isVisible;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = isVisible;
		}
	}
}
