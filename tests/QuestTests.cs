// Tests of the quest: the quest start as the player takes it from the start (QuestWay), to the battle.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
	// The area, its stage, the stage's quest, a helper and the deck picked: the program asks the server for the
	// area's stages, the stage's quests and the quest's steps with the player's choices, and opens the battle with
	// the deck's cards and the step's enemies from the reply (stubs/GameServer/data).
	[Fact]
	public void TheQuestStartOpensTheBattleWithTheStepsDeckAndEnemies()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToBattle(game);

			Assert.Contains(game.Server.Requests, r => r.Path == "/quest/list" && r.Query.Contains("stageid=101"));
			GameServer.GameServer.Request step = game.Server.Requests.Single(r => r.Path == "/quest/getstepdeck");
			Assert.Contains("\"qsi\":\"1001\"", step.Data);
			Assert.Contains("\"huid\":\"2001\"", step.Data);
			Assert.Contains("\"deck\":\"1\"", step.Data);
			Assert.Equal(1001, EL_Singleton<GameManager>.I.GetCurrentQuestData().id);
			Assert.Equal(new[] { 20, 20 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.hp));
			Assert.Equal(new[] { 100, 120, 110, 90 }, EL_Singleton<DeckManager>.I.GetCardListAll().Take(4).Select(c => (int)c.param.attack));
		}
	}

	// The battle's menu, its retry and yes: the quest's steps are asked again as a retry, the old quest
	// is retired (/battlelog), and the retried quest starts (RETRY_QUEST) to its battle instead of the area, with the
	// menu's dialog and its retry dialog gone.
	[Fact]
	public void RetryFromTheBattlesMenuStartsTheQuestAgain()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToBattle(game);
			foreach (string tap in new[] { "Menu", "Retry", "RetryDialog(Clone)/m_window/Yes" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RETRY_QUEST, 20f));
			QuestWay.GenreSelect(game);
			Assert.Null(Player.FindButton("QuestDialog(Clone)/Retire"));
			Assert.Null(Player.FindButton("QuestDialog(Clone)/RetryDialog(Clone)/m_window/Yes"));
			Assert.Contains(game.Server.Requests, r => r.Path == "/battlelog");
			Assert.Contains("\"again\":\"1\"", game.Server.Requests.Last(r => r.Path == "/quest/getstepdeck").Data);
			Assert.True(game.RunUntil(() => !EL_Singleton<GameManager>.I.isRetry, 10f));
			Assert.Equal(GameManager.SceneState.BATTLE, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// The battle's menu, its retire and yes: the quest is sent as lost (/battlelog) and ends on the area's map.
	[Fact]
	public void RetireFromTheBattlesMenuEndsOnTheArea()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToBattle(game);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.AREA, 20f));
			Assert.Contains("\"questfinished\":false", game.Server.Requests.Single(r => r.Path == "/battlelog").Data);
		}
	}

	// The skills device's time attack (its twenty-fourth quest), with 5 seconds for any quiz's right answer (its
	// quizDifficult, given here to the controller's step data): answered right once the quiz's time is past the
	// excellent's, the answer still adds the quiz's 5 seconds, and its timer reads 5 seconds more than when answered.
	[Fact]
	public void ARightAnswerAddsTheQuizsTimeToTheTimeAttackWithoutAnExcellent()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#24");
			TimeAttackController timeAttack = GameHost.Shown<TimeAttackController>().Single();
			GameHost.Field<TimeAttackQuestData>(timeAttack, "m_taQuestData").difficultScoreDict.Add("0,100", 5f);
			Assert.True(game.RunUntil(() => quiz.GetQuizRestTime() < quiz.GetInvokeASLimitTime(), 30f));
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 5f));
			float left = GameHost.Field<float>(timeAttack, "m_timeScore");
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(TimeUtils.FloatTimeToMMSSxx(left + 5f), GameHost.Field<exSpriteFont>(timeAttack, "m_timeFont").text);
		}
	}
}
