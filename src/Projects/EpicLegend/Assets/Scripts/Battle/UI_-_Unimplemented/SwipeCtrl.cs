using System;
using UnityEngine;

/// <summary>
/// スワイプ操作コンポーネント（指の移動量を加速度にして、離すと減速させる。動かさずに離すとタッチとして通知）
/// </summary>
public class SwipeCtrl : EX2D_Button
{
	private const float MAX_ACC = 20f;			// 加速度の上限
	private const float MIN_ACC = 1f;			// これ未満の加速度は止める
	private const float TOUCH_LENGTH = 2f;		// これ以下の移動はタッチとみなす

	private enum State
	{
		IDLE,
		PRESS,
		MOVE,
	}

	private State m_state = State.IDLE;
	private Vector3 m_pressPos;
	private Vector3 m_movePos;
	private Vector3 m_acc;
	private float m_moveWeight = 1f;
	private Action<Vector3> m_touched;

	public bool IsTouching()
	{
		return m_state != State.IDLE;
	}

	public Vector3 GetAcc()
	{
		return m_acc;
	}

	public void ResetAcc()
	{
		m_acc = Vector3.zero;
	}

	public void SetTouchedAction(Action<Vector3> onTouched)
	{
		m_touched = onTouched;
	}

	public void SetMoveWeight(float weight)
	{
		m_moveWeight = weight;
	}

	public override void OnPressed(Vector3 pos)
	{
		m_state = State.PRESS;
		m_pressPos = pos;
		m_movePos = pos;
		m_acc = Vector3.zero;
	}

	public override void OnMoved(Vector3 pos)
	{
		if (m_state == State.IDLE)
		{
			return;
		}
		if (m_state == State.PRESS)
		{
			if (Vector2.Distance((Vector2)m_pressPos, (Vector2)pos) <= TOUCH_LENGTH)
			{
				return;
			}
			m_state = State.MOVE;
		}
		Vector3 acc = pos - m_movePos;
		m_acc = new Vector3(Mathf.Clamp(acc.x, -MAX_ACC, MAX_ACC), Mathf.Clamp(acc.y, -MAX_ACC, MAX_ACC), Mathf.Clamp(acc.z, -MAX_ACC, MAX_ACC));
		m_movePos = pos;
	}

	public override void OnReleased(Vector3 pos)
	{
		if (m_state == State.PRESS && m_touched != null)
		{
			m_touched(m_pressPos);
		}
		m_state = State.IDLE;
	}

	// 指を離している間は減速させる
	private void Update()
	{
		if (m_state != State.IDLE)
		{
			return;
		}
		m_acc = new Vector3(Brake(m_acc.x), Brake(m_acc.y), Brake(m_acc.z));
	}

	private float Brake(float acc)
	{
		if (Mathf.Abs(acc) < MIN_ACC + m_moveWeight)
		{
			return 0f;
		}
		return acc - Mathf.Sign(acc) * m_moveWeight;
	}
}
