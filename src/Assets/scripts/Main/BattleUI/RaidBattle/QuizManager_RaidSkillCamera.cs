/*
 * Plays raid special skills and the raid battle camera, and builds the data sent when a member
 * reconnects. A status skill runs as a three-pass coroutine: it shows effects on each target,
 * waits once, then applies poison buffs. An answer skill fires balls at quiz choices. Each ball
 * names its hit handler by string, with this object as receiver, so renaming OnAnswerBallHit,
 * OnAnswerBallHitWithoutDestroy or OnAnswerAway breaks the link without a compile error. The
 * judge-group path queues callbacks in m_callbackQueue, and the hit handler consumes them. Several
 * camera methods use m_raidCameraController without a null check, so
 * InitializeRaidCameraController must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager
{
	private Coroutine RaidSSEnemyStatus(RaidSkillEnemyStatusData skill)
	{
		// Returns the started coroutine so the caller can yield until every pass has finished.
		return StartCoroutine(_RaidSSEnemyStatus(skill));
	}

	private IEnumerator _RaidSSEnemyStatus(RaidSkillEnemyStatusData skill)
	{
		SkillData skillData = skill.skillData;
		// A one-second lead-in runs before any effect, even when the target list ends up empty.
		yield return new WaitForSeconds(1f);

		List<Enemy> targets = new List<Enemy>();
		// Target types other than One and All leave the list empty, so both per-target loops do
		// nothing, but the timed wait below still runs.
		switch (skill.targetType)
		{
		case SkillData.Target.One:
			// For single-target skills, enemyId is used as an index into the raid enemy list, not
			// as an identifier.
			targets.Add(EnemyManager.I.GetRaidEnemyByIndex(skill.enemyId));
			break;
		case SkillData.Target.All:
			targets.AddRange(EnemyManager.I.GetRaidAliveEnemys());
			break;
		default:
			break;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			Enemy target = targets[i];

			// First pass: spawn visuals and apply the immediate effects. Poison damage is deferred
			// to the third pass.
			switch ((SkillData.Type)skillData.type)
			{
				// These types, and DeathWarrant, get no visual or effect in this coroutine.
				case SkillData.Type.Provocation: // 通常、怒り、リミテッド補正UPのいずれか1つのステータスを指定ターン付与
				case SkillData.Type.Anger:
				case SkillData.Type.DeckAttributePowerUp:
				break;

				case SkillData.Type.Poison: // 毒
				{
					// The poison effect is parented to the enemy's card, while the slow effect is
					// parented to the enemy itself. This gives the two effects different local
					// offsets and scale bases.
					var effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_poizon"));
					effect.transform.parent = target.EnemyCard.transform;
					effect.transform.localScale = Vector3.one;
					effect.transform.localPosition = new Vector3(0f, -1.5f, -0.5f);
					SoundManager.GetInstance().PlaySE(SoundManager.SE.Poison, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

					break;
				}

				case SkillData.Type.Slowly: // 鈍化
					// Slow is applied only to enemies not already slowed, so the duration is not
					// refreshed. The sound still plays for each target.
					if (!target.IsAbnormalStatus(Enemy.Status.Slowly))
					{
						var effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
						effect.transform.parent = target.transform;
						effect.transform.localPosition = new Vector3(0f, 0f, -0.4f);
						target.SetSlowly(skillData.param);
						target.RefreshAttackTurnSpr();
					}
					SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
					break;

				case SkillData.Type.Dispel: // 特殊攻撃ディスペル
					target.OnAttackDispel(
						SpecialSkill_Dispel.GetSSAddAwakeDispelBitFlag(skillData.param)
					);
					break;

				case SkillData.Type.ChargeAndDelay: // 即時攻撃+1 & 鈍化
					// Element flags are packed as bits: fire is bit 0, water bit 1, thunder bit 2.
					// For example, fire=1, water=0, thunder=1 gives 1|0|4 = 5. This haste setup
					// sits inside the target loop, so it runs once for each target.
					DeckManager.GetInstance().SetupSpecialHaste(null, skillData.param2, skillData.fire | (skillData.water << 1) | (skillData.thunder << 2));
					OnPostSpSkillHasteByOtherMember();

					if (!target.IsAbnormalStatus(Enemy.Status.Slowly))
					{
						var effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
						effect.transform.parent = target.transform;
						effect.transform.localPosition = new Vector3(0f, 0f, -0.4f);
						target.SetSlowly(skillData.param);
						target.RefreshAttackTurnSpr();
					}
					SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
					break;
				case SkillData.Type.DeathWarrant: // 死の宣告
					break;
			}
		}

		// A single wait runs after all targets are handled: 1.5 s for poison, 1 s for the slow,
		// dispel and charge types, and none for the others.
		switch ((SkillData.Type)skillData.type)
		{
			case SkillData.Type.Provocation: // 通常、怒り、リミテッド補正UPのいずれか1つのステータスを指定ターン付与
			case SkillData.Type.Anger:
			case SkillData.Type.DeckAttributePowerUp:
				break;
			case SkillData.Type.Poison: // 毒
				yield return new WaitForSeconds(1.5f);
				break;

			case SkillData.Type.Slowly: // 鈍化
			case SkillData.Type.Dispel: // 特殊攻撃ディスペル
			case SkillData.Type.ChargeAndDelay: // 即時攻撃+1 & 鈍化
				yield return new WaitForSeconds(1f);
				break;
			case SkillData.Type.DeathWarrant: // 死の宣告
				break;
		}

		// Third pass: poison buffs are applied one enemy at a time with a 1 s wait between them,
		// so three poisoned enemies add 3 s to the coroutine.
		for (int i = 0; i < targets.Count; i++)
		{
			Enemy target = targets[i];

			switch ((SkillData.Type)skillData.type)
			{
				case SkillData.Type.Provocation: // 通常、怒り、リミテッド補正UPのいずれか1つのステータスを指定ターン付与
				case SkillData.Type.Anger:
				case SkillData.Type.DeckAttributePowerUp:
					break;

				case SkillData.Type.Poison: // 毒
					target.SetupBuff(Enemy.BuffType.Poison, skillData.param, skillData.paramType, 31, skillData.param3);
					yield return new WaitForSeconds(1f);
					break;

				case SkillData.Type.Slowly: // 鈍化
				case SkillData.Type.Dispel: // 特殊攻撃ディスペル
				case SkillData.Type.ChargeAndDelay: // 即時攻撃+1 & 鈍化
				case SkillData.Type.DeathWarrant: // 死の宣告
					break;
			}
		}
	}

	private void RequestRaidEnemyDead(Enemy targetEnemy)
	{
		// A null enemy is ignored, so neither completion flag below is set for it.
		if (targetEnemy == null)
		{
			return;
		}

		// Two callbacks set separate completion flags. The death camera completion sets
		// m_isRaidDieCamEnd, and the die animation completion sets m_isRaidDieAnimEnd and counts
		// the kill.
		targetEnemy.RequestRaidEnemyDie(() =>
		{
			m_raidCameraController.Play(BTLCAMERA_MOTIONID.EnemyDeath, true, CameraAnimationCtrl.BlendType.Immediate, 0f, (isImmediate) =>
			{
				m_isRaidDieCamEnd = true;
			});
		}, (enemy) =>
		{
			enemy.DidRaidDeadProduct = true;
			m_isRaidDieAnimEnd = true;
			DeckManager.GetInstance().IncrementEnemyKillCount();
		});
	}

	private Coroutine RaidSSAnswer(RaidSkillAnswerData skill)
	{
		// Judge-group quizzes take their own path. Answers4 and every other quiz type use the
		// four-answer routine.
		switch ((Quiz.Type)GetCurrentQuizType())
		{
			case Quiz.Type.JudgeGroup:
				return StartCoroutine(_RaidSSAnswer_JudgeGroup(skill));

			case Quiz.Type.Answers4:
			default:
				return StartCoroutine(_RaidSSAnswer_Answer4(skill));
		}
	}

	/// <summary>
	/// Converts original choice indices into positions within the current, already-shortened choice
	/// list. Each index drops by the number of earlier-removed indices below it, and an index that
	/// was already removed maps to -1.
	/// </summary>
	public int[] AjustIndexList(int[] removeList)
	{
		// With nothing removed yet, or with a null or empty input, the input array itself is
		// returned, not a copy.
		if (m_skillAnswerEffectedList == null || m_skillAnswerEffectedList.Count <= 0)
			return removeList;

		if (removeList == null || removeList.Length <= 0)
			return removeList;

		int[] newList = new int[removeList.Length];
		for (int i = 0; i < newList.Length; i++)
		{
			int tgt = removeList[i];
			if (m_skillAnswerEffectedList.Contains(tgt))
			{ // 存在してたら変換しない
				newList[i] = -1;
			}
			else
			{ // ない場合は
				// Example: with {1} already removed, input [0,1,3] gives [0,-1,2], because 3 has
				// one removed index below it.
				int shiftVal = 0;
				foreach (var item in m_skillAnswerEffectedList)
				{
					if (item < tgt)
						shiftVal++;
				}
				newList[i] = tgt - shiftVal;
			}
		}
		return newList;
	}

	private IEnumerator _RaidSSAnswer_Answer4(RaidSkillAnswerData skill)
	{
		List<GameObject> targets = GetSSAnswerTargetList();
		if (targets == null || targets.Count < 1)
			yield break;

		// The start point is screen position (200,400) at depth 100, converted through the UI
		// camera.
		var ballPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(new Vector3(200f, 400f, 100f));
		int destroy_num = skill.removeIndexes.Length;
		// A random ±90° picks which side of the straight line every ball in this volley curves
		// toward.
		var direction = UnityEngine.Random.Range(0, 2) != 0 ? -90f : 90f;

		var indextbl = AjustIndexList(skill.removeIndexes);

		var _ball = new Ball[destroy_num];
		UnityEngine.Object ballPrefab = Resources.Load("Prefabs/Battle/Effect/Ball");

		for (int i = 0; i < _ball.Length; i++)
		{
			// Indices that map to -1 or fall past the current list are skipped, which leaves null
			// entries in _ball.
			if (targets.Count <= indextbl[i] || indextbl[i] < 0)
			{
				continue;
			}

			GameObject ballObj = (GameObject)Instantiate(ballPrefab);
			_ball[i] = ballObj.GetComponent<Ball>();
			var target = targets[indextbl[i]];

			// The end point is shifted -191 on x and -10 on z from the choice's position.
			var endPos = target.transform.position + new Vector3(-191f, 0f, -10f);
			// The middle path point is the midpoint, pushed by up to 150 units along
			// Vector3.forward rotated ±90° about the start-to-end axis. This bends each ball's
			// flight into an arc.
			var div = ((endPos - ballPos) / 2f);
			var twist = Quaternion.AngleAxis(direction, div) * Vector3.forward;
			var path = new[]
			{
				ballPos,
				ballPos + div + twist * UnityEngine.Random.Range(0f, 150f),
				endPos
			};

			// Each ball carries its own target, and the hit handler OnAnswerBallHit receives that
			// choice object.
			_ball[i].Setup(4, path, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, "OnAnswerBallHit", target, gameObject, false, skill.attr);
		}

		// Waits the ball flight time, so the delete sound plays as the balls arrive.
		yield return new WaitForSeconds(PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);

		SoundManager.GetInstance().PlaySE(SoundManager.SE.QuizDelete, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	private IEnumerator _RaidSSAnswer_JudgeGroup(RaidSkillAnswerData _skill)
	{
		// Callbacks left from an earlier volley are cleared, so hits from this volley consume only
		// their own entries.
		m_callbackQueue.Clear();

		var gameMan = EL_Singleton<GameManager>.GetInstance();
		List<GameObject> targets = GetSSAnswerTargetList();
		if (targets == null)
			yield break;
		if (targets.Count <= 0)
			yield break;
		if (gameMan == null)
			yield break;

		// The start point goes from the battle camera's screen space to UI world space with z
		// forced to 0, so it matches where the four-answer path's start appears on screen.
		var ballPos = gameMan.BattleCamera.WorldToScreenPoint(new Vector3(200f, 400f, 100f));
		ballPos = new Vector3(ballPos.x, ballPos.y, 0f);
		ballPos = gameMan.UICamera.ScreenToWorldPoint(ballPos);
		int SSParam = _skill.removeIndexes.Length;
		// Only the count of removeIndexes is used here, not their values. Three means delete all.
		// Otherwise the first N targets in list order are hit. Example: with 5 choices, 2 indices
		// hit targets 0 and 1, while 3 indices hit all 5.
		bool isAllDelete = (SSParam == 3);
		int destroy_num = !isAllDelete ? Mathf.Min(targets.Count, SSParam) : targets.Count;
		var direction = UnityEngine.Random.Range(0, 2) != 0 ? -90f : 90f;
		var indexs = new int[destroy_num];

		var _ball = new Ball[destroy_num];
		UnityEngine.Object ballPrefab = Resources.Load("Prefabs/Battle/Effect/Ball");

		// 削除分
		for (int i = 0; i < _ball.Length; i++)
		{
			GameObject ballObj = (GameObject)Instantiate(ballPrefab);
			_ball[i] = ballObj.GetComponent<Ball>();
			var target = targets[i];

			var endPos = target.transform.position + new Vector3(0f, 0f, -10f);
			var div = ((endPos - ballPos) / 2f);
			var twist = Quaternion.AngleAxis(direction, div) * Vector3.forward;
			var path = new[]
			{
				ballPos,
				ballPos + div + twist * UnityEngine.Random.Range(0f, 150f),
				endPos
			};

			// Every callback captures this same indexs array. The loop fills it before any ball
			// can land, so every hit sees the full set.
			indexs[i] = target.GetComponent<JudgeGroupChoiceObject>().choiceNumber;

			var _callback = new OnRaidSSAnswerCallbackClass();
			_callback.m_targetObject = target;
			_callback.m_onRaidSSAnswerCallback = () =>
			{
				// The state is checked when the ball hits, not when it is fired, so the same
				// volley can end up invalidated instead of moved.
				if (m_raidSkillState == State.RaidWaitMemberAnswer)
				{ // ほかメンバーの回答待ち中のキューであれば
					TryInvalidMoveChoiceObject_JudgeGroup(indexs);
				}
				else
				{
					SetMoveChoiceObjectJudgeGroup(indexs);
				}
			};

			m_callbackQueue.Enqueue(_callback);

			// The balls get no target object. OnAnswerBallHitWithoutDestroy instead dequeues
			// callbacks in FIFO order, matching the enqueue order above.
			_ball[i].Setup(4, path, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, "OnAnswerBallHitWithoutDestroy", null, gameObject, false, -1);
		}

		// Choices are soft-locked as soon as the balls are fired, before any hit lands.
		SetSoftLockedBeforeForceMove(indexs);


		// Unlike the four-answer path, the delete sound plays at launch with no wait.
		SoundManager.GetInstance().PlaySE(SoundManager.SE.QuizDelete, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	public void OnAnswerBallHitWithoutDestroy()
	{
		// Hits beyond the number of queued callbacks are ignored.
		if (m_callbackQueue.Count < 1)
		{
			return;
		}

		OnRaidSSAnswerCallbackClass callback = m_callbackQueue.Dequeue();

		// 削除エフェクト
		GameObject effd = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
		var et = effd.transform;
		et.position = callback.m_targetObject.transform.position;
		// The stretched 145×20 scale shapes the death effect to cover a choice panel. The same
		// scale is used in OnAnswerBallHit.
		et.localScale = new Vector3(145f, 20f, 1f);
		SoundManager.GetInstance().PlaySE(SoundManager.SE.Kill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

		if (callback.m_onRaidSSAnswerCallback != null)
		{
			callback.m_onRaidSSAnswerCallback();
		}
	}

	private void OnAnswerBallHit(GameObject _target)
	{
		// 削除エフェクト
		GameObject effd = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
		effd.transform.position = _target.transform.position;
		effd.transform.localScale = new Vector3(145f, 20f, 1f);
		SoundManager.GetInstance().PlaySE(SoundManager.SE.Kill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

		// The hit choice drops 300 local units over the ball flight time. OnAnswerAway is then
		// called on this object with the choice as its parameter.
		var runAwayPosition = _target.transform.localPosition + new Vector3(0f, -300f, 0f);

		iTween.MoveTo(
			_target,
			iTween.Hash(
				"position", runAwayPosition,
				"islocal", true,
				"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
				"easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "OnAnswerAway",
				"oncompleteparams", _target,
				"oncompletetarget", gameObject,
				"absoluteapply", true, "absolutecomplete", true
			)
		);
	}

	public void OnAnswerAway(GameObject _target)
	{
		// Only the children are deactivated, which hides the choice's contents after it slides
		// away.
		Utils.DeactivateChildren(_target, false);
	}

	public bool IsDisabledSelectAnswerBySS()
	{
		// Only the first pending member skill is checked. Answer selection is disabled only while
		// that first skill is an Answer skill.
		if (m_raidMemberSkill.Count == 0)
			return false;

		var sss = m_raidMemberSkill[0];
		if (sss.data.skillType == RaidSkillData.SkillType.Answer)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a full snapshot for a reconnecting member: field buffs, map index, speed mode, the
	/// quiz stack, every member's stats, every enemy's state, and turn and power-up values.
	/// </summary>
	private RaidReconnectSyncData CreateReconnectData(long _lt, int randomSeed, int fieldAttackRandomSeed)
	{
		var data = new RaidReconnectSyncData();


		data.m_syncFieldBuffData = EL_Singleton<FieldBuffManager>.GetInstance().MakeSyncData();
		data.m_BattleMapIndex =	EL_Singleton<BattleField>.I.RaidMapManager.CurrentIndex;
		data.m_battleSpeedMode = (EL_Singleton<GameManager>.GetInstance().IsRaidSpeedMode) ? 1 : 0;

		// The list is shared by reference, not copied, and it is only set when non-empty.
		if (m_usedOverrideSpotPictureQuizAnswerIndexList != null && m_usedOverrideSpotPictureQuizAnswerIndexList.Count > 0)
		{
			data.m_usedOverrideSpotPictureQuizAnswerIndexList = m_usedOverrideSpotPictureQuizAnswerIndexList;
		}

		int quizNum = 0;
		foreach (QuizData q in quizStack)
		{
			var qData = new RaidReconnectSyncData.RaidSyncQuizData();
			qData.Setup(q);
			data.m_quizList.Add(qData);
			quizNum++;
		}
		// Relies on quizInfoList and m_curQuizID having at least as many entries as
		// m_genrePanelObj.
		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			data.m_curQuizID[i] = quizInfoList[i].stackId;
		}

		var members = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		foreach (var m in members)
		{
			var memberData = new RaidReconnectSyncData.RaidSyncMemberData();
			memberData.userID = m.userID;
			memberData.memberID = m.memberID;
			memberData.loginTime = m.loginTime;
			memberData.leaderImageName = m.cardName;
			memberData.leaderAttr = m.cardAttr;
			memberData.leaderSubAttr = m.cardSubAttr;
			// Player and turn numbers are looked up by memberID instead of read from the member
			// record.
			memberData.playerNo = this.GetPlayerNoFromMemberID(memberData.memberID);
			memberData.playerName = m.name;
			memberData.level = m.level;
			memberData.totalCorrect = m.correctCount;
			memberData.totalAnswer = m.totalQuiz;
			memberData.turnNo = this.GetTurnNoFromMemberID(memberData.memberID);
			memberData.isLogout = m.isLogout;
			memberData.totalAnswerTime = m.totalTime;
			memberData.totalDamage = m.totalDamage;
			memberData.totalHeal = m.healPoint;
			memberData.totalSingleCorrect = m.singleCorrectNum;
			memberData.totalFastPt = m.fastCorrectPt;
			memberData.supportPoint = m.supportPoint;
			memberData.assistPoint = m.assistPoint;
			memberData.isGameOver = m.isGameOver;

			memberData.numDeadCnt = m.numDeadCnt;
			memberData.numAliveChar = m.numAliveChar;
			memberData.numUsedSpSkill = m.numUsedSpSkill;
			memberData.totalDamagePerTurn = m.totalDamagePerTurn;
			memberData.numEnemyChangeState = m.numEnemyChangeState;
			memberData.totalCorrectAll = m.totalCorrectAll;
			memberData.isDied = m.isDied;
			memberData.resurrectionCount = m.resurrectionCount;

			data.m_memberList.Add(memberData);
		}
		data.m_targetLoginTime = _lt;

		var enemyList = new List<RaidReconnectSyncData.RaidSyncEnemyData>();
		// Enemy entries follow the order of GetRaidEnemys. RaidReconnectInitAngry reads them back
		// by the same positions, so that order must match on both sides.
		var enemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
		for (int i = 0; i < enemys.Length; i++)
		{
			enemyList.Add(enemys[i].MakeRaidSyncEnemyData());
		}


		data.m_addQuizNum = m_raidAddQuizNum;
		data.m_totalQuizNum = QuizNum;
		data.m_curTurnNo = m_genreSelectNo;
		data.m_percentAtkVal = m_percentageAttackBaseValue;
		data.m_saveTurn = m_raidSaveTurn;
		data.m_enemyDataList = enemyList;
		data.m_powupHpVal = m_raidPowerUpHpMaxValue;
		data.m_powupAtkVal = m_raidPowerUpAtkMaxValue;

		return data;
	}

	/// <summary>
	/// A lighter member list with only identity, leader card and level, without battle stats.
	/// </summary>
	private RaidReconnectMemberData CreateReconnectMemberData()
	{
		var data = new RaidReconnectMemberData();
		var members = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		foreach (var m in members)
		{
			var memberData = new RaidReconnectMemberData.MemberData();

			memberData.userID = m.userID;
			memberData.memberID = m.memberID;
			memberData.leaderImageName = m.cardName;
			memberData.leaderAttr = m.cardAttr;
			memberData.leaderSubAttr = m.cardSubAttr;
			memberData.playerNo = this.GetPlayerNoFromMemberID(memberData.memberID);
			memberData.playerName = m.name;
			memberData.level = m.level;

			data.m_memberList.Add(memberData);
		}

		return data;
	}

	private void SendRaidReconnectSyncData(long _memberID, RaidReconnectSyncData sendData)
	{
		m_webSocket.SendReconnectSyncData(_memberID, sendData);
	}

	private void RaidReconnectInitAngry()
	{
		// Angry mode is not restored while the state is StunIn.
		if (state == State.StunIn)
		{
			return;
		}

		Enemy[] enemys = EnemyManager.I.GetRaidEnemys();
		bool isAngry = false;
		// Any single angry enemy in the reconnect data is enough to switch on the angry UI and
		// angry mode.
		for (int i = 0; i < enemys.Length; i++)
		{
			isAngry |= EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList[i].isAngry;
		}

		if (!isAngry)
		{
			return;
		}
		m_raidUI.SetActiveEnemyUI(true);
		m_raidUI.CloseSkillText();
		EnemyManager.GetInstance().SetupAngryMode();
		for (int i = 0; i < enemys.Length; i++)
		{
			if (!EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList[i].isAngry)
			{
				continue;
			}
			m_raidUI.SetAngryMode(i, true, true);
			// The effect variant is chosen by whether the stored stateID is negative.
			enemys[i].RaidEnemyCtrl.AddAngryEffect(EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList[i].stateID < 0);
		}
	}

	private bool IsRaidTurnEnd()
	{
		return m_isRaidTurnStart;
	}

	private void RaidAddMember(long memberID, long time, bool isDebugAvatar = false)
	{
		// The avatar is always added, and its attack balls route damage through
		// OnHitRaidAttackBall. The second callback does nothing.
		m_partyManager.AddUser(memberID, time, new Action<RaidDamageInfo>(OnHitRaidAttackBall), new Action(()=>{}));

		// A sync entry is created only once for each memberID and never for debug avatars. Its
		// isDied value is copied from the matching RaidManager record.
		if (!this.m_raidSyncList.ContainsKey(memberID) && !isDebugAvatar)
		{
			this.m_raidSyncList.Add(memberID, new RaidMemberSyncData());

			var members = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
			for (int i = 0; i < members.Count; i++)
			{
				RaidManager.RaidMemberCtrlData item = members[i];
				if (item == null)
				{
					continue;
				}

				if (item.memberID == memberID)
				{
					m_raidSyncList[memberID].isDied = item.isDied;
				}
			}
		}

		if (!isDebugAvatar)
		{
			// Debug avatars are not enabled for sending over the web socket.
			m_webSocket.SetSendActive(memberID, true);
		}
	}

	private void OnHitRaidAttackBall(RaidDamageInfo damage)
	{
		var damageData = new Enemy.Damage();
		damageData.effectType = Enemy.Damage.EffectType.L;
		damageData.attr = damage.attr;
		damageData.card = null;
		damageData.val = damage.damage;
		damageData.hitPosition = damage.hitPosition;
		damageData.isAvatarAttack = true;
		damageData.isSpecificHitPos = damage.isSpecificHitPos;

		Enemy enemy = EnemyManager.GetInstance().GetRaidEnemyByIndex(damage.enemyID);
		// A positive partsID redirects the damage to that part, but only if the part exists and is
		// still alive. Otherwise the main enemy takes it.
		if (damage.partsID > 0)
		{
			Enemy partsEnemy = enemy.RaidEnemyCtrl.SearchPartsObjectByID(damage.partsID);
			if (partsEnemy != null)
			{
				if (!partsEnemy.IsDead())
				{
					enemy = partsEnemy;
				}
			}
		}
		enemy.AddExternalConstDamage(damageData);
	}

	private void InitializeRaidCameraController()
	{
		// The controller is created under this object with an identity local transform, so it
		// follows this object's placement.
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/CameraController"));
		Transform t = go.transform;
		t.parent = transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;

		m_raidCameraController = go.GetComponent<CameraController>();
		m_raidCameraController.Initialize(EL_Singleton<GameManager>.GetInstance().BattleCamera);
		// Prefers the animation resource held by GameManager and falls back to loading the raid
		// camera animation from Resources.
		if (EL_Singleton<GameManager>.GetInstance().ResourceHolderCameraAnimation != null)
		{
			m_raidCameraController.SetAnimationPrefab((GameObject)EL_Singleton<GameManager>.GetInstance().ResourceHolderCameraAnimation.Resource);
		}
		else
		{
			m_raidCameraController.SetAnimationPrefab((GameObject)Resources.Load("Prefabs/Camera/RaidCameraAnim"));
		}
		m_raidCameraController.SetEnable(true);
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, false, CameraAnimationCtrl.BlendType.Immediate, 0f, null);
	}

	private CameraController.CAMERA_PLAY_PARAM MakeCameraAnimationParam()
	{
		var param = new CameraController.CAMERA_PLAY_PARAM();

		QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		
		// Effect version 185 or lower eases in over PANEL_SELECT_ACT_INTERVAL. Version 186 and
		// above switches immediately.
		if (questData.raidEffectVersion <= 185)
		{
			param.blendType = CameraAnimationCtrl.BlendType.EasingStart;
			param.easeTime = PANEL_SELECT_ACT_INTERVAL;
			param.isPlayImmediatelly = false;
		}
		else
		{
			param.blendType = CameraAnimationCtrl.BlendType.Immediate;
			param.easeTime = 0f;
			param.isPlayImmediatelly = true;
		}

		param.onComplete = null;
		return param;
	}


	public void PlayCameraMotionByMotionID(BTLCAMERA_MOTIONID motionID, Action<bool> onComplete = null)
	{
		if (m_raidCameraController != null)
		{
			// The controller is re-enabled only in special-skill and enemy-death states. In other
			// states it plays without changing the enabled flag.
			if (GetState() == State.SpecialSkill)
			{
				m_raidCameraController.SetEnable(true);
			}
			else if (GetState() == State.RaidEnemyDie || GetState() == State.RaidEnemyDieWait)
			{
				m_raidCameraController.SetEnable(true);
			}

			m_raidCameraController.Play(motionID, false, CameraAnimationCtrl.BlendType.Immediate, 0f, onComplete);
		}
	}

	/// <summary>
	/// Same enabling rules as PlayCameraMotionByMotionID, but the motion is chosen by name.
	/// </summary>
	public void PlayCameraMotionByName(string targetName, Action<bool> onComplete = null)
	{
		if (m_raidCameraController != null)
		{
			if (GetState() == State.SpecialSkill)
			{
				m_raidCameraController.SetEnable(true);
			}
			else if (GetState() == State.RaidEnemyDie || GetState() == State.RaidEnemyDieWait)
			{
				m_raidCameraController.SetEnable(true);
			}
			m_raidCameraController.Play(targetName, false, CameraAnimationCtrl.BlendType.Immediate, 0f, onComplete);
		}
	}

	public void PlayBasisRaidEnemyAttackCamera()
	{
		// There is no null check here, so InitializeRaidCameraController must have run first.
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.EnemyAttack, MakeCameraAnimationParam());
	}

	public void PlayRaidEnemyAttackCamera(string cameraMotionName)
	{
		// A null or empty motion name falls back to the basic enemy attack motion.
		if (!string.IsNullOrEmpty(cameraMotionName))
		{
			m_raidCameraController.Play(cameraMotionName, MakeCameraAnimationParam());
		}
		else
		{
			PlayBasisRaidEnemyAttackCamera();
		}
	}

	public void PlayBasisRaidEnemyMultiAttackCamera()
	{
		// Plays the same motion and parameters as the single-attack camera.
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.EnemyAttack, MakeCameraAnimationParam());
	}

	public void RequestCameraShake(float shakeRange, float shakeFrame, float beginExpandRate,
		float endExpandRate, int shakePointCount, float animSpeed, BattleCameraShaker.EASING easing)
	{
		CameraController myCam = m_raidCameraController;
		if (myCam != null)
		{
			myCam.RequestShake(shakeRange, shakeFrame, beginExpandRate, endExpandRate, shakePointCount, animSpeed, easing);
		}
	}

	private void RaidSetupLookUpCamera(long targetMemberID)
	{
		// Animation is disabled even when the avatar is not found. In that case the base pose is
		// left as it was.
		m_raidCameraController.SetAnimationEnable(false);
		RaidAvatar avatar = m_partyManager.GetAvatar(targetMemberID);
		if (avatar == null)
		{
			return;
		}
		m_raidCameraController.SetBasePosition(avatar.GetSSLookAtPosition());
		m_raidCameraController.SetBaseRotation(avatar.GetSSLookAtRotation());
	}

	public CameraController GetRaidCameraController()
	{
		return m_raidCameraController;
	}

	public void SendStartQteData()
	{
		var webSocket = m_webSocket;
		if (webSocket == null)
		{
			return;
		}
		webSocket.SendStartQteData();
	}

	private void SendAttackFinishData()
	{
		var webSocket = m_webSocket;
		if (webSocket == null)
		{
			return;
		}

		// Reports the deck's overall HP ratio and dead count when an attack finishes. Nothing is
		// sent if there is no web socket.
		float hpRatio = DeckManager.I.GetAllHpRatio();
		int deadCount = DeckManager.I.GetDeadCount();
		webSocket.SendAttackFinishData(hpRatio, deadCount);
	}

}
