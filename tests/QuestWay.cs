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

	// A serialized field that the prefab holds filled.
	static void Set(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(component, value);
	}

	public static void GivePrefabs()
	{
		GameObject menu = (GameObject)Resources.Load("Prefabs/Quest/QuestListMenu");
		Set(menu.AddComponent<QuestListMenu>(), "m_centerIcons", Children<Transform>(menu, "CenterIcon", 1).Select(t => t.gameObject).ToArray());
		GameObject quest = (GameObject)Resources.Load("Prefabs/Stage/StageQuest");
		quest.AddComponent<StageQuest>().subMissionClearIconList = Children<exSprite>(quest, "SubMissionClearIcon", 3);
	}
}
