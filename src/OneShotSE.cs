// ------------------------------------------------------- //
// OneShotSE.cs
// 効果音1回分の再生を行い、鳴り終わったら自身を破棄するクラス
// (Prefabs/Sound/SE にアタッチ)
// ------------------------------------------------------- //

using UnityEngine;
using System;

public class OneShotSE : MonoBehaviour
{
    // 効果音の種類 (SoundManager.StopSEで種類毎に止める)
    public enum SE_TYPE
    {
        NORMAL = 0,
        FROM_RAID_EVENTKEY,
    }

    // 再生する音源
    public AudioClip SE = null;

    // Time.timeScale の影響を受けないか
    public bool isUnscaledTime = false;

    // 効果音の種類
    public SE_TYPE type = SE_TYPE.NORMAL;

    private Action m_onComplete = null;
    private float m_time = 0.0f;
    private bool m_isPlayed = false;

    // 鳴り終わったときのコールバックを設定
    public void SetCompleteDelegate(Action onComplete)
    {
        m_onComplete = onComplete;
    }

    void Start()
    {
        AudioSource source = audio;
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = SE;
        source.Play();
        m_isPlayed = true;
    }

    void Update()
    {
        // Looping sources never destroy themselves, and nothing happens before Start has played.
        if (!m_isPlayed || audio == null || audio.loop)
        {
            return;
        }

        // With isUnscaledTime the sound still finishes while Time.timeScale is 0.
        m_time += isUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        // With no clip the length is 0, so the object is destroyed on the first Update.
        float length = (SE != null) ? SE.length : 0.0f;
        if (m_time >= length)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Also runs when the object is destroyed from outside, so the callback fires once either
        // way.
        if (m_onComplete != null)
        {
            m_onComplete();
            m_onComplete = null;
        }
    }
}
