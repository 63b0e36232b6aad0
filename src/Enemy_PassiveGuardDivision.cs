/*
 * Runs one enemy's battle presentation and passive-skill bookkeeping: skill-announce effects, the
 * hand-off after a skill ends, the passive skill list, absolute-defense and attribute-absorb
 * visuals, the attribute increase-guard counter with its gauge, and the division (split)
 * animation. The increase-guard flow starts with UpdateAttrIncreaseAttackCount, which counts
 * consecutive same-attribute hits in param, kept separately for real and simulated hits.
 * GetIncreaseGuardValue and GetGuardRate turn that count into a clamped guard value and a 0..1
 * rate, and the rate picks one of three loop effects and fills the gauge.
 * SetupAttrIncreaseGuardEffect builds these objects, CreateIncreaseGuardActEffect refreshes them
 * after a hit, and ReleaseAttrIncreaseGuard tears them down. For division, CreateDivisionEnemyData
 * builds the new enemy's data, StartDivision shows the skill name, and DivisionEffectRoutine
 * animates the split while DivisionCompleanceRoutine runs alongside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Enemy : Character {
    /// <summary>
    /// Coroutine that must be started with StartCoroutine. In defender or single 3D battles the
    /// effect goes under the raid skill transform at scale 0.025 and turns to face the battle
    /// camera. Otherwise it goes under this enemy at scale 0.015 and copies its rotation.
    /// </summary>
    private IEnumerator RaidSkillInvokeEffect(string skillname)
    {
        GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        GameManager gameMan = EL_Singleton<GameManager>.I;
        // The same mode test is repeated below for the name label, so the effect and its label
        // always pick the same anchor.
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
        {
            ef.transform.parent = RaidEnemyCtrl.GetRaidSkillTrans();
            ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            ef.transform.localScale = new Vector3(0.025f, 0.025f, 1f);
            ef.transform.LookAt(gameMan.BattleCamera.transform.position);
        }
        else
        {
            ef.transform.parent = base.transform;
            ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            ef.transform.localScale = new Vector3(0.015f, 0.015f, 1f);
            ef.transform.rotation = base.transform.rotation;
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);
        GameObject nameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
        EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
        {
            name.SetTarget(RaidEnemyCtrl.GetRaidSkillTrans());
        }
        else
        {
            name.SetTarget(base.transform);
        }
        name.SetText(skillname);
        // Destroy is given a 1 s delay here, so the label is removed even if this coroutine is
        // stopped early. The effect is removed only when the coroutine resumes after its 0.5 s
        // wait.
        UnityEngine.Object.Destroy(name.gameObject, 1f);
        yield return new WaitForSeconds(0.5f);
        UnityEngine.Object.Destroy(ef);
        yield break;
    }

    /// <summary>
    /// Puts the enemy back to Idle before anything else. While the AI is countering, it raises the
    /// counter-finished callback and leaves counter mode only once no counter targets remain, then
    /// decrements the counter count. Any other skill ends through OnPostAction(true, false)
    /// instead.
    /// </summary>
    private void SkillFinish()
    {
        SetState(Enemy.State.Idle);
        if (IsAiCountering())
        {
            if (OnFinishedSkillAiCounter != null) OnFinishedSkillAiCounter();
            // Both param and param.ai are checked for null. This means an enemy without AI data
            // still has its counter count decremented.
            if (param != null && param.ai != null && counterTargets.Count <= 0)
            {
                param.ai.isCounterMode = false;
            }
            m_counterCount--;
        }
        else
        {
            OnPostAction(true, false);
        }
    }

    /// <summary>
    /// SkillFinish is not called directly here. It runs through a coroutine from
    /// Utils.WaitForOneFrame started on this component, so this enemy's GameObject must be active
    /// for the coroutine to start.
    /// </summary>
    public void ExitSKill()
    {
        base.StartCoroutine(Utils.WaitForOneFrame(new Action(this.SkillFinish)));
    }

    /// <summary>
    /// Creates one child "EnAEVListener" the first time and reuses it on later calls. Each effect
    /// is attached to it with this enemy's attribute.
    /// </summary>
    private void AttachEnemySkillAnimationEventListenr(GameObject effectObj)
    {
        GameObject animObj = null;
        if (m_animEventListener == null)
        {
            animObj = new GameObject("EnAEVListener");
            animObj.transform.parent = base.transform;
            m_animEventListener = animObj.AddComponent<EnSkillAEVListener>();
        }
        else
        {
            animObj = m_animEventListener.gameObject;
        }
        m_animEventListener.Attach(effectObj, param.attr);
        // Passing true also collects EventNotify components on inactive children, so notifies
        // inside effect parts that are still hidden are routed to the listener too.
        EventNotify[] evns = effectObj.GetComponentsInChildren<EventNotify>(true);
        if (evns == null)
        {
            return;
        }
        foreach (EventNotify evn in evns)
        {
            evn.AttachNotifyObject(animObj, false);
        }
    }

    /// <summary>
    /// Null data counts as not alive, and only a strictly positive currentHp counts as alive.
    /// </summary>
    private bool IsCheckAlivingEnemy(EnemyData param)
    {
        if (param == null)
        {
            return false;
        }
        return param.currentHp > 0;
    }

    /// <summary>
    /// The HP filter runs before the type filter, and input order is kept. Example: with [Enemy hp
    /// 5, Card hp 3, Enemy hp 0], aliveOnly gives [Enemy hp 5], and without it the result is both
    /// enemies.
    /// </summary>
    private Enemy[] CharactersToEnemys(Character[] characters, bool aliveOnly)
    {
        if (aliveOnly)
        {
            return Enumerable.ToArray(Enumerable.OfType<Enemy>(Enumerable.Where(characters, (Character arg) => arg.GetHP() > 0)));
        }
        return Enumerable.ToArray(Enumerable.OfType<Enemy>(characters));
    }

    /// <summary>
    /// Mirrors CharactersToEnemys but keeps Card instances. With aliveOnly, a card at 0 HP is
    /// dropped.
    /// </summary>
    private Card[] CharactersToCards(Character[] characters, bool aliveOnly)
    {
        if (aliveOnly)
        {
            return Enumerable.ToArray(Enumerable.OfType<Card>(Enumerable.Where(characters, (Character arg) => arg.GetHP() > 0)));
        }
        return Enumerable.ToArray(Enumerable.OfType<Card>(characters));
    }

    /// <summary>
    /// Rebuilds the list from scratch on every call, so calling this again does not duplicate
    /// skills. InitializePredation runs first, and the Division skill is added only when
    /// GetSkillData finds Division data. Its level comes from the out parameter.
    /// </summary>
    public void InitializePassiveSkill(bool isResume)
    {
        this.m_passiveSkillList.Clear();
        InitializePredation(isResume);
        int level;
        EnemySkillData data = GetSkillData(EnemySkillData.Type.Division, out level);
        if (data != null)
        {
            this.m_passiveSkillList.Add(new Enemy.EnemySkill_Division(this, data, level));
        }
        // Saved state is loaded only after the list is rebuilt, because LoadPassiveSkill hands the
        // current list contents to PlayersStatus.
        if (isResume)
        {
            LoadPassiveSkill();
        }
    }

    /// <summary>
    /// Skips the call when the enemy has no passive skills. The same guard appears in
    /// SavePassiveSkill, so enemies without passives never touch PlayersStatus here.
    /// </summary>
    private void LoadPassiveSkill()
    {
        if (this.m_passiveSkillList.Count > 0)
        {
            EL_Singleton<PlayersStatus>.I.LoadEnemyPassiveSkill(this.m_passiveSkillList);
        }
    }

    public void SavePassiveSkill()
    {
        if (this.m_passiveSkillList.Count > 0)
        {
            EL_Singleton<PlayersStatus>.I.SaveEnemyPassiveSkill(this.m_passiveSkillList);
        }
    }

    /// <summary>
    /// Returns a bitmask with bit n set when a usable skill has PassiveType n. Example: Type 3 sets
    /// 1 &lt;&lt; 3 = 8. Skills whose Parent is dead are left out, and two usable skills of the
    /// same type share one bit. The shift count on a ulong is taken mod 64, so type values must
    /// stay below 64 to get distinct bits.
    /// </summary>
    public ulong IsUsePassiveSkill(EnemyPassiveManager.ActionTiming actionTiming, bool isResume)
    {
        ulong bit = 0uL;
        for (int i = 0; i < this.m_passiveSkillList.Count; i++)
        {
            Enemy.EnemyPassiveSkillBase passiveSkill = this.m_passiveSkillList[i];
            if (!passiveSkill.Parent.IsDead() && passiveSkill.IsUse(actionTiming, isResume))
            {
                bit |= 1uL << (int)passiveSkill.Type;
            }
        }
        return bit;
    }

    /// <summary>
    /// Returns null when the enemy has no passive skills at all. It returns an empty list when
    /// skills exist but none apply at this timing, so callers must handle both. isResume is always
    /// passed as false here.
    /// </summary>
    public List<Enemy.EnemyPassiveSkillBase> GetUsePassiveList(EnemyPassiveManager.ActionTiming actionTiming)
    {
        if (this.m_passiveSkillList.Count == 0)
        {
            return null;
        }
        List<Enemy.EnemyPassiveSkillBase> list = new List<Enemy.EnemyPassiveSkillBase>();
        for (int i = 0; i < this.m_passiveSkillList.Count; i++)
        {
            Enemy.EnemyPassiveSkillBase passiveSkill = this.m_passiveSkillList[i];
            if (!passiveSkill.Parent.IsDead() && passiveSkill.IsUse(actionTiming, false))
            {
                list.Add(passiveSkill);
            }
        }
        return list;
    }

    /// <summary>
    /// Ticks every skill in list order, with no dead-parent check, unlike the two usage queries
    /// above.
    /// </summary>
    public void UpdatePassiveSkill()
    {
        for (int i = 0; i < this.m_passiveSkillList.Count; i++)
        {
            this.m_passiveSkillList[i].Update();
        }
    }

    public void ResumePassiveSkill()
    {
        for (int i = 0; i < this.m_passiveSkillList.Count; i++)
        {
            this.m_passiveSkillList[i].Resume();
        }
    }

    /// <summary>
    /// Only checks whether a skill of this type is present. Death and timing are ignored.
    /// </summary>
    public bool HasPassiveSkill(EnemyPassiveManager.PassiveType type)
    {
        for (int i = 0; i < this.m_passiveSkillList.Count; i++)
        {
            if (this.m_passiveSkillList[i].Type == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rarity 11 and above writes the shader property to the legend card's material, and lower
    /// rarities write it to the normal card's. Reading renderer.material gives that renderer its
    /// own material instance, so other cards are not affected.
    /// </summary>
    protected void UpdateAbsoluteDefense(float rate)
    {
        if (param.rarity >= 11)
        {
            LegendEnemyCard.renderer.material.SetFloat(PROPERTY_ABSOLUTE_DEFENSE, rate);
        }
        else
        {
            EnemyCard.renderer.material.SetFloat(PROPERTY_ABSOLUTE_DEFENSE, rate);
        }
    }

    /// <summary>
    /// Works on the enemy passed in, not necessarily this one. It overwrites that enemy's
    /// m_effectAbsoluteDefense reference without destroying the object it held before.
    /// </summary>
    protected void SetAbsoluteDefenseCardEffect(Enemy enemy)
    {
        enemy.m_effectAbsoluteDefense = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_Enemy_PerfectDefence_card"));

        enemy.m_effectAbsoluteDefense.transform.parent = enemy.transform;
        enemy.m_effectAbsoluteDefense.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        enemy.m_effectAbsoluteDefense.transform.localScale = Vector3.one;
        enemy.m_effectAbsoluteDefense.transform.rotation = enemy.transform.rotation;
    }

    /// <summary>
    /// The sweep is always parented to EnemyCard, even for rarity 11 and above. Only its scale
    /// changes: 0.023 x 0.032 normally, 0.025 x 0.035 for legend rarity. It also restarts the loop
    /// timer at 0. The effect object is not destroyed by this coroutine.
    /// </summary>
    protected IEnumerator _ContinueAbsoluteDefenseEffect()
    {
        GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/CardSweep"));
        ef.transform.parent = this.EnemyCard.transform;

        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);

        ef.transform.localScale = new Vector3(0.023f, 0.032f, -0.1f);
        if (param.rarity >= 11)
        {
            ef.transform.localScale = new Vector3(0.025f, 0.035f, -0.1f);
        }

        ef.transform.rotation = base.transform.rotation;

        m_loopAbsoluteDefenseEffectTimer = 0f;

        yield return new WaitForSeconds(0.5f);

        yield break;
    }

    /// <summary>
    /// A null attr selects the generic asset. Otherwise the name is built as
    /// "..._Enemy_{action}_{attr}". The absorb bundle list is loaded only when the manager does not
    /// already hold that asset.
    /// </summary>
    public GameObject CreateAttrAbsorptionEffect(Transform parent, string attr, string action)
    {
        string assetName = string.Empty;
        if (attr == null)
        {
            assetName = "EF_EN_AttrAbsorb_3D_Enemy_Act";
        }
        else
        {
            assetName = string.Format("EF_EN_AttrAbsorb_3D_Enemy_{0}_{1}", action, attr);
        }

        BattleSkillManager manager = EL_Singleton<BattleSkillManager>.GetInstance();
        if (!manager.HasBundleObject(assetName))
        {
            manager.MakeESBundleResourceList("EF_EN_AttrAbsorb_s1hd69hshm");
        }
        // May return null when the asset is not found. Callers receive that null unchanged, so
        // they must check it.
        GameObject effect = manager.SearchAndInstantiate(assetName);
        if (effect != null)
        {
            effect.SetActive(true);

            Transform trans = effect.transform;
            trans.parent = parent;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;

            // Routes notify events from the effect to this enemy's GameObject.
            Utils.AttachNotifyObject(effect, base.gameObject, false);
        }

        return effect;
    }

    /// <summary>
    /// The isSimulate flag sends writes to a separate counter, so simulated damage never changes
    /// the real increase-guard count.
    /// </summary>
    private void SetIncreaseGuardAttrAttackCount(int count, bool isSimulate)
    {
        if (isSimulate)
        {
            this.param.simulateIncreaseGuardAttackCount = count;
            return;
        }
        this.param.increaseGuardAttackCount = count;
    }

    private int GetIncreaseGuardAttrAttackCount(bool isSimulate)
    {
        return (!isSimulate) ? this.param.increaseGuardAttackCount : this.param.simulateIncreaseGuardAttackCount;
    }

    /// <summary>
    /// Clears any previous gauge and loops first, so calling this again for a new buff does not
    /// stack effects. Order of steps: register the attribute's loop bundle, play "In", create the
    /// loops, show the loop that matches the current rate, then build the gauge.
    /// CreateIncreaseGuardGauge clears the manager's bundle resource list, and it runs only after
    /// the In and Loop lookups are done.
    /// </summary>
    private void SetupAttrIncreaseGuardEffect(Enemy.Buff buff)
    {
        DestroyIncreaseGuardEffect();
        m_increaseGuardLoopEffectList = new List<GameObject>();

        BattleSkillManager bMan = EL_Singleton<BattleSkillManager>.GetInstance();

        string assetName = GetAttrIncreaseGuardEffectAssetName(buff.attr);

        EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect(assetName, true);

        GameObject inEffect = bMan.SearchAndInstantiate("In");
        if (inEffect != null)
        {
            inEffect.transform.parent = base.transform;
            Utils.InitTransform(inEffect.transform);
        }

        InstanciateIncreaseGuardLoopEffect();

        float guardRate = GetGuardRate(buff);
        int activeIndex = GetActiveLoopEffectIndex(guardRate);
        ChangeLoopEffectSetActive(activeIndex);

        CreateIncreaseGuardGauge(buff.attr);
    }

    /// <summary>
    /// The loops are added in the order Loop0, Loop1, Loop2, so their list indices match
    /// GetActiveLoopEffectIndex. If one is missing, the later ones shift down. Example: without
    /// Loop0, Loop1 sits at index 0.
    /// </summary>
    private void InstanciateIncreaseGuardLoopEffect()
    {
        foreach (string loopName in new string[] { "Loop0", "Loop1", "Loop2" })
        {
            GameObject loopObj = EL_Singleton<BattleSkillManager>.GetInstance().SearchAndInstantiate(loopName);
            if (loopObj != null)
            {
                loopObj.transform.parent = base.transform;
                Utils.InitTransform(loopObj.transform);
                m_increaseGuardLoopEffectList.Add(loopObj);
            }
        }
    }

    /// <summary>
    /// Reloads the attribute's bundle list, releasing it and then making it again, before searching
    /// for "Act" or "Reset". It reads the real count only, never the simulated one.
    /// </summary>
    protected void CreateIncreaseGuardActEffect(Enemy.Buff buff)
    {
        float guardRate = GetGuardRate(buff);

        BattleSkillManager bMan = EL_Singleton<BattleSkillManager>.GetInstance();
        string assetName = GetAttrIncreaseGuardEffectAssetName(buff.attr);
        bMan.ReleaseEnemySkillBundleObject(assetName);
        bMan.MakeESBundleResourceList(assetName);

        // A count of 0 plays Reset only when m_isResetGauge was set by a real mismatched hit after
        // progress. The flag is cleared here, so Reset plays once per loss of progress.
        if (this.param.increaseGuardAttackCount == 0)
        {
            if (this.m_isResetGauge)
            {
                this.m_isResetGauge = false;
                ChangeLoopEffectSetActive(0);
                GameObject resetObj = bMan.SearchAndInstantiate("Reset");
                if (resetObj != null)
                {
                    // Reset is parented under the gauge, so it is removed along with the gauge in
                    // DestroyIncreaseGuardEffect.
                    resetObj.transform.parent = m_increaseGuardGaugeObj.transform;
                    Utils.InitTransform(resetObj.transform);
                }
            }
        }
        else
        {
            GameObject actObj = bMan.SearchAndInstantiate("Act");
            if (actObj != null)
            {
                actObj.transform.parent = base.transform;
                Utils.InitTransform(actObj.transform);
            }
            int activeIndex = GetActiveLoopEffectIndex(guardRate);
            ChangeLoopEffectSetActive(activeIndex);
        }

        DisplayAttrIncreaseGuardGaugeObj(guardRate);
    }

    /// <summary>
    /// Hits rejected by IsValidAttrIncreaseGuard leave the count unchanged. buff.attr is a bit
    /// flag, so the damage attribute index is converted to a bit before comparing. Example: with a
    /// buff for bit 2, three matching hits give counts 1, 2 and 3. A hit of any other attribute
    /// then sets the count to 0.
    /// </summary>
    public void UpdateAttrIncreaseAttackCount(int baseDamage, int damageAttr, Enemy.Buff buff, bool isSimulate)
    {
        if (!IsValidAttrIncreaseGuard(baseDamage, damageAttr))
        {
            return;
        }

        if (buff.attr != Utils.ConvertAttrIndexToBit(damageAttr))
        {
            // Only a real hit that wipes out progress above 0 asks CreateIncreaseGuardActEffect to
            // play the Reset effect. Simulated hits never set the flag.
            if (!isSimulate && this.param.increaseGuardAttackCount > 0)
            {
                this.m_isResetGauge = true;
            }
            SetIncreaseGuardAttrAttackCount(0, isSimulate);
        }
        else
        {
            int nowAttackCount = GetIncreaseGuardAttrAttackCount(isSimulate);
            nowAttackCount++;
            SetIncreaseGuardAttrAttackCount(nowAttackCount, isSimulate);
        }
    }

    /// <summary>
    /// Multiplies the per-hit value by the hit count and caps the result at value2. Example: value
    /// 10 and 4 hits give 40, which clamps to 30 when value2 is 30. A null buff gives 0.
    /// </summary>
    public int GetIncreaseGuardValue(Enemy.Buff buff, int sameAttrAttackCount)
    {
        if (buff == null)
        {
            return 0;
        }

        int value = buff.value * sameAttrAttackCount;

        int max = buff.value2;

        return Mathf.Clamp(value, 0, max);
    }

    /// <summary>
    /// Clears the manager's bundle resource list before loading the gauge list. If instantiation
    /// fails, m_increaseGuardGaugeObj is left null and the later gauge updates do nothing.
    /// </summary>
    public void CreateIncreaseGuardGauge(int buffAttr)
    {
        BattleSkillManager bMan = EL_Singleton<BattleSkillManager>.GetInstance();

        bMan.ClearBundleResourceList();
        bMan.MakeESBundleResourceList("EF_EN_AttrIncreaseGuard_Gauge_7rcxs0a8");

        m_increaseGuardGaugeObj = bMan.SearchESResourceAndInstantiate("EF_EN_AttrIncreaseGuard_Gauge_7rcxs0a8");

        if (m_increaseGuardGaugeObj == null)
        {
            return;
        }
        Utils.InitTransform(m_increaseGuardGaugeObj.transform);
        EnemyIncreaseGuardGauge guardGauge = m_increaseGuardGaugeObj.AddComponent<EnemyIncreaseGuardGauge>();
        // The gauge is given this enemy's transform and the buff attribute. The object itself is
        // not parented here.
        guardGauge.Initialize(this.transform, buffAttr);
    }

    /// <summary>
    /// Does nothing when no gauge exists. Otherwise it sets the fill rate first and then the alpha.
    /// </summary>
    private void DisplayAttrIncreaseGuardGaugeObj(float displayGuardRate)
    {
        if (this.m_increaseGuardGaugeObj == null)
        {
            return;
        }

        EnemyIncreaseGuardGauge guardGauge = m_increaseGuardGaugeObj.GetComponent<EnemyIncreaseGuardGauge>();
        guardGauge.SetDisplayGageRate(displayGuardRate);
        guardGauge.SetAlpha();
    }

    /// <summary>
    /// Uses the real hit count and divides by value2, so value2 must be positive for the rate to
    /// mean anything. Example: value 10 and value2 40 give 0.25 after 1 hit (loop 1) and 0.75 after
    /// 3 hits (loop 2).
    /// </summary>
    private float GetGuardRate(Enemy.Buff buff)
    {
        int nowValue = GetIncreaseGuardValue(buff, this.param.increaseGuardAttackCount);
        int max = buff.value2;
        float rate = (float)nowValue / (float)max;

        return Mathf.Clamp(rate, 0f, 1f);
    }

    /// <summary>
    /// A hit counts only if it does positive damage, has an attribute (not -1), is not a
    /// non-attribute special attack, and is not absorbed by an attribute-absorb buff.
    /// </summary>
    private bool IsValidAttrIncreaseGuard(int damage, int damageAttr)
    {
        if (damage <= 0)
        {
            return false;
        }
        if (damageAttr == -1 || this.m_isSSNonAttrAttack)
        {
            return false;
        }
        if (HasAttrAbsorbBuff(damageAttr))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Zeroes both counters first, then unregisters the attribute's loop bundle and plays "Out".
    /// "Out" is parented to the enemy rather than the gauge, so it survives
    /// DestroyIncreaseGuardEffect. Finally the buff itself is removed.
    /// </summary>
    private void ReleaseAttrIncreaseGuard(int buffAttr)
    {
        Reset();

        string assetName = GetAttrIncreaseGuardEffectAssetName(buffAttr);
        EL_Singleton<EnemyManager>.GetInstance().SetESBundleResourceListForLoopEffect(assetName, false);

        BattleSkillManager bMan = EL_Singleton<BattleSkillManager>.GetInstance();

        GameObject outEffect = bMan.SearchAndInstantiate("Out");
        if (outEffect != null)
        {
            outEffect.transform.parent = base.transform;
            Utils.InitTransform(outEffect.transform);
        }

        DestroyIncreaseGuardEffect();

        DestroyBuff(Enemy.BuffType.AttrIncreaseGuard);
    }

    /// <summary>
    /// Both references are set to null after destroying, so calling this again does nothing and
    /// IsExistIncreaseGuardEffect then returns false.
    /// </summary>
    public void DestroyIncreaseGuardEffect()
    {
        if (this.m_increaseGuardGaugeObj != null)
        {
            UnityEngine.Object.Destroy(m_increaseGuardGaugeObj);
            this.m_increaseGuardGaugeObj = null;
        }
        if (m_increaseGuardLoopEffectList != null && m_increaseGuardLoopEffectList.Count > 0)
        {
            for (var index = 0; index < m_increaseGuardLoopEffectList.Count; index++)
            {
                GameObject effect = m_increaseGuardLoopEffectList[index];
                UnityEngine.Object.Destroy(effect);
            }
            m_increaseGuardLoopEffectList = null;
        }
    }

    /// <summary>
    /// Shows exactly the loop at the given index and hides the rest. An index past the end of the
    /// list, such as 2 when only two loops exist, hides all of them.
    /// </summary>
    private void ChangeLoopEffectSetActive(int activeEffectIndex)
    {
        if (m_increaseGuardLoopEffectList == null || m_increaseGuardLoopEffectList.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < m_increaseGuardLoopEffectList.Count; i++)
        {
            if (i == activeEffectIndex)
            {
                m_increaseGuardLoopEffectList[i].SetActive(true);
            }
            else
            {
                m_increaseGuardLoopEffectList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// A rate of 0 or less gives 0, a rate in (0, 0.25] gives 1, and anything above 0.25 gives 2.
    /// Example: 0.25 gives 1, while 0.26 gives 2.
    /// </summary>
    private int GetActiveLoopEffectIndex(float guardRate)
    {
        if (guardRate > 0f && guardRate <= 0.25f)
        {
            return 1;
        }
        else if (guardRate > 0.25f)
        {
            return 2;
        }
        return 0;
    }

    /// <summary>
    /// An empty but non-null loop list still counts as existing.
    /// </summary>
    private bool IsExistIncreaseGuardEffect()
    {
        if (this.m_increaseGuardLoopEffectList != null)
        {
            return true;
        }
        if (this.m_increaseGuardGaugeObj != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts single attribute bits only. A combined bit value such as 3, or any other unmapped
    /// value, returns an empty string.
    /// </summary>
    public string GetAttrIncreaseGuardEffectAssetName(int buffAttr)
    {
        string assetName = string.Empty;
        int num = buffAttr;
        switch (num)
        {
            case 1:
                assetName = "EF_EN_AttrIncreaseGuard_Fire_q9a3g9x8";
                break;
            case 2:
                assetName = "EF_EN_AttrIncreaseGuard_Water_ul70etr0";
                break;
            case 4:
                assetName = "EF_EN_AttrIncreaseGuard_Thunder_xqtzp9bk";
                break;
            case 8:
                assetName = "EF_EN_AttrIncreaseGuard_Dark_gpwjvhr3";
                break;
            case 16:
                assetName = "EF_EN_AttrIncreaseGuard_Light_2ifu91c2";
                break;
            default:
                break;
        }

        return assetName;
    }

    /// <summary>
    /// Zeroes the real and simulated counts but leaves m_isResetGauge unchanged.
    /// </summary>
    public void Reset()
    {
        param.increaseGuardAttackCount = 0;
        param.simulateIncreaseGuardAttackCount = 0;
    }

    /// <summary>
    /// Returns early when no BattleSkillManager instance is valid. Otherwise the face effect is
    /// placed under the target's HP background at a fixed local offset. InvokeAtkDownEffect uses
    /// the same placement.
    /// </summary>
    void InvokeHpDownEffect(Card target)
    {
        if (!EL_Singleton<BattleSkillManager>.IsValid())
        {
            return;
        }
        GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
        if (effect != null)
        {
            effect.transform.parent = target.CardHPBG.transform;
            effect.transform.localPosition = new Vector3(0f, 39.2f, 10f);
            effect.transform.localScale = Vector3.one;
        }
    }

    void InvokeAtkDownEffect(Card target)
    {
        if (!EL_Singleton<BattleSkillManager>.IsValid())
        {
            return;
        }
        GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
        if (effect != null)
        {
            effect.transform.parent = target.CardHPBG.transform;
            effect.transform.localPosition = new Vector3(0f, 39.2f, 10f);
            effect.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// After 0.5 s, shakes the target card 10 units on x for 1 s and tints its character toward
    /// purple over 0.5 s. When the tint ends, iTween sends OnCompleteDeatnColor to this enemy with
    /// the character object.
    /// </summary>
    IEnumerator _StartCompleteDeatnColor(Card _target)
    {
        yield return new WaitForSeconds(0.5f);
        iTween.ShakePosition(_target.gameObject, iTween.Hash(new object[]
        {
            "x",
            10f,
            "time",
            1f,
            "islocal",
            true,
            "oncomplete",
            "OnCompleteDamageShake",
            "oncompletetarget",
            _target.gameObject,
            "absoluteapply",
            true,
            "absolutecomplete",
            true
        }));
        iTween.ColorTo(_target.CardChara.gameObject, iTween.Hash(new object[]
        {
            "color",
            new Color(0.92f, 0.51f, 1f),
            "namedcolorvalue",
            "_Color",
            "time",
            0.5f,
            "includechildren",
            false,
            "oncomplete",
            "OnCompleteDeatnColor",
            "oncompletetarget",
            base.gameObject,
            "oncompleteparams",
            _target.CardChara.gameObject,
            "absoluteapply",
            true,
            "absolutecomplete",
            true
        }));
        yield break;
    }

    /// <summary>
    /// iTween calls this by name as the tint's oncomplete handler, so the name must match and the
    /// method stays public. It fades the character back to white over 0.7 s.
    /// </summary>
    public void OnCompleteDeatnColor(GameObject target)
    {
        iTween.ColorTo(target, iTween.Hash(new object[]
        {
            "color",
            Color.white,
            "namedcolorvalue",
            "_Color",
            "time",
            0.7f,
            "includechildren",
            false
        }));
    }

    /// <summary>
    /// The order matters. dst is activated and repopped with its HP gauge scaled to 0 so it can
    /// grow later, the formation is recomputed, and then dst is moved onto src's current position
    /// so it starts from the same spot.
    /// </summary>
    private IEnumerator DivisionEffectRoutine(Enemy src, Enemy dst)
    {
        src.Repop();
        dst.gameObject.SetActive(true);
        dst.Repop();
        dst.SetHpGuageScale(new Vector3(0f, 0f, 1f));
        EL_Singleton<EnemyManager>.GetInstance().SetupEnemyPosition(true);
        dst.gameObject.transform.localPosition = src.gameObject.transform.localPosition;
        dst.gameObject.transform.eulerAngles = Vector3.zero;
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
        
        // Creates src covers at indices 0, 1 and 2 in red, green and blue order, and dst's white
        // cover at index 0. The tween calls below address them by those indices.
        src.CreateDivisionCoverObject(new Color(1f, 0f, 0f, 0f));
        src.CreateDivisionCoverObject(new Color(0f, 1f, 0f, 0f));
        src.CreateDivisionCoverObject(new Color(0f, 0f, 1f, 0f));
        // dst's card stays hidden behind its white cover until the move ends, and is shown again
        // further down.
        dst.EnemyCard.SetActive(false);
        dst.CreateDivisionCoverObject(new Color(1f, 1f, 1f, 0f));
        src.DivisionColorTween(0, new Color(1f, 0.3f, 0.3f, 0.4f), 0.3f);
        src.DivisionColorTween(1, new Color(0.3f, 1f, 0.3f, 0.4f), 0.3f);
        src.DivisionColorTween(2, new Color(0.3f, 0.3f, 1f, 0.4f), 0.3f);
        dst.DivisionColorTween(0, new Color(1f, 1f, 1f, 0.6f), 0.8f);
        src.DivisionMoveTween(1, new Vector3(1.8f, 0f, -0.1f), 1f);
        src.DivisionMoveTween(2, new Vector3(-1.8f, 0f, -0.2f), 1f);
        yield return new WaitForSeconds(0.3f);
        src.DivisionColorTween(0, new Color(1f, 0.3f, 0.3f, 0f), 0.4f);
        src.DivisionColorTween(1, new Color(0.3f, 1f, 0.3f, 0f), 0.4f);
        src.DivisionColorTween(2, new Color(0.3f, 0.3f, 1f, 0f), 0.4f);
        yield return new WaitForSeconds(0.7f);

        // Starts the parallel routine that adds dst covers 1 and 2 at 0.18 s and 0.36 s. Its fades
        // are aimed at those indices, so dst's white cover must already be index 0.
        StartCoroutine(DivisionCompleanceRoutine(src, dst));

        src.DivisionMove(1f);
        dst.DivisionMove(1f);

        // Polls once per frame until neither enemy has an iTween component. Any other iTween left
        // on either object keeps this loop waiting.
        while (true)
        {
            iTween dstTw = dst.GetComponent<iTween>();
            iTween srcTw = src.GetComponent<iTween>();
            if (dstTw == null && srcTw == null)
            {
                break;
            }
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);
        
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GachaCircle);
        dst.EnemyCard.SetActive(true);
        dst.StartHpGuageTween(1f, 1f);
        dst.DivisionColorTween(0, new Color(1f, 1f, 1f, 0f), 0.8f);
        while (true)
        {
            if (!dst.IsDivisionCoverTweening())
            {
                break;
            }
            yield return 0;
        }
        // dst's covers are removed 0.4 s before src's, once dst's white fade has finished.
        dst.DestroyDivisionCoverObject();
        yield return new WaitForSeconds(0.4f);
        src.DestroyDivisionCoverObject();
        yield break;
    }

    /// <summary>
    /// Each gray cover belongs to dst but is re-parented next to src and starts at src's position.
    /// It then glides to dst's default position over 1 s, and the two covers are staggered by 0.18
    /// s. After another second both fade out over 0.8 s.
    /// </summary>
    private IEnumerator DivisionCompleanceRoutine(Enemy src, Enemy dst)
    {
        yield return new WaitForSeconds(0.18f);
        dst.CreateDivisionCoverObject(new Color(0.5f, 0.5f, 0.5f, 0.6f));
        GameObject cov1 = dst.GetCoverObject(1);
        cov1.transform.parent = src.transform.parent;
        cov1.transform.localPosition = src.transform.localPosition;
        iTween.MoveTo(cov1.gameObject, iTween.Hash(new object[]
        {
            "x",
            dst.GetDefaultPos().x,
            "y",
            dst.GetDefaultPos().y,
            "easetype",
            iTween.EaseType.easeInOutQuad,
            "time",
            1f
        }));
        yield return new WaitForSeconds(0.18f);
        dst.CreateDivisionCoverObject(new Color(0.5f, 0.5f, 0.5f, 0.6f));
        GameObject cov2 = dst.GetCoverObject(2);
        cov2.transform.parent = src.transform.parent;
        cov2.transform.localPosition = src.transform.localPosition;
        iTween.MoveTo(cov2.gameObject, iTween.Hash(new object[]
        {
            "x",
            dst.GetDefaultPos().x,
            "y",
            dst.GetDefaultPos().y,
            "easetype",
            iTween.EaseType.easeInOutQuad,
            "time",
            1f
        }));
        yield return new WaitForSeconds(1f);
        dst.DivisionColorTween(1, new Color(0.5f, 0.5f, 0.5f, 0f), 0.8f);
        dst.DivisionColorTween(2, new Color(0.5f, 0.5f, 0.5f, 0f), 0.8f);
        yield break;
    }

    /// <summary>
    /// Copies the first base entry in the current quest step that has this enemy's id. If none
    /// matches, it returns this.param itself, not a copy, and skips the adjustments below.
    /// </summary>
    public EnemyData CreateDivisionEnemyData()
    {
        EnemyData data = new EnemyData();
        List<EnemyData> enemyBaseList = EL_Singleton<QuestManager>.GetInstance().currentQuestStep.battleEnemyData.enemyBaseList;
        EnemyData copyData = null;
        using (List<EnemyData>.Enumerator enumerator = enemyBaseList.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                EnemyData item = enumerator.Current;
                if (item.id == this.param.id)
                {
                    copyData = EnemyData.CopyEnemyData(item);
                    break;
                }
            }
        }
        if (copyData == null)
        {
            return this.param;
        }
        data.SetEnemyData(copyData);
        data.SetEnemyReference(this.param);
        data.SetCardRefelence(this.param);
        // When additionalTurn is 0 or more, the turn counter is reset to full and the extra turns
        // and the Weaken flag are cleared. Example: turn 3 and currentTurn 1 give currentTurn 3.
        if (data.additionalTurn >= 0)
        {
            data.currentTurn = data.turn;
            data.additionalTurn = 0;
            data.status &= ~Enemy.Status.Weaken;
        }
        data.preemptiveAttack = false;
        return data;
    }

    /// <summary>
    /// Unlike RaidSkillInvokeEffect, the scale is fixed at 0.015 in every mode, and the name label
    /// always targets this enemy. The effect and the label are each destroyed by a 1 s delay.
    /// </summary>
    public void StartDivision()
    {
        GameObject effect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        GameManager gameMan = EL_Singleton<GameManager>.I;
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
        {
            effect.transform.parent = RaidEnemyCtrl.GetRaidSkillTrans();
        }
        else
        {
            effect.transform.parent = base.transform;
        }
        effect.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        effect.transform.localScale = new Vector3(0.015f, 0.015f, 1f);
        effect.transform.rotation = base.transform.rotation;
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);
        UnityEngine.Object.Destroy(effect.gameObject, 1f);

        GameObject skillname = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
        EnemySkillEffect nameEffect = skillname.GetComponent<EnemySkillEffect>();
        nameEffect.SetTarget(base.transform);
        nameEffect.SetText(GameString.GetString("ENEMY_SKILL_Division"));
        UnityEngine.Object.Destroy(nameEffect.gameObject, 1f);
    }

    /// <summary>
    /// Tweens a value from the current local position to defaultPos, and OnDivisionMove applies it
    /// each update. The iTween component this adds is what DivisionEffectRoutine waits on.
    /// </summary>
    public void DivisionMove(float time)
    {
        iTween.ValueTo(base.gameObject, iTween.Hash(
            "from", this.gameObject.transform.localPosition,
            "to", this.defaultPos,
            "time", time,
            "delay", 0f,
            "easetype", iTween.EaseType.easeInOutQuad,
            "onupdate", "OnDivisionMove",
            "absoluteapply", true));
    }

    /// <summary>
    /// The method name must match the "onupdate" string, because iTween invokes it by name.
    /// </summary>
    void OnDivisionMove(Vector3 value_)
    {
        base.gameObject.transform.localPosition = value_;
    }
}
