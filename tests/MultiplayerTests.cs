// Tests of the multiplayer jobs (issue 17): raids, 2-player co-op, PvN and the tournament, each played from the world
// map through the Player's taps against the server stand-in's default data and the WebSocket relay stand-in. The
// room's other member is a second set of the game's own socket classes on the same relay.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	// Boots the program to the world map with the relay that the server's answers name.
	static GameHost StartAtWorld(RaidRelay.Relay relay, Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(server =>
		{
			server.RelayPort = relay.Port;
			if (answers != null) answers(server);
		});
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	static RaidRelay.Relay StartRelay()
	{
		return new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
	}

	// The relay's packets arrive in real time: the frames go no faster than real time while they are awaited, until
	// done() holds or the seconds pass.
	static bool RunInRealTime(GameHost game, Func<bool> done, float seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		float start = Time.time;
		return game.RunUntil(() =>
		{
			if (done()) return true;
			double ahead = Time.time - start - watch.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep((int)(ahead * 1000) + 1);
			return false;
		}, seconds);
	}

	// The other member of the raid room 7 (room DB 3) that the default data's new room names: the game's own socket.
	static RaidWebSocket RaidMember(RaidRelay.Relay relay, long id, long loginTime)
	{
		RaidWebSocket member = new GameObject("Member" + id).AddComponent<RaidWebSocket>();
		member.Initialize();
		member.SetMyID(id);
		member.LoginTime = loginTime;
		member.SetDBID(3);
		member.SetRoomID(7);
		member.Connect("ws://127.0.0.1:" + relay.Port + "/");
		return member;
	}

	// A raid room made from the portal: the boss, its level and the deck chosen, the room is made at the server and the
	// game registers at the relay that the answer names; a second member comes in, and the leader starts the battle
	// once the member's ready packet has arrived through the relay.
	[Fact]
	public void RaidRoomConnectsToTheRelayAndAMembersPacketArrives()
	{
		RaidRelay.Relay relay = StartRelay();
		try
		{
			using (GameHost game = StartAtWorld(relay))
			{
				Assert.True(game.Tap("Raid"));
				Assert.True(game.Tap("Icon(Clone)#1"), "the boss's icon was not on screen");
				Assert.True(game.Tap("Level"));
				Assert.True(game.Tap("Yes"));
				Assert.True(RunInRealTime(game, () => relay.Members("3/7").Contains(1001L), 10f), "the game did not register at the relay");
				Assert.Contains("\"dif\":\"1\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/createroom").Data);

				RaidWebSocket member = RaidMember(relay, 2002, 200);
				member.OnRoomReady = (common, info, speed) => member.SendMemberReady();
				Assert.True(RunInRealTime(game, () => EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(2002), 10f), "the member's login did not arrive");
				Assert.True(game.Tap("BattleStart", 40f), "the leader's start was not offered");
				Assert.True(game.Tap("Yes"));
				Assert.True(RunInRealTime(game, () => EL_Singleton<RaidManager>.I.isAllReadyToBattle(), 10f), "the member's ready did not arrive");
				Assert.Contains(game.Server.Requests, r => r.Path == "/coopraidv2battle/start");
			}
		}
		finally
		{
			relay.Stop();
		}
	}
}
