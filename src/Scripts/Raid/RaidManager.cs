/*
 * Keeps this client's roster of raid members and its socket link to the raid room, and turns
 * incoming socket messages into per-member state. Connect creates or reuses a RaidWebSocket child,
 * routes its login, init, user-info, room-sync and reconnect callbacks to the OnRecv handlers
 * here, and then opens the connection; the Send and Kill methods go out through that same socket.
 * MemberDataList is set from outside and is the shared state that nearly every method reads or
 * edits, finding entries by memberID or by the isMe flag, and many methods dereference it without
 * a null check. Beside it sit counters for quest win-condition checks, which are copied into the
 * caller's member entry so they can be rebuilt after a reconnect. Three per-member lists are built
 * lazily so the game can wait until every member has answered, finished attacking or finished the
 * start QTE.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidManager : EL_Singleton<RaidManager>
{
    /// <summary>
    /// Per-member raid state layered on the room member record: turn order, result tallies,
    /// win-condition values and death state. The win-condition fields hold this client's copies of
    /// counters that RaidManager also keeps as fields, so PrepareSubmissionVariablesWhenReconnect
    /// can rebuild those counters from them.
    /// </summary>
    [System.Serializable]
    public class RaidMemberCtrlData : RaidRoomInfoData.RoomMemberData
    {
        public bool isLogout;       // ログアウトフラグ
        public int turnNo;          // ゲーム開始時ターン番号 0 ~
        public int fastCorrectPt;   // 早押しｘ回正解
        public int singleCorrectNum;// 連続正解早押し
        public int totalTime;       // ２段階目の集計時の全ターンかかった時間(new)
        public int healPoint;       // ヒーラーポイント
        public int supportPoint;    // サポートポイント
        public int assistPoint;     // アシストポイント

        public bool isGameOver;         // ゲームオーバーフラグ（勝利条件判定用）
        public int numDeadCnt;          // 戦闘不能になったカード枚数（勝利条件判定用）
        public int numAliveChar;        // 生存カード枚数（勝利条件判定用）
        public int numUsedSpSkill;      // 使用したSPスキル種別数（勝利条件判定用）
        public int totalDamagePerTurn;  // １キャラ１ターンあたりの最大ダメージ量（勝利条件判定用）
        public int numEnemyChangeState; // エネミー状態変化回数（勝利条件判定用）
        public int totalCorrectAll;     // 全員が正解したターンの回数（勝利条件判定用）

        public float lastRecvTime;

        /// <summary>
        /// Set by ValidateMemberSyncFlag when this member's result sync arrives; IsMemberSync waits
        /// for it on every other logged-in member, and ClearMemberSync drops it for all.
        /// </summary>
        public bool isSync;

        /// <summary>第I-6節アンロック要素：戦闘不能フラグ</summary>
        public bool isDied;
        /// <summary>第I-6節アンロック要素：特殊蘇生回数</summary>
        public int resurrectionCount;

        /// <summary>回答可能かどうか</summary>
        public bool possibleAnswer
        {
            get
            {
                // Logging out and being incapacitated each block answering on their own.
                return (!isLogout) && (!isDied);
            }
        }
    }

    /// <summary>
    /// Created by Connect through CreateWebSocket; most send paths use it without a null check, so
    /// Connect must have run first.
    /// </summary>
    RaidWebSocket m_webSocket;

    /// <summary>
    /// Set when init data arrives through OnRecvInitData, not when this client sends its own list,
    /// because SendQuizSelectList applies the list without touching this flag.
    /// </summary>
    bool m_isInitSelectList = false;            // 押したか(フロア番号決め)
    /// <summary>
    /// Latched: once isAllReadyToBattle finds everyone ready it stays true and short-circuits both
    /// readiness methods until Connect clears it.
    /// </summary>
    bool m_isAllReadyToBattle = false;          // バトル準備完了

    RaidReconnectSyncData m_ReconnectData = null;

    public System.Collections.ArrayList tutorialNaviDeck;

    public List<RaidMemberCtrlData> MemberDataList { get; set; }

    /// <summary>
    /// Reset to false by Init on every Connect.
    /// </summary>
    public bool IsSinglePlay { get; set; }

    public bool IsInitSelectList()
    {
        return m_isInitSelectList;
    }

    public RaidReconnectSyncData ReconnectData
    {
        set { m_ReconnectData = value; }
        get { return m_ReconnectData; }
    }

    public Dictionary<long, Texture2D> ReconnectMemberIconList { get; set; }

    /// <summary>
    /// Holds the latest user info per sender ID. Entries are kept even before MemberDataList
    /// exists, so UpdateUserInfo can apply them later.
    /// </summary>
    private Dictionary<long, RaidUserInfoData> RaidUserInfoDic = new Dictionary<long, RaidUserInfoData>();

    //ターン中のダメージ総和と合計
    private int m_damageCounter;                   //ターン中のダメージ総和   
    private int m_maxTotalDamagePerTurn;           //保存期間中での総ダメージの最大値


    /// <summary>
    /// 勝利条件チェック時に参照するエネミー状態変化回数カウント
    /// </summary>
    private int m_enemyChangeStateCounter;
    /// <summary>
    /// 勝利条件チェック用の【使用スキルの種類カウント】
    /// </summary>
    private int m_usedSpSkillCounter;
    /// <summary>
    /// 勝利条件チェック時に参照する全参加者が正解したターン数（最大値）
    /// </summary>
    private int m_totalCorrectAllCounter;
    /// <summary>RaidRoomを受信したかどうかの管理用</summary>
    private bool m_receivedRoomSync;

    // 6:１キャラクター１ターンの最大ダメージ数
    public int MaxTotalDamagePerTurn
    {
        get { return m_maxTotalDamagePerTurn; }
    }
    // 7:エネミー状態変化回数
    public int NumEnemyChangeState
    {
        get { return m_enemyChangeStateCounter; }
    }
    // 8:使用したSPスキル種別数
    public int NumUsedSpSkill
    {
        get { return m_usedSpSkillCounter; }
    }
    // 10:全員正解回数（最大値）
    public int TotalCorrectAll
    {
        get { return m_totalCorrectAllCounter; }
    }
    /// <summary>RaidRoomを受信したかどうかの状態確認用</summary>
    public bool IsReceivedRoomSync
    {
        get { return m_receivedRoomSync; }
    }
    /// <summary>RaidRoomを受信したかどうかのフラグ解除用</summary>
    public void ResetReceivedRoomSyncFlag()
    {
        m_receivedRoomSync = false;
    }

    /// <summary>
    /// Null until Connect or CreateWebSocket has run; IsLeader reads it to learn the own ID.
    /// </summary>
    public RaidWebSocket GetWebSocket()
    {
        return m_webSocket;
    }

    /// <summary>
    /// Overrides the EL_Singleton setup step; it clears only the per-turn damage sum, and the other
    /// win-condition counters keep their field defaults.
    /// </summary>
    protected override void Initialize()
    {
        ResetDamageCounter();
    }

    public void CreateWebSocket()
    {
        // Loads the socket prefab from Resources and keeps its RaidWebSocket component. Parenting
        // it under this object at the local origin keeps it in the manager's hierarchy, and
        // AttachOwner gives it a back-reference.
        m_webSocket = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidWebSocket"))).GetComponent<RaidWebSocket>();
        m_webSocket.transform.parent = this.transform;
        m_webSocket.transform.localPosition = Vector3.zero;
        m_webSocket.AttachOwner(this);
    }

    private void OnDestroy()
    {
        // Destroys the socket's object explicitly, then drops the reference and forces a garbage
        // collection.
        if ((m_webSocket != null) && (m_webSocket.gameObject != null))
        {
            Destroy(m_webSocket.gameObject);
        }
        m_webSocket = null;
        System.GC.Collect();
    }

    public void Init()
    {
        // Resets single-play mode and the socket's own state before every connection, so Connect
        // can reuse one socket object across reconnects.
        IsSinglePlay = false;
        m_webSocket.Initialize();
    }

    public void Connect(RaidRoomData data, bool isFirstConnect)
    {
        if (m_webSocket == null) CreateWebSocket();
        Init();
        // The handlers are assigned before the connection is opened, so they are in place for the
        // first messages.
        m_webSocket.OnLoginStatusChange = OnLoginStatusChange;
        m_webSocket.OnInitData = OnRecvInitData;
        m_webSocket.OnUserStatusInfo = OnRecvUserStatusInfo;
        m_webSocket.OnSyncRoom = OnRecvSyncRoom;
        m_webSocket.OnReconnectSyncData = OnRecvReconnectSyncData;
        m_webSocket.SetMyID(data.memberID);
        m_webSocket.LoginTime = data.loginTime;
        m_webSocket.SetDBID(data.dbID);
        m_webSocket.SetRoomID(data.roomID);
        m_webSocket.SetPassCode(data.passCode);
        var addr = data.hostAddr;
        // The first connection uses port1 and any later one uses port2; the final address is
        // hostAddr, a colon, the port and then endAddr.
        if (isFirstConnect)
        {
            addr = addr + ":" + data.port1;
        }
        else
        {
            addr = addr + ":" + data.port2;
        }
        m_webSocket.Connect(addr + data.endAddr);
        // Cleared after connecting, so a fresh readiness check runs for this session.
        m_isAllReadyToBattle = false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Linear search by memberID; it returns an empty string when no entry matches and throws if
    /// MemberDataList is null.
    /// </summary>
    public string GetMemberName(long memberId)
    {
        foreach (var data in MemberDataList)
        {
            if (data.memberID == memberId)
            {
                return data.name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// An unknown memberID counts as logged out, so callers treat a member missing from the roster
    /// like one who left.
    /// </summary>
    public bool IsMemberLogout(long memberId)
    {
        foreach (var data in MemberDataList)
        {
            if (data.memberID == memberId)
            {
                return data.isLogout;
            }
        }
        return true;
    }

    /// <summary>リーダーかどうか(最若番がリーダー)</summary>
    public bool IsLeader()
    {
        // そもそも接続前
        RaidWebSocket rws = EL_Singleton<RaidManager>.I.GetWebSocket();
        // Before the socket exists there is no own ID to compare, so nobody is leader.
        if (rws == null)
        {
            return false;
        }

        var leaderId = GetLeaderId();
        return (leaderId == rws.GetMyID());
    }

    /// <summary> リーダーのIDを取得する </summary>
    public long GetLeaderId()
    {
        // A result of 0 means no leader, since entries with memberID 0 are never candidates.
        if ((MemberDataList == null) || (MemberDataList.Count <= 0))
        {
            return 0;
        }

        // Singletonの生存チェック
        if (!EL_Singleton<RaidManager>.IsValid())
        {
            return 0;
        }

        RaidManager.RaidMemberCtrlData leader = null;
        // The leader is the member with the earliest loginTime among those with a nonzero memberID
        // and loginTime who are still logged in. The strict comparison keeps the earlier list
        // entry on a tie. Example: loginTimes 500 (logged out), 300, 300 and 700 pick the first
        // entry with 300.
        for (int i = 0; i < MemberDataList.Count; ++i)
        {
            RaidManager.RaidMemberCtrlData member = MemberDataList[i];
            if (member.memberID == 0 || member.loginTime == 0 || member.isLogout)
                continue;
            if (leader == null || leader.loginTime > member.loginTime)
                leader = member;
        }

        return (leader == null) ? 0 : leader.memberID;
    }

    /// <summary>メンバー数取得(アクティブ)</summary>
    public int GetMemberActiveNum()
    {
        int result = 0;
        if (MemberDataList != null)
        {
            foreach (var data in MemberDataList)
            {
                if (data == null) continue;
                // Each entry is looked up again by memberID through IsMemberLogout, so a
                // duplicated memberID takes the logout flag of its first entry.
                if (IsMemberLogout(data.memberID)) continue;
                result++;
            }
        }
        return result;
    }

    /// <summary>メンバー数取得(生存)</summary>
    public int GetMemberAliveNum()
    {
        // Counts entries that are neither logged out nor incapacitated; a null roster gives 0.
        int result = 0;
        if (MemberDataList != null)
        {
            foreach (var data in MemberDataList)
            {
                if (data == null) continue;
                if (data.isLogout) continue;
                if (data.isDied) continue;
                result++;
            }
        }
        return result;
    }

    public void SendQuizSelectList()
    {
        List<RaidInitData.Selector> list = new List<RaidInitData.Selector>();

        // 各プレイヤー「１左」の数を送信する
        List<RaidManager.RaidMemberCtrlData> memberList = new List<RaidMemberCtrlData>();
        // Only entries with a nonzero memberID and loginTime get a turn. Logged-out members are
        // not filtered out here, and every selector is sent with isLogout false.
        foreach (var data in MemberDataList)
        {
            if (data.memberID == 0)
                continue;
            if (data.loginTime == 0)
                continue;

            memberList.Add(data);
        }

        // Turn numbers follow login order starting at 0. Example: loginTimes 900, 400 and 650 get
        // turnNo 2, 0 and 1.
        memberList.Sort((x, y) => x.loginTime.CompareTo(y.loginTime));

        int no = 0;
        foreach (var data in memberList)
        {
            RaidInitData.Selector sData = new RaidInitData.Selector();

            sData.memberID = data.memberID;
            sData.turnNo = no;
            sData.isLogout = false; // ここではパーティーにいるのでfalse
            list.Add(sData);

            no++;
        }

        m_webSocket.SendInit(list);
        // メッセージ送ったら自分も設定する
        EL_Singleton<RaidManager>.GetInstance().SetGenreSelectList(list);
    }

    private void OnRecvUserStatusInfo(RaidWebSocket.CommonData commonData, RaidUserInfoData _statusData)
    {
        if (RaidUserInfoDic.ContainsKey(commonData.fromID))
        {
            RaidUserInfoDic[commonData.fromID] = _statusData;
        }
        else
        {
            RaidUserInfoDic.Add(commonData.fromID, _statusData);
        }

        // Without a roster the data is only stored; UpdateUserInfo applies it when it is called
        // later.
        if (MemberDataList == null)
        {
            return;
        }

        UpdateUserInfo();
    }

    private void OnRecvSyncRoom(RaidWebSocket.CommonData commonData, RaidRoomSyncData syncData)
    {
        // プライベートルームジョイン応答受信フラグON
        m_receivedRoomSync = true;

        // スピードモードを反映
        GameManager.I.IsRaidSpeedMode = (syncData.battleSpeedMode > 0);
    }

    // the host's state of the battle, sent to this member when it asked to come back (RaidAreaLoadReconnectData waits for it)
    private void OnRecvReconnectSyncData(RaidWebSocket.CommonData commonData, RaidReconnectSyncData syncData)
    {
        ReconnectData = syncData;
    }

    public void UpdateUserInfo()
    {
        // Each call re-applies every stored entry, not only the newest one, so AddRaidMemberSkill
        // receives each known member's skill dictionary again on every call. Stored IDs that are
        // not in the roster are ignored.
        foreach(long key in RaidUserInfoDic.Keys)
        {
            RaidUserInfoData data = RaidUserInfoDic[key];

            foreach (RaidManager.RaidMemberCtrlData d in MemberDataList)
            {
                if (d.memberID == key)
                {
                    d.isLoadDeckAttr = true;
                    // Exactly five deck attributes are copied, matching the five slots that
                    // SendUserStatusInfo sends, so both arrays must hold at least five entries.
                    d.deckAttr[0] = data.m_DeckElem[0];
                    d.deckAttr[1] = data.m_DeckElem[1];
                    d.deckAttr[2] = data.m_DeckElem[2];
                    d.deckAttr[3] = data.m_DeckElem[3];
                    d.deckAttr[4] = data.m_DeckElem[4];
                    d.skillTypeDic = data.m_SkillTypeDic;

                    if (BattleSkillManager.GetInstance() != null)
                    {
                        BattleSkillManager.GetInstance().AddRaidMemberSkill(d.skillTypeDic);
                    }

                    break;
                }
            }
        }
    }

    public void SendUserStatusInfo()
    {
        // Does nothing when the raid area holder is gone, because the selected deck number comes
        // from it.
        if (!EL_Singleton<RaidAreaDataHolder>.IsValid()) return;

        List<int> data = new List<int>();
        Dictionary<string, string> skillTypeDic = new Dictionary<string, string>();
        UserDeckData[] deck = GameManager.GetInstance().GetUserDeck(RaidAreaDataHolder.I.SelectDeckNo); //ゲストなら一つ空白が入る
        // Always sends five attribute values and pads the slots past the deck's length with -1.
        // Example: a 4-card deck sends its four attrs followed by -1.
        for (int i = 0; i < 5; ++i)
        {
            if (deck.Length > i)
            {
                data.Add(deck[i].attr);
                if (deck[i].m_baseSpSkillData != null)
                {
                    string skillType = deck[i].m_baseSpSkillData.type.ToString();
                    string verID = deck[i].m_baseSpSkillData.astVerId.ToString();
                    // The dictionary is keyed by skill type, so a later card, or a card's advanced
                    // skill after its base skill, overwrites the version stored for a type that is
                    // already present.
                    skillTypeDic[skillType] = verID;
                }
                if (deck[i].m_advancedSpSkillData != null)
                {
                    string skillType = deck[i].m_advancedSpSkillData.type.ToString();
                    string verID = deck[i].m_advancedSpSkillData.astVerId.ToString();
                    skillTypeDic[skillType] = verID;
                }
                continue;
            }
            data.Add(-1);
        }
        m_webSocket.SendUserInfo(data, skillTypeDic);
    }

    public void SendRoomSync()
    {
        m_webSocket.SendRoomSync(GameManager.I.IsRaidSpeedMode);
    }

    public void UpdateSpeedMode()
    {
        // This method can only turn speed mode on, when the tested tag bit is set; otherwise it
        // leaves the current mode unchanged, including a mode set earlier by OnRecvSyncRoom.
        if (EL_Singleton<RaidAreaDataHolder>.IsValid() && RaidAreaDataHolder.I.RoomData != null)
        {
            RaidAreaDataHolder ita = RaidAreaDataHolder.I;

            // アプデから８０秒スピードモードをONにする（復帰・初回共通対応）
            if ((ita.RoomData.tags & 32768) != 0)
            {
                if (!GameManager.I.IsRaidSpeedMode)
                {
                    GameManager.I.IsRaidSpeedMode = true;
                }
            }
        }
    }

    private void OnLoginStatusChange(RaidWebSocket.CommonData commonData, RaidLoginStatusData raidLoginStatusData)
    {
        // Only logouts are handled, so a login status message never clears isLogout on this path.
        // Every entry with the sender's ID is marked.
        if (raidLoginStatusData.IsLogin == false)
        {
            if (MemberDataList != null)
            {
                int max = MemberDataList.Count;
                for (int i = 0; i < max; i++)
                {
                    if (MemberDataList[i].memberID == commonData.fromID)
                    {
                        MemberDataList[i].isLogout = true;
                    }
                }
            }
        }
    }

    private void OnRecvInitData(RaidWebSocket.CommonData commonData, RaidInitData initData)
    {
        m_isInitSelectList = true;
        SetGenreSelectList(initData.genreSelectList);
    }

    public void SetGenreSelectList(List<RaidInitData.Selector> _list)
    {
        if (MemberDataList == null)
        {
            return;
        }
        // Members absent from _list keep their turnNo and logout flag. A list received before
        // MemberDataList exists is dropped, not stored.
        foreach (RaidInitData.Selector sData in _list)
        {
            foreach (RaidManager.RaidMemberCtrlData data in MemberDataList)
            {
                if (data.memberID == sData.memberID)
                {
                    data.isLogout = sData.isLogout;
                    data.turnNo = sData.turnNo;
                }
            }
        }
    }

    public void UnlinkDisconnectEvent()
    {
        // Clears the socket's heartbeat disconnect callback, so a later heartbeat loss reaches no
        // handler.
        m_webSocket.HeartbeatDisconnected = null;
    }

    /// <summary>
    /// プレイヤー人数より何人目か返す
    /// </summary>
    /// <param name="id">プレイヤーのメンバーID</param>
    /// <returns>0オリジン</returns>
    public int GetRaidMemberNumber(long id)
    {
        int iRet = 0;

        // Counts the position in the current list order among non-null entries with a nonzero ID,
        // and returns -1 when the ID is absent. Example: A, an entry with ID 0, B gives B the
        // number 1. The result shifts if an Order method has re-sorted the list.
        foreach (var data in MemberDataList)
        {
            if (data == null) continue;
            if (data.memberID == 0) continue;

            if (data.memberID == id) return iRet;

            iRet++;
        }

        return -1;
    }

    public void Close()
    {
        if (m_webSocket != null)
        {
            m_webSocket.Close();
        }
    }

    /// <summary>
    /// Marks only the first entry with that ID; an unknown ID changes nothing.
    /// </summary>
    public void SetReadyToBattleFlag(long memberId)
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                MemberDataList[i].isReadyToBattle = true;
                break;
            }
        }
    }

    public bool isAllReadyToBattle()
    {
        if (m_isAllReadyToBattle)
        {
            return true;
        }

        // The result starts true and turns false at the first member that blocks: one listed by
        // the socket, not ready, with a nonzero ID and still logged in. Members the socket does
        // not list never block, and the own entry is marked ready as a side effect.
        bool isAll = true;
        int max = MemberDataList.Count;

        for (int loop = 0; loop < max; loop++)
        {
            // 自分の番はready
            if (MemberDataList[loop].isMe)
            {
                MemberDataList[loop].isReadyToBattle = true;
                continue;
            }

            bool isInclude = IsIncludeWebSocketMemberList(MemberDataList[loop].memberID);
            bool isReady = MemberDataList[loop].isReadyToBattle;
            bool isNotInvalid = MemberDataList[loop].memberID != 0;
            // This local holds the member's isLogout value, so the test below passes only for
            // members still logged in.
            bool isNotLogout = MemberDataList[loop].isLogout;

            if (isInclude && !isReady)
            {
                if (isNotInvalid && !isNotLogout)
                {
                    isAll = false;
                    break;
                }
            }
        }

        // A false result is stored too, but it does not stick, because only a true value
        // short-circuits the next call.
        m_isAllReadyToBattle = isAll;
        return m_isAllReadyToBattle;
    }

    public void KillMemberNotReadyToBattle()
    {
        // Once everyone was found ready there is nobody to drop; otherwise each call scans the
        // roster again.
        if (m_isAllReadyToBattle)
        {
            return;
        }

        int max = MemberDataList.Count;
        for (int loop = 0; loop < max; loop++)
        {
            if (MemberDataList[loop].isMe)
            {
                continue;
            }

            bool isInclude = IsIncludeWebSocketMemberList(MemberDataList[loop].memberID);
            // Uses the same blocking test as isAllReadyToBattle and skips the own entry, so each
            // other member that kept that check from passing is sent a kill request.
            if (isInclude
                && !MemberDataList[loop].isReadyToBattle
                && MemberDataList[loop].memberID != 0
                && !MemberDataList[loop].isLogout)
            {
                m_webSocket.SendKillMember(MemberDataList[loop].memberID, true);
            }
        }
    }

    public void AddUpDamage(long memberId, bool isCorrect, List<RaidDamageInfo> damages)
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                // A correct answer adds to correctCount, totalDamage and the turn's damage sum,
                // while a wrong answer only counts toward totalQuiz. Example: a correct answer
                // with hits of 120 and 80 adds 200 to the member and 200 to the sum.
                if (isCorrect)
                {
                    MemberDataList[i].correctCount++;
                    int damageMax = damages.Count;
                    for (int j = 0; j < damageMax; ++j)
                    {
                        MemberDataList[i].totalDamage += damages[j].damage;
                        // The turn's damage sum pools the damage of every member passed here;
                        // ApplyTotalDamage later compares that sum with the stored maximum.
                        this.IncrementDamageCounter(damages[j].damage);
                    }
                }
                MemberDataList[i].totalQuiz++;
                break;
            }
        }
    }

    /// <summary>
    /// Skill damage counts toward the member's totalDamage but not toward the turn's damage sum
    /// used for the per-turn maximum.
    /// </summary>
    public void AddUpSkillDamage(long memberId, int damage)
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                MemberDataList[i].totalDamage += damage;
                break;
            }
        }
    }

    public int GetMyTotalDamage()
    {
        // Returns 0 when no entry is marked isMe.
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].isMe)
            {
                return MemberDataList[i].totalDamage;
            }
        }
        return 0;
    }

    /// <summary>
    /// Extra reward request count; SetAdditionalRewardRequestCount overwrites it and
    /// AddOverrideQuizFastestAnswerCount adds to it.
    /// </summary>
    int m_additionalRewardRequestCount = 0;

    public int GetAdditionalRewardRequestCount()
    {
        return m_additionalRewardRequestCount;
    }
    public void SetAdditionalRewardRequestCount(int cnt)
    {
        m_additionalRewardRequestCount = cnt;
    }

    public void BakeTurnNumber()
    {
        int num = 1; //0は空白で使われるので、1から

        int max = MemberDataList.Count;
        // Numbers entries from 1 in the current list order and skips entries with ID 0, which keep
        // their old playerNo. Example: A, an entry with ID 0, B and C get 1, unchanged, 2 and 3.
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == 0)
                continue;

            MemberDataList[i].playerNo = num;
            ++num;
        }
    }

    public List<RaidMemberCtrlData> OrderByDamage()
    {
        // Sorts the shared roster in place, highest totalDamage first, and returns that same list,
        // so every other user of MemberDataList sees the new order.
        MemberDataList.Sort((x, y) => y.totalDamage - x.totalDamage);

        return MemberDataList;
    }

    public List<RaidMemberCtrlData> OrderByPoint()
    {
        // 昇順
        // 集計時間
        // プレイヤー番
        MemberDataList.Sort((x, y) =>
        {
            // Sorts ascending by totalTime and breaks ties by playerNo from BakeTurnNumber.
            // Example: entries with totalTime/playerNo 40/2, 40/1 and 35/3 end up as 35/3, 40/1,
            // 40/2.
            if (x.totalTime > y.totalTime)
                return 1;
            if (x.totalTime < y.totalTime)
                return -1;
            if (x.playerNo > y.playerNo)
                return 1;
            if (x.playerNo < y.playerNo)
                return -1;
            return 0;
        });

        return MemberDataList;
    }

    /// <summary>
    /// Sorts the roster in place by ascending playerNo, which also changes the order that
    /// index-based methods such as GetRaidMemberNumber see.
    /// </summary>
    public List<RaidMemberCtrlData> OrderByNumber()
    {
        // 昇順
        MemberDataList.Sort((x, y) =>
        {
            if (x.playerNo > y.playerNo)
                return 1;
            if (x.playerNo < y.playerNo)
                return -1;
            return 0;
        });

        return MemberDataList;
    }

    /// <summary>
    /// 参加者全員の接続完了チェック用リストに含まれているか
    /// </summary>
    /// <returns></returns>
    public bool IsIncludeWebSocketMemberList(long memberId)
    {
        // Without a socket no member counts as listed, so the readiness and sync checks skip every
        // other member.
        if (m_webSocket == null)
        {
            return false;
        }
        return m_webSocket.IsIncludeMemberList(memberId);
    }

    public void InitSyncEnemyInfo()
    {
        // Clears the enemy-info sync flag on every entry, including the own one, before a new sync
        // round.
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            MemberDataList[i].isCompletedSyncEnemyInfo = false;
        }
    }

    public void SetCompleteSyncEnemyInfoFlag(long memberId)
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                MemberDataList[i].isCompletedSyncEnemyInfo = true;
                break;
            }
        }
    }

    public bool IsCompletedSyncEnemyInfo()
    {
        int max = MemberDataList.Count;
        for (int loop = 0; loop < max; loop++)
        {
            // The own entry must be flagged too. Other members only hold up the check while the
            // socket lists them, their ID is nonzero and they are still logged in.
            if (MemberDataList[loop].isMe)
            {
                if (!MemberDataList[loop].isCompletedSyncEnemyInfo)
                {
                    return false;
                }
                continue;
            }

            bool isInclude = IsIncludeWebSocketMemberList(MemberDataList[loop].memberID);
            if (isInclude
                && MemberDataList[loop].memberID != 0
                && !MemberDataList[loop].isLogout
                && !MemberDataList[loop].isCompletedSyncEnemyInfo)
            {
                return false;
            }
        }

        return true;
    }

    public void KillMemberNotSyncEnemyInfo()
    {
        // Sends a kill request to each other member who would make IsCompletedSyncEnemyInfo false;
        // unlike KillMemberNotReadyToBattle, there is no latch that skips the scan.
        int max = MemberDataList.Count;
        for (int loop = 0; loop < max; loop++)
        {
            if (MemberDataList[loop].isMe)
            {
                continue;
            }

            bool isInclude = IsIncludeWebSocketMemberList(MemberDataList[loop].memberID);
            if (isInclude
                && MemberDataList[loop].memberID != 0
                && !MemberDataList[loop].isLogout
                && !MemberDataList[loop].isCompletedSyncEnemyInfo)
            {
                m_webSocket.SendKillMember(MemberDataList[loop].memberID, true);
            }
        }
    }

    public void SetMemberDeadAttr(long memberId, int isDeadAttr)
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            if (MemberDataList[i].memberID == memberId)
            {
                MemberDataList[i].isDeadAttr = isDeadAttr;
                break;
            }
        }
    }

    public void InitMemberDeadAttr()
    {
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            MemberDataList[i].isDeadAttr = 0;
        }
    }

    public void UpdateMemberDeadAttr(int useResurrectionAttr)
    {
        // 31 has the low five bits set, so the XOR gives the complement of useResurrectionAttr
        // within those bits. The AND below then clears every bit of isDeadAttr that
        // useResurrectionAttr sets, and also any bit above the low five. Example: isDeadAttr 22
        // with useResurrectionAttr 6 gives a target of 25 and leaves 16.
        int resurrectionTarget = (31 ^ useResurrectionAttr);
        int max = MemberDataList.Count;
        for (int i = 0; i < max; ++i)
        {
            MemberDataList[i].isDeadAttr &= resurrectionTarget;
        }
    }

    /// <summary>
    /// Unknown IDs are ignored. This method and UpdateMemberResurrectionCount each write only one
    /// value, unlike SetDieInfo, which also flags game over and sends.
    /// </summary>
    public void UpdateMemberDeadInfo(long memberID, bool isDied)
    {
        RaidManager.RaidMemberCtrlData target = SearchMemberDataByID(memberID);
        if (target == null)
        {
            return;
        }
        target.isDied = isDied;
    }

    public void UpdateMemberResurrectionCount(long memberID, int resurrectionCount)
    {
        RaidManager.RaidMemberCtrlData target = SearchMemberDataByID(memberID);
        if (target == null)
        {
            return;
        }
        target.resurrectionCount = resurrectionCount;
    }

    public void SetDieInfo(int raidDieCount, int resurrectionCount)
    {
        // Marks the own entry incapacitated and flags it game over before calling SendDied; when
        // there is no own entry, nothing is changed or sent.
        RaidManager.RaidMemberCtrlData myData = GetMyData();
        if (myData == null)
        {
            return;
        }
        myData.isDied = true;
        myData.resurrectionCount = resurrectionCount;
        ValidateMemberGameOverFlag(m_webSocket.GetMyID());
        m_webSocket.SendDied(raidDieCount, resurrectionCount);
    }

    public void ResetDieInfo()
    {
        // Only the local entry is cleared; nothing is sent over the socket.
        RaidManager.RaidMemberCtrlData myData = GetMyData();
        if (myData == null)
        {
            return;
        }
        myData.isDied = false;
        myData.resurrectionCount = 0;
    }

    //生きているユーザーのリザレクション回数を1減らす
    public void CountDownResurrectionCount()
    {
        if (MemberDataList == null)
        {
            return;
        }

        // Requires a QuizManager instance. Members who are logged out, whose turn has ended, or
        // whose count is already 0 are left unchanged.
        QuizManager quiz = EL_Singleton<QuizManager>.GetInstance();

        for (int loop = 0; loop < MemberDataList.Count; loop++)
        {
            RaidMemberCtrlData member = MemberDataList[loop];
            if (member == null || member.isLogout)
            {
                continue;
            }

            // ターン終了してる人排除
            if (quiz.IsMemberTurnEnded(member.memberID))
            {
                continue;
            }

            // Each call lowers a dead member's count by one and stops at 0, so a count of 2
            // reaches 0 after two calls. The count-down sound plays only for the own entry.
            if (member.isDied && member.resurrectionCount > 0)
            {
                member.resurrectionCount--;

                if (member.isMe)
                {
                    SoundManager.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown);
                }
            }
        }
    }

    //全員が生きているか判断
    public bool IsAllMemberAlive()
    {
        // Logged-out members are ignored, so an empty roster, or one with only logged-out members,
        // counts as all alive.
        if (MemberDataList != null)
        {
            foreach (var data in MemberDataList)
            {
                if (data == null) continue;
                if (data.isLogout) continue;
                if (data.isDied)
                {
                    return false;
                }
            }
        }
        return true;
    }

    //死亡しているユーザーのリザレクション回数が0であるユーザーが一人でもいればtrue
    //リザレクション回数の判定だけで、蘇生にした場合の他メンバーの生死の判定は呼び出し元で。
    public bool IsAnyOneResurrection(out bool isMe)
    {
        // Scans every entry without stopping early, so isMe is set whenever the own entry
        // qualifies, even if another member was found first.
        bool b = false;
        isMe = false;
        for (int loop = 0; loop < MemberDataList.Count; loop++)
        {
            RaidMemberCtrlData member = MemberDataList[loop];
            if (member == null || member.isLogout)
            {
                continue;
            }

            if (member.isDied && member.resurrectionCount <= 0)
            {
                if (member.isMe)
                {
                    isMe = true;
                }
                b = true;
            }
        }
        return b;
    }
    /// <summary>マイページから回線タイムアウト時の復帰処理</summary>
    public void PrepareSubmissionVariablesWhenReconnect()
    {
        // サーバー側に最終値が残っていないので、ゲーム側でカウントできる部分の再計算
        // ターン中のダメージ総和の最大値はリセット後に計算する
        ResetDamageCounter();

        // 勝利条件チェック時に参照するエネミー状態変化回数
        // データ最大値
        m_enemyChangeStateCounter = 0;

        // 勝利条件チェック時に参照する全員正解ターン数
        m_totalCorrectAllCounter = 0;

        // 各プレイヤーの最大値を一度計算する
        foreach (RaidMemberCtrlData member in MemberDataList)
        {
            // 7:エネミー状態変化回数
            if (member.numEnemyChangeState > m_enemyChangeStateCounter)
            {
                m_enemyChangeStateCounter = member.numEnemyChangeState;
            }

            // 6:１キャラクター１ターンの最大ダメージ数
            if (member.totalDamagePerTurn > m_maxTotalDamagePerTurn)
            {
                // ResetDamageCounter does not zero m_maxTotalDamagePerTurn, so it is only raised
                // here when a member's saved per-turn value is larger.
                m_maxTotalDamagePerTurn = member.totalDamagePerTurn;
            }

            // 10:全員正解した回答回数
            if (member.totalCorrectAll > m_totalCorrectAllCounter)
            {
                m_totalCorrectAllCounter = member.totalCorrectAll;
            }
        }

        // 8:使用したスキルの種別数
        // 復帰時は【自分の値】のみ回復し、
        // 他プレイヤーのスキル使用判定は復帰から行う
        m_usedSpSkillCounter = 0;

        // 自メンバーIDでデータが見つかった場合のみ復帰処理
        long myId = m_webSocket.GetMyID();

        // Only the own saved count restores the skill counter, because
        // CheckAndIncrementUsedSpSkillCount writes the counter only to the entry of the ID it is
        // given.
        RaidMemberCtrlData myData = SearchMemberDataByID(myId);
        if (myData != null)
        {
            m_usedSpSkillCounter = myData.numUsedSpSkill;
        }
    }

    //以下、勝利条件チェック所適正表示用数値の算出============================
    /// <summary>
    /// ターン中のダメージ総和のリセット処理
    /// </summary>
    public void ResetDamageCounter()
    {
        m_damageCounter = 0;
    }           //総ダメージ値リセット用（いくつもタイミング有りそうだったので別途用意）    

    /// <summary>
    /// ターン中のダメージ総和の加算処理
    /// </summary>
    /// <param name="damageValue"></param>
    private void IncrementDamageCounter(int damageValue)
    {
        m_damageCounter += damageValue;
    }        //総ダメージ値のカウントアップ用


    /// <summary>
    /// ターン中のダメージ総和から最大値を更新し、最大値を参照するようにする
    /// </summary>
    public void ApplyTotalDamage()
    {
        // 現在カウントしているターン中のダメージ総和
        if (m_damageCounter > m_maxTotalDamagePerTurn)
        {
            // The sum is not cleared here, so ResetDamageCounter must run between turns or the
            // next turn's damage adds onto this one. Example: a sum of 750 against a stored
            // maximum of 600 raises the maximum to 750.
            m_maxTotalDamagePerTurn = m_damageCounter;
        }

        // The own entry's value only ever grows, so it keeps the highest maximum for
        // PrepareSubmissionVariablesWhenReconnect to recover.
        RaidMemberCtrlData memberData = SearchMemberDataByID(m_webSocket.GetMyID());
        // 保存用
        if (memberData != null)
        {
            // 自分だけは常に最大値をセットするこの瞬間が勝利条件用の最大値を突っ込む瞬間と同じ。
            if (m_maxTotalDamagePerTurn > memberData.totalDamagePerTurn)
            {
                memberData.totalDamagePerTurn = m_maxTotalDamagePerTurn;
            }
        }

    }

    //全員正解
    public void IncrementCorrectAllCount(long myId)
    {
        // 何回共通で使用しているかのカウント用
        m_totalCorrectAllCounter++;

        // The entry receives the shared counter's current value rather than its own increment, so
        // it matches the counter after every call.
        RaidMemberCtrlData memberData = SearchMemberDataByID(myId);
        if (memberData != null)
        {
            memberData.totalCorrectAll = m_totalCorrectAllCounter;
        }
    }

    public void AddOverrideQuizFastestAnswerCount(int addNum)
    {
        // Adds to the same count that SetAdditionalRewardRequestCount overwrites.
        m_additionalRewardRequestCount += addNum;
    }

    // スキルチェック
    public void CheckAndIncrementUsedSpSkillCount(long myId, int usedSkillType)
    {
        // チェック必要になる
        QuestData currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // GetCurrentQuestData must not return null. Quests without raid submission data skip
        // counting and leave the member entry untouched.
        bool isCheckRequired = currentQuestData.isExistRaidSubmission;
        if (isCheckRequired == false)
        {
            return;
        }

        RaidSubmissionReceiveData submission = currentQuestData.raidSubmissionRecvData;

        bool isValidType = submission.CheckValidSpSkillType(usedSkillType);
        if (isValidType == true)
        {
            // Increments once per call whose skill type the submission accepts; the entry for myId
            // is written even when no increment happened.
            m_usedSpSkillCounter++;
        }

        // スキル使用回数をデータにも反映させる
        RaidMemberCtrlData memberData = SearchMemberDataByID(myId);
        if (memberData != null)
        {
            memberData.numUsedSpSkill = m_usedSpSkillCounter;
        }
    }

    // 状態変化チェック
    public void CountUpEnemyStateChanged(long myId, System.Collections.Generic.List<EnemyStateData.BuffData> buffDataList)
    {
        // そもそも状態異常データが登録されていない場合はスルー
        if ((buffDataList == null) || (buffDataList.Count <= 0))
        {
            return;
        }

        // チェック必要になる
        QuestData currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        bool isCheckRequired = currentQuestData.isExistRaidSubmission;
        if (isCheckRequired == false)
        {
            return;
        }

        RaidSubmissionReceiveData submission = currentQuestData.raidSubmissionRecvData;

        int targetCheckType = submission.SearchTargetEnemyStatusType();
        // A negative type means there is no target state to count, but the member entry is still
        // written below.
        if (targetCheckType >= 0)
        {
            EnemyStateData.BuffData.Type targetBuffType = (EnemyStateData.BuffData.Type)targetCheckType;

            // ターン中に状態異常を受けていたらカウントアップ
            foreach (EnemyStateData.BuffData buffData in buffDataList)
            {
                // Counts at most one per call, even when several buffs in the list have the target
                // type.
                if (buffData.type == targetBuffType)
                {
                    m_enemyChangeStateCounter++;
                    break;
                }
            }
        }

        // エネミー状態変更回数をデータにも反映させる
        RaidMemberCtrlData memberData = SearchMemberDataByID(myId);
        if (memberData != null)
        {
            memberData.numEnemyChangeState = m_enemyChangeStateCounter;
        }
    }
    //以上、勝利条件チェック所適正表示用数値の算出============================

    /// <summary>報告時のGameOver判定フラグ保存</summary>
    public void ValidateMemberGameOverFlag(long memberId)
    {
        // Unknown IDs are ignored.
        RaidMemberCtrlData target = SearchMemberDataByID(memberId);
        if (target != null)
        {
            target.isGameOver = true;
        }
    }

    /// <summary>戦闘不能になったメンバーのカードが特定枚数に達した時に保存</summary>
    public void SetMemberDeadCount(long memberId, int charDeadCount)
    {
        RaidMemberCtrlData target = SearchMemberDataByID(memberId);
        if (target != null)
        {
            target.numDeadCnt = charDeadCount;
        }
    }

    //メンバーデータの検索、IDから
    public RaidMemberCtrlData SearchMemberDataByID(long targetMemberId)
    {
        // Returns the first entry with a matching ID, or null when there is no roster or no match;
        // the callers in this class use that null to skip unknown members.
        if (MemberDataList == null)
        {
            return null;
        }

        foreach (RaidMemberCtrlData m in MemberDataList)
        {
            if (m.memberID == targetMemberId)
            {
                return m;
            }
        }
        return null;
    }

    //メンバーデータの検索、TurnNoから
    public RaidMemberCtrlData SearchMemberDataByTurnNo(int targetTurnNo)
    {
        // Returns the first entry with that turnNo. Entries that never received a turn keep their
        // old or default value, so a search for 0 can match one of them.
        if (MemberDataList == null)
        {
            return null;
        }

        foreach (RaidMemberCtrlData m in MemberDataList)
        {
            if (m.turnNo == targetTurnNo)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>結果同期完了フラグ保存</summary>
    public void ValidateMemberSyncFlag(long memberId)
    {
        RaidMemberCtrlData target = SearchMemberDataByID(memberId);
        if (target != null)
        {
            target.isSync = true;
        }
    }

    /// <summary>全員の結果同期完了フラグ確認</summary>
    public bool IsMemberSync()
    {
        // The own entry and logged-out members are skipped, so an empty roster, or one whose other
        // members are all logged out, counts as synced; a null roster throws.
        bool result = true;

        foreach (var data in MemberDataList)
        {
            if (data.isMe) continue;
            if (data.isLogout) continue;
            if (!data.isSync)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    /// <summary>結果同期完了フラグをクリア</summary>
    public void ClearMemberSync()
    {
        foreach (var data in MemberDataList)
        {
            data.isSync = false;
        }
    }

    /// <summary>自分のレイドデータを取得</summary>
    public RaidMemberCtrlData GetMyData()
    {
        // Unlike SearchMemberDataByID, this throws on a null roster; it returns null when no entry
        // is marked isMe.
        for (int i = 0; i < MemberDataList.Count; ++i)
        {
            if (MemberDataList[i].isMe)
            {
                return MemberDataList[i];
            }
        }
        return null;
    }

    /// <summary>ヒール数を増やす</summary>
    public void IncrementHealPoint()
    {
        // Only the own entry's count changes and nothing is sent; the support and assist counters
        // below follow the same pattern.
        foreach (var data in MemberDataList)
        {
            if (data.isMe)
            {
                data.healPoint++;
                break;
            }
        }
    }

    /// <summary>サポート数を増やす</summary>
    public void IncrementSupportPoint()
    {
        foreach (var data in MemberDataList)
        {
            if (data.isMe)
            {
                data.supportPoint++;
                break;
            }
        }
    }

    /// <summary>アシスト数を増やす</summary>
    public void IncrementAssistPoint()
    {
        foreach (var data in MemberDataList)
        {
            if (data.isMe)
            {
                data.assistPoint++;
                break;
            }
        }
    }

    /// <summary>早押し正解数を取得</summary>
    public int GetMyFastCorrectPoint()
    {
        if (m_webSocket == null)
        {
            return 0;
        }

        foreach (var data in MemberDataList)
        {
            if (data == null) continue;
            // Finds the own entry by the socket's ID rather than by the isMe flag, and returns 0
            // when there is no socket or no match.
            if (data.memberID == m_webSocket.GetMyID())
            {
                return data.fastCorrectPt;
            }
        }
        return 0;
    }

    // QuizChangeChara 回答同期用の変数とメソッド
    List<RaidQuizChangeChara.AnswerSyncData> m_quizChangeCharaAnswerSyncList = null;
    public List<RaidQuizChangeChara.AnswerSyncData> QuizChangeCharaAnswerList
    {
        get
        {
            return m_quizChangeCharaAnswerSyncList;
        }
    }
    public void UpdateQuizChangeCharaAnswerSyncList()
    {
        // Builds the list once from a snapshot of the roster, with one entry per non-null member
        // and no answer yet. Members added to the roster later are left out until
        // ClearQuizChangeCharaAnswerSyncList rebuilds the list.
        if (m_quizChangeCharaAnswerSyncList == null)
        {
            m_quizChangeCharaAnswerSyncList = new List<RaidQuizChangeChara.AnswerSyncData>();
            foreach (RaidMemberCtrlData member in MemberDataList)
            {
                if (member == null)
                {
                    continue;
                }
                RaidQuizChangeChara.AnswerSyncData syncData = new RaidQuizChangeChara.AnswerSyncData();
                syncData.memberData = member;
                syncData.answerData = null;
                m_quizChangeCharaAnswerSyncList.Add(syncData);
            }
        }
    }
    public void ClearQuizChangeCharaAnswerSyncList()
    {
        // Dropping the list forces a fresh build from the current roster.
        m_quizChangeCharaAnswerSyncList = null;
        UpdateQuizChangeCharaAnswerSyncList();
        foreach (RaidQuizChangeChara.AnswerSyncData syncData in m_quizChangeCharaAnswerSyncList)
        {
            if (syncData == null)
            {
                continue;
            }
            syncData.answerData = null;
        }
    }
    public void SetQuizChangeCharaAnswerData(long memberID, RaidQuizChangeCharaData answerData)
    {
        UpdateQuizChangeCharaAnswerSyncList();
        foreach (RaidQuizChangeChara.AnswerSyncData syncData in m_quizChangeCharaAnswerSyncList)
        {
            RaidMemberCtrlData member = syncData.memberData;
            if (member == null)
            {
                continue;
            }
            if (member.memberID != memberID)
            {
                continue;
            }
            // An answer already marked finished is kept, so later data for that member is ignored
            // until the list is cleared.
            if (syncData.answerData != null && syncData.answerData.finishFlag > 0)
            {
                continue;
            }
            syncData.answerData = answerData;
            break;
        }
    }

    // 攻撃終了同期用の変数とメソッド
    List<RaidMemberAttackFinishData> m_attackFinishSyncList = null;
    public List<RaidMemberAttackFinishData> AttackFinishSyncList
    {
        get
        {
            return m_attackFinishSyncList;
        }
    }
    public void UpdateAttackFinishSyncList()
    {
        if (m_attackFinishSyncList == null)
        {
            m_attackFinishSyncList = new List<RaidMemberAttackFinishData>();
            foreach (RaidMemberCtrlData member in MemberDataList)
            {
                if (member == null)
                {
                    continue;
                }
                RaidMemberAttackFinishData syncData = new RaidMemberAttackFinishData();
                syncData.isFinish = false;
                syncData.FromID = member.memberID;
                // New entries start unfinished, with a full HP ratio of 1.0 and no dead cards.
                syncData.allHpRatio = 1.0f;
                syncData.deadCardNum = 0;
                m_attackFinishSyncList.Add(syncData);
            }
        }

        // Runs on every call and marks logged-out members finished, so a wait on this list does
        // not stall on them. A member marked this way stays finished even after logging back in,
        // because this loop never sets isFinish to false.
        foreach (RaidMemberAttackFinishData syncData in m_attackFinishSyncList)
        {
            RaidMemberCtrlData member = SearchMemberDataByID(syncData.FromID);
            if (member == null)
            {
                continue;
            }
            if (member.isLogout)
            {
                syncData.isFinish = true;
            }
        }
    }
    public void ResetAttackFinishSyncList()
    {
        // After the rebuild, every entry, including those of logged-out members, is set back to
        // unfinished. Logged-out members count as finished again only when
        // UpdateAttackFinishSyncList or SetAttackFinishSyncData next runs.
        m_attackFinishSyncList = null;
        UpdateAttackFinishSyncList();
        foreach (RaidMemberAttackFinishData syncData in m_attackFinishSyncList)
        {
            if (syncData == null)
            {
                continue;
            }
            syncData.isFinish = false;
            syncData.allHpRatio = 1.0f;
            syncData.deadCardNum = 0;
        }
    }
    public void SetAttackFinishSyncData(long memberID, RaidMemberAttackFinishData syncData)
    {
        // Rebuilds or refreshes the list first so it exists. Only the first entry with the
        // member's ID takes the finish flag, HP ratio and dead card count, and an unknown ID
        // changes nothing.
        UpdateAttackFinishSyncList();
        foreach (RaidMemberAttackFinishData sync in m_attackFinishSyncList)
        {
            if (sync == null)
            {
                continue;
            }
            if (memberID != sync.FromID)
            {
                continue;
            }
            sync.isFinish = true;
            sync.allHpRatio = syncData.allHpRatio;
            sync.deadCardNum = syncData.deadCardNum;
            break;
        }
    }

    // 開始QTE同期用の変数とメソッド
    List<RaidMemberStartQteData> m_startQteSyncList = null;
    public List<RaidMemberStartQteData> StartQteSyncList
    {
        get
        {
            return m_startQteSyncList;
        }
    }
    public void UpdateStartQteSyncList()
    {
        // Works like the attack finish list but holds only a finish flag per member; logged-out
        // members are marked finished on each call.
        if (m_startQteSyncList == null)
        {
            m_startQteSyncList = new List<RaidMemberStartQteData>();
            foreach (RaidMemberCtrlData member in MemberDataList)
            {
                if (member == null)
                {
                    continue;
                }
                RaidMemberStartQteData syncData = new RaidMemberStartQteData();
                syncData.isFinish = false;
                syncData.FromID = member.memberID;
                m_startQteSyncList.Add(syncData);
            }
        }

        foreach (RaidMemberStartQteData syncData in m_startQteSyncList)
        {
            RaidMemberCtrlData member = SearchMemberDataByID(syncData.FromID);
            if (member == null)
            {
                continue;
            }
            if (member.isLogout)
            {
                syncData.isFinish = true;
            }
        }
    }
    public void ResetStartQteSyncList()
    {
        // As with the attack list, logged-out members are unfinished right after a reset until the
        // next update call.
        m_startQteSyncList = null;
        UpdateStartQteSyncList();
        foreach (RaidMemberStartQteData syncData in m_startQteSyncList)
        {
            if (syncData == null)
            {
                continue;
            }
            syncData.isFinish = false;
        }
    }
    public void SetStartQteSyncData(long memberID, RaidMemberStartQteData syncData)
    {
        // Only the finish flag is set; the contents of syncData are not used.
        UpdateStartQteSyncList();
        foreach (RaidMemberStartQteData sync in m_startQteSyncList)
        {
            if (sync == null)
            {
                continue;
            }
            if (memberID != sync.FromID)
            {
                continue;
            }
            sync.isFinish = true;
            break;
        }
    }
}
