/*
 * Shows a download progress gauge and percentage text while the ResourceManager singleton
 * downloads, driven by a small state machine that Update runs each frame. RequestUpdateProgress
 * resets the fade and wait values, blanks the display and starts the UpdateProgress function. In
 * state 1 the gauge stays hidden for about one second and the function finishes early if
 * downloading has already stopped. State 2 fades the gauge in and fills it from finished over
 * total requests, and state 3 fades it out and finishes.
 */
using UnityEngine;

/// <summary>
/// ダウンロード進捗.
/// </summary>
public class DownloadProgresss : CustomBehaviour
{
	/// <summary>
	/// Function.
	/// </summary>
	public enum Function
	{
		None = 0,
		UpdateProgress,	//!< ダウンロード進捗の更新.
	}

	/// <summary>
	/// 完了するまでの待機時間.
	/// </summary>
	public const float DEFAULT_WAIT_SEC = 1.0f;

	#region Inspecter variables.
	/// <summary>
	/// ゲージ.
	/// </summary>
	[SerializeField]
	private exSpriteBorder	m_gaugeInner;
	[SerializeField]
	private exSpriteBorder	m_gaugeOuter;

	/// <summary>
	/// %形式表示テキスト.
	/// </summary>
	[SerializeField]
	private exSpriteFont			m_countText;
	#endregion

	#region Public variables.
	#endregion

	#region Private variables.
	private float				m_waitCounter;		//!< 待機カウンター.
	private float				m_alphaRate;		//!< アルファ率.
	#endregion

	#region Accessor.
	#endregion

	#region MonoBehaviour method.
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
		switch( (Function)GameFunction )
		{
		case Function.UpdateProgress:
			{
				Func_UpdateProgress();
			}
			break;
		default:
			{
				if( IsValid )
				{
					FinishFunctionWithSleep();
				}
			}
			break;
		}
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Func_UpdateProgress()
	{
		ResourceManager rm = EL_Singleton<ResourceManager>.GetInstance();

		switch( GameState )
		{
		case 1:
			{
				if( rm.IsDownloadingAll == false )
				{
					UpdateAlpha( 0.0f );

					FinishFunctionWithSleep();
				}
				else
				{
					m_waitCounter -= Time.deltaTime;
					if( m_waitCounter <= 0 )
					{
						ForwardState();
					}
				}
			}
			break;
		case 2:
			{
				// アルファ増量.
				if( m_alphaRate < 1.0f )
				{
					// Adds deltaTime times 1.0, so a full fade takes about one second; at 60
					// frames per second each frame adds about 0.0167.
					m_alphaRate += Time.deltaTime * DEFAULT_WAIT_SEC;
					if( m_alphaRate >= 1.0f )
					{
						m_alphaRate = 1.0f;
					}

					UpdateAlpha( m_alphaRate );
				}

				float rate;

				float now = rm.NumNowFinishRequest;
				float total = rm.NumTotalRequest;
				// Ratio of finished to total requests, kept within 0 to 1; for example, 3 of 12
				// gives 0.25.
				rate =  Mathf.Clamp( now/total, 0.0f, 1.0f);
			
				UpdateDisplayInfo( rate );

				// Only a fully finished download moves on to the fade-out state.
				if( rate >= 1.0f )
				{
					ForwardState( );
				}
			}
			break;
		case 3:
			{
				// アルファ減少.
				if( m_alphaRate > 0.0f )
				{
					m_alphaRate -= Time.deltaTime * DEFAULT_WAIT_SEC;
					if( m_alphaRate <= 0.0f )
					{
						m_alphaRate = 0.0f;
					}

					UpdateAlpha( m_alphaRate );
				}

				// 終了.
				if( m_alphaRate <= 0.0f )
				{
					FinishFunctionWithSleep();
				}
			}
			break;
		}
	}
	#endregion

	#region Public method.
	/// <summary>
	/// ダウンロード進捗を表示する.
	/// 状態遷移を開始する.
	/// 0 → 1 → 2 → 3.
	/// </summary>
	public void RequestUpdateProgress()
	{
		// A new request is ignored until the previous one has ended, so the fade and counters are
		// not reset partway through.
		if( IsRequestEnd == false )
		{
			return;
		}
		
		m_alphaRate = 0.0f;
		// One second of delay, so a download that ends within it never shows the gauge.
		m_waitCounter = 1.0f;

		// 表示を更新.
		UpdateDisplayInfo( 0.0f );
		UpdateAlpha( 0.0f );

		RequestFunctionWithWakeup( (int)Function.UpdateProgress );
	}
	#endregion

	#region Private method.
	/// <summary>
	/// 表示情報を更新する.
	/// </summary>
	private void UpdateDisplayInfo( float rate )
	{
		Vector2 scale = m_gaugeInner.scale;
		// Only the x scale follows the rate, so the inner bar grows sideways from 0 to full width.
		scale.x = rate;
		m_gaugeInner.scale = scale;

		// The cast truncates, so 0.999 shows as "99%" and only a rate of 1 shows "100%".
		m_countText.text = string.Format( "{0}%", (int)(rate * 100.0f) );
	}

	/// <summary>
	/// アルファ値を更新する.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	private void UpdateAlpha( float alpha )
	{
		Color c = m_gaugeInner.color;
		c.a = alpha;
		m_gaugeInner.color = c;

		c = m_gaugeOuter.color;
		c.a = alpha;
		m_gaugeOuter.color = c;

		// Both the bottom and top gradient colors get the alpha, or the text would fade unevenly.
		c = m_countText.botColor;
		c.a = alpha;
		m_countText.botColor = c;

		c = m_countText.topColor;
		c.a = alpha;
		m_countText.topColor = c;
	}
	#endregion
}
