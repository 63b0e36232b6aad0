// Stands in for the host: what the prefabs of the card and gacha screens (part 9) hold that the code reads (see Content.cs).
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddCards()
	{
		AddGacha();
		AddCardHub();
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
		Host.AddPrefab("Prefabs/Gacha/GachaList_agreement", prefab => prefab.AddComponent<GachaList_agreement>());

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
			Button(result, "obj_onemore_crystal", "OneMore", "OnPressedOnemore");
			Button(prefab, "Back", prefab, "OnBackButton");
		});
	}
}
