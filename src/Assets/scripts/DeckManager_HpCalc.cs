/*
 * Partial DeckManager class that applies deck-wide HP effects and works out HP bonuses from
 * advanced-status and awake skills. Turn-step helpers either ask whether any living card holds a
 * given buff (poison, death send, regeneration) or pass the step on to each card. PreCalcAdvHpUp
 * rebuilds every card's maximum HP from its stored base, using CalcAdvMaxHp to total bonuses from
 * the other cards' skills and the card's own. The Apply and Deactivate helpers change HP on living
 * cards as a skill switches on or off. CalcAdvAttackUpAll adds up attack bonuses in the same way.
 */
using System.Collections;
using System.Collections.Generic;

public partial class DeckManager : EL_Singleton<DeckManager> {
    /// <summary>
    /// Returns true as soon as one non-null card with HP above zero holds a Poison buff, and false
    /// for an empty or fully dead deck.
    /// </summary>
    public bool PoisonCardExists() {
        foreach (Card card in m_cards) {
            if (card != null && card.GetHP() > 0) {
                Card.Buff buff = card.GetBuff(Card.BuffType.Poison);
                if (buff != null) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Living cards only; each Card applies its own poison tick.
    /// </summary>
    public void PoisonDamage() {
        foreach (Card card in m_cards) {
            if (card != null && card.GetHP() > 0) {
                card.PoisonDamage();
            }
        }
    }

    /// <summary>
    /// Unlike the poison and regeneration steps, this one has no HP check, so dead cards are passed
    /// to Card.BerserkDamage too.
    /// </summary>
    public void BerserkDamage() {
        foreach (Card card in m_cards) {
            if (card != null) {
                card.BerserkDamage();
            }
        }
    }

    public bool DeathSendCardExists() {
        foreach (Card card in m_cards) {
            if (card != null && card.GetHP() > 0) {
                Card.Buff buff = card.GetBuff(Card.BuffType.DeathSend);
                if (buff != null) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs in two stages. A synchronous scan sets the out flag and the return value, then a
    /// coroutine fires the effects. isExistsTarget is true when any living card holds DeathSend.
    /// The return value is true when at least one of those cards reports true from
    /// CheckDeathSendRemainOne.
    /// </summary>
    public bool DeathSend(out bool isExistsTarget) {
        bool remainOne = false;
        isExistsTarget = false;
        int count = m_cards.Count;
        for (int i = 0; i < count; i++) {
            Card card = m_cards[i];
            if (card == null || card.GetHP() <= 0) {
                continue;
            }
            Card.Buff buff = card.GetBuff(Card.BuffType.DeathSend);
            if (buff != null) {
                isExistsTarget = true;
                if (card.CheckDeathSendRemainOne(null)) {
                    remainOne = true;
                }
            }
        }
        // Unity runs a coroutine up to its first yield inside StartCoroutine. If no card starts a
        // death send, IsProcessingBuff is therefore cleared before this method returns.
        StartCoroutine(ProcessDeathSend());
        return remainOne;
    }

    /// <summary>
    /// Counts the death sends it starts and waits one frame at a time until every completion
    /// callback has lowered the counter back to zero. Only then does it clear
    /// QuizManager.IsProcessingBuff, so anything waiting on that flag stays blocked until all
    /// animations report back.
    /// </summary>
    private IEnumerator ProcessDeathSend() {
        int countProcessingDeathSend = 0;
        int listCnt = m_cards.Count;
        for (int i = 0; i < listCnt; i++) {
            Card card = m_cards[i];
            if (card == null || card.GetHP() <= 0) {
                continue;
            }
            Card.Buff buff = card.GetBuff(Card.BuffType.DeathSend);
            if (buff != null) {
                countProcessingDeathSend++;
                // The callback may run later than this call or during it. In either case the
                // counter is raised first, so it cannot drop below zero.
                card.DeathSend(() => {
                    countProcessingDeathSend--;
                });
            }
        }
        // If a card never calls its callback, this loop never ends and the flag stays set.
        while (countProcessingDeathSend > 0) {
            yield return null;
        }
        EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
    }

    /// <summary>
    /// Same scan as PoisonCardExists, but for the Regeneration buff.
    /// </summary>
    public bool RegenerationCardExists() {
        foreach (Card card in m_cards) {
            if (card != null && card.GetHP() > 0) {
                Card.Buff buff = card.GetBuff(Card.BuffType.Regeneration);
                if (buff != null) {
                    return true;
                }
            }
        }
        return false;
    }

    public void DoRegeneration() {
        foreach (Card card in m_cards) {
            if (card != null && card.GetHP() > 0) {
                card.DoRegeneration();
            }
        }
    }

    /// <summary>
    /// Reads the singleton instance's card list and tests currentHp directly, not GetHP or IsDead.
    /// A card counts as alive only when its HP is above zero.
    /// </summary>
    public int GetAliveCount() {
        int count = 0;
        foreach (Card card in EL_Singleton<DeckManager>.GetInstance().m_cards) {
            if ((int)card.param.currentHp > 0) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Uses GetCardListAll and Card.IsDead, so it can cover a different set of cards from the
    /// m_cards loops in this class.
    /// </summary>
    public int GetDeadCount() {
        int count = 0;
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card.IsDead()) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Takes the boost color list from the deck data and appends extra entries from the escape
    /// card's valid awake skills. For skill types 4, 45, 46 and 47, param, param2 and param3 add
    /// that many entries of value 1, 2 and 4. For example, one type-4 skill with params 2, 0 and 1
    /// appends 1, 1 and 4.
    /// </summary>
    public int[] GetAdditionSingleColor() {
        List<int> colors = Utils.GetBoostColorListFromUserDeckData(GetDeckData());
        int firstColorCount = 0;
        int secondColorCount = 0;
        int thirdColorCount = 0;
        // Every guard must pass, otherwise no extra entries are added and only the deck-data
        // colors are returned.
        if (m_escapeCard != null && m_escapeCard.param != null && m_escapeCard.param.AwakeSkills != null) {
            foreach (SkillData skill in Utils.GetValidAwakeSkills(m_escapeCard.param)) {
                if (skill.type == 4) {
                    firstColorCount += skill.param;
                    secondColorCount += skill.param2;
                    thirdColorCount += skill.param3;
                }
                if (skill.type == 45 || skill.type == 46 || skill.type == 47) {
                    firstColorCount += skill.param;
                    secondColorCount += skill.param2;
                    thirdColorCount += skill.param3;
                }
            }
        }
        for (int i = 0; i < firstColorCount; i++) {
            colors.Add(1);
        }
        for (int i = 0; i < secondColorCount; i++) {
            colors.Add(2);
        }
        for (int i = 0; i < thirdColorCount; i++) {
            colors.Add(4);
        }
        return colors.ToArray();
    }

    /// <summary>
    /// Sum of positive current HP divided by sum of maximum HP over non-null cards. Dead cards add
    /// nothing to the top but still count in the bottom. For example, 300/1000 and 0/500 give 0.2.
    /// The result is capped at 1 when current HP is above the maximum.
    /// </summary>
    public float GetAllHpRatio() {
        float currentTotal = 0f;
        float maxTotal = 0f;
        foreach (Card card in m_cards) {
            if (card != null) {
                if ((int)card.param.currentHp > 0) {
                    currentTotal += (int)card.param.currentHp;
                }
                maxTotal += (int)card.param.health;
            }
        }
        float ratio = currentTotal / maxTotal;
        if (ratio > 1f) {
            ratio = 1f;
        }
        return ratio;
    }

    /// <summary>
    /// Clears every card's pre-calculated damage first, so a null or empty list still wipes old
    /// values. Entries are matched to cards by card id, and several entries for one card add up,
    /// each with its enemy id.
    /// </summary>
    public void RegisterPreCalcDamage(List<RaidDamageInfo> dmgList) {
        foreach (Card card in m_cards) {
            card.InitPreCalcDamage();
            if (dmgList == null || dmgList.Count <= 0) {
                continue;
            }
            foreach (RaidDamageInfo info in dmgList) {
                if (card.param.id == info.card_id) {
                    card.AddPreCalcDamage(info.damage, info.enemyID);
                }
            }
        }
    }

    /// <summary>
    /// Coop variant of the same reset-then-add step; every entry is recorded with enemy id 0.
    /// </summary>
    public void RegisterPreCalcDamage(List<Coop2PAttackData> dmgList) {
        foreach (Card card in m_cards) {
            card.InitPreCalcDamage();
            if (dmgList == null || dmgList.Count <= 0) {
                continue;
            }
            foreach (Coop2PAttackData data in dmgList) {
                if (card.param.id == data.card_id) {
                    card.AddPreCalcDamage(data.damage, 0);
                }
            }
        }
    }

    public void ApplyAttackUpBuff() {
        foreach (Card card in m_cards) {
            card.ApplyAttackUpBuff();
        }
    }

    public void LotteryCritical() {
        foreach (Card card in m_cards) {
            card.LotteryCritical();
        }
    }

    /// <summary>
    /// Counts cards in m_cards for which IsDead is false.
    /// </summary>
    public int CalcNumAliveCharacter() {
        int count = 0;
        foreach (Card card in m_cards) {
            if (!card.IsDead()) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// First pass, for every card: reset currentHp to BackupHp, then total the advanced-skill bonus
    /// from CalcAdvMaxHp. CalcAdvMaxHp can itself raise currentHp, so the reset must come before
    /// it. The total is stored as the temporary addition, then the capped power-up, curse and
    /// inverse-attribute amounts are added. The new maximum is m_initHealth plus that whole sum.
    /// </summary>
    public void PreCalcAdvHpUp() {
        foreach (Card card in m_cards) {
            UserDeckData param = card.param;
            param.currentHp = (XorInt)param.BackupHp;
            int additionalHp = 0;
            additionalHp += CalcAdvMaxHp(card);
            // Only the advanced-skill portion is stored here. The power-up, curse and attribute
            // amounts added below go only into health.
            param.SetTempAdditionalHp(additionalHp);
            int powerUpMax = GetPowerUpHpMaxValue();
            int powerUp = card.GetPowerUpHpParam();
            // Clamps the power-up to the deck-wide cap; for example, a card value of 700 with a
            // cap of 500 adds 500.
            powerUp = powerUp <= powerUpMax ? powerUp : powerUpMax;
            additionalHp += powerUp;
            additionalHp += card.GetCurseHpParam();
            additionalHp += card.GetInverseAttrHpParam();
            param.health = (XorInt)((int)param.m_initHealth + additionalHp);
        }
        // Second pass, run only after every card's health has been rebuilt: final HP adjustment, a
        // reset of the invoke-effect flag for advanced-status cards, then a gauge refresh.
        foreach (Card card in m_cards) {
            UserDeckData param = card.param;
            param.FinalAdjustHp();
            if (param.m_isAdvancedStatus) {
                param.ResetAdSSInvokeEffectFlag();
            }
            card.UpdateHpGage();
        }
    }

    /// <summary>
    /// Returns the max-HP bonus for targetCard. First come skills of every other card that has the
    /// AdSS-active flag or advanced status. Then come the target's own skills, under the same flag
    /// test. The legend-awake bonus is added last. Percent skills use the target's m_initHealth.
    /// For example, a 15 percent party skill on a 2000 base gives (int)(2000 * 15 / 100f) = 300.
    /// </summary>
    public int CalcAdvMaxHp(Card targetCard) {
        UserDeckData targetParam = targetCard.param;
        int hpUp = 0;
        foreach (Card card in m_cards) {
            if (card == targetCard) {
                continue;
            }
            UserDeckData param = card.param;
            // Only cards with one of these two flags add bonuses to other cards.
            if (!param.IsAdSSActiveFlag && !param.IsAdvancedStatus) {
                continue;
            }
            SkillData[] skills = param.GetAdvancedStatusSkills();
            if (skills == null) {
                continue;
            }
            // The ratio snapshots and the notification belong to the skill-owning card in this
            // loop, not to targetCard.
            float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            foreach (SkillData skill in skills) {
                int value;
                // Inside this switch, continue moves to the next skill. This means a failed
                // attribute or breed test, or any skill type not listed, adds nothing.
                switch ((SkillData.AwakeType)skill.type) {
                case SkillData.AwakeType.PartyHealthUp:
                    // The shift binds tighter than the bitwise AND, so this tests bit attr of the
                    // skill's attribute mask. For example, attr 2 matches a mask of 5 because bit
                    // 4 is set.
                    if ((1 << targetParam.attr & skill.MakeAttributeBit()) == 0) {
                        continue;
                    }
                    value = skill.param;
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                    }
                    break;
                case SkillData.AwakeType.BreedHealthUp:
                    if (!skill.CheckBreedContain(targetParam.breedNum)) {
                        continue;
                    }
                    value = skill.param;
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                    }
                    break;
                case SkillData.AwakeType.SubAttrHealthUp:
                case SkillData.AwakeType.SubAttrHealthUp2:
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    value = AwakeSkillUtils.GetHealthUpValue(skill, targetParam, (int)targetParam.m_initHealth);
                    break;
                default:
                    continue;
                }
                hpUp += value;
                // Every matching value goes into the returned max-HP bonus. Current HP is raised
                // only when the giving card's m_isAdvancedStatus field is false.
                if (!param.m_isAdvancedStatus) {
                    targetParam.currentHp = (XorInt)((int)targetParam.currentHp + value);
                }
            }
            float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        }
        // The target's own skills are read only under the same flag test used for other cards.
        // Here break leaves the switch, so non-matching types fall through with no effect.
        if (targetParam.IsAdSSActiveFlag || targetParam.IsAdvancedStatus) {
            SkillData[] ownSkills = targetParam.GetAdvancedStatusSkills();
            if (ownSkills != null) {
                foreach (SkillData skill in ownSkills) {
                    int value;
                    switch ((SkillData.AwakeType)skill.type) {
                    case SkillData.AwakeType.HealthUp:
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.PartyHealthUp:
                        if ((1 << targetParam.attr & skill.MakeAttributeBit()) == 0) {
                            break;
                        }
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.BreedHealthUp:
                        if (!skill.CheckBreedContain(targetParam.breedNum)) {
                            break;
                        }
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.SubAttrHealthUp:
                    case SkillData.AwakeType.SubAttrHealthUp2:
                    case SkillData.AwakeType.SubAttrHpAtkUp2:
                        hpUp += AwakeSkillUtils.GetHealthUpValue(skill, targetParam, (int)targetParam.m_initHealth);
                        break;
                    // The only case here that lowers the bonus; it subtracts the skill's health
                    // parameter.
                    case SkillData.AwakeType.DamageUpAndHpDown:
                        hpUp -= (int)AwakeSkillUtils.GetHealthUpParam(skill, targetParam);
                        break;
                    }
                }
            }
        }
        int legendHpUp = 0;
        // The false argument selects the normal path. CalcAdvMaxHpForLegendBySpPanel passes true
        // for the same helper.
        CalcAdvMaxHpUpByLegendAwake(targetParam, false, out legendHpUp);
        hpUp += legendHpUp;
        return hpUp;
    }

    /// <summary>
    /// Works out a single skill's HP bonus for a target with the party, breed and sub-attribute
    /// rules used for other cards' skills above. Null arguments or any other skill type give 0.
    /// </summary>
    private int CalclateHpUpValueByOtherAwakeSkill(SkillData _skill, UserDeckData _targetParam) {
        if (_skill == null || _targetParam == null) {
            return 0;
        }
        int hpUp = 0;
        // Stored as a float, so the percent formula divides by 100 in floating point before
        // truncating. For example, 1999 at 10 percent gives 199.
        float initHealth = (int)_targetParam.m_initHealth;
        int attributeBit = _skill.MakeAttributeBit();
        int value;
        switch ((SkillData.AwakeType)_skill.type) {
        case SkillData.AwakeType.PartyHealthUp:
            if ((1 << _targetParam.attr & attributeBit) == 0) {
                break;
            }
            value = _skill.param;
            if (_skill.paramType == SkillData.PARAM_PERCENT) {
                value = (int)(initHealth * _skill.param / 100f);
            }
            hpUp += value;
            break;
        case SkillData.AwakeType.BreedHealthUp:
            if (!_skill.CheckBreedContain(_targetParam.breedNum)) {
                break;
            }
            value = _skill.param;
            if (_skill.paramType == SkillData.PARAM_PERCENT) {
                value = (int)(initHealth * _skill.param / 100f);
            }
            hpUp += value;
            break;
        case SkillData.AwakeType.SubAttrHealthUp:
        case SkillData.AwakeType.SubAttrHealthUp2:
        case SkillData.AwakeType.SubAttrHpAtkUp2:
            hpUp += AwakeSkillUtils.GetHealthUpValue(_skill, _targetParam, (int)_targetParam.m_initHealth);
            break;
        }
        return hpUp;
    }

    /// <summary>
    /// Variant of CalcAdvMaxHp whose sources are cards with IsLegendBySpPanel, not cards with
    /// advanced-status flags. The target's own skills are counted only when the target is itself
    /// legend by SP panel, and DamageUpAndHpDown is not counted. Unlike CalcAdvMaxHp, one ratio
    /// change is reported for the target itself, around the whole calculation.
    /// </summary>
    public int CalcAdvMaxHpForLegendBySpPanel(Card targetCard) {
        UserDeckData targetParam = targetCard.param;
        int hpUp = 0;
        float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(targetCard);
        foreach (Card card in m_cards) {
            if (card == targetCard) {
                continue;
            }
            UserDeckData param = card.param;
            if (!card.IsLegendBySpPanel()) {
                continue;
            }
            SkillData[] skills = param.GetAdvancedStatusSkills();
            if (skills == null) {
                continue;
            }
            foreach (SkillData skill in skills) {
                int value;
                switch ((SkillData.AwakeType)skill.type) {
                case SkillData.AwakeType.PartyHealthUp:
                    if ((1 << targetParam.attr & skill.MakeAttributeBit()) == 0) {
                        continue;
                    }
                    value = skill.param;
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                    }
                    break;
                case SkillData.AwakeType.BreedHealthUp:
                    if (!skill.CheckBreedContain(targetParam.breedNum)) {
                        continue;
                    }
                    value = skill.param;
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                    }
                    break;
                case SkillData.AwakeType.SubAttrHealthUp:
                case SkillData.AwakeType.SubAttrHealthUp2:
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    value = AwakeSkillUtils.GetHealthUpValue(skill, targetParam, (int)targetParam.m_initHealth);
                    break;
                default:
                    continue;
                }
                hpUp += value;
                // As in CalcAdvMaxHp, current HP rises only when the giving card's
                // m_isAdvancedStatus field is false, while hpUp always takes the value.
                if (!param.m_isAdvancedStatus) {
                    targetParam.currentHp = (XorInt)((int)targetParam.currentHp + value);
                }
            }
        }
        if (targetCard.IsLegendBySpPanel()) {
            SkillData[] ownSkills = targetParam.GetAdvancedStatusSkills();
            if (ownSkills != null) {
                foreach (SkillData skill in ownSkills) {
                    int value;
                    switch ((SkillData.AwakeType)skill.type) {
                    case SkillData.AwakeType.HealthUp:
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.PartyHealthUp:
                        if ((1 << targetParam.attr & skill.MakeAttributeBit()) == 0) {
                            break;
                        }
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.BreedHealthUp:
                        if (!skill.CheckBreedContain(targetParam.breedNum)) {
                            break;
                        }
                        value = skill.param;
                        if (skill.paramType == SkillData.PARAM_PERCENT) {
                            value = (int)((int)targetParam.m_initHealth * (float)skill.param / 100f);
                        }
                        hpUp += value;
                        break;
                    case SkillData.AwakeType.SubAttrHealthUp:
                    case SkillData.AwakeType.SubAttrHealthUp2:
                    case SkillData.AwakeType.SubAttrHpAtkUp2:
                        hpUp += AwakeSkillUtils.GetHealthUpValue(skill, targetParam, (int)targetParam.m_initHealth);
                        break;
                    }
                }
            }
        }
        // The true argument selects the SP-panel path of the legend-awake calculation.
        int legendHpUp = 0;
        CalcAdvMaxHpUpByLegendAwake(targetParam, true, out legendHpUp);
        hpUp += legendHpUp;
        float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(targetCard);
        targetCard.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        return hpUp;
    }

    /// <summary>
    /// Collects cards for which CheckEnableAdvancedStatus is true. CalcAdvAttackUpAll uses this
    /// list as its set of attack-bonus sources.
    /// </summary>
    public List<Card> MakeActiveAdvCardList() {
        List<Card> result = new List<Card>();
        foreach (Card card in m_cards) {
            if (card.CheckEnableAdvancedStatus()) {
                result.Add(card);
            }
        }
        return result;
    }

    /// <summary>
    /// Adds the bonus to both current and maximum HP of every living card, other than ignoreCard,
    /// whose breed is in targetBreeds. Each affected card's observers receive its ratio before and
    /// after.
    /// </summary>
    public void ApplyAdvBreedHpUp(int[] targetBreeds, int paramType, int baseValue, Card ignoreCard) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card == ignoreCard || card.IsDead()) {
                continue;
            }
            if (!CheckBreedContains(targetBreeds, card.param.breedNum)) {
                continue;
            }
            int value = baseValue;
            // A paramType of 1 means percent of base HP. The integer product is divided as a
            // float, so 2000 at 10 gives 20000 / 100f = 200.
            if (paramType == 1) {
                value = (int)((int)card.param.m_initHealth * baseValue / 100f);
            }
            float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            UserDeckData param = card.param;
            param.currentHp = (XorInt)((int)param.currentHp + value);
            param.health = (XorInt)((int)param.health + value);
            float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        }
    }

    /// <summary>
    /// Same as ApplyAdvBreedHpUp, but cards are selected by the attribute bit mask targetAttr, and
    /// no ratio notification is sent.
    /// </summary>
    public void ApplyAdvPartyHpUp(int targetAttr, int paramType, int baseValue, Card ignoreCard) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card == ignoreCard || card.IsDead()) {
                continue;
            }
            if ((1 << card.param.attr & targetAttr) == 0) {
                continue;
            }
            int value = baseValue;
            if (paramType == 1) {
                value = (int)((int)card.param.m_initHealth * baseValue / 100f);
            }
            UserDeckData param = card.param;
            param.currentHp = (XorInt)((int)param.currentHp + value);
            param.health = (XorInt)((int)param.health + value);
        }
    }

    /// <summary>
    /// Applies to every living card; GetHealthUpValue decides each card's amount from the skill and
    /// that card's data. No ignore card is skipped and no notification is sent.
    /// </summary>
    public void ApplyAdvSubAttrHpUp(SkillData skill) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card.IsDead()) {
                continue;
            }
            int value = AwakeSkillUtils.GetHealthUpValue(skill, card.param, (int)card.param.m_initHealth);
            UserDeckData param = card.param;
            param.currentHp = (XorInt)((int)param.currentHp + value);
            param.health = (XorInt)((int)param.health + value);
        }
    }

    /// <summary>
    /// Reverses ApplyAdvPartyHpUp for living cards of a matching attribute. The amount is worked
    /// out the same way and passed to DecrementHpMax. No card is excluded, even if it was skipped
    /// as ignoreCard when the bonus was applied.
    /// </summary>
    public void DeactivateAdvPartyHpUp(int targetAttr, int paramType, int baseValue) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card.IsDead()) {
                continue;
            }
            if ((1 << card.param.attr & targetAttr) == 0) {
                continue;
            }
            int value = baseValue;
            if (paramType == 1) {
                value = (int)((int)card.param.m_initHealth * baseValue / 100f);
            }
            float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.param.DecrementHpMax(value);
            float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        }
    }

    /// <summary>
    /// Breed-matched reversal of ApplyAdvBreedHpUp; it uses the same amount formula and also
    /// reports each card's ratio change.
    /// </summary>
    public void DeactivateAdvBreedHpUp(int[] targetBreeds, int paramType, int baseValue) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card.IsDead()) {
                continue;
            }
            if (!CheckBreedContains(targetBreeds, card.param.breedNum)) {
                continue;
            }
            int value = baseValue;
            if (paramType == 1) {
                value = (int)((int)card.param.m_initHealth * baseValue / 100f);
            }
            float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.param.DecrementHpMax(value);
            float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        }
    }

    /// <summary>
    /// Reverses ApplyAdvSubAttrHpUp per living card, working out the amount again from the skill
    /// and the card's current data.
    /// </summary>
    public void DeactivateAdvSubAttrHpUp(SkillData skill) {
        List<Card> cards = GetCardListAll();
        foreach (Card card in cards) {
            if (card.IsDead()) {
                continue;
            }
            int value = AwakeSkillUtils.GetHealthUpValue(skill, card.param, (int)card.param.m_initHealth);
            float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.param.DecrementHpMax(value);
            float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(card);
            card.NotifyObserverHPRatioChanged(beforeRatio, afterRatio);
        }
    }

    /// <summary>
    /// Totals the attack bonuses for target from the skills of every card in MakeActiveAdvCardList,
    /// the target included. A flat bonus goes to atkUpValue and a percent bonus to atkUpRate as a
    /// fraction. Only skills with target equal to 1 count. The legend-awake amounts are added at
    /// the end.
    /// </summary>
    public void CalcAdvAttackUpAll(UserDeckData target, out int atkUpValue, out float atkUpRate) {
        atkUpValue = 0;
        atkUpRate = 0f;
        int targetAttr = target.attr;
        int targetBreed = target.breedNum;
        List<Card> activeCards = MakeActiveAdvCardList();
        foreach (Card card in activeCards) {
            SkillData[] skills = card.param.GetAdvancedStatusSkills();
            if (skills == null) {
                continue;
            }
            foreach (SkillData skill in skills) {
                // The first three cases only filter the skill, and the shared code after the
                // switch applies its value. Sub-attribute types apply their own value and
                // continue. The default case skips the skill.
                switch ((SkillData.AwakeType)skill.type) {
                case SkillData.AwakeType.AttackUp:
                    break;
                case SkillData.AwakeType.PartyAttackUp:
                    if ((1 << targetAttr & skill.MakeAttributeBit()) == 0) {
                        continue;
                    }
                    break;
                case SkillData.AwakeType.BreedAttackUp:
                    if (!skill.CheckBreedContain(targetBreed)) {
                        continue;
                    }
                    break;
                case SkillData.AwakeType.SubAttrAttackUp:
                case SkillData.AwakeType.SubAttrAttackUp2:
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    if (skill.target != 1) {
                        continue;
                    }
                    // This parameter is added as a plain percentage, so a value of 20 adds 0.2 to
                    // the rate.
                    float value = AwakeSkillUtils.GetAttackUpParam(skill, target);
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        atkUpRate += value / 100f;
                    } else {
                        atkUpValue += (int)value;
                    }
                    continue;
                default:
                    continue;
                }
                if (skill.target == 1) {
                    if (skill.paramType == SkillData.PARAM_PERCENT) {
                        // Percent params here are multipliers, with 100 as no change; for example,
                        // param 120 adds 0.2 to the rate.
                        atkUpRate += (skill.param - 100) / 100f;
                    } else {
                        atkUpValue += skill.param;
                    }
                }
            }
        }
        int legendAtkUpValue = 0;
        float legendAtkUpRate = 0f;
        CalcAdvAttackUpByLegendAwake(target, out legendAtkUpValue, out legendAtkUpRate);
        atkUpValue += legendAtkUpValue;
        atkUpRate += legendAtkUpRate;
    }
}
