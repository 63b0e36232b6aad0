/*
 * Pairs a buff's target category with its raw integer type so that buffs of different kinds can be
 * stored together and later ordered. The int type is read as an Enemy, Card or FieldBuff buff enum
 * depending on buffTarget. CompareBuffTargetAndBuffType turns each wrapper into a priority through
 * CalcSortPoint and the private BuffOrder table. IsNeedProc lets a caller skip a buff whose effect
 * cannot apply right now.
 */
using System;
using UnityEngine;

// バフ情報のラッパー(BuffManagerに格納した時にゴニョゴニョ処理されるので型保持用)
public class BuffWrapper
{
    // バフレイヤーごとのオーダー
    private enum BuffOrder
    {
        /// <summary>
        /// Also the score CalcSortPoint returns for a null wrapper or any unmapped target and type.
        /// </summary>
        None = 0,         // 未定義
        /// <summary>
        /// Card-side priorities sit in the 100s.
        /// </summary>
        CardDeathSend = 100,    // 復讐
        CardGuard = 101,    // 防壁
        CardPartyATFiled = 102,     // チーム攻撃
        CardAbsoluteGuard = 103,    // 絶対防御
        CardBurstAttack = 104,  // バーストアタック
        CardMoraleEnhance = 105,    // 士気向上
        CardPoison = 106,   // 毒
        CardBerserk = 107,  // 狂戦
        CardFLDAttack = 108,    // FLD
        CardSpSupport = 109,    // SPサポート
        CardRegeneration = 110, // 再生
        CardWeakenAttribute = 111,  // 弱体属性

        /// <summary>
        /// Enemy-side priorities start at 1000, so any mapped enemy buff outranks every card buff
        /// in the descending sort.
        /// </summary>
        Escape = 1000,      // 逃走
        EnemyDeathWarrant = 1001,   // 即死
        EnemyAttrWeaken = 1002, // 属性攻撃弱体
        EnemyPoison = 1003, // 継続ダメージ
        EnemyTimeBom = 1004,    // 時限爆弾
        /// <summary>
        /// Reached only through a wrapper whose target is FLD, not Enemy; the same holds for
        /// CardFLDAttack and CardBurstAttack.
        /// </summary>
        EnemyFLDAttack = 1005,  // FLD
        EnemyGuard = 1006,  // ガード
        EnemyDamageBlock = 1007,    // ダメージ阻害
        EnemyAbsoluteDefense = 1008,    // 絶対防御
        EnemyAttrAbsorption = 1009, // 属性吸収
        EnemyAccumulateDamageBlock = 1010,  // 阻害累積ダメージ
        EnemyAbsoluteLayerBlock = 1011, // 攻撃無効のオーラ
        EnemyProvocation = 1012,    // 挑発
        EnemyAttrIncreaseGuard = 1013,  // 属性軽減ガード
    }

    // やり玉
    public enum BuffTarget
    {
        None = 0,   // 未定義
        Card,       // カード
        Enemy,      // 敵
        FLD,        // FLD
        Max,
    }

    // やり玉
    public BuffTarget buffTarget;
    // タイプ
    public int type;

    // コンストラクタ.
    public BuffWrapper()
    {

    }

    // 実行すべきかどうか.
    public bool IsNeedProc()
    {
        // Starts as true, and only a card DeathSend buff can turn it false.
        bool result = true;
        if (buffTarget == BuffTarget.Enemy)
        {
            // No enemy buff type changes the result here, so enemy buffs always report true.
            Enemy.BuffType tempType = (Enemy.BuffType)type;
        }
        else if (buffTarget == BuffTarget.Card)
        {
            Card.BuffType tempType = (Card.BuffType)type;
            // Needs an EnemyManager instance whose enemy is not dead; with no valid manager the
            // buff is also skipped.
            if (tempType == Card.BuffType.DeathSend)
            {
                // 敵が死亡している場合は復讐発動しません
                result = EnemyManager.IsValid()
                    && EnemyManager.GetInstance().IsDead() == false;
            }
        }
        return result;
    }

    /// <summary>
    /// Shaped as a Comparison&lt;BuffWrapper&gt;, so it can be passed to List.Sort.
    /// </summary>
    public static int CompareBuffTargetAndBuffType(BuffWrapper a, BuffWrapper b)
    {
        if (a == null && b == null) { return 0; }
        // A null wrapper sorts before any non-null one.
        if (a == null) { return -1; }
        if (b == null) { return 1; }

        int ap = 0;
        int bp = 0;

        ap = CalcSortPoint(a);
        bp = CalcSortPoint(b);

        // The operands are reversed so that higher points come first. For example, Escape (1000)
        // against CardGuard (101) gives 101.CompareTo(1000) = -1, placing Escape ahead.
        return bp.CompareTo(ap);
    }

    /// <summary>
    /// ソートポイント計算
    /// </summary>
    private static int CalcSortPoint(BuffWrapper buffWrapper)
    {
        // Stays 0 for a type missing from the switches and for the None or Max targets, so those
        // wrappers sort after every mapped buff.
        int sortPoint = 0;
        if (buffWrapper == null)
        {
            return sortPoint;
        }
        if (buffWrapper.buffTarget == BuffTarget.Enemy)
        {
            switch ((Enemy.BuffType)buffWrapper.type)
            {
                case Enemy.BuffType.DeathWarrant: sortPoint = (int)BuffOrder.EnemyDeathWarrant; break;
                case Enemy.BuffType.Poison: sortPoint = (int)BuffOrder.EnemyPoison; break;
                case Enemy.BuffType.TimeBom: sortPoint = (int)BuffOrder.EnemyTimeBom; break;
                case Enemy.BuffType.Guard: sortPoint = (int)BuffOrder.EnemyGuard; break;
                case Enemy.BuffType.DamageBlock: sortPoint = (int)BuffOrder.EnemyDamageBlock; break;
                case Enemy.BuffType.AbsoluteDefense: sortPoint = (int)BuffOrder.EnemyAbsoluteDefense; break;
                case Enemy.BuffType.AttrAbsorption: sortPoint = (int)BuffOrder.EnemyAttrAbsorption; break;
                case Enemy.BuffType.AccumulateDamageBlock: sortPoint = (int)BuffOrder.EnemyAccumulateDamageBlock; break;
                case Enemy.BuffType.AbsoluteLayerBlock: sortPoint = (int)BuffOrder.EnemyAbsoluteLayerBlock; break;
                case Enemy.BuffType.Provocation: sortPoint = (int)BuffOrder.EnemyProvocation; break;
                case Enemy.BuffType.Escape: sortPoint = (int)BuffOrder.Escape; break;
                case Enemy.BuffType.AttrIncreaseGuard: sortPoint = (int)BuffOrder.EnemyAttrIncreaseGuard; break;
            }
        }
        else if (buffWrapper.buffTarget == BuffTarget.Card)
        {
            switch ((Card.BuffType)buffWrapper.type)
            {
                case Card.BuffType.DeathSend: sortPoint = (int)BuffOrder.CardDeathSend; break;
                case Card.BuffType.Poison: sortPoint = (int)BuffOrder.CardPoison; break;
                case Card.BuffType.Regeneration: sortPoint = (int)BuffOrder.CardRegeneration; break;
                case Card.BuffType.Berserk: sortPoint = (int)BuffOrder.CardBerserk; break;
                case Card.BuffType.MoraleEnhance: sortPoint = (int)BuffOrder.CardMoraleEnhance; break;
                case Card.BuffType.SpSupport: sortPoint = (int)BuffOrder.CardSpSupport; break;
                case Card.BuffType.Guard: sortPoint = (int)BuffOrder.CardGuard; break;
                case Card.BuffType.PartyATFiled: sortPoint = (int)BuffOrder.CardPartyATFiled; break;
                case Card.BuffType.AbsoluteGuard: sortPoint = (int)BuffOrder.CardAbsoluteGuard; break;
                case Card.BuffType.WeakenAttribute: sortPoint = (int)BuffOrder.CardWeakenAttribute; break;
            }
        }
        else if (buffWrapper.buffTarget == BuffTarget.FLD)
        {
            // Field buffs borrow the enemy and card priorities rather than having their own range.
            switch ((FieldBuff.BuffType)buffWrapper.type)
            {
                case FieldBuff.BuffType.FLDAttackOnEnemy: sortPoint = (int)BuffOrder.EnemyFLDAttack; break;
                case FieldBuff.BuffType.FLDAttackOnDeck: sortPoint = (int)BuffOrder.CardFLDAttack; break;
                case FieldBuff.BuffType.BurstAttack: sortPoint = (int)BuffOrder.CardBurstAttack; break;
            }
        }

        return sortPoint;
    }
}
