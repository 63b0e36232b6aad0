// Tests of the PvN (the guild's tournament): entered from the world map's bottom menu through the player's taps.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PvnTests
{
	// The guild menu's tournament matches the player with the server's players; the PvN's start asks for its battle with
	// the deck chosen, lists the player and the players matched, and goes on to the PvN's battle, whose battle manager
	// holds the players matched with the answer times that the server gave.
	[Fact]
	public void PvnMatchesPlayersAndStartsItsBattle()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("GuildMenu(Clone)/obj_button/Tournament"));
			Assert.True(game.Tap("Battle"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<GuildPvNMember>() != null, 20f), "the players matched were not listed");

			Assert.Contains("\"deck\":\"1\"", game.Server.Requests.Last(r => r.Path == "/quest/getpvnstepdeck").Data);
			Assert.Equal(new[] { "Rival A", "Rival B" }, EL_Singleton<GameManager>.I.GetPvnMatchUserDataList().Cast<PvnMatchUserData>().Select(user => user.name));
			Assert.Equal(3, Object.FindObjectsOfType<FriendList>().Length);
			Assert.True(EL_Singleton<GameManager>.I.IsNormalPvn());

			Assert.True(game.Tap("Next"));
			QuestWay.GenreSelect(game);
			Assert.True(EL_Singleton<PvnBattleManager>.IsValid(), "the PvN's battle has no battle manager");
			Assert.Equal(new[] { 3.5f, 5.0f }, Object.FindObjectsOfType<PvnPlayer>().Select(player => player.GetAnswerTime(0, 0)).OrderBy(time => time));
		}
	}

	// The PvN's battle won: the result after it ranks the player, who answered in fewer turns, over the players matched
	// (their turns of the battle counted from the server's answers); its "next" sends the PvN's log (/battlelog/pvn) to
	// the quest's result screen, whose OK opens the PvN's final result, whose OK goes back to the guild.
	[Fact]
	public void PvnBattleEndsInItsResultAndBackInTheGuild()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			foreach (string tap in new[] { "Tournament", "GuildMenu(Clone)/obj_button/Tournament", "Battle", "Yes", "Next" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			QuizManager quiz = QuestWay.GenreSelect(game);
			QuestWay.PickAPanel(game, quiz);
			int answers = QuestResultTests.AnswerUntilBothDie(game, quiz);
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<GuildPvNList>() != null, 30f), "the PvN's result was not shown");
			FieldInfo name = typeof(GuildPvNList).GetField("text_name", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo turn = typeof(GuildPvNList).GetField("text_turn", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(new[] { "Player " + answers, "Rival A 3", "Rival B 3" }, Object.FindObjectsOfType<GuildPvNList>()
				.Select(line => ((SysFontText)name.GetValue(line)).Text + " " + ((SysFontText)turn.GetValue(line)).Text));

			// the player's first place comes in its own effect, which "next" waits for
			PvnResult result = Object.FindObjectOfType<PvnResult>();
			FieldInfo rankIn = typeof(PvnResult).GetField("m_isCompletedRankInEffect", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => (bool)rankIn.GetValue(result), 10f), "the first place's effect did not end");
			Assert.True(game.Tap("PvnResult(Clone)/Next"));
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid() && EL_Singleton<ResultManager>.I.state == ResultManager.STATE_IDLE, 30f), "the quest's result was not shown");
			Assert.True(new JSONObject(game.Server.Requests.Single(r => r.Path == "/battlelog/pvn").Data).GetField("questfinished").b);
			Assert.True(game.Tap("button_root/OK"));
			Assert.True(game.Tap("PvnResultFinal(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.GUILD_MAIN, 30f), "the guild was not shown again");
		}
	}

	// The PvN's battle won while the guild battle event runs (the guildbattle device, whose PvN log is answered with the
	// event's result, evResult): the final result's OK opens the event's result, which counts the points won onto the
	// total and shows the guild's place, and whose OK goes back to the guild.
	[Fact]
	public void PvnEventResultAfterTheFinalResultGoesBackToTheGuild()
	{
		using (GameHost game = new GameHost(account: "guildbattle"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			foreach (string tap in new[] { "Tournament", "GuildMenu(Clone)/obj_button/Tournament", "Battle", "Yes", "Next" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			QuizManager quiz = QuestWay.GenreSelect(game);
			QuestWay.PickAPanel(game, quiz);
			QuestResultTests.AnswerUntilBothDie(game, quiz);
			Assert.True(game.Tap("PvnResult(Clone)/Next", 40f));
			Assert.True(game.Tap("PvnResult(Clone)/Next", 40f));
			Assert.True(game.Tap("button_root/OK", 40f));
			Assert.True(game.Tap("PvnResultFinal(Clone)/OK"));

			Assert.True(game.RunUntil(() => Object.FindObjectOfType<GuildEventResult>() != null, 20f), "the event's result was not shown");
			GuildEventResult result = Object.FindObjectOfType<GuildEventResult>();
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			Assert.True(game.RunUntil(() => typeof(GuildEventResult).GetField("m_state", flags).GetValue(result).ToString() == "STATE_END", 30f), "the event's result did not end");
			Assert.Equal("30 150", ((exSpriteFont)typeof(GuildEventResult).GetField("m_curPointText", flags).GetValue(result)).text + " "
				+ ((exSpriteFont)typeof(GuildEventResult).GetField("m_totalPointText", flags).GetValue(result)).text);
			Assert.True(game.Tap("GuildEventResult(Clone)/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.GUILD_MAIN, 30f), "the guild was not shown again");
		}
	}

	// The PvN Olympic world (the olympic device, whose guild/info has evO2Info) opens in the guild instead of its menu; its
	// team ranking opens on the teams, and a tag of the players' ranking (the daily of the player's team) asks for that
	// ranking and lists its players, after which the ranking takes the next tag (the teams again).
	[Fact]
	public void PvnOlympicRankingListsThePlayersOfATag()
	{
		using (GameHost game = new GameHost(account: "olympic"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("Ranking"));
			PvnOlyRankingMenu ranking = null;
			FieldInfo state = typeof(PvnOlyRankingMenu).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => (ranking = Object.FindObjectOfType<PvnOlyRankingMenu>()) != null && state.GetValue(ranking).ToString() == "RUN", 20f), "the teams were not listed");
			Assert.Equal(3, Object.FindObjectsOfType<PvnOlyHQRankItem>().Length);
			Assert.True(game.Tap("Tag2"));

			FieldInfo name = typeof(GuildEvRankingList).GetField("m_name", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<GuildEvRankingList>().Length == 3, 20f), "the players were not listed");
			Assert.Equal(new[] { "Helper", "Rival" }, Object.FindObjectsOfType<GuildEvRankingList>().Select(line => ((SysFontText)name.GetValue(line)).Text).Where(text => text.Length > 0).OrderBy(text => text));
			Assert.Contains("teamId=1", game.Server.Requests.Last(r => r.Path == "/pvneventranking/getranking").Query);

			// the players' lines in, the ranking takes the next tag: the teams again
			Assert.True(game.RunUntil(() => state.GetValue(ranking).ToString() == "RUN", 20f), "the players' ranking did not end its list");
			Assert.True(game.Tap("Tag1"));
			Assert.True(game.RunUntil(() => typeof(PvnOlyRankingMenu).GetField("m_teamRoot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ranking) is GameObject teams && teams.activeSelf, 20f), "the teams were not shown again");
		}
	}

	// A tag of the Olympic ranking whose answer has no places and neither the event's rank info nor the player's rank
	// (no one of the team has played today): the ranking shows the empty page and takes taps again, its next tag the teams.
	[Fact]
	public void PvnOlympicRankingOfAnEmptyTagTakesTheNextTag()
	{
		using (GameHost game = new GameHost(account: "olympic"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("Ranking"));
			PvnOlyRankingMenu ranking = null;
			FieldInfo state = typeof(PvnOlyRankingMenu).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => (ranking = Object.FindObjectOfType<PvnOlyRankingMenu>()) != null && state.GetValue(ranking).ToString() == "RUN", 20f), "the teams were not listed");
			game.Server.SetAnswer("/pvneventranking/getranking", "{\"result\":1,\"comSt\":0,\"rankings\":[]}");
			Assert.True(game.Tap("Tag2"));

			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/pvneventranking/getranking" && r.Query.Contains("teamId=1")) && state.GetValue(ranking).ToString() == "RUN", 20f), "the empty tag's ranking took no taps");
			Assert.True(game.Tap("Tag1"));
			Assert.True(game.RunUntil(() => typeof(PvnOlyRankingMenu).GetField("m_teamRoot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ranking) is GameObject teams && teams.activeSelf, 20f), "the teams were not shown again");
		}
	}

	// The guild battle event's rank history from the guild menu: a line for each past event that the server lists, with
	// its points and dates (one page of two), back to the guild menu.
	[Fact]
	public void PvnRankHistoryListsThePastEventsAndGoesBack()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("History"));
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<GuildEventRankHistoryObj>().Count(line => line.gameObject.activeSelf) == 2, 20f), "the history was not listed");

			Assert.Contains(game.Server.Requests, r => r.Path == "/pvneventranking/gethistory");
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			GuildEventRankHistoryObj[] lines = Object.FindObjectsOfType<GuildEventRankHistoryObj>().Where(line => line.gameObject.activeSelf).ToArray();
			Assert.Equal(new[] { "120 2026/11/01 - 2026/11/07", "45 2026/10/01 - 2026/10/07" }, lines.Select(line =>
				((exSpriteFont)typeof(GuildEventRankHistoryObj).GetField("m_score", flags).GetValue(line)).text + " " + ((SysFontText)typeof(GuildEventRankHistoryObj).GetField("m_period", flags).GetValue(line)).Text));
			Assert.Equal("1/1", ((SysFontText)typeof(GuildEventRankHistory).GetField("m_pageText", flags).GetValue(Object.FindObjectOfType<GuildEventRankHistory>())).Text);

			Assert.True(game.Tap("GuildEventHistory(Clone)/Back"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<GuildMenu>() != null, 20f), "the guild menu was not shown again");
		}
	}

	// The event portal's high quiz (PvN with the high-quiz mode), from the world map: the portal, asked for with the
	// world's portal (its kind and id), lists its event's quests, and a level with its deck starts its quest (qdi). Its
	// entry lists the player and the rivals that the quest's answer gave (pvnAttack), from the event's assets that the
	// battle's download loaded; after each battle the ranking counts the player's answers and the rivals' turns of that
	// battle from their answers (3 and 3, then 2 and 3 more), the interim result, then the final, and the quest's result
	// goes back to the portal.
	[Fact]
	public void HighQuizFromThePortalRanksItsRivalsToTheEnd()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("EventPortal"));
			Assert.True(game.Tap("Start"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<EventPortalLevelButton>() != null, 20f), "the quest list was not shown");
			string portal = game.Server.Requests.Single(r => r.Path == "/event-portal").Data;
			Assert.Contains("\"type\":\"1\"", portal);
			Assert.Contains("\"id\":\"1\"", portal);
			Assert.Equal("evid=1&reqhelplist=1", game.Server.Requests.Single(r => r.Path == "/dungeon/list").Query);
			Assert.Contains(Object.FindObjectsOfType<SysFontText>(), text => text.Text == "Floor\n1");
			Assert.True(game.Tap("Level"));
			Assert.True(game.Tap("EventPortalDeckChoice(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<HighQuizPvnResult>() != null, 20f), "the high quiz's members were not listed");
			Assert.Contains("\"qdi\":\"2002\"", game.Server.Requests.Single(r => r.Path == "/dungeon/getstepdeck").Data);
			Assert.Equal(GameManager.PVN_EX_MODE.HIGH_QUIZ, EL_Singleton<GameManager>.I.GetPvnExMode());
			Assert.Equal(3, Object.FindObjectsOfType<HighQuizPvnMemberItem>().Length);
			Assert.Equal(new[] { 3.5f, 5.0f }, Object.FindObjectsOfType<PvnPlayer>().Select(player => player.GetAnswerTime(0, 0)).OrderBy(time => time));

			FieldInfo turn = typeof(HighQuizPvnResultItem).GetField("m_turnNum", BindingFlags.NonPublic | BindingFlags.Instance);
			int answers = 0;
			foreach (int[] rivals in new[] { new[] { 3, 3 }, new[] { 5, 6 } })
			{
				Assert.True(game.Tap("HighQuizPvnResult(Clone)/Next"));
				QuizManager quiz = QuestWay.GenreSelect(game);
				QuestWay.PickAPanel(game, quiz);
				answers += QuestResultTests.AnswerUntilBothDie(game, quiz);
				Assert.True(game.RunUntil(() => Object.FindObjectOfType<HighQuizPvnResultItem>() != null, 30f), "the ranking was not shown");
				Assert.Equal(rivals.Concat(new[] { answers }).OrderBy(n => n), Object.FindObjectsOfType<HighQuizPvnResultItem>().Select(line => int.Parse(((exSpriteFont)turn.GetValue(line)).text)));
			}
			Assert.True(game.Tap("HighQuizPvnResult(Clone)/Next"));
			Assert.True(game.RunUntil(() => EL_Singleton<ResultManager>.IsValid() && EL_Singleton<ResultManager>.I.state == ResultManager.STATE_IDLE, 30f), "the quest's result was not shown");
			Assert.True(game.Tap("button_root/OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.EVENT_PORTAL, 30f), "the portal was not shown again");
		}
	}

	// A PvN that the server refuses for want of stamina asks whether to use a crystal; the player's "no" leaves the PvN's
	// entry as it was, its start pressable again, and no battle begun.
	[Fact]
	public void PvnRefusedForStaminaCanBeStartedAgain()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getpvnstepdeck", "{\"result\":1,\"resultu\":-1}")))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
			Assert.True(game.Tap("Tournament"));
			Assert.True(game.Tap("GuildMenu(Clone)/obj_button/Tournament"));
			Assert.True(game.Tap("Battle"));
			Assert.True(game.Tap("Yes"));
			DialogBase dialog = QuestWay.PressDialog(game, null, "No");
			Assert.Equal(string.Format(GameString.GetString("STAGE_ERROR_MP"), 5), ((SysFontText)typeof(Dialog).GetField("Text_no_header", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text);

			Assert.True(game.Tap("Battle"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/quest/getpvnstepdeck") == 2, 20f), "the PvN could not be started again");
			Assert.Equal(GameManager.SceneState.GUILD_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.False(EL_Singleton<GameManager>.I.IsTournament());
		}
	}

	// The defence event's presents answered with the daily reward (2nd place) under the key that the defence rewards
	// read it by: the daily present is read with its place.
	[Fact]
	public void DefencePresentsReadTheDailyReward()
	{
		DefencePresentData presents = new DefencePresentData();
		presents.json2PresentData(new JSONObject("{\"defDayRwd\":{\"order\":2,\"presentAdded\":true,\"bannerImg\":\"defence_daily\"}}"));
		Assert.Equal(2, presents.dailyPresent.rank);
	}
}
