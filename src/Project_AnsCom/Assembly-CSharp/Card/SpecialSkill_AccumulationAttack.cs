/*
 * Plays a special-skill attack whose strength grows with an accumulated value supplied by
 * subclasses. PreCalculate runs first: it resolves the main attribute, hides enemy UI in defender
 * or single 3D battles, fills the target list and asks the subclass for its effect resources.
 * CreateCommandList then queues either the full cinematic (CommandAction at 0 s, CommandEnd at 4.5
 * s) or a short version that only restores enemy UI. In both cases AddSSDamageEvent runs at 4.7 s,
 * with damage scaled by a power curve over the accumulated value.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SpecialSkill_AccumulationAttack : Card.SpecialSKill_CmdBase
{
    // 蓄積特技用エフェクトReource
    private const string EF_ATTACK_IN_NAME = "In";
    /// <summary>
    /// Atk1 is used while the accumulated value is below SSParam3 and Atk2 once it reaches it;
    /// CheckAssetBundle and CommandAction apply the same rule, so the asset that was checked is the
    /// one instantiated.
    /// </summary>
    private const string EF_ATTACK_ATK1_NAME = "Atk1";
    private const string EF_ATTACK_ATK2_NAME = "Atk2";
    private const string EF_ATTACK_HIT_NAME = "Hit";

    protected BattleSkillManager m_battleSkillManager = null;
    /// <summary>
    /// Set after the first AddSSDamageEvent, so damage and hit effects are applied only once even
    /// if the event runs again.
    /// </summary>
    private bool m_isDamaged = false;

    private List<Enemy> m_targetList = new List<Enemy>();

    /// <summary>
    /// Attribute index from the skill's attribute bits, used for targeting and for each damage
    /// call; stays -1 until PreCalculate runs.
    /// </summary>
    private int m_mainAttr = -1;
    /// <summary>
    /// Both effect roots are created in CommandAction and destroyed by ResetObject when CommandEnd
    /// runs.
    /// </summary>
    private GameObject m_inEffectRootObject = null;
    private GameObject m_effectRootObject = null;

    public SpecialSkill_AccumulationAttack( Card card )
        : base( card )
    {

    }

    // 蓄積値
    protected abstract int GetAccumulatedValue();

    protected override void PreCalculate( Card card )
    {
        m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
        SkillData skillData = this._card.param.spSkillData;

        // 優先順位の高い属性を計算しておく
        m_mainAttr = Utils.GetAttrIndexByAttrBit( skillData.MakeAttributeBit() );

        // 防衛側なら敵UIを閉じる
        GameManager gameMgr = EL_Singleton<GameManager>.I;
        // Enemy UI hidden here is shown again at 4.5 s by either CommandEnd or the short-version
        // command, which use the same condition.
        if ( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() )
        {
            EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag( false );
        }

        // ターゲットの構築
        if ( skillData.target == ( int )SkillData.Target.All )
        {
            // Null and dead slots are skipped, so damage is only queued on living enemies.
            Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
            for ( int i = 0; i < enemys.Length; ++i )
            {
                if ( enemys[i] != null && enemys[i].IsDead() == false )
                {
                    m_targetList.Add( enemys[i] );
                }
            }
        }
        else
        {
            // ターゲットは一体限定
            m_targetList.Add( this._card.GetFinalTarget( m_mainAttr ) );
        }
        m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();

        // 発動エフェクトリソース情報作成
        MakeEffectResourceList();
    }

    // エフェクトの情報を作成
    protected abstract void MakeEffectResourceList();

    /// <summary>
    /// Times are seconds from the skill start. Damage comes at 4.7 s in both branches, after the
    /// 4.5 s step that restores the UI.
    /// </summary>
    protected override void CreateCommandList()
    {
        SpCommand command = new SpCommand();
        if ( CheckAssetBundle() == true )
        {
            // イベント演出開始
            command = new SpCommand();
            command.funcAction = this.CommandAction;
            command.invokeTime = 0.0f;
            this.m_commandList.Add( command );

            command = new SpCommand();
            command.invokeTime = 4.5f;
            command.funcAction = this.CommandEnd;
            this.m_commandList.Add( command );
        }
        else
        {
            // アセットバンドルが読めない場合は長演出無しの短縮版
            command = new SpCommand();
            command.invokeTime = 4.5f;
            command.funcAction = ( ) =>
            {
                GameManager gameMgr2 = EL_Singleton<GameManager>.I;
                if ( gameMgr2.IsDefender() || gameMgr2.IsSingle3dBattle() )
                {
                    EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag( true );
                }
            };
            this.m_commandList.Add( command );
        }
        command = new SpCommand();
        command.invokeTime = 4.7f;
        command.funcAction = this.AddSSDamageEvent;
        this.m_commandList.Add( command );
    }

    /// <summary>
    /// True only when the skill manager exists and both the intro effect and the attack effect
    /// chosen by the accumulated value are found.
    /// </summary>
    private bool CheckAssetBundle()
    {
        if (m_battleSkillManager == null)
        {
            return false;
        }
        GameObject in_gObj = m_battleSkillManager.SearchBundleResource(EF_ATTACK_IN_NAME);

        string ef_atk = (GetAccumulatedValue() < SSParam3) ? EF_ATTACK_ATK1_NAME : EF_ATTACK_ATK2_NAME;
        GameObject atk_gObj = m_battleSkillManager.SearchBundleResource(ef_atk);

        return (in_gObj != null && atk_gObj != null);
    }

    /// <summary>
    /// Hides the battle camera and UI, fades the background to black, and spawns the intro with the
    /// card's big texture on GC_cardMesh. It then spawns the attack effect at the origin and
    /// registers its camera, if any, with DeckManager and PostEffectController.
    /// </summary>
    private void CommandAction()
    {
        // カメラ・背景の制御
        GameManager.GetInstance().BattleCamera.gameObject.SetActive( false );
        EscapeBattleUI( 0.5f );
        ChangeBgColor( GameManager.GetInstance().defaultMulBGColor, new Color( 0, 0, 0 ), 0.18f, "RemoveBattleMap" );

        // カードメッシュをカード画像で置き換える
        if (m_inEffectRootObject == null && m_battleSkillManager != null)
        {
            m_inEffectRootObject = m_battleSkillManager.SearchAndInstantiate(EF_ATTACK_IN_NAME);
            if (m_inEffectRootObject != null)
            {
                Transform cardMeshTrans = Utils.TransformFind(m_inEffectRootObject.transform, "GC_cardMesh");
                if (cardMeshTrans != null)
                {
                    Renderer rend = cardMeshTrans.GetComponent<Renderer>();
                    Utils.SetRendererMainTexture(rend, this._card.param.bigTexture, false);
                }
            }
        }

        // 攻撃内容によって分岐
        string ef_atk = (GetAccumulatedValue() < SSParam3) ? EF_ATTACK_ATK1_NAME : EF_ATTACK_ATK2_NAME;
        m_effectRootObject = m_battleSkillManager.SearchAndInstantiate(ef_atk);
        if (m_effectRootObject != null)
        {
            Transform transEffectObj = m_effectRootObject.transform;
            transEffectObj.localPosition = Vector3.zero;

            Camera camera = m_effectRootObject.GetComponentInChildren<Camera>();
            if ( camera != null )
            {
                EL_Singleton<DeckManager>.I.SetExternalCamera( camera );
                EL_Singleton<PostEffectController>.I.Register( camera );

                Utils.DisableCullingMaskForSpecialSkillLayer( camera );
            }

        }

        this.OnFinishCommandAction();
    }

    /// <summary>
    /// Reverses CommandAction: shows enemy UI again where PreCalculate hid it, destroys the
    /// effects, and restores the UI, battle camera, field, external camera and background color.
    /// </summary>
    private void CommandEnd()
    {
        // カメラ・背景の制御
        GameManager gameMgr = EL_Singleton<GameManager>.I;
        if ( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() )
        {
            EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag( true );
        }

        Utils.SafeDestroy( ref this.m_rootEffectObject );
        ReturnBattleUI(0.5f);
        EL_Singleton<GameManager>.I.BattleCamera.gameObject.SetActive( true );
        EL_Singleton<BattleField>.I.ShowBattleField();
        EL_Singleton<DeckManager>.I.ResetExternalCamera();
        ReturnBgColor( Color.black, DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME );
        ResetObject();
    }

    private void ResetObject()
    {
        Utils.SafeDestroy(ref m_inEffectRootObject);
        Utils.SafeDestroy(ref m_effectRootObject);
    }

    // 攻撃効果付与イベントを設定する
    protected void AddSSDamageEvent()
    {
        if ( this.m_isDamaged == true )
        {
            return;
        }

        // スペシャルスキルの処理の準備・登録
        for ( int i = 0, count = m_targetList.Count; i < count; ++i )
        {
            // isLast is always false here. Each target also gets a Hit effect at its position, and
            // its SE child plays its sound when the sound manager is valid.
            AddSSDamage( m_targetList[i], m_mainAttr, false );

            // 命中エフェクト作成
            GameObject gObj = m_battleSkillManager.SearchAndInstantiate(EF_ATTACK_HIT_NAME);
            if (gObj != null)
            {
                Transform trans = gObj.transform;
                trans.position = m_targetList[i].transform.position;
                trans.localScale = Vector3.one;
                Transform wkTrans = trans.FindChild("SE");
                if (wkTrans != null && SoundManager.IsValid())
                {
                    SoundManager.I.PlaySEByAwake(wkTrans.gameObject);
                }
            }
        }
        m_isDamaged = true;

        this.OnFinishCommandAddDamage();
    }

    // Enemyに攻撃効果を付与する
    private void AddSSDamage( Enemy target, int attr, bool isLast )
    {
        // アップ情報の計算
        int GetAttackUpBuff;
        float ExAttBuff;
        _card.GetAttackUpBuff( out ExAttBuff, out GetAttackUpBuff );

        SkillData skillData = this._card.param.spSkillData;

        float baseEffectValue = ( float)SSParam;
        float maxEffectValue = ( float )SSParam2;
        float maxAccumulatedValue = ( float )SSParam3;
        float expParam = ( float )SSParam4;

        float effectValue = CalcEffectValue(baseEffectValue, maxEffectValue, maxAccumulatedValue, expParam );

        // 貫通系の計算
        int effectIntValue = 0;
        int effectPassValue = Mathf.FloorToInt( effectValue );
        //全パラメータ共通化
        if ( skillData.paramType == SkillData.PARAM_PERCENT )
        {
            // For percent skills the base is the card's final attack and the effect value becomes
            // a buff, so 150 adds 1.5 to ExAttBuff. Otherwise the floored effect value is used
            // directly.
            effectIntValue = this._card.CalcFinalAdvAttack();
            ExAttBuff += effectValue / 100.0f;
        }
        else
        {
            effectIntValue = Mathf.FloorToInt( effectValue );
        }

        // ダメージ計算用データ作成
        SkillData.ContructParam param = EL_Singleton<EnemyManager>.I.MakeSpSkillDamageParam( this._card, target, attr, effectIntValue, ExAttBuff,  GetAttackUpBuff,
        effectPassValue, 0, ( SkillData.Type ) skillData.type, Enemy.Damage.EffectType.Invalid, false );
        param.isLast = isLast;

        // ダメージ計算
        target.AddSSDamage( param, true );
    }

    /// <summary>
    /// Clamps the accumulated value into 0..SSParam3 and returns SSParam plus SSParam2 ×
    /// (accumulated / SSParam3)^(SSParam4 / 100). Example with base 100, max 200, cap 10 and
    /// accumulated 5: an exponent of 100 gives 100 + 200 × 0.5 = 200, and an exponent of 200 gives
    /// 100 + 200 × 0.25 = 150.
    /// </summary>
    float CalcEffectValue(float baseEffectValue, float maxEffectValue, float maxAccumulatedValue,float expParam )
    {
        float accumulatedValue = GetAccumulatedValue();
        accumulatedValue = Mathf.Clamp( accumulatedValue, 0.0f, maxAccumulatedValue );

        //指数部分
        float exponentParam = expParam / 100.0f;

        //基礎威力
        float effectValue = baseEffectValue;
        // A zero cap skips the curve and returns the base alone, which also avoids dividing by
        // zero.
        if ( maxAccumulatedValue != 0 )
        {
            effectValue += maxEffectValue * ( Mathf.Pow( accumulatedValue / maxAccumulatedValue, exponentParam ) );
        }
        return effectValue;
    }

    /// <summary>
    /// Subclass hooks: the first runs at the end of CommandAction, and the second runs after damage
    /// is queued, only on the first AddSSDamageEvent.
    /// </summary>
    protected abstract void OnFinishCommandAction();
    protected abstract void OnFinishCommandAddDamage();
}
