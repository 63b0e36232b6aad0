// Tests of an enemy's action in the quest battle: the enemies' attack turns counting down per quiz turn,
// and the enemy whose turn comes acting on the cards, by its skill (as its AI picks it) or by a plain attack; played
// from the start on the skills device's quests (the data's accounts/skills/: a deck of fire, water, wind and fire
// cards of 300 HP; enemies of water and thunder, the first's turn coming after the first answer, or one enemy alone).
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemySkillTests
{
	// The skills device's quest from the start, a wrong answer, then the quiz on until it leaves the state given.
	static QuizManager AnswerWrongAndRunPast(GameHost game, string quest, QuizManager.State state)
	{
		QuizManager quiz = QuestWay.PlayToQuiz(game, quest);
		QuestWay.Answer(game, false);
		// Waits for the state before waiting to leave it. Just after the answer the state is not
		// yet reached, so waiting only for a change would pass at once.
		Assert.True(game.RunUntil(() => quiz.GetState() == state, 15f));
		Assert.True(game.RunUntil(() => quiz.GetState() != state, 15f));
		return quiz;
	}

	// The eighth quest: the first enemy's AI picks its skill 0, a poison (20 a turn) on four cards: after the answer
	// the enemy acts, every card is poisoned, and at the turn's end each loses 20 HP. The enemy's turn starts again at
	// its turn (3); the other enemy's counts down from 3 to 2 and it doesn't act.
	[Fact]
	public void AnEnemySkillPoisonsTheCards()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = AnswerWrongAndRunPast(game, "QuestItem#8", QuizManager.State.Defense);
			Card[] cards = EL_Singleton<DeckManager>.I.GetCardList().ToArray();
			// Every card carries the poison while its HP is still whole, since the poison takes
			// nothing until the turn's end.
			Assert.All(cards, c => Assert.Equal(20, c.GetBuff(Card.BuffType.Poison).value));
			Assert.All(cards, c => Assert.Equal(300, c.GetHP()));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			// 300 - 20 = 280 for each card.
			Assert.All(cards, c => Assert.Equal(280, c.GetHP()));
			// In the enemies' order: the first, which acted, is back at 3, and the second has
			// counted down to 2.
			Assert.Equal(new[] { 3, 2 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentTurn));
		}
	}

	// The sixteenth quest: without a skill the enemy attacks one card, and the quiz waits for it while it defends: when
	// it leaves Defense, one card has lost (attack 200 / 1 target / 2) x 0.9..1.1 (dark on fire, water, wind: x1), the
	// others none.
	[Fact]
	public void WithoutASkillTheEnemyAttacksOneCardWhileTheQuizDefends()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			AnswerWrongAndRunPast(game, "QuestItem#16", QuizManager.State.Defense);
			int[] hp = EL_Singleton<DeckManager>.I.GetCardList().Select(c => c.GetHP()).ToArray();
			// Four cards, three of them whole. The Single below then finds the one card that was
			// struck, and throws if there were two.
			Assert.Equal(3, hp.Count(h => h == 300));
			int lost = 300 - hp.Single(h => h != 300);
			// 200 / 1 / 2 = 100, and 100 x 0.9..1.1 gives 90..110.
			Assert.InRange(lost, 90, 110);
		}
	}

	// A counter (the ninth quest): the only enemy's AI picks its counter skill after the first (wrong)
	// answer, a fixed 50 (paramType 2) for three turns; on the next correct answer the card that strikes it takes 50
	// back and the others none, and the counter has a turn less.
	[Fact]
	public void ACounteringEnemyStrikesBackTheCardThatHitsIt()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = AnswerWrongAndRunPast(game, "QuestItem#9", QuizManager.State.Defense);
			// The counter is read at the turn's end, when its three turns have come down to two.
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			Enemy golem = EL_Singleton<EnemyManager>.I.GetAllEnemy().Single();
			Assert.Equal(new[] { 50, 2 }, new[] { golem.GetBuff(Enemy.BuffType.AttackCounter).value, golem.GetBuff(Enemy.BuffType.AttackCounter).turn });
			QuestWay.PickAPanel(game, quiz);
			// Taken after the panel is picked, as the quiz's attribute comes from it. A card
			// strikes when its attribute's bit is in the quiz's mask, attribute 2 being bit 4.
			Card[] attackers = EL_Singleton<DeckManager>.I.GetCardList().Where(c => (quiz.GetCurrentQuizAttr() & (1 << c.param.attr)) != 0).ToArray();
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			// The attackers have 300 - 50 = 250 and the others are untouched.
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c => Assert.Equal(attackers.Contains(c) ? 250 : 300, c.GetHP()));
			Assert.Equal(1, golem.GetBuff(Enemy.BuffType.AttackCounter).turn);
		}
	}

	// The angry mode (the tenth quest): its condition (ToAngryType 3, total answers at most 100) holds
	// from the start (the boss's anger counted for the battle log's mission), so after the first (wrong) answer the enemy acts by its angry AI, the poison on four cards (20
	// each at the turn's end), not by its normal AI's attack of 200.
	[Fact]
	public void AnAngryEnemyActsByItsAngryAi()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = AnswerWrongAndRunPast(game, "QuestItem#10", QuizManager.State.Defense);
			Assert.True(EL_Singleton<EnemyManager>.I.GetAllEnemy().Single().ai.data.isAngryMode);
			// The anger is counted once, at the first turn.
			Assert.Equal(1, EL_Singleton<QuestManager>.I.GetSmBossAngryCount());
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c => Assert.Equal(new[] { 20, 280 }, new[] { c.GetBuff(Card.BuffType.Poison).value, c.GetHP() }));
		}
	}

	// An AI that picks its skill by its gambits' conditions (the eleventh quest): the first gambit (a
	// card under 25% HP: skill 1, a poison of 90) finds no card and is passed over; the second (the water cards: skill
	// 0, a poison of 20, on the cards that the AI picked) holds for the Water card alone; the plain attack after it is
	// not reached. So after the first (wrong) answer only the Water card is poisoned, and loses 20 at the turn's end.
	[Fact]
	public void AnEnemysAiPicksTheSkillWhoseConditionHoldsOnTheCardsItPicks()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = AnswerWrongAndRunPast(game, "QuestItem#11", QuizManager.State.Defense);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			Card[] cards = EL_Singleton<DeckManager>.I.GetCardList().ToArray();
			// The deck's order is fire, water, wind, fire, so the Water card is the second: 300 -
			// 20 = 280.
			Assert.Equal(new[] { 300, 280, 300, 300 }, cards.Select(c => c.GetHP()));
			// A card without the poison has no buff at all, counted here as 0.
			Assert.Equal(new[] { 0, 20, 0, 0 }, cards.Select(c => c.GetBuff(Card.BuffType.Poison) == null ? 0 : c.GetBuff(Card.BuffType.Poison).value));
		}
	}

	// The panic (the twelfth quest): the quest's panel supporter (ratio 100) panics the first enemy (a
	// Hagan panic: PANIC_TYPE HAGAN4) when its panel is answered right. That enemy's turn comes at this answer, and
	// instead of its attack of 300 on the cards it strikes each enemy, itself too, for (int)(300 / 2 x AISHOU x
	// 0.9..1.1) + 2: water on water 137..167, water on thunder 69..84. The cards keep their HP, and its turn starts
	// again.
	[Fact]
	public void APanickedEnemyStrikesTheEnemiesInsteadOfTheCards()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#12");
			QuestWay.Answer(game, true);
			Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy().ToArray();
			// The panic comes from the supporter after the right answer, so the test waits for it.
			Assert.True(game.RunUntil(() => enemies[0].GetBuff(Enemy.BuffType.Panic) != null, 15f));
			Assert.Equal((int)Enemy.PANIC_TYPE.HAGAN4, enemies[0].GetBuff(Enemy.BuffType.Panic).value);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.EnemyPanic, 15f));
			// The enemies' HP is taken when the panic begins, before the strikes.
			int[] before = enemies.Select(e => e.param.currentHp).ToArray();
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f));
			// Water on water is x1: 150 x 0.9 = 135 and 150 x 1.1 = 165, each + 2.
			Assert.InRange(before[0] - enemies[0].param.currentHp, 137, 167);
			// Water on thunder is x0.5: 75 x 0.9 = 67.5, cut to 67, + 2 = 69; 75 x 1.1 = 82.5
			// gives 84.
			Assert.InRange(before[1] - enemies[1].param.currentHp, 69, 84);
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c => Assert.Equal(300, c.GetHP()));
			Assert.Equal(3, enemies[0].param.currentTurn);
		}
	}

	// A stand guard for other attributes: the eighth quest's first enemy (water) with a stand guard of the
	// thunder enemies in place of its poison; its AI picks it after the first (wrong) answer, as the thunder enemy is a
	// target, but the caster's own attribute isn't guarded: it puts no guard up, ends its skill, and the battle goes on
	// to the next genre select.
	[Fact]
	public void AStandGuardOfAnotherAttributeEndsTheEnemysSkill()
	{
		// Every skill written as "type": 10, with exactly that spacing, becomes a stand guard of
		// thunder. If the data's spacing differs, nothing is replaced and the skill type check
		// below fails.
		using (GameHost game = new GameHost(server => server.SetAnswer("/quest/getstepdeck", System.IO.File.ReadAllText(System.IO.Path.Combine(server.DataFolder, "accounts", "skills", "quest", "getstepdeck@qsi=1008.json")).Replace("\"type\": 10,", "\"type\": 14, \"attrThunder\": 1, \"param3\": 2,")), "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#8");
			Enemy slime = EL_Singleton<EnemyManager>.I.GetAllEnemy()[0];
			Assert.Equal((int)EnemySkillData.Type.StandGuard, slime.param.skill[0].type);
			QuestWay.Answer(game, false);
			// Waiting for the skill first shows that the enemy used it, not a plain attack, before
			// its end is awaited.
			Assert.True(game.RunUntil(() => slime.GetState() == Enemy.State.Skill, 15f));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 15f), "the enemy's skill never ended");
			Assert.Null(slime.GetBuff(Enemy.BuffType.Guard));
		}
	}
}
