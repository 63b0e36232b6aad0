/*
 * Runs five enemy skills as coroutines: a self guard, a stun, a time-attack score penalty, an
 * attribute weaken and a zombie debuff. Each skill is a nested EnemySKillBase subclass whose Run
 * works on the shared m_enemy and m_skillArgs. Most paths set the enemy to State.Skill, wait for
 * SkillInvokeEffect, apply the skill's buff or event, and end by calling SkillFinish. The targeted
 * skills wait for their per-target effects through an effectCount counter before finishing. The
 * file also declares the Enemy enums and a struct that these skills and the rest of Enemy use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class Enemy : Character
{
    private partial class EnemySkill_StandGuard : EnemySKillBase
    {
        /// <summary>
        /// Puts a Guard buff on the enemy itself. A shield effect is shown first, and the buff is
        /// applied one second later.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = this.m_skillArgs.skillData;
            this.m_enemy.SetState(Enemy.State.Skill);
            yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
            List<GameObject> effList = new List<GameObject>();
            int guardValue = skill.param1;
            int guardType = skill.paramType;
            int guardAttr = skill.param2;
            int guardTurn = skill.param3;
            // The skill stops with SkillFinish, before anything is created, if the enemy has no
            // param, has no HP left, or has an attribute the skill does not cover.
            if (this.m_enemy.param == null)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            if (this.m_enemy.param.currentHp <= 0)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            // The skill data holds a set of attribute indexes, and the skill applies only when the
            // enemy's own attr is in that set.
            if (!skill.CheckContainAttrByIndex(this.m_enemy.param.attr))
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            // The shield is parented to the enemy's skill-invoke transform and takes the enemy's
            // rotation. AttrIconHelper then shows guardAttr, the attribute the guard will cover.
            GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_shield_big"));
            ef.transform.parent = this.m_enemy.GetInvokeSkillEffectTransform();
            ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            ef.transform.localScale = new Vector3(0.02584595f, 0.02584595f, 1f);
            ef.transform.rotation = this.m_enemy.transform.rotation;
            ef.GetComponent<AttrIconHelper>().SetAttribute(guardAttr);
            effList.Add(ef);
            yield return new WaitForSeconds(1f);
            // These checks run again after the one-second wait because the enemy's state may have
            // changed during it.
            if (this.m_enemy.param == null)
            {
                yield break;
            }
            if (this.m_enemy.param.currentHp <= 0)
            {
                yield break;
            }
            if (!skill.CheckContainAttrByIndex(this.m_enemy.param.attr))
            {
                yield break;
            }
            // SetupBuff takes param1 as the guard amount, paramType as its value type, param2 as
            // the guarded attribute and param3 as the turn count.
            this.m_enemy.SetupBuff(Enemy.BuffType.Guard, guardValue, guardType, guardAttr, guardTurn, 0, 0, 0, 0, 0, 0, -1, false);
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            // The shield effects are destroyed only after the buff and the sound, so the shield
            // stays visible until the guard is active.
            IEnumerator<GameObject> enumerator = effList.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    GameObject _obj = enumerator.Current;
                    UnityEngine.Object.Destroy(_obj);
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            effList.Clear();
            this.m_enemy.SkillFinish();
            yield break;
        }
    }
    private class EnemySkill_StunPlayer : EnemySKillBase
    {
        public EnemySkill_StunPlayer(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
        {
        }
        /// <summary>
        /// Stuns player cards. Each chosen card gets a skill-ball effect, and the stun is applied
        /// in that effect's callback.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = this.m_skillArgs.skillData;
            this.m_enemy.SetState(Enemy.State.Skill);
            yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
            // The characters in the skill args are turned into cards, and the true argument is
            // passed through to CharactersToCards.
            List<Card> targets = new List<Card>(this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true));
            if (targets.Count <= 0)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            // With AIOnly the list is used as given. Otherwise cards whose attribute the skill
            // does not cover are dropped, and the rest are cut to targetNum.
            if (this.m_skillArgs.option != Enemy.SkillTargetOption.AIOnly)
            {
                // The index moves forward only when a card is kept, because Remove shifts the next
                // card into slot i.
                for (int i = 0; i < targets.Count;)
                {
                    Card target = targets[i];
                    if (!skill.CheckContainAttrByIndex(target.GetAttr()))
                    {
                        targets.Remove(target);
                    }
                    else
                    {
                        i++;
                    }
                }
                // GetTargets picks targetNum cards from the filtered list. For example, with 5
                // matching cards and a targetNum of 2, only the 2 it returns stay.
                if (targets.Count > skill.targetNum)
                {
                    Card[] targetArray = this.m_enemy.GetTargets(targets.ToArray(), skill.targetNum);
                    targets.Clear();
                    targets.AddRange(targetArray);
                }
            }
            // The counter goes up once per target before its ball effect starts, and each callback
            // lowers it. This lets Run tell when every hit has landed.
            int effectCount = 0;
            IEnumerator<Card> enumerator = targets.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Card target = enumerator.Current;
                    effectCount++;
                    this.m_enemy.SkillBallEffect(target, null, delegate(Card _target, object foo)
                    {
                        // The sound plays only if it is not already playing, so several hits
                        // landing together do not layer it.
                        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute))
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.WeakenAttribute, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }
                        _target.SetupBuff(Card.BuffType.Stun, 0, 0, 0, skill.param1, 0, false, -1, true, false, 0, -1L, false, false, false);
                        Card.Buff b = _target.GetBuff(Card.BuffType.Stun);
                        // After SetupBuff, the stun buff is looked up. If the card has none,
                        // debuff reflection is set toward this enemy. If the card has one, the
                        // card's reflection is cleared.
                        if (b == null)
                        {
                            _target.SetSkillReflectionParamByDebuff(this.m_enemy);
                        }
                        else
                        {
                            _target.CleanReflection();
                        }
                        effectCount--;
                    });
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            // Run polls once per frame until all ball callbacks have run, then waits half a second
            // before SkillFinish.
            while (effectCount > 0)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            this.m_enemy.SkillFinish();
            yield break;
        }
    }
    private class EnemySkill_TimeAttackSnatchScore : EnemySKillBase
    {
        private const float TIMEATTACKSNATCHSCORE_WAIT_SHOW_TIME = 1f;
        public EnemySkill_TimeAttackSnatchScore(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
        {
        }
        /// <summary>
        /// Takes seconds from the time-attack score. It plays a UI effect and a falling number,
        /// then notifies QuestManager observers with an EnemySkill event.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = this.m_skillArgs.skillData;
            // A null skill and a quest that is not TimeAttack both end the skill at once. A null
            // skill ends it even before the state changes to Skill.
            if (skill == null)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            this.m_enemy.SetState(Enemy.State.Skill);
            QuestManager questMan = EL_Singleton<QuestManager>.GetInstance();
            if (!questMan.IsEventType(QuestData.AdditionalEventType.TimeAttack))
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            if (battleSkillMgr != null)
            {
                string effectBundleName = "EF_EN_TimeAttackSnatchScore_d1aqpwbyg2";
                // The effect bundle is built only when BattleSkillManager lacks it, and the old
                // bundle list is cleared first.
                if (!battleSkillMgr.HasBundleObject(effectBundleName))
                {
                    battleSkillMgr.ClearBundleResourceList();
                    battleSkillMgr.MakeESBundleResourceList(effectBundleName);
                }
                // The effect and the number font are parented under the time-attack controller
                // object that QuestManager returns.
                GameObject effectRoot = questMan.GetTAControllerObject();
                GameObject effect = battleSkillMgr.SearchAndInstantiate("EF_EN_TimeAttackSnatchScore_2D_UI");
                this.m_enemy.AttachEnemySkillAnimationEventListenr(effect);
                Transform effectTrans = effect.transform;
                effectTrans.parent = effectRoot.transform;
                effectTrans.localPosition = Vector3.back * 50f;
                effectTrans.localRotation = Quaternion.identity;
                yield return new WaitForSeconds(1f);
                GameObject numberFont = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/TimeAttackScoreFont"));
                TimeAttackScoreFont font = numberFont.GetComponent<TimeAttackScoreFont>();
                numberFont.transform.parent = effectRoot.transform;
                numberFont.transform.localPosition = new Vector3(35f, -20f, -120f);
                // With param1 = 5 the text is "-5" followed by the localized seconds-unit string.
                string scoreText = "-" + skill.param1 + GameString.GetString("QUEST_STATUS_UNIT_SEC");
                font.SetText(scoreText, false, false);
                font.StartDownAnim();
            }
            // The observer notification carries the skill data. It is sent even when
            // BattleSkillManager is null and no effect was shown.
            EventData eData = new EventData(EventData.Pattern.EnemySkill, skill);
            questMan.NotifyObserver(eData);
            yield return new WaitForSeconds(1.2f);
            this.m_enemy.SkillFinish();
            yield break;
        }
    }
    private class EnemySkill_WeakenAttribute : EnemySKillBase
    {
        public EnemySkill_WeakenAttribute(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
        {
        }
        /// <summary>
        /// Lowers the attribute of the targeted cards. Each card gets a ball effect, then an icon
        /// effect, and the WeakenAttribute buff is applied after that.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = this.m_skillArgs.skillData;
            this.m_enemy.SetState(Enemy.State.Skill);
            yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
            List<Card> targets = new List<Card>(this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true));
            if (targets.Count <= 0)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            // Unlike the stun, this skill drops cards by attribute but does not cut the list to
            // targetNum.
            if (this.m_skillArgs.option != Enemy.SkillTargetOption.AIOnly)
            {
                for (int i = 0; i < targets.Count;)
                {
                    Card target = targets[i];
                    if (!skill.CheckContainAttrByIndex(target.GetAttr()))
                    {
                        targets.Remove(target);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            // Here the counter goes down only in the innermost callback. Run therefore waits
            // through both the ball effect and the one-second icon effect of every card.
            int effectCount = 0;
            IEnumerator<Card> enumerator = targets.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Card target = enumerator.Current;
                    effectCount++;
                    this.m_enemy.SkillBallEffect(target, null, delegate(Card _target, object foo)
                    {
                        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute))
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.WeakenAttribute, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }
                        // param2 is passed as the attribute that the icon shows and that the buff
                        // records. param1, paramType and param3 go only to SetupBuff.
                        this.WeakenAttributeEffect(_target, skill.param2, delegate(Card __target)
                        {
                            __target.SetupBuff(Card.BuffType.WeakenAttribute, skill.param1, skill.paramType, skill.param2, skill.param3, 0, false, -1, true, false, 0, -1L, false, false, false);
                            __target.SetSkillReflectionParamByDebuff(this.m_enemy);
                            effectCount--;
                        });
                    });
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            while (effectCount > 0)
            {
                yield return null;
            }
            this.m_enemy.SkillFinish();
            yield break;
        }
        /// <summary>
        /// Starts the coroutine on the enemy and returns at once. The callback runs later, from
        /// inside that coroutine.
        /// </summary>
        private void WeakenAttributeEffect(Card target, int attr, Action<Card> callback)
        {
            this.m_enemy.StartCoroutine(this._WeakenAttributeEffect(target, attr, callback));
        }
        private IEnumerator _WeakenAttributeEffect(Card target, int attr, Action<Card> callback)
        {
            GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_ele_down"));
            ef.transform.parent = target.CardBody.transform;
            ef.transform.localPosition = new Vector3(0f, Enemy.TARGET_BUFF_POS_Z, Enemy.TARGET_BUFF_POS_Z);
            ef.transform.localScale = Vector3.one;
            ef.transform.rotation = this.m_enemy.transform.rotation;
            // If the prefab has no ico_element child, no icon is set, but the wait and the
            // callback still happen.
            Transform iconTransfrom = ef.transform.FindChild("ico_element");
            if (iconTransfrom != null)
            {
                exSprite icon = iconTransfrom.GetComponent<exSprite>();
                exAtlas atlas = icon.atlas;
                // attr is 1-based: attr 1 reads entry 0 of WEAKEN_ATTRIBUTE_FILENAME, and that
                // entry is added to the "genre_Sphere" sprite name.
                icon.SetSprite(atlas, atlas.GetIndexByName("genre_Sphere" + Consts.WEAKEN_ATTRIBUTE_FILENAME[attr - 1]), false);
                icon.Commit();
            }
            yield return new WaitForSeconds(1f);
            callback(target);
            yield break;
        }
    }
    private class EnemySkill_Zombi : EnemySKillBase
    {
        public EnemySkill_Zombi(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
        {
        }
        /// <summary>
        /// Puts a Zombi buff on cards whose attributes all fall inside the skill's attribute flag.
        /// Other cards with a Dark or Light bit only get a break effect.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = this.m_skillArgs.skillData;
            if (skill == null)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            this.m_enemy.SetState(Enemy.State.Skill);
            yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
            List<Card> cardList = new List<Card>(this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true));
            if (cardList.Count <= 0)
            {
                this.m_enemy.SkillFinish();
                yield break;
            }
            // With AIOnly, or when there are no more cards than targetNum, all cards are kept. No
            // attribute filter runs before the buff check below.
            if (this.m_skillArgs.option != Enemy.SkillTargetOption.AIOnly && cardList.Count > skill.targetNum)
            {
                Card[] targetArray = this.m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
                cardList.Clear();
                cardList.AddRange(targetArray);
            }
            // The zombie bundle list is cleared and built again on every use.
            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            battleSkillMgr.ClearBundleResourceList();
            battleSkillMgr.MakeESBundleResourceList("EF_EN_Zombie_8tjlm08i");
            GameObject enemyEff = battleSkillMgr.SearchAndInstantiate("EF_EN_Zombie_3D_Enemy");
            // The one-second wait happens only when the enemy-side effect was created.
            if (enemyEff != null)
            {
                enemyEff.SetActive(true);
                enemyEff.transform.parent = this.m_enemy.transform;
                enemyEff.transform.localPosition = Vector3.zero;
                Utils.AttachNotifyObject(enemyEff, this.m_enemy.gameObject, false);
                yield return new WaitForSeconds(1f);
            }
            int valueType = skill.paramType;
            int value = skill.param1;
            int value2 = skill.param2;
            int attr = skill.MakeAttributeFlag();
            int turn = skill.param3;
            // A turn value of -1 means endless. A value of -2 also means endless, with turn stored
            // as -1, and it records this enemy's index in EnemyManager for the buff.
            bool isEndless = turn == -1;
            int enemyDeadRecoverIndex = -1;
            if (turn == -2)
            {
                turn = -1;
                isEndless = true;
                enemyDeadRecoverIndex = EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(this.m_enemy);
            }
            IEnumerator<Card> enumerator = cardList.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Card target = enumerator.Current;
                    target.SetSkillReflectionParamByDebuff(this.m_enemy);
                    // guardAttrBit has every bit the skill does not cover. For example, with attr
                    // = Fire|Water = 3, a Dark card (8) gives 8 & ~3 = 8, which is not zero, so no
                    // buff. A Fire card (1) gives 1 & ~3 = 0, so the buff applies.
                    int guardAttrBit = ~attr;
                    int targetAttrBit = (target.param == null) ? 0 : target.param.GetAttributeBit();
                    if ((guardAttrBit & targetAttrBit) != 0)
                    {
                        // 8 and 16 are the Dark and Light bits of EnemyAttribute, and Dark is
                        // checked first. An uncovered card with neither bit gets no effect and no
                        // buff.
                        if ((targetAttrBit & 8) != 0)
                        {
                            GameObject ef = battleSkillMgr.SearchAndInstantiate("EF_EN_Zombie_2D_Face_Break_Dark");
                            if (ef != null)
                            {
                                ef.SetActive(true);
                                ef.transform.parent = target.transform;
                                ef.transform.localPosition = Vector3.zero;
                                Utils.AttachNotifyObject(ef, this.m_enemy.gameObject, false);
                            }
                        }
                        else if ((targetAttrBit & 16) != 0)
                        {
                            GameObject ef = battleSkillMgr.SearchAndInstantiate("EF_EN_Zombie_2D_Face_Break_Light");
                            if (ef != null)
                            {
                                ef.SetActive(true);
                                ef.transform.parent = target.transform;
                                ef.transform.localPosition = Vector3.zero;
                                Utils.AttachNotifyObject(ef, this.m_enemy.gameObject, false);
                            }
                        }
                    }
                    else
                    {
                        GameObject ef = battleSkillMgr.SearchAndInstantiate("EF_EN_Zombie_2D_Face");
                        if (ef != null)
                        {
                            ef.SetActive(true);
                            ef.transform.parent = target.transform;
                            ef.transform.localPosition = Vector3.zero;
                            Utils.AttachNotifyObject(ef, this.m_enemy.gameObject, false);
                        }
                        // A card with a null param has attribute bit 0, so it always reaches this
                        // branch and gets the buff.
                        target.SetupBuff(Card.BuffType.Zombi, value, valueType, attr, turn, value2, isEndless, enemyDeadRecoverIndex, true, false, 0, -1L, false, false, false);
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            yield return new WaitForSeconds(0.5f);
            this.m_enemy.SkillFinish();
            yield break;
        }
    }
    /// <summary>
    /// Normal and NORMAL are aliases of Magic. Max equals 2, the count of distinct values.
    /// </summary>
    public enum AttackType
    {
        Magic,
        Tackle,
        Max,
        Normal = Magic,
        NORMAL = Magic,
    }
    /// <summary>
    /// Values count up from Guard = 0, and each BLANKn sits at value n. Members after the blanks,
    /// such as Provocation = 19 and Panic = 25, keep their numbers because of them.
    /// </summary>
    public enum BuffType
    {
        Unknown = -1,
        Guard,
        AttackCounter,
        SkillCounter,
        ChargeUp,
        Poison,
        DamageBlock,
        AttackCounterToAi,
        SkillCounterToAi,
        AbsoluteDefense,
        AttackCounterMulti,
        DeathWarrant,
        PowerUp,
        AttrAbsorption,
        AttrWeaken,
        TimeBom,
        AccumulateDamageBlock,
        AbsoluteLayerBlock,
        BLANK17,
        BLANK18,
        Provocation,
        AbsoluteGoldDefense,
        Escape,
        AttrIncreaseGuard,
        Predation,
        Overheat,
        Panic,
        BLANK26,
        BLANK27,
        BLANK28,
        BLANK29,
        BLANK30,
        BLANK31
    }
    public enum CounterType
    {
        Attack,
        Skill,
        Poison,
        AttackToAi,
        SkillToAi,
        AttackMulti
    }
    /// <summary>
    /// MAX equals 4, the number of gauge colors before it.
    /// </summary>
    private enum HP_GAUGE_NO
    {
        RED,
        ORANGE,
        YELLOW,
        GREEN,
        MAX
    }
    public struct OnCompletePanicAttackEffectParam
    {
        public Character target;
        public GameObject attackEffect;
    }
    public enum PANIC_TYPE
    {
        NONE,
        NOMAL,
        HAGAN4
    }
    /// <summary>
    /// The three skills above that choose targets skip their attribute filter and their targetNum
    /// cut when AIOnly is set.
    /// </summary>
    public enum SkillTargetOption
    {
        SkillAndAI,
        SkillOnly,
        AIOnly
    }
    public enum State
    {
        Entry,
        Idle,
        Attack,
        AttackAll,
        Damaged,
        Dead,
        Disable,
        Skill,
        /// <summary>
        /// RaidStateTop and RaidDeadWait share value 8, and RaidStateEnd is 11. So RaidStateTop
        /// through RaidStateEnd spans RaidDeadWait, RaidDead and RaidFinish.
        /// </summary>
        RaidStateTop = 8,
        RaidDeadWait = 8,
        RaidDead,
        RaidFinish,
        RaidStateEnd = 11,
        RaidStunWait,
        RaidStun,
        RaidStunFinish,
        RaidNpcFinish,
        Coop2PAttackWait,
        LoseAttackEntry,
        LoseAttackDead,
        Angry,
        Coop2PDeadWait,
        /// <summary>
        /// Max equals 21, one past Coop2PDeadWait.
        /// </summary>
        Max,
        // 別の版の名前
        None = Entry,
        Death = Dead,
        RaidDeathDisappear = RaidFinish
    }
    public enum Status
    {
        None,
        Slowly,
        // 別の版の名前
        Slow = Slowly,
        Weaken = Slowly
    }
    // 属性のビット (EnemySkillData.MakeAttributeFlag の並び)
    public enum EnemyAttribute
    {
        Fire = 1 << 0,
        Water = 1 << 1,
        Thunder = 1 << 2,
        /// <summary>
        /// Dark (8) and Light (16) are the bits the Zombi skill tests to choose its break effect. A
        /// Fire|Dark flag is 9.
        /// </summary>
        Dark = 1 << 3,
        Light = 1 << 4
    }
}
