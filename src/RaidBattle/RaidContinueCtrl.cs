/*
 * Runs a continue countdown shown as a two-digit sprite number, then polls a time-up callback each
 * frame until it returns true.
 */
using UnityEngine;
using System;
using System.Collections;

public class RaidContinueCtrl : MonoBehaviour
{
    [SerializeField]
    private exSprite m_timer_1;
    [SerializeField]
    private exSprite m_timer_10;

    Func<bool> m_timeUpAction = null;
    float m_continueTime = 0.0f;

    bool isTimeup = false;
    public bool IsTimeup(){
        return isTimeup;
    }

    public void Init(float time, Func<bool> _act)
    {
        this.m_continueTime = time;
        this.m_timeUpAction = _act;

        StartCoroutine("ContinueTimer");
    }

    public void SetTimer(float time)
    {
        // Splits the seconds into digits: 15.0 gives ones 5 and tens 1, each shown as the sprite
        // named "q" plus the digit.
        int num1 = (int) time % 10;
        int num2 = (int) (time / 10);
        this.m_timer_1.SetSprite(this.m_timer_1.atlas, this.m_timer_1.atlas.GetIndexByName("q" + num1.ToString()));
        if (num2 > 0)
            this.m_timer_10.SetSprite(this.m_timer_10.atlas, this.m_timer_10.atlas.GetIndexByName("q" + num2.ToString()));
        else
        {
            this.m_timer_1.gameObject.transform.localPosition = new Vector3(2f, 0.0f, 0.0f);
            this.m_timer_10.gameObject.SetActive(false);
        }
    }

    private IEnumerator ContinueTimer()
    {

        // The time is decremented before display, so Init(10) shows 9 first and ends after showing
        // 0.
        while (m_continueTime > 0f)
        {
            m_continueTime--;
            SetTimer(m_continueTime);

            yield return new WaitForSeconds(1f* Time.rawTimeScale);
        }

        // isTimeup turns true before the callback is first polled.
        isTimeup = true;


        if (m_timeUpAction != null)
        {
            while (!m_timeUpAction()) {
                yield return new WaitForEndOfFrame();
            }
            
            m_timeUpAction = null;
        }
    }
}
