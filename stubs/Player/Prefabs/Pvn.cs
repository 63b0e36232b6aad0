// Stands in for the host: the PvN's prefabs (the guild's tournament), as Content.cs says.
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
		// the result after each battle: the players' lines in their order, on to the next battle or the quest's result
		Host.AddPrefab("Prefabs/Battle/PvnResult", prefab => Button(prefab, "Next", prefab.AddComponent<PvnResult>().gameObject, "OnPressedNext"));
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
	}
}
