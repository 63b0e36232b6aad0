/*
 * Drives the two-player cooperative battle one frame at a time: each UpdateState_Coop2P_* handler
 * either returns early to keep waiting or calls SetState to hand control to the next handler.
 * Handlers share a few QuizManager fields: effectTime as a per-state timer, state_backup and
 * m_coop2PBackupAngryState as return targets for detours, and m_isSaveHost as a once-per-turn save
 * guard. The host creates the turn's random seeds, saves, and broadcasts turn start and "all
 * finished" notices, while the client waits for those notices and applies the host's seeds. Main
 * chains run answer wait to attack sync to answer reaction, member attack to all-attack wait to
 * Defense, buff processing to member buffs to TurnEndInit, TurnEnd through Coop2PTurnEndWait back
 * to TurnEnd and then SetupTurnStart, and revival through camera and effect waits to TurnEndInit.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Runs every frame while in TurnEnd as a chain of gates, each returning until it is satisfied.
	/// The state is entered twice per turn: on the first pass IsCoop2PTurnEnd is false, so the host
	/// rolls seeds and moves to Coop2PTurnEndWait. That state sets TurnEnd again after the host
	/// save, and this time the full turn-start bookkeeping runs and ends in SetupTurnStart.
	/// </summary>
	void UpdateState_Coop2P_TurnEnd()
	{
		// 全敵のDieが終わるまでResult送信しない
		if (EL_Singleton<EnemyManager>.I.ExistCoop2PEnemyDying())
		{
			return;
		}

		// 戦う敵がいなくなった
		if (!EL_Singleton<Coop2PManager>.GetInstance().IsMemberTurnEnd())
		{
			// The member's turn has not ended. If the battle is over for the member, enemies are
			// removed and the battle finished. Either way game over is checked and the frame ends.
			if (EL_Singleton<Coop2PManager>.GetInstance().IsMemberFinishBattle())
			{
				ForceDeleteAllEnemies_Coop2P();
				FinishBattle();
			}
			CheckGameOver_Coop2P(State.TurnEnd);
			return;
		}

		// 攻撃演出終了を待つ(Waitは毎フレームLoop被る危険性が有るので1フレーム先に走らせる)
		if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }

		// Game over is only tested once attack effects have finished, so deaths from those effects
		// are counted.
		if (CheckGameOver_Coop2P(State.TurnEnd)) { return; }

		// ターンエンドマルチターン
		if (!SyncTurnEndData()) { return; }

		// Stays true unless the treasure-dropping enemy is Dead or Disable, its treasure state is
		// not ApperedIdle, and it did not escape. When false, the whole turn-end block below is
		// skipped this frame and only isAnswered is cleared, so TurnEnd repeats until the treasure
		// state changes.
		bool isExecBossTreasure = true;

		// An index of -1 means no enemy dropped a treasure.
		if (EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex != -1)
		{
			var enemy = EL_Singleton<EnemyManager>.GetInstance().enemys[EL_Singleton<EnemyManager>.GetInstance().treasureDroppedEnemyIndex];

			if (enemy.GetState() == Enemy.State.Dead ||
				enemy.GetState() == Enemy.State.Disable)
			{
				// 出現済み未完了だけ許容外
				if (EL_Singleton<EnemyManager>.GetInstance().treasureState != EnemyManager.TreasureState.ApperedIdle)
				{
					// 逃げ敵だけは逃げ判定処理の後に実行したいがためだけに許可する
					if (enemy.IsEscaped() == false)
					{
						isExecBossTreasure = false;
					}
				}
			}
		}

		// レジェンドモード
		if (m_legendModeState == 0)
		{
			// Moving to 1 before the call means SetupLegendMode is attempted only once while the
			// field stays at 1 or above. A successful setup ends the frame so its effect can play.
			// State 1 then holds here while the effect is enabled and unfinished.
			m_legendModeState++;
			bool isSetup = EL_Singleton<DeckManager>.I.SetupLegendMode(null);
			if (isSetup) { return; }
		}
		else if (m_legendModeState == 1)
		{
			if (EL_Singleton<DeckManager>.I.IsEnableEffectInvokeLegendMode() &&
				(EL_Singleton<DeckManager>.I.IsFinishEffectInvokeLegendMode() == false))
			{
				return;
			}
		}

		if (isExecBossTreasure)
		{
			CheckAtkUpFinishMoraleEnhanceBuff();

			// ターン終了で敵を倒したスキル
			if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
			{
				// The state is not changed, so TurnEnd runs again on later frames after the skill
				// action starts.
				ExecuteActionAwakeSkillOnKillEnemy();
				return;
			}

			// 反撃処理
			if (EL_Singleton<EnemyPassiveManager>.GetInstance().IsUsePassive(EnemyPassiveManager.ActionTiming.TurnEnd, false) == true)
			{
				// Pending party attacks are applied and their effects awaited before the counter
				// starts, so ally deaths are settled first. state_backup is set to TurnEnd so
				// UpdateState_Coop2P_Passive returns here once PassiveFlag clears.
				Coop2PBattlePartyAttackAll(); // 味方の死亡判定を待つ
				if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }
				// 反撃開始
				StartCoroutine(PassiveRoutine(EnemyPassiveManager.ActionTiming.TurnEnd));
				state_backup = State.TurnEnd;
				SetState(State.Passive);

				m_isUpdateAfterState = false;
				return;
			}

			// TurnEnd終了の後ゲームオーバー判定する処理
			if (CheckGameOver_Coop2P(State.TurnEnd)) { return; }

			// TurnEnd終了の後に、味方全員自殺や与ダメ反射などで味方が全滅していないか判定する処理
			if (EL_Singleton<EnemyManager>.GetInstance().IsFinish()) { FinishBattle(); m_isUpdateAfterState = false; return; }

			// 味方全滅で勝利側の与ダメ反射が発動した場合は勝利判定を行わない
			// 敵のHPがすでに0になっていないかチェック
			if (this.IsPassedReflectionState())
			{
				// The flag is cleared before the check so this reflection-based finish test runs
				// once per reflection.
				this.ResetPassedReflectionStateFlag();

				if (EL_Singleton<EnemyManager>.GetInstance().IsDeadWithoutRevival() == true)
				{
					FinishBattle(); m_isUpdateAfterState = false; return;
				}
			}

			// 勝利の判定
			if (EL_Singleton<EnemyManager>.GetInstance().IsFinish()) { FinishBattle(); return; }

			// Ally deaths are resolved before death commands are issued and turn-end sync is
			// tested.
			Coop2PBattlePartyDie();

			// 死亡コマンド発行
			CheckCoop2PAsyncCommand(false);

			// 未来視
			bool isSend = IsCoop2PTurnEnd();
			// First pass: show the waiting icon. Only the host rolls the enemy and field-attack
			// seeds and moves on. A client keeps returning here each frame until IsCoop2PTurnEnd
			// reports true.
			if (!isSend)
			{
				//通信中の表示
				MakeCoop2PMemberWaitLoadingIcon(NowLoadingText.WarningType.COOP2P_WAIT_MEMBER);
				if (EL_Singleton<Coop2PManager>.GetInstance().IsHost())
				{
					// ランダムシード作成
					int randomSeed = UnityEngine.Random.Range(int.MinValue, 1073741823);
					EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
					enemyMgr.SetRandomSeed(randomSeed);

					int fieldAttackRandomSeed = UnityEngine.Random.Range(int.MinValue, 1073741823);
					m_fieldBuffMgr.FieldAttackRandomSeed = fieldAttackRandomSeed;

					// Cleared so Coop2PTurnEndWait issues exactly one save request for this turn.
					m_isSaveHost = false;
					SetState(State.Coop2PTurnEndWait);
				}
				return;
			}

			// ホストから受け取ったランダムシードをセットする
			if(!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
			{
				// The host's save callback writes both seeds into CurrentTurnStartData before
				// sending turn start. Copying them here gives both players the same enemy and
				// field-attack randomness.
				Coop2PTurnStartData turnStartData = EL_Singleton<Coop2PManager>.GetInstance().CurrentTurnStartData;

				// ランダムシードをセット
				EL_Singleton<EnemyManager>.GetInstance().SetRandomSeed(turnStartData.randomSeed);
				m_fieldBuffMgr.FieldAttackRandomSeed = turnStartData.fieldAttackRandomSeed;
			}

			// ロード画面削除
			if(m_loadingObj != null)
			{
				// Removes the waiting icon created on the first pass.
				Destroy(m_loadingObj.gameObject);
				m_loadingObj = null;
			}

			List<Coop2PMemberData> memberList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
			// Each member's isTurnEnd is cleared so the next turn-end sync starts from a clean
			// state.
			foreach (Coop2PMemberData member in memberList)
			{member.syncData.isTurnEnd = false;}
			// ターンスキップ可能にする
			EL_Singleton<Coop2PManager>.GetInstance().IsAllowStepTurn = false;

			m_reconnectList.Clear();

			// もし、ジャンル決定者が敗北していたら
			if (GetGenreSelecterData_Coop2P(EL_Singleton<Coop2PManager>.GetInstance().GenreSelector).syncData.isDied)
			{
				// 次の人にまわす
				NextGenreSelecter_Coop2P();
			}

			// Records HP at turn start and forgets skills used this turn, so next-turn logic
			// compares against fresh values.
			EL_Singleton<EnemyManager>.GetInstance().SetTurnStartHP();
			EL_Singleton<EnemyManager>.GetInstance().ClearTurnUsedSkill();

			// マジックカードのアニメを強制完了
			EL_Singleton<DeckManager>.GetInstance().CompleteAllITween();

			// セッション管理条件判断
			SendSeesionRequest();

			// TurnEnd通知を流す
			QuestManager QuestMgr = EL_Singleton<QuestManager>.GetInstance();
			// QuestManager is null-checked here, unlike other singletons in this file.
			if (QuestMgr != null)
			{
				EventData EvData = new EventData(EventData.Pattern.AfterFight, QuestMgr.KillOrderContainer);
				QuestMgr.NotifyObserver(EvData);
			}

			// Sync data is reset before SetupTurnStart so the new turn does not see this turn's
			// end flags.
			ResetSyncTurnEndData();
			SetupTurnStart(false);
		}
		// Reached on every path that gets past the legend-mode gate, including frames where
		// isExecBossTreasure is false.
		isAnswered = false;
		return;
	}

	// 表示開始
	void UpdateState_Coop2P_PrePreemptiveAttack()
	{
		// Waits 1.5 s, or 2.2 s while QuestManager is in CALL_COMMAND. effectTime is added after
		// the check, so the switch happens on the first frame that starts above the limit.
		var fieldEffectWaitTime = 1.5f;

		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.EXEC_STATE.CALL_COMMAND)
		{
			fieldEffectWaitTime = 2.2f;
		}

		if (this.effectTime > fieldEffectWaitTime)
		{
			EL_Singleton<EnemyManager>.GetInstance().SetupPreemptiveAttack();
			SetState(State.PreemptiveAttack);
		}
		this.effectTime += Time.deltaTime;
	}

	// 先制攻撃
	void UpdateState_Coop2P_PreemptiveAttack()
	{
		// Any busy condition clears isFinished: an enemy attacking, an enemy waiting to die (which
		// also sends an enemy-info wait), an enemy not idle or disabled, or the deck not idle.
		// Only then does the preemptive attack close.
		bool isFinished = true;

		EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

		if (enemyMgr.IsAttacking())
		{
			isFinished = false;
		}
		// 死亡待ち
		else if (enemyMgr.IsCoop2PEnemyDieWaitAnyOne())
		{
			EL_Singleton<Coop2PManager>.I.SendEnemyInfoWait();

			isFinished = false;
		}

		// 敵のアニメーターチェック
		if (enemyMgr.IsIdleOrDisableAll() == false) { isFinished = false; }

		if (EL_Singleton<DeckManager>.GetInstance().IsAllIdle() == false)
		{
			isFinished = false;
		}

		if (isFinished)
		{
			enemyMgr.FinishPreemptiveAttack();

			// A true result means the angry or reflection setup took over the state change. The
			// member sync to SyncPreemptive happens only when neither applies.
			if (SetupAngryState_Coop2P(true)) { return; }

			if (SetupReflectionState_Coop2P(State.PreemptiveAttack, false)) { return; }

			EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncPreemptive);
			SetState(State.Coop2PSyncPreemptiveWait);
		}
	}

	// 怒り
	void UpdateState_Coop2P_Angry()
	{
		// Waits more than 2 s and for the angry process to finish. It then routes by
		// m_coop2PBackupAngryState: PreemptiveAttack resumes, Coop2PWaitMemberReflectionFinish
		// goes to Defense, and anything else passes through AngryUIAnim.
		if (this.effectTime > 2.0f && EL_Singleton<EnemyManager>.I.IsFinishAngryProcess())
		{
			if (m_coop2PBackupAngryState == State.PreemptiveAttack)
			{
				SetState(State.PreemptiveAttack);
			}
			else if (m_coop2PBackupAngryState == State.Coop2PWaitMemberReflectionFinish)
			{
				SetState(State.Defense);
			}
			else
			{
				SetState(State.AngryUIAnim);
			}
		}
		this.effectTime += Time.deltaTime;
	}

	// 怒りUIアニメ
	void UpdateState_Coop2P_AngryUIAnim()
	{
		// Returns straight to the state saved before the angry detour.
		SetState(m_coop2PBackupAngryState);
	}

	void UpdateState_Coop2P_StunIn()
	{
		// Goes straight to TurnEndInit.
		SetState(State.TurnEndInit);
	}

	void UpdateState_Coop2P_Awake()
	{}

	void UpdateState_Coop2P_AwakeSkillRecoverHp()
	{
		// Holds until the deck leaves its AwakeSkill state, then finishes the battle.
		if (EL_Singleton<DeckManager>.GetInstance().GetState() != DeckManager.State.AwakeSkill)
		{
			FinishBattle();
		}
	}

	void UpdateState_Coop2P_Reflection()
	{
		// Party attacks are applied every frame. The window and deck are hidden unless the
		// reflection came from Defense.
		Coop2PBattlePartyAttack();

		bool isFinish = true;

		if (state_backup != State.Defense)
		{
			HideWindowAndDeckForReflection();
		}

		// Finishing needs the deck to stop reflecting and, in multi-play, no pending reflection
		// damage and a sent reflection-attack completion. A frame that flushes the damage list
		// counts as unfinished, so at least one more frame runs after it.
		if (EL_Singleton<DeckManager>.GetInstance().IsReflecting())
		{
			isFinish = false;
		}
		else if(!EL_Singleton<Coop2PManager>.GetInstance().IsSinglePlay)
		{
			EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

			// ヒットストップを無くす
			if (enemyMgr.HasReflectionDamage_Coop2P())
			{
				isFinish = false;
				enemyMgr.ReflectionDamagedAction_Coop2P(enemyMgr.ReflectionDamagedList_Coop2P);
				enemyMgr.ReflectionDamagedList_Coop2P.Clear();
			}

			if (!m_coop2PWebSocket.IsSendCoop2PReflectionAttackComplete())
			{
				isFinish = false;
			}
		}

		if (isFinish)
		{
			// From Defense, this player reports finishing and waits for the other member.
			// Otherwise the UI is restored and control returns to state_backup, and chain attack
			// cards are rechecked when that state is Coop2PWaitMemberAnswer.
			m_isReflectioned = true;
			if (state_backup == State.Defense)
			{
				m_coop2PWebSocket.SendMyReflectionSendFinished(true);
				SetState(State.Coop2PWaitMemberReflection);
			}
			else
			{
				if (this.state_backup == State.Coop2PWaitMemberAnswer)
				{
					//チェインスキル(攻撃)が使用出来るかをチェック
					EL_Singleton<DeckManager>.GetInstance().CheckAttackPossibleCards();
				}
				ShowWindowAndDeckForReflection();
				SetState(this.state_backup);
			}
		}
	}

	void UpdateState_Coop2P_RevivalInit()
	{
		// 復活前の全滅攻撃
		Coop2PBattlePartyAttackAll();

		// 攻撃演出終了を待つ(Waitは毎フレームLoop被る危険性が有るので1フレーム先に走らせる)
		if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }

		// Runs only after the pre-revival attack effects end. effectTime is zeroed so the camera
		// wait counts from here.
		PlayCameraToDefault();

		this.effectTime = 0.0f;

		SetState(State.RevivalCameraWait);
	}

	void UpdateState_Coop2P_RevivalCameraWait()
	{
		if (this.effectTime > 1.0f)
		{
			// After 1 s, the effect resource is looked up by its skill-string key. If it is
			// loaded, it is instantiated and its length is computed from the locator animation. If
			// not, enemies are repopped and the effect is skipped.
			string path = EL_Singleton<GameManager>.GetInstance().GetRevivalEffectData().getPath();
			EL_Singleton<DeckManager>.GetInstance().ResetManualTarget();
			string str	= Utils.MakeEnemySkillString(path);
			var dic = EL_Singleton<BattleSkillManager>.GetInstance().SkillHolderList;
			//ロードしていればエフェクト再生。
			if (dic != null && dic.ContainsKey(str))
			{
				Object obj = dic[str].Resource;
				Reborn = Object.Instantiate(obj) as GameObject;	
				//UIに隠すスクリプトに開けたものがなければ追加する
				if ( Reborn.GetComponent<RebornEffectController>() == null)
				{
					// Adds the controller only when the instantiated prefab lacks one, so it is
					// never duplicated.
					Reborn.AddComponent<RebornEffectController>();
				}
				//今回エフェクトの中のAnimation実行のためのスクリプト		
				Reborn.GetComponentInChildren<EventNotify>().AttachNotifyObject(Reborn, false);

				Transform tnsfrm	= Reborn.transform.FindChild("ROOT/BattleCameraLocator");
				// The battle camera is parented under the effect's camera locator so it follows
				// the effect animation.
				EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.parent = tnsfrm;

				float rt = 1.5f;
				// The clip length plus 1.5 s sets the wait. For example, a 3.0 s clip gives
				// m_rebornEffectTime 4.5.
				this.m_rebornEffectTime = tnsfrm.GetComponent<Animation>().clip.length + rt;
				this.effectTime = 0.0f;
				SetState(State.RevivalEffectWait);
			}
			else
			{	//ロードしていなければ何もしない
				repopRebornEnemy();
				SetState(State.RevivalFinish);
			}
		}

		this.effectTime += Time.deltaTime;
	}

	void UpdateState_Coop2P_RevivalEffectWait()
	{
		// Waits for the time computed in RevivalCameraWait, then resets the timer.
		if (this.effectTime > m_rebornEffectTime)
		{
			this.effectTime = 0.0f;

			SetState(State.RevivalFinish);
		}

		this.effectTime += Time.deltaTime;
	}

	void UpdateState_Coop2P_RevivalFinish()
	{
		if (Reborn != null)
		{
			// The camera is moved out to Reborn's parent before Destroy. Otherwise destroying
			// Reborn would take the camera child with it.
			EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.parent = Reborn.transform.parent;
			Destroy(Reborn);
		}

		// Records the revival play, saves player status, and resets genre choice and answers
		// before the next turn begins.
		EL_Singleton<GameManager>.GetInstance().GetRevivalEffectData().countupPlayCount();
		EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus();

		// 復活時ジャンル決定リセット
		DecideGenreFromMember(true);

		ResetMemberAnswerData();

		SetState(State.TurnEndInit);
	}

	void ResetMemberAnswerData()
	{
		Coop2PManager coopMgr = EL_Singleton<Coop2PManager>.GetInstance();
		coopMgr.ResetAnswerData();
		// -1 marks that no genre is selected.
		coopMgr.SelectedGenreNo = -1;

		coopMgr.answerBufferList.Clear();
	}

	void UpdateState_Coop2P_Passive()
	{
		// Returns to the state saved before the passive detour once the passive routine clears
		// PassiveFlag.
		if (EL_Singleton<EnemyPassiveManager>.GetInstance().PassiveFlag == false)
		{
			SetState(state_backup);
		}
	}

	// パラメータ上昇バフ処理
	void UpdateState_Coop2P_ProcessBuffs()
	{
		// Handles one buff per pass. It waits for the awake HP reduction and for any buff in
		// progress; m_isProcessingBuff is set here and is not cleared in this file.
		if (!EL_Singleton<DeckManager>.GetInstance().IsFinishAwakeHpReduce())
		{
			return;
		}

		if (m_isProcessingBuff)
		{
			return;
		}

		if (this.m_processBuffList.Count > 0)
		{
			BuffWrapper BW = this.m_processBuffList[0];
			// Removing the head entry lets the next pass take the following buff.
			this.m_processBuffList.Remove(BW);
			// Buffs that need no processing are dropped without setting the in-progress flag, so
			// the next frame moves straight to the next buff.
			if (BW.IsNeedProc())
			{
				this.m_processingBuff 	= BW;
				this.m_isProcessingBuff	= true;

				if (this.m_processingBuff.buffTarget == BuffWrapper.BuffTarget.Enemy)
				{
					// The stored int type is cast to the enum of its target. Types without a case
					// here run no process method but still mark a buff as processing.
					switch ((Enemy.BuffType)m_processingBuff.type)
					{
					case Enemy.BuffType.DeathWarrant:
						ProcessEnemyDeathWarrant();
						break;
					case Enemy.BuffType.TimeBom:
						ProcessEnemyTimeBom();
						break;
					case Enemy.BuffType.Poison:
						ProcessEnemyPoison();
						break;
					case Enemy.BuffType.Escape:
						ProcessEnemyEscape();
						break;
					default:
						break;
					}
				}
				else if (this.m_processingBuff.buffTarget == BuffWrapper.BuffTarget.Card)
				{
					switch ((Card.BuffType)m_processingBuff.type)
					{
					case Card.BuffType.DeathSend:
						this.ProcessCardDeathSend();
						break;

					case Card.BuffType.Poison:
						this.ProcessCardPoison();
						break;

					case Card.BuffType.Regeneration:
						this.ProcessCardRegeneration();
						break;

					case Card.BuffType.Berserk:
						this.ProcessCardBerserkDamage();
						break;
					case Card.BuffType.MoraleEnhance:
						this.ProcessCardMoraleEnhance();
						break;

					case Card.BuffType.SpSupport:
						this.ProcessCardSpSupport();
						break;
					}
				}
				else if (this.m_processingBuff.buffTarget == BuffWrapper.BuffTarget.FLD)
				{
					switch ((FieldBuff.BuffType)m_processingBuff.type)
					{
						case FieldBuff.BuffType.FLDAttackOnEnemy:
							this.ProcessFLDAttack();
							break;
						case FieldBuff.BuffType.FLDAttackOnDeck:
							this.ProcessFLDAttackOnDeck();
							break;
						case FieldBuff.BuffType.ChainEnhance:
							this.ProcessChainEnhance();
							break;
						case FieldBuff.BuffType.BurstAttack:
							this.ProcessBurstAttack();
							break;
					}
				}
			}
		}
		else if (this.m_processBuffList.Count <= 0)
		{
			// With the list empty, the deck is updated and field-buff turns tick once for TurnEnd
			// before buff sync.
			EL_Singleton<DeckManager>.GetInstance().UpdateByProcessBuff();
			m_fieldBuffMgr.UpdateBuffTurn(Card.BuffTurnCount.TurnEnd);
			SetState(State.FinishProcessBuffs);
		}
	}

	void UpdateState_Coop2P_FinishProcessBuffs()
	{
		// In multi-play, the host clears the received flag each frame and waits until the other
		// member's quiz state is FinishProcessBuffs, then broadcasts the notice. A client waits
		// for that notice and consumes it.
		CheckCoop2PAsyncCommand(true);

		Coop2PManager coopMgr = EL_Singleton<Coop2PManager>.GetInstance();

		// 1人戦なら待たずにそのまま
		if (coopMgr.IsSinglePlay)
		{
			SetState(State.ProcessMemberBuffs);
			return;
		}

		if (coopMgr.IsHost())
		{
			EL_Singleton<Coop2PManager>.I.IsRecvAllBuffsFinished = false;

			// 自分がホストなら他のメンバーのバフ終了を待つ
			if (coopMgr.GetOtherMemberQuizState() == State.FinishProcessBuffs)
			{
				EL_Singleton<Coop2PManager>.I.SendAllBuffsFinished();
				SetState(State.ProcessMemberBuffs);
			}
		}
		else
		{
			// ホストからの、バフ処理終了通知を待つ
			if (EL_Singleton<Coop2PManager>.I.IsRecvAllBuffsFinished)
			{
				EL_Singleton<Coop2PManager>.I.IsRecvAllBuffsFinished = false;
				SetState(State.ProcessMemberBuffs);
			}
		}
	}

	void UpdateState_Coop2P_ProcessMemberBuffs()
	{
		// バフ判定が終了したら次の同期ステートへ
		EL_Singleton<Coop2PManager>.I.IsRecvAllBuffsFinished = false;

		Coop2PBattlePartyAttackAll();

		// 攻撃演出終了を待つ(Waitは毎フレームLoop被る危険性が有るので1フレーム先に走らせる)
		if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }

		// 死亡待ち
		if (EL_Singleton<EnemyManager>.I.IsCoop2PEnemyDieWaitAnyOne())
		{
			EL_Singleton<Coop2PManager>.I.SendEnemyInfoWait();
			return;
		}

		// 勝利の判定
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish()) { FinishBattle(); return; }

		// 次のステートへどのように遷移するのか
		if (SetupAngryState_Coop2P(true))
		{
			// A true result means the angry setup chose the next state.
			return;
		}
		else
		{
			SetState(State.TurnEndInit);
			return;
		}
	}

	void UpdateState_Coop2P_Talk()
	{}

	void UpdateState_Coop2P_Coop2PTurnEndWait()
	{
		// Deaths and game over are rechecked each frame while the host's save is pending.
		Coop2PBattlePartyDie();

		CheckCoop2PAsyncCommand(false);

		// ここで負けたらダメです
		if (CheckGameOver_Coop2P(State.TurnEnd)) { return; }

		CheckAtkUpFinishMoraleEnhanceBuff();
		
		// ターン終了で敵を倒したスキル
		if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
		{
			ExecuteActionAwakeSkillOnKillEnemy();
			return;
		}

		bool isMemberAllready = true;

		if (EL_Singleton<Coop2PManager>.GetInstance().IsHost())
		{
			if (isMemberAllready)
			{
				EL_Singleton<Coop2PManager>.GetInstance().ResetAttackData();

				CheckAtkUpFinishMoraleEnhanceBuff();

				// Guards the save so it is requested once, even though this handler runs every
				// frame until the callback changes the state. It is cleared in TurnEnd.
				if (!m_isSaveHost)
				{
					m_isSaveHost = true;

					// This roll is used only if EnemyManager is null; otherwise the seed already
					// stored in TurnEnd is reused.
					int randomSeed =UnityEngine.Random.Range(int.MinValue, 1073741823);
					EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
					if(enemyMgr != null)
					{
						randomSeed = enemyMgr.GetRandomSeed();
					}

					int fieldAttackRandomSeed = m_fieldBuffMgr.FieldAttackRandomSeed;

					m_raidSaveRetryCount = 0;

					// State changes only in the callback. The client side goes straight back to
					// TurnEnd and waits there for the host's turn start.
					Coop2PSaveHost(false, () =>
					{
						// ターン開始データにランダムシードを足す
						EL_Singleton<Coop2PManager>.GetInstance().CurrentTurnStartData.randomSeed = randomSeed;
						EL_Singleton<Coop2PManager>.GetInstance().CurrentTurnStartData.fieldAttackRandomSeed = fieldAttackRandomSeed;

						// ターン開始メッセージ送信
						m_coop2PWebSocket.SendTurnStart(EL_Singleton<Coop2PManager>.GetInstance().MemberDataList, randomSeed, fieldAttackRandomSeed);

						// ターン開始
						EL_Singleton<Coop2PManager>.GetInstance().IsAllowStepTurn = true;
						SetState(State.TurnEnd);
					});
				}
			}
		}
		else
		{
			if(isMemberAllready)
			{
				SetState(State.TurnEnd);
			}
		}
	}

	void UpdateState_Coop2P_Coop2PPlayerAtkWait() 
	{
		// effectTime accumulates while the deck attack runs, then is zeroed once party attacks are
		// applied.
		effectTime += Time.deltaTime;

		if (!EL_Singleton<DeckManager>.GetInstance().IsAttackFinished()) { return; }

		Coop2PBattlePartyAttackAll();

		effectTime = 0.0f;

		ChangeStateCoop2PMemberAtkWait();
	}

	void UpdateState_Coop2P_Coop2PMemberAtkWait()
	{
		// 攻撃演出終了を待つ(Waitは毎フレームLoop被る危険性が有るので1フレーム先に走らせる)
		if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }
		// Both the member attack effects and the deck attack must finish.
		if (!EL_Singleton<DeckManager>.GetInstance().IsAttackFinished()) { return; }
		SetState(State.Coop2PAfterMemberAttack);
	}

	void UpdateState_Coop2P_AfterMemberAttack()
	{
		State waitState = State.Coop2PAllAttackFinishWait;

		Coop2PManager coopMgr = EL_Singleton<Coop2PManager>.GetInstance();
		if (!coopMgr.IsSinglePlay)
		{
			State memberState = coopMgr.GetOtherMemberQuizState();

			// In multi-play, holds until the other member has also reached this state or the wait
			// state, so neither side counters ahead.
			if (memberState != State.Coop2PAfterMemberAttack && memberState != waitState) { return; }
		}

		// 死亡待ち
		if (EL_Singleton<EnemyManager>.I.IsCoop2PEnemyDieWaitAnyOne())
		{
			EL_Singleton<Coop2PManager>.I.SendEnemyInfoWait();
			return;
		}

		// ここで反撃判定入れよ
		DoEnemyCounter();

		// Waits until enemy counters finish before resetting answer and attack data.
		if (EL_Singleton<EnemyManager>.GetInstance().IsCountering()) { return; }

		EL_Singleton<Coop2PManager>.GetInstance().ResetAnswerData();
		EL_Singleton<Coop2PManager>.GetInstance().ResetAttackData();
		this.effectTime = 0.0f;

		// Cleared before entering the wait so a stale host notice is not consumed.
		EL_Singleton<Coop2PManager>.I.IsRecvAllAttackFinished = false;
		SetState(waitState);
	}

	void UpdateState_Coop2P_AllAttackWait()
	{
		// Single play goes to Defense without waiting. In multi-play the host waits for the other
		// member to reach Coop2PAllAttackFinishWait and broadcasts, while the client waits for
		// that notice. The victory check runs on frames that do not return early.
		CheckCoop2PAsyncCommand(true);

		// 1人戦なら待たずにそのまま
		if (EL_Singleton<Coop2PManager>.I.IsSinglePlay)
		{
			EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
			SetState(State.Defense);
		}

		// ホスト側
		if (EL_Singleton<Coop2PManager>.I.IsHost())
		{
			// クライアント側の全員攻撃終了待ち
			if (EL_Singleton<Coop2PManager>.I.GetOtherMemberQuizState() == State.Coop2PAllAttackFinishWait)
			{
				EL_Singleton<Coop2PManager>.I.SendAllAttackFinished();
				SetState(State.Defense);
				return;
			}
		}
		else
		{
			// ホスト側の全員攻撃終了を待つ
			if (EL_Singleton<Coop2PManager>.I.IsRecvAllAttackFinished)
			{
				EL_Singleton<Coop2PManager>.I.IsRecvAllAttackFinished = false;
				SetState(State.Defense);
				return;
			}
		}

		// 勝利の判定
		if (EL_Singleton<EnemyManager>.I.IsFinish()) { FinishBattle(); }
	}

	void UpdateState_Coop2P_Coop2PFinishWait()
	{
		// Shows the waiting UI until the SyncFinishBattle sync is confirmed, then hides it and
		// finishes the battle.
		CheckCoop2PAsyncCommand(true);

		// UI表示
		m_coop2PUI.ShowWaitMember(true);

		// ここで負けたらダメです
		if (CheckGameOver_Coop2P(State.Coop2PFinishWait)) { return; }

		// チェック＆あったら通知
		if (!EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncFinishBattle))
		{
			return;
		}

		// UI非表示
		m_coop2PUI.ShowWaitMember(false);

		FinishBattle();
	}

	void UpdateState_Coop2P_Coop2PWaitMemberAnswer() 
	{
		// Runs every frame during answering. Game over, enemy deaths and victory are checked
		// first, and a non-empty skill queue diverts to Coop2PMemberSkill with the current state
		// remembered.
		CheckCoop2PAsyncCommand(true);

		Coop2PBattlePartyAttack();

		if (CheckGameOver_Coop2P(State.TurnEndInit))
		{
			m_isUpdateAfterState = false;
			return;
		}

		// 死亡待ち
		if (EL_Singleton<EnemyManager>.I.IsCoop2PEnemyDieWaitAnyOne())
		{
			EL_Singleton<Coop2PManager>.I.SendEnemyInfoWait();
			return;
		}

		// 勝利の判定
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish()) { FinishBattle(); m_isUpdateAfterState = false; return; }

		//全体スキル処理中は止まる
		if (!m_coop2PSkillManager.IsSkillQueueEnmpy())
		{
			m_coop2PSkillState = state;
			SetState(State.Coop2PMemberSkill);
			return;
		}

		// 回答中 or 反射中
		raidQuizTime -= Time.deltaTime;
		ShowMemberAnswers_Coop2P();

		if (pollingMemberAnswer_Coop2P() != 1) { return; }

		if (SetupAngryState_Coop2P(false)) { return; }

		if (SetupReflectionState_Coop2P(state, false)) { return; }

		if (EL_Singleton<Coop2PManager>.GetInstance().IsHost())
		{
			// The host sends attack data from its own correctness. A client first waits for the
			// host's attack, then pushes its friend's damage into the simulator so its own attack
			// data reflects it.
			SetWithSendMemberAttackData(m_question.GetCorrectState());

			// ジャンル決定者変更
			NextGenreSelecter_Coop2P();

			// 攻撃データ送信
			SetState(State.Coop2PSyncAttackData);
		}
		else
		{
			// ホストの回答待ち
			if (pollingHostAttack_Coop2P() != 1) { return; }

			Coop2PMemberData friendMemberData = EL_Singleton<Coop2PManager>.GetInstance().GetFriendMemberData();

			// 友達のデータだけシミュレートする
			if (friendMemberData.memberAtkData != null)
			{
				foreach (Coop2PAttackData atkData in friendMemberData.memberAtkData.damageList)
				{ m_simulator.SetDamageStack(atkData.index, atkData.damage); }
			}

			SetWithSendMemberAttackData(m_question.GetCorrectState());

			// ジャンル決定者変更
			NextGenreSelecter_Coop2P();

			// 攻撃データ送信
			SetState(State.Coop2PSyncAttackData);
		}

		// Runs only on the frame the answers resolve. The first alive, logged-in member with a
		// correct answer lowers the resurrection count once, and break stops a second decrease.
		List<Coop2PMemberData> memberList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
		foreach (Coop2PMemberData memberData in memberList)
		{
			if (memberData.syncData.isDied == false && memberData.syncData.isLogOut == false)
			{
				if (IsMemberAnswerCorrect(memberData.answerData))
				{
					EL_Singleton<Coop2PManager>.GetInstance().CountDownResurrectionCount();
					break;
				}
			}
		}
	}

	void UpdateState_Coop2P_Coop2PSyncAttackData()
	{
		CheckCoop2PAsyncCommand(true);

		Coop2PBattlePartyAttack();

		if (CheckGameOver_Coop2P(State.TurnEndInit)) { m_isUpdateAfterState = false; return; }

		// 勝利の判定
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish()) { FinishBattle(); m_isUpdateAfterState = false; return; }

		// Waits until every member's attack data has arrived.
		if (pollingMemberAttack_Coop2P() != 1) { return; }

		List<long> answerMemberId = new List<long>();
		int answerNo = -1;
		m_isCorrectMember = false;
		m_memberQuizTime = 0.0f;

		// 攻撃力を反映させる
		List<Coop2PMemberData> memberList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
		List<Coop2PMemberData> friendMemberDataList = new List<Coop2PMemberData>();
		// Friends are logged-in members other than this player; dead members are not excluded.
		// m_isCorrectMember is true if anyone answered correctly, and m_memberQuizTime takes the
		// last correct friend's answer time.
		foreach (Coop2PMemberData memberData in memberList)
		{
			if (memberData.syncData.isLogOut == false && memberData.memberID != EL_Singleton<Coop2PManager>.GetInstance().MyID)
			{
				friendMemberDataList.Add(memberData);
			}

			if (IsMemberAnswerCorrect(memberData.answerData))
			{
				m_isCorrectMember = true;
				if (memberData.memberID != EL_Singleton<Coop2PManager>.GetInstance().MyID)
				{
					m_memberQuizTime = memberData.answerData.answerTime;
				}
			}
		}

		foreach (Coop2PMemberData member in friendMemberDataList)
		{
			Coop2PAnswerData answerData = member.answerData;

			Coop2PMemberAttackData atkData = member.memberAtkData;
			if (atkData != null)
			{
				Coop2PBattleQueue.CommandDataAttack cmd = new Coop2PBattleQueue.CommandDataAttack();
				cmd.memberID = member.memberID;

				cmd.damage = new List<Coop2PAttackData>();
				cmd.type = (int)Coop2PBattleQueue.CommandType.PartyAttack;
				cmd.skillType = -1;
				cmd.damage.AddRange(atkData.damageList);

				// Only attacks with positive total damage are queued. The damage list is cleared
				// afterwards so the same damage is not queued again.
				int totalDamage = 0;
				foreach (Coop2PAttackData atk in cmd.damage)
				{
					totalDamage += atk.damage;
				}

				if (totalDamage > 0)
				{
					m_coop2PQue.EnquePartyAttack(cmd);
				}
				atkData.damageList.Clear();
			}

			if (IsMemberAnswerCorrect(answerData))
			{
				answerMemberId.Add(member.memberID);
			}
			// Keeps the first correct friend's answer number. For example, correct answers 2 then
			// 3 leave answerNo at 2.
			if ((answerNo == -1 || answerNo == answerData.answerNo) && IsMemberAnswerCorrect(answerData) == true)
			{
				answerNo = answerData.answerNo;
			}
			// Clearing answerNo stops the same answer from being counted in a later turn.
			answerData.answerNo = -1;
		}

		m_coop2PTurnList.SetActiveWaitMemberAnswer(false);

		// The host reacts now, using the member-based reaction if its own deck is game over. The
		// client applies the queued attacks and waits in Coop2PHostAtkWait for their effects.
		if (EL_Singleton<Coop2PManager>.I.IsHost())
		{
			if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
			{
				OnAnswerReaction(currentQuiz, m_question.GetCorrectState() == Quiz.CorrectState.Correct);
			}
			else
			{
				OnAnswerReaction_Member(m_isCorrectMember, m_memberQuizTime);
			}
		}
		else
		{
			Coop2PBattlePartyAttack();
			SetState(State.Coop2PHostAtkWait);
		}
	}

	void UpdateState_Coop2P_Coop2PHostAtkWait()
	{
		// 攻撃演出終了を待つ(Waitは毎フレームLoop被る危険性が有るので1フレーム先に走らせる)
		if (!m_coop2PAtkEffectCtrl.IsAttackFinished()) { return; }
		// Same reaction choice as the host side, run once attack effects finish.
		if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
		{
			OnAnswerReaction(currentQuiz, m_question.GetCorrectState() == Quiz.CorrectState.Correct);
		}
		else
		{
			OnAnswerReaction_Member(m_isCorrectMember, m_memberQuizTime);
		}
	}

	void UpdateState_Coop2P_Coop2PPanelChange()
	{
		// The end flag is cleared before the animation starts, so only a completion from this
		// animation moves on.
		m_isCoop2PPanelChangeEnd = false;
		PlayCoop2PPanelChangeAnim();
		SetState(State.Coop2PPanelChangeWait);
	}

	void UpdateState_Coop2P_Coop2PPanelChangeWait()
	{
		if (m_isCoop2PPanelChangeEnd)
		{
			m_isCoop2PPanelChangeEnd = false;
			// Drops the head panel-change entry once its animation has finished, then moves to
			// genre selection.
			m_coop2PSkillManager.DequeuePanelChangeData(0);
			SetState(State.GenreSelect);
		}
	}
	private void UpdateState_Coop2P_Coop2PMemberSkill()
	{
		// The argument is true while enemies remain, and the state changes to the wait right after
		// the skill starts.
		m_coop2PSkillManager.PlayMemberSkill(!EL_Singleton<EnemyManager>.GetInstance().IsFinish());
		SetState(State.Coop2PMemberSkillWait);
	}
}
