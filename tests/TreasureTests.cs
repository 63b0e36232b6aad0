// Treasure boxes in the quest: the quizzes device's (the data's accounts/quizzes/) QuestItem#18, the
// default quest with a treasure step before its battle, whose box opens with a yes/no quiz (QuizData type 1, the
// answer's first entry the correct button: 1, maru); its reward on the result (the server's answer to its battle log,
// battlelog@stid=18), and its retire to the area's map (QUEST_MAP).
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TreasureTests
{
	// The box's card (its step's value) counts into the quest's drops; the battle log tells the server of the box
	// opened (its step 0, right), and the server's treasure reward (100 money, a card) joins the quest's on the result:
	// 300 + 100 money, and the card marked as the treasure's.
	[Fact]
	public void ATreasureQuizAnsweredRightBringsItsRewardToTheResult()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuestWay.StartQuest(game, "QuestItem#18");
			// ButtonMaru is the treasure quiz's correct answer; it opens the box.
			Assert.True(game.Tap("ButtonMaru", 30f));
			QuizManager quiz = QuestWay.GenreSelect(game);
			// Before the battle the drops hold only the box's card.
			Assert.Equal(new[] { 9 }, EL_Singleton<PlayersStatus>.I.dropCardList);
			// Two correct answers win the battle. The last one ends on the result scene instead of
			// the genre select, so each wait accepts either.
			for (int i = 0; i < 2; i++)
			{
				QuestWay.PickAPanel(game, quiz);
				QuestWay.Answer(game, true);
				Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT || quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			}
			ResultManager result = null;
			// The manager is captured inside the predicate, so the checks below use the instance
			// found.
			Assert.True(game.RunUntil(() => (result = Object.FindObjectOfType<ResultManager>()) != null, 30f));
			// The box's entry: step 0 and r 1 for the right answer. The whole fragment must match,
			// including its order.
			Assert.Contains(@"""TreasureResult"":[{""stpnum"":0,""r"":1}]", game.Server.Requests.Single(r => r.Path == "/battlelog").Data);
			Assert.True(game.RunUntil(() => Player.FindButton("OK") != null, 20f));
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// 300 from the quest plus 100 from the treasure.
			Assert.Equal("400", ((exSpriteFont)typeof(ResultManager).GetField("money", flags).GetValue(result)).text);
			// Single: the treasure's card must be the only reward card.
			RewardCard card = ((RewardCard[])typeof(ResultManager).GetField("card", flags).GetValue(result)).Single();
			Assert.True(card.IsTreasure);
		}
	}

	// The quest started, its treasure quiz's menu, its retire and the yes to the retire's question.
	static void RetireTheTreasureQuiz(GameHost game)
	{
		QuestWay.StartQuest(game, "QuestItem#18");
		Assert.True(game.Tap("YesNoQuiz(Clone)/Menu", 30f));
		Assert.True(game.Tap("Retire"));
		// The dialog is matched by its question text, so only the retire's question takes the yes.
		QuestWay.PressDialog(game, "クエストをリタイアしますか？", "Yes");
	}

	// The treasure quiz's retire: the quest ends on the area's map (QUEST_MAP), its stages shown.
	[Fact]
	public void ATreasureQuizsRetireGoesToTheAreasMap()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			RetireTheTreasureQuiz(game);
			// Both conditions are required: the area loaded and the quest's manager gone, so the
			// quest is left and not still tearing down.
			Assert.True(game.RunUntil(() => Object.FindObjectOfType<AreaManager>() != null && Object.FindObjectOfType<QuestManager>() == null, 20f));
			Assert.Equal(GameManager.SceneState.AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// A second quest in one run: the first quest's treasure quiz retired, the second's answered and
	// its battle won; its battle log holds the treasure's quiz (50) beside its box's result.
	[Fact]
	public void ASecondQuestsTreasureQuizIsInItsBattleLog()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			RetireTheTreasureQuiz(game);
			foreach (string tap in new[] { "QuestItem#18", "Helper", "Yes", "ButtonMaru" })
			{
				// The tap's name is the failure message, naming the step that stalled.
				Assert.True(game.Tap(tap, 30f), tap);
			}
			QuizManager quiz = QuestWay.GenreSelect(game);
			for (int i = 0; i < 2; i++)
			{
				QuestWay.PickAPanel(game, quiz);
				QuestWay.Answer(game, true);
				Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.RESULT || quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			}
			// Last: the second quest's log, since the first quest was retired.
			Assert.Contains(@"{""i"":1001,""z"":50,", game.Server.Requests.Last(r => r.Path == "/battlelog").Data);
		}
	}
}
