// Tests of the event screens of the fourth wave: each entered from the program's start through the player's taps, the
// way on from it (or back out of it) that the screen's code means.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventTests4
{
	// Boots the program to the world map.
	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	// The live objects of that script that are on screen.
	static T[] Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	}

	// A field of a script, as the screen holds it.
	static T Field<T>(object script, string name)
	{
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(script);
		}
		throw new MissingFieldException(script.GetType().Name, name);
	}

	static GameManager.SceneState Scene()
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene();
	}

	// From the world map to an event dungeon's quest list, through the first event area's entrance.
	static void OpenEventDungeon(GameHost game, int item)
	{
		Assert.True(game.Tap("EventArea#1"));
		Assert.True(game.Tap("Guild"));
		Assert.True(game.Tap("Item#" + item));
	}

	// The event portal's quest list: the talk-only quest not yet seen has its line; the portal's back closes the list,
	// a second back goes to the world map, with no dialog.
	[Fact]
	public void EventPortalBackClosesTheQuestListThenLeaves()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("EventPortal"));
			Assert.True(game.Tap("Start"));
			Assert.True(game.RunUntil(() => Shown<EventPortalLevelTalkButton>().Length == 1, 20f), "the talk-only quest was not listed");
			Assert.Equal("The night before", Field<SysFontText>(Shown<EventPortalLevelTalkButton>().Single(), "text_name").Text);

			Assert.True(game.Tap("Back"));
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.WORLD, 20f), "the world map was not shown again");
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
		}
	}

	// An event dungeon's battle retired from its menu: the retire is sent to the event dungeons' log, not finished, and
	// the game goes back to the event's area.
	[Fact]
	public void EventDungeonRetireEndsOnTheEventArea()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("Helper"));
			Assert.True(game.Tap("GuildEventQuest(Clone)/Yes"));
			QuestWay.GenreSelect(game);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the event's area was not shown again");
			Assert.Contains("\"questfinished\":false", game.Server.Requests.Single(r => r.Path == "/battlelog/dungeon").Data);
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/battlelog");
		}
	}

	// The tower dungeon's battle retired: sent to the event dungeons' log, the game goes back to the tower.
	[Fact]
	public void TowerDungeonRetireEndsOnTheTower()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenEventDungeon(game, 3);
			Assert.True(game.Tap("TowerDungeonUI(Clone)/Yes"));
			QuestWay.GenreSelect(game);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.TOWER_DUNGEON, 20f), "the tower was not shown again");
			Assert.Contains("\"questfinished\":false", game.Server.Requests.Single(r => r.Path == "/battlelog/dungeon").Data);
		}
	}

	// The EVE event's list of leader cards closed: the area's back is shown again and leaves to the world map.
	[Fact]
	public void EveAreaBackLeavesOnceItsListIsClosed()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("EVEEventButton(Clone)"));
			Assert.True(game.RunUntil(() => Shown<LCLItem>().Length == 1, 20f), "the leader cards were not listed");
			Assert.True(game.Tap("HoldLIConfirm(Clone)/Close"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<HoldLIConfirm>() == null, 20f), "the list was not closed");

			Assert.True(game.Tap("EVEEventArea(Clone)/Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.WORLD, 20f), "the world map was not shown again");
		}
	}

	// The idol cats' genre button: the genres to choose show the player's (a mark on each chosen); one taken off and the
	// window closed, the genres left are sent as the player's option and kept.
	[Fact]
	public void IdolCats2GenreWindowSendsTheGenresChosen()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenEventDungeon(game, 2);
			Assert.True(game.Tap("IdolCats2"));
			Assert.True(game.Tap("genre_btn"));
			Assert.True(game.RunUntil(() => Shown<SelectGenre>().Length == 1, 20f), "the genres were not shown");
			Assert.True(game.Tap("SelectGenre(Clone)/Anime"));
			Assert.True(game.Tap("SelectGenre(Clone)/Close"));

			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectGenre>() == null && game.Server.Requests.Any(r => r.Path == "/user/set-option"), 20f), "the genres were not sent");
			Assert.Contains("\"choiceQuizGenre\":\"0,2,3,4,5\"", game.Server.Requests.Single(r => r.Path == "/user/set-option").Data);
			Assert.True(game.RunUntil(() => (EL_Singleton<PlayersStatus>.I.getSelectGenre() & UserStatusData.SELECT_GENRE_BIT.Anime) == 0, 20f), "the genres were not kept");
		}
	}

	// The gallery's own return: from the picture (its title the server's) back to the event's area.
	[Fact]
	public void GalleryReturnGoesBackToTheEventArea()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Gallery"));
			Assert.True(game.RunUntil(() => Shown<GalleryKeyVisualTitleWindow>().Any(title => title.Text == "Picture 1"), 20f), "the picture was not shown");

			Assert.True(game.Tap("GallerySceneManager(Clone)/Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the event's area was not shown again");
			Assert.Null(UnityEngine.Object.FindObjectOfType<GallerySceneManager>());
		}
	}

	// An EVE area's quest: beside its deck, the event's leader card of the deck's leader (its level); its edit lists its
	// skills, and the other skill picked is sent for that card and shown.
	[Fact]
	public void EveQuestShowsTheLeaderCardAndSetsItsSkill()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("Stage"));
			Assert.True(game.Tap("QuestItem"));
			Assert.True(game.Tap("Helper"));
			Assert.True(game.RunUntil(() => Shown<LCLItemShort>().Length == 1, 20f), "the leader card was not shown");
			LCLItemShort card = Shown<LCLItemShort>().Single();
			Assert.Equal("3", Field<exSpriteFont>(card, "m_LvLabel").text);

			Assert.True(game.Tap("LCLItemShort(Clone)/m_SupportObj/Edit"));
			Assert.True(game.Tap("LCLItemSKillShort(Clone)/Skill"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/area-event/set-area-event-data"), 20f), "the skill was not sent");
			Assert.Contains("\"eveId\":\"1\",\"setSkillId\":\"2\"", game.Server.Requests.Single(r => r.Path == "/area-event/set-area-event-data").Data);
			Assert.Equal("Shield", Field<SysFontText>(Field<LCLItemSKillShort>(card, "m_LCLItemSKillShort"), "m_SKillName").Text);
		}
	}

	// The laboratory's grow-up without the points it needs: its dialog says so (the server's words); its OK gives the
	// laboratory's buttons back.
	[Fact]
	public void ExpansionGrowUpWithoutThePointsSaysSo()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Expansion"));
			Assert.True(game.Tap("GROW_UP_BUTTON_1/Button"));
			Assert.True(game.RunUntil(() => Shown<AreaAwakeFacilityImproveResultDialog>().Length == 1, 20f), "the grow-up's dialog was not shown");
			AreaAwakeFacilityImproveResultDialog dialog = Shown<AreaAwakeFacilityImproveResultDialog>().Single();
			Assert.Equal("Grow up", Field<SysFontText>(dialog, "m_titleText").Text);
			Assert.Equal("Not enough points.", Field<SysFontText>(dialog, "m_messageText").Text);

			Assert.True(game.Tap("ButtonOK"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AreaAwakeFacilityImproveResultDialog>() == null, 20f), "the dialog was not closed");
			Assert.True(game.Tap("SKILL_INFO_BUTTON"));
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f), "the laboratory's buttons were not given back");
		}
	}
}
