/*
 * Handles an enemy's angry mode, its attribute changes, and raid-boss work such as appear
 * animations and the save and restore of state on reconnect. Angry logic is handed to the ai
 * object: SetupAngryMode asks ai whether the timing is right and sets the mode. Outside defender
 * and single-3D battles it then runs ShowAngryMode, which reddens the HP gauge, loops a red color
 * tween on the card and spawns an aura and a text effect. Attribute changes go to QuizManager and
 * RaidEnemyCtrl in defender or single-3D battles, and otherwise spawn a local element-change
 * effect. MakeRaidSyncEnemyData captures HP, turn, stun, state, buffs, AI variables and part data,
 * and RestoreRepopEnemyModel and RestoreRaidEnemyState apply such a snapshot back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Enemy : Character{
    /// <summary>
    /// Ends absolute defense by clearing the flag and the shader property, then picks a shader.
    /// Rarity 11 or higher swaps shaders on both EnemyCard and LegendEnemyCard, lower rarity swaps
    /// only EnemyCard, and attr -1 falls back to ResetShader. The flag is cleared before the angry
    /// color setup runs, because that setup branches on IsAbsoluteDefense.
    /// </summary>
    protected void CancelAbsoluteDefense()
    {
        m_isAbsoluteDefense = false;
        EnemyCard.renderer.material.SetFloat( PROPERTY_ABSOLUTE_DEFENSE, 0 );
        if( param.attr != -1 )
        {
            // Rarity 11 and above draws through LegendEnemyCard, so that renderer also has its
            // defense property cleared and its shader swapped.
            if( param.rarity >= 11 )
            {
                EnemyCard.renderer.material.shader = Shader.Find( "Mobile/Unlit (Supports Lightmap)" );
                LegendEnemyCard.renderer.material.SetFloat( PROPERTY_ABSOLUTE_DEFENSE, 0 );                
                LegendEnemyCard.renderer.material.shader = Shader.Find( "Custom/CardChara" );
            }
            else
            {
                EnemyCard.renderer.material.shader = Shader.Find( "Custom/CardChara" );
            }            
        }
        else
        {
            ResetShader();
        }

        // 怒り状態攻撃の場合は狂化設定を行う
        if( IsAngryMode() )
        {
            SetupAngryColorAnimation();
        }

        Object.Destroy( m_effectAbsoluteDefense );
    }

    //Public関数
    //狂化状態判定
    public bool IsAngryMode()
    {
        // With no ai attached, the enemy never counts as angry.
        if( ai == null ) return false;
        return ai.isAngryMode;
    }

    // 狂化のタイミングかを調べる
    public bool CheckAngryModeTiming( bool canShowInfo = false )
    {
        // Returns false without ai, which SetupAngryMode relies on before it calls
        // ai.SetAngryMode.
        if( ai == null ) return false;

        return ai.CheckAngryModeTiming( canShowInfo );
    }
    public void DisplayAngryInfoWindow( string text, bool canShowPreAngryText, EnemyAIData.ToAngryType angryType = EnemyAIData.ToAngryType.None )
    {
        // The count effect is parented to this enemy at its local origin, and the text windows
        // follow from the coroutine.
        GameObject obj = Instantiate( Resources.Load( "Prefabs/Battle/Effect/AngryCountEffect" ) as GameObject ) as GameObject;
        Transform objTrans = obj.transform;
        objTrans.parent = transform;
        objTrans.localPosition = Vector3.zero;
        StartCoroutine( UpdateAngryInfoWindow( text, canShowPreAngryText, angryType ) );
    }
    private IEnumerator UpdateAngryInfoWindow( string text, bool canShowPreAngryText, EnemyAIData.ToAngryType angryType )
    {
        string remainText = string.Empty;

        // MoreChain uses the chain template. Both turn types and any other type, including None,
        // use the turn template. In each case text is formatted into the localized string.
        switch( angryType )
        {
        case EnemyAIData.ToAngryType.MoreTotalTurn:
        case EnemyAIData.ToAngryType.MoreBattleTurn:
            remainText = string.Format( GameString.GetString( "ANGRY_REMAIN_TURN" ), text );
            break;
        case EnemyAIData.ToAngryType.MoreChain:
            remainText = string.Format( GameString.GetString( "ANGRY_REMAIN_CHAIN" ), text );
            break;
        default:
            remainText = string.Format( GameString.GetString( "ANGRY_REMAIN_TURN" ), text );
            break;
        }
        
        // With the pre-angry text, the first-action window shows, then after 1 second the long
        // window shows the remaining count. Without it, only the long window appears.
        if( canShowPreAngryText )
        {
            CreateAngryInfoWindow( GameString.GetString( "ANGRY_FIRST_ACTION_TEXT" ), "AngryInfoWindow" );
            yield return new WaitForSeconds( 1.0f );
            CreateAngryInfoWindow( remainText, "AngryInfoWindowLong" );
        }
        else
        {
            CreateAngryInfoWindow( remainText, "AngryInfoWindowLong" );
        }
        
        // Runs after either branch, so ai is told the pre-angry text stage is done whether or not
        // it was shown.
        if( ai != null ) ai.DisableShowPreAngryText();
    }
    private void CreateAngryInfoWindow( string text, string animationName )
    {
        GameObject obj = Instantiate( Resources.Load( "Prefabs/Battle/Effect/AngryInfoWindow" ) as GameObject ) as GameObject;
        // The window component is added at runtime to the loaded prefab and placed relative to
        // this enemy's transform.
        EnemyAngryInfoWindow preview = obj.AddComponent<EnemyAngryInfoWindow>();

        if( preview != null )
        {
            preview.Initialize( transform, text, animationName );
        }
    }
    
    //狂化状態移行
    public void SetupAngryMode()
    {
        // Because CheckAngryModeTiming returns false when ai is null, ai is never null at the
        // SetAngryMode call below.
        if( !CheckAngryModeTiming() )
        {
            return;
        }
        ai.SetAngryMode( true );

        GameManager gameManager = GameManager.I;
        // In defender or single-3D battles the angry state is set, but the local effects in
        // ShowAngryMode are skipped.
        if( gameManager.IsDefender() || gameManager.IsSingle3dBattle() )
        {
            return;
        }

        ShowAngryMode( false );
    }
    //怒り保存から復帰
    public void ResumeAngryMode()
    {
        if( ai == null )
        {
            return;
        }

        // ai restores its own state first, so isAngryMode below reflects the saved data.
        ai.OnResume();

        if( ai.isAngryMode )
        {
            // Angry mode is set again only when the first angry attack was in progress.
            // ShowAngryMode(true) then restores visuals without the voice or the aura.
            if( ai.data.isFirstAngryAttacking == true )
            {
                ai.SetAngryMode( true );
            }

            ShowAngryMode( true );
        }
    }
    //怒り開始処理
    public void OnAngry()
    {
        // Acts only on the turn right after the enemy became angry. The just-angry flag is reset
        // whether or not the turn count changed.
        if( ai.IsAngryJust() )
        {
            int turn = ai.AngryNumFirstTurn;
            if( turn > 0 )
            {
                // Under Slowly, the slowdown part is removed before adding the angry turn. For
                // example, currentTurn 5 and additionalTurn 3 give diff 2, so currentTurn becomes
                // 3 and then 5 with an angry turn of 2. When diff is 0 or less, nothing is
                // subtracted.
                if( IsAbnormalStatus( Status.Slowly ) )
                {
                    // 鈍足の時は通常の値として鈍足をかける前の値を取得する
                    int diff = param.currentTurn - param.additionalTurn;
                    if( diff > 0 ) param.currentTurn -= diff;

                    param.currentTurn += turn;
                }
                else
                {
                    // Without Slowly, the countdown is replaced outright by the angry first-turn
                    // value.
                    param.currentTurn = turn;
                }

                // The displayed turn number is refreshed and pulsed after either branch changes
                // it.
                RefreshAttackTurnSpr();
                PlayAttackTurnScaleAnimation();
            }

            // 怒り直後の行動終了
            ai.ResetAngryJustFlag();
        }
    }
    //怒り状態のエフェクトと色変えを再生
    protected virtual void ShowAngryMode( bool isResume )
    {
        exSprite hpGaugeSprite = GetHpGaugeObject().GetComponent<exSprite>();
        // Multi-gauge enemies keep their gauge colors, and only a single gauge is switched to red.
        if (!IsMultiHpGauge())
        {
            SetGaugeSprite( hpGaugeSprite, HP_GAUGE_NO.RED );
        }

        // On resume the sub-attribute card texture is applied again. On a fresh change the angry
        // voice plays instead.
        if( isResume )
        {
            SetSubAttrCardImage();
        }

        if( !isResume )
        {
            Speak( CardVoiceConsts.Kind.E_ANGRY, false, 0, null );
        }

        // 怒り状態の色設定を行う
        SetupAngryColorAnimation();

        // 変身後の属性アイコンも血の色にする
        Color angryColor = new Color( DEFAULT_CAMSHAKE_RANGE, 0, 0 );
        float animationTime = 1.0f;

        // For attr -1 the attribute icon ping-pongs between black and the angry color, taking 1
        // second each way, with no end.
        if( param.attr == -1 )
        {
            iTween.ValueTo( m_changeAttrIconTrans.gameObject, iTween.Hash(
                "from",       0.0f,
                "to",         1.0f,
                "time",       animationTime,
                "easetype",   iTween.EaseType.easeInOutSine,
                "looptype",   iTween.LoopType.pingPong,
                "onupdate",   (System.Action<float>)(( val ) => {
                    m_changeAttrIconTrans.renderer.material.color = Color.Lerp( Color.black, angryColor, val );
                }),
                "includechildren", false,
                "absoluteapply", true
            ));
        }

        //怒り状態開始時のエフェクト
        if( !isResume )
        {
            // The aura is parented to the enemy at local y -1.5 and destroyed after 2.6 seconds.
            // IsFinishAngryEffect reads angryEffect, which compares equal to null once Unity has
            // destroyed it.
            angryEffect = Instantiate( Resources.Load( "Prefabs/Battle/Effect/enemy/eff_enemy_aura_angry" ) ) as GameObject;
            angryEffect.transform.parent = transform;
            Utils.InitTransform( angryEffect.transform );
            angryEffect.transform.localPosition = new Vector3( 0, -1.5f, 0 );
            // The special big attack sound is skipped while the big attack sound is already
            // playing, so the two do not stack.
            if (!SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Atk_F_Big))
            {
                SoundManager.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Big);
            }
            Destroy( angryEffect, 2.6f );

            // The angry-mode label appears through the skill-name effect and is removed after 1
            // second.
            GameObject effBattleTxt = Instantiate( Resources.Load( "Prefabs/Battle/Effect/enemy/EnemySkillName" ) ) as GameObject;
            EnemySkillEffect effAngryTxt = effBattleTxt.GetComponent<EnemySkillEffect>();
            effAngryTxt.SetTarget( transform );
            effAngryTxt.SetText( GameString.GetString( "ENEMY_ANGRY_MODE" ) );
            Destroy( effAngryTxt.gameObject, 1.0f );
        }
        
        // The observer is told about the angry state for both fresh and resumed cases, with
        // isResume passed through.
        EnemyManager.GetInstance().StateObserver.Update(this, State.Angry, isResume);
    }
    public void SetupAngryColorAnimation()
    {
        // Tweens EnemyCard below rarity 11 and LegendEnemyCard otherwise, looping ping-pong
        // between the current color and the angry color every second.
        Color angryColor = new Color( DEFAULT_CAMSHAKE_RANGE, 0, 0 );
        float animationTime = 1.0f;
        if( param.rarity < 11 )
        {
            // Existing tweens on the card are stopped first, so a repeat call, such as from
            // CancelAbsoluteDefense, does not stack a second color loop.
            iTween.Stop( EnemyCard );
            // 地の時は色反転マテリアルに切り替えて、黒(地の属性属性色)から
            // 赤に近づくように処理を行う
            if( !IsAbsoluteDefense() && param.attr != -1 )
            {
                // The material is taken, changed and assigned back, and the ColorTo below then
                // targets _Color on it.
                Material mtr = EnemyCard.renderer.material;
                mtr.shader = Shader.Find( "Custom/CardCharaAdd" );
                mtr.color = Color.black;
                EnemyCard.renderer.material = mtr;
                iTween.ColorTo(EnemyCard, iTween.Hash(
                    "color",      angryColor,
                    "namedcolorvalue", "_Color",
                    "time",       animationTime,
                    "easetype",   iTween.EaseType.easeInOutSine,
                    "looptype",   iTween.LoopType.pingPong,
                    "includechildren", false,
                    "absoluteapply", true
                ));
            }
            else
            {
                iTween.ColorTo(EnemyCard, iTween.Hash(
                    "color",      angryColor,
				    "namedcolorvalue", "_TintColor",
				    "time",       animationTime,
				    "easetype",   iTween.EaseType.easeInOutSine,
				    "looptype",   iTween.LoopType.pingPong,
				    "includechildren", false,
				    "absoluteapply", true
                ));
            }
        }	
        else
        {
            iTween.Stop( LegendEnemyCard );
            // Same split as the lower-rarity branch, but it uses the legend card and the legend
            // shader.
            if( !IsAbsoluteDefense() && param.attr != -1 )
            {
                LegendEnemyCard.renderer.material.shader = Shader.Find( "Custom/EnemyLegendCard" );
                LegendEnemyCard.renderer.material.color = Color.black;
                iTween.ColorTo(LegendEnemyCard, iTween.Hash(
                    "color",      angryColor,
                    "namedcolorvalue", "_Color",
                    "time",       animationTime,
                    "easetype",   iTween.EaseType.easeInOutSine,
                    "looptype",   iTween.LoopType.pingPong,
                    "includechildren", false,
                    "absoluteapply", true
                ));
            }
            else
            {
                iTween.ColorTo(LegendEnemyCard, iTween.Hash(
				    "color",      angryColor,
				    "namedcolorvalue", "_TintColor",
				    "time",       animationTime,
				    "easetype",   iTween.EaseType.easeInOutSine,
				    "looptype",   iTween.LoopType.pingPong,
				    "includechildren", false,
				    "absoluteapply", true
                ));
            }
        }
    }

    // 怒り状態の演出が完了しているかを調べる
    public bool IsFinishAngryEffect()
    {
        // True once the aura created in ShowAngryMode is gone, and also when no aura was ever
        // created.
        return ( angryEffect == null );
    }

    // カード変更チェック
    public bool CheckChangeAttr()
    {
        // A card change is allowed only once: the enemy must be alive, not already changed, angry,
        // and have ai data with an angryAttr other than -1.
        if( IsDead() || m_IsAlreadyChangedCards )
        {
            return false;
        }

        if( !IsAngryMode() )
        {
            return false;
        }

        if( ai == null || ai.data == null )
        {
            return false;
        }

        if( ai.data.angryAttr == -1 )
        {
            return false;
        }

        return true;
    }

    public bool CheckFirstAngryAttack()
    {
        // True only for a living, angry enemy whose ai enables the first angry AI.
        if( IsDead() ) 
        {
            return false;
        }

        if( !IsAngryMode() )
        {
            return false;
        }
        
        if (ai == null)
        {
            return false;
        }
        
        if( ai.IsEnableFirstAngryAI() )
        {
            return true;
        }

        return false;
    }
    
    // 状況によって属性変更
    public bool ChangeAngryAttr()
    {
        // Returns true when an attribute change was carried out or requested.
        bool result = false;

        
        // Both branches copy the new attr into initAttr, so a later RestoreInitAttr finds no
        // difference and leaves the angry attribute in place.
        if( ai != null && ai.data.angryAttr != -1 )
        {
            param.attr = ai.data.angryAttr;

            GameManager gameManager = GameManager.I;
            // In defender or single-3D battles the change, the card effect and the aura are handed
            // to QuizManager and RaidEnemyCtrl, and the result is always true.
            if( gameManager.IsDefender() || gameManager.IsSingle3dBattle() )
            {
                param.initAttr = param.attr;

                // クイズビューに属性チェンジをリクエスト
                QuizManager.GetInstance().ChangeEnemyAttr( RaidEnemyCtrl.enemyIndex, param.attr, 0 );  // 属性チェンジを指示

                // 属性チェンジ
                RaidEnemyCtrl.ChangeAttr( param.attr );

                // カード変更演出
                RaidEnemyCtrl.ShowChangeAttrEffect();

                // オーラ
                RaidEnemyCtrl.ShowAngryAura();
                
                result = true;
            }
            else
            {
                param.initAttr = param.attr;
                // Locally, the effect spawns and true is returned only while the card texture has
                // not yet been changed.
                if( !m_IsAlreadyChangedCards )
                {
                    // 属性変更エフェクト生成
                    CreateChangeAttrEffect( param.attr );
                    result = true;
                }
            }
        }

        return result;
    }

    private void CreateChangeAttrEffect( int attr )
    {
        string baseEnemyEffPath = "Prefabs/Battle/Effect/enemy/";

        GameObject changeAttrEffect;

        // Attributes 0 to 4 each map to one element-change prefab. Any other value creates
        // nothing.
        switch( attr )
        {
        case 0:
            changeAttrEffect = Instantiate( Resources.Load( baseEnemyEffPath + "eff_enemy_ElementChangeFire" ) ) as GameObject;
            break;
        case 1:
            changeAttrEffect = Instantiate( Resources.Load( baseEnemyEffPath + "eff_enemy_ElementChangeWater" ) ) as GameObject;
            break;
        case 2:
            changeAttrEffect = Instantiate( Resources.Load( baseEnemyEffPath + "eff_enemy_ElementChangeThunder" ) ) as GameObject;
            break;
        case 3:
            changeAttrEffect = Instantiate( Resources.Load( baseEnemyEffPath + "eff_enemy_ElementChangeDark" ) ) as GameObject;
            break;
        case 4:
            changeAttrEffect = Instantiate( Resources.Load( baseEnemyEffPath + "eff_enemy_ElementChangeLight" ) ) as GameObject;
            break;
        default:
            changeAttrEffect = null;
            break;
        }
        if( changeAttrEffect != null )
        {
            Transform effTrans = changeAttrEffect.transform;
            // The effect is parented to the card and offset slightly along z from it.
            effTrans.parent = EnemyCard.transform;
            effTrans.localPosition = new Vector3( 0, 0, -0.1f );
        }
    }

    public void SetSubAttrCardImage()
    {
        // This runs at most once: it does nothing when there is no sub-attribute texture, and it
        // sets m_IsAlreadyChangedCards at the end, which CheckChangeAttr and ChangeAngryAttr also
        // check.
        if( param.middleSubAttrTexture == null ) return;
        if( m_IsAlreadyChangedCards ) return;

        if( param.rarity < 11 )
        {
            // For lower rarity the first material slot of EnemyCard gets the texture. The legend
            // card uses its main material.
            EnemyCard.renderer.materials[0].mainTexture = param.middleSubAttrTexture;
        }
        else
        {
            LegendEnemyCard.renderer.material.mainTexture = param.middleSubAttrTexture;
        }

        m_IsAlreadyChangedCards = true;
    }

    // AI側に見て怒り属性を所持しているかを返す
    public bool HasAngryAttrByAI()
    {
        bool result = false;

        // Checks ai and ai.data for null before reading angryAttr, so it is usable when no AI is
        // attached.
        if( ai != null && ai.data != null && ai.data.angryAttr != -1 )
        {
            result = true;
        }

        return result;
    }

    // スキル[属性変化]で使用する属性の変更
    public bool ChangeAttr( int newAttr, float _time )
    {
        // Returns false when the attribute is unchanged. Otherwise the old value goes into
        // initAttr, and the remote views are told only in defender or single-3D battles. True is
        // returned either way.
        if( param.attr != newAttr )
        {
            param.initAttr = param.attr;
            param.attr = newAttr;

            GameManager gameManager = GameManager.I;
            if( gameManager.IsDefender() || gameManager.IsSingle3dBattle() )
            {
                QuizManager.GetInstance().ChangeEnemyAttr( RaidEnemyCtrl.enemyIndex, param.attr, _time );  // 属性チェンジを指示
                RaidEnemyCtrl.ChangeAttr( param.attr );
            }

            return true;
        }
        return false;
    }

    public void RestoreInitAttr( float time )
    {
        if( param == null ) return;

        // Restoring goes through ChangeAttr, which moves the current value into initAttr. For
        // example, attr 2 with initAttr 0 ends as attr 0 with initAttr 2.
        if( param.attr != param.initAttr )
        {
            ChangeAttr( param.initAttr, time );
        }
    }

    public void ForceChangeAttr( int newAttr, float _time )
    {
        // Like ChangeAttr, but it always notifies QuizManager and RaidEnemyCtrl whatever the
        // battle mode, and it returns nothing.
        if( param.attr != newAttr )
        {
            param.initAttr = param.attr;
            param.attr = newAttr;

            QuizManager.GetInstance().ChangeEnemyAttr( RaidEnemyCtrl.enemyIndex, newAttr, _time );  // 属性チェンジを指示
            RaidEnemyCtrl.ChangeAttr( param.attr );
        }
    }

    //ダメージ倍率
    private void ChangeDamageRate(float _rate)
    {
        m_damageRate = _rate;
    }

    /* ==============================================================================
     * 攻撃に対してのバフ消し
     * ==============================================================================
     * dispelStatusBitFlag
     *   消すバフの種類フラグ
     *   Status のビット演算フラグで指定する
     */
    public void OnAttackDispel(int dispelStatusBitFlag, Card _card = null)
    {
        //エフェクト
        GameObject effDispel = Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_enemy_dispell")) as GameObject;
        // Timeline: the dispel effect and first sound start at once and the effect is removed at 4
        // seconds. The second sound plays at 1.3 seconds and the buffs are dispelled at 1.6
        // seconds.
        effDispel.transform.parent = transform;
        effDispel.transform.localPosition = new Vector3(0, 0, -0.1f);
        SoundManager.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
        Destroy(effDispel, 4.0f);

        //デバフを消します
        StartCoroutine( DispelEffectSecondSound( 1.3f ) );
        StartCoroutine(DelaySetDispel(1.6f, dispelStatusBitFlag, _card));
    }

    private IEnumerator DispelEffectSecondSound( float delayTime )
    {
        yield return new WaitForSeconds( delayTime );
        SoundManager.GetInstance().PlaySE( SoundManager.SE.Evolution, 6 );
    }

    private IEnumerator DelaySetDispel(float delayTime, int dispelStatusBitFlag, Card _card)
    {
        yield return new WaitForSeconds(delayTime);
        // dispelStatusBitFlag is passed as is. The skill counter check runs only when an attacking
        // card was supplied.
        SetDispel(dispelStatusBitFlag);

        if (_card != null)
        {
            CheckSkillCounter(_card, SkillData.Type.Dispel);
        }
    }

    //色を合成してくれるメソッドです
    private void OnUpdateSendMulBGColor(Color col)
    {
        // Writes the given color into the GameManager multiply background color. The add-color
        // handler and its completion reset follow the same pattern.
        GameManager.GetInstance().mulBGColor = col;
    }
    private void OnUpdateSendAddBGColor(Color col)
    {
        GameManager.GetInstance().addBGColor = col;
    }

    private void OnCompleteSendDefaultAddBGColor()
    {
       GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;
    }

    public bool IsStunIn()
    {
        // Stun state for raids is read from RaidEnemyCtrl.
        return RaidEnemyCtrl.IsStunIn();
    }

    public void RaidSetupReconnect( RaidReconnectSyncData.RaidSyncEnemyData syncEnemyData )
    {
        // A null snapshot is treated as a living enemy with no external animation list to apply.
        if( syncEnemyData != null )
        {
            RaidEnemyCtrl.ApplyExternalAnimationNameList( syncEnemyData.exAnimNameList );
        }

        RaidEnemyCtrl.PlayAnimation( RaidBaseCharacter.AnimationType.Idle );
        // NPC supporters that are not attack targets use their own dead-state update. In both
        // cases the boss-appear completion runs at the end.
        if( RaidEnemyCtrl.IsNpcSupporterNonAttackTarget() )
        {
            UpdateDidRaidDeadProductForNpc( syncEnemyData != null && syncEnemyData.isDead );
        }
        else
        {
            UpdateDidRaidDeadProduct( syncEnemyData != null && syncEnemyData.isDead );
        }

        OnBossApperFinished();
    }

    // レイドボス出現処理
    public void SetupAppearRaidBoss()
    {
        // Started by name, so it can be stopped with StopCoroutine using the same string.
        StartCoroutine( "AppearRaidBoss" );
    }
    private IEnumerator AppearRaidBoss()
    {
        RaidEnemyCtrl.PlayAnimation( RaidBaseCharacter.AnimationType.Appear );

        // Polls at the end of each frame until the Appear animation stops, then crossfades to Idle
        // and finishes the appearance.
        while( true )
        {
            if( !RaidEnemyCtrl.IsPlaying( RaidBaseCharacter.AnimationType.Appear ) )
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        RaidEnemyCtrl.CrossFade( RaidBaseCharacter.AnimationType.Idle, DEFAULT_CAMSHAKE_RANGE );

        OnBossApperFinished();
    }

    // レイド再生
    public void PlayRaidAnimation( int _type, bool isIdle, System.Action _act )
    {
        // The int argument is cast directly to RaidBaseCharacter.AnimationType.
        StartCoroutine( OnPlayRaidAnimation( (RaidBaseCharacter.AnimationType)_type, isIdle, _act ) );
    }

    private IEnumerator OnPlayRaidAnimation( RaidBaseCharacter.AnimationType _type, bool isIdle, System.Action _act )
    {
        RaidEnemyCtrl.PlayAnimation( _type );

        // Waits frame by frame until the requested animation stops playing.
        while( true )
        {
            if( !RaidEnemyCtrl.IsPlaying( _type ) )
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        if( isIdle )
        {
            RaidEnemyCtrl.CrossFade( RaidBaseCharacter.AnimationType.Idle, DEFAULT_CAMSHAKE_RANGE );
        }

        // アニメーション終わったら、デリゲートメソッドを使いHPゲージを動かす
        if( _act != null )
        {
            _act();
        }
    }

    public void PlayRaidChangeStateEffect()
    {
        // The effect name comes from the current enemy state. A null or empty name leaves any
        // existing effect untouched.
        if( m_enemyStateCtrl != null )
        {
            // 現在の状態からキー名から変身演出再生用のエフェクト名を取得する
            string effName = m_enemyStateCtrl.GetCurChangeEffectName();            
            if( !string.IsNullOrEmpty( effName ) )
            {
                // Only one change-state effect is kept, so the previous one is destroyed before
                // the new one is created.
                if( m_effStateObj != null )
                {
                    // 前に再生したエフェクトは消す
                    Destroy( m_effStateObj );
                }

                // 現在の状態から指定された演出再生
                m_effStateObj = Instantiate( Resources.Load( "Prefabs/" + effName ) ) as GameObject;

                if( m_effStateObj != null )
                {
                    m_effStateObj.transform.parent = RaidEnemyCtrl.GetRaidShadowTrans();
                    m_effStateObj.transform.localPosition = Vector3.zero;
                    m_effStateObj.transform.rotation = Quaternion.identity;

                    // The inverse of the parent's lossy scale cancels that scale. For example, a
                    // parent scale of 2 gives a local scale of 0.5 and a world scale of 1.
                    m_effStateObj.transform.localScale =
                        new Vector3(
                            1.0f / m_effStateObj.transform.parent.lossyScale.x,
                            1.0f / m_effStateObj.transform.parent.lossyScale.y,
                            1.0f / m_effStateObj.transform.parent.lossyScale.z );
                }
            }
        }
    }

    public void DestroyRaidChangeStateEffect()
    {
        if( m_effStateObj != null )
        {
            // The reference is cleared so a later PlayRaidChangeStateEffect sees no stale effect.
            Destroy( m_effStateObj );
            m_effStateObj = null;
        }
    }

    void OnEnable()
    {
        // The separate enemy model follows this component's enable and disable state.
        if (m_enemyModel != null)
        {
            m_enemyModel.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (m_enemyModel != null)
        {
            m_enemyModel.SetActive(false);
        }
    }

    public void SetActiveRaidBoss(bool isActive)
    {
        if (m_enemyModel != null)
        {
            m_enemyModel.SetActive(isActive);
        }
    }

    public RaidReconnectSyncData.RaidSyncEnemyData MakeRaidSyncEnemyData()
    {
        // Builds the reconnect snapshot from the current param, stun, attribute, AI and state
        // data.
        RaidReconnectSyncData.RaidSyncEnemyData syncData = new RaidReconnectSyncData.RaidSyncEnemyData();

        syncData.hp = param.currentHp;
        syncData.curTurn = param.currentTurn;
        syncData.stun = GetStun();
        syncData.restStun = (int)StunTurn;
        syncData.stunMagnification = StunMagnification;
        syncData.attr = GetAttr();

        if( ai != null )
        {
            // Without ai, no AI data is written and isAngry is false.
            syncData.ai = ai.data.ToJsonCompKey();
            syncData.isAngry = ai.isAngryMode;
        }
        else
        {
            syncData.isAngry = false;
        }

        syncData.stateID = GetCurStateID();
        syncData.stateTurn = GetCurStateRestTurn( false );

        syncData.stateCount.Clear();
        EnemyStateData stateCtrl = GetEnemyStateData();

        if( stateCtrl != null )
        {
            EnemyStateData.StateData tmpData;
            // Each state's id is recorded with its count. LoadStateFromData receives this map back
            // on restore.
            foreach( EnemyStateData.StateData dat in stateCtrl.m_stateList )
            {
                tmpData = dat;

                syncData.stateCount.Add( tmpData.id, tmpData.count );
            }
        }

        // バフ
        if( buffs.Count > 0 )
        {
            JSONObject buffList = new JSONObject( JSONObject.Type.ARRAY );
            foreach( Buff b in buffs )
            {
                buffList.Add( b.Serialize() );
            }
            syncData.buffList = buffList;
        }

        // Global variables, idle animation, loop effect, active objects, animation lists, BGM and
        // quiz indexes are saved only when the new AI is enabled.
        if( EnemyManager.GetInstance().IsEnableNewAI() )
        {
            // AI差分
            syncData.globalVariableList = RaidEnemyCtrl.ListupCurrentGlobalVariable();
            syncData.idleAnimationName = RaidEnemyCtrl.NowIdleAnimationName;
            syncData.loopEffectName = RaidEnemyCtrl.MakeLoopEffectNameForSave();
            syncData.activeObjectName = RaidEnemyCtrl.MakeActiveObjectNameForSave();
            syncData.exAnimNameList = RaidEnemyCtrl.MakeExternalAnimationNameList();

            syncData.nowBgmId = SoundManager.I.GetLastBgmIndex();

            QuizManager quizManager = QuizManager.GetInstance();
            if( quizManager != null )
            {
                CameraController cameraCtrl = quizManager.GetRaidCameraController();
                if( cameraCtrl != null )
                {
                    syncData.exCamAnimNameList = cameraCtrl.MakeExternalAnimationNameList();
                }
            }

            syncData.quizChangeCharaIndex = RaidEnemyCtrl.QuizChanageCharaIndex;
            syncData.quizMultiAnswerIndex = RaidEnemyCtrl.QuizMultiAnswerIndex;
        }

        // テクスチャ変更はどちらのAIでも行う
        syncData.modelTexName = RaidEnemyCtrl.BackupModelTextureName;

        if( RaidEnemyCtrl.IsExistPartsObject )
        {
            JSONObject partsJsonList = new JSONObject( JSONObject.Type.ARRAY );

            // Each part stores its HP and a serialized buff array, which is null when the part has
            // no buffs.
            foreach( RaidEnemyPartsObject dat in RaidEnemyCtrl.PartsObjectList )
            {
                JSONObject partsBuffList = null;
                if( dat.buffs.Count > 0 )
                {
                    partsBuffList = new JSONObject( JSONObject.Type.ARRAY );
                    foreach( Buff b in dat.buffs )
                    {
                        partsBuffList.Add( b.Serialize() );
                    }
                }

                RaidReconnectSyncData.RaidSyncEnemyPartsData syncPartsData = new RaidReconnectSyncData.RaidSyncEnemyPartsData();
                syncPartsData.hp = dat.GetHP();
                syncPartsData.buffList = partsBuffList;

                partsJsonList.Add( syncPartsData.Serialize() );
            }
            syncData.partsDataList = partsJsonList;
        }

        syncData.isDead = DidRaidDeadProduct;
        syncData.isRepop = RaidEnemyCtrl.IsRepop;
        syncData.repopedID = RaidEnemyCtrl.RepopedEnemyID;

        // 回答に連動したダメージボール着弾位置
        if( RaidEnemyCtrl != null )
        {
            syncData.answerDamageLocatorSpecificQuiz = RaidEnemyCtrl.MakeReconnectDataDamageBallTargetPositionSpecificQuizType();
        }

        return syncData;
    }

    public void RestoreBuffs( JSONObject json )
    {
        // A null json or a null list returns before ApplyBuffParam. Null entries are skipped, and
        // buff parameters are applied once after all buffs are set up.
        if( json == null ) return;

        ArrayList arr = json.list;

        if( arr == null ) return;

        foreach( JSONObject dataJson in arr )
        {
            if( dataJson == null ) continue;

            Buff buff = new Buff();
            buff.Deserialize( dataJson );
            SetupBuff( buff );
        }

        ApplyBuffParam( true );
    }

    // ここから下はレイド用のAI差分パラメータ保存
    private void RestoreAIParam( int[] globalValList, int quizChangeCharaIndex, int quizMultiAnswerIndex )
    {
        // The quiz indexes and the global variables are written only when RaidEnemyCtrl exists.
        if( RaidEnemyCtrl != null )
        {
            // 特定種類クイズの解答に合わせて変更されたキャラクター画像を保持するようにする
            RaidEnemyCtrl.QuizChanageCharaIndex = quizChangeCharaIndex;
            RaidEnemyCtrl.QuizMultiAnswerIndex = quizMultiAnswerIndex;

            RaidEnemyCtrl.OverwriteGlobalVariableInMemory( globalValList );
        }
    }
    private void RestoreIdleAnimation( string idleAnimationName )
    {
        // Each of these restore helpers skips an empty or null name and a missing RaidEnemyCtrl.
        if( string.IsNullOrEmpty( idleAnimationName ) ) return;

        if( RaidEnemyCtrl != null )
        {
            RaidEnemyCtrl.RestoreIdleAnimation( idleAnimationName );
        }
    }
    private void RestoreLoopEffect( string loopEffectName )
    {
        if( string.IsNullOrEmpty( loopEffectName ) ) return;

        if( RaidEnemyCtrl != null )
        {
            RaidEnemyCtrl.RestoreLoopEffect( loopEffectName );
        }
    }
    private void RestoreModelTexture( string modelTexName )
    {
        if( string.IsNullOrEmpty( modelTexName ) ) return;

        if( RaidEnemyCtrl != null )
        {
            RaidEnemyCtrl.ChangeModelTextureByName( modelTexName );
        }
    }
    private void RestoreActivateObjects( string activeObjectNameList )
    {
        if( string.IsNullOrEmpty( activeObjectNameList ) ) return;

        if( RaidEnemyCtrl != null )
        {
            RaidEnemyCtrl.ActivateObjects( activeObjectNameList );
        }
    }

    // リポップ対応
    public void RestoreRepopEnemyModel( RaidReconnectSyncData.RaidSyncEnemyData recvEnemyData, int enemyIndex )
    {
        // Runs only for a snapshot marked as repopped with a repopedID of 0 or more, and only when
        // repop data exists.
        if( !recvEnemyData.isRepop || recvEnemyData.repopedID < 0  ) return;

        RepopEnemyData repopDataList = GameManager.I.GetRepopEnemyData();
        if( repopDataList == null ) return;

        EnemyData repopEnemyData = null;
        repopDataList.enemyDatas.TryGetValue( recvEnemyData.repopedID, out repopEnemyData );

        // When the ID is not in the repop table, no model swap happens, but the saved stats below
        // are still applied.
        if( repopEnemyData != null )
        {
            RaidEnemyRepop( repopEnemyData, enemyIndex );
        }

        // Written after RaidEnemyRepop, so the snapshot's HP, turn, initAttr and stun values take
        // precedence.
        param.currentHp = recvEnemyData.hp;
        param.currentTurn = recvEnemyData.curTurn;
        param.initAttr = recvEnemyData.initAttr;
        UpdateStun( recvEnemyData.stun );
        StunTurn = recvEnemyData.restStun;
        StunMagnification = recvEnemyData.stunMagnification;
    }

    public void RestoreRaidEnemyState( RaidReconnectSyncData.RaidSyncEnemyData recvEnemyData )
    {
        if( recvEnemyData == null ) return;

        // The state is loaded before the change-state effect below, which reads its effect name
        // from the current state.
        LoadStateFromData( recvEnemyData.stateID, recvEnemyData.stateTurn, recvEnemyData.stateCount );

        // BGM戻しはBattleStateLoadの最後に一括で行う
        // RaidLiveBattleResult.csも参照

        // バフ
        RestoreBuffs( recvEnemyData.buffList );

        // AIパラメータ
        RestoreAIParam( recvEnemyData.globalVariableList, recvEnemyData.quizChangeCharaIndex, recvEnemyData.quizMultiAnswerIndex );

        // アニメーション
        RestoreIdleAnimation( recvEnemyData.idleAnimationName );

        // ループエフェクト
        RestoreLoopEffect( recvEnemyData.loopEffectName );
        PlayRaidChangeStateEffect();

        // パーツの状態を戻す
        RaidEnemyCtrl.RestorePartsObjectStatus( recvEnemyData.partsDataList );

        // テクスチャ
        RestoreModelTexture( recvEnemyData.modelTexName );

        // オブジェクト表示
        RestoreActivateObjects( recvEnemyData.activeObjectName );

        // カメラアニメーションの復帰
        QuizManager quizManager = QuizManager.GetInstance();
        if( quizManager != null )
        {
            CameraController cameraCtrl = quizManager.GetRaidCameraController();
            if( cameraCtrl != null )
            {
                cameraCtrl.ApplyExternalAnimationNameList( recvEnemyData.exCamAnimNameList );
            }
        }

        // 自身の属性
        // これはAIを使っていない敵でも怒状態中なら属性が戻るように
        ChangeAttr( recvEnemyData.attr, 0 );
    }

    private void OnHitSpSkillForSkillCounter()
    {
        GameManager gameManager = GameManager.I;
        // Runs only in defender or single-3D battles, and only while the SkillCounterToAi buff is
        // present.
        if( !gameManager.IsDefender() && !gameManager.IsSingle3dBattle() )
        {
            return;
        }

        if( GetBuff( BuffType.SkillCounterToAi ) == null )
        {
            return;
        }

        if( RaidEnemyCtrl != null )
        {
            RaidEnemyCtrl.OnHitSpSkillForSkillCounter();
        }
    }

    // 特殊攻撃攻撃の処理
    public void SetupSpecialAttack( List<Card> targetList, int exAtk, bool isFixed, bool isIgnoreGuard )
    {
        // param.attack is swapped to exAtk for the duration of the attack and put back afterwards,
        // so CalculateFinalDamage below works from exAtk.
        int orgVal = param.attack;
        param.attack = exAtk;
        
        // Fixed damage that ignores guard passes exAtk directly with attribute -1. Every other
        // case uses the enemy's attribute and a damage value computed for each target.
        if( isFixed && isIgnoreGuard == true )
        {
            // 「攻撃力＋◯%ダメージ」＝「◯%ダメージ」でいいはずだが、
            // これまで実装通りの「攻撃力＋固定で指定した値の%のダメージ」で再現
            foreach( Card target in targetList )
            {
                target.AddDamage( -1, exAtk, isFixed, true, null, false, true, isIgnoreGuard, false, true, false );
            }
        }
        else
        {
            foreach( Card target in targetList )
            {
                target.AddDamage( param.attr, CalculateFinalDamage( target ), isFixed, true, null, false, false, true, false, true, false );
            }
        }

        param.attack = orgVal;
    }
}
