/*
 * Joins a recruited raid room. The room ids come from the selected room info, or else from the
 * stored room data, and are sent with the quest id and friend flag. A successful reply stores the
 * returned room data, creates the web socket, and goes either to deck selection or straight to the
 * join-state update. Each known error code shows a message and returns to RaidAreaStart, except a
 * finished event, which goes to the WORLD scene. Any other code offers a retry.
 */
using System;

/// <summary>
/// 募集していた討伐に参加する
/// </summary>
public class RaidAreaJoinRoom : AreaState
{
    /// <summary>
    /// Set by GoNextState or CancelJoin, possibly within Enter itself, and picked up by the state
    /// machine on the next Update.
    /// </summary>
    private Type m_NextState;

    // 討伐イベントが終了した
    private const int ERROR_FINISHED_EVENT = -100;

    // 存在しないチーム
    private const int ERROR_NOT_EXIST_ROOM = -14040102;

    // 人数が上限に達している
    private const int ERROR_FULL_TEAM_MEMBER = -14040104;

    // 既にエリア遷移が始まっている
    private const int ERROR_ALLREADY_STARTED = -14040107;  

    // 公開設定だから募集待ち状態にできない
    private const int ERROR_ROOM_PUBLIC = -12110;           

    // アプリバージョンが違う
    private const int ERROR_ROOM_APP_VER = -800;

    // イベントの募集Time過ぎ
    private const int ERROR_EVENT_LIMIT_TIME = -101;        

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);
        this.RequestJoinRoom();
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
    /// A negative SelectDeckNo sends the player to RaidAreaSelectDeck; zero or more goes to
    /// RaidAreaUpdateJoinState.
    /// </summary>
    private void GoNextState()
    {
        if(RaidAreaDataHolder.I.SelectDeckNo < 0){
            m_NextState = typeof(RaidAreaSelectDeck);
        }else{
            m_NextState = typeof(RaidAreaUpdateJoinState);
        }

        // The socket is created and the room sync flag reset only after a successful join, before
        // the next state is entered.
        m_Manager.CreateWebSocket(false);
        RaidManager.I.ResetReceivedRoomSyncFlag();
    }

    /// <summary>
    /// Drops the cached quest data so RaidAreaStart begins without the abandoned room.
    /// </summary>
    private void CancelJoin()
    {
        RaidAreaDataHolder.I.ResetQuestCacheData();
        m_NextState = typeof(RaidAreaStart);
    }

    private void RequestJoinRoom()
    {
        // Both ids stay 0 only on the cancel path, which returns before any request is sent.
        int roomID = 0;
        int dbRoomID = 0;

        // SelectRoomInfo takes priority over RoomData; with neither, the join is cancelled without
        // a request.
        if (RaidAreaDataHolder.I.SelectRoomInfo != null)
        {
            roomID = RaidAreaDataHolder.I.SelectRoomInfo.roomID;
            dbRoomID = RaidAreaDataHolder.I.SelectRoomInfo.dbID;
        }
        else if (RaidAreaDataHolder.I.RoomData != null)
        {
            roomID = RaidAreaDataHolder.I.RoomData.roomID;
            dbRoomID = RaidAreaDataHolder.I.RoomData.dbID;
        }
        else
        {
            this.CancelJoin();
            return;
        }

        QuestData questData = RaidAreaDataHolder.I.GetSelectQuestData();
        bool isFriend = RaidAreaDataHolder.I.IsPlayFriend;
        NetworkRequestManager.GetInstance().RequestRaidJoinRoom(OnReceiveRaidJoinRoom, questData.id, roomID, dbRoomID, isFriend);
    }

    private void OnReceiveRaidJoinRoom(int result, RaidRoomData data)
    {
        if(result == AbstractNetworkAction.RESULT_OK)
        {
            // Stored before GoNextState so the following states see the joined room.
            RaidAreaDataHolder.I.RoomData = data;
            this.GoNextState();
        }
        else if(result == ERROR_FINISHED_EVENT)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_EVENT_FINISHED"), null,
                                    (_result) =>
                                    {
                                        // The only error that leaves the raid area for the WORLD
                                        // scene instead of cancelling the join.
                                        m_Manager.GameManagerChangeScene(GameManager.SceneState.WORLD);
                                    });

        }
        else if(result == ERROR_NOT_EXIST_ROOM)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_TEAM_NOT_EXIST"), null,
                                        (_result) =>
                                        {
                                            this.CancelJoin();
                                        });
        }
        else if (result == ERROR_FULL_TEAM_MEMBER)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_FULL_TEAM_MEMBER"), null,
                                        (_result) =>
                                        {
                                            this.CancelJoin();
                                        });

        }
        else if(result == ERROR_ALLREADY_STARTED)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_ALLREADY_STARTED"), null,
                                        (_result) =>
                                        {
                                            this.CancelJoin();
                                        });
        }
        else if(result == ERROR_ROOM_PUBLIC)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_ROOM_PUBLIC"), null,
                                        (_result) =>
                                        {
                                            this.CancelJoin();
                                        });
        }
        else if(result == ERROR_ROOM_APP_VER)
        {
            // The version error uses the shared invalid-version dialog, then cancels like the
            // other errors.
            Utils.ShowInvalidVersionDialog(GameString.GetString("RAID_ICON_ERROR_VERSION"), () => CancelJoin());
        }
        else if(result == ERROR_EVENT_LIMIT_TIME)
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("RAID_ERROR_QUEST_CLOSED"), null,
                                       (_result) =>
                                       {
                                           this.CancelJoin();
                                       });
        }
        else
        {
            // リトライ
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (ret) =>
            {
                if (ret == DialogManager.RESULT_YES)
                {
                    this.RequestJoinRoom();
                }
                else
                {
                    this.CancelJoin();
                }
            });
        }
    }
}
