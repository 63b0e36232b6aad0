/*
 * Passes text to a SysFontText component found under a configured object.
 */
using UnityEngine;

public class SysFontLabel : MonoBehaviour
{
	public enum Effect
	{
		NONE = 0,
		ALERT,
	}

	public GameObject m_labelObj = null;
	private SysFontText m_sysFont = null;

	public void SetText(string text)
	{
		// The component is looked up on the first call, then cached and reused.
		if (m_sysFont == null) {
			m_sysFont = m_labelObj.GetComponentInChildren<SysFontText>();
		}

		m_sysFont.Text = text;
	}
}
