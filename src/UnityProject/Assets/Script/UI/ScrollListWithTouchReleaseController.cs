using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// スワイプで縦に動くリスト。指を離して止まると区切り位置(セクション)に寄せ、その番号を通知する
/// </summary>
public class ScrollListWithTouchReleaseController
{
	private const float BRAKE = 1.0f;			// 1フレームの減速量
	private const float SNAP_TIME = 0.3f;		// 区切り位置へ寄せる時間
	private const float SET_POSITION_TIME = 1.0f;

	private GameObject m_swipeRoot;
	private float m_swipeMin;
	private float m_swipeMax;
	private float m_speed;
	private bool m_isEnableSwipe = true;
	private bool m_isTouching;
	private List<float> m_sectionPosList;
	private Action<int> m_onFinishedMove;

	public ScrollListWithTouchReleaseController(GameObject swipeRoot, float min, float max, Action<int> onFinishedMove)
	{
		m_swipeRoot = swipeRoot;
		m_swipeMin = min;
		m_swipeMax = Mathf.Max(min, max);
		m_onFinishedMove = onFinishedMove;
	}

	public void Update()
	{
		if (!m_isEnableSwipe || m_speed == 0f)
		{
			return;
		}
		Vector3 pos = m_swipeRoot.transform.localPosition;
		pos.y = Mathf.Clamp(pos.y + m_speed, m_swipeMin, m_swipeMax);
		m_swipeRoot.transform.localPosition = pos;

		m_speed = (Mathf.Abs(m_speed) <= BRAKE) ? 0f : m_speed - Mathf.Sign(m_speed) * BRAKE;
		if (m_speed == 0f && !m_isTouching)
		{
			FinishMove();
		}
	}

	public void AddMoveSpeed(float speed)
	{
		if (!m_isEnableSwipe)
		{
			return;
		}
		iTween.Stop(m_swipeRoot);
		m_isTouching = true;
		m_speed = speed;
	}

	public void OnRelease()
	{
		m_isTouching = false;
		if (m_isEnableSwipe && m_speed == 0f)
		{
			FinishMove();
		}
	}

	public void SetEnableSwipe(bool isEnable)
	{
		m_isEnableSwipe = isEnable;
		if (!isEnable)
		{
			m_speed = 0f;
		}
	}

	public void SetSectionPosList(List<float> sectionPosList)
	{
		m_sectionPosList = sectionPosList;
	}

	/// <summary>
	/// 動きを止め、一番近い区切り位置に寄せる
	/// </summary>
	public void FinishMove()
	{
		m_speed = 0f;
		int idx = -1;
		if (m_sectionPosList != null && m_sectionPosList.Count > 0)
		{
			float y = m_swipeRoot.transform.localPosition.y;
			idx = 0;
			for (int i = 1; i < m_sectionPosList.Count; i++)
			{
				if (Mathf.Abs(m_sectionPosList[i] - y) < Mathf.Abs(m_sectionPosList[idx] - y))
				{
					idx = i;
				}
			}
			MoveTo(m_sectionPosList[idx], SNAP_TIME);
		}
		if (m_onFinishedMove != null)
		{
			m_onFinishedMove(idx);
		}
	}

	public void SetPosition(float y)
	{
		m_speed = 0f;
		MoveTo(y, SET_POSITION_TIME);
	}

	private void MoveTo(float y, float time)
	{
		iTween.Stop(m_swipeRoot);
		iTween.MoveTo(m_swipeRoot, iTween.Hash("y", Mathf.Clamp(y, m_swipeMin, m_swipeMax), "time", time, "islocal", true,
			"easetype", iTween.EaseType.easeOutQuad));
	}
}
