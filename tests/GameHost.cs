using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

// The program as the host joins it, for one test: the game-server stand-in on a free port (its default data, with
// the test's own answers over it) and the game booted by stubs/Player, stepped in real time.
public sealed class GameHost : IDisposable
{
	public readonly GameServer.GameServer Server;

	public GameHost(Action<GameServer.GameServer> answers = null)
	{
		Server = new GameServer.GameServer();
		Server.Log = TextWriter.Null;
		if (answers != null) answers(Server);
		Server.Start();
		Host.LogToConsole = false;
		FreshProcess();
		Player.Boot(Server.BaseUrl, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		GiveBottomMenu();
	}

	// The bottom menu's prefab as it holds its manager and its six buttons (an EX2D_Button and a sprite each, named as
	// OnMenuPressed reads them): the project has no prefabs, and the world map's menu comes up only after this one.
	static void GiveBottomMenu()
	{
		const string prefab = "Prefabs/BottomMenu/BottomMenu";
		GameObject menu = (GameObject)Resources.Load(prefab);
		menu.AddComponent<BottomMenuManager>().Button = new[] { "Quest", "Tournament", "Card", "Gacha", "Raid", "Shop" }.Select(name =>
		{
			GameObject button = (GameObject)Resources.Load(prefab + "/" + name);
			button.transform.parent = menu.transform;
			button.AddComponent<EX2D_Button>();
			button.AddComponent<exSprite>();
			return button;
		}).ToArray();
	}

	// Steps the player loop at 30 frames a second of real time (the replies of the server arrive in real time)
	// until done() holds or the seconds pass.
	public bool RunUntil(Func<bool> done, float seconds)
	{
		const float frame = 1f / 30f;
		for (float elapsed = 0f; elapsed < seconds; elapsed += frame)
		{
			if (done()) return true;
			Host.Step(frame);
			Thread.Sleep(TimeSpan.FromSeconds(frame));
		}
		return done();
	}

	// Each test is a new start of the program: the request manager and the local data in memory that the game keeps
	// for the process's life go with the objects of the last test.
	public static void FreshProcess()
	{
		Host.Reset();
		typeof(NetworkRequestManager).GetField("manager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		foreach (FieldInfo field in typeof(GameManager).Assembly.GetType("Game.SaveData").GetFields(BindingFlags.NonPublic | BindingFlags.Static))
		{
			((IDictionary)field.GetValue(null)).Clear();
		}
	}

	public void Dispose()
	{
		Host.Reset();
		Server.Stop();
	}
}
