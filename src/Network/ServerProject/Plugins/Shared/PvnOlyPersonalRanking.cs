/*
 * Team-contribution ranking screen built on the guild event ranking: it retitles the screen,
 * returns to the guild main scene, and loads daily rankings for the player's team from the event
 * data, or total rankings for everyone.
 */
using UnityEngine;

public class PvnOlyPersonalRanking : GuildEvRanking
{
  protected override void initialize(RankInfo info, RankData playerData, RankData[] dataList)
  {
    base.initialize(info, playerData, dataList);

    m_dailyRankingName.Text = "チーム貢献度ランキング";
  }

  protected override void OnPressedBack(EX2D_Button btn)
  {
    // The back press is ignored unless the screen is in its RUN state.
    if (m_state != State.RUN)
    {
      return;
    }

    EL_Singleton< GameManager >.GetInstance().ChangeScene(
      GameManager.SceneState.GUILD_MAIN);
  }

  protected override void loadRankingDataCore()
  {
    PvnOlyEvData data = GameManager.GetInstance().GetPvnOlyEvData();

    // Daily pages are limited to the player's team by its id; total pages are not.
    if (m_rankType == RankType.DAILY)
    {
      GuildManager.GetInstance().loadRankingDataByTeam(GuildManager.RankingType.DAILY, m_pageNo, data.teamInfo.id, loadRankingDataComplete);
    }
    else
    {
      GuildManager.GetInstance().loadRankingData(GuildManager.RankingType.TOTAL, m_pageNo, loadRankingDataComplete);
    }

  }

  protected override void loadRankingDataComplete()
  {
    base.loadRankingDataComplete();
  }
}
