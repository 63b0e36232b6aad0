// Tests of a card's special skill in the quest battle (issue 7): charged by correct answers, fired by the player
// from the card, and its effect on the enemies as the code computes it.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SpecialSkillTests
{
	// The battle step of BattleRuleTests, the first card holding an attack skill on all enemies (fixed value 700,
	// fire), charged after one correct answer.
	static readonly string Step = BattleRuleTests.Step.Replace(
		@"""name"": ""Fire"", ""attr"": 0, ""level"": 1,",
		@"""name"": ""Fire"", ""attr"": 0, ""level"": 1, ""SpecialSkill"": {""id"": 501, ""name"": ""Blast"", ""type"": 1, ""target"": 3, ""attrFire"": 1, ""timing"": 1, ""ratioType"": 2, ""ratioValue"": 700, ""info"": ""Blast""},");

	[Fact]
	public void Probe()
	{
		Assert.Contains("Blast", Step);
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step)))
		{
			Host.LogToConsole = true;
			QuizManager quiz = BattleRuleTests.PickAPanel(game);
			Card card = EL_Singleton<DeckManager>.I.GetCardList()[0];
			foreach (Card c in EL_Singleton<DeckManager>.I.GetCardList())
			{
				new GameObject("mychara").transform.parent = c.CardCharaBig.transform;
			}
			System.Console.WriteLine("PROBE ss=" + card.GetSpSkillData()?.type + " turn=" + (int)card.param.currentSPTurn + " charged=" + card.param.isSkillCharged);
			BattleRuleTests.Answer(true);
			bool ok = game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f);
			System.Console.WriteLine("PROBE genre=" + ok + " state=" + quiz.GetState() + " turn=" + (int)card.param.currentSPTurn + " charged=" + card.param.isSkillCharged + " active=" + card.IsSSkillActive());
			System.Console.WriteLine("PROBE cards=" + string.Join(",", EL_Singleton<DeckManager>.I.GetCardList().Select(c => c.state)));
			System.Console.WriteLine("PROBE hp=" + string.Join(",", EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => (int)e.param.currentHp)));
		}
	}
}
