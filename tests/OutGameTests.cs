// Tests of the out-game screens: each job run from the program's start through the Player's taps against the
// server stand-in's default data (with a test's own answers over it), its result read on its screen and in the
// server's log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class OutGameTests
{
	static PresentList[] Presents()
	{
		return UnityEngine.Object.FindObjectsOfType<PresentList>();
	}

	// The present box, from the top menu's list: it lists the server's presents; receiving one sends its id and the box
	// then lists what the server has left; receiving all, once confirmed, sends every id left.
	[Fact]
	public void PresentBoxListsThePresentsAndReceivesThem()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Menu"));
			Assert.True(game.Tap("Present"));
			Assert.True(game.RunUntil(() => Presents().Length == 2, 20f));
			Assert.Equal(GameManager.SceneState.PRESENT_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Equal(new long[] { 11, 12 }, Presents().Select(p => p.GetPresentData().id).OrderBy(id => id));

			game.Server.SetAnswer("/present/list", "{\"result\":1,\"total\":1,\"pagemax\":1,\"Present\":[{\"id\":11,\"type\":1,\"typeValue\":\"1000\"}]}");
			Assert.True(game.Tap("Receive"));
			Assert.True(game.RunUntil(() => Presents().Length == 1, 20f));
			Assert.True(Sent(game, "/present/accept", "\"presentid\":\"12\""));

			Assert.True(game.Tap("ReceiveAll"));
			Assert.True(game.Tap("Yes"));
			Assert.True(game.Tap("OK"));
			Assert.True(Sent(game, "/present/accept", "\"presentid\":\"11\""));
		}
	}

	// The player's taps and typing in turn, as the Player's --tap and --type ("=text": the text typed into the keyboard
	// that the tap before opened).
	static void Play(GameHost game, params string[] steps)
	{
		foreach (string step in steps)
		{
			if (step.StartsWith("=")) Player.Type(step.Substring(1));
			else Player.Tap(step);
		}
		Assert.True(game.RunUntil(() => Player.StepsLeft == 0, 20f * steps.Length), Player.NextStep);
	}

	// The server has been asked for the path with that data (within a few seconds of game time).
	static bool Sent(GameHost game, string path, string data)
	{
		return game.RunUntil(() => game.Server.Requests.Any(r => r.Path == path && r.Data.Contains(data)), 5f);
	}

	// The top bar shows the player's status as the server gave it; its menu list opens, and the options' cache clear,
	// once confirmed, resets the game (SOFTWARE_RESET) back to the title.
	[Fact]
	public void TopBarShowsTheStatusAndTheMenuResetsToTheTitle()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			TopMenuManager top = EL_Singleton<TopMenuManager>.I;
			Assert.Equal(new[] { "Player", "5,000", "5", "10" }, new[] { top.Name.Text, top.Money.text, top.Crystal.text, top.Level.text });

			Play(game, "Menu", "Option", "CacheClear", "Yes", "OK");
			bool reset = false;
			Assert.True(game.RunUntil(() =>
			{
				GameManager.SceneState scene = EL_Singleton<GameManager>.I.GetCurrentScene();
				reset |= scene == GameManager.SceneState.SOFTWARE_RESET;
				return reset && scene == GameManager.SceneState.TITLE_MAIN;
			}, 20f));
			Assert.False(EL_Singleton<TopMenuManager>.IsValid());
		}
	}

	// The parental PIN from the options: set (the PIN and its confirmation), checked to turn it off, then changed (the
	// PIN, the new one and its confirmation), each sent to the server; the options show it on as the server says.
	[Fact]
	public void ParentalPinIsSetCheckedAndChanged()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "AnshinON", "OK", "Password", "=1234", "Password2", "=1234", "OK", "OK");
			Assert.True(Sent(game, "/parentalpassword/setpassword", "\"password\":\"1234\",\"confirmPassword\":\"1234\",\"newPassword\":\"\""));
			Assert.True(EL_Singleton<PlayersStatus>.I.UserParentStatus);
			Assert.False(EL_Singleton<GameManager>.I.configInstance.GetComponent<ConfigLoadSkipAdd>().AnshinON.GetComponent<EX2D_Button>().ButtonEnable);

			Play(game, "AnshinOFF", "Password", "=1234", "OK", "OK");
			Assert.True(Sent(game, "/parentalpassword/checkpassword", "\"password\":\"1234\""));
			Assert.True(Sent(game, "/parentalpassword/setparentalpassflag", "\"parentPassFlag\":\"0\""));
			Assert.False(EL_Singleton<PlayersStatus>.I.UserParentStatus);

			Play(game, "AnshinON", "OK", "Password", "=1234", "NewPassword", "=5678", "Password2", "=5678", "OK", "OK");
			Assert.True(Sent(game, "/parentalpassword/setpassword", "\"password\":\"1234\",\"confirmPassword\":\"5678\",\"newPassword\":\"5678\""));
		}
	}

	// A PIN whose confirmation does not match is refused before anything is sent.
	[Fact]
	public void ParentalPinWhoseConfirmationDiffersIsRefused()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "AnshinON", "OK", "Password", "=1234", "Password2", "=4321", "OK");
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("SAFETY_ERROR_PASSWORD"));
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/parentalpassword/setpassword");
			Assert.False(EL_Singleton<PlayersStatus>.I.UserParentStatus);
		}
	}

	// The parental PIN set on the device whose status opens the options' rows ("options"): the PIN's answer carries the
	// device's status, so the rows are as they were and Back sends no options.
	[Fact]
	public void ParentalPinSetKeepsTheDevicesOptions()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "options"))
		{
			Play(game, "Menu", "Option", "AnshinON", "OK", "Password", "=1234", "Password2", "=1234", "OK", "OK", "Back");
			Assert.False(Asked(game, "/user/set-option"));
		}
	}

	// Notices and help open the server's pages in the web view from the top menu's list; the world map's banner (the
	// world's answer) asks first, and then opens its page.
	[Fact]
	public void NoticesHelpAndTheBannerOpenTheServersPages()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			List<string> pages = GameHost.PagesOpened(() => Play(game, "Menu", "Notice", "Close", "Help", "Close", "Back", "BUTTON", "Yes", "Close"));
			Assert.Equal(new[] { "/news/show/", "/help/list", "/news/campaign" }, pages);
		}
	}

	// The player's profile from the menu list shows the server's details; the friend screens list those followed (one
	// cheered), find a player by level and follow him, and send a friend a message typed on her messages.
	[Fact]
	public void ProfileFriendsFollowAndMessages()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Profile");
			Assert.True(game.RunUntil(() => EL_Singleton<ProfileManager>.IsValid(), 10f));
			Assert.Equal(new[] { "Player", "Lv.10", "9 / 12" }, new[] { "m_nameText", "m_levelText", "m_battleRecordText" }.Select(f => Text(EL_Singleton<ProfileManager>.I, f)));

			Play(game, "Close", "Friend", "Following", "Cheer");
			Assert.Equal("Alice", UnityEngine.Object.FindObjectOfType<FriendList>().GetComponentsInChildren<SysFontText>().First().Text);
			Assert.True(Sent(game, "/usergreeting/setgreeting", "\"friendIdList\":\"2001\""));

			Play(game, "Back", "Search", "SearchByLevel", "Follow", "OK");
			Assert.True(Sent(game, "/friend/setfollow", "\"friendId\":\"2002\""));
			Assert.Equal(2, EL_Singleton<GameManager>.I.GetFriendTotalNumData().followNum);

			Play(game, "Back", "Messages", "FriendProfile", "Message", "=Thanks for the cheer", "Send", "Yes", "OK");
			Assert.True(Sent(game, "/Userboard/setusermessage", "\"friendId\":\"2001\",\"message\":\"Thanks+for+the+cheer\""));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<FriendMessageView>());
		}
	}

	static string Text(Component script, string field)
	{
		return ((SysFontText)script.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(script)).Text;
	}

	// A serial code typed on the serial code screen (from the menu list) is sent with its campaign; the server's
	// thanks are put up and the player's status read again.
	[Fact]
	public void SerialCodeIsTypedAndSent()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "SerialCode", "Code", "=ABCD1234EFGH", "Send");
			Assert.True(Sent(game, "/serial/input", "\"id\":\"1\",\"code\":\"ABCD1234EFGH\""));
			Assert.Equal(string.Format(GameString.GetString("SERIAL_CODE_SUCCESS"), 0), Text(QuestWay.PressDialog(game, null, "OK"), "Text_no_header"));
			Assert.True(game.RunUntil(() => game.Server.Requests.SkipWhile(r => r.Path != "/serial/input").Any(r => r.Path == "/dataresponse" && r.Data.Contains("\"UserStatus\"")), 10f));
		}
	}

	// A code sent empty is the server's to refuse (no code: -5): the screen says so and reads nothing more.
	[Fact]
	public void SerialCodeSentEmptyIsRefused()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/serial/input", "{\"result\":-5}")))
		{
			Play(game, "Menu", "SerialCode", "Send");
			Assert.True(Sent(game, "/serial/input", "\"code\":\"\""));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() != null, 10f));
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("SERIAL_CODE_ERROR_UNDER"));
			Play(game, "OK");
			Assert.False(game.RunUntil(() => game.Server.Requests.Last().Path != "/serial/input", 3f));
		}
	}

	// Stamina over its maximum (the server's 40 of 30) shows on the top menu as it is, not cut to the maximum.
	[Fact]
	public void StaminaOverItsMaximumShowsAsItIs()
	{
		string status = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "dataresponse@rt=8.json")).Replace("\"action\": 20", "\"action\": 40");
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/dataresponse?rt=8", status)))
		{
			Assert.Equal("40", EL_Singleton<TopMenuManager>.I.Stamina.text);
		}
	}

	// The shop (the bottom menu's): crystals spent on the card box and on stamina, each as the server's user status says
	// after it; a crystal bought is refused by the billing (unpaid): nothing is credited and the shop's list is back.
	[Fact]
	public void ShopSpendsCrystalsAndBuyingIsUnpaid()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			PlayersStatus player = EL_Singleton<PlayersStatus>.I;
			Play(game, "Shop", "CardUp", "Yes", "OK");
			Assert.True(Sent(game, "/item/use", "\"actionId\":\"2\""));
			Assert.Equal(new[] { 105, 4 }, new[] { player.UserMaxCard, player.Crystal });

			Play(game, "Recover", "Yes", "OK");
			Assert.True(Sent(game, "/item/use", "\"actionId\":\"3\""));
			Assert.Equal(30, player.Stamina);

			int asked = game.Server.Requests.Count;
			Play(game, "BuyCrystal", "image_button2");
			Assert.True(Sent(game, "/item/checkpurchaselimit", "\"productId\":\"crystal6\""));
			Assert.True(game.RunUntil(() => EL_Singleton<ShopManager>.I.GetComponentsInChildren<EX2D_Button>().All(b => b.ButtonEnable), 10f));
			Assert.Equal(4, player.Crystal);
			Assert.DoesNotContain(game.Server.Requests.Skip(asked), r => r.Path == "/dataresponse");
		}
	}

	// The account from the options: its password changed (the one now, the new one twice) is sent to the server.
	// On a new device (the server knows it not), the title's phone change takes the account over with its mail and
	// password, and the start then logs in as that player.
	[Fact]
	public void AccountPasswordIsChangedAndTheAccountTakenOverOnANewDevice()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "Account", "Password", "Password", "=secret1", "NewPassword", "=secret22", "NewPassword2", "=secret22", "Send", "OK");
			Assert.True(Sent(game, "/advanced/changepassword", "\"currentPassword\":\"secret1\",\"newPassword\":\"secret22\",\"newPasswordConfirm\":\"secret22\""));
		}
		using (GameHost game = new GameHost(server => server.SetAnswer("/register/checkregister", "{\"result\":-2}")))
		{
			Play(game, "PhoneChange", "Quiz", "Mail", "=player@example.com", "Password", "=secret22");
			game.Server.SetAnswer("/register/checkregister", System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "register", "checkregister.json")));
			Play(game, "Send", "OK");
			Assert.True(Sent(game, "/register/authquiz", "\"email\":\"player@example.com\",\"password\":\"secret22\""));
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.Equal("player@example.com", EL_Singleton<PlayersStatus>.I.GetAdvancedUserAccount(false));
		}
	}

	// The account's secret question from the options: the question picked from the drop-down (the second) and the
	// answer typed are sent; the account then says them.
	[Fact]
	public void AccountSecretQuestionIsChanged()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "Account", "Secret", "Question", "SelectItem_2", "Answer", "=Tokyo", "Send", "OK");
			Assert.True(Sent(game, "/advanced/changesecretquestion", "\"secretQuestionType\":\"2\",\"secretQuestionAnswer\":\"Tokyo\""));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AdvancedSecretChange>() == null, 5f));
			Assert.Equal("player@example.com\n" + GameString.GetString("ADVANCED_SECRET_Q2") + " Tokyo", EL_Singleton<PlayersStatus>.I.GetAdvancedUserAccount());
		}
	}

	// A wrong password is refused (the server's -1): the input stays, and the start stays at the title.
	[Fact]
	public void AccountTakenOverWithAWrongPasswordIsRefused()
	{
		using (GameHost game = new GameHost(server => { server.SetAnswer("/register/checkregister", "{\"result\":-2}"); server.SetAnswer("/register/authquiz", "{\"result\":-1}"); }))
		{
			Play(game, "PhoneChange", "Quiz", "Mail", "=player@example.com", "Password", "=wrong12", "Send");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() != null, 10f));
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("ADVANCED_LOGIN_ERROR"));
			Play(game, "OK");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<PhoneChangeInputQuiz>());
			Assert.Equal(GameManager.SceneState.TITLE_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// A banned player (the server's user status 3) sees the notice at the title and does not reach the world map;
	// closing it asks the server again.
	[Fact]
	public void BannedPlayerSeesTheNoticeAtTheTitle()
	{
		string status = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "dataresponse@rt=8.json")).Replace("\"userId\": 1001,", "\"userId\": 1001, \"status\": 3,");
		using (GameHost game = new GameHost(server => server.SetAnswer("/dataresponse?rt=8", status)))
		{
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BAN>() != null, 30f));
			Assert.False(game.RunUntil(Player.IsWorldShown, 5f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/register/checkregister") == 2, 10f));
		}
	}

	// A player whose age the server knows not (checkuserage: 1) is asked it before the messages: the year and month typed
	// are sent.
	[Fact]
	public void AgeIsAskedWhenTheServerKnowsItNot()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/user/checkuserage", "{\"result\":1}")))
		{
			Play(game, "Menu", "Friend", "Messages", "OK", "Year", "=1990", "Month", "=5", "OK", "OK");
			Assert.True(Sent(game, "/user/setuserage", "\"y\":\"1990\",\"m\":\"5\""));
		}
	}

	// New Game+ from the account: confirmed, it spends its crystals and goes back to the title, where the server's
	// answer (a New Game+ register) starts the prologue.
	[Fact]
	public void NewGamePlusGoesBackToTheTitleAndThePrologue()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "Account", "NewGamePlus", "StartNewGamePlus", "Yes");
			Assert.True(Sent(game, "/item/use", "\"actionId\":\"6\""));
			game.Server.SetAnswer("/register/checkregister", "{\"result\":1,\"userId\":1001,\"resultu\":5}");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.PROLOGUE, 30f));
			Assert.True(EL_Singleton<PlayersStatus>.I.IsNewGamePlusStart);
			Assert.True(game.RunUntil(() => EL_Singleton<PrologueManager>.IsValid(), 10f));
		}
	}

	// A new device has no guest token: its login sends an empty one, which the server knows not, and it plays the
	// prologue: its story, its talk, the name typed, the terms agreed and the first card chosen (the second of the
	// server's three) are registered; the device keeps the token that the server gives and sends it from then on, and
	// the talk's end shows the world map.
	[Fact]
	public void NewDeviceRegistersThroughThePrologue()
	{
		using (GameHost game = new GameHost(account: GameServer.GameServer.NewDevice))
		{
			Play(game, "Next", "Next", "Talk", "Name", "=Alice", "OK", "OK", "Talk", "Card#2", "Decide", "Yes");
			Assert.Equal("", game.Server.Requests.First(r => r.Path == "/register/checkregister").Form["t"]);
			Assert.True(Sent(game, "/register/create", "\"name\":\"Alice\",\"agreement\":\"True\""));
			Assert.Contains("\"chosenCardId\":\"2\"", game.Server.Requests.Last().Data);
			Assert.Equal("", game.Server.Requests.Last(r => r.Path == "/register/create").Form["t"]);
			Play(game, "Talk");
			Assert.True(game.RunUntil(Player.IsWorldShown, 30f));
			Assert.Equal("standin-guest-token-1001", PlayerPrefs.GetString(AbstractNetworkAction.GUESTUSERTOKEN));
			Assert.Equal("standin-guest-token-1001", game.Server.Requests.Last(r => r.Path == "/dataresponse").Form["t"]);
		}
	}

	// The memoirs, from the area map's icon (the user status opens them): the server's talks are listed; the one tapped is
	// asked for and played again as a talk story, the server's lines one a tap; its end brings the list back.
	[Fact]
	public void MemoirIsPlayedAgainAsATalkStory()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Area", "Memoirs", "Memoir");
			Assert.True(Sent(game, "/talk/getscript", "\"type\":\"1\",\"id\":\"1\""));
			Assert.True(game.RunUntil(() => Said() == "Long ago...", 10f));
			Play(game, "Talk");
			Assert.True(game.RunUntil(() => Said() == "We set out.", 10f));
			Play(game, "Talk");
			Assert.True(game.RunUntil(() => !EL_Singleton<TalkStoryManager>.IsValid() && Player.FindButton("Memoir") != null, 10f));
		}
	}

	// A memoir whose talk scales, then turns, the right slot's characters and waits for them (SETTARGETSCALE,
	// SETTARGETROTATE) while no character stands there goes on to its next line.
	[Fact]
	public void MemoirsScaleAndTurnOfAnEmptySlotGoOn()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			string script = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "talk", "getscript.json"));
			game.Server.SetAnswer("/talk/getscript", script.Replace("TALK,L,Long ago...", "SETTARGETSCALE,R,0.3,2,2,1@N@SETTARGETROTATE,R,0.3,0,0,90@N@TALK,L,Long ago..."));
			Play(game, "Area", "Memoirs", "Memoir");
			Assert.True(game.RunUntil(() => Said() == "Long ago...", 10f));
		}
	}

	// The line that the talk story shows now.
	static string Said()
	{
		return EL_Singleton<TalkStoryManager>.IsValid() && EL_Singleton<TalkStoryManager>.I.CurrentWindowComponent != null ? EL_Singleton<TalkStoryManager>.I.CurrentWindowComponent.GetText().Text : null;
	}

	// The missions, from the world map's icon: the server's missions are listed, the one achieved is taken (its id
	// sent), and the list is asked for again after the thanks.
	[Fact]
	public void MissionRewardIsTaken()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Mission");
			Assert.True(Sent(game, "/mission/get-list", "\"resetNew\":\"1\""));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MissionListItem>().Any(m => m.GetComponentsInChildren<SysFontText>().Any(t => t.Text == "Clear a quest")), 10f));
			Play(game, "Receive", "OK");
			Assert.True(Sent(game, "/mission/get-reward", "\"missionId\":\"101\""));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/mission/get-list") == 2, 10f));
		}
	}

	// The beginner missions, from the world map's icon (an asset that the area list names): the server's missions are
	// listed, the achieved one's reward is taken (its id sent), and after the thanks the list is asked for again and
	// shows the reward taken.
	[Fact]
	public void BeginnerMissionRewardIsTaken()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "BeginnerMission");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BeginnerMissionListItem>().Any(m => m.GetComponentsInChildren<SysFontText>().Any(t => t.Text == "Clear the first quest")), 10f));
			string taken = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "mission", "get-beginners.json")).Replace("\"isGotReward\": 0, \"rwdType\": 2", "\"isGotReward\": 1, \"rwdType\": 2");
			game.Server.SetAnswer("/mission/get-beginners", taken);
			Play(game, "Receive", "Yes");
			Assert.True(Sent(game, "/mission/get-reward", "\"missionId\":\"201\""));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/mission/get-beginners") == 2 && Player.FindButton("Receive") == null, 10f));
		}
	}

	// The travel journal, the missions of a player whose user status turns it on (the account "journal"): the journal's
	// missions are listed, the achieved one's reward is taken (its id sent), and after the thanks the journal is asked
	// for again and shows the reward taken.
	[Fact]
	public void TravelJournalRewardIsTaken()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "journal"))
		{
			Play(game, "Mission");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<JournalMissionListItem>().Any(m => m.GetComponentsInChildren<SysFontText>().Any(t => t.Text == "Visit three areas")), 10f));
			string taken = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "mission", "get-journal.json")).Replace("\"status\": 2,", "\"status\": 3,");
			game.Server.SetAnswer("/mission/get-journal", taken);
			Play(game, "Receive", "OK");
			Assert.True(Sent(game, "/mission/get-reward", "\"missionId\":\"301\""));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/mission/get-journal") == 2 && Player.FindButton("Receive") == null, 10f));
		}
	}

	// The daily login quiz: the world map asks the server whether one is held today and shows its button; the quiz,
	// once its explanation is closed, sends the answer picked (the correct one here) and shows the result.
	[Fact]
	public void LoginQuizIsAnswered()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "LoginQuiz", "ButtonOK");
			Assert.Equal("Which planet is known as the red planet?", Text(UnityEngine.Object.FindObjectOfType<LoginQuizController>(), "m_quizText"));
			Play(game, UnityEngine.Object.FindObjectsOfType<LoginQuizAnswer>().Single(a => a.IsCorrect).name);
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/loginquiz/result" && r.Query == "correct=True&quizid=7&select=0"), 5f));

			// the result's dialog slides in after the answers' marks: the player closes it once it is there
			LoginQuizDialog dialog = UnityEngine.Object.FindObjectOfType<LoginQuizDialog>();
			Assert.True(game.RunUntil(() => dialog.DialogType == LoginQuizDialog.Type.CORRECT && dialog.GetComponent<iTween>() == null, 10f));
			Play(game, "ButtonOK");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginQuizManager>() == null, 10f));
		}
	}

	// The texts that the screen shows now.
	static bool Shows(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<SysFontText>().Any(t => t.Text == text);
	}

	// The login quiz's rewards, from the top menu's list: the server's rewards not taken are listed, the taken ones
	// on their tab; the list closes.
	[Fact]
	public void LoginQuizRewardsAreListed()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "LoginQuizReward");
			Assert.True(game.RunUntil(() => Shows("30 right answers: 3000 gold") && !Shows("10 right answers: 1 crystal"), 10f));
			Play(game, "Complete");
			Assert.True(game.RunUntil(() => Shows("10 right answers: 1 crystal") && !Shows("30 right answers: 3000 gold"), 10f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => !EL_Singleton<LoginQuizRewardManager>.IsValid(), 10f));
		}
	}

	// A talk story's skip, asked and confirmed, ends the memoir at once: the list of memoirs is back.
	[Fact]
	public void MemoirIsSkipped()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Area", "Memoirs", "Memoir", "Skip");
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("SKIP_MENU_STR"));
			Play(game, "Yes");
			Assert.True(game.RunUntil(() => !EL_Singleton<TalkStoryManager>.IsValid() && Player.FindButton("Memoir") != null, 10f));
		}
	}

	// From a friend's profile the player unfollows one followed and removes a follower: each friend's id is sent and the
	// follow counts are the server's after it.
	[Fact]
	public void FriendIsUnfollowedAndAFollowerRemoved()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Friend", "Following", "FriendProfile", "Unfollow", "OK");
			Assert.True(Sent(game, "/friend/deletefollow", "2001"));
			Assert.Equal(0, EL_Singleton<GameManager>.I.GetFriendTotalNumData().followNum);
			Play(game, "Close", "Back", "Followers", "FriendProfile", "RemoveFollower", "OK");
			Assert.True(Sent(game, "/friend/deletefollower", "2001"));
			Assert.Equal(0, EL_Singleton<GameManager>.I.GetFriendTotalNumData().followerNum);
		}
	}

	// The friend search by name sends nothing while no name is typed; a name typed, and then an invite code, each find
	// the server's player.
	[Fact]
	public void FriendsAreSearchedByNameAndInviteCode()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Friend", "Search", "SearchByName", "Find");
			Assert.False(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/friend/friendselectlistfromname"), 3f));
			Play(game, "Name", "=Bob", "Find");
			Assert.True(Sent(game, "/friend/friendselectlistfromname", "\"name\":\"Bob\""));
			Assert.True(game.RunUntil(() => Shows("Bob"), 10f));
			Play(game, "SearchByInviteCode", "InviteCode", "=ABC123", "Find");
			Assert.True(Sent(game, "/friend/friendselectlistfrominvitecode", "\"inviteCode\":\"ABC123\""));
			Assert.True(game.RunUntil(() => Shows("Carol"), 10f));
		}
	}

	// The search by level's list has two pages in the server's data: its right arrow asks for the second, its left
	// arrow (shown there only) for the first again.
	[Fact]
	public void FriendSearchPagesByItsArrows()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Friend", "Search", "SearchByLevel");
			Assert.True(game.RunUntil(() => Shows("Bob"), 10f));
			Assert.Null(Player.FindButton("Prev"));
			Play(game, "Next");
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Query.StartsWith("pageNo=2")) && Shows("Dave"), 10f));
			Assert.Null(Player.FindButton("Next"));
			Play(game, "Prev");
			Assert.True(game.RunUntil(() => Shows("Bob"), 10f));
		}
	}

	// The friend menu's invite (the friend data turns its button on) shows the server's invite and its banner, and
	// closes.
	[Fact]
	public void FriendInviteIsShown()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Friend", "Invite");
			Assert.True(game.RunUntil(() => Shows(string.Format(GameString.GetString("FRIEND_FOLLOW_REWARD_REMAIN_NUM"), 5)), 10f));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path.EndsWith("/friend/friendFollow/invite.png")), 10f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendFollowerDialog>() == null, 10f));
		}
	}

	// A friend's leader card from the profile: its images are asked for and its status view shows, and closes.
	[Fact]
	public void FriendsLeaderCardIsShown()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Friend", "Following", "FriendProfile", "CardDetail");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() != null, 10f));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/img/card/big/card_9_2.png"), 10f));
			Play(game, "cardstatusview(Clone)/m_DefaultButtonUIMan/Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() == null && EL_Singleton<ProfileManager>.IsValid(), 10f));
		}
	}

	// A player without a takeover account is asked for one at the title (closed here) and makes one from the options:
	// the device's Google account is none (the sign-in stand-in's), so it is refused; the quiz account's passwords that
	// differ are refused before anything is sent; then the mail, the password twice, the secret question and its answer
	// are sent, and the account says the mail.
	[Fact]
	public void AccountIsMadeOnADeviceWithoutOne()
	{
		string noAccount = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "register", "checkregister.json")).Replace("\"QuizUser\"", "\"NoQuizUser\"");
		using (GameHost game = new GameHost(server => server.SetAnswer("/register/checkregister", noAccount)))
		{
			Play(game, "Close");
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Play(game, "Menu", "Option", "Account", "OK", "Google", "Send");
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("ADVANCED_ERROR_MAIL"));
			Play(game, "OK", "Back", "Quiz", "Mail", "=alice@example.com", "Password", "=secret1", "Password2", "=secret2", "Question", "SelectItem_1", "Answer", "=Tokyo", "Send");
			Assert.Contains(UnityEngine.Object.FindObjectOfType<Dialog>().GetComponentsInChildren<SysFontText>(), t => t.Text == GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			Play(game, "OK", "Password2", "=secret1", "Send");
			Assert.True(Sent(game, "/register/createquizaccount", "\"email\":\"alice@example.com\",\"password\":\"secret1\",\"confirmPassword\":\"secret1\",\"secretQuestionType\":\"1\",\"secretQuestionAnswer\":\"Tokyo\""));
			Assert.Single(game.Server.Requests, r => r.Path == "/register/createquizaccount");
			Play(game, "OK");
			Assert.Equal("alice@example.com", EL_Singleton<PlayersStatus>.I.GetAdvancedUserAccount(false));
		}
	}

	// On a new device the title's phone change takes the account over by the Google account's mail and password, and the
	// start then logs in with the token that the server gives.
	[Fact]
	public void AccountIsTakenOverByGoogleOnANewDevice()
	{
		using (GameHost game = new GameHost(account: GameServer.GameServer.NewDevice))
		{
			Play(game, "PhoneChange", "Google", "Mail", "=player@gmail.com", "Password", "=secret22", "Send", "OK");
			Assert.True(Sent(game, "/register/authgoogleforios", "\"password\":\"secret22\""));
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.Equal("standin-guest-token-1001", game.Server.Requests.Last(r => r.Path == "/register/checkregister").Form["t"]);
		}
	}

	// The stopper from the options: turned on, then off, each sent to the server and shown on the options' buttons.
	[Fact]
	public void StopperIsTurnedOnAndOff()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "StopperON", "OK", "OK");
			Assert.True(Sent(game, "/parentalpassword/setstopperflag", "\"stopperFlag\":\"1\""));
			Assert.Equal(1, EL_Singleton<PlayersStatus>.I.GetConfigStatus_STOPPER());
			Play(game, "StopperOFF", "OK");
			Assert.True(Sent(game, "/parentalpassword/setstopperflag", "\"stopperFlag\":\"0\""));
			Assert.Equal(0, EL_Singleton<PlayersStatus>.I.GetConfigStatus_STOPPER());
			Assert.NotNull(Player.FindButton("StopperON"));
		}
	}

	// The bottom menu's back button: the present box and the serial codes go back to the world map, and the world map
	// back to the title.
	[Fact]
	public void BottomMenusBackLeavesTheScreens()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Present", "BottomBack");
			Assert.True(game.RunUntil(Player.IsWorldShown, 20f));
			Play(game, "Menu", "SerialCode", "BottomBack");
			Assert.True(game.RunUntil(Player.IsWorldShown, 20f));
			Play(game, "BottomBack");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.TITLE_MAIN, 20f));
		}
	}

	// The travel journal's event tab (the journal's answer enables it) asks for the events' missions and shows them; the
	// normal tab shows the journal's own again.
	[Fact]
	public void TravelJournalsTabsChangeItsPage()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "journal"))
		{
			Play(game, "Mission", "EventTab");
			Assert.True(Sent(game, "/mission/get-journal", "\"a\":\"Event\""));
			Assert.True(game.RunUntil(() => Shows("Clear the event quest"), 10f));
			Play(game, "NormalTab");
			Assert.True(game.RunUntil(() => Shows("Visit three areas") && !Shows("Clear the event quest"), 10f));
		}
	}

	// The travel journal's page of its own missions: its tab of those taken lists the one whose reward was taken (the
	// journal's answer has one) in place of those not taken; the journal's close ends the missions back at the world map,
	// whose menus take the player's taps again.
	[Fact]
	public void TravelJournalListsTheMissionsTakenAndClosesToTheWorldMap()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "journal"))
		{
			Play(game, "Mission");
			Assert.True(game.RunUntil(() => Shows("Visit three areas") && !Shows("Answer five quizzes"), 10f));
			Play(game, "Complete");
			Assert.True(game.RunUntil(() => Shows("Answer five quizzes") && !Shows("Visit three areas"), 10f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MissionManager>() == null, 10f));
			Play(game, "Mission");
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/mission/get-journal") == 2, 10f));
		}
	}

	// The travel journal's weekly page (its tab enabled by the journal's answer): the week's missions with the head's
	// message, the rules' page; five badges won (the missions of a gacha mark taken), the weekly gacha's button opens its
	// confirm dialog, whose OK draws the weekly gacha (its id, the week's time id and token sent) in the gacha scene.
	[Fact]
	public void WeeklyGachaIsDrawnThroughItsConfirmDialog()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "journal"))
		{
			Play(game, "Mission", "WeeklyTab");
			Assert.True(Sent(game, "/mission/get-journal", "\"a\":\"Weekly\""));
			Assert.True(game.RunUntil(() => Shows("Five badges draw the weekly gacha.") && Player.FindButton("Gacha") != null, 10f));
			Assert.Equal(new[] { "/help/weekly" }, GameHost.PagesOpened(() => Play(game, "Rule", "Notification(Clone)/Close")));
			Play(game, "Gacha", "WeeklyMissionGachaConfirmDialog(Clone)/OK");
			Assert.True(Sent(game, "/gacha/exe", "{\"gachaid\":\"500\",\"journal\":\"2026w50\",\"evTok\":\"weekly500\"}"));
			Assert.Equal(GameManager.SceneState.GACHA_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}

	// The travel journal's weekly page whose missions are all taken (no reward's image left to load): the icon of one
	// whose reward has its own image, tapped, shows that mission.
	[Fact]
	public void WeeklyMissionTakenIsShownWhenItsIconIsTapped()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "journal"))
		{
			Play(game, "Mission");
			Assert.True(game.RunUntil(() => Shows("Visit three areas"), 10f));
			string taken = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.GameServer.DefaultDataFolder, "mission", "get-journal@a=Weekly.json")).Replace("\"status\": 1", "\"status\": 3").Replace("\"status\": 2", "\"status\": 3").Replace("\"iconImg\": \"wm_battle\",", "\"iconImg\": \"wm_battle\", \"rewardImg\": \"crystal\",");
			game.Server.SetAnswer("/mission/get-journal", taken);
			Play(game, "WeeklyTab");
			Assert.True(game.RunUntil(() => Shows("Five badges draw the weekly gacha."), 10f));
			Play(game, "WeeklyIcon#2");
			JournalMissionListItem info = UnityEngine.Object.FindObjectOfType<WeeklyMissionWindow>().GetComponentInChildren<JournalMissionListItem>(true);
			Assert.True(game.RunUntil(() => GameHost.Field<TravelJournalMissionBase.JournalMissionData>(info, "m_missionRewardData")?.missionID == 502, 10f), "the mission was not shown");
		}
	}

	// The options' rows that the user status may hide (the material box's allocation, the follow block, the release of
	// all areas, the same-evolve material allocation, the easy quiz): where the status has none of them (the default
	// data) their buttons are gone with them; where it opens them (the device "options") each is turned on, the easy
	// quiz sent at once and the others at Back, and the areas' release reloads the world map.
	[Fact]
	public void OptionsRowsAreShownWhereTheStatusOpensThem()
	{
		string[] buttons = { "AllocationON", "FollowBlockON", "releaseAllAreaON", "sameEvolMaterialAllocationON", "easyQuizOnButton" };
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option");
			Assert.True(game.RunUntil(() => Player.FindButton("LoadSkipON") != null, 10f));
			Assert.All(buttons, name => Assert.Null(Player.FindButton(name)));
		}
		using (GameHost game = GameHost.StartAtWorld(account: "options"))
		{
			int statuses = game.Server.Requests.Count(r => r.Path == "/dataresponse");
			Play(game, "Menu", "Option", "easyQuizOnButton", "AllocationON", "OK", "FollowBlockON", "OK", "releaseAllAreaON", "OK", "sameEvolMaterialAllocationON", "Yes", "Back");
			Assert.True(Sent(game, "/user/set-option", "{\"easyQuizStatus\":\"2\"}"));
			Assert.True(Sent(game, "/user/set-option", "{\"mtralBoxStatus\":\"2\",\"fwblkStatus\":\"1\",\"alAraOpn\":\"1\",\"smEvlMtrlBox\":\"1\"}"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/dataresponse") == statuses + 2 && Player.IsWorldShown(), 20f));
		}
	}

	// The server has been asked for that path (within a few seconds of game time).
	static bool Asked(GameHost game, string path)
	{
		return game.RunUntil(() => game.Server.Requests.Any(r => r.Path == path), 5f);
	}

	// A beginner mission's detail, from its line in the beginner missions' window (the second, the mission not achieved;
	// the window's nine panels are made whether the page has missions for them or not): its tips image (the mission's
	// "tipsImg") is asked for and the detail shows the mission and its text; its Close leaves it.
	[Fact]
	public void BeginnerMissionsDetailIsShownAndLeft()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "BeginnerMission", "Detail#2");
			Assert.True(Asked(game, "/img/mission/beginners/bgn_tips.png"));
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeginnerMissionDetailDialog>() != null && Shows("Evolve a card on the card screen."), 10f));
			Play(game, "Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<BeginnerMissionDetailDialog>() == null, 10f));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeginnerMissionController>());
		}
	}

	// The name left empty at the registration of a new device is refused by the screen's own dialog before anything
	// is sent; its OK takes the player back to the name.
	[Fact]
	public void RegistrationWithNoNameIsRefused()
	{
		using (GameHost game = new GameHost(account: GameServer.GameServer.NewDevice))
		{
			Play(game, "Next", "Next", "Talk", "OK");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() != null && Shows(GameString.GetString("TUTORIAL_NAME_ERROR")), 10f));
			Play(game, "Dialog(Clone)/window_no_header/OK");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialog>() == null && Player.FindButton("Name") != null, 10f));
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/register/create");
		}
	}

	// The player's own leader card from the profile (the top menu's list): the deck leader's images, its big one among
	// them, are asked for and its status view shows, and closes back to the profile.
	[Fact]
	public void OwnLeaderCardIsShownFromTheProfile()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Profile", "CardDetail");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() != null, 10f));
			Assert.True(Asked(game, "/img/card/big/card_1_2.png"));
			Play(game, "cardstatusview(Clone)/m_DefaultButtonUIMan/Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<cardStatusView>() == null && EL_Singleton<ProfileManager>.IsValid(), 10f));
			Assert.Null(UnityEngine.Object.FindObjectOfType<Dialog>());
		}
	}

	// The options' genres (their row shown while the genres are not off, the default): the genres' choice opens with the
	// player's genres checked; a genre taken off and the choice closed, the row shows the genres changed, and Back sends
	// the genres left (quiz genre ids) to the server.
	[Fact]
	public void OptionsGenresChosenAreSentAtBack()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Play(game, "Menu", "Option", "SelectGenre");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectGenre>() != null, 10f));
			Play(game, "Anime", "Close");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectGenre>() == null && Player.FindButton("SelectGenreChanged") != null, 10f));
			Play(game, "Back");
			Assert.True(Sent(game, "/user/set-option", "{\"choiceQuizGenre\":\"0,2,3,4,5\"}"));
			Assert.True(game.RunUntil(Player.IsWorldShown, 20f));
		}
	}

	// The present box of two pages (the device "presents"): the page dialog's figure turned up and OK asks for the second
	// page and lists its presents; the arrows go to the first, the last, the one before and the one after.
	[Fact]
	public void PresentBoxPagesByItsArrowsAndItsPageDialog()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "presents"))
		{
			Play(game, "Menu", "Present");
			Assert.True(game.RunUntil(() => Presents().Length == 10, 20f));
			Play(game, "Page", "Drum@0,60", "OK");
			Assert.True(Sent(game, "/present/list", "\"pg\":\"2\""));
			Assert.True(game.RunUntil(() => Presents().Length == 2 && Presents().All(p => p.GetPresentData().id > 30), 20f));
			int asked = game.Server.Requests.Count(r => r.Path == "/present/list");
			Play(game, "FirstPage", "LastPage", "PrevPage", "NextPage");
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/present/list") == asked + 4, 20f));
			Assert.Equal(new[] { "1", "2", "1", "2" }, game.Server.Requests.Where(r => r.Path == "/present/list").Skip(asked).Select(r => r.Data.Contains("\"pg\":\"2\"") ? "2" : "1"));
			Assert.True(game.RunUntil(() => Presents().Length == 2, 20f));
		}
	}

	// The new present box (the device "newbox"): its filter's category asks the new box's list of that category, whose
	// count (fewer than all) the box warns of; the category of all asks for all again.
	[Fact]
	public void NewPresentBoxIsFilteredByCategory()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "newbox"))
		{
			Play(game, "Menu", "Present");
			Assert.True(game.RunUntil(() => Presents().Length == 3, 20f));
			Play(game, "Filter", "CategoryGold", "OK");
			Assert.True(Sent(game, "/present2/list", "\"category1\":\"6\""));
			Assert.True(game.RunUntil(() => Presents().Length == 2 && Shows(GameString.GetString("PRESENT_WARNING")), 20f));
			Play(game, "Filter", "CategoryAll", "OK");
			Assert.True(game.RunUntil(() => Presents().Length == 3, 20f));
		}
	}

	// The move to the new present box (the device "presents", whose status offers it): the server's confirmation asked
	// and shown, yes starts the move, whose message's OK resets the game back to the title.
	[Fact]
	public void PresentsAreMovedToTheNewBox()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "presents"))
		{
			Play(game, "Menu", "Present", "MoveToNewBox");
			Assert.True(Asked(game, "/present2/movingconfirm"));
			Play(game, "Yes");
			Assert.True(Asked(game, "/present2/movingstart"));
			Play(game, "OK");
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.TITLE_MAIN, 20f));
		}
	}
}
