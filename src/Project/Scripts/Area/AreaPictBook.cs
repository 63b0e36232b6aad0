/*
 * A picture-book entry button: it can show or hide a 'new' badge and, when pressed, plays the
 * decide sound and runs the callback stored by Open.
 */
using UnityEngine;
using System;

public class AreaPictBook : MonoBehaviour
{
	[SerializeField]
	private GameObject m_NewState;

	public exSprite m_Icon;// Area Icon sprite.
	public StageData m_stageData;// Blow-up stage information.
	private Action m_OnPressed;
	
	public void SetNewDisplayed(bool display) {
		// The badge is optional; without it the call does nothing.
		if (m_NewState != null) {
			m_NewState.SetActive(display);
		}
	}

	public void Open( Action onPressed )
	{
		m_OnPressed = onPressed;
	}
	
	private void OnPictBookPressed( EX2D_Button button ) {
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Decide );
		if( m_OnPressed != null )
		{
			m_OnPressed();
		}
	}
}
