// A lost quest: strong enemies and wrong answers until every card is dead, the game over with its continue
// dialog, the player giving up, and the return to the area's stage list that the quest was started from (the world
// map's area that the Area tap takes, the last of the server's three). The fallen device (the data's accounts/fallen/)
// plays such a quest from the start, one that may be tried again: its continue, its give-up and its retry (its stage's
// first quest, QuestItem#1, of four cards; its second, QuestItem#2, of three; their four enemies of dark (x1 on every
// card) and 5000 attack act after every answer (turn 1), each killing a card).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestLostTests
{

	static bool Shown(GameManager.SceneState scene)
	{
		// The scene alone is not enough; it counts only once the game manager is idle, not while
		// still entering it.
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE;
	}

	// The dialog's header and text read from the string table (GameString answers a key that it lacks with the key).
	static void Readable(DialogBase dialog)
	{
		foreach (string field in new[] { "Header", "Text" })
		{
			// A raw key such as CONTINUE_BODY matches this pattern, so a text that fell back to
			// its key fails.
			Assert.DoesNotMatch("^[A-Z0-9_]+$", ((SysFontText)typeof(Dialog).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text);
		}
	}

	// A wrong answer: the enemies kill the four cards, and with every card dead the quiz is over. The game over asks
	// whether to continue; the player says no and yes to giving up, each dialog in words; the quest
	// may be tried again, so the retry is offered in words, with its retire and retry buttons; retire:
	// the tip, and the quest ends with nothing sent of the battle (no battle log, no continue, no retry), and the area's
	// stage list comes back.
	[Fact]
	public void ALostQuestGoesBackToTheArea()
	{
		using (GameHost game = new GameHost(account: "fallen"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#1");
			DeckManager deck = EL_Singleton<DeckManager>.I;
			Assert.False(deck.IsGameOver());
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			Assert.True(deck.IsGameOver());
			// Counted after the game over, so only the give-up's requests are looked at.
			int sent = game.Server.Requests.Count;

			Readable(QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.I.Crystal), "No"));
			Readable(QuestWay.PressDialog(game, GameString.GetString("CONTINUE_CHECK"), "Yes"));
			// Button #1 is the retire; #2 is the retry.
			Readable(QuestWay.PressDialog(game, GameString.GetString("RETIRE_MENU_RETRY"), "QuestRetryButton(Clone)#1"));
			Readable(QuestWay.PressDialog(game, GameString.GetString("GAMEOVER_TIPS_00"), "OK"));
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.AREA), 30f));
			Assert.Equal(3, EL_Singleton<GameManager>.I.GetCurrentAreaData().id);
			// Single: after the game over only the area's stages are asked, with no battle log,
			// continue or retry sent.
			GameServer.GameServer.Request stages = Assert.Single(game.Server.Requests.Skip(sent));
			JSONObject asked = new JSONObject(stages.Data);
			Assert.Equal("/dataresponse", stages.Path);
			// Stage 1 of area 3, the area checked above.
			Assert.Equal(new[] { "1", "3" }, new[] { asked.GetField("Stage").str, asked.GetField("a").str });
		}
	}

	// Yes to continue: the continue is the server's to grant (/item/continue); refused, the cards stay dead, the
	// quiz stays over and the error dialog opens, whose OK asks again.
	[Fact]
	public void ARefusedContinueRevivesNoCard()
	{
		// The continue is refused with result -100, whose error message the dialog below must
		// show.
		using (GameHost game = new GameHost(s => s.SetAnswer("/item/continue", @"{""result"": -100}"), "fallen"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#1");
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.I.Crystal), "Yes");
			QuestWay.PressDialog(game, EL_Singleton<DialogManager>.I.GetNetworkErrorMessage(DialogManager.TYPE.OK, -100), "OK");
			// The error's OK asks again: a second continue request.
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/item/continue") == 2, 10f));
			Assert.True(EL_Singleton<DeckManager>.I.IsGameOver());
			Assert.Equal(QuizManager.State.GameOver, quiz.GetState());
		}
	}

	// The game over as the fallen device plays it: a wrong answer, no to continuing, yes to giving up.
	static void GiveUp(GameHost game, QuizManager quiz)
	{
		QuestWay.Answer(game, false);
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
		QuestWay.PressDialog(game, null, "No");
		QuestWay.PressDialog(game, GameString.GetString("CONTINUE_CHECK"), "Yes");
	}

	// On the fallen device a right answer too is followed by the enemies' attacks, which fell the party: game over.
	// Yes to continuing: the server grants it (/item/continue, its status with the crystal
	// spent), every card stands again at its full HP, and the battle goes on where it fell, its quiz put again; answered,
	// the enemies act again and the game over asks again, under the crystals left.
	[Fact]
	public void AContinueRevivesThePartyAndTheBattleGoesOn()
	{
		using (GameHost game = new GameHost(null, "fallen"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#1");
			DeckManager deck = EL_Singleton<DeckManager>.I;
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			Assert.True(deck.IsGameOver());

			// 5 crystals before the continue; 4 at the next game over, one spent.
			QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), 5), "Yes");
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 20f));
			Assert.Single(game.Server.Requests, r => r.Path == "/item/continue");
			Assert.False(deck.IsGameOver());
			// Compared as ints, so a full HP is equal whatever the type of each field.
			Assert.All(deck.GetCardListAll(), c => Assert.Equal((int)c.param.health, (int)c.param.currentHp));
			// The game over's manager is gone once the battle goes on.
			Assert.Null(Object.FindObjectOfType<GameOverManager>());
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f));
			QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), 4), "No");
		}
	}

	// The retry offered at the give-up, and yes under its stamina: the quest's steps are asked again as
	// a retry, the lost quest is sent (/battlelog), and the retried quest starts to its battle.
	[Fact]
	public void TheRetryOfferedAtTheGiveUpStartsTheQuestAgain()
	{
		using (GameHost game = new GameHost(null, "fallen"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#1");
			GiveUp(game, quiz);
			// Button #2 is the retry.
			Assert.True(game.Tap("QuestRetryButton(Clone)#2"));
			Assert.True(game.Tap("RetryDialog(Clone)/m_window/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RETRY_QUEST, 20f));
			QuestWay.GenreSelect(game);
			Assert.Contains(game.Server.Requests, r => r.Path == "/battlelog");
			// The retry asks for the steps with again set to 1.
			Assert.Contains("\"again\":\"1\"", game.Server.Requests.Last(r => r.Path == "/quest/getstepdeck").Data);
			Assert.False(EL_Singleton<DeckManager>.I.IsGameOver());
		}
	}

	// The fallen device's second quest: three cards, which the first three of the four enemies fell;
	// the fourth, whose turn has come, does not act on a fallen party, and the quiz goes on from its defence to the game
	// over and its continue dialog.
	[Fact]
	public void APartyFallenBeforeTheLastEnemyActsReachesTheGameOver()
	{
		using (GameHost game = new GameHost(null, "fallen"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#2");
			// Three cards against four enemies: the first three enemies fell the party before the
			// fourth's turn.
			Assert.Equal(3, EL_Singleton<DeckManager>.I.GetTargets().Length);
			Assert.Equal(4, EL_Singleton<EnemyManager>.I.GetAllEnemy().Length);
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GameOver, 20f), quiz.GetState().ToString());
			// The fourth enemy is not left attacking a fallen party.
			Assert.False(EL_Singleton<EnemyManager>.I.IsAttacking());
			QuestWay.PressDialog(game, string.Format(GameString.GetString("CONTINUE_BODY"), 5), "No");
		}
	}

	// The battle's speed button (BattleUI takes its script from the prefab that it loads): its press
	// takes the battle to the next speed, twice as fast.
	[Fact]
	public void TheBattlesSpeedButtonTakesTheNextSpeed()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToBattle(game);
			// Normal speed before the press, twice it after.
			Assert.Equal(1f, Time.timeScale);
			Assert.True(game.Tap("BattleSpeedButton(Clone)"));
			Assert.Equal(TimeScaleController.SpeedID.MiddleSpeed, EL_Singleton<TimeScaleController>.I.CurrentSpeedID);
			Assert.Equal(2f, Time.timeScale);
		}
	}
}
