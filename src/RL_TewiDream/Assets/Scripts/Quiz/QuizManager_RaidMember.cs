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
        m_webSocket = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
        m_webSocket.OnRecvPacket = RaidRecvPacket;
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
