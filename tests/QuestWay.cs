// The way from the start into a quest's battle, as the player takes it, for the quest tests and the battle's: the
// world map's area, the area's stage, the stage's quest, a helper, and "yes" under the deck; the program then asks the
// server for the quest's steps (/quest/getstepdeck) and opens the quest and its battle. Then the player's presses in
// the battle: a genre panel, an answer, a dialog's button.
using System.Reflection;
using UnityEngine;
using Xunit;

public static class QuestWay
{
	// the README's taps from the world map to the battle
	public static readonly string[] Taps = { "Area", "Stage", "QuestItem", "Helper", "Yes" };

	/// <summary>
	/// From the start into the stage's quest of that button: the quest asked of the server and started.
	/// </summary>
	public static void StartQuest(GameHost game, string quest = "QuestItem")
	{
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		foreach (string tap in Taps)
		{
			// Only the quest's button is swapped for the one given; the area, stage, helper and
			// yes taps never change.
			Assert.True(game.Tap(tap == "QuestItem" ? quest : tap), tap);
		}
	}

	/// <summary>
	/// From the start to the battle's first genre select (of the stage's quest of that button): the battle's quiz.
	/// </summary>
	public static QuizManager PlayToBattle(GameHost game, string quest = "QuestItem")
	{
		StartQuest(game, quest);
		return GenreSelect(game);
	}

	/// <summary>
	/// The battle's quiz once it is at the genre select.
	/// </summary>
	public static QuizManager GenreSelect(GameHost game)
	{
		// IsValid comes before I, so the wait never reaches a QuizManager that is not yet made.
		Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE && EL_Singleton<QuizManager>.IsValid()
			&& EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.GenreSelect, 60f));
		return EL_Singleton<QuizManager>.I;
	}

	/// <summary>
	/// From the start to the first quiz of the battle: the player picks the first genre panel and its quiz is put.
	/// </summary>
	public static QuizManager PlayToQuiz(GameHost game, string quest = "QuestItem")
	{
		QuizManager quiz = PlayToBattle(game, quest);
		PickAPanel(game, quiz);
		return quiz;
	}

	/// <summary>
	/// The player taps the first genre panel and its quiz is put.
	/// </summary>
	public static void PickAPanel(GameHost game, QuizManager quiz)
	{
		Assert.True(game.Tap("Genre1"));
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 20f));
	}

	/// <summary>
	/// The player taps the correct answer (the one that the answers' shuffle put it on) or another.
	/// </summary>
	public static void Answer(GameHost game, bool correct)
	{
		Quiz.Answers4 answers = Object.FindObjectOfType<Quiz.Answers4>();
		// A wrong answer is the slot after the correct one, wrapping round: correct 3 gives 0, so
		// it never equals the correct one. The slots count from 0 and the buttons from 1: slot 0
		// is "Answer1".
		int no = correct ? answers.correctNumber : (answers.correctNumber + 1) % 4;
		Assert.True(game.Tap("Answer" + (no + 1)));
	}

	/// <summary>
	/// The player taps a button of the dialog that is open once it waits, whose text is the one given (any text: null).
	/// </summary>
	public static DialogBase PressDialog(GameHost game, string text, string button)
	{
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo state = typeof(DialogBase).GetField("state", flags);
		DialogBase dialog = null;
		// state is private to DialogBase and read by reflection; the dialog found by the wait is
		// kept so that the same one is checked after the tap.
		Assert.True(game.RunUntil(() => (dialog = EL_Singleton<DialogManager>.I.GetDialog()) != null && (int)state.GetValue(dialog) == DialogBase.STATE_WAIT, 10f));
		if (text != null)
		{
			Assert.Equal(text, ((SysFontText)typeof(Dialog).GetField("Text", flags).GetValue(dialog)).Text);
		}
		Assert.True(game.Tap(button));
		// Waiting for the dialog to leave its wait keeps the next step from finding the same
		// dialog still open.
		Assert.True(game.RunUntil(() => (int)state.GetValue(dialog) != DialogBase.STATE_WAIT, 5f));
		return dialog;
	}
}
