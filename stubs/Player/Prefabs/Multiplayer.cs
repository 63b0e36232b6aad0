// Stands in for the host: what the prefabs of raids, 2-player co-op, PvN and the tournament hold that the
// code reads (see Content.cs): the raid area (its asset bundle, the portal, the boss's level list, the deck selector,
// the room, the open rooms to join), the raid manager, its socket and the battle's watchers.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddMultiplayer()
	{
		// the raid area's asset bundle (RaidAreaData.areaAssetName "raid_area"): the background, the icons' roots and the
		// icon that RaidArea copies for each boss and for joining a room
		Host.AddPrefab("abg_raid_area", prefab =>
		{
			GameObject anim = Child(prefab, "ANIM_ROOT");
			Child(anim, "BG").AddComponent<MeshRenderer>();
			Child(Child(anim, "ICON_ROOT"), "Icon");
			Child(anim, "AreaCloud");
		});
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaPortal", prefab => prefab.AddComponent<RaidAreaPortal>());
		// the portal's stamp editing (the status's stampShout): its button, and the screen that it opens, with its back
		Host.AddPrefab("Prefabs/StampEditing/StampEditButton", prefab => CallBack(prefab.AddComponent<StampEditButton>().gameObject.AddComponent<EX2D_Button>(), prefab, "OnPressedStampButton", 0));
		Host.AddPrefab("Prefabs/StampEditing/StampEditingManager", prefab => Button(prefab.AddComponent<StampEditingManager>().gameObject, "Back", prefab, "OnPressedBackButton"));

		// a boss's levels: the list and a button for each level
		Host.AddPrefab("Prefabs/Area/Raid/RaidQuestLevelList", prefab =>
		{
			RaidAreaLevelList list = prefab.AddComponent<RaidAreaLevelList>();
			RaidScrollList scroll = Holds<RaidScrollList>(list, "m_RaidScrollList");
			Holds<TouchCollision>(scroll, "m_touchCollision");
			Holds<ScrollBarCtrl>(scroll, "m_scrollBar");
			Button(list, "m_RaidLevelSwitchButton", "SubMission", "OnPressSwitchButton");
			Button(list, "m_BackBotton", "Back", "OnClickBack");
		});
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaLevelButtonNew", prefab =>
		{
			RaidAreaLevelButtonNew level = prefab.AddComponent<RaidAreaLevelButtonNew>();
			Button(level, "m_Button", "Level", "OnClick");
			// the level's sub missions (shown by the list's SubMission): each one's text and its mark of cleared
			Set(level, "m_SubMissionTextList", Parts<SysFontText>(prefab, "SubMissionText"));
			Set(level, "m_SubMissionIconList", Parts<exSprite>(prefab, "SubMissionIcon"));
		});

		// joining a room: with friends (a pass code) or with everybody (the list of open rooms)
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaRoomSelector", prefab => prefab.AddComponent<RaidAreaRoomSelector>());
		Host.AddPrefab("Prefabs/Area/Raid/SelectFriendOrPublic", prefab =>
		{
			RaidAreaPlaySelector selector = prefab.AddComponent<RaidAreaPlaySelector>();
			Button(selector, "m_FriendButton", "Friend", "OnClickFriendButton");
			Button(selector, "m_PublicButton", "Public", "OnClickPublicButton");
			Button(selector, "m_CloseButton", "Close", "OnClickCloseButton");
		});
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaRoomList", prefab =>
		{
			RaidAreaRoomList list = prefab.AddComponent<RaidAreaRoomList>();
			RoomListManager manager = Holds<RoomListManager>(list, "roomListManager");
			RoomList rooms = Child(manager.gameObject, "roomList").AddComponent<RoomList>();
			manager.roomList = rooms;
			Holds<ScrollBarCtrl>(rooms, "m_scrollBarRoot");
			Set(rooms, "listItemPrefab", Resources.Load<RaidRoomListItem>("Prefabs/Area/Raid/RaidRoomListItem"));
			Button(list, "m_backButton", "Back", "OnBackButton");
			Button(list, "m_updateButton", "Update", "OnUpdateButton");
			Button(list, "m_filterButton", "Filter", "OnClickFilterButton");
			Button(list, "m_RaidLevelSwitchButton", "SubMission", "OnPressSwitchButton");
		});
		// the open rooms' filter: a button for each tag (its bit the ButtonID), the AND search's check, a banner for each
		// boss (the server's bossBannerImg), the chosen boss's difficulties, and back to the list that it filters
		Host.AddPrefab("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilter", prefab =>
		{
			RaidRoomFilter filter = prefab.AddComponent<RaidRoomFilter>();
			RaidRoomFilter.TagBit[] tags = (RaidRoomFilter.TagBit[])System.Enum.GetValues(typeof(RaidRoomFilter.TagBit));
			exSprite[] tagSprites = new exSprite[tags.Length];
			for (int i = 0; i < tags.Length; i++) tagSprites[i] = Button(prefab, "Tag" + tags[i], prefab, "OnPressTagButton", (int)tags[i]).gameObject.AddComponent<exSprite>();
			Set(filter, "m_TagButtonSpritList", tagSprites);
			Button(filter, "m_BtnBack", "Back", "OnPressBackButton");
			Button(prefab, "AndSearch", prefab, "OnPressedCheck");
			Holds<TouchCollision>(Holds<RaidBossScrollView>(filter, "m_RaidBossScrollView"), "m_touchCollision");
			RaidRoomFilterDifficultSwitchButton difficulty = Holds<RaidRoomFilterDifficultSwitchButton>(filter, "m_RaidRoomFilterDifficultSwitchButton");
			Button(difficulty.gameObject, "Difficulty", difficulty.gameObject, "OnPressedButton");
		});
		Host.AddPrefab("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilterBossItem", prefab =>
		{
			RaidRoomFilterBossItem item = prefab.AddComponent<RaidRoomFilterBossItem>();
			Renderer(item, "m_BossBannerRenderer");
			Button(item, "m_BannerButton", "Boss", "OnPressBossItemButton");
		});
		Host.AddPrefab("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilterDifficultSwitchItem", prefab => Button(prefab.AddComponent<RaidRoomFilterDifficultSwitchItem>().gameObject, "DifficultyItem", prefab, "OnPressedButton"));
		Host.AddPrefab("Prefabs/Area/Raid/RaidRoomListItem", prefab =>
		{
			RaidRoomListItem item = prefab.AddComponent<RaidRoomListItem>();
			Button(prefab, "Room", prefab, "OnPressed");
			Button(Get<GameObject>(item, "m_leaderCard"), "Card", prefab, "OnPressedCard");
		});

		// the deck to go with: the selector and its dialog (the deck, the sub missions, yes and no)
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaDeckSelector", prefab => prefab.AddComponent<RaidAreaDeckSelector>());
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaJoinRoomDialog", prefab =>
		{
			RaidAreaJoinRoomDialog dialog = prefab.AddComponent<RaidAreaJoinRoomDialog>();
			DeckSelector deck = Holds<DeckSelector>(dialog, "m_Deck");
			Child(deck.gameObject, "DeckCollision");
			Holds<DeckHolder>(deck, "mainHolder");
			Holds<DeckHolder>(deck, "subHolder");
			// the room maker's speed mode (shown when the boss's group has it): the speed and the normal button, each lit by its sprite
			RaidAreaSpeedModeButton speed = Holds<RaidAreaSpeedModeButton>(dialog, "m_speedModeButton");
			Set(speed, "m_SpeedModeSprite", ModeSprite(Button(speed.gameObject, "Speed", speed.gameObject, "OnClickSpeedButton")));
			Set(speed, "m_NormalModeSprite", ModeSprite(Button(speed.gameObject, "Normal", speed.gameObject, "OnClickNormalButton")));
			Button(dialog, "m_submissionButton", "SubMission", "OnPressedSubmission");
			Button(dialog, "m_yesButton", "Yes", "OnPressedYes");
			Button(dialog, "m_noButton", "No", "OnPressedNo");
		});
		// the level's sub missions (the quest's cpSm): a text for each of its three conditions in the window, and its OK
		Host.AddPrefab("Prefabs/Area/Raid/RaidAreaSubmissionDialog", prefab =>
		{
			RaidAreaSubmissionDialog dialog = prefab.AddComponent<RaidAreaSubmissionDialog>();
			Set(dialog, "m_conditionTextList", Parts<SysFontText>(Get<GameObject>(dialog, "m_window"), "Condition"));
			Button(prefab, "OK", prefab, "OnClickButtonOK");
		});

		// the room: its members, back, the battle's start and making the room public; the raid manager and its socket
		Host.AddPrefab("Prefabs/Area/Raid/RaidRoom", prefab =>
		{
			RaidRoom room = prefab.AddComponent<RaidRoom>();
			Get<GameObject>(room, "m_OriginMemberListItem").AddComponent<RaidMemberListItem>();
			Button(room, "m_BackButton", "Back", "OnBackButton");
			// shown by the room when its members are in
			Button(room, "m_BattleStartButton", "BattleStart", "OnStartButton").gameObject.SetActive(false);
			Button(room, "m_PublicButton", "Public", "OnPressedEnableAsPublicRoom").gameObject.SetActive(false);
			Get<SysFontText>(room, "m_WaitLabel").transform.parent = Child(prefab, "WaitFrame").transform;
			Holds<RaidShoutCtrl>(room, "m_ShoutCtrl");
			Holds<GuildEventRankCtrl>(room, "m_FriendRoomKeyCtrl");
			Set(room, "m_CellBackgroundList", Sprites(prefab, "Cell", 5));
			Set(room, "m_PlayerNumberIcons", Sprites(prefab, "PlayerNumber", 5));
			Set(room, "m_WaitTextLavel", Fonts(prefab, "Wait", 5));
			Set(room, "m_DeckSelectTextLavel", Fonts(prefab, "DeckSelect", 5));
		});
		// the friend's room made public: a button for each of the six tags (its bit the ButtonID), OK and Close
		Host.AddPrefab("Prefabs/Area/Raid/PublicRoomConfirmDialog", prefab =>
		{
			PublicRoomConfirmDialog dialog = prefab.AddComponent<PublicRoomConfirmDialog>();
			GameObject window = Get<GameObject>(dialog, "m_Window");
			exSprite[] tagSprites = new exSprite[6];
			for (int i = 0; i < tagSprites.Length; i++) tagSprites[i] = Button(window, "Tag" + (RaidRoomFilter.TagBit)(1 << i), prefab, "OnPressTagButton", 1 << i).gameObject.AddComponent<exSprite>();
			Set(dialog, "m_TagButtonSpritList", tagSprites);
			Button(window, "OK", prefab, "OnOKButtonPressed");
			Button(window, "Close", prefab, "OnCloseButtonPressed");
		});
		Host.AddPrefab("Prefabs/System/LoadingText", prefab => prefab.AddComponent<NowLoadingText>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidEmoCtrl_New", prefab =>
		{
			RaidEmoCtrl emo = prefab.AddComponent<RaidEmoCtrl>();
			Button(emo, "m_btn", "Shout", "OnButtonPressed");
			Button(emo, "m_switchBtn", "ShoutSwitch", "OnSwitchButtonPressed");
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidManager", prefab => prefab.AddComponent<RaidManager>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidWebSocket", prefab => prefab.AddComponent<RaidWebSocket>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/ReconnectManager", prefab => prefab.AddComponent<RaidReconnectManager>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidPreLoad", prefab => prefab.AddComponent<RaidPreLoad>());

		// the battle's watchers of the members and of the connection
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidMemberWatcher", prefab => prefab.AddComponent<RaidMemberWatcher>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidStatusWatcher", prefab => prefab.AddComponent<RaidStatusWatcher>());

		// the raid battle: the camera, the members' party and their turn list with its wait for the members' ready, the
		// packets' queue, the raid UI (the boss's gauge, the shouts, the genre select's timer) and the battle's log
		Host.AddPrefab("Prefabs/Camera/CameraController", prefab => Holds<CameraAnimationCtrl>(prefab.AddComponent<CameraController>(), "m_cameraAnimationCtrl"));
		// the boss's camera motions (the quest's asset bundle camAnmAsstNm "raid_camera", and the default motions that a
		// resumed battle takes when the bundle has been let go): a clip named for each motion that the battle asks for
		foreach (string cameraMotions in new[] { "rcm_raid_camera", "Prefabs/Camera/RaidCameraAnim" })
		{
			Host.AddPrefab(cameraMotions, prefab =>
			{
				Animation motions = prefab.AddComponent<Animation>();
				for (BTLCAMERA_MOTIONID id = BTLCAMERA_MOTIONID.BattleStart; id < BTLCAMERA_MOTIONID.Max; id++)
				{
					motions.AddClip(new AnimationClip { name = id.ToString() }, id.ToString());
				}
				prefab.AddComponent<CameraAnimationBase>();
			});
		}
		// the boss: its base that the enemy's model goes into, and its model (the quest's asset bundle mdlAsstNm "raid_boss")
		// with the locators that the battle finds by name
		Host.AddPrefab("Models/Enemy/RaidBossBase", prefab => prefab.AddComponent<RaidEnemy>());
		Host.AddPrefab("rem_raid_boss", prefab =>
		{
			foreach (string locator in new[] { RaidBaseCharacter.LOCATOR_STATUS, RaidBaseCharacter.LOCATOR_DAMAGE, RaidBaseCharacter.LOCATOR_SKILL, RaidBaseCharacter.LOCATOR_SYSTEM_EFFECT })
			{
				Child(prefab, locator);
			}
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidParty", prefab => prefab.AddComponent<RaidBattleParty>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidBattleQue", prefab => prefab.AddComponent<RaidBattleQueue>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidBattleTurnList", prefab => prefab.AddComponent<RaidBattleTurnList>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidBattleTurnListItem", prefab => prefab.AddComponent<RaidBattleTurnListItem>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidBattleTurnListWaitReadyDialog", prefab => prefab.AddComponent<RaidBattleTurnListWaitReadyDialog>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidBattleWaitReadyItem", prefab =>
		{
			prefab.AddComponent<RaidBattleWaitReadyItem>();
			prefab.AddComponent<Animation>();
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidUI", prefab =>
		{
			RaidBattleUI ui = prefab.AddComponent<RaidBattleUI>();
			Holds<RaidShoutCtrl>(ui, "m_shoutCtrl");
			Holds<RaidGenreSelectTimerCtrl>(ui, "m_genreSelectTimer");
			Holds<RaidStunTextAnim>(ui, "m_attackChanceText");
			// the raid's retire, in place of the quiz's Menu and Retire that the raid hides
			Button(prefab, "Retire", prefab, "OnRaidRetirePressed");
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidEnemyUI2D", prefab => prefab.AddComponent<RaidEnemyUI>());
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidLogManager", prefab => prefab.AddComponent<RaidLogManager>());

		// the battle's quiz as the raid reads it: the answers' numbers that it dims and the members' cursors on the answers
		Host.AddToPrefab("Prefabs/Battle/BattleUI", prefab =>
		{
			GameObject answers = prefab.transform.Find("QuizManager").GetComponent<QuizManager>().AnswerWindow;
			for (int i = 1; i <= 4; i++)
			{
				Child(answers, "AnswerNumber" + i).AddComponent<exSprite>();
			}
		});
		// a member's answer time on the turn list (gone when its animation ends), and a member's attack on the boss
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidTimeCount", prefab => Get<GameObject>(prefab.AddComponent<RaidTimeCount>(), "m_animCtrl").AddComponent<Animation>());
		// the fastest correct answers' marks on the turn list, and the player's rank going up or down
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidFastCorrectRank", prefab => prefab.AddComponent<RaidFastCorrectRank>());
		foreach (string rank in new[] { "Prefabs/Battle/RaidBattle/gd_RankUp", "Prefabs/Battle/RaidBattle/gd_RankDown" })
		{
			Host.AddPrefab(rank, prefab => Get<GameObject>(prefab.AddComponent<RaidRankChangeAnim>(), "m_animCtrl").AddComponent<Animation>());
		}
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidAttackBall", prefab => prefab.AddComponent<RaidAttackBall>());
		// the raid's result: the result screen (its buttons as the quest's) under the members' ranking, whose OK the
		// result screen answers; a member's line of the ranking
		Host.AddPrefab("Prefabs/Result/ResultMainDefender", prefab =>
		{
			ResultManager result = prefab.AddComponent<ResultManager>();
			Button(result, "button_bg", "Screen", "OnBGPressed");
			Button(result, "button_ok", "OK", "OnOKPressed", 0, Get<GameObject>(result, "button_root"));
			Button(result, "button_retry", "Retry", "OnPressQuestChallengeAgain", 0, Get<GameObject>(result, "button_root"));
			RaidResultRanking ranking = Child(prefab, "Ranking").AddComponent<RaidResultRanking>();
			Set(result, "m_raidRanking", ranking);
			Button(ranking, "m_buttonOK", "OK", "OnRankingOKPressed").CallBackClass = prefab;
			Holds<RaidShoutCtrl>(ranking, "m_raidShoutCtrl");
		});
		// a member's line of the ranking, which opens the member's profile once the ranking has been shown
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidRankingItem", prefab => Button(prefab.AddComponent<RaidRankingItem>().gameObject, "Member", prefab, "OnPressedMember"));
		// the player's place among the first three, shown before the ranking
		Host.AddPrefab("Prefabs/Battle/PvnResultRankIn", prefab => prefab.AddComponent<PvnResultRankIn>());
		// the massive raid's boss in the event quests' list (a room of the event's massive raid), which the player taps
		Host.AddPrefab("Prefabs/Guild/GuildEventQuestMassiveRaidList", prefab => Button(prefab.AddComponent<GuildEventQuestMassiveRaidList>().gameObject, "Boss", prefab, "OnPressedBG"));
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidMemberCursor", prefab =>
		{
			prefab.AddComponent<exSprite>();
			prefab.AddComponent<RaidMemberCursor>();
		});
		AddStamps();
		AddMassiveRaidBanner();
		AddPortalCharaTap();
		AddRaidResultMvp();
		AddRaidBossScript();
	}

	// The raid portal's event character (the portal's evInfo, its character image and tap voices) in the special event's
	// parts that Events.cs says (LZ and HKT): the character taken by the touch, whose controller plays a voice of the event's
	// and swells the character.
	static void AddPortalCharaTap()
	{
		foreach (System.Type parts in new[] { typeof(LzPortalParts), typeof(HKTPortalParts) })
		{
			Host.AddToPrefab("Prefabs/Area/Raid/EventPortalParts/" + (parts == typeof(LzPortalParts) ? "Lz/" : "HKT/") + parts.Name, prefab =>
			{
				Component portal = prefab.GetComponent(parts);
				RaidPortalCharaTapController tap = Holds<RaidPortalCharaTapController>(portal, "m_TapVoiceCtrl");
				GameObject chara = Get<Renderer>(portal, "m_CharacterImage").gameObject;
				Set(tap, "m_chara", chara);
				CallBack(chara.AddComponent<EX2D_Button>(), tap.gameObject, "OnTapChara", 0);
				chara.name = "Chara";
			});
		}
	}

	static void AddMassiveRaidBanner()
	{
		// the massive raid event's banner over the event's quest list (the dungeon list's qstRaidEventTop): its image, the
		// player's points, the rules, the expedition history, and the battle information of the room chosen (its icon the
		// event's infoButtonImg)
		Host.AddPrefab("Prefabs/Guild/MassiveRaidEventBanner", prefab =>
		{
			MassiveRaidEventBanner banner = prefab.AddComponent<MassiveRaidEventBanner>();
			Renderer(banner, "m_eventBanner");
			Button(prefab, "Rules", prefab, "OnEventBannerButton");
			Button(banner, "m_expeditionHistory", "ExpeditionHistory", "OnPressedExpeditionHistory");
			Button(banner, "m_battleInformation", "BattleInformation", "OnPressedBattleInformation");
			Renderer(banner, "m_battleInfoIcon").transform.parent = Get<GameObject>(banner, "m_battleInformation").transform;
		});
		// its two lists, each a page at a time with its close: the bosses felled (the expedition history) and the room's
		// members (the battle information), whose line of another player opens the player's profile
		Host.AddPrefab("Prefabs/Event/MassiveRaid/MassiveRaidBattleLogController", prefab =>
		{
			prefab.AddComponent<MassiveRaidHistoryManager>();
			MassiveRaidList(prefab.AddComponent<MassiveRaidBattleLogController>());
		});
		Host.AddPrefab("Prefabs/Event/MassiveRaid/MassiveRaidUserInfoController", prefab =>
		{
			prefab.AddComponent<MassiveRaidBattleInfoManager>();
			MassiveRaidList(prefab.AddComponent<MassiveRaidUserInfoController>());
		});
		Host.AddPrefab("Prefabs/Event/MassiveRaid/BattleLogContainer", prefab => prefab.AddComponent<MassiveRaidBattleLogContainer>());
		Host.AddPrefab("Prefabs/Event/MassiveRaid/UserInfoContainer", prefab =>
		{
			MassiveRaidUserInfoContainer line = prefab.AddComponent<MassiveRaidUserInfoContainer>();
			Button(prefab, "Member", prefab, "OnPressedListBG");
			// the first three's place and its frame, lit by their names
			foreach (string rank in new[] { "m_rank", "m_rank_frame" }) Holds<exSprite>(line, rank).SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
		});
		// a list's pages: back and on (shown where there is a page before or after) and the page's number
		Host.AddPrefab("Prefabs/Event/Common/PagingController", prefab =>
		{
			PagingController paging = prefab.AddComponent<PagingController>();
			Button(paging, "m_PrevButton", "Prev", "OnPressedPrev");
			Button(paging, "m_NextButton", "Next", "OnPressedNext");
		});
	}

	// A massive raid's list: its root (where the close and the pages stand) and the list's root under it.
	static void MassiveRaidList(MassiveRaidControllerBase list)
	{
		GameObject root = Get<GameObject>(list, "m_root");
		Get<GameObject>(list, "m_listRoot").transform.parent = root.transform;
		Button(root, "Close", list.gameObject, "OnPressedClose");
	}

	static void AddStamps()
	{
		// the shout window's stamps (the status's stampShout, the player's own stamps that the room's info gives): a button
		// for each of the six places of the player's stamps, showing its image
		Host.AddPrefab("Prefabs/Battle/RaidBattle/ShoutNew/ShoutController", prefab =>
		{
			EX2D_Button[] stamps = new EX2D_Button[6];
			for (int i = 0; i < stamps.Length; i++)
			{
				stamps[i] = Button(prefab, "Stamp" + (i + 1), prefab, "OnPressedStamp");
				stamps[i].gameObject.AddComponent<MeshRenderer>();
			}
			Set(prefab.AddComponent<ShoutController>(), "m_stampButtons", stamps);
		});
		// a stamp's balloon with its image (the common stamps' and the characters')
		foreach (string balloon in new[] { "Prefabs/Battle/RaidBattle/ShoutNew/ShoutNewObjCommon", "Prefabs/Battle/RaidBattle/ShoutNew/ShoutNewObj" })
		{
			Host.AddPrefab(balloon, prefab => Get<GameObject>(prefab.AddComponent<ShoutNewObj>(), "m_animObj").AddComponent<Animation>());
		}
	}

	// The sprite of a button that the code lights by its name in the sprite's atlas.
	static exSprite ModeSprite(EX2D_Button button)
	{
		exSprite sprite = button.gameObject.AddComponent<exSprite>();
		sprite.SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1);
		return sprite;
	}

	// Sprites of a list that the code indexes (one for each member of a room), as children named with their index.
	static exSprite[] Sprites(GameObject parent, string name, int count)
	{
		exSprite[] sprites = new exSprite[count];
		for (int i = 0; i < count; i++) sprites[i] = Child(parent, name + i).AddComponent<exSprite>();
		return sprites;
	}

	// Texts of a list that the code indexes, as children named with their index.
	static exSpriteFont[] Fonts(GameObject parent, string name, int count)
	{
		exSpriteFont[] fonts = new exSpriteFont[count];
		for (int i = 0; i < count; i++) fonts[i] = Child(parent, name + i).AddComponent<exSpriteFont>();
		return fonts;
	}

	// A game script that a script's field holds, on a child named as the field.
	static T Holds<T>(Component script, string field) where T : Component
	{
		T part = Child(script.gameObject, field).AddComponent<T>();
		Set(script, field, part);
		return part;
	}

	static void AddRaidResultMvp()
	{
		// a medal (MVP) of the ranking's line and of the medals won, its image the server's icon for the medal's bit
		Host.AddPrefab("Prefabs/Battle/RaidBattle/eff_get_mvpicon2", prefab => Renderer(prefab.AddComponent<RaidResultRankingBadge>(), "m_icon"));
		// the medals that the player won, each with its name and its reward's icon, and its OK
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidRankingMVP", prefab =>
		{
			RaidResultRankingMVP mvp = prefab.AddComponent<RaidResultRankingMVP>();
			Set(mvp, "m_medalNameList", Parts<SysFontText>(prefab, "MedalName"));
			Set(mvp, "m_rewardIconList", AtlasSprites(Parts<exSprite>(prefab, "RewardIcon")));
			Button(mvp, "m_okButton", "OK", "OnPressedOK");
		});
		// the sub missions cleared in the raid (the battle log's cprSm): the marks of one, two and three cleared, each
		// under its root with the condition's text, and its OK
		Host.AddPrefab("Prefabs/Battle/RaidBattle/RaidSubmission/RaidSubmissionResultWindow", prefab =>
		{
			RaidSubmissionResultWindow window = prefab.AddComponent<RaidSubmissionResultWindow>();
			for (int n = 1; n <= 3; n++)
			{
				GameObject root = Get<Transform>(window, "m_iconRootTrans" + n).gameObject;
				Set(window, "m_clearIconList" + n, Enumerable.Range(1, n).Select(i => Child(root, "Icon" + i).AddComponent<SubMissionClearIcon>()).ToArray());
			}
			Button(window, "m_buttonOK", "OK", "OnPressedOK");
		});
	}

	static void AddRaidBossScript()
	{
		// the boss's AI script (the quest's enemy asset emAiSctAsstNm "raid_boss", a TextAsset of the script's compiled code):
		// run at the boss's fall (enmdd), it starts the QTE of the turns left before the boss's attack (ENEMY_GET_TURN, 9
		// at the start): felled on the first turn the yes/no QTE, then the memory QTE (its quiz of two arrows, the boss's
		// four loop motions and its motion of a right answer), the change-character, the multi-answer and the brain QTE
		// (numbers), each with its time and no motions of its own
		Host.AddText("rai_raid_boss", """
			{"ver": 2, "enmdd": 2, "stl": [{"ss": ""}, {"ss": "Arrows"}, {"ss": "loop1"}, {"ss": "loop2"}, {"ss": "loop3"}, {"ss": "loop4"}, {"ss": "correct"}], "cdl": [
				{"op": 1, "data": 0}, {"op": 34},
				{"op": 33, "data": 6}, {"op": 5, "data": 9}, {"op": 10}, {"op": 25, "data": 23},
				{"op": 33, "data": 6}, {"op": 5, "data": 8}, {"op": 10}, {"op": 25, "data": 34},
				{"op": 33, "data": 6}, {"op": 5, "data": 7}, {"op": 10}, {"op": 25, "data": 71},
				{"op": 33, "data": 6}, {"op": 5, "data": 6}, {"op": 10}, {"op": 25, "data": 79},
				{"op": 33, "data": 6}, {"op": 5, "data": 5}, {"op": 10}, {"op": 25, "data": 87},
				{"op": 2},
				{"op": 5, "data": 0}, {"op": 5, "data": 100}, {"op": 5, "data": 4}, {"op": 5, "data": 1}, {"op": 5, "data": 1}, {"op": 5, "data": 1}, {"op": 5, "data": 2}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 179}, {"op": 2},
				{"op": 5, "data": 4}, {"op": 5, "data": 2}, {"op": 5, "data": 300}, {"op": 5, "data": 300}, {"op": 5, "data": 1}, {"op": 5, "data": 0}, {"op": 5, "data": 10}, {"op": 5, "data": 1}, {"op": 33, "data": 187},
				{"op": 5, "data": 2}, {"op": 5, "data": 2}, {"op": 33, "data": 188}, {"op": 5, "data": 3}, {"op": 5, "data": 3}, {"op": 33, "data": 188}, {"op": 5, "data": 4}, {"op": 5, "data": 4}, {"op": 33, "data": 188}, {"op": 5, "data": 5}, {"op": 5, "data": 5}, {"op": 33, "data": 188},
				{"op": 5, "data": 0}, {"op": 5, "data": 6}, {"op": 5, "data": 6}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 189},
				{"op": 5, "data": 8}, {"op": 5, "data": 1}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 186}, {"op": 27}, {"op": 2},
				{"op": 5, "data": 0}, {"op": 5, "data": 100}, {"op": 5, "data": 4}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 169}, {"op": 27}, {"op": 2},
				{"op": 5, "data": 0}, {"op": 5, "data": 100}, {"op": 5, "data": 4}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 174}, {"op": 27}, {"op": 2},
				{"op": 5, "data": 0}, {"op": 5, "data": 100}, {"op": 5, "data": 4}, {"op": 5, "data": 1}, {"op": 5, "data": 1}, {"op": 5, "data": 1}, {"op": 5, "data": 1}, {"op": 5, "data": 2}, {"op": 5, "data": 10}, {"op": 5, "data": 0}, {"op": 5, "data": 0}, {"op": 33, "data": 182}, {"op": 2}]}
			""");
		// the yes/no QTE: its window's two answers (the code reads their names) and a member's mark of the team's count
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEYesNo", prefab =>
		{
			GameObject window = Get<GameObject>(prefab.AddComponent<RaidQuizQTEYesNo>(), "m_window");
			Button(window, "ButtonMaru", prefab, "OnPressedAnswer");
			Button(window, "ButtonBatu", prefab, "OnPressedAnswer");
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizYesNoMemberItem", prefab => prefab.AddComponent<RaidQuizYesNoMemberItem>());
		// the memory QTE: its window's four arrows (their ButtonID the arrow's index, their objects where the arrows shown
		// before stand) and the team's gauge
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEMemory", prefab =>
		{
			RaidQuizQTEMemory memory = prefab.AddComponent<RaidQuizQTEMemory>();
			GameObject window = Get<GameObject>(memory, "m_window");
			string[] arrows = { "ArrowUp", "ArrowDown", "ArrowLeft", "ArrowRight" };
			Set(memory, "m_arrowObjectList", Enumerable.Range(0, 4).Select(i => Button(window, arrows[i], prefab, "OnPressArrow", i).gameObject).ToList());
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEMemoryGauge", prefab => prefab.AddComponent<RaidQuizQTEMemoryGauge>());
		// the change-character QTE: the word's letters (each member's the blank of its turn), the right word shown after, and
		// the letters to choose from; a letter of the word (its tap clears the player's own) and a letter to choose, each
		// showing its letter
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizChangeChara", prefab =>
		{
			RaidQuizChangeChara change = prefab.AddComponent<RaidQuizChangeChara>();
			Holds<TargetArea>(change, "m_targetArea");
			Holds<TargetArea>(change, "m_correctAnswerArea");
			Holds<SelectionCharaArea>(change, "m_selectionCharaArea");
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidTargetChara", prefab =>
		{
			RaidTargetChara target = prefab.AddComponent<RaidTargetChara>();
			AtlasSprites(new[] { Get<exSprite>(target, "m_spritePlayerIcon") });
			CallBack(prefab.AddComponent<EX2D_Button>(), prefab, "OnClickTargetChara", 0);
		});
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidSelectionChara", prefab => CallBack(prefab.AddComponent<RaidSelectionChara>().gameObject.AddComponent<EX2D_Button>(), prefab, "OnCharaTaped", 0));
		// the multi-answer QTE: the members' turns (a cursor for each of the five answers) and the eight answers, each a
		// button showing its text
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizMultiAnswer", prefab =>
		{
			RaidQuizMultiAnswer multi = prefab.AddComponent<RaidQuizMultiAnswer>();
			GameObject members = Get<GameObject>(multi, "m_MemberList");
			Set(multi, "m_MemberCusorList", Enumerable.Range(1, 5).Select(i =>
			{
				RaidQuizMemberCusor cursor = Child(members, "Cursor" + i).AddComponent<RaidQuizMemberCusor>();
				AtlasSprites(new[] { Get<exSprite>(cursor, "m_Icon") });
				return cursor;
			}).ToArray());
			GameObject answers = Get<GameObject>(multi, "m_AnswerRoot");
			Set(multi, "m_AnswerItemList", Enumerable.Range(1, 8).Select(i =>
			{
				RaidQuizMultiAnswerItem item = Child(answers, "Item" + i).AddComponent<RaidQuizMultiAnswerItem>();
				AtlasSprites(new[] { Get<exSprite>(item, "m_MemberCursor") });
				CallBack(item.gameObject.AddComponent<EX2D_Button>(), item.gameObject, "OnClick", 0);
				return item;
			}).ToArray());
		});
		// the brain QTE: its grid of four answers, each a number's button that sends its press to itself (the right-brain
		// number's, Battle.cs)
		Host.AddPrefab("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEBrain", prefab => Holds<UIGrid>(prefab.AddComponent<RaidQuizQTEBrain>(), "m_grid"));
	}
}
