// Stands in for the host: what the prefabs of the out-game screens hold that the code reads (see Content.cs):
// the login bonus's board, the top menu's list, the options, the parental PIN, the stopper, the serial codes, the
// profile and the friend screens (the invite), the shop, the account (made, its password, a Google account's, its
// secret question, the phone change), the banned player's notice, the age, New Game+, the prologue (its story, the name,
// the terms, the first card), the talk story (its skip), the memoirs, the missions (the beginner missions, the travel
// journal, its weekly page and gacha), the login quiz (its second version) and its rewards, the present box (its
// filter, the move to the new box), the lists' page dialog, the new gacha menu, the gacha list's explanation and the
// guild's PvN event rewards.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddOutGame()
	{
		Host.AddPrefab("Prefabs/LoginBonus/LoginBonusUI", prefab => prefab.AddComponent<LoginBonusUI>());
		Host.AddPrefab("Prefabs/LoginBonus/LoginManager", prefab =>
		{
			// the board's animation, and a place for each day's item and stamp
			LoginBonusManager manager = prefab.AddComponent<LoginBonusManager>();
			LoginAnimationController animation = prefab.AddComponent<LoginAnimationController>();
			Get<List<LoginAnimationController>>(manager, "m_loginAnimationCtrl").Add(animation);
			GameObject[] stamps = new GameObject[9];
			for (int i = 0; i < 9; i++)
			{
				Get<List<GameObject>>(manager, "item_point").Add(Child(prefab, "item_point" + (i + 1)));
				stamps[i] = Child(prefab, "stamp" + (i + 1));
			}
			Set(animation, "m_stamps", stamps);
		});
		Host.AddPrefab("Prefabs/LoginBonus/LoginItem_1", prefab => prefab.AddComponent<LoginItem>());
		Host.AddPrefab("Prefabs/LoginBonus/LoginItem_2", prefab => prefab.AddComponent<LoginItem>());
		Host.AddPrefab("Prefabs/LoginBonus/LoginItem_3", prefab => prefab.AddComponent<LoginItem>());

		// the world map's banner (an asset named by the world's answer, "wAreaBnr"): its button, found by its path
		Host.AddPrefab("uip_wbnr_campaign", prefab => Child(Child(prefab, "ROOT"), "BUTTON").AddComponent<EX2D_Button>());

		Host.AddPrefab("Prefabs/TopMenu/TopMenu_MenuList", prefab =>
		{
			TopMenuList list = prefab.AddComponent<TopMenuList>();
			Button(list, "button_back", "Back", "OnCloseButton");
			Button(list, "button_infomation", "Notice", "OnInfomationButton");
			Button(list, "button_status", "Profile", "OnStatusButton");
			Button(list, "button_present", "Present", "OnPresentButton");
			Button(list, "button_shop", "Shop", "OnShopButton");
			Button(list, "button_option", "Option", "OnOptionButton");
			Button(list, "button_help", "Help", "OnHelpButton");
			Button(list, "button_serial", "SerialCode", "OnSerialButton");
			Button(list, "button_loginQuizReward", "LoginQuizReward", "OnLoginQuizRewardButton");
			Button(list, "button_friend", "Friend", "OnFriendButton");
		});

		Host.AddPrefab("Prefabs/TopMenu/ConfigLoadskipAdd_v2", prefab =>
		{
			ConfigLoadSkipAdd config = prefab.AddComponent<ConfigLoadSkipAdd>();
			Set(config, "m_scrollList", ScrollList<ConfigScrollList>(Child(prefab, "ScrollList")));
			// each option's on and off buttons, named as their sprites
			string[] options =
			{
				"ZokuseiON", "OnButton_ZOKUSEION", "ZokuseiOFF", "OnButton_ZOKUSEIOFF",
				"StopperON", "OnButton_STOPPERON", "StopperOFF", "OnButton_STOPPEROFF",
				"AnshinON", "OnButton_ANSHINON", "AnshinOFF", "OnButton_ANSHINOFF",
				"LoadSkipON", "OnButton_LOADSKIPON", "LoadSkipOFF", "OnButton_LOADSKIPOFF",
				"AllocationON", "OnButton_AllocationON", "AllocationOFF", "OnButton_AllocationOFF",
				"FollowBlockON", "OnButton_FollowBlockON", "FollowBlockOFF", "OnButton_FollowBlockOFF",
				"m_questButton_World", "OnButton_QUEST_BUTTON_TRANSITION_World", "m_questButton_Area", "OnButton_QUEST_BUTTON_TRANSITION_Area",
				"m_releaseAllAreaON", "OnButton_ENABLE_RELEASE_ALL_AREA", "m_releaseAllAreaOFF", "OnButton_DISABLE_RELEASE_ALL_AREA",
				"m_sameEvolMaterialAllocationON", "OnButton_ENABLE_SameEvolMaterialAllocation", "m_sameEvolMaterialAllocationOFF", "OnButton_DISABLE_SameEvolMaterialAllocation",
				"m_easyQuizOnButton", "OnButton_EASY_MODE_Easy", "m_easyQuizOffButton", "OnButton_EASY_MODE_Normal",
			};
			// the rows that the user status may hide hold their options' buttons
			string[] rows =
			{
				"Allocation", "AllocationON", "AllocationOFF",
				"FollowBlock", "FollowBlockON", "FollowBlockOFF",
				"m_releaseAllAreaRoot", "m_releaseAllAreaON", "m_releaseAllAreaOFF",
				"m_sameEvolMaterialAllocationRoot", "m_sameEvolMaterialAllocationON", "m_sameEvolMaterialAllocationOFF",
				"m_easyQuizRoot", "m_easyQuizOnButton", "m_easyQuizOffButton",
			};
			for (int i = 0; i < rows.Length; i += 3)
			{
				for (int j = 1; j < 3; j++) Get<Component>(config, rows[i + j]).transform.parent = Get<GameObject>(config, rows[i]).transform;
			}
			for (int i = 0; i < options.Length; i += 2) SpriteButton(config, options[i], options[i].Replace("m_", ""), options[i + 1]);
			// the genres' row (shown while the genres are not off): its button as the genres are the default or changed,
			// each opening the genres' choice
			string[] genres = { "m_selectGenreDefaultButton", "SelectGenre", "m_selectGenreChangedButton", "SelectGenreChanged" };
			for (int i = 0; i < genres.Length; i += 2)
			{
				Get<Component>(config, genres[i]).transform.parent = Get<GameObject>(config, "m_selectGenreRoot").transform;
				SpriteButton(config, genres[i], genres[i + 1], "OnButtonSelectGenre");
			}
			SpriteButton(config, "BackButton", "Back", "OnButtonPressed_Close");
			Button(config, "AccountButton", "Account", "OnButtonAccount");
			Button(config, "CacheButton", "CacheClear", "OnButtonPressed_CacheClear");
		});

		// the genres' choice from the options: a button a genre (its bit its ButtonID, named as the genre) with its check
		// mark, and its close, which hands the genres chosen back to the options
		Host.AddPrefab("Prefabs/TopMenu/SelectGenre", prefab =>
		{
			SelectGenre select = prefab.AddComponent<SelectGenre>();
			List<EX2D_Button> buttons = new List<EX2D_Button>();
			List<GameObject> marks = new List<GameObject>();
			foreach (UserStatusData.SELECT_GENRE_BIT genre in System.Enum.GetValues(typeof(UserStatusData.SELECT_GENRE_BIT)))
			{
				if (genre == UserStatusData.SELECT_GENRE_BIT.OFF) continue;
				buttons.Add(Button(prefab, genre.ToString(), prefab, "OnPressedGenre", (int)genre));
				marks.Add(Child(buttons[buttons.Count - 1].gameObject, "Check"));
			}
			Set(select, "m_genreButtons", buttons.ToArray());
			Set(select, "m_checkMarks", marks.ToArray());
			Button(prefab, "Close", prefab, "OnPressedClose");
		});

		// the game's keyboard, which opens the device's keyboard (TouchScreenKeyboard: the Player's --type)
		Host.AddPrefab("Prefabs/System/Keyboard", prefab => prefab.AddComponent<Keyboard>());

		// the parental PIN: set it (twice), check it (to turn it off), change it (the PIN, the new one, the new one again)
		Host.AddPrefab("Prefabs/Advanced/SafetyManager", prefab => prefab.AddComponent<SafetyManager>());
		Host.AddPrefab("Prefabs/Advanced/SafetyWindow", prefab =>
		{
			Safety safety = prefab.AddComponent<Safety>();
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "Password2", prefab, "OnPressedPassword2");
			Button(safety, "SubmitButton", "OK", "OnPressedOK");
			Button(safety, "BackButton", "Back", "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Advanced/SafetyCheckManager", prefab => prefab.AddComponent<SafetyCheckManager>());
		Host.AddPrefab("Prefabs/Advanced/SafetyCheckWindow", prefab =>
		{
			SafetyCheck check = prefab.AddComponent<SafetyCheck>();
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(check, "SubmitButton", "OK", "OnPressedOK");
			Button(check, "BackButton", "Back", "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Advanced/SafetyPassChangeWindow", prefab =>
		{
			SafetyPassChange change = prefab.AddComponent<SafetyPassChange>();
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "NewPassword", prefab, "OnPressedPassword3");
			Button(prefab, "Password2", prefab, "OnPressedPassword2");
			Button(change, "SubmitButton", "OK", "OnPressedOK");
			Button(change, "BackButton", "Back", "OnBackButton");
		});

		// the serial codes: a line a campaign, its code typed and sent
		Host.AddPrefab("Prefabs/SerialCode/SerialCodeMenu", prefab => prefab.AddComponent<SerialCodeMenu>());
		Host.AddPrefab("Prefabs/SerialCode/SerialCodeList", prefab =>
		{
			SerialCodeList line = prefab.AddComponent<SerialCodeList>();
			Button(line, "button_code", "Code", "OnPressedCode");
			Button(line, "button_send", "Send", "OnPressedSend");
		});

		// the count of what is new (presents, messages) on a button
		Host.AddPrefab("Prefabs/System/Badge", prefab => prefab.AddComponent<Badge>());

		// a profile, the player's own (from the menu list) or a friend's (from the friend screens)
		foreach (string path in new[] { "Prefabs/System/ProfileSelf", "Prefabs/System/Profile" })
		{
			Host.AddPrefab(path, prefab =>
			{
				ProfileManager profile = prefab.AddComponent<ProfileManager>();
				Button(prefab, "Close", prefab, "OnPressedClose");
				Button(profile, "m_buttonCheer", "Cheer", "OnPressedCheer");
				Button(profile, "m_buttonFollowOn", "Follow", "OnPressedFollowOn");
				Button(profile, "m_buttonFollowOff", "Unfollow", "OnPressedFollowOff");
				Button(profile, "m_buttonFollowerOff", "RemoveFollower", "OnPressedFollowerOff");
				Button(profile, "m_buttonMessage", "Message", "OnPressedMessage");
				Button(profile, "m_buttonCardDetail", "CardDetail", "OnPressedCardDetail");
			});
		}

		// the friend screens: the menu, the lists of those followed and following, the search, the messages
		Host.AddPrefab("Prefabs/Friend/FriendMain", prefab => prefab.AddComponent<FriendManager>());
		Host.AddPrefab("Prefabs/Friend/FriendMenu", prefab =>
		{
			FriendMenu menu = prefab.AddComponent<FriendMenu>();
			Button(menu, "obj_button_following", "Following", "OnPressedFollowing");
			Button(menu, "obj_button_follower", "Followers", "OnPressedFollower");
			Button(menu, "obj_button_search", "Search", "OnPressedSearch");
			Button(menu, "obj_button_message", "Messages", "OnPressedMessage");
			Button(menu, "obj_button_invite", "Invite", "OnPressedInvite");
		});
		Host.AddPrefab("Prefabs/Friend/FriendFollowing", prefab =>
		{
			FriendFollowing following = prefab.AddComponent<FriendFollowing>();
			Button(following, "obj_back_button", "Back", "OnBackButton");
			Button(following, "obj_collective_cheer", "CheerAll", "OnPressedCollectiveCheer");
			Button(following, "obj_page", "Page", "OnPressedChange");
		});
		Host.AddPrefab("Prefabs/Friend/FriendFollower", prefab =>
		{
			FriendFollower follower = prefab.AddComponent<FriendFollower>();
			Button(follower, "obj_back_button", "Back", "OnBackButton");
			Button(follower, "obj_page", "Page", "OnPressedChange");
		});
		Host.AddPrefab("Prefabs/Friend/FriendList", prefab =>
		{
			FriendList line = prefab.AddComponent<FriendList>();
			SpriteButton(line, "obj_BG", "FriendProfile", "OnPressedBG");
			Button(line, "button_cheer_enable", "Cheer", "OnPressedCheerEnable");
			Button(line, "button_cheer_disable", "Cheered", "");
			Button(line, "button_follow_enable", "Follow", "OnPressedFollowEnable");
			Button(line, "button_follow_disable", "Followed", "");
		});
		Host.AddPrefab("Prefabs/Friend/FriendSearch", prefab =>
		{
			FriendSearch search = prefab.AddComponent<FriendSearch>();
			Button(search, "obj_back_button", "Back", "OnBackButton");
			Button(search, "obj_search_level_button", "SearchByLevel", "OnPressedSearchByLevel");
			Button(search, "obj_search_name_button", "SearchByName", "OnPressedSearchByName");
			Button(search, "obj_search_name_text_field", "Name", "OnPressedTextField", 0, Get<GameObject>(search, "obj_text_field"));
			Button(search, "obj_search_name_exec_button", "Find", "OnPressedSearchByNameExec", 0, Get<GameObject>(search, "obj_text_field"));
			Button(search, "obj_search_name_close_button", "Close", "OnPressedSearchByNameClose", 0, Get<GameObject>(search, "obj_text_field"));
			Button(search, "obj_search_invite_code_button", "SearchByInviteCode", "OnPressedSearchByInviteCode");
			Button(search, "obj_search_invite_code_text_field", "InviteCode", "OnPressedTextField", 0, Get<GameObject>(search, "obj_text_field_invite_code"));
			Button(search, "obj_search_invite_code_exec_button", "Find", "OnPressedSearchByInviteCodeExec", 0, Get<GameObject>(search, "obj_text_field_invite_code"));
			Button(search, "obj_search_invite_code_close_button", "Close", "OnPressedSearchByInviteCodeClose", 0, Get<GameObject>(search, "obj_text_field_invite_code"));
			Button(search, "obj_arrow_l_button", "Prev", "OnPressedArrowL", 0, Get<GameObject>(search, "obj_arrow_l"));
			Button(search, "obj_arrow_r_button", "Next", "OnPressedArrowR", 0, Get<GameObject>(search, "obj_arrow_r"));
			Button(search, "obj_page", "Page", "OnPressedChange");
		});
		Host.AddPrefab("Prefabs/Friend/FriendSearchResult", prefab => prefab.AddComponent<FriendSearchResult>());
		Host.AddPrefab("Prefabs/Friend/FriendMessage", prefab =>
		{
			FriendMessage message = prefab.AddComponent<FriendMessage>();
			Button(message, "button_back", "Back", "OnBackButton");
			Button(message, "button_collective_message", "MessageAll", "OnPressedCollectiveMessage");
			GameObject field = Get<GameObject>(message, "obj_text_field");
			Button(message, "button_text_field", "Message", "OnPressedTextField", 0, field);
			Button(message, "button_text_field_send", "Send", "OnPressedCollectiveMessageSend", 0, field);
			Button(message, "button_text_field_close", "Close", "OnPressedCollectiveMessageClose", 0, field);
			Button(message, "obj_page", "Page", "OnPressedChange");
		});
		Host.AddPrefab("Prefabs/Friend/FriendMessageView", prefab =>
		{
			FriendMessageView view = prefab.AddComponent<FriendMessageView>();
			Button(view, "button_back", "Back", "OnBackButton");
			Button(view, "button_text_field", "Message", "OnPressedTextField");
			Button(view, "button_text_field_send", "Send", "OnPressedSendMessage");
			Button(view, "button_arrow_l", "Prev", "OnPressedArrowL", 0, Get<GameObject>(view, "obj_arrow_l"));
			Button(view, "button_arrow_r", "Next", "OnPressedArrowR", 0, Get<GameObject>(view, "obj_arrow_r"));
		});
		Host.AddPrefab("Prefabs/Friend/FriendMessageList", prefab => prefab.AddComponent<FriendMessageList>());
		Host.AddPrefab("Prefabs/Friend/FriendMyMessageList", prefab => prefab.AddComponent<FriendMessageList>());
		// the invite of friends: the server's banner, its text to share (posted, copied) and its page of details
		Host.AddPrefab("Prefabs/Friend/FriendFollowerDialog", prefab =>
		{
			prefab.AddComponent<FriendFollowerDialog>();
			Button(prefab, "Close", prefab, "OnPressClose");
			Button(prefab, "Twitter", prefab, "OnPressedTwitter");
			Button(prefab, "Line", prefab, "OnPressedLine");
			Button(prefab, "Copy", prefab, "OnPressedCopy");
			Button(prefab, "Detail", prefab, "OnPressedDetailInfo");
		});

		// the shop: crystals spent on the card box and on stamina, and the crystals' shop (three items, whose buttons the
		// code numbers by their names)
		foreach (string path in new[] { "Prefabs/Shop/ShopMain", "Prefabs/Shop/ShopMainLv100" })
		{
			Host.AddPrefab(path, prefab =>
			{
				prefab.AddComponent<ShopMain>();
				Button(prefab, "BuyCrystal", prefab, "OnBuy");
				Button(prefab, "CardUp", prefab, "OnCardUp");
				Button(prefab, "WarehouseUp", prefab, "OnWarehouseUp");
				Button(prefab, "Recover", prefab, "OnRecover");
			});
		}
		Host.AddPrefab("Prefabs/Shop/ShopContainer", prefab =>
		{
			ShopManager shop = prefab.AddComponent<ShopManager>();
			Button(shop, "m_ButtonClose", "Close", "OnButtonPressed_Close");
			EX2D_Button[] items = new EX2D_Button[3];
			SysFontText[][] labels = { new SysFontText[3], new SysFontText[3], new SysFontText[3], new SysFontText[3] };
			for (int i = 0; i < 3; i++)
			{
				items[i] = Button(prefab, "image_button" + (i + 1), prefab, "OnButtonPressed_Item");
				for (int j = 0; j < 4; j++) labels[j][i] = Child(items[i].gameObject, "label" + j).AddComponent<SysFontText>();
				Get<List<exSprite>>(shop, "purchaseItemIconList").Add(Child(items[i].gameObject, "icon").AddComponent<exSprite>());
				Get<List<GameObject>>(shop, "downloadedItemIconList").Add(Child(items[i].gameObject, "downloadedIcon"));
			}
			Set(shop, "shopButtons", items);
			Set(shop, "shopPriceLabels", labels[0]);
			Set(shop, "shopPriceShadowLabels", labels[1]);
			Set(shop, "shopItemNameLabels", labels[2]);
			Set(shop, "shopItemNameShadowLabels", labels[3]);
		});

		// the account: from the options (a quiz account's, or a Google account's, whose check-register answer has GoogleUser),
		// its password changed (a Google account's set first, where it has none), a quiz account's secret question; at the
		// title of a new device, taken over with its mail and password (the phone change's menu and input are prefabs that
		// its manager's fields hold)
		foreach (System.Type script in new[] { typeof(AdvancedConfirmQuiz), typeof(AdvancedConfirmGoogle) })
		{
			Host.AddPrefab("Prefabs/Advanced/" + script.Name, prefab =>
			{
				Component account = prefab.AddComponent(script);
				Button(prefab, "Password", prefab, "OnPressedPasswordChange");
				if (script == typeof(AdvancedConfirmQuiz)) Button(prefab, "Secret", prefab, "OnPressedSecretChange");
				Button(prefab, "Back", prefab, "OnPressedBack");
				Button(account, "m_newGamePlusBtn", "NewGamePlus", "OnPressedNewGamePlus");
			});
		}
		foreach (System.Type script in new[] { typeof(AdvancedPasswordChangeQuiz), typeof(AdvancedPasswordChangeGoogle) })
		{
			Host.AddPrefab("Prefabs/Advanced/" + script.Name, prefab =>
			{
				prefab.AddComponent(script);
				Button(prefab, "Password", prefab, "OnPressedPasswordNow");
				Button(prefab, "NewPassword", prefab, "OnPressedPasswordNew");
				Button(prefab, "NewPassword2", prefab, "OnPressedPasswordNew2");
				Button(prefab, "Send", prefab, "OnPressedSend");
				Button(prefab, "Back", prefab, "OnPressedBack");
			});
		}
		Host.AddPrefab("Prefabs/Advanced/AdvancedInputGooglePassword", prefab =>
		{
			prefab.AddComponent<AdvancedInputGooglePassword>();
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "Password2", prefab, "OnPressedPassword2");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		// the secret question changed: the question picked from a drop-down (EX2D_Select: its box opens the list, a copy of
		// its item for each question, which the code names SelectItem_N), the answer typed
		Host.AddPrefab("Prefabs/Advanced/AdvancedSecretChange", prefab =>
		{
			AdvancedSecretChange change = prefab.AddComponent<AdvancedSecretChange>();
			Set(change, "m_SecretQuestion", Select(prefab, "Question"));
			Button(prefab, "Answer", prefab, "OnPressedSecretAnswer");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Advanced/PhoneChangeManager", prefab =>
		{
			PhoneChangeManager change = prefab.AddComponent<PhoneChangeManager>();
			Set(change, "m_PrefabMenu", Resources.Load("Prefabs/Advanced/PhoneChangeMenu"));
			Set(change, "m_PrefabInput", Resources.Load("Prefabs/Advanced/PhoneChangeInputQuiz"));
			Set(change, "m_PrefabInputGoogle_iOS", Resources.Load("Prefabs/Advanced/PhoneChangeInputGoogle_iOS"));
		});
		Host.AddPrefab("Prefabs/Advanced/PhoneChangeMenu", prefab =>
		{
			Set(prefab.AddComponent<PhoneChangeMenu>(), "m_PrefabHelp", Resources.Load("Prefabs/Advanced/PhoneChangeHelp"));
			Button(prefab, "Quiz", prefab, "OnPressedQuiz");
			Button(prefab, "Google", prefab, "OnPressedGoogle");
			Button(prefab, "Help", prefab, "OnPressedHelp");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		// the takeover's help (the account forgotten): the account's kind (a quiz account or Google), the nickname, the level,
		// and for a quiz account its mail (and domain), secret question and answer, sent as a mail to the support
		Host.AddPrefab("Prefabs/Advanced/PhoneChangeHelp", prefab =>
		{
			PhoneChangeHelp help = prefab.AddComponent<PhoneChangeHelp>();
			Set(help, "m_AccountKind", Select(prefab, "AccountKind"));
			Button(prefab, "NickName", prefab, "OnPressedNickName");
			Button(prefab, "Level", prefab, "OnPressedLevel");
			Button(prefab, "Mail", prefab, "OnPressedMail");
			Set(help, "m_MailDomain", Select(prefab, "MailDomain"));
			Set(help, "m_SecretQuestion", Select(prefab, "Question"));
			Button(prefab, "Answer", prefab, "OnPressedSecretAnswer");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Advanced/PhoneChangeInputQuiz", prefab =>
		{
			prefab.AddComponent<PhoneChangeInputQuiz>();
			Button(prefab, "Mail", prefab, "OnPressedMail");
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});

		// the Google account's mail and password, where the device is no Android phone
		Host.AddPrefab("Prefabs/Advanced/PhoneChangeInputGoogle_iOS", prefab =>
		{
			prefab.AddComponent<PhoneChangeInputGoogle_iOS>();
			Button(prefab, "Mail", prefab, "OnPressedMail");
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});

		// the account made on a device that has none (from the options, or asked at the title): the notice, then the menu
		// (a quiz account or the device's Google account), the quiz account's mail, password twice, secret question and
		// answer, or the Google account picked
		foreach (string path in new[] { "Prefabs/Advanced/AdvancedInfo0001", "Prefabs/Advanced/AdvancedInfo0002" })
		{
			Host.AddPrefab(path, prefab =>
			{
				prefab.AddComponent<AdvancedInfo>();
				Button(prefab, "OK", prefab, "OnPressedOK");
				Button(prefab, "Close", prefab, "OnPressedClose");
			});
		}
		Host.AddPrefab("Prefabs/Advanced/AdvancedManager", prefab =>
		{
			AdvancedManager manager = prefab.AddComponent<AdvancedManager>();
			Set(manager, "m_PrefabMenu", Resources.Load("Prefabs/Advanced/AdvancedMenu"));
			Set(manager, "m_PrefabInput", Resources.Load("Prefabs/Advanced/AdvancedInputQuiz"));
			Set(manager, "m_PrefabInputGoogle", Resources.Load("Prefabs/Advanced/AdvancedInputGoogle"));
		});
		Host.AddPrefab("Prefabs/Advanced/AdvancedMenu", prefab =>
		{
			AdvancedMenu menu = prefab.AddComponent<AdvancedMenu>();
			Button(prefab, "Quiz", prefab, "OnPressedQuiz");
			Button(menu, "m_ButtonGoogle", "Google", "OnPressedGoogle");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Advanced/AdvancedInputQuiz", prefab =>
		{
			AdvancedInputQuiz input = prefab.AddComponent<AdvancedInputQuiz>();
			Button(prefab, "Mail", prefab, "OnPressedMail");
			Button(prefab, "Password", prefab, "OnPressedPassword");
			Button(prefab, "Password2", prefab, "OnPressedPassword2");
			Set(input, "m_SecretQuestion", Select(prefab, "Question"));
			Button(prefab, "Answer", prefab, "OnPressedSecretAnswer");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});
		Host.AddPrefab("Prefabs/Advanced/AdvancedInputGoogle", prefab =>
		{
			AdvancedInputGoogle input = prefab.AddComponent<AdvancedInputGoogle>();
			input.m_GoogleAccountSelect = Select(prefab, "Account");
			Button(prefab, "Send", prefab, "OnPressedSend");
			Button(prefab, "Back", prefab, "OnPressedBack");
		});

		// the stopper turned on from the options: its manager asks the server and says so
		Host.AddPrefab("Prefabs/Advanced/StopperManager", prefab => prefab.AddComponent<StopperManager>());

		// a banned player's notice at the title; the age asked (year and month typed); New Game+'s confirmation
		Host.AddPrefab("Prefabs/System/BAN", prefab =>
		{
			prefab.AddComponent<BAN>();
			Button(prefab, "Close", prefab, "OnPressedClose");
			Button(prefab, "Mail", prefab, "OnPressedMail");
		});
		Host.AddPrefab("Prefabs/Tutorial/Age", prefab =>
		{
			Age age = prefab.AddComponent<Age>();
			Button(age, "button_year", "Year", "OnPressedYear");
			Button(age, "button_month", "Month", "OnPressedMonth");
			Button(age, "button_ok", "OK", "OnPressedOK");
			Button(age, "button_back", "Back", "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Advanced/ConfirmNewGamePlus", prefab =>
		{
			ConfirmNewGamePlus confirm = prefab.AddComponent<ConfirmNewGamePlus>();
			Button(confirm, "m_buttonYes", "StartNewGamePlus", "OnPressedYes");
			Button(confirm, "m_buttonNo", "Back", "OnPressedBack");
		});

		// the prologue of a new player: its story (tapped on), then its talk
		Host.AddPrefab("Prefabs/Tutorial/PrologueMain", prefab => prefab.AddComponent<PrologueManager>());
		Host.AddPrefab("Prefabs/Tutorial/Story", prefab => Button(prefab.AddComponent<Story>().gameObject, "Next", prefab, "OnPressedOK"));
		// the name typed (the invite code's field under its own parent, which the screen hides), the terms agreed, the
		// first card chosen from the server's cards (its status view is the cards part's cardstatusview)
		Host.AddPrefab("Prefabs/Tutorial/NickName", prefab =>
		{
			NickName nickName = prefab.AddComponent<NickName>();
			Button(nickName, "button_name", "Name", "OnPressedName");
			Button(nickName, "button_invite", "Invite", "OnPressedInvite", 0, Child(prefab, "InviteField"));
			Button(nickName, "button_banner", "Banner", "OnPressedBanner");
			Button(nickName, "button_ok", "OK", "OnPressedOK");
		});
		Host.AddPrefab("Prefabs/Tutorial/Agreement", prefab =>
		{
			prefab.AddComponent<Agreement>();
			Button(prefab, "Agree", prefab, "OnPressedAgreement");
			Button(prefab, "Terms", prefab, "OnPressedAgreementText");
			Button(prefab, "OK", prefab, "OnPressedOK");
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Tutorial/ChooseFirstCard", prefab => prefab.AddComponent<ChooseFirstCard>());
		Host.AddPrefab("Prefabs/Tutorial/ChooseFirstCardList", prefab => Button(prefab.AddComponent<ChooseFirstCardList>().gameObject, "Card", prefab, "OnPressedBG"));

		// the memoirs, from the area map's icon: the list of the talks seen (a line each, in the quest list), each played
		// again as a talk story
		Host.AddPrefab("Prefabs/Area/AreaMemoirs", prefab => Button(prefab.AddComponent<AreaMemoirs>().gameObject, "Memoirs", prefab, "OnGuildPressed"));
		Host.AddPrefab("Prefabs/Memoirs/MemoirsQuest", prefab =>
		{
			MemoirsQuest memoirs = prefab.AddComponent<MemoirsQuest>();
			Button(memoirs, "ButtonYes", "Yes", "OnPressedYes");
			Button(memoirs, "ButtonNo", "No", "OnPressedNo");
			Button(memoirs, "ButtonBack", "Back", "OnBackButton");
			Part<DeckSelector>(memoirs, "Deck");
			Part<HelperListManager>(memoirs, "helperList");
			Part<TouchCollision>(memoirs, "helperTouchCollision");
		});
		Host.AddPrefab("Prefabs/Memoirs/MemoreisScriptList", prefab => Button(prefab.AddComponent<MemoreisScriptList>(), "m_obj_button_bg", "Memoir", "OnPressedBG"));

		// a talk story: its manager, the three places of its characters, the window that each line copies, the launcher's
		// skip and auto buttons, and the screen that the player taps to go on; the whole slides in and out (its manager
		// plays the next line when it is in)
		Host.AddPrefab("Prefabs/TalkStory/TalkStory", prefab =>
		{
			TalkStoryManager talk = prefab.AddComponent<TalkStoryManager>();
			foreach (string id in new[] { "in", "out" })
			{
				SimpleITween slide = Get<GameObject>(talk, "obj_adjust_all").AddComponent<SimpleITween>();
				slide.id = id;
				slide.isAutoPlay = false;
				slide.time = 0.25f;
				slide.onComplete = "OnActionComplete";
				slide.callbackTarget = prefab;
			}
			foreach (string field in new[] { "targetLeft", "targetCenter", "targetRight" }) Set(talk, field, Child(prefab, field).AddComponent<TalkTarget>());
			Set(talk, "m_optionWindow", Child(prefab, "m_optionWindow").AddComponent<TalkOptionWindow>());
			Button(Get<GameObject>(talk, "obj_window").AddComponent<SpeakWindow>(), "m_backLogButton", "Voice", "OnPressedBackLogVoice");
			Button(talk, "m_skipButton", "Skip", "OnSkipPressed", 0, Get<GameObject>(talk, "obj_launcher_menu"));
			Button(talk, "m_autoButton", "Auto", "OnAutoTalkPressed", 0, Get<GameObject>(talk, "obj_launcher_menu"));
			// the launcher (shown until the tutorial is complete), its icon, which opens and closes that menu
			Get<GameObject>(talk, "obj_launcher_icon").transform.parent = Button(talk, "obj_launcher", "Launcher", "OnLauncherPressed").transform;
			Button(prefab, "Talk", prefab, "OnPressed");
		});
		// the talk's skip asked (the system dialog), which the talk story reads
		Host.AddPrefab("Prefabs/System/SkipMenu", prefab => prefab.AddComponent<SkipMenu>());

		// the missions: the world map's icon, the window of missions (not done, done) and a line each
		Host.AddPrefab("Prefabs/Mission/MissionIcon", prefab => Button(prefab.AddComponent<MissionIcon>().gameObject, "Mission", prefab, "OnMissionPressed"));
		Host.AddPrefab("Prefabs/Mission/MissionManager", prefab => prefab.AddComponent<MissionManager>());
		Host.AddPrefab("Prefabs/Mission/MissionWindow", prefab =>
		{
			MissionWindow window = prefab.AddComponent<MissionWindow>();
			Button(prefab, "Close", prefab, "OnButtonClose");
			Button(window, "m_incompButton", "Incomplete", "OnChangeIncompList");
			Button(window, "m_compButton", "Complete", "OnChangeCompList");
		});
		Host.AddPrefab("Prefabs/Mission/MissionListItem", prefab =>
		{
			MissionListItem line = prefab.AddComponent<MissionListItem>();
			Set(line, "m_stateIcon", Child(prefab, "m_stateIcon").AddComponent<MissionStateIcon>());
			Button(line, "m_getButton", "Receive", "OnPressedGetButton");
			Button(line, "m_detailButton", "Detail", "OnPressedDetailButton");
		});

		// the beginner missions: the world map's icon (an asset that the area list names, "bgnMsnIcnAst"), the window of
		// missions, and a line each, whose Receive shows once the mission is achieved
		Host.AddPrefab("uip_bgn_mission", prefab => Button(prefab.AddComponent<BeginnerMissionIcon>().gameObject, "BeginnerMission", prefab, "OnPressed"));
		Host.AddPrefab("Prefabs/Mission/BeginnerMission", prefab =>
		{
			BeginnerMissionController mission = prefab.AddComponent<BeginnerMissionController>();
			prefab.AddComponent<BeginnerMissionManager>();
			Get<GameObject>(mission, "m_windowObj").AddComponent<BeginnerMissionWindow>();
			Button(prefab, "Close", prefab, "OnPressedCloseButton");
		});
		Host.AddPrefab("Prefabs/Mission/BeginnerMissionListItem", prefab =>
		{
			BeginnerMissionListItem line = prefab.AddComponent<BeginnerMissionListItem>();
			Button(line, "m_getButton", "Receive", "OnPressedGetButton").gameObject.SetActive(false);
			Button(line, "m_detailButton", "Detail", "OnPressedDetailButton");
		});
		// a beginner mission's detail (its tips image, which the mission's answer names, "tipsImg"): closed, or gone to the
		// screen that the mission names; the detail of a mission of evolving (its "dialogType" 1) has the button of the
		// evolution's page (its "evolUrl")
		foreach (string path in new[] { "Prefabs/Mission/BeginnerMissionDetailDialog", "Prefabs/Mission/BeginnerMissionDetailDialogEvo" })
		{
			Host.AddPrefab(path, prefab =>
			{
				BeginnerMissionDetailDialog dialog = prefab.AddComponent<BeginnerMissionDetailDialog>();
				Button(Get<GameObject>(dialog, "m_window"), "Close", prefab, "OnCloseButton");
				Button(dialog, "m_destinationButton", "Destination", "OnPressedDestinationButton");
				if (path.EndsWith("Evo")) Button(dialog, "m_evoDescriptionButton", "EvoDetail", "OnPressedEvoDetailButton");
			});
		}

		// the travel journal (the missions where the user status turns it on): the book (an asset that the journal's answer
		// names, its page 0 rendered), the journal's window, the page of its missions (a scroll list) and a line each
		Host.AddPrefab("uip_tj_book", prefab => Child(prefab, "Paeg00"));
		Host.AddPrefab("Prefabs/Mission/TravelJournalWindow", prefab =>
		{
			// its tabs (shown as the journal's answer enables them), each loading its page, and its close
			TravelJournalWindow window = prefab.AddComponent<TravelJournalWindow>();
			Button(window, "m_normalTab", "NormalTab", "OnPressedNormalTab");
			Button(window, "m_eventTab", "EventTab", "OnPressedEventTab");
			Button(window, "m_weeklyTab", "WeeklyTab", "OnPressedWeeklyTab");
			Button(prefab, "Close", prefab, "OnPressedClose");
		});
		// the page of the events' missions (not taken, taken)
		Host.AddPrefab("Prefabs/Mission/EventMissionWindow", prefab =>
		{
			EventMissionWindow window = prefab.AddComponent<EventMissionWindow>();
			Button(window, "m_incompButton", "Incomplete", "OnChangeIncompList");
			Button(window, "m_compButton", "Complete", "OnChangeCompList");
		});
		// the page of the journal's own missions (not taken, taken), page by page, and its receive-together (shown where the
		// journal's answer allows it)
		Host.AddPrefab("Prefabs/Mission/NormalMissionWindow", prefab =>
		{
			NormalMissionWindow window = prefab.AddComponent<NormalMissionWindow>();
			ScrollList<VerticalScrollList>(Get<GameObject>(window, "m_scrollList"));
			Button(window, "m_incompButton", "Incomplete", "OnChangeIncompList");
			Button(window, "m_compButton", "Complete", "OnChangeCompList");
			Button(window, "m_pageArrowRight", "NextPage", "OnNextPage");
			Button(window, "m_pageArrowLeft", "PrevPage", "OnPrevPage");
			Button(window, "m_pageArrowEnd", "LastPage", "OnEndPage");
			Button(window, "m_pageArrowTop", "FirstPage", "OnTopPage");
			Button(window, "m_receiveTogetherButton", "ReceiveTogether", "OnPressedReceiveTogether").gameObject.SetActive(false);
		});
		Host.AddPrefab("Prefabs/Mission/JournalMissionListItem", prefab =>
		{
			JournalMissionListItem line = prefab.AddComponent<JournalMissionListItem>();
			Set(line, "m_stateIcon", Child(prefab, "m_stateIcon").AddComponent<MissionStateIcon>());
			Button(line, "m_getButton", "Receive", "OnPressedJournalGetButton").gameObject.SetActive(false);
			Button(line, "m_detailButton", "Detail", "OnPressedJournalDetailButton");
		});
		AddWeeklyMission();

		// the daily login quiz: its manager, its quiz (four answers) and its dialog (the explanation, the result)
		Host.AddPrefab("Prefabs/LoginQuiz/LoginQuizManager", prefab => prefab.AddComponent<LoginQuizManager>());
		Host.AddPrefab("Prefabs/LoginQuiz/LoginQuizUI", prefab =>
		{
			LoginQuizController quiz = prefab.AddComponent<LoginQuizController>();
			Set(quiz, "m_answers", LoginQuizAnswers(prefab));
			LoginQuizDialog dialog = Child(prefab, "Dialog").AddComponent<LoginQuizDialog>();
			Button(Child(dialog.gameObject, "collider"), "ButtonOK", dialog.gameObject, "OnClose");
			Set(dialog, "originalItem", Resources.Load("Prefabs/LoginQuiz/LoginQuizDialogItem"));
			Set(quiz, "m_dialog", dialog);
		});
		Host.AddPrefab("Prefabs/LoginQuiz/LoginQuizDialogItem", prefab => prefab.AddComponent<LoginQuizDialogItem>());
		// the login quiz's rewards for the answers right (the top menu list's): its manager, the window of rewards (not
		// taken, taken) and a line each
		Host.AddPrefab("Prefabs/LoginQuiz/LoginQuizRewardManager", prefab =>
		{
			LoginQuizRewaradWindow window = Child(prefab, "m_window").AddComponent<LoginQuizRewaradWindow>();
			Set(prefab.AddComponent<LoginQuizRewardManager>(), "m_window", window);
			Button(window.gameObject, "Close", window.gameObject, "OnButtonClose");
			Button(window, "m_incompButton", "Incomplete", "OnChangeIncompList");
			Button(window, "m_compButton", "Complete", "OnChangeCompList");
		});
		Host.AddPrefab("Prefabs/LoginQuiz/LoginQuizRewardListItem", prefab => prefab.AddComponent<LoginQuizRewardListItem>());

		AddPageChange();
		// the OK dialog with a button to a notice's page (its page where the server gives one)
		Host.AddPrefab("Prefabs/System/SimpleOkDialogWithNotification", prefab =>
		{
			SimpleOkDialogWithNotification dialog = prefab.AddComponent<SimpleOkDialogWithNotification>();
			Button(dialog, "m_okButton", "OK", "OnPressOK");
			Button(dialog, "m_notificationButton", "Notification", "OnPressNotification");
		});
		AddNewGacha();
		AddGachaExplain();
		// the dialog of long texts (the move to the new present box asked), the system dialog's content
		Host.AddPrefab("Prefabs/System/DialogL", AddDialog);
		Host.AddPrefab("Prefabs/Present/PresentMain", prefab => prefab.AddComponent<PresentManager>());
		// the present box: receive all, the page arrows and the page (its page dialog); the new box's filter and the move to
		// the new box, which the box shows as the user status says
		Host.AddPrefab("Prefabs/Present/PresentMenu", prefab =>
		{
			PresentMenu menu = prefab.AddComponent<PresentMenu>();
			Button(menu, "obj_collective_button", "ReceiveAll", "OnPressedCollective");
			Button(menu, "obj_arrow_l", "PrevPage", "OnPressedArrowL");
			Button(menu, "obj_arrow_r", "NextPage", "OnPressedArrowR");
			Button(menu, "obj_arrow_top", "FirstPage", "OnPressedArrowTop");
			Button(menu, "obj_arrow_end", "LastPage", "OnPressedArrowEnd");
			Button(menu, "obj_page", "Page", "OnPressedPageChangeDialog");
			Button(menu, "m_btnFilter", "Filter", "OnClickOpenFilterDialog").gameObject.SetActive(false);
			Button(menu, "m_btnMigrate", "MoveToNewBox", "OnClickMigrateNewPresentBox").gameObject.SetActive(false);
		});
		Host.AddPrefab("Prefabs/Present/PresentList", prefab => Button(prefab, "Receive", prefab.AddComponent<PresentList>().gameObject, "OnPressed"));
		// the new present box's filter: a button a category (its ButtonID the category, named after it), a button an
		// attribute (its ButtonID the attribute), all attributes on or off, OK and Back; the evolve materials' category
		// opens the materials' filter over it: a button a kind of material (PresentBoxDefine.EvolButtonIndex's order, its
		// ButtonID the material), all on or off, OK and Back
		Host.AddPrefab("Prefabs/Present/PresentFilterDialog", prefab =>
		{
			PresentFilterDialog dialog = prefab.AddComponent<PresentFilterDialog>();
			List<exSprite> categories = new List<exSprite>();
			foreach (PresentBoxDefine.Category category in System.Enum.GetValues(typeof(PresentBoxDefine.Category)))
			{
				if (category != PresentBoxDefine.Category.Invalid) categories.Add(Button(prefab, "Category" + category, prefab, "OnPressCategory", (int)category).gameObject.AddComponent<exSprite>());
			}
			Set(dialog, "m_spriteCategoryButtonList", categories.ToArray());
			string[] attrs = { "Fire", "Water", "Thunder" };
			exSprite[] attrSprites = new exSprite[attrs.Length];
			for (int i = 0; i < attrs.Length; i++) attrSprites[i] = Button(prefab, attrs[i], prefab, "OnPressAttr", i).gameObject.AddComponent<exSprite>();
			Set(dialog, "m_spriteAttrButtonList", attrSprites);
			Set(dialog, "m_spriteOnOffButton", Button(prefab, "OnOff", prefab, "OnClickOnOffButton").gameObject.AddComponent<exSprite>());
			Button(dialog, "m_btnOK", "OK", "OnOkButtonPressed");
			Button(dialog, "m_btnBack", "Back", "OnBackButtonPressed");
		});
		Host.AddPrefab("Prefabs/Present/PresentEvolveMaterialFilterResizableDialog", prefab =>
		{
			PresentEvolveMaterialFilterDialog dialog = prefab.AddComponent<PresentEvolveMaterialFilterDialog>();
			exSprite[] materials = new exSprite[(int)PresentBoxDefine.EvolButtonIndex.Max];
			for (int i = 0; i < materials.Length; i++)
			{
				PresentBoxDefine.EvolButtonIndex index = (PresentBoxDefine.EvolButtonIndex)i;
				materials[i] = Button(prefab, "Material" + index, prefab, "OnClickFilterButton", (int)PresentBoxDefine.GetPresentEvolType(index)).gameObject.AddComponent<exSprite>();
			}
			Set(dialog, "m_spriteMaterialButtonList", materials);
			Set(dialog, "m_filterButtonList", System.Array.ConvertAll(materials, sprite => sprite.gameObject));
			Set(dialog, "m_spriteOnOffButton", Button(prefab, "OnOff", prefab, "OnClickOnOffButton").gameObject.AddComponent<exSprite>());
			Button(dialog, "m_btnOK", "OK", "OnOkButtonPressed");
			Button(dialog, "m_btnBack", "Back", "OnBackButtonPressed");
		});
		AddGuildEventReward();
		AddWizQuiz();
	}

	// The travel journal's weekly page (its tab shown where the journal's answer enables it): its window (the period, the
	// head's message, the rules' button to their page, the five witch badges, the twelve missions' icons under their root
	// and the chosen mission's detail, with its receive), each mission's icon (its background, its image, the
	// marks of a badge won, none and achieved), and the weekly gacha's button, which opens its confirm dialog (its title,
	// its message, OK to the weekly gacha once the five badges are won, and Close).
	static void AddWeeklyMission()
	{
		Host.AddPrefab("Prefabs/Mission/WeeklyMissionWindow", prefab =>
		{
			// its content under its Window, which the journal hides while a reward card's status shows
			WeeklyMissionWindow window = prefab.AddComponent<WeeklyMissionWindow>();
			GameObject frame = Child(prefab, "Window");
			foreach (string field in new[] { "m_gachaBG", "m_missionIconListRoot", "m_missionInfo", "m_missionSelectIcon", "m_missionPanel" })
			{
				Get<GameObject>(window, field).transform.parent = frame.transform;
			}
			Button(window, "m_ruleButton", "Rule", "OnPressedRurleButton", 0, frame);
			EX2D_Button gacha = Button(window, "m_gachaButton", "Gacha", "OnPressedGachaButton", 0, frame);
			gacha.gameObject.AddComponent<BoxCollider>();
			gacha.gameObject.AddComponent<exSprite>();
			Set(window, "m_wizBadgeList", Sprites(frame, "Badge", 5));
			JournalMissionListItem info = Get<GameObject>(window, "m_missionInfo").AddComponent<JournalMissionListItem>();
			Set(info, "m_stateIcon", Child(info.gameObject, "m_stateIcon").AddComponent<MissionStateIcon>());
			Button(info, "m_getButton", "Receive", "OnPressedJournalGetButton").gameObject.SetActive(false);
		});
		Host.AddPrefab("Prefabs/Mission/WeeklyMissionIcon", prefab => Button(prefab, "WeeklyIcon", prefab.AddComponent<WeeklyMissionIcon>().gameObject, "OnPressedIcon"));
		Host.AddPrefab("Prefabs/Mission/WeeklyMissionGachaConfirmDialog", prefab =>
		{
			WeeklyMissionGachaConfirmDialog dialog = prefab.AddComponent<WeeklyMissionGachaConfirmDialog>();
			Button(dialog, "m_okButton", "OK", "OnPressedOk");
			Button(prefab, "Close", prefab, "OnPressedClose");
		});
	}

	// The gacha menu where the user status has newGacha 1 (Prefabs/Gacha's menu is Cards.cs's): its scroll's touch area,
	// its tabs (mate, crystal, event: each a button whose ButtonID is its GachaMenuNew.GACHATAB, shown on or off), and the
	// friend gacha's page that the mate tab shows (the draw of one and of ten, each a GachaList item).
	static void AddNewGacha()
	{
		Host.AddPrefab("Prefabs/GachaMenuNew/GachaMenuNew", prefab =>
		{
			GachaMenuNew menu = prefab.AddComponent<GachaMenuNew>();
			Set(menu, "m_touchCollision", Child(prefab, "m_touchCollision").AddComponent<TouchCollision>());
			string[] tabs = { "TabMate", "TabCrystal", "TabEvent" };
			GachaTabCtrl[] tabCtrls = new GachaTabCtrl[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				tabCtrls[i] = Button(prefab, tabs[i], prefab, "OnPressTabButton", (int)GachaMenuNew.GACHATAB.MATE + i).gameObject.AddComponent<GachaTabCtrl>();
			}
			Set(menu, "m_GachaTabCtrls", tabCtrls);
		});
		Host.AddPrefab("Prefabs/GachaMenuNew/GachaMateContainer", prefab =>
		{
			GachaMateContainer mate = prefab.AddComponent<GachaMateContainer>();
			Set(mate, "m_mateInfo", Child(prefab, "m_mateInfo").AddComponent<GachaList_mate>());
			string[] draws = { "m_gachaButton", "DrawFriend", "m_gacha10Button", "DrawFriend10" };
			for (int i = 0; i < draws.Length; i += 2)
			{
				GameObject draw = Child(prefab, draws[i]);
				Set(mate, draws[i], draw.AddComponent<GachaList>());
				Button(draw, draws[i + 1], draw, "OnPressed");
			}
		});
	}

	// The gacha menu's explanation (the gacha list's "explain"), under the gachas: its text and its link to the rates' page.
	static void AddGachaExplain()
	{
		Host.AddPrefab("Prefabs/Gacha/GachaList_explain", prefab => Button(prefab.AddComponent<GachaList_explain>(), "m_probLinkObj", "ExplainProbability", "OnPressedProbLink"));
	}

	// The page dialog that the lists' page opens (the present box's, the friend screens'): its drum a figure (each turned by
	// a touch above or below its middle), OK and Close.
	static void AddPageChange()
	{
		Host.AddPrefab("Prefabs/System/PageChangeDialog", prefab =>
		{
			Set(prefab.AddComponent<PageChangeDialog>(), "m_numberRoot", Child(prefab, "m_numberRoot").AddComponent<PageChangeCtrl>());
			Button(prefab, "OK", prefab, "OnButtonOK");
			Button(prefab, "Close", prefab, "OnButtonClose");
		});
		Host.AddPrefab("Prefabs/System/NumberCtrlDrum", prefab =>
		{
			NumberCtrlDrum drum = prefab.AddComponent<NumberCtrlDrum>();
			Get<exSprite>(drum, "m_frame").gameObject.AddComponent<BoxCollider>();
			Button(drum, "m_swipeCtrl", "Drum", "");
		});
	}

	// A scroll list: its touch area and its camera's viewport.
	static T ScrollList<T>(GameObject g) where T : VerticalScrollList
	{
		T scroll = g.AddComponent<T>();
		Set(scroll, "m_touchCollision", g.AddComponent<TouchCollision>());
		Get<Camera>(scroll, "m_scrollCamera").gameObject.AddComponent<UIViewport>();
		return scroll;
	}

	// A drop-down (EX2D_Select): its box, which opens the list, and the item that it copies for each choice.
	static EX2D_Select Select(GameObject prefab, string name)
	{
		EX2D_Select select = Child(prefab, name).AddComponent<EX2D_Select>();
		Button(prefab, name, select.gameObject, "SelectStart");
		Button(select.gameObject, "ListItem", select.gameObject, "SelectItem");
		return select;
	}

	// A button on the object of a sprite that a script's field holds, named as the player sees it.
	static EX2D_Button SpriteButton(Component script, string field, string name, string method)
	{
		GameObject sprite = Get<Component>(script, field).gameObject;
		sprite.name = name;
		return Button(sprite.transform.parent.gameObject, name, script.gameObject, method);
	}

	// The PvN event's rewards that the guild shows as it opens (guild/info's pvnEveReward, pvnEvntPsnlRwd, pvnEvntTtlRwd,
	// pvnEvntTmRwd), one dialog each: the reward's banner, its OK (under the message of a reward sent, else its second
	// OK), and the skip of those left, shown where there are more.
	static void AddGuildEventReward()
	{
		Host.AddPrefab("Prefabs/Guild/GuildEventDialog", prefab =>
		{
			GuildEventDialog dialog = prefab.AddComponent<GuildEventDialog>();
			Button(dialog, "m_buttonOK", "OK", "OnPressedOK");
			Button(dialog, "m_buttonOK2", "OK", "OnPressedOK");
			Button(dialog, "m_skipButton", "Skip", "onClickSkipBtn");
		});
	}

	// A login quiz's four answers, each a button (Answer1 to Answer4) whose label the player reads.
	static LoginQuizAnswer[] LoginQuizAnswers(GameObject prefab)
	{
		LoginQuizAnswer[] answers = new LoginQuizAnswer[4];
		for (int i = 0; i < 4; i++)
		{
			answers[i] = Child(prefab, "Answer" + (i + 1)).AddComponent<LoginQuizAnswer>();
			Button(prefab, "Answer" + (i + 1), answers[i].gameObject, "OnSelected");
		}
		return answers;
	}

	// The login quiz of the user status's loginQuizVer 2 (its manager asks /loginquiz2/status): the quiz's text and image,
	// its answers (shuffled by the code), the whole quiz's time gauge, the stamps of the rewards for the answers right (ten
	// points, one for each count of them, each holding its reward's item), then the result's dialog, its rewards' icons
	// and OK.
	static void AddWizQuiz()
	{
		Host.AddPrefab("Prefabs/LoginQuiz/WizQuiz", prefab =>
		{
			WizQuizManager quiz = prefab.AddComponent<WizQuizManager>();
			Renderer(quiz, "m_quizImage");
			Set(quiz, "m_answers", LoginQuizAnswers(prefab));
			Part<WizQuizTimeGauge>(quiz, "m_timeGauge");
			WizQuizRewardController rewards = Part<WizQuizRewardController>(quiz, "m_rewardController");
			Part<EventNotify>(rewards, "m_stampAnimationNotify");
			Set(rewards, "m_rewardPoints", Children(rewards.gameObject, "Point"));
		});
		Host.AddPrefab("Prefabs/LoginQuiz/WizQuizRewardItem", prefab => prefab.AddComponent<WizQuizRewardItem>());
		Host.AddPrefab("Prefabs/LoginQuiz/WizQuizResultDialog", prefab => Button(prefab.AddComponent<WizQuizResultDialog>().gameObject, "OK", prefab, "OnButtonPressed"));
		Host.AddPrefab("Prefabs/LoginQuiz/WizQuizRewardIcon", prefab => prefab.AddComponent<WizQuizRewardIcon>());
	}
}
