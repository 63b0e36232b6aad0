// Stands in for the host: what Unity's player does for this game around its scripts. It makes the first scene's
// object (SplashScreen), tells the engine stand-in what the scene "Main" holds and what the prefabs hold (Prefabs/),
// points the game's HOST and IMGHOST at the game-server stand-in (a setting: --host URL, else the stand-in is started
// here on 127.0.0.1 with its default data, and with it the WebSocket relay stand-in that its answers name for raid and
// co-op rooms, on --relay-port), runs the player loop and takes the player's taps: on the way it taps the title and
// closes the notice after the login bonus, then presses each --tap button in turn once it is on screen, at a player's
// pace (once read, a second apart, after the game's answer, after the text typed), and types each --type text into the
// next keyboard that the game opens (the one that the tap before opened), and drags each --drag button (or a shown part
// of one) onto the other (a button, or a shown object of that name).
// It stops when the world map is shown (without taps) or when its taps are done and the screen has settled, or after
// --seconds, and prints each scene change, each API path that the game calls and each tap.
//
// Usage: Player [--host URL] [--data FOLDER] [--port N] [--relay-port N] [--account NAME] [--seconds N] [--quiet]
//               [--tap NAME] [--type TEXT] [--drag NAME ONTO] ...
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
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
	public static void Boot(string host, string persistentDataPath, string account = null)
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(persistentDataPath, "persistent");
		Host.TemporaryCachePath = Path.Combine(persistentDataPath, "cache");
		Host.ResourcesPath = ResourcesFolder;
		AbstractNetworkAction.HOST = host;
		AbstractNetworkAction.IMGHOST = host;

		Host.AddScene("Main", BuildMain);
		PrefabContent.Add();
		s_Steps.Clear();
		s_Typing = false;
		s_TypedUntil = 0f;
		s_TappedAt = -TapSeconds;
		s_Held = null;
		Host.BeforeUpdate -= PressSteps;
		Host.BeforeUpdate += PressSteps;
		s_Clock = null;
		Host.BeforeUpdate -= KeepPace;
		Host.BeforeUpdate += KeepPace;
		s_RequestedFrame = -2;
		Host.Requested -= Requested;
		Host.Requested += Requested;

		// a device that has registered before keeps its guest token; --account is another device's (a second player),
		// but for the new device, which has none until the server answers its registration (or its takeover) with one
		if (account != null && account != GameServer.GameServer.NewDevice) PlayerPrefs.SetString(AbstractNetworkAction.GUESTUSERTOKEN, account);
		else if (account == null && !PlayerPrefs.HasKey(AbstractNetworkAction.GUESTUSERTOKEN))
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
		// the 2D UI's camera: orthographic, sized to the screen as the dialog camera (what a map shows in its view)
		manager.UICamera.orthographic = true;
		uiCamera.AddComponent<ResizeCamera>();
		manager.FieldCamera = fieldCamera.AddComponent<Camera>();
		manager.BattleCamera = battleCamera.AddComponent<Camera>();
		manager.UICameraDialog = dialogCamera.GetComponent<Camera>();

		gui.AddComponent<EX2D_GUIController>().GUICamera = manager.UICamera;
		gui.AddComponent<EX2D_SwipeController>();
		new GameObject("PhoneTypeAdjustManager").AddComponent<PhoneTypeAdjustManager>();
		new GameObject("ItemShop").AddComponent<ItemShop>();
		new GameObject("FaderManager").AddComponent<FaderManager>();
		new GameObject("DialogManager").AddComponent<DialogManager>();
		new GameObject("SoundManager").AddComponent<SoundManager>();
		new GameObject("PlayersStatus").AddComponent<PlayersStatus>();
		new GameObject("Coop2PManager").AddComponent<Coop2PManager>();
		new GameObject("BattleDataManager").AddComponent<BattleDataManager>();
		new GameObject("WorkManager").AddComponent<WorkManager>();
		new GameObject("AtlasBundleManager").AddComponent<AtlasBundleManager>();
		new GameObject("BattleBundleManager").AddComponent<BattleBundleManager>();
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

	// the player's steps still to do: a button's name to tap, or a text to type (typed: true)
	static readonly Queue<KeyValuePair<bool, string>> s_Steps = new Queue<KeyValuePair<bool, string>>();

	/// <summary>
	/// The player taps the button of that name (or whose path ends so, e.g. "Dialog/Yes", or whose label reads the text
	/// in quotes, e.g. "\"A\"") once it is on screen.
	/// </summary>
	public static void Tap(string name) { s_Steps.Enqueue(new KeyValuePair<bool, string>(false, name)); }

	/// <summary>
	/// The player types the text into the next keyboard or text field that the game opens.
	/// </summary>
	public static void Type(string text) { s_Steps.Enqueue(new KeyValuePair<bool, string>(true, text)); }

	/// <summary>
	/// The player drags the button of that name onto the other: pressed and held, then let go over it.
	/// </summary>
	public static void Drag(string name, string onto) { s_Steps.Enqueue(new KeyValuePair<bool, string>(false, name + DragOnto + onto)); }

	// between the two names of a drag step
	const string DragOnto = " onto ";

	/// <summary>
	/// The steps not done yet (0: every tap pressed, every text typed).
	/// </summary>
	public static int StepsLeft { get { return s_Steps.Count; } }

	/// <summary>
	/// The next step not done yet, as --tap NAME or --type TEXT, or null.
	/// </summary>
	public static string NextStep
	{
		get { return s_Steps.Count == 0 ? null : (s_Steps.Peek().Key ? "--type " : s_Steps.Peek().Value.Contains(DragOnto) ? "--drag " : "--tap ") + s_Steps.Peek().Value; }
	}

	/// <summary>
	/// The live, active, enabled button of that name (or path ending) that is on screen, the one made last, or null.
	/// NAME#N is the Nth of them in the order made, where one prefab is copied into several buttons of one name.
	/// </summary>
	public static EX2D_Button FindButton(string name, bool inView = false)
	{
		int nth = Nth(ref name);
		EX2D_Button found = null;
		foreach (EX2D_Button button in UnityEngine.Object.FindObjectsOfType<EX2D_Button>())
		{
			if (!button.enabled || !button.ButtonEnable || !Named(button.transform, name) || inView && !InView(button.transform)) continue;
			found = button;
			if (--nth == 0) return found;
		}
		return nth > 0 ? null : found;
	}

	// NAME#N: N (the Nth in the order made), NAME left; else 0
	static int Nth(ref string name)
	{
		int nth = 0, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
		return nth;
	}

	// the object of that name, or whose path is or ends in it; "TEXT" (in quotes): the button whose label reads TEXT, as
	// the player reads it (a quiz's answer)
	static bool Named(Transform t, string name)
	{
		if (name.Length > 1 && name[0] == '"' && name[name.Length - 1] == '"')
		{
			SysFontText label = t.GetComponent<EX2D_Button>() != null ? t.GetComponentInChildren<SysFontText>() : null;
			return label != null && label.Text == name.Substring(1, name.Length - 2);
		}
		string path = PathOf(t);
		return t.name == name || path == name || path.EndsWith("/" + name);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	// NAME@X,Y: the button NAME touched at the point X,Y from its middle, in its own units (a picture touched where the
	// quiz reads the touch); else the name, touched at its middle
	static string TouchPoint(string name, out Vector3 point)
	{
		point = Vector3.zero;
		int at = name.LastIndexOf('@');
		string[] xy = at > 0 ? name.Substring(at + 1).Split(',') : null;
		if (xy == null || xy.Length != 2 || !float.TryParse(xy[0], out point.x) || !float.TryParse(xy[1], out point.y)) return name;
		return name.Substring(0, at);
	}

	// A press as EX2D_GUIController's Update makes it after its raycast hit the button: pressed, released, its callback;
	// touched off its middle, the touch's point is the input's (Input.mousePosition).
	static void Press(EX2D_Button button, Vector3 point = default(Vector3))
	{
		Vector3 at = button.transform.position;
		if (point != Vector3.zero) Host.MousePosition = EL_Singleton<GameManager>.I.UICamera.WorldToScreenPoint(at = button.transform.TransformPoint(point));
		button.OnPressed(at);
		button.OnReleased(at);
		button.InvokeCallBack();
		Console.WriteLine("[tap] " + PathOf(button.transform));
	}

	// In each frame, before the scripts' Update: the next step, if its button is on screen or a keyboard took its text;
	// else, at the title, the player's part on the way to the world map (tap the title, close the notice).
	static void PressSteps()
	{
		// the touch of the screen made in the frame before is let go (the screen read it in this frame's Update)
		if (s_Touching) { Host.MouseButtons.Remove(0); s_Touching = false; }
		if (EL_Singleton<EX2D_GUIController>.IsValid() && (!EX2D_GUIController.I.ControllerEnabled || !EX2D_GUIController.I.enable)) return;
		// the master fader's board takes the touch while it fades (a scene change, a screen that waits for the server)
		if (EL_Singleton<FaderManager>.IsValid() && FaderManager.I.isFading(FaderManager.TYPE.MASTER)) return;
		if (s_Steps.Count > 0)
		{
			KeyValuePair<bool, string> step = s_Steps.Peek();
			if (step.Key)
			{
				if (Host.TypedLeft == 0 && !s_Typing) { Host.Type(step.Value); s_Typing = true; }
				else if (Host.TypedLeft == 0) { s_Steps.Dequeue(); s_Typing = false; s_TypedUntil = Time.time + TypingSeconds * step.Value.Length; Console.WriteLine("[type] " + step.Value); }
				return;
			}
			int onto = step.Value.IndexOf(DragOnto);
			if (onto >= 0)
			{
				DragStep(step.Value.Substring(0, onto), step.Value.Substring(onto + DragOnto.Length));
				return;
			}
			// a player reads the screen before tapping (the screen's buttons slide in, and its code takes no press before):
			// the button is pressed once it has been on screen for ReadSeconds
			Vector3 point;
			EX2D_Button button = FindButton(TouchPoint(step.Value, out point));
			// a stage's quest list takes a press only once its last quest has come in (a long list takes longer than that)
			if (button != null && button.GetComponentInParent<StageQuest>() != null && !StageManager.I.IsEnable()) button = null;
			// in battle the player watches a card's special skill play out (but answers the quizzes of a skill of the quiz
			// kind), and taps a card (its skill), or a supporter's skill button, when the quiz waits for the player: at the
			// genre select or in the quiz, once it is shown
			QuizManager.State battle = EL_Singleton<QuizManager>.IsValid() ? QuizManager.I.GetState() : QuizManager.State.GenreSelect;
			if (battle == QuizManager.State.SpecialSkill && button != null && button.GetComponentInParent<SSQuizController>() == null
				&& button.GetComponentInParent<SSRightBrainQuizController>() == null) button = null;
			if (button != null && (button.GetComponentInParent<Card>() != null || button.GetComponentInParent<ButtonStartingBase>() != null)
				&& (!EL_Singleton<QuizManager>.IsValid() || battle != QuizManager.State.GenreSelect && battle != QuizManager.State.Quiz)) button = null;
			// and a quest event's rules (over the battle) at the genre select
			if (button != null && button.GetComponentInParent<QuestEventControllerBase>() != null && battle != QuizManager.State.GenreSelect) button = null;
			if (button != null && QuizWaits(button)) button = null;
			// the guild's rank history takes no press while its page's lines slide in or out (its touch block)
			GuildEventRankHistory history = button != null ? button.GetComponentInParent<GuildEventRankHistory>() : null;
			if (history != null && (bool)typeof(GuildEventRankHistory).GetField("m_touchBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(history)) button = null;
			if (button != s_Seen) { s_Seen = button; s_SeenAt = Time.time; }
			if (button != null && Time.time - s_SeenAt >= ReadSeconds && Time.time >= s_TypedUntil && Time.time >= s_TappedAt + TapSeconds && Time.frameCount >= s_RequestedFrame + 2)
			{
				s_Seen = null;
				s_Steps.Dequeue();
				s_TappedAt = Time.time;
				// the text typed next goes to the keyboard that this press opens
				if (s_Steps.Count > 0 && s_Steps.Peek().Key && !s_Typing) { Host.Type(s_Steps.Peek().Value); s_Typing = true; }
				Press(button, point);
				return;
			}
			// else a screen (a prefab's copy, NAME(Clone)) that is no button and reads the touch itself (Input's mouse button,
			// as the EVE event's result closes on a touch): the screen touched for a frame
			GameObject screen = button == null && Time.time >= s_TappedAt + TapSeconds ? FindScreen(step.Value) : null;
			if (screen != null)
			{
				s_Steps.Dequeue();
				s_TappedAt = Time.time;
				Host.MouseButtons.Add(0);
				s_Touching = true;
				Console.WriteLine("[tap] " + PathOf(screen.transform));
				return;
			}
			// else a part that takes the touch on its own collider, no button (Unity sends it OnMouseUpAsButton)
			Collider touched = button == null && Time.time >= s_TappedAt + TapSeconds ? FindTouched(step.Value) : null;
			if (touched != null)
			{
				s_Steps.Dequeue();
				s_TappedAt = Time.time;
				touched.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				Console.WriteLine("[tap] " + PathOf(touched.transform));
				return;
			}
			// the player's own tap is on screen: the start's taps wait
			if (button != null) return;
		}
		if (EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.TITLE_MAIN)
		{
			EX2D_Button start = FindButton(TitleStart);
			EX2D_Button close = FindButton(NoticeClose);
			if (start != null && start != s_TitleTapped) Press(s_TitleTapped = start);
			else if (close != null) Press(close);
		}
	}
	static bool s_Typing;
	static bool s_Touching;

	// A quiz's answer (or a part of one, as a slide quiz's strip) takes a press or a drag once its quiz is shown and waits
	// for the answer, as the quiz's own buttons check: not while the quiz opens (its state Pre) nor once it is judged.
	static bool QuizWaits(EX2D_Button button)
	{
		return button.GetComponentInParent<Quiz.Base>() != null && !QuizManager.I.IsQuizButtonEnableState();
	}

	// The live, active, enabled collider of that name (or path ending) on an object that is no button, or null.
	static Collider FindTouched(string name)
	{
		foreach (Collider touched in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			if (touched.enabled && touched.GetComponent<EX2D_Button>() == null && Named(touched.transform, name)) return touched;
		}
		return null;
	}

	// The live, active copy of a prefab of that name (NAME(Clone)) that is no button, or null.
	static GameObject FindScreen(string name)
	{
		if (!name.EndsWith("(Clone)")) return null;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.gameObject.activeInHierarchy && t.GetComponent<EX2D_Button>() == null && Named(t, name)) return t.gameObject;
		}
		return null;
	}

	// A drag as EX2D_GUIController makes it: the button pressed and held (longer than a card cell waits before it takes
	// a press as a drag), then let go over the other, whose own callback is not called.
	static void DragStep(string name, string onto)
	{
		if (s_Held == null)
		{
			// else a shown part of a button (a slide quiz's character on its strip): the button pressed at the part's point
			EX2D_Button button = FindButton(name);
			Transform at = button != null ? button.transform : FindOnto(name);
			if (button == null && at != null) button = at.GetComponentInParent<EX2D_Button>();
			if (button == null || QuizWaits(button)) return;
			button.OnPressed(at.position);
			s_Held = button;
			s_HeldSince = Time.unscaledTime;
			return;
		}
		Transform target = FindOnto(onto, true);
		// a deck's cell takes the card once the deck has slid in (the deck arrows slide the next one in)
		EditDeckWindow deck = target != null ? target.GetComponentInParent<EditDeckWindow>() : null;
		if (target == null || Time.unscaledTime - s_HeldSince < HoldSeconds || deck != null && deck.IsDeckSliding) return;
		s_Steps.Dequeue();
		s_Held.OnReleased(target.position);
		Console.WriteLine("[drag] " + PathOf(s_Held.transform) + " -> " + PathOf(target));
		s_Held = null;
	}

	// Where a drag is let go: over the button of that name, else over the shown object of that name (or path ending, NAME#N
	// the Nth in the order made), a part of the screen that is no button (a quiz's choice let go over its left arrow);
	// inView: only those within the screen, where the player's finger can be (not the deck slid away beside the one shown).
	static Transform FindOnto(string name, bool inView = false)
	{
		EX2D_Button button = FindButton(name, inView);
		if (button != null) return button.transform;
		int nth = Math.Max(Nth(ref name), 1);
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (Named(t, name) && (!inView || InView(t)) && --nth == 0) return t;
		}
		return null;
	}

	// Within the UI camera's view.
	static bool InView(Transform t)
	{
		Vector3 point = EL_Singleton<GameManager>.I.UICamera.WorldToViewportPoint(t.position);
		return point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f;
	}
	static EX2D_Button s_Held;
	static float s_HeldSince;
	const float HoldSeconds = 0.5f;
	static EX2D_Button s_TitleTapped, s_Seen;
	static float s_SeenAt;
	const float ReadSeconds = 1f;

	// The relay's packets come in real time: while one of the game's sockets (a raid or co-op room's) is live, a frame
	// goes no faster than the clock, so that the other members' packets arrive within the seconds that the game waits.
	static void KeepPace()
	{
		if (UnityEngine.Object.FindObjectOfType<QuizWebSocketBase>() == null) { s_Clock = null; return; }
		if (s_Clock == null) { s_Clock = Stopwatch.StartNew(); s_ClockStart = Time.realtimeSinceStartup; }
		double ahead = Time.realtimeSinceStartup - s_ClockStart - s_Clock.Elapsed.TotalSeconds;
		if (ahead > 0) Thread.Sleep((int)(ahead * 1000));
	}
	static Stopwatch s_Clock;
	static float s_ClockStart;
	// the player waits for the game's answer: no tap before the frame after the one that took the server's reply
	static int s_RequestedFrame;
	static void Requested(string url) { s_RequestedFrame = Time.frameCount; }
	// the player types a character in half a second: the next tap comes when the text is typed
	const float TypingSeconds = 0.5f;
	static float s_TypedUntil;
	// the player's taps come a second apart at least (a dialog slides away in less, as the login quiz's explanation)
	const float TapSeconds = 1f;
	static float s_TappedAt;

	// the title's start button and the notice's close button (Prefabs/Start.cs)
	public const string TitleStart = "TitleMain(Clone)/Start";
	public const string NoticeClose = "Notification(Clone)/Close";

	// Each dialog as it opens, once, with the texts that it shows: [dialog] NAME: TEXT | TEXT
	static void PrintDialogs()
	{
		foreach (DialogBase dialog in UnityEngine.Object.FindObjectsOfType<DialogBase>())
		{
			if (!s_Printed.Add(dialog)) continue;
			List<string> texts = new List<string>();
			foreach (SysFontText text in dialog.GetComponentsInChildren<SysFontText>())
			{
				if (!string.IsNullOrEmpty(text.Text)) texts.Add(text.Text.Replace("\n", " "));
			}
			Console.WriteLine("[dialog] " + dialog.name + ": " + string.Join(" | ", texts));
		}
	}
	static readonly HashSet<DialogBase> s_Printed = new HashSet<DialogBase>();

	public static int Main(string[] args)
	{
		string host = null, data = null, account = null;
		int port = 8080, relayPort = 8081;
		float seconds = 120f;
		bool quiet = false;
		List<KeyValuePair<bool, string>> steps = new List<KeyValuePair<bool, string>>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--host") host = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--port") port = int.Parse(args[++i]);
			else if (args[i] == "--relay-port") relayPort = int.Parse(args[++i]);
			else if (args[i] == "--account") account = args[++i];
			else if (args[i] == "--seconds") seconds = float.Parse(args[++i]);
			else if (args[i] == "--quiet") quiet = true;
			else if (args[i] == "--tap") steps.Add(new KeyValuePair<bool, string>(false, args[++i]));
			else if (args[i] == "--type") steps.Add(new KeyValuePair<bool, string>(true, args[++i]));
			else if (args[i] == "--drag") { steps.Add(new KeyValuePair<bool, string>(false, args[i + 1] + DragOnto + args[i + 2])); i += 2; }
		}

		GameServer.GameServer server = null;
		RaidRelay.Relay relay = null;
		if (host == null)
		{
			relay = new RaidRelay.Relay(relayPort).Start();
			server = new GameServer.GameServer(data, port) { RelayPort = relay.Port }.Start();
			host = server.BaseUrl;
		}

		// the screen has settled when no scene has changed, no API path was called and nothing was tapped for a while
		float lastChange = 0f;
		Host.LogToConsole = !quiet;
		Host.SceneLoaded += name => { Console.WriteLine("[scene] " + name); lastChange = Time.time; };
		Host.Requested += url => { Console.WriteLine("[api] " + new Uri(url).AbsolutePath); lastChange = Time.time; };
		// the device's storage: one for each port and account, so that players on one machine keep their own; the new
		// device's starts empty at each run
		string storage = Path.Combine(Path.GetTempPath(), "player", account == null ? port.ToString() : port + "-" + account);
		if (account == GameServer.GameServer.NewDevice && Directory.Exists(storage)) Directory.Delete(storage, true);
		Boot(host, storage, account);
		foreach (KeyValuePair<bool, string> step in steps) s_Steps.Enqueue(step);

		GameManager.SceneState shown = GameManager.SceneState.NONE;
		int left = StepsLeft;
		bool reached = Host.RunUntil(() =>
		{
			if (EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.I.GetCurrentScene() != shown)
			{
				shown = EL_Singleton<GameManager>.I.GetCurrentScene();
				Console.WriteLine("[scene] " + shown);
				lastChange = Time.time;
			}
			if (StepsLeft != left) { left = StepsLeft; lastChange = Time.time; }
			PrintDialogs();
			if (steps.Count == 0) return IsWorldShown();
			return StepsLeft == 0 && Time.time - lastChange >= 3f;
		}, seconds);

		if (reached) Console.WriteLine(steps.Count == 0 ? "[player] the world map is shown" : "[player] taps done, scene " + shown);
		else Console.WriteLine("[player] stopped after " + seconds + " s" + (NextStep != null ? ", waiting for " + NextStep : ""));
		if (server != null) server.Stop();
		if (relay != null) relay.Stop();
		return reached ? 0 : 1;
	}
}
