using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// 敵の行動(EnemyAction)の実行・全体攻撃・パニック・スペシャルスキルのダメージ
//-------------------------------------------------------------------
public partial class Enemy : Character
{
	//!< SetupAttack の攻撃対象の指定(EnemyData.target と同じ値).
	public static class AttackTargetOption
	{
		public const int Single = EnemyData.TARGET_SINGLE;
		public const int All = EnemyData.TARGET_ALL;
		public const int AISelected = EnemyData.TARGET_AI_SELECTED;
	}

	//!< 全体攻撃の攻撃エフェクトの間隔.
	private const float ATTACK_ALL_EFFECT_INTERVAL = 0.1f;

	//!< 行動が積まれているか.
	public bool IsSetupAction
	{
		get { return m_isSetupAction; }
	}

	#region 行動
	//!< このターンの行動を AI から積む.
	public void SetupAction()
	{
		_actionList.Clear();
		List<EnemyAction> actions = null;
		if (IsEnableChargeUp())
		{
			actions = GetNextChargeUpActionList();
		}
		if (actions == null && ai != null)
		{
			// GetNextEnemyActionList と違い、行動回数を進める
			actions = ai.CreateActionList();
		}
		if (actions == null || actions.Count == 0)
		{
			EnemyAction_Attack attack = new EnemyAction_Attack(this);
			actions = new List<EnemyAction>();
			actions.Add(attack);
		}
		_actionList.AddRange(actions);
		m_isSetupAction = true;
	}

	public bool HasAction()
	{
		return _actionList.Count > 0;
	}

	//!< 積まれた次の行動を始める.
	public void DoAction()
	{
		if (_actionList.Count == 0)
		{
			m_isSetupAction = false;
			return;
		}
		_currentAction = _actionList[0];
		_actionList.RemoveAt(0);
		if (_actionList.Count == 0)
		{
			m_isSetupAction = false;
		}
		_currentAction.Start();
	}

	//!< 今の行動が終わったか.
	public bool IsCurrentActionFinished()
	{
		if (_currentAction == null)
		{
			return true;
		}
		if (state == State.Attack || state == State.AttackAll || state == State.Skill)
		{
			return false;
		}
		return true;
	}

	//!< 全体攻撃.
	public void SetAttackAll(bool is_resume)
	{
		List<Card> targets = new List<Card>(EL_Singleton<DeckManager>.GetInstance().GetTargets());
		SetAttackTargets(is_resume, targets.ConvertAll(c => (Character)c).ToArray());
	}

	//!< AI の選んだ相手への攻撃.
	public void SetAttackAISelected(bool is_resume, Character[] targets)
	{
		if (targets == null || targets.Length == 0)
		{
			Card target = EL_Singleton<DeckManager>.GetInstance().GetTarget();
			if (target == null)
			{
				SetState(State.Idle);
				return;
			}
			targets = new Character[] { target };
		}
		if (targets.Length == 1)
		{
			SetAttackEffect(targets[0], 0);
			return;
		}
		SetAttackTargets(is_resume, targets);
	}

	//!< 複数の相手へ攻撃エフェクトを飛ばす(全員に当たったら State.AttackAll で戻る).
	private void SetAttackTargets(bool is_resume, Character[] targets)
	{
		SetState(State.AttackAll);
		_attackType = AttackType.Normal;
		if (targets.Length == 0)
		{
			return;
		}
		if (!is_resume)
		{
			iTween.MoveTo(gameObject, iTween.Hash("z", -1.0f, "time", .5f));
		}
		for (int i = 0; i < targets.Length; i++)
		{
			if (targets[i] == null || targets[i].IsDead())
			{
				continue;
			}
			SetAttackEffect(targets[i], i * ATTACK_ALL_EFFECT_INTERVAL);
		}
	}
	#endregion

	//!< 状態(EnemyState)の残りターンが尽き、次の状態へ移る敵の状態.
	public EnemyStateData.StateData GetChangeStateData()
	{
		if (m_enemyStateCtrl == null || IsDead() || !m_enemyStateCtrl.IsStateTurnEnd())
		{
			return null;
		}
		return m_enemyStateCtrl.GetCurStateData();
	}

	#region パニック
	//!< パニックの種類.
	public PANIC_TYPE GetPanicType()
	{
		Buff buff = GetBuff(BuffType.Panic);
		if (buff == null)
		{
			return PANIC_TYPE.NONE;
		}
		return (PANIC_TYPE)buff.value;
	}

	//!< パニック中の行動(敵の次の行動を味方のスキルに置き換えたもの).
	public List<SkillData> GetPanicActionList()
	{
		List<SkillData> list = new List<SkillData>();
		List<EnemyAction> actions = GetNextEnemyActionList();
		if (actions == null)
		{
			return list;
		}
		foreach (EnemyAction action in actions)
		{
			if (GetPanicType() == PANIC_TYPE.HAGAN4)
			{
				list.Add(EventData_Hagan4.GetHaganPanicAction(this, action));
			}
		}
		return list;
	}

	//!< パニックで行動したので、このターンの行動を使う.
	public void SetupPanicAction()
	{
		if (ai != null)
		{
			ai.CreateActionList();
		}
		_actionList.Clear();
		m_isSetupAction = false;
	}
	#endregion

	#region スペシャルスキルのダメージ
	//!< スペシャルスキルのダメージを受ける.
	public Damage AddSSDamage(SkillData.ContructParam param, bool isAddContractDamage)
	{
		int damageVal = Utils.CalculateSSDamage(param.damage, param.percentageUp, param.valueUp, param.attr, this.param.attr,
			EL_Singleton<QuestManager>.GetInstance().comboNum, 1.0f, param.type);
		Damage damage = AddDamage(param.card, damageVal, param.attr, Card.AttackType.Single, true, (int)param.type);
		if (damage == null)
		{
			return null;
		}
		damage.isSpecialSkill = true;
		if (isAddContractDamage)
		{
			contractDamage += damage.val;
		}
		if (!param.isIgnoreEffect)
		{
			CommitDamage(true, true);
		}
		return damage;
	}

	//!< 割合ダメージなど、計算済みのスキルのダメージを受ける.
	public Damage AddFixedSkillDamage(Card card, int damageVal, SkillData.Type type)
	{
		Damage damage = AddDamage(card, damageVal, Consts.NONE_ATTR, Card.AttackType.Single, true, (int)type, false, 0, 0, true);
		if (damage != null)
		{
			damage.isSpecialSkill = true;
			CommitDamage(true, true);
		}
		return damage;
	}

	//!< 受けたスペシャルスキルのダメージを消す.
	public void ResetSSDamageList()
	{
		_damageList.RemoveAll(d => d.isSpecialSkill);
	}
	#endregion
}
