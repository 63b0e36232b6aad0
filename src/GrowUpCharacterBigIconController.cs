/*
 * Maps character ids to child icons named with the prefix plus the id, then shows only the icon
 * whose id is selected. The map is built on the first Initialize and kept after that.
 * ChangeSelectCharacter needs Initialize to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrowUpCharacterBigIconController : MonoBehaviour
{
	private static readonly string CHARACTER_BIG_ICON_NAME_PREFIX = "AVATAR_ICON_";

	private Dictionary<int, GameObject> m_bigIconDictionary;

	public void Initialize(List<int> characterIdList)
	{
		RegisterObjects(characterIdList);
	}

	private void RegisterObjects(List<int> characterIdList)
	{
		// Later Initialize calls keep the first map, even with a different id list.
		if (m_bigIconDictionary == null)
		{
			m_bigIconDictionary = FindBigIconDictionaryInChildren(characterIdList);
		}
	}

	private Dictionary<int, GameObject> FindBigIconDictionaryInChildren(List<int> characterIdList)
	{
		Dictionary<int, GameObject> dictionary = new Dictionary<int, GameObject>();
		int count = characterIdList.Count;
		for (int i = 0; i < count; i++)
		{
			int num = characterIdList[i];
			GameObject gameObject = base.gameObject.FindChildWithAll(CHARACTER_BIG_ICON_NAME_PREFIX + num);
			if (!(gameObject == null))
			{
				// Dictionary.Add throws if an id appears twice in the list and its icon was found.
				dictionary.Add(num, gameObject);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// An id with no icon in the map hides every icon. If Initialize was never called, the map is
	/// null and the foreach throws.
	/// </summary>
	public void ChangeSelectCharacter(int characterId)
	{
		foreach (KeyValuePair<int, GameObject> bigIcon in m_bigIconDictionary)
		{
			int key = bigIcon.Key;
			GameObject value = bigIcon.Value;
			if (key == characterId)
			{
				value.SetActive(true);
			}
			else
			{
				value.SetActive(false);
			}
		}
	}
}
