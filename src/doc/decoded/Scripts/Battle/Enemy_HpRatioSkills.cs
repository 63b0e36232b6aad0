/*
 * Enemy skill routines that damage or weaken player cards. Each one runs as a coroutine that puts
 * the enemy into the Skill state, plays its effects, changes the target cards and ends with
 * SkillFinish. One skill deals attack-based damage over several rounds. Its normal version applies
 * the damage from effect callbacks, and its raid version times the rounds from frame lists and
 * waits on animation state. Two skills remove a share of each target's current HP, and one of them
 * also heals the enemy afterward. The last skill places a curse that can break the targets' buffs
 * and lower their HP and attack, with its effects staged over fixed waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Enemy : Character
{
    private partial class EnemySkill_GuardIgnoreAttack : EnemySKillBase
    {
        /// <summary>
        /// Runs the skill as param1 rounds of attack-based damage. A target value of 1 ends the
        /// skill at once with no effect. The invoke effect is started but not awaited, so the
        /// rounds begin while it is still playing. Damage lands in effect callbacks. effectCount
        /// goes up by the number of targets each round and down by one in each callback, and it
        /// keeps this routine alive until every queued hit has been applied.
        /// </summary>
        private IEnumerator _SetupSkillGuardIgnoreAttack()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill.target == 1)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(State.Skill);
            BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.I;
            string resname = "EF_guardIgnore_9ulp5iyy";
            // The hit effect's bundle list is rebuilt only when the object isn't already held, and
            // the list is cleared before the resource is added.
            if (!btlSkillMgr.HasBundleObject(resname)) {
                btlSkillMgr.ClearBundleResourceList();
                btlSkillMgr.MakeESBundleResourceList(resname);
            }

            m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            int effectCount = 0;
            // One WaitForSeconds instance is reused for every pause between rounds.
            WaitForSeconds defaultWait = new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
            // Characters are turned into cards once, and both branches pick their targets from
            // this same base set.
            Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, true);
            // param3 decides how targets carry across rounds. With 0, targets are picked again
            // from the base set every round. With any other value, they are picked once and hit
            // again while they still have HP.
            if (skill.param3 == 0)
            {
                for (int i = 0; i < skill.param1; i++)
                {
                    Card[] targets = m_enemy.GetTargets(baseTargets, skill.targetNum);	//対象取得
                    // A null or empty pick ends the rounds early, but hits already queued still
                    // count toward effectCount.
                    if (targets == null || targets.Length <= 0)
                    {
                        break;
                    }
                    // Example: param1 3 with two targets per round adds 2 each round, 6 in all,
                    // and each landed hit subtracts 1.
                    effectCount += targets.Length;
                    AddDamageGuardIgnoreAttackAll(targets, skill, (i == 0), () => {
                        effectCount--;
                    });
                    // The pause follows every round, including the last one.
                    yield return defaultWait;
                }
            }
            else
            {
                // Picked only once. In later rounds, cards at 0 HP or below are dropped from this
                // list.
                List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));	//対象取得
                for (int i = 0; i < skill.param1; i++)
                {
                    // j only advances when nothing was removed, because Remove shifts the next
                    // card into slot j. Example: in [A at 0 HP, B], A is removed and B is then
                    // checked at the same index.
                    for (int j = 0; j < targets.Count; )
                    {
                        Card target = targets[j];
                        if (target.param.currentHp <= 0)
                        {
                            targets.Remove(target);
                        }
                        else
                        {
                            j++;
                        }
                    }
                    // The rounds stop once every picked card is down.
                    if (targets.Count <= 0)
                    {
                        break;
                    }
                    effectCount += targets.Count;
                    AddDamageGuardIgnoreAttackAll(targets.ToArray(), skill, (i == 0), () => {
                        effectCount--;
                    });
                    yield return defaultWait;
                }
            }

            // The do-while yields at least one frame before checking the count, so even with no
            // hits queued the skill finishes a frame later.
            do
            {
                yield return null;
            } while (0 < effectCount);

            m_enemy.SkillFinish();
        }

        /// <summary>
        /// Queues one attack effect per card. Its callback applies the damage and then calls
        /// onDamage, so both the damage and the caller's count change happen only when the effect
        /// reaches that callback.
        /// </summary>
        private void AddDamageGuardIgnoreAttackAll(Card[] targets, EnemySkillData skill, bool isFirstAttack, Action onDamage)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                Card card = targets[i];
                base.m_enemy.SkillAttackEffect(card, null, delegate(Card __card, object _foo) {
                    this.AddDamageGuardIgnoreAttack(__card, skill);
                    onDamage();
                });
            }
        }

        /// <summary>
        /// Raid version of the same skill. Damage is applied directly rather than from effect
        /// callbacks. Pauses come from frame counts when they are available. The finish waits on
        /// the raid enemy's attack animations instead of a hit count.
        /// </summary>
        private IEnumerator _RaidSetupSkillGuardIgnoreAttack()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill.target == 1)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(State.Skill);
            BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.I;
            string resname = "EF_guardIgnore_9ulp5iyy";
            if (!btlSkillMgr.HasBundleObject(resname)) {
                btlSkillMgr.ClearBundleResourceList();
                btlSkillMgr.MakeESBundleResourceList(resname);
            }

            m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			// The timing list starts from the event data's multi-attack waits. It is replaced
			// below by the script's start-frame list whenever that list has entries, so the
			// script's frames take precedence.
			List<int> atkTimeList = null;
			RaidEnemyEventInfo _evInfo = m_enemy.RaidEnemyCtrl.GetEventData();
			if (_evInfo != null && _evInfo.GetMultiAttackWait() != null) {
				atkTimeList = new List<int>();
				atkTimeList.AddRange(_evInfo.GetMultiAttackWait());
			}

			// 台本の情報を検査
			List<int> scriptAtkFrameList = m_enemy.RaidEnemyCtrl.GetMultiAttackStartFrameList();
			if (scriptAtkFrameList != null && 0 < scriptAtkFrameList.Count) {
				atkTimeList = new List<int>();
				atkTimeList.AddRange(scriptAtkFrameList);
			}

			WaitForSeconds defaultWait = new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
			if (atkTimeList != null && 0 < atkTimeList.Count) {
				// Entries are frames at 30 per second, so 45 becomes a 1.5 second wait. Each entry
				// is removed once used. The first covers the lead-in before the first round and
				// the later ones cover the gaps between rounds. When the list runs out, the
				// default wait is used instead.
				yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
				atkTimeList.RemoveAt(0);
			} else {
				yield return defaultWait;
			}

			// The member damage effect is shown once, before the first round, and only when a
			// QuizManager instance exists.
			QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
			if (quizMan != null) {
				quizMan.ShowMemberDamageEffect(0f);
			}

            Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, true);
            if (skill.param3 == 0)
            {
                for (int i = 0; i < skill.param1; i++)
                {
                    Card[] targets = m_enemy.GetTargets(baseTargets, skill.targetNum);	//対象取得
                    if (targets == null || targets.Length <= 0)
                    {
                        break;
                    }

					RaidAddDamageGuardIgnoreAttackAll(targets, skill, (i == 0));
					// There is no wait after the final round; control goes straight to watching
					// the animations.
					if (i < skill.param1 - 1) {
						if (atkTimeList != null && 0 < atkTimeList.Count) {
							yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
							atkTimeList.RemoveAt(0);
						} else {
							yield return defaultWait;
						}
					}
                }
            } else {
                List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));	//対象取得
                for (int i = 0; i < skill.param1; i++)
                {
                    for (int j = 0; j < targets.Count; )
                    {
                        Card target = targets[j];
                        if (target.param.currentHp <= 0)
                        {
                            targets.Remove(target);
                        }
                        else
                        {
                            j++;
                        }
                    }
                    if (targets.Count <= 0)
                    {
                        break;
                    }
                    RaidAddDamageGuardIgnoreAttackAll(targets.ToArray(), skill, (i == 0));
					if (i < skill.param1 - 1) {
						if (atkTimeList != null && 0 < atkTimeList.Count) {
							yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
							atkTimeList.RemoveAt(0);
						} else {
							yield return defaultWait;
						}
					}
                }
            }

			// The skill ends only after a frame in which none of these four animation types is
			// playing on the raid enemy. Checking starts one frame after the last round.
			RaidBaseCharacter.AnimationType[] animTypes = new RaidBaseCharacter.AnimationType[]{
				RaidBaseCharacter.AnimationType.Attack,
				RaidBaseCharacter.AnimationType.AttackAll,
				RaidBaseCharacter.AnimationType.Skill,
				RaidBaseCharacter.AnimationType.MultiAttack
			};
			bool isEnd;
			do {
				yield return null;
				isEnd = true;
				for (int i = 0; i < animTypes.Length; i++) {
					if (m_enemy.RaidEnemyCtrl.IsPlaying(animTypes[i])) {
						isEnd = false;
						break;
					}
				}
			} while (!isEnd);
			m_enemy.SkillFinish();
        }

        /// <summary>
        /// Applies the hit to every card immediately, with no effect or callback in between.
        /// </summary>
        private void RaidAddDamageGuardIgnoreAttackAll(Card[] targets, EnemySkillData skill, bool isFirstAttack)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                Card card = targets[i];
                this.AddDamageGuardIgnoreAttack(card, skill);
            }
        }

        /// <summary>
        /// Computes and applies one hit, then attaches the hit effect to the card. param2 is a
        /// percentage turned into a ratio, so 150 gives 1.5. A random correction between the two
        /// PANNIC constants is drawn for each hit, so cards hit in the same round can take
        /// different amounts. skill.param1 sets the round count in the callers and is also passed
        /// into the damage calculation here.
        /// </summary>
        private void AddDamageGuardIgnoreAttack(Card target, EnemySkillData skill)
        {
            float param2 = ((float) skill.param2) / 100f;
            float commonCorrection = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
            int attackDamageValue = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, param2, 0, m_enemy.param.attr, target.GetAttr(), commonCorrection, true);
            // The power-up skill adjustment runs on the calculated value before the damage is
            // applied.
            attackDamageValue = m_enemy.CalcDamageValueByPowerUpSkill(attackDamageValue);
            target.AddDamage(m_enemy.param.attr, attackDamageValue, false, true, m_enemy, false, false, true, true, true, false);
            // The effect is created after the damage. If the resource isn't found, nothing is
            // attached, but the damage still stands.
            GameObject effWeaken = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_guardIgnore_9ulp5iyy");
            if(effWeaken != null)
            {
				base.m_enemy.AttachEnemySkillAnimationEventListenr(effWeaken);
                Transform tr = effWeaken.transform;
                // The effect is placed under the card body at the TARGET_BUFF_POS_Z offset, with
                // its scale reset and its world rotation copied from the enemy.
                tr.parent = target.CardBody.transform;
                tr.localPosition = new Vector3(0f, 0f, TARGET_BUFF_POS_Z);
                tr.localScale = Vector3.one;
                tr.rotation = base.m_enemy.transform.rotation;
            }
        }
    }

    /// <summary>
    /// Takes a share of each target's current HP using the delayed damage effect from
    /// EnemySkill_HPRatioAttack. It also filters targets by attribute and heals the enemy
    /// afterward.
    /// </summary>
    private class EnemySkill_HPRatioAbsorbAttack : EnemySkill_HPRatioAttack
    {
        public EnemySkill_HPRatioAbsorbAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(State.Skill);
            // Unlike the guard-ignore skill, the invoke effect is awaited here before any target
            // work begins.
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));	//対象取得
            // With no cards, only paramType 2 heals, by param2 as is. The percentage heal needs
            // dealt damage, so no other type heals on this path.
            if (cardList.Count <= 0)
            {
                int recvValue;
                if (skill.paramType == 2) // = 数値
                {
                    recvValue = skill.param2;
                    m_enemy.RecoverHP(recvValue);
                }
                m_enemy.SkillFinish();
                yield break;
            }

            // The filtering runs only when the option isn't AIOnly; with AIOnly, every card passed
            // in is kept. Cards are removed in place, and the index advances only when nothing was
            // removed.
            if (m_skillArgs.option != SkillTargetOption.AIOnly)
            {
                // AI単体に効いているわけでない場合、
                // 属性解釈と狙われない効果を反映して対象を決める.

                // 人間が対象属性が違うものを指定している場合を除外
                for (int i = 0; i < cardList.Count; )
                {
                    Card target = cardList[i];
                    if (skill.CheckContainAttrByIndex(target.GetAttr()) == false)
                    {
                        cardList.Remove(target);
                    } else {
                        i++;
                    }
                }

                // 狙われない敵も対象から除外する.
                if (cardList.Count > skill.targetNum)
                {
                    // This narrowing runs only when more cards remain than targetNum. GetTargets
                    // chooses from the filtered cards, and its result replaces the list.
                    Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
                    cardList.Clear();
                    cardList.AddRange(targetArray);
                }
            }

            // effectCount counts pending damage callbacks. sumDamage totals the damage computed
            // here, before the cards apply it, and it feeds the percentage heal.
            int effectCount = 0;
            int sumDamage = 0;
            foreach (Card target in cardList)
            {
                ++effectCount;
                // Example: 1234 HP at param1 30 gives 370.2, rounded up to 371. A card with 1 HP
                // still takes 1 for any positive param1.
                int damage = Mathf.CeilToInt(target.param.currentHp * (skill.param1 / 100f));
                // Absolute guard zeroes the damage, but the card still plays the effect, takes a 0
                // hit and counts toward effectCount.
                if (target.IsAbsoluteGuard()) {
                    damage = 0;
                }
                sumDamage += damage;

                // The damage is carried through the effect as an object and cast back to int in
                // the callback.
                base.m_enemy.HPRatioAttackEffect(target, damage, delegate(Card card, object _damage) {

                    // The sound plays only when it isn't already playing, so targets hit together
                    // produce one sound. If no sound manager exists, the sound is skipped.
                    SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
                    if(soundMgr != null) {
                        //9999 ヒーロー等でどちらかのSEが被っていたら被らないように
                        if(soundMgr.IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack) == false) {
                            soundMgr.PlaySE(SoundManager.SE.SpecialSkill_PercentAttack, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }
                    }

                    // After the effect, the shared 1.6 second delay runs. Only then is the damage
                    // applied as fixed skill damage with attacker attribute -1, and the card
                    // counted as done.
                    base.HPRatioAttackDamageEffect(card, (int)_damage, delegate(Card targetCard, int __damage)
                    {
                        Card.AddDamageParam addDamageParam = new Card.AddDamageParam();
                        addDamageParam.attackerAttr = -1;
                        addDamageParam.attackDamage = __damage;
                        addDamageParam.isFixed = true;
                        addDamageParam.isSkill = true;
                        addDamageParam.attackerEnemy = m_enemy;
                        card.AddDamage(addDamageParam);
                        --effectCount;
                    });
                });
            }

            while (effectCount > 0)
            {
                yield return null;
            }

            // The heal runs only after every damage callback has fired. paramType 2 heals param2.
            // paramType 1 heals param2 percent of sumDamage, truncated: 371 + 500 = 871 at 50
            // gives 435.5, so 435. Other types, or zero total damage, call RecoverHP with 0.
            int recoverParam = skill.param2;
            int recoverValue = 0;

            if (skill.paramType == 2) // = 数値
            {
                recoverValue = recoverParam;
            } else if(skill.paramType == 1 && 0 < sumDamage) {
                recoverValue = (int)(sumDamage * (float)(recoverParam / 100f));
            }

            m_enemy.RecoverHP(recoverValue);

            m_enemy.SkillFinish();
        }
    }

    /// <summary>
    /// Takes a share of each target's current HP. There is no attribute filtering here, and the
    /// enemy is not healed.
    /// </summary>
    private class EnemySkill_HPRatioAttack : EnemySKillBase
    {
        public EnemySkill_HPRatioAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            m_enemy.SetState(State.Skill);
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
            int targetNum = skill.targetNum;
            // With AIOnly, the pick count becomes the number of characters passed in, so all of
            // them can be chosen. Otherwise targetNum limits the pick.
            if (m_skillArgs.option == SkillTargetOption.AIOnly)
            {
                targetNum = m_skillArgs.characters.Length;
            }
            Card[] targets = m_enemy.GetTargets(m_enemy.CharactersToCards(m_skillArgs.characters, true), targetNum);	//対象取得
            int effectCount = 0;
            foreach (Card target in targets)
            {
                ++effectCount;
                // The damage is computed as a float and rounded up when passed to the effect, so
                // any positive share costs at least 1 HP.
                float damage = (target.param.currentHp * (skill.param1 / 100f));
                
                base.m_enemy.HPRatioAttackEffect(target, Mathf.CeilToInt(damage), delegate(Card card, object _damage)
                {
                    SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
                    // As in the absorb skill, the sound is played only when it isn't already
                    // playing, so one sound covers the whole batch.
                    if(soundMgr.IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack) == false) {
                        soundMgr.PlaySE(SoundManager.SE.SpecialSkill_PercentAttack, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                    }
                    this.HPRatioAttackDamageEffect(card, (int)_damage, delegate(Card targetCard, int __damage) {
                        // Applied with attacker attribute -1. The card counts as done only after
                        // AddDamage returns.
                        card.AddDamage(-1, __damage, true, true, m_enemy, true, false, true, false, true, false);
                        --effectCount;
                    });
                });
            }
            while (effectCount > 0)
            {
                yield return null;
            }
            m_enemy.SkillFinish();
        }

        /// <summary>
        /// The delay runs on the enemy's own coroutine, separate from the caller. Callers learn
        /// that it has finished only through the callback.
        /// </summary>
        protected void HPRatioAttackDamageEffect(Card target, int damage, Action<Card, int> callback)
        {
            m_enemy.StartCoroutine(_HPRatioAttackDamageEffect(target, damage, callback));
        }

        /// <summary>
        /// Loads the prefab from Resources on every call and parents it under the card body at the
        /// TARGET_BUFF_POS_Z offset. Its x and y are scaled by LONG_DIALOG_DESTROY_TIME and its
        /// rotation matches the enemy. After 1.6 seconds it calls back with the same card and
        /// damage.
        /// </summary>
        protected IEnumerator _HPRatioAttackDamageEffect(Card target, int damage, Action<Card, int> callback)
        {
            const string EffectName = "eff_dmg_gravide";

            GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/" + EffectName));
            ef.transform.parent = target.CardBody.transform;
            ef.transform.localPosition = new Vector3(0f, 0f, TARGET_BUFF_POS_Z);
            ef.transform.localScale = new Vector3(LONG_DIALOG_DESTROY_TIME, LONG_DIALOG_DESTROY_TIME, 1f);
            ef.transform.rotation = m_enemy.transform.rotation;
            yield return new WaitForSeconds(1.6f);
            callback(target, damage);
        }
    }

    private partial class EnemySkill_Hatred : EnemySKillBase
    {
        public EnemySkill_Hatred(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Puts a curse on the targets. param1 is the number of buff-break rounds, param2 the HP
        /// reduction, param3 the attack reduction and param4 the turn count, and each of the first
        /// three parts runs only when its param is above 0. All state changes are made first.
        /// Effects then play in stages, and HP-ratio observers are notified last.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            // Missing skill data ends the skill at once, without entering the Skill state.
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }
            m_enemy.SetState(State.Skill);
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));	//対象取得
            if (cardList.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }
            // Same attribute filter and narrowing as the absorb skill, skipped for AIOnly.
            if (m_skillArgs.option != SkillTargetOption.AIOnly)
            {
                for (int i = 0; i < cardList.Count; )
                {
                    Card target = cardList[i];
                    if (skill.CheckContainAttrByIndex(target.GetAttr()) == false)
                    {
                        cardList.Remove(target);
                    } else {
                        i++;
                    }
                }
                if (cardList.Count > skill.targetNum)
                {
                    Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
                    cardList.Clear();
                    cardList.AddRange(targetArray);
                }
            }
            // turn is passed to SetupBuff, and whether it equals -1 is passed as a separate flag.
            int turn = skill.param4;
            int hpValueForEffect = 0;
            Dictionary<Card, int> hpValueForEffectByCard = new Dictionary<Card, int>();
            int atkValueForEffect = 0;
            bool isNeedEffeDestroyBuff = false;
            bool isNeedEffeHp = false;
            bool isNeedEffeAtk = false;
            if (0 < skill.param1)
            {
                isNeedEffeDestroyBuff = true;
            }
            if (0 < skill.param2)
            {
                isNeedEffeHp = true;
            }
            if (0 < skill.param3)
            {
                isNeedEffeAtk = true;
            }

            /* ヘイト呪いがかかる前にHP割合を予め取得しておく */
            Dictionary<Card, float> beforeHpDict = new Dictionary<Card, float>();
            // Ratios are recorded before any curse is set, so observers at the end get a
            // before-and-after pair for each card.
            for (int i = 0, listCount = cardList.Count; i < listCount; ++i) 
            {
                beforeHpDict.Add(cardList[i], Utils.CalcHpRatioForSpecialSkillWindow(cardList[i]));
            }

            Dictionary<Card, List<Card.Buff>> hatredTargetBuffsAll = new Dictionary<Card, List<Card.Buff>>();
            for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
            {
                Card target = cardList[i];
                int destroyBuffCount = skill.param1;
                // Each card decides once whether it rejects the curse, and the later effect stages
                // read that flag. Only cards that don't reject get an entry in
                // hatredTargetBuffsAll, holding the buffs GetHatredTargets returns for param1.
                target.RejectCurseFlag = target.RejectDebuffByAwake(Card.BuffType.Curse);
                target.SetSkillReflectionParamByDebuff(m_enemy);
                if (target.RejectCurseFlag == false)
                { 
                    List<Card.Buff> targetBuffs = target.GetHatredTargets(destroyBuffCount);
                    hatredTargetBuffsAll.Add(target, targetBuffs);
                }
            }
            if (isNeedEffeAtk || isNeedEffeHp)
            {
                for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
                {
                    Card target = cardList[i];
                    int hpValue = skill.param2;
                    int atkValue = skill.param3;
                    // For percentages, the base is the card's health plus the size of any curse it
                    // already carries, since an existing curse value is stored as a negative
                    // number.
                    if (skill.paramType == 1)   // = %
                    {
                        int cursedValue = 0;
                        Card.Buff curseBuff = target.GetBuff(Card.BuffType.Curse);
                        if (curseBuff != null) {
                            cursedValue = curseBuff.value;
                            // 当たってる呪い値はHP%ダウンの、マイナス値で格納されている.
                            // 設定する対象値はプラスだから符号を変えておく.
                            cursedValue = -cursedValue;
                        }
                        // Example: health 8000 with an existing curse of -2000 gives a base of
                        // 10000, and param2 20 then gives 2000.
                        hpValue = (int)(((int)target.param.health + cursedValue) * (float)(hpValue / 100f));
                    }
                    // Both reductions are stored as negatives, so 2000 becomes -2000.
                    // hpValueForEffectByCard keeps each card's own value for the HP number effect
                    // later.
                    hpValue = -hpValue;
                    hpValueForEffect = hpValue;
                    hpValueForEffectByCard[target] = hpValue;
                    atkValue = -atkValue;
                    atkValueForEffect = atkValue;
                    // SetupBuff is called for every card in the list, and param3 is always used as
                    // a flat value regardless of paramType.
                    target.SetupBuff(Card.BuffType.Curse, hpValue, skill.paramType, skill.MakeAttributeFlag(), turn, atkValueForEffect, turn == -1, -1, true, false, 0, -1L, false, false, false);

                    // 呪い値のHPが再計算の必要がある可能性があるので補正する.
                    target.param.AdjustHp();

                    // The gauge is refreshed after AdjustHp, so it shows the corrected HP.
                    target.UpdateHpGage();
                }
            }

            BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
            GameObject effBuffForCard = null;
            GameObject effBuffBreak = null;
            GameObject effStatusForEnemy = null;
            GameObject effStatusForCard = null;
            // The bundle is released and rebuilt, then four templates are instantiated and
            // deactivated. They are cloned for each card below and destroyed at the end, so the
            // templates themselves are never shown.
            if(btlSkillMgr != null) {
                btlSkillMgr.ReleaseEnemySkillBundleObject("EF_Hatred_9seol682");
                btlSkillMgr.MakeESBundleResourceList("EF_Hatred_9seol682");
                effBuffForCard = btlSkillMgr.SearchAndInstantiate("EF_Hatred_2D_B");
                effBuffBreak = btlSkillMgr.SearchAndInstantiate("EF_Hatred_2DBreak_B");
                effStatusForEnemy = btlSkillMgr.SearchAndInstantiate("EF_Hatred_3D_A");
                effStatusForCard = btlSkillMgr.SearchAndInstantiate("EF_Hatred_2D_A");
                if(effBuffForCard != null) {
                    effBuffForCard.SetActive(false);
                }
                if(effBuffBreak != null) {
                    effBuffBreak.SetActive(false);
                }
                if(effStatusForEnemy != null) {
                    effStatusForEnemy.SetActive(false);
                }
                if(effStatusForCard != null) {
                    effStatusForCard.SetActive(false);
                }
            }

            // Buff-break stage: an effect on the enemy, a 0.5 second wait, then one round for each
            // unit of param1.
            if (isNeedEffeDestroyBuff)
            {
                GameObject effEnemy = btlSkillMgr.SearchAndInstantiate("EF_Hatred_3D_B");
                if(effEnemy != null) {
                    effEnemy.transform.parent = m_enemy.transform;
                    effEnemy.transform.localPosition = Vector3.zero;
                    effEnemy.transform.localScale = Vector3.one;
                }
                yield return new WaitForSeconds(0.5f);
                int uiLayer = LayerMask.NameToLayer("QuizUI");
                for (int i = 0; i < skill.param1; ++i)
                {
                    // The camera-shake wait sits only between rounds, not before the first one.
                    if (i != 0)
                    {
                        yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
                    }
                    List<GameObject> icons = new List<GameObject>();
                    for (int j = 0, listCount = cardList.Count; j < listCount; ++j) 
                    {
                        Card target = cardList[j];
                        if(effBuffForCard != null) {
                            GameObject effFace = Instantiate(effBuffForCard) as GameObject;
                            if(effFace != null) {
                                effFace.transform.parent = target.transform;
                                effFace.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                                effFace.transform.localScale = Vector3.one;
                                effFace.SetActive(true);
                                if (0 < j)   //一番最初以外はAudioを鳴らさない
                                {
                                    VoteResultEffAudioCtrl audioCtrl = effFace.GetComponent<VoteResultEffAudioCtrl>();
                                    if (audioCtrl != null)
                                    {
                                        audioCtrl.ForceMute();
                                    }
                                }
                            }
                        }

                        List<Card.Buff> targetBuffs;
                        bool containsKey = hatredTargetBuffsAll.TryGetValue(target, out targetBuffs);
                        // A card loses a buff in round i only if it didn't reject the curse and
                        // its list has an i-th entry; other cards just show the face effect.
                        // Example: with param1 3, a card with one listed buff breaks it in round 0
                        // and shows only the face effect in rounds 1 and 2.
                        if (containsKey && i < targetBuffs.Count)
                        {
                            // The icon is placed in front of the card at z -35.1, scaled to
                            // cardObject and moved to the QuizUI layer. The break effect shares
                            // the icon's parent.
                            GameObject icon = GetBuffIcon(targetBuffs[i], target);
                            target.DoHatredBuff(targetBuffs[i]);
                            if (icon != null)
                            {
                                icon.transform.parent = target.CardBody.transform;
                                icon.transform.localPosition = new Vector3(0f, 0f, -35.1f);
                                icon.transform.localScale = target.cardObject.transform.localScale;
                                icon.layer = uiLayer;
                                icons.Add(icon);
                                if(effBuffBreak != null) {
                                    GameObject effBreak = Instantiate(effBuffBreak) as GameObject;
                                    if(effBreak != null) {
                                        effBreak.transform.parent = icon.transform.parent;
                                        effBreak.transform.localPosition = new Vector3(0f, 0f, -3.1f);
                                        effBreak.transform.localScale = Vector3.one;
                                        effBreak.SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                    // Icons stay for 0.6 seconds and are then destroyed. EndedHatredBuff is then
                    // called on every card in the list, including cards that lost nothing this
                    // round.
                    yield return new WaitForSeconds(0.6f);
                    for (int j = 0, iconCount = icons.Count; j < iconCount; ++j)
                    {
                        Destroy(icons[j]);
                    }
                    for (int j = 0, listCount = cardList.Count; j < listCount; ++j)
                    {
                        cardList[j].EndedHatredBuff();
                    }
                }
            }
            if (isNeedEffeAtk || isNeedEffeHp)
            {
                // The extra 0.2 second gap is added only when the buff-break stage ran.
                if (isNeedEffeDestroyBuff)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                if(effStatusForEnemy != null) {
                    GameObject effEnemy = Instantiate(effStatusForEnemy) as GameObject;
                    if(effEnemy != null) {
                        effEnemy.transform.parent = m_enemy.transform;
                        effEnemy.transform.localPosition = Vector3.zero;
                        effEnemy.transform.localScale = Vector3.one;
                        effEnemy.SetActive(true);
                    }
                }
                yield return new WaitForSeconds(0.5f);
                for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
                {
                    Card target = cardList[i];
                    if(effStatusForCard != null) {
                        GameObject effFace = Instantiate(effStatusForCard) as GameObject;
                        if(effFace != null) {
                            effFace.transform.parent = target.transform;
                            effFace.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                            effFace.transform.localScale = Vector3.one;
                            effFace.SetActive(true);
                            if (0 < i)   //一番最初以外はAudioを鳴らさない
                            {
                                VoteResultEffAudioCtrl audioCtrl = effFace.GetComponent<VoteResultEffAudioCtrl>();
                                if (audioCtrl != null)
                                {
                                    audioCtrl.ForceMute();
                                }
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(0.6f);
            }
            // The attack-down and HP-down effects skip cards that rejected the curse. Each sound
            // plays only when it isn't already playing, so it is heard once.
            if (isNeedEffeAtk)
            {
                for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
                {
                    Card target = cardList[i];
                    if (target.RejectCurseFlag == false)
                    {
                        btlSkillMgr.PlayEffectOnCard("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4", target);
                        if(soundMgr.IsPlayingSE(SoundManager.SE.ActionSkill) == false) {
                           soundMgr.PlaySE(SoundManager.SE.ActionSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }
                        m_enemy.InvokeAtkDownEffect(target);
                    }
                }
            }
            if (isNeedEffeHp)
            {
                for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
                {
                    Card target = cardList[i];
                    if (target.RejectCurseFlag == false)
                    {
                        btlSkillMgr.PlayEffectOnCard("EF_PowerUp_2D_Face_HPDown_9sgychbj9a", target);
                        if(soundMgr.IsPlayingSE(SoundManager.SE.WeakenAttribute) == false) {
                            soundMgr.PlaySE(SoundManager.SE.WeakenAttribute, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }
                        m_enemy.InvokeHpDownEffect(target);
                    }
                }
            }

            // This pause separates the down effects from the HP number display.
            yield return new WaitForSeconds(0.5f);

            // The HP number effect uses each card's stored negative value. Every card has an entry
            // here because the curse loop ran for the whole list whenever isNeedEffeHp was set.
            // Cards that rejected the curse get their flag cleared instead.
            if (isNeedEffeHp)
            {
                for (int i = 0, listCount = cardList.Count; i < listCount; ++i)
                {
                    Card target = cardList[i];
                    if (target.RejectCurseFlag == false)
                    {
                        target.InvokeSetHpUpDownEffectOnHP(hpValueForEffectByCard[target]);
                    }
                    else
                    {
                        target.RejectCurseFlag = false;
                    }
                }
                yield return new WaitForSeconds(1.0f);
            }
            // The templates are destroyed only after every clone has been made.
            Destroy(effBuffForCard);
            Destroy(effBuffBreak);
            Destroy(effStatusForEnemy);
            Destroy(effStatusForCard);

            // Each card's observers receive the ratio recorded before the curse together with the
            // current one.
            for (int i = 0, listCount = cardList.Count; i < listCount; ++i) 
            {
                float currentHpRatio = Utils.CalcHpRatioForSpecialSkillWindow(cardList[i]);
                float beforeHpRatio = currentHpRatio;
                if(beforeHpDict != null) {
                    beforeHpDict.TryGetValue(cardList[i], out beforeHpRatio);
                }
                cardList[i].NotifyObserverHPRatioChanged(beforeHpRatio, currentHpRatio);
            }

            m_enemy.SkillFinish();
        }
    }
}
