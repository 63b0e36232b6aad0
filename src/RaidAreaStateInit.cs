using System;

/// <summary>
/// 討伐エリアに入った時のステート（エリアを作り、始めるステートを決める）
/// </summary>
public class RaidAreaStateInit : AreaState
{
    /// <summary>
    /// Decided once in Enter and never null afterwards.
    /// </summary>
    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        m_Manager.CreateRaidArea();
        m_Manager.PlayAreaBgm();

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        // The order of checks matters. Reconnecting after a disconnect in battle wins over a
        // rematch, and a rematch wins over returning from deck editing.
        if (gameManager.GetCurrentScene() == GameManager.SceneState.REBOOT_RAID_BATTLE)
        {
            // バトル中の切断からの復帰
            holder.IsRestart = true;
            m_NextState = typeof(RaidAreaRoomReconnect);
        }
        else if (gameManager.HasRematchRoomData)
        {
            // 再挑戦
            m_NextState = typeof(RaidAreaRematchStart);
        }
        else if (gameManager.getIsFromeDeckScene())
        {
            // デッキ編集から戻ってきた
            holder.SetDataFromDeckJump();
            // The holder is restored from the deck jump first, so deck selection starts with the
            // earlier choices.
            m_NextState = typeof(RaidAreaSelectDeck);
        }
        else
        {
            m_NextState = typeof(RaidAreaStart);
        }
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        return m_NextState;
    }
}
