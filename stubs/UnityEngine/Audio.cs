// Stands in for the Unity engine (AudioSource, AudioClip, AudioListener, ParticleSystem): a plain stand-in, not the engine.
// Nothing sounds or draws: a played clip or particle system reports isPlaying for its length, then stops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		// the empty clip that stands for a missing sound
		internal static AudioClip Blank(string name) { return new AudioClip { name = name ?? "" }; }
	}


	public sealed class AudioSource : Behaviour
	{
		float m_StartTime = -1f, m_TimeAtStart;
		bool m_Paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Length { get { return clip == null ? 0f : clip.length; } }
		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || m_Paused) return false;
				if (loop) return true;
				if (Time.unscaledTime - m_StartTime + m_TimeAtStart > Length && Time.unscaledTime > m_StartTime) { m_StartTime = -1f; return false; }
				return true;
			}
		}
		public float time
		{
			get { if (m_StartTime < 0f) return m_TimeAtStart; float t = Time.unscaledTime - m_StartTime + m_TimeAtStart; return Length > 0f ? t % Length : 0f; }
			set { m_TimeAtStart = value; if (m_StartTime >= 0f) m_StartTime = Time.unscaledTime; }
		}

		public void Play() { m_StartTime = Time.unscaledTime; m_Paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_StartTime = -1f; m_TimeAtStart = 0f; m_Paused = false; }
		public void Pause() { if (m_StartTime >= 0f) { m_TimeAtStart = time; m_Paused = true; } }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}


	public sealed class ParticleSystem : Component
	{
		float m_StartTime = -1f;
		bool m_Paused;

		public float duration { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startRotation { get; set; }
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		public float time
		{
			get { return m_StartTime < 0f ? 0f : (Time.time - m_StartTime) * playbackSpeed; }
			set { m_StartTime = Time.time - value / (playbackSpeed == 0f ? 1f : playbackSpeed); }
		}

		bool Alive { get { return m_StartTime >= 0f && !m_Paused && (loop || (Time.time - m_StartTime) * playbackSpeed <= duration || Time.time == m_StartTime); } }
		public bool isPlaying { get { return Alive; } }
		public bool isPaused { get { return m_Paused; } }

		ParticleSystem[] WithChildren(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.m_StartTime = Time.time; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.m_StartTime = -1f; p.m_Paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) p.m_Paused = true; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) if (p.Alive) return true; return false; }
	}
}
