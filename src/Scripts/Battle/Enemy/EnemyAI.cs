using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// 敵のAI: EnemyAIData のギャンビットを上から調べて、次の行動(EnemyAction)を作る
//-------------------------------------------------------------------
public class EnemyAI
{
	//-------------------------------------------------------------------
	// ギャンビット1つ: 対象(Target)から条件(Conditions)で絞り込む
	//-------------------------------------------------------------------
	public class Gambit
	{
		public class Result
		{
			public bool isSuccess;
			public List<Character> pickupCharacterList = new List<Character>();
		}

		private GambitData m_data;

		public Gambit(GambitData data)
		{
			m_data = data;
		}

		public GambitData Data
		{
			get { return m_data; }
		}

		//!< 条件を調べ、当てはまる対象を返す.
		public Result Exec(Enemy enemy, List<Character> prevList, bool isAliveOnly)
		{
			Result result = new Result();
			List<Character> all = GetAllCharaList(enemy, prevList, m_data.target);
			if (isAliveOnly)
			{
				// Dead and null entries go before filtering, so even All returns only living ones
				// here.
				all.RemoveAll(c => c == null || c.IsDead());
			}
			result.pickupCharacterList = GetPickUpList(all, enemy);
			result.isSuccess = result.pickupCharacterList.Count > 0;
			return result;
		}

		//!< 対象の候補.
		public List<Character> GetAllCharaList(Enemy enemy, List<Character> prevList, GambitData.Target target)
		{
			List<Character> list = new List<Character>();
			switch (target)
			{
			case GambitData.Target.Mine:
				list.Add(enemy);
				break;
			case GambitData.Target.Other:
			case GambitData.Target.CounterTarget:
				if (EL_Singleton<DeckManager>.IsValid())
				{
					// Without a DeckManager, Other and CounterTarget get no candidates and the
					// gambit fails.
					list.AddRange(EL_Singleton<DeckManager>.GetInstance().GetCardList().ToArray());
				}
				break;
			case GambitData.Target.Friend:
			case GambitData.Target.FriendAndMe:
				foreach (var e in EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy())
				{
					// Friend leaves out this enemy; FriendAndMe keeps it.
					if (e == null || (target == GambitData.Target.Friend && e == enemy))
					{
						continue;
					}
					list.Add(e);
				}
				break;
			case GambitData.Target.Prev:
				if (prevList != null)
				{
					list.AddRange(prevList);
				}
				break;
			}
			return list;
		}

		//!< 条件で絞り込む.
		public List<Character> GetPickUpList(List<Character> allList, Enemy enemy)
		{
			List<Character> alive = allList.FindAll(c => c != null && !c.IsDead());
			List<Character> result = new List<Character>();
			switch (m_data.condition)
			{
			case GambitData.Conditions.AliveRandom:
				if (alive.Count > 0)
				{
					result.Add(alive[Random.Range(0, alive.Count)]);
				}
				break;
			case GambitData.Conditions.HP_Equal_100per:
				// Uses >= so HP above max still counts as full.
				result = alive.FindAll(c => c.GetHP() >= c.GetMaxHP());
				break;
			case GambitData.Conditions.HP_Less_75per:
				// Integer form of HP < 75% of MaxHP, with no rounding. MaxHP 200: HP 149 gives
				// 14900 < 15000 (true), HP 150 gives false.
				result = alive.FindAll(c => c.GetHP() * 100 < c.GetMaxHP() * 75);
				break;
			case GambitData.Conditions.HP_Less_50per:
				result = alive.FindAll(c => c.GetHP() * 100 < c.GetMaxHP() * 50);
				break;
			case GambitData.Conditions.HP_Less_25per:
				result = alive.FindAll(c => c.GetHP() * 100 < c.GetMaxHP() * 25);
				break;
			case GambitData.Conditions.HP_Max_Value:
				alive.Sort((a, b) => b.GetHP() - a.GetHP());
				// Takes targetNum targets, at least 1 and at most the alive count. targetNum 0
				// gives 1; targetNum 5 with 3 alive gives 3. List.Sort is unstable, so equal HP
				// may come in any order.
				result = alive.GetRange(0, Mathf.Min(Mathf.Max(m_data.targetNum, 1), alive.Count));
				break;
			case GambitData.Conditions.HP_Min_Value:
				alive.Sort((a, b) => a.GetHP() - b.GetHP());
				result = alive.GetRange(0, Mathf.Min(Mathf.Max(m_data.targetNum, 1), alive.Count));
				break;
			case GambitData.Conditions.Attr_Fire:
				result = alive.FindAll(c => c.GetAttr() == Consts.ATTR_INDEX_F);
				break;
			case GambitData.Conditions.Attr_Water:
				result = alive.FindAll(c => c.GetAttr() == Consts.ATTR_INDEX_W);
				break;
			case GambitData.Conditions.Attr_Thunder:
				result = alive.FindAll(c => c.GetAttr() == Consts.ATTR_INDEX_T);
				break;
			case GambitData.Conditions.Attr_Good:
				// 敵の属性が有利な相手(火→雷→水→火)
				result = alive.FindAll(c => IsGoodAttr(enemy.GetAttr(), c.GetAttr()));
				break;
			case GambitData.Conditions.Attr_Bad:
				result = alive.FindAll(c => IsGoodAttr(c.GetAttr(), enemy.GetAttr()));
				break;
			case GambitData.Conditions.AliveAll:
				result = alive;
				break;
			case GambitData.Conditions.All:
				// Includes dead and null entries unless Exec already removed them with
				// isAliveOnly.
				result = new List<Character>(allList);
				break;
			case GambitData.Conditions.PrioritySpSkillType:
				result = alive.FindAll(c => IsPrioritySpSkill(c));
				// If no one has a listed SP skill type, fall back to one random living target.
				if (result.Count == 0 && alive.Count > 0)
				{
					result.Add(alive[Random.Range(0, alive.Count)]);
				}
				break;
			}
			// The cap keeps the first targetNum entries in the order the condition produced.
			if (m_data.IsArbitraryAttack && result.Count > m_data.targetNum)
			{
				result = result.GetRange(0, m_data.targetNum);
			}
			return result;
		}

		private static bool IsGoodAttr(int attr, int targetAttr)
		{
			// Fire beats thunder, thunder beats water, water beats fire. Attr_Bad swaps the
			// arguments, picking targets that beat the enemy.
			return (attr == Consts.ATTR_INDEX_F && targetAttr == Consts.ATTR_INDEX_T)
				|| (attr == Consts.ATTR_INDEX_T && targetAttr == Consts.ATTR_INDEX_W)
				|| (attr == Consts.ATTR_INDEX_W && targetAttr == Consts.ATTR_INDEX_F);
		}

		private bool IsPrioritySpSkill(Character chara)
		{
			SkillData skill = chara.GetSpSkillData();
			if (skill == null || string.IsNullOrEmpty(m_data.prioritySpSkillType))
			{
				return false;
			}
			// Comma-separated skill type numbers. Entries that do not parse are skipped.
			// int.TryParse accepts spaces around a number.
			foreach (string type in m_data.prioritySpSkillType.Split(','))
			{
				int value;
				if (int.TryParse(type, out value) && value == skill.type)
				{
					return true;
				}
			}
			return false;
		}
	}

	private Enemy m_enemy;
	private EnemyAIData m_data;
	//!< 行動した回数(ギャンビットの行動間隔に使う).
	private int m_actionCount;
	//!< ギャンビットごとの行動した回数.
	private Dictionary<GambitData, int> m_gambitActionCount = new Dictionary<GambitData, int>();
	//!< ResumeProcess で退避した行動回数.
	private int m_backupActionCount;
	private bool m_isAngryJust;
	private bool m_canShowPreAngryText = true;

	//!< 状態(EnemyState)ごとのギャンビットの番号(-1 は無し).
	public int stateAINo = -1;

	public List<GambitData> angryList = new List<GambitData>();
	public List<GambitData> firstAngryList = new List<GambitData>();

	public EnemyAI(Enemy enemy)
	{
		m_enemy = enemy;
	}

	public EnemyAIData data
	{
		get { return m_data; }
	}

	public bool isAngryMode
	{
		get { return m_data != null && m_data.isAngryMode; }
	}

	public int AngryNumFirstTurn
	{
		get { return m_data != null ? m_data.angryNumFirstTurn : 0; }
	}

	public int AngryNumTurn
	{
		get { return m_data != null ? m_data.angryNumTurn : 0; }
	}

	public bool IsDeathAfterActionMode
	{
		get { return m_data != null && m_data.isDeathAfterActionMode; }
		set { if (m_data != null) { m_data.isDeathAfterActionMode = value; } }
	}

	/// <summary>
	/// Clears counters and angry lists. With null data the AI produces no actions.
	/// </summary>
	public void Setup(EnemyAIData aiData)
	{
		m_data = aiData;
		m_actionCount = 0;
		m_gambitActionCount.Clear();
		angryList.Clear();
		firstAngryList.Clear();
		if (aiData == null)
		{
			return;
		}
		if (aiData.angryGambits != null)
		{
			angryList.AddRange(aiData.angryGambits);
		}
		if (aiData.firstAngryGambits != null)
		{
			firstAngryList.AddRange(aiData.firstAngryGambits);
		}
	}

	#region 怒り
	//!< 怒り状態へ移る条件を満たしたか.
	public bool CheckAngryModeTiming(bool canShowInfo)
	{
		// With no angry or first-angry gambits, the enemy never turns angry.
		if (m_data == null || m_data.isAngryMode || (angryList.Count == 0 && firstAngryList.Count == 0))
		{
			return false;
		}
		int value = m_data.toAngryValue;
		int remain = 0;
		bool isAngry = false;
		switch ((EnemyAIData.ToAngryType)m_data.toAngryType)
		{
		case EnemyAIData.ToAngryType.LessHP:
			// value is a percent threshold, inclusive. value 30 with MaxHP 1000 turns angry at HP
			// 300: 30000 <= 30000.
			isAngry = m_enemy.GetHP() * 100 <= m_enemy.GetMaxHP() * value;
			break;
		case EnemyAIData.ToAngryType.MoreTotalTurn:
			remain = value - EL_Singleton<PlayersStatus>.GetInstance().GetTotalAnswerCnt();
			isAngry = remain <= 0;
			break;
		case EnemyAIData.ToAngryType.LessTotalTurn:
			isAngry = EL_Singleton<PlayersStatus>.GetInstance().GetTotalAnswerCnt() <= value;
			break;
		case EnemyAIData.ToAngryType.MoreBattleTurn:
			remain = value - EL_Singleton<QuestManager>.GetInstance().currentBattleTurn;
			isAngry = remain <= 0;
			break;
		case EnemyAIData.ToAngryType.LessBattleTurn:
			isAngry = EL_Singleton<QuestManager>.GetInstance().currentBattleTurn <= value;
			break;
		case EnemyAIData.ToAngryType.HasAttrCard:
			isAngry = EL_Singleton<DeckManager>.GetInstance().GetContainsAttrCount(m_data.angryAttr) > 0;
			break;
		case EnemyAIData.ToAngryType.DontHaveAttrCard:
			isAngry = EL_Singleton<DeckManager>.GetInstance().GetContainsAttrCount(m_data.angryAttr) == 0;
			break;
		case EnemyAIData.ToAngryType.MoreDeadNumEnemy:
			isAngry = EL_Singleton<EnemyManager>.GetInstance().GetDeathNum(false) >= value;
			break;
		case EnemyAIData.ToAngryType.MoreChain:
			remain = value - EL_Singleton<QuestManager>.GetInstance().comboNum;
			isAngry = remain <= 0;
			break;
		}
		// Only the countdown types set remain, so the info window shows only for turn, battle turn
		// and chain counts still above zero.
		if (!isAngry && canShowInfo && remain > 0)
		{
			m_enemy.DisplayAngryInfoWindow(remain.ToString(), m_canShowPreAngryText && firstAngryList.Count > 0, (EnemyAIData.ToAngryType)m_data.toAngryType);
		}
		return isAngry;
	}

	public void SetAngryMode(bool isAngry)
	{
		if (m_data == null)
		{
			return;
		}
		// The just-angry flag and the first angry action are set only on the change from calm to
		// angry.
		if (isAngry && !m_data.isAngryMode)
		{
			m_isAngryJust = true;
			m_data.isFirstAngryAttacking = firstAngryList.Count > 0;
		}
		m_data.isAngryMode = isAngry;
	}

	//!< 怒り状態になった直後か.
	public bool IsAngryJust()
	{
		return m_isAngryJust;
	}

	public void ResetAngryJustFlag()
	{
		m_isAngryJust = false;
	}

	//!< 怒り状態になる時の最初の行動があるか.
	public bool IsEnableFirstAngryAI()
	{
		return m_data != null && m_data.isFirstAngryAttacking && firstAngryList.Count > 0;
	}

	public void DisableShowPreAngryText()
	{
		m_canShowPreAngryText = false;
	}

	//!< 中断から戻ったとき.
	public void OnResume()
	{
		m_isAngryJust = false;
	}
	#endregion

	#region 死に際
	public bool HasDeathAfterAI()
	{
		return m_data != null && m_data.deathAfterGambits != null && m_data.deathAfterGambits.Length > 0;
	}

	//!< 死に際の行動を起こせるか(起こしたら true で死に際状態に).
	public bool IsEnableInvokeDeathAfterAI(bool isSetAttacking)
	{
		if (!HasDeathAfterAI() || m_data.isFinishedDeathAfterAction)
		{
			return false;
		}
		if (isSetAttacking)
		{
			m_data.isDeathAfterAttacking = true;
		}
		return true;
	}

	public bool IsDeathAfterAttacking()
	{
		return m_data != null && m_data.isDeathAfterAttacking;
	}

	public bool IsFinishedDeathAfterAction()
	{
		return m_data != null && m_data.isFinishedDeathAfterAction;
	}
	#endregion

	//!< 分析表示用: カウンターで起こす行動の名前.
	public string GetAnalyzeEnemyCounterType()
	{
		if (m_data != null && m_data.counterGambits != null)
		{
			foreach (GambitData gambit in m_data.counterGambits)
			{
				// The first gambit that is not a chain link decides the result. If it is not a
				// valid skill, the loop stops and normal attack is reported.
				if (gambit == null || gambit.action == GambitData.Actions.NextAnd || gambit.action == GambitData.Actions.NextOr)
				{
					continue;
				}
				bool isSkill = gambit.action == GambitData.Actions.Skill_Target_Skill
					|| gambit.action == GambitData.Actions.Skill_Target_Skill_AI
					|| gambit.action == GambitData.Actions.SKill_Target_AI;
				if (isSkill && m_enemy.param != null && gambit.skillNo >= 0 && gambit.skillNo < m_enemy.param.skill.Count)
				{
					return GameString.GetString("ENEMY_SKILL_" + ((EnemySkillData.Type)m_enemy.param.skill[gambit.skillNo].type).ToString());
				}
				break;
			}
		}
		return GameString.GetString("ENEMY_SKILL_NormalAttack");
	}

	#region 行動
	//!< 今のモードのギャンビットと複数行動するか.
	private GambitData[] GetCurrentGambits(out bool isMultiAction)
	{
		isMultiAction = false;
		if (m_data == null)
		{
			return null;
		}
		// Priority: counter, then death-after, then first angry, then angry, then the state table,
		// then the default list. Angry mode with null angryGambits falls through to the state or
		// default list.
		if (m_data.isCounterMode && m_data.counterGambits != null)
		{
			isMultiAction = m_data.isMultiActionCounterGambit;
			return m_data.counterGambits;
		}
		if (m_data.isDeathAfterAttacking && m_data.deathAfterGambits != null)
		{
			isMultiAction = m_data.isMultiActionDeathAfterGambit;
			return m_data.deathAfterGambits;
		}
		if (m_data.isAngryMode)
		{
			if (m_data.isFirstAngryAttacking && m_data.firstAngryGambits != null)
			{
				isMultiAction = m_data.isMultiActionFirstAngryGambit;
				return m_data.firstAngryGambits;
			}
			if (m_data.angryGambits != null)
			{
				isMultiAction = m_data.isMultiActionAngryGambit;
				return m_data.angryGambits;
			}
		}
		// stateAINo of -1 or out of range selects the default gambits.
		if (stateAINo >= 0 && stateAINo < m_data.stateGambits.Count)
		{
			isMultiAction = m_data.isMultiActionGambit;
			return m_data.stateGambits[stateAINo];
		}
		isMultiAction = m_data.isMultiActionGambit;
		return m_data.gambits;
	}

	//!< 次の行動を作る(行動回数を進める).
	public List<EnemyAction> CreateActionList()
	{
		// Builds first, then advances the count, so intervals and previews see the same count.
		List<EnemyAction> actions = CreateActionListWithoutIncrementActionCount(null, true);
		m_actionCount++;
		if (m_data != null)
		{
			// The first angry action and the death-after action last for one action list only.
			// Death-after is then marked finished, so IsEnableInvokeDeathAfterAI returns false
			// from then on.
			if (m_data.isFirstAngryAttacking)
			{
				m_data.isFirstAngryAttacking = false;
			}
			if (m_data.isDeathAfterAttacking)
			{
				m_data.isDeathAfterAttacking = false;
				m_data.isFinishedDeathAfterAction = true;
			}
		}
		return actions;
	}

	//!< 次の行動を作る(行動回数は進めない: 予測・捕食用).
	public List<EnemyAction> CreateActionListWithoutIncrementActionCount()
	{
		return CreateActionListWithoutIncrementActionCount(null, false);
	}

	public List<EnemyAction> CreateActionListWithoutIncrementActionCount(List<GambitData> gambitDataList)
	{
		return CreateActionListWithoutIncrementActionCount(gambitDataList, false);
	}

	private List<EnemyAction> CreateActionListWithoutIncrementActionCount(List<GambitData> gambitDataList, bool isCountGambit)
	{
		List<EnemyAction> actions = new List<EnemyAction>();
		bool isMultiAction;
		GambitData[] gambits = GetCurrentGambits(out isMultiAction);
		if (gambits == null)
		{
			return actions;
		}

		List<Character> prevList = null;
		bool isChainSatisfied = true;
		bool isInChain = false;
		for (int i = 0; i < gambits.Length; i++)
		{
			GambitData gambitData = gambits[i];
			if (gambitData == null)
			{
				continue;
			}
			// Uses the count before CreateActionList increments it. For example, actionInterval 3
			// fires at counts 0, 3, 6. Skipping here also breaks any chain in progress.
			if (gambitData.actionInterval > 0 && (m_actionCount % gambitData.actionInterval) != 0)
			{
				isInChain = false;
				isChainSatisfied = true;
				continue;
			}
			int usedCount;
			// A gambit not yet used reads as 0.
			m_gambitActionCount.TryGetValue(gambitData, out usedCount);
			// The per-gambit use limit is ignored while the preemptive attack param is enabled.
			if (gambitData.actionCount > 0 && usedCount >= gambitData.actionCount && !gambitData.IsEnablePreemptiveAttackParam())
			{
				continue;
			}

			Gambit gambit = new Gambit(gambitData);
			Gambit.Result result = gambit.Exec(m_enemy, prevList, true);

			// 次の条件と組み合わせる
			if (gambitData.action == GambitData.Actions.NextAnd || gambitData.action == GambitData.Actions.NextOr)
			{
				// A chain link's first result stands alone. Later links fold into the running
				// result: NextAnd needs both, NextOr needs either. This link's picks become
				// prevList for a following Prev target.
				bool ok = !isInChain ? result.isSuccess
					: gambitData.action == GambitData.Actions.NextAnd ? isChainSatisfied && result.isSuccess : isChainSatisfied || result.isSuccess;
				isChainSatisfied = ok;
				isInChain = true;
				prevList = result.pickupCharacterList;
				continue;
			}
			// When the chain before an action fails, that action is skipped and the chain state
			// resets for the next gambit.
			if (isInChain && !isChainSatisfied)
			{
				isInChain = false;
				isChainSatisfied = true;
				continue;
			}
			isInChain = false;
			isChainSatisfied = true;
			// Gambits aimed at Mine act even when their condition picks no one. Other targets need
			// at least one pick.
			if (!result.isSuccess && gambitData.target != GambitData.Target.Mine)
			{
				continue;
			}

			EnemyAction action = CreateAction(gambitData, result.pickupCharacterList.ToArray());
			if (action == null)
			{
				continue;
			}
			actions.Add(action);
			if (gambitDataList != null)
			{
				gambitDataList.Add(gambitData);
			}
			// Only CreateActionList counts uses, so previews leave per-gambit counts unchanged.
			if (isCountGambit)
			{
				m_gambitActionCount[gambitData] = usedCount + 1;
				// preActionCount lives on the shared GambitData. Each counted use lowers it, and
				// at zero the preemptive param is reset.
				if (gambitData.IsEnablePreemptiveAttackParam() && --gambitData.preActionCount <= 0)
				{
					gambitData.ResetPreemptiveAttackParam();
				}
			}
			// Passed on so a later Prev gambit in a multi-action turn targets these picks.
			prevList = result.pickupCharacterList;
			if (!isMultiAction)
			{
				break;
			}
		}
		return actions;
	}

	private EnemyAction CreateAction(GambitData gambitData, Character[] targets)
	{
		switch (gambitData.action)
		{
		case GambitData.Actions.Attack:
		case GambitData.Actions.AttackSingle:
			{
				EnemyAction_Attack attack = new EnemyAction_Attack(m_enemy);
				attack.targets = targets;
				attack.attackType = gambitData.action == GambitData.Actions.AttackSingle ? Enemy.AttackTargetOption.Single : -1;
				attack.attackValue = gambitData.value;
				return attack;
			}
		case GambitData.Actions.AttackAll:
			{
				EnemyAction_Attack attack = new EnemyAction_Attack(m_enemy);
				attack.targets = targets;
				attack.attackType = Enemy.AttackTargetOption.All;
				attack.attackValue = gambitData.value;
				return attack;
			}
		case GambitData.Actions.AttackPickuped:
		case GambitData.Actions.AttackNumTarget:
			{
				EnemyAction_Attack attack = new EnemyAction_Attack(m_enemy);
				attack.targets = targets;
				attack.attackType = Enemy.AttackTargetOption.AISelected;
				attack.attackValue = gambitData.value;
				return attack;
			}
		case GambitData.Actions.Skill_Target_Skill:
		case GambitData.Actions.Skill_Target_Skill_AI:
		case GambitData.Actions.SKill_Target_AI:
			{
				EnemyAction_Skill skill = new EnemyAction_Skill(m_enemy);
				skill.targets = targets;
				skill.skillNo = gambitData.skillNo;
				skill.option = gambitData.action == GambitData.Actions.Skill_Target_Skill ? Enemy.SkillTargetOption.SkillOnly
					: gambitData.action == GambitData.Actions.SKill_Target_AI ? Enemy.SkillTargetOption.AIOnly
					: Enemy.SkillTargetOption.SkillAndAI;
				return skill;
			}
		}
		// Chain links and unknown actions build nothing; the caller skips them.
		return null;
	}

	//!< 行動の予測をするために、行動回数を退避する.
	public void ResumeProcess()
	{
		// Steps back one so a preview rebuilds the action just taken; it stays at 0 when already
		// 0. RevertResumeProcess must follow. A second call before reverting overwrites the
		// backup.
		m_backupActionCount = m_actionCount;
		if (m_actionCount > 0)
		{
			m_actionCount--;
		}
	}

	public void RevertResumeProcess()
	{
		m_actionCount = m_backupActionCount;
	}
	#endregion
}
