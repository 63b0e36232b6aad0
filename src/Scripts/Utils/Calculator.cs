/*
 * A numeric keypad dialog. Digit buttons append their value to a list, up to the number of display
 * slots, and the clear button empties the list. OK passes the digits as one joined string to the
 * completion callback. Close fires the close callback at most once and destroys the dialog.
 * Initialize must run first to wire the buttons, and LockBackButton disables close and OK
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public class Calculator : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_titleText;

	[SerializeField]
	private List<exSpriteFont> m_numberList;

	[SerializeField]
	private List<CalcButton> m_numBtnList;

	[SerializeField]
	private CalcButton m_clearButton;

	[SerializeField]
	private EX2D_Button m_closeButton;

	[SerializeField]
	private EX2D_Button m_okButton;
	
	private List<int> m_numList = new List<int>();

	private System.Action m_onClose;
	private System.Action<string> m_onComplete;
	private bool m_isAutoDestroy;

	private bool m_isLock;


	public void Initialize(System.Action _onClose, System.Action<string> _onComplete)
	{
		m_onClose = _onClose;
		m_onComplete = _onComplete;
		ResetNumber();
		InitNumberObject();

		m_titleText.Text = GameString.GetString("EV_RAID_INPUT_TITLE");

		UpdateNumber();
	}

	public void Close()
	{
		GameObject.Destroy(gameObject);
	}

	public void SetAutoDestroy(bool isAuto)
	{
		m_isAutoDestroy = isAuto;
	}

	public void LockBackButton(bool isLock)
	{
		m_isLock = isLock;

		if (m_isLock)
		{
			m_closeButton.ButtonEnable = false;
			m_okButton.ButtonEnable = false;
		}
		else
		{
			m_closeButton.ButtonEnable = true;
			m_okButton.ButtonEnable = true;
		}
	}

	private void InitNumberObject()
	{
		for (int i = 0; i < m_numBtnList.Count; i++)
		{
			// Each button's list position becomes the digit it sends, so the buttons must be
			// ordered by value.
			m_numBtnList[i].Initialize(i, (_num) =>
				{
					// Presses beyond the number of display slots are ignored.
					if (m_numList.Count < m_numberList.Count)
					{
						m_numList.Add(_num);
						UpdateNumber();
					}
				}
				);
		}
	
		// The clear button ignores the value it is sent.
		m_clearButton.Initialize(-1, (_num) => 
			{
				ResetNumber();
				UpdateNumber();
			}
		);
	}

	private void UpdateNumber()
	{
		// The display is filled newest first: digits [1,2,3] with five slots show 3, 2, 1, -, -.
		int index = m_numList.Count - 1;
		for (int i = 0; i < m_numberList.Count; i++)
		{
			if (index >= 0)
			{
				m_numberList[i].text = m_numList[index].ToString();
				index--;
			}
			else
			{
				m_numberList[i].text = "-";
			}
		}
	}

	private void ResetNumber()
	{
		m_numList.Clear();
	}

	private void OnPressedClose()
	{
		if (m_isLock)
		{
			return;
		}

		if (m_onClose != null)
		{
			m_onClose();
			// The callback is nulled so it cannot fire twice before the destroy takes effect.
			m_onClose = null;
		}
		
		Close();
	}

	private void OnPressedOK()
	{
		if (m_isLock)
		{
			return;
		}
		
		if (m_onComplete != null)
		{
			string msg = string.Empty;
			foreach (var n in m_numList)
			{
				// Digits are concatenated with no separator, so [0,4,2] gives "042" with its
				// leading zero; an empty list gives an empty string.
				msg += n;
			}
			m_onComplete(msg);
		}

		if (m_isAutoDestroy)
		{
			Close();
		}
	}
}
