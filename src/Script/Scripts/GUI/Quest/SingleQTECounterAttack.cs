/*
 * Runs a counter-attack for a single QTE by turning each skill in the QTE data's counter list into
 * a Work entry whose handler acts on every living enemy. Initialize builds the entries in list
 * order, so a command's target number (1-based, or 0 for all) picks entries by their position in
 * that list. Handlers report completion through a callback, and IsPlayingAction reports true while
 * any entry still waits on one. Chain counts rise through AddChain from AddChain-condition skills
 * and from chain-slash hits. When the effect object exists, effects and timed waits are played;
 * otherwise the work happens without visuals.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleQTECounterAttack : SingleQTECounterAttackBase
{
    /// <summary>
    /// Links one counter skill to its handler; the parent reference lets it raise the chain count
    /// on the owning component.
    /// </summary>
    private class Work {
        public SingleQTECounterAttack parent;
        public SkillData skillData;
        public System.Action<SkillData, string[], System.Action> onAction;
        /// <summary>
        /// True from the moment the handler starts until its completion callback runs;
        /// IsPlayingAction polls this flag.
        /// </summary>
        public bool isPlaying;

        /// <summary>
        /// Does nothing when no handler was assigned, so a skill type the switch in Initialize does
        /// not map also never adds chains. isPlaying is set before the call because a handler that
        /// finishes at once clears it inside the call. The AddChain condition is applied right
        /// after the handler starts, not after it completes.
        /// </summary>
        public void Action(string[] commands)
        {
            if (onAction != null) {
                isPlaying = true;
                onAction(skillData,commands,()=> {
                    isPlaying = false;
                });

                if (skillData.condition == (int)SkillData.Condition.AddChain) {
                    parent.AddChain(skillData.conditionParam);
                }
            }
        }
    }

    /// <summary>
    /// One entry per counter skill, in the same order as the QTE data's counter list.
    /// </summary>
    private List<Work> m_workList = new List<Work>();

    public override void Initialize(SingleQteData qteData)
    {
        base.Initialize(qteData);

        // A null counter list leaves the work list empty, so every later OnAction call does
        // nothing.
        if (qteData.counterSkillList != null)
        {
            int num = m_qteData.counterSkillList.Count;
            bool exists_chain_slash = false;

            for (int i = 0; i < num; ++i)
            {
                SkillData skillData = m_qteData.counterSkillList[i];

                System.Action<SkillData, string[], System.Action> onAction = null;

                // Types without a case keep a null handler but still get a Work entry, so the
                // positions used by target numbers stay aligned with the list.
                switch((SkillData.Type)skillData.type)
                {
                    case SkillData.Type.Attack: onAction = OnAction_Attack; break;
                    case SkillData.Type.Dispel: onAction = OnAction_Dispel; break;
                    case SkillData.Type.Slowly: onAction = OnAction_Slowly; break;
                    case SkillData.Type.Poison: onAction = OnAction_Poison; break;
                    case SkillData.Type.WeakenAttack: onAction = OnAction_Weaken; break;
                    case SkillData.Type.DeathWarrant: onAction = OnAction_Death; break;
                    case SkillData.Type.NonAttrAttack: onAction = OnAction_NonAttrAttack; break;
                    case SkillData.Type.ChainSlash: onAction = OnAction_ChainSlash; exists_chain_slash = true; break;
                }

                Work work = new Work();

                work.parent = this;
                work.skillData = skillData;
                work.onAction = onAction;

                m_workList.Add(work);

                // An AddChain condition needs the chain display as much as a ChainSlash skill
                // does, so either one triggers the setup below.
                if (skillData.condition == (int)SkillData.Condition.AddChain) {
                    exists_chain_slash = true;
                }
            }

            if (exists_chain_slash) {
                SetupChainObject();
            }
        }
    }

    /// <summary>
    /// commands[1] is parsed with int.Parse, so a missing or non-numeric value throws. Example:
    /// commands {"SPACTION","2"} runs only the second entry, {"SPACTION","0"} runs all of them, and
    /// an out-of-range number is ignored.
    /// </summary>
    protected override void OnAction(string[] commands)
    {
        int targetIndex = int.Parse(commands[1]);

        if (targetIndex == 0) {
            for (int i = 0, imax = m_workList.Count; i < imax; ++i) {
                m_workList[i].Action(commands);
            }

        } else {
            int index = targetIndex - 1;

            if (0 <= index && index < m_workList.Count) {
                m_workList[index].Action(commands);
            }
        }
    }

    /// <summary>
    /// True while any entry's handler has not yet called back; an empty list gives false.
    /// </summary>
    protected override bool IsPlayingAction
    {
        get {
            for (int i = 0, imax = m_workList.Count; i < imax; ++i) {
                if (m_workList[i].isPlaying) {
                    return true;
                }
            }

            return false;
        }
    }

    private void OnAction_Attack(SkillData skillData, string[] commands, System.Action onComplete)
    {
        // The first element with a positive value wins in the order fire, water, thunder, dark,
        // light; e.g. water 3 and light 2 gives 1. With none positive it stays -1.
        int attr = -1;

        if (skillData.fire > 0) {
            attr = 0;

        } else if (skillData.water > 0) {
            attr = 1;

        } else if (skillData.thunder > 0) {
            attr = 2;

        } else if (skillData.dark > 0) {
            attr = 3;

        } else if (skillData.light > 0) {
            attr = 4;
        }

        int damage = m_qteData.counterDamage;

        // Example: counterDamage 1000 with a percentage param of 150 gives 1500; with
        // AbsoluteValue the param replaces counterDamage outright.
        if (skillData.paramType == (int)SkillData.ParamType.AbsoluteValue) {
            damage = skillData.param;

        } else {
            damage = (int)(damage * skillData.param * 0.01f);
        }

        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            // Without an element the damage goes in as external constant damage; with one it is
            // first adjusted against the enemy's own element.
            if (attr == -1) {
                Enemy.Damage e_damage = new Enemy.Damage();
                e_damage.attr = attr;
                e_damage.val = damage;

                enemy.AddExternalConstDamage(e_damage, true);

            } else {
                int calc_damage = Utils.CalculateSingleQTEDamageWithAttr(damage, attr, enemy.GetAttr());

                enemy.AddDamageWithContractDamage(
                    null,
                    calc_damage,
                    attr,
                    Card.AttackType.All,
                    false,
                    -1,
                    false,
                    0,
                    0,
                    false,
                    false
                );
            }
        }

        onComplete();
    }

    private void OnAction_Dispel(SkillData skillData, string[] commands, System.Action onComplete)
    {
        // A param of 0 becomes -1 through the OR, since 0 | -1 is -1; any other value is passed on
        // unchanged.
        int num = skillData.param;

        if (num == 0) {
            num |= -1;
        }

        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            // With the effect object present the dispel goes through the attack path; otherwise
            // the state is set directly.
            if(m_effectObj != null) {
                enemy.OnAttackDispel(num, null);
            }
            else{
                enemy.SetDispel(num);
            }
        }

        onComplete();
    }

    private void OnAction_Slowly(SkillData skillData, string[] commands, System.Action onComplete)
    {
        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            // Enemies that are already slowed are skipped, so an existing slow is not overwritten.
            if (enemy.IsDead() || enemy.IsAbnormalStatus(Enemy.Status.Slowly)) {
                continue;
            }

            enemy.SetSlowly(skillData.param);
            // Refreshes the enemy's turn display after its slow has been set.
            enemy.RefreshAttackTurnSpr();

            if (m_effectObj != null)
            {
                enemy.PlaySlowlyEffect();
            }
        }

        onComplete();
    }

    private void OnAction_Poison(SkillData skillData, string[] commands, System.Action onComplete)
    {
        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            enemy.SetupBuff(
                Enemy.BuffType.Poison,
                skillData.param,
                skillData.paramType,
                31,
                skillData.param3
            );

            if (m_effectObj != null) {
                enemy.SetupPoisonEffect();
            }
        }

        onComplete();
    }

    private void OnAction_Weaken(SkillData skillData, string[] commands, System.Action onComplete)
    {
        Enemy[] enemies = EnemyManager.GetInstance().enemys;
        int num = enemies.Length;

        // Counts living enemies whose weaken coroutine is still running. Both lambdas capture the
        // same variable, so each finished coroutine lowers the value the condition below reads.
        int count = 0;
        for (int i = 0; i < num; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            count++;

            StartCoroutine(PlayWeaken(skillData, enemy, () => {
                count--;
            }));
        }

        // onComplete is handed over together with the count > 0 condition instead of being called
        // here, because the buffs are applied inside coroutines.
        StartCoroutine(Utils.WaitForUpdateFunction(()=>{
            return count > 0;
        },onComplete));
    }

    /// <summary>
    /// With the effect object present, two effects play one second apart and the buff is applied
    /// about two seconds after the call. Without it, the buff is applied at once in the first step.
    /// </summary>
    private System.Collections.IEnumerator PlayWeaken(SkillData skillData, Enemy enemy, System.Action onComplete)
    {
        if (m_effectObj != null) {
            string key = Utils.MakeSingleQteEffectString(m_qteData.otherAssetNames["b"]);

            var eff_Holder = BattleSkillManager.I.SkillHolderList[key];

            GameObject obj = Instantiate(eff_Holder.Resource) as GameObject;
            Transform trans = obj.transform;

            Vector3 pos = enemy.transform.position;
            pos.z -= 0.5f;

            trans.position = pos;

            VoteResultEffAudioCtrl audioCtrl = obj.AddComponent<VoteResultEffAudioCtrl>();

            if (audioCtrl != null) {
                audioCtrl.AdjustVolume();
            }
            
            Utils.AttachNotifyObject(obj,gameObject,true);

            yield return new WaitForSeconds(1f);

            key = Utils.MakeSingleQteEffectString(m_qteData.otherAssetNames["c"]);

            eff_Holder = BattleSkillManager.I.SkillHolderList[key];

            obj = Instantiate(eff_Holder.Resource) as GameObject;
            trans = obj.transform;

            Vector3 target = enemy.transform.position;

            // Shifts the second effect a tenth of the way toward x = 0; e.g. an enemy at x = 3
            // gets the effect at x = 2.7.
            float offset = -target.x / 10f;

            trans.position = new Vector3(
                target.x + offset,
                target.y,
                target.z - 0.5f
            );

            audioCtrl = obj.AddComponent<VoteResultEffAudioCtrl>();

            if (audioCtrl != null) {
                audioCtrl.AdjustVolume();
            }
            
            Utils.AttachNotifyObject(obj,gameObject,true);

            yield return new WaitForSeconds(1f);
        }

        // In this buff the value comes from param3 and the last argument from param2, the reverse
        // of the poison setup.
        enemy.SetupBuff(
            Enemy.BuffType.AttrWeaken,
            skillData.param3,
            skillData.paramType,
            skillData.MakeAttributeBit(),
            skillData.param2
        );

        onComplete();
    }

    private void OnAction_Death(SkillData skillData, string[] commands, System.Action onComplete)
    {
        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            // Enemies with a featureType of 1 or more are left alive.
            if (enemy.param.featureType >= 1) {
                continue;
            }

            enemy.ForceDie(true);
        }

        onComplete();
    }

    /// <summary>
    /// Damage is computed as in OnAction_Attack but always dealt without an element.
    /// </summary>
    private void OnAction_NonAttrAttack(SkillData skillData, string[] commands, System.Action onComplete)
    {
        int damage = m_qteData.counterDamage;

        if (skillData.paramType == (int)SkillData.ParamType.AbsoluteValue) {
            damage = skillData.param;

        } else {
            damage = (int)(damage * skillData.param * 0.01f);
        }

        Enemy[] enemies = EnemyManager.GetInstance().enemys;

        for (int i = 0, imax = enemies.Length; i < imax; ++i) {
            Enemy enemy = enemies[i];

            if (enemy.IsDead()) {
                continue;
            }

            enemy.AddSSNonAttrAttackDamage(null,damage, -1, Card.AttackType.Single, true);
        }

        onComplete();
    }

    private void OnAction_ChainSlash(SkillData skillData, string[] commands, System.Action onComplete)
    {
        int attr = -1;

        if (skillData.fire > 0) {
            attr = 0;

        } else if (skillData.water > 0) {
            attr = 1;

        } else if (skillData.thunder > 0) {
            attr = 2;

        } else if (skillData.dark > 0) {
            attr = 3;

        } else if (skillData.light > 0) {
            attr = 4;
        }

        // commands[2], when present, gives the total time spread over the hits. A missing,
        // unparsable or non-positive value falls back to the rest of the effect animation; e.g. a
        // clip 3 s long at 1.2 s gives 1.8 s.
        float time = 0f;

        int index = 2;

        if (index < commands.Length) {
            float.TryParse(commands[index],out time);
        }

        if (time <= 0f) {
            time = GetAnimationLength() - GetCurrentAnimationTime();
        }

        int damage = m_qteData.counterDamage;

        if (skillData.paramType == (int)SkillData.ParamType.AbsoluteValue) {
            damage = skillData.param;

        } else {
            damage = (int)(damage * skillData.param * 0.01f);
        }

        StartCoroutine(PlayChainSlash(
            damage,
            attr,
            skillData.param2,
            skillData.param3,
            time,
            onComplete
        ));
    }

    /// <summary>
    /// Deals damage attackNum times to every living enemy and spreads chainNum chains over those
    /// hits. Time is measured from the first hit to the last, so there are attackNum - 1 waits.
    /// </summary>
    private System.Collections.IEnumerator PlayChainSlash(int damage, int attr, int attackNum, int chainNum, float time, System.Action onComplete)
    {
        var l_EnemyList = EnemyManager.I.enemys;

        float addChain = (float)chainNum / attackNum;
        float tempChain = 0f;

        // Example: time 2 s with 5 hits gives a wait of 0.5 s between hits. With one hit or fewer
        // there is nothing to wait between.
        YieldInstruction ins = (attackNum <= 1) ? null : new WaitForSeconds(time / (attackNum - 1));

        for (int i = 0; i < attackNum; ++i) {
            // Iterates up to EnemyNum rather than the array length and reads the enemy list
            // fetched before the loop.
            for (int j = 0; j < EnemyManager.I.EnemyNum; ++j) {
                var l_Enemy = l_EnemyList[j];

                if (l_Enemy.IsDead()) {
                    continue;
                }

                if (attr == -1) {
                    l_Enemy.AddSSNonAttrAttackDamage(null, damage, attr, Card.AttackType.Single, true);

                } else {
                    l_Enemy.AddDamageWithContractDamage(
                        null,
                        damage,
                        attr,
                        Card.AttackType.Single,
                        true,
                        -1,
                        false,
                        0,
                        0,
                        false,
                        false
                    );
                }
            }

            // Carries fractional chains between hits so the total reaches chainNum. Example:
            // chainNum 5, attackNum 2 gives 2.5. The first hit adds 2 and carries 0.5; the second
            // hit reaches 1.0, adds 3 and resets the carry.
            tempChain += addChain % 1f; 
            AddChain((int)addChain + (int)tempChain);
            tempChain %= 1f; 

            // Waits only between hits and only when the effect object exists, so without it all
            // hits land in one frame.
            if (i + 1 < attackNum && m_effectObj != null) {
                yield return ins;
            }
        }

        onComplete();
    }
}
