/*
 * Drives a quiz QTE gauge with a background border, a main border that shrinks as a clamped
 * parameter rises toward the maximum, and a dummy segment that shows the amount just lost and then
 * shrinks away. Setup stores the maximum and total time and builds the mesh container.
 * PlayStartAnimation fades the meshes in when that container exists, grows both borders and counts
 * the time label up over three seconds. Only after that does Update write the main width each
 * frame. UpdateParam may be called at any time and restarts the dummy segment from the old and new
 * values.
 */
using UnityEngine;
using System.Collections;

public class RaidQuizQTEMemoryGauge : MonoBehaviour
{
    private const float GAUGE_MAX_VALUE 			  = 100f;

    private const float DUMMY_GAUGE_ANIMATION_TIME 			= 0.5f;
    private const float GAUGE_ANIMATION_TIME 				= 3.0f;

    private const float MINIMUM_GAUGE_BG_BORDER_WIDTH 		= 86f;
    private const float MAX_GAUGE_BG_BORDER_WIDTH 			= 450f;

    private const float MINIMUM_GAUGE_BORDER_WIDTH 			= 1f;
    private const float MAX_GAUGE_BORDER_WIDTH 				= 403f;

	private const float START_BG_BORDER_ANIMATION_GAUGE_WIDTH = 48f;
    
    [SerializeField] private exSpriteBorder m_bgBorder 				= null;
    [SerializeField] private exSpriteBorder m_gaugeBorder 			= null;
    [SerializeField] private exSpriteBorder m_dummyGaugeBorder 		= null;

    [SerializeField] private Transform centerLocator 				= null;

    public 	void	PlayStartAnimation() { StartCoroutine(_GaugeAnimation()); }
    [SerializeField] private exSpriteFont	m_remainTimeFont = null;
    

    /// <summary>
    /// Kept within 0..m_maxValue by UpdateParam.
    /// </summary>
    private float 						currentGaugeValue 		= 0f;
    private Coroutine   				m_dummyGaugeCoroutine   = null;
    private float 						m_maxValue              = GAUGE_MAX_VALUE;
    private float                       m_totalTime             = 0f;

    private MeshRendereContainer 		m_meshContainer 		= null;
    /// <summary>
    /// Stays false until the start animation finishes, so UpdateGauge cannot override the growing
    /// widths.
    /// </summary>
    private bool 						m_isAlreadyStartedAnim 	= false;

    private void Awake()
    {
        currentGaugeValue = 0f;

        // All borders start at zero width, so nothing shows until the start animation runs.
        m_bgBorder.width = 0f;
        m_gaugeBorder.width = 0f;
        m_dummyGaugeBorder.width = 0f;
    }

    // entry point.
    public void Setup(float maxValue, float totalTime)
    {
        // A zero maximum returns early, leaving the default maximum of 100, a total time of 0 and
        // no mesh container, so fades are skipped later.
        if(maxValue == 0)
            return;
        
        m_maxValue = maxValue;
        m_totalTime = totalTime;
        
        
        UpdateRemainTime(totalTime);
        ResetDummyGauge();
        
        m_meshContainer     = new MeshRendereContainer(this.gameObject, MeshRendereContainer.TYPE.ExSprite);
    }
    
    private void SetGaugeScaleAnimation(float ratio)
    {
        ratio = Mathf.Clamp01(ratio);
        // The minimum clamp keeps a sliver visible: ratio 0 gives width 1, and ratio 0.5 gives
        // 201.5.
        float currentValue = Mathf.Clamp(MAX_GAUGE_BORDER_WIDTH * ratio, MINIMUM_GAUGE_BORDER_WIDTH, MAX_GAUGE_BORDER_WIDTH);
        
        m_gaugeBorder.width = currentValue;	
		// The background grows from 48 to 450 and is clamped to 86..450. For example, ratio 0.5
		// gives 402*0.5+48 = 249, and ratio 0 gives 48, which is clamped up to 86.
		m_bgBorder.width = Mathf.Clamp((MAX_GAUGE_BG_BORDER_WIDTH-START_BG_BORDER_ANIMATION_GAUGE_WIDTH) * ratio + START_BG_BORDER_ANIMATION_GAUGE_WIDTH, MINIMUM_GAUGE_BG_BORDER_WIDTH, MAX_GAUGE_BG_BORDER_WIDTH);
    }

    private IEnumerator _GaugeAnimation()
    {
        if(m_gaugeBorder == null || m_bgBorder == null)
            yield break;
        
        // The 0.5 second fade-in finishes before the gauge starts growing.
        if(m_meshContainer != null)
            yield return StartCoroutine(
                      		_FadeAniamtion(DUMMY_GAUGE_ANIMATION_TIME, true));
		
        float currentTime = 0f;
        while(true)
        {
            currentTime += Time.deltaTime;
            if(currentTime > GAUGE_ANIMATION_TIME)
                break;
            // The label counts up in proportion to elapsed time. For example, a totalTime of 30
            // shows 15 at 1.5 seconds.
            UpdateRemainTime(m_totalTime * currentTime / GAUGE_ANIMATION_TIME);
            SetGaugeScaleAnimation(currentTime / GAUGE_ANIMATION_TIME);
            yield return null;
        }
        
        // The loop exits before writing the final frame, so the end values are set explicitly
        // here.
        UpdateRemainTime(m_totalTime);
        SetGaugeScaleAnimation(1f);
        
        
        // From the next Update on, the width follows currentGaugeValue and replaces the full width
        // set above.
        m_isAlreadyStartedAnim = true;
    }

    public void StartFadeAnimation(float time, bool isIn)
    {
        if(m_meshContainer == null)
            return;   
        
        StartCoroutine(_FadeAniamtion(time, isIn));
    }
    
    private IEnumerator _FadeAniamtion(float time, bool isIn)
    {
        float targetAlpha = isIn ? 1.0f : 0.0f;
        float fromAlpha = isIn ? 0.0f : 1.0f;
        
        float animTime = 0f;
        Color color = Color.white;
        while(true)
        {
            animTime += Time.deltaTime;
            // A time of zero or less breaks at once, which skips the division and jumps straight
            // to the target alpha.
            if(animTime > time)
                break;
            color = new Color(color.r, color.g, color.b, Mathf.Lerp(fromAlpha, targetAlpha, animTime / time));
            m_meshContainer.ForEach((obj) => {
                UpdateContainerObjectColor(obj, color);
            });
            
    			
            yield return null;
        }
        
        // Writes the exact target alpha, since the loop stops short of ratio 1. RGB stays white.
        Color target_color = new Color(color.r, color.g, color.b, targetAlpha);
        m_meshContainer.ForEach((obj) => {
            UpdateContainerObjectColor(obj, target_color);
        });
    }
    
    private void UpdateContainerObjectColor(ContainerObject obj, Color color)
    {
        if(obj.exSpriteOject != null)
            obj.exSpriteOject.color = color;
        if(obj.exSpriteBorderObject)
            obj.exSpriteBorderObject.color = color;
        if(obj.exSproteFontObject != null)
        {
            obj.exSproteFontObject.topColor = color;
            obj.exSproteFontObject.botColor = color;
            obj.exSproteFontObject.outlineColor = color;
            obj.exSproteFontObject.Commit();
        }
    }
    
    public void UpdateParam(float currentTotalParam)
    {
        float oldGauge = currentGaugeValue;
        currentGaugeValue = Mathf.Clamp(currentTotalParam, 0, m_maxValue);
        // Passes remaining fractions. For example, with a max of 100, an old value of 20 and a new
        // value of 50, this passes 0.8 and 0.5.
        SetupDummyGaugeAnimation(1.0f - oldGauge/m_maxValue, 1.0f - currentGaugeValue/m_maxValue);
    }
    
    public void UpdateRemainTime(float time)
    {
        string remainTimeString = TimeUtils.FloatTimeToSSxx(time, false);
        m_remainTimeFont.text = remainTimeString;
    }
    
    private void UpdateGauge()
    {
        if(!m_isAlreadyStartedAnim)
            return;
        
        // Width is the remaining fraction of 403. The renderer is hidden once the value reaches
        // the maximum.
        m_gaugeBorder.width =  Mathf.Clamp((1.0f - currentGaugeValue / m_maxValue) * MAX_GAUGE_BORDER_WIDTH , 0, MAX_GAUGE_BORDER_WIDTH);
        m_gaugeBorder.renderer.enabled = currentGaugeValue < m_maxValue;
    }
    
    private void SetupDummyGaugeAnimation(float currentValueRatio, float targetValueRatio)
    {
        if(m_dummyGaugeBorder == null)
            return;
        
        // Any running dummy animation is stopped and hidden first, so only one runs at a time.
        if(m_dummyGaugeCoroutine != null)
        {
            StopCoroutine(m_dummyGaugeCoroutine);
            m_dummyGaugeCoroutine = null;
            ResetDummyGauge();
        }
            
        Transform dummyTransform = m_dummyGaugeBorder.transform;
        Vector3 origin = dummyTransform.localPosition;
        // Sets the dummy's x position from the new remaining ratio, measured in the same 403-wide
        // scale as the gauge.
        dummyTransform.localPosition = new Vector3(targetValueRatio * MAX_GAUGE_BORDER_WIDTH, origin.y, origin.z);
        
        // Example: (0.8-0.5)*403 = 120.9. A gap of 1 or less, including any increase in the
        // remaining ratio, shows no dummy.
        float gap = (currentValueRatio - targetValueRatio) * MAX_GAUGE_BORDER_WIDTH;
        if(gap <= MINIMUM_GAUGE_BORDER_WIDTH) // if gap is low.
            return;
            
        m_dummyGaugeBorder.width = gap;
        m_dummyGaugeBorder.gameObject.SetActive(true);
        
        m_dummyGaugeCoroutine = StartCoroutine(_PlayDummyGaugeAnimation());
        
    }
    
    private IEnumerator _PlayDummyGaugeAnimation()
    {
        float time = 0f;
        while(true)
        {
            time += Time.deltaTime;
            if(time > DUMMY_GAUGE_ANIMATION_TIME)
                break;
            // The width is multiplied by a shrinking factor every frame, so the decay compounds.
            // It is reset after 0.5 seconds.
            m_dummyGaugeBorder.width =  m_dummyGaugeBorder.width * (1.0f - time / DUMMY_GAUGE_ANIMATION_TIME);
            yield return null;
        }
        
        ResetDummyGauge();
    }
    
    private void ResetDummyGauge()
    {
        if(m_dummyGaugeBorder == null)
            return;
            
        m_dummyGaugeBorder.width = 0;
        m_dummyGaugeBorder.gameObject.SetActive(false);
    }
    
    private void Update()
    {
        UpdateGauge();
    }
}
