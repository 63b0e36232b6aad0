/*
 * Opens the raid room. Enter creates the web socket, preloads the quest's assets, and builds and
 * registers the RaidRoom UI with the room data and any event character image and NPC line. It then
 * removes the top and bottom menus and waits for the socket to connect. On success the room is
 * joined and the state moves to RaidAreaRoom. On failure, a timeout dialog clears the socket, room
 * UI and quest cache, then leads back to RaidAreaStart.
 */
using System;

public class RaidAreaConnectSocket : AreaState
{
    private RaidRoom m_RaidRoomUI;
    private Type m_NextState;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);
        m_Manager.CreateWebSocket(false);
        QuestData questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
        m_Manager.PreLoadingAssetData(questData);
        UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/Raid/RaidRoom"));
        go.transform.SetParent(RaidAreaUIController.I.transform, false);
        m_RaidRoomUI = go.GetComponent<RaidRoom>();
        
        // These stay null and empty unless the event has a small character image, in which case
        // the room gets that image and the NPC line.
        UnityEngine.Texture2D eventCharaTexture = null;
        string talkText = string.Empty;

        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.GetInstance();
        RaidAreaData.EventInfo eventInfo = holder.RaidAreaData.eventInfo;

        // イベントキャラ画像がある場合
        if (eventInfo != null && !string.IsNullOrEmpty(eventInfo.smallCharaImg))
        {
            eventCharaTexture = holder.GetSmallCharaImg();
            talkText = eventInfo.roomNpcSerif;
        }

        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        gameMgr.ReleaseShoutTexture();
        gameMgr.ReleaseEventShoutThumbnailTexture();
        m_RaidRoomUI.Initialize(RaidAreaDataHolder.I.RoomData, eventCharaTexture, talkText);

        // Registering makes the room the top UI, so the UI beneath it is told to disable touch.
        RaidAreaUIController.I.RegisterUI(m_RaidRoomUI);
        EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
        EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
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
            m_RaidRoomUI.RoomJoin();
            m_NextState = typeof(RaidAreaRoom);
        }
        else
        {
            RaidAreaUIController.I.OpenDialog(DialogManager.TYPE_OK, GameString.GetString("NETWORK_ERROR_TIMEOUT_OK"), null,
                                                 (_result) =>
                                                 {
                                                     this.CancelRoom();
                                                 });
        }
    }

    /// <summary>
    /// Undoes Enter's setup (socket, room UI, cached quest data) before returning to RaidAreaStart.
    /// </summary>
    private void CancelRoom()
    {
        m_Manager.DestroyWebSocket();
        RaidAreaUIController.I.DestroyUI<RaidRoom>();
        RaidAreaDataHolder.I.ResetQuestCacheData();
        m_NextState = typeof(RaidAreaStart);
    }
}
