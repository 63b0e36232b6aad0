using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The program as the host joins it, for one test: the game-server stand-in on a free port (its default data, with
// the test's own answers over it) and the game booted by stubs/Player, stepped in real time.
public sealed class GameHost : IDisposable
{
	public readonly GameServer.GameServer Server;

	// account: another device's (its answers under the data folder's accounts/ACCOUNT/), else the player's own
	public GameHost(Action<GameServer.GameServer> answers = null, string account = null)
	{
		Server = new GameServer.GameServer();
		Server.Log = TextWriter.Null;
		// The test's answers are set before Start, so they stand over the default data from the
		// first request on.
		if (answers != null) answers(Server);
		Server.Start();
		Host.LogToConsole = false;
		// Cleared before the boot, so nothing kept in memory by the last test reaches this one.
		FreshProcess();
		// A new folder per host, so no files are shared between tests.
		Player.Boot(Server.BaseUrl, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), account);
		// the image cache's folder, which the game takes once for the process's life: this start's
		ImageCache.IMAGECACHE_PATH = Application.temporaryCachePath;
	}

	// Boots the program to the world map: the server's default data with the test's own answers over it, the player's own
	// device or another's.
	public static GameHost StartAtWorld(Action<GameServer.GameServer> answers = null, string account = null)
	{
		GameHost game = new GameHost(answers, account);
		// Booting to the world map takes longer than a screen change, hence 60 seconds.
		Assert.True(game.RunUntil(Player.IsWorldShown, 60f), "the world map was not shown");
		return game;
	}

	// The live objects of that script that are on screen.
	public static T[] Shown<T>() where T : Component
	{
		// FindObjectsOfType may return objects whose parents are inactive; only those active in
		// the hierarchy are kept.
		return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	}

	// A field of a script (its own or its base classes'), as the screen holds it.
	public static T Field<T>(object script, string name)
	{
		// DeclaredOnly does not see a base class's private fields, so each class is asked in turn,
		// up to object.
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(script);
		}
		// A wrong name fails here, naming the script, rather than coming back as null.
		throw new MissingFieldException(script.GetType().Name, name);
	}

	// Steps the player loop at 30 frames a second of game time, as the Player runs it (each frame waits for the
	// server's replies in flight), until done() holds or the seconds pass.
	public bool RunUntil(Func<bool> done, float seconds)
	{
		return Host.RunUntil(done, seconds);
	}

	// The player taps the button of that name (or path ending) once it is on screen, through the Player's taps:
	// true when it was pressed within the seconds.
	public bool Tap(string name, float seconds = 20f)
	{
		Player.Tap(name);
		// False when the steps are not done in time; the tap may then still be waiting.
		return RunUntil(() => Player.StepsLeft == 0, seconds);
	}

	// The player drags the button of that name onto the other (held, then let go over it), through the Player's drags.
	public bool Drag(string name, string onto, float seconds = 20f)
	{
		Player.Drag(name, onto);
		return RunUntil(() => Player.StepsLeft == 0, seconds);
	}

	// The player types the text into the next keyboard or text field that the game opens.
	public bool Type(string text, float seconds = 20f)
	{
		Player.Type(text);
		return RunUntil(() => Player.StepsLeft == 0, seconds);
	}

	// Each test is a new start of the program: the request manager and the local data in memory that the game keeps
	// for the process's life go with the objects of the last test.
	public static void FreshProcess()
	{
		Host.Reset();
		// The request manager of the last test is dropped, so it is not reused by this one.
		typeof(NetworkRequestManager).GetField("manager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(EditCardManager).GetField("userCardDataListCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Every private static field of Game.SaveData is taken to be a dictionary; one that is
		// not, or is null, throws here.
		foreach (FieldInfo field in typeof(GameManager).Assembly.GetType("Game.SaveData").GetFields(BindingFlags.NonPublic | BindingFlags.Static))
		{
			((IDictionary)field.GetValue(null)).Clear();
		}
	}

	// The paths of the pages that the web view stand-in opens (its LoadURL lines) while the steps run, in turn.
	public static System.Collections.Generic.List<string> PagesOpened(Action steps)
	{
		System.Collections.Generic.List<string> pages = new System.Collections.Generic.List<string>();
		// A log line reads "WebViewObject: LoadURL" and then the URL. Its third word is the URL,
		// of which only the path is kept, without the query.
		Action<LogType, string> logged = (type, text) => { if (text.StartsWith("WebViewObject: LoadURL ")) pages.Add(new Uri(text.Split(' ')[2]).AbsolutePath); };
		Host.Logged += logged;
		// The handler is taken off even when a step throws, so later logs are not gathered.
		try { steps(); }
		finally { Host.Logged -= logged; }
		return pages;
	}

	public void Dispose()
	{
		// The program is stopped before the server, so its last requests still find an answer.
		Host.Reset();
		Server.Stop();
	}
}
