/*
 * A keypad button that passes its stored value to a callback when pressed; before Initialize,
 * presses do nothing.
 */
using UnityEngine;

public class CalcButton : MonoBehaviour
{
	private int m_value;
	private System.Action<int> m_onPressed;

	public void Initialize(int _value, System.Action<int> _onPress)
	{
		m_value = _value;
		m_onPressed = _onPress;
	}

	private void OnPressed(EX2D_Button btn)
	{
		if (m_onPressed != null)
		{
			m_onPressed(m_value);
		}
	}
}
