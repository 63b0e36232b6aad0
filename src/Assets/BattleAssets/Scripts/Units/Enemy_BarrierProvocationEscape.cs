/*
 * Handles several combat effects for an enemy: time-bomb countdown and detonation, two kinds of
 * barrier (accumulated-damage block and absolute layer block), attribute absorption, next-action
 * prediction and its display text, provocation visuals, gamble-critical hit effects, and the
 * escape sequence with its countdown. Effect instances are kept in m_effect* fields so later calls
 * can find and destroy them, and the HasXxx checks read those fields. Barrier estimate pools live
 * on param or on EnemyManager, and the Estimate methods draw them down only when not simulating.
 * The coroutines report completion through onComplete/onEnd, and the early-exit paths call them as
 * well, so the caller's sequence keeps moving.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class Enemy : Character
{
	/// <summary>タイムボムのカウントダウン演出を再生する</summary>
	public IEnumerator CountDownTimeBom(Buff buff, Action onComplete)
	{
		// If the enemy is already dead, the icon is destroyed and the countdown animation is
		// skipped, but onComplete is still invoked.
		if (IsDead())
		{
			UnityEngine.Object.Destroy(buff.icon);
			if (onComplete != null) onComplete();
			yield break;
		}

		// With no icon, or no loop-effect component on it, nothing is animated and onComplete is
		// called straight away.
		if (buff.icon != null)
		{
			BattleEffect_SS_TimeBom_Loop battleEffect = buff.icon.GetComponent<BattleEffect_SS_TimeBom_Loop>();
			if (battleEffect != null)
			{
				// The target fill is the turns remaining after this tick divided by the initial
				// turns. For example, turn 3 and initTurn 5 give 2/5 = 0.4. A turn of 0 clamps to
				// 0, and an initTurn of 0 is treated as 1, so the division never hits zero.
				int turn = Mathf.Max(buff.turn - 1, 0);
				float to = (float)turn / (float)Mathf.Max(buff.initTurn, 1);
				// isEnd is set only by Play's completion callback, and the loop polls it once per
				// frame, so the coroutine resumes only after the effect reports that it has
				// finished.
				bool isEnd = false;
				battleEffect.Play(to, () => { isEnd = true; });
				while (!isEnd)
				{
					yield return null;
				}
			}
		}

		if (onComplete != null) onComplete();
	}


	/// <summary>タイムボムを発動する</summary>
	public IEnumerator ExecTimeBom(Buff buff, Action onComplete)
	{
		//タイムボムバーストカウントダウンループエフェクト再生
		BattleEffect_SS_TimeBom_Burst timeBom = null;
		// The burst component is read into a local first, because the SafeDestroy call below
		// clears buff.icon by reference.
		if (buff.icon != null)
		{
			timeBom = buff.icon.GetComponent<BattleEffect_SS_TimeBom_Burst>();
			if (timeBom != null)
			{
				timeBom.Play();
			}
		}

		//バフアイコンを削除
		Utils.SafeDestroy(ref buff.icon);

		// When the enemy is already dead, no damage is applied and buff.turn is not reset on this
		// path.
		if (IsDead())
		{
			if (onComplete != null) onComplete();
			yield break;
		}

		//タイムボムバーストエフェクト再生
		if (timeBom != null)
		{
			// The burst effect's end coroutine runs to completion before the damage below is
			// applied. That damage is value plus value2 in the buff's attribute, with value3 and
			// value4 passed along.
			yield return StartCoroutine(timeBom.OnCoEnd());
		}

		//タイムボムによるダメージを受ける
		AddDamage(null, buff.value + buff.value2, buff.attr, Card.AttackType.All, true, (int)SkillData.Type.TimeBom, false, buff.value3, buff.value4, false, true);

		//ダメージ数値のアニメーション表示
		yield return new WaitForSeconds(0.5f);

		// If the bomb killed the enemy, the enemy id is recorded in the quest death list only once
		// the state has left Dead.
		if (IsDead())
		{
			//死亡の演出を待つ (the death effect and the card's removal are the Dead state's, in Update)
			while (GetState() == State.Dead)
			{
				yield return null;
			}
			//敵キャラの破棄を記録
			EL_Singleton<QuestManager>.GetInstance().deathEnemyIdList.Add(param.id);
		}

		//タイムボム消化
		buff.turn = 0;

		//処理終了なのでコールバックする
		if (onComplete != null) onComplete();
	}


	/// <summary>
	/// Returns the local position of time-bomb point object pointNo, which must be 0 to 4. The name
	/// is 1-based, so pointNo 0 looks up "..._PointObject_1_01". An out-of-range index or a missing
	/// object gives Vector3.zero.
	/// </summary>
	public Vector3 GetTimeBomEffectPos(int pointNo)
	{
		Vector3 result = Vector3.zero;

		if (0 <= pointNo && pointNo < 5)
		{
			var bs = EL_Singleton<BattleSkillManager>.GetInstance();
			var pointObj = bs.SearchBundleResource(string.Format("EF_CH_TimeBom_3D_Enemy_PointObject_{0}_01", pointNo + 1));
			if (pointObj != null)
			{
				result = pointObj.transform.localPosition;
			}
		}

		return result;
	}

	#region - 絶対防御壁関連 -
	#region - 蓄積ダメージ吸収 -
	/// <summary>
	/// A barrier shared by all enemies is handed to EnemyManager. Otherwise the method returns
	/// early while this enemy's loop effect still exists, so repeated calls do not stack loops or
	/// gauges.
	/// </summary>
	private void SetAccumulateDamageBlockEffect(bool isAllBarrier)
	{
		if (isAllBarrier)
		{
			EL_Singleton<EnemyManager>.I.SetAllAccumulateDamageBlockEffect();
			return;
		}

		if (m_effectAccumulateDamageBlock)
		{
			return;
		}

		// Running barrier loop effects are removed through EnemyManager before this enemy's In and
		// Loop effects are spawned.
		var em = EL_Singleton<EnemyManager>.I;
		var bsManager = EL_Singleton<BattleSkillManager>.GetInstance();

		//先に再生中のループエフェクトを削除する.
		em.DeleteAllBarrierLoopEffect();

		// 発動エフェクト再生.
		EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect("EF_EN_DamageStore_egn01tfv1c", true);
		// The In effect is positioned but not stored. Only the Loop instance is kept in a field,
		// so DeleteBarrierLoopEffect can destroy only that one.
		GameObject inEffect = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_In");
		em.SetBarrierEffectTransform(this, inEffect);
		Utils.AttachNotifyObject(inEffect, bsManager.gameObject, false);

		// ループエフェクト再生.
		m_effectAccumulateDamageBlock = bsManager.SearchAndInstantiate("EF_EN_DamageStore_3D_Enemy_Loop");
		em.SetBarrierEffectTransform(this, m_effectAccumulateDamageBlock);
		Utils.AttachNotifyObject(m_effectAccumulateDamageBlock, bsManager.gameObject, false);

		// バリアのHPゲージを出す.
		if (m_effectAccumulateDamageBlock)
		{
			// Prefabs/Battle/BarrierHpGaugeを読み込んでインスタンス化.
			UnityEngine.Object barrierHpGauge = Resources.Load("Prefabs/Battle/BarrierHpGauge");
			// The HP gauge comes from Resources, not from the bundle. It is created only when the
			// loop instance exists, because Initialize is given the loop's transform.
			m_effectBarrierHpGauge = UnityEngine.Object.Instantiate(barrierHpGauge) as GameObject;

			// Effect*.prefabの子として登録.
			EnemyBarrierHpGauge script = m_effectBarrierHpGauge.GetComponent<EnemyBarrierHpGauge>();
			script.Initialize(m_effectAccumulateDamageBlock.transform);
		}
	}

	/// <summary>
	/// Release for a single-enemy barrier plays the Out effect, destroys the loop and gauge, and
	/// removes the AccumulateDamageBlock buff. It then zeroes BarrierValue and the estimate, so
	/// EstimateBarrierDamage goes back to returning normal damage. A barrier shared by all enemies
	/// is delegated to EnemyManager instead.
	/// </summary>
	private void SetReleaseEffectForBarrier(Buff buff)
	{
		if (buff.isAllBarrier)
		{
			EL_Singleton<EnemyManager>.I.SetReleaseEffectForAllBarrier();
			return;
		}

		EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect("EF_EN_DamageStore_egn01tfv1c", false);
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		string assetName = "EF_EN_DamageStore_3D_Enemy_Out";
		GameObject outEffect = bsManager.SearchAndInstantiate(assetName);
		SetEffectTransformForAccumulateDamageBlock(outEffect);
		Utils.AttachNotifyObject(outEffect, bsManager.gameObject, false);

		//ループエフェクト破棄
		DeleteBarrierLoopEffect();

		//バフを削除
		DestroyBuff(BuffType.AccumulateDamageBlock);

		//端数ダメージを初期化
		BarrierValue = 0;

		// param may be null here, so the estimate reset is guarded.
		if (param != null)
		{
			//数量吸収バリアの推定値をリセット
			param.estimateBarrierValue = 0;
		}
	}

	/// <summary>
	/// destroyTime delays only the single-enemy loop; the all-enemy loop and the HP gauge are
	/// destroyed at once. Each field is nulled, so HasBarrierLoopEffect and the early return in
	/// SetAccumulateDamageBlockEffect see no effect afterwards.
	/// </summary>
	public void DeleteBarrierLoopEffect(float destroyTime = 0)
	{
		if (m_effectAccumulateDamageBlock)
		{
			GameObject.Destroy(m_effectAccumulateDamageBlock, destroyTime);
			m_effectAccumulateDamageBlock = null;
		}

		if (m_effectAccumulateDamageBlockForAll)
		{
			GameObject.Destroy(m_effectAccumulateDamageBlockForAll);
			m_effectAccumulateDamageBlockForAll = null;
		}

		if (m_effectBarrierHpGauge)
		{
			GameObject.Destroy(m_effectBarrierHpGauge);
			m_effectBarrierHpGauge = null;
		}

	}

	private bool HasBarrierLoopEffect()
	{
		// Relies on UnityEngine.Object's bool conversion, which is false both for null and for
		// destroyed objects.
		return m_effectAccumulateDamageBlock || m_effectAccumulateDamageBlockForAll;
	}

	/// <summary>
	/// While the pool (shared on EnemyManager, or per enemy on param) is positive, the hit is
	/// estimated as 0 and, unless simulating, the pool drops by the full damage. For example, pool
	/// 100 and damage 150 returns 0 and leaves -50; the next hit then returns damage, or 1 under
	/// absolute defence.
	/// </summary>
	private int EstimateBarrierDamage(int damage, bool isAllBarrier, bool isAbsoluteDefence, bool isSimulate)
	{
		if (isAllBarrier)
		{
			if (EL_Singleton<EnemyManager>.I.estimateAllBarrierValue > 0)
			{
				if (!isSimulate)
				{
					EL_Singleton<EnemyManager>.I.estimateAllBarrierValue -= damage;
				}
				return 0;
			}
			else if (isAbsoluteDefence)
			{
				return 1;
			}
		}
		else
		{
			// With no param the raw damage is returned, and absolute defence is not considered.
			if (param == null)
			{
				return damage;
			}
			if (param.estimateBarrierValue > 0)
			{
				if (!isSimulate)
				{
					param.estimateBarrierValue -= damage;
				}
				return 0;
			}
			else if (isAbsoluteDefence)
			{
				return 1;
			}
		}

		return damage;
	}
	#endregion


	#region - 絶対防御壁 -
	/// <summary>
	/// Any existing loop and text are removed first. Because the text field is cleared here, the
	/// text-creation branch below runs again for the new loop.
	/// </summary>
	private void SetAbsoluteLayerBlockEffect()
	{
		// すでに絶対防御壁バフのエフェクトが出ている場合は削除する. / 削除処理内にテキストリソースの破棄も含むので注意.
		if (m_effectAbsoluteLayerBlock)
		{
			DeleteAbsoluteLayerBlockLoopEffect();
			DeleteAbsoluteLayerBlockText();
		}

		var bsManager = EL_Singleton<BattleSkillManager>.GetInstance();

		// 発動エフェクト再生.
		SetESBundleResourceListForAbsoluteLayerBlock("EF_EN_AbsoluteLayerBlock_6codm9bd7e", true);
		GameObject inEffect = bsManager.SearchAndInstantiate("EF_EN_AbsoluteLayerBlock_3D_Enemy_In");
		SetEffectTransformForAbsoluteLayerBlock(inEffect);
		Utils.AttachNotifyObject(inEffect, bsManager.gameObject, false);

		// ループエフェクト再生.
		m_effectAbsoluteLayerBlock = CreateLoopEffectForAbsoluteLayerBlock(bsManager);

		// 9割カット用のテキストを表示する.
		if (m_effectAbsoluteLayerBlock && m_effectAbsoluteLayerBlockText == null)
		{
			// An earlier delay coroutine still reads m_effectAbsoluteLayerBlock when it wakes, so
			// it would show the new, hidden loop ahead of its own delay. That is why it is stopped
			// first.
			if (m_absoluteLayerBlockCoroutine != null)
			{
				StopCoroutine(m_absoluteLayerBlockCoroutine);
				m_absoluteLayerBlockCoroutine = null;
			}

			// コルーチン内で再生して良いかの判定をOnでやっているから、今回はそちらに合わせる.
			m_absoluteLayerBlockCoroutine = 
				StartCoroutine(_DisplayLoopEffectForAbsoluteLayerBlock(2.4f));

			// 基本的には即消えさせるんで放置、で良いんだが一応ループを事前に止める.
			m_effectAbsoluteLayerBlock.SetActive(false);

			// 9割カット用テキスト表示.
			UnityEngine.Object cutText = Resources.Load("Prefabs/Battle/AbsoluteLayerBlockText");
			// The text prefab comes from Resources, is attached by Initialize to the loop's
			// transform, and starts fully transparent.
			m_effectAbsoluteLayerBlockText = UnityEngine.Object.Instantiate(cutText) as GameObject;
			var script = m_effectAbsoluteLayerBlockText.GetComponent<EnemyAbsoluteLayerBlockText>();
			script.Initialize(m_effectAbsoluteLayerBlock.transform);
			script.SetAlpha(0);
		}
	}

	/// <summary>
	/// Returns null when the manager is missing or the prefab is not found. Positioning and
	/// attaching happen only for a real instance.
	/// </summary>
	private GameObject CreateLoopEffectForAbsoluteLayerBlock(BattleSkillManager bsManager)
	{
		if (bsManager == null)
		{
			return null;
		}

		GameObject retIns = bsManager.SearchAndInstantiate("EF_EN_AbsoluteLayerBlock_3D_Enemy_Loop");
		if (retIns != null)
		{
			SetEffectTransformForAbsoluteLayerBlock(retIns);
			Utils.AttachNotifyObject(retIns, bsManager.gameObject, false);
		}

		return retIns;
	}

	/// <summary>
	/// The field is read after the delay, so a loop deleted in the meantime (field nulled) is not
	/// reactivated.
	/// </summary>
	private IEnumerator _DisplayLoopEffectForAbsoluteLayerBlock(float delay)
	{
		// 待ち時間.
		yield return new WaitForSeconds(delay);

		// 待ち時間終了. ループエフェクトを再度表示して終了.
		if (m_effectAbsoluteLayerBlock != null)
		{
			m_effectAbsoluteLayerBlock.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike the barrier release, this has no all-enemy branch. It removes the buff and resets
	/// both value fields along with the estimate.
	/// </summary>
	private void SetReleaseEffectForAbsoluteLayerBlock()
	{
		SetESBundleResourceListForAbsoluteLayerBlock("EF_EN_AbsoluteLayerBlock_6codm9bd7e", false);
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		string assetName = "EF_EN_AbsoluteLayerBlock_3D_Enemy_Out";
		GameObject outEffect = bsManager.SearchAndInstantiate(assetName);
		SetEffectTransformForAbsoluteLayerBlock(outEffect);
		Utils.AttachNotifyObject(outEffect, bsManager.gameObject, false);

		//ループエフェクト/テキスト破棄
		DeleteAbsoluteLayerBlockLoopEffect();
		DeleteAbsoluteLayerBlockText();

		//バフを削除
		DestroyBuff(BuffType.AbsoluteLayerBlock);

		//端数ダメージを初期化
		AbsoluteLayerBlockValue = 0;
		PreAbsoluteLayerBlockValue = 0;

		if (param != null)
		{
			//絶対防御壁の推定値をリセット
			param.estimateAbsoluteLayerBlockValue = 0;
		}
	}

	/// <summary>
	/// destroyTime lets the loop linger, but the field is nulled immediately, so
	/// HasAbsoluteLayerBlockLoopEffect reports false right away.
	/// </summary>
	public void DeleteAbsoluteLayerBlockLoopEffect(float destroyTime = 0)
	{
		if (m_effectAbsoluteLayerBlock)
		{
			GameObject.Destroy(m_effectAbsoluteLayerBlock, destroyTime);
			m_effectAbsoluteLayerBlock = null;
		}
	}

	public void DeleteAbsoluteLayerBlockText()
	{
		if (m_effectAbsoluteLayerBlockText)
		{
			GameObject.Destroy(m_effectAbsoluteLayerBlockText);
			m_effectAbsoluteLayerBlockText = null;
		}
	}

	private bool HasAbsoluteLayerBlockLoopEffect()
	{
		// True while either the loop or the cut text is still alive.
		return m_effectAbsoluteLayerBlock || m_effectAbsoluteLayerBlockText;
	}

	/// <summary>絶対防御壁 バリアダメージの推測値補正.</summary>
	private int EstimateAbsoluteLayerBlockDamage(int damage, bool isAbsoluteDefence, bool isSimulate)
	{
		// With no param, the damage passes through unchanged.
		if (param == null)
		{
			return damage;
		}
		// This estimate counts hits, not damage: each positive hit is blocked fully and, unless
		// simulating, uses up one. For example, estimate 2 blocks the next two hits (returning 0),
		// and the third returns damage, or 1 under absolute defence. A hit of zero or less uses
		// nothing up.
		if (0 < damage && param.estimateAbsoluteLayerBlockValue > 0)
		{
			if (!isSimulate)
			{
				param.estimateAbsoluteLayerBlockValue--;
			}
			return 0;
		}
		else if (isAbsoluteDefence)
		{
			return 1;
		}

		return damage;
	}

	/// <summary>"EF_"からスタートするバンドルプレハブ名からリソース名リストを作成</summary>
	public void SetESBundleResourceListForAbsoluteLayerBlock(string assetName, bool isNeedClear = false)
	{
		// When the manager already holds this bundle object, it is released and the list rebuilt,
		// and isNeedClear is ignored. Otherwise the list is cleared first only if requested. Setup
		// passes true; release passes false.
		BattleSkillManager m_skillMng = EL_Singleton<BattleSkillManager>.GetInstance();

		if (m_skillMng.HasBundleEffectObject(assetName))
		{ // 1つのエフェクトであれば解放してからリソースリスト作成
			m_skillMng.ReleaseEnemySkillBundleObject(assetName);
			m_skillMng.MakeESBundleResourceList(assetName);
		}
		else
		{ // 複数のエフェクトを呼ぶ場合には、必要なのであればリストクリア処理してからリソースリスト作成
			if (isNeedClear)
			{
				m_skillMng.ClearBundleResourceList();
			}
			m_skillMng.MakeESBundleResourceList(assetName);
		}
	}
	#endregion
	#endregion

	#region - 属性吸収 -
	/// <summary>
	/// The damage attribute index is converted to a bit and ANDed with the buff's attribute mask.
	/// Without an AttrAbsorption buff this always returns false.
	/// </summary>
	private bool HasAttrAbsorbBuff(int damageAttr)
	{
		var b = GetBuff(BuffType.AttrAbsorption);
		if (b != null && (b.attr & Utils.ConvertAttrIndexToBit(damageAttr)) != 0)
		{
			return true;
		}
		return false;
	}
	#endregion



	/// <summary>
	/// 次の自分の行動を返す
	/// 行動なしのとき null も返りうる
	/// </summary>
	public List<EnemyAction> GetNextEnemyActionList()
	{
		// A forced ChargeUp attack takes priority. If it is not enabled, or it yields null
		// (counter mode, defender, or single 3D battle), the AI supplies the list without
		// advancing its action count. Returns null when there is also no ai.
		List<EnemyAction> actions = null;

		//必ず攻撃バフ発動時
		if (IsEnableChargeUp())
		{
			actions = GetNextChargeUpActionList();
		}

		//行動が決まっていなければAIから次のアクションを取得する
		if (actions == null && ai != null)
		{
			actions = ai.CreateActionListWithoutIncrementActionCount();
		}

		return actions;
	}

	/// <summary>必ず攻撃バフが適用可能か</summary>
	private bool IsEnableChargeUp()
	{
		// Enabled only with a ChargeUp buff present, and never while EnemyManager reports a
		// multi-hit angry attack in progress.
		var buff = GetBuff(BuffType.ChargeUp);
		if (buff == null) return false;

		//多段攻撃中は適用されない
		if (EL_Singleton<EnemyManager>.I.IsImmediatelyAngryAttacking()) return false;

		return true;
	}

	/// <summary>必ず攻撃バフ発動時の行動を取得</summary>
	private List<EnemyAction> GetNextChargeUpActionList()
	{
		// Returning null here tells the caller to fall back to the AI.
		if (param.ai != null && param.ai.isCounterMode)
		{
			return null;
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			return null;
		}

		//行動シーケンスを消費しない
		EnemyAction_Attack chargeAttack = new EnemyAction_Attack(this);
		chargeAttack.isResume = false;
		List<EnemyAction> actions = new List<EnemyAction>();
		actions.Add(chargeAttack);
		return actions;
	}


	/// <summary>
	/// 次の自分の行動を返す
	/// </summary>
	public string GetNextAttack()
	{
		// Builds the next-action text shown to the player. It repeats the ChargeUp rule inline
		// with one difference: in a defender or single 3D battle it asks the AI, unless ai is
		// null, in which case the forced attack is still shown.
		StringBuilder sb = new StringBuilder();

		List<EnemyAction> actions = null;

		//必ず攻撃バフが確定している
		bool isEnableChargeUp = false;
		var chargeUpBuff = GetBuff(BuffType.ChargeUp);
		if (chargeUpBuff != null)
		{
			isEnableChargeUp = true;

			//多段攻撃中なら除外
			if (EL_Singleton<EnemyManager>.I.IsImmediatelyAngryAttacking())
			{
				isEnableChargeUp = false;
			}
		}

		if (isEnableChargeUp && (param.ai == null || (param.ai != null && !param.ai.isCounterMode)))
		{
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			if ((!gm.IsDefender() && !gm.IsSingle3dBattle()) || ai == null)
			{
				//行動シーケンスを消費しない
				EnemyAction_Attack chargeAttack = new EnemyAction_Attack(this);
				chargeAttack.isResume = false;
				actions = new List<EnemyAction>();
				actions.Add(chargeAttack);
			}
			else
			{
				actions = ai.CreateActionListWithoutIncrementActionCount();
			}
		}
		else
		{
			if (ai != null)
			{
				actions = ai.CreateActionListWithoutIncrementActionCount();
			}
		}

		// Anything above one action uses the bracketed multi-step format.
		bool isMulti = (actions != null && actions.Count > 1);


		// 次の行動を隠すスキルの場合はメッセージを差し替える
		NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
		// Text precedence is the hidden-action dummy text, then the IsForceNormalAttack flag, then
		// the multi-step list, then the single action.
		if(npcManager != null && npcManager.IsHideNextAction())
		{
			sb.Append(GameString.GetString("UNKNOWN_AWAKE_SKILL_DUMMY_TEXT"));
		}
		else if (IsForceNormalAttack)
		{
			sb.Append(GameString.GetString("ENEMY_SKILL_NormalAttack"));
		}
		else if (isMulti)
		{
			//連続攻撃は複数種類の可能性があるので別で処理
			//(連続攻撃型のスキルは(...|...)という表記ルールが入っている)

			//まず連続攻撃数を案内する
			int steps = actions.Count;
			string multiAction = GameString.GetString("ENEMY_MULTI_ACTION");
			// With 3 actions, for example, the multi-action text is formatted with 3 and followed
			// by the opening bracket string. The three entries are joined by the comma string and
			// closed with the end bracket.
			sb.Append(string.Format(multiAction, steps));
			sb.Append(GameString.GetString("ENEMY_DETIAL_NEXT_ACTION_MULTI_BRACKETS_START"));

			for (int i = 0; i < steps; i++)
			{
				EnemyAction action = actions[i];

				if (action is EnemyAction_Skill)
				{
					EnemyAction_Skill skillAction = action as EnemyAction_Skill;
					EnemySkillData skillData = skillAction.skillData;
					// A step's own skillData is preferred. param.skill is used only when that is
					// null and skillNo is in range; if neither gives data, the step adds no text
					// but still gets a separator.
					if (skillData == null
						&& param.skill != null
						&& 0 <= skillAction.skillNo && skillAction.skillNo < param.skill.Count)
					{
						skillData = param.skill[skillAction.skillNo];
					}
					if (skillData != null)
					{
						EnemySkillData.Type type = (EnemySkillData.Type)skillData.type;
						// For Hatred, param1 > 0 adds the remove-buff text and param2 or param3 >
						// 0 adds the status-down text, so both, one or neither may appear. Other
						// types use the key "ENEMY_SKILL_" plus the enum name.
						if (type == EnemySkillData.Type.Hatred)
						{
							//ヘイトは除去もデバフ解除もステータス下降も行うため特別処置
							if (0 < skillData.param1)
							{
								sb.Append(GameString.GetString("ENEMY_SKILL_HATRED_REMOVE_BUFF"));
							}
							if (0 < skillData.param2 || 0 < skillData.param3)
							{
								sb.Append(GameString.GetString("ENEMY_SKILL_HATRED_STATUS_DOWN"));
							}
						}
						else
						{
							sb.Append(GameString.GetString("ENEMY_SKILL_" + type.ToString()));
						}
					}
				}
				else
				{
					sb.Append(GameString.GetString("ENEMY_SKILL_NormalAttack"));
				}

				//次がある場合は区切り文字を入れる
				if (i != steps - 1)
				{
					sb.Append(GameString.GetString("ENEMY_DETIAL_NEXT_ACTION_MULTI_COMMA"));
				}
			}
			sb.Append(GameString.GetString("ENEMY_DETIAL_NEXT_ACTION_MULTI_BRACKETS_END"));
		}
		else
		{
			// A null list is shown as a normal attack. For a single skill, only param.skill by
			// skillNo is used; a skillNo of -1 or out of range appends nothing.
			if (actions == null)
			{
				sb.Append(GameString.GetString("ENEMY_SKILL_NormalAttack"));
			}
			else
			{
				EnemyAction action = actions[0];
				if (action is EnemyAction_Skill)
				{
					int skillNo = ((action as EnemyAction_Skill)).skillNo;
					if (skillNo != -1 && param.skill != null && param.skill.Count > skillNo)
					{
						EnemySkillData skillData = param.skill[skillNo];
						EnemySkillData.Type type = (EnemySkillData.Type)skillData.type;
						if (type == EnemySkillData.Type.Hatred)
						{
							//ヘイトは除去もデバフ解除もステータス下降も行うため特別処置
							if (0 < skillData.param1)
							{
								sb.Append(GameString.GetString("ENEMY_SKILL_HATRED_REMOVE_BUFF"));
							}
							if (0 < skillData.param2 || 0 < skillData.param3)
							{
								sb.Append(GameString.GetString("ENEMY_SKILL_HATRED_STATUS_DOWN"));
							}
						}
						else
						{
							sb.Append(GameString.GetString("ENEMY_SKILL_" + type.ToString()));
						}
					}
				}
				else
				{
					sb.Append(GameString.GetString("ENEMY_SKILL_NormalAttack"));
				}
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Destroys any existing loop, then registers this enemy with EnemyManager right away while the
	/// visuals follow on timers.
	/// </summary>
	void SetProvocationEffect()
	{
		if (m_loopProvocationEffect)
		{
			GameObject.Destroy(m_loopProvocationEffect);
			m_loopProvocationEffect = null;
		}

		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		em.SetESBundleResourceListForLoopEffect("EF_Provocation_fnbfq6q9", true);

		// Invoke resolves methods by name, so renaming these targets breaks them with no compile
		// error. The In effect and the target lines start after DEFAULT_CAMSHAKE_RANGE seconds,
		// and the loop after 0.7 seconds.
		Invoke("InstantiateProvocationInEffect", DEFAULT_CAMSHAKE_RANGE);
		Invoke("InstantiateProvocationLoopEffect", 0.7f);
		em.SetProvocationEnemy(this);

		Invoke("InvokeCreateProvocationTargetLines", DEFAULT_CAMSHAKE_RANGE);
	}

	void InstantiateProvocationInEffect()
	{
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		// The effect is parented to this enemy through SetEffectTransform and is not stored, so
		// only the loop is tracked.
		GameObject provocationIn = bsManager.SearchAndInstantiate("In");
		SetEffectTransform(provocationIn);
		Utils.AttachNotifyObject(provocationIn, bsManager.gameObject, false);
	}

	void InstantiateProvocationLoopEffect()
	{
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		// Kept in a field so ReleaseProvocationEffect, or the next SetProvocationEffect, can
		// destroy it.
		m_loopProvocationEffect = bsManager.SearchAndInstantiate("Loop");
		SetEffectTransform(m_loopProvocationEffect);
		Utils.AttachNotifyObject(m_loopProvocationEffect, bsManager.gameObject, false);
	}
	/// <summary>
	/// ターゲットサークルの表示位置を調整する
	/// </summary>
	void ChangeDisplayTargetPosition(Transform trans)
	{
		// The circle is reparented, then placed by projecting the enemy's world position to the
		// screen with the battle camera and back to world space with the UI camera. z is fixed at
		// -200, so the circle sits over the enemy in the UI.
		targetEffect.transform.parent = trans;
		Vector3 enemyScreenPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(trans.position);
		Vector3 targetCircleWorldPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(enemyScreenPos);
		targetEffect.transform.position = new Vector3(targetCircleWorldPos.x, targetCircleWorldPos.y, -200f);
	}

	/// <summary>
	/// プロバイド効果のターゲットラインを生成する
	/// </summary>
	void InvokeCreateProvocationTargetLines()
	{
		EL_Singleton<DeckManager>.GetInstance().CreateProvocationTargetLines();
	}

	/// <summary>
	/// プロバイド効果のターゲット対象を消す
	/// </summary>
	void ReleaseProvocationEffect()
	{
		// Plays the Out effect, destroys the loop, clears the provocation enemy, and removes the
		// target lines when a DeckManager exists.
		InstantiateAssetEffect("EF_Provocation_fnbfq6q9", "Out");
		UnityEngine.Object.Destroy(m_loopProvocationEffect);
		m_loopProvocationEffect = null;

		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		em.SetProvocationEnemy(null);
		DeckManager deckMng = EL_Singleton<DeckManager>.GetInstance();
		if (deckMng != null)
		{
			deckMng.DestroyProvocationTargetLines();
		}
	}

	/// <summary>
	/// エフェクトが存在するかを調べる
	/// </summary>
	bool IsExistEffect(GameObject effectObj)
	{
		return (effectObj != null);
	}

	/// <summary>
	/// assetの取得
	/// </summary>
	void InstantiateAssetEffect(string _assetRootName, string _assetName)
	{
		// The resource list is added to without clearing, then the short asset name is
		// instantiated and placed on this enemy.
		EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect(_assetRootName, false);
		string assetName = _assetName;
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		GameObject assetObj = bsManager.SearchAndInstantiate(assetName);
		SetEffectTransform(assetObj);
		Utils.AttachNotifyObject(assetObj, bsManager.gameObject, false);
	}

	/// <summary>
	/// A null effect is ignored. Otherwise the effect becomes a child of this enemy with matching
	/// rotation, a small negative z offset and unit scale.
	/// </summary>
	public void SetEffectTransform(GameObject effect)
	{
		if (effect == null)
		{
			return;
		}
		effect.transform.parent = transform;
		effect.transform.rotation = this.transform.rotation;
		effect.transform.localPosition = new Vector3(0, 0, -0.1f);	// 映像があるので若干前に出しておく.
		effect.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// カード攻撃演出
	/// </summary>
	public void CreateGambleCriticalAttackEffect(Damage damage)
	{
		// A miss is placed at the world missAttackPos without a parent. A hit is parented to this
		// enemy at the same small offset. Both get their local rotation reset.
		string effectType = damage.isMissAttack ? "Miss" : "Hit";
		cardAttackEffect = InstantiateGambleCriticalAttackEffect(damage.card, effectType);
		if (cardAttackEffect != null)
		{
			if (damage.isMissAttack)
			{
				cardAttackEffect.transform.position = damage.missAttackPos;
			}
			else
			{
				cardAttackEffect.transform.parent = transform;
				cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);	// 映像があるので若干前に出しておく.
			}
			cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}

	/// <summary>
	/// 会心攻撃演出のインスタンス化
	/// </summary>
	public GameObject InstantiateGambleCriticalAttackEffect(Card damageCard, string effectType)
	{
		// カード攻撃演出に必要なリソースをセットアップ
		BattleSkillManager bsManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (bsManager == null)
		{
			return null;
		}
		// The card builds the effect resource list before the "Hit" or "Miss" lookup. Returns null
		// when the manager or the prefab is missing. damageCard must not be null.
		damageCard.MakeGambleCriticalEffectResourceList();

		GameObject cardAttackEffect = bsManager.SearchAndInstantiate(effectType);
		if (cardAttackEffect != null)
		{
			Utils.AttachNotifyObject(cardAttackEffect, bsManager.gameObject, false);
		}

		return cardAttackEffect;
	}

	/// <summary>
	/// 【撤退】カウントダウン表示期間を経て撤退したか
	/// </summary>
	/// <returns>true:撤退済み</returns>
	public bool IsEscaped()
	{
		// Escaped means param exists, HP is 0 or less, and isEscaped is set. An enemy with HP left
		// is never reported escaped, even with the flag on.
		if (param == null)
		{	// 敵データがNull ⇒ 逃走はしていない.
			return false;
		}

		if (param.currentHp > 0)
		{	// HPがゼロより大きい ⇒ 逃走はしていない.
			return false;
		}

		// 撤退フラグがオン ⇒ 逃走している : オフ ⇒ 逃走していない.
		return param.isEscaped;
	}

	/// <summary>撤退実行</summary>
	public void ExecuteEscape(Action onEnd, bool isCallFromSkill = true)
	{
		// Returns immediately; onEnd runs at the end of the coroutine.
		StartCoroutine(_ExecuteEscape(onEnd, isCallFromSkill));
	}

	/// <summary>撤退実行のメソッド</summary>
	private IEnumerator _ExecuteEscape(Action onEnd, bool isCallFromSkill)
	{
		//スキルからコールされた場合はステートの設定をスキップする.
		//スキル処理の外からコールされた場合は本来のステートをセットする.
		if(!isCallFromSkill){
			// When called from outside a skill, the state is forced to Skill and later set to
			// Idle, not back to whatever it was before.
			SetState(State.Skill);
		}

		// 撤退の事前設定
		param.isEscaped = true;
		// The flag and zero HP are set before any waiting, so IsEscaped is true for the whole
		// sequence.
		param.currentHp = 0;
		SetHpBGActive(false);
		SetActiveDeadRecoverBuffIcon(false);
		Utils.SafeDestroy(ref m_effectLoopHpUp);
		Utils.SafeDestroy(ref m_effectLoopAtkUp);

		// 緑色のエナジードレインは解除
		int enemyIndex = EL_Singleton<EnemyManager>.I.FindEnemyIndex(this);
		List<Card> cardList = EL_Singleton<DeckManager>.I.GetCardListAll();
		for (int i = 0, imax = cardList.Count; i < imax; i++)
		{
			Card.Buff buff = cardList[i].GetBuff(Card.BuffType.SSSteal);
			if (buff != null && buff.enemyDeadRecoverIndex == enemyIndex)
			{
				buff.enemyDeadRecoverIndex = -1;
				buff.isEnemyDeadRecover = false;
			}
		}

		// The id goes to the escaped list, which is separate from the death list used by
		// ExecTimeBom.
		EL_Singleton<QuestManager>.GetInstance().escapedEnemyIdList.Add(param.id);

		// 文字演出開始
		string skillNameText = GameString.GetString("BATTLE_ENEMY_SKILL_ESCAPE_TITLE");
		// Starting the coroutine by string name ties it to the method name, and the escape waits
		// until the title effect finishes.
		yield return StartCoroutine("SkillInvokeEffect_str", skillNameText);

		// SE再生
		EL_Singleton < SoundManager >.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small);

		// 「カードがスライドして飛び立っていく」演出のために呼吸(文言出てくる時間)を挿入.
		yield return new WaitForSeconds(0.5f);

		// 敵カードを非表示にする
		SetActiveEnemyCard(false);

		// 属性変動があれば削除
		if (m_changeAttrIconTrans != null)
		{
			UnityEngine.Object.Destroy(m_changeAttrIconTrans.gameObject);
			m_changeAttrIconTrans = null;
		}

		// 撤退演出(スキルエフェクト)の生成
		BattleSkillManager battleSkillMng = EL_Singleton<BattleSkillManager>.GetInstance();
		// The clone card is destroyed after 1 second, the same length as the wait below, after
		// which DeckManager.OnEnemyDead runs, then onEnd, then the state is restored.
		battleSkillMng.CreateAssetEffect("EF_escape_o24qugao", "Act", this.gameObject, Vector3.zero);

		// 撤退用のカードを生成して演出する.
		GameObject cloneCardObj = battleSkillMng.SearchAndInstantiate("escape_card");
		if (cloneCardObj != null)
		{
			cloneCardObj.transform.parent = transform;
			Utils.InitTransform(cloneCardObj.transform);
			DisappearCardEffectAnimation(cloneCardObj);

			UnityEngine.Object.Destroy(cloneCardObj, 1.0f);
		}

		// 敵カードの削除・処理後を盛り込む
		yield return new WaitForSeconds(1.0f);

		EL_Singleton<DeckManager>.GetInstance().OnEnemyDead(this);

		if (onEnd != null)
		{
			onEnd();
		}

		//↑でSetState(State.Skill)にした場合は元に戻す.
		if (!isCallFromSkill)
		{
			SetState( State.Idle );
		}
	}


	/// <summary>敵カードを回転して透過テクスチャへ差し替えて操作。</summary>
	private void DisappearCardEffectAnimation(GameObject cloneCardObj)
	{
		//カードを回転.
		iTween.RotateTo(cloneCardObj, iTween.Hash(
			"y", -180,
			"islocal", true,
			"time", 1.0f
		));

		//MeshRenderer - レンダラの取得と透過テクスチャ差し替え処理.
		//アニメーションと同時に行わないとアニメーション終了時の処理が始まってから差し替わってしまう.
		MeshRenderer[] Mrs = cloneCardObj.GetComponents<MeshRenderer>();
		// The clone turns to a local y of -180 over 1 second. Reading .materials gives
		// per-renderer copies named with " (Instance)", which is how the card material is found
		// for the texture swap.
		foreach (MeshRenderer Mr in Mrs)
		{
			Material[] MeshMat = Mr.materials;
			if (MeshMat == null) continue;
			int Length = MeshMat.Length;
			for (var i = 0; i < Length; i++)
			{
				// The material gets param.middleTexture, and a 1-second alpha fade to 0 on _Color
				// is started.
				if (MeshMat[i].name == "escape_card (Instance)")
				{
					//MaterialのMainTextureを透過テクスチャへ差し替え.
					MeshMat[i].mainTexture = param.middleTexture;
				}

				//フェード処理.
				iTween.FadeTo(cloneCardObj, iTween.Hash(
					"a", 0f,
					"namedcolorvalue", "_Color",
					"time", 1.0f,
					"includechildren", false,
					"absoluteapply", true
				));
			}
		}
	}

	/// <summary>撤退カウントダウン演出期間の更新</summary>
	public void CountDownEscapeEffect(Buff buff, Action onEnd)
	{
		// Returns immediately; onEnd runs after the 1-second display.
		StartCoroutine(_CountDownEscapeEffect(buff, onEnd));
	}

	private IEnumerator _CountDownEscapeEffect(Buff buff, Action onEnd)
	{
		// Enemy基底オブジェクトなんで、X軸はMIN_XではなくZEROで計上.
		BattleSkillManager battleSkillMng = EL_Singleton<BattleSkillManager>.GetInstance();
		// The icon effect plays at BUFF_ICON_POS while the buff icon root is scaled to zero for 1
		// second, then restored to its original scale.
		battleSkillMng.CreateAssetEffect("EF_escape_o24qugao", "Icon", this.gameObject, BUFF_ICON_POS);

		// 撤退カウントダウンの数字表示処理.
		Vector3 originalScale = BuffIconRoot.transform.localScale;
		BuffIconRoot.transform.localScale = Vector3.zero;	// 一旦スケールゼロ化.

		// The shown turn is turn minus 1, clamped at 0: turn 3 shows "2", and turns 1 and 0 show
		// "0".
		int displayTurn = buff.turn - 1;
		if (displayTurn < 0)
		{
			displayTurn = 0;
		}
		CreateEscapeCountDownTurnFont(displayTurn);

		// 撤退カウントダウンの数値再生成後、テキスト適用して終了.
		if (buff.turnFontText != null)
		{
			// The buff's own turn text, if any, gets the same number, so it matches once the icons
			// reappear.
			buff.turnFontText.text = displayTurn.ToString();
			buff.turnFontText.Commit();
		}

		// 演出が終了したら、初期サイズ化して表示されるように.
		yield return new WaitForSeconds(1.0f);
		BuffIconRoot.transform.localScale = originalScale;

		// コールバックを挟んで終了.
		if (onEnd != null)
		{
			onEnd();
		}
	}

	/// <summary>撤退ターン経過後の初回呼び出しか</summary>
	private bool IsEscapeFirstUpdateTurn(Buff buff)
	{
		// True only for Escape buffs, and then only while m_isEscapeFirstUpdateTurn is set.
		if (buff.type != BuffType.Escape)
		{
			return false;
		}

		return m_isEscapeFirstUpdateTurn;
	}

	/// <summary>撤退ターン期間の数字 - LEフォントの流用 -</summary>
	private void CreateEscapeCountDownTurnFont(int displayTurn)
	{
		GameObject instance = null;

		// The number is a fixed-red sprite font parented to this enemy and destroyed after 1
		// second, matching the countdown's wait.
		instance = Instantiate(Resources.Load("Prefabs/Battle/Effect/IconTurnTextFont")) as GameObject;
		//親に渡して設定
		instance.transform.parent = this.transform;
		instance.transform.localScale = ESCAPE_COUNTDOWN_TURN_FONT_SCALE;

		var tf = instance.GetComponent<exSpriteFont>();
		tf.transform.localPosition = ESCAPE_COUNTDOWN_TURN_FONT_POS;
		tf.botColor = Color.red; // 赤固定.
		tf.text = displayTurn.ToString();
		tf.Commit();

		// 1秒後に破棄する.
		Destroy(instance, 1.0f);
	}

	/// <summary>敵キャラ種類に合わせたカードを返す.</summary>
	private GameObject GetTargetCard()
	{
		GameObject targetEnemyCard = null;
		// Rarity below 11 uses EnemyCard and exactly 11 uses LegendEnemyCard; any higher rarity
		// returns null.
		if (param.rarity < 11)
		{
			targetEnemyCard = EnemyCard;
		}
		else if (param.rarity == 11)
		{
			targetEnemyCard = LegendEnemyCard;
		}
		return targetEnemyCard;
	}

	// ダメージ計算を無効にする特殊バフを保持しているか.
	public bool IsAbsoluteDefense()
	{
		// True when either the AbsoluteDefense or the AbsoluteGoldDefense buff is present.
		if (GetBuff(BuffType.AbsoluteDefense) != null)
		{
			return true;
		}

		if (GetBuff(BuffType.AbsoluteGoldDefense) != null)
		{
			return true;
		}

		return false;
	}
}
