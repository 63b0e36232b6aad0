/*
 * Plays raid sound effects through a table of 16 RaidSoundInfo slots and eases the BGM volume and
 * pitch held by SoundManager. PlaySE loads the numbered clip, takes the first free slot and
 * returns that index as the handle; Update frees slots whose sound has stopped. Volume fades run
 * as functions chosen by GameFunction and stepped while GameState is 1, while pitch fades run in a
 * coroutine. Every fade advances on unscaled time multiplied by m_syncRate.
 */
using UnityEngine;
using System.Collections;

public class RaidSound : CustomBehaviour {
	/// <summary>
	/// Returned when a sound cannot be played; lookups with this value find nothing.
	/// </summary>
	public const int INVALID_SEHANDLE = -1;
	public const int SE_MAX = 16;

	public enum Function {
		None,
		ChangeBgmVolume,
		ResumeBgmVolume,
	}
	/// <summary>
	/// prevValue holds the volume from before a ChangeBgmVolume dip, and ResumeBgmVolume returns to
	/// it.
	/// </summary>
	public class EffectParam {		// 演出パラメータ
		public float startValue;
		public float endValue;
		public float nowValue;
		public float prevValue;
		public float finishTime;
		public float nowTime;
	}

	SoundManager m_soundManager;
	/// <summary>
	/// Indexed by SE handle; a null entry is a free slot.
	/// </summary>
	RaidSoundInfo[] m_seInfoList = new RaidSoundInfo[SE_MAX];

	EffectParam m_paramBgmVolume = new EffectParam();
	EffectParam m_paramBgmPitch = new EffectParam();

	float m_syncRate = 1.0f;

	protected override void Awake() {
		base.Awake();

		m_soundManager = EL_Singleton<SoundManager>.GetInstance();

		for (int i = 0, max = m_seInfoList.Length; i < max; i++) {
			m_seInfoList[ i ] = null;
		}
	}

	void Update() {
		switch ((Function)GameFunction) {
		case Function.ChangeBgmVolume:
			Func_ChangeBgmVolume();
			break;
		case Function.ResumeBgmVolume:
			Func_ResumeBgmVolume();
			break;
		}

		for (int i = 0, max = m_seInfoList.Length; i < max; i++) {
			RaidSoundInfo seInfo = m_seInfoList[ i ];
			// Frees the slots of sounds that have stopped so new effects can reuse them.
			if (seInfo != null && !seInfo.IsPlaying) {
				RemoveSEInfo( seInfo );
			}
		}
	}

	void Func_ChangeBgmVolume() {
		switch (GameState) {
		case 1:
		{
			EffectParam param = m_paramBgmVolume;

			param.nowTime += Time.unscaledDeltaTime * m_syncRate;
			// With the default finishTime of 0, the positive nowTime divided by zero clamps to 1,
			// so the fade completes on the first frame.
			float rate = Mathf.Clamp(param.nowTime / param.finishTime, 0.0f, 1.0f);
			// For example, fading from 0.8 to 0.3 over 1 s gives a BGM volume of 0.55 after 0.5 s.
			param.nowValue = Mathf.Lerp( param.startValue, param.endValue, rate );

			m_soundManager.SetBGMVolumeDirect( param.nowValue );
			if (rate >= 1.0f) {
				FinishFunction();
			}
		}
			break;
		}
	}

	void Func_ResumeBgmVolume() {
		switch (GameState) {
		case 1:
		{
			EffectParam param = m_paramBgmVolume;
			
			param.nowTime += Time.unscaledDeltaTime * m_syncRate;
			float rate = Mathf.Clamp(param.nowTime / param.finishTime, 0.0f, 1.0f);
			param.nowValue = Mathf.Lerp( param.startValue, param.endValue, rate );
			
			m_soundManager.SetBGMVolumeDirect( param.nowValue );
			if (rate >= 1.0f) {
				FinishFunction();
			}
		}
			break;
		}
	}

	public void ChangeBgmVolume(float endVolume, float finishTime = 0.0f) {
		float nowVolume = m_soundManager.GetBGMVolume();
		// Only ever lowers the volume: a muted BGM, or a target at or above the current level, is
		// ignored.
		if (nowVolume <= 0.0f) {
			return;
		}
		if (nowVolume <= endVolume) {
			return;
		}

		EffectParam param = m_paramBgmVolume;

		param.startValue = nowVolume;
		param.endValue = endVolume;
		param.nowValue = param.startValue;
		param.prevValue = param.startValue;
		param.finishTime = finishTime;
		param.nowTime = 0.0f;

		RequestFunction((int)Function.ChangeBgmVolume);
	}

	public void ResumeBgmVolume(float finishTime = 0.0f) {
		float v = m_soundManager.GetBGMVolume();
		if (v <= 0.0f) {
			return;
		}
		EffectParam param = m_paramBgmVolume;
		
		// Starts from wherever the last fade left the volume and heads back to the level saved
		// before the dip.
		param.startValue = param.nowValue;
		param.endValue = param.prevValue;
		param.finishTime = finishTime;
		param.nowTime = 0.0f;

		// With no saved level above zero, there is nothing to resume.
		if (param.endValue <= 0.0f) {
			return;
		}
		RequestFunction((int)Function.ResumeBgmVolume);
	}

	public void ChangeBgmPitch(float endPitch, float finishTime = 0.0f) {
		StopCoroutine( "UpdateBgmPitch" );

		// A zero time sets the pitch at once; the coroutine's first pass then reaches rate 1 and
		// sets endPitch again.
		if( finishTime <= 0.0f) {
			m_soundManager.SetBGMPitch( endPitch );
		}

		EffectParam param = m_paramBgmPitch;

		// Pitch fades always start from 1, not from the current pitch.
		param.startValue = 1.0f;
		param.endValue = endPitch;
		param.nowTime = 0.0f;
		param.finishTime = finishTime;

		StartCoroutine( "UpdateBgmPitch" );
	}

	IEnumerator UpdateBgmPitch() {
		var param = m_paramBgmPitch;
		while (true) {
			param.nowTime += Time.unscaledDeltaTime * m_syncRate;
			float rate = Mathf.Clamp(param.nowTime / param.finishTime, 0.0f, 1.0f);
			param.nowValue = Mathf.Lerp( param.startValue, param.endValue, rate );

			m_soundManager.SetBGMPitch( param.nowValue );
			if (rate >= 1.0f) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	public int PlaySE(SoundManager.SE seIndex, bool isLoop = false, float fadeTime = 0.0f) {
		float volume = m_soundManager.GetSEVolume();
		if (volume <= 0.0f) {
			return INVALID_SEHANDLE;
		}

		// The clip path is the SE enum value padded to three digits; for example, 7 gives
		// Sound/SE/SE007.
		string path = string.Format("Sound/SE/SE{0,0:D3}", (int)seIndex);
		AudioClip seData = (AudioClip) Resources.Load( path );
		if (seData == null) {
			return INVALID_SEHANDLE;
		}

		// When all 16 slots are busy, the sound is dropped.
		int seHandle = SearchFreeSEInfo();
		if (seHandle == INVALID_SEHANDLE) {
			return INVALID_SEHANDLE;
		}

		// Each effect gets its own child object, named after its handle.
		var seObject = new GameObject(string.Format("SE{0}", seHandle));
		if (seObject == null) {
			return INVALID_SEHANDLE;
		}

		seObject.transform.parent = transform;

		var soundInfo = seObject.AddComponent<RaidSoundInfo>();
		soundInfo.Play(seHandle, seData, volume, isLoop, fadeTime );
		m_seInfoList[ seHandle ] = soundInfo;

		return seHandle;
	}

	public void StopSE(int seHandle) {
		var soundInfo = SearchSEInfo(seHandle);
		if (soundInfo == null) {
			return;
		}

		soundInfo.Stop();
		RemoveSEInfo( soundInfo );
	}

	public bool IsPlayingSE(int seHandle) {
		var soundInfo = SearchSEInfo(seHandle);
		if (soundInfo == null) {
			return false;
		}

		return soundInfo.IsPlaying;
	}

	int SearchFreeSEInfo() {
		for (int i = 0, max = m_seInfoList.Length; i < max; i++) {
			if (m_seInfoList[ i ] == null) {
				return i;
			}
		}
		return INVALID_SEHANDLE;
	}

	RaidSoundInfo SearchSEInfo(int seHandle) {
		if (seHandle == INVALID_SEHANDLE) {
			return null;
		}
		if (seHandle >= SE_MAX) {
			return null;
		}

		var soundInfo = m_seInfoList[ seHandle ];
		if (soundInfo == null) {
			return null;
		}
		return soundInfo;
	}

	void RemoveSEInfo(RaidSoundInfo soundInfo) {
		if (soundInfo == null) {
			return;
		}
		int seHandle = soundInfo.Handle;
		// The object is destroyed one second later, but the slot is freed now, so a new sound can
		// take this handle straight away.
		Destroy( soundInfo.gameObject, 1.0f );
		m_seInfoList[ seHandle ] = null;
	}

	/// <summary>
	/// Scales the speed of the volume and pitch fades in this class.
	/// </summary>
	public void SetSyncRate(float rate) {
		m_syncRate = rate;
	}
}
