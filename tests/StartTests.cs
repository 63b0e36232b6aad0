using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	// The start: the splash, the scene "Main", the title, the login and the world map.
	[Fact]
	public void StartReachesTheWorldMap()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/register/checkregister");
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
