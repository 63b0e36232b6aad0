// Tests of the out-game and card screens (wave 2): each screen changed to from the world map as its menu does, its
// data asked of the server stand-in, and its job done through the program's own code.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class OutGameTests
{
	// What a screen's prefab holds, given by the test (the project has no prefabs; the engine stand-in's blank prefab
	// holds nothing until the code asks): the script that the prefab starts, the children that the code finds in it.
	static T Holds<T>(string prefab) where T : Component
	{
		return ((GameObject)Resources.Load(prefab)).AddComponent<T>();
	}

	static GameObject Child(string prefab, string name)
	{
		GameObject child = (GameObject)Resources.Load(prefab + "/" + name);
		child.transform.parent = ((GameObject)Resources.Load(prefab)).transform;
		return child;
	}

	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Holds<PresentMenu>("Prefabs/Present/PresentMenu");
		Holds<GachaMenu>("Prefabs/Gacha/GachaMenu");
		Holds<EditCardManager>("Prefabs/EditCard/Common/EditCardManager");
		Holds<EditCardTutorialManager>("Prefabs/EditCard/Common/EditCardManager");
		Child("Prefabs/Card/CardBack", "gacha_haikei");
		Child("Prefabs/Card/CardBack", "Main Camera").AddComponent<Camera>();
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		return game;
	}

	// Presses a button of the bottom menu as the player does.
	static void PressBottomMenu(string name)
	{
		BottomMenuManager menu = EL_Singleton<BottomMenuManager>.I;
		menu.SendMessage("OnMenuPressed", menu.Button.First(b => b.name == name).GetComponent<EX2D_Button>());
	}

	static bool Shown(GameManager.SceneState scene)
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE;
	}

	// The gacha screen, from the bottom menu: it asks the server for its gachas and lists each one.
	[Fact]
	public void GachaScreenListsTheServersGachas()
	{
		using (GameHost game = StartAtWorld())
		{
			PressBottomMenu("Gacha");
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.GACHA_MAIN) && UnityEngine.Object.FindObjectsOfType<GachaList>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/list");
			Assert.Equal(new[] { 1, 2 }, EL_Singleton<GameManager>.I.GetGachaDataList().Cast<GachaData>().Select(g => g.id));
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GachaList>().Length);
		}
	}

	// The present box, from the top menu: it lists the server's presents; receiving one sends its id, and the box then
	// lists what the server has left.
	[Fact]
	public void PresentBoxListsThePresentsAndReceivesOne()
	{
		using (GameHost game = StartAtWorld())
		{
			EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.PRESENT_MAIN);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.PRESENT_MAIN) && UnityEngine.Object.FindObjectsOfType<PresentList>().Length == 2, 20f));
			Assert.Equal(new long[] { 11, 12 }, UnityEngine.Object.FindObjectsOfType<PresentList>().Select(p => p.GetPresentData().id).OrderBy(id => id));

			game.Server.SetAnswer("/present/list", "{\"result\":1,\"total\":1,\"pagemax\":1,\"Present\":[{\"id\":12,\"type\":2,\"typeValue\":\"5\"}]}");
			PresentList first = UnityEngine.Object.FindObjectsOfType<PresentList>().First(p => p.GetPresentData().id == 11);
			first.SendMessage("OnPressed", first.GetComponent<EX2D_Button>());
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PresentList>().Length == 1, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/present/accept" && r.Data.Contains("\"presentid\":\"11\""));
		}
	}

	// The deck screen (as the deck buttons change to it): the card editor asks the server for the player's cards and holds
	// each one, the deck's cards among them.
	[Fact]
	public void DeckScreenHoldsTheServersCards()
	{
		using (GameHost game = StartAtWorld())
		{
			EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.CARD_DECK);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.CARD_DECK) && EL_Singleton<EditCardManager>.IsValid() && EL_Singleton<EditCardManager>.I.GetCardInfoList().Count > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/usercardlist");
			Assert.Equal(new[] { 1, 2 }, EL_Singleton<EditCardManager>.I.GetCardInfoList().Select(c => c.cardID).OrderBy(id => id));
		}
	}
}
