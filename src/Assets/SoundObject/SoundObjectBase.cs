/*
 * Base component holding the AudioSource, its SOUND_STATE, sound type and index, with null-safe
 * accessors that fall back to defaults when no source is assigned. Subclasses implement Play,
 * Stop, Pause and Reset and change state, type and index through the protected setters.
 */
using UnityEngine;
public abstract class SoundObjectBase : MonoBehaviour
{
    public enum SOUND_STATE
    {
        INIT,
        WAIT,
        PLAY,
        PAUSE,
        STOP,
        FADEIN,
        FADEOUT,
        MAX
    }

    /// <summary>
    /// Assigned in the Inspector or through the AudioSource property; the accessors below tolerate
    /// it being null.
    /// </summary>
    [SerializeField]
    protected AudioSource m_audioSource;
    protected SOUND_STATE m_state;

    protected SoundManager.SOUND_TYPE m_soundType;
    protected int m_soundIndex;

    /// <summary>
    /// Tracks application pause reported by OnApplicationPause, not the Pause method.
    /// </summary>
    protected bool m_isPaused = false;


    #region AudioSourceControl
    /// <summary>
    /// Play this instance.
    /// </summary>
    public abstract void Play();

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public abstract void Stop();

    /// <summary>
    /// Pause this instance.
    /// </summary>
    public abstract void Pause();

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public abstract void Reset();
    #endregion


    public AudioSource AudioSource
    {
        get
        {
            return this.m_audioSource;
        }
        set
        {
            this.m_audioSource = value;
        }
    }

    public AudioClip AudioClip
    {
        get
        {
            return this.m_audioSource != null ? this.m_audioSource.clip : null;
        }
    }

    /// <summary>
    /// Reads 0 without a source; writes are clamped to 0..1, so setting 1.3 stores 1.
    /// </summary>
    public float Volume
    {
        get
        {
            return this.AudioSource != null ? this.AudioSource.volume : 0f;
        }
        set
        {
            if(this.AudioSource != null)
            {
                this.AudioSource.volume = Mathf.Clamp01(value);
            }
        }
    }

    /// <summary>
    /// Unlike Volume, pitch is passed through without clamping; it reads 1 when there is no source.
    /// </summary>
    public float Pitch
    {
        get
        {
            return this.AudioSource != null ? this.AudioSource.pitch : 1f;
        }
        set
        {
            if(this.AudioSource != null)
            {
                this.AudioSource.pitch = value;
            }
        }
    }

    public float CurrentPlayTime
    {
        get
        {
            return this.AudioSource != null ? this.AudioSource.time : 0f;
        }
        // Only subclasses may seek the playback position.
        protected set
        {
            if(this.AudioSource != null)
            {
                this.AudioSource.time = value;
            }
        }
    }

    public bool IsMute
    {
        get
        {
            return this.AudioSource != null ? this.AudioSource.mute : false;
        }
    }

    public void SetMute()
    {
        if(this.AudioSource != null)
        {
            this.AudioSource.mute = true;
        }
    }

    public void ResetMute()
    {
        if(this.AudioSource != null)
        {
            this.AudioSource.mute = false;
        }
    }

    protected void SetState(SOUND_STATE _s)
    {
        m_state = _s;
    }

    public SOUND_STATE State
    {
        get
        {
            return this.m_state;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is stop state.
    /// </summary>
    /// <value><c>true</c> if this instance is stop state; otherwise, <c>false</c>.</value>
    public bool IsStopState
    {
        get
        {
            // INIT counts as stopped, so an object that has been Reset but never played is also
            // reported as stopped.
            return this.m_state == SOUND_STATE.STOP || this.m_state == SOUND_STATE.INIT;
        }
    }

    protected void SetSoundType(SoundManager.SOUND_TYPE _t)
    {
        m_soundType = _t;
    }

    public SoundManager.SOUND_TYPE SoundType
    {
        get
        {
            return this.m_soundType;
        }
    }

    protected void SetSoundIndex(int _v)
    {
        m_soundIndex = _v;
    }

    public int SoundIndex
    {
        get
        {
            return this.m_soundIndex;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return this.AudioSource != null ? this.AudioSource.isPlaying : false;
        }
    }

    public bool IsPaused
    {
        get
        {
            return this.m_isPaused;
        }
    }
    /// <summary>
    /// Unity message: true when the application is paused, false when it resumes; SoundObject's
    /// ObservePlaying keeps waiting while it is true.
    /// </summary>
    protected void OnApplicationPause(bool pauseStatus)
    {
        m_isPaused = pauseStatus;
    }
}
