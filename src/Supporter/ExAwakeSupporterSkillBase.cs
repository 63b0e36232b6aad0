using System;
using System.Collections.Generic;

//-------------------------------------------------------------------
// 援護キャラ(ExAwakeSupporter)のスキル1つ.
// スキルの効果を「アクション」の列にして返し,
// ExAwakeSupporterSkillActionProcessor がそれを順に実行する.
//-------------------------------------------------------------------
public class ExAwakeSupporterSkillBase
{
	//!< スキルのデータ.
	protected SkillData m_skillData = null;

	//!< 演出(なしのときは null).
	protected ExAwakeSupporterBundleController m_bundleCtrl = null;

	public virtual void Setup(SkillData skillData, ExAwakeSupporterBundleController _bundleCtrl)
	{
		m_skillData = skillData;
		m_bundleCtrl = _bundleCtrl;
	}

	/// <summary>
	/// スキルの効果をアクションの列で返す.
	/// </summary>
	public virtual List<ExAwakeSupporterSkillActionBase> CreateSkillActionList()
	{
		return new List<ExAwakeSupporterSkillActionBase>();
	}

	/// <summary>
	/// 演出が終わった後の後始末(ないときは null).
	/// </summary>
	public virtual List<Action> CreatePostSkillActionList()
	{
		return null;
	}

	/// <summary>
	/// 単体攻撃の対象: 先頭の生きているカードの狙う敵(タゲ指定・挑発を含む).
	/// いなければ生きている最初の敵.
	/// </summary>
	protected Enemy GetFinalTarget(int attr)
	{
		Enemy target = null;
		if (DeckManager.IsValid()) {
			var aliveCards = DeckManager.I.GetAliveCards();
			if (aliveCards != null && aliveCards.Count > 0 && aliveCards[0] != null) {
				target = aliveCards[0].GetFinalTarget(attr, null, null);
			}
		}
		if (target != null && !target.IsDead()) {
			return target;
		}
		if (!EnemyManager.IsValid()) {
			return null;
		}
		Enemy[] enemies = EnemyManager.I.GetAllEnemy();
		if (enemies == null) {
			return null;
		}
		for (int i = 0; i < enemies.Length; i++) {
			if (enemies[i] != null && !enemies[i].IsDead()) {
				return enemies[i];
			}
		}
		return target;
	}
}


//-------------------------------------------------------------------
// スキルのアクション1つ.
//-------------------------------------------------------------------
public class ExAwakeSupporterSkillActionBase
{
	//!< アクションの中身.
	public Action<ExAwakeSupporterSkillActionSetupParam> action = null;

	//!< 実行後, 次のアクションまで待つ秒数.
	public float actionWaitSec = 0.0f;

	//!< ダメージを与えるアクションか(演出のダメージ発生キーで実行される).
	public bool isDamageAction = false;

	public void Invoke(ExAwakeSupporterSkillActionSetupParam param)
	{
		if (action != null) {
			action(param);
		}
	}
}


//-------------------------------------------------------------------
// アクション実行時の指定.
//-------------------------------------------------------------------
public class ExAwakeSupporterSkillActionSetupParam
{
	//!< 演出を省いて即座に効果だけ出す.
	public bool isImmediate = false;

	//!< 演出のダメージ発生キー(イベント)から実行された.
	public bool isProcessedFromEventKey = false;

	public ExAwakeSupporterSkillActionSetupParam() {}

	public ExAwakeSupporterSkillActionSetupParam(bool isImmediate, bool isProcessedFromEventKey)
	{
		this.isImmediate = isImmediate;
		this.isProcessedFromEventKey = isProcessedFromEventKey;
	}
}


//-------------------------------------------------------------------
// 敵の防御力と絶対防御を無視する攻撃 (スキルタイプ 112).
//-------------------------------------------------------------------
public class ExAwakeSupporterSkill_AbsoluteDefenseIgnoreAttack : ExAwakeSupporterSkillBase
{
	public override List<ExAwakeSupporterSkillActionBase> CreateSkillActionList()
	{
		var behaviorList = new List<ExAwakeSupporterSkillActionBase>();
		var attackAction = new ExAwakeSupporterSkillActionBase();
		attackAction.action = AttackAction;
		attackAction.actionWaitSec = 1.0f;
		attackAction.isDamageAction = true;
		behaviorList.Add(attackAction);
		return behaviorList;
	}

	private void AttackAction(ExAwakeSupporterSkillActionSetupParam setupParam)
	{
		if (m_skillData == null) {
			return;
		}

		bool needDamageEffect = !setupParam.isImmediate;
		int attr = Utils.GetAttrIndexByAttrBit(m_skillData.MakeAttributeBit());
		var targetList = new List<Enemy>();

		if (m_skillData.target == (int)SkillData.Target.All) {
			var allEnemies = EnemyManager.GetInstance().GetAllEnemy();
			for (int i = 0, iMax = allEnemies.Length; i < iMax; ++i) {
				if (allEnemies[i].IsDead()) {
					continue;
				}
				targetList.Add(allEnemies[i]);
			}
		} else {
			Enemy target = GetFinalTarget(-1);
			if (target != null && !target.IsDead()) {
				targetList.Add(target);
			}
		}

		int damage = m_skillData.param;
		for (int i = 0, iMax = targetList.Count; i < iMax; ++i) {
			// 防御力無視 + 絶対防御無視
			targetList[i].AddDamageByExAwakeSupporter(damage, attr, needDamageEffect, true, true, true);
		}
	}
}
