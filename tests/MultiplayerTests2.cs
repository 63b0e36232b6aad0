// Tests of the multiplayer screens that a tap reaches (issue 31 item 11): each played from the world map through the
// Player's taps against the server stand-in's default data and the WebSocket relay stand-in.
using UnityEngine;
using Xunit;

public class MultiplayerTests2
{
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
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<cardStatusView>() != null, 20f), "the leader card's status was not shown");
			Assert.Contains(game.Server.Requests, r => r.Path == "/img/card/big/card_9_2.png");
			Assert.Null(EL_Singleton<DialogManager>.I.GetDialog());
			Assert.True(game.Tap("cardstatusview(Clone)/m_DefaultButtonUIMan/Close"));
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<cardStatusView>() == null && Player.FindButton("RaidAreaRoomList(Clone)/Update") != null, 20f), "the room list did not come back");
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
			Assert.True(game.RunUntil(() => (balloon = Object.FindObjectOfType<Coop2PShoutObj>()) != null, 10f), "the shout was not shown");
			Assert.Equal("RoomShout0", balloon.transform.parent.name);
			Assert.Equal("よろしくお願いします！", balloon.GetComponentInChildren<exSpriteFont>().text);

			// the room's socket closed here, so that nothing of this room reaches the next test's
			EL_Singleton<Coop2PManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		});
	}
}
