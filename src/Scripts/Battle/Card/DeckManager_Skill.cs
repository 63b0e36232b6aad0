using System;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// DeckManager のスペシャルスキル・サポートスキルによるバフ付与
//-------------------------------------------------------------------
public partial class DeckManager : EL_Singleton<DeckManager>
{
    //!< 属性ビットに含まれる生きているカード.
    private List<Card> GetAliveCardsByAttrBit(int attrBit)
    {
        List<Card> list = new List<Card>();
        foreach (var card in m_cards)
        {
            if ((int)card.param.currentHp <= 0)
            {
                continue;
            }
            if (((1 << card.GetAttr()) & attrBit) == 0)
            {
                continue;
            }
            list.Add(card);
        }
        return list;
    }

    //!< レイドで他のメンバーにスキルの効果を伝える.
    private void SendEffectiveMemberSSIfDefender()
    {
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            EL_Singleton<QuizManager>.GetInstance().SendEffectiveMemberSS();
        }
    }

    #region ヘイスト
    //!< ヘイスト: 指定の属性の味方(使用者以外)のスペシャルスキルを溜める.
    public void SetupSpecialHaste(Card card, int param, int attrBit, bool isIgnoreOwner = true, bool isSendEffectiveMember = true)
    {
        foreach (var target in GetAliveCardsByAttrBit(attrBit))
        {
            if (isIgnoreOwner && target == card)
            {
                continue;
            }
            AddHasteTurn(target, param);
        }
        if (isSendEffectiveMember)
        {
            SendEffectiveMemberSSIfDefender();
        }
    }

    //!< ヘイスト: 単体.
    public void SetupSpecialHaste(Card card, Card target, SkillData spSkill, int param, int attrBit)
    {
        if (target == null || target.IsDead())
        {
            return;
        }
        AddHasteTurn(target, param);
    }

    //!< ヘイスト: 左右.
    public void SetupSpecialHasteLeftRight(Card card, SkillData spSkill, int param, int attrBit)
    {
        foreach (var target in GetCardListLeftRight(card))
        {
            if (target.IsDead())
            {
                continue;
            }
            AddHasteTurn(target, param);
        }
    }

    private void AddHasteTurn(Card target, int param)
    {
        if (target.param.isSkillCharged)
        {
            return;
        }
        target.AddSSTurn(param, true);
        target.SetSpecialSkillEffect();
        target.PlaySSHaste();
    }

    //!< クイック: 指定の属性の味方のスペシャルスキルを溜める.
    public void SetupSpecialQuick(int param, int attrBit)
    {
        foreach (var target in GetAliveCardsByAttrBit(attrBit))
        {
            target.SetupBuff(Card.BuffType.Quick, param, SkillData.PARAM_VALUE, attrBit, 1);
            AddHasteTurn(target, param);
        }
    }

    //!< チャージ&鈍化: 使用者以外のスペシャルスキルを溜める.
    public void SetupSpecialChargeAndDelay(Card card, int ssTurn, int attrBit)
    {
        SetupSpecialHaste(card, ssTurn, attrBit, true);
    }
    #endregion

    #region 攻撃力アップ
    public void SetupSpecialAttackBoost(Card card, int value, int valueType, int attr, int turn)
    {
        if (card == null || (int)card.param.currentHp <= 0 || turn == 0)
        {
            return;
        }
        card.AttackUpEffectOnCardChara();
        card.SetupBuff(Card.BuffType.AttackBoost, value, valueType, attr, turn);
    }

    public void SetupSpecialAttackBoost(int targetAttr, int value, int valueType, int attr, int turn, bool isEndless)
    {
        if (turn == 0 && !isEndless)
        {
            return;
        }
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            card.AttackUpEffectOnCardChara();
            card.SetupBuff(Card.BuffType.AttackBoost, value, valueType, attr, turn, 0, isEndless);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< 攻撃力アップ(被ダメージアップ付き): value2 にガードダウン率.
    public void SetupSpecialAttackBoostWithGuardDown(int targetAttr, int value, int valueType, int attr, int turn, int guardDown)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            card.SetupBuff(Card.BuffType.AttackBoost, value, valueType, attr, turn, guardDown);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< 攻撃力アップ(被ダメージアップ付き)の変身演出.
    public void PartyInvokeEffectGuardDown(int targetAttr)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            card.AttackUpEffectOnCardChara();
        }
    }

    //!< 副属性攻撃力アップ.
    public void SetupSpecialSubAttrAttackBoost(Card card, int targetAttr, int subAttr, int value, int addValue, int valueType, int attr, int turn)
    {
        if (card == null || (int)card.param.currentHp <= 0)
        {
            return;
        }
        int boost = card.HasSubAttr() && ((1 << card.GetSubAttr()) & subAttr) != 0 ? value + addValue : value;
        card.AttackUpEffectOnCardChara();
        card.SetupBuff(Card.BuffType.AttackBoost, boost, valueType, attr, turn);
    }

    public void SetupSpecialSubAttrAttackBoost(int targetAttr, int subAttr, int value, int addValue, int valueType, int attr, int turn)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            SetupSpecialSubAttrAttackBoost(card, targetAttr, subAttr, value, addValue, valueType, attr, turn);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< 種族攻撃力アップ(指定の種族ならさらに上げる).
    public void SetupSpecialBreedAttackBoost(Card card, int targetAttr, int[] breeds, int value, int addValue, int valueType, int attr, int turn)
    {
        if (card == null || (int)card.param.currentHp <= 0)
        {
            return;
        }
        int boost = CheckBreedContains(breeds, card.param.breedNum) ? value + addValue : value;
        card.AttackUpEffectOnCardChara();
        card.SetupBuff(Card.BuffType.AttackBoost, boost, valueType, attr, turn);
    }

    public void SetupSpecialBreedAttackBoost(int targetAttr, int[] breeds, int value, int addValue, int valueType, int attr, int turn)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            SetupSpecialBreedAttackBoost(card, targetAttr, breeds, value, addValue, valueType, attr, turn);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< 敵を倒すと攻撃力アップ(覚醒スキル).
    public void SetupKillEnemyAttackBoost(Card card, int value, int valueType, int attr, int turn, bool skipFirstTurn)
    {
        if (card == null || card.IsDead())
        {
            return;
        }
        card.SetupBuff(Card.BuffType.KillEnemyAttackBoost, value, valueType, attr, turn, 0, false, -1, true, false, 0, -1, false, skipFirstTurn);
    }

    public void SetupKillEnemyAttackBoost(int value, int valueType, int attr, int turn, bool skipFirstTurn)
    {
        foreach (var card in GetAliveCardsByAttrBit(attr))
        {
            SetupKillEnemyAttackBoost(card, value, valueType, attr, turn, skipFirstTurn);
        }
    }
    #endregion

    #region 狂化
    //!< 狂化: 攻撃力アップ・会心・毎ターンHP減少.
    public void SetupSpecialBerserk(Card card, int attackUp, int valueType, int attr, int turn, int critical, int hpReduce)
    {
        if (card == null || (int)card.param.currentHp <= 0 || turn == 0)
        {
            return;
        }
        card.AttackUpEffectOnCardChara();
        card.SetupBuff(Card.BuffType.Berserk, attackUp, valueType, attr, turn, critical, false, -1, true, false, hpReduce);
    }

    public void SetupSpecialBerserk(int targetAttr, int attackUp, int valueType, int attr, int turn, int critical, int hpReduce, bool isSingleAttr = false)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            SetupSpecialBerserk(card, attackUp, valueType, isSingleAttr ? 1 << card.GetAttr() : attr, turn, critical, hpReduce);
        }
        SendEffectiveMemberSSIfDefender();
    }

    public void SetupSpecialBerserkLeftRight(Card card, int targetAttr, int attackUp, int valueType, int attr, int turn, int critical, int hpReduce, bool isSingleAttr)
    {
        foreach (var target in GetCardListLeftRight(card))
        {
            if (((1 << target.GetAttr()) & targetAttr) == 0)
            {
                continue;
            }
            SetupSpecialBerserk(target, attackUp, valueType, isSingleAttr ? 1 << target.GetAttr() : attr, turn, critical, hpReduce);
        }
    }
    #endregion

    #region ガード・回復
    //!< ガード: 指定の属性の攻撃のダメージを減らす.
    public void SetupSpecialGuard(int targetAttr, int value, int valueType, int guardAttr, int turn)
    {
        if (turn == 0)
        {
            return;
        }
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            card.PlayGuardEffect();
            card.SetupBuff(Card.BuffType.Guard, value, valueType, guardAttr, turn);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< スペシャルパネル(ガードアップ)の演出.
    public void SpPanelGuardUpPartyEffect(Card card)
    {
        card.PlayGuardEffect();
    }

    //!< 状態異常無効.
    public void SetupStatusGuard(int targetAttr, int turn, int statusBitFlag)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            card.SetupBuff(Card.BuffType.StatusGuard, statusBitFlag, SkillData.PARAM_VALUE, targetAttr, turn);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< リジェネ: 毎ターン回復.
    public void SetupSpecialRegeneration(Card card, int value, int valueType, int turn)
    {
        if (card == null || (int)card.param.currentHp <= 0 || turn == 0)
        {
            return;
        }
        card.RegenerationEffectOnCardChara();
        card.SetupBuff(Card.BuffType.Regeneration, value, valueType, 1 << card.GetAttr(), turn);
    }

    public void SetupSpecialRegeneration(int targetAttr, int value, int valueType, int turn)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            SetupSpecialRegeneration(card, value, valueType, turn);
        }
        SendEffectiveMemberSSIfDefender();
    }

    //!< 状態異常回復: 指定の状態異常のバフを消す.
    public void SetupSpecialRecoverStatus(int statusBitFlag)
    {
        SetupSpecialRecoverStatusDependAttr((int)Attr.ALL, statusBitFlag);
    }

    public void SetupSpecialRecoverStatusDependAttr(int targetAttr, int statusBitFlag, Card target = null)
    {
        foreach (var card in GetAliveCardsByAttrBit(targetAttr))
        {
            if (target != null && card != target)
            {
                continue;
            }
            foreach (Card.BuffType type in Enum.GetValues(typeof(Card.BuffType)))
            {
                if ((int)type < 32 && (statusBitFlag & (1 << (int)type)) != 0)
                {
                    card.DestroyBuff(type);
                }
            }
        }
    }

    //!< SPサポート: スキルの効果を味方に分ける.
    public void SetupSpSupport(Card card, bool isResume)
    {
        Card.Buff parent = card.GetBuff(Card.BuffType.SpSupport);
        if (parent == null)
        {
            return;
        }
        foreach (var target in m_cards)
        {
            if (target == card || target.IsDead())
            {
                continue;
            }
            target.SetupBuff(Card.BuffType.SpSupport, parent.value, parent.valueType, parent.attr, parent.turn, parent.value2, parent.isEndless, -1, true, isResume, 0, card.param.id, true);
        }
    }
    #endregion

    #region 覚醒スキルの回復
    //!< 上位覚醒の戦闘後回復の値.
    public void CalculateRecoverAdvancedAwakeSkill(SkillData skillData, out int attr, out int value, out int rate, out int percentage)
    {
        attr = skillData.MakeAttributeBit();
        value = 0;
        rate = 0;
        percentage = 0;
        if (skillData.paramType == SkillData.PARAM_PERCENT)
        {
            percentage = skillData.param;
            rate = skillData.param;
        }
        else
        {
            value = skillData.param;
        }
    }

    //!< 被ダメージ時のダメージアップ(パッシブ)の合計.
    public void GetAllPassiveDamageUpRate(UserDeckData target, out float damageUpRate)
    {
        damageUpRate = 0f;
        foreach (var card in m_cards)
        {
            if (card.IsDead() || !card.param.IsBasisAdSSActiveFlag)
            {
                continue;
            }
            foreach (var skill in card.SearchAwakeSkillAll(SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck))
            {
                damageUpRate += skill.param2;
            }
        }
    }
    #endregion
}
