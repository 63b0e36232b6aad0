// Tests of the event parts that the server's answers choose (the event areas' types, the dungeon list's banners, the
// stage window's banner, the area's item shop, the vote's result): each entered from the program's start on the device
// whose answer sends the value, through the player's taps, and the server's data on its part.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EventPartTests
{
	static GameManager.SceneState Scene()
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene();
	}

	// The event areas of evArType 5 and 7 (the eventareas device's sixth and seventh): the Sacred World area is shown
	// and left; the UHG area's map button shows the server's image and opens the facilities' map, asked for by the
	// area's id, whose back returns to the area.
	[Fact]
	public void SacredWorldAndUHGAreasAreShownAndLeft()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "eventareas"))
		{
			Assert.True(game.Tap("EventArea#6"));
			Assert.True(game.RunUntil(() => GameHost.Shown<SacredWorldEventAreaManager>().Length == 1, 20f), "the Sacred World area was not shown");
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(Player.IsWorldShown, 20f), "the world map was not shown again");

			Assert.True(game.Tap("EventArea#7"));
			Assert.True(game.Tap("Map"));
			Assert.True(game.RunUntil(() => GameHost.Shown<AreaAwakeFacilityController>().Length == 1 && game.Server.Requests.Any(r => r.Path == "/area-event/get-area-event-data"), 20f), "the facilities' map was not shown");
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/event/areaEvent/uhg_facility.png");
			Assert.Equal("{\"areaId\":\"18\"}", game.Server.Requests.Single(r => r.Path == "/area-event/get-area-event-data").Data);
			Assert.True(game.Tap("AreaAwakeFacility(Clone)/Back"));
			Assert.True(game.RunUntil(() => GameHost.Shown<AreaAwakeFacilityController>().Length == 0 && GameHost.Shown<UHGEventAreaManager>().Length == 1, 20f), "the area was not shown again");
		}
	}

	// The event's picture book over its quest list (the eventbanners device's third event, qstPictBookEvent): the list
	// shows its quest, the book counts the server's collected cards, and the rewards button opens the rewards page.
	[Fact]
	public void EventPictBookOverTheQuestListOpensTheBookAndItsRewards()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "eventbanners"))
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Item#3"));
			Assert.True(game.RunUntil(() => GameHost.Shown<GuildEventQuestPictBook>().Length == 1 && GameHost.Shown<GuildEventQuestList>().Length == 1, 20f), "the quest list was not shown");

			Assert.True(game.Tap("PictBookButton"));
			Func<GuildEventPictBookWindow> book = () => GameHost.Shown<GuildEventPictBookWindow>().SingleOrDefault();
			Assert.True(game.RunUntil(() => book() != null && GameHost.Field<exSpriteFont>(book(), "m_allCountFont").text == "2", 20f), "the picture book's cards were not counted");
			Assert.Equal("1", GameHost.Field<exSpriteFont>(book(), "m_currentCountFont").text);
			Assert.True(game.Tap("PictBookBackButton"));
			Assert.Equal(new[] { "/news/pictbook_reward" }, GameHost.PagesOpened(() => Assert.True(game.Tap("RewardButton"))));
		}
	}

	// The event dungeons' rewards (the rewards device, its quest's boss a card): their close, pressed while they still
	// open, is let go, and the boss's card, touched once they are open, shows its status.
	[Fact]
	public void RewardsClosePressedWhileTheyOpenLeavesTheirCardToBeShown()
	{
		string rewardsOfBoss = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "accounts", "rewards", "dungeon", "topbannereventdata.json")).Replace("\"bossCard\": {}", "\"bossCard\": {\"a\": 9, \"cardId\": 9, \"rarity\": 3, \"smallImg\": \"card_9_0\", \"middleImg\": \"card_9_1\", \"bigImg\": \"card_9_2\"}");
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/dungeon/topbannereventdata", rewardsOfBoss), "rewards"))
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Guild"));
			Assert.True(game.Tap("Rewards"));
			QuestRewardExplain rewards = null;
			Assert.True(game.RunUntil(() => (rewards = GameHost.Shown<QuestRewardExplain>().SingleOrDefault()) != null, 20f), "the rewards were not shown");

			Player.FindButton("QuestRewardExplain(Clone)/Close").InvokeCallBack();
			Assert.True(game.RunUntil(() => GameHost.Field<bool>(rewards, "boolOnCompSwipeOpenFlag"), 20f), "the rewards did not open");
			rewards.OnButton(-1);
			Assert.True(game.RunUntil(() => GameHost.Shown<cardStatusView>().Length == 1, 20f), "the boss's card was not shown");
		}
	}

	// The stage window's score event banner of evArType 5 (the eventareas device's Sacred World stage): it shows the
	// server's points, the points to the next reward and that reward, and the stage's quest takes a press.
	[Fact]
	public void StageWindowShowsTheScoreEventBannerWithItsReward()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "eventareas"))
		{
			Assert.True(game.Tap("EventArea#6"));
			Assert.True(game.Tap("Stage"));
			Func<ScoreEventBannerWithRewardItem> banner = () => GameHost.Shown<ScoreEventBannerWithRewardItem>().SingleOrDefault();
			Assert.True(game.RunUntil(() => banner() != null && GameHost.Field<exSpriteFont>(banner(), "m_CurrentPoint").text == "120", 20f), "the banner's points were not shown");

			Assert.Equal("80", GameHost.Field<exSpriteFont>(banner(), "m_scoreEventNextScore").text);
			Assert.Equal("x3", GameHost.Field<exSpriteFont>(banner(), "m_rewardText").text);
			Assert.True(game.Tap("QuestItem"));
		}
	}

	// The area's item shop (the eventareas device's Sacred World area, a stage of stageType 6): its icon shows the
	// stage's image beside the area's event entrance, and opens the stage's point shop, asked for by its id.
	[Fact]
	public void AreaItemShopIconOpensTheStagesShop()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "eventareas"))
		{
			Assert.True(game.Tap("EventArea#6"));
			Assert.True(game.RunUntil(() => GameHost.Shown<AreaItemShop>().Length == 1, 20f), "the item shop's icon was not shown");
			Assert.NotNull(GameHost.Shown<AreaItemShop>().Single().m_Icon.renderer.material.mainTexture);
			Assert.Single(GameHost.Shown<AreaGuild>());

			Assert.True(game.Tap("ItemShop"));
			Assert.True(game.RunUntil(() => GameHost.Shown<EventItemShopController>().Length == 1 && game.Server.Requests.Any(r => r.Path == "/point-store"), 20f), "the shop was not shown");
			Assert.Equal("{\"id\":\"1\"}", game.Server.Requests.Single(r => r.Path == "/point-store").Data);
		}
	}

	// The vote's result (the voteresult device, whose contest's status is 2): the two rankings list the server's places
	// by name and votes, and its back returns to the event's area.
	[Fact]
	public void VoteResultShowsTheRankingsAndGoesBack()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "voteresult"))
		{
			Assert.True(game.Tap("EventArea#1"));
			Assert.True(game.Tap("Special"));
			Func<VoteRankingItem[]> places = () => GameHost.Shown<VoteRankingItem>().Where(item => item.HasInfo).OrderBy(item => item.name).ToArray();
			Assert.True(game.RunUntil(() => places().Length == 2, 20f), "the rankings were not shown");

			Assert.Equal(new[] { "Tama", "Kuro" }, places().Select(item => GameHost.Field<exSpriteFont>(item, "m_charNameSpriteFont").text));
			Assert.Equal(new[] { "10", "8" }, places().Select(item => GameHost.Field<exSpriteFont>(item, "m_pointSpriteFont").text));
			Assert.True(game.Tap("Back"));
			Assert.True(game.RunUntil(() => Scene() == GameManager.SceneState.EVENT_QUEST_AREA, 20f), "the event's area was not shown again");
		}
	}
}
