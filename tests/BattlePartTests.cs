// The battle's parts that the quest's answers choose: a special skill's quizzes, the enemies' supporters,
// the quest's event controllers; played from the start on the skills device's quests (the data's accounts/skills/).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BattlePartTests
{
	// The twentieth quest's fire card holds a special skill of the quiz kind (QuizAttack, type 82), charged by one correct
	// answer: fired, it puts two of the step's SSQuizInfos (ratioValue2; the battle shuffles them) in its yes/no window,
	// both answered maru (1). Both judged right, the window goes, the skill strikes both enemies and the battle is back at
	// the genre select.
	[Fact]
	public void AQuizSkillPutsTheStepsQuizzesAndStrikes()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#20");
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			// This is taken after the first answer's attack, so the drops checked below come from
			// the skill.
			int[] before = SpecialSkillTests.EnemyHp();
			// Tapping the charged card offers its skill, and Yes fires it.
			Assert.True(game.Tap("Card1/CardBody"));
			QuestWay.PressDialog(game, null, "Yes");
			// There is one tap for each of the two quizzes, both answered maru.
			Assert.True(game.Tap("ButtonMaru"));
			Assert.True(game.Tap("ButtonMaru"));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			// Ids over 100 keep the skill's quizzes apart from the quest's own. Sorting removes
			// the order the battle's shuffle gave them.
			Assert.Equal(new[] { "101:1", "102:1" }, EL_Singleton<PlayersStatus>.I.quizLog.Cast<QuizLogData>().Where(l => l.quizId > 100).Select(l => l.quizId + ":" + l.result).OrderBy(l => l));
			// Each enemy must lose some HP; the amount is not checked.
			Assert.All(before.Zip(SpecialSkillTests.EnemyHp(), (b, a) => b - a), d => Assert.True(d > 0));
		}
	}

	// The twenty-third quest's step has an enemies' supporter (evInfo.unSupporters, acting every 2 turns): the battle
	// starts with it on the enemies' side, at its full count of turns, and goes on to the next genre select.
	[Fact]
	public void AnEnemiesSupporterJoinsTheBattle()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#23");
			UnSupporter rival = Assert.Single(EL_Singleton<EnemyManager>.I.GetUnSupporterList());
			// 2 is its full count of turns, since it acts every 2 turns and has not yet acted.
			Assert.Equal(new[] { 8, 2 }, new[] { rival.ID, rival.GetRemainTurn() });
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
		}
	}

	// The twenty-fourth quest's time attack takes 20 seconds for a wrong answer (its step's timeAttack.incorrect): the
	// answer tells the controller that it has finished, and its timer reads 20 seconds less than when it was answered.
	[Fact]
	public void AWrongAnswerTakesTheTimeAttacksPenalty()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#24");
			TimeAttackController timeAttack = GameHost.Shown<TimeAttackController>().Single();
			QuestWay.Answer(game, false);
			// The timer is read as soon as the answer leaves the quiz state. The font is compared
			// at the next genre select, through the same MMSSxx form.
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 5f));
			float left = GameHost.Field<float>(timeAttack, "m_timeScore");
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(TimeUtils.FloatTimeToMMSSxx(left - 20f), GameHost.Field<exSpriteFont>(timeAttack, "m_timeFont").text);
		}
	}

	// The quest's event controllers that its addEvType chooses (QuestEventObserver), each of the skills device's quests
	// with its step's data (timeAttack, edls; the kill reward by its step's evArType 6 and supporter of supType 4): the
	// battle starts with the controller over it, and a right answer takes it to the next genre select, with no exception
	// on the way.
	[Theory]
	[InlineData("QuestItem#24", QuestData.AdditionalEventType.TimeAttack)]
	[InlineData("QuestItem#25", QuestData.AdditionalEventType.OverKill)]
	[InlineData("QuestItem#26", QuestData.AdditionalEventType.ScoreAttack)]
	[InlineData("QuestItem#27", QuestData.AdditionalEventType.KillReward)]
	[InlineData("QuestItem#28", QuestData.AdditionalEventType.CollectCoinsScore)]
	[InlineData("QuestItem#29", QuestData.AdditionalEventType.Estrella2)]
	[InlineData("QuestItem#30", QuestData.AdditionalEventType.CollectVariousPiece)]
	[InlineData("QuestItem#31", QuestData.AdditionalEventType.EndlessBattleWithOrb)]
	public void AQuestsEventControllerRunsOverTheBattle(string quest, QuestData.AdditionalEventType type)
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			List<string> exceptions = new List<string>();
			// The handler is added before the quest starts, so exceptions during setup are caught
			// too. It is taken off in finally so a failed assert does not leave it on Host.Logged
			// for later tests.
			Host.Logged += Logged;
			void Logged(LogType logged, string text) { if (logged == LogType.Exception) exceptions.Add(text); }
			try
			{
				QuizManager quiz = QuestWay.PlayToQuiz(game, quest);
				// This checks that the quest's addEvType chose this controller.
				Assert.True(EL_Singleton<QuestManager>.I.IsEventType(type));
				QuestWay.Answer(game, true);
				Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			}
			finally { Host.Logged -= Logged; }
			// The check comes after the handler is removed, so exceptions from the whole run are
			// counted.
			Assert.Empty(exceptions);
		}
	}
}
