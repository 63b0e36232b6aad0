// The way from the world map into a quest's battle, as the player takes it (issue 7), for the quest tests and the
// battle's: the prefabs' content that the stage window's code reads (the project has no prefabs), and the player's
// presses on that way.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class QuestWay
{
	// A prefab's component with its children as the prefab holds them.
	static T[] Children<T>(GameObject parent, string name, int count) where T : Component
	{
		return Enumerable.Range(0, count).Select(i =>
		{
			GameObject child = new GameObject(name + i);
			child.transform.parent = parent.transform;
			return child.AddComponent<T>();
		}).ToArray();
	}

	// A sprite of a prefab that blinks by a T.
	static GameObject Blinking<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = Children<exSprite>(parent, name, 1)[0].gameObject;
		child.AddComponent<MeshRenderer>();
		child.AddComponent<T>();
		return child;
	}

	// A serialized field that the prefab holds filled.
	static void Set(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(component, value);
	}

	// A part of a prefab, placed under its parent.
	static GameObject Part(GameObject parent, string path)
	{
		GameObject part = (GameObject)Resources.Load(path);
		part.transform.parent = parent.transform;
		return part;
	}

	public static void GivePrefabs()
	{
		const string stage = "Prefabs/Stage/Stage";
		GameObject deck = Part(Part((GameObject)Resources.Load(stage), stage + "/StageManager"), stage + "/Deck");
		Part(deck, stage + "/Deck/DeckCollision");
		((GameObject)Resources.Load(stage + "/StageManager")).AddComponent<StageManager>().Deck = deck.AddComponent<DeckSelector>();

		GameObject menu = (GameObject)Resources.Load("Prefabs/Quest/QuestListMenu");
		Set(menu.AddComponent<QuestListMenu>(), "m_centerIcons", Children<Transform>(menu, "CenterIcon", 1).Select(t => t.gameObject).ToArray());
		((GameObject)Resources.Load("Prefabs/Stage/HelperListItem")).AddComponent<HelperListItem>();
		GameObject append = (GameObject)Resources.Load("Prefabs/Card/Common/CardIconAppend");
		CardIconAppend icon = append.AddComponent<CardIconAppend>();
		Set(icon, "m_Rarity", Blinking<_ImageTrans05>(append, "Rarity").GetComponent<exSprite>());
		Set(icon, "m_NewIcon", Blinking<_ImageTrans03>(append, "NewIcon"));
		Set(icon, "m_infiniteEvoLabel", Blinking<_ImageTrans07>(append, "InfiniteEvoLabel"));
		Set(icon, "m_infiniteEvoIcon", Blinking<_ImageTrans07>(append, "InfiniteEvoIcon"));
		GameObject quest = (GameObject)Resources.Load("Prefabs/Stage/StageQuest");
		quest.AddComponent<StageQuest>().subMissionClearIconList = Children<exSprite>(quest, "SubMissionClearIcon", 3);
	}
}
