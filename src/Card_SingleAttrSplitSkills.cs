/*
 * Defines several special-skill behaviours nested inside Card. Most follow one pattern: the
 * constructor captures the card's special-skill data, SetupHealLine picks the visual targets, and
 * OnAction or OnApplyParams combines SSParam values with CalcSpecialSkillParamUp bonuses before
 * handing them to DeckManager setup calls. A flag stops those setup calls from running twice in
 * the berserk and power-up skills. The special support skill instead runs a small timed state
 * machine in Action. The split attack skill works differently: PreCalculate reads timing from an
 * ABPController, or from defaults, and CreateCommandList schedules timed commands that swap
 * cameras and UI around an instantiated effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class Card : Character {

    // -------------------------------------------------
    // カード必殺技 : 正拳突き 反射軽減効果

    private partial class SpecialSkill_ReduceReboundAttack : SpecialSKill_CmdBase {

        /// <summary>
        /// オブジェクトに付属した監視オブジェクトを登録する
        /// </summary>
        /// <param name="obj"></param>
        protected void AttachNotifyObject( GameObject obj ) {
            // A null object returns at once, so no notifiers are registered.
            if( obj == null ) return;

            // Unity's GetComponentsInChildren searches the object itself as well as its active
            // descendants.
            EventNotify[] notifys = obj.GetComponentsInChildren<EventNotify>();
            if( notifys == null ) return;

            for( int i = 0, max = notifys.Length; i < max; ++i ) {
                EventNotify eventPortable = notifys[i];
                if( eventPortable != null ) {
                    // Every non-null notifier found is attached to the casting card's GameObject,
                    // with false as the second argument.
                    eventPortable.AttachNotifyObject( _card.gameObject, false );
                }
            }
        }

        /// <summary>
        /// 待ちに入るかのチェック
        /// </summary>
        /// <returns></returns>
        protected override bool CheckNeedReturnWait() {
            // A wait is entered only when SSParam3 is positive; zero or a negative value skips it.
            return ( 0 < this.SSParam3 );
        }
    }

    /// <summary>
    /// クラス : スペシャルスキル魔法反撃【攻撃攻撃】
    /// </summary>
    private class SpecialSkill_Reflection : SpecialSkill_Recover {

        /*
         *  定数定義
         */

        const int REF_POWER_MIN = 0;                // 魔法反射上昇最低値
        /// <summary>
        /// The turn count is clamped to at least 1, so a negative bonus cannot produce a zero-turn
        /// effect. For example, SSParam2 = 2 with a bonus of -3 gives Max(1, -1) = 1.
        /// </summary>
        const int TURN_NUM_MIN = 1;                 // 魔法反射数最低値

        /*
         *  メンバ変数定義
         */

        protected SkillData m_skillData = null;     // スキルデータ
        /// <summary>
        /// Read once from SSParam3 in the constructor and cast to SpecialSkillReflectionType in
        /// both SetupHealLine and OnAction. A value that matches none of the three cases gives no
        /// effect and no setup call.
        /// </summary>
        private int m_reflactionType;               // 反射効果発動条件


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="card"></param>
        public SpecialSkill_Reflection( Card card ) : base( card ) {

            // spSkillData.target selects the recipient: 0 is the caster and 1 is the party; other
            // values reach DeckManager only if IsTargetPartyMemberSingle accepts them.
            m_skillData = _card.param.spSkillData;

            m_reflactionType = SSParam3;

            //  反射SEフラグクリア
            EL_Singleton<DeckManager>.GetInstance().ClearSEFlag();
        }


        /// <summary>
        /// カード出現処理関数 ( 起動_5 )
        /// </summary>
        protected override void SetupHealLine() {

            // Only a self-target skill plays a reflection effect on the card's own character,
            // chosen by reflection type. Every other target falls back to the base class heal-line
            // setup.
            if( m_skillData.target == 0 ) {
                switch( (SkillData.SpecialSkillReflectionType)m_reflactionType ) {
                    case SkillData.SpecialSkillReflectionType.AttackAndSkillCounter :
                        _card.InvokeSetBothReflectionEffectOnChara();
                        break;
                    case SkillData.SpecialSkillReflectionType.AttackCounter :
                        _card.InvokeSetAttackReflectionEffectOnChara();
                        break;
                    case SkillData.SpecialSkillReflectionType.SkillCounter :
                        _card.InvokeSetSkillReflectionEffectOnChara();
                        break;
                }
            }
            else {
                base.SetupHealLine();
            }

        }
        
        
        /// <summary>
        /// アクション関数
        /// </summary>
        protected override void OnAction() {

            // EndAction is called first; the buff setup then follows in the same call.
            EndAction();

            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
            int attrBit = MakeAttributeBit();
            int power = this.SSParam;
            int turnNum = this.SSParam2;
            // paramType, not m_skillData.target, is what gets passed as the target argument of the
            // DeckManager setups. m_skillData.target only chooses which setup method is called.
            int target = m_skillData.paramType;

            // Bonuses are added before clamping. For example, SSParam = 30 with a bonus param of
            // -40 gives Max(0, -10) = 0 power.
            SkillData skillData = _card.CalcSpecialSkillParamUp( SkillData.Type.Reflection );
            power = Mathf.Max( REF_POWER_MIN, power + skillData.param );
            turnNum = Mathf.Max( TURN_NUM_MIN, turnNum + skillData.param2 );

            switch( (SkillData.SpecialSkillReflectionType)m_reflactionType ) {
                case SkillData.SpecialSkillReflectionType.AttackAndSkillCounter :
                    if( m_skillData.target == 0 ) {
                        deckMgr.SetupSpecialBothReflection( _card, power, target, attrBit, turnNum );
                    }
                    else if( SkillData.IsTargetPartyMemberSingle( m_skillData.target ) && QuizManager.GetInstance() != null ) {
                        deckMgr.SetupSpecialBothReflection( QuizManager.I.GetSkillSingleTarget(), power, target, attrBit, turnNum );
                    }
                    else if( m_skillData.target == 1 ) {
                        deckMgr.SetupSpecialBothReflectionParty( attrBit, power, target, turnNum );
                    }
                    break;
                case SkillData.SpecialSkillReflectionType.AttackCounter :
                    if( m_skillData.target == 0 ) {
                        deckMgr.SetupSpecialAttackReflection( _card, power, target, attrBit, turnNum );
                    }
                    else if( SkillData.IsTargetPartyMemberSingle( m_skillData.target ) && QuizManager.GetInstance() != null ) {
                        deckMgr.SetupSpecialAttackReflection( QuizManager.I.GetSkillSingleTarget(), power, target, attrBit, turnNum );
                    }
                    else if( m_skillData.target == 1 ) {
                        deckMgr.SetupSpecialAttackReflectionParty( attrBit, power, target, turnNum );
                    }
                    break;
                case SkillData.SpecialSkillReflectionType.SkillCounter :
                    if( m_skillData.target == 0 ) {
                        deckMgr.SetupSpecialSkillReflection( _card, power, target, attrBit, turnNum );
                    }
                    else if( SkillData.IsTargetPartyMemberSingle( m_skillData.target ) && QuizManager.GetInstance() != null ) {
                        deckMgr.SetupSpecialSkillReflection( QuizManager.I.GetSkillSingleTarget(), power, target, attrBit, turnNum );
                    }
                    else if( m_skillData.target == 1 ) {
                        deckMgr.SetupSpecialSkillReflectionParty( attrBit, power, target, turnNum );
                    }
                    break;
            }

        }

    }



    /// <summary>
    /// クラス : スペシャルスキル 単属性バーサーク
    /// </summary>
    private class SpecialSkill_SingleAttrBerserk : SpecialSkill_Berserk {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="card"></param>
        public SpecialSkill_SingleAttrBerserk( Card card ) : base( card ) {
        }

        /// <summary>
        /// カード出現処理関数 ( 起動_5 )
        /// </summary>
        protected override void SetupHealLine() {

            // 待機時間
            _counter = 0.5f;

            // With a self target the method returns with _heals empty, but _counter has already
            // been set to 0.5, so the wait still happens.
            if( m_skillData.target == 0 ) return;   //自身以外のみなので0なら攻撃対象なし

            int attrBit = MakeAttributeBit();
            List<Card> woolList;
            // Left/right targets take only the neighbouring cards from DeckManager; any other
            // target scans the full card list.
            if( SkillData.IsTargetPartyMemberLeftRight( _card.param.spSkillData.target ) ) {
                woolList = EL_Singleton<DeckManager>.GetInstance().GetCardListLeftRight( _card );
            }
            else {
                woolList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
            }

            // A card gets a heal line only if it is non-null, not the caster, has params, and has
            // HP above 0. Its attribute bit must also be in attrBit, and it must have no sub
            // attribute. For example, GetAttr() = 2 gives 1 << 2 = 4, and with attrBit = 3 the
            // test is 4 & 3 = 0, so that card is skipped.
            foreach( Card card in woolList ) {

                // ひっかかるのがおかしいのでかんたんなぬるぽ対策　修正箇所
                if( card == null ) continue;

                // カードチェック
                if( card == _card ) continue;
                if( card.param == null ) continue;
                if( card.param.currentHp <= 0 ) continue;

                // 属性指定されているか
                if( ( ( 1 << card.GetAttr() ) & attrBit ) == 0 ) continue;

                // サブ属性のカードは含めない
                if( card.HasSubAttr() ) continue;


                // すべての条件を満たしていたら追加
                _heals.Add( CreateHealLine( card, attrBit, 200.0f ) );
            }

        }

        /// <summary>
        /// 実行
        /// </summary>
        protected override void OnApplyParams() {
            // m_alreadyAction is set at the end of this method, so later calls return here and the
            // berserk is applied only once.
            if( m_alreadyAction ) return;

            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

            int attr = this.MakeAttributeBit();
            int target = m_skillData.paramType;
            int power = this.SSParam;
            int turnNum = this.SSParam2;
            int hosei = this.SSParam3;
            int perfectHoseiNum = this.SSParam4;

            // The parameter bonuses are added without any floor, unlike the clamped values in the
            // reflection skill.
            SkillData skillData = _card.CalcSpecialSkillParamUp( SkillData.Type.SingleAttrBerserk );
            power += skillData.param;
            turnNum += skillData.param2;
            hosei += skillData.param3;
            perfectHoseiNum += skillData.param4;

            float fire;
            // The rate comes from the attribute bits, and the scaled power is floored. For
            // example, power 50 at rate 1.5 gives 75, while power 50 at rate 0.01 gives Floor(0.5)
            // = 0 and skips every setup.
            fire = Utils.CalcSpecialSkillRateByAttrBit( attr, 0, SkillData.Type.SingleAttrBerserk );
            power = Mathf.FloorToInt( (float)power * fire );

            // No setup runs when power is zero or negative, but m_alreadyAction is still set
            // below, so the skill counts as used.
            if( 0 < power ) {
                if( m_skillData.target == 0 ) {
                    deckMgr.SetupSpecialBerserk( _card, power, target, attr, perfectHoseiNum, turnNum, hosei );
                }
                else if( SkillData.IsTargetPartyMemberLeftRight( m_skillData.target ) ) {
                    // attr is passed twice to the left/right setup, once before power and once
                    // after target.
                    deckMgr.SetupSpecialBerserkLeftRight( _card, attr, power, target, attr, perfectHoseiNum, turnNum, hosei, true );
                }
                else if( m_skillData.target == 1 ) {
                    deckMgr.SetupSpecialBerserk( attr, power, target, attr, perfectHoseiNum, turnNum, hosei, true );
                }
            }

            m_alreadyAction = true;

        }
    }

    /// <summary>
    /// クラス : スペシャルスキル 単属性台風
    /// </summary>
    private class SpecialSkill_SingleAttrPowerUp : SpecialSkill_Recover {

        /// <summary>
        /// Name of the child object inside the bundle effect that is copied to play the sound.
        /// </summary>
        const string SOUND_OBJECT_NAME = "SE";                      // SEの名前
        /// <summary>
        /// Multiplied with Vector3.up to give (0, -10, 0), which places each spawned effect 10
        /// units below the card object.
        /// </summary>
        const float CARD_EFFECT_OFFSET_Y = -10.0f;                  // カードエフェクトのY座標オフセット

        /*
         *  メンバ変数定義
         */

        private bool m_alreadyAction = false;                       // 実行済みか
        private SkillData m_skillData = null;                       // スキルデータ
        /// <summary>
        /// Stays -1 until the constructor copies card.param.attr into it. It is then used both for
        /// IsMatchAttr and for choosing the effect child in SetupCardEffect.
        /// </summary>
        private int m_mainAttr = -1;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="card"></param>
        public SpecialSkill_SingleAttrPowerUp( Card card ) : base( card ) {

            // スキルデータの取得
            m_skillData = card.param.spSkillData;

            //  属性
            m_mainAttr = card.param.attr;
        }


        /// <summary>
        /// カード出現開始
        /// </summary>
        protected override void MoveCardStart() {

            // The card effects are spawned before the card starts moving. The move uses a 0.1
            // delay, the default return wait, and a destination of (0, 2120, 0).
            SetupCardEffect();
            MoveCardStart( 0.1f, DEFAULT_RETURN_WAIT_TIME, new Vector3( 0.0f, 2120.0f, 0.0f ) );
            return;
        }

        /// <summary>
        /// クエスト出現処理関数
        /// </summary>
        protected override void SetupSummon() {
            base.SetupSummon();
            // Run after the base summon setup and before the 1.3 second wait is set.
            _card.OnYieldActionInCard();
            _counter = 1.3f;    // スキルカードのとんでくる時間。ビリビリが0.75なのでそれよりかかるように
        }

        /// <summary>
        /// カード出現処理関数 ( 起動_5 )
        /// </summary>
        protected override void SetupHealLine() {

            // 待機時間
            _counter = 0.5f;

            SkillData skillData = _card.param.spSkillData;

            // A self target only plays the attack-up effect on the card's character and creates no
            // heal lines. Other targets scan the whole card list with the same filters as the
            // berserk skill.
            if( skillData.target == 0 ) {   // 自身
                _card.AttackUpEffectOnCardChara();
            }
            else {

                List<Card> woolList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                int attrBit = MakeAttributeBit();
                for( int i = 0; i < woolList.Count; ++i ) {

                    // ひっかかるのがおかしいのでかんたんなぬるぽ対策　修正箇所
                    if( woolList[i] == null ) continue;

                    // カードチェック
                    if( woolList[i] == _card ) continue;
                    if( woolList[i].param == null ) continue;
                    if( woolList[i].param.currentHp <= 0 ) continue;

                    // 属性指定されているか
                    if( ( ( 1 << woolList[i].GetAttr() ) & attrBit ) == 0 ) continue;

                    // サブ属性のカードは含めない
                    if( woolList[i].param.HasSubAttribute ) continue;

                    // すべての条件を満たしていたら追加
                    _heals.Add( CreateHealLine( woolList[i], attrBit, 200.0f ) );
                }


            }

        }

        /// <summary>
        /// 重複禁止用YiledAction(Mainで呼ばれるコルチン)
        /// </summary>
        /// <returns></returns>
        public override IEnumerator OnYieldAction() {

            // A missing manager or effect ends the coroutine early, so the second sound below is
            // never played.
            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            if( battleSkillMgr == null ) yield break;

            // カードビリビリSE再生
            if( !SoundManager.GetInstance().IsPlayingSE( SoundManager.SE.Gacha10Len_Energy ) ) {
                SoundManager.GetInstance().PlaySE( SoundManager.SE.Gacha10Len_Energy, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
            }
            GameObject ef = battleSkillMgr.SearchSSResourceAndInstantiate( "EF_PowerUp_3D_Chara_7fgt2yewiu" );
            if( ef == null ) yield break;

            // The effect is parented to CardCharaBig with zero local position and unit scale, and
            // it copies that object's world rotation.
            ef.transform.parent = _card.CardCharaBig.transform;
            ef.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
            ef.transform.localScale = Vector3.one;
            ef.transform.rotation = _card.CardCharaBig.transform.rotation;


            yield return new WaitForSeconds( 1.25f );       // カードが消えるところにSEが重なるので差し戻す。


            // エフェクトと同時に効果音を出す
            if( !SoundManager.GetInstance().IsPlayingSE( SoundManager.SE.Em_Atk_F ) && m_skillData.target != 0 ) {
                SoundManager.GetInstance().PlaySE( SoundManager.SE.Em_Atk_F, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
            }
            yield return new WaitForSeconds( 0.05f );
        }


        /// <summary>
        /// 実行(SSParam反映済みの状態)
        /// </summary>
        protected override void OnApplyParams() {
            if( m_alreadyAction ) {
                return;
            }

            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

            int attrBit = MakeAttributeBit();
            int target = m_skillData.paramType;
            int power = this.SSParam;
            int turnNum = this.SSParam2;
            int attrMiss = this.SSParam3;
            int attackPower = this.SSParam4;        // 攻撃上昇力
            int attackTurn = this.SSParam7;         // 攻撃上昇ターン数

            // Only param4 and param7 bonuses are applied. power, turnNum and attrMiss receive no
            // bonus, and attackTurn is not scaled by the match count below.
            SkillData skillData = _card.CalcSpecialSkillParamUp( SkillData.Type.SingleAttrPowerUp );
            attackPower += skillData.param4;
            attackTurn += skillData.param7;

            bool isAttrPowerUp = true;

            //  属性に一致したカード数を数える
            int attrMatch = this.CountMatchedAttribute();
            // All four values are scaled by the same matched-card count.
            power = CalcSingleAttrPowerUpValue( power, attrMatch );
            turnNum = CalcSingleAttrPowerUpValue( turnNum, attrMatch );
            attackPower = CalcSingleAttrPowerUpValue( attackPower, attrMatch );
            attrMiss = CalcSingleAttrPowerUpValue( attrMiss, attrMatch );

            if( m_skillData.target == 0 ) {
                // The self path passes the fixed mask 0x1F to both setups, while the party path
                // passes attrBit. Targets other than 0 and 1 set no effect.
                deckMgr.SetupSpecialPowerUp( _card, target, power, turnNum, attrMiss, 0x1F, -1, isAttrPowerUp );
                deckMgr.SetupSpecialAttackBoost( _card, attackPower, 1, 0x1F, attackTurn );
            }
            else if( m_skillData.target == 1 ) {
                deckMgr.SetupSpecialPowerUpParty( attrBit, target, power, turnNum, attrMiss, -1, isAttrPowerUp, true );
                deckMgr.SetupSpecialAttackBoost( attrBit, attackPower, 1, attrBit, attackTurn, true );
            }

            // Set even when neither target branch ran, so the skill never applies twice.
            m_alreadyAction = true;

        }

        // ------------------------------------------------------
        // プライベートメソッド
        
        private bool IsMatchAttr( Card card ) {
            // A card matches only if its BasisAttr equals the caster's attr and it has no sub
            // attribute.
            return m_mainAttr == card.param.BasisAttr && card.param.HasSubAttribute == false;
        }

        /// <summary>
        /// 単属性台風をつかったカードの数を数える
        /// </summary>
        /// <returns></returns>
        private int CountMatchedAttribute() {
            int count = 0;

            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
            List<Card> cardList = deckMgr.GetCardList();
            for( int i = 0; i < cardList.Count; ++i ) {
                // Dead cards are ignored, so only living single-attribute cards raise the count.
                if( cardList[i].IsDead() )
                    continue;

                if( IsMatchAttr( cardList[i] ) ) {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// カードのエフェクトを生成する.
        /// </summary>
        private void SetupCardEffect() {

            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            if( battleSkillMgr == null ) return;

            GameObject obj = battleSkillMgr.SearchBundleEffectObject( "EF_SingleAttrPowerUp_1ycpqy6u" );
            if( obj == null ) return;

            // Defaults to "Water". Attributes 3 and 4 choose it explicitly, and any other value,
            // including -1, keeps it.
            string instantName = "Water";
            switch( m_mainAttr ) {
                case 0: instantName = "Fire"; break;
                case 1: instantName = "Water"; break;
                case 2: instantName = "Thunder"; break;
                // 闇と光は同じエフェクトで。
                case 3:
                case 4: instantName = "Water"; break;
            }

            // エフェクト
            Transform effectTransform = obj.transform.FindChild( instantName );
            if( effectTransform != null ) {
                GameObject upEffect = effectTransform.gameObject;
                Vector3 offset = Vector3.up * CARD_EFFECT_OFFSET_Y;

                DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

                //  全対象カードにパッシブエフェクトを呼ぶ
                List<Card> cardList = deckMgr.GetCardList();
                for( int i = 0; i < cardList.Count; ++i ) {
                    if( cardList[i].IsDead() )
                        continue;

                    if( !IsMatchAttr( cardList[i] ) )
                        continue;

                    Transform cardTransform = cardList[i].transform;
                    if( cardTransform != null ) {
                        // Spawned at the card object's position plus the offset, then parented to
                        // the card's own transform so it follows the card.
                        GameObject newobj = (GameObject)GameObject.Instantiate( upEffect, cardList[i].cardObject.transform.position + offset, Quaternion.identity );
                        if( newobj != null ) {
                            newobj.transform.parent = cardTransform;
                        }
                    }
                }
            }

            // SE生成
            Transform seTransform = obj.transform.FindChild( SOUND_OBJECT_NAME );
            if( seTransform != null ) {
                // The sound object is copied without a parent, and its volume is adjusted through
                // VoteResultEffAudioCtrl.
                GameObject se = (GameObject)GameObject.Instantiate( seTransform.gameObject );
                if( se != null ) {
                    VoteResultEffAudioCtrl audioCtrl = se.AddComponent<VoteResultEffAudioCtrl>();
                    if( audioCtrl != null ) {
                        audioCtrl.AdjustVolume();
                    }
                }
            }
        }

    }

    /// <summary>
    /// クラス : スペシャルサポート
    /// </summary>
    private class SpecialSkill_SpSupport : SpecialSkill_Recover {

        //  EFFECT OBJECT NAME
        public const string EFFECT_PATH_FRONTOBJECT = @"Offset/FrontObject";
        public const string EFFECT_PATH_BACKOBJECT = @"Offset/BackObject";
        public const string EFFECT_PATH_LGNDBG = @"Offset/LGND_BG";                 // 伝説背景

        /// <summary>
        /// Action steps through the states. In 1 it arms the timer, and in 2 it counts down and
        /// then applies the buff. After that, no case matches, so Action keeps returning false and
        /// does nothing more.
        /// </summary>
        private int m_state = 1;

        public SpecialSkill_SpSupport( Card card ) : base( card ) {
            // This skill's yield action is registered with the card as soon as the skill object is
            // built.
            card.OnYieldActionDirect( this );
        }

        protected override void SetupSummon() {
            base.SetupSummon();
            // A zero counter means no wait after summon.
            _counter = 0.0f;
        }
        protected override void SetupHealLine() {
            // 待機時間
            _counter = 0.0f;
        }
        protected override bool Action() {
            bool isEnd = false;

            switch( m_state ) {
                case 1:
                    // The first call only arms a 2.5 second timer and returns false.
                    _counter = 2.5f;  // エフェクトに動きがないので、放置してよき細工をします。
                    m_state++;
                    break;
                case 2:
                    // The timer is reduced by frame time, and the state stays 2 until it reaches
                    // zero or below.
                    _counter -= Time.deltaTime;
                    if( _counter > 0.0f ) break;
					int effectID = SSParam;
                    int turnNum = SSParam2;

                    SkillData skillData = _card.CalcSpecialSkillParamUp( SkillData.Type.SpSupport );
                    int addTurn = skillData.param2;
                    // A zero bonus leaves turnNum unchanged; a negative bonus reduces it.
                    if( addTurn != 0 ) {
                        turnNum += addTurn;
                    }

                    _card.SetupBuff( BuffType.SpSupport, effectID, 0, 0xFFFF, turnNum, 0, false, -1, true, false, 0, -1L, false, false, false );
                    // Resetting first clears the previous support action info, so it is rebuilt
                    // with the new turn count.
                    _card.param.ResetSpSupportActionInfo();
                    _card.param.SetupSpSupportActionInfo( turnNum );
                    // The DeckManager instance is checked through EL_Singleton before its static
                    // GetInstance is used.
                    if( EL_Singleton<DeckManager>.GetInstance() != null ) {
                        DeckManager.GetInstance().SetupSpSupport( _card, false );
                    }
                    isEnd = true;
                    m_state++;
                    break;
            }

            return isEnd;
        }
 

        public override IEnumerator OnYieldAction() {

            // Waits one frame at a time while IsWaitEffectState holds; the effect is created only
            // after it clears.
            while( IsWaitEffectState() ) {
                yield return new WaitForEndOfFrame();
            }

            GameObject effectOneShot = _card.CreateSpSupportEffect( "EF_CH_SpecialSupport_3D_CharaAll", isAttachNotify: true );
            if( effectOneShot != null ) {
                Transform trs = effectOneShot.transform;
                // The effect is reset to local zero, unit scale and identity world rotation.
                trs.localPosition = Vector3.zero;
                trs.localScale = Vector3.one;
                trs.rotation = Quaternion.identity;
            }
        }
    }



    //-------------------------------------------------------------
    // スペシャルスキル拡張_分散攻撃

    /// <summary>
    /// スペシャルスキル 分散攻撃
    /// </summary>
    private partial class SpecialSkill_SplitAttack : SpecialSKill_CmdBase {

        private static readonly string SPECIAL_COMMAND_BGHIDE = "BGHIDE";
        private static readonly string SPECIAL_COMMAND_BGSHOW = "BGSHOW";
        private static readonly string SPECIAL_COMMAND_MAIN_POS = "MAINPOS";
        private static readonly string SPECIAL_COMMAND_SUB_POS = "SUBPOS";
        
        /// <summary>
        /// Replaced in PreCalculate by the length of the first clip on the "Root" Animator when one
        /// is found. CommandEnd is scheduled at this time.
        /// </summary>
        private float m_totalTime = ABPUtils.SS_SPLIT_ATTACK_DEFAULT_TOTAL_TIME;
        private ABPController m_abpController = null;
        /// <summary>
        /// Replaced by the "SplitAttack_cam" animation clip length when present; the camera restore
        /// command runs at this time.
        /// </summary>
        private float m_cameraTime = ABPUtils.SS_SPLIT_ATTACK_DEFAULT_TOTAL_TIME;

        /// <summary>
        /// The main attribute always gets commands and resources. The sub attribute's attr is -1
        /// when the card has none, and every sub step is skipped in that case.
        /// </summary>
        private WorkData m_mainAttrData = new WorkData();
        private WorkData m_subAttrData = new WorkData();
        private GameObject m_mainOriginObj = null;

        public SpecialSkill_SplitAttack(Card card)
            : base(card){
        }

        protected override void PreCalculate(Card card) {

            // データ構築
            m_mainAttrData.attr = card.param.attr;
            m_mainAttrData.isMain = true;
            m_subAttrData.attr = card.param.GetSubAttributeForChainSlash();
            m_subAttrData.isMain = false;

            // エフェクトアタッチ
            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            battleSkillMgr.ClearBundleResourceList();
            // The Single bundle is used when there is no sub attribute, and the Double bundle
            // otherwise.
            string bundleName = m_subAttrData.attr == -1 ? "EF_SplitAttack_Single_bn5gs5a4" : "EF_SplitAttack_Double_b69l0f21";
            m_mainOriginObj = battleSkillMgr.SearchBundleEffectObject( bundleName );
            if( m_mainOriginObj != null ) {
                // Unity runs Awake only on active objects, so the template is activated around
                // AddComponent and then left inactive, hidden until it is copied in CommandStart.
                m_mainOriginObj.SetActive( true );
                m_abpController = m_mainOriginObj.AddComponent<ABPController>();
                m_mainOriginObj.SetActive( false );

                InitialzeWorkDataTimelineValues( m_mainAttrData, ABPUtils.SS_SPLIT_ATTACK.MAIN_ATTR_TIMELNE, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_MAIN_ATTR_TIMELINE );
                m_mainAttrData.splitMoveSpeed = m_abpController.GetFloat<ABPUtils.SS_SPLIT_ATTACK>( ABPUtils.SS_SPLIT_ATTACK.MAIN_ATTR_SPLIT_MOVE_SPEED, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_MAIN_ATTR_SPLIT_MOVE_SPEED );

                if( m_subAttrData.attr != -1 ) {
                    InitialzeWorkDataTimelineValues( m_subAttrData, ABPUtils.SS_SPLIT_ATTACK.SUB_ATTR_TIMELNE, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_SUB_ATTR_TIMELINE );
                    m_subAttrData.splitMoveSpeed = m_abpController.GetFloat<ABPUtils.SS_SPLIT_ATTACK>( ABPUtils.SS_SPLIT_ATTACK.SUB_ATTR_SPLIT_MOVE_SPEED, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_SUB_ATTR_SPLIT_MOVE_SPEED );
                }

                Transform childTransform = Utils.TransformFind( m_mainOriginObj.transform, "Root" );
                if( childTransform != null ) {
                    Animator animator = childTransform.GetComponent<Animator>();
                    // Clip states are read from layer 0, and the first clip's length becomes the
                    // total time.
                    AnimationInfo[] infos = animator.GetCurrentAnimationClipState( 0 );
                    if( infos.Length >= 1 ) {
                        m_totalTime = infos[0].clip.length;
                    }
                }
                childTransform = Utils.TransformFind( m_mainOriginObj.transform, "SplitAttack_cam" );
                if( childTransform != null ) {
                    Animation anim = childTransform.GetComponent<Animation>();
                    if( anim != null && anim.clip != null ) {
                        m_cameraTime = anim.clip.length;
                    }
                    // クイズ中はUI用カメラは見えなくします
                    if( GameManager.GetInstance().IsDefender() ) {
                        Camera[] cams = childTransform.GetComponentsInChildren<Camera>( true );
                        if( cams.Length > 0 ) {
                            // Clears the QuizUI layer bit from the first camera's culling mask.
                            // The & 31 keeps the shift in 0–31, so if NameToLayer returns -1, then
                            // -1 & 31 = 31 and bit 31 is cleared instead.
                            cams[0].cullingMask &= ~( 1 << ( LayerMask.NameToLayer( "QuizUI" ) & 31 ) );
                        }
                    }
                }
            } else {
                // Without the effect object, m_abpController stays null. The timelines then come
                // from the defaults, and the move speeds use the default constants directly.
                InitialzeWorkDataTimelineValues( m_mainAttrData, ABPUtils.SS_SPLIT_ATTACK.MAIN_ATTR_TIMELNE, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_MAIN_ATTR_TIMELINE );
                m_mainAttrData.splitMoveSpeed = ABPUtils.SS_SPLIT_ATTACK_DEFAULT_MAIN_ATTR_SPLIT_MOVE_SPEED;

                if( m_subAttrData.attr != -1 ) {
                    InitialzeWorkDataTimelineValues( m_subAttrData, ABPUtils.SS_SPLIT_ATTACK.SUB_ATTR_TIMELNE, ABPUtils.SS_SPLIT_ATTACK_DEFAULT_SUB_ATTR_TIMELINE );
                    m_subAttrData.splitMoveSpeed = ABPUtils.SS_SPLIT_ATTACK_DEFAULT_SUB_ATTR_SPLIT_MOVE_SPEED;
                }
            }

            // Bundle resources are listed for the main attribute, and also for the sub attribute
            // when one exists.
            battleSkillMgr.MakeBundleResourceList( GetAssetBundleName( m_mainAttrData.attr ), true);
            if(m_subAttrData.attr != -1) battleSkillMgr.MakeBundleResourceList( GetAssetBundleName( m_subAttrData.attr ), true );

        }

        private void InitialzeWorkDataTimelineValues(WorkData data, ABPUtils.SS_SPLIT_ATTACK abpTimelineKey, float[] defalutValues) {
            // An absent controller gives an empty string. Its split has one part, so the default
            // branch is taken.
            string dataString = m_abpController == null ? string.Empty : m_abpController.GetString( abpTimelineKey, string.Empty );
            string[] dataSplit = dataString.Split( '|' );
            // Exactly five '|'-separated parts are needed; any other count uses all defaults. A
            // part that does not parse is replaced by the default at the same index, so
            // defalutValues needs at least five entries.
            if( dataSplit.Length == 5 ) {
                float[] values = new float[5];
                for( int i = 0; i < 5; i++ ) {
                    float value;
                    if( float.TryParse( dataSplit[i], out value ) ) {
                        values[i] = value;
                    }
                    else {
                        values[i] = defalutValues[i];
                    }
                }
                // The values are stored as running totals. For example, parts 0.5, 1, 2, 0.5, 1
                // become timeline values 0.5, 1.5, 3.5, 4.0, 5.0.
                data.timelineValues[0] = values[0];
                for( int i = 1; i < 5; i++ ) {
                    data.timelineValues[i] = values[i] + data.timelineValues[i - 1];
                }
            }
            else {
                data.timelineValues[0] = defalutValues[0];
                for( int i = 1; i < 5; i++ ) {
                    data.timelineValues[i] = defalutValues[i] + data.timelineValues[i - 1];
                }
            }
        }

        /// <summary>
        /// Commands are appended with their invoke times: the start at 0, the per-attribute
        /// commands, the camera restore at m_cameraTime, and the end at m_totalTime.
        /// </summary>
        protected override void CreateCommandList() {
            // 演出開始            
            SpCommand cmd = new SpCommand();
            cmd.invokeTime = 0.0f;
            cmd.funcAction = this.CommandStart;
            m_commandList.Add( cmd );

            // 通常エフェクト生成
            CreateCommand( m_mainAttrData );
            if( m_subAttrData.attr != -1 ) {
                CreateCommand( m_subAttrData );
            }

            // カメラ復帰
            cmd = new SpCommand();
            cmd.invokeTime = m_cameraTime;
            // Undoes CommandStart's camera swap by reactivating the battle camera, showing the
            // battle field and resetting DeckManager's external camera.
            cmd.funcAction = () => { GameManager.GetInstance().BattleCamera.gameObject.SetActive( true ); BattleField.GetInstance().ShowBattleField(); DeckManager.GetInstance().ResetExternalCamera(); };
            m_commandList.Add( cmd );

            // UIフェードを解除
            cmd = new SpCommand();
            cmd.invokeTime = m_totalTime;
            cmd.funcAction = this.CommandEnd;
            m_commandList.Add( cmd );
        }

        private void CommandStart() {
            GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
            // Enemy UI is turned off only in defender or single 3D battles.
            if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
                //  クイズ中
                EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag( false );
            }

            EscapeBattleUI( 0.5f );

            // エフェクト生成
            if( m_mainOriginObj != null ) {

                // The inactive template is copied and activated. The template reference is then
                // dropped, so a second CommandStart would create no effect.
                m_rootEffectObject = (GameObject)GameObject.Instantiate( m_mainOriginObj );
                if( m_rootEffectObject != null ) {

                    m_rootEffectObject.SetActive( true );
                    Utils.InitTransform( m_rootEffectObject.transform );
                    m_mainOriginObj = null; //　使わない

                    // VolumeCtrl
                    VoteResultEffAudioCtrl audioCtrl = m_rootEffectObject.AddComponent<VoteResultEffAudioCtrl>();
                    if( audioCtrl != null ) {
                        audioCtrl.AdjustVolume();
                    }

                    // AudioSourceに対応したTimeScaleを付けておく
                    AudioSource[] sourceList = m_rootEffectObject.GetComponentsInChildren<AudioSource>( true );
                    foreach( AudioSource source in sourceList ) {
                        source.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                    }

                    // 監視オブジェクトを付ける
                    SetupAEVListener( m_rootEffectObject );

                    // カメラ取得
                    Camera cam = m_rootEffectObject.GetComponentInChildren<Camera>();
                    // The first camera in the effect is handed to DeckManager as the external
                    // camera, registered with PostEffectController, and passed to
                    // Utils.DisableCullingMaskForSpecialSkillLayer.
                    if( cam != null ) {
                        DeckManager.GetInstance().SetExternalCamera( cam );
                        EL_Singleton<PostEffectController>.I.Register( cam );
                        Utils.DisableCullingMaskForSpecialSkillLayer( cam );
                    }
                    // カードのテクスチャを差し替える
                    Transform cardTransform = Utils.TransformFind(m_rootEffectObject.transform, "SplitAttack_card");
                    if(cardTransform != null){
                        Renderer renderer = cardTransform.GetComponent<Renderer>();
                        if(renderer != null && renderer.materials.Length > 0){
                            // Starts with the card's big texture, which may be replaced below. If
                            // it ends up null, the card renderer is disabled instead.
                            Texture2D texture = _card.param.bigTexture;
                            // 特定カードのテクスチャ差し替え処理
                            if( IsChangeDefaultCardTexture() )
                            {
                                Texture2D obj = GetChangeCardTexture();
                                if( obj != null )
                                {
                                    texture = obj;
                                    ExChangeCardTextureCtrl cardCtrl = cardTransform.gameObject.AddComponent<ExChangeCardTextureCtrl>();
                                    // The square-conversion component is added only when a
                                    // replacement texture was actually found.
                                    cardCtrl.SetConvertRectangleToSquareFlag( true );
                                }
                            }
                            if(texture == null){
                                renderer.enabled = false;
                            }
                            else{
                                // カードのテクスチャを差し替える
                                renderer.materials[0].SetTexture( "_MainTex", texture );
                            }
                        }
                    }

                    // The battle camera stays off until the camera restore command runs at
                    // m_cameraTime.
                    GameManager.GetInstance().BattleCamera.gameObject.SetActive( false );
                }
            }
        }
    }
}
