// Tests of the card and gacha screens: each reached from the start through the Player's taps (the bottom menu's Card
// or Gacha tab), its data asked of the server stand-in, and its job done through the program's own code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardTests
{
	static T[] Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	// The text of the dialog on screen (with or without its header).
	static string DialogText()
	{
		Dialog dialog = Shown<Dialog>().Last();
		SysFontText text = GameHost.Field<GameObject>(dialog, "window_no_header").activeSelf ? GameHost.Field<SysFontText>(dialog, "Text_no_header") : GameHost.Field<SysFontText>(dialog, "Text");
		return text.Text;
	}

	// The gacha screen, from the bottom menu: it asks the server for its gachas and lists each one (the friend and
	// crystal gachas, the 10-draw, the event gacha, the medal gacha with the medals held), under the server's banner.
	[Fact]
	public void GachaScreenListsTheServersGachas()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.RunUntil(() => Shown<GachaList>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/list");
			Assert.Equal(new[] { 1, 2, 3, 4, 200 }, EL_Singleton<GameManager>.I.GetGachaDataList().Cast<GachaData>().Select(g => g.id));
			Assert.Equal(5, Shown<GachaList>().Length);
			Assert.Single(Shown<GachaList_banner>());
			Assert.Equal("300pt", GameHost.Field<SysFontText>(Shown<GachaList_eventPointCard>().Single(), "m_pointText").Text);
		}
	}

	// A draw from the gacha list (its button, yes to its cost) through its movie to its result.
	static void Draw(GameHost game, string button)
	{
		Assert.True(game.Tap("Gacha"));
		Assert.True(game.Tap(button));
		Assert.True(game.Tap("Dialog(Clone)/Yes"));
		Assert.True(game.Tap("Screen", 30f));
	}

	// The friend gacha drawn, and again from its result's OneMore: the server is asked twice for the friend gacha.
	[Fact]
	public void FriendDrawIsDrawnAgainFromItsResult()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Draw(game, "DrawFriend");
			Assert.True(game.Tap("OneMore", 30f));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"1\"")) == 2, 20f));
		}
	}

	// The 10-draw: its cost of 50 crystals, the server's ten cards, the best kept for last (Water
	// General), an icon each on its result.
	[Fact]
	public void TenDrawShowsItsTenCards()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Draw(game, "Draw10");
			Assert.True(game.RunUntil(() => Shown<GachaResultIcon>().Length == 10, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"3\"") && r.Data.Contains("\"crystal\":\"50\""));
			Assert.Equal("Water General", ((GachaUserCardData)EL_Singleton<GachaManager>.I.GetResultList()[9]).cardData.name);
			Assert.Equal(5, EL_Singleton<PlayersStatus>.I.Crystal);
		}
	}

	// The event gacha, under its event's card: its card drawn (Water General), and its result offers
	// one more.
	[Fact]
	public void EventGachaDrawsItsEventsCard()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Draw(game, "DrawEvent");
			Assert.True(game.RunUntil(() => Shown<GachaResult>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"4\""));
			Assert.Equal("Water General", GameHost.Field<SysFontText>(Shown<GachaResult>()[0], "text_name").Text);
			Assert.True(GameHost.Field<GameObject>(Shown<GachaResult>()[0], "obj_onemore_event").activeSelf);
		}
	}

	// The medal gacha: it asks for 100 of the 300 medals held, draws, and back on the list the medals
	// held are the server's 200.
	[Fact]
	public void PointGachaSpendsTheEventsMedals()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("DrawPoint"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && GameHost.Field<SysFontText>(Shown<Dialog>().Last(), "Text").Text == string.Format(GameString.GetString("GACHA_CONF_EVENT_POINT"), "Medals", 100, "pt", 300), 20f));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.Tap("Screen", 30f));
			Assert.True(game.Tap("Back", 30f));
			Assert.True(game.RunUntil(() => Shown<GachaList_eventPointCard>().Length == 1 && GameHost.Field<SysFontText>(Shown<GachaList_eventPointCard>()[0], "m_pointText").Text == "200pt", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"200\""));
		}
	}

	// The gacha list's terms and rates: each link opens its page of the server in the web view.
	[Fact]
	public void GachaTermsOpenTheirPages()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			System.Collections.Generic.List<string> pages = GameHost.PagesOpened(() =>
			{
				Assert.True(game.Tap("Gacha"));
				foreach (string link in new[] { "TermCrystal", "TermSpecifi", "TermSettlement", "Probability" })
				{
					Assert.True(game.Tap(link), link);
					Assert.True(game.Tap("Notification(Clone)/Close"));
				}
			});
			Assert.Equal(new[] { "/help/termscrystal", "/help/commercialtransactions", "/help/paymenthelp/", "/help/gacharates" }, pages);
		}
	}

	// A crystal draw, from the gacha list: yes to its cost, the server draws, the crystals are what it says is left, the
	// door opens on the drawn card's name, and a tap once it may be skipped shows the card.
	[Fact]
	public void CrystalDrawTakesItsCostAndShowsTheCard()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("DrawCrystal"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<GachaEventUI>().Length > 0 && GameHost.Field<GameObject>(Shown<GachaEventUI>()[0], "m_window").activeSelf, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/gacha/exe" && r.Data.Contains("\"gachaid\":\"2\"") && r.Data.Contains("\"crystal\":\"5\""));
			Assert.Equal(50, EL_Singleton<PlayersStatus>.I.Crystal);
			Assert.Equal("Crystal Knight", GameHost.Field<SysFontText>(Shown<GachaEventUI>()[0], "m_cardName").Text);

			Assert.True(game.RunUntil(() => GameHost.Field<GachaEvent.STATE>(Shown<GachaEvent>()[0], "state") == GachaEvent.STATE.SKIP_OK, 20f));
			Assert.True(game.Tap("Screen"));
			Assert.True(game.RunUntil(() => Shown<GachaResult>().Length > 0, 20f));
			Assert.Equal("Crystal Knight", GameHost.Field<SysFontText>(Shown<GachaResult>()[0], "text_name").Text);
		}
	}

	// A drawn card's marks follow its kind: an ex-awake card (race 4) shows the ex-awake mark, an experience card
	// (race 3) the experience mark, neither the other's.
	[Theory]
	[InlineData(4, true, false)]
	[InlineData(3, false, true)]
	public void DrawnCardShowsTheMarkOfItsKind(int race, bool exAwake, bool exp)
	{
		string answer = File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "gacha", "exe.json")).Replace("\"cardId\": 3,", "\"cardId\": 3, \"race\": " + race + ",");
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/gacha/exe", answer)))
		{
			Draw(game, "DrawCrystal");
			Assert.True(game.RunUntil(() => Shown<GachaResult>().Length > 0, 20f));
			Assert.Equal(exAwake, GameHost.Field<GameObject>(Shown<GachaResult>()[0], "obj_ExAwake_mark").activeSelf);
			Assert.Equal(exp, GameHost.Field<GameObject>(Shown<GachaResult>()[0], "obj_exp_mark").activeSelf);
		}
	}

	// A crystal draw that the server refuses for want of crystals (result -1): the code offers the shop instead, and
	// no draw is shown.
	[Fact]
	public void CrystalDrawWithoutCrystalsIsRefused()
	{
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/gacha/exe", "{\"result\":-1}")))
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("DrawCrystal"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && DialogText() == GameString.GetString("GACHA_ERROR_CRYSTAL"), 20f));
			Assert.Equal(55, EL_Singleton<PlayersStatus>.I.Crystal);
			Assert.Empty(Shown<GachaEvent>());
		}
	}

	// A category of the card screen (the bottom menu's Card tab, then the category's button).
	static void OpenCardScreen(GameHost game, string category)
	{
		Assert.True(game.Tap("Card"));
		Assert.True(game.Tap(category));
	}

	// The deck screen, from the card screen's deck button, once its window holds the deck and the card list.
	static void OpenDeck(GameHost game)
	{
		OpenCardScreen(game, "deck");
		Assert.True(game.RunUntil(() => Shown<EditCardCommonUI>().Length > 0 && !EL_Singleton<FaderManager>.I.isFading(FaderManager.TYPE.MASTER), 20f));
	}

	// The deck on screen (the window's current container).
	static EditDeckContainer CurrentDeck()
	{
		return (EditDeckContainer)GameHost.Field<EditDeckContainerBase>(Shown<EditDeckWindow>()[0], "m_currentDeckContainer");
	}

	// The ids of the first cards of the card list, in the order listed.
	static long[] ListedCards(int count)
	{
		return Enumerable.Range(0, count).Select(i => EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(i).id).ToArray();
	}

	static string Deck(int no)
	{
		return string.Join(",", EL_Singleton<GameManager>.I.GetUserDeck(no).Select(c => c.id));
	}

	// The collector's clear decks (its user status opens them): the deck screen's button shows the server's favourite
	// clear deck (Fire Mage and Fire Slime, of the quest "The Red Slime"); set into the deck on screen, the deck holds
	// the collector's own Fire Mage and Fire Slime, to be saved.
	[Fact]
	public void ClearDeckSetsItsCardsIntoTheDeck()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.RunUntil(() => Shown<EditDeckFavoriteWindow>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/clear-deck/get-favorite" && r.Data == "{\"i\":\"1003\"}");
			Assert.Equal("The Red Slime", GameHost.Field<SysFontText>(Shown<EditDeckFavoriteWindow>()[0], "m_questName").Text);
			Assert.True(game.Tap("AutoSet"));
			Assert.True(game.RunUntil(() => CurrentDeck().m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo.id).SequenceEqual(new long[] { 1, 4 }), 20f));
			Assert.True(CurrentDeck().IsEdit());
		}
	}

	// The collector's ex-awake equipment: its tab asks to sort materials automatically (yes saves it), then shows the
	// material box's ex-awakes; the Flame Crystal dropped on Fire Mage (one slot) is equipped on screen, and the submit
	// saves it: the deck, the card, the material box's crystal and the skill after it; the server's card and money kept.
	// Then taken off again: Fire Mage's cell tapped shows its ex-awake, checked and taken off it leaves the cell, and the
	// submit saves that: the card's one ex-awake before, skill 501 detached from its first slot.
	[Fact]
	public void ExAwakeEquippedOnADeckCardAndTakenOffIsSaved()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			EditDeckExAwakeEquipCell cell = EquipFlameCrystal(game);
			Assert.Equal(new[] { 501 }, cell.CurrentInfo.exceedAwakeSkills.Select(s => s.id).ToArray());
			Assert.True(game.Tap("Member1#1"));
			Assert.True(game.Tap("ExAwake"));
			Assert.True(game.Tap("UnEquip"));
			Assert.Empty(cell.GetNowExAwakeSkills().Where(s => s != null));
			Assert.True(CurrentDeck().IsEdit());
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/card/equip-multi") == 2, 20f));
			Assert.Equal("{\"deck\":1,\"eqInfoList\":[{\"baseusercardid\":1,\"num\":1,\"detach\":[{\"awakeskillid\":501,\"index\":0}],\"result\":\"\"}]}", game.Server.Requests.Last(r => r.Path == "/card/equip-multi").Data);
		}
	}

	// The deck's ex-awake tab opened (sorting materials automatically switched on), the Flame Crystal dropped on Fire
	// Mage and saved: the request and the money that the server answers; Fire Mage's cell.
	static EditDeckExAwakeEquipCell EquipFlameCrystal(GameHost game)
	{
		OpenDeck(game);
		Assert.True(game.Tap("ExAwakeEquip"));
		Assert.True(game.Tap("DialogBasic(Clone)/Yes"));
		Assert.True(game.RunUntil(() => EL_Singleton<PlayersStatus>.I.getMaterialBoxStatus() == (int)PlayersStatus.MaterialBoxSetting.AutoAwakeOn, 20f));
		Assert.True(game.RunUntil(() => CurrentDeck() is EditDeckExAwakeEquipContainer && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0) != null && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).isExAwakeCard, 20f));
		Assert.True(game.Drag("Card1", "Member1#1"));
		EditDeckExAwakeEquipCell cell = (EditDeckExAwakeEquipCell)CurrentDeck().m_cells[0];
		Assert.Equal(new[] { 501 }, cell.GetNowExAwakeSkills().Select(s => s.id).ToArray());
		Assert.True(CurrentDeck().IsEdit());

		Assert.True(game.Tap("Submit"));
		Assert.True(game.RunUntil(() => EL_Singleton<PlayersStatus>.I.Money == 4900 && !CurrentDeck().IsEdit(), 20f));
		Assert.Contains(game.Server.Requests, r => r.Path == "/card/equip-multi" && r.Data == "{\"deck\":1,\"eqInfoList\":[{\"baseusercardid\":1,\"num\":0,\"mtrialBoxData\":\"11|1|2\",\"result\":\"501\"}]}");
		return cell;
	}

	// The collector's ex-awake tab with its deck over the cost limit (1): the Flame Crystal dropped on Fire Mage and
	// submitted is not sent, the code says so, and once that is closed the tab is still edited, to be saved.
	[Fact]
	public void ExAwakeEquipOfADeckOverTheCostLimitIsNotSentAndStaysEdited()
	{
		string status = File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "accounts", "collector", "dataresponse@rt=8.json")).Replace("\"costMax\": 30", "\"costMax\": 1");
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/dataresponse?rt=8", status), "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ExAwakeEquip"));
			Assert.True(game.Tap("DialogBasic(Clone)/Yes"));
			Assert.True(game.RunUntil(() => CurrentDeck() is EditDeckExAwakeEquipContainer && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0) != null && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).isExAwakeCard, 20f));
			Assert.True(game.Drag("Card1", "Member1#1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0, 20f));
			Assert.Equal(GameString.GetString("CARD_DECK_DIALOG_WARNING_COSTOVER"), DialogText());
			Assert.True(game.Tap("Dialog(Clone)/OK"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length == 0, 20f));
			Assert.True(CurrentDeck().IsEdit());
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/card/equip-multi");
		}
	}

	// The collector's ex-awake supporter tab (its status shows it): sorting materials automatically switched on, the
	// material box's supporter (the Knight Emblem) dropped on the first slot and submitted is sent, and the server's
	// answer, listing it among the deck's saved supporters, shows it again in that slot (counted once), which opens its window.
	[Fact]
	public void ExAwakeSupporterSubmittedIsSentAndShownAgain()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ExAwakeSupporter"));
			Assert.True(game.Tap("DialogBasic(Clone)/Yes"));
			Func<EditDeckContainerBase> current = () => GameHost.Field<EditDeckContainerBase>(Shown<EditDeckWindow>()[0], "m_currentDeckContainer");
			Assert.True(game.RunUntil(() => current() is EditDeckExAwakeSupporterEquipContainer && current().IsLoad, 20f));
			EditDeckExAwakeSupporterEquipContainer container = (EditDeckExAwakeSupporterEquipContainer)current();
			Assert.True(game.Drag("Card1", "Supporter1#1"));
			Assert.True(container.IsEdit());
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/card/update-user-ext-awake") && !container.IsConnecting(), 20f));
			Assert.Equal("{\"cardIds\":\"12\"}", game.Server.Requests.Single(r => r.Path == "/card/update-user-ext-awake").Data);
			Assert.False(container.IsEdit());
			Assert.False(container.m_cells[0].IsEmpty);
			Assert.Equal("Knight Emblem", container.m_cells[0].CurrentInfo.name);
			Assert.Equal(1, container.m_cells[0].CurrentInfo.selectCount);
			Assert.True(game.Tap("Supporter1#1"));
			Assert.True(game.RunUntil(() => Shown<DirectExAwakeDescriptionDialog>().Length > 0, 20f));
		}
	}

	// The card list, as the deck screen shows it: newest first, then sorted by attack, strongest first.
	[Fact]
	public void CardListSortsByAttack()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.Equal(new long[] { 5, 4, 2, 1 }, ListedCards(4));
			Assert.True(game.Tap("Sort"));
			Assert.True(game.Tap("SortAttack"));
			Assert.True(game.Tap("Close"));
			Assert.Equal(new long[] { 2, 1, 5, 4 }, ListedCards(4));
		}
	}

	// The card sort's attribute filters: fire and water turned off leave the thunder card listed; thunder, the last one
	// on, is refused by the dialog that says so and stays on.
	[Fact]
	public void CardListIsFilteredByAttribute()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("Sort"));
			Assert.True(game.Tap("FilterFire"));
			Assert.True(game.Tap("FilterWater"));
			Assert.True(game.Tap("FilterThunder"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0, 20f));
			Assert.Equal(GameString.GetString("CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION"), DialogText());
			Assert.True(game.Tap("Dialog(Clone)/OK"));
			Assert.True(game.Tap("Close"));
			Assert.Equal(Consts.THUNDER, EL_Singleton<PlayersStatus>.I.GetCardFilterMode());
			Assert.Equal(new long[] { 5 }, ListedCards(1));
			Assert.Null(EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(1));
		}
	}

	// A card dropped from the list on the deck's third cell joins the deck; the deck is sent, and the game keeps the
	// decks that the server answers.
	[Fact]
	public void DeckTakesADroppedCardAndSavesIt()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Drag("Card1", "Member3#1"));
			Assert.True(game.RunUntil(() => CurrentDeck().m_cells[2].CurrentInfo != null, 20f));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => Deck(0) == "1,2,5", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/deck/deckupdate" && r.Data == "{\"udc\":\"1,2,5\",\"deck\":\"1\"}");
		}
	}

	// The deck that the arrows slide in takes the cards dropped on its cells once it has slid in (the first Member1 on
	// screen is its own, not the first deck's slid away beside it); the second deck is sent.
	[Fact]
	public void SecondDeckTakesDroppedCardsAndSavesThem()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("NextDeck"));
			Assert.True(game.Drag("Card1", "Member1#1"));
			Assert.True(game.Drag("Card2", "Member2#1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/deck/deckupdate"), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/deck/deckupdate" && r.Data == "{\"udc\":\"5,4\",\"deck\":\"2\"}");
		}
	}

	// A deck over the player's cost limit (8 + 10 + 2 = 20 over 19) is not sent: the code says so instead.
	[Fact]
	public void DeckOverTheCostLimitIsNotSaved()
	{
		string status = File.ReadAllText(Path.Combine(GameServer.GameServer.DefaultDataFolder, "dataresponse@rt=8.json")).Replace("\"costMax\": 30", "\"costMax\": 19");
		using (GameHost game = GameHost.StartAtWorld(server => server.SetAnswer("/dataresponse?rt=8", status)))
		{
			OpenDeck(game);
			Assert.True(game.Drag("Card1", "Member3#1"));
			Assert.True(game.RunUntil(() => CurrentDeck().m_cells[2].CurrentInfo != null, 20f));
			Assert.Equal(20, CurrentDeck().TotalCost());
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0, 20f));
			Assert.Equal(GameString.GetString("CARD_DECK_DIALOG_WARNING_COSTOVER"), DialogText());
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/deck/deckupdate");
		}
	}

	// The recommended deck fills the empty second deck from the player's cards (all attributes), and it is sent.
	[Fact]
	public void RecommendedDeckFillsAnEmptyDeck()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("NextDeck"));
			Assert.True(game.RunUntil(() => CurrentDeck().No == 1 && !Shown<EditDeckWindow>()[0].IsDeckSliding, 20f));
			Assert.True(game.Tap("Recommend"));
			Assert.True(game.Tap("AllAttributes"));
			Assert.True(game.RunUntil(() => CurrentDeck().m_cells[3].CurrentInfo != null, 20f));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/deck/deckupdate"), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/deck/deckupdate" && r.Data == "{\"udc\":\"1,2,4,5\",\"deck\":\"2\"}");
		}
	}

	// The text of a label that a screen's script holds in a field (EffectableLabel).
	static string LabelText(object script, string field)
	{
		return GameHost.Field<EffectableLabel>(script, field).m_labelObj.GetComponentInChildren<exSpriteFont>().text;
	}

	// Two cards dropped on the sell cells: the screen sums their prices (60 + 50), the sale sends their ids, and they
	// leave the card list.
	[Fact]
	public void SellSumsThePricesAndSellsTheCards()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "sell");
			Assert.True(game.Drag("Card1", "Sell1"));
			Assert.True(game.Drag("Card2", "Sell2"));
			SellCardWindow window = Shown<SellCardWindow>()[0];
			Assert.Equal(GameString.GetString("CARD_SELL_TOTAL") + "110", LabelText(window, "m_sellTotalMoneyLabel"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => LabelText(window, "m_sellTotalMoneyLabel") == GameString.GetString("CARD_SELL_TOTAL") + "0", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/sell" && r.Data == "{\"usercardid\":\"5,4\"}");
			Assert.Equal(new long[] { 2, 1 }, ListedCards(2));
		}
	}

	// A base card and two materials dropped on the mix screen: it costs (30 + cost 8) * (level 1 * 2) * ratio 1.5 = 114
	// a material, 228 for two; the mix sends the base and the materials, which leave the list, and the base becomes the
	// server's mixed card. Its movie: a tap skips to the result (the base's attack after the mix), a tap once the result
	// has waited shown ends it, and the mix screen is back with the mixed card as its base and no materials.
	[Fact]
	public void MixComputesItsCostAndMixesTheMaterialsIntoTheBase()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "mix");
			Assert.True(game.Drag("Card4", "Base"));
			Assert.True(game.Drag("Card1", "Material2"));
			Assert.True(game.Drag("Card2", "Material3"));
			MixCardWindow window = Shown<MixCardWindow>()[0];
			Assert.Equal(GameString.GetString("CARD_VALUE_TOTAL") + "228", LabelText(window, "m_labelMoneyRequire"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => ListedCards(2).SequenceEqual(new long[] { 2, 1 }) && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(1).attack == 130, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/compo" && r.Data == "{\"baseusercardid\":\"1\",\"usercardid\":\"5,4\"}");
			Assert.Null(EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(2));

			Assert.True(game.Tap("Gousei_mov(Clone)"));
			Assert.True(game.RunUntil(() => Shown<CardsMov3DUI_MIX>().Length > 0 && Shown<CardsMov3DUI_MIX>()[0].exText_afterATK.text == "130", 20f));
			Assert.True(game.Tap("Gousei_mov(Clone)"));
			Assert.True(game.RunUntil(() => Shown<CardsMov_Gousei>().Length == 0 && window.LeaderCell.CurrentInfo != null && window.LeaderCell.CurrentInfo.attack == 130, 20f));
			Assert.True(GameHost.Field<System.Collections.Generic.List<MixCardCell>>(window, "m_cells").Skip(1).All(c => c.CurrentInfo == null));
		}
	}

	// A card tapped in the card list opens its status view; its mana (+3) is reset through the view's dialog and the
	// server, and the card's mana is the server's (0).
	[Fact]
	public void StatusViewShowsTheCardAndResetsItsMana()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("Card4"));
			Assert.True(game.RunUntil(() => Shown<cardStatusView>().Length > 0, 20f));
			Assert.Equal("Fire Mage", GameHost.Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
			Assert.Equal(3, EL_Singleton<EditCardManager>.I.SearchCardInfoByID(1, 1).plusStatus);
			Assert.True(game.Tap("Mana"));
			Assert.True(game.Tap("ResetMana"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.SearchCardInfoByID(1, 1).plusStatus == 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/mana-reset" && r.Data == "{\"baseusercardid\":\"1\"}");
		}
	}

	// The picture book, from the card screen: it asks the server for the book and shows how many cards it holds and
	// how many the player has collected, one icon a card (the first, Fire Mage; the third, not yet collected).
	[Fact]
	public void PictureBookListsTheServersBook()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "pictbook");
			Func<int[]> firstPage = () => Shown<PictBookCardIcon>().Where(i => i.transform.parent.name == "m_iconCtrlLeft").Take(3).Select(i => i.GetCardID()).ToArray();
			Assert.True(game.RunUntil(() => firstPage().SequenceEqual(new[] { 1, 2, -1 }), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/cardcollect/usercardcollectlist");
			Assert.Equal("3", GameHost.Field<exSpriteFont>(Shown<PictBookCardList>()[0], "m_maxCardText").text);
			Assert.Equal("2", GameHost.Field<exSpriteFont>(Shown<PictBookCardList>()[0], "m_getCardText").text);
		}
	}

	// A collected card's icon tapped in the picture book opens the card's page (its status view, Fire Mage).
	[Fact]
	public void PictureBookOpensACardsPage()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "pictbook");
			Assert.True(game.Tap("m_iconCtrlLeft/PictBookCardIcon(Clone)#1"));
			Assert.True(game.RunUntil(() => Shown<cardStatusView>().Length > 0, 20f));
			Assert.Equal("Fire Mage", GameHost.Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// The card capacity, raised from the card screen for a crystal: yes to its dialog, the crystal is used through the
	// server, whose user status (105 cards, 4 crystals) the player has then.
	[Fact]
	public void CardCapacityRaisedForACrystal()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "limitup");
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<PlayersStatus>.I.UserMaxCard == 105, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/item/use" && r.Data.StartsWith("{\"actionId\":\"2\""));
			Assert.Equal(4, EL_Singleton<PlayersStatus>.I.Crystal);
			Assert.True(game.Tap("Dialog(Clone)/OK"));
		}
	}

	// Water Knight (level 50 of 50) dropped on the evolve screen's base: the material its evolution asks for (Fire
	// Slime) is found in the list, yes to the evolution sends both, and the list holds the server's evolved card. Its
	// movie: a tap skips to the evolved card's name, a tap once it has waited shown ends it, and the base is empty again.
	[Fact]
	public void EvolveTakesTheBaseAndItsMaterial()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "evol");
			Assert.True(game.Drag("Card3", "EvolBase"));
			Assert.True(game.RunUntil(() => Shown<EvolCardWindow>()[0].BaseCell.CurrentInfo != null, 20f));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.Tap("DialogBasic(Clone)/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).cardID == 7, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/evolution" && r.Data == "{\"baseusercardid\":\"2\",\"usercardid\":\"4\"}");
			Assert.Equal(new long[] { 2, 5, 1 }, ListedCards(3));

			Assert.True(game.Tap("Evol_mov(Clone)"));
			Assert.True(game.RunUntil(() => Shown<CardEvolUI>().Length > 0 && GameHost.Field<SysFontText>(Shown<CardEvolUI>()[0], "text_window").Text == "Water General" + GameString.GetString("CARD_EVOL"), 20f));
			Assert.True(game.Tap("Evol_mov(Clone)"));
			Assert.True(game.RunUntil(() => Shown<CardsMov_Evol>().Length == 0 && Shown<EvolCardWindow>()[0].BaseCell.CurrentInfo == null, 20f));
		}
	}

	// The collector's bulk evolve: Water Knight (which may evolve in bulk) on the evolve screen's base, its button asks the
	// server for all that the evolution takes (Fire Slime, two Thunder Slimes, 1,500 of the collector's 5,000: enough,
	// so the dialog offers it); yes sends the materials from the material box, and the list holds the server's evolved
	// card; its movie tapped through, the base is empty again.
	[Fact]
	public void BulkEvolveTakesAllThatTheEvolutionNeeds()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "evol");
			Assert.True(game.Drag("Card3", "EvolBase"));
			Assert.True(game.Tap("BulkEvolve"));
			Assert.True(game.RunUntil(() => Shown<BulkEvolveDialog>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/list-bulk-evolve-materials" && r.Data == "{\"baseusercardid\":\"2\"}");
			Assert.Equal(GameString.GetString("CARD_BULK_EVOLVE_DLG"), GameHost.Field<SysFontText>(Shown<BulkEvolveDialog>()[0], "description").Text);
			Assert.True(game.Tap("BulkEvolveDialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).cardID == 7, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/bulk-evolve" && r.Data == "{\"baseusercardid\":\"2\",\"mtrialBoxData\":\"4|0|1,5|0|2\"}");

			Assert.True(game.Tap("Evol_mov(Clone)"));
			Assert.True(game.Tap("Evol_mov(Clone)"));
			Assert.True(game.RunUntil(() => Shown<CardsMov_Evol>().Length == 0 && Shown<EvolCardWindow>()[0].BaseCell.CurrentInfo == null, 20f));
		}
	}

	// A material's cell tapped on the evolve screen: the server's hint for that material is shown (its "@@" a new line),
	// and OK closes it.
	[Fact]
	public void EvolveHintShowsTheServersHintForTheMaterial()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "evol");
			Assert.True(game.Drag("Card3", "EvolBase"));
			Assert.True(game.Tap("EvolMaterial1"));
			Assert.True(game.RunUntil(() => Shown<CardEvolHintDialog>().Length > 0 && GameHost.Field<SysFontText>(Shown<CardEvolHintDialog>()[0], "Text").Text == "Fire Slime is found in the first area's quests.\nIts evolution waits for it.", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/get-evolve-hint" && r.Data == "{\"cardId\":\"4\"}");
			Assert.True(game.Tap("CardEvolHintDialog(Clone)/OK"));
			Assert.True(game.RunUntil(() => Shown<CardEvolHintDialog>().Length == 0, 20f));
		}
	}

	// The warehouse: the newest card (Thunder Slime) dropped on a cell and put in leaves the card list; switched to the
	// warehouse's cards (the server's: a Fire Slime), one dropped and taken out leaves the warehouse.
	[Fact]
	public void WarehouseTakesACardInAndGivesOneBack()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("window_no_header/OK"));
			Assert.True(game.Tap("warehouse"));
			Assert.True(game.Drag("Card1", "Move1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => ListedCards(3).SequenceEqual(new long[] { 4, 2, 1 }), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/cardwarehouse/deposit" && r.Data.Contains("\"usercardid\":\"5\""));

			Assert.True(game.Tap("Switch"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0) != null && ListedCards(1)[0] == 6, 20f));
			Assert.True(game.Drag("Card1", "Move1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0) == null, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/cardwarehouse/draw" && r.Data.Contains("\"usercardid\":\"6\""));
		}
	}

	// The collector's material box (its user status opens it): the newest card (Thunder Slime) dropped on a cell, yes to
	// both warnings (the card starts afresh in the box; material cards go to the box first), is put in and leaves the
	// card list.
	[Fact]
	public void MaterialBoxTakesACard()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "materialbox");
			Assert.True(game.Drag("Card1", "PutIn1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.Tap("CardInitWarningDialog(Clone)/Yes"));
			Assert.True(game.Tap("MaterialBoxAllocationWarningDialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => ListedCards(3).SequenceEqual(new long[] { 4, 2, 1 }), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/user/set-option" && r.Data == "{\"mtralBoxStatus\":\"2\"}");
			Assert.Contains(game.Server.Requests, r => r.Path == "/material-box/deposit" && r.Data == "{\"userCardId\":\"5\"}");
		}
	}

	// The material box's two warnings, each with its "never again" box ticked, yes: the next card put in (Fire Slime)
	// goes in asking neither.
	[Fact]
	public void MaterialBoxWarningsTickedNeverAgainAreNotAskedAgain()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "materialbox");
			Assert.True(game.Drag("Card1", "PutIn1"));
			Assert.True(game.Tap("Submit"));
			foreach (string dialog in new[] { "CardInitWarningDialog(Clone)", "MaterialBoxAllocationWarningDialog(Clone)" })
			{
				Assert.True(game.Tap(dialog + "/NeverAgain"));
				Assert.True(game.Tap(dialog + "/Yes"));
			}
			Assert.True(game.RunUntil(() => ListedCards(3).SequenceEqual(new long[] { 4, 2, 1 }), 20f));
			Assert.True(game.Drag("Card1", "PutIn1"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/material-box/deposit" && r.Data == "{\"userCardId\":\"4\"}"), 20f));
			Assert.Empty(Shown<CheckBoxDialog>());
		}
	}

	// The collector's card exchange: three Fire Slimes of one kind dropped on its cells, the dialog of what they may
	// bring, yes: the three are exchanged, the exchange's movie shows the card that came (tapped through once it may be
	// skipped), its result names it (Thunder Slime), and back is the exchange screen, asked for again.
	[Fact]
	public void CardExchangeGivesThreeCardsOfAKindForTheServersCard()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "exchange");
			Assert.True(game.Drag("Card1", "Give1"));
			Assert.True(game.Drag("Card2", "Give2"));
			Assert.True(game.Drag("Card3", "Give3"));
			Assert.True(game.Tap("SubmitExchange"));
			Assert.True(game.Tap("CardExchangeDialog(Clone)/Yes"));
			Assert.True(game.Tap("eact_exchange(Clone)/Screen"));
			Assert.True(game.RunUntil(() => Shown<CardExchangeResult>().Length > 0, 20f));
			Assert.Equal("Thunder Slime", GameHost.Field<SysFontText>(Shown<CardExchangeResult>()[0], "m_textName").Text);
			Assert.Contains(game.Server.Requests, r => r.Path == "/card-exchange/draw" && r.Data.Contains("\"userCardIds\":\"11,12,13\""));
			Assert.True(game.Tap("CardExchangeResult(Clone)/Back"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/card-exchange") == 2 && Shown<CardExchangeWindow>().Length > 0, 20f));
		}
	}

	// The collector's decompose: its Thunder Slime (which decomposes into a Fire Slime, for 100) dropped on the base shows
	// what it becomes; yes to the decomposition, it leaves the list and the server's Fire Slime joins it, shown in the
	// dialog of what it became.
	[Fact]
	public void DecomposeTurnsACardIntoTheServersCards()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "decompo");
			Assert.True(game.Drag("Card1", "DecompoBase"));
			DecompoCardWindow window = Shown<DecompoCardWindow>()[0];
			Assert.True(game.RunUntil(() => !GameHost.Field<System.Collections.Generic.List<DecompoEquipCardCell>>(window, "m_cells")[0].IsEmpty, 20f));
			Assert.Equal(GameString.GetString("CARD_VALUE_TOTAL") + "100", LabelText(window, "m_decompoMoneyLabel"));
			Assert.True(game.Tap("Submit"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<DecompoCompleteDialog>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/decompo" && r.Data == "{\"baseusercardid\":\"5\"}");
			Assert.Null(EL_Singleton<EditCardManager>.I.SearchCardInfoByID(5, 5));
			Assert.NotNull(EL_Singleton<EditCardManager>.I.SearchCardInfoByID(15, 4));
			Assert.True(game.Tap("DecompoCompleteDialog(Clone)/OK"));
		}
	}

	// The collector's event point shop, from its icon on the world map: the server's items (a crystal for 100 of the 300
	// medals held) listed; one exchanged (the count decided, yes to it), the server's message shown, and OK asks the
	// shop for its list again.
	[Fact]
	public void PointShopExchangesPointsForAnItem()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			Assert.True(game.Tap("PointShop"));
			Assert.True(game.RunUntil(() => Shown<EventItemShopContainer>().Length == 1, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/point-store" && r.Data == "{\"id\":\"1\"}");
			Assert.Equal("300", GameHost.Field<SysFontText>(Shown<EventItemShopController>()[0], "m_UserPoint").Text);
			Assert.True(game.Tap("Exchange"));
			Assert.True(game.Tap("Decide"));
			Assert.True(game.Tap("EventShopConfirmDialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && DialogText() == "You got a crystal.", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/point-store/purchase" && r.Data.StartsWith("{\"id\":\"1\",\"pid\":\"1\",\"num\":\"1\",\"nowPt\":\"300\""));
			Assert.True(game.Tap("window_no_header/OK"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Count(r => r.Path == "/point-store") == 2, 20f));
		}
	}

	// The picture book's reward page: the server's rewards, those not yet reached first (Water General,
	// at 3 cards), those received on their tab (a crystal at 2 cards, checked); the page closes.
	[Fact]
	public void PictureBookRewardPageShowsTheRewardsReceived()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenCardScreen(game, "pictbook");
			Func<string[]> rewards = () => Shown<PictBookRewardList>().Where(r => r.gameObject.activeInHierarchy).Select(r => GameHost.Field<SysFontText>(r, "m_rewardMainText").Text).ToArray();
			Assert.True(game.Tap("Reward"));
			Assert.True(game.RunUntil(() => rewards().SequenceEqual(new[] { "Water General" }), 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/cardcollect/usercompleterewardlist");
			Assert.True(game.Tap("Received"));
			Assert.True(game.RunUntil(() => rewards().SequenceEqual(new[] { "a Crystal" }), 20f));
			Assert.True(GameHost.Field<GameObject>(Shown<PictBookRewardList>().Single(r => r.gameObject.activeInHierarchy), "m_iconCheck").activeSelf);
			Assert.True(game.Tap("Close"));
			Assert.True(game.RunUntil(() => Shown<PictBookReward>().Length == 0, 20f));
		}
	}

	// The collector's picture book: the reward that its collection has just reached is told
	// (the server's recievedReward), and its 30 cards take two pages, turned by the arrows.
	[Fact]
	public void PictureBookTellsTheRewardReceivedAndTurnsItsPages()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "pictbook");
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && DialogText() == string.Format(GameString.GetString("COLLECT_REWARD_MESSAGE"), "a Crystal"), 20f));
			Assert.True(game.Tap("Dialog(Clone)/OK"));
			PictBookCardList list = Shown<PictBookCardList>()[0];
			Assert.True(game.Tap("NextPage"));
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(list, "m_pageText").text == "2/2", 20f));
			Assert.True(game.Tap("PrevPage"));
			Assert.True(game.RunUntil(() => GameHost.Field<exSpriteFont>(list, "m_pageText").text == "1/2", 20f));
		}
	}

	// The collector's card list: sixteen cards, a page of fifteen and one more; the arrow turns to
	// the second page (the oldest card alone) and back.
	[Fact]
	public void CardListTurnsItsPages()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("PageRight"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.SelectedInventoryPage == 1, 20f));
			Assert.Equal(21, EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(15).id);
			Assert.True(game.Tap("PageLeft"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.SelectedInventoryPage == 0, 20f));
		}
	}

	// The collector's card list of two pages: its page number opens the page dialog, whose figure
	// turned up (a touch above the drum's middle) and OK move the list to the second page, the oldest card shown.
	[Fact]
	public void CardListMovesToThePageChosenInItsPageDialog()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("Page"));
			Assert.True(game.Tap("Drum@0,60"));
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.SelectedInventoryPage == 1, 20f));
			Assert.Empty(Shown<PageChangeDialog>());
			Assert.Equal(21, GameHost.Field<EditCardInventoryPage>(Shown<EditCardInventory>().Single(), "m_currentPage").GetAllCardID().Single());
		}
	}

	// The collector's Fire Mage in its status view: its answer skill's and special skill's buttons
	// each show the skill (its name, what it does, the special skill's charge).
	[Fact]
	public void StatusViewShowsTheCardsSkills()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("Card4"));
			Assert.True(game.Tap("AnswerSkill"));
			Assert.True(game.RunUntil(() => DialogTitleAndText() == "Flame Answer|Fire cards attack 10% more.", 20f));
			Assert.True(game.Tap("DialogBasic(Clone)/OK"));
			Assert.True(game.Tap("SpecialSkill"));
			Assert.True(game.RunUntil(() => DialogTitleAndText() == "Fire Storm|" + string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), "500 fire damage to all enemies.", 3), 20f));
		}
	}

	// The header and text of the basic dialog on screen.
	static string DialogTitleAndText()
	{
		Dialog dialog = Shown<Dialog>().LastOrDefault();
		return dialog == null ? null : GameHost.Field<SysFontText>(dialog, "Header").Text + "|" + GameHost.Field<SysFontText>(dialog, "Text").Text;
	}

	// The collector's ex-awake taken off in the mix screen: Mud Crab, its Guard Up equipped, as the
	// mix's base; its status view, its ex-awakes, the one tapped and yes: the server takes it off (the card, the skill,
	// its slot and count), the base holds the card without it, and the Guard Crystal that it was joins the card list.
	[Fact]
	public void MixTakesAnExAwakeOffItsBase()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "mix");
			Assert.True(game.Drag("Card5", "Base"));
			MixCardWindow window = Shown<MixCardWindow>()[0];
			Assert.True(game.RunUntil(() => window.LeaderCell.CurrentInfo != null, 20f));
			Assert.Equal(new[] { 502 }, window.LeaderCell.CurrentInfo.exceedAwakeSkills.Select(a => a.id));
			foreach (string tap in new[] { "Card5", "ExAwake", "ExAwakeSkill", "ExAwakeDialog(Clone)/Yes" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0 && EL_Singleton<EditCardManager>.I.SearchCardInfoByID(41, 41) != null, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/detach-awake-slot" && r.Data == "{\"usercardid\":\"32\",\"awakeskillid\":\"502\",\"index\":\"0\",\"num\":\"1\"}");
			Assert.Equal(32, window.LeaderCell.CurrentInfo.id);
			Assert.Null(window.LeaderCell.CurrentInfo.exceedAwakeSkills);
		}
	}

	// The collector's Fire Mage's awake skills from its status view: the window of its two awake
	// skills (the first reached) closes with the card's view.
	[Fact]
	public void AwakeSkillsWindowClosesWithTheCard()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("Card4"));
			Assert.True(game.Tap("Awake"));
			Assert.True(game.RunUntil(() => Shown<CardAwakeItem>().Length == 2, 20f));
			Assert.True(game.Tap("CloseCard"));
			Assert.True(game.RunUntil(() => Shown<CardAwakeDialog>().Length == 0 && Shown<cardStatusView>().Length == 0, 20f));
		}
	}

	// The card list filtered by its answer skills' kinds: the sort dialog's skill filter, the kinds'
	// skills listed and closed, the first kind (attack) left out: only Fire Mage, whose answer skill raises attack, is
	// listed once the sort dialog closes.
	[Fact]
	public void CardListIsFilteredByTheAnswerSkillsKind()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			foreach (string tap in new[] { "Sort", "SkillFilter", "ASDetail", "EditCardSkillFilterList(Clone)/Close", "AS1", "Decide", "Close" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			Assert.True(game.RunUntil(() => EL_Singleton<EditCardManager>.I.GetCardInfoListFiltered().Count == 1, 20f));
			Assert.Equal(1, EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).id);
			Assert.Equal(new[] { 10002, 10003, 10004, 10005, 10006 }, EL_Singleton<EditCardManager>.I.GetSeletedFilterASSkillCategorys());
		}
	}

	// The warehouse's capacity raised from the card screen for a crystal: yes to its dialog, the crystal is used
	// through the server (its item of the warehouse), and the server's answer is told.
	[Fact]
	public void WarehouseCapacityRaisedForACrystal()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("window_no_header/OK"));
			Assert.True(game.Tap("limithouseup"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/item/use"), 20f));
			Assert.StartsWith("{\"actionId\":\"5\"", game.Server.Requests.Single(r => r.Path == "/item/use").Data);
			Assert.True(game.Tap("Dialog(Clone)/OK"));
		}
	}

	// The collector's card exchange: a Fire Slime on its cell, its targets asked of the server and shown in the
	// exchange's dialog (Thunder Slime), which only shows them (OK).
	[Fact]
	public void CardExchangeShowsWhatACardMayBring()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenCardScreen(game, "exchange");
			Assert.True(game.Drag("Card1", "Give1"));
			Assert.True(game.Tap("Targets"));
			Assert.True(game.RunUntil(() => Shown<CardExchangeDialog>().Length > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/card-exchange/items" && r.Data.Contains("\"userCardId\":\"11\""));
			Assert.Equal(new[] { "Thunder Slime" }, Shown<CardExchangeDialogDestCell>().Select(c => GameHost.Field<CardData>(c, "m_cardData")).Where(c => c != null).Select(c => c.name));
			Assert.True(game.Tap("CardExchangeDialog(Clone)/OK"));
			Assert.True(game.RunUntil(() => Shown<CardExchangeDialog>().Length == 0, 20f));
		}
	}

	// The card's full view from its status view: the card's picture tapped stands the character on
	// its magic circle, the stand lowered and its mana and skills' plates shrunk away; tapped again, the card comes back
	// and the plates with it.
	static void FullViewShowsAndGoesBack(GameHost game)
	{
		Assert.True(game.RunUntil(() => Shown<cardStatusView>().Length > 0 && GameHost.Field<bool>(Shown<cardStatusView>()[0], "IsCardOn"), 20f));
		cardStatusView view = Shown<cardStatusView>()[0];
		Transform plusStatus = view.DaizaSet.transform.Find("PlusStatus");
		Assert.True(game.Tap("CardImage"));
		Assert.True(game.RunUntil(() => GameHost.Field<bool>(view, "IsCharaInit") && GameHost.Field<bool>(view, "IsMahoujin") && plusStatus.localScale == Vector3.zero, 20f));
		Assert.True(game.Tap("CardImage"));
		Assert.True(game.RunUntil(() => !GameHost.Field<bool>(view, "IsMahoujin") && GameHost.Field<bool>(view, "IsCardOn") && plusStatus.localScale == Vector3.one, 20f));
	}

	// A card of the card list (Fire Mage) in its full view, and back to its card.
	[Fact]
	public void CardListsCardShowsItsFullView()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("Card4"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Fire Mage", GameHost.Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// A card of the 10-draw's result (its last icon, Water General) in its full view, and back to its card.
	[Fact]
	public void TenDrawsCardShowsItsFullView()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("Draw10"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.Tap("Screen", 30f));
			Assert.True(game.RunUntil(() => Shown<GachaResultIcon>().Length == 10, 20f));
			Assert.True(game.Tap("Icon"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Water General", GameHost.Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// A card's page of the picture book (Fire Mage) in its full view, and back to its card.
	[Fact]
	public void PictureBooksCardShowsItsFullView()
	{
		using (GameHost game = GameHost.StartAtWorld())
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("pictbook"));
			Assert.True(game.Tap("m_iconCtrlLeft/PictBookCardIcon(Clone)#1"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Fire Mage", GameHost.Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// The collector's clear decks shown all: the dialog lists its favourite clear deck (by Sage, of
	// "The Red Slime", tagged with no death); picked, the dialog goes and the pick is kept; shown again, it closes.
	[Fact]
	public void ClearDecksAreShownAllAndOneIsPicked()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.Tap("ShowAll"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckItem>().Length == 1, 20f));
			ClearDeckItem item = Shown<ClearDeckItem>()[0];
			Assert.Equal("Sage", GameHost.Field<SysFontText>(item, "m_userName").Text);
			Assert.Equal("The Red Slime", GameHost.Field<SysFontText>(item, "m_questName").Text);
			exSprite tag = GameHost.Field<exSprite>(Shown<ClearDeckTagIcon>().Single(), "m_iconSprite");
			Assert.Equal(ClearDeckData.ICON_SPRITE_NAME[(int)ClearDeckData.TAG_TYPE.NO_DEATH], tag.atlas.elements[tag.index].name);
			Assert.True(game.Tap("Select"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
			Assert.Equal(31, EL_Singleton<PlayersStatus>.I.GetSavedClearDeckFavoriteSelectID());
			Assert.True(game.Tap("ShowAll"));
			Assert.True(game.Tap("ClearDeckDialog(Clone)/Close"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
		}
	}

	// The collector's quest list (its status opens the clear decks): the menu's ClearDeck shows the quest's clear-deck
	// button, which asks the server for the quest's clear decks (those of an area's quest, qt 0) and shows them (by Sage,
	// a favourite) in the quest list's place; its favourite taken back is sent at the close, the quest list is back and
	// its quest starts as usual, to its battle.
	[Fact]
	public void QuestListClearDeckIsShownAndLeftAndTheQuestStarts()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			Assert.True(game.Tap("Area"));
			Assert.True(game.Tap("Stage"));
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.Tap("QuestClearDeck"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckItem>().Length == 1, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/clear-deck/get-list" && r.Data == "{\"qt\":\"0\",\"qi\":\"1001\"}");
			Assert.Equal("Sage", GameHost.Field<SysFontText>(Shown<ClearDeckItem>()[0], "m_userName").Text);
			Assert.Equal("Quest 1", GameHost.Field<SysFontText>(Shown<ClearDeckDialog>()[0], "m_headerText").Text);
			QuestScroll quests = EL_Singleton<StageManager>.I.questScroll;
			Assert.False(quests.gameObject.activeSelf);
			Assert.True(game.Tap("Favorite"));
			Assert.True(game.Tap("ClearDeckDialog(Clone)/Close"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/clear-deck/favorite" && r.Data == "{\"rm\":\"31\"}");
			Assert.True(quests.gameObject.activeSelf);
			foreach (string tap in new[] { "QuestItem", "Helper", "Yes" })
			{
				Assert.True(game.Tap(tap), tap);
			}
			QuestWay.GenreSelect(game);
		}
	}

	// The collector's quest list's clear deck, its favourite taken back and given again before the close: nothing has
	// changed, so nothing is sent at the close (not an add and a remove of the same deck).
	[Fact]
	public void QuestListClearDeckFavoriteTakenBackAndGivenAgainSendsNothing()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			Assert.True(game.Tap("Area"));
			Assert.True(game.Tap("Stage"));
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.Tap("QuestClearDeck"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckItem>().Length == 1, 20f));
			Assert.True(game.Tap("Favorite"));
			Assert.True(game.Tap("Favorite"));
			Assert.True(game.Tap("ClearDeckDialog(Clone)/Close"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
			Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/clear-deck/favorite");
		}
	}

	// The collector's material box sorted: the sell screen's card list switched to the material
	// box, its sort's dialog; the experience cards' category chosen and OK asks the server for them.
	[Fact]
	public void MaterialBoxIsSortedByCategory()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("sell"));
			Assert.True(game.Tap("MaterialBoxCards"));
			Assert.True(game.Tap("Sort"));
			Assert.True(game.RunUntil(() => Shown<MaterialBoxSortDialog>().Length > 0, 20f));
			Assert.True(game.Tap("Category2"));
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => Shown<MaterialBoxSortDialog>().Length == 0 && game.Server.Requests.Any(r => r.Path == "/material-box/list" && r.Data.Contains("\"category1\":\"2\"")), 20f));
			Assert.Equal((int)MaterialBoxDefine.Category.Exp, EL_Singleton<PlayersStatus>.I.MaterialBoxFilterCategoryID);
		}
	}

	// The collector's material box filtered by its evolve materials: the sort's evolve category opens
	// the filter over the sort, all switched off and one kind picked; its OK goes back to the sort, whose OK asks the
	// server for that kind, and the box lists the server's Roche.
	[Fact]
	public void MaterialBoxIsFilteredByEvolveMaterial()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("sell"));
			Assert.True(game.Tap("MaterialBoxCards"));
			Assert.True(game.Tap("Sort"));
			Assert.True(game.Tap("Category3"));
			Assert.True(game.RunUntil(() => Shown<MaterialBoxFilterDialog>().Length > 0, 20f));
			Assert.True(game.Tap("OnOff"));
			Assert.True(game.Tap("Filter1"));
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => Shown<MaterialBoxFilterDialog>().Length == 0, 20f));
			Assert.Equal(new[] { (int)MaterialBoxDefine.EvolType.Roche }, Shown<MaterialBoxSortDialog>().Single().GetNowFilterEvolTypeList());
			Assert.True(game.Tap("OK"));
			Assert.True(game.RunUntil(() => Shown<MaterialBoxSortDialog>().Length == 0 && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0) != null && EL_Singleton<EditCardManager>.I.GetCardInfoFiltered(0).name == "Roche", 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/material-box/list" && r.Data.Contains("\"category1\":\"3\"") && r.Data.Contains("\"cardType\":\"1\""));
			Assert.Equal("1", EL_Singleton<PlayersStatus>.I.MaterialBoxFilterEvolType);
		}
	}

	// The collector's decks by name, from the deck's name: the first deck renamed through the
	// keyboard, its name kept.
	[Fact]
	public void DeckIsRenamedFromTheDeckList()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("DeckName#1"));
			Assert.True(game.RunUntil(() => Shown<EditDeckNameItem>().Length == 2, 20f));
			// the text typed into the keyboard that the rename opens
			Player.Tap("EditButton#1");
			Player.Type("Fire Deck");
			Player.Tap("DecideName");
			Assert.True(game.RunUntil(() => Player.StepsLeft == 0, 60f), Player.NextStep);
			Assert.Equal("Fire Deck", CurrentDeck().DeckName);
			Assert.Equal("Fire Deck", PlayerPrefs.GetString("Deck0"));
		}
	}

	// The collector's decks by name: the first deck edited and not saved, the second deck's rename asks
	// first whether to leave the edit, and opens no name field onto the first deck's name.
	[Fact]
	public void RenameOfAnotherDeckWhileEditedAsksFirst()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.Tap("AutoSet"));
			Assert.True(game.RunUntil(() => CurrentDeck().IsEdit(), 20f));
			Assert.True(game.Tap("DeckName#1"));
			Assert.True(game.Tap("EditButton#2"));
			Assert.True(game.RunUntil(() => Shown<Dialog>().Length > 0, 20f));
			Assert.Equal(GameString.GetString("CARD_DECK_CHANGE_WARNING_DIALOG_BODY"), DialogText());
			Assert.False(GameHost.Field<GameObject>(Shown<EditDeckWindow>()[0], "m_TextField").activeSelf);
			Assert.Equal(0, CurrentDeck().No);
		}
	}

	// The collector's decks by name: the second deck's jump goes to it, and the list goes.
	[Fact]
	public void DeckListGoesToTheDeckPicked()
	{
		using (GameHost game = GameHost.StartAtWorld(null, "collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("DeckName#1"));
			Assert.True(game.Tap("JumpButton#2"));
			Assert.True(game.RunUntil(() => CurrentDeck().No == 1 && !GameHost.Field<GameObject>(Shown<EditDeckWindow>()[0], "m_deckNameEditor").activeSelf, 20f));
		}
	}

	// A large card icon's sub frame is its sub attribute's: a dark card's the dark frame, a light legend's the light
	// legend frame.
	[Fact]
	public void LargeSubFrameIsItsSubAttributes()
	{
		Assert.Equal("mid_frame_sub_dark", Utils.GetLargeSubFrameName(Consts.DARK));
		Assert.Equal("mid_frame_sub_light_L", Utils.GetLargeSubFrameName(Consts.LIGHT, Consts.RARITY_LEGEND));
	}
}
