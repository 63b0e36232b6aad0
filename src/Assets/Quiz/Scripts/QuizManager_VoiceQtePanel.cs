/*
 * Collects battle-side helpers for the quiz flow: card and enemy voices, single QTE selection and
 * results, supporter and unsupporter turn countdowns that start special skills, and queries over
 * special-panel values. Battle-start voice runs in two steps: PlaySpeakCardVoice's completion
 * callback sets m_IsPlayEndPlayerVoice, and a coroutine waits for that flag before a random voiced
 * enemy speaks. Completed single QTE entries come from GameManager's list, filtered by
 * IsCompleteSingleQteFlag and sorted by priority; the first entry is treated as current, and
 * resolving it removes every completed entry. The supporter routines share m_isResumeForSupporter
 * and m_afterPanelBomber, and any of them that starts a battle action switches the state to
 * SpecialSkill. Panel queries merge currentQuiz with additionalCurrentQuizList, usually counting
 * only entries whose isCollect is true.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class QuizManager : EL_Singleton<QuizManager>
{
    /// <summary>
    /// Spawns the chain guard effect at the manager's chain emit position; nothing happens if
    /// either singleton or the instantiated object is missing.
    /// </summary>
    public void PlayChainBlockEffect()
    {
        BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();
        if (bsm == null)
        {
            return;
        }

        QuizManager mgr = EL_Singleton<QuizManager>.GetInstance();
        if (mgr == null)
        {
            return;
        }

        GameObject obj = bsm.SearchESResourceAndInstantiate("EF_ChainStun_Guard_ueinerwsyg");
        if (obj == null)
        {
            return;
        }

        obj.transform.position = mgr.GetChainEffectEmitPosition();
    }

    private void PlayBattleStartVoice()
    {
        if (m_isResume) // Resumeの時は再生画しない
        {
            return;
        }

        // The flag is cleared before the call because, when no speak card is active,
        // PlaySpeakCardVoice invokes the callback at once, which sets the flag back to true so the
        // enemy voice follows without waiting.
        this.m_IsPlayEndPlayerVoice = false;
        this.PlaySpeakCardVoice(CardVoiceConsts.Kind.START_BATTLE, -1, () => { this.m_IsPlayEndPlayerVoice = true; });

        // Runs alongside the player voice and only lets an enemy speak after that voice's callback
        // has fired.
        this.StartCoroutine( this.WaitAndPlayEnemyBattleStartVoice() );
    }

    private IEnumerator WaitAndPlayEnemyBattleStartVoice()
    {
        if (!EL_Singleton<SoundManager>.IsValid() || !EL_Singleton<EnemyManager>.IsValid())
        {
            yield break;
        }

        // Polls once per frame; the state check comes after the yield, so at least one frame
        // passes before a switch to Quiz can cancel the enemy voice.
        while (!m_IsPlayEndPlayerVoice)
        {
            yield return null;

            // Voice再生前にQuizステートになったら処理を終了
            if (this.state == QuizManager.State.Quiz)
            {
                yield break;
            }
        }

        var enemyList = EL_Singleton<EnemyManager>.I.enemys;
        List<Enemy> voiceList = new List<Enemy>();

        // Only enemies with both param and a voice are candidates, so an enemy with no voice data
        // is never picked.
        for (int i = 0; i < enemyList.Length; i++)
        {
            if (enemyList[i].param != null && enemyList[i].param.voice != null)
            {
                voiceList.Add(enemyList[i]);
            }
        }

        if (0 < voiceList.Count)
        {
            // The integer Random.Range excludes its maximum, so with 3 voiced enemies the index is
            // 0, 1 or 2.
            int randIndex = UnityEngine.Random.Range(0, voiceList.Count);
            voiceList[randIndex].Speak(CardVoiceConsts.Kind.E_START_BATTLE);
        }
    }

    private void PlayTurnStartVoice()
    {
        // One-shot skip: the flag is consumed here, so only the next turn-start voice is
        // suppressed.
        if (m_isSkipTurnStartVoice)
        {
            m_isSkipTurnStartVoice = false;
            return;
        }

        // No long-turn voice while an NPC is acting.
        NpcManager npcMnager = EL_Singleton<NpcManager>.GetInstance();
        if (npcMnager != null && npcMnager.IsInAction())
        {
            return;
        }

        CardVoiceManager voiceManager = EL_Singleton<CardVoiceManager>.GetInstance();
        if (voiceManager == null)
        {
            return;
        }

        // turnCount is QuizNum offset by two, so QuizNum 3 gives turn 5.
        int turnCount = this.QuizNum + 2;
        // Before LongTurnCount is reached the divisor is half of it, afterwards the full value.
        // With LongTurnCount 10: turn 5 plays (5 % 5), turn 10 plays (10 % 10), turn 15 does not
        // (15 % 10), and turn 20 plays.
        int turnNum = voiceManager.LongTurnCount >= turnCount ? voiceManager.LongTurnCount : voiceManager.LongTurnCount / 2;
        turnNum = Mathf.Max(turnNum, 1); // 0以下の時に0で割るエラーを防ぐ
        // The LongTurnCount > 0 test matters because a count of 0 clamps turnNum to 1, which would
        // otherwise match every turn.
        if(voiceManager.LongTurnCount > 0 && turnCount % turnNum == 0)
        {
            this.PlayLongTurnVoice();
        }
    }

    private void PlayLongTurnVoice()
    {
        this.PlaySpeakCardVoice(CardVoiceConsts.Kind.LONG_TURN, -1);
    }

    private void PlayBattleEndVoice()
    {
        this.PlaySpeakCardVoice(CardVoiceConsts.Kind.WIN_BATTLE, -1);
    }

    public void PlayCollectVoice()
    {
        CardVoiceManager voiceManager = EL_Singleton<CardVoiceManager>.GetInstance();
        if (voiceManager == null)
        {
            return;
        }

        // Random.value lies in [0, 1], so CollectVoicePer works as a probability: 0.3 plays about
        // 30% of the time, and 1 always plays.
        bool isVoicePlay = (UnityEngine.Random.value <= voiceManager.CollectVoicePer) ? true : false;

        if (!isVoicePlay)
        {
            return;
        }

        this.PlaySpeakCardVoice(CardVoiceConsts.Kind.COLLECT, -1);
    }

    private void PlayIncorrectVoice(int chain, int negativeCombo)
    {
    }

    /// <summary>
    /// When there is no DeckManager or no active speak card, the callback still runs, so waiters
    /// such as WaitAndPlayEnemyBattleStartVoice do not stall.
    /// </summary>
    private void PlaySpeakCardVoice(CardVoiceConsts.Kind kind, int index = 0, System.Action onCompleteCallback = null)
    {
        if (!EL_Singleton<DeckManager>.IsValid() || !EL_Singleton<DeckManager>.GetInstance().IsSpeakCardActive())
        {
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }

            return;
        }

        Card card = EL_Singleton<DeckManager>.GetInstance().GetSpeakCard();
        // SE/シール揃ったかどうかはひとまずなしにして　BGM/SEの再生を止めないように
        bool isBgmSeStop = kind == CardVoiceConsts.Kind.GAME_OVER || kind == CardVoiceConsts.Kind.CONTINUE;
        // Only GAME_OVER and CONTINUE ask the card to stop BGM and SE; every other kind plays over
        // them.
        card.Speak(kind, isBgmSeStop, index, onCompleteCallback);
    }

    /// <summary>
    /// Sends at most one session request until m_isAlreadySentSessionRequest is cleared, and only
    /// when the total answer count is a multiple of the report interval.
    /// </summary>
    private void SendSeesionRequest()
    {
        // ステート到達済み
        if (m_isAlreadySentSessionRequest)
        {
            return;
        }

        // 期待回答数が0のとき無視
        if (0 == EL_Singleton<PlayersStatus>.GetInstance().sessionReportInterval)
        {
            return;
        }

        // 期待回答数に達したかのチェック
        if (EL_Singleton<QuestManager>.GetInstance().totalAnswerCnt % EL_Singleton<PlayersStatus>.GetInstance().sessionReportInterval == 0)
        {
            NetworkRequestManager.GetInstance().SendSessionRequest();

            // フラグを倒す.
            m_isAlreadySentSessionRequest = true;
        }
    }

    public bool IsPreemptiveAttacking()
    {
        // True for both the preparation and the active preemptive attack state.
        if (this.GetState() == State.PrePreemptiveAttack || GetState() == State.PreemptiveAttack)
        {
            return true;
        }

        return false;
    }

    private void AppearCamAttachObj(bool isForce = false)
    {
        // The IN, OUT and Remove helpers share this pattern: fetch the battle camera attach
        // controller, return if it is missing, and act on the name from GetCamAttachObjName.
        CameraAttachObjectController controller = EL_Singleton<GameManager>.GetInstance().BattleCamAttachObjCtrl;
        if (controller == null)
        {
            return;
        }

        string attachObjName = GetCamAttachObjName();
        controller.PlayAnimation_IN(attachObjName, isForce);
    }

    private void DisappearCamAttachObj()
    {
        CameraAttachObjectController controller = EL_Singleton<GameManager>.GetInstance().BattleCamAttachObjCtrl;
        if (controller == null)
        {
            return;
        }

        string attachObjName = GetCamAttachObjName();
        controller.PlayAnimation_OUT(attachObjName);
    }

    private void RemoveCamAttachObj()
    {
        CameraAttachObjectController controller = EL_Singleton<GameManager>.GetInstance().BattleCamAttachObjCtrl;
        if (controller == null)
        {
            return;
        }

        string attachObjName = GetCamAttachObjName();
        controller.Remove(attachObjName);
    }

    private string GetCamAttachObjName()
    {
        // Defender and single 3D battles use the raid attach object; every other battle uses the
        // normal one.
        bool isRaid = gameMan.IsDefender() || gameMan.IsSingle3dBattle();
        return !isRaid ? "BTL_CAM_ATTACH_OBJ" : "RAID_CAM_ATTACH_OBJ";
    }

    private void ForceCloseCurrentOpeningDialog()
    {
        // Closes DialogManager's open dialog if there is one, then this manager's select dialog.
        if (EL_Singleton<DialogManager>.GetInstance() != null && EL_Singleton<DialogManager>.I.GetDialog())
        {
            EL_Singleton<DialogManager>.I.GetDialog().ForceClose();
        }

        if (m_selectDialog != null)
        {
            m_selectDialog.ForceClose();
            // The reference is cleared so a later call does not force-close the same dialog again.
            m_selectDialog = null;
        }
    }

    private void ResetCalcRandomAttackParamFlag()
    {
        m_isCalcRandomAttackParam = false;
    }

    /// <summary>
    /// Runs the critical lottery at most once per cycle; the flag is set even for a non-correct
    /// answer, so a later Correct call in the same cycle does nothing until
    /// ResetCalcRandomAttackParamFlag runs.
    /// </summary>
    private void CalculateRandomAttackParamOnce(Quiz.CorrectState questionState)
    {
        if (m_isCalcRandomAttackParam)
        {
            return;
        }

        if (questionState == Quiz.CorrectState.Correct)
        {
            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
            deckMgr.LotteryCritical();
        }
        
        // フラグセット.
        m_isCalcRandomAttackParam = true;
    }

    /// <summary>
    /// Allows an escape only when all four conditions hold: the backed-up state is GenreSelect, the
    /// deck holds an escape card, the card has the Escape awake skill, and the card has no Charge
    /// buff.
    /// </summary>
    public bool EscapeCheck(Card card)
    {
        if(EL_Singleton<DeckManager>.IsValid() && card != null)
        {
            Card.Buff buff = card.GetBuff(Card.BuffType.Charge);

            if (state_backup == State.GenreSelect 
            && EL_Singleton<DeckManager>.GetInstance().HasEscapeCard 
            && card.HasAwakeSkill(SkillData.AwakeType.Escape)
            && buff == null)
            {
                return true;
            }
        }
        return false;
    }

    public void Debug_AutoPlaySpQuiz(bool correct)
    {
        if (m_spQuizCtrl != null)
        {
            m_spQuizCtrl.DebugForcePlay(correct);
        }
    }

    /// ////////////////////////////////////////////////////////////
    /// シングルクエスト SingleQTE.
    /// ////////////////////////////////////////////////////////////
    private bool IsPlaySingleQTE()
    {
        // A single QTE plays only when at least one entry is complete and the deck is not in game
        // over.
        var qte_list = GetCompleteSingleQteList();
        return (qte_list != null && qte_list.Count > 0 && !EL_Singleton<DeckManager>.GetInstance().IsGameOver());
    }

    public SingleQteData GetCurrentSingleQteData()
    {
        var qte_list = GetCompleteSingleQteList();
        if (qte_list == null || qte_list.Count <= 0)
        {
            return null;
        }

        // The list is sorted by ascending priority, so the entry with the lowest priority value is
        // current.
        return qte_list[0];
    }

    private void RemoveCompletedSingleQteData()
    {
        var qte_list = GetCompleteSingleQteList();
        if (qte_list == null || qte_list.Count <= 0)
        {
            return;
        }

        // Removes every completed entry, not just the current one. Iterating the separate filtered
        // list keeps GameManager's list safe to modify during the loop.
        foreach (var qte_data in qte_list)
        {
            EL_Singleton<GameManager>.GetInstance().RemoveSingleQteData(qte_data);
        }
    }

    private List<SingleQteData> GetCompleteSingleQteList()
    {
        // Returns null when GameManager has no entries but an empty list when none are complete,
        // so callers check both.
        var qte_list = EL_Singleton<GameManager>.GetInstance().GetSingleQteData();
        if (qte_list == null || qte_list.Count <= 0)
        {
            return null;
        }

        // The sort after this uses a.priority - b.priority, which puts priority 1 ahead of
        // priority 3.
        List<SingleQteData> complete_list = new List<SingleQteData>();
        foreach (var qte_data in qte_list)
        {
            if (IsCompleteSingleQteFlag(qte_data))
            {
                complete_list.Add(qte_data);
            }
        }

        // priority順を意識.
        complete_list.Sort((SingleQteData a, SingleQteData b) => { return a.priority - b.priority; });
        return complete_list;
    }

    private bool IsCompleteSingleQteFlag(SingleQteData qteData)
    {
        // SelectPanel entries skip the enemy lookup: they are complete while the current quiz is a
        // selected SingleQTE panel with the same qteNo.
        if (qteData.flagType == (int)SingleQteData.FlagType.SelectPanel)
        {
            return ( currentQuiz != null
                && currentQuiz.state == QuizData.State.Selected
                && currentQuiz.type == (int)Quiz.Type.SingleQTE
                && currentQuiz.qteNo == qteData.qteNo );
        }

        // 該当する敵と比較する.
        var enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
        Enemy target_Enemy = null;
        // Takes the first living enemy whose id matches; enemies without param and dead ones are
        // passed over, and if none match, the entry is not complete.
        foreach (Enemy enemy in enemys)
        {
            if (enemy.param == null)
            {
                continue;
            }

            if (enemy.param.id == qteData.enemyId && !enemy.IsDead())
            {
                target_Enemy = enemy;
                break;
            }
        }
        if (target_Enemy == null)
        {
            return false; // 該当する敵が存在しない.
        }

        switch ((SingleQteData.FlagType)qteData.flagType)
        {
            case SingleQteData.FlagType.Turn:
                {
                    // Turn entries complete once QuizNum + 1 reaches the value, so a value of 3
                    // completes at QuizNum 2.
                    return (QuizNum + 1 >= qteData.value);
                }
            case SingleQteData.FlagType.HPRatio:
                {
                    // A percentage of zero or below never completes, even against a dead-low HP.
                    if (qteData.value <= 0)
                    {
                        return false;
                    }
                    // Integer percent of max HP: hp 1000 at 30 gives 300, and hp 999 at 30
                    // truncates to 299; the entry completes once currentHp is at or below that
                    // value.
                    int hpValue = target_Enemy.param.hp * qteData.value / 100;
                    return target_Enemy.param.currentHp <= hpValue;
                }
            default:
                {
                    // 未対応.
                    return false;
                }
        }
    }

    public void ApplySingleQteResult()
    {
        if (m_spQuizCtrl == null)
        {
            return;
        }

        SingleQteData qteData = GetCurrentSingleQteData();

        if (m_spQuizCtrl.IsCorrect)
        {
            // 正解.
            if (qteData.counterSkillList != null
             && qteData.counterSkillList.Count > 0)
            {
                // With counter skills, the coroutine handles the effect and the method returns, so
                // the direct damage below is not applied as well.
                StartCoroutine(PlaySingleQTECounterAttack(qteData));
                return;
            }

            // CounterAttack演出がない場合はそのままダメージを与える.
            var enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
            // Without a counter effect, each living enemy takes counterDamage.
            for (int i = 0, length = enemys.Length; i < length; ++i)
            {
                var enemy = enemys[i];
                if (enemy.IsDead())
                {
                    continue;
                }

                Enemy.Damage damage = new Enemy.Damage();
                damage.attr = qteData.damageAttr;
                damage.val = qteData.counterDamage;

                // Attribute -1 applies counterDamage as constant damage; any other attribute is
                // first scaled by Utils against the enemy's own attribute.
                if (damage.attr == -1)
                {
                    enemy.AddExternalConstDamage(damage, true);
                }
                else
                {
                    int att_diff = Utils.CalculateSingleQTEDamageWithAttr(damage.val, damage.attr, enemy.GetAttr());
                    enemy.AddDamageWithContractDamage(null, att_diff, damage.attr, Card.AttackType.All, false);
                }
            }
        }
        else
        {
            // 不正解.
            if (qteData.attack != 0)
            {
                // 全滅していない味方全員にダメージを与える.
                var cardlist = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                // On a wrong answer, every card with HP above 0 takes the entry's attack damage.
                for (int i = 0, count = cardlist.Count; i < count; i++)
                {
                    if (cardlist[i] != null && cardlist[i].GetHP() > 0 && cardlist[i] != null)
                    {
                        cardlist[i].AddDamage(0, qteData.attack, true, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the previous state_backup as the state to return to and marks the counter attack as
    /// running while the effect plays.
    /// </summary>
    private IEnumerator PlaySingleQTECounterAttack(SingleQteData qteData)
    {
        QuizManager.State nextState = state_backup;
        state_backup = QuizManager.State.SingleQTECounterAttack;

        // A temporary GameObject hosts the SingleQTECounterAttack component; it is destroyed once
        // Run finishes, and also if the component came back null.
        m_singleQteCounterAttack = new UnityEngine.GameObject("SingleQTECounterAttack");
        SingleQTECounterAttackBase attackObj = m_singleQteCounterAttack.AddComponent<SingleQTECounterAttack>();

        if (attackObj != null)
        {
            attackObj.Initialize(qteData);
            yield return StartCoroutine(attackObj.Run());
        }

        UnityEngine.Object.Destroy(m_singleQteCounterAttack);

        // The state is set to FinishSingleQTE directly and then passed through SetState to the
        // saved state.
        state = QuizManager.State.FinishSingleQTE;
        SetState(nextState);
    }

    /// <summary>
    /// Used on resume to treat the pending QTE as failed: applies the current entry's attack to
    /// living cards when it is not negative, removes all completed entries, and returns the applied
    /// entry, or null if there was none.
    /// </summary>
    public SingleQteData ForceInCorrectResumeProcess()
    {
        SingleQteData data = GetCurrentSingleQteData();
        if(data != null && data.attack >= 0)
        {
            var cardlist = EL_Singleton<DeckManager>.GetInstance().GetCardList();
            foreach(Card card in cardlist)
            {
                if(card != null && card.GetHP() > 0 && card != null)
                {
                    card.AddDamage(0, data.attack, true, true);
                }
            }
        }

        // 解決済みデータを消去する.
        RemoveCompletedSingleQteData();

        return data;
    }


    /// <summary>
    /// 現在のターンの担当者IDを返す
    /// </summary>
    public long GetCurrentTurnMemberID()
    {
        // The turn owner is the selector at m_genreSelectNo.
        return GetSelectorData(m_genreSelectNo).memberID;
    }

    /// <summary>
    /// オンラインのクイズ開始時にターン表示のリストを表示
    /// </summary>
    public void ShowTurnList(long memberId, bool isRaidQuiz)
    {
        // Does nothing when this battle has no turn list.
        if (m_raidBattleTurnList != null) {
            m_raidBattleTurnList.show(memberId, isRaidQuiz);
        }
    }

    #region クエスト開始演出
    /// <summary>
    /// デリュージョンロードで始まる時の竜演出
    /// </summary>
    private IEnumerator _PlayQuestStartEffect()
    {
        List<Card> targetList = new List<Card>();

        // Collects every deck card that has the QuestStartDragonEffect awake skill.
        foreach(Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
        {
            if(card.HasAwakeSkill(SkillData.AwakeType.QuestStartDragonEffect))
            {
                targetList.Add(card);
            }
        }

        // Ends at once when no card qualifies, so no bundle work is done.
        if(targetList == null || targetList.Count <= 0)
        {
            yield break;
        }

        BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
        
        const string assetName = "EF_Fast_DragonChain_x1yc63vwjy";
        // The bundle resource list is reset and rebuilt from this asset name before
        // SearchAndInstantiate looks up the face effect.
        battleSkillMgr.ClearBundleResourceList();
        battleSkillMgr.MakeBundleResourceList(assetName);

        foreach(Card card in targetList)
        {
            GameObject effe = battleSkillMgr.SearchAndInstantiate("EF_Fast_DragonChain_Face_Act");
            if(effe != null)
            {
                // Each effect is parented to its card at a local z offset of -10, and its
                // EventNotify reports to the card's GameObject.
                effe.transform.parent = card.transform;
                effe.transform.localPosition = new Vector3(0,0,-10);
                
                EventNotify notify = effe.GetComponentInChildren<EventNotify>();
                if(notify != null)
                {
                    notify.AttachNotifyObject(card.gameObject);
                }
            }
        }

        // After one second, every qualifying card plays its legend effect.
        yield return new WaitForSeconds(1f);
        
        foreach(Card card in targetList) 
        {
            card.CreateLegendEffectOnly();
        }
    }
    #endregion

    private void UnSupporterPanelChangeSkill()
    {
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
        Consts.EVENT_DUNGEON_PLAY_TYPE eventType = EL_Singleton<GameManager>.GetInstance().GetEventDungeonPlayType();
        // Only the AI event dungeon play type continues; all other types return.
        switch (eventType) {
            case Consts.EVENT_DUNGEON_PLAY_TYPE.AI: //AIダンジョンEXの処理はここで通過させる
                break;
            default:
                return;
        }

        // AIダンジョンEXのサポーターチェック
        if (!enemyMgr.HasUnSupporterListByType(eventType))
        {
            return;
        }

        //最初のバトルの開始演出直後のみの判定をスルーさせる
        if(EL_Singleton<QuestManager>.GetInstance().IsFirstBattleAndFirstTurn()) {
            return;
        }

        // The continue and resume flags are consumed by the first unsupporter only, and the rest
        // of the loop takes the normal path.
        foreach(UnSupporter unSupporter in enemyMgr.GetUnSupporterListByType(eventType))
        {
            if(this.m_isContinueForSupporter)
            {
                this.m_isContinueForSupporter = false;
                // After a continue, the first unsupporter only re-aligns its battle turn count and
                // the loop stops, with no countdown or skill.
                unSupporter.AdjustButtleTurnCount();
                break;
            }

            if(this.m_isResumeForSupporter)
            {
                this.m_isResumeForSupporter = false;

                if(this.IsResumeProcessUnSupporterPanelChange(unSupporter) )
                {
                    break;
                }
            }
            else
            {
                // ターン進行を進める
                if (!this.m_afterPanelBomber)
                {
                    // Right after a panel bomber, the turn does not advance and the UI is not
                    // refreshed, but the first-turn flag and the battle turn count are still
                    // adjusted.
                    unSupporter.CurrentTurn += 1;
                }

                unSupporter.SetFirstTurnUpdateFlag(false);
                unSupporter.AdjustButtleTurnCount();
            }

            if (!this.m_afterPanelBomber)
            {
                unSupporter.UpdateRemainTurnUI();
            }

            // ターンがなくなったので演出を行う
            if (unSupporter.GetRemainTurn() == 0)
            {
                this.SetState(QuizManager.State.SpecialSkill);
                unSupporter.StartBattleAction(0.5f);

                // 1体のみ演出を行ったら終了する.
                break;
            }
        }
    }

    /// <summary>
    /// Returns true when the caller should stop looping, which happens whenever remaining turns are
    /// 0.
    /// </summary>
    private bool IsResumeProcessUnSupporterPanelChange(UnSupporter unSupporter)
    {
        // The turn is advanced on resume only while enemies are attacking or the unsupporter
        // reports it needs an update.
        if(EL_Singleton<EnemyManager>.I.IsAttacking() || unSupporter.NeedUpdateCurrentTurn())
        {
            // ターン進行を進める
            unSupporter.CurrentTurn += 1;

            unSupporter.SetFirstTurnUpdateFlag(false);
            unSupporter.AdjustButtleTurnCount();
        }

        if (unSupporter.GetRemainTurn() == 0)
        {
            unSupporter.UpdateRemainTurnUI();
            // If the panel change already ran before the resume, the flag is cleared, CurrentTurn
            // is stepped once more, and the UI is refreshed instead of replaying the action.
            if(unSupporter.IsDonePanelChange)
            {
                unSupporter.IsDonePanelChange = false;
                // 1ターン分巻き戻す
                unSupporter.CurrentTurn += 1;
                unSupporter.UpdateRemainTurnUI();
                return true;
            }

            this.SetState(QuizManager.State.SpecialSkill);
            unSupporter.StartBattleAction(0.5f);
            return true;
        }
        return false;
    }

    private void SupporterSpecialPanelSkill()
    {
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        Consts.EVENT_DUNGEON_PLAY_TYPE eventType = EL_Singleton<GameManager>.GetInstance().GetEventDungeonPlayType();
        // Only the GATLIN event play type continues; it mirrors the unsupporter flow, using the
        // deck's supporters and CurrentQuizTurn.
        switch (eventType) {
            case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN: //GATLIN_Help用敵味方サポーター
                break;
            default:
                return;
        }
        
        // サポーターチェック
        if(!deckMgr.HasSupporterListByType(eventType)){
            return;
        }

        //最初のバトルの開始演出直後のみの判定をスルーさせる
        if (EL_Singleton<QuestManager>.GetInstance().IsFirstBattleAndFirstTurn()) {
            return;
        }
        
        // The resume flag is consumed by the first supporter only.
        foreach(Supporter supporter in deckMgr.GetSupporterListByType(eventType)){
            if(this.m_isResumeForSupporter)
            {
                this.m_isResumeForSupporter = false;
                if(this.IsResumeProcessSupporterSpecialPanelSkill(supporter))
                {
                    break; 
                }
            }
            else
            {
                // ターン進行を進める
                if(!this.m_afterPanelBomber)                
                {
                    // As with unsupporters, a panel bomber suppresses the turn advance and the UI
                    // refresh.
                    supporter.CurrentQuizTurn += 1;
                }

                supporter.SetFirstTurnUpdateFlag(false);
                supporter.AdjustButtleTurnCount();
            }

            if(!this.m_afterPanelBomber)
            {
                supporter.UpdateRemainTurnUI();
            }

            // ターンがなくなったので演出を行う
            if(supporter.GetRemainTurn() == 0)
            {
                this.SetState(QuizManager.State.SpecialSkill);
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);
                supporter.StartBattleAction(0.5f);
                break;
            }
        }
    }

    private bool IsResumeProcessSupporterSpecialPanelSkill(Supporter supporter)
    {
        if(EL_Singleton<EnemyManager>.I.IsAttacking() || supporter.NeedUpdateCurrentTurn())
        {
            // ターン進行を進める
            supporter.CurrentQuizTurn += 1;

            supporter.SetFirstTurnUpdateFlag(false);
            supporter.AdjustButtleTurnCount();
        }

        if(supporter.GetRemainTurn() == 0)
        {
            supporter.UpdateRemainTurnUI();

            // A skill that already ran before the resume is not replayed: the flag is cleared and
            // the quiz turn counter is reset.
            if(supporter.IsRuntimeSupporterSkill)
            {
                supporter.IsRuntimeSupporterSkill = false;
                supporter.ResetCurrentQuizTurn();
                supporter.UpdateRemainTurnUI();
                return true;
            }

            this.SetState(QuizManager.State.SpecialSkill);
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);
            supporter.StartBattleAction(0.5f);
            return true;
        }
        return false;
    }

    
    #region GATLINのヘルプ敵のスキル用処理

    public void SetUpSpecialPanelSkillForGatlinHelp(int groupId, int spPanelNum)
    {
        // Clears the previous special-panel data, then stores spPanelNum random entries from the
        // given group.
        this.ResetSpecialPanelDataList();
        m_spPanelResultList = this.ListupRandomSpecialPanelDataList(groupId, spPanelNum);
    }

    #endregion //GATLINパーティのヘルプ敵のスキル用処理

    private bool SupporterKillRewardAction()
    {
        // Returns false, leaving the queue untouched, when it is empty or when there are no
        // supporters.
        if (m_killEnemyQueue == null || m_killEnemyQueue.Count == 0){ return false; }
        
        // サポーターチェック
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if(deckMgr == null) { return false; }

        List<Supporter> supporterList = deckMgr.GetSupporterList();
        if(supporterList == null || supporterList.Count == 0) { return false; }

        // Drains the queue in order; the first supporter that can act on a dequeued enemy id wins,
        // the rest of the queue is discarded, and the current state is backed up before the switch
        // to SpecialSkill.
        while (m_killEnemyQueue.Count > 0)
        {
            int enemyId = m_killEnemyQueue.Dequeue();

            for (int i = 0, max = supporterList.Count; i < max; i++)
            {
                if (supporterList[i].CanBattleActionEnemyKill(enemyId)){
                    m_killEnemyQueue.Clear();

                    supporterList[i].StartBattleAction(0.5f);
                    this.state_backup = this.state;
                    this.SetState(State.SpecialSkill);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Invokes onComplete after time seconds; the callback must not be null.
    /// </summary>
    private IEnumerator CommonWait(float time, System.Action onComplete)
    {
        yield return new WaitForSeconds(time);
        onComplete();
    }

    /// <summary>
    /// 現在のパネルタイプの上昇数の最高値を返す　ターン経過により数値は更新される
    /// </summary>
    public int GetCurrentPanelValueMax(int spPanelType)
    {
        // Starting at 0 means a result of 0 when no correct quiz has the panel type, and negative
        // values never win.
        int num = 0;

        var currentData = this.currentQuiz;
        if (currentData != null && currentData.isCollect)
        {
            num = this.GetPanelValue(currentData, spPanelType);
        }

        var additionalList = this.additionalCurrentQuizList;
        if (additionalList != null)
        {
            for (int i = 0; i < additionalList.Count; i++)
            {
                // Keeps the largest value among correct entries: current 2 with additional 5 and 3
                // gives 5.
                if (additionalList[i] != null && additionalList[i].isCollect)
                {
                    int value = this.GetPanelValue(additionalList[i], spPanelType);
                    if (num < value){
                        num = value;
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 現在のパネルタイプの上昇数の最高値を返す　ターン経過により数値は更新される
    /// 引数でパネルタイプとパラメータータイプを指定
    /// </summary>
    public int GetCurrentPanelValueMax(int spPanelType, int spPanelParamType)
    {
        int num = 0;

        var currentData = this.currentQuiz;
        // The current quiz also counts in coop 2P or defender play when the question was answered
        // correctly, even if isCollect is false; because && binds tighter than ||, that part is
        // one combined condition.
        if ((currentData != null && currentData.isCollect ) || (gameMan.IsCoop2P() || gameMan.IsDefender()) && m_question != null && m_question.GetCorrectState() == Quiz.CorrectState.Correct)
        {
            // Only panels whose parameter type matches contribute, so a larger value of another
            // type is ignored.
            var paramType = this.GetPanelParamType(currentData, spPanelType);
            if (paramType == spPanelParamType)
            {
                num = this.GetPanelValue(currentData, spPanelType);
            }
        }

        var additionalList = this.additionalCurrentQuizList;
        if (additionalList != null)
        {
            for (int i = 0; i < additionalList.Count; i++)
            {
                if (additionalList[i] != null && additionalList[i].isCollect)
                {
                    var paramType = this.GetPanelParamType(additionalList[i], spPanelType);
                    if (paramType == spPanelParamType)
                    {
                        int value = this.GetPanelValue(additionalList[i], spPanelType);
                        if (num < value){
                            num = value;
                        }
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 現在のパネルタイプのパラメータータイプを返す
    /// </summary>
    public int GetCurrentPanelParamType(int spPanelType)
    {
        // Returns 0 when no correct entry has the panel type; otherwise the last non-zero type
        // found wins, so additional quizzes override the current one.
        int paramType = 0;

        var currentData = this.currentQuiz;
        if (currentData != null && currentData.isCollect)
        {
            var tmpParamType = this.GetPanelParamType(currentData, spPanelType);
            if(tmpParamType != 0)
            {
                paramType = tmpParamType;
            }
        }

        var additionalList = this.additionalCurrentQuizList;
        if (additionalList != null)
        {
            for (int i = 0; i < additionalList.Count; i++)
            {
                if (additionalList[i] != null && additionalList[i].isCollect)
                {
                    var tmpParamType = this.GetPanelParamType(additionalList[i], spPanelType);
                    if (tmpParamType != 0)
                    {
                        paramType = tmpParamType;
                    }
                }
            }
        }
        return paramType;
    }

    /// <summary>
    /// 各パネルタイプ、倍率を取得
    /// </summary>
    public int GetPanelValue(QuizData data, int spPanelType)
    {
        // Returns 0 for null data, for a type that is not on the panel, or for a type missing from
        // the ratio dictionary, since TryGetValue outputs 0 then.
        int value = 0;
        if (data != null)
        {
            var dataTypes = data.spPanelTypes;
            if(dataTypes.Contains(spPanelType))
            {
                data.spPanelRatioValueDic.TryGetValue(spPanelType, out value);
            }
        }
        return value;
    }
    
    /// <summary>
    /// 各パネルタイプ、パラメータータイプを取得
    /// </summary>
    private int GetPanelParamType(QuizData data, int spPanelType)
    {
        // Same lookup as GetPanelValue, but against the ratio type dictionary, again falling back
        // to 0.
        int paramType = 0;
        if (data != null)
        {
            var dataTypes = data.spPanelTypes;
            if(dataTypes.Contains(spPanelType))
            {
                data.spPanelRatioTypeDic.TryGetValue(spPanelType, out paramType);
            }
        }
        return paramType;
    }

    /// <summary>
    /// 現在のクイズからパネルタイプをリスト化して返す
    /// </summary>
    private List<int> GetCurrentPanelTypes(bool isOnlyCorrect = false)
    {
        // Builds a distinct list of panel types in first-seen order, current quiz first; with
        // isOnlyCorrect, only entries whose isCollect is true contribute.
        List<int> panelTypes = new List<int>();

        var currentData = this.currentQuiz;
        if (currentData != null && (!isOnlyCorrect || (isOnlyCorrect && currentData.isCollect)))
        {
            List<int> currentPanels = currentData.spPanelTypes;
            if (currentPanels != null)
            {
                for (int i = 0; i < currentPanels.Count; i++)
                {
                    if (!panelTypes.Contains(currentPanels[i]))
                    {
                        panelTypes.Add(currentPanels[i]);
                    }
                }
            }
        }

        var additionalList = this.additionalCurrentQuizList;
        if (additionalList != null)
        {
            for (int i = 0; i < additionalList.Count; i++)
            {
                if (additionalList[i] != null)
                {
                    if (!isOnlyCorrect || (isOnlyCorrect && additionalList[i].isCollect))
                    {
                        var panels = additionalList[i].spPanelTypes;
                        if (panels != null)
                        {
                            for (int j = 0; j < panels.Count; j++)
                            {
                                if (!panelTypes.Contains(panels[j]))
                                {
                                    panelTypes.Add(panels[j]);
                                }
                            }
                        }
                    }
                }
            }
        }
        return panelTypes;
    }

    /// <summary>
    /// 現在のクイズからパネル、正解の場合はtrueでリストとして返す
    /// </summary>
    public List<QuizData> GetCorretQuizDataList(bool isCorrect)
    {
        // Collects the entries whose isCollect equals the argument, current quiz first; true
        // yields correct entries and false incorrect ones.
        List<QuizData> corretList = new List<QuizData>();

        var currentData = this.currentQuiz;
        if (currentData != null && currentData.isCollect == isCorrect)
        {
            corretList.Add(currentData);
        }

        var additionalList = this.additionalCurrentQuizList;
        if (additionalList != null)
        {
            for (int i = 0; i < additionalList.Count; i++)
            {
                if (additionalList[i] != null)
                {                
                    if (additionalList[i].isCollect == isCorrect)
                    {
                        corretList.Add(additionalList[i]);
                    }
                }
            }
        }

        return corretList;
    }

    /// <summary>
    /// 現在、ターン中のクイズの数を返す
    /// </summary>
    public int GetCurrentQuizNum()
    {
        // The current quiz always counts as 1, and each additional quiz adds one.
        int num = 1;
        if (this.additionalCurrentQuizList != null)
        {
            num += this.additionalCurrentQuizList.Count;
        }
        return num;
    }

    private void ApplyChainChangeByAnswerSkill()
    {
        QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if (questMgr == null || deckMgr == null)
        {
            return;
        }

        // The sign picks the direction and the magnitude the amount; 0 changes nothing.
        int chainValue = Mathf.Abs(deckMgr.ASVariableComboNum);

        // chain増加.
        if (deckMgr.ASVariableComboNum > 0)
        {
            questMgr.AddComboNum(chainValue, true);
        }
        // chain減少.
        else if (deckMgr.ASVariableComboNum < 0)
        {
            // A decrease is floored at 0: combo 5 with -8 gives 0, and the UI counts down from 5
            // to 0 before the new value is set.
            int chain = Mathf.Max(questMgr.comboNum - chainValue, 0);
            BattleUI battleUI = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>();
            if (battleUI != null)
            {
                battleUI.RequestChainCountDown(questMgr.comboNum, chain);
            }

            questMgr.SetComboNum(chain, true);
        }
    }

    private void SetupRaidEnemyDeadAction()
    {
        // Marks the raid dead state and clears the death animation and camera end flags so their
        // completion can be tracked afresh.
        m_RaidEnemyDeadCache.isDeadState = true;
        m_isRaidDieAnimEnd = false;
        m_isRaidDieCamEnd = false;

        this.m_raidUI.SetActiveEnemyUI(true);
        EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(true);

        // Checks whether any raid enemy still has HP above 0.
        bool isAllDead = true;
        foreach (var enemy in EL_Singleton<EnemyManager>.I.GetRaidEnemys())
        {
            if (enemy.param.currentHp > 0)
            {
                isAllDead = false;
                break;
            }
        }

        if (!isAllDead)
        {
            // While some raid enemy survives, the QuizUI and Default layers are switched back on
            // in the UI camera; masking the layer with 31 keeps the shift in the 0–31 range.
            EL_Singleton<GameManager>.I.UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("QuizUI") & 31);
            EL_Singleton<GameManager>.I.UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("Default") & 31);
        }
    }
}
