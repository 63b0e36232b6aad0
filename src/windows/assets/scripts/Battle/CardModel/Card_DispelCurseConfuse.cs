/*
 * Decides whether death-warrant and time-bomb skills land on the card's manually chosen enemy, and
 * removes or curses the card's own buffs selected by bit flags. It also runs confused attacks: it
 * rolls whether confusion fires, picks a random enemy or ally target, computes damage and launches
 * the attack effects. A dispel plays its effect and sound at once and removes buffs after a
 * coroutine delay; the curse and hatred paths share GetCurseList and the guard check, and PowerUp
 * is removed by rebuilding health. The confusion members share m_isConfuseInvoked and the two
 * target properties, and SetupConfuseTarget does nothing until SetConfuseInvoke(true) has run.
 * Animation event strings split on '|' drive camera shake, sounds and background colour tweens,
 * alongside fade overlays, card voices and max-health recomputation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Card : Character
{
    #region 混乱時に使用するメンバー変数
    /// <summary>
    /// 混乱時に攻撃対象となるエネミー
    /// </summary>
    public Enemy TargetEnemyByConfuse { get; set; }

    /// <summary>
    /// 混乱時に攻撃対象となるカード
    /// </summary>
    public Card TargetCardByConfuse { get; set; }
    #endregion


    /// <summary>
    /// 「アンクリエイトワート」が決まるかどうか
    /// </summary>
    /// <param name="skillData"></param>
    /// <returns></returns>
    public bool IsValidDeathWarrantTargetingEnemy(SkillData skillData)
    {
        // manualTarget is read by every check below, so without a manually selected enemy the
        // skill is reported as failing.
        if (!HasManualTarget())
        {
            return false;
        }

        // スキルの属性と対象の属性が一致している場合のみ有効
        int attributeBit = skillData.MakeAttributeBit();
        // A target attr of -1 accepts any skill; otherwise the target's attribute bit must be set
        // in the skill mask. Example: target attr 2 and mask 5 gives 5 & (1 << 2) = 4, so the
        // check passes; mask 3 gives 0 and the skill fails.
        if ((manualTarget.param.attr != -1) && ((attributeBit & (1 << manualTarget.param.attr)) == 0))
        {
            return false;
        }

        // featureTypeが1以上の敵キャラには効果が無い
        if (1 <= manualTarget.param.featureType)
        {
            // Any featureType of 1 or more rejects the skill, whatever the attributes.
            return false;
        }

        // 「アンクリエイトワート」状態の敵キャラには効果が無い
        if (manualTarget.GetBuff(Enemy.BuffType.DeathWarrant) != null)
        {
            // An enemy that already holds a DeathWarrant buff is rejected, so this check keeps the
            // buff from being applied twice.
            return false;
        }

        // Reached only when a manual target exists, the attributes match, featureType is below 1
        // and no DeathWarrant buff is present.
        return true;
    }

    /// <summary>
    /// 「時間爆弾」が決まるかどうか
    /// </summary>
    /// <param name="skillData"></param>
    /// <returns></returns>
    public bool IsValidTimeBomTargetingEnemy(SkillData skillData)
    {
        // The time bomb uses only the manual-target and attribute checks, so an enemy that already
        // carries one is not rejected here.
        if (!HasManualTarget())
        {
            return false;
        }

        // スキルの属性と対象の属性が一致している場合のみ有効
        int attributeBit = skillData.MakeAttributeBit();
        // Same attribute rule as the death warrant: attr -1 matches any skill mask, and otherwise
        // the bit at the target's attr must be set.
        if ((manualTarget.param.attr != -1) && ((attributeBit & (1 << manualTarget.param.attr)) == 0))
        {
            return false;
        }

        // There is no featureType check here, so enemies that the death warrant rejects can still
        // pass.
        return true;
    }

    /// <summary>
    /// 敵への打ち消し攻撃時の演出
    /// </summary>
    /// <param name="dispelStatusBitFlag"></param>
    public void OnAttackDispel(int dispelStatusBitFlag)
    {
        // A new effect instance is created on every call and parented to this card, so it moves
        // with the card until it is destroyed.
        GameObject dispelEffect = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_dispell")) as GameObject;
        dispelEffect.transform.parent = this.transform;
        // The local z offset is applied after parenting, so it is measured from this card's
        // transform.
        dispelEffect.transform.localPosition = new Vector3(0, 0, TARGET_BUFF_POS_Z); //敵キャラ表示用のカメラより手前側に表示する

        // 効果音
        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F))
        {
            // The sound is skipped while the same SE is still playing, so dispels in quick
            // succession do not stack copies of it.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
        }

        // The effect lives for 4 seconds. The second sound at 1.3 s and the buff removal at 1.6 s,
        // both started below, fall inside that window.
        UnityEngine.Object.Destroy(dispelEffect, 4.0f);

        // 効果音は途中で鳴らす
        StartCoroutine(DispelEffectSecondSound(1.3f));

        // 即座に実施するのではなく、タイミングをずらして消す
        StartCoroutine(DelaySetDispel(1.6f, dispelStatusBitFlag));
    }

    /// <summary>
    /// 打ち消し可能なバフがあるかどうか
    /// </summary>
    /// <param name="dispelStatusBitFlag"></param>
    /// <returns></returns>
    public override bool checkDispel(int dispelStatusBitFlag)
    {
        // 打ち消し可能なバフがあるか確認
        List<Card.BuffType> dispelList = GetDispelList(dispelStatusBitFlag);
        // Only checks. It is true when at least one buff type is both present on the card and
        // selected by the flag, and nothing is removed.
        if (dispelList.Count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 打ち消しエフェクトの効果音を鳴らす。つけすぎると「むちゃんこ」感がでる
    /// </summary>
    private IEnumerator DispelEffectSecondSound(float delayTime)
    {
        // WaitForSeconds runs on scaled time, so a paused or slowed time scale also delays the
        // sound.
        yield return new WaitForSeconds(delayTime);

        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Evolution))
        {
            // Skipped when the Evolution SE is already playing, so overlapping dispels produce one
            // sound rather than several.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Evolution, 6);
        }
    }

    /// <summary>
    /// 効果を遅延して打ち消す
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelaySetDispel(float delayTime, int dispelStatusBitFlag)
    {
        // The coroutine belongs to this card, so if the card's object is destroyed or deactivated
        // before the delay ends, SetDispel never runs.
        yield return new WaitForSeconds(delayTime);

        // The return value of SetDispel is discarded on this delayed path.
        SetDispel(dispelStatusBitFlag);
    }

    /// <summary>
    /// 打ち消し状態異常を打ち消す
    /// </summary>
    /// <returns>実行の有無</returns>
    public bool SetDispel(int dispelStatusBitFlag)
    {
        // Becomes true only once at least one buff instance has actually been destroyed.
        bool hasBeenDone = false;

        // 打ち消し可能なバフがあるか確認
        List<Card.BuffType> dispelList = GetDispelList(dispelStatusBitFlag);
        // Nothing selected: returns false without touching any buffs.
        if (dispelList.Count <= 0)
        {
            return hasBeenDone;
        }

        // 打ち消し処理
        foreach (var buffType in dispelList)
        {
            // A buff type can hold several instances; all of them are destroyed, and types with a
            // null or empty list are skipped.
            List<Card.Buff> buffList = GetBuffs(buffType);
            if (buffList == null || buffList.Count <= 0)
            {
                continue;
            }

            foreach (var buff in buffList)
            {
                // Instances are destroyed one by one through DestroyBuffDirect, rather than by
                // type as the curse path does.
                DestroyBuffDirect(buff, true, false);
                hasBeenDone = true;
            }
        }

        return hasBeenDone;
    }

    /// <summary>
    /// 打ち消し状態異常のリストを取得する
    /// </summary>
    /// <param name="dispelStatusBitFlag"></param>
    /// <returns></returns>
    private List<Card.BuffType> GetDispelList(int dispelStatusBitFlag)
    {
        // A type is added only when the card holds it and its flag bit is set. Example: flag 9 (1
        // + 8) with Guard and Regeneration active yields only Guard, because bit 16 is clear. Bits
        // 512, 4096, 8192 and 262144 are not tested here, so those flag values select nothing.
        List<Card.BuffType> targetList = new List<BuffType>();

        if ((GetBuff(Card.BuffType.Guard) != null) && ((dispelStatusBitFlag & 1) != 0))
        {
            targetList.Add(Card.BuffType.Guard);
        }
        if ((GetBuff(Card.BuffType.Provoking) != null) && ((dispelStatusBitFlag & 2) != 0))
        {
            targetList.Add(Card.BuffType.Provoking);
        }
        if ((GetBuff(Card.BuffType.PartyATFiled) != null) && ((dispelStatusBitFlag & 4) != 0))
        {
            targetList.Add(Card.BuffType.PartyATFiled);
        }
        if ((GetBuff(Card.BuffType.AttackBoost) != null) && ((dispelStatusBitFlag & 8) != 0))
        {
            targetList.Add(Card.BuffType.AttackBoost);
        }
        if ((GetBuff(Card.BuffType.Regeneration) != null) && ((dispelStatusBitFlag & 16) != 0))
        {
            targetList.Add(Card.BuffType.Regeneration);
        }
        if ((GetBuff(Card.BuffType.Reraise) != null) && ((dispelStatusBitFlag & 32) != 0))
        {
            targetList.Add(Card.BuffType.Reraise);
        }
        if ((GetBuff(Card.BuffType.AttackReflection) != null) && ((dispelStatusBitFlag & 64) != 0))
        {
            targetList.Add(Card.BuffType.AttackReflection);
        }
        if ((GetBuff(Card.BuffType.SkillReflection) != null) && ((dispelStatusBitFlag & 128) != 0))
        {
            targetList.Add(Card.BuffType.SkillReflection);
        }
        if ((GetBuff(Card.BuffType.PowerUp) != null) && ((dispelStatusBitFlag & 256) != 0))
        {
            targetList.Add(Card.BuffType.PowerUp);
        }
        // Bit 512 is skipped between PowerUp and AwakeDamageBlock; StatusGuard, which the curse
        // list maps to 512, cannot be dispelled.
        if ((GetBuff(Card.BuffType.AwakeDamageBlock) != null) && ((dispelStatusBitFlag & 1024) != 0))
        {
            targetList.Add(Card.BuffType.AwakeDamageBlock);
        }
        if ((GetBuff(Card.BuffType.Berserk) != null) && ((dispelStatusBitFlag & 2048) != 0))
        {
            targetList.Add(Card.BuffType.Berserk);
        }
        // Bits 4096 and 8192 are not tested in either list.
        if ((GetBuff(Card.BuffType.AwakeDamageBlockSuper) != null) && ((dispelStatusBitFlag & 16384) != 0))
        {
            targetList.Add(Card.BuffType.AwakeDamageBlockSuper);
        }
        if ((GetBuff(Card.BuffType.GambleCritical) != null) && ((dispelStatusBitFlag & 32768) != 0))
        {
            targetList.Add(Card.BuffType.GambleCritical);
        }
        if ((GetBuff(Card.BuffType.SkillStock) != null) && ((dispelStatusBitFlag & 65536) != 0))
        {
            targetList.Add(Card.BuffType.SkillStock);
        }
        if ((GetBuff(Card.BuffType.Evasion) != null) && ((dispelStatusBitFlag & 131072) != 0))
        {
            targetList.Add(Card.BuffType.Evasion);
        }
        // Bit 262144 is not tested here; in the curse list it selects MultipleQuiz.
        if ((GetBuff(Card.BuffType.MoraleEnhance) != null) && ((dispelStatusBitFlag & 524288) != 0))
        {
            targetList.Add(Card.BuffType.MoraleEnhance);
        }
        if ((GetBuff(Card.BuffType.ASDamageEnhance) != null) && ((dispelStatusBitFlag & 1048576) != 0))
        {
            targetList.Add(Card.BuffType.ASDamageEnhance);
        }
        if ((GetBuff(Card.BuffType.CountStop) != null) && ((dispelStatusBitFlag & 2097152) != 0))
        {
            targetList.Add(Card.BuffType.CountStop);
        }
        if ((GetBuff(Card.BuffType.AwakeCriticalUp) != null) && ((dispelStatusBitFlag & 4194304) != 0))
        {
            targetList.Add(Card.BuffType.AwakeCriticalUp);
        }
        if ((GetBuff(Card.BuffType.KillEnemyAttackBoost) != null) && ((dispelStatusBitFlag & 8388608) != 0))
        {
            targetList.Add(Card.BuffType.KillEnemyAttackBoost);
        }
        // The list follows the fixed order of the checks above, and SetDispel removes buffs in
        // that order.
        return targetList;
    }

    /// <summary>
    /// 呪い可能なバフをリストで取得する
    /// </summary>
    /// <param name="curseStatusBitFlag"></param>
    /// <returns></returns>
    private List<Card.BuffType> GetCurseList(int curseStatusBitFlag)
    {
        // Same pattern as GetDispelList, plus StatusGuard at 512 and MultipleQuiz at 262144.
        // Passing int.MaxValue sets bits 0 to 30, so every buff type present on the card that this
        // list covers is selected, as GetHatredTargets does.
        List<Card.BuffType> targetList = new List<BuffType>();

        if ((GetBuff(Card.BuffType.Guard) != null) && ((curseStatusBitFlag & 1) != 0))
        {
            targetList.Add(Card.BuffType.Guard);
        }
        if ((GetBuff(Card.BuffType.Provoking) != null) && ((curseStatusBitFlag & 2) != 0))
        {
            targetList.Add(Card.BuffType.Provoking);
        }
        if ((GetBuff(Card.BuffType.PartyATFiled) != null) && ((curseStatusBitFlag & 4) != 0))
        {
            targetList.Add(Card.BuffType.PartyATFiled);
        }
        if ((GetBuff(Card.BuffType.AttackBoost) != null) && ((curseStatusBitFlag & 8) != 0))
        {
            targetList.Add(Card.BuffType.AttackBoost);
        }
        if ((GetBuff(Card.BuffType.Regeneration) != null) && ((curseStatusBitFlag & 16) != 0))
        {
            targetList.Add(Card.BuffType.Regeneration);
        }
        if ((GetBuff(Card.BuffType.Reraise) != null) && ((curseStatusBitFlag & 32) != 0))
        {
            targetList.Add(Card.BuffType.Reraise);
        }
        if ((GetBuff(Card.BuffType.AttackReflection) != null) && ((curseStatusBitFlag & 64) != 0))
        {
            targetList.Add(Card.BuffType.AttackReflection);
        }
        if ((GetBuff(Card.BuffType.SkillReflection) != null) && ((curseStatusBitFlag & 128) != 0))
        {
            targetList.Add(Card.BuffType.SkillReflection);
        }
        if ((GetBuff(Card.BuffType.PowerUp) != null) && ((curseStatusBitFlag & 256) != 0))
        {
            targetList.Add(Card.BuffType.PowerUp);
        }
        if ((GetBuff(Card.BuffType.StatusGuard) != null) && ((curseStatusBitFlag & 512) != 0))
        {
            targetList.Add(Card.BuffType.StatusGuard);
        }

        if ((GetBuff(Card.BuffType.AwakeDamageBlock) != null) && ((curseStatusBitFlag & 1024) != 0))
        {
            targetList.Add(Card.BuffType.AwakeDamageBlock);
        }
        if ((GetBuff(Card.BuffType.Berserk) != null) && ((curseStatusBitFlag & 2048) != 0))
        {
            targetList.Add(Card.BuffType.Berserk);
        }
        if ((GetBuff(Card.BuffType.AbsoluteGuard) != null) && ((curseStatusBitFlag & 2048) != 0))
        {
            targetList.Add(Card.BuffType.AbsoluteGuard);
        }
        if ((GetBuff(Card.BuffType.AwakeDamageBlockSuper) != null) && ((curseStatusBitFlag & 16384) != 0))
        {
            targetList.Add(Card.BuffType.AwakeDamageBlockSuper);
        }
        if ((GetBuff(Card.BuffType.GambleCritical) != null) && ((curseStatusBitFlag & 32768) != 0))
        {
            targetList.Add(Card.BuffType.GambleCritical);
        }
        if ((GetBuff(Card.BuffType.SkillStock) != null) && ((curseStatusBitFlag & 65536) != 0))
        {
            targetList.Add(Card.BuffType.SkillStock);
        }
        if ((GetBuff(Card.BuffType.Evasion) != null) && ((curseStatusBitFlag & 131072) != 0))
        {
            targetList.Add(Card.BuffType.Evasion);
        }
        if ((GetBuff(Card.BuffType.MultipleQuiz) != null) && ((curseStatusBitFlag & 262144) != 0))
        {
            targetList.Add(Card.BuffType.MultipleQuiz);
        }
        if ((GetBuff(Card.BuffType.MoraleEnhance) != null) && ((curseStatusBitFlag & 524288) != 0))
        {
            targetList.Add(Card.BuffType.MoraleEnhance);
        }
        if ((GetBuff(Card.BuffType.ASDamageEnhance) != null) && ((curseStatusBitFlag & 1048576) != 0))
        {
            targetList.Add(Card.BuffType.ASDamageEnhance);
        }
        if ((GetBuff(Card.BuffType.CountStop) != null) && ((curseStatusBitFlag & 2097152) != 0))
        {
            targetList.Add(Card.BuffType.CountStop);
        }
        if ((GetBuff(Card.BuffType.AwakeCriticalUp) != null) && ((curseStatusBitFlag & 4194304) != 0))
        {
            targetList.Add(Card.BuffType.AwakeCriticalUp);
        }
        if ((GetBuff(Card.BuffType.KillEnemyAttackBoost) != null) && ((curseStatusBitFlag & 8388608) != 0))
        {
            targetList.Add(Card.BuffType.KillEnemyAttackBoost);
        }
        return targetList;
    }

    /// <summary>
    /// 呪い可能なバフがあるか確認する
    /// </summary>
    /// <param name="curseStatusBitFlag"></param>
    public bool HasCursableBuff(int curseStatusBitFlag)
    {
        // The guard exclusion is not applied here, so this can be true even when DoCurseBuff later
        // removes nothing because every candidate is guarded.
        List<Card.BuffType> curseTypeList = GetCurseList(curseStatusBitFlag);
        if (curseTypeList.Count == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 呪い処理
    /// </summary>
    /// <param name="curseStatusBitFlag"></param>
    public void DoCurseBuff(int curseStatusBitFlag)
    {
        // 呪い可能なバフのリストを取得 
        List<Card.BuffType> curseTypeList = GetCurseList(curseStatusBitFlag);
        // Nothing cursable: returns early without setting IsNeedBuffBreakEffectByCurse.
        if (curseTypeList.Count <= 0)
        {
            return;
        }

        //ガードに関連するバフがあれば呪い対象リストから除外する
        RemoveGuardBuffFromCurseBuffList(ref curseTypeList);
        //ガード処理によってバフが解除されずに残っている可能性があるので処理を抜ける
        if (curseTypeList.Count <= 0)
        {
            // IsNeedBuffBreakEffectByCurse also stays unchanged on this return, so a fully guarded
            // curse shows no break effect.
            return;
        }

        //処理中に変更が起こる可能性があるので先に追加バフ持ちの全滅処理をここで行う
        DestroySpSupportBuffByCurse(curseTypeList);

        //残りを削除していく
        foreach (var buffType in curseTypeList)
        {
            // PowerUp is removed through its own path. The buff and its effect are cleared, max
            // health is rebuilt from the base value plus the remaining bonuses, then AdjustHp
            // clamps it and the gauge is redrawn. ResetCardHealth must run before AdjustHp because
            // it does no clamping itself.
            if (buffType == Card.BuffType.PowerUp)
            {
                DestroyPowerUpBuff();
                ClearPowerUpBuffEffect();
                ResetCardHealth();
                param.AdjustHp();
                this.UpdateHpGage();
            }
            else
            {
                // All other types are removed by type through DestroyBuff.
                DestroyBuff(buffType, true);
            }
        }

        //呪い済バフフラグを立てる
        IsNeedBuffBreakEffectByCurse = true;
    }


    /// <summary>
    /// Walks buffs from the end and returns at most destroyBuffCount cursable buffs. For an
    /// sp-support buff, an earlier buff of the same type causes a skip, so only the earliest of
    /// that type is picked. Example: [A(sp), B, A(sp)] with count 2 skips index 2, takes B, then A.
    /// A count of 0 still returns one buff, because the count check runs after adding.
    /// </summary>
    public List<Card.Buff> GetHatredTargets(int destroyBuffCount)
    {
        List<Card.BuffType> curseTypeList = GetCurseList(int.MaxValue);
        List<Card.Buff> hatredTargets = new List<Card.Buff>();

        for (int i = buffs.Count - 1; i >= 0; --i)
        {
            Card.Buff buff = buffs[i];
            // Only types selected by GetCurseList qualify; guarded types are not filtered out here
            // and are left to DoHatredBuff.
            if (!curseTypeList.Contains(buff.type))
            {
                continue;
            }

            if (buff.IsSpSupportBuff())
            {
                bool fEnable = true;
                for (int j = i - 1; j >= 0; --j)
                {
                    Card.Buff b = buffs[j];
                    if (b.type == buff.type)
                    {
                        fEnable = false;
                        break;
                    }
                }
                if (!fEnable)
                {
                    continue;
                }
                hatredTargets.Add(buff);
            }
            else
            {
                hatredTargets.Add(buff);
            }
            // The count drops only when a buff was actually added, so skipped entries do not use
            // it up.
            destroyBuffCount -= 1;
            if (destroyBuffCount <= 0)
            {
                break;
            }
        }
        return hatredTargets;
    }

    public void DoHatredBuff(Card.Buff buff)
    {
        // A guarded type is never destroyed. For a PowerUp under the HP-or-ATK-only guard, this
        // path passes false to SetPowerUpStatusByGuardBuffFromCurse, while the curse path passes
        // true.
        if (IsEnableGuardBuffFromCurse(buff.type))
        {
            //ガードの場合の処理
            if (buff.type == Card.BuffType.PowerUp && IsGuardPowerUpBuffOnlyHPorATK())
            {// パワーアップ
                SetPowerUpStatusByGuardBuffFromCurse(false);
            }
            return;
        }

        // One selected sp-support buff stands for its whole type, so every sp-support instance of
        // that type is destroyed. Walking from the end keeps the unvisited indices valid if
        // destroying shrinks the list.
        if (buff.IsSpSupportBuff())
        {
            List<Card.Buff> bs = GetBuffs(buff.type);
            if (bs == null)
            {
                // No buffs of this type remain, for example after an earlier call in the same
                // hatred pass.
                return;
            }
            //リストの最後から処理する
            for (int i = bs.Count - 1; i >= 0; --i)
            {
                Card.Buff b = bs[i];
                if (b.IsSpSupportBuff())
                {
                    DestroyBuffDirect(b, true, false);
                }
            }
        }
        else if (buff.type == Card.BuffType.PowerUp)
        {
            // Unlike the curse path, this also calls ResetPowerUpBuffEffect before AdjustHp clamps
            // the rebuilt health.
            DestroyPowerUpBuff();
            ClearPowerUpBuffEffect();
            ResetCardHealth();
            ResetPowerUpBuffEffect();
            param.AdjustHp();
            this.UpdateHpGage();
        }
        else
        {
            // Only this instance is removed; other buffs of the same type stay.
            DestroyBuffDirect(buff, true, false);
        }
    }

    /// <summary>
    /// The sp-support face loop effect is removed only once no sp-support buff remains, so this is
    /// called after the DoHatredBuff calls have finished.
    /// </summary>
    public void EndedHatredBuff()
    {
        bool isEnable = false;
        for (int i = 0; i < buffs.Count; i++)
        {
            Card.Buff buff = buffs[i];
            if (buff.IsSpSupportBuff())
            {
                isEnable = true;
                break;
            }
        }
        if (!isEnable)
        {
            RemoveEffectSpSupportFaceLoop();
        }
    }

    /// <summary>
    /// Set to true by DoCurseBuff after removal; nothing in this code clears it.
    /// </summary>
    public bool IsNeedBuffBreakEffectByCurse { get; set; }

    /// <summary>
    /// 呪いによるHPの変化量を取得する
    /// </summary>
    /// <returns></returns>
    public int GetCurseHpParam()
    {
        // Starts at 0, so a card without a Curse buff gets no HP change.
        int value = 0;

        Card.Buff buff = GetBuff(Card.BuffType.Curse);
        if (buff != null)
        {
            // Only the single buff returned by GetBuff is read; its value field holds the HP
            // change.
            value += buff.value;
        }

        return value;
    }

    /// <summary>
    /// 呪いによる攻撃力の変化量を取得する
    /// </summary>
    /// <returns></returns>
    public int GetCurseAtkParam()
    {
        int value = 0;

        Card.Buff buff = GetBuff(Card.BuffType.Curse);
        if (buff != null)
        {
            // Same lookup as the HP version, but the attack change comes from value2.
            value += buff.value2;
        }

        return value;
    }

    /// <summary>
    /// 2014.03.10 呪いで呪い可能ステータスから削除する一連のbuffTypeリストからガード以下のステータスを除外する。
    /// </summary>
    private void RemoveGuardBuffFromCurseBuffList(ref List<Card.BuffType> buffTypeList)
    {
        //呪い処理から一時的に除外するbuffTypeリスト
        List<Card.BuffType> tmpRemoveList = new List<BuffType>();
        // The count is cached, which is sound because the list is not modified during this loop;
        // removals are collected and applied afterwards.
        for (int i = 0, listCount = buffTypeList.Count; i < listCount; ++i)
        {
            Card.BuffType buffType = buffTypeList[i];
            //ガードタイプのバフであればリストから削除する対象リストに積む
            if (IsEnableGuardBuffFromCurse(buffType))
            {
                //ガードの場合の処理
                if (buffType == Card.BuffType.PowerUp && IsGuardPowerUpBuffOnlyHPorATK())
                {// パワーアップ
                    // Applied while scanning, so the PowerUp guard state is updated even though
                    // the buff itself is kept.
                    SetPowerUpStatusByGuardBuffFromCurse(true);
                }
                tmpRemoveList.Add(buffType);
                continue;
            }
        }

        //リストから削除するタイプ分取り除く
        if (tmpRemoveList != null && tmpRemoveList.Count > 0)
        {
            // Remove deletes the first match only, which is enough because GetCurseList adds each
            // type at most once.
            for (int i = 0, tmpCount = tmpRemoveList.Count; i < tmpCount; ++i)
            {
                Card.BuffType tmpBuffType = tmpRemoveList[i];
                //処理一覧リストからガードにかかわるステータスを除外する。
                buffTypeList.Remove(tmpBuffType);
            }
        }
    }

    /// <summary>
    /// 2014/02/27 混乱の発動状態を設定する
    /// </summary>
    /// <param name="isInvoke"></param>
    public void SetConfuseInvoke(bool isInvoke)
    {
        // Only stores the flag; targets are chosen separately by SetupConfuseTarget.
        m_isConfuseInvoked = isInvoke;
    }

    /// <summary>
    /// 2014/02/27 混乱状態かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsConfusing()
    {
        return m_isConfuseInvoked;
    }

    /// <summary>
    /// 2014/02/27 混乱時に攻撃対象はカードかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsConfusingAttackToCard()
    {
        // True only while confusion is active and SetupConfuseTarget has chosen an ally card.
        return IsConfusing() && TargetCardByConfuse != null;
    }

    /// <summary>
    /// 2014/02/27 混乱時に攻撃対象はエネミーかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsConfusingAttackToEnemy()
    {
        // True while confusion is active and an enemy target is set. The enemy target is assigned
        // first in SetupConfuseTarget and cleared only when a card target replaces it.
        return IsConfusing() && TargetEnemyByConfuse != null;
    }

    /// <summary>
    /// スキル発動前エフェクトを混乱状態エフェクトに設定する
    /// </summary>
    public void AddConfuseEffectBeforeATK()
    {
        if (!IsConfusing())
        {
            return;
        }
        // Each call appends a new entry, so calling it twice in one turn queues the confuse effect
        // twice.
        EffectBeforeATKParams newParams = new EffectBeforeATKParams();
        newParams.buffType = Card.BuffType.Confuse;
        m_effectBeforeATKParamList.Add(newParams);
    }

    /// <summary>
    /// 2014/02/27 カードの混乱時攻撃対象を解除する
    /// </summary>
    public void ClearConfusedTarget()
    {
        // Resets both targets, destroys any confuse action effect and drops queued attack balls,
        // so the next turn starts with no target.
        TargetEnemyByConfuse = null;
        TargetCardByConfuse = null;
        if (m_confuseActEffect != null)
        {
            UnityEngine.Object.Destroy(m_confuseActEffect);
            m_confuseActEffect = null;
        }
        if (m_attackBallList.Count > 0)
        {
            m_attackBallList.Clear();
        }
    }

    /// <summary>
    /// 2014/02/27 混乱呪い処理の実施指定結果
    /// </summary>
    /// <returns>true:実施する, false:実施しない</returns>
    public bool IsInvokedConfuse()
    {
        // value2 serves as a percentage hit rate. -1 and 0 always trigger, 1 to 100 are rolled,
        // and values of 100 or more always trigger. Any value below -1 never triggers.
        Card.Buff buff = GetBuff(Card.BuffType.Confuse);
        if (buff == null)
        {
            return false;
        }
        int hundredHitRate = buff.value2;
        if (hundredHitRate == -1 || hundredHitRate == 0)
        {
            return true;
        }
        else if (hundredHitRate >= 1)
        {
            int buffHitMinimumValue = 1;
            int buffHitMaximumValue = 100;
            // The integer overload of Range excludes its maximum, hence the +1. Example: value2 30
            // rolls 1 to 100 and triggers on rolls of 30 or less, a 30% chance.
            int randomResult = UnityEngine.Random.Range(buffHitMinimumValue, buffHitMaximumValue + 1);
            if (randomResult <= hundredHitRate)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 2014/02/27 混乱時の攻撃対象を設定する
    /// </summary>
    public void SetupConfuseTarget()
    {
        Card.Buff buff = GetBuff(Card.BuffType.Confuse);
        if (buff == null)
        {
            return;
        }

        // Every guard here returns before a target is touched, so earlier targets stay as they
        // were.
        EnemyManager eManager = EL_Singleton<EnemyManager>.GetInstance();
        if (eManager == null)
        {
            return;
        }
        DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if (deckMgr == null)
        {
            return;
        }
        if (!IsConfusing())
        {
            return;
        }

        // 敵キャラを攻撃
        TargetEnemyByConfuse = eManager.GetRandomAliveEnemy();
        if (TargetEnemyByConfuse == null)
        {
            TargetEnemyByConfuse = eManager.GetRandomEnemy();
        }

        // In Line state the enemy chosen above is kept and the confuse type is not applied;
        // TargetCardByConfuse is left untouched.
        if (state == Card.State.Line)
        {
            return;
        }

        // 混乱呪いの種類
        int limitByteFlag = buff.value2;
        // value2, read as a hit rate by IsInvokedConfuse, is cast here to the confuse type.
        switch ((EnemySkillData.ConfuseType)limitByteFlag)
        {
            case EnemySkillData.ConfuseType.RandomCardAndEnemy:
                // The integer Range(0, 2) returns 0 or 1, an even split: 1 switches to a random
                // ally card, 0 keeps the enemy.
                if (UnityEngine.Random.Range(0, 2) > 0)
                {
                    TargetEnemyByConfuse = null;
                    TargetCardByConfuse = deckMgr.GetRandomCard();
                }
                else
                {
                    TargetCardByConfuse = null;
                }
                break;

            case EnemySkillData.ConfuseType.RandomEnemy:
                // Enemy only: the enemy chosen above is kept and any card target is cleared.
                TargetCardByConfuse = null;
                break;

            default:
                // Any other value of 1 or more targets a random ally; 0 or negative keeps the
                // enemy and leaves the card target unchanged.
                if (limitByteFlag >= 1)
                {
                    TargetEnemyByConfuse = null;
                    TargetCardByConfuse = deckMgr.GetRandomCard();
                }
                break;
        }
    }

    /// <summary>
    /// 混乱状態時のダメージを取得する
    /// </summary>
    /// <param name="targetAttr"></param>
    /// <param name="isSub"></param>
    /// <returns></returns>
    public int CalcConfuseDamage(int targetAttr, bool isSub = false)
    {
        // cormin is fixed at 1. The Confuse buff adds either a flat bonus (cumadd) or a percentage
        // bonus (cupadd) depending on its valueType, never both, and both stay 0 without the buff.
        int damage = 0;

        // 攻撃側
        int atk = (int)param.attack;
        int cormin = 1;
        int cumadd = 0;
        int cupadd = 0;

        // 攻撃側属性
        int attackAttr = GetAttr();
        if (isSub)
        {
            // The sub-attribute hit computes its damage separately, with the sub attribute as the
            // attacking element.
            attackAttr = GetSubAttr();
        }

        // 被攻撃側属性
        int hitAttr = targetAttr;

        // 攻撃側バフの取得
        Card.Buff buff = GetBuff(Card.BuffType.Confuse);
        if (buff != null)
        {
            if (buff.valueType == SkillData.PARAM_VALUE)
            {
                cumadd = buff.value;
            }
            else if (buff.valueType == SkillData.PARAM_PERCENT)
            {
                cupadd = buff.value;
            }
        }

        // 現在のコンボ数でダメージ計算する。
        int attackCombo = EL_Singleton<QuestManager>.GetInstance().comboNum;
        // The float overload of Range includes both ends, so the factor lies between 0.9 and 1.1.
        float randomFactor = UnityEngine.Random.Range(0.9f, 1.1f); // ランダム値はfloatで演算
        // The combo count is read when this is called, so the sub hit's damage, computed before
        // its 0.3 s delay, uses the same combo.
        damage = Utils.CalculateConfuseDamage(atk, cormin, cumadd, cupadd, attackAttr, hitAttr, attackCombo, randomFactor);

        return damage;
    }

    /// <summary>
    /// カード（味方）に対する混乱攻撃
    /// </summary>
    public void InvokeConfuseAttackToCard()
    {
        // Dead, unconfused or targetless cards skip both the effect and the damage.
        if (IsDead())
        {
            return;
        }
        if (!IsConfusing())
        {
            return;
        }
        if (TargetCardByConfuse == null)
        {
            return;
        }

        if (EL_Singleton<BattleSkillManager>.IsValid())
        {
            // The face effect plays only when the skill manager exists; the attack below proceeds
            // either way.
            EL_Singleton<BattleSkillManager>.GetInstance().PlayEffectOnCard("EF_Confuse_2D_Face_Mistake_0yqz5iyq7m", this);
        }

        // The target position is captured once, and the delayed sub hit flies to the same point
        // even if the target moves.
        Vector3 targetPos = TargetCardByConfuse.gameObject.transform.position;
        float ballTime = ballTimeToCard;

        // ダメージ計算
        int final_damage = CalcConfuseDamage(TargetCardByConfuse.GetAttr());
        SetupAttackToCardEffect(targetPos, ballTime, final_damage, GetAttr());

        // サブ属性の攻撃
        if (HasSubAttr())
        {
            // final_damage is overwritten before the lambda runs, and the lambda captures the
            // variable, so the delayed hit uses the sub-attribute damage.
            final_damage = CalcConfuseDamage(TargetCardByConfuse.GetAttr(), true);

            // サブ属性攻撃は時間差で撃つ
            StartCoroutine(Utils.DelayMethod(0.3f, () =>
            {
                SetupAttackToCardEffect(targetPos, ballTime, final_damage, GetSubAttr());
            }));
        }
    }

    /// <summary>
    /// Combines the last executed sp skill ID and its user card ID from PlayersStatus; returns 0
    /// when param is null.
    /// </summary>
    private int SearchCopyActionCount()
    {
        PlayersStatus pStatus = EL_Singleton<PlayersStatus>.GetInstance();
        int spSkillID = pStatus.GetLastExecSpSkillID();
        long userCardID = pStatus.GetLastExecSpSkillUserCardID();

        return (param != null) ? param.SearchCopyActionCount(spSkillID, userCardID) : 0;
    }

    private void ResetCopyActionCountList()
    {
        // A null param leaves nothing to reset.
        if (param != null)
        {
            param.ResetCopyActionCountList();
        }
    }

    private void RemoveBattleMap()
    {
        EL_Singleton<BattleField>.I.HideBattleField();
    }

    /// <summary>
    /// Fade In
    /// </summary>
    /// <param name="legendCam"></param>
    public void InvokeLegendFadeIn(Camera legendCam)
    {
        // Without a camera no fader is created, so OnCompleteLegendFadeIn is never scheduled.
        if (legendCam == null)
        {
            return;
        }

        // Any fader held in m_legendFader is replaced by the new instance.
        m_legendFader = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_InvokeAdvSpSkillFade")) as GameObject;
        m_legendFader.transform.localPosition = Vector3.forward * 5.0f;
        exSprite legendSprite = m_legendFader.GetComponent<exSprite>();
        legendSprite.color = UnityEngine.Color.black;
        legendSprite.renderer.enabled = true;
        legendSprite.renderCamera = legendCam;

        // Starts opaque black and fades alpha to 0 over 0.5 s. iTween calls OnCompleteLegendFadeIn
        // on this GameObject by name, so renaming that method silently stops the cleanup.
        iTween.FadeTo(legendSprite.gameObject,
            iTween.Hash("alpha", 0f, "time", 0.5f,
                "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteLegendFadeIn",
                "absoluteapply", true, "absolutecomplete", true));
    }

    private void OnCompleteLegendFadeIn()
    {
        // Destroys the fader created by the fade call through the shared field.
        Utils.SafeDestroy(ref m_legendFader);
    }

    /// <summary>
    /// Fade Out
    /// </summary>
    /// <param name="targetCamera"></param>
    public void InvokeLegendFadeOut(Camera targetCamera)
    {
        // Unlike fade-in there is no null check on the camera, and any fader held in the field is
        // replaced.
        m_legendFader = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_InvokeAdvSpSkillFade")) as GameObject;
        m_legendFader.transform.localPosition = Vector3.forward * 5.0f;
        exSprite legendSprite = m_legendFader.GetComponent<exSprite>();
        legendSprite.color = new UnityEngine.Color(0f, 0f, 0f, 1f);
        legendSprite.renderer.enabled = true;
        legendSprite.renderCamera = targetCamera;

        // Starts with alpha 1 and tweens to alpha 1 over 0.25 s. OnCompleteLegendFadeOut is found
        // by name as well.
        iTween.FadeTo(legendSprite.gameObject,
            iTween.Hash("alpha", 1f, "time", 0.25f,
                "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteLegendFadeOut",
                "absoluteapply", true, "absolutecomplete", true));
    }

    private void OnCompleteLegendFadeOut()
    {
        Utils.SafeDestroy(ref m_legendFader);
    }

    private bool CheckCurrentState()
    {
        // Returns false when there is no quiz manager, when the backup state is GenreSelect, or
        // when the card is stunned.
        QuizManager qManager = EL_Singleton<QuizManager>.GetInstance();
        if (qManager == null)
        {
            return false;
        }

        if (qManager.GetBackupState() == QuizManager.State.GenreSelect)
        {
            return false;
        }

        if (this.IsStun())
        {
            return false;
        }


        // Only the Quiz and SpecialSkill states can activate the card, and then only if its main
        // or sub attribute is among the current quiz attributes.
        if (qManager.GetState() == QuizManager.State.Quiz ||
            qManager.GetState() == QuizManager.State.SpecialSkill)
        {
            // クイズ表示中
            if (qManager.isAttrInCurrentQuizAttr(this.GetAttr()) ||
               qManager.isAttrInCurrentQuizAttr(this.GetSubAttr()))
            {
                // 正解できる状態のクイズ
                if (this.state != Card.State.SpecialSkill)
                {
                    // 特技発動中以外は、アクション可能状態にする
                    this.SetState(Card.State.Active);
                }
                // The deck's panel attribute bit flag feeds PrepareAttackFlag, with 0 when no deck
                // manager exists.
                DeckManager dMgr = EL_Singleton<DeckManager>.GetInstance();
                int willPriority = (dMgr != null) ? dMgr.MakeSelectPanelAttributeBitFlag() : 0;
                PrepareAttackFlag(willPriority);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// カードの音声を再生する。
    /// </summary>
    /// <param name="kind">音声の種類</param>
    /// <param name="isArrowDead">死亡時も再生するか</param>
    /// <param name="index">音声のインデックス（負の場合はランダム）</param>
    /// <param name="onCompleteCallback">再生終了時のコールバック</param>
    public void Speak(CardVoiceConsts.Kind kind, bool isArrowDead = false, int index = 0, Action onCompleteCallback = null)
    {
        // A dead card stays silent unless isArrowDead is set, but the callback still fires at once
        // so the caller's continuation runs.
        if (!isArrowDead && IsDead())
        {
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }
            return;
        }

        if (m_voiceCtrl != null)
        {
            // An index of 0 or more plays that voice; a negative index lets the controller pick at
            // random.
            if (index >= 0)
            {
                m_voiceCtrl.Play(kind, SoundManager.VOICE_PRIORITY.PLAYER, index, onCompleteCallback);
            }
            else
            {
                m_voiceCtrl.PlayRand(kind, SoundManager.VOICE_PRIORITY.PLAYER, onCompleteCallback);
            }
        }
        else
        {
            // Without a voice controller the callback is invoked immediately instead of after
            // playback.
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }
        }
    }


    /// <summary>
    /// Null or empty strings are ignored.
    /// </summary>
    private void OnRecvValueString(String value)
    {
        if (String.IsNullOrEmpty(value))
        {
            return;
        }

        // Each '|' segment is checked against the prefixes in order; the first match handles it
        // and unmatched segments are dropped. Example: "CAMSHAKE-50-15|USE-12" shakes the camera
        // and plays a unique SE.
        String[] splitStr = value.Split('|');
        foreach (String str in splitStr)
        {
            if (str.IndexOf("CAMSHAKE") == 0)
            {// カメラシェイク
                EventFuncCameraShake(str);
            }
            else if (str.IndexOf("USE") == 0)
            {// ユニークSE
                EventFuncPlayUniqueSE(str);
            }
            else if (str.IndexOf(Card.SOUND_OBJECT_NAME) == 0)
            {// SE
                EventFuncPlaySE(str);
            }
            else if (str.IndexOf("BGCOLOR") == 0)
            {// BGCOLER
                EventFuncBgColor(str);
            }
            else if (str.IndexOf("SPACTION") == 0 && _specialSkill != null)
            {// SpActionコルーチン実行
                // SPACTION segments are ignored while no special skill is attached.
                _specialSkill.EventFuncSpAction(str);
            }
        }
    }

    private void EventFuncCameraShake(String scriptText)
    {
        // Fields are separated by '-'. Example "CAMSHAKE-50-15": power 50 / 100 = 0.5 and time 15
        // frames / 30 = 0.5 s. The length check only counts fields; float.Parse throws on
        // non-numeric text.
        String[] splitStr = scriptText.Split('-');
        if (splitStr.Length < 3)
        {
            return;
        }
        float power = float.Parse(splitStr[1]) / 100.0f;
        // フレーム数を秒に変換する
        float time = float.Parse(splitStr[2]) * (1.0f / 30.0f);

        // Shakes the battle camera's local position on x and y with equal power.
        iTween.ShakePosition(GameManager.I.BattleCamera.gameObject,
            iTween.Hash("x", power, "y", power,
                "islocal", true,
                "time", time,
                "absoluteapply", true));
    }

    private void EventFuncPlayUniqueSE(String scriptText)
    {
        String[] splitStr = scriptText.Split('-');
        if (splitStr.Length < 2)
        {
            return;
        }

        // Example "USE-12": seID 12 becomes "RSE_0012", because D4 pads to four digits. IDs of 0
        // or less are ignored, and int.Parse throws on text that is not a number.
        int seID = int.Parse(splitStr[1]);
        if (seID <= 0)
        {
            return;
        }

        String clipName = String.Format("RSE_{0,0:D4}", seID);
        AudioClip se = null;
        if (se == null)
        {
            ResourceHolder rh = GameManager.I.ResourceHolderSe;
            if (rh == null)
            {
                return;
            }
            // The clip is loaded only when the SE resource holder reports it; otherwise nothing
            // plays.
            if (!rh.IsContains(clipName))
            {
                return;
            }
            se = (AudioClip)rh.Load(clipName);
        }
        if (se != null)
        {
            SoundManager.I.PlaySE(se);
        }
    }

    private void EventFuncPlaySE(String scriptText)
    {
        String[] splitStr = scriptText.Split('-');
        if (splitStr.Length < 2)
        {
            return;
        }
        // The second field is the SE number, and values outside 0 to 181 are ignored.
        SoundManager.SE se = (SoundManager.SE)int.Parse(splitStr[1]);
        if ((int)se < 0 || 182 <= (int)se)
        {
            return;
        }
        // With four or more fields, the third is the layer, where 999 maps to -1. The fourth, when
        // positive, skips playback while the SE is already playing; otherwise the SE plays even if
        // it is already sounding, with true as the extra argument.
        if (splitStr.Length > 3)
        {
            int layer = -1;
            int tmpLayer = int.Parse(splitStr[2]);
            if (tmpLayer != 999)
            {
                layer = tmpLayer;
            }
            bool fStart = true;
            int enableOnlyOneFrame = int.Parse(splitStr[3]);
            if (enableOnlyOneFrame > 0)
            {
                if (SoundManager.I.IsPlayingSE(se))
                {
                    fStart = false;
                }
            }
            if (fStart)
            {
                SoundManager.I.PlaySE(se, layer, true);
            }
        }
        else if (splitStr.Length < 3)
        {
            // With exactly two fields, the SE plays on the default layer unless it is already
            // playing.
            if (!SoundManager.I.IsPlayingSE(se))
            {
                SoundManager.I.PlaySE(se);
            }
        }
        else
        {
            // With exactly three fields, the third is the layer and a playing SE is not restarted.
            int layer = int.Parse(splitStr[2]);
            if (!SoundManager.I.IsPlayingSE(se))
            {
                SoundManager.I.PlaySE(se, layer);
            }
        }
    }

    private void EventFuncBgColor(String scriptText)
    {
        String[] splitStr = scriptText.Split('-');
        // Seven fields are needed: frames to fade in, frames to hold, frames to fade out, then
        // red, green and blue from 0 to 255. Frame counts are converted to seconds at 30 per
        // second.
        if (splitStr.Length < 7)
        {
            return;
        }

        float intervalFrame1 = float.Parse(splitStr[1]) * (1.0f / 30.0f);
        float keepFrame = float.Parse(splitStr[2]) * (1.0f / 30.0f);
        float intervalFrame2 = float.Parse(splitStr[3]) * (1.0f / 30.0f);

        // カラーは、色相調整し、正規化する
        UnityEngine.Color inColor = UnityEngine.Color.black;
        // Example "BGCOLOR-6-30-6-255-128-0": 0.2 s in, 1 s hold, 0.2 s out, colour (1, about
        // 0.502, 0). Alpha stays 1 from Color.black.
        inColor.r = float.Parse(splitStr[4]) / 255.0f;
        inColor.g = float.Parse(splitStr[5]) / 255.0f;
        inColor.b = float.Parse(splitStr[6]) / 255.0f;

        BGColorTweener btc = EL_Singleton<BGColorTweener>.GetInstance();
        if (btc != null)
        {
            btc.TweenMulBGColorFromDefault(inColor, intervalFrame1, 0f);
            // The return tween is delayed by hold plus fade-in time (1.2 s in the example), so it
            // starts after the colour has been held.
            btc.TweenMulBGColorToDefault(inColor, intervalFrame2, keepFrame + intervalFrame1);
        }
    }

    /// <summary>
    /// 体力バフを含めた体力の再設定
    /// </summary>
    public void ResetCardHealth()
    {
        // 死亡状態の場合は処理しない
        if (IsDead())
        {
            // Dead cards keep their current health value.
            return;
        }

        // デッキ管理クラスがNULLの場合は処理しない
        if (EL_Singleton<DeckManager>.GetInstance() == null)
        {
            return;
        }

        // Health is rebuilt from the stored initial value plus the invasion-evolution bonus and
        // the buff bonus. Example: 1000 + 200 + 150 = 1350. No clamping happens here.
        int health = 0;

        // 侵略カード進化中
        health += EL_Singleton<DeckManager>.GetInstance().CalcAdvMaxHp(this);

        // 倍率スキルでの強化
        health += GetHealthUpParamFromBuff();

        // 上限と下限の適用はcard.param.AdjustHp()で実施している
        param.health = (XorInt)((int)param.m_initHealth + health);
    }

    /// <summary>
    /// 体力再設定：伝説合体のスキルパネル効果考慮
    /// </summary>
    public void ResetCardHealthLegendBySpPanel()
    {
        // 死亡状態の場合は処理しない
        if (IsDead())
        {
            // Same rebuild as ResetCardHealth; only the deck manager method for the evolution
            // bonus differs, taking the legend skill panel into account.
            return;
        }

        // デッキ管理クラスがNULLの場合は処理しない
        if (EL_Singleton<DeckManager>.GetInstance() == null)
        {
            return;
        }

        int health = 0;

        // 侵略カード進化中
        health += EL_Singleton<DeckManager>.GetInstance().CalcAdvMaxHpForLegendBySpPanel(this);

        // 倍率スキルでの強化
        health += GetHealthUpParamFromBuff();

        // 上限と下限の適用はcard.param.AdjustHp()で実施している
        param.health = (XorInt)((int)param.m_initHealth + health);
    }
}
