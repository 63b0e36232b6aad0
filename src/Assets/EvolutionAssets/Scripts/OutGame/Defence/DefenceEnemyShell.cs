/*
 * Moves its object linearly along a given path over a set time with iTween, then runs the caller's
 * callback once and destroys itself.
 */
using System;
using UnityEngine;

public class DefenceEnemyShell : MonoBehaviour
{
	private System.Action m_onComplete;
	public void Initialize(Vector3[] path, float time, System.Action _onComplete)
	{
		m_onComplete = _onComplete;

		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path, "movetopath", true, "time", time, "easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdate", "onupdatetarget", gameObject,
			"oncomplete", "OnComplete", "oncompletetarget", gameObject
		));
	}

	private void OnDestroy()
	{
		Destroy(gameObject);
	}

	private void OnUpdate()
	{
	}

	private void OnComplete()
	{
		if (m_onComplete != null)
		{
			m_onComplete();
			// Cleared after the call so the callback cannot run twice.
			m_onComplete = null;
		}

		OnDestroy();
	}
}
