/*
 * Calls a stored callback with its stored argument when Unity destroys this component or its
 * GameObject.
 */
using System;
using UnityEngine;

public class OnDestroyCallback : MonoBehaviour
{
	private object m_object;
	private Action<object> m_onDestroyCallback;

	/// <summary>
	/// A later call replaces the earlier pair.
	/// </summary>
	public void SetCallback(object _obj, Action<object> _act)
	{
		m_onDestroyCallback = _act;
		m_object = _obj;
	}

	private void OnDestroy()
	{
		if (m_onDestroyCallback != null)
		{
			m_onDestroyCallback(m_object);
			m_onDestroyCallback = null;
		}
	}
}
