/*
 * Shows system-font text in a given start colour and, for ALERT, loops its colour between that
 * colour and red over a chosen time.
 */
using UnityEngine;

public class EffectableSysfontLabel : MonoBehaviour
{
	private SysFontText m_sysfontFont = null;
	private Color m_startColor;
	private float m_time;

	public void SetText(string text, Color startColor, EffectableLabel.Effect effect = EffectableLabel.Effect.NONE, float time = 0.5f)
	{
		// The SysFontText is looked up once among this object's children.
		if ( m_sysfontFont == null ) {
			m_sysfontFont = this.gameObject.GetComponentInChildren<SysFontText>();
		}
		m_startColor = startColor;
		m_sysfontFont.Text = text;
		m_time = time;
		SetColorAnimation(effect);
	}

	private void SetColorAnimation(EffectableLabel.Effect effect)
	{
		m_sysfontFont.FontColor = m_startColor;
		switch (effect) {
		// NONE stops every tween on the object, while ALERT stops only value tweens before
		// starting its own loop.
		case EffectableLabel.Effect.NONE :
			iTween.Stop( this.gameObject );
			break;
		case EffectableLabel.Effect.ALERT :
			iTween.Stop( this.gameObject, "value" );
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", m_time, 
			                                       "onupdate", "UpdateFontColor", "looptype", iTween.LoopType.pingPong));
			break;
		default:
			break;
		}
	}

	void UpdateFontColor( float param )
	{
		// param 1 gives the start colour and 0 gives pure red; with the default time of 0.5, the
		// colour moves from start colour to red in 0.5 seconds.
		m_sysfontFont.FontColor = Color.Lerp( Color.red, m_startColor, param );
	}
}
