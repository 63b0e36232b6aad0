// Tests of a card's special skill in the quest battle: charged by correct answers, fired by the player from
// the card (its button opens the skill dialog), and its damage to the enemies as the code computes it; played from the
// start on the skills device's quests (the data's accounts/skills/, a quest a job).
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialSkillTests
{
	// The skills device's quest (QuestItem#N, accounts/skills/) at its first quiz with the skill's card: the deck's
	// first card, Fire. Its two enemies are of water and thunder, 5000 HP each.
	static Card Begin(GameHost game, string quest, out QuizManager quiz)
	{
		// The quiz comes back through the out parameter so the tests can poll its state. The
		// deck's first card is taken once play has reached the first quiz.
		quiz = QuestWay.PlayToQuiz(game, quest);
		return EL_Singleton<DeckManager>.I.GetCardList()[0];
	}

	internal static int[] EnemyHp()
	{
		// The array keeps GetAllEnemy's order. The damage checks compare the arrays position by
		// position, so the expected values follow that order.
		return EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp).ToArray();
	}

	// The first quest's fire card holds an attack skill on all enemies: a fixed 700 (ratioType 2) of fire, charged
	// after one correct answer (timing 1). A correct answer charges the skill; back at the genre select the player taps
	// the card and says yes: the skill strikes each enemy for 700 by the attribute table (fire on water 0.5, on thunder
	// 1.5) plus 1% for the one-answer combo: 353 and 1060. The charge is used up, the use counted for the battle log's mission.
	[Fact]
	public void ACardsSpecialSkillFiresWhenCharged()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz;
			Card card = Begin(game, "QuestItem#1", out quiz);
			Assert.Equal(SkillData.Type.Attack, card.GetSpecialSkillType());
			Assert.False(card.IsSSkillActive());
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.True(card.IsSSkillActive());
			// HP is read after the charge and before the tap, so the difference holds only the
			// skill's damage.
			int[] before = EnemyHp();

			Assert.True(game.Tap("Card1/CardBody"));
			Assert.Equal(QuizManager.State.SpecialSkillDialog, quiz.GetState());
			QuestWay.PressDialog(game, null, "Yes");
			// Waiting for SpecialSkill first proves the skill ran. The wait after it alone would
			// also pass if the card had never left Idle.
			Assert.True(game.RunUntil(() => card.state == Card.State.SpecialSkill, 5f));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.state == Card.State.Idle, 20f));

			int[] after = EnemyHp();
			// 700 × 0.5 × 1.01 = 353.5 and 700 × 1.5 × 1.01 = 1060.5, so the expected 353 and 1060
			// show the fractions dropped.
			Assert.Equal(new[] { 353, 1060 }, before.Zip(after, (b, a) => b - a));
			Assert.Equal(0, (int)card.param.currentSPTurn);
			Assert.False(card.IsSSkillActive());
			// Exactly one use must be counted under this key; a second count would show the use
			// logged twice.
			Assert.Equal(1, EL_Singleton<QuestManager>.I.SubMissionParams.GeSkillIdCountDict()[501]);
		}
	}

	// Before it is charged the card's skill only tells what it is: the info dialog (its close button) over the first quiz; the
	// player closes it and the battle is back at the quiz with no skill fired.
	[Fact]
	public void AnUnchargedSkillDoesNotFire()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz;
			Card card = Begin(game, "QuestItem#1", out quiz);
			Assert.True(game.Tap("Card1/CardBody"));
			Assert.Equal(QuizManager.State.SpecialSkillDialog, quiz.GetState());
			QuestWay.PressDialog(game, null, "Close");
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 5f));
			// A predicate that is never true just runs the game one more second, so a skill
			// starting late would still show in the checks below.
			game.RunUntil(() => false, 1f);
			Assert.NotEqual(Card.State.SpecialSkill, card.state);
			Assert.Equal(0, (int)card.param.specialSkillUsageCount);
			Assert.Equal(new[] { 5000, 5000 }, EnemyHp());
		}
	}

	// An answer-deleting skill (the second quest's fire card: type Answer, 3: all the wrong answers) charged by one
	// correct answer, fired in a quiz of several answers (the quest's quizzes are Multi): its balls hit
	// the wrong answers, which fall away and go, and then the quiz takes the right answer as the player's.
	[Fact]
	public void AnAnswerSkillTakesTheWrongAnswersOfAMultiQuizAway()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz;
			Card card = Begin(game, "QuestItem#2", out quiz);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.IsSSkillActive(), 30f));
			QuestWay.PickAPanel(game, quiz);
			Quiz.Answers4 answers = Object.FindObjectOfType<Quiz.Answers4>();
			// Four answers are active before the skill, so dropping to one shows the three wrong
			// ones were taken.
			Assert.Equal(4, answers.GetActiveAnswersNum());

			Assert.True(game.Tap("Card1/CardBody"));
			QuestWay.PressDialog(game, null, "Yes");
			// No answer is given here; the quiz reaches Correct through the skill alone.
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Correct, 20f));
			Assert.Equal(1, answers.GetActiveAnswersNum());
		}
	}

	// A skill of one target (the nineteenth quest's fire card: the attack boost of the thirteenth, +500 for a turn, on one
	// card of the party, target 4): its yes opens the picker of the deck's cards (Prefabs/Battle/SkillSingleTargetSelector,
	// the skill's own card picked), the player picks the third card, Wind, and OK: the skill fires and Wind alone holds
	// the boost.
	[Fact]
	public void ASkillOfOneTargetActsOnTheCardPicked()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz;
			Card card = Begin(game, "QuestItem#19", out quiz);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.IsSSkillActive(), 30f));
			Assert.True(game.Tap("Card1/CardBody"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.Tap("Card3"));
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => card.state == Card.State.SpecialSkill, 5f));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.state == Card.State.Idle, 30f));

			Card[] cards = EL_Singleton<DeckManager>.I.GetCardList().ToArray();
			// Value and turn are checked together: 500 for one turn.
			Assert.Equal(new[] { 500, 1 }, new[] { cards[2].GetBuff(Card.BuffType.AttackBoost).value, cards[2].GetBuff(Card.BuffType.AttackBoost).turn });
			Assert.All(new[] { cards[0], cards[1], cards[3] }, c => Assert.Null(c.GetBuff(Card.BuffType.AttackBoost)));
		}
	}
}
