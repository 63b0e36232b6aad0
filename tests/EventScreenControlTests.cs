// Tests of the event screens' own controls: each screen entered from the program's start through the player's taps, the
// requests that its buttons send to the server and the server's data on its screen.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventScreenControlTests
{
	// The event's picture book, from the event area's picture book stage: asked for with the area's id, it shows the
	// server's cards on its first page (the third not collected yet) and counts the collected ones.
	[Fact]
	public void EventPictBookShowsTheServersCards()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("PictBook"));
			Func<int[]> firstPage = () => GameHost.Shown<PictBookCardIcon>().Where(i => i.transform.parent.name == "m_iconCtrlLeft").Take(3).Select(i => i.GetCardID()).ToArray();
			Assert.True(game.RunUntil(() => firstPage().SequenceEqual(new[] { 4, 5, 7 }), 20f), "the book's cards were not shown");

			Assert.Contains("\"areaId\":\"11\"", game.Server.Requests.Single(r => r.Path == "/area-event/get-pict-book").Data);
			GuildEventPictBookWindow book = GameHost.Shown<GuildEventPictBookWindow>().Single();
			Assert.Equal("2", GameHost.Field<exSpriteFont>(book, "m_currentCountFont").text);
			Assert.Equal("3", GameHost.Field<exSpriteFont>(book, "m_allCountFont").text);
		}
	}

	// The vote, from an entry of the contest: the points given go no further than the player's (3: a fourth "more" is
	// refused), the vote confirmed is sent with them, and the entry shows the server's count of the player's votes.
	[Fact]
	public void VoteGivesNoMoreThanThePlayersPoints()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Special"));
			Assert.True(game.Tap("GoVote"));
			Assert.True(game.Tap("ButtonVote"));
			for (int i = 0; i < 4; i++) Assert.True(game.Tap("Plus"));
			Assert.Equal("3", GameHost.Field<exSpriteFont>(GameHost.Shown<VoteDialog>().Single(), "m_EventPointCounter").text);

			Assert.True(game.Tap("VoteDialog(Clone)/Vote"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.Tap("OK"));
			Assert.Contains("\"charaId\":\"1\",\"rankingId\":\"1\",\"usePoint\":\"3\"", game.Server.Requests.Single(r => r.Path == "/contest/vote").Data);
			VoteEntryItem entry = GameHost.Shown<VoteEntryItem>().Single(e => e.IsVoted(1));
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(entry, "m_TotalVotedPoint").text == "5", 20f), "the server's count was not shown");
		}
	}

	// The guild battle event's ranking, from the guild's menu: asked for a day's first page, it lists the server's places
	// by name and score, and the player's own score.
	[Fact]
	public void GuildRankingListsTheServersPlaces()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("Ranking"));
			Assert.True(game.RunUntil(() => GameHost.Shown<GuildEvRankingList>().Length == 3, 20f), "the ranking was not shown");

			Assert.Equal("startOrder=1&pageNo=1&numPerPage=10&rankType=0", game.Server.Requests.Single(r => r.Path == "/pvneventranking/getranking").Query);
			Assert.Equal(new[] { "Helper", "Rival" }, GameHost.Shown<GuildEvRankingList>().Select(row => GameHost.Field<SysFontText>(row, "m_name").Text).Where(name => name != "").OrderBy(name => name));
			Assert.Equal("120", GameHost.Field<exSpriteFont>(GameHost.Field<GuildEvRankingList>(GameHost.Shown<GuildEvRanking>().Single(), "m_playerRank"), "m_myScore").text);
		}
	}

	// The Die event area, from its icon on the world map: the team that the server says the player is with shows its
	// name, and its emblem is put on the area's team board.
	[Fact]
	public void DieEventAreaShowsThePlayersTeamAndEmblem()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#3"));
			Assert.True(game.RunUntil(() => GameHost.Shown<DieEventAreaUI>().Length == 1, 20f), "the team was not shown");

			Assert.Contains("\"a\":\"13\"", game.Server.Requests.Last(r => r.Path == "/dataresponse").Data);
			DieEventAreaUI team = GameHost.Shown<DieEventAreaUI>().Single();
			Assert.Equal("Red Lions", GameHost.Field<SysFontText>(team, "m_teamNameText").Text);
			Texture emblem = ((DieEventAreaManager)EL_Singleton<AreaManager>.I).GetEmblemTexByID(1);
			Assert.NotNull(emblem);
			Assert.Equal(emblem, GameHost.Field<Renderer>(team, "m_emblemRenderer").material.mainTexture);
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/event/dietrich/team/red_emblem.png");
		}
	}

	// The Die event's headquarters, from the Die area's special stage: the server's points of the player (the total, the
	// points to the next reward and that reward) and the team's banner.
	[Fact]
	public void DieEventHeadquartersShowThePlayersPoints()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#3"));
			Assert.True(game.Tap("Special"));
			Func<DieEventHQDialog> hq = () => GameHost.Shown<DieEventHQDialog>().SingleOrDefault();
			Assert.True(game.RunUntil(() => hq() != null && GameHost.Field<exSpriteFont>(hq(), "m_totalPt").text == "1200", 20f), "the player's points were not shown");

			Assert.Equal("300", GameHost.Field<exSpriteFont>(hq(), "m_nextPt").text);
			Assert.Equal("x5", GameHost.Field<exSpriteFont>(hq(), "m_nextRewardText").text);
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/event/dietrich/team/red_banner.png");
			Assert.NotNull(GameHost.Field<Renderer>(hq(), "m_bannerRenderer").material.mainTexture);
		}
	}

	// The Kony event area, from its icon on the world map: its notes list the server's testimonies and evidence; a
	// testimony collected shows its detail, and evidence not found yet tells how to find it.
	[Fact]
	public void KonyEventNotesShowTheServersEvidence()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#4"));
			Assert.True(game.Tap("KonyEvidenceUIButton(Clone)"));
			Assert.True(game.RunUntil(() => GameHost.Shown<KonyEvidenceListTouchableObject>().Length == 2, 20f), "the notes were not listed");
			Assert.Equal(new[] { "A paw print", "The cat's word" }, GameHost.Shown<KonyEvidenceListTouchableObject>().Select(note => note.MyData.cardTitle).OrderBy(title => title));

			Assert.True(game.Tap("Note#1"));
			Assert.True(game.RunUntil(() => GameHost.Shown<KonyEvidenceDetailDialog>().Length == 1, 20f), "the testimony was not shown");
			Assert.Equal("I saw the dog at noon.", GameHost.Field<SysFontText>(GameHost.Shown<KonyEvidenceDetailDialog>().Single(), "m_detailText").Text);
			Assert.True(game.Tap("KonyEvidenceDetailDialog(Clone)/OK"));
			Assert.True(game.Tap("Note#2"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == "Clear Stage 2 to find it."), 20f), "the way to the evidence was not told");
		}
	}

	// The EVE event area, from its icon on the world map: its button asks for the event's list, which shows the leader
	// cards that the area gives (their level) with the commander's word; the cards that the event asks for tell how to
	// get them.
	[Fact]
	public void EveEventListsTheLeaderCardsAndTheCardsItAsksFor()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("EVEEventButton(Clone)"));
			Assert.True(game.RunUntil(() => GameHost.Shown<LCLItem>().Length == 1, 20f), "the leader cards were not listed");

			Assert.Contains(game.Server.Requests, r => r.Path == "/area-event/get-area-event-info");
			Assert.Equal("3", GameHost.Field<exSpriteFont>(GameHost.Shown<LCLItem>().Single(), "m_LvLabel").text);
			Assert.Equal("Choose the leader card's skill.", GameHost.Field<SysFontText>(GameHost.Shown<HoldLIConfirm>().Single(), "m_info").Text);

			Assert.True(game.Tap("Cards"));
			Assert.True(game.Tap("Card"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == "Found in the event's quests."), 20f), "the way to the card was not told");
		}
	}

	// The prize box's draw of many, from its menu: the draw is sent for as many cards as the points and the box allow
	// (2), the result lists both; the box emptied, the menu offers its reset, which the server answers with a new box.
	[Fact]
	public void PrizeBoxDrawOfManyEmptiesTheBoxForItsReset()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#2"));
			Assert.True(game.Tap("PrizeBox"));
			Assert.True(game.Tap("DrawMany"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.Tap("Skip"));
			Assert.True(game.RunUntil(() => GameHost.Shown<GachaResultIcon>().Length == 2, 20f), "the cards drawn were not shown");
			Assert.Contains("\"num\":\"2\"", game.Server.Requests.Single(r => r.Path == "/prize-box/open").Data);
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => GameHost.Shown<PrizeBoxMenu>().Length == 1, 20f), "the menu was not shown");
			PrizeBoxMenu menu = GameHost.Shown<PrizeBoxMenu>().Single();
			Assert.True(game.RunUntil(() => !GameHost.Field<bool>(menu, "isLock"), 20f), "the box's cards were not shown");
			Assert.False(GameHost.Field<EX2D_Button>(menu, "multiButton").gameObject.activeSelf);
			Assert.True(game.Tap("Reset"));
			Assert.True(game.RunUntil(() => EL_Singleton<PrizeBoxManager>.I.prizeBoxData.boxId == 2, 20f), "the new box was not taken");
			Assert.Contains("\"tok\":\"prize-box-token-2\"", game.Server.Requests.Single(r => r.Path == "/prize-box/reset").Data);
		}
	}

	// The raid's open rooms filtered, from the room list's Filter: a tag, a boss (its banner the server's) and its
	// difficulty chosen, back to the list, which is asked for with them and lists the server's rooms of that filter;
	// the list's Update keeps the filter.
	[Fact]
	public void RaidRoomListIsFilteredByTagBossAndDifficultyAndUpdatedSo()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#2"));
			Assert.True(game.Tap("Public"));
			Assert.True(game.Tap("Filter"));
			Assert.True(game.Tap("TagNewComer"));
			Assert.True(game.Tap("Boss"));
			Assert.True(game.Tap("Difficulty"));
			Assert.True(game.Tap("DifficultyItem"));
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/coopraidv2battle/roomlist") == 2 && GameHost.Shown<RaidRoomListItem>().Length == 1, 20f), "the filtered list was not shown");

			Assert.Equal("{\"rqLevel\":\"0\",\"tags\":\"2\",\"grId\":\"1\",\"lblDif\":\"1\",\"isAndSearch\":\"0\"}", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/roomlist").Data);
			Assert.Equal(8, GameHost.Field<RaidRoomListData.RoomListInfo>(GameHost.Shown<RaidRoomListItem>().Single(), "m_data").roomID);

			// the list's Update asks again with the filter kept
			Assert.True(game.Tap("Update"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/coopraidv2battle/roomlist") == 3, 20f), "the list was not asked for again");
			Assert.Contains("\"tags\":\"2\"", game.Server.Requests.Last(r => r.Path == "/coopraidv2battle/roomlist").Data);
		}
	}

	// The EVE event's leader card edited, from its list: the card's pilot speaks, its level and the skill that it has
	// chosen (of the server's skills) show; the leader cards' tab takes the player back to the list.
	[Fact]
	public void EveLeaderCardEditShowsItsChosenSkill()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("EVEEventButton(Clone)"));
			Assert.True(game.Tap("LeaderCards"));
			Assert.True(game.Tap("Edit"));
			HoldLIConfirm hold = GameHost.Shown<HoldLIConfirm>().Single();
			Assert.True(game.RunUntil(() => GameHost.Field<SysFontText>(hold, "m_info").Text == "Ready.", 20f), "the pilot did not speak");
			Assert.Equal("3", GameHost.Field<exSpriteFont>(hold, "m_LvLabel").text);
			LCLItemSKillShort skill = GameHost.Field<LCLItemSKillShort>(GameHost.Field<HorizontalSkillList>(hold, "m_HorizontalSkillList"), "m_MainSkill");
			Assert.Equal("Full Charge", GameHost.Field<SysFontText>(skill, "m_SKillName").Text);
			Assert.True(GameHost.Field<GameObject>(skill, "m_SelectedIcon").activeSelf);

			Assert.True(game.Tap("LeaderCards"));
			Assert.True(game.RunUntil(() => GameHost.Field<SysFontText>(hold, "m_info").Text == "Choose the leader card's skill.", 20f), "the list was not shown again");
		}
	}

	// The guild's PvN point shop, from the guild's menu (its button shown while the server says the shop is open): it
	// asks for the server's shop of the guild's id, an item's icon tells its detail, and the shop closed keeps the
	// points that it gave.
	[Fact]
	public void GuildPvnPointShopOpensTheGuildsShop()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("PvnPointShop"));
			Assert.True(game.RunUntil(() => GameHost.Shown<EventItemShopContainer>().Length == 1, 20f), "the shop was not shown");
			Assert.Contains("\"id\":\"2\"", game.Server.Requests.Single(r => r.Path == "/point-store").Data);
			Assert.True(game.Tap("ItemIcon"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SysFontText>().Any(text => text.Text == "One crystal."), 20f), "the item's detail was not told");
			Assert.True(game.Tap("OK"));

			Assert.True(game.Tap("Close"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetPvnOlyShopPoint() == 300, 20f), "the shop's points were not kept");
		}
	}

	// A raid room entered by its pass code, from the raid's join icon: the five keys typed, the rooms are asked for by
	// that code and the room that the server finds is entered as one by pass code.
	[Fact]
	public void RaidRoomIsEnteredByItsPassCode()
	{
		RaidRelay.Relay relay = new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
		try
		{
			using (GameHost game = GameHost.StartAtWorld(server => server.RelayPort = relay.Port))
			{
				Assert.True(game.Tap("Raid"));
				Assert.True(game.Tap("Icon(Clone)#2"));
				Assert.True(game.Tap("Friend"));
				foreach (string key in new[] { "Key1", "Key2", "Key3", "Key4", "Key5" }) Assert.True(game.Tap(key));
				Assert.True(game.Tap("OK"));
				Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/coopraidv2battle/enterroom"), 20f), "the room was not entered");

				Assert.StartsWith("{\"isPass\":\"1\",\"pass\":\"12345\"", game.Server.Requests.Single(r => r.Path == "/coopraidv2battle/roomlist").Data);
				Assert.Contains("\"ri\":\"7\",\"edn\":\"3\",\"isPass\":\"1\"", game.Server.Requests.Single(r => r.Path == "/coopraidv2battle/enterroom").Data);
			}
		}
		finally
		{
			relay.Stop();
		}
	}

	// The guild ranking's total, from its daily first page: asked for as the total's first page; the daily tapped once
	// the total is shown is asked for again.
	[Fact]
	public void GuildRankingSwitchesBetweenDailyAndTotal()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("Ranking"));
			Func<string[]> asked = () => game.Server.Requests.Where(r => r.Path == "/pvneventranking/getranking").Select(r => r.Query.Substring(r.Query.Length - 10)).ToArray();
			Func<bool> shown = () => GameHost.Shown<GuildEvRanking>().Length == 1 && GameHost.Field<object>(GameHost.Shown<GuildEvRanking>().Single(), "m_state").ToString() == "RUN";
			Assert.True(game.RunUntil(shown, 20f), "the daily ranking was not shown");
			Assert.True(game.Tap("Total"));
			Assert.True(game.RunUntil(() => asked().Length == 2 && shown(), 20f), "the total ranking was not shown");
			Assert.True(game.Tap("Daily"));
			Assert.True(game.RunUntil(() => asked().Length == 3, 20f), "the daily ranking was not asked for again");
			Assert.Equal(new[] { "rankType=0", "rankType=1", "rankType=0" }, asked());
		}
	}

	// Boots the program to the world map as the veteran's device (its longer history, its quests of two modes with sub
	// missions, its raid levels with sub missions).
	static GameHost StartAsVeteran()
	{
		GameHost game = new GameHost(null, "veteran");
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	// The guild battle event's rank history of more than a page: Next asks for the second page and shows its lines,
	// Previous the first again; Back, tapped at once as the README's row does, goes to the guild menu once it has slid in.
	[Fact]
	public void GuildHistoryPagesThroughTheServersRecords()
	{
		using (GameHost game = StartAsVeteran())
		{
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("History"));
			Assert.True(game.Tap("Next"));
			Func<int> lines = () => GameHost.Shown<GuildEventRankHistoryObj>().Length;
			Assert.True(game.RunUntil(() => lines() == 2, 20f), "the second page was not shown");
			Assert.True(game.Tap("Previous"));
			Player.Tap("GuildEventHistory(Clone)/Back");
			Assert.True(game.RunUntil(() => lines() == 10, 20f), "the first page was not shown again");
			Assert.True(game.RunUntil(() => GameHost.Shown<GuildMenu>().Length == 1, 20f), "the guild menu was not shown again");
			Assert.Equal(new[] { "pageNo=1", "pageNo=2", "pageNo=1" }, game.Server.Requests.Where(r => r.Path == "/pvneventranking/gethistory").Select(r => r.Query.Split('&')[0]));
		}
	}

	// An event's quest list with quests of two modes and sub missions: SubMission shows the quests' sub missions (their
	// texts), the mode menu's Hard lists the hard quests.
	[Fact]
	public void EventQuestListShowsSubMissionsAndTheOtherMode()
	{
		using (GameHost game = StartAsVeteran())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("SubMission"));
			Assert.True(game.RunUntil(() => GameHost.Shown<QuestListMenu>().Single().GetDisplaySubMissionMode() == Consts.SUBMISSION_MODE.SUBMISSION_TASK, 20f), "the sub missions were not shown");
			Assert.Contains(GameHost.Shown<SysFontText>(), text => text.Text == "Clear it without a continue");

			Assert.True(game.Tap("Mode"));
			Assert.True(game.Tap("Hard"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SysFontText>().Any(text => text.Text == "Floor 1 (hard)"), 20f), "the hard quests were not listed");
			Assert.Equal(DifficultyMode.Hard, EL_Singleton<GameManager>.I.GetCurrentDifficultyMode());
		}
	}

	// A raid boss's levels with sub missions: SubMission shows each level's sub missions in place of its title.
	[Fact]
	public void RaidLevelListShowsTheLevelsSubMissions()
	{
		using (GameHost game = StartAsVeteran())
		{
			Assert.True(game.Tap("Raid"));
			Assert.True(game.Tap("Icon(Clone)#1"));
			Assert.True(game.Tap("SubMission"));
			RaidAreaLevelButtonNew level = GameHost.Shown<RaidAreaLevelButtonNew>().Single();
			Assert.True(game.RunUntil(() => GameHost.Field<GameObject>(level, "m_SubMissionRoot").activeSelf && !GameHost.Field<GameObject>(level, "m_MainInfoRoot").activeSelf, 20f), "the sub missions were not shown");
			Assert.Equal("Defeat it in 10 turns", GameHost.Field<SysFontText[]>(level, "m_SubMissionTextList")[1].Text);
		}
	}

	// The event portal's quest list of quests with sub missions: each level's line marks its sub missions (their texts
	// set for its tap), with no error dialog.
	[Fact]
	public void EventPortalLevelsShowTheirSubMissions()
	{
		using (GameHost game = StartAsVeteran())
		{
			Assert.True(game.Tap("EventPortal"));
			Assert.True(game.Tap("Start"));
			Func<EventPortalLevelButton> level = () => GameHost.Shown<EventPortalLevelButton>().FirstOrDefault(line => GameHost.Field<SysFontText[]>(line, "subMissionConditionTextList").Any(text => text.Text == "Clear it without a continue"));
			Assert.True(game.RunUntil(() => level() != null, 20f), "the sub missions were not set");
			Assert.True(GameHost.Field<exSprite[]>(level(), "subMissionClearIconList").All(icon => icon.gameObject.activeSelf));
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
		}
	}

	// The events' rules and help pages: the event portal's, the prize box's, the vote's, the tower's,
	// the score event's, the laboratory's, the guild menu's and its PvN point shop's, each opened at the page on the
	// server that its data names and closed back to its screen.
	[Fact]
	public void EventRulesOpenTheirOwnPages()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			System.Collections.Generic.List<string> pages = GameHost.PagesOpened(() =>
			{
				foreach (string tap in new[] {
					"EventPortal", "Rules", "Notification(Clone)/Close", "Back",
					"EventArea#2", "PrizeBox", "Rules", "Notification(Clone)/Close", "Back", "Back",
					"EventArea#1", "Special", "Rules", "Notification(Clone)/Close", "Back",
					"Guild", "Item#3", "Rules", "Notification(Clone)/Close", "Back",
					"EventArea#1", "Guild", "Item#1", "Rules", "Notification(Clone)/Close", "Expansion", "RULE_BUTTON", "Notification(Clone)/Close", "Back",
					"Tournament", "Rules", "Notification(Clone)/Close", "PvnPointShop", "Help", "Notification(Clone)/Close" })
				{
					Assert.True(game.Tap(tap), tap);
				}
				Assert.True(game.RunUntil(() => GameHost.Shown<NotificationManager>().Length == 0, 20f), "the last page was not closed");
			});
			Assert.Equal(new[] { "/news/event_portal_rule", "/news/prize_box_rule", "/news/vote_rule", "/news/tower_rule", "/news/score_event_rule", "/news/laboratory_rule", "/news/guild_battle_rule", "/news/pvn_point_shop_rule" }, pages);
		}
	}

	// The Die event's headquarters' Move: the server's teams listed (the player's own marked, not to move to), closed
	// back to the headquarters, whose rules open its page.
	[Fact]
	public void DieHeadquartersListTheTeamsToMoveTo()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#3"));
			Assert.True(game.Tap("Special"));
			Assert.True(game.Tap("Move"));
			Assert.True(game.RunUntil(() => GameHost.Shown<DieEventMoveItem>().Length == 1, 20f), "the teams were not listed");
			DieEventMoveItem team = GameHost.Shown<DieEventMoveItem>().Single();
			Assert.True(GameHost.Field<GameObject>(team, "m_isNowObject").activeSelf);
			Assert.False(GameHost.Field<EX2D_Button>(team, "m_moveButton").ButtonEnable);

			Assert.True(game.Tap("Close"));
			Assert.True(game.RunUntil(() => GameHost.Shown<DieEventMoveDialog>().Length == 0, 20f), "the teams were not closed");
			Assert.True(game.Tap("Rule"));
			Assert.True(game.RunUntil(() => GameHost.Shown<NotificationManager>().Length == 1, 20f), "the rules were not opened");
		}
	}

	// The Kony event's notes switched to their sketch map: the map shows its corners, tables and members in place of the
	// notes' list, and the same button switches back to the list.
	[Fact]
	public void KonyNotesSwitchToTheSketchMapAndBack()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#4"));
			Assert.True(game.Tap("KonyEvidenceUIButton(Clone)"));
			Assert.True(game.Tap("SketchMap"));
			Assert.True(game.RunUntil(() => EL_Singleton<KonyEvidenceManager>.I.State == KonyEvidenceManager.STATE.SKETCH_MAP, 20f), "the sketch map was not shown");
			Assert.Equal(4 + 1 + 6 + 12, GameHost.Shown<KonySketchMapTouchableObject>().Length);
			Assert.Empty(GameHost.Shown<KonyEvidenceListTouchableObject>());

			Assert.True(game.Tap("SketchMap"));
			Assert.True(game.RunUntil(() => GameHost.Shown<KonyEvidenceListTouchableObject>().Length == 2 && GameHost.Shown<KonySketchMapTouchableObject>().Length == 0, 20f), "the notes were not shown again");
		}
	}

	// A shout in a raid room made from the raid's portal: its balloon says the string table's words for it.
	[Fact]
	public void RaidRoomShoutSaysTheTablesWords()
	{
		RaidRelay.Relay relay = new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
		try
		{
			using (GameHost game = GameHost.StartAtWorld(server => server.RelayPort = relay.Port))
			{
				Assert.True(game.Tap("Raid"));
				Assert.True(game.Tap("Icon(Clone)#1"));
				Assert.True(game.Tap("Level"));
				Assert.True(game.Tap("Yes"));
				Assert.True(game.Tap("Shout"));
				Assert.True(game.Tap("Button2"));
				Assert.True(game.RunUntil(() => GameHost.Shown<RaidShoutObj>().Any(balloon => balloon.GetComponentInChildren<exSpriteFont>().text == "準備OKです！"), 20f), "the shout was not said");
			}
		}
		finally
		{
			relay.Stop();
		}
	}

	// A talk-only quest from the event's quest list: its talks are asked for by the quest's talk ids, its first plays as
	// the quest starts (each line typed out, then a tap) and its last at the quest's clear, which sends the quest's
	// result as a quest finished.
	[Fact]
	public void EventTalkOnlyQuestPlaysItsTalksToTheResult()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("Story"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SysFontText>().Any(text => text.Text == "Tomorrow the tower opens."), 20f), "the first talk was not played");
			Assert.Contains("\"tallkScriptId1\":\"31\",\"tallkScriptId2\":\"0\",\"tallkScriptId3\":\"32\"", game.Server.Requests.Single(r => r.Path == "/dungeon/talkscript").Data);
			Assert.True(game.Tap("Talk"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SysFontText>().Any(text => text.Text == "Rest well tonight."), 30f), "the last talk was not played");
			Assert.False(game.Server.Requests.Any(r => r.Path == "/battlelog"));
			Assert.True(game.Tap("Talk"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT, 20f), "the result was not shown");
			Assert.StartsWith("{\"questfinished\":true", game.Server.Requests.Single(r => r.Path == "/battlelog").Data);
		}
	}

	// A friend's room (the friendroom device's: its pass code, its public button) made public: the dialog's tags (the
	// first one chosen from the start, a second tapped) are sent with the boss's quest, and the dialog closes.
	[Fact]
	public void RaidFriendRoomIsMadePublicWithItsTags()
	{
		RaidRelay.Relay relay = new RaidRelay.Relay() { Log = System.IO.TextWriter.Null }.Start();
		try
		{
			using (GameHost game = new GameHost(server => server.RelayPort = relay.Port, "friendroom"))
			{
				Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
				Assert.True(game.Tap("Raid"));
				Assert.True(game.Tap("Icon(Clone)#1"));
				Assert.True(game.Tap("Level"));
				Assert.True(game.Tap("Yes"));
				Assert.True(game.Tap("Public"));
				Assert.True(game.Tap("TagNewComer"));
				Assert.True(game.Tap("OK"));
				Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/coopraidv2battle/roompublic") && GameHost.Shown<PublicRoomConfirmDialog>().Length == 0, 20f), "the room was not made public");
				Assert.Equal("{\"qid\":\"9001\",\"tags\":\"3\"}", game.Server.Requests.Single(r => r.Path == "/coopraidv2battle/roompublic").Data);
			}
		}
		finally
		{
			relay.Stop();
		}
	}

	static GameManager.SceneState Scene()
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene();
	}

	// From the world map to an event dungeon's quest list, through the first event area's entrance.
	static void OpenEventDungeon(GameHost game, int item)
	{
		Assert.True(game.Tap("EventArea#1"));
		Assert.True(game.Tap("Guild"));
		Assert.True(game.Tap("Item#" + item));
	}

	// The event portal's quest list: the talk-only quest not yet seen has its line; the portal's back closes the list,
	// a second back goes to the world map, with no dialog.
	[Fact]
	public void EventPortalBackClosesTheQuestListThenLeaves()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventPortal"));
			Assert.True(game.Tap("Start"));
			Assert.True(game.RunUntil(() => GameHost.Shown<EventPortalLevelTalkButton>().Length == 1, 20f), "the talk-only quest was not listed");
			Assert.Equal("The night before", GameHost.Field<SysFontText>(GameHost.Shown<EventPortalLevelTalkButton>().Single(), "text_name").Text);

			Assert.True(game.Tap("Back"));
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.WORLD, 20f), "the world map was not shown again");
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
		}
	}

	// An event dungeon's battle retired from its menu: the retire is sent to the event dungeons' log, not finished, and
	// the game goes back to the event's area.
	[Fact]
	public void EventDungeonRetireEndsOnTheEventArea()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Item#1"));
			Assert.True(game.Tap("Helper"));
			Assert.True(game.Tap("GuildEventQuest(Clone)/Yes"));
			QuestWay.GenreSelect(game);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the event's area was not shown again");
			Assert.Contains("\"questfinished\":false", game.Server.Requests.Single(r => r.Path == "/battlelog/dungeon").Data);
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/battlelog");
		}
	}

	// The tower dungeon's battle retired: sent to the event dungeons' log, the game goes back to the tower.
	[Fact]
	public void TowerDungeonRetireEndsOnTheTower()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 3);
			Assert.True(game.Tap("TowerDungeonUI(Clone)/Yes"));
			QuestWay.GenreSelect(game);
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, null, "Yes");
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.TOWER_DUNGEON, 20f), "the tower was not shown again");
			Assert.Contains("\"questfinished\":false", game.Server.Requests.Single(r => r.Path == "/battlelog/dungeon").Data);
		}
	}

	// The event dungeons' lists once the game holds the helpers (the score event's list, asked for first, brought them):
	// the collect event's and the tower's, asked for without the helpers, are still their own: the collect event's
	// banner, the tower's rules page.
	[Fact]
	public void EventListsAskedWithoutTheHelpersAreTheirOwn()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Back"));
			Assert.True(game.Tap("Item#4"));
			Assert.True(game.RunUntil(() => GameHost.Shown<CollectVariousPieceEventBanner>().Length > 0, 20f), "the collect event's banner was not shown");
			Assert.True(game.Tap("Back"));
			Assert.True(game.Tap("Item#3"));
			Assert.Equal(new[] { "/news/tower_rule" }, GameHost.PagesOpened(() => Assert.True(game.Tap("Rules"))));
			Assert.Equal(new[] { "evid=1&reqhelplist=1", "evid=3", "evid=5" }, game.Server.Requests.Where(r => r.Path == "/dungeon/list").Select(r => r.Query));
		}
	}

	// The EVE event's list of leader cards closed: the area's back is shown again and leaves to the world map.
	[Fact]
	public void EveAreaBackLeavesOnceItsListIsClosed()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("EVEEventButton(Clone)"));
			Assert.True(game.RunUntil(() => GameHost.Shown<LCLItem>().Length == 1, 20f), "the leader cards were not listed");
			Assert.True(game.Tap("HoldLIConfirm(Clone)/Close"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<HoldLIConfirm>() == null, 20f), "the list was not closed");

			Assert.True(game.Tap("EVEEventArea(Clone)/Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.WORLD, 20f), "the world map was not shown again");
		}
	}

	// The idol cats' genre button: the genres to choose show the player's (a mark on each chosen); one taken off and the
	// window closed, the genres left are sent as the player's option and kept.
	[Fact]
	public void IdolCats2GenreWindowSendsTheGenresChosen()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 2);
			Assert.True(game.Tap("IdolCats2"));
			Assert.True(game.Tap("genre_btn"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SelectGenre>().Length == 1, 20f), "the genres were not shown");
			Assert.True(game.Tap("SelectGenre(Clone)/Anime"));
			Assert.True(game.Tap("SelectGenre(Clone)/Close"));

			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectGenre>() == null && game.Server.Requests.Any(r => r.Path == "/user/set-option"), 20f), "the genres were not sent");
			Assert.Contains("\"choiceQuizGenre\":\"0,2,3,4,5\"", game.Server.Requests.Single(r => r.Path == "/user/set-option").Data);
			Assert.True(game.RunUntil(() => (EL_Singleton<PlayersStatus>.I.getSelectGenre() & UserStatusData.SELECT_GENRE_BIT.Anime) == 0, 20f), "the genres were not kept");
		}
	}

	// The gallery's own return: from the picture (its title the server's) back to the event's area.
	[Fact]
	public void GalleryReturnGoesBackToTheEventArea()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Gallery"));
			Assert.True(game.RunUntil(() => GameHost.Shown<GalleryKeyVisualTitleWindow>().Any(title => title.Text == "Picture 1"), 20f), "the picture was not shown");

			Assert.True(game.Tap("GallerySceneManager(Clone)/Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the event's area was not shown again");
			Assert.Null(UnityEngine.Object.FindObjectOfType<GallerySceneManager>());
		}
	}

	// An EVE area's quest: beside its deck, the event's leader card of the deck's leader (its level); its edit lists its
	// skills, and the other skill picked is sent for that card and shown.
	[Fact]
	public void EveQuestShowsTheLeaderCardAndSetsItsSkill()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("EventArea#5"));
			Assert.True(game.Tap("Stage"));
			Assert.True(game.Tap("QuestItem"));
			Assert.True(game.Tap("Helper"));
			Assert.True(game.RunUntil(() => GameHost.Shown<LCLItemShort>().Length == 1, 20f), "the leader card was not shown");
			LCLItemShort card = GameHost.Shown<LCLItemShort>().Single();
			Assert.Equal("3", GameHost.Field<exSpriteFont>(card, "m_LvLabel").text);

			Assert.True(game.Tap("LCLItemShort(Clone)/m_SupportObj/Edit"));
			Assert.True(game.Tap("LCLItemSKillShort(Clone)/Skill"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/area-event/set-area-event-data"), 20f), "the skill was not sent");
			Assert.Contains("\"eveId\":\"1\",\"setSkillId\":\"2\"", game.Server.Requests.Single(r => r.Path == "/area-event/set-area-event-data").Data);
			Assert.Equal("Shield", GameHost.Field<SysFontText>(GameHost.Field<LCLItemSKillShort>(card, "m_LCLItemSKillShort"), "m_SKillName").Text);
		}
	}

	// The laboratory's grow-up without the points it needs: its dialog says so (the server's words); its OK gives the
	// laboratory's buttons back.
	[Fact]
	public void ExpansionGrowUpWithoutThePointsSaysSo()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenEventDungeon(game, 1);
			Assert.True(game.Tap("Expansion"));
			Assert.True(game.Tap("GROW_UP_BUTTON_1/Button"));
			Assert.True(game.RunUntil(() => GameHost.Shown<AreaAwakeFacilityImproveResultDialog>().Length == 1, 20f), "the grow-up's dialog was not shown");
			AreaAwakeFacilityImproveResultDialog dialog = GameHost.Shown<AreaAwakeFacilityImproveResultDialog>().Single();
			Assert.Equal("Grow up", GameHost.Field<SysFontText>(dialog, "m_titleText").Text);
			Assert.Equal("Not enough points.", GameHost.Field<SysFontText>(dialog, "m_messageText").Text);

			Assert.True(game.Tap("ButtonOK"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AreaAwakeFacilityImproveResultDialog>() == null, 20f), "the dialog was not closed");
			Assert.True(game.Tap("SKILL_INFO_BUTTON"));
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() != null, 20f), "the laboratory's buttons were not given back");
		}
	}

	// The collector's point shop: an item of 100 with a once-limit of 5, for the 300 points held; the
	// count stops at the 3 that the points pay for (a fourth and fifth "more" refused), and 3 are sent.
	[Fact]
	public void PointShopCountStopsAtWhatThePointsPay()
	{
		using (GameHost game = new GameHost(null, "collector"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("PointShop"));
			Assert.True(game.Tap("Exchange"));
			for (int i = 0; i < 4; i++) Assert.True(game.Tap("Plus"));
			Assert.Equal("300", GameHost.Field<SysFontText>(GameHost.Shown<EventItemCountSelectDialog>().Single(), "m_CurrentTotal").Text);

			Assert.True(game.Tap("Decide"));
			Assert.True(game.Tap("EventShopConfirmDialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/point-store/purchase"), 20f), "the exchange was not sent");
			Assert.StartsWith("{\"id\":\"1\",\"pid\":\"1\",\"num\":\"3\",\"nowPt\":\"300\"", game.Server.Requests.Single(r => r.Path == "/point-store/purchase").Data);
		}
	}

	// The Mareless Reverie area's facility (the mareless device's sixth event area): its button changes to the area's
	// expansion scene, which asks for the facility by the area's id and shows it (the server's points); its back returns
	// to the area.
	[Fact]
	public void MarelessFacilityOpensFromItsAreaAndGoesBack()
	{
		using (GameHost game = new GameHost(null, "mareless"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("EventArea#6"));
			Assert.True(game.Tap("Facility"));
			Assert.True(game.RunUntil(() => GameHost.Shown<MarelessReverieFacilityViewer>().Length == 1, 20f), "the facility was not shown");
			Assert.Equal(GameManager.SceneState.EVENT_AREA_EXPANSION_SCENE, Scene());
			Assert.Equal("{\"areaId\":\"16\"}", game.Server.Requests.Single(r => r.Path == "/area-event/get-area-event-info").Data);
			Assert.Equal("40", GameHost.Shown<exSpriteFont>().Single(f => f.name == "TOTAL_POINT_TEXT").text);

			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA && GameHost.Shown<MarelessReverieEventAreaManager>().Length == 1, 20f), "the area was not shown again");
		}
	}

	// The award's event vote window (which no screen of the program opens: called here) asks for all the images of an
	// event whose series has no art (as a BGM vote's): the event's banner and its series' logo are downloaded and kept.
	[Fact]
	public void AwardEventVoteDownloadsTheBannerAndLogoOfASeriesWithoutArt()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetRawAnswer("/img/contest/entry/bgm_vote.png", System.IO.File.ReadAllBytes(System.IO.Path.Combine(server.DataFolder, "img", "contest", "detail", "kuro.png")))))
		{
			new GameObject("AwardResourceDataManager").AddComponent<AwardResourceDataManager>();
			AwardVoteEventData.EventData vote = new AwardVoteEventData.EventData { BannerImagePath = "bgm_vote" };
			vote.SeriesInfo.Add(new AwardVoteEventData.EventSeriesData { LogoImagePath = "kuro" });
			bool done = false;
			new GameObject("AwardVoteEventWindow").AddComponent<AwardVoteEventWindowControllerBase>().DownloadRequestAllImage(vote, 0, () => done = true);
			Assert.True(game.RunUntil(() => done, 20f), "the images were not downloaded");

			Assert.NotNull(EL_Singleton<AwardResourceDataManager>.I.GetTexture(AwardResourceDataManager.GetBannerPath("bgm_vote")));
			Assert.NotNull(EL_Singleton<AwardResourceDataManager>.I.GetTexture(AwardResourceDataManager.GetLogoPath("kuro")));
		}
	}

	// The award's event vote window (called here) whose window has no banner camera: its cameras are turned off and on
	// again without one.
	[Fact]
	public void AwardEventVoteWithoutBannerCameraTurnsItsCamerasOffAndOn()
	{
		using (GameHost game = new GameHost())
		{
			AwardVoteEventWindowControllerBase window = new GameObject("AwardVoteEventWindow").AddComponent<AwardVoteEventWindowControllerBase>();
			window.SetAllCameraDisable();
			window.SetAllCameraEnable();
			Assert.Null(window.EventBannerCamCtrl);
		}
	}
}
