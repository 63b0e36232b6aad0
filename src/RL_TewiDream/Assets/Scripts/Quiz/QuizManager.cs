/*
 * Drives one battle's turn loop frame by frame. Update first applies raid-wide gates: a lost
 * socket freezes the frame, and a pending enemy-death sync request jumps to RaidEnemyDieSync. It
 * then ticks a nested state object and quest screen effects, and hands coop, single raid and
 * defense-line battles to their own updaters. The rest is a switch on `state`: each case polls
 * DeckManager, EnemyManager, RaidManager and other singletons and calls SetState once its phase is
 * done, covering a turn from TurnStart through genre selection, the quiz, answer effects, attacks,
 * defense, reflection, buff processing and TurnEnd. Interrupting states record their return target
 * in state_backup, and the timer field effectTime is shared by many cases. In raids (IsDefender)
 * several phases end with a leader-and-member handshake over m_webSocket.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton< QuizManager >
{
    /// <summary>
    /// Runs once per frame as the MonoBehaviour Update. Many branches end with return instead of
    /// break, and only frames that leave the switch through break reach the raid enemy UI refresh
    /// at the bottom, so a return inside a case also skips that refresh for the frame.
    /// </summary>
    private void Update()
    {
        // In a raid, a missed heartbeat or a closed socket stops the whole frame here, so neither
        // the nested state object nor any case runs. The exception is when RaidManager reports
        // single play, where there is no peer to wait for.
        if (gameMan.IsDefender())
        {
            if (m_webSocket.IsHeartbeatDisconnected || !m_webSocket.IsConnect())
            {
                if (!EL_Singleton<RaidManager>.GetInstance().IsSinglePlay)
                {
                    return;
                }
            }
            // A pending enemy-death sync request is held while a special skill, its dialog or the
            // genre move is running. The flag is cleared and the state forced to RaidEnemyDieSync
            // only on a frame outside those three states, so those phases are never cut off by it.
            if (state != State.SpecialSkillDialog && state != State.SpecialSkill && state != State.GenreMove)
            {
                if (m_RaidEnemyDeadCache.isEnemyDieSyncChangeReq)
                {
                    m_RaidEnemyDeadCache.isEnemyDieSyncChangeReq = false;
                    SetState(State.RaidEnemyDieSync);
                }
            }
        }
        // `_state` is a separate state object whose Update returns the object to run next.
        // Assigning the return value lets one object hand off to another, and a null return stops
        // it from running on later frames.
        if (_state != null)
        {
            _state = _state.Update();
        }

        // Quest camera twirls are advanced every frame regardless of the quiz state, for as long
        // as QuestManager's twirl flag stays set.
        if (EL_Singleton<QuestManager>.GetInstance().m_twirlFlag)
        {
            foreach (CameraQuestTwirl c in EL_Singleton<QuestManager>.GetInstance().m_twirlList)
            {
                c.UpdateQuestTwirl();
            }
        }
        // The noise effect animates only during genre selection; in every other state it is
        // switched off again each frame, so leaving GenreSelect turns it off on the next frame.
        if (EL_Singleton<QuestManager>.GetInstance().m_noiseFlag && EL_Singleton<QuestManager>.GetInstance().m_noise != null)
        {
            if (state == State.GenreSelect)
            {
                EL_Singleton<QuestManager>.GetInstance().m_noise.UpdateNoise();
            }
            else
            {
                EL_Singleton<QuestManager>.GetInstance().m_noise.setNoiseEnable(false);
            }
        }

        // Two-player coop has its own per-frame update and returns here, so none of the switch
        // below and no raid UI refresh runs in that mode.
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            UpdateCoop2P();
            return;
        }

        // Single raids and defense-line battles get the frame first: on frames where their updater
        // returns true the switch is skipped, and when it returns false the normal state machine
        // below still runs.
        if (gameMan.IsSingleRaid() && UpdateSingleRaid(SINGLE_3D_BATTLE_TYPE.STICK_PANEL))
        {
            return;
        }

        if (gameMan.IsDefenseLineBattle() && UpdateDefenseLineBattle())
        {
            return;
        }

        // Looked up once per frame for the AnswerSkill and ExAwakeSupporterPanelChangeActionInit
        // cases. It is null when DeckManager is not valid or reports no such supporter, and both
        // of those cases check for null before using it.
        var exAwakeSupporter = EL_Singleton<DeckManager>.IsValid() ? EL_Singleton<DeckManager>.I.GetExAwakeSupporter() : null;
        // Each case handles one phase. A case that is not ready simply breaks and is entered again
        // next frame, so most cases are written as repeated polls. effectTime is one shared field
        // whose meaning varies by case: some count it up with deltaTime, some count it down, and
        // Correct compares it with Time.time.
        switch (state)
        {
            case State.Awake:
                {
                    // Awake returns rather than breaks, so the raid enemy UI refresh at the end of
                    // Update is skipped as well while the battle has not started.
                    return;
                }
            case State.RaidWaitMemberReady:
                {
                    break;
                }
            case State.Encount:
                {
                    // In a raid, the old shout window is forced open once accumulated encounter
                    // time passes 1.5 seconds while the com window has not been opened. effectTime
                    // is increased after the test, so the window first opens on the frame after
                    // the total crosses 1.5.
                    if (gameMan.IsDefender())
                    {
                        if (!m_raidUI.GetRaidComCtrl().HasOpened() && effectTime > 1.5f)
                        {
                            m_raidUI.ForceOpenOldShout(true);
                        }
                        effectTime += Time.deltaTime;
                        m_raidUI.SetActiveEmo(true);
                    }

                    // Runs on every frame of the encounter, not just once, so turn-start HP is
                    // re-recorded and the used skill list cleared until the state moves on.
                    EL_Singleton<EnemyManager>.GetInstance().SetTurnStartHP();
                    EL_Singleton<EnemyManager>.GetInstance().ClearTurnUsedSkill();
                    break;
                }
            case State.Init:
                {
                    // Init only forwards each frame to the panel controller; this case itself
                    // never changes the state.
                    m_panelController.InitProgress();
                    break;
                }
            case State.RaidTutorial:
                {
                    break;
                }
            // TurnStart is a chain of gates, each of which can end the frame with return: NPC turn
            // skip, skill-steal swap, AI-triggered death, busy enemies or cards, enemy passive,
            // death awake and kill awake. Only when every gate passes does it reset per-turn
            // flags, run raid setup, check game over and battle end, and finally count down
            // _counter before telling the controllers to start the turn.
            case State.TurnStart:
                {
                    ResetExAwakeSupporterAnswerWindow();
                    UpdateBuffFearState();
                    CheckDestoryMulipleBuff();
                    // An NPC that skips the user's turn sends control straight to GenreSelect,
                    // whose NPC branch then runs the NPC action.
                    var npcMgr = EL_Singleton<NpcManager>.GetInstance();
                    if (npcMgr != null && npcMgr.IsSkipUserTurn())
                    {
                        SetState(State.GenreSelect);
                        return;
                    }

                    // Returning here leaves the state unchanged unless the call changed it, so
                    // TurnStart is re-run from its first gate next frame; the same holds for the
                    // AI-death check below.
                    if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                    {
                        return;
                    }

                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        return;
                    }

                    // The turn does not begin while any enemy is resuming an attack or any enemy
                    // or card is not idle; the frame ends and every earlier gate is evaluated
                    // again on the next one.
                    if (EL_Singleton<EnemyManager>.I.IsResumeAttacking() ||
                        !EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() ||
                        !EL_Singleton<DeckManager>.I.IsAllIdle())
                    {
                        return;
                    }
                    
                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                    // A pending reflection is set up with the current state as its return target.
                    // From this point state may no longer be TurnStart, which is why several later
                    // steps compare state against State.Reflection before running.
                    if (deckMgr.HasReflection())
                    {
                        SetupReflectionState(state, ReflectionType.Default);
                    }

                    EnemyPassiveManager enemyPassiveMgr = EL_Singleton<EnemyPassiveManager>.GetInstance();
                    // Outside raids an active enemy passive interrupts the turn. state_backup
                    // decides where the Passive case returns once the passive flag clears: the two
                    // predation types return to TurnStart and every other passive type resumes at
                    // Defense.
                    if (enemyPassiveMgr.PassiveFlag && !gameMan.IsDefender())
                    {
                        switch (EL_Singleton<EnemyPassiveManager>.I.CurrentPassiveSkillType)
                        {
                            case EnemyPassiveManager.PassiveType.Predation:
                            case EnemyPassiveManager.PassiveType.PredationRePop:
                                this.state_backup = State.TurnStart;
                                break;
                            default:
                                this.state_backup = State.Defense;
                                break;
                        }
                        SetState(State.Passive);
                        return;
                    }
                    
                    if (CheckDeathAwakeInvoke())
                    {
                        return;
                    }

                    // Morale enhance attack-up expiry is checked before kill awake skills, and a
                    // kill awake skill ends the frame; it is skipped while a reflection is active.
                    CheckAtkUpFinishMoraleEnhanceBuff();
                    if (state != State.Reflection &&
                        IsNeedExecuteActionAwakeSkillOnKillEnemy())
                    {
                        ExecuteActionAwakeSkillOnKillEnemy(false);
                        return;
                    }

                    // These per-turn flags are cleared only after every gate above has passed, so
                    // a frame that returned early keeps last turn's values until TurnStart finally
                    // proceeds.
                    m_didSSFindAnswerOnThisTurn = false;
                    m_isAlreadySentSessionRequest = false;
                    m_isSkillBoost = false;

                    // Raid turn-start work: the damage counter is reset, pending submission data
                    // is sent once (the flag is cleared right after sending), and on the first
                    // successful pass enemy timers and UI are initialised.
                    if (gameMan.IsDefender())
                    {
                        EL_Singleton<RaidManager>.GetInstance().ResetDamageCounter();

                        if (m_canSendSubmissionData)
                        {
                            SendSubmissionData();
                            m_canSendSubmissionData = false;
                        }

                        // m_raidInitFlag is set only at the end of this block, so the block runs
                        // until it completes once. If the socket is down outside single play, the
                        // frame returns before the flag is set and initialisation is retried next
                        // frame.
                        if (!m_raidInitFlag)
                        {
                            if (!m_webSocket.IsConnect() &&
                                !EL_Singleton<RaidManager>.GetInstance().IsSinglePlay)
                            {
                                return;
                            }

                            Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
                            for (int i = 0; i < enemys.Length; i++)
                            {
                                Enemy e = enemys[i];
                                // Each raid enemy's attack timer slot is addressed by its
                                // enemyIndex and shows that enemy's currentTurn.
                                m_raidUI.SetAttackTimer(e.RaidEnemyCtrl.enemyIndex, e.param.currentTurn);
                            }
                            EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(true);
                            m_raidUI.SetActiveEnemyUI(true);
                            m_raidInitFlag = true;

                            // After a reconnect with a raid enemy already dead, the turn list,
                            // deck, genre panel, enemy UI and time-bomb buff display are hidden.
                            // Both death-end flags end up true, so RaidEnemyDieWait proceeds on
                            // its first frame without waiting for an animation or camera. The
                            // break skips the rest of TurnStart.
                            if (m_isRaidReconnect)
                            {
                                if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                                {
                                    m_isRaidDieAnimEnd = false;
                                    m_isRaidDieCamEnd = false;
                                    this.m_raidBattleTurnList.close();
                                    deckMgr.HideMove(DeckManager.DeckHideType.TimeOver_QuestionOut, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart);
                                    DisappearGenrePanel();
                                    m_raidUI.SetActiveEnemyUI(false);
                                    EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(false);
                                    m_isRaidDieCamEnd = true;
                                    m_isRaidDieAnimEnd = true;
                                    SetState(State.RaidEnemyDieWait);
                                    break;
                                }
                                // Angry mode is reapplied from reconnect data per enemy.
                                // ReconnectData.m_enemyDataList must hold at least as many entries
                                // as GetRaidEnemys returned, in the same order, because both are
                                // read with the same index.
                                for (int i = 0; i < enemys.Length; i++)
                                {
                                    if (EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList[i].isAngry)
                                    {
                                        RaidCheckAngryModeTiming(i, false);
                                    }
                                }
                            }
                        }

                        // Each raid turn then refreshes resurrection counts, died members' avatar
                        // motions, member answers and the deck's died state.
                        if (this.m_raidBattleTurnList != null)
                        {
                            this.m_raidBattleTurnList.RefreshResurrectionCount();
                        }

                        RequestDiedMemberAvatarMotion();
                        ResetRaidMemberAnswers();
                        deckMgr.ResetDiedState();
                    }

                    if (state != State.Reflection &&
                        SupporterKillRewardAction())
                    {
                        return;
                    }

                    // Game over at turn start: in a raid the state to return to after resurrection
                    // is recorded as TurnStart. After ChangeGameOver the frame ends unless
                    // IsRaidResurrectionWait reports true, in which case TurnStart continues
                    // below.
                    if (deckMgr.IsGameOver())
                    {
                        if (gameMan.IsDefender())
                        {
                            m_raidGameOverRetState = State.TurnStart;
                        }
                        ChangeGameOver(false);
                        if (!IsRaidResurrectionWait())
                        {
                            return;
                        }
                    }

                    // Endless battles can finish here, either because all enemies are finished or
                    // because the endless data reports the battle over; the check is skipped while
                    // a reflection is active.
                    if (state != State.Reflection)
                    {
                        EndlessBattleData endlessBattleData = EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData();
                        if (endlessBattleData != null)
                        {
                            bool isBattleFinish = false;
                            isBattleFinish = endlessBattleData.IsBattleFinish();
                            if (EL_Singleton<EnemyManager>.GetInstance().IsFinish() || isBattleFinish)
                            {
                                this.FinishBattle();
                                return;
                            }
                        }
                    }

                    if (gameMan.IsDefender())
                    {
                        // A dead raid enemy sends an enemy-death sync and ends TurnStart for this
                        // frame with break, so the raid UI refresh still runs.
                        if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                        {
                            m_webSocket.SendEnemyDieSync();
                            break;
                        }

                        // When this client is the current genre selector and the com window is
                        // open, emotes are closed so the selection UI is not covered.
                        if (CheckSelectorMyself())
                        {
                            if (m_raidUI.GetRaidComCtrl().HasOpened())
                            {
                                m_raidUI.ForceCloseEmo();
                            }
                        }

                        CheckRaidAsyncCommand();
                        m_isAllReadyShowSelector = false;
                    }

                    // _counter counts down in seconds. Once it reaches zero the quiz and panel
                    // controllers are told to start the turn, on every frame from then on, and the
                    // displayed turn becomes QuizNum + 1 (QuizNum 0 shows 1). Leaving TurnStart
                    // and resetting _counter are not done in this case.
                    _counter -= Time.deltaTime;
                    if (_counter <= 0.0f)
                    {
                        m_viewTurnIndex = QuizNum + 1;
                        m_quizController.TurnStartProgress();
                        m_panelController.TurnStartProgress();
                    }
                    break;
                }
            case State.GenreEntry:
                {
                    // GenreEntry repeats the reflection setup and kill awake check of TurnStart
                    // before waiting for the genre panels.
                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                    if (deckMgr.HasReflection())
                    {
                        SetupReflectionState(state, ReflectionType.Default);
                    }

                    // The panel count is zeroed on every frame of GenreEntry.
                    m_genrePanelCount = 0;
                    CheckAtkUpFinishMoraleEnhanceBuff();
                    if (state != State.Reflection &&
                        IsNeedExecuteActionAwakeSkillOnKillEnemy())
                    {
                        // m_doingActionAwakeSkill is set before returning, so the next GenreEntry
                        // frame treats the entry as finished even if panel buttons are still
                        // enabled.
                        ExecuteActionAwakeSkillOnKillEnemy(false);
                        m_doingActionAwakeSkill = true;
                        return;
                    }

                    // Entry counts as finished when no genre panel's EX2D_Button is enabled; a
                    // single enabled button keeps the case waiting.
                    bool isFinishPanelAnimation = true;
                    foreach (var genre in this.m_genrePanelObj)
                    {
                        if (genre.GetComponent< EX2D_Button >().ButtonEnable)
                        {
                            isFinishPanelAnimation = false;
                            break;
                        }
                    }

                    // Three ways out: the panel test above, a re-entry after a panel bomber, or a
                    // return from a kill awake skill. Both flags are cleared here, so each lets
                    // one entry through.
                    if (isFinishPanelAnimation || m_afterPanelBomber || m_doingActionAwakeSkill)
                    {
                        m_doingActionAwakeSkill = false;
                        if (EL_Singleton< GameManager >.GetInstance().IsDefender())
                        {
                            m_raidQue.MergePartyAttackQue();
                            m_raidUI.MovePartyList(true);
                            AppearCamAttachObj(false);
                        }

                        m_panelController.GenreEntryProgress();
                        EL_Singleton< DeckManager >.GetInstance().SetEnableAllCardButton(true);
                        this.SetState(State.GenreSelect);
                        // In a raid, effectTime enters GenreSelect preset to the constant below
                        // instead of zero, except when the entry came from a panel bomber.
                        if(EL_Singleton< GameManager >.GetInstance().IsDefender() &&
                            !m_afterPanelBomber)
                        {
                            effectTime = NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y;
                        }
                        m_afterPanelBomber = false;
                    }
                    break;
                }
            // GenreSelect runs every frame while a genre is chosen. Order matters: panel bomber
            // re-entry and cut-ins first, then panel progress, NPC actions, enemy activity,
            // reflection and death checks, game over, supporter and talk interruptions, battle
            // end, and finally raid selector logic and tap checks.
            case State.GenreSelect:
                {
                    if(m_afterPanelBomber)
                    {
                        // After a panel bomber the genre entry is set up again and the frame ends;
                        // GenreEntry then clears m_afterPanelBomber.
                        SetupGenreEntry(true);
                        return;
                    }

                    if(IsPlayCutInEffectDataAsset(CutInEffectData.CutInPlace.GenreSelect))
                    {
                        PlayCutInEffectDataAsset();
                        return;
                    }

                    // Nothing after this runs until the panel controller reports its select
                    // progress complete.
                    m_panelController.GenreSelectProgress();
                    if (!m_panelController.IsGenreSelectProgressEnd())
                    {
                        return;
                    }

                    var npcMgr = EL_Singleton<NpcManager>.GetInstance();
                    // An NPC action at genre select moves to NpcSkill. In mystic mode the action
                    // is started at once, all genre panel tweens are paused and the selector
                    // hidden; NpcSkill resumes them when the NPC returns to GenreSelect. Otherwise
                    // the action runs as a coroutine and the selector is hidden only if the NPC
                    // skips the user's turn.
                    if (npcMgr != null && npcMgr.IsNeedNpcAction(State.GenreSelect))
                    {
                        state_backup = State.NpcSkill;
                        SetState(State.NpcSkill);
                        if(npcMgr.GetIsMySticMareMode())
                        {
                            npcMgr.ExecuteNpcAction();
                            for (int i = 0; i < m_genrePanelObj.Length; ++i)
                            {
                                if (null != m_genrePanelObj[i])
                                {
                                    iTween.Pause(m_genrePanelObj[i].gameObject, true);
                                }
                            }
                            this.m_genreSelect.SetActive(false);
                            this.HideWindowForNPCSkill();
                        }
                        else
                        {
                            StartCoroutine(EL_Singleton<NpcManager>.GetInstance().NpcSkillRoutine());
                            if(EL_Singleton<NpcManager>.GetInstance().IsSkipUserTurn())
                            {
                                m_genreSelect.SetActive(false);
                            }
                        }
                        return;
                    }

                    // While an enemy is resuming an attack, a passive is active or an enemy is
                    // attacking, the rest of genre select waits; break is used, so the raid UI
                    // refresh still runs.
                    if (EL_Singleton<EnemyManager>.I.IsResumeAttacking() ||
                        EL_Singleton<EnemyPassiveManager>.I.PassiveFlag)
                    {
                        break;
                    }

                    if (EL_Singleton<EnemyManager>.I.IsAttacking())
                    {
                        break;
                    }
                    QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();
                    if (questMgr != null &&
                        questMgr.IsReserveMapAngryEffect)
                    {
                        questMgr.EmitReservedMapAngryEffect();
                    }

                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                    if (deckMgr.HasReflection())
                    {
                        SetupReflectionState(state, ReflectionType.Default);
                    }

                    if (deckMgr.CheckSSStealAfterSkillChage())
                    {
                        return;
                    }

                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        return;
                    }

                    CheckAtkUpFinishMoraleEnhanceBuff();
                    if (state != State.Reflection &&
                        IsNeedExecuteActionAwakeSkillOnKillEnemy())
                    {
                        ExecuteActionAwakeSkillOnKillEnemy(false);
                        return;
                    }

                    // In tournaments, a click closes the clear window and destroys the flactal
                    // window of the PVN manager matching the mode; a null manager is skipped.
                    if (EL_Singleton<GameManager>.GetInstance().IsTournament() && Input.GetMouseButtonDown(0))
                    {
                        GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
                        switch (mode)
                        {
                            case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                                if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null)
                                {
                                    EL_Singleton<EventPvnBattleManager>.GetInstance().CloseClearWindow();
                                    EL_Singleton<EventPvnBattleManager>.GetInstance().DestroyFlactalWindow();
                                }
                                break;
                            default:
                                if (EL_Singleton<PvnBattleManager>.GetInstance() != null)
                                {
                                    EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
                                    EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
                                }
                                break;
                        }
                    }
                    if (CheckDeathAwakeInvoke())
                    {
                        return;
                    }

                    // Game over is acted on only when no GameOverManager exists or it is not yet
                    // initialised. Raid and single 3D battles record GenreSelect as the state to
                    // return to after resurrection.
                    if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        bool gameOverComplete = false;
                        if(EL_Singleton<GameOverManager>.GetInstance() != null)
                        {
                            if(!EL_Singleton<GameOverManager>.GetInstance().isInitialized)
                            {
                                gameOverComplete = true;
                            }
                        }
                        else
                        {
                            gameOverComplete = true;
                        }
                        if(gameOverComplete)
                        {
                            if (EL_Singleton<GameManager>.GetInstance().IsDefender() ||
                                EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle())
                            {
                                m_raidGameOverRetState = State.GenreSelect;
                            }
                            ChangeGameOver(false);
                            if (!IsRaidResurrectionWait())
                            {
                                return;
                            }
                        }
                    }

                    // While IsSaverArrive reports true, the frame ends here.
                    if (EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
                    {
                        return;
                    }

                    if (state != State.Reflection &&
                        SupporterKillRewardAction())
                    {
                        return;
                    }

                    // The ex-awake supporter panel change and in-battle talk each interrupt
                    // selection. GenreSelect is saved in state_backup and card buttons are
                    // disabled; the panel change returns through its callback to state_backup, and
                    // TalkInBattle returns straight to GenreSelect.
                    if (state != State.Reflection && CheckAndShowExAwakeSupporterProgressState())
                    {
                        state_backup = state;
                        SetState(State.ExAwakeSupporterPanelChangeActionInit);
                        EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(false);
                        return;
                    }

                    if(state != State.Reflection && IsNeedShowTalkInBattle())
                    {
                        ShowTalkInBattle();
                        state_backup = state;
                        SetState(State.TalkInBattle);
                        EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(false);
                        return;
                    }

                    // Supporter UI buttons are re-enabled every frame, but only after every
                    // interruption above has been ruled out.
                    SetEnableSupporterUIButton(true);

                    if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
                    {
                        FinishBattle();
                        return;
                    }

                    // A dead raid enemy in a raid sends a death sync; in a single 3D battle the
                    // case goes straight to RaidEnemyDie without any network step. Otherwise
                    // normal selection continues.
                    if (this.gameMan.IsDefender() &&
                        EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                    {
                        m_webSocket.SendEnemyDieSync();
                    }
                    else if (EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle() &&
                        EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne()) 
                    {
                        SetState(State.RaidEnemyDie);
                    }
                    else
                    {
                        if (!EL_Singleton<EnemyManager>.GetInstance().IsDead())
                        {
                            //敵が倒された場合Notifyは不要
                            QuestManager q = EL_Singleton<QuestManager>.GetInstance();
                            if (q != null)
                            {
                                q.NotifyObserver(new EventData(EventData.Pattern.GenreEntry, null));
                            }
                        }

                        // Raid selection: member commands are processed first; a queued panel
                        // change or a non-Answer member skill takes priority over choosing. Then
                        // the selector is moved past a logged-out or dead member, and then the
                        // chosen genre is polled.
                        if (gameMan.IsDefender())
                        {
                            CheckRaidAsyncCommand();
                            RaidBattlePartyAttack();
                            RaidBattlePartyDie();

                            // Panel changes are played one per pass through RaidPanelChange and
                            // RaidPanelChangeWait, which removes the head entry and returns here,
                            // so a queue of three changes takes three passes.
                            if (m_raidPanelChange.Count > 0)
                            {
                                SetState(State.RaidPanelChange);
                                break;
                            }

                            // Only the head member skill is examined. An Answer-type skill at the
                            // head stays queued and does not block selection; RaidWaitMemberAnswer
                            // runs any queued skill. m_raidSkillState records GenreSelect so
                            // RaidMemberSkillWait can return here.
                            if (m_raidMemberSkill.Count > 0 &&
                                    m_raidMemberSkill[0].data.skillType != RaidSkillData.SkillType.Answer)
                            {
                                m_raidSkillState = state;
                                SetState(State.RaidMemberSkill);
                                break;
                            }

                            var data = GetSelectorData(m_genreSelectNo);
                            // If the current selector has logged out or died, selection passes to
                            // the next member. When the index changed, the turn list is reopened
                            // on the new selector, and the member and status watch timers restart
                            // either way.
                            if (data.isLogout || data.isDied)
                            {
                                int backNo = m_genreSelectNo;
                                NextGenreSelecter();
                                if (CheckSelectorMyself())
                                {
                                    m_raidUI.ForceCloseEmo();
                                }
                                if (backNo != m_genreSelectNo)
                                {
                                    this.m_raidBattleTurnList.close();
                                    this.m_raidBattleTurnList.show(GetSelectorData(m_genreSelectNo).memberID, false);
                                }
                                EL_Singleton<RaidMemberWatcher>.GetInstance().ResetTimer();
                                EL_Singleton<RaidStatusWatcher>.GetInstance().ResetTimer();
                            }
                            // pollingGenreSelect returns -1 while nothing is chosen; any other
                            // value is the genre index handed to DecideGenre, after which
                            // m_raidGenreNo is cleared to -1.
                            int selectGenre = pollingGenreSelect();
                            if (selectGenre != -1)
                            {
                                DecideGenre(selectGenre);
                                m_raidGenreNo = -1;
                                break;
                            }
                            // While waiting, the turn list shows the current selector, with a wait
                            // dialog for everyone else, and the selection timer advances.
                            m_raidBattleTurnList.gameObject.SetActive(true);
                            this.m_raidBattleTurnList.show(GetSelectorData(m_genreSelectNo).memberID, false);
                            if (!CheckSelectorMyself())
                            {
                                this.m_raidBattleTurnList.ShowWaitDialog(true);
                            }
                            UpdateGenreSelectTimer();
                            // With a stunned raid enemy, enemy taps are checked and the
                            // notification and party tap checks below are skipped.
                            if(EL_Singleton< EnemyManager >.I.IsRaidEnemyStun())
                            {
                                EnemyTapCheck(true);
                                break;
                            }
                        }

                        // Enemy taps are checked only while no notification window is open.
                        if (EL_Singleton<NotificationManager>.GetInstance() == null ||
                            !EL_Singleton<NotificationManager>.GetInstance().IsOpened())
                        {
                            EnemyTapCheck(true);
                        }

                        PartyMemberTapCheck();
                    }
                    break;
                }
            case State.GenreMove:
                {
                    // Leaving selection in a raid clears the quiz answer, attack-finish and QTE
                    // start sync lists, closes the turn list and emotes, and hides the selector's
                    // timer.
                    if (gameMan.IsDefender())
                    {
                        RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
                        if(raidMgr != null)
                        {
                            raidMgr.ClearQuizChangeCharaAnswerSyncList();
                            raidMgr.ResetAttackFinishSyncList();
                            raidMgr.ResetStartQteSyncList();
                        }

                        this.m_raidBattleTurnList.close();
                        this.m_raidUI.ForceCloseEmo();
                        if(CheckSelectorMyself())
                        {
                            this.m_raidUI.SetActiveGenreSelectTimer(false);
                        }
                    }
                    this.EnemyTapCheck(false);
                    break;
                }
            case State.Pre:
                {
                    // Pre can already show the count-stop animation when answer time is freezable,
                    // and ends the battle at once if the enemies are finished.
                    if (FreezableAnswerTime())
                    {
                        PlayEableCountStopAnimation();
                    }

                    // 敵がHPを削りきって倒されたらQteをとばして戦闘終了
                    if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
                    {
                        this.FinishBattle();
                        return;
                    }

                    // pretime keeps falling every frame, but for a spot-picture quiz the switch to
                    // Quiz waits until the question is prepared; the switch then happens on the
                    // first prepared frame even if pretime passed zero long before.
                    pretime -= Time.deltaTime;
                    if (GetCurrentQuizType() == (int)Quiz.Type.SpotPicture)
                    {
                        Quiz.SpotPicture m_spot_picture;
                        m_spot_picture = m_question as Quiz.SpotPicture;
                        if (m_spot_picture != null)
                        {
                            if (!m_spot_picture.IsFinishedPrepareQuestion())
                            {
                                break;
                            }
                        }
                    }

                    if (pretime < 0.0f)
                    {
                        // Entering Quiz: reflection info reset, quiz number UI cleared and
                        // question text emptied, then observers told answering started and the PVN
                        // manager moved to its quiz state.
                        ResetReflectionInfo();
                        Utils.DeactivateChildren(GetTargetQuizUINumber().gameObject, false);
                        RequestDisplayQuestionText(string.Empty);
                        SetState(State.Quiz);
                        QuestManager q = EL_Singleton<QuestManager>.GetInstance();
                        if (q != null)
                        {
                            q.NotifyObserver(new EventData(EventData.Pattern.StartAnswer, null));
                        }

                        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
                        {
                            GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
                            switch (mode)
                            {
                                case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                                    EL_Singleton<EventPvnBattleManager>.GetInstance().SetState(EventPvnBattleManager.STATE_QUIZ);
                                    break;
                                default:
                                    if (EL_Singleton<PvnBattleManager>.IsValid())
                                    {
                                        EL_Singleton<PvnBattleManager>.GetInstance().SetStateByOutSide(PvnBattleManager.STATE.QUIZ);
                                    }
                                    break;
                            }
                        }
                        // In raids the party attack queue is merged, local turn damage cleared and
                        // this client's info synced. All modes then initialise the attack, reset
                        // the random attack flag and call the question's OnEntry.
                        if (this.gameMan.IsDefender())
                        {
                            m_raidQue.MergePartyAttackQue();
                            m_localTurnDamage.Clear();
                            SyncMyInfo(true);
                        }

                        EL_Singleton<DeckManager>.GetInstance().InitAttack();
                        ResetCalcRandomAttackParamFlag();
                        m_question.OnEntry();
                    }
                    this.EnemyTapCheck(false);
                    break;
                }
            case State.Quiz:
                {
                    // When answer time becomes freezable, the state moves to CountStopAnimation
                    // and the enabling animation plays; its completion callback then plays the
                    // disabling animation.
                    if (FreezableAnswerTime())
                    {
                        SetState(State.CountStopAnimation);
                        PlayEableCountStopAnimation(() => {
                            PlayDisableCountStopAnimation();
                        });
                        return;
                    }

                    // The quiz timer advances only while the deck is not game over.
                    if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        m_quizController.TimeControl(currentQuiz);
                    }

                    if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                    {
                        return;
                    }

                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        return;
                    }

                    if (m_question != null)
                    {
                        // Random attack parameters are requested on every frame once the answer
                        // state leaves Error; the flag reset done when Pre entered Quiz belongs to
                        // this calculation.
                        Quiz.CorrectState correctState = m_question.GetCorrectState();
                        if (correctState != Quiz.CorrectState.Error)
                        {
                            CalculateRandomAttackParamOnce(correctState);
                        }
                    }

                    if (CheckDeathAwakeInvoke())
                    {
                        return;
                    }

                    CheckAtkUpFinishMoraleEnhanceBuff();
                    if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
                    {
                        ExecuteActionAwakeSkillOnKillEnemy(false);
                        return;
                    }

                    // In a raid OnUpdateRaidQuizState decides the frame: true breaks, keeping the
                    // final raid UI refresh, and false returns.
                    if (this.gameMan.IsDefender())
                    {
                        if (OnUpdateRaidQuizState())
                        {
                            break;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Outside raids game over follows the same GameOverManager rule as in
                        // GenreSelect.
                        if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                        {
                            bool gameOverComplete = false;
                            if(EL_Singleton<GameOverManager>.GetInstance() != null)
                            {
                                if(!EL_Singleton<GameOverManager>.GetInstance().isInitialized)
                                {
                                    gameOverComplete = true;
                                }
                            }
                            else
                            {
                                gameOverComplete = true;
                            }
                            if(gameOverComplete)
                            {
                                if (gameMan.IsDefender())
                                {
                                    m_raidGameOverRetState = State.Quiz;
                                }
                                ChangeGameOver(false);
                                if (!IsRaidResurrectionWait())
                                {
                                    return;
                                }
                            }
                        }

                        // Member answers are updated on every frame of the non-raid quiz, before
                        // the kill reward and battle-end checks.
                        ShowRaidMemberAnswers(false);

                        if(SupporterKillRewardAction())
                        {
                            return;
                        }

                        if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
                        {
                            FinishBattle();
                            return;
                        }

                        // In a single 3D battle with a dead raid enemy, a running freeze is lifted
                        // before moving to RaidEnemyDie.
                        if (this.gameMan.IsSingle3dBattle() &&
                            EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                        {
                            if(IsFreezingAnswerTime)
                            {
                                PlayDisableCountStopAnimation();
                            }
                            SetState(State.RaidEnemyDie);
                        }
                        else
                        {
                            // Once the answer is known, a correct answer recalculates every card's
                            // base attack and the next question info is cleared. Unless time ran
                            // out, the quiz controller progresses; without a freeze the case ends
                            // there, otherwise the freeze is lifted as decided below.
                            if (m_question != null)
                            {
                                Quiz.CorrectState correctState = m_question.GetCorrectState();
                                if (correctState != Quiz.CorrectState.Error)
                                {
                                    if (correctState == Quiz.CorrectState.Correct)
                                    {
                                        var cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                                        foreach (Card card in cardList)
                                        {
                                            card.CalcBaseAttack();
                                        }
                                    }
                                    m_panelController.ClearNextQuestionInfo();
                                    if (!isTimeOver)
                                    {
                                        m_quizController.QuizProgress(currentQuiz, m_question);
                                        if (!IsFreezingAnswerTime)
                                        {
                                            break;
                                        }
                                        // A multiple quiz keeps the freeze running into the next
                                        // question when quick next-quiz data exists and no rewind
                                        // applies.
                                        if (m_IsMultipleQuiz)
                                        {
                                            bool existsQuickNextQuizData = m_quizController != null && m_quizController.ExistsQuickNextQuizData();
                                            bool isCorrect = m_question.GetCorrectState() == Quiz.CorrectState.Correct;
                                            bool existsAwakeInvokeTiming = false;
                                            if(EL_Singleton<DeckManager>.IsValid() && !EL_Singleton<DeckManager>.I.IsGameOver())
                                            {
                                                existsAwakeInvokeTiming = EL_Singleton<DeckManager>.I.CheckValidRewindQuizAwake();
                                            }
                                            // Rewind can apply only to a wrong answer: a correct
                                            // answer forces false, and a wrong one takes the awake
                                            // check, which is already false under game over or an
                                            // invalid DeckManager. Example: wrong answer, quick
                                            // data present, rewind awake valid, so the break is
                                            // skipped and the freeze is lifted.
                                            bool existsRewindQuizCondition = isCorrect ? false : existsAwakeInvokeTiming;
                                            if(existsQuickNextQuizData && !existsRewindQuizCondition)
                                            {
                                                break;
                                            }
                                        }   
                                        PlayDisableCountStopAnimation();
                                    }
                                }
                            }
                            EnemyTapCheck(false);
                        }
                    }
                    break;
                }
            case State.Correct:
                {
                    // Correct waits on effectTime, which holds a Time.time stamp; zero means no
                    // stamp yet, and the case waits until one is assigned, as PanelSingleQTEAfter
                    // does before entering here.
                    isAnswered = true;

                    if (effectTime == 0.0f)
                    {
                        break;
                    }

                    // A single quiz also waits while m_isCorrectDelay is set; multiple quizzes
                    // ignore that flag here.
                    if (!m_IsMultipleQuiz)
                    {
                        if (m_isCorrectDelay)
                        {
                            break;
                        }
                    }
                    // Event quests with a delayed cut-in play it on this frame instead of checking
                    // the effect delay.
                    if (gameMan.IsEventQuest() &&
                        m_isDelayCutInEffect)
                    {
                        PlayCutInEffectBeforeCorrectAttack();
                    }
                    else
                    {
                        // A delayed special panel effect moves the stamp to half a second before
                        // now, so with m_effectDelay at 1.5 the check below passes about one
                        // second later instead of 1.5.
                        if(m_isDelaySpPanelEffect)
                        {
                            effectTime = Time.time - 0.5f;
                            m_isDelaySpPanelEffect = false;
                        }

                        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                        // Each panel type beyond the first adds 0.5 seconds, never below zero:
                        // three types give 0.5 × 2 = 1.0, so m_effectDelay is 1.5 + 1.0 = 2.5
                        // without skill boost. A multiple quiz uses m_MultiSpPanelDelay instead
                        // and collects one per correct quiz rather than one.
                        float panelwaitH = 0.5f * Mathf.Max((GetCurrentPanelTypes(false).Count - 1), 0);
                        int collectNum = 1;
                        List<QuizData> correctQuizList = GetCorretQuizDataList(true);
                        if (m_IsMultipleQuiz)
                        {
                            panelwaitH = m_MultiSpPanelDelay;
                            collectNum = correctQuizList.Count;
                        }
                        if (m_isSkillBoost)
                        {
                            m_effectDelay = SKILL_BOOST_EFFECT_DELAY + panelwaitH;
                        }
                        else
                        {
                            m_effectDelay = 1.5f + panelwaitH;
                        }                        
                        // Proceeds only after the delay has passed and the deck reports its answer
                        // skill effects finished. A skill boost sets up legend mode once; while
                        // the legend mode effect runs, base attack is recalculated and the frame
                        // waits.
                        if (Time.time - effectTime > m_effectDelay &&
                            deckMgr.CheckFinishAnswerSkillEffect())
                        {
                            if(m_isSkillBoost)
                            {
                                deckMgr.SetupLegendMode();
                                m_isSkillBoost = false;
                            }

                            if(deckMgr.IsEnableEffectInvokeLegendMode() && !deckMgr.IsFinishEffectInvokeLegendMode())
                            {
                                deckMgr.CalcBaseAttack();
                                break;
                            }

                            // Then chain changes from answer skills are applied, enemy barrier,
                            // layer and attribute guard estimates are adjusted, and the state
                            // moves to AnswerSkill. The deck hides in draw style for
                            // NewSpotPicture and collect style otherwise.
                            deckMgr.SetSpPanelBoosted(false);
                            ApplyChainChangeByAnswerSkill();
                            EL_Singleton<EnemyManager>.GetInstance().AdjustEstimateBarrierValue();
                            EL_Singleton<EnemyManager>.GetInstance().AdjustEstimateAbsoluteLayerBlockValue();
                            EL_Singleton<EnemyManager>.GetInstance().AdjustSimulateAttrIncreaseGuardValue();
                            SetState(State.AnswerSkill);
                            bool isDrawPanel = GetCurrentQuizType() == (int)Quiz.Type.NewSpotPicture;
                            var hideType = isDrawPanel ?
                                DeckManager.DeckHideType.Draw_QuestionOut :
                                DeckManager.DeckHideType.Collect_QuestionOut;
                            deckMgr.HideMove(hideType , 0.0f, 0.5f, iTween.EaseType.easeInOutQuart);
                            deckMgr.AddCollect(collectNum);
                            deckMgr.SetSpecialSkillEffect();
                            isCorrect = true;

                            // effectTime is zeroed so AnswerSkill starts its own timer from 0 and
                            // plays the panel's Out animation on its first frame.
                            effectTime = 0.0f;
                            // The answer window and quiz panel slide down with the same 0.5 second
                            // ease only when the quiz controller asks for it.
                            if(m_quizController.IsNeedMoveAnswerWindow())
                            {
                                iTween.MoveTo(AnswerWindow, iTween.Hash("isLocal", true, "y", -450f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
                                GameObject quizPanel = GetTargetUIPanel();
                                iTween.MoveTo(quizPanel, iTween.Hash("isLocal", true, "y", -192f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
                            }

                            if (EL_Singleton<GameManager>.GetInstance().IsTournament())
                            {
                                GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
                                switch (mode)
                                {
                                    case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                                        EL_Singleton<EventPvnBattleManager>.GetInstance().MoveAllAway();
                                        break;
                                    default:
                                        if (EL_Singleton<PvnBattleManager>.IsValid())
                                        {
                                            EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
                                        }
                                        break;
                                }
                            }

                        }
                    }
                    break;
                }
            case State.Incorrect:
                {
                    // Incorrect uses the same stamp wait as Correct, with a fixed 1.5 second delay
                    // and an extra wait for enemy angry effects.
                    isAnswered = true;

                    if (effectTime == 0.0f)
                    {
                        break;
                    }

                    // In raids, queued party attacks are dispatched and the queue cleared on every
                    // frame of Incorrect, including frames before the delay has passed.
                    if (this.gameMan.IsDefender())
                    {
                        foreach (RaidBattleQueue.CommandDataAttack cmd in m_raidQue.GetPartyAttackList())
                        {
                            if (cmd != null)
                            {
                                RequestMemberAttack(cmd);
                            }
                        }
                        m_raidQue.ClearPartyAttackQue();
                    }

                    if (Time.time - effectTime > 1.5f &&
                        EL_Singleton<EnemyManager>.GetInstance().IsFinishAngryEffect())
                    {
                        effectTime = 0.0f;
                        isCorrect = false;
                        SetState(State.AnswerSkill);
                        bool isDrawPanel = GetCurrentQuizType() == (int)Quiz.Type.NewSpotPicture;
                        // Hide style: NewSpotPicture uses draw; otherwise a time-over answer uses
                        // the time-over style and any other wrong answer the incorrect style.
                        var hideType = isDrawPanel ? 
                            DeckManager.DeckHideType.Draw_QuestionOut : 
                            ( isTimeOver ? 
                                DeckManager.DeckHideType.TimeOver_QuestionOut :
                                DeckManager.DeckHideType.UnCorrect_QuestionOut );
                        EL_Singleton<DeckManager>.GetInstance().HideMove(hideType, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart);
                        
                        if (EL_Singleton<GameManager>.GetInstance().IsTournament())
                        {
                            GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
                            switch (mode)
                            {
                                case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                                    if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null)
                                    {
                                        EL_Singleton<EventPvnBattleManager>.GetInstance().MoveAllAway();
                                    }
                                    break;
                                default:
                                    if (EL_Singleton<PvnBattleManager>.GetInstance() != null)
                                    {
                                        EL_Singleton<PvnBattleManager>.GetInstance().MoveAllAway();
                                    }
                                    break;

                            }
                        }
                    }
                    break;
                }
            case State.AnswerSkill:
                {
                    // The panel's Out animation plays while effectTime is still zero, unless
                    // NpcSkill asked to skip it when returning to AnswerSkill; that flag is
                    // consumed on the same frame.
                    if (effectTime == 0.0f && !m_isSkipPanelCloseAnimation)
                    {
                        GameObject panel = GetTargetUIPanel();
                        if (panel.activeSelf)
                        {
                            panel.animation.Play("Out");
                        }
                    }

                    if(m_isSkipPanelCloseAnimation)
                    {
                        m_isSkipPanelCloseAnimation = false;
                    }

                    if (EL_Singleton<GameManager>.GetInstance().IsTournament())
                    {
                        GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
                        switch (mode)
                        {
                            case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                                if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null)
                                {
                                    EL_Singleton<EventPvnBattleManager>.GetInstance().SetState(EventPvnBattleManager.STATE_IDLE);
                                }
                                break;
                            default:
                                if (EL_Singleton<PvnBattleManager>.IsValid())
                                {
                                    EL_Singleton<PvnBattleManager>.GetInstance().SetStateByOutSide(PvnBattleManager.STATE.IDLE);
                                }
                                break;
                        }
                    }
                    if (this.gameMan.IsDefender())
                    {
                        RaidBattlePartyAttack();
                    }

                    // Correct branch: Excellent timing plays the answer skill UI, and an NPC
                    // action at answer skill takes over. Then any card or enemy attacker leads to
                    // CameraIn; without one, after 0.5 seconds the panel is hidden and, outside
                    // raids, enemy passives and turn are set up and enemies attack before
                    // AfterFight. Raids wait in RaidMemberAtkWait.
                    if (isCorrect)
                    {
                        if(timeState == TimeState.Excellent)
                        {
                            gameMan.battleUI.GetComponent< BattleUI >().PlayAnswerSkill(false);
                        }
                        var npcMgr = EL_Singleton<NpcManager>.GetInstance();
                        if (npcMgr != null && npcMgr.IsNeedNpcAction(State.AnswerSkill))
                        {
                            state_backup = State.NpcSkill;
                            SetState(State.NpcSkill);
                            this.HideWindowForNPCSkill();
                            npcMgr.ExecuteNpcAction();
                            return;
                        }

                        // currentQuiz may be null, in which case 0 is passed to IsAttacker as the
                        // supporter id.
                        int exAwakeSupporterId = 0;
                        if(currentQuiz != null)
                        {
                            exAwakeSupporterId = currentQuiz.exAwakeSupporterId;
                        }

                        this.m_existAttacker = EL_Singleton<DeckManager>.GetInstance().IsAttacker(exAwakeSupporterId);
                        if (this.m_existAttacker || EL_Singleton<EnemyManager>.GetInstance().IsAttacker())
                        {
                            this.SetState(QuizManager.State.CameraIn);
                        }
                        else if (effectTime >= 0.5f)
                        {
                            var panel = this.GetTargetUIPanel();
                            panel.SetActive(false);
                            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
                            {
                                this.SetState(State.RaidMemberAtkWait);
                            }
                            else
                            {
                                EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                                EL_Singleton<EnemyManager>.GetInstance().SetupTurn();
                                EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
                                this.SetState(QuizManager.State.AfterFight);
                            }
                        }
                        else
                        {
                            this.effectTime += Time.deltaTime;
                        }

                        // Cards are set idle only when no card attacker exists; otherwise they are
                        // left for CameraIn.
                        if(!m_existAttacker)
                        {
                            EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
                        }
                    }
                    else
                    {
                        // A wrong answer idles all cards at once, and only an enemy attacker can
                        // lead to CameraIn.
                        EL_Singleton<DeckManager>.GetInstance().SetAllIdle();

                        // 不正解だった場合には集中力を消費させない
                        if (exAwakeSupporter != null && 
                            currentQuiz != null && 
                            currentQuiz.exAwakeSupporterId > 0 &&
                            exAwakeSupporter.CheckEnableSkillAction())
                        {
                            exAwakeSupporter.ResetCurrentSuccessCount();
                        }

                        if (EL_Singleton<EnemyManager>.GetInstance().IsAttacker())
                        {
                            this.SetState(QuizManager.State.CameraIn);
                        }
                        else if (effectTime >= 0.5f)
                        {
                            var panel = this.GetTargetUIPanel();
                            panel.SetActive(false);
                            if(gameMan.IsDefender())
                            {
                                SetState(QuizManager.State.RaidMemberAtkWait);
                            }
                            else
                            {
                                EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                                EL_Singleton<EnemyManager>.GetInstance().SetupTurn();
                                EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
                                this.SetState(State.AfterFight);
                            }
                        }
                        else
                        {
                            this.effectTime += Time.deltaTime;
                        }
                    }

                    break;
                }
            case State.CameraIn:
                {
                    OnUpdateCameraIn();
                    break;
                }
            case State.Attack:
                {
                    var eMgr = EL_Singleton<EnemyManager>.GetInstance();
                    // The provocation effect is spawned on any frame
                    // IsNeedDisplayEnemyProvocationEffect returns true;
                    // m_isEndPlayEnemyProvocationEffect is set then and cleared once the deck's
                    // attack finishes.
                    if (IsNeedDisplayEnemyProvocationEffect())
                    {
                        m_isEndPlayEnemyProvocationEffect = true;
                        eMgr.InstantiateProvocationActEffect();
                    }
                    m_existAttacker = false;
                    // After the deck's attack: answer skill HP reduction, confuse ended on enemies
                    // and applied to cards, gamble critical target cleared, enemy counter prepared
                    // and observers notified, then EnemyDamage.
                    if (EL_Singleton<DeckManager>.GetInstance().IsAttackFinished())
                    {
                        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                        deckMgr.InvokeAnswerSkillHpReduce();
                        deckMgr.FinishConfuseToEnemy();
                        deckMgr.InvokeConfuseAttackToCard();
                        deckMgr.ClearGambleCriticalTarget();
                        EL_Singleton<EnemyManager>.I.PrepareCounterParam();

                        m_isEndPlayEnemyProvocationEffect = false;
                        QuestManager q = EL_Singleton<QuestManager> .GetInstance();
                        if (q != null)
                        {
                            q.NotifyObserver(new EventData(EventData.Pattern.FinishAnswerAttack, null));
                        }
                        SetState(State.EnemyDamage);
                    }
                    break;
                }
            case State.EnemyDamage:
                {
                    // EnemyDamage waits, in order, for skill-steal and AI-death checks, HP
                    // reduction, confuse and, in raids, member attacks; every wait uses break so
                    // it is retried next frame.
                    if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                    {
                        break;
                    }

                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        break;
                    }

                    EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
                    // flag is read before the waits below; when one of them breaks, it is read
                    // again on the next frame.
                    bool flag = em.IsFinishEnemyDamage();
                    var dm = EL_Singleton<DeckManager>.GetInstance();
                    if (!dm.IsFinishAnswerSkillHpReduce())
                    {
                        break;
                    }

                    dm.FinishConfuseToCard();
                    if (!dm.IsFinishConfuse())
                    {
                        break;
                    }

                    if(gameMan.IsDefender())
                    {
                        if(!this.m_partyManager.IsMemberAttackEnd())
                        {
                            break;
                        }
                    }

                    // A finished damage phase is still held back by a dropped treasure that has
                    // not reached ApperedIdle, or by a counter. A counter not yet started is
                    // started here, so later frames wait while it runs.
                    if (flag)
                    {
                        if (em.isDropped)
                        {
                            if (em.treasureState != EnemyManager.TreasureState.ApperedIdle)
                            {
                                flag = false;
                            }
                        }
                        if (em.HasCounter() && !em.IsCountering())
                        {
                            em.DoCounter();
                            flag = false;
                        }
                        else if (em.IsCountering())
                        {
                            flag = false;
                        }
                    }

                    // Next state: a SingleQTE that just finished goes to PanelSingleQTEAfter;
                    // raids go to RaidMemberAtkWait; otherwise enemy passives update, then
                    // EnemyPanic if a panic enemy existed this turn, or Defense.
                    if (flag)
                    {
                        this.effectTime = 0.0f;
                        if (currentQuiz.type == (int)Quiz.Type.SingleQTE &&
                            this.prevState == State.FinishSingleQTE)
                        {
                            SetState(State.PanelSingleQTEAfter);
                        }
                        else if(gameMan.IsDefender())
                        {
                            SetState(State.RaidMemberAtkWait);
                        }
                        else
                        {
                            EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                            if (EL_Singleton<EnemyManager>.IsValid() && EL_Singleton<EnemyManager>.GetInstance().IsPanicEnemyExistedInThisTurn())
                            {
                                OnInitializePanicState();
                                this.SetState(State.EnemyPanic);
                            }
                            else
                            {
                                this.SetState(QuizManager.State.Defense);
                            }
                        }

                        // With QuestManager.state equal to 17 and the event enemy at HP 1, the
                        // state chosen above is replaced by Tutorial, talk object 1 is created,
                        // and the event boss voice list is downloaded with OnDownLoadTalk as its
                        // callback.
                        if(EL_Singleton<QuestManager>.GetInstance().state == 17 && em.GetEventEnemyHp() == 1)
                        {
                            int tId = 1;
                            SetState(State.Tutorial);
                            GenTalkObject(tId);
                            var dlList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE, "event_boss_surprise");
                            EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(dlList, SoundManager.VOICE_GROUP.Talk, this.OnDownLoadTalk, false);
                        }
                    }
                    break;
                }
            case State.RaidMemberAtkWait: // 募集メンバーのパーティ攻撃データが出揃うまで待機
                {
                    // Party attacks are dispatched every frame; once all member attacks end,
                    // submission and attack-finish data are sent and effectTime reset before the
                    // enemy data sync.
                    RaidBattlePartyAttack();
                    
                    if (m_partyManager.IsMemberAttackEnd())
                    {
                        SendSubmissionData();
                        SendAttackFinishData();
                        effectTime = 0;
                        SetState(State.RaidAfterAttackSyncEnemyData);
                    }
                    break;
                }
            case State.RaidAfterAttackSyncEnemyData: // 募集パーティ攻撃後のボスデータ通信。
                {
                    // Outside raids this sync has nothing to wait for and goes straight to
                    // Defense.
                    if (!gameMan.IsDefender())
                    {
                        SetState(State.Defense);
                        break;
                    }

                    CheckLogoutStatusForCoopQuiz();
                    // Leader handshake: the leader clears its completion flag, waits until every
                    // member reports this state, broadcasts enemy info and moves on. Other members
                    // wait for m_IsCompleteAfterAttackEnemyDataSync to become true, clear it, and
                    // update stun state from the synced enemies. Both then update passives and go
                    // to Defense, through the additional reward info when needed.
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if (isLeader)
                    {
                        m_IsCompleteAfterAttackEnemyDataSync = false;
                        if (m_partyManager.IsAllMemberQuizState(State.RaidAfterAttackSyncEnemyData, m_webSocket.GetMyID(), true))
                        {
                            SendSyncEnemyInfo();
                            EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                            if (IsNeedShowRaidAdditionalRewardInfo())
                            {
                                SetupRaidAdditionalRewardDropInfo(State.Defense);
                            }
                            else
                            {
                                SetState(State.Defense);
                            }
                        }
                    }
                    else
                    {
                        if (m_IsCompleteAfterAttackEnemyDataSync)
                        {
                            m_IsCompleteAfterAttackEnemyDataSync = false;
                            EL_Singleton<EnemyManager>.I.UpdateStunStateAfterSyncEnemy();
                            EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
                            if(IsNeedShowRaidAdditionalRewardInfo())
                            {
                                SetupRaidAdditionalRewardDropInfo(State.Defense);
                            }
                            else
                            {
                                SetState(State.Defense);
                            }
                        }
                    }
                    break;
                }
            case State.RaidShowAdditionalRewardDropInfoWait:
                {
                    break;
                }
            case State.EnemyPanic:
                {
                    OnUpdateEnemyPanic();
                    break;
                }
            case State.Defense:
                {
                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                    // A dead raid enemy while effectTime is not above zero is handled instead of
                    // defending: single 3D battles go to RaidEnemyDie, raids send a death sync.
                    if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne() && effectTime <= 0.0f)
                    {
                        if (this.gameMan.IsSingle3dBattle())
                        {
                            this.SetState(State.RaidEnemyDie);
                        }
                        else
                        {
                            m_webSocket.SendEnemyDieSync();
                        }
                    }
                    else
                    {
                        // A Defence-timing passive runs as a coroutine and returns to Defense
                        // through the Passive case.
                        if (EL_Singleton<EnemyPassiveManager>.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.Defence, false))
                        {
                            StartCoroutine(this.PassiveRoutine(EnemyPassiveManager.ActionTiming.Defence));
                            this.state_backup = State.Defense;
                            SetState(State.Passive);
                            return;
                        }

                        // m_IsEnemySetupTurn makes SetupTurn run once per Defense pass; it is
                        // cleared when Defense leaves for Reflection.
                        if (!m_IsEnemySetupTurn)
                        {
                            EL_Singleton<EnemyManager>.GetInstance().SetupTurn();
                            m_IsEnemySetupTurn = true;
                        }
                        // In raids, an enemy waiting on stun holds Defense before the attack is
                        // issued.
                        if (gameMan.IsDefender() &&
                            EL_Singleton<EnemyManager>.GetInstance().IsStunWaitAnyone())
                        {
                            break;
                        }

                        // The enemy attack is issued on the first counting frame, and only when
                        // the deck is not game over, in a raid, or when a resurrection death awake
                        // is invoked.
                        if (effectTime <= 0.0f)
                        {
                            if (!deckMgr.IsGameOver() ||
                                gameMan.IsDefender() ||
                                deckMgr.IsInvokeResurrectionDeathAwake())
                            {
                                EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
                            }
                        }

                        // Leaving needs at least PANEL_SELECT_ACT_INTERVAL seconds since the
                        // attack started, no attack requested or running, all enemies idle or
                        // disabled, all cards idle and no counter; any one failing keeps Defense.
                        effectTime += Time.deltaTime;
                        bool isStateChange = true;
                        if (effectTime < PANEL_SELECT_ACT_INTERVAL)
                        {
                            isStateChange = false;
                        }
                        if (EL_Singleton<EnemyManager>.GetInstance().IsAttackRequesing())
                        {
                            isStateChange = false;
                        }
                        if (EL_Singleton<EnemyManager>.GetInstance().IsAttacking())
                        {
                            isStateChange = false;
                        }
                        if (!EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll())
                        {
                            isStateChange = false;
                        }
                        if (!deckMgr.IsAllIdle())
                        {
                            isStateChange = false;
                        }
                        if(EL_Singleton<EnemyManager>.GetInstance().IsCountering())
                        {
                            isStateChange = false;
                        }

                        // Reflection is entered even when the deck has no reflection pending, so
                        // every Defense exits through Reflection, which with state_backup Defense
                        // continues to AfterFight or RaidWaitMemberReflection.
                        if (isStateChange)
                        {
                            if (CheckDeathAwakeInvoke())
                            {
                                return;
                            }
                            if(gameMan.IsDefender())
                            {
                                RaidBattlePartyDie();
                            }
                            deckMgr.PrepareReflection();
                            if(deckMgr.HasReflection())
                            {
                                deckMgr.DoReflection();
                                ActivatePassedReflectionStateFlag();
                            }
                            state_backup = state;
                            SetState(State.Reflection);
                            m_IsEnemySetupTurn = false;
                        }
                    }
                    break;
                }
            case State.Reflection:
                {
                    // Raids keep dispatching party attacks while reflecting.
                    if(gameMan.IsDefender())
                    {
                        RaidBattlePartyAttack();
                    }

                    bool isComplete = true;
                    // A reflection that interrupted some state other than Defense hides the window
                    // and deck each frame and shows them again on return.
                    if (state_backup != State.Defense)
                    {
                        HideWindowAndDeckForReflection();
                    }

                    // Incomplete while the deck is reflecting. In raid and single 3D battles,
                    // pending reflection damage is applied and its list cleared, which costs one
                    // incomplete frame; raids also wait for the socket to confirm the reflection
                    // attack was sent.
                    if (EL_Singleton<DeckManager>.GetInstance().IsReflecting())
                    {
                        isComplete = false;
                    }
                    else if(gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                    {
                        EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                        if(eMgr.HasReflectionDamage())
                        {
                            isComplete = false;
                            eMgr.ReflectionDamagedAction(eMgr.ReflectionDamagedList);
                            eMgr.ReflectionDamagedList.Clear();
                        }
                        if (gameMan.IsDefender() && !m_webSocket.IsSendRaidReflectionAttackComplete())
                        {
                            isComplete = false;
                        }
                    }

                    // Outside raid and single 3D battles, angry mode triggered by the reflection
                    // is started once and holds completion until the angry process finishes. The
                    // flag is cleared on the frame it finishes but that frame still counts as
                    // incomplete, so completion comes a frame later.
                    if (!EL_Singleton<DeckManager>.GetInstance().IsReflecting())
                    {
                        bool existsIn3dBattle3CharaAngry = EL_Singleton<EnemyManager>.I.CheckAngryModeTiming(false) &&
                                                           !m_isProcessingAngryFromReflection &&
                                                           !(gameMan.IsDefender() || gameMan.IsSingle3dBattle());
                        if(existsIn3dBattle3CharaAngry)
                        {
                            m_isProcessingAngryFromReflection = true;
                            EL_Singleton<EnemyManager>.I.SetupAngryMode();
                            EL_Singleton<EnemyManager>.I.RequestAngryProcess(false);
                            isComplete = false;
                        }
                        if(m_isProcessingAngryFromReflection)
                        {
                            if(EL_Singleton<EnemyManager>.I.IsFinishAngryProcess())
                            {
                                m_isProcessingAngryFromReflection = false;
                            }
                            isComplete = false;
                        }
                    }

                    if (isComplete)
                    {
                        // On completion a Defense reflection goes on to AfterFight, or in raids
                        // sends reflection finished and waits for members; any other reflection
                        // shows the window and deck and returns to state_backup.
                        m_isReflectioned = true;
                        if (state_backup == State.Defense)
                        {
                            // 募集はこのタイミングでplayerCameraを戻してはいけない
                            bool appearCamera = true;
                            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                            {
                                appearCamera = false;
                            }
                            if (appearCamera)
                            {
                                AppearCamAttachObj(false);
                            }
                            if (gameMan.IsDefender())
                            {
                                m_webSocket.SendReflectionFinished(true);
                                SetState(State.RaidWaitMemberReflection);
                            }
                            else
                            {
                                SetState(State.AfterFight);
                            }
                        }
                        else
                        {
                            ShowWindowAndDeckForReflection();
                            SetState(state_backup);
                        }
                    }

                    break;
                }
            case State.RaidWaitMemberReflection:
                {
                    CheckRaidAsyncCommand();
                    RaidBattlePartyAttack();
                    MakeMemberWaitLoadingIcon();

                    // Waits until the reflection send is confirmed, no party attack is queued,
                    // members are synced and their attacks ended; member sync is cleared before
                    // AfterFight.
                    if (m_webSocket.IsSendRaidReflectionComplete() && 
                        !m_raidQue.HasPartyAttackCommand() && 
                        this.raidMan.IsMemberSync() && 
                        m_partyManager.IsMemberAttackEnd())
                    {
                        this.raidMan.ClearMemberSync();
                        SetState(State.AfterFight);
                    }
                    break;
                }
            case State.AfterFight:
                {
                    // An AfterFight-timing passive runs as a coroutine and returns here through
                    // the Passive case.
                    if (EL_Singleton<EnemyPassiveManager>.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.AfterFight, false))
                    {
                        StartCoroutine(this.PassiveRoutine(EnemyPassiveManager.ActionTiming.AfterFight));
                        this.state_backup = State.AfterFight;
                        SetState(State.Passive);
                        return;
                    }
                    EL_Singleton<DeckManager>.GetInstance().InvokeAwakeSkillHpReduce();
                    // When the quiz info list is initialised, m_processBuffList gets one entry per
                    // listed buff type that any enemy, card or field currently has; the type is
                    // stored as an int for its target's enum.
                    if(IsQuizInfoListInitialized())
                    {
                        // listを作成
                        EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
                        DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
                        FieldBuffManager fm = EL_Singleton<FieldBuffManager>.GetInstance();

                        Enemy.BuffType[] es = new Enemy.BuffType[] {
                            Enemy.BuffType.DeathWarrant,
                            Enemy.BuffType.Poison,
                            Enemy.BuffType.TimeBom,
                            Enemy.BuffType.Escape
                        };
                        Card.BuffType[] cs = new Card.BuffType[] {
                            Card.BuffType.DeathSend,
                            Card.BuffType.Poison,
                            Card.BuffType.Regeneration,
                            Card.BuffType.Berserk,
                            Card.BuffType.MoraleEnhance,
                            Card.BuffType.SpSupport,
                            Card.BuffType.InverseAttr,
                        };
                        FieldBuff.BuffType[] fs = new FieldBuff.BuffType[] {
                            FieldBuff.BuffType.FLDAttackOnEnemy,
                            FieldBuff.BuffType.FLDAttackOnDeck,
                            FieldBuff.BuffType.ChainEnhance,
                            FieldBuff.BuffType.BurstAttack,
                        };
                     
                        for (int es_i = 0; es_i < es.Length; es_i++)
                        {
                            if (em.ExistsEnemyHasBuff(es[es_i]))
                            {
                                BuffWrapper b = new BuffWrapper();
                                b.buffTarget = BuffWrapper.BuffTarget.Enemy;
                                b.type = (int)es[es_i];
                                m_processBuffList.Add(b);
                            }
                        }

                        for (int cs_i = 0; cs_i < cs.Length; cs_i++)
                        {
                            if (dm.ExistsCardHasBuff(cs[cs_i]))
                            {
                                BuffWrapper b = new BuffWrapper();
                                b.buffTarget = BuffWrapper.BuffTarget.Card;
                                b.type = (int)cs[cs_i];
                                m_processBuffList.Add(b);
                            }
                        }

                        for (int fs_i = 0; fs_i < fs.Length; fs_i++)
                        {
                            if (fm.IsExistsFieldBuff(fs[fs_i]))
                            {
                                BuffWrapper b = new BuffWrapper();
                                b.buffTarget = BuffWrapper.BuffTarget.FLD;
                                b.type = (int)fs[fs_i];
                                m_processBuffList.Add(b);
                            }
                        }

                        // The list is sorted with BuffWrapper.CompareBuffTargetAndBuffType, so
                        // processing order follows that comparer rather than the array order
                        // above. ProcessBuffs removes the entries one by one.
                        m_processBuffList.Sort(BuffWrapper.CompareBuffTargetAndBuffType);
                    }

                    // ProcessBuffs is entered whether or not the list was built on this pass.
                    SetState(State.ProcessBuffs);
                    break;
                }
            case State.ProcessBuffs:
                {
                    // An NPC skipping the user's turn goes straight to the angry check, leaving
                    // any entries still in the list.
                    if(EL_Singleton<NpcManager >.GetInstance() != null &&
                        EL_Singleton<NpcManager>.GetInstance().IsSkipUserTurn())
                    {
                        SetupAngryState();
                        break;
                    }

                    // Nothing is processed until the awake HP reduction finishes or while a
                    // previous buff is still processing; m_isProcessingBuff is set here and
                    // cleared outside this case.
                    if (!EL_Singleton<DeckManager>.GetInstance().IsFinishAwakeHpReduce())
                    {
                        break;
                    }

                    if (m_isProcessingBuff)
                    {
                        break;
                    }

                    // When Time.rawTimeScale exceeds 1, processing also pauses while any active
                    // enemy still has entries in its damage list.
                    if (Time.rawTimeScale > 1f)
                    {
                        bool flag3 = false;

                        for (int i = 0; i < EL_Singleton<EnemyManager>.I.enemys.Length; i++)
                        {
                            Enemy one = EL_Singleton<EnemyManager>.I.enemys[i];
                            if (one != null && one.IsExistDamageListCount && one.gameObject.activeSelf)
                            {
                                flag3 = true;
                                break;
                            }
                        }
                        if (flag3)
                        {
                            break;
                        }
                    }

                    // The head entry is removed even when IsNeedProc is false, in which case that
                    // frame runs no handler. Otherwise the stored int is cast back to its target's
                    // enum and dispatched.
                    if (m_processBuffList.Count > 0)
                    {
                        BuffWrapper b = m_processBuffList[0];
                        m_processBuffList.Remove(b);

                        if (b.IsNeedProc())
                        {
                            m_processingBuff = b;
                            m_isProcessingBuff = true;
                            if (m_processingBuff.buffTarget == BuffWrapper.BuffTarget.Enemy)
                            {
                                switch ((Enemy.BuffType)m_processingBuff.type)
                                {
                                    case Enemy.BuffType.DeathWarrant:
                                        //敵の死の宣告
                                        ProcessEnemyDeathWarrant();
                                        break;
                                    case Enemy.BuffType.TimeBom:
                                        // 敵のタイムボンバー
                                        ProcessEnemyTimeBom();
                                        break;
                                    case Enemy.BuffType.Poison:
                                        // 敵の毒
                                        ProcessEnemyPoison();
                                        break;
                                    case Enemy.BuffType.Escape:
                                        // 敵の逃走
                                        ProcessEnemyEscape();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (m_processingBuff.buffTarget == BuffWrapper.BuffTarget.Card)
                            {
                                switch ((Card.BuffType)m_processingBuff.type)
                                {
                                    case Card.BuffType.DeathSend:
                                        // カードの死の宣告
                                        ProcessCardDeathSend();
                                        break;
                                    case Card.BuffType.Poison:
                                        // カードの毒
                                        ProcessCardPoison();
                                        break;
                                    case Card.BuffType.Regeneration:
                                        // カードの再生
                                        ProcessCardRegeneration();
                                        break;
                                    case Card.BuffType.Berserk:
                                        //カードの狂戦士
                                        ProcessCardBerserkDamage();
                                        break;
                                    case Card.BuffType.MoraleEnhance:
                                        //士気高揚
                                        ProcessCardMoraleEnhance();
                                        break;
                                    case Card.BuffType.SpSupport:
                                        ProcessCardSpSupport();
                                        break;
                                    case Card.BuffType.InverseAttr:
                                        ProcessCardInverseAttr();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (m_processingBuff.buffTarget == BuffWrapper.BuffTarget.FLD)
                            {
                                switch ((FieldBuff.BuffType)m_processingBuff.type)
                                {
                                    case FieldBuff.BuffType.FLDAttackOnEnemy:
                                        //味方による追撃攻撃
                                        ProcessFLDAttack();
                                        break;
                                    case FieldBuff.BuffType.FLDAttackOnDeck:
                                        //FLD攻撃
                                        ProcessFLDAttackOnDeck();
                                        break;
                                    case FieldBuff.BuffType.ChainEnhance:
                                        //鎖の増強
                                        ProcessChainEnhance();
                                        break;
                                    case FieldBuff.BuffType.BurstAttack:
                                        // バーストアタック
                                        ProcessBurstAttack();
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    else if (m_processBuffList.Count <= 0)
                    {
                        // With the list empty, deck, field buff turn-end count and enemies are
                        // updated. Raids go to FinishProcessBuffs. Otherwise an AI death goes to
                        // ProcessDeathAfterAIAfterProcessBuffs and sets
                        // m_isExecuteDeathActionByProcessBuff, which TurnEnd reads to end the
                        // battle when enemies cannot revive.
                        EL_Singleton<DeckManager>.GetInstance().UpdateByProcessBuff();
                        m_fieldBuffMgr.UpdateBuffTurn(Card.BuffTurnCount.TurnEnd);
                        EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                        eMgr.UpdateByProcessBuff();

                        if (this.gameMan.IsDefender())
                        {
                            SetState(State.FinishProcessBuffs);
                        }
                        else
                        {
                            if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                            {
                                this.SetState(State.ProcessDeathAfterAIAfterProcessBuffs);
                                this.m_isExecuteDeathActionByProcessBuff = true;
                                break;
                            }
                            else
                            {
                                this.m_isExecuteDeathActionByProcessBuff = false;
                            }
                            SetupAngryState();
                        }
                    }
                    break;
                }
            case State.ProcessDeathAfterAIAfterProcessBuffs:
                {
                    // Waits until the AI death check reports nothing more, then runs the angry
                    // check.
                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        break;
                    }
                    SetupAngryState();
                    break;
                }
            case State.EnemyChangeState:
                {
                    // A negative m_nextEnemyStateID means no enemy state change is pending.
                    if (m_nextEnemyStateID < 0)
                    {
                        SetState(State.TurnEndInit);
                    }
                    else
                    {
                        // Outside raid and single 3D battles a pending change is dropped without
                        // counting.
                        if (!this.gameMan.IsDefender() &&
                            !this.gameMan.IsSingle3dBattle())
                        {
                            m_nextEnemyStateID = -1;
                            this.SetState(State.TurnEndInit);
                            break;
                        }

                        // The buff data of every change entry is collected into one list and
                        // counted under this client's ID in RaidManager; the ID is then reset to
                        // -1.
                        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
                        List<EnemyStateData.StateData> changeStateDataList = enemyMgr.GetChangeEnemyStateDataList();
                        if (changeStateDataList != null && changeStateDataList.Count > 0)
                        {
                            List<EnemyStateData.BuffData> debuffResultList = new List<EnemyStateData.BuffData>();
                            for (int index = 0; index < changeStateDataList.Count; ++index)
                            {
                                debuffResultList.AddRange(changeStateDataList[index].buffData);
                            }
                            EL_Singleton<RaidManager>.GetInstance().CountUpEnemyStateChanged(m_webSocket.GetMyID(), debuffResultList);
                        }
                        m_nextEnemyStateID = -1;
                        this.SetState(State.TurnEndInit);
                    }
		            break;
                }
            case State.EnemyChangeStateWait:
                {
                    // m_changeStateTime counts down only while m_isWaitChangeState is set. This
                    // case neither clears the flag nor changes state, so once the time is up the
                    // stored action runs on every frame until something else does.
                    if (m_isWaitChangeState)
                    {
                        m_changeStateTime -= Time.deltaTime;
                        if (m_changeStateTime <= 0.0f &&
                            m_animEnemyStateData != null &&
                            m_animEnemyStateData.action != null)
                        {
                            m_animEnemyStateData.action();
                        }
                    }
                    break;
                }
            case State.Win:
                {
                    // Win resets the current battle turn each frame; effectTime counts down from
                    // the value set on entry, and a click skips the wait.
                    if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                    {
                        return;
                    }

                    EL_Singleton<QuestManager>.GetInstance().ResetCurrentBattleTurn();

                    effectTime -= Time.deltaTime;
                    if (effectTime < 0.0f || Input.GetMouseButtonDown(0))
                    {
                        QuestManager qMgr = EL_Singleton<QuestManager>.GetInstance();
                        // In a tower dungeon the quest win count is incremented while below the
                        // battle round.
                        if (qMgr.IsEventType(QuestData.AdditionalEventType.TowerDungeon) && qMgr.GetQuestWinCount() < qMgr.GetBattleRound())
                        {
                            qMgr.IncrementQuestWinCount();
                        }

                        // Raid and single 3D battles switch to RaidClear with two more seconds and
                        // the clear logo, and do their cleanup there.
                        if (this.gameMan.IsDefender() || EL_Singleton<GameManager>.I.IsSingle3dBattle())
                        {
                            effectTime = 2;
                            this.m_raidUI.SetActiveLogoClear();
                            this.SetState(State.RaidClear);
                            break;
                        }

                        if (EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.Event)
                        {
                            // イベント戦の場合は自分からのBuffを削除する
                            if(null != EL_Singleton<DeckManager>.GetInstance())
                            {
                                EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
                            }
                            if (null != m_fieldBuffMgr)
                            {
                                m_fieldBuffMgr.DestroyBuffAll(false, false);
                            }
                        }

                        // Enemy buffs and stored enemy buff data are cleared in every mode, before
                        // the scene changes to QUEST and the state parks in Wait.
                        if(null != EL_Singleton<EnemyManager>.GetInstance())
                        {
                            EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
                            EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
                        }

                        if (this.gameMan.IsDefender())
                        {
                            FinalizeRaidBattle();
                        }

                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
                        SetState(State.Wait);
                    }
                    break;
                }
            case State.Wait:
                {
                    break;
                }
            case State.SpecialSkill:
                {
                    break;
                }
            case State.SpecialSkillDialog:
                {
                    // Reflection info is reset on every frame the dialog is open.
                    ResetReflectionInfo();
                    var dm = EL_Singleton<DialogManager>.GetInstance();

                    // 今回の場合はダイアログ中に敵が死ぬことを考慮して更新処理はここに介在させる
                    if (EL_Singleton<EnemyManager>.I.IsDead())
                    {
                        this.ForceCloseCurrentOpeningDialog();
                        this.SSDialogClose();
                    }

                    // A dialog opened during Quiz keeps the quiz timer running; when time runs out
                    // the dialog is destroyed (and in raids force-closed), and raid party attacks
                    // continue meanwhile.
                    if (this.state_backup == State.Quiz)
                    {
                        m_quizController.TimeControl(currentQuiz);

                        if (GetQuizRestTime() <= 0.0f)
                        {
                            dm.Destroy();
                            if(this.gameMan.IsDefender())
                            {
                                this.ForceCloseCurrentOpeningDialog();
                                this.SSDialogClose();
                            }
                            break;
                        }

                        if (this.gameMan.IsDefender())
                        {
                            RaidBattlePartyAttack();
                        }
                    }
                    else if (state_backup == State.GenreSelect)
                    {
                        if (gameMan.IsDefender())
                        {
                            CheckRaidAsyncCommand();
                            RaidBattlePartyAttack();
                            RaidBattlePartyDie();
                            if (UpdateGenreSelectTimer())
                            {
                                this.ForceCloseCurrentOpeningDialog();
                            }
                            if (pollingGenreSelect() != -1)
                            {
                                this.ForceCloseCurrentOpeningDialog();
                                this.SSDialogClose();
                            }
                        }
                    }
                    break;
                }
            case State.Menu:
                {
                    // The menu keeps the quiz timer running when opened from Quiz, and raid
                    // selection work running when opened from GenreSelect; a stunned raid enemy
                    // skips the timer update.
                    if (state_backup == State.Quiz)
                    {
                        m_quizController.TimeControl(currentQuiz);

                        if (this.gameMan.IsDefender())
                        {
                            RaidBattlePartyAttack();
                        }
                    }
                    else if (state_backup == State.GenreSelect)
                    {
                        if (gameMan.IsDefender())
                        {
                            CheckRaidAsyncCommand();
                            RaidBattlePartyAttack();
                            RaidBattlePartyDie();
                            if (EL_Singleton< EnemyManager >.I.IsRaidEnemyStun())
                            {
                                break;
                            }
                            if (UpdateGenreSelectTimer())
                            {
                                this.ForceCloseCurrentOpeningDialog();
                            }
                        }
                    }

                    // m_QuestMenu must have an IQuestMenu component. Retiring moves to
                    // GameOverWait and retires the quest; cancelling restores the backup state and
                    // destroys the menu object.
                    IQuestMenu iQuestMenu = (m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu);
                    if (iQuestMenu.CheckRetired())
                    {
                        SetState(State.GameOverWait);
                        RetireQuest();
                    }
                    else if (iQuestMenu.CheckCancelRetired())
                    {
                        RecoverBackupState();
                        Destroy(m_QuestMenu);
                        m_QuestMenu = null;
                    }
                    break;
                }
            case State.EnemyInfoDialog:
                {
                    // Like the menu during raid selection, except that a polled genre also closes
                    // the dialog and restores the backup state.
                    if (state_backup == State.GenreSelect)
                    {
                        if (gameMan.IsDefender())
                        {
                            CheckRaidAsyncCommand();
                            RaidBattlePartyAttack();
                            RaidBattlePartyDie();
                            if (EL_Singleton<EnemyManager>.I.IsRaidEnemyStun())
                            {
                                break;
                            }
                            if (UpdateGenreSelectTimer())
                            {
                                this.ForceCloseCurrentOpeningDialog();
                            }
                            if (pollingGenreSelect() != -1)
                            {
                                this.ForceCloseCurrentOpeningDialog();
                                this.RecoverBackupState();
                            }
                        }
                    }
                    break;
                }
            case State.Shuffle:
                {
                    break;
                }
            case State.GameOver:
                // In raids, member deaths are processed and the quiz UI reset on every GameOver
                // frame.
                if (gameMan.IsDefender())
                {
                    RaidBattlePartyDie();
                    ResetQuizUI();
                }
                break;
            case State.GameOverWait:
                {
                    break;
                }
            case State.Resurrection:
                // effectTime counts down; once negative, battle BGM resumes and the state returns
                // to m_raidGameOverRetState. Raid and single 3D battles then set it back to
                // TurnEndInit, so that is the return target until another case sets it.
                effectTime -= Time.deltaTime;
                if (effectTime < 0.0f)
                {
                    ReplayBattleBGM();
                    
                    if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                    {
                        this.SetState(this.m_raidGameOverRetState);
                        this.m_raidGameOverRetState = State.TurnEndInit;
                    }
                    else
                    {
                        this.SetState(this.m_raidGameOverRetState);
                    }

                    m_isContinueForSupporter = true;

                    m_isContinued = true;
                }
                break;
            case State.EnemyTreasure:
                // FinishBattle is called once effectTime drops below zero.
                effectTime -= Time.deltaTime;
                if (effectTime < 0.0f)
                {
                    FinishBattle();
                }
                break;
            case State.Angry:
                // effectTime grows after the checks, so the two second test sees earlier frames'
                // total. Raid and single 3D battles show enemy UI, switch angry attributes, reset
                // the timer and go to AngryUIAnim; others also wait for the angry process and
                // return to PreemptiveAttack when that was the backup.
                if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                {
                    if (effectTime > 2.0f)
                    {
                        m_raidUI.SetActiveEnemyUI(true);
                        Enemy[] angryEnemys = EL_Singleton<EnemyManager>.I.GetRaidAngryEnemys();
                        foreach (Enemy angry in angryEnemys)
                        {
                            angry.ChangeAngryAttr();
                        }
                        effectTime = 0.0f;
                        this.SetState(State.AngryUIAnim);
                    }
                }
                else
                {
                    if (effectTime > 2.0f && EL_Singleton<EnemyManager>.I.IsFinishAngryProcess())
                    {
                        if(state_backup == State.PreemptiveAttack)
                        {
                            SetState(State.PreemptiveAttack);
                        }
                        else
                        {
                            this.SetState(State.AngryUIAnim);
                        }
                    }
                }
                effectTime += Time.deltaTime;
                break;
            case State.AngryUIAnim:
                // After two seconds raids close the skill text and go to TurnEndInit; others
                // return to EnemyPanic when that was the backup, or go to TurnEnd.
                if (effectTime > 2.0f)
                {
                    if (this.gameMan.IsDefender())
                    {
                        this.m_raidUI.CloseSkillText();
                        this.SetState(State.TurnEndInit);
                    }
                    else
                    {
                        if (state_backup == State.EnemyPanic)
                        {
                            SetState(State.EnemyPanic);
                        }
                        else
                        {
                            this.SetState(State.TurnEnd);
                        }
                    }
                }
                effectTime += Time.deltaTime;
                break;
            case State.StunIn:
                // Raids wait for the stun animation or a five second cap, then show enemy UI and
                // auras; other modes pass straight to TurnEndInit.
                if (this.gameMan.IsDefender())
                {
                    if (this.m_isRaidStunAnimEnd || this.effectTime > 5.0f)
                    {
                        this.m_raidUI.SetActiveEnemyUI(true);
                        this.m_partyManager.InvokeEffectAura();
                        this.SetState(State.TurnEndInit);
                    }
                    else
                    {
                        this.effectTime += Time.deltaTime;
                    }
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }
                break;
            case State.FinishProcessBuffs:
                // Same leader handshake as after attacks: the leader waits for every member in
                // this state, sends buffs complete and moves on; others wait for
                // m_IsCompleteRaidProcessBuff. Both dispatch party attacks before
                // ProcessMemberBuffs.
                if (gameMan.IsDefender())
                {
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if (isLeader)
                    {
                        m_IsCompleteRaidProcessBuff = false;
                        if (m_partyManager.IsAllMemberQuizState(State.FinishProcessBuffs, m_webSocket.GetMyID(), true))
                        {
                            m_webSocket.SendCompleteBuffs();

                            RaidBattlePartyAttack();
                            SetState(State.ProcessMemberBuffs);
                        }
                    }
                    else
                    {
                        if (m_IsCompleteRaidProcessBuff)
                        {
                            m_IsCompleteRaidProcessBuff = false;
                            RaidBattlePartyAttack();
                            SetState(State.ProcessMemberBuffs);
                        }
                    }
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }
                break;
            case State.ProcessMemberBuffs:
                if (gameMan.IsDefender())
                {
                    CheckLogoutStatusForCoopQuiz();
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if (isLeader)
                    {
                        m_IsCompleteRaidMemberBuffs = false;
                        // Here the leader also waits for member attacks to end before sending
                        // member buffs complete.
                        if (m_partyManager.IsAllMemberQuizState(State.ProcessMemberBuffs, m_webSocket.GetMyID(), true) &&
                            m_partyManager.IsMemberAttackEnd())
                        {
                            m_webSocket.SendCompleteMemberBuffs();
                            SetState(State.ProcessSyncMemberInfoInit);
                        }
                    }
                    else
                    {
                        if (m_IsCompleteRaidMemberBuffs)
                        {
                            m_IsCompleteRaidMemberBuffs = false;
                            SetState(State.ProcessSyncMemberInfoInit);
                        }
                    }
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }
                break;
            case State.ProcessSyncMemberInfoInit:
                // The move to ProcessSyncMemberInfo is requested before game over handling, and
                // this client's info is synced after both.
                if (CheckDeathAwakeInvoke())
                {
                    return;
                }
                SetState(State.ProcessSyncMemberInfo);

                if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                {
                    if (gameMan.IsDefender())
                    {
                        m_raidGameOverRetState = State.ProcessSyncMemberInfoInit;
                    }
                    ChangeGameOver(false);
                }

                SyncMyInfo(true);
                break;
            case State.ProcessSyncMemberInfo:
                if (CheckDeathAwakeInvoke())
                {
                    return;
                }
                // A raid game over here records ProcessSyncMemberInfoInit as the return state,
                // then the same handshake leads to RaidSyncEnemyInfoInit.
                if (gameMan.IsDefender())
                {
                    if (EL_Singleton<DeckManager>.GetInstance().IsGameOver() && (gameMan.IsDefender()))
                    {
                        m_raidGameOverRetState = State.ProcessSyncMemberInfoInit;
                        ChangeGameOver(false);
                        if (!IsRaidResurrectionWait())
                        {
                            return;
                        }
                    }
                    CheckLogoutStatusForCoopQuiz();
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if(isLeader)
                    {
                        m_IsCompleteSyncGenelalWait = false;
                        if(m_partyManager.IsAllMemberQuizState(State.ProcessSyncMemberInfo, m_webSocket.GetMyID(), true) &&
                            m_partyManager.IsMemberAttackEnd())
                        {
                            m_webSocket.SendSyncGenealWait();
                            SetState(State.RaidSyncEnemyInfoInit);
                        }
                    }
                    else
                    {
                        if(m_IsCompleteSyncGenelalWait)
                        {
                            m_IsCompleteSyncGenelalWait = false;
                            SetState(State.RaidSyncEnemyInfoInit);
                        }
                    }
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }

                break;

            case State.RaidSyncEnemyInfoInit:
                if (gameMan.IsDefender())
                {
                    // Prepares enemy info sync: the completion flag for the leader is set,
                    // effectTime zeroed for the resend timer, turn damage set up and the next
                    // enemy state cleared.
                    EL_Singleton<RaidManager>.GetInstance().SetCompleteSyncEnemyInfoFlag(GetLeaderID());
                    effectTime = 0f;
                    SetState(State.RaidSyncEnemyInfo);
                    EL_Singleton<EnemyManager>.GetInstance().SetupTurnDamage();
                    m_nextEnemyStateID = -1;
                    MakeMemberWaitLoadingIcon();
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }
		        break;

            case State.RaidSyncEnemyInfo:
		        if (gameMan.IsDefender())
                {
                    // The leader finishes once RaidManager reports the sync complete; other
                    // members finish on m_IsCompleteRaidSyncEnemyInfo.
                    if (EL_Singleton<RaidManager>.GetInstance().IsCompletedSyncEnemyInfo())
                    {
                        if(GetLeaderID() == m_webSocket.GetMyID())
                        {
                            m_webSocket.SendSyncEnemyInfoComplete();
                            EL_Singleton<RaidManager>.GetInstance().InitSyncEnemyInfo();
                            SetState(State.TurnEndInit);
                        }
                    }
                    if (m_IsCompleteRaidSyncEnemyInfo && GetLeaderID() != m_webSocket.GetMyID())
                    {
                        m_IsCompleteRaidSyncEnemyInfo = false;
                        EL_Singleton<RaidManager>.GetInstance().InitSyncEnemyInfo();
                        SetState(State.TurnEndInit);
                    }
                    else if (GetLeaderID() == m_webSocket.GetMyID())
                    {
                        // Uses unscaled time, so game speed does not affect the resend interval.
                        // With effectTime zeroed on entry, the first send happens on the first
                        // frame, then once a second until the sync completes.
                        effectTime -= Time.unscaledDeltaTime;
                        if (effectTime <= 0)
                        {
                            SendSyncEnemyInfo();
                            effectTime = 1.0f;
                        }
                    }
                    EL_Singleton<RaidManager>.GetInstance().SetCompleteSyncEnemyInfoFlag(GetLeaderID());
                    CheckRaidAsyncCommand();
                }
                else
                {
                    this.SetState(State.TurnEndInit);
                }
		        break;
            case State.TurnEndInit:
                // TurnEndInit: multiple buffs and death awake first, then mode-specific work,
                // ending in TurnEnd.
                CheckDestoryMulipleBuff();
                if (CheckDeathAwakeInvoke())
                {
                    return;
                }
                // Raid turn end: healed target list cleared, loading icon removed, submission
                // sent, and game over returns here after resurrection.
                if (gameMan.IsDefender())
                {
                    // スキルで回復した対象は以下の通信ディレイや戦死で演出が飛んでくるため、ここで初期化しておく。
                    m_skillAnswerEffectedList.Clear();

                    if (this.m_loadingObj != null)
                    {
                        Destroy(m_loadingObj.gameObject);
                        this.m_loadingObj = null;
                    }

                    SendSubmissionData();
                    if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        m_raidGameOverRetState = State.TurnEndInit;
                        ChangeGameOver(false);
                        if (!IsRaidResurrectionWait())
                        {
                            return;
                        }
                    }
                    // m_isRaidStateChange lets stun, enemy state change and angry checks run once:
                    // it is set before them, so a check that breaks to run its effect is not
                    // repeated when TurnEndInit is entered again. It is not reset in this method.
                    if (!EL_Singleton<EnemyManager>.GetInstance().IsRaidEnemyDeadAnyOne() && !m_isRaidStateChange)
                    {
                        m_isRaidStateChange = true;
                        if (CheckRaidEnemyStun())
                        {
                            break;
                        }

                        if (CheckRaidEnemyStateChange())
                        {
                            break;
                        }

                        if (SetupAngryState())
                        {
                            break;
                        }
                    }
                    // Asynchronous commands are processed, resurrection counts counted down and
                    // this client's resurrection count read.
                    CheckRaidAsyncCommand(false);

                    RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
                    if(raidMgr != null)
                    {
                        raidMgr.CountDownResurrectionCount();
                    }

                    int resurrectionCount = 0;
                    RaidManager.RaidMemberCtrlData data = EL_Singleton<RaidManager>.GetInstance().GetMyData();
                    if (data != null)
                    {
                        resurrectionCount = data.resurrectionCount;
                    }

                    // This client's ID must already be a key in m_raidSyncList, since the indexer
                    // is used directly. Its turn end is marked locally and sent with game over,
                    // dead attribute and resurrection count.
                    m_raidSyncList[m_webSocket.GetMyID()].isTurnEnd = true;
                    m_webSocket.SendTurnEnd(EL_Singleton<DeckManager>.GetInstance().IsGameOver(), EL_Singleton<DeckManager>.GetInstance().IsDeadAttr(), resurrectionCount);
                    SyncMyInfo(false);                    

                    // Reconnected members not yet in m_raidSyncList are added, revived in the turn
                    // list and marked logged in with their new login time. Deferred IDs are marked
                    // turn-ended on the first such member, and the defer list is then cleared.
                    foreach (RaidBattleQueue.CommandDataLogin commandData in m_reconnectList)
                    {
                        if (m_raidSyncList.ContainsKey(commandData.memberID))
                        {
                            continue;
                        }
                        RaidAddMember(commandData.memberID, commandData.loginTime, false);
                        m_raidBattleTurnList.Revive(commandData.memberID);
                        foreach (RaidManager.RaidMemberCtrlData ctrlData in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
                        {
                            if(ctrlData.memberID == commandData.memberID)
                            {
                                ctrlData.loginTime = commandData.loginTime;
                                ctrlData.isLogout = false;
                                break;
                            }
                        }

                        if(m_partyManager != null)
                        {
                            m_partyManager.SetupMemberColor();
                        }
                        foreach(long deferId in m_reconnectDefer)
                        {
                            if(m_raidSyncList.ContainsKey(deferId))
                            {
                                m_raidSyncList[deferId].isTurnEnd = true;
                            }
                        }
                        m_reconnectDefer.Clear();
                    }

                    // When resurrection recovery is needed, raids wait in RaidResurrectionWait
                    // instead of going to TurnEnd.
                    if (CheckRaidRecoverResurrection())
                    {
                        SetState(State.RaidResurrectionWait);
                        return;
                    }
                }
                else if(gameMan.IsSingle3dBattle())
                {
                    // In single 3D battles game over returns here with no resurrection wait check,
                    // and the same one-time state change and angry checks apply.
                    if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        m_raidGameOverRetState = State.TurnEndInit;
                        ChangeGameOver(false);
                        return;
                    }

                    if (!EL_Singleton<EnemyManager>.GetInstance().IsRaidEnemyDeadAnyOne() && !m_isRaidStateChange)
                    {
                        m_isRaidStateChange = true;
                        if(CheckRaidEnemyStateChange())
                        {
                            break;
                        }

                        if (SetupAngryState())
                        {
                            break;
                        }
                    }
                }

                SetState(State.TurnEnd);

                break;
            case State.EndlessBattleInit:
                {
                    EndlessBattleData endlessBattleData;
                    endlessBattleData = EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData();
                    // Without endless data the delayed cut-in flag is cleared and the turn ends
                    // normally.
                    if(endlessBattleData == null)
                    {
                        m_isDelayCutInEffect = false;
                        SetState(State.TurnEndInit);
                        return;
                    }

                    // While a cut-in is delayed, it plays (time type or orb type) and the case
                    // breaks, so enemy repop waits for the flag to clear.
                    if(m_isDelayCutInEffect)
                    {
                        if(endlessBattleData.IsTimeType())
                        {
                            PlayCutInEffectEndlessBattle();
                        }
                        else
                        {
                            PlayCutInEffectEndlessBattleWithOrb();
                        }
                        
                        break;
                    }

                    var enemyDataList = endlessBattleData.GetNextEnemyDataList();
                    // With no next enemies, the remaining time is set to zero and the turn ends.
                    if (enemyDataList == null || enemyDataList.Count == 0)
                    {
                        endlessBattleData.currentRemainTime = 0;
                        SetState(State.TurnEndInit);
                        return;
                    }

                    if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                    {
                        PlayCameraToDefaultRaid();
                    }
                    else
                    {
                        PlayCameraToDefault();
                    }
                    EL_Singleton<DeckManager>.GetInstance().ResetManualTarget();

                    // A popup prefab is spawned at a fixed height with the repop text; the text
                    // object is destroyed after one second.
                    var effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/PreemptiveAttackWindow"));
                    effect.transform.position = new Vector3(0.0f, 2200.0f, 0.0f);

                    SysFontText begin = effect.GetComponentInChildren< SysFontText >();
                    begin.Text = GameString.GetString("ENEMY_SKILL_PredationRePop");
                    GameObject.Destroy(begin.gameObject, 1.0f);

                    BattleSkillManager battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
                    string path = "EF_PredationRePop_kueee30b";
                    // The repop effect bundle is loaded only when BattleSkillManager does not
                    // already hold it.
                    if (!battleSkillManager.HasBundleObject(path))
                    {
                        battleSkillManager.ClearBundleResourceList();
                        battleSkillManager.MakeESBundleResourceList(path);
                    }

                    EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                    Shader cardShader = Shader.Find("Custom/CardChara");
                    Shader fadeShader = Shader.Find("brarovik/Alpha Blended * Color + CullBack");
                    eMgr.Init();
                    Enemy[] enemys = eMgr.enemys;
                    eMgr.SetEnemyNum(enemyDataList.Count);
                    // ENEMY_POS is indexed by count minus one, so three enemies use ENEMY_POS[2];
                    // the empty list was excluded above, and data beyond the enemy array is
                    // ignored.
                    Vector3[] pos = eMgr.ENEMY_POS[enemyDataList.Count - 1];
                    EL_Singleton<EnemyManager>.GetInstance().SetupEnemyPosition(false);
                    for (int i = 0; i < enemyDataList.Count; ++i)
                    {
                        if (i >= enemys.Length)
                        {
                            break;
                        }
                        Enemy e = enemys[i];
                        EnemyData data = enemyDataList[i];
                        Vector3 p = pos[i];

                        // Each enemy is reset to full HP, repopped with its data, placed two units
                        // below its target, scaled to one, shown and faded to alpha zero; meshes
                        // not using the card shader switch to the fade shader.
                        data.currentHp = data.hp;
                        e.Repop();
                        e.SetEnemyData(data, false);
                        e.ResetStrongLabelFlag();
                        e.SetOrbPosition(i);
                        e.SetHpGuageScale(new Vector3(0.0f, 0.0f, 1.0f));
                        e.SetHpBGActive(false);
                        e.SetState(Enemy.State.Idle);
                        e.SetupPosition(p, true);
                        Transform t = e.transform;
                        t.localPosition = p + new Vector3(0.0f, -2.0f, 0.0f);
                        t.localScale = Vector3.one;
                        e.gameObject.SetActive(true);
                        MeshRenderer[] cardMeshs = e.EnemyCard.GetComponentsInChildren<MeshRenderer>();
                        Utils.ChangeShaderColor(cardMeshs, "_Color", new Color(1.0f, 1.0f, 1.0f, 0.0f));
                        // One entry per mesh, null when it has no materials, so index j in the
                        // completion callback lines up with cardMeshs[j].
                        List<Shader[]> shaders = new List<Shader[]>(cardMeshs.Length);
                        for(int j = 0; j < cardMeshs.Length; ++j)
                        {
                            MeshRenderer m = cardMeshs[j];
                            if (m.materials.Length > 0)
                            {
                                Shader[] shader = new Shader[m.materials.Length];
                                for (int mat_i = 0; mat_i < shader.Length; ++mat_i)
                                {
                                    shader[mat_i] = m.materials[mat_i].shader;
                                    if (shader[mat_i].name != cardShader.name)
                                    {
                                        m.materials[mat_i].shader = fadeShader;
                                    }
                                }
                                shaders.Add(shader);
                            }
                            else
                            {
                                shaders.Add(null);
                            }
                        }

                        float anim_time = 1.0f;
                        float delay = 1.0f;
                        // The first tween only waits `delay` seconds; its completion puts the
                        // saved shaders back.
                        iTween.ValueTo(e.gameObject, iTween.Hash(
                            "from", 0.0f,
                            "to", 1.0f,
                            "time", delay,
                            "easetype", iTween.EaseType.easeOutQuint,
                            "absoluteapply", true,
                            "absolutecomplete", true,
                            "onupdate", new Action<float>((float val) =>
                            {
                            }),
                            "oncomplete", new Action(() =>
                            {
                                for (int j = 0; j < cardMeshs.Length; ++j)
                                {
                                    MeshRenderer m = cardMeshs[j];
                                    if (null != shaders[j])
                                    {
                                        for (int mat_i = 0; mat_i < shaders[j].Length; ++mat_i)
                                        {
                                            m.material.shader = shaders[j][mat_i];//カードのシェーダーに戻す
                                        }
                                    }
                                }
                            })
                        ));

                        // After the one second delay the enemy rises to its position over
                        // anim_time while spinning 360 degrees.
                        iTween.MoveTo(e.gameObject, iTween.Hash(
                            "position", p,
                            "islocal", true,
                            "time", anim_time,
                            "easetype", iTween.EaseType.easeOutQuint,
                            "absoluteapply", true,
                            "absolutecomplete", true,
                            "delay", delay
                            ));

                        iTween.RotateAdd(e.gameObject, iTween.Hash(
                            "y", 360.0f,
                            "time", anim_time,
                            "easetype", iTween.EaseType.easeOutQuint,
                            "absoluteapply", true,
                            "absolutecomplete", true,
                            "delay", delay
                            ));

                        iTween.ValueTo(e.gameObject, iTween.Hash(
                            "from", 0.0f,
                            "to", 1.0f,
                            "time", anim_time,
                            "easetype", iTween.EaseType.easeOutQuint,
                            "absoluteapply", true,
                            "absolutecomplete", true,
                            "onupdate", new Action<float>((float val) =>
                            {
                            }),
                            "oncomplete", new Action(() =>
                            {

                            }),
                            "delay", delay
                        ));
                    }

                    effectTime = 0;
                    // effectTime is zeroed so EndlessBattleFinish can count up to its delay.
                    SetState(State.EndlessBattleFinish);
                }
                break;
            case State.EndlessBattleFinish:
                // After SKILL_BOOST_EFFECT_DELAY seconds, player status is saved, the strong enemy
                // label shown and NPC data reset before TurnEndInit.
                if(effectTime > SKILL_BOOST_EFFECT_DELAY)
                {
                    effectTime = 0;

                    //プレイヤーの状態保存
                    EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();

                    //敵HPラベル描画する
                    EL_Singleton<EnemyManager>.GetInstance().ShowStrongEnemyLabel(0);

                    NpcManager npcMgr = EL_Singleton<NpcManager>.GetInstance();
                    if(npcMgr != null)
                    {
                        npcMgr.SetNpcDataAfterRevial();
                    }

                    SetState(State.TurnEndInit);

                }

                effectTime += Time.deltaTime;
                break;
            case State.TurnEnd:
                // TurnEnd order: skill-steal and AI death, a TurnEnd passive, pending reflection,
                // raid enemy resurrection, SingleQTE and supporter kill reward, each ending the
                // frame; then treasure, inverse attribute and legend mode waits, and finally the
                // turn-advance block.
                if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                {
                    return;
                }

                if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                {
                    return;
                }

                if (EL_Singleton<EnemyPassiveManager>.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.TurnEnd, false))
                {
                    StartCoroutine(this.PassiveRoutine(EnemyPassiveManager.ActionTiming.TurnEnd));
                    this.state_backup = State.TurnEnd;
                    SetState(State.Passive);
                    return;
                }

                // A pending reflection returns here afterwards, since Reflection restores
                // state_backup for any return target other than Defense.
                if (EL_Singleton<DeckManager>.I.HasReflection())
                {
                    SetupReflectionState(state, ReflectionType.Default);
                    return;
                }

                if (gameMan.IsDefender())
                {
                    // Only live raid enemies with a RaidEnemyCtrl are checked; the first
                    // Resurrection skill in any enemy's turn-end list sends the turn to
                    // RaidEnemyResurrect, which consumes that skill.
                    Enemy[] allEnemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
                    for (int i = 0; i < allEnemys.Length; i++)
                    {
                        if (allEnemys[i] == null ||allEnemys[i].RaidEnemyCtrl == null|| allEnemys[i].IsRaidEnemyDead())
                        {
                            continue;
                        }

                        List<Enemy.SkillArgs> skillList = allEnemys[i].enemySkillTurnEndActionList;
                        if (skillList == null || skillList.Count < 1)
                        {
                            continue;
                        }
                        for (int argIndex = 0; argIndex < skillList.Count; argIndex++)
                        {
                            if (null == skillList[argIndex] || null == skillList[argIndex].skillData)
                            {
                                continue;
                            }

                            if (skillList[argIndex].skillData.type == (int)EnemySkillData.Type.Resurrection)
                            {
                                SetState(State.RaidEnemyResurrect);
                                return;
                            }
                        }
                    }
                }

                // 特定のクイズ選択時にSingleQTE状態に移行する
                if (this.IsPlaySingleQTE())
                {
                    this.ChangeStateInitSingleQTE();
                    return;
                }

                if(SupporterKillRewardAction())
                {
                    return;
                }

                bool idleState = true;
                // treasureDroppedEnemyIndex is -1 when no treasure dropped. A dead or disabled
                // dropper that has not escaped, with its treasure not yet at ApperedIdle, makes
                // idleState false and skips the whole turn-advance block for this frame.
                if(EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex != -1)
                {
                    Enemy enemy = EL_Singleton<EnemyManager>.GetInstance().enemys[EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex];
                    if (enemy.GetState() == Enemy.State.Dead || enemy.GetState() == Enemy.State.Disable)
                    {
                        if (EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle && !enemy.IsEscaped())
                        {
                            idleState = false;
                        }
                    }
                }

                // Resetting the inverse attribute frames starts a 0.5 second coroutine; while it
                // runs the case breaks, and the frame that starts it also skips the rest.
                if (IsSomeoneWillDestroyInverseAttrBuff)
                {
                    m_isSomeoneWillDestroyInverseAttrBuff = false;
                    m_isProcessResetInverseAttrEffect = true;
                    EL_Singleton<DeckManager>.I.ResetCardFrameByInverseAttr();
                    StartCoroutine(Utils.WaitForSecondsCallback(0.5f, () =>
                    {
                        m_isProcessResetInverseAttrEffect = false;
                    }));
                }
                else if (IsProcessResetInverseAttrEffect)
                {
                    break;
                }
                else
                {
                    bool existIn3dDefine5CharaCondition = true;
                    if(EL_Singleton< NpcManager >.GetInstance() != null &&
                        EL_Singleton< NpcManager >.GetInstance().IsEventMode())
                    {
                        existIn3dDefine5CharaCondition = false;
                    }

                    // m_legendModeState steps from 0 to 1 inside TurnEnd: at 0 it advances and
                    // tries legend mode, ending the frame if it started; at 1 it waits while the
                    // legend effect runs. Event-mode NPC battles skip this, and this method never
                    // sets it back to 0.
                    if(existIn3dDefine5CharaCondition)
                    {
                        if (m_legendModeState == 0)
                        {
                            m_legendModeState++;
                            bool ret = EL_Singleton<DeckManager>.I.SetupLegendMode();
                            if (ret == true)
                            {
                                break;
                            }
                        }
                        else if (m_legendModeState == 1)
                        {
                            if (EL_Singleton<DeckManager>.I.IsEnableEffectInvokeLegendMode() && !EL_Singleton<DeckManager>.I.IsFinishEffectInvokeLegendMode())
                            {
                                break;
                            }
                        }
                    }

                    // Idle turn end repeats the kill awake, death awake, game over and saver
                    // checks; raid and single 3D game over return to TurnEnd after resurrection.
                    if (idleState == true)
                    {
                        CheckAtkUpFinishMoraleEnhanceBuff();
                        if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
                        {
                            ExecuteActionAwakeSkillOnKillEnemy(false);
                            return;
                        }
                        if (CheckDeathAwakeInvoke())
                        {
                            return;
                        }
                        if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                        {
                            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                            {
                                m_raidGameOverRetState = State.TurnEnd;
                            }
                            ChangeGameOver(false);
                            if (!IsRaidResurrectionWait())
                            {
                                return;
                            }
                        }

                        if (EL_Singleton<DeckManager>.GetInstance().IsSaverArrive())
                        {
                            return;
                        }

                        // エンドレスイベントであればここで終了判定を行う
                        EndlessBattleData endlessBattleData = EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData();
                        bool isBattleFinish = false;
                        if (endlessBattleData != null)
                        {
                            //戦闘終了時ならこのフラグが経った瞬間終了処理を行う
                            isBattleFinish = endlessBattleData.IsBattleFinish();
                        }


                        //敵が死亡していたら終了
                        //スリ抜け死亡時はここでは終了とはならない
                        if (EL_Singleton<EnemyManager>.GetInstance().IsFinish() || isBattleFinish)
                        {
                            FinishBattle();
                            return;
                        }
                        else if (IsPassedReflectionState())
                        {
                            ResetPassedReflectionStateFlag();
                            if (!(gameMan.IsDefender() || gameMan.IsSingle3dBattle()) && EL_Singleton<EnemyManager>.GetInstance().IsDeadWithoutRevival())
                            {
                                //スリ抜け敵が死んでいて、もう復活もしない場合 == 全滅条件を満たしていて、
                                //反射終了時点が最後の反射であった場合終了処理をいれておく
                                FinishBattle();
                                return;
                            }
                        }
                        else if (m_isExecuteDeathActionByProcessBuff || m_isExecutedEnemyEscape)
                        {
                            m_isExecuteDeathActionByProcessBuff = false;
                            m_isExecutedEnemyEscape = false;
                            //逃げて（死亡して）しまったら終了とする
                            if (!(gameMan.IsDefender() || gameMan.IsSingle3dBattle() || gameMan.IsCoop2P()) && EL_Singleton<EnemyManager>.GetInstance().IsDeadWithoutRevival())
                            {
                                FinishBattle();
                                return;
                            }
                        }

                        // In raids a dead enemy sends a death sync and breaks; otherwise deaths
                        // and commands are processed before checking whether all members have
                        // ended the turn.
                        if (gameMan.IsDefender())
                        {
                            if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                            {
                                m_webSocket.SendEnemyDieSync();
                                break;
                            }
                            else
                            {
                                RaidBattlePartyDie();
                                CheckRaidAsyncCommand(false);

                                // Until every member has ended the turn, the leader draws two
                                // seeds, stores them in EnemyManager and FieldBuffManager, sends
                                // reconnect data with them to each reconnecting member and moves
                                // to RaidTurnEndWait; other members just break and check again
                                // next frame.
                                if (!IsRaidTurnEnd())
                                {
                                    MakeMemberWaitLoadingIcon();
                                    if (GetLeaderID() == m_webSocket.GetMyID())
                                    {
                                        // The int overload of Random.Range excludes its maximum,
                                        // so the seed lies between int.MinValue and one below the
                                        // given bound.
                                        int randomSeed = UnityEngine.Random.Range(int.MinValue, 1073741823);
                                        EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
                                        em.SetRandomSeed(randomSeed);
                                        int fieldAttackSeed = UnityEngine.Random.Range(int.MinValue, 1073741823);
                                        FieldBuffManager fom = EL_Singleton<FieldBuffManager>.GetInstance();
                                        fom.FieldAttackRandomSeed = fieldAttackSeed;
                                        
                                        foreach (RaidBattleQueue.CommandDataLogin login in m_reconnectList)
                                        {
                                            RaidReconnectSyncData data = CreateReconnectData(login.loginTime, randomSeed, fieldAttackSeed);
                                            SendRaidReconnectSyncData(login.memberID, data);
                                        }
                                        m_isSaveHost = false;
                                        SetState(State.RaidTurnEndWait);
                                    }
                                    break;
                                }

                                // Once all members have ended the turn, the loading icon is
                                // removed, every member's turn-end flag is cleared for the next
                                // turn and the reconnect list emptied.
                                if (this.m_loadingObj != null)
                                {
                                    Destroy(m_loadingObj.gameObject);
                                    this.m_loadingObj = null;
                                }
                                foreach (KeyValuePair<long, QuizManager.RaidMemberSyncData> pair in m_raidSyncList)
                                {
                                    pair.Value.isTurnEnd = false;
                                }
                                m_isRaidTurnStart = false;
                                m_reconnectList.Clear();
                            }
                        }

                        if (EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle())
                        {
                            if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                            {
                                this.SetState(QuizManager.State.RaidEnemyDie);
                                break;
                            }
                        }

                        // New turn preparation: turn start HP recorded, used skills cleared, deck
                        // tweens completed, a session request sent and observers notified with the
                        // kill order.
                        EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                        eMgr.SetTurnStartHP();
                        eMgr.ClearTurnUsedSkill();
                        EL_Singleton<DeckManager>.GetInstance().CompleteAllITween();

                        SendSeesionRequest();

                        // イベント処理 : 一連の戦闘終了時
                        QuestManager q = EL_Singleton<QuestManager>.GetInstance();
                        if (q != null)
                        {
                            EventData e = new EventData(EventData.Pattern.AfterFight, q.KillOrderContainer);
                            q.NotifyObserver(e);
                        }

                        // ダミーボスの無限湧き出し対策
                        // 出現数と上限出現数が同じ場合は出現数をクリアして無限湧きを防ぐ
                        QuizOverrideOption overrideOption = gameMan.GetQuizOverrideOption();
                        // Counts quizzes with override info that are in Appeared state. Below
                        // oneTime appeared, with generateCount at least oneTime, interval drops
                        // each turn end; once negative, generateCount falls to the appeared count.
                        // Example: oneTime 2, generateCount 2, one appeared, interval 1: next turn
                        // 0, the one after -1, then generateCount becomes 1.
                        if ((overrideOption != null) && (overrideOption.immortal == 2))
                        {
                            int m_appear_num = 0;
                            for (int q_i = 0, q_l = quizInfoList.Length; q_i < q_l; q_i++)
                            {
                                QuizData quizData = quizInfoList[q_i].data;
                                if ((quizData != null) && (quizData.quizOverrideInfoID > 0))
                                {
                                    if (quizData.state == QuizData.State.Appeared)
                                    {
                                        m_appear_num++;
                                    }
                                }
                            }
                            if ((m_appear_num < overrideOption.oneTime) && (overrideOption.generateCount >= overrideOption.oneTime))
                            {
                                overrideOption.interval--;
                                if (overrideOption.interval < 0)
                                {
                                    overrideOption.generateCount = m_appear_num;
                                }
                            }
                        }
 
                        SetupTurnStart();
                    }

                    // The NPC action turn steps on every frame that reaches this point, including
                    // frames where idleState is false.
                    if (EL_Singleton<NpcManager>.GetInstance() != null &&
                        EL_Singleton<NpcManager>.GetInstance().HasNpcAction())
                    {
                        EL_Singleton<NpcManager>.GetInstance().StepActionTurn();
                    }

                    isAnswered = false;
                }
                break;
            case State.RaidTurnEndWait:
                // RaidTurnEndWait: the leader waits until every member's isTurnEnd is true;
                // m_isSaveHost ensures the host save starts once.
                if (CheckDeathAwakeInvoke())
                {
                    return;
                }

                RaidBattlePartyDie();
                CheckRaidAsyncCommand(false);

                if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                {
                    if (gameMan.IsDefender())
                    {
                        m_raidGameOverRetState = State.TurnEnd;
                    }
                    ChangeGameOver(false);
                }
                
                if (GetLeaderID() == m_webSocket.GetMyID())
                {
                    bool flag = true;
                    foreach (KeyValuePair<long, QuizManager.RaidMemberSyncData> pair in m_raidSyncList)
                    {
                        if (!pair.Value.isTurnEnd)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag && !m_isSaveHost)
                    {
                        m_isSaveHost = true;
                        // When the resurrection wait is open, the selector moves to the next
                        // member before saving.
                        if (IsOpenResurrectionWaitAtRaid())
                        {
                            NextGenreSelecter();
                        }
                        // A fresh seed is drawn but replaced by EnemyManager's stored seed when
                        // the manager exists, so the broadcast carries the seed chosen in TurnEnd.
                        int randomSeed = UnityEngine.Random.Range(int.MinValue, 1073741823);
                        EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();

                        if (em != null)
                        {
                            randomSeed = em.GetRandomSeed();
                        }
                        
                        FieldBuffManager fm = EL_Singleton<FieldBuffManager>.GetInstance();
                        int fieldAttackRandomSeed = fm.FieldAttackRandomSeed;
                        m_raidSaveRetryCount = 0;
                        // The save callback broadcasts TurnStart with the member list, both seeds
                        // and the selector index, marks the raid turn started and returns to
                        // TurnEnd. Non-leaders return to TurnEnd at once.
                        RaidSaveHost(false, () => {
                            m_webSocket.SendTurnStart(EL_Singleton<RaidManager>.GetInstance().MemberDataList, randomSeed, fieldAttackRandomSeed, m_genreSelectNo);
                            this.m_isRaidTurnStart = true;
                            this.SetState(State.TurnEnd);
                        });
                    }
                }
                else
                {
                    SetState(State.TurnEnd);
                }
		        break;

            case State.RaidResurrectionWait:
                {
                    // When every member is alive the state moves to TurnEnd, but the leader and
                    // member checks below still run on the same frame.
                    CheckLogoutStatusForCoopQuiz();
                    RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
                    if(raidMgr.IsAllMemberAlive())
                    {
                        SetState(State.TurnEnd);
                        m_IsCompleteRaidResurrectionSync = false;
                    }
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if (isLeader)
                    {
                        if (m_partyManager.IsAllMemberQuizState(State.RaidResurrectionWait, m_webSocket.GetMyID(), true))
                        {
                            SendSyncEnemyInfo();
                            SetState(State.TurnEnd);
                        }
                    }
                    else
                    {
                        if (m_IsCompleteRaidResurrectionSync)
                        {
                            SetState(State.TurnEnd);
                            m_IsCompleteRaidResurrectionSync = false;
                        }
                    }
                    break;
                }

            case State.PrePreemptiveAttack:
                {
                    EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();

                    // Outside raid and single 3D battles, the notification is shown while
                    // effectTime is zero, then the case waits 1.5 seconds, or 2.2 seconds in Event
                    // quests, before setting up the preemptive attack.
                    if (!(gameMan.IsDefender() || gameMan.IsSingle3dBattle()) && effectTime == 0.0f)
                    {
                        ShowPreemptiveAttackNotification();
                    }

                    // Raid and single 3D battles instead wait until no enemy is playing its Appear
                    // animation.
                    if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                    {
                        bool isAct = eMgr.IsRaidEnemyPlaying(RaidBaseCharacter.AnimationType.Appear);
                        if (!isAct)
                        {
                            effectTime = 0.0f;
                            eMgr.SetupPreemptiveAttack_Raid();
                            SetState(State.PreemptiveAttack);
                        }
                    }
                    else
                    {
                        float maxWaitTime = 1.5f;
                        if (EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.Event)
                        {
                            maxWaitTime = 2.2f;
                        }
                        if (effectTime > maxWaitTime)
                        {
                            eMgr.SetupPreemptiveAttack();
                            DisappearCamAttachObj();
                            SetState(QuizManager.State.PreemptiveAttack);
                        }
                        effectTime += Time.deltaTime;
                    }
                    break;
                }

            case State.PreemptiveAttack:
                {
                    if (EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage())
                    {
                        break;
                    }

                    if (EL_Singleton<EnemyManager>.I.CheckDeathAfterAI())
                    {
                        break;
                    }

                    // Complete when no enemy is attacking, all enemies are idle or disabled and
                    // all cards idle.
                    bool isComplete = true;
                    EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();

                    if (eMgr.IsAttacking())
                    {
                        isComplete = false;
                    }
                    if (!eMgr.IsIdleOrDisableAll())
                    {
                        isComplete = false;
                    }
                    if (!EL_Singleton<DeckManager>.GetInstance().IsAllIdle())
                    {
                        isComplete = false;
                    }

                    if (isComplete)
                    {
                        // After finishing, an angry check goes to Angry with PreemptiveAttack as
                        // backup, a pending reflection is set up with the Preemptive type, and
                        // otherwise the camera is restored before TurnStart.
                        eMgr.FinishPreemptiveAttack();
                        if (eMgr.CheckAngryModeTiming(false))
                        {
                            eMgr.SetupAngryMode();
                            state_backup = State.PreemptiveAttack;
                            SetState(State.Angry);
                        }
                        else
                        {
                            var decMgr = EL_Singleton< DeckManager >.GetInstance();
                            if (decMgr.HasReflection())
                            {
                                SetupReflectionState(State.PreemptiveAttack, ReflectionType.Preemptive);
                                break;
                            }

                            AppearCamAttachObj(false);
                            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                            {
                                PlayCameraToDefaultRaid();
                            }
                            SetState(State.TurnStart);
                        }
                    }
                    break;
                }

            case State.AfterEncountEffect:
                {
                    // While an after-encounter effect runs, raid enemy UI stays hidden;
                    // m_isProcessingAfterEncountEffect is set before the action and cleared
                    // outside this case.
                    if (m_isProcessingAfterEncountEffect)
                    {
                        if(gameMan.IsDefender() && m_raidUI != null)
                        {
                            m_raidUI.SetActiveEnemyUI(false);
                        }
                    }
                    else if (this.m_afterEncountEffectList != null &&
                             this.m_afterEncountEffectList.Count > 0)
                    {
                        // Actions run one at a time from the head of the list; a null or empty
                        // list returns to m_backupStateAfterEncountEffect.
                        System.Action action = this.m_afterEncountEffectList[0];
                        this.m_afterEncountEffectList.Remove(action);
                        if (action != null)
                        {
                            m_isProcessingAfterEncountEffect = true;
                            action();
                        }
                    }
                    else if (this.m_afterEncountEffectList == null || this.m_afterEncountEffectList.Count <= 0)
                    {
                        SetState(this.m_backupStateAfterEncountEffect);
                    }

                    break;
                }
            case State.RaidEnemyResurrect:
                {
                    EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                    Enemy[] allEnemys = eMgr.GetAllEnemy();
                    // For each live enemy, the first Resurrection skill in its turn-end list is
                    // set up and removed. The break leaves only the inner loop, so several enemies
                    // can start resurrecting on the same frame.
                    for (int i = 0; i < allEnemys.Length; ++i)
                    {
                        if (allEnemys[i] == null || allEnemys[i].IsRaidEnemyDead())
                        {
                            continue;
                        }

                        List<Enemy.SkillArgs> skillList = allEnemys[i].enemySkillTurnEndActionList;
                        if (skillList == null || skillList.Count < 1)
                        {
                            continue;
                        }
                        for (int skillIndex = 0; skillIndex < skillList.Count; ++skillIndex)
                        {
                            if (null == skillList[skillIndex] || null == skillList[skillIndex].skillData)
                            {
                                continue;
                            }

                            if(skillList[skillIndex].skillData.type == (int)EnemySkillData.Type.Resurrection)
                            {
                                allEnemys[i].SetupRaidTurnEndResurrection(skillList[skillIndex]);
                                skillList.Remove(skillList[skillIndex]);
                                this.SetState(State.RaidEnemyResurrectSync);
                                break;
                            }
                        }
                    }
                    break;
                }
            case State.RaidEnemyResurrectSync:
                {
                    EnemyManager eMgr = EL_Singleton<EnemyManager>.GetInstance();
                    Enemy[] allEnemys = eMgr.GetAllEnemy();
                    // Waits until every live enemy has completed its resurrection, then the leader
                    // handshake; the leader sends enemy info and everyone returns to TurnEnd.
                    for (int i = 0; i < allEnemys.Length; ++i)
                    {
                        if (allEnemys[i] == null || allEnemys[i].IsRaidEnemyDead())
                        {
                            continue;
                        }

                        if (!allEnemys[i].IsRaidEnemyResurrectionComplete())
                        {
                            return;
                        }
                    }

                    CheckLogoutStatusForCoopQuiz();
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if (isLeader)
                    {
                        this.m_IsCompleteRaidEnemyResurrectSync = false;
                        if (m_partyManager.IsAllMemberQuizState(State.RaidEnemyResurrectSync, m_webSocket.GetMyID(), true))
                        {
                            SendSyncEnemyInfo();
                            SetState(State.TurnEnd);
                        }
                    }
                    else
                    {
                        if (m_IsCompleteRaidEnemyResurrectSync)
                        {
                            this.m_IsCompleteRaidEnemyResurrectSync = false;
                            SetState(State.TurnEnd);
                        }
                    }
                    break;
                }
            case State.RaidEnemyDieSync:
                {
                    CheckLogoutStatusForCoopQuiz();
                    // Waits for member attacks to end and for pending damage counts to clear;
                    // prevState is cached so RaidEnemyDie can return there.
                    if (!m_partyManager.IsMemberAttackEnd())
                    {
                        break;
                    }
                    
                    if(EL_Singleton<EnemyManager>.GetInstance().IsExistDamageCount())
                    {
                        break;
                    }

                    m_RaidEnemyDeadCache.prevState = this.prevState;
                    bool isLeader = GetLeaderIDWithoutLogOut() == m_webSocket.GetMyID();
                    if(isLeader)
                    {
                        m_IsCompleteRaidEnemyDieSync = false;
                        if(m_partyManager.IsAllMemberQuizState(State.RaidEnemyDieSync, m_webSocket.GetMyID(), true))
                        {
                            // The leader sends enemy info with true and both sides move to
                            // RaidEnemyDie.
                            SendSyncEnemyInfo(true);
                            SetState(State.RaidEnemyDie);
                        }
                    }
                    else
                    {
                        if(m_IsCompleteRaidEnemyDieSync)
                        {
                            m_IsCompleteRaidEnemyDieSync = false;
                            SetState(State.RaidEnemyDie);
                        }
                    }
                    break;
                }
            case State.RaidEnemyDie:
                {
                    if (gameMan.IsDefender() && !m_RaidEnemyDeadCache.isDeadState)
                    {
                        if (!EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                        {
                            //勝利フェーズ前にボスの死亡判定が別で立っているので、適切であればステートを戻す
                            var st = m_RaidEnemyDeadCache.prevState;
                            m_RaidEnemyDeadCache.prevState = State.Awake;
                            SetState(st);
                            break;
                        }
                        else
                        {
                            SendSubmissionData();
                        }
                    }
                    // GetRaidEnemysIsDead must return at least one enemy, since index 0 is read
                    // directly. An enemy with a dead action plays it and sets m_isRaidDieAnimEnd
                    // in its callback; otherwise the standard death is requested.
                    Enemy[] deadEnemys = EL_Singleton<EnemyManager>.I.GetRaidEnemysIsDead();
                    if(deadEnemys[0].RaidEnemyCtrl != null && deadEnemys[0].RaidEnemyCtrl.HasDeadAction)
                    {
                        SetupRaidEnemyDeadAction();
                        deadEnemys[0].RequestRaidEnemyDeadAction(() =>
                        {
                            m_isRaidDieAnimEnd = true;
                        });
                    }
                    else
                    {
                        SetupRaidEnemyDie();
                        RequestRaidEnemyDead(deadEnemys[0]);
                    }
                    SetState(State.RaidEnemyDieWait);
			        break;
                }
            case State.RaidEnemyDieWait:
                // Waits for both the animation and camera flags, then clears them.
                if (m_isRaidDieAnimEnd && m_isRaidDieCamEnd)
                {
                    m_isRaidDieAnimEnd = false;
                    m_isRaidDieCamEnd = false;
                    // If an enemy is still dead, the camera returns to default and its callback
                    // hides the QuizUI and Default layers from the UI camera. `& 31` keeps the
                    // shift within 0 to 31, and `~` clears that one bit.
                    if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                    {
                        m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, true, CameraAnimationCtrl.BlendType.Easing, 0.6f, null, () => {
                            EL_Singleton<GameManager>.GetInstance().UICamera.cullingMask &= ~(1 << (LayerMask.NameToLayer("QuizUI") & 31));
                            EL_Singleton<GameManager>.GetInstance().UICamera.cullingMask &= ~(1 << (LayerMask.NameToLayer("Default") & 31));
                            m_RaidEnemyDeadCache.enemyDeadCameraWaitTime -= Time.deltaTime;
                            if (m_RaidEnemyDeadCache.enemyDeadCameraWaitTime < 0.0f)
                            {
                                SetupRaidEnemyDie();
                            }                            
                        });
                    }
                    else
                    {
                        // With no dead enemy left, both layer bits are set again with `|=`, and
                        // time-bomb buffs are shown.
                        m_RaidEnemyDeadCache.isDeadState = false;

                        //カメラ描画調整
                        EL_Singleton<GameManager>.GetInstance().UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("QuizUI") & 31);
                        EL_Singleton<GameManager>.GetInstance().UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("Default") & 31);

                        EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(true);
                        // Survivors restore enemy UI and the cached cover and wait dialog, then
                        // pick an attacker from Init once the camera wait time runs out.
                        if (!EL_Singleton<EnemyManager>.I.IsRaidEnemyAllDeath())
                        {
                            m_raidUI.SetActiveEnemyUI(true);
                            m_raidBattleTurnList.SetActiveCover(m_RaidEnemyDeadCache.isCoverActive);
                            m_raidBattleTurnList.SetActiveWaitDialog(m_RaidEnemyDeadCache.isWaitDialogActive);
                            m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, true, CameraAnimationCtrl.BlendType.Easing, 0.6f, null, () => {
                                m_RaidEnemyDeadCache.enemyDeadCameraWaitTime -= Time.deltaTime;
                                if (m_RaidEnemyDeadCache.enemyDeadCameraWaitTime < 0.0f)
                                {
                                    this.attackerSelect(QuizManager.State.Init);
                                    m_RaidEnemyDeadCache.stateTrgger = QuizManager.State.Init;
                                }
                            });
                        }
                        else
                        {
                            // With every enemy dead, single 3D battles finish locally and go to
                            // Win; raids send battle finish, wait in RaidFinishWait and send the
                            // reconnect battle finish.
                            if(EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle())
                            {
                                FinishRaidBattle();
                                SetState(State.Win);
                                effectTime = 2.0f;
                            }
                            else
                            {
                                m_webSocket.SendBattleFinish();
                                this.SetState(State.RaidFinishWait);
                                m_webSocket.SendOther(PACKET_TYPE_DETAIL.RECONNECT_BATTLE_FINISH);
                            }
                            RemoveCamAttachObj();                            
                        }
                    }
                }
		        break;
            case State.RaidFinishWait:
                CheckRaidAsyncCommand();

                // The leader shows the member wait UI until the finish sync ends, then closes the
                // room; others wait until their finish was sent, then wait for the room to close.
                if (m_webSocket.GetMyID() == GetLeaderID())
                {
                    m_raidUI.ShowWaitMember(true);
                    if (IsFinishSyncEnd())
                    {
                        m_raidUI.ShowWaitMember(false);
                        this.SetState(QuizManager.State.RaidCloseRoom);
                    }
                }
                else
                {
                    if (m_webSocket.IsSendRaidFinishComplete())
                    {
                        this.SetState(QuizManager.State.RaidWaitCloseRoom);
                    }
                }
                break;

            case State.RaidFinish:
		        break;

            case State.RaidWaitCloseRoom:
                CheckRaidAsyncCommand();

                m_raidUI.ShowWaitMember(true);
		        // A client that is now the leader goes back to RaidFinishWait; otherwise a closed
		        // room finishes the raid and enters Win with two seconds.
		        if (m_webSocket.GetMyID() == GetLeaderID())
                {
                    this.SetState(QuizManager.State.RaidFinishWait);
                    break;
		        } 
                else if (m_isRaidRoomClose)
                {
                    m_raidUI.ShowWaitMember(false);
                    FinishRaidBattle();
                    SetState(State.Win);
                    effectTime = 2.0f;
		        }
                break;

            case State.RaidCloseRoom:
		        // The state moves to RaidFinish first, so the close request is made only once;
		        // clear status and broken part info of each raid enemy are added to the log before
		        // the request.
		        SetState(QuizManager.State.RaidFinish);
		        //ログ出力情報送信

		        RaidLogManager logMgr = EL_Singleton<RaidLogManager>.GetInstance();
		        if (logMgr != null)
		        {
			        logMgr.m_closeData.isClear = true;

                    Enemy[] raidEnemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
                    for (int i = 0; i < raidEnemys.Length; i++)
                    {
                        logMgr.MakeBrokePartsInfo(raidEnemys[i].RaidEnemyCtrl);
                    }
		        }

		        NetworkRequestManager.GetInstance().RequestRaidCloseRoom(OnRoomCloseComplete);
		        break;
	        case State.RaidWaitMemberAnswer:
                // Party attacks continue while waiting for member answers.
                CheckRaidAsyncCommand();
                RaidBattlePartyAttack();
                
                // A dead raid enemy plays the panel Out animation and sends a death sync.
                if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
                {
                    var panel = this.GetTargetUIPanel();
                    panel.animation.Play("Out");
                    m_webSocket.SendEnemyDieSync();
                }
                else
                {
                    // 敵がHPを削りきって倒されたらQteをとばして戦闘終了
                    if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
                    {
                        this.FinishBattle();
                        return;
                    }

                    if(CheckDeathAwakeInvoke())
                    {
                        return;
                    }

                    if(EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                    {
                        bool endCheck = false;
                        if (EL_Singleton<GameOverManager>.GetInstance() != null)
                        {
                            if (!EL_Singleton<GameOverManager>.GetInstance().isInitialized)
                            {
                                endCheck = true;
                            }
                        }
                        else
                        {
                            endCheck = true;
                        }

                        // Raid game over returns here after resurrection, or to Quiz when the
                        // resurrection wait is open and no member is alive.
                        if(endCheck)
                        {
                            if (gameMan.IsDefender())
                            {
                                m_raidGameOverRetState = State.RaidWaitMemberAnswer;
                            }
                            ChangeGameOver(false);
                            if(!IsRaidResurrectionWait())
                            {
                                if(IsOpenResurrectionWaitAtRaid() && !IsAliveAnyOneAtRaid())
                                {
                                    m_raidGameOverRetState = State.Quiz;
                                }
                                return;
                            }
                        }
                    }

                    // Queued member skills run first and return here through RaidMemberSkillWait.
                    if (m_raidMemberSkill.Count > 0)
                    {
                        this.m_raidSkillState = this.state;
                        this.SetState(State.RaidMemberSkill);
                    }
                    else
                    {
                        // raidQuizTime counts down in unscaled time, so game speed does not change
                        // the answer window.
                        raidQuizTime -= Time.unscaledDeltaTime;
                        ShowRaidMemberAnswers(false);

                        // pollingMemberAnswer returns 1 once answers can be judged; other values
                        // keep waiting.
                        switch (pollingMemberAnswer())
                        {
                            case 1:
                                {
                                    bool isCorrectAll = true;
                                    List<long> correctList = new List<long>();
                                    int lastAnswerNo = -1;
                                    CalcRaidAnswerTime();
                                    CalcFastCorrectPt();

                                    // Fast correct is shown when ranking is enabled, more than one
                                    // member takes part and this client answered correctly and
                                    // fastest.
                                    if (EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() && 
                                        m_raidSyncList.Count > 1 && 
                                        m_curFastMemberID == m_webSocket.GetMyID() && 
                                        IsMemberAnswerCorrect(m_raidSyncList[m_webSocket.GetMyID()].answerData))
                                    {
                                        m_raidUI.ShowFastCorrect();
                                    }

                                    // The member IDs are copied into a list first, and the loop
                                    // reads each member's answer data through that list.
                                    List<long> memberIDList = new List<long>();
                                    foreach(KeyValuePair<long, RaidMemberSyncData> syncData in m_raidSyncList)
                                    {
                                        memberIDList.Add(syncData.Key);
                                    }

                                    foreach(long memberId in memberIDList)
                                    {
                                        RaidAnswerData data;
                                        data = m_raidSyncList[memberId].answerData;

                                        if (data.atkData != null)
                                        {
                                            // When enabled, each damage entry is recalculated
                                            // against its enemy's buffs using the entry's own
                                            // damage-up rate and value.
                                            if (EL_Singleton<PlayersStatus>.I.IsEnableRaidPostCalcDamageEnemyBuff &&
                                                data.atkData.damageList != null &&
                                                EL_Singleton<EnemyManager>.IsValid())
                                            {
                                                EnemyManager eMgr = EL_Singleton<EnemyManager>.I;
                                                Card.DamageUpParam param = new Card.DamageUpParam();
                                                for (int i = 0; i < data.atkData.damageList.Count; i++)
                                                {
                                                    RaidDamageInfo dInfo = data.atkData.damageList[i];
                                                    Enemy enemy = eMgr.GetRaidEnemyByIndex(dInfo.enemyID);
                                                    param.damageUpRate = dInfo.damageUpRate;
                                                    param.damageUpValue = dInfo.damageUpValue;
                                                    bool isCritical = dInfo.isCritical != 0;
                                                    dInfo.damage = enemy.FixDamageWithBuff(dInfo.damage, dInfo.attr, isCritical, param, false);
                                                }
                                            }

                                            RaidBattleQueue.CommandDataAttack cmd = new RaidBattleQueue.CommandDataAttack();
                                            cmd.memberID = memberId;
                                            cmd.damage = new List<RaidDamageInfo>();
                                            cmd.damage.AddRange(data.atkData.damageList);
                                            cmd.type = 0;
                                            // A member whose damage sums to zero, for example an
                                            // empty list, is not queued as a party attack, but the
                                            // totals are still added and the list is then cleared.
                                            int sumDamage = 0;
                                            foreach(RaidDamageInfo dInfo in cmd.damage)
                                            {
                                                sumDamage += dInfo.damage;
                                            }
                                            if(sumDamage != 0)
                                            {
                                                m_raidQue.EnquePartyAttack(cmd);
                                            }                                            
                                            
                                            EL_Singleton<RaidManager>.GetInstance().AddUpDamage(memberId, IsMemberAnswerCorrect(data), data.atkData.damageList);
                                            data.atkData.damageList.Clear();
                                        }

                                        if (IsMemberAnswerCorrect(data))
                                        {
                                            correctList.Add(memberId);
                                        }

                                        // isCorrectAll stays true only while each member is
                                        // correct with the same answer number: two correct answers
                                        // of 2 keep it true, a correct 2 then a correct 3 makes it
                                        // false, and any wrong answer makes it false. answerNo is
                                        // then reset to -1.
                                        if ((lastAnswerNo == data.answerNo || lastAnswerNo == -1) && IsMemberAnswerCorrect(data))
                                        {
                                            lastAnswerNo = data.answerNo;
                                        }
                                        else
                                        {
                                            isCorrectAll = false;
                                        }
                                        data.answerNo = -1;
                                    }

                                    
                                    m_raidLastCorrectMemberNum = correctList.Count;

                                    if(EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking())
                                    {
                                        if (isCorrectAll && memberIDList.Count > 1)
                                        {
                                            m_raidUI.ShowAllCorrect();
                                        }
                                        ShowFastCorrectRank(true);
                                    }
                                    
                                    // Exactly one correct member among several gains a
                                    // single-correct count unless logged out; if that member is
                                    // this client and ranking is enabled, the single correct UI is
                                    // shown.
                                    if (correctList.Count == 1 && memberIDList.Count > 1)
                                    {
                                        foreach (RaidManager.RaidMemberCtrlData d in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
                                        {
                                            if (d.memberID == correctList[0] && !d.isLogout)
                                            {
                                                d.singleCorrectNum++;
                                                if (d.isMe)
                                                {
                                                    if (EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking())
                                                    {
                                                        m_raidUI.ShowSingleCorrect();
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }

                                    if (isCorrectAll && memberIDList.Count > 1)
                                    {
                                        EL_Singleton<RaidManager>.GetInstance().IncrementCorrectAllCount(m_webSocket.GetMyID());
                                    }
                                    PlayerIconMoveOnJudgeAllPlayerAnswer();

                                    // Under game over only the member reaction plays with the
                                    // default time limit; otherwise this client's reaction follows
                                    // its own answer.
                                    if(EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                                    {
                                        OnAnswerReaction_Member(false, kDefaultGoodLimitTime);
                                        
                                    }
                                    else
                                    {
                                        OnAnswerReaction(currentQuiz, m_question.GetCorrectState() == Quiz.CorrectState.Correct);
                                    }
                                    
                                    break;
                                }
                            default:
                                break;
                        }
                    }

                }
                break;
            case State.RaidPanelChange: // パネルチェンジ発動。
                // One-shot: clears the end flag, plays the panel change and moves to the wait
                // state.
                m_isRaidPanelChangeEnd = false;
                PlayRaidPanelChangeAnim();
                this.SetState(State.RaidPanelChangeWait);
		        break;

            case State.RaidPanelChangeWait:
		        // When the animation ends, the head panel change is removed and selection resumes.
		        if (m_isRaidPanelChangeEnd)
		        {
			        m_isRaidPanelChangeEnd = false;
			        m_raidPanelChange.RemoveAt(0);
			        SetState(QuizManager.State.GenreSelect);
                }
		        break;

            case State.RaidMemberSkill:
                // One-shot like RaidPanelChange: clears the end flag, plays the head member skill
                // and moves to its wait state.
                m_isRaidMemberSkillEnd = false;
                PlayRaidMemberSkill();
                this.SetState(State.RaidMemberSkillWait);
                break;

            case State.RaidMemberSkillWait:
		        // On completion the head skill is removed, enemy UI shown, and state assigned
		        // directly from m_raidSkillState rather than through SetState.
		        if (m_isRaidMemberSkillEnd)
		        {
			        m_isRaidMemberSkillEnd = false;
			        m_raidMemberSkill.RemoveAt(0);
                    m_raidUI.SetActiveEnemyUI(true);
			        state = m_raidSkillState;
		        }
                // Until the selector is shown, an answered question shows the selected answer
                // once; a skill started from Quiz keeps the quiz timer running unless answer
                // selection is disabled by a special skill.
                if(gameMan.IsDefender() && !m_isAllReadyShowSelector)
                {
                    if (m_question != null && m_question.GetCorrectState() != Quiz.CorrectState.Error)
                    {
                        m_isAllReadyShowSelector = true;
                        int ret = GetAnswerInfo();
                        ShowRaidSelectedAnswer(ret);
                    }
                    else if(m_raidSkillState == State.Quiz && !IsDisabledSelectAnswerBySS())
                    {
                        timeControl(currentQuiz);
                    }
                }
                break;

            case State.RaidClear:
                // Waits two seconds or a click, then clears buffs, finalises the raid and returns
                // to the QUEST scene.
                effectTime -= Time.deltaTime;
                if (effectTime < 0.0f || Input.GetMouseButtonDown(0))
                {
                    if (EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.Event)
                    {
                        // イベント戦の場合は自分からのBuffを削除する
                        if (null != EL_Singleton<DeckManager>.GetInstance())
                        {
                            EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
                        }
                        if (null != m_fieldBuffMgr)
                        {
                            m_fieldBuffMgr.DestroyBuffAll(false, false);
                        }
                    }

                    // エネミーのBuffはレイド時は最後にやっています。
                    if (null != EL_Singleton<EnemyManager>.GetInstance())
                    {
                        EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
                        EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
                    }
                    if (gameMan.IsDefender())
                    {
                        FinalizeRaidBattle();
                    }

                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

                    SetState(State.Wait);
                }
                break;

            case State.AwakeSkillRecoverHp:
                // Waits until the deck leaves AwakeSkill, then restores the backup state and
                // finishes the battle.
                if (EL_Singleton<DeckManager>.GetInstance().GetState() != DeckManager.State.AwakeSkill)
                {
                    RecoverBackupState();
                    FinishBattle();
                }
                break;

            case State.RevivalInit:
                // カメラを元戻す
                if (gameMan.IsDefender() || EL_Singleton<GameManager>.I.IsSingle3dBattle())
                {
                    PlayCameraToDefaultRaid();
                }
                else
                {
                    PlayCameraToDefault(); //戦闘開始時のカメラに戻す
                }
                effectTime = 0.0f;
                SetState(State.RevivalCameraWait);
                break;
            case State.RevivalCameraWait:
                // After one second, a loaded revival effect is instantiated, the battle camera
                // parented to its locator and the wait set to the clip length plus 1.5 seconds (a
                // 3 second clip gives 4.5). Without the effect, enemies repop at once.
                if (effectTime > 1.0f)
                {
                    //エフェクト開始
                    string revibalPath = GameManager.GetInstance().GetRevivalEffectData().getPath();
                    EL_Singleton<DeckManager>.GetInstance().ResetManualTarget();
                    string path = Utils.MakeEnemySkillString(revibalPath);
                    var dict = EL_Singleton<BattleSkillManager>.GetInstance().SkillHolderList;
                    if (dict != null && dict.ContainsKey(path))
                    {
                        GameObject obj = (GameObject)dict[path].Resource;
                        Reborn = (GameObject)UnityEngine.Object.Instantiate(obj);
                        if (Reborn.GetComponent<RebornEffectController>() == null)
                        {
                            Reborn.AddComponent<RebornEffectController>();
                        }

                        Reborn.GetComponentInChildren<EventNotify>().AttachNotifyObject(Reborn);

                        Transform camera = Reborn.transform.FindChild("ROOT/BattleCameraLocator");
                        GameManager.GetInstance().BattleCamera.gameObject.transform.parent = camera;

                        const float delay = 1.5f;
                        m_rebornEffectTime = camera.GetComponent<Animation>().clip.length + delay;
                        effectTime = 0.0f;
                        SetState(State.RevivalEffectWait);
                    }
                    else
                    {
                        repopRebornEnemy();
                        SetState(State.RevivalFinish);
                    }
                }
                effectTime += Time.deltaTime;
                break;
            case State.RevivalEffectWait:
                if (effectTime > m_rebornEffectTime)
                {
                    effectTime = 0.0f;
                    SetState(State.RevivalFinish);
                }
                effectTime += Time.deltaTime;
                break;
            case State.RevivalFinish:
                // The battle camera is moved to the effect object's parent before the effect is
                // destroyed.
                if (Reborn != null)
                {
                    GameManager.GetInstance().BattleCamera.gameObject.transform.parent = Reborn.transform.parent;
                    Destroy(Reborn);
                }
                //回数、プレイヤーの状態保存
                GameManager.GetInstance().GetRevivalEffectData().countupPlayCount();
                EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();

                //敵HPラベル描画する
                EL_Singleton<EnemyManager>.GetInstance().ShowStrongEnemyLabel(0);

                //Npcデータ初期化
                var npc = EL_Singleton<NpcManager>.GetInstance();
                if(npc != null)
                {
                    npc.SetNpcDataAfterRevial();

                    //イベント戦のみパネルとバフ削除
                    if(npc.IsEventMode())
                    {
                        EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
                        EL_Singleton<FieldBuffManager>.GetInstance().DestroyBuffAll(false, false);
                        foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
                        {
                            card.ResetCardHealth();
                            card.param.AdjustHp();
                            card.UpdateHpGage();
                        }
                    }
                }

                SetState(State.TurnEndInit);
                break;
            case State.Passive:
                // Waits until the passive flag clears, then returns to the state_backup set by
                // whoever started the passive.
                if (!EL_Singleton<EnemyPassiveManager>.GetInstance().PassiveFlag)
                {
                    SetState(this.state_backup);
                }
                break;
            case State.NpcSkill:
                // Waits for the NPC to finish and for any iTween on the battle camera. A skipped
                // user turn leads to Defense, with enemies attacking unless game over.
                if (EL_Singleton<NpcManager>.GetInstance().IsFinish)
                {
                    NpcManager npcMgr = EL_Singleton<NpcManager>.GetInstance();
                    if (gameMan.BattleCamera.gameObject.GetComponent<iTween>() != null)
                    {
                        return;
                    }

                    if(npcMgr.IsSkipUserTurn())
                    {
                        if(!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                        {
                            EL_Singleton<EnemyManager>.GetInstance().SetupTurn();
                            EL_Singleton<EnemyManager>.GetInstance().EnemyAttack();
                        }
                        SetState(State.Defense);
                    }
                    else
                    {
                        // In mystic mode the NPC's return state is used. Returning to AnswerSkill
                        // skips the panel close animation, returning to GenreSelect resumes the
                        // selector and panel tweens, and enemies all dead without revival skip the
                        // deck attack and go to AfterFight.
                        if (npcMgr.GetIsMySticMareMode())
                        {
                            var retState = npcMgr.GetAndClearRetunState();
                            m_isSkipPanelCloseAnimation = retState == State.AnswerSkill;
                            if (retState == State.GenreSelect)
                            {
                                m_genreSelect.SetActive(true);
                                for (int i = 0; i < m_genrePanelObj.Length; ++i)
                                {
                                    if (null != m_genrePanelObj[i])
                                    {
                                        iTween.Resume(m_genrePanelObj[i].gameObject, true);
                                    }
                                }
                            }
                            else if(EL_Singleton<EnemyManager>.I.IsAllDeadWithoutRevialEnemy())
                            {
                                //反撃による敵全滅
                                //パネルが残ったままなので、処理飛ばして直接戦闘終了に遷移
                                if(m_isSkipPanelCloseAnimation)
                                {
                                    m_isSkipPanelCloseAnimation = false;
                                }
                                EL_Singleton<DeckManager>.GetInstance().SkipDeckAttack();
                                retState = State.AfterFight;
                            }
                            SetState(retState);

                        }
                        else
                        {
                            SetState(State.GenreSelect);
                        }
                    }
                }

                break;
            case State.InitSingleQTE:
                {
                    // Waits until the battle camera has no iTween.
                    if (gameMan.BattleCamera.gameObject.GetComponent<iTween>() != null)
                    {
                        return;
                    }

                    var questManager = EL_Singleton<QuestManager>.GetInstance();
                    if (questManager != null && questManager.IsEventType(QuestData.AdditionalEventType.IdolCats2))
                    {
                        questManager.ChangeEventControllersSetActive(false);
                    }

                    // SingleQTEDataからUI、演出、クイズの表示を行う
                    SingleQteData singleQteData = GetCurrentSingleQteData();

                    if (this.m_singleQteEffect == null)
                    {
                        if (singleQteData == null)
                        {
                            // Questが持っているデータからqteNoをFindして使用する
                            List<SingleQteData> singleQteDatas = gameMan.GetWholeSingleQteList();
                            for (int i = 0; i < singleQteDatas.Count; i++)
                            {
                                SingleQteData data = singleQteDatas[i];
                                if (data.qteNo == currentQuiz.qteNo)
                                {
                                    SingleQteData cpSqData = Utils.CopyDataClass<SingleQteData>(data);
                                    cpSqData.quizData.type = currentQuiz.type;
                                    gameMan.GetSingleQteData().Add(cpSqData);
                                    singleQteData = cpSqData;
                                    break;
                                }
                            }
                        }
                        string effectName = Utils.MakeSingleQteEffectString(singleQteData.effectAsset);
                        string uiName = Utils.MakeSingleQteUIString(singleQteData.uiAsset);
                        SpQuizData quizData = null;
                        // A SingleQTE quiz maps its genre to a panel QTE type, and other genres
                        // leave quizData null; other quiz types map NewMaruBatu to yes/no and the
                        // rest to plain SingleQTE.
                        if (currentQuiz.type == (int)Quiz.Type.SingleQTE)
                        {
                            switch ((QuizData.Genre)singleQteData.quizData.genreId)
                            {
                                case QuizData.Genre.RightBrain:
                                    quizData = new SpQuizData(SpQuizData.SpQuizType.RightBrainPanelQTE, singleQteData.quizData, singleQteData);
                                    break;
                                case QuizData.Genre.CountUp:
                                    quizData = new SpQuizData(SpQuizData.SpQuizType.CountUpPanelQTE, singleQteData.quizData, singleQteData);
                                    break;
                                case QuizData.Genre.Timing:
                                    quizData = new SpQuizData(SpQuizData.SpQuizType.TimingPanelQTE, singleQteData.quizData, singleQteData);
                                    break;
                            }
                        }
                        else
                        {
                            switch ((Quiz.Type)singleQteData.quizData.type)
                            {
                                case Quiz.Type.NewMaruBatu:
                                    quizData = new SpQuizData(SpQuizData.SpQuizType.YesNoSingleQTE, singleQteData.quizDataList, singleQteData.gaugeParam);
                                    break;
                                default:
                                    quizData = new SpQuizData(SpQuizData.SpQuizType.SingleQTE, singleQteData.quizData);
                                    break;
                            }
                        }

                        var dict = EL_Singleton<BattleSkillManager>.GetInstance().SkillHolderList;
                        // The effect object is built only when its resource is loaded in
                        // SkillHolderList; otherwise m_singleQteEffect stays null and the QTE runs
                        // without it.
                        if (dict != null && dict.ContainsKey(effectName))
                        {
                            GameObject effect = new GameObject("SingleQteEffect");
                            this.m_singleQteEffect = effect.AddComponent<SingleQteEffect>();

                            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(dict[effectName].Resource);

                            // 演出用非表示オブジェクトのEventNotify登録
                            EventNotify notify = obj.GetComponent<EventNotify>();
                            if (notify != null)
                            {
                                notify.AttachNotifyObject(effect);
                            }

                            // 演出用非表示の親に演出設定
                            obj.transform.parent = effect.transform;

                            switch (quizData.SpType)
                            {
                                case SpQuizData.SpQuizType.YesNoSingleQTE:
                                    m_singleQteEffect.Setup(obj, uiName, float.MaxValue, SingleQteEffect.LoopType.BEAM, 1.0f, SingleQteEffect.UICreateTiming.StartActionAfter);
                                    break;
                                case SpQuizData.SpQuizType.RightBrainPanelQTE:
                                    if(EL_Singleton<QuestManager>.GetInstance().IsEventType(QuestData.AdditionalEventType.NewSuzaku))
                                    {
                                        m_singleQteEffect.SetupWithDamageEffectOnly(obj, 0.6f, true);
                                    }
                                    else
                                    {
                                        m_singleQteEffect.Setup(obj, uiName, float.MaxValue, SingleQteEffect.LoopType.NotChangeSpeed, 1.0f, SingleQteEffect.UICreateTiming.StartActionAfter);
                                    }                                    
                                    break;
                                case SpQuizData.SpQuizType.CountUpPanelQTE:
                                    m_singleQteEffect.SetupWithDamageEffectOnly(obj, 0.6f, false);
                                    break;
                                case SpQuizData.SpQuizType.TimingPanelQTE:
                                    m_singleQteEffect.Setup(obj, uiName, float.MaxValue, SingleQteEffect.LoopType.ChangeSpeed, EL_Singleton<QuestManager>.I.SingleQteSpeed , SingleQteEffect.UICreateTiming.StartAction);
                                    break;
                                default:
                                    m_singleQteEffect.Setup(obj, uiName, singleQteData.quizData.timelimit, SingleQteEffect.LoopType.METEOR, 1.0f, SingleQteEffect.UICreateTiming.StartActionAfter);
                                    break;
                            }

                            // BGM suppression applies after a delay counted in real seconds, or at
                            // once when the delay is zero.
                            if (m_singleQteEffect.IsChangeBGMVolume)
                            {
                                var sMgr = EL_Singleton<SoundManager>.I;
                                if (m_singleQteEffect.ChangeBgmVolumeDeley > 0.0f)
                                {
                                    StartCoroutine(Utils.WaitForRealSeconds(m_singleQteEffect.ChangeBgmVolumeDeley, () => { 
                                        sMgr.SetBGMSuppressRatio(m_singleQteEffect.ChangeBgmVolumeRate);
                                        sMgr.ChangeBGMVolumeWithFade(sMgr.GetBGMVolume(), m_singleQteEffect.ChangeBgmVolumeTime); }));
                                }
                                else
                                {
                                    sMgr.SetBGMSuppressRatio(m_singleQteEffect.ChangeBgmVolumeRate);
                                    sMgr.ChangeBGMVolumeWithFade(sMgr.GetBGMVolume(), m_singleQteEffect.ChangeBgmVolumeTime);
                                }
                            }

                        }
                        // The SP quiz data is stored, answer skill labels and deck parameters
                        // cleared, and battle UI buttons disabled.
                        EL_Singleton<GameManager>.GetInstance().SetSpQuizData(quizData);
                        EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
                        EL_Singleton<DeckManager>.GetInstance().ClearParameter();
                        EL_Singleton<GameManager>.I.GetBattleUI().IsEnabledButton = false;
                    }
                    // エフェクトが開始したのを確認してから以降の処理を行う

                    if (this.m_singleQteEffect != null && !this.m_singleQteEffect.isStarted())
                    {
                        return;
                    }

                    if (this.m_singleQteEffect != null &&
                        m_singleQteEffect.IsStopBGM)
                    {
                        EL_Singleton<SoundManager>.GetInstance().StopBGM();
                    }

                    SetState(State.SpQuizInit);
                    break;
                }
            case State.FinishSingleQTE:
                {
                    // The effect receives the answer once and BGM replays; the case waits until
                    // the effect finishes.
                    if (this.m_singleQteEffect != null)
                    {
                        if (!m_singleQteEffect.IsReceiveAnswerl)
                        {
                            ReplayBattleBGM();
                            this.m_singleQteEffect.OnAnswer(this.m_spQuizCtrl.IsCorrect);
                        }

                        if (!m_singleQteEffect.isFinished())
                        {
                            return;
                        }
                        GameManager.GetInstance().BattleCamera.enabled = true;
                    }

                    // The result is applied here unless the effect already applied it; without an
                    // effect it is always applied here. Buttons re-enable and completed QTE data
                    // is removed before returning to state_backup.
                    if (this.m_singleQteEffect != null)
                    {
                        if (!m_singleQteEffect.IsApplyResult)
                        {
                            //SingleQTEによる結果適用
                            ApplySingleQteResult();
                        }
                        GameObject.Destroy(this.m_singleQteEffect.gameObject);
                        this.m_singleQteEffect = null;
                    }
                    else
                    {
                        ApplySingleQteResult();
                    }

                    EL_Singleton<GameManager>.I.GetBattleUI().IsEnabledButton = true;
                    RemoveCompletedSingleQteData();
                    this.SetState(state_backup);
                    break;
                }
            case State.PanelSingleQTEAfter:
                {
                    // SingleQTE成功時（誰か死んだorそもそもSingleQTEが全滅）のみ行われる状態
                    bool isEnemyDead = EL_Singleton<EnemyManager>.I.IsDead();
                    if (!isEnemyDead)
                    {
                        CalculateRandomAttackParamOnce(Quiz.CorrectState.Correct);
                        var cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                        foreach (Card card in cardList)
                        {
                            card.CalcBaseAttack();
                        }
                        EnemyTapCheck(false);
                    }
                    m_canInvokeSpPanelEffectWhenCorrected = true;
                    // m_isCorrectDelay is set here, so both next states wait until it is cleared
                    // outside this case.
                    m_isCorrectDelay = true;
                    SpecialPanelEffectFunc(true);

                    currentQuiz.isCollect = true;
                    currentQuiz.isExcellent = true;

                    QuestManager q = EL_Singleton<QuestManager>.GetInstance();
                    if (q != null)
                    {
                        q.NotifyObserver(new EventData(EventData.Pattern.FinishAnswerBeforeCalaBuff, currentQuiz));
                        q.ChangeEventControllersSetActive(true);
                    }
                    // AttackUpの計算
                    if (!isEnemyDead)
                    {
                        EL_Singleton<DeckManager>.GetInstance().ApplyAttackUpBuff();
                    }
                    if (q != null)
                    {
                        q.NotifyObserver(new EventData(EventData.Pattern.OnAnswered, currentQuiz));
                        q.NotifyObserver(new EventData(EventData.Pattern.FinishAnswer, currentQuiz));
                    }
                    if (!isEnemyDead)
                    {
                        EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
                    }
                    EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect_QuestionOut,0f);

                    // Game over skips voice and logs; in two-player coop it still counts the
                    // battle turn and answer.
                    bool isGameOverForMulti = EL_Singleton<DeckManager>.GetInstance().IsGameOver();

                    if (!isGameOverForMulti)
                    {
                        if (!isEnemyDead)
                        {
                            PlayCollectVoice();
                        }
                    }

                    IncrementComboCount(isGameOverForMulti);
                    PlayComboEffect();

                    if (!isGameOverForMulti)
                    {
                        m_didSSFindAnswerOnThisTurn = true;
                        m_time = GetQuizAnswerTime();
                        UpdateQuizLog(currentQuiz, true, true);
                        UpdatePvnLog(true, m_time, true);
                    }
                    else
                    {
                        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                        {
                            EL_Singleton<PlayersStatus>.GetInstance().IncrementCurrentBattleTurn();
                            EL_Singleton<PlayersStatus>.GetInstance().IncrementTotalAnswerCnt();
                        }
                    }

                    EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
                    EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();

                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
                    // Timing counts as Excellent; with the enemy side dead the answer skill is set
                    // up with Normal timing.
                    timeState = TimeState.Excellent;
                    if (!isEnemyDead)
                    {
                        deckMgr.SetupAnswerSkill(timeState);

                        if (deckMgr.answerSkillList.Count > 0)
                        {
                            gameMan.battleUI.GetComponent<BattleUI>().PlayAnswerSkill(true);
                        }
                    }
                    else
                    {
                        deckMgr.SetupAnswerSkill(TimeState.Normal);
                    }
                    isPlaySpecialPanelEffect = false;

                    var y = -450f;
                    iTween.MoveTo(AnswerWindow, iTween.Hash(
                        "isLocal", true,
                        "y", y,
                        "time", 0.5f,
                        "easetype", iTween.EaseType.easeInOutQuart,
                        "onupdate", "OnUpdateMoveAnswerWindow",
                        "onupdatetarget", gameObject,
                        "oncomplete", "OnCompleteMoveAnswerWindow",
                        "oncompletetarget", gameObject,
                        "absoluteapply", true,
                        "absolutecomplete", true
                        ));
                    // effectTime holds a Time.time stamp so Correct or PanelSingleQTEEnemyDead
                    // measure their delay from here.
                    effectTime = Time.time;

                    if (!isEnemyDead)
                    {
                        SetState(State.Correct);
                    }
                    else
                    {
                        SetState(State.PanelSingleQTEEnemyDead);
                    }
                    break;
                }
            case State.PanelSingleQTEEnemyDead:
                {
                    // Same stamp and delay logic as Correct, but it always waits on
                    // m_isCorrectDelay and always collects one.
                    isAnswered = true;

                    if (effectTime == 0.0f)
                    {
                        break;
                    }

                    if (m_isCorrectDelay)
                    {
                        break;
                    }

                    if (m_isDelaySpPanelEffect)
                    {
                        effectTime = Time.time - 0.5f;
                        m_isDelaySpPanelEffect = false;
                    }

                    DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

                    float panelwaitH = 0.5f * Mathf.Max((GetCurrentPanelTypes(false).Count - 1), 0);

                    if (m_isSkillBoost)
                    {
                        m_effectDelay = SKILL_BOOST_EFFECT_DELAY + panelwaitH;
                    }
                    else
                    {
                        m_effectDelay = 1.5f + panelwaitH;
                    }

                    if (Time.time - effectTime > m_effectDelay &&
                        deckMgr.CheckFinishAnswerSkillEffect())
                    {
                        if (m_isSkillBoost)
                        {
                            deckMgr.SetupLegendMode();
                            m_isSkillBoost = false;
                        }

                        if (deckMgr.IsEnableEffectInvokeLegendMode() && !deckMgr.IsFinishEffectInvokeLegendMode())
                        {
                            deckMgr.CalcBaseAttack();
                            break;
                        }

                        // Without attack effects it idles all cards and goes straight to
                        // AfterFight instead of AnswerSkill.
                        deckMgr.SetSpPanelBoosted(false);
                        ApplyChainChangeByAnswerSkill();
                        deckMgr.AddCollect(1);
                        deckMgr.SetSpecialSkillEffect();
                        isCorrect = true;

                        effectTime = 0.0f;
                        EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
                        SetState(State.AfterFight);
                    }
                    break;
                }
            case State.SpQuizInit:
                {
                    // Without SP quiz data the turn ends; otherwise the quiz is requested and the
                    // effect's correct and incorrect shots are set as its answer callbacks.
                    var sp = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();
                    if (sp == null)
                    {
                        SetState(State.TurnEnd);
                        return;
                    }

                    this.m_spQuizCtrl.RequestSpQuiz(sp.QuizDataList, sp.GaugeParam);

                    if (this.m_singleQteEffect != null)
                    {
                        this.m_spQuizCtrl.SetAnswerCallback(m_singleQteEffect.ShotCorrectEffect, m_singleQteEffect.ShotIncorrectEffect);
                    }
                    SetState(State.SpQuiz);
                    break;
                }
            case State.SpQuiz:
                {
                    // A progress rate of zero or more drives the effect animation.
                    if (this.m_spQuizCtrl.GetQuizProgressRate() >= 0.0f &&
                        this.m_singleQteEffect != null)
                    {
                        m_singleQteEffect.SetAnimationRate(this.m_spQuizCtrl.GetQuizProgressRate());
                    }
                    if (m_spQuizCtrl.IsFinish)
                    {
                        // When the effect has a cut-in, it is played on each finished frame while
                        // IsShowCutInEffect stays true.
                        if(this.m_singleQteEffect != null && m_singleQteEffect.IsShowCutInEffect)
                        {
                            PlaySingleQteAfterCutInEffect();
                            break;
                        }
                        SetState(State.SpQuizFinish);
                    }
                    break;
                }
            case State.SpQuizFinish:
                {
                    var sp = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();
                    if (sp == null)
                    {
                        SetState(State.TurnEnd);
                        return;
                    }
                    // QTE types restore the BGM suppression ratio to 1, after a delay if set, and
                    // go to FinishSingleQTE; other types end the turn. The SP data is cleared in
                    // both cases.
                    switch (sp.SpType)
                    {
                        case SpQuizData.SpQuizType.SingleQTE:
                        case SpQuizData.SpQuizType.YesNoSingleQTE:
                        case SpQuizData.SpQuizType.RightBrainPanelQTE:
                        case SpQuizData.SpQuizType.CountUpPanelQTE:
                        case SpQuizData.SpQuizType.TimingPanelQTE:
                                if (this.m_singleQteEffect != null && 
                                    m_singleQteEffect.IsChangeBGMVolume)
                                {
                                    var sMgr = EL_Singleton<SoundManager>.I;
                                    if (m_singleQteEffect.ReturnBgmVolumeDeley > 0.0f)
                                    {
                                        StartCoroutine(Utils.WaitForSecondsCallback(m_singleQteEffect.ReturnBgmVolumeDeley, () =>
                                        {
                                            sMgr.SetBGMSuppressRatio(1.0f);
                                            sMgr.ChangeBGMVolumeWithFade(sMgr.GetBGMVolume(), m_singleQteEffect.ReturnBgmVolumeTime);
                                        }));
                                    }
                                    else
                                    {
                                        sMgr.SetBGMSuppressRatio(1.0f);
                                    sMgr.ChangeBGMVolumeWithFade(sMgr.GetBGMVolume(), m_singleQteEffect.ReturnBgmVolumeTime);
                                    }
                                }
                            SetState(State.FinishSingleQTE);
                            break;
                        default:
                            SetState(State.TurnEnd);
                            break;
                    }
                    EL_Singleton<GameManager>.GetInstance().SetSpQuizData(null);
                    break;
                }
            case State.ExAwakeSupporterPanelChangeActionInit:
                {
                    // Without a supporter or a target panel the state returns to state_backup.
                    if(exAwakeSupporter == null)
                    {
                        SetState(state_backup);
                        return;
                    }

                    int tgtPnlIdx = SelectPanelIndexForExAwakeSupporterPanelChange();
                    if (tgtPnlIdx < 0)
                    {
                        SetState(state_backup);
                        return;
                    }

                    // The panel's quiz data takes the supporter's data, and the supporter records
                    // that quiz id.
                    quizInfoList[tgtPnlIdx].data.ChangeDataFromExAwakeSupporter(exAwakeSupporter);
                    exAwakeSupporter.SetDependQuizId(quizInfoList[tgtPnlIdx].data.id);

                    var sphere = m_genrePanelObj[tgtPnlIdx].transform.FindChild("GenreSphere").gameObject;
                    // The trail runs from the panel's sphere to the panel; its callback returns to
                    // state_backup while the wait state does nothing.
                    exAwakeSupporter.InvokeEffectPanelChangeTrail(0.8f, sphere, m_genrePanelObj[tgtPnlIdx], () => {
                        SetState(state_backup);
                    });

                    SetState(State.ExAwakeSupporterPanelChangeActionWait);
                }
                break;
            case State.ExAwakeSupporterPanelChangeActionWait:
                {
                }
                break;
            case State.RewindQuizAnswerIncorrect:
                {             
                    // Rewind actions run one at a time; m_isProcessingRewindQuizAction is set
                    // before each action and cleared outside this case.
                    if(m_isProcessingRewindQuizAction)
                    {                        
                        break;
                    }
                    if (this.m_rewindQuizActionList != null &&
                    this.m_rewindQuizActionList.Count > 0)
                    {
                        System.Action action = this.m_rewindQuizActionList[0];
                        this.m_rewindQuizActionList.Remove(action);
                        if (action != null)
                        {
                            m_isProcessingRewindQuizAction = true;
                            action();
                        }
                    }
                    else if (this.m_rewindQuizActionList.Count <= 0)
                    {
                        //もう一度クイズ状態としてクイズ選択状態に戻す
                        EndlessBattleData endlessBattleData = EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData();
                        if (endlessBattleData != null)
                        {
                            bool isBattleFinish = false;
                            isBattleFinish = endlessBattleData.IsBattleFinish();
                            if (EL_Singleton<EnemyManager>.GetInstance().IsFinish() || isBattleFinish)
                            {
                                this.FinishBattle();
                                return;
                            }
                        }

                        SetState(State.GenreSelect);
                    }
                }
                break;
            case State.TalkInBattle:
                {
                    // Waits until the in-battle talk closes, then resumes selection.
                    if (this.m_isShowTalkInBattle == true)
                    {
                        return;
                    }
                    SetState(State.GenreSelect);
                }
                break;
            case State.ProcessActionAwakeSkill:
                break;
            case State.SelectEnemiesView:
                {
                    EnemyTapCheck(false);
                }
                break;
            default:
                {
                    break;
                }
        }

        // Reached only by frames that left the switch through break, so raid enemy UI is not
        // refreshed on frames that returned early.
        if(gameMan.IsDefender())
        {
            UpdateRaidEnemyUI();
        }
    }
}
