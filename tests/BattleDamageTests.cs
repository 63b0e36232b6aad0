// Tests of a correct answer's damage (issue 7): the matching card attacks and the enemy's HP falls by exactly the
// damage that the code's own rules give, and the rule of which enemy the card strikes.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleDamageTests
{
	static string Enemy(int id, string name, int attr, int hp)
	{
		return @"{""id"": " + id + @", ""cardId"": " + (9000 + id) + @", ""name"": """ + name + @""", ""attr"": " + attr + @", ""level"": 1, ""hp"": " + hp + @", ""attack"": 10, ""turn"": 3, ""currentTurn"": 3, ""target"": 2}";
	}

	// A battle step of the given enemies; the deck a card of each panel colour (fire, water, thunder) and a dark one
	// that no panel matches, so that one card attacks whichever colour the panel draws.
	static string Step(params string[] enemies)
	{
		return @"{""result"": 1, ""stid"": 1,
  ""UserStatus"": {""userId"": 1001, ""name"": ""Player"", ""level"": 10, ""action"": 20, ""actionMax"": 30, ""maxCard"": 100, ""nowCard"": 4, ""tutorialId"": 40},
  ""QuestStep"": [{""type"": 1, ""Quiz"": [], ""BattleEnemies"": [[" + string.Join(",", enemies) + @"]]}],
  ""UserDeck"": [
    {""id"": ""1"", ""cardId"": 1, ""name"": ""Fire"", ""attr"": 0, ""level"": 1, ""attack"": 1000, ""health"": 300, ""deckOrder"": 0},
    {""id"": ""2"", ""cardId"": 2, ""name"": ""Water"", ""attr"": 1, ""level"": 1, ""attack"": 1200, ""health"": 300, ""deckOrder"": 1},
    {""id"": ""3"", ""cardId"": 3, ""name"": ""Thunder"", ""attr"": 2, ""level"": 1, ""attack"": 1400, ""health"": 300, ""deckOrder"": 2},
    {""id"": ""4"", ""cardId"": 4, ""name"": ""Dark"", ""attr"": 3, ""level"": 1, ""attack"": 1600, ""health"": 300, ""deckOrder"": 3}
  ], " + BattleRuleTests.Step.Substring(BattleRuleTests.Step.IndexOf(@"""HelpUserCard"""));
	}

	// Three enemies, one of each panel colour: every card has one enemy it is strong against.
	static readonly string[] ThreeColours = { Enemy(1, "Salamander", 0, 5000), Enemy(2, "Slime", 1, 5000), Enemy(3, "Bat", 2, 5000) };

	// The panel picked and answered correctly; the card of the panel's colour (its seed for this attack drawn when
	// the quiz was put, Card.InitAttack), back once the attack is over.
	static Card AnswerAndAttack(GameHost game, out int seed)
	{
		QuizManager quiz = QuestWay.PlayToQuiz(game);
		Card card = EL_Singleton<DeckManager>.I.GetCardList().Single(c => (quiz.GetCurrentQuizAttr() & (1 << c.param.attr)) != 0);
		seed = card.attackSeed;
		QuestWay.Answer(game, true);
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Attack, 10f));
		Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Attack, 10f));
		return card;
	}

	// The card strikes the enemy it is strong against (Card.GetGoodAishouList: fire > thunder > water > fire), and that
	// enemy's HP falls by Card.CalculateFinalDamage (Assets/scripts/Inazuma/Objects/Character/Card.cs) through
	// Utils.CalculateDamage (ZenneRix/Assets/Scripts/System/Utils.cs), with no buffs, awake skills or special panels:
	//   d = attack / 1 target / 2;  d = (int)(d * 1.5)  (Consts.AISHOU, advantage);
	//   d += (int)(d * combo * 0.01), combo 1 (the first correct answer; DeckManager.SetupAnswerSkill keeps it);
	//   d = (int)(d * r), r = Random.Range(0.9f, 1.1f) drawn with Random.seed = the card's attackSeed;
	// and Enemy.AddDamage / UpdateHP (Survivor4/Assets/Scripts/ExCards/Enemy.cs) take d whole (no guard or barrier).
	// The other enemies keep their HP.
	[Fact]
	public void ACorrectAnswersCardStrikesTheEnemyItIsStrongAgainstForTheComputedDamage()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step(ThreeColours))))
		{
			int seed;
			Card card = AnswerAndAttack(game, out seed);
			Random.seed = seed;
			float r = Random.Range(0.9f, 1.1f);
			int d = (int)((int)card.param.attack / 2 * 1.5f);
			d += (int)(d * (1 * 0.01f));
			d = (int)(d * r);
			int weak = (card.param.attr + 2) % 3;
			Assert.Equal(EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.attr == weak ? 5000 - d : 5000), EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => (int)e.param.currentHp));
		}
	}

	// An enemy that the card can defeat comes before the one it is strong against (Card.GetKillList): a dark enemy of
	// 1 HP, neutral to every colour, is struck and the others keep their HP.
	[Fact]
	public void TheCardStrikesAnEnemyItCanDefeatFirst()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step(ThreeColours.Concat(new[] { Enemy(4, "Ghost", 3, 1) }).ToArray()))))
		{
			int seed;
			AnswerAndAttack(game, out seed);
			Assert.Equal(new[] { 5000, 5000, 5000, 0 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => (int)e.param.currentHp));
		}
	}
}
