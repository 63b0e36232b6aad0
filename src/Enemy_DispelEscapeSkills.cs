/*
 * Implements a set of enemy skill routines nested inside Enemy: death marking, skill-charge
 * discharge, dispel, splitting into two enemies, escape, fear, guard, guard-ignoring attack, field
 * attack and a forward-move event. Each active skill derives from EnemySKillBase and runs as a
 * coroutine. It reads m_skillArgs, puts m_enemy into State.Skill, plays timed effects and applies
 * buffs or damage to cards or enemies. Most of these routines end by calling m_enemy.SkillFinish
 * so the enemy's action can continue. Division is a passive skill whose IsUse decides whether its
 * Run is started. Per-target hits go through SkillBallEffect callbacks, counted down by a local
 * counter that the coroutine polls each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

public partial class Enemy : Character
{
    /// <summary>
    /// デスセンススキル
    /// </summary>
    private partial class EnemySkill_DeathSend : EnemySKillBase
    {
        /// <summary>
        /// Picks target cards that are not yet marked and plays a warrant effect while tinting the
        /// background toward dark red. It sends a skill ball to each target and waits for every
        /// hit. It then applies the DeathSend buff from the skill's param1, paramType and param3,
        /// and fades the tint back. Every exit path, early or normal, calls SkillFinish.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(Enemy.State.Skill);

            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
            int targetNum = skill.targetNum;
            // For AIOnly the provided characters are already the chosen set, so the count widens
            // to all of them and the target and targetNum checks are skipped. Otherwise a target
            // value of 1 or a non-positive targetNum ends the skill with no effect.
            if (m_skillArgs.option == SkillTargetOption.AIOnly)
            {
                targetNum = m_skillArgs.characters.Length;
            }
            else if (skill.target == 1 || skill.targetNum <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            Card[] cardList = m_enemy.CharactersToCards(m_skillArgs.characters, true);
            if (cardList.Length <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            //既にデスセンスにかかっているやつを除く
            List<Card> tmpCardList = new List<Card>();
            foreach (Card cardData in cardList)
            {
                // Cards that already carry a DeathSend buff are left out, so only unmarked cards
                // can be chosen below.
                if (cardData.GetBuff(Card.BuffType.DeathSend) != null) continue;
                tmpCardList.Add(cardData);
            }

            if (tmpCardList.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            // An empty result skips every effect and the buff, and goes straight to SkillFinish.
            Card[] targets = m_enemy.GetTargets(tmpCardList.ToArray(), targetNum);
            if (targets.Length > 0)
            {
                GameObject deathWarrant = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_DeathWarrant"));
                GameManager gameMan = GameManager.I;
                // In defender and single 3D battles the warrant effect hangs from the raid skill
                // transform; in other modes it hangs from the enemy itself.
                if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
                {
                    deathWarrant.transform.parent = m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
                }
                else
                {
                    deathWarrant.transform.parent = m_enemy.transform;
                }
                deathWarrant.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                deathWarrant.transform.rotation = m_enemy.transform.rotation;
                Destroy(deathWarrant, 2f);

                Color bg_color = new Color(0.39f, 0.00f, 0.00f);
                // Tweens the multiply background color from white to dark red over
                // DEFAULT_CAMSHAKE_RANGE seconds. Each step is sent to OnUpdateSendMulBGColor on
                // the enemy's game object.
                Hashtable hash = iTween.Hash(
                    "from",     Color.white,
                    "to",       bg_color,
                    "time",     Enemy.DEFAULT_CAMSHAKE_RANGE,
                    "onupdate", "OnUpdateSendMulBGColor");
                iTween.ValueTo(m_enemy.gameObject, hash);

                GameObject screen_frost = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_camera_DeathWarrant")); // エフェクトに不具合回避のため
                // Unlike the warrant, this camera effect has no timed Destroy; it lives until the
                // explicit Destroy after the buffs are applied.
                screen_frost.transform.parent = GameManager.GetInstance().BattleCamera.transform;
                screen_frost.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                screen_frost.transform.localRotation = Quaternion.identity;

                yield return new WaitForSeconds(2.0f);

                // effectCount goes up once per target before its ball is launched and down inside
                // that ball's callback. The while loop below therefore waits until every hit
                // callback has run, and it does not end if a callback never runs.
                int effectCount = 0;
                foreach (Card target in targets)
                {
                    ++effectCount;
                    m_enemy.SkillBallEffect(target, null, delegate(Card _target, System.Object foo)
                    {
                        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_DeathWarrant"));
                        obj.transform.parent = _target.transform;
                        obj.transform.localPosition = new Vector3(0f, 0f, Card.TARGET_BUFF_POS_Z);
                        obj.transform.localScale = Vector3.one;
                        obj.transform.rotation = m_enemy.transform.rotation;

                        Destroy(obj, 2.0f);

                        // The hit callback starts the death color routine on the struck card and
                        // records skill reflection for this debuff, after placing a two-second hit
                        // effect.
                        m_enemy.StartCoroutine(m_enemy._StartCompleteDeatnColor(_target));

                        _target.SetSkillReflectionParamByDebuff(m_enemy);

                        --effectCount;
                    });
                }

                while (effectCount > 0)
                {
                    yield return null;
                }

                //公式における毒SE
                SoundManager.GetInstance().PlaySE(SoundManager.SE.Poison, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                yield return new WaitForSeconds(1.0f);
                foreach (Card card in targets)
                {
                    // Buffs are applied only after all hits land and a one-second pause, and every
                    // target gets the same values.
                    card.SetupBuff(Card.BuffType.DeathSend, skill.param1, skill.paramType, 65535, skill.param3, 0, false);
                }

                Hashtable finHash = iTween.Hash(
                    "from",     bg_color,
                    "to",       gameMan.defaultMulBGColor,
                    "time",     1.0f,
                    "onupdate", "OnUpdateSendMulBGColor");
                // Completing the red tween that may still be running keeps it from fighting the
                // one-second fade back to the game's default background color.
                iTween.Complete(m_enemy.gameObject);
                iTween.ValueTo(m_enemy.gameObject, finHash);

                Destroy(screen_frost);
                yield return new WaitForSeconds(0.5f);
            }

            m_enemy.SkillFinish();
        }
    }

    /// <summary>
    /// 鎮火スキル
    /// </summary>
    private class EnemySkill_Discharge : EnemySKillBase
    {
        public EnemySkill_Discharge(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Narrows the target cards by attribute and count. Each card with a guard-discharge awake
        /// ability is skipped; every other card loses param1 skill turns and its charged flag.
        /// Legend mode and the charged effect are removed only when the card's checks now report it
        /// uncharged. A fixed four-second wait closes the skill.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(Enemy.State.Skill);

            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));
            if (cardList.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            // For AIOnly the provided cards are used as they are. Otherwise cards whose attribute
            // is not in the skill's list are dropped, and the rest are narrowed to targetNum.
            if (m_skillArgs.option != SkillTargetOption.AIOnly)
            {
                // The index advances only when a card is kept, because Remove shifts the later
                // cards into slot i. Example: in [A, B, C], dropping B at i = 1 moves C to index
                // 1, which is checked next.
                for (int i = 0; i < cardList.Count; )
                {
                    Card target = cardList[i];
                    if (!skill.CheckContainAttrByIndex(target.GetAttr()))
                    {
                        cardList.Remove(target);
                        continue;
                    }
                    ++i;
                }

                // With targetNum or fewer matching cards, all of them are targets and GetTargets
                // is not called. Example: targetNum 2 with three matches narrows to two.
                if (cardList.Count > skill.targetNum)
                {
                    Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
                    cardList.Clear();
                    cardList.AddRange(targetArray);
                }
            }

            // The enemy-side effect and its sound play once, even if every card turns out to be
            // guarded or none passed the filter.
            InvokeDischargeEffectOnEnemy();

            int reduceTurn = skill.param1;
            bool hasGuardAwake = false;
            foreach (Card target in cardList)
            {
                // A guarded card still gets reflection parameters set, but it keeps its turns, its
                // charge and any legend mode.
                hasGuardAwake = target.CheckHasGuardDischargeAwake();
                if (hasGuardAwake)
                {
                    target.SetSkillReflectionParamByDebuff(m_enemy);
                    continue;
                }
                InvokeDischargeEffectOnCard(target);

                // The charge checks run after the turn reduction and the cleared flag, so they see
                // the new state when deciding whether to tear down effects.
                target.ReduceSSTurn(reduceTurn, true);
                target.param.isSkillCharged = false;
                if (!target.IsAdvSpSkillCharged(false))
                {
                    target.DestroyLegendModeEffect();
                    target.CancelLegendMode();
                }
                if (!target.IsSpSkillCharged(false) && target.ExistsSpSkillChargedEffect())
                {
                    target.DestroySpSkillChargedEffect();
                }

                target.SetSkillReflectionParamByDebuff(m_enemy);
            }

            // The fixed wait covers the face effects and the delayed sounds queued up to 3.2
            // seconds after each card's effect.
            yield return new WaitForSeconds(4.0f);

            m_enemy.SkillFinish();
            yield break;
        }

        /// <summary>
        /// Stores the effect in m_enemy.m_effectDischarge, so that field is overwritten on each use
        /// and becomes null when the resource is not found. An invalid skill manager or missing
        /// resource returns before the sound plays.
        /// </summary>
        private void InvokeDischargeEffectOnEnemy()
        {
            if (!BattleSkillManager.IsValid())
            {
                return;
            }

            m_enemy.m_effectDischarge = BattleSkillManager.I.SearchESResourceAndInstantiate("EF_SkillExtinguish_3D_Enemy_iwlbbw57pp");
            if (m_enemy.m_effectDischarge == null)
            {
                return;
            }

            m_enemy.m_effectDischarge.transform.parent = m_enemy.transform;
            m_enemy.m_effectDischarge.transform.localPosition = new Vector3(0f, -0.4f, -0.1f);
            m_enemy.m_effectDischarge.transform.localScale = Vector3.one;

            SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }

        /// <summary>
        /// Every card gets its own face effect, but the sounds are guarded. The attack sound is
        /// skipped while one is playing. The delayed ActionSkill and Composition sounds are skipped
        /// while one is already queued. When several cards are discharged in the same pass, they
        /// share one set of sounds.
        /// </summary>
        private void InvokeDischargeEffectOnCard(Card card)
        {
            if (!BattleSkillManager.IsValid())
            {
                return;
            }

            GameObject effCard = BattleSkillManager.I.SearchESResourceAndInstantiate("EF_SkillExtinguish_2D_Face_kmhdmtt8p3");
            if (effCard == null)
            {
                return;
            }

            effCard.transform.parent = card.transform;
            effCard.transform.localPosition = new Vector3(0f, 10f, -0.1f);
            effCard.transform.localScale = Vector3.one;
            effCard.transform.rotation = card.transform.rotation;

            SoundManager manager = SoundManager.GetInstance();
            if (manager == null)
            {
                return;
            }
            if (!manager.IsPlayingSE(SoundManager.SE.Em_Atk_W))
            {
                manager.PlaySE(SoundManager.SE.Em_Atk_W, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
            if (!manager.IsWaitingPlaySE(SoundManager.SE.ActionSkill))
            {
                manager.PlayDelayedSE(2.0f, SoundManager.SE.ActionSkill, -1);
            }
            if (!manager.IsWaitingPlaySE(SoundManager.SE.Composition))
            {
                manager.PlayDelayedSE(3.2f, SoundManager.SE.Composition, 4);
            }
        }
    }

    private class EnemySkill_DispelPlayer : EnemySKillBase
    {
        public EnemySkill_DispelPlayer(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Keeps only the characters whose checkDispel accepts the skill's dispel bit flag and
        /// chooses targets from them. Each skill ball callback calls OnAttackDispel with that same
        /// flag and records skill reflection. The skill ends after a fixed 2.5-second wait.
        /// </summary>
        public override IEnumerator Run()
        {

            m_enemy.SetState(Enemy.State.Skill);

            EnemySkillData skill = m_skillArgs.skillData;

            // The invoke effect here is keyed by the skill's name, not by the full skill
            // arguments.
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect_str(m_skillArgs.skillData.name));

            List<Character> list = new List<Character>();
            foreach (Character characterData in m_skillArgs.characters)
            {
                if (!characterData.checkDispel(m_skillArgs.skillData.getSpSkillDispelBitFlag())) continue;
                list.Add(characterData);
            }

            // When no character can be dispelled, the skill ends right after the name effect,
            // without the closing wait.
            if (list.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            // AIOnly widens the count to every dispellable character; otherwise the skill's
            // targetNum applies.
            int targetNum = skill.targetNum;
            if (m_skillArgs.option == SkillTargetOption.AIOnly)
            {
                targetNum = list.Count;
            }

            Card[] targets = m_enemy.GetTargets(m_enemy.CharactersToCards(list.ToArray(), true), targetNum);
            if (targets.Length > 0)
            {
                // Same counter pattern as the death marking skill: each callback lowers the count,
                // and the loop below yields until it reaches zero.
                int effectCount = 0;
                foreach (Card target in targets)
                {
                    ++effectCount;
                    m_enemy.SkillBallEffect(target, null, delegate(Card _target, System.Object foo)
                    {
                        _target.OnAttackDispel(m_skillArgs.skillData.getSpSkillDispelBitFlag());

                        _target.SetSkillReflectionParamByDebuff(m_enemy);

                        --effectCount;
                    });
                }

                while (effectCount > 0)
                {
                    yield return null;
                }
            }            

			// This wait runs even when GetTargets returned no cards.
			yield return new WaitForSeconds(2.5f);

            m_enemy.SkillFinish();
            yield break;
        }
    }

    /// <summary>
    /// Passive split skill. When the enemy is the only one left alive, a dead enemy slot is rebuilt
    /// from this enemy's division data, and both enemies' HP is set from param1 and param2.
    /// </summary>
    public class EnemySkill_Division : EnemyPassiveSkillBase
    {
        public EnemySkill_Division(Enemy enemy, EnemySkillData skillData, int skillIndex) : base(enemy, skillData, skillIndex)
        {
        }

        public override EnemyPassiveManager.PassiveType Type
        {
            get { return EnemyPassiveManager.PassiveType.Division; }
        }

        /// <summary>
        /// スキル発動するならtrueを返します
        /// </summary>
        /// <param name="actionTiming">行動タイミング</param>
        /// <param name="isResume">リジューム処理時ならtrue</param>
        public override bool IsUse(EnemyPassiveManager.ActionTiming actionTiming, bool isResume)
        {
            // 既に死亡している場合にはスキル発動しない
            if (m_enemy.IsDead() || !EnemyPassiveManager.I.IsEnabledDivision)
            {
                return false;
            }

            // 生きている敵の総数を取得
            int count = 0;
            // Counts slots with HP above zero among the first EnemyNum entries of the enemy array.
            // The skill fires only when that count is zero or one.
            int enemyNum = EnemyManager.GetInstance().EnemyNum;
            Enemy[] enemies = EnemyManager.GetInstance().enemys;
            for (int i = 0; i < enemyNum; i++)
            {
                if (enemies[i].GetHP() > 0)
                {
                    ++count;
                }
            }

            // 残りが２体以上の時は分裂スキルが機能しない
            if (count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// If only one enemy slot is in use, adds a second one. Takes the last slot with no HP as
        /// the destination and rebuilds it from the source's division data. Records it in the quest
        /// step's division table, splits HP and saves player status, then waits for the division
        /// effect.
        /// </summary>
        public override IEnumerator Run()
        {
            // 敵を２体にする
            EnemyManager enMng = EnemyManager.GetInstance();
            Enemy[] enemies = enMng.enemys;
            if (enMng.EnemyNum == 1)
            {
                // Raising EnemyNum from 1 to 2 brings slot 1 into the dead-slot search below.
                enMng.SetEnemyNum(enMng.EnemyNum + 1);
            }

            // 分裂元と分裂先を検索
            Enemy src = m_enemy;
            Enemy dst = null;
            int dst_index = 0;
            // The loop never breaks, so when several slots are dead the highest index wins.
            // Example: slot 0 alive and slots 1 and 2 dead gives dst = slot 2.
            for (int i = 0; i < enMng.EnemyNum; i++)
            {
                if (enemies[i].GetHP() <= 0)
                {
                    dst = enemies[i];
                    dst_index = i;
                }
            }
            // With no dead slot found, the routine ends before any buff, data or HP change.
            if (src == null || dst == null)
            {
                yield break;
            }

            // 分裂先のバフとパッシブスキルを初期化
            dst.DestroyBuffs();
            src.StartDivision();

            yield return new WaitForSeconds(1.0f);


            // 分裂元と分裂先のステータス変更（キャラIDと属性は変更しない）
            EnemyData data = src.CreateDivisionEnemyData();
            // A revival setting already held by the destination slot is copied into the new data,
            // replacing whatever the source's data carried.
            if (dst.param != null && dst.param.revivalEnemyId > 0)
            {
                data.revivalEnemyId = dst.param.revivalEnemyId;
                data.revivalType = dst.param.revivalType;
            }
            dst.SetEnemyData(data, true);
            dst.SetOrbPosition(m_enemyIndex);
            dst.Init(default(Vector3));
            dst.InitializePassiveSkill(false);
            dst.SetState(Enemy.State.Idle);
            // The HP filled to max here is replaced by CalculateDivisionEnemyHP further down.
            dst.SetHP(dst.GetMaxHP());

            // オブジェクトを表示
            if (!dst.gameObject.activeSelf)
            {
                dst.gameObject.SetActive(true);
            }

            // 分裂元［現在の敵］
            //                  ↓
            // ［購読者スタック］→［分裂先［倒された敵］］

            // 分裂先と分裂元の情報を格納
            Dictionary<int, EnemyData> divisionDic = QuestManager.GetInstance().currentQuestStep.battleEnemyData.divisionEnemyData;
            // If this slot already holds a division entry, that earlier copy is counted as a
            // division death before the entry is replaced. Example: a slot reused by a second
            // split adds one to divisionDeathNum.
            if (divisionDic.ContainsKey(dst_index))
            {
                ++QuestManager.GetInstance().currentQuestStep.battleEnemyData.divisionDeathNum;
                divisionDic.Remove(dst_index);
            }
            divisionDic.Add(dst_index, dst.param);

            //HP計算
            CalculateDivisionEnemyHP(src, dst);
            // Player status is saved only once the enemy table and both HP values are settled.
            PlayersStatus.GetInstance().SaveAllPlayerStatus(false);

            yield return m_enemy.StartCoroutine(m_enemy.DivisionEffectRoutine(src, dst));

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// 敵のHP計算を行う
        /// </summary>
        /// <param name="src">分裂元</param>
        /// <param name="dst">分裂先</param>
        private void CalculateDivisionEnemyHP(Enemy src, Enemy dst)
        {
            // HP設定
            int param1 = m_skillData.param1;
            // param1 is a percentage of the source's max HP, capped at
            // kSpecialSkillEffect_M_to_L_BorderValue. A value of zero or less keeps the source's
            // current HP.
            if (param1 > kSpecialSkillEffect_M_to_L_BorderValue)
            {
                param1 = kSpecialSkillEffect_M_to_L_BorderValue;
            }
            int hp;
            int maxHP = src.GetMaxHP();
            if (param1 <= 0)
            {
                hp = src.param.currentHp;
            }
            else
            {
                // Example: param1 50 with max HP 3000 gives 1500. The checks below then keep the
                // result between 1 and maxHP, so a tiny percentage never leaves the enemy at 0.
                hp = (int)((param1 / 100.0f) * maxHP);
            }
            if (hp <= 0)
            {
                hp = 1;
            }
            else if (hp > maxHP)
            {
                hp = maxHP;
            }
            src.SetHP(hp);

            // The destination uses param2 against its own max HP. With param2 zero or less it
            // copies the source's HP as just set above. Example: source set to 1500 and param2 0
            // gives the destination 1500, clamped to its own max.
            param1 = m_skillData.param2;
            if (param1 > kSpecialSkillEffect_M_to_L_BorderValue)
            {
                param1 = kSpecialSkillEffect_M_to_L_BorderValue;
            }
            maxHP = dst.GetMaxHP();
            if (param1 <= 0)
            {
                hp = src.param.currentHp;
            }
            else
            {
                hp = (int)((param1 / 100.0f) * maxHP);
            }
            if (hp <= 0)
            {
                hp = 1;
            }
            else if (hp > maxHP)
            {
                hp = maxHP;
            }
            dst.SetHP(hp);
        }
    }

    /// <summary>
    /// 逃走スキル
    /// </summary>
    private class EnemySkill_Escape : EnemySKillBase
    {
        public EnemySkill_Escape(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// When the enemy is alive and its attribute is listed, replaces any Escape buff with one
        /// lasting param1 turns and plays the invoke effect. A param1 of zero escapes at once
        /// instead. Both paths wait one second and call SkillFinish.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            // The old Escape buff is removed first, so at most one remains. If the conditions
            // below fail, the enemy is simply left without one.
            if (m_enemy.GetBuff(Enemy.BuffType.Escape) != null)
            {
                m_enemy.DestroyBuff(Enemy.BuffType.Escape);
            }

            m_enemy.SetState(Enemy.State.Skill);

            int paramType = skill.paramType;
            int turn = skill.param1;
            // param1は強制ターン数（-1=無制限、0=0ターン後で強制逃走、それ以外は指定ターン後で強制逃走）
            if (m_enemy.IsCheckAlivingEnemy(m_enemy.param) && skill.CheckContainAttrByIndex(m_enemy.param.attr) && turn != 0)
            {
                m_enemy.SetupBuff(Enemy.BuffType.Escape, 0, paramType, 0, turn, skill.id, 0, 0, 0, 0, 0);
                // The first-update-turn flag is raised only for an enemy that does not attack
                // first.
                if (!m_enemy.param.preemptiveAttack)
                {
                    m_enemy.m_isEscapeFirstUpdateTurn = true;
                }

                yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
            }

            if (turn == 0)
            {
                // The immediate escape does not depend on the alive or attribute checks above.
                m_enemy.ExecuteEscape(null, true);
            }

            yield return new WaitForSeconds(1.0f);

            m_enemy.SkillFinish();
            yield break;
        }
    }

    /// <summary>
    /// 恐怖スキル.
    /// </summary>
    private class EnemySkill_Fear : EnemySKillBase
    {
        public EnemySkill_Fear(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Chooses target cards, plays the enemy fear effect and applies a Fear buff. The buff goes
        /// to each card whose main attribute matches the skill's attribute flag or whose sub
        /// attribute matches param1's bits. param2 and param3 are the values, paramType the value
        /// type and param4 the turns.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(Enemy.State.Skill);

            // スキル全体エフェクト
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
            List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));
            if (cardList.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            // For AIOnly all provided cards stay. Otherwise GetTargets narrows the list when more
            // cards remain than targetNum.
            if (m_skillArgs.option != SkillTargetOption.AIOnly && cardList.Count > skill.targetNum)
            {
                Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
                cardList.Clear();
                cardList.AddRange(targetArray);
            }

            // 敵のスキル演出
            GameObject enemyEff = BattleSkillManager.GetInstance().SearchESResourceAndInstantiate("EF_EN_Fear_ru7vemtz");
            // The one-second pause happens only when the effect resource was found.
            float enemyEffectTime = 1.0f;
            if (enemyEff != null)
            {
                enemyEff.SetActive(true);
                enemyEff.transform.parent = m_enemy.transform;
                enemyEff.transform.localPosition = Vector3.zero;
                Utils.AttachNotifyObject(enemyEff, m_enemy.gameObject, false);
                yield return new WaitForSeconds(enemyEffectTime);
            }

            int valueType = skill.paramType;
            int subAttrBit = skill.param1;
            int value = skill.param2;
            int value2 = skill.param3;
            int attr = skill.MakeAttributeFlag();
            int turn = skill.param4;
            bool isEndless = (turn == -1);  // turn = -1。パラメータ上は-1は無限だが、実際の値としては無限ではない
            int enemyDeadRecoverIndex = -1;
            // -2 becomes an endless buff stored with turn -1, and it records this enemy's index as
            // enemyDeadRecoverIndex for SetupBuff. Every other turn value leaves that index at -1.
            if (turn == -2)  //! 回復不能フィールド
            {
                turn = -1;
                isEndless = true;
                enemyDeadRecoverIndex = EnemyManager.GetInstance().FindEnemyIndex(m_enemy);
            }

            for (int count = cardList.Count, i = 0; i < count; ++i)
            {
                // Reflection parameters are set before the attribute check, so cards that are
                // skipped still receive them.
                cardList[i].SetSkillReflectionParamByDebuff(m_enemy);
                if (!IsBuffTarget(cardList[i], attr, subAttrBit))
                {
                    continue;
                }

                cardList[i].SetupBuff(Card.BuffType.Fear, value, valueType, attr, turn, value2, isEndless, enemyDeadRecoverIndex, true);
            }

            yield return new WaitForSeconds(0.5f);

            m_enemy.SkillFinish();
            yield break;
        }

        /// <summary>
        /// The main attribute is tested against the flag from MakeAttributeFlag, the sub attribute
        /// against param1's bits; a match on either is enough. A null card is never a target.
        /// </summary>
        private bool IsBuffTarget(Card target, int attr, int subAttr)
        {
            if (target == null)
            {
                return false;
            }

            // 属性ごとに属性判定を行う

            // メイン属性
            if (CheckMatchAttribute(target.GetAttr(), attr))
            {
                return true;
            }

            // サブ属性
            if (CheckMatchAttribute(target.GetSubAttr(), subAttr))
            {
                return true;
            }

            return false;
        }

        private bool CheckMatchAttribute(int targetAttr, int attr)
        {
            // An attribute of -1 never matches. Any other value is turned into a bit by
            // ConvertAttributeBit and must overlap the mask.
            if (targetAttr == -1)
            {
                return false;
            }

            if ((attr & Utils.ConvertAttributeBit(targetAttr)) == 0)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// ガードスキル
    /// </summary>
    private class EnemySkill_Guard : EnemySKillBase
    {
        public EnemySkill_Guard(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Gives the Guard buff to every living enemy whose attribute the skill lists, with param1
        /// as value, paramType as type, param2 as the guarded attribute and param3 as turns. After
        /// the invoke effect it shows an attribute shield on each of those enemies for about one
        /// second.
        /// </summary>
        public override IEnumerator Run()
        {
            // ダメージを受けたらバフ解除
            EnemySkillData skill = m_skillArgs.skillData;
            m_enemy.SetState(Enemy.State.Skill);

            List<GameObject> effList = new List<GameObject>();
            Enemy[] enemys;
            // Defender and single 3D battles take the list from GetAllEnemy; other battles use the
            // enemys array.
            if (GameManager.I.IsDefender() || GameManager.I.IsSingle3dBattle())
            {
                enemys = EnemyManager.I.GetAllEnemy();
            }
            else
            {
                enemys = EnemyManager.I.enemys;
            }

            int guardValue = skill.param1;
            int guardType = skill.paramType;
            int guardAttr = skill.param2;
            int guardTurn = skill.param3;
            // Null entries, entries without param and enemies with no HP are all skipped before
            // the attribute check.
            foreach (Enemy enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }
                if (enemy.param == null)
                {
                    continue;
                }
                if (enemy.param.currentHp <= 0)
                {
                    continue;
                }
                if (!skill.CheckContainAttrByIndex(enemy.param.attr))
                {
                    continue;
                }

                // Buffs are in place before the invoke effect starts playing.
                enemy.SetupBuff(BuffType.Guard, guardValue, guardType, guardAttr, guardTurn, 0, 0, 0, 0, 0, 0);
            }

            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            // The second pass repeats the same filters to decide where shields appear.
            foreach (Enemy enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }
                if (enemy.param == null)
                {
                    continue;
                }
                if (enemy.param.currentHp <= 0)
                {
                    continue;
                }
                if (!skill.CheckContainAttrByIndex(enemy.param.attr))
                {
                    continue;
                }

                GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_shield_big"));
                ef.transform.parent = enemy.GetInvokeSkillEffectTransform();
                ef.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
                ef.transform.localScale = new Vector3(0.02584595f, 0.02584595f, 1f);
                ef.transform.rotation = enemy.transform.rotation;

                AttrIconHelper helper = ef.GetComponent<AttrIconHelper>();
                // The shield icon displays the guarded attribute taken from param2.
                helper.SetAttribute(guardAttr);

                effList.Add(ef);
            }

            yield return new WaitForSeconds(1.0f);

            SoundManager.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

            foreach (var _obj in effList)
            {
                // Shields are destroyed right after the shield sound, about one second after they
                // appear.
                Destroy(_obj);
            }

            effList.Clear();
            m_enemy.SkillFinish();
            yield break;
        }
    }

    /// <summary>
    /// ガード無視攻撃スキル
    /// </summary>
    private partial class EnemySkill_GuardIgnoreAttack : EnemySKillBase
    {
        public EnemySkill_GuardIgnoreAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Defender and single 3D battles use the raid routine; all other battles use the standard
        /// one. Run waits for whichever routine it starts.
        /// </summary>
        public override IEnumerator Run()
        {
            GameManager gameManager = GameManager.GetInstance();

            if ((gameManager.IsDefender() || gameManager.IsSingle3dBattle()))
            {
                // レイド区間戦、1人用3Dバトルでは新規演出
                yield return m_enemy.StartCoroutine(_RaidSetupSkillGuardIgnoreAttack());
            }
            else
            {
                // 既存の演出
                yield return m_enemy.StartCoroutine(_SetupSkillGuardIgnoreAttack());
            }
        }
    }

    /// <summary>
    /// 攻撃と共にフィールド効果を付与
    /// </summary>
    private class EnemySkill_FLDAttack : EnemySKillBase
    {        
        /// <summary>
        /// 着弾タイミングまで（スキル演出。秒）
        /// </summary>
	    private readonly float FLDATTACK_WAIT_BEFORE_DAMAGE = 1.8f;

        /// <summary>
        /// 着弾タイミングから（ポーズ解除まで秒）
        /// </summary>
        private readonly float FLDATTACK_WAIT_AFTER_DAMAGE = 1.9f;

        public EnemySkill_FLDAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Plays attribute-specific camera, enemy and deck effects and waits until the impact time.
        /// It then deals direct damage to every card. Finally it registers a field attack on the
        /// deck that carries a continuing damage value for param3 turns, tagged with the enemy's
        /// attribute and id.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(Enemy.State.Skill);

            // スキル全体エフェクト
            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
            List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));
            if (cardList.Count <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            int attackParam = skill.param1;
            int continuousDamageParam = skill.param2;
            int turn = skill.param3;
            int paramType = skill.paramType;
            int mainAttr = m_enemy.GetAttr();

            BattleSkillManager battleSkillMgr = BattleSkillManager.I;

            // エフェクト毎にAttributeに応じたSuffixをつけたPrefabを生成し、セットする
            // カメラエフェクト
            battleSkillMgr.SetupEffectOnCamera(
                this.CreatePrefab("EF_EN_FLDAttack_3D_Enemy_Cam", mainAttr),
                GameManager.GetInstance().BattleCamera.gameObject);

            // 敵3Dエフェクト
            battleSkillMgr.SetupEnemySkillOnEnemy(
                this.CreatePrefab("EF_EN_FLDAttack_3D_Enemy", mainAttr),
                m_enemy);

            // フィールドエフェクト
            battleSkillMgr.SetupEffectOnDeck(
                this.CreatePrefab("EF_EN_FLDAttack_2D_FaceAll", mainAttr),
                DeckManager.GetInstance());

            // 着弾タイミングまで待機
            yield return new WaitForSeconds(FLDATTACK_WAIT_BEFORE_DAMAGE);

            // ダメージ計算
            foreach (Card card in cardList)
            {
                int damage = 0;
                // paramType 1 scales from the enemy's attack, with param1 as a percentage and a
                // random factor drawn between the PANNIC rate constants, then applies the power-up
                // adjustment. paramType 2 uses param1 as a fixed base with factor 1. Any other
                // type leaves damage at 0, and AddDamage is still called.
                if (paramType == 1)
                {
                    float percentage = attackParam / 100.0f;
                    float random = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
                    damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, 1, percentage, 0, m_enemy.param.attr, card.GetAttr(), random);
									damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
                }
                else if (paramType == 2)
                {
                    damage = Utils.CalculatePlayerDamage(attackParam, 1, 0f, 0, m_enemy.param.attr, card.GetAttr(), 1f);
                }
                card.AddDamage(m_enemy.param.attr, damage, false, true, m_enemy, true, false, true, false, true, false);
            }

            // 追加ダメージ計算
            int damageValue = 0;
            if (paramType == 1)
            {
                 // Example for type 1: attack 1000 and param2 20 gives 1000 + 200 = 1200 before
                 // the power-up adjustment. Type 2 passes param2 through unchanged; other types
                 // pass 0.
                 damageValue = m_enemy.param.attack + (int)(m_enemy.param.attack * continuousDamageParam / 100.0f);
									damageValue = m_enemy.CalcDamageValueByPowerUpSkill(damageValue);
            }
            else if (paramType == 2)
            {
               damageValue = continuousDamageParam;
            }

            FieldBuffManager fieldBuffMgr = FieldBuffManager.GetInstance();
            // Without a field buff manager the continuing damage is not registered, but the
            // closing wait and SkillFinish still happen.
            if (fieldBuffMgr != null)
            {
                fieldBuffMgr.SetFLDAttackOnDeckField(damageValue, paramType, m_enemy.param.attr, turn, m_enemy.param.id);
            }

            // ポーズ解除まで待機
            yield return new WaitForSeconds(FLDATTACK_WAIT_AFTER_DAMAGE);

            m_enemy.SkillFinish();
            yield break;
        }

        /// <summary>
        /// AttributeごとのエフェクトPrefab名を返す
        /// </summary>
        private string GetPrefabAttributeSuffix(string prefabName, int mainAttr)
        {
            // Attribute indices outside the five listed use the bare prefab name. Example:
            // EF_EN_FLDAttack_3D_Enemy with the fire index loads EF_EN_FLDAttack_3D_Enemy_Fire.
            switch ((Consts.ATTR_INDEX)mainAttr)
            {
                case Consts.ATTR_INDEX.F: return prefabName + "_Fire";
                case Consts.ATTR_INDEX.W: return prefabName + "_Water";
                case Consts.ATTR_INDEX.T: return prefabName + "_Thunder";
                case Consts.ATTR_INDEX.D: return prefabName + "_Dark";
                case Consts.ATTR_INDEX.L: return prefabName + "_Light";
                default: return prefabName;
            }
        }

        private GameObject CreatePrefab(string prefabName, int mainAttr)
        {
            // Loads from the enemy effect folder under Resources and instantiates the result. The
            // cast requires the loaded asset to be a GameObject.
            return (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/" + this.GetPrefabAttributeSuffix(prefabName, mainAttr)));
        }
    }

    /// <summary>
    /// サーチマスを通過して、前衛へ！ （ゴーフォワード） 
    /// </summary>
    private class EnemySkill_GoForward : EnemySKillBase
    {
        public EnemySkill_GoForward(Enemy enemy, SkillArgs args) : base(enemy, args)
        {
        }

        /// <summary>
        /// Outside defense line battles the skill ends at once. Otherwise, with skill data present,
        /// it sends an EnemySkill event carrying that data to the quest manager's observers. Every
        /// path ends with SkillFinish.
        /// </summary>
        public override IEnumerator Run()
        {
            if (!GameManager.I.IsDefenseLineBattle())
            {
                // 防衛戦（区間戦）以外は無効
                m_enemy.SkillFinish();
                yield break;
            }

            EnemySkillData skill = m_skillArgs.skillData;
            if (skill == null)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            m_enemy.SetState(Enemy.State.Skill);

            EventData eventData = new EventData(EventData.Pattern.EnemySkill, skill);
            QuestManager.GetInstance().NotifyObserver(eventData);

            m_enemy.SkillFinish();
            yield break;
        }
    }
}
