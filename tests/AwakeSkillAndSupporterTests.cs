// A card's awake skill and the quest's supporter in the quest battle: each fired when its condition
// holds, with its effect on the battle; played from the start on the skills device's quests (the data's
// accounts/skills/: enemies of water and thunder of 5000 HP, a deck of fire, water, wind and fire cards of 300 HP).
using System.Linq;
using Xunit;

public class AwakeSkillAndSupporterTests
{
	// The third quest's fire card's awake skill (awake level 1): after each kill (ratioValue 1), the party's HP goes down
	// by a fixed 40 (ratioType 2, target 1: the party). The first enemy has 10 HP: the first correct answer kills it, and
	// each card is at 300 - 40 when the next turn's genres are dealt.
	[Fact]
	public void AKillTriggeredAwakeSkillFiresAfterTheKill()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#3");
			QuestWay.Answer(game, true);
			// Reaching the next genre select means the kill and the awake skill that follows it
			// have both been applied.
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.True(EL_Singleton<EnemyManager>.I.GetAllEnemy()[0].IsDead());
			// 260 = 300 - 40, the same on every card, because the skill's target is the whole
			// party.
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c => Assert.Equal(260, c.GetHP()));
		}
	}

	// A supporter of the fourth quest's step (evInfo): it comes on a genre panel (ratio 100, any quiz type), and the
	// correct answer on that panel calls it: its attack boost (fire and water, +500 for two turns) is on the fire, water
	// and second fire cards, not on the wind card, and has a turn left when the next turn's genres are dealt.
	[Fact]
	public void ASupporterOnThePanelAnsweredBoostsTheCardsOfItsColours()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#4");
			// With ratio 100 there is no draw, so the supporter is already on the quiz before it
			// is answered.
			Assert.Equal(7, quiz.currentQuiz.supporterId);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			// The deck runs fire, water, wind, fire. Two turns of boost, less the turn just ended,
			// leave 1.
			Assert.Equal(new[] { "500/1", "500/1", "-", "500/1" }, EL_Singleton<DeckManager>.I.GetCardList().Select(c =>
				c.GetBuff(Card.BuffType.AttackBoost) == null ? "-" : c.GetBuff(Card.BuffType.AttackBoost).value + "/" + c.GetBuff(Card.BuffType.AttackBoost).turn));
		}
	}

	// The ex-awake supporter (the fifth quest's step's UserExtAwake): its condition (type 1: a correct answer on a panel
	// of at least one colour) holds at the first correct answer, which fills its gauge (one success needed); at the next
	// genre select one panel becomes its own, and the correct answer on that panel summons it: its fire attack of 1000
	// on every enemy strikes the water enemy for 500 and the thunder one for 1500, before the cards attack.
	[Fact]
	public void AnExAwakeSupporterWhoseConditionHoldsIsSummonedFromItsPanel()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#5");
			QuestWay.Answer(game, true);
			// The state alone is not enough: the wait lasts until a panel's quiz carries supporter
			// 5.
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && quiz.quizInfoList.Any(i => i.data.exAwakeSupporterId == 5), 30f));
			int panel = System.Array.FindIndex(quiz.quizInfoList, i => i.data.exAwakeSupporterId == 5);
			Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy().ToArray();
			int[] before = enemies.Select(e => e.param.currentHp).ToArray();
			// Genre buttons are numbered from 1, quizInfoList from 0.
			Assert.True(game.Tap("Genre" + (panel + 1)));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 20f));
			QuestWay.Answer(game, true);
			// This stops at the water enemy's first HP drop. The supporter strikes before the
			// cards, so the differences measured here are its strike alone.
			Assert.True(game.RunUntil(() => enemies[0].param.currentHp < before[0], 20f));
			// 1000 halved against water gives 500, and 1000 × 1.5 against thunder gives 1500.
			Assert.Equal(new[] { 500, 1500 }, enemies.Select((e, i) => before[i] - e.param.currentHp));
		}
	}
}
