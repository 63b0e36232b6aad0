using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// EnemyManager の敵の行動・状態異常の処理・スペシャルスキルのダメージ
//-------------------------------------------------------------------
public partial class EnemyManager : EL_Singleton<EnemyManager>
{
	//!< 敵の数ごとの、左から数えた敵の番号.
	public int[][] ENEMY_POS_INDEX_TBL = new int[][] {
		new int[] { 0 },
		new int[] { 0, 1 },
		new int[] { 0, 1, 2 },
		new int[] { 0, 1, 2, 3 },
		new int[] { 0, 1, 2, 3, 4 },
	};

	public static EnemyManager Instance { get { return GetInstance(); } }

	//!< 攻撃中のコルーチン.
	private Coroutine m_attackRoutine;
	//!< 先制攻撃中か.
	private bool m_isPreemptiveAttacking;
	//!< 怒りの処理中か.
	private bool m_isAngryProcessing;
	//!< 中断から戻って攻撃中か.
	private bool m_isResumeAttacking;
	//!< スペシャルスキルのダメージ中の敵.
	private List<Enemy> m_ssDamageEnemyList = new List<Enemy>();
	//!< 反射ダメージ(レイド).
	private List<RaidDamageInfo> m_reflectionDamagedList = new List<RaidDamageInfo>();
	private Action<List<RaidDamageInfo>> m_reflectionDamageAction;
	private Action<List<Coop2PAttackData>> m_ssDamageCoop2PAction;
	//!< 読み込んだ敵スキルのリソース名.
	private Dictionary<string, bool> m_esBundleResourceDic = new Dictionary<string, bool>();
	//!< 非サポーター.
	private List<UnSupporter> m_unSupporterList = new List<UnSupporter>();

	public List<RaidDamageInfo> ReflectionDamagedList
	{
		get { return m_reflectionDamagedList; }
	}

	#region 敵の攻撃
	//!< このターンに攻撃する敵がいるか(カウントダウン(SetupTurn)で攻撃ターンが来る生きている敵).
	public bool IsAttacker()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (!enemy.IsDead() && enemy.GetAttackTurn() <= 1)
			{
				return true;
			}
		}
		return false;
	}

	//!< 攻撃ターンが来た敵を順に行動させる.
	public void EnemyAttack()
	{
		// A replaced routine never reaches its cleanup, so the state flags stay as they are until
		// the new routine finishes.
		if (m_attackRoutine != null)
		{
			StopCoroutine(m_attackRoutine);
		}
		m_attackRoutine = StartCoroutine(EnemyAttackRoutine(false));
	}

	private IEnumerator EnemyAttackRoutine(bool isPreemptive)
	{
		yield return null;	// m_attackRoutine が入ってから進める(攻撃する敵がいなくても終わりが分かるように)
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			// Runs after SetupTurn has counted down, so the attack turn has reached 0 here.
			// IsAttacker checks <= 1 before that countdown.
			if (enemy.IsDead() || (!isPreemptive && enemy.GetAttackTurn() > 0))
			{
				continue;
			}
			if (enemy.GetBuff(Enemy.BuffType.Panic) != null)
			{
				continue;
			}
			// Game over stops the whole pass; enemies further right do not act.
			if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
			{
				break;
			}
			enemy.SetupAction();
			while (enemy.HasAction())
			{
				enemy.DoAction();
				// One frame passes after DoAction before the action is polled, so
				// IsCurrentActionFinished is not read in the same frame the action starts.
				yield return null;
				while (!enemy.IsCurrentActionFinished())
				{
					yield return null;
				}
			}
			enemy.OnPostAction(true);
		}
		// These resets run only when the loop ends normally; a routine stopped from outside leaves
		// them set.
		m_attackRoutine = null;
		m_isPreemptiveAttacking = false;
		m_isResumeAttacking = false;
	}

	//!< 攻撃の処理中か.
	public bool IsAttackRequesing()
	{
		return m_attackRoutine != null;
	}

	//!< 中断から戻った攻撃の処理中か.
	public bool IsResumeAttacking()
	{
		return m_isResumeAttacking && m_attackRoutine != null;
	}

	//!< 中断から戻ったとき、中断前に攻撃しようとしていた敵を攻撃させる.
	public void ResumeStrong()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].ShowResumeStrong();
			}
		}
		if (IsAttacker())
		{
			// The flag must be set before EnemyAttack so that IsResumeAttacking is true while the
			// routine runs. With no attacker it is never set.
			m_isResumeAttacking = true;
			EnemyAttack();
		}
	}

	//!< 先制攻撃する敵がいるか.
	public bool IsPreemptiveAttack()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].GetEnemyPreemptiveAttackFlag() != 0)
			{
				return true;
			}
		}
		return false;
	}

	//!< 先制攻撃.
	public void SetupPreemptiveAttack()
	{
		m_isPreemptiveAttacking = true;
		if (m_attackRoutine != null)
		{
			StopCoroutine(m_attackRoutine);
		}
		m_attackRoutine = StartCoroutine(PreemptiveAttackRoutine());
	}

	private IEnumerator PreemptiveAttackRoutine()
	{
		yield return null;	// m_attackRoutine が入ってから進める(攻撃する敵がいなくても終わりが分かるように)
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (enemy.IsDead() || enemy.GetEnemyPreemptiveAttackFlag() == 0)
			{
				continue;
			}
			enemy.SetupAction();
			while (enemy.HasAction())
			{
				enemy.DoAction();
				yield return null;
				while (!enemy.IsCurrentActionFinished())
				{
					yield return null;
				}
			}
			enemy.OnPostAction(true);
		}
		// The preemptive flag is left on here; FinishPreemptiveAttack clears it. Panic and game
		// over are not checked in this pass.
		m_attackRoutine = null;
	}

	public void FinishPreemptiveAttack()
	{
		m_isPreemptiveAttacking = false;
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].param != null)
			{
				enemys[i].param.preemptiveAttack = false;
			}
		}
	}

	//!< 怒り状態の直後に行動中か.
	public bool IsImmediatelyAngryAttacking()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (!enemy.IsDead() && enemy.ai != null && enemy.ai.IsEnableFirstAngryAI() && enemy.HasAction())
			{
				return true;
			}
		}
		return false;
	}

	//!< 怒り状態への移行の演出.
	public void RequestAngryProcess(bool isResume)
	{
		m_isAngryProcessing = true;
		// This routine is not kept in m_attackRoutine, so FinishBattle and EnemyAttack do not stop
		// it.
		StartCoroutine(AngryProcessRoutine(isResume));
	}

	private IEnumerator AngryProcessRoutine(bool isResume)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (enemy.IsDead() || !enemy.IsAngryMode())
			{
				continue;
			}
			enemy.OnAngry();
			if (enemy.ai != null && enemy.ai.IsEnableFirstAngryAI())
			{
				enemy.SetupAction();
				while (enemy.HasAction())
				{
					enemy.DoAction();
					yield return null;
					while (!enemy.IsCurrentActionFinished())
					{
						yield return null;
					}
				}
			}
		}
		// Processing counts as finished only after every angry effect ends, even if no enemy
		// acted.
		while (!IsFinishAngryEffect())
		{
			yield return null;
		}
		m_isAngryProcessing = false;
	}

	public bool IsFinishAngryProcess()
	{
		return !m_isAngryProcessing;
	}

	//!< 死に際の行動を起こす敵がいたら起こす.
	public bool CheckDeathAfterAI()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (enemy.ai == null || !enemy.IsDead() || enemy.ai.IsDeathAfterAttacking())
			{
				continue;
			}
			if (!enemy.ai.IsEnableInvokeDeathAfterAI(true))
			{
				continue;
			}
			enemy.ai.IsDeathAfterActionMode = true;
			// If another routine already holds m_attackRoutine, the flag is still set and true is
			// returned, but no routine starts here. Only the first eligible enemy is handled per
			// call.
			if (m_attackRoutine == null)
			{
				m_attackRoutine = StartCoroutine(DeathAfterRoutine(enemy));
			}
			return true;
		}
		return IsDeathAfterAttacking();
	}

	private IEnumerator DeathAfterRoutine(Enemy enemy)
	{
		enemy.SetupAction();
		while (enemy.HasAction())
		{
			enemy.DoAction();
			yield return null;
			while (!enemy.IsCurrentActionFinished())
			{
				yield return null;
			}
		}
		enemy.ai.IsDeathAfterActionMode = false;
		// Clearing the slot is what lets the next dead enemy's after-death action start on a later
		// call.
		m_attackRoutine = null;
	}

	public bool IsEnableInvokeDeathAfterAI()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (enemy.ai != null && enemy.IsDead() && enemy.ai.HasDeathAfterAI() && !enemy.ai.IsFinishedDeathAfterAction())
			{
				return true;
			}
		}
		return false;
	}

	//!< 新しいAI(レイドの行動スクリプト)を使うか.
	public bool IsEnableNewAI()
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		return gm.IsDefender() || gm.IsSingle3dBattle();
	}

	//!< 必ず通常攻撃させる.
	public void SetForceNormalAttackFlag(int enemyId, bool isForce)
	{
		Enemy enemy = FindEnemyById(enemyId);
		if (enemy != null)
		{
			enemy.IsForceNormalAttack = isForce;
		}
	}

	//!< HPの下限をかける.
	public void SetHpLockPercent(int enemyId, int percent)
	{
		Enemy enemy = FindEnemyById(enemyId);
		if (enemy != null)
		{
			enemy.LockHpPersent = percent;
		}
	}

	private Enemy FindEnemyById(int enemyId)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			// The first enemy with a matching id wins; with no match the setters below change
			// nothing.
			if (enemys[i].param != null && enemys[i].param.id == enemyId)
			{
				return enemys[i];
			}
		}
		return null;
	}

	//!< 反撃AI.
	public void SetupCounterAi(Enemy enemy, Action onFinished)
	{
		StartCoroutine(CounterAiRoutine(enemy, onFinished));
	}

	private IEnumerator CounterAiRoutine(Enemy enemy, Action onFinished)
	{
		if (enemy.ai != null && enemy.ai.data != null)
		{
			// Counter mode is on only while the action is chosen and is cleared before the actions
			// run.
			enemy.ai.data.isCounterMode = true;
			enemy.SetupAction();
			enemy.ai.data.isCounterMode = false;
			while (enemy.HasAction())
			{
				enemy.DoAction();
				yield return null;
				while (!enemy.IsCurrentActionFinished())
				{
					yield return null;
				}
			}
		}
		// The callback runs even when the enemy has no AI data, so the caller is never left
		// waiting.
		if (onFinished != null)
		{
			onFinished();
		}
	}

	public bool HasAlwaysCounter()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].GetBuff(Enemy.BuffType.AttackCounterMulti) != null)
			{
				return true;
			}
		}
		return false;
	}

	//!< ターン中のダメージの計算.
	public void SetupTurnDamage()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].CalcTurnDamage();
		}
	}

	//!< ダメージの表示待ちの敵がいるか.
	public bool IsExistDamageCount()
	{
		return !IsFinishEnemyDamage();
	}

	//!< 強敵ラベルの表示.
	public void ShowStrongEnemyLabel(float delay)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].param != null && enemys[i].param.isStrong)
			{
				enemys[i].ShowStrongLabel(delay);
			}
		}
	}

	//!< 敵の状態(EnemyState)の変化.
	public bool IsChangeEnemyState()
	{
		return GetChangeEnemyStateDataList().Count > 0;
	}

	public List<EnemyStateData.StateData> GetChangeEnemyStateDataList()
	{
		List<EnemyStateData.StateData> list = new List<EnemyStateData.StateData>();
		for (int i = 0; i < m_enemyNum; i++)
		{
			EnemyStateData.StateData data = enemys[i].GetChangeStateData();
			if (data != null)
			{
				list.Add(data);
			}
		}
		return list;
	}

	//!< チュートリアル用: イベントボスの残りHP.
	public int GetEventEnemyHp()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				return enemys[i].GetHP();
			}
		}
		// Returns the first living enemy's HP, or 0 once all are dead.
		return 0;
	}

	//!< 戦闘の終わり.
	public void FinishBattle()
	{
		// Only the coroutine held in m_attackRoutine is stopped; the angry, time bomb, escape and
		// counter routines keep running.
		if (m_attackRoutine != null)
		{
			StopCoroutine(m_attackRoutine);
			m_attackRoutine = null;
		}
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].DeleteTargetEffect();
		}
		m_ssDamageEnemyList.Clear();
	}

	//!< 同じ敵への攻撃の判定のリセット.
	public void ResetSameAttack()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].isSameAttackOk = true;
		}
	}

	//!< 復活する敵がいるか.
	public bool IsRevivalExist()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsDead() && enemys[i].GetRevivalEnemyId() > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsDeadOrDeathContractWithoutRevival()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			// Any living enemy without a death contract makes this false before revival is
			// considered.
			if (!enemy.IsDead() && !enemy.IsDeathContruct())
			{
				return false;
			}
		}
		return IsDeadWithoutRevival() || !IsRevivalExist();
	}

	public bool IsEnemyEmpty()
	{
		return GetAliveEnemyNum() == 0;
	}

	public int GetEnemyNum()
	{
		return m_enemyNum;
	}

	public List<Enemy> GetEnemys(List<int> indexList)
	{
		List<Enemy> list = new List<Enemy>();
		foreach (int index in indexList)
		{
			Enemy enemy = GetEnemy(index);
			if (enemy != null)
			{
				list.Add(enemy);
			}
		}
		return list;
	}

	//!< 一番左・右にいる生きている敵.
	public Enemy GetMostLeftEnemy()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				return enemys[i];
			}
		}
		return null;
	}

	public Enemy GetMostRightEnemy()
	{
		for (int i = m_enemyNum - 1; i >= 0; i--)
		{
			if (!enemys[i].IsDead())
			{
				return enemys[i];
			}
		}
		return null;
	}

	//!< 属性の相性で並べる(target_attr に強い方が先).
	public static int AttrCompare(int target_attr, Enemy a, Enemy b)
	{
		float rateA = target_attr == Consts.NONE_ATTR || a.GetAttr() == Consts.NONE_ATTR ? 1f : Consts.AISHOU[target_attr, a.GetAttr()];
		float rateB = target_attr == Consts.NONE_ATTR || b.GetAttr() == Consts.NONE_ATTR ? 1f : Consts.AISHOU[target_attr, b.GetAttr()];
		// Sorts in descending order of rate. For example, rateA 2 and rateB 0.5 give
		// 0.5.CompareTo(2) = -1, which puts a first. Either side having no attribute counts as 1.
		return rateB.CompareTo(rateA);
	}
	#endregion

	#region 状態異常
	//!< 時限爆弾の表示を出す・隠す.
	public void SetActiveTimeBomBuff(bool isActive)
	{
		IsActiveTimeBom = isActive;
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy.Buff buff = enemys[i].GetBuff(Enemy.BuffType.TimeBom);
			if (buff != null && buff.icon != null)
			{
				// Dead enemies' bomb icons stay hidden even while bombs are shown.
				buff.icon.SetActive(isActive && !enemys[i].IsDead());
			}
		}
	}

	//!< 時限爆弾のカウントと爆発.
	public void ProcessTimeBom(Action onComplete)
	{
		StartCoroutine(ProcessTimeBomRoutine(onComplete));
	}

	private IEnumerator ProcessTimeBomRoutine(Action onComplete)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			Enemy.Buff buff = enemy.GetBuff(Enemy.BuffType.TimeBom);
			if (enemy.IsDead() || buff == null)
			{
				continue;
			}
			if (buff.turn > 0)
			{
				// A bomb with turns left counts down; one at 0 explodes. Each enemy's effect
				// finishes before the next enemy's starts.
				yield return StartCoroutine(enemy.CountDownTimeBom(buff, null));
			}
			else
			{
				yield return StartCoroutine(enemy.ExecTimeBom(buff, null));
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	//!< 死の宣告のカウントと実行.
	public IEnumerator ProcessDeathWarrant()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			Enemy.Buff buff = enemy.GetBuff(Enemy.BuffType.DeathWarrant);
			if (enemy.IsDead() || buff == null)
			{
				continue;
			}
			bool isDone = false;
			if (buff.turn > 0)
			{
				enemy.CountDownDeathWarrant(buff, () => { isDone = true; });
			}
			else
			{
				enemy.ExecDeathWarrant(() => { isDone = true; });
			}
			// Each countdown or execution must invoke its callback, or this loop never ends.
			// Enemies are handled one at a time, left to right.
			while (!isDone)
			{
				yield return null;
			}
		}
	}

	//!< 逃亡のカウントと逃亡.
	public void ProcessEscape(Action onComplete)
	{
		StartCoroutine(ProcessEscapeRoutine(onComplete));
	}

	private IEnumerator ProcessEscapeRoutine(Action onComplete)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			Enemy.Buff buff = enemy.GetBuff(Enemy.BuffType.Escape);
			if (enemy.IsDead() || buff == null)
			{
				continue;
			}
			bool isDone = false;
			if (buff.turn > 0)
			{
				enemy.CountDownEscapeEffect(buff, () => { isDone = true; });
			}
			else
			{
				enemy.ExecuteEscape(() => { isDone = true; }, false);
			}
			while (!isDone)
			{
				yield return null;
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	//!< 鈍足をかけられる敵がいるか.
	public bool IsValidSlowly()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].IsValidDamage())
			{
				return true;
			}
		}
		return false;
	}

	//!< 死の宣告をかけられる敵がいるか.
	public bool IsValidDeathWarrant(SkillData spSkillData)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].GetBuff(Enemy.BuffType.DeathWarrant) == null)
			{
				return true;
			}
		}
		return false;
	}

	//!< 時限爆弾をかけられる敵がいるか.
	public bool IsValidTimeBom(SkillData spSkillData)
	{
		int attrBit = spSkillData.MakeAttributeBit();
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsValidTimeBom(attrBit))
			{
				return true;
			}
		}
		return false;
	}

	//!< 解除できるバフを持つ敵がいるか.
	public bool IsValidDispel(int dispelStatusBitFlag)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].checkDispel(dispelStatusBitFlag))
			{
				return true;
			}
		}
		return false;
	}

	//!< サポーター初回狂化スキルの狂化を解く.
	public void DoSupporterInitAngry()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (!enemy.IsDead() && enemy.ai != null && enemy.IsAngryMode())
			{
				enemy.ai.SetAngryMode(false);
			}
		}
	}

	//!< パニック中でまだ行動していない敵.
	public Enemy GetNotYetActionPanicEnemy()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			// Returns the leftmost panicked enemy whose attack turn has come; panicked enemies are
			// skipped in EnemyAttackRoutine.
			if (!enemy.IsDead() && enemy.GetBuff(Enemy.BuffType.Panic) != null && enemy.GetAttackTurn() <= 0)
			{
				return enemy;
			}
		}
		return null;
	}

	public bool IsPanicEnemyExistedInThisTurn()
	{
		return ExistsEnemyHasBuff(Enemy.BuffType.Panic);
	}
	#endregion

	#region 宝箱
	//!< 倒した敵に宝箱を付ける.
	public void AttachTreasure(Enemy enemy)
	{
		// At most one treasure per battle, and only on the enemy whose id matches the drop target.
		// enemy.param must be non-null here.
		if (isDropped || EL_Singleton<QuestManager>.GetInstance().GetDropEnemyId() != enemy.param.id)
		{
			return;
		}
		isDropped = true;
		treasureDroppedEnemyIndex = FindEnemyIndex(enemy);
		treasureState = TreasureState.Apper;
	}

	//!< 宝箱を約束する(倒すと宝箱を出す敵).
	public void SetTreasureContract(Enemy enemy)
	{
		AttachTreasure(enemy);
	}

	//!< 中断から戻ったときの宝箱.
	public void SetupTreasureFromResumeLoadData()
	{
		if (isDropped)
		{
			treasureState = TreasureState.ApperedIdle;
		}
	}

	//!< 宝箱を開ける.
	public void OpenTreasureBox()
	{
		if (!isDropped)
		{
			return;
		}
		// Both states are set within the same call, so only Finish can be seen afterward.
		treasureState = TreasureState.Open;
		EL_Singleton<QuestManager>.GetInstance().SetTresure();
		treasureState = TreasureState.Finish;
	}
	#endregion

	#region スペシャルスキルのダメージ
	//!< スペシャルスキルのダメージの値.
	public SkillData.ContructParam MakeSpSkillDamageParam(Card card, Enemy target, int attr, int damage, float percentageUp, int valueUp, int value1, int value2, SkillData.Type type, Enemy.Damage.EffectType? effectType = null, bool isIgnoreEffect = false)
	{
		SkillData.ContructParam param = new SkillData.ContructParam();
		param.card = card;
		param.attr = attr;
		param.damage = damage;
		param.percentageUp = percentageUp;
		param.valueUp = valueUp;
		param.value1 = value1;
		param.value2 = value2;
		param.type = type;
		param.isIgnoreEffect = isIgnoreEffect;
		// Each target is registered only once, however many hits it takes; IsSSkillfinished waits
		// on every enemy in this list.
		if (target != null && !m_ssDamageEnemyList.Contains(target))
		{
			m_ssDamageEnemyList.Add(target);
		}
		return param;
	}

	//!< 単体へのスペシャルスキル攻撃.
	public void SetupSpecialSkillAttackSingle(Card card, Enemy target, int attr, int damage, float percentageUp, int valueUp, int value1, int value2, SkillData.Type type, Enemy.Damage.EffectType? effectType = null, bool isIgnoreEffect = false)
	{
		// A missing or dead target is swapped for a random living enemy. If none is alive, no
		// damage and no coop report happen.
		if (target == null || target.IsDead())
		{
			target = GetRandomAliveEnemy();
			if (target == null)
			{
				return;
			}
		}
		SkillData.ContructParam param = MakeSpSkillDamageParam(card, target, attr, damage, percentageUp, valueUp, value1, value2, type, effectType, isIgnoreEffect);
		param.isLast = true;
		List<Coop2PAttackData> coopDamages = new List<Coop2PAttackData>();
		AddSSDamageCoop2P(coopDamages, Coop2PAttackData.Type.Meteor, effectType, target, attr, target.AddSSDamage(param, true));
		SendSSDamageCoop2P(coopDamages);
	}

	//!< 全体へのスペシャルスキル攻撃(順番に).
	public void SetupSpecialSkillAttackAll(Card card, int attr, int damage, float percentageUp, int valueUp, int value1, int value2, SkillData.Type type, Enemy.Damage.EffectType? effectType = null)
	{
		SetupSpecialSkillAttackAllSameTime(card, attr, damage, percentageUp, valueUp, value1, value2, type, effectType, false);
	}

	//!< 全体へのスペシャルスキル攻撃(同時に).
	public void SetupSpecialSkillAttackAllSameTime(Card card, int attr, int damage, float percentageUp, int valueUp, int value1, int value2, SkillData.Type type, Enemy.Damage.EffectType? effectType = null, bool isIgnoreEffect = false)
	{
		// Alive enemies are collected before any damage is applied, so an enemy killed by an
		// earlier hit in this pass still gets its own hit.
		List<Enemy> targets = new List<Enemy>();
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				targets.Add(enemys[i]);
			}
		}
		List<Coop2PAttackData> coopDamages = new List<Coop2PAttackData>();
		for (int i = 0; i < targets.Count; i++)
		{
			SkillData.ContructParam param = MakeSpSkillDamageParam(card, targets[i], attr, damage, percentageUp, valueUp, value1, value2, type, effectType, isIgnoreEffect);
			// Only the final target's hit is flagged isLast; with no living enemies nothing is
			// added and nothing is sent.
			param.isLast = i == targets.Count - 1;
			AddSSDamageCoop2P(coopDamages, Coop2PAttackData.Type.Meteor, effectType, targets[i], attr, targets[i].AddSSDamage(param, true));
		}
		SendSSDamageCoop2P(coopDamages);
	}

	//!< 割合ダメージのスペシャルスキル攻撃(HP の power % を削る).
	public void SetupSpecialSkillPercentageAttack(Card card, Enemy target, int attack, int power, int maxDamage)
	{
		// An explicit target is used as given, even if it is dead; only a null target spreads the
		// attack over every living enemy.
		List<Enemy> targets = new List<Enemy>();
		if (target != null)
		{
			targets.Add(target);
		}
		else
		{
			for (int i = 0; i < m_enemyNum; i++)
			{
				if (!enemys[i].IsDead())
				{
					targets.Add(enemys[i]);
				}
			}
		}
		List<Coop2PAttackData> coopDamages = new List<Coop2PAttackData>();
		foreach (Enemy enemy in targets)
		{
			// Integer math that rounds down, e.g. HP 12345 with power 30 gives 370350 / 100 =
			// 3703. The product is an int, so HP × power must stay below int.MaxValue; with power
			// 100 that is an HP of about 21.4 million.
			int damage = enemy.GetHP() * power / 100;
			if (maxDamage > 0)
			{
				damage = Mathf.Min(damage, maxDamage);
			}
			// At least 1 damage is always dealt, even when the cap or a low HP rounds down to 0.
			// Percentage damage is sent with no attribute.
			AddSSDamageCoop2P(coopDamages, Coop2PAttackData.Type.PercentageAttack, null, enemy, Consts.NONE_ATTR, enemy.AddFixedSkillDamage(card, Mathf.Max(damage, 1), SkillData.Type.PercentageAttack));
		}
		SendSSDamageCoop2P(coopDamages);
	}

	//!< 協力プレイ: 割合ダメージ・メテオのスキル攻撃(Meteor の演出のもの)の、敵が受けたダメージを積む.
	private void AddSSDamageCoop2P(List<Coop2PAttackData> damages, Coop2PAttackData.Type type, Enemy.Damage.EffectType? effectType, Enemy enemy, int attr, Enemy.Damage damage)
	{
		// A Meteor-type report is only recorded when the effect really is Meteor; a null or other
		// effect is dropped. Without a registered coop callback nothing is collected at all.
		if (m_ssDamageCoop2PAction == null || damage == null || (type == Coop2PAttackData.Type.Meteor && effectType != Enemy.Damage.EffectType.Meteor))
		{
			return;
		}
		Coop2PAttackData data = new Coop2PAttackData();
		data.type = (int)type;
		data.attr = attr;
		data.damage = damage.val;
		data.index = FindEnemyIndex(enemy);
		data.enemy_id = enemy.param.id;
		damages.Add(data);
	}

	//!< 協力プレイ: 積んだスキル攻撃のダメージを相方へ送る(QuizManager の SetupSpSkillDamageCallback_Coop2P).
	private void SendSSDamageCoop2P(List<Coop2PAttackData> damages)
	{
		if (m_ssDamageCoop2PAction != null && damages.Count > 0)
		{
			m_ssDamageCoop2PAction(damages);
		}
	}

	//!< スペシャルスキルのダメージが全て終わったか.
	public bool IsSSkillfinished()
	{
		// Clearing the list is a side effect of the first call that finds every enemy done. After
		// that the list is empty, so later calls return true at once until new damage is
		// registered.
		foreach (Enemy enemy in m_ssDamageEnemyList)
		{
			if (!enemy.IsDamageEnd())
			{
				return false;
			}
		}
		m_ssDamageEnemyList.Clear();
		return true;
	}

	//!< スペシャルスキルの命中の記録を消す.
	public void ClearFlagHittingSkill()
	{
		m_ssDamageEnemyList.Clear();
	}

	//!< スペシャルスキルの対象の敵.
	public List<Enemy> GetSSEnemyTargetList(Card card, SpecialSkill_Base skill)
	{
		List<Enemy> list = new List<Enemy>();
		if (card.HasManualTarget() && card.manualTarget != null && !card.manualTarget.IsDead())
		{
			list.Add(card.manualTarget);
			return list;
		}
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				list.Add(enemys[i]);
			}
		}
		return list;
	}

	//!< 反射ダメージ(レイド)があるか.
	public bool HasReflectionDamage()
	{
		return m_reflectionDamagedList.Count > 0;
	}

	public void ReflectionDamagedAction(List<RaidDamageInfo> damages)
	{
		if (m_reflectionDamageAction != null && damages.Count > 0)
		{
			// A copy is handed over, so the receiver is unaffected if the caller clears or reuses
			// its list.
			m_reflectionDamageAction(new List<RaidDamageInfo>(damages));
		}
	}

	public void SetReflectionDamageAction(Action<List<RaidDamageInfo>> action)
	{
		m_reflectionDamageAction = action;
	}

	public void SetSSDamageCoop2PAction(Action<List<Coop2PAttackData>> action)
	{
		m_ssDamageCoop2PAction = action;
	}

	//!< 反射ダメージ(協力プレイ).
	private List<Coop2PAttackData> m_reflectionDamagedList_Coop2P = new List<Coop2PAttackData>();
	private Action<List<Coop2PAttackData>> m_reflectionDamageAction_Coop2P;

	public List<Coop2PAttackData> ReflectionDamagedList_Coop2P
	{
		get { return m_reflectionDamagedList_Coop2P; }
	}

	public bool HasReflectionDamage_Coop2P()
	{
		return m_reflectionDamagedList_Coop2P.Count > 0;
	}

	public void ReflectionDamagedAction_Coop2P(List<Coop2PAttackData> damages)
	{
		if (m_reflectionDamageAction_Coop2P != null && damages.Count > 0)
		{
			// A copy is handed over, as with the raid version.
			m_reflectionDamageAction_Coop2P(new List<Coop2PAttackData>(damages));
		}
	}

	public void SetReflectionDamageAction_Coop2P(Action<List<Coop2PAttackData>> action)
	{
		m_reflectionDamageAction_Coop2P = action;
	}

	//!< 協力プレイで、相手の倒した同期を待っている敵がいるか.
	public bool IsCoop2PEnemyDieWaitAnyOne()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsCoop2PDieWait())
			{
				return true;
			}
		}
		return false;
	}

	public bool ExistCoop2PEnemyDying()
	{
		return IsCoop2PEnemyDieWaitAnyOne();
	}
	#endregion

	#region 演出
	//!< 敵をまとめて回す(スペシャルスキルのカメラ).
	public void RotateEnemy(float angleX, float time, iTween.EaseType easeType)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			iTween.RotateTo(enemys[i].gameObject, iTween.Hash("x", angleX, "time", time, "easetype", easeType, "islocal", true));
		}
	}

	//!< 敵にエフェクトを付けて再生する(time 秒後に消す. 負なら消さない).
	public static GameObject InstantiateAndPlayEffect(Enemy enemy, GameObject prefab, float time)
	{
		GameObject effect = (GameObject)Instantiate(prefab);
		effect.transform.parent = enemy.transform;
		Utils.InitTransform(effect.transform);
		// A negative time leaves the effect alive until it removes itself or its enemy is
		// destroyed.
		if (time >= 0f)
		{
			Destroy(effect, time);
		}
		return effect;
	}

	public static GameObject InstantiateAndPlayOneShotEffect(Enemy enemy, GameObject prefab)
	{
		// OneShotEffect は自分で消える
		return InstantiateAndPlayEffect(enemy, prefab, -1f);
	}

	//!< 挑発の発動演出.
	public void InstantiateProvocationActEffect()
	{
		Enemy enemy = GetProvocationEnemy();
		if (enemy == null)
		{
			return;
		}
		InstantiateAndPlayEffect(enemy, (GameObject)Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_provocation_act"), 2f);
	}

	//!< 敵の上にスキル名を出す.
	public void CreateSkillNameLabel(Enemy enemy, string text)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
		EnemySkillEffect effect = obj.GetComponent<EnemySkillEffect>();
		effect.SetTarget(enemy.transform);
		effect.SetText(text);
		Destroy(obj, 1f);
	}

	//!< 敵スキルのループエフェクトのリソースを読み込み対象にする.
	public void SetESBundleResourceListForLoopEffect(string assetName, bool isNeedClear)
	{
		if (isNeedClear)
		{
			m_esBundleResourceDic.Clear();
		}
		// Assigning by key means adding the same asset twice keeps a single entry.
		m_esBundleResourceDic[assetName] = true;
	}

	public void ResetESBundleResourceList(string assetName)
	{
		m_esBundleResourceDic.Remove(assetName);
	}

	//!< 敵とUIの表示.
	public void SetEnemyUIActivateFlag(bool isActive)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].SetHpBGActive(isActive && !enemys[i].IsDead());
			enemys[i].SetActiveBuffIcon(isActive);
		}
	}

	//!< 出現演出の終わり.
	public void CompleteEnemyEntry()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].StopEntryParticle();
			if (!enemys[i].IsDead())
			{
				enemys[i].SetState(Enemy.State.Idle);
			}
		}
	}

	//!< 敵選択のための移動中か.
	public bool IsEnemiesTweenRunning()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			// An iTween component stays on the object while its tween runs.
			if (enemys[i].GetComponent<iTween>() != null)
			{
				return true;
			}
		}
		return false;
	}

	//!< 敵選択のため選べる敵を前に出す.
	public void MoveEnemiesForSelectEnemiesView(List<Enemy> selectableList, float time)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			Vector3 pos = enemy.GetDefaultPos();
			if (selectableList.Contains(enemy))
			{
				// Selectable enemies move 1 unit along -z from their default position; every other
				// enemy tweens back to default.
				pos.z -= 1f;
			}
			iTween.MoveTo(enemy.gameObject, iTween.Hash("position", pos, "time", time, "islocal", true));
		}
	}

	public void MoveEnemiesForDefaultView(float time)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			iTween.MoveTo(enemys[i].gameObject, iTween.Hash("position", enemys[i].GetDefaultPos(), "time", time, "islocal", true));
		}
	}
	#endregion

	#region 非サポーター
	public void AddUnSupporter(UnSupporterData data, ResourceHolder holder, bool isResume)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/UnSupporter"));
		obj.transform.parent = transform;
		UnSupporter unSupporter = obj.GetComponent<UnSupporter>();
		unSupporter.Setup(data, holder, isResume);
		m_unSupporterList.Add(unSupporter);
	}

	public List<UnSupporter> GetUnSupporterList()
	{
		return m_unSupporterList;
	}

	public List<UnSupporter> GetUnSupporterListByType(Consts.EVENT_DUNGEON_PLAY_TYPE eventType)
	{
		QuestStepData stage = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		// The filter applies to the whole list by the current stage's event type, not to each
		// supporter. A match returns the live list itself.
		if (stage == null || stage.eventInfo == null || stage.eventInfo.eventDungeonPlayType != eventType)
		{
			return new List<UnSupporter>();
		}
		return m_unSupporterList;
	}

	public bool HasUnSupporterListByType(Consts.EVENT_DUNGEON_PLAY_TYPE eventType)
	{
		return GetUnSupporterListByType(eventType).Count > 0;
	}
	#endregion

	//!< 敵の状態の変化をマップの演出へ伝える.
	private EnemyStateObserver m_stateObserver = new EnemyStateObserver();
	public EnemyStateObserver StateObserver
	{
		get { return m_stateObserver; }
	}

	#region 全体バリア(蓄積ダメージ吸収)
	private const string BARRIER_BUNDLE_NAME = "EF_EN_DamageStore_egn01tfv1c";

	//!< 全体バリアを張る: 生きている敵みんなにバリアのエフェクトを出す.
	public void SetAllAccumulateDamageBlockEffect()
	{
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		// Existing loop effects are removed first so repeated casts do not stack, and the resource
		// list is reset to the barrier bundle alone.
		DeleteAllBarrierLoopEffect();
		SetESBundleResourceListForLoopEffect(BARRIER_BUNDLE_NAME, true);
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			if (enemy.IsDead())
			{
				continue;
			}
			GameObject inEffect = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_In");
			SetBarrierEffectTransform(enemy, inEffect);
			Utils.AttachNotifyObject(inEffect, bsManager.gameObject, false);

			GameObject loopEffect = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_Loop");
			SetBarrierEffectTransform(enemy, loopEffect);
			Utils.AttachNotifyObject(loopEffect, bsManager.gameObject, false);
			enemy.SetEffectAccumulateDamageBlock(loopEffect);
		}
	}

	//!< 全体バリアのループエフェクトを消す.
	public void DeleteAllBarrierLoopEffect()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			GameObject loopEffect = enemys[i].GetEffectAccumulateDamageBlock();
			if (loopEffect != null)
			{
				Destroy(loopEffect);
				enemys[i].SetEffectAccumulateDamageBlock(null);
			}
		}
	}

	public void SetBarrierEffectTransform(Enemy enemy, GameObject effect)
	{
		enemy.SetEffectTransformForAccumulateDamageBlock(effect);
	}

	//!< 全体バリアが解けた.
	public void SetReleaseEffectForAllBarrier()
	{
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		SetESBundleResourceListForLoopEffect(BARRIER_BUNDLE_NAME, false);
		for (int i = 0; i < m_enemyNum; i++)
		{
			Enemy enemy = enemys[i];
			// The release effect plays only on enemies that still have a loop effect. That check
			// has to run before DeleteAllBarrierLoopEffect, which clears it.
			if (enemy.GetEffectAccumulateDamageBlock() != null)
			{
				GameObject outEffect = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_Out");
				SetBarrierEffectTransform(enemy, outEffect);
				Utils.AttachNotifyObject(outEffect, bsManager.gameObject, false);
			}
			// The barrier buff is removed from every enemy, alive or dead.
			enemy.DestroyBuff(Enemy.BuffType.AccumulateDamageBlock);
		}
		DeleteAllBarrierLoopEffect();
		AllBarrierValue = 0;
		estimateAllBarrierValue = 0;
	}

	//!< 全体バリアが攻撃を受けた(壊れたら解く).
	public void CreateAllAccumulateDamageBlockEffect(Enemy enemy, bool isBreakedDamageBlock, bool isHideHpGauge)
	{
		// A broken barrier plays the release instead of the hit effect.
		if (isBreakedDamageBlock)
		{
			SetReleaseEffectForAllBarrier();
			return;
		}
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		SetESBundleResourceListForLoopEffect(BARRIER_BUNDLE_NAME, false);
		GameObject damageEffect = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_Damage");
		SetBarrierEffectTransform(enemy, damageEffect);
		Utils.AttachNotifyObject(damageEffect, bsManager.gameObject, false);
		if (!isHideHpGauge)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small);
		}
	}
	#endregion

	#region 予測値
	//!< アンサースキルでステータスが変わったので、バリアの予測値を今の値に合わせる.
	public void AdjustEstimateBarrierValue()
	{
		estimateAllBarrierValue = AllBarrierValue;
		for (int i = 0; i < m_enemyNum; i++)
		{
			// Every enemy's param must be non-null, dead ones included.
			enemys[i].param.estimateBarrierValue = enemys[i].BarrierValue;
		}
	}

	//!< 絶対レイヤーの予測値を今の値に合わせる.
	public void AdjustEstimateAbsoluteLayerBlockValue()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].param.estimateAbsoluteLayerBlockValue = enemys[i].AbsoluteLayerBlockValue;
		}
	}

	//!< 属性軽減ガードの予測用の攻撃回数を今の回数に合わせる.
	public void AdjustSimulateAttrIncreaseGuardValue()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].param.simulateIncreaseGuardAttackCount = enemys[i].param.increaseGuardAttackCount;
		}
	}
	#endregion

	#region レイド
	//!< レイドの敵(レイドのモデルを持つ敵).
	public Enemy[] GetRaidEnemys()
	{
		List<Enemy> list = new List<Enemy>();
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i] != null && enemys[i].RaidEnemyCtrl != null)
			{
				list.Add(enemys[i]);
			}
		}
		return list.ToArray();
	}

	public Enemy GetRaidEnemyByIndex(int index)
	{
		foreach (Enemy enemy in GetRaidEnemys())
		{
			// Matches the controller's enemyIndex, not the slot in enemys.
			if (enemy.RaidEnemyCtrl.enemyIndex == index)
			{
				return enemy;
			}
		}
		return null;
	}

	//!< index 以外のレイドの敵.
	public Enemy[] GetraidEnemyIgnoreIndex(int index)
	{
		return Array.FindAll(GetRaidEnemys(), enemy => enemy.RaidEnemyCtrl.enemyIndex != index);
	}

	public Enemy[] GetRaidAliveEnemys()
	{
		return Array.FindAll(GetRaidEnemys(), enemy => !enemy.IsRaidEnemyDead());
	}

	public Enemy[] GetRaidEnemysIsDead()
	{
		return Array.FindAll(GetRaidEnemys(), enemy => enemy.IsRaidEnemyDead());
	}

	public Enemy[] GetRaidAngryEnemys()
	{
		return Array.FindAll(GetRaidEnemys(), enemy => enemy.IsAngryMode());
	}

	//!< 倒れたが、まだ倒れる処理を終えていない敵がいるか.
	public bool IsRaidEnemyDeadAnyOne()
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.IsRaidEnemyDead() && !enemy.IsRaidEnemyDeadFinished());
	}

	public bool IsRaidEnemyAllDeath()
	{
		// Array.TrueForAll returns true on an empty array, so with no raid enemies this reports
		// that all are dead.
		return Array.TrueForAll(GetRaidEnemys(), enemy => enemy.IsRaidEnemyDead());
	}

	public bool IsRaidEnemyStun()
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.IsRaidEnemyStun());
	}

	//!< レイドの敵が AI スキルで反撃しているか.
	public bool IsRaidAISkillCounterAttack()
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.IsAiCountering());
	}

	//!< スタンしているレイドの敵が AI スキルで反撃しているか.
	public bool IsRaidAISkillCounterAttackWithStun()
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.IsAiCountering() && enemy.IsRaidEnemyStun());
	}

	public bool IsStunWaitAnyone()
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.IsStunWait());
	}

	public bool IsRaidEnemyPlaying(RaidBaseCharacter.AnimationType type)
	{
		return Array.Exists(GetRaidEnemys(), enemy => enemy.RaidEnemyCtrl.IsPlaying(type));
	}

	//!< 玉砕レイドのボス.
	public Enemy GetMassiveRaidBoss()
	{
		// The boss is taken to be slot 0.
		return (m_enemyNum > 0) ? enemys[0] : null;
	}

	public void SetupRaidEnemyModel(ArrayList enemyDataList, RaidAnimEventData evData)
	{
		// Stops at the shorter of the enemy count and the data count.
		for (int i = 0; i < m_enemyNum && i < enemyDataList.Count; i++)
		{
			enemys[i].SetupRaidEnemyModel((EnemyData)enemyDataList[i], evData, i);
		}
	}

	//!< レイドの敵の配置をモデルの設定から決める.
	public void SetupRaidEnemyFromABP()
	{
		SetRaidPos();
	}

	//!< 敵のデータが入ってから、もう一度モデルの設定で配置する.
	public void SetupRaidEnemyFromABPAfterEnemyDataInit()
	{
		SetRaidPos();
	}

	public void SetRaidPos()
	{
		foreach (Enemy enemy in GetRaidEnemys())
		{
			enemy.RaidEnemyCtrl.ReSetupTransform();
		}
	}

	public void SetRaidAnimationRate(float rate)
	{
		foreach (Enemy enemy in GetRaidEnemys())
		{
			foreach (Animation anim in enemy.RaidEnemyCtrl.GetComponentsInChildren<Animation>())
			{
				foreach (AnimationState animState in anim)
				{
					animState.speed = rate;
				}
			}
		}
	}

	public void SetupPreemptiveAttack_Raid()
	{
		SetupPreemptiveAttack();
	}

	//!< 再接続: 敵の状態を戻す.
	public void LoadRaidEnemyData(RaidReconnectSyncData data)
	{
		foreach (Enemy enemy in GetRaidEnemys())
		{
			int index = enemy.RaidEnemyCtrl.enemyIndex;
			// Enemies whose index is beyond the synced list keep their current state.
			if (index < data.m_enemyDataList.Count)
			{
				enemy.RaidSetupReconnect(data.m_enemyDataList[index]);
			}
		}
	}
	#endregion
}
