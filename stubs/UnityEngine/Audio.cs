// Stands in for the Unity engine (AudioSource, AudioClip, AudioListener, ParticleSystem): a plain stand-in, not the engine.
// Nothing sounds or draws: a played clip or particle system reports isPlaying for its length, then stops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int samples { get; internal set; }
		public int channels { get; internal set; } = 1;
		public int frequency { get; internal set; } = 44100;
		public bool isReadyToPlay { get { return true; } }
		// the empty clip that stands for a missing sound
		internal static AudioClip Blank(string name) { return new AudioClip { name = name ?? "" }; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
		public bool GetData(float[] data, int offsetSamples) { return true; }
		public bool SetData(float[] data, int offsetSamples) { return true; }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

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
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float pan { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool bypassEffects { get; set; }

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
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { if (clip != null) time = (float)value / clip.frequency; } }

		public void Play() { m_StartTime = Time.unscaledTime; m_Paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_StartTime = -1f; m_TimeAtStart = 0f; m_Paused = false; }
		public void Pause() { if (m_StartTime >= 0f) { m_TimeAtStart = time; m_Paused = true; } }
		public void UnPause() { if (m_Paused) { m_Paused = false; m_StartTime = Time.unscaledTime; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public sealed class ParticleSystem : Component
	{
		float m_StartTime = -1f;
		bool m_Paused;

		public float duration { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public int particleCount { get { return 0; } }
		public uint randomSeed { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public float time
		{
			get { return m_StartTime < 0f ? 0f : (Time.time - m_StartTime) * playbackSpeed; }
			set { m_StartTime = Time.time - value / (playbackSpeed == 0f ? 1f : playbackSpeed); }
		}

		bool Alive { get { return m_StartTime >= 0f && !m_Paused && (loop || (Time.time - m_StartTime) * playbackSpeed <= duration + startDelay || Time.time == m_StartTime); } }
		public bool isPlaying { get { return Alive; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !Alive && !m_Paused; } }

		ParticleSystem[] WithChildren(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.m_StartTime = Time.time; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) { p.m_StartTime = -1f; p.m_Paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) p.m_Paused = true; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		public void Emit(int count) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in WithChildren(withChildren)) if (p.Alive) return true; return false; }
	}
	public sealed class ParticleSystemRenderer : Renderer { }
}
