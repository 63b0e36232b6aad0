// Tests of the event screens (issue: events and multiplayer): each screen entered as the world map or the event's
// banner enters it (GameManager.ChangeScene, its request to the server and the scene's manager), and a raid room's
// connection through the WebSocket relay stand-in.
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
	// Boots the program to the world map.
	static GameHost StartAtWorld(System.Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(answers);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	static bool Requested(GameHost game, string path)
	{
		return game.Server.Requests.Any(r => r.Path == path);
	}

	// The event portal: asked for with the kind and id of the world's portal area, it holds the events the server lists.
	[Fact]
	public void EventPortalListsTheServersEvents()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_PORTAL);
			Assert.True(game.RunUntil(() => manager.GetCurrentScene() == GameManager.SceneState.EVENT_PORTAL, 20f));

			GameServer.GameServer.Request request = game.Server.Requests.Last(r => r.Path == "/event-portal");
			Assert.Contains("\"type\":\"1\"", request.Data);
			Assert.Contains("\"id\":\"1\"", request.Data);
			Assert.Equal(new[] { 1, 2 }, manager.GetEventPortalData().portalInfoList.Select(p => p.eventDuneonId));
		}
	}

	// A portal request that the server refuses does not change the scene: it asks to retry or give up.
	[Fact]
	public void RefusedEventPortalStaysAndShowsTheErrorDialog()
	{
		using (GameHost game = StartAtWorld(server => server.SetAnswer("/event-portal", "{\"result\":-20000}")))
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_PORTAL);
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f));
			Assert.Equal(GameManager.SceneState.WORLD, manager.GetCurrentScene());
			Assert.Equal(GameManager.State.NETWORKREQUEST, manager.CurrentState);
		}
	}

	// The gold dungeon: its area lists the server's quest groups at their places.
	[Fact]
	public void GoldDungeonListsItsGroups()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.GOLD_DUNGEON);
			Assert.True(game.RunUntil(() => manager.GetCurrentScene() == GameManager.SceneState.GOLD_DUNGEON, 20f));

			GoldDungeonGroupList groups = manager.GetGoldDungeonGroupList();
			Assert.Equal(new[] { 1, 2 }, groups.gldGr.Select(g => g.groupID));
			Assert.Equal(500f, groups.gldGr[1].x);
			Assert.Equal("gd_board", groups.gldD.bg);
		}
	}

	// The prize box: opened from the event's gacha button with the box that the server gives, its menu shows that box.
	// (A draw is not reached here: the menu first loads its cards' images, and these card answers name none.)
	[Fact]
	public void PrizeBoxOpensWithTheServersBox()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			NetworkRequestManager.GetInstance().RequestPrizeBox((result, data) => manager.ChangeSceneToGachaFromPrizeBox(data), 1);
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<PrizeBoxMenu>() != null, 20f), "the prize box menu was not shown");

			Assert.Equal(GameManager.SceneState.PRIZE_BOX, manager.GetCurrentScene());
			Assert.Contains("\"id\":\"1\"", game.Server.Requests.Last(r => r.Path == "/prize-box").Data);
			PrizeBoxData box = manager.GetPrizeBoxData();
			Assert.Equal("prize-box-token-1", box.token);
			Assert.Equal(new[] { 101, 102 }, box.itemInfoList.Select(i => i.cardData.cardId));
		}
	}

	// A raid room: the server's answer to the new room points at the relay; the game's raid manager connects to it and
	// a second member's packet arrives.
	[Fact]
	public void RaidRoomConnectsToTheRelayAndAMembersPacketArrives()
	{
		RaidRelay.Relay relay = new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
		try
		{
			string room = "{\"result\":1,\"edn\":3,\"ri\":7,\"nsh\":\"127.0.0.1\",\"nspm\":\"" + relay.Port + "\",\"nsps\":\"" + relay.Port + "\",\"nspf\":\"/\",\"mi\":1001,\"ert\":100}";
			using (GameHost game = StartAtWorld(server => server.SetAnswer("/coopraidv2battle/createroom", room)))
			{
				RaidRoomData roomData = null;
				NetworkRequestManager.GetInstance().RequestRaidCreateRoom((result, sub, data) => roomData = data, 1, 0, 0, 0);
				Assert.True(game.RunUntil(() => roomData != null, 10f), "no room");

				Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidManager"));
				RaidManager raid = EL_Singleton<RaidManager>.I;
				raid.CreateWebSocket();
				raid.Connect(roomData, true);
				Assert.True(game.RunUntil(() => relay.Members("3/7").Contains(1001L), 10f), "the game did not register at the relay");

				long from = 0;
				raid.GetWebSocket().OnMemberReady = common => from = common.fromID;
				RaidWebSocket second = new GameObject("SecondMember").AddComponent<RaidWebSocket>();
				second.Initialize();
				second.SetMyID(2002);
				second.LoginTime = 200;
				second.SetDBID(3);
				second.SetRoomID(7);
				second.Connect("ws://127.0.0.1:" + relay.Port + "/");
				Assert.True(game.RunUntil(() => second.IsIncludeMemberList(1001), 10f), "the members did not meet");
				second.SendOther(PACKET_TYPE_DETAIL.MEMBER_READY);
				Assert.True(game.RunUntil(() => from == 2002, 10f), "the second member's packet did not arrive");
			}
		}
		finally
		{
			relay.Stop();
		}
	}
}
