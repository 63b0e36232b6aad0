// Tests of a correct answer's damage: the matching card attacks and the enemy's HP falls by exactly the
// damage that the code's own rules give, and the rule of which enemy the card strikes; played from the start on the
// skills device's quests (the data's accounts/skills/): three enemies of 5000 HP, one of each panel colour (fire,
// water, thunder), so that every card has one enemy it is strong against; the deck a card of each panel colour and a
// dark one that no panel matches, so that one card attacks whichever colour the panel draws.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleDamageTests
{
	// The quest's panel picked and answered correctly; the card of the panel's colour (its seed for this attack drawn
	// when the quiz was put, Card.InitAttack), back once the attack is over.
	static Card AnswerAndAttack(GameHost game, string quest, out int seed)
	{
		QuizManager quiz = QuestWay.PlayToQuiz(game, quest);
		// Single: the panel's colour mask has a bit (1 << attr) for each colour it draws, and the
		// dark card has no panel colour, so exactly one card answers it.
		Card card = EL_Singleton<DeckManager>.I.GetCardList().Single(c => (quiz.GetCurrentQuizAttr() & (1 << c.param.attr)) != 0);
		// The seed is read before the answer, since the attack draws its spread with it.
		seed = card.attackSeed;
		QuestWay.Answer(game, true);
		// Wait first for Attack, then for leaving it. Waiting only for "not Attack" would pass
		// before the attack had begun, and the HP would be read unchanged.
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Attack, 10f));
		Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Attack, 10f));
		return card;
	}

	// The seventeenth quest: the card strikes the enemy it is strong against (Card.GetGoodAishouList: fire > thunder >
	// water > fire), and that enemy's HP falls by Card.CalculateFinalDamage (Assets/scripts/Inazuma/Objects/Character/
	// Card_TargetAndSummon.cs) through Utils.CalculateDamage (Utils.cs), with no buffs, awake skills or
	// special panels:
	//   d = attack / 1 target / 2;  d = (int)(d * 1.5)  (Consts.AISHOU, advantage);
	//   d += (int)(d * combo * 0.01), combo 1 (the first correct answer; DeckManager.SetupAnswerSkill keeps it);
	//   d = (int)(d * r), r = Random.Range(0.9f, 1.1f) drawn with Random.seed = the card's attackSeed;
	// and Enemy.AddDamage / UpdateHP (Enemy_Damage.cs) take d whole (no guard or barrier).
	// The other enemies keep their HP.
	[Fact]
	public void ACorrectAnswersCardStrikesTheEnemyItIsStrongAgainstForTheComputedDamage()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			int seed;
			Card card = AnswerAndAttack(game, "QuestItem#17", out seed);
			// Reseeding with the card's seed and drawing first makes r the same value the attack
			// drew, as long as nothing else draws in between.
			Random.seed = seed;
			float r = Random.Range(0.9f, 1.1f);
			// The integer division comes before the advantage. For example, attack 301 gives 150,
			// then (int)(150 * 1.5) = 225; the combo adds (int)2.25 = 2, giving 227; with r =
			// 0.95, (int)215.65 = 215.
			int d = (int)((int)card.param.attack / 2 * Consts.AISHOU_GOOD);
			d += (int)(d * (1 * 0.01f));
			d = (int)(d * r);
			// This is the colour the card is strong against in the attr numbering: 0 → 2, 1 → 0, 2
			// → 1.
			int weak = (card.param.attr + 2) % 3;
			Assert.Equal(EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.attr == weak ? 5000 - d : 5000), EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp));
		}
	}

	// The eighteenth quest, the same with a fourth enemy: an enemy that the card can defeat comes before the one it is
	// strong against (Card.GetKillList): a dark enemy of 1 HP, neutral to every colour, is struck and the others keep
	// their HP.
	[Fact]
	public void TheCardStrikesAnEnemyItCanDefeatFirst()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			int seed;
			AnswerAndAttack(game, "QuestItem#18", out seed);
			// The struck enemy is expected at 0, not 1 - d: its HP stops at zero.
			Assert.Equal(new[] { 5000, 5000, 5000, 0 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp));
		}
	}
}
