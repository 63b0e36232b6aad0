/*
 * Plays one legacy Animation clip in a coroutine, checking once per frame. It calls back with this
 * GameObject when the clip stops playing or StopAnimation is called.
 */
using System;
using System.Collections;
using UnityEngine;

public class OneShotAnim : MonoBehaviour
{
	private Action<GameObject> m_playComplete;
	private string m_clipName;
	private bool m_stopAnim;

	public void PlayAnim(string clipName, Action<GameObject> _delegate)
	{
		// Without an Animation component nothing starts and the callback never runs.
		if (animation != null)
		{
			m_playComplete = _delegate;
			m_clipName = clipName;
			m_stopAnim = false;
			if (string.IsNullOrEmpty(m_clipName))
			{
				// A null or empty name falls back to the component's default clip.
				m_clipName = animation.clip.name;
			}
			StartCoroutine("OnPlayAnimation");
		}
	}

	public void StopAnimation()
	{
		m_stopAnim = true;
	}

	private IEnumerator OnPlayAnimation()
	{
		if (animation != null)
		{
			animation.Play(m_clipName);
			while (true)
			{
				if (m_stopAnim)
				{
					animation.Stop(m_clipName);
					break;
				}
				if (!animation.IsPlaying(m_clipName))
				{
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		}
		m_playComplete(gameObject);
		m_playComplete = null;
	}
}
