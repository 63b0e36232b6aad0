// Tests of the event screens as they open: each screen entered from the world map through the player's taps, its data
// asked of the server stand-in and shown on its screen.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventScreenOpeningTests
{
	// The guild, from the bottom menu's tournament: asked for with the player's area, its menu shows the guild master's
	// message and the score of the guild battle event that the server gives.
	[Fact]
	public void GuildShowsTheServersGuildAndItsEvent()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == "Welcome"), 20f), "the guild master's message was not shown");

			Assert.Equal("a=" + EL_Singleton<PlayersStatus>.I.currentAreaId, game.Server.Requests.Last(r => r.Path == "/guild/info").Query);
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/img/pvn/banner/pvn_ev.png"), 10f));
			GuildMenu menu = UnityEngine.Object.FindObjectOfType<GuildMenu>();
			Assert.Equal("120", ((exSpriteFont)typeof(GuildMenu).GetField("m_dailyScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu)).text);
		}
	}

	// The raid portal, from the bottom menu: the server's raid area and its home icon are kept for the raid area screen.
	[Fact]
	public void RaidPortalKeepsTheServersRaidArea()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE, 20f));

			Assert.Contains("\"isAgain\":\"0\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2/portal").Data);
			Assert.Equal("raid_home", EL_Singleton<GameManager>.I.RaidAreaData.homeIconName);
		}
	}

	// An event area, from its icon on the world map: its stages are asked for with the event area's id, and its special
	// stages (the contest's, the picture book's) stand on its map.
	[Fact]
	public void EventAreaListsItsStages()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.RunUntil(() => EL_Singleton<PlayersStatus>.I.currentAreaId == 11, 20f), "the event area was not entered");

			Assert.Equal(GameManager.SceneState.EVENT_QUEST_AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Contains("\"a\":\"11\"", game.Server.Requests.Last(r => r.Path == "/dataresponse").Data);
			Assert.Equal(new[] { 101, 102, 103 }, EL_Singleton<GameManager>.I.GetStageDataList().Select(s => s.id));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AreaSpecial>() != null && UnityEngine.Object.FindObjectOfType<AreaPictBook>() != null, 20f), "the special stages were not shown");
		}
	}

	// An event dungeon, from the area's event entrance: the window lists the server's event dungeons, a dungeon lists its
	// quests, and a quest picked with a helper is asked for by its id and starts.
	[Fact]
	public void EventDungeonListsItsQuestsAndStartsOne()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GuildEventQuestList>().Length == 4, 20f), "the event dungeons were not listed");
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SysFontText>(), text => text.Text == "Event Dungeon");

			Assert.True(game.Tap("Item#1"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/dungeon/list"), 20f));
			Assert.StartsWith("evid=1", game.Server.Requests.Single(r => r.Path == "/dungeon/list").Query);
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("Helper"));
			Assert.True(game.Tap("GuildEventQuest(Clone)/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.QUEST, 20f), "the quest did not start");
			Assert.Contains("\"qdi\":\"2001\"", game.Server.Requests.Single(r => r.Path == "/dungeon/getstepdeck").Data);
		}
	}

	// The tower dungeon, from the event dungeons' list: it shows the floor the player is on; a floor picked from the
	// tower's floors becomes the one shown, and its challenge asks for that floor's quest.
	[Fact]
	public void TowerDungeonShowsThePlayersFloorAndMovesToAnother()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#3"));
			Assert.True(game.RunUntil(() => EL_Singleton<TowerDungeonManager>.IsValid() && EL_Singleton<TowerDungeonManager>.I.GetScene() == TowerDungeonManager.SCENE.MAIN, 20f), "the tower was not shown");
			Assert.StartsWith("evid=5", game.Server.Requests.Single(r => r.Path == "/dungeon/list").Query);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<exSpriteFont>(), text => text.text == "Floor 1");

			Assert.True(game.Tap("Floors"));
			Assert.True(game.Tap("Floor#2"));
			Assert.Contains("\"evId\":\"5\"", game.Server.Requests.Single(r => r.Path == "/dungeon/get-event-extension").Data);
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<exSpriteFont>().Any(text => text.text == "Floor 2"), 20f), "the floor picked was not shown");
			Assert.True(game.Tap("TowerDungeonUI(Clone)/Yes"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/dungeon/getstepdeck"), 20f));
			Assert.Contains("\"qdi\":\"2002\"", game.Server.Requests.Single(r => r.Path == "/dungeon/getstepdeck").Data);
		}
	}

	// The vote, from the event area's special stage: the contest is asked of the server before the screen changes; its
	// portal shows each ranking's places with the server's counts, and its entry list shows the ranking's entries.
	[Fact]
	public void VoteShowsTheServersContestAndItsEntries()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Special"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<exSpriteFont>().Any(text => text.text == "Tama"), 20f), "the rankings were not shown");

			Assert.Contains("\"i\":\"1001\"", game.Server.Requests.Single(r => r.Path == "/contest/get-info").Data);
			Assert.Equal(new[] { "Cutest", "Bravest" }, EL_Singleton<GameManager>.I.VoteEvData.voteInfoList.Select(v => v.title));
			Func<string, string> points = name => ((exSpriteFont)typeof(VoteRankingItem).GetField("m_pointSpriteFont", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.GetValue(UnityEngine.Object.FindObjectsOfType<VoteRankingItem>().Single(item => item.name == name))).text;
			Assert.True(game.RunUntil(() => points("RankL1") == "10" && points("RankR1") == "8", 20f), "the counts were not shown");

			Assert.True(game.Tap("GoVote"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<VoteEntryItem>() != null, 20f), "the entries were not shown");
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<exSpriteFont>(), text => text.text == "Tama");
		}
	}

	// A contest that the server refuses does not change the scene: the dialog tells of the error (its close ends the game).
	[Fact]
	public void RefusedContestStaysWithTheErrorDialog()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/contest/get-info", "{\"result\":-20000}")))
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Special"));
			string refusal = EL_Singleton<DialogManager>.I.GetNetworkErrorMessage((int)DialogManager.POPUP_KIND.ONLY_CLOSE, -20000);
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f));
			Assert.Equal(refusal, ((SysFontText)typeof(Dialog).GetField("Text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(EL_Singleton<DialogManager>.I.GetDialog())).Text);
			Assert.Equal(GameManager.SceneState.EVENT_QUEST_AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Null(EL_Singleton<GameManager>.I.VoteEvData);
		}
	}

	// Opens the event window's dungeon of that place in the list (its banner shows the dungeon's score event).
	static void OpenEventDungeon(GameHost game, int place)
	{
		Assert.True(game.Tap("EventArea#1"));
		Assert.True(game.Tap("Guild"));
		Assert.True(game.Tap("Item#" + place));
		Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ScoreEventBanner>() != null, 20f), "the score event's banner was not shown");
	}

	// A score event's banner, on the event dungeon's window: the points to the next class, as the server counts them
	// (20 for the next class, 7 now).
	[Fact]
	public void ScoreEventBannerShowsThePointsToTheNextClass()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			ScoreEventBanner banner = UnityEngine.Object.FindObjectOfType<ScoreEventBanner>();
			exSpriteFont next = (exSpriteFont)typeof(ScoreEventBanner).GetField("m_scoreEventNextScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(banner);
			Assert.True(game.RunUntil(() => next.text == "13", 20f), "the points to the next class were not shown");
		}
	}

	// The gallery's banner (designType 4, the eventbanners device's fifth event) of a shop button's image but no shop: the
	// gallery's button shows the gallery's image (16 wide), not the shop button's (answered here as a JPEG 32 wide).
	[Fact]
	public void GalleryBannerWithoutShopShowsTheGallerysImage()
	{
		using (GameHost game = GameHost.StartAtWorld(server =>
		{
			server.SetAnswer("/dungeon/list", System.IO.File.ReadAllText(System.IO.Path.Combine(server.DataFolder, "accounts", "eventbanners", "dungeon", "list@evid=15.json")).Replace("\"pStoreId\": 1", "\"pStoreId\": 0"));
			server.SetRawAnswer("/img/event/questListTop/shop_button.png", new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x08, 0x00, 0x20, 0x01, 0x01, 0x11, 0x00, 0xFF, 0xD9 });
		}, "eventbanners"))
		{
			OpenEventDungeon(game, 5);
			ActScoreEventTop top = EL_Singleton<GameManager>.I.getActScoreEventTop();
			Assert.True(game.RunUntil(() => top.galleryButtonImageTexture != null, 20f), "the gallery's button was not shown");
			Assert.Equal(16, GameHost.Field<GameObject>(UnityEngine.Object.FindObjectOfType<ScoreEventBanner>(), "m_galleryButton").renderer.material.mainTexture.width);
		}
	}

	// The collect event's banner, on its dungeon's window (the event's banner asset): the server's points, the pieces
	// collected and the points to the next reward (2,000 - 1,500), the special pieces that the player holds (the first
	// and the third) and that reward.
	[Fact]
	public void CollectEventBannerShowsThePiecesCollected()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 4);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectVariousPieceEventBanner>() != null, 20f), "the collect event's banner was not shown");

			Transform banner = UnityEngine.Object.FindObjectOfType<CollectVariousPieceEventBanner>().transform;
			Func<string, string> text = name => banner.Find(name).GetComponent<exSpriteFont>().text;
			Assert.Equal("1,500", text("TotalPoint"));
			Assert.Equal("12", text("PieceCount"));
			Assert.Equal("500", text("NextPoint"));
			Assert.Equal("x3", text("RewardItemRoot/RewardText"));
			Assert.Equal(new[] { true, false, true }, new[] { "BluePiece", "PinkPiece", "YellowPiece" }.Select(piece => banner.Find(piece).gameObject.activeSelf));
		}
	}

	// The idol cats event, from its dungeon's banner: the scene asks for the event's extension with the dungeon's id,
	// keeps the server's production and shows its fans, the fans to the next level and each idol's.
	[Fact]
	public void IdolCats2ShowsTheServersProduction()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 2);
			Assert.True(game.Tap("IdolCats2"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == "1,200"), 20f), "the production was not shown");

			Assert.Contains("\"evId\":\"2\"", game.Server.Requests.Single(r => r.Path == "/dungeon/get-event-extension").Data);
			Assert.Equal(1200, EL_Singleton<GameManager>.I.GetIdolCats2Data().nowFan);
			SysFontText[] texts = UnityEngine.Object.FindObjectsOfType<SysFontText>();
			Assert.Contains(texts, text => text.Text == "800");
			Assert.Contains(texts, text => text.Text == "600");
		}
	}

	// The event's expansion scene, from its dungeon's banner: asked for with the dungeon's id, the server's laboratory is
	// built and shows its points.
	[Fact]
	public void ExpansionSceneBuildsTheServersLaboratory()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Expansion"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<GrowUpAvatarSceneController>() != null, 20f), "the laboratory was not built");

			Assert.Contains("\"evId\":\"1\"", game.Server.Requests.Single(r => r.Path == "/dungeon/get-event-extension").Data);
			Assert.Equal(40, EL_Singleton<GameManager>.I.GetEventExpansionSceneData().reloaded2LaboratoryData.currentPoint);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<exSpriteFont>().Any(text => text.text == "40"), 20f), "the points were not shown");
		}
	}

	// The gallery, from the score event's banner: the scene takes the server's pictures and loads the frame, the piece
	// and each picture's key visual.
	[Fact]
	public void GalleryLoadsTheServersPictures()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Gallery"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/img/gallery/keyvisual/kv_1.png"), 20f), "the pictures were not loaded");

			Assert.Equal(new[] { "/gallery", "/img/gallery/keyvisual/kv_1.png", "/img/gallery/ui/frame.png", "/img/gallery/ui/piece.png" },
				game.Server.Requests.Select(r => r.Path).SkipWhile(p => p != "/gallery").OrderBy(p => p, StringComparer.Ordinal));
			Assert.Equal(GameManager.SceneState.GALLERY, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// A quest of the scoreevent device's event dungeon (the quest's item given) played to its result, whose OK leads on to
	// the event's result; then the taps given.
	static void PlayScoreEventQuest(GameHost game, string quest, params string[] then)
	{
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		foreach (string tap in new[] { "EventArea#1", "Guild", "Item#1", quest, "Helper", "GuildEventQuest(Clone)/Yes", "Genre1", "\"A\"", "Screen", "OK" }.Concat(then))
		{
			Assert.True(game.Tap(tap, 60f), tap);
		}
	}

	// The score event's result, after an event dungeon's quest on the scoreevent device (whose battle log answers the
	// event's score data, rsltEventType 7): after the quest's result it shows the server's score and average answer
	// time; the all skip of its rewards, asked and taken, lets its OK leave it for the event's area.
	[Fact]
	public void ScoreEventResultShowsTheScoreAndLeavesToTheArea()
	{
		using (GameHost game = new GameHost(null, "scoreevent"))
		{
			PlayScoreEventQuest(game, "Item#1");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ScoreEventResult>() != null, 20f), "the score event's result was not shown");
			ScoreEventResult result = UnityEngine.Object.FindObjectOfType<ScoreEventResult>();
			Func<string, string> text = field => ((exSpriteFont)typeof(ScoreEventResult).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(result)).text;
			Assert.Equal("1500", text("m_scoreCount"));
			Assert.Equal("2.13", text("m_avgAnswerTime"));

			Assert.True(game.Tap("AllSkip"));
			QuestWay.PressDialog(game, GameString.GetString("SKIP_MENU_STR2"), "Dialog(Clone)/Yes");
			Assert.True(game.Tap("ScoreEventResult(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the result was not left for the event's area");
		}
	}

	// The score event's result without ranks, after the scoreevent device's fourth quest (whose battle log answers the
	// event's score data of rsltEventType 8): it shows the server's next reward beside the total (1000 gold); a tap on the
	// screen skips the part that runs (the score, its two bonuses, the points got, the total), and once all are shown its
	// OK leaves it for the event's area.
	[Fact]
	public void ScoreEventResultWithoutRanksShowsTheNextRewardAndLeavesToTheArea()
	{
		using (GameHost game = new GameHost(null, "scoreevent"))
		{
			PlayScoreEventQuest(game, "Item#4");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ScoreEventResultNoRank>() != null, 20f), "the score event's result without ranks was not shown");
			ScoreEventResultNoRank result = UnityEngine.Object.FindObjectOfType<ScoreEventResultNoRank>();
			exSpriteFont next = (exSpriteFont)typeof(ScoreEventResultNoRank).GetField("m_nextRewardItemCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(result);
			Assert.True(game.RunUntil(() => next.text == "1000", 10f), "the next reward was not shown");

			for (int i = 0; i < 6; i++)
			{
				Assert.True(game.Tap("Skip"));
			}
			Assert.True(game.Tap("ScoreEventResultNoRank(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the result was not left for the event's area");
		}
	}

	// Its Retry, on a quest that may be tried again (the fourth quest's answer has again, and the player's status
	// retryStatus 1, as every other result reads it): once all its parts are shown, the quest is asked again.
	[Fact]
	public void ScoreEventResultWithoutRanksTriesTheQuestAgain()
	{
		using (GameHost game = new GameHost(null, "scoreevent"))
		{
			PlayScoreEventQuest(game, "Item#4", "Skip", "Skip", "Skip", "Skip", "Skip", "Skip", "ScoreEventResultNoRank(Clone)/Retry", "Yes");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE, 20f), "the quest was not tried again");
			Assert.Contains(game.Server.Requests, r => r.Path == "/dungeon/getstepdeck" && r.Data.Contains("\"qdi\":\"2004\"") && r.Data.Contains("\"again\":\"1\""));
		}
	}
}
