// Stands in for the host: what the prefabs of the event screens hold that the code reads (see Content.cs):
// the world map's event icons (event areas, the event portal, the gold dungeon), the event portal, the gold dungeon's
// map, the guild's menu, the area's event entrance and the event dungeons' window, the tower dungeon, the event area's
// special stages and the vote, the score event's banner and its scenes (idol cats, the expansion scene, the gallery),
// the Esterella event area and the prize box; with the named parts of the assets (epc_, epm_, uip_) that they take.
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddEvents()
	{
		Host.AddPrefab("Prefabs/World/WorldEventQuestArea", prefab => WorldEventIcon(prefab, "EventArea"));
		Host.AddPrefab("Prefabs/World/WorldEventPortal", prefab => WorldEventIcon(prefab, "EventPortal"));
		Host.AddPrefab("Prefabs/World/WorldGoldDungeonArea", prefab =>
		{
			WorldGoldDungeonArea area = prefab.AddComponent<WorldGoldDungeonArea>();
			Button(area, "m_buttonIcon", "GoldDungeon", "OnPressedButton");
			Get<GameObject>(area, "m_areaIcon").AddComponent<MeshRenderer>();
		});

		AddEventPortal();
		AddEventResults();
		AddScoreEventResultNoRank();
		AddEventAreaResults();
		AddPointResultBanners();
		AddTournamentPortal();
		AddEventResultKinds();
		AddRaidPortalParts();
		AddGoldDungeon();
		AddGuild();
		AddEventDungeons();
		AddTowerDungeon();
		AddVote();
		AddEventScenes();
		AddPrizeBox();
		AddAreaEvents();
		AddShouts();
		AddStageBanners();
		AddMarelessReverie();
		AddCardExchangeShop();
		AddReloaded2Banner();
		AddQuestRewardExplain();
		AddSacredWorldAndUHG();
		AddAreaItemShop();
		AddScoreEventBannerWithRewardItem();
		AddVoteResult();
		AddDungeonListBanners();
		AddDungeonPlayTypes();
	}

	// the deck that an event's quest starts with, and the list of decks to change it (as the stage window holds them)
	static void DeckChoice(Component script, string deckField, string decksField)
	{
		DeckSelector deck = Part<DeckSelector>(script, deckField);
		Child(deck.gameObject, "DeckCollision");
		DeckHolders(deck);
		DeckListManager decks = Part<DeckListManager>(script, decksField);
		Button(decks.m_deckList, "BackButton", decks.gameObject, "onClickBackBtn");
		Part<ScrollBarCtrl>(decks, "m_scrollBarRoot");
	}

	// a renderer that a script's field holds, on a child named as the field
	static Renderer Renderer(Component script, string field)
	{
		return Part<MeshRenderer>(script, field);
	}

	// the roots that a script's fields hold, under the root that it shows and hides
	static void Under(Component script, string root, params string[] fields)
	{
		foreach (string field in fields) Get<GameObject>(script, field).transform.parent = Get<GameObject>(script, root).transform;
	}

	// a part on each of three new children of that name and their number (a quest's sub missions)
	static T[] Parts<T>(GameObject parent, string name) where T : Component
	{
		return new[] { Part<T>(parent, name + 1), Part<T>(parent, name + 2), Part<T>(parent, name + 3) };
	}

	// a part on a new child of that name
	static T Part<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static void AddEventPortal()
	{
		// the event portal: its events one at a time (the arrows), each event's start to its quest list
		Host.AddPrefab("Prefabs/Event/Portal/EventPortalManager", prefab =>
		{
			EventPortalManager portal = prefab.AddComponent<EventPortalManager>();
			Get<GameObject>(portal, "m_resourceManagerObject").AddComponent<EventPortalResourceManager>();
		});
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalUI", prefab =>
		{
			EventPortalUI ui = prefab.AddComponent<EventPortalUI>();
			Renderer(ui, "m_bannerRendere");
			Renderer(ui, "m_charaRendere");
			// the start of the event shown, among the parts that show once the portal has its events
			GameObject moveUI = Get<GameObject>(ui, "m_moveUIRoot");
			moveUI.SetActive(false);
			Button(moveUI, "Start", prefab, "OnPressStartButton");
			Button(ui, "m_ruleButton", "Rules", "OnPressedEventRules");
			Button(ui, "m_backButton", "Back", "OnPressBackButton");
			Button(ui, "m_arrowLeft", "Left", "OnTapLeftArrow");
			Button(ui, "m_arrowRight", "Right", "OnTapRightArrow");
		});
		// the portal's asset (cmAst): the parts that the portal's UI takes by name
		Host.AddPrefab("epc_HighQuizPortal", prefab =>
		{
			GameObject buttonRoot = Child(prefab, "ButtonRoot");
			GameObject frameRoot = Child(prefab, "FrameRoot");
			Child(buttonRoot, "BG01");
			for (int i = 1; i <= 3; i++)
			{
				Child(buttonRoot, "Text0" + i);
				Child(frameRoot, "Frame0" + i);
			}
			Child(prefab, "PortalCharaBG");
			Child(prefab, "PortalMoveBG");
			Child(prefab, "PortalMoveEffect");
		});
		// the portal's map (mapAstNm): its camera
		Host.AddPrefab("epm_portal_map", prefab => Child(prefab, "CAMERA"));
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalQuestList", prefab => Part<TouchCollision>(prefab.AddComponent<EventPortalQuestList>(), "m_touchCollision"));
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalLevelButton", prefab =>
		{
			EventPortalLevelButton level = prefab.AddComponent<EventPortalLevelButton>();
			Set(level, "subMissionClearIconList", new[] { Part<exSprite>(prefab, "ClearIcon1"), Part<exSprite>(prefab, "ClearIcon2"), Part<exSprite>(prefab, "ClearIcon3") });
			// a level's three sub missions, as the event quest list's line holds them
			Set(level, "subMissionConditionTextList", Parts<SysFontText>(prefab, "SubMissionText"));
			Set(level, "m_cardIcon", new[] { Child(prefab, "RewardCard1"), Child(prefab, "RewardCard2"), Child(prefab, "RewardCard3") });
			Set(level, "m_commonIcon", Parts<exSprite>(prefab, "RewardIcon"));
			Set(level, "m_labelNum", Parts<exSpriteFont>(prefab, "RewardNum"));
			Set(level, "m_gotIcon", Parts<exSprite>(prefab, "GotIcon"));
			Button(prefab, "Level", prefab, "OnClick");
		});
		// a talk-only quest's line in the portal's quest list (its title and its mark of new): the line is its button
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalLevelTalkButton", prefab => Button(prefab.AddComponent<EventPortalLevelTalkButton>(), "obj_button_bg", "Story", "OnPressedBG"));
		// a level's deck choice: the deck that its quest starts with
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalDeckChoice", prefab =>
		{
			EventPortalDeckChoice choice = prefab.AddComponent<EventPortalDeckChoice>();
			Button(choice, "ButtonYes", "Yes", "OnPressedYes");
			Button(choice, "ButtonNo", "No", "OnPressedNo");
			Button(choice, "ButtonBack", "Back", "OnBackButton");
			DeckChoice(choice, "m_deckSelector", "m_deckListManager");
			Renderer(choice, "m_bannerRendere");
			Part<TouchCollision>(choice, "m_helperTouchCollision");
		});
	}

	static void AddGoldDungeon()
	{
		// the gold dungeon: its map of groups, each group's dialog of products
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonManager", prefab => prefab.AddComponent<GoldDungeonManager>());
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonMap", prefab =>
		{
			GoldDungeonMap map = prefab.AddComponent<GoldDungeonMap>();
			Button(map, "m_returnButton", "BackButton", "OnPressed");
		});
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonMapPoint", prefab => Button(prefab.AddComponent<GoldDungeonMapPoint>().gameObject, "Group", prefab, "OnPressed"));
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonQuestDialog", prefab =>
		{
			GoldDungeonQuestDialog dialog = prefab.AddComponent<GoldDungeonQuestDialog>();
			Button(dialog, "m_backButton", "BackButton", "OnPressed");
		});
		// a quest's detail in the group's dialog: its price, its rewards, its picture book
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonQuestDetailWindow", prefab =>
		{
			GoldDungeonQuestDetailWindow detail = prefab.AddComponent<GoldDungeonQuestDetailWindow>();
			Renderer(detail, "m_itemIcon");
			Part<SwitchModeButton>(detail, "m_switchButton");
			Button(detail, "m_pictBookButton", "PictBookButton", "OnPressed");
			Button(detail, "m_smallPictBookButton", "SmallPictBookButton", "OnPressed");
			Button(prefab, "BuyButton", prefab, "OnPressed");
		});
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonRewardItem", prefab => prefab.AddComponent<GoldDungeonRewardItem>());
		Host.AddPrefab("Prefabs/GoldDungeon/GoldDungeonProductBanner", prefab =>
		{
			prefab.AddComponent<EX2D_Button>();
			prefab.AddComponent<MeshRenderer>();
		});
	}

	static void AddGuild()
	{
		// the guild: its menu, with the guild master and the guild battle event's score and rank
		Host.AddPrefab("Prefabs/Guild/GuildMain", prefab => prefab.AddComponent<GuildManager>());
		Host.AddPrefab("Prefabs/Guild/GuildMenu", prefab =>
		{
			GuildMenu menu = prefab.AddComponent<GuildMenu>();
			Get<GameObject>(menu, "obj_chara").AddComponent<MeshRenderer>();
			Get<GameObject>(menu, "m_banner").AddComponent<MeshRenderer>();
			Get<GameObject>(menu, "m_evChara").AddComponent<MeshRenderer>();
			Get<GameObject>(menu, "m_eventRankObj").AddComponent<GuildEventRankCtrl>();
			Get<GameObject>(menu, "m_rankDisable").AddComponent<exSprite>();
			Button(menu, "button_tournament", "Tournament", "OnPressedTournament", 0, Get<GameObject>(menu, "obj_button"));
			Button(menu, "m_history", "History", "OnPvnEventHistory");
			Button(menu, "m_buttonRanking", "Ranking", "OnPressedEventRanking");
			Button(menu, "m_buttonRules", "Rules", "OnPressedEventRules");
			// the PvN point shop, shown while the server says that it is open
			Button(Get<GameObject>(menu, "m_pvnOlympicShopObject"), "PvnPointShop", prefab, "OnPvnOlympicPointShop");
		});
		Host.AddPrefab("Prefabs/Guild/GuildEventNumber", prefab => prefab.AddComponent<exSpriteAnimation>());
		// the guild battle event's ranking: the player's place, a page of places (its rows at the path that the code names)
		Host.AddPrefab("Prefabs/Guild/GuildEventRanking", prefab =>
		{
			GuildEvRanking ranking = prefab.AddComponent<GuildEvRanking>();
			RankingRow(Part<GuildEvRankingList>(ranking, "m_playerRank"));
			Get<GameObject>(ranking, "m_banner").AddComponent<MeshRenderer>();
			Button(ranking, "m_rightArrow", "Next", "OnPressedArrowR").gameObject.AddComponent<MeshRenderer>();
			Button(ranking, "m_leftArrow", "Previous", "OnPressedArrowL").gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "Back", prefab, "OnPressedBack");
			Button(prefab, "Daily", prefab, "OnPressedDailyRanking");
			Button(prefab, "Total", prefab, "OnPressedTotalRanking");
		});
		Host.AddPrefab("prefabs/Guild/GuildEventRankingList", prefab => Button(RankingRow(prefab.AddComponent<GuildEvRankingList>()).gameObject, "Rank", prefab, "OnPressedBG"));
	}

	static void AddEventDungeons()
	{
		// the area's event entrance (its button the entrance itself; m_NewState the badge that says it has news) and the
		// event dungeons' window that it opens: its dungeon list, then a dungeon's quests
		Host.AddPrefab("Prefabs/Area/AreaGuild", prefab => Button(prefab.AddComponent<AreaGuild>().gameObject, "Guild", prefab, "OnGuildPressed"));
		// the gold dungeon's entrance on its map
		Host.AddPrefab("Prefabs/World/GuildOnWorld", prefab => Button(prefab.AddComponent<AreaGuild>().gameObject, "Guild", prefab, "OnGuildPressed"));
		Host.AddPrefab("Prefabs/Guild/GuildEventQuest", prefab =>
		{
			GuildEventQuest quest = prefab.AddComponent<GuildEventQuest>();
			Button(quest, "ButtonYes", "Yes", "OnPressedYes");
			Button(quest, "ButtonNo", "No", "OnPressedNo");
			Button(quest, "ButtonBack", "Back", "OnBackButton");
			DeckChoice(quest, "Deck", "m_deckListManager");
			Part<ScrollBarCtrl>(Part<HelperListManager>(quest, "helperList"), "m_scrollBarRoot");
			Part<TouchCollision>(quest, "helperTouchCollision");
			Part<TouchCollision>(quest, "helperDetailTouchCollision");
		});
		// the quest list's menu of modes (an event's quests of other modes): a button for each mode
		Host.AddToPrefab("Prefabs/Quest/QuestListMenu", prefab =>
		{
			SwitchModeButton modes = Get<SwitchModeButton>(prefab.GetComponent<QuestListMenu>(), "m_SwitchModeButton");
			foreach (DifficultyMode mode in new[] { DifficultyMode.Easy, DifficultyMode.Normal, DifficultyMode.Hard, DifficultyMode.Extra })
			{
				Button(modes, "m_Menu" + mode, mode.ToString(), "On" + mode + "Selected");
			}
		});
		Host.AddPrefab("Prefabs/Quest/QuestListCollision", prefab => prefab.AddComponent<TouchCollision>());
		Host.AddPrefab("Prefabs/Quest/QuestList", prefab => Part<ScrollBarCtrl>(prefab.AddComponent<QuestListManager>(), "m_scrollBarRoot"));
		// a score event's banner on the event window: its points, the next class's, and its event's scenes
		Host.AddPrefab("Prefabs/Guild/ScoreEventBanner", prefab =>
		{
			ScoreEventBanner banner = prefab.AddComponent<ScoreEventBanner>();
			Renderer(banner, "m_scoreEventBanner");
			Renderer(banner, "m_scoreEventRankIcon");
			Renderer(banner, "m_itemShopIcon");
			Button(banner, "m_itemShopButton", "Shop", "OnItemShopButton");
			Button(banner, "m_galleryButton", "Gallery", "OnGalleryButton").gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
			Button(prefab, "IdolCats2", prefab, "OnIdolCats2Button");
			Button(prefab, "Expansion", prefab, "OnPressedEventExpansionSceneButton");
		});
		// the collect event's banner (the event's banner asset): the points, the pieces and the special ones collected,
		// the next reward
		Host.AddPrefab("uip_collect_piece", prefab =>
		{
			foreach (string font in new[] { "TotalPoint", "NextPoint", "PieceCount" }) Part<exSpriteFont>(prefab, font);
			foreach (string piece in new[] { "LockTotalPtImage", "BluePiece", "PinkPiece", "YellowPiece" }) Child(prefab, piece);
			GameObject reward = Child(prefab, "RewardItemRoot");
			Part<exSprite>(reward, "RewardItem");
			Part<exSpriteFont>(reward, "RewardText");
		});
		Host.AddPrefab("Prefabs/Guild/GuildEventQuestList", prefab =>
		{
			GuildEventQuestList item = prefab.AddComponent<GuildEventQuestList>();
			Button(item, "obj_button_bg", "Item", "OnPressedBG");
			Get<GameObject>(item, "m_Banner").AddComponent<MeshRenderer>();
			Set(item, "subMissionClearIconList", new[] { Part<exSprite>(prefab, "ClearIcon1"), Part<exSprite>(prefab, "ClearIcon2"), Part<exSprite>(prefab, "ClearIcon3") });
			// a quest's three sub missions: each one's text, its reward (a card's icon, or another reward's icon and
			// amount) and its mark of got
			Set(item, "subMissionConditionTextList", Parts<SysFontText>(prefab, "SubMissionText"));
			Set(item, "m_cardIcon", new[] { Child(prefab, "RewardCard1"), Child(prefab, "RewardCard2"), Child(prefab, "RewardCard3") });
			Set(item, "m_commonIcon", Parts<exSprite>(prefab, "RewardIcon"));
			Set(item, "m_labelNum", Parts<exSpriteFont>(prefab, "RewardNum"));
			Set(item, "m_gotIcon", Parts<exSprite>(prefab, "GotIcon"));
		});
		// a talk-only quest's line in the quest list (its title and its mark of new): the line is its button
		Host.AddPrefab("Prefabs/Guild/GuildEventQuestTalkScriptListWithNew", prefab => Button(prefab.AddComponent<GuildEventQuestTalkScriptList>().gameObject, "Story", prefab, "OnPressedBG"));
	}

	static void AddTowerDungeon()
	{
		// the tower dungeon: the player's floor, its deck and challenge, the floors' list, its rules and its enemies' pages
		Host.AddPrefab("Prefabs/Event/TowerDungeon/TowerDungeonManager", prefab => Part<TowerDungeonResourceManager>(prefab.AddComponent<TowerDungeonManager>(), "m_resourceManagerObject"));
		Host.AddPrefab("Prefabs/Event/TowerDungeon/TowerDungeonUI", prefab =>
		{
			TowerDungeonUIController ui = prefab.AddComponent<TowerDungeonUIController>();
			ui.obj_window = Child(prefab, "obj_window");
			Button(ui, "m_backButton", "Back", "OnBackButton");
			DeckChoice(ui, "m_deckSelector", "m_deckListManager");
			Button(prefab, "Yes", prefab, "OnPressedYes");
			Button(prefab, "Floors", prefab, "OnTowerDungeonList");
			Button(prefab, "Rules", prefab, "OnRulePage");
			Button(prefab, "EnemyStatus", prefab, "OnTapEnemyStatus");
		});
		Host.AddPrefab("Prefabs/Event/TowerDungeon/TowerDungeonQuestList", prefab =>
		{
			TowerDungeonQuestList list = prefab.AddComponent<TowerDungeonQuestList>();
			Part<TouchCollision>(list, "m_touchCollision");
			Button(prefab, "Close", prefab, "OnBuckButton");
		});
		Host.AddPrefab("Prefabs/Event/TowerDungeon/TowerDungeonFloor", prefab => Button(prefab.AddComponent<TowerDungeonFloorLevelButton>().gameObject, "Floor", prefab, "OnPressBG"));
	}

	static void AddAreaEvents()
	{
		// the Die event area: the team that the player is with (its name and emblem), its colours' frame, its leader
		Host.AddPrefab("Prefabs/Area/Event/DieEventArea", prefab => Button(prefab.AddComponent<DieEventAreaManager>(), "BackButton", "Back", "OnBackButton"));
		Host.AddPrefab("Prefabs/Area/Event/DieEventAreaUI", prefab => Renderer(prefab.AddComponent<DieEventAreaUI>(), "m_emblemRenderer"));
		Host.AddPrefab("Prefabs/Area/Event/DieEventAreaFrame", prefab =>
		{
			DieEventAreaFrame frame = prefab.AddComponent<DieEventAreaFrame>();
			Renderer(frame, "m_leftRenderer");
			Renderer(frame, "m_rightRenderer");
		});
		Host.AddPrefab("Prefabs/System/Neko/Navigator", prefab => prefab.AddComponent<NavigatorManager>());
		// the Die event's headquarters (the area's special stage): the team's banner, the player's points and rank, the
		// next reward
		Host.AddPrefab("Prefabs/Event/Die/DieEventHQDialog", prefab =>
		{
			DieEventHQDialog hq = prefab.AddComponent<DieEventHQDialog>();
			Renderer(hq, "m_bannerRenderer");
			Part<GuildEventRankCtrl>(hq, "m_rankCtrl");
			Button(prefab, "Back", prefab, "OnPressedBack");
			Button(prefab, "Move", prefab, "OnPressedMove");
			Button(prefab, "Rule", prefab, "OnPressedRule");
		});
		// the headquarters' Move: the teams to move to (each its leader and its move button), the rules, close
		Host.AddPrefab("Prefabs/Event/Die/DieEventMoveDialog", prefab =>
		{
			DieEventMoveDialog move = prefab.AddComponent<DieEventMoveDialog>();
			Button(move, "m_closeButton", "Close", "OnPressedBack");
			Button(prefab, "Rule", prefab, "OnPressedRule");
		});
		// the words of the team's leader after a first move to it (the team's choice effect played): OK
		Host.AddPrefab("Prefabs/Event/Die/DieEventMoveConfirmDialog", prefab => Button(prefab.AddComponent<DieEventMoveConfirmDialog>(), "m_moveButton", "OK", "OnPressedOKButton"));
		foreach (string team in new[] { "Prefabs/Event/Die/DieEventMoveItem_H", "Prefabs/Event/Die/DieEventMoveItem_H_Boss" })
		{
			Host.AddPrefab(team, prefab =>
			{
				DieEventMoveItem item = prefab.AddComponent<DieEventMoveItem>();
				Renderer(item, "m_teamRender");
				Button(item, "m_moveButton", "MoveTeam", "OnPressedMoveButton");
			});
		}

		// the Kony event area: its evidence notes' button, the notes (the testimonies and the evidence, each a card),
		// a collected one's detail
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEventArea", prefab => Button(prefab.AddComponent<KonyEventAreaManager>(), "BackButton", "Back", "OnBackButton"));
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEvidenceUIButton", prefab => prefab.AddComponent<EX2D_Button>().MethodToInvoke = "OnPressedEvidenceUIButton");
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEvidenceManager", prefab =>
		{
			KonyEvidenceManager notes = prefab.AddComponent<KonyEvidenceManager>();
			Button(notes, "m_backButtonObj", "Back", "OnBackButtonPressed");
			Button(prefab, "SketchMap", prefab, "OnUIButtonPressed");
		});
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEvidenceListUIManager", prefab => Under(prefab.AddComponent<KonyEvidenceListUIManager>(), "m_rootObj", "m_witnessObjRoot", "m_evidenceObjRoot"));
		// the notes' sketch map (the notes' SketchMap): its corners, tables and members, each a touchable object, the
		// drum reel that lists what to put on one, and its buttons to see the answer and to reset all the reports
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonySketchMapUIManager", prefab =>
		{
			KonySketchMapUIManager map = prefab.AddComponent<KonySketchMapUIManager>();
			Under(map, "m_rootObj", "m_cornerObjRoot", "m_tableObjRoot", "m_memberObjRoot", "m_UIRoot");
			Button(Get<GameObject>(map, "m_UIRoot"), "ShowAnswer", prefab, "OnPressedShowAnswerButton");
			Button(Get<GameObject>(map, "m_UIRoot"), "AllReset", prefab, "OnPressedAllResetButton");
		});
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyScrollItemReel", prefab =>
		{
			KonyScrollDrumReel reel = prefab.AddComponent<KonyScrollDrumReel>();
			Set(reel, "m_scrollItems", new[] { Part<KonySketchMapScrollItem>(prefab, "Item1"), Part<KonySketchMapScrollItem>(prefab, "Item2"), Part<KonySketchMapScrollItem>(prefab, "Item3") });
			Part<ScrollBarCtrl>(reel, "m_scrollBarRoot");
			Part<TouchCollision>(reel, "m_touchCollision");
			Button(prefab, "OK", prefab, "OnPressedOKButton");
			Button(prefab, "Close", prefab, "OnPressedCloseButton");
		});
		// an object of the sketch map (a corner, the stage, a table, a member): pressed, it opens the reel
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonySketchMapTouchableObject", prefab => Button(prefab.AddComponent<KonySketchMapTouchableObject>(), "m_button", "MapObject", "OnButtonPressed"));
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEvidenceListTouchableObject", prefab => Button(prefab.AddComponent<KonyEvidenceListTouchableObject>(), "m_button", "Note", "OnButtonPressed"));
		Host.AddPrefab("Prefabs/Area/Event/Kony/KonyEvidenceDetailDialog", prefab =>
		{
			KonyEvidenceDetailDialog dialog = prefab.AddComponent<KonyEvidenceDetailDialog>();
			Get<GameObject>(dialog, "m_cardIcon").AddComponent<MeshRenderer>();
			Button(dialog, "m_okButton", "OK", "OnOKButtonPressed");
		});

		// the EVE event area: its button to the leader cards that the player holds, their list (each card's level and
		// skill) and the cards that the event asks for
		Host.AddPrefab("Prefabs/Area/Event/EVE/EVEEventArea", prefab => Button(prefab.AddComponent<EVEEventAreaManager>(), "BackButton", "Back", "OnBackButton"));
		Host.AddPrefab("Prefabs/Area/Event/EVE/EVEEventButton", prefab =>
		{
			prefab.AddComponent<EX2D_Button>().MethodToInvoke = "OnPressedEVEEventButton";
			Renderer(prefab.AddComponent<EVEEventButton>(), "m_Icon");
		});
		Host.AddPrefab("Prefabs/Event/EVE/HoldLIConfirm", prefab =>
		{
			HoldLIConfirm hold = prefab.AddComponent<HoldLIConfirm>();
			Button(hold, "m_btnLCL", "LeaderCards", "OnPressedHoldLCLTag");
			Button(hold, "m_btnItem", "Cards", "OnPressedHoldItemTag");
			Renderer(hold, "m_btnLCLRenderer");
			Renderer(hold, "m_bannerRenderer");
			Renderer(hold, "m_modelBG");
			// a leader card's edit: its model and its skills, one shown (the selected one marked) and the next beside it
			Part<EVEModelCtrl>(hold, "m_EVEModelCtrl");
			HorizontalSkillList skills = Part<HorizontalSkillList>(hold, "m_HorizontalSkillList");
			foreach (string skill in new[] { "m_MainSkill", "m_SubSkill" }) SkillShort(Part<LCLItemSKillShort>(skills, skill));
			// its close: back from a leader card's edit to the list, else the window closed (the area's Back shown again)
			Button(prefab, "Close", prefab, "Close");
		});
		Host.AddPrefab("Prefabs/Event/EVE/LCLItem", prefab =>
		{
			LCLItem item = prefab.AddComponent<LCLItem>();
			Renderer(item, "m_LCLIconRenderer");
			Renderer(item, "m_PlugRenderer");
			Part<LCLItemSKill>(item, "m_LCLItemSKill");
			Button(item, "m_EditButton", "Edit", "OnPressedEditButton");
		});
		// the leader card that supports an EVE area's quest (the event's leader card of the deck's leader), beside the
		// quest's deck: its level, colour, skill and edit; else the picture of no support
		Host.AddPrefab("Prefabs/Event/EVE/LCLItemShort", prefab =>
		{
			LCLItemShort item = prefab.AddComponent<LCLItemShort>();
			GameObject support = Get<GameObject>(item, "m_SupportObj");
			Renderer(item, "m_LCLIconRenderer").transform.parent = support.transform;
			Renderer(item, "m_LCLNoSupportRenderer").transform.parent = Get<GameObject>(item, "m_NoSupportObj").transform;
			Set(item, "m_Bg", new[] { Child(support, "BgYellow"), Child(support, "BgRed"), Child(support, "BgPink") });
			SkillShort(Part<LCLItemSKillShort>(item, "m_LCLItemSKillShort")).transform.parent = support.transform;
			Button(item, "m_EditButton", "Edit", "OnPressedEditButtonDelegate", 0, support);
			Button(prefab, "Rules", prefab, "OnPressedRuleBtn");
		});
		// the edit's list of the leader card's skills (each a skill's line, its button the choice), and its close
		Host.AddPrefab("Prefabs/Event/EVE/LCLItemSkillList", prefab => Button(prefab.AddComponent<LCLItemSkillList>().gameObject, "Close", prefab, "OnPressedCloseButton"));
		Host.AddPrefab("Prefabs/Event/EVE/LCLItemSKillShort", prefab => SkillShort(prefab.AddComponent<LCLItemSKillShort>()));
		Host.AddPrefab("Prefabs/Event/EVE/EVEItemWithHintDialog", prefab =>
		{
			Renderer(prefab.AddComponent<EVEItemWithHintDialog>(), "m_IconRenderer");
			Button(prefab, "Card", prefab, "OnPressedItem");
		});
	}

	// a leader card's skill shown in a line: its choice (a button) and the mark of the one chosen
	static LCLItemSKillShort SkillShort(LCLItemSKillShort skill)
	{
		Button(skill, "m_SelectedButton", "Skill", "OnSkillSelectd");
		Get<GameObject>(skill, "m_SelectedIcon").AddComponent<exSprite>().gameObject.AddComponent<_ImageTrans03>();
		return skill;
	}

	static void AddPrizeBox()
	{
		// the Esterella event area: its area map, and its gacha of the prize box
		Host.AddPrefab("Prefabs/Area/Event/Esterella/EsterellaEventArea", prefab =>
		{
			EsterellaEventAreaManager area = prefab.AddComponent<EsterellaEventAreaManager>();
			Button(area, "BackButton", "Back", "OnBackButton");
			Button(area, "m_gachaButtonObj", "PrizeBox", "OnPressedGachaButton");
			Set(area, "m_gachaButtonRenderer", Get<GameObject>(area, "m_gachaButtonObj").AddComponent<MeshRenderer>());
			Part<PrizeBoxPointGenerator>(area, "m_pointGenerator");
		});
		// the area's point generator (ptPlaceAst): its button
		Host.AddPrefab("uip_prize_generator", prefab =>
		{
			Button(Child(prefab, "ROOT"), "BUTTON", null, "OnPressedGenerateButton");
			Child(prefab, "ROOT_EFFECT");
			Child(prefab, "ROOT_FINISH");
			Child(prefab, "ROOT_TRAIL");
		});
		// the prize box: its menu with the box's cards, the points and a draw's cost
		Host.AddPrefab("Prefabs/Event/PrizeBox/PrizeBoxMain", prefab => prefab.AddComponent<PrizeBoxManager>());
		Host.AddPrefab("Prefabs/Event/PrizeBox/PrizeBoxMenu", prefab =>
		{
			PrizeBoxMenu menu = prefab.AddComponent<PrizeBoxMenu>();
			Renderer(menu, "titleRenderer");
			Button(menu, "singleButton", "Draw", "OnSinglePrizeBoxButton");
			Button(menu, "multiButton", "DrawMany", "OnMultiPrizeBoxButton");
			Button(menu, "resetButton", "Reset", "OnResetButton");
			Button(prefab, "Back", prefab, "OnBackButton");
			Button(prefab, "Rules", prefab, "OnRuleButton");
		});
		// a draw's scene: the card drawn behind the box's door (its window and rarity are the gacha's, GachaEventUI)
		Host.AddPrefab("Prefabs/Event/PrizeBox/PrizeBoxEvent", prefab =>
		{
			PrizeBoxEvent draw = prefab.AddComponent<PrizeBoxEvent>();
			Get<GameObject>(draw, "obj_chara_card").AddComponent<MeshRenderer>();
			Get<GameObject>(draw, "obj_chara_shadow").AddComponent<MeshRenderer>();
			Button(prefab, "Skip", prefab, "OnPressedButton");
		});
		// a draw's result: the card drawn with its status, another draw and the way back to the menu
		Host.AddPrefab("Prefabs/Event/PrizeBox/PrizeBoxResult", prefab =>
		{
			PrizeBoxResult result = prefab.AddComponent<PrizeBoxResult>();
			Get<GameObject>(result, "cardObject").AddComponent<MeshRenderer>();
			Get<GameObject>(result, "legendCardObject").AddComponent<MeshRenderer>();
			Button(result, "buttonSpecialSkill", "SpecialSkill", "OnPressedSpecialSkill");
			Button(result, "buttonAnswerSkill", "AnswerSkill", "OnPressedAnswerSkill");
			Button(result, "m_oneMoreObject", "DrawAgain", "OnSinglePrizeBoxButton");
			Button(result, "m_multiMoreObject", "DrawManyAgain", "OnMultiPrizeBoxButton");
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Event/PrizeBox/PrizeBoxMenuListItem", prefab => Button(prefab.AddComponent<PrizeBoxMenuListItem>(), "detailButton", "Detail", "OnPressedDetailButton"));
		Host.AddPrefab("Prefabs/System/Dialog/ImageDialog", prefab =>
		{
			ImageDialog dialog = prefab.AddComponent<ImageDialog>();
			Renderer(dialog, "m_image");
			Button(dialog, "m_okButton", "OK", "OnOKButtonPressed");
		});
	}

	static void AddEventScenes()
	{
		// the idol cats event's scene: its stage asset (background, the production's fans) built by IdolCats2Base
		Host.AddPrefab("Prefabs/Event/IdolCats2/IdolCats2SceneManager", prefab => Button(prefab.AddComponent<IdolCats2SceneManager>(), "m_returnButton", "Back", "OnClickReturn"));
		Host.AddPrefab("uip_idolcats_stage", prefab =>
		{
			Child(prefab, "background").AddComponent<exSprite>();
			Child(prefab, "IdolRoot");
			Button(prefab, "SkipCollision", null, "OnClickSkipCollision");
			GameObject ui = Child(prefab, "UIRoot");
			Button(ui, "genre_btn", null, "OnClickGenreButton");
			GameObject production = Child(ui, "ui_production");
			foreach (string text in new[] { "pt", "nextPt", "Text" })
			{
				Child(production, text).AddComponent<SysFontText>();
			}
			Child(production, "gauge").AddComponent<exSpriteBorder>();
			// the production's frame, its bonus (a font of its own) and the fans that a quest brought (its result's second page)
			Child(production, "frame").AddComponent<MeshRenderer>();
			Child(production, "bonusPtRoot");
			Child(Child(production, "increFanRoot"), "increNum").AddComponent<SysFontText>();
			IdolDetail(Child(prefab, "DetailRoot"));
		});
		// the event's bonus in its own font (the production's bonus)
		Host.AddPrefab("Prefabs/Font/EventScoreBonusFont", prefab => prefab.AddComponent<exSpriteFont>());
		// the event's expansion scene (the laboratory of the Reloaded2 event: its asset, uip_ + mainAstName)
		Host.AddPrefab("Prefabs/Event/Common/EventExpansionSceneManager", prefab => Button(prefab.AddComponent<EventExpansionSceneManager>(), "m_returnButton", "Back", "OnClickReturn"));
		Host.AddPrefab("uip_lab", prefab =>
		{
			Child(prefab, "COMMENT_TEXT").AddComponent<exSprite>();
			// the awake skill's and the rules' buttons, sent to the laboratory's controller (GrowUpAvatarSceneController)
			Button(prefab, "SKILL_INFO_BUTTON", prefab, "OnPushedSkillButton");
			Button(prefab, "RULE_BUTTON", prefab, "OnPushedRuleButton");
			GameObject board = Child(prefab, "AVATAR_BOARD");
			Child(board, "CHARACTOR_BIG_ICON").AddComponent<exSprite>();
			Child(board, "GROW_UP_BUTTON_1");
			Child(board, "CIRCUIT_1");
			GameObject footer = Child(prefab, "FOOTER");
			Child(footer, "POINT_TEXT").AddComponent<exSpriteFont>();
			foreach (string avatar in new[] { "REGULU", "TAISHI", "FALSA", "TERRA", "ALL" })
			{
				Child(footer, avatar);
				GameObject change = Child(footer, "AVATAR_CHANGE_" + avatar);
				change.AddComponent<EX2D_Button>();
				Child(change, "ACTIVE");
				Child(change, "DISABLE");
				Child(change, "SELECTED");
			}
		});
		// a grow-up's dialog in the laboratory (its awake skill, title and text): OK, or yes and no (found by name)
		Host.AddPrefab("Prefabs/Area/Event/UHG/AreaAwakeFacilityImproveResultDialog", prefab =>
		{
			AreaAwakeFacilityImproveResultDialog dialog = prefab.AddComponent<AreaAwakeFacilityImproveResultDialog>();
			Button(dialog, "m_okButton", "ButtonOK", "OnOKButtonPressed");
			Button(dialog, "m_yesButton", "ButtonYes", "OnYesButtonPressed");
			Button(dialog, "m_noButton", "ButtonNo", "OnNoButtonPressed");
		});
		// the event's gallery (its pictures, from the score event's banner)
		Host.AddPrefab("Prefabs/Gallery/GallerySceneManager", prefab =>
		{
			GallerySceneManager gallery = prefab.AddComponent<GallerySceneManager>();
			Button(gallery, "m_returnButton", "Back", "OnClickReturn");
			Button(gallery, "m_leftButton", "Left", "OnClickLeft");
			Button(gallery, "m_rightButton", "Right", "OnClickRight");
			// the picture's touch: its zoom once all its pieces are open, else the hint to get them
			BoxCollider keyVisual = Get<BoxCollider>(gallery, "m_touchCollider");
			keyVisual.name = "KeyVisual";
			Button(keyVisual.transform.parent.gameObject, "KeyVisual", prefab, "OnClickKeyVisual");
			// the list of the event's pictures that the picture's title opens: an item for each picture, its button picks it
			GalleryScrollViewDialog list = Part<GalleryScrollViewDialog>(gallery, "m_eventListDialog");
			Set(list, "scrollList", ScrollList<VerticalScrollList>(Child(list.gameObject, "scrollList")));
			Button(list, "backButton", "Close", "OnClickClose");
			Part<UIGrid>(list, "m_grid");
			GalleryScrollViewDialogItem item = Get<GameObject>(list, "m_itemBase").AddComponent<GalleryScrollViewDialogItem>();
			Set(item, "m_button", Button(item.gameObject, "Picture", list.gameObject, "OnSelectItem"));
			Part<UIScrollListItem>(item, "m_scrollItem");
		});
		// a picture of the gallery: its image, its frame and the 15 pieces not yet open over it (named by their number)
		Host.AddPrefab("Prefabs/Gallery/GalleryKeyVisualWindow", prefab =>
		{
			GalleryKeyVisualWindow window = prefab.AddComponent<GalleryKeyVisualWindow>();
			Renderer(window, "m_imageRenderer");
			Renderer(window, "m_frameRenderer");
			Transform pieces = Get<Transform>(window, "m_notOpenPieceRoot");
			for (int i = 1; i <= GallerySceneManager.PIECE_NUM; i++) Part<MeshRenderer>(pieces.gameObject, "Piece" + i.ToString("D2"));
		});
		// a picture's title: pressed, it opens the list of the pictures
		Host.AddPrefab("Prefabs/Gallery/GalleryKeyVisualTitleWindow", prefab => Button(prefab.AddComponent<GalleryKeyVisualTitleWindow>(), "m_button", "Title", "OnPressedTitle"));
		// the quiz genres to choose (the idol cats' genre button): a button for each genre (its ButtonID the genre's bit)
		// with its mark of chosen, and the close that hands the choice back
		Host.AddPrefab("Prefabs/TopMenu/SelectGenre", prefab =>
		{
			SelectGenre select = prefab.AddComponent<SelectGenre>();
			UserStatusData.SELECT_GENRE_BIT[] genres = { UserStatusData.SELECT_GENRE_BIT.Geinou, UserStatusData.SELECT_GENRE_BIT.Anime, UserStatusData.SELECT_GENRE_BIT.Bunkei, UserStatusData.SELECT_GENRE_BIT.Rikei, UserStatusData.SELECT_GENRE_BIT.Seikatu, UserStatusData.SELECT_GENRE_BIT.Sports };
			EX2D_Button[] buttons = new EX2D_Button[genres.Length];
			GameObject[] marks = new GameObject[genres.Length];
			for (int i = 0; i < genres.Length; i++)
			{
				buttons[i] = Button(prefab, genres[i].ToString(), prefab, "OnPressedGenre", (int)genres[i]);
				marks[i] = Child(buttons[i].gameObject, "Check");
			}
			Set(select, "m_genreButtons", buttons);
			Set(select, "m_checkMarks", marks);
			Button(prefab, "Close", prefab, "OnPressedClose");
		});
		// a card's awake ball, which the laboratory's grow-up buttons show (the cards' status view shows it too)
		Host.AddPrefab("Prefabs/Card/CardAwakeBall", prefab => prefab.AddComponent<CardAwakeBall>());
		// an idol of the production: its icon, its quiz genre, and its fans on its base
		Host.AddPrefab("uip_idolcats_idol", prefab =>
		{
			Button(prefab, "Icon", null, "OnPushIdol").gameObject.AddComponent<MeshRenderer>();
			Part<exSprite>(prefab, "condition_0");
			Child(Child(Child(prefab, "Base"), "fanRoot"), "fan").AddComponent<SysFontText>();
		});
	}

	static void AddVote()
	{
		// the event area's special stage and picture book stage
		Host.AddPrefab("Prefabs/Area/AreaSpecial", prefab =>
		{
			AreaSpecial special = prefab.AddComponent<AreaSpecial>();
			special.m_Icon.gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "Special", prefab, "OnSpecialPressed");
		});
		Host.AddPrefab("Prefabs/Area/AreaPictBook", prefab =>
		{
			AreaPictBook book = prefab.AddComponent<AreaPictBook>();
			book.m_Icon.gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "PictBook", prefab, "OnPictBookPressed");
		});
		// the event's picture book (the picture book stage's): its cards, page by page, each card an icon (Cards.cs)
		Host.AddPrefab("Prefabs/Guild/GuildEventPictBookWindow", prefab =>
		{
			GuildEventPictBookWindow book = prefab.AddComponent<GuildEventPictBookWindow>();
			Button(book, "m_backButton", "PictBookBackButton", "OnPressed");
		});
		Host.AddPrefab("Prefabs/Guild/GuildEventPictBookCardList", prefab => SpriteButton(prefab.AddComponent<GuildEventPictBookCardList>(), "m_pageText", "Page", "OnPressedChange"));
		// the vote: its portal with the contest's two rankings, each ranking's entries
		Host.AddPrefab("Prefabs/Event/Vote/VoteMain", prefab => prefab.AddComponent<VoteManager>());
		Host.AddPrefab("Prefabs/Event/Vote/VotePortal", prefab =>
		{
			VotePortal portal = prefab.AddComponent<VotePortal>();
			foreach (string field in new[] { "m_bannerImg", "m_mcImg", "m_rankingTitle_L", "m_rankingTitle_R" })
			{
				Get<exSprite>(portal, field).gameObject.AddComponent<MeshRenderer>();
			}
			Set(portal, "m_rankListL", RankingItems(prefab, "RankL"));
			Set(portal, "m_rankListR", RankingItems(prefab, "RankR"));
			Part<VoteEntryInfoSelector>(portal, "m_entryInfoSelector");
			Button(portal, "m_goVoteButton", "GoVote", "OnGotoVoteButton");
			// the rankings' more (their places past the third) and its close, on the button that follows the rankings' edge
			GameObject more = Get<GameObject>(portal, "m_moreButton");
			Button(portal, "m_openButton", "More", "OnPressedMore", 0, more);
			Button(portal, "m_closeButton", "Less", "OnPressedClose", 0, more).gameObject.SetActive(false);
			Button(prefab, "Back", prefab, "OnBackButton");
			Button(prefab, "Rules", prefab, "OnPressedRule");
		});
		// a ranking's entries (the Kony event's list, of a contest of id 2, holds the same): the rankings' tabs, the rules
		foreach (string entries in new[] { "Prefabs/Event/Vote/VoteEntryList", "Prefabs/Event/Kony/KonyEventVoteEntryList" })
		{
			Host.AddPrefab(entries, prefab =>
			{
				VoteEntryList list = prefab.AddComponent<VoteEntryList>();
				Renderer(list, "m_msTabRenderer");
				Renderer(list, "m_mrTabRenderer");
				Button(list, "m_buttonBack", "Back", "OnBackButton");
				Button(list, "m_ruleButton", "Rules", "OnPressedRule");
				Button(prefab, "FirstRanking", prefab, "OnPressedMsTab");
				Button(prefab, "SecondRanking", prefab, "OnPressedMrTab");
			});
		}
		Host.AddPrefab("Prefabs/Event/Vote/VoteCollisionList", prefab => prefab.AddComponent<TouchCollision>());
		Host.AddPrefab("Prefabs/Event/Vote/VoteInfoListManager", prefab => Part<ScrollBarCtrl>(prefab.AddComponent<VoteInfoListManager>(), "m_scrollBarRoot"));
		foreach (string entry in new[] { "Prefabs/Event/Vote/VoteEntryItem", "Prefabs/Event/Kony/KonyEventVoteEntryItem" })
		{
			Host.AddPrefab(entry, prefab =>
			{
				VoteEntryItem item = prefab.AddComponent<VoteEntryItem>();
				Get<GameObject>(item, "m_CharaObj").AddComponent<MeshRenderer>();
				Button(item, "m_VoteButton", "ButtonVote", "OnPressedVoteButton");
			});
		}
		// an entry's vote: the points to give (more, fewer), the vote and the way back
		Host.AddPrefab("Prefabs/Event/Vote/VoteDialog", prefab =>
		{
			VoteDialog dialog = prefab.AddComponent<VoteDialog>();
			Get<GameObject>(dialog, "m_CharaObj").AddComponent<MeshRenderer>();
			Get<GameObject>(dialog, "m_NameObj").AddComponent<MeshRenderer>();
			Button(dialog, "m_VoteButton", "Vote", "OnPressedVoteButton");
			Button(dialog, "m_CloseButton", "Close", "OnPressedCloseButton");
			Button(dialog, "m_AcceptButton", "Accept", "OnPressedAcceptButton");
			Button(prefab, "Plus", prefab, "OnPressedPlusButton");
			Button(prefab, "Minus", prefab, "OnPressedMinusButton");
		});
		Host.AddPrefab("Prefabs/Event/Vote/VoteEntryInfo", prefab =>
		{
			VoteEntryInfo info = prefab.AddComponent<VoteEntryInfo>();
			Renderer(info, "m_charaRenderer");
			Renderer(info, "m_iconMain");
			Renderer(info, "m_iconBg");
			Renderer(info, "m_iconMsg");
		});
	}

	static void AddEventResults()
	{
		// the score event's result (the battle log's qstActScrEvent of rsltEventType 7), after the quest's result: the
		// score, the average answer time and the points counted up (a tap on the screen skips the count that runs), the
		// rewards got, one banner after another (all skipped at once, once asked), its OK back
		Host.AddPrefab("Prefabs/Result/ScoreEventResult", prefab =>
		{
			ScoreEventResult result = prefab.AddComponent<ScoreEventResult>();
			foreach (string field in new[] { "m_scoreRank", "m_avgAnswerRank", "m_totalRank", "m_eventIconRenderer", "m_charaIconRenderer" }) Renderer(result, field);
			Button(prefab, "Skip", prefab, "onSkipPressed");
			Button(result, "m_allSkipButton", "AllSkip", "OnPressAllSkip").gameObject.SetActive(false);
			Button(result, "m_buttomRetry", "Retry", "OnRetryButtonPressed");
			Button(prefab, "OK", prefab, "OnOKPressed");
		});
		// the rank event's result (rsltEventType 13): the clear turns, the average answer time and their points, the points
		// got and the total counted up (a tap on the screen skips the count that runs), the rewards got (all skipped at
		// once, once asked), its OK back
		Host.AddPrefab("Prefabs/Result/RankEventResultNew", prefab =>
		{
			RankEventResultNew result = PointResult<RankEventResultNew>(prefab);
			foreach (string field in new[] { "m_clearTurnRankTexture", "m_avgTimeRankTexture" }) Renderer(result, field);
		});
		// the score attack's result (the rsltEventType of no result of its own): the clear turns, the average answer time
		// and the points counted up (a tap on the screen skips the count that runs), its OK back
		Host.AddPrefab("Prefabs/Result/RankEventResult", prefab =>
		{
			RankEventResult result = prefab.AddComponent<RankEventResult>();
			foreach (string field in new[] { "m_TurnRank", "m_AvgAnswerRank", "m_BattleRank", "m_EventIconRenderer", "m_CharaIconRenderer" }) Renderer(result, field);
			Button(prefab, "Skip", prefab, "onSkipPressed");
			Button(result, "m_buttomRetry", "Retry", "OnRetryButtonPressed");
			Button(result, "m_buttomOK", "OK", "OnOKPressed");
		});
		// the score event's opening on its result (the answer's rsltAsset, eact_NAME): its first part played, its own BG
		Host.AddPrefab("eact_score_event", prefab =>
		{
			Child(prefab, "First").AddComponent<Animation>();
			Child(prefab, "BG");
		});
		// a reward's banner on the event results: the quest's clear rewards (each a card's icon or a reward's sprite)
		Host.AddPrefab("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClearRank", prefab =>
		{
			ScoreEventResultItemClearRank item = prefab.AddComponent<ScoreEventResultItemClearRank>();
			Renderer(item, "m_bgRenderer");
			Renderer(item, "m_rankIcon");
			RewardSprites(item);
		});
	}

	// what each point result (PointResultBase) holds: its rank's, event's, character's and total's renderers, the skip by
	// a tap on the screen, the skip of all the rewards (shown once asked), the retry and the OK; its own parts beside them
	static T PointResult<T>(GameObject prefab) where T : PointResultBase
	{
		T result = prefab.AddComponent<T>();
		foreach (string field in new[] { "m_eventRank", "m_eventIconRenderer", "m_charaIconRenderer", "m_totalScoreBgRenderer" }) Renderer(result, field);
		Button(prefab, "Skip", prefab, "OnSkipPressed");
		Button(result, "m_allSkipButton", "AllSkip", "OnPressAllSkip").gameObject.SetActive(false);
		Button(result, "m_buttomRetry", "Retry", "OnRetryButtonPressed");
		Button(prefab, "OK", prefab, "OnOKPressed");
		return result;
	}

	static void AddScoreEventResultNoRank()
	{
		// the score event's result without ranks (the battle log's qstActScrEvent of rsltEventType 8), after the quest's
		// result: its five parts played in turn (the score and its two bonuses moved in and counted up, the points got, the
		// total counted up to each reward reached and that reward's banner; a tap on the screen skips the part that runs, and
		// at the total or a reward asks to skip them all), the next reward beside the total, its OK back once all are shown
		Host.AddPrefab("Prefabs/Result/ScoreEventResultNoRank", prefab =>
		{
			ScoreEventResultNoRank result = prefab.AddComponent<ScoreEventResultNoRank>();
			Renderer(result, "m_eventIconRenderer");
			foreach (string field in new[] { "m_score", "m_allCorrectBonus", "m_unUsedSSAnswerBonus" }) Part<ScoreEventResultNoRankScoreAnimation>(result, field);
			Part<ScoreEventResultNoRankGetPointAnimation>(result, "m_getPoint");
			Part<ScoreEventResultNoRankTotalPointAnimation>(result, "m_totalPoint");
			Part<ScoreEventResultNoRankItemGetAnimation>(result, "m_itemGet");
			Button(prefab, "Skip", prefab, "onSkipPressed");
			Button(result, "m_buttomRetry", "Retry", "OnRetryButtonPressed");
			Button(prefab, "OK", prefab, "OnOKPressed");
		});
		// a reward's banner on that result: the reward reached (a card's icon and name, or a reward's sprite, count and name)
		// and the points that reached it
		Host.AddPrefab("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultNoRankItem", prefab => Renderer(prefab.AddComponent<ScoreEventResultNoRankItem>(), "m_bgRenderer"));
	}

	static void AddEventAreaResults()
	{
		// the tower dungeon's result (the battle log's qstActScrEvent of rsltEventType 22), after the quest's result: the
		// clear bonus, the points' ratio, the points got and the total counted up (a tap on the screen skips the count that
		// runs), the rewards got (all skipped at once, once asked), its OK back to the tower (its Retry greyed: the tower's
		// quests are not tried again)
		Host.AddPrefab("Prefabs/Result/TowerDungeonResult", prefab => PointResult<TowerDungeonResult>(prefab));
		// IdolCats2's result (rsltEventType 21): the combo, the clear turns and their points, the points' ratio, the rank,
		// the points got and the total counted up to the next class (the class reached: its effect over the character's
		// icon), the rewards got; its OK opens its second page, the production's stage (IdolCats2Base), which shows the
		// same OK and Retry once the production stays
		Host.AddPrefab("Prefabs/Result/IdolCats2Result", prefab =>
		{
			IdolCats2Result result = PointResult<IdolCats2Result>(prefab);
			Set(result, "m_okButton", prefab.transform.Find("OK").gameObject);
			Set(result, "m_retryButton", Get<GameObject>(result, "m_buttomRetry"));
		});
		// the piece collection's result (rsltEventType 25, and 18): the pieces' points, the clear turns, their rank and
		// points, the clear bonus, the points got and the total counted up (a tap on the screen skips the part that runs),
		// its OK back once all are shown, its Retry; the two labels of the event's item, which the collection's piece takes
		Host.AddPrefab("Prefabs/Result/CollectPieceOfWishEventResult", prefab =>
		{
			PointResult<CollectPieceOfWishEventResult>(prefab);
			Child(prefab, "EventItemTextSprite").AddComponent<exSprite>();
			Child(prefab, "EventItemNameSprite").AddComponent<exSprite>();
		});
		// the gallery's result (the battle log's GalleryEvent): the event's picture (GalleryKeyVisualWindow, under its
		// window root) with the hint, the pieces that the quest got opened one by one, then its OK
		Host.AddPrefab("Prefabs/Result/GalleryResult", prefab => Button(prefab.AddComponent<GalleryResult>(), "m_okButton", "OK", "OnPressedOK"));
		// the EVE event's result (the battle log's evInfo of the EVE area): a touch of the screen closes it
		Host.AddPrefab("Prefabs/Event/EVE/EVEEventResult", prefab => prefab.AddComponent<EVEEventResult>());
	}

	// the reward banners of the point results (PointResultBase): the class reached (its rewards one after another, a
	// card's icon or a reward's sprite and its name, the points that reached it, the class's icon) and the rewards of the
	// total reached (each a card's icon or a reward's sprite; IdolCats2's and the pirates' in a longer banner)
	static void AddPointResultBanners()
	{
		Host.AddPrefab("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClassUp", prefab =>
		{
			ScoreEventResultItemClassUp item = prefab.AddComponent<ScoreEventResultItemClassUp>();
			Renderer(item, "m_bgRenderer");
			Renderer(item, "m_rankIcon");
		});
		foreach (string banner in new[] { "ScoreEventResultItemTotalPoint", "ScoreEventResultItemTotalPointLong" })
		{
			Host.AddPrefab("Prefabs/Result/ScoreEventResultItemParts/" + banner, prefab =>
			{
				ScoreEventResultItemTotalPoint item = prefab.AddComponent<ScoreEventResultItemTotalPoint>();
				Renderer(item, "m_bgRenderer");
				RewardSprites(item);
			});
		}
	}

	// the ten rewards' sprites of a reward's banner, under its root
	static void RewardSprites(ScoreEventResultItemBase item)
	{
		exSprite[] rewards = new exSprite[10];
		for (int i = 0; i < rewards.Length; i++) rewards[i] = Part<exSprite>(Get<GameObject>(item, "m_root"), "Reward" + (i + 1));
		Set(item, "m_rewardSprite", rewards);
	}

	static void AddTournamentPortal()
	{
		// the tournament portal (an event portal of ptlType 2; its event's quests the tournament's rounds, the last the next
		// one): the bracket (a line from each entrant's place up to the round that it reached, its piece at the line's end,
		// its name plate), the next round's challenge, its sub missions, the study of the rounds (the portal's quest list)
		// and the back to the portal
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalTournament", prefab =>
		{
			EventPortalTonamentUIController tournament = prefab.AddComponent<EventPortalTonamentUIController>();
			GameObject parts = Get<GameObject>(tournament, "m_uiPartsRoot");
			Transform[] plates = new Transform[8], lines = new Transform[8], pieces = new Transform[8];
			for (int i = 0; i < 8; i++)
			{
				plates[i] = Child(parts, "NamePlate" + (i + 1)).transform;
				lines[i] = Child(parts, "Line" + (i + 1)).transform;
				pieces[i] = Child(parts, "Piece" + (i + 1)).transform;
			}
			Set(tournament, "m_namePlateRoot", plates);
			Set(tournament, "m_lineStartRoot", lines);
			Set(tournament, "m_moveIconRoot", pieces);
			Button(tournament, "m_nextButton", "Next", "OnPressedNext");
			Button(tournament, "m_reflectButton", "Reflect", "OnPressedReflect");
			Button(tournament, "m_backButton", "Back", "OnPressBackButton");
			Button(prefab, "SubMission", prefab, "OnPressSubMissionButton");
		});
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalTournamentLine", prefab => prefab.AddComponent<LineRenderer>());
		// the tournament portal's asset (cmAst): the entrants' name plates and pieces, the buttons' faces and the next's
		// text, the background, the trophy
		Host.AddPrefab("epc_HighQuizTournamentCommon", prefab =>
		{
			GameObject names = Child(prefab, "SchoolNameRoot");
			GameObject icons = Child(prefab, "IconRoot");
			for (int i = 1; i <= 8; i++)
			{
				Part<exSprite>(names, "name" + i.ToString("d2"));
				Part<exSprite>(icons, "icon" + i.ToString("d2"));
			}
			GameObject common = Child(prefab, "CommonRoot");
			Child(common, "button01");
			Child(common, "button02");
			Part<exSprite>(common, "buttonNextText");
			Child(prefab, "Background");
			Child(prefab, "HSQ_Trophy");
		});
		// a round's sub missions (the tournament's SubMission): the round's title and its conditions, OK
		Host.AddPrefab("Prefabs/Event/HightQuiz/UI/EventPortalSubMissionDialog", prefab =>
		{
			EventPortalSubMissionDialog dialog = prefab.AddComponent<EventPortalSubMissionDialog>();
			GameObject window = Get<GameObject>(dialog, "m_window");
			Set(dialog, "m_conditionTextList", Parts<SysFontText>(window, "Condition"));
			Button(window, "OK", prefab, "OnClickButtonOK");
		});
	}

	static void AddEventResultKinds()
	{
		// the time attack's result (the battle log's qstActScrEvent of rsltEventType 1), after the quest's result: the total
		// time counted up, its grade, the rewards' cards (a tap on the screen skips the part that runs), its OK back
		Host.AddPrefab("Prefabs/Result/TimeAttackEventResult", prefab =>
		{
			TimeAttackEventResult result = prefab.AddComponent<TimeAttackEventResult>();
			foreach (string field in new[] { "m_battleRank", "m_eventIconRenderer" }) Renderer(result, field);
			Button(prefab, "Skip", prefab, "OnSkipPressed");
			Button(result, "m_buttomOK", "OK", "OnOKPressed");
		});
		// the tournament's result (rsltEventType 2): the tournament's bracket (the portal's, with the entrants' names, icons
		// and trophy of the event's asset, cmAst) over the asset's background, then the clear turns, its grade and the
		// rewards' cards (a tap on the screen skips the part that runs), its retry and OK
		Host.AddPrefab("Prefabs/Result/HeighQuizEventResult", prefab => TurnResult(prefab.AddComponent<HeighQuizEventResult>()));
		// its animation (the answer's exEffect.trAnim, epc_ + its animAst): the entrants' places, which take their icons, and
		// its clip (animName), played before the result's panel opens
		Host.AddPrefab("epc_HighQuizTournamentResult", prefab =>
		{
			for (int i = 1; i <= 8; i++) Child(prefab, "LOC_" + i.ToString("d2"));
			prefab.AddComponent<Animation>().AddClip(new AnimationClip { name = "result", length = 1f }, "result");
		});
		// the turn reward's result (rsltEventType 4): the clear turns, its grade and the rewards' cards, as the tournament's
		Host.AddPrefab("Prefabs/Result/TurnRewardEventResult", prefab => TurnResult(prefab.AddComponent<TurnRewardEventResult>()));
		// the point reward's result (rsltEventType 6): the overkill points, its grade and the rewards' cards, as the
		// tournament's
		Host.AddPrefab("Prefabs/Result/PointRewardEventResult", prefab => TurnResult(prefab.AddComponent<PointRewardEventResult>()));
		// the point and turn event's result (rsltEventType 9): the combo, the clear turns and their points, the points got
		// and the total with the gauge to the next class and the class reached (its own parts are the plain ones that the
		// prefab fills)
		Host.AddPrefab("Prefabs/Result/PointAndTurnEventResult", prefab => PointResult<PointAndTurnEventResult>(prefab));
		// the turn and average time result without ranks (rsltEventType 15): the clear turns and the average answer time,
		// each with its grade and points, the points got and the total
		Host.AddPrefab("Prefabs/Result/TurnAndAverageTimeNoRankResult", prefab =>
		{
			TurnAndAverageTimeNoRankResult result = PointResult<TurnAndAverageTimeNoRankResult>(prefab);
			foreach (string field in new[] { "m_clearTurnRankTexture", "m_avgTimeRankTexture" }) Renderer(result, field);
		});
		// the score and turn piece collect event's result (rsltEventType 17): the clear turns, their grade and points, the
		// clear bonus, the pieces' bonus, the point-up's icon where it ran, the points got and the total
		Host.AddPrefab("Prefabs/Result/ScoreAndTurnPieceCollectEventResult", prefab => Renderer(PointResult<ScoreAndTurnPieceCollectEventResult>(prefab), "m_pointUpIconRenderer"));
		// the reward gauge results of three lines (rsltEventType 23: the first kills, the clear turns and the average answer
		// time, each with its grade and points) and of two (26: the pieces sent, the points' rate): the points got, the total
		// filling the gauge to each reward, whose card is beside it
		Host.AddPrefab("Prefabs/Result/RewardGaugeScoreLine3EventResult", prefab =>
		{
			RewardGaugeScoreLine3EventResult result = PointResult<RewardGaugeScoreLine3EventResult>(prefab);
			foreach (string field in new[] { "m_clearTurnRankTexture", "m_avgTimeRankTexture" }) Renderer(result, field);
			Part<RewardCard>(result, "m_rewardCard");
		});
		Host.AddPrefab("Prefabs/Result/RewardGaugeScoreLine2EventResult", prefab => Part<RewardCard>(PointResult<RewardGaugeScoreLine2EventResult>(prefab), "m_rewardCard"));
		// the collection's item result (the battle log's ItemRackEvent with a new item): the collection's rack of items
		// (each item's picture, a touch telling its name and text, or its hint), the new item's get and its effect, its OK
		Host.AddPrefab("Prefabs/Result/CollectionResult", prefab =>
		{
			CollectionResult result = PointResult<CollectionResult>(prefab);
			Set(result, "m_okButton", prefab.transform.Find("OK").GetComponent<EX2D_Button>());
		});
		Host.AddPrefab("Prefabs/Event/Collection/CollectionItemRack", prefab => prefab.AddComponent<CollectionItemRack>());
		Host.AddPrefab("Prefabs/Event/Collection/CollectionItem", prefab =>
		{
			prefab.AddComponent<MeshRenderer>();
			prefab.AddComponent<EX2D_Button>();
		});
		// the coin and turn results (rsltEventType 11, Edo's, and 12: the clear turns beside) and the endless battles' (16,
		// and 19 with orbs): the rank, the points got and the total counted up (their texts the plain ones that the prefab
		// fills)
		Host.AddPrefab("Prefabs/Result/EdoTraditionalCoinAndTurnEventResult", prefab => PointResult<EdoTraditionalCoinAndTurnEventResult>(prefab));
		Host.AddPrefab("Prefabs/Result/ScoreAndTurnCoinEventResult", prefab => PointResult<ScoreAndTurnCoinEventResult>(prefab));
		Host.AddPrefab("Prefabs/Result/EndlessBattleEventResult", prefab => PointResult<EndlessBattleEventResult>(prefab));
		Host.AddPrefab("Prefabs/Result/EndlessBattleWithOrbEventResult", prefab => PointResult<EndlessBattleWithOrbEventResult>(prefab));
	}

	// what the results of a turn's or points' count hold (HeighQuizEventResult and its likes): the grade's and event's
	// renderers, the skip by a tap on the screen, the retry and the OK
	static void TurnResult(MonoBehaviour result)
	{
		foreach (string field in new[] { "m_battleRank", "m_eventIconRenderer" }) Renderer(result, field);
		Button(result.gameObject, "Skip", result.gameObject, "OnSkipPressed");
		Button(result, "m_buttomRetry", "Retry", "OnRetryButtonPressed");
		Button(result, "m_buttomOK", "OK", "OnOKPressed");
	}

	static void AddRaidPortalParts()
	{
		// the raid portal's parts of a special event (the portal's evInfo of portalUIType LZ): the event's time left, the
		// player's points and the next reward, its banner, ticker and character, the event's news (Info), and its button
		// to tweet (the event's dfnsInfoImg), whose dialog asks before it (OK: /coopraidv2/tweet, then the tweet's page;
		// Close)
		Host.AddPrefab("Prefabs/Area/Raid/EventPortalParts/Lz/LzPortalParts", prefab =>
		{
			LzPortalParts parts = prefab.AddComponent<LzPortalParts>();
			foreach (string field in new[] { "m_BannerImage", "m_TickerImage", "m_CharacterImage" }) Renderer(parts, field);
			Button(Renderer(parts, "m_SpEventButtonImage").gameObject, "Tweet", prefab, "OnTapTwitterBtn");
			Button(parts, "m_InfoButton", "Info", "OnTapInfoButton");
			GameObject dialog = Get<GameObject>(parts, "m_ConfirmDialog");
			dialog.SetActive(false);
			Button(parts, "m_BackButton", "Close", "OnTapClosedBtn", 0, dialog);
			Button(dialog, "OK", prefab, "OnTapConfrimBtn");
		});
		// the raid portal's parts of the HKT event (portalUIType HKT): the same without the tweet, the event's news (Info)
		Host.AddPrefab("Prefabs/Area/Raid/EventPortalParts/HKT/HKTPortalParts", prefab =>
		{
			HKTPortalParts parts = prefab.AddComponent<HKTPortalParts>();
			foreach (string field in new[] { "m_BannerImage", "m_TickerImage", "m_CharacterImage", "m_SpEventButtonImage" }) Renderer(parts, field);
			Button(parts, "m_InfoButton", "Info", "OnTapInfoButton");
		});
	}

	// a row of the guild battle event's ranking: the player's place shown by numbers
	static GuildEvRankingList RankingRow(GuildEvRankingList row)
	{
		Get<GameObject>(row, "m_myRankNone").AddComponent<SysFontText>();
		Part<GuildEventRankCtrl>(row, "m_myRankCtrl");
		return row;
	}

	// a ranking's three places on the vote's portal
	static VoteRankingItem[] RankingItems(GameObject prefab, string name)
	{
		VoteRankingItem[] items = new VoteRankingItem[3];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = Part<VoteRankingItem>(prefab, name + (i + 1));
			Get<GameObject>(items[i], "m_charIcon").AddComponent<MeshRenderer>();
		}
		return items;
	}

	static void AddShouts()
	{
		// the raid room's shouts: the shout window's buttons (each a shout of the room, named as the window knows them)
		// and a shout's balloon with its text
		Host.AddToPrefab("Prefabs/Battle/RaidBattle/RaidEmoCtrl_New", prefab =>
		{
			RaidEmo[] emos = new RaidEmo[4];
			for (int i = 0; i < emos.Length; i++) emos[i] = Button(prefab, "Button" + (i + 1), prefab, "OnEmo").gameObject.AddComponent<RaidEmo>();
			Set(prefab.GetComponent<RaidEmoCtrl>(), "m_emoButtonList", emos);
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidShout", prefab => Get<GameObject>(prefab.AddComponent<RaidShoutObj>(), "m_animObj").AddComponent<Animation>());
	}

	// an event icon of the world map: its button and the icon that shows the server's image
	static void WorldEventIcon(GameObject prefab, string button)
	{
		WorldEventQuestArea area = prefab.AddComponent<WorldEventQuestArea>();
		Button(area, "m_buttonIcon", button, "OnPressedButton");
		Get<GameObject>(area, "m_areaIcon").AddComponent<MeshRenderer>();
	}

	static void AddStageBanners()
	{
		// the stage window's event rules banner (quest/list's evInfo of evArType 6): its banner to the rules page, and its
		// action to the page of the event's design (extUrl)
		Host.AddPrefab("Prefabs/Guild/EventRuleBanner", prefab =>
		{
			EventRuleBanner banner = prefab.AddComponent<EventRuleBanner>();
			Renderer(banner, "m_eventRuleBanner");
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
			Button(prefab, "Action", prefab, "OnEventActionButton");
		});
		// the facility event's banner (evArType 7, its topBannerAsset; FacilityEventBanner finds its parts by name): the
		// facility's awake skills (the button of their list), the facility points, the map's button
		Host.AddPrefab("uip_facility_banner", prefab =>
		{
			AwakeBalls(Child(Button(prefab, "AwakeListRoot", prefab, "OnPressedAwakeList").gameObject, "AwakeList1"), "Awake");
			Part<SysFontText>(prefab, "FacilityPointText");
			Button(prefab, "FacilityMapButton", prefab, "OnPressedMapButton");
			Child(prefab, "Complete");
		});
		// the facilities' map that the banner opens (AreaAwakeFacilityController, which asks for the facilities through
		// AreaAwakeFacilityManager): its back
		Host.AddPrefab("Prefabs/Area/Event/UHG/AreaAwakeFacility", prefab =>
		{
			AreaAwakeFacilityController map = prefab.AddComponent<AreaAwakeFacilityController>();
			prefab.AddComponent<AreaAwakeFacilityManager>();
			Button(map, "m_backButton", "Back", "OnPressedBackButton");
		});
		// the map's asset (the facilities' UIAssetName): a facility's detail (AreaAwakeFacilityInfo: its title, its awake
		// skills, the points that its improvement needs, the buttons of its awake skills, improvement and voice), the
		// map's facility buttons (named by facility id), the rules' button
		Host.AddPrefab("uip_facility_map", prefab =>
		{
			GameObject detail = Child(prefab, "FacilityDetail");
			Child(Child(Child(detail, "FacilityTitle"), "1"), "TitleTexture").AddComponent<MeshRenderer>();
			GameObject comp = Child(detail, "CompDetailRoot");
			AwakeBalls(Child(comp, "AwakeBalls"), "AwakeBall");
			Button(comp, "AwakeBG", detail, "OnPressedAwakeDetail");
			GameObject noComp = Child(detail, "NoCompDetailRoot");
			Part<SysFontText>(noComp, "RequiredFacilityPoint");
			Part<SysFontText>(noComp, "CurrentFacilityPoint");
			AwakeBalls(Child(noComp, "AwakeBallsBefore"), "AwakeBall");
			AwakeBalls(Child(noComp, "AwakeBallsAfter"), "AwakeBall");
			Button(noComp, "AwakeBG", detail, "OnPressedAwakeDetail");
			Button(noComp, "ImproveButton", detail, "OnPressedImproveButton").gameObject.AddComponent<exSprite>();
			Button(detail, "VoiceIcon", detail, "OnPressedVoiceButton");
			GameObject map = Child(prefab, "FacilityMap");
			GameObject facility = Child(Child(map, "FacilityInfoButtonRoot"), "1");
			AwakeBalls(Child(facility, "AwakeBallRoot"), "AwakeBall");
			Button(facility, "Button", facility, "OnPressed");
			Child(facility, "Icon");
			Child(facility, "IconOn");
			Child(map, "CongratulationAll");
			Child(prefab, "RuleButton").AddComponent<EX2D_Button>();
		});
		// a facility's awake skills (its detail's AwakeBG): the card's awake window under the facility's title, OK
		Host.AddPrefab("Prefabs/Area/Event/UHG/FacilityAwakeInfoDialog", prefab =>
		{
			FacilityAreaAwakeDialog dialog = prefab.AddComponent<FacilityAreaAwakeDialog>();
			Set(dialog, "m_awakePrefab", Resources.Load<CardAwakeItem>("Prefabs/Card/AwakeItem"));
			Button(prefab, "OK", prefab, "OnOKButtonPressed");
		});
		// the banner's list of the facilities' awake skills: a scroll dialog of a title for each facility and its skills,
		// closed by its back
		Host.AddPrefab("Prefabs/Area/Event/UHG/AreaAwakeInfoScrollDialog", prefab =>
		{
			ScrollViewDialog dialog = prefab.AddComponent<ScrollViewDialog>();
			Set(dialog, "scrollList", ScrollList<VerticalScrollList>(Child(prefab, "scrollList")));
			Button(dialog, "backButton", "Close", "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Area/Event/UHG/FacilityAwakeInfoTitleBG", prefab => prefab.AddComponent<FacilityAwakeInfoTitle>());
	}

	// an idol's detail on the idol cats' stage (IdolCats2Base finds its parts by name): its collision and close, its
	// paper with the idol's name and production, its genre, the profile (copied for each of its five lines), the large
	// image and the description
	static void IdolDetail(GameObject detail)
	{
		Button(detail, "DetailCollision", null, "OnClickDetailCollision");
		Button(detail, "CloseButton", null, "OnClickDetailCloseButton").gameObject.AddComponent<exSprite>();
		GameObject paper = Child(detail, "paper");
		paper.AddComponent<exSpriteBorder>();
		GameObject name = Child(paper, "Name");
		name.AddComponent<exSprite>();
		Part<SysFontText>(name, "NameText");
		Part<SysFontText>(name, "GameText");
		Part<exSpriteFont>(Part<exSprite>(Child(paper, "Genre"), "genre1").gameObject, "genreText");
		GameObject profile = Child(paper, "Profile");
		Part<SysFontText>(Part<exSpriteBorder>(profile, "Title").gameObject, "TitleText");
		Part<SysFontText>(profile, "Text");
		Part<exSprite>(paper, "Image");
		GameObject description = Child(paper, "Description");
		Part<SysFontText>(description, "Text");
		Part<exSprite>(description, "Title");
		Part<SysFontText>(description, "TitleText");
		Part<exSprite>(description, "bg");
	}

	// the places of a facility's awake balls (NAME1, NAME2), which the code fills with the card's awake ball
	static void AwakeBalls(GameObject root, string name)
	{
		Child(root, name + 1);
		Child(root, name + 2);
	}

	static void AddMarelessReverie()
	{
		// the Mareless Reverie event area (evArType 10): its facility's button, which shows the area's image (mapIcn), to
		// the facility's scene (EVENT_AREA_EXPANSION_SCENE)
		Host.AddPrefab("Prefabs/Area/Event/MarelessReverie/MarelessReverieEventArea", prefab =>
		{
			MarelessReverieEventAreaManager area = prefab.AddComponent<MarelessReverieEventAreaManager>();
			Button(area, "BackButton", "Back", "OnBackButton");
			Button(area, "m_facilityButtonObject", "Facility", "OnPressedFacilityButton");
			Renderer(area, "m_facilityButtonRenderer");
		});
		// the facility (its asset, uip_ + mainAstName; MarelessReverieFacilityViewer finds its parts by name): the rules'
		// button, the memo, the points, a character's weapon; the board (the shop's button, the character's grow-up
		// buttons, each with its points and effect, and their circuits), copied for the board that swaps in; the footer's
		// character icons and change buttons
		Host.AddPrefab("uip_mareless_facility", prefab =>
		{
			Button(prefab, "RULE_BUTTON", prefab, "OnPressedRuleButton");
			Part<MeshRenderer>(prefab, "MEMO");
			Part<exSpriteFont>(prefab, "TOTAL_POINT_TEXT");
			Child(prefab, "WEAPON_ICON_1");
			GameObject board = Child(prefab, "AVATAR_BOARD");
			Button(board, "SHOP_BUTTON", prefab, "OnPressedShopButton");
			Part<exSprite>(board, "CHARACTOR_BIG_ICON");
			GameObject growUp = Child(board, "GROW_UP_BUTTON_1");
			Part<exSpriteFont>(Child(growUp, "REQUIRED_POINT"), "POINT_TEXT");
			Child(growUp, "BUTTON_EFFECT");
			Child(board, "CIRCUIT_1");
			GameObject footer = Child(prefab, "FOOTER");
			Child(footer, "AVATAR_ICON_1");
			GameObject change = Child(footer, "AVATAR_CHANGE_1");
			change.AddComponent<EX2D_Button>();
			Child(change, "ACTIVE");
			Child(change, "DISABLE");
			Child(change, "SELECTED");
		});
		// the stage window's banner of the facility (quest/list's evInfo of evArType 10, its topBannerAsset): the button
		// to the facility's scene, the button of the characters' awake skills (a character's balls under CHARACTER_ + id)
		Host.AddPrefab("uip_mareless_banner", prefab =>
		{
			Button(prefab, "FacilityButton", prefab, "OnPressedEventExpansionSceneButton");
			Button(prefab, "AwakeInfoButton", prefab, "OnPressedAwakeInfoButton");
			Child(Child(prefab, "CHARACTER_1"), "AWAKE_0");
		});
		// the characters' awake skills: a scroll dialog (AreaAwakeInfoScrollDialog's) of a title for each character
		Host.AddPrefab("Prefabs/Event/Reloaded2/AwakeScrollDialog", prefab => prefab.AddComponent<AwakeScrollDialog>());
		Host.AddPrefab("Prefabs/Event/MarelessReverie/MarelessReverie_AwakeScrollDialogRegionTitle", AwakeScrollDialogRegionTitle);
	}

	static void AddCardExchangeShop()
	{
		// the point shop's card exchange (a store of storeType 1): an item of the list (the card that it asks for, its
		// icon, which tells the item's detail; what it gives, its exchange), the count to exchange (the card asked for,
		// the slide bar, decide or cancel)
		Host.AddPrefab("Prefabs/Event/Common/EventItemShopCardExchangeContainer", prefab =>
		{
			EventItemShopCardExchangeContainer item = prefab.AddComponent<EventItemShopCardExchangeContainer>();
			Button(item, "m_PurchaseButton", "Exchange", "OnPressedPurchase");
			Button(item, "m_IconRoot", "ItemIcon", "OnPressedIcon");
			Button(item, "m_requestIconRoot", "CardIcon", "OnPressedPointIcon");
		});
		Host.AddPrefab("Prefabs/Event/Common/ItemCommonIcon", prefab => prefab.AddComponent<ItemCommonIcon>());
		Host.AddPrefab("Prefabs/Event/Common/CardExchangeCountSelectDialog", prefab =>
		{
			CardExchangeCountSelectDialog dialog = prefab.AddComponent<CardExchangeCountSelectDialog>();
			SlideBar(dialog);
			Button(prefab, "Decide", prefab, "OnPressedDecide");
			Button(prefab, "Cancel", prefab, "OnPressedCancel");
		});
	}

	static void AddReloaded2Banner()
	{
		// the score event's banner of designType 8 (its topBannerAsset; Reloaded2EventBannerCommonView finds its parts by
		// name): the points; the main view, each character's four awake balls (REGULU, the first) and the button of the
		// characters' awake skills; the chosen quest's character (its background, its skills' balls) and its skill info
		Host.AddPrefab("uip_reloaded_banner", prefab =>
		{
			Part<SysFontText>(prefab, "POINT_TEXT");
			GameObject main = Child(prefab, "MAIN");
			GameObject regulu = Child(main, "REGULU");
			for (int i = 1; i <= 4; i++) Child(regulu, "AWAKE_" + i);
			Button(main, "AwakeInfo", prefab, "OnPushedAwakeInfoButton");
			GameObject avatar = Child(prefab, "AVATAR");
			Child(avatar, "REGULU");
			Child(avatar, "SKILL_INFO_1");
			Button(avatar, "SkillInfo", prefab, "OnPressedSkillInfoButton");
		});
		Host.AddPrefab("Prefabs/Event/Reloaded2/Reloaded2_AwakeScrollDialogRegionTitle", AwakeScrollDialogRegionTitle);
	}

	// a title of the characters' awake skills' scroll dialog: its text
	static void AwakeScrollDialogRegionTitle(GameObject prefab)
	{
		prefab.AddComponent<AwakeScrollDialogRegionTitle>();
		Part<SysFontText>(prefab, "Title");
	}

	static void AddQuestRewardExplain()
	{
		// the event dungeons' window: its top banner (its image) and the banner's rewards button (shown while dungeonlist's
		// topBannerEventDungeonId flags the chosen event)
		Host.AddToPrefab("Prefabs/Guild/GuildEventQuest", prefab =>
		{
			GuildEventQuest quest = prefab.GetComponent<GuildEventQuest>();
			Get<GameObject>(quest, "m_BannerImage").AddComponent<MeshRenderer>();
			Button(quest, "m_kuwasiku", "Rewards", "OnTopBannerEventButton");
		});
		// the rewards that it opens (QuestRewardExplain): the banner, the frame and its tabs, the list's camera, touch and
		// swipe roots, the close
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplain", prefab =>
		{
			QuestRewardExplain rewards = prefab.AddComponent<QuestRewardExplain>();
			Get<GameObject>(rewards, "m_BannerImage").AddComponent<MeshRenderer>();
			Get<GameObject>(rewards, "window_obj").AddComponent<exSpriteBorder>();
			Get<GameObject>(rewards, "window_left_tab").AddComponent<exSprite>();
			Get<GameObject>(rewards, "window_rught_tab").AddComponent<exSprite>();
			Part<TouchCollision>(rewards, "m_touchCollision");
			Under(rewards, "swipe_parent_root", "swipe_parent");
			Button(prefab, "Close", prefab, "OnButtonPressed_Close");
		});
		// the buttons of the quests' rewards (a button for each, its title; the chosen one's sprite of the atlas)
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainButton", prefab => prefab.AddComponent<QuestRewardExplainButton>());
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainButtonObject", prefab =>
		{
			prefab.AddComponent<QuestRewardExplainButtonObject>();
			prefab.AddComponent<EX2D_Button>();
			prefab.AddComponent<exSprite>().SetSprite(FilterAtlas(), 1);
		});
		// a quest's rewards: its title, the boss's card, the frame's backgrounds, a line for each reward (its text and
		// the reward's icon, present_ + its kind of the atlas), the drops and the notes under them
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainCard", prefab =>
		{
			QuestRewardExplainCard card = prefab.AddComponent<QuestRewardExplainCard>();
			Get<GameObject>(card, "BlueBG").AddComponent<exSpriteBorder>();
			Get<GameObject>(card, "RedBG").AddComponent<MeshRenderer>();
			Get<GameObject>(card, "bossCard").AddComponent<MeshRenderer>();
			Get<GameObject>(card, "m_exAnimObj").AddComponent<exSpriteAnimation>();
		});
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainLine", prefab =>
		{
			QuestRewardExplainLine line = prefab.AddComponent<QuestRewardExplainLine>();
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			string[] kinds = { "crystal", "money", "mate", "cost", "box", "exp" };
			atlas.elements = System.Array.ConvertAll(kinds, kind => new exAtlas.Element { name = "present_" + kind });
			line.icon_common.SetSprite(atlas, 0);
			line.icon_common.gameObject.SetActive(false);
		});
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainDrop", prefab => prefab.AddComponent<QuestRewardExplainDrop>());
		Host.AddPrefab("Prefabs/Quest/QuestRewardExplainAlert", prefab => prefab.AddComponent<QuestRewardExplainAlert>());
	}

	static void AddSacredWorldAndUHG()
	{
		// the Sacred World event area (evArType 5): an area of its own manager, its back
		Host.AddPrefab("Prefabs/Area/Event/SacredWorld/SacredWorldEventArea", prefab => Button(prefab.AddComponent<SacredWorldEventAreaManager>(), "BackButton", "Back", "OnBackButton"));
		// the UHG event area (evArType 7): its map button, which shows the area's image (mapIcn), to the facilities' map
		Host.AddPrefab("Prefabs/Area/Event/UHG/UHGEventArea", prefab =>
		{
			UHGEventAreaManager area = prefab.AddComponent<UHGEventAreaManager>();
			Button(area, "BackButton", "Back", "OnBackButton");
			Button(area, "m_facilityMapButtonObj", "Map", "OnPressedMapButton");
			Set(area, "m_facilityMapButtonRenderer", Get<GameObject>(area, "m_facilityMapButtonObj").AddComponent<MeshRenderer>());
		});
	}

	static void AddAreaItemShop()
	{
		// the area's item shop (a stage of stageType 6): its icon (the stage's iconImg), pressed, to the stage's point shop
		Host.AddPrefab("Prefabs/Area/AreaItemShop", prefab =>
		{
			AreaItemShop shop = prefab.AddComponent<AreaItemShop>();
			shop.m_Icon.gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "ItemShop", prefab, "OnSpecialPressed");
		});
	}

	static void AddScoreEventBannerWithRewardItem()
	{
		// the stage window's score event banner (quest/list's evInfo of evArType 5 or 9): its banner, the points and the
		// points to the next reward, that reward (its icon of the atlas, its text), its banner to the rules page
		Host.AddPrefab("Prefabs/Guild/ScoreEventBannerWithRewardItem", prefab =>
		{
			ScoreEventBannerWithRewardItem banner = prefab.AddComponent<ScoreEventBannerWithRewardItem>();
			Renderer(banner, "m_scoreEventBanner");
			Get<exSprite>(banner, "m_rewardImg").SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
		});
	}

	static void AddVoteResult()
	{
		// the vote's result (get-info's contestStatus 2): the two rankings' titles and their first three places, its back
		Host.AddPrefab("Prefabs/Event/Vote/VoteResultPortal", prefab =>
		{
			VoteResult result = prefab.AddComponent<VoteResult>();
			foreach (string field in new[] { "m_rankingTitle_L", "m_rankingTitle_R" }) Get<exSprite>(result, field).gameObject.AddComponent<MeshRenderer>();
			Set(result, "m_rankListL", RankingItems(prefab, "RankL"));
			Set(result, "m_rankListR", RankingItems(prefab, "RankR"));
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		// the result's asset (the contest stage's assetName, voevm_NAME): the rankings' title and the result's effect
		Host.AddPrefab("voevm_cat_contest", prefab =>
		{
			Child(prefab, "VoteResultRankTitle");
			Child(prefab, "VoteResultEffect");
		});
		// the Kony event's list of entries (its list and its entries hold the vote's, see AddVote): the list's manager
		Host.AddPrefab("Prefabs/Event/Kony/KonyEventVoteInfoListManager", prefab => Part<ScrollBarCtrl>(prefab.AddComponent<KonyEventVoteInfoListManager>(), "m_scrollBarRoot"));
	}

	static void AddDungeonListBanners()
	{
		// the collect treasure event's banner over the event's quest list (qstCollectTreasureEventTop): its banner, the
		// event's points (a sprite font, or the Tanabata design's text), its button to the rules page
		Host.AddPrefab("Prefabs/Guild/CollectTreasureEventBanner", prefab =>
		{
			Renderer(prefab.AddComponent<CollectTreasureEventBanner>(), "m_eventBanner");
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
		});
		// the same banner as an asset (its topBannerAsset; CollectTreasureEventBanner finds the points by name)
		Host.AddPrefab("uip_treasure_banner", prefab =>
		{
			Part<exSpriteFont>(prefab, "CollectTreasureEventValueFont");
			Part<SysFontText>(prefab, "CollectTreasureEventValueSysFont");
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
		});
		// the event's picture book at the head of its quest list (qstPictBookEvent): its logo, its button to the book, its
		// button to the rewards page
		Host.AddPrefab("Prefabs/Guild/GuildEventQuestPictBook", prefab =>
		{
			Renderer(prefab.AddComponent<GuildEventQuestPictBook>(), "m_logo");
			Button(prefab, "PictBookButton", prefab, "OnPressedPictBook");
			Button(prefab, "RewardButton", prefab, "OnPressedReward");
		});
		// the extension event's banner (qstExtensionEventTop, its topBannerAsset; EventExtentionBanner finds its buttons by
		// name): its button to the rules page
		Host.AddPrefab("uip_extension_banner", prefab => Button(prefab, "RuleButton", prefab, "OnEventBannerButton"));
		// the banner of a quest's deck condition (its clientDeckCondition) at the deck: the event's frame, the condition's
		// text, its icons of met and not met
		Host.AddPrefab("Prefabs/Guild/ConditionalEventBanner", prefab =>
		{
			ConditionalEventBanner banner = prefab.AddComponent<ConditionalEventBanner>();
			Renderer(banner, "m_bannerBG");
			Get<exSprite>(banner, "m_conditionClearIcon").gameObject.AddComponent<MeshRenderer>();
			Get<exSprite>(banner, "m_conditionNotCleardIcon").gameObject.AddComponent<MeshRenderer>();
		});
		// the score event's banner of designType 4 (a ScoreEventBanner): its banner, the points, the shop's icon and
		// button, the gallery's button and tickets, its button to the rules page
		Host.AddPrefab("Prefabs/Guild/GalleryEventBanner", prefab =>
		{
			ScoreEventBanner banner = prefab.AddComponent<ScoreEventBanner>();
			Renderer(banner, "m_scoreEventBanner");
			Renderer(banner, "m_itemShopIcon");
			Button(banner, "m_itemShopButton", "Shop", "OnItemShopButton");
			Button(banner, "m_galleryButton", "Gallery", "OnGalleryButton").gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
		});
		// the score event banner's reward (designType 7, its psnlRwd): the reward's icon of the atlas, or a card's, and
		// the collider of its rules button, which the design narrows
		Host.AddToPrefab("Prefabs/Guild/ScoreEventBanner", prefab =>
		{
			ScoreEventBanner banner = prefab.GetComponent<ScoreEventBanner>();
			exSprite item = Get<exSprite>(banner, "m_rewardItem");
			item.gameObject.AddComponent<MeshRenderer>();
			item.SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
			Part<RewardCard>(banner, "m_rewardCard");
			Set(banner, "m_buttonCollider", prefab.transform.Find("Rules").gameObject.AddComponent<BoxCollider>());
		});
	}

	static void AddDungeonPlayTypes()
	{
		// the Die event's battleship at the deck (evntDngnPlayType 16 with spSupInfo): its banner, the chosen skill's image,
		// name and directions, the crew's words, its button to the rules page
		Host.AddPrefab("Prefabs/Event/Die2/BattleShipController", prefab =>
		{
			BattleShipController ship = prefab.AddComponent<BattleShipController>();
			Renderer(ship, "m_banner");
			Renderer(ship, "m_skillImage");
			Button(prefab, "Rule", prefab, "OnPressedRule");
		});
		// the air pirates' aces at the deck (evntDngnPlayType 17, the score event's rEnemyInfo): the banner, the quest's
		// ace and its medal, its count of kills and its killer's title and name
		Host.AddPrefab("Prefabs/Event/AirPirates/AceKillCountController", prefab =>
		{
			AceKillCountController aces = prefab.AddComponent<AceKillCountController>();
			foreach (string field in new[] { "m_bgRenderer", "m_iconRenderer", "m_medalRenderer" }) Renderer(aces, field);
		});
	}
}
