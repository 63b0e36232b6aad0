using System;

/// <summary>
/// 選んだデッキでクエストに挑めるか確かめて、ルームを作る（参加者は参加状態を更新する）
/// </summary>
public class RaidAreaQuestCheck : AreaState
{
    // デッキコスト超過
    private const int ERROR_DECK_COST_OVER = -2;

    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        // The MP check is done locally before any request is sent. Failing it clears the deck
        // choice.
        if (!EL_Singleton<RaidAreaDataHolder>.I.HasEnoughMP())
        {
            RaidAreaUIController.I.OpenDialog(RaidAreaUIController.DialogType.OK, GameString.GetString("STAGE_ERROR_MP_MAX"), null, (_result) =>
            {
                this.BackToDeckSelect();
            });
            return;
        }

        RequestRaidChecker();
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

    private void BackToDeckSelect()
    {
        // -1 marks that no deck is chosen. RaidAreaJoinRoom also reads a negative value as "pick a
        // deck first".
        EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo = -1;
        m_NextState = typeof(RaidAreaSelectDeck);
    }

    private void RequestRaidChecker()
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        QuestData questData = holder.GetSelectQuestData();
        NetworkRequestManager.GetInstance().RequestRaidChecker(OnRaidChecker, questData.id, questData.raidDif, holder.SelectDeckNo, false);
    }

    private void OnRaidChecker(int result, UserStatusData userStatusData)
    {
        // Checked before the general negative case below, because -2 would otherwise show the
        // network retry dialog.
        if (result == ERROR_DECK_COST_OVER)
        {
            RaidAreaUIController.I.OpenDialog(RaidAreaUIController.DialogType.OK, GameString.GetString("STAGE_ERROR_DECK_COST"), null, (_result) =>
            {
                this.BackToDeckSelect();
            });
            return;
        }

        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (ret) =>
            {
                if (ret == DialogManager.RESULT_YES)
                {
                    RequestRaidChecker();
                }
                else
                {
                    this.BackToDeckSelect();
                }
            }, 0);
            return;
        }

        // When userStatusData is null, the current player status is kept as it is.
        if (userStatusData != null)
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
        }

        // Only the room maker creates a room. Other players go straight to updating their join
        // state.
        if (EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker)
        {
            RequestCreateRoom();
        }
        else
        {
            m_NextState = typeof(RaidAreaUpdateJoinState);
        }
    }

    private void RequestCreateRoom()
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        QuestData questData = holder.GetSelectQuestData();
        // Playing with friends searches as NEARING, otherwise NORMAL. The value is sent as an int.
        RaidAreaRoomList.SEARCHING_TYPE searchingType = holder.IsPlayFriend ? RaidAreaRoomList.SEARCHING_TYPE.NEARING : RaidAreaRoomList.SEARCHING_TYPE.NORMAL;
        NetworkRequestManager.GetInstance().RequestRaidCreateRoom(OnCreateRoom, questData.id, questData.raidDif, (int)searchingType, holder.SelectDeckNo);
    }

    private void OnCreateRoom(int result, int secondaryResult, RaidRoomData roomData)
    {
        // A success code without room data is handled like a network error. secondaryResult is
        // passed to the dialog.
        if (result < 0 || roomData == null)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (ret) =>
            {
                if (ret == DialogManager.RESULT_YES)
                {
                    RequestCreateRoom();
                }
                else
                {
                    this.BackToDeckSelect();
                }
            }, secondaryResult);
            return;
        }

        EL_Singleton<RaidAreaDataHolder>.I.RoomData = roomData;
        // The room maker goes on to open the room's socket.
        m_NextState = typeof(RaidAreaConnectSocket);
    }
}
