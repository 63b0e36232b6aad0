// A won quest and what follows it: the battle's end when both enemies die, the return to the quest, the
// stage clear, the battle log sent to the server (/battlelog) and the result screen with the server's reply.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestResultTests
{
	static bool AllDead()
	{
		return EL_Singleton<EnemyManager>.I.GetAllEnemy().All(e => e.IsDead());
	}

	// The correct answer, turn after turn (the first genre panel each time), until both enemies are dead; the
	// number of answers given (the massive raid's boss of 250 HP has taken up to 8, a turn's damage being random).
	internal static int AnswerUntilBothDie(GameHost game, QuizManager quiz)
	{
		QuestWay.Answer(game, true);
		int answers = 1;
		// The wait ends when both enemies are dead or the next genre select comes; only a return
		// with an enemy still alive calls for another turn. A timed-out wait also goes round, and
		// the bound below stops it.
		while (!game.RunUntil(() => AllDead() || quiz.GetState() == QuizManager.State.GenreSelect, 20f) || !AllDead())
		{
			// Sixteen is twice the eight answers the 250 HP boss has taken at most, so a battle
			// that never ends fails here instead of looping.
			Assert.True(answers < 16);
			QuestWay.PickAPanel(game, quiz);
			QuestWay.Answer(game, true);
			answers++;
		}
		return answers;
	}

	// The default quest of one step won: the battle goes back to the quest, the stage is cleared, the battle log goes to the
	// server (finished, one quiz result a correct answer, the correct answers counted, the turns kept for the clear deck's post, the two enemies killed), and the result screen counts the reply's money up.
	[Fact]
	public void AWonQuestSendsTheResultAndShowsTheReply()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			int answers = AnswerUntilBothDie(game, quiz);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Win, 20f));
			GameManager gm = EL_Singleton<GameManager>.I;
			Assert.True(game.RunUntil(() => gm.GetCurrentScene() == GameManager.SceneState.RESULT, 30f));
			// Single: the won quest sends its battle log exactly once, and a second send fails
			// here.
			GameServer.GameServer.Request sent = game.Server.Requests.Single(r => r.Path == "/battlelog");
			JSONObject log = new JSONObject(sent.Data);
			Assert.True(log.GetField("questfinished").b);
			// Every answer given is one quiz result, and all were correct, so the results' count
			// and QAnsNm both equal the answers.
			Assert.Equal(answers, log.GetField("QuizResult").list.Count);
			Assert.Equal(answers, (int)log.GetField("QAnsNm").n);
			Assert.All(log.GetField("QuizResult").list.Cast<JSONObject>(), q => Assert.Equal(1, (int)q.GetField("r").n));
			// One turn to each answer, so the turns kept for the clear deck's post are the answers
			// given.
			Assert.Equal(answers, gm.cacheClearTurn);
			Assert.Equal(2, (int)log.GetField("SubmissionResult").GetField("smkllcnt").n);
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid() && EL_Singleton<ResultManager>.I.state == ResultManager.STATE_IDLE, 20f));
			ResultManager result = EL_Singleton<ResultManager>.I;
			// money is a private field, read by reflection; renaming it makes GetField return null
			// and the test fail here.
			exSpriteFont money = (exSpriteFont)typeof(ResultManager).GetField("money", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(result);
			Assert.Equal("300", money.text);
			// With the reply's 300 added, 5300 holds only if the account stood at 5000 before the
			// quest.
			Assert.Equal(5300, EL_Singleton<PlayersStatus>.I.Money);
		}
	}

	// A quest of two battle steps (the quizzes device's QuestItem#19, a step of two enemies of 10 HP and a second one of a golem and a
	// wolf): when the first step's enemies are dead the quest goes on to the second step's enemies, not to the result.
	[Fact]
	public void AfterTheFirstStepTheNextStepsEnemiesCome()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#19");
			AnswerUntilBothDie(game, quiz);
			GameManager gm = EL_Singleton<GameManager>.I;
			Assert.True(game.RunUntil(() => gm.GetCurrentScene() == GameManager.SceneState.QUEST, 20f));
			Assert.True(game.RunUntil(() => gm.GetCurrentScene() == GameManager.SceneState.BATTLE, 30f));
			quiz = EL_Singleton<QuizManager>.I;
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 20f));
			Assert.Equal(new[] { "Golem", "Wolf" }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.name));
			Assert.False(AllDead());
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/battlelog");
		}
	}

	// Retry on the result: the server's quest allows it (stubs/GameServer/data: again, retryStatus),
	// the retry dialog asks the quest list again, the player says yes, the quest's steps are asked again as a retry and
	// the quest starts anew (RETRY_QUEST) with the step's enemies alive.
	[Fact]
	public void ARetryStartsTheQuestAgain()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			AnswerUntilBothDie(game, quiz);
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid() && EL_Singleton<ResultManager>.I.state == ResultManager.STATE_IDLE, 60f));
			Assert.True(game.Tap("Retry"));
			Assert.True(game.Tap("RetryDialog(Clone)/m_window/Yes"));
			QuestWay.GenreSelect(game);
			GameServer.GameServer.Request[] steps = game.Server.Requests.Where(r => r.Path == "/quest/getstepdeck").ToArray();
			Assert.Equal(2, steps.Length);
			Assert.DoesNotContain("\"again\"", steps[0].Data);
			Assert.Contains("\"again\":\"1\"", steps[1].Data);
			Assert.Equal(new[] { 20, 20 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp));
		}
	}

	// The clear deck's post on the collector's quest result: the battle log's answer allows it
	// (clrDckPstSt), its dialog takes a comment through the keyboard, and yes sends /clear-deck/post with the quest, the
	// deck played as the server counts decks (from 1, as the quest's /quest/getstepdeck sent it) and the comment.
	[Fact]
	public void AClearDeckPostSendsTheQuestTheDeckAndTheComment()
	{
		using (GameHost game = new GameHost(account: "collector"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			AnswerUntilBothDie(game, quiz);
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid(), 60f));
			Player.Tap("DeckPost");
			Player.Tap("Edit");
			Player.Type("Fire first");
			Player.Tap("ClearDeckPostDialog(Clone)/m_window/Yes");
			Assert.True(game.RunUntil(() => Player.StepsLeft == 0 && game.Server.Requests.Any(r => r.Path == "/clear-deck/post"), 60f), Player.NextStep);
			JSONObject step = new JSONObject(game.Server.Requests.Single(r => r.Path == "/quest/getstepdeck").Data);
			JSONObject post = new JSONObject(game.Server.Requests.Single(r => r.Path == "/clear-deck/post").Data);
			Assert.Equal(1, (int)post.GetField("stid").n);
			Assert.Equal(step.GetField("deck").str, ((int)post.GetField("deck").n).ToString());
			Assert.Equal("Fire+first", post.GetField("comment").str);
		}
	}
}
