using System.Collections;
using UnityEngine;

/// <summary>
/// 援護キャラ演出の中のフェード(演出の終わりに、指定の色から通常の画面へ戻す).
/// </summary>
public class ExAwakeSupporterInternalFader : MonoBehaviour
{
	private exSprite m_spriteFade;
	private System.Action m_onComplete;

	private void Awake()
	{
		m_spriteFade = this.GetComponent<exSprite>();
		// Starts fully transparent, so the sprite shows nothing until RequestFadeIn covers the
		// screen.
		SetAlphaRate(0.0f);
	}

	/// <summary>
	/// 指定の色で覆ったところから fadeInTime かけて消し、終わったら onComplete.
	/// </summary>
	public void RequestFadeIn( UnityEngine.Color requestColor, float fadeInTime, System.Action onComplete )
	{
		m_spriteFade.color = requestColor;
		SetAlphaRate(1.0f);
		m_onComplete = onComplete;

		// iTween calls OnUpdateFadeIn with alpha going from 1 to 0 over fadeInTime, then calls
		// OnCompleteFadeIn.
		Hashtable param = iTween.Hash( "from", 1.0f, "to", 0.0f, "time", fadeInTime, "onupdate", "OnUpdateFadeIn", "oncomplete", "OnCompleteFadeIn" );
		iTween.ValueTo( this.gameObject, param );
	}

	void OnUpdateFadeIn( float alphaRate )
	{
		SetAlphaRate( alphaRate );
	}

	void OnCompleteFadeIn()
	{
		SetAlphaRate( 0.0f );
		if( m_onComplete != null )
		{
			m_onComplete();
			// Cleared after the call, so one request runs its callback only once.
			m_onComplete = null;
		}
	}

	void SetAlphaRate( float alphaRate )
	{
		UnityEngine.Color c = m_spriteFade.color;
		c.a = alphaRate;
		m_spriteFade.color = c;
	}
}
