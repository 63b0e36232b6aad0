/*
 * Gathers every ParticleSystem under a target object once in Initialize, so play, pause, speed and
 * stop act on the whole group. Before Initialize, each call does nothing or returns false.
 */
using UnityEngine;

public class RaidParticleController
{
	private ParticleSystem[] m_particleSystemList;

	public void Initialize(GameObject targetObject)
	{
		m_particleSystemList = targetObject.GetComponentsInChildren<ParticleSystem> ();
	}

	public void Play()
	{
		if (m_particleSystemList == null) return;

		foreach (var p in m_particleSystemList) {
			p.Play();
		}
	}

	public void SetPlaybackSpeed(float speed)
	{
		if (m_particleSystemList == null) return;

		foreach (var p in m_particleSystemList) {
			p.playbackSpeed = speed;
		}	
	}

	public void Pause()
	{
		if (m_particleSystemList == null) return;

		foreach (var p in m_particleSystemList) {
			p.Pause();
		}
	}

	public void Stop( bool isImmediately = false )
	{
		if( m_particleSystemList == null )
		{
			return;
		}

		foreach( var p in m_particleSystemList )
		{
			// An immediate stop also clears particles already emitted; otherwise they are left to
			// finish.
			if( isImmediately )
			{
				p.Stop();
				p.Clear();
			}
			else
			{
				p.Stop();
			}
		}
	}

	public bool IsEmitting()
	{
		if (m_particleSystemList == null)
			return false;

		// True as soon as any one system is playing.
		foreach (var p in m_particleSystemList) {
			if (p.isPlaying)
				return true;
		}
		return false;
	}

	public bool IsAlive()
	{
		if (m_particleSystemList == null)
			return false;

		// Unlike IsEmitting, this also counts systems that stopped but still have live particles.
		foreach (var p in m_particleSystemList) {
			if (p.IsAlive())
				return true;
		}
		return false;
	}
}
