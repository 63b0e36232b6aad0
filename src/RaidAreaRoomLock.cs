/*
 * Runs the lock step that RaidAreaRoom enters when its battle start button is pressed. Enter asks
 * the server to lock the room, and a successful lock is followed by a room-info fetch. A
 * successful fetch updates the room UI and moves to RaidAreaWaitMemberReady. Failures either retry
 * the same call, fall back to RaidAreaRoom, or tear down the room and go to RaidAreaStart.
 */
using UnityEngine;

public class RaidAreaRoomLock : AreaState
{
	const int ERROR_FINISHED_EVENT = -100;
    const int ERROR_NOT_ENTER_TEAM = -14040106;
    const int ERROR_MAKE_QUIZ = -14040110;

    System.Type m_NextState;

    /*
    * ■ Enter
    */
    public override void Enter(RaidAreaManager manager) 
    {
        base.Enter(manager);

        RequestRoomLock();
    }


    /*
    * ■ GetNextState
    */
    public override System.Type GetNextState() 
    {
        if (m_NextState != null)
        {
            return m_NextState;
        }

        return this.GetType();
    }

    /***共通系パス***/
    void CancelRoom()
    {
        // This cancel also clears the chosen deck and enemy, so the start state begins with no
        // selection. It sets m_NextState directly, with no wait on pending calls.
        m_Manager.DestroyWebSocket();
        EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidRoom>();

        EL_Singleton<GameManager>.I.ReleaseShoutTexture();
        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo = -1;
        EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId = 0;
        m_NextState = typeof (RaidAreaStart);
    }
    /*
     * [システム分岐]
     * システム表示クリック失敗
     */
    void CancelRoomLock()
    {
        m_NextState = typeof (RaidAreaRoom);
    }
    /*
     * [正常系]
     * システム表示クリック成功
     */
    void WaitBattleStart()
    {
        m_NextState = typeof (RaidAreaWaitMemberReady);
    }

    /***API R関連メソッド***/

    void RequestRoomLock()
    {
        NetworkRequestManager.GetInstance().RequestRaidLockRoom(EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId, OnRequestRaidLockRoom);
    }

    private void RequestRoomInfo()
    {
        NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, EL_Singleton<RaidAreaDataHolder>.I.RoomData.roomID, EL_Singleton<RaidAreaDataHolder>.I.RoomData.dbID);
    }

    /*
     * レイドルーム鍵掛け完了
     */
    private void OnRequestRaidLockRoom(int result, RaidLockRoomData data)
    {
		// The event-ended code is checked before the general negative case, so it gets its own
		// dialog and no retry.
		if (result == ERROR_FINISHED_EVENT)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			//イベント期間終了のダイアログ表示。
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(DialogManager.ErrorCodeType.ONE_SELECT_DIALOG, GameString.GetString("RAID_ERROR_EVENT_FINISHED"), null, (_result) =>
			{
				CancelRoom();
			});
			return;
		}

        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorCodeType.RETRY, result, (ret) =>
            {
                if (ret == 1)
                {
                    NetworkRequestManager.GetInstance().RequestRaidLockRoom(EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId, OnRequestRaidLockRoom);
                }
                else if (result == ERROR_NOT_ENTER_TEAM || EL_Singleton<RaidAreaDataHolder>.I.IsTutorial)
                {
                    CancelRoom();
                }
                else
                {
                    CancelRoomLock();
                }
            }, 0);
            return;
        }

        // The lock succeeded, so the member list is refreshed before moving on.
        RequestRoomInfo();
    }

	/*
	 * レイドルーム情報取得完了
	 */
	private void OnRequestRaidGetRoomInfo(int result, RaidRoomInfoData raidRoomInfoData)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorCodeType.RETRY, result, (_result) =>
			{
				if (_result == 1)
				{
					NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, EL_Singleton<RaidAreaDataHolder>.I.RoomData.roomID, EL_Singleton<RaidAreaDataHolder>.I.RoomData.dbID);
				}
				else
				{
					CancelRoom();
				}
			}, 0);
			return;
		}

		var raid = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidRoom>();
		
		// Without the room UI there is nothing to update, so the room is cancelled.
		if (raid == null)
		{
			CancelRoom();
		}
		else
		{
			raid.OnUpdateMemberList(raidRoomInfoData);
			WaitBattleStart();
		}
	}
}
