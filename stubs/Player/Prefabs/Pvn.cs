// Stands in for the host: the PvN's prefabs (the guild's tournament), as Content.cs says.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddPvn()
	{
		// the PvN's entry from the guild menu: the player's rank and rewards, the deck to fight with, its start and back
		Host.AddPrefab("Prefabs/Guild/GuildPvN", prefab =>
		{
			GuildPvN pvn = prefab.AddComponent<GuildPvN>();
			DeckChoice(pvn, "selector", "m_deckListManager");
			Button(pvn, "obj_button", "Battle", "OnPressedTournament");
			Button(pvn, "obj_button_back", "Back", "OnBackButton");
		});
		// the players matched: the player first, then the others, each on a friend's line with its team; on to the battle
		Host.AddPrefab("Prefabs/Guild/GuildPvNMember", prefab => Button(prefab.AddComponent<GuildPvNMember>(), "obj_button", "Next", "OnPressedNext"));
		Host.AddPrefab("Prefabs/Friend/FriendListWithTeamName", prefab => SpriteButton(prefab.AddComponent<FriendList>(), "obj_BG", "Member", "OnPressedBG"));
		// the PvN's battle: the players matched beside the quiz, each with its leader card and rank
		Host.AddPrefab("Prefabs/Battle/PvnBattleManager", prefab => prefab.AddComponent<PvnBattleManager>());
		// the event portal's high quiz: its players beside the quiz, on a faded background (the event's assets go under
		// instanceChachRoot once downloaded)
		Host.AddPrefab("Prefabs/Battle/HighQuiz/EventPvnBattleManager", prefab => Get<GameObject>(prefab.AddComponent<EventPvnBattleManager>(), "bg").AddComponent<exSprite>());
		// the high quiz's own result over the quest: its members at the entry, its ranking between the battles and at the
		// end (each line from the event's assets), on to the next battle
		Host.AddPrefab("Prefabs/Battle/HighQuiz/HighQuizPvnResult", prefab =>
		{
			HighQuizPvnResult result = prefab.AddComponent<HighQuizPvnResult>();
			Set(result, "m_nextButton", Button(prefab, "Next", prefab, "OnPressedNext").transform);
		});
		Host.AddPrefab("Prefabs/Battle/HighQuiz/HighQuizMemberItem", prefab => prefab.AddComponent<HighQuizPvnMemberItem>());
		Host.AddPrefab("Prefabs/Battle/HighQuiz/HighQuizRankingItem", prefab =>
		{
			HighQuizPvnResultItem item = prefab.AddComponent<HighQuizPvnResultItem>();
			Get<GameObject>(item, "m_rankInBatch").AddComponent<exSprite>();
			Child(Get<GameObject>(item, "m_normalBatch"), "Rank").AddComponent<exSpriteFont>();
		});
		Host.AddPrefab("Prefabs/Battle/HighQuiz/HighQuizPvnResultRankIn", prefab => prefab.AddComponent<HighQuizPvnResultRankIn>());
		// the event's assets that the battle's download loads (epc_ and the names of the portal quest's answer): the parts
		// that the high quiz's screens copy
		Host.AddPrefab("epc_hq_quest", prefab =>
		{
			foreach (string name in new[] { "Title_Member", "Title_Interval", "Title_Result", "ResultBoader", "BG_Player", "BG_Npc" }) Child(prefab, name);
		});
		Host.AddPrefab("epc_hq_chara", prefab => Child(prefab, "Stand"));
		Host.AddPrefab("Prefabs/Battle/PvnPlayer", prefab => Part<GuildEventRankCtrl>(prefab.AddComponent<PvnPlayer>(), "rankCtrl"));
		// the result after each battle: the players' lines in their order, on to the next battle or the quest's result; the
		// block shown while the list moves to the player's line, whose tap ends the move
		Host.AddPrefab("Prefabs/Battle/PvnResult", prefab =>
		{
			PvnResult result = prefab.AddComponent<PvnResult>();
			Button(prefab, "Next", prefab, "OnPressedNext");
			Button(result, "overtake_block", "OvertakeSkip", "OnOvertakeSkip").gameObject.SetActive(false);
		});
		Host.AddPrefab("Prefabs/Guild/GuildPvNList", prefab => prefab.AddComponent<GuildPvNList>());
		Host.AddPrefab("Prefabs/Guild/GuildPvNListWithTeamName", prefab => prefab.AddComponent<GuildPvNList>());
		// the guild battle event's rank history: a line for each past event (its banner, place and points), back to the guild
		Host.AddPrefab("Prefabs/Guild/GuildEventHistory", prefab =>
		{
			GuildEventRankHistory history = prefab.AddComponent<GuildEventRankHistory>();
			Button(history, "m_backButton", "Back", "OnPressedBack");
			Button(history, "m_arrowRButton", "Next", "OnPressedArrowR");
			Button(history, "m_arrowLButton", "Previous", "OnPressedArrowL");
		});
		// the same history from the guild battle event's ranking (whose content the events' part says), back to the ranking
		Host.AddToPrefab("Prefabs/Guild/GuildEventRanking", prefab => Button(prefab, "History", prefab, "OnPressedHistory"));
		Host.AddPrefab("Prefabs/Guild/GuildEventHistoryObj", prefab =>
		{
			GuildEventRankHistoryObj line = prefab.AddComponent<GuildEventRankHistoryObj>();
			Get<GameObject>(line, "m_banner").AddComponent<MeshRenderer>();
			Part<GuildEventRankCtrl>(line, "m_rank");
		});
		// the PvN's final result after the quest's result: the player's place, rank and reward, OK back to the guild
		Host.AddPrefab("Prefabs/Battle/PvnResultFinal", prefab => Button(prefab, "OK", prefab.AddComponent<PvnResultFinal>().gameObject, "OnPressedOK"));
		// the guild battle event's result after the final result (the PvN's log answered with evResult): the event's banner,
		// the points won and the total, the guild's place and, when it went up, the guild overtaken; OK back to the guild
		Host.AddPrefab("Prefabs/Guild/GuildEventResult", prefab =>
		{
			GuildEventResult result = prefab.AddComponent<GuildEventResult>();
			Get<GameObject>(result, "m_banner").AddComponent<MeshRenderer>();
			Part<GuildEventRankCtrl>(result, "m_rankCtrl");
			Button(result, "m_buttonOk", "OK", "OnButtonOK");
		});
		Host.AddPrefab("prefabs/Guild/GuildEventOvertake", prefab => Part<GuildEventRankCtrl>(prefab.AddComponent<GuildEventOvertake>(), "m_rank"));
		AddPvnOlympic();
	}

	// The PvN Olympic world, which the guild opens while guild/info has evO2Info: its quest buttons, the bottom info (the
	// team, the guild master, the ranking, rules and missions), the point shop and the effects; the quest list and the
	// PvN's entry that a quest button opens; the team ranking that the bottom info's ranking opens.
	static void AddPvnOlympic()
	{
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyWorld", prefab =>
		{
			PvnOlyWorld world = prefab.AddComponent<PvnOlyWorld>();
			Get<GameObject>(world, "m_banner").AddComponent<MeshRenderer>();
			// the effects' input blocker, shown while an effect plays (a medal won), whose tap ends the medal's effect
			PvnOlyWorldEffectManager effects = Part<PvnOlyWorldEffectManager>(world, "m_effectManager");
			Button(effects, "m_inputBlocker", "Blocker", "OnPressedBlocker").gameObject.SetActive(false);
			PvnOlyShopButton shop = Part<PvnOlyShopButton>(world, "m_pvnOlympicShopObject");
			Button(shop.gameObject, "PvnPointShop", prefab, "OnPvnOlympicPointShop");
		});
		// a quest button of the world (its image from the server), which asks for its quests
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyWorldButton", prefab =>
		{
			PvnOlyWorldButton button = prefab.AddComponent<PvnOlyWorldButton>();
			Button(button, "button_icon", "WorldQuest", "OnPressedButton");
			Renderer(button, "icon_renderer");
			Renderer(button, "bonus_tag_renderer");
		});
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyBottomInfo", prefab =>
		{
			PvnOlyBottomInfo info = prefab.AddComponent<PvnOlyBottomInfo>();
			Part<GuildEventRankCtrl>(info, "m_rankCtrl");
			Renderer(info, "m_charaRenderer").transform.parent = Get<GameObject>(info, "m_charaAnimRoot").transform;
			Renderer(info, "m_charaAlphaRenderer").gameObject.AddComponent<exSprite>();
			Button(Get<GameObject>(info, "m_charaAnimRoot"), "GuildMaster", prefab, "OnPushGM");
			Button(info, "m_rankingButton", "Ranking", "OnPressedRankingButton");
			Button(info, "m_ruleButton", "Rules", "OnPressedRuleButton");
			Button(info, "m_missionButton", "Missions", "OnPressedMissionButton");
		});
		// the quest list of a world's button: its banner (the quests' rule), its quests, back to the world
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyQuestListWindow", prefab =>
		{
			PvnOlyQuestListWindow window = prefab.AddComponent<PvnOlyQuestListWindow>();
			Renderer(window, "m_bannerRenderer");
			Renderer(window, "m_bonusTagRenderer");
			Button(window, "m_bannerButton", "Banner", "OnBannerButton");
			Button(window, "m_backButton", "Back", "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyQuestListCollision", prefab => prefab.AddComponent<TouchCollision>());
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyQuestList", prefab => Part<ScrollBarCtrl>(prefab.AddComponent<PvnOlyQuestListManager>(), "m_scrollBarRoot"));
		// the PvN's entry of the quest chosen: its deck, its start, back to the quest list
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyGuildPvn", prefab =>
		{
			GuildPvN pvn = prefab.AddComponent<GuildPvN>();
			DeckChoice(pvn, "selector", "m_deckListManager");
			Button(pvn, "obj_button", "Battle", "OnPressedTournament");
			Button(pvn, "obj_button_back", "Back", "OnBackButton");
		});
		// the team ranking: the teams, each with its guild master's banner and medals; the tags of the players' daily
		// and total ranking (two tags a page, the tag arrows between the pages), their pages, the history, back
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyRuleRanking", prefab =>
		{
			PvnOlyRankingMenu ranking = prefab.AddComponent<PvnOlyRankingMenu>();
			RankingRow(Part<GuildEvRankingList>(ranking, "m_playerRank"));
			Get<GameObject>(ranking, "m_banner").AddComponent<MeshRenderer>();
			Renderer(ranking, "m_ruleTextImg");
			Get<Transform>(ranking, "m_teamListRoot").parent = Get<GameObject>(ranking, "m_teamRoot").transform;
			IList tags = Get<IList>(ranking, "m_tagViewList");
			foreach (string name in new[] { "Tag1", "Tag2" })
			{
				object tag = Activator.CreateInstance(typeof(PvnOlyRankingMenu).GetNestedType("TagView", BindingFlags.NonPublic), true);
				exSprite sprite = Part<exSprite>(prefab, name);
				CallBack(sprite.gameObject.AddComponent<EX2D_Button>(), prefab, "OnPressedTag", 0);
				Set(tag, "sprite", sprite);
				Set(tag, "label", Part<SysFontText>(sprite.gameObject, "Label"));
				tags.Add(tag);
			}
			Button(ranking, "m_tagArrowL", "TagPrevious", "OnPressedTagArrowL");
			Button(ranking, "m_tagArrowR", "TagNext", "OnPressedTagArrowR");
			Button(ranking, "m_rightArrow", "Next", "OnPressedArrowR").gameObject.AddComponent<MeshRenderer>();
			Button(ranking, "m_leftArrow", "Previous", "OnPressedArrowL").gameObject.AddComponent<MeshRenderer>();
			Button(prefab, "History", prefab, "OnPressedHistory");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Guild/PvnOly/PvnOlyHQRankItem", prefab =>
		{
			PvnOlyHQRankItem item = prefab.AddComponent<PvnOlyHQRankItem>();
			Renderer(item, "bannerCharaRenderer");
			Renderer(item, "bannerBgRenderer");
			Renderer(item, "teamLogoRenderer");
			Button(Get<Transform>(item, "bannerScaleRoot").gameObject, "TeamBanner", prefab, "OnPressedBanner");
		});
	}
}
