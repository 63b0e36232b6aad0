/*
 * Runs the cleanup after a special skill resolves, and rewrites the attributes of the quiz genres.
 * Two coroutines handle this, one for quests and one for raid or single 3D battles. Each waits in
 * a fixed order on enemy damage, enemy counters, deck cards settling and arriving helpers. It then
 * calls RecoverBackupState and, depending on the resulting `state`, slides the deck and answer
 * window back and moves the battle camera; both coroutines end with OnCompleteSSkillPostProcess.
 * The remaining members forward skill effects to `m_question` only when it exists and is of the
 * matching quiz subtype. The attribute methods overwrite `quizInfoList[i].data.attr` and then
 * refresh the stick panels.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// クイズのアプリケーション部分
/// </summary>
public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// 問題が終わってスペシャルスキルコールバックの後処理を実行（Quest時）
	/// </summary>
	/// <param name="isNeedFixCameraPosition"></param>
	/// <param name="isFastSkill"></param>
	private IEnumerator _FinishSSkill( bool isNeedFixCameraPosition, bool isFastSkill )
	{
		// If either manager is missing, the coroutine ends here, so none of the restore steps run
		// and OnCompleteSSkillPostProcess is never reached.
		var gameMgr = EL_Singleton<GameManager>.GetInstance();
		var enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
		if ( gameMgr == null ||
			 enemyMgr == null )
		{
			yield break;
		}

		// 敵の攻撃が終わるまで待つ.
		while( enemyMgr.IsFinishEnemyDamage() == false )
		{
			// Polls once per frame; every later step assumes enemy damage has fully resolved.
			yield return null;
		}

		// カウンター攻撃計算.
		bool isHasCounter = false;

        // The flag becomes true if any enemy has a pending counter; the loop does not break, but
        // the result is the same.
        foreach (var enemy in enemyMgr.enemys)
        {
            if (enemy.HasCounter())
                isHasCounter = true;
        }

		// カウンターアリなら、カメラの角度を直す
		if ( isHasCounter )
		{
			// The camera is pulled back only when there is a counter and the caller asks for it. Z
			// is -17 for an extension enemy and -13.5 otherwise, with rotation zeroed. The 0.5 s
			// wait matches the tween time, so counters start only after the camera has settled.
			if ( isNeedFixCameraPosition )
			{
				var battleCamObj = gameMgr.BattleCamera.gameObject;
				float posZ = enemyMgr.IsExtensionEnemy() ? -17.0f : -13.5f;
				// パネルが元に戻り始めるタイミングで戻す.
				iTween.MoveTo( battleCamObj, iTween.Hash( "position", new Vector3( 0.0f, 0.0f, posZ ), "islocal", true, "time", 0.5f, "absoluteapply", true ) );
				iTween.RotateTo( battleCamObj, iTween.Hash( "rotation", new Vector3( 0.0f, 0.0f, 0.0f ), "islocal", true, "time", 0.5f, "absoluteapply", true ) );
				yield return new WaitForSeconds( 0.5f );
			}
		}

		// スキル確定時のステートのカードを戻すためにステートを取得しておく.
		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
		// `stateBackup` is filled only on the counter path when `state_backup` is Quiz. In every
		// other case it stays empty, so the restore loop further down does nothing and the Count
		// == 0 fallback runs instead.
		List<Card> cards = deckMgr.GetCardList();
		List<Card.State> stateBackup = new List<Card.State>();

		// カウンター.
		if ( isHasCounter )
		{
			// When the skill did not start from Quiz, all cards must be Idle. When it started from
			// Quiz, the card states are first copied in deck order, and Idle or Active is
			// accepted.
			if ( state_backup != State.Quiz )
			{
				// カードがアイドルになるまで待つ.
				while( deckMgr.IsAllIdle() == false )
				{
					yield return null;
				}
			}
			else
			{
				foreach (var card in cards)
				{
					stateBackup.Add ( card.state );
				}

				// カードがアイドル・アクティブになるまで待つ.
				while( deckMgr.IsAllIdleOrAvtive() == false )
				{
					yield return null;
				}
			}

            // Counters fire one enemy at a time, each followed by a
            // PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION pause. The next loop then waits until every
            // enemy, including those without a counter, reports IsCounterFinish.
            foreach (var enemy in enemyMgr.enemys)
            {
                if (enemy.HasCounter())
                {
                    enemy.DoCounter();
                    yield return new WaitForSeconds(PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
                }
            }

			foreach (var enemy_cnt in enemyMgr.enemys)
			{
				while (enemy_cnt.IsCounterFinish() == false)
				{
					yield return null;
				}
			}
		}

		// Arriving helpers are awaited only while the game is not over and an enemy panic action
		// is running.
		if ( deckMgr.IsGameOver() == false &&
			 IsEnemyPanicActionRunning() )
		{
			// 仲間の出勤を待つ.
			while (deckMgr.IsSaverArrive() == true)
			{
				yield return null;
			}
		}

		// ステートバックアップを戻す前にキャラ位置を戻す.
		float time = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;
		// `time` drives every later tween in this method. It defaults to
		// PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION and is 0.5 s for Attack or NonAttrAttack special
		// skills.
		if (sSkillCard != null)
		{
			SkillData.Type skillType = sSkillCard.GetSpecialSkillType();
			if (skillType == SkillData.Type.Attack ||
				skillType == SkillData.Type.NonAttrAttack)
			{
				time = 0.5f;
			}
		}

        // Records that the camera and enemy have already been reset, so the angry-mode block below
        // does not reset them a second time.
        bool isResetCameraPos = false;
        if (enemyMgr.IsEnableInvokeDeathAfterAI() && !enemyMgr.IsDeathAfterAttacking())
        {
            isResetCameraPos = true;
            SetOriginEnemyRotateAndCameraPos(time);
            yield return new WaitForSeconds(time);
        }

		// スキルストールの最後の処理.
		while ( EL_Singleton<DeckManager>.I.CheckSSStealAfterSkillChage() == true )
		{
			// Polled every frame until CheckSSStealAfterSkillChage reports false.
			yield return null;
		}

#region 敵行動直後消滅

		// Holds the sequence while enemies are still in the vanish-after-action process.
		while ( enemyMgr.CheckDeathAfterAI() == true )
		{
			yield return null;
		}

#endregion

#region 怒り状態・暴走モード

		// Angry mode is checked only outside coop 2P and when no panic action is running. The
		// process is requested, then polled once per end of frame until IsFinishAngryProcess
		// reports true.
		if ( gameMan.IsCoop2P() == false &&
			 IsEnemyPanicActionRunning() == false &&
			 EL_Singleton<EnemyManager>.I.CheckAngryModeTiming() == true )
		{
			// パニックアクション中は通らない

			if (isResetCameraPos == false)
			{
				SetOriginEnemyRotateAndCameraPos(time);
				yield return new WaitForSeconds(time);
			}

			if (gameMan.IsCoop2P())
			{
				m_coop2PBackupAngryState = state;
			}

			//怒りモードに移行、演出処理
			EL_Singleton<EnemyManager>.I.SetupAngryMode();

			EL_Singleton<EnemyManager>.I.RequestAngryProcess(false);

			while( EL_Singleton<EnemyManager>.I.IsFinishAngryProcess() == false )
			{
				yield return new WaitForEndOfFrame();
			}
		}

#endregion
        
        //状態を戻す
		RecoverBackupState();
		// These branches read `state` as it stands after RecoverBackupState. For Quiz, the target
		// panel snaps to the origin, plays "In", and the deck slides up to local y 130.
		if ( state == State.Quiz )
		{
			var targetPanel = GetTargetUIPanel();
			targetPanel.transform.localPosition = Vector3.zero;
			targetPanel.animation.Play( "In" );

			iTween.MoveTo( deckMgr.gameObject, iTween.Hash(
				"y", 130.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill",
				"absoluteapply", true, "absolutecomplete", true ) );

			// ステート保存後にアサインで生存したカードすべてにスキルボタンが付いてしまうため、
			//  スキル発動後のデッキを復帰させる処理.見た目だけで実際のステートは変更しない	
			for ( int index = 0; index < stateBackup.Count; index++ )
			{
				// The indices line up because the snapshot was taken from the same card list in
				// the same order. Only dead cards are touched: a card that was Active is animated
				// out with SetAttackActive(false, ...), and any other card gets its saved state
				// back.
				Card.State backup = stateBackup [ index ];
				Card card = cards [ index ];

				if ( card.IsDead () == true )
				{
					if ( backup == Card.State.Active )
					{
						card.SetAttackActive ( false, true, iTween.EaseType.easeInOutBack );
					}
					else
					{
						card.SetState ( backup );
					}
				}
			}
			EL_Singleton<DeckManager>.GetInstance ().CheckAttackPossibleCards ();

			// With no snapshot, a dead card still left Active is sent back to its default position
			// and forced to Idle, so that no dead card stays raised.
			if (stateBackup.Count == 0)
			{
				foreach( var card in cards )
				{
					if ( card.IsDead() == true &&
						card.state == Card.State.Active )
					{
						card.SetDefaultPos( PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, iTween.EaseType.easeInOutBack );
						card.SetState( Card.State.Idle );
					}
				}
			}


			// The ex-awake supporter effect is set up only if the skill began during a Quiz, the
			// current quiz is of that kind, and the enemies are not dead.
			if (state_backup == State.Quiz && IsExAwakeSupporterQuiz() && !enemyMgr.IsDead())
			{
				SetupExAwakeSupporterQuizEffect();
			}

			// Defender and single 3D battles use the raid camera's QuizAnswer motion; all other
			// modes tween the battle camera to the quiz view.
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
			{
				m_raidCameraController.Play(BTLCAMERA_MOTIONID.QuizAnswer, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null, null);
			}
			else
			{
				PlayCameraForQuizState(time);
			}
		}
		else if ( state == State.GenreSelect ||
				  ( state == State.NpcSkill && NeedHideAnswerWindow() == false ) )
		{
			// Genre select, and NPC skills whose answer window stays visible, bring the deck back
			// to local y -35 instead of 130.
			iTween.MoveTo( deckMgr.gameObject, iTween.Hash(
				"y", -35.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill",
				"absoluteapply", true, "absolutecomplete", true ) );

			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
			{
				// In raid modes the camera stays where it is if any raid enemy is already dead.
				if (!EL_Singleton<EnemyManager>.GetInstance().IsRaidEnemyDeadAnyOne())
					PlayCameraToDefaultRaid();
			}
			else
			{
				PlayCameraToDefault();
			}
		}

        // The cases are exclusive. If NPC-skill or panic handling hides the window, the data
        // window is shown here. If a panic action is running but keeps the window, only the camera
        // resets. Otherwise the answer window slides back unless the turn is ending.
        if (IsShowWindowFromNPCSkill(state, sSkillCard))
        { // NPCスキルの時は、原則、問題画面IN前にクイズが表示されるため、
            ShowWindowFromNPCSkill();
            PlayCameraToDefault();
        }
        else if ( IsEnemyPanicActionRunning() && !IsNeedHideWindowForEnemyPanicSkill( sSkillCard ) )
        {
            // パニック大回復中やカードチェンジ中はウィンドウを見せない、見せないのに
            // アニメ−ションさせてしまうと、ウィンドウのトレイが生存中にインの状態で
            // 通常生成でウィンドウのトレイが生成されてしまい、トレイが二重になってしまう.
            PlayCameraToDefault();
        }
        else if (state != State.TurnEnd)
        {
            PlayAnswerWindowToDefault(time);
        }

        // Whichever branch ran, the enemy turns to face front over the same `time`.
        EnemyManager.GetInstance().RotateEnemy(0.0f, time, iTween.EaseType.easeInOutQuad);

		// Tutorial for a low-HP event boss. In coop 2P the turn list switches to Talk while the
		// story runs and back to Quest in the close callback, before OnClosedTutorial.
		if( QuestManager.GetInstance().state == QuestManager.State.MAIN_STORY_17002 &&
            EnemyManager.GetInstance().GetEventEnemyHp() == 1 )
		{// イベントボスのHP低下チュートリアル
			int uiType = 1;
			SetState( State.Tutorial );
			GenTalkObject( uiType );

			if( GameManager.GetInstance().IsCoop2P() == true )
			{
				Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode( Coop2PTurnList.Mode.Talk );
			}

            TalkStoryManager.GetInstance().Open( "event_boss_surprise", gameObject, () =>
			{
				if( GameManager.GetInstance().IsCoop2P() == true )
				{
					Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode( Coop2PTurnList.Mode.Quest );
				}
				OnClosedTutorial();
			} );
		}

		// レイド防衛戦で、本ターンに行ったダメージが存在する場合.
		if( GameManager.GetInstance().IsDefender() == true && m_localTurnDamage.Count > 0 )
		{
			// ダメージ情報をサーバーに送信.
			m_webSocket.SendAttackDamage( m_localTurnDamage );
			// 送信済み.
			m_localTurnDamage.Clear();
		}

        // Observers receive a FinishSkill event carrying `sSkillCard` when a QuestManager exists.
        QuestManager qMgr = QuestManager.I;

        if (qMgr != null)
        {
            qMgr.NotifyObserver(new EventData(EventData.Pattern.FinishSkill, sSkillCard));
        }

		// This always runs last, after all waits and restores above have finished.
		OnCompleteSSkillPostProcess( isFastSkill );
	}

    /// <summary>
    /// データ付きウィンドウをここで出現するかどうかをチェック.NPCスキルorエネミーパニックか.
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    private static bool IsShowWindowFromNPCSkill(State state, Card sSkillCard)
    {
        // True means the window must be shown from here. NpcSkill defers to NeedHideAnswerWindow,
        // EnemyPanic defers to IsNeedHideWindowForEnemyPanicSkill, and every other state returns
        // false.
        switch (state)
        {
            case State.NpcSkill:
                return NeedHideAnswerWindow();
            case State.EnemyPanic:
                return IsNeedHideWindowForEnemyPanicSkill( sSkillCard );
            default:
                return false;
        }
    }

    /// <summary>
    /// クイズウィンドウを通常に戻す.
    /// </summary>
    public void PlayAnswerWindowToDefault(float time)
    {
        // A positive `time` tweens the window back; zero or negative snaps it to
        // `pos_AnswerWindow` at once.
        if (time > 0)
        {
            iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash(
                "position", pos_AnswerWindow, "islocal", true, "time", time, "absoluteapply", true));
        }
        else
        {
            AnswerWindow.transform.localPosition = pos_AnswerWindow;
        }
    }

    /// <summary>
    /// カメラの位置と、敵の向きをスペシャルスキル発動前に戻す.
    /// </summary>
    /// <param name="time"></param>
    private void SetOriginEnemyRotateAndCameraPos(float time)
    {
        // The camera depends on `state_backup`: the quiz view for Quiz, the default view for
        // GenreSelect or EnemyPanic. In other states only the enemy is turned.
        EnemyManager.I.RotateEnemy(0.0f, time, iTween.EaseType.easeInOutQuad);
        if (state_backup == State.Quiz)
        {
            PlayCameraForQuizState(time);
        }
        else if (state_backup == State.GenreSelect ||
                    state_backup == State.EnemyPanic)
        {   //NPC状態 ウィンドウを戻したときはカメラも戻す
            PlayCameraToDefault();
        }
    }

	/// <summary>
	/// フレンドがアクションしたことによって問題をスキップした時の処理
	/// </summary>
	public void FinishSupporterAction(Consts.EVENT_DUNGEON_PLAY_TYPE eventType = Consts.EVENT_DUNGEON_PLAY_TYPE.NONE)
	{
		// The deck always returns to local y -35 here, whatever the current state. Its tween fires
		// OnCompleteReturnFromSpecialSkill.
		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

		float time = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;
		iTween.MoveTo(deckMgr.gameObject, iTween.Hash(
			"y", -35.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill",
			"absoluteapply", true, "absolutecomplete", true));

		PlayCameraToDefault();
		PlayAnswerWindowToDefault(time);

		//敵を正面に
		EL_Singleton<EnemyManager>.GetInstance().RotateEnemy(0.0f, time, iTween.EaseType.easeInOutQuad);

		//状態を戻す
		if (eventType == Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN)
		{
			// GATLIN forces GenreSelect, running the coop 2P recovery first. AI re-enters the
			// pre-genre entry. Any other value restores the backed-up state.
			if(EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{ // ジャンルエントリー中選択されていたステートの時の回復処理.
				Coop2PGenreEntryProcessingRecovery();
			}

			SetState(State.GenreSelect);
		}
		else if (eventType == Consts.EVENT_DUNGEON_PLAY_TYPE.AI)
		{
			SetupPreGenreEntry(true);
		}
		else
		{
			RecoverBackupState();
		}

		// Passes false, so this path is never treated as a fast skill.
		OnCompleteSSkillPostProcess(false);
	}

	/// <summary>
	/// アクションスキル中に問題戻す
	/// </summary>
	public void ReturnDeckByFinishSupporterAction()
	{
		// Uses the same deck targets as the skill-finish coroutines, but without the oncomplete
		// message, so card buttons are not re-enabled here. States other than Quiz, GenreSelect
		// and NpcSkill are left alone.
		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

		float time = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;
		if (state == State.Quiz)
		{
			var targetPanel = GetTargetUIPanel();
			targetPanel.transform.localPosition = Vector3.zero;
			targetPanel.animation.Play("In");

			iTween.MoveTo(deckMgr.gameObject, iTween.Hash(
				"y", 130.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad,
				"absoluteapply", true, "absolutecomplete", true));
		}
		else if (state == State.GenreSelect ||
				  state == State.NpcSkill)
		{
			iTween.MoveTo(deckMgr.gameObject, iTween.Hash(
				"y", -35.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad,
				"absoluteapply", true, "absolutecomplete", true));

			PlayCameraToDefault();
		}
	}
		
	private Camera PlayCameraForQuizState(float time)
	{
		// The quiz view sits 3.5 units further back than the counter view (-20 vs -17, -16.5 vs
		// -13.5) and tilts 12.5 degrees on X. The returned camera is not used by the callers in
		// this class part.
		float posZ = EnemyManager.I.IsExtensionEnemy() ? -20.0f : -16.5f;
		iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash(
			"position", new Vector3(0.0f, 0.0f, posZ), "islocal", true, "time", time, "absoluteapply", true));
		iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash(
			"rotation", new Vector3(12.5f, 0.0f, 0.0f), "islocal", true, "time", time, "absoluteapply", true));
		return GameManager.GetInstance().BattleCamera;
	}

	/// <summary>
	/// レイドで問題が終わってスペシャルスキルコールバックの後処理を実行
	/// </summary>
	/// <param name="isNeedFixCameraPosition"></param>
	/// <param name="spSkillType"></param>
	/// <param name="isChargeSkill"></param>
	/// <param name="isThrouth"></param>
	/// <returns></returns>
	private IEnumerator _RaidFinishSSkill( bool isNeedFixCameraPosition, SkillData.Type spSkillType, bool isChargeSkill, bool isThrouth, bool isFastSkill )
	{
		// 敵の攻撃が終わるまで待つ.
		EnemyManager enemyMan = EL_Singleton<EnemyManager>.GetInstance();
		// Unlike the quest version, the managers are used without a null check.
		while( enemyMan.IsFinishEnemyDamage() == false )
		{
			yield return null;
		}

		// エネミーのHPゲージ、バフ・デバフを表示.
		ShowMemberAll();

		// カウンター攻撃計算.
		bool isHasCounter = enemyMan.HasCounter();
		// Raid counters also include always-active counters.
		isHasCounter |= enemyMan.HasAlwaysCounter();

        // Filled only when there is a counter and `state_backup` is Quiz, and it is restored right
        // away in that case.
        List<Card.State> stateBackupList = new List<Card.State>();
		
		// スキル確定時のステートのカードを戻すためにステートを取得しておく.
		DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
		List<Card> cards = deckMan.GetCardList();

		// カウンター.
		if( isHasCounter == true )
		{
			// In raid, saved states are reapplied before the counters play, to living and dead
			// cards alike; dead cards that were Active are animated out. The raid camera then
			// blends to QuizAnswer over 0.4 s, and the coroutine waits the same 0.4 s.
			if ( state_backup == State.Quiz )
			{
                foreach (var card in cards)
                {
                    stateBackupList.Add(card.state);
                }

				int numBackupState = stateBackupList.Count;
				// ステート保存後にアサインで生存したカードすべてにスキルボタンが付いてしまうため、
				//  スキル発動後のデッキを復帰させる処理.見た目だけで実際のステートは変更しない	
				for ( int index = 0; index < numBackupState; index++ )
				{
					Card.State backup = stateBackupList [ index ];
					Card card = cards [ index ];

					if ( card.IsDead () == true )
					{
						if ( backup == Card.State.Active )
						{
							card.SetAttackActive ( false, true, iTween.EaseType.easeInOutBack );
						}
						else
						{
							card.SetState ( backup );
						}
					}
					else
					{
						card.SetState ( backup );
					}
				}

				m_raidCameraController.Play( BTLCAMERA_MOTIONID.QuizAnswer, true, CameraAnimationCtrl.BlendType.EasingStart, 0.4f, null, null );
				yield return new WaitForSeconds( 0.4f );
			}
			else if ( state_backup == State.GenreSelect )
			{
				// From genre select the raid camera returns to its default, with a fixed 0.5 s
				// wait.
				PlayCameraToDefaultRaid();
				yield return new WaitForSeconds( 0.5f );
			}

			if ( state_backup != State.Quiz )
			{
				// カードがアイドルになるまで待つ.
				while( deckMan.IsAllIdle() == false )
				{
					yield return null;
				}
			}
			else
			{
				// カードがアイドル・アクティブになるまで待つ.
                while (deckMan.IsAllIdleOrAvtive() == false)
                {
                    yield return null;
                }
			}

            // カウント数を数える.
            int counterCount = enemyMan.GetRaidEnemys().Where(o => o.HasCounter() == true).ToArray().Length;
            // Both counts are taken before the loop and decremented as each enemy acts, so the
            // last enemy of each kind sees 0 and is not waited on. Example: with 2 counter
            // enemies, the first is polled until HasCounter clears; the second is not.
            int alwaysCounterCount = enemyMan.GetRaidEnemys().Where(o => o.RaidEnemyCtrl != null && o.RaidEnemyCtrl.HasAlwaysSkillCounter == true).ToArray().Length;

			// 攻撃を受けた側のカウンター処理を行う.
			foreach( Enemy enemy in enemyMan.enemys )
			{
                if (enemy.HasCounter())
                {
                    // A normal counter is always followed by a
                    // PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION pause, whether or not it was waited
                    // on.
                    enemy.DoCounter();
                    counterCount--;
					// 最後の敵は攻撃の完了まで待たない.
                    if (counterCount != 0)
                    {
                        while (enemy.HasCounter())
                        {
                            yield return null;
                        }
                    }

                    yield return new WaitForSeconds(PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
                }
                else if (enemy.RaidEnemyCtrl != null &&
                    enemy.RaidEnemyCtrl.HasAlwaysSkillCounter == true && isThrouth == false)
                {
					// Always-counters fire only when `isThrouth` is false, and no pause follows
					// them.
					enemy.DoAlwaysSSCounter();

					alwaysCounterCount--;

					// 最後の敵は攻撃の完了まで待たない.
                    if (alwaysCounterCount != 0)
                    {
                        while (enemy.IsAlwaysCounterFinish() == false)
                        {
                            yield return null;
                        }
                    }
                }
			}

			foreach( Enemy enemy in enemyMan.enemys )
			{
				// The final barrier waits for both counter kinds on every enemy, including the
				// last ones skipped above.
				while ( enemy.IsCounterFinish() == false ||
						enemy.IsAlwaysCounterFinish() == false )
				{
					yield return null;
				}
			}
		}

		// 仲間の出勤を待つ.
		if( deckMan.IsGameOver() == false )
		{
			// Unlike the quest version, helpers are awaited whenever the game is not over, with no
			// panic-action condition.
			while( deckMan.IsSaverArrive() == true )
			{
				yield return null;
			}
		}

		// ステートバックアップを戻す前にキャラ位置を戻す.
		float time = PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION;
		// The same timing rule as the quest version: 0.5 s for Attack or NonAttrAttack, otherwise
		// the default duration.
		SkillData.Type type = sSkillCard.GetSpecialSkillType();
		if( type == SkillData.Type.Attack ||
			type == SkillData.Type.NonAttrAttack )
		{
			time = 0.5f;
		}

        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
        {
			// The raid camera is re-enabled before the state is restored, so the camera motions
			// below can play.
			m_raidCameraController.SetEnable(true);
        }

		//状態を戻す
		RecoverBackupState();
		// For Quiz, the panel snaps back and plays "In", and the deck tweens to y 130 with the
		// button-re-enable callback.
		if( state == State.Quiz )
		{
			var targetPanel = GetTargetUIPanel();
			targetPanel.transform.localPosition = Vector3.zero;
			targetPanel.animation.Play( "In" );

			iTween.MoveTo( deckMan.gameObject, iTween.Hash(
				"y", 130.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill",
				"absoluteapply", true, "absolutecomplete", true ) );

			if( isHasCounter == false )
			{
				// ステート保存後にアサインで生存したカードすべてにスキルボタンが付いてしまうため、
				//  スキル発動後のデッキを復帰させる処理.見た目だけで実際のステートは変更しない	
				int numBackupState = stateBackupList.Count;
				for ( int index = 0; index < numBackupState; index++ )
				{
					Card.State backup = stateBackupList [ index ];
					Card card = cards [ index ];

					if ( card.IsDead () == true )
					{
						if ( backup == Card.State.Active )
						{
							card.SetDefaultPos ( PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, iTween.EaseType.easeInOutBack );
						}
						else
						{
							card.SetState ( backup );
						}
					}
					else
					{
						card.SetState ( backup );
					}
				}
            
				// Without a counter, the QuizAnswer camera motion starts here; with a counter it
				// already played before the counters.
				m_raidCameraController.Play( BTLCAMERA_MOTIONID.QuizAnswer, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null, null );
			}

			//「正当化の主導権」の時はDeckにあるAttackPossible属性のカードすべてをDefaultPosに戻すため個別処理
			if ( isChargeSkill == true )
			{
				// Only charge skills re-run CheckAttackPossibleCards in raid.
				EL_Singleton<DeckManager>.GetInstance ().CheckAttackPossibleCards ();
			}

			// When no snapshot exists, which includes every no-counter case, dead cards still
			// Active are returned to position and set Idle.
			if (stateBackupList.Count == 0)
			{
				foreach( var card in cards )
				{
					if( card.IsDead() == true &&
						card.state == Card.State.Active )
					{
						card.SetDefaultPos( PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, iTween.EaseType.easeInOutBack );
						card.SetState( Card.State.Idle );
					}
				}
			}
		}
		else if( state == State.GenreSelect )
		{
			iTween.MoveTo( deckMan.gameObject, iTween.Hash(
				"y", -35.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteReturnFromSpecialSkill",
				"absoluteapply", true, "absolutecomplete", true ) );

			// The camera is reset only if a counter has not already moved it and no raid enemy is
			// dead.
			if( isHasCounter == false &&
				enemyMan.IsRaidEnemyDeadAnyOne() == false ) // エネミーが倒れていたら抑止.いずれ特殊処理で対応.
			{
				PlayCameraToDefaultRaid();
			}
		}

		// In raid, the answer window always returns, regardless of state.
		PlayAnswerWindowToDefault( time );

		//位置を戻す
		enemyMan.RotateEnemy( 0.0f, time, iTween.EaseType.easeInOutQuad );

		// レイド防衛戦で、本ターンに行ったダメージが存在する場合.
		if( m_localTurnDamage.Count > 0 )
		{
			// ダメージ情報をサーバーに送信.
			m_webSocket.SendAttackDamage( m_localTurnDamage );
			// 送信済み.
			m_localTurnDamage.Clear();
		}

		// Raid防衛戦の時は防衛線の状態だった場合だけにする.
		if( GetDefenseLineBattleController() != null )
		{
            // The FinishSkill event is raised only while a defense-line battle controller exists.
            QuestManager qMgr = QuestManager.I;

            if (qMgr != null)
            {
                qMgr.NotifyObserver(new EventData(EventData.Pattern.FinishSkill, sSkillCard));
            }
		}

		OnCompleteSSkillPostProcess( isFastSkill );
    }

    ///<summary>
	/// スペシャルスキルの処理終了したらデッキを戻す
	///</summary>
	private void OnCompleteReturnFromSpecialSkill()
	{
		// iTween tweens invoke this by name through their "oncomplete" message, so renaming it
		// breaks those callbacks without a compile error.
		EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton( true );
    }

	/// <summary>
	/// RaidQuest+怒りモードが起動するかのチェック
	/// </summary>
	/// <param name="index"></param>
	public void RaidCheckAngryModeTiming(int index, bool isRevertState = false)
	{
		var gameMan = EL_Singleton<GameManager>.GetInstance();

		// In defender or single 3D modes, a stunned enemy, a non-normal enemy, or `isRevertState`
		// ends the check. In other modes `isRevertState` has no effect. `index` must be valid for
		// `enemys`.
		bool isDefender = gameMan.IsDefender();
		bool isSingle3dBattle = gameMan.IsSingle3dBattle();

		if (isDefender || isSingle3dBattle)
		{
			//防衛線				
			if (EL_Singleton<EnemyManager>.GetInstance().enemys[index].IsRaidEnemyStun())
			{
				return;
			}

			//通常クエストの場合はnomalだけにしてたけど、防衛線でそれするとクエスト用のいろいろな状態がチェックできないので、
			if (false == EL_Singleton<EnemyManager>.GetInstance().enemys[index].IsEnemyStateNormal() ||
                isRevertState == true )
			{
				return;					
			}
		}

		// When the timing check passes, the raid UI angry flag is set only in defender or single
		// 3D modes, but the angry effect is added in every mode.
		if (EL_Singleton<EnemyManager>.GetInstance().CheckAngryModeTimingWithIndex(index) == true)
		{
			//怒りモードに移行、演出処理
			if (isDefender || isSingle3dBattle)
			{
				//防衛線 怒りモード暴走モード
				m_raidUI.SetAngryMode(index, true);
			}

			EL_Singleton<EnemyManager>.GetInstance().enemys[index].RaidEnemyCtrl.AddAngryEffect();
		}
	}

	/// <summary>
	/// ターゲットタグの取得（スペシャルスキル用）
	/// </summary>
	/// <returns></returns>
	public List<GameObject> GetSSAnswerTargetList()
	{
		if (m_question != null)
		{
			// Returns null when no question is active.
			return m_question.GetSSAnswerTargetList();
		}

		return null;
	}

	/// <summary>
	/// 誤答ボタンの最大数取得（スペシャルスキル用）
	/// </summary>
	public List<int> GetMaxCountOfEachSlider()
	{
		if (m_question != null && m_question is Quiz.Slide)
		{
			// Returns null unless the current question is a Slide.
			return (m_question as Quiz.Slide).GetActiveIncorrectAnswerNum();
		}
		return null;
	}

	/// <summary>
	/// 左サイドのボタンリスト取得
	/// </summary>
	public List<GameObject> GetLeftSideButtonObjectList()
	{
		if (m_question != null && m_question is Quiz.LineMatching)
		{
			// Returns null unless the current question is a LineMatching.
			return (m_question as Quiz.LineMatching).GetLeftSideButtonObjectList();
		}
		return null;
	}

	/// <summary>
	/// 正答ボタンの移動（Fibo-2用）
	/// </summary>
	public void SetMoveChoiceObjectJudgeGroup(int[] indexs)
	{
		// Does nothing unless the current question is a JudgeGroup; the same guard applies to the
		// next two methods.
		if (m_question != null && m_question is Quiz.JudgeGroup)
		{
			(m_question as Quiz.JudgeGroup).ForceMoveCorrect(indexs);
		}
	}

	/// <summary>
	/// クイズ開始直後に対象の答え配置をforceMoveするので問題開始直後に
	/// そこを押せないようにロックをかけておくための仕組み(Fibo-2/Fibo-3専用)
	/// </summary>
	/// <param name="indexs"></param>
	public void SetSoftLockedBeforeForceMove( int[] indexs )
	{
		// Must be called before SetMoveChoiceObjectJudgeGroup, so the targets are locked before
		// they move.
		if( m_question != null && m_question is Quiz.JudgeGroup )
		{
			(m_question as Quiz.JudgeGroup).SetSoftLockedBeforeForceMove( indexs );
		}
	}

	/// <summary>
	/// 咲乱で使用する正解を動かせなくする処理 
	/// </summary>
	public void TryInvalidMoveChoiceObject_JudgeGroup( int[] indexs )
	{
		// Blocks the given choice indices from moving.
		if( m_question != null && m_question is Quiz.JudgeGroup )
		{
			(m_question as Quiz.JudgeGroup).InvalidMove( indexs );
		}
	}

	/// <summary>
	/// ターゲットタグの取得(スペシャルスキル用)
	/// </summary>
	/// <param name="num"></param>
	/// <returns></returns>
	public int[] GetSSAnswerTargetIndex(int num)
	{
		if (m_question != null && m_question is Quiz.JudgeGroup)
		{
			// Returns null unless the question is a JudgeGroup.
			return (m_question as Quiz.JudgeGroup).GetTargetIndex(num);
		}

		return null;
	}

	/// <summary>
	/// スペシャルスキル効果が発動した際の正答時処理
	/// </summary>
	public void OnSpSKill_Answer_CallBack()
	{
		if (m_question != null)
		{
			// Does nothing when no question is active; the same holds for the following
			// forwarders.
			m_question.OnSS_Answer_CallBack();
		}
	}

	/// <summary>
	/// スペシャルスキルカットインが発動した際の処理
	/// </summary>
	public void OnSpSKill_CutAnswer_CallBack()
	{
		if (m_question != null)
		{
			m_question.OnSS_AnswerCut_CallBack();
		}
	}

    // 透視の予言用
    public int GetSliderCount()
    {
        // Returns -1 when there is no question or the quiz type is not 4; otherwise the question
        // is cast to Slide.
        if (m_question != null && GetCurrentQuizType() == 4)
        {
            return (m_question as Quiz.Slide).GetSliderCount();
        }

        return -1;
    }

	///正解時処理
	public void Correct()
	{
		// A silent no-op when no question exists.
		if( m_question != null )
		{
			m_question.Correct();
		}
	}

	///不正解時処理
	public void InCorrect()
	{
		if( m_question != null )
		{
			m_question.Incorrect();
		}
	}

	/// <summary>
	/// クイズ属性情報を昇華属性にする処理
	/// </summary>
	/// <param name="rand_2color">昇華属性が2つになる確率</param>
	/// <param name="rand_3color">昇華属性が3つになる確率</param>
	/// <param name="seed">シード値(EnemyManager.RandomIntsで毎回値が変わる独自のランダム テンポラリなので外部に漏らさないこと)</param>
	public void ChangeQuizAttr(int _attr, int rand_2color, int rand_3color, int seed = -1 )
	{
        // The flash plays first. A negative `_attr` assigns each panel its own code from
        // GetShuffleAttrs, whose result must cover m_genrePanelObj.Length; a non-negative value
        // gives every panel the same code. The loop indexes `quizInfoList` by panel count, so that
        // list must be at least as long.
        ChangeQuizAttrFlash();

		if ( _attr < 0)
		{
			int[] attrCodeS = GetShuffleAttrs(rand_2color, rand_3color, seed);

			for (int i = 0; i < m_genrePanelObj.Length; i++)
			{
				//素材変更で何かした場合はつい最近変更したのを優先するために上書きしない
				if (quizInfoList[i].data.supporterId <= 0 &&
                    quizInfoList[i].data.quizOverrideInfoID <= 0 &&
					quizInfoList[i].data.exAwakeSupporterId <= 0 &&
                    ( EL_Singleton<GameManager>.I.IsDefender() == false || quizInfoList[i].data.HasValidCoopOverrideQuizInfo() == false ) )
				{
					// Entries with a supporter, override or ex-awake id, or with a valid coop
					// override in defender mode, are skipped, so that their recent change is kept.
					quizInfoList[i].data.attr = attrCodeS[i];
				}
			}
		}
		else
		{
			for (int i = 0; i < m_genrePanelObj.Length; i++)
			{
				//素材変更で何かした場合はつい最近変更したのを優先するために上書きしない
				if (quizInfoList[i].data.supporterId <= 0 &&
                    quizInfoList[i].data.quizOverrideInfoID <= 0 &&
					quizInfoList[i].data.exAwakeSupporterId <= 0 &&
                    ( EL_Singleton<GameManager>.I.IsDefender() == false || quizInfoList[i].data.HasValidCoopOverrideQuizInfo() == false ) )
				{
					quizInfoList[i].data.attr = _attr;
				}
			}
		}

        // パネルの見た目も更新しておく.
		SetupStickPanelFromChangeQuizAttr();
		// The stick panels owned by this class are always refreshed; the panel controller's are
		// refreshed only if one is present.
		if( m_panelController != null )
		{
			m_panelController.SetupStickPanelFromChangeQuizAttr();
		}
	}

	/// <summary>
	/// クイズ属性情報を元の属性から別の属性に変更して、リストをシャッフルする処理
	/// </summary>
	/// <param name="rand_2color">昇華属性が2つになる確率</param>
	/// <param name="rand_3color">昇華属性が3つになる確率</param>
	/// <param name="seed">シード値(EnemyManager.RandomIntsで毎回値が変わる独自のランダム テンポラリなので外部に漏らさないこと)</param>
	public void ChangeQuizAttrShuffle( int _attr, int rand_2color, int rand_3color, int seed = -1 )
	{
        ChangeQuizAttrFlash();
		// Unlike ChangeQuizAttr, `_attr` is passed into GetShuffleAttrs rather than choosing
		// between a shuffle and a fixed code.
		int[] attrCodeS = GetShuffleAttrs(_attr, rand_2color, rand_3color, seed);

		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			//素材変更で何かした場合はつい最近変更したのを優先するために上書きしない
			if (quizInfoList[i].data.supporterId <= 0 &&
                quizInfoList[i].data.quizOverrideInfoID <= 0 &&
				quizInfoList[i].data.exAwakeSupporterId <= 0 &&
                ( EL_Singleton<GameManager>.I.IsDefender() == false || quizInfoList[i].data.HasValidCoopOverrideQuizInfo() == false ) )
			{
				quizInfoList[i].data.attr = attrCodeS[i];
			}
		}

        // パネルの見た目も更新しておく.
		SetupStickPanelFromChangeQuizAttr();
		if( m_panelController != null )
		{
			m_panelController.SetupStickPanelFromChangeQuizAttr();
		}
	}

    /// <summary>
	/// クイズ属性情報を元の属性から別の属性に変更して、リストをシャッフルする処理(エネの属性反転用)
	/// </summary>
	/// <param name="rand_2color">昇華属性が2つになる確率</param>
	/// <param name="rand_3color">昇華属性が3つになる確率</param>
	/// <param name="seed">シード値(EnemyManager.RandomIntsで毎回値が変わる独自のランダム テンポラリなので外部に漏らさないこと)</param>
	public void ChangeQuizAttrEnemySkill( int _attr, int _number, int rand_2color, int rand3_color , int seed = -1)
	{
		//変更するのが３つとかならここでランダムで選択するリストを作る
		var 	changeIndex = new List<int>(_number);

		// In coop 2P both clients seed Unity's global random from the shared turn-start seed, so
		// they draw the same panels. Otherwise the current random state is used.
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{ // クイズ属性変更処理は、両者で状態が一致するべきタイミングで行われるため共通シードが使える.
			UnityEngine.Random.seed = EL_Singleton<Coop2PManager>.GetInstance().CurrentTurnStartData.randomSeed;
		}

		// Each position is swapped with a random position anywhere in the array. Example: at loop
		// 0 a draw of 2 turns {0,1,2,3} into {2,1,0,3}.
		int[] numReArrange = {0,1,2,3};
		for(int loop = 0 ; loop < numReArrange.Length; loop++ )
		{
			int numStart = numReArrange[loop];
			int randTarget = UnityEngine.Random.Range(0,numReArrange.Length);
			numReArrange[loop] = numReArrange[randTarget];
			numReArrange[randTarget] = numStart;
		}

		// Candidates are taken in shuffled order, skipping panels already Selected, until
		// `_number` is reached. A null entry or null data ends the whole method with nothing
		// changed.
		for (int i = 0; i < quizInfoList.Length ; ++i)
		{
			//防御用処理
			if (quizInfoList[numReArrange[i]] == null)
			{
				//防衛で相手が切断したなどの時
				return;
			}
			if (quizInfoList[numReArrange[i]].data == null)
			{
				//防衛で相手が切断したなどの時
				return;
			}

			//正解済のが当たったら、もう一度抽選
			if ( quizInfoList [ numReArrange [ i ] ].data.state != QuizData.State.Selected )
			{
				changeIndex.Add(numReArrange[i]);
			}

			if (changeIndex.Count >= _number)
			{
				break;
			}
		}

		//変更する属性が一つも空いていなかったらもう抜けちゃう
		if (changeIndex.Count == 0)
		{
			// If every candidate was already Selected, nothing changes and the panels are not
			// refreshed.
			return;
		}

		//実際にクイズを適応して変換
		int attrCode = _attr;
		for(int i = 0 ; i < changeIndex.Count ; ++i)
		{
			var index = changeIndex[i];

			// 防衛でジャンルの属性を全ランダムにするために.
			if( _attr < 0)
			{
				// A negative `_attr` draws a fresh code for each chosen panel; otherwise each
				// panel gets `_attr`.
				attrCode = GetShuffleAttr(rand_2color, rand3_color, seed);
			}

			//素材変更で何かした場合はつい最近変更したのを優先するために上書きしない
			if ( quizInfoList [ index ].data.supporterId <= 0 &&
                 quizInfoList [ index ].data.quizOverrideInfoID <= 0 &&
				 quizInfoList [ index ].data.exAwakeSupporterId <= 0 &&
                 ( EL_Singleton<GameManager>.I.IsDefender() == false || quizInfoList[index].data.HasValidCoopOverrideQuizInfo() == false ) )
			{
				quizInfoList [ index ].data.attr = attrCode;

				// The panel's sphere and circle sprite is updated immediately, but only for
				// entries that pass the same skip rule as the other attribute methods.
				SetGenreSphereAndCircleSprite ( index, attrCode );
			}

		}

		changeIndex.Clear();

        // パネルの見た目も更新しておく.
		SetupStickPanelFromChangeQuizAttr();
		if( m_panelController != null )
		{
			m_panelController.SetupStickPanelFromChangeQuizAttr();
		}
	}

	/// <summary>
	/// Raidでスペシャルスキル発動した場合のクイズ属性変更.
	/// </summary>
	/// <param name="attr1">ジャンル1のタグ.</param>
	/// <param name="attr2">ジャンル2のタグ.</param>
	/// <param name="attr3">ジャンル3のタグ.</param>
	/// <param name="attr4">ジャンル4のタグ.</param>
	private void RaidChangeQuizAttr(int attr1, int attr2, int attr3, int attr4)
	{
		// Changes are made only when there are at least 4 panels. Panels 0 to 3 take attr1 to
		// attr4, and any later panel keeps the initial value attr1. In defender mode, entries with
		// a valid coop override are skipped.
		if (m_genrePanelObj.Length >= 4)
		{
			for (int i = 0; i < m_genrePanelObj.Length; ++i)
			{
				// マルチは好きなジャンルのクイズに値が変更されると困るので変えちゃだめ
				if ( EL_Singleton<GameManager>.I.IsDefender() && quizInfoList [ i ].data.HasValidCoopOverrideQuizInfo () == true )
				{
					continue;
				}

				int attr = attr1;
				switch (i)
				{
					case 0:
					{
						attr = attr1;
						break;
					}
					case 1:
					{
						attr = attr2;
						break;
					}
					case 2:
					{
						attr = attr3;
						break;
					}
					case 3:
					{
						attr = attr4;
						break;
					}
				}

				quizInfoList[i].data.attr = attr;
			}
		}

		// Here the flash plays after the change, and even when nothing changed; the stick panels
		// are not refreshed by this method.
		ChangeQuizAttrFlash();
	}
}
