// The event areas' own results: the tower's, IdolCats2's and the gallery's quests played to the quest's result,
// whose OK opens the event's own screen with the battle log's event data (qstActScrEvent, GalleryEvent).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventResultTests
{
	// Boots the program on that device and plays the quest that the taps reach: a right answer, the quest's result, its OK.
	static GameHost PlayToResult(string account, params string[] taps)
	{
		GameHost game = new GameHost(account: account);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		// After the player's taps come the first genre, the answer A, a tap on the screen and the
		// result's OK.
		foreach (string tap in taps.Concat(new[] { "Genre1", "\"A\"", "Screen", "OK" }))
		{
			Assert.True(game.Tap(tap, 60f), tap);
		}
		return game;
	}

	static T Shown<T>(GameHost game) where T : Component
	{
		T shown = null;
		// The wait keeps what it found, and its message names the type not shown.
		Assert.True(game.RunUntil(() => (shown = UnityEngine.Object.FindObjectOfType<T>()) != null, 20f), typeof(T).Name + " was not shown");
		return shown;
	}

	static bool Scene(GameManager.SceneState scene)
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene;
	}

	// The rewards' banners skipped all at once (yes), as the player asks.
	static void SkipAll(GameHost game)
	{
		Assert.True(game.Tap("AllSkip"));
		// The dialog is known by its text from SKIP_MENU_STR2 before its Yes is pressed.
		QuestWay.PressDialog(game, GameString.GetString("SKIP_MENU_STR2"), "Dialog(Clone)/Yes");
	}

	// The tower dungeon's result (the tower device, whose tower's quests end with the tower's points, rsltEventType 22):
	// it counts the server's points' ratio up, and its total's reward banner shows the total that the quest brought; the
	// rewards skipped, its OK goes back to the tower.
	[Fact]
	public void TowerDungeonResultCountsTheTowersPoints()
	{
		using (GameHost game = PlayToResult("tower", "EventArea#1", "Guild", "Item#3", "TowerDungeonUI(Clone)/Yes"))
		{
			TowerDungeonResult result = Shown<TowerDungeonResult>(game);
			// The ratio shows two decimals, as 1.50.
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(result, "m_comboRatioCount").text == "1.50", 20f), "the ratio was not counted up");
			ScoreEventResultItemTotalPoint banner = Shown<ScoreEventResultItemTotalPoint>(game);
			// The banner is found before it shows, so the test waits for it to be active.
			Assert.True(game.RunUntil(() => banner.gameObject.activeSelf, 20f), "the total's reward was not shown");
			Assert.Equal("1450", GameHost.Field<exSpriteFont>(banner, "m_totalPoint").text);

			SkipAll(game);
			Assert.True(game.Tap("TowerDungeonResult(Clone)/OK"));
			Assert.True(game.RunUntil(() => Scene(GameManager.SceneState.TOWER_DUNGEON), 20f), "the tower was not shown again");
		}
	}

	// IdolCats2's result (its dungeon's quest, rsltEventType 21): it counts the server's ratio, the points got and the
	// total up to the next class (its effect over the character) and on; its OK opens the production,
	// whose fans the quest's answers bring from 1,200 to the server's 1,500, and whose OK goes back to the event's area.
	[Fact]
	public void IdolCats2ResultCountsToTheNextClassAndShowsTheProduction()
	{
		using (GameHost game = PlayToResult(null, "EventArea#1", "Guild", "Item#2", "Item#1", "Helper", "GuildEventQuest(Clone)/Yes"))
		{
			IdolCats2Result result = Shown<IdolCats2Result>(game);
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(result, "m_totalPoint").text == "1500", 20f), "the total was not counted up");
			Assert.NotNull(GameHost.Field<GameObject>(result, "m_rewardGetGaugeEffect"));
			// The points got, 300, bring the fans from 1,200 to 1,200 + 300 = 1,500.
			Assert.Equal(new[] { "1.5", "300" }, new[] { "m_bonusRate", "m_getPointText" }.Select(f => GameHost.Field<exSpriteFont>(result, f).text));

			SkipAll(game);
			Assert.True(game.Tap("IdolCats2Result(Clone)/OK"));
			IdolCats2Base production = Shown<IdolCats2Base>(game);
			// Waits for STAY, when the fans have stopped counting.
			Assert.True(game.RunUntil(() => GameHost.Field<IdolCats2Base.STATE>(production, "m_state") == IdolCats2Base.STATE.STAY, 30f), "the production did not stay");
			// Shown with a thousands' separator.
			Assert.Equal("1,500", GameHost.Field<SysFontText>(production, "m_uiFanText").Text);
			// The production's own OK is reached by the same path.
			Assert.True(game.Tap("IdolCats2Result(Clone)/OK"));
			Assert.True(game.RunUntil(() => Scene(GameManager.SceneState.EVENT_QUEST_AREA), 20f), "the event's area was not shown again");
		}
	}

	// The gallery's result (the gallery device, whose event's quests end with the gallery's pieces, GalleryEvent): the
	// event's picture with its hint, the two pieces that the quest got opened over it after the three before, the rest
	// still shut; its OK goes back to the event's area.
	[Fact]
	public void GalleryResultOpensThePiecesThatTheQuestGot()
	{
		using (GameHost game = PlayToResult("gallery", "EventArea#1", "Guild", "Item#1", "Item#1", "Helper", "GuildEventQuest(Clone)/Yes"))
		{
			GalleryResult result = Shown<GalleryResult>(game);
			// The OK shows only once the pieces are opened, so it marks the end of the opening.
			Assert.True(game.RunUntil(() => GameHost.Field<EX2D_Button>(result, "m_okButton").gameObject.activeSelf, 20f), "the pieces were not opened");
			Assert.Equal("Clear the event quests", GameHost.Field<SysFontText>(result, "m_hintText").Text);
			List<Transform> shut = GameHost.Field<List<Transform>>(result.GetComponentInChildren<GalleryKeyVisualWindow>(), "m_notOpenPieceList");
			// The shut covers of the first six pieces: five hidden, the three before and the two
			// the quest got (3 + 2 = 5), and the sixth still shut.
			Assert.Equal(new[] { false, false, false, false, false, true }, shut.Take(6).Select(piece => piece.gameObject.activeSelf));

			Assert.True(game.Tap("GalleryResult(Clone)/OK"));
			Assert.True(game.RunUntil(() => Scene(GameManager.SceneState.EVENT_QUEST_AREA), 20f), "the event's area was not shown again");
		}
	}
}
