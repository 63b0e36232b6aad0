// Tests of the quest battle's rules: the quest started through the player's taps (QuestWay), the default
// data's (its two enemies of 20 HP, four cards and the helper's, four-answer quizzes) or the quizzes device's (the data's
// accounts/quizzes/, its quizzes' types and the enemies' QTEs as each quest holds them), then the player's answers on
// the player loop.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
	// The fewer effects saved (PERFORMANCE_EFFECT 1): the correct answer fells an enemy, and its death effect, of low
	// priority, is made blank rather than from its prefab.
	[Fact]
	public void AFelledEnemysDeathEffectIsBlankWithFewerEffects()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToQuiz(game);
			PlayerPrefs.SetInt("PERFORMANCE_EFFECT", 1);
			QuestWay.Answer(game, true);
			EffectController death = null;
			Assert.True(game.RunUntil(() => (death = Object.FindObjectsOfType<EffectController>().FirstOrDefault(e => e.GetComponentInParent<Enemy>() != null)) != null, 20f));
			Assert.Equal("Blank", death.name);
		}
	}

	// No answer: the quiz's time runs out on the player loop, and only then is it judged, as incorrect; no card
	// attacks and the enemies keep their HP.
	[Fact]
	public void ATimedOutAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			float start = Time.time;
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 15f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(Time.time - start >= QuizManager.DefaultQuizTime - 0.5f);
			Assert.True(quiz.GetQuizRestTime() <= 0f);
			Assert.DoesNotContain(EL_Singleton<DeckManager>.I.GetCardList(), c => c.state == Card.State.Attack);
			Assert.Equal(new[] { 20, 20 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp));
		}
	}

	// A wrong answer is judged at once, as incorrect, with time left.
	[Fact]
	public void AWrongAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(quiz.GetQuizRestTime() > 0f);
		}
	}

	// Four quizzes in the step (the quizzes device's QuestItem#20), the panels' number: the battle asks the server for
	// more (/battlelog/additionalquiz) before its genre select, and goes on to a quiz with what it is given.
	[Fact]
	public void AStepOfFewQuizzesFetchesMoreBeforeItsGenreSelect()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuestWay.PlayToQuiz(game, "QuestItem#20");
			Assert.Contains(game.Server.Requests, r => r.Path == "/battlelog/additionalquiz");
		}
	}

	// The battle's speed button, one button with its press: the enemy's QTE (the quizzes device's
	// QuestItem#11) turns it off while its quiz stands, and after the QTE its press takes the battle to the next speed.
	[Fact]
	public void TheSpeedButtonIsOffWhileAQTEStands()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#11");
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.SpQuiz, 30f));
			Assert.Null(Player.FindButton("BattleSpeedButton(Clone)"));
			Assert.True(game.Tap("\"e\""));
			Assert.True(game.Tap("BattleSpeedButton(Clone)", 30f));
			Assert.Equal(TimeScaleController.SpeedID.MiddleSpeed, EL_Singleton<TimeScaleController>.I.CurrentSpeedID);
		}
	}
}
