// Tests of the multiplayer jobs: raids, 2-player co-op, PvN and the tournament, each played from the world
// map through the Player's taps against the server stand-in's default data and the WebSocket relay stand-in. The
// room's other member is a second set of the game's own socket classes on the same relay.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	// Boots the program to the world map (of the account's device, else the player's own) with the relay stand-in that
	// the server's answers name, plays the test's part, and stops the relay.
	internal static void Play(Action<GameHost, RaidRelay.Relay> play, Action<GameServer.GameServer> answers = null, string account = null)
	{
		// The relay's log goes nowhere; Start returns the relay it started.
		RaidRelay.Relay relay = new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
		// The finally stops the relay even when an assertion fails, so its port does not outlive
		// the test.
		try
		{
			using (GameHost game = new GameHost(server =>
			{
				server.RelayPort = relay.Port;
				if (answers != null) answers(server);
			}, account))
			{
				// No test part runs until the world map is up.
				Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
				play(game, relay);
			}
		}
		finally
		{
			relay.Stop();
		}
	}

	// The other member of the raid room 7 (room DB 3) that the default data's new room names: the game's own socket.
	static RaidWebSocket RaidMember(RaidRelay.Relay relay, long id, long loginTime)
	{
		RaidWebSocket member = new GameObject("Member" + id).AddComponent<RaidWebSocket>();
		// The socket is initialized before its ids are set and before it connects.
		member.Initialize();
		member.SetMyID(id);
		member.LoginTime = loginTime;
		// DB 3 and room 7 make the relay's room key "3/7", as read by relay.Members.
		member.SetDBID(3);
		member.SetRoomID(7);
		member.Connect("ws://127.0.0.1:" + relay.Port + "/");
		return member;
	}

	// The partner's game enters the raid room 7 at the server as its device does (/coopraidv2battle/enterroom, answered
	// from the `partner` device's data: member 2002), so that the room's info lists it.
	internal static void PartnerEntersRaidRoom(GameHost game)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		{
			// The "t" field picks the device whose data answers, here the partner's.
			System.Net.Http.FormUrlEncodedContent form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "t", "partner" } });
			// .Result blocks until the server answers, so the partner is in the room before the
			// test goes on.
			Assert.True(http.PostAsync(game.Server.BaseUrl + "/coopraidv2battle/enterroom", form).Result.IsSuccessStatusCode);
		}
	}

	// A raid room made from the portal (the first boss's level): the game registers at the relay in its room.
	internal static void MakeRaidRoom(GameHost game, RaidRelay.Relay relay)
	{
		Assert.True(game.Tap("Raid"));
		Assert.True(game.Tap("Icon(Clone)#1"));
		Assert.True(game.Tap("Level"));
		Assert.True(game.Tap("Yes"));
		// 1001 is the game's own member id in the default data.
		Assert.True(game.RunUntil(() => relay.Members("3/7").Contains(1001L), 10f), "the game did not register at the relay");
	}

	// A raid room made from the portal with a second member (the partner, entered at the server), who says it is ready
	// when the room is.
	internal static RaidWebSocket MakeRaidRoomWithMember(GameHost game, RaidRelay.Relay relay)
	{
		MakeRaidRoom(game, relay);
		PartnerEntersRaidRoom(game);
		RaidWebSocket member = RaidMember(relay, 2002, 200);
		// The member answers the room-ready packet that the leader sends when it closes the room.
		member.OnRoomReady = (common, info, speed) => member.SendMemberReady();
		return member;
	}

	// The leader's start of the battle once the member's login has arrived.
	internal static void StartRaidBattle(GameHost game)
	{
		// The start is tapped only once member 2002's login has reached the leader.
		Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(2002), 10f));
		Assert.True(game.Tap("BattleStart", 40f));
		Assert.True(game.Tap("Yes"));
	}

	// A raid battle started with a member that answers as a member's game does, up to the leader's first genre choice
	// (the member's game tells the leader that it is ready until that choice comes).
	internal static RaidWebSocket StartRaidBattleWithMember(GameHost game, RaidRelay.Relay relay)
	{
		RaidWebSocket member = MakeRaidRoomWithMember(game, relay);
		AnswerAsAMembersGame(member);
		StartRaidBattle(game);
		Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE, 40f), "the battle did not start");
		// The member repeats its sync ready every second, because the leader's genre choice comes
		// only after it is heard.
		float next = 0f;
		Assert.True(game.RunUntil(() =>
		{
			if (Time.time > next) { member.SendSyncReady(); next = Time.time + 1f; }
			return EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.GenreSelect;
		}, 30f), "the leader's genre choice did not come");
		return member;
	}

	// The member answers the leader's battle packets as a member's game does.
	internal static void AnswerAsAMembersGame(RaidWebSocket member)
	{
		member.OnRecvPacket = (type, common, json) =>
		{
			// The member echoes each quiz state that the leader sends. A packet without "qst"
			// gives state 0.
			if (type == PACKET_TYPE_DETAIL.QUIZ_STATE_CHANGE) member.SendQuizState((QuizManager.State)json.GetInt("qst", 0));
			if (type == PACKET_TYPE_DETAIL.SYNC_ENEMY) member.SendOther(PACKET_TYPE_DETAIL.SYNC_ENEMY_ACK);
			if (type == PACKET_TYPE_DETAIL.REFLECTION_ATTACK_FINISH) member.SendReflectionFinished(true);
			if (type == PACKET_TYPE_DETAIL.RAID_ENEMY_DIE_SYNC) member.SendEnemyDieSync();
			if (type == PACKET_TYPE_DETAIL.BATTLE_FINISH) member.SendBattleFinish();
		};
	}

	// A raid room made from the portal: the boss, its level and the deck chosen (the level has no sub missions: the deck
	// dialog offers none), the room is made at the server and the
	// game registers at the relay that the answer names; a second member comes in, the leader starts the battle once
	// the member's ready packet has arrived through the relay, and the battle asks for the room's step data.
	[Fact]
	public void RaidRoomConnectsToTheRelayAndAMembersPacketArrives()
	{
		Play((game, relay) =>
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#1"), "the boss's icon was not on screen");
			Assert.True(game.Tap("Level"));
			RaidAreaJoinRoomDialog dialog = null;
			Assert.True(game.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<RaidAreaJoinRoomDialog>()) != null, 10f));
			Assert.False(dialog.transform.Find("SubMission").gameObject.activeSelf, "the level without sub missions offered them");
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => relay.Members("3/7").Contains(1001L), 10f), "the game did not register at the relay");
			// The room is made for quest 9001 at difficulty 1.
			Assert.Contains("\"qdi\":\"9001\",\"dif\":\"1\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/createroom").Data);

			PartnerEntersRaidRoom(game);
			RaidWebSocket member = RaidMember(relay, 2002, 200);
			member.OnRoomReady = (common, info, speed) => member.SendMemberReady();
			Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(2002), 10f), "the member's login did not arrive");
			Assert.True(game.Tap("BattleStart", 40f), "the leader's start was not offered");
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.isAllReadyToBattle(), 10f), "the member's ready did not arrive");
			Assert.Contains(game.Server.Requests, r => r.Path == "/coopraidv2battle/start");

			// the battle: the room's step data for the chosen deck, then the quest
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.QUEST, 20f), "the battle did not start");
			Assert.Contains("\"deck\":\"1\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/getstepdeck").Data);
			// Player numbers follow entry: the leader is 1, the member 2.
			Assert.Equal(new[] { 1, 2 }, EL_Singleton<RaidManager>.I.MemberDataList.Select(m => m.playerNo));
		});
	}

	// A raid room made alone: the room's info lists its maker alone, so the room waits for others as the code means,
	// its start not offered; a minute on it is still open, with no dialog (no member that never comes is waited for).
	[Fact]
	public void RaidRoomMadeAloneWaitsForOthers()
	{
		Play((game, relay) =>
		{
			MakeRaidRoom(game, relay);
			// RunUntil returns false when its time runs out, so this waits the whole minute and
			// passes only if no dialog ever came.
			Assert.False(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogBase>() != null, 60f), "a dialog came up");
			Assert.Equal(typeof(RaidAreaRoom), UnityEngine.Object.FindObjectOfType<RaidAreaManager>().GetCurrentStateType());
			Assert.Equal(new long[] { 1001 }, EL_Singleton<RaidAreaDataHolder>.I.MemberList.Select(m => m.memberID));
			// The room waits for others, so its start button is absent.
			Assert.Null(Player.FindButton("BattleStart"));
		});
	}

	// The raid room's shouts: the game's shout picked from its shout window reaches the other member through the relay,
	// and the member's shout that the relay brings is shown in a balloon with its text.
	[Fact]
	public void RaidRoomShoutsGoThroughTheRelay()
	{
		Play((game, relay) =>
		{
			MakeRaidRoom(game, relay);
			RaidWebSocket member = RaidMember(relay, 2002, 200);
			RaidShoutData.Type heard = RaidShoutData.Type.NONE;
			// The member keeps the type of the last shout it heard.
			member.OnShout = (common, shout) => heard = shout.type;
			Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(2002), 10f), "the member's login did not arrive");

			Assert.True(game.Tap("Shout"));
			// The shout window's second button sends ROOM_SH_01.
			Assert.True(game.Tap("Button2"));
			Assert.True(game.RunUntil(() => heard == RaidShoutData.Type.ROOM_SH_01, 10f), "the game's shout did not reach the member");

			member.SendShout(RaidShoutData.Type.ROOM_SH_03);
			// The balloon's text is looked up in the same table by the shout's type.
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RaidShoutObj>().Any(balloon => balloon.GetComponentInChildren<exSpriteFont>().text == RaidShoutData.ShoutText[(int)RaidShoutData.Type.ROOM_SH_03]), 10f), "the member's shout was not shown");

			// both sockets closed here, so that nothing of this room reaches the next test's
			member.Close();
			EL_Singleton<RaidManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		});
	}

	// The raid room's stamps (the stamps device, whose status has stampShout and whose line of the room's info gives its
	// own stamps): the shout window switched to the stamps, the second stamp pressed reaches the other member through the
	// relay and is shown in a balloon over the player with the stamp's image that the server gave.
	[Fact]
	public void RaidRoomStampIsShownOverThePlayer()
	{
		Play((game, relay) =>
		{
			MakeRaidRoom(game, relay);
			RaidWebSocket member = RaidMember(relay, 2002, 200);
			int heard = 0;
			// The member keeps the id of the last stamp it heard.
			member.OnShoutNew = (common, stamp) => heard = stamp.shoutID;
			Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(2002), 10f), "the member's login did not arrive");

			Assert.True(game.Tap("Shout"));
			Assert.True(game.Tap("ShoutSwitch"), "the stamps were not offered");
			Assert.True(game.Tap("Stamp2"));
			Assert.True(game.RunUntil(() => heard == 2, 10f), "the stamp did not reach the member");
			ShoutNewObj balloon = UnityEngine.Object.FindObjectOfType<ShoutNewObj>();
			Assert.NotNull(balloon);
			// Member number 0 is the player's own place.
			Assert.Equal(0, balloon.GetMemberNo());
			// The balloon shows the same texture object that the GameManager holds for stamp 2.
			Assert.Same(EL_Singleton<GameManager>.I.GetShoutTextureByID(2), balloon.GetComponentInChildren<MeshRenderer>().material.mainTexture);
			// The stamp's image was fetched from the server by its id.
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/coopraid/shout/stamp_2.png");

			// both sockets closed here, so that nothing of this room reaches the next test's
			member.Close();
			EL_Singleton<RaidManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		}, account: "stamps");
	}

	// The raid battle to its result: the leader (the game) and a member (the game's own socket, which answers the
	// leader's packets as a member's game does) start the battle; the leader chooses the genre and answers, the
	// member's answer brings its damage through the relay, which fells the boss (40 HP); the room is finished at the
	// server, the battle won, and the result asks the server for the raid's log and shows its ranking.
	[Fact]
	public void RaidBattleRunsToItsResultAndRankingWithTheMembersDamage()
	{
		Play((game, relay) =>
		{
			RaidWebSocket member = StartRaidBattleWithMember(game, relay);
			Assert.True(game.Tap("Genre1", 10f));
			Assert.True(game.RunUntil(() => EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.Quiz, 20f), "the quiz did not come");
			Assert.True(game.Tap("Answer1", 10f));
			// The member's answer brings 500 damage on enemy 0, more than the boss's 40 HP, so
			// this turn fells it.
			member.SendMemberAnswer(0, EL_Singleton<QuizManager>.I.QuizNum, 2f, 0, new System.Collections.Generic.List<RaidDamageInfo> {
				new RaidDamageInfo { type = 1, attr = 0, damage = 500, enemyID = 0 } });
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 60f), "the result was not reached");
			Assert.Contains(game.Server.Requests, r => r.Path == "/coopraidv2battle/finish");
			Assert.Contains("\"crpt\"", game.Server.Requests.Last(r => r.Path == "/battlelog/").Data);

			// the ranking: each member's line with the points that the server's answer gives them, then the result's
			// screen, and back to the raid area
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RaidRankingItem>().Length == 2, 20f), "the ranking did not show the members");
			// The ranking's point texts sort ordinally: "500.00" before "650.00".
			Assert.Equal(new[] { "500.00", "650.00" }, UnityEngine.Object.FindObjectsOfType<SysFontText>().Select(t => t.Text).Where(t => t.EndsWith(".00")).OrderBy(t => t));
			Assert.True(game.Tap("Ranking/OK", 30f), "the ranking's OK was not offered");
			Assert.True(game.Tap("Screen", 20f));
			Assert.True(game.Tap("OK", 30f));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 30f), "the raid area did not come back");
			member.Close();
		});
	}

	// A raid battle that the player retires once its member has left: the raid's retire (the raid hides the quiz's Menu
	// and Retire) asks yes or no; with nobody else in the battle the room is finished at the server before the lost
	// battle's log goes, and the game goes back to the raid area.
	[Fact]
	public void RaidBattleRetiredAloneFinishesTheRoomAndGoesBackToTheRaidArea()
	{
		Play((game, relay) =>
		{
			RaidWebSocket member = StartRaidBattleWithMember(game, relay);
			// The member leaves; the leader must mark it logged out before the retire.
			member.Close();
			Assert.True(game.RunUntil(() => EL_Singleton<RaidManager>.I.MemberDataList.Single(m => m.memberID == 2002).isLogout, 10f), "the member's leaving did not arrive");

			Assert.True(game.Tap("Retire"), "the raid's retire was not offered");
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 30f), "the raid area did not come back");
			string[] paths = game.Server.Requests.Select(r => r.Path).ToArray();
			// The room's finish must come before the last battle log.
			Assert.True(Array.IndexOf(paths, "/coopraidv2battle/finish") >= 0 && Array.IndexOf(paths, "/coopraidv2battle/finish") < Array.LastIndexOf(paths, "/battlelog"), "the room was not finished before the battle's log");
			// questfinished false marks a lost battle.
			Assert.False(new JSONObject(game.Server.Requests.Last(r => r.Path == "/battlelog").Data).GetField("questfinished").b);
		});
	}

	// A raid battle whose connection drops: the leader's first save of the battle state fails at the server, the game
	// tells the player and, on OK, boots the raid battle again (REBOOT_RAID_BATTLE), which asks the server to take
	// the room up again, opens the room's socket anew from the room's data saved when the battle started, loads the
	// host's state and goes on with the battle, the other member logged out until it asks to come back: the leader
	// answers it, adds it at the turn's end and sends it the battle's state, and the battle goes on with it to the
	// result and ranking.
	[Fact]
	public void RaidBattleDroppedAsksTheServerToTakeItUpAgain()
	{
		Play((game, relay) =>
		{
			RaidWebSocket member = MakeRaidRoomWithMember(game, relay);
			StartRaidBattle(game);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE
				&& EL_Singleton<DialogManager>.I.GetDialog() != null, 60f), "the dropped connection was not told");
			// The first save was answered -1 through Play's answers. From here the saves succeed,
			// so the reboot after OK can go on.
			game.Server.SetAnswer("/coopraidv2battle/savememberstate", "{\"result\":1}");
			Assert.True(game.Tap("Dialog(Clone)/OK"));
			RaidAreaManager area = null;
			Assert.True(game.RunUntil(() => (area = UnityEngine.Object.FindObjectOfType<RaidAreaManager>()) != null
				&& area.GetCurrentStateType() == typeof(RaidAreaReconnectSocket), 20f), "the room was not taken up again");
			// The state reached through the OK is the raid battle's reboot.
			Assert.Equal(GameManager.SceneState.REBOOT_RAID_BATTLE, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Contains(game.Server.Requests, r => r.Path == "/coopraidv2battle/reconnect");

			// the room's socket opened again at the relay that the saved room names, the host's state loaded from the
			// server (the members' totals and the quiz count) and the battle resumed at the leader's genre choice
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE
				&& EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.GenreSelect, 60f), "the battle was not taken up again");
			Assert.Contains(game.Server.Requests, r => r.Path == "/coopraidv2battle/battlestate");
			// The quiz count and the members' totals (10 and 0) come from the server's saved
			// battle state.
			Assert.Equal(1, EL_Singleton<QuizManager>.I.QuizNum);
			Assert.Equal(new[] { 10, 0 }, EL_Singleton<RaidManager>.I.MemberDataList.Select(m => m.totalDamage));
			Assert.True(EL_Singleton<RaidManager>.I.GetWebSocket().IsConnect());
			Assert.Contains(1001L, relay.Members("3/7"));

			// the member comes back to the room as a dropped member's game does and asks the leader for the battle
			member.Close();
			// The login time 200 given here is the target login time checked in the battle's state
			// below.
			member = RaidMember(relay, 2002, 200);
			bool acked = false;
			RaidReconnectSyncData state = null;
			member.OnRequestReconnectAck = common => acked = true;
			member.OnReconnectSyncData = (common, data) => state = data;
			Assert.True(game.RunUntil(() => member.IsIncludeMemberList(1001), 10f), "the leader did not tell the member that it is there");
			// The member asks to come back with its login time, 200.
			member.SendRequestReconnect(200);
			Assert.True(game.RunUntil(() => acked, 10f), "the leader did not answer the member's request");
			Assert.True(game.Tap("Genre1", 10f));
			Assert.True(game.Tap("Answer2", 20f));
			// The leader sends the battle's state only at the turn's end, so a whole turn is
			// played first.
			Assert.True(game.RunUntil(() => state != null, 60f), "the leader did not send the battle's state at the turn's end");
			Assert.Equal(200, state.m_targetLoginTime);
			// After the state, neither member is logged out.
			Assert.Equal(new[] { false, false }, state.m_memberList.Select(m => m.isLogout));

			// the next turn with the member: the leader's genre, both answer and the member's damage fells the boss
			AnswerAsAMembersGame(member);
			Assert.True(game.Tap("Genre1", 30f), "the next turn did not come");
			Assert.True(game.RunUntil(() => EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.Quiz, 20f), "the quiz did not come");
			Assert.True(game.Tap("Answer1", 10f));
			member.SendMemberAnswer(0, EL_Singleton<QuizManager>.I.QuizNum, 2f, 0, new System.Collections.Generic.List<RaidDamageInfo> {
				new RaidDamageInfo { type = 1, attr = 0, damage = 500, enemyID = 0 } });
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 60f), "the result was not reached");
			// The member's total is the 500 of this turn only.
			Assert.Equal(500, EL_Singleton<RaidManager>.I.MemberDataList.Single(m => m.memberID == 2002).totalDamage);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RaidRankingItem>().Length == 2, 20f), "the ranking did not show the members");
			Assert.True(game.Tap("Ranking/OK", 30f), "the ranking's OK was not offered");
			Assert.True(game.Tap("Screen", 20f));
			Assert.True(game.Tap("OK", 30f));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 30f), "the raid area did not come back");
			member.Close();
		}, server => server.SetAnswer("/coopraidv2battle/savememberstate", "{\"result\":-1}"));
	}

	// A raid room joined from the list of open rooms: the game enters the leader's room at the server (the partner's,
	// who entered it first), registers at the relay with the member id that the answer gives (3003), its ready reaches
	// the leader when the leader closes the room, and it goes on to the battle in the leader's order.
	[Fact]
	public void RaidRoomJoinedFromTheListAnswersTheLeadersReady()
	{
		Play((game, relay) =>
		{
			PartnerEntersRaidRoom(game);
			RaidWebSocket leader = RaidMember(relay, 2002, 200);
			long ready = 0;
			// The leader keeps the id of the member whose ready it heard.
			leader.OnMemberReady = common => ready = common.fromID;
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)"), "the room icon was not on screen");
			Assert.True(game.Tap("Public"));
			Assert.True(game.Tap("Room"), "the open room was not listed");
			Assert.True(game.Tap("Yes"));
			// 3003 is the member id that the server's enterroom answer gives the game.
			Assert.True(game.RunUntil(() => leader.IsIncludeMemberList(3003) && game.Server.Requests.Any(r => r.Path == "/coopraidv2battle/roominfo"), 10f), "the game did not come into the leader's room");
			Assert.Contains("\"ri\":\"7\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/enterroom").Data);

			// The leader closes the room with an empty room info. The game's ready is its answer.
			leader.SendRoomReady(new RaidRoomInfoData());
			Assert.True(game.RunUntil(() => ready == 3003, 10f), "the game's ready did not reach the leader");

			// the leader's order of the genre choice: the member goes on to the battle
			leader.SendInit(new System.Collections.Generic.List<RaidInitData.Selector> {
				new RaidInitData.Selector { memberID = 2002, turnNo = 0 }, new RaidInitData.Selector { memberID = 3003, turnNo = 1 } });
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.QUEST, 20f), "the battle did not start");
			// The game keeps the turn number that the leader gave it.
			Assert.Equal(1, EL_Singleton<RaidManager>.I.MemberDataList.Single(m => m.memberID == 3003).turnNo);
		});
	}

	// A raid level's sub missions from the deck dialog (the veteran device, whose level's quest has them, cpSm): the
	// dialog's sub-mission button opens the sub missions' dialog with each condition's text, its OK closes it, and the
	// deck dialog goes on to make the room.
	[Fact]
	public void RaidDeckDialogShowsTheLevelsSubMissions()
	{
		Play((game, relay) =>
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#1"));
			Assert.True(game.Tap("Level"));
			Assert.True(game.Tap("RaidAreaJoinRoomDialog(Clone)/SubMission"), "the sub missions were not offered");
			RaidAreaSubmissionDialog dialog = null;
			Assert.True(game.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<RaidAreaSubmissionDialog>()) != null, 10f), "the sub missions were not shown");
			// One text per sub mission, in the quest's order.
			Assert.Equal(new[] { "・Clear it in 10 turns", "・A team's correct answers of 80% or more", "・No continue" }, dialog.GetComponentsInChildren<SysFontText>().Select(t => t.Text));
			Assert.True(game.Tap("RaidAreaSubmissionDialog(Clone)/OK"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<RaidAreaSubmissionDialog>() == null, 10f), "the sub missions stayed");
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => relay.Members("3/7").Contains(1001L), 10f), "the room was not made");
		}, account: "veteran");
	}

	// The room maker's speed mode (the friendroom device, whose boss's group has it, spdUp): the deck dialog's speed
	// button sets it, the friend's room shows it, and the room made public carries it in its tags (32768).
	[Fact]
	public void RaidRoomMadeInSpeedModeCarriesIt()
	{
		Play((game, relay) =>
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#1"));
			Assert.True(game.Tap("Level"));
			// The speed button sets the mode on the GameManager before the room is made.
			Assert.True(game.Tap("Speed"), "the speed mode was not offered");
			Assert.True(EL_Singleton<GameManager>.I.IsRaidSpeedMode);
			Assert.True(game.Tap("Yes"));
			Assert.True(game.Tap("Public"));
			// The room's speed mark is a private field read by reflection by its name.
			GameObject mark = (GameObject)typeof(RaidRoom).GetField("m_SpeedModeObj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<RaidRoom>());
			Assert.True(mark.activeSelf, "the room did not show the speed mode");
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/coopraidv2battle/roompublic"), 20f), "the room was not made public");
			// 32769 has the speed mode's bit, 32768, set.
			Assert.Equal("{\"qid\":\"9001\",\"tags\":\"32769\"}", game.Server.Requests.Single(r => r.Path == "/coopraidv2battle/roompublic").Data);
		}, account: "friendroom");
	}

	// A room that is full when the game asks to enter it: the server refuses, the game says so and goes back to the
	// raid area without meeting the room at the relay.
	[Fact]
	public void FullRaidRoomIsRefused()
	{
		Play((game, relay) =>
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)"));
			Assert.True(game.Tap("Public"));
			Assert.True(game.Tap("Room"));
			// The dialog's text is a private field read by reflection by its name.
			System.Reflection.FieldInfo text = typeof(Dialog).GetField("Text_no_header", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Assert.Equal(GameString.GetString("RAID_ERROR_FULL_TEAM_MEMBER"), ((SysFontText)text.GetValue(QuestWay.PressDialog(game, null, "OK"))).Text);
			RaidAreaManager area = UnityEngine.Object.FindObjectOfType<RaidAreaManager>();
			Assert.True(game.RunUntil(() => area.GetCurrentStateType() == typeof(RaidAreaStart), 10f), "the game did not go back to the raid area");
			// A refused entry leaves no room data, and the relay never meets the room.
			Assert.Null(EL_Singleton<RaidAreaDataHolder>.I.RoomData);
			Assert.Empty(relay.Members("3/7"));
		}, server => server.SetAnswer("/coopraidv2battle/enterroom", "{\"result\":-1,\"resultu\":-14040104}"));
	}

	// The massive raid: the event's quest list shows its boss's room (the event's massive raid info), the boss tapped
	// starts its quest in that room (epId) and the battle takes the boss's HP that the server's step data gives; the
	// boss felled, the battle log goes to the server with the damage dealt (smttldmg) and the deck of the party, whose
	// answer asks for help (reinforceReq): the player says yes,
	// the game opens the room to the others for the step (/eachonebattle/open-room), and the result's OK goes back to
	// the event's quest list, its boss's room at the HP that the server then gives (600 of 1000).
	[Fact]
	public void MassiveRaidBossIsFoughtFromTheHPThatTheServerGives()
	{
		using (GameHost game = new GameHost(account: "massive"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("Boss"), "the massive raid's boss was not listed");
			Assert.True(game.Tap("GuildEventQuest(Clone)/Yes"));
			QuizManager quiz = QuestWay.GenreSelect(game);
			Assert.Contains("\"epId\":\"1\"", game.Server.Requests.Last(r => r.Path == "/dungeon/getstepdeck").Data);
			Enemy boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
			// The boss starts at the 250 HP that the server's step data gives, not at a full
			// gauge.
			Assert.Equal(250, boss.param.currentHp);
			QuestWay.PickAPanel(game, quiz);
			int answers = QuestResultTests.AnswerUntilBothDie(game, quiz);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 60f), "the result was not reached");
			JSONObject log = new JSONObject(game.Server.Requests.Single(r => r.Path == "/battlelog").Data);
			// the damage that felled the boss (its 250 HP at least, the last hit whole), sent for the sub-missions with the deck's cards
			JSONObject mission = log.GetField("SubmissionResult");
			// The last hit counts whole, so the damage sent can pass 250.
			Assert.True(mission.GetField("smttldmg").n >= 250, "the damage sent: " + mission.GetField("smttldmg").n);
			// The ids of the party's four cards, in deck order.
			Assert.Equal("1,2,3,4", mission.GetField("smcid").str);
			Assert.True(log.GetField("questfinished").b);
			// The log counts every answer that felled the two.
			Assert.Equal(answers, (int)log.GetField("QAnsNm").n);
			Assert.Equal(1, (int)log.GetField("stid").n);
			System.Reflection.FieldInfo text = typeof(Dialog).GetField("Text_no_header", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// The confirm dialog asks whether to request help; Yes goes on to the dialog that says
			// it was sent.
			Assert.Equal("救援を依頼しますか？", ((SysFontText)text.GetValue(QuestWay.PressDialog(game, null, "Yes"))).Text);
			Assert.Equal("救援を依頼しました。", ((SysFontText)text.GetValue(QuestWay.PressDialog(game, null, "OK"))).Text);
			// The room is opened for step 1 only after the player says yes.
			Assert.Equal("{\"stId\":\"1\"}", game.Server.Requests.Single(r => r.Path == "/eachonebattle/open-room").Data);
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid() && EL_Singleton<ResultManager>.I.state == ResultManager.STATE_IDLE, 30f), "the quest's result was not shown");
			Assert.True(game.Tap("button_root/OK"));
			GuildEventQuestMassiveRaidList room = null;
			Assert.True(game.RunUntil(() => (room = UnityEngine.Object.FindObjectOfType<GuildEventQuestMassiveRaidList>()) != null, 30f), "the event's quest list did not come back");
			Assert.Equal(GameManager.SceneState.EVENT_QUEST_AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
			exSprite gauge = (exSprite)typeof(GuildEventQuestMassiveRaidList).GetField("m_hpGauge", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(room);
			// The gauge's scale is the HP that the server then gives over the boss's max: 600 /
			// 1000 = 0.6.
			Assert.Equal(0.6f, gauge.scale.x);
		}
	}

	// The massive raid event's banner over the event's quest list (the massive device, whose dungeon list has
	// qstRaidEventTop): its expedition history asks the server for the event's bosses felled and lists them, closed; the
	// boss's room chosen, its battle information asks for the room's members and lists them, the other player's line
	// opens that player's profile, and the list's close gives the quest list back.
	[Fact]
	public void MassiveRaidBannerListsTheHistoryAndTheRoomsMembers()
	{
		using (GameHost game = new GameHost(account: "massive"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("ExpeditionHistory"), "the expedition history was not offered");
			// The server's history answer lists two felled bosses.
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MassiveRaidBattleLogContainer>().Length == 2, 20f), "the history was not listed");
			Assert.Equal("{\"evId\":\"1\"}", game.Server.Requests.Single(r => r.Path == "/eachonebattle/history").Data);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SysFontText>(), t => t.Text == "Golem's room");
			Assert.True(game.Tap("MassiveRaidBattleLogController(Clone)/m_root/Close"));

			Assert.True(game.Tap("Boss"));
			Assert.True(game.Tap("BattleInformation"), "the battle information was not offered");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MassiveRaidUserInfoContainer>().Length == 2, 20f), "the room's members were not listed");
			Assert.Equal("{\"epId\":\"1\"}", game.Server.Requests.Single(r => r.Path == "/eachonebattle/get-room-info").Data);
			// The second member's line is the other player's, friend 2002.
			Assert.True(game.Tap("Member#2"));
			Assert.True(game.Tap("Profile(Clone)/Close"), "the member's profile was not shown");
			Assert.Equal("{\"friendId\":\"2002\"}", game.Server.Requests.Single(r => r.Path == "/friend/frienddetails").Data);
			Assert.True(game.Tap("MassiveRaidUserInfoController(Clone)/m_root/Close"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MassiveRaidUserInfoController>() == null, 10f), "the battle information stayed");
			Assert.Equal(GameManager.SceneState.EVENT_QUEST_AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// The event dungeons' window switched to co-op, a room made for the co-op dungeon's quest and shown.
	internal static void MakeCoopRoom(GameHost game)
	{
		Assert.True(game.Tap("EventArea#1"));
		Assert.True(game.Tap("Guild"));
		Assert.True(game.Tap("Multi"));
		Assert.True(game.Tap("Make"));
		Assert.True(game.Tap("Item#1"));
		Assert.True(game.Tap("Item#1"));
		Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Coop2PRoom>() != null, 20f), "the room was not shown");
	}

	// A 2-player co-op room made from the event dungeons' window: switched to co-op, the host makes a room for a co-op
	// quest, the server makes it and the game registers at the relay that the answer names; the room shows its pass
	// code for the partner to type.
	[Fact]
	public void CoopRoomIsMadeAndShowsItsPassCode()
	{
		Play((game, relay) =>
		{
			MakeCoopRoom(game);
			// The co-op room's relay key is DB 4 and room 8.
			Assert.True(relay.Members("4/8").Contains(1001L), "the game did not register at the relay");
			Assert.Contains("\"qdi\":\"2001\"", game.Server.Requests.Single(r => r.Path == "/twomancellbattle/createroom").Data);
			Assert.True(EL_Singleton<Coop2PManager>.I.IsHost());
			// The pass code shows as five digits.
			Assert.Equal("12345", EL_Singleton<Coop2PManager>.I.GetPassCodeString());
		});
	}

	// The other member of the co-op room 8 (room DB 4) that the default data's new room and pass code 12345 name: the
	// game's own socket.
	internal static Coop2PWebSocket CoopMember(RaidRelay.Relay relay, long id, long loginTime, Coop2PWebSocket member = null)
	{
		// A caller may pass its own socket, for example a subclass that keeps packets; otherwise a
		// plain one is made.
		member = member ?? new GameObject("Member" + id).AddComponent<Coop2PWebSocket>();
		member.SetMyID(id);
		member.LoginTime = loginTime;
		member.SetDBID(4);
		member.SetRoomID(8);
		// it takes none of the game's packets in: they would go to the game's own co-op manager, as if from its partner
		member.SetWhiteList(new System.Collections.Generic.List<long>());
		member.SetWhiteListEnable(true);
		member.Connect("ws://127.0.0.1:" + relay.Port + "/");
		return member;
	}

	// A packet of the co-op room's other member to the game (its own id and login time in it, not the game's, which a
	// packet takes when it is made).
	internal static void CoopSend(Coop2PWebSocket from, Coop2PModelBase packet, long to)
	{
		// PacketInit stamps the packet with this socket's id and login time, not the game's. So
		// the packet must be made through the sending member's socket.
		from.PacketInit(packet);
		// The packet goes only to the member id given.
		packet.ToID.Add(to);
		from.Send(packet, packet.GetType());
	}

	// A co-op room joined by its pass code: the partner types the host's code on the keypad, the server lets it into
	// the room, the game registers at the relay and, once the host has told it the room's quest, shows the room with
	// that quest as the guest.
	[Fact]
	public void CoopRoomIsJoinedByItsPassCode()
	{
		Play((game, relay) =>
		{
			Coop2PWebSocket host = CoopMember(relay, 1001, 100);
			Assert.True(game.RunUntil(() => relay.Members("4/8").Contains(1001L), 10f), "the host did not register at the relay");
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Multi"));
			Assert.True(game.Tap("Join"));
			// Keys 1 to 5 then OK type the pass code 12345.
			foreach (string key in new[] { "Key1", "Key2", "Key3", "Key4", "Key5", "OK" }) Assert.True(game.Tap(key));
			Assert.True(game.RunUntil(() => relay.Members("4/8").Contains(2002L), 10f), "the game did not come into the host's room");
			Assert.Contains("\"pass\":\"12345\"", game.Server.Requests.Single(r => r.Path == "/twomancellbattle/enterroom").Data);

			// The host tells the guest the room's quest, 2001; only then is the room shown.
			CoopSend(host, new Coop2PQuestInfoModel(2001, 1, -1, "Event Dungeon"), 2002);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Coop2PRoom>() != null, 20f), "the room was not shown");
			Assert.False(EL_Singleton<Coop2PManager>.I.IsHost());
			Assert.Equal(2001, EL_Singleton<GameManager>.I.GetCurrentQuestData().id4StepGen);
		});
	}

	// A pass code that names no room: the server refuses, the game says that the room is not found and goes back to
	// playing alone without meeting anybody at the relay.
	[Fact]
	public void CoopPassCodeOfNoRoomIsRefused()
	{
		Play((game, relay) =>
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Multi"));
			Assert.True(game.Tap("Join"));
			// "9", "9" then OK are sent as the five-digit code "00099".
			foreach (string key in new[] { "Key9", "Key9", "OK" }) Assert.True(game.Tap(key));
			System.Reflection.FieldInfo text = typeof(Dialog).GetField("Text_no_header", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Assert.Equal(GameString.GetString("COOP2P_ERROR_NOT_FOUND_ROOM"), ((SysFontText)text.GetValue(QuestWay.PressDialog(game, null, "OK"))).Text);
			Assert.Contains("\"pass\":\"00099\"", game.Server.Requests.Single(r => r.Path == "/twomancellbattle/enterroom").Data);
			Assert.True(game.RunUntil(() => !EL_Singleton<GameManager>.I.IsCoop2P(), 10f), "the game did not go back to playing alone");
			Assert.Empty(relay.Members("4/8"));
		});
	}

	// The partner's game as the host's battle meets it through the relay: it goes through the same states as the host's
	// (a member goes from the wait for the enemies' death straight to their death), and at each point where the host
	// waits for it, it sends what its game sends there: the end of its counters, of its turn, of its battle.
	static Func<bool> CoopPartnerFollows(Coop2PWebSocket partner, QuizManager quiz)
	{
		// Awake is a start value that cannot be the first state read, so the first state read is
		// always sent.
		QuizManager.State last = QuizManager.State.Awake;
		return () =>
		{
			QuizManager.State state = quiz.GetState();
			// Packets go only when the state changes, so each state is answered once.
			if (state == last) return false;
			last = state;
			// The partner reports EnemyDieSync where the host is at EnemyDieSyncWait, because a
			// member skips that wait.
			CoopSend(partner, new Coop2PQuizStateModel(state == QuizManager.State.Coop2PEnemyDieSyncWait ? QuizManager.State.Coop2PEnemyDieSync : state), 1001);
			if (state == QuizManager.State.Coop2PWaitMemberReflection)
			{
				CoopSend(partner, new Coop2PReflectionSendModel(true), 1001);
				CoopSend(partner, new Coop2PReflectionFinishModel(true), 1001);
			}
			if (state == QuizManager.State.TurnEnd) CoopSend(partner, new Coop2PTurnEndModel(false, 0, 0, EL_Singleton<EnemyManager>.I.enemys, EL_Singleton<Coop2PManager>.I.GenreSelector), 1001);
			if (state == QuizManager.State.Coop2PFinishWait) CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncFinishBattle), 1001);
			// Always false: the caller's own condition decides when the wait ends, and this only
			// answers on the way.
			return false;
		};
	}

	// A turn's answers: the host taps the right answer, the partner answers right too and sends its cards' damage on the
	// enemies (index, enemy id, damage).
	static void CoopAnswer(GameHost game, Coop2PWebSocket partner, params int[][] damages)
	{
		QuestWay.Answer(game, true);
		QuizManager quiz = EL_Singleton<QuizManager>.I;
		// The partner's answer is the correct number of the quiz on screen.
		CoopSend(partner, new Coop2PMemberAnswerModel(UnityEngine.Object.FindObjectOfType<Quiz.Answers4>().correctNumber, quiz.QuizNum, 2f), 1001);
		// Each row is index, enemy id, damage. For example, {1, 2, 200} is 200 on the second
		// enemy.
		CoopSend(partner, new Coop2PMemberAttackModel(damages.Select(d => new Coop2PAttackData { type = 1, attr = 1, index = d[0], enemy_id = d[1], damage = d[2] }).ToList()), 1001);
	}

	// The co-op battle in step with the partner to its result: the room lists the host alone, its start off, until the
	// partner has entered it at the server; the partner comes into the host's room at the relay with its deck, the host
	// tells it the room's quest, the partner's ready arrives through the relay, and the host's start asks the server for
	// the quest's steps with the host's deck; at each point where the quest and the battle wait for the partner, the
	// packet that the partner's game sends lets them go on. The host picks the first genre in its own time. Each turn
	// both answer; the partner's damage comes through the relay and is shown by its attack's effect on the enemy (the
	// host's cards hit the first enemy, the partner the second: 300 - 200), the turn ends for both and the partner
	// chooses the next genre; the second turn's attacks fell both enemies, the battle is won for both, and the result
	// asks the server for the battle's log and shows the co-op result with both members, then the result screen, back
	// to the event area.
	[Fact]
	public void CoopBattleGoesInStepWithThePartnerToItsResult()
	{
		Play((game, relay) =>
		{
			MakeCoopRoom(game);
			// the room lists the host alone until the partner has entered it: the start is off
			Assert.Single(EL_Singleton<Coop2PManager>.I.MemberDataList);
			Assert.Null(Player.FindButton("Start"));

			// the partner's game enters the room by its pass code (its request, as its game sends it) and logs in at the relay
			NetworkRequestManager.GetInstance().RequestCoop2PEnterRoom((result, code, room) => { }, 12345);
			Assert.True(game.RunUntil(() => !NetworkRequestManager.GetInstance().isConnecting(), 10f));
			Coop2PWebSocket partner = CoopMember(relay, 2002, 200);
			// The second roominfo request follows the partner's login.
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/twomancellbattle/roominfo") == 2 && !NetworkRequestManager.GetInstance().isConnecting(), 10f), "the partner's login did not arrive");
			CoopSend(partner, new Coop2PUserInfoModel(Enumerable.Range(0, 5).Select(i => new Coop2PUserCardInfoData { cardName = "card_9_0", cardRare = 1, cardAttr = 1,
				cardSkills = new[] { new Coop2PUserCardSkillInfoDta(), new Coop2PUserCardSkillInfoDta() } }).ToList(), 1), 1001);
			CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncPortalStart), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<Coop2PManager>.I.GetMemberData(2002).syncData.state == Coop2PManager.State.SyncPortalStart, 10f), "the partner's ready did not arrive");

			Assert.True(game.Tap("Start"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.QUEST, 20f), "the battle did not start");
			Assert.Contains("\"qdi\":\"2001\"", game.Server.Requests.Single(r => r.Path == "/dungeon/getstepdeck").Data);
			// twMnClRq 1 marks the step request as the co-op one.
			Assert.Contains("\"twMnClRq\":\"1\"", game.Server.Requests.Single(r => r.Path == "/dungeon/getstepdeck").Data);

			// the partner has started the quest too: the quest goes on to its boss and waits there for the partner
			CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncStartQuest), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<QuestManager>.IsValid() && EL_Singleton<QuestManager>.I.state == QuestManager.STATE_COOP2P_WAIT, 20f), "the quest did not go on to the boss");
			CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncStartBattle), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE && EL_Singleton<QuizManager>.IsValid(), 20f), "the boss's battle did not start");

			// the partner has the battle's data (the host's enemies and quizzes): the battle goes on to its first quiz
			QuizManager quiz = EL_Singleton<QuizManager>.I;
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Coop2PWaitMemberReady, 10f), "the host did not send the battle's data");
			CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncBattleData), 1001);
			// the host takes its time over the first genre (past the turn list's two seconds, when the genre select's time,
			// the status's, starts to run), picks it, and its quiz is put
			QuestWay.GenreSelect(game);
			// Four seconds pass on the genre select, past the turn list's two, so the select's
			// timer runs.
			game.RunUntil(() => false, 4f);
			QuestWay.PickAPanel(game, quiz);

			Func<bool> follows = CoopPartnerFollows(partner, quiz);
			CoopAnswer(game, partner, new[] { 1, 2, 200 });
			Assert.True(game.RunUntil(() => follows() || quiz.GetState() == QuizManager.State.GenreSelect, 40f), "the turn did not end for both");
			// The partner's 200 on the second enemy: 300 - 200 = 100.
			Assert.Equal(100, EL_Singleton<EnemyManager>.I.GetAllEnemy()[1].param.currentHp);
			// GenreSelector 1 means the partner chooses the next genre.
			Assert.Equal(1, EL_Singleton<Coop2PManager>.I.GenreSelector);

			// the partner's genre, the second quiz: the attacks fell both enemies
			CoopSend(partner, new Coop2PGenreSelectModel(0), 1001);
			Assert.True(game.RunUntil(() => follows() || quiz.GetState() == QuizManager.State.Quiz, 20f), "the partner's genre did not put a quiz");
			// The host's 300 fells the first enemy and the partner's 100 takes the second from 100
			// to 0.
			CoopAnswer(game, partner, new[] { 0, 1, 300 }, new[] { 1, 2, 100 });
			Assert.True(game.RunUntil(() => follows() || EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 60f), "the result was not reached");
			Assert.Contains(game.Server.Requests, r => r.Path == "/battlelog");

			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Coop2PResultItem>().Length == 2, 20f), "the co-op result did not show both members");
			Assert.True(game.Tap("Finish"));
			Assert.True(game.Tap("Screen", 20f));
			Assert.True(game.Tap("OK", 30f));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA, 30f), "the event area did not come back");

			// both sockets closed here, so that nothing of this room reaches the next test's
			partner.Close();
			EL_Singleton<Coop2PManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		});
	}

	// The open raid rooms' list: a room's leader card tapped opens the card's status view with its middle and big
	// images (the room list's card names them), and its close goes back to the list.
	[Fact]
	public void RaidRoomListShowsARoomsLeaderCard()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#2"));
			Assert.True(game.Tap("Public"));
			Assert.True(game.Tap("m_leaderCard/Card"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() != null, 20f), "the leader card's status was not shown");
			// The big image is fetched by the card name that the room list gives.
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/card/big/card_9_2.png");
			// Showing the card raises no dialog.
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
			Assert.True(game.Tap("cardstatusview(Clone)/m_DefaultButtonUIMan/Close"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() == null && Player.FindButton("RaidAreaRoomList(Clone)/Update") != null, 20f), "the room list did not come back");
		});
	}

	// The co-op room's shouts: the shout window opens with the room's shouts, and the one picked is shown in a balloon
	// over the player's place in the room, in the string table's words.
	[Fact]
	public void CoopRoomShoutIsShownOverThePlayer()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			MultiplayerTests.MakeCoopRoom(game);
			Assert.True(game.Tap("Shout"));
			Assert.True(game.Tap("Button1"));
			Coop2PShoutObj balloon = null;
			Assert.True(game.RunUntil(() => (balloon = UnityEngine.Object.FindObjectOfType<Coop2PShoutObj>()) != null, 10f), "the shout was not shown");
			// The balloon's parent is the player's place, RoomShout0.
			Assert.Equal("RoomShout0", balloon.transform.parent.name);
			Assert.Equal("よろしくお願いします！", balloon.GetComponentInChildren<exSpriteFont>().text);

			// the room's socket closed here, so that nothing of this room reaches the next test's
			EL_Singleton<Coop2PManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		});
	}
}
