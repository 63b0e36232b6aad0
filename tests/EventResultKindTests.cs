// The event results of the kinds that no area of the default data names: the resultkinds device's event
// dungeon has a quest of each, in the order of the README's rows, whose battle log answers that kind's score data
// (qstActScrEvent's rsltEventType), the last of them the collection's new item (ItemRackEvent).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventResultKindTests
{
	// Each kind's quest played to its result, whose OK opens the kind's own screen: its parts run (a tap on the screen skips
	// the one that runs; the rewards' banners skipped all at once, where the screen has them) and show the server's value (a
	// text of the screen's own; the collection's rack shows its items, the new one's name told at a touch), and its OK
	// leaves it for the event's area.
	[Theory]
	[InlineData("Item#1", "TimeAttackEventResult", "m_totalTimeScoreFont", "01:23.50", "Skip", "Skip")]
	[InlineData("Item#2", "HeighQuizEventResult", "m_clearTurnFont", "3", "Skip", "Skip", "Skip")]
	[InlineData("Item#3", "TurnRewardEventResult", "m_clearTurnFont", "3", "Skip", "Skip", "Skip")]
	[InlineData("Item#4", "PointRewardEventResult", "m_overKillPointFont", "12345", "Skip", "Skip", "Skip")]
	[InlineData("Item#5", "PointAndTurnEventResult", "m_clearTurnCount", "3", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#6", "TurnAndAverageTimeNoRankResult", "m_avgTimeText", "2.5", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#7", "ScoreAndTurnPieceCollectEventResult", "m_clearTurnCount", "3", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#8", "CollectPieceOfWishEventResult", "m_clearBonusPoint", "x1.5", "Skip", "Skip", "Skip", "Skip", "Skip", "Skip", "Skip", "Skip", "Skip")]
	[InlineData("Item#9", "RewardGaugeScoreLine3EventResult", "m_clearTurnText", "3", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#10", "RewardGaugeScoreLine2EventResult", "m_clearBonusPoint", "x1.5", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#11", "CollectionResult", null, null, "CollectionItem#2", "Dialog(Clone)/OK")]
	[InlineData("Item#12", "EdoTraditionalCoinAndTurnEventResult", null, null, "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#13", "ScoreAndTurnCoinEventResult", "m_clearTurnCount", "3", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#14", "EndlessBattleEventResult", "m_totalPoint", "35", "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	[InlineData("Item#15", "EndlessBattleWithOrbEventResult", null, null, "Skip", "Skip", "AllSkip", "Dialog(Clone)/Yes")]
	public void EachKindsResultShowsItsPartsAndLeavesToTheArea(string quest, string screen, string part, string text, params string[] skips)
	{
		using (GameHost game = new GameHost(account: "resultkinds"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			foreach (string tap in new[] { "EventArea#1", "Guild", "Item#1", quest, "Helper", "GuildEventQuest(Clone)/Yes", "Genre1", "\"A\"", "Screen", "OK" }.Concat(skips))
			{
				Assert.True(game.Tap(tap, 60f), tap);
			}
			Component result = (Component)Object.FindObjectOfType(typeof(ResultManager).Assembly.GetType(screen));
			if (part != null)
			{
				exSpriteFont shown = (exSpriteFont)result.GetType().GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(result);
				Assert.True(game.RunUntil(() => shown.text == text, 10f), part + " shows " + shown.text);
			}

			Assert.True(game.Tap(screen + "(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the result was not left for the event's area");
		}
	}

	// The point reward's result (the fourth quest) whose event icon fails to load until the player retries it at the
	// dialog: the result begins none of its parts while the dialog asks, then runs them once, to their end with its points
	// in place.
	[Fact]
	public void PointRewardResultRunsOnceAfterItsIconIsRetried()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/battlelog", System.IO.File.ReadAllText(System.IO.Path.Combine(server.DataFolder, "accounts", "resultkinds", "battlelog@stid=4.json")).Replace("\"topIcnImg\": \"score_event\"", "\"topIcnImg\": \"late_icon\"")), "resultkinds"))
		{
			foreach (string tap in new[] { "EventArea#1", "Guild", "Item#1", "Item#4", "Helper", "GuildEventQuest(Clone)/Yes", "Genre1", "\"A\"", "Screen", "OK" })
			{
				Assert.True(game.Tap(tap, 60f), tap);
			}
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f), "the icon's error was not shown");
			PointRewardEventResult result = Object.FindObjectOfType<PointRewardEventResult>();
			Assert.Equal("INIT", GameHost.Field<object>(result, "currentState").ToString());
			game.Server.SetRawAnswer("/img/event/icon/late_icon.png", System.IO.File.ReadAllBytes(System.IO.Path.Combine(game.Server.DataFolder, "img", "event", "icon", "score_event.png")));
			QuestWay.PressDialog(game, null, "Dialog(Clone)/Yes");
			Assert.True(game.RunUntil(() => GameHost.Field<object>(result, "currentState").ToString() == "SHOW_RESULT_DIALOG", 20f), "the result stopped at " + GameHost.Field<object>(result, "currentState"));
			Assert.Equal(Vector3.zero, GameHost.Field<GameObject>(result, "m_overKillPointParent").transform.localPosition);
		}
	}

	// The endless battle's result (the fourteenth quest) left to run, with no tap on the screen: its counts run up to the
	// server's points got and total (from 30 to 35).
	[Fact]
	public void EndlessBattleResultLeftToRunCountsUpToItsPoints()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "resultkinds"))
		{
			foreach (string tap in new[] { "EventArea#1", "Guild", "Item#1", "Item#14", "Helper", "GuildEventQuest(Clone)/Yes", "Genre1", "\"A\"", "Screen", "OK" })
			{
				Assert.True(game.Tap(tap, 60f), tap);
			}
			EndlessBattleEventResult result = null;
			Assert.True(game.RunUntil(() => (result = Object.FindObjectOfType<EndlessBattleEventResult>()) != null, 20f), "the result was not shown");
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(result, "m_totalPoint").text == "35", 20f), "the total shows " + GameHost.Field<exSpriteFont>(result, "m_totalPoint").text);
			Assert.Equal("5", GameHost.Field<exSpriteFont>(result, "m_getPointText").text);
		}
	}
}
