/*
 * Computes and displays a card's state while its attributes are inverted, and holds related battle
 * helpers for quizzes, attribute buffs, the bubble-attribute steal effect and craft turn counts.
 * SetInverseAttrView and ResetInverseAttrView rebuild the diamond icon from the current or the
 * base attributes, then reapply the guard frame, HP gauge and skill-ready marks.
 * GetInverseAttrHpParam and GetInverseAttrAtkParam walk every deck card's awake skills plus the
 * user's extra awake skills and sum how much the HP or ATK bonus shifts when this card's attribute
 * is inverted. CreateSSStealDropEffect must run before PlaySSStealAfterSkillCherge, because they
 * share the stored enemy index and the two effect objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Card : Character
{
    /// <summary>
    /// 属性反転時のひし形アイコンのビューを反転させる
    /// </summary>
    public void SetInverseAttrView()
    {
        // Nothing to redraw when the card has no icon; every later step works on the icon.
        if (m_CharaIcon == null)
        {
            return;
        }

        // 反転時のみ
        if (!HasSubAttr())
        {
            // Cards without a sub attribute skip the redraw, so single-attribute cards keep their
            // icon as it is.
            return;
        }

        // Reset
        SetupInfo param = new SetupInfo(this.param);
        // The copied parameters are overridden with the current (inverted) main and sub attribute,
        // so the icon shows the inverted colours while the card's own param stays untouched.
        param.elem = GetAttr();
        param.subElem = GetSubAttr();
        // The absolute-guard grayscale below is applied after this rebuild, so the guard look sits
        // on top of the newly set icon.
        m_CharaIcon.SetupCardIconParam(param, null);

        // 絶対防御効果使用中時のみ
        if (IsAbsoluteGuard())
        {
            m_CharaIcon.SetFrameGrayScale(true, this.param.HasSubAttribute);
        }

        // The gauge and the ready marks are redrawn after the icon because their colours follow
        // the attribute that is now shown.
        SetupHPGauge();

        if (specialSkillValidEffect != null)
        {
            // 発動可能なら確認マークの色を反転する
            SetupSpSkillOkEffect();
        }
        // The advanced special skill mark is only redrawn when its effect currently exists.
        if (CheckAdvancedSpecialSkillValidEffect())
        {
            SetupAdvancedSpecialSkillOkEffect();
        }
    }

    /// <summary>
    /// 属性反転状態を解除時のひし形アイコンのビューを元に戻す
    /// </summary>
    public void ResetInverseAttrView()
    {
        if (m_CharaIcon == null)
        {
            return;
        }

        // 反転時のみ
        if (!HasSubAttr())
        {
            return;
        }

        // Reset
        SetupInfo param = new SetupInfo(this.param);
        // Unlike SetInverseAttrView, the copy keeps the base elem and subElem from param, which
        // puts the icon back to the card's original attributes.
        m_CharaIcon.SetupCardIconParam(param, null);

        // 絶対防御効果使用中時のみ
        if (IsAbsoluteGuard())
        {
            // Reapplied after the rebuild for the same reason as in SetInverseAttrView.
            m_CharaIcon.SetFrameGrayScale(true, this.param.HasSubAttribute);
        }

        SetupHPGauge();

        if (specialSkillValidEffect != null)
        {
            // 発動可能なら確認マークの色を通常に戻す
            SetupSpSkillOkEffect();
        }
        if (CheckAdvancedSpecialSkillValidEffect())
        {
            SetupAdvancedSpecialSkillOkEffect();
        }
    }

    /// <summary>
    /// 指定したカードの属性反転時のHPスキルの効果値を取得する
    /// </summary>
    /// <returns></returns>
    public int GetInverseAttrHpParam()
    {
        // The result is an offset added to HP, usually negative; zero means the inversion changes
        // nothing.
        int value = 0;
        if (!IsInverseAttr())
        {
            return value;
        }
        // Only dual-attribute cards are affected; a card with a single attribute returns 0 even
        // when marked inverted.
        if (!param.HasSubAttribute)
        {
            return value;
        }

        List<Card> cards = EL_Singleton<DeckManager>.I.GetCardListAll();
        if (cards == null || cards.Count < 1)
        {
            return value;
        }
        // Every deck card's skills are checked, not only this card's, because party skills from
        // any member may target this card's attributes.
        for (int i = 0, max = cards.Count; i < max; ++i)
        {
            if (cards[i].param == null)
            {
                continue;
            }

            // 通常覚醒スキル
            List<SkillData> skills = Utils.GetValidAwakeSkillList(cards[i].param);
            if (skills != null && skills.Count >= 1)
            {
                // CalcHealthDownValueByInverseAttr returns the difference between the bonus under
                // the inverted attributes and under the base attributes for this skill set.
                int val = CalcHealthDownValueByInverseAttr(skills.ToArray());

                if (EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()
                    && EL_Singleton<GameManager>.I.IsCostOverDeckStatusDown() == true)
                {
                    // The cost-over ratio is a percentage; for example a ratio of 20 gives rate
                    // 0.8, and a val of -333 becomes FloorToInt(-266.4) = -267, because flooring
                    // rounds toward negative infinity.
                    float rate = 1.0f - EL_Singleton<PlayersStatus>.I.GetCostOverStatusDownRatio() / 100.0f;
                    val = Mathf.FloorToInt(val * rate);
                }

                value += val;
            }

            // 極限覚醒スキル
            SkillData[] awakeSkills = Utils.GetAdvancedAwakeSkills(cards[i].param);
            if (awakeSkills != null)
            {
                int val = CalcHealthDownValueByInverseAttr(awakeSkills);
                value += val;
            }
        }

        // Extra awake skills belong to the user rather than to a deck card, so they are added once
        // after the deck loop.
        UserExAwakeInfo exAwakeInfo = EL_Singleton<GameManager>.I.GetUserExAwakeInfo();
        if (exAwakeInfo != null && exAwakeInfo.userExAwakeSkillList != null)
        {
            int length = exAwakeInfo.userExAwakeSkillList.Count;
            // The skill list is copied into an array to match the signature of
            // CalcHealthDownValueByInverseAttr.
            SkillData[] skills = new SkillData[length];
            for (int i = 0; i < length; ++i)
            {
                skills[i] = exAwakeInfo.userExAwakeSkillList[i].awakeSkill;
            }

            int val = CalcHealthDownValueByInverseAttr(skills);

            if (EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()
                && EL_Singleton<GameManager>.I.IsCostOverDeckStatusDown() == true)
            {
                float rate = 1.0f - EL_Singleton<PlayersStatus>.I.GetCostOverStatusDownRatio() / 100.0f;
                // Same cost-over scaling as for normal awake skills.
                val = Mathf.FloorToInt(val * rate);
            }

            value += val;
        }

        return value;
    }

    /// <summary>
    /// スキルの属性反転時のHP係数を計算する
    /// </summary>
    /// <param name="skills"></param>
    /// <returns></returns>
    private int CalcHealthDownValueByInverseAttr(SkillData[] skills)
    {
        // total collects the flat HP bonus this card gets under its base attributes and fromValue
        // the bonus under its current attributes; the result is fromValue - total.
        int toValue = 0;
        int fromValue = 0;
        int total = 0;
        float familyRemainder = 0.0f;
        float singleRemainder = 0.0f;

        // A null or empty skill set contributes 0.
        if (skills == null || skills.Length == 0)
        {
            return toValue;
        }

        bool containsTarget = false;
        bool containsSubTarget = false;
        bool invTarget = false;
        bool invSubTarget = false;
        for (int i = 0, max = skills.Length; i < max; ++i)
        {
            // containsTarget and containsSubTarget test the base main and sub attribute, invTarget
            // and invSubTarget the current ones from GetAttr and GetSubAttr.
            containsTarget = SkillData.IsContainsTargetAttr(skills[i], param.BasisAttr);
            invTarget = SkillData.IsContainsTargetAttr(skills[i], GetAttr());
            // The sub-attribute index is turned into a bit and masked against skills[i].param,
            // which is read as the attribute mask here.
            containsSubTarget = ((Utils.ConvertAttrIndexToBit(param.GetSubAttribute()) & skills[i].param) != 0);
            invSubTarget = ((Utils.ConvertAttrIndexToBit(GetSubAttr()) & skills[i].param) != 0);

            switch ((SkillData.AwakeType)skills[i].type)
            {
                case SkillData.AwakeType.PartyHealthUp:
                    if (containsTarget)
                    {
                        // Percentage bonuses go into the remainder fields, which do not enter the
                        // returned value; only flat values are compared.
                        if (skills[i].paramType == SkillData.PARAM_PERCENT)
                        {
                            singleRemainder += skills[i].param;
                        }
                        else
                        {
                            // Example: a flat +500 HP party skill for the base attribute only adds
                            // 500 here and nothing to fromValue, so the result is 0 - 500 = -500.
                            total += skills[i].param;
                        }
                    }
                    if (invTarget)
                    {
                        if (skills[i].paramType == SkillData.PARAM_PERCENT)
                        {
                            familyRemainder += skills[i].param;
                        }
                        else
                        {
                            fromValue += skills[i].param;
                        }
                    }
                    break;

                case SkillData.AwakeType.SubAttrHealthUp:
                    if (containsTarget)
                    {
                        // param3 is taken when the sub attribute also matches, otherwise param2,
                        // so a dual-attribute match and a main-only match can give different
                        // amounts.
                        total += (containsSubTarget ? skills[i].param3 : skills[i].param2);
                    }
                    if (invTarget)
                    {
                        fromValue += (invSubTarget ? skills[i].param3 : skills[i].param2);
                    }
                    break;

                case SkillData.AwakeType.SubAttrHealthUp2:
                    // These types test only the sub attribute; the main attribute is not checked.
                    if (containsSubTarget)
                    {
                        total += skills[i].param2;
                    }
                    if (invSubTarget)
                    {
                        fromValue += skills[i].param2;
                    }
                    break;

                // For this combined HP and ATK type the HP part is param2;
                // CalcAtkDownValueByInverseAttr takes param3 for the ATK part.
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    if (containsSubTarget)
                    {
                        total += skills[i].param2;
                    }
                    if (invSubTarget)
                    {
                        fromValue += skills[i].param2;
                    }
                    break;
            }
        }

        // Example: base bonus 300 and inverted bonus 800 give +500, so the card gains HP when
        // inverted.
        toValue = fromValue - total;

        return toValue;
    }

    /// <summary>
    /// 指定したカードの属性反転時のATKスキルの効果値を取得する
    /// </summary>
    /// <returns></returns>
    public int GetInverseAttrAtkParam()
    {
        // Mirrors GetInverseAttrHpParam step by step but sums ATK skill types through
        // CalcAtkDownValueByInverseAttr.
        int value = 0;
        if (!IsInverseAttr())
        {
            return value;
        }
        if (!param.HasSubAttribute)
        {
            return value;
        }

        List<Card> cards = EL_Singleton<DeckManager>.I.GetCardListAll();
        if (cards == null || cards.Count < 1)
        {
            return value;
        }
        for (int i = 0, max = cards.Count; i < max; ++i)
        {
            if (cards[i].param == null)
            {
                continue;
            }

            // 通常覚醒スキル
            List<SkillData> skills = Utils.GetValidAwakeSkillList(cards[i].param);
            if (skills != null && skills.Count >= 1)
            {
                int val = CalcAtkDownValueByInverseAttr(skills.ToArray());

                if (EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()
                    && EL_Singleton<GameManager>.I.IsCostOverDeckStatusDown() == true)
                {
                    // Cost-over scaling applied to normal awake skills, as in the HP version.
                    float rate = 1.0f - EL_Singleton<PlayersStatus>.I.GetCostOverStatusDownRatio() / 100.0f;
                    val = Mathf.FloorToInt(val * rate);
                }

                value += val;
            }

            // 極限覚醒スキル
            SkillData[] awakeSkills = Utils.GetAdvancedAwakeSkills(cards[i].param);
            if (awakeSkills != null)
            {
                // Advanced awake ATK sums are added unscaled, as in the HP version.
                int val = CalcAtkDownValueByInverseAttr(awakeSkills);
                value += val;
            }
        }

        UserExAwakeInfo exAwakeInfo = EL_Singleton<GameManager>.I.GetUserExAwakeInfo();
        if (exAwakeInfo != null && exAwakeInfo.userExAwakeSkillList != null)
        {
            int length = exAwakeInfo.userExAwakeSkillList.Count;
            SkillData[] skills = new SkillData[length];
            for (int i = 0; i < length; ++i)
            {
                skills[i] = exAwakeInfo.userExAwakeSkillList[i].awakeSkill;
            }

            // Extra awake skills are summed once and then scaled.
            int val = CalcAtkDownValueByInverseAttr(skills);

            if (EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()
                && EL_Singleton<GameManager>.I.IsCostOverDeckStatusDown() == true)
            {
                float rate = 1.0f - EL_Singleton<PlayersStatus>.I.GetCostOverStatusDownRatio() / 100.0f;
                val = Mathf.FloorToInt(val * rate);
            }

            value += val;
        }

        return value;
    }

    /// <summary>
    /// スキルの属性反転時のATK係数を計算する
    /// </summary>
    /// <param name="skills"></param>
    /// <returns></returns>
    private int CalcAtkDownValueByInverseAttr(SkillData[] skills)
    {
        // Same comparison as CalcHealthDownValueByInverseAttr: bonus under current attributes
        // minus bonus under base attributes, with percentage values set aside.
        int toValue = 0;
        int fromValue = 0;
        int total = 0;
        float familyRemainder = 0.0f;
        float singleRemainder = 0.0f;

        if (skills == null || skills.Length == 0)
        {
            return toValue;
        }

        bool containsTarget = false;
        bool containsSubTarget = false;
        bool invTarget = false;
        bool invSubTarget = false;
        for (int i = 0, max = skills.Length; i < max; ++i)
        {
            containsTarget = SkillData.IsContainsTargetAttr(skills[i], param.BasisAttr);
            invTarget = SkillData.IsContainsTargetAttr(skills[i], GetAttr());
            containsSubTarget = ((Utils.ConvertAttrIndexToBit(param.GetSubAttribute()) & skills[i].param) != 0);
            invSubTarget = ((Utils.ConvertAttrIndexToBit(GetSubAttr()) & skills[i].param) != 0);

            switch ((SkillData.AwakeType)skills[i].type)
            {
                // Flat values count toward the result; percentage values only feed the remainder
                // fields.
                case SkillData.AwakeType.PartyAttackUp:
                    if (containsTarget)
                    {
                        if (skills[i].paramType == SkillData.PARAM_PERCENT)
                        {
                            singleRemainder += skills[i].param;
                        }
                        else
                        {
                            total += skills[i].param;
                        }
                    }
                    if (invTarget)
                    {
                        if (skills[i].paramType == SkillData.PARAM_PERCENT)
                        {
                            familyRemainder += skills[i].param;
                        }
                        else
                        {
                            fromValue += skills[i].param;
                        }
                    }
                    break;

                // param3 applies when the sub attribute matches too, otherwise param2.
                case SkillData.AwakeType.SubAttrAttackUp:
                    if (containsTarget)
                    {
                        total += (containsSubTarget ? skills[i].param3 : skills[i].param2);
                    }
                    if (invTarget)
                    {
                        fromValue += (invSubTarget ? skills[i].param3 : skills[i].param2);
                    }
                    break;

                case SkillData.AwakeType.SubAttrAttackUp2:
                    if (containsSubTarget)
                    {
                        total += skills[i].param2;
                    }
                    if (invSubTarget)
                    {
                        fromValue += skills[i].param2;
                    }
                    break;

                // The ATK part of the combined type is param3, while the HP calculation uses
                // param2 for it.
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    if (containsSubTarget)
                    {
                        total += skills[i].param3;
                    }
                    if (invSubTarget)
                    {
                        fromValue += skills[i].param3;
                    }
                    break;
            }
        }

        // Example: base match gives 200, current match gives 0, so the result is -200 ATK.
        toValue = fromValue - total;

        return toValue;
    }

    /// <summary>
    /// 属性反転無効化バフをキャラクターから削除する
    /// </summary>
    public void CheckAndDestroyInverseAttrBuff()
    {
        // 属性反転無効のバフが無い場合は終了
        Buff buff = GetBuff(BuffType.InverseAttr);
        // The buff is only removed once its turn count has reached exactly 0; a missing buff or
        // one with turns left keeps the inversion.
        if (buff == null || buff.turn != 0)
        {
            return;
        }

        DestroyBuffDirect(buff, true, false);
        // The invoke flag is reset right after the buff goes, so the reset effect can fire again
        // for a later inversion.
        ResetInvokeFlag_ResetInverseAttrEffect();

        // 属性反転解除演出
        StartCoroutine(Utils.WaitForSecondsCallback(0.5f, () =>
        {
            // The view and HP restore wait 0.5 seconds so they fall in with the release effect
            // spawned below; ResetInverseAttrView rebuilds from base attributes, and AdjustHp runs
            // after ResetCardHealth so current HP fits the restored maximum.
            ResetInverseAttrView();
            ResetCardHealth();
            param.AdjustHp();
            UpdateHpGage();
        }));

        BattleSkillManager eb = EL_Singleton<BattleSkillManager>.GetInstance();
        if (eb == null)
        {
            return;
        }

        // The resource list is cleared and rebuilt before searching so SearchAndInstantiate looks
        // in the inversion effect bundle.
        eb.ClearBundleResourceList();
        eb.MakeESBundleResourceList("EF_EN_AttrInverse_u8dh20ojdd");
        // The looping face effect shown during inversion is unregistered before being destroyed so
        // the card no longer keeps a reference to it.
        GameObject loop = GetFaceEffect("2D_Card_Loop");
        if (loop != null)
        {
            UnRegisterFaceEffect(loop);
            GameObject.DestroyImmediate(loop);
        }
        GameObject face = eb.SearchAndInstantiate("2D_Card_Out");
        if (face != null)
        {
            Utils.AttachNotifyObject(face, eb.gameObject, false);
            AttrIconController icon_controller = face.GetComponentInChildren<AttrIconController>();
            if (icon_controller != null)
            {
                icon_controller.Parse();
                // GetAttr is read now, after the buff was destroyed, so the release effect shows
                // the restored attributes.
                icon_controller.SetIconActive(GetAttr(), GetSubAttr());
            }
            face.SetActive(true);
            // The release effect is parented to the card body at its origin so it plays on top of
            // the card.
            face.transform.parent = CardBody.transform;
            face.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 属性無効なバフを保持しているか
    /// </summary>
    /// <returns></returns>
    public bool HasInvalidBuffByInverseAttr()
    {
        // Only an inverted card can hold an invalidated buff.
        if (!IsInverseAttr())
        {
            return false;
        }
        if (buffs == null || buffs.Count < 1)
        {
            return false;
        }

        // The loop keeps going after a hit, but the result is true as soon as any one buff
        // matches.
        bool isValid = false;
        for (int i = 0, max = buffs.Count; i < max; ++i)
        {
            switch (buffs[i].type)
            {
                // 属性反転無効
                case BuffType.AttackBoost:
                case BuffType.Berserk:
                case BuffType.ASDamageEnhance:
                    // The buff's attr is a bit mask; with GetAttr() = 2 the bit is 4, so a buff
                    // with attr 3 (bits 0 and 1) no longer covers the inverted attribute and
                    // counts as invalid.
                    if ((buffs[i].attr & (1 << GetAttr())) == 0)
                    {
                        isValid = true;
                    }
                    break;
            }
        }

        return isValid;
    }

    /// <summary>
    /// 複数クイズバフを適用する
    /// </summary>
    public void ApplyMultipleQuiz(Buff buff, bool isResume)
    {
        // Both quiz wrappers do nothing when no QuizManager exists.
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        if (quizManager != null)
        {
            quizManager.ApplyMultipleQuiz(buff, isResume);
        }
    }

    /// <summary>
    /// 複数クイズの同時発動を終了する
    /// </summary>
    public void FinishMultipleQuiz()
    {
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        if (quizManager != null)
        {
            quizManager.FinishMultipleQuiz();
        }
    }

    /// <summary>
    /// カウントストップ解除演出を行う
    /// </summary>
    public void CleanUpCountStop()
    {
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        // Nothing to release unless the answer timer is currently frozen.
        if (quizManager == null || !quizManager.IsFreezingAnswerTime)
        {
            return;
        }

        // 他にカウントストップが残っている場合は解除しない
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
        // The freeze stays while the deck still reports a CountStop buff with one or more turns
        // for the query made with this card's id.
        if (deckManager == null || deckManager.GetMaxTurnExistsBuff(BuffType.CountStop, false, param.id) >= 1)
        {
            return;
        }

        // With no count stop left, the freeze-release animation is played.
        quizManager.PlayDisableCountStopAnimation(null, false, true);
    }

    /// <summary>
    /// 効果が無効の複数クイズダイアログを表示するかどうかを判定する
    /// </summary>
    /// <returns></returns>
    private bool IsShowInvalidMultipleQuizDialog()
    {
        // 対象のスキルは鏡情報を考慮してデータを取得する
        // それ以外のタイプの場合は、p1のデータ
        SkillData skill = GetSpSkillData();
        // A copy-action skill is judged by the special skill last executed in the deck rather than
        // by this card's own skill.
        if (IsCopyActionSkill())
        {
            skill = EL_Singleton<DeckManager>.GetInstance().SearchLastExecSpSkillData(null);
        }

        bool containsType = (skill != null && skill.type == (int)SkillData.Type.MultipleQuiz);
        Card.Buff existsBuff = EL_Singleton<DeckManager>.I.GetExistsCardBuff(BuffType.MultipleQuiz, true);
        // The dialog is wanted only when this card's skill is a multiple quiz, a multiple quiz
        // buff is already active, and the special skill is active, so the new one would have no
        // effect.
        return (containsType && existsBuff != null && IsSSkillActive());
    }

    /// <summary>
    /// 効果が無効のカウントストップダイアログを表示するかどうかを判定する
    /// </summary>
    /// <see cref="IsShowInvalidMultipleQuizDialog"/>
    private bool IsShowInvalidCountStopDialog()
    {
        SkillData skill = GetSpSkillData();
        if (IsCopyActionSkill())
        {
            skill = EL_Singleton<DeckManager>.GetInstance().SearchLastExecSpSkillData(null);
        }

        bool containsType = (skill != null && skill.type == (int)SkillData.Type.CountStop);
        // An existing count stop with any turns left makes a new count stop ineffective.
        bool containsBuff = (EL_Singleton<DeckManager>.I.GetMaxTurnExistsBuff(BuffType.CountStop, true, -1L) > 0);
        return (containsType && containsBuff != false && IsSSkillActive());
    }

    /// <summary>
    /// 効果が無効のパネルボンバーダイアログを表示するかどうかを判定する
    /// </summary>
    /// <see cref="IsShowInvalidMultipleQuizDialog"/>
    private bool IsShowInvalidPanelBomberDialog()
    {
        SkillData skill = GetSpSkillData();
        if (IsCopyActionSkill())
        {
            skill = EL_Singleton<DeckManager>.GetInstance().SearchLastExecSpSkillData(null);
        }

        bool containsType = (skill != null && skill.type == (int)SkillData.Type.PanelBomber);
        bool containsNormalPanel = EL_Singleton<QuizManager>.GetInstance().CheckExistNormalPanel();
        // A panel bomber has nothing to act on when no normal panel is left; IsSSkillActive is not
        // checked here.
        return (containsType && !containsNormalPanel);
    }

    /// <summary>
    /// キャラクターのアイコン色を変更する
    /// </summary>
    public void SetCharaColor(Color color)
    {
        // m_CharaIcon is used without a null check, unlike the view methods above.
        m_CharaIcon.SetCharaColor(color);
    }

    /// <summary>
    /// キャラクターが保持している恐怖状態の残りターンを更新する
    /// </summary>
    public void UpdateBuffFearState()
    {
        Card.Buff fearBuff = GetBuff(Card.BuffType.Fear);
        if (fearBuff != null)
        {
            // Only a present fear buff updates its own remaining turn state.
            fearBuff.UpdateBuffState();
        }
    }

    /// <summary>
    /// 指定した属性が単色属性かつキャラクターの属性と一致するか
    /// </summary>
    /// <param name="mainAttrBit">主属性(フラグ)</param>
    /// <returns></returns>
    public bool IsMatchMainAttrAndSingleAttr(int mainAttrBit)
    {
        // HPが0なら無効
        if (IsDead())
        {
            // Dead cards never match.
            return false;
        }

        // mainAttrで指定した属性と主属性が一致するか
        if ((1 << param.BasisAttr & mainAttrBit) == 0)
        {
            return false;
        }

        // 複属性カードか
        if (param.HasSubAttribute == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 指定した属性がキャラクターの属性と一致するか
    /// </summary>
    /// <param name="mainAttr">主属性(フラグ)</param>
    /// <param name="subAttr">副属性(フラグ)</param>
    /// <returns></returns>
    public bool IsMatchMainAndSubAttr(int mainAttr, int subAttr, bool isDeadCount = false)
    {
        // HPが0なら無効
        if (!isDeadCount && IsDead())
        {
            return false;
        }

        // mainAttrで指定した属性が主属性と一致するか
        if ((1 << GetAttr() & mainAttr) == 0)
        {
            return false;
        }

        // 複数属性のカードでない場合は失敗
        if (!param.HasSubAttribute)
        {
            return false;
        }

        // subAttrで指定した属性が副属性と一致するか
        if ((1 << GetSubAttr() & subAttr) == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 属性強化バフのパラメータをセットする
    /// </summary>
    public void SetupASDamageEnhance(int effectValue, int valueType, int mainAttr, int subAttr, int turn, bool isMax)
    {
        // 残りターン数が0以下なら無効
        if (turn <= 0)
        {
            return;
        }

        // HPが無いor絶対防御なら無効
        if (IsDead() || IsAbsoluteGuard())
        {
            return;
        }

        // 指定した属性がキャラクターの属性と一致するか
        if (IsMatchMainAndSubAttr(mainAttr, subAttr))
        {
            SetupBuff(BuffType.ASDamageEnhance,effectValue,valueType,mainAttr,turn,subAttr);
            PlayASDamageEnhanceIconEffect(isMax);
        }
    }

    /// <summary>
    /// 属性強化バフ付加時のアイコンエフェクトを再生
    /// </summary>
    /// <param name="isMax"></param>
    private void PlayASDamageEnhanceIconEffect(bool isMax) 
    {
        if (m_CharaIcon == null)
        {
            return;
        }
        BattleSkillManager esb = EL_Singleton<BattleSkillManager>.GetInstance();
        if (esb == null)
        {
            return;
        }

        // The effect bundle must already be loaded; otherwise no visual and no sound plays.
        if(esb.SearchBundleEffectObject("EF_ASStrength_oap9t224") == null)
        {
            return;
        }

        string actionName = !isMax ? "ASStrength_Act" : "ASStrength_Act_MAX";


        GameObject eff = esb.SearchAndInstantiate(actionName);
        if(eff != null)
        {
            // The effect is attached to the icon at its origin with unit scale and the card's
            // rotation so it lines up with the icon.
            eff.transform.parent = m_CharaIcon.transform;
            eff.transform.localPosition = Vector3.zero;
            eff.transform.localScale = Vector3.one;
            eff.transform.rotation = transform.rotation;
        }

        if(isMax)
        {
            // The sound starts only when the same sound is not already playing, so several cards
            // gaining the buff together play it once.
            if(!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.ASDamageEnhanceMAX))
            {
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ASDamageEnhanceMAX, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }
        else
        {
            if(!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.ASDamageEnhanceNormal))
            {
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ASDamageEnhanceNormal, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }

    }

    /// <summary>
    /// 属性強化バフのダメージ倍率を取得する
    /// </summary>
    /// <returns></returns>
    public float GetASDamegeEnhanceEffect()
    {
        float enchane = 0f;

        // qm is used without a null check, so a QuizManager is expected during battle.
        QuizManager qm = EL_Singleton<QuizManager>.GetInstance();

        bool isExcellentChance = false;
        // In a multiple quiz any excellent quiz among the set counts; otherwise the current time
        // state must be Excellent.
        if (qm.GetIsMultipleQuiz())
        {
            isExcellentChance = qm.HasExcellentQuizInMultipleQuiz();
        }
        else
        {
            isExcellentChance = qm.NowTimeState == QuizManager.TimeState.Excellent;
        }

        Buff buff = GetBuff(BuffType.ASDamageEnhance);
        if (buff != null)
        {
            // 一致チェック
            if (isExcellentChance && state != State.SpecialSkill && IsMatchMainAndSubAttr(buff.attr, buff.value2))
            {
                // buff.value is a percentage, so 30 gives 0.3 added to the damage rate.
                enchane += buff.value / 100.0f;
            }
        }

        return enchane;
    }

    /// <summary>
    /// 属性が一致するか
    /// </summary>
    /// <param name="attr"></param>
    /// <returns></returns>
    public bool ContainsAttr(int attr)
    {
        // Dead cards never contain an attribute.
        if (IsDead())
        {
            return false;
        }

        // 主属性
        if (param.BasisAttr == attr)
        {
            return true;
        }

        // 属性反転は考慮しない
        if (!HasSubAttr())
        {
            return false;
        }

        // 副属性
        if (param.BasisSubAttr == attr)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 泡属性スティールの敵タイル位置のインデックス番号
    /// </summary>
    public int SSStealEnemyIndex
    {
        // Holds -1 after PlaySSStealAfterSkillCherge has used it, and any value set by
        // CreateSSStealDropEffect before that.
        get { return m_ssStealEnemyIndex; }
    }

    /// <summary>
    /// 泡属性スティール演出のダウンエフェクトを生成する
    /// </summary>
    /// <param name="ssStealEnemyIndex"></param>
    public void CreateSSStealDropEffect(int ssStealEnemyIndex)
    {
        // A negative index leaves the stored index and effects unchanged.
        if (ssStealEnemyIndex < 0)
        {
            return;
        }
        m_ssStealEnemyIndex = ssStealEnemyIndex;

        BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();

        bsm.ClearBundleResourceList();
        bsm.MakeESBundleResourceList("EF_steal_joj74p6v");

        m_ssStealDropEffectObj = bsm.SearchAndInstantiate("down");
        if (m_ssStealDropEffectObj != null)
        {
            // エネミーに付加させる
            Enemy enemy = EL_Singleton<EnemyManager>.I.enemys[m_ssStealEnemyIndex];

            // 座標を補正
            Transform effTrans = m_ssStealDropEffectObj.transform;
            // Parenting without keeping world position places the effect at the enemy, offset 0.5
            // toward the camera side on z.
            effTrans.SetParent(enemy.transform, false);
            effTrans.localPosition = new Vector3(0f, 0f, -0.5f);

            // ダウンエフェクトは生成位置で独立させる
            effTrans.parent = null;

            // 残像エフェクト付加
            GameObject locusObj = bsm.SearchAndInstantiate("Trail_2");
            if (locusObj != null)
            {
                // The trail is parented to the drop effect so it follows the drop when it moves to
                // the card.
                locusObj.transform.SetParent(effTrans, false);
            }
        }

        m_ssStealReturnEffectObj = bsm.SearchAndInstantiate("Return");
        if (m_ssStealReturnEffectObj != null)
        {
            Transform returnTrans = m_ssStealReturnEffectObj.transform;
            returnTrans.SetParent(CardBody.transform, false);
            returnTrans.localPosition = Vector3.zero;
            // The return effect waits inactive on the card body until the drop effect arrives.
            m_ssStealReturnEffectObj.SetActive(false);
        }
    }

    /// <summary>
    /// スキルが当たった後の処理動作後の演出継続時間を取得する
    /// </summary>
    /// <returns></returns>
    public float PlaySSStealAfterSkillCherge()
    {
        // The returned time is the sum of the return effect's destroy time and the drop effect's
        // move time.
        float continueTime = 0;

        BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();

        bsm.ClearBundleResourceList();
        bsm.MakeESBundleResourceList("EF_steal_joj74p6v");

        string key = Utils.MakeEnemySkillString("EF_steal_joj74p6v");

        // The move time defaults to GRAYSCALE_ANIMETION_TIME and is replaced by the value tuned on
        // the bundle prefab when that can be read.
        float timeScale = GRAYSCALE_ANIMETION_TIME;

        if (bsm.SkillHolderList != null
            && bsm.SkillHolderList.ContainsKey(key))
        {
            GameObject prefabGameObject = bsm.SkillHolderList[key].Resource as GameObject;
            if (prefabGameObject != null)
            {
                ABPController abp = prefabGameObject.GetComponent<ABPController>();
                if (abp == null)
                {
                    // A prefab without the controller gets one added and initialised so the float
                    // can still be read, falling back to the default.
                    abp = prefabGameObject.AddComponent<ABPController>();
                    abp.Initialize();
                }
                timeScale = abp.GetFloat(ABPUtils.ES_SSSTEAL.CARD_RETURN_EFFECT_MOVE_TIME, GRAYSCALE_ANIMETION_TIME);
            }
        }

        if (m_ssStealReturnEffectObj != null)
        {
            OneShotEffect os = m_ssStealReturnEffectObj.GetComponent<OneShotEffect>();
            if (os != null)
            {
                // Example: destroy_time 1.0 plus a move time of 0.5 returns 1.5.
                continueTime += os.destroy_time;
            }
        }

        Action onPlaySkillChargeEffect = () =>
            {
                // Activates this card's special skill through the deck, using its deck index and
                // the advanced ready flag returned by SetAdvancedSpSkillOk(false).
                EL_Singleton<DeckManager>.I.SetupSpSkillActivate(EL_Singleton<DeckManager>.I.GetCardIndex(this), SetAdvancedSpSkillOk(false), false);
            };

        if (m_ssStealDropEffectObj != null 
            && m_ssStealEnemyIndex >= 0)
        {
            Enemy enemy = EL_Singleton<EnemyManager>.I.enemys[m_ssStealEnemyIndex];
            // The index is cleared before the move so a second call takes the else branch instead
            // of moving again.
            m_ssStealEnemyIndex = -1;

            float moveTime = timeScale;
            continueTime += moveTime;

            // The drop effect flies from where it was left near the enemy to the position the
            // enemy gives for this card.
            Vector3 toVec = enemy.GetCardEffectPos(this);
            iTween.MoveTo(m_ssStealDropEffectObj,
                iTween.Hash(
                    "position", toVec,
                    "time", moveTime,
                    "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete", new Action(() =>
                    {
                        // When the move ends, the drop effect is destroyed, the return effect
                        // turns on at the card, and only then is the special skill activated.
                        Utils.SafeDestroy(ref m_ssStealDropEffectObj);

                        if (m_ssStealReturnEffectObj != null)
                        {
                            m_ssStealReturnEffectObj.SetActive(true);
                        }

                        onPlaySkillChargeEffect();
                    }),
                    "absoluteapply", true,
                    "absolutecomplete", true
                )
            );
        }
        else
        {
            // Without a drop effect or a stored index the skill is activated at once and only the
            // return effect time is reported.
            Utils.SafeDestroy(ref m_ssStealDropEffectObj);
            m_ssStealEnemyIndex = -1;

            onPlaySkillChargeEffect();
        }

        return continueTime;
    }

    /// <summary>
    /// クラフトのターン数を増加させる
    /// </summary>
    /// <param name="turn"></param>
    public void AddOriginalSSTurnCount(int turn)
    {
        if (param == null)
        {
            return;
        }

        // 最大値、最小値が影響する
        SetOriginalSSTurnCount(param.originalSSTurnCount + turn);
    }

    /// <summary>
    /// クラフトのターン数を減少させる
    /// </summary>
    /// <param name="turn"></param>
    public void ReduceOriginalSSTurnCount(int turn)
    {
        if (param == null)
        {
            return;
        }

        // 最大値、最小値が影響する
        SetOriginalSSTurnCount(param.originalSSTurnCount - turn);
    }

    /// <summary>
    /// クラフトのターン数を直接設定する
    /// </summary>
    /// <param name="turn"></param>
    public void SetOriginalSSTurnCount(int turn)
    {
        if (param == null)
        {
            return;
        }

        // 設定のため直接値を代入
        param.originalSSTurnCount = turn;

        // クランプした値をセットする
        XorInt maxTurn = GetMaxSSTurn();
        // The count is kept between 0 and GetMaxSSTurn(); the result is written back so it never
        // stays out of range.
        param.originalSSTurnCount = Mathf.Clamp(param.originalSSTurnCount, 0, maxTurn);
    }

    /// <summary>
    /// クラフトゲージ増加効果を所持しているか
    /// </summary>
    /// <returns></returns>
    public bool HasOriginalSSTurn()
    {
        // A null param counts as having no turns.
        if (param != null && param.originalSSTurnCount > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the renderer is toggled, so the object stays active and keeps running while hidden.
    /// </summary>
    public void SetEnableCardCharaBigRendering(bool isActive)
    {
        if (CardCharaBigTex == null)
        {
            return;
        }

        Renderer render = CardCharaBigTex.GetComponent<Renderer>();
        if (render == null)
        {
            return;
        }

        render.enabled = isActive;
    }

    /// <summary>
    /// 敵がパニック状態のときだけ全体攻撃になる味方スキルに影響する
    /// 例：大警鐘
    /// </summary>
    /// <param name="card"></param>
    public static void OverrideSpecialSkillEffectForEnemyPanic(Card card)
    {
        // Only cards with an active special skill are touched; the type is then read from
        // param.spSkillData.
        if (card == null || card.ActiveSpecialSkill == null)
        {
            return;
        }

        SkillData.Type type = (SkillData.Type)card.param.spSkillData.type;
        switch (type)
        {
            // 大警鐘
            case SkillData.Type.DeathWarrant:
                // Only the DeathWarrant type is changed; every other type is left as it is.
                card.OverrideDeathWarrantEffectForEnemyPanic();
                break;
        }
    }

    /// <summary>
    /// クイズ解答のスキルに関連するパラメータ初期化
    /// </summary>
    public void InitAnswerSkill()
    {
        // Resets answer-skill state to a single-target, single-attack default before the next
        // answer.
        _isValidAnswerSkill = false;

        // ガード削減の初期化
        reduceGuardParamType = 0;
        reduceGuardParam = 0;

        _attackType = AttackType.Single;
        _attackTargetDamping = SkillData.TargetDamping.TargetCount;

        // Hides the children of the ball's line object.
        Utils.DeactivateChildren(ball.line.gameObject, false);

        // スキル演出用-------------------------------
        // 実行スキル用
        m_execAnswerSkillIndex = 0;

        // スキル用
        _attackNum = 1;
        //--------------------------------------------
    }

    /// <summary>
    /// 属性スキルラベル演出で付加したオブジェクトをカードから削除する
    /// </summary>
    public void DestroyAsLabelAnimation()
    {
        // The label list is handled as four fixed slots; each filled slot is destroyed and set to
        // null so a later call skips it.
        for (int i = 0; i < 4; i++)
        {
            if (m_ASLabelObjList[i] != null)
            {
                GameObject obj = m_ASLabelObjList[i];
                Destroy(obj);
                m_ASLabelObjList[i] = null;
            }
        }
    }
}
