using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードの攻撃力・攻撃の準備・攻撃の流れ
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< 通常攻撃の球が敵へ届くまでの時間.
	private const float ATTACK_TIME = 0.4f;
	//!< 攻撃後に戻るまでの時間.
	private const float RETURN_TIME = 0.3f;

	//!< 攻撃する属性の残り.
	private List<int> m_attackAttrQueue = new List<int>();
	//!< 攻撃中の球と、その対象.
	private Dictionary<Ball, Enemy> m_attackBallTargets = new Dictionary<Ball, Enemy>();

	#region 攻撃力
	//!< 覚醒・バフ込みの攻撃力.
	public int CalcFinalAdvAttack()
	{
		if (param == null)
		{
			return 0;
		}

		int attack = (int)param.attack;

		// 能力アップ・呪い・属性反転による増減
		attack += GetPowerUpAttackParam();
		attack += GetCurseAtkParam();
		attack += GetInverseAttrAtkParam();

		// 覚醒(アドバンス)による攻撃力アップ
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if (deckManager != null)
		{
			int atkUpValue = 0;
			float atkUpRate = 0f;
			deckManager.CalcAdvAttackUpAll(param, out atkUpValue, out atkUpRate);
			attack += (int)(attack * atkUpRate) + atkUpValue;
		}

		return Mathf.Max(attack, 0);
	}

	//!< 基礎攻撃判定(攻撃前に、その時点の攻撃力を決めておく).
	public void CalcBaseAttack()
	{
		baseAttack = CalcFinalAdvAttack();
		subBaseAttack = baseAttack;
	}

	//!< 攻撃力アップ系のバフ(割合・値).
	public void GetAttackUpBuff(out float rate, out int value)
	{
		rate = 0f;
		value = 0;
		if (buffs == null)
		{
			return;
		}
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			switch (buff.type)
			{
				case BuffType.AttackBoost:
				case BuffType.MoraleEnhance:
				case BuffType.KillEnemyAttackBoost:
					if (buff.attr != 0 && (buff.attr & (1 << GetAttr())) == 0)
					{
						continue;
					}
					break;
				case BuffType.Berserk:
					break;
				default:
					continue;
			}
			if (buff.valueType == SkillData.PARAM_PERCENT)
			{
				rate += buff.value / 100f;
			}
			else
			{
				value += buff.value;
			}
		}
	}

	//!< 攻撃力アップ系のバフを今回の攻撃へ反映する.
	public void ApplyAttackUpBuff()
	{
		GetAttackUpBuff(out attackUpPercentageSS, out attackUpValueSS);
	}

	//!< 会心の抽選.
	public void LotteryCritical()
	{
		m_isCriticalHit = false;
		Buff buff = GetBuff(BuffType.AwakeCriticalUp);
		if (buff != null && !IsDead())
		{
			m_isCriticalHit = Utils.Roulette(buff.value / 100f);
		}
	}

	//!< 攻撃時のダメージアップ(割合・値).
	public void CalcDamageUpParam(ref int damageUpRate, ref int damageUpValue)
	{
		damageUpRate += m_allAwakeDamageUpRate;
		damageUpValue += m_allAwakeDamageUpValue;

		Buff buff = GetBuff(BuffType.ASDamageEnhance);
		if (buff != null && IsValidAnswerSkill)
		{
			if (buff.valueType == SkillData.PARAM_PERCENT)
			{
				damageUpRate += buff.value;
			}
			else
			{
				damageUpValue += buff.value;
			}
		}
	}

	//!< 全覚醒スキルのダメージアップ.
	public void SetAllAwakeDamageUp(int rate, int value)
	{
		m_allAwakeDamageUpRate = rate;
		m_allAwakeDamageUpValue = value;
	}
	#endregion

	#region スキルの効果アップ
	//!< スペシャルスキルの効果アップ(覚醒スキル SSParamUp の合計).
	public SkillData CalcSpecialSkillParamUp(SkillData.Type type)
	{
		return CalcSkillParamUp(SkillData.AwakeType.SSParamUp, type);
	}

	//!< 解答スキルの効果アップ(覚醒スキル ASParamUp の合計).
	public SkillData CalcAnswerSkillParamUp(SkillData.Type type, SkillData.Target target, SkillData.TargetDamping damping)
	{
		SkillData result = CalcSkillParamUp(SkillData.AwakeType.ASParamUp, type);
		result.target = (int)target;
		return result;
	}

	private SkillData CalcSkillParamUp(SkillData.AwakeType awakeType, SkillData.Type type)
	{
		SkillData result = new SkillData();
		result.type = (int)type;
		if (param == null)
		{
			return result;
		}
		foreach (SkillData skill in Utils.GetValidAwakeSkillList(param))
		{
			if (skill.type == (int)awakeType && skill.ContainsSkillType((int)type))
			{
				result.AddParam(skill);
			}
		}
		return result;
	}

	//!< 解答スキルのパラメータの追加変化値.
	public void CalculateAdditionalASParamValues(SkillData skillData, out int[] values)
	{
		SkillData up = CalcAnswerSkillParamUp((SkillData.Type)skillData.type, (SkillData.Target)skillData.target, SkillData.TargetDamping.TargetCount);
		values = new int[] { up.param, up.param2, up.param3, up.param4, up.param5, up.param6, up.param7 };
	}

	//!< スペシャルスキルのパラメータの追加変化値.
	public int[] CalculateAdditionalSSParamValues(SkillData skillData, SpSkillParam spSkillParam)
	{
		int[] values = new int[7];
		if (skillData == null)
		{
			return values;
		}
		SkillData up = CalcSpecialSkillParamUp((SkillData.Type)skillData.type);
		values[0] = up.param;
		values[1] = up.param2;
		values[2] = up.param3;
		values[3] = up.param4;
		values[4] = up.param5;
		values[5] = up.param6;
		values[6] = up.param7;
		return values;
	}
	#endregion

	#region 解答スキル
	//!< 解答スキルが発動できるか(連鎖数が条件を満たすスキルを実行リストへ).
	public bool CanInvokeAnswerSkill(int comboNum, ref int baseComboNum)
	{
		m_execAnswerSkillList.Clear();
		m_execAnswerSkillIndex = 0;
		if (param == null || IsDead() || GetBuff(BuffType.AnswerSkillStun) != null || GetBuff(BuffType.FearAnswerSkillStun) != null)
		{
			return false;
		}
		SkillData[] skills = param.IsAdSSActiveFlag && param.GetAdvancedAnswerSkillList() != null ? param.GetAdvancedAnswerSkillList() : param.GetAnswerSkillList();
		if (skills == null)
		{
			return false;
		}
		foreach (SkillData skill in skills)
		{
			if (skill == null || m_execAnswerSkillList.Count >= m_ASLabelObjList.Length)
			{
				continue;
			}
			if (baseComboNum >= skill.comboNum)
			{
				m_execAnswerSkillList.Add(skill);
			}
		}
		return m_execAnswerSkillList.Count > 0;
	}

	public void ResetAnswerSkillIndex()
	{
		m_execAnswerSkillIndex = 0;
	}

	//!< 解答スキルで受けるHP減少の合計へ加える.
	public void CalcAnswerSkillHpReduceValue(ref int totalRate, ref int totalValue)
	{
		for (int i = 0; i < m_execAnswerSkillList.Count; i++, m_execAnswerSkillIndex++)
		{
			SkillData skillData = ActiveAnswerSkillData;
			if (skillData.type != (int)SkillData.Type.HPReduceAttack)
			{
				continue;
			}
			if (skillData.paramType == SkillData.PARAM_PERCENT)
			{
				totalRate += ASParam2;
			}
			else
			{
				totalValue += ASParam2;
			}
		}
		ResetAnswerSkillIndex();
	}

	//!< このカードが受ける解答スキルのHP減少を決める.
	public void AddAnswerSkillHpReduceValue(int totalRate, int totalValue)
	{
		m_answerSkillHpReduceValue = (int)((int)param.health * (totalRate / 100f)) + totalValue;
	}

	public int GetAnswerSkillHpReduceValue()
	{
		return m_answerSkillHpReduceValue;
	}

	public void ResetAnswerSkillHpReduceValue()
	{
		m_answerSkillHpReduceValue = 0;
	}

	//!< デッキの属性ビット.
	private int GetDeckAttrBit()
	{
		int bit = 0;
		foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
		{
			if (card.param == null)
			{
				continue;
			}
			bit |= 1 << card.GetAttr();
			if (card.HasSubAttr())
			{
				bit |= 1 << card.GetSubAttr();
			}
		}
		return bit;
	}

	//!< 出題中のクイズの属性に一致する解答スキルの属性の数.
	private int QuizAttrCount()
	{
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		if (quizManager == null)
		{
			return 0;
		}
		int attrBit = quizManager.GetCurrentQuizAttr() & ActiveAnswerSkillData.MakeAttributeBit();
		int count = 0;
		for (int i = 0; i < 5; i++)
		{
			if ((attrBit & (1 << i)) != 0)
			{
				count++;
			}
		}
		return count;
	}
	#endregion

	#region 攻撃の準備
	//!< 攻撃前の初期化.
	public void InitAttack()
	{
		attackUpPercentageAS = 0f;
		attackUpValueAS = 0;
		attackUpPercentageSS = 0f;
		attackUpValueSS = 0;
		targetCount = 1;
		_attackNum = 1;
		_currentAttackNum = 0;
		_attackType = AttackType.Single;
		m_isCriticalHit = false;
		m_isDied = IsDead();
		target = null;
		targets.Clear();
		m_attackAttrQueue.Clear();
		m_reflectionTargets.Clear();
		attackSeed = Random.Range(0, int.MaxValue);
		spAtkSeed = attackSeed;
	}

	//!< 死亡しているカードの攻撃前の初期化.
	public void InitAttackDied()
	{
		InitAttack();
		m_isDied = true;
	}

	//!< 戦闘終了時の死亡状態の解除.
	public void ResetAttackDied()
	{
		m_isDied = IsDead();
	}

	//!< スペシャルパネルの強化状態.
	public void SetSpPanelBoosted(bool isBoosted)
	{
		m_isSpPanelBoosted = isBoosted;
	}

	//!< スキルの属性.
	public int GetSkillAttr()
	{
		SkillData skillData = GetSpSkillData();
		if (skillData != null)
		{
			int attrBit = skillData.MakeAttributeBit();
			if (attrBit != 0 && (attrBit & (1 << GetAttr())) == 0)
			{
				return Utils.GetAttrIndexByAttrBit(attrBit);
			}
		}
		return GetAttr();
	}
	#endregion

	#region 攻撃対象
	public bool HasManualTarget()
	{
		return (isTargeting && manualTarget != null && !manualTarget.IsDead()) || (isSubTargeting && manualSubTarget != null && !manualSubTarget.IsDead());
	}

	public void SetManualTarget(Enemy enemy, bool isTarget)
	{
		manualTarget = isTarget ? enemy : null;
		isTargeting = isTarget && enemy != null;
	}

	public void SetManualSubTarget(Enemy enemy, bool isTarget)
	{
		manualSubTarget = isTarget ? enemy : null;
		isSubTargeting = isTarget && enemy != null;
	}

	public void InitializeTargeting()
	{
		manualTarget = null;
		manualSubTarget = null;
		isTargeting = false;
		isSubTargeting = false;
	}

	//!< 挑発している敵などへ、手動ターゲットを強制的に切り替える.
	public void ChangeTargetingForcibly(Enemy enemy)
	{
		SetManualTarget(enemy, true);
		if (HasSubAttr())
		{
			SetManualSubTarget(enemy, true);
		}
	}

	public void RemoveManualTargetByEnemyID(int enemyID)
	{
		if (manualTarget != null && manualTarget.param != null && manualTarget.param.id == enemyID)
		{
			SetManualTarget(null, false);
		}
		if (manualSubTarget != null && manualSubTarget.param != null && manualSubTarget.param.id == enemyID)
		{
			SetManualSubTarget(null, false);
		}
	}

	//!< ダメージのシミュレーション用の攻撃属性.
	public void SetDamageSimulateAttr(int attr)
	{
		m_damageSimulateAttr = attr;
	}

	public void ResetDamageSimulateAttr()
	{
		m_damageSimulateAttr = -1;
	}

	public void AddSimulatedTargetList(int attr, Enemy enemy, bool isMiss)
	{
		SimulatedTargetData data = new SimulatedTargetData();
		data.attribute = attr;
		data.enemy = enemy;
		data.isMiss = isMiss;
		simulatedTargetList.Add(data);
	}

	private SimulatedTargetData GetSimulatedTargetList(int attr)
	{
		return simulatedTargetList.Find(data => data.attribute == attr);
	}

	private List<Enemy> GetSimulatedEnemyList(int attr)
	{
		List<Enemy> list = new List<Enemy>();
		foreach (SimulatedTargetData data in simulatedTargetList)
		{
			if (data.attribute == attr && data.enemy != null)
			{
				list.Add(data.enemy);
			}
		}
		return list;
	}

	private void RemoveSimulatedTargetList(int attr)
	{
		simulatedTargetList.RemoveAll(data => data.attribute == attr);
	}

	//!< 協力プレイで事前に計算されたダメージ.
	public void InitPreCalcDamage()
	{
		m_preCalcDamageList.Clear();
		m_preCalcDamageEnemyIdList.Clear();
	}

	public void AddPreCalcDamage(int damage, int enemyID)
	{
		m_preCalcDamageList.Add(damage);
		m_preCalcDamageEnemyIdList.Add(enemyID);
	}
	#endregion

	#region 攻撃の流れ
	//!< 召喚が済んだら、選ばれた属性で攻撃を始める.
	private void StartAttack()
	{
		DeleteAppearCharaEffect();
		m_attackAttrQueue.Clear();
		for (int i = 0; i < Mathf.Max(_attackNum, 1); i++)
		{
			if (!IsPanelTypeSubOnly)
			{
				m_attackAttrQueue.Add(GetAttr());
			}
			if (HasSubAttr() && m_isSubAttrAttack)
			{
				m_attackAttrQueue.Add(GetSubAttr());
			}
		}
		_currentAttackNum = m_attackAttrQueue.Count;
		SetState(State.Attack);
		NextAttack();
	}

	//!< 残りの攻撃を1回行う. 残りがなければ帰還.
	private void NextAttack()
	{
		while (m_attackAttrQueue.Count > 0)
		{
			_currentAttackAttr = m_attackAttrQueue[0];
			m_attackAttrQueue.RemoveAt(0);
			if (!SetupAttack(ATTACK_TIME, _currentAttackAttr))
			{
				return;
			}
			_currentAttackNum--;
		}
		SetupReturn();
	}

	private void SetupReturn()
	{
		timeSpawn = RETURN_TIME;
		SetState(State.Return);
	}

	//!< 単体攻撃の球を飛ばす.
	private void SetupAttackEffect(Vector3 targetPos, float time, int damage, int attr, bool isChangeTargetVec)
	{
		Ball attackBall = CreateAttackBall(targetPos, time, damage, attr);
		if (attackBall == null)
		{
			return;
		}
		m_attackBall = attackBall;

		// 混乱中は混乱で選ばれた敵へ(SetupAttack のダメージ計算と同じ対象)
		Enemy damageTarget = target;
		if (IsConfusing() && TargetEnemyByConfuse != null && !EL_Singleton<EnemyManager>.GetInstance().IsExistProvocationEnemy() && !HasGambleCritical())
		{
			damageTarget = TargetEnemyByConfuse;
		}
		m_attackBallTargets[attackBall] = damageTarget;
	}

	//!< 全体攻撃の球を飛ばす.
	private void SetAllAttackEffect(Vector3[] targetPositions, float time, int[] damages, int attr)
	{
		for (int i = 0; i < targetPositions.Length && i < targets.Count; i++)
		{
			Ball attackBall = CreateAttackBall(targetPositions[i], time, damages[i], attr);
			if (attackBall != null)
			{
				m_attackBallTargets[attackBall] = targets[i];
			}
		}
	}

	private Ball CreateAttackBall(Vector3 targetPos, float time, int damage, int attr)
	{
		if (ball == null)
		{
			return null;
		}
		Ball attackBall = (Ball)Instantiate(ball);
		attackBall.transform.parent = transform;
		attackBall.contructDamage = damage;
		attackBall.damageAttr = attr;
		Vector3[] path = new Vector3[] { CardBody.transform.position, targetPos };
		attackBall.Setup((int)Ball.Route.BALL, path, time, "OnAttackBallHit", attackBall, gameObject, false, attr);
		m_attackBallList.Add(attackBall);
		return attackBall;
	}

	//!< 攻撃の球が敵へ届いた.
	private void OnAttackBallHit(Ball attackBall)
	{
		Enemy enemy = null;
		if (attackBall == null || !m_attackBallTargets.TryGetValue(attackBall, out enemy))
		{
			return;
		}
		m_attackBallTargets.Remove(attackBall);
		if (enemy != null && enemy.param != null)
		{
			bool isMiss = HasGambleCritical() && m_isGambleMissAttack;
			Enemy.Damage damage = enemy.AddDamage(this, attackBall.contructDamage, attackBall.damageAttr, _attackType, false, -1, IsCriticalHit, 0, 0, false, false, isMiss, attackBall.transform.position);
			// レイド: このターンのダメージとして渡す
			if (m_damageAction != null && damage != null && enemy.RaidEnemyCtrl != null)
			{
				RaidDamageInfo info = new RaidDamageInfo();
				info.type = (int)RaidDamageInfo.Type.Normal;
				info.attr = attackBall.damageAttr;
				info.damage = damage.val;
				info.card_id = param.id;
				info.partsID = enemy.PartsID;
				info.enemyID = enemy.RaidEnemyCtrl.enemyIndex;
				info.isCritical = IsCriticalHit ? 1 : 0;
				m_damageAction(info);
			}
		}
		m_attackBallList.Remove(attackBall);
		if (m_attackBall == attackBall)
		{
			m_attackBall = null;
		}
		Destroy(attackBall.gameObject);
	}

	//!< 攻撃の球が残っているか.
	public bool IsExistsAttackBallInList()
	{
		m_attackBallList.RemoveAll(b => b == null);
		return m_attackBallList.Count > 0;
	}
	#endregion
}
