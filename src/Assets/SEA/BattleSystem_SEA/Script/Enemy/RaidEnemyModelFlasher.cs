/*
 * While the quiz is in genre selection, pulses an additive colour on this object's material: it
 * fades in and out twice, stays dark for two seconds, and repeats. Leaving genre selection resets
 * the colour to black and returns to idle.
 */
using UnityEngine;

public class RaidEnemyModelFlasher : MonoBehaviour 
{
    private const float IN_TIME = 0.2f;
    private const float OUT_TIME = 0.2f;
    private const int FLASH_COUNT = 2;
    private const float WAIT_TIME = 2f;
    /// <summary>
    /// Renderer.material gives this renderer its own material instance, so the flash does not
    /// affect other objects that share the material.
    /// </summary>
    private Material m_mat;

    private Color m_color = new Color(1f, 1f, 1f);

    private enum STATE
    {
        IDLE,
        IN,
        OUT,
        WAIT,
    }
    /// <summary>
    /// Starts as IDLE, the enum's default value.
    /// </summary>
    private STATE m_state;

    private float m_timer;
    private int m_flashCount;

    public void SetColor(Color col)
    {
        m_color = col;
    }

	private void Start () 
    {
        Renderer r = gameObject.GetComponent<Renderer>();
        if (r != null)
        {
            m_mat = r.material;
        }
	}

    private void Update()
    {
        // Nothing animates until a QuizManager exists.
        if (!EL_Singleton<QuizManager>.IsValid())
        {
            return;
        }

        QuizManager mgr = EL_Singleton<QuizManager>.I;

        // The timer is decremented before the switch, so each state counts down from the value the
        // previous state set.
        m_timer -= Time.deltaTime;

        switch (m_state)
        {
            case STATE.IDLE:
                if (mgr.GetState() == QuizManager.State.GenreSelect)
                {
                    ResetParam();
                    m_timer = IN_TIME;
                    m_state = STATE.IN;
                }
                break;
            case STATE.IN:
                // Ramps from 0 to 1, e.g. with 0.05 s left: 1 - 0.05 / 0.2 = 0.75; clamped at 1
                // once the timer goes negative.
                UpdateFlash(Mathf.Min(1f, 1f - (m_timer / IN_TIME)));
                if (m_timer <= 0f)
                {
                    m_timer = OUT_TIME;
                    m_state = STATE.OUT;
                }
                break;
            case STATE.OUT:
                // Ramps back down, e.g. with 0.1 s left: 0.1 / 0.2 = 0.5, clamped at 0.
                UpdateFlash(Mathf.Max(0f, m_timer / OUT_TIME));
                if (m_timer <= 0f)
                {
                    ++m_flashCount;
                    // With FLASH_COUNT 2 a cycle is two 0.4 s pulses (0.8 s) followed by the 2 s
                    // wait.
                    if (m_flashCount >= FLASH_COUNT)
                    {
                        m_timer = WAIT_TIME;
                        m_state = STATE.WAIT;
                    }
                    else
                    {
                        m_timer = IN_TIME;
                        m_state = STATE.IN;
                    }
                }
                break;
            case STATE.WAIT:
                SetShaderColor(Color.black);
                if (m_timer <= 0f)
                {
                    m_flashCount = 0;
                    m_timer = IN_TIME;
                    m_state = STATE.IN;
                }
                break;
        }

        if (m_state != STATE.IDLE)
        {
            //stateが切り替わったら終わらせる
            if (mgr.GetState() != QuizManager.State.GenreSelect)
            {
                ResetParam();
                SetShaderColor(Color.black);
                m_state = STATE.IDLE;
            }
        }
    }

    private void ResetParam()
    {
        m_timer = 0f;
        m_flashCount = 0;
    }

    private void UpdateFlash(float _val)
    {
        Color col = m_color * _val;
        SetShaderColor(col);
    }

    private void SetShaderColor(Color col)
    {
        if (m_mat == null)
        {
            return;
        }

        //別途共通のシェーダーを使用してください
        if (m_mat.HasProperty("_AddColor"))
        {
            m_mat.SetColor("_AddColor", col);
        }
    }
}
