/*
 * Per-state update handlers for QuizManager's cooperative two-player battles, its defense-line
 * battle and its single raid battle. Each handler checks a condition on a manager such as
 * Coop2PManager, EnemyManager or DeckManager, calls SetState once that condition holds, and
 * otherwise returns so the same check runs on a later call. Fields such as effectTime,
 * state_backup, m_coop2PGameOverBackState and the answer-time array carry values from one state to
 * the next. Many co-op sync states follow one pattern: poll CheckWithSendNoticeCurrentSync for a
 * sync stage, then send the Battle stage with SetStateWithSendMember, while single play skips some
 * of the member waits. The defense-line update handles only the Defense state itself and passes
 * every other state it accepts to the single raid dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//バトルの流れを管理
public partial class QuizManager
{
    /// <summary>
    /// Two independent parts run on each call: once the co-op skill manager finishes, the saved
    /// m_coop2PSkillState is restored, guarded when that state is Quiz; separately, until the
    /// selector has been shown, the method either shows the chosen answer or keeps the quiz timer
    /// running.
    /// </summary>
    private void UpdateState_Coop2P_Coop2PMemberSkillWait()
    {
        if (m_coop2PSkillManager.IsFinish())
        {
            if (m_coop2PSkillState == State.Quiz)
            {//ゲートオープンカードが全滅していたら処理がストップするのでその救済

                //ゲートオープンエフェクト中か
                foreach (Card ss in DeckManager.I.GetCardList())
                {
                    // One card still in SpecialSkill makes the whole method return, so neither the
                    // dequeue nor the selector and timer part below runs on this call.
                    if (ss.state == Card.State.SpecialSkill)
                    {
                        return;
                    }
                }

                //CheckAttackPossible()が空撃ちさせているので他キャラに状態を送る必要あり
                DeckManager.I.CheckAttackPossibleCards();
            }
            // The finished skill entry leaves the queue before the state is restored, so the next
            // skill in the queue is handled only from a fresh pass through this state.
            m_coop2PSkillManager.Dequeue(0);
            state = m_coop2PSkillState;
        }

        // m_isAllReadyShowSelector lets the selector be shown at most once, until other code
        // resets the flag.
        if (false == m_isAllReadyShowSelector)
        {
            if (null != m_question && Quiz.CorrectState.NotAnswered != m_question.GetCorrectState())
            {//解答を行ったのでセレクター表示
                m_isAllReadyShowSelector = true;
                int selectNo = GetAnswerInfo();
                ShowCoop2PSelectedAnswer(selectNo);
            }
            else if (m_coop2PSkillState == State.Quiz &&
                     m_coop2PSkillManager.IsDisabledSelectAnswerBySS() == false)
            {//解答を行っていないのでタイマー処理
                // The timer advances only when the state being returned to is Quiz and the skill
                // does not block answer selection, so the quiz time is held while such a skill
                // plays.
                timeControl(currentQuiz);
            }
        }
    }

    /// <summary>
    /// Unless quiz data is already synced, multiplayer returns here and waits; single play loads
    /// the local quiz list, sends its own battle data and moves the manager to SyncBattleData. It
    /// then falls through in the same call to the setup shared with multiplayer.
    /// </summary>
    private void UpdateState_Coop2P_Coop2PInitDataSync()
    {
        //初期構成取得
        if (false == Coop2PManager.I.IsFinishSyncQuizData())
        {
            if (true == Coop2PManager.I.IsSinglePlay)
            {
                //QuestManager管理のクイズデータをローカル管理に持ってくる
                SetQuizDataList(GameManager.I.GetCurrentQuizDataList(),
                                Coop2PManager.I.IsResume,
                                true);

                SendSyncBattleData(false);
                Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.SyncBattleData);
            }
            else
            {
                return;
            }
        }

        // Quiz data, then battle data, then the sync finish step, in that order, before members
        // are awaited.
        SetupSyncQuizData(true);
        SetupSyncBattleData();
        FinishDataSync_Coop2P();

        SetState(State.Coop2PWaitMemberReady);
    }

    private void UpdateState_Coop2P_Coop2PWaitMemberReady()
    {
        // Nothing below runs until the SyncBattleData notice has been confirmed, so the fade-in
        // and the encounter start only after that.
        if (false == Coop2PManager.I.CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncBattleData))
        {
            return;
        }
        Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.Battle);

        //初期化
        FaderManager.I.FadeIn_Master();

        // Encount is set before the camera starts, so OnEncountCameraMoved, called back when the
        // quest map animation ends, already sees the Encount state.
        SetState(State.Encount);
        if (QuestManager.I.HasBattleCamAnim == true)
        {
            QuestMapManager qmMap = QuestManager.I.MapManager;
            Action action = () =>
            {
                OnEncountCameraMoved();
            };
            qmMap.StartBattleInCameraAnimation(action);
        }
        else
        {
            PlayEncountCamera();
        }
        DeckManager.GetInstance().CardApear(0.0f);

        //リスタートの場合
        if (Coop2PManager.I.IsResume)
        {
            // On resume the Encount state set above is replaced in the same call by the saved
            // resume state and the encounter is skipped. ResetResume clears the flag so this
            // branch runs once, but the camera and card-appear calls above have already run.
            SetState(m_coop2PResumeState);
            SkipEncount(true);
            Coop2PManager.I.ResetResume();
        }
    }

    /// <summary>
    /// effectTime must hold the display duration before this state is entered: it counts down by
    /// the frame time, and the battle ends when it goes below zero or on a mouse click. For
    /// example, 2.0 seconds at 60 frames per second lasts about 120 calls.
    /// </summary>
    private void UpdateState_Coop2P_Coop2PClear()
    {
        m_isUpdateAfterState = false;
        Coop2PManager.I.GetCoop2PUI().SetActiveWaittingMember(false);

        effectTime -= Time.deltaTime;
        if (effectTime < 0 || Input.GetMouseButtonDown(0))
        {
            //戦闘で付与したバフをもとに戻す(経験値補正等は外部で消費)
            //このタイミングで戦闘で付与したバフをもとに戻す(経験値補正等は外部で消費)
            if (QuestManager.I.state == 5)
            {
                if (DeckManager.I != null)
                {
                    DeckManager.I.DestroyBuffAll();
                }
                if (m_fieldBuffMgr != null)
                {
                    m_fieldBuffMgr.DestroyBuffAll();
                }
            }
            // Enemy buffs and the stored enemy buff data are cleared whenever an enemy manager
            // exists, unlike the deck and field buffs, which are cleared only when the quest
            // manager's state equals 5.
            if (null != EnemyManager.I)
            {
                EnemyManager.I.DestroyBuffAll();
                PlayersStatus.I.ClearEnemyBuffData();
            }

            GameManager.I.ChangeScene(GameManager.SceneState.QUEST);
            // Wait is set right after the scene change so this cleanup and ChangeScene do not run
            // again on later calls.
            SetState(State.Wait);
        }
    }

    private void UpdateState_Coop2P_Coop2PSyncEnemyInfoInit()
    {
        // effectTime is reset to zero and the enemy turn damage is prepared before the
        // state-change check reads the enemy data.
        effectTime = 0;
        SetState(State.Coop2PSyncEnemyInfo);
        EnemyManager.I.SetupTurnDamage();
        if (true == EnemyManager.I.IsChangeEnemyState())
        {
            // Only the first enemy in the list decides the next enemy state; -1 below marks that
            // no state change follows.
            m_nextEnemyStateID = EnemyManager.I.enemys[0].GetNextEnemyState();
        }
        else
        {
            m_nextEnemyStateID = -1;
        }
        MakeCoop2PMemberWaitLoadingIcon(NowLoadingText.WarningType.COOP2P_WAIT_MEMBER);
    }

    private void UpdateState_Coop2P_Coop2PSyncEnemyInfo()
    {
        // Pending async co-op commands are processed once, and the state then moves on in the same
        // call without waiting.
        CheckCoop2PAsyncCommand();
        SetState(State.TurnEndInit);
    }

    private void UpdateState_Coop2P_Coop2PWaitMemberReflection()
    {
        CheckCoop2PAsyncCommand();
        Coop2PBattlePartyAttack();
        MakeCoop2PMemberWaitLoadingIcon(NowLoadingText.WarningType.COOP2P_WAIT_MEMBER);
        // All four conditions must hold together: this client's reflection was sent, the members'
        // reflection damage was received, no party attack is queued, and the attack effect
        // controller exists and has finished.
        if ((m_coop2PWebSocket.IsSendReflectionComplete() && //自分の送信が完了してる
            Coop2PManager.I.IsReceivedMemberReflectionDamage() &&//メンバーからのカウンター受信完了
            false == m_coop2PQue.HasPartyAttackCommand() &&
            null != m_coop2PAtkEffectCtrl && m_coop2PAtkEffectCtrl.IsAttackFinished()) //全体攻撃完了
            )
        {//完了
            m_coop2PWebSocket.SendReflectionFinished(true);
            ///全員分のリフレクション受信してるからたえずチェックする必要ない
            Coop2PManager.I.ClearReceivedMemberReflectionDamage();
            SetState(State.Coop2PWaitMemberReflectionFinish);
        }
        else if (Coop2PManager.I.IsSinglePlay)
        {
            // Single play reaches AfterFight here only when the full condition above fails; when
            // it holds, single play also goes through Coop2PWaitMemberReflectionFinish, which
            // passes at once because of IsSinglePlay.
            SetState(State.AfterFight);
        }
    }

    private void UpdateState_Coop2P_Coop2PWaitMemberReflectionFinish()
    {
        if (true == Coop2PManager.I.IsMemberSync() ||
            true == Coop2PManager.I.IsSinglePlay)
        {
            Coop2PManager.I.ClearMemberSync();
            // When SetupAngryState_Coop2P returns true, AfterFight is not set, and the member sync
            // flag has already been cleared.
            if (true == SetupAngryState_Coop2P(true))
            {
                return;
            }
            SetState(State.AfterFight);
        }
    }

    private void UpdateState_Coop2P_Coop2PSelectContinueWait()
    {
        CheckCoop2PAsyncCommand();
        MakeCoop2PMemberWaitLoadingIcon(NowLoadingText.WarningType.COOP2P_WAIT_CONTINUE);

        // A deck no longer in game over sends SyncContinue in every play mode; while it stays in
        // game over, multiplayer keeps waiting and single play goes straight to game over.
        if (false == DeckManager.I.IsGameOver())
        {
            Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.SyncContinue);
            SetState(State.Coop2PSyncContinueWait);
            return;
        }
        else if (true == Coop2PManager.I.IsSinglePlay)
        {
            ChangeGameOver_Coop2P();
        }
    }

    private void UpdateState_Coop2P_Coop2PSyncQuizDataWait()
    {
        CheckCoop2PAsyncCommand();

        // Coop2PSyncQuizDataComp is entered only after the SyncQuizData notice is confirmed; that
        // state then starts the turn in a single call.
        if (true == Coop2PManager.I.CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncQuizData))
        {
            SetState(State.Coop2PSyncQuizDataComp);
        }
    }

    private void UpdateState_Coop2P_Coop2PSyncQuizDataComp()
    {
        CheckCoop2PAsyncCommand();

        Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.Battle);
        SetupTurnStart();
    }

    private void UpdateState_Coop2P_Coop2PWaitResurrection()
    {
        // While ResurrectMe is set this state keeps waiting; once it clears, the turn list closes
        // and the turn ends.
        if (Coop2PManager.I.ResurrectMe)
        {
            return;
        }
        m_coop2PTurnList.close();
        SetState(State.TurnEndInit);
    }

    private void UpdateState_Coop2P_Coop2PSyncContinueWait()
    {
        CheckCoop2PAsyncCommand();

        // The loading object is destroyed on every call, even while the sync below is still
        // pending.
        if (null != m_loadingObj)
        {
            UnityEngine.Object.Destroy(m_loadingObj.gameObject);
            m_loadingObj = null;
        }

        if (false == Coop2PManager.I.CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncContinue))
        {
            return;
        }

        // Battle is sent first; when the state being returned to is Coop2PFinishWait, it is
        // replaced right away by SyncFinishBattle.
        Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.Battle);

        //コンティニューさせてくれるタイミング
        if (m_coop2PGameOverBackState == State.TurnEnd)
        {
            Coop2PManager.I.ForceResetTurnStartContinue();
        }
        else if (m_coop2PGameOverBackState == State.Coop2PFinishWait)
        {
            Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.SyncFinishBattle);
        }

        Coop2PManager.I.SetupContinueSyncData();
        m_coop2PTurnList.close();
        ReplayBattleBGM();
        // m_coop2PGameOverBackState, the state saved before the game over, is where the battle
        // resumes after the continue.
        SetState(m_coop2PGameOverBackState);
    }

    private void UpdateState_Coop2P_Coop2PSyncPreemptiveWait()
    {
        CheckCoop2PAsyncCommand();

        // The order of checks matters: the party attack effects must finish first, then the anger
        // check may take over, and only then is the SyncPreemptive notice checked.
        Coop2PBattlePartyAttack();
        //先制エフェクトが発動していない時はリセットしない
        //Remarks:挙動は不明だが発動している時は先制攻撃効果が失われている事は無いはずのため
        if (false == m_coop2PAtkEffectCtrl.IsAttackFinished())
        {
            return;
        }

        if (true == SetupAngryState_Coop2P(true))
        {
            return;
        }

        if (true != Coop2PManager.I.CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncPreemptive))
        {
            return;
        }
        Coop2PManager.I.SetStateWithSendMember(Coop2PManager.State.Battle);

        if (m_coop2PGameOverBackState == State.TurnEnd)
        {
            // The turn-start preemptive reset happens only when the saved state is TurnEnd.
            Coop2PManager.I.ForceResetTurnStartPreemptive();
        }
        SetupTurnStart();
    }

    private void UpdateState_Coop2P_AfterEncountEffect()
    {
        // Nothing in this method clears m_isProcessingAfterEncountEffect, so the next queued
        // action runs only after other code resets the flag.
        if (m_isProcessingAfterEncountEffect)
        {
            return;
        }

        if (m_afterEncountEffectList != null &&
            m_afterEncountEffectList.Count > 0)
        {
            Action act = m_afterEncountEffectList[0];
            // The first action is removed before it runs, and a null entry is dropped without
            // setting the flag, so the next call moves on to the following entry.
            m_afterEncountEffectList.Remove(act);
            if (act != null)
            {
                m_isProcessingAfterEncountEffect = true;
                act.Invoke();
            }
        }
        else if (m_afterEncountEffectList == null || m_afterEncountEffectList.Count <= 0)
        {
            //リスト上のエフェクトが終了し、次のステートに遷移
            SetState(m_backupStateAfterEncountEffect);
        }
    }

    /// <summary>
    /// The chosen quiz is marked Selected, removed from both the local and the co-op stack, and the
    /// stack ids above it are shifted down. For example, with ids 0 to 3 and the chosen quiz at 1,
    /// ids 2 and 3 become 1 and 2 and the chosen quiz gets -1.
    /// </summary>
    public void Coop2PDecideGenreForce(int index)
    {
        //New表示設定解除
        foreach (QuizInfo info in quizInfoList)
        {
            info.isNew = false;
        }
        quizInfoList[index].data.state = QuizData.State.Selected;
        currentQuiz = quizInfoList[index].data;

        this.quizStack.Remove(currentQuiz);
        Coop2PManager.I.RemoveQuizStack(currentQuiz);

        //スタック番後詰
        foreach (QuizInfo info in quizInfoList)
        {
            if (info.stackId > quizInfoList[index].stackId)
            {
                info.stackId--;
            }
        }
        quizInfoList[index].stackId = -1;
        // QuizNum goes up once for each genre decided through this path.
        QuizNum++;

        QuestManager manager = QuestManager.I;
        if (null != manager)
        {
            manager.NotifyObserver(new EventData(EventData.Pattern.SelectGenrePanel, currentQuiz));
        }
    }

    public void Coop2PGenreEntryProcessingRecovery()
    {
        m_coop2PQue.MergePartyAttackQue();
        m_coop2PUI.MovePartyList(true);
        // effectTime is reset to the genre-select time limit after the party attack queue is
        // merged and the party list is moved.
        effectTime = PlayersStatus.I.Coop2PGenreSelectLimitTime();
    }



    private void ChangeStateCoop2PMemberAtkWait()
    {
        // Only the host runs the party attack before entering the member-attack wait state.
        if (Coop2PManager.I.IsHost())
        {
            Coop2PBattlePartyAttack();
        }
        SetState(State.Coop2PMemberAtkWait);
    }
    void DoEnemyCounter()
    {
        EnemyManager enemyManager = EnemyManager.I;
        // A counter starts only when the enemy has one and none is already running, so repeated
        // calls do not restart it.
        if(!enemyManager.HasCounter())
            return 
            ;
        if (enemyManager.IsCountering())
            return;

        enemyManager.DoCounter();
    }
}


//4ターン防衛ライン対応
public partial class QuizManager
{
    /// <summary>
    /// ステートを防衛ライン戦用に切り替えるための初期化処理
    /// </summary>
    private void InitializeDefenseLineBattle()
    {
        // After the camera, the enemy positions and the UI are set up, SingleRaidStart is handled
        // through UpdateSingleRaid with the defense-line type.
        InitializeRaidCameraController();
        EnemyManager.I.SetRaidPos();

        SetupDefenseLineBattleUI();

        SetState(State.SingleRaidStart);
    }

    /// <summary>
    /// 防衛ライン戦用のステート遷移処理
    /// </summary>
    /// <returns></returns>
    private bool UpdateDefenseLineBattle()
    {
        // The HP lock event is checked on every update before the state dispatch.
        InvokeHpLockEvent();

        bool isContinue = false;
        switch (state)
        {
            // These states return false here, so the UpdateSingleRaid cases for Init, Quiz,
            // Correct, SpecialSkillDialog and Menu are never reached from the defense-line battle.
            case State.Init:
            case State.Quiz:
            case State.Correct:
            case State.SpecialSkillDialog:
            case State.Menu:
                isContinue = false;
                break;
            case State.Defense:
                UpdateState_DefenseLineBattle_Defense();
                isContinue = true;
                break;
            default:
                // Every other state, including Talk and the ones UpdateSingleRaid does not list,
                // goes through UpdateSingleRaid, and its result is returned.
                isContinue = UpdateSingleRaid(SINGLE_3D_BATTLE_TYPE.DEFENSE_LINE_BATTLE);
                break;
        }

        // The enemy UI is refreshed on every call, whichever branch ran.
        UpdateDefenseLineBattleEnemyUI();
        
        return isContinue;
    }

    /// <summary>
    /// 敵体力ロックイベントをInvoke
    /// </summary>
    private void InvokeHpLockEvent()
    {
        // While a lock talk is playing (Talk state), no new one starts; at most one queued lock
        // parameter is taken per call.
        if (state == State.Talk)
        {
            return;
        }
        DefenseLineBattleController defBattleController = GetDefenseLineBattleController();
        if (defBattleController == null || defBattleController.HasOnLockHpParam() == false)
        {
            return;
        }
        DefenseLineBattleController.OnLockHpParam lockParam = defBattleController.DequeueOnLockHpParam();
        PlayHpLockTalk(lockParam);
    }

    private void PlayHpLockTalk(DefenseLineBattleController.OnLockHpParam lockParam)
    {
        //最新のロック情報を取得してトーク再生
        CloseAllDialog();
        // The current state is saved before Talk; the close callback restores it, applies the next
        // HP lock ratio, and calls InvokeHpLockEvent again so queued locks play one after another.
        stateBackupDefenceLineBattle = state;
        SetState(State.Talk);
        SetMovePanelUIOutBottom(true);

        TalkStoryManager.OnCloseCompleteDelegte onCloseCompleted =
            () =>
            {
                SetMovePanelUIOutBottom(false);
                SetState(stateBackupDefenceLineBattle);
                EnemyManager.I.SetHpLockPercent(lockParam.enemyId, lockParam.nextLockHpRatio);
                InvokeHpLockEvent();
            };
        // Without talk data the callback runs at once, so the nested InvokeHpLockEvent call can
        // work through further queued locks in the same call.
        if (TalkInfoData.IsNullOrEmpty(lockParam.talkData))
        {
            //トーク情報がないときは、自分で完了通知を呼ぶ
            onCloseCompleted();
            return;
        }

        TalkStoryManager.CreateAndOpen(this.gameObject, onCloseCompleted, lockParam.talkData, true);
    }

    private void CloseAllDialog()
    {
        DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
        if (dialogManager == null)
        {
            return;
        }
        // Open dialogs are closed at once with the RESULT_NO result before the talk starts.
        dialogManager.CloseAllDialogImmediately(DialogManager.RESULT_NO);
    }

    private void SetMovePanelUIOutBottom(bool isOutside)
    {
        if (isOutside)
        {
            MovePanelUIBottomScreenImmediately();
        }
        else
        {
            ReturnPanelUIBottomScreenImmediately();
        }
    }

    private void MovePanelUIBottomScreenImmediately()
    {
        // The hiding flag stops a second call from overwriting the saved position with the hidden
        // one; an inactive panel is not moved and not flagged.
        if (m_isPanelHiding)
        {
            return;
        }

        if (Panel == null)
        {
            return;
        }

        if (!Panel.activeSelf)
        {
            return;
        }

        m_panelPrevPosFromBottomScreen = Panel.transform.localPosition;
        // The panel is moved down to y = -500 in local space.
        Panel.transform.localPosition = new Vector3(0, -500, 0);
        m_isPanelHiding = true;
    }

    private void ReturnPanelUIBottomScreenImmediately()
    {
        if (!m_isPanelHiding)
        {
            return;
        }

        if (Panel == null)
        {
            // If the panel is gone, the flag is still cleared so later hides are not blocked.
            m_isPanelHiding = false;
            return;
        }
        Panel.transform.localPosition = m_panelPrevPosFromBottomScreen;
        m_isPanelHiding = false;
    }

    /// <summary>
    /// バトルUIを全部アクティブ化するか
    /// </summary>
    /// <param name="isActive"></param>
    private void SetActiveAllBattleUI(bool isActive)
    {
        if (gameMan == null) return;
    }

    /// <summary>
    /// 耐久戦UIのUpdate
    /// </summary>
    private void UpdateDefenseLineBattleEnemyUI()
    {
        if (m_raidUI != null)
        {
            Enemy[] raidEnemys = EnemyManager.I.GetRaidEnemys();
            for (int i = 0; i < raidEnemys.Length; i++)
            {
                m_raidUI.UpdateUI(raidEnemys[i]);
            }
        }
    }

    /// <summary>
    /// 防衛戦ステート
    /// </summary>
    private void UpdateState_DefenseLineBattle_Defense()
    {
        DeckManager dMgr = DeckManager.GetInstance();

        //全員死亡したら終了
        if (EnemyManager.I.IsRaidEnemyDeadAnyOne()
            && effectTime <= 0)
        {
            // The death check applies only while effectTime is at or below zero; since effectTime
            // grows by the frame time later in this method, that means before the cycle's timing
            // has started.
            SetState(State.RaidEnemyDie);
            return;
        }

        if (EnemyPassiveManager.I.IsUsePassive(EnemyPassiveManager.ActionTiming.Defence, false))
        {
            StartCoroutine(PassiveRoutine(EnemyPassiveManager.ActionTiming.Defence));
            // A Defence-timing passive takes priority over the rest of the cycle; Defense is saved
            // in state_backup before the Passive state starts.
            state_backup = State.Defense;
            SetState(State.Passive);
        }
        else
        {
            // SetupTurn runs once per defense cycle; the flag is cleared only when the cycle hands
            // off to Reflection.
            if (m_IsEnemySetupTurn == false)
            {
                EnemyManager.I.SetupTurn();
                m_IsEnemySetupTurn = true;
            }

            // An enemy attack is issued only while effectTime is not positive and the deck is not
            // in game over, unless a death-awake resurrection is active; after the increment
            // below, no further attack is issued until effectTime is reset.
            if (effectTime <= 0 && (!dMgr.IsGameOver() || dMgr.IsInvokeResurrectionDeathAwake()))
            {
                EnemyManager.I.EnemyAttack();
            }

            effectTime += Time.deltaTime;
            // The cycle ends only when the interval has passed, no enemy attack is requested or
            // running, all enemies are idle or disabled, all cards are idle and no counter is
            // running.
            bool flag = true;
            if (effectTime < PANEL_SELECT_ACT_INTERVAL)
            {
                flag = false;
            }

            if (EnemyManager.I.IsAttackRequesing())
            {
                flag = false;
            }

            if (EnemyManager.I.IsAttacking())
            {
                flag = false;
            }

            if (EnemyManager.I.IsIdleOrDisableAll() == false)
            {
                flag = false;
            }

            if (dMgr.IsAllIdle() == false)
            {
                flag = false;
            }

            if (EnemyManager.I.IsCountering())
            {
                flag = false;
            }

            if (flag == true)
            {
                DefenseLineBattleController defenseLineBattleController = QuizManager.I.GetDefenseLineBattleController();
                if (defenseLineBattleController != null &&
                    defenseLineBattleController.IsMaxProgress())
                {
                    // At maximum defense-line progress the battle goes to game over, with
                    // TurnStart stored as the state to return to.
                    m_raidGameOverRetState = State.TurnStart;
                    ChangeGameOver();
                }
                else
                {
                    if (CheckDeathAwakeInvoke())
                    {
                        // Returning on a death-awake invoke leaves m_IsEnemySetupTurn set, so
                        // SetupTurn is not repeated when the cycle resumes.
                        return;
                    }
                    dMgr.PrepareReflection();    //反射ダメージを用意
                    if (dMgr.HasReflection())
                    { //反射マス情報記憶
                        dMgr.DoReflection();              //反射マス情報反映
                        ActivatePassedReflectionStateFlag();
                    }
                    // state_backup stores Defense before Reflection, so the reflection step can
                    // return to this state.
                    state_backup = state;
                    SetState(State.Reflection);    //Reflectionステートへ
                    m_IsEnemySetupTurn = false;
                }

            }
        }
    }

    /// <summary>
    /// 防衛ライン用のUI生成
    /// </summary>
    private void SetupDefenseLineBattleUI()
    {
        UnityEngine.Object.Destroy(m_raidUI);
        m_raidUI = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/DefenseLineBattleUI"))).GetComponent<DefenseLineBattleUI>();
        m_raidUI.transform.parent = GameManager.I.battleUI.transform;
        m_raidUI.transform.localPosition = new Vector3(0, 0, -220f);
        m_raidUI.transform.localScale = Vector3.one;

        //レイドの敵オブジェクト数だけ渡してあげる
        ArrayList raidEnemy = QuizManager.I.GetRaidEnemy();
        // A null raid enemy list gives the UI zero enemy slots.
        int raidCount = raidEnemy == null ? 0 : raidEnemy.Count;

        m_raidUI.Init(raidCount);
        m_raidUI.SetActiveEnemyUI(false);
    }
}


//単発レイド対応
public partial class QuizManager
{
    //単発戦闘初期化
    private void SingleRaidInitialize()
    {
        InitializeRaidCameraController();

        EnemyManager enMgr = EnemyManager.GetInstance();
        QuestStep step = GameManager.GetInstance().GetCurrentQuestStepData().GetRaidQuestStep();

        // The enemy count stays 0 when the raid step or its enemy data list is missing.
        int enemyNum = 0;
        if (step != null && step.battleEnemyData != null && step.battleEnemyData.enemyDataList != null)
        {
            enemyNum = step.battleEnemyData.enemyDataList.Count;
        }

        enMgr.SetRaidPos();

        UnityEngine.Object.Destroy(m_raidUI);
        m_raidUI = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/SingleRaidUI"))).GetComponent<SingleRaidBattleUI>();
        m_raidUI.transform.parent = GameManager.I.battleUI.transform;
        m_raidUI.transform.localPosition = new Vector3(0, 0, -220f);
        m_raidUI.transform.localScale = Vector3.one;
        m_raidUI.Init(enemyNum);
        m_raidUI.SetActiveEnemyUI(false);

        m_singleRaidPanelStickIndex = new List<List<int>>();
        // Four entries, for pages 0 to 3, each hold two indices; pages 0 and 3 use {1, 2} and
        // pages 1 and 2 use {0, 3}.
        m_singleRaidPanelStickIndex.Add(new List<int>() { 1, 2 });	//0ページ
        m_singleRaidPanelStickIndex.Add(new List<int>() { 0, 3 });	//1ページ
        m_singleRaidPanelStickIndex.Add(new List<int>() { 0, 3 });	//2ページ
        m_singleRaidPanelStickIndex.Add(new List<int>() { 1, 2 });	//3ページ

        InitializeStickInfoList();

        m_singleRaidPanelEffectOriginal = CreateSingleRaidStickPanelEffect();
        // The stick panel effect is kept inactive as a template.
        m_singleRaidPanelEffectOriginal.SetActive(false);


        //解答時間集計データ初期化
        InitAnswerTimeList();

        //選択パネルインデックス記憶情報初期化
        InitSelectPanelIndexList();

        m_genrePanelSample = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/GenrePanelSample"))).GetComponent<GenrePanel>();
        m_genrePanelSample.transform.parent = GetTargetQuizUINumber().transform;
        m_genrePanelSample.transform.localPosition = new Vector3(245, -25, 0);
        m_genrePanelSample.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        // The genre panel sample starts hidden; its child sprites and text root are looked up once
        // below and kept in fields.
        m_genrePanelSample.gameObject.SetActive(false);

        m_genrePanelSampleSphere = m_genrePanelSample.gameObject.FindChildWithAll("GenreSphere").GetComponent<exSprite>();
        m_genrePanelSampleCircle = m_genrePanelSample.gameObject.FindChildWithAll("GenreCircle").GetComponent<exSprite>();
        m_genrePanelSampleAddSphere = m_genrePanelSample.gameObject.FindChildWithAll("GenreSphere_Add").GetComponent<exSprite>();
        m_genrePanelSampleAddCircle = m_genrePanelSample.gameObject.FindChildWithAll("GenreCircle_Add").GetComponent<exSprite>();
        m_genrePanelSampleQuizType = m_genrePanelSample.gameObject.FindChildWithAll("QuizType").GetComponent<exSprite>();


        m_genrePanelSampleTextRoot = m_genrePanelSample.gameObject.FindChildWithAll(GenrePanel.GENRE_TEXT_ROOT);

        m_totalQuizNumText = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/SingleRaidTotalQuizNum"))).GetComponent<SingleRaidTotalQuizNumText>();
        m_totalQuizNumText.transform.parent = GetTargetQuizUINumber().transform;
        m_totalQuizNumText.transform.localPosition = new Vector3(0, -69, 0);
        m_totalQuizNumText.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

        // m_totalQuizTime starts at kDefaultQuizTime before the raid start state is entered.
        m_totalQuizTime = kDefaultQuizTime;
        SetState(QuizManager.State.SingleRaidStart);
    }

    //解答時間集計データ初期化
    private void InitAnswerTimeList()
    {
        // Answer times are zeroed in place; a null array is left as it is, and its length is fixed
        // elsewhere.
        if (m_answerTimeList != null)
        {
            for (int i = 0; i < m_answerTimeList.Length; i++)
            {
                m_answerTimeList[i] = 0;
            }
        }
    }

    //クイズ回答時間記録データゲッター
    private float GetCurrentQuizAnswerTime()
    {

        if (m_answerTimeList != null)
        {
            // An index out of range, or a null array, gives DefaultQuizTime rather than 0, unlike
            // GetPrevQuizAnswerTime.
            if (m_currentQuizNum >= 0 && m_currentQuizNum < m_answerTimeList.Length)
            {
                return m_answerTimeList[m_currentQuizNum];
            }

            return DefaultQuizTime;
        }
      
        return DefaultQuizTime;
    }


    private float GetPrevQuizAnswerTime(int quizNum)
    {
        // The entry before quizNum is read; for quizNum 0 the index is -1, so 0 is returned.
        int prevCount = quizNum - 1;

        if (m_answerTimeList != null)
        {
            if (prevCount >= 0 && prevCount < m_answerTimeList.Length)
            {
                return m_answerTimeList[prevCount];
            }

            return 0;
        }

        return 0;
    }

    //クイズ回答時間セッター
    private void SetCurrentQuizAnswerTime(float time)
    {
        if (m_answerTimeList != null)
        {
            if (m_currentQuizNum >= 0 && m_currentQuizNum < m_answerTimeList.Length)
            {
                m_answerTimeList[m_currentQuizNum] = time;
            }
        }
    }

    //クイズ回答時間集計処理 (現在クイズ以降のクイズは引くだけなので、いらん時はいらん)
    private float GetTotalPreQuizAnswerTime()
    {
        float allPreTime = 0;

        //開始1以降の回答時間だけ積み上げ
        for(int i = m_currentQuizNum;i > 0;i--)
        {
            allPreTime += GetPrevQuizAnswerTime(i);
        }

        return allPreTime;
    }

    //開始クイズ０以前
    private float GetSingleRaidQuizTotalAnswerTime()
    {
        float totalTime = 0;
        // Unlike GetTotalPreQuizAnswerTime, this sum includes the current quiz's entry, so for
        // current quiz 1 it adds entries 0 and 1.
        for(int i = 0;i <= m_currentQuizNum;i++)
        {
            if (m_answerTimeList != null)
            {
                if (i < m_answerTimeList.Length)
                {
                    totalTime += m_answerTimeList[i];
                }

                continue;
            }

            continue;
        }
        return totalTime;
    }

    //クイズ解答時間の取得データまで値を持っていく処理
    private void TimeStampAnswerTime()
    {
        // The quizzes share one clock, so the current quiz's time is the default time minus
        // earlier answers minus the time left. For example, with 60 as the default, 10 + 15
        // seconds used earlier and 20 left, 15 is stored.
        float result = DefaultQuizTime - GetTotalPreQuizAnswerTime() - GetQuizRestTime();
        SetCurrentQuizAnswerTime(result);
    }

    //選択パネルインデックス記憶情報初期化＆Suffle後の位置取得
    private void InitSelectPanelIndexList()
    {

        if (m_selectPanelIndexList != null)
        {
            for (int i = 0; i < m_selectPanelIndexList.Length; i++)
            {
                // -1 marks an entry with no selected panel recorded.
                m_selectPanelIndexList[i] = -1;
            }
        }
    }

    //リフレクションはTurnStateでやってるので

    /// <summary>
    /// 単発レイドバトル用ステート遷移処理
    /// </summary>
    /// <returns></returns>
    private bool UpdateSingleRaid(SINGLE_3D_BATTLE_TYPE single3dBattleType)
    {
        bool isContinue = false;
        // Each listed state runs its handler and returns true; any other state returns false
        // without being handled.
        switch (state)
        {
            case State
            .SingleRaidStart:
                UpdateState_SingleRaid_SingleRaidStart(single3dBattleType);
                isContinue = true;
                break;
			case State
			.TurnStart:
				UpdateState_SingleRaid_TurnStart(single3dBattleType);
				isContinue = true;
				break;
            case State
            .Init:
                UpdateState_SingleRaid_Init();
                isContinue = true;
                break;
            case State
            .Menu:
                UpdateState_SingleRaid_Menu();
                isContinue = true;
                break;
            case State
            .Quiz:
                UpdateState_SingleRaid_Quiz();
                isContinue = true;
                break;
            case State
            .Correct:
                UpdateState_SingleRaid_Correct();
                isContinue = true;
                break;
            case State
            .Incorrect:
                UpdateState_SingleRaid_Incorrect();
                isContinue = true;
                break;
            case State
            .GenreSelect:
                UpdateState_SingleRaid_GenreSelect(single3dBattleType);
                isContinue = true;
                break;
            case State.GenreEntry:
                UpdateState_SingleRaid_GenreEntry(single3dBattleType);
                isContinue = true;
                break;
            case State
            .SpecialSkillDialog:
                UpdateState_SingleRaid_SpecialSkillDialog();
                isContinue = true;
                break;
            case State
            .SingleRaidNextQuiz:
                UpdateState_SingleRaid_SingleRaidNextQuiz();
                isContinue = true;
                break;
            case State
            .SingleRaidNextQuizWait:
                UpdateState_SingleRaid_SingleRaidNextQuizWait();
                isContinue = true;
                break;
            default:
                isContinue = false;
                break;
        }

        //単発レイドの場合のみ敵UIをアプデ
        if (single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL)
        {
            // Only the stick-panel type refreshes the enemy UI here; the defense-line battle
            // refreshes its own UI after its dispatch.
            UpdateSingleRaidEnemyUI();
        }
        return isContinue;
    }

    /// <summary>
    /// 耐久戦UIのUpdate
    /// </summary>
    private void UpdateSingleRaidEnemyUI()
    {
        if (m_raidUI != null)
        {
            Enemy[] raidEnemys = EnemyManager.I.GetRaidEnemys();
            for (int i = 0; i < raidEnemys.Length; i++)
            {
                m_raidUI.UpdateUI(raidEnemys[i]);
            }
        }
    }

    /// <summary>
    /// 単発レイドでのステート遷移追加分
    /// </summary>
    private void UpdateState_SingleRaid_SingleRaidStart(SINGLE_3D_BATTLE_TYPE single3dBattleType)
    {
        //遷移用イベントをスタック
        foreach (Enemy enemy in EnemyManager.I.GetRaidEnemys())
        {
            // Each raid enemy is activated and prepared to appear; in the defense-line battle its
            // HP lock is also set up here.
            enemy.SetActiveRaidBoss(true);
            enemy.SetupAppearRaidBoss();

            if (single3dBattleType == SINGLE_3D_BATTLE_TYPE.DEFENSE_LINE_BATTLE)
            {
                DefenseLineBattleController defenseLineBattleController = QuizManager.I.GetDefenseLineBattleController();
                if (defenseLineBattleController != null)
                {
                    defenseLineBattleController.InitEnemyHpLock(enemy);
                }
            }
        }

        PlayEncountCameraRaid();

        DeckManager.GetInstance().CardApear(5.0f);

        // Encount is set only after the raid camera and the card appearance have been started.
        SetState(State.Encount);
    }
}
