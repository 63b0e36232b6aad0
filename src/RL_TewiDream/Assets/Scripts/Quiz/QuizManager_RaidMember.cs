using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// レイド(協力バトル)のメンバーと敵UIのつなぎ
public partial class QuizManager : EL_Singleton<QuizManager>
{
    //!< 回答やカウンターを待っているメンバーに待ちアイコンを出す.
    private void MakeMemberWaitLoadingIcon()
    {
        bool isWaiting = false;
        foreach (KeyValuePair<long, RaidMemberSyncData> member in m_raidSyncList)
        {
            isWaiting |= !member.Value.isTurnEnd;
        }
        m_raidBattleTurnList.ShowWaitDialog(isWaiting);
    }

    //!< 倒れているメンバーのアバターに倒れたモーションをさせる.
    private void RequestDiedMemberAvatarMotion()
    {
        foreach (KeyValuePair<long, RaidMemberSyncData> member in m_raidSyncList)
        {
            if (member.Value.isDied)
            {
                m_partyManager.SetDie(member.Key);
            }
        }
    }

    //!< 全員の回答がそろったらメンバーのアイコンを元の位置へ.
    private void PlayerIconMoveOnJudgeAllPlayerAnswer()
    {
        m_raidBattleTurnList.SetActiveCover(false);
        m_raidBattleTurnList.SetActiveWaitDialog(false);
    }

    //!< 自分の倒れた情報を消す(コンティニューした).
    private void ResetDieInfo()
    {
        SetDieInfoToRaidSyncList(m_webSocket.GetMyID(), false, m_raidResurrectionCount);
    }

    private void SetDieInfoToRaidSyncList(long memberID, bool isDied, int resurrectionCount)
    {
        if (!m_raidSyncList.ContainsKey(memberID))
        {
            m_raidSyncList[memberID] = new RaidMemberSyncData();
        }
        m_raidSyncList[memberID].isDied = isDied;
        m_raidResurrectionCount = resurrectionCount;
    }

    //!< 倒れた自分の復活を待つか.
    private bool CheckRaidRecoverResurrection()
    {
        long myID = m_webSocket.GetMyID();
        return m_raidSyncList.ContainsKey(myID) && m_raidSyncList[myID].isDied && EL_Singleton<DeckManager>.GetInstance().IsGameOver();
    }

    //!< 敵が倒れたあとに次の状態へ.
    private void attackerSelect(State nextState)
    {
        m_RaidEnemyDeadCache.isDeadState = false;
        SetState(nextState);
    }

    public int GetRaidAdditionalYesNoQuizNum()
    {
        return m_raidAddQuizNum;
    }

    public Transform GetRaidBuffRoot(int enemyIndex)
    {
        return (m_raidUI != null) ? m_raidUI.GetRaidBuffRoot(enemyIndex) : null;
    }

    public Transform GetRaidUIRoot()
    {
        return (m_raidUI != null) ? m_raidUI.transform : null;
    }

    public void RegisterRaidPartsUI(RaidEnemyPartsUI partsUI)
    {
        m_raidUI.RegisterPartsUI(partsUI);
    }

    //!< レイドの敵UIを毎フレーム敵に合わせる.
    private void UpdateRaidEnemyUI()
    {
        if (m_raidUI == null)
        {
            return;
        }
        foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().GetRaidEnemys())
        {
            m_raidUI.UpdateUI(enemy);
        }
    }

    //!< 追加報酬(ドロップ)の知らせがあるか.
    private bool IsNeedShowRaidAdditionalRewardInfo()
    {
        List<CardData> list = gameMan.GetRaidAdditionalRewardCardList();
        return list != null && list.Count > 0;
    }

    //!< 追加報酬の知らせを出し、出し終えたら nextState へ.
    private void SetupRaidAdditionalRewardDropInfo(State nextState)
    {
        SetState(State.RaidShowAdditionalRewardDropInfoWait);
        m_raidUI.ShowAdditionalRewardDropInfo(gameMan.GetRaidAdditionalRewardCardList(), () =>
        {
            SetState(nextState);
        });
    }

    //!< 再接続の前にレイドのデータを捨てる.
    public void ReleaseRaidData()
    {
        m_raidSyncList.Clear();
        m_raidInitFlag = false;
    }

    private void InitRaidSocket()
    {
        raidMan = EL_Singleton<RaidManager>.GetInstance();
        m_webSocket = raidMan.GetWebSocket();
        m_webSocket.OnRecvPacket = RaidRecvBattlePacket;
    }

    //!< バトル中のメンバーのパケット: 選んだジャンル、回答と与えたダメージ、ターンの終わり、準備の知らせ.
    private void RaidRecvBattlePacket(PACKET_TYPE_DETAIL type, RaidWebSocket.CommonData common, JSONObject json)
    {
        RaidMemberSyncData sync;
        m_raidSyncList.TryGetValue(common.fromID, out sync);
        switch (type)
        {
            case PACKET_TYPE_DETAIL.GENRE_SELECT:
                RaidGenreSelectData genre = new RaidGenreSelectData();
                genre.Deserialize(json);
                m_raidGenreNo = genre.genreNo;
                break;
            case PACKET_TYPE_DETAIL.MEMBER_ANSWER:
                RaidMemberAnswerData answer = new RaidMemberAnswerData();
                answer.Deserialize(json);
                RaidMemberAttackData attack = new RaidMemberAttackData();
                attack.Deserialize(json);
                if (sync != null)
                {
                    sync.answerData = new RaidAnswerData(answer.answerNo, answer.quizNo, answer.answerTime, attack);
                }
                RaidAnswerBufferData buffer = new RaidAnswerBufferData();
                buffer.memberID = common.fromID;
                buffer.answerNo = answer.answerNo;
                buffer.time = answer.answerTime;
                raidAnswerBuffer.Add(buffer);
                break;
            case PACKET_TYPE_DETAIL.TURN_END:
                RaidTurnEndData turnEnd = new RaidTurnEndData();
                turnEnd.Deserialize(json);
                if (sync != null)
                {
                    sync.isTurnEnd = true;
                    sync.isDied = turnEnd.isDied;
                }
                break;
            case PACKET_TYPE_DETAIL.SYNC_READY:
                EL_Singleton<RaidManager>.GetInstance().SetReadyToBattleFlag(common.fromID);
                break;
            case PACKET_TYPE_DETAIL.QUIZ_STATE_CHANGE:
                m_partyManager.SetMemberQuizState(common.fromID, Coop2PQuizStateModel.Deserialize(json).state);
                break;
            case PACKET_TYPE_DETAIL.SYNC_PROCESS_BUFF:
                m_IsCompleteRaidProcessBuff = true;
                break;
            case PACKET_TYPE_DETAIL.SYNC_PROCESS_MEMBER_BUFF:
                m_IsCompleteRaidMemberBuffs = true;
                break;
            case PACKET_TYPE_DETAIL.SYNC_GENELAL_WAIT:
                m_IsCompleteSyncGenelalWait = true;
                break;
            case PACKET_TYPE_DETAIL.SYNC_ENEMY:
                // リーダーの敵の情報: 待っている状態を進め、受け取ったことを返す
                SyncRaidEnemyData(m_webSocket.ReadEnemyFields(json));
                m_IsCompleteAfterAttackEnemyDataSync = state == State.RaidAfterAttackSyncEnemyData;
                m_IsCompleteRaidResurrectionSync = state == State.RaidResurrectionWait;
                m_IsCompleteRaidEnemyResurrectSync = state == State.RaidEnemyResurrectSync;
                EL_Singleton<RaidManager>.GetInstance().SetCompleteSyncEnemyInfoFlag(m_webSocket.GetMyID());
                m_webSocket.SendOther(PACKET_TYPE_DETAIL.SYNC_ENEMY_ACK);
                break;
            case PACKET_TYPE_DETAIL.SYNC_ENEMY_ACK:
                EL_Singleton<RaidManager>.GetInstance().SetCompleteSyncEnemyInfoFlag(common.fromID);
                break;
            case PACKET_TYPE_DETAIL.SYNC_ENEMY_COMPLETE:
                // the leader's word that all hold its enemy data (it may come before the member reaches RaidSyncEnemyInfo)
                m_IsCompleteRaidSyncEnemyInfo = true;
                break;
            case PACKET_TYPE_DETAIL.BATTLE_FINISH:
                if (sync != null)
                {
                    sync.isFinish = true;
                }
                break;
            case PACKET_TYPE_DETAIL.ROOM_CLOSE:
                m_isRaidRoomClose = true;
                break;
            case PACKET_TYPE_DETAIL.REQUEST_RECONNECT:
                // a member come back to the room asks for the battle: its login waits in the queue until the turn's end
                // (TurnEndInit adds it and takes its turn as ended, TurnEnd sends it the battle's state, and it takes
                // up the battle at the next turn), and it is told that the leader heard it. A login, which the checks
                // of the cooperative quizzes keep in the queue as well
                RaidBattleQueue.CommandDataLogin login = new RaidBattleQueue.CommandDataLogin();
                login.type = (int)RaidBattleQueue.CommandType.Login;
                login.memberID = common.fromID;
                login.loginTime = json.GetLong(WebSocketBase.PKT_K_LOGIN_TIME, 0);
                m_raidQue.EnqueAsync(login);
                m_reconnectDefer.Add(common.fromID);
                m_webSocket.SendRequestReconnectAck(common.fromID);
                break;
            case PACKET_TYPE_DETAIL.REFLECTION_ATTACK_FINISH:
                raidMan.ValidateMemberSyncFlag(common.fromID);
                break;
            case PACKET_TYPE_DETAIL.RAID_ENEMY_DIE_SYNC:
                // the first word of the enemy's death is answered, so that its sender (which gets no packet of its own) goes into the sync too
                if (!m_RaidEnemyDeadCache.isEnemyDieSyncChangeReq && state != State.RaidEnemyDieSync)
                {
                    m_webSocket.SendEnemyDieSync();
                }
                m_RaidEnemyDeadCache.isEnemyDieSyncChangeReq = true;
                break;
            case PACKET_TYPE_DETAIL.SYNC_ENEMY_FOR_DIE_SYNC:
                SyncRaidEnemyData(m_webSocket.ReadEnemyFields(json), false);
                m_IsCompleteRaidEnemyDieSync = true;
                break;
            default:
                RaidRecvPacket(type, common);
                break;
        }
    }

    //!< メンバーの回答が正解か(レイド).
    private bool IsMemberAnswerCorrect(RaidAnswerData _ansData)
    {
        if (_ansData == null)
        {
            return false;
        }
        return IsMemberAnswerCorrect(new Coop2PAnswerData(_ansData.answerNo, _ansData.answerQuizNo, _ansData.answerTime));
    }
}
