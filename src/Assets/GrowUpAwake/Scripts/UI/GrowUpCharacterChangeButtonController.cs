/*
 * Manages a group of character-change buttons found under this GameObject by name, one for each
 * character id. Initialize builds the id-to-button map once, and later calls reuse it.
 * SetActiveCharacters decides which buttons are enabled or disabled. ChangeSelectCharacter then
 * marks one enabled button as selected and the other enabled ones as active. SetOnPushedAction and
 * SetButtonEnable pass one action or one enable flag to every button in the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class GrowUpCharacterChangeButtonController : MonoBehaviour
{
	private static readonly string	CHARACTER_CHANGE_BUTTON_PREFIX = "AVATAR_CHANGE_";

	private Dictionary<int,GrowUpCharacterChangeButton>	m_changeCharaDictionary;

	public void Initialize( List<int> characterIdList )
	{
		RegisterObjects( characterIdList );
	}

	private void RegisterObjects( List<int> characterIdList )
	{
		if( m_changeCharaDictionary == null )
		{
			m_changeCharaDictionary = FindChangeCharaListInChildrenWithAddComponent( characterIdList );
		}
	}

	private Dictionary<int,GrowUpCharacterChangeButton> FindChangeCharaListInChildrenWithAddComponent( List<int> characterIdList )
	{
		Dictionary<int,GrowUpCharacterChangeButton> dic = new Dictionary<int, GrowUpCharacterChangeButton>();

		int count = characterIdList.Count;
		for( int i = 0; i < count; ++i )
		{
			int characterId = characterIdList[i];

			// For example, id 3 looks for a child named AVATAR_CHANGE_3. Ids with no such child
			// are skipped, so the map can hold fewer buttons than the list, and a repeated id
			// makes Add throw.
			GameObject go = this.gameObject.FindChildWithAll( CHARACTER_CHANGE_BUTTON_PREFIX + characterId );
			if( go == null ) continue;

			GrowUpCharacterChangeButton button = go.AddComponent<GrowUpCharacterChangeButton>();
			button.Initialize( characterId );

			dic.Add( characterId, button );
		}

		return dic;
	}

	/// <summary>
	/// Ids not in the list become DISABLE. Listed ids that were DISABLE become ACTIVE, while ACTIVE
	/// or SELECTED ones keep their state, so the current selection survives. The map must already
	/// exist.
	/// </summary>
	public void SetActiveCharacters( List<int> activeCharacterId )
	{
		foreach( KeyValuePair<int,GrowUpCharacterChangeButton> kvp in m_changeCharaDictionary )
		{
			GrowUpCharacterChangeButton button = kvp.Value;

			if( activeCharacterId.Contains( kvp.Key ) == false )
			{
				button.SetStatus( GrowUpCharacterChangeButton.Status.DISABLE );
				continue;
			}

			if( button.GetStatus() == GrowUpCharacterChangeButton.Status.DISABLE )
			{
				button.SetStatus( GrowUpCharacterChangeButton.Status.ACTIVE );
			}
		}
	}

	public void ChangeSelectCharacter( int characterId )
	{
		if( m_changeCharaDictionary == null ) return;
		if( m_changeCharaDictionary.Count == 0 ) return;

		foreach( KeyValuePair<int,GrowUpCharacterChangeButton> kvp in m_changeCharaDictionary )
		{
			GrowUpCharacterChangeButton button = kvp.Value;

			// Disabled buttons are never changed here. With ids 1, 2 and 3 where 3 is disabled,
			// selecting 3 sets 1 and 2 to ACTIVE and leaves 3 disabled.
			if( button.GetStatus() == GrowUpCharacterChangeButton.Status.DISABLE ) continue;

			int buttonCharaId = button.GetCharacterId();
			if( characterId == buttonCharaId )
			{
				button.SetStatus( GrowUpCharacterChangeButton.Status.SELECTED );
				continue;
			}
			else
			{
				button.SetStatus( GrowUpCharacterChangeButton.Status.ACTIVE );
			}
		}
	}

	/// <summary>
	/// Requires Initialize to have built the map first.
	/// </summary>
	public void SetButtonEnable( bool enable )
	{
		foreach( KeyValuePair<int,GrowUpCharacterChangeButton> pair in m_changeCharaDictionary )
		{
			GrowUpCharacterChangeButton button = pair.Value;
			button.SetButtonEnable( enable );
		}
	}

	public void SetOnPushedAction( Action<int> action )
	{
		if( m_changeCharaDictionary == null ) return;

		foreach( KeyValuePair<int,GrowUpCharacterChangeButton> pair in m_changeCharaDictionary )
		{
			GrowUpCharacterChangeButton button = pair.Value;
			button.SetOnPushedAction( action );
		}
	}
}
