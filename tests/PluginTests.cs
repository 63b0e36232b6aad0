// Tests of jobs that rest on the plug-ins' real replacements (issue 4): a tween that moves a transform (iTween) and
// a save and read of local data (Game.SaveData through CryptoPrefs and PlayerPrefs) over a fresh start.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PluginTests
{
	// A new start of the program on the persistent data of the last one.
	static void Restart(GameHost game, string dataFolder)
	{
		GameHost.FreshProcess();
		Player.Boot(game.Server.BaseUrl, dataFolder);
	}

	// The options of the top menu's list, opened as the player does: the menu button, then the list's option button.
	static ConfigLoadSkipAdd OpenOptions(GameHost game)
	{
		GameObject menu = EL_Singleton<TopMenuManager>.I.Menu;
		TopMenu topMenu = menu.GetComponent<TopMenu>();
		topMenu.SendMessage("OnMenuList", menu.GetComponent<EX2D_Button>());
		Assert.True(game.RunUntil(() => !topMenu.IsScalingList, 5f));
		TopMenuList list = UnityEngine.Object.FindObjectOfType<TopMenuList>();
		list.SendMessage("OnOptionButton", list.GetComponent<EX2D_Button>());
		return (ConfigLoadSkipAdd)EL_Singleton<GameManager>.I.configInstance;
	}

	// The login bonus at the title (a stamp day in the server's answer): its board slides in from the right to its
	// place in half a second (iTween.MoveTo), and then the day's bonus is put up.
	[Fact]
	public void LoginBonusBoardSlidesIn()
	{
		using (GameHost game = new GameHost(server => server.SetAnswer("/stamp/stamp", "{\"result\":1,\"stampOder\":2,\"stampDay\":7,\"stampGoAround\":0}")))
		{
			List<float> xs = new List<float>();
			Assert.True(game.RunUntil(() =>
			{
				GameObject board = GameObject.Find("Ita(Clone)");
				if (board != null) xs.Add(board.transform.position.x);
				return xs.Count > 0 && board == null;
			}, 30f));

			// from 5 to the right of its place, 15 frames of 1/30 s, nearer each frame, to its place
			float place = xs[0] - 5f;
			Assert.InRange(xs.Count, 15, 17);
			for (int i = 1; i < xs.Count; i++)
			{
				Assert.True(xs[i] < xs[i - 1] || xs[i] == place);
				Assert.InRange(xs[i], place, place + 5f);
			}
			Assert.Equal(place, xs[xs.Count - 1], 1);
			Assert.NotNull(GameObject.Find("LoginManager(Clone)"));
		}
	}

	// An option set at the world map (load skip on) is kept when the app quits, and a fresh start reads it back:
	// the options show it on.
	[Fact]
	public void OptionIsKeptOverARestart()
	{
		using (GameHost game = new GameHost())
		{
			string dataFolder = Path.GetDirectoryName(Host.PersistentDataPath);
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			ConfigLoadSkipAdd options = OpenOptions(game);
			Assert.True(options.LoadSkipON.GetComponent<EX2D_Button>().ButtonEnable);
			options.SendMessage("OnButton_LOADSKIPON", options.LoadSkipON.GetComponent<EX2D_Button>());
			options.SendMessage("OnButtonPressed_Close", options.GetComponent<EX2D_Button>());
			Host.Quit();

			Restart(game, dataFolder);
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			options = OpenOptions(game);
			Assert.False(options.LoadSkipON.GetComponent<EX2D_Button>().ButtonEnable);
			Assert.True(options.LoadSkipOFF.GetComponent<EX2D_Button>().ButtonEnable);
		}
	}
}
