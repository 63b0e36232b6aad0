using System;

/// <summary>
/// 参加するルームを選ぶ（公開ルームの一覧かパスコード）
/// </summary>
public class RaidAreaSelectRoom : AreaState
{
    private RaidAreaRoomSelector m_RoomSelector;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/Raid/RaidAreaRoomSelector"));
        go.transform.SetParent(RaidAreaUIController.I.transform, false);
        m_RoomSelector = go.GetComponent<RaidAreaRoomSelector>();
        m_RoomSelector.AddListener(RequestRoomList);
        m_RoomSelector.Initialize();
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;

        // ルームを選んだ
        if (holder.SelectRoomInfo != null)
        {
            return typeof(RaidAreaLoadQuestData);
        }
        // 選ばずに戻った
        if (holder.IsRoomMaker)
        {
            // IsRoomMaker is reset to true by the error dialog's "No" button, which is how leaving
            // without a room is signalled.
            return typeof(RaidAreaStart);
        }

        return this.GetType();
    }

    public override void Exit()
    {
        // Removes the listener that Enter added, so the selector can no longer call into this
        // state once it has been exited.
        m_RoomSelector.RemoveListener(RequestRoomList);
        m_RoomSelector.DestroyChildUI();
        UnityEngine.Object.Destroy(m_RoomSelector.gameObject);
    }

    /// <summary>
    /// ルーム一覧の取得（フィルタとパスコードで絞る）
    /// </summary>
    private void RequestRoomList(Action onCompleted)
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        RaidAreaDataHolder.FilterInfo filterInfo = EL_Singleton<PlayersStatus>.I.GetRaidRoomFilterInfo();
        // A null pass code counts as empty. Empty searches with NORMAL, and any other code
        // searches with NEARING.
        string passCode = holder.InputPassCode ?? string.Empty;
        RaidAreaRoomList.SEARCHING_TYPE searchingType = string.IsNullOrEmpty(passCode) ? RaidAreaRoomList.SEARCHING_TYPE.NORMAL : RaidAreaRoomList.SEARCHING_TYPE.NEARING;

        NetworkRequestManager.GetInstance().RequestRaidGetRoomList((result, data) =>
        {
            // A negative result is a network error. onCompleted is not called, so the selector
            // keeps waiting unless the player retries.
            if (result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (ret) =>
                {
                    if (ret == DialogManager.RESULT_YES)
                    {
                        RequestRoomList(onCompleted);
                    }
                    else
                    {
                        // Declining a retry sets IsRoomMaker so that GetNextState returns to
                        // RaidAreaStart.
                        holder.IsRoomMaker = true;
                    }
                }, 0);
                return;
            }

            holder.RoomListData = data;
            // The list is stored before the callback so the selector reads fresh data.
            onCompleted();
        }, filterInfo.levelIdx, filterInfo.tagBit, filterInfo.bossId, filterInfo.difficultyIdx, holder.IsAndSearch ? 1 : 0, (int)searchingType, passCode);
    }
}
