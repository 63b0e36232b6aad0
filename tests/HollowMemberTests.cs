// Tests of members that gave a fixed answer where their callers expect a computed one: the copy-action
// skill's copy of the special skill fired before it, and the quest result's retry after a network error. And of the
// values kept under one name and read under another, the callbacks that nobody called and the hollow members:
// the area's clear state, the answer window's place, the raid's turn damage, the co-op skill attacks, a skill's
// after effect on the party.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HollowMemberTests
{
	// The player taps the charged card (the deck's card of that number) and says yes; the skill runs and the battle is
	// back at the genre select.
	static void Fire(GameHost game, QuizManager quiz, Card card, int number)
	{
		// The card's object name counts from 1, so the deck's card at index 0 is "Card1" and the
		// card at index 1 is "Card2".
		Assert.True(game.Tap("Card" + number + "/CardBody"));
		Assert.Equal(QuizManager.State.SpecialSkillDialog, quiz.GetState());
		QuestWay.PressDialog(game, null, "Yes");
		// The card must first be seen in its SpecialSkill state. Otherwise the wait below could
		// pass on the card's Idle state from before the skill began.
		Assert.True(game.RunUntil(() => card.state == Card.State.SpecialSkill, 5f));
		// Both must hold together: the battle back at the genre select and the card done with its
		// skill.
		Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect && card.state == Card.State.Idle, 20f));
	}

	// The skills device's sixth quest (accounts/skills/): SpecialSkillTests' fire card's Blast (700 of fire on all
	// enemies), the water card holding a copy-action skill, both charged after one correct answer. The fire card's Blast
	// fired (the answer window, moved down out of the way, back at its place), the skill that the copy-action's checks
	// read as the last one fired (DeckManager's SearchLastExecSpSkillData) is Blast, and the water card's copy-action
	// fires Blast in its turn: 700 of fire on each enemy, 353 and 1060 as in SpecialSkillTests.
	[Fact]
	public void ACopyActionSkillCopiesTheSkillFiredBeforeIt()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#6");
			Card fire = EL_Singleton<DeckManager>.I.GetCardList()[0];
			Card copier = EL_Singleton<DeckManager>.I.GetCardList()[1];
			QuestWay.Answer(game, true);
			// The one correct answer charges both cards. Their charge is read only once the battle
			// is back at the genre select.
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			Assert.True(copier.IsSSkillActive());
			Assert.True(copier.IsCopyActionSkill());
			Fire(game, quiz, fire, 1);
			// the skill over, the answer window is back at its place (the battle prefab's, as QuizManager keeps it)
			Assert.True(game.RunUntil(() => quiz.AnswerWindow.transform.localPosition == new Vector3(0f, -450f, 0f), 5f));
			// Assert.Same checks that this is the very skill data object of the fire card, not an
			// equal copy.
			Assert.Same(fire.param.spSkillData, EL_Singleton<DeckManager>.I.SearchLastExecSpSkillData(null));
			int[] before = SpecialSkillTests.EnemyHp();
			Fire(game, quiz, copier, 2);
			int[] after = SpecialSkillTests.EnemyHp();
			// Zip pairs the HP by enemy index, so each entry is one enemy's loss. For example, an
			// enemy at 2000 before and 1647 after gives 353.
			Assert.Equal(new[] { 353, 1060 }, before.Zip(after, (b, a) => b - a));
		}
	}

	// The battle log of a won quest (the default data's, whose two enemies of 20 HP fall to right answers) fails once
	// (the answer is not the protocol's: the client cannot decrypt it): the quest result's network error dialog, retry
	// only, comes up; its retry sends the battle log again, which the server now answers, and the result screen shows
	// the reply's money.
	[Fact]
	public void AFailedBattleLogRetriedFromTheDialogReachesTheResult()
	{
		// These bytes are not in the protocol's form, so the client's decryption of the first
		// battle log answer fails.
		using (GameHost game = new GameHost(s => s.SetRawAnswer("/battlelog", System.Text.Encoding.UTF8.GetBytes("not the protocol"))))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game);
			QuestResultTests.AnswerUntilBothDie(game, quiz);
			// The good answer goes in only once the first request has been seen. This way the
			// first send meets the bad bytes and only the retry meets the good ones.
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/battlelog"), 30f));
			game.Server.SetAnswer("/battlelog", System.IO.File.ReadAllText(System.IO.Path.Combine(game.Server.DataFolder, "battlelog.json")));
			// The text is built by the same DialogManager call as the game's, so only the quest
			// result's decryption error dialog matches it.
			string error = EL_Singleton<DialogManager>.I.GetNetworkErrorMessage((int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, NetworkRequestManager.NETWORKREQUESTSTATUS_DECRYPTIONERROR);
			QuestWay.PressDialog(game, error, "OK");
			GameManager gm = EL_Singleton<GameManager>.I;
			Assert.True(game.RunUntil(() => gm.GetCurrentScene() == GameManager.SceneState.RESULT, 30f));
			// Exactly two sends: the one that failed and the dialog's retry.
			Assert.Equal(2, game.Server.Requests.Count(r => r.Path == "/battlelog"));
			Assert.Equal(5300, EL_Singleton<PlayersStatus>.I.Money);
		}
	}

	// The area whose stage list says that it is cleared (GameManager's area clear state, read by AreaManager; the
	// `areaclear` device: the third area has an easy and a hard mode, a reward card for each, and was cleared in hard
	// mode) plays the area's clear: the guild master's two lines, then the reward card of the mode that the server
	// names, the hard mode's; the card closed, the world map.
	[Fact]
	public void AnAreaClearedInHardModeGivesTheHardModesRewardCard()
	{
		using (GameHost game = new GameHost(account: "areaclear"))
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.Tap("Area"));
			// The guild master's two lines, one tap each.
			Assert.True(game.Tap("Screen"));
			Assert.True(game.Tap("Screen"));
			Assert.True(game.Tap("GetCard"));
			AreaClearCard card = Object.FindObjectOfType<AreaClearCard>();
			// The card's text is a private field read by reflection by its name. Renaming the
			// field makes GetField return null and this line fail.
			Assert.Equal("Hard Card" + GameString.GetString("CARD_GET"), ((SysFontText)typeof(AreaClearCard).GetField("window_text_lower", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(card)).Text);
			FieldInfo state = typeof(AreaClearEvent).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance);
			// The close tap is given only once the event's private state says the card is open.
			Assert.True(game.RunUntil(() => (AreaClearEvent.STATE)state.GetValue(Object.FindObjectOfType<AreaClearEvent>()) == AreaClearEvent.STATE.CARD_OPENED, 10f));
			Assert.True(game.Tap("Screen"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.WORLD, 30f));
		}
	}

	// A raid battle's turn (MultiplayerTests' room, the member's game on the relay): the leader (the game) picks a panel
	// that its cards attack for and answers right, the member wrong; the leader's cards strike the boss (40 HP) and each
	// hit goes into the turn's damage list, which the cards' damage action fills: a normal hit on the boss with the
	// stun of one, the hits together felling it.
	[Fact]
	public void ARaidLeadersHitsGoIntoTheTurnsDamageList()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			RaidWebSocket member = MultiplayerTests.MakeRaidRoomWithMember(game, relay);
			MultiplayerTests.AnswerAsAMembersGame(member);
			MultiplayerTests.StartRaidBattle(game);
			QuizManager quiz = null;
			float next = 0f;
			Assert.True(game.RunUntil(() =>
			{
				// The member tells the leader that it is ready once a second of game time until
				// the genre choice comes.
				if (Time.time > next) { member.SendSyncReady(); next = Time.time + 1f; }
				return EL_Singleton<QuizManager>.IsValid() && (quiz = EL_Singleton<QuizManager>.I).GetState() == QuizManager.State.GenreSelect;
			}, 60f), "the leader's genre choice did not come");
			// a panel of an attribute of the leader's deck (water to light; a quiz's attr is a bit set)
			Assert.True(game.Tap("Genre" + (System.Array.FindIndex(quiz.quizInfoList, panel => panel.data.attr != Consts.CARD_ATTR_BIT_F) + 1)));
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Quiz, 20f));
			QuestWay.Answer(game, true);
			// The member's answer carries no damage, so every hit in the turn's list is one of the
			// leader's cards'.
			member.SendMemberAnswer(1, quiz.QuizNum, 2f, 0, new System.Collections.Generic.List<RaidDamageInfo>());
			// The list is taken once. The wait below reads this same list object as it fills, so a
			// new list put in the field later would not be seen.
			var turn = (System.Collections.Generic.List<RaidDamageInfo>)typeof(QuizManager).GetField("m_localTurnDamage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(quiz);
			// The wait ends only when the hits add up to at least the boss's 40 HP and the boss is
			// at 0.
			Assert.True(game.RunUntil(() => turn.Sum(hit => hit.damage) >= 40 && SpecialSkillTests.EnemyHp()[0] == 0, 30f), "the hits did not go into the turn's damage list");
			// Every hit must be a normal one on enemy 0 with a stun of 1.
			Assert.All(turn, hit => Assert.Equal(new[] { (int)RaidDamageInfo.Type.Normal, 1, 0 }, new[] { hit.type, hit.stun, hit.enemyID }));
			member.Close();
		});
	}

	// The co-op partner's socket (MultiplayerTests.CoopMember's) that keeps the game's packets that it hears.
	class HearingCoop2PWebSocket : Coop2PWebSocket
	{
		public readonly System.Collections.Generic.List<JSONObject> Heard = new System.Collections.Generic.List<JSONObject>();

		protected override void ReceivedMessage(PACKET_TYPE packetType, int id, JSONObject jsonObj)
		{
			// The test reads Heard under the same lock, so the list is never read while a packet
			// is being added.
			lock (Heard) Heard.Add(jsonObj);
			// The base socket still handles the packet after it is kept, so the partner's socket
			// works as usual.
			base.ReceivedMessage(packetType, id, jsonObj);
		}
	}

	// The co-op battle of MultiplayerTests (the host's room, the partner in it, both started) on the skills device, whose
	// co-op quest (accounts/skills/dungeon/) gives the host's first card a percentage attack, charged from the start:
	// half of each enemy's HP (300). At the first quiz the host fires it; the skill goes to the partner and so does its
	// attack, the damage that each enemy took (150 each).
	[Fact]
	public void ACoopPercentageAttackSendsTheEnemiesDamageToThePartner()
	{
		MultiplayerTests.Play((game, relay) =>
		{
			MultiplayerTests.MakeCoopRoom(game);
			// the partner's game enters the room by its pass code, then logs in at the relay
			NetworkRequestManager.GetInstance().RequestCoop2PEnterRoom((result, code, room) => { }, 12345);
			Assert.True(game.RunUntil(() => !NetworkRequestManager.GetInstance().isConnecting(), 10f));
			// CoopMember returns the socket that it is given, so the cast back to the hearing
			// subclass holds.
			HearingCoop2PWebSocket partner = (HearingCoop2PWebSocket)MultiplayerTests.CoopMember(relay, 2002, 200, new GameObject("Member2002").AddComponent<HearingCoop2PWebSocket>());
			// The second roominfo request is the one that follows the partner's login; a first one
			// comes when the room is made.
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/twomancellbattle/roominfo") == 2 && !NetworkRequestManager.GetInstance().isConnecting(), 10f), "the partner's login did not arrive");
			// The partner's deck: five cards of the same kind, each with two empty skill entries.
			MultiplayerTests.CoopSend(partner, new Coop2PUserInfoModel(Enumerable.Range(0, 5).Select(i => new Coop2PUserCardInfoData { cardName = "card_9_0", cardRare = 1, cardAttr = 1,
				cardSkills = new[] { new Coop2PUserCardSkillInfoDta(), new Coop2PUserCardSkillInfoDta() } }).ToList(), 1), 1001);
			MultiplayerTests.CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncPortalStart), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<Coop2PManager>.I.GetMemberData(2002).syncData.state == Coop2PManager.State.SyncPortalStart, 10f), "the partner's ready did not arrive");
			Assert.True(game.Tap("Start"));
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.QUEST, 20f), "the battle did not start");
			MultiplayerTests.CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncStartQuest), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<QuestManager>.IsValid() && EL_Singleton<QuestManager>.I.state == QuestManager.STATE_COOP2P_WAIT, 20f), "the quest did not go on to the boss");
			MultiplayerTests.CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncStartBattle), 1001);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.BATTLE && EL_Singleton<QuizManager>.IsValid(), 20f), "the boss's battle did not start");
			QuizManager quiz = EL_Singleton<QuizManager>.I;
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.Coop2PWaitMemberReady, 10f), "the host did not send the battle's data");
			MultiplayerTests.CoopSend(partner, new Coop2PSyncStateModel(Coop2PManager.State.SyncBattleData), 1001);
			QuestWay.GenreSelect(game);
			QuestWay.PickAPanel(game, quiz);

			Assert.True(game.Tap("Card1/CardBody"));
			QuestWay.PressDialog(game, null, "Yes");
			Coop2PSkillAttackModel attack = null;
			Assert.True(game.RunUntil(() =>
			{
				// Only packets whose "d" field is SS_ATTACK are taken. The first one found is the
				// host's skill attack.
				lock (partner.Heard) attack = partner.Heard.Where(p => p.GetInt("d", 0) == (int)PACKET_TYPE_DETAIL.SS_ATTACK).Select(Coop2PSkillAttackModel.Deserialize).FirstOrDefault();
				return attack != null;
			}, 30f), "the skill's attack did not reach the partner");
			Assert.Equal((int)SkillData.Type.PercentageAttack, attack.data.skillData.type);
			// Each entry reads "index:damage". 150 is half of an enemy's 300 HP, for enemies 0 and
			// 1.
			Assert.Equal(new[] { "0:150", "1:150" }, attack.data.damages.Select(d => d.index + ":" + d.damage));
			partner.Close();
			// Both sockets are closed and the game runs two more seconds, so that nothing of this
			// room reaches the next test.
			EL_Singleton<Coop2PManager>.I.GetWebSocket().Close();
			game.RunUntil(() => false, 2f);
		}, account: "skills");
	}

	// The skills device's seventh quest: SpecialSkillTests' fire card whose Blast, once it has struck, takes 10% of each
	// party card's HP (the skill's after effect on the party, param5 HpReducePartyPercentage, param6 10): fired after
	// one correct answer, it takes 10% of each card's max HP, the fire card's own among them.
	[Fact]
	public void ASkillsPartyPercentageAfterEffectTakesEachCardsShare()
	{
		using (GameHost game = new GameHost(account: "skills"))
		{
			QuizManager quiz = QuestWay.PlayToQuiz(game, "QuestItem#7");
			QuestWay.Answer(game, true);
			Assert.True(game.RunUntil(() => quiz.GetState() == QuizManager.State.GenreSelect, 30f));
			System.Collections.Generic.List<Card> cards = EL_Singleton<DeckManager>.I.GetCardList();
			// Each card's HP is taken before the skill, as an int, in deck order.
			int[] before = cards.Select(c => (int)c.param.currentHp).ToArray();
			Fire(game, quiz, cards[0], 1);
			// Integer division: a card with 1234 max HP should lose 123. The fire card that fired
			// is in the list too.
			Assert.Equal(cards.Select(c => c.GetMaxHP() / 10), before.Zip(cards, (b, c) => b - (int)c.param.currentHp));
		}
	}
}
