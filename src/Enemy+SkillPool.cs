/*
 * Runs enemy skills as Unity coroutines, along with one passive counter. Overheat's two attack
 * styles load effect bundles and attach beam and hit effects. They deal param1 rounds of damage to
 * the chosen cards, then put an Overheat buff on the attacking enemy and play one weakening effect
 * per attribute bit. PanelChange steps the QuizManager through showing, re-attributing and
 * rotating the genre panels, keeping the battle camera in shake-only mode. Poison waits until
 * every effect-ball callback has run before setting poison buffs on the cards. PowerUp buffs
 * either the caster or every living enemy, and Predation only keeps an action counter. Every path
 * through each active coroutine ends with m_enemy.SkillFinish().
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class Enemy : Character {
    private partial class EnemySkill_Overheat : EnemySKillBase
    {
        /// <summary>
        /// Single-target style of Overheat. The skill invoke effect, bundle setup and looping
        /// effects come first, then one looping beam and hit effect per target. Then up to param1
        /// damage rounds run against cards that still have HP. All looping effects are destroyed,
        /// the Overheat buff goes on the caster, and the weakening effects must finish before the
        /// skill ends.
        /// </summary>
        public IEnumerator NormalAttack()
        {
            //-------------------------
            // Create map
            //-------------------------
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(State.Skill);
            // StartCoroutine is not yielded here, so the invoke effect plays alongside the setup
            // below instead of delaying it.
            m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            BattleSkillManager btlSkillMan = EL_Singleton<BattleSkillManager>.GetInstance();
            // The resource list is rebuilt for this skill. The Overheat asset is added only when
            // the manager does not already hold it, followed by one entry per attribute bit of the
            // skill.
            btlSkillMan.ClearBundleResourceList();
            string assetName0 = "EF_EN_OverHeat_Single_xe64u96j";
            if (!btlSkillMan.HasBundleObject(assetName0))
            {
                btlSkillMan.MakeESBundleResourceList(assetName0);
            }
            MakeWeakenAttrBundleResourceList(skill.MakeAttributeFlag());
            // SearchAndInstantiate can return null, so this looping effect is optional. When it
            // exists, it is parented to the enemy's invoke-skill transform at local zero so it
            // stays on the caster until it is destroyed after the rounds.
            GameObject mhgObject = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Mhg_Loop");
            if (mhgObject != null) {
                Transform mhgObjectTransform = mhgObject.transform;
                mhgObjectTransform.SetParent(m_enemy.GetInvokeSkillEffectTransform());
                mhgObjectTransform.localPosition = Vector3.zero;
            }
            yield return new WaitForSeconds(0.5f);

            //-------------------------
            // Get targets
            //-------------------------
            Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, true);
            // The GetTargets result is copied into a new list so the pruning loop below can remove
            // cards from it.
            List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));
            // This is a second reference to the same list, not a copy. Removing a card through
            // remainingTargets also shrinks targets, but the effect arrays below are sized before
            // any removal.
            List<Card> remainingTargets = targets;

            //-------------------------
            // Effect
            //-------------------------
            GameObject[] beamObjectArray = new GameObject[targets.Count];
            // Both arrays keep their per-target effects until the destroy step after the rounds.
            // An entry stays null when instantiation failed, which is why the destroy loops check
            // each slot.
            GameObject[] hitEffectArray = new GameObject[targets.Count];
            for (int i = 0; i < targets.Count; ++i)
            {
                GameObject beam = GenerateAttackEffect(targets[i]);
                beamObjectArray[i] = beam;
                GameObject hitEffect = GenerateAttackHitEffect(targets[i]);
                hitEffectArray[i] = hitEffect;
            }
            yield return new WaitForSeconds(0.5f);

            // param1 is the number of damage rounds. For example, param1 = 3 allows rounds 0, 1
            // and 2, and round 2 also spawns the ending effects. With param1 <= 0 no damage is
            // dealt and cleanup follows immediately.
            for (int i = 0; i < skill.param1; ++i)
            {
                // 前回の攻撃でHPが0になったカードを除外
                for (int j = 0; j < remainingTargets.Count; )
                {
                    // j advances only when nothing was removed, because Remove shifts later cards
                    // down one slot. With [A (0 HP), B], A is removed at j = 0 and B, now at index
                    // 0, is checked next.
                    Card target = remainingTargets[j];
                    if (target.param.currentHp <= 0)
                    {
                        remainingTargets.Remove(target);
                        continue;
                    }
                    ++j;
                }
                if (remainingTargets.Count <= 0)
                {
                    // When every target is down, the remaining rounds are skipped, including the
                    // last round that would have spawned the ending beam and hit-out effects.
                    break;
                }

                // Attack
                foreach (Card target in remainingTargets)
                {
                    // Only the final round spawns the one-shot ending beam and hit-out effects,
                    // and only on cards still alive at that point.
                    if (i == skill.param1 - 1)
                    {
                        GenerateAttackEndEffect(target);
                        GenerateAttackHitOutEffect(target);
                    }
                    // ダメージ計算
                    float percentage = skill.param2 / 100.0f;
                    // A fresh random factor is drawn for every target in every round, so each hit
                    // can differ.
                    float random = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
                    // The caster's attack, skill.param1, the percentage and both attributes feed
                    // the shared damage formula. The result is then raised by the caster's
                    // power-up state.
                    int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, percentage, 0, m_enemy.param.attr, target.GetAttr(), random, false);
                    // パワーアップを加算
                    damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
                    // Damage
                    target.AddDamage(
                        m_enemy.param.attr,
                        damage,
                        hit: false,
                        plus: true,
                        attacker: m_enemy,
                        addGauge: true,
                        critical: false,
                        invokeBullet: true,
                        isFixedDamage: false,
                        addMaterialValue: true,
                        invokeOnVision: false
                    );
                }
                // After each round the coroutine waits DEFAULT_CAMSHAKE_RANGE seconds before the
                // next pruning pass.
                yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
            }

            //-------------------------
            // Effect destroy
            //-------------------------
            for (int i = 0; i < beamObjectArray.Length; ++i) {
                // Only slots whose effect was actually created are destroyed. A null slot means
                // instantiation failed earlier.
                if (beamObjectArray[i] != null) {
                    GameObject.Destroy(beamObjectArray[i]);
                }
            }
            beamObjectArray = null;
            for (int i = 0; i < hitEffectArray.Length; ++i) {
                if (hitEffectArray[i] != null) {
                    GameObject.Destroy(hitEffectArray[i]);
                }
            }
            hitEffectArray = null;
            if (mhgObject != null) {
                GameObject.Destroy(mhgObject);
            }
            // The outgoing effect replaces the looping one on the same transform, placed at local
            // z = -1.
            GameObject mhgOutObject = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Mhg_Out");
            if (mhgOutObject != null) {
                Transform mhgObjectTransform = mhgOutObject.transform;
                mhgObjectTransform.SetParent(m_enemy.GetInvokeSkillEffectTransform());
                mhgObjectTransform.localPosition = new Vector3(0f, 0f, -1f);
            }
            yield return new WaitForSeconds(1.0f);

            //-------------------------
            // Debuff
            //-------------------------
            int attrBit = skill.MakeAttributeFlag();
            // The buff lands on the caster itself. It takes param3 as its value, param4 as its
            // turn count and the skill's attribute bits, with every other field zeroed.
            m_enemy.SetupBuff(
                type: BuffType.Overheat,
                param: skill.param3,
                paramType: skill.paramType,
                attrBit: attrBit,
                numTurn: skill.param4,
                stack: 0,
                defDown: 0,
                useMaxSp: 0,
                aver: 0,
                dir: 0,
                revival: 0,
                seNo: -1,
                lowRatio: false
            );
            // Yielding on this coroutine holds the skill open until every weakening-attribute
            // effect has played, one second per set bit.
            yield return m_enemy.StartCoroutine(GenerateWeakenAttrEffect(attrBit));

            yield return new WaitForSeconds(0.2f);
            m_enemy.SkillFinish();
            yield break;
        }

        /// <summary>
        /// Multiple-target style of Overheat. Unlike NormalAttack, targets come from
        /// CharactersToCards with false, and hit effects are spawned 0.1 s apart. No target is
        /// removed from the list; a card at 0 HP simply takes no damage that hit. The final round
        /// removes the beam and each card's hit loop just before that card's last hit.
        /// </summary>
        public IEnumerator MultipleAttack()
        {
            //-------------------------
            // Create map
            //-------------------------
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(State.Skill);
            m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            BattleSkillManager btlSkillMan = EL_Singleton<BattleSkillManager>.GetInstance();
            btlSkillMan.ClearBundleResourceList();
            string assetName0 = "EF_EN_OverHeat_Multiple_awzro4nj";
            if (!btlSkillMan.HasBundleObject(assetName0))
            {
                btlSkillMan.MakeESBundleResourceList(assetName0);
            }
            MakeWeakenAttrBundleResourceList(skill.MakeAttributeFlag());
            GameObject mhgObject = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Beam");
            if (mhgObject != null) {
                Transform mhgObjectTransform = mhgObject.transform;
                mhgObjectTransform.SetParent(m_enemy.GetInvokeSkillEffectTransform());
                mhgObjectTransform.localPosition = Vector3.zero;
            }
            yield return new WaitForSeconds(0.6f);

            //-------------------------
            // Get targets
            //-------------------------
            Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, false);
            List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));

            //-------------------------
            // Effect
            //-------------------------
            GameObject[] hitEffectArray = new GameObject[targets.Count];
            for (int i = 0; i < targets.Count; ++i)
            {
                Card target = targets[i];
                GameObject effect = GenerateMultiAttackHitEffect(target);
                hitEffectArray[i] = effect;
                yield return new WaitForSeconds(0.1f);
            }

            // Timing grows with both counts. With param1 = 2 and 3 targets there are six 0.1 s
            // waits (0.6 s), followed by the 1 s wait after the loop. Dead cards still take their
            // 0.1 s wait.
            for (int i = 0; i < skill.param1; ++i)
            {
                for (int j = 0; j < targets.Count; ++j)
                {
                    Card target = targets[j];

                    // In the last round, each target's hit loop is destroyed and its out effect
                    // spawned whether or not the card is still alive.
                    if (i == skill.param1 - 1)
                    {
                        if (mhgObject != null)
                        {
                            GameObject.Destroy(mhgObject);
                        }
                        if (hitEffectArray[j] != null)
                        {
                            GameObject.Destroy(hitEffectArray[j]);
                        }
                        GenerateMultiAttackHitOutEffect(target);
                    }

                    // Hpが0のカードは除外する
                    if (target.param.currentHp > 0)
                    {
                        // ダメージ計算
                        float percentage = skill.param2 / 100.0f;
                        float random = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
                        int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, percentage, 0, m_enemy.param.attr, target.GetAttr(), random, false);
                        // パワーアップを加算
                        damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
                        // Damage
                        target.AddDamage(
                            m_enemy.param.attr,
                            damage,
                            hit: false,
                            plus: true,
                            attacker: m_enemy,
                            addGauge: (i == 0),
                            critical: true,
                            invokeBullet: true,
                            isFixedDamage: false,
                            addMaterialValue: true,
                            invokeOnVision: false
                        );
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return new WaitForSeconds(1.0f);

            //-------------------------
            // Debuff
            //-------------------------
            int attrBit = skill.MakeAttributeFlag();
            m_enemy.SetupBuff(
                type: BuffType.Overheat,
                param: skill.param3,
                paramType: skill.paramType,
                attrBit: attrBit,
                numTurn: skill.param4,
                stack: 0,
                defDown: 0,
                useMaxSp: 0,
                aver: 0,
                dir: 0,
                revival: 0,
                seNo: -1,
                lowRatio: false
            );
            yield return m_enemy.StartCoroutine(GenerateWeakenAttrEffect(attrBit));

            yield return new WaitForSeconds(0.2f);
            m_enemy.SkillFinish();
            yield break;
        }

        /// <summary>
        /// Registers one weakening-effect bundle per set bit in the five lowest bits. For example,
        /// attrBit = 5 (1 | 4) adds the Fire and Thunder bundles. Higher bits are ignored.
        /// GenerateWeakenAttrEffect later instantiates these same asset names.
        /// </summary>
        private void MakeWeakenAttrBundleResourceList(int attrBit)
        {
            if ((attrBit & 1) > 0)
            {
                EL_Singleton<BattleSkillManager>.I.MakeESBundleResourceList("EF_EN_WeakenAttr_Fire_woapymhn");
            }
            if ((attrBit & 2) > 0)
            {
                EL_Singleton<BattleSkillManager>.I.MakeESBundleResourceList("EF_EN_WeakenAttr_Water_9xfodjk4");
            }
            if ((attrBit & 4) > 0)
            {
                EL_Singleton<BattleSkillManager>.I.MakeESBundleResourceList("EF_EN_WeakenAttr_Thunder_h5trbvjc");
            }
            if ((attrBit & 8) > 0)
            {
                EL_Singleton<BattleSkillManager>.I.MakeESBundleResourceList("EF_EN_WeakenAttr_Dark_vwmpx8ga");
            }
            if ((attrBit & 16) > 0)
            {
                EL_Singleton<BattleSkillManager>.I.MakeESBundleResourceList("EF_EN_WeakenAttr_Light_d9dsx73i");
            }
        }

        /// <summary>
        /// Places a looping beam on the invoke-skill transform, aimed at the target card. The
        /// card's position is projected to the screen through the UI camera, then back into world
        /// space through the battle camera. The result keeps only that x, with y forced to 0 and z
        /// to -5. Returns null when the beam cannot be instantiated.
        /// </summary>
        private GameObject GenerateAttackEffect(Card target)
        {
            GameManager I = EL_Singleton<GameManager>.I;
            Vector3 screenPos = I.UICamera.WorldToScreenPoint(target.transform.position);
            // ScreenToWorldPoint treats z as a distance from the camera. -5 minus the camera z
            // means a battle camera at z = -20 gets a distance of 15.
            screenPos.z = -5.0f - I.BattleCamera.transform.position.z;
            Vector3 wPos = I.BattleCamera.ScreenToWorldPoint(screenPos);
            Vector3 targetPos = new Vector3(wPos.x, 0.0f, -5.0f);
            Transform viTransform = m_enemy.GetInvokeSkillEffectTransform();
            Vector3 effectPos = viTransform.position;
            // The direction runs from the effect origin to the projected target point.
            // LookRotation then turns the beam to face the card.
            Vector3 effectDirection = new Vector3(targetPos.x - effectPos.x, targetPos.y - effectPos.y, targetPos.z - effectPos.z);

            GameObject beamObject = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Beam_Loop");
            if (beamObject != null)
            {
                m_enemy.AttachEnemySkillAnimationEventListenr(beamObject);
                Transform beamTransform = beamObject.transform;
                beamTransform.parent = viTransform;
                beamTransform.position = effectPos;
                beamTransform.rotation = Quaternion.LookRotation(effectDirection);
                // A child named "SE" carries the sound, played through PlaySEByAwake only when
                // SoundManager is valid. If that child is missing, the beam is silent.
                Transform SETransform = beamTransform.FindChild("SE");
                if (SETransform != null && EL_Singleton<SoundManager>.IsValid())
                {
                    EL_Singleton<SoundManager>.I.PlaySEByAwake(SETransform.gameObject);
                }
            }
            return beamObject;
        }

        /// <summary>
        /// Same aiming as GenerateAttackEffect, but spawns the one-shot outgoing beam. It is not
        /// returned, so nothing here destroys it.
        /// </summary>
        private void GenerateAttackEndEffect(Card target)
        {
            GameManager I = EL_Singleton<GameManager>.I;
            Vector3 screenPos = I.UICamera.WorldToScreenPoint(target.transform.position);
            screenPos.z = -5.0f - I.BattleCamera.transform.position.z;
            Vector3 wPos = I.BattleCamera.ScreenToWorldPoint(screenPos);
            Vector3 targetPos = new Vector3(wPos.x, 0.0f, -5.0f);
            Transform viTransform = m_enemy.GetInvokeSkillEffectTransform();
            Vector3 effectPos = viTransform.position;
            Vector3 effectDirection = new Vector3(targetPos.x - effectPos.x, targetPos.y - effectPos.y, targetPos.z - effectPos.z);

            GameObject beamObject = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Beam_Out");
            if (beamObject != null)
            {
                m_enemy.AttachEnemySkillAnimationEventListenr(beamObject);
                Transform beamTransform = beamObject.transform;
                beamTransform.parent = viTransform;
                beamTransform.position = effectPos;
                beamTransform.rotation = Quaternion.LookRotation(effectDirection);
                Transform SETransform = beamTransform.FindChild("SE");
                if (SETransform != null && EL_Singleton<SoundManager>.IsValid())
                {
                    EL_Singleton<SoundManager>.I.PlaySEByAwake(SETransform.gameObject);
                }
            }
        }

        /// <summary>
        /// Looping hit effect parented to the card at local z = -20 (Vector3.back * 20), with its
        /// optional "SE" sound. It is returned so NormalAttack can destroy it after the rounds.
        /// </summary>
        private GameObject GenerateAttackHitEffect(Card target)
        {
            GameObject hitLoop = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Single_CharaHit_loop");
            if (hitLoop != null)
            {
                Transform hitTransform = hitLoop.transform;
                hitTransform.parent = target.transform;
                hitTransform.localPosition = Vector3.back * 20f;
                Transform SETransform = hitTransform.FindChild("SE");
                if (SETransform != null && EL_Singleton<SoundManager>.IsValid())
                {
                    EL_Singleton<SoundManager>.I.PlaySEByAwake(SETransform.gameObject);
                }
            }
            return hitLoop;
        }

        /// <summary>
        /// One-shot counterpart of the hit loop, placed at the card's local origin and not tracked
        /// for destruction.
        /// </summary>
        private void GenerateAttackHitOutEffect(Card target)
        {
            GameObject hitLoop = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Single_CharaHit_out");
            if (hitLoop != null)
            {
                Transform hitTransform = hitLoop.transform;
                hitTransform.parent = target.transform;
                hitTransform.localPosition = Vector3.zero;
                Transform SETransform = hitTransform.FindChild("SE");
                if (SETransform != null && EL_Singleton<SoundManager>.IsValid())
                {
                    EL_Singleton<SoundManager>.I.PlaySEByAwake(SETransform.gameObject);
                }
            }
        }

        /// <summary>
        /// Multiple-style hit loop on the card's local origin. Unlike the single-style effects, it
        /// looks for no "SE" child and plays no sound.
        /// </summary>
        private GameObject GenerateMultiAttackHitEffect(Card target)
        {
            GameObject hitLoop = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Multiple_CharaHit_loop");
            if (hitLoop != null)
            {
                Transform hitTransform = hitLoop.transform;
                hitTransform.parent = target.transform;
                hitTransform.localPosition = Vector3.zero;
            }
            return hitLoop;
        }

        /// <summary>
        /// One-shot multiple-style hit-out effect at the card's local origin. It is not returned or
        /// tracked.
        /// </summary>
        private void GenerateMultiAttackHitOutEffect(Card target)
        {
            GameObject hitLoop = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("Multiple_CharaHit_out");
            if (hitLoop != null)
            {
                Transform hitTransform = hitLoop.transform;
                hitTransform.parent = target.transform;
                hitTransform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Plays the weakening effects in the fixed order Fire, Water, Thunder, Dark, Light,
        /// waiting 1 s after each set bit even when instantiation failed. attrBit = 0 returns at
        /// once. The enemy position is read once, so all effects share the same spot.
        /// </summary>
        private IEnumerator GenerateWeakenAttrEffect(int attrBit)
        {
            Vector3 targetPosition = m_enemy.transform.position;
            // The offset shifts the effect a tenth of the way toward x = 0. An enemy at x = 30
            // gets offset -3, so its effect appears at x = 27.
            float offset = -(m_enemy.transform.position.x / 10f);
            if ((attrBit & 1) > 0)
            {
                GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Fire_woapymhn");
                if (effect != null)
                {
                    m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                    effect.transform.position = new Vector3(
                        targetPosition.x + offset,
                        targetPosition.y,
                        targetPosition.z
                    );
                }
                yield return new WaitForSeconds(1.0f);
            }
            if ((attrBit & 2) > 0)
            {
                GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Water_9xfodjk4");
                if (effect != null)
                {
                    m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                    effect.transform.position = new Vector3(
                        targetPosition.x + offset,
                        targetPosition.y,
                        targetPosition.z
                    );
                }
                yield return new WaitForSeconds(1.0f);
            }
            if ((attrBit & 4) > 0)
            {
                GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Thunder_h5trbvjc");
                if (effect != null)
                {
                    m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                    effect.transform.position = new Vector3(
                        targetPosition.x + offset,
                        targetPosition.y,
                        targetPosition.z
                    );
                }
                yield return new WaitForSeconds(1.0f);
            }
            if ((attrBit & 8) > 0)
            {
                GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Dark_vwmpx8ga");
                if (effect != null)
                {
                    m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                    effect.transform.position = new Vector3(
                        targetPosition.x + offset,
                        targetPosition.y,
                        targetPosition.z
                    );
                }
                yield return new WaitForSeconds(1.0f);
            }
            if ((attrBit & 16) > 0)
            {
                GameObject effect = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Light_d9dsx73i");
                if (effect != null)
                {
                    m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                    effect.transform.position = new Vector3(
                        targetPosition.x + offset,
                        targetPosition.y,
                        targetPosition.z
                    );
                }
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    /// <summary>
    /// 新・属性交換
    /// </summary>
    private class EnemySkill_PanelChange : EnemySKillBase
    {
        public EnemySkill_PanelChange(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Run()
        {
            // A missing skill ends the skill before the Skill state is set or any effect plays.
            EnemySkillData skill = m_skillArgs.skillData;

            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(State.Skill);
            // Unlike Overheat, this waits for the invoke effect to finish before touching the
            // quiz.
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            int attr = skill.MakeAttributeFlag();
            if (skill.paramType == 1)
            {
                // 有利属性が未指定の場合、指定属性不問の扱いとなる

                attr = -1;
            }
            // targetNum is passed to ChangeQuizAttrEnemySkill as its number argument, alongside
            // attr, which is -1 when paramType is 1.
            int number = skill.targetNum;

            QuizManager quizMgr = EL_Singleton<QuizManager>.GetInstance();
            // This check comes after the invoke effect, so during a preemptive attack the effect
            // still plays before the skill ends.
            if (quizMgr.GetState() == QuizManager.State.PreemptiveAttack)
            {
                // 先制攻撃チェック

                m_enemy.SkillFinish();
                yield break;
            }

            CameraController btlCameraCtr = quizMgr.GetBattleCameraController();
            btlCameraCtr.SetEnable(true);
            // From here on, every exit path calls SetEnable(false) and ResetShakeOnly so the
            // camera leaves shake-only mode.
            btlCameraCtr.SetShakeOnly();

            // 問題文、セットカード加速
            quizMgr.HideAnswerdQuestionAndDeckAndPanel();
            // The BattleUI component is looked up on the GameManager's battleUI object each time
            // the skill runs.
            BattleUI battleUi = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>();
            battleUi.InvokeChainFadeEffect();

            yield return new WaitForSeconds(0.2f);

            // エネミーにエフェクト設置
            InvokePanelChangeEffectOnEnemy();

            // ジャンルパネル起動
            quizMgr.ActiveGenrePanelForEnemySkillPanelChange();
            // 開始演出
            quizMgr.ShowWindowForEnemySkillPanelChange();
            // The 1.2 s wait lets the opening window play before effects are placed on the panels.
            yield return new WaitForSeconds(1.2f);
            // パネルにエフェクト設置
            InvokePanelChangeEffectOnPanel(quizMgr.GetGenrePanelObjects());
            yield return new WaitForSeconds(0.2f);

            // 指定された属性で、ランダム属性パネルを生成
            quizMgr.PrepareSpecialPanelForEnemySkill(skill, false);
            // 属性・数値決定アニメーションをつける
            quizMgr.ChangeQuizAttrEnemySkill(attr, number, -1, -1, -1);
            // 1 s for the attribute and number animation before the panels rotate.
            yield return new WaitForSeconds(1.0f);

            // ジャンルパネルを回転
            quizMgr.PlayRotationGenreSphereForEnemyPanelChange();
            // The rotation is given LONG_DIALOG_DESTROY_TIME seconds before the state checks
            // below.
            yield return new WaitForSeconds(LONG_DIALOG_DESTROY_TIME);

            // && binds tighter than ||, so this reads as (countering or dying after attacking,
            // while in SpecialSkill) or (resumable while in GenreSelect). Either case leads to the
            // backup-state check.
            if ((m_enemy.IsCountering() || m_enemy.IsDeathAfterAttacking()) && quizMgr.GetState() == QuizManager.State.SpecialSkill
              || quizMgr.IsResume() && quizMgr.GetState() == QuizManager.State.GenreSelect)
            {
                // カウンター・逝去間際・再開できる状態の場合

                if (quizMgr.GetBackupState() != QuizManager.State.Quiz)
                {
                    // クイズ中の場合は行わない

                    quizMgr.ResetPanelButtonEnable();
                    // This exit hands control straight to the character special panel. It skips
                    // hiding the window and deactivating the genre panels done further down.
                    quizMgr.RequestInvokeCharSpecialPanel();
                    btlCameraCtr.SetEnable(false);
                    btlCameraCtr.ResetShakeOnly();
                    m_enemy.SkillFinish();
                    yield break;
                }
            }

            // 終了演出
            quizMgr.HideWindowForEnemySkillPanelChange();
            yield return new WaitForSeconds(0.5f);

            // ジャンルパネルを元の位置へ移動、パネルのスクリプトを停止
            quizMgr.DeactiveGenrePanelForEnemySkillPanelChange();

            // After the panels are put away, a counter or dying enemy whose quiz ended mid-change
            // gets the window reset and the question shown again.
            if (m_enemy.IsCountering() || m_enemy.IsDeathAfterAttacking())
            {
                // カウンター・逝去間際の場合

                if (quizMgr.GetState() == QuizManager.State.SpecialSkill && quizMgr.GetBackupState() == QuizManager.State.Quiz)
                {
                    // 属性交換中にクイズ終了し、クイズ状態に戻っている場合

                    quizMgr.ResetWindowForEnemySkillPanelChange();
                    quizMgr.ShowAnsweringQuestion();
                }
            }

            btlCameraCtr.SetEnable(false);
            btlCameraCtr.ResetShakeOnly();
            m_enemy.SkillFinish();
        }

        // エネミーのキャラクターにエフェクト設置
        private void InvokePanelChangeEffectOnEnemy()
        {
            // Returns quietly when BattleSkillManager is invalid or the effect cannot be created.
            // The effect is not repositioned after instantiation.
            if (!EL_Singleton<BattleSkillManager>.IsValid())
            {
                return;
            }
            GameObject effectObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_PanelChange_Start_vv5mk6o9tm");
            if (effectObj == null)
            {
                return;
            }
            // アニメーションのイベント通知をスクリプトに送る
            EventNotify eventNotify = effectObj.GetComponentInChildren<EventNotify>();
            if (eventNotify != null)
            {
                eventNotify.AttachNotifyObject(m_enemy.gameObject, false);
            }
        }

        // パネルにエフェクト設置
        private void InvokePanelChangeEffectOnPanel(GameObject[] panelObjs)
        {
            // Adds one effect per panel, parented at local z = -50 with its scale reset to one
            // after parenting. A null or empty array does nothing, and a failed instantiation
            // skips only that panel.
            if (!EL_Singleton<BattleSkillManager>.IsValid())
            {
                return;
            }
            if (panelObjs == null || panelObjs.Length == 0)
            {
                return;
            }
            for (int i = 0; i < panelObjs.Length; ++i)
            {
                GameObject effectObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_PanelChange_mbadlrdzoe");
                if (effectObj == null)
                {
                    continue;
                }
                effectObj.transform.parent = panelObjs[i].transform;
                effectObj.transform.localPosition = new Vector3(0f, 0f, -50f);
                effectObj.transform.localScale = Vector3.one;
                // アニメーションのイベント通知をスクリプトに送る
                EventNotify eventNotify = effectObj.GetComponentInChildren<EventNotify>();
                if (eventNotify != null)
                {
                    eventNotify.AttachNotifyObject(m_enemy.gameObject, false);
                }
            }
        }
    }

    private class EnemySkill_Poison : EnemySKillBase
    {
        public EnemySkill_Poison(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        public override IEnumerator Run()
        {
            // skill is not null-checked here, unlike in PanelChange and PowerUp.
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(State.Skill);
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            // ターゲット数
            int targetNum = skill.targetNum;
            // With the AIOnly option, every passed character counts as a target. Otherwise the
            // skill ends, after its invoke effect has played, when target is 1 or targetNum is not
            // positive.
            if (m_skillArgs.option == SkillTargetOption.AIOnly)
            {
                targetNum = m_skillArgs.characters.Length;
            }
            else
            {
                // 敵専用スキルのオプションがついていなくて、targetの値がおかしい場合

                if (skill.target == 1 || skill.targetNum <= 0)
                {
                    m_enemy.SkillFinish();
                    yield break;
                }
            }

            // ターゲット
            Card[] targets = m_enemy.GetTargets(
                m_enemy.CharactersToCards(m_skillArgs.characters, true),
                targetNum
            );
            if (targets.Length > 0)
            {
                // 演出カウンター
                int effectCount = 0;

                for (int i = 0; i < targets.Length; i++)
                {
                    Card target = targets[i];

                    // エフェクトカウンター加算
                    effectCount++;
                    m_enemy.SkillBallEffect(target, null, (_target, foo) => {
                        // エフェクト用オブジェクト生成
                        GameObject eff = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
                        eff.transform.parent = _target.transform;
                        eff.transform.localPosition = new Vector3(0, 0, TARGET_BUFF_POS_Z);
                        eff.transform.localScale = Vector3.one;
                        eff.transform.rotation = m_enemy.transform.rotation;

                        // エネミープロフィールのみ状態異常欄に追加されないようにする
                        _target.SetSkillReflectionParamByDebuff(m_enemy);

                        // エフェクトカウンター減算
                        effectCount--;
                    });
                }

                // 演出完了を待機
                while (effectCount > 0)
                {
                    // Polls once per frame until every ball callback has decremented the count.
                    yield return null;
                }

                // The poison sound plays once, however many cards were hit.
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Poison, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

                yield return new WaitForSeconds(1.0f);

                // バフを与える
                foreach (var target in targets)
                {
                    // Each target gets a Poison buff with param1, paramType, the mask 65535 (all
                    // sixteen low bits set) and param3, passed in that order with the remaining
                    // arguments fixed.
                    target.SetupBuff(
                        Card.BuffType.Poison,
                        skill.param1,
                        skill.paramType,
                        65535,
                        skill.param3,
                        0,
                        false,
                        -1,
                        true,
                        false,
                        0,
                        -1L,
                        false,
                        false,
                        false
                    );
                }

                yield return new WaitForSeconds(0.5f);
            }
            
            // With no targets, the skill skips all effects and only finishes.
            m_enemy.SkillFinish();
            yield break;
        }
    }

    private class EnemySkill_PowerUp : EnemySKillBase
    {
        /// <summary>
        /// Used both as the wait after the 3D effect starts and as the default wait after the
        /// per-enemy effects.
        /// </summary>
        public const float POWERUP_3D_WAIT_TIME = 1f;

        public EnemySkill_PowerUp(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Buffs are applied before the Skill state and the invoke effect, so they stay in place
        /// even if a later check ends the skill early.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;

            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            int hpUpValue = skill.param1;
            int atkUpValue = skill.param2;
            int numBuffTurn = skill.param3;

            // 対象を選択 //

            // 対象が自身のみか
            bool isOnlyOwn = (skill.targetNum == 1);

            // HPが0未満なら0に
            if (hpUpValue < 0)
            {
                // Negative parameters are clamped to 0, so a power-up never lowers HP or attack.
                hpUpValue = 0;
            }

            // 攻撃力が0未満なら0に
            if (atkUpValue < 0)
            {
                atkUpValue = 0;
            }

            // 対象リスト
            var targetList = new List<Enemy>();

            // 自身のみか？
            if (isOnlyOwn)
            {
                // 自身のみ

                targetList.Add(m_enemy);
            }
            else
            {
                // 全員

                // 全員を取得
                var enemyList = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();

                // 対象リスト生成
                if (enemyList != null)
                {
                    foreach (var enemy in enemyList)
                    {
                        // nullだったらcontinue
                        if (enemy == null)
                        {
                            continue;
                        }
                        // param（ステータスパラメータ）がnullならcontinue
                        if (enemy.param == null)
                        {
                            continue;
                        }
                        // 現HPが0以下ならパワーアップ対象にしない
                        if (enemy.param.currentHp <= 0)
                        {
                            continue;
                        }

                        // リストに加える
                        targetList.Add(enemy);
                    }
                }
            }

            if (targetList.Count <= 0)
            {
                // 対象がいなければ、スキル終了して早期リターン
                m_enemy.SkillFinish();
                yield break;
            }

            // スキルパラメータ反映
            foreach (var enemy in targetList)
            {
                // バフ設定
                enemy.SetupBuff(
                    type: BuffType.PowerUp,
                    param: hpUpValue,
                    paramType: skill.paramType,
                    attrBit: 65535,
                    numTurn: numBuffTurn,
                    stack: 0,
                    defDown: atkUpValue,
                    useMaxSp: 0,
                    aver: 0,
                    dir: 0,
                    revival: 0,
                    seNo: -1,
                    lowRatio: false
                );

                // HP上昇値更新
                enemy.UpdatePowerUpSkill(hpUpValue);
            }

            // スキル演出開始待機
            m_enemy.SetState(State.Skill);
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            #region 全身時の演出
            var btlSkillMan = EL_Singleton<BattleSkillManager>.GetInstance();
            // Without a BattleSkillManager, the skill ends without 3D or per-enemy effects, though
            // the buffs are already in place.
            if (btlSkillMan == null)
            {
                // 念のためNULLチェックしておく
                m_enemy.SkillFinish();
                yield break;
            }

            // 3D演出再生開始
            m_enemy.CreatePowerUpEffectByAssetName("EF_EN_PowerUp_3D_Enemy");

            #region 事前待機時間
            // 3D演出との兼ね合いで、ここで待機が必要。
            yield return new WaitForSeconds(POWERUP_3D_WAIT_TIME);
            #endregion

            // HP上昇値・攻撃力上昇値があるか
            bool isHpUp = (hpUpValue > 0);
            bool isAtkUp = (atkUpValue > 0);

            // 演出表示
            foreach (var target in targetList)
            {
                // Each target shows only the kinds of increase that are actually above zero.
                target.InvokePowerUpEffect(isHpUp, isAtkUp, false);
            }

            #region 事後待機時間
            // 3D演出の終了を待つ
            float waitTime = POWERUP_3D_WAIT_TIME;
            // The wait is 2.0 s only when both HP and attack rise. Any other case, including
            // neither, waits POWERUP_3D_WAIT_TIME (1 s).
            if (isHpUp)
            {
                // HP上昇
                if (isAtkUp)
                {
                    // ATK上昇もあるとき
                    waitTime = 2.0f;
                }
            }
            yield return new WaitForSeconds(waitTime);
            #endregion
            #endregion

            m_enemy.SkillFinish();
        }
    }

    /// <summary>
    /// Passive skill base whose action counter starts at param1 and cycles up to param2. Each
    /// Update raises it by one and wraps it to 0 once it has reached param2. With param1 = 0 and
    /// param2 = 3, it goes 0, 1, 2, 3, 0. A start above param2 wraps to 0 on the first Update.
    /// </summary>
    public abstract class EnemySkill_PredationBase : EnemyPassiveSkillBase
    {
        //-------------------------
        // Fields
        //-------------------------
        protected int m_actionCount;
        /// <summary>
        /// Starts false and changes only through the IsEnd property.
        /// </summary>
        protected bool m_isEnd;
        protected bool m_isUse;

        //-------------------------
        // Constractor
        //-------------------------
        public EnemySkill_PredationBase(Enemy enemy, EnemySkillData skillData, int skillIndex)
                                   : base(enemy, skillData, skillIndex)
        {
            m_actionCount = skillData.param1;
        }

        //-------------------------
        // Properties
        //-------------------------
        public int ActionCount
        {
            get { return m_actionCount; }
            set { m_actionCount = value; }
        }
        public bool IsEnd
        {
            get { return m_isEnd; }
            set { m_isEnd = value; }
        }
        
        //-----------------------------
        // Methods
        //-----------------------------
        public override void Update()
        {
            // >= rather than == means a counter set above param2 through ActionCount also wraps to
            // 0.
            if (m_actionCount >= m_skillData.param2)
            {
                m_actionCount = 0;
            }
            else
            {
                ++m_actionCount;
            }
        }
        public override void Resume()
        {
            // Steps the counter back one. Right after a wrap to 0 this gives -1, which the next
            // Update raises back to 0.
            --m_actionCount;
        }
    }

    public partial class EnemySkill_Predation : EnemySkill_PredationBase
    {
        /// <summary>
        /// Concrete Predation passive. All counting comes from the base class, and this class only
        /// reports its type.
        /// </summary>
        public EnemySkill_Predation(Enemy enemy, EnemySkillData skillData, int skillIndex)
                               : base(enemy, skillData, skillIndex)
        {
        }
        public override EnemyPassiveManager.PassiveType Type
        {
            get { return EnemyPassiveManager.PassiveType.Predation; }
        }
    }
}
