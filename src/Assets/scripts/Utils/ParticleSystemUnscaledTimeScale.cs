using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemUnscaledTimeScale : MonoBehaviour
{
	private bool m_isUnscaledTime = true;

	/// <summary>
	/// 時間スケールを無視して再生するか
	/// </summary>
	public bool IsUnscaledTime
	{
		get { return m_isUnscaledTime; }
		set { m_isUnscaledTime = value; }
	}

	void Update ()
	{
		if(particleSystem != null)
		{
			particleSystem.playbackSpeed = m_isUnscaledTime ? 1.0f / Time.rawTimeScale : 1.0f;
		}
	}

	void OnDestroy()
	{
		if(particleSystem != null)
		{
			particleSystem.playbackSpeed = 1.0f;
		}
	}
}
