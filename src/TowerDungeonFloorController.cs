using UnityEngine;

/// <summary>
/// 塔ダンジョンのクエスト中コントローラ. イベントUIアセットに今の階数を出す.
/// 階数は挑戦開始の階(currentFloor)にクエスト中の勝利数を足したもの.
/// </summary>
public class TowerDungeonFloorController : QuestEventControllerBase
{
    private TowerDungeonFloorData m_floorData = null;
    private exSpriteFont m_floorFont = null;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void SetUp(TowerDungeonFloorData floorData, int questWinCount)
    {
        m_floorData = floorData;
        m_floorFont = GetComponentInChildren<exSpriteFont>(true);
        SetCurrentFloorUI(questWinCount);
    }

    /// <summary>
    /// 今の階数の表示.
    /// </summary>
    public void SetCurrentFloorUI(int questWinCount)
    {
        // Nothing is drawn until SetUp has run, or if no exSpriteFont child exists, even an
        // inactive one.
        if (m_floorData == null || m_floorFont == null)
        {
            return;
        }
        // The number shown is the start floor plus this quest's wins, so starting on floor 5 with
        // 2 wins shows "7".
        m_floorFont.text = (m_floorData.currentFloor + questWinCount).ToString();
        m_floorFont.Commit();
    }
}
