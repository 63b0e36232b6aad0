// Tests of the event screens not run before (wave 2): each screen entered from the world map through the player's taps,
// its data asked of the server stand-in and shown on its screen.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests2
{
	// Boots the program to the world map.
	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	// The guild, from the bottom menu's tournament: asked for with the player's area, its menu shows the guild master's
	// message and the score of the guild battle event that the server gives.
	[Fact]
	public void GuildShowsTheServersGuildAndItsEvent()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == "Welcome"), 20f), "the guild master's message was not shown");

			Assert.Equal("a=" + EL_Singleton<PlayersStatus>.I.currentAreaId, game.Server.Requests.Last(r => r.Path == "/guild/info").Query);
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/pvn/banner/pvn_ev.png");
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<exSpriteFont>(), text => text.text == "120");
		}
	}

	// The raid portal, from the bottom menu: the server's raid area and its home icon are kept for the raid area screen.
	[Fact]
	public void RaidPortalKeepsTheServersRaidArea()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 20f));

			Assert.Contains("\"isAgain\":\"0\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2/portal").Data);
			Assert.Equal("raid_home", EL_Singleton<GameManager>.I.RaidAreaData.homeIconName);
		}
	}

	// An event area, from its icon on the world map: its stages are asked for with the event area's id.
	[Fact]
	public void EventAreaListsItsStages()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("EventArea"));
			Assert.True(game.RunUntil(() => EL_Singleton<PlayersStatus>.I.currentAreaId == 11, 20f), "the event area was not entered");

			Assert.Equal(GameManager.SceneState.EVENT_QUEST_AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Contains("\"a\":\"11\"", game.Server.Requests.Last(r => r.Path == "/dataresponse").Data);
			Assert.Equal(new[] { 101 }, EL_Singleton<GameManager>.I.GetStageDataList().Select(s => s.id));
		}
	}
}
