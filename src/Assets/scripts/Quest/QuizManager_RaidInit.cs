/*
 * Builds the raid battle state of the quiz manager, either fresh or resumed from the reconnect
 * snapshot that RaidManager holds. RaidInitialize is the entry point. When a snapshot exists, it
 * first calls RaidReconnectInit to rebuild member records, the quiz stack, slot panels and battle
 * values. It then sets up the camera, enemies and socket, creates the party, queue, UI, turn list
 * and log prefabs, and wires callbacks that send damage and shouts through m_webSocket. A fresh
 * start runs SendReadyToBattle, then the RaidWaitMemberReady coroutine, then
 * OnCloseWaitReadyDialog. A resumed battle uses RaidReconnectReady instead.
 */
using ex2D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
    #region member var

    #region Genre
    /// <summary>
    /// Fills m_genreStrings with genre id to display text: the fixed ids 0 to 6 and 100 to 102 from
    /// GameString, then any extra genres from GameManager's ExGenrePanelData. Dictionary.Add throws
    /// on a duplicate key, so this must run once per dictionary, and extra genre ids must not reuse
    /// a fixed id.
    /// </summary>
    void InitializeGenreStrings()
    {
        // An existing dictionary is reused as is and not cleared, so any entries it already holds
        // stay.
        if (m_genreStrings == null)
        {
            m_genreStrings = new Dictionary<int, string>();
        }
        m_genreStrings.Add(0, GameString.GetString("GENRE_GEINOU"));
        m_genreStrings.Add(1, GameString.GetString("GENRE_ANIME"));
        m_genreStrings.Add(2, GameString.GetString("GENRE_BUNKEI"));
        m_genreStrings.Add(3, GameString.GetString("GENRE_RIKEI"));
        m_genreStrings.Add(4, GameString.GetString("GENRE_SEIKATU"));
        m_genreStrings.Add(5, GameString.GetString("GENRE_SPORTS"));
        m_genreStrings.Add(6, GameString.GetString("GENRE_EVENT"));
        m_genreStrings.Add(100, GameString.GetString("GENRE_ENGLISH"));
        m_genreStrings.Add(101, GameString.GetString("GENRE_CALCULATION"));
        m_genreStrings.Add(102, GameString.GetString("GENRE_NEWS"));
        // Each early return keeps the fixed entries already added; only the extra genres are
        // skipped when GameManager, its panel data or its list is missing.
        if ( EL_Singleton<GameManager>.IsValid() == false ) { return; }
        ExGenrePanelData exGenrePanelData = EL_Singleton<GameManager>.GetInstance().GetExGenrePanelData();
        if ( exGenrePanelData == null || exGenrePanelData.exGenrePanelInfoList == null ) { return; }
        List<ExGenrePanelData.ExGenrePanel> list = exGenrePanelData.exGenrePanelInfoList;
        for ( int i = 0; i < list.Count; i++ ) {
            m_genreStrings.Add( list[ i ].GenreId, list[ i ].GenreText );
        }
    }
    #endregion

    #endregion

    #region function
    /// <summary>
    /// Widens the answer window by scaling the outer sprite to 1.2 in x and shifting it 194 left.
    /// The child sprite of the same name gets x scale -1.2, which mirrors it, and is shifted 194
    /// right, so the two halves spread apart symmetrically.
    /// </summary>
    void adjustWideTabletResolution()
    {
        AnswerWindow.GetComponent<exSprite>().scale = new Vector2(1.2f, 1.0f);
        AnswerWindow.GetComponent<exSprite>().offset = new Vector2(-194, 0);
        AnswerWindow.transform.FindChild("AnswerWindow").GetComponent<exSprite>().scale = new Vector2(-1.2f, 1.0f);
        AnswerWindow.transform.FindChild("AnswerWindow").GetComponent<exSprite>().offset = new Vector2(194, 0);
        // The optional sprite is only resized when it exists; its width is set to a fixed 600.
        if (AnswerWindow_ExAwSpt != null)
        {
            AnswerWindow_ExAwSpt.width = 600;
        }
    }

    /// <summary>
    /// Adds every member that the socket currently lists to the party view. The transform index
    /// list is prepared before any member is added, and member colours are set only after all are
    /// added. It needs m_partyManager, which RaidInitialize creates, and a live m_webSocket.
    /// </summary>
    public void InitAvatarMembers()
    {
        m_partyManager.PrepareTransformIndexList();
        RaidNetworkMember memberList = m_webSocket.GetMemberList();
        foreach (var member in memberList.MemberList)
        {
            RaidAddMember(member.memberID, member.time, false);
        }
        m_partyManager.SetupMemberColor();
    }

    /// <summary>
    /// Rebuilds raid state from RaidManager.ReconnectData and is called by RaidInitialize only when
    /// that snapshot is non-null. It takes over RaidManager's existing socket rather than creating
    /// one, and raises both reconnect flags that later steps check.
    /// </summary>
    void RaidReconnectInit()
    {
        m_isRaidReconnect = true;
        m_isRaidReconnectForWaitForResurrection = true;

        m_webSocket = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();

        RaidReconnectSyncData recvData = EL_Singleton<RaidManager>.GetInstance().ReconnectData;

        // The socket's member list is loaded from the snapshot first; the member count read back
        // further down to decide isCoop comes from it.
        m_webSocket.LoadMemberList(recvData);

        // Each synced member becomes a RaidMemberCtrlData whose running totals (damage, answers,
        // heals, points, deaths) are copied over, so tallies continue from the snapshot. The
        // appeal comment is left empty and every member is marked ready to battle.
        List<RaidManager.RaidMemberCtrlData> raidMemberCtrlDatas = new List<RaidManager.RaidMemberCtrlData>();
        foreach(RaidReconnectSyncData.RaidSyncMemberData syncData in recvData.m_memberList)
        {
            RaidManager.RaidMemberCtrlData memberCtrlData = new RaidManager.RaidMemberCtrlData();
            memberCtrlData.userID = syncData.userID;
            memberCtrlData.memberID = syncData.memberID;
            memberCtrlData.loginTime = syncData.loginTime;
            memberCtrlData.level = syncData.level;
            memberCtrlData.name = syncData.playerName;
            memberCtrlData.apealComment = "";
            memberCtrlData.playerNo = syncData.playerNo;
            // A member is the local player when its member id equals the socket's own id.
            memberCtrlData.isMe = (syncData.memberID == m_webSocket.GetMyID());
            memberCtrlData.isReadyToBattle = true;
            memberCtrlData.totalDamage = syncData.totalDamage;
            memberCtrlData.totalQuiz = syncData.totalAnswer;
            memberCtrlData.correctCount = syncData.totalCorrect;
            memberCtrlData.fastCorrectPt = syncData.totalFastPt;
            memberCtrlData.singleCorrectNum = syncData.totalSingleCorrect;
            memberCtrlData.totalTime = syncData.totalAnswerTime;
            memberCtrlData.healPoint = syncData.totalHeal;
            memberCtrlData.supportPoint = syncData.supportPoint;
            memberCtrlData.assistPoint = syncData.assistPoint;
            memberCtrlData.isGameOver = syncData.isGameOver;
            memberCtrlData.numDeadCnt = syncData.numDeadCnt;
            memberCtrlData.numAliveChar = syncData.numAliveChar;
            memberCtrlData.numUsedSpSkill = syncData.numUsedSpSkill;
            memberCtrlData.totalDamagePerTurn = syncData.totalDamagePerTurn;
            memberCtrlData.numEnemyChangeState = syncData.numEnemyChangeState;
            memberCtrlData.totalCorrectAll = syncData.totalCorrectAll;
            memberCtrlData.excellentNum = syncData.totalExcellentCount;
            memberCtrlData.nonHpMaxNum = syncData.totalNonHpMaxNum;
            // For the local player, logout is forced to false, and isDied and resurrectionCount
            // are not taken from the snapshot, so they keep the defaults of a new
            // RaidMemberCtrlData. Other members take all three from the snapshot.
            if (memberCtrlData.isMe)
            {
                memberCtrlData.isLogout = false;
            }
            else
            {
                memberCtrlData.isLogout = syncData.isLogout;
                memberCtrlData.isDied = syncData.isDied;
                memberCtrlData.resurrectionCount = syncData.resurrectionCount;
            }
            memberCtrlData.turnNo = syncData.turnNo;
            memberCtrlData.cardName = syncData.leaderImageName;
            memberCtrlData.cardAttr = syncData.leaderAttr;
            memberCtrlData.cardSubAttr = syncData.leaderSubAttr;
            // An icon is assigned only when RaidManager cached one under this member id; otherwise
            // cardIcon keeps its default.
            if(EL_Singleton<RaidManager>.GetInstance().ReconnectMemberIconList != null && EL_Singleton<RaidManager>.GetInstance().ReconnectMemberIconList.ContainsKey(syncData.memberID))
            {
                memberCtrlData.cardIcon = EL_Singleton<RaidManager>.GetInstance().ReconnectMemberIconList[syncData.memberID];
            }
            raidMemberCtrlDatas.Add(memberCtrlData);
        }
        RaidManager raidMan = EL_Singleton<RaidManager>.GetInstance();
        // The whole member list is replaced before PrepareSubmissionVariablesWhenReconnect runs,
        // so that call sees the rebuilt records.
        raidMan.MemberDataList = raidMemberCtrlDatas;
        raidMan.PrepareSubmissionVariablesWhenReconnect();

        m_raidAddQuizNum = recvData.m_addQuizNum;
        QuizNum = recvData.m_totalQuizNum;
        m_genreSelectNo = recvData.m_curTurnNo;
        // Coop is assumed when the socket member list is empty; with one or more listed members,
        // each quiz takes its override info from the snapshot instead.
        bool isCoop = false;
        RaidNetworkMember memberList = m_webSocket.GetMemberList();
        if (memberList.MemberList.Count <= 0)
        {
            isCoop = true;
        }
        Dictionary<int, QuizData.CoopOverrideQuizInfo> overrideInfoDic = EL_Singleton<PlayersStatus>.I.LoadCoopOverrideQuizPanelInfo(); ;
        // Saved override info counts only when the dictionary is non-null and has at least one
        // entry.
        bool hasOverrideInfo = (overrideInfoDic != null && overrideInfoDic.Count > 0);
        ArrayList quizList = new ArrayList();
        foreach(RaidReconnectSyncData.RaidSyncQuizData reconQuizData in recvData.m_quizList)
        {
            QuizData quizData = new QuizData();
            quizData.id = reconQuizData.quizID;
            quizData.text = reconQuizData.quizText;
            quizData.SetGenre(reconQuizData.genre, reconQuizData.subGenre);
            quizData.difficulty = reconQuizData.difficult;
            // Copies answers element by element up to the local answer array's length, so the
            // snapshot's answer array must be at least that long.
            for (int i = 0; i < quizData.answer.Length; ++i)
            {
                quizData.answer[i] = reconQuizData.answer[i];
            }
            quizData.type = reconQuizData.type;
            quizData.answerRatio = reconQuizData.answerRatio;
            quizData.attr = reconQuizData.attr;
            quizData.correctNo = reconQuizData.correctNo;
            quizData.state = (QuizData.State)reconQuizData.state;
            quizData.limitASTime = reconQuizData.limitASTime;
            quizData.spPanelTypes = reconQuizData.spPanelTypes;
            quizData.spPanelRatioTypeDic = reconQuizData.spRatioTypeDic;
            quizData.spPanelRatioValueDic = reconQuizData.spRatioValueDic;
            // Only the coop-with-saved-info case reads from the dictionary. For example, isCoop
            // true but an empty dictionary falls to the else branch and uses the snapshot's own
            // value.
            if ( isCoop && hasOverrideInfo == true )
            {
                // 共闘はオーバーライド情報が無く結果情報にのみ入っている為、代替措置としてオーバーライド情報を
                // 結果情報から保存しておいて再接続時に保存しておいた情報から再構築する
                QuizData.CoopOverrideQuizInfo info = null;
                // TryGetValue leaves info null for an unknown quiz id, in which case the quiz
                // keeps its default override info.
                overrideInfoDic.TryGetValue(quizData.id, out info);
                if (info != null)
                {
                    quizData.coopOverrideQuizInfo = info;
                }
            }
            else
            {
                quizData.coopOverrideQuizInfo = reconQuizData.coopOverrideQuizInfo;
            }
            quizList.Add(quizData);
        }
        // This call fills quizStack, which the slot loop below indexes by the stack ids from the
        // snapshot.
        SetQuizDataList(quizList, true,true);
        // Each slot receives the stack index of the quiz it showed. A non-negative index loads
        // that quizStack entry and rebuilds the genre panel, and any negative index is normalised
        // to -1 with no data. For example, m_curQuizID {3, -1} shows quizStack[3] in slot 0 and
        // clears slot 1. quizInfoList must have at least as many slots as the array.
        for (int i = 0; i < recvData.m_curQuizID.Length; ++i)
        {
            quizInfoList[i].stackId = recvData.m_curQuizID[i];
            if ( quizInfoList[ i ].stackId >= 0 )
            {
                QuizData quizData = ( QuizData )quizStack[ quizInfoList[ i ].stackId ];
                quizInfoList[ i ].data = quizData;
                this.SetupGenrePanel( i, quizInfoList[ i ].data );
            }
            else
            {
                quizInfoList[i].stackId = -1;
                quizInfoList[i].data = null;
            }
        }

        m_percentageAttackBaseValue = recvData.m_percentAtkVal;
        m_raidSaveTurn = recvData.m_saveTurn;
        m_raidPowerUpHpMaxValue = recvData.m_powupHpVal;
        m_raidPowerUpAtkMaxValue = recvData.m_powupAtkVal;
        // Any positive speed mode value turns speed mode on; zero or negative turns it off.
        if (recvData.m_battleSpeedMode > 0)
            gameMan.IsRaidSpeedMode = true;
        else
            gameMan.IsRaidSpeedMode = false;

        if (EL_Singleton<PlayersStatus>.IsValid())
        {
            // The additional reward request count comes from the locally saved player status, not
            // from the snapshot.
            raidMan.SetAdditionalRewardRequestCount(EL_Singleton<PlayersStatus>.I.LoadRaidAdditionalRewardRequestCount());
        }

        m_usedOverrideSpotPictureQuizAnswerIndexList = recvData.m_usedOverrideSpotPictureQuizAnswerIndexList;
        if(EL_Singleton<SoundManager>.IsValid())
        {
            // BGM pitch is put back to 1.0 and the current volume reset, so a resumed battle
            // starts with normal sound.
            EL_Singleton<SoundManager>.GetInstance().SetBGMPitch(1.0f);
            EL_Singleton<SoundManager>.I.ResetCurrentBGMVolume();
        }
        // If the restored turn number has no selector data, the next genre selector is picked
        // instead.
        if(GetSelectorData(m_genreSelectNo) == null)
        {
            NextGenreSelecter();
        }
        if(m_webSocket != null)
        {
            // Room info is fetched asynchronously. Each returned member's stamp data is copied
            // onto the local record with the same userID, and unmatched records keep theirs. A
            // failed or empty response returns early, and since RaidInitialize skips the direct
            // stamp download on reconnect, stamp images are then not requested at all.
            NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo((int result, RaidRoomInfoData data) =>
            {
                if(result < 0 || data == null || data.memberList == null || data.memberList.Count == 0)
                    return;

                List<RaidManager.RaidMemberCtrlData> memberList1 = raidMan.MemberDataList;
                for (int i = 0; i < data.memberList.Count; i++)
                {
                    for (int j = 0; j < memberList1.Count; j++)
                    {
                        if (data.memberList[i].userID != memberList1[j].userID)
                            continue;
                        memberList1[j].stampData = data.memberList[i].stampData;
                        // Only the first record with a matching userID is updated.
                        break;
                    }
                }
                raidMan.MemberDataList = memberList1;
                RequestDownloadShoutNewImages();
            }, m_webSocket.GetRoomID(), m_webSocket.GetDBID());
        }
    }

    /// <summary>
    /// Sets up the whole raid battle. The reconnect restore runs first so everything after it sees
    /// the restored socket, members and quizzes. If no socket is available after InitRaidSocket, a
    /// reconnect is requested and none of the UI is built.
    /// </summary>
    void RaidInitialize()
    {
        RaidReconnectSyncData recvData = EL_Singleton<RaidManager>.GetInstance().ReconnectData;
        if (recvData != null)
        {
            RaidReconnectInit();
        }

        // The added quiz count is reset only for a fresh start; on reconnect it keeps the value
        // restored from the snapshot.
        m_raidInitFlag = false;
        if (!m_isRaidReconnect)
            m_raidAddQuizNum = 0;

        InitializeRaidCameraController();

        // レイド用フィールドバフの初期化
        if (recvData != null)
        {
            // Field buffs are restored from the snapshot only on reconnect, and only when a
            // FieldBuffManager instance is returned.
            var fieldBuffManager = EL_Singleton<FieldBuffManager>.GetInstance();
            if (fieldBuffManager != null)
            {
                fieldBuffManager.OnRaidReconnect(recvData.m_syncFieldBuffData);
            }
        }

        EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();

        // count is the number of enemies in the current raid quest step; enemyManager.enemys must
        // have at least that many entries, each given its stun parameters from the matching enemy
        // data.
        int count = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().GetRaidQuestStep().battleEnemyData.enemyDataList.Count;

        for (int i = 0; i < count; ++i)
        {
            EnemyData enemyData = (EnemyData)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().GetRaidQuestStep().battleEnemyData.enemyDataList[i];
            enemyManager.enemys[i].InitStunParam(enemyData);
        }
        // Only on reconnect is the enemy random seed taken from the snapshot.
        if (recvData != null)
            enemyManager.SetRandomSeed(recvData.m_randomSeed);

        InitRaidSocket();
        // Without a socket the method requests a reconnect with code -50001 and returns before any
        // prefab or callback below is set up.
        if (m_webSocket == null) 
        {
            EL_Singleton<RaidReconnectManager>.GetInstance().RequestReconnect(-50001);
            return;
        }

        enemyManager.SetRaidPos();
        // Every entry of the enemys array gets the skill damage callback, not just the first count
        // entries.
        for (int i = 0; i < enemyManager.enemys.Length; i++)
        {
            SetupSpSkillDamageCallback(enemyManager.enemys[i]);
        }
        // Reflection damage is sent only when the first entry's type is 7; lists of any other type
        // are ignored here. The list is assumed to have at least one entry.
        EL_Singleton<EnemyManager>.GetInstance().SetReflectionDamageAction((List<RaidDamageInfo> damages) =>
        {
            if (damages[0].type == 7)
            {
                m_webSocket.SendReflectionAttack(damages);
            }
        });

        // The party prefab is parented to the battle field; InitAvatarMembers relies on the
        // m_partyManager stored here.
        GameObject partyUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidParty"));
        m_partyManager = partyUI.GetComponent<RaidBattleParty>();
        m_partyManager.transform.parent = EL_Singleton<GameManager>.GetInstance().GetBattleField().transform;
        m_partyManager.Initialize();

        GameObject queUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleQue"));
        m_raidQue = queUI.GetComponent<RaidBattleQueue>();
        m_raidQue.transform.parent = this.transform;
        m_raidQue.Initialize();

        // Menu and Retire children are hidden when present, so the raid offers neither.
        Transform tMenu = this.transform.FindChild("Menu");
        if (tMenu != null)
            tMenu.gameObject.SetActive(false);
        Transform tRetire = this.transform.FindChild("Retire");
        if (tRetire != null)
            tRetire.gameObject.SetActive(false);

        // Any previous raid UI object is destroyed before a new one is created and stored in the
        // same field.
        UnityEngine.Object.Destroy(m_raidUI);

        // The new raid UI sits under the battle UI at z -220 with unit scale. Both of its
        // callbacks send the shout over the socket and then show it at once on the local player's
        // own slot, looked up by player number.
        GameObject raidUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidUI"));
        m_raidUI = raidUI.GetComponent<RaidBattleUI>();
        m_raidUI.transform.parent = EL_Singleton<GameManager>.GetInstance().battleUI.transform;
        m_raidUI.transform.localPosition = new Vector3(0, 0, -220);
        m_raidUI.transform.localScale = Vector3.one;
        ((RaidBattleUI)m_raidUI).Init(count, (int _type) =>
        {
            m_webSocket.SendShout((RaidShoutData.Type)_type);
            ((RaidBattleUI)m_raidUI).SetShout(GetPlayerNoFromMemberID(m_webSocket.GetMyID()), _type);
        }, (int shoutID, int shoutType) =>
        {
            m_webSocket.SendShoutNew(shoutID, shoutType);
            ((RaidBattleUI)m_raidUI).SetShoutNew(GetPlayerNoFromMemberID(m_webSocket.GetMyID()), shoutID, shoutType);
        });

        // A fresh start downloads stamp images right away; on reconnect this happens from the room
        // info callback instead.
        if (recvData == null)
        {
            RequestDownloadShoutNewImages();
        }

        // The stun gauge of each of the first count enemies is initialised from the enemy's
        // current and max stun.
        for (int i = 0; i < count; i++)
        {
            Enemy enemy = EnemyManager.I.enemys[i];
            ((RaidBattleUI)m_raidUI).InitEnemyStunValue(i, enemy.GetStun(), enemy.GetMaxStun());
        }

        // Every card's damage is tagged with stun 1 and queued in m_localTurnDamage rather than
        // sent immediately.
        List<Card> cardList = DeckManager.GetInstance().GetCardList();
        foreach (var card in cardList)
        {
            card.SetDamageAction((RaidDamageInfo damage) =>
            {
                damage.stun = 1;
                m_localTurnDamage.Add(damage);
            });
        }

        // The sync list is reset to a single entry for the local player's id.
        m_raidSyncList.Clear();
        m_raidSyncList.Add(m_webSocket.GetMyID(), new RaidMemberSyncData());

        RaidNetworkMember memberList = m_webSocket.GetMemberList();

        // Play is single only when the socket lists no members, unless this is a reconnect whose
        // snapshot lists more than one member. For example, a reconnect with an empty socket list
        // and three snapshot members stays multiplayer.
        if (memberList.MemberList.Count <= 0)
        {
            EL_Singleton<RaidManager>.GetInstance().IsSinglePlay = true;

            if (m_isRaidReconnect && EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_memberList.Count > 1)
            {
                EL_Singleton<RaidManager>.GetInstance().IsSinglePlay = false;
            }
        }

        GameObject turnListUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleTurnList"));
        turnListUI.transform.parent = this.transform;
        Utils.InitTransform(turnListUI.transform);
        m_raidBattleTurnList = turnListUI.GetComponent<RaidBattleTurnList>();
        m_raidBattleTurnList.Initialize();
        // On reconnect the wait dialog is closed at once, and each enemy gets back its saved stun;
        // the snapshot enemy list must have at least count entries.
        if (m_isRaidReconnect)
        {
            m_raidBattleTurnList.CloseWaitReadyDialog();
            // the resumed battle waits for its bosses and map and takes up their saved state (nothing started it)
            StartCoroutine(RaidReconnectReady());

            List<RaidReconnectSyncData.RaidSyncEnemyData> enemyData = EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList;
            for (int i = 0; i < count; ++i)
            {
                EL_Singleton<EnemyManager>.GetInstance().enemys[i].AddStunValue(enemyData[i].stun);
            }
        }

        raidAnswerBuffer.Clear();
        // Cursor lists are added for keys 0 to 7; Add throws if a key already exists, so
        // m_raidAnswerCursorList must be empty before this runs.
        for (int i = 0; i < 8; ++i )
        {
            m_raidAnswerCursorList.Add(i, new List<RaidMemberCursor>());
        }

        // The log manager prefab lives under WorkManager; RaidInitLog must follow because it uses
        // that instance and the member list set above.
        GameObject raidLogUI = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidLogManager"));
        raidLogUI.transform.parent = EL_Singleton<WorkManager>.I.gameObject.transform;
        RaidInitLog();
    }

    /// <summary>
    /// Routes special skill damage from an enemy by the first entry's type. Type 4 sends
    /// m_percentDamageSkillData and type 5 sends m_meteorSkillData, each with the enemy's index,
    /// and both add every damage value to the local player's skill total in RaidManager. Any other
    /// type only queues the entries in m_localTurnDamage.
    /// </summary>
    public void SetupSpSkillDamageCallback(Enemy enemy)
    {
        enemy.SetSSDamageAction((List<RaidDamageInfo> damages) =>
        {
            if (damages[0].type == 4)
            {
                m_webSocket.SendSkillAttack(m_percentDamageSkillData, damages, enemy.RaidEnemyCtrl.enemyIndex);
                foreach (var item in damages)
                {
                    EL_Singleton<RaidManager>.GetInstance().AddUpSkillDamage(m_webSocket.GetMyID(), item.damage);
                }
            }
            else if (damages[0].type == 5)
            {
                m_webSocket.SendSkillAttack(m_meteorSkillData, damages, enemy.RaidEnemyCtrl.enemyIndex);
                foreach (var item in damages)
                {
                    EL_Singleton<RaidManager>.GetInstance().AddUpSkillDamage(m_webSocket.GetMyID(), item.damage);
                }
            }
            else
            {
                foreach (var item in damages)
                {
                    m_localTurnDamage.Add(item);
                }
            }
        });
    }

    /// <summary>
    /// Resets the log manager, gives it the socket's own, room and DB ids, adds one entry per
    /// member record with member id and player number, then loads the saved history from
    /// GameManager. It must run after MemberDataList is final.
    /// </summary>
    void RaidInitLog()
    {
        RaidLogManager logManager = EL_Singleton<RaidLogManager>.GetInstance();
        logManager.Reset();
        logManager.m_myID = m_webSocket.GetMyID();
        logManager.m_roomID = m_webSocket.GetRoomID();
        logManager.m_dbID = m_webSocket.GetDBID();
        foreach (RaidManager.RaidMemberCtrlData memberData in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
        {
            RaidLogManager.MemberData logMember = new RaidLogManager.MemberData();
            logMember.mid = memberData.memberID;
            logMember.plNo = memberData.playerNo;
            logManager.m_memberList.Add(logMember);
        }
        logManager.LoadHistory(EL_Singleton<GameManager>.GetInstance().GetRaidSaveLog());
    }

    /// <summary>
    /// The leader first saves host state with the retry count reset and starts waiting only from
    /// the save callback; other members start waiting at once. The coroutine is started by name, so
    /// it can also be stopped by name.
    /// </summary>
    public void SendReadyToBattle()
    {
        if (isLeader())
        {
            m_raidSaveRetryCount = 0;
            RaidSaveHost(true, () =>
            {
                StartCoroutine("RaidWaitMemberReady");
            });
        }
        else
        {
            StartCoroutine("RaidWaitMemberReady");
        }
    }

    /// <summary>
    /// Sends ready and resends it after each 1.0 times Time.rawTimeScale seconds until RaidManager
    /// reports all members ready, then sends once more. Members no longer in the socket list, other
    /// than the local player, are logged out. After a half-second pause the close animation is
    /// started with OnCloseWaitReadyDialog as the callback name on this object.
    /// </summary>
    IEnumerator RaidWaitMemberReady()
    {
        m_webSocket.SendSyncReady();
        while (!EL_Singleton<RaidManager>.GetInstance().isAllReadyToBattle())
        {
            yield return new WaitForSeconds(1.0f * Time.rawTimeScale);
            m_webSocket.SendSyncReady();
        }
        m_webSocket.SendSyncReady();
        m_raidBattleTurnList.CheckUserDisconnected();
        foreach (RaidManager.RaidMemberCtrlData memberData in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
        {
            if (!memberData.isMe && !EL_Singleton<RaidManager>.GetInstance().IsIncludeWebSocketMemberList(memberData.memberID))
            {
                LogoutMember(memberData.memberID);
            }
        }
        yield return new WaitForSeconds(0.5f);
        m_raidBattleTurnList.StartCloseWaitReadyDialogAnimation(this.gameObject, "OnCloseWaitReadyDialog");
    }

    /// <summary>
    /// Waits one frame at a time until the raid enemy count matches the quest step and the battle
    /// field's map manager exists, then switches to the saved map and restores each enemy from the
    /// snapshot. Afterwards cards appear, the camera jumps to its last frame, and the
    /// encounter-moved handler runs. In single play, any enemy whose attack turn is 0 puts the
    /// manager into Defense after a passive skill update.
    /// </summary>
    IEnumerator RaidReconnectReady()
    {
        this.SetState(State.Awake);
        List<RaidReconnectSyncData.RaidSyncEnemyData> recvEnemyDataList = EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList;
        int enemyCount = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().GetRaidQuestStep().battleEnemyData.enemyDataList.Count;
        Enemy[] raidEnemys = new Enemy[0];
        bool isFinished = false;
        // The frame wait follows the check, so one more frame passes even after the counts match.
        while (!isFinished)
        {
            raidEnemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
            if (raidEnemys.Length == enemyCount)
            {
                isFinished = true;
            }
            yield return new WaitForEndOfFrame();
        }
        while (!EL_Singleton<BattleField>.IsValid() || EL_Singleton<BattleField>.I.RaidMapManager == null)
        {
            yield return new WaitForEndOfFrame();
        }
        int index = EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_BattleMapIndex;
        EL_Singleton<BattleField>.I.ChangeRaidBattleField(index);
        this.SetState(State.Encount);
        for (int i = 0; i < raidEnemys.Length; i++)
        {
            Enemy raidEnemy = raidEnemys[i];
            RaidReconnectSyncData.RaidSyncEnemyData recvEnemyData = recvEnemyDataList[i];
            raidEnemy.RestoreRepopEnemyModel(recvEnemyData, i);
            raidEnemys[i].SetActiveRaidBoss(true);
            raidEnemys[i].RaidSetupReconnect(recvEnemyData);
            // State is restored only when the snapshot hp, the local hp and the manager's
            // not-finished state all show a living enemy; defeated enemies only get their model
            // and reconnect setup.
            if (recvEnemyData.hp > 0 && !EL_Singleton<EnemyManager>.GetInstance().IsFinish() && raidEnemy.param.currentHp > 0)
            {
                CheckRaidEnemyStun(true);
                RaidReconnectInitAngry();
                raidEnemy.RestoreRaidEnemyState(recvEnemyData);
                m_raidUI.GetEnemyUI(i).SetStateBuff(raidEnemy.GetCurStateBuffNameList(), raidEnemy.GetCurStateRestTurn(true), raidEnemy.IsShowCurStateRestTurn(), 0.0f);
                // The stun check above can move the state to StunIn; the loop animation is played
                // only outside that state and only when the state data at this index has a
                // non-negative loop animation.
                if (state != State.StunIn)
                {
                    List<EnemyStateData.StateData> stateDataList = EL_Singleton<EnemyManager>.GetInstance().GetChangeEnemyStateDataList();
                    if (stateDataList != null && stateDataList.Count > i && stateDataList[i] != null && stateDataList[i].actData != null && stateDataList[i].actData.loopAnimation >= 0)
                    {
                        raidEnemy.PlayRaidAnimation(stateDataList[i].actData.loopAnimation, false, null);
                    }
                }
            }
        }
        EL_Singleton<DeckManager>.GetInstance().CardApear(0.1f);
        m_raidCameraController.PlayLastFrame(0, (Action<bool>)null);
        OnEncountCameraMoved();
        m_raidUI.RefreshActiveEnemyUI();
        if (EL_Singleton<RaidManager>.GetInstance().IsSinglePlay)
        {
            bool isEnemyTurn = false;
            for (int i = 0; i < raidEnemys.Length; i++)
            {
                // For example, attack turns {2, 0} give true, so the enemy side acts first after
                // resuming.
                isEnemyTurn |= raidEnemys[i].GetAttackTurn() == 0;
            }
            if (isEnemyTurn)
            {
                EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                this.SetState(State.Defense);
            }
        }
    }

    /// <summary>
    /// Called by name when the wait dialog close animation ends. It clears effectTime, enters
    /// Encount, activates each raid boss with its appear setup, plays the raid encounter camera and
    /// brings in the deck after m_raidDeckEntranceDelay.
    /// </summary>
    private void OnCloseWaitReadyDialog()
    {
        effectTime = 0.0f;

        this.SetState(State.Encount);
        Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
        for (int i = 0; i < enemys.Length; i++)
        {
            enemys[i].SetActiveRaidBoss(true);
            enemys[i].SetupAppearRaidBoss();
        }
        this.PlayEncountCameraRaid();
        DeckManager.I.CardApear(m_raidDeckEntranceDelay);
    }

    /// <summary>
    /// Copies raid tuning values from the step data; a null step leaves every current value
    /// unchanged.
    /// </summary>
    public void InitRaidData(RaidStepData _stepData)
    {
        if (_stepData != null)
        {
            m_percentageAttackBaseValue = _stepData.divide;
            raidAbsorptionMaxValue = _stepData.absorb;
            m_raidPowerUpHpMaxValue = _stepData.powUpHp;
            m_raidPowerUpAtkMaxValue = _stepData.powUpAtk;
            m_raidSaveTurn = _stepData.saveTurn;
            m_raidFastPt = _stepData.fastPoint;
            m_raidResurrectionCount = _stepData.resurrectionCount;
        }
    }

    /// <summary>
    /// Single raid setup only sets the percentage attack base value.
    /// </summary>
    public void InitSingleRaidData(int percentageAttackBaseVal)
    {
        SetPercentageAttackBaseVal(percentageAttackBaseVal);
    }

    /// <summary>
    /// Does nothing until the raid UI exists.
    /// </summary>
    public void SetRaidEnemyAttr(int index, int attr)
    {
        if (m_raidUI != null)
        {
            m_raidUI.SetAttr(index, attr);
        }
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    private bool SocketLog
    {
        get { return false; }
    }


    /// <summary>
    /// Creates a new child object at the manager's local origin, attaches a SpQuizController to it,
    /// stores that controller and initialises it.
    /// </summary>
    private void SpQuizCtrlInitialize()
    {
        GameObject _spQuizCtrlGo = new GameObject("SpQuizCtrl");
        _spQuizCtrlGo.transform.parent = this.transform;
        _spQuizCtrlGo.transform.localPosition = Vector3.zero;
        m_spQuizCtrl = _spQuizCtrlGo.AddComponent<SpQuizController>();
        m_spQuizCtrl.Initialize();
    }

    #endregion

    /// <RaidShoutNew対応>
    /// スタンプDLを追加
    /// </RaidShoutNew対応>
    private void RequestDownloadShoutNewImages()
    {
        // スタンプが有効でなければ終了
        if (EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout() == false)
            return;

        // Without member records there is nothing to download and the stamp UI is left
        // uninitialised.
        List<RaidManager.RaidMemberCtrlData> memberDataList = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
        if (memberDataList == null)
            return;

        List<RaidShoutNewElementData> requestShoutNewList = new List<RaidShoutNewElementData>();
        List<RaidShoutNewElementData> myStampDataList = new List<RaidShoutNewElementData>();
        // 各メンバーのスタンプDLデータを格納
        for(int i = 0; i < memberDataList.Count; i++)
        {
            // Each member's stampData array is assumed non-null. The request list skips null
            // slots, while the local player's list keeps every slot, null ones included.
            for(int j = 0; j < memberDataList[i].stampData.Length; j++)
            {
                if (memberDataList[i].stampData[j] != null)
                {
                    requestShoutNewList.Add(memberDataList[i].stampData[j]);
                }
                if(memberDataList[i].isMe==true)
                {
                    myStampDataList.Add(memberDataList[i].stampData[j]);
                }
            }
        }
        // スタンプのDLデータがあるなら、マージ→DL
        if(requestShoutNewList.Count > 0)
        {
            // Entries are merged by shoutID, keeping the image path of the first entry per id, so
            // each image is requested once.
            HashSet<int> idList = new HashSet<int>();
            List<string> list = new List<string>();
            for(int i = 0; i < requestShoutNewList.Count; i++)
            {
                RaidShoutNewElementData data = requestShoutNewList[i];
                if(data == null)
                {
                    continue;
                }
                if(idList.Contains(data.shoutID) == false)
                {
                    idList.Add(data.shoutID);
                    list.Add(data.shoutImg);
                }
            }
            // With no non-null entries the controller is set up without a download. If the request
            // list was empty from the start, the controller is not set up at all.
            if(idList.Count > 0)
            {
                NetworkRequestManager.GetInstance().requestImagesByPath(list,
                    (int result, Texture2D[] textureArray) =>
                    {
                        // On failure or a null array the method returns without setting up the
                        // stamp controller. Otherwise the callback pairs each id with the texture
                        // at the same position by enumerating idList.
                        if(result < 0 || textureArray == null)
                            return;
                        // ヒットしたshoutIDの数分だけ配列に存在する
                        var idArray = idList.GetEnumerator();
                        int index = 0;
                        while(idArray.MoveNext())
                        {
                            int id = idArray.Current;
                            EL_Singleton<GameManager>.I.SetShoutTexture(id, textureArray[index]);
                            index++;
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
    /// <RaidShoutNew対応>
    /// ShoutNewControllerの初期化
    /// </RaidShoutNew対応>
    private void InitializeShoutNewController(List<RaidShoutNewElementData> stampDataList)
    {
        // Sets up the stamp UI with shout type 2 and the local player's stamps. Its callback sends
        // and shows a stamp the same way as the new shout callback in RaidInitialize. Nothing
        // happens while the raid UI is null.
        if (m_raidUI == null)
            return;
        RaidShoutNewLocalData shoutNewLocalData = new RaidShoutNewLocalData();
        shoutNewLocalData.shoutType = 2;
        shoutNewLocalData.shoutElementList = stampDataList;
        ((RaidBattleUI)m_raidUI).InitializeStampUI((int shoutID, int shoutType) =>
        {
            m_webSocket.SendShoutNew(shoutID, shoutType);
            ((RaidBattleUI)m_raidUI).SetShoutNew(GetPlayerNoFromMemberID(m_webSocket.GetMyID()), shoutID, shoutType);
        },shoutNewLocalData);
    }
}
