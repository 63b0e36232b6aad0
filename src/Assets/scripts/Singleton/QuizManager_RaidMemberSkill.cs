/*
 * Applies special skills used by other raid members to the local battle: party recovery and buffs,
 * enemy debuffs and attacks, field buffs and time bombs, and builds each skill's display name.
 * Recover-type handlers read the first entry of m_raidMemberSkill and act at once. The other
 * handlers take the skill data as an argument and run as coroutines, which end with a fixed wait
 * so a caller can yield on them. Most effects go through the DeckManager, EnemyManager and
 * FieldBuffManager singletons. SendEffectiveMemberSS and m_isSentEffectiveMemberSS limit the
 * defender's "skill had an effect" message to one send while the flag stays set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quiz;

public partial class QuizManager : EL_Singleton<QuizManager>
{
    // ==================================================
    //
    //  Raid専用SS関連
    //
    // ==================================================

    /// <summary>
    /// SSを使用したメンバーのサポーターにポイントを入れる
    /// </summary>
    /// <param name="targetMemberID"></param>
    private void RaidIncrementSupportPoint(long targetMemberID)
    {
        // Linear search over the raid member list. Only the first entry whose memberID matches
        // gains a point, and an unknown ID changes nothing. Because a field of the foreach
        // variable is assigned, RaidMemberCtrlData must be a reference type, so the increment
        // lands on the stored entry.
        foreach (RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
        {
            if (data.memberID == targetMemberID)
            {
                data.supportPoint++;
                break;
            }
        }
    }
    /// <summary>
    /// 自分のSSが何かしら効果を発揮したことを伝える
    /// </summary>
    public void SendEffectiveMemberSS()
    {
        // Only the defender reports. Other roles return before the flag is touched, so they never
        // consume the one-time send.
        if(!EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            return;
        }

        // The flag is set before the send, and this method never clears it. Once it is set, every
        // later call does nothing, however many skills take effect.
        if (m_isSentEffectiveMemberSS == false)
        {
            m_isSentEffectiveMemberSS = true;
            m_webSocket.SendSkillEffected();
        }
    }

    /// <summary>
    /// Maps a raid skill to a localized name. Simple types use a fixed string key, and composite
    /// types hand off to a helper that builds the key from the inner SkillData type.
    /// </summary>
    private string GetRaidMemberSSName(RaidSkillData skill)
    {
        string result;
        switch (skill.skillType)
        {
            // The percent and value recover variants share one display name.
            case RaidSkillData.SkillType.RecoverPercent:
            case RaidSkillData.SkillType.RecoverValue:
                result = GameString.GetString("RAID_SS_NAME_RECOVER");
                break;
            case RaidSkillData.SkillType.RecoverStatus:
                result = GameString.GetString("RAID_SS_NAME_RECOVERSTATUS");
                break;
            case RaidSkillData.SkillType.FullRecover:
                result = GameString.GetString("RAID_SS_NAME_FULLRECOVER");
                break;
            case RaidSkillData.SkillType.PartyATFiled:
                result = GameString.GetString("RAID_SS_NAME_PARTY_DAMAGEBLOCK");
                break;
            // The `as` casts yield null when the object is not that subclass, so these branches
            // rely on skillType agreeing with the data's actual class.
            case RaidSkillData.SkillType.Support:
                result = this.GetRaidMemberSSSupportName(skill as RaidSkillSupportData);
                break;
            case RaidSkillData.SkillType.Attack:
                result = this.GetRaidMemberSSAttackName(skill as RaidSkillAttackData);
                break;
            case RaidSkillData.SkillType.SupportAttack:
                result = this.GetRaidMemberSSSupportAttackName(skill as RaidSkillSupportAttackData);
                break;
            case RaidSkillData.SkillType.EnemyStatus:
                result = this.GetRaidMemberSSEnemyStatusName(skill as RaidSkillEnemyStatusData);
                break;
            case RaidSkillData.SkillType.Answer:
                result = GameString.GetString("RAID_SS_NAME_ANSWER");
                break;
            case RaidSkillData.SkillType.ExtendASInvokeTime:
                result = GameString.GetString("RAID_SS_NAME_EXTEND_AS_INVOKE_TIME");
                break;
            case RaidSkillData.SkillType.FieldBuff:
                result = this.GetRaidMemberSSFieldBuffName(skill as RaidSkillFieldBuffData);
                break;
            case RaidSkillData.SkillType.TimeBom:
                result = GameString.GetString("RAID_SS_NAME_TIMEBOM");
                break;
            // Skill types not listed here get an empty name instead of a lookup.
            default:
                result = string.Empty;
                break;
        }
        return result;
    }

    private string GetRaidMemberSSSupportName(RaidSkillSupportData skill)
    {
        // The key is the prefix plus the enum member name. For example, type Haste gives
        // "RAID_SS_NAME_SUPPORT_Haste".
        SkillData.Type type = (SkillData.Type)skill.skillData.type;
        string result;
        // ChargeAndDelay is looked up under the enemy-status prefix, giving
        // "RAID_SS_NAME_ENEMY_STATUS_ChargeAndDelay". That is the same key
        // GetRaidMemberSSEnemyStatusName builds for this type.
        if (type != SkillData.Type.ChargeAndDelay)
        {
            result = GameString.GetString("RAID_SS_NAME_SUPPORT_" + type.ToString());
        }
        else
        {
            result = GameString.GetString("RAID_SS_NAME_ENEMY_STATUS_" + type.ToString());
        }
        return result;
    }

    private string GetRaidMemberSSAttackName(RaidSkillAttackData skill)
    {
        // For example, SkillData.Type.Attack gives the key "RAID_SS_NAME_ATTACK_Attack".
        return GameString.GetString("RAID_SS_NAME_ATTACK_" + ((SkillData.Type)skill.skillData.type).ToString());
    }

    private string GetRaidMemberSSEnemyStatusName(RaidSkillEnemyStatusData skill)
    {
        return GameString.GetString("RAID_SS_NAME_ENEMY_STATUS_" + ((SkillData.Type)skill.skillData.type).ToString());
    }

    private string GetRaidMemberSSSupportAttackName(RaidSkillSupportAttackData skill)
    {
        return GameString.GetString("RAID_SS_NAME_SUPPORT_ATTACK_" + ((SkillData.Type)skill.skillData.type).ToString());
    }

    private string GetRaidMemberSSFieldBuffName(RaidSkillFieldBuffData skill)
    {
        return GameString.GetString("RAID_SS_NAME_FIELD_BUFF_" + ((SkillData.Type)skill.skillData.type).ToString());
    }

    private void RaidSSRecover()
    {
        // Reads the first queued member skill. The list must be non-empty, and the explicit cast
        // throws if the entry's data is not RaidSkillRecoverData, so the caller must pick this
        // handler by skill type.
        RaidSkillRecoverData skill = (RaidSkillRecoverData)m_raidMemberSkill[0].data;

        int targetType = (int)skill.targetType;
        // Skills aimed at a single party member are skipped here, so this path applies only
        // party-wide recovery.
        if (SkillData.IsTargetPartyMemberSingle(targetType))
        {
            return;
        }

        // The raid skill type itself chooses the parameter type, which lets RecoverPercent and
        // RecoverValue share this code.
        int paramType = this.GetSkillParamTypeFromRaid(skill.skillType);
        EL_Singleton<DeckManager>.GetInstance().RecoverParty(paramType, skill.recoverParam, skill.recoverAttr, true);
    }

    private void RaidSSRecoverStatus()
    {
        RaidSkillRecoverStatusData skill = (RaidSkillRecoverStatusData)m_raidMemberSkill[0].data;
        int targetType = (int)skill.targetType;
        if (SkillData.IsTargetPartyMemberSingle(targetType))
        {
            return;
        }

        // Here the parameter type comes from recoverParamType, not from the skill's own type as in
        // RaidSSRecover.
        int paramType = this.GetSkillParamTypeFromRaid(skill.recoverParamType);
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
        // Status cures are applied before the HP check. A recoverParam of zero or less still cures
        // statuses but skips the HP recovery.
        deckManager.SetupSpecialRecoverStatus(skill.statusBitFlag);
        if (skill.recoverParam <= 0)
        {
            return;
        }
        deckManager.RecoverParty(paramType, skill.recoverParam, skill.recoverAttr, true);
    }

    private void RaidSSFullRecover()
    {
        // While a resurrection wait is pending, the whole skill is dropped: no recovery, status
        // cure or resurrection.
        if (this.IsRaidResurrectionWait())
        {
            return;
        }
        RaidSkillFullRecoverData skill = (RaidSkillFullRecoverData)m_raidMemberSkill[0].data;
        int targetType = (int)skill.targetType;
        if (SkillData.IsTargetPartyMemberSingle(targetType))
        {
            return;
        }
        int paramType = this.GetSkillParamTypeFromRaid(skill.recoverParamType);
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
        int attr = skill.recoverAttr;
        // When recoverAttrFlag is 1, the fixed value 7 replaces recoverAttr for recovery and
        // status setup. Resurrection below still receives the original recoverAttr.
        if (skill.recoverAttrFlag == 1)
        {
            attr = 7;
        }
        // Order is HP recovery, then status cure, then resurrection with resurrectParam.
        deckManager.RecoverParty(paramType, skill.recoverParam, attr, true);
        deckManager.SetupSpecialRecoverStatusDependAttr(attr, skill.statusBitFlag);
        deckManager.Resurrection(skill.recoverAttr, paramType, skill.resurrectParam, null);
    }

    private void RaidSSExtendASInvokeTime()
    {
        RaidSkillExtendASInvokeTimeData skill = (RaidSkillExtendASInvokeTimeData)m_raidMemberSkill[0].data;

        // extendTime is used three times: to shorten the stored limit, for the gauge effects, and
        // for the SetExtend calls.
        float extendTime = skill.extendTime;

        // The extension is applied by subtracting from m_invokeASLimitTime. For example, a limit
        // of 10 with extendTime 3 calls ApplyInvokeASLimitTime(7).
        this.ApplyInvokeASLimitTime(m_invokeASLimitTime - extendTime);

        // スキル演出
        this.SetExtendASInvokeTime(extendTime);
        // The turn count is recorded along with the time, so the extension can span skill.numTurn
        // turns.
        this.SetExtendASInvokeNumTurn(skill.numTurn);

        // Only the visuals depend on the skill state. GenreSelect spawns an extra gauge and blinks
        // the target gauge and the genre panel, Quiz only refreshes the target gauge, and other
        // states show nothing even though the limit time has already changed.
        if (m_raidSkillState == State.GenreSelect)
        {
            Vector3 effectPos = new Vector3(0f, EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y, -130f);
            GameObject effect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/EffectTimeGauge"));
            var ex2DGUI = EX2D_GUIController.GetInstance();
            // Assigning transform.parent keeps the world position, so localPosition is set
            // afterwards to place the effect relative to the GUI root.
            effect.transform.parent = ex2DGUI.transform;
            effect.transform.localPosition = effectPos;

            var script = effect.GetComponent<QuizTimeGauge>();
            script.Initialize(extendTime);
            script.RequestAppear();

            // The target gauge is reinitialized with extendTime before blinking, so it shows the
            // extension rather than its previous value.
            this.GetTargetQuizTimeGauge().Initialize(extendTime);
            this.GetTargetQuizTimeGauge().RequestBlink();

            this.genrePanelFlash.RequestBlink();
        }
        else if (m_raidSkillState == State.Quiz)
        {
            this.GetTargetQuizTimeGauge().Initialize(extendTime);
            this.GetTargetQuizTimeGauge().RequestBasisEffect(false);
        }
    }

    private Coroutine RaidSSSupportAttack(RaidSkillSupportAttackData skill)
    {
        // Wraps the coroutine so the caller gets a Coroutine handle it can yield on until the
        // final one-second wait ends.
        return this.StartCoroutine(this._RaidSSSupportAttack(skill));
    }

    private IEnumerator _RaidSSSupportAttack(RaidSkillSupportAttackData skill)
    {

        SkillData skillData = skill.skillData;

        List<Enemy> targetList = new List<Enemy>();
        // Target One indexes the enemys collection directly by enemyId, while All takes every
        // living raid enemy. Any other target type leaves the list empty, so nothing is applied
        // but the one-second wait still runs.
        switch (skill.targetType)
        {
            case SkillData.Target.One:
                {
                    targetList.Add(EnemyManager.I.enemys[skill.enemyId]);
                }
                break;
            case SkillData.Target.All:
                {
                    targetList.AddRange(EnemyManager.I.GetRaidAliveEnemys());
                }
                break;
        }

        for (int i = 0; i < targetList.Count; i++)
        {
            Enemy target = targetList[i];
            switch ((SkillData.Type)skillData.type)
            {
                case SkillData.Type.DelayAttack:
                    {
                        GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
                        ef.transform.parent = target.transform;
                        ef.transform.localPosition = new Vector3(0f, 0f, -0.4f);

                        // An enemy that is already slowed gets the effect prefab but is not slowed
                        // again, so the delay neither stacks nor restarts.
                        if (target.IsAbnormalStatus(Enemy.Status.Slowly) == false)
                        {
                            target.SetSlowly(skillData.param);
                            target.RefreshAttackTurnSpr();
                        }

                        // The sound plays once per target, so an All skill against three enemies
                        // plays it three times.
                        SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay);
                    }
                    break;
                case SkillData.Type.BreakAttack:
                    {
                        // param is turned into a dispel attribute bit flag, which the enemy's
                        // dispel then uses.
                        int attrBit = SpecialSkill_Dispel.GetSSAddAwakeDispelBitFlag(skillData.param, null);
                        target.OnAttackDispel(attrBit, null);
                    }
                    break;
                case SkillData.Type.WeakenAttack:
                    {
                        // Argument order matters: param3, paramType, the attribute bit from the
                        // skill, then param2.
                        target.SetupBuff(Enemy.BuffType.AttrWeaken, skillData.param3, skillData.paramType, skillData.MakeAttributeBit(), skillData.param2);
                    }
                    break;
            }
        }

        yield return new WaitForSeconds(1f);
    }

    private Coroutine RaidSSPartyATFiled(RaidSkillPartyATFiledData skill)
    {
        return this.StartCoroutine(this._RaidSSPartyATFiled(skill));
    }

    private IEnumerator _RaidSSPartyATFiled(RaidSkillPartyATFiledData skill)
    {
        SkillData skillData = skill.skillData;
        // A skill with an UNDEFINED target sets no field but still waits one second.
        if (skillData.target != (int)SkillData.Target.UNDEFINED)
        {
            int targetAttr = skillData.MakeAttributeBit();
            int attackValue = skillData.param;
            int valueType = skillData.paramType;
            int attackAttr = skillData.param2;
            int turn = skillData.param3;

            // The param slots map to attack value (param), value type (paramType), attack
            // attribute (param2) and turns (param3).
            EL_Singleton<DeckManager>.GetInstance().SetupSpecialPartyATFiled(targetAttr, attackValue, valueType, attackAttr, turn);
        }

        yield return new WaitForSeconds(1f);
    }

    private Coroutine RaidSSSupport(RaidSkillSupportData skill)
    {
        return this.StartCoroutine(this._RaidSSSuport(skill));
    }

    private IEnumerator _RaidSSSuport(RaidSkillSupportData skill)
    {
        // These early exits use yield break, so the coroutine ends at once without the one-second
        // wait. Skills aimed at the user, one member, or left and right members are not applied
        // from another member's use.
        if (this.IsRaidResurrectionWait())
        {
            yield break;
        }
        if (SkillData.IsSkillTargetOwn(skill.skillData))
        {
            yield break;
        }
        if (SkillData.IsTargetPartyMemberSingle(skill.skillData.target))
        {
            yield break;
        }
        if (SkillData.IsTargetPartyMemberLeftRight(skill.skillData.target))
        {
            yield break;
        }
        SkillData skillData = skill.skillData;
        // tmpAttr is read only by the Resurrection branch. The other branches call
        // MakeAttributeBit or GetSkillAttrBit themselves.
        int tmpAttr = skillData.MakeAttributeBit();

        // Each case reads the generic param slots in its own way, so the same slot means different
        // things per type. Types with no case apply nothing but still wait.
        switch ((SkillData.Type)skillData.type)
        {
            case SkillData.Type.SubAttrAttackBoost:
                {
                    // targetAttr is passed twice, in the first and sixth positions. The
                    // sub-attribute comes from param2 and the extra boost from param4.
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int paramType = skillData.paramType;
                    int atkUpValue = skillData.param;
                    int numTurn = skillData.param3;
                    int subAttr = skillData.param2;
                    int addAtkUpValue = skillData.param4;

                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialSubAttrAttackBoost(
                        targetAttr,
                        subAttr,
                        atkUpValue,
                        addAtkUpValue,
                        paramType,
                        targetAttr,
                        numTurn
                    );
                    break;
                }
            case SkillData.Type.BreedAttackBoost:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int paramType = skillData.paramType;
                    int atkUpValue = skillData.param;
                    int numTurn = skillData.param3;
                    // Unlike SubAttrAttackBoost, the extra boost here comes from param2, and the
                    // breed list is passed through unchanged.
                    int addAtkUpValue = skillData.param2;
                    int[] targetBreeds = skillData.breeds;

                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialBreedAttackBoost(
                        targetAttr,
                        targetBreeds,
                        atkUpValue,
                        addAtkUpValue,
                        paramType,
                        targetAttr,
                        numTurn
                    );
                    break;
                }
            case SkillData.Type.SubAttrRecover:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int paramType = skillData.paramType;
                    int recoverParam = skillData.param;
                    int subAttr = skillData.param2;
                    int recoverParam2 = skillData.param3;

                    // Two recovery values are passed: param and param3. They apply to party
                    // members matching targetAttr and the sub-attribute in param2.
                    EL_Singleton<DeckManager>.GetInstance().SubAttrPartyRecover(
                        paramType,
                        recoverParam,
                        recoverParam2,
                        targetAttr,
                        subAttr,
                        true
                    );
                    break;
                }
            case SkillData.Type.Regeneration:
                {
                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialRegeneration(
                        skillData.MakeAttributeBit(),
                        skillData.param,
                        skillData.paramType,
                        skillData.param2
                    );
                    break;
                }
            case SkillData.Type.Haste:
                {
                    // Haste amount is param, applied to the attribute bit from the skill. The
                    // follow-up call then updates legend mode depending on the current question.
                    EL_Singleton<DeckManager>.I.SetupSpecialHaste(
                        null,
                        skillData.param,
                        skillData.MakeAttributeBit(),
                        false,
                        false
                    );
                    this.OnPostSpSkillHasteByOtherMember();
                    break;
                }
            case SkillData.Type.ChargeAndDelay:
                {
                    // Skipped once the game is over. The haste amount comes from param2, and the
                    // attribute mask is built inline with fire in bit 0, water in bit 1 and
                    // thunder in bit 2. For example, fire=1 and thunder=1 give 1 | 4 = 5.
                    if (EL_Singleton<DeckManager>.GetInstance().IsGameOver() == false)
                    {
                        var _deckManager = EL_Singleton<DeckManager>.GetInstance();
                        _deckManager.SetupSpecialHaste(null, skillData.param2, skillData.fire | skillData.water << 1 | skillData.thunder << 2);
                        this.OnPostSpSkillHasteByOtherMember();
                    }
                    break;
                }
            case SkillData.Type.Reflection:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int reflectionParam = skillData.param;
                    int reflectionParamType = skillData.paramType;
                    int reflectionBuffTurn = skillData.param2;
                    int reflectionType = skillData.param3;
                    // Only a Party target applies a reflection. param3 selects the setup: 0, 1 or
                    // 2. Any other value, or any non-Party target, applies nothing.
                    if(skillData.target == (int)SkillData.Target.Party)
                    {
                        if (reflectionType == 0)
                        {
                            EL_Singleton<DeckManager>.GetInstance().SetupSpecialBothReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);
                        }
                        else if (reflectionType == 1)
                        {
                            EL_Singleton<DeckManager>.GetInstance().SetupSpecialAttackReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);
                        }
                        else if (reflectionType == 2)
                        {
                            EL_Singleton<DeckManager>.GetInstance().SetupSpecialSkillReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);
                        }
                    }
                    break;
                }
            case SkillData.Type.PowerUp:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int healthUpParam = skillData.param;
                    int attackUpParam = skillData.param2;
                    int powerUpParamType = skillData.paramType;
                    int powerUpTurn = skillData.param3;
                    int upMax = skillData.param4;

                    // A turn count of -1 marks the power-up as endless. Any other value is passed
                    // through as the turn count.
                    bool isEndless = (powerUpTurn == -1);

                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialPowerUpParty(
                        targetAttr,
                        powerUpParamType,
                        healthUpParam,
                        attackUpParam,
                        upMax,
                        powerUpTurn,
                        isEndless,
                        false
                    );
                    break;
                }
            case SkillData.Type.StatusGuard:
                {
                    // Uses the same fire/water/thunder bit mask as ChargeAndDelay, with param and
                    // param2 as the guard values.
                    EL_Singleton<DeckManager>.GetInstance().SetupStatusGuard(skillData.fire | skillData.water << 1 | skillData.thunder << 2, skillData.param, skillData.param2);
                    break;
                }
            case SkillData.Type.AttackBoost:
                {
                    DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
                    // A positive param4 selects the variant that also applies param4 through the
                    // guard-down setup. Zero or negative uses the plain boost.
                    if (skillData.param4 > 0)
                    {
                        deckMan.SetupSpecialAttackBoostWithGuardDown(skillData.MakeAttributeBit(), skillData.param, skillData.paramType, skillData.MakeAttributeBit(), skillData.param3, skillData.param4);
                    }
                    else
                    {
                        deckMan.SetupSpecialAttackBoost(skillData.MakeAttributeBit(), skillData.param, skillData.paramType, skillData.MakeAttributeBit(), skillData.param3, false);
                    }
                    break;
                }
            case SkillData.Type.Kerplunk:
                {
                    // Walks every card in the deck. Dead cards are revived with an effect, and
                    // living cards are healed. Cards with no param are skipped entirely.
                    List<Card> cards = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                    foreach (Card c in cards)
                    {
                        if (c.param == null)
                        {
                            continue;
                        }
                        if (c.IsDead())
                        {
                            // Max HP is reset before the revive amount is computed, so a
                            // percentage is taken from health as read after that reset.
                            c.param.ResetHpMax();
                            int value = skillData.param;
                            if (skillData.paramType == SkillData.PARAM_PERCENT)
                            {
                                // The percent case truncates toward zero. For example, param 30
                                // with health 2000 gives (int)(2000 * 0.3) = 600 HP.
                                value = (int)((int)c.param.health * ((float)skillData.param / 100f));
                            }
                            GameObject ef = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_raise"));
                            ef.transform.parent = c.transform;
                            ef.transform.localPosition = new Vector3(0f, 0f, -1f);
                            ef.transform.localScale = Vector3.one;
                            ef.transform.rotation = c.transform.rotation;
                            c.PlayHealFlash();
                            c.AddRecoverFont(value);
                            c.SetResurrection(value, false);
                            // Several revived cards can reach this call, but SendEffectiveMemberSS
                            // sends at most once while its flag is set.
                            if (EL_Singleton<GameManager>.GetInstance().IsDefender() == true)
                            {
                                EL_Singleton<QuizManager>.GetInstance().SendEffectiveMemberSS();
                            }
                        }
                        else
                        {
                            // Living cards get a normal recovery with the fixed attribute argument
                            // 31.
                            EL_Singleton<DeckManager>.GetInstance().Recover(c, skillData.paramType, skillData.param, 31, true);
                        }
                    }
                    // Resurrection completion and the info sync run after the loop even when no
                    // card was dead.
                    EL_Singleton<DeckManager>.GetInstance().OnCompleteResurrectionAll();
                    this.SyncMyInfo(false);
                    break;
                }
            case SkillData.Type.Guard:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    {
                        int valueType = skillData.paramType;
                        int guardValue = 0;
                        // A value type of 1 clamps the guard value to 0..100, and other types only
                        // floor it at 0. For example, param 150 with type 1 gives 100, and param
                        // -5 with type 0 gives 0. Turns are at least 1.
                        if (valueType == 1)
                        {
                            guardValue = Mathf.Clamp(skillData.param, 0, 100);
                        }
                        else
                        {
                            guardValue = Mathf.Max(skillData.param, 0);
                        }
                        int guardAttr = skillData.param2;
                        {
                            int buffTurn = Mathf.Max(skillData.param3, 1);
                            EL_Singleton<DeckManager>.GetInstance().SetupSpecialGuard(targetAttr, guardValue, valueType, guardAttr, buffTurn);
                        }
                    }
                    break;
                }
            case SkillData.Type.Resurrection:
                {
                    DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
                    // The return value counts revived cards. Only a count above zero triggers the
                    // effect notification.
                    bool isResurrected = (deckMan.ResurrectionWithRecoverHp(tmpAttr, skillData.paramType, skillData.param, skillData.param2, null) > 0);
                    if (isResurrected && EL_Singleton<GameManager>.GetInstance().IsDefender())
                    {
                        EL_Singleton<QuizManager>.GetInstance().SendEffectiveMemberSS();
                    }
                    break;
                }
            case SkillData.Type.Reraise:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    {
                        int valueType = skillData.paramType;
                        int resurrectValue = 0;
                        // Same clamping as Guard: type 1 is limited to 0..100, and any other type
                        // is floored at 0. Here the turn count comes from param2, at least 1.
                        if (valueType == 1)
                        {
                            resurrectValue = Mathf.Clamp(skillData.param, 0, 100);
                        }
                        else
                        {
                            resurrectValue = Mathf.Max(skillData.param, 0);
                        }
                        {
                            int buffTurn = Mathf.Max(skillData.param2, 1);
                            EL_Singleton<DeckManager>.GetInstance().SetupSpecialReraiseParty(targetAttr, resurrectValue, valueType, buffTurn);
                        }
                    }
                    break;
                }
            case SkillData.Type.SingleAttrPowerUp:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int paramType = skillData.paramType;
                    int healthParam = skillData.param;
                    int attackParam = skillData.param2;
                    int upMax = skillData.param3;
                    int damageParam = skillData.param4;
                    // The damage boost's duration comes from param7, while the power-up itself is
                    // endless.
                    int damageUpTurn = skillData.param7;

                    const bool isEndless = true;

                    // An endless power-up with turn -1 and the final flag true, followed by an
                    // attack boost whose value type is fixed at 1.
                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialPowerUpParty(
                        targetAttr,
                        paramType,
                        healthParam,
                        attackParam,
                        upMax,
                        -1,
                        isEndless,
                        true
                    );

                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialAttackBoost(
                        targetAttr,
                        damageParam,
                        1,
                        targetAttr,
                        damageUpTurn,
                        true);
                    break;
                }
            case SkillData.Type.Berserk:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int attackUp = skillData.param;
                    int criticalRatio = skillData.param2;
                    int hpReduceRatio = skillData.param3;
                    int turn = skillData.param4;

                    // Berserk passes a fire/water/thunder bit mask as the first argument and
                    // targetAttr separately, with the last flag false. SingleAttrBerserk below
                    // uses targetAttr for both and true.
                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialBerserk(
                        skillData.fire | skillData.water << 1 | skillData.thunder << 2,
                        attackUp,
                        skillData.paramType,
                        targetAttr,
                        turn,
                        criticalRatio,
                        hpReduceRatio,
                        false);
                    break;
                }
            case SkillData.Type.SingleAttrBerserk:
                {
                    int targetAttr = this.GetSkillAttrBit(skillData);
                    int attackUp = skillData.param;
                    int criticalRatio = skillData.param2;
                    int hpReduceRatio = skillData.param3;
                    int turn = skillData.param4;

                    EL_Singleton<DeckManager>.GetInstance().SetupSpecialBerserk(targetAttr, attackUp, skillData.paramType, targetAttr, turn, criticalRatio, hpReduceRatio, true);
                    break;
                }
        }

        yield return new WaitForSeconds(1f);
    }

    private void OnPostSpSkillHasteByOtherMember()
    {
        // With no current question, legend mode is set up directly.
        if (m_question == null)
        {
            EL_Singleton<DeckManager>.I.SetupLegendMode(null);
            return;
        }

        CorrectState correctState = m_question.GetCorrectState();
        
        // An unanswered question gets a fresh legend mode setup. Any other answer state activates
        // legend mode through the other-process path instead.
        if(correctState == CorrectState.Not_Selected)
        {
            EL_Singleton<DeckManager>.I.SetupLegendMode(null);
        }
        else
        {
            EL_Singleton<DeckManager>.I.ActivateLegendModeByOtherProc();
        }
    }

    private Coroutine RaidSSFieldBuff(RaidSkillFieldBuffData skill)
    {
        return this.StartCoroutine(this._RaidSSFieldBuff(skill));
    }

    private IEnumerator _RaidSSFieldBuff(RaidSkillFieldBuffData skill)
    {
        SkillData skillData = skill.skillData;
        // Field buffs are placed through FieldBuffManager. Types with no case place nothing but
        // still wait one second.
        switch ((SkillData.Type)skillData.type)
        {
            // 反撃設置
            case SkillData.Type.Reflection:
                {
                    // Only param is used, with the second argument fixed at false.
                    EL_Singleton<FieldBuffManager>.GetInstance().SetChainProtectionOnField(skillData.param, false);
                    break;
                }
            // 攻撃強化設置
            case SkillData.Type.ChainEnhance:
                {
                    EL_Singleton<FieldBuffManager>.GetInstance().SetChainEnhanceOnField(
                        skillData.param,
                        skillData.param2,
                        skillData.param3,
                        skillData.paramType,
                        skillData.MakeAttributeBit());
                    break;
                }
            // FLDAttack設置
            case SkillData.Type.FLDAttack:
                {
                    // Picks the first set attribute flag in the order fire, water, thunder, dark,
                    // light, giving 0 to 4, or -1 if none is set. For example, water and light
                    // both set give 1.
                    int attr = -1;
                    if (skillData.fire != 0) attr = 0;

                    else if (skillData.water != 0) attr = 1;

                    else if (skillData.thunder != 0) attr = 2;

                    else if (skillData.dark != 0) attr = 3;

                    else if (skillData.light != 0) attr = 4;

                    // The damage-up values come from the raid skill wrapper, not from skillData.
                    // The attack values and card ID below do as well.
                    var param_dmgUpRate = skill.damageUpParam.damageUpRate;
                    var param_dmgUpValue = skill.damageUpParam.damageUpValue;

                    EL_Singleton<FieldBuffManager>.GetInstance().SetFLDAttackEffectOnField(
                        skill.FLDAttackValue,
                        skill.FLDAttackUpValue,
                        attr,
                        skillData.param3,
                        param_dmgUpRate,
                        param_dmgUpValue,
                        skillData.param5,
                        skillData.param6,
                        skill.userCardID);
                    break;
                }
        }

        yield return new WaitForSeconds(1f);
    }

    private IEnumerator RaidSSTimeBom(RaidMemberSkill skill)
    {
        // FindIndex returns -1 when the member is not in the list, and that index is passed as the
        // buff's last argument.
        RaidSkillTimeBomData data = (RaidSkillTimeBomData)skill.data;
        int userIndex = EL_Singleton<RaidManager>.I.MemberDataList.FindIndex(it => { return it.memberID == skill.memberID; });

        // Both watcher timers are reset before and again after the five-second wait, which covers
        // the time the bomb effects take to play.
        EL_Singleton<RaidMemberWatcher>.GetInstance().ResetTimer();
        EL_Singleton<RaidStatusWatcher>.GetInstance().ResetTimer();

        List<Enemy> targets = new List<Enemy>();
        // Single targets are fetched by raid index rather than indexing the enemys collection
        // directly. Target types other than All and One place no bombs.
        switch (data.targetType)
        {
            // 敵全員
            case SkillData.Target.All:
                {
                    targets.AddRange(EL_Singleton<EnemyManager>.I.GetRaidAliveEnemys());
                }
                break;
            // 敵単体
            case SkillData.Target.One:
                {
                    targets.Add(EL_Singleton<EnemyManager>.I.GetRaidEnemyByIndex(data.enemyId));
                }
                break;
        }
        SkillData skillData = data.skillData;

        // The bomb lasts at least one turn. For example, param2 of 0 gives 1.
        int turn = Mathf.Max(skillData.param2, 1);

        for (int i = 0; i < targets.Count; i++)
        {
            Enemy target = targets[i];
            target.SetupBuff(Enemy.BuffType.TimeBom, data.baseDamage, skillData.paramType, skillData.param3, turn, 0, data.fixAdditiveDamage, data.buffDamageUpRate, data.buffDamageUpValue, -1, userIndex);

            // The newest TimeBom buff is read back to reach the icon that SetupBuff just created
            // for it.
            Enemy.Buff buff = target.GetBuffLast(Enemy.BuffType.TimeBom);
            
            // Without a buff or icon there is nothing to attach effects to, so that target gets no
            // visuals.
            if (buff == null || buff.icon == null)
            {
                continue;
            }

            var loopEffect = buff.icon.GetComponent<BattleEffect_SS_TimeBom_Loop>();

            // When time bombs are active, an intro effect is spawned at the icon and handed to the
            // loop effect. Otherwise the loop effect's meshes are hidden instead.
            if (EL_Singleton<EnemyManager>.I.IsActiveTimeBom)
            {
                var effectOnEnemy = BattleSkillManager.GetInstance().SearchAndInstantiate("EF_CH_TimeBom_3D_Enemy_In");
                if (effectOnEnemy != null)
                {
                    effectOnEnemy.SetActive(true);
                    effectOnEnemy.transform.position = buff.icon.transform.position;
                    loopEffect.SetInEffect(effectOnEnemy);

                    // AudioSourceTimeScalePitch付加
                    AudioSource audio = effectOnEnemy.GetComponentInChildren<AudioSource>();
                    if (audio != null)
                    {
                        // The added component is attached to the audio object of the spawned
                        // effect.
                        audio.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                    }
                }
            }
            else
            {
                var meshRenderers = loopEffect.GetComponentsInChildren<MeshRenderer>();
                for (int k = 0; k < meshRenderers.Length; k++)
                {
                    meshRenderers[k].enabled = false;
                }
            }
        }

        // Waits five seconds before resetting the timers again, so callers that yield on this
        // coroutine continue only after that.
        yield return new WaitForSeconds(5.0f);

        EL_Singleton<RaidMemberWatcher>.GetInstance().ResetTimer();
        EL_Singleton<RaidStatusWatcher>.GetInstance().ResetTimer();
    }

    private Coroutine RaidSSAttack(RaidSkillAttackData skill)
    {
        return this.StartCoroutine(this._RaidSSAttack(skill));
    }

    /// ただのattackだったらraid用のダメージシミュレータを使う必要はないかもしれないが
    /// RaidSSの攻撃が実装されたときにこれが動くという安心材料のために入れておく 
    private IEnumerator _RaidSSAttack(RaidSkillAttackData skill)
    {
        // Targets are resolved as in the time bomb: One by raid index, All as every living raid
        // enemy.
        List<Enemy> targets = new List<Enemy>();
        switch (skill.targetType)
        {
            case SkillData.Target.One:
                {
                    targets.Add(EL_Singleton<EnemyManager>.I.GetRaidEnemyByIndex(skill.enemyId));
                }
                break;
            case SkillData.Target.All:
                {
                    targets.AddRange(EL_Singleton<EnemyManager>.I.GetRaidAliveEnemys());
                }
                break;
        }

        Enemy.Damage.EffectType effectType = Enemy.Damage.EffectType.L;
        // Picks the hit effect from the attack type. Attack and NonAttrAttack derive it from
        // param, and types not listed keep the default L.
        switch ((SkillData.Type)skill.skillData.type)
        {
                case (SkillData.Type.Attack):
                case (SkillData.Type.NonAttrAttack):
                {
                    effectType = Enemy.GetDamageEffectID(skill.skillData.param);
                }
                break;
            case (SkillData.Type.PercentageAttack):
                {
                    effectType = Enemy.Damage.EffectType.AttrNone;
                }
                break;
            case (SkillData.Type.HPReduceAttack):
                {
                    effectType = Enemy.Damage.EffectType.Claw;
                }
                break;
            case (SkillData.Type.PartyHPReduceAttack):
                {
                    effectType = Enemy.Damage.EffectType.Claw;
                }
                break;
        }

        // タゲによってダメージが変わる場合があるので、enemyId単位でダメージを構築するようにする
        // damagesは各配列の数は同じ。つまりskill.damages[0][2] のダメージは skill.damages[1][2]のダメージと同じ攻撃箇所となる
        List<List<Enemy.Damage>> damageCache = new List<List<Enemy.Damage>>();
        // damageCache[i] holds the hits for targets[i], taken from skill.damages entries whose
        // enemyId equals that target's raid index, in their original order. For example, entries
        // for enemies 0, 1, 0 with targets [0, 1] give [[first, third], [second]].
        for (int i = 0; i < targets.Count; i++)
        {
            Enemy target = targets[i];
            List<Enemy.Damage> enemyDamages = new List<Enemy.Damage>();

            foreach (RaidDamageSimulator.Damage _skillData in skill.damages)
            {
                if (_skillData.enemyId != target.RaidEnemyCtrl.enemyIndex)
                {
                    continue;
                }

                Enemy.Damage _dmg = new Enemy.Damage();
                _dmg.effectType = effectType;
                _dmg.attr = _skillData.attr;
                _dmg.card = null;
                _dmg.val = _skillData.damage;
                _dmg.enemyId = _skillData.enemyId;
                // A specific hit position is flagged here because hitPosition is filled in later,
                // just before each hit is applied.
                _dmg.isSpecificHitPos = true;
                _dmg.isRaidSS = true;
                _dmg.isSpecialSkill = true;
                _dmg.specialSkillType = skill.skillData.type;

                enemyDamages.Add(_dmg);
            }

            damageCache.Add(enemyDamages);
        }

        // Damage objects are built first and applied only after the one-second wait.
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < damageCache.Count; i++)
        {
            List<Enemy.Damage> enemyDamages = damageCache[i];
            foreach (Enemy.Damage dmg in enemyDamages)
            {
                // The enemy is looked up again by the damage's enemyId rather than taken from
                // targets.
                Enemy enemy = EnemyManager.I.GetRaidEnemyByIndex(dmg.enemyId);

                // スキルが当たる場所を設定
                    var _pos = enemy.transform.position;

                // x follows the enemy, y is random in -0.2..0.2 in world space, and z is fixed at
                // -0.2.
                dmg.hitPosition = new Vector3(_pos.x, UnityEngine.Random.Range(-0.2f, 0.2f), -0.2f);

                enemy.AddExternalConstDamage(dmg);
            }
        }

        // A final two-second wait after the hits, so a caller yielding on this coroutine resumes
        // only after the damage has played out.
        yield return new WaitForSeconds(2f);

    }
}
