/*
 * Drives how an enemy reacts to hits: its damage-state timer, damage animation, barrier and block
 * hit or break effects, buff dispels, and the prefab, sound and camera shake for each incoming
 * attack. Each frame, UpdateDamage returns the enemy to Idle or death once the damage timer runs
 * out and no damage is queued. SetupDamageEffect builds a prefab path from the attack's effect
 * type, attribute and card, spawns the effect, then adjusts its parent, scale, rotation and
 * position for the battle mode. The barrier methods keep BarrierValue and AbsoluteLayerBlockValue
 * in step with param's estimate fields and remove the buff on break. GetDispelList is the shared
 * source for both checkDispel and SetDispel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Enemy : Character
{
    /// <summary>
    /// Runs every frame and subtracts the frame time from _counter. It acts only when the counter
    /// has run out and _damageList is empty, so queued hits keep the enemy in its damage state.
    /// </summary>
    protected virtual void UpdateDamage()
    {
        _counter -= Time.deltaTime;
        if (_counter <= 0 && _damageList.Count == 0)
        {
            GameManager gm = EL_Singleton<GameManager>.GetInstance();
            // A dead enemy only calls OnDie in modes other than defender, single 3D and coop 2P.
            // In those three modes it returns to Idle here instead.
            if (param.currentHp <= 0)
            {
                if (gm.IsDefender() || gm.IsSingle3dBattle())
                {
                    SetState(State.Idle);

                    // The enemy goes back to its idle animation with a 0.3 s crossfade. This is
                    // skipped while it is stunned or while the current animation does not allow a
                    // damage animation.
                    if (IsRaidEnemyStun() == false
                        && RaidEnemyCtrl.CanDamageAnimationByCurrentAnimationName())
                    {
                        RaidEnemyCtrl.CrossFade(RaidBaseCharacter.AnimationType.Idle, 0.3f);
                    }
                }
                else if (gm.IsCoop2P())
                {
                    SetState(State.Idle);
                }
                else
                {
                    OnDie();
                }
            }
            else if (gm.IsDefender() || gm.IsSingle3dBattle())
            {
                // While alive in the 3D raid modes, Idle is set only when the raid controller's
                // UpdateDamage returns true. On false the enemy stays in its current state and
                // this check runs again next frame.
                var busyFlag = RaidEnemyCtrl.UpdateDamage();
                if (busyFlag == true)
                {
                    SetState(State.Idle);
                }
            }
            else
            {
                SetState(State.Idle);
            }
        }
    }

	/// <summary>
	/// Plays the raid damage animation. It does nothing without a raid controller. It also does
	/// nothing while a damage or attack animation is playing, while the enemy is in an attack or
	/// raid-stun state, or while m_isStun is set, so hits never cut into these.
	/// </summary>
	public virtual void PlayDamageAnimation()
	{
		if (RaidEnemyCtrl == null)
		{
			return;
		}
		if (!RaidEnemyCtrl.IsPlaying (RaidBaseCharacter.AnimationType.Damage) && !RaidEnemyCtrl.IsPlaying (RaidBaseCharacter.AnimationType.Attack) && GetState() != State.Attack && GetState() != State.AttackAll && GetState() != State.RaidStunWait && GetState() != State.RaidStun && !m_isStun)
		{
            if (!RaidEnemyCtrl.CanDamageAnimationByCurrentAnimationName())
            {
                return;
            }

			// In a non-normal enemy state, a loopAnimation value of 0 or more keeps the damage
			// animation from replacing that state's animation.
			if (m_enemyStateCtrl != null && !m_enemyStateCtrl.IsStateNormal())
			{
				//ループアニメーションでない場合のみ再生する
				if (m_enemyStateCtrl.GetCurStateData().actData.loopAnimation < 0)
				{
					RaidEnemyCtrl.PlayAnimation (RaidBaseCharacter.AnimationType.Damage);
				}
			}
			else
			{
				RaidEnemyCtrl.PlayAnimation (RaidBaseCharacter.AnimationType.Damage);
			}
		}
	}

	/// <summary>
	/// Decides whether a raid enemy may move to nextState. Only State.Damaged can return true, and
	/// only when the enemy is not in Attack, AttackAll or Skill. Every other next state returns
	/// false.
	/// </summary>
	public bool RaidCheckMoveNextState(State nextState)
	{
		switch(nextState)
		{
		case State.Damaged:
			State curState = GetState();
			if(curState != State.Attack && curState != State.AttackAll && curState != State.Skill)
			{
				return true;
			}
			break;
		}
		return false;
	}

    /// <summary>
    /// The base enemy has parts ID 0, is not a parts object and has no buff root transform.
    /// Subclasses override these members.
    /// </summary>
    public virtual int PartsID
    {
        get { return 0; }
    }

    public virtual bool IsPartsObject
    {
        get { return false; }
    }

    public virtual Transform RaidBuffRoot
    {
        get { return null; }
    }

    /// <summary>
    /// Spawns the damage-block hit or break effect as a child of this enemy. It sits 0.7 units
    /// toward negative z, with x and y each jittered in [-0.25, 0.25]. For example, it may land at
    /// (0.1, -0.2, -0.7).
    /// </summary>
    protected void CreateDamageBlockEffect(bool isBreakedDamageBlock, int skillId)
    {
        Vector3 effectPos = Vector3.back * 0.7f;
        effectPos.x = UnityEngine.Random.Range(-0.25f, 0.25f);
        effectPos.y = UnityEngine.Random.Range(-0.25f, 0.25f);

        string path = "Prefabs/Battle/Effect/enemy/";

        // The prefab comes from two inputs: whether the skill is an EVA AT-field skill, and
        // whether the block broke. That gives four possible prefabs under the enemy effect folder.
        if (EnemySkillData.IsEvaATFieldSkill(skillId))
        {
            path += isBreakedDamageBlock == false ? "eff_ev_atfield_hit" : "eff_ev_atfield_broken";
        }
        else
        {
            path += isBreakedDamageBlock == false ? "eff_enemy_damage_block_receive" : "eff_enemy_damage_block_break";
        }

        GameObject effectObj = (GameObject)Instantiate(Resources.Load(path));
        effectObj.transform.parent = transform;
        effectObj.transform.localRotation = Quaternion.identity;
        effectObj.transform.localPosition = effectPos;

        // The small special-attack sound plays only on a hit that the block absorbs, not when the
        // block breaks.
        if (isBreakedDamageBlock == false)
        {
            SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
            sm.PlaySE(SoundManager.SE.Atk_F_Sp_Small);
        }
    }

	/// <summary>
	/// Shows the accumulate-damage-block reaction. Barriers flagged isAllBarrier are handed to
	/// EnemyManager. Otherwise this enemy spawns its own hit or break effects through
	/// BattleSkillManager's SearchAndInstantiate.
	/// </summary>
	protected void CreateAccumulateDamageBlockEffect(Buff buff, bool isBreakedDamageBlock, bool isHideHpGauge = false)
	{
        if (buff.isAllBarrier)
        {
            EL_Singleton<EnemyManager>.I.CreateAllAccumulateDamageBlockEffect(this, isBreakedDamageBlock, isHideHpGauge);
        }
        else
        {
            var bm = EL_Singleton<BattleSkillManager>.GetInstance();
            var basePrefabName = "EF_EN_DamageStore_3D_Enemy_Damage";
            var breakedBasePrefabName = "EF_EN_DamageStore_3D_Enemy_Break";
            var destroyBasePrefabName = "EF_EN_DamageStore_3D_Enemy_Out";
            // The break path runs only while the loop effect m_effectAccumulateDamageBlock exists.
            // When it is null, the method returns before any effect spawns or any state is reset.
            if (isBreakedDamageBlock)
            {
                if (m_effectAccumulateDamageBlock == null)
                {
                    return;
                }

                EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect("EF_EN_DamageStore_egn01tfv1c", false);
                GameObject breakEffect = bm.SearchAndInstantiate(breakedBasePrefabName);
                SetEffectTransformForAccumulateDamageBlock(breakEffect);
                Utils.AttachNotifyObject(breakEffect, bm.gameObject, false);

                GameObject destroyEffect = bm.SearchAndInstantiate(destroyBasePrefabName);
                SetEffectTransformForAccumulateDamageBlock(destroyEffect);
                Utils.AttachNotifyObject(destroyEffect, bm.gameObject, false);

                // Once both break effects are spawned, the loop effect is removed after a 0.1 s
                // delay. The buff is then destroyed, and BarrierValue and
                // param.estimateBarrierValue are both set to 0 so they stay in step.
                DeleteBarrierLoopEffect(0.1f);
                DestroyBuff(Enemy.BuffType.AccumulateDamageBlock);

                BarrierValue = 0;
                if (param != null)
                {
                    param.estimateBarrierValue = BarrierValue;
                }
            }
            else
            {
                EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect("EF_EN_DamageStore_egn01tfv1c", false);
                GameObject damageBlockEffectObj = bm.SearchAndInstantiate(basePrefabName);
                SetEffectTransformForAccumulateDamageBlock(damageBlockEffectObj);
                Utils.AttachNotifyObject(damageBlockEffectObj, bm.gameObject, false);

                // On a hit that does not break the barrier, the gauge shows the barrier's
                // remaining share from GetBarrierGageHpRate. The gauge refresh and the sound are
                // skipped when there is no gauge or when isHideHpGauge is true.
                if (m_effectBarrierHpGauge != null)
                {
                    EnemyBarrierHpGauge barrierHpGauge = m_effectBarrierHpGauge.GetComponent<EnemyBarrierHpGauge>();
                    if (isHideHpGauge == false)
                    {
                        float rate = GetBarrierGageHpRate();
                        barrierHpGauge.SetGageRate(rate);
                        barrierHpGauge.SetAlpha();

                        SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                        sm.PlaySE(SoundManager.SE.Atk_F_Sp_Small);
                    }
                }
            }
        }
	}

	/// <summary>
	/// Parents an accumulate-block effect to this enemy with no local rotation, 0.7 units toward
	/// negative z. A destroyed or null effect is ignored.
	/// </summary>
	public void SetEffectTransformForAccumulateDamageBlock(UnityEngine.GameObject effect)
	{
		if(!effect)
		{
			return;
		}

        Vector3 effectPos = Vector3.back * 0.7f;
        effect.transform.parent = transform;
        effect.transform.localRotation = Quaternion.identity;
        effect.transform.localPosition = effectPos;
	}

	/// <summary>
	/// Returns BarrierValue divided by the buff's value5 as the gauge fill. For example, 300 / 1000
	/// gives 0.3. It returns 0 when there is no accumulate-damage-block buff, and a negative result
	/// is raised to 0.
	/// </summary>
	public float GetBarrierGageHpRate()
	{
		Buff buff = GetBuff (Enemy.BuffType.AccumulateDamageBlock);
		if(buff == null)
		{
			return 0f;
		}

		float rate = 0;
		rate = ((float)(BarrierValue)) / ((float)buff.value5);
		if(rate < 0)
		{
			rate = 0f;
		}
		return rate;
	}

	/// <summary>
	/// Shows the absolute-layer-block reaction through BattleSkillManager. Breaking needs an
	/// existing loop effect, spawns the break and out effects, and clears the buff and both the
	/// current and previous block values.
	/// </summary>
	protected void CreateAbsoluteLayerBlockEffect(bool isBreakedDamageBlock)
	{
        var bm = EL_Singleton<BattleSkillManager>.GetInstance();
        var breakedBasePrefabName = "EF_EN_AbsoluteLayerBlock_3D_Enemy_Break";
        var destroyBasePrefabName = "EF_EN_AbsoluteLayerBlock_3D_Enemy_Out";
        var hitBasePrefabName = "EF_EN_AbsoluteLayerBlock_3D_Enemy_ReAct";
        if (isBreakedDamageBlock)
        {
            if (m_effectAbsoluteLayerBlock == null)
            {
                return;
            }
            
            SetESBundleResourceListForAbsoluteLayerBlock("EF_EN_AbsoluteLayerBlock_6codm9bd7e", false);
            GameObject breakEffect = bm.SearchAndInstantiate(breakedBasePrefabName);
            SetEffectTransformForAbsoluteLayerBlock(breakEffect);
            Utils.AttachNotifyObject(breakEffect, bm.gameObject, false);

            GameObject destroyEffect = bm.SearchAndInstantiate(destroyBasePrefabName);
            SetEffectTransformForAbsoluteLayerBlock(destroyEffect);
            Utils.AttachNotifyObject(destroyEffect, bm.gameObject, false);

            DeleteAbsoluteLayerBlockLoopEffect(0.1f);
            DeleteAbsoluteLayerBlockText();
            DestroyBuff(Enemy.BuffType.AbsoluteLayerBlock);

            // Both values and param.estimateAbsoluteLayerBlockValue are set to 0 so that a later
            // read does not see the old layer count.
            AbsoluteLayerBlockValue = 0;
            PreAbsoluteLayerBlockValue = 0;
            if (param != null)
            {
                param.estimateAbsoluteLayerBlockValue = AbsoluteLayerBlockValue;
            }
        }
        else
        {
            SetESBundleResourceListForAbsoluteLayerBlock("EF_EN_AbsoluteLayerBlock_6codm9bd7e", false);
            GameObject damageBlockEffectObj = bm.SearchAndInstantiate(breakedBasePrefabName);
            SetEffectTransformForAbsoluteLayerBlock(damageBlockEffectObj);
            Utils.AttachNotifyObject(damageBlockEffectObj, bm.gameObject, false);

            // The ReAct prefab is spawned on each hit the block absorbs.
            GameObject hitEffect = bm.SearchAndInstantiate(hitBasePrefabName);
            SetEffectTransformForAbsoluteLayerBlock(hitEffect);
            Utils.AttachNotifyObject(hitEffect, bm.gameObject, false);

            if (m_effectAbsoluteLayerBlock != null)
            {
                // Any running display coroutine is stopped before a new one starts, so only one is
                // pending at a time. The loop effect is deactivated right after the new coroutine
                // starts.
                if (m_absoluteLayerBlockCoroutine != null)
                {
                    StopCoroutine(m_absoluteLayerBlockCoroutine);
                    m_absoluteLayerBlockCoroutine = null;
                }
                m_absoluteLayerBlockCoroutine = StartCoroutine(_DisplayLoopEffectForAbsoluteLayerBlock(0.4f));
                m_effectAbsoluteLayerBlock.SetActive(false);
            }

            // The text shows the current AbsoluteLayerBlockValue and plays its fade animation. The
            // sound plays only when this text object exists.
            if (m_effectAbsoluteLayerBlockText != null)
            {
                EnemyAbsoluteLayerBlockText ablockText = m_effectAbsoluteLayerBlockText.GetComponent<EnemyAbsoluteLayerBlockText>();
                ablockText.SetNum(AbsoluteLayerBlockValue);
                ablockText.SetFadeAnim();

                SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                sm.PlaySE(SoundManager.SE.Atk_F_Sp_Small);
            }
        }
	}

	/// <summary>
	/// Parents an absolute-layer-block effect to this enemy at z -0.1 with unit scale. Copying this
	/// enemy's world rotation leaves the child at identity local rotation. A null effect is
	/// ignored.
	/// </summary>
	public void SetEffectTransformForAbsoluteLayerBlock(UnityEngine.GameObject effect)
	{
        if (!effect)
		{
			return;
		}

        effect.transform.parent = transform;
        effect.transform.localPosition = new Vector3(0, 0, -0.1f);
        effect.transform.localScale = Vector3.one;
		effect.transform.rotation = this.transform.rotation;
	}

    /// <summary>
    /// Resets the card's local position to zero, putting it back at its parent's origin once a
    /// damage shake ends.
    /// </summary>
    protected virtual void OnCompleteDamageShake()
    {
        EnemyCard.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Builds the list of buff types to remove. A type is added only when this enemy currently has
    /// that buff and its bit is set in dispelStatusBitFlag. For example, flag 17 (1 + 16) with
    /// Guard and DamageBlock active gives [Guard, DamageBlock]. Flag 0 gives an empty list.
    /// </summary>
    public List<Enemy.BuffType> GetDispelList(int dispelStatusBitFlag)
    {
        List<Enemy.BuffType> dispelList = new List<Enemy.BuffType>();

        // ガード状態を解除
        if (GetBuff(Enemy.BuffType.Guard) != null &&
            (dispelStatusBitFlag & 1) != 0)
        {
            dispelList.Add(Enemy.BuffType.Guard);
        }

        // 攻撃反撃を解除
        if (GetBuff(Enemy.BuffType.AttackCounter) != null &&
            (dispelStatusBitFlag & 2) != 0)
        {
            dispelList.Add(Enemy.BuffType.AttackCounter);
        }

        // 攻撃反撃[複数回]を解除
        if (GetBuff(Enemy.BuffType.AttackCounterMulti) != null &&
            (dispelStatusBitFlag & 256) != 0)
        {
            dispelList.Add(Enemy.BuffType.AttackCounterMulti);
        }

        // 魔法反撃を解除
        if (GetBuff(Enemy.BuffType.SkillCounter) != null &&
            (dispelStatusBitFlag & 4) != 0)
        {
            dispelList.Add(Enemy.BuffType.SkillCounter);
        }

        // チャージアップを解除
        if (GetBuff(Enemy.BuffType.ChargeUp) != null &&
            (dispelStatusBitFlag & 8) != 0)
        {
            dispelList.Add(Enemy.BuffType.ChargeUp);
        }

        // ダメージブロックを解除
        if (GetBuff(Enemy.BuffType.DamageBlock) != null &&
            (dispelStatusBitFlag & 16) != 0)
        {
            dispelList.Add(Enemy.BuffType.DamageBlock);
        }

        // AI向け攻撃反撃を解除
        if (GetBuff(Enemy.BuffType.AttackCounterToAi) != null &&
            (dispelStatusBitFlag & 32) != 0)
        {
            dispelList.Add(Enemy.BuffType.AttackCounterToAi);
        }

        // AI向け魔法反撃を解除
        if (GetBuff(Enemy.BuffType.SkillCounterToAi) != null &&
            (dispelStatusBitFlag & 64) != 0)
        {
            dispelList.Add(Enemy.BuffType.SkillCounterToAi);
        }

        // 絶対防御を解除
        if (GetBuff(Enemy.BuffType.AbsoluteDefense) != null &&
            (dispelStatusBitFlag & 128) != 0)
        {
            dispelList.Add(Enemy.BuffType.AbsoluteDefense);
        }

        // 絶対必中状態を解除
        if (GetBuff(Enemy.BuffType.PowerUp) != null &&
            (dispelStatusBitFlag & 1024) != 0)
        {
            dispelList.Add(Enemy.BuffType.PowerUp);
        }

        // 属性奪取を解除
        if (GetBuff(Enemy.BuffType.AttrAbsorption) != null &&
            (dispelStatusBitFlag & 2048) != 0)
        {
            dispelList.Add(Enemy.BuffType.AttrAbsorption);
        }

        // 累積ダメージブロックを解除
        if (GetBuff(Enemy.BuffType.AccumulateDamageBlock) != null &&
            (dispelStatusBitFlag & 4096) != 0)
        {
            dispelList.Add(Enemy.BuffType.AccumulateDamageBlock);
        }

        // 絶対魔防陣を解除
        if (GetBuff(Enemy.BuffType.AbsoluteLayerBlock) != null &&
            (dispelStatusBitFlag & 8192) != 0)
        {
            dispelList.Add(Enemy.BuffType.AbsoluteLayerBlock);
        }

        // 挑発を解除
        if (GetBuff(Enemy.BuffType.Provocation) != null &&
            (dispelStatusBitFlag & 16384) != 0)
        {
            dispelList.Add(Enemy.BuffType.Provocation);
        }

        // 金色の絶対防御を解除
        if (GetBuff(Enemy.BuffType.AbsoluteGoldDefense) != null &&
            (dispelStatusBitFlag & 32768) != 0)
        {
            dispelList.Add(Enemy.BuffType.AbsoluteGoldDefense);
        }
        
        // 逃走を解除
        if (GetBuff(Enemy.BuffType.Escape) != null &&
            (dispelStatusBitFlag & 65536) != 0)
        {
            dispelList.Add(Enemy.BuffType.Escape);
        }

        // 属性増加ガードを解除
        if (GetBuff(Enemy.BuffType.AttrIncreaseGuard) != null &&
            (dispelStatusBitFlag & 131072) != 0)
        {
            dispelList.Add(Enemy.BuffType.AttrIncreaseGuard);
        }
        // The list follows the order of the checks above, not the order of the bit values, so
        // AttackCounterMulti (256) comes before SkillCounter (4).
        return dispelList;
    }

    /// <summary>
    /// Returns true when GetDispelList finds at least one buff to remove. It only queries the list
    /// and does not call DestroyBuff.
    /// </summary>
    public override bool checkDispel(int dispelStatusBitFlag)
    {
        List<Enemy.BuffType> dispelList = GetDispelList(dispelStatusBitFlag);
        return dispelList.Count() != 0;
    }

    /// <summary>
    /// Removes every buff that the flag selects and that this enemy has. It returns true when at
    /// least one was removed and false when the list is empty.
    /// </summary>
    public bool SetDispel(int dispelStatusBitFlag)
    {
        bool ret = false;
        List<Enemy.BuffType> dispelList = GetDispelList(dispelStatusBitFlag);
        if (dispelList.Count() <= 0)
        {
            return ret;
        }

        if (dispelList.Contains(Enemy.BuffType.PowerUp))
        {
            // 攻撃に必中効果がなくなったので、スキルレベルを元に戻しておく
            DestroyBuffs(Enemy.BuffType.PowerUp);
            // PowerUp is handled first. DestroyBuffs clears every PowerUp entry and
            // UpdatePowerUpSkill(0) runs before the general loop, which calls DestroyBuff on
            // PowerUp again.
            UpdatePowerUpSkill(0);
        }

        //フラグ分当該バフのエフェクトを消す
        foreach (var dispel in dispelList)
        {
            DestroyBuff(dispel);
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Chooses and spawns the hit effect for one damage entry. Negative damage values spawn
    /// nothing. Any previous cardAttackEffect is destroyed first, so each enemy holds at most one.
    /// </summary>
    protected virtual void SetupDamageEffect(Damage damage)
    {
        string path = "Prefabs/Battle/Effect/";

		if (damage.val < 0)
			return;

        if (cardAttackEffect != null)
        {
            Destroy(cardAttackEffect);
            cardAttackEffect = null;
        }

		// The gamble-critical effect is skipped while the quiz is in the SpecialSkill state.
		if (damage.card != null &&
			damage.card.HasGambleCritical() &&
			EL_Singleton<QuizManager>.I.GetState() != QuizManager.State.SpecialSkill)
		{
			CreateGambleCriticalAttackEffect(damage);

			//ミス攻撃ならクリティカルエフェクトを発動したらそれで終了
			if(damage.isMissAttack == true)
			{
				return;
			}
		}

        GameManager gm = EL_Singleton<GameManager>.I;
        // path1 is the main effect prefab. path2 is the extra effect prefab and is extended only
        // in the rarity 11 branches that also check IsAdSSActiveFlag.
        string path1 = path;
        string path2 = path;
        // Both tables are indexed by damage.attr from 0 to 4, and -1 means no attribute. In
        // shockWaveName, column 0 is the normal-attack prefab and column 1 the special-skill
        // prefab. Rows 3 and 4 reuse the fire and thunder special-skill prefabs.
        string[,] shockWaveName = { { "AttackFire", "superfire" }, { "AttackWater", "superwater" }, { "AttackThunder", "superthunder" }, { "AttackDark", "superfire" }, { "AttackLight", "superthunder" } };
        string[,] SSEffectName = { { "AttackFire", "LGND_SS_eff_Fire", "LGND_SS_eff_ext_Fire" }, { "AttackWater", "LGND_SS_eff_Water", "LGND_SS_eff_ext_Water" }, { "AttackThunder", "LGND_SS_eff_Thunder", "LGND_SS_eff_ext_Thunder" },
                                   { "AttackFire", "LGND_SS_eff_Fire", "LGND_SS_eff_ext_Fire" },  { "AttackThunder", "LGND_SS_eff_Thunder", "LGND_SS_eff_ext_Thunder" } };

        if (damage.effectType == Enemy.Damage.EffectType.Poison)
        {
            path1 += "eff_poizon_small";
        }
        else if (damage.effectType == Enemy.Damage.EffectType.Claw)
        {
            path1 += "eff_atk_claw";
        }
        else if (damage.effectType == Enemy.Damage.EffectType.ClawH)
        {
            path1 += "eff_atk_claw";
        }
        else if (damage.effectType == Enemy.Damage.EffectType.AttrNone)
        {
            // An AttrNone effect with specialSkillType 85 uses the legend NoEL pair when the card
            // has rarity 11 and IsAdSSActiveFlag. Otherwise it uses superNoEL_big. Other AttrNone
            // hits use eff_atk_noelement.
            if (damage.specialSkillType == 85)
            {
                if (damage.card.param.rarity == 11 && damage.card.param.IsAdSSActiveFlag)
                {
                    SetupDamageEffect_SS_AttackL();
                    path1 += "LGND_SS_eff_NoEL";
                    path2 += "LGND_SS_eff_ext_NoEL";
                }
                else
                {
                    path1 += "superNoEL_big";
                }
            }
            else
            {
                path1 += "eff_atk_noelement";
            }
        }
        else if (damage.effectType == Enemy.Damage.EffectType.Meteor)
        {
            path1 += "eff_meteor_dummy";
        }
        else
        {
            // This is the special-skill path for effect types other than Poison, Claw, ClawH,
            // AttrNone and Meteor. It applies when isSS is set and the damage has a card or is a
            // raid special skill.
            if (isSS && (damage.card != null || damage.isRaidSS == true))
            {
                if (damage.attr != -1)
                {
                    // For rarity 11 cards with IsAdSSActiveFlag, the effect type is forced to L so
                    // the switch below shakes the legend effect object instead of the camera.
                    if (damage.card != null && damage.card.param.rarity == 11 && damage.card.param.IsAdSSActiveFlag)
                    {
                        path1 += SSEffectName[damage.attr, 1];
                        path2 += SSEffectName[damage.attr, 2];
                        damage.effectType = Enemy.Damage.EffectType.L;
                    }
                    else
                        path1 += shockWaveName[damage.attr, 1];

                    // The size suffix comes from the effect type. For example, attr 1 with type S
                    // gives "Prefabs/Battle/Effect/superwater_small", and attr 2 with type L on a
                    // normal card gives "superthunder_big" plus a camera shake on x and y. Type M
                    // only shakes the camera by 0.1 on y. Any other type keeps the bare prefab
                    // name.
                    switch (damage.effectType)
                    {
                        case Enemy.Damage.EffectType.S:
                            path1 += "_small";
                            break;
                        case Enemy.Damage.EffectType.M:
                            iTween.ShakePosition(gm.BattleCamera.gameObject, iTween.Hash("y", 0.1f, "islocal", true, "time", 0.2f, "absoluteapply", true));
                            break;
                        case Enemy.Damage.EffectType.L:
                            if (damage.card != null && damage.card.param.rarity == 11 && damage.card.param.IsAdSSActiveFlag)
                            {
                                SetupDamageEffect_SS_AttackL();
                            }
                            else
                            {
                                path1 += "_big";
                                iTween.ShakePosition(gm.BattleCamera.gameObject, iTween.Hash("x", DEFAULT_CAMSHAKE_RANGE, "y", DEFAULT_CAMSHAKE_RANGE, "islocal", true, "time", 0.2f, "absoluteapply", true));
                            }
                            break;
                    }
                }
                else
                {
                    path1 += "SS_gravide";
                }
            }
            else if (gm.IsDefender() && damage.isRaidSS)
            {
                // In defender mode, a raid special skill with an attribute always uses the big
                // variant and shakes the camera. With no attribute it uses SS_gravide.
                if (damage.attr != -1)
                {
                    path1 = path1 + shockWaveName[damage.attr, 1] + "_big";
                    iTween.ShakePosition(gm.BattleCamera.gameObject, iTween.Hash("x", DEFAULT_CAMSHAKE_RANGE, "y", DEFAULT_CAMSHAKE_RANGE, "islocal", true, "time", 0.2f, "absoluteapply", true));
                }
                else
                {
                    path1 += "SS_gravide";
                }
            }
            else
            {
                if (damage.attr != -1)
                {
                    // For a normal attack, rarity 11 cards add the "LGND_" prefix, and the Slash
                    // attack type also adds "Slash_". The name then comes from shockWaveName
                    // column 0.
                    string PrefixName = string.Empty;
                    Card cd = damage.card;
                    if (cd != null)
                    {
                        UserDeckData ud = cd.param;

                        if (ud.rarity == 11)
                        {
                            PrefixName = "LGND_";
                            CardData.AttackEffectType type = ud.GetAttackEffectType();
                            switch (type)
                            {
                                case CardData.AttackEffectType.Slash:
                                    PrefixName += "Slash_";
                                    break;
                            }
                        }
                    }
                    path1 = path1 + PrefixName + shockWaveName[damage.attr, 0];

                    // The affinity value from Consts.AISHOU picks both the size suffix and the
                    // sound column. For example, a fire attack (attr 0) on an enemy where the
                    // value is 1.5 gives "AttackFire_big" and sound kNomalAttackSEArray[0, 2]. A
                    // value of 0.5 gives "_small" and column 0. Any other value keeps column 1
                    // with no suffix.
                    int attackSEIndex = 1;
                    // An enemy with attr -1 skips the affinity lookup, which keeps the table index
                    // in range.
                    if (param.attr != -1)
                    {
                        if (Consts.AISHOU[damage.attr, param.attr] == 1.5f)
                        {
                            path1 += "_big";

                            attackSEIndex = 2;
                        }
                        else if (Consts.AISHOU[damage.attr, param.attr] == 0.5f)
                        {
                            path1 += "_small";

                            attackSEIndex = 0;
                        }
                    }

                    SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                    sm.PlaySE(kNomalAttackSEArray[damage.attr, attackSEIndex]);
                }
                else
                {
                    path1 += "AttackNone";
                    SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                    sm.PlaySE(SoundManager.SE.Damage);
                }
            }
        }
        // The main effect starts as a child of this enemy at z -0.1 with no rotation. The blocks
        // below may then move it to another parent or change its scale, rotation and position.
        if (cardAttackEffect == null)
        {
            cardAttackEffect = (GameObject)Instantiate(Resources.Load(path1));
            cardAttackEffect.transform.parent = transform;
            cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);
            cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
        }

        // Effects for specialSkillType 85 get a notify object attached that points to
        // BattleSkillManager, with true as the third argument.
        if (damage.specialSkillType == 85)
        {
            BattleSkillManager bm = EL_Singleton<BattleSkillManager>.I;
            Utils.AttachNotifyObject(cardAttackEffect, bm.gameObject, true);
        }

        // The extra effect is stored on EnemyManager, so all enemies share one. It is created only
        // when none exists and never in the defender or single 3D modes. It has no parent, so the
        // (0, 5, -0.1) local position is its world position. The null check skips it when nothing
        // loads from path2.
        if (damage.card != null && damage.card.param != null && damage.card.param.rarity == 11
            && damage.card.param.IsAdSSActiveFlag && EL_Singleton<EnemyManager>.I.m_cardAttackEffectExt == null
            && !gm.IsDefender() && !gm.IsSingle3dBattle())
        {
            UnityEngine.Object originSSExt = Resources.Load(path2);

            if (originSSExt != null)
            {
                EL_Singleton<EnemyManager>.I.m_cardAttackEffectExt = (GameObject)Instantiate(originSSExt);
                Transform trans = EL_Singleton<EnemyManager>.I.m_cardAttackEffectExt.transform;
                trans.localRotation = Quaternion.Euler(0, 0, 0);
                trans.localPosition = new Vector3(0, 5, -0.1f);
                if (damage.specialSkillType == 85)
                {
                    BattleSkillManager bm = EL_Singleton<BattleSkillManager>.I;
                    Utils.AttachNotifyObject(trans.gameObject, bm.gameObject, true);
                }
            }
        }

        // In the 3D raid modes the effect is moved to the controller's damage point when one
        // exists. It is then scaled to that model.
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            if (RaidEnemyCtrl != null && RaidEnemyCtrl.GetDamagePoint())
            {
                cardAttackEffect.transform.parent = RaidEnemyCtrl.GetDamagePoint();
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);
                cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
            }

            // A special-skill hit uses 0.02, or 1.5 when it is not an avatar attack. On a stunned
            // enemy it uses 0.04 for an attribute hit where the affinity is 1.5 and 0.1 otherwise.
            // Every other hit uses 0.02.
            Vector3 smallVisibleScale = Vector3.one * 0.02f;

            if (isSS || damage.isRaidSS == true)
            {
                //アバター攻撃は最小サイズに統一する
                if (damage.isAvatarAttack)
                {
                    cardAttackEffect.transform.localScale = smallVisibleScale;
                }
                else
                {
                    cardAttackEffect.transform.localScale = Vector3.one * 1.5f;
                }
            }
            else if (IsRaidEnemyStunning() == true)
            {
                // The damage.attr >= 0 check comes before the AISHOU lookup so that an attack with
                // no attribute does not index the table with -1.
                if (damage.attr >= 0 && param.attr != -1 && Consts.AISHOU[damage.attr, param.attr] == 1.5f)
                {
                    cardAttackEffect.transform.localScale = smallVisibleScale * 2;
                }
                else
                {
                    cardAttackEffect.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                }
            }
            else
            {
                cardAttackEffect.transform.localScale = smallVisibleScale;
            }
        }

        // ClawH hides the spawned prefab with zero scale but still shakes the camera.
        if (damage.effectType == Enemy.Damage.EffectType.ClawH)
        {
            cardAttackEffect.transform.localScale = Vector3.zero;
            iTween.ShakePosition(gm.BattleCamera.gameObject, iTween.Hash("x", DEFAULT_CAMSHAKE_RANGE, "y", DEFAULT_CAMSHAKE_RANGE, "islocal", true, "time", 0.2f, "absoluteapply", true));
        }

        // Special-skill effects with no attribute and a specialSkillType other than 85 get a 358
        // degree yaw. Other special-skill effects move 2.5 units down, except avatar attacks in
        // the raid modes, and a thunder (attr 2) M effect gets a small yaw.
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            if (isSS || damage.isRaidSS == true)
            {
                if (damage.attr == -1 && damage.specialSkillType != 85)
                {
                    cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 358, 0);
                }
                else
                {
                    if (damage.isAvatarAttack)
                    {
                        cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
                    }
                    else
                    {
                        cardAttackEffect.transform.localPosition = new Vector3(0, -2.5f, -0.1f);
                    }

                    if (damage.effectType == Enemy.Damage.EffectType.M && damage.attr == 2)
                    {
                        cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0.05f, 0);
                    }
                }
            }
        }
        else
        {
            if (isSS)
            {
                if (damage.card != null || damage.isRaidSS == true)
                {
                    if (damage.attr == -1 && damage.specialSkillType != 85)
                    {
                        cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 358, -00);
                    }
                    else
                    {
                        cardAttackEffect.transform.localPosition = new Vector3(0, -2.5f, -0.1f);
                        if (damage.effectType == Enemy.Damage.EffectType.M && damage.attr == 2)
                        {
                            cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0.05f, 0);
                        }

                        // Outside the raid modes, a rarity 11 card with IsAdSSActiveFlag overrides
                        // the lowered position with a 0.2 drop.
                        if (damage.card != null && damage.card.param.rarity == 11 && damage.card.param.IsAdSSActiveFlag)
                        {
                            cardAttackEffect.transform.localPosition = new Vector3(0, -0.2f, -0.1f);
                        }
                    }
                }
            }
        }

        // The effect-type tweaks run last, so they override the position, parent and scale set
        // above. Poison is brought to z -1.
        if (damage.effectType == Enemy.Damage.EffectType.Poison)
        {
            cardAttackEffect.transform.localPosition = new Vector3(0, 0, -1);
        }
        else if (damage.effectType == Enemy.Damage.EffectType.Claw)
        {
            // The claw slash is parented to the card and tilted 30 degrees when the main camera's
            // x is 0 or more, or -30 degrees when it is less. It is then scaled to 0.03 on x and
            // y.
            cardAttackEffect.transform.parent = EnemyCard.transform;
            Vector3 pos = Camera.main.transform.position;
            if (pos.x >= 0)
            {
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 30);
            }
            else
            {
                cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, -30);
            }
            cardAttackEffect.transform.localScale = new Vector3(0.03f, 0.03f, 1);
            cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);

            SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
            sm.PlaySE(SoundManager.SE.HPReduceAttackDamage);
        }
        else if (damage.effectType == Enemy.Damage.EffectType.AttrNone
            && damage.specialSkillType != 85)
        {
            // This block applies when the damage has no card or the card's IsAdSSActiveFlag is
            // off. The particle start rotation is in radians, so 30 degrees becomes about 0.52.
            // The effect is offset by half a unit toward the opposite side from the camera's x
            // sign and 1 unit up.
            if (damage.card == null || !damage.card.param.IsAdSSActiveFlag)
            {
                cardAttackEffect.transform.parent = EnemyCard.transform;

                ParticleSystem pChildren = cardAttackEffect.particleSystem;
                if (pChildren != null)
                {
                    Vector3 pos = Camera.main.transform.position;
                    
                    if (pos.x >= 0)
                    {
                        pChildren.startRotation = Mathf.Deg2Rad * -30;    //角度［-Π, Π］
                        cardAttackEffect.transform.localPosition = new Vector3(-0.5f, 1f, -0.1f);
                    }
                    else
                    {
                        pChildren.startRotation = Mathf.Deg2Rad * 30;    //角度［-Π, Π］
                        cardAttackEffect.transform.localPosition = new Vector3(0.5f, 1f, -0.1f);
                    }
                }

                SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                sm.PlaySE(SoundManager.SE.SpecialSkill_AttrNone);
            }
        }
    }

    /// <summary>
    /// Shakes the scene object named "LGND_SS2(Clone)" by 0.5 on x and y for 0.2 s, after a 0.16 s
    /// delay. It is called from both legend special-skill branches in SetupDamageEffect.
    /// </summary>
    private void SetupDamageEffect_SS_AttackL()
    {
        var gameEffectObj = GameObject.Find("LGND_SS2(Clone)").gameObject;
        iTween.ShakePosition(gameEffectObj, iTween.Hash("x", 0.5f, "y", 0.5f, "islocal", true, "delay", 0.16f, "time", 0.2f));
    }
}
