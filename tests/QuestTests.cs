// Tests of the quest (issue 7): the quest start as the player takes it from the start (QuestWay), to the battle.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
	// The area, its stage, the stage's quest, a helper and the deck picked: the program asks the server for the
	// area's stages, the stage's quests and the quest's steps with the player's choices, and opens the battle with
	// the deck's cards and the step's enemies from the reply (stubs/GameServer/data).
	[Fact]
	public void TheQuestStartOpensTheBattleWithTheStepsDeckAndEnemies()
	{
		using (GameHost game = new GameHost())
		{
			QuestWay.PlayToBattle(game);

			Assert.Contains(game.Server.Requests, r => r.Path == "/quest/list" && r.Query.Contains("stageid=101"));
			GameServer.GameServer.Request step = game.Server.Requests.Single(r => r.Path == "/quest/getstepdeck");
			Assert.Contains("\"qsi\":\"1001\"", step.Data);
			Assert.Contains("\"huid\":\"2001\"", step.Data);
			Assert.Contains("\"deck\":\"1\"", step.Data);
			Assert.Equal(1001, EL_Singleton<GameManager>.I.GetCurrentQuestData().id);
			Assert.Equal(new[] { 20, 20 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => e.param.hp));
			Assert.Equal(new[] { 100, 120, 110, 90 }, EL_Singleton<DeckManager>.I.GetCardListAll().Take(4).Select(c => (int)c.param.attack));
		}
	}
}
