/*
 * Counts a timer down by frame time. On the frame it reaches zero, it calls the stored callback
 * once with the stored argument.
 */
using System;
using UnityEngine;

public class TimerCallback : MonoBehaviour
{
	[SerializeField]
	private float m_timer;
	private object m_object;
	private Action<object> m_callback;

	public void SetTimer(float _time)
	{
		m_timer = _time;
	}

	public void Initialize(object _obj, Action<object> _act)
	{
		m_object = _obj;
		m_callback = _act;
	}

	private void Update()
	{
		// A timer of zero or less never fires.
		if (m_timer > 0f)
		{
			m_timer -= Time.deltaTime;
			if (m_timer <= 0f && m_callback != null)
			{
				m_callback(m_object);
				m_callback = null;
			}
		}
	}
}
