// Tests of the world map's and the out-game's screens that a field of the server's answer opens (issue 53): each run
// from the program's start through the Player's taps on the device whose answer sends the field.
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldAndAccountTests
{
	// An area whose icon the area list names (the areaicon device's first area, "iconAssetName"): the world map's menu
	// shows the asset's icon, whose button takes the player to that area.
	[Fact]
	public void AnAreasOwnIconTakesThePlayerToTheArea()
	{
		using (GameHost game = new GameHost(account: "areaicon"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.Tap("ICON_ON"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.AREA, 20f));
			Assert.Equal(1, EL_Singleton<GameManager>.I.GetCurrentAreaData().id);
		}
	}

	// A new area and the gold dungeon's first opening (the newarea device: its third area new, its gold dungeon's
	// "opAnm"): the world plays each opening with its notice before its menu, which then shows the gold dungeon.
	[Fact]
	public void ANewAreaAndTheGoldDungeonOpenBeforeTheMenu()
	{
		using (GameHost game = new GameHost(account: "newarea"))
		{
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<WorldEvent>() != null, 60f));
			QuestWay.PressDialog(game, string.Format(GameString.GetString("WORLD_EVENT_NEW"), GameString.GetString("AREA_02_0")), "OK");
			QuestWay.PressDialog(game, GameString.GetString("AREA_GOLD_DUNGEON"), "OK");
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<WorldMenu>()?.GetCurrentState() == WorldMenu.STATE.MAIN, 20f));
			Assert.NotNull(Object.FindObjectOfType<WorldGoldDungeonArea>());
		}
	}
}
