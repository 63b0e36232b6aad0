/*
 * Per-frame handlers for the two-player cooperative battle, each run from UpdateState() for one
 * value of State and moving the battle on through SetState. They share fields: effectTime is a
 * start timestamp in the answer-result handlers, an accumulating timer in others and a countdown
 * in others, so a handler that leaves a state usually sets it for the next one. They also share
 * isCorrect, isAnswered, state_backup and m_isUpdateAfterState. The states these handlers reach
 * run from genre entry and GenreSelect, through Correct or Incorrect, AnswerSkill, CameraIn,
 * Attack and EnemyDamage, and on to Defense, Reflection, AfterFight, ProcessBuffs and TurnEndInit,
 * which sends the turn end to the other member. Many handlers first check for enemy death sync,
 * enemy passives or the awake skill that fires on a kill, and return early so the same check
 * repeats next frame until it clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 協力プレイ用の更新処理
/// </summary>
public partial class QuizManager : EL_Singleton<QuizManager>
{
    #region 回答後エフェクト待ち(正解時)
    ////////////////////////////////////////////////////////
    ///  回答後エフェクト待ち(正解時)
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Correct()
    {
        // Set on every frame before the early returns, so the answer counts as taken while the
        // result effect is still playing.
        isAnswered = true;
        // effectTime holds the Time.time at which the effect started, and zero means no start has
        // been recorded yet, so the handler only waits.
        if (effectTime == 0)
            return;
        // While the correct-answer delay flag is set, the elapsed-time check below is held off
        // entirely.
        if (m_isCorrectDelay)
            return;
        if (m_isDelaySpPanelEffect)
        {
            // Moving the recorded start 0.5 s into the past makes the elapsed time already 0.5 s,
            // which shortens the wait by that amount. Clearing the flag keeps this shift to one
            // frame.
            effectTime = Time.time - 0.5f;
            m_isDelaySpPanelEffect = false;
        }

        DeckManager deck = DeckManager.GetInstance();
        // Each special panel after the first adds 0.5 s. With 3 panels this gives 0.5 × 2 = 1.0 s,
        // and with 0 or 1 panel Max clamps the result to 0.
        float delayPanel = 0.5f * Mathf.Max(currentQuiz.spPanelTypes.Count - 1, 0);

        if (m_isSkillBoost)
        {
            // With a skill boost the base wait is SKILL_BOOST_EFFECT_DELAY. Otherwise it is 1.5 s,
            // so 2 special panels give 1.5 + 0.5 = 2.0 s.
            m_effectDelay = SKILL_BOOST_EFFECT_DELAY + delayPanel;
        }
        else
        {
            m_effectDelay = 1.5f + delayPanel;
        }

        // Both the elapsed time since effectTime and the deck's answer-skill effect must be
        // finished before the result is applied.
        if ((Time.time - effectTime > m_effectDelay) && deck.CheckFinishAnswerSkillEffect())
        {
            if (m_isSkillBoost)
            {
                // Legend mode is set up once and the boost flag is cleared at once, so an early
                // return just below does not repeat this setup on later frames.
                deck.SetupLegendMode(null);
                m_isSkillBoost = false;
            }
            //伝説ゲージ発動処理.
            if (deck.IsEnableEffectInvokeLegendMode() && !deck.IsFinishEffectInvokeLegendMode())
            {
                // While the legend-gauge invocation effect is enabled but not yet finished, the
                // result is held back and the whole check runs again next frame.
                return;
            }
            // The chain change from answer skills is applied before the state switch, so
            // AnswerSkill starts with the updated chain.
            ApplyChainChangeByAnswerSkill();

            SetState(State.AnswerSkill);

            // Gacha-category quizzes hide the deck with the Gamble motion instead of the Correct
            // one.
            bool isGamble = this.GetCurrentQuizType() == (int)QuizData.Ecategory.Gacha;
            DeckManager.DeckHideType hideType = isGamble ? DeckManager.DeckHideType.Gamble : DeckManager.DeckHideType.Correct;
            deck.HideMove(hideType, 0, 0.5f, iTween.EaseType.easeInOutQuart);
            // Runs only once per answer, because effectTime is reset to 0 below and later frames
            // then return early at the zero check.
            deck.AddCollect(1);
            deck.SetSpecialSkillEffect();

            isCorrect = true;
            // Zero also tells UpdateState_Coop2P_AnswerSkill that this is its first frame, which
            // plays the panel's "Out" animation.
            effectTime = 0;
        }
    }
    #endregion


    #region 回答後エフェクト待ち(不正解時)
    ////////////////////////////////////////////////////////
    ///  回答後エフェクト待ち(不正解時)
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Incorrect()
    {
        isAnswered = true;

        if (effectTime == 0)
        {
            return;
        }
        // Called on every frame while the incorrect-answer effect is pending, not only once the
        // wait ends.
        Coop2PBattlePartyAttackAll();

        // 移動エフェクトの待機時間 + 敵の怒りアバター待機時間
        if ((Time.time - effectTime > 1.5f) &&
            EnemyManager.GetInstance().IsFinishAngryEffect())
        {
            // Zeroing effectTime gives AnswerSkill its first-frame marker and the starting point
            // of its 0.5 s accumulated timer.
            effectTime = 0;
            isCorrect = false;

            //敵のターン
            SetState(State.AnswerSkill);

            bool isGamble = this.GetCurrentQuizType() == (int)QuizData.Ecategory.Gacha;
            DeckManager.DeckHideType hideType;
            // Gamble takes precedence over time-over, and a plain wrong answer is the fallback.
            if (isGamble)
            {
                hideType = DeckManager.DeckHideType.Gamble;
            }
            else if (isTimeOver)
            {
                hideType = DeckManager.DeckHideType.TimeOver;
            }
            else
            {
                hideType = DeckManager.DeckHideType.Incorrect;
            }

            DeckManager.GetInstance().HideMove(hideType, 0, 0.5f, iTween.EaseType.easeInOutQuart);
        }
    }
    #endregion


    #region ターン開始
    ////////////////////////////////////////////////////////
    ///  ターン開始
    /// クイズ表示の前の行動前アクション(パッシブスキル・反射判定・死亡判定)を実行する
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_TurnStart()
    {
        // Fear buff state is updated on every frame, even when one of the waits below ends the
        // frame early.
        UpdateBuffFearState();

        // A pending recovery wait object blocks the turn start until it is gone.
        if (m_recoveryWaitObj != null)
        {
            return;
        }
        else if (EnemyManager.I.IsCoop2PEnemyDieWaitAnyOne())
        {
            // While any enemy's death is still waiting to be synchronised, the wait is reported to
            // the partner and the turn start retries next frame.
            Coop2PManager.I.SendEnemyInfoWait();
            return;
        }
        else if (EnemyManager.I.IsResumeAttacking() || !EnemyManager.GetInstance().IsIdleOrDisableAll())
        {
            // The turn does not start while enemies are resuming an attack or while any enemy is
            // not idle or disabled.
            return;
        }


        // Reflection is set up before the passive check, and the Reflection test further down
        // reads this.state after this call.
        SetupReflectionState_Coop2P(this.state, false);

        //パッシブスキルが動作する
        if (EnemyPassiveManager.GetInstance().PassiveFlag)
        {
            // Defense is stored in state_backup before entering Passive. m_isUpdateAfterState is
            // cleared so the after-state update is skipped this frame.
            this.state_backup = State.Defense;
            SetState(State.Passive);
            m_isUpdateAfterState = false;
            return;
        }

        // Morale-enhance attack-up is checked before the awake skill that fires on a kill, so that
        // skill sees the updated buff.
        CheckAtkUpFinishMoraleEnhanceBuff();

        // 心を折るスキルが発動しているなら優先して実行する
        if (this.state != State.Reflection && IsNeedExecuteActionAwakeSkillOnKillEnemy())
        {
            ExecuteActionAwakeSkillOnKillEnemy(false);
            return;
        }

        // Per-turn flags are reset only after every blocking check has passed, so they keep their
        // values for as long as the handler waits.
        m_didSSFindAnswerOnThisTurn = false;
        this.m_isAlreadySentSessionRequest = false;
        m_isSkillBoost = false;

		// Raid member answers are cleared for the new turn before the game-over and battle-end
		// checks.
		ResetRaidMemberAnswers();

        // Game over is checked with TurnEndInit passed as the state argument. On game over the
        // after-state update is suppressed.
        if (CheckGameOver_Coop2P(State.TurnEndInit))
        {
            m_isUpdateAfterState = false;
            return;
        }

        // 敵が倒されているならクリアへ遷移する
        if (EnemyManager.GetInstance().IsFinish())
        {
            // If every enemy is finished, the battle ends here instead of starting a new genre
            // selection.
            FinishBattle();
            m_isUpdateAfterState = false;
            return;
        }

        //ジャンル選択状態のときに戻ってきたときは、自分が選択者ならジャンルリストを開放しておく.
        if (CheckSelectorMyself_Coop2P() && m_coop2PUI.GetCoop2PComCtrl().HasOpened())
        {
            // If this player is the genre selector and the genre list is still open from an
            // earlier pass, it is closed before the new entry.
            m_coop2PUI.GetCoop2PComCtrl().ForceClose();
        }

        // Pending asynchronous commands from the partner are processed, with true passed as the
        // argument.
        CheckCoop2PAsyncCommand(true);

        m_isAllReadyShowSelector = false;

        // _counter counts down by frame time. At 60 fps a value of 0.5 lasts about 30 frames
        // before the pre-genre entry starts.
        _counter -= Time.deltaTime;
        if (_counter <= 0)
        {
            // The shown turn number is one ahead of QuizNum, so a QuizNum of 2 is shown as turn 3.
            this.m_viewTurnIndex = this.QuizNum+1;
            SetupPreGenreEntry(false);
        }
    }
    #endregion


    #region ジャンル選択
    ////////////////////////////////////////////////////////
    ///  ジャンル選択
    /// ジャンル選択パネル選択を待つ状態
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_GenreSelect()
    {
        // After a panel bomber, the four genre panels are moved back to their end positions on
        // this one frame and the handler returns. The flag is cleared afterwards.
        if (this.m_afterPanelBomber)
        {
            // Four panels are fixed here, so m_genrePanel, m_genrePanelObj and GENRE_END_POS_ARRAY
            // need at least four entries.
            for (int i = 0; i < 4; ++i)
            {
                this.m_genrePanel[i].RefreshSupportPanel();
                GameObject genrePanel = m_genrePanelObj[i];
                // Running tweens on the panel and its children are stopped first, so the new
                // MoveTo does not compete with them.
                iTween.Stop(genrePanel.gameObject, true);
                // The panel index i is passed as oncompleteparams, so OnCompleteGenreEntry
                // receives the number of the panel that arrived.
                iTween.MoveTo(genrePanel.gameObject, iTween.Hash(
                    "islocal", false,
                    "delay", 0.0f,
                    "position", (GENRE_END_POS_ARRAY[i] + this.GetGenrePanelOffset()),
                    "time", PANEL_IN_TIME,
                    "easetype", iTween.EaseType.easeInOutQuart,
                    "oncompletetarget", gameObject,
                    "oncompleteparams", i,
                    "oncomplete", "OnCompleteGenreEntry",
                    "absoluteapply", true,
                    "absolutecomplete", true));

                this.PlayLoopRotationGenreCircle(i);

                // Each panel's button is disabled while it moves back.
                genrePanel.GetComponent<EX2D_Button>().ButtonEnable = false;
            }
            this.m_afterPanelBomber = false;
            return;
        }

        SetupReflectionState_Coop2P(this.state, false);
        if (EnemyManager.I.IsResumeAttacking())
        {
            return;
        }

        // Game over is checked here with GenreSelect passed as the state argument.
        if (CheckGameOver_Coop2P(State.GenreSelect))
        {
            return;
        }
        else if (CheckGameOver_Coop2P(State.GenreSelect))
        {
            m_isUpdateAfterState = false;
            return;
        }

        // Selection waits, like the other states, while any enemy death is still pending sync with
        // the partner.
        if (EnemyManager.I.IsCoop2PEnemyDieWaitAnyOne())
        {
            Coop2PManager.I.SendEnemyInfoWait();
            return;
        }

        CheckAtkUpFinishMoraleEnhanceBuff();

        // 心を折るスキルが発動しているなら優先して実行する
        if (this.state != State.Reflection && IsNeedExecuteActionAwakeSkillOnKillEnemy())
        {
            // The awake skill that fires on a kill pre-empts genre selection unless the state is
            // Reflection.
            ExecuteActionAwakeSkillOnKillEnemy(false);
            return;
        }

        // 敵が倒されているならクリアへ遷移する
        if (EnemyManager.GetInstance().IsFinish())
        {
            // A finished enemy side ends the battle from genre selection, and the after-state
            // update is suppressed.
            FinishBattle();
            m_isUpdateAfterState = false;
            return;
        }

        // 敵が倒されているならクリアへ遷移する
        if (EnemyManager.GetInstance().IsFinish())
        {
            FinishBattle();
            return;
        }

        //Coop2P同期処理
        CheckCoop2PAsyncCommand(true);

        // Attack and death effects from the other party members are processed on each selection
        // frame.
        Coop2PBattlePartyAttack();
        Coop2PBattlePartyDie();

        // Queued panel changes take priority over queued member skills. Answer-type member skills
        // do not interrupt genre selection.
        if (!m_coop2PSkillManager.IsPanelChangeQueueEnmpy()) //パネル変更シーンへ
        {
            SetState(State.Coop2PPanelChange);
            return;
        }
        else if (!m_coop2PSkillManager.IsSkillQueueEnmpy() && m_coop2PSkillManager.GetCurrentSkill().skillType != RaidSkillData.SkillType.Answer) //メンバースキル発動中へ
        {
            // The current state is saved in m_coop2PSkillState before entering the member-skill
            // state.
            m_coop2PSkillState = this.state;
            SetState(State.Coop2PMemberSkill);
            return;
        }

        // If the current selector has no data, has logged out or has died, selection passes to the
        // next member. The null test comes first, so the field accesses after it are reached only
        // for existing data.
        if (GetGenreSelecterData_Coop2P(Coop2PManager.GetInstance().GenreSelector) == null
            || GetGenreSelecterData_Coop2P(Coop2PManager.GetInstance().GenreSelector).syncData.isLogOut
            || GetGenreSelecterData_Coop2P(Coop2PManager.GetInstance().GenreSelector).syncData.isDied)
        {
            NextGenreSelecter_Coop2P();
            m_coop2PTurnList.close();

            //ジャンル選択状態のときに戻ってきたときは、自分が選択者ならジャンルリストを開放しておく.
            if (CheckSelectorMyself_Coop2P())
            {
                m_coop2PUI.GetCoop2PComCtrl().ForceClose();
            }
        }

        // A genre already picked by a member ends this frame's selection work.
        if (DecideGenreFromMember(false))
        {
            return;
        }

        // The turn list is shown for whichever member is the selector now, after any hand-over
        // above.
        m_coop2PTurnList.show(GetGenreSelecterData_Coop2P(Coop2PManager.GetInstance().GenreSelector).memberID);

        UpdateGenreSelectTimer_Coop2P();
        if (!EnemyManager.GetInstance().IsDead())
        {
            QuestManager questManager = QuestManager.GetInstance();
            if(questManager != null)
            {
                // While the enemy is alive, quest observers get a GenreEntry event on every
                // selection frame.
                questManager.NotifyObserver(new EventData(EventData.Pattern.GenreEntry, null));
            }
        }

        // Tapping enemies and party members is enabled during selection, and GenreMove turns enemy
        // tapping off again.
        EnemyTapCheck(true);
        PartyMemberTapCheck();
    }
    #endregion

    /// <summary>
    /// Applies a genre chosen by a member, if one was polled. A result of -1 means no choice. force
    /// picks Coop2PDecideGenreForce instead of DecideGenre. For example, a poll of 2 calls
    /// DecideGenre(2), resets SelectedGenreNo to -1 and returns true.
    /// </summary>
    bool DecideGenreFromMember(bool force)
    {
        bool ret = false;

        int selected = pollingGenreSelect_Coop2P();
        if (selected != -1)
        {
            if (force)
            {
                Coop2PDecideGenreForce(selected);
            }
            else
            {
                DecideGenre(selected);
            }

            // The stored selection is cleared after use, so a later poll does not apply the same
            // genre again.
            Coop2PManager.GetInstance().SelectedGenreNo = -1;

            ret = true;
        }

        return ret;
    }


    #region 回答後エフェクト待ち(スキル使用時)表示
    ////////////////////////////////////////////////////////
    ///  回答後エフェクト待ち
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_AnswerSkill()
    {
        // 初回時のみ鍵穴を出す
        if (effectTime == 0)
        {
            // On the first frame only, marked by effectTime 0, the quiz UI panel plays its "Out"
            // animation.
            GameObject panel = GetTargetUIPanel();
            panel.animation.Play("Out");
        }

        if (isCorrect == true)
        {
            // The answer-skill UI effect is played only while timeState is NORMAL.
            if (this.timeState == TimeState.NORMAL)
            {
                EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill(false);
            }

            // IsAttacker(0) tells whether this player's deck attacks.
            bool self    = EL_Singleton<DeckManager>.GetInstance().IsAttacker(0);

            // 自分あるいは敵が攻撃を行う場合は、カメラインへ遷移 
            if (self || EL_Singleton<EnemyManager>.GetInstance().IsAttacker())
            {
                // effectTime is reset to 0 so CameraIn runs its first-frame camera setup.
                effectTime = 0;
                SetState(State.CameraIn);
            }
            else if (effectTime >= 0.5f)
            {
                // 次の処理へ遷移したらクイズエリア外す
                GameObject panel = GetTargetUIPanel();
                // When nobody attacks, effectTime accumulates frame time from 0. After 0.5 s
                // (about 30 frames at 60 fps) the quiz panel is hidden and the member-attack wait
                // begins.
                panel.gameObject.SetActive(false);

                this.ChangeStateCoop2PMemberAtkWait();
            }
            else
            {
                effectTime += Time.deltaTime;
            }

            // If this player's deck is not attacking, its cards are set idle on each frame.
            if (self == false)
            {
                EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
            }
        }
        else
        {
            DeckManager deck = EL_Singleton<DeckManager>.GetInstance();

            // On a wrong answer the deck is always idled, and only an attacking enemy triggers the
            // camera move.
            deck.SetAllIdle();

            // 敵が攻撃を行う場合はカメラインへ遷移 
            if (EnemyManager.GetInstance().IsAttacker())
            {
                effectTime = 0;
                SetState(State.CameraIn);
            }
            else if (effectTime >= 0.5f)
            {
                // 次の処理へ遷移したらクイズエリア外す
                GameObject panel = GetTargetUIPanel();
                panel.gameObject.SetActive(false);

                this.ChangeStateCoop2PMemberAtkWait();
            }
            else
            {
                effectTime += Time.deltaTime;
            }
        }
    }
    #endregion


    #region 主人公の攻撃
    ////////////////////////////////////////////////////////
    ///  主人公の攻撃
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Attack()
    {
        // Both this player's deck attack and the member attack effects must be finished.
        if (EL_Singleton<DeckManager>.GetInstance().IsAttackFinished()
            && m_coop2PAtkEffectCtrl.IsAttackFinished()
            )
        {
            DeckManager deck = DeckManager.GetInstance();

            // These steps start effects that UpdateState_Coop2P_EnemyDamage waits on: answer-skill
            // HP reduction and confusion. The gamble critical target is cleared and counter
            // parameters are prepared before the switch.
            deck.InvokeAnswerSkillHpReduce();

            deck.FinishConfuseToEnemy();
            deck.InvokeConfuseAttackToCard();

            deck.ClearGambleCriticalTarget();

            EnemyManager.I.PrepareCounterParam();
            SetState(State.EnemyDamage);
        }
    }
    #endregion


    #region 敵ダメージ演出
    ////////////////////////////////////////////////////////
    ///  敵ダメージ演出
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_EnemyDamage()
    {
        EnemyManager enemyManager = EnemyManager.GetInstance();

        // The enemy damage result is read before the deck waits below, and it can still be
        // cancelled by a pending treasure drop.
        bool hitDone = enemyManager.IsFinishEnemyDamage();

        DeckManager deck = DeckManager.GetInstance();
        // Waits for the HP reduction started in UpdateState_Coop2P_Attack.
        if (!deck.IsFinishAnswerSkillHpReduce())
        {
            return;
        }

        // FinishConfuseToCard is called on each frame until IsFinishConfuse reports true.
        deck.FinishConfuseToCard();
        if (!deck.IsFinishConfuse())
        {
            return;
        }

        //入手アイテムチェック
        if (hitDone && enemyManager.isDropped && enemyManager.treasureState != EnemyManager.TreasureState.ApperedIdle)
        {
            // A dropped treasure that is not yet idle delays the transition, even after the damage
            // effect has ended.
            hitDone = false;
        }

        if (hitDone)
        {
            effectTime = 0;
            // Coop2PPlayerAtkWait is set first. The boss-battle check below can replace it with
            // Tutorial on the same frame.
            SetState(State.Coop2PPlayerAtkWait);

            if (QuestManager.GetInstance().state == (int)QuestManager.State.BOSS_BATTLE)
            {
                // In a boss battle, an event enemy HP of exactly 1 opens the surprise talk.
                if (enemyManager.GetEventEnemyHp() == 1)
                {
                    int tutorialType = 1;
                    SetState(State.Tutorial);
                    GenTalkObject(tutorialType);

                    List<string> bgmReqList = GameManager.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE, "event_boss_surprise");
                    // The talk voice is downloaded first. The turn list then switches to Talk mode
                    // while the story is open and back to Quest when it closes, before
                    // OnClosedTutorial.
                    SoundManager.GetInstance().RequestDownloadVOICE(bgmReqList, SoundManager.VOICE_GROUP.Talk, (int result) =>
                    {
                        Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Talk);
                        TalkStoryManager.GetInstance().Open("event_boss_surprise", this.gameObject, delegate() 
                        {
                            Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Quest);
                            OnClosedTutorial();
                        }, true, null, false, 0);
                    }, false);
                }
            }
        }
    }
    #endregion

    #region 回答後攻撃待機状態
    /// <summary>
    /// Enemy turn. If enemy sync or a Defence passive is pending, the handler waits or switches to
    /// Passive. Otherwise it starts the enemy attack once and, when everyone is idle, moves on to
    /// Reflection.
    /// </summary>
    void UpdateState_Coop2P_Defense()
    {
        if (EnemyManager.I.IsCoop2PEnemyDieWaitAnyOne())
        {
            Coop2PManager.I.SendEnemyInfoWait();
            return;
        }

        // An enemy passive at Defence timing pre-empts the enemy attack, but only after member
        // attack effects have finished.
        if (EnemyPassiveManager.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.Defence, false))
        {
            Coop2PBattlePartyAttackAll();
            if (!m_coop2PAtkEffectCtrl.IsAttackFinished())
            {
                return;
            }
            // The passive coroutine is started, and Defense is stored in state_backup before
            // switching to Passive.
            StartCoroutine(PassiveRoutine(EnemyPassiveManager.ActionTiming.Defence));
            state_backup = State.Defense;
            SetState(State.Passive);
            m_isUpdateAfterState = false;
            return;
        }

        //前回のターン時間
        if (effectTime <= 0.0f)
        {
            // effectTime at or below 0 marks the first frame, so the enemy turn is set up and the
            // attack starts once. The increment below then keeps it from repeating.
            EnemyManager.GetInstance().SetupTurn();
            EnemyManager.GetInstance().EnemyAttack();
        }

        //今回のターン時間
        effectTime += Time.deltaTime;

        // isFinish starts true, and any pending condition clears it. For example, an effectTime
        // under PANEL_SELECT_ACT_INTERVAL alone keeps the handler waiting.
        bool isFinish = true;

        // 攻撃の表示待ち時間
        if (effectTime < PANEL_SELECT_ACT_INTERVAL)
            isFinish = false;

        if (EnemyManager.GetInstance().IsAttacking())
            isFinish = false;

        if (!EnemyManager.GetInstance().IsIdleOrDisableAll())
            isFinish = false;

        if (!DeckManager.GetInstance().IsAllIdle())
            isFinish = false;

        if( EnemyManager.GetInstance().IsCountering() )
            isFinish = false;

        if (isFinish)
        {
            Coop2PBattlePartyDie();

            // 反射演出
            DeckManager deck = DeckManager.GetInstance();
            // Reflection is prepared and played only if the deck has one, but the state always
            // moves to Reflection with this state saved in state_backup.
            deck.PrepareReflection();
            if (deck.HasReflection())
            {
                deck.DoReflection();
                ActivatePassedReflectionStateFlag();
            }

            state_backup = this.state;

            SetState(State.Reflection);
        }
    }
    #endregion

    #region クイズ後のフィールドバフ効果
    ////////////////////////////////////////////////////////
    ///  クイズ後のフィールドバフ効果
    ///  リザレクションの発動 (優先度:2)
    ///  バーザークの発動 (優先度:3)
    ///  エスケープの発動 (優先度:4)
    ///  終末の氷河期の発動 (優先度:5)
    ///  トキメクハートの発動 (優先度:6)
    ///  毒霧の発動 (優先度:7)
    ///  チェインエンハンスの発動 (優先度:8)
    ///  バーストアタックの発動 (優先度:9)
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_AfterFight()
    {
        // After-fight processing waits for any pending enemy death sync, like the other states.
        if (EnemyManager.I.IsCoop2PEnemyDieWaitAnyOne())
        {
            Coop2PManager.I.SendEnemyInfoWait();
            return;
        }

        // A passive at AfterFight timing pre-empts the buff pass once member attack effects are
        // done. AfterFight is stored in state_backup.
        if (EnemyPassiveManager.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.AfterFight, false))
        {
            Coop2PBattlePartyAttackAll();
            if (!m_coop2PAtkEffectCtrl.IsAttackFinished())
            {
                return;
            }
            StartCoroutine(PassiveRoutine(EnemyPassiveManager.ActionTiming.AfterFight));
            state_backup = State.AfterFight;
            SetState(State.Passive);
            m_isUpdateAfterState = false;
            return;
        }

        // HP reduction from awake skills is invoked before the buffs are collected.
        DeckManager.GetInstance().InvokeAwakeSkillHpReduce();

        EnemyManager enemy = EnemyManager.GetInstance();
        DeckManager deck   = DeckManager.GetInstance();

        // Candidate enemy buffs, and the two lists below give card and field buffs. Only types
        // actually present are queued.
        Enemy.BuffType[] enemyBuffType =
        {
            Enemy.BuffType.DeathWarrant,
            Enemy.BuffType.Poison,
            Enemy.BuffType.TimeBom,
            Enemy.BuffType.Escape
        };
        Card.BuffType[] cardBuffType =
        {
            Card.BuffType.DeathSend,
            Card.BuffType.Poison,
            Card.BuffType.Regeneration,
            Card.BuffType.Berserk,
            Card.BuffType.MoraleEnhance,
            Card.BuffType.SpSupport
        };
        FieldBuff.BuffType[] fieldBuffType =
        {
            FieldBuff.BuffType.FLDAttackOnEnemy,
            FieldBuff.BuffType.FLDAttackOnDeck,
            FieldBuff.BuffType.ChainEnhance,
            FieldBuff.BuffType.BurstAttack
        };

        for (int i = 0; i < enemyBuffType.Length; ++i)
        {
            if (enemy.ExistsEnemyHasBuff(enemyBuffType[i]))
            {
                BuffWrapper buff = new BuffWrapper();
                buff.buffTarget = BuffWrapper.BuffTarget.Enemy;
                buff.type = (int)enemyBuffType[i];
                // Each entry keeps its target and its buff type as an int, so all three enum types
                // fit in one list.
                m_processBuffList.Add(buff);
            }
        }

        for (int i = 0; i < cardBuffType.Length; ++i)
        {
            if (deck.ExistsCardHasBuff(cardBuffType[i]))
            {
                BuffWrapper buff = new BuffWrapper();
                buff.buffTarget = BuffWrapper.BuffTarget.Card;
                buff.type = (int)cardBuffType[i];
                m_processBuffList.Add(buff);
            }
        }

        for (int i = 0; i < fieldBuffType.Length; ++i)
        {
            if (m_fieldBuffMgr.IsExistsFieldBuff(fieldBuffType[i]))
            {
                BuffWrapper buff = new BuffWrapper();
                buff.buffTarget = BuffWrapper.BuffTarget.FLD;
                buff.type = (int)fieldBuffType[i];
                m_processBuffList.Add(buff);
            }
        }

        // Processing order comes from CompareBuffTargetAndBuffType, not from the order of the
        // arrays above.
        m_processBuffList.Sort(new Comparison<BuffWrapper>(BuffWrapper.CompareBuffTargetAndBuffType));

        // ProcessBuffs works through the list built here.
        SetState(State.ProcessBuffs);
    }
    #endregion


    #region 敵のキャラクター変更
    ////////////////////////////////////////////////////////
    ///  敵のキャラクター変更
    ///  ターン終了時処理へ遷移する
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_EnemyChangeState()
    {
        // Moves on to the turn-end state at once.
        SetState(State.TurnEndInit);
    }
    #endregion


    #region 敵のキャラクター変更の待機
    ////////////////////////////////////////////////////////
    ///  敵のキャラクター変更完了待機
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_EnemyChangeStateWait()
    {
        // m_changeStateTime counts down by frame time only while the wait flag is set. The stored
        // action runs once the countdown is at or below zero and both the data and the action
        // exist.
        if (m_isWaitChangeState)
        {
            m_changeStateTime -= Time.deltaTime;

            // 指定時間が経過したらアクションを実行する
            if (m_changeStateTime <= 0 &&
                m_animEnemyStateData != null &&
                m_animEnemyStateData.action != null)
            {
                m_animEnemyStateData.action();
            }
        }
    }
    #endregion


    #region カメライン
    ////////////////////////////////////////////////////////
    ///  カメライン
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_CameraIn()
    {
        // On the first frame, a correct answer from this player's attacking deck gets its damage
        // calculated and its supporter summoned before the camera tweens start.
        if (effectTime == 0)
        {
            if (this.isCorrect && EL_Singleton<DeckManager>.GetInstance().IsAttacker(0))
            {
                EL_Singleton<DeckManager>.GetInstance().CalculateContructDamages();

                // サポーターを召喚
                EL_Singleton<DeckManager>.GetInstance().Summon(currentQuiz.supporterId, 0);
            }

            EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();

            // For an extension enemy the camera goes higher and further back: y 5 and z -14.5
            // instead of 4 and -11.
            float posY = enemyManager.IsExtensionEnemy() ? 5f : 4f;
            float posZ = enemyManager.IsExtensionEnemy() ? -14.5f : -11f;

            iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash(
                "y", posY,
                "z", posZ,
                "time", 0.7f,
                "easetype", iTween.EaseType.easeInOutQuart));
            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash(
                "x", EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X,
                "time", 0.7f,
                "easetype", iTween.EaseType.easeInOutQuart));
        }

        // effectTime accumulates to match the 0.7 s tween time, then resets to 0 for the next
        // state.
        effectTime += Time.deltaTime;

        if (effectTime > 0.7f)
        {
            effectTime = 0;

            // A correct answer goes on to this player's attack, and a wrong one to waiting for the
            // member attacks.
            if (this.isCorrect)
            {
                SetState(State.Attack);
            }
            else
            {
                SetState(State.Coop2PPlayerAtkWait);
            }
        }
    }
    #endregion


    #region カメラアウト
    ////////////////////////////////////////////////////////
    ///  カメラアウト
    /// UpdateState()の処理から呼び出される、
    /// 状態を持たずに戻ってくる関数
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_CameraOut()
    {
        // 処理なし
    }
    #endregion


    #region WIN
    ////////////////////////////////////////////////////////
    ///  Win
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Win()
    {
        // If this player is to be resurrected, the coroutine started by name in TurnEndInit is
        // stopped and the resurrection is done directly.
        if (EL_Singleton<Coop2PManager>.GetInstance().ResurrectMe)
        {
            StopCoroutine("ResurrectionFromMemberCorrectRoutine");
            ResurrectionFromMemberCorrect();
        }

        // Queued member skills switch to the member-skill state, with this state saved in
        // m_coop2PSkillState.
        if (!m_coop2PSkillManager.IsSkillQueueEnmpy())
        {
            m_coop2PSkillState = this.state;
            SetState(State.Coop2PMemberSkill);
        }

        QuestManager.GetInstance().ResetCurrentBattleTurn();

        // effectTime counts down here. A mouse press skips the wait, and 2.0 s is set as the
        // countdown for Coop2PClear.
        effectTime -= Time.deltaTime;

        //スキルリザルトがキャンセルされたかエフェクト時間が終わったら進む
        if (effectTime < 0 || Input.GetMouseButtonDown(0))
        {
            effectTime = 2.0f;

            m_coop2PTurnList.SetActiveWaitMemberAnswer(false);

            SetState(State.Coop2PClear);
        }
    }
    #endregion


    #region 静的な状態
    ////////////////////////////////////////////////////////
    ///  Wait
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Wait()
    {
        // 処理なし
    }
    #endregion


    #region SpecialSkill

    ////////////////////////////////////////////////////////
    ///  SpecialSkill
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_SpecialSkill()
    {
        // 処理なし
    }

    #endregion


    #region 敵決定通知演出
    ////////////////////////////////////////////////////////
    ///  敵決定通知演出
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Encount()
    {
        // Turn-start enemy HP and the record of skills used this turn are reset on each frame of
        // this state.
        EnemyManager.GetInstance().SetTurnStartHP();
        EnemyManager.GetInstance().ClearTurnUsedSkill();
    }

    #endregion


    #region SpecialSkillDialog
    ////////////////////////////////////////////////////////
    ///  SpecialSkillDialog
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_SpecialSkillDialog()
    {
        // Reflection info is reset before the dialog checks whether it must be force-closed for
        // the state saved in state_backup.
        ResetReflectionInfo();

        if (CheckForceCloseDialog(this.state_backup))
        {
            return;
        }
    }
    #endregion

    #region EnemyInfoDialog

    ////////////////////////////////////////////////////////
    ///  EnemyInfoDialog
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_EnemyInfoDialog()
    {
        if ( CheckForceCloseDialog(this.state_backup) )
        {
            return;
        }
    }

    #endregion



    #region Menu
    ////////////////////////////////////////////////////////
    ///  Menu
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Menu()
    {
        if (CheckForceCloseDialog(this.state_backup))
        {
            return;
        }

        // Reads the retire or cancel choice from the open quest menu.
        IQuestMenu menu = m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;

        //クエスト終了のフラグ
        if (menu.CheckRetired())
        {
            // GameOverWait is set before RetireQuest runs.
            SetState(State.GameOverWait);
            RetireQuest();
        }
        //クエストに戻るフラグ
        else if (menu.CheckCancelRetired())
        {
            // The saved state is restored by direct assignment, not through SetState, and the menu
            // object is destroyed.
            this.state = this.state_backup;
            Destroy(m_QuestMenu);
            m_QuestMenu = null;
        }
    }
    #endregion

    #region Shuffle

    ////////////////////////////////////////////////////////
    ///  Shuffle
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Shuffle()
    {
        // 処理なし
    }

    #endregion



    #region 静的な状態 (MenuWait専用)
    ////////////////////////////////////////////////////////
    ///  MenuWait
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_MenuWait()
    {
        // 処理なし
    }
    #endregion



    #region GameOver


    /// <summary>
    /// On every game-over frame, party member deaths are processed and the quiz UI is reset.
    /// </summary>
    void UpdateState_Coop2P_GameOver()
    {
        Coop2PBattlePartyDie();

        ResetQuizUI();
    }
    #endregion


    #region 静的な状態 (GameOverWait専用)
    ////////////////////////////////////////////////////////
    ///  GameOverWait
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_GameOverWait()
    {
        // 処理なし
    }

    #endregion


    #region 次の次の問題ゲット(Coop2P)
    ////////////////////////////////////////////////////////
    ///  次の次の問題を取得する
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_GetQuiz()
    {
        // Waits until quiz data sync has finished. In single play, more quiz data is requested
        // only when no extra request is already running.
        if (!Coop2PManager.GetInstance().IsFinishSyncQuizData())
        {
            if (EL_Singleton<Coop2PManager>.GetInstance().IsSinglePlay && !m_isAdditionalQuizRequesting)
            {
                CheckNeedDownloadQuizData_Coop2P(false);
            }
            return;
        }

        // Sync data is set up, the old battle sync data is dropped, and the partner is told about
        // SyncQuizData before entering the wait state.
        SetupSyncQuizData(false);
        Coop2PManager.GetInstance().syncBattleData = null;
        Coop2PManager.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncQuizData);
        SetState(State.Coop2PSyncQuizDataWait);
    }
    #endregion

    #region チュートリアル

    ////////////////////////////////////////////////////////
    ///  Tutorial
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_Tutorial()
    {
        //状態を保持して何もしない.
    }

    #endregion


    #region リザレクション
    /// <summary>
    /// effectTime counts down. When it expires, battle BGM resumes and the state returns to
    /// m_coop2PGameOverBackState, which is then reset to TurnEndInit as the default.
    /// </summary>
    void UpdateState_Coop2P_Resurrection()
    {
        effectTime -= Time.deltaTime;
        if (effectTime < 0)
        {
			ReplayBattleBGM();
			
            if (m_coop2PGameOverBackState == State.Coop2PFinishWait)
            {
                // When returning to the finish wait, the partner is told to sync the battle finish
                // first.
                Coop2PManager.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncFinishBattle);
            }
            SetState(m_coop2PGameOverBackState);
            m_coop2PGameOverBackState = State.TurnEndInit;
        }
    }
    #endregion


    #region EnemyTreasure
    ////////////////////////////////////////////////////////
    ///  EnemyTreasure
    /// 宝箱が落ちた
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_EnemyTreasure()
    {
        // effectTime counts down, and the battle ends once the treasure display time has passed.
        effectTime -= Time.deltaTime;
        if (effectTime < 0)
        {
            FinishBattle();
        }
    }
    #endregion


    #region GenreMove
    ////////////////////////////////////////////////////////
    ///  GenreMove
    /// ジャンルパネルが移動
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_GenreMove()
    {
        // While panels move, the turn list and the communication UI are closed. The selection
        // timer is hidden only for the selector, and enemy tapping is disabled.
        m_coop2PTurnList.close();

        m_coop2PUI.GetCoop2PComCtrl().ForceClose();
        if (CheckSelectorMyself_Coop2P())
        {
            m_coop2PUI.SetActiveGenreSelectTimer(false);
        }

        EnemyTapCheck(false);
    }
    #endregion


    #region ジャンル出現演出（Coop2Pはカード降る演出をしない）

    ////////////////////////////////////////////////////////
    ///  ジャンル出現演出
    ///  UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    void UpdateState_Coop2P_GenreEntry()
    {
        // Reflection setup and the morale buff check run first, as they do at turn start.
        SetupReflectionState_Coop2P(this.state, false);

        CheckAtkUpFinishMoraleEnhanceBuff();

        // 心を折るスキルが発動しているなら優先して実行する
        if (this.state != State.Reflection && IsNeedExecuteActionAwakeSkillOnKillEnemy())
        {
            ExecuteActionAwakeSkillOnKillEnemy(false);
            // Marks that the awake skill ran, and the flag is cleared again when the state moves
            // to GenreSelect.
            m_doingActionAwakeSkill = true;
            return;
        }

        bool isAllEnd = true;

        // Waits while any genre panel's button is still enabled, returning on the first one found.
        foreach (GameObject panel in m_genrePanelObj)
        {
            if (panel.GetComponent<EX2D_Button>().ButtonEnable)
            {
                isAllEnd = false;
                return;
            }
        }

        if (isAllEnd || m_doingActionAwakeSkill)
        {
            m_doingActionAwakeSkill = false;
            // Genre-entry recovery runs and all card buttons are re-enabled before selection
            // starts.
            Coop2PGenreEntryProcessingRecovery();
            DeckManager.GetInstance().SetEnableAllCardButton(true);
            SetState(State.GenreSelect);
        }
    }
    #endregion


    #region ターン終了時処理
    ////////////////////////////////////////////////////////
    ///  ターン終了時処理
    /// UpdateState()の処理から呼び出される
    ////////////////////////////////////////////////////////
    /// <summary>
    /// ターン終了時処理
    /// </summary>
    void UpdateState_Coop2P_TurnEndInit()
    {
        // Turn end waits for any pending enemy death sync before doing anything else.
        if (EnemyManager.I.IsCoop2PEnemyDieWaitAnyOne())
        {
            Coop2PManager.I.SendEnemyInfoWait();
            return;
        }

        CheckAtkUpFinishMoraleEnhanceBuff();

        // 心を折るスキルが発動しているなら優先して実行する
        if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
        {
            ExecuteActionAwakeSkillOnKillEnemy(false);
            return;
        }

        // The list of answer-skill effects already applied this turn is cleared.
        m_skillAnswerEffectedList.Clear();

        Coop2PManager coop2PManager = Coop2PManager.GetInstance();

        // Member attack effects must finish before the turn can end.
        Coop2PBattlePartyAttackAll();
        if (!m_coop2PAtkEffectCtrl.IsAttackFinished())
        {
            return;
        }

        if (coop2PManager.ResurrectMe)
        {
            // The coroutine is started by its name so UpdateState_Coop2P_Win can stop it with
            // StopCoroutine by the same string.
            StartCoroutine("ResurrectionFromMemberCorrectRoutine");
            SetState(State.Coop2PWaitResurrection);
            return;
        }

        if (m_loadingObj != null)
        {
            DestroyObject(m_loadingObj.gameObject);
            m_loadingObj = null;
        }

        // Submission data is sent before the game-over check, so it is sent even on the turn that
        // ends the game.
        SendSubmissionData();

        if (CheckGameOver_Coop2P(State.TurnEndInit))
        {
            return;
        }

        CheckCoop2PAsyncCommand(false);

        // isTurnEnd and isDied are set on this player's data before SendTurnEnd reads isDied.
        Coop2PMemberData myData = coop2PManager.GetMyMemberData();
        myData.syncData.isTurnEnd = true;
        myData.syncData.isDied = DeckManager.GetInstance().IsGameOver();

        //TurnEnd送信
        Enemy[] enemy = EnemyManager.GetInstance().enemys;
        // The turn end carries death state, dead attribute, resurrection count, the enemies and
        // the current genre selector to the partner.
        m_coop2PWebSocket.SendTurnEnd(myData.syncData.isDied, DeckManager.GetInstance().IsDeadAttr(), myData.status.resurrectionCount, enemy, coop2PManager.GenreSelector);

        SyncMyInfo_Coop2P();

        //誰かが死んだかどうか.
        if (myData.syncData.isDied)
        {
            // This player's own entry in the turn list is marked dead or revived to match isDied,
            // and its HP gauge is then updated.
            m_coop2PTurnList.SetDie(coop2PManager.MyID);
        }
        else
        {
            m_coop2PTurnList.SetRevive(coop2PManager.MyID);
        }

        m_coop2PTurnList.UpdateHpGauge(coop2PManager.MyID, DeckManager.GetInstance().GetAllHpRatio());

        // The simulator's damage stack is cleared before the state moves to TurnEnd.
        m_simulator.ResetDamageStack();

        SetState(State.TurnEnd);
    }
    #endregion
}
