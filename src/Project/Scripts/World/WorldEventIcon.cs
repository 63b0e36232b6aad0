/*
 * Stores two sprite names and swaps the icon between a locked look with the name hidden and an
 * opened look with the name shown; Initialize must come first so the setters have names to look
 * up.
 */
using UnityEngine;

public class WorldEventIcon : MonoBehaviour {

	[SerializeField] private exSprite m_icon;
	[SerializeField] private GameObject	m_nameObj;

	private string	m_lockedSpriteName;
	private string m_openedSpriteName;

	public void Initialize( string _lockName, string _openName )
	{
		m_lockedSpriteName = _lockName;
		m_openedSpriteName = _openName;
	}

	public void SetLockSprite()
	{
		m_nameObj.SetActive( false );
		m_icon.SetSprite( m_icon.atlas, m_icon.atlas.GetIndexByName( m_lockedSpriteName), false );
	}

	public void SetOpenSprite()
	{
		m_nameObj.SetActive( true );
		m_icon.SetSprite( m_icon.atlas, m_icon.atlas.GetIndexByName( m_openedSpriteName), false );
	}
}
