/*
 * Holds a 0–100 gauge value that starts at 50. After StartGauge the value drains each frame at a
 * velocity that grows by an acceleration up to a cap. Add and Sub move it by fixed steps, and
 * touching either end sets isFinished, with IsWin true only at 100. A displayed dummy value chases
 * the real one at a fixed speed; it drives the left and right sprite scales and the left-side
 * flash, whose alpha comes from a ping-pong tween. The call order is Setup, SetParam, then
 * StartGauge.
 */
using UnityEngine;

public class SpQuizGauge : MonoBehaviour
{
    private const float GAUGE_MAX_VALUE = 100.0f;

    /// <summary>
    /// Seconds the display needs to cover one step of the larger size.
    /// </summary>
    private const float DUMMY_GAUGE_TIME = 0.4f;

    private const string CENTER_EFFECT_PREFAB = "Prefabs/Battle/Effect/EF_SingleQTE_Beam_GaugeLoop";

    [SerializeField]
    private exSprite leftGauge;

    [SerializeField]
    private float leftGaugeFlashRate;

    [SerializeField]
    private exSprite leftGaugeEffect;

    [SerializeField]
    private exSprite leftIconEffect;

    [SerializeField]
    private exSprite rightGauge;

    [SerializeField]
    private exSprite rightGaugeEffect;

    [SerializeField]
    private exSprite rightIconEffect;

    [SerializeField]
    private Transform centerLocator;

    private float currentGaugeValue;
    private float dummyGaugeValue;
    private float dummyGaugeSpeed;

    private float currentGaugeVelocity;
    private float gaugeAcceleration;
    private float gaugeMaxVelocity;

    private float gaugeAddValue;
    private float gaugeSubValue;

    private bool isFinished;

    private float m_flashValue;

    /// <summary>
    /// The gauge starts stopped, so Update only moves the display until StartGauge.
    /// </summary>
    private bool isStoped = true;

    private float leftGaugeDefaultScale = 1.0f;
    private float rightGaugeDefaultScale = 1.0f;

    void Awake()
    {
        currentGaugeValue = GAUGE_MAX_VALUE * 0.5f;
        dummyGaugeValue = currentGaugeValue;
        dummyGaugeSpeed = 0.0f;
    }

    public void Setup()
    {
        // The x scales are captured from the inspector values before being halved for the starting
        // midpoint.
        leftGaugeDefaultScale = leftGauge.transform.localScale.x;
        rightGaugeDefaultScale = rightGauge.transform.localScale.x;

        leftGauge.transform.localScale   = new Vector3(leftGaugeDefaultScale * 0.5f, 1f, 1f);
        rightGauge.transform.localScale  = new Vector3(rightGaugeDefaultScale * -0.5f, 1f, 1f);

        // Loops a value between 0 and 1 into m_flashValue, which becomes the left flash effects'
        // alpha.
        iTween.ValueTo(this.gameObject, iTween.Hash
        (
            "from", 0,
            "to", 1,
            "looptype", iTween.LoopType.pingPong,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateEffectValue",
            "delay", 0.0f,
            "speed", 1.0f
        ));

        var obj = (GameObject)Instantiate(Resources.Load(CENTER_EFFECT_PREFAB));
        obj.transform.parent = centerLocator;
        obj.transform.localPosition = Vector3.zero;

        isStoped = true;
    }

    public void SetParam(SingleQteData.GaugeParam param)
    {
        if( param == null )
        {
            // A null parameter ends the gauge at once; Update then only moves the display.
            isFinished = true;
            return;
        }

        currentGaugeVelocity = param.initialVelocity;
        gaugeAcceleration = param.acceleration;
        gaugeMaxVelocity = param.maxVelocity;

        gaugeAddValue = param.addValue;
        gaugeSubValue = param.subValue;

        // Display speed comes from the larger step. Example: add 10 and sub 15 give max(10, -15) =
        // 10, so the speed is 10 / 0.4 = 25 units per second.
        float max = Mathf.Max(gaugeAddValue, -1 * gaugeSubValue);
        dummyGaugeSpeed = max / DUMMY_GAUGE_TIME;
    }

    private void OnUpdateEffectValue(float value)
    {
        m_flashValue = value;
    }

    public void StartGauge()
    {
        isStoped = false;
    }

    public void StopGauge()
    {
        isStoped = true;
    }

	public void Add()
	{
        currentGaugeValue += gaugeAddValue;

        // Clamping first lets a step that overshoots count as exactly 0 or 100 in CheckFinish.
        currentGaugeValue = Mathf.Clamp(currentGaugeValue, 0.0f, GAUGE_MAX_VALUE);

        CheckFinish();
	}

	public void Sub()
	{
        currentGaugeValue -= gaugeSubValue;

        currentGaugeValue = Mathf.Clamp(currentGaugeValue, 0.0f, GAUGE_MAX_VALUE);

        CheckFinish();
	}

    public bool IsFinished()
    {
        return isFinished;
    }

    public bool IsWin()
    {
       // A finish at 0 returns false here.
       return currentGaugeValue >= GAUGE_MAX_VALUE;
    }

    public float GetRate()
    {
        // Reports the lagging displayed value, not the real one.
        var rate = dummyGaugeValue / GAUGE_MAX_VALUE;
        rate = Mathf.Clamp01(rate);

        return rate;
    }

    private void CheckFinish()
    {
		// Both bounds are inclusive, so touching 0 or 100 finishes the gauge.
		if( currentGaugeValue <= 0.0f || currentGaugeValue >= GAUGE_MAX_VALUE )
		{
            isFinished = true;
            currentGaugeValue = Mathf.Clamp(currentGaugeValue, 0.0f, GAUGE_MAX_VALUE);
            return;
		}
    }

    private void UpdateDummyGauge()
    {
        // Moves one speed×dt step toward the real value, or snaps to it when the gap is smaller.
        // Example: speed 25 and dt 0.02 give a 0.5 step, so a display of 50 chasing 60 becomes
        // 50.5.
        if( Mathf.Abs(currentGaugeValue - dummyGaugeValue) >= dummyGaugeSpeed * Time.unscaledDeltaTime )
        {
            dummyGaugeValue += dummyGaugeSpeed * Time.unscaledDeltaTime * Mathf.Sign(currentGaugeValue - dummyGaugeValue);
        }
        else
        {
            dummyGaugeValue += currentGaugeValue - dummyGaugeValue;
        }

        dummyGaugeValue = Mathf.Clamp(dummyGaugeValue, 0.0f, GAUGE_MAX_VALUE);
        var rate = Mathf.Clamp01(dummyGaugeValue / GAUGE_MAX_VALUE);

        leftGauge.transform.localScale  = new Vector3(rate * leftGaugeDefaultScale, 1f, 1f);
		rightGauge.transform.localScale = new Vector3((1f - rate) * rightGaugeDefaultScale, 1f, 1f);

        // Below leftGaugeFlashRate the left effects pulse with m_flashValue, and otherwise they
        // are transparent; each effect is optional.
        if( rate < this.leftGaugeFlashRate )
        {
            if( this.leftGaugeEffect != null )
            {
				leftGaugeEffect.color = new Color(1.0f, 1.0f, 1.0f, this.m_flashValue);
            }
            if( this.leftIconEffect != null )
            {
				leftIconEffect.color = new Color(1.0f, 1.0f, 1.0f, m_flashValue);
            }
        }
        else
        {
            if( this.leftGaugeEffect != null )
            {
				leftGaugeEffect.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
            if( this.leftIconEffect != null )
            {
				leftIconEffect.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }
    }

    void Update()
    {
        // While stopped or finished, the display still catches up to the real value.
        if( isStoped || isFinished )
        {
            UpdateDummyGauge();
            return;
        }

        // Drain first, then accelerate. Example: velocity 5, acceleration 10 and dt 0.1 lower the
        // value by 0.5, and the velocity becomes 6, capped at gaugeMaxVelocity.
        currentGaugeValue -= currentGaugeVelocity * Time.unscaledDeltaTime;
        currentGaugeValue = Mathf.Clamp(currentGaugeValue, 0.0f, GAUGE_MAX_VALUE);

        currentGaugeVelocity += gaugeAcceleration * Time.unscaledDeltaTime;
        currentGaugeVelocity = Mathf.Clamp(currentGaugeVelocity, 0.0f, gaugeMaxVelocity);

        UpdateDummyGauge();

        // Checking after the drain lets the passive decline alone end the gauge at 0.
        CheckFinish();
    }
}
