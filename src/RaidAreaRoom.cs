/*
 * Drives the raid waiting room as one state of the raid area. Enter hooks the UI callbacks and
 * WebSocket events, sends the user's status and queues a room-info request. Update runs the
 * per-frame work in order: it ages the exclude timers, sends at most one queued room-info request
 * at a time, and hands over a requested next state only once every API call counted in
 * m_ApiRequestCount has been answered. Click, API-reply and socket handlers either queue more
 * room-info requests or set m_RequestNextState, and the manager reads the result through
 * GetNextState. Exit unbinds the socket events and the UI listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RaidAreaRoom : AreaState
{
    /// <summary>
    /// Room screen fetched in Enter. When it is null, Enter cancels the room and Exit skips
    /// removing the listeners.
    /// </summary>
    RaidRoom m_RaidRoomUI;
    private ExcludeTimer m_ExcludeTimer = new ExcludeTimer();
    /// <summary>
    /// Tracks user IDs that the room info lists but the socket member list lacks. The two lists are
    /// parallel: index i in memberIdList pairs with index i in timerList, so every add or remove
    /// touches both lists.
    /// </summary>
    private class ExcludeTimer
    {
        /// <summary>
        /// Seconds each registered member may stay unmatched. Update subtracts frame time, so the
        /// count-down drops below zero just after 30 seconds.
        /// </summary>
        private const float TIMEOUT = 30;
        private List<long> memberIdList = new List<long>();
        private List<float> timerList = new List<float>();
        public bool ContainsMember(long memberId)
        {
            return memberIdList.Contains(memberId);
        }
        /// <summary>
        /// Does not check for duplicates, so the caller tests ContainsMember first.
        /// </summary>
        public void RegisterMember(long memberId)
        {
            memberIdList.Add(memberId);
            timerList.Add(TIMEOUT);
        }
        /// <summary>
        /// Removes only the first match. An ID that is not in the list leaves both lists untouched.
        /// </summary>
        public void DeleteMember(long memberId)
        {
            int targetIndex = -1;
            for (int i = 0; i < memberIdList.Count; i++)
            {
                if (memberId == memberIdList[i])
                {
                    targetIndex = i;
                    break;
                }
            }
            if (targetIndex >= 0)
            {
                memberIdList.RemoveAt(targetIndex);
                timerList.RemoveAt(targetIndex);
            }
        }
        public void Update(float deltaTime)
        {
            for (int i = 0; i < timerList.Count; i++)
            {
                timerList[i] -= deltaTime;
            }
        }
        /// <summary>
        /// True as soon as any timer is strictly below zero. A timer at exactly zero still counts
        /// as in time.
        /// </summary>
        public bool HasTimeOutMember()
        {
            return timerList.Where(o => o < 0).ToArray().Length > 0;
        }
        public void Clear()
        {
            memberIdList.Clear();
            timerList.Clear();
        }
    }
    
    /// <summary>
    /// Pending room-info fetches. The head entry stays queued while its request is in flight and is
    /// dequeued by OnRequestRaidGetRoomInfo, so only one fetch runs at a time and later requests
    /// wait behind it.
    /// </summary>
    private Queue<RoomInfoRequest> m_RoomInfoReqestQueue = new Queue<RoomInfoRequest>();
    private class RoomInfoRequest
    {
        /// <summary>
        /// Set once the head request has been sent, so Update does not resend it on later frames.
        /// </summary>
        public bool isRequested = false;
    }

    /// <summary>
    /// m_NextState is what GetNextState reports. m_RequestNextState holds a wanted transition until
    /// the pending API calls have finished.
    /// </summary>
    System.Type m_NextState;
    System.Type m_RequestNextState;

    private RaidRoomInfoData.RoomMemberData m_DetailRequestedMemberData;
    /// <summary>
    /// Counts API calls sent but not yet answered. It goes up at each send and down first thing in
    /// each reply handler.
    /// </summary>
    private int m_ApiRequestCount = 0;
    /// <summary>
    /// Set when a room-ready message arrives while API calls are pending, so the member-ready
    /// message is sent later from Update.
    /// </summary>
    private bool m_IsRequestSendMemberReady = false;
    /// <summary>
    /// Set by CancelRoom and DisconnectError. It stops new room-info fetches and suppresses repeat
    /// error dialogs.
    /// </summary>
    private bool m_IsDisconnected = false;
    
    /*
    * ■ Enter
    */
    public override void Enter(RaidAreaManager manager) 
    {
        base.Enter(manager);

        m_RaidRoomUI = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidRoom>();
        // Without the room UI this state cannot run, so it leaves at once through CancelRoom and
        // binds no socket events.
        if (m_RaidRoomUI == null)
        {
            CancelRoom();
            return;
        }
        m_RaidRoomUI.AddListenr( OnClickBackButton,
                                   OnClickBattleStartButton,
                                   OnClickPublicButton,
                                   OnRequestMemberDetailData);

        
        RaidManager.GetInstance().SendUserStatusInfo();
        // Only the room maker or leader pushes a room sync after the status info.
        if (EL_Singleton<RaidAreaDataHolder>.I.IsRoomMakerOrLeader())
        {
            EL_Singleton<RaidManager>.I.SendRoomSync();
        }
		BindWebSocket();

        // Only queues the request. Update sends it on a later frame.
        RequestRoomInfo();
    }


    /*
    * ■ Update
    */
    public override void Update(float deltaTime) 
    {
        // Timers age first, so a member who stays missing past the timeout ends the room before
        // anything else runs this frame.
        m_ExcludeTimer.Update(deltaTime);
        if (m_ExcludeTimer.HasTimeOutMember())
        {
            DisconnectError(GameString.GetString("RAID_ERROR_NOT_ENTER_TEAM"));
            // Cleared so the timeout does not fire again on the following frames.
            m_ExcludeTimer.Clear();
            return;
        }
        if (m_IsDisconnected == false && m_RoomInfoReqestQueue.Count > 0)
        {
            // Peek leaves the entry queued, and the reply handler dequeues it.
            var requested = m_RoomInfoReqestQueue.Peek();
            if (requested.isRequested == false)
            {
                if (EL_Singleton<RaidAreaDataHolder>.I.RoomData != null)
                {
                    requested.isRequested = true;
                    NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, EL_Singleton<RaidAreaDataHolder>.I.RoomData.roomID, EL_Singleton<RaidAreaDataHolder>.I.RoomData.dbID);
                    m_ApiRequestCount++;
                }
                else
                {
                    // Without room data there is nothing to ask for, so every pending request is
                    // dropped.
                    m_RoomInfoReqestQueue.Clear();
                }
            }
        }

        // The transition waits until every sent API call has been answered. Example: CancelRoom
        // during a member-detail fetch (count 1) is applied only after OnCompleteMemberDetail
        // brings the count to 0.
        if (m_ApiRequestCount <= 0 && m_RequestNextState != null)
        {
            m_NextState = m_RequestNextState;
            m_RequestNextState = null;
            // The member-ready message deferred by OnWSRoomReady goes out together with the
            // released transition.
            if (m_IsRequestSendMemberReady)
            {
                RaidManager.GetInstance().GetWebSocket().SendMemberReady();
                m_IsRequestSendMemberReady = false;
            }
        }
        else if (m_Manager.IsPreloading == false && m_Manager.IsPreloadSuccess == false)
        {
            m_Manager.DestroyWebSocket();
            DisconnectError(GameString.GetString("NETWORK_ERROR_OK"));
        }
    }


    /*
    * ■ GetNextState
    */
    public override System.Type GetNextState() 
    {
        // The state stays itself until Update has copied a released transition into m_NextState.
        if (m_NextState != null)
        {
            return m_NextState;
        }
        
        return this.GetType();
    }

    
    /*
    * ■ Exit
    */
    public override void Exit() 
    {
        // Socket handlers are removed before the UI check, so they are released whether or not the
        // listeners were added.
        UnbindWebSocket();
        if (m_RaidRoomUI == null)
        {
            return;
        }
        m_RaidRoomUI.RemoveListenr ( OnClickBackButton,
                                        OnClickBattleStartButton,
                                        OnClickPublicButton,
                                        OnRequestMemberDetailData);
    }

    /***共通パス***/
    void CancelRoom()
    {
        // Marks the room disconnected first, so Update stops sending room-info requests and
        // DisconnectError opens no further dialogs. The move to RaidAreaStart is only requested
        // and waits for pending API calls.
        m_IsDisconnected = true;
        m_Manager.DestroyWebSocket();
        EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidRoom>();

        EL_Singleton<GameManager>.I.ReleaseShoutTexture();
        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        EL_Singleton<RaidAreaDataHolder>.I.ResetQuestCacheData();
        m_RequestNextState = typeof (RaidAreaStart);
    }

    /*
     * [正常系]
     * リーダーがシステム表示をクリック(サーバーから受け取る)
     */
    void LockRoom()
    {
        // Requested, not immediate: Update applies it once m_ApiRequestCount reaches zero.
        m_RequestNextState = typeof (RaidAreaRoomLock);
    }
    /*
     * [正常系]
     * 他人がシステム表示をクリック
     */
    void WaitLeaderReady()
    {
        m_RequestNextState = typeof (RaidAreaWaitLeaderReady);
    }

    /***API R関連メソッド***/

    private void RequestRoomInfo()
    {
        // Only enqueues. Several calls in a row lead to several fetches, sent one after another.
        var reqState = new RoomInfoRequest();
        m_RoomInfoReqestQueue.Enqueue(reqState);
    }

    private void RequestRoomPublic(int tag = 0)
    {
        // When speed mode is both enabled for the room and switched on in the game manager, a
        // fixed bit is ORed into the tag. The combined tag is captured by the callback, so a retry
        // resends it, and ORing the bit again leaves the value unchanged.
        if(EL_Singleton<RaidAreaDataHolder>.I.IsEnableBattleSpeedMode() && EL_Singleton<GameManager>.I.IsRaidSpeedMode)
        {
            tag |= 32768;
        }

        NetworkRequestManager.GetInstance().requestRaidValidatePublicRoom(EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId, tag, (ret, state) => OnCompleteValidatePublicRoom(ret, tag, state));
        m_ApiRequestCount++;
    }

    private void RequestMemberDetail(RaidRoomInfoData.RoomMemberData memberData)
    {
        // Only one requested member is remembered. A second request before the reply replaces it,
        // and the reply is matched to whichever member is stored at that time.
        m_DetailRequestedMemberData = memberData;
        NetworkRequestManager.GetInstance().requestFriendDetail(memberData.userID, OnCompleteMemberDetail);
        m_ApiRequestCount++;
    }


    /***WS関連メソッド***/
    private void BindWebSocket()
    {
        var webSocket = RaidManager.GetInstance().GetWebSocket();
        
        webSocket.OnShout += OnWSRecvEmotionStamp;
        webSocket.OnShoutNew += OnWSRecvNewEmotionStamp;
        webSocket.OnValidatePublicRoom += OnWSValidatePublicRoom;
        webSocket.OnRoomReady += OnWSRoomReady;
        webSocket.OnLoginStatusChange += OnWSLoginStatusChange;
        webSocket.HeartbeatDisconnected += OnHartbeetDisconnect;
        webSocket.OnNodeMemberNum += OnWSNodeMemberNum;
        webSocket.OnSelectDeck += OnWSSelectDeck;
        // A closed socket is handled the same way as a lost heartbeat.
        webSocket.SetWSClosed( (int code)=>{
            OnHartbeetDisconnect();
        } );
    }
    private void UnbindWebSocket()
    {
        var webSocket = RaidManager.GetInstance().GetWebSocket();

        // The socket may already have been destroyed, for example by CancelRoom, and then there is
        // nothing to unbind.
        if (webSocket == null)
        {
            return ;
        }

        if (webSocket.OnShout != null) webSocket.OnShout -= OnWSRecvEmotionStamp;
        if (webSocket.OnShoutNew != null) webSocket.OnShoutNew -= OnWSRecvNewEmotionStamp;
        if (webSocket.OnValidatePublicRoom != null) webSocket.OnValidatePublicRoom -= OnWSValidatePublicRoom; 
        if (webSocket.OnRoomReady != null) webSocket.OnRoomReady -= OnWSRoomReady;
        if (webSocket.OnLoginStatusChange != null) webSocket.OnLoginStatusChange -= OnWSLoginStatusChange;
        if (webSocket.HeartbeatDisconnected != null) webSocket.HeartbeatDisconnected -= OnHartbeetDisconnect;
        if (webSocket.OnNodeMemberNum != null) webSocket.OnNodeMemberNum -= OnWSNodeMemberNum;
        if (webSocket.OnSelectDeck != null) webSocket.OnSelectDeck -= OnWSSelectDeck;
        // Clears the close callback, so a later close no longer reaches this state.
        webSocket.SetWSClosed(null);
    }

	/*
	 * レイドルーム情報取得完了
	 */
	private void OnRequestRaidGetRoomInfo(int result, RaidRoomInfoData raidRoomInfoData)
	{
		// The count and the queue head are released before the error check, so a failed fetch does
		// not block the queue. A retry enqueues a fresh request.
		m_ApiRequestCount--;

        m_RoomInfoReqestQueue.Dequeue();

		if (result < 0)
		{
			EL_Singleton<GameManager>.GetInstance().SetLoading(false);
			// Choosing retry (1) queues a new fetch, and any other choice cancels the room.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorCodeType.RETRY, result, (_result) =>
			{
				if (_result == 1)
				{
					RequestRoomInfo();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().SetLoading(false);
					CancelRoom();
				}
			}, 0);
			return;
		}

        if(EL_Singleton<RaidAreaDataHolder>.I.RoomData != null )
        {
            EL_Singleton<RaidAreaDataHolder>.I.RoomData.tags = raidRoomInfoData.Tags;
            // Speed mode is recomputed after the server's tags are copied into the room data.
            EL_Singleton<RaidManager>.I.UpdateSpeedMode();
        }

        // When the UI reports false, another fetch is queued instead of the public-room setup. The
        // member timer checks below still run.
        bool exist = m_RaidRoomUI.OnUpdateMemberList(raidRoomInfoData);
        if(exist == false)
        {
            RequestRoomInfo();
        }
        else if(raidRoomInfoData.isRoomPublic 
                && EL_Singleton<RaidAreaDataHolder>.I.RoomData != null
                && string.IsNullOrEmpty( EL_Singleton<RaidAreaDataHolder>.I.RoomData.passCode)==false)
        {
            // Reached when the room is public but a pass code is still stored locally. The code is
            // cleared in the room data and on the socket, and the UI is set up with an empty pass
            // code.
            if(EL_Singleton<RaidAreaDataHolder>.I.RoomData != null)
            {
                EL_Singleton<RaidAreaDataHolder>.I.RoomData.passCode = string.Empty;
            }
            EL_Singleton<RaidManager>.I.GetWebSocket().SetPassCode(string.Empty);
            long myID = EL_Singleton<RaidManager>.I.GetWebSocket().GetMyID();
            // Starts from the local socket ID. For each logged-in member whose loginTime is below
            // that ID, it takes that member's ID, so the last such member in list order wins.
            foreach(var memberData in EL_Singleton<RaidManager>.I.MemberDataList)
            {
                if (memberData.isLogout)
                {
                    continue;
                }
                if( memberData.loginTime < EL_Singleton<RaidManager>.I.GetWebSocket().GetMyID())
                {
                    myID = memberData.memberID;
                }
            }
            m_RaidRoomUI.SetupRoomMode(string.Empty, myID);
        }

        foreach (var member in raidRoomInfoData.memberList)
        {
            // Entries whose memberID and loginTime are both zero are skipped.
            if (member.memberID == 0 && member.loginTime == 0)
            {
                continue;
            }
            bool inMemberData = EL_Singleton<RaidManager>.I.IsIncludeWebSocketMemberList(member.memberID);
            bool isMe = EL_Singleton<RaidAreaDataHolder>.I.IsMe(member.userID);
            // A listed member who is neither on the socket member list nor the local user starts a
            // timeout. Once they appear on that list, their timer is dropped. Example: a member
            // missing from three fetches in a row keeps a single timer, because ContainsMember
            // prevents a second registration.
            if (inMemberData == false && isMe == false)
            {
                if (m_ExcludeTimer.ContainsMember(member.userID) == false)
                {
                    m_ExcludeTimer.RegisterMember(member.userID);
                }
            }
            else
            {
                if (m_ExcludeTimer.ContainsMember(member.userID))
                {
                    m_ExcludeTimer.DeleteMember(member.userID);
                }
            }
        }

		//ルームロック中してたら
		if (raidRoomInfoData.roomStatus == RaidRoomInfoData.ROOM_STATUS.LOCK)
		{
			//Wsに受信メッセージ数を確認する
            var ws = RaidManager.GetInstance().GetWebSocket();
            // The socket is asked for its member count only while the room is locked. The reply
            // goes to OnWSNodeMemberNum.
            if( ws != null )
            {
				ws.RequestNodeMemberNum();
			}
		}
	}

    private void OnCompleteValidatePublicRoom(int result, int tag, int publicState)
    {
        m_ApiRequestCount--;

        // A failure, or any publicState other than 1, offers a retry with the same tag. Declining
        // re-enables the touch input that OnClickPublicButton disabled.
        if (result < 0 || publicState != 1)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorCodeType.RETRY, result, (ret) =>
            {
                if (ret == 1)
                {
                    RequestRoomPublic(tag);
                }
                else
                {
                    m_RaidRoomUI.OnEnableTouch();
                }
            }, 0);
            return;
        }
        
        // The socket broadcast is sent only after the API call has succeeded.
        RaidManager.GetInstance().GetWebSocket().SendValidatePublicRoom(tag);
        m_RaidRoomUI.OnEnableTouch(); 
    }

    private void OnCompleteMemberDetail(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail)
    {
        m_ApiRequestCount--;

        if (result < 0)
        {
            // A non-zero dialog result resends the request for the stored member, while zero
            // leaves the detail unloaded.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorCodeType.RETRY, result, (_result) =>
            {
                if (_result == 0)
                {

                }
                else
                {
                    RequestMemberDetail(m_DetailRequestedMemberData);
                }
            }, 0);
            return;
        }
        m_RaidRoomUI.OnCompleteLoadFriendDataComplete(result,
                                   m_DetailRequestedMemberData.memberID,
                                   userData,
                                   userStatusData,
                                   userQuizRecordDataList,
                                   userBattleRecordData,
                                   friendFollowingNum,
                                   isFollowing,
                                   isFollower,
                                   pvnRecordDataList,
                                   messagePossibility,
                                   greetingFlag,
                                   bestGenreId,
                                   leaderCardDetail);
        // Cleared once the UI has received the data.
        m_DetailRequestedMemberData = null;
    }

    private void OnClickBackButton()
    {
        CancelRoom();
    }

    private void OnClickBattleStartButton()
    {
        LockRoom();
    }

    private void OnClickPublicButton(int tag)
    {
        m_RaidRoomUI.OnDisableTouch();
        RequestRoomPublic(tag);
    }

    private void OnRequestMemberDetailData(RaidRoomInfoData.RoomMemberData data)
    {
        RequestMemberDetail(data);
    }

    private void OnHartbeetDisconnect()
    {
        DisconnectError(GameString.GetString("RAID_ERROR_NOT_ENTER_TEAM"));
    }

    private void DisconnectError(string message)
    {
        // Opens at most one dialog: the flag is set right after opening it, and CancelRoom runs
        // only when the dialog is closed.
        if (m_IsDisconnected)
        {
            return;
        }
        EL_Singleton<RaidAreaUIController>.I.OpenDialog(DialogManager.ErrorCodeType.ONE_SELECT_DIALOG, message, null, (_result) =>
        {
            CancelRoom();
        });
        m_IsDisconnected = true;
    }

    private void OnWSRecvEmotionStamp( RaidWebSocket.CommonData commonData, RaidShoutData shoutData )
    {
        m_RaidRoomUI.OnRecvEmotionStamp( commonData, shoutData );
    }

    private void OnWSRecvNewEmotionStamp( RaidWebSocket.CommonData commonData, NewShoutData shoutData )
    {
        m_RaidRoomUI.OnRecvNewEmotionStamp( commonData, shoutData );
    }


    void OnWSValidatePublicRoom(RaidWebSocket.CommonData commonData, RaidRoomPublicData data)
    {
		if(EL_Singleton<RaidAreaDataHolder>.I.RoomData != null)
        {
            EL_Singleton<RaidAreaDataHolder>.I.RoomData.passCode = string.Empty;
            EL_Singleton<RaidAreaDataHolder>.I.RoomData.tags = data.tags;
        }
        EL_Singleton<RaidManager>.I.GetWebSocket().SetPassCode(string.Empty);
		m_RaidRoomUI.OnValidatePublicRoom(commonData);
    }

    void OnWSLoginStatusChange(RaidWebSocket.CommonData commonData, RaidLoginStatusData raidLoginStatusData)
    {
		// Repeats the status announcement from Enter and refetches room info whenever a login
		// status changes.
		RaidManager.GetInstance().SendUserStatusInfo();
        if (EL_Singleton<RaidAreaDataHolder>.I.IsRoomMakerOrLeader())
        {
            EL_Singleton<RaidManager>.I.SendRoomSync();
        }
        RequestRoomInfo();
    }

    void OnWSRoomReady(RaidWebSocket.CommonData commonData, RaidRoomInfoData infoData, bool isBattleSpeedMode)
    {
        // The member-ready message goes out at once only when no API call is pending. Otherwise
        // the flag defers it to Update, which sends it when the move to RaidAreaWaitLeaderReady is
        // released.
        if (m_ApiRequestCount <= 0)
        {
            EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendMemberReady();
        }
        else
        {
            m_IsRequestSendMemberReady = true;
        }

        EL_Singleton<GameManager>.I.IsRaidSpeedMode = isBattleSpeedMode;
        WaitLeaderReady();
    }

    void OnWSSelectDeck(RaidWebSocket.CommonData commonData)
    {
        RequestRoomInfo();

    }
    private void OnWSNodeMemberNum(RaidWebSocket.CommonData common, RaidMemberFromServerData memberInfo)
    {
        if(memberInfo == null)
        {
            return ;
        }
        // Returns without checking when the manager is not valid, or when its member list is
        // non-null and empty.
        if( EL_Singleton<RaidManager>.IsValid() == false 
              || EL_Singleton<RaidManager>.I.MemberDataList != null && EL_Singleton<RaidManager>.I.MemberDataList.Count<=0)
        {
            return;
        }
        
        // The first entry of the manager's member list is taken as the local member ID. If the
        // server's list lacks it, the room ends with the not-in-team error.
        long myID = EL_Singleton<RaidManager>.I.MemberDataList[0].memberID;
		if ( (memberInfo.memberList.Select(o => o.memberID).Contains(myID) == false) )
		{
			DisconnectError(GameString.GetString("RAID_ERROR_NOT_ENTER_TEAM"));
		}
    }
}
