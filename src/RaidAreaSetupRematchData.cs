using System;

/// <summary>
/// 再挑戦：前のバトルのデッキで、建ったルームに入る
/// </summary>
public class RaidAreaSetupRematchData : AreaState
{
    /// <summary>
    /// Stays null while Enter is waiting on the error dialog, which keeps this state active.
    /// </summary>
    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        // クエストID（敵ID）は前のバトルのもの
        holder.SelectEnemyId = gameManager.GetRematchQuestID();
        // The previous enemy's quest is no longer available. The player returns to the start only
        // after closing the dialog.
        if (holder.GetSelectQuestData() == null)
        {
            RaidAreaUIController.I.OpenDialog(RaidAreaUIController.DialogType.OK, GameString.GetString("RAID_ERROR_QUEST_CLOSED"), null, (_result) =>
            {
                m_NextState = typeof(RaidAreaStart);
            });
            return;
        }

        holder.SelectDeckNo = gameManager.GetMainDeckNo();
        holder.RoomData = gameManager.GetRematchRoomData();
        holder.IsRoomMaker = gameManager.IsRematchHost();
        // Clears the stored rematch room once it has been copied into the holder.
        gameManager.SetRematchRoomData(null);

        // 前のルームの接続は切って、新しいルームにつなぐ
        m_Manager.DestroyWebSocket();

        // ルームを建てたリーダーはそのまま接続、ほかのメンバーはルームに参加する
        m_NextState = holder.IsRoomMaker ? typeof(RaidAreaConnectSocket) : typeof(RaidAreaJoinRoom);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        // Set either at the end of Enter or by the error dialog's close callback.
        if (m_NextState != null)
        {
            return m_NextState;
        }

        return this.GetType();
    }
}
