/*
 * Runs a two-attribute meteor special skill as a timed state machine driven by repeated Action()
 * calls. In each cycle, PreAttack picks targets and spawns effect prefabs, first for the card's
 * main attribute and then for its sub attribute. Attack then sends one hit per attribute to
 * EnemyManager, with camera shakes, background color tweens and attribute sound effects between
 * the steps. Cycles repeat until m_attackCount reaches SSParam2 plus the skill buff's param2,
 * after which the spawned effects are destroyed and Action returns true. When the skill does not
 * hit all enemies, each attribute's target comes from manual targeting or from a chain of filter
 * methods that narrow the living enemies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 二属性メテオの処理クラス
class SpecialSkill_TwoAttrMeteor : SpecialSkill_HPReduceAttack
{
	/// <summary>
	/// Steps of one cycle run in the order PreAttack, PreAttackSub, Attack, AttackSub, AttackWait.
	/// AttackWait either loops back to PreAttack or moves to Finished.
	/// </summary>
	enum AttackState
	{
		PreAttack,
		PreAttackWait,
		Attack,
		AttackWait,
		Finished,
		PreAttackSub,
		AttackSub
	}

	/// <summary>
	/// Delay after a cycle's last hit before the count check, and again before Finished cleans up.
	/// It is also the delay of each camera shake.
	/// </summary>
	private const float NEXT_CLUSTER_INTERVAL = 0.2f;
	/// <summary>
	/// Delay between the main and sub spawn steps and between the main and sub hits. It is also the
	/// duration of each camera shake.
	/// </summary>
	private const float SUB_METEOR_INTERVAL = 0.25f;

	private AttackState m_attackState;
	private int m_attackCount;
	private float m_tmpPercentage;
	private int m_tmpValue;
	private int m_tmpAttack;
	/// <summary>
	/// -1 means no attribute is stored yet; GetAttrBGColor then gives black and PlaySEByAttr plays
	/// nothing.
	/// </summary>
	private int m_tmpAttr = -1;
	private int m_tmpSubAttr = -1;
	/// <summary>
	/// Main target from the previous cycle, compared in Attack to decide whether the new target's
	/// damage list must be reset.
	/// </summary>
	private Enemy m_preTarget;
	private Enemy m_target;
	private Enemy m_targetSub;
	private SkillData m_spSkillData;
	private float m_attackCounter = 0.5f;	// 攻撃待機カウンター
	private UnityEngine.Object m_meteorResource;		// 主属性メテオのリソース
	private UnityEngine.Object m_meteorResourceSub;	// サブ属性メテオのリソース
	/// <summary>
	/// Every effect instance that PreAttack spawns over all cycles; they are destroyed together in
	/// the Finished step.
	/// </summary>
	private List<UnityEngine.GameObject> m_effectList = new List<UnityEngine.GameObject>();
	private Color m_defaultMultiBGColor;
	private GameObject m_cameraObject;
	private bool m_isSubForTarget; // targetが主か従かの判定用

	private List<Enemy> m_targetList = new List<Enemy>();		// 範囲Attack対象リスト
	bool isFirstAttack = true;									// 範囲Attackの最初の攻撃時フラグ ResetDamageList用

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public SpecialSkill_TwoAttrMeteor(Card card) : base(card)
	{
	}

	protected override void MoveCameraStart()
	{
		base.MoveCameraStart();
		BGColorTweener tweener = EL_Singleton<BGColorTweener>.GetInstance();
		if (tweener != null)
		{
			// Darkens the battle background when the skill's camera move starts.
			tweener.TweenMulBGColorFromDefault(new Color(0.15f, 0.15f, 0.15f), 0.5f, 0.4f);
		}
	}

	/// <summary>
	/// 単発タイプのアクションセットアップ
	/// </summary>
	protected override void SetupAction()
	{
		// Tiny delays make the first state step run on an early Action call instead of after the
		// field's initial 0.5 seconds.
		_counter = 0.01f;
		m_attackCounter = 0.01f;
		m_attackCount = 0;
		m_defaultMultiBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;
		m_cameraObject = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject;
	}

	/// <summary>
	/// 特殊技Attack処理
	/// </summary>
	protected override bool Action()
	{
		bool attackFlag = false;
		bool retFlag = false;

		// Read before the switch, so the colors reflect attributes stored by earlier PreAttack
		// calls; while an attribute is still -1 its color is black.
		Color toColor = GetAttrBGColor(m_tmpAttr);
		Color fromColor = GetAttrBGColor(m_tmpSubAttr);

		// 攻撃待機カウンターの更新
		if (m_attackCounter <= 0f)
		{
			// A step runs only on a call where the counter was already at or below zero, so a step
			// fires on the call after the one that used up its delay. Clamping to zero lets a
			// state that sets no new delay lead into the next step on the next call.
			attackFlag = true;
			m_attackCounter = 0f;
		}
		else
		{
			m_attackCounter -= Time.deltaTime;
		}

		// 攻撃開始タイミングで攻撃処理を行う
		if (attackFlag)
		{
			BGColorTweener tweener = EL_Singleton<BGColorTweener>.GetInstance();
			switch (m_attackState)
			{
				case AttackState.PreAttack:
					PreAttack();
					if (tweener != null) {
						tweener.TweenMulBGColor(new Color(0.25f, 0.25f, 0.25f), toColor, 0.1f, 0f);
					}
					iTween.ShakePosition(m_cameraObject, iTween.Hash("x", 0.5f, "y", 0.5f, "islocal", true, "delay", NEXT_CLUSTER_INTERVAL, "time", SUB_METEOR_INTERVAL));
					// サブ属性のメテオたくさんを出現
					m_attackState = AttackState.PreAttackSub;
					m_attackCounter = SUB_METEOR_INTERVAL;
					break;

				case AttackState.PreAttackSub:
					PreAttack(true);
					if (tweener != null) {
						tweener.TweenMulBGColor(toColor, fromColor, 0.1f, 0.1f);
					}
					iTween.ShakePosition(m_cameraObject, iTween.Hash("x", 0.5f, "y", 0.5f, "islocal", true, "delay", NEXT_CLUSTER_INTERVAL, "time", SUB_METEOR_INTERVAL));
					// No new delay is set, so the counter stays at zero and the main hit follows
					// on the next call.
					m_attackState = AttackState.Attack;
					break;

				case AttackState.Attack:
					Attack(m_tmpAttr);
					m_attackState = AttackState.AttackSub;
					m_attackCounter = SUB_METEOR_INTERVAL;
					PlaySEByAttr(m_tmpAttr);
					break;

				case AttackState.AttackSub:
					Attack(m_tmpSubAttr, true);
					// 待機状態へ
					m_attackState = AttackState.AttackWait;
					m_attackCounter = NEXT_CLUSTER_INTERVAL;
					PlaySEByAttr(m_tmpSubAttr);
					if (tweener != null) {
						tweener.TweenMulBGColor(fromColor, new Color(0.25f, 0.25f, 0.25f), NEXT_CLUSTER_INTERVAL, 0f);
					}
					break;

				case AttackState.AttackWait:
					{
						SkillData buffvalue = _card.CalcSpecialSkillParamUp(SkillData.Type.TwoAttrMeteor);
						// The total is re-read from the buff on every check. For example, SSParam2
						// 2 plus buff param2 1 gives 3, so the loop ends when m_attackCount
						// reaches 3, after the third cycle.
						int maxAttackCount = SSParam2 + buffvalue.param2;

						m_attackCount++;
						if (maxAttackCount > m_attackCount)
						{
							// 攻撃完了状態にしない
							m_attackState = AttackState.PreAttack;
						}
						else
						{
							// 攻撃完了
							m_attackState = AttackState.Finished;
							m_attackCounter = NEXT_CLUSTER_INTERVAL;
							// BGの色を元に戻す
							if (tweener != null) {
								tweener.TweenMulBGColorToDefault(new Color(0.25f, 0.25f, 0.25f), 0.5f, 0.5f);
							}
						}
					}
					break;

				case AttackState.Finished:
					retFlag = true;
					// Clear
					if (m_effectList != null)
					{
						for (int i = 0; i < m_effectList.Count; ++i)
						{
							GameObject.Destroy(m_effectList[i]);
						}
						m_effectList.Clear();
					}
					// Clears the hitting-skill flags that PreAttack sets on enemies when every
					// enemy is targeted.
					EL_Singleton<EnemyManager>.I.ClearFlagHittingSkill();
					break;
			}
		}
		return retFlag;
	}

	/// <summary>
	/// Attackセット
	/// </summary>
	private void PreAttack(bool isSub = false)
	{
		int attr = _card.param.attr;
		m_spSkillData = _card.param.spSkillData;
		int subAttr = _card.param.GetSubAttribute();

		// The buff fills m_tmpPercentage and m_tmpValue afresh on every call, so the percentage
		// rewrite at the end of this method never compounds across cycles.
		_card.GetAttackUpBuff(out m_tmpPercentage, out m_tmpValue);
		if (m_spSkillData.paramType == SkillData.PARAM_PERCENT)
		{
			// For other param types m_tmpAttack keeps whatever it held before, which starts at 0.
			m_tmpAttack = _card.CalcFinalAdvAttack();
		}

		// サブ属性かサブ属性じゃないかのフラグチェック、メテオエフェクトの確保処理
		if (!isSub)
		{
			m_tmpAttr = attr;
		}
		else
		{
			m_tmpSubAttr = subAttr;
		}

		UnityEngine.Object resource;
		int tempAttr;
		if (!isSub)
		{
			tempAttr = m_tmpAttr;
			resource = m_meteorResource;
		}
		else
		{
			tempAttr = m_tmpSubAttr;
			resource = m_meteorResourceSub;
		}

		if (IsAttackAll())
		{
			// All-enemy mode rebuilds the list on both the main and the sub call, keeping only
			// living enemies and marking each one as hit by the skill.
			m_targetList.Clear();
			Enemy[] enemies = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			foreach (Enemy enemy in enemies)
			{
				if (enemy.IsDead()) { continue; }
				enemy.IsHittingSkill = true;

				m_targetList.Add(enemy);
			}
		}
		else
		{
			_card.targetCount = 1;
			if (!isSub)
			{
				// Keeps last cycle's main target so that Attack can detect a target change.
				m_preTarget = m_target;
				m_target = GetMeteorFinalTarget();
			}
			else
			{
				m_targetSub = GetMeteorFinalTarget(isSub);
			}
		}

		// 属性のリソースのロードを行う
		if (resource == null)
		{
			// An attribute outside 0 to 4 leaves the path at the folder prefix.
			string path = "Prefabs/Battle/Effect/";

			switch (tempAttr)
			{
				// 火属性
				case 0:
					path += "eff_atk_flare_fire2";
					break;
				// 雷属性
				case 2:
					path += "eff_atk_flare_thunder2";
					break;
				// 水属性
				case 1:
					path += "eff_atk_flare_water2";
					break;
				// 闇属性
				case 3:
					path += "eff_atk_flare_dark2";
					break;
				// 光属性
				case 4:
					path += "eff_atk_flare_light2";
					break;
			}

			// The loaded prefab is cached per role, so each role loads again only while its cached
			// resource is null.
			if (!isSub)
			{
				m_meteorResource = Resources.Load(path);
				resource = m_meteorResource;
			}
			else
			{
				m_meteorResourceSub = Resources.Load(path);
				resource = m_meteorResourceSub;
			}
		}

		// エフェクトのインスタンシエイト処理
		List<Enemy> targets = new List<Enemy>();
		List<Enemy> targetsSub = new List<Enemy>();

		if (!isSub)
		{
			if (IsAttackAll())
			{
				targets.AddRange(m_targetList);
			}
			else
			{
				targets.Add(m_target);
			}
		}
		else
		{
			if (IsAttackAll())
			{
				targetsSub.AddRange(m_targetList);
			}
			else
			{
				targetsSub.Add(m_targetSub);
			}
		}

		// Only one of targets and targetsSub is filled on a call, so each call spawns effects for
		// its own role.
		foreach (Enemy enemy in targets)
		{
			GameObject go = GameObject.Instantiate(resource) as GameObject;
			// A null target parents the effect under EnemyManager instead.
			if (enemy != null)
			{
				go.transform.parent = enemy.transform;
			}
			else
			{
				go.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
			}
			go.transform.localPosition = new Vector3(0, 0, -1f);
			m_effectList.Add(go);
		}

		foreach (Enemy enemy in targetsSub)
		{
			GameObject go = GameObject.Instantiate(resource) as GameObject;
			if (enemy != null)
			{
				go.transform.parent = enemy.transform;
			}
			else
			{
				go.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
			}
			go.transform.localPosition = new Vector3(0, 0, -1f);
			m_effectList.Add(go);
		}

		// 連撃回数を補正する
		SkillData buffvalue = _card.CalcSpecialSkillParamUp(SkillData.Type.TwoAttrMeteor);
		int paramMulti = SSParam2 + buffvalue.param2;
		// Clamping keeps the division below from dividing by zero.
		if (paramMulti <= 0) paramMulti = 1;
		// Example: SSParam 50, SSParam2 3, buff param 30, buff param2 1 and buff percentage 0.2
		// give (0.5 * 3 + 0.3 + 0.2) / 4 = 0.5 per hit.
		m_tmpPercentage = (((float)SSParam / 100f) * (float)SSParam2 + ((float)buffvalue.param / 100f) + m_tmpPercentage) / (float)paramMulti;
	}

	/// <summary>
	/// 攻撃処理
	/// </summary>
	private void Attack(int attackAttr, bool isSub = false)
	{
		if (IsAttackAll())
		{
			// isFirstAttack is never set back to true, so the all-enemy damage lists are reset
			// only on the first Attack call in this object's life.
			if (isFirstAttack)
			{
				isFirstAttack = false;
				foreach (Enemy enemy in m_targetList)
				{
					enemy.ResetSSDamageList();
				}
			}
		}
		else if ((m_attackCount == 0 && !isSub) || (m_preTarget != null && m_target != m_preTarget))
		{
			// In single mode the main target's list is reset on the first cycle's main hit, or on
			// either hit when the main target differs from last cycle's.
			if (m_target != null)
			{
				m_target.ResetSSDamageList();
			}
		}

		// 連撃回数を補正する
		SkillData buffvalue = _card.CalcSpecialSkillParamUp(SkillData.Type.TwoAttrMeteor);
		int param = SSParam;
		int paramMulti = SSParam2;
		param += buffvalue.param;
		paramMulti += buffvalue.param2;

		// 最後だけ属性にかかわりなくダメージ表記を強制的にON
		bool forceShowDamage = (m_attackCount + 1 >= paramMulti);
		if (forceShowDamage && !isSub && m_targetSub == m_target)
		{
			// サブ側が護衛付で従側ターゲットになっていたら、通常側もしっかり出さないとキレイに見えない
			forceShowDamage = false;
		}

		Enemy tempTarget = !isSub ? m_target : m_targetSub;

		// Attack処理
		if (IsAttackAll())
		{
			EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackAllSameTime(
				_card,
				attackAttr,
				m_tmpAttack,
				m_tmpPercentage,
				m_tmpValue,
				param,
				paramMulti, 
				(SkillData.Type)_card.param.spSkillData.type,
				Enemy.Damage.EffectType.MultiAttrMeteor,
				forceShowDamage
			);
		}
		else
		{
			EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackSingle(
				_card,
				tempTarget,
				attackAttr,
				m_tmpAttack,
				m_tmpPercentage,
				m_tmpValue,
				param,
				paramMulti,
				(SkillData.Type)m_spSkillData.type,
				Enemy.Damage.EffectType.MultiAttrMeteor,
				forceShowDamage
			);
		}
	}

	/// <summary>
	/// 属性に合わせてSEを鳴らす
	/// </summary>
	private void PlaySEByAttr(int attr)
	{
		// Attribute 1 plays two sound effects; -1 and any value outside 0 to 4 play none.
		switch (attr)
		{
			case -1: break;
			case 0: EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidLand); break;
			case 2: EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidStorage); break;
			case 1: EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha, 5);
															 EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Energy); break;
			case 3: EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_D_Middle); break;
			case 4: EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_L_Middle); break;
		}
	}

	/// <summary>
	/// 属性BG色取得
	/// </summary>
	private Color GetAttrBGColor(int attr)
	{
		// Black is returned for -1 and for any attribute outside 0 to 4.
		Color retColor = new Color(0, 0, 0);

		switch (attr)
		{
			case 0: retColor = new Color(0.5f, 0.25f, 0.25f); break;
			case 1: retColor = new Color(0.25f, 0.25f, 0.5f); break;
			case 2: retColor = new Color(0.5f, 0.5f, 0.25f); break;
			case 3: retColor = new Color(0.2f, 0, 0.2f); break;
			case 4: retColor = new Color(0.8f, 0.8f, 0.6f); break;
		}

		return retColor;
	}

	/// <summary>
	/// 二属性メテオの最終的なターゲット取得
	/// </summary>
	private Enemy GetMeteorFinalTarget(bool isSub = false)
	{
		Enemy target = _card.ManualTarget;
		if (_card.param != null && _card.param.IsCopyActionSkill())
		{
			// アクションスキルコピーは別ロジックになるので、ターゲットはManualTargetで解決
			target = _card.ManualTarget;
			if (isSub && _card.ManualSubTarget != null)
			{
				target = _card.ManualSubTarget;
			}
		}
		else
		{
			// Outside copy mode, the manual sub target is used whenever the attacking attribute
			// equals the card's sub attribute, which can also happen on the main call.
			int atkattr = !isSub ? m_tmpAttr : m_tmpSubAttr;
			if (atkattr != -1 &&
				atkattr == _card.GetSubAttr())
			{
				target = _card.ManualSubTarget;
			}
		}

		bool retarget = false;
		if (target == null || target.IsDeathContruct() || !target.IsValidDamage())
			retarget = true;	// 対象としていない

		if (!_card.IsTargeting)
			retarget = true;	// 特殊な強制ターゲッティング状態

		if (retarget)
		{
			target = null;
			Enemy[] enemies = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			// The Card.Check filters take only the list, so the role reaches them through this
			// field to choose which attribute they judge by.
			m_isSubForTarget = isSub;
			List<Enemy> prevEnemyList = new List<Enemy>(enemies);

			// Each filter narrows prevEnemyList in place and returns the next filter, or null to
			// stop; the chain starts with the lethal-damage check.
			Card.Check nextFilter = GetMeteorKillList;
			while (nextFilter != null) {
				nextFilter = nextFilter(ref prevEnemyList);
			}
			if (prevEnemyList.Count > 0)
			{
				// 候補の中でランダムに選択
				if (prevEnemyList.Count > 1)
				{
					// Random.Range with int arguments excludes the upper bound, so every index of
					// the list can be drawn.
					return prevEnemyList[UnityEngine.Random.Range(0, prevEnemyList.Count)];
				}
				else
				{
					return prevEnemyList[0];
				}
			}
			else
			{
				if (target == null)
				{
					// With no candidates left, EnemyManager picks a random enemy.
					return EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
				}
			}
		}

		return target;
	}

	private Card.Check GetMeteorKillList(ref List<Enemy> enemys)
	{
		List<Enemy> goodAishouEnemies = new List<Enemy>();
		List<Enemy> killEnemies = new List<Enemy>();
		int atkattr = !m_isSubForTarget ? m_tmpAttr : m_tmpSubAttr;

		// ここではCriticalBonus / CommandBattle / Combo考慮の場合で対象を考える
		foreach (var enemy in enemys) {

			// Null, undamageable and death-contract enemies go into neither list, so they drop out
			// of all later filters.
			if (enemy == null) continue;
			if (!enemy.IsValidDamage()) continue;
			if (enemy.IsDeathContruct()) continue;

			// Estimates this card's hit on the enemy with its attacking attribute and the current
			// combo, then adds the enemy's contractDamage; an enemy whose current HP is below the
			// total counts as killable.
			int damage = Utils.CalculateDamage(
				_card.baseAttack,
				_card.targetCount,
				_card.attackUpPercentageAS,
				_card.attackUpPercentageSS,
				_card.attackUpValueAS,
				_card.attackUpValueSS,
				atkattr,
				enemy.GetAttr(),
				EL_Singleton<QuestManager>.GetInstance().comboNum,
				0.9f,
				0f,
				0
			) + enemy.contractDamage;

			if (enemy.param.currentHp < damage) {
				killEnemies.Add(enemy);
			} else {
				goodAishouEnemies.Add(enemy);
			}
		}

		// With no killable enemy, all damageable ones are kept, and they are judged by affinity
		// only if there is more than one. A single killable enemy ends the chain, and several go
		// on to the affinity check with only the killable ones.
		if (killEnemies.Count == 0) {
			enemys = goodAishouEnemies;
			if (goodAishouEnemies.Count > 1) {
				return GetMeteorGoodAishouList;
			}
			return null;
		} else if (killEnemies.Count == 1) {
			enemys = killEnemies;
			return null;
		} else {
			// 処理的にありえないけど一応
			enemys = killEnemies;
			return GetMeteorGoodAishouList;
		}
	}

	private Card.Check GetMeteorGoodAishouList(ref List<Enemy> enemys)
	{
		int atkattr = !m_isSubForTarget ? m_tmpAttr : m_tmpSubAttr;

		List<Enemy> goodAishouEnemies = new List<Enemy>();
		foreach (var enemy in enemys) {

			if (enemy.param.attr == -1) continue;

			// Keeps enemies for which the AISHOU entry indexed by attacking attribute and enemy
			// attribute is 1.5.
			if (Consts.AISHOU[atkattr, enemy.param.attr] == 1.5f) {
				goodAishouEnemies.Add(enemy);
			}
		}

		// If none is found, the list stays unchanged for the normal-affinity check. One match ends
		// the chain, and several are passed on to the card's GetMinTurnList.
		if (goodAishouEnemies.Count == 0) {
			return GetMeteorNormalAishouList;
		} else if (goodAishouEnemies.Count == 1) {
			enemys = goodAishouEnemies;
			return null;
		} else {
			enemys = goodAishouEnemies;
			return _card.GetMinTurnList;
		}
	}

	private Card.Check GetMeteorNormalAishouList(ref List<Enemy> enemys)
	{
		int atkattr = !m_isSubForTarget ? m_tmpAttr : m_tmpSubAttr;

		List<Enemy> normalAishouEnemies = new List<Enemy>();
		foreach (var enemy in enemys) {
			// Enemies with no attribute count as normal affinity, along with those whose entry is
			// 1.
			if (enemy.param.attr == -1 ||
				Consts.AISHOU[atkattr, enemy.param.attr] == 1f) {
				normalAishouEnemies.Add(enemy);
			}
		}

		// One match ends the chain. Several matches replace the list; with none the list is left
		// as it is, and in both of these cases the card's GetMinTurnList runs next.
		if (normalAishouEnemies.Count == 1) {
			enemys = normalAishouEnemies;
			return null;
		}
		if (normalAishouEnemies.Count > 1) {
			enemys = normalAishouEnemies;
		}
		return _card.GetMinTurnList;
	}

	/// <summary>
	/// 全体攻撃かどうか
	/// </summary>
	private bool IsAttackAll()
	{
		// Reads m_spSkillData, which PreAttack sets, so it gives a meaningful answer only after
		// PreAttack has run.
		return m_spSkillData.target == (int)SkillData.Target.All;
	}
}
