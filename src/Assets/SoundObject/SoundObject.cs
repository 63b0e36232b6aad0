/*
 * Drives a single AudioSource through play, stop and volume fades, tracking a SOUND_STATE and
 * firing completion callbacks. Play starts the clip and, for non-looping clips, launches
 * ObservePlaying, which polls each frame until playback ends and then runs the one-shot callback
 * set by SetCompletePlayCallback. FadeIn and FadeOut validate and copy a FadeParam, wrap its
 * callback and start the Fade coroutine. They store its handle and parameters so
 * ForceStopFadeCoroutine can cancel it, and while a fade runs, m_isFading blocks a second fade. A
 * fade may drive a cross-fade partner SoundObject in the opposite direction, and Stop is a short
 * linear fade-out to zero.
 */
using UnityEngine;
using System.Collections;

public class SoundObject : SoundObjectBase
{
    #region FadeFlag
    /// <summary>
    /// Set by Fade for this object and its cross-fade partner while the fade runs; FadeIn and
    /// FadeOut refuse to start another fade while it is true, so Stop cancels the running fade
    /// first.
    /// </summary>
    protected bool m_isFading = false;

    /// <summary>
    /// Parameters of the fade stored by FadeIn or FadeOut; ForceStopFadeCoroutine reads it without
    /// a null check, relying on it being set together with m_currentFadeCoroutine.
    /// </summary>
    private FadeParam m_fadeParam = null;

    /// <summary>
    /// Handle returned by StartCoroutine for the running Fade so it can be stopped; only
    /// ForceStopFadeCoroutine sets it back to null.
    /// </summary>
    private Coroutine m_currentFadeCoroutine = null;
    /// <summary>
    /// Checked on every frame of the Fade loop so a fade told to stop exits before touching volume
    /// again; FadeIn and FadeOut clear it before starting a new fade.
    /// </summary>
    private bool m_isForceStopCoroutine = false;

    /// <summary>
    /// One-shot callback run by ObservePlaying when a non-looping clip finishes.
    /// </summary>
    protected System.Action m_onCompletePlay;

    public void SetFadeFlag()
    {
        this.m_isFading = true;
    }

    public void ResetFadeFlag()
    {
        this.m_isFading = false;
    }

    public bool IsFading
    {
        get
        {
            return this.m_isFading;
        }
    }

    private bool IsForceStopCoroutine
    {
        get
        {
            return this.m_isForceStopCoroutine;
        }
    }

    /// <summary>
    /// Cancels the running fade, leaving the volume wherever the fade had brought it and discarding
    /// the fade's completion callback.
    /// </summary>
    public void ForceStopFadeCoroutineWithoutCallback()
    {
        this.ForceStopFadeCoroutine(false);
    }

    /// <summary>
    /// Does nothing if no fade coroutine has been stored. Otherwise it stops the coroutine, clears
    /// the fading flag on this object and on any cross-fade partner, and, when isRequiredCallback
    /// is true, runs the stored callback, which for FadeIn and FadeOut is their wrapper that also
    /// sets the PLAY state.
    /// </summary>
    public void ForceStopFadeCoroutine(bool isRequiredCallback = true)
    {
        if(this.m_currentFadeCoroutine == null)
        {
            return;
        }

        // Raised before StopCoroutine so the Fade loop also sees the stop request through
        // IsForceStopCoroutine.
        this.m_isForceStopCoroutine = true;
        StopCoroutine(this.m_currentFadeCoroutine);
        this.m_currentFadeCoroutine = null;

        ResetFadeFlag();
        if(this.m_fadeParam.crossFadeObj != null)
        {
            this.m_fadeParam.crossFadeObj.ResetFadeFlag();
        }

        if(this.m_fadeParam.onComplete != null)
        {
            if(isRequiredCallback)
            {
                this.m_fadeParam.onComplete();
            }
        }

        this.m_fadeParam = null;
    }

    #region Fade
    /// <summary>
    /// Settings for one fade: the source whose volume changes, duration and delay in seconds, start
    /// and end volume, curve shape, an optional partner faded the other way, and a callback run
    /// when it ends.
    /// </summary>
    public class FadeParam
    {
        public AudioSource source;
        public float duration;
        public float delay;
        public float startVol;
        public float endVol;
        public CurveType curveType;
        public SoundObject crossFadeObj;
        public System.Action onComplete;

        public FadeParam(AudioSource _source, float _duration, float _delay, float _startVol, float _endVol, CurveType _curveType, SoundObject _crossFadeObj, System.Action _onComplete)
        {
            this.source = _source;
            this.duration = _duration;
            this.delay = _delay;
            this.startVol = _startVol;
            this.endVol = _endVol;
            this.curveType = _curveType;
            this.crossFadeObj = _crossFadeObj;
            this.onComplete = _onComplete;
        }

        /// <summary>
        /// Shallow copy: source, partner and callback references are shared, so FadeIn and FadeOut
        /// can clamp volumes and replace onComplete on the copy without altering the caller's
        /// object.
        /// </summary>
        public FadeParam(FadeParam _origin)
        {
            this.source = _origin.source;
            this.duration = _origin.duration;
            this.delay = _origin.delay;
            this.startVol = _origin.startVol;
            this.endVol = _origin.endVol;
            this.curveType = _origin.curveType;
            this.crossFadeObj = _origin.crossFadeObj;
            this.onComplete = _origin.onComplete;
        }
    }

    /// <summary>
    /// Shape of the volume change used by GetVolume; SIN and COS are paired so a cross-fade partner
    /// uses the opposite one.
    /// </summary>
    public enum CurveType
    {
        LINEAR,
        SIN,
        COS,
    }
    #endregion
    #endregion

    #region Finish method
    /// <summary>
    /// Replaces any earlier callback; it is consumed the next time ObservePlaying sees playback
    /// end.
    /// </summary>
    public void SetCompletePlayCallback(System.Action _act)
    {
        this.m_onCompletePlay = _act;
    }
    #endregion

    #region OverrideMethod
    /// <summary>
    /// Set once Unity begins destroying this object; Play, PlayWithFadeIn, FadeIn and FadeOut then
    /// skip starting their coroutines.
    /// </summary>
    private bool m_willBeDestroy;

    // Use this for initialization
    void Awake()
    {
        this.m_willBeDestroy = false;
    }

    /// <summary>
    /// Reset zeroes the source volume and unloads the clip, so Volume is restored to 1 afterwards
    /// before the sound type is recorded.
    /// </summary>
    public void Init(SoundManager.SOUND_TYPE _type)
    {
        Reset();
        this.Volume = 1f;
        SetSoundType(_type);
    }

    void OnDestroy()
    {
        m_willBeDestroy = true;
    }

    /// <summary>
    /// Returns silently without a clip. Looping clips never finish on their own, so no observer is
    /// started for them.
    /// </summary>
    public override void Play()
    {
        if (this.AudioSource == null || this.AudioSource.clip == null)
        {
            return;
        }
        this.AudioSource.Play();
        SetState(SOUND_STATE.PLAY);
        if (this.AudioSource.loop)
        {
            return;
        }
        if(this.m_willBeDestroy)
        {
            return;
        }
        StartCoroutine(ObservePlaying());
    }

    private IEnumerator ObservePlaying()
    {
        if (this.AudioSource == null || this.AudioSource.clip == null)
        {
            yield break;
        }

        if (this.AudioSource.loop)
        {
            yield break;
        }

        // Polls once per frame; IsPaused reflects application pause, so a sound interrupted by the
        // application being paused is not treated as finished.
        while (IsPlaying || IsPaused)
        {
            yield return null;
        }

        if (this.m_onCompletePlay != null)
        {
            // The field is cleared before the callback runs, so a callback that registers a new
            // one through SetCompletePlayCallback keeps it.
            System.Action callback = this.m_onCompletePlay;
            this.m_onCompletePlay = null;
            callback();
        }

        // STOP is set after the callback, so the callback still sees the previous state.
        SetState(SOUND_STATE.STOP);
    }

    /// <summary>
    /// Sets the starting volume at once, then after the delay starts playback and runs FadeIn with
    /// a copy whose callback first sets PLAY and then calls the caller's callback.
    /// </summary>
    public void PlayWithFadeIn(FadeParam _param)
    {
        if (this.AudioSource == null || this.AudioSource.clip == null)
        {
            return;
        }

        this.AudioSource.volume = _param.startVol;

        FadeParam fadeParam = new FadeParam(_param);
        fadeParam.onComplete = () =>
        {
            SetState(SOUND_STATE.PLAY);
            if(_param.onComplete != null)
            {
                _param.onComplete();
            }
        };

        if(m_willBeDestroy)
        {
            return;
        }
        // WAIT counts Time.deltaTime, so the delay is measured in scaled game time.
        StartCoroutine(WAIT(fadeParam.delay, () =>
        {
            Play();
            FadeIn(fadeParam);
        }));

    }

    public override void Stop()
    {
        // The default stop is a 0.1 second fade-out.
        Stop(0.1f);
    }

    /// <summary>
    /// If the source is not playing, it is stopped at once without a fade unless the state is
    /// already STOP. Otherwise any running fade is cancelled with its callback and a linear fade
    /// from the current volume to zero starts; its callback sets STOP, stops the source and
    /// restores the earlier volume so a later Play is audible. Example: at volume 0.8, Stop(0.5f)
    /// fades 0.8 to 0 over half a second, then sets the volume back to 0.8.
    /// </summary>
    public void Stop(float _duration = 0.1f, float _delay = 0f, System.Action _onEnd = null)
    {
        if (this.AudioSource == null || this.AudioSource.clip == null)
        {
            return;
        }

        // Captured before the fade so it can be restored once the fade has reached zero.
        float baseVolume = Volume;
        if (!this.IsPlaying)
        {
            if (m_state != SOUND_STATE.STOP)
            {
                this.AudioSource.Stop();
                SetState(SOUND_STATE.STOP);
                this.AudioSource.volume = baseVolume;
            }
            return;
        }
        if(IsFading)
        {
            // Must run before FadeOut, which refuses to start while IsFading is true and would
            // then run _onFade immediately without fading.
            ForceStopFadeCoroutine();
        }
        
        System.Action _onFade = () =>
        {
            SetState(SOUND_STATE.STOP);
            this.AudioSource.Stop();
            this.AudioSource.volume = baseVolume;
            if (_onEnd != null)
            {
                _onEnd();
            }
        };
        FadeParam _fadeParam = new FadeParam(this.AudioSource, _duration, _delay, this.Volume, 0f, CurveType.LINEAR, null, _onFade);
        FadeOut(_fadeParam);
    }

    /// <summary>
    /// Force stop. with out fad
    /// </summary>
    public void ForceStop()
    {
        if (this.AudioSource == null || this.AudioSource.clip == null)
        {
            return;
        }

        // Stops immediately without changing the volume or any running fade.
        SetState(SOUND_STATE.STOP);
        this.AudioSource.Stop();
    }

    /// <summary>
    /// Only records the PAUSE state; the AudioSource is not paused here.
    /// </summary>
    public override void Pause()
    {
        SetState(SOUND_STATE.PAUSE);
    }

    /// <summary>
    /// Returns the object to INIT: index -1, type NONE, volume 0, playback position 0, and the
    /// current clip unloaded.
    /// </summary>
    public override void Reset()
    {
        SetSoundIndex(-1);
        SetSoundType(SoundManager.SOUND_TYPE.NONE);
        this.AudioSource.volume = 0;
        this.AudioSource.time = 0f;
        if (this.AudioSource.clip != null)
        {
            // The clip is detached from the source before Resources.UnloadAsset is called on it.
            AudioClip unloadTarget = this.AudioSource.clip;
            this.AudioSource.clip = null;
            Resources.UnloadAsset(unloadTarget);
        }
        SetState(SOUND_STATE.INIT);
    }
    #endregion

    #region Utility method
    public void SetAudioSourceConfig(bool _isPlayOnAwake, bool _isLoop)
    {
        if(this.AudioSource == null)
        {
            return;
        }

        this.AudioSource.playOnAwake = _isPlayOnAwake;
        this.AudioSource.loop = _isLoop;
    }

    /// <summary>
    /// A null clip leaves the source unchanged. When _execUnloadAsset is true the previous clip is
    /// unloaded first; pitch is reset to 1 and the volume clamped to 0..1, so 1.5 becomes 1.
    /// </summary>
    public void SetAudioClipInfo(AudioClip _clip, float _volume, float _startTime = 0f, bool _execUnloadAsset = false)
    {
        if(this.AudioSource == null || _clip == null)
        {
            return;
        }

        if(_execUnloadAsset)
        {
            AudioClip unloadTarget = this.AudioSource.clip;
            this.AudioSource.clip = null;
            Resources.UnloadAsset(unloadTarget);
        }

        this.AudioSource.clip = _clip;
        this.AudioSource.pitch = 1.0f;
        this.AudioSource.time = _startTime;
        this.AudioSource.volume = Mathf.Clamp01(_volume);
    }

    /// <summary>
    /// Clamps both volumes to 0..1 on a copy and rejects the fade, running its callback at once,
    /// when duration or delay is negative, the end volume is below the start, a fade is already
    /// running, or there is no source. Example: startVol 1.2 and endVol 0.5 clamp to 1 and 0.5, a
    /// decrease, so the callback runs immediately and nothing fades.
    /// </summary>
    public void FadeIn(FadeParam _param)
    {
        FadeParam param = new FadeParam(_param);
       
        param.startVol = Mathf.Clamp01(_param.startVol);
        param.endVol = Mathf.Clamp01(_param.endVol);

        if (param.duration < 0f || param.delay < 0f || param.endVol < param.startVol || IsFading || this.AudioSource == null)
        {
            if (param.onComplete != null)
            {
                param.onComplete();
                param.onComplete = null;
            }
            return;
        }

        // The caller's callback is wrapped so the state returns to PLAY after it runs; the wrapper
        // nulls its captured reference so it fires at most once.
        System.Action prevonComplete = param.onComplete;
        System.Action onFinishThis = () =>
        {
            if (prevonComplete != null)
            {
                prevonComplete();
                prevonComplete = null;
            }
            SetState(SOUND_STATE.PLAY);
        };
        param.onComplete = onFinishThis;

        // While the object is being destroyed, returns without starting the fade or running the
        // callback.
        if(this.m_willBeDestroy)
        {
            return;
        }

        SetState(SOUND_STATE.FADEIN);
        if(param.crossFadeObj != null)
        {
            // The partner is marked as fading out because Fade drives its volume in the opposite
            // direction.
            param.crossFadeObj.SetState(SOUND_STATE.FADEOUT);
        }
        this.m_isForceStopCoroutine = false;
        this.m_fadeParam = param;
        this.m_currentFadeCoroutine = StartCoroutine(Fade(param));
    }

    /// <summary>
    /// Mirrors FadeIn for a falling volume: rejected fades run the callback at once, and the
    /// partner, if any, is marked FADEIN.
    /// </summary>
    public void FadeOut(FadeParam _param)
    {
        FadeParam param = new FadeParam(_param);
        param.startVol = Mathf.Clamp01(_param.startVol);
        param.endVol = Mathf.Clamp01(_param.endVol);

        if (param.duration < 0f || param.delay < 0f || IsFading || param.startVol < param.endVol || this.AudioSource == null)
        {
            if (param.onComplete != null)
            {
                param.onComplete();
                param.onComplete = null;
            }
            return;
        }

        System.Action prevonComplete = param.onComplete;
        // Unlike FadeIn, PLAY is set before the caller's callback, so a callback such as the one
        // from Stop can leave the state at STOP.
        System.Action onFinishThis = () =>
        {
            SetState(SOUND_STATE.PLAY);
            if (prevonComplete != null)
            {
                prevonComplete();
                prevonComplete = null;
            }
        };
        param.onComplete = onFinishThis;

        if(this.m_willBeDestroy)
        {
            return;
        }

        SetState(SOUND_STATE.FADEOUT);
        if(param.crossFadeObj != null)
        {
            param.crossFadeObj.SetState(SOUND_STATE.FADEIN);
        }
        this.m_isForceStopCoroutine = false;
        this.m_fadeParam = param;
        this.m_currentFadeCoroutine = StartCoroutine(Fade(this.m_fadeParam));
    }

    /// <summary>
    /// Waits the delay, then each frame sets the source volume from the elapsed fraction of the
    /// duration along the chosen curve while the partner gets the reversed range on the paired
    /// curve. Afterwards it snaps to endVol, sets the partner to PLAY or STOP by whether it is
    /// still playing, clears both fading flags and runs the callback once.
    /// </summary>
    private IEnumerator Fade(FadeParam param)
    {
        bool isCrossFade = false;
        // A partner counts only if it has an AudioSource.
        if (param.crossFadeObj != null && param.crossFadeObj.AudioSource != null)
        {
            isCrossFade = true;
        }

        SetFadeFlag();
        if (isCrossFade)
        {
            param.crossFadeObj.SetFadeFlag();
        }

        yield return StartCoroutine(WAIT(param.delay));

        float duration = param.duration;
        if (isCrossFade)
        {
            if (param.crossFadeObj.AudioClip != null)
            {
                // The fade is shortened to what remains of the partner's clip. Example: duration 2
                // with the partner at 9 s of a 10 s clip gives a 1 second fade.
                duration = Mathf.Min(duration, param.crossFadeObj.AudioClip.length - param.crossFadeObj.CurrentPlayTime);
            }
        }

        CurveType pairCurveType = GetPairCurveType(param.curveType);

        float fadeRatio = 1;
        // With a zero duration the loop never runs and the volume jumps straight to endVol.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            if(IsForceStopCoroutine)
            {
                yield break;
            }
            fadeRatio = t / duration;
            param.source.volume = GetVolume(param.startVol, param.endVol, fadeRatio, param.curveType);
            if (isCrossFade)
            {
                // The partner goes through the Volume setter, which clamps to 0..1, while this
                // source's volume is written directly.
                param.crossFadeObj.Volume = GetVolume(param.endVol, param.startVol, fadeRatio, pairCurveType);
            }
            yield return null;
        }

        param.source.volume = param.endVol;
        if (isCrossFade)
        {
            param.crossFadeObj.SetState(param.crossFadeObj.IsPlaying ? SOUND_STATE.PLAY : SOUND_STATE.STOP);
        }

        ResetFadeFlag();
        if (isCrossFade)
        {
            param.crossFadeObj.ResetFadeFlag();
        }

        if(param.onComplete != null)
        {
            param.onComplete();
            param.onComplete = null;
        }
    }

    /// <summary>
    /// Counts scaled frame time until _time elapses; with a zero or negative time it runs _onEnd
    /// without yielding.
    /// </summary>
    private IEnumerator WAIT(float _time, System.Action _onEnd = null)
    {
        for (float t = 0f; t < _time; t += Time.deltaTime)
        {
            yield return null;
        }

        if(_onEnd != null)
        {
            _onEnd();
        }
    }

    /// <summary>
    /// Returns SIN for COS and COS for SIN; LINEAR and anything else map to LINEAR.
    /// </summary>
    private CurveType GetPairCurveType(CurveType _myType)
    {
        CurveType returnType = CurveType.LINEAR;
        switch (_myType)
        {
            case CurveType.COS:
                returnType = CurveType.SIN;
                break;

            case CurveType.SIN:
                returnType = CurveType.COS;
                break;

            case CurveType.LINEAR:
                returnType = CurveType.LINEAR;
                break;

            default:
                returnType = CurveType.LINEAR;
                break;
        }
        return returnType;
    }

    /// <summary>
    /// COS follows a quarter cosine from volFrom to volTo; SIN rises from 0 to volTo along a
    /// quarter sine, ignoring volFrom; LINEAR and others interpolate straight. Example at ratio 0.5
    /// with volTo 1: SIN gives about 0.71, and LINEAR from 0 gives 0.5.
    /// </summary>
    private float GetVolume(float volFrom, float volTo, float ratio, CurveType type)
    {
        float vol = 0f;
        switch(type)
        {
            case CurveType.COS:
                vol = Mathf.Lerp(volTo, volFrom, CosCurve(0.25f, 0f, ratio));
                break;

            case CurveType.SIN:
                vol = volTo * SinCurve(0.25f, 0f, ratio);
                break;

            case CurveType.LINEAR:
                vol = Mathf.Lerp(volFrom, volTo, ratio);
                break;

            default:
                vol = Mathf.Lerp(volFrom, volTo, ratio);
                break;
        }
        return vol;
    }

    private float LinearCurve(float _from, float _to, float _ratio)
    {
        return Mathf.Lerp(_from, _to, _ratio);
    }

    /// <summary>
    /// _fs is cycles per ratio span of 0..1, so 0.25 covers a quarter period: the cosine falls from
    /// 1 to 0 as _ratio goes from 0 to 1, and the sine below rises from 0 to 1.
    /// </summary>
    private float CosCurve(float _fs, float _phi, float _ratio)
    {
        return Mathf.Cos((Mathf.PI * 2f * _fs) * _ratio + _phi);
    }
    private float SinCurve(float _fs, float _phi, float _ratio)
    {
        return Mathf.Sin((Mathf.PI * 2f * _fs) * _ratio + _phi);
    }
    #endregion
}
