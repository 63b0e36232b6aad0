/*
 * Runs the two-player cooperative quiz turn inside QuizManager. Each frame in the quiz state, it
 * first consumes queued socket commands (login, logout, continue) and one queued party attack
 * effect. It then leaves early on game over, while enemies finish dying, or when an awakening
 * skill, a boss kill or a pending member skill takes over. Once the local player's answer is
 * decided, it sends the answer, clears the turn-end flags of connected members, blocks turn
 * stepping and moves to the state that waits for member answers. The other methods build the
 * shared sync snapshot and compute attack damage with combo bonuses. They also place member answer
 * cursors for four-choice and JudgeGroup quizzes, and handle game over differently for host and
 * non-host. Shared state lives in the Coop2PManager singleton (member data, answerBufferList,
 * IsAllowStepTurn), the m_coop2PQue command queues and m_raidAnswerCursorList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Quiz;

/// <summary>
/// クイズ　協力戦用処理.
/// </summary>
public partial class QuizManager
{
	#region " メソッド "

	#region " 協力戦　クイズ待機処理 "
	/// <summary>
	/// クイズ待機時処理.
	/// </summary>
	private bool OnUpdateCoop2PQuizState()
	{
		// Runs before the game-over check and the answer handling, so login, logout and continue
		// commands received since the last frame are applied first.
		CheckCoop2PAsyncCommand();

		// スキルリクエスト 
		Coop2PBattlePartyAttack();

		// 全滅時はここまで.
		if (CheckGameOver_Coop2P(QuizManager.State.Quiz)) return false;

		// 回答ウインドウ表示
		ShowMemberAnswers_Coop2P();

		// 敵の死亡待ち中
		if(EL_Singleton<EnemyManager>.I.IsCoop2PEnemyDieWaitAnyOne())
		{
			// While any enemy is still in its death wait, the frame ends here. The answer check
			// and the quiz timer below do not run until every enemy has finished.
			EL_Singleton<Coop2PManager>.I.SendEnemyInfoWait();
			return true;
		}

		// 士気向上の残り時間を減らす
		CheckAtkUpFinishMoraleEnhanceBuff();

		// アピールスキルを実行
		if(IsNeedExecuteActionAwakeSkillOnKillEnemy() == true)
		{
			// An awakening skill triggered by a kill takes the whole frame; the boss and answer
			// checks resume on a later frame.
			ExecuteActionAwakeSkillOnKillEnemy(false);
			return true;
		}

		// ボス討伐したか判定.
		if (EnemyManager.GetInstance().IsFinish())
		{
			// A finished boss fight ends the battle before any pending member skill or answer is
			// handled.
			FinishBattle();
			return true;
		}

		// メンバースキル発動待ちがある場合
		if (m_coop2PSkillManager.IsSkillQueueEnmpy() == false)
		{
			// Saves the current state before switching, so the member-skill state has a state to
			// return to. Queued member skills are handled before the local answer is checked.
			m_coop2PSkillState = state;
			SetState(State.Coop2PMemberSkill);
			return true;
		}

		// スキルリクエスト
		Coop2PBattlePartyAttack();

		// With no question object, the only per-frame work is counting raidQuizTime down by the
		// frame time.
		if(m_question != null)
		{
			// クイズチェック
			CorrectState checkQuestion = m_question.GetCorrectState();
			// NOT_EXECUTE means no result yet. Any other result is processed here and then the
			// state changes, so this block handles one answer per question.
			if (checkQuestion != Quiz.CorrectState.NOT_EXECUTE)
			{
				// クイズ正解時はカードのATKを再計算取得しておく.
				if (checkQuestion == Quiz.CorrectState.Correct)
				{
					// A correct answer recalculates every deck card's base attack before any
					// damage for this turn is simulated.
					DeckManager managerDeck = EL_Singleton<DeckManager>.GetInstance();
					foreach (Card card in managerDeck.GetCardList())
					{
						card.CalcBaseAttack();
					}
				}

				int ansNo = GetAnswerInfo();
				// The answer time is kept in m_raidAnswerTime. The same value is sent to the
				// server and reused when the player's own cursor is drawn.
				m_raidAnswerTime = GetQuizAnswerTime();

				// 回答のターンエンドが来るまでは回答待ちとなるようにする
				List<Coop2PMemberData> memberDataList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
				foreach(var memberData in memberDataList)
				{
					// Logged-out members keep their flag as it is; only connected members are
					// reset to not having ended the turn.
					if(memberData.syncData.isLogOut) continue;

					memberData.syncData.isTurnEnd = false;
				}
				// IsCoop2PTurnEnd now returns false unless IsSinglePlay is set, until something
				// sets this flag back to true.
				EL_Singleton<Coop2PManager>.GetInstance().IsAllowStepTurn = false;

				// 回答データ作成
				Coop2PAnswerData ansData = new Coop2PAnswerData(ansNo, m_raidAnswerTime);
				// Sends the answer number, the current quiz number and the answer time to the
				// other members.
				m_coop2PWebSocket.SendMemberAnswer(ansData.answerNo, this.QuizNum, m_raidAnswerTime);
				Coop2PMemberData memberData_ = EL_Singleton<Coop2PManager>.GetInstance().GetMyMemberData();
				// Keeps the same answer data on this client's own member entry.
				memberData_.answerData = ansData;

				// 自分のアンサー表示
				if(m_isAllReadyShowSelector == false) // ネット通信遅延などで、別スレッドから前の解答を受信して選択済み演出を開始してしまうため
				{
					// The flag is set before drawing, so later frames or a late-arriving earlier
					// answer cannot start the selection effect a second time.
					m_isAllReadyShowSelector = true;
					ShowCoop2PSelectedAnswer(ansNo);
				}

				// In the wait state, ShowMemberAnswers_Coop2P shows every buffered member answer
				// without comparing times.
				SetState(State.Coop2PWaitMemberAnswer);
			}
		}
		else
		{
			raidQuizTime -= Time.deltaTime;
		}

		// Enemy tap checks run whether or not a question object exists.
		EnemyTapCheck(false);

		return true;
	}

	/// <summary>
	/// メンバーの攻撃情報(ダメージ計算後)を送信
	/// </summary>
	/// <param name="correctState">Correct state.</param>
	private void SetWithSendMemberAttackData(CorrectState correctState)
	{
		// 攻撃実行前に送信しておく
		var managerCoop2P = EL_Singleton<Coop2PManager>.GetInstance();
		// Each call replaces the attack data with a fresh object. For any result other than
		// Correct, damageList keeps whatever the new object starts with.
		var memberData = managerCoop2P.GetMyMemberData();
		memberData.memberAtkData = new Coop2PMemberAttackData();
		if(correctState == CorrectState.Correct)
		{
			memberData.memberAtkData.damageList = GetAttackDamages_Coop2P();
		}
		
		DeckManager managerDeck = EL_Singleton<DeckManager>.GetInstance();
		// The same list is registered with the deck as pre-calculated damage and then sent. Local
		// and remote sides therefore work from one set of numbers.
		managerDeck.RegisterPreCalcDamage(memberData.memberAtkData.damageList);
		
		m_coop2PWebSocket.SendMemberAttackData(memberData.memberAtkData.damageList);
	}

	/// <summary>
	/// クイズ中、メンバーの回答を待っているアイコンを出す.
	/// </summary>
	private void MakeCoop2PMemberWaitLoadingIcon( NowLoadingText.WarningType type)
	{
		// Creates at most one waiting icon. Nothing happens if an icon already exists or the
		// cooperative UI is missing.
		if (m_loadingObj == null && m_coop2PUI != null)
		{
			GameObject prefabLoadingText = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/LoadingText"));
			NowLoadingText loadingText = prefabLoadingText.GetComponent<NowLoadingText>();
			this.m_loadingObj = loadingText;
			this.m_loadingObj.gameObject.transform.parent = m_coop2PUI.transform;
			// The icon is placed at the UI root's centre with a z offset of 220 and unit scale.
			this.m_loadingObj.gameObject.transform.localPosition = new Vector3(0, 0, 220);
			this.m_loadingObj.gameObject.transform.localScale = Vector3.one;
			this.m_loadingObj.SetText(type);
			this.m_loadingObj.ShowText(true);
		}
	}

	#endregion

	/// <summary>
	/// クイズ時の共有情報作成.
	/// </summary>
	/// <returns>Sync data.</returns>
	private Coop2PBattleSyncData CreateCoop2PBattleSyncData()
	{
		var syncData = new Coop2PBattleSyncData();

		// 最新ターン分のカテゴリとクイズ情報
		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			// Loops over the genre panel count, so quizInfoList and CurQuizID must hold at least
			// that many entries.
			syncData.CurQuizID[i] = quizInfoList[i].stackId;
		}

		// 最新ターン時の敵データ情報
		var enemyListData = new List<Coop2PReconnectSyncData.Coop2PSyncEnemyData>();
		var enemyCtrl = EnemyManager.GetInstance();
		for (int i = 0; i < enemyCtrl.GetEnemyNum(); i++)
		{
			enemyListData.Add(enemyCtrl.GetEnemy(i).MakeCoop2PSyncEnemyData());
		}

		// 共有クイズ情報
		syncData.AddQuizNum = m_raidAddQuizNum;
		syncData.TotalQuizNum = QuizNum;
		// The current turn number is taken from the manager's GenreSelector.
		syncData.CurTurnNo = EL_Singleton<Coop2PManager>.GetInstance().GenreSelector;
		syncData.PercentAtkVal = m_percentageAttackBaseValue;
		syncData.SaveTurn = m_raidSaveTurn;
		syncData.PowupHpVal = m_raidPowerUpHpMaxValue;
		syncData.PowupAtkVal = m_raidPowerUpAtkMaxValue;
		// When no local quiz stack exists, the count falls back to the game manager's current quiz
		// data list.
		if (this.quizStack != null)
		{
			syncData.QuizStackCount = this.quizStack.Count;
		}
		else
		{
			syncData.QuizStackCount = EL_Singleton<GameManager>.GetInstance().GetCurrentQuizDataList().Count;
		}

		// 敵エンチャント情報
		var enemySpPanelData = EL_Singleton<GameManager>.GetInstance().GetEnemySpPanelDataList();
		// EnemyPanelDataList is left unset when the enemy special panel array is null or empty.
		if (enemySpPanelData != null && enemySpPanelData.Length > 0)
		{
			var panelDataList = new List<SpecialPanelData>();
			foreach (var panelData in enemySpPanelData)
				panelDataList.Add(panelData);
			syncData.EnemyPanelDataList = panelDataList;
		}
		//フィールド(エレメント色)情報
		syncData.SingleColorStack = this.SingleColorStackToJson();

		return syncData;
	}

	/// <summary>
	/// 回答ウインドウ表示.
	/// </summary>
	/// <param name="forceShow">Is force show.</param>
	private void ShowMemberAnswers_Coop2P(bool forceShow = false)
	{
		// Answers are only shown in the Quiz or Coop2PWaitMemberAnswer state, unless forceShow is
		// set.
		if(!forceShow && state != State.Quiz && state != State.Coop2PWaitMemberAnswer)
			return;
		
		bool isAllCollection = false;
		// Once this client is waiting for members, or when forced, every buffered answer is shown
		// at once.
		if(forceShow || state == State.Coop2PWaitMemberAnswer)
		{
			isAllCollection = true;
		}

		var removeList = new List<Coop2PAnswerBufferData>();
		foreach(var memberAns in EL_Singleton<Coop2PManager>.GetInstance().answerBufferList)
		{
			// 回答表示判定
			float quizTime = GetQuizAnswerTime();
			// During the quiz, an answer is shown only when its recorded time is at or below
			// GetQuizAnswerTime. For example, a buffered time of 3.2 stays queued while that value
			// is 2.5 and appears once it reaches 3.2.
			if( isAllCollection || memberAns.time <= quizTime )
			{
				// 回答表示
				ShowCoop2PAnswer(memberAns.memberID, memberAns.answerNo, memberAns.time);
				removeList.Add(memberAns);
			}
		}
		
		// Shown answers are removed after the loop instead of while the buffer is being
		// enumerated.
		for(int i = 0; i != removeList.Count; i++)
		{
			EL_Singleton<Coop2PManager>.GetInstance().answerBufferList.Remove( removeList[i] );
		}
	}

	/// <summary>
	/// メンバーの回答を消す.
	/// </summary>
	private void ResetCoop2PMemberAnswers()
	{
		// 回答カーソル削除
		foreach (var cursorList in m_raidAnswerCursorList.Values)
		{
			foreach (var cursor in cursorList)
			{
				// Destroys every cursor object but keeps each answer's list, emptied, ready for
				// the next question.
				UnityEngine.Object.Destroy(cursor.gameObject);
			}
			cursorList.Clear();
		}
		
		// バッファ回答消す
		EL_Singleton<Coop2PManager>.GetInstance().answerBufferList.Clear();
	}
	
	/// <summary>
	/// 自身の情報を更新して送信.
	/// </summary>
	public void SyncMyInfo_Coop2P()
	{
		Coop2PManager managerRaid = EL_Singleton<Coop2PManager>.GetInstance();
		DeckManager managerDeck = EL_Singleton<DeckManager>.GetInstance();
		// The turn list shows this player as dead or alive according to the deck's game-over
		// state.
		if (managerDeck.IsGameOver())
		{
			m_coop2PTurnList.SetDie(managerRaid.MyID);
		}
		else
		{
			m_coop2PTurnList.SetRevive(managerRaid.MyID);
		}

		// ターンリストのＨＰゲージ更新
		m_coop2PTurnList.UpdateHpGauge(managerRaid.MyID, managerDeck.GetAllHpRatio());

		// サーバー通信
		if(m_coop2PWebSocket != null)
		{
			// The local turn list is updated even without a socket; only the server message
			// depends on it.
			m_coop2PWebSocket.SendMemberInfo(managerDeck.GetAllHpRatio(), managerDeck.IsGameOver());
		}
	}

	/// <summary>
	/// 協力戦データセーブ処理.
	/// </summary>
	/// <param name="isFirst">If set to <c>true</c> 最序盤.</param>
	/// <param name="_act">Act.</param>
	private void Coop2PSaveHost(bool isFirst, System.Action _act)
	{
		// 即時セーブ.
		_act();
	}

	/// <summary>
	/// ホストセーブデータセーブ.
	/// </summary>
	/// <param name="_act">Act.</param>
	private void SaveHostData_Coop2P(System.Action _act)
	{
	}
	
	/// <summary>
	/// メンバーの攻撃内容取得.
	/// </summary>
	/// <returns>The attack damages_ raid.</returns>
	private List<Coop2PAttackData> GetAttackDamages_Coop2P()
	{
		List<Coop2PAttackData> attackDamages = new List<Coop2PAttackData>();
		
		int chainNum = 0;
		var quizManager = EL_Singleton<QuizManager>.GetInstance ();
		QuizData info = quizManager.currentQuiz;
		if (info != null)
		{
			// The chain bonus applies only to a correct answer on a quiz with a NumChainUp special
			// panel. TryGetValue leaves chainNum at 0 when the key is missing.
			if (quizManager.IsCorrectQuestion)
			{
				var spTypes = info.spPanelTypes;
				if (spTypes.Contains((int)SPPANELTYPE.NumChainUp))
				{
					info.spPanelRatioValueDic.TryGetValue((int)SPPANELTYPE.NumChainUp, out chainNum);
				}
			}
		}
		int addCombo = 1;
		
		// チェインスタン状態の場合はコンボを加算しない.
		if (m_fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.ChainStun))
		{
			// Under ChainStun, neither the +1 for this answer nor the chain bonus is added.
			addCombo = 0;
			chainNum = 0;
		}
		
		// Example: comboNum 4, correct with NumChainUp 2 gives 4 + 1 + 2 = 7. Under ChainStun it
		// stays 4.
		int combo = EL_Singleton<QuestManager>.GetInstance().comboNum + addCombo + chainNum;
		
		// The Excellent flag and the combo both feed the damage simulation against the current
		// quiz.
		var damages = m_simulator.SimulateAttack(this.timeState == TimeState.Excellent, combo, this.currentQuiz);
		foreach(var damage in damages)
		{
			Coop2PAttackData attack = new Coop2PAttackData();
			attack.attr = damage.attr;
			attack.damage = damage.damage;
			// Every entry built here is tagged as a Normal attack.
			attack.type = (int)Coop2PAttackData.Type.Normal;
			attack.card_id = damage.card_id;
			attack.index = damage.index;
			attack.enemy_id = damage.enemyId;
			attackDamages.Add(attack);
		}
		
		return attackDamages;
	}

	/// <summary>
	/// 攻撃エフェクトを明示的にリクエスト.
	/// </summary>
	/// <param name="data">Data.</param>
	private void RequestCoop2PMemberAttack(Coop2PBattleQueue.CommandDataAttack data)
	{
		// Plays the attack effect as a coroutine on this component, passing the damage list as an
		// array.
		StartCoroutine(m_coop2PAtkEffectCtrl.AttackEffectRoutine(data.damage.ToArray()));
	}
	
	/// <summary>
	/// 協力戦のメンバースキル使用時の処理します.
	/// </summary>
	private void Coop2PBattlePartyAttack()
	{
		// パーティスキルのチェック.
		var data = (Coop2PBattleQueue.CommandDataAttack)m_coop2PQue.DequePartyAttackData();
		// Plays at most one queued party attack per call; an empty queue returns null and nothing
		// plays.
		if(data != null)
		{
			RequestCoop2PMemberAttack( data );
		}
	}

	/// <summary>
	/// 協力戦のメンバースキル使用時の処理(すべて).
	/// </summary>
	private void Coop2PBattlePartyAttackAll()
	{
		var dataAttackList = m_coop2PQue.GetPartyAttackList();
		if(dataAttackList != null && dataAttackList.Length > 0)
		{
			for(int i = 0; i < dataAttackList.Length; ++i)
			{
				var data = (Coop2PBattleQueue.CommandDataAttack)dataAttackList[i];
				if(data != null)
				{
					RequestCoop2PMemberAttack( data );
				}
			}
			
			// After every queued attack has been started, the whole queue is cleared.
			m_coop2PQue.ClearPartyAttackQue();
		}
	}

	/// <summary>
	/// 協力戦のメンバースーパースキル使用時の処理.
	/// </summary>
	private void Coop2PBattlePartySSAttack()
	{
		// パーティスキルのチェック.
		var data = (Coop2PBattleQueue.CommandDataAttack)m_coop2PQue.DequePartyAttackData();
		if(data != null)
		{
			// スキル種別が -1 の場合はすぐに実行し、
			// それ以外はパーティ攻撃キューへ積む。
			if( data.skillType == -1 )  
			{
				RequestCoop2PMemberAttack( data );
			} 
			else 
			{ 
				EnqueuePartyAttack( data ); 
			}
		}
	}

	/// <summary>
	/// 協力戦のメンバー死亡時の処理.
	/// </summary>
	private void Coop2PBattlePartyDie()
	{
		// 一応キュー入れなおし処理
		// 死亡タイミングが攻撃と同じときは、後回し.
		var queRecover = new Queue<Coop2PBattleQueue.CommandData>();
		// The pending attack list is read once, before any death entries are dequeued.
		var attackList = m_coop2PQue.GetPartyAttackList();
		
		Coop2PBattleQueue.CommandData data = null;
		// 死亡キュー確認処理
		while ((data = m_coop2PQue.DequePartyDieData()) != null)
		{
			// 攻撃データが残っているメンバーは、死亡状態への変更を後回しにする.
			bool isRequest = false;
			for(int i = 0; i < attackList.Length; ++i)
			{
				if(data.memberID == attackList[i].memberID)
				{
					// A member who still has a queued attack is not marked dead yet, so their
					// attack can play first.
					isRequest = true;
					break;
				}
			}
			
			if(isRequest)
			{
				queRecover.Enqueue(data);
			}
			else
			{
				// ターンリストの死亡処理
				m_coop2PTurnList.SetDie(data.memberID);
			}
		}
		
		// もどす。
		foreach(var recoverData in queRecover)
		{
			// Deferred entries are queued again only after the loop. Queuing them inside it would
			// make the while loop dequeue them again without end.
			m_coop2PQue.EnquePartyDie(recoverData);
		}
	}
	
	/// <summary>
	/// 非同期コマンドのチェック.
	/// </summary>
	private void CheckCoop2PAsyncCommand(bool chkLogin = true)
	{
		var queRecover = new Queue<Coop2PBattleQueue.CommandData>(); // 対象メンバーの全員の攻撃処理後に処理するコマンド
		
		Coop2PBattleQueue.CommandData data = null;
		while ((data = m_coop2PQue.DequeAsyncData()) != null)
		{
			bool isDone = true;
			switch ((Coop2PBattleQueue.CommandType)data.type)
			{
			// Reconnect commands are consumed with no action here.
			case Coop2PBattleQueue.CommandType.Reconnect:
				break;
			case Coop2PBattleQueue.CommandType.Login:
				// A login is put off while the member's attack latency check holds, or when
				// chkLogin is false.
				if (CheckAttackLatency(data.memberID) || !chkLogin) 
				{
					isDone = false; 
				}
				break;
			case Coop2PBattleQueue.CommandType.Logout:
				// A logout is put off while that member's attack is still pending; otherwise the
				// member is logged out now.
				if (CheckAttackLatency(data.memberID)) 
				{
					isDone = false; 
				}
				else 
				{
					LogoutMember(data.memberID);
				}
				break;
			case Coop2PBattleQueue.CommandType.Continue:
				// A continue command sets the manager up for continuing; unknown command types are
				// dropped.
				EL_Singleton<Coop2PManager>.GetInstance().SetupContoinnue();
				break;
			default: { } break;
			}
			
			if (!isDone)
			{ 
				queRecover.Enqueue(data);
			}
		}

		foreach(var recoverData in queRecover)
		{
			// Deferred commands go back on the async queue after the loop, for the same reason as
			// the death queue.
			m_coop2PQue.EnqueAsync(recoverData);
		}
	}

	/// <summary>
	/// 協力戦：ターン終了が許可されているか？.
	/// </summary>
	/// <returns><c>true</c> if this instance is coop2 p turn end; otherwise, <c>false</c>.</returns>
	private bool IsCoop2PTurnEnd()
	{
		// ターン終了が許可されているか？
		return EL_Singleton<Coop2PManager>.GetInstance().IsAllowStepTurn
			|| EL_Singleton<Coop2PManager>.GetInstance().IsSinglePlay;
	}

	/// <summary>
	/// 協力戦：メンバー回答の正解判定.
	/// </summary>
	/// <returns><c>true</c>, if answer correct was ismembered, <c>false</c> otherwise.</returns>
	/// <param name="_ansData">Answer data.</param>
	private bool IsMemberAnswerCorrect(Coop2PAnswerData _ansData)
	{
		// A missing quiz or missing answer data always counts as incorrect.
		if(currentQuiz == null || _ansData == null)
		{
			return false;
		}
		
		var quizType = (Quiz.Type)GetCurrentQuizType();
		int correctNo = currentQuiz.correctNo;
		
		bool isCorrect = false;
		switch(quizType)
		{
		// 四択以外.
		case Quiz.Type.JudgeGroup:
			// JudgeGroup answers at or above END_VAL are rejected before comparing with the
			// correct number.
			if((int)Quiz.JudgeGroup.GhostPositionState.StateENum.END_VAL <= _ansData.answerNo)
			{
				isCorrect = false;
			}
			else
			{
				isCorrect = (_ansData.answerNo == correctNo);
			}
			break;
			
		// 四択.
		default:
			isCorrect = _ansData.answerNo == correctNo;
			break;
		}
		
		return isCorrect;
	}

	/// <summary>
	/// メンバーの回答表示.
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PAnswer(long memberID, int answerNo, float time)
	{
		int memberNum = EL_Singleton<Coop2PManager>.GetInstance().GetMemberNumber(memberID);
		// An ID with no member number shows nothing.
		if(memberNum < 0){ return; }
		
		var quizType = (Quiz.Type)GetCurrentQuizType();
		switch(quizType)
		{
		// ジャッジグループ.
		case Quiz.Type.JudgeGroup:
			ShowCoop2PAnswer_JudgeGroup(memberID, answerNo, time, memberNum);
			break;
			
		// 四択.
		default:
			ShowCoop2PAnswer_Answer4(memberID, answerNo, time, memberNum);
			break;
		}
	}

	/// <summary>
	/// メンバーの回答表示(四択).
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PAnswer_Answer4(long memberID, int answerNo, float time, int memberNum)
	{
		string[] answerNameArray =
		{
			"Answer1",
			"Answer2",
			"Answer3",
			"Answer4",
		};
		// Answers outside 0 to 3, or beyond the cursor list count, are ignored.
		if (answerNo < 0 || answerNo >= answerNameArray.Length || answerNo >= this.m_raidAnswerCursorList.Count)
		{
			return;
		}
		var memberCursorObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberCursor"));
		var transformRoot = Utils.TransformFind(this.AnswerWindow.transform, answerNameArray[answerNo]);
		memberCursorObj.transform.parent = transformRoot;
		Utils.InitTransform(memberCursorObj.transform);
		
		// 回答の場所.
		int cursorNum = this.m_raidAnswerCursorList[answerNo].Count;
		// Cursors are spaced 55 apart from -140. With 2 cursors already there, the new one targets
		// x = -30 and slides in from x = 710.
		float targetPosX = -140 + 55 * cursorNum;
		
		// アイコンの初期位置と配置位置
		memberCursorObj.transform.localPosition = new Vector3(600 + (55 * cursorNum), 40.0f, -50.0f);
		iTween.MoveTo(memberCursorObj, iTween.Hash("x", targetPosX, "y", 40.0f, "time", 0.75f, "islocal", true));

		// 回答リストへ登録
		var raidMemberAnswerCursor = memberCursorObj.GetComponent<RaidMemberCursor>();
		raidMemberAnswerCursor.SetInfo(memberNum, time, 0);
		this.m_raidAnswerCursorList[answerNo].Add(raidMemberAnswerCursor);
		
		// ソート処理.
		List<RaidMemberCursor> cursors = this.m_raidAnswerCursorList[answerNo];
		// Earlier answer times come first. On equal times, the higher member number comes first.
		cursors.Sort((x, y) =>
		{
			if (x.GetAnswerTime() < y.GetAnswerTime()) return -1;
			if (x.GetAnswerTime() > y.GetAnswerTime()) return 1;
			if (x.GetNum() < y.GetNum()) return 1;
			if (x.GetNum() > y.GetNum()) return -1;
			return 0;
		});
		
		// ポジションの更新.
		int cnt = 0;
		foreach(RaidMemberCursor cur in cursors)
		{
			// Any running tween is completed first, so each cursor moves from a settled position
			// to its slot in the new order.
			iTween.Complete(cur.gameObject);
			iTween.MoveTo(cur.gameObject, iTween.Hash("x", -140f + (55f * cnt), "time", 0.75f, "islocal", true));
			
			// カーソルの色を白にする
			exSprite senSprite = cur.GetComponent<exSprite>();
			if (senSprite != null) senSprite.color = Color.white;
			cnt++;
		}
	}

	/// <summary>
	/// メンバーの回答表示（ジャッジグループ）.
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PAnswer_JudgeGroup(long memberID, int answerNo, float time, int memberNum)
	{
		//--- 表示～
		var prefab = Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberCursorMini");
		string[] answerNameArr =
		{
			"Answer1",
			"Answer2",
			"Answer3",
			"Answer4",
		};
		
		int choiceNum = this.currentQuiz.GetChoicesCount();
		
		// ゴーストビューのトランスフォームを取得
		var quiz = (Quiz.JudgeGroup)this.m_question;
		var ghostViewUpDownTransf = quiz.GetGhostViewParent();
		
		// 回答を制作
		var posValues = ParseMemberJudgeGroupAnswerInfo(answerNo, choiceNum);
		var posArrowObjs = new GameObject[choiceNum];
		bool isMemberAnswerCorrect = (answerNo == this.currentQuiz.correctNo);
		for (int i = 0; i < choiceNum; i++)
		{
			if (posValues[i] == JudgeGroupData.JudgeGroupPosValue.CENTER)
			{
				posArrowObjs[i] = null;
			}
			else
			{
				// カーソルを生成
				posArrowObjs[i] = (GameObject)GameObject.Instantiate(prefab);
				
				// 回答の選択肢を親にして位置を決める。
				var parent = Utils.TransformFind(ghostViewUpDownTransf, answerNameArr[i]);
				
				// カーソル情報設定
				RaidMemberCursor poscur = posArrowObjs[i].GetComponent<RaidMemberCursor>();
				// The final argument records whether the member's answer matches the correct
				// number.
				poscur.SetInfo(memberNum, time, 0, 9, isMemberAnswerCorrect);
				
				// 回答リストへ登録
				var answerPosValue = (int)posValues[i] + (2 * i);
				this.m_raidAnswerCursorList[answerPosValue].Add(poscur);

				bool isLeft = (posValues[i] == JudgeGroupData.JudgeGroupPosValue.LEFT);
				var t = posArrowObjs[i].transform;
				t.parent = parent;
				t.localScale = Vector3.one;
				// Left positions sit at x -105 and other positions at x 105 under the choice's
				// transform.
				t.localPosition = new Vector3(isLeft ? -105 : 105, 0.0f, 0.0f);
				
			}
		}
		
		// ソート処理.
		for(int i = 0; i < this.m_raidAnswerCursorList.Count; ++i)
		{
			List<RaidMemberCursor> cursors = this.m_raidAnswerCursorList[i];
			// Every answer list is sorted with CursorSortOrder, not only the ones changed here.
			cursors.Sort(CursorSortOrder);
		}
		
		// 補完.
		iTween.Complete(this.m_question.gameObject);
		// Completes any running tween on the question, then drives a 0 to 1 value over 0.7
		// seconds. Each step calls OnUpdateRaidJudgeGroupQuizCursorMove on this object.
		iTween.ValueTo(this.m_question.gameObject, iTween.Hash(
			"from", 0.0f, "to", 1.0f, "time", 0.7f,
			"onupdate", "OnUpdateRaidJudgeGroupQuizCursorMove",
			"onupdatetarget", this.gameObject
		)
		);
	}

	/// <summary>
	/// 自分の回答を確認する.
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PSelectedAnswer(int answerNo)
	{
		var quizType = (Quiz.Type)GetCurrentQuizType();
		switch(quizType)
		{
		// ジャッジグループ.
		case Quiz.Type.JudgeGroup:
			ShowCoop2PSelectedAnswer_JudgeGroup(answerNo);
			break;
		
		// デフォルは4択とする.
		default:
			ShowCoop2PSelectedAnswer_Answer4(answerNo);
			break;
		}
	}
	
	/// <summary>
	/// 自分の回答を確認する(四択).
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PSelectedAnswer_Answer4(int answerNo)
	{
		string[] answerNameArray =
		{
			"Answer1",
			"Answer2",
			"Answer3",
			"Answer4",
		};
		
		// 回答表示
		string[] numberNameArray =
		{
			"AnswerNumber1",
			"AnswerNumber2",
			"AnswerNumber3",
			"AnswerNumber4",
		};
		// answerNo indexes the name arrays directly, so it must be 0 to 3.
		var transformRoot = Utils.TransformFind(this.AnswerWindow.transform, numberNameArray[answerNo]);
		this.raidAnswerGlowLeft = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSelectedAnswerLeft"));
		this.raidAnswerGlowLeft.transform.parent = transformRoot;
		Utils.InitTransform(this.raidAnswerGlowLeft.transform);
		// The glow starts at 1.4 scale; the ScaleTo below animates the number root toward 1.
		this.raidAnswerGlowLeft.transform.localScale = Vector3.one * 1.4f;

		var transformRoot2 = Utils.TransformFind(this.AnswerWindow.transform, answerNameArray[answerNo]);
		this.raidAnswerGlowRight = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSelectedAnswerRight"));
		this.raidAnswerGlowRight.transform.parent = transformRoot2;
		Utils.InitTransform(this.raidAnswerGlowRight.transform);
		this.raidAnswerGlowRight.transform.localPosition = new Vector3(10, 0, -1.0f);
		
		// 回答表示
		for (int i = 0; i < 4; i++)
		{
			var target = Utils.TransformFind(this.AnswerWindow.transform, numberNameArray[i]);
			// Unchosen answer numbers are dimmed to grey. Commit applies the colour right away.
			if (i != answerNo)
			{
				exSprite senSprite = target.GetComponent<exSprite>();
				senSprite.color = new Color(0.4f,0.4f,0.4f);
				senSprite.Commit();	//すぐ反映するため必要！
			}
		}
		
		// アニメーション.
		iTween.ScaleTo(transformRoot.gameObject, iTween.Hash("x", 1f, "y", 1f, "islocal", true , "time", PANEL_SELECT_ACT_INTERVAL, "easetyep", iTween.EaseType.easeOutQuad));
		
		// ダミーっぽいが、回答した際の反応.
		ShowCoop2PAnswer(m_coop2PWebSocket.GetMyID(), answerNo, this.m_raidAnswerTime);
	}

	/// <summary>
	/// 自分の回答を確認する（ジャッジグループ）.
	/// </summary>
	/// <param name="answerNo">Answer no.</param>
	private void ShowCoop2PSelectedAnswer_JudgeGroup(int answerNo)
	{
		//--- 表示～
		var prefab = Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidJudgeGroupSelectedEffect");
		string[] answerNameArr =
		{
			"Answer1",
			"Answer2",
			"Answer3",
			"Answer4",
		};
		
		int choiceNum = this.currentQuiz.GetChoicesCount();
		var jgQuizObj = this.m_question as Quiz.JudgeGroup;
		
		// 初期化
		if (this.m_raidAnswerGlowEffectObjs == null)
		{
			// The effect array is allocated once, sized to the choice count at the first call.
			this.m_raidAnswerGlowEffectObjs = new GameObject[choiceNum];
		}
		
		// エフェクト生成
		GameObject obj = null;
		for (int i = 0; i < choiceNum; i++)
		{
			// A glow effect is placed on every choice, not only the selected one.
			obj = (GameObject)GameObject.Instantiate(prefab);
			Transform parent = Utils.TransformFind(this.m_question.transform, answerNameArr[i]);
			Transform objTransform = obj.transform;
			objTransform.parent = parent;
			objTransform.localPosition = Vector3.back;
			objTransform.localScale = Vector3.one;
			this.m_raidAnswerGlowEffectObjs[i] = obj;

			// 四方矢印をオフにして
			// 初めから回答を固定しておく
			var judgeGroupPrefab = jgQuizObj.m_judgeGroupPrefabs;
			// Arrows are switched off and each choice's position is locked, so the answer cannot
			// change after selection.
			judgeGroupPrefab.SetActiveChoiceObjArrow(i, false);
			judgeGroupPrefab.SetSoftPositionLocked(i);
		}
		
		// ダミーっぽいが、回答した際の反応.
		ShowCoop2PAnswer(m_coop2PWebSocket.GetMyID(), answerNo, this.m_raidAnswerTime);
	}

	/// <summary>
	/// メンバーの回答開始
	/// </summary>
	private void OnAnswerReaction_Member(bool isCorrect, float memberTime)
	{
		this.m_canInvokeSpPanelEffectWhenCorrected = isCorrect;
		// Example: DefaultQuizTime 20, memberTime 15, limit 3 gives 5, which is not below 3, so
		// the result is Excellent.
		if(DefaultQuizTime - memberTime < m_invokeASLimitTime){
			this.timeState = TimeState.Good;
		}else{
			this.timeState = TimeState.Excellent;
		}

		// ラインマッチングの場合は一から回答結果を算出する
		if (GetCurrentQuizType() == 8)
		{
			// Quiz types 8, 6 and 9 each go to their own reaction handler and return before the
			// shared window movement.
			OnAnswerReaction_At_LineMatchingQuiz(currentQuiz, isCorrect, false, false);
			return;
		}
		
		// マルチアンサー.
		if (GetCurrentQuizType() == 6)
		{
			OnAnswerReaction_At_MultiAnswerQuiz(currentQuiz, isCorrect, false, false);
			return;
		}
		
		if (GetCurrentQuizType() == 9)
		{
			OnAnswerReaction_At_JudgeGroupQuiz(currentQuiz, isCorrect, false, false);
			return;
		}
		
		float targetAnswerY = -450;
		float targetPanelY = -192 ;
		// The deck is hidden with Incollect first. The correct branch then hides it again with
		// Collect.
		EL_Singleton<DeckManager>.GetInstance ().HideDeck (DeckManager.DeckHideType.Incollect, 0.0f);
		if (isCorrect)
		{
			EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect, 0.0f);
			AnswerCollect(currentQuiz);
			targetAnswerY = -450;
			targetPanelY = -192 ;
		}
		else
		{
			EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Incollect, 0.0f);
			// A wrong answer lifts the answer window and panel higher (-372 and -128) than a
			// correct one (-450 and -192).
			AnswerIncorrect(currentQuiz, 41.9f, PANEL_SELECT_ACT_INTERVAL);
			targetAnswerY = -372 ;
			targetPanelY = -128 ;
		}
		isPlaySpecialPanelEffect = false;
		// The answer window and the target panel tween to their new y positions together over 0.5
		// seconds.
		iTween.MoveTo(AnswerWindow, iTween.Hash("isLocal", true, "y", targetAnswerY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
			"onupdate", "OnUpdateMoveAnswerWindow", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteMoveAnswerWindow", "oncompletetarget", this.gameObject));

		var panelObj = GetTargetUIPanel();
		iTween.MoveTo(panelObj, iTween.Hash("isLocal", true, "y", targetPanelY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
	}

	/// <summary>
	/// ゲームオーバー演出用のステートに移行
	/// </summary>
	private void ChangeGameOver_Coop2P()
	{
		// A non-host does not run the game-over flow; it waits for the host's continue choice.
		if(!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
		{
			// ホストが継続選択するまで待つ
			SetState(State.Coop2PSelectContinueWait);
			return;
		}

		// クエストレース
		if(EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE.RACE)
		{
			// クエスト画面へ戻る
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			// In a quest race, game over returns to the quest scene and parks this manager in
			// Wait.
			EL_Singleton<GameManager>.GetInstance().RecoverLeaderSmallTexture();
			SetState(State.Wait);
			return;
		}

		// チュートリアル
		int addCoin = 1;
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

		// During the tutorial range, the talk story opens, and closing it calls
		// SetResurrectionAll.
		if(Consts.TUTORIAL_ID.BATTLE_1 <= tutorialId && tutorialId < Consts.TUTORIAL_ID.CARD_OPEN)
		{
			SetState(State.Tutorial);
			GenTalkObject(addCoin);
			EL_Singleton<TalkStoryManager>.GetInstance().Open("quest", this.gameObject, new TalkStoryManager.OnCloseCompleteDelegte(this.SetResurrectionAll), true);
			return;
		}

		// ローディング中
		if(m_loadingObj != null)
		{
			// Any waiting icon is destroyed before the game-over screen.
			GameObject.Destroy(m_loadingObj.gameObject);
			m_loadingObj = null;
		}

		// 通常
		SetState(State.GameOver);
		StartCoroutine("GameOverEffectRoutine");
		
		EL_Singleton<GameOverManager>.GetInstance()
			.Init(new GameOverManager.OnCloseCompleteDelegate((GameOverManager.RESULT _result) =>
			{
				if (_result == GameOverManager.RESULT.GAME_OVER)
				{
					// Choosing game over sends the result with empty arguments and waits in
					// GameOverWait.
					this.OnCompleteGameOverBattleSend(0, null, null, null, null, null, null, null, null, null, null, null, null, null, -1);
					SetState(State.GameOverWait);
				}
				else if (_result == GameOverManager.RESULT.CONTINUE)
				{
					// Continuing restores every member to full HP and alive, then tells the server
					// with the current turn number.
					foreach(var memberData in m_memberDataList)
					{
						memberData.status.hpRatio = 1.0f;
						memberData.syncData.isDied = false;
					}
					m_coop2PWebSocket.SendContinue(true, EL_Singleton<Coop2PManager>.GetInstance().GenreSelector);
					
					m_isSkipTurnStartVoice = true;
					PlaySpeakCardVoice(CardVoiceConsts.Kind.CONTINUE);
					
					EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncContinue);
					// The current state is saved before switching to the continue sync wait.
					state_backup = state;
					SetState(State.Coop2PSyncContinueWait);
				}
			}));
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.BattleLose, true);
		PlaySpeakCardVoice(CardVoiceConsts.Kind.GAME_OVER);

		// The stop-BGM callback is set after the losing jingle starts.
		EL_Singleton<SoundManager>.GetInstance().setJingleCallback(() =>
		{
			EL_Singleton<SoundManager>.GetInstance().StopBGM();
		});
	}

	#endregion	
}
