/*
 * Drives a single character-change button. Initialize stores the character id and caches the
 * button component and the three state child objects, and SetStatus then shows the child that
 * matches the given status and records it. The button component is told to call OnPushedCallBack
 * by name on this GameObject. That callback forwards the stored id to the action last given to
 * SetOnPushedAction. Initialize must run before SetStatus or SetButtonEnable, because those use
 * the cached references without null checks.
 */
using System;

using UnityEngine;

public class GrowUpCharacterChangeButton : MonoBehaviour
{
	public enum Status
	{
		DISABLE = -1,
		ACTIVE	= 1,
		SELECTED= 2,
	}

	private	static readonly	string	NAME_ACTIVE_OBJ		= "ACTIVE";
	private	static readonly	string	NAME_DISABLE_OBJ	= "DISABLE";
	private	static readonly	string	NAME_SELECTED_OBJ	= "SELECTED";

	private static readonly string NAME_CALL_BACK_METHOD	= "OnPushedCallBack";

	private int		m_characterId;
	/// <summary>
	/// A fresh button reports DISABLE until SetStatus is first called.
	/// </summary>
	private Status	m_status = Status.DISABLE;

	private GameObject	m_active;
	private GameObject	m_disable;
	private GameObject	m_selected;

	private EX2D_Button	m_button;

	private Action<int> m_onPushedAction;

	public void Initialize( int characterId )
	{
		m_characterId = characterId;

		RegisterObject();
	}

	/// <summary>
	/// Each lookup runs only while its field is still null, so a second Initialize changes the id
	/// but keeps the objects found the first time.
	/// </summary>
	private void RegisterObject()
	{
		if( m_button == null )
		{
			m_button = gameObject.GetComponent<EX2D_Button>();
			m_button.CallBackClass	= this.gameObject;
			m_button.MethodToInvoke	= NAME_CALL_BACK_METHOD;
		}

		if( m_active == null )
		{
			m_active = this.gameObject.FindChildWithAll( NAME_ACTIVE_OBJ );
		}

		if( m_disable == null )
		{
			m_disable = this.gameObject.FindChildWithAll( NAME_DISABLE_OBJ );
		}

		if( m_selected == null )
		{
			m_selected = this.gameObject.FindChildWithAll( NAME_SELECTED_OBJ );
		}
	}

	public int GetCharacterId()
	{
		return m_characterId;
	}
	public Status GetStatus()
	{
		return m_status;
	}

	public void SetStatus( Status status )
	{
		// All three children are hidden first, so a Status value outside the switch leaves every
		// child hidden.
		m_active.SetActive( false );
		m_disable.SetActive( false ); 
		m_selected.SetActive( false );

		switch( status )
		{
			case Status.ACTIVE:
				m_active.SetActive( true );
				break;

			case Status.DISABLE:
				m_disable.SetActive( true );
				break;

			case Status.SELECTED:
				m_selected.SetActive( true );
				break;

			default:
				break;
		}

		m_status = status;
	}

	public void SetOnPushedAction( Action<int> action )
	{
		m_onPushedAction = action;
	}
	
	public void OnPushedCallBack()
	{
		// Presses are ignored until an action has been set.
		if( m_onPushedAction == null ) return;

		m_onPushedAction( m_characterId );
	}
	
	public void SetButtonEnable( bool enable )
	{
		m_button.ButtonEnable = enable;
	}
}
