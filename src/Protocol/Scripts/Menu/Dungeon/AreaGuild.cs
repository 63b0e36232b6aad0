/*
 * Guild entrance button. It toggles a new-items marker, and when pressed it plays the decide sound
 * and then calls the action stored by Open.
 */
using UnityEngine;

public class AreaGuild : MonoBehaviour
{
	[SerializeField]
	private GameObject	m_NewState;
	
	private System.Action	m_OnPressed;

	/// <summary>
	/// 入口に新着を表示するかどうか
	/// </summary>
	public void SetNewDisplayed(bool display)
	{
		if(m_NewState != null)
		{
			m_NewState.SetActive(display);
		}
	}

	public void Open(System.Action onPressed)
	{
		m_OnPressed = onPressed;
	}

	private void OnGuildPressed(EX2D_Button button)
	{
		// SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

		if (m_OnPressed != null)
		{
			m_OnPressed ();
		}
	}

}
