// Tests of the card and gacha screens (issue 31): each reached from the start through the Player's taps, its prefab's
// content taken by the program's own code, its data asked of the server stand-in.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardTests2
{
	static GameHost StartAtWorld(string account = null)
	{
		GameHost game = new GameHost(null, account);
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
		return game;
	}

	static T[] Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	// A private field of a screen's script, as it holds it now.
	static T Field<T>(object script, string name)
	{
		return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(script);
	}

	// The deck screen, from the card screen's deck button, once its window holds the deck and the card list.
	static void OpenDeck(GameHost game)
	{
		Assert.True(game.Tap("Card"));
		Assert.True(game.Tap("deck"));
		Assert.True(game.RunUntil(() => Shown<EditCardCommonUI>().Length > 0 && !EL_Singleton<FaderManager>.I.isFading(FaderManager.TYPE.MASTER), 20f));
	}

	// The deck on screen (the window's current container).
	static EditDeckContainer CurrentDeck()
	{
		return (EditDeckContainer)Field<EditDeckContainerBase>(Shown<EditDeckWindow>()[0], "m_currentDeckContainer");
	}

	// The card's full view from its status view (issue 31 item 6): the card's picture tapped stands the character on
	// its magic circle, the stand lowered and its mana and skills' plates shrunk away; tapped again, the card comes back
	// and the plates with it.
	static void FullViewShowsAndGoesBack(GameHost game)
	{
		Assert.True(game.RunUntil(() => Shown<cardStatusView>().Length > 0 && Field<bool>(Shown<cardStatusView>()[0], "IsCardOn"), 20f));
		cardStatusView view = Shown<cardStatusView>()[0];
		Transform plusStatus = view.DaizaSet.transform.Find("PlusStatus");
		Assert.True(game.Tap("CardImage"));
		Assert.True(game.RunUntil(() => Field<bool>(view, "IsCharaInit") && Field<bool>(view, "IsMahoujin") && plusStatus.localScale == Vector3.zero, 20f));
		Assert.True(game.Tap("CardImage"));
		Assert.True(game.RunUntil(() => !Field<bool>(view, "IsMahoujin") && Field<bool>(view, "IsCardOn") && plusStatus.localScale == Vector3.one, 20f));
	}

	// A card of the card list (Fire Mage) in its full view, and back to its card.
	[Fact]
	public void CardListsCardShowsItsFullView()
	{
		using (GameHost game = StartAtWorld())
		{
			OpenDeck(game);
			Assert.True(game.Tap("Card4"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Fire Mage", Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// A card of the 10-draw's result (its last icon, Water General) in its full view, and back to its card.
	[Fact]
	public void TenDrawsCardShowsItsFullView()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Gacha"));
			Assert.True(game.Tap("Draw10"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.Tap("Screen", 30f));
			Assert.True(game.RunUntil(() => Shown<GachaResultIcon>().Length == 10, 20f));
			Assert.True(game.Tap("Icon"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Water General", Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// A card's page of the picture book (Fire Mage) in its full view, and back to its card.
	[Fact]
	public void PictureBooksCardShowsItsFullView()
	{
		using (GameHost game = StartAtWorld())
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("pictbook"));
			Assert.True(game.Tap("m_iconCtrlLeft/PictBookCardIcon(Clone)#1"));
			FullViewShowsAndGoesBack(game);
			Assert.Equal("Fire Mage", Field<SysFontText>(Shown<cardStatusView>()[0], "text_Name").Text);
		}
	}

	// The collector's clear decks shown all (issue 31 item 7): the dialog lists its favourite clear deck (by Sage, of
	// "The Red Slime", tagged with no death); picked, the dialog goes and the pick is kept; shown again, it closes.
	[Fact]
	public void ClearDecksAreShownAllAndOneIsPicked()
	{
		using (GameHost game = StartAtWorld("collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("ClearDeck"));
			Assert.True(game.Tap("ShowAll"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckItem>().Length == 1, 20f));
			ClearDeckItem item = Shown<ClearDeckItem>()[0];
			Assert.Equal("Sage", Field<SysFontText>(item, "m_userName").Text);
			Assert.Equal("The Red Slime", Field<SysFontText>(item, "m_questName").Text);
			exSprite tag = Field<exSprite>(Shown<ClearDeckTagIcon>().Single(), "m_iconSprite");
			Assert.Equal(ClearDeckData.ICON_SPRITE_NAME[(int)ClearDeckData.TAG_TYPE.NO_DEATH], tag.atlas.elements[tag.index].name);
			Assert.True(game.Tap("Select"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
			Assert.Equal(31, EL_Singleton<PlayersStatus>.I.GetSavedClearDeckFavoriteSelectID());
			Assert.True(game.Tap("ShowAll"));
			Assert.True(game.Tap("ClearDeckDialog(Clone)/Close"));
			Assert.True(game.RunUntil(() => Shown<ClearDeckDialog>().Length == 0, 20f));
		}
	}

	// The collector's material box sorted (issue 31 item 11): the sell screen's card list switched to the material
	// box, its sort's dialog; the experience cards' category chosen and OK asks the server for them.
	[Fact]
	public void MaterialBoxIsSortedByCategory()
	{
		using (GameHost game = StartAtWorld("collector"))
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

	// The collector's decks by name (issue 31 item 11), from the deck's name: the first deck renamed through the
	// keyboard, its name kept.
	[Fact]
	public void DeckIsRenamedFromTheDeckList()
	{
		using (GameHost game = StartAtWorld("collector"))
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

	// The collector's decks by name (issue 31 item 11): the second deck's jump goes to it, and the list goes.
	[Fact]
	public void DeckListGoesToTheDeckPicked()
	{
		using (GameHost game = StartAtWorld("collector"))
		{
			OpenDeck(game);
			Assert.True(game.Tap("DeckName#1"));
			Assert.True(game.Tap("JumpButton#2"));
			Assert.True(game.RunUntil(() => CurrentDeck().No == 1 && !Field<GameObject>(Shown<EditDeckWindow>()[0], "m_deckNameEditor").activeSelf, 20f));
		}
	}
}
