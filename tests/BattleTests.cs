// Tests of the way into the quest battle (issue 7): from the world map the player picks an area, the area's stage list
// arrives from the server, and the player picks a stage, whose quest list the program then asks for. (The quest start,
// the battle and the result beyond it don't run yet: see the README / the branch's report.)
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static bool AreaShown()
	{
		return EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.AREA && EL_Singleton<AreaManager>.IsValid()
			&& EL_Singleton<AreaManager>.I.State == AreaManager.STATE.MAIN;
	}

	// The world map's area button, then the area's stage button, pressed as the player does.
	[Fact]
	public void PickingAnAreaAndAStageAsksForTheStagesQuests()
	{
		using (GameHost game = new GameHost())
		{
			Assert.True(game.RunUntil(Player.IsWorldShown, 60f));
			Assert.True(game.RunUntil(() =>
			{
				WorldArea area = Object.FindObjectsOfType<WorldArea>().FirstOrDefault();
				if (EL_Singleton<GameManager>.I.GetCurrentScene() == GameManager.SceneState.WORLD && EL_Singleton<GameManager>.I.CurrentState == GameManager.State.IDLE && area != null)
				{
					area.SendMessage("OnPressedButton", area.button_icon);
				}
				return AreaShown();
			}, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/dataresponse" && r.Data.Contains("\"a\":\"1\""));
			Assert.Equal(new[] { "Stage 1" }, Object.FindObjectsOfType<AreaStage>().Select(s => s.StageName));

			Object.FindObjectsOfType<AreaStage>().First().SendMessage("OnStagePressed", (EX2D_Button)null);
			Assert.True(game.RunUntil(() => EL_Singleton<GameManager>.I.GetQuestDataList() != null && EL_Singleton<GameManager>.I.GetQuestDataList().Count > 0, 20f));
			Assert.Contains(game.Server.Requests, r => r.Path == "/quest/list" && r.Query.Contains("stageid=101"));
			Assert.Equal(1001, ((QuestData)EL_Singleton<GameManager>.I.GetQuestDataList()[0]).id);
			Assert.Equal(GameManager.SceneState.AREA, EL_Singleton<GameManager>.I.GetCurrentScene());
		}
	}
}
