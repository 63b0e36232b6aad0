/*
 * Runs the two-player co-op side of the quiz battle: it rotates who picks the genre, auto-picks
 * when the picker's timer runs out, queues attacks, skills and continue commands from the other
 * member, and polls whether everyone has answered or attacked. It also merges enemy HP, turn and
 * death data received from the other player into the local enemies, and moves between the die-sync
 * wait and die-sync states. Other parts handle self or party wipe-out and resurrection effects,
 * fix up the co-op UI for the current state, and fetch more quizzes, where only the host sends the
 * request. Open dialogs are force-closed when one of these conditions ends the state they
 * interrupted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ==================================================================
/*! クイズのステート管理クラス.
*/
//	アニメーションの監理 と エフェクト連動アニメの監理
// ==================================================================
public partial class QuizManager : EL_Singleton<QuizManager>
{
    //==============================================
    // 協力プレイメンバーのスキル待ちに入った際の系
    //==============================================
    
    IEnumerator ResurrectionFromMemberCorrectRoutine()
    {
        // Holds the resurrection effect until the camera move toward the quiz state has had its
        // full duration.
        yield return new WaitForSeconds( PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION );
        
        // プレイヤー演出開始
        List<Card> cardList = DeckManager.GetInstance().GetCardList();
        // Each card that has a param gets its own raise effect parented to it and a heal flash.
        // Slots with a null param are skipped.
        foreach( Card c in cardList )
        {
            if( c.param == null ) continue;
            
            GameObject ef = GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise" ) ) as GameObject;
            ef.transform.parent = c.transform;
            // z of -1 puts the effect just in front of the card in its local space. Scale and
            // rotation are copied so the effect follows the card.
            ef.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f );
            ef.transform.localScale = Vector3.one;
            ef.transform.rotation = c.transform.rotation;
            
            c.PlayHealFlash();
        }
        
        SoundManager.GetInstance().PlaySE( SoundManager.SE.Recovery );
        
        // The flag is set before the continue voice plays, so the usual turn-start voice is
        // skipped and does not overlap it.
        m_isSkipTurnStartVoice = true;
        PlaySpeakCardVoice( CardVoiceConsts.Kind.CONTINUE );
        
        yield return new WaitForSeconds(0.5f);
        
        // The deck is only recovered after the effects and sound have had 0.5 s to start, so the
        // visuals come before the state change.
        ResurrectionFromMemberCorrect();
    }
    
    /// <summary>
    /// Applies a resurrection caused by the other member's continue. The deck is recovered and
    /// resurrected, the resurrection is marked complete, and the co-op manager is told so its
    /// correct-answer resurrect count can advance.
    /// </summary>
    void ResurrectionFromMemberCorrect()
    {
        DeckManager.GetInstance().SetRaidRecoverAndResurrectionByOtherContinue();
        DeckManager.GetInstance().OnCompleteResurrectionAll();
        
        Coop2PManager.GetInstance().CorrectCountResurrect();
    }
    
    //==============================================
    // 協力プレイ用関数
    //==============================================
    
    // 指定ターンNo.のプレイヤーデータを取得
    Coop2PMemberData GetGenreSelecterData_Coop2P( int turnNo )
    {
        // Linear search by turn number. The first member with that turn wins, and null is returned
        // when none matches. Callers such as CheckSelectorMyself_Coop2P rely on that null.
        foreach( Coop2PMemberData data in m_memberDataList )
        {
            if( data.turn == turnNo )
            {
                return data;
            }
        }
        return null;
    }
    
    // ジャンル選択者をホスト順に次のプレイヤーに変更する
    void NextGenreSelecter_Coop2P()
    {
        // Finds the current picker's slot by turn, then scans the members after it in list order,
        // wrapping to 0. The first eligible member becomes GenreSelector. The local player is
        // eligible if not dead. Others must also not be logged out. If nobody qualifies,
        // GenreSelector is left unchanged.
        for( int i=0; i<m_memberDataList.Count; i++ )
        {
            if( m_memberDataList[i].turn == Coop2PManager.GetInstance().GenreSelector )
            {
                // Example with turns [1,2,3] and picker 1 (i=0): if j=1 is logged out it is
                // skipped, and if j=2 is alive the picker becomes 3. With one member, j starts at
                // 1, wraps to 0 and stops.
                for( int j=i+1; j!=i; j++ )
                {
                    // The wrap happens inside the body, so when i is the last index, j starts past
                    // the end and resets to 0. The j==i check stops a full lap from running again.
                    if( j >= m_memberDataList.Count )
                    {
                        j = 0;
                        if( j == i ) break;
                    }
                    bool enableContinue = true;
                    if( m_memberDataList[j].syncData.isDied )
                    {
                        enableContinue = false;
                    }
                    
                    if( m_memberDataList[j].memberID == Coop2PManager.GetInstance().MyID )
                    {
                        if( enableContinue )
                        {
                            Coop2PManager.GetInstance().GenreSelector = m_memberDataList[j].turn;
                            break;
                        }
                    } else
                    {
                        // Logged-out state is only checked for other members. The local player's
                        // slot is judged by the death flag alone.
                        if( m_memberDataList[j].syncData.isLogOut )
                        {
                            continue;
                        } else
                        {
                            if( enableContinue )
                            {
                                Coop2PManager.GetInstance().GenreSelector = m_memberDataList[j].turn;
                                break;
                            }
                        }
                    }
                }
                // The outer loop ends after the first slot matching the picker, whether or not a
                // new picker was found.
                break;
            }
        }
    }
    
    // ジャンル選択タイマーを更新
    public bool UpdateGenreSelectTimer_Coop2P()
    {
        // シングルプレイの場合
        if( Coop2PManager.GetInstance().IsSinglePlay )
        {
            // With no partner there is no picker timer. It is hidden and never forces a choice.
            m_coop2PUI.SetActiveGenreSelectTimer( false );
            return false;
        }
        
        // 選択者でない場合はタイマーの更新を行わない
        if( CheckSelectorMyself_Coop2P() && m_coop2PTurnList.IsHideGenreSelectorLabel() )
        {
            // The countdown only runs on the picker's own client, once the picker label is hidden.
            // Other clients wait for the picker's choice instead.
            effectTime -= Time.deltaTime;
            // The countdown is only drawn in its last 6 seconds. For example, 6.02 minus a 0.033
            // frame gives 5.987, which shows the timer.
            if( effectTime < 6.0f )
            {
                if( effectTime <= 0 )
                {
                    // When time runs out, the genre returned by GetMostPowerGenreId is chosen
                    // automatically. True tells CheckForceCloseDialog to close any open dialog.
                    DecideGenre( GetMostPowerGenreId() );
                    return true;
                }
                m_coop2PUI.UpdateGenreSelectTimer( effectTime );
            }
        }
        return false;
    }
    
    // 自分がジャンル選択者かを確認
    public bool CheckSelectorMyself_Coop2P()
    {
        // Returns false when no member holds the current picker turn or the socket is missing.
        // Otherwise it compares the picker's member ID with the socket's own ID.
        if( GetGenreSelecterData_Coop2P( Coop2PManager.GetInstance().GenreSelector ) == null || m_coop2PWebSocket == null )
        {
            return false;
        }
        return ( GetGenreSelecterData_Coop2P( Coop2PManager.GetInstance().GenreSelector ).memberID == m_coop2PWebSocket.GetMyID() );
    }
    
    //==============================================
    // プレイエリア系
    //==============================================
    
    // 協力プレイ用スキルコールバックの登録
    void SetupSpSkillDamageCallback_Coop2P()
    {
        // Only the first entry's type chooses which skill data goes with the whole damage list: 4
        // sends the percent-damage skill and 5 sends the meteor skill. Any other type sends
        // nothing.
        EnemyManager.GetInstance().SetSSDamageCoop2PAction( (List<Coop2PAttackData> damages) => {
            if( damages[0].type == 4 )
            {
                m_coop2PWebSocket.SendSkillAttack( m_percentDamageSkillData, damages );
            } else if( damages[0].type == 5 )
            {
                m_coop2PWebSocket.SendSkillAttack( m_meteorSkillData, damages );
            }
        } );
    }
    
    // パーティアタック情報のEnqueue
    public void EnqueuePartyAttack( Coop2PBattleQueue.CommandDataAttack _tempAtkData )
    {
        // With no battle queue, the attack is dropped without error.
        if( m_coop2PQue == null )
        {
            return;
        }
        m_coop2PQue.EnquePartyAttack( _tempAtkData );
    }
    
    // 「続ける」操作のEnqueue
    public void EnqueueContinue()
    {
        Coop2PBattleQueue.CommandData cmdData = new Coop2PBattleQueue.CommandData();
        // The continue command is queued with type 6. CheckForceCloseDialog later looks for it
        // with HasContinueCommand to close dialogs.
        cmdData.type = 6;
        
        m_coop2PQue.EnqueAsync( cmdData );
    }
    
    // パーティースキル情報のEnqueue
    public void EnqueueMemberSkill( long fromID, Coop2PSkillDataBase skillData )
    {
        // Skill and panel data from another member are dropped when the skill manager does not
        // exist.
        if( m_coop2PSkillManager == null )
        {
            return;
        }
        m_coop2PSkillManager.Enqueue( fromID, skillData );
    }
    
    // パネルチェンジスキルのデータを登録
    public void SetPanelChangeData( long fromID, Coop2PPanelChangeData panelData )
    {
        if( m_coop2PSkillManager == null )
        {
            return;
        }
        m_coop2PSkillManager.EnqueuePanelChangeData( fromID, panelData );
    }
    
    /// <summary>
    /// Overload for special panel data. It follows the same null rule and sends the data to the
    /// same queue.
    /// </summary>
    public void SetPanelChangeData( long fromID, Coop2PSkillSpecialPanelData spPanelData )
    {
        if( m_coop2PSkillManager == null )
        {
            return;
        }
        m_coop2PSkillManager.EnqueuePanelChangeData( fromID, spPanelData );
    }
    
    // 終了状態でプレイヤーのHP状態を送信
    public void SetupBattleFinishUserInfo_Coop2P()
    {
        Coop2PMemberData pd = Coop2PManager.GetInstance().GetMyMemberData();
        bool isDead = DeckManager.GetInstance().IsGameOver();
        // The synced death flag is compared with the deck's own game-over result, and only a
        // mismatch triggers SetupDeadState. The HP sync below runs either way.
        if( pd.syncData.isDied != isDead )
        {
            // データが不一致＝クイズが進行中だった場合は死亡に変更する
            Coop2PManager.GetInstance().SetupDeadState();
        }
        
        // HP・状態同期
        SyncMyInfo_Coop2P();
    }
    
    #region ポーリング処理
    
    // 答えの送信を全メンバーが完了しているかのポーリング
    private int pollingMemberAnswer_Coop2P()
    {
        // 自分しか接続していない場合は中断
        if( Coop2PManager.GetInstance().IsSinglePlay )
        {
            // 自分の答は送信しているので1を返す
            return 1;
        }
        
        // Returns -1, meaning keep waiting, while any member who is still logged in, alive and not
        // finishing the battle has answerNo -1. Otherwise returns 1.
        foreach( Coop2PMemberData data in m_memberDataList )
        {
            if( !data.syncData.isLogOut && !data.syncData.isDied && data.answerData.answerNo == -1 && data.syncData.state != Coop2PManager.State.SyncFinishBattle )
            {
                return -1;
            }
        }
        return 1;
    }
    
    // 出題者のクイズ結果送信チェック
    private int pollingHostAttack_Coop2P()
    {
        // 自分しか接続していない場合は中断
        if( Coop2PManager.GetInstance().IsSinglePlay )
        {
            return 1;
        }
        
        // Only the other member's data is checked. A null entry, a dead or logged-out member, or
        // attack data that is already present all count as done.
        Coop2PMemberData hostData = Coop2PManager.GetInstance().GetFriendMemberData();
        if( hostData != null && !hostData.syncData.isDied && ( !hostData.syncData.isLogOut ) && hostData.memberAtkData == null )
        {
            return -1;
        }
        return 1;
    }
    
    // メンバーのクイズ結果送信チェック
    private int pollingMemberAttack_Coop2P()
    {
        if( Coop2PManager.GetInstance().IsSinglePlay )
        {
            return 1;
        }
        
        // Same rule as the answer poll, but waits for each active member's attack data instead of
        // an answer.
        foreach( Coop2PMemberData data in m_memberDataList )
        {
            if( !data.syncData.isLogOut && !data.syncData.isDied && ( data.memberAtkData == null ) && ( data.syncData.state != Coop2PManager.State.SyncFinishBattle ) )
            {
                return -1;
            }
        }
        return 1;
    }
    
    // ジャンル確認送信チェック
    private int pollingGenreSelect_Coop2P()
    {
        // Passes through the selected genre number. Callers treat -1 as not chosen yet and any
        // other value as chosen.
        return Coop2PManager.GetInstance().SelectedGenreNo;
    }
    
    #endregion
    
    #region 攻撃データ処理
    
    // ターン終了時の敵情報の同期
    // いずれかのプレイヤーから情報を受信した際に実行される
    // (True:同期完了 / False:データが存在しない)
    bool SyncTurnEndData()
    {
        Coop2PManager manager = Coop2PManager.GetInstance();
        if( manager.IsSinglePlay )
        {
            return true;
        }
        
        // The three arrays are parallel and indexed by enemy slot. A null in any of them means
        // nothing has been received yet, and false is returned.
        int[] hpArray = Coop2PManager.GetInstance().syncEnemyCurrentHp;
        int[] idArray = Coop2PManager.GetInstance().syncEnemyCurrentID;
        int[] turnArray = Coop2PManager.GetInstance().syncEnemyCurrentTurn;
        
        if( hpArray == null || idArray == null || turnArray == null )
        {
            return false;
        }
        Enemy[] enemys = EnemyManager.GetInstance().enemys;
        // Entries beyond the local enemy array are skipped. Slots that are null or have no param
        // are ignored.
        for( int i=0; i<hpArray.Length; i++ )
        {
            if( enemys.Length <= i )
            {
                continue;
            }
            Enemy enemy = enemys[i];
            if( enemy != null && enemy.param != null )
            {
                if( enemy.param.id == idArray[i] )
                {
                    if( enemy.HasPassiveSkill( EnemyPassiveManager.PassiveType.Division ) )
                    {
                        // 分身マンモスは、massイベントで同期するのでここでは受け取らない
                    }
                    else if( enemy.param.currentHp > hpArray[i] )
                    {
                        // HP is only ever lowered, so the lower of the local and received values
                        // wins. Local 500 with received 320 becomes 320, and received 600 leaves
                        // 500.
                        enemy.param.currentHp = hpArray[i];
                    }
                    // Attack turn only moves forward. When it does, the turn sprite is refreshed
                    // to show the new count.
                    if( enemy.param.currentTurn < turnArray[i] )
                    {
                        enemy.param.currentTurn = turnArray[i];
                        enemy.RefreshAttackTurnSpr();
                    }
                } else
                {
                    // The IDs differ when the local slot holds a different enemy. If the received
                    // ID is this enemy's revival ID, its HP is zeroed, and others are left alone.
                    if( enemy.HasPassiveSkill( EnemyPassiveManager.PassiveType.Division ) )
                    {
                        // 分身マンモスは、massイベントで同期するのでここでは受け取らない
                        continue;
                    }
                    else if( enemy.param.revivalEnemyId == idArray[i] )
                    {
                        // 再生能力
                        enemy.param.currentHp = 0;
                    }
                }
            }
        }
        return true;
    }
    
    // 通知を受け取ったかどうか
    public void OnRecvCoop2PDieSyncWait()
    {
        // Ignores the notice when this class has already entered either die-sync state. Otherwise
        // it sets a flag in the die-sync cache for later handling.
        if( state == State.Coop2PEnemyDieSyncWait
           || state == State.Coop2PEnemyDieSync )
        {
            // すでにこのクラスでDieSyncWaitState設定済みの場合は、return
            return;
        }
        
        m_Coop2PDieSyncCache.isDieSyncReq = true;
    }
    
    // 死亡チェック待ち系
    void Update_Coop2PEnemyDieSyncWait()
    {
        // コマンドのチェックを行う
        CheckCoop2PAsyncCommand( true );
        
        // Solo play has nothing to wait for, so it goes straight to die-sync. prevState is kept so
        // the state can be restored after the sync.
        if( Coop2PManager.I.IsSinglePlay )
        {
            // 自分が一人でプレイしている場合
            // 即時destroyが呼ばれ消滅するので同期する暇もなく消えてしまう
            // 同期処理はしなくて問題ないが、ステートがずれてしまうためここで
            // 代理の同期処理を実行しステートを移し替えておく
            m_Coop2PDieSyncCache.prevState = prevState;
            SetState( State.Coop2PEnemyDieSync );
            return;
        }
        
        // Waits until the party attack effects have finished and no enemy still has pending damage
        // counts. Only then are enemy HP values final.
        if( !m_coop2PAtkEffectCtrl.IsAttackFinished() )
        {
            return;
        }
        
        // Returning here keeps the client in the wait state, and the next frame checks again.
        if( EnemyManager.GetInstance().IsExistDamageCount() )
        {
            // 敵の画像がまだ攻撃中（カウントイベント未実行含む）
            return;
        }
        
        // ここに来たら、敵は全ての描画完了
        if( Coop2PManager.I.IsHost() )
        {
            // ホストがここに来たら
            if( Coop2PManager.I.GetOtherMemberQuizState() == State.Coop2PEnemyDieSync )
            {
                // 相手が既に同期に来ていたら情報を送信して自分から同期状態へ移行
                Coop2PManager.I.SendEnemyInfo( EnemyManager.I.enemys );
                
                // The host sends its enemy list first and only then enters die-sync. It does this
                // only once the member is already waiting there, so the member has data to read.
                m_Coop2PDieSyncCache.prevState = prevState;
                SetState( State.Coop2PEnemyDieSync );
            }
            else
            {
                // そうでない場合はそのままContinueを待っていればMemberも
                // その内送信を終えてここに来るはずなのでここでは何もしない
            }
        }
        else
        {
            // メンバーがここに来たら
            // とりあえず自分が準備完了したことは通知しているので
            // 自分から同期状態に移行して、同期状態が帰ってくるのは待つ
            m_Coop2PDieSyncCache.prevState = prevState;
            // The member enters die-sync at once. SyncEnemyInfo then keeps returning false until
            // the host's data arrives.
            SetState( State.Coop2PEnemyDieSync );
        }
    }
    
    // 死亡チェック開始系
    void Update_Coop2PEnemyDieSync()
    {
        // Nothing is applied until SyncEnemyInfo reports data. While it returns false, the state
        // stays here every frame.
        if( !SyncEnemyInfo() )
        {
            // 同期待ち
            return;
        }

        // Every enemy's gauge is refreshed. Enemies waiting to die with HP above 0 are set back to
        // idle. Enemies at 0 HP that are not already dead or disabled get OnDie.
        foreach( Enemy enemy in EnemyManager.I.enemys )
        {
        	if( enemy == null ) continue;
        	enemy.UpdateHPGaugeFromQuizManager();	// HPゲージを更新
        	if( enemy.param == null ) continue;
            if( enemy.IsCoop2PDieWait() && enemy.param.currentHp > 0 )
            {
                enemy.SetIdle();
            }
            else if( enemy.param.currentHp <= 0 )
            {
                if( enemy.IsDeadOrDisable() )
                {
                    continue;
                }
                enemy.OnDie();
            }
        }
        // Returns to the state saved when die-sync was entered.
        SetState( m_Coop2PDieSyncCache.prevState );
    }
    
    // 死亡した敵情報の同期
    // (True:同期完了 / False:データが存在しない)
    bool SyncEnemyInfo()
    {
        Coop2PManager manager = Coop2PManager.I;
        if( manager.IsSinglePlay )
        {
            return true;
        }
        // The host's values were written when it sent them, so reading them back would overwrite
        // the host's own result.
        if( manager.IsHost() )
        {
            // ホストの場合は送信時に代入しているので
            // 受信して上書きをしてはならない
            return true;
        }
        
        if( manager.deadEnemyCurrentID == null || manager.deadEnemyCurrentHp == null )
        {
            return false;
        }
        int[] hpArray = Coop2PManager.GetInstance().deadEnemyCurrentHp;
        int[] idArray = Coop2PManager.GetInstance().deadEnemyCurrentID;
        Enemy[] enemys = EnemyManager.GetInstance().enemys;
        // Unlike the turn-end sync, a matching enemy's HP is replaced outright, so it can go up as
        // well as down.
        for( int i=0; i<hpArray.Length; i++ )
        {
            if( enemys.Length <= i )
            {
                continue;
            }
            Enemy enemy = enemys[i];
            if( enemy != null && enemy.param != null )
            {
                if( enemy.param.id == idArray[i] )
                {
                    enemy.param.currentHp = hpArray[i];
                } else
                {
                    if( enemy.HasPassiveSkill( EnemyPassiveManager.PassiveType.Division ) )
                    {
                        // 分身マンモスは、死亡時マスのイベントで同期するのでスキップ
                        continue;
                    }
                    else if( enemy.param.revivalEnemyId == idArray[i] )
                    {
                        // 再生能力
                        enemy.param.currentHp = 0;
                    }
                }
            }
        }
        // The received arrays are cleared after use. The next die-sync therefore waits for fresh
        // host data instead of reusing these values.
        ResetSyncEnemyDeadData();
        return true;
    }
    
    // ターン終了時の敵攻撃情報のリセット
    void ResetSyncTurnEndData()
    {
        // Nulling these arrays makes SyncTurnEndData return false until new turn-end data arrives.
        EL_Singleton<Coop2PManager>.GetInstance().syncEnemyCurrentHp = null;
        EL_Singleton<Coop2PManager>.GetInstance().syncEnemyCurrentID = null;
        EL_Singleton<Coop2PManager>.GetInstance().syncEnemyCurrentTurn = null;
    }
    
    // 死亡した敵情報のリセット
    void ResetSyncEnemyDeadData()
    {
        EL_Singleton<Coop2PManager>.GetInstance().deadEnemyCurrentHp = null;
        EL_Singleton<Coop2PManager>.GetInstance().deadEnemyCurrentID = null;
    }
    
    // 全てのEnemyを死亡状態にする
    // Enemy内部で死亡状態になる際、自動で表示アニメーション/エフェクトの再生が実行される
    void ForceDeleteAllEnemies_Coop2P()
    {
        // Only HP is zeroed here. Null slots and enemies without a param are skipped.
        Enemy[] enemys = EnemyManager.GetInstance().enemys;
        foreach( Enemy e in enemys )
        {
            if( e != null && e.param != null )
            {
                e.param.currentHp = 0;
            }
        }
    }
    
    #endregion
    
    // ゲームオーバーチェック
    bool CheckGameOver_Coop2P( State backupState )
    {
        // Once the game-over screen is initialized, this check always returns false so it cannot
        // trigger twice.
        if( GameOverManager.GetInstance() != null && GameOverManager.GetInstance().isInitialized ) return false;
        
        if( DeckManager.GetInstance().IsGameOver() )
        {
            // The local player is marked dead only the first time. isFirstDead lets the
            // recovery-wait effect play just once.
            bool isFirstDead = false;
            Coop2PMemberData pd = Coop2PManager.GetInstance().GetMyMemberData();
            if( !pd.syncData.isDied )
            {
                Coop2PManager.GetInstance().SetupDeadState();
                isFirstDead = true;
            }
            
            // When the whole party is down but a resurrection is pending from either player, game
            // over is held off and false is returned.
            if( Coop2PManager.GetInstance().IsGameOver() )
            {
                // 全員死亡
            	if( Coop2PManager.GetInstance().ResurrectMe || Coop2PManager.GetInstance().ResurrectMember )
            	{
            		return false;
            	}
                // ゲームオーバー
                m_coop2PGameOverBackState = backupState;
                // The state is saved for the game-over flow. Clearing m_isUpdateAfterState skips
                // the after-state update this frame. True is returned only from this branch.
                ChangeGameOver_Coop2P();
                m_isUpdateAfterState = false;
                return true;
            } else {
                // 自分のみ死亡
                if( isFirstDead )
                {
                   // Started by name, so this method must stay public and keep its name.
                   StartCoroutine( "PlayRecoveryWaitEffectRoutine" );
                }
            }

        }
        return false;
    }
    
    /// <summary>
    /// Non-null m_recoveryWaitObj means this effect is still playing. GameOverEffectRoutine and
    /// UpdateCoop2PUI both wait on that before showing their own UI.
    /// </summary>
    public IEnumerator PlayRecoveryWaitEffectRoutine()
    {
        m_recoveryWaitObj = GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/RecoveryWait" ) ) as GameObject;
        m_recoveryWaitObj.transform.parent = transform.parent;
        m_recoveryWaitObj.transform.localPosition = new Vector3( 0.0f, 100.0f, -200.0f );
        
        // If there is no Animation component the loop is skipped. The 0.6 s hold then still runs
        // before the effect is destroyed.
        Animation anim = m_recoveryWaitObj.GetComponentInChildren<Animation>();
        
        while( anim != null && anim.isPlaying ) yield return 0;
        yield return new WaitForSeconds( 0.6f );
        
        // The object may already be gone, so Destroy runs only when it exists. The field is
        // cleared either way to signal the end of the effect.
        if( m_recoveryWaitObj != null )
        {
            GameObject.Destroy( m_recoveryWaitObj );
        }
        m_recoveryWaitObj = null;
    }
    
    IEnumerator GameOverEffectRoutine()
    {
        // The game-over effect is created inactive and only shown after the recovery-wait effect
        // has cleared, so the two never overlap.
        GameObject gameOver = GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/GameOver" ) ) as GameObject;
        gameOver.transform.parent = transform.parent;
        gameOver.SetActive( false );

        // 自分がやられた演出が終わるまで待つ
        while( m_recoveryWaitObj != null ) yield return 0;
        
        // In co-op it is placed at z -50, in front of the co-op UI. Otherwise it sits at the local
        // origin.
        gameOver.SetActive( true );
        if( GameManager.GetInstance().IsCoop2P() )
        {
            gameOver.transform.localPosition = new Vector3( 0.0f, 0.0f, -50.0f );
        } else {
            gameOver.transform.localPosition = Vector3.zero;
        }
    }
    
    // 協力時の状態補正を行う
    void UpdateCoop2PUI()
    {
        // No UI changes while resuming.
        if( Coop2PManager.GetInstance().IsResume )
        {
            return;
        }
        
        // シングルプレイの場合
        if( Coop2PManager.GetInstance().IsSinglePlay )
        {
            SetActiveCoop2PUIAll( false );
            return;
        }
        
        // The local player is down, so timers, member wait and dialogs are hidden. The
        // resurrection-wait label is shown only in the listed states, only while a partner is
        // still alive, and only once the recovery effect has ended.
        if( DeckManager.GetInstance().IsGameOver() )
        {
            m_coop2PUI.SetActiveGenreSelectTimer( false );
            m_coop2PUI.ShowWaitMember( false );
            m_coop2PTurnList.ShowWaitDialog( false );
            m_coop2PTurnList.RecoverTimerSetEnable( false );
            
            if( !Coop2PManager.GetInstance().IsGameOver() )
            {
                // プレイヤーが全滅していない場合
                bool show = (
                    ( state == State.Coop2PWaitMemberAnswer ) ||
                    ( state == State.GenreSelect ) ||
                    ( state == State.Quiz ) ||
                    ( state == State.GenreMove ) ||
                    ( state == State.NextTurnEffect ) ||
                    ( state == State.Pre ) ||
                    ( state == State.EnemyInfoDialog )
                );
                show = show && ( m_recoveryWaitObj == null );
                
                m_coop2PTurnList.ShowWaitResurrection( show );
                m_coop2PTurnList.SetActiveWaitMemberAnswer( false );
            }
            else {
                m_coop2PTurnList.ShowWaitResurrection( false );
            }
        }
        else {
            // 全員プレイ可能
            m_coop2PTurnList.ShowWaitResurrection( false );
            
            // 答え表示
            bool isShowMemberAnswer = false;
            
            // The member-answer wait is shown only in that wait state. The end states below
            // override it to hidden.
            isShowMemberAnswer = ( state == State.Coop2PWaitMemberAnswer );
            
            m_coop2PTurnList.SetActiveWaitMemberAnswer( isShowMemberAnswer );
            
            if( state == State.Coop2PFinishWait
               || state == State.SpecialSkill
               || state == State.Win
               || state == State.Coop2PClear )
            {
                // 終了待機中
                m_coop2PUI.SetActiveGenreSelectTimer( false );
                m_coop2PTurnList.SetActiveWaitMemberAnswer( false );
                m_coop2PTurnList.ShowWaitDialog( false );
                m_coop2PTurnList.RecoverTimerSetEnable( false );
            }
            else if( state == State.GenreSelect )
            {
                // ジャンル選択終了待機中
                if( !CheckSelectorMyself_Coop2P() )
                {
                    // Only the non-picker gets the wait dialog during genre select. The picker
                    // sees the genre selection instead.
                    m_coop2PTurnList.ShowWaitDialog( true );
                }
            }
        }
        
        // uiの数値変更はカウントどっちが遅くてもアイコン下の数値は更新しといてあげる
        if( m_recoveryWaitObj == null ) m_coop2PTurnList.UpdateResurrectionCount();
    }
    
    /// <summary>
    /// Shows or hides every co-op wait element at once. With false it is the solo-play reset.
    /// </summary>
    private void SetActiveCoop2PUIAll( bool active )
    {
        m_coop2PTurnList.ShowWaitResurrection( active );
        m_coop2PUI.SetActiveGenreSelectTimer( active );
        m_coop2PUI.ShowWaitMember( active );
        m_coop2PTurnList.SetActiveWaitMemberAnswer( active );
        m_coop2PTurnList.ShowWaitDialog( active );
        m_coop2PTurnList.RecoverTimerSetEnable( active );
    }
    
    // 追加クイズデータの取得を行うかどうか
    private bool CheckNeedDownloadQuizData_Coop2P( bool syncState )
    {
        NetworkRequestManager nrMan = NetworkRequestManager.GetInstance();
        FaderManager          faMan = FaderManager.GetInstance();
        GameManager           gaMan = GameManager.GetInstance();
        Coop2PManager         coMan = Coop2PManager.GetInstance();
        PlayersStatus         peMan = PlayersStatus.GetInstance();
        // Returns true when a quiz download was started. Only the host sends the network request,
        // and a member just sets the connect mode and shows the connecting indicator.
        int currentID = gaMan.GetCurrentQuestData().id;
        
        // 通常クイズ
        if( quizStack.Count <= 4 )
        {
            // The normal stack is refilled once 4 or fewer quizzes remain. For example, 4 left
            // starts a request, while 5 moves on to the multi-answer check.
            m_isAdditionalQuizRequesting = true;
            if( coMan.IsHost() )
            {
                connectMode = CONNECT_MODE.QUIZ;
                nrMan.requestAdditionalQuiz( currentID, peMan.quizLog, DelegateAdditionalQuiz_Coop2P );
                faMan.OpenConnectNeco();
            } else {
                connectMode = CONNECT_MODE.QUIZ;
                faMan.OpenConnectNeco();
            }
            return true;
        } else {
            // 複数答えクイズ
            DeckManager deckMan = DeckManager.GetInstance();
            // The multi-answer stack is only refilled when the deck has a multi-answer skill card
            // and fewer than 4 of those quizzes are left.
            if( deckMan.CheckExistSpSkillCard( SkillData.Type.QSMultiAnswer ) && m_multiAnswerQuizStack.Count < 4 )
            {
                m_isAdditionalQuizRequesting = true;
                if( coMan.IsHost() )
                {
                    connectMode = CONNECT_MODE.MULTIANSWERQUIZ;
                    nrMan.requestAdditionalMultiAnswerQuiz( currentID, peMan.quizLog, DelegateAdditionalMultiAnswerQuiz );
                } else {
                    connectMode = CONNECT_MODE.QUIZ;
                    faMan.OpenConnectNeco();
                }
                return true;
            }
        }
        
        // When no download is needed but one was pending, the flag is cleared. With syncState set,
        // the state sync is sent so the other player can continue.
        if( syncState && m_isAdditionalQuizRequesting )
        {
            m_isAdditionalQuizRequesting = false;
            // StateSyncの送信
            SendSyncBattleData( true );
        }
        
        return false;
    }
    
    /// <summary>
    /// Callback for the host's quiz request. A negative result opens the retry dialog. Otherwise
    /// the list is prepared and appended to quizStack, and the quiz log is cleared.
    /// </summary>
    void DelegateAdditionalQuiz_Coop2P( int _result, ArrayList _list )
    {
        if( _result < 0 ) {
            // 失敗
            OpenNetworkErrorDialogYesNo( _result );
        } else {
            DialogManager.GetInstance().Destroy();
            
            SetupQuizDataList( _list );
            
            InitQuizDataList( _list, false, true, true );

            for( int i = 0; i < _list.Count; ++i )
            {
                quizStack.Add( (QuizData)_list[i] );
            }
            // 流し込みが終わったら
            PlayersStatus.GetInstance().quizLog.Clear();
            
            // Counts completed additional downloads.
            m_raidAddQuizNum ++;
            
            // Runs the download check again with true after the new quizzes are added.
            CheckNeedDownloadQuizData( true );
        }
    }
    
    public void ExtendAnswerSkillTime( float extendTime, int turnNum )
    {
        // The time limit is lowered by the extension, for example 10 minus 3 gives 7. The
        // extension and its turn count are stored with their setters.
        ApplyInvokeASLimitTime( m_invokeASLimitTime - extendTime );
        SetExtendASInvokeTime( extendTime );
        SetExtendASInvokeNumTurn( turnNum );
        
        // During genre select a new gauge effect is spawned under the GUI root, and the quiz gauge
        // and genre panel blink. During a quiz only the existing gauge is resized. In any other
        // state only the stored values change.
        if( m_coop2PSkillState == State.GenreSelect )
        {
            Vector3 localPos = new Vector3( 0, EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y, -130);
            GameObject timeGaugeObj = Instantiate( Resources.Load("Prefabs/Battle/Effect/EffectTimeGauge" ) ) as GameObject;
            EX2D_GUIController guiControl = EX2D_GUIController.GetInstance();
            timeGaugeObj.transform.parent = guiControl.transform;
            timeGaugeObj.transform.localPosition = localPos;
            QuizTimeGauge timeGaugeCompo = timeGaugeObj.GetComponent< QuizTimeGauge >();
            timeGaugeCompo.Initialize(extendTime);
            timeGaugeCompo.RequestAppear();
            
            GetTargetQuizTimeGauge().Initialize(extendTime);
            GetTargetQuizTimeGauge().RequestBlink();
            genrePanelFlash.RequestBlink();
        } else if( m_coop2PSkillState == State.Quiz )
        {
            // クイズ中なら時間が延長するだけ
            // ゲージに対し「時間延長」の通知だけを送れば適切なサイズに調整される
            GetTargetQuizTimeGauge().Initialize(extendTime);
            GetTargetQuizTimeGauge().RequestBasisEffect(false);
        }
    }
    
    // EXスキルによるチャージ状態の通知を行う
    public void ReflectMembereSkillCharge()
    {
        // With no current question legend mode is set up with null. After an answered question
        // whose correct state is not NONE_ it is activated instead.
        if( m_question == null )
        {
            DeckManager.I.SetupLegendMode( null );
            return;
        }
        
        Quiz.CorrectState correctState = m_question.GetCorrectState();
        if( correctState != Quiz.CorrectState.NONE_ )
        {
            DeckManager.I.ActivateLegendModeByOtherProc();
        } else {
            DeckManager.I.SetupLegendMode( null );
        }
    }
    
    /// <summary>
    /// The menu button is enabled only in the quiz, genre select, continue-wait and
    /// member-answer-wait states.
    /// </summary>
    bool IsMenuButtonEnable_Coop2P()
    {
        if(( state != State.Quiz ) && ( state != State.GenreSelect ) && ( state != State.Coop2PSelectContinueWait ) && ( state != State.Coop2PWaitMemberAnswer )) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Called each frame while a dialog is open, with the state it interrupted. True means the
    /// dialog was force-closed. Checks that change state come first: enemy wipe-out, a queued
    /// continue, battle finish, and solo self-death. The per-state checks that keep the game
    /// running follow.
    /// </summary>
    bool CheckForceCloseDialog( State state_backup )
    {
        // まずは状態変更を伴うもの
        
        // 敵の全滅
        if( EnemyManager.I.IsDead() )
        {
            ForceCloseCurrentOpeningDialog();
            state = state_backup;
            
            return true;
        }
        
        // Continueコマンドが存在
        if( m_coop2PQue.HasContinueCommand() )
        {
            ForceCloseCurrentOpeningDialog();
            state = state_backup;
            // After a continue command the after-state update is skipped this frame, so the
            // continue is handled first.
            m_isUpdateAfterState = false;
            
            return true;
        }
        
        if( !Coop2PManager.GetInstance().IsGameOver() )
        {
            // 負けバトルでない場合
            if( EnemyManager.GetInstance().IsFinish() )
            {
                // 敵殲滅
                ForceCloseCurrentOpeningDialog();
                // Battle finish is only reached while the party is not wiped out, so a loss is
                // never turned into a finish.
                FinishBattle();
                m_isUpdateAfterState = false;
                return true;
            }
        }
        
        bool isSelfDie = DeckManager.GetInstance().IsGameOver();
        
        if( isSelfDie && Coop2PManager.GetInstance().IsSinglePlay )
        {
            ForceCloseCurrentOpeningDialog();
            state = state_backup;
            return true;
        }
        
        // 以下、状態変更を伴わないもの
        
        // クイズ時間切れ
        if( state_backup == State.Quiz )
        {
            // During a quiz, time keeps running and party attacks are still processed behind the
            // dialog. The dialog closes only when the quiz time reaches 0.
            timeControl(currentQuiz);
            Coop2PBattlePartyAttack();
            
            if( GetQuizRestTime() <= 0.0f )
            {
                DialogManager.GetInstance().Destroy();
                
                ForceCloseCurrentOpeningDialog();
                state = state_backup;
                
                return true;
            }
        } else if( state_backup == State.GenreSelect ) {
            // クイズ継続確認送信チェック
            CheckCoop2PAsyncCommand( true );
            
            Coop2PBattlePartyAttack();
            Coop2PBattlePartyDie();
            
            // A timer timeout closes the dialog, but the state is restored only once the poll
            // reports a genre number other than -1.
            if( UpdateGenreSelectTimer_Coop2P() )
            {
                ForceCloseCurrentOpeningDialog();
            }
            
            if( pollingGenreSelect_Coop2P() != -1 )
            {
                ForceCloseCurrentOpeningDialog();
                state = state_backup;
                return true;
            }
        } else if( state_backup == State.Coop2PSelectContinueWait ) {
            CheckCoop2PAsyncCommand( true );
            
            Coop2PBattlePartyAttack();
            Coop2PBattlePartyDie();
            
            // While waiting to continue, the dialog stays until the local player is no longer game
            // over, for example after being resurrected.
            if( !DeckManager.GetInstance().IsGameOver() )
            {
                ForceCloseCurrentOpeningDialog();
                state = state_backup;
                return true;
            }
        } else if( state_backup == State.Coop2PWaitMemberAnswer ) {
            // A dead player has no answer of its own, so it waits only for the other member's
            // answer. A living player waits on the full member-answer poll.
            if( isSelfDie )
            {
                Coop2PMemberData hostData = Coop2PManager.GetInstance().GetFriendMemberData();
                if( hostData != null && hostData.answerData != null && hostData.answerData.answerNo != -1 )
                {
                    ForceCloseCurrentOpeningDialog();
                    state = state_backup;
                    return true;
                }
            } else {
                if( pollingMemberAnswer_Coop2P() == 1 )
                {
                    ForceCloseCurrentOpeningDialog();
                    state = state_backup;
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// If the enemy's angry timing is met, angry mode is set up and effectTime is reset to 0. The
    /// current state is saved in m_coop2PBackupAngryState before switching to Angry.
    /// </summary>
    bool SetupAngryState_Coop2P( bool isShowInfo )
    {
        gameMan = GameManager.GetInstance();
        EnemyManager enemyMan = EnemyManager.GetInstance();
        
        if (enemyMan.CheckAngryModeTiming( isShowInfo ))
        {
            // 煽り実行
            enemyMan.SetupAngryMode();
            
            effectTime = 0.0f;
            
            m_coop2PBackupAngryState = state;
            SetState(State.Angry);
            return true;
        }
        return false;
    }
    
    bool SetupReflectionState_Coop2P( State backup, bool isPassedReflection )
    {
        DeckManager deckMan = DeckManager.GetInstance();
        
        // Reflection is prepared and then applied right away. backup is stored in state_backup
        // before entering the Reflection state.
        if (deckMan.HasReflection())
        {
            deckMan.PrepareReflection();
            deckMan.DoReflection();
            
            if( isPassedReflection )
            {
                ActivatePassedReflectionStateFlag();
            }
            
            state_backup = backup;
            SetState(State.Reflection);
            return true;
        }
        return false;
    }
    
    // パネルチェンジ演出の開始
    void PlayCoop2PPanelChangeAnim()
    {
        // Started by name, so it can be stopped by the same string.
        StartCoroutine( "Coop2PPanelChangeCtrl" );
    }
}
