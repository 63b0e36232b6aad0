using System;

/// <summary>
/// バトル中の切断から戻った時に、ルームのWebSocketにつなぎ直す
/// </summary>
public class RaidAreaReconnectSocket : AreaState
{
    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
        EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

        // Passes true here, while the first connect in RaidAreaConnectSocket and RaidAreaJoinRoom
        // passes false.
        m_Manager.CreateWebSocket(true);
        // the battle's assets, let go when the dropped battle ended, are loaded again as the room's first connect loads them
        m_Manager.PreLoadingAssetData(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
        m_Manager.WaitConnectWebSocket(WaitConnectCompleted);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        if (m_NextState != null)
        {
            return m_NextState;
        }

        return this.GetType();
    }

    private void WaitConnectCompleted(bool isSuccess)
    {
        if (isSuccess)
        {
            m_NextState = typeof(RaidAreaLoadReconnectData);
            return;
        }

        // Yes retries through RaidAreaRoomReconnect. Any other answer goes to the fatal scene,
        // with no route back to the area start.
        RaidAreaUIController.I.OpenDialog(RaidAreaUIController.DialogType.OK_CANCEL, GameString.GetString("EV_RAID_NETWORK_ERROR"), null, (_result) =>
        {
            if (_result == DialogManager.RESULT_YES)
            {
                // リトライ
                m_NextState = typeof(RaidAreaRoomReconnect);
            }
            else
            {
                m_Manager.GameManagerChangeScene(GameManager.SceneState.FATAL);
            }
        });
    }
}
