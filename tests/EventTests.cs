// Tests of the event screens: each entered from the world map through the player's taps, its request to the server and
// the server's data on its screen.
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
	// A portal that the server refuses does not change the scene: it asks to retry or give up; retried, it asks again.
	[Fact]
	public void RefusedEventPortalStaysAndShowsTheErrorDialog()
	{
		// Every answer to /event-portal is a refusal, the retried one too.
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/event-portal", "{\"result\":-20000}")))
		{
			Assert.True(game.Tap("EventPortal"));
			// The retry kind of dialog, whose Yes asks again.
			QuestWay.PressDialog(game, EL_Singleton<DialogManager>.I.GetNetworkErrorMessage((int)DialogManager.POPUP_KIND.CLOSE_AND_RETRY, -20000), "Yes");
			// Two requests: the first and the retry. The retry is refused as well, so the scene
			// stays on the world map.
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/event-portal") == 2, 20f));
			Assert.Equal(GameManager.SceneState.WORLD, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// The gold dungeon, from its icon on the world map: its map puts the server's groups that are in view at their places
	// (the second group, at x 500, is past the screen's edge until the map is swiped); a group tapped is asked for by its
	// id and its dialog lists the group's quests with their banners; a quest bought opens the event dungeons' list.
	[Fact]
	public void GoldDungeonGroupOpensItsQuests()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("GoldDungeon"));
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<GoldDungeonMapPoint>().Length > 0, 20f), "the map was not shown");

			Assert.Equal(GameManager.SceneState.GOLD_DUNGEON, EL_Singleton<GameManager>.I.GetCurrentScene());
			// Single: only the first group is in view; the second, at x 500, is not placed until
			// the map is swiped.
			GoldDungeonMapPoint point = Object.FindObjectsOfType<GoldDungeonMapPoint>().Single();
			Assert.Equal(1, point.GroupData.groupID);
			// The point sits at the server's place for the group, x 200 and y 300.
			Assert.Equal(new Vector3(200f, 300f, 0f), point.transform.localPosition);

			Assert.True(game.Tap("Group"));
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<EX2D_Button>().Any(b => b.name == "ProductButton"), 20f), "the group's quests were not listed");
			Assert.Contains("\"ggid\":\"1\"", game.Server.Requests.Single(r => r.Path == "/golddungeon/group-info").Data);
			Assert.Equal("Gold Quest", EL_Singleton<GameManager>.I.GetGoldDungeonGroupInfo().gldPd.Single().eventDungeon.title);
			// The quest's small banner is loaded once its dialog lists it.
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/img/event/banner/small/gd_quest_1.png"), 10f));

			Assert.True(game.Tap("ProductButton"));
			Assert.True(game.Tap("BuyButton"));
			Assert.True(game.Tap("Yes"));
			// Buying opens the same four event dungeons as the area's entrance.
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<GuildEventQuestList>().Length == 4, 20f), "the event dungeons were not listed");
			Assert.Contains("\"gpid\":\"1\"", game.Server.Requests.Single(r => r.Path == "/golddungeon/buy-product").Data);
		}
	}

	// Opens the prize box from the Esterella event area's gacha button.
	static void OpenPrizeBox(GameHost game)
	{
		Assert.True(game.Tap("EventArea#2"));
		Assert.True(game.Tap("PrizeBox"));
		Assert.True(game.RunUntil(() => Object.FindObjectOfType<PrizeBoxMenuListItem>() != null, 20f), "the prize box was not shown");
	}

	// The prize box, from the Esterella event area: asked for with the area's box, its menu shows the server's points and
	// a draw's cost; a draw confirmed is sent with the box's token, the box comes back with the points it left, and the
	// draw's scene skipped shows the card drawn.
	[Fact]
	public void PrizeBoxDrawsFromTheServersBox()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenPrizeBox(game);
			// The area's box has id 1.
			Assert.Contains("\"id\":\"1\"", game.Server.Requests.Single(r => r.Path == "/prize-box").Data);
			// Two menu items, one showing the points held (100pt) and one a draw's cost (10pt).
			Assert.Equal(2, Object.FindObjectsOfType<PrizeBoxMenuListItem>().Length);
			Assert.Contains(Object.FindObjectsOfType<SysFontText>(), text => text.Text == "100pt");
			Assert.Contains(Object.FindObjectsOfType<SysFontText>(), text => text.Text == "10pt");

			Assert.True(game.Tap("Draw"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<PrizeBoxEvent>() != null, 20f), "the draw was not shown");
			string open = game.Server.Requests.Single(r => r.Path == "/prize-box/open").Data;
			Assert.Contains("\"tok\":\"prize-box-token-1\"", open);
			// 100 points less a draw's cost of 10 leaves 90, as the box comes back.
			Assert.Equal(90, EL_Singleton<PrizeBoxManager>.I.prizeBoxData.point);

			Assert.True(game.Tap("Skip"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<PrizeBoxResult>() != null, 20f), "the card drawn was not shown");
			Assert.Contains(Object.FindObjectOfType<PrizeBoxResult>().GetComponentsInChildren<SysFontText>(), text => text.Text == "Prize card A");
		}
	}

	// A draw that the server refuses because the event has ended (-3) says so and goes back to the world map.
	[Fact]
	public void PrizeBoxDrawOfAnEndedEventGoesBackToTheWorld()
	{
		// -3 is the server's result for an event that has ended.
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/prize-box/open", "{\"result\":-3}")))
		{
			OpenPrizeBox(game);
			Assert.True(game.Tap("Draw"));
			Assert.True(game.Tap("Yes"));
			// The message is compared with the game's own string, so a change of its wording does
			// not break the test.
			Assert.True(game.RunUntil(() => Object.FindObjectsOfType<SysFontText>().Any(text => text.Text == GameString.GetString("GACHA_ERROR_EVENT_DATE")), 20f), "the ended event was not told");
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(Player.IsWorldShown, 20f), "the world map was not shown again");
			// The draw's scene is not left behind on the world map.
			Assert.Null(Object.FindObjectOfType<PrizeBoxEvent>());
		}
	}
}
