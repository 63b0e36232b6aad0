// Buffs in the quest battle: given by a card's special skill, acting on the damage of the next
// attack, ticking down at the turn's end and ending; a field buff given by an enemy's skill, acting on the cards' HP;
// played from the start on the skills device's quests (the data's accounts/skills/: enemies of water and thunder of
// 5000 HP, or one dark enemy; a deck of fire, water, wind and fire cards of 300 HP).
using System.Linq;
using UnityEngine;
using Xunit;

public class BuffTests
{
	static int[] EnemyHp()
	{
		return EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.currentHp).ToArray();
	}

	// From the start to the quest's first quiz, its correct answer charging the first card's skill, and the player
	// firing it (the card, then yes): the battle's quiz once the skill is done and the next genres are dealt.
	static QuizManager FireTheFirstCardsSkill(GameHost game, string quest)
	{
		QuizManager quiz = QuestWay.PlayToQuiz(game, quest);
		QuestWay.Answer(game, true);
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
		Assert.True(game.Tap("Card1/CardBody"));
		QuestWay.PressDialog(game, null, "Yes");
		Card card = EL_Singleton<DeckManager>.I.GetCardList()[0];
		Assert.True(game.RunUntil(() => card.state == Card.State.SpecialSkill, 5f));
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.state == Card.State.Idle, 30f));
		return quiz;
	}

	// The thirteenth quest, its second fire card dark (one card a panel colour), the fire card holding an attack boost
	// for the party's fire, water and thunder cards: +500 (ratioType 2, a value) for one turn (ratioValue3), charged
	// after one correct answer. The boost fired from the card: each fire, water and thunder card holds it (500, one
	// turn), the dark one not. The next correct answer's card strikes for Utils.CalculateDamage with the boost's value
	// added after the random factor (valueSS):
	//   d = (int)(attack / 2 * AISHOU[card, enemy]);  d += (int)(d * 2 * 0.01) (the second correct answer's combo);
	//   d = (int)(d * Random.Range(0.9f, 1.1f)) (seeded with the card's attackSeed) + 500.
	// At that turn's end the boost is gone from every card.
	[Fact]
	public void AnAttackBoostAddsToTheNextAttackForItsTurnThenEnds()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = FireTheFirstCardsSkill(game, "QuestItem#13");
			Card[] cards = EL_Singleton<DeckManager>.I.GetCardList().ToArray();
			Assert.All(cards.Take(3), c => Assert.Equal(new[] { 500, 1 }, new[] { c.GetBuff(Card.BuffType.AttackBoost).value, c.GetBuff(Card.BuffType.AttackBoost).turn }));
			Assert.Null(cards[3].GetBuff(Card.BuffType.AttackBoost));

			QuestWay.PickAPanel(game, quiz);
			Card card = cards.Single(c => (quiz.GetCurrentQuizAttr() & (1 << c.param.attr)) != 0);
			int seed = card.attackSeed;
			int[] before = EnemyHp();
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy().ToArray();
			int struck = Enumerable.Range(0, enemies.Length).Single(i => enemies[i].param.currentHp != before[i]);
			Random.seed = seed;
			float r = Random.Range(0.9f, 1.1f);
			int d = (int)((int)card.param.attack / 2 * Consts.AISHOU[card.param.attr, enemies[struck].param.attr]);
			d += (int)(d * (2 * 0.01f));
			d = (int)(d * r) + 500;
			Assert.Equal(d, before[struck] - enemies[struck].param.currentHp);
			Assert.All(cards, c => Assert.Null(c.GetBuff(Card.BuffType.AttackBoost)));
		}
	}

	// A buff's icon made on a card's face (Card.Buff.CreateIcon, the buff icon's base prefab) in the thirteenth quest's
	// battle: it sits on the card's body at the place given (the first buff icon's, -30, -40, Card.EFFECT_ROOT_POS),
	// unturned and of its own size, wherever the card stands.
	[Fact]
	public void ABuffsIconSitsAtItsPlaceOnTheCardsFace()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuestWay.PlayToQuiz(game, "QuestItem#13");
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c =>
			{
				Card.Buff buff = new Card.Buff();
				buff.type = Card.BuffType.AttackBoost;
				Vector3 place = new Vector3(-30f, -40f, Card.EFFECT_ROOT_POS);
				buff.CreateIcon(Card.Buff.InitType.Default, c.CardBody, place, Quaternion.identity, Vector3.one, true, c, false, new[] { BuffIconCreateData.BUFF_SINGLE_ICON_BASE_PREFAB_PATH });
				Transform icon = buff.icon.transform;
				Assert.Same(c.CardBody.transform, icon.parent);
				Assert.Equal(place, icon.localPosition);
				Assert.Equal(Quaternion.identity, icon.localRotation);
				Assert.Equal(Vector3.one, icon.localScale);
			});
		}
	}

	// The fourteenth quest: a field attack (enemy skill 32, fixed values: paramType 2) from the only enemy (dark, x1 on
	// each card) after the first (wrong) answer: each card takes 40 / 2 = 20 at once, and the field holds a buff of 30
	// for two turns, which strikes each card for 30 / 2 = 15 at each turn's end and ticks down then; after the second
	// turn it is gone.
	[Fact]
	public void AnEnemysFieldAttackStrikesEachCardAtEachTurnsEndForItsTurnsThenEnds()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#14");
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.ProcessBuffs, 30f));
			Card[] cards = EL_Singleton<DeckManager>.I.GetCardList().ToArray();
			Assert.All(cards, c => Assert.Equal(280, c.GetHP()));
			FieldBuff buff = EL_Singleton<FieldBuffManager>.I.GetFieldBuff(FieldBuff.BuffType.FLDAttackOnDeck);
			Assert.Equal(new[] { 30, 2 }, new[] { buff.value1, buff.turn });
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.All(cards, c => Assert.Equal(265, c.GetHP()));
			Assert.Equal(1, buff.turn);

			QuestWay.PickAPanel(game, quiz);
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.All(cards, c => Assert.Equal(250, c.GetHP()));
			Assert.False(EL_Singleton<FieldBuffManager>.I.IsExistsFieldBuff(FieldBuff.BuffType.FLDAttackOnDeck));
		}
	}

	// A field attack from a card (FieldBuffManager, the fifteenth quest): the fire card's special
	// skill (FLDAttack, on every enemy, charged after one correct answer) strikes at once and leaves a field buff of
	// its attack for two turns (ratioValue3). At each turn's end the field strikes each enemy for the card's attack
	// with the combo's 1%, (int)((int)(101 x AISHOU) x 0.9..1.1): fire on water 45..55, fire on thunder 135..166; the
	// buff has a turn less at the next turn's start, and after the second turn it is gone and the enemies lose no more.
	[Fact]
	public void ACardsFieldAttackStrikesEachEnemyAtEachTurnsEndForItsTurnsThenEnds()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = FireTheFirstCardsSkill(game, "QuestItem#15");
			FieldBuff buff = EL_Singleton<FieldBuffManager>.I.GetFieldBuff(FieldBuff.BuffType.FLDAttackOnEnemy);
			Assert.Equal(new[] { 101, 2 }, new[] { buff.value1, buff.turn });
			for (int turn = 2; turn >= 0; turn--)
			{
				int[] before = EnemyHp();
				QuestWay.PickAPanel(game, quiz);
				QuestWay.Answer(game, false);
				Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
				int[] lost = before.Zip(EnemyHp(), (b, a) => b - a).ToArray();
				if (turn > 0)
				{
					Assert.InRange(lost[0], 45, 55);
					Assert.InRange(lost[1], 135, 166);
				}
				else
				{
					Assert.Equal(new[] { 0, 0 }, lost);
				}
				Assert.Equal(turn > 1, EL_Singleton<FieldBuffManager>.I.IsExistsFieldBuff(FieldBuff.BuffType.FLDAttackOnEnemy));
			}
			Assert.Equal(0, buff.turn);
		}
	}
}
