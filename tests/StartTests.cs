using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// The start: the splash, the scene "Main", the title, the login and the world map, with no exception on the way.
	[Fact]
	public void StartReachesTheWorldMap()
	{
		using (GameHost game = new GameHost())
		{
			List<string> exceptions = new List<string>();
			// The handler is removed in finally, so a failed wait never leaves it on the static
			// event for later tests. Tests run one at a time (see the assembly attribute).
			Host.Logged += Logged;
			void Logged(LogType type, string text) { if (type == LogType.Exception) exceptions.Add(text); }
			try
			{
				Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			}
			finally { Host.Logged -= Logged; }
			// The check-register request must have gone out, so the world map was reached through
			// the login.
			Assert.Contains(game.Server.Requests, r => r.Path == "/register/checkregister");
			Assert.Empty(exceptions);
		}
	}

	// A server of a newer major version than the client's: the login stops at the title with the version dialog.
	[Fact]
	public void ANewerServerVersionStopsAtTheTitle()
	{
		// The server's version is set before the game starts, so the first check already sees it.
		using (GameHost game = new GameHost(server => server.ServerVersion = "2.0.0"))
		{
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.IsValid() && EL_Singleton<DialogManager>.I.GetDialog() != null, 30f));
			Assert.Equal(GameManager.SceneState.TITLE_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
			// The text is compared through GameString, so the check follows the table rather than
			// a fixed wording.
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SysFontText>(), text => text.Text == GameString.GetString("NETWORK_ERROR_VERSION"));
		}
	}

	// A login that the server answers with maintenance (-999) stops at the title with the maintenance dialog.
	[Fact]
	public void MaintenanceAtLoginStopsAtTheTitle()
	{
		using (GameHost game = new GameHost(server => server.SetAnswer("/register/checkregister", "{\"result\":-999}")))
		{
			Assert.True(game.RunUntil(() => EL_Singleton<DialogManager>.IsValid() && EL_Singleton<DialogManager>.I.GetDialog() != null, 30f));
			Assert.Equal(GameManager.SceneState.TITLE_MAIN, EL_Singleton<GameManager>.I.GetCurrentScene());
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SysFontText>(), text => text.Text == GameString.GetString("MAINTENANCE"));
		}
	}
}
