// Stands in for the host: what the prefabs of the quest battle hold that the code reads (see Content.cs): the
// area map and its stages, the stage window (its quest list, helper list and deck), the quest, the battle, its game
// over and the result.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddBattle()
	{
		Host.AddPrefab("Prefabs/Area/Area", prefab =>
		{
			Button(prefab.AddComponent<AreaManager>(), "BackButton", "Back", "OnBackButton");
			Child(prefab, "BGCamera");
		});
		Host.AddPrefab("Prefabs/Area/AreaStage", prefab =>
		{
			AreaStage stage = prefab.AddComponent<AreaStage>();
			Set(stage, "animationEffectCompleteNotify", null);
			Button(prefab, "Stage", prefab, "OnStagePressed");
		});
		Host.AddPrefab("Prefabs/System/Neko/Neko", prefab => prefab.AddComponent<NekoManager>());
		// an area of several modes: its mode switch and the menu of the modes that it opens, a button for each
		Host.AddPrefab("Prefabs/Area/AreaModeButton", prefab => ModeMenu(Part<SwitchModeButton>(prefab.AddComponent<AreaModeButton>(), "m_SwitchModeButton")));
		// the area's clear: the guild master's words (the screen goes on), the reward card's button, the card
		Host.AddPrefab("Prefabs/Area/AreaClearEvent", prefab =>
		{
			Button(prefab.AddComponent<AreaClearEvent>(), "obj_get_card", "GetCard", "OnPressedGetCard");
			Button(prefab, "Screen", prefab, "OnPressedClose");
		});
		Host.AddPrefab("Prefabs/Area/AreaClearCard", prefab => prefab.AddComponent<AreaClearCard>());

		// the stage window: its quest list, the helpers, the deck (its arrows to the other decks) and its yes and no
		Host.AddPrefab("Prefabs/Stage/Stage", prefab =>
		{
			StageManager stage = Child(prefab, "StageManager").AddComponent<StageManager>();
			Button(stage, "BackButton", "Back", "OnBackButton");
			Button(stage, "ButtonYes", "Yes", "OnPressedYes");
			Button(stage, "ButtonNo", "No", "OnPressedNo");
			DeckSelector deck = Part<DeckSelector>(stage, "Deck");
			Child(deck.gameObject, "DeckCollision");
			Button(deck, "arrowL", "PrevDeck", "OnLHit");
			Button(deck, "arrowR", "NextDeck", "OnRHit");
			DeckHolders(deck);
			Part<ScrollBarCtrl>(Part<HelperListManager>(stage, "helperList"), "m_scrollBarRoot");
			Part<TouchCollision>(stage, "touchCollision");
			Part<TouchCollision>(stage, "m_HelperDetailCollision");
			Part<TouchCollision>(stage, "m_QuestListCollision");
			QuestScroll quests = Part<QuestScroll>(stage, "questScroll");
			Part<ScrollBarCtrl>(quests, "m_scrollBarRoot");
			DeckListManager decks = Part<DeckListManager>(stage, "m_deckListManager");
			Button(decks.m_deckList, "BackButton", decks.gameObject, "onClickBackBtn");
			Part<ScrollBarCtrl>(decks, "m_scrollBarRoot");
		});
		Host.AddPrefab("Prefabs/Stage/StageQuest", prefab =>
		{
			StageQuest quest = prefab.AddComponent<StageQuest>();
			Button(quest, "buttonBG", "QuestItem", "OnQuestPressed");
			quest.subMissionClearIconList = Enumerable.Range(1, 3).Select(i => Child(prefab, "SubMissionClearIcon" + i).AddComponent<exSprite>()).ToArray();
		});
		Host.AddPrefab("Prefabs/Quest/QuestListMenu", prefab =>
		{
			QuestListMenu menu = prefab.AddComponent<QuestListMenu>();
			Button(Part<SwitchModeButton>(menu, "m_SwitchModeButton"), "m_Button", "Mode", "OnButtonPressed");
			Button(menu, "m_SubMissionInfoButton", "SubMission", "OnToggleSubMissionButton");
			Set(menu, "m_centerIcons", Enumerable.Range(0, 3).Select(i => Child(prefab, "CenterIcon" + i)).ToArray());
		});
		Host.AddPrefab("Prefabs/Stage/HelperListItem", prefab => Button(prefab, "Helper", prefab.AddComponent<HelperListItem>().gameObject, "OnPressed"));

		// the quest: its manager, the two children that its start moves on a 16:9 screen
		Host.AddPrefab("Prefabs/Quest/Quest", prefab =>
		{
			prefab.AddComponent<QuestManager>();
			Child(prefab, "Bg");
			Child(prefab, "BottomBar");
		});
		Host.AddPrefab("Prefabs/Quest/QuestEventObserver", prefab => prefab.AddComponent<QuestEventObserver>());
		// the quest's drops (a treasure box's item counts into them)
		Host.AddPrefab("Prefabs/Quest/DropItemMain", prefab => prefab.AddComponent<DropManager>());
		Host.AddPrefab("Models/Quest/TreasureItemWithEventItem", prefab => prefab.AddComponent<TreasureItem>());
		// a treasure box's yes/no quiz: its answers (the quiz reads their names) and its menu
		Host.AddPrefab("Prefabs/Quest/YesNoQuiz", prefab =>
		{
			prefab.AddComponent<YesNoQuizManager>();
			Button(prefab, "ButtonMaru", prefab, "OnPressedAnswer");
			Button(prefab, "ButtonBatu", prefab, "OnPressedAnswer");
			Button(prefab, "Menu", prefab, "OnMenuPressed");
		});
		// the quest's menu: its dialog's retire, back and retry, and its rows of the quest's current states (answers, best
		// combo, average time, excellents), a title and a value each
		Host.AddPrefab("Prefabs/System/QuestMenu", prefab => prefab.AddComponent<QuestMenu>());
		Host.AddPrefab("Prefabs/System/QuestDialog", prefab =>
		{
			QuestDialog dialog = prefab.AddComponent<QuestDialog>();
			Button(dialog, "ButtonRetire", "Retire", "OnRetireButtonPressed");
			Button(dialog, "ButtonBack", "Back", "OnBackButtonPressed");
			Button(dialog, "ButtonRetry", "Retry", "OnRetryButtonPressed");
			GameObject states = Get<GameObject>(dialog, "m_CurrentStates");
			SysFontText[] titles = new SysFontText[4], values = new SysFontText[4];
			for (int i = 0; i < 4; i++)
			{
				titles[i] = Child(states, "Title" + (i + 1)).AddComponent<SysFontText>();
				values[i] = Child(states, "Value" + (i + 1)).AddComponent<SysFontText>();
			}
			Set(dialog, "m_CurrentStateTitleList", titles);
			Set(dialog, "m_CurrentStateValueList", values);
		});

		// the battle: its managers on the field, the quiz under the battle UI with its four genre panels, a quiz's four
		// answers, a card
		Host.AddPrefab("Prefabs/Battle/BattleField", prefab =>
		{
			prefab.AddComponent<BattleField>();
			prefab.AddComponent<DeckManager>();
			prefab.AddComponent<EnemyManager>();
			prefab.AddComponent<EnemyPassiveManager>();
			prefab.AddComponent<FieldBuffManager>();
			prefab.AddComponent<BattleSkillManager>();
		});
		Host.AddPrefab("Prefabs/Battle/BattleUI", prefab =>
		{
			prefab.AddComponent<BattleUI>();
			Child(prefab, "BottomBar");
			Child(prefab, "logo_answerskill");
			QuizManager quiz = Child(prefab, "QuizManager").AddComponent<QuizManager>();
			Child(quiz.gameObject, "Menu");
			GameObject select = Child(quiz.gameObject, "GenreSelect");
			GameObject[] panels = Enumerable.Range(1, 4).Select(i => GenrePanel(Button(select, "Genre" + i, quiz.gameObject, "OnGenrePressed").gameObject)).ToArray();
			Set(quiz, "m_genreSelect", select);
			// the panels come out when a turn's genres are dealt
			foreach (GameObject panel in panels) panel.SetActive(false);
			Set(quiz, "m_genrePanelObj", panels);
			Set(quiz, "m_genrePanel", panels.Select(p => p.AddComponent<GenrePanel>()).ToArray());
			Set(quiz, "m_genreSphereAdd", panels.Select(p => p.transform.Find("GenreSphere_Add").gameObject).ToArray());
			Set(quiz, "m_genreCircleAdd", panels.Select(p => p.transform.Find("GenreCircle_Add").gameObject).ToArray());
			Child(quiz.AnswerWindow, "Magic");
			// the answer window's place on screen, where the code shows it again (ShowWindowFromNPCSkill)
			quiz.AnswerWindow.transform.localPosition = new Vector3(0f, -450f, 0f);
			Part<Number>(quiz, "num");
			Part<QuizTimeGauge>(quiz, "quizTimeGauge");
			Part<QuizGenrePanelFlash>(quiz, "genrePanelFlash");
		});
		Host.AddPrefab("Prefabs/Battle/SingleRaid/GenrePanelSample", prefab => GenrePanel(prefab).AddComponent<GenrePanel>());
		Host.AddPrefab("Prefabs/Battle/SingleRaid/SingleRaidTotalQuizNum", prefab => prefab.AddComponent<SingleRaidTotalQuizNumText>());
		Host.AddPrefab("Prefabs/Battle/Effect/DamageFont", prefab => prefab.AddComponent<DamageFont>());
		Host.AddPrefab("Prefabs/Battle/Effect/DamageFontMiss", prefab => prefab.AddComponent<DamageFontMiss>());
		Host.AddPrefab("Prefabs/Battle/Effect/GameOver", prefab => prefab.AddComponent<GameOverManager>());
		Host.AddPrefab("Prefabs/Battle/Effect/enemy/EnemySkillName", prefab => prefab.AddComponent<EnemySkillEffect>());
		Host.AddPrefab("Prefabs/Battle/Enemy", prefab => prefab.AddComponent<Enemy>());
		Host.AddPrefab("Prefabs/Battle/Supporter", prefab => prefab.AddComponent<Supporter>());
		Host.AddPrefab("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporter", prefab => prefab.AddComponent<ExAwakeSupporter>());
		Host.AddPrefab("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporterProgressToast", prefab => prefab.AddComponent<ExAwakeSupporterProgressToast>());
		// the four-answer quiz, and the quiz types that the question's switch leaves to it (QuizManager.CreateQuestionObject)
		// under their names
		foreach (string name in new[] { "Answers4", "Multi", "Sort", "QTE", "QTEMultiAnswers", "SingleQTE" })
		{
			Host.AddPrefab("Prefabs/Battle/Quiz/" + name, prefab =>
			{
				Quiz.Answers4 answers = prefab.AddComponent<Quiz.Answers4>();
				for (int i = 1; i <= 4; i++)
				{
					Child(Button(prefab, "Answer" + i, prefab, "OnAnswerPressed").gameObject, "Text");
				}
			});
		}
		foreach (string name in new[] { "MaruBatu", "NewMaruBatu" })
		{
			Host.AddPrefab("Prefabs/Battle/Quiz/" + name, prefab =>
			{
				prefab.AddComponent<Quiz.YesNo>();
				Button(prefab, "Answer1", prefab, "OnAnswerPressed");
				Button(prefab, "Answer2", prefab, "OnAnswerPressed");
			});
		}
		// a treasure box's blank-picture quiz: its four choices, each a piece of the picture on a button (the choice sends
		// the button's press to itself)
		Host.AddPrefab("Prefabs/Quest/Quiz_BlankPicture/BlankPictureQuiz", prefab =>
		{
			BlankPictureQuizManager quiz = prefab.AddComponent<BlankPictureQuizManager>();
			Set(quiz, "m_buttons", Enumerable.Range(1, 4).Select(i =>
			{
				BlankPictureQuizButton choice = Child(prefab, "Choice" + i).AddComponent<BlankPictureQuizButton>();
				Set(choice, "m_button", choice.gameObject.AddComponent<EX2D_Button>());
				return choice;
			}).ToList());
		});
		// the spot-picture quiz: its picture's button, the touch judged by the answer picture's colour under it, the
		// picture's corners (the touch's point is read between them)
		foreach (string name in new[] { "SpotPicture", "NewSpotPicture" })
		{
			Host.AddPrefab("Prefabs/Battle/Quiz/" + name, prefab =>
			{
				Quiz.SpotPicture spot = prefab.AddComponent<Quiz.SpotPicture>();
				Button(spot, "m_answerButton", "Picture", "OnPressedSpotPicture");
				Get<Transform>(spot, "m_locatorLeftBottom").localPosition = new Vector3(-200f, -150f, 0f);
				Get<Transform>(spot, "m_locatorRightTop").localPosition = new Vector3(200f, 150f, 0f);
			});
		}
		// the fill-the-blank characters quiz: its blanks' row and its eight characters to tap
		Host.AddPrefab("Prefabs/Battle/Quiz/ChangeChara", prefab => Part<TargetArea>(prefab.AddComponent<Quiz.ChangeChara>(), "m_targetArea"));
		Host.AddPrefab("Prefabs/Quest/ChangeCharaQuiz/TargetChara", prefab => prefab.AddComponent<TargetChara>());
		Host.AddPrefab("Prefabs/Quest/ChangeCharaQuiz/SelectionChara", prefab => Button(prefab, "Chara", prefab.AddComponent<SelectionChara>().gameObject, "OnCharaTaped"));
		// the line-matching quiz: its buttons, a tap on a left one and then on a right one joining them by a line
		Host.AddPrefab("Prefabs/Battle/Quiz/LineMatching", prefab => prefab.AddComponent<Quiz.LineMatching>());
		Host.AddPrefab("Prefabs/Quest/Quiz_LineMatch/LineMatchingButton", prefab =>
		{
			LineMatchButton button = prefab.AddComponent<LineMatchButton>();
			GameObject text = Get<GameObject>(button, "m_TextButton");
			text.name = "TextButton";
			Set(button, "m_TextButton_EX2D_Button", CallBack(text.AddComponent<EX2D_Button>(), prefab, "OnButtonMethodInvoke", 0));
		});
		// the quiz of several answers to pick: its answers, each a button (the quiz names them Answer1.. and sends them to itself)
		Host.AddPrefab("Prefabs/Battle/Quiz/QSMultiAnswers", prefab => prefab.AddComponent<Quiz.QuizSkillMultiAnswers>());
		Host.AddPrefab("Prefabs/Battle/Quiz_QSMultiAnswersItem", prefab =>
		{
			prefab.AddComponent<QSMultiAnswersItem>();
			CallBack(prefab.AddComponent<EX2D_Button>(), null, "OnMAAnswerPressed", 0);
		});
		// the slide quiz: a slider for each character of the answer, its strip of characters (the answer's first, then the
		// others, shuffled) pressed and let go to put one at the answer line where the sliders stand; the strip's press
		// and its letting go go to the slider (its EX2D_Swipe), with the touch's point
		Host.AddPrefab("Prefabs/Battle/Quiz/Slide", prefab =>
		{
			Quiz.Slide slide = prefab.AddComponent<Quiz.Slide>();
			Get<GameObject>(slide, "answerLine").name = "AnswerLine";
			Set(slide, "sliderPrefab", Resources.Load<SlideQuizSlider>("Prefabs/Battle/Quiz/SlideQuizSlider"));
		});
		Host.AddPrefab("Prefabs/Battle/Quiz/SlideQuizSlider", prefab =>
		{
			SlideQuizSlider slider = prefab.AddComponent<SlideQuizSlider>();
			Set(slider, "charaPrefab", Resources.Load<SlideQuizCharacter>("Prefabs/Battle/Quiz/SlideQuizCharacter"));
			EX2D_Swipe strip = (EX2D_Swipe)CallBack(prefab.AddComponent<EX2D_Swipe>(), null, null, 0);
			strip.Pressed = "OnSliderPressed";
			strip.Released = "OnSliderReleased";
			Set(slider, "button", strip);
		});
		Host.AddPrefab("Prefabs/Battle/Quiz/SlideQuizCharacter", prefab => prefab.AddComponent<SlideQuizCharacter>());
		// the trace-the-characters quiz: its nine characters, each a button that takes the press and the letting go (its
		// EX2D_Swipe sends them to it), a tap tracing from the marked first character to the one tapped
		Host.AddPrefab("Prefabs/Battle/Quiz/TraceChara", prefab => prefab.AddComponent<Quiz.TraceChara>());
		Host.AddPrefab("Prefabs/Quest/Quiz_TraceChara/TraceCharaButton", prefab =>
		{
			TraceCharaButton chara = prefab.AddComponent<TraceCharaButton>();
			EX2D_Swipe press = (EX2D_Swipe)CallBack(prefab.AddComponent<EX2D_Swipe>(), null, null, 0);
			press.Pressed = "OnPress";
			press.Released = "OnRelease";
			Set(chara, "m_button", press);
		});
		// the judge-group quiz: its four choices, each pressed and let go beside it, left or right, where its arrows stand
		// (the choice's EX2D_Swipe sends it the press and the letting go, with the touch's point)
		Host.AddPrefab("Prefabs/Battle/Quiz/JudgeGroup", prefab =>
		{
			JudgeGroupPrefabs parts = prefab.AddComponent<Quiz.JudgeGroup>().m_judgeGroupPrefabs;
			JudgeGroupChoiceObject[] choices = Enumerable.Range(0, 4).Select(i => JudgeGroupChoice(Child(prefab, "Choice" + (i + 1)), i)).ToArray();
			Set(parts, "m_choiceGameObjects", choices.Select(c => c.gameObject).ToArray());
			Set(parts, "m_judgeGroupChoiceObjects", choices);
			Set(parts, "m_choiceSysFontText", choices.Select(c => Child(c.gameObject, "Text").AddComponent<SysFontText>()).ToArray());
			Set(parts, "m_choiceSpriteBorder", choices.Select(c => c.gameObject.AddComponent<exSpriteBorder>()).ToArray());
			Set(parts, "m_correctCoverObject", choices.Select(c => Child(c.gameObject, "CorrectCover")).ToArray());
			GameObject title = Get<GameObject>(parts, "m_titleRoot");
			Set(parts, "m_groupLabelSysFontText", new[] { "GroupL", "GroupR" }.Select(n => Child(title, n).AddComponent<SysFontText>()).ToArray());
		});
		// the enemy's QTE (SingleQteData): its quiz's window, which puts the quiz's question (of its type) on its locator
		Host.AddPrefab("Prefabs/Battle/SpQuiz/UI/SpQuizUI", prefab => prefab.AddComponent<SpQuizUI>());
		// the SingleQTE panel's timing QTE (judged against the QTE effect, an asset of the battle's downloads)
		Host.AddPrefab("Prefabs/Battle/SpQuiz/UI/SpTimingQuizUI", prefab => prefab.AddComponent<SpTimingQuizUI>());
		// the SingleQTE panel's count-up QTE: its window and its time bar of four stages (the separators between them), the
		// count-up quiz put in its answer window, its numbered panels, each taking the touch on its collider
		Host.AddPrefab("Prefabs/Battle/SpQuiz/UI/SpCountUpQuizUI", prefab => Part<SeparatorTimeBar>(prefab.AddComponent<SpCountUpQuizUI>(), "m_TimeBar"));
		Host.AddPrefab("Prefabs/Battle/SpQuiz/UI/TimeSeparator", prefab => prefab.AddComponent<TimeSeparator>());
		Host.AddPrefab("Prefabs/Battle/Quiz_CountUp/CountUpRoot", prefab => prefab.AddComponent<Quiz.CountUpQuiz>());
		Host.AddPrefab("Prefabs/Battle/Quiz_CountUp/CountUpElement", prefab => Set(prefab.AddComponent<CountUpElementNumber>(), "m_Collider", prefab.AddComponent<BoxCollider>()));
		// the SingleQTE panel's right-brain QTE: its window, the quiz's grid that holds its four answers (of the quiz's
		// sub-genre: here numbers), each a button that sends its press to itself, off until the quiz deals its numbers
		Host.AddPrefab("Prefabs/Battle/SpQuiz/UI/SpRightBrainQuizUI", prefab => prefab.AddComponent<SpRightBrainQuizUI>());
		Host.AddPrefab("Prefabs/Battle/Quiz_RightBrain", prefab => Child(prefab, "Grid").AddComponent<UIGrid>());
		foreach (string path in new[] { "Prefabs/Battle/Quiz_RightBrain/Quiz_RightBrain_Number", "Prefabs/Battle/QuizSkill/Quiz_RightBrain_Number", "Prefabs/Battle/RaidBattle/RaidBrainQte/Quiz_RightBrain_Number" })
		{
			Host.AddPrefab(path, prefab =>
			{
				CallBack(prefab.AddComponent<EX2D_Button>(), prefab, "OnClick", 0).ButtonEnable = false;
				prefab.AddComponent<Quiz.RightBrainAnswerButton_Number>();
			});
		}
		// the battle's speed button, which the battle's UI puts where its speed goes: its press (on the button that its
		// script requires) the next speed, its three arrows lined up by its grid
		Host.AddPrefab("Prefabs/Battle/BattleSpeedButton", prefab =>
		{
			BattleSpeedButton speed = prefab.AddComponent<BattleSpeedButton>();
			CallBack(prefab.GetComponent<EX2D_Button>(), prefab, "OnChangeSpeed", 0);
			UIGrid grid = Part<UIGrid>(speed, "m_grid");
			System.Array arrows = (System.Array)Get<object>(speed, "m_arrows");
			for (int i = 0; i < arrows.Length; i++)
			{
				object arrow = System.Activator.CreateInstance(arrows.GetType().GetElementType(), true);
				GameObject sprite = Child(grid.gameObject, "Arrow" + (i + 1));
				Set(arrow, "sprite", sprite.AddComponent<exSprite>());
				Set(arrow, "baseSprite", Child(sprite, "Base").AddComponent<exSprite>());
				arrows.SetValue(arrow, i);
			}
		});
		// the battle's menu button, which the battle's UI turns off while the QTE stands
		Host.AddToPrefab("Prefabs/Battle/BattleUI", prefab =>
		{
			GameObject quiz = prefab.transform.Find("QuizManager").gameObject;
			Button(quiz, "Menu", quiz, "OnMenuPressed");
		});
		Host.AddPrefab("Prefabs/Battle/CardUI", prefab =>
		{
			Card card = prefab.AddComponent<Card>();
			Child(card.CardCharaBig = Child(prefab, "CardCharaBig"), "mychara");
			Button(card, "CardBody", "CardBody", "OnCardPressed");
			Part<Ball>(card, "ball");
			Part<CardIconBase>(card, "m_CharaIcon");
		});

		// the result: the screen (a tap skips the counting), OK back to the area, retry and its dialog, the clear deck's post
		// (shown where the battle log's answer allows it), the quest's clear info, the banner of a collaboration ad (shown
		// where the battle log's answer has one)
		Host.AddPrefab("Prefabs/Result/ResultMain", prefab =>
		{
			ResultManager result = prefab.AddComponent<ResultManager>();
			Button(result, "button_bg", "Screen", "OnBGPressed");
			Button(result, "button_ok", "OK", "OnOKPressed", 0, Get<GameObject>(result, "button_root"));
			Button(result, "button_retry", "Retry", "OnPressQuestChallengeAgain", 0, Get<GameObject>(result, "button_root"));
			Button(result, "button_deckPost", "DeckPost", "OnPressClearDeckPost", 0, Get<GameObject>(result, "button_root"));
			Button(result, "button_clearInfo", "ClearInfo", "OnClearInfoPressed");
			Button(result, "m_bannerImage", "Banner", "OnTouchBanner").gameObject.AddComponent<MeshRenderer>();
		});
		// the result's collaboration ad that the banner opens: its picture, the market's button and its close
		Host.AddPrefab("Prefabs/Result/ResultAdDialog", prefab =>
		{
			ResultAdDialog ad = prefab.AddComponent<ResultAdDialog>();
			Get<GameObject>(ad, "m_adObject").AddComponent<MeshRenderer>();
			Button(ad, "m_marketButton", "Market", "OnPressedMarket").gameObject.AddComponent<MeshRenderer>();
			Button(ad, "m_closeButton", "Close", "OnPressedClose").gameObject.AddComponent<MeshRenderer>();
		});
		Host.AddPrefab("Prefabs/Result/RewardCard", prefab => prefab.AddComponent<RewardCard>());
		Host.AddPrefab("Prefabs/System/RetryDialog", prefab =>
		{
			RetryDialog retry = prefab.AddComponent<RetryDialog>();
			GameObject window = Get<GameObject>(retry, "m_window");
			Button(retry, "m_buttonOk", "OK", "OnPressedButtonOk", 0, window);
			Button(retry, "m_buttonNo", "No", "OnPressedButtonNo", 0, window);
			Button(retry, "m_buttonYes", "Yes", "OnPressedButtonYes", 0, window);
		});
		// the game over's retire and retry (the dialog's type 7 makes both from this button and sets their callbacks)
		Host.AddPrefab("Prefabs/Quest/QuestRetryButton", prefab =>
		{
			prefab.AddComponent<QuestRetryButton>();
			CallBack(prefab.AddComponent<EX2D_Button>(), null, null, 0);
		});
		AddBattleVoice();
		AddSkillTargetSelector();
		AddResultClearInfo();
		AddClearDeckPost();
		AddClearDeckParts();
		AddMaterialList();
		AddSpecialSkillQuizzes();
		AddExAwakeSupporterCutIn();
		AddQuestEventControllers();
		AddSupporterSkills();
		// the enemies' supporter (the step's evInfo.unSupporters)
		Host.AddPrefab("Prefabs/Battle/UnSupporter", prefab => prefab.AddComponent<UnSupporter>());
		// a card's HP in its skill's dialog, where the status shows it (showCardHpStatus)
		Host.AddPrefab("Prefabs/Battle/ShowOwnHpPercent", prefab => prefab.AddComponent<ShowOwnHpPercent>());
		// the gold dungeon's quest detail: the mode switch of the rewards that the player has had (its modes)
		Host.AddToPrefab("Prefabs/GoldDungeon/GoldDungeonQuestDetailWindow", prefab => ModeMenu(Get<SwitchModeButton>(prefab.GetComponent<GoldDungeonQuestDetailWindow>(), "m_switchButton")));
	}

	// The material area's (10007) button of the materials held, and the list that it opens: a kind's material cards
	// (their icons under its icon root), a button for each kind (its ButtonID the kind's), its close.
	static void AddMaterialList()
	{
		Host.AddPrefab("Prefabs/Area/AreaFixingUI", prefab => CallBack(prefab.AddComponent<EX2D_Button>(), null, "OnPressFixingUIButton", 0));
		Host.AddPrefab("Prefabs/Area/Event/MaterialArea/MaterialListDialog", prefab =>
		{
			MaterialListDialog dialog = prefab.AddComponent<MaterialListDialog>();
			GameObject window = Get<GameObject>(dialog, "m_window");
			Get<GameObject>(dialog, "m_iconRoot").transform.parent = window.transform;
			for (int i = 0; i < (int)MaterialListDialogInfo.ButtonIndex.Max; i++)
			{
				Button(window, ((MaterialListDialogInfo.ButtonIndex)i).ToString(), prefab, "OnPressTypeButton", i);
			}
			Button(window, "Close", prefab, "OnPressCloseButton");
		});
	}

	// The stage's deck screen: the battle voice's button (shown where a card of the deck has a voice) and the mark of the
	// card that speaks; the card picker that it opens: the deck's five cards, each a button (its ButtonID the card's
	// place), the mark of the one picked, its OK and its close, in its window; the easy quiz's mark beside the voice's
	// button (where the options have the easy quiz on).
	static void AddBattleVoice()
	{
		Host.AddPrefab("Prefabs/Stage/BattleVoiceSetting", prefab => Button(prefab.AddComponent<BattleVoiceSetting>(), "m_voiceSettingButtonObj", "Voice", "OnClickBattleVoice"));
		Host.AddPrefab("Prefabs/Stage/QuizEasyModeIcon", prefab => prefab.AddComponent<QuizEasyModeIcon>());
		Host.AddPrefab("Prefabs/Stage/CardSelectorDialog", prefab =>
		{
			GameObject window = CardSelector(prefab.AddComponent<CardSelectorDialog>());
			Button(window, "Close", prefab, "OnPressedCloseButton");
		});
	}

	// The battle's picker of one card for a special skill of one target: the card picker's window (above), the text of a
	// skill that no card can take, and its back (Close) to the skill's dialog; a card's HP gauge under each card.
	static void AddSkillTargetSelector()
	{
		Host.AddPrefab("Prefabs/Battle/SkillSingleTargetSelector", prefab =>
		{
			SkillSingleTargetSelectorDialog dialog = prefab.AddComponent<SkillSingleTargetSelectorDialog>();
			GameObject window = CardSelector(dialog);
			Get<SysFontText>(dialog, "m_errorText").transform.parent = window.transform;
			Button(dialog, "m_backButton", "Close", "OnPressedCloseButton", 0, window);
		});
		Host.AddPrefab("Prefabs/Battle/HpGauge", prefab => Get<GameObject>(prefab.AddComponent<Card_HpGauge>(), "m_gauge").AddComponent<exSprite>());
	}

	// A card picker's window: the deck's five cards, each a button (its ButtonID the card's place), its title, the mark
	// of the one picked and its OK.
	static GameObject CardSelector(CardSelectorDialog dialog)
	{
		GameObject window = Get<GameObject>(dialog, "m_window");
		Set(dialog, "m_cardSprites", Enumerable.Range(0, 5).Select(i => Button(window, "Card" + (i + 1), dialog.gameObject, "OnPressedCardIcon", i).gameObject.AddComponent<DeckCardSprite>()).ToArray());
		Get<SysFontText>(dialog, "m_title").transform.parent = window.transform;
		Get<GameObject>(dialog, "m_selectedIcon").transform.parent = window.transform;
		Button(window, "OK", dialog.gameObject, "OnPressedOKButton");
		return window;
	}

	// The result's clear info: the quest's answers, best combo, average time, excellents and clear count in its window,
	// and its OK, which closes it.
	static void AddResultClearInfo()
	{
		Host.AddPrefab("Prefabs/Result/ResultClearInfo", prefab =>
		{
			ResultClearInfo info = prefab.AddComponent<ResultClearInfo>();
			GameObject window = Get<GameObject>(info, "m_window");
			foreach (string text in new[] { "m_TotalCorrectCntText", "m_ComboNumMaxText", "m_AvgAnswerTimeText", "m_TotalExcellentCntText", "m_ClearCountText" })
			{
				Get<SysFontText>(info, text).transform.parent = window.transform;
			}
			Get<GameObject>(info, "m_ClearCountTitle5Text").transform.parent = window.transform;
			Button(window, "OK", prefab, "OnOKPressed");
		});
	}

	// The clear deck's post from the result: its window with the deck's cards in a holder, the clear turns and cost, the
	// comment's field and its edit button (the keyboard), the places of the deck's tags (each, shown where the deck has
	// it, opens the tags' dialog), no and yes (the post).
	static void AddClearDeckPost()
	{
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckPostDialog", prefab =>
		{
			ClearDeckPostDialog dialog = prefab.AddComponent<ClearDeckPostDialog>();
			GameObject window = Get<GameObject>(dialog, "m_window");
			Set(dialog, "m_deckHolder", ClearDeckHolder(window));
			GameObject field = Get<GameObject>(dialog, "m_textFieldObject");
			field.transform.parent = window.transform;
			Get<SysFontText>(dialog, "m_showText").transform.parent = field.transform;
			Button(field, "Edit", prefab, "OnPressEdit");
			Set(dialog, "m_tags", Enumerable.Range(1, 2).Select(i =>
			{
				GameObject tag = Button(window, "Tag" + i, prefab, "OnPressTagIcon").gameObject;
				tag.SetActive(false);
				return tag;
			}).ToArray());
			Button(dialog, "m_buttonNo", "No", "OnPressedButtonNo", 0, window);
			Button(dialog, "m_buttonYes", "Yes", "OnPressedButtonYes", 0, window);
		});
	}

	// The clear decks' dialog of a quest: its refresh, the notification (shown where the list has a page of it) and, in
	// its bottom menu, the card edit; a clear deck's tags in the lists (each, shown where the deck has it, opens the
	// tags' dialog); the tags' dialog: its window, each tag's item (its text and icon), its OK.
	static void AddClearDeckParts()
	{
		Host.AddToPrefab("Prefabs/ClearDeck/ClearDeckDialog", prefab =>
		{
			ClearDeckDialog dialog = prefab.GetComponent<ClearDeckDialog>();
			Button(dialog, "m_refreshButton", "Refresh", "OnPressRefresh");
			Button(dialog, "m_notificationButton", "Notification", "OnPressNotification");
			Button(Get<GameObject>(dialog, "m_buttomMenuRoot"), "CardEdit", prefab, "OnPressCardEdit");
		});
		foreach (string path in new[] { "Prefabs/ClearDeck/ClearDeckItem", "Prefabs/ClearDeck/ClearDeckFavoriteItem" })
		{
			Host.AddToPrefab(path, prefab =>
			{
				foreach (GameObject tag in Get<GameObject[]>(prefab.GetComponent<ClearDeckItem>(), "m_tags"))
				{
					CallBack(tag.AddComponent<EX2D_Button>(), prefab, "OnPressTagIcon", 0);
					tag.SetActive(false);
				}
			});
		}
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckTagIconDialog", prefab =>
		{
			ClearDeckTagIconDialog dialog = prefab.AddComponent<ClearDeckTagIconDialog>();
			GameObject window = Get<GameObject>(dialog, "m_windowObj");
			Get<GameObject>(dialog, "m_titleObj").transform.parent = window.transform;
			Get<GameObject>(dialog, "m_tagIconItemRoot").transform.parent = window.transform;
			Button(dialog, "m_okButtonObj", "OK", "OnOKButtonPressed", 0, window);
		});
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckTagIconItem", prefab => prefab.AddComponent<ClearDeckTagIconItem>());
	}

	// A genre panel's parts that the quiz finds by name.
	static GameObject GenrePanel(GameObject panel)
	{
		Child(Child(panel, "GenreSphere"), "Supporter");
		foreach (string name in new[] { "GenreCircle", "GenreSphere_Add", "GenreCircle_Add", "QuizType", global::GenrePanel.SUPPORTER_PANEL_PATH, global::GenrePanel.GENRE_TEXT_ROOT, global::GenrePanel.BUNDLE_PANEL_PATH })
		{
			Child(panel, name);
		}
		return panel;
	}

	// A judge-group quiz's choice: its number, its arrows at the sides where it goes (JudgeGroupChoiceObject's left and
	// right positions: let go past its edge, it goes there) and the press that it takes.
	static JudgeGroupChoiceObject JudgeGroupChoice(GameObject choice, int number)
	{
		JudgeGroupChoiceObject chosen = choice.AddComponent<JudgeGroupChoiceObject>();
		Set(chosen, "m_ChoiceNumber", number);
		Get<GameObject>(chosen, "m_arrowL").name = "ArrowL";
		Get<GameObject>(chosen, "m_arrowL").transform.localPosition = new Vector3(-95.5f, 0f, 0f);
		Get<GameObject>(chosen, "m_arrowR").name = "ArrowR";
		Get<GameObject>(chosen, "m_arrowR").transform.localPosition = new Vector3(95.5f, 0f, 0f);
		EX2D_Swipe swipe = (EX2D_Swipe)CallBack(choice.AddComponent<EX2D_Swipe>(), null, null, 0);
		swipe.Pressed = "OnChoicePressed";
		swipe.Released = "OnChoiceReleased";
		return chosen;
	}

	// A mode switch (SwitchModeButton): its button, which opens its menu, and the menu's button for each mode.
	static void ModeMenu(SwitchModeButton modes)
	{
		Button(modes, "m_Button", "Mode", "OnButtonPressed");
		GameObject menu = Get<GameObject>(modes, "m_Menu");
		Button(modes, "m_MenuEasy", "Easy", "OnEasySelected", 0, menu);
		Button(modes, "m_MenuNormal", "Normal", "OnNormalSelected", 0, menu);
		Button(modes, "m_MenuHard", "Hard", "OnHardSelected", 0, menu);
		Button(modes, "m_MenuExtra", "Extra", "OnExtraSelected", 0, menu);
	}

	// A game script that a script's field holds, on a child named as the field.
	static T Part<T>(Component script, string field) where T : Component
	{
		T part = Child(script.gameObject, field).AddComponent<T>();
		Set(script, field, part);
		return part;
	}

	// A card's special skills of the quiz kind: QuizAttack's window of yes/no quizzes, shown while they are put, with maru
	// and batsu, each sending its press to the controller, which reads the button's name; QuizMeteor's right-brain quiz,
	// whose grid holds its four answers (numbers, as the SingleQTE panel's right-brain QTE's).
	static void AddSpecialSkillQuizzes()
	{
		Host.AddPrefab("Prefabs/Battle/SSQuizController", prefab =>
		{
			GameObject window = Get<GameObject>(prefab.AddComponent<SSQuizController>(), "m_window");
			Button(window, "ButtonMaru", prefab, "OnPressedAnswer");
			Button(window, "ButtonBatu", prefab, "OnPressedAnswer");
		});
		Host.AddPrefab("Prefabs/Battle/SSRightBrainQuizController", prefab => Part<UIGrid>(prefab.AddComponent<SSRightBrainQuizController>(), "m_grid"));
	}

	// The ex-awake supporter's cut-in, made where its skill names its assets (actionSkillAssetName): the controller of its
	// bundles and its skip button.
	static void AddExAwakeSupporterCutIn()
	{
		Host.AddPrefab("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporterBundleController", prefab => Button(prefab.AddComponent<ExAwakeSupporterBundleController>(), "m_skipButton", "Skip", "OnPressedSkipUI"));
	}

	// The quest's event controllers that the quest's addEvType chooses (QuestEventObserver), over the battle: the time
	// attack's, the over kill's and the score attack's (each with its rules page's button), the kill reward's; the parts
	// that the others load.
	static void AddQuestEventControllers()
	{
		Host.AddPrefab("Prefabs/Quest/TimeAttackController", prefab => prefab.AddComponent<TimeAttackController>());
		Host.AddPrefab("Prefabs/Quest/OverKillController", prefab => Button(prefab.AddComponent<OverKillController>(), "m_rulePageButton", "Rules", "OnPressed"));
		Host.AddPrefab("Prefabs/Quest/ScoreAttackController", prefab => Button(prefab.AddComponent<ScoreAttackController>(), "m_rulePageButton", "Rules", "OnPressed"));
		Host.AddPrefab("Prefabs/Quest/KillRewardController", prefab => prefab.AddComponent<KillRewardController>());
		// the score font that the time attack's (and the CP challenge's), the over kill's and the score attack's controllers
		// make for a score added (an enemy felled, an answer): its script, with the fonts of its fields
		Host.AddPrefab("Prefabs/Battle/Effect/TimeAttackScoreFont", prefab => prefab.AddComponent<TimeAttackScoreFont>());
		Host.AddPrefab("Prefabs/Battle/Effect/OverKillScoreFont", prefab => prefab.AddComponent<OverKillScoreFont>());
		Host.AddPrefab("Prefabs/Battle/Effect/ScoreAttackScoreFont", prefab => prefab.AddComponent<ScoreAttackScoreFont>());
		// the time attack's caution, shown while its time is short: its fade's sprite, blinked by its script
		Host.AddPrefab("Prefabs/Battle/TimeAttackCautionFade", prefab =>
		{
			prefab.AddComponent<exSprite>();
			prefab.AddComponent<TimeAttckCautionFadeController>();
		});
		// the collect coins event's score (its asset, uip_ + the step's assetName; ScoreAttackNoRankUIParser finds its parts)
		Host.AddPrefab("uip_collect_coins", prefab =>
		{
			GameObject root = Child(prefab, "ROOT");
			Child(root, "UI_SCORE_COUNTER");
			Child(root, "UI_SCORE_QUEUE_LOCATOR");
		});
		// the pieces of wish and various pieces events' counts (their assets, uip_ + the step's assetName): the piece that
		// the controller copies for each piece got (and the various pieces' special one), the count's font
		foreach (string name in new[] { "uip_piece_of_wish", "uip_various_piece" })
		{
			Host.AddPrefab(name, prefab =>
			{
				Child(prefab, "Piece");
				Child(prefab, "SpecialPiece");
				Part<exSpriteFont>(prefab, "CountFont");
			});
		}
		// the endless battle with orbs: its controller, and its counts of kills and orbs (its asset, uip_ + the edls'
		// uiAstName)
		Host.AddPrefab("Prefabs/Quest/EndlessBattleWithOrbController", prefab => prefab.AddComponent<EndlessBattleWithOrbController>());
		Host.AddPrefab("uip_endless_orb", prefab =>
		{
			Part<exSpriteFont>(prefab, "KillCountNumber");
			Part<exSpriteFont>(prefab, "OrbCount");
		});
	}

	// The parts of the special-skill supporters that the step's evInfo chooses by its evntDngnPlayType. A supporter's
	// button (its asset, uip_ + the step's uiAstName; ButtonStartingBase finds its parts: the button, which sends its
	// press to the UI's script, its charge and loop effects, its gauge, its turns' count; the CP challenge's script, of
	// play type 11, ButtonStartingCPC, also sizes the gauge's sprite and moves its mark); the panic event's (play type
	// 12; ButtonStartingHagan4 finds its effect, its off button, its count of uses and its eyes); the treasure
	// collection's controller (play type 4, the quest's addEvType 10) and its button (CollectTreasureUseSkillButton finds
	// the button, its effects, the quest's and the battle's roots, each with its item's kind, and their counts); the
	// synchro rate's controller (play type 5, addEvType 14); the dialog of a supporter's skill, OK and Close, the same
	// for the CP challenge's (play type 11), whose script first lays out its supporters' cards.
	static void AddSupporterSkills()
	{
		Host.AddPrefab("uip_sp_supporter", prefab =>
		{
			Button(prefab, "Button", prefab, "OnPressedStartingButton").gameObject.AddComponent<exSprite>();
			Child(prefab, "Charge");
			Child(prefab, "Loop");
			GameObject gauge = Child(prefab, "Gauge");
			gauge.AddComponent<MeshRenderer>();
			gauge.AddComponent<exSpriteBorder>();
			Child(gauge, "GaugeOption").AddComponent<exSprite>();
			Part<exSpriteFont>(prefab, "TurnNum");
		});
		Host.AddPrefab("uip_hagan_supporter", prefab =>
		{
			Button(prefab, "Button", prefab, "OnPressedStartingButton").gameObject.AddComponent<exSprite>();
			Child(prefab, "Effect").AddComponent<Animator>();
			Child(prefab, "ButtonOff");
			Child(prefab, "SkillLimitCount").AddComponent<MeshRenderer>();
			for (int i = 1; i <= 5; i++) Child(prefab, "UseEyeOn" + i);
		});
		Host.AddPrefab("Prefabs/Quest/CollectTreasureUseSkillController", prefab => prefab.AddComponent<CollectTreasureUseSkillController>());
		Host.AddPrefab("uip_treasure_skill", prefab =>
		{
			Button(prefab, "Button", prefab, "OnPressedStartingButton").gameObject.AddComponent<exSprite>();
			Child(prefab, "Charge");
			Child(prefab, "Loop");
			Child(Child(prefab, "QuestRoot"), "ItemType1");
			Child(Child(prefab, "BattleRoot"), "ItemType1");
			Part<exSpriteFont>(prefab, "QuestCollectNum");
			Part<exSpriteFont>(prefab, "BattleCollectNum");
		});
		Host.AddPrefab("Prefabs/Quest/SynchropanelController", prefab => prefab.AddComponent<SynchroPanelController>());
		foreach (System.Type script in new[] { typeof(SupporterSkillDialog), typeof(SupporterSkillDialogCPC) })
		{
			Host.AddPrefab("Prefabs/System/" + script.Name, prefab =>
			{
				SupporterSkillDialog dialog = (SupporterSkillDialog)prefab.AddComponent(script);
				GameObject window = Get<GameObject>(dialog, "window");
				Button(dialog, "m_buttonOK", "OK", "OnOKButtonPressed", 0, window);
				Button(window, "Close", prefab, "OnCloseButtonPressed");
			});
		}
		// the CP challenge's assets that its dialog and its skill lay out (the step's evData and the supporter's
		// cardAssetName): the places of its cards (ButtonStartingCPC reads the children named Card3_), a card and the
		// magic circle (their Animation), the camera (CPCCamera finds the one that the skill films with) and the select
		// effect (its two effects)
		Host.AddPrefab("spt_cpc_position", prefab => Child(prefab, "Card3_1"));
		Host.AddPrefab("spt_cpc_card10", prefab => prefab.AddComponent<Animation>());
		Host.AddPrefab("spt_cpc_magic_circle", prefab => prefab.AddComponent<Animation>());
		Host.AddPrefab("spt_cpc_camera", prefab => Child(prefab, "Camera_Default").AddComponent<Camera>());
		Host.AddPrefab("spt_cpc_select", prefab =>
		{
			Child(prefab, "Select_Flash");
			Child(prefab, "Select_Loop");
		});
		// the CP challenge's supporter's bundle (its battleAction's assetName): a clip that plays by itself, whose event
		// SPACTION reaches the bundle's controller (OnRecvValueString), which fires the skill's effect then
		Host.AddPrefab("spt_cpc_supporter10", prefab =>
		{
			AnimationClip clip = new AnimationClip { name = "SpAction", length = 1f };
			clip.AddEvent(new AnimationEvent { functionName = "OnRecvValueString", stringParameter = "SPACTION", time = 0.5f });
			prefab.AddComponent<Animation>().clip = clip;
		});
		// the line that a heal draws to each card (the supporter's Regeneration): a ball and its line
		Host.AddPrefab("Prefabs/Battle/Effect/Ball", prefab => prefab.AddComponent<Ball>());
	}
}
