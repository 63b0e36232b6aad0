// Tests of the raid's parts that the server's answers choose: the raid result's medals and sub missions,
// played from the world map through the Player's taps against the devices' data and the WebSocket relay stand-in, the
// room's other member the game's own socket classes on the same relay (MultiplayerTests).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RaidPartTests
{
	// The raid's result on the mvp device, whose battle log's ranking gives the player the damage medal (evBtRwd 8) and
	// a sub mission cleared (cprSm): the player's line shows the medal, the medals won show it with its name and the
	// server's icon, their OK tells the sub mission cleared, whose window shows the level's condition, and the ranking's
	// OK is offered.
	[Fact]
	public void RaidResultShowsTheMedalWonAndTheSubMissionCleared()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			RaidWebSocket member = MultiplayerTests.StartRaidBattleWithMember(game, relay);
			Assert.True(game.Tap("Genre1", 10f));
			Assert.True(game.RunUntil(() => EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.Quiz, 20f), "the quiz did not come");
			Assert.True(game.Tap("Answer1", 10f));
			member.SendMemberAnswer(0, EL_Singleton<QuizManager>.I.QuizNum, 2f, 0, new System.Collections.Generic.List<RaidDamageInfo> {
				new RaidDamageInfo { type = 1, attr = 0, damage = 500, enemyID = 0 } });
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 60f), "the result was not reached");

			RaidResultRankingMVP medals = null;
			Assert.True(game.RunUntil(() => (medals = Object.FindObjectOfType<RaidResultRankingMVP>()) != null, 30f), "the medals won were not shown");
			RaidResultRankingBadge[] badges = null;
			Assert.True(game.RunUntil(() => (badges = Object.FindObjectsOfType<RaidResultRankingBadge>()).Length == 2, 10f), "the medal was not shown on the line and among the medals won");
			Texture2D icon = EL_Singleton<GameManager>.I.GetDefDamageRankingData().iconResData.mvpTextureDic[8];
			Assert.All(badges, badge => Assert.Same(icon, badge.GetComponentInChildren<MeshRenderer>().material.mainTexture));
			Assert.Contains(medals.GetComponentsInChildren<SysFontText>(), t => t.Text == "Top damage");
			Assert.True(game.Tap("RaidRankingMVP(Clone)/OK"), "the medals' OK was not offered");

			QuestWay.PressDialog(game, null, "Dialog(Clone)/window_no_header/OK");
			RaidSubmissionResultWindow window = Object.FindObjectOfType<RaidSubmissionResultWindow>();
			Assert.Equal("Clear it in \n10\n turns", window.GetComponentsInChildren<SysFontText>().Select(t => t.Text).Single(t => t.Length > 0));
			Assert.True(game.Tap("RaidSubmissionResultWindow(Clone)/OK"));
			Assert.True(game.Tap("Ranking/OK", 30f), "the ranking's OK was not offered");
			member.Close();
		}, account: "mvp");
	}

	// A raid turn with the member (the game's own socket): the genre picked by the player on odd turns and by the member on
	// even ones, the player's answer, the member's damage to the boss; then the member's game ready for the next turn.
	static void PlayRaidTurn(GameHost game, RaidWebSocket member, int turn, bool correct, int damage)
	{
		if (turn % 2 == 1) Assert.True(game.Tap("Genre1", 30f), "the player's genre choice did not come");
		else member.SendGenreSelect(0);
		Assert.True(game.RunUntil(() => EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.Quiz, 20f), "the quiz did not come");
		QuestWay.Answer(game, correct);
		member.SendMemberAnswer(0, EL_Singleton<QuizManager>.I.QuizNum, 2f, 0, new System.Collections.Generic.List<RaidDamageInfo>(damage > 0 ? new[] { new RaidDamageInfo { type = 1, attr = 0, damage = damage, enemyID = 0 } } : new RaidDamageInfo[0]));
		if (damage > 0) return;
		float next = 0f;
		Assert.True(game.RunUntil(() =>
		{
			if (Time.time > next) { member.SendTurnEnd(false, 0, 0); member.SendSyncReady(); next = Time.time + 1f; }
			return EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.GenreSelect;
		}, 30f), "the next turn did not come");
	}

	// The raid boss's AI script (the raidqte device's boss, whose enemy asset names its script, rai_raid_boss): run at the
	// boss's fall, it starts the QTE of the turn that the boss falls on. Felled on the second turn, the memory QTE shows
	// its arrows one after another, the player presses them in that order, which the QTE judges right, and once the
	// member's answer is in the battle goes on to its result.
	[Fact]
	public void RaidBossScriptStartsTheMemoryQuizOfTheTurnItFallsOn()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			RaidWebSocket member = MultiplayerTests.StartRaidBattleWithMember(game, relay);
			PlayRaidTurn(game, member, 1, false, 0);
			PlayRaidTurn(game, member, 2, true, 500);

			RaidQuizQTEMemory memory = null;
			Assert.True(game.RunUntil(() => (memory = Object.FindObjectOfType<RaidQuizQTEMemory>()) != null && memory.GameState == (int)RaidQuizQTEMemory.ActionState.Answer
				&& (bool)typeof(RaidQuizQTEMemory).GetField("m_isAllowAnswer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(memory), 60f), "the memory quiz did not take the arrows");
			string[] arrows = { "ArrowUp", "ArrowDown", "ArrowLeft", "ArrowRight" };
			foreach (int arrow in (System.Collections.Generic.List<int>)typeof(RaidQuizQTEMemory).GetField("m_quizIndexData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(memory))
			{
				Assert.True(game.Tap(arrows[arrow], 5f));
			}
			Assert.True(game.RunUntil(() => memory.GameState == (int)RaidQuizQTEMemory.ActionState.Correct, 5f), "the arrows were not judged right");
			member.SendQuizYesNoAnser(0, false, 2002, true);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 90f), "the result was not reached");
			member.Close();
		}, account: "raidqte");
	}

	// The raid portal's event (the raidlz device, whose portal's evInfo gives the event's points, pt 1200, neither the
	// player's order nor the app's version flag, and the next reward's text, psnlRwd's txt "x3"): the points are kept,
	// neither the order nor the flag is taken from them, and the LZ portal parts show the next reward's text.
	[Fact]
	public void RaidPortalsEventKeepsItsPointsApartFromTheOrder()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "raidlz"))
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 20f));
			RaidAreaData.EventInfo eventInfo = EL_Singleton<GameManager>.I.RaidAreaData.eventInfo;
			Assert.Equal(1200, eventInfo.currentPoint);
			Assert.Equal(0, eventInfo.currentOrder);
			Assert.False(eventInfo.isInvalidApkVer);
			LzPortalParts parts = null;
			Assert.True(game.RunUntil(() => (parts = Object.FindObjectOfType<LzPortalParts>()) != null, 20f), "the LZ portal parts were not shown");
			exSpriteFont rewardText = GameHost.Field<exSpriteFont>(parts, "m_rewardText");
			game.RunUntil(() => rewardText.text == "x3", 10f);
			Assert.Equal("x3", rewardText.text);
		}
	}
}
