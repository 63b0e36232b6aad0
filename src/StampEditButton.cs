/*
 * Forwards a button press to the single callback last registered, doing nothing if none is set.
 */
using System;
using UnityEngine;

/// <summary>
/// 烙印アイテム配置消去ボタン
/// </summary>
public class StampEditButton : MonoBehaviour
{

	private Action m_onPressed;

	public void SetOnPressedAction(Action onPressed)
	{
		m_onPressed = onPressed;
	}

	private void OnPressedStampButton()
	{
		if (m_onPressed != null)
		{
			m_onPressed();
		}
	}

}
