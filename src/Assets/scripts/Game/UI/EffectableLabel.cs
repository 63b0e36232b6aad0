/*
 * Shows a sprite-font label that is either plain white or, for ALERT, pulses between near-white
 * and red. Every other Effect name is an alias of NONE or ALERT, so only these two behaviours
 * exist.
 */
using UnityEngine;

public class EffectableLabel : MonoBehaviour
{
	public enum Effect
	{
		NONE = 0,
		ALERT,
		// 他の版の画面が同じ表示に付けた名前
		NORMAL = NONE,
		OVER = ALERT, RED = ALERT, NEGATIVE = ALERT, FLASH2 = ALERT, SHORTAGE = ALERT, ST_32R = ALERT,
	}

	public GameObject m_labelObj = null;
	private exSpriteFont m_spriteFont = null;

	public void SetText(string text, Effect effect = Effect.NONE)
	{
		// The exSpriteFont is looked up once among m_labelObj's children; if none is found,
		// SetText returns without changing anything.
		if (m_spriteFont == null) {
			m_spriteFont = m_labelObj.GetComponentInChildren<exSpriteFont>();
			if (m_spriteFont == null) {
				return;
			}
		}

		m_spriteFont.text = text;
		SetColorAnimation(effect);
	}

	private void SetColorAnimation(Effect effect)
	{
		// The colour is reset to white and any running tween is stopped before ALERT starts a new
		// one.
		m_spriteFont.topColor = Color.white;
		m_spriteFont.botColor = Color.white;
		m_spriteFont.Commit();
		switch (effect) {
		case Effect.NONE :
			iTween.Stop(this.gameObject);
			break;
		case Effect.ALERT :
			iTween.Stop(this.gameObject);
			// The ping-pong loop runs the value from 0.9 to 0 and back every 0.5 seconds, calling
			// UpdateFontColor on each update.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.90f, "to", 0.0f, "time", 0.5f, 
			               "onupdate", "UpdateFontColor", "looptype", iTween.LoopType.pingPong));
			break;
		default:
			break;
		}
	}

	void UpdateFontColor( float param )
	{
		// Red stays at 1 while green and blue follow param: 0 gives pure red, and 0.9 gives a pale
		// pink.
		m_spriteFont.topColor = new Color(1.0f, param, param, 1.0f);
		m_spriteFont.botColor = new Color(1.0f, param, param, 1.0f);
		m_spriteFont.Commit();
	}
}
