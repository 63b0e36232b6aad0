// The quiz types in the quest battle: the quiz data's type selects the question object
// (QuizManager.CreateQuestionObject, Prefabs/Battle/Quiz/<type>), which takes the player's answer and judges it. The
// quizzes device (the data's accounts/quizzes/) offers a quest of each, in the order of the README's rows: its stage's
// QuestItem#1 MaruBatu, #2 NewMaruBatu, #3 Multi, #4 Sort, #5 Slide, #6 ChangeChara, #7 QSMultiAnswers, #8 LineMatching,
// #9 JudgeGroup, #10 TraceChara, #11 an enemy's QTE, #12-14 the SingleQTE panel's timing, count-up and right-brain QTEs,
// #15 a treasure's BlankPicture, #16 SpotPicture, #17 NewSpotPicture: BattleRuleTests.Step with its twelve quizzes of
// that type.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuizTypeTests
{
	// Each type's question, put on the first panel, and the player's taps on it (NAME>ONTO: a drag): judged correct or
	// incorrect at once. The four-answer types' first answer ("a") is the correct one, wherever the shuffle put it. The
	// slide quiz's strip (put wrong) has its first character made, the answer's, dragged onto the line. The judge-group
	// quiz's two choices both go left (their order is shuffled). As the README's rows, the taps follow the genre panel's at
	// once: the Player answers when the quiz has opened.
	[Theory]
	[InlineData("QuestItem#1", "Answer1", QuizManager.State.Correct)]
	[InlineData("QuestItem#2", "Answer2", QuizManager.State.Incorrect)]
	[InlineData("QuestItem#3", "\"a\"", QuizManager.State.Correct)]
	[InlineData("QuestItem#4", "\"a\"", QuizManager.State.Correct)]
	[InlineData("QuestItem#5", "Slide(Clone)/SlideQuizSlider(Clone)/sliderParent/SlideQuizCharacter(Clone)#1>AnswerLine", QuizManager.State.Correct)]
	[InlineData("QuestItem#8", "TextButton#1 TextButton#2 TextButton#3 TextButton#4", QuizManager.State.Correct)]
	[InlineData("QuestItem#8", "TextButton#1 TextButton#4 TextButton#3 TextButton#2", QuizManager.State.Incorrect)]
	[InlineData("QuestItem#9", "Choice1>Choice1/ArrowL Choice2>Choice2/ArrowL", QuizManager.State.Correct)]
	[InlineData("QuestItem#9", "Choice1>Choice1/ArrowL Choice2>Choice2/ArrowR", QuizManager.State.Incorrect)]
	public void EachQuizTypeIsPutAndJudged(string quest, string tap, QuizManager.State judged)
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToBattle(game, quest);
			Assert.True(game.Tap("Genre1"));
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuestWay.StartQuest(game, "QuestItem#15");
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
	// magenta above); the player touches the picture (its corners 400 by 300 apart) in the named quarter, or in the next
	// one, and it is judged at once.
	[Theory]
	[InlineData("QuestItem#16", true, QuizManager.State.Correct)]
	[InlineData("QuestItem#17", false, QuizManager.State.Incorrect)]
	public void ASpotPictureQuizIsJudgedByTheColourUnderTheTouch(string quest, bool named, QuizManager.State judged)
	{
		string[] answers = { "Red", "Blue", "Green", "Magenta" };
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, quest);
			int spot = (System.Array.FindIndex(answers, a => quiz.currentQuiz.text.StartsWith("Tap " + a + " ")) + (named ? 0 : 1)) % 4;
			Assert.True(game.Tap("Picture@" + (spot % 2 == 0 ? -100 : 100) + "," + (spot < 2 ? -75 : 75)));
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#6");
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#10");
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#7");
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#11");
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
	// The SingleQTE panel (its QTE number 1, the step's SingleQteInfo of flag SelectPanel): picked and answered, it sets
	// off its QTE at the turn's end, of the timing kind (its quiz's genre); with no QTE effect to time the tap against
	// (an asset of the battle's downloads) the code counts it hit, and the counter, 700 of fire, hits each enemy by its
	// attribute.
	[Fact]
	public void ASingleQTEPanelSetsOffItsQTE()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#12");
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#13");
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
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#14");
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

	// A shown panel overridden to a SingleQTE panel (as QuizManager.OverrideQuizData changes it, by a QuizOverrideInfo of
	// QTE number 1), then the app quits (OnApplicationQuit: the suspend save of the quest's quizzes, PlayersStatus's, and
	// of the good-genre panels, QuizData.QuizDataToJson): read back as the resume reads them (PlayersStatus.LoadBattleData,
	// QuizData.JsonToQuizData), the panel keeps its override, and its recovery gives back its own type and QTE number.
	[Fact]
	public void AnOverriddenPanelKeptOverASuspendRecoversItsOwnType()
	{
		using (GameHost game = new GameHost(account: "quizzes"))
		{
			QuizManager quiz = QuestWay.PlayToBattle(game, "QuestItem#1");
			QuizData data = quiz.quizInfoList[0].data;
			int[] own = { data.type, data.qteNo };
			data.ChangeDataFromOverrideInfo(1, 1);
			UnityEngine.StandIn.Host.Quit();

			QuizData goodGenre = new QuizData();
			goodGenre.JsonToQuizData(data.QuizDataToJson());
			Assert.True(EL_Singleton<PlayersStatus>.I.LoadBattleData());
			QuizData quest = EL_Singleton<GameManager>.I.GetCurrentQuizDataList().Cast<QuizData>().Single(q => q.id == data.id);
			foreach (QuizData kept in new[] { goodGenre, quest })
			{
				Assert.Equal(new[] { (int)Quiz.Type.SingleQTE, 1 }, new[] { kept.type, kept.quizOverrideInfoID });
				kept.RecoverQuizData();
				Assert.Equal(own, new[] { kept.type, kept.qteNo });
			}
		}
	}
}
