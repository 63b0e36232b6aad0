// Tests of the card and gacha screens: each reached from the start through the Player's taps (the bottom menu's Card
// or Gacha tab), its data asked of the server stand-in, and its job done through the program's own code.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardTests
{
	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		return game;
	}

	static T[] Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	// A private field of a screen's script, as it holds it now.
	static T Field<T>(object script, string name)
	{
		return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(script);
	}

	// The text of the dialog on screen (with or without its header).
	static string DialogText()
	{
		Dialog dialog = Shown<Dialog>().Last();
		SysFontText text = Field<GameObject>(dialog, "window_no_header").activeSelf ? Field<SysFontText>(dialog, "Text_no_header") : Field<SysFontText>(dialog, "Text");
		return text.Text;
	}

	// The gacha screen, from the bottom menu: it asks the server for its gachas and lists each one.
	[Fact]
	public void GachaScreenListsTheServersGachas()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.RunUntil(() => Shown<GachaList>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/list");
			Assert.Equal(new[] { 1, 2 }, EL_Singleton<GameManager>.I.GetGachaDataList().Cast<GachaData>().Select(g => g.id));
			Assert.Equal(2, Shown<GachaList>().Length);
		}
	}

	// A crystal draw, from the gacha list: yes to its cost, the server draws, the crystals are what it says is left, the
	// door opens on the drawn card's name, and a tap once it may be skipped shows the card.
	[Fact]
	public void CrystalDrawTakesItsCostAndShowsTheCard()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("DrawCrystal"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<GachaEventUI>().Length > 0 && Field<GameObject>(Shown<GachaEventUI>()[0], "m_window").activeSelf, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"2\"") && r.Data.Contains("\"crystal\":\"5\""));
			Assert.Equal(0, EL_Singleton<PlayersStatus>.I.Crystal);
			Assert.Equal("Crystal Knight", Field<SysFontText>(Shown<GachaEventUI>()[0], "m_cardName").Text);

			Assert.True(game.RunUntil(() => Field<GachaEvent.STATE>(Shown<GachaEvent>()[0], "state") == GachaEvent.STATE.SKIP_OK, 20f));
			Assert.True(game.Tap("Screen"));
			Assert.True(game.RunUntil(() => Shown<GachaResult>().Length > 0, 20f));
			Assert.Equal("Crystal Knight", Field<SysFontText>(Shown<GachaResult>()[0], "text_name").Text);
		}
	}

	// A crystal draw that the server refuses for want of crystals (result -1): the code offers the shop instead, and
	// no draw is shown.
	[Fact]
	public void CrystalDrawWithoutCrystalsIsRefused()
	{
		using (GameHost game = StartAtWorld(server => server.SetAnswer("/gacha/exe", "{\"result\":-1}")))
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("DrawCrystal"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && DialogText() == GameString.GetString("GACHA_ERROR_CRYSTAL"), 20f));
			Assert.Equal(5, EL_Singleton<PlayersStatus>.I.Crystal);
			Assert.Empty(Shown<GachaEvent>());
		}
	}
}
