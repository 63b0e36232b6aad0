// Stands in for the Unity engine: the host's side of the engine stand-in (not Unity's API; no game file sees it).
//
// UnityEngine.StandIn.Host, the API that stubs/Player and the tests call:
//   void AddScene(string name, Action populate)   what Application.LoadLevel(name) builds (populate makes the scene's objects)
//   void LoadScene(string name)                   loads a scene of the table at once (the first scene)
//   void AddPrefab(string path, Action<GameObject> populate)
//                                                 what the prefab at Resources path holds: populate gives the blank prefab,
//                                                 when it is loaded, the game's scripts, children and fields that it holds
//   void AddToPrefab(string path, Action<GameObject> populate)
//                                                 more that the prefab at that path holds, after what AddPrefab said (a part
//                                                 of the game that reads a prefab of another part's)
//   void AddText(string path, string text)        what the text asset at Resources path holds (an asset bundle's TextAsset
//                                                 that the game loads by name)
//   GameObject AddChild(GameObject parent, string name)
//                                                 a blank child of a prefab (or of a scene object), as the prefab holds it
//   event Action BeforeUpdate                     in each frame before Update: where the host presses the player's taps
//   void Type(string text)                        the text that the next TouchScreenKeyboard opened is typed with
//   int TypedLeft                                 the texts typed that no keyboard has taken yet
//   void Step(float deltaTime)                    one frame of the player loop; Time advances by deltaTime
//   bool RunUntil(Func<bool> done, float maxSeconds, float deltaTime = 1/30f)
//                                                 steps until done() is true (true) or maxSeconds of game time pass (false)
//   void Reset()                                  destroys every object; clears scenes, coroutines, invokes, time, input,
//                                                 loaded placeholders and the PlayerPrefs cache (for tests that run one
//                                                 after another in one process); the host's handlers below stay
//   event Action<string> SceneLoaded              each scene change, with the scene's name
//   event Action<LogType, string> Logged          each Debug.Log/LogWarning/LogError/LogException
//   event Action<string> Requested                each URL that a WWW asks for (HTTP or file://)
//   settings: PersistentDataPath, TemporaryCachePath (folders; made when set), ScreenWidth, ScreenHeight,
//             ResourcesPath (a folder read by Resources.Load before it falls back to blank placeholders),
//             LogToConsole (Debug.Log prints to the console; true by default), QuitRequested (set by Application.Quit)
//   input: Touches (the touches that Input reports this frame), MousePosition, MouseButtons (held buttons)
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
	public static class Host
	{
		static string s_PersistentDataPath, s_TemporaryCachePath;

		public static string PersistentDataPath
		{
			get
			{
				// the first read sets the default path without the setter: a change unloads PlayerPrefs, which may be loading now
				if (s_PersistentDataPath == null) { s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent"); Directory.CreateDirectory(s_PersistentDataPath); }
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Unload(); }
		}
		public static string TemporaryCachePath
		{
			get { if (s_TemporaryCachePath == null) TemporaryCachePath = Path.Combine(Path.GetTempPath(), "unity-standin", "cache"); return s_TemporaryCachePath; }
			set { s_TemporaryCachePath = value; Directory.CreateDirectory(value); }
		}
		public static string ResourcesPath { get; set; }
		public static int ScreenWidth { get; set; } = 640;
		public static int ScreenHeight { get; set; } = 1136;
		public static bool LogToConsole { get; set; } = true;
		public static bool QuitRequested { get; set; }

		public static event Action<string> SceneLoaded;
		public static event Action<LogType, string> Logged;
		public static event Action<string> Requested;

		public static readonly List<Touch> Touches = new List<Touch>();
		public static Vector3 MousePosition { get; set; }
		public static readonly HashSet<int> MouseButtons = new HashSet<int>();

		public static void AddScene(string name, Action populate) { Application.AddScene(name, populate); }
		public static void AddPrefab(string path, Action<GameObject> populate) { Resources.AddPrefab(path, populate); }
		public static void AddToPrefab(string path, Action<GameObject> populate) { Resources.AddToPrefab(path, populate); }
		public static void AddText(string path, string text) { Resources.AddText(path, text); }
		public static GameObject AddChild(GameObject parent, string name) { return Placeholders.Child(name, parent); }

		public static event Action BeforeUpdate;
		internal static void OnBeforeUpdate()
		{
			Action h = BeforeUpdate;
			if (h != null) h();
		}

		static readonly Queue<string> s_Typed = new Queue<string>();
		public static void Type(string text) { s_Typed.Enqueue(text); }
		public static int TypedLeft { get { return s_Typed.Count; } }
		internal static string TakeTyped(string opened) { return s_Typed.Count > 0 ? s_Typed.Dequeue() : opened; }
		public static void LoadScene(string name) { Application.LoadNow(name); }

		public static void Step(float deltaTime)
		{
			Input.BeginFrame();
			PlayerLoop.Step(deltaTime);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds, float deltaTime = 1f / 30f)
		{
			float elapsed = 0f;
			while (!done())
			{
				if (elapsed >= maxSeconds) return false;
				Step(deltaTime);
				elapsed += deltaTime;
			}
			return true;
		}

		// the player closes the app: every script gets OnApplicationQuit, as Unity sends it
		public static void Quit() { PlayerLoop.Quit(); }

		public static void Reset()
		{
			PlayerLoop.Reset();
			Application.ClearScenes();
			Time.Reset();
			Resources.Clear();
			PlayerPrefs.Unload();
			Touches.Clear();
			s_Typed.Clear();
			MouseButtons.Clear();
			MousePosition = Vector3.zero;
			QuitRequested = false;
		}

		internal static void OnSceneLoaded(string name)
		{
			Action<string> h = SceneLoaded;
			if (h != null) h(name);
		}

		internal static void OnRequested(string url)
		{
			Action<string> h = Requested;
			if (h != null) h(url);
		}

		internal static void Write(LogType type, string text, string stackTrace)
		{
			Action<LogType, string> h = Logged;
			if (h != null) h(type, text);
			if (!LogToConsole) return;
			if (type == LogType.Log) Console.WriteLine(text);
			else Console.WriteLine(type + ": " + text + (type == LogType.Exception && stackTrace.Length > 0 ? "\n" + stackTrace : ""));
		}
	}
}
