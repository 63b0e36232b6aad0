// Tests of jobs that rest on the plug-ins' real replacements: the login bonus, whose board's tween (iTween)
// leads on to the day's stamp, and a save and read of local data (Game.SaveData through CryptoPrefs and PlayerPrefs)
// over a fresh start.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PluginTests
{
	// A new start of the program on the persistent data of the last one.
	static void Restart(GameHost game, string dataFolder)
	{
		// The old process is torn down before the boot, so the new start has only the data folder
		// to go on.
		GameHost.FreshProcess();
		Player.Boot(game.Server.BaseUrl, dataFolder);
	}

	// The options of the top menu's list, opened as the player does: the menu button, then the list's option button.
	static ConfigLoadSkipAdd OpenOptions(GameHost game)
	{
		Assert.True(game.Tap("Menu"));
		Assert.True(game.Tap("Option"));
		return (ConfigLoadSkipAdd)EL_Singleton<GameManager>.I.configInstance;
	}

	// The login bonus at the title (the second day of seven in the server's answer): once its board has slid in
	// (iTween.MoveTo), the days' stamps are put up, yesterday's and today's, with the items from today on, and today's
	// bonus is the second day's; the player's tap closes it and the start goes on to the world map.
	[Fact]
	public void LoginBonusStampsTheDay()
	{
		// Day two of seven (stampOder 2, stampDay 7), so today's item is the second list's,
		// crystal 1.
		const string stamp = "{\"result\":1,\"stampOder\":2,\"stampDay\":7,\"stampGoAround\":0,\"StampAllData\":[[[{\"money\":1000}],[{\"crystal\":1}]," +
			"[{\"friendPoint\":50}],[{\"money\":2000}],[{\"crystal\":2}],[{\"money\":3000}],[{\"crystal\":5}]]]}";
		using (GameHost game = new GameHost(server => server.SetAnswer("/stamp/stamp", stamp)))
		{
			Assert.True(game.Tap("Screen"));
			Assert.Equal(1, EL_Singleton<LoginBonusManager>.I.TodayStampItemData.crystal);
			Assert.NotNull(GameObject.Find("stamp1"));
			Assert.NotNull(GameObject.Find("stamp2"));
			// Only yesterday's and today's stamps are put up, so a third means a day stamped
			// ahead.
			Assert.Null(GameObject.Find("stamp3"));
			// Items from today on: days two to seven make 6.
			Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<LoginItem>().Length);

			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.Null(GameObject.Find("LoginManager(Clone)"));
		}
	}

	// An option set at the world map (load skip on) is kept when the app quits, and a fresh start reads it back:
	// the options show it on.
	[Fact]
	public void OptionIsKeptOverARestart()
	{
		using (GameHost game = new GameHost())
		{
			// Taken before the restart, which boots on this same folder.
			string dataFolder = Path.GetDirectoryName(Host.PersistentDataPath);
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			ConfigLoadSkipAdd options = OpenOptions(game);
			Assert.True(options.LoadSkipON.GetComponent<EX2D_Button>().ButtonEnable);
			Assert.True(game.Tap("LoadSkipON"));
			Assert.True(game.Tap("Back"));
			// The option is written out as the app quits; the restart reads what this leaves.
			Host.Quit();

			Restart(game, dataFolder);
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			options = OpenOptions(game);
			// The option that is on is the one whose button no longer takes presses: ON pressable
			// before, OFF pressable after.
			Assert.False(options.LoadSkipON.GetComponent<EX2D_Button>().ButtonEnable);
			Assert.True(options.LoadSkipOFF.GetComponent<EX2D_Button>().ButtonEnable);
		}
	}
}
