// Tests of the event screens not run before (wave 2): each screen changed to from the world map as the world's event
// list or the event's banner changes to it (GameManager.ChangeScene), its data asked of the server stand-in and kept
// where the screen reads it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests2
{
	// The bottom menu prefab's buttons (one blank child a BottomMenuManager.ID, as the prefab holds them), which the
	// screens' InvokeBottomMenu indexes.
	static void GiveBottomMenu()
	{
		const string prefab = "Prefabs/BottomMenu/BottomMenu";
		GameObject menu = (GameObject)Resources.Load(prefab);
		menu.AddComponent<BottomMenuManager>().Button = new[] { "Quest", "Tournament", "Card", "Gacha", "Raid", "Shop" }.Select(name =>
		{
			GameObject button = (GameObject)Resources.Load(prefab + "/" + name);
			button.transform.parent = menu.transform;
			button.AddComponent<EX2D_Button>();
			button.AddComponent<exSprite>();
			return button;
		}).ToArray();
	}

	// The world's area list with an event area and an event dungeon (the world's event list), over the default data.
	static string WorldWithEvents()
	{
		return File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "dataresponse@rt=5.json"))
			.Replace("\"eventQuestArea\": []", "\"eventQuestArea\": [{\"id\": 11, \"worldId\": 1, \"name\": \"Event Area\", \"prevArea\": 0, \"state\": 2, \"x\": 200, \"y\": 200, \"bgmId\": 1}]")
			.Replace("\"dungeon\": []", "\"dungeon\": [{\"id\": 5, \"title\": \"Tower\", \"text\": \"\", \"state\": 1, \"eventAreaId\": 11}]");
	}

	// Boots the program to the world map.
	static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null)
	{
		GameHost game = new GameHost(server =>
		{
			server.SetAnswer("/dataresponse?rt=5", WorldWithEvents());
			if (answers != null) answers(server);
		});
		GiveBottomMenu();
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	static bool Shown(GameManager.SceneState scene)
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == scene && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE;
	}

	// The guild: asked for with the player's area, it keeps the guild master and the guild battle event that the server
	// gives, loads the event's banner and opens the guild's menu.
	[Fact]
	public void GuildShowsTheServersGuildAndItsEvent()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.GUILD_MAIN);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.GUILD_MAIN) && EL_Singleton<GuildManager>.IsValid(), 20f));

			Assert.Equal("a=" + EL_Singleton<PlayersStatus>.I.currentAreaId, game.Server.Requests.Last(r => r.Path == "/guild/info").Query);
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/pvn/banner/pvn_ev.png");
			Assert.Equal("Guild Master", manager.GetGuildMasterData().guildMasterName);
			Assert.Equal(120, manager.GetPvnEvData().pt);
		}
	}

	// The raid portal: the server's raid area and its home icon are kept for the raid area screen.
	[Fact]
	public void RaidPortalKeepsTheServersRaidArea()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.RAID_BATTLE);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.RAID_BATTLE), 20f));

			Assert.Contains("\"isAgain\":\"0\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2/portal").Data);
			Assert.Equal("raid_home", manager.RaidAreaData.homeIconName);
			Assert.Equal(16, manager.RaidAreaIconTex[0].width);
		}
	}

	// The tower dungeon, from the world's event list: it lists the event's quests and finds the floor the player is on.
	[Fact]
	public void TowerDungeonFindsThePlayersFloor()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.SetCurrentTowerDungeonData(manager.GetDungeonDataList()[0]);
			manager.ChangeScene(GameManager.SceneState.TOWER_DUNGEON);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.TOWER_DUNGEON) && EL_Singleton<TowerDungeonManager>.IsValid()
				&& EL_Singleton<TowerDungeonManager>.I.GetScene() == TowerDungeonManager.SCENE.INVOKE, 20f), "the quest list was not made");

			Assert.StartsWith("evid=5", game.Server.Requests.Last(r => r.Path == "/dungeon/list").Query);
			TowerDungeonManager tower = EL_Singleton<TowerDungeonManager>.I;
			Assert.Equal(5, tower.GetEventId());
			Assert.Equal(1, tower.GetActScoreEventTopData().towerdungeonData.towerLevel);
			Assert.Equal(2001, tower.GetCurrentQuestData(manager.GetQuestDataList(), tower.GetActScoreEventTopData().towerdungeonData).id);
		}
	}

	// The gallery, from the event's banner: the scene's manager (the script its prefab holds) takes the server's
	// pictures and loads the frame, the piece and each picture's key visual.
	[Fact]
	public void GalleryLoadsTheServersPictures()
	{
		using (GameHost game = StartAtWorld())
		{
			((GameObject)Resources.Load("Prefabs/Gallery/GallerySceneManager")).AddComponent<GallerySceneManager>();
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.GALLERY);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.GALLERY)
				&& game.Server.Requests.Any(r => r.Path == "/img/gallery/keyvisual/kv_1.png"), 20f), "the pictures were not loaded");

			Assert.Equal(new[] { "/gallery", "/img/gallery/keyvisual/kv_1.png", "/img/gallery/ui/frame.png", "/img/gallery/ui/piece.png" },
				game.Server.Requests.Select(r => r.Path).SkipWhile(p => p != "/gallery").OrderBy(p => p, StringComparer.Ordinal));
			Assert.Null(manager.GetGalleryData());
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
		}
	}

	// The event portal past the bottom menu: with the script its prefab holds, the portal loads its map and each
	// event's character and banner, and comes to its main state.
	[Fact]
	public void EventPortalLoadsItsEventsAndOpens()
	{
		using (GameHost game = StartAtWorld())
		{
			((GameObject)Resources.Load("Prefabs/Event/Portal/EventPortalManager")).AddComponent<EventPortalManager>();
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_PORTAL);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.EVENT_PORTAL) && EL_Singleton<EventPortalManager>.IsValid()
				&& EL_Singleton<EventPortalManager>.I.GetScene() == EventPortalManager.SCENE.MAIN, 20f), "the portal did not open");

			Assert.Equal(new[] { "/img/event/portal/event_chara_1.png", "/img/event/portal/event_chara_2.png", "/img/event/portal/event_portal_1.png", "/img/event/portal/event_portal_2.png" },
				game.Server.Requests.Where(r => r.Path.StartsWith("/img/event/portal/")).Select(r => r.Path).OrderBy(p => p, StringComparer.Ordinal));
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
		}
	}

	// The vote, from the event area's special stage: the contest is asked of the server before the screen changes; the
	// vote's manager (the script its prefab holds) opens the portal, which loads each ranking's entries.
	[Fact]
	public void VoteOpensThePortalWithTheServersContest()
	{
		using (GameHost game = StartAtWorld())
		{
			((GameObject)Resources.Load("Prefabs/Event/Vote/VoteMain")).AddComponent<VoteManager>();
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_VOTE);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.EVENT_VOTE)
				&& game.Server.Requests.Any(r => r.Path == "/img/contest/detail/kuro_name.png"), 20f), "the entries were not loaded");

			Assert.Contains("\"i\":\"1001\"", game.Server.Requests.Single(r => r.Path == "/contest/get-info").Data);
			Assert.Equal(new[] { "Cutest", "Bravest" }, manager.VoteEvData.voteInfoList.Select(v => v.title));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<VotePortal>());
		}
	}

	// A contest that the server refuses does not change the scene: the dialog tells of the error.
	[Fact]
	public void RefusedContestStaysWithTheErrorDialog()
	{
		using (GameHost game = StartAtWorld(server => server.SetAnswer("/contest/get-info", "{\"result\":-20000}")))
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_VOTE);
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f));
			Assert.Equal(GameManager.SceneState.WORLD, manager.GetCurrentScene());
			Assert.Null(manager.VoteEvData);
		}
	}

	// The event's expansion scene, from its banner: asked for with the event's id, the server's laboratory is kept and
	// the scene's manager (the script its prefab holds) builds the laboratory's scene for it.
	[Fact]
	public void ExpansionSceneBuildsTheServersLaboratory()
	{
		using (GameHost game = StartAtWorld())
		{
			((GameObject)Resources.Load("Prefabs/Event/Common/EventExpansionSceneManager")).AddComponent<EventExpansionSceneManager>();
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.ChangeScene(GameManager.SceneState.EVENT_EXPANSION_SCENE);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.EVENT_EXPANSION_SCENE) && UnityEngine.Object.FindObjectOfType<Reloaded2ExpansionScene>() != null, 20f));

			Assert.Contains("\"evId\":\"5\"", game.Server.Requests.Single(r => r.Path == "/dungeon/get-event-extension").Data);
			Assert.Equal(40, manager.GetEventExpansionSceneData().reloaded2LaboratoryData.currentPoint);
		}
	}

	// An event area, from the world's event list: its stages are asked for with the event area's id.
	[Fact]
	public void EventAreaListsItsStages()
	{
		using (GameHost game = StartAtWorld())
		{
			GameManager manager = EL_Singleton<GameManager>.I;
			manager.SetNextAreaData((AreaData)manager.GetEventQuestAreaList()[0]);
			manager.ChangeScene(GameManager.SceneState.EVENT_QUEST_AREA);
			Assert.True(game.RunUntil(() => Shown(GameManager.SceneState.EVENT_QUEST_AREA), 20f));

			Assert.Contains("\"a\":\"11\"", game.Server.Requests.Last(r => r.Path == "/dataresponse").Data);
			Assert.Equal(11, EL_Singleton<PlayersStatus>.I.currentAreaId);
			Assert.Equal(new[] { 101 }, manager.GetStageDataList().Select(s => s.id));
		}
	}
}
