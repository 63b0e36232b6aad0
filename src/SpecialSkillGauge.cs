/*
 * Draws a gauge bar whose width, colour, frame glow and label come from a fill rate or from a
 * current and maximum value, and places the bar under a parent text label. Each SetGauge overload
 * stores the label and column mode that Update later reads. Update runs its placement only once,
 * until IsAdjusted is set back to false.
 */
using UnityEngine;

// 特別スキルゲージ
public class SpecialSkillGauge : MonoBehaviour
{
	#region 定数

	/// <summary>
	/// Extra vertical gap, in local units, added below the label when the bar is placed.
	/// </summary>
	private const float BAR_POSITION_OFFSET = -16.0f;   // バーの移動オフセット

	#endregion


    #region SerializeField
    [SerializeField]
    private exSpriteBorder	m_gauge;
    [SerializeField]
    private SysFontText	m_text;
	[SerializeField]
	private exSpriteBorder	m_gaugeFrameLight;
	[SerializeField]
	private exSpriteBorder	m_gaugeFrame;

	#endregion


	#region Field

	private SysFontText parentText;
	/// <summary>
	/// Becomes true after Update has placed the bar; clearing it through IsAdjusted makes Update
	/// place the bar again.
	/// </summary>
	private bool isAdjusted;
	private bool isMultiColumn;

	#endregion


    #region ReadOnly

    private readonly Color DISABLED_TEXT_COLOR = new Color(0.6627451f, 0.5960785f, 0.5960785f, 1.0f);

	// UnityEditorで色を決めると色の精度が高くなり過ぎてあってないので変数で設定

	// Fire
	private readonly Color BAR_COLOR_FIRE  = new Color( 255.0f / 255.0f,  18.0f / 255.0f, 0.0f / 255.0f, 1.0f );  // FF1200
	// Thunder
	private readonly Color BAR_COLOR_THUNDER  = new Color( 255.0f / 255.0f,  216.0f / 255.0f, 0.0f / 255.0f, 1.0f );  // FFD800
	// Water
	private readonly Color BAR_COLOR_WATER  = new Color( 0.0f / 255.0f,  156.0f / 255.0f, 255.0f / 255.0f, 1.0f );  // 009CFF
	// Light
	private readonly Color BAR_COLOR_LIGHT  = new Color( 245.0f / 255.0f,  231.0f / 255.0f, 210.0f / 255.0f, 1.0f );  // F5E7D2
	// Dark
	private readonly Color BAR_COLOR_DARK  = new Color( 143.0f / 255.0f,  29.0f / 255.0f, 206.0f / 255.0f, 1.0f );  // 8F1DCE

	#endregion


    #region Accessor

    public exSpriteBorder Frame { get { return m_gaugeFrame; } }

	public bool IsAdjusted { get { return isAdjusted; } set { isAdjusted = value; } }

    #endregion


    #region PublicMethod
    
	/// <summary>
	/// The bar's x scale is the rate itself. The text shows "MAX" when rate is 1 or more, and
	/// otherwise the percentage cut to one decimal: for 0.4567, displayRate is 45.67, per is 45,
	/// dotrate is 6, which gives "45.6%".
	/// </summary>
	public void SetGauge ( SysFontText parentText, float rate, bool enable, int attr = 0, bool isMultiColumn = false )
    {
		this.isMultiColumn = isMultiColumn;

		this.parentText = parentText;

		m_gauge.scale = new Vector2 ( rate, 1.0f );

		// 属性に合ったゲージの色に変更する
		Color barColor = GetGaugeColor ( attr );

		m_gauge.color = barColor;

		// フレームの発光アニメーション
		bool isMax = rate >= 1.0f;
		if ( m_gaugeFrameLight != null )
		{
			m_gaugeFrameLight.gameObject.SetActive(isMax);
			if( isMax )
			{
				// Fades the frame glow alpha from 0 to 1 and back every 1.4 s with no end, calling
				// UpdateLight on each step.
				iTween.ValueTo( gameObject, iTween.Hash( "from", 0.0f, "to", 1.0f, "time", 1.4f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateLight" ) );
			}
		}
		
		if( m_text != null )
		{
			var displayRate = rate * 100f;
			var per = Mathf.FloorToInt( displayRate );
			var dot = displayRate - Mathf.Floor( displayRate );
			var dotrate = Mathf.FloorToInt( dot * 10f );

			if( rate >= 1.0f )
			{
				m_text.Text = "MAX";		
			}
			else
			{
				m_text.Text = string.Format( "{0}.{1}%", per, dotrate );		
			}
            m_text.FontColor = enable ? Color.white : DISABLED_TEXT_COLOR;
        }
	}

	// 数値設定
	public void SetGauge ( SysFontText parentText, int maxValue, int nowValue, bool enable, int attr = 0, bool isMultiColumn = false )
    {
        // nowValue is clamped to maxValue, so the bar never passes full width; for example 7 of 5
        // draws as "5 / 5" at rate 1.
        nowValue = nowValue <= maxValue ? nowValue : maxValue;

        float rate = ( float )nowValue / (float)maxValue;
        rate = rate > 1.0f ? 1.0f : rate;

		this.isMultiColumn = isMultiColumn;

		this.parentText = parentText;

		m_gauge.scale = new Vector2 ( rate, 1.0f );

		// 属性に合ったゲージの色に変更する
		Color barColor = GetGaugeColor ( attr );

		m_gauge.color = barColor;

		// フレームの発光アニメーション
		bool isMax = rate >= 1.0f;
		if ( m_gaugeFrameLight != null )
		{
			m_gaugeFrameLight.gameObject.SetActive(isMax);
			if( isMax )
			{
				iTween.ValueTo( gameObject, iTween.Hash( "from", 0.0f, "to", 1.0f, "time", 1.4f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateLight" ) );
			}
		}
		
		if( m_text != null )
		{
            Vector3 tmpPos = m_text.transform.localPosition;
            // This overload moves the label to x = 160 before writing "now / max".
            tmpPos.x = 160f;
            m_text.transform.localPosition = tmpPos;
			m_text.Text = string.Format( "{0} / {1}", nowValue, maxValue );		
            m_text.FontColor = enable ? Color.white : DISABLED_TEXT_COLOR;
        }
	}

    #endregion


    #region PrivateMethod

	private void UpdateLight( float alpha )
	{
		Color color = Color.white;
		color.a = alpha;

		m_gaugeFrameLight.color = color;
	}

	/// <summary>
	/// The attribute works as a single bit: 1 fire, 2 water, 4 thunder, 8 dark, 16 light. Any other
	/// value, including 0 or a combination of bits, gives white.
	/// </summary>
	private Color GetGaugeColor ( int attrBit )
	{
		Color barColor = Color.white;

		switch ( attrBit )
		{
			case 1:	// Fire
				barColor = BAR_COLOR_FIRE;
				break;

			case 4:	// Thunder
				barColor = BAR_COLOR_THUNDER;
				break;

			case 2:	// Water
				barColor = BAR_COLOR_WATER;
				break;

			case 16:	// Light
				barColor = BAR_COLOR_LIGHT;
				break;

			case 8:	// Dark
				barColor = BAR_COLOR_DARK;
				break;
		}

		return barColor;
	}

	#endregion

	#region Monobehaviour
	
	void Update()
	{
		// 調整一回切りで処理動かす
		if ( !isAdjusted && parentText != null )
		{	
			// The label is refreshed first so that TextHeightPixels reflects the current text.
			parentText.UpdateText ();
			
			Vector3 barPos = transform.localPosition;
			if ( isMultiColumn )
			{
				Vector3 lblPos = parentText.transform.localPosition;

				// For multi-column text, the bar sits one full text height below the label's y: y
				// 100 and height 40 give 100 - 40 - 16 = 44.
				barPos.y = lblPos.y - parentText.TextHeightPixels + BAR_POSITION_OFFSET;
			}
			else
			{
				// For a single line, it drops only half the height: 100 - 20 - 16 = 64.
				barPos.y = parentText.transform.localPosition.y - ( parentText.TextHeightPixels / 2.0f ) + BAR_POSITION_OFFSET;
			}

			transform.localPosition = barPos;
			
			isAdjusted = true;
		}
	}

	#endregion
}
