/*
 * Drives the quiz battle's state machine from the end of an answer through the attack, enemy
 * panic, defense, raid answer and game-over phases, and keeps the quiz and PvN logs.
 * OnUpdateCameraIn counts effectTime up to 0.7 s, then picks Attack, RaidMemberAtkWait, EnemyPanic
 * or Defense. In EnemyPanic, OnUpdateEnemyPanic starts one coroutine per panic enemy that has not
 * acted yet. Only one runs at a time, because m_enemyPanicActionRoutine stays set until the
 * coroutine clears it; when no such enemy is left, the phase hands over to Defense. ChangeGameOver
 * opens the game-over screen with a callback that routes the player's choice to a battle-log send,
 * a continue or a raid timeout. OnCompleteGameOverBattleSend then retries on a network error or
 * changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Prepares a single QTE: slides the answer window off screen, hides the deck at once and
	/// resets the camera, then stores the current state in state_backup before switching to
	/// InitSingleQTE.
	/// </summary>
	private void ChangeStateInitSingleQTE()
	{
		// Tweens to local y -1000 over 0.5 s; absoluteapply sets the position outright instead of
		// adding an offset.
		iTween.MoveTo(AnswerWindow, iTween.Hash(new object[]
		{
			"y",
			-1000f,
			"time",
			0.5f,
			"isLocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutQuart,
			"absoluteapply",
			true
		}));
		EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.OffScreen, 0f);
		PlayCameraToDefault();
		// The backup must be taken before SetState, or state would already read InitSingleQTE.
		state_backup = state;
		SetState(QuizManager.State.InitSingleQTE);
	}

	/// <summary>
	/// Per-frame update of the camera-in phase. effectTime is both a first-frame flag (zero means
	/// the one-time setup has not run) and the timer for the 0.7 s phase. It returns true on every
	/// path.
	/// </summary>
	private bool OnUpdateCameraIn()
	{
		// One-time setup; effectTime is zeroed again when the phase ends, so the next entry runs
		// it again.
		if (effectTime == 0f)
		{
			// Only for a correct answer whose ex-awake supporter is an attacker: damages are
			// calculated before the summon.
			if (isCorrect && EL_Singleton<DeckManager>.GetInstance().IsAttacker(currentQuiz.exAwakeSupporterId))
			{
				EL_Singleton<DeckManager>.GetInstance().CalculateContructDamages();
				EL_Singleton<DeckManager>.GetInstance().Summon(currentQuiz.supporterId, currentQuiz.exAwakeSupporterId);
			}
			// There are three camera paths. A raid defender plays the player attack motion and
			// sends the queued party attacks, a single 3D battle plays only the motion, and every
			// other battle tweens the battle camera directly.
			if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				m_raidCameraController.Play(BTLCAMERA_MOTIONID.PlayerAttack, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null, null);
				// Each non-null queued member attack is requested once; the queue is then cleared
				// so the same attacks are not sent again on a later entry.
				foreach (RaidBattleQueue.CommandDataAttack current in m_raidQue.GetPartyAttackList())
				{
					if (current != null)
					{
						RequestMemberAttack(current);
					}
				}
				m_raidQue.ClearPartyAttackQue();
			}
			else if (gameMan.IsSingle3dBattle())
			{
				m_raidCameraController.Play(BTLCAMERA_MOTIONID.PlayerAttack, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null, null);
			}
			else
			{
				EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
				float time = 0.7f;
				Vector3 cameraPosition = Vector3.zero;
				Vector3 cameraRotation = Vector3.zero;
				// Extension enemies get a higher and farther camera: (0, 5, -14.5) instead of (0,
				// 4, -11).
				float y = (!instance.IsExtensionEnemy()) ? 4f : 5f;
				float z = (!instance.IsExtensionEnemy()) ? -11f : -14.5f;
				cameraPosition = new Vector3(0f, y, z);
				cameraRotation = new Vector3(EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X, 0f, 0f);
				GameObject gameObject = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject;
				// Only y and z are tweened, so the camera keeps its x; the 0.7 s length matches
				// the phase threshold checked below.
				iTween.MoveTo(gameObject, iTween.Hash(new object[]
				{
					"y",
					cameraPosition.y,
					"z",
					cameraPosition.z,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeInOutQuart,
					"absoluteapply",
					true
				}));
				iTween.RotateTo(gameObject, iTween.Hash(new object[]
				{
					"x",
					cameraRotation.x,
					"time",
					time,
					"easetype",
					iTween.EaseType.easeInOutQuart,
					"absoluteapply",
					true
				}));
			}
			DisappearCamAttachObj();
		}
		// Runs on every frame of the phase for raid defenders, not only the first.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			RaidBattlePartyAttack();
		}
		effectTime += Time.deltaTime;
		// Example: at 60 fps effectTime passes 0.7 after about 43 frames. It is zeroed before the
		// state change, so the next phase that uses effectTime starts from zero.
		if (effectTime > 0.7f)
		{
			effectTime = 0f;
			// A correct answer goes to Attack. On a wrong answer a raid defender goes to the
			// member-attack wait. Otherwise enemy passives update, and the turn moves to
			// EnemyPanic if a panic enemy exists this turn, else to Defense.
			if (isCorrect)
			{
				SetState(QuizManager.State.Attack);
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				SetState(QuizManager.State.RaidMemberAtkWait);
			}
			else
			{
				EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);
				if (EL_Singleton<EnemyManager>.IsValid() && EL_Singleton<EnemyManager>.GetInstance().IsPanicEnemyExistedInThisTurn())
				{
					// Enemy turn setup must happen before EnemyPanic starts polling for panic
					// enemies.
					OnInitializePanicState();
					SetState(QuizManager.State.EnemyPanic);
				}
				else
				{
					SetState(QuizManager.State.Defense);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Non-null only while a panic coroutine runs; the coroutine clears the handle itself as its
	/// last step.
	/// </summary>
	private bool IsEnemyPanicActionRunning()
	{
		return m_enemyPanicActionRoutine != null;
	}

	/// <summary>
	/// Called each frame in EnemyPanic; it returns at once while a routine runs, so panic enemies
	/// act strictly one after another.
	/// </summary>
	private void OnUpdateEnemyPanic()
	{
		if (m_enemyPanicActionRoutine != null)
		{
			return;
		}
		StartEnemyPanicRoutine();
	}

	/// <summary>
	/// Starts the coroutine for the next panic enemy that has not acted yet. If the EnemyManager
	/// instance is null or no such enemy remains, the panic phase ends and the battle moves to
	/// Defense.
	/// </summary>
	private void StartEnemyPanicRoutine()
	{
		EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
		if (instance == null)
		{
			OnCompleteEnemyPanicState();
			return;
		}
		Enemy notYetActionPanicEnemy = instance.GetNotYetActionPanicEnemy();
		if (notYetActionPanicEnemy != null)
		{
			m_enemyPanicActionRoutine = StartCoroutine(EnemyPanicActionRoutine(notYetActionPanicEnemy));
		}
		else
		{
			OnCompleteEnemyPanicState();
		}
	}

	/// <summary>
	/// Sets up the enemy turn, marks it as set up and closes any open dialogs immediately; it does
	/// nothing when EnemyManager is not valid.
	/// </summary>
	private void OnInitializePanicState()
	{
		if (!EL_Singleton<EnemyManager>.IsValid())
		{
			return;
		}
		EL_Singleton<EnemyManager>.GetInstance().SetupTurn();
		m_IsEnemySetupTurn = true;
		if (EL_Singleton<DialogManager>.IsValid())
		{
			EL_Singleton<DialogManager>.GetInstance().CloseAllDialogImmediately(2);
		}
	}

	/// <summary>
	/// Re-enters EnemyPanic with the turn marked as set up, without calling SetupTurn again.
	/// </summary>
	public void OnResumePanicState()
	{
		m_IsEnemySetupTurn = true;
		SetState(QuizManager.State.EnemyPanic);
	}

	/// <summary>
	/// Plays every panic action of one enemy in list order. A step with skill data shows the skill
	/// name for 1 s first. Each step plays the panic effect, starts the action, then waits for the
	/// action's completion callback and for all manager tweens to end before moving on.
	/// </summary>
	private IEnumerator EnemyPanicActionRoutine(Enemy enemy)
	{
		List<SkillData> panicActionList = enemy.GetPanicActionList();
		enemy.OnPostAction(true, true);
		enemy.SetupPanicAction();
		Enemy.PANIC_TYPE panicType = enemy.GetPanicType();
		enemy.ForceProcessBuff(Enemy.BuffType.Panic);
		enemy.AddSkipProcessBuffList(Enemy.BuffType.Panic);
		int i = 0;
		// The count is read once, so the loop runs over the length the list had at the start.
		int count = panicActionList.Count;
		while (i < count)
		{
			SkillData current = panicActionList[i];
			bool isDoingAction = true;
			EL_Singleton<DeckManager>.GetInstance().CheckActionReflection(enemy);
			// A null entry is a plain panic attack: no name label, no wait, and DoEnemyPanicAction
			// sends it to DoPanicAttackAllEnemy.
			if (current != null)
			{
				EL_Singleton<EnemyManager>.GetInstance().CreateSkillNameLabel(enemy, current.text);
				yield return new WaitForSeconds(1f);
			}
			InstantiateAndPlayEnemyPanicAttackEffect(enemy, panicType);
			// Local function captured by the action; it clears the flag polled below, so the
			// coroutine resumes only after the action reports completion.
			void onComplete()
			{
				isDoingAction = false;
			}
			DoEnemyPanicAction(enemy, current, onComplete);
			// Polls once per frame; if onComplete is never invoked, this enemy's routine and the
			// panic phase stay here.
			while (isDoingAction)
			{
				yield return null;
			}
			while (!SimpleSpecialSkill.IsManagersTweenEnded())
			{
				yield return null;
			}
			i++;
		}
		enemy.RefreshAttackTurnSpr();
		// Clearing the handle last lets OnUpdateEnemyPanic start the next enemy on a following
		// frame.
		m_enemyPanicActionRoutine = null;
	}

	/// <summary>
	/// Returns null when the panic type has no effect asset. Assets carrying OneShotEffect use the
	/// one-shot spawn; others use the generic spawn with 1f. An audio control component is added to
	/// whatever is spawned.
	/// </summary>
	private UnityEngine.GameObject InstantiateAndPlayEnemyPanicAttackEffect(Enemy enemy, Enemy.PANIC_TYPE panicType)
	{
		GameObject panicEffectAsset = GetPanicEffectAsset(panicType);
		if (panicEffectAsset == null)
		{
			return null;
		}
		GameObject gameObject;
		if (panicEffectAsset.GetComponent<OneShotEffect>() != null)
		{
			gameObject = EnemyManager.InstantiateAndPlayOneShotEffect(enemy, panicEffectAsset);
		}
		else
		{
			gameObject = EnemyManager.InstantiateAndPlayEffect(enemy, panicEffectAsset, 1f);
		}
		gameObject.AddComponent<VoteResultEffAudioCtrl>();
		return gameObject;
	}

	/// <summary>
	/// Only HAGAN4 maps to an effect; every other type returns null, and no panic effect is shown
	/// for it.
	/// </summary>
	private static GameObject GetPanicEffectAsset(Enemy.PANIC_TYPE type)
	{
		if (type == Enemy.PANIC_TYPE.HAGAN4)
		{
			return EventData_Hagan4.GetEnemyPanicAttackEffect();
		}
		return null;
	}

	/// <summary>
	/// Null skill data selects the panic attack on all targets; otherwise the skill is played as a
	/// special skill using the enemy's main texture.
	/// </summary>
	private void DoEnemyPanicAction(Enemy enemy, SkillData skillData, Action onComplete = null)
	{
		if (skillData == null)
		{
			InvokeEnemyPanicAttack(enemy, onComplete);
		}
		else
		{
			InvokeEnemyPanicSpecialSkill(enemy, skillData, enemy.GetMainTexture(), onComplete);
		}
	}

	private void InvokeEnemyPanicAttack(Enemy enemy, Action onComplete)
	{
		enemy.DoPanicAttackAllEnemy(onComplete);
	}

	/// <summary>
	/// Starts the special skill with onComplete as its end callback and hides the windows for
	/// DeathWarrant and BreakAttack. It records EnemyPanic in state_backup before switching to
	/// SpecialSkill.
	/// </summary>
	private void InvokeEnemyPanicSpecialSkill(Enemy enemy, SkillData skillData, Texture2D cardCharaBigTexture, Action onComplete)
	{
		SimpleSpecialSkill.SetupParam param = CreatePanicSpecialSkillSetupParam(enemy, skillData, cardCharaBigTexture);
		SimpleSpecialSkill.SetSpecialSkill(param, onComplete);
		if (IsNeedHideWindowForEnemyPanicSkill(skillData))
		{
			HideWindowForNPCSkill();
		}
		state_backup = QuizManager.State.EnemyPanic;
		SetState(QuizManager.State.SpecialSkill);
	}

	/// <summary>
	/// Builds the special-skill setup with the dummy card position for this enemy and skill type,
	/// and flags it as a panic skill. Since isNeedCardBigTexture4PanicEnemySkill returns false for
	/// every type, each panic skill gets no big texture and has battle-camera movement disabled.
	/// </summary>
	private SimpleSpecialSkill.SetupParam CreatePanicSpecialSkillSetupParam(Enemy enemy, SkillData skillData, Texture2D cardCharaBigTexture)
	{
		SimpleSpecialSkill.SetupParam setupParam = new SimpleSpecialSkill.SetupParam(skillData);
		setupParam.dummyCardPosition = SimpleSpecialSkill.GetDummyCardPosWithEnemyAndSkillType(enemy, (SkillData.Type)skillData.type);
		setupParam.isEnemyPanicSkill = true;
		if (isNeedCardBigTexture4PanicEnemySkill((SkillData.Type)setupParam.skillData.type))
		{
			setupParam.cardCharaBigTexture = cardCharaBigTexture;
		}
		else
		{
			setupParam.isMoveBattleCameraEnabled = false;
		}
		return setupParam;
	}

	private bool isNeedCardBigTexture4PanicEnemySkill(SkillData.Type skillType)
	{
		return false;
	}

	/// <summary>
	/// Both state_backup and state become Defense, and effectTime is zeroed for the next timed
	/// phase.
	/// </summary>
	private void OnCompleteEnemyPanicState()
	{
		state_backup = QuizManager.State.Defense;
		SetState(QuizManager.State.Defense);
		effectTime = 0f;
	}

	/// <summary>
	/// Card overload: reads the card's special-skill data and applies the same type check; a null
	/// card gives false.
	/// </summary>
	private static bool IsNeedHideWindowForEnemyPanicSkill(Card sSkillCard)
	{
		if (sSkillCard == null)
		{
			return false;
		}
		SkillData sSkillData = sSkillCard.GetSpSkillData();
		return IsNeedHideWindowForEnemyPanicSkill(sSkillData);
	}

	private static bool IsNeedHideWindowForEnemyPanicSkill(SkillData skillData)
	{
		if (skillData == null)
		{
			return false;
		}
		switch ((SkillData.Type)skillData.type)
		{
		case SkillData.Type.DeathWarrant:
		case SkillData.Type.BreakAttack:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Per-frame raid quiz update. It returns false when the frame stops for a death-awake
	/// invocation, a first game-over opening or the battle finishing, and true otherwise. The order
	/// is: async commands and party attacks, death awake, game over, member answers, finish, enemy
	/// death sync, member skills, timer, and finally the local answer.
	/// </summary>
	private bool OnUpdateRaidQuizState()
	{
		CheckRaidAsyncCommand(true);
		RaidBattlePartyAttack();
		if (CheckDeathAwakeInvoke())
		{
			return false;
		}
		if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
		{
			// Game over opens only once: if GameOverManager exists and is initialized, this check
			// falls through and the quiz update continues.
			bool isGameOverNotOpened = EL_Singleton<GameOverManager>.GetInstance() == null || !EL_Singleton<GameOverManager>.GetInstance().isInitialized;
			if (isGameOverNotOpened)
			{
				// Quiz is recorded as the state to return to after the raid game over.
				m_raidGameOverRetState = QuizManager.State.Quiz;
				ChangeGameOver(false);
				if (IsRaidResurrectionWait())
				{
					SetState(QuizManager.State.RaidWaitMemberAnswer);
				}
				return false;
			}
		}
		ShowRaidMemberAnswers(false);
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
		{
			FinishBattle();
			return false;
		}
		// Any raid enemy death is sent as a sync, and the frame ends without touching the timer or
		// the answer.
		if (EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne())
		{
			m_webSocket.SendEnemyDieSync();
			return true;
		}
		// Pending member skills interrupt the quiz; the current state is saved in m_raidSkillState
		// first.
		if (m_raidMemberSkill.Count > 0)
		{
			m_raidSkillState = state;
			SetState(QuizManager.State.RaidMemberSkill);
			return true;
		}
		RaidBattlePartyAttack();
		// Unscaled delta keeps the raid quiz timer in real time even when Time.timeScale changes.
		raidQuizTime -= Time.unscaledDeltaTime;
		if (m_question != null)
		{
			Quiz.CorrectState correctState = m_question.GetCorrectState();
			// Nothing happens while the question is in Wait. After that the answer is sent and the
			// state moves to RaidWaitMemberAnswer, so this block runs once per question.
			if (correctState != Quiz.CorrectState.Wait)
			{
				// On a correct answer every card recalculates its base attack before the attack
				// damages are gathered.
				if (correctState == Quiz.CorrectState.Correct)
				{
					List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
					using (List<Card>.Enumerator enumerator = cardList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Card current = enumerator.Current;
							current.CalcBaseAttack();
						}
					}
				}
				int answerInfo = GetAnswerInfo();
				m_raidAnswerTime = GetQuizAnswerTime();
				// Every member's turn-end flag is cleared for the coming wait.
				using (Dictionary<long, QuizManager.RaidMemberSyncData>.Enumerator syncEnumerator = m_raidSyncList.GetEnumerator())
				{
					while (syncEnumerator.MoveNext())
					{
						KeyValuePair<long, QuizManager.RaidMemberSyncData> syncPair = syncEnumerator.Current;
						syncPair.Value.isTurnEnd = false;
					}
				}
				m_isRaidTurnStart = false;
				QuizManager.RaidAnswerData raidAnswerData = new QuizManager.RaidAnswerData(answerInfo, m_raidAnswerTime);
				// Attack damages are gathered only for a correct answer; for a wrong one the list
				// is left as the constructor made it.
				if (correctState == Quiz.CorrectState.Correct)
				{
					raidAnswerData.atkData.damageList = RaidGetAttackDamages();
				}
				List<RaidDamageInfo> damageList = raidAnswerData.atkData.damageList;
				EL_Singleton<DeckManager>.GetInstance().RegisterPreCalcDamage(damageList);
				int myFastCorrectPoint = EL_Singleton<RaidManager>.I.GetMyFastCorrectPoint();
				// Exact type comparison. A SpotPicture answer also carries the tapped position and
				// quiz number and is sent with its own method; atkData is carried into the new
				// answer object.
				bool isSpotPictureQuiz = m_question.GetType() == typeof(Quiz.SpotPicture);
				if (isSpotPictureQuiz)
				{
					Vector2 selectPosition = ((Quiz.SpotPicture)m_question).GetSelectPosition();
					int selectNo = m_question.GetSelectNo();
					raidAnswerData = new QuizManager.RaidAnswerData_SpotPictureQuiz(selectNo, selectPosition.x, selectPosition.y, QuizNum, m_raidAnswerTime, raidAnswerData.atkData);
					m_webSocket.SendMemberAnswer_SpotPictureQuiz(selectNo, selectPosition.x, selectPosition.y, QuizNum, m_raidAnswerTime, myFastCorrectPoint, damageList);
				}
				else
				{
					m_webSocket.SendMemberAnswer(raidAnswerData.answerNo, QuizNum, m_raidAnswerTime, myFastCorrectPoint, damageList);
				}
				// Stores the local answer under the player's own id. That id must already be a key
				// in m_raidSyncList, since the dictionary getter throws KeyNotFoundException
				// otherwise.
				m_raidSyncList[m_webSocket.GetMyID()].answerData = raidAnswerData;
				if (!IsOpenResurrectionWaitAtRaid())
				{
					NextGenreSelecter();
				}
				// The selected answer is shown only the first time this flag is unset.
				if (!m_isAllReadyShowSelector)
				{
					m_isAllReadyShowSelector = true;
					ShowRaidSelectedAnswer(answerInfo);
				}
				SetState(QuizManager.State.RaidWaitMemberAnswer);
			}
		}
		EnemyTapCheck(false);
		return true;
	}

	/// <summary>
	/// Returns the selected choice number, or -1 when there is no current question.
	/// </summary>
	private int GetAnswerInfo()
	{
		Quiz.Base currentQuestion = CurrentQuestion;
		if (currentQuestion == null)
		{
			return -1;
		}
		return currentQuestion.GetSelectNo();
	}

	/// <summary>
	/// Resets the camera, then waits for the passive manager's routine for the given timing.
	/// </summary>
	private IEnumerator PassiveRoutine(EnemyPassiveManager.ActionTiming actionTiming)
	{
		PlayCameraToDefault();
		yield return StartCoroutine(EL_Singleton<EnemyPassiveManager>.GetInstance().PassiveRoutine(actionTiming));
	}

	/// <summary>
	/// ResumeAttackAfter repeats through RequestPassiveWork; every other timing runs the passive
	/// routine once.
	/// </summary>
	public void RequestPassive(EnemyPassiveManager.ActionTiming actionTiming)
	{
		if (EnemyPassiveManager.ActionTiming.ResumeAttackAfter != actionTiming)
		{
			StartCoroutine(PassiveRoutine(actionTiming));
		}
		else
		{
			StartCoroutine(RequestPassiveWork(actionTiming));
		}
	}

	/// <summary>
	/// Runs the passive routine at least once and repeats while IsUsePassive still reports a
	/// passive for this timing, so chained passives all play.
	/// </summary>
	private IEnumerator RequestPassiveWork(EnemyPassiveManager.ActionTiming actionTiming)
	{
		do
		{
			yield return StartCoroutine(PassiveRoutine(actionTiming));
		}
		while (EL_Singleton<EnemyPassiveManager>.I.IsUsePassive(actionTiming, true));
	}

	/// <summary>
	/// Rebuilds the enemy line-up from revival data. Each enemy's revival id is read before
	/// ResetEnemyData runs. Ids above zero whose current revival data is found are collected, then
	/// placed into slots from index 0 in collection order.
	/// </summary>
	public void repopRebornEnemy()
	{
		EL_Singleton<EnemyManager>.GetInstance().Init();
		Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
		List<EnemyData> list = new List<EnemyData>();
		foreach (Enemy value in enemys)
		{
			int revivalEnemyId = value.GetRevivalEnemyId();
			value.ResetEnemyData();
			if (revivalEnemyId > 0)
			{
				RevivalEnemyData revivalEnemyData = EL_Singleton<GameManager>.GetInstance().GetRevivalEnemyData();
				EnemyData enemyData = null;
				if (revivalEnemyData != null)
				{
					enemyData = revivalEnemyData.GetCurrentRevivalEnemyData(revivalEnemyId);
				}
				if (enemyData != null)
				{
					list.Add(enemyData);
				}
			}
		}
		// Example: three enemies with revival ids 0, 7 and 9, with data found for both, give an
		// enemy count of 2, filled into slots 0 and 1.
		EL_Singleton<EnemyManager>.GetInstance().SetEnemyNum(list.Count);
		if (list.Count > 0)
		{
			for (int j = 0; j < list.Count; j++)
			{
				if (j <= enemys.Length)
				{
					// Each revived slot gets its data, an orb position by index, Init, Idle state,
					// full HP, activation and Repop, in that order.
					enemys[j].SetEnemyData(list[j], false);
					enemys[j].SetOrbPosition(j);
					enemys[j].Init(default(Vector3));
					enemys[j].SetState(Enemy.State.Idle);
					enemys[j].SetHP(enemys[j].GetMaxHP());
					enemys[j].gameObject.SetActive(true);
					enemys[j].Repop();
				}
			}
		}
		// Positions are recomputed after all slots are filled; observers then receive the list of
		// revived enemy data.
		EL_Singleton<EnemyManager>.GetInstance().SetupEnemyPosition(false);
		EventData event_data = new EventData(EventData.Pattern.FinishSetRevivalEnemyData, list);
		EL_Singleton<QuestManager>.GetInstance().NotifyObserver(event_data);
	}

	/// <summary>
	/// Runs side effects on entering certain states; all other states are ignored.
	/// </summary>
	private void OnChangeMainState(QuizManager.State newState, QuizManager.State prevState)
	{
		switch (newState)
		{
		case QuizManager.State.GenreEntry:
			// The battle-start notice with round and boss flag is sent once per encounter;
			// entering Encount resets the flag for the next one.
			if (!m_isSendBattleStartObserver && EL_Singleton<QuestManager>.IsValid())
			{
				int battleRound = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
				Hashtable hashtable = new Hashtable();
				hashtable[QuestEventControllerBase.KEY_ROUND] = battleRound;
				hashtable[QuestEventControllerBase.KEY_IS_BOSS] = EL_Singleton<QuestManager>.GetInstance().IsBossBattle();
				EL_Singleton<QuestManager>.GetInstance().NotifyObserver(new EventData(EventData.Pattern.OnStartBattle, hashtable));
				m_isSendBattleStartObserver = true;
			}
			if (IsNeedShowTalkInBattle())
			{
				SetEnableSupporterUIButton(false);
			}
			break;
		case QuizManager.State.TurnStart:
			// Each turn start resets the reflection flags and allows submission data to be sent
			// again.
			ResetPassedReflectionStateFlag();
			m_canSendSubmissionData = true;
			break;
		case QuizManager.State.Angry:
			EL_Singleton<EnemyManager>.I.RequestAngryProcess(false);
			break;
		case QuizManager.State.Encount:
			m_isSendBattleStartObserver = false;
			break;
		case QuizManager.State.RaidEnemyDieWait:
			DisappearCamAttachObj();
			break;
		}
	}

	/// <summary>
	/// Records one answered quiz: log entry, turn and answer counters, combo, per-genre and
	/// per-type correct counts, and answer time. A null quizData does nothing.
	/// </summary>
	public void UpdateQuizLog(QuizData quizData, bool is_correct, bool isIncrementTurn = true)
	{
		if (quizData != null)
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			QuizData coopOverrideQuizDataFromOriginalQuizData = GetCoopOverrideQuizDataFromOriginalQuizData(quizData);
			// No log entry is added when m_didSSFindAnswerOnThisTurn is set or the quiz has coop
			// override data.
			if (!m_didSSFindAnswerOnThisTurn && coopOverrideQuizDataFromOriginalQuizData == null)
			{
				// The log stores 1 for correct and 0 for wrong.
				QuizLogData quizLogData = new QuizLogData(AbstractNetworkAction.userId, quizData.id, quizData.type, quizData.genreId, (!is_correct) ? 0 : 1);
				instance.quizLog.Add(quizLogData);
			}
			if (isIncrementTurn)
			{
				instance.IncrementCurrentBattleTurn();
			}
			instance.IncrementTotalAnswerCnt();
			if (m_IsMultipleQuiz && m_quizController != null && m_quizController.NeedIncrementTotalMultipleStick())
			{
				instance.IncrementTotalMultipleStick();
			}
			if (is_correct)
			{
				instance.IncrementTotalCorrectCnt();
			}
			QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
			if (questManager != null)
			{
				if (is_correct)
				{
					questManager.IncrementSmComboNum();
					// Quiz type 15 and coop-overridden quizzes are left out of the genre and type
					// correct counts.
					if (quizData.type != 15 && coopOverrideQuizDataFromOriginalQuizData == null)
					{
						questManager.IncrementGenreCorrectCount(quizData.genreId);
						questManager.IncrementQuizTypeCorrectCount(quizData.type);
					}
				}
				else
				{
					questManager.ResetSmComboNum();
				}
				// Counted only for correct answers given before timeState reaches OVER.
				if (is_correct && timeState < TimeState.OVER)
				{
					questManager.IncremantSmTotalExlCnt();
				}
				// Answer time is added only for correct answers with time remaining.
				if (is_correct && GetQuizRestTime() > 0f)
				{
					questManager.AddSmAnswerTime(GetQuizAnswerTime());
				}
			}
		}
	}

	/// <summary>
	/// Adds one PvN log entry (count 1, result 1 or 0, answer time) and, if asked, increments the
	/// cleared-turn counter.
	/// </summary>
	public void UpdatePvnLog(bool is_correct, float time = 0f, bool isIncrementTurn = true)
	{
		if (!EL_Singleton<PlayersStatus>.I.IsPvnMusouMode())
		{
			EL_Singleton<PlayersStatus>.GetInstance().AddUserPvnLog(1, (!is_correct) ? 0 : 1, time);
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().AddUserPvnLog(1, (!is_correct) ? 0 : 1, time);
		}
		if (isIncrementTurn)
		{
			EL_Singleton<PlayersStatus>.GetInstance().IncrementTotalClearTurn();
		}
	}

	public void ChangeGameOverForceAtRaid()
	{
		ChangeGameOver(true);
	}

	/// <summary>
	/// Enters game over. A raid defender whose resurrection wait is open (and isForce false) goes
	/// to resurrection wait while any member is alive; isForce true skips this. Quest state 17
	/// returns to the quest scene. Tutorial ids 12 to 15 run a story talk that ends in
	/// resurrection. Otherwise the game-over screen opens with a result callback.
	/// </summary>
	private void ChangeGameOver(bool isForce = false)
	{
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			if (IsOpenResurrectionWaitAtRaid() && !isForce)
			{
				if (IsAliveAnyOneAtRaid())
				{
					ChangeRaidResurrectionWait();
					((RaidBattleUI)m_raidUI).SetActiveGenreSelectTimer(false);
					return;
				}
				// With nobody alive, the genre selection is reset to 0 and game over proceeds.
				m_genreSelectNo = 0;
			}
			if (m_loadingObj != null)
			{
				UnityEngine.Object.Destroy(m_loadingObj.gameObject);
				m_loadingObj = null;
			}
			((RaidBattleUI)m_raidUI).DestroyRetireDialog();
		}
		if (EL_Singleton<QuestManager>.GetInstance().state == 17)
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
			EL_Singleton<GameManager>.GetInstance().RecoverLeaderSmallTexture();
			SetState(QuizManager.State.Wait);
		}
		else
		{
			int round = 1;
			Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			// Covers tutorial ids 12, 13, 14 and 15.
			if (12 <= (int)tutorialId && (int)tutorialId < 16)
			{
				SetState(QuizManager.State.Tutorial);
				GenTalkObject(round);
				EL_Singleton<TalkStoryManager>.GetInstance().Open("quest", base.gameObject, SetResurrectionAll, true, null, false, 0);
			}
			else
			{
				SetState(QuizManager.State.GameOver);
				// The effect prefab is spawned under this object's parent at the local origin.
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/GameOver"));
				gameObject.transform.parent = base.transform.parent;
				gameObject.transform.localPosition = Vector3.zero;
				// m_isResumeBGM stays false until the player picks a result; the jingle callback
				// below stops the BGM only if the jingle ends first.
				m_isResumeBGM = false;
				EL_Singleton<GameOverManager>.GetInstance().Init(delegate(GameOverManager.RESULT _result)
				{
					m_isResumeBGM = true;
					// On GAME_OVER a raid defender sends the battle log and waits for the
					// callback. A tournament completes directly in HIGH_QUIZ mode, and in any
					// other mode requests a lose result. A tower dungeon check requests a win
					// result and sets Win. Anything else completes directly with result 0.
					if (_result == GameOverManager.RESULT.GAME_OVER)
					{
						if (EL_Singleton<GameManager>.GetInstance().IsDefender())
						{
							NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), new NetworkRequestManager.BattleLogSendDelegate(OnCompleteGameOverBattleSend), null, null, null);
						}
						else if (EL_Singleton<GameManager>.GetInstance().IsTournament())
						{
							GameManager.PVN_EX_MODE pvnExMode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
							if (pvnExMode == GameManager.PVN_EX_MODE.HIGH_QUIZ)
							{
								// Result 0 takes the success path of OnCompleteGameOverBattleSend
								// with no rewards.
								this.OnCompleteGameOverBattleSend(0, null, null, null, null, null, null, null, null, null, null, null, null, null, -1);
							}
							else
							{
								EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.GameOver);
							}
						}
						else if (EL_Singleton<QuestManager>.GetInstance().IsCheckTowerDungeonResult())
						{
							EL_Singleton<QuestManager>.GetInstance().RequestWinResult();
							SetState(QuizManager.State.Win);
						}
						else
						{
							this.OnCompleteGameOverBattleSend(0, null, null, null, null, null, null, null, null, null, null, null, null, null, -1);
						}
						SetState(QuizManager.State.GameOverWait);
					}
					else if (_result == GameOverManager.RESULT.CONTINUE)
					{
						// Raid continue: the server is told first with the current death count,
						// then the player's turn entry is revived, the count incremented, die info
						// reset and own info synced.
						if (EL_Singleton<GameManager>.GetInstance().IsDefender())
						{
							m_webSocket.SendContinue(true, m_raidDieCount, false);
							m_raidBattleTurnList.Revive(m_webSocket.GetMyID());
							m_raidDieCount++;
							ResetDieInfo();
							SyncMyInfo(false);
						}
						m_isSkipTurnStartVoice = true;
						PlaySpeakCardVoice(CardVoiceConsts.Kind.CONTINUE, 0, null);
					}
					else if (_result == GameOverManager.RESULT.RAID_TIMEUP && EL_Singleton<GameManager>.GetInstance().IsDefender())
					{
						// On raid timeout the heartbeat-disconnect handler is removed and the
						// socket is closed with an empty close handler cached in crx.
						m_webSocket.HeartbeatDisconnected = null;
						RaidWebSocket webSocket = m_webSocket;
						if (crx == null)
						{
							crx = delegate(int _code)
							{
							};
						}
						webSocket.SetWSClosed(crx);
						m_webSocket.Close();
					}
				});
				// A raid defender flags its own game over and reports the death with the current
				// death count.
				if (EL_Singleton<GameManager>.GetInstance().IsDefender())
				{
					EL_Singleton<RaidManager>.GetInstance().ValidateMemberGameOverFlag(m_webSocket.GetMyID());
					m_webSocket.SendDied(m_raidDieCount, 0);
				}
				EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.BattleLose, true);
				PlaySpeakCardVoice(CardVoiceConsts.Kind.GAME_OVER, 0, null);
				EL_Singleton<SoundManager>.GetInstance().setJingleCallback(delegate
				{
					if (!m_isResumeBGM)
					{
						EL_Singleton<SoundManager>.GetInstance().StopBGM();
					}
				});
				// Closes the tournament clear window and destroys the fractal window on the
				// manager for the current mode, if that manager exists.
				if (EL_Singleton<GameManager>.GetInstance().IsTournament())
				{
					GameManager.PVN_EX_MODE pvnExMode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
					if (pvnExMode != GameManager.PVN_EX_MODE.HIGH_QUIZ)
					{
						if (EL_Singleton<PvnBattleManager>.GetInstance() != null)
						{
							EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
							EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
						}
					}
					else
					{
						if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null)
						{
							EL_Singleton<EventPvnBattleManager>.GetInstance().CloseClearWindow();
							EL_Singleton<EventPvnBattleManager>.GetInstance().DestroyFlactalWindow();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Completion callback for the game-over battle-log send. A negative result is a network error:
	/// raid and single 3D battles show a yes/no dialog where yes sends again with this method as
	/// the callback and no goes to FATAL, while other modes open the generic error dialog. A
	/// non-negative result leaves the battle.
	/// </summary>
	private void OnCompleteGameOverBattleSend(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData _adData, UserStatusData _user, ArrayList levelDataList, SubmissionReceiveData smRecvData = null, EvDungeonPointData evDungeonPointData = null, ActScoreQuestData actScoreQuestData = null, EventResultData eveEventResultData = null, EventPictBookResultData eventPictBookResultData = null, AdditionalResultUesrStatusData addResultUserStatusData = null, int overwriteLimitType = -1)
	{
		if (result < 0)
		{
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _ret)
				{
					if (_ret == 1)
					{
						NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(0), new NetworkRequestManager.BattleLogSendDelegate(OnCompleteGameOverBattleSend), null, null, null);
					}
					else
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				}, 0);
				if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
				{
					// Moves the dialog just opened to DialogPosition.
					EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
				}
			}
			else
			{
				OpenNetworkErrorDialog(result);
			}
		}
		else
		{
			if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				// The heartbeat handler is removed before closing, and an empty close handler is
				// cached in cre.
				m_webSocket.HeartbeatDisconnected = null;
				RaidWebSocket webSocket = m_webSocket;
				if (cre == null)
				{
					cre = delegate(int _code)
					{
					};
				}
				webSocket.SetWSClosed(cre);
				m_webSocket.Close();
			}
			EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
			// A tournament goes to the event portal in HIGH_QUIZ mode, else to the guild main. A
			// raid defender finalizes the raid and returns to the raid battle scene with result
			// display on. Anything else returns to the area scene and marks the last quest as
			// retired.
			if (EL_Singleton<GameManager>.GetInstance().IsTournament())
			{
				GameManager.PVN_EX_MODE pvnExMode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
				if (pvnExMode == GameManager.PVN_EX_MODE.HIGH_QUIZ)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_PORTAL);
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
				}
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				FinalizeRaidBattle();
				EL_Singleton<GameManager>.GetInstance().IsChangeResult = true;
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
				EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();
			}
			else
			{
				EL_Singleton<GameManager>.GetInstance().ChangeAreaScene(true);
				EL_Singleton<PlayersStatus>.GetInstance().isLastQuestRetired = true;
			}
		}
	}

	/// <summary>
	/// Enables or disables the genre panel button at index; index must lie within m_genrePanelObj.
	/// </summary>
	private void SetEnableGenrePanelButton(int index, bool is_enable)
	{
		m_genrePanelObj[index].GetComponent<EX2D_Button>().ButtonEnable = is_enable;
	}
}
