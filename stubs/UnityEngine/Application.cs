// Stands in for the Unity engine (Time, Debug, Application, Screen, SystemInfo): a plain stand-in, not the engine.
// Time advances with the player loop (UnityEngine.StandIn.Host.Step); scenes come from the table the host fills.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
		// the game's engine: the time scale as it is set, for waits and animations that run on real time
		public static float rawTimeScale { get { return s_TimeScale; } set { timeScale = value; } }


		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * s_TimeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogAssertion(object message) { Write(LogType.Assert, message, null); }
		public static void LogAssertion(object message, Object context) { Write(LogType.Assert, message, context); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, context, exception.ToString());
		}

		static void Write(LogType type, object message, Object context, string stackTrace = null)
		{
			string text = message == null ? "Null" : message.ToString();
			Host.Write(type, text, stackTrace ?? "");
			Application.Report(text, stackTrace ?? "", type);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback s_LogCallback;
		public static event LogCallback logMessageReceived { add { s_LogCallback += value; } remove { s_LogCallback -= value; } }
		[Obsolete] public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
		internal static void Report(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = s_LogCallback;
			if (cb != null) cb(condition, stackTrace, type);
		}

		// as Unity's editor reports it
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return Host.PersistentDataPath; } }
		public static string temporaryCachePath { get { return Host.TemporaryCachePath; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Host.QuitRequested = true; }

		// scenes: the table the host fills (Host.AddScene)
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_LoadedLevelName = "";
		static string s_Pending;
		static AsyncOperation s_PendingOp;

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		internal static void AddScene(string name, Action populate)
		{
			s_Scenes[name] = populate;
		}
		internal static void ClearScenes()
		{
			s_Scenes.Clear();
			s_LoadedLevelName = ""; s_Pending = null; s_PendingOp = null;
		}

		// the load happens at the end of this frame
		public static void LoadLevel(string name)
		{
			if (!s_Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			s_Pending = name;
			s_PendingOp = null;
			if (!PlayerLoop.s_InFrame) FinishLoadIfAsked();
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			if (!s_Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); op.m_Done = true; return op; }
			op.m_Progress = 0.9f;
			s_Pending = name;
			s_PendingOp = op;
			return op;
		}

		internal static void FinishLoadIfAsked()
		{
			if (s_Pending == null) return;
			if (s_PendingOp != null && !s_PendingOp.allowSceneActivation) return;
			string name = s_Pending;
			AsyncOperation op = s_PendingOp;
			s_Pending = null;
			s_PendingOp = null;
			LoadNow(name);
			if (op != null) { op.m_Progress = 1f; op.m_Done = true; }
		}

		internal static void LoadNow(string name)
		{
			PlayerLoop.DestroySceneObjects();
			s_LoadedLevelName = name;
			Host.OnSceneLoaded(name);
			s_Scenes[name]?.Invoke();
		}
	}

	public static class Screen
	{
		public static int width { get { return Host.ScreenWidth; } }
		public static int height { get { return Host.ScreenHeight; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef01234567"; } }
		public static int systemMemorySize { get { return 4096; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}
}
