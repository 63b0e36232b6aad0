/*
 * A pressable dialogue choice. Initialize puts the choice text on a child text component and
 * stores the data and callback, which OnPressedButton passes back only when both are set. Clear
 * drops them, so later presses do nothing until the next Initialize.
 */
using UnityEngine;
using System;

public class TalkOption : MonoBehaviour {
	public class Data {
		public Data(string text, string label) {
			this.text = text;
			this.label = label;
		}

		public string text;
		public string label;
	}

	private Data m_optionData = null;
	private Action<Data> m_onPressed;

	private SysFontText m_sysFontText = null;
	private EX2D_Button m_button = null;

	public void Initialize(Data optionData, Action<Data> onPressed)
	{
		Transform thisTransform = transform;

		if (m_sysFontText == null)
		{
			m_sysFontText = thisTransform.GetComponentInChildren<SysFontText>();
		}

		if (m_sysFontText != null)
		{
			m_sysFontText.Text = optionData.text;
		}

		m_optionData = optionData;
		m_onPressed = onPressed;
	}

	public void Clear()
	{
		m_optionData = null;
		m_onPressed = null;
	}

	public void SetEnableButton(bool enable)
	{
		if (m_button == null) 
		{
			// The button is looked up once and cached; if the object has none, the call does
			// nothing.
			m_button = GetComponent<EX2D_Button>();

			if (m_button == null)
			{
				return;
			}
		}

		m_button.ButtonEnable = enable;
	}

	private void OnPressedButton(EX2D_Button button)
	{
		if (m_onPressed != null && m_optionData != null)
		{
			m_onPressed(m_optionData);
		}
	}
}
