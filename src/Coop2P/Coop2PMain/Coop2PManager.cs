using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coop2P管理
/// </summary>
public class Coop2PManager : EL_Singleton<Coop2PManager>
{
    /// <summary>
    /// ロビーでのユーザー情報送信間隔
    /// </summary>
    private const float SEND_USER_INFO_INTERBAL = 5.0f;
    public const float TIMEOUT_CRYSTAL_SHOP = 120.0f;//ｸﾘｽﾀﾙｼｮｯﾌﾟ画面開いてからの制限時間

    /// <summary>
    /// プレイヤーのモード
    /// </summary>
    public enum PlayerMode
    {
        /// <summary>
        /// Host is the mode this class falls back to: RequestDisconnect, a guest left alone in the
        /// lobby, LocalLogoutMember and resume mode all set the mode to Host.
        /// </summary>
        None = 0,
        Host = 1,
        Guest = 2,
        Max,
    }

    /// <summary>
    /// 2Pクエストのステート
    /// </summary>
    public enum State
    {
        /// <summary>
        /// State values travel over the socket as integers: SetCurrentSyncState sends (int)state,
        /// and OnGetMemberStateRecieve and OnSyncNoticeRecieve cast the received int back, so
        /// inserting or reordering members changes what the other client reads.
        /// </summary>
        None = 0,
        Portal,
        Quest,
        Battle,
        Treasure,
        Talk,
        Result,
        /// <summary>
        /// The Sync values are checkpoints; SetStateFlags reacts only to SyncStartQuest,
        /// SyncFinishQuest, SyncStartBattle and SyncFinishBattle, and the others change nothing but
        /// the reported state.
        /// </summary>
        SyncPortalStart,
        SyncStartQuest,
        SyncFinishQuest,
        SyncStartBattle,
        SyncBattleData,
        SyncFinishBattle,
        SyncQuizData,
        SyncContinue,
        SyncPreemptive,//2Pで先制攻撃
        Max,
    }

    /// <summary>
    /// 先に接続した方が接続できなかった時間
    /// </summary>
    private const float DISCONNECT_TIME = 15.0f;
	/// <summary>
	/// Used with DISCONNECT_TIME by WaitNodeServer, which gives up once it has reopened the socket
	/// this many times without getting a connection.
	/// </summary>
	private const int RECONECT_TRY_COUNT = 2;

    /// <summary>
    /// 現在の状態
    /// </summary>
    private State m_step = State.Portal;

    /// <summary>
    /// プレイヤーのモード
    /// </summary>
    private PlayerMode m_mode;

    /// <summary>
    /// 01.ソロプレイかどうか
    /// </summary>
    private bool m_isSinglePlay = true;

    /// <summary>
    /// WebSocket
    /// </summary>
    private Coop2PWebSocket m_webSocket = null;

    /// <summary>
    /// 02.ルーム作成時の取得した情報
    /// </summary>
    private Coop2PRoomData m_roomData = null;

    /// <summary>
    /// 03.現在のルーム情報
    /// </summary>
    private Coop2PRoomInfoData m_roomInfoData = null;

    /// <summary>
    /// パスコード
    /// </summary>
    private int m_passCode;

    /// <summary>
    /// 04.今回のバトルでのモンスター、カード数
    /// </summary>
    public Coop2PBattleSyncData syncBattleData;

    /// <summary>
    /// 05.メンバーデータ一覧 同期したくない方はここに退避
    /// </summary>
    private List<Coop2PMemberData> m_memberDataList = new List<Coop2PMemberData>();

    /// <summary>
    /// Coop2PのUI
    /// </summary>
    private Coop2PUI m_coop2PUI = null;

    /// <summary>
    /// 2PのターンListのUI
    /// </summary>
    private Coop2PTurnList m_coop2PTurnList = null;

    /// <summary>
    /// ターン開始データ
    /// </summary>
    private Coop2PTurnStartData m_turnStartData = new Coop2PTurnStartData();

    /// <summary>
    /// リザルトのUI
    /// </summary>
    private Coop2PResultDialog m_coop2PResultDialog = null;

    /// <summary>
    /// クエスト同期データ
    /// </summary>
    private Coop2PSyncQuestData m_coop2PSyncQuestData = null;

    /// <summary>
    /// ターン移行を許可するか
    /// </summary>
    private bool m_turnTrans = false;

    /// <summary>
    /// リザルトへ以降をゲームの流れで行うか
    /// 切断時の場合はここをfalseにし、currentQuestStateを変える
    /// </summary>
    private int m_genreSelector = 0;

    /// <summary>
    /// 正解ジャンルの格納場所
    /// </summary>
    private int m_genreNo = -1;

    /// <summary>
    /// 現在のネットワークのリクエスト結果
    /// </summary>
    private int m_currentNetworkResult = 0;

    /// <summary>
    /// 回答するまでに貯めるバッファ
    /// </summary>
    public List<QuizManager.Coop2PAnswerBufferData> answerBufferList = new List<QuizManager.Coop2PAnswerBufferData>();

    /// <summary>
    /// 受信したクイズデータ
    /// </summary>
    public List<Coop2PSyncQuizData> syncQuizList = new List<Coop2PSyncQuizData>();

    /// <summary>
    /// シンク通知時に保存してるバッファ
    /// </summary>
    private State m_syncStateBuffer = State.Portal;

    /// <summary>
    /// 現在のQuestID
    /// </summary>
    private int m_questID = -1;

    /// <summary>
    /// 現在のEventID
    /// </summary>
    private int m_dungeonID = -1;

    /// <summary>
    /// deckNo
    /// </summary>
    private int currentDeckNo = -1;

    /// <summary>
    /// ダンジョンタイトルの格納先
    /// </summary>
    private string m_dungeonTitle = string.Empty;

    /// <summary>
    /// 2PのデッキのCHach
    /// </summary>
    public Dictionary<string, UnityEngine.Texture2D> memberTextureDic = new Dictionary<string, UnityEngine.Texture2D>();

    /// <summary>
    /// ime復活
    /// </summary>
    private bool m_isResurrectMe = false;

    /// <summary>
    /// member復活
    /// </summary>
    private bool m_isResurrectMember = false;

	/// <summary>
	/// 敵情報(enemyID)
	/// </summary>
	public int [] syncEnemyCurrentID;

	/// <summary>
	/// 敵情報(HP)
	/// </summary>
	public int [] syncEnemyCurrentHp;

	/// <summary>
	/// 敵情報(次のスキルを使うまでのターン)
	/// </summary>
	public int [] syncEnemyCurrentTurn;

    /// <summary>
    /// 死亡時の敵情報(enemyID)
    /// </summary>
    [NonSerialized]
    public int[] deadEnemyCurrentID = null;

    /// <summary>
    /// 死亡時の敵情報(HP)
    /// </summary>
    [NonSerialized]
    public int[] deadEnemyCurrentHp = null;

    /// <summary>
    /// ルーム作成が完了したイベント.
    /// </summary>
    public Action OnCreateRoom = null;

    /// <summary>
    /// ルーム入出が確定したイベント.
    /// </summary>
    public Action OnJoinRoom = null;

    /// <summary>
    /// ルーム作成に失敗したイベント.
    /// </summary>
    public Action<int> OnFailedCreateRoom = null;

    /// <summary>
    /// ルーム入出失敗したイベント.
    /// </summary>
    public Action<int> OnFailedJoinRoom = null;

    /// <summary>
    /// ルームの2Pキャラアイコン表示をする.
    /// </summary>
    public Action OnLoadMemberIconRoom = null;

    /// <summary>
    /// リジューム
    /// </summary>
    private bool m_isResume = false;

    /// <summary>
    /// リジュームモードかどうか
    /// </summary>
    private bool m_isResumeMode = false;

    /// <summary>
    /// for dialog
    /// </summary>
    private bool m_isSendUserInfo = false;

    /// <summary>
    /// COOP2P_TIMEROUT_CRYSTALSHOP
    /// </summary>
    private float m_timeoutCheckStartTime = 0.0f;
    /// <summary>
    /// Filled together with the start time by StartCheckLocalTimeOut and compared each frame in
    /// UpdateMemberLoginState; the limit is in seconds of Time.time.
    /// </summary>
    private float m_timeoutCheckLimitSec = 0.0f;
    /// <summary>
    /// The timeout fires only while this is true; StopCheckLocalTimeOut clears it, and the timeout
    /// itself clears it before raising the error, so each start fires at most once.
    /// </summary>
    private bool m_isCheckTimeout = false;

    /// <summary>
    /// Writes only the local step; SetStateWithSendMember is the path that also updates the own
    /// member's sync data and informs the other client.
    /// </summary>
    private void SetState(State next)
    {
        m_step = next;
    }

    /// <summary>
    /// モードを変更する
    /// </summary>
    /// <param name="mode">モード</param>
    public void SetMode(PlayerMode mode)
    {
        m_mode = mode;
    }

    /// <summary>
    /// モードを取得する
    /// </summary>
    /// <returns>モード</returns>
    public PlayerMode GetMode()
    {
        return m_mode;
    }

    /// <summary>
    /// WebSocketの取得
    /// </summary>
    /// <returns>WebSocket</returns>
    public Coop2PWebSocket GetWebSocket()
    {
        return m_webSocket;
    }

    /// <summary>
    /// ソロフレイかどうか
    /// </summary>
    public bool IsSinglePlay
    {
        get
        {
            // Starts true and becomes false only in RoomInfoRoutine when the room lists two or
            // more members; OnError, RequestDisconnect, a partner leaving the lobby and
            // SetupResumeMode set it back to true.
            return m_isSinglePlay;
        }
    }


    /// <summary>
    /// 相手メンバーの現在のクイズ状態を取得
    /// </summary>
    private QuizManager.State m_OtherMemberQuizState = QuizManager.State.Awake;
    /// <summary>
    /// Last quiz state the other client reported through OnQuizState; it reads
    /// QuizManager.State.Awake until the first report arrives.
    /// </summary>
    public QuizManager.State GetOtherMemberQuizState()
    {
        return m_OtherMemberQuizState;
    }


    /// <summary>
    /// 8.味方の攻撃受信が全て完了したかのフラグ
    /// </summary>
    public bool IsRecvAllAttackFinished { get; set; }

    /// <summary>
    /// 9.味方の BUFF 受信が全て完了したかのフラグ
    /// </summary>
    public bool IsRecvAllBuffsFinished { get; set; }

    /// <summary>
    /// ルームデータ
    /// </summary>
    public Coop2PRoomData RoomData
    {
        get
        {
            return m_roomData;
        }

        set
        {
            m_roomData = value;
        }
    }

    /// <summary>
    /// 自分のUserID
    /// </summary>
    public long MyID
    {
        get
        {
            // Reads m_roomData directly, so it throws NullReferenceException while no room data is
            // set, for example after DistConnect; GetMyMemberData checks for that before using it.
            return m_roomData.MemberID;
        }
    }

    /// <summary>
    /// ルーム情報
    /// </summary>
    public Coop2PRoomInfoData RoomInfoData
    {
        get
        {
            return m_roomInfoData;
        }

        set
        {
            m_roomInfoData = value;
        }
    }

    /// <summary>
    ///  メンバーデータのリスト
    /// </summary>
    public List<Coop2PMemberData> MemberDataList
    {
        get
        {
            // Returns the live list, not a copy; RoomInfoRoutine replaces the field with the room
            // info's own list, so a reference a caller kept from before a reload no longer tracks
            // the members.
            return m_memberDataList;
        }
    }

    /// <summary>
    /// パスコード
    /// </summary>
    public int PassCode
    {
        get
        {
            return m_passCode;
        }

        set
        {
            m_passCode = value;
        }
    }

    /// <summary>
    /// Coop2POManager
    /// </summary>
    /// <returns>Coop2PUI</returns>
    public Coop2PUI GetCoop2PUI()
    {
        return m_coop2PUI;
    }

    /// <summary>
    /// Coop2POManager
    /// </summary>
    /// <returns>Coop2PTurnList</returns>
    public Coop2PTurnList GetCoop2PTurnList()
    {
        return m_coop2PTurnList;
    }

    /// <summary>
    /// TurnStartデータの取得
    /// </summary>
    public Coop2PTurnStartData CurrentTurnStartData
    {
        get
        {
            // OnTurnStartRecieve replaces the whole object, so this always hands out the most
            // recently received turn start payload.
            return m_turnStartData;
        }
    }

    /// <summary>
    /// ダイアログの取得
    /// </summary>
    public Coop2PResultDialog ResultDialog
    {
        get
        {
            // Null until InitializeCoop2PResultUI creates the dialog.
            return m_coop2PResultDialog;
        }
    }

    /// <summary>
    /// クエストシンクデータ
    /// </summary>
    public Coop2PSyncQuestData QuestSyncData
    {
        get
        {
            return m_coop2PSyncQuestData;
        }

        set
        {
            m_coop2PSyncQuestData = value;
        }
    }

    /// <summary>
    /// ターン移行を許可するか
    /// </summary>
    public bool IsAllowStepTurn
    {
        get
        {
            // Inside this class the flag is only ever set to true, by OnTurnStartRecieve; clearing
            // it is left to the property's callers.
            return m_turnTrans;
        }
        set
        {
            m_turnTrans = value;
        }
    }

    /// <summary>
    /// 選択したジャンルを取得する
    /// </summary>
    public int SelectedGenreNo
    {
        get
        {
            // -1 means no genre is selected; OnGenreSelectRecieve stores a received genre, and
            // SetupContinueSyncData and both ForceReset methods put it back to -1.
            return m_genreNo;
        }
        set
        {
            m_genreNo = value;
        }
    }

    /// <summary>
    /// 現在の状態を更新するために使用するもの
    /// </summary>
    public int GenreSelector
    {
        get
        {
            // Holds a turn index of the kind SetupSelectorTurn assigns: OnError stores the own
            // member's turn here, a guest copies the sender's value on each turn end, and a
            // continue message overwrites it.
            return m_genreSelector;
        }
        set
        {
            m_genreSelector = value;
        }
    }

    /// <summary>
    /// 現在のシンクしているステートの取得
    /// </summary>
    public State CurrentSyncState
    {
        get
        {
            // The checkpoint last agreed on, stored either by CheckWithSendNoticeCurrentSync on
            // this client or by a notice from the other client.
            return m_syncStateBuffer;
        }
    }

    /// <summary>
    /// QuestID
    /// </summary>
    public int QuestID
    {
        get
        {
            return m_questID;
        }
        set
        {
            m_questID = value;
        }
    }

    /// <summary>
    /// EventID
    /// </summary>
    public int EventID
    {
        get
        {
            // Backed by the dungeon ID field; IsSyncQuestInfo treats its -1 default as not yet
            // received.
            return m_dungeonID;
        }

        set
        {
            m_dungeonID = value;
        }
    }

    /// <summary>
    /// DECKNo
    /// </summary>
    public int CurrentDeckNo
    {
        get
        {
            // -1 means unset; SendUserStatusInfo then substitutes the main deck number and keeps
            // it here for later sends.
            return currentDeckNo;
        }
        set
        {
            currentDeckNo = value;
        }
    }

    /// <summary>
    /// ダンジョンタイトルの取得.
    /// </summary>
    public string DungeonTitle
    {
        get
        {
            return m_dungeonTitle;
        }

        set
        {
            m_dungeonTitle = value;
        }
    }

    /// <summary>
    /// 自分の復活タイミング
    /// </summary>
    public bool ResurrectMe
    {
        get
        {
            // Raised by CountDownResurrectionCount when the own countdown reaches zero and cleared
            // by CorrectCountResurrect.
            return m_isResurrectMe;
        }
    }

    /// <summary>
    /// 仲間の復活タイミング
    /// </summary>
    public bool ResurrectMember
    {
        get
        {
            // Raised when a partner's countdown reaches zero and cleared when that partner reports
            // being alive in OnDeadStateReceived.
            return m_isResurrectMember;
        }
    }

    /// <summary>
    /// リジュームの列挙型
    /// </summary>
    public bool IsResume
    {
        get
        {
            // Set by SetupResumeMode and cleared by ResetResume, whereas IsResumeMode is never
            // cleared in this class once resume mode is entered.
            return m_isResume;
        }
    }

    /// <summary>
    /// リジュームフラグのリセット
    /// </summary>
    public void ResetResume()
    {
        m_isResume = false;
    }

    /// <summary>
    /// リジュームモードかどうか
    /// </summary>
    public bool IsResumeMode
    {
        get
        {
            return m_isResumeMode;
        }
    }

    /// <summary>
    /// ユーザー情報を準備できているか
    /// </summary>
    public bool IsSendUserInfo
    {
        get
        {
            // Gate for WaitConnectInit: while false the coroutine only waits; MakeRoomRoutine sets
            // it true after the room info has arrived.
            return m_isSendUserInfo;
        }
        set
        {
            m_isSendUserInfo = value;
        }
    }

    /// <summary>
    /// ログイン中のユーザーリストを取得
    /// </summary>
    /// <returns></returns>
    public List<Coop2PMemberData> GetLoginMemberList()
    {
        // Builds a new list on each call, so callers can change it without touching
        // MemberDataList; members flagged isLogOut are left out, and the result is empty when
        // every member is logged out.
        List<Coop2PMemberData> memberlist = new List<Coop2PMemberData>();

        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            memberlist.Add(member);
        }
        return memberlist;
    }

    /// <summary>
    /// 接続できているか.
    /// </summary>
    public bool IsConnect()
    {
        // Counts as connected only when a socket exists, its heartbeat has not failed and the
        // session is not solo, so resume mode, which starts solo, reports false.
        if (m_webSocket == null || m_webSocket.IsHeartbeatDisconnected)
        {
            return false;
        }
        if (IsSinglePlay)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Initialize()
    {
        // Resets only the step to Portal; room data, members and the socket are left as they are.
        SetState(State.Portal);
    }

    /// <summary>
    /// リジュームモードのセットアップ.
    /// </summary>
    public void SetupResumeMode()
    {
        // Builds a local two-slot room so member lookups work without a server: the own member
        // gets ID 0, matching the dummy MemberID that MyID reads, and ID 1 is a logged-out
        // placeholder.
        m_isResume = true;
        m_isSinglePlay = true;
        m_isResumeMode = true;
        // ダミーデータを格納
        m_roomData = new Coop2PRoomData();
        m_roomData.MemberID = 0;
        m_roomInfoData = new Coop2PRoomInfoData();
        // The same member objects go into both the room info list and MemberDataList, so a change
        // made through either list is visible in both.
        Coop2PMemberData memberData = new Coop2PMemberData();
        memberData.memberID = 0;
        m_roomInfoData.MemberDataList.Add(memberData);
        m_memberDataList.Add(memberData);
        // Marked logged out so GetFriendMemberData, IsSyncState, IsMemberTurnEnd and IsGameOver
        // all pass over it.
        Coop2PMemberData nullData = new Coop2PMemberData();
        nullData.memberID = 1;
        nullData.syncData.isLogOut = true;
        m_roomInfoData.MemberDataList.Add(nullData);
        m_memberDataList.Add(nullData);

        // ブーストカラー取得
        LoadBoostColor();

        // Initialize sets the step to Portal; the socket and UI are still created even though the
        // solo and resume flags keep Update and UpdateMemberLoginState away from the connection.
        Initialize();
        CreateWebSocket();
        InitializeCoop2PUI();
        m_mode = PlayerMode.Host;

        // Both UI objects exist but stay hidden in resume mode.
        m_coop2PUI.gameObject.SetActive(false);
        m_coop2PTurnList.gameObject.SetActive(false);
    }

    /// <summary>
    /// 毎フレーム更新.
    /// </summary>
    public void Update()
    {
        // Each frame the local timeout is checked first, then the connection, and the connection
        // check applies only to a two-player session outside the result screen.
        UpdateMemberLoginState();

        if (m_step != State.Result)
        {
            if (!m_isSinglePlay)
            {
                // OnError sets the solo flag, directly in the Portal step and through
                // RequestDisconnect otherwise, so this error is raised once instead of every
                // frame; during a software reset OnError returns early and the check repeats on
                // each frame.
                if (!m_webSocket.IsConnect())
                {
                    OnError((int)Coop2PErrorCode.SERVER_ERROR_LOCAL);
                }
            }
        }
    }

    /// <summary>
    /// メンバーのログイン状態更新.
    /// </summary>
    private void UpdateMemberLoginState()
    {
        // Solo and resume sessions skip the timeout even if one was started.
        if (IsSinglePlay || IsResumeMode)
        {
            return;
        }

        if (m_isCheckTimeout)
        {
            // Elapsed game time since StartCheckLocalTimeOut: started at Time.time 10.0 with a
            // limit of 120, it fires on the first frame after Time.time passes 130.0. Time.time
            // follows Time.timeScale.
            float timepast = Time.time - m_timeoutCheckStartTime;
            if (timepast > m_timeoutCheckLimitSec)
            {
                // Stopped before OnError so this start raises the error only once.
                StopCheckLocalTimeOut();
                OnError((int)Coop2PErrorCode.SERVER_ERROR_LOCAL);
            }
        }
    }


    /// <summary>
    /// Starts or restarts the local timeout; a second call resets the start time and limit rather
    /// than adding another timer.
    /// </summary>
    public void StartCheckLocalTimeOut(float limit)
    {
        m_timeoutCheckStartTime = Time.time;
        m_timeoutCheckLimitSec = limit;
        m_isCheckTimeout = true;
    }

    public void StopCheckLocalTimeOut()
    {
        m_isCheckTimeout = false;
    }

    /// <summary>
    /// 切断したことにしておく
    /// </summary>
    private void LocalLogoutMember()
    {
        // Marks every member other than the own one as logged out with fresh sync and answer data,
        // and switches this client to Host whenever such a member exists.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID == EL_Singleton<Coop2PManager>.GetInstance().MyID)
            {
                continue;
            }
            member.syncData = new Coop2PMemberData.SyncStateData();
            member.answerData = new Coop2PAnswerData();
            member.syncData.isLogOut = true;
            EL_Singleton<Coop2PManager>.GetInstance().SetMode(PlayerMode.Host);
        }
    }

    /// <summary>
    /// クリーンアップ.
    /// </summary>
    public void Cleanup()
    {
        // Stops every coroutine on this component, including WaitConnectInit and any shout routine
        // still polling for a locator, before the objects they use are destroyed.
        StopAllCoroutines();
        if (m_coop2PUI != null)
        {
            Destroy(m_coop2PUI.gameObject);
        }

        if (m_coop2PTurnList != null)
        {
            Destroy(m_coop2PTurnList.gameObject);
        }

        if (m_webSocket != null)
        {
            // DistConnect closes the socket and drops room data and members before the socket
            // object is destroyed.
            DistConnect();
            Destroy(m_webSocket.gameObject);
        }
    }

    /// <summary>
    /// 自身がホストかどうか.
    /// </summary>
    public bool IsHost()
    {
        return m_mode == PlayerMode.Host;
    }

    /// <summary>
    /// パスコードの文字列取得.
    /// </summary>
    public string GetPassCodeString()
    {
        if (m_roomData == null)
        {
            // Without room data the pass shows as 00000, zero formatted to five digits; otherwise
            // the server's pass string is returned unchanged.
            return 0.ToString("d5");
        }
        return m_roomData.m_pass;
    }

    /// <summary>
    /// IDから、2Pメンバーの番号を取得する
    /// 0:ホストの番号
    /// 1:ゲストの番号
    /// </summary>
    /// <returns></returns>
    public int GetPlayerNoFromMemberID(long memberId)
    {
        // The list index serves as the player number; an ID missing from the list also returns 0,
        // which callers cannot tell apart from the first member.
        for (int i = 0; i < MemberDataList.Count; i++)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// WebSocketの作成.
    /// </summary>
    public void CreateWebSocket()
    {
        // Loads the socket prefab from Resources and parents it under this object. A heartbeat
        // disconnect is routed into OnError with DENY_NETWORK_CONNECTED.
        m_webSocket = ((GameObject)Instantiate(Resources.Load("Prefabs/Coop2P/Coop2PWebSocket"))).GetComponent<Coop2PWebSocket>();
        m_webSocket.transform.parent = transform;
        m_webSocket.transform.localPosition = UnityEngine.Vector3.zero;
        m_webSocket.HeartbeatDisconnected = () =>
        {
            OnError((int)Coop2PErrorCode.DENY_NETWORK_CONNECTED);
        };
    }

	/// <summary>
	/// Creates the socket on demand and copies the member ID, login time, DB ID, room ID and pass
	/// from RoomData into it. It then connects to the URL RoomData picks, with isFirstConnect true
	/// after a room request and false for WaitNodeServer's retries. RoomData must be set.
	/// </summary>
	private void ConnectNodeServer(bool isFirstConnect)
	{
        if (m_webSocket == null)
        {
            CreateWebSocket();
        }

        m_webSocket.SetMyID(m_roomData.MemberID);

        m_webSocket.LoginTime = m_roomData.m_loginTime;
        m_webSocket.SetDBID(m_roomData.m_dbID);
        m_webSocket.SetRoomID(m_roomData.m_roomID);
        m_webSocket.SetPassCode(m_roomData.m_pass);

		string nodeServerURL = m_roomData.GetNodeServerURL(isFirstConnect);
		m_webSocket.Connect(nodeServerURL);
	}

    /// <summary>
    /// コネクションの切断.
    /// </summary>
    public void DistConnect()
    {
        // Afterwards MyID throws until RoomData is set again and MemberDataList is empty; the
        // socket object stays in m_webSocket, where ConnectNodeServer can reuse it.
        if (m_webSocket != null)
        {
            m_webSocket.Close();
        }
        m_roomData = null;
        m_roomInfoData = null;
        m_memberDataList.Clear();
    }

    /// <summary>
    /// 自分のメンバーデータの取得.
    /// </summary>
    public Coop2PMemberData GetMyMemberData()
    {
        // Guards against MyID throwing without room data; also returns null when the own ID is not
        // in MemberDataList.
        if (m_roomData == null)
        {
            return null;
        }
        return GetMemberData(MyID);
    }

    /// <summary>
    /// フレンドのメンバデータを取得する.
    /// </summary>
    public Coop2PMemberData GetFriendMemberData()
    {
        if (m_roomData == null || MemberDataList == null)
        {
            return null;
        }

        // Returns the first member that is neither this client nor logged out, which in a two-slot
        // room is the partner; null when the partner has left or only the own member is listed.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID != MyID && !member.syncData.isLogOut)
            {
                return member;
            }
        }
        return null;
    }

    /// <summary>
    /// 指定したIDのメンバーデータを取得.
    /// </summary>
    public Coop2PMemberData GetMemberData(long id)
    {
        // Linear search in which the first entry with a matching ID wins; null when none matches.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID == id)
            {
                return member;
            }
        }
        return null;
    }

    /// <summary>
    /// 指定したIDのメンバーデータの番号を取得.
    /// </summary>
    public int GetMemberNumber(long id)
    {
        // Counts only entries that are non-null and have a non-zero ID, so the number can differ
        // from the list index: with IDs [0, 5, 7], ID 7 gives 1 and ID 0 gives -1. -1 also means
        // not found.
        int num = 0;
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member == null || member.memberID == 0)
            {
                continue;
            }
            if (member.memberID == id)
            {
                return num;
            }
            num++;
        }
        return -1;
    }

	/// <summary>
	/// 指定したIDのユーザーをDeadにする
	/// </summary>
	public void SetMemberDeadAttr(long memberId, int isDeadAttr)
	{
		// Only the first member with the ID is updated; an unknown ID changes nothing.
		int _memberNum = MemberDataList.Count;
		for (var i = 0; i < _memberNum; ++i) {
			if (MemberDataList [i].memberID == memberId) {
				MemberDataList [i].isDeadAttr = isDeadAttr;
				break;
			}
		}
	}

	/// <summary>
	/// 与えられた敵全体ステータス変更の情報から、ユーザーをDeadにする
	/// </summary>
	public void InitMemberDeadAttr()
	{
		int _memberNum = MemberDataList.Count;
		for (var i = 0; i < _memberNum; ++i) {
			// Every member, logged-out ones included, is reset to DeadAttrbute.None.
			MemberDataList [i].isDeadAttr = (int)Coop2PDamageSimulatorEnumeration.DeadAttrbute.None;
		}
	}

	/// <summary>
	/// Clears from each member's isDeadAttr the bits set in useResurrectionAttr, using 31 as a
	/// five-bit mask: for useResurrectionAttr 4 (00100) the mask is 27 (11011), so isDeadAttr 6
	/// (00110) becomes 2 (00010). When useResurrectionAttr stays within 0 to 31, any isDeadAttr bit
	/// above the fifth is cleared too.
	/// </summary>
	public void UpdateMemberDeadAttr(int useResurrectionAttr)
	{
		int invalidAttr = 31 ^ useResurrectionAttr;
		int _memberNum = MemberDataList.Count;
		for (var i = 0; i < _memberNum; ++i)
		{
			MemberDataList[i].isDeadAttr &= invalidAttr;
		}
	}

	/// <summary>
	/// ユーザーのブーストカラーの文字列取得
	/// </summary>
	/// <returns></returns>
	public List<int> GetUserBoostColorArray()
	{
		// Copies GameManager's untyped ArrayList into a typed list, passing an empty list when it
		// returns null, and lets Utils derive the boost colors from it.
		List<UserDeckData> list = new List<UserDeckData>();
		ArrayList arrayList = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
		if (arrayList != null)
		{
			for (int i = 0; i < arrayList.Count; i++)
			{
				list.Add((UserDeckData)arrayList[i]);
			}
		}
		return Utils.GetBoostColorListFromUserDeckData(list);
	}

    /// <summary>
    /// Returns an array copy of the synced boostColorStack, or an empty array while there is no
    /// sync quest data; changing the result does not touch the stack.
    /// </summary>
    public int[] GetBoostAttr()
    {
        List<int> boostAttr = new List<int>();
        if (m_coop2PSyncQuestData == null)
        {
            return boostAttr.ToArray();
        }
        boostAttr = m_coop2PSyncQuestData.boostColorStack;
        return boostAttr.ToArray();
    }

    /// <summary>
    /// ブーストカラーを文字列化する
    /// </summary>
    /// <returns></returns>
    public string ConvertBoostColorToString()
    {
        // Joins the stack with commas and no trailing separator, so [1, 3, 2] becomes "1,3,2", the
        // form LoadBoostColor parses; the text is empty when there is no sync data or the stack is
        // empty.
        string boostColorText = string.Empty;
        if (m_coop2PSyncQuestData == null)
        {
            return boostColorText;
        }

        List<int> boostColorDataList = m_coop2PSyncQuestData.boostColorStack;
        for (int i = 0; i < boostColorDataList.Count; i++)
        {
            boostColorText += boostColorDataList[i].ToString();
            if (i + 1 < boostColorDataList.Count)
            {
                boostColorText += ",";
            }
        }
        return boostColorText;
    }

    /// <summary>
    /// ブーストカラーをロード
    /// 初期値はクリアで設定しておく。
    /// </summary>
    private void LoadBoostColor()
    {
        // Makes sure sync quest data exists even when nothing is saved, so GetBoostAttr and
        // ConvertBoostColorToString have an object to read.
        if (m_coop2PSyncQuestData == null)
        {
            m_coop2PSyncQuestData = new Coop2PSyncQuestData();
        }

        List<int> resultList = new List<int>();
        // Expects the comma-separated form that ConvertBoostColorToString produces; a saved
        // "1,3,2" becomes [1, 3, 2]. An empty save leaves boostColorStack at the new object's
        // default, and an entry that is not an integer makes int.Parse throw FormatException.
        string boostColorDataString = Game.SaveData.GetString(LocalSaveKey.COOP2P_BOOST_COLORDATA_KEY, string.Empty);
        if (boostColorDataString == string.Empty)
        {
            return;
        }

        string[] resultStrings = boostColorDataString.Split(',');
        if (resultStrings == null || resultStrings.Length == 0)
        {
            return;
        }

        for (int i = 0; i < resultStrings.Length; i++)
        {
            resultList.Add(int.Parse(resultStrings[i]));
        }

        m_coop2PSyncQuestData.boostColorStack = resultList;
    }

    /// <summary>
    /// 自分についてのデッドステートのセットアップ.
    /// </summary>
    public void SetupDeadState()
    {
        // Needs room data and an own member entry. Sets the own member dead at HP ratio 0 with the
        // room's resurrection count, sends those three values to the partner, then marks the own
        // icon dead and empties its gauge in the turn list.
        Coop2PMemberData member = GetMyMemberData();
        member.syncData.isDied = true;
        member.status.hpRatio = 0;
        member.status.resurrectionCount = m_roomInfoData.ResulectionCorrectNum;
        m_webSocket.SendDeadState(member.syncData.isDied, member.status.hpRatio, member.status.resurrectionCount);
        m_coop2PTurnList.SetDie(EL_Singleton<Coop2PManager>.GetInstance().MyID);
        m_coop2PTurnList.UpdateHpGauge(EL_Singleton<Coop2PManager>.GetInstance().MyID, member.status.hpRatio);
    }


    /// <summary>
    /// デッドステートのカウントダウン.
    /// </summary>
    public void CountDownResurrectionCount()
    {
        // Ticks once for each logged-in dead member whose count is above zero and plays the
        // countdown sound only for the own member. A count of 2 needs two calls, 2 to 1 and then 1
        // to 0, and the second raises the matching resurrection flag. Members already at 0 are
        // skipped, so each countdown raises its flag once.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (!member.syncData.isDied)
            {
                continue;
            }
            if (member.status.resurrectionCount <= 0)
            {
                continue;
            }
            member.status.resurrectionCount--;

            if (member.memberID == MyID)
            {
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown);
            }

            if (member.status.resurrectionCount <= 0)
            {
                if (member.memberID == MyID)
                {
                    m_isResurrectMe = true;
                }
                else
                {
                    m_isResurrectMember = true;
                }
            }
        }
    }

    /// <summary>
    /// 2Pから1Pに戻る時とタイムリミット時に.
    /// </summary>
    public void ForceResetTurnStartContinue()
    {
        // Every member, logged-out ones included, is marked turn-ended with no pending
        // resurrection and a blank answer, and the selected genre and answer buffer are reset so
        // the next turn starts from nothing.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.syncData.isTurnEnd = true;
            member.status.resurrectionCount = 0;
            member.answerData = new Coop2PAnswerData();
        }
        SelectedGenreNo = -1;
        answerBufferList.Clear();
    }

    /// <summary>
    /// 回答データのリセット.
    /// </summary>
    public void ResetAnswerData()
    {
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.answerData = new Coop2PAnswerData();
        }
    }

    /// <summary>
    /// 攻撃データのリセット.
    /// </summary>
    public void ResetAttackData()
    {
        // Null marks that no attack data has arrived for the member since this reset;
        // OnMemberAttackDataReceived fills it again.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.memberAtkData = null;
        }
    }


    /// <summary>
    /// 指定のステートになっているかの取得.
    /// </summary>
    public bool IsSyncState(State state)
    {
        // True only when every logged-in member, the own member included, reports the given state;
        // logged-out members are ignored, and the result is false while there is no room info.
        if (m_roomInfoData == null)
        {
            return false;
        }

        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (member.syncData.state != state)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// シンク用のフラグのセット.
    /// </summary>
    public void SetCompleteSyncEnemyInfoFlag(long memberId)
    {

    }

    /// <summary>
    /// Coop2POManager
    /// </summary>
    /// <returns>Coop2PUI</returns>
    public void InitializeCoop2PUI()
    {
        // Any previous UI is destroyed first, so a repeated call leaves a single instance.
        if (m_coop2PUI != null)
        {
            Destroy(m_coop2PUI.gameObject);
        }

        //エモーション.
        m_coop2PUI = ((GameObject)Instantiate(Resources.Load("Prefabs/Coop2P/Coop2PUI"))).GetComponent<Coop2PUI>();
        m_coop2PUI.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        m_coop2PUI.transform.localPosition = new Vector3(0.0f, 0.0f, -200);
        m_coop2PUI.transform.localScale = Vector3.one;
        // The first callback handles an emotion tap by sending the shout and also showing it
        // locally at the own icon through ShoutRoutine; the second sends and shows a stamp only
        // while PlayersStatus allows stamp shouts.
        m_coop2PUI.Init((_type) =>    //エモーションタップ時の送信処理.
        {
            m_webSocket.SendShout((Coop2PShoutData.Type)_type);
            StartCoroutine(ShoutRoutine(_type, MyID));
        }, (shoutID, shoutType) =>    // 台詞タップ時の送信処理
        {
            if (EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
            {
                m_webSocket.SendShoutNew(shoutID, shoutType);
                StartCoroutine(NewShoutRoutine(shoutID, shoutType, MyID));
            }
		});
        //2PのターンListのUI
        if (m_coop2PTurnList != null)
        {
            Destroy(m_coop2PTurnList.gameObject);
        }
        // The turn list hangs under the battle UI anchor and starts inactive.
        GameObject Turnwaku = (GameObject)Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PTurnList"));
        Turnwaku.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().BattleUiAnchor.transform;
        Turnwaku.transform.localPosition = new Vector3(0.0f, 0.0f, -50);
        m_coop2PTurnList = Turnwaku.GetComponent<Coop2PTurnList>();
        m_coop2PTurnList.gameObject.SetActive(false);

        // 障害キャッシュを読み込まないように設定する
        EL_Singleton<GameManager>.GetInstance().ReleaseShoutTexture();
        // The shout textures released here are set again by RequestDownloadStampImages at the end
        // of RoomInfoRoutine, which is why both room routines call this method before
        // RoomInfoRoutine and not after it.
        EL_Singleton<GameManager>.GetInstance().ReleaseEventShoutThumbnailTexture();
    }

    /**
	 * スタンプデータを取得するURLとダウンロードするテクスチャ名をセットでリクエスト
	 */

    private void RequestDownloadStampImages()
    {
        // Does nothing while stamp shouts are disabled.
        if (!EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
        {
            return;
        }

        List<Coop2PMemberData> memberDataList = MemberDataList;
        List<RaidShoutNewElementData> stampList = new List<RaidShoutNewElementData>();
        List<RaidShoutNewElementData> myStampDataList = new List<RaidShoutNewElementData>();
        // Collects every non-null stamp entry from all members, and separately the own member's
        // entries, which later fill the own stamp palette.
        for (int i = 0; i < memberDataList.Count; ++i)
        {
            RaidShoutNewElementData[] data = memberDataList[i].stampData;
            if (data == null)
            {
                continue;
            }
            for (int j = 0; j < data.Length; ++j)
            {
                if (data[j] != null)
                {
                    stampList.Add(data[j]);
                }

                if (memberDataList[i].memberID == EL_Singleton<Coop2PManager>.GetInstance().MyID)
                {
                    myStampDataList.Add(data[j]);
                }
            }
        }
        if (stampList.Count > 0)
        {
            // Each shout ID is requested once, with the image path of its first occurrence, so two
            // members sharing a stamp cause one download.
            HashSet<int> idList = new HashSet<int>();
            List<string> urlList = new List<string>();
            for (int i = 0; i < stampList.Count; ++i)
            {
                RaidShoutNewElementData data = stampList[i];
                if (!idList.Contains(data.shoutID))
                {
                    idList.Add(data.shoutID);
                    urlList.Add(data.shoutImg);
                }
            }
            if (idList.Count > 0)
            {
                // On success, idList and the returned array are walked with one counter to hand
                // each texture to GameManager, and then the own stamp UI is built; a negative
                // result or a null array leaves both undone.
                NetworkRequestManager.GetInstance().requestImagesByPath(urlList, (result, textureArray) =>
                {
                    if (result < 0 || textureArray == null)
                    {
                        return;
                    }

                    int i = 0;
                    foreach (int id in idList)
                    {
                        EL_Singleton<GameManager>.I.SetShoutTexture(id, textureArray[i]);
                        ++i;
                    }

                    InitializeShoutNewController(myStampDataList);
                }, 0, false);
            }
            else
            {
                InitializeShoutNewController(myStampDataList);
            }
        }
    }

    /// <summary>
    /// Wraps the entries as stamp-type local shout data for the UI; an empty list leaves the stamp
    /// UI untouched.
    /// </summary>
    private void InitializeShoutNewController(List<RaidShoutNewElementData> stampData)
    {
        if (stampData.Count > 0)
        {
            RaidShoutNewLocalData localData = new RaidShoutNewLocalData();
            localData.shoutType = RaidShoutConst.SHOUT_NEW_TYPE_STAMP;
            localData.shoutElementList = stampData;
            m_coop2PUI.InitializeStampUI(localData);
        }
    }


    /// <summary>
    /// Coop2Pのリザルト用UIの初期化
    /// </summary>
    public void InitializeCoop2PResultUI()
    {
        // Creates the result dialog under ResultManager; before this, ResultDialog is null and
        // IsResultDialogClosed reports true.
        GameObject Result = (GameObject)Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PResultDialog"));
        Result.transform.parent = EL_Singleton<ResultManager>.GetInstance().transform;
        Result.transform.localPosition = new Vector3(0.0f, 0.0f, -50);
        m_coop2PResultDialog = Result.GetComponent<Coop2PResultDialog>();
    }

    /// <summary>
    /// リザルト用UIがクローズした状態かどうか.
    /// </summary>
    public bool IsResultDialogClosed()
    {
        // Tests only for null, so the dialog counts as closed before it is created and after its
        // object is destroyed, since Unity's == null is true for destroyed objects.
        return m_coop2PResultDialog == null;
    }

    /// <summary>
    /// リザルト用UIの表示処理.
    /// </summary>
    public void ShowResultDialog()
    {
        // Opens the dialog only when it is not already shown, so repeated calls do not reopen it;
        // InitializeCoop2PResultUI must run first.
        if (!m_coop2PResultDialog.IsShow)
        {
            m_coop2PResultDialog.Open();
        }
    }

    /// <summary>
    /// エモーションのレイヤー名のセット.
    /// </summary>
    /// <param name="layer"></param>
    public void SetEmotionLayer(string layer)
    {
        // Both emotion helpers do nothing until InitializeCoop2PUI has created the UI.
        if (m_coop2PUI == null)
        {
            return;
        }
        m_coop2PUI.SetEmotionLayer(layer);
    }

    /// <summary>
    /// エモーションの有効・無効を切り替える.
    /// </summary>
    /// <param name="enabled"></param>
    public void SetActiveEmo(bool enabled)
    {
        if (m_coop2PUI == null)
        {
            return;
        }
        m_coop2PUI.SetActiveEmo(enabled);
    }

    /// <summary>
    /// ステートがシンクしているかチェック,同時に通知する.
    /// </summary>
    public bool CheckWithSendNoticeCurrentSync(State state)
    {
        // Solo play always passes. Otherwise a state already in the buffer passes without sending
        // again, and a new state passes only when IsSyncState finds every logged-in member there,
        // which stores it and sends one notice. Polling SyncStartBattle gives false while the
        // partner is elsewhere, true with one notice once both arrive, and then true with no
        // traffic.
        if (IsSinglePlay)
        {
            return true;
        }
        bool isSuccess = false;
        if (CurrentSyncState != state)
        {
            if (IsSyncState(state))
            {
                SetCurrentSyncState(state);
                isSuccess = true;
            }
        }
        else
        {
            isSuccess = true;
        }

        return isSuccess;
    }


    /// <summary>
    /// ターンの設定
    /// </summary>
    private void SetupSelectorTurn()
    {
        // Turn order follows list order: the first member gets turn 0 and the next turn 1,
        // matching GetPlayerNoFromMemberID's numbering; after a lobby logout the remaining member
        // is renumbered from 0.
        int i = 0;
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.turn = i;
            i++;
        }
    }


    /// <summary>
    /// Continue時のセットアップ
    /// </summary>
    public void SetupContoinnue()
    {
        // コンティニューの下処理
        SetupContinueSyncData();

        // 味方が倒れたのでDECK破棄
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();

        // field BUFF 一括破棄
        EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
        // SetupContinueSyncData runs first, so every logged-in member is alive at HP ratio 1 in
        // the sync data before the local deck, buffs and player status are rebuilt.
        // FieldBuffManager is used only when an instance exists.
        if (EL_Singleton<FieldBuffManager>.GetInstance() != null)
        {
			EL_Singleton<FieldBuffManager>.GetInstance().DestroyBuffAll(true, true);
        }

        // プレイヤーステータスを回復フラグ(continueTokenIsEnabled)を元に一括回復する.
        EL_Singleton<PlayersStatus>.GetInstance().ResetContinueToken();

        // コンティニュー回数をインクリメント.
        // bstc_ver1.3.0対応
        EL_Singleton<PlayersStatus>.GetInstance().IncrementContinueCnt();
        // After the continue counters change, QuizManager resurrects everyone and DeckManager
        // recovers the party; the player status is saved last, after these recoveries.
        EL_Singleton<QuizManager>.GetInstance().SetResurrectionAll();

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
        EL_Singleton<SoundManager>.GetInstance().ResumeBGM();
        deckManager.SetRaidRecoverAndResurrectionByOtherContinue();
        deckManager.OnCompleteResurrectionAll();
        // コンティニューでプレイヤーのステータスは今の所回復するので、セーブします
        EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
    }

    /// <summary>
    /// Continue時のsyncデータ
    /// </summary>
    public void SetupContinueSyncData()
    {
        // Revives every logged-in member at HP ratio 1 in the sync data and the turn list, then
        // clears the selected genre; logged-out members are left as they are.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            member.syncData.isDied = false;
            member.status.hpRatio = 1;
            m_coop2PTurnList.SetRevive(member.memberID);
            m_coop2PTurnList.UpdateHpGauge(member.memberID, member.status.hpRatio);
        }
        m_genreNo = -1;
    }

    /// <summary>
    /// 復活待ち中に2Pから1Pに復帰した時のcorrectNum補正
    /// </summary>
    public void CorrectCountResurrect()
    {
        // Needs an own member entry. Cancels a pending own resurrection and tells the partner the
        // own member is alive with HP ratio 1 and a count of 0.
        GetMyMemberData().syncData.isDied = false;
        m_isResurrectMe = false;
        m_coop2PTurnList.SetRevive(EL_Singleton<Coop2PManager>.GetInstance().MyID);
        m_webSocket.SendDeadState(false, 1f, 0);
        m_coop2PTurnList.AjustCoverOnResurrect();
    }

    /// <summary>
    /// ターン移行できる時にターン移行してはいけないメンバーを除外して行う.
    /// 1P復帰時とタイムリミット時に.
    /// </summary>
    public void ForceResetTurnStartPreemptive()
    {
        // Same reset as ForceResetTurnStartContinue, except that resurrection counts are left as
        // they are.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.syncData.isTurnEnd = true;
            member.answerData = new Coop2PAnswerData();
        }
        SelectedGenreNo = -1;
        answerBufferList.Clear();
    }

    /// <summary>
    /// メンバーのデッキのIconTextureをクリアする
    /// </summary>
    private void ClearMemberCardsIconChach()
    {
        memberTextureDic.Clear();
    }

    /// <summary>
    /// デッキを画像を取得する為にダウンロードする
    /// </summary>
    /// <param name="usrInfo">現在のメンバーのユーザー情報</param>
    private void LoadMemberDeckSmallTexturesOfLeaderCards(Coop2PUserInfoData usrInfo)
    {
        ///　ここからキャッシュで行く
        if (memberTextureDic.Count > 0)
        {
            // The whole cache is cleared before each load, so only the icons of the deck now being
            // loaded remain.
            ClearMemberCardsIconChach();
        }

        // A missing card array still fires OnLoadMemberIconRoom, so listeners refresh even when
        // there is nothing to download.
        Coop2PUserCardInfoData[] leaderCardsImsges = usrInfo.Cards;
        if (leaderCardsImsges == null)
        {
            if (OnLoadMemberIconRoom != null)
            {
                OnLoadMemberIconRoom.Invoke();
            }
            return;
        }

        List<string> requestCardTexturePaths = new List<string>();

        // キャラクターアイコン表示用のテクスチャ取得リクエスト
        foreach (Coop2PUserCardInfoData card in leaderCardsImsges)
        {
            // Cards with an empty name, which SendUserStatusInfo sends for unused deck slots, are
            // skipped, and identical image paths are requested only once.
            if (memberTextureDic.ContainsKey(card.cardName))
            {
                continue;
            }

            if(card.cardName == string.Empty)
            {
                continue;
            }

            string path = Cards.GetImagePath(card.cardName);
            if (!requestCardTexturePaths.Contains(path))
            {
                requestCardTexturePaths.Add(path);
            }
        }

        // 今回はキャッシュすべきやつは無い
        if (requestCardTexturePaths.Count <= 0)
        {
            if (OnLoadMemberIconRoom != null)
            {
                OnLoadMemberIconRoom.Invoke();
            }
            return;
        }
        NetworkRequestManager.GetInstance().requestImagesByPath(requestCardTexturePaths, (result, textureArray) =>
        {
            // A failed or short download opens a retry dialog whose callback reloads with the same
            // user info; OnLoadMemberIconRoom fires now as well, before any retry.
            if (textureArray == null || textureArray.Length != requestCardTexturePaths.Count)
            {
                DialogManager dialogMng = EL_Singleton<DialogManager>.GetInstance();
                dialogMng.InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY, result, (_result) =>
                 {
                     LoadMemberDeckSmallTexturesOfLeaderCards(usrInfo);
                 });
                if (OnLoadMemberIconRoom != null)
                {
                    OnLoadMemberIconRoom.Invoke();
                }
                return;
            }
            //　ロードした画像で辞書を作る
            foreach (Coop2PUserCardInfoData card in leaderCardsImsges)
            {
                // Pairs each card with the first downloaded texture whose name contains the card
                // name, and never adds the same card name twice.
                foreach (UnityEngine.Texture2D textureSmall in textureArray)
                {
                    if (textureSmall.name.Contains(card.cardName) && !memberTextureDic.ContainsKey(card.cardName))
                    {
                        memberTextureDic.Add(card.cardName, textureSmall);
                        break;
                    }
                }
            }
            if (OnLoadMemberIconRoom != null)
            {
                OnLoadMemberIconRoom.Invoke();
            }
            return;
        }, 0, false);
    }

    /// <summary>
    /// Shows an emotion for member id once its anchor is visible. It uses the room locator in the
    /// lobby steps, the result dialog's locator in Result and the turn list icon otherwise. It
    /// polls every frame until that locator exists and is active in the hierarchy, so it keeps
    /// waiting while, for example, the turn list is inactive.
    /// </summary>
    private IEnumerator ShoutRoutine(int shoutType, long id)
    {
        while (true)
        {
            UnityEngine.Transform locator = null;
            if (m_step == State.Portal || m_step == State.SyncPortalStart)
            {
                // 部屋
                locator = m_coop2PUI.GetRoomShoutLocator(GetPlayerNoFromMemberID(id));
            }
            else if (m_step == State.Result)
            {
                // リザルト
                if (m_coop2PResultDialog != null)
                {
                    locator = m_coop2PResultDialog.GetShoutLocator(id);
                }
            }
            else
            {
                // バトル
                locator = m_coop2PTurnList.GetIcoonItem(GetPlayerNoFromMemberID(id));
            }
            if (locator != null && locator.gameObject.activeInHierarchy)
            {
                m_coop2PUI.SetShout(Coop2PUI.ShoutType.Default, shoutType, locator);
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Same polling as ShoutRoutine, but for stamps: it uses the stamp locators and also passes the
    /// sender's player number to SetNewShout.
    /// </summary>
    private IEnumerator NewShoutRoutine(int shoutId, int shoutType, long id)
    {
        while (true)
        {
            UnityEngine.Transform locator = null;
            if (m_step == State.Portal || m_step == State.SyncPortalStart)
            {
                // 部屋
                locator = m_coop2PUI.GetRoomStampLocator(GetPlayerNoFromMemberID(id));
            }
            else if (m_step == State.Result)
            {
                // リザルト
                if (m_coop2PResultDialog != null)
                {
                    locator = m_coop2PResultDialog.GetStampLocator(id);
                }
            }
            else
            {
                // バトル
                locator = m_coop2PTurnList.GetIcoonItem(GetPlayerNoFromMemberID(id));
            }
            if (locator != null && locator.gameObject.activeInHierarchy)
            {
                m_coop2PUI.SetNewShout(GetPlayerNoFromMemberID(id), shoutId, shoutType, locator);
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// 全員のターンが終了したかどうか.
    /// </summary>
    public bool IsMemberTurnEnd()
    {
        // Dead and logged-out members are not waited for, so the result is true at once when every
        // logged-in member is dead.
        List<Coop2PMemberData> list = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
        foreach (Coop2PMemberData member in list)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (member.syncData.isDied)
            {
                continue;
            }
            if (!member.syncData.isTurnEnd)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// バトルリザルトが全員終了しているかどうか.
    /// </summary>
    public bool IsMemberFinishBattle()
    {
        // Solo play reports false. Otherwise it reads the partner's finishBattle flag, which
        // SetStateFlags sets on SyncFinishBattle; a logged-in partner must exist, since
        // GetFriendMemberData returns null without one.
        if (IsSinglePlay)
        {
            return false;
        }
        else
        {
            return GetFriendMemberData().syncData.finishBattle;
        }
    }

    /// <summary>
    /// ユーザー情報を送る.
    /// </summary>
    public void SendUserStatusInfo()
    {
        // Runs only in Coop2P mode. The first call falls back to the main deck number, which is
        // then kept in currentDeckNo.
        if (!EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            return;
        }
        if (currentDeckNo == -1)
        {
            currentDeckNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
        }

        UserDeckData[] deck = EL_Singleton<GameManager>.GetInstance().GetUserDeck(currentDeckNo);
        List<Coop2PUserCardInfoData> cardInfos = new List<Coop2PUserCardInfoData>();
        // The card list always has DECK_MAX_NUM entries. For a deck shorter than that, the slots
        // past its length become placeholders with an empty name, rarity 0, attributes -1 and both
        // skills at type and asset version -1.
        for (int i = 0; i < Coop2PDefine.DECK_MAX_NUM; i++)
        {
            Coop2PUserCardInfoData card = new Coop2PUserCardInfoData();
            if (deck.Length > i)
            {
                card.cardName = deck[i].smallImg;
                card.cardRare = deck[i].rarity;
                card.cardAttr = deck[i].attr;
                card.cardSubAttr = deck[i].GetSubAttribute();
                card.flashIconType = (int)deck[i].flashIconType;
                card.cardSkills = new Coop2PUserCardSkillInfoDta[Coop2PDefine.CARD_SKILLS_MAX_NUM];
                card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill] = new Coop2PUserCardSkillInfoDta();
                card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill] = new Coop2PUserCardSkillInfoDta();
                // A missing base or advanced skill is sent as type -1 and asset version -1, the
                // same marker used for empty slots.
                if (deck[i].m_baseSpSkillData != null)
                {
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill].skillType = deck[i].m_baseSpSkillData.type;
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill].assetVer = deck[i].m_baseSpSkillData.astVerId;
                }
                else
                {
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill].skillType = -1;
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill].assetVer = -1;
                }
                if (deck[i].m_advancedSpSkillData != null)
                {
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill].skillType = deck[i].m_advancedSpSkillData.type;
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill].assetVer = deck[i].m_advancedSpSkillData.astVerId;
                }
                else
                {
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill].skillType = -1;
                    card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill].assetVer = -1;
                }
            }
            else
            {
                card.cardName = string.Empty;
                card.cardRare = 0;
                card.cardAttr = -1;
                card.cardSubAttr = -1;
                card.flashIconType = 0;
                card.cardSkills = new Coop2PUserCardSkillInfoDta[Coop2PDefine.CARD_SKILLS_MAX_NUM];
                card.cardSkills[(int)Coop2PDefine.CardSkillIndex.BaseSkill] = new Coop2PUserCardSkillInfoDta();
                card.cardSkills[(int)Coop2PDefine.CardSkillIndex.AdvancedSkill] = new Coop2PUserCardSkillInfoDta();
                foreach (Coop2PUserCardSkillInfoDta skill in card.cardSkills)
                {
                    skill.skillType = -1;
                    skill.assetVer = -1;
                }
            }
            cardInfos.Add(card);
        }
        // 自分のデータを更新
        Coop2PMemberData data = GetMyMemberData();
        // Without an own member entry the method returns before anything is sent.
        if (data == null)
        {
            return;
        }
        data.userInfo                      = new Coop2PUserInfoData();
        data.userInfo.deckNo               = currentDeckNo;

        for (int i = 0; i < Coop2PDefine.DECK_MAX_NUM; i++)
        {
            // Copies into the Cards array of the freshly created user info, so that array must
            // hold at least DECK_MAX_NUM slots.
            data.userInfo.Cards[i]         = cardInfos[i];
        }

        // サーバーに送信
        m_webSocket.SendUserInfo(cardInfos, currentDeckNo);
    }

    /// <summary>
    /// UserInfo送信コルーチン.
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitConnectInit()
    {
        // Runs until stopped. It waits for IsSendUserInfo, then every SEND_USER_INFO_INTERBAL (5)
        // seconds resends the user status while the socket is connected, and the flag is checked
        // again on each cycle. RoomInfoRoutine starts and stops it by name, and StopAllCoroutines
        // also ends it.
        while (true)
        {
            while (!IsSendUserInfo)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(SEND_USER_INFO_INTERBAL);

            if (m_webSocket.IsConnect())
            {
                SendUserStatusInfo();
            }
        }
    }

    /// <summary>
    /// ステートに応じて、同期状態を進むフラグを設定する.
    /// </summary>
    private void SetStateFlags(Coop2PMemberData data, State state)
    {
        // ステートに応じて同期状態を進める
        switch (state)
        {
            // Each handled checkpoint sets its ready flag and clears its finish flag, or the
            // reverse, so this method never leaves a member both ready and finished for one phase;
            // other states leave the flags untouched.
            case State.SyncStartQuest:
                {
                    data.syncData.readyToQuest = true;
                    data.syncData.finishQuest = false;
                }
                break;
            case State.SyncFinishQuest:
                {
                    data.syncData.readyToQuest = false;
                    data.syncData.finishQuest = true;
                }
                break;
            case State.SyncStartBattle:
                {
                    data.syncData.readyToBattle = true;
                    data.syncData.finishBattle = false;
                }
                break;
            case State.SyncFinishBattle:
                {
                    data.syncData.readyToBattle = false;
                    data.syncData.finishBattle = true;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 通信エラー.
    /// </summary>
    /// <param name="code">Code.</param>
    private void OnError(int code)
    {
        // Errors are ignored while a software reset is in progress.
        if (EL_Singleton<GameManager>.GetInstance().IsSoftwareReset())
        {
            return;
        }

        // In the lobby an error makes the session solo and opens a dialog that leads back to quest
        // selection.
        if (m_step == State.Portal)
        {
            m_isSinglePlay = true;
            BackToQuestSelect();
            return;
        }

        // 他のユーザーをログアウト状態にする
        foreach (Coop2PMemberData member in MemberDataList)
        {
            // Outside the lobby every other member is marked logged out and shown dead in the turn
            // list. The own turn index is kept in GenreSelector before RequestDisconnect switches
            // to solo host play.
            if (member.memberID != MyID)
            {
                member.syncData.isLogOut = true;
                if (m_coop2PTurnList != null)
                {
                    m_coop2PTurnList.SetDie(member.memberID);
                }
            }
            else
            {
                GenreSelector = member.turn;
            }
        }
        RequestDisconnect();
    }

    /// <summary>
    /// 切断に失敗したらクエスト選択へに戻る.
    /// </summary>
    private void BackToQuestSelect()
    {
        GameObject dialogPrefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
        // Shows an OK dialog; when it closes, a masking fade still in progress is faded in and
        // GameManager clears the Coop2P mode.
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("COOP2P_ROOM_NETWORK_DISCONECTED"));

        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
        {
            // NetworkingXscaleMask
            FaderManager faderManager = EL_Singleton<FaderManager>.GetInstance();
            if (faderManager.isFade(FaderManager.TYPE.MASKING_MENU))
            {
                faderManager.FadeIn_MaskingMenu(null);
            }
            EL_Singleton<GameManager>.GetInstance().ClearCoop2PMode(); // 2P系情報をクリア
        });
    }

    /// <summary>
    /// 切断要求（切断ダイアログ出す.
    /// </summary>
    private void RequestDisconnect()
    {
        // Returns at once when already solo, so a second error or logout opens no second dialog;
        // otherwise host mode and solo play are set before the disconnect dialog is shown.
        if (m_isSinglePlay)
        {
            return;
        }

        SetMode(PlayerMode.Host);
        m_isSinglePlay = true;

        GameObject dialogPrefab = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("COOP2P_QUEST_NETWORK_DICCONECTED"));
    }

    /// <summary>
    /// ルーム生成コルーチン
    /// </summary>
    /// <remarks>このメソッドを呼ぶには"StartCoroutine(this.CreateRoomRoutine())"の形が必要です</remarks>
    public IEnumerator CreateRoomRoutine(int questid, int deckid, Action<bool> onCompleted)
    {
        // RoomData is stored whatever the result. Only result 1 starts the first node-server
        // connection and records RESULT_OK; any other result is kept in m_currentNetworkResult for
        // the failure event.
        NetworkRequestManager.GetInstance().RequestCoop2PCreateRoom((res, data) =>
        {
            EL_Singleton<Coop2PManager>.GetInstance().RoomData = data;
            if (res == 1)
            {
				ConnectNodeServer(true);
                m_currentNetworkResult = AbstractNetworkAction.RESULT_OK;
            }
            else
            {
                m_currentNetworkResult = res;
            }
        }, questid, deckid);
        // Waits frame by frame while a request is in flight, then lets WaitNodeServer wait for the
        // socket and call onCompleted.
        while (NetworkRequestManager.GetInstance().isConnecting())
        {
            yield return 0;
        }

        yield return StartCoroutine(WaitNodeServer(onCompleted));
    }


    /// <summary>
    /// NodeServerの接続を待つ.
    /// </summary>
    public IEnumerator WaitNodeServer(Action<bool> onCompleted)
    {
        // The loading indicator stays on for the whole wait and is turned off after onCompleted
        // runs.
        EL_Singleton<GameManager>.GetInstance().SetLoading(true);
        int disconnectCount = 0;
        bool isSuccess = false;

        // realtimeSinceStartup keeps counting when Time.timeScale changes, so DISCONNECT_TIME is
        // measured in real seconds.
        float lastWebSocketConnectedTime = Time.realtimeSinceStartup;

        // Without a socket or room data the loop is skipped and onCompleted receives false.
        if (m_webSocket != null && m_roomData != null)
        {
            while (!m_webSocket.IsConnected())
            {
				if (disconnectCount >= RECONECT_TRY_COUNT)
                {
                    break;
                }

                // A failed heartbeat or DISCONNECT_TIME seconds without a connection counts as one
                // attempt: the timer restarts and the socket is closed and reopened with
                // isFirstConnect false. With 15 seconds and two tries, a socket that never
                // connects is reopened at about 15 s and 30 s; on the next frame the count check
                // ends the loop, and the result is whatever IsConnected reports then.
                float disconnectTime = Time.realtimeSinceStartup - lastWebSocketConnectedTime;
                if (m_webSocket.IsHeartbeatDisconnected || disconnectTime >= DISCONNECT_TIME)
                {
                    disconnectCount++;
                    lastWebSocketConnectedTime = Time.realtimeSinceStartup;

                    if (m_webSocket != null)
                    {
                        m_webSocket.Close();
                    }

					ConnectNodeServer(false);
                }
                yield return null;
            }

            isSuccess = m_webSocket.IsConnected();
        }

        if (onCompleted != null)
        {
            onCompleted.Invoke(isSuccess);
        }
        EL_Singleton<GameManager>.GetInstance().SetLoading(false);
    }

    /// <summary>
    /// ルーム入出コルーチン
    /// </summary>
    /// <remarks>このメソッドを呼ぶには"StartCoroutine(this.EnterRoomRoutine())"の形が必要です</remarks>
    public IEnumerator EnterRoomRoutine(int pass, Action<bool> onCompleted)
    {
        // Same flow as CreateRoomRoutine. On failure the second status code is reported, unless it
        // is at or above Coop2PNetwork.StatusCode.SUCCESS, in which case the first result is
        // reported instead.
        NetworkRequestManager.GetInstance().RequestCoop2PEnterRoom((res, resu, data) =>
        {
            EL_Singleton<Coop2PManager>.GetInstance().RoomData = data;
            if (res == 1)
            {
				ConnectNodeServer(true);
                m_currentNetworkResult = AbstractNetworkAction.RESULT_OK;
            }
            else
            {
                m_currentNetworkResult = resu;
                if (m_currentNetworkResult >= (int)Coop2PNetwork.StatusCode.SUCCESS)
                {
                    m_currentNetworkResult = res;
                }
            }
        }, pass);
        while (NetworkRequestManager.GetInstance().isConnecting())
        {
            yield return 0;
        }
        yield return StartCoroutine(WaitNodeServer(onCompleted));
    }

    /// <summary>
    /// ルーム情報取得コルーチン
    /// </summary>
    public IEnumerator RoomInfoRoutine()
    {
        NetworkRequestManager.GetInstance().RequestCoop2PRoomInfo((res, data) =>
        {
            // Room info is replaced whatever the result, and a non-null payload also makes
            // MemberDataList the room info's own list.
            m_roomInfoData = data;
            if (data != null)
            {
                m_memberDataList = data.MemberDataList;
            }
            if (res == 1)
            {
                // On success the socket's member registry is rebuilt from the list without the own
                // ID, and turns are renumbered by list position.
                m_webSocket.ClearMemberSync();

                foreach (Coop2PMemberData member in data.MemberDataList)
                {
                    if (m_roomData.MemberID != member.memberID)
                    {
                        m_webSocket.AddMember(member.memberID, member.loginTime);
                    }
                }
                SetupSelectorTurn();
                // Started and stopped by name so StopCoroutine(string) can find it; stopping it
                // first keeps a single instance when room info is reloaded.
                StopCoroutine("WaitConnectInit");
                StartCoroutine("WaitConnectInit");
                // The session becomes two-player only when two or more members are listed; this is
                // the only place in the class that clears the solo flag.
                m_isSinglePlay = data.MemberDataList.Count <= 1;
            }
            else
            {
                m_currentNetworkResult = res;
            }
        }, EL_Singleton<Coop2PManager>.GetInstance().RoomData.m_roomID, EL_Singleton<Coop2PManager>.GetInstance().RoomData.m_dbID);
        while (NetworkRequestManager.GetInstance().isConnecting())
        {
            yield return 0;
        }
        // Stamp downloads start after the member list is in place, because they read each member's
        // stamp data.
        RequestDownloadStampImages();
    }

    /// <summary>
    /// 自身のステートを変更、同時に通知する.
    /// </summary>
    /// <param name="state"></param>
    public void SetStateWithSendMember(State state)
    {
        // Does nothing when the state equals the current step, so repeated calls send one message.
        // Otherwise the step, the own member's reported state and its phase flags change before
        // the state is sent; an own member entry must exist.
        if (state != m_step)
        {
            SetState(state);
            Coop2PMemberData myMember = GetMyMemberData();
            myMember.syncData.state = state;
            SetStateFlags(myMember, state);

            // 送信
            m_webSocket.SendSyncState(state);
        }
    }

    /// <summary>
    /// 同期をとる場所を送る
    /// </summary>
    /// <param name="state"></param>
    private void SetCurrentSyncState(State state)
    {
        // Stores the agreed checkpoint locally and sends it as an int; the receiving side stores
        // it in OnSyncNoticeRecieve.
        m_syncStateBuffer = state;
        m_webSocket.SendSyncNotice((int)state);
    }


    #region BTRAINRPCクエストセレクタからのインターフェース.
    /// <summary>
    /// クエスト開始.
    /// </summary>
    public void StartQuest()
    {
        // Stops every coroutine, including WaitConnectInit and pending shout routines, before
        // moving to the portal-start checkpoint.
        StopAllCoroutines();
        SetStateWithSendMember(State.SyncPortalStart);
    }

    /// <summary>
    /// クエストキャンセル.
    /// </summary>
    public void ChancelQuest()
    {
        // Same as StartQuest but returns to Portal; WaitConnectInit stays stopped until
        // RoomInfoRoutine runs again, so the periodic user info sending is off until then.
        StopAllCoroutines();
        SetStateWithSendMember(State.Portal);
    }

    /// <summary>
    /// ルーム生成処理のコルーチン.
    /// </summary>
    public IEnumerator MakeRoomRoutine(int questID, int deckNo)
    {
        // Failures are checked in order, first the socket wait, then a missing RoomData, then
        // missing room info; each one reports m_currentNetworkResult through OnFailedCreateRoom
        // and ends the routine.
        bool is_success = false;
        yield return StartCoroutine(CreateRoomRoutine(questID, deckNo, (bool isSuccess) =>
        {
            is_success = isSuccess;
        }));
        if (!is_success)
        {
            if (OnFailedCreateRoom != null)
            {
                OnFailedCreateRoom.Invoke(m_currentNetworkResult);
            }
            yield break;
        }

        if (RoomData == null)
        {
            if (OnFailedCreateRoom != null)
            {
                OnFailedCreateRoom.Invoke(m_currentNetworkResult);
            }
            yield break;
        }

        // The UI must exist before RoomInfoRoutine, whose stamp download ends in
        // m_coop2PUI.InitializeStampUI.
        InitializeCoop2PUI();


        //RoomInfoの取得.
        yield return StartCoroutine(RoomInfoRoutine());

        if (RoomInfoData == null)
        {
            if (OnFailedCreateRoom != null)
            {
                OnFailedCreateRoom.Invoke(m_currentNetworkResult);
            }
            yield break;
        }
        // Lets WaitConnectInit begin sending user info, and only after room info has arrived.
        m_isSendUserInfo = true;

        //イベント.
        if (OnCreateRoom != null)
        {
            OnCreateRoom.Invoke();
        }
    }

    /// <summary>
    /// ルーム入出して、タブを出力する.
    /// </summary>
    public IEnumerator JoinRoomRoutine()
    {
        // Join checks RoomData before the socket result: a missing RoomData reports the request's
        // result code, while a failed socket wait reports DENY_NETWORK_CONNECTED.
        bool is_success = false;
        yield return StartCoroutine(EnterRoomRoutine(m_passCode, (bool isSuccess) =>
        {
            is_success = isSuccess;
        }));

        if (RoomData == null)
        {
            if (OnFailedJoinRoom != null)
            {
                OnFailedJoinRoom.Invoke(m_currentNetworkResult);
            }
            yield break;
        }

        if (!is_success)
        {
            if (OnFailedJoinRoom != null)
            {
                OnFailedJoinRoom.Invoke((int)Coop2PErrorCode.DENY_NETWORK_CONNECTED);
            }
            yield break;
        }

        // Created before RoomInfoRoutine for the same reason as in MakeRoomRoutine.
        InitializeCoop2PUI();

        // IsSendUserInfo is not set on this path; WaitConnectInit waits until it is set through
        // the property.
        yield return StartCoroutine(RoomInfoRoutine());

        if (RoomInfoData == null)
        {
            if (OnFailedJoinRoom != null)
            {
                OnFailedJoinRoom.Invoke(m_currentNetworkResult);
            }
            yield break;
        }

        //イベント.
        if (OnJoinRoom != null)
        {
            OnJoinRoom.Invoke();
        }
    }

    /// <summary>
    /// ルーム入出メソッドのコルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnRoomMemberLoginStateChangeRoutine()
    {
        // Reloads the member list after a lobby login; the host then resends the quest ID, event
        // ID, dungeon index and title, the values OnQuestInfoRecieve reads from a quest info
        // message.
        yield return StartCoroutine(RoomInfoRoutine());
        if (IsHost())
        {
            GameManager gmMng = EL_Singleton<GameManager>.GetInstance();
            var currentQuest = gmMng.GetCurrentQuestData();
            if (currentQuest != null)
            {
                gmMng.GetCurrentQuestData().stageTitle = m_dungeonTitle;
                // Mirrors OnQuestInfoRecieve: a dungeon index other than -1 resets
                // reOpenEventDungeonIndex.
                if (EL_Singleton<AreaManager>.GetInstance().Dungeon_index != -1)
                {
                    EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex = -1;
                }
                m_webSocket.SendRoomQuestInfo(m_questID, m_dungeonID, EL_Singleton<AreaManager>.GetInstance().Dungeon_index, m_dungeonTitle);
            }
        }
    }

    #endregion

    /// <summary>
    /// クエスト情報を同期しているか.
    /// </summary>
    public bool IsSyncQuestInfo()
    {
        // Both IDs start at -1, so this stays false until OnQuestInfoRecieve or the setters store
        // positive values.
        if (QuestID > 0 && EventID > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// メンバーの同期が全て終わったかどうか.
    /// </summary>
    /// <returns></returns>
    public bool IsMemberSync()
    {
        // Handshake over isSync: true when every logged-in member other than this client has been
        // flagged by ValidateMemberSyncFlag since the last ClearMemberSync; with no partner it is
        // true at once.
        bool isSync = true;
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID == MyID)
            {
                continue;
            }
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (!member.isSync)
            {
                isSync = false;
                break;
            }
        }

        return isSync;
    }

    /// <summary>
    /// 同期数のクリア.
    /// </summary>
    public void ClearMemberSync()
    {
        // Clears the own flag too, which IsMemberSync skips anyway.
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.isSync = false;
        }
    }

    /// <summary>
    /// メンバーのシンクを有効にする.
    /// </summary>
    /// <param name="memberId"></param>
    public void ValidateMemberSyncFlag(long memberId)
    {
        // Unknown IDs are ignored.
        Coop2PMemberData searchedMember = SearchMemberDataByID(memberId);
        if (searchedMember != null)
        {
            searchedMember.isSync = true;
        }
    }

    /// <summary>
    /// 反撃ダメージを全メンバーが受けたかどうか.
    /// </summary>
    public bool IsReceivedMemberReflectionDamage()
    {
        // Same handshake as IsMemberSync, using the isFinishedReceiveReflectionDamage flag that
        // ValidateReceiveReflectionDamageFlag sets and ClearReceivedMemberReflectionDamage resets.
        bool isFinish = true;
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID == MyID)
            {
                continue;
            }
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (!member.isFinishedReceiveReflectionDamage)
            {
                isFinish = false;
                break;
            }
        }

        return isFinish;
    }

    /// <summary>
    /// 反撃ダメージの受信フラグをクリアする.
    /// </summary>
    public void ClearReceivedMemberReflectionDamage()
    {
        foreach (Coop2PMemberData member in MemberDataList)
        {
            member.isFinishedReceiveReflectionDamage = false;
        }
    }

    /// <summary>
    /// メンバーの反撃演出の送信が左ゆだったを有効にする.
    /// </summary>
    /// <param name="memberId"></param>
    public void ValidateReceiveReflectionDamageFlag(long memberId)
    {
        Coop2PMemberData searchedMember = SearchMemberDataByID(memberId);
        if (searchedMember != null)
        {
            searchedMember.isFinishedReceiveReflectionDamage = true;
        }
    }


    /// <summary>
    /// メンバーのIDを検索する.
    /// </summary>
    /// <returns></returns>
    public Coop2PMemberData SearchMemberDataByID(long targetMemberId)
    {
        // Same search as GetMemberData, with an added null check on the list.
        if (MemberDataList == null)
        {
            return null;
        }

        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID == targetMemberId)
            {
                return member;
            }
        }
        return null;
    }

    /// <summary>
    /// コンティニューの確認..
    /// </summary>
    /// <returns></returns>
    public bool IsGameOver()
    {
        // Checked in order: solo play with the deck's game over ends at once; a pending
        // resurrection on either side prevents game over; otherwise it is game over only when
        // every logged-in member is dead, which also holds when all members are logged out.
        if (IsSinglePlay && EL_Singleton<DeckManager>.GetInstance().IsGameOver())
        {
            return true;
        }

        if (ResurrectMember || ResurrectMe)
        {
            return false;
        }
        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.syncData.isLogOut)
            {
                continue;
            }
            if (!member.syncData.isDied)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// バトルデータの受信が全部きているかのチェック
    /// </summary>
    public bool IsFinishSyncQuizData()
    {
        // QuizStackCount -1 means the count is not known yet. With a count of 3, two received
        // quizzes give false, and three or more give true.
        if (syncBattleData == null)
        {
            return false;
        }

        if (syncBattleData.QuizStackCount == -1)
        {
            return false;
        }

        return syncQuizList.Count >= syncBattleData.QuizStackCount;
    }

    /// <summary>
    /// アタックストックのクイズの削除.
    /// </summary>
    public void RemoveQuizStack(QuizData quizData)
    {
        // Matches by quiz id, not by reference, and removes only the first match from
        // GameManager's current quiz list; an unknown id changes nothing.
        QuizData removeData = null;
        ArrayList quizList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuizDataList();
        foreach (QuizData data in quizList)
        {
            if (data.id == quizData.id)
            {
                removeData = data;
                break;
            }
        }
        if (removeData != null)
        {
            quizList.Remove(removeData);
        }
    }

    /// <summary>
    /// 相手のログイン状態変化通知受信.
    /// </summary>
    /// <param name="commonData"></param>
    /// <param name="loginData"></param>
    public void OnLoginStatusChangeRecieve(Coop2PWebSocket.CommonData commonData, Coop2PLoginData loginData)
    {
        // In the lobby a login reloads room info, while a logout removes the member from the list
        // and the socket registry, makes the session solo and renumbers turns.
        if (m_step == State.Portal || m_step == State.SyncPortalStart)
        {
            // ログアウトしたならメンバーをリストから除外
            if (loginData.IsLogin)
            {
                // RoomInfoを取り直す
                StartCoroutine(OnRoomMemberLoginStateChangeRoutine());
            }
            else
            {
                Coop2PMemberData logoutMember = null;
                foreach (Coop2PMemberData member in MemberDataList)
                {
                    if (member.memberID == commonData.fromID)
                    {
                        logoutMember = member;
                        break;
                    }
                }
                if (logoutMember != null)
                {
                    MemberDataList.Remove(logoutMember);
                    m_webSocket.RemoveMember(logoutMember.memberID);
                    m_isSinglePlay = true;
                    SetupSelectorTurn();
                }
                // 1人になった場合にソロになってると仮定 上記では2人以上で返ると仮定しているのでこちらはソロ専用処理
                if (m_mode == PlayerMode.Guest && MemberDataList.Count <= 1)
                {
                    m_mode = PlayerMode.Host;
                }
                // Listeners refresh the member icons even when the ID was not found in the list.
                if (OnLoadMemberIconRoom != null)
                {
                    OnLoadMemberIconRoom.Invoke();
                }
            }
        }
        else if (m_step != State.Result)
        {
            // During the quest the member stays in the list; only its login time, login flag and
            // turn list icon change, and a logout triggers RequestDisconnect. Messages that arrive
            // during Result are ignored.
            Coop2PMemberData member = GetMemberData(commonData.fromID);
            if (member == null)
            {
                return;
            }
            member.loginTime = loginData.loginTime;
            member.syncData.isLogOut = !loginData.IsLogin;
            if (m_coop2PTurnList != null)
            {
                if (member.syncData.isLogOut)
                {
                    m_coop2PTurnList.SetDie(commonData.fromID);
                }
                else
                {
                    m_coop2PTurnList.SetRevive(commonData.fromID);
                }
            }

            if (member.syncData.isLogOut)
            {
                RequestDisconnect();
            }
        }
    }

    /// <summary>
    /// 再接続時の同期データを受信.
    /// </summary>
    /// <param name="commonData"></param>
    /// <param name="syncData"></param>
    public void OnReconnectSyncDataRecieve(Coop2PWebSocket.CommonData commonData, Coop2PReconnectSyncData syncData)
    {
        return;
    }

    /// <summary>
    /// ターン開始通知受信.
    /// </summary>
    public void OnTurnStartRecieve(Coop2PWebSocket.CommonData common, Coop2PTurnStartData turnStartData)
    {
        // Keeps the latest turn start payload and allows the turn to advance.
        m_turnStartData = turnStartData;
        IsAllowStepTurn = true;
    }

    /// <summary>
    /// ターン終了通知受信.
    /// </summary>
    public void OnTurnEndRecieve(Coop2PWebSocket.CommonData common, Coop2PTurnEndData turnEndData)
    {
        // The sender's own report sets its turn end, death and countdown, overwriting whatever
        // count this client held for that member.
        Coop2PMemberData memberData = GetMemberData(common.fromID);
        if (memberData != null)
        {
            memberData.syncData.isTurnEnd = true;
            memberData.syncData.isDied = turnEndData.isDied;
            memberData.status.resurrectionCount = turnEndData.resurrectionCnt;
            if (turnEndData.isDied)
            {
                m_coop2PTurnList.SetDie(common.fromID);
            }
            else
            {
                m_coop2PTurnList.SetRevive(common.fromID);
            }
        }
        if (!IsHost())
        {
            // Only a guest adopts the sender's genre selector; the host keeps its own value.
            GenreSelector = turnEndData.genreSelectorNo;
        }
		// The enemy arrays are taken as the message carries them, replacing the previous ones.
		syncEnemyCurrentID	= turnEndData.enemiesID;
		syncEnemyCurrentHp  = turnEndData.enemiesHp;
		syncEnemyCurrentTurn = turnEndData.enemiesTurn;
		EL_Singleton<Coop2PManager>.GetInstance().SetMemberDeadAttr(common.fromID, turnEndData.isDeadAttr);
    }

    /// <summary>
    /// 敵情報の共有要請
    /// </summary>
    public void SendEnemyInfoWait()
    {
        m_webSocket.SendEnemyInfoWait();
    }

    /// <summary>
    /// 敵情報を共有
    /// </summary>
    /// <param name="enemyList"></param>
    public void SendEnemyInfo(Enemy[] enemyList)
    {
        m_webSocket.SendEnemyInfo(enemyList);
    }


    /// <summary>
    /// 敵情報の共有要請受信
    /// </summary>
    /// <param name="common"></param>
    public void OnEnemyInfoWaitRecieve(Coop2PWebSocket.CommonData common)
    {
        QuizManager.I.OnRecvCoop2PDieSyncWait();
    }

    /// <summary>
    /// 味方全体の攻撃が完了したことを味方へ送信
    /// </summary>
    public void SendAllAttackFinished()
    {
        m_webSocket.SendAllAttackFinished();
    }

    /// <summary>
    /// 味方全体の BUFF が完了したことを味方へ送信
    /// </summary>
    public void SendAllBuffsFinished()
    {
        m_webSocket.SendAllBuffsFinished();
    }

    /// <summary>
    /// 味方全体の攻撃完了通知を受信した
    /// </summary>
    public void OnAllAttackFinishedRecieve(Coop2PWebSocket.CommonData common)
    {
        IsRecvAllAttackFinished = true;
    }

    /// <summary>
    /// 味方全体の BUFF 完了通知を受信した
    /// </summary>
    public void OnAllBuffsFinishedRecieve(Coop2PWebSocket.CommonData common)
    {
        IsRecvAllBuffsFinished = true;
    }

    /// <summary>
    /// 敵情報の共有
    /// </summary>
    /// <param name="turnEndData"></param>
    public void OnEnemyInfoRecieve(Coop2PWebSocket.CommonData common, Coop2PTurnEndData turnEndData)
    {
        // Kept apart from the turn end arrays, so an enemy info message leaves syncEnemyCurrentID
        // and syncEnemyCurrentHp unchanged.
        deadEnemyCurrentID = turnEndData.enemiesID;
        deadEnemyCurrentHp = turnEndData.enemiesHp;
    }

    public void OnAttackDamageRecieve(Coop2PWebSocket.CommonData common, Coop2PMemberAnswerData data)
    {
    }

    /// <summary>
    /// Coop2P 回答開始にかかる時間を受信.
    /// </summary>
    public void OnMemberAnswerRecieve(Coop2PWebSocket.CommonData common, Coop2PMemberAnswerData answerData)
    {
        // The member's answer is updated when the sender is known, but the buffer entry is added
        // either way; the ForceReset methods clear the buffer.
        Coop2PMemberData memberData = GetMemberData(common.fromID);
        if (memberData != null)
        {
            memberData.answerData.answerNo = answerData.answerNo;
            memberData.answerData.answerQuizNo = answerData.quizNo;
            memberData.answerData.answerTime = answerData.answerTime;
        }
        // データを待機リストに格納
        QuizManager.Coop2PAnswerBufferData buffer = new QuizManager.Coop2PAnswerBufferData();
        buffer.memberID = common.fromID;
        buffer.answerNo = answerData.answerNo;
        buffer.time = answerData.answerTime;
        answerBufferList.Add(buffer);
    }

    /// <summary>
    /// Coop2P 状態変化通知受信.
    /// </summary>
    public void OnGetMemberStateRecieve(Coop2PWebSocket.CommonData common, Coop2PSyncStateData stateData)
    {
        Coop2PMemberData member = GetMemberData(common.fromID);
        if (member == null)
        {
            return;
        }

        // ステートのセット
        member.syncData.state = (State)stateData.m_state;
        // The int from the message is cast straight to State, so both clients need the same enum
        // order; the phase flags follow the new state.
        SetStateFlags(member, member.syncData.state);
    }

    /// <summary>
    /// Coop2P ジャンル選択通知受信.
    /// </summary>
    public void OnGenreSelectRecieve(Coop2PWebSocket.CommonData commonData, Coop2PGenreSelectData genreData)
    {
        // The genre is stored only while a QuizManager exists.
        if (EL_Singleton<QuizManager>.GetInstance() != null)
        {
            m_genreNo = genreData.genreNo;
        }
    }

    /// <summary>
    /// Coop2P その場にいろというシンク受信通知受信.
    /// </summary>
    public void OnSyncNoticeRecieve(Coop2PWebSocket.CommonData common, Coop2PSyncNoticeData sync)
    {
        // Overwrites the agreed checkpoint without replying, so CheckWithSendNoticeCurrentSync on
        // this client then passes for that state without sending its own notice.
        m_syncStateBuffer = (State)sync.m_state;
    }

    /// <summary>
    /// HPを受信する.
    /// </summary>
    public void OnMemberInfoRecieve(Coop2PWebSocket.CommonData commonData, Coop2PMemberInfoData memberData)
    {
        // HPバー。
        m_coop2PTurnList.UpdateHpGauge(commonData.fromID, memberData.allHpRatio);
    }

    /// <summary>
    /// フラグ操作.
    /// </summary>
    public void OnPanelChangeRecieve(Coop2PWebSocket.CommonData commonData, Coop2PPanelChangeData panelData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        // The panel change goes to QuizManager with the sender ID, and EnemyManager counts the
        // skill as used this turn.
        EL_Singleton<QuizManager>.GetInstance().SetPanelChangeData(commonData.fromID, panelData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)Coop2PDefine.SkillType.PanelChange);
    }

    /// <summary>
    /// ユーザー回復受信.
    /// </summary>
    public void OnRecoverDataRecieve(Coop2PWebSocket.CommonData common, Coop2PRecoverData recoverData)
    {
        if (EL_Singleton<DeckManager>.GetInstance() != null)
        {
            EL_Singleton<DeckManager>.GetInstance().RecoverParty(recoverData.paramType, recoverData.param, recoverData.attr, true);
        }
    }

    /// <summary>
    /// 選択したクエスト情報を受信.
    /// </summary>
    public void OnQuestInfoRecieve(Coop2PWebSocket.CommonData common, Coop2PQuestInfoData quest)
    {
        // Stores the quest ID, event ID and title sent by the host. The event ID also becomes the
        // dungeon to open directly, and a dungeon index other than -1 resets
        // reOpenEventDungeonIndex.
        m_questID = quest.questID;
        m_dungeonID = quest.eventID;
        if (quest.dungeonIndex != -1)
        {
            EL_Singleton<GameManager>.GetInstance().reOpenEventDungeonIndex = -1;
        }
        EL_Singleton<GameManager>.GetInstance().immediateOpenEventDungeonId = m_dungeonID;
        m_dungeonTitle = quest.dungeonTitle;
    }

    /// <summary>
    /// 同期に使う汎用データの受信.
    /// </summary>
    public void OnSyncQuestDataRecieve(Coop2PWebSocket.CommonData CommonIcon, Coop2PSyncQuestData quest)
    {
        // Replaces the whole sync quest object, including the boostColorStack that GetBoostAttr
        // and ConvertBoostColorToString read.
        m_coop2PSyncQuestData = quest;
    }

    /// <summary>
    /// 必殺技の攻撃の受信.
    /// </summary>
    public void OnSkillAttackRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillAttackData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }

        // 全体攻撃なので、今まで通りにターンキューに敵への攻撃を流しておく、演出での敵へのダメージは1回に纏める。
        Coop2PBattleQueue.CommandDataAttack attackData = new Coop2PBattleQueue.CommandDataAttack();
        int totalDamage = 0;
        // Each simulated damage becomes one SpecialSkill attack entry against its enemy, and the
        // whole list is queued as a single normal attack tagged with the sender and the skill
        // type.
        attackData.memberID = commonData.fromID;
        attackData.damage = new List<Coop2PAttackData>();
        attackData.type = (int)Coop2PDefine.BattleCommandType.ATTACK_NORMAL;
        attackData.skillType = skillData.skillData.type;
        foreach (Coop2PDamageSimulator.Damage damage in skillData.damages)
        {
            Coop2PAttackData data = Coop2PAttackData.CreateAttackDataFromSimulatedDamage(damage, Coop2PAttackData.Type.SpecialSkill, 0, damage.enemyId);
            attackData.damage.Add(data);
            totalDamage += damage.damage;
        }
        QuizManager.GetInstance().EnqueuePartyAttack(attackData);
    }

    /// <summary>
    /// 必殺技の回復の受信.
    /// </summary>
    public void OnSkillRecoverRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillRecoverData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
    }

    /// <summary>
    /// 必殺技のステータス回復受信.
    /// </summary>
    public void OnSkillRecoverStatusRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillRecoverStatusData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)Coop2PDefine.SkillType.RecoverStatus);
    }

    /// <summary>
    /// 必殺技の状態回復の受信.
    /// </summary>
    public void OnSkillFullRecoverRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillFullRecoverData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)Coop2PDefine.SkillType.FullRecorver);
    }

    /// <summary>
    /// 必殺技の状態補助の受信.
    /// </summary>
    public void OnSkillSupportRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillSupportData skillData)
    {
        // Unlike the handlers that return early, this one counts the skill in EnemyManager even
        // when no QuizManager exists.
        if (EL_Singleton<QuizManager>.GetInstance() != null)
        {
            EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        }
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill(skillData.skillData.type);
    }

    /// <summary>
    /// 必殺技の状態補助の受信.
    /// </summary>
    public void OnSkillSupportAttackRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillSupportAttackData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        // The skill is queued twice in different forms: once as a member skill, and once as a
        // party attack built from the simulated damages the same way as in OnSkillAttackRecieve.
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);

        // 全体攻撃なので、今まで通りにターンキューに敵への攻撃を流しておく、演出での敵へのダメージは1回に纏める。
        Coop2PBattleQueue.CommandDataAttack attackData = new Coop2PBattleQueue.CommandDataAttack();
        int totalDamage = 0;
        attackData.memberID = commonData.fromID;
        attackData.damage = new List<Coop2PAttackData>();
        attackData.type = (int)Coop2PDefine.BattleCommandType.ATTACK_NORMAL;
        attackData.skillType = skillData.skillData.type;

        foreach (Coop2PDamageSimulator.Damage damage in skillData.damages)
        {
            Coop2PAttackData data = Coop2PAttackData.CreateAttackDataFromSimulatedDamage(damage, Coop2PAttackData.Type.SpecialSkill, 0, damage.enemyId);
            attackData.damage.Add(data);
            totalDamage += damage.damage;
        }
        QuizManager.GetInstance().EnqueuePartyAttack(attackData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill(skillData.skillData.type);
    }

    /// <summary>
    /// 必殺技のパラ制限攻撃の受信.
    /// </summary>
    public void OnSkillEnemyStatusRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillEnemyStatusData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill(skillData.skillData.type);
    }

    /// <summary>
    /// 必殺技タイムボム受信
    /// </summary>
    public void OnTimeBomRecieved(Coop2PWebSocket.CommonData common, Coop2PSkillTimeBomData data)
    {
        // Guarded with QuizManager.IsValid instead of a null check on the singleton.
        if (!QuizManager.IsValid())
        {
            return;
        }
        QuizManager.I.EnqueueMemberSkill(common.fromID, data);
        //タイムボムが敵に対してダメージをあたえるので、
        //使用時使われる可能性のある 敵全体ステータス変更スキル(16種)と一緒にしておく
        EnemyManager.I.AddTurnUsedSkill(data.skillData.type);
    }

    /// <summary>
    /// 必殺技の回答回復の受信.
    /// </summary>
    public void OnSkillAnswerRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillAnswerData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)Coop2PDefine.SkillType.AnswerCorrectRecovery);
    }

    /// <summary>
    /// 必殺技のコンボ継続の受信.
    /// </summary>
    public void OnSkillExtendASInvokeTimeRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillExtendASInvokeTimeData extendASInvokeTimeData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, extendASInvokeTimeData);
    }

    /// <summary>
    /// 必殺技の特殊パネルの受信.
    /// </summary>
    public void OnSkillSpecialPanelRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillSpecialPanelData spPanelData)
    {
        if (EL_Singleton<QuestManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().SetPanelChangeData(commonData.fromID, spPanelData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)Coop2PDefine.SkillType.SpecialPanel);
    }

    /// <summary>
    /// 必殺技の 場のバフ の受信.
    /// </summary>
    public void OnSkillFieldBuffRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillFieldBuffData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() == null)
        {
            return;
        }
        EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill(skillData.skillData.type);
    }

    /// <summary>
    /// 必殺技の パーティ火力UP+場のバフ の受信.
    /// </summary>
    public void OnSkillPartyATFiledRecieve(Coop2PWebSocket.CommonData commonData, Coop2PSkillPartyATFiledData skillData)
    {
        if (EL_Singleton<QuizManager>.GetInstance() != null)
        {
            EL_Singleton<QuizManager>.GetInstance().EnqueueMemberSkill(commonData.fromID, skillData);
        }
        EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill(skillData.skillData.type);
    }

    public void OnSkillEffectedRecieve(Coop2PWebSocket.CommonData common)
    {
    }

    /// <summary>
    /// 自分のCoop2PQuiz状態を送信.
    /// </summary>
    public void SendQuizState(QuizManager.State state)
    {
        // Nothing is sent without a socket or in solo play.
        if (m_webSocket == null)
        {
            return;
        }

        if (IsSinglePlay)
        {
            return;
        }

        m_webSocket.SendQuizState(state);
    }

    /// <summary>
    /// 他クライアントのクイズの状態変化.
    /// </summary>
    /// <param name="state"></param>
    public void OnQuizState(QuizManager.State state)
    {
        m_OtherMemberQuizState = state;
    }

    /// <summary>
    /// ユーザー情報を受け取る.
    /// </summary>
    public void OnUserInfoReceive(Coop2PWebSocket.CommonData common, Coop2PUserInfoData userInfo)
    {
        Coop2PMemberData member = GetMemberData(common.fromID);
        if (member != null)
        {
            // Partner icons are reloaded only when the deck number differs from the stored info,
            // which is compared before being replaced; the stored userInfo must not be null.
            if (userInfo.deckNo != member.userInfo.deckNo)
            {
                LoadMemberDeckSmallTexturesOfLeaderCards(userInfo);
            }
            member.userInfo = userInfo;
        }
    }

    /// <summary>
    /// ゲームのセリフ(今は使ってない)
    /// </summary>
    public void OnShoutReceive(Coop2PWebSocket.CommonData common, Coop2PShoutData shoutData)
    {
        if (m_coop2PUI == null)
        {
            return;
        }
        // Uses the same polling coroutine as a local tap, anchored at the sender.
        StartCoroutine(ShoutRoutine((int)shoutData.type, common.fromID));
    }

    /// <summary>
    /// 良く使うセリフのご登録をセリフを受信
    /// </summary>
    public void OnNewShoutReceive(Coop2PWebSocket.CommonData common, Coop2PNewShoutData shoutData)
    {
        // Dropped when the UI is missing or stamp shouts are disabled.
        if (m_coop2PUI == null || !EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
        {
            return;
        }
        StartCoroutine(NewShoutRoutine(shoutData.shoutID, shoutData.shoutType, common.fromID));
    }

    /// <summary>
    /// 2Pメンバーが敵から受けた反撃攻撃の受信.
    /// </summary>
    public void OnReflectionAttackRecieve(Coop2PWebSocket.CommonData commonData, Coop2PMemberAttackData atkData)
    {
        // Reflection damage from the partner is queued as a normal attack with the
        // Invalid_SkillStart skill type, carrying the received damage list unchanged.
        Coop2PBattleQueue.CommandDataAttack attackData = new Coop2PBattleQueue.CommandDataAttack();
        attackData.memberID = commonData.fromID;
        attackData.damage = atkData.damageList;
        attackData.type = (int)Coop2PDefine.BattleCommandType.ATTACK_NORMAL;
        attackData.skillType = (int)Coop2PDefine.SkillType.Invalid_SkillStart;
        QuizManager.GetInstance().EnqueuePartyAttack(attackData);
    }

    /// <summary>
    /// 反撃ダメージ演出完了シンク.
    /// </summary>
    public void OnReflectionFinishedRecieve(Coop2PWebSocket.CommonData commonData, Coop2PReflectionFinishData data)
    {
        // Flags the sender for IsMemberSync.
        EL_Singleton<Coop2PManager>.GetInstance().ValidateMemberSyncFlag(commonData.fromID);
    }

    /// <summary>
    /// 反撃ダメージ送信シンク.
    /// </summary>
    public void OnReflectionMemberAttackFinishedRecieve(Coop2PWebSocket.CommonData commonData, Coop2PReflectionSendData data)
    {
        // Flags the sender for IsReceivedMemberReflectionDamage.
        EL_Singleton<Coop2PManager>.GetInstance().ValidateReceiveReflectionDamageFlag(commonData.fromID);
    }

    /// <summary>
    /// 死んでいるメンバー情報を受信.
    /// </summary>
    /// <param name="data"></param>
    public void OnDeadStateReceived(Coop2PWebSocket.CommonData commonData, Coop2PDeadStateData data)
    {
        // Unknown senders are ignored. The received count replaces the local one; the turn list
        // and HP gauge follow the report, and a revival also clears the partner's pending
        // resurrection flag.
        Coop2PMemberData member = GetMemberData(commonData.fromID);
        if (member == null)
        {
            return;
        }
        if (!member.syncData.isDied && data.isDead)
        {
            member.status.resurrectionCount = m_roomInfoData.ResulectionCorrectNum;
        }
        member.syncData.isDied = data.isDead;
        member.status.hpRatio = data.hpRatio;
        member.status.resurrectionCount = data.resurrectionCnt;
        if (data.isDead)
        {
            m_coop2PTurnList.SetDie(commonData.fromID);
        }
        else
        {
            m_coop2PTurnList.SetRevive(commonData.fromID);
            m_isResurrectMember = false;
        }
        m_coop2PTurnList.UpdateHpGauge(commonData.fromID, data.hpRatio);
    }


    /// <summary>
    /// コンティニュー受信
    /// </summary>
    public void OnContinueReceived(Coop2PWebSocket.CommonData commonData, Coop2PContinueData data)
    {
        if (data.IsContinue)
        {
            // A continue is queued in QuizManager only when the flag is set, but the selector is
            // taken either way.
            EL_Singleton<QuizManager>.GetInstance().EnqueueContinue();
        }
        m_genreSelector = data.Selector;
    }

    /// <summary>
    /// クイズデータの受信
    /// </summary>
    public void OnQuizDataReceived(Coop2PWebSocket.CommonData commonData, Coop2PSyncQuizData data)
    {
        // Null payloads are dropped; the others are appended in arrival order and counted by
        // IsFinishSyncQuizData.
        if (data == null)
        {
            return;
        }
        syncQuizList.Add(data);
    }

    /// <summary>
    /// バトルデータの受信
    /// </summary>
    public void OnSyncBattlDataReceived(Coop2PWebSocket.CommonData commonData, Coop2PBattleSyncData data)
    {
        if (data == null)
        {
            return;
        }
        // Replaces the previous battle data, including the QuizStackCount that
        // IsFinishSyncQuizData compares against.
        syncBattleData = data;
    }

    /// <summary>
    /// 攻撃データの受信
    /// </summary>
    /// <param name="data"></param>
    public void OnMemberAttackDataReceived(Coop2PWebSocket.CommonData commonData, Coop2PMemberAttackData data)
    {
        if (data == null)
        {
            return;
        }

        Coop2PMemberData member = GetMemberData(commonData.fromID);
        if (member != null)
        {
            member.memberAtkData = data;
        }
    }

    /// <summary>
    /// 回答数などの受信
    /// </summary>
    /// <param name="answerInfoModel"></param>
    public void OnAnswerInfoReceived(Coop2PWebSocket.CommonData common, Coop2PAnswerInfoModel answerInfoModel)
    {
        Coop2PMemberData member = GetMemberData(common.fromID);
        if (member != null)
        {
            // IsFinishSyncAnswerInfo treats -1 in these totals as not yet reported.
            member.syncData.totalAnswerCnt = answerInfoModel.totalAnswerCnt;
            member.syncData.totalCorrectCnt = answerInfoModel.totalCorrectCnt;
        }
    }

    /// <summary>
    /// メンバーが使ったバーストスキル攻撃を受信
    /// </summary>
    public void OnBurstAttackReceived(Coop2PWebSocket.CommonData commonData, Coop2PMemberAttackData atkData)
    {
        // Built the same way as in OnReflectionAttackRecieve.
        Coop2PBattleQueue.CommandDataAttack attackData = new Coop2PBattleQueue.CommandDataAttack();
        attackData.memberID = commonData.fromID;
        attackData.damage = atkData.damageList;
        attackData.type = (int)Coop2PDefine.BattleCommandType.ATTACK_NORMAL;
        attackData.skillType = (int)Coop2PDefine.SkillType.Invalid_SkillStart;
        QuizManager.GetInstance().EnqueuePartyAttack(attackData);
    }

    /// <summary>
    /// 回答数などをセットし、送信
    /// </summary>
    public void SendAnswerInfo()
    {
        PlayersStatus pStatus = EL_Singleton<PlayersStatus>.GetInstance();

        // Needs an own member entry; the totals are stored locally and sent, and the partner
        // stores them in OnAnswerInfoReceived.
        Coop2PMemberData member = GetMyMemberData();
        member.syncData.totalAnswerCnt = pStatus.GetTotalAnswerCnt();
        member.syncData.totalCorrectCnt = pStatus.GetTotalCorrectCnt();

        m_webSocket.SendAnswerInfo(pStatus.GetTotalAnswerCnt(), pStatus.GetTotalCorrectCnt());
    }

    /// <summary>
    /// もう一人の回答数などを受信しているかどうか
    /// </summary>
    public bool IsFinishSyncAnswerInfo()
    {
        // Solo passes at once; otherwise every other member, logged-out ones included, must have
        // answer and correct totals other than -1.
        if (IsSinglePlay)
        {
            return true;
        }

        foreach (Coop2PMemberData member in MemberDataList)
        {
            if (member.memberID != MyID)
            {
                if (member.syncData.totalAnswerCnt == -1 ||
                    member.syncData.totalCorrectCnt == -1)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 必殺技.
    /// </summary>
    private class Coop2PMemberSkill
    {
        /// <summary>
        /// Pairs a skill payload with the member ID that sent it.
        /// </summary>
        public long memberID;
        public Coop2PSkillDataBase data;
    }
}
