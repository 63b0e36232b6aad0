// Treasure boxes in the quest (issue 14 item 5): the default quest with a treasure step before its battle, whose box
// opens with a yes/no quiz (QuizData type 1, the answer's first entry the correct button: 1, maru); its reward on the
// result, and its retire to the area's map (issue 14 item 6's QUEST_MAP).
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TreasureTests
{
	static readonly string Step = File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "quest", "getstepdeck.json")).Replace(@"""QuestStep"": [", @"""QuestStep"": [
  {""type"": 2, ""value"": 9, ""boxt"": 1, ""Quiz"": [{""id"": 50, ""type"": 1, ""genre"": 1, ""timelimit"": 20, ""text"": ""T1"", ""answer"": [""1"", ""2""]}]},");

	// The box's card (its step's value) counts into the quest's drops; the battle log tells the server of the box
	// opened (its step 0, right), and the server's treasure reward (100 money, a card) joins the quest's on the result:
	// 300 + 100 money, and the card marked as the treasure's.
	[Fact]
	public void ATreasureQuizAnsweredRightBringsItsRewardToTheResult()
	{
		string log = File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "battlelog.json")).Replace(@"""BattleResult"": {", @"""BattleResult"": {
    ""TreasureReward"": {""money"": 100, ""card"": [{""id"": 9, ""name"": ""Treasure card"", ""attr"": 1, ""smallImg"": ""card_9_0""}]},");
		using (GameHost game = new GameHost(s => { s.SetAnswer("/quest/getstepdeck", Step); s.SetAnswer("/battlelog", log); }))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			foreach (string tap in QuestWay.Taps)
			{
				Assert.True(game.Tap(tap), tap);
			}
			Assert.True(game.Tap("ButtonMaru", 30f));
			QuizManager quiz = QuestWay.GenreSelect(game);
			Assert.Equal(new[] { 9 }, EL_Singleton<PlayersStatus>.I.dropCardList);
			for (int i = 0; i < 2; i++)
			{
				QuestWay.PickAPanel(game, quiz);
				QuestWay.Answer(game, true);
				Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT || quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			}
			ResultManager result = null;
			Assert.True(game.RunUntil(() => (result = Object.FindObjectOfType<ResultManager>()) != null, 30f));
			Assert.Contains(@"""TreasureResult"":[{""stpnum"":0,""r"":1}]", game.Server.Requests.Single(r => r.Path == "/battlelog").Data);
			Assert.True(game.RunUntil(() => Player.FindButton("OK") != null, 20f));
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			Assert.Equal("400", ((exSpriteFont)typeof(ResultManager).GetField("money", flags).GetValue(result)).text);
			RewardCard card = ((RewardCard[])typeof(ResultManager).GetField("card", flags).GetValue(result)).Single();
			Assert.True(card.IsTreasure);
		}
	}

	// The treasure quiz's menu, its retire and the yes to the retire's question: the quest ends on the area's map (QUEST_MAP), its stages shown.
	[Fact]
	public void ATreasureQuizsRetireGoesToTheAreasMap()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step)))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			foreach (string tap in QuestWay.Taps)
			{
				Assert.True(game.Tap(tap), tap);
			}
			Assert.True(game.Tap("YesNoQuiz(Clone)/Menu", 30f));
			Assert.True(game.Tap("Retire"));
			QuestWay.PressDialog(game, "クエストをリタイアしますか？", "Yes");
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<AreaManager>() != null && Object.FindObjectOfType<QuestManager>() == null, 20f));
			Assert.Equal(GameManager.SceneState.AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}
}
