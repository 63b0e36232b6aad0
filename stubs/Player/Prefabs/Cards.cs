// Stands in for the host: what the prefabs of the card and gacha screens hold that the code reads (see Content.cs).
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddCards()
	{
		AddGacha();
		AddCardHub();
		AddCardEdit();
		AddDeck();
		AddStatusView();
		AddStatusViewParts();
		AddSell();
		AddMix();
		AddPictBook();
		AddEvol();
		AddMovies();
		AddWarehouse();
		AddMaterialBox();
		AddQuestCheckBoxDialogs();
		AddExchange();
		AddDecompo();
		AddPointShop();
		AddQuestListClearDeck();
		AddPageNumbers();
		AddExAwakeSupporterEquip();
		AddMixAfterEvol();
		AddReplaceCardTexture();
		AddDeckList();
	}

	// The deck's ex-awake supporter tab (the status's exAwakeSupporterUI): its container of five cells, each holding a
	// material box's ex-awake (ex2D's pull button, its collider), a tap on one opens the ex-awake's window over the deck:
	// its card's icon (a tap shows the card), the unequip button (shown as the window's Setup says), OK, and the board
	// around the window (a tap there hides it); the ex-awake's item in it.
	static void AddExAwakeSupporterEquip()
	{
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeSupporterEquipContainer", prefab =>
		{
			EditDeckExAwakeSupporterEquipContainer container = prefab.AddComponent<EditDeckExAwakeSupporterEquipContainer>();
			container.m_cells = new System.Collections.Generic.List<EditDeckCellBase>();
			for (int i = 0; i < 5; i++)
			{
				EditDeckExAwakeSupporterEquipCell cell = CardCell<EditDeckExAwakeSupporterEquipCell>(prefab, "Supporter" + (i + 1));
				cell.transform.localPosition = new Vector3(-200f + 100f * i, 0f, 0f);
				Set(cell, "m_button", cell.GetComponent<EX2D_Swipe>());
				Set(cell, "m_buttonCollider", cell.GetComponent<BoxCollider>());
				container.m_cells.Add(cell);
			}
		});
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/DirectExAwakeDescriptionDialog", prefab =>
		{
			DirectExAwakeDescriptionDialog dialog = prefab.AddComponent<DirectExAwakeDescriptionDialog>();
			GameObject window = Get<GameObject>(dialog, "window");
			Button(dialog, "m_buttonOK", "OK", "OnOKButtonPressed", 0, window);
			Button(dialog, "m_cardIconButton", "CardIcon", "OnCardIconPress", 0, window);
			Button(dialog, "m_unEquipButton", "UnEquip", "OnUnEquipPress", 0, window);
			Transform board = Get<Transform>(dialog, "coll");
			board.name = "Outside";
			board.gameObject.AddComponent<BoxCollider>();
			Button(prefab, "Outside", prefab, "OnHideWindow");
		});
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/DirectExAwakeDescriptionItem", prefab => prefab.AddComponent<DirectExAwakeDescriptionItem>());
	}

	// The lists' page numbers, each a button that opens the page dialog (its content OutGame.cs's): the card list's (its
	// page count's label under it) and the picture books' (their page's text; the event's picture book's in Events.cs).
	static void AddPageNumbers()
	{
		Host.AddToPrefab("Prefabs/EditCard/Common/EditCardInventory", prefab =>
		{
			EditCardInventory inventory = prefab.GetComponent<EditCardInventory>();
			Get<exSpriteFont>(inventory, "m_pageCountLabel").transform.parent = Button(inventory, "m_pageController", "Page", "OnSetPageMove").transform;
		});
		foreach (string path in new[] { "Prefabs/PictBook/PictBookCardList", "Prefabs/PictBook/NewPictBookCardList" })
		{
			Host.AddToPrefab(path, prefab => SpriteButton(prefab.GetComponent<IPictBookScene>(), "m_pageText", "Page", "OnPressedChange"));
		}
	}

	// The quest list's clear decks: the menu's button that shows or hides the quests' clear-deck buttons (its text and
	// check mark), a quest's clear-deck button, and the item of the quest's clear decks that the dialog lists (its cards,
	// cost and tags, the favourite button).
	static void AddQuestListClearDeck()
	{
		// the quest list's window, which holds its menu and the clear decks' dialog, stands beside the quest list, which
		// the dialog hides while it is open (QuestScroll.SetActiveQuestListMenu)
		Host.AddToPrefab("Prefabs/Stage/Stage", prefab =>
		{
			StageManager stage = prefab.transform.Find("StageManager").GetComponent<StageManager>();
			Get<GameObject>(stage.questScroll, "m_WindowObj").transform.parent = stage.transform;
		});
		Host.AddPrefab("Prefabs/ClearDeck/QuestListClearDeckController", prefab =>
		{
			QuestListClearDeckController controller = prefab.AddComponent<QuestListClearDeckController>();
			GameObject show = Button(controller, "m_showButton", "ClearDeck", "OnPressShow").gameObject;
			Get<GameObject>(controller, "m_textImageObject").transform.parent = show.transform;
			Get<GameObject>(controller, "m_checkIconImageObject").transform.parent = show.transform;
		});
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckButton", prefab => Button(prefab, "QuestClearDeck", prefab.AddComponent<ClearDeckButton>().gameObject, "OnPressedButton"));
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckItem", prefab => Button(ClearDeckListItem(prefab), "m_favoriteButton", "Favorite", "OnPressButton").gameObject.AddComponent<exSprite>());
	}

	// The event point shop: its icon on the world map, the shop (its list of the server's items, the point it holds).
	static void AddPointShop()
	{
		Host.AddPrefab("Prefabs/World/WorldItemShopIcon", prefab =>
		{
			WorldItemShopIconController icon = prefab.AddComponent<WorldItemShopIconController>();
			Set(icon, "m_buttonCtrl", Child(prefab, "PointShop").AddComponent<SimpleColliderController>());
		});
		Host.AddPrefab("Prefabs/Event/Common/EventItemShop", prefab =>
		{
			EventItemShopController shop = prefab.AddComponent<EventItemShopController>();
			prefab.AddComponent<EventItemShopManager>();
			Button(shop, "m_ClosedButton", "Close", "OnPressedCloseButton");
			Button(shop, "m_helpButton", "Help", "OnPressedHelp");
			EventItemShopScrollView scroll = Child(prefab, "m_EventItemShopScrollview").AddComponent<EventItemShopScrollView>();
			Set(scroll, "m_touchCollision", scroll.gameObject.AddComponent<TouchCollision>());
			Set(scroll, "m_scrollBar", Child(scroll.gameObject, "m_scrollBar").AddComponent<ScrollBarCtrl>());
			Set(shop, "m_EventItemShopScrollview", scroll);
		});
		// an item of the list: its icon, its name, price and stock, the button that exchanges the points for it
		Host.AddPrefab("Prefabs/Event/Common/EventItemShopContainer", prefab =>
		{
			EventItemShopContainer item = prefab.AddComponent<EventItemShopContainer>();
			Button(item, "m_PurchaseButton", "Exchange", "OnPressedPurchase");
			Button(item, "m_IconRoot", "ItemIcon", "OnPressedIcon");
		});
		Host.AddPrefab("Prefabs/Event/Common/EventItemIcon", prefab => prefab.AddComponent<EventItemIcon>());
		Host.AddPrefab("Prefabs/Event/Common/EventShopConfirmDialog", prefab =>
		{
			EventShopConfirmDialog dialog = prefab.AddComponent<EventShopConfirmDialog>();
			Button(dialog, "m_YesButton", "Yes", "OnYesButtonPressed");
			Button(dialog, "m_NoButton", "No", "OnNoButtonPressed");
		});
		// how many to exchange: the slide bar (one more, one fewer), decide or cancel
		Host.AddPrefab("Prefabs/Event/Common/EventItemCountSelectDialog", prefab =>
		{
			EventItemCountSelectDialog dialog = prefab.AddComponent<EventItemCountSelectDialog>();
			SlideBar(dialog);
			Button(prefab, "Decide", prefab, "OnPressedDecide");
			Button(prefab, "Cancel", prefab, "OnPressedCancel");
		});
	}

	// A count's slide bar (m_SlideBar): one more, one fewer.
	static void SlideBar(Component dialog)
	{
		GameObject bar = Child(dialog.gameObject, "m_SlideBar");
		Set(dialog, "m_SlideBar", bar.AddComponent<CustomSlideBar>());
		Button(bar, "Plus", bar, "OnPressPlus");
		Button(bar, "Minus", bar, "OnPressMinus");
	}

	// Decompose: the card to decompose and the cells of what it becomes, the money; the dialog of what it became (a
	// place for each card's icon, OK).
	static void AddDecompo()
	{
		Host.AddPrefab("Prefabs/EditCard/Decompo/DecompoCardWindow", prefab =>
		{
			DecompoCardWindow window = prefab.AddComponent<DecompoCardWindow>();
			Set(window, "m_baseCell", CardCell<DecompoCardCell>(prefab, "DecompoBase"));
			Set(window, "m_cells", CardCells<DecompoEquipCardCell>(prefab, "Decomposed", 3));
			Label<EffectableLabel, exSpriteFont>(window, "m_moneyLabel");
			Label<EffectableLabel, exSpriteFont>(window, "m_decompoMoneyLabel");
			Set(window, "m_materialFieldCover", Child(prefab, "m_materialFieldCover").AddComponent<MaterialFieldCover>());
		});
		Host.AddPrefab("Prefabs/EditCard/Decompo/DecompoCompleteDialog", prefab =>
		{
			DecompoCompleteDialog dialog = prefab.AddComponent<DecompoCompleteDialog>();
			Button(dialog, "m_buttonOK", "OK", "OnOKButtonPressed");
			Set(dialog, "m_dummyItems", new[] { Child(prefab, "Item1"), Child(prefab, "Item2"), Child(prefab, "Item3") });
		});
	}

	// The card exchange: the cells of the cards to give (three of one kind), the list of what they may bring, its help
	// (shown where the server's list names its page); its dialog
	// (the cards given, a page of the cards that may come, yes or no); the movie of the exchange (an asset: the card's
	// parts, its screen); the card that came, and the way back.
	static void AddExchange()
	{
		Host.AddPrefab("Prefabs/EditCard/CardExchange/CardExchangeWindow", prefab =>
		{
			CardExchangeWindow window = prefab.AddComponent<CardExchangeWindow>();
			Set(window, "m_cells", CardCells<CardExchangeCell>(prefab, "Give", 3));
			Button(window, "m_exchangeTargetButton", "Targets", "OnPressedTargetButton");
			Button(window, "m_helpButton", "Help", "OnPressedHelpButton");
		});
		Host.AddPrefab("Prefabs/EditCard/CardExchange/CardExchangeDialog", prefab =>
		{
			CardExchangeDialog dialog = prefab.AddComponent<CardExchangeDialog>();
			Button(dialog, "m_buttonYes", "Yes", "OnYesButtonPressed");
			Button(dialog, "m_buttonNo", "No", "OnNoButtonPressed");
			Button(dialog, "m_buttonOK", "OK", "OnOKButtonPressed");
			Set(dialog, "m_sourceCells", CardCells<CardExchangeDialogSourceCell>(prefab, "Given", 3).ToArray());
		});
		Host.AddPrefab("Prefabs/EditCard/CardExchange/CardExchangeDialogPage", prefab =>
		{
			CardExchangeDialogDestCell[] cells = new CardExchangeDialogDestCell[CardExchangeDialogPage.CELL_MAX];
			for (int i = 0; i < cells.Length; i++) cells[i] = Child(prefab, "Target" + (i + 1)).AddComponent<CardExchangeDialogDestCell>();
			Set(prefab.AddComponent<CardExchangeDialogPage>(), "m_cells", cells);
		});
		Host.AddPrefab("eact_exchange", prefab =>
		{
			Child(prefab, "polySurface6").AddComponent<MeshRenderer>();
			Child(prefab, "chara1").AddComponent<MeshRenderer>();
			Button(prefab, "Screen", prefab, "OnPressedButton");
		});
		Host.AddPrefab("Prefabs/EditCard/CardExchange/CardExchangeResult", prefab =>
		{
			CardExchangeResult result = prefab.AddComponent<CardExchangeResult>();
			Button(result, "m_buttonAnswerSkill", "AnswerSkill", "OnPressedAnswerSkill");
			Button(result, "m_buttonSpecialSkill", "SpecialSkill", "OnPressedSpecialSkill");
			Button(prefab, "Back", prefab, "OnBackButton");
		});
	}

	// The material box: the cells that take the cards to put in, and the warnings asked before (yes or no, never again).
	static void AddMaterialBox()
	{
		Host.AddPrefab("Prefabs/EditCard/MaterialBox/MaterialBoxWindow", prefab =>
		{
			MaterialBoxWindow window = prefab.AddComponent<MaterialBoxWindow>();
			Set(window, "m_cells", CardCells<MaterialBoxCardCell>(prefab, "PutIn", 10));
			Set(window, "m_materialFieldCover", Child(prefab, "m_materialFieldCover").AddComponent<MaterialFieldCover>());
		});
		// the material box's sort (the inventory's sort while it shows the material box): a button a category (its ButtonID
		// the category), a kind of sort, an attribute, ascending or descending, each lit by its sprite while chosen; OK, back
		Host.AddPrefab("Prefabs/EditCard/MaterialBox/MaterialBoxSortResizableDialog", prefab =>
		{
			MaterialBoxSortDialog dialog = prefab.AddComponent<MaterialBoxSortDialog>();
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new[] { new exAtlas.Element { name = "4_btn_card_ok" }, new exAtlas.Element { name = "2_btn_sort" } };
			System.Collections.Generic.List<MaterialBoxDefine.Category> categories = new System.Collections.Generic.List<MaterialBoxDefine.Category>();
			for (int i = 0; i < (int)MaterialBoxDefine.CategoryButtonIndex.Max; i++) categories.Add(MaterialBoxDefine.GetCategory((MaterialBoxDefine.CategoryButtonIndex)i));
			exSprite[] categoryButtons = SortButtons(prefab, "Category", categories, "OnPressCategory", atlas);
			Set(dialog, "m_spriteCategoryButtonList", categoryButtons);
			Set(dialog, "m_categoryButtonList", System.Array.ConvertAll(categoryButtons, sprite => sprite.gameObject));
			Set(dialog, "m_spriteSortButtonList", SortButtons(prefab, "Sort", System.Enum.GetValues(typeof(MaterialBoxDefine.Sort)), "OnPressSortType", atlas));
			Set(dialog, "m_spriteAttrButtonList", SortButtons(prefab, "Attr", System.Enum.GetValues(typeof(MaterialBoxDefine.SortAttrButtonIndex)), "OnPressAttr", atlas));
			exSprite[] order = SortButtons(prefab, "Order", new[] { 0, 1 }, "OnSortOrder", atlas);
			order[0].name = "Ascending";
			order[1].name = "Descending";
			Set(dialog, "m_spriteAscOrder", order[0]);
			Set(dialog, "m_spriteDecOrder", order[1]);
			Button(dialog, "m_btnOK", "OK", "OnOkButtonPressed");
			Button(dialog, "m_btnBack", "Back", "OnBackButtonPressed");
		});
		// the evolve materials' filter (the sort's evolve category opens it over the sort): a button a kind of material in
		// the order of MaterialBoxDefine.EvolButtonIndex (its ButtonID the kind), each lit by its sprite while picked; all
		// on or off (its sprite and its label's); OK, back
		Host.AddPrefab("Prefabs/EditCard/MaterialBox/MaterialBoxFilterResizableDialog", prefab =>
		{
			MaterialBoxFilterDialog dialog = prefab.AddComponent<MaterialBoxFilterDialog>();
			exAtlas atlas = FilterAtlas();
			System.Collections.Generic.List<MaterialBoxDefine.EvolType> kinds = new System.Collections.Generic.List<MaterialBoxDefine.EvolType>();
			for (int i = 0; i < (int)MaterialBoxDefine.EvolButtonIndex.Max; i++) kinds.Add(MaterialBoxDefine.GetEvolType((MaterialBoxDefine.EvolButtonIndex)i));
			exSprite[] filterButtons = SkillKindButtons(prefab, "Filter", kinds, "OnClickFilterButton", atlas);
			Set(dialog, "m_spriteMaterialButtonList", filterButtons);
			Set(dialog, "m_filterButtonList", System.Array.ConvertAll(filterButtons, sprite => sprite.gameObject));
			exSprite onOff = Button(prefab, "OnOff", prefab, "OnClickOnOffButton").gameObject.AddComponent<exSprite>();
			onOff.SetSprite(atlas, 0);
			Set(dialog, "m_spriteOnOffButton", onOff);
			exSprite onOffLabel = Child(onOff.gameObject, "m_spriteOnOffLabel").AddComponent<exSprite>();
			onOffLabel.SetSprite(atlas, 0);
			Set(dialog, "m_spriteOnOffLabel", onOffLabel);
			Button(dialog, "m_btnOK", "OK", "OnOkButtonPressed");
			Button(dialog, "m_btnBack", "Back", "OnBackButtonPressed");
		});
		foreach (string path in new[] { "CardInitWarningDialog", "MaterialBoxAllocationWarningDialog" })
		{
			Host.AddPrefab("Prefabs/EditCard/MaterialBox/" + path, CheckBoxDialog);
		}
	}

	// The warnings with a "never again" box that a quest's start asks: the quest takes no easy quiz (while the options
	// have it on); the deck is over its cost (while the status lowers an over-cost deck's strength), its text the quest's.
	static void AddQuestCheckBoxDialogs()
	{
		Host.AddPrefab("Prefabs/System/Dialog/QuizEasyModeDisabledDialog", CheckBoxDialog);
		Host.AddPrefab("Prefabs/System/Dialog/CostOverEntryWarningDialog", CheckBoxDialog);
	}

	// A warning with its "never again" box (CheckBoxDialog): yes, no, and the box, whose mark shows while it is ticked.
	static void CheckBoxDialog(GameObject prefab)
	{
		CheckBoxDialog dialog = prefab.AddComponent<CheckBoxDialog>();
		Button(dialog, "buttonYes", "Yes", "OnPressedYES");
		Button(dialog, "buttonNo", "No", "OnPressedNO");
		GameObject box = Button(prefab, "NeverAgain", prefab, "OnPressedCheckBox").gameObject;
		GameObject mark = Get<GameObject>(dialog, "checkedIcon");
		mark.transform.parent = box.transform;
		mark.SetActive(false);
	}

	// The warehouse: the cells that take the cards to move, the count of the warehouse's cards, the button that switches
	// between the cards in hand (to put in) and the warehouse's (to take out).
	static void AddWarehouse()
	{
		Host.AddPrefab("Prefabs/EditCard/Warehouse/WarehouseWindow", prefab =>
		{
			WarehouseWindow window = prefab.AddComponent<WarehouseWindow>();
			Set(window, "m_cells", CardCells<WarehouseCardCell>(prefab, "Move", 10));
			Label<EffectableLabel, exSpriteFont>(window, "m_warehouseCountLabel");
			Button(prefab, "Switch", prefab, "OnPressChangeButton");
		});
	}

	// The mix's and the evolution's movies: each plays its clip (the project has none: a second of nothing) whose event
	// at its end brings up the result (the mix's level and parameters, the evolved card's name); a tap on the movie
	// skips it, a tap once the result has waited shown ends it.
	static void AddMovies()
	{
		Host.AddPrefab("Prefabs/Card/_Hoshi/Gousei_mov", prefab =>
		{
			prefab.AddComponent<CardsMov_Gousei>();
			Movie(prefab, prefab.AddComponent<CardsMovEventControll>(), "On3DGUI");
		});
		// the mix's result: the level's figures, each an animation of the sprite on its object (hidden with the level's
		// letters when the base reaches its max level, whose MAX is put at PT_point)
		Host.AddPrefab("Prefabs/Card/_Hoshi/Gousei_3DUI", prefab =>
		{
			CardsMov3DUI_MIX ui = prefab.AddComponent<CardsMov3DUI_MIX>();
			foreach (exSpriteAnimation font in new[] { ui.font0, ui.font1, ui.font2 }) font.gameObject.AddComponent<exSprite>();
		});
		foreach (string path in new[] { "Prefabs/Card/_Hoshi/Evol_mov", "Prefabs/Card/_Hoshi/AwakeEvol_mov" })
		{
			Host.AddPrefab(path, prefab =>
			{
				prefab.AddComponent<CardsMov_Evol>();
				Movie(prefab, Child(prefab, "Model").AddComponent<CardMixMovSounds>(), "UiOpen");
			});
		}
		Host.AddPrefab("Prefabs/Card/_Hoshi/CardEvolUI", prefab => prefab.AddComponent<CardEvolUI>());
	}

	// A movie's clip, on the object of the script that takes its event, which plays by itself and sends the event at its
	// end; the movie's screen, ex2D's pull button that sends its release to the movie (OnButtonReleased).
	static void Movie(GameObject prefab, MonoBehaviour events, string endEvent)
	{
		// Unlike Unity, where an AnimationClip's length is read-only and follows its curves, this
		// clip has its length set directly, so its end event fires after exactly one second.
		AnimationClip clip = new AnimationClip { name = "Movie", length = 1f };
		clip.AddEvent(new AnimationEvent { functionName = endEvent, time = clip.length });
		events.gameObject.AddComponent<Animation>().clip = clip;
		prefab.AddComponent<EX2D_Swipe>().Released = "OnButtonReleased";
	}

	// The evolve screen: the base card's cell, the cells of the materials that its evolution asks for, the money.
	static void AddEvol()
	{
		Host.AddPrefab("Prefabs/EditCard/Evol/EvolCardWindow", prefab =>
		{
			EvolCardWindow window = prefab.AddComponent<EvolCardWindow>();
			EvolCardCell baseCell = CardCell<EvolCardCell>(prefab, "EvolBase");
			baseCell.transform.localPosition = new Vector3(0f, 300f, 0f);
			Set(window, "m_baseCell", baseCell);
			Set(window, "m_materialCells", CardCells<EvolMaterialCell>(prefab, "EvolMaterial", 5).ToArray());
			Label<EffectableLabel, exSpriteFont>(window, "m_labelMoney");
			Label<EffectableLabel, exSpriteFont>(window, "m_labelMoneyRequire");
			Set(window, "m_materialFieldCover", Child(prefab, "m_materialFieldCover").AddComponent<MaterialFieldCover>());
		});
		// the bulk evolve: its button (its callback the code's), its dialog of the materials that it takes (a scroll list)
		Host.AddPrefab("Prefabs/EditCard/Evol/BulkEvolveButton", prefab => Button(prefab, "BulkEvolve", null, null));
		Host.AddPrefab("Prefabs/EditCard/Evol/BulkEvolveDialog", prefab =>
		{
			BulkEvolveDialog dialog = prefab.AddComponent<BulkEvolveDialog>();
			VerticalScrollList scroll = Child(prefab, "scrollList").AddComponent<VerticalScrollList>();
			Set(scroll, "m_touchCollision", scroll.gameObject.AddComponent<TouchCollision>());
			Get<Camera>(scroll, "m_scrollCamera").gameObject.AddComponent<UIViewport>();
			Set(dialog, "scrollList", scroll);
			Button(dialog, "yesButton", "Yes", "OnPressedYes");
			Button(dialog, "noButton", "No", "OnPressedNo");
			Button(dialog, "okButton", "OK", "OnPressedOK");
			Button(dialog, "backButton", "Close", "OnPressedBack");
			Button(dialog, "m_helpButton", "Help", "OnPressHelpButton");
			EffectableSysfontLabel cost = Child(prefab, "m_buttomCostText").AddComponent<EffectableSysfontLabel>();
			Child(cost.gameObject, "Text").AddComponent<SysFontText>();
			Set(dialog, "m_buttomCostText", cost);
		});
		Host.AddPrefab("Prefabs/Card/Common/CardIcon_ScrollItem", prefab => prefab.AddComponent<CardIconBase>());
		Host.AddPrefab("Prefabs/EditCard/Evol/CardEvolHintDialog", prefab => Button(prefab.AddComponent<CardEvolHintDialog>(), "ButtonOK", "OK", "OnOKButtonPressed"));
	}

	// The picture book: its manager (with the list it opens and the back button), the list of the book's cards, page by
	// page, each card an icon that ex2D's pull button passes its press and release to (a tap opens the card's page).
	static void AddPictBook()
	{
		Host.AddPrefab("Prefabs/PictBook/PictBookMain", prefab =>
		{
			PictBookManager manager = prefab.AddComponent<PictBookManager>();
			Set(manager, "m_cardListPrefab", Resources.Load("Prefabs/PictBook/PictBookCardList"));
			Set(manager, "m_newCardListPrefab", Resources.Load("Prefabs/PictBook/NewPictBookCardList"));
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		Host.AddPrefab("Prefabs/PictBook/PictBookCardList", prefab => PictBookPages(prefab.AddComponent<PictBookCardList>()));
		// the book that the server sends a few pages at a time (the status's crdCllctn2ApiFlg, its crdCllctnPgNm pages
		// around the one shown), of the same parts
		Host.AddPrefab("Prefabs/PictBook/NewPictBookCardList", prefab => PictBookPages(prefab.AddComponent<NewPictBookCardList>()));
		// the book's reward page: the rewards not yet reached and those received, a tab each, page by page, its close
		Host.AddPrefab("Prefabs/PictBook/PictBookRewardMenu", prefab =>
		{
			PictBookReward reward = prefab.AddComponent<PictBookReward>();
			Button(reward, "m_incompButton", "NotYet", "OnChangeIncompList");
			Button(reward, "m_compButton", "Received", "OnChangeCompList");
			Button(reward, "m_pageArrowRight", "NextPage", "OnNextPage");
			Button(reward, "m_pageArrowLeft", "PrevPage", "OnPrevPage");
			Button(reward, "m_pageArrowEnd", "LastPage", "OnEndPage");
			Button(reward, "m_pageArrowTop", "FirstPage", "OnTopPage");
			Button(prefab, "Close", prefab, "OnButtonClose");
		});
		// a reward of the page: its card's icon, or the present's icon from an atlas
		Host.AddPrefab("Prefabs/PictBook/PictBookRewardList", prefab => Get<exSprite>(prefab.AddComponent<PictBookRewardList>(), "m_itemIcon").SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1));
		Host.AddPrefab("Prefabs/PictBook/PictBookCardIcon", prefab => PictBookIcon(prefab.AddComponent<PictBookCardIcon>()));
		Host.AddPrefab("Prefabs/PictBook/NewPictBookCardIcon", prefab => PictBookIcon(prefab.AddComponent<NewPictBookCardIcon>()));
	}

	// A list of the book's cards: its page arrows (next, previous, first, last) and its reward page's button.
	static void PictBookPages(IPictBookScene list)
	{
		Button(list, "m_arrowRight", "NextPage", "OnNextButton");
		Button(list, "m_arrowLeft", "PrevPage", "OnPrevButton");
		Button(list, "m_moveTop", "FirstPage", "OnTopButton");
		Button(list, "m_moveLast", "LastPage", "OnLastButton");
		Button(list.gameObject, "Reward", list.gameObject, "OnRewardPage");
	}

	// A card's icon of the book, which ex2D's pull button passes its press and release to.
	static void PictBookIcon(PictBookCardIcon icon)
	{
		Set(icon, "m_cardIcon", Child(icon.gameObject, "m_cardIcon").AddComponent<CardIconBase>());
		EX2D_Swipe button = icon.gameObject.AddComponent<EX2D_Swipe>();
		button.Pressed = "OnPressButton";
		button.Released = "OnReleaseButton";
		Set(icon, "m_button", button);
	}

	// The mix screen: the base card's cell, the materials' cells, the money it costs and the experience it gives; the
	// dialog of how many of the material box's mana elements go in (its icon, the slide bar: one more, one fewer; OK,
	// close).
	static void AddMix()
	{
		Host.AddPrefab("Prefabs/EditCard/MaterialBox/MaterialBoxManaElementCountDialog", prefab =>
		{
			MaterialBoxManaElementCountDialog dialog = prefab.AddComponent<MaterialBoxManaElementCountDialog>();
			SlideBar(dialog);
			Set(dialog, "m_IconBase", Child(prefab, "m_IconBase").AddComponent<CardIconBase>());
			Button(prefab, "OK", prefab, "OnButtonOK");
			Button(prefab, "Close", prefab, "OnButtonClose");
		});
		Host.AddPrefab("Prefabs/EditCard/Mix/MixCardWindow", prefab =>
		{
			MixCardWindow window = prefab.AddComponent<MixCardWindow>();
			System.Collections.Generic.List<MixCardCell> cells = CardCells<MixCardCell>(prefab, "Material", 5);
			cells[0].name = "Base";
			Set(window, "m_cells", cells);
			Label<EffectableLabel, exSpriteFont>(window, "m_labelMoney");
			Label<EffectableLabel, exSpriteFont>(window, "m_labelMoneyRequire");
			Label<EffectableLabel, exSpriteFont>(window, "m_labelAwakePercentage");
			// the experience it gives, a tap shows the experience to the base's next level instead
			Button(prefab, "Exp", prefab, "OnTapAwakeBG");
			Set(window, "m_materialFieldCover", Child(prefab, "m_materialFieldCover").AddComponent<MaterialFieldCover>());
		});
	}

	// The sell screen: the cells that take the cards to sell, the money the player has and the money the sale brings.
	static void AddSell()
	{
		Host.AddPrefab("Prefabs/EditCard/Sell/SellCardWindow", prefab =>
		{
			SellCardWindow window = prefab.AddComponent<SellCardWindow>();
			Set(window, "m_cells", CardCells<SellCardCell>(prefab, "Sell", 10));
			Label<EffectableLabel, exSpriteFont>(window, "m_moneyLabel");
			Label<EffectableLabel, exSpriteFont>(window, "m_sellTotalMoneyLabel");
			Label<EffectableLabel, exSpriteFont>(window, "m_sellTotalCardLabel");
		});
	}

	// A card's status view: the card, its skills, its mana and the buttons that close it.
	static void AddStatusView()
	{
		Host.AddPrefab("Prefabs/Card/cardstatusview", prefab =>
		{
			cardStatusView view = prefab.AddComponent<cardStatusView>();
			Button(view, "m_ButtonAnswerSkill", "AnswerSkill", "OnViewAnswerSkill").gameObject.AddComponent<BoxCollider>();
			Button(view, "m_ButtonSpecialSkill", "SpecialSkill", "OnViewSpecialSkill").gameObject.AddComponent<BoxCollider>();
			Button(view, "m_zoomButton_L", "ZoomLegend", "OnStartZoomMode");
			Button(view, "m_zoomButton_SS", "ZoomSpecialSkill", "OnStartZoomMode");
			Set(view, "m_DefaultButtonUIMan", StatusButtons<ButtonUIManager>(view, "m_DefaultButtonUIMan", false));
			Set(view, "m_AdvancedSpSkillButtonUIMan", StatusButtons<ButtonUIManager>(view, "m_AdvancedSpSkillButtonUIMan", true));
			MaskObject mask = Child(prefab, "m_Mask").AddComponent<MaskObject>();
			Set(view, "m_Mask", mask);
			Set(view, "m_Mask_ButtonUIMan", StatusButtons<MaskButtonUIManager>(view, "m_Mask_ButtonUIMan", true, mask.gameObject));
			// the zoom mode's back, under the zoom mode's root (its callback the code's), which takes a touch while it is
			// shown (its collider)
			CardStatusViewZoomModeBackButton zoomBack = Button(Get<GameObject>(view, "m_zoomModeRoot"), "ZoomBack", null, null).gameObject.AddComponent<CardStatusViewZoomModeBackButton>();
			zoomBack.gameObject.AddComponent<BoxCollider>();
			Set(view, "m_zoomModeBackButton", zoomBack);
			Set(view, "m_cardStatusViewDetail", Child(prefab, "m_cardStatusViewDetail").AddComponent<cardStatusView_Detail>());
			StatusViewVoiceAndDetail(view);
			Button(view, "m_plusStatus", "Mana", "ChangePlusView");
			Button(view, "m_viewCardHit", "CardImage", "OnButtonFullView");
			GameObject root = Get<GameObject>(view, "m_Root");
			root.name = "Root";
			Child(root, "3DCardFlash");
			Child(root, "3DCardFlashSS");
			// the stand that the card's full view lowers: its mana, its skills' plates
			GameObject daiza = Get<GameObject>(view, "DaizaSet");
			Child(daiza, "PlusStatus");
			Child(daiza, "Skill1_BG");
			Child(daiza, "Skill2_BG");
		});
	}

	// A status view's voice and detail, shown for a card whose data has them: the buttons that play the card's voice (the
	// view's and its mask's, in the high quality and the old form, each hidden till the card shows) and the gauges that
	// the voice runs down; the detail button, ex2D's pull button that sends its press and release to the view; the detail
	// (hidden till then) and its close.
	static void StatusViewVoiceAndDetail(cardStatusView view)
	{
		GameObject mask = Get<MaskObject>(view, "m_Mask").gameObject;
		foreach (string field in new[] { "m_playVoiceButton", "m_oldPlayVoiceButton", "m_maskPlayVoiceButton", "m_oldMaskPlayVoiceButton" })
		{
			Button(view, field, "PlayVoice", "OnPressedPlayVoice", 0, field.Contains("Mask") ? mask : null).gameObject.SetActive(false);
		}
		foreach (string field in new[] { "m_voiceScroll", "m_oldVoiceScroll", "m_maskVoiceScroll", "m_oldMaskVoiceScroll" })
		{
			Get<GameObject>(view, field).AddComponent<MeshRenderer>();
		}
		GameObject detailButton = Get<GameObject>(view, "m_cardDetailButton");
		detailButton.name = "CardDetail";
		EX2D_Swipe swipe = (EX2D_Swipe)CallBack(detailButton.AddComponent<EX2D_Swipe>(), view.gameObject, null, 0);
		swipe.Pressed = "OnPressedCardDetail";
		swipe.Released = "OnReleasedCardDetail";
		cardStatusView_Detail detail = Get<cardStatusView_Detail>(view, "m_cardStatusViewDetail");
		UnityEngine.Object.DestroyImmediate(Get<GameObject>(view, "m_cardDetailDialog"));
		Set(view, "m_cardDetailDialog", detail.gameObject);
		EX2D_Button close = Button(detail, "m_backButton", "Close", "OnPressedCardDetailClose");
		close.CallBackClass = view.gameObject;
		UnityEngine.Object.DestroyImmediate(Get<GameObject>(view, "m_cardDetailCloseButton"));
		Set(view, "m_cardDetailCloseButton", close.gameObject);
		detail.gameObject.SetActive(false);
	}

	// The parts that the status view makes: its status (breed, awakenings, evolutions), its basic parameters, its level.
	static void AddStatusViewParts()
	{
		// the status UI's buttons (their CallBackClass the view, StatusNewUI.Attach): the card's ex-awakes, and for a card
		// of awake skills too (StatusAwakeExAwakeUI) its awake skills
		Host.AddPrefab("Prefabs/Card/CardStatusUI/BreedExAwakeUI", prefab => Button(prefab.AddComponent<StatusNewUI>(), "m_ex2D_Button", "ExAwake", "OnButtonExAwake"));
		Host.AddPrefab("Prefabs/Card/CardStatusUI/BreedAwakeExAwakeUI", prefab =>
		{
			StatusAwakeExAwakeUI ui = prefab.AddComponent<StatusAwakeExAwakeUI>();
			Button(ui, "m_ex2D_Button_ExAwake", "ExAwake", "OnButtonExAwake");
			Button(ui, "m_ex2D_Button_Awake", "Awake", "OnButtonAwake");
		});
		// the window of the card's awake skills (those reached lit), OK, or the card closed with it
		Host.AddPrefab("Prefabs/Card/AwakeInfoDialog", prefab =>
		{
			CardAwakeDialog dialog = prefab.AddComponent<CardAwakeDialog>();
			Set(dialog, "m_awakePrefab", Resources.Load<CardAwakeItem>("Prefabs/Card/AwakeItem"));
			Button(prefab, "OK", prefab, "OnOKButtonPressed");
			Button(prefab, "CloseCard", prefab, "OnCardCloseButtonPressed");
		});
		Host.AddPrefab("Prefabs/Card/AwakeItem", prefab => prefab.AddComponent<CardAwakeItem>());
		// the window of the card's ex-awakes, an item each (a tap on one asks to take it off), OK; the dialog that takes it off
		Host.AddPrefab("Prefabs/Card/ExAwakeInfoDialog", prefab =>
		{
			CardExAwakeInfoDialog dialog = prefab.AddComponent<CardExAwakeInfoDialog>();
			Set(dialog, "m_exAwakePrefab", Resources.Load<CardExAwakeItem>("Prefabs/Card/ExAwakeItem"));
			Button(dialog, "m_okButtonObj", "OK", "OnOKButtonPressed");
		});
		Host.AddPrefab("Prefabs/Card/ExAwakeItem", prefab => Button(prefab.AddComponent<CardExAwakeItem>(), "m_ButtonExAwake", "ExAwakeSkill", "OnButtonReleased"));
		Host.AddPrefab("Prefabs/EditCard/Decompo/ExAwakeDialog", prefab =>
		{
			ExAwakeDialog dialog = prefab.AddComponent<ExAwakeDialog>();
			Button(dialog, "m_buttonYes", "Yes", "OnYesButtonPressed");
			Button(dialog, "m_buttonNo", "No", "OnNoButtonPressed");
			Button(dialog, "m_buttonOK", "OK", "OnOKButtonPressed");
		});
		Host.AddPrefab("Prefabs/Card/Common/CardManaResetDialog", prefab =>
		{
			CardManaResetDialog dialog = prefab.AddComponent<CardManaResetDialog>();
			Button(dialog, "m_okButton", "ResetMana", "OnPressedYES");
			Button(dialog, "m_noButton", "KeepMana", "OnPressedNO");
		});
		Host.AddPrefab("Prefabs/Card/_Hoshi/3Dcard", prefab => prefab.AddComponent<cardStatusView_Card>());
		// the camera of the magic circle under the card's full view (the view moves its viewport)
		Host.AddPrefab("Prefabs/Card/_Hoshi/StatusMahoujinCam", prefab => Child(prefab, "Main Camera").AddComponent<Camera>());
		Host.AddPrefab("Prefabs/Card/CardStatusViewPrefabs/BasicParameterUI", prefab => prefab.AddComponent<BasicParameterUIController>());
		Host.AddPrefab("Prefabs/Card/CardStatusViewPrefabs/LevelFieldUI", prefab => prefab.AddComponent<LevelFieldUIController>());
	}

	// The buttons of a status view's row (ButtonUIManager): each sends its press to the view; the switch between a legend
	// card's skills only on the rows of a legend card (the default row has none).
	static T StatusButtons<T>(cardStatusView view, string name, bool legend, GameObject parent = null) where T : ButtonUIManager
	{
		T row = Child(parent != null ? parent : view.gameObject, name).AddComponent<T>();
		Button(row.gameObject, "m_Button_close", view.gameObject, "OnButtonClosed").name = "Close";
		Button(row.gameObject, "m_Button_decide", view.gameObject, "OnButtonDecide").name = "Decide";
		Button(row.gameObject, "m_Button_cancel", view.gameObject, "OnButtonCancel").name = "Cancel";
		Button(row.gameObject, "m_Button_select", view.gameObject, "OnButtonSelect").name = "Select";
		if (legend) Button(row.gameObject, "m_Button_SwitchSS", view.gameObject, "OnSwitchSSExplanation").name = "SwitchSkill";
		Set(row, "m_buttonFavorite", Button(row.gameObject, "Favorite", view.gameObject, "OnFavorite"));
		return row;
	}

	// What every card screen holds: the back and submit buttons, the inventory of the player's cards (pages of cells,
	// each cell pressed as ex2D's pull button passes its press and release on), the card icons.
	static void AddCardEdit()
	{
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardCommonUI", prefab =>
		{
			EditCardCommonUI ui = prefab.AddComponent<EditCardCommonUI>();
			Button(ui, "m_submitBtn", "Submit", "OnPressSubmit");
			Button(ui, "m_submitBtnCardExchange", "SubmitExchange", "OnPressSubmit");
			Button(ui, "m_btnBack", "Back", "OnPressBack");
		});
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardInventory", prefab =>
		{
			EditCardInventory inventory = prefab.AddComponent<EditCardInventory>();
			Button(inventory, "m_sortButton", "Sort", "OnSortButton");
			Button(inventory, "m_btnArrowLeft", "PageLeft", "OnButtonLeftPage");
			Button(inventory, "m_btnArrowRight", "PageRight", "OnButtonRightPage");
			Button(inventory, "m_btnToFirstPage", "FirstPage", "OnFirstButton");
			Button(inventory, "m_btnToLastPage", "LastPage", "OnLastButton");
			Button(inventory, "m_btnMaterialBox", "MaterialBoxCards", "OnPresseMaterialBox");
			Button(inventory, "m_btnDeck", "DeckCards", "OnPresseDeck");
			// the search by name (its form shown where the status lets cards be searched): a tap opens the keyboard
			Button(inventory, "m_searchButton", "Search", "OnSearchOpen", 0, Get<GameObject>(inventory, "m_searchButtonObj"));
		});
		// the board over the screen while the search's keyboard is open
		Host.AddPrefab("Prefabs/EditCard/Common/TouchTrigerFader", prefab => prefab.AddComponent<TouchTrigerFader>());
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardInventoryPage", prefab =>
		{
			prefab.AddComponent<EditCardInventoryPage>();
			for (int i = 0; i < EditCardInventoryPage.CELL_MAX; i++)
			{
				CardCell<InventoryCardCell>(prefab, "Card" + (i + 1)).transform.localPosition = new Vector3(-208f + 104f * (i % 5), 116f - 116f * (i / 5), 0f);
			}
		});
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardSortDialog", prefab =>
		{
			EditCardSortDialog dialog = prefab.AddComponent<EditCardSortDialog>();
			Button(dialog, "m_sortNew", "SortNew", "onSortNew");
			Button(dialog, "m_sortAtk", "SortAttack", "onSortAttack");
			Button(dialog, "m_sortElem", "SortElement", "onSortElement");
			Button(dialog, "m_sortCost", "SortCost", "onSortCost");
			Button(dialog, "m_sortHp", "SortHp", "onSortHp");
			Button(dialog, "m_sortLv", "SortLevel", "onSortLevel");
			Button(dialog, "m_sortFav", "SortFavorite", "onSortFavorite");
			Button(dialog, "m_sortRace", "SortRace", "onSortRace");
			Button(dialog, "m_sortRarity", "SortRarity", "onSortRarity");
			Button(dialog, "m_sortAscendig", "Ascending", "onSortAscending");
			Button(dialog, "m_sortDescending", "Descending", "onSortDescending");
			Button(dialog, "m_dialogClose", "Close", "onButtonClose");
			Button(dialog, "m_sortKindSkill", "SkillFilter", "OnSortKindSkill");
			// the filters: an attribute each (on while lit), the kinds (the breeds', ex-awakes' and sub-attributes' open
			// their dialogs), each lit by its sprite
			exAtlas atlas = FilterAtlas();
			FilterButton(dialog, "m_sortAttrFire", "FilterFire", "OnSortAttrFire", atlas);
			FilterButton(dialog, "m_sortAttrWater", "FilterWater", "OnSortAttrWater", atlas);
			FilterButton(dialog, "m_sortAttrThunder", "FilterThunder", "OnSortAttrThunder", atlas);
			FilterButton(dialog, "m_sortKindRace", "FilterRace", "OnSortKindRace", atlas);
			FilterButton(dialog, "m_sortKindFinalEvolution", "FilterFinalEvolution", "OnSortKindFinalEvolution", atlas);
			FilterButton(dialog, "m_sortKindBreed", "FilterBreed", "OnSortKindBreed", atlas);
			FilterButton(dialog, "m_sortKindExAwake", "FilterExAwake", "OnSortKindAwake", atlas);
			FilterButton(dialog, "m_sortKindSubAttr", "FilterSubAttr", "OnSortKindSubAttr", atlas);
		});
		// the kinds' dialogs over the sort: a button a breed (Consts.BREED_TYPE), a count of ex-awakes set (-1 a card with
		// no slot for them) or a sub-attribute (its ButtonID the kind), each lit by its sprite while picked; all on or off
		// (its sprite and its label's); close
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardBreedFilterDialog", prefab => KindFilterDialog(prefab.AddComponent<EditCardBreedFilterDialog>(), "m_breedButtons", "Breed", System.Enum.GetValues(typeof(Consts.BREED_TYPE)), "OnClickFilterButton"));
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardExAwakeFilter", prefab => KindFilterDialog(prefab.AddComponent<EditCardExAwakeFilter>(), "m_exAwakeCountButtons", "ExAwakeCount", new[] { -1, 0, 1, 2, 3 }, "OnClickFilterButton"));
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardSubAttrFilter", prefab => KindFilterDialog(prefab.AddComponent<EditCardSubAttrFilter>(), "m_subAttrButtons", "SubAttr", new[] { Consts.ATTR_F, Consts.ATTR_W, Consts.ATTR_T }, "OnClickSubAttrFilterButton"));
		// the filter by the skills' kinds: a button a kind of answer skill and of special skill (its ButtonID the kind,
		// its sprite lit while chosen), each kind's skills listed, decide
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardSkillFilterDialog", prefab =>
		{
			EditCardSkillFilterDialog dialog = prefab.AddComponent<EditCardSkillFilterDialog>();
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new[] { new exAtlas.Element { name = "4_btn_card_ok" }, new exAtlas.Element { name = "2_btn_sort" } };
			Set(dialog, "m_asButtonSprites", SkillKindButtons(prefab, "AS", System.Enum.GetValues(typeof(UserCardListAction.SkillFilterASCategory)), "OnPressASButton", atlas));
			Set(dialog, "m_ssButtonSprites", SkillKindButtons(prefab, "SS", new[] { UserCardListAction.SkillFilterSSCategory.SS_ATTACK, UserCardListAction.SkillFilterSSCategory.SS_ATTACK_ALL, UserCardListAction.SkillFilterSSCategory.SS_DEFENCE, UserCardListAction.SkillFilterSSCategory.SS_PANEL, UserCardListAction.SkillFilterSSCategory.SS_SUPPORT, UserCardListAction.SkillFilterSSCategory.SS_RECOVERY }, "OnPressSSButton", atlas));
			Button(prefab, "ASDetail", prefab, "OnPressASDetailButton");
			Button(prefab, "SSDetail", prefab, "OnPressSSDetailButton");
			Button(prefab, "Decide", prefab, "OnPressDecideButton");
		});
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardSkillFilterList", prefab => Button(prefab.AddComponent<EditCardSkillFilterList>().gameObject, "Close", prefab, "OnPressCloseButton"));
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardIconSet", prefab => prefab.AddComponent<EditCardIconSet>());
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardIconSetLarge", prefab => prefab.AddComponent<EditCardIconSetLarge>());
		Host.AddPrefab("Prefabs/Card/Common/CardIcon", prefab => prefab.AddComponent<CardIconBase>());
		Host.AddPrefab("Prefabs/Card/Common/CardIconLarge", prefab => prefab.AddComponent<CardIconLarge>());
		Host.AddPrefab("Prefabs/Card/Common/CardIconAppend", prefab => IconAppend(prefab.AddComponent<CardIconAppend>()));
		Host.AddPrefab("Prefabs/Card/Common/CardIconAppendLarge", prefab => IconAppend(prefab.AddComponent<CardIconAppendLarge>()));
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardIconSetWithParamLabel", prefab => prefab.AddComponent<EditCardIconSetSmallWithParam>());
		// the ball that a card icon shows for each ex-awake equipped (the icon's field holds it), its sprite from an atlas
		Host.AddPrefab("Prefabs/Card/CardExAwakeEquipBall", prefab => Get<exSprite>(prefab.AddComponent<CardExAwakeEquipBall>(), "m_baseSprite").SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1));
		Host.AddPrefab("Prefabs/Card/Common/CardIconWithParamLabel", prefab => IconAppend(prefab.AddComponent<CardIconAppendWithParam>()));
	}

	// The sprites of the sort's and filters' buttons: lit, plain, partly lit; all on or off's labels.
	static exAtlas FilterAtlas()
	{
		exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
		atlas.elements = new[] { new exAtlas.Element { name = "4_btn_card_ok" }, new exAtlas.Element { name = "2_btn_sort" }, new exAtlas.Element { name = "4_btn_card_ng" }, new exAtlas.Element { name = "sort_family_on" }, new exAtlas.Element { name = "sort_family_off" } };
		return atlas;
	}

	// A filter's button that a script's field holds, lit by its sprite.
	static void FilterButton(Component script, string field, string name, string method, exAtlas atlas)
	{
		Button(script, field, name, method).gameObject.AddComponent<exSprite>().SetSprite(atlas, 0);
	}

	// A dialog of a kind's filter: its buttons of the kinds given (SkillKindButtons), all on or off (its sprite and its
	// label's), close.
	static void KindFilterDialog(Component dialog, string buttons, string name, System.Collections.IEnumerable kinds, string method)
	{
		exAtlas atlas = FilterAtlas();
		Set(dialog, buttons, System.Array.ConvertAll(SkillKindButtons(dialog.gameObject, name, kinds, method, atlas), sprite => sprite.GetComponent<EX2D_Button>()));
		exSprite onOff = Button(dialog.gameObject, "OnOff", dialog.gameObject, "OnClickOnOffButton").gameObject.AddComponent<exSprite>();
		onOff.SetSprite(atlas, 0);
		Set(dialog, "m_btnOnOffBG", onOff);
		exSprite onOffLabel = Child(onOff.gameObject, "m_btnOnOffLabel").AddComponent<exSprite>();
		onOffLabel.SetSprite(atlas, 3);
		Set(dialog, "m_btnOnOffLabel", onOffLabel);
		Button(dialog, "m_backButton", "Close", "OnClickCloseButton");
	}

	// The skill filter's buttons of the kinds given, named NAME1, NAME2, ... in their order, each lit by its sprite.
	static exSprite[] SkillKindButtons(GameObject prefab, string name, System.Collections.IEnumerable kinds, string method, exAtlas atlas)
	{
		System.Collections.Generic.List<exSprite> sprites = new System.Collections.Generic.List<exSprite>();
		foreach (object kind in kinds)
		{
			EX2D_Button button = Button(prefab, name + (sprites.Count + 1), prefab, method, (int)kind);
			exSprite sprite = button.gameObject.AddComponent<exSprite>();
			sprite.SetSprite(atlas, 0);
			sprites.Add(sprite);
		}
		return sprites.ToArray();
	}

	// The sort's buttons of the kinds given (SkillKindButtons), each taking the touch on its collider, which the sort locks.
	static exSprite[] SortButtons(GameObject prefab, string name, System.Collections.IEnumerable kinds, string method, exAtlas atlas)
	{
		exSprite[] sprites = SkillKindButtons(prefab, name, kinds, method, atlas);
		foreach (exSprite sprite in sprites) sprite.gameObject.AddComponent<BoxCollider>();
		return sprites;
	}

	// What a card icon's marks hold: the blinks of the rarity, the new mark and the endless evolution, the badge, the
	// ex-awake's stamp (its atlas's two stamps, the ex-awake's shown), the ball of an ex-awake equipped.
	static void IconAppend(CardIconAppend append)
	{
		Get<exSprite>(append, "m_Rarity").gameObject.AddComponent<_ImageTrans05>();
		Get<GameObject>(append, "m_NewIcon").AddComponent<_ImageTrans03>();
		Get<GameObject>(append, "m_infiniteEvoLabel").AddComponent<_ImageTrans07>();
		Get<GameObject>(append, "m_infiniteEvoIcon").AddComponent<_ImageTrans07>();
		Set(append, "m_badge", Child(append.gameObject, "m_badge").AddComponent<Badge>());
		exAtlas stamps = ScriptableObject.CreateInstance<exAtlas>();
		stamps.elements = new[] { new exAtlas.Element { name = "ExAwakeIcon" }, new exAtlas.Element { name = "ExAwakeSupporterIcon" } };
		Get<GameObject>(append, "m_ExAwakeStamp").AddComponent<exSprite>().SetSprite(stamps, 0);
		Set(append, "m_exAwakeEquipBallPrefab", Resources.Load<CardExAwakeEquipBall>("Prefabs/Card/CardExAwakeEquipBall"));
	}

	// A label that a script's field holds: its script on a child named as the field, the text it shows in the child that
	// the label's m_labelObj holds.
	static void Label<T, TText>(Component script, string field) where T : Component where TText : Component
	{
		T label = Child(script.gameObject, field).AddComponent<T>();
		Get<GameObject>(label, "m_labelObj").AddComponent<TText>();
		Set(script, field, label);
	}

	// A cell of cards: ex2D's pull button sends its press and release to the cell (CardCellBase), which takes a release
	// on itself as a tap and a release elsewhere after holding as a drop.
	static T CardCell<T>(GameObject parent, string name) where T : CardCellBase
	{
		GameObject cell = Child(parent, name);
		T script = cell.AddComponent<T>();
		EX2D_Swipe button = cell.AddComponent<EX2D_Swipe>();
		button.Pressed = "OnPressButton";
		button.Released = "OnReleaseButton";
		cell.AddComponent<BoxCollider>();
		return script;
	}

	// A row of cells that a window holds in a list, named NAME1, NAME2, ... from left to right.
	static System.Collections.Generic.List<T> CardCells<T>(GameObject parent, string name, int count) where T : CardCellBase
	{
		System.Collections.Generic.List<T> cells = new System.Collections.Generic.List<T>();
		for (int i = 0; i < count; i++)
		{
			T cell = CardCell<T>(parent, name + (i + 1));
			cell.transform.localPosition = new Vector3(-225f + 50f * i, 200f, 0f);
			cells.Add(cell);
		}
		return cells;
	}

	// The deck screen: the window with its two deck containers (five cells each), the arrows to the next deck, the tabs
	// of the ex-awake equipment.
	static void AddDeck()
	{
		Host.AddPrefab("Prefabs/EditCard/Deck/EditDeckWindow", prefab =>
		{
			EditDeckWindow window = prefab.AddComponent<EditDeckWindow>();
			Button(window, "m_btnToRightDeck", "NextDeck", "OnButtonRight");
			Button(window, "m_btnToLeftDeck", "PrevDeck", "OnButtonLeft");
			Button(window, "m_clearDeckButton", "ClearDeck", "OnPressFavoriteDeck");
			EditDeckExAwakeEquipTabs tabs = Child(prefab, "m_editDeckExAwakeEquipTabs").AddComponent<EditDeckExAwakeEquipTabs>();
			Set(window, "m_editDeckExAwakeEquipTabs", tabs);
			Button(tabs, "m_btnDeckMemberSelect", "DeckMembers", "OnPresseModeChangeButton");
			Button(tabs, "m_btnExAwakeEquip", "ExAwakeEquip", "OnPresseModeChangeButton");
			Button(tabs, "m_btnExAwakeSupporterEquip", "ExAwakeSupporter", "OnPresseModeChangeButton");
			// the list of the decks by name that a deck's name opens (hidden till then), its close; the field of a deck's
			// name being typed (hidden till then), its cancel and decide
			GameObject editor = Get<GameObject>(window, "m_deckNameEditor");
			editor.SetActive(false);
			Get<GameObject>(window, "m_itemRoot").transform.parent = editor.transform;
			Button(window, "m_closeButtonInList", "CloseList", "HideNameEditor", 0, editor);
			GameObject field = Get<GameObject>(window, "m_TextField");
			field.SetActive(false);
			Button(window, "m_closeButtonInEdit", "CancelName", "CancelEdit", 0, field);
			Button(field, "DecideName", prefab, "DecideEdit");
		});
		// the list of the decks by name: its touch area, the list (its scroll bar), a deck's item (its leader's icon, the
		// buttons that rename it and that go to it; its name's own button the list's touch presses)
		Host.AddPrefab("Prefabs/EditCard/Deck/EditSliderCollision", prefab => prefab.AddComponent<TouchCollision>());
		Host.AddPrefab("Prefabs/EditCard/Deck/EditDeckListManager", prefab => Set(prefab.AddComponent<EditDeckListManager>(), "m_scrollBarRoot", Child(prefab, "m_scrollBarRoot").AddComponent<ScrollBarCtrl>()));
		Host.AddPrefab("Prefabs/EditCard/Deck/EditDeckNameItem", prefab =>
		{
			EditDeckNameItem item = prefab.AddComponent<EditDeckNameItem>();
			Button(item, "m_deckNameButton", "DeckName", null);
			Button(item, "m_editButton", "EditButton", "EditDeckName");
			Button(item, "m_jumpButton", "JumpButton", "DeckChange");
		});
		// the clear decks: the favourite clear deck (its cards in a holder, its quest's names), the buttons that set it
		// into the deck on screen, show all and close
		Host.AddPrefab("Prefabs/EditCard/Deck/EditDeckFavoriteWindow", prefab =>
		{
			EditDeckFavoriteWindow window = prefab.AddComponent<EditDeckFavoriteWindow>();
			Button(window, "m_autoSetButton", "AutoSet", "OnPressAutoSet");
			Button(window, "m_showAllButton", "ShowAll", "OnPressShowAll");
			Button(window, "m_closeButton", "Close", "OnPressClose");
			Set(window, "m_deckHolder", ClearDeckHolder(prefab));
		});
		// all the favourite clear decks (show all): a scroll list of them, each an item with its cards and the button that
		// picks it (which closes the dialog), and the dialog's close
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckDialog", prefab =>
		{
			ClearDeckDialog dialog = prefab.AddComponent<ClearDeckDialog>();
			VerticalScrollList scroll = ScrollList<VerticalScrollList>(Child(prefab, "m_scrollList"));
			Set(dialog, "m_scrollList", scroll);
			Set(dialog, "m_swipeRoot", scroll.swipeRoot);
			Set(dialog, "m_scrollCamera", scroll.ScrollCamera.gameObject);
			Set(dialog, "m_uiArrangement", Child(prefab, "m_uiArrangement").AddComponent<UIArrangementScrollListItem>());
			Button(prefab, "Close", prefab, "OnPressClose");
		});
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckFavoriteItem", prefab =>
		{
			ClearDeckListItem(prefab);
			Button(prefab, "Select", prefab, "OnPressButton");
		});
		// a clear deck's tag: its icon, from an atlas of the tags' icons
		Host.AddPrefab("Prefabs/ClearDeck/ClearDeckTagIcon", prefab =>
		{
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = System.Array.ConvertAll(ClearDeckData.ICON_SPRITE_NAME, name => new exAtlas.Element { name = name });
			Get<exSprite>(prefab.AddComponent<ClearDeckTagIcon>(), "m_iconSprite").SetSprite(atlas, 0);
		});
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardRecommendDeckDialog", prefab =>
		{
			prefab.AddComponent<EditCardRecommendDeckDialog>();
			Button(prefab, "AllAttributes", prefab, "OnPressAttrButton", Consts.ALL_ATTR);
			Button(prefab, "Fire", prefab, "OnPressAttrButton", Consts.ATTR_F);
			Button(prefab, "Water", prefab, "OnPressAttrButton", Consts.ATTR_W);
			Button(prefab, "Thunder", prefab, "OnPressAttrButton", Consts.ATTR_T);
			Button(prefab, "Close", prefab, "OnPressCloseButton");
		});
		// the deck container, and its small form shown above the clear decks (the same script)
		foreach (string path in new[] { "Prefabs/EditCard/Deck/EditDeckContainer", "Prefabs/EditCard/Deck/EditDeckSmallContainer" })
		{
			Host.AddPrefab(path, prefab => DeckContainer<EditDeckContainer, EditDeckCell>(prefab));
		}
		// the ex-awake equipment's tab: the deck container whose cells take the material box's ex-awakes, with the money
		// that equipping them costs, and a card's icon with the row of its ex-awakes
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeEquipContainer", prefab =>
		{
			EditDeckExAwakeEquipContainer container = DeckContainer<EditDeckExAwakeEquipContainer, EditDeckExAwakeEquipCell>(prefab);
			Label<EffectableLabel, exSpriteFont>(container, "m_labelRequireMoney");
		});
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditCardIconSetWithParamAndAwakeLabel", prefab => prefab.AddComponent<EditCardIconSetSmallWithParamAndAwake>());
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/CardIconWithParamAndAwakeLabel", prefab => IconAppend(prefab.AddComponent<CardIconAppendWithParamAndAwake>()));
		// a deck card's tapped cell: the window of its ex-awakes, each checked to take it off, and the button that does
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/ExAwakeUnEquipDialog", prefab =>
		{
			CardExAwakeUnEquipDialog dialog = prefab.AddComponent<CardExAwakeUnEquipDialog>();
			Button(dialog, "m_closeButtonObj", "Close", "OnCloseButtonPressed");
			Button(dialog, "m_unEquipButtonObj", "UnEquip", "OnUnEquipButtonPressed");
			Set(dialog, "m_exAwakePrefab", Resources.Load<ExAwakeUnEquipItem>("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/ExAwakeUnEquipItem"));
		});
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/ExAwakeUnEquipItem", prefab => Button(prefab.AddComponent<ExAwakeUnEquipItem>(), "m_ButtonExAwake", "ExAwake", "OnButtonReleased"));
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeEquipIconController", prefab => Set(prefab.AddComponent<EditDeckExAwakeEquipIconController>(), "m_awakeIconWidth", 30f));
	}

	// A clear deck of a list: the item of a scroll list, its cards in a holder, its cost and the places of its tags.
	static ClearDeckItem ClearDeckListItem(GameObject prefab)
	{
		ClearDeckItem item = prefab.AddComponent<ClearDeckItem>();
		prefab.AddComponent<UIScrollListItem>();
		Set(item, "m_deckHolder", ClearDeckHolder(prefab));
		EffectableSysfontLabel cost = Child(prefab, "m_costLabel").AddComponent<EffectableSysfontLabel>();
		Child(cost.gameObject, "Text").AddComponent<SysFontText>();
		Set(item, "m_costLabel", cost);
		GameObject tags = Get<GameObject>(item, "m_tagsRoot");
		Set(item, "m_tags", new[] { Child(tags, "Tag1"), Child(tags, "Tag2") });
		return item;
	}

	// The holder of a clear deck's five cards, each a button (a tap shows the card).
	static DeckHolder ClearDeckHolder(GameObject prefab)
	{
		DeckHolder holder = Child(prefab, "m_deckHolder").AddComponent<DeckHolder>();
		DeckCardSprite[] cards = new DeckCardSprite[5];
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i] = Child(holder.gameObject, "ClearDeckCard" + (i + 1)).AddComponent<DeckCardSprite>();
			CallBack(cards[i].gameObject.AddComponent<EX2D_Button>(), cards[i].gameObject, "OnButtonTapped", 0);
		}
		Set(holder, "cards", cards);
		return holder;
	}

	// A deck container: five cells, the deck's name and cost, the recommended deck's button.
	static TContainer DeckContainer<TContainer, TCell>(GameObject prefab) where TContainer : EditDeckContainer where TCell : EditDeckCellBase
	{
		TContainer container = prefab.AddComponent<TContainer>();
		container.m_cells = new System.Collections.Generic.List<EditDeckCellBase>();
		float[] x = { -178f, -70f, 15f, 99f, 183f };
		for (int i = 0; i < x.Length; i++)
		{
			TCell cell = CardCell<TCell>(prefab, "Member" + (i + 1));
			cell.transform.localPosition = new Vector3(x[i], 0f, 0f);
			container.m_cells.Add(cell);
		}
		Button(container, "m_showEditDeckButton", "DeckName", "OnPressedDeckName");
		Label<SysFontLabel, SysFontText>(container, "m_deckNoLabel");
		Label<EffectableLabel, exSpriteFont>(container, "m_costLabel");
		Label<EffectableLabel, exSpriteFont>(container, "m_addCostLabel");
		Button(container, "m_recommendButton", "Recommend", "OnPressedRecommend");
		return container;
	}

	// The card screen: its manager and the window of its categories, one button a category (the manager opens the
	// category whose name the button's holds).
	static void AddCardHub()
	{
		Host.AddPrefab("Prefabs/EditCard/Common/EditCardManager", prefab =>
		{
			prefab.AddComponent<EditCardManager>();
			prefab.AddComponent<EditCardTutorialManager>();
		});
		foreach (string path in new[] { "EditCardCategoryWindow", "EditCardCategoryWindowLv100", "EditCardCategoryWindowWithCardExchange", "EditCardCategoryWindowLv100WithCardExchange" })
		{
			Host.AddPrefab("Prefabs/EditCard/Common/" + path, prefab =>
			{
				EditCardCategoryWindow window = prefab.AddComponent<EditCardCategoryWindow>();
				Button(window, "m_btnDeck", "deck", "OnPress");
				Button(window, "m_btnMix", "mix", "OnPress");
				Button(window, "m_btnEvol", "evol", "OnPress");
				Button(window, "m_btnSell", "sell", "OnPress");
				Button(window, "m_btnPictbook", "pictbook", "OnPress");
				Button(window, "m_btnLimitup", "limitup", "OnPress");
				Button(window, "m_btnWarehouse", "warehouse", "OnPress");
				Button(window, "m_btnWarehouseLimitup", "limithouseup", "OnPress");
				Button(window, "m_btnDecompo", "decompo", "OnPress");
				Button(window, "m_materialBox", "materialbox", "OnPress");
				if (path.EndsWith("WithCardExchange")) Button(window, "m_btnExchange", "exchange", "OnPress");
			});
		}
	}

	// The gacha screen: its manager, the list of the server's gachas (one item a gacha, each with its draw button).
	static void AddGacha()
	{
		Host.AddPrefab("Prefabs/Gacha/GachaMain", prefab => prefab.AddComponent<GachaManager>());
		Host.AddPrefab("Prefabs/Gacha/GachaMenu", prefab => prefab.AddComponent<GachaMenu>());
		Host.AddPrefab("Prefabs/Card/CardBack", prefab =>
		{
			Child(prefab, "gacha_haikei");
			Child(prefab, "Main Camera").AddComponent<Camera>();
		});
		Host.AddPrefab("Prefabs/Gacha/GachaList_mateCard", prefab => prefab.AddComponent<GachaList_mate>());
		Host.AddPrefab("Prefabs/Gacha/GachaList_mate", prefab => Button(prefab.AddComponent<GachaList>().gameObject, "DrawFriend", prefab, "OnPressed"));
		Host.AddPrefab("Prefabs/Gacha/GachaList_crystal_OLD", prefab =>
		{
			prefab.AddComponent<GachaList>();
			Button(prefab.AddComponent<GachaList_crystal>(), "obj_button", "DrawCrystal", "OnPressed");
		});
		// the gachas that the menu lists when the server has them: banners, the crystal gacha beside the 10-draw (its card
		// shown above them), the 10-draw, the event gachas (their card above), the event point gachas (the points held
		// above); each a list item with its icon and its draw button
		Host.AddPrefab("Prefabs/Gacha/GachaList_banner", prefab => prefab.AddComponent<GachaList_banner>());
		foreach (string path in new[] { "Prefabs/Gacha/GachaList_crystalCard", "Prefabs/Gacha/GachaList_eventCard" })
		{
			Host.AddPrefab(path, prefab => Get<GameObject>(prefab.AddComponent<GachaCardReplace>(), "m_exAnimObj").AddComponent<exSpriteAnimation>());
		}
		Host.AddPrefab("Prefabs/Gacha/GachaList_eventPointCard", prefab => prefab.AddComponent<GachaList_eventPointCard>());
		Host.AddPrefab("Prefabs/Gacha/GachaList_crystal", prefab => Button(GachaListItem<GachaList_crystal>(prefab), "obj_button", "DrawCrystal", "OnPressed"));
		Host.AddPrefab("Prefabs/Gacha/GachaList_10card", prefab => Button(GachaListItem<GachaList_10Card>(prefab), "m_button", "Draw10", "OnPressed"));
		Host.AddPrefab("Prefabs/Gacha/GachaList_event", prefab => Button(GachaListItem<GachaList_Event>(prefab), "m_button", "DrawEvent", "OnPressed"));
		Host.AddPrefab("Prefabs/Gacha/GachaList_event10Len", prefab => Button(GachaListItem<GachaList_Event10>(prefab), "m_button", "DrawEvent10", "OnPressed"));
		Host.AddPrefab("Prefabs/Gacha/GachaList_eventPoint", prefab => Button(GachaListItem<GachaList_Icon>(prefab).gameObject, "DrawPoint", prefab, "OnPressed"));
		// the terms (crystal payment, the specified commercial transactions, settlement) and the rates, each a web page
		Host.AddPrefab("Prefabs/Gacha/GachaList_agreement", prefab =>
		{
			GachaList_agreement agreement = prefab.AddComponent<GachaList_agreement>();
			Button(prefab, "TermCrystal", prefab, "OnPressedTermCrystal");
			Button(prefab, "TermSpecifi", prefab, "OnPressedTermSpecifi");
			Button(prefab, "TermSettlement", prefab, "OnPressedTermSettlement");
			Button(agreement, "probLinkObj", "Probability", "OnPressedProbability");
		});

		// a draw: the door opening (tapped through once it may be skipped), then the card drawn
		foreach (string path in new[] { "Prefabs/Gacha/GachaEventCrystal", "Prefabs/Gacha/GachaEvent" })
		{
			Host.AddPrefab(path, prefab => Button(prefab.AddComponent<GachaEvent>().gameObject, "Screen", prefab, "OnPressedButton"));
		}
		Host.AddPrefab("Prefabs/Gacha/GachaEventUI", prefab =>
		{
			GachaEventUI ui = prefab.AddComponent<GachaEventUI>();
			Get<GameObject>(ui, "m_window").SetActive(false);
			Set(ui, "m_rankUI", Child(prefab, "m_rankUI").AddComponent<GachaEventRankUI>());
		});
		Host.AddPrefab("Prefabs/Gacha/GachaResult", prefab =>
		{
			GachaResult result = prefab.AddComponent<GachaResult>();
			Button(result, "m_ButtonAnswerSkill", "AnswerSkill", "OnPressedAnswerSkill");
			Button(result, "m_ButtonSpecialSkill", "SpecialSkill", "OnPressedSpecialSkill");
			foreach (string field in new[] { "obj_onemore_mate", "obj_onemore_crystal", "obj_onemore_event", "obj_onemore_eventPoint" })
			{
				Button(result, field, "OneMore", "OnPressedOnemore");
			}
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		// a 10-draw: its ten cards' boards and lights, tapped through once it may be skipped; its result, an icon a card
		Host.AddPrefab("Prefabs/Gacha/GachaEvent_10Len", prefab =>
		{
			GachaEvent_10Card gacha = prefab.AddComponent<GachaEvent_10Card>();
			GameObject[] cards = Children(prefab, "Card");
			foreach (GameObject card in cards) Child(card, "Legend");
			Set(gacha, "m_cardObj", cards);
			foreach (string field in new[] { "m_boardMaterial", "m_lightKira", "m_lightA", "m_lightB", "m_light_L_rare" })
			{
				Set(gacha, field, Children(Child(prefab, field), "Card"));
			}
			Button(gacha, "m_skipButton", "Skip", "OnPressedButton");
			Button(prefab, "Screen", prefab, "OnPressedScreen");
		});
		Host.AddPrefab("Prefabs/Gacha/GachaResult_10Card", prefab =>
		{
			GachaResult_10Card result = prefab.AddComponent<GachaResult_10Card>();
			foreach (string field in new[] { "m_crystalOneMoreObject", "m_eventOneMoreObject", "m_eventPointOneMoreObject", "m_mateOneMoreObject" })
			{
				Button(result, field, "OneMore", "OnReGacha");
			}
			Button(prefab, "Back", prefab, "OnBackButton");
		});
		Host.AddPrefab("Prefabs/Gacha/GachaIcon", prefab => Button(prefab.AddComponent<GachaResultIcon>(), "m_CardBody", "Icon", "OnPressed"));
	}

	// A gacha's list item: the gacha (its draw button sends OnPressed to it), its icon, and the script of its kind.
	static T GachaListItem<T>(GameObject prefab) where T : Component
	{
		prefab.AddComponent<GachaList>();
		if (typeof(T) == typeof(GachaList_Icon)) return prefab.AddComponent<T>();
		prefab.AddComponent<GachaList_Icon>();
		return prefab.AddComponent<T>();
	}

	// The ten parts of a 10-draw, named NAME1 to NAME10.
	static GameObject[] Children(GameObject parent, string name)
	{
		GameObject[] children = new GameObject[10];
		for (int i = 0; i < children.Length; i++) children[i] = Child(parent, name + (i + 1));
		return children;
	}

	// The evolve offered after a mix that brought an evolvable base to its max level: the base's cell, the cells of its
	// evolve's materials, the money held and the money it costs, the label of its submit (from an atlas); Evol (asked
	// again, then the evolve), or OK where it can't evolve, and Close.
	static void AddMixAfterEvol()
	{
		Host.AddPrefab("Prefabs/EditCard/Mix/MixAfterEvolDialog", prefab =>
		{
			MixAfterEvolDialog dialog = prefab.AddComponent<MixAfterEvolDialog>();
			Set(dialog, "m_baseCell", CardCell<EvolCardCell>(prefab, "EvolBase"));
			Set(dialog, "m_materialCells", CardCells<EvolMaterialCell>(prefab, "EvolMaterial", 5).ToArray());
			Label<EffectableLabel, exSpriteFont>(dialog, "m_labelMoney");
			Label<EffectableLabel, exSpriteFont>(dialog, "m_labelMoneyRequire");
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new[] { new exAtlas.Element { name = "3_bt_text_evol" } };
			Get<exSprite>(dialog, "m_submitLabel").SetSprite(atlas, 0);
			Button(dialog, "m_buttonOK", "OK", "OnPressedOK");
			Button(dialog, "m_buttonEvol", "Evol", "OnPressedEvol");
			Button(dialog, "m_buttonClose", "Close", "OnPressedClose");
		});
	}

	// A replacement image of the card's detail, tapped: its image (a tap plays its voice) and name; OK takes it (the
	// detail's close then sends it), Close leaves it.
	static void AddReplaceCardTexture()
	{
		Host.AddPrefab("Prefabs/Card/ReplaceCardTextureInBattleDetailDialog", prefab =>
		{
			ReplaceCardTextureInBattleDetailDialog dialog = prefab.AddComponent<ReplaceCardTextureInBattleDetailDialog>();
			Renderer(dialog, "m_cardDetailRenderer").name = "Card";
			Button(prefab, "Card", prefab, "OnCardPressed");
			Button(prefab, "OK", prefab, "OnOKPressed");
			Button(prefab, "Close", prefab, "OnCloseButton");
		});
	}

	// The deck choice's two deck holders, each with its button to the list of decks (shown while the status lets the deck
	// be changed from it, deckJump), sent to their DeckSelector.
	static void DeckHolders(DeckSelector deck)
	{
		foreach (string holder in new[] { "mainHolder", "subHolder" })
		{
			Button(Part<DeckHolder>(deck, holder).gameObject, "m_editBtn", deck.gameObject, "onClickShowListBtn").name = "DeckList";
		}
	}

	// A deck of the list of decks (its leader, name and number): the button that changes the deck choice's deck to it and
	// the one that goes to the deck screen with it (their ButtonID the code's).
	static void AddDeckList()
	{
		Host.AddPrefab("Prefabs/EditCard/Deck/DeckListItem", prefab =>
		{
			DeckListItem item = prefab.AddComponent<DeckListItem>();
			Button(item, "m_changeDeckButton", "ChangeDeckButton", "DeckChange");
			Button(item, "m_jumpButton", "JumpButton", "DeckJump");
		});
	}
}
