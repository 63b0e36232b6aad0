/*
 * Wraps one AudioSource, created on Awake, for a single sound effect and remembers the handle it
 * was played under. Play starts the clip, and Update fades its volume up from zero to the target.
 */
using UnityEngine;

public class RaidSoundInfo : CustomBehaviour {
	public int Handle { get { return m_handle; } }
	public bool IsPlaying { get { return m_audioSource.isPlaying; } }

	AudioSource m_audioSource;

	float m_fadeTime;
	float m_nowTime;
	float m_volume;
	int m_handle = -1;
	float m_syncRate = 1.0f;

	protected override void Awake() {
		base.Awake();
		m_audioSource = gameObject.AddComponent<AudioSource>();
	}

	void Update() {
		FadeProc();
	}

	void FadeProc() {
		if (m_fadeTime <= 0.0f) {
			return;
		}

		// Uses unscaled time so pauses or slow motion don't stall the fade. For example, with
		// fadeTime 0.5 and volume 0.8, the volume is 0.4 after 0.25 s.
		m_nowTime += Time.unscaledDeltaTime * m_syncRate;

		float rate = Mathf.Clamp(m_nowTime / m_fadeTime, 0.0f, 1.0f);
		m_audioSource.volume = m_volume * rate;

		if (rate >= 1.0f) {
			// Setting m_fadeTime to zero ends the fade, so later frames leave the volume alone.
			m_fadeTime = 0.0f;
		}
	}

	public void Play(int handle, AudioClip clip, float volume, bool isLoop, float fadeTime) {
		m_fadeTime = fadeTime;
		m_handle = handle;
		m_volume = volume;
		m_nowTime = 0.0f;
		m_audioSource.clip = clip;
		m_audioSource.loop = isLoop;
		// With no fade the clip starts at full volume; otherwise FadeProc raises it from zero.
		m_audioSource.volume = (fadeTime > 0.0f) ? 0.0f : volume;
		m_audioSource.Play();
	}

	public void Stop() {
		m_audioSource.Stop();
	}
}
