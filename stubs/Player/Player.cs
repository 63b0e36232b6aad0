// Stands in for the host: what Unity's player does for this game around its scripts. It makes the first scene's
// object (SplashScreen), tells the engine stand-in what the scene "Main" holds, points the game's HOST and IMGHOST
// at the game-server stand-in (a setting: --host URL, else the stand-in is started here on 127.0.0.1 with its
// default data), runs the player loop until the world map is shown or --seconds pass, and prints each scene change
// and each API path that the game calls.
//
// Usage: Player [--host URL] [--data FOLDER] [--port N] [--seconds N] [--quiet]
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class Player
{
	// The folder of src/ that Resources.Load reads (the string table).
	public static string ResourcesFolder
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
	}

	/// <summary>
	/// Boots the game as Unity's player does: the scene table, the settings and the first scene's object.
	/// </summary>
	public static void Boot(string host, string persistentDataPath)
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(persistentDataPath, "persistent");
		Host.TemporaryCachePath = Path.Combine(persistentDataPath, "cache");
		Host.ResourcesPath = ResourcesFolder;
		AbstractNetworkAction.HOST = host;
		AbstractNetworkAction.IMGHOST = host;

		Host.AddScene("Main", BuildMain);

		// a device that has registered before keeps its guest token
		if (!PlayerPrefs.HasKey(AbstractNetworkAction.GUESTUSERTOKEN))
		{
			PlayerPrefs.SetString(AbstractNetworkAction.GUESTUSERTOKEN, "player");
		}

		GameObject splash = new GameObject("SplashScreen");
		splash.AddComponent<MeshRenderer>();
		splash.AddComponent<SplashScreen>();
	}

	// The resident objects of the scene "Main" that the code looks up there.
	private static void BuildMain()
	{
		GameObject gameManager = new GameObject("GameManager");
		GameObject gui = new GameObject("GuiManager");
		gui.transform.parent = gameManager.transform;
		GameObject uiCamera = new GameObject("UICamera");
		uiCamera.transform.parent = gameManager.transform;
		GameObject dialogCamera = new GameObject("UICameraDialog");
		dialogCamera.transform.parent = gameManager.transform;
		dialogCamera.AddComponent<Camera>();
		dialogCamera.AddComponent<ResizeCamera>();
		GameObject fieldCamera = new GameObject("FieldCamera");
		fieldCamera.transform.parent = gameManager.transform;

		GameObject battleCamera = new GameObject("BattleCamera");
		battleCamera.tag = "MainCamera";
		battleCamera.transform.parent = gameManager.transform;
		GameObject subBattleCamera = new GameObject("SubBattleCamera");
		subBattleCamera.transform.parent = battleCamera.transform;
		subBattleCamera.AddComponent<Camera>();

		GameManager manager = gameManager.AddComponent<GameManager>();
		manager.GuiManager = gui;
		manager.UICamera = uiCamera.AddComponent<Camera>();
		manager.FieldCamera = fieldCamera.AddComponent<Camera>();
		manager.BattleCamera = battleCamera.AddComponent<Camera>();

		gui.AddComponent<EX2D_GUIController>().GUICamera = manager.UICamera;
		gui.AddComponent<EX2D_SwipeController>();
		new GameObject("PhoneTypeAdjustManager").AddComponent<PhoneTypeAdjustManager>();
		new GameObject("ItemShop").AddComponent<ItemShop>();
		new GameObject("FaderManager").AddComponent<FaderManager>();
		new GameObject("DialogManager").AddComponent<DialogManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("PlayersStatus").AddComponent<PlayersStatus>();
		new GameObject("BattleDataManager").AddComponent<BattleDataManager>();
		new GameObject("WorkManager").AddComponent<WorkManager>();
		new GameObject("AtlasBundleManager").AddComponent<AtlasBundleManager>();
		new GameObject("AchievementManager").AddComponent<AchievementManager>();
		GameObject resource = new GameObject("ResourceManager");
		resource.AddComponent<ResourceManager>();
		resource.AddComponent<AssetHttp>();
		resource.AddComponent<PathManager>();
		new GameObject("AsyncManager").AddComponent<AsyncManager>();
		new GameObject("TimeScaleController").AddComponent<TimeScaleController>();
		new GameObject("PostEffectController").AddComponent<PostEffectController>();
	}

	/// <summary>
	/// The world map is shown: the scene is WORLD and its manager has put up the top and bottom menus (state MAIN).
	/// </summary>
	public static bool IsWorldShown()
	{
		if (!EL_Singleton<GameManager>.IsValid() || EL_Singleton<GameManager>.I.GetCurrentScene() != GameManager.SceneState.WORLD) return false;
		WorldManager world = UnityEngine.Object.FindObjectOfType<WorldManager>();
		return world != null && world.State == WorldManager.STATE.MAIN;
	}

	/// <summary>
	/// Taps the title screen, as the player does to log in.
	/// </summary>
	public static void TapTitle()
	{
		if (EL_Singleton<TitleManager>.IsValid())
		{
			TitleManager title = EL_Singleton<TitleManager>.I;
			title.SendMessage("OnButtonPressed", title.GetComponentInChildren<EX2D_Button>(), SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Closes the notices that the title shows after the login bonus, as the player does.
	/// </summary>
	public static void CloseNotice()
	{
		if (EL_Singleton<NotificationManager>.IsValid())
		{
			NotificationManager notice = EL_Singleton<NotificationManager>.I;
			notice.SendMessage("OnPressedClose", notice.GetComponentInChildren<EX2D_Button>(), SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// One frame of the player's part on the way to the world map: at the title, tap it and close the notice.
	/// True when the world map is shown.
	/// </summary>
	public static bool PlayToWorld()
	{
		if (EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.TITLE_MAIN)
		{
			TapTitle();
			CloseNotice();
		}
		return IsWorldShown();
	}

	public static int Main(string[] args)
	{
		string host = null, data = null;
		int port = 8080;
		float seconds = 120f;
		bool quiet = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--host") host = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--port") port = int.Parse(args[++i]);
			else if (args[i] == "--seconds") seconds = float.Parse(args[++i]);
			else if (args[i] == "--quiet") quiet = true;
		}

		GameServer.GameServer server = null;
		if (host == null)
		{
			server = new GameServer.GameServer(data, port).Start();
			host = server.BaseUrl;
		}

		Host.LogToConsole = !quiet;
		Host.SceneLoaded += name => Console.WriteLine("[scene] " + name);
		Host.Requested += url => Console.WriteLine("[api] " + new Uri(url).AbsolutePath);
		Boot(host, Path.Combine(Path.GetTempPath(), "player"));

		GameManager.SceneState shown = GameManager.SceneState.NONE;
		bool reached = Host.RunUntil(() =>
		{
			if (EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.I.GetCurrentScene() != shown)
			{
				shown = EL_Singleton<GameManager>.I.GetCurrentScene();
				Console.WriteLine("[scene] " + shown);
			}
			return PlayToWorld();
		}, seconds);

		Console.WriteLine(reached ? "[player] the world map is shown" : "[player] stopped after " + seconds + " s");
		if (server != null) server.Stop();
		return reached ? 0 : 1;
	}
}
