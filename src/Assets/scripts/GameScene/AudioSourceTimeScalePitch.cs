using UnityEngine;

/// <summary>
/// Attach this script to an object with an audio source. This script will then modify the pitch
/// based on the Time.rawTimeScale property, which causes the audio to slow down when the time scale
/// is also decreased.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioSourceTimeScalePitch : MonoBehaviour
{
    /// <summary>The attached audioSource.</summary>
    AudioSource m_audio;

    void Awake(){
        this.m_audio = this.GetComponent<AudioSource>();
    }

    void Update()
    {
        m_audio.pitch = Time.rawTimeScale;
    }
}
