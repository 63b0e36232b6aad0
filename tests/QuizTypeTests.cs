// The quiz types in the quest battle (issue 14 item 4): the quiz data's type selects the question object
// (QuizManager.CreateQuestionObject, Prefabs/Battle/Quiz/<type>), which takes the player's answer and judges it.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class QuizTypeTests
{
	// BattleRuleTests.Step with its twelve quizzes of the type given, their answers as given.
	static string Step(int type, string answers)
	{
		string quizzes = string.Join(",", Enumerable.Range(1, 12).Select(i =>
			@"{""id"": " + i + @", ""type"": " + type + @", ""genre"": 1, ""timelimit"": 20, ""text"": ""Q" + i + @""", ""answer"": [" + answers + @"], ""correctNo"": 0}"));
		return Regex.Replace(BattleRuleTests.Step, @"(?s)""Quiz"": \[\{.*\]\s*\}\s*$", @"""Quiz"": [" + quizzes + "]}");
	}

	// Each type's question, put on the first panel, and the player's taps on it (NAME>ONTO: a drag): judged correct or
	// incorrect at once. The slide quiz's strip (put wrong) has its first character made, the answer's, dragged onto the
	// line. The judge-group quiz's two choices both go left (their order is shuffled).
	[Theory]
	[InlineData((int)Quiz.Type.MaruBatu, @"""1""", "Answer1", QuizManager.State.Correct)]
	[InlineData((int)Quiz.Type.MaruBatu, @"""1""", "Answer2", QuizManager.State.Incorrect)]
	[InlineData((int)Quiz.Type.LineMatching, @"""A_1"", ""B_2""", "TextButton#1 TextButton#2 TextButton#3 TextButton#4", QuizManager.State.Correct)]
	[InlineData((int)Quiz.Type.LineMatching, @"""A_1"", ""B_2""", "TextButton#1 TextButton#4 TextButton#3 TextButton#2", QuizManager.State.Incorrect)]
	[InlineData((int)Quiz.Type.Slide, @"""AB""", "Slide(Clone)/SlideQuizSlider(Clone)/sliderParent/SlideQuizCharacter(Clone)#1>AnswerLine", QuizManager.State.Correct)]
	[InlineData((int)Quiz.Type.JudgeGroup, @"""Fruit_Animal"", ""L_Apple"", ""L_Pear""", "Choice1>Choice1/ArrowL Choice2>Choice2/ArrowL", QuizManager.State.Correct)]
	[InlineData((int)Quiz.Type.JudgeGroup, @"""Fruit_Animal"", ""L_Apple"", ""L_Pear""", "Choice1>Choice1/ArrowL Choice2>Choice2/ArrowR", QuizManager.State.Incorrect)]
	public void EachQuizTypeIsPutAndJudged(int type, string answers, string tap, QuizManager.State judged)
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step(type, answers))))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			foreach (string name in tap.Split(' '))
			{
				string[] drag = name.Split('>');
				Assert.True(drag.Length == 2 ? game.Drag(drag[0], drag[1]) : game.Tap(name), name);
			}
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(judged, quiz.GetState());
		}
	}

	// The blank-picture quiz (BlankPicture) is a treasure box's (TreasureBoxManager): its picture downloaded from the
	// server (img/picturequiz), four pieces of it on the choices, shuffled; the player taps the piece cut from the blank,
	// and the box's quiz is judged correct: its step's result kept right for the battle log.
	[Fact]
	public void ATreasureBlankPictureQuizWithItsBlanksPieceTappedIsCorrect()
	{
		string step = BattleRuleTests.Step.Replace(@"""QuestStep"": [", @"""QuestStep"": [
  {""type"": 2, ""value"": 9, ""boxt"": 1, ""Quiz"": [{""id"": 50, ""type"": " + (int)Quiz.Type.BlankPicture + @", ""genre"": 1, ""timelimit"": 20, ""text"": ""T1"", ""blankPictureImgName"": ""bp_1""}]},");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			foreach (string tap in QuestWay.Taps)
			{
				Assert.True(game.Tap(tap), tap);
			}
			BlankPictureQuizButton piece = null;
			Assert.True(game.RunUntil(() => (piece = Object.FindObjectsOfType<BlankPictureQuizButton>().SingleOrDefault(b => b.IsCorrect)) != null, 30f));
			Assert.True(game.Tap(piece.name, 10f));
			Assert.True(game.RunUntil(() => EL_Singleton<QuestManager>.I.treasureArrayList.Count > 0, 10f));
			TreasureResultData result = (TreasureResultData)EL_Singleton<QuestManager>.I.treasureArrayList[0];
			Assert.Equal(1, result.result);
			Assert.True(game.Server.Requests.Any(r => r.Path == "/img/picturequiz/bp_1.png"));
		}
	}

	// The spot-picture quiz (SpotPicture, NewSpotPicture): its pictures downloaded from the server (img/spotquiz), the
	// question naming one of four answers, whose colour marks its quarter of the answer picture (red, blue below; green,
	// magenta above); the player touches the picture in the named quarter, or in the next one, and it is judged at once.
	[Theory]
	[InlineData((int)Quiz.Type.SpotPicture, true, QuizManager.State.Correct)]
	[InlineData((int)Quiz.Type.NewSpotPicture, false, QuizManager.State.Incorrect)]
	public void ASpotPictureQuizIsJudgedByTheColourUnderTheTouch(int type, bool named, QuizManager.State judged)
	{
		string[] answers = { "Red", "Blue", "Green", "Magenta" };
		string step = Step(type, @"""Red"", ""Blue"", ""Green"", ""Magenta""").Replace(@"""text"": ""Q", @"""spotPictureQuizImgName"": ""sp_1_q"", ""spotPictureAnswerImgName"": ""sp_1_a"", ""text"": ""Tap ## Q");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			int spot = (System.Array.FindIndex(answers, a => quiz.currentQuiz.text.StartsWith("Tap " + a + " ")) + (named ? 0 : 1)) % 4;
			Camera camera = EL_Singleton<GameManager>.I.UICamera;
			Vector3 leftBottom = camera.WorldToScreenPoint(Object.FindObjectsOfType<Transform>().Single(t => t.name == "m_locatorLeftBottom").position);
			Vector3 rightTop = camera.WorldToScreenPoint(Object.FindObjectsOfType<Transform>().Single(t => t.name == "m_locatorRightTop").position);
			UnityEngine.StandIn.Host.MousePosition = new Vector3(Mathf.Lerp(leftBottom.x, rightTop.x, spot % 2 == 0 ? 0.25f : 0.75f), Mathf.Lerp(leftBottom.y, rightTop.y, spot < 2 ? 0.25f : 0.75f), 0f);
			Assert.True(game.Tap("Picture"));
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(judged, quiz.GetState());
			Assert.True(game.Server.Requests.Any(r => r.Path == "/img/spotquiz/sp_1_a.png"));
		}
	}

	// The fill-the-blank characters quiz (ChangeChara): the word ABCD loses two characters, which stand among eight to
	// tap (the others WXYZ); the player taps the lost ones, blank by blank, and the quiz is judged correct.
	[Fact]
	public void AChangeCharaQuizFilledWithTheLostCharactersIsCorrect()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step((int)Quiz.Type.ChangeChara, @"""ABCD"", ""WXYZ"""))))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			SelectionChara[] charas = Object.FindObjectsOfType<SelectionChara>();
			foreach (TargetChara blank in Object.FindObjectsOfType<TargetChara>().Where(t => t.GetBlank()).OrderBy(t => t.GetMyPosition()).ToArray())
			{
				SelectionChara chara = charas.Single(c => c.GetCorrect() && c.GetOriginPosition() == blank.GetMyPosition());
				Assert.True(game.Tap("SelectionChara(Clone)/Chara#" + (chara.GetId() + 1)));
			}
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Correct, quiz.GetState());
		}
	}
	// The trace-the-characters quiz (TraceChara): the word AB's characters stand side by side among nine, A marked; the
	// player taps B, which traces the word from A to it, and the quiz is judged correct.
	[Fact]
	public void ATraceCharaQuizTracedToItsLastCharacterIsCorrect()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step((int)Quiz.Type.TraceChara, @"""AB"", ""WXYZ"""))))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			TraceCharaButton last = Object.FindObjectsOfType<TraceCharaButton>().Single(b => b.IsCorrectChara && b.StringIndex == 1);
			Assert.True(game.Tap("TraceCharaButton(Clone)#" + (last.Id + 1)));
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Correct, quiz.GetState());
		}
	}
	// The quiz of several answers to pick (QSMultiAnswers): six answers, the first two correct, shuffled over the six
	// buttons; the player picks the two that hold them, and the quiz is judged correct.
	[Fact]
	public void AMultiAnswersQuizWithItsCorrectAnswersPickedIsCorrect()
	{
		string step = Step((int)Quiz.Type.QSMultiAnswers, @"""a""").Replace(@"""answer"": [""a""]", @"""answer"": [""a""], ""maAnswer"": [""a"", ""b"", ""c"", ""d"", ""e"", ""f""], ""maCorrect"": [0, 1]");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QSMultiAnswersItem[] correct = Object.FindObjectsOfType<QSMultiAnswersItem>().Where(i => i.isCorrect).ToArray();
			Assert.Equal(2, correct.Length);
			foreach (QSMultiAnswersItem item in correct)
			{
				Assert.True(game.Tap("m_itemParent/" + item.name));
			}
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Correct, quiz.GetState());
		}
	}
	// The enemy's QTE (SingleQteInfo, flag Turn 1 on the first enemy): at the first turn's end its quiz (a minute to
	// answer) is put in its own window, in its type's question, and judged at the player's tap: the correct answer's
	// counter, 700 of fire, hits each enemy by its attribute (half on water, 1.5 times on wind); a wrong answer's attack,
	// 120, hits each card.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnEnemysQTEIsPutAndJudged(bool correct)
	{
		string qte = @"""SingleQteInfo"": [{""a"": 1, ""b"": ""1,1,0"", ""c"": 120, ""i"": 700, ""m"": 0, ""g"": {""id"": 99, ""type"": 0, ""genre"": 1, ""timelimit"": 60, ""text"": ""QTE"", ""answer"": [""a"", ""b"", ""c"", ""d""]}}], ""BattleEnemies""";
		string step = Step((int)Quiz.Type.Answers4, @"""a"", ""b"", ""c"", ""d""").Replace(@"""BattleEnemies""", qte);
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.SpQuiz, 30f));
			int[] enemyHps = SpecialSkillTests.EnemyHp();
			Quiz.Answers4 answers = Object.FindObjectOfType<SpQuizUI>().GetComponentInChildren<Quiz.Answers4>();
			int no = correct ? answers.correctNumber : (answers.correctNumber + 1) % 4;
			Assert.True(game.Tap("m_quizLocator/Answers4(Clone)/Answer" + (no + 1)));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(correct ? new[] { enemyHps[0] - 350, enemyHps[1] - 1050 } : enemyHps, SpecialSkillTests.EnemyHp());
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList(), c => Assert.Equal(correct ? 300 : 180, c.GetHP()));
		}
	}
	// BattleRuleTests.Step with its quizzes SingleQTE panels of QTE number 1 and the step's SingleQteInfo of flag
	// SelectPanel: its counter 700 of fire, its wrong answer's attack 120, the fields given (its quiz, the counter's cap).
	static string SingleQTEPanelStep(string qte)
	{
		return Step((int)Quiz.Type.SingleQTE, @"""a"", ""b"", ""c"", ""d""").Replace(@"""correctNo"": 0}", @"""correctNo"": 0, ""qteNo"": 1}")
			.Replace(@"""BattleEnemies""", @"""SingleQteInfo"": [{""a"": 3, ""b"": 1, ""c"": 120, ""i"": 700, ""m"": 0, " + qte + @"}], ""BattleEnemies""");
	}

	// The SingleQTE panel (its QTE number 1, the step's SingleQteInfo of flag SelectPanel): picked and answered, it sets
	// off its QTE at the turn's end, of the timing kind (its quiz's genre); with no QTE effect to time the tap against
	// (an asset of the battle's downloads) the code counts it hit, and the counter, 700 of fire, hits each enemy by its
	// attribute.
	[Fact]
	public void ASingleQTEPanelSetsOffItsQTE()
	{
		string step = SingleQTEPanelStep(@"""g"": {""id"": 99, ""type"": 0, ""genre"": 202, ""timelimit"": 60, ""text"": ""QTE"", ""answer"": [""a""]}");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.InitSingleQTE, 30f));
			int[] enemyHps = SpecialSkillTests.EnemyHp();
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(new[] { enemyHps[0] - 350, enemyHps[1] - 1050 }, SpecialSkillTests.EnemyHp());
		}
	}
	// The SingleQTE panel's count-up QTE (its quiz's genre CountUp: PanelQTE's count-up quiz): its four numbered panels
	// tapped from the least up within the first quarter of its minute (its time bar's stage 4 of 4), its counter, 700
	// times the stage times the damage rate, 0.5, 1400 of fire, hits each enemy by its attribute (half on water, 1.5
	// times on wind).
	[Fact]
	public void ASingleQTEPanelsCountUpIsJudgedByItsPanelsTappedInOrder()
	{
		string step = SingleQTEPanelStep(@"""k"": 5000, ""g"": {""id"": 99, ""type"": 0, ""genre"": 201, ""subGenre"": 1, ""timelimit"": 60, ""text"": ""QTE"", ""min"": 1, ""max"": 100, ""span"": 10, ""panelCount"": 4, ""damageRate"": 0.5}");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, true);
			CountUpElementBase[] panels = null;
			Assert.True(game.RunUntil(() => (panels = Object.FindObjectsOfType<CountUpElementBase>()).Length == 4, 30f));
			int[] enemyHps = SpecialSkillTests.EnemyHp();
			foreach (CountUpElementBase panel in panels.OrderBy(p => p.GetValue()))
			{
				Assert.True(game.Tap(panel.name), panel.name);
			}
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(new[] { enemyHps[0] - 700, enemyHps[1] - 2100 }, SpecialSkillTests.EnemyHp());
		}
	}
	// The SingleQTE panel's right-brain QTE (its quiz's genre RightBrain, PanelQTE's right-brain quiz): four numbers dealt
	// again after each answer, the greatest right; tapped right, right, wrong (a combo's one off), right, its combo of 2
	// when its time is up sets the counter, 700 times the combo, 1400 of fire, on each enemy by its attribute (half on
	// water, 1.5 times on wind).
	[Fact]
	public void ASingleQTEPanelsRightBrainCountsItsCombo()
	{
		string step = SingleQTEPanelStep(@"""k"": 5000, ""g"": {""id"": 99, ""type"": 0, ""genre"": 200, ""subGenre"": 1, ""timelimit"": 20, ""text"": ""QTE"", ""min"": 1, ""max"": 100, ""span"": 10}");
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", step)))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.InitSingleQTE, 30f));
			int[] enemyHps = SpecialSkillTests.EnemyHp();
			Quiz.RightBrainAnswerButton[] answers = null;
			foreach (bool right in new[] { true, true, false, true })
			{
				Assert.True(game.RunUntil(() => (answers = Object.FindObjectsOfType<Quiz.RightBrainAnswerButton>()).All(a => a.IsEnabledButton) && answers.Any(a => a.IsCollect), 10f));
				Assert.True(game.Tap("Grid/" + answers.First(a => a.IsCollect == right).name));
			}
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.Equal(new[] { enemyHps[0] - 700, enemyHps[1] - 2100 }, SpecialSkillTests.EnemyHp());
		}
	}
}
