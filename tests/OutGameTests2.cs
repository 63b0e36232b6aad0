// Tests of the out-game screens (part 8), second wave: each job run from the program's start through the Player's taps
// against the server stand-in's default data, its result read on its screen and in the server's log.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OutGameTests2
{
	static GameHost StartAtWorld()
	{
		GameHost game = new GameHost();
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	// The player's taps in turn, as the Player's --tap.
	static void Play(GameHost game, params string[] taps)
	{
		foreach (string tap in taps) Player.Tap(tap);
		Assert.True(game.RunUntil(() => Player.StepsLeft == 0, 20f * taps.Length), Player.NextStep);
	}

	// The server has been asked for that path (within a few seconds of game time).
	static bool Asked(GameHost game, string path)
	{
		return game.RunUntil(() => game.Server.Requests.Any(r => r.Path == path), 5f);
	}

	static bool Shows(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(t => t.Text == text);
	}

	// A beginner mission's detail, from its line in the beginner missions' window (the second, the mission not achieved;
	// the window's nine panels are made whether the page has missions for them or not): its tips image (the mission's
	// "tipsImg") is asked for and the detail shows the mission and its text; its Close leaves it.
	[Fact]
	public void BeginnerMissionsDetailIsShownAndLeft()
	{
		using (GameHost game = StartAtWorld())
		{
			Play(game, "BeginnerMission", "Detail#2");
			Assert.True(Asked(game, "/img/mission/beginners/bgn_tips.png"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeginnerMissionDetailDialog>() != null && Shows("Evolve a card on the card screen."), 10f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeginnerMissionDetailDialog>() == null, 10f));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeginnerMissionController>());
		}
	}

	// The name left empty at the registration of a new device is refused by the screen's own dialog before anything
	// is sent; its OK takes the player back to the name.
	[Fact]
	public void RegistrationWithNoNameIsRefused()
	{
		using (GameHost game = new GameHost(account: GameServer.GameServer.NewDevice))
		{
			Play(game, "Next", "Next", "Talk", "OK");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() != null && Shows(GameString.GetString("TUTORIAL_NAME_ERROR")), 10f));
			Play(game, "Dialog(Clone)/window_no_header/OK");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() == null && Player.FindButton("Name") != null, 10f));
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/register/create");
		}
	}

	// The player's own leader card from the profile (the top menu's list): the deck leader's images, its big one among
	// them, are asked for and its status view shows, and closes back to the profile.
	[Fact]
	public void OwnLeaderCardIsShownFromTheProfile()
	{
		using (GameHost game = StartAtWorld())
		{
			Play(game, "Menu", "Profile", "CardDetail");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() != null, 10f));
			Assert.True(Asked(game, "/img/card/big/card_1_2.png"));
			Play(game, "cardstatusview(Clone)/m_DefaultButtonUIMan/Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() == null && EL_Singleton<ProfileManager>.IsValid(), 10f));
			Assert.Null(UnityEngine.Object.FindObjectOfType<Dialog>());
		}
	}
}
