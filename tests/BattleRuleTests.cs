// Tests of the quest battle's rules (issue 7): the quest start's own calls (the step data asked of the server's
// /quest/getstepdeck, kept in the game manager, the scene changed to QUEST), then the player's answers on the
// player loop, each with two enemies and a deck of several cards.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BattleRuleTests
{
	// Twelve quizzes of four answers, the first answer the correct one.
	static readonly string Quizzes = string.Join(",", Enumerable.Range(1, 12).Select(i =>
		@"{""id"": " + i + @", ""type"": 0, ""genre"": 1, ""timelimit"": 20, ""text"": ""Q" + i + @""", ""answer"": [""a"", ""b"", ""c"", ""d""], ""correctNo"": 0}"));

	// One battle step of two enemies, a deck of four cards of four attributes, a quiz per turn.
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
  ""Quiz"": [" + Quizzes + @"]
}";

	// The quest start as the stage's quest button makes it: the step data asked for through the request manager,
	// kept in the game manager as OnQuestStepDataComplete keeps it, then the scene QUEST.
	internal static void StartQuest(GameHost game)
	{
		GivePrefabs();
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		StartQuestHere(game);
	}

	// The quest start from the screen that is shown.
	internal static void StartQuestHere(GameHost game)
	{
		QuestData quest = new QuestData();
		quest.json2Data(new JSONObject(@"{""id"": 1001, ""title"": ""Quest 1"", ""requiredAction"": 5, ""step"": 1, ""state"": 2, ""qsi"": 1001}"));
		GameManager gm = EL_Singleton<GameManager>.I;
		gm.SetCurrentQuestData(quest);
		QuestStepResultData data = null;
		int result = 0;
		NetworkRequestManager.GetInstance().requestQuestStepData(quest, AbstractNetworkAction.userId, 0, gm.GetHelperVersion(), 0, Utils.GenerateQuestToken(), (r, d) => { result = r; data = d; }, false);
		Assert.True(game.RunUntil(() => result != 0, 20f));
		Assert.NotNull(data);
		PlayersStatus.GetInstance().SetUserStatusData(data.userStatusData, true);
		gm.SetCurrentQuestStepData(data.questStepData);
		quest.ConvertSupporterListFromQuestStepData(data.questStepData);
		gm.SetUserDeckDataList(data.userDeckDataList);
		gm.SetCurrentQuizDataList(data.quizDataList);
		gm.ChangeScene(GameManager.SceneState.QUEST);
	}

	// The prefabs' content that the project lacks (each child a blank prefab of its own, named as the code finds it):
	// the quest's two children that its start moves on a 16:9 screen, the navigator's manager, the battle's managers
	// (the quiz's under the battle UI, with its menu button), the four answers of a quiz, the sample genre panel, the
	// card's big character with its "mychara" (the card's attack shrinks it) and the dialog's script.
	internal static void GivePrefabs()
	{
		Give("Prefabs/Quest/Quest", "Bg", "BottomBar");
		Give("Prefabs/System/Neko/Neko").AddComponent<NekoManager>();
		GameObject field = Give("Prefabs/Battle/BattleField");
		field.AddComponent<BattleField>();
		field.AddComponent<DeckManager>();
		field.AddComponent<EnemyManager>();
		field.AddComponent<EnemyPassiveManager>();
		field.AddComponent<BattleBundleManager>();
		field.AddComponent<FieldBuffManager>();
		Give("Prefabs/Battle/BattleUI", "BottomBar", "QuizManager", "logo_answerskill");
		QuizManager quiz = Give("Prefabs/Battle/BattleUI/QuizManager", "Menu", "GenreSelect").AddComponent<QuizManager>();
		GameObject[] panels = Enumerable.Range(1, 4).Select(i =>
		{
			string panel = "Prefabs/Battle/BattleUI/QuizManager/GenreSelect/Genre" + i;
			Give(panel + "/GenreSphere", "Supporter");
			return Give(panel, "GenreSphere", "GenreCircle", "GenreSphere_Add", "GenreCircle_Add", "QuizType", GenrePanel.SUPPORTER_PANEL_PATH, GenrePanel.GENRE_TEXT_ROOT, GenrePanel.BUNDLE_PANEL_PATH);
		}).ToArray();
		foreach (GameObject panel in panels)
		{
			panel.transform.parent = quiz.transform.FindChild("GenreSelect");
			panel.AddComponent<EX2D_Button>();
		}
		Set(quiz, "m_genreSelect", quiz.transform.FindChild("GenreSelect").gameObject);
		Set(quiz, "m_genrePanelObj", panels);
		Set(quiz, "m_genrePanel", panels.Select(p => p.AddComponent<GenrePanel>()).ToArray());
		Set(quiz, "m_genreSphereAdd", panels.Select(p => p.transform.FindChild("GenreSphere_Add").gameObject).ToArray());
		Set(quiz, "m_genreCircleAdd", panels.Select(p => p.transform.FindChild("GenreCircle_Add").gameObject).ToArray());
		Give("Prefabs/Battle/Quiz/Answers4", "Answer1", "Answer2", "Answer3", "Answer4");
		for (int i = 1; i <= 4; i++)
		{
			Give("Prefabs/Battle/Quiz/Answers4/Answer" + i, "Text");
		}
		Give("Prefabs/Battle/SingleRaid/GenrePanelSample", "GenreSphere", "GenreCircle", "GenreSphere_Add", "GenreCircle_Add", "QuizType", GenrePanel.GENRE_TEXT_ROOT);
		GameObject card = Give("Prefabs/Battle/CardUI", "CardCharaBig");
		Give("Prefabs/Battle/CardUI/CardCharaBig", "mychara");
		card.AddComponent<Card>().CardCharaBig = card.transform.FindChild("CardCharaBig").gameObject;
		Give("Prefabs/System/Dialog").AddComponent<Dialog>();
	}

	internal static void Set(QuizManager quiz, string field, object value)
	{
		typeof(QuizManager).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(quiz, value);
	}

	internal static GameObject Give(string prefab, params string[] children)
	{
		GameObject g = (GameObject)Resources.Load(prefab);
		foreach (string name in children)
		{
			((GameObject)Resources.Load(prefab + "/" + name)).transform.parent = g.transform;
		}
		return g;
	}

	// The battle on from the quest start: the player picks the first genre panel at the genre select, and its quiz
	// is put (the state Quiz).
	internal static QuizManager PickAPanel(GameHost game)
	{
		StartQuest(game);
		return PickTheFirstPanel(game);
	}

	// The first genre panel picked in the battle that the quest start opens.
	internal static QuizManager PickTheFirstPanel(GameHost game)
	{
		Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE, 30f));
		QuizManager quiz = EL_Singleton<QuizManager>.I;
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 20f));
		game.RunUntil(() => false, 1f);
		quiz.SendMessage("OnGenrePressed", quiz.transform.FindChild("GenreSelect/Genre1").GetComponent<EX2D_Button>());
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 20f));
		return quiz;
	}

	// The player presses a button of the dialog that opens with the text given (any text: null).
	internal static DialogBase Press(GameHost game, string text, string button)
	{
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		System.Reflection.FieldInfo state = typeof(DialogBase).GetField("state", flags);
		DialogBase dialog = null;
		Assert.True(game.RunUntil(() => (dialog = EL_Singleton<DialogManager>.I.GetDialog()) != null && (int)state.GetValue(dialog) == DialogBase.STATE_WAIT, 10f));
		if (text != null)
		{
			Assert.Equal(text, ((SysFontText)typeof(Dialog).GetField("Text", flags).GetValue(dialog)).Text);
		}
		dialog.SendMessage(button, (EX2D_Button)null);
		Assert.True(game.RunUntil(() => (int)state.GetValue(dialog) != DialogBase.STATE_WAIT, 5f));
		return dialog;
	}

	// The answer button the player presses: the correct one or another.
	internal static void Answer(bool correct)
	{
		Quiz.Answers4 answers = Object.FindObjectOfType<Quiz.Answers4>();
		int no = correct ? answers.correctNumber : (answers.correctNumber + 1) % 4;
		answers.SendMessage("OnAnswerPressed", answers.transform.FindChild("Answer" + (no + 1)).GetComponent<EX2D_Button>());
	}

	// No answer: the quiz's time runs out on the player loop, and only then is it judged, as incorrect; no card
	// attacks and the enemies keep their HP.
	[Fact]
	public void ATimedOutAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step)))
		{
			QuizManager quiz = PickAPanel(game);
			float start = Time.time;
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 15f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(Time.time - start >= QuizManager.DefaultQuizTime - 0.5f);
			Assert.True(quiz.GetQuizRestTime() <= 0f);
			Assert.DoesNotContain(EL_Singleton<DeckManager>.I.GetCardList(), c => c.state == Card.State.Attack);
			Assert.Equal(new[] { 5000, 5000 }, EL_Singleton<EnemyManager>.I.GetAllEnemy().Select(e => (int)e.param.currentHp));
		}
	}

	// A wrong answer is judged at once, as incorrect, with time left.
	[Fact]
	public void AWrongAnswerIsJudgedIncorrect()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step)))
		{
			QuizManager quiz = PickAPanel(game);
			Answer(false);
			Assert.True(game.RunUntil(() => quiz.GetState() != QuizManager.State.Quiz, 3f));
			Assert.Equal(QuizManager.State.Incorrect, quiz.GetState());
			Assert.True(quiz.GetQuizRestTime() > 0f);
		}
	}

	// The correct answer: the cards of the panel's attribute attack, the others don't, and the enemies' HP falls.
	[Fact]
	public void ACorrectAnswerMakesTheMatchingCardsAttack()
	{
		using (GameHost game = new GameHost(s => s.SetAnswer("/quest/getstepdeck", Step)))
		{
			QuizManager quiz = PickAPanel(game);
			int attr = quiz.GetCurrentQuizAttr();
			Answer(true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Correct, 3f));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Attack, 10f));
			Assert.Contains(EL_Singleton<DeckManager>.I.GetCardList(), c => c.state != Card.State.Idle);
			Assert.All(EL_Singleton<DeckManager>.I.GetCardList().Where(c => c.state != Card.State.Idle), c => Assert.True((attr & (1 << c.param.attr)) != 0));
			Assert.True(game.RunUntil(() => EL_Singleton<EnemyManager>.I.GetAllEnemy().Sum(e => (int)e.param.currentHp) < 10000, 10f));
		}
	}
}
