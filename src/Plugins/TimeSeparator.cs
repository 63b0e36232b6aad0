/*
 * Shows a separator sprite and pulses its alpha between 1.0 and 0.7 with iTween until stopped.
 * StartEffect stops any running tween first so restarts don't stack, then ping-pongs over 0.5
 * seconds ignoring time scale, feeding UpdateSeparatorColor. StopEffect halts the tween and hides
 * the sprite.
 */
using UnityEngine;

public class TimeSeparator : MonoBehaviour
{
	[SerializeField] private exSprite m_EffectSprite;

	public TimeSeparator()
	{

	}

	public void StartEffect()
	{
		iTween.Stop( this.gameObject );
		m_EffectSprite.gameObject.SetActive( true );
		iTween.ValueTo( this.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.7f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInQuad,
			"onupdate", "UpdateSeparatorColor",
			"onupdatetarget", this.gameObject,
			"looptype", iTween.LoopType.pingPong,
			"ignoretimescale", true
			) );
	}

	void UpdateSeparatorColor( float alpha )
	{
		if ( m_EffectSprite != null ) {
			m_EffectSprite.color = new Color( m_EffectSprite.color.r, m_EffectSprite.color.g, m_EffectSprite.color.b, alpha );
			m_EffectSprite.Commit();
		}
	}

	public void StopEffect()
	{
		iTween.Stop( this.gameObject );
		m_EffectSprite.gameObject.SetActive( false );
	}
}
