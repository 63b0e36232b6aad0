// The battle's parts that the quest's answers choose (issue 54): a special skill's quizzes, the enemies' supporters,
// the quest's event controllers; played from the start on the skills device's quests (the data's accounts/skills/).
using System.Linq;
using Xunit;

public class BattlePartTests
{
	// The twentieth quest's fire card holds a special skill of the quiz kind (QuizAttack, type 82), charged by one correct
	// answer: fired, it puts the first two of the step's SSQuizInfos (ratioValue2) in its yes/no window, whose answers
	// are maru (1) and batsu (2). Both judged right, the window goes, the skill strikes both enemies and the battle is back
	// at the genre select.
	[Fact]
	public void AQuizSkillPutsTheStepsQuizzesAndStrikes()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#20");
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			int[] before = SpecialSkillTests.EnemyHp();
			Assert.True(game.Tap("Card1/CardBody"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.Tap("ButtonMaru"));
			Assert.True(game.Tap("ButtonBatu"));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(new[] { "101:1", "102:1" }, EL_Singleton<PlayersStatus>.I.quizLog.Cast<QuizLogData>().Where(l => l.quizId > 100).Select(l => l.quizId + ":" + l.result));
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
			Assert.Equal(new[] { 8, 2 }, new[] { rival.ID, rival.GetRemainTurn() });
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
		}
	}
}
