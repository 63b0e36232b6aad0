/*
 * Handles several battle-side quiz flows that share state on this manager. It starts a massive
 * raid either by playing a helper-attack effect that applies the helpers' damage to the boss, or
 * by going straight to the default encounter with the boss at its current HP. It hides and
 * restores the answer window renderers from a saved snapshot. It rewinds an answered quiz by
 * undoing counters, logs and backups, putting the quizzes back at the front of the stack and
 * re-entering genre selection through a staged action list whose steps clear
 * m_isProcessingRewindQuizAction when they finish. It also plays the coroutine effects that freeze
 * and unfreeze the answer timer, and it provides panel-piece swing and enemy-selection helpers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



using Quiz;

/// <summary>
/// クイズを管理するクラス
/// </summary>
public partial class QuizManager : EL_Singleton<QuizManager>
{
	#region Mashive Raid

	/// <summary>
	/// Picks one of two start paths. If the start asset is found and the controller's Initialize
	/// returns true, the state becomes MassiveRaidHelperAttack, the first callback applies the
	/// helpers' damage and the second resumes the turn. Otherwise the boss HP is set to
	/// currentBossHp once the enemies load, and the default encounter runs.
	/// </summary>
	private void InitializeMassiveRaid()
	{
		MassiveRaidData data = EL_Singleton<GameManager>.I.GetMassiveRaidData();

		// Cleared first so the default-encounter branch is taken whenever the effect object cannot
		// be made.
		m_isPlayMassiveRaidHelperAttack = false;

		EnemyManager emyMan	= EnemyManager.GetInstance();

		if ( data.IsPlayBattleStartAsset() == true )
		{
			// 玉砕レイド用バトル演出エフェクト
			string startAssetName = "msr_" + data.battleStartAssetName;
			// The resource name gets the "msr_" prefix, so a battleStartAssetName of "X" looks up
			// "msr_X".
			GameObject startAssetObj = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateFromResourceHolder( startAssetName );
			if ( startAssetObj != null )
			{
				var crl = startAssetObj.AddComponent<MassiveRaidStartEffectController>();
				// The flag takes Initialize's return value. The two lambdas are handed to the
				// controller: the first applies the damage and the second records the turn
				// baseline, re-enables the camera and starts the turn.
				m_isPlayMassiveRaidHelperAttack = crl.Initialize( data.helpPlayerNum, ()=>
					{
						// This is the HP the helpers removed between the two snapshots, e.g.
						// lastBossHp 10000 and currentBossHp 7000 give 3000.
						int damageValue = data.lastBossHp - data.currentBossHp;
						Enemy massiveRaidBoss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
						if ( massiveRaidBoss != null )
						{
							// attr -1 is the "no attribute" value noted below, and the damage is
							// passed in as a constant amount.
							massiveRaidBoss.AddExternalConstDamage( new Enemy.Damage(){
								val		= damageValue,
								// 属性はNone
								attr	= -1,
							}, false );

							// クエスト達成条件用のパラメータセット
							EL_Singleton<QuestManager>.I.SubMissionParams.AddTotalDamage( -damageValue );
						}

					}, ()=> 
					{
						// バトル開始時の状態を記録
						emyMan.SetTurnStartHP();
						// Both the turn-start HP and the used-skill list are taken after the
						// helper damage, so the first turn's baseline includes it.
						emyMan.ClearTurnUsedSkill();

						// カメラを戻す
						EL_Singleton<GameManager>.I.BattleCamera.gameObject.SetActive( true );
			
						// ターン開始の処理を始める
						SetupTurnStart( false );
					});
			}
		}

		// Helper-attack path: the camera is parked at the encounter end position and disabled. It
		// stays disabled until the effect's second callback turns it back on.
		if ( m_isPlayMassiveRaidHelperAttack == true )
		{
			// まだ始まっていない
			EL_Singleton<DeckManager>.GetInstance().CardApear( 0f );

			// カメラ位置を戻しておく
			float cameraZ = !emyMan.IsExtensionEnemy() ? ENCOUNT_CAMERA_END_POS_Z : ENCOUNT_CAMERA_END_POS_Z_EX;
			// The camera position and rotation are reset before it is disabled.
			Transform camTrans = EL_Singleton<GameManager>.I.BattleCamera.transform;
			camTrans.position = new Vector3( 0.0f, 0.0f, cameraZ );
			camTrans.rotation = Quaternion.identity;
			camTrans.gameObject.SetActive( false );
		
			// エネミーがロードされるまでの間待ち
			StartCoroutine( Utils.WaitForUpdateFunction( IsReadyEnemyList,()=>
			{
				// 終わる直前のHPをセット
				Enemy boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
				// A missing boss simply skips the HP setup.
				if ( boss != null )
				{
					boss.SetHP( data.lastBossHp );
					boss.UpdateHPGaugeFromQuizManager();
				}
			}));

			// The state is switched at once, while the enemy-load wait keeps running in the
			// background.
			SetState( State.MassiveRaidHelperAttack );
		}
		else
		{
			// Direct path: the boss gets the HP it had when the player joined. The turn-start HP
			// is recorded after SetHP so the baseline matches the shown gauge.
			StartCoroutine( Utils.WaitForUpdateFunction( IsReadyEnemyList,()=>
				{
					// バトルに参加したときのHPをセット
					Enemy boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
					if ( boss != null )
					{
						boss.SetHP( data.currentBossHp );
						boss.UpdateHPGaugeFromQuizManager();
					}

					// バトル開始時の状態を記録
					emyMan.SetTurnStartHP();
					emyMan.ClearTurnUsedSkill();
				}));

			// No helper effect is played here, so the normal encounter sequence handles the battle
			// start.
			InitializeDefaultEncount();
		}
	}

	/// <summary>
	/// Readiness is judged only by the first enemy's param being set, so enemys must hold at least
	/// one element.
	/// </summary>
	private bool IsReadyEnemyList()
	{
		Enemy e = EL_Singleton<EnemyManager>.I.enemys[0];
		return (e.param != null);
	}

	#endregion
	

	#region Answer Window

	/// <summary>
	/// Returns false when no NpcManager exists, so the answer window stays visible by default.
	/// </summary>
	private static bool NeedHideAnswerWindow()
	{
		var npcm = EL_Singleton<NpcManager>.GetInstance();
		if ( npcm == null )
		{
			return false;
		}

		return npcm.NeedHideAnswerWinow();
	}

	/// <summary>
	/// Both targets are guarded by isHiding, so repeated calls with the same value do nothing.
	/// </summary>
	public void SetActiveAnswerWindowsRendering( bool isActive )
	{
		if ( isActive )
		{
			this.UnhideAnswerWindowAndChildren();
		}
		else
		{
			this.HideAnswerWindowAndChildren();
		}
	}

	/// <summary>
	///  回答ウィンドウと子要素のレンダラーを非表示にする
	/// </summary>
	private void HideAnswerWindowAndChildren()
	{
		// Hiding twice would overwrite the snapshot with all-false values, so a second hide is
		// refused.
		if ( this.isHiding )
		{
			// 既に非表示中
			return;
		}
		// Without the parent renderer nothing is recorded and isHiding stays false.
		if ( this.AnswerWindow == null || this.AnswerWindow.renderer == null )
		{
			// 非表示にしたいレンダラーないので以下略
			return;
		}

		//-----------------------
		// 現在の表示状態を記録
		//-----------------------
		this.m_answerWindowChildrenRenderers = this.AnswerWindow.GetComponentsInChildren< Renderer >();
		// One extra slot holds the parent's state at the end, e.g. 5 child renderers give 6 slots
		// with index 5 for the parent. GetComponentsInChildren also returns the window's own
		// renderer.
		this.m_lastAnswerWindowsEnables = new bool[ this.m_answerWindowChildrenRenderers.Length + 1 ];
		// The second bound is the tighter one. Null entries leave their slot at the default false.
		for ( int i = 0;  i < this.m_lastAnswerWindowsEnables.Length && i < this.m_answerWindowChildrenRenderers.Length;  i++ )
		{
			// 子供のレンダラーの表示状態を記録
			if ( this.m_answerWindowChildrenRenderers[ i ] == null )
			{
				// nullなら記録する意味ないので以下略
				continue;
			}
			// The enabled state is recorded before anything is turned off, so the later restore
			// brings back each renderer's own state rather than forcing it on.
			this.m_lastAnswerWindowsEnables[ i ] = this.m_answerWindowChildrenRenderers[ i ].enabled;
		}
		// 親のレンダラーの表示状態を記録
		this.m_lastAnswerWindowsEnables[ this.m_lastAnswerWindowsEnables.Length - 1 ] = this.AnswerWindow.renderer.enabled;

		//--------------
		// レンダラー非表示
		//--------------
		this.AnswerWindow.renderer.enabled = false;
		// Turns off every non-null renderer found, in the same order used for the snapshot.
		for ( int i = 0; i < this.m_answerWindowChildrenRenderers.Length; i++ )
		{
			if ( this.m_answerWindowChildrenRenderers[ i ] == null )
			{
				continue;
			}
			this.m_answerWindowChildrenRenderers[ i ].enabled = false;
		}

		// The flag is set only after the snapshot is complete, so Unhide can trust both arrays.
		this.isHiding = true;
	}

	/// <summary>
	/// 回答ウィンドウと子要素のレンダラーの表示状態を戻す
	/// </summary>
	private void UnhideAnswerWindowAndChildren()
	{
		// Does nothing unless a hide actually happened.
		if ( !this.isHiding )
		{
			// 非表示にしていない
			return;
		}
		// Without a snapshot, only the flag is cleared and the renderers are left as they are.
		if ( this.m_answerWindowChildrenRenderers == null || this.m_lastAnswerWindowsEnables == null )
		{
			this.isHiding = false;
			return;
		}

		//----------------
		// 表示状態を元に戻す
		//----------------
		for ( int i = 0;  i < this.m_lastAnswerWindowsEnables.Length &&
						  i < this.m_answerWindowChildrenRenderers.Length;  i++ )
		{
			// Null entries are skipped, as they were when the snapshot was taken.
			if ( this.m_answerWindowChildrenRenderers[ i ] == null )
			{
				// 子供の要素がnullだった場合
				continue;
			}

			// Index i lines up with the index used during hiding because the same renderer array
			// is reused.
			this.m_answerWindowChildrenRenderers[ i ].enabled = this.m_lastAnswerWindowsEnables[ i ];
		}
		// 親の表示状態も戻す
		if ( this.AnswerWindow != null && this.AnswerWindow.renderer != null )
		{
			// The last slot holds the parent's original state, and it is restored only if the
			// window still exists.
			this.AnswerWindow.renderer.enabled = this.m_lastAnswerWindowsEnables[ this.m_lastAnswerWindowsEnables.Length - 1 ];
		}

		// Cleared last so the next hide takes a fresh snapshot.
		this.isHiding = false;
	}

	#endregion
	
	
	/// <summary>
	/// ドラッグ可能にする前の一時パネル設定を元の状態に戻す
	/// </summary>
	void RewindQuiz()
	{
		//--------------
		// ゲーム状態
		//--------------

		List<QuizData>	additionalCurrentQuizList = new List< QuizData >();
		// This local shadows the field of the same name. Index 0 is always currentQuiz, and in
		// multiple mode the field's quizzes follow in their stored order.
		additionalCurrentQuizList.Add( this.currentQuiz );
		if ( this.m_IsMultipleQuiz && this.additionalCurrentQuizList != null )
		{
			// マルチプルクイズ
			additionalCurrentQuizList.AddRange( this.additionalCurrentQuizList );
		}

		//-----------------------------
		// インデックスを小さい順に並び変える
		//-----------------------------
		List<QuizData>	rewindingQuizList = new List< QuizData >();
		// In multiple mode the quizzes are reordered by panel index. tmpDic maps each panel index
		// to its position in the selection order, and SortedDictionary yields the keys in
		// ascending order. For example, selectIndexList {2,0,-1} gives tmpDic {0:1, 2:0} and a
		// rewinding list of [list[1], list[0]].
		if ( this.m_IsMultipleQuiz )
		{
			// マルチプルクイズ
			if ( this.m_panelController != null )
			{
				//---------------------
				// 最初に選択したインデックスの順番に並び変える
				//---------------------
				int[]					selectIndexList = this.m_panelController.GetSelectPanelIndexList();
				// Panel indices are the keys, so the iteration order is ascending panel index.
				SortedDictionary<int,int>	tmpDic = new SortedDictionary<int, int>();

				int count = selectIndexList.Length;
				for ( int i = 0; i < count; i++ )
				{
					int panelIndex = selectIndexList[ i ];
					// Negative entries mark unselected slots and are skipped.
					if ( panelIndex < 0 )
					{
						continue;
					}

					// A panel index that appears twice keeps only its first selection position.
					if ( !tmpDic.ContainsKey( panelIndex ) )
					{
						tmpDic.Add( selectIndexList[i], i );
					}
				}

				//-----------------------------
				// インデックスを小さい順に格納
				//-----------------------------
				foreach ( var key in tmpDic.Keys )
				{
					// The value is a selection position, used as an index into the local quiz
					// list.
					int index = tmpDic[ key ];
					// Positions outside the quiz list are dropped instead of throwing.
					if ( index < 0 || index >= additionalCurrentQuizList.Count )
					{
						continue;
					}

					QuizData data = additionalCurrentQuizList[ index ];
					rewindingQuizList.Add( data );
				}
			}
			else
			{
				// 一応落としそうになるのでパネルがなくても最低限クイズをいれちゃう
				int count  = additionalCurrentQuizList.Count;
				for ( int i = 0;  i < count;  ++i )
				{
					QuizData data = additionalCurrentQuizList[ i ];
					rewindingQuizList.Add( data );
				}
			}
		}
		else
		{
			// 通常クイズ
			QuizData data = additionalCurrentQuizList[ 0 ];
			// A normal quiz rewinds only currentQuiz.
			rewindingQuizList.Add( data );
		}


		// 答えたクイズの数を算出する
		int number = 1;
		if ( this.m_IsMultipleQuiz )
		{
			number += this.GetMultipleQuizCurrentQuizNum();
		}

		// 答えたクイズの数だけクイズ数を戻しておく
		this.QuizNum -= number;

		// ログデータを戻す
		for ( int i = 0;  i < number;  i++ )
		{
			// Guards against number exceeding the collected quizzes.
			if ( i >= additionalCurrentQuizList.Count )
			{
				continue;
			}
			// Logs are rewound before RewindQuizData runs, because RewindQuizLog reads isCollect
			// to decide whether to lower the correct count and RewindQuizData clears it.
			this.RewindQuizLog( additionalCurrentQuizList[ i ] );
		}


		//----------------
		// クエスト管理データ
		//----------------
		#region Rewind.PlayersStatus

		// バックアップしたデータを復元
		if ( PlayersStatus.IsValid() )
		{
			// Restores the backed-up log data and lowers the battle turn and total clear turn by
			// one each.
			PlayersStatus ps = PlayersStatus.GetInstance();
			ps.RestoreBackupUserPvnLogData();
			ps.DecrementCurrentBattleTurn();
			ps.DecrementTotalClearTurn();
		}

		// マルチプルクエスト用
		if ( this.m_IsMultipleQuiz )
		{
			// The multiple stick total is lowered once per extra quiz, matching the extras counted
			// above.
			int cnt = this.GetMultipleQuizCurrentQuizNum();
			for ( int i = 0;  i < cnt;  i++ )
			{
				PlayersStatus.GetInstance().DecrementTotalMultipleStick();
			}
		}

		#endregion

		//-------- END: GAME_RUNNING_STATE --------
		
		#region Rewind.QuestManager
		//------- START: QUEST_MANAGER --------

		QuestManager qm = QuestManager.GetInstance();
		if ( qm != null )
		{
			// Sub-mission data goes back to its backup, and this step is skipped without a
			// QuestManager.
			qm.RestoreBackupQuizSubmissionData();
		}


		#endregion

		// Resets result flags and state on each rewound quiz.
		int rewindedCount = rewindingQuizList.Count;
		for ( int i = 0;  i < rewindedCount;  ++i )
		{
			this.RewindQuizData( rewindingQuizList[ i ] );
		}

		// スタックの先頭に戻す
		for ( int i = rewindedCount-1;  i >= 0;  --i )
		{
			// Inserting from the last element at index 0 keeps the list order at the stack front:
			// [a,b] inserts b, then a, giving [a,b,...].
			this.quizStack.Insert( 0, rewindingQuizList[ i ]  );
		}

		// スタックIDの再計算
		foreach ( QuizManager.QuizInfo qi in quizInfoList )
		{
			// Stack ids of existing entries shift by the number of prepended quizzes, e.g. 2
			// rewound turns stackId 0 into 2. An id of -1 means no stack entry and is left
			// unchanged.
			if ( qi.stackId >= 0 )
			{
				qi.stackId += rewindedCount;
			}
		}


		//---------------------
		// 次のクエストへ進められないように調整
		//---------------------
		QuestData qd = GameManager.I.GetCurrentQuestData();
		if ( qd != null )
		{
			// Records one more use of the RewindQuiz awake skill on the current quest data.
			int useCount = qd.GetCountUseAwakeSkill( (int)SkillData.AwakeType.RewindQuiz );
			qd.SetCountUseAwakeSkill( (int)SkillData.AwakeType.RewindQuiz, useCount + 1 );
		}

		// 解答券の復帰対処
		if ( this.currentQuiz != null && this.currentQuiz.exAwakeSupporterId != 0 && DeckManager.I.GetExAwakeSupporter() != null )
		{
			// とりあえず消えているはずの解答券をキャンセルするように記録を更新しておく
			DeckManager.I.GetExAwakeSupporter().SetDependQuizId( this.currentQuiz.id );
		}


		//---------------------
		// タワーでの早押し設定
		//---------------------
		if ( GameManager.I.IsTournament() )
		{
			// Tower battles pick the manager by mode: HIGH_QUIZ uses EventPvnBattleManager and
			// every other mode uses PvnBattleManager. Both reset to the initial state, close the
			// clear window, destroy the window and restore the start position.
			var excMode = GameManager.I.GetPvnExMode();

			switch ( excMode )
			{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
				{
					// 最初のプレイヤースタートに戻す
					if ( EventPvnBattleManager.GetInstance() != null )
					{
						EventPvnBattleManager evtPvnMan = EventPvnBattleManager.GetInstance();
						evtPvnMan.SetState( EventPvnBattleManager.STATE_INIT );
						evtPvnMan.CloseClearWindow();
						evtPvnMan.DestroyFlactalWindow();
						evtPvnMan.SetStartPosition();
					}
				}break;
				default:
				{
					// 最初のプレイヤースタートに戻す
					if ( PvnBattleManager.IsValid() )
					{
						PvnBattleManager pvnMan = PvnBattleManager.GetInstance();	
						pvnMan.SetStateByOutSide( PvnBattleManager.STATE.IDLE );
						pvnMan.CloseClearWindow();
						pvnMan.DestroyFlactalWindow();
						pvnMan.SetStartPosition();
					}
				}break;
			}	
		}
	}

	/// <summary>
	/// Returns a quiz to its never-shown state, with all result flags false. Null is ignored.
	/// </summary>
	public void RewindQuizData( QuizData quizData )
	{
		if ( quizData == null )
		{
			return;
		}

		quizData.isCollect		= false;
		quizData.isExcellent	= false;
		quizData.isBoostAttr	= false;
		quizData.state			= QuizData.State.NotAppear;
	}

	/// <summary>
	/// Scans the log from newest to oldest and removes only the first entry matching id, type and
	/// genreId. The total answer count is lowered even when no entry matches, and the correct count
	/// is lowered only while isCollect is still true. Null is ignored.
	/// </summary>
	public void RewindQuizLog( QuizData quizData )
	{
		if ( quizData == null )
		{
			return;
		}

		// 解答ログの復帰
		PlayersStatus ps = PlayersStatus.GetInstance();
		int count = ps.quizLog.Count;
		for ( int i = count - 1;  i >= 0;  i-- )
		{
			QuizLogData log = ps.quizLog[ i ] as QuizLogData;
			if ( log == null )
			{
				continue;
			}
			if ( log.quizId == quizData.id && log.quizType == quizData.type && log.genreId == quizData.genreId )
			{
				// 復帰したクイズの解答ログを除外する
				ps.quizLog.RemoveAt( i );
				break;
			}
		}

		// ついでに解答数を減らしておく
		ps.DecrementTotalAnswerCnt();
		if ( quizData.isCollect )
		{
			ps.DecrementTotalCorrectCnt();
		}
	}

	/// <summary>
	/// 解答をやり直すときの処理を記録しておく
	/// </summary>
	private void SetupRewindQuizActionList()
	{
		// The list is reused between rewinds, so it is cleared rather than reallocated.
		if ( this.m_rewindQuizActionList != null )
		{
			this.m_rewindQuizActionList.Clear();
		}
		else
		{
			this.m_rewindQuizActionList = new List< System.Action >();
		}

		//--------------------
		// 答える前の状態に戻す
		//--------------------

		System.Action processing01 = () => {
			// デッキの戻しに時間がかかるので少し待たせておく
			StartCoroutine( Utils.DelayMethod( 1.5f,	()=>
			{
				this.m_isProcessingRewindQuizAction = false;
			}));
		};
		this.m_rewindQuizActionList.Add( processing01 );
		

		System.Action processing02 = () => {
			// もう一度解答券を使えるようにしておく
			EL_Singleton<DeckManager>.I.SetupRewindQuizAwake( ()=>{
				this.m_isProcessingRewindQuizAction = false;
			});
		};
		this.m_rewindQuizActionList.Add( processing02 );


		System.Action processing03 = () => {
			// ジャンル選択前の状態に戻す
			this.SetupRewindTurnStart();
			// パネルの移動にちょっと時間がかかるので少し待たせておく 03
			StartCoroutine( Utils.DelayMethod( 2f, ()=>
			{
				this.m_isProcessingRewindQuizAction = false;
			}));
		};
		this.m_rewindQuizActionList.Add( processing03 );

		// パネルの移動
		System.Action processing04 = () => {
			// ジャンルパネル再生成と移動
			this.SetupRewindGenrePanel();
		};
		// Step 4 rebuilds the genre panels and clears no flag of its own here.
		this.m_rewindQuizActionList.Add( processing04 );
	}

	/// <summary>
	/// Tweens the answer window, UI panel and deck back to their pre-answer positions and plays the
	/// background clip backwards.
	/// </summary>
	private void SetupRewindTurnStart()
	{
		// マルチプルクイズ
		if ( this.m_IsMultipleQuiz && this.m_MultipleQuizUI != null )
		{
			// The multiple quiz UI is reset only when that mode is active and the UI exists.
			this.m_MultipleQuizUI.ResetUI();
		}

		// 回答ウィンドウを元の位置に戻す
		if ( this.pos_AnswerWindow.y != this.transform.localPosition.y )
		{
			// The answer window moves only when pos_AnswerWindow.y differs from this object's
			// local y.
			iTween.MoveTo( this.AnswerWindow, iTween.Hash(
				"y",				this.pos_AnswerWindow.y,
				"time",				0.5f,
				"isLocal",			true,
				"easetype",			iTween.EaseType.easeInOutQuart,
				"absoluteapply",	true
			) );
		}

		// UIを元の位置に戻す
		GameObject animUIPanel = this.GetTargetUIPanel();
		// The UI panel returns to local y 0 over 0.5 seconds.
		iTween.MoveTo( animUIPanel,  iTween.Hash(
			"isLocal",			true,
			"y",				0.0f,
			"time",				0.5f,
			"easetype",			iTween.EaseType.easeInOutQuart,
			"absoluteapply",	true
		) );

		// カードを元の位置に戻す
		iTween.MoveTo( EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash(
			"y",				130f,
			"islocal",			true,
			"time",				PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
			"easetype",			iTween.EaseType.easeInOutQuart,
			"absoluteapply",	true
		) );

		// 背景を起動する
		string inCollectClipName = this.InCollect.animation.clip.name;
		// Playing backward means starting at the clip's length with speed -1.
		float endTime = this.InCollect.animation.clip.length;
		this.InCollect.animation[ inCollectClipName ].time = endTime;
		this.InCollect.animation[ inCollectClipName ].speed = -1;
		this.InCollect.animation.Play();
	}

	/// <summary>
	/// Hides the answer boards, clears the ex-awake supporter visuals, restores camera and deck,
	/// and tells both controllers that the turn start was rewound.
	/// </summary>
	private void SetupRewindGenrePanel()
	{
		// 〇✕━ボードを消す
		this.Panel.gameObject.SetActive( false );

		if ( this.Panel_ExAwSpt != null )
		{
			this.Panel_ExAwSpt.SetActive( false );
		}

		// 解答券を使っていた場合は 解答券クイズ用の背景とラインを消す
		if ( this.IsExAwakeSupporterQuiz() )
		{
			this.ResetExAwakeSupporterQuizEffect( true );
		}
		// --------------

		this.ResetExAwakeSupporterAnswerWindow();

		//--------------
		// 表示状態
		//--------------
		// 背景の戻しアニメーションの消去
		string inCollectClipName = this.InCollect.animation.clip.name;
		// Undoes the reversed clip setup from SetupRewindTurnStart so the next normal play runs
		// forward from 0.
		this.InCollect.animation[ inCollectClipName ].time = 0.0f;
		this.InCollect.animation[ inCollectClipName ].speed = 1;

		//--------------
		// カメラ
		//--------------
		this.PlayCameraToDefault();


		//--------------
		// カード周り
		//--------------
		DeckManager.GetInstance().HideDeck( DeckManager.DeckHideType.GenreSelect );

		// ターンがリセットされたので、行動カードの状態を直す
		DeckManager.GetInstance().SetAllIdle();


		//--------------
		// 各コントローラー
		//--------------
		if ( this.m_quizController != null )
		{
			// Each controller is told only if it exists.
			this.m_quizController.RewindQuizTurnStartProgress();
		}
		if ( this.m_panelController != null )
		{
			this.m_panelController.RewindQuizTurnStartProgress();
		}
	}

	/// <summary>
	/// クイズがリトライボタンで戻された後、GenreEntryが始まるまでの再生成処理
	/// 主に、ジャンル決定して戻した時に発火する。リトライモードでは発火しないのでジャンル決定してなかった時はちゃんとキャラを消すように設定。問題は無いはず
	/// </summary>
	public void SetupRewindQuizGenreEntry( bool isMultipleQuiz )
	{
		// Rebuilds genre selection after a rewind: it destroys the question, refreshes tower clear
		// checks, refills emptied panels from the stack, then brings the panels in.
		GameManager gm = GameManager.GetInstance();

		// The old question object is destroyed and its reference cleared so a new one can be made.
		if ( this.m_question != null )
		{
			// 問題の破棄
			Destroy( this.m_question.gameObject );
			this.m_question = null;
		}

		// 巻き戻したとき、APが回復してれば UI を更新
		if ( gm.IsTournament() )
		{
			var excMode = GameManager.I.GetPvnExMode();

			switch ( excMode )
			{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:	// 単なるタワー
					{
						if ( EventPvnBattleManager.GetInstance() != null )
						{
							// In tower battles the clear state of the players is checked again
							// after the rewind, using the same mode split as RewindQuiz.
							EventPvnBattleManager.GetInstance().CheckClearPlayer();	
						}
					}break;
				default:
					{
						if ( PvnBattleManager.IsValid() )
						{
							PvnBattleManager.GetInstance().CheckClearPlayer();	
						}
					}break;
			}
		}
		
		//--------------
		// PanelMove
		//--------------
		Utils.DeactivateChildren( this.m_genreSelect, true );
		// Children are deactivated first, then the panel active states and quiz type are
		// reapplied.
		this.SetupGenrePanelActive();

		this.CheckQuizTypeActive();

		int panelCount = this.m_genrePanelObj.Length;
		// Panel colours and boost effects are reset on every genre panel.
		for ( int i = 0; i < panelCount; i++ )
		{
			this.FixGenreColor( i );
			this.RemoveBoostEffect( i );
		}

		// Ends as the last panel whose stackId is -1, or 0 if there is none.
		int restartGenreIndex = 0;
		
		for ( int i = 0, count = m_genrePanelObj.Length; i < count; i++ ) 
		{
			m_genrePanelObj[ i ].transform.localScale = Vector3.one;

			// Only panels without a stack entry are refilled. quizInfoList is indexed by panel, so
			// it must be at least as long as m_genrePanelObj.
			if ( this.quizInfoList[ i ].stackId == -1 ) 
			{
				// 次に進ませるジャンルパネルの選定
				restartGenreIndex = i;

				if ( this.quizInfoList[ i ].data != null )
				{
					// The old quiz's type is passed with false before its data is cleared.
					this.CheckCurrentQuizCount( this.quizInfoList[ i ].data.type, false );
				}
				this.quizInfoList[ i ].data = null;

				// If the first refill call returns false, it is retried with the last argument set
				// to true.
				bool ret = this.SetNextQuizFromQuizStack( i, false, false );
				if ( !ret )
				{
					this.SetNextQuizFromQuizStack( i, false, true );
				}
			}
		}

		DeckManager.GetInstance().DestroyASLabelAnimation();
		DeckManager.GetInstance().ClearParameter();
		this.CheckGenreSphereAndCircleAddActive();
		this.CheckOverrideQuiz();

		// Single quiz: the panel controller moves panels to restartGenreIndex. Its callback then
		// enables the cards and buttons, clears the processing flag and runs the completion for
		// all four panels.
		if ( !isMultipleQuiz )
		{
			if ( this.m_panelController != null )
			{
				this.m_panelController.RequestRewindQuizPanelMove( restartGenreIndex, ()=>
				{
					this.m_panelController.GenreEntryProgress();
					DeckManager.GetInstance().SetEnableAllCardButton( true );
					this.ResetPanelButtonEnable();
					this.m_isProcessingRewindQuizAction = false;	// 処理完了

					for ( int i = 0;  i < 4;  i++ )
					{
						this.OnCompleteRewindQuizGenreEntry( i );
					}
				});
			}
		}
		else
		{
			// ゴリ押しで統一
			const float PANEL_IN_TIME		= 0.25f;
			#region addpos.adjust.data
			// Multiple quiz: all four panels snap to their start positions and tween to their end
			// positions over 0.25 seconds.
			Vector3		ADD_POS				= Vector3.zero;	// これをずらすとクイズパネルの出現位置もずれてしまうのでおすすめしません
			#endregion
			
			for ( int i = 0; i < 4; i++ )
			{
				// The support panel is refreshed before the panel starts moving.
				this.m_genrePanel[ i ].RefreshSupportPanel();
				
				GameObject obj = this.m_genrePanelObj[ i ];
				// Stopping any running tween first keeps two tweens from moving the same panel.
				iTween.Stop( obj.gameObject, true );
				obj.transform.position = GENRE_START_POS_ARRAY[ i ] + ADD_POS;
				// iTween calls OnCompleteRewindQuizGenreEntry by name with i on this object, so
				// renaming that method breaks the link.
				iTween.MoveTo( obj.gameObject, iTween.Hash(
					"islocal",			false,
					"position",			GENRE_END_POS_ARRAY[ i ] + ADD_POS,
					"time",				PANEL_IN_TIME,
					"easetype",			iTween.EaseType.easeInOutQuart,
					"oncompletetarget",	this.gameObject,
					"oncompleteparams",	i,
					"oncomplete",		"OnCompleteRewindQuizGenreEntry",
					"absoluteapply",	true,
					"absolutecomplete",	true
				) );
				
				// Buttons stay disabled until the completion for that panel re-enables them.
				obj.GetComponent<EX2D_Button>().ButtonEnable = false;
			}
		}

		//------------------
		// コントローラー
		//------------------
		if ( this.m_panelController != null )
		{
			// Runs in both paths. In the single-quiz path it also runs again from the move
			// callback.
			this.m_panelController.GenreEntryProgress();
		}
	}


	/// <summary>
	/// Per-panel completion. It needs quizInfoList[index].data to be non-null because it reads the
	/// quiz type.
	/// </summary>
	private void OnCompleteRewindQuizGenreEntry( int index )
	{
		GameObject obj = this.m_genrePanelObj[ index ];
		obj.GetComponent<EX2D_Button>().ButtonEnable = true;

		//----------------
		// 以前の設定を復帰させる
		//----------------
		QuizManager.QuizInfo	quizInfo	= this.quizInfoList[ index ];
		QuizData				quizData	= quizInfo.data;
		bool					isNewTypePanel	= this.IsNewQuizPanelType( (Quiz.Type)quizData.type );

		// Special panels replay their appear effect.
		if ( quizData.HasSpecailPanel )
		{
			this.InvokeSpPanelAppearEffect( quizData, obj, isNewTypePanel, false );
		}
		
		// ジャンル円はしばらくくるくるしてから列へ
		this.PlayLoopRotationGenreCircle( index );
		
		// 通常クイズパネルのみ 出題数 カウントアニメーション開始
		if ( this.m_canDisplayQuizAccuracyRate )
		{
			// The accuracy animation plays only when accuracy display is allowed.
			m_AccurancyRateObj[ index ].GetComponent<QuizGenrePanelAccurancyRate>().PlayAnswerRatioAnimation();
		}


		// Panel 3 is the last of the four, so its completion clears the processing flag.
		if ( index == 3 )
		{
			// 全てのパネルが出現し終わったら
			// 処理完了
			this.m_isProcessingRewindQuizAction = false;
		}
	}



	#region Freeze Answer Time

	/// <summary>
	///	解答制限時間が止まっているかのフラグ取得
	/// </summary>
	public bool IsFreezingAnswerTime { get { return m_isFreezingAnswerTime; } }

	/// <summary>
	///	解答制限時間を停止することが可能かのフラグ取得
	/// </summary>
	public bool FreezableAnswerTime( )
	{
		// 既に止まっているか受け
		if ( m_isFreezingAnswerTime )
		{
			// Checks in order: already frozen, defender battle, coop 2P, then a missing
			// DeckManager each refuse. If all pass, the result depends on whether any card has a
			// CountStop buff.
			return false;
		}
		// 防衛戦ならだめ
		else if ( GameManager.I.IsDefender() )
		{
			return false;
		}
		// 協力プレイなら使えない
		else if ( GameManager.I.IsCoop2P() )
		{
			return false;
		}
		// 管理クラスがなかったらだめ
		else if ( !DeckManager.IsValid() )
		{
			return false;
		}
		// カードにスキルがあるかでだめ
		return DeckManager.GetInstance().ExistsCardHasBuff( Card.BuffType.CountStop );
	}


	/// <summary>
	///	解答制限時間を停止演出用オブジェクトの設定
	/// </summary>
	public void SetCountStopPos( GameObject obj )
	{
		// Null objects are ignored. The root "CountStopObject" is created once, as a sibling of
		// this object at COUNTSTOP_ROOT_POS, and reused. Each object placed here is reparented
		// under it and its transform reset.
		if ( obj == null )
		{
			return ;
		}

		if ( m_countStopRootObj == null )
		{
			// ルートがなかったのでルートオブジェクト作る
			m_countStopRootObj = new GameObject( "CountStopObject" );
			m_countStopRootObj.transform.parent = transform.parent;
			m_countStopRootObj.transform.localPosition = COUNTSTOP_ROOT_POS;
		}
		obj.transform.parent = m_countStopRootObj.transform;
		Utils.InitTransform( obj.transform );
	}


	/// <summary>
	///	解答制限時間を停止する演出
	/// </summary>
	public void PlayEableCountStopAnimation( System.Action onComplete = null, Camera userViewCamera = null, bool isSpskill = false )
	{
		// すでに停止中なら何もしなくていい
		if ( m_isFreezingAnswerTime )
		{
			// Already frozen: the callback still runs at once, so callers can always rely on it.
			if ( onComplete != null )
			{
				onComplete();
			}
			return ;
		}

		// Set before the coroutine starts so a second call during the animation returns early.
		m_isFreezingAnswerTime = true;

		var cameraList = new List<Camera>();
		// One effect copy is made per camera: the given camera alone, or the battle and field
		// cameras.
		if ( userViewCamera != null )
		{
			cameraList.Add( userViewCamera );
		}
		else
		{
			cameraList.Add( GameManager.I.BattleCamera );
			cameraList.Add( GameManager.I.FieldCamera );
		}
		StartCoroutine( _PlayEableCountStopAnimation( onComplete, cameraList, isSpskill ) );
	}


	/// <summary>
	///	解答制限時間を動かす演出
	/// </summary>
	public void PlayDisableCountStopAnimation( System.Action onComplete = null, bool isSpSkill = false, bool nonBreak = false )
	{
		// すでに停止中でないなら何もしなくていい
		if ( !m_isFreezingAnswerTime )
		{
			// Not frozen: the callback runs at once and nothing else happens.
			if ( onComplete != null )
			{
				onComplete();
			}
			return ;
		}

		// Cleared synchronously, matching the enable path.
		m_isFreezingAnswerTime = false;

		StartCoroutine( _PlayDisableCountStopAnimation( onComplete, isSpSkill, nonBreak ) );
	}


	public ScreenCameraSetController CurrentScreenCameraSet { get {return m_screenCameraSet;} }

	/// <summary>
	///	解答制限時間を停止の開始演出の再生処理内部
	/// </summary>
	private IEnumerator _PlayEableCountStopAnimation( System.Action onComplete, List<Camera> userViewCameras, bool isSpSkill )
	{
		// Enemy UI is off for the whole effect and turned back on before onComplete.
		SetEnemyUIActivateFlag( false );

		// Skill-effect cleanup and the effect flag are skipped for special skills.
		if ( !isSpSkill )
		{
			// バトルスキル演出フラグの書き込み
			if ( AttackEffectManager.IsValid() )
			{
				AttackEffectManager.GetInstance().SetBattleSkillEffectPlayFlag();
			}

			// 演出中の邪魔になるエフェクトをまとめて消す
			BattleSkillManager.GetInstance().DeleteEffectGameObjectList();
		}

		// BGM一瞬とめる
		SoundManager.GetInstance().PauseBGM();

		// フィールドスキャン
		BattleSkillManager battleSkillManager = BattleSkillManager.GetInstance();

		// リソースをチェックする No.1
		{
			const string ASSETS_NAME = "EF_CountStop_szrmj2qu";
			// The bundle is registered if it is missing, before anything is instantiated from it.
			if ( !battleSkillManager.HasBundleEffectObject( ASSETS_NAME ) )
			{
				battleSkillManager.MakeBundleResourceList( ASSETS_NAME );
			}
		}

		// CountStopの演出をインスタンス化
		GameObject loopCountStopByCameraObj;		// カメラ毎に記述しないといけないもの
		List<GameObject> loopCountStopObjList = new List<GameObject>();	// カメラ毎に記述しないといけないものをまとめる

		foreach ( var camera in userViewCameras )
		{
			// Each copy gets its camera's layer so that camera renders it.
			loopCountStopByCameraObj = battleSkillManager.SearchAndInstantiate( "Root" );
			// 見つからなければおしまい
			if ( loopCountStopByCameraObj != null )
			{
				Utils.SetLayerChildren( loopCountStopByCameraObj, camera.gameObject.layer );
				loopCountStopObjList.Add( loopCountStopByCameraObj );
			}
		}


		// ループオブジェクトの設定
		if ( loopCountStopObjList.Count > 0 )
		{
			// 起動
			foreach ( var obj in loopCountStopObjList )
			{
				// Group配下につける
				SetCountStopPos( obj );
			}
		}

		// スクリーン演出を再生するぞぉ
		{
			// CountStopObject配下のオブジェクトを消したら、さよならするためにアクティブにしておく
			if ( m_loopCountStopObj != null )
			{
				// Any existing loop object is deactivated before the new effect plays.
				m_loopCountStopObj.SetActive( false );
			}
		}

		bool finishFade = false;
		GameObject outScreenCountStopObj = null;
		{
			// CameraSetをそれぞれの34度に配置する
			// ここでインスタンス化
			ScreenCameraSetController screenCameraSet	= InstantiateScreenCameraSet();
			if ( screenCameraSet != null )
			{
				// The camera set is kept in the field but marked with isScreenActive false.
				m_screenCameraSet = screenCameraSet;
				m_screenCameraSet.isScreenActive = false;
			}

			// うすーくなるやつを再生
			outScreenCountStopObj = battleSkillManager.SearchAndInstantiate( "Root_Out_Screen" );		// 画面効果の処理
			// finishFade turns true from the animation callback, or at once if the fade object is
			// missing.
			if ( outScreenCountStopObj != null )
			{
				outScreenCountStopObj.SetActive( true );
				SetCountStopPos( outScreenCountStopObj );
				var outScreenAbc = outScreenCountStopObj.AddComponent<AnimationBundleController>();
				outScreenAbc.Play( () => { finishFade = true; } );
			}
			else
			{
				finishFade = true;
			}
		}


		// キラキラするやつをとめる 残り一回やったら
		// 一回だけ
		int currentTurn = DeckManager.GetInstance().GetMaxTurnExistsBuff( Card.BuffType.CountStop );
		// Remaining CountStop turns decide the break effect: 1 or less (and not a special skill)
		// plays it, e.g. 3 skips it.
		bool isLast =  (currentTurn <= 1) && !isSpSkill;
		bool finishBreak = false;
		GameObject outCountStopObj = null;
		if ( isLast )
		{
			foreach ( var camera in userViewCameras )
			{
				// Only the first camera whose "Root_Out" is found gets the break effect, because
				// the loop breaks after it.
				outCountStopObj = battleSkillManager.SearchAndInstantiate( "Root_Out" );
				if ( outCountStopObj != null )
				{
					Utils.SetLayerChildren( outCountStopObj, camera.gameObject.layer );
					// Group配下につける
					SetCountStopPos( outCountStopObj );

					// アニメーションStart
					outCountStopObj.SetActive( true );
					AnimationBundleController outAnimAbc = outCountStopObj.AddComponent<AnimationBundleController>();
					outAnimAbc.Play( ()=>{finishBreak = true;} );

					// 一発だけ
					break;
				}
			}
			if ( outCountStopObj == null )
			{
				// Nothing to wait for if no break object was made.
				finishBreak = true;
			}
		}
		else
		{
			finishBreak = true;
		}

		// ブレイクまで待機
		while ( (!finishFade && outScreenCountStopObj != null) || (!finishBreak && outCountStopObj != null) )
		{
			yield return null;
		}


		// 演出オブジェクトの削除
		Utils.SafeDestroy( ref outScreenCountStopObj );
		Utils.SafeDestroy( ref outCountStopObj );
		Utils.SafeDestroy( ref m_loopCountStopObj );

		if ( m_screenCameraSet != null )
		{
			GameObject cameraSet = m_screenCameraSet.gameObject;
			// Destroyed through a local copy, so the field itself is not reassigned. Unity's
			// overloaded == makes it compare equal to null once the object is destroyed.
			Utils.SafeDestroy( ref cameraSet );
		}


		SetEnemyUIActivateFlag( true );

		if ( onComplete != null )
		{
			// Runs last, after the cleanup and the enemy UI re-enable.
			onComplete();
		}
	}


	/// <summary>
	/// スクリーンカメラセットのインスタンス化
	/// </summary>
	public ScreenCameraSetController InstantiateScreenCameraSet( bool activeScreen = true, bool activeCamera = true, float cameraDepth = 0f )
	{
		// CameraSetをそれぞれの34度に配置する
		// ここでインスタンス化
		var source = UnityEngine.Resources.Load( SCREEN_CAMERA_SET_PATH )as UnityEngine.GameObject;
		// Loads the prefab from Resources at SCREEN_CAMERA_SET_PATH and returns null if
		// instantiation yields null. It also returns null when the prefab has no
		// ScreenCameraSetController.
		GameObject screenEffectCanvasObj	= GameObject.Instantiate( source )as UnityEngine.GameObject;
		if ( screenEffectCanvasObj == null )
		{
			return null;
		}
			
		ScreenCameraSetController screenController	= screenEffectCanvasObj.GetComponent<ScreenCameraSetController>();
		if ( screenController != null )
		{
			screenController.Initialize( activeScreen, activeCamera, cameraDepth );
		}

		return screenController;
	}



	/// <summary>
	/// 解答制限時間を停止する演出の終了演出
	/// </summary>
	private IEnumerator _PlayDisableCountStopAnimation( System.Action onComplete, bool isSpSkill, bool nonBreak )
	{
		// If no effect root was ever created, only the callback runs.
		if ( m_countStopRootObj == null )
		{
			if ( onComplete != null )
			{
				onComplete();
			}
			yield break;
		}

		// Enemy UI is turned back on here only for a single 3D battle that is not a special skill.
		if ( GameManager.IsValid() && !isSpSkill && GameManager.GetInstance().IsSingle3dBattle() )
		{
			SetEnemyUIActivateFlag( true );
		}

		// BGM再開
		SoundManager.GetInstance().UnPauseBGM();

		// フィールドスキャン
		BattleSkillManager battleSkillManager = BattleSkillManager.GetInstance();

		// リソースをチェックする No.2
		{
			const string ASSETS_NAME = "EF_CountStop_szrmj2qu";
			if ( !battleSkillManager.HasBundleEffectObject( ASSETS_NAME ) )
			{
				battleSkillManager.MakeBundleResourceList( ASSETS_NAME );
			}
		}

		// ループオブジェクトの設定
		if ( m_loopCountStopObj != null )
		{
			// 終わるので開放
			m_loopCountStopObj.SetActive( false );
		}

		if ( m_screenCameraSet != null )
		{
			// カメラのアクティブフラグを落としておく
			m_screenCameraSet.isScreenActive = false;
		}

		// 画面効果から消す演出
		bool finishFade = false;
		GameObject outScreenCountStopObj = battleSkillManager.SearchAndInstantiate( "Root_Out_Screen" );
		if ( outScreenCountStopObj != null )
		{
			// Group配下につける
			outScreenCountStopObj.SetActive( true );
			SetCountStopPos( outScreenCountStopObj );
			AnimationBundleController outScreenAbc = outScreenCountStopObj.AddComponent<AnimationBundleController>();
			outScreenAbc.Play( ()=>{finishFade = true;} );
		}
		else
		{
			finishFade = true;
		}


		// 残り一のときはブレイク
		int currentTurn = DeckManager.GetInstance().GetMaxTurnExistsBuff( Card.BuffType.CountStop, false );
		// Same break rule as the enable path, but the buff count is queried with false, and
		// nonBreak can also suppress the break.
		bool isLast =  (currentTurn <= 1) && !isSpSkill && !nonBreak;
		bool finishBreak = false;
		GameObject outCountStopObj = null;
		if ( isLast )
		{
			outCountStopObj = battleSkillManager.SearchAndInstantiate( "Root_Out" );
			if ( outCountStopObj != null )
			{
				// Group配下につける
				outCountStopObj.SetActive( true );
				SetCountStopPos( outCountStopObj );
				AnimationBundleController outAnimAbc = outCountStopObj.AddComponent<AnimationBundleController>();
				outAnimAbc.Play( ()=>{finishBreak = true;} );
			}
			else
			{
				finishBreak = true;
			}
		}
		else
		{
			finishBreak = true;
		}


		// Same wait as the enable path: a missing object counts as finished.
		while ( (!finishFade && outScreenCountStopObj != null) || (!finishBreak && outCountStopObj != null) )
		{
			yield return null;
		}

		// 演出オブジェクトの削除
		Utils.SafeDestroy( ref outScreenCountStopObj );
		Utils.SafeDestroy( ref outCountStopObj );
		Utils.SafeDestroy( ref m_loopCountStopObj );

		if ( m_screenCameraSet != null )
		{
			GameObject cameraSet = m_screenCameraSet.gameObject;
			Utils.SafeDestroy( ref cameraSet );
		}

		if ( onComplete != null )
		{
			onComplete();
		}
	}

	#endregion

	#region PiecePanelController

	/// <summary>
	/// ScrollQuizにピースターゲットが存在している場合のみ、パネルピースがスイングする処理を呼び出す
	/// </summary>
	/// <param name="index">パネルのインデックス</param>
	private void PlayPanelPieceSwingAnim( int index )
	{
		// Estrella2 is checked before CollectVariousPiece, so at most one controller receives the
		// swing.
		if ( IsEventType( QuestData.AdditionalEventType.Estrella2 ) )
		{
			CollectPieceOfWishController controller	= GetPieceOfWishController( );
			if ( controller != null )
			{
				controller.PlayPanelPieceSwingAnim( index );
			}
		}
		else if ( IsEventType( QuestData.AdditionalEventType.CollectVariousPiece ) )
		{
			CollectVariousPieceQuestController controller	= GetCollectVariousPieceController( );
			if ( controller != null )
			{
				controller.PlayPanelPieceSwingAnim( index );
			}
		}
	}

	#endregion

	#region SelectEnemiesView

	/// <summary>
	/// 選択エネミーリストを見るパネルのキャンセルボタンを押した
	/// </summary>
	public void OnPressedSelectEnemiesViewCancelButton( )
	{
		// SelectEnemiesView以外での呼び出しは受け付けない
		if ( state != State.SelectEnemiesView )
		{
			// Taps outside SelectEnemiesView are ignored, so the cancel flag is only ever set in
			// that state.
			return;
		}
		m_selectEnemiesViewCancelFlag = true;
	}

	/// <summary>
	/// SelectEnemiesView中にエネミータップしたときの処理
	/// ここでは選択リストにエネミーが追加されたりされなかったり
	/// </summary>
	private void OnEnemyTappedInSelectEnemiesView( Enemy tappedEnemy )
	{
		// Both lists must exist, and enemies not in the selectable list are ignored.
		if ( m_selectedEnemiesList == null || m_selectableEnemyList == null ) return;	// 未初期化時は対象外
		if ( !m_selectableEnemyList.Contains( tappedEnemy ) ) return;	// 対象外のタップは通さない

		// Tapping an already selected enemy does nothing, so a tap never removes an enemy from the
		// selection.
		if ( m_selectedEnemiesList.Contains( tappedEnemy ) )
		{
			// 既に選択されていたのなら何もしない
		}
		else
		{
			// 未選択リストにいる場合は追加操作
			OnAddSelectedEnemiesList( tappedEnemy );
		}
	}

	private void SetGenreSellectSupporter( )
	{
		// Only the first supporter is notified of GenreSelect. A null or empty list does nothing.
		var supporterList = DeckManager.GetInstance().GetSupporterList();
		if ( supporterList == null ) return;	// サポーターがいないので対象外
		if ( supporterList.Count > 0 )
		{
			// ジャンル表示時のトリガー通知
			supporterList[0].NotifyQuizStateChange( State.GenreSelect );
		}
	}

	/// <summary>
	/// 操作対象リストにエネミーを追加する
	/// </summary>
	private void OnAddSelectedEnemiesList( Enemy tappedEnemy )
	{
		if ( tappedEnemy == null ) return;	// 対象なしのため操作禁止
		// The list stops growing at the maximum, e.g. with a maximum of 2 and 2 already selected
		// further taps are ignored, and a maximum of 0 blocks every add.
		if ( m_selectedEnemiesList.Count >= m_numMaxCanSelectEnemies ) return;	// リストがいっぱいなので禁止
		m_selectedEnemiesList.Add( tappedEnemy );
	}

	/// <summary>
	/// 全ての操作対象エネミーを消去
	/// </summary>
	private void ClearAllSelectedEnemies( )
	{
		// Needs m_selectedEnemiesList to be non-null.
		m_selectedEnemiesList.Clear();
	}

	/// <summary>
	/// SelectEnemiesViewを開く
	/// </summary>
	public void OpenSelectEnemiesView( SelectEnemiesViewParam param )
	{
		// Needs an EnemyManager. The maximum and the selectable list are taken from param, and the
		// current state is saved before switching so it can be restored later.
		EnemyManager eneman = EnemyManager.GetInstance();
		if ( eneman == null ) return;			// エネミー管理が無いとだめ

		m_numMaxCanSelectEnemies = param.numMaxCanSelect;
		m_selectableEnemyList = param.selectableEnemyList;

		// ----------
		// ステート変更
		// ----------
		m_backupStateForSelectEnemiesView = state;
		// The state switch happens before the routine starts, so taps are accepted from the first
		// frame of the view.
		SetState( State.SelectEnemiesView );

		// ---------
		// 演出の開始
		// ---------
		StartCoroutine( SelectEnemiesViewRoutine( param ) );
	}

	#endregion

}
