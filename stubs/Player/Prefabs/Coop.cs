// Stands in for the host: what the prefabs of 2-player co-op hold that the code reads (see Content.cs): the
// event dungeons' window's single and co-op switch, the dialog that makes or joins a room, the pass code's keypad.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddCoop()
	{
		// the event dungeons' window (Events.cs): its switch between playing alone and with a partner, shown when co-op is on
		Host.AddToPrefab("Prefabs/Guild/GuildEventQuest", prefab =>
		{
			GuildEventQuest quest = prefab.GetComponent<GuildEventQuest>();
			GameObject multiRoot = Get<GameObject>(quest, "m_multiRoot");
			Button(quest, "m_singleButton", "Single", "OnPressedSingle", parent: multiRoot);
			Button(quest, "m_multiButton", "Multi", "OnPressedMulti", parent: multiRoot);
		});

		// co-op's first dialog: make a room, join one by its pass code, or play alone
		Host.AddPrefab("Prefabs/Coop2P/SelectMakeJoinDialog", prefab =>
		{
			Coop2P_SelectMakeJoinDialog dialog = prefab.AddComponent<Coop2P_SelectMakeJoinDialog>();
			GameObject window = Get<GameObject>(dialog, "m_window");
			Button(window, "Make", prefab, "OnPressedMake");
			Button(window, "Join", prefab, "OnPressedJoin");
			Button(window, "Alone", prefab, "OnPressedSingle");
			Button(window, "Close", prefab, "OnPressedClose");
		});

		// the keypad of a pass code: its digits shown, a key for each digit, clear, close and OK
		Host.AddPrefab("Prefabs/System/Calculator", prefab =>
		{
			Calculator calculator = prefab.AddComponent<Calculator>();
			List<exSpriteFont> numbers = new List<exSpriteFont>();
			for (int i = 0; i < 5; i++) numbers.Add(Child(prefab, "Number" + i).AddComponent<exSpriteFont>());
			Set(calculator, "m_numberList", numbers);
			List<CalcButton> keys = new List<CalcButton>();
			for (int i = 0; i < 10; i++) keys.Add(CalcKey(prefab, "Key" + i));
			Set(calculator, "m_numBtnList", keys);
			Set(calculator, "m_clearButton", CalcKey(prefab, "Clear"));
			Button(calculator, "m_closeButton", "Close", "OnPressedClose");
			Button(calculator, "m_okButton", "OK", "OnPressedOK");
		});

		// the room's socket and the co-op UI over the battle: the shouts, the genre select's timer, the members' turns,
		// and in the room each member's place where its shouts show
		Host.AddPrefab("Prefabs/Coop2P/Coop2PWebSocket", prefab => prefab.AddComponent<Coop2PWebSocket>());
		Host.AddPrefab("Prefabs/Coop2P/Coop2PUI", prefab =>
		{
			Coop2PUI ui = prefab.AddComponent<Coop2PUI>();
			Holds<Coop2PShoutCtrl>(ui, "m_shoutCtrl");
			Holds<RaidGenreSelectTimerCtrl>(ui, "m_genreSelectTimer");
			ui.roomShoutRoot = new[] { Child(prefab, "RoomShout0").transform, Child(prefab, "RoomShout1").transform };
		});
		// the shout window: its button, the stamps' switch and the window's shouts (each named as the window knows them)
		Host.AddPrefab("Prefabs/Coop2P/Coop2PEmoCtrl", prefab =>
		{
			Coop2PEmoCtrl emo = prefab.AddComponent<Coop2PEmoCtrl>();
			Button(emo, "m_btn", "Shout", "OnButtonPressed");
			Button(emo, "m_switchBtn", "ShoutSwitch", "OnSwitchButtonPressed");
			Coop2PEmo[] emos = new Coop2PEmo[4];
			for (int i = 0; i < emos.Length; i++) emos[i] = Button(prefab, "Button" + (i + 1), prefab, "OnEmo").gameObject.AddComponent<Coop2PEmo>();
			Set(emo, "m_emoButtonList", emos);
		});
		// a shout's balloon with its text
		Host.AddPrefab("Prefabs/Coop2P/Coop2PShout", prefab => Get<GameObject>(prefab.AddComponent<Coop2PShoutObj>(), "m_animObj").AddComponent<Animation>());
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PTurnList", prefab => prefab.AddComponent<Coop2PTurnList>());
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PTurnListItem", prefab => prefab.AddComponent<Coop2PTurnListItem>());
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PWaitReadyDialog", prefab => prefab.AddComponent<Coop2PWaitForReadyDialog>());
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PWaitReadyItem", prefab =>
		{
			prefab.AddComponent<Coop2PWaitReadyItem>();
			prefab.AddComponent<Animation>();
		});
		// the co-op battle's queue of the members' attacks and the effect of the partner's attacks (QuizManager.Coop2PInitialize)
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PBattleQue", prefab => prefab.AddComponent<Coop2PBattleQueue>());
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PMemberAtkEffectCtrl", prefab => Part<Ball>(prefab.AddComponent<Coop2PMemberAtkEffectCtrl>(), "m_effectBase"));
		// the co-op result's dialog over the result screen: each member's line, the team's accuracy, the finish that closes it
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PResultDialog", prefab =>
		{
			Coop2PResultDialog dialog = prefab.AddComponent<Coop2PResultDialog>();
			Holds<SysFontText>(dialog, "m_teamAccuracyRate");
			Button(prefab, "Finish", prefab, "OnPressedFinish");
		});
		Host.AddPrefab("Prefabs/Coop2P/Battle/Coop2PResultItem", prefab =>
		{
			Coop2PResultItem item = prefab.AddComponent<Coop2PResultItem>();
			Holds<exSprite>(item, "m_icon").SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
			Holds<exSprite>(item, "m_iconArrow");
			foreach (string text in new[] { "m_name", "m_lv", "m_coment" }) Holds<SysFontText>(item, text);
			Holds<exSpriteFont>(item, "m_accuracyRate");
			// the line opens the member's profile
			Button(prefab, "Member", prefab, "OnPressedMember");
		});

		// the room: its pass code, its two members (the player's deck, the partner's deck and ready mark), the host's
		// start, the guest's ready and cancel
		Host.AddPrefab("Prefabs/Coop2P/Coop2PRoom", prefab =>
		{
			Coop2PRoom room = prefab.AddComponent<Coop2PRoom>();
			Holds<GuildEventRankCtrl>(room, "m_roomNumber");
			List<Coop2PRoomPayerItem> players = new List<Coop2PRoomPayerItem>();
			for (int i = 0; i < 2; i++)
			{
				Coop2PRoomPayerItem player = Child(prefab, "Player" + i).AddComponent<Coop2PRoomPayerItem>();
				DeckSelector deck = Holds<DeckSelector>(player, "m_Deck");
				Child(deck.gameObject, "DeckCollision");
				Holds<DeckHolder>(deck, "mainHolder");
				Holds<DeckHolder>(deck, "subHolder");
				MemberDeckSelector member = Holds<MemberDeckSelector>(player, "m_GuestDeck");
				Set(member, "m_cardRoots", new[] { Child(member.gameObject, "Card0").transform });
				Get<GameObject>(player, "m_readyIcon").AddComponent<exSprite>();
				players.Add(player);
			}
			Set(room, "m_Players", players);
			Button(room, "m_buttonStart", "Start", "OnPressedStart");
			Button(room, "m_buttonReady", "Ready", "OnPressedReady");
			Button(room, "m_buttonChancel", "Cancel", "OnPressedChancel");
			Set(room, "subMissionClearIconList", AtlasSprites(Sprites(prefab, "ClearIcon", 3)));
			// the quest's sub missions (a quest that has them): the title turns between the quest's lines, the missions' texts
			// and their rewards (each one's card or icon, its amount, its mark of got)
			Button(prefab, "QuestTitle", prefab, "OnPressedQuestTitle");
			Set(room, "subMissionConditionTextList", Parts<SysFontText>(prefab, "SubMission"));
			GameObject rewards = Get<GameObject>(room, "m_submissionRewardRoot");
			Set(room, "m_cardIcon", new[] { Child(rewards, "Card0"), Child(rewards, "Card1"), Child(rewards, "Card2") });
			Set(room, "m_commonIcon", AtlasSprites(Sprites(rewards, "Icon", 3)));
			Set(room, "m_labelNum", Fonts(rewards, "Amount", 3));
			Set(room, "m_gotIcon", AtlasSprites(Sprites(rewards, "Got", 3)));
		});
	}

	// sprites that the code lights by their names in their atlas
	static exSprite[] AtlasSprites(exSprite[] sprites)
	{
		foreach (exSprite sprite in sprites) sprite.SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
		return sprites;
	}

	// a key of the keypad: its button sends OnPressed to its CalcButton
	static CalcButton CalcKey(GameObject parent, string name)
	{
		GameObject key = Child(parent, name);
		Button(parent, name, key, "OnPressed");
		return key.AddComponent<CalcButton>();
	}
}
