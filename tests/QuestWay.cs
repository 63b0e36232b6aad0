// The way from the world map into a quest's battle, as the player takes it (issue 7), for the quest tests and the
// battle's: the prefabs' content that the stage window's and the battle's code read (the project has no prefabs), and
// the player's presses on that way: the world map's area, the area's stage, the stage's quest, a helper, and "yes"
// under the deck; the program then asks the server for the quest's steps (/quest/getstepdeck) and opens the quest and
// its battle.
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
		// the battle's managers, as its prefabs hold them
		GameObject field = (GameObject)Resources.Load("Prefabs/Battle/BattleField");
		field.AddComponent<DeckManager>();
		field.AddComponent<EnemyManager>();
		field.AddComponent<BattleField>();
		GameObject ui = (GameObject)Resources.Load("Prefabs/Battle/BattleUI");
		ui.AddComponent<BattleUI>();
		ui.AddComponent<QuizManager>();

		const string questScene = "Prefabs/Quest/Quest";
		Part((GameObject)Resources.Load(questScene), questScene + "/Bg");
		Part((GameObject)Resources.Load(questScene), questScene + "/BottomBar");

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

	static bool Shown(GameManager.SceneState scene)
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE;
	}

	static bool StageIn(StageManager.STATE state)
	{
		// (the stand-in's EL_Singleton lookup would make a blank manager while the window is not up yet)
		StageManager stage = Object.FindObjectsOfType<StageManager>().FirstOrDefault();
		return stage != null && stage.GetState() == state;
	}

	/// <summary>
	/// From the start to the quest's battle (GivePrefabs first): true when the battle is shown.
	/// </summary>
	public static bool PlayToBattle(GameHost game)
	{
		return game.RunUntil(Player.IsWorldShown, 60f)
			&& game.RunUntil(() =>
			{
				WorldArea area = Object.FindObjectsOfType<WorldArea>().FirstOrDefault();
				if (Shown(GameManager.SceneState.WORLD) && area != null) area.SendMessage("OnPressedButton", area.button_icon);
				return Shown(GameManager.SceneState.AREA) && EL_Singleton<AreaManager>.I.State == AreaManager.STATE.MAIN;
			}, 20f)
			&& Press(game, () => Object.FindObjectsOfType<AreaStage>().First().SendMessage("OnStagePressed", (EX2D_Button)null), () => StageIn(StageManager.STATE.MAIN))
			&& Press(game, () => Object.FindObjectsOfType<StageQuest>().First().OnQuestPressed(null), () => Object.FindObjectsOfType<HelperListItem>().Length > 0)
			&& Press(game, () => Object.FindObjectsOfType<HelperListItem>().First().OnPressed(), () => StageIn(StageManager.STATE.DIALOG))
			&& Press(game, () => EL_Singleton<StageManager>.I.OnPressedYes(null), () => Shown(GameManager.SceneState.BATTLE));
	}

	static bool Press(GameHost game, System.Action press, System.Func<bool> done)
	{
		press();
		return game.RunUntil(done, 20f);
	}
}
