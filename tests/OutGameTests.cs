// Tests of the out-game screens (part 8): each job run from the program's start through the Player's taps against the
// server stand-in's default data (with a test's own answers over it), its result read on its screen and in the
// server's log.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OutGameTests
{
	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		return game;
	}

	static PresentList[] Presents()
	{
		return UnityEngine.Object.FindObjectsOfType<PresentList>();
	}

	// The present box, from the top menu's list: it lists the server's presents; receiving one sends its id and the box
	// then lists what the server has left; receiving all, once confirmed, sends every id left.
	[Fact]
	public void PresentBoxListsThePresentsAndReceivesThem()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Present"));
			Assert.True(game.RunUntil(() => Presents().Length == 2, 20f));
			Assert.Equal(GameManager.SceneState.PRESENT_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Equal(new long[] { 11, 12 }, Presents().Select(p => p.GetPresentData().id).OrderBy(id => id));

			game.Server.SetAnswer("/present/list", "{\"result\":1,\"total\":1,\"pagemax\":1,\"Present\":[{\"id\":11,\"type\":1,\"typeValue\":\"1000\"}]}");
			Assert.True(game.Tap("Receive"));
			Assert.True(game.RunUntil(() => Presents().Length == 1, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/present/accept" && r.Data.Contains("\"presentid\":\"12\""));

			Assert.True(game.Tap("ReceiveAll"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.Tap("OK"));
			Assert.Contains(game.Server.Requests, r => r.Path == "/present/accept" && r.Data.Contains("\"presentid\":\"11\""));
		}
	}
}
