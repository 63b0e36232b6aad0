/*
 * Stores a callback from Open; when the button handler runs, it plays the decide sound and then
 * calls that callback if one was given.
 */
using UnityEngine;
using System;

public class AreaMemoirs : MonoBehaviour
{
	private Action m_OnPressed;

	public void Open( Action onPressed )
	{
		m_OnPressed = onPressed;
	}

	private void OnGuildPressed( EX2D_Button button ) {
		EL_Singleton<SoundManager>.GetInstance ().PlaySE ( SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
		if( m_OnPressed != null )
		{
			m_OnPressed();
		}
	}
}
