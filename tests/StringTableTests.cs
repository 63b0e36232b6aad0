// The string table's keys that the quest's and the card screen's dialogs ask for, read in the
// dialogs the player meets; GameString answers a key that the table lacks with the key itself.
using System.Linq;
using System.Reflection;
using Xunit;

public class StringTableTests
{
	// The first opening of the card screen (the default data's player has not seen the warehouse yet): the server is
	// told of it (/cardwarehouse/newupdate) and a dialog without a header (its text in Text_no_header) says, from the
	// string table, that the warehouse is open; the player closes it.
	[Fact]
	public void TheCardScreenTellsOfTheWarehouseInTheTablesWords()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.Tap("Card"));
			// The field is private and read by reflection. A dialog with a header does not fill
			// it, so it would not satisfy the wait.
			FieldInfo text = typeof(Dialog).GetField("Text_no_header", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.I.GetDialog() is Dialog d && ((SysFontText)text.GetValue(d)).Text == "カード倉庫が使えるようになりました。", 20f));
			QuestWay.PressDialog(game, null, "OK");
			// Single: the request must go out exactly once, even after the dialog has closed.
			Assert.Single(game.Server.Requests, r => r.Path == "/cardwarehouse/newupdate");
			Assert.Equal(1, EL_Singleton<PlayersStatus>.I.warehouseStatus);
		}
	}
}
