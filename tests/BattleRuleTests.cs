// Tests of the quest battle's rules (issue 7): the quest started through the player's taps (QuestWay), the default
// data's (its two enemies of 20 HP, four cards and the helper's, four-answer quizzes) or the quizzes device's (the data's
// accounts/quizzes/, the step data below with its quizzes' types and the enemies' QTEs as each quest holds them), then
// the player's answers on the player loop.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
	// Twelve quizzes of four answers, the first answer the correct one.
	static readonly string Quizzes = string.Join(",", Enumerable.Range(1, 12).Select(i =>
		@"{""id"": " + i + @", ""type"": 0, ""genre"": 1, ""timelimit"": 20, ""text"": ""Q" + i + @""", ""answer"": [""a"", ""b"", ""c"", ""d""], ""correctNo"": 0}"));

	// One battle step of two enemies, a deck of four cards of four attributes, the helper's card, a quiz per turn: the
	// quizzes device's quests' (and the step of the tests that give the server a state that no quest offers).
	internal static readonly string Step = @"{
  ""result"": 1,
  ""stid"": 1,
  ""UserStatus"": {""userId"": 1001, ""name"": ""Player"", ""level"": 10, ""action"": 20, ""actionMax"": 30, ""maxCard"": 100, ""nowCard"": 4, ""tutorialId"": 40},
  ""QuestStep"": [
    {""type"": 1, ""Quiz"": [], ""BattleEnemies"": [[
      {""id"": 1, ""cardId"": 9001, ""name"": ""Slime"", ""attr"": 1, ""level"": 1, ""hp"": 5000, ""attack"": 10, ""turn"": 3, ""currentTurn"": 3, ""target"": 2},
      {""id"": 2, ""cardId"": 9002, ""name"": ""Bat"", ""attr"": 2, ""level"": 1, ""hp"": 5000, ""attack"": 10, ""turn"": 3, ""currentTurn"": 3, ""target"": 2}
    ]]}
  ],
  ""UserDeck"": [
    {""id"": ""1"", ""cardId"": 1, ""name"": ""Fire"", ""attr"": 0, ""level"": 1, ""attack"": 100, ""health"": 300, ""deckOrder"": 0},
    {""id"": ""2"", ""cardId"": 2, ""name"": ""Water"", ""attr"": 1, ""level"": 1, ""attack"": 120, ""health"": 300, ""deckOrder"": 1},
    {""id"": ""3"", ""cardId"": 3, ""name"": ""Wind"", ""attr"": 2, ""level"": 1, ""attack"": 140, ""health"": 300, ""deckOrder"": 2},
    {""id"": ""4"", ""cardId"": 4, ""name"": ""Fire2"", ""attr"": 0, ""level"": 1, ""attack"": 160, ""health"": 300, ""deckOrder"": 3}
  ],
  ""HelpUserCard"": {""id"": ""9"", ""cardId"": 9, ""userId"": 2001, ""name"": ""Helper card"", ""attr"": 1, ""level"": 1, ""attack"": 100, ""health"": 300},
  ""HelpUserStatus"": {""userId"": 2001, ""name"": ""Helper"", ""level"": 10},
  ""Quiz"": [" + Quizzes + @"]
}";

	// No answer: the quiz's time runs out on the player loop, and only then is it judged, as incorrect; no card
	// attacks and the enemies keep their HP.
	[Fact]
	public void ATimedOutAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			float start = Time.time;
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 15f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(Time.time - start >= QuizManager.DefaultQuizTime - 0.5f);
			Assert.True(quiz.GetQuizRestTime() <= 0f);
			Assert.DoesNotContain(EL_Singleton<DeckManager>.I.GetCardList(), c => c.state == Card.State.Attack);
			Assert.Equal(new[] { 20, 20 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => (int)e.param.currentHp));
		}
	}

	// A wrong answer is judged at once, as incorrect, with time left.
	[Fact]
	public void AWrongAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost())
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, false);
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(quiz.GetQuizRestTime() > 0f);
		}
	}

	// Four quizzes in the step (the quizzes device's QuestItem#20), the panels' number: the battle asks the server for
	// more (/battlelog/additionalquiz) before its genre select, and goes on to a quiz with what it is given.
	[Fact]
	public void AStepOfFewQuizzesFetchesMoreBeforeItsGenreSelect()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuestWay.PlayToQuiz(game, "QuestItem#20");
			Assert.Contains(game.Server.Requests, r => r.Path == "/battlelog/additionalquiz");
		}
	}
}
