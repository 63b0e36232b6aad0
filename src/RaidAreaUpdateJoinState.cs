using System;

/// <summary>
/// ルームへの参加が決まったことをサーバーに伝える
/// </summary>
public class RaidAreaUpdateJoinState : AreaState
{
    /// <summary>
    /// Null until the server replies or the player cancels, which keeps this state active.
    /// </summary>
    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);
        RequestUpdateJoinState();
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

    /// <summary>
    /// Closes the socket and clears the quest cache, so the start state begins with nothing
    /// selected.
    /// </summary>
    private void CancelJoin()
    {
        m_Manager.DestroyWebSocket();
        EL_Singleton<RaidAreaDataHolder>.I.ResetQuestCacheData();
        m_NextState = typeof(RaidAreaStart);
    }

    private void RequestUpdateJoinState()
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        QuestData questData = holder.GetSelectQuestData();
        // Needs a selected quest and RoomData. Either being null throws here.
        NetworkRequestManager.GetInstance().RequestRaidUpdateJoinRoomState(OnUpdateJoinState, questData.id, holder.RoomData.roomID, holder.RoomData.dbID);
    }

    private void OnUpdateJoinState(int result)
    {
        // A negative result is a network error. "Yes" resends the same request and anything else
        // cancels the join.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (ret) =>
            {
                if (ret == DialogManager.RESULT_YES)
                {
                    RequestUpdateJoinState();
                }
                else
                {
                    this.CancelJoin();
                }
            }, 0);
            return;
        }

        // Only a successful reply moves on to connecting the socket.
        m_NextState = typeof(RaidAreaConnectSocket);
    }
}
