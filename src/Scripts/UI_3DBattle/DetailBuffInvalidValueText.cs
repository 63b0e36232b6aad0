/*
 * Shows a base label followed by a blinking value label: InitForAnimation sets both texts, places
 * the value right after the base text's width, and enables Update, which pulses the value's alpha.
 */
using UnityEngine;

public class DetailBuffInvalidValueText : MonoBehaviour 
{
	[SerializeField]
	private SysFontText m_baseText;
	[SerializeField]
	private SysFontText m_blinkText;

	private bool isRequredUpdate;
	
	private float omega;
	private const float Fs = 1f;
	private const float F = 0.5f;

	public void InitForAnimation(string BaseText, string ValueText)
	{
		// With F = 0.5 Hz, omega is π rad/s, so one blink cycle lasts 2 seconds.
		omega = F * 2 * Mathf.PI;

		m_baseText.Text = BaseText;
		m_baseText.UpdateText();

		m_blinkText.Text = ValueText;

		Transform trans = m_blinkText.transform;
		trans.localPosition = new Vector3 (m_baseText.TextWidthPixels, 0, -1);

		if(m_blinkText != null) isRequredUpdate = true;
	}

	void Update () 
	{
		if(isRequredUpdate == false)
		{
			return;
		}

		Color c = m_blinkText.FontColor;
		// Alpha is 1.2·sin + 1, clamped: it is fully opaque whenever sin ≥ 0 and reaches 0 only
		// when sin ≤ −0.83, so the text is mostly visible with a brief fade-out.
		c.a = Mathf.Clamp01(1.2f * Mathf.Sin (omega * Time.time) + Fs);
		m_blinkText.FontColor = c;
	}
}
