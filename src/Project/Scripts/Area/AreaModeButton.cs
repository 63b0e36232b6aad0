/*
 * Wraps a SwitchModeButton and a fader object for an area screen. Both start hidden in Awake. A
 * setup call shows the button, sets its menu direction and hands it the modes and callbacks. After
 * that, the fader is shown or hidden to match the button's menu each time it opens or closes. The
 * fader only follows the menu once a setup call has run, because that is where OnToggleMenu gets
 * registered.
 */
using UnityEngine;

public class AreaModeButton : MonoBehaviour
{
	[SerializeField]
	protected SwitchModeButton m_SwitchModeButton;
	[SerializeField]
	protected GameObject m_Fader;

	private void Awake()
	{
		// Nothing shows until a setup call or SetActiveSwitchModeButton turns the button on.
		m_SwitchModeButton.gameObject.SetActive( false );
		m_Fader.SetActive( false );
	}
	
	private void OnPressedFader(EX2D_Button button)
	{

	}
	public void SetupSwitchModeButton( DifficultyMode selectedMode, DifficultyMode[] availableModes,
	                                  SwitchModeButton.OnOpenedCallback openedCallback, SwitchModeButton.OnSelectedCallback selectedCallback, SwitchModeButton.Direction direction = SwitchModeButton.Direction.DOWN )
	{
		m_SwitchModeButton.gameObject.SetActive( true );
		m_SwitchModeButton.MenuDirection = direction;
		m_SwitchModeButton.SetToggleMenuCallback( OnToggleMenu );
		m_SwitchModeButton.Setup( selectedMode, availableModes, openedCallback, selectedCallback );
	}

	/// <summary>
	/// Same as SetupSwitchModeButton, except that direction has no default and isForceActive is
	/// passed on to Setup.
	/// </summary>
	public void SetupSwitchModeButtonForceActive( DifficultyMode selectedMode, DifficultyMode[] availableModes, SwitchModeButton.OnOpenedCallback openedCallback, SwitchModeButton.OnSelectedCallback selectedCallback, SwitchModeButton.Direction direction, bool isForceActive )
	{
		m_SwitchModeButton.gameObject.SetActive( true );
		m_SwitchModeButton.MenuDirection = direction;
		m_SwitchModeButton.SetToggleMenuCallback( OnToggleMenu );
		m_SwitchModeButton.Setup( selectedMode, availableModes, openedCallback, selectedCallback, isForceActive );
	}
	
	public void SetActiveSwitchModeButton( bool isActive )
	{
		m_SwitchModeButton.gameObject.SetActive( isActive );
	}

	public bool SwitchModeDisplay( DifficultyMode newMode)
	{
		// Returns whatever SwitchMode reports for the new mode.
		return m_SwitchModeButton.SwitchMode( newMode );
	}

	private void OnToggleMenu( bool isOpen )
	{
		if (isOpen)
		{
			m_Fader.SetActive (true);
		}
		else
		{
			m_Fader.SetActive (false);
		}
	}
}
