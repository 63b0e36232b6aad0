// Tests of the world map's and the out-game's screens that a field of the server's answer opens: each run
// from the program's start through the Player's taps on the device whose answer sends the field.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldAndAccountTests
{
	// An area whose icon the area list names (the areaicon device's first area, "iconAssetName"): the world map's menu
	// shows the asset's icon, whose button takes the player to that area.
	[Fact]
	public void AnAreasOwnIconTakesThePlayerToTheArea()
	{
		using (GameHost game = new GameHost(account: "areaicon"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.Tap("ICON_ON"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.AREA, 20f));
			Assert.Equal(1, EL_Singleton<GameManager>.I.GetCurrentAreaData().id);
		}
	}

	// A new area and the gold dungeon's first opening (the newarea device: its third area new, its gold dungeon's
	// "opAnm"): the world plays each opening with its notice before its menu, which then shows the gold dungeon.
	[Fact]
	public void ANewAreaAndTheGoldDungeonOpenBeforeTheMenu()
	{
		using (GameHost game = new GameHost(account: "newarea"))
		{
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<WorldEvent>() != null, 60f));
			QuestWay.PressDialog(game, string.Format(GameString.GetString("WORLD_EVENT_NEW"), GameString.GetString("AREA_02_0")), "OK");
			QuestWay.PressDialog(game, GameString.GetString("AREA_GOLD_DUNGEON"), "OK");
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<WorldMenu>()?.GetCurrentState() == WorldMenu.STATE.MAIN, 20f));
			Assert.NotNull(Object.FindObjectOfType<WorldGoldDungeonArea>());
		}
	}

	// A Google account (the google device, whose check-register answer has GoogleUser, no password set): the options'
	// account sets its password (/advanced/setgooglepassword), and, once set, offers its change, which sends the password
	// set and the new one.
	[Fact]
	public void AGoogleAccountsPasswordIsSetThenChanged()
	{
		using (GameHost game = new GameHost(account: "google"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			foreach (string step in new[] { "Menu", "Option", "Account", "Password", "Password", "=secret1", "Password2", "=secret1", "Send", "OK",
				"Account", "Password", "Password", "=secret1", "NewPassword", "=secret22", "NewPassword2", "=secret22", "Send", "OK" })
			{
				if (step.StartsWith("=")) Player.Type(step.Substring(1));
				else Player.Tap(step);
			}
			Assert.True(game.RunUntil(() => Player.StepsLeft == 0, 300f), Player.NextStep);
			Assert.Equal(new[] { "\"currentPassword\":\"\",\"newPassword\":\"secret1\"", "\"currentPassword\":\"secret1\",\"newPassword\":\"secret22\"" },
				game.Server.Requests.Where(r => r.Path == "/advanced/setgooglepassword").Select(r => r.Data.Substring(1, r.Data.IndexOf(",\"newPasswordConfirm") - 1)));
			Assert.True(EL_Singleton<PlayersStatus>.I.IsGoogleAccountPasswordSet());
		}
	}

	// The PvN event's rewards that the guild shows as it opens (the guildreward device's guild/info: the daily reward of
	// 3rd place and the total's of 120th): the daily's dialog, its OK, then the total's, whose skip leaves the guild menu.
	[Fact]
	public void TheGuildShowsItsEventRewardsUntilSkipped()
	{
		using (GameHost game = new GameHost(account: "guildreward"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.Tap("Tournament"));
			Assert.True(ShowsReward(game, 3));
			Assert.True(game.Tap("OK"));
			Assert.True(ShowsReward(game, 120));
			Assert.True(game.Tap("Skip"));
			FieldInfo state = typeof(GuildMenu).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => (GuildMenu.STATE)state.GetValue(Object.FindObjectOfType<GuildMenu>()) == GuildMenu.STATE.MAIN, 20f));
			Assert.Null(Object.FindObjectOfType<GuildEventDialog>());
		}
	}

	// The top bar's menu opened in an area and closed by its own button again (not by the list's Close): the area takes
	// taps again, its stage opens its quest list.
	[Fact]
	public void TheTopMenuClosedByItsButtonGivesTheAreaBack()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Area"));
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Stage"));
			Assert.True(game.Tap("QuestItem"));
		}
	}

	// A friend's messages that the server refuses (-2): after the error's dialog the messages' screen takes taps again,
	// and the friend tapped again is asked for once more.
	[Fact]
	public void AFriendsMessagesRefusedLeaveTheScreenUsable()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/Userboard/getusermessagefromfriend", "{\"result\":-2}")))
		{
			foreach (string step in new[] { "Menu", "Friend", "Messages", "FriendProfile", "OK", "FriendProfile" })
				Assert.True(game.Tap(step), step);
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/Userboard/getusermessagefromfriend") == 2, 10f));
		}
	}

	// A new network key that the server refuses (-2, its answer without a key): the caller that asked for it is told the
	// refusal's code.
	[Fact]
	public void ARefusedNetworkKeyIsToldToItsCaller()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/register/requestnewnhash", "{\"result\":-2}")))
		{
			int status = 0;
			NetworkRequestManager.GetInstance().requestNewNHash(1, result => status = result);
			Assert.True(game.RunUntil(() => status != 0, 10f), "the caller was not told");
			Assert.Equal(-2, status);
		}
	}

	// a reward's dialog of the guild shows the rank given (within a few seconds)
	static bool ShowsReward(GameHost game, int rank)
	{
		FieldInfo text = typeof(GuildEventDialog).GetField("m_rankText", BindingFlags.NonPublic | BindingFlags.Instance);
		return game.RunUntil(() => Object.FindObjectsOfType<GuildEventDialog>().Any(d => ((SysFontText)text.GetValue(d)).Text == string.Format(GameString.GetString("RESULT_ORDER"), rank)), 20f);
	}
}
