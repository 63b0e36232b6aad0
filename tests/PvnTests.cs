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
}
