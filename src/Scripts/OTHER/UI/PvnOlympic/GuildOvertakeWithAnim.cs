/*
 * Plays a rank-change number effect: a signed integer is split into decimal digits shown on
 * sprites, followed by a suffix sprite. A positive value makes each digit pop in one after another
 * with a firework sound, and ends with a camera shake, a particle burst and a fade-out. A negative
 * value drops and fades the digits instead. Zero skips all animation. Every path that animates
 * ends in OnEndAllEffect, which fires the callback given to Setup once.
 */
using System;
using UnityEngine;

public class GuildOvertakeWithAnim : MonoBehaviour
{
    [SerializeField] private GameObject root;

    /// <summary>
    /// Element k shows the 10^k place, so the last element is the most significant digit.
    /// </summary>
    [SerializeField] private exSprite[] objNums;
    [SerializeField] private exSprite objSuffix;

    /// <summary>
    /// Cached in Start and used only for the shake, which is skipped while it is still null.
    /// </summary>
    private GameObject cameraObj;

    /// <summary>
    /// Cleared after it is invoked, so it fires at most once per Setup.
    /// </summary>
    private Action m_callback;

    // アニメーションパラメータ.
    [SerializeField] private float tuneTime = 0.2f;
    /// <summary>
    /// Extra start delay added per shown digit, so the digits animate one after another.
    /// </summary>
    [SerializeField] private float tuneDelay = 0.1f;
    /// <summary>
    /// Duration of each downward move and fade in the negative effect.
    /// </summary>
    [SerializeField] private float tuneTimeDown = 1.0f;

    private void Start()
    {
        Camera guiCamera = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
        cameraObj = guiCamera.gameObject;
    }

    public void Setup(int number, float startDelay, Action _callback = null)
    {
        m_callback = _callback;

        // Zero has no digits to show, so the callback runs at once.
        if (number == 0)
        {
            OnEndAllEffect();
            return;
        }

        if (number > 0)
        {
            SetupPositive(number, startDelay);
        }
        else
        {
            SetupNegative(Mathf.Abs(number), startDelay);
        }
    }

    private void SetupPositive(int number, float startDelay)
    {
        int numIndex = 0;

        // Walks from the highest place down. For 305 with three sprites, i=3 gives 305%1000/100=3,
        // i=2 gives 0, and i=1 gives 5. Places above the array length are dropped, so 1234 shows
        // 2, 3, 4.
        for (int i = objNums.Length; i > 0; i--)
        {
            exSprite numObj = objNums[i - 1];
            int keta = (int)Mathf.Pow(10, i);
            int hani = keta / 10;

            // Hides leading places. For 42, the hundreds sprite is hidden because 42<100.
            if (number < hani)
            {
                numObj.gameObject.SetActive(false);
            }
            else
            {
                numObj.gameObject.SetActive(true);
                int num = number % keta / hani;

                // 数字セット.
                int index = numObj.atlas.GetIndexByName(string.Format("guild_result_event_num_{0:00}", num));
                numObj.SetSprite(numObj.atlas, index, false);

                // 拡大縮小テスト.
                numObj.gameObject.transform.localScale = Vector3.zero;
                iTween.ScaleTo(numObj.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", tuneTime, "delay", startDelay + numIndex * tuneDelay, "onstarttarget", gameObject, "onstart", "SetGameObjectInitialScale", "onstartparams", numObj.gameObject, "oncompletetarget", gameObject, "oncomplete", "OnEndScaleAction", "easetype", iTween.EaseType.easeInBack));

                numIndex++;
            }
        }

        objSuffix.gameObject.transform.localScale = Vector3.zero;
        // The suffix starts after the last shown digit, and its completion drives the finale.
        iTween.ScaleTo(objSuffix.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", tuneTime, "delay", startDelay + numIndex * tuneDelay, "onstarttarget", gameObject, "onstart", "SetGameObjectInitialScale", "onstartparams", objSuffix.gameObject, "oncompletetarget", gameObject, "oncomplete", "OnEndScaleActionAll", "easetype", iTween.EaseType.easeInBack));
    }

    private void OnEndScaleAction()
    {
        // 花火SE再生.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Firework, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    private void OnEndScaleActionAll()
    {
        // 花火SE再生.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Firework, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        if (cameraObj != null)
        {
            iTween.ShakePosition(cameraObj, new Vector3(1.0f, 1.0f, 0) * 10.0f, 0.2f);
        }

        // The particle is parented to this object at its local origin.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOlyOvertakeParticle"));
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;

        // After a 0.5 s pause, fades every sprite from 1 to 0 and then runs the callback.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.5f, "delay", 0.5f, "onupdate", "SetAlpha", "onupdatetarget", gameObject, "oncomplete", "OnEndAllEffect", "oncompletetarget", gameObject));
    }

    private void SetGameObjectInitialScale(object obj)
    {
        if (obj != null)
        {
            ((GameObject)obj).transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
        }
    }

    private void SetupNegative(int number, float startDelay)
    {
        int numIndex = 0;

        for (int i = objNums.Length; i > 0; i--)
        {
            exSprite numObj = objNums[i - 1];
            int keta = (int)Mathf.Pow(10, i);
            int hani = keta / 10;

            if (number < hani)
            {
                numObj.gameObject.SetActive(false);
            }
            else
            {
                numObj.gameObject.SetActive(true);
                int num = number % keta / hani;

                // 数字セット.
                int index = numObj.atlas.GetIndexByName(string.Format("guild_result_event_num_{0:00}", num));
                numObj.SetSprite(numObj.atlas, index, false);

                // The second move starts after twice tuneTimeDown, leaving a pause of one
                // tuneTimeDown between the two 5-unit drops.
                iTween.MoveBy(numObj.gameObject, iTween.Hash("y", -5.0f, "time", tuneTimeDown, "easetype", iTween.EaseType.easeInCirc));
                iTween.MoveBy(numObj.gameObject, iTween.Hash("y", -5.0f, "time", tuneTimeDown, "delay", tuneTimeDown + tuneTimeDown, "easetype", iTween.EaseType.easeInCirc));

                numIndex++;
            }
        }

        iTween.MoveBy(objSuffix.gameObject, iTween.Hash("y", -5.0f, "time", tuneTimeDown, "easetype", iTween.EaseType.easeInCirc));
        iTween.MoveBy(objSuffix.gameObject, iTween.Hash("y", -5.0f, "time", tuneTimeDown, "delay", tuneTimeDown + tuneTimeDown, "easetype", iTween.EaseType.easeInCirc));

        // Starts fully transparent so the fade-in below is visible from the first frame.
        SetAlpha(0.0f);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", tuneTimeDown, "onupdate", "SetAlpha", "onupdatetarget", gameObject));
        // This fade-out is timed with the second drop, and only its completion runs the callback.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", tuneTimeDown, "delay", tuneTimeDown + tuneTimeDown, "onupdate", "SetAlpha", "onupdatetarget", gameObject, "oncomplete", "OnEndAllEffect", "oncompletetarget", gameObject));
    }

    private void SetAlpha(float a)
    {
        // Applies to hidden digit sprites as well, so their alpha stays in step.
        foreach (exSprite numObj in objNums)
        {
            numObj.color = new Color(numObj.color.r, numObj.color.g, numObj.color.b, a);
        }

        objSuffix.color = new Color(objSuffix.color.r, objSuffix.color.g, objSuffix.color.b, a);
    }

    private void OnEndAllEffect()
    {
        if (m_callback != null)
        {
            m_callback.Invoke();
            m_callback = null;
        }
    }
}
