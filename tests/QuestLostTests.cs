// A lost quest (issue 7): strong enemies and wrong answers until every card is dead, the game over with its continue
// dialog, the player giving up, and the return to the area's stage list that the quest was started from (the world
// map's area that the Area tap takes, the last of the server's three).
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class QuestLostTests
{
	// BattleRuleTests' step with four enemies of dark (x1 on every card) of 5000 attack, each acting after every
	// answer (turn 1): after one wrong answer each kills one of the four cards of 300 HP.
	static readonly string Strong = Regex.Replace(BattleRuleTests.Step, @"(?s)\[\[.*\]\]", "[[" + string.Join(",", Enumerable.Range(1, 4).Select(i =>
		@"{""id"": " + i + @", ""cardId"": " + (9000 + i) + @", ""name"": ""Ogre" + i + @""", ""attr"": 3, ""level"": 1, ""hp"": 5000, ""attack"": 5000, ""turn"": 1, ""currentTurn"": 1, ""target"": 2}")) + "]]");

	static bool Shown(GameManager.SceneState scene)
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE;
	}

	// The dialog's header and text read from the string table (GameString answers a key that it lacks with the key).
	static void Readable(DialogBase dialog)
	{
		foreach (string field in new[] { "Header", "Text" })
		{
			Assert.DoesNotMatch("^[A-Z0-9_]+$", ((SysFontText)typeof(Dialog).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text);
		}
	}

	// A wrong answer: the enemies kill the four cards, and with every card dead the quiz is over. The game over asks
	// whether to continue; the player says no, yes to giving up, and reads the tip, each dialog in words (issue 14
	// item 7): the quest ends with nothing sent of the battle (no battle log, no continue), and the area's stage list
	// comes back.
	[Fact]
	public void ALostQuestGoesBackToTheArea()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Strong)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			DeckManager deck = EL_Singleton<DeckManager>.I;
			Assert.False(deck.IsGameOver());
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			Assert.True(deck.IsGameOver());
			int sent = game.Server.Requests.Count;

			Readable(QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.I.Crystal), "No"));
			Readable(QuestWay.PressDialog(game, GameString.GetString("CONTINUE_CHECK"), "Yes"));
			Readable(QuestWay.PressDialog(game, GameString.GetString("GAMEOVER_TIPS_00"), "OK"));
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.AREA), 30f));
			Assert.Equal(3, EL_Singleton<GameManager>.I.GetCurrentAreaData().id);
			GameServer.GameServer.Request stages = Assert.Single(game.Server.Requests.Skip(sent));
			JSONObject asked = new JSONObject(stages.Data);
			Assert.Equal("/dataresponse", stages.Path);
			Assert.Equal(new[] { "1", "3" }, new[] { asked.GetField("Stage").str, asked.GetField("a").str });
		}
	}

	// Yes to continue: the continue is the server's to grant (/item/continue); refused, the cards stay dead, the
	// quiz stays over and the error dialog opens, whose OK asks again.
	[Fact]
	public void ARefusedContinueRevivesNoCard()
	{
		using (GameHost game = new GameHost(s => { s.SetAnswer("/quest/getstepdeck", Strong); s.SetAnswer("/item/continue", @"{""result"": -100}"); }))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.I.Crystal), "Yes");
			QuestWay.PressDialog(game, EL_Singleton<DialogManager>.I.GetNetworkErrorMessage(DialogManager.TYPE.OK, -100), "OK");
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/item/continue") == 2, 10f));
			Assert.True(EL_Singleton<DeckManager>.I.IsGameOver());
			Assert.Equal(QuizManager.State.GameOver, quiz.GetState());
		}
	}
}
