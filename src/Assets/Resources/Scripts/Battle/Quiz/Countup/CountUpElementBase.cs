using System;
using UnityEngine;

/// <summary>
/// カウントアップクイズのパネル(ボタン)の基底.
/// </summary>
public abstract class CountUpElementBase : MonoBehaviour
{
	[SerializeField]
	protected exSprite m_BgSprite;

	[SerializeField]
	protected BoxCollider m_Collider;

	[SerializeField]
	protected GameObject m_SelectObj;	// 選んだ印

	protected int m_Value;
	protected int m_OrderNo;

	private Action<CountUpElementBase> m_onClick;
	private bool m_isSelected;

	public void Initialize(Action<CountUpElementBase> onClick, Quiz.CountUpQuiz.CountUpData data)
	{
		m_onClick = onClick;
		m_OrderNo = data.orderNo;
		m_Value = data.targetValue;
		m_isSelected = false;
		RefreshValue();
		SetSelect(false);
		SetTouchEnable(false, false);
	}

	//!< 出題: 押せるようにする.
	public void Enter()
	{
		SetTouchEnable(!m_isSelected, false);
	}

	public int GetOrderNo()
	{
		return m_OrderNo;
	}

	public int GetValue()
	{
		return m_Value;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	//!< 間違えたのでもう一度押せるように.
	public void ReEnableButton()
	{
		SetTouchEnable(true, false);
	}

	public void SetSelect(bool isSelected)
	{
		m_isSelected = isSelected;
		if (m_SelectObj != null)
		{
			m_SelectObj.SetActive(isSelected);
		}
		ShowShadow(isSelected);
	}

	//!< 押せるか. isShadow なら暗くして見せる.
	public void SetTouchEnable(bool isEnable, bool isShadow)
	{
		if (m_Collider != null)
		{
			m_Collider.enabled = isEnable;
		}
		if (isShadow)
		{
			ShowShadow(true);
		}
	}

	//!< タップされた.
	void OnMouseUpAsButton()
	{
		SetTouchEnable(false, false);
		if (m_onClick != null)
		{
			m_onClick(this);
		}
	}

	protected abstract void RefreshValue();

	protected virtual void ShowShadow(bool flag)
	{
		if (m_BgSprite != null)
		{
			m_BgSprite.color = flag ? Color.gray : Color.white;
		}
	}
}
