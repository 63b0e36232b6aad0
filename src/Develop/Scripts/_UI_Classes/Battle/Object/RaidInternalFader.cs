/*
 * Runs a one-shot colour flash on its own exSprite, with both iTween callbacks feeding
 * SetAlphaRate. Alpha rises from 0 to 1 over fadeOutTime, holds for keepTime, then falls back to 0
 * over fadeInTime. For 0.5, 1 and 0.5 seconds, the fall starts at 1.5 seconds, and the added
 * OneShotEffect gets a destroy_time of 2.2, ten percent past the end.
 */
using System.Collections;
using UnityEngine;

public class RaidInternalFader : MonoBehaviour
{
	private exSprite m_spriteFade;

	private void Awake()
	{
		m_spriteFade = this.GetComponent<exSprite>();
		SetAlphaRate(0.0f);
	}
	
	public void RequestStartEffect( UnityEngine.Color requestColor, float fadeOutTime, float keepTime, float fadeInTime )
	{
		m_spriteFade.color = requestColor;
		SetAlphaRate(0.0f);

		Hashtable param = iTween.Hash( "from", 0.0f, "to", 1.0f, "time", fadeOutTime, "onupdate", "OnUpdateFadeOut");
		iTween.ValueTo( this.gameObject, param );
		
		param = iTween.Hash( "from", 1.0f, "to", 0.0f, "delay", keepTime + fadeOutTime, "time", fadeInTime, "onupdate", "OnUpdateFadeIn");
		iTween.ValueTo( this.gameObject, param );

		OneShotEffect setMartyrEffect = this.gameObject.AddComponent<OneShotEffect>();
		setMartyrEffect.destroy_time = (fadeOutTime + keepTime + fadeInTime) * 1.1f;
	}

	void OnUpdateFadeOut( float alphaRate )
	{
		SetAlphaRate( alphaRate );
	}
	
	void OnUpdateFadeIn( float alphaRate )
	{
		SetAlphaRate( alphaRate );
	}

	void SetAlphaRate( float alphaRate )
	{
		UnityEngine.Color c = m_spriteFade.color;
		c.a = alphaRate;
		m_spriteFade.color = c;
	}
}
