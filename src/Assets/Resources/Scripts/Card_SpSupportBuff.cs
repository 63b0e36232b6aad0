/*
 * Drives the on-card visuals and buff bookkeeping for power-up stats, recover-accumulation charge,
 * reflection reactions and special-support (sp-support) buffs on a Card. Sp-support data flows
 * from SetupSpSupportBuff into ApplySpBuffParam and ApplySpAwakeBuffParam, which convert each
 * entry through SpBuffTypeToCardBuffType and then either stack a PowerUp buff or replace an
 * existing parent/child buff of the same type. Visual effects are mostly instantiated through the
 * BattleSkillManager singleton, parented under CardHPBG or CardBody, and kept in fields such as
 * hpEffect, atkEffect and the sp-support loop fields so later calls can reuse or destroy them.
 * Several sounds are gated by flags on the shared DeckManager so that only one card plays them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Card : Character
{
    /// <summary>
    /// Plays a one-shot up or down effect on the HP background based only on the sign of hpParam;
    /// zero creates nothing. The matching sound starts only when the effect was created and the
    /// same sound is not already playing, so several cards changing at once share one sound.
    /// </summary>
    public void InvokeSetHpUpDownEffectOnCard(Int32 hpParam)
    {
        BattleSkillManager btlSkillMgr = BattleSkillManager.GetInstance();
        if( btlSkillMgr == null ) return;

        GameObject effectResourceInstance = null;

        if( hpParam > 0 )
        {
            effectResourceInstance = btlSkillMgr.SearchSSResourceAndInstantiate( "EF_PowerUp_2D_Face_HPUP_cqw0mv3jia" );

            if( effectResourceInstance != null )
            {
                if( ! SoundManager.I.IsPlayingSE( SoundManager.SE.Summon ) )
                {
                    SoundManager.I.PlaySE( SoundManager.SE.Summon, -1, false, false, false );
                }
            }
        }
        else if( hpParam < 0 )
        {
            effectResourceInstance = btlSkillMgr.SearchSSResourceAndInstantiate( "EF_PowerUp_2D_Face_HPDown_9sgychbj9a" );

            if( effectResourceInstance != null )
            {
                if( ! SoundManager.I.IsPlayingSE( SoundManager.SE.WeakenAttribute ) )
                {
                    SoundManager.I.PlaySE( SoundManager.SE.WeakenAttribute, -1, false, false, false );
                }
            }
        }

        if( effectResourceInstance != null )
        {
            // Parenting to CardHPBG makes the effect follow the HP area; world rotation is copied
            // from the card so the effect is not skewed when the card is turned.
            effectResourceInstance.transform.parent        = CardHPBG.transform;
            effectResourceInstance.transform.localPosition = new Vector3( 0f, 39.2f, 10f );
            effectResourceInstance.transform.localScale    = Vector3.one;
            effectResourceInstance.transform.rotation      = transform.rotation;
        }
    }

    /// <summary>
    /// Text-area counterpart of InvokeSetHpUpDownEffectOnCard: same sign rule and parent, but no
    /// sound and no rotation change.
    /// </summary>
    public void InvokeSetHpUpDownEffectOnHP(Int32 hpParam)
    {
        BattleSkillManager btlSkillMgr = BattleSkillManager.GetInstance();
        if( btlSkillMgr == null ) return;

        GameObject effectResourceInstance = null;

        if( hpParam > 0 )
        {
            effectResourceInstance = btlSkillMgr.SearchSSResourceAndInstantiate( "EF_PowerUp_2D_HPtxt_Up_013fc15c4i" );
        }
        else if( hpParam < 0 )
        {
            effectResourceInstance = btlSkillMgr.SearchSSResourceAndInstantiate( "EF_PowerUp_2D_HPtxt_Down_ume8obmv7p" );
        }

        if( effectResourceInstance != null )
        {
            effectResourceInstance.transform.parent        = CardHPBG.transform;
            effectResourceInstance.transform.localPosition = new Vector3( 0f, 0f, -20f );
            effectResourceInstance.transform.localScale    = Vector3.one;
        }
    }

    /// <summary>
    /// Reads value2 of this card's PowerUp buff (0 without one) as the attack bonus.
    /// </summary>
    private int GetPowerUpAttackParam()
    {
        int powerUpAttackValue = 0;
        var buff = this.GetBuff(BuffType.PowerUp);
        if (buff != null)
        {
            powerUpAttackValue = buff.value2;
        }
        // The cap comes from DeckManager.GetPowerUpHpMaxValue; there is no lower bound, so a
        // negative bonus passes through unchanged. Example: value2 = 500 with a cap of 300 returns
        // 300.
        int powerUpAttackMaxValue = DeckManager.I.GetPowerUpHpMaxValue();
        powerUpAttackValue = powerUpAttackValue <= powerUpAttackMaxValue ? powerUpAttackValue : powerUpAttackMaxValue;
        return powerUpAttackValue;
    }

    /// <summary>
    /// HP counterpart: reads value of the PowerUp buff and caps it the same way, e.g. value 120
    /// with cap 300 returns 120.
    /// </summary>
    public int GetPowerUpHpParam()
    {
        int powerUpHpValue = 0;
        var buff = this.GetBuff(BuffType.PowerUp);
        if (buff != null)
        {
            powerUpHpValue = buff.value;
        }
        int powerUpHpMaxValue = DeckManager.I.GetPowerUpHpMaxValue();
        powerUpHpValue = powerUpHpValue <= powerUpHpMaxValue ? powerUpHpValue : powerUpHpMaxValue;
        return powerUpHpValue;
    }

    /// <summary>
    /// Rebuilds the looping HP and ATK face effects from the current net values. Existing effects
    /// are unregistered and destroyed first so repeated calls do not stack loops.
    /// </summary>
    void ResetPowerUpBuffEffect()
    {
        BattleSkillManager btlSkillMgr = BattleSkillManager.GetInstance();
        if (btlSkillMgr == null) return;

        if (this.hpEffect != null)
        {
            this.UnRegisterFaceEffect(this.hpEffect);
            Destroy(this.hpEffect);
        }
        if (this.atkEffect != null)
        {
            this.UnRegisterFaceEffect(this.atkEffect);
            Destroy(this.atkEffect);
        }

        {
            // Net value is the capped power-up bonus plus the curse contribution. Example: a
            // power-up of 100 and a curse value of -150 give -50, which selects the down loop; a
            // net of exactly 0 creates no new loop.
            int hpParam = this.GetPowerUpHpParam();
            hpParam += this.GetCurseHpParam();
            int atkParam = this.GetPowerUpAttackParam();
            atkParam += this.GetCurseAtkParam();

            if (0 < hpParam)
            {
                this.hpEffect = btlSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_HPUPLoop_50lnv9c4h7");
                this.RegisterFaceEffect(this.hpEffect);
            }
            else if (hpParam < 0)
            {
                this.hpEffect = btlSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
                this.RegisterFaceEffect(this.hpEffect);
            }
            if (this.hpEffect != null)
            {
                // The HP loop sits under CardHPBG while the ATK loop below sits under CardBody, so
                // each follows its own part of the card.
                this.hpEffect.transform.parent = CardHPBG.transform;
                this.hpEffect.transform.localPosition = new Vector3(0f, 38.4f, 3f);
                this.hpEffect.transform.localRotation = Quaternion.identity;
                this.hpEffect.transform.localScale = Vector3.one;
            }

            if (0 < atkParam)
            {
                this.atkEffect = btlSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_ATKUPLoop_nryzuuih1w");
                this.RegisterFaceEffect(this.atkEffect);
            }
            else if (atkParam < 0)
            {
                this.atkEffect = btlSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
                this.RegisterFaceEffect(this.atkEffect);
            }
            if (this.atkEffect != null)
            {
                this.atkEffect.transform.parent = this.CardBody.transform;
                this.atkEffect.transform.localPosition = new Vector3(0f, -11f, -3f );
                this.atkEffect.transform.localRotation = Quaternion.identity;
                this.atkEffect.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Unlike ResetPowerUpBuffEffect this also clears both fields, so later null checks see no
    /// effect and nothing is created in their place.
    /// </summary>
    public void ClearPowerUpBuffEffect()
    {
        if (this.hpEffect != null)
        {
            this.UnRegisterFaceEffect(this.hpEffect);
            Destroy(this.hpEffect);
            this.hpEffect = null;
        }
        if (this.atkEffect != null)
        {
            this.UnRegisterFaceEffect(this.atkEffect);
            Destroy(this.atkEffect);
            this.atkEffect = null;
        }
    }

    public void DestroyPowerUpBuff()
    {
        // Iterates over an array copy because removing from this.buffs while enumerating the list
        // itself would throw. Every PowerUp buff is removed; the face effects are left to
        // ClearPowerUpBuffEffect or ResetPowerUpBuffEffect.
        var buffArray = this.buffs.ToArray();
        int buffCount = buffArray.Length;
        for(int i = 0; i < buffCount; ++i)
        {
            var buff = buffArray[i];
            if (buff.type != BuffType.PowerUp)
            {
                continue;
            }
            this.buffs.Remove(buff);
        }
    }

    //蓄積発動残量の取得
    public int GetRecoverAccumulatedValue()
    {
        // No param means no charge, so callers see 0 instead of failing.
        if ( param == null ) return 0;

        return param.recoverAccumulatedValue;
    }

    //蓄積発動最大値の取得
    public int GetMaxRecoverAccumulatedValue()
    {
        // Maximum charge is param3 of the special skill, but only when that skill is a
        // recover-accumulation attack and not a copied action skill; any other case yields 0,
        // which IsFullRecoverAccumulatedValue treats as never full.
        SkillData skilData = GetSpSkillData();
        if (skilData == null
            || skilData.type != (int)SkillData.Type.RecoverAccumulationAttack
            || IsCopyActionSkill())
        {
            return 0;
        }

        return skilData.param3;
    }
    
    //フルチャージかどうかを返す
    public bool IsFullRecoverAccumulatedValue()
    {
        // Requiring a positive maximum keeps a missing or zero param3 from reporting full, since 0
        // >= 0 would otherwise be true.
        int recoverAccumulatedValue    = GetRecoverAccumulatedValue();
        int recoverAccumulatedMaxValue = GetMaxRecoverAccumulatedValue();

        // recoverAccumulatedMaxValue == 0 はありえないが、カードシートの作り忘れなら不正な入力は考慮すべき

        return ( recoverAccumulatedMaxValue > 0 && recoverAccumulatedValue >= recoverAccumulatedMaxValue );
    }

    /// <summary>
    /// Stores a new charge value and fires the full-charge effect when the value first reaches the
    /// maximum.
    /// </summary>
    public void SetRecoverAccumulatedValue( int value )
    {
        if ( param == null ) return;

        //お不正データの場合初期化する.
        SkillData skilData = GetSpSkillData();
        // A card without a valid recover-accumulation skill has its charge forced back to 0
        // instead of storing value.
        if (skilData == null
            || skilData.type != (int)SkillData.Type.RecoverAccumulationAttack
            || IsCopyActionSkill())
        {
            ResetRecoverAccumulatedValue();
            return;
        }

        //発動エフェクト出現条件を満たしていたら蓄積発動エフェクトを再生する.
        if ( !IsDead() )
        {
            // While alive the value is clamped to [0, param3] of GetSpSkillParamByCondition, and
            // the effect fires only on the crossing into full. Example: before 80, max 100, new
            // 130 clamps to 100 and since 80 < 100 the effect plays; calling again with 100 plays
            // nothing. A dead card stores value without clamping.
            int befrecoverAccumulatedValue = GetRecoverAccumulatedValue();
            int recoverAccumulatedMaxValue = GetSpSkillParamByCondition().param3;
            value = Mathf.Clamp( value, 0, recoverAccumulatedMaxValue );

            if ( befrecoverAccumulatedValue < recoverAccumulatedMaxValue && value >= recoverAccumulatedMaxValue )
            {
                CreateRecoverAccumulatedEffect();
            }
        }

        param.recoverAccumulatedValue = value;
    }

    //蓄積発動残量の追加
    public void AddRecoverAccumulatedValue( int value )
    {
        // No clamping here; negative amounts are allowed and SetRecoverAccumulatedValue applies
        // the limits and the full-charge effect.
        int recoverAccumulatedValue = GetRecoverAccumulatedValue();

        int newValue = recoverAccumulatedValue + value;

        SetRecoverAccumulatedValue( newValue );
    }

    //蓄積発動残量のリセット
    public void ResetRecoverAccumulatedValue()
    {
        // Clears the charge without touching any playing effect.
        if ( param == null ) return;

        param.recoverAccumulatedValue = 0;
    }

    //蓄積発動エフェクトの作成
    private void CreateRecoverAccumulatedEffect()
    {
        // Plays the one-shot intro effect, then after 0.3 seconds swaps to the looping gauge
        // effect.
        BattleSkillManager bsm = BattleSkillManager.GetInstance();
        if ( bsm == null ) return;

        // The bundle resource list is cleared and rebuilt so SearchAndInstantiate below looks up
        // the intro asset in the gauge bundle; other bundles queued on the manager are dropped.
        bsm.ClearBundleResourceList();

        // 参照するバンドル名
        const string BUNDLE_NAME = "EF_RecoverAccumulationAttackGauge_lsuzvbz4";

        bsm.MakeBundleResourceList( BUNDLE_NAME );

        //エフェクト出現
        DestroyRecoverAccumulatedEffect();

        // The intro object is not stored in a field, so only the loop effect is tracked by
        // m_recoverAccumulatedEffect.
        GameObject prefab = bsm.SearchAndInstantiate("in");
        if ( prefab != null )
        {
            Transform trans = prefab.transform;
            trans.parent = CardBody.transform;
            trans.localPosition = Vector3.zero;

            // 再生開始用のサウンドの実行
            Transform child = trans.FindChild(SOUND_OBJECT_NAME);
            // The sound is driven by a named child of the effect and is skipped when the sound
            // manager is unavailable.
            if ( child != null && SoundManager.IsValid() )
            {
                SoundManager.I.PlaySEByAwake(child.gameObject);
            }
        }

        // シーケンス再生
        StartCoroutine( Utils.DelayMethod( 0.3f,
            () =>
            {
                // Runs as a coroutine on this card, so the loop appears only if the card is still
                // running coroutines after the delay.
                CreateRecoverAccumulatedLoopEffect();
            }
        ) );
    }

    //蓄積発動ループエフェクトの生成
    private void CreateRecoverAccumulatedLoopEffect()
    {
        // Rebuilds the bundle list itself rather than relying on the one set up 0.3 seconds
        // earlier, because other effects may have replaced it in between.
        BattleSkillManager battleSkillManager = BattleSkillManager.GetInstance();
        if ( battleSkillManager == null ) return;

        battleSkillManager.ClearBundleResourceList();

        // 参照するバンドル名
        const string BUNDLE_NAME = "EF_RecoverAccumulationAttackGauge_lsuzvbz4";

        battleSkillManager.MakeBundleResourceList( BUNDLE_NAME );

        //エフェクト出現
        DestroyRecoverAccumulatedEffect();

        // Destroying first keeps at most one loop per card in m_recoverAccumulatedEffect.
        m_recoverAccumulatedEffect = battleSkillManager.SearchAndInstantiate("loop");
        if ( m_recoverAccumulatedEffect != null )
        {
            Transform trans = m_recoverAccumulatedEffect.transform;
            trans.parent = CardBody.transform;
            trans.localPosition = Vector3.zero;
        }
    }

    //蓄積発動エフェクトの削除
    public void DestroyRecoverAccumulatedEffect()
    {
        // Passed by reference so Utils.SafeDestroy can act on the field itself.
        Utils.SafeDestroy(ref m_recoverAccumulatedEffect);
    }

    //カードリアクト攻撃エフェクト
    public IEnumerator InvokeSetAttackReflectionEffectOnChara()
    {
        // Loads and plays the attack-reflection effect on the card object, then schedules its
        // destruction after 3 seconds.
        GameObject ef = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/EF_Counter_2D_FaceIn" ) );
        ef.transform.parent        = this.cardObject.transform;
        ef.transform.localPosition = new Vector3( 0f, 0f, -26f );
        ef.transform.localScale    = Vector3.one;
        ef.transform.rotation      = this.transform.rotation;

        // The flag is set after the check, so while it stays true on the shared DeckManager only
        // the first card to react plays this sound.
        var deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if( ! deckMgr.ReflectionTornadoSEFlag )
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.SpecialSkill, -1, false, false, false );
        }
        deckMgr.ReflectionTornadoSEFlag = true;

        GameObject.Destroy( ef,                                  3f );

        // The second sound follows one second later, gated by its own flag in the same way.
        yield return new WaitForSeconds(                         1f );

        if( ! deckMgr.ReflectionNeedleSEFlag )
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Shield,         -1, false, false, false );
        }
        deckMgr.ReflectionNeedleSEFlag = true;
    }

    //カード技リアクトエフェクト
    public IEnumerator InvokeSetSkillReflectionEffectOnChara()
    {
        // Skill-reflection counterpart of InvokeSetAttackReflectionEffectOnChara with its own
        // effect and its own pair of DeckManager flags.
        GameObject ef = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/EF_MgicCounter_2D_FaceIn" ) );
        ef.transform.parent        = this.cardObject.transform;
        ef.transform.localPosition = new Vector3( 0f, 0f, -26f );
        ef.transform.localScale    = Vector3.one;
        ef.transform.rotation      = this.transform.rotation;

        var deckMgr = EL_Singleton<DeckManager>.GetInstance();
        if( ! deckMgr.ReflectionMagicTornadoSEFlag )
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.SpecialSkill, -1, false, false, false );
        }
        deckMgr.ReflectionMagicTornadoSEFlag = true;

        GameObject.Destroy( ef,                                  3f );

        yield return new WaitForSeconds(                         1f );

        if( ! deckMgr.ReflectionMagicCircleSEFlag )
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Evolution, 5, false, false, false );
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Evolution, 5, false, false, false );
        }
        deckMgr.ReflectionMagicCircleSEFlag = true;
    }

    //カードリアクト属性兼用攻撃エフェクト
    public IEnumerator InvokeSetBothReflectionEffectOnChara()
    {
        // Both coroutines are started on this card rather than awaited, so the attack sounds play
        // at 0 s and 1 s and the skill sounds at 1 s and 2 s.
        StartCoroutine( InvokeSetAttackReflectionEffectOnChara() );

        yield return new WaitForSeconds( 1f );

        StartCoroutine( InvokeSetSkillReflectionEffectOnChara() );
    }

    /// <summary>
    /// Scales baseValue by the ratio for the number of matched attributes.
    /// </summary>
    public static int CalcSingleAttrPowerUpValue(int baseValue, int matchedCount)
    {
        // A negative base or a count beyond the ratio table returns the base unchanged.
        if (baseValue < 0 || matchedCount >= Card.SINGLEATTRPOWERUP_EFFECT_VALUE_RATIO.Count)
        {
            return baseValue;
        }

        // The product is floored; for example a base of 333 with a ratio of 1.5 gives 499.5,
        // returned as 499.
        return Mathf.FloorToInt(baseValue * Card.SINGLEATTRPOWERUP_EFFECT_VALUE_RATIO[matchedCount]);
    }

    /// <summary>
    /// Instantiates an asset from the sp-support effect bundle, loading that bundle into the
    /// manager's list only when it is not already present. Returns null when the manager or the
    /// asset is missing.
    /// </summary>
    private GameObject CreateSpSupportEffect(string assetName, bool isAttachNotify = true)
    {
        BattleSkillManager battleSkillManager = BattleSkillManager.GetInstance();
        if (battleSkillManager == null)
        {
            return null;
        }

        if (battleSkillManager.HasBundleObject("EF_CH_SpecialSupport_0okoswty") == false)
        {
            //参照するバンドル名
            const string BUNDLE_NAME = "EF_CH_SpecialSupport_0okoswty";

            // Clearing the list first means the manager afterwards references only this bundle.
            battleSkillManager.ClearBundleResourceList();
            battleSkillManager.MakeBundleResourceList(BUNDLE_NAME);
        }

        GameObject effect = battleSkillManager.SearchAndInstantiate(assetName);
        if (effect == null)
        {
            return null;
        }

        if (isAttachNotify)
        {
            // By default the effect is attached to the BattleSkillManager's object via
            // Utils.AttachNotifyObject; callers can pass false to skip that.
            Utils.AttachNotifyObject(effect, battleSkillManager.gameObject);
        }

        return effect;
    }

    //シナジースキルリアクトエフェクト カード演出
    public void PlayEffectReact()
    {
        // One-shot reaction effect; it is not stored, so nothing here removes it later.
        GameObject scene = this.CreateSpSupportEffect("EF_CH_SpecialSupport_2D_Face_ReAct");
        if (scene == null)
        {
            return;
        }

        var sceneTransform = scene.transform;
        sceneTransform.parent = this.CardBody.transform;
        sceneTransform.localPosition = new Vector3(0f, -11f, -3f );
        sceneTransform.localRotation = Quaternion.identity;
        sceneTransform.localScale = Vector3.one;
    }

    //シナジースキルエフェクト カード演出
    public void SetupSpSupportBuff(Card owner, SpSupportData spSupportData, int numTurn, bool isResume)
    {
        // シナジースキルの保有者に対するバフ処理
        this.ApplySpBuffParam(owner.param.id, spSupportData, numTurn, isResume);

        // After the owner's own buffs, each SPSupportParamUp2 awake skill of the owner adds the
        // sp-support data of the character whose id is in the skill's param, applied through the
        // awake rules with the owner's turn limits.
        var awakeSkillList = owner.SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.SPSupportParamUp2);
        if ( awakeSkillList != null && awakeSkillList.Count > 0 )
        {
            foreach ( var skillData in awakeSkillList )
            {
                var charId = skillData.param;
                var spTargetSpSupportData = GameManager.I.SearchCharSpSupportData(charId);
                this.ApplySpAwakeBuffParam(owner, spTargetSpSupportData, numTurn, isResume);
            }
        }

        // シナジースキルのカード演出
        GameObject scene = this.CreateSpSupportEffect("EF_CH_SpecialSupport_2D_Face");
        if ( scene != null )
        {
            var sceneTransform = scene.transform;
            sceneTransform.parent = this.CardBody.transform;
            sceneTransform.localPosition = new Vector3( 0f, -11f, -3f );
            sceneTransform.localRotation = Quaternion.identity;
            sceneTransform.localScale = Vector3.one;
        }

        // カード演出ループ生成
        this.CreateSpSupportEffectLoop();
    }

    /// <summary>
    /// Keeps the looping face effects in line with the card's state and may be called repeatedly,
    /// since each loop is created only while its field is null.
    /// </summary>
    public void CreateSpSupportEffectLoop()
    {
        // Dead cards lose both loops and get none back.
        if (this.IsDead())
        {
            this.RemoveEffectSpSupportFaceLoop();
            this.RemoveEffectSpSupportFaceLoopMain();
            return;
        }

        // The main loop exists only while IsDancing is true; any other live state removes it.
        if (this.IsDancing())
        {
            if (this.m_effectSpSupportFaceLoopMain == null)
            {
                this.m_effectSpSupportFaceLoopMain = this.CreateSpSupportEffect("EF_CH_SpecialSupport_2D_Face_Loop_Main" );
                if (this.m_effectSpSupportFaceLoopMain != null)
                {
                    this.RegisterFaceEffect(this.m_effectSpSupportFaceLoopMain);
                    var mainTransform = this.m_effectSpSupportFaceLoopMain.transform;
                    mainTransform.parent = this.CardBody.transform;
                    mainTransform.localPosition = new Vector3( 0f, -11f, -3f );
                    mainTransform.localRotation = Quaternion.identity;
                    mainTransform.localScale = Vector3.one;
                }
            }
        }
        else
        {
            this.RemoveEffectSpSupportFaceLoopMain();
        }

        // The other loop is kept on every live card, dancing or not.
        if (this.m_effectSpSupportFaceLoopOther == null)
        {
            this.m_effectSpSupportFaceLoopOther = this.CreateSpSupportEffect( "EF_CH_SpecialSupport_2D_Face_Loop_Other" );
            if (this.m_effectSpSupportFaceLoopOther != null)
            {
                this.RegisterFaceEffect(this.m_effectSpSupportFaceLoopOther);
                var otherTransform = this.m_effectSpSupportFaceLoopOther.transform;
                otherTransform.parent = this.CardBody.transform;
                otherTransform.localPosition = new Vector3( 0f, -11f, -3f );
                otherTransform.localRotation = Quaternion.identity;
                otherTransform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Applies each buff entry of spSupportData to this card, recording userCardId as the source.
    /// Entries whose type maps to BuffType.Invalid are skipped.
    /// </summary>
    private void ApplySpBuffParam(long userCardId, SpSupportData spSupportData, int numTurn, bool isResume)
    {
        if ( spSupportData == null )
        {
            return;
        }

        List<SpBuffData> spBuffDataList = spSupportData.SpBuffDataList;
        if ( spBuffDataList == null || spBuffDataList.Count <= 0 )
        {
            return;
        }

        foreach ( SpBuffData spBuffData in spBuffDataList )
        {
            int ratioValue   = spBuffData.RatioValue;
            int ratioValue2  = spBuffData.RatioValue2;
            int ratioType    = spBuffData.RatioType;

            SPBUFFTYPE spBuffType = (SPBUFFTYPE)spBuffData.Type;
            // A Turn of -1 in the data marks an endless buff; stat-up entries then get turn -1
            // instead of numTurn.
            bool isEndless  = spBuffData.Turn == -1;
            BuffType  cardBuffType     = SpBuffTypeToCardBuffType( spBuffType );
            bool           isEnableOverride = IsEnableOverwriteSpBuff( spBuffType );

            if ( cardBuffType == BuffType.Invalid )
            {
                continue;
            }

            //Dev. Not enabled overwrite buff
            if ( ! isEnableOverride )
            {
                // HP and ATK stat-ups both become PowerUp buffs and are stacked via SetupBuff
                // rather than replacing an existing one; HP goes into value, ATK into value2.
                if ( spBuffType == SPBUFFTYPE.StatusUpHp )
                {
                    int value        = ratioValue;
                    int value2       = 0;
                    int spValue2     = ratioValue2;
                    int spTurn       = ! isEndless ? numTurn : -1;
                    bool isAttribute = true;

                    //Pre. value
                    float preHpRatio = Utils.CalcHpRatioForSpecialSkillWindow( this );

                    Buff newBuff  = SetupBuff( cardBuffType, value, ratioType,
                                                         31, spTurn, value2, isEndless,
                                                         -1, isAttribute, isResume, spValue2,
                                                         userCardId, false, false, false );
                    if ( newBuff == null )
                    {
                        continue;
                    }

                    if ( value > 0 )
                    {
                        // Current HP is raised right away by the bonus so the card does not show
                        // the raised maximum with an unchanged current value; AdjustHp afterwards
                        // brings it back into range.
                        this.param.currentHp += value;

                        //Pre. value
                        float postHpRatio = Utils.CalcHpRatioForSpecialSkillWindow( this );
                        this.NotifyObserverHPRatioChanged( preHpRatio, postHpRatio );
                    }

                    // Health, HP limits and the gauge are refreshed even for ATK, since PowerUp
                    // buffs feed into the card's health values.
                    ResetCardHealth();
                    this.param.AdjustHp();
                    UpdateHpGage();
                }
                else if ( spBuffType == SPBUFFTYPE.StatusUpAtk )
                {
                    int value        = 0;
                    int value2       = ratioValue;
                    int spValue2     = ratioValue2;
                    int spTurn       = ! isEndless ? numTurn : -1;
                    bool isAttribute = true;
                    Buff newBuff = SetupBuff( cardBuffType, value, ratioType,
                                                        31, spTurn, value2, isEndless,
                                                        -1, isAttribute, isResume, spValue2,
                                                        userCardId, false, false, false );
                    if ( newBuff == null )
                    {
                        continue;
                    }

                    ResetCardHealth();
                    this.param.AdjustHp();
                    UpdateHpGage();
                }

                // Stat-up entries never fall through to the replace-style setup below.
                continue;
            }

            //Dev. Already buffed
            Buff spParentBuff = SearchSpParentBuff( cardBuffType );
            if ( spParentBuff != null )
            {
                DestroyBuffDirect( spParentBuff, true, false );
            }
            Buff spChildBuff = SearchSpChildBuff( cardBuffType );
            if ( spChildBuff != null )
            {
                DestroyBuffDirect( spChildBuff, true, false );
            }

            //Dev. Setup buff
            SetupBuff( cardBuffType, ratioValue, ratioType, 31, numTurn, ratioValue2, false, -1, true, isResume , 0, userCardId, false, false, false);
        }
    }

    /// <summary>
    /// Awake-skill variant of ApplySpBuffParam: same type mapping and stat-up stacking, but turns
    /// are limited by the owner's support action info and replaceable buffs are kept as child buffs
    /// tied to the owner.
    /// </summary>
    private void ApplySpAwakeBuffParam( Card owner, SpSupportData spSupportData, int numTurn, bool isResume)
    {
        if (spSupportData == null)
        {
            return;
        }

        List<SpBuffData> spBuffDataList = spSupportData.SpBuffDataList;
        if ( spBuffDataList == null || spBuffDataList.Count <= 0 )
        {
            return;
        }

        foreach ( SpBuffData spBuffData in spBuffDataList )
        {
            int ratioValue   = spBuffData.RatioValue;
            int ratioValue2  = spBuffData.RatioValue2;
            int ratioType    = spBuffData.RatioType;

            SPBUFFTYPE spBuffType = (SPBUFFTYPE)spBuffData.Type;
            bool       isEndless  = spBuffData.Turn == -1;

            BuffType  cardBuffType = SpBuffTypeToCardBuffType( spBuffType );
            bool                     isEnableOverride = IsEnableOverwriteSpBuff( spBuffType );

            if ( cardBuffType == BuffType.Invalid)
            {
                continue;
            }

            //バフ効果時間が0未満になる場合は何もしない
            int sp_turn = 0;
            // Remaining turns are the data's turns minus those already elapsed. Example:
            // skillTurnMax 5, numTurn 3 gives 2 elapsed; Turn 4 gives min(5,4) - 2 = 2 turns; Turn
            // 1 gives -1 and the entry is skipped.
            UserDeckData.SpSupportActInfo spSupportActInfo = owner.param.GetSpSupportActionInfo();
            if ( (spSupportActInfo != null) && (spSupportActInfo.skillTurnMax >= numTurn))
            {
                int skillMaxTurn = spSupportActInfo.skillTurnMax;
                int preSkillTurn = skillMaxTurn - numTurn;
                int spTurn       = Mathf.Min( skillMaxTurn, spBuffData.Turn );
                sp_turn = Mathf.Min( spTurn - preSkillTurn, skillMaxTurn );
            }

            // Endless entries continue even though their computed sp_turn is negative, as do
            // entries whose info is null or whose skillTurnMax is below numTurn only if endless.
            if ( sp_turn <= 0 && !isEndless )
            {
                continue;
            }

            //Dev. Not enabled overwrite buff
            if (!isEnableOverride)
            {
                // Stat-up handling matches ApplySpBuffParam except the source id is the owner's
                // and the turn uses numTurn, not sp_turn.
                if (spBuffType == SPBUFFTYPE.StatusUpHp)
                {
                    int   value       = ratioValue;
                    int   value2       = 0;
                    int   spValue2     = ratioValue2;
                    int   spTurn       = ! isEndless ? numTurn : -1;
                    bool  isAttribute = true;

                    //Pre. value
                    float preHpRatio = Utils.CalcHpRatioForSpecialSkillWindow( this );

                    Buff newBuff  = SetupBuff( cardBuffType, value, ratioType,
                                                         31, spTurn, value2, isEndless,
                                                         -1, isAttribute, isResume, spValue2,
                                                         owner.param.id, false, false, false);
                    if ( newBuff == null )
                    {
                        continue;
                    }

                    if ( value > 0 )
                    {
                        this.param.currentHp += value;

                        //Pre. value
                        float postHpRatio = Utils.CalcHpRatioForSpecialSkillWindow( this );
                        this.NotifyObserverHPRatioChanged( preHpRatio, postHpRatio );
                    }

                    ResetCardHealth();
                    this.param.AdjustHp();
                    UpdateHpGage();
                }
                else if (spBuffType == SPBUFFTYPE.StatusUpAtk)
                {
                    int   value       = 0;
                    int   value2      = ratioValue;
                    int   spValue2    = ratioValue2;
                    int   spTurn      = ! isEndless ? numTurn : -1;
                    bool  isAttribute = true;
                    Buff newBuff = SetupBuff( cardBuffType, value, ratioType,
                                                        31,spTurn, value2, isEndless, -1,
                                                        isAttribute, isResume, spValue2,
                                                        owner.param.id, false, false, false );

                    if ( newBuff == null )
                    {
                        continue;
                    }

                    ResetCardHealth();
                    this.param.AdjustHp();
                    UpdateHpGage();
                }

                continue;
            }

            //Dev. Already buffed
            Buff spParentBuff = this.SearchSpParentBuff(cardBuffType);
            if (spParentBuff != null)
            {
                // カード演出を解除してもらう必要があるので基本系の処理を呼び出す
                if (spParentBuff.spSupportUserCardId != owner.param.id)
                {
                    DestroyBuffsByUserCardID(spParentBuff.spSupportUserCardId, cardBuffType);
                }
            }

            // Any child of this type is reused regardless of its source, then reassigned to this
            // owner with the data's values and sp_turn, so repeated calls update one child instead
            // of adding more.
            Buff spChildBuff = this.SearchSpChildBuff(cardBuffType);
            if (spChildBuff == null)
            {
                spChildBuff = SetupBuff( cardBuffType, ratioValue, ratioType,
                                         31, sp_turn,ratioValue2, false, -1,
                                         true, isResume, 0, owner.param.id, true, false, false );
            }
            if (spChildBuff != null)
            {
                spChildBuff.value   = ratioValue;
                spChildBuff.value2  = ratioValue2;
                spChildBuff.valueType = ratioType;
                spChildBuff.turn    = sp_turn;
                spChildBuff.spSupportUserCardId = owner.param.id;
                spChildBuff.isSpSupportChild = true;
            }
        }
    }

    /// <summary>
    /// Maps sp-support buff types to card buff types; both stat-up types map to PowerUp and any
    /// unlisted type yields Invalid, which callers skip.
    /// </summary>
    public static BuffType SpBuffTypeToCardBuffType(SPBUFFTYPE type)
    {
        BuffType result = BuffType.Invalid;
        switch (type)
        {
        case SPBUFFTYPE.AtkUpBoost:
            result = BuffType.AttackBoost;
            break;
        case SPBUFFTYPE.Guard:
            result = BuffType.Guard;
            break;
        case SPBUFFTYPE.Regeneration:
            result = BuffType.Regeneration;
            break;
        case SPBUFFTYPE.StatusGuard:
            result = BuffType.StatusGuard;
            break;
        case SPBUFFTYPE.Reraise:
            result = BuffType.Reraise;
            break;
        case SPBUFFTYPE.StatusUpHp:
            result = BuffType.PowerUp;
            break;
        case SPBUFFTYPE.StatusUpAtk:
            result = BuffType.PowerUp;
            break;
        }

        return result;
    }

    //上書きを有効にするか
    public static bool IsEnableOverwriteSpBuff(SPBUFFTYPE _t)
    {
        // Only the two stat-up types are stacked; every other type replaces the existing buff.
        switch (_t)
        {
        case SPBUFFTYPE.StatusUpHp:
        case SPBUFFTYPE.StatusUpAtk:
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first sp-support buff of the type that is not a child, or null when the list is
    /// null or empty.
    /// </summary>
    private Buff SearchSpParentBuff(BuffType targetType)
    {
        if (this.buffs == null || this.buffs.Count == 0)
        {
            return null;
        }

        foreach (Buff buff in this.buffs)
        {
            if (buff.IsSpSupportBuff() == false)
            {
                continue;
            }

            if (buff.type != targetType)
            {
                continue;
            }

            if (buff.IsChildBuff())
            {
                continue;
            }

            return buff;
        }
        return null;
    }

    /// <summary>
    /// Returns the first non-parent sp-support buff of the type; ownerId -1 accepts any source, any
    /// other value must match spSupportUserCardId.
    /// </summary>
    private Buff SearchSpChildBuff(BuffType targetType, Int64 ownerId = -1)
    {
        if (this.buffs == null || this.buffs.Count == 0)
        {
            return null;
        }

        foreach (Buff buff in this.buffs)
        {
            if (buff.IsSpSupportBuff() == false)
            {
                continue;
            }

            if ( buff.type != targetType )
            {
                continue;
            }

            if ( buff.IsParentBuff() )
            {
                continue;
            }

            if ( ownerId != -1 && ownerId != buff.spSupportUserCardId )
            {
                continue;
            }

            return buff;
        }
        return null;
    }

    /// <summary>
    /// True when any buff on this card is an sp-support buff.
    /// </summary>
    private bool HasSpBuff()
    {
        if (this.buffs == null || this.buffs.Count == 0)
        {
            return false;
        }

        foreach (Buff buff in this.buffs)
        {
            if (buff.IsSpSupportBuff())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ends this card's sp-support skill: removes its SpSupport buff and loop, strips buffs it
    /// granted from every card, then restores loops where sp buffs remain. Does nothing without a
    /// SpSupport buff.
    /// </summary>
    private void RemoveSpSupportBuffWithOtherCards()
    {
        var buff = this.GetBuff(BuffType.SpSupport);
        if (buff == null)
        {
            return;
        }

        //Dev. Remove sp-buff
        this.DestroyBuff(BuffType.SpSupport, true);

        // Called after the buff is gone so RemoveEffectSpSupportFaceLoop also removes the main
        // loop.
        this.RemoveEffectSpSupportFaceLoop();

        //Dev. Except of self : Remove cardEffect, Remove child card-buff
        DeckManager deckManager = DeckManager.GetInstance();
        if (deckManager != null)
        {
            Int64 userCardId = this.param.id;

            var cardListAllCache = deckManager.GetCardListAll();
            // GetCardListAll covers every card, so buffs from this card's id are removed
            // everywhere.
            foreach (var card in cardListAllCache)
            {
                card.RemoveEffectSpSupportFaceLoop();
                card.DestroyBuffsByUserCardID(userCardId);
            }

            var cardList = deckManager.GetCardList();
            foreach (var card in cardList)
            {
                // The check is made on this card's buffs, and loops are recreated only for cards
                // from GetCardList.
                if (this.HasSpBuff())
                {
                    card.CreateSpSupportEffectLoop();
                }
            }
        }
    }

    /// <summary>
    /// The other loop is always removed; the main loop is kept while this card still holds a
    /// SpSupport buff.
    /// </summary>
    public void RemoveEffectSpSupportFaceLoop()
    {
        if (this.m_effectSpSupportFaceLoopOther != null)
        {
            this.UnRegisterFaceEffect(this.m_effectSpSupportFaceLoopOther);
            Destroy(this.m_effectSpSupportFaceLoopOther);
            this.m_effectSpSupportFaceLoopOther = null;
        }

        if (this.GetBuff(BuffType.SpSupport) == null)
        {
            this.RemoveEffectSpSupportFaceLoopMain();
        }
    }

    private void RemoveEffectSpSupportFaceLoopMain()
    {
        if (this.m_effectSpSupportFaceLoopMain != null)
        {
            this.UnRegisterFaceEffect(this.m_effectSpSupportFaceLoopMain);
            Destroy(this.m_effectSpSupportFaceLoopMain);
            this.m_effectSpSupportFaceLoopMain = null;
        }
    }

    /// <summary>
    /// Destroys every sp-support buff whose type is in buffTypeList, then refreshes the loops.
    /// </summary>
    private void DestroySpSupportBuffByCurse(List<BuffType> buffTypeList)
    {
        if (buffTypeList == null)
        {
            // A null list is treated as empty, so no buff is destroyed but the loops are still
            // updated.
            buffTypeList = new List<BuffType>();
        }

        // Targets are gathered first and destroyed in a second pass because destroying during the
        // foreach over this.buffs could change the list being enumerated.
        List<Buff> destroyTargetList = new List<Buff>();

        foreach (var buff in this.buffs)
        {
            if (!buff.IsSpSupportBuff() || !buffTypeList.Contains(buff.type))
            {
                continue;
            }

            destroyTargetList.Add(buff);
        }

        foreach (var buff in destroyTargetList)
        {
            this.DestroyBuffDirect(buff, true, false);
        }

        RemoveEffectSpSupportFaceLoop();
    }
}
