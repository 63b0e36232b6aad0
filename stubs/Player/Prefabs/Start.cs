// Stands in for the host: what the prefabs of the start hold that the code reads (see Content.cs): the sound objects,
// the download progress, the dialog, the title, the login bonus, the notice, the world map (an area's own icon, the
// first openings, the coming-soon image) with its top and bottom menus.
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	static void AddStart()
	{
		Host.AddPrefab("Prefabs/Sound/SoundObject", prefab => prefab.AddComponent<SoundObject>());
		Host.AddPrefab("Prefabs/Sound/SE", prefab => prefab.AddComponent<OneShotSE>());
		Host.AddPrefab("Prefabs/System/DownloadProgress", prefab => prefab.AddComponent<DownloadProgresss>());

		// The system dialog, and the same dialog under the name that some screens load before they set its info.
		Host.AddPrefab("Prefabs/System/Dialog", AddDialog);
		Host.AddPrefab("Prefabs/System/Dialog/DialogBasic", AddDialog);

		Host.AddPrefab("Prefabs/Title/TitleMain", prefab =>
		{
			TitleManager title = prefab.AddComponent<TitleManager>();
			Button(title, "m_ButtonNext", "Start", "OnButtonPressed");
			Button(title, "m_ButtonKishuhen", "PhoneChange", "OnPhoneChangeButton");
			Button(title, "m_ButtonQuit", "Quit", "OnPressedQuit");
		});
		Host.AddPrefab("Prefabs/LoginBonus/LoginBonusCtrl", prefab => Button(prefab.AddComponent<LoginBonusCtrl>(), "m_screenButton", "Screen", "OnButtonPress"));
		Host.AddPrefab("Prefabs/System/Notification", prefab => Button(prefab.AddComponent<NotificationManager>(), "obj_button", "Close", "OnPressedClose"));

		Host.AddPrefab("Prefabs/World/World", prefab => prefab.AddComponent<WorldManager>());
		Host.AddPrefab("Prefabs/World/WorldMenu", prefab => Button(prefab.AddComponent<WorldMenu>(), "m_loginQuizButton", "LoginQuiz", "OnPressedLoginQuiz"));
		Host.AddPrefab("Prefabs/World/WorldArea", prefab => Button(prefab.AddComponent<WorldArea>(), "button_icon", "Area", "OnPressedButton"));
		// an area's icon that the area list names ("iconAssetName"): WorldAreaController finds its parts by name under ROOT,
		// the area's name, the new mark, the icon on (its button) and off
		Host.AddPrefab("wai_area1", prefab =>
		{
			GameObject root = Child(prefab, "ROOT");
			Child(root, "NAME");
			Child(root, "NEW");
			Child(root, "ICON_ON").AddComponent<EX2D_Button>();
			Child(root, "ICON_OFF");
		});
		// the world's performances of a first opening in place of the menu: a new area's and the gold dungeon's, the raid's
		Host.AddPrefab("Prefabs/World/WorldEvent", prefab => prefab.AddComponent<WorldEvent>());
		Host.AddPrefab("Prefabs/World/WorldEventNoArea", prefab => prefab.AddComponent<WorldEventNoArea>());
		// the world's coming-soon image (the area list's "tbnImg"), over the world until the player taps it
		Host.AddPrefab("Prefabs/System/ComingSoon", prefab => Button(prefab.AddComponent<ComingSoon>().gameObject, "Screen", prefab, "OnPressedBG"));
		Host.AddPrefab("Prefabs/World/WorldUIIconMoveController", prefab => prefab.AddComponent<WorldUIIconMoveController>());
		Host.AddPrefab("Prefabs/TopMenu/TopMenu", prefab => Button(prefab, "Menu", prefab.AddComponent<TopMenuManager>().Menu.AddComponent<TopMenu>().gameObject, "OnMenuList"));
		Host.AddPrefab("Prefabs/BottomMenu/BottomMenu", prefab =>
		{
			BottomMenuManager menu = prefab.AddComponent<BottomMenuManager>();
			menu.Button = new[] { "Quest", "Tournament", "Card", "Gacha", "Raid", "Shop" }.Select(name => Button(prefab, name, prefab, "OnMenuPressed").gameObject).ToArray();
			// the raid's button flashes after the raid's first opening: its sweep line reads the sprite's mesh, a quad's uvs
			menu.Button[(int)BottomMenuManager.ID.RAID].AddComponent<MeshFilter>().mesh.uv = new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
			// its back button, named apart from the screens' own Back
			Button(prefab, "BottomBack", prefab, "OnBackButton");
		});
	}

	static void AddDialog(GameObject prefab)
	{
		Dialog dialog = prefab.AddComponent<Dialog>();
		Button(dialog, "buttonYes", "Yes", "OnYesButtonPressed");
		Button(dialog, "buttonNo", "No", "OnNoButtonPressed");
		Button(dialog, "buttonOK", "OK", "OnOKButtonPressed");
		GameObject noHeader = Get<GameObject>(dialog, "window_no_header");
		Button(dialog, "buttonYes_no_header", "Yes", "OnYesButtonPressed", 0, noHeader);
		Button(dialog, "buttonNo_no_header", "No", "OnNoButtonPressed", 0, noHeader);
		Button(dialog, "buttonOK_no_header", "OK", "OnOKButtonPressed", 0, noHeader);
		GameObject multicol = Get<GameObject>(dialog, "m_Window_multicol");
		multicol.SetActive(false);
		Button(dialog, "m_ButtonYes_multicol", "Yes", "OnYesButtonPressed", 0, multicol);
		Button(dialog, "m_ButtonNo_multicol", "No", "OnNoButtonPressed", 0, multicol);
		Button(dialog, "m_ButtonOK_multicol", "OK", "OnOKButtonPressed", 0, multicol);
		Button(dialog, "m_closeButton", "Close", "OnCloseButtonPressed").gameObject.SetActive(false);
		Button(dialog, "m_closeButton_multicol", "Close", "OnCloseButtonPressed", 0, multicol).gameObject.SetActive(false);
		Button(dialog, "m_closeButton_no_header", "Close", "OnCloseButtonPressed", 0, noHeader).gameObject.SetActive(false);
		Button(dialog, "m_escapeButton", "Escape", "OnEscapeButtonPressed").gameObject.SetActive(false);
	}
}
