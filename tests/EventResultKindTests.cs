// The event results of the kinds that no area of the default data names (issue 51): the resultkinds device's event
// dungeon has a quest of each, in the order of the README's rows, whose battle log answers that kind's score data
// (qstActScrEvent's rsltEventType).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventResultKindTests
{
	// Each kind's quest played to its result, whose OK opens the kind's own screen: the screen shows the server's value in
	// its part (a text of its own), its parts run (each tap on the screen skips the one that runs) and its OK leaves it for
	// the event's area.
	[Theory]
	[InlineData("Item#1", "TimeAttackEventResult", "m_totalTimeScoreFont", "01:23.50", "Skip", "Skip")]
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
			exSpriteFont shown = (exSpriteFont)result.GetType().GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(result);
			Assert.True(game.RunUntil(() => shown.text == text, 10f), part + " shows " + shown.text);

			Assert.True(game.Tap(screen + "(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the result was not left for the event's area");
		}
	}
}
