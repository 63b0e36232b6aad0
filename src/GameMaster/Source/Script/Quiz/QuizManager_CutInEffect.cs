/*
 * Runs the battle presentation steps of the quiz manager: raid enemy death setup, cut-in and
 * turn-start effects, reflection and death-awake state changes, and queries for multiple-quiz
 * mode. The cut-in starters share m_isPlayingCutInEffect as a re-entry guard. They clear
 * m_isDelayCutInEffect either at once when they skip or later in the completion callback. While an
 * effect plays, TimeScaleController.UpdateSetting(false) pauses time-scale updates, and the
 * callback turns them back on. State changes go through SetState, and state_backup holds the state
 * to return to after reflection, death awake or action awake skills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class QuizManager : EL_Singleton<QuizManager> {
    // == method ==
    // Set
    private void SetupRaidEnemyDie()
    {
        // The raid death state is set, and both completion flags for the die animation and camera
        // start false for this death sequence.
        m_RaidEnemyDeadCache.isDeadState = true;
        m_isRaidDieAnimEnd = false;
        m_isRaidDieCamEnd  = false;

        // Cover and wait-dialog visibility are saved in m_RaidEnemyDeadCache just before they are
        // hidden, so the cache holds what was shown when the death began. When there is no turn
        // list, this step is skipped.
        if (m_raidBattleTurnList != null)
        {
            m_RaidEnemyDeadCache.isCoverActive = m_raidBattleTurnList.IsCoverActive();
            m_raidBattleTurnList.SetActiveCover( false );
            m_RaidEnemyDeadCache.isWaitDialogActive = m_raidBattleTurnList.IsWaitDialogActive();
            m_raidBattleTurnList.SetActiveWaitDialog( false );
        }
        m_raidUI.SetActiveEnemyUI( false );
        EnemyManager.I.SetActiveTimeBomBuff( false );

        // The boss counts as dead only if no raid enemy has HP above zero. An empty enemy list
        // also leaves this true. Example: HPs 0, 0, 12 set it false at the third enemy and stop
        // the loop.
        bool isBossDead = true;
        var enemys = EnemyManager.I.GetRaidEnemys();
        foreach( var enemy in enemys ) {
            if( enemy.param.currentHp > 0 ) {
                isBossDead = false;
                break;
            }
        }

        // Full kill: the target panel, the deck cards, the answer window and the genre panel are
        // hidden. Panel visibility is cached before the panel is switched off.
        if( isBossDead == true ) {
            // パネルを消す
            var panelParent = GetTargetUIPanel();
            m_RaidEnemyDeadCache.isPanelActive = panelParent.activeSelf;
            panelParent.SetActive( false );

            // !!次も頑張ってください!!を表示しているキャラカードを消す
            var deckMgr = EL_Singleton<DeckManager>.GetInstance();
            deckMgr.HideMove( DeckManager.DeckHideType.TimeOver_QuestionOut, 0f, 0.5f, iTween.EaseType.easeInOutQuart );

            // 解答部分を消す
            m_RaidEnemyDeadCache.prevAnswerWindowPosY = AnswerWindow.transform.localPosition.y;
            // The Y position is cached first because absoluteapply moves the window to an absolute
            // local Y of -450 over 0.4 s.
            iTween.MoveTo( AnswerWindow,
                iTween.Hash( "y", -450.0f,
                    "time", 0.4f,
                    "isLocal", true,
                    "easetype", iTween.EaseType.easeInOutQuart,
                    "absoluteapply", true ) );

            // ジャンル
            SetEnableGenrePanel( false );
        }
        else {
            // Partial kill: the QuizUI and Default layers are dropped from the UI camera culling
            // mask. Shifts bind tighter than |, so both bits are cleared together. Masking with 31
            // keeps each shift count within 0 to 31. Example: if the layers were 5 and 0, the mask
            // would be ANDed with ~0x21.
            GameManager.I.UICamera.cullingMask &= ~( 1 << (LayerMask.NameToLayer( "QuizUI" ) & 31) | 1 << (LayerMask.NameToLayer( "Default" ) & 31) );
        }
    }

    // 敵の挑発表現再生が必要か
    private bool IsNeedDisplayEnemyProvocationEffect()
    {
        // 攻撃する場合は、モーションが入る前に挑発演出再生
        if (m_existAttacker == false)
        {
            // Provocation plays only when there is an attacker, a provocation enemy is present,
            // and the effect has not already finished. If any one check fails, the method returns
            // false.
            return false;
        }

        // 現在居る敵で挑発を持つ敵がいなければスルー
        var enemyMng = EnemyManager.GetInstance();
        if (enemyMng.IsExistProvocationEnemy() == false)
        {
            return false;
        }

        if (m_isEndPlayEnemyProvocationEffect)
        {
            return false;
        }

        return true;
    }

    // 連鎖保護のセットアップとフラグ管理
    private void SetupAwakeChainProtection()
    {
        // The remaining flag is reset on every call. Initialisation runs at most once per quest
        // data, and only when no AwakeChainProtection field buff exists. Example: with no buff and
        // a false flag, it initialises and sets the flag, and a later call with no buff does
        // nothing.
        QuestData questData = gameMan.GetCurrentQuestData();

        questData.isRemainAwakeChainProtection = false;
        bool exist = m_fieldBuffMgr.IsExistsFieldBuff( FieldBuff.BuffType.AwakeChainProtection );
        if( exist == false && questData.isDoneSetAwakeChainProtection == false ) {
            m_fieldBuffMgr.InitAwakeChainProtection();
            questData.isDoneSetAwakeChainProtection = true;
        }
    }

    // リフレクションに適した状態にセットアップする
    private void SetupReflectionState( State prevState, ReflectionType type = ReflectionType.Default )
    {
        // Without a DeckManager the state stays as it is. Otherwise the deck prepares and performs
        // reflection, prevState is kept in state_backup as the state to return to, and only then
        // does the state switch to Reflection.
        var deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if( deckMgr == null ) {
            return;
        }
        deckMgr.PrepareReflection();
        deckMgr.DoReflection();
        state_backup = prevState;
        m_ReflectionType = type;
        SetState( State.Reflection );
    }

    // リフレクション情報をリセットする
    private void ResetReflectionInfo()
    {
        // Puts the reflection flag and type back to their defaults. SetupReflectionState sets the
        // type again for the next reflection.
        m_isReflectioned = false;
        m_ReflectionType = ReflectionType.Default;
    }

    private void PlaySingleQteAfterCutInEffect() {
        // A cut-in that is already playing is not started again. For NewSuzaku with no synchro
        // cut-in pending, the state goes straight to SpQuizFinish. Otherwise SpQuizFinish waits
        // for the cut-in callback, which also clears the playing flag.
        if( m_singleQteEffect.IsPlayingCutInEffect == true ) {
            return;
        }

        var questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.NewSuzaku ) == true && questMng.IsPlayCutInSynchroEffect() == false ) {
            SetState( State.SpQuizFinish );
            return;
        }

        m_singleQteEffect.IsPlayingCutInEffect = true;
        m_singleQteEffect.PlayCutInEffect( () => {
            SetState( State.SpQuizFinish );
            m_singleQteEffect.IsPlayingCutInEffect = false;
        } );

        // The before-attack flag is set as soon as playback starts, not in the callback, so
        // IsPlayCutInEffectDataAsset reports false from here on.
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        questData.isAlreadyPlayedBeforeAttackCuttInEffect = true;
    }

    // 正解アタック前の召喚キャラのカットイン再生
    private void PlayCutInEffectBeforeCorrectAttack()
    {
        // Only NewSuzaku with a pending synchro cut-in plays anything. Every other path clears
        // m_isDelayCutInEffect at once so the waiting caller can continue.
        if( m_isPlayingCutInEffect == true ) {
            return;
        }

        QuestManager questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.NewSuzaku ) ) {
            //カットイン再生済みだったら処理抜け
            if( questMng.IsPlayCutInSynchroEffect() == false ) {
                m_isDelayCutInEffect = false;
                return;
            }

            // The played flag is set before the coroutine starts. The coroutine waits 1.2 s, and
            // time-scale updates stay paused until its callback runs.
            QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
            questData.isAlreadyPlayedBeforeAttackCuttInEffect = true;
            //カットインエフェクト再生

            TimeScaleController.I.UpdateSetting( false );
            m_isPlayingCutInEffect = true;
            StartCoroutine( PlayCutInEffect( 1.2f, () => {
                    m_isDelayCutInEffect = false;
                    m_isPlayingCutInEffect = false;
                    TimeScaleController.I.UpdateSetting( true );
                } ) );
        } else {
            m_isDelayCutInEffect = false;
        }
    }

    // 無尽の戦場のキル数のカットイン演出再生
    private void PlayCutInEffectEndlessBattle()
    {
        // Uses the same guard-and-callback pattern as the correct-attack cut-in, but with no start
        // delay. The endless battle kill count is updated only after the cut-in ends, inside the
        // callback.
        if( m_isPlayingCutInEffect == true ) {
            return;
        }

        QuestManager questMng = QuestManager.GetInstance();
        if(questMng.IsEventType( QuestData.AdditionalEventType.EndlessBattle ))
        {
            //カットイン再生済みだったら処理抜け
            if( questMng.IsPlayCutinEffectEndlessBattle() == false ) {
                m_isDelayCutInEffect = false;
                return;
            }

            //カットインエフェクト再生
            TimeScaleController.I.UpdateSetting( false );
            m_isPlayingCutInEffect = true;
            StartCoroutine( PlayCutInEffect( 0f, () => {
                    questMng.UpdateEBKillCount();
                    m_isDelayCutInEffect = false;
                    m_isPlayingCutInEffect = false;
                    TimeScaleController.I.UpdateSetting( true );
                } ) );
        }
        else {
            m_isDelayCutInEffect = false;
        }
    }

    // オーブ付き無尽の戦場のキル数のカットイン演出再生
    private void PlayCutInEffectEndlessBattleWithOrb() {
        // Mirrors the endless battle flow, using the orb variant's need-check and its own kill
        // counter.
        if( m_isPlayingCutInEffect == true ) {
            return;
        }

        QuestManager questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.EndlessBattleWithOrb ) ) {
            // カットイン再生済みだったら処理抜け
            if( questMng.IsNeedPlayEndlessBattleWithOrbCutinEffect() == false ) {
                m_isDelayCutInEffect = false;
                return;
            }

            // カットインエフェクト再生
            TimeScaleController.I.UpdateSetting( false );
            m_isPlayingCutInEffect = true;
            StartCoroutine( PlayCutInEffect( 0f, () => {
                    questMng.UpdateEBWithOrbKillCount();
                    m_isDelayCutInEffect = false;
                    m_isPlayingCutInEffect = false;
                    TimeScaleController.I.UpdateSetting( true );
                } ) );
        }
        else {
            m_isDelayCutInEffect = false;
        }
    }

    // ターン開始アクションの参加演出再生
    private void PlayCutInEffectTurnStart()
    {
        // Unlike the other starters, this one has no m_isPlayingCutInEffect guard. For
        // TurnStartAction it marks the cut-in as played and clears
        // m_isProcessingAfterEncountEffect in the callback. For other events it clears that flag
        // and the delay flag immediately.
        QuestManager questMng = QuestManager.GetInstance();
        if (questMng.IsEventType(QuestData.AdditionalEventType.TurnStartAction))
        {
            QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
            questData.isAlreadyPlayedTurnStartCuttInEffect = true;
            //カットインエフェクト再生
            TimeScaleController.I.UpdateSetting( false );
            m_isPlayingCutInEffect = true;
            StartCoroutine( PlayCutInEffect( 0f, () => {
                    m_isDelayCutInEffect = false;
                    m_isPlayingCutInEffect = false;
                    TimeScaleController.I.UpdateSetting( true );
                    m_isProcessingAfterEncountEffect = false;
                } ) );
        } else {
            m_isProcessingAfterEncountEffect = false;
            m_isDelayCutInEffect = false;
        }
    }

    // ターン開始アクションの発動演出再生
    private void PlayTurnStartEffect()
    {
        // For TurnStartAction, the coroutine calls DeckManager.PlayTurnStartAction itself. For
        // other events it is called directly here. Either way, m_isProcessingAfterEncountEffect is
        // cleared once the action is started.
        QuestManager questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.TurnStartAction ) ) {
            // エフェクト再生
            TimeScaleController.I.UpdateSetting( false );
            StartCoroutine( PlayTurnStartEffectCoroutine( 0f, () => {
                    TimeScaleController.I.UpdateSetting( true );
                    m_isProcessingAfterEncountEffect = false;
                } ) );
        } else {
            EL_Singleton<DeckManager>.GetInstance().PlayTurnStartAction();
            m_isProcessingAfterEncountEffect = false;
        }
    }

    /// <summary>
    /// ターン開始アクションの演出再生
    /// </summary>
    /// <param name="startDelayTime"></param>
    /// <param name="handler"></param>
    /// <returns></returns>
    private IEnumerator PlayTurnStartEffectCoroutine( float startDelayTime, Action handler )
    {
        // The coroutine checks the event type again. If it is not TurnStartAction, the coroutine
        // ends without calling handler.
        GameObject effectObj = null;
        BattleBundleManager bundleMgr = BattleBundleManager.I;
        QuestManager questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.TurnStartAction ) ) {
            var stepData = GameManager.I.GetCurrentQuestStepData();
            if( stepData.eventInfo != null ) { //null対応
                var data = stepData.eventInfo.tnStActData;
                // The key is built from the turn start action's card effect asset name. When there
                // is no action data, the key is empty.
                string key = data != null ? Utils.MakeEffectActString( data.cardEffectAssetName ) : string.Empty;
                // If the asset is not loaded, handler runs before PlayTurnStartAction. In the
                // normal path the order is reversed: the action first, then the handler at the
                // end.
                if( bundleMgr.ResourceHolderList == null || bundleMgr.ResourceHolderList.ContainsKey( key ) == false ) {
                    if( handler != null ) {
                        handler();
                    }
                    EL_Singleton<DeckManager>.GetInstance().PlayTurnStartAction();
                    yield break;
                }
                if( data != null ) {
                    var cardlist = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                    int cnt = cardlist.Count;
                    // Instantiates one effect per card in the deck list. Each is parented to its
                    // card object at z TOUKO2_CARD_EFFECT_POS_Z, with unit scale and this object's
                    // world rotation. Example: 5 cards give 5 instances.
                    for( int i = 0; i < cnt; i++ ) {
                        effectObj = bundleMgr.SearchAndInstantiateFromResourceHolder( key );
                        //BGMのDuckingキック
                        effectObj.AddComponent<VoteResultEffAudioCtrl>();
                        effectObj.transform.parent = cardlist[i].cardObject.transform;
                        effectObj.transform.localPosition = new Vector3( 0.0f, 0.0f, TOUKO2_CARD_EFFECT_POS_Z );
                        effectObj.transform.localScale = Vector3.one;
                        effectObj.transform.rotation = this.transform.rotation;
                    }
                    // ターン開始エフェクト発動状態にしておく
                    questMng.SetActiveTurnStartController( true );
                    //エフェクト開始後0.4秒経過後処理開始
                    yield return new WaitForSeconds( 0.4f );
                    // This flag is set only after the 0.4 s wait, so it lags the visible start of
                    // the effect.
                    QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
                    questData.isAlreadyPlayedTurnStartEffect = true;
                }

                // Runs whenever eventInfo exists, whether or not action data was found.
                EL_Singleton<DeckManager>.GetInstance().PlayTurnStartAction();
            }

            // The handler still runs when eventInfo is null, so the caller's flags are cleared on
            // that path too.
            if( handler != null ) {
                handler();
            }
        }
    }

    // ターン開始アクションの演出中はカメラとしてプレイカメラを使用するために未使用の透過パネルを表示
    private void PlayTurnPanelEffect()
    {
        // For TurnStartAction, time-scale updates are paused for
        // PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION and then turned back on by the delayed callback.
        // Other events do nothing here.
        QuestManager questMng = QuestManager.GetInstance();
        if( questMng.IsEventType( QuestData.AdditionalEventType.TurnStartAction ) ) {
            TimeScaleController.I.UpdateSetting( false );

            // ゲーム盤面表示用カメラのアニメーションが終了してからクイズ盤面用カメラのアニメーションを始めるため、演出終了のwaitもカメラのアニメーション終了時間をwaitする
            float duration = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;
            StartCoroutine(Utils.DelayMethod(duration, () => {
                TimeScaleController.I.UpdateSetting( true );
            } ) );
        }
    }

    // DataAssetによるカットインエフェクトの再生
    private void PlayCutInEffectDataAsset()
    {
        // Genre panel and card colliders are disabled so those objects stop receiving touches
        // during the cut-in. OnEndPlayCutInEffectDataAsset turns both back on after playback ends.
        if( m_isPlayingCutInEffect == true ) {
            return;
        }

        m_isPlayingCutInEffect = true;
        for( int i = 0; i < m_genrePanelObj.Length; i++ ) {
            m_genrePanelObj[i].GetComponent<BoxCollider>().enabled = false;
        }
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        deckMgr.SetEnableAllCardCollider( false );

        StartCoroutine( _PlayCutInEffectDataAsset( 0.7f, OnEndPlayCutInEffectDataAsset ) );
    }
    private void OnEndPlayCutInEffectDataAsset()
    {
        // The playing flag is cleared and the cut-in is marked as played, so
        // IsPlayCutInEffectDataAsset returns false afterwards. For Area11_OverDrive data,
        // ChangeQuizAttr runs before the colliders are re-enabled.
        m_isPlayingCutInEffect = false;
        QuestData questData = gameMan.GetCurrentQuestData();
        questData.isAlreadyPlayedBeforeAttackCuttInEffect = true;
        var wk = gameMan.GetCutInEffectData();

        if( wk != null && wk.IsEventType( CutInEffectData.EventType.Area11_OverDrive ) ) {
            ChangeQuizAttr( 7, 0, 0 );
        }

        for( int i = 0; i < m_genrePanelObj.Length; i++ ) {
            m_genrePanelObj[i].GetComponent<BoxCollider>().enabled = true;
        }
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        deckMgr.SetEnableAllCardCollider( true );
    }
    private IEnumerator _PlayCutInEffectDataAsset(float startDelayTime, System.Action OnEnd)
    {
        // Waits startDelayTime (0.7 s from PlayCutInEffectDataAsset) before building the asset
        // path with MakeEffectActPath and instantiating it under the GUI manager.
        yield return new WaitForSeconds(startDelayTime);
        GameObject cutInObj = null;
        CutInEffectData cutInEffectData = gameMan.GetCutInEffectData();
        if (cutInEffectData != null)
        {
            BattleBundleManager bundleMng = BattleBundleManager.GetInstance();
            string assetName = bundleMng.MakeEffectActPath(cutInEffectData.assetName);
            cutInObj = bundleMng.SearchAndInstantiateFromResourceHolder(assetName);
            if (cutInObj != null)
            {
                cutInObj.transform.parent = GameManager.GetInstance().GuiManager.transform;
                Utils.InitTransform(cutInObj.transform);
            }
        }

        // If there is no cut-in data or nothing was instantiated, OnEnd is called at once, so the
        // colliders are restored right away.
        if (cutInObj == null)
        {
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
        else
        {
            // Includes inactive children. The first Animator found gets an
            // AnimationBundleController, and OnEnd runs when its Play completes.
            Animator[] animatorList = cutInObj.GetComponentsInChildren<Animator>(true);
            if (animatorList != null && animatorList.Length > 0)
            {
                Animator animator = animatorList[0];
                AnimationBundleController animBundleCtrl = null;
                animBundleCtrl = animator.gameObject.AddComponent<AnimationBundleController>();
                Utils.AttachNotifyObject(animator.gameObject, gameObject);
                animBundleCtrl.gameObject.SetActive(true);
                animBundleCtrl.Play(() => {
                    if (OnEnd != null)
                    {
                        OnEnd();
                    }
                });
            }
        }
    }

    // 召喚キャラのカットイン再生
    private IEnumerator PlayCutInEffect( float startDelayTime, Action OnEnd) {
        // Shared cut-in coroutine for NewSuzaku, both endless battle types and TurnStartAction.
        // The asset key comes from GetCutInEffectAssetName. NewSuzaku instantiates from the
        // BattleSkillManager skill holders; the other events use the bundle resource holder.
        yield return new WaitForSeconds(startDelayTime);
        GameObject cutInObj = null;

        QuestManager questMng = QuestManager.GetInstance();
        BattleSkillManager battleSkillMng = BattleSkillManager.GetInstance();
        BattleBundleManager bundleMng = BattleBundleManager.GetInstance();

        // カットイン演出用エフェクト取得
        string key = GetCutInEffectAssetName();

        QuestData questData = gameMan.GetCurrentQuestData();
        if( questData != null ) {
            QuestData.AdditionalEventType eventType = (QuestData.AdditionalEventType)questData.additionalEventType;
            switch( eventType ) {
                // 新・朱雀イベント
            case QuestData.AdditionalEventType.NewSuzaku:
                if( battleSkillMng.SkillHolderList != null && battleSkillMng.SkillHolderList.ContainsKey( key ) ) {
                    cutInObj = (GameObject)GameObject.Instantiate( battleSkillMng.SkillHolderList[key].Resource );
                }
                // The synchro point is handed the object even when it is null because the key was
                // missing.
                questMng.SetCutInEffectSynchroPoint( cutInObj );
                break;
                // 無尽の戦場のキル数入りカットイン
            case QuestData.AdditionalEventType.EndlessBattle:
            case QuestData.AdditionalEventType.EndlessBattleWithOrb:
                // ボイス再生
                EndlessBattleData endlessBattleData = gameMan.GetEndlessBattleData();
                if( endlessBattleData != null ) {
                    // A random voice entry is picked for each endless battle cut-in. When there is
                    // no voice info, the cut-in plays without a voice.
                    EndlessBattleData.VoiceInfo voiceInfo = endlessBattleData.GetVoiceInfoForRandom();
                    if( voiceInfo != null ) {
                        EL_Singleton<SoundManager>.I.PlayVoice( Utils.MakeVoiceString( voiceInfo.voiceAssetName ), SoundManager.VOICE_PRIORITY.PLAYER, null );
                    }
                }
                // カットインエフェクト生成
                if( bundleMng.ResourceHolderList != null && bundleMng.ResourceHolderList.ContainsKey( key ) ) {
                    cutInObj = bundleMng.SearchAndInstantiateFromResourceHolder( key );
                }
                // Both endless types share this case. The current event type decides which
                // kill-count display receives the cut-in object.
                if( questMng.IsEventType( QuestData.AdditionalEventType.EndlessBattle ) ) {
                    questMng.SetCutInEffectKillCountPoint( cutInObj );
                } else {
                    questMng.SetCutInEffectKillWithOrbCount( cutInObj );
                }
                break;
                // ターン開始アクション
            case QuestData.AdditionalEventType.TurnStartAction:
                // ボイス再生
                yield return new WaitForSeconds( 0.5f );
                var stepData = gameMan.GetCurrentQuestStepData();
                if( stepData != null ) {
                    var evInfo = stepData.eventInfo;
                    if( evInfo != null ) {
                        EL_Singleton<SoundManager>.I.PlayVoice( Utils.MakeVoiceString( evInfo.cutInVoiceAssetName ), SoundManager.VOICE_PRIORITY.PLAYER, null );
                    }
                }
                // カットインエフェクト生成
                if( bundleMng.ResourceHolderList != null && bundleMng.ResourceHolderList.ContainsKey( key ) ) {
                    cutInObj = bundleMng.SearchAndInstantiateFromResourceHolder( key );
                }
                break;
            default:
                break;
            }
        }

        // For any event type not listed, or when the asset is missing, OnEnd runs immediately so
        // the caller's flags are cleared and time-scale updates come back on.
        if( cutInObj == null ) {
            if( OnEnd != null ) {
                OnEnd();
            }
            yield break;
        }

        // If DeckManager is valid and has an ex-awake supporter, an OverrideRenderQueue with queue
        // 3006 is applied recursively to the whole cut-in hierarchy.
        if( DeckManager.IsValid() == true ) {
            // 覚醒ユニットがいたらオーバーレイ有効化
            ExAwakeSupporter wkExAwakeSpt = DeckManager.I.GetExAwakeSupporter();
            if( wkExAwakeSpt != null ) {
                OverrideRenderQueue overrideRenderQueue = cutInObj.AddComponent<OverrideRenderQueue>();
                overrideRenderQueue.RenderQueue = 3006;
                overrideRenderQueue.IsRecursive = true;
            }
        }

        //BGMのDuckingキック
        cutInObj.AddComponent<VoteResultEffAudioCtrl>();

        AnimationBundleController animBundleCtrl = null;
        // As in the data-asset path, the first Animator found, including inactive ones, drives
        // playback. The completion of its Play call is the only place OnEnd is called here.
        Animator[] animatorList = cutInObj.GetComponentsInChildren<Animator>(true);
        if( animatorList != null && animatorList.Length > 0 ) {
            Animator animator = animatorList[0];
            // controllerにAnimation再生をさせる
            animBundleCtrl = animator.gameObject.AddComponent<AnimationBundleController>();
            // Slash_Set/Base_1にはvoteに必要なコンポーネントは無いはずので削除
            if( animator.gameObject != cutInObj ) {
                // When the animator sits on a child, any VoteResultEffAudioCtrl on that child is
                // destroyed. The root keeps the one added just above.
                VoteResultEffAudioCtrl vre = animator.gameObject.GetComponent<VoteResultEffAudioCtrl>();
                if( vre != null ) {
                    Destroy( vre );
                }
            }
            Utils.AttachNotifyObject( animator.gameObject, gameObject );
            animBundleCtrl.gameObject.SetActive(true);
            animBundleCtrl.Play( OnEnd );
        }
    }

    // カットイン演出用エフェクトを定義
    private string GetCutInEffectAssetName() {
        // Returns an empty string when there is no quest data or no asset name. Each event builds
        // the path differently: NewSuzaku through MakeSingleQteEffectString, endless battles
        // through MakeEffectActPath, TurnStartAction through MakeEffectActString, and other events
        // with a "spt_" prefix. Example: a default-event asset name "abc" gives "spt_abc".
        string result = string.Empty;

        var data = gameMan.GetCurrentQuestData();
        if( data != null ) {
            var eventType = (QuestData.AdditionalEventType)data.additionalEventType;
            switch( eventType ) {
                // 新・朱雀イベント
            case QuestData.AdditionalEventType.NewSuzaku:
                var step = gameMan.GetCurrentQuestStepData();
                if( step != null && step.eventInfo != null ) {
                    var evInfo = step.eventInfo;
                    if( !string.IsNullOrEmpty( evInfo.cutInAssetName ) ) {
                        result = Utils.MakeSingleQteEffectString( evInfo.cutInAssetName );
                    }
                }
                break;
                // 無尽の戦場のキル数入
            case QuestData.AdditionalEventType.EndlessBattle:
            case QuestData.AdditionalEventType.EndlessBattleWithOrb:
                var EndlessBattleData = gameMan.GetEndlessBattleData();
                if( EndlessBattleData != null && string.IsNullOrEmpty( EndlessBattleData.cutinAssetName ) == false ) {
                    result = EL_Singleton<BattleBundleManager>.I.MakeEffectActPath( EndlessBattleData.cutinAssetName );
                }
                break;
                // ターン開始アクションイベント
            case QuestData.AdditionalEventType.TurnStartAction:
                var stepData = gameMan.GetCurrentQuestStepData();
                if( stepData != null && stepData.eventInfo != null ) {
                    var evInfo = stepData.eventInfo;
                    if( !string.IsNullOrEmpty( evInfo.cutInAssetName ) ) {
                        result = Utils.MakeEffectActString( evInfo.cutInAssetName );
                    }
                }
                break;
            default:
                // 思い付く限りの一致する条件が無かったら、固有のカットイン演出用エフェクトがあるかどうか
                var stepInfo = GameManager.I.GetCurrentQuestStepData();
                if( stepInfo != null && stepInfo.eventInfo != null ) {
                    var evInfo = stepInfo.eventInfo;
                    if( !string.IsNullOrEmpty( evInfo.cutInAssetName ) ) {
                        result = "spt_" + evInfo.cutInAssetName;
                    }
                }
                break;
            }
        }
        return result;
    }

    private bool CheckDeathAwakeInvoke() {
        // SetupDeathAwake reports whether death awake starts. If it does, the current state is
        // saved and the state becomes DeathAwake. The callback reads ret when it runs. When ret is
        // true, it sets up legend mode and then returns to state_backup.
        bool ret = false;
        var deckMgr = DeckManager.GetInstance();
        ret = deckMgr.SetupDeathAwake( () => {
            if( ret ) {
                deckMgr.SetupLegendMode( () => {
                    SetState( state_backup);
                } );
            }
        } );

        if( ret ) {
            state_backup = state;
            SetState( State.DeathAwake );
        }
        return ret;
    }


    public void CheckAtkUpFinishMoraleEnhanceBuff()
    {
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        // Morale enhancement is updated only when the deck has at least one enemy kill recorded.
        if( deckMgr.GetEnemyKillCount() != 0 ) {
            deckMgr.UpdateMoraleEnhance();
        }
    }

    // 敵を倒したときの行動覚醒スキルの効果処理
    private void ExecuteActionAwakeSkillOnKillEnemy( bool isFinishBattle = false ) {
        // The current state is saved before the deck runs the skills. The deck callback restores
        // it with RecoverBackupState and then finishes the battle when isFinishBattle is true.
        state_backup = state;
        if( DeckManager.IsValid() ) {
            EL_Singleton<DeckManager>. GetInstance().ExecuteActionAwakeSkillOnKillEnemy( () =>
            {
                RecoverBackupState();
                if( isFinishBattle == true ) {
                    FinishBattle();
                }
            } );
        }
        SetState( State.ProcessActionAwakeSkill );
    }

    // 敵を倒したときの行動覚醒スキルの効果処理が必要かどうか
    private bool IsNeedExecuteActionAwakeSkillOnKillEnemy() {
        // Returns false without a deck, or when the NPC manager has valid list data and is in
        // event mode. Otherwise the deck decides.
        if( DeckManager.IsValid() == false ) {
            return false;
        }
        NpcManager npcMng = NpcManager.GetInstance();
        if( npcMng != null && npcMng.ValideNpcListData() == true && npcMng.IsEventMode() == true ) {
            return false;
        }
        return DeckManager.I.IsNeedExecuteActionAwakeSkillOnKillEnemy();
    }

    // 指定されたイベントが現在のイベントか
    private bool IsEventType( QuestData.AdditionalEventType eventType )
    {
        // Returns false when there is no QuestManager instead of passing the check on.
        QuestManager questMng = QuestManager.GetInstance();
        if ( questMng == null )
        {
            return false;
        }

        return questMng.IsEventType( eventType );
    }

    // 指定されたタイミングでカットインエフェクトを再生可能か
    private bool IsPlayCutInEffectDataAsset(CutInEffectData.CutInPlace cutInPlace)
    {
        // Returns true at most until the before-attack cut-in is marked played. It returns false
        // when there is no quest data, no cut-in data or no asset name, and when the stored int
        // cutInPlace differs from the place asked for.
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        if (questData == null)
        {
            return false;
        }

        if (questData.isAlreadyPlayedBeforeAttackCuttInEffect == true)
        {
            return false;
        }

        CutInEffectData cutInEffectData = gameMan.GetCutInEffectData();
        if (cutInEffectData == null ||
            string.IsNullOrEmpty(cutInEffectData.assetName))
        {
            return false;
        }

        return (cutInEffectData.cutInPlace == (int)cutInPlace);
    }

    public void UpdateBuffFearState()
    {
        // Does nothing when DeckManager is not valid.
        if( EL_Singleton<DeckManager>.IsValid() == true ) {
            EL_Singleton<DeckManager>.GetInstance().UpdateBuffFearState();
        }
    }

    // インタフェース

    // 現在処理用のレイドボス情報の参照を取得するメソッド
    public ArrayList GetRaidEnemy()
    {
        // Returns null at each missing link: step data, raid step, battle enemy data or enemy
        // list. Otherwise it returns the step's own ArrayList reference.
        var stepData = GameManager.I.GetCurrentQuestStepData();
        if( stepData == null ) {
            return null;
        }

        var stepKind = stepData.GetRaidQuestStep();
        if( stepKind == null || stepKind.battleEnemyData == null || stepKind.battleEnemyData.enemyDataList == null ) {
            return null;
        }

        return stepKind.battleEnemyData.enemyDataList;
    }
        
    private DefenseLineBattleController GetDefenseLineBattleController()
    {
        QuestManager questMng = QuestManager.GetInstance();
        // Returns null when no DefenseLineBattle controller object exists. GetComponent can still
        // return null if the object lacks the component.
        GameObject eventControllerObject =  questMng.GetEventControllerObject( QuestData.AdditionalEventType.DefenseLineBattle );
        if( eventControllerObject == null ) {
            return null;
        }

        return eventControllerObject.GetComponent<DefenseLineBattleController>();
    }

    // レイド敵レイヤーHPアニメーションのセットアップ
    private void SetupRaidEnemyLayerHpAnimation()
    {
        // Skipped when there is no raid UI. Each raid enemy's UI is looked up by its enemyIndex,
        // and the layer HP animation is set up only where that UI exists.
        if( m_raidUI == null ) {
            return;
        }

        var enemies = EnemyManager.I.GetRaidEnemys();
        foreach( var enemy in enemies ) {
            int idx = enemy.RaidEnemyCtrl.enemyIndex;
            var ui = (EnemyLayerHp)m_raidUI.GetEnemyUI(idx);
            if( ui != null ) {
                ui.SetupLayerHpAnim();
            }
        }
    }

    public List<PanelController.MultipleQuizStickInfo> GetMultipleQuizStickInfoList() {
        // Returns null unless multiple-quiz mode is on and a panel controller exists.
        if( m_IsMultipleQuiz == false ) {
            return null;
        }

        if( m_panelController == null ) {
            return null;
        }

        return m_panelController.GetMultipleQuizStickInfoList();
    }

    public void InitialzeMultipleQuiz( float attackRatio, int quizLimit ) {
        // Turns on multiple-quiz mode, stores the attack ratio and initialises both controllers
        // with the quiz limit. The UI is created only once, from a Resources prefab under battleUI
        // at local z -300, and later calls reuse it. The additional quiz list is then emptied.
        m_IsMultipleQuiz = true;
        m_MultipleAttackRatio = attackRatio;
        m_panelController.InitializeMultipleQuiz( quizLimit );
        m_quizController.InitializeMultipleQuiz();

        if( m_MultipleQuizUI == null ) {
            m_MultipleQuizUI = ((GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/MultipleQuizUI" ) )).GetComponent<MultipleQuizUI>();
            m_MultipleQuizUI.transform.parent = EL_Singleton<GameManager>.GetInstance().battleUI.transform;
            m_MultipleQuizUI.transform.localPosition = new Vector3( 0, 0, -300 );
            m_MultipleQuizUI.transform.localScale = Vector3.one;

            m_MultipleQuizUI.Init();
        }

        if( additionalCurrentQuizList != null ) {
            additionalCurrentQuizList.Clear();
        }
    }

    // send Message用関数
    public GameObject[] GetPanelObject() {
        // Returns the genre panel array itself, so callers share it with this manager.
        return m_genrePanelObj;
    }

    public bool IsMultipleQuizTarget( int baseIdx, int targetIdx ) {
        // Both quizzes must have appeared, share a real attribute (-1 never matches), have a base
        // type that qualifies, and carry no supporter or override data. Example: both appeared,
        // attr 3 and 3, base type 5, all IDs 0 gives true.
        QuizData baseQuiz = GetTargetQuizDataByIDx( baseIdx );
        QuizData targetQuiz = GetTargetQuizDataByIDx( targetIdx );

        if( baseQuiz == null || targetQuiz == null ) {
            return false;
        }

        // 出題済みであるか
        bool isAppeared = false;
        if( baseQuiz.state == QuizData.State.Appeared && targetQuiz.state == QuizData.State.Appeared ) {
            isAppeared = true;
        }

        // 属性が同じか
        bool isSameAttr = false;
        if( baseQuiz.attr != -1 && targetQuiz.attr != -1 && baseQuiz.attr == targetQuiz.attr ) {
            isSameAttr = true;
        }

        bool isTargetQuizType = false;
        // Only the base quiz type is checked. Types below 10, or exactly 12, qualify: 9 and 12
        // pass, while 10, 11 and 13 do not.
        if( baseQuiz.type < 10 || 12 == baseQuiz.type ) {
            isTargetQuizType = true;
        }

        bool isSmallAppealExcess = false;
        // Supporter, override info, ex-awake supporter and coop override must all be absent on
        // both quizzes. Any one present makes this false.
        if( baseQuiz.supporterId == 0 &&
             baseQuiz.quizOverrideInfoID == 0 &&
             baseQuiz.exAwakeSupporterId == 0 &&
             !baseQuiz.HasValidCoopOverrideQuizInfo() &&
             targetQuiz.supporterId == 0 &&
             targetQuiz.quizOverrideInfoID == 0 &&
             targetQuiz.exAwakeSupporterId == 0 &&
             !targetQuiz.HasValidCoopOverrideQuizInfo() ) {
            isSmallAppealExcess = true;
        }

        return isAppeared && isSameAttr && isTargetQuizType && isSmallAppealExcess;
    }

    public int GetQuizAttrByIdx( int idx ) {
        // An invalid index gives -1, the same value IsMultipleQuizTarget treats as having no
        // attribute.
        QuizData quizData = GetTargetQuizDataByIDx( idx );
        if( quizData == null ) {
            return -1;
        }
        return quizData.attr;
    }

    private QuizData GetTargetQuizDataByIDx( int idx ) {
        // Returns null for a missing or empty list, or for an index outside 0 to Length-1.
        // Example: with Length 4, an index of 4 returns null.
        if( quizInfoList == null || quizInfoList.Length <= 0 ) {
            return null;
        }

        if( idx < 0 || idx >= quizInfoList.Length ) {
            return null;
        }

        return quizInfoList[idx].data;

    }

    public bool HasPanelBoost() {
        if( quizInfoList == null || quizInfoList.Length <= 0 ) {
            return false;
        }

        // Returns true at the first entry that is both new and boost-attributed.
        for( int i = 0; i < quizInfoList.Length; ++i ) {
            QuizInfo info = quizInfoList[i];
            if( info.isNew == true && info.data.isBoostAttr == true ) {
                return true;
            }
        }
        return false;
    }

    public PanelController.MultipleQuizStickInfo GetMultipleQuizStickInfo( int panelIdx ) {
        // Returns null without a panel controller.
        if( m_panelController == null ) {
            return null;
        }

        return m_panelController.GetMultipleQuizStickInfo( panelIdx );
    }

    // 次のクイズ選択隊に切り替わる際に、クイズスタックから重複カードを削除する
    public void ClearAdditionalCurrentQuizList() {
        // Removes each additional quiz from quizStack. The additional list itself is not emptied
        // here; InitialzeMultipleQuiz clears it.
        if( additionalCurrentQuizList != null ) {
            for( int i = 0 ; i < additionalCurrentQuizList.Count ; i++) {
                quizStack.Remove( additionalCurrentQuizList[i] );
            }
        }
    }

    /// <summary>
    /// 魔法陣のアニメーションを再生する。
    /// 属性付与フィーバーで属性を変更した時にも利用されている。
    /// </summary>
    public void PlayMagicAnimation() {
        // Finds the "Magic" child of AnswerWindow and plays the clip that GetMagicCircleAnimName
        // picks for the current quiz's attribute.
        Animation magicAnim = AnswerWindow.transform.FindChild( "Magic" ).GetComponent<Animation>();
        magicAnim.Play( GetMagicCircleAnimName( currentQuiz.attr ) );
    }

    public List<int> GetMultipleQuizSelectPriorityIndexList( int basePanelIndex, bool withoutBasePanelIndex ) {
        // Returns null without a quiz controller.
        if( m_quizController == null ) {
            return null;
        }

        return m_quizController.GetMultipleQuizSelectPriorityIndexList( basePanelIndex, withoutBasePanelIndex );
    }

    public List<QuizData> GetMultipleQuizAllQuizData() {
        // Builds a new list on each call: the current quiz first, then the additional quizzes in
        // order. Example: two additional quizzes give three entries. currentQuiz is added without
        // a null check.
        List<QuizData> ret = new List<QuizData>();
        ret.Add( currentQuiz);
        if( additionalCurrentQuizList != null ) {
            for( int i = 0; i < additionalCurrentQuizList.Count; i++ ) {
                ret.Add( additionalCurrentQuizList[i] );
            }
        }
        return ret;

    }
}
