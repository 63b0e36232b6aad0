/*
 * Runs a card special attack that hits first with the card's main attribute and then with its sub
 * attribute, and picks one of two presentations by rarity. SS and SS_PLUS cards, and L cards that
 * fail the legend test, turn the battle camera toward the enemies and spawn a magic circle. Action
 * then steps a timed state machine that lands one main hit and one sub hit per target, walking a
 * snapshot of living enemies when the skill targets all. L cards whose flag is set and whose skill
 * targets all instead spawn a full-screen zone prefab with its own camera, and hand the hits to
 * two AttackEffectLegend timers, one per attribute, which call back into LegendAttack to damage
 * every enemy at once. The base class calls the overridden phase methods in its own order, and
 * they share state through _counter, m_cameraType, the cached damage values and the target list;
 * SetupReturnDeck or OnSoftwareReset undoes the camera, UI and prefab changes.
 */
using UnityEngine;
using System.Collections.Generic;

// 2属性攻撃
internal class SpecialSkill_TwoAttrAttack 
	: SpecialSkill_Base
{
    /// <summary>
    /// Delay in seconds between a target's main-attribute hit and its sub-attribute hit in Action.
    /// The Attack step loads it into m_attackCounter, so AttackSub runs about 0.3 s later.
    /// </summary>
    private const float SUB_ATTACK_INTERVAL         = 0.3f; //サブ属性の攻撃の間隔

    /// <summary>
    /// Used twice: as the _counter value set when the SSRare magic circle stage begins in
    /// UpdateMoveCard, and as the pause between one target's hits and the next target's PreAttack
    /// step in Action.
    /// </summary>
    private const float SS_NEXT_CLUSTER_INTERVAL    = 0.5f;
    /// <summary>
    /// Rotation time in seconds that SetupAction passes to SetupSSRareActionCamera when it turns
    /// the camera toward an enemy.
    /// </summary>
    private const float SS_ENEMY_ATTENTION_TIME     = 4f;

    /// <summary>
    /// Passed as the start delay of both AttackEffectLegend timers, so main and sub beams start
    /// together and their hits are spaced only by the two different hit intervals.
    /// </summary>
    private const float LEGEND_SUB_ATTACK_INTERVAL     = 0f; //L,LPはサブ属性の攻撃の間隔は0


    private const float LEGEND_EFFECT_EMISSION_INTERVAL = 0.5f; //L,LPの攻撃の間隔
    /// <summary>
    /// Countdown that MoveCardStart loads into _counter for LegendRare; the zone prefab is spawned
    /// when UpdateMoveCard drains it.
    /// </summary>
    private const float LEGEND_ZONE_APPEAR_TIME = 0.4f; // Z_eroDEアニメーション

    /// <summary>
    /// Starting value of m_mahoujinAppearTime: in the Mahoujin state, BeginUpdate waits this long
    /// before it creates the legend magic circle.
    /// </summary>
    private const float LEGEND_MAHOUJIN_APPEAR_TIME = 0.1f;

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	// メンバ変数
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
    private CameraType m_cameraType;                                // カメラの種類
    
    /// <summary>
    /// Read from the GUI camera just before the zoom tween in MoveCameraStart. SetupReturnDeck uses
    /// it as the tween target so the UI camera returns to its former size.
    /// </summary>
    private float   m_guiCameraDefaultSize   = 0f;                  // UIカメラのデフォルト高さ
    /// <summary>
    /// Ratio applied to m_guiCameraDefaultSize for the zoom. LegendRare keeps 0.48, so a size of 5
    /// tweens to 2.4. SSRare replaces it with a base-class constant chosen by battle mode.
    /// </summary>
    private float   m_escapeCameraOrtho      = 0.48f;                  // 退避OrthoSize

    /// <summary>
    /// Gates the white-to-default background flash in SetupCharaBigPos for SSRare.
    /// </summary>
    private bool    m_isEnableFlash          = true;

    // 敵ユニットマネージャー
    EnemyManager m_enemyMgr     = null;

    /// <summary>
    /// The card's special skill definition. Its target field chooses between all-enemy and
    /// single-target behavior, and its paramType picks the damage formula.
    /// </summary>
    SkillData   m_spSkillData   = null;

	/// <summary>
	/// Position in the all-enemy sweep. AttackWait increments it and compares it with
	/// m_targetCount, and it also indexes the effect arrays.
	/// </summary>
	int   m_attackCount     = 0;    // 全体攻撃の数

	/// <summary>
	/// Living enemies gathered by SetupAction when the skill targets all. The head entry is the
	/// current target; AttackWait removes it before taking the next head.
	/// </summary>
	private List<Enemy>	m_targetList	= new List<Enemy>();

	/// <summary>
	/// Starts at Attack so the first pass of Action hits at once, without the PreAttack steps that
	/// later targets go through.
	/// </summary>
	AttackState				m_attackState   = AttackState.Attack;               // メインとサブの攻撃を制御

    /// <summary>
    /// Countdown in seconds. Action advances m_attackState only on a call where it is already at or
    /// below zero, so a step set with a nonzero value waits that long.
    /// </summary>
    private float		    m_attackCounter = 0.0f;                             // 攻撃のインターバル

	/// <summary>
	/// Current target of the all-enemy sweep. It stays null for single-target skills, where each
	/// hit picks its own target through GetFinalTarget.
	/// </summary>
	Enemy	m_target	= null;

    /// <summary>
    /// Indexed by m_attackCount and passed to InvokeSSRareHitEffect: this array for main hits, the
    /// next one for sub hits.
    /// </summary>
    UnityEngine.GameObject[]    m_effectArray   = new UnityEngine.GameObject[5];
    UnityEngine.GameObject[]    m_effectArraySub   = new UnityEngine.GameObject[5];

    /// <summary>
    /// Damage inputs cached by SetupAction for the SSRare path: base damage, the buff percentage
    /// and value, the main and sub attributes, and the size of the target sweep.
    /// </summary>
    int     m_tmpDamage;
    float   m_tmpPercentage;
    int     m_tmpValue;
    int     m_tmpAttr;
    int     m_tmpAttrSub;
    int     m_targetCount;

	/// <summary>
	/// Set by GetFinalTarget before it runs the Card.Check chain, so GetKillList and the affinity
	/// filters score enemies against the sub attribute instead of the main one.
	/// </summary>
	bool						m_isSubForTarget = false;

    // Legend & Rare(L,LP)
    #region L,LPのメンバ

    class AttackEffectLegend
    {
        /// <summary>
        /// Each instance is a timed script for one attribute of the legend attack. After its start
        /// delay it spawns a beam and an aura, then waits HIT_EFFECT_INTERVAL (main) or
        /// HIT_EFFECT_INTERVAL_SUB (sub) and spawns the hit effect. It then waits ATTACK_WAIT_TIME,
        /// deals damage through the owner and sets IsFinish. With zero start delays, main damage
        /// lands about 2.53 s in and sub damage about 3.88 s in.
        /// </summary>
        public const float HIT_EFFECT_INTERVAL  = 2f;
        public const float HIT_EFFECT_INTERVAL_SUB  = 3.35f;
        public const float ATTACK_WAIT_TIME = 0.530f;

        /// <summary>
        /// Beam sound delay, counted from the start delay. The constructor adds it to that delay,
        /// and the countdown only runs in the InvokeHitEffect state, so with a zero start delay the
        /// sound plays 1.5 s after the beam appears.
        /// </summary>
        public const float BEAM_SE_PLAY_TIMER = 1.5f;
        public const float ATTACK_SE_PLAY_TIMER = 1.2f;

        /// <summary>
        /// The skill that created this effect; damage, the hit effect and the extension effect are
        /// all passed back to it.
        /// </summary>
        private SpecialSkill_TwoAttrAttack  m_Owner;

        /// <summary>
        /// One countdown reused in turn: the start delay, then the wait before the hit effect, then
        /// the wait before damage.
        /// </summary>
        private float   m_emissionTimer = 0f;       //L,LPの攻撃の間隔
        /// <summary>
        /// After a sound plays, float.MaxValue is written into this timer or m_sePlayTimer, and the
        /// checks exclude that value, so each sound fires only once.
        /// </summary>
        private float   m_playBeamEffectSeTimer = 0f; 

        private AttackState m_state = AttackState.None;

        private float   m_sePlayTimer = 0f;

        private bool    m_isFinish = false;

        private int     m_attr = -1;

        private UnityEngine.GameObject  m_beamEffect    = null;
        private UnityEngine.GameObject  m_AuraEffect    = null;
        private UnityEngine.GameObject  m_hitEffect     = null;

        private bool m_isSub = false;

        /// <summary>
        /// Starts in InvokeEffect. isSub selects the longer hit interval and the upper beam
        /// position.
        /// </summary>
        public AttackEffectLegend( SpecialSkill_TwoAttrAttack owner, float emissionTimer, int attr, bool isSub)
        {
            m_Owner                 = owner;
            m_emissionTimer         = emissionTimer;
            m_playBeamEffectSeTimer = emissionTimer + BEAM_SE_PLAY_TIMER;      

            m_state                 = AttackState.InvokeEffect;

            m_attr                  = attr;
            
            m_isSub                 = isSub;
        }

        /// <summary>
        /// Each state subtracts the frame time from m_emissionTimer and moves on when it reaches
        /// zero. None matches no case, so calls after finishing change nothing.
        /// </summary>
        public void Update()
        {
             switch( m_state )
             {
                case AttackState.InvokeEffect: // エフェクトの発動
                    m_emissionTimer -= Time.deltaTime;

                    if ( m_emissionTimer <= 0f )
                    {
                        InvokeBeamEffect( m_attr );
                        InvokeAuraEffect( m_attr );

                        m_sePlayTimer       = ATTACK_SE_PLAY_TIMER;
                        m_emissionTimer      = m_isSub == false ? HIT_EFFECT_INTERVAL : HIT_EFFECT_INTERVAL_SUB;   // 発動したら次のエフェクトの発動のカウンターをセット

                        m_state             = AttackState.InvokeHitEffect;

                        
                    }
                    break;
                case AttackState.InvokeHitEffect:  // 最初の攻撃が当たったのエフェクトから攻撃
                    m_emissionTimer -= Time.deltaTime;

                    m_playBeamEffectSeTimer -= Time.deltaTime;

                    if ( m_playBeamEffectSeTimer <= 0f && m_playBeamEffectSeTimer != float.MaxValue )
                    {   //最初はインターバルが長い
                        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Big, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        m_playBeamEffectSeTimer   = float.MaxValue;
                    }
                      
                    if ( m_emissionTimer <= 0f )
                    {
                        // Spawns the attribute's hit effect through the owner; damage waits until
                        // the ATTACK_WAIT_TIME countdown in ShowDamage ends.
                        m_Owner.InvokeLegendHitEffect( m_attr, m_hitEffect ); //ヒットエフェクトの開始な催す

                        m_emissionTimer = ATTACK_WAIT_TIME;

                        m_state = AttackState.ShowDamage;
                    }
                    break;
                case AttackState.ShowDamage:    // ダメージを表示する
                    m_sePlayTimer -= Time.deltaTime;

                    if ( m_sePlayTimer <= 0f && m_sePlayTimer != float.MaxValue )
                    {
                        // The sound is skipped when the enemy manager already holds a card attack
                        // extension effect.
                        if( EL_Singleton<EnemyManager>.GetInstance().m_cardAttackEffectExt == null )
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidDie, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                        }

                        m_sePlayTimer = float.MaxValue;
                    }

                    m_emissionTimer -= Time.deltaTime;

                    if ( m_emissionTimer <= 0f )
                    {
                        // Deals damage to every enemy at once, then requests the extension effect,
                        // which the owner creates only for the first effect that gets here.
                        m_Owner.LegendAttack( m_attr );
                        m_Owner.InvokeLegendExtEffect( m_attr );

                        // Beam and aura are destroyed as soon as the damage has been dealt.
                        if( m_beamEffect != null )
                        {
                            Object.Destroy( m_beamEffect );
                            m_beamEffect = null;
                        }

                        if( m_AuraEffect != null )
                        {
                            Object.Destroy( m_AuraEffect );
                            m_AuraEffect = null;
                        }

                        // Action returns true only once every AttackEffectLegend in the list
                        // reports this flag.
                        m_isFinish      = true;
                        m_state = AttackState.None;
                    }


                    break;
             }
        }

       

        public bool IsFinish { get { return m_isFinish; } }

        /// <summary>
        /// Attribute indices 0 to 4 select the fire, water, thunder, dark and light prefabs. The
        /// main beam is placed below center and the sub beam above it.
        /// </summary>
        private void InvokeBeamEffect(int attr)
        {
            string path = "Prefabs/Battle/Effect/";

            switch( attr )
            {
                case 0:
                    path += "LGND_SS_DE_Beam_Fire";
                    break;
                case 1:
                    path += "LGND_SS_DE_Beam_Water";
                    break;
                case 2:
                    path += "LGND_SS_DE_Beam_Thunder";
                    break;
                case 3:
                    path += "LGND_SS_DE_Beam_Dark";
                    break;
                case 4:
                    path += "LGND_SS_DE_Beam_Light";
                    break;
            }

            m_beamEffect    =  (UnityEngine.GameObject)Object.Instantiate( Resources.Load( path ) );

            Vector3 pos = new Vector3();

            if ( m_isSub == false )
            {
                pos = new Vector3( 0f, -0.5f, 0f );
            }
            else if ( m_isSub == true )
            {
                pos = new Vector3( 0f, 0.5f, 0f );
            }

            m_beamEffect.transform.position = pos;
        }

        /// <summary>
        /// Spawns the matching aura at z -20 and plays the skill sound, once per effect instance.
        /// </summary>
        private void InvokeAuraEffect( int attr )
        {
            string path = "Prefabs/Battle/Effect/";

            switch ( attr )
            {
                case 0:
                    path += "LGND_SS_DE_Aura_Fire";
                    break;
                case 1:
                    path += "LGND_SS_DE_Aura_Water";
                    break;
                case 2:
                    path += "LGND_SS_DE_Aura_Thunder";
                    break;
                case 3:
                    path += "LGND_SS_DE_Aura_Dark";
                    break;
                case 4:
                    path += "LGND_SS_DE_Aura_Light";
                    break;
            }

            m_AuraEffect = (UnityEngine.GameObject)Object.Instantiate( Resources.Load( path ) );
            m_AuraEffect.transform.position = new Vector3( 0f, 0f, -20f );

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
        
        /// <summary>
        /// States of one legend effect, kept apart from the outer AttackState used by the SSRare
        /// path.
        /// </summary>
        private enum AttackState
        {
            None,
            InvokeEffect, //エフェクトの発動
            InvokeHitEffect,  //最初の攻撃が当たったのエフェクトから攻撃
            ShowDamage,   //ダメージを表示する
        }
    };

    /// <summary>
    /// Filled by PrepareAttackEffectLegend with one main effect and one sub effect. BeginUpdate
    /// updates them and Action polls them.
    /// </summary>
    List<AttackEffectLegend> m_effectLegendList = new List<AttackEffectLegend>();

    /// <summary>
    /// Counts down in BeginUpdate while the state is Mahoujin.
    /// </summary>
    float m_mahoujinAppearTime = LEGEND_MAHOUJIN_APPEAR_TIME;

    /// <summary>
    /// Created by the first InvokeLegendExtEffect call and destroyed in SetupReturnDeck or
    /// OnSoftwareReset.
    /// </summary>
    GameObject m_legendExtEffectObj = null;             // Legend,Legend LP追加エフェクト

    /// <summary>
    /// Zone prefab spawned in UpdateMoveCard. It carries the legend camera, the card art and the
    /// DE_magicc parent for the magic circle.
    /// </summary>
    UnityEngine.GameObject m_legendZoneObj  = null;     // Legend & Rare画面演出（ゼロdeから）
    /// <summary>
    /// SetupSummon holds back while this animation is still playing.
    /// </summary>
    UnityEngine.Animation m_legendZoneAnim  = null;     // Legend & Rare画面演出アニメーション

    /// <summary>
    /// One-shot guard so BeginUpdate creates the legend magic circle only once.
    /// </summary>
    private bool m_isMahoujinAppeared      = false;     // 魔法陣の出現をTrueにする

    #endregion

	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// メソッド
	//
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	//------------------------------------------------------------------
	// init

	public SpecialSkill_TwoAttrAttack( Card card ) 
		: base(card)
	{
		// Caches the enemy manager and the skill definition that every later phase uses.
		m_enemyMgr          = EL_Singleton<EnemyManager>.GetInstance();
        m_spSkillData           = _card.param.spSkillData;

        //////
        // カメラの種類
        switch( (Consts.RARITY)card.param.rarity )
        {
        // SS and SS_PLUS always use SSRare. Any rarity other than these and L leaves m_cameraType
        // at its default Right, for which UpdateMoveCard and UpdateSummon fall back to the base
        // class.
        case Consts.RARITY.SS:
        case Consts.RARITY.SS_PLUS:
            m_cameraType    = CameraType.SSRare;
            break;
        case Consts.RARITY.L:
            // Only an L card with IsAdSSActiveFlag and an all-enemy skill gets LegendRare. This
            // guarantees that PrepareAttackEffectLegend adds both effects.
            if( card.param.IsAdSSActiveFlag && IsAttackAll() ){
                m_cameraType =  CameraType.LegendRare;
            }
            else{
                m_cameraType = CameraType.SSRare;
            }
            break;
        }

        //////
		GameManager gameManager = EL_Singleton<GameManager>.I;
		if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
		{
			// 3DGvGの防衛側ではQuizManagerが存在しない
			// また、QuizManager内でEnemyUIの破棄・生成処理が施されているため
			// SpecialSkillの演出時にエネミーのUIを非表示にするためにはここで非表示にしておく必要がある
			EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(false);
		}

		card.DisappearCharaSSValidEffect(false);
	}

	//------------------------------------------------------------------
	// update

    protected override void MoveWindowStart()
    {
        MoveWindowStart(true);
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////////
    // カードの中心を持ってくる
    /////////////////////////////////////////////////////////////////////////////////////////////////////////
    protected override void MoveCardStart()
    {
        // SSRare hands timing and position to the base overload. LegendRare only starts the
        // LEGEND_ZONE_APPEAR_TIME countdown that UpdateMoveCard watches.
        switch( m_cameraType )
        {
        case CameraType.SSRare:
            base.MoveCardStart(1*0.5f, 0.5f, new Vector3(
                -32f,
                  1930f, 
                -100f)
                 );
            break;
        case CameraType.LegendRare:
            _counter = LEGEND_ZONE_APPEAR_TIME;
            break;
        }
    }

    protected override void MoveCameraStart()
    {
        // LegendRare fades the background to black, calls RemoveBattleMap on the card object when
        // the fade completes, and shrinks the UI camera. The other types move and rotate the
        // battle camera and the enemies.
        if( m_cameraType == CameraType.LegendRare )
        {
			// 背景カーテン
		    iTween.ValueTo(_card.gameObject,
		                    iTween.Hash(
		                                "from"      , EL_Singleton<GameManager>.GetInstance().defaultMulBGColor
		                               ,"to"        , new Color( 0f, 0f, 0f )
		                               ,"time"      , 0.18f
		                               ,"onupdate"  , "OnUpdateSendMulBGColor"
		                               ,"oncomplete", "RemoveBattleMap" //バトルマップの詳細削除
		                               ,"oncompletetarget"
		                               ,_card.gameObject
		                               ,"absoluteapply"  , true
		                                ,"absolutecomplete" , true
		                               )
		                    );

            // Captured before the tween so SetupReturnDeck can tween back from the shrunken size
            // to this value.
            m_guiCameraDefaultSize  = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize;

            iTween.ValueTo(_card.gameObject,
                            iTween.Hash(
                                        "from"      , m_guiCameraDefaultSize
                                       ,"to"        , m_guiCameraDefaultSize*m_escapeCameraOrtho
                                       ,"time"      , 0.5f
                                       ,"easetype"  , iTween.EaseType.easeInQuad
                                       ,"onupdate"  , "OnUpdateUICameraRemove"
                                       ,"absoluteapply"  , true
                                       )
                            );
        }
        else
        {
            // The three entries of each array line up with the CameraType values Right, Left and
            // SSRare. For SSRare (value 2) the camera goes to (5, -1.8, -16) with rotation (5,
            // 343, 20), and the enemies turn to 346, all over 1.5 s.
            float sp = 1.5f;

            Vector3[]   positions   = new Vector3[]
                                {
                                    new Vector3(  8f,    5f,   -7f) 
                                   ,new Vector3( -7f,    3f,   -7.47f)
                                   ,new Vector3(  5,    -1.8f,    -16)
                                };


            Vector3[]   rotations   = new Vector3[]
                                {
                                    new Vector3(  30f,  -50f,   0)
                                   ,new Vector3( 13.8f, 44.69f, 0f)
                                   ,new Vector3( 5,     343,    20)
                                };

            float[]     rot         = new float[]
                                {
                                    -28f
                                   ,50f
                                   ,346f
                                };

            GameObject  _cameraObj  = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject;
            iTween.EaseType     easeType    = iTween.EaseType.easeInOutExpo;

                                  
            iTween.MoveTo(_cameraObj, 
                            iTween.Hash(
                                        "position"  , positions[(int)m_cameraType]
                                       ,"time"      , sp
                                       ,"easetype"  , easeType
                                       ,"absoluteapply" , true
                                       )
                           );

            iTween.RotateTo(
                            _cameraObj,
                            iTween.Hash(
                                        "rotation"  , rotations[(int)m_cameraType]
                                       ,"time"      , sp
                                       ,"easetype"  , easeType
                                       ,"absoluteapply" , true
                                       )
                            );

            EL_Singleton<EnemyManager>.GetInstance().RotateEnemy( rot[(int)m_cameraType], sp, easeType );

            // Only SSRare dims the background and zooms the UI camera here. Right and Left leave
            // both alone, and SetupReturnDeck likewise skips the restore tween for them.
            if ( m_cameraType == CameraType.SSRare )
            {
                // 背景カーテン
                iTween.ValueTo(_card.gameObject,
                                iTween.Hash(
                                            "from"          , EL_Singleton<GameManager>.GetInstance().defaultMulBGColor
                                           ,"to"            , new Color( 0f, 0f, 0f )
                                           ,"time"          , 0.3f
                                           ,"onupdate"      , "OnUpdateSendMulBGColor"
                                           ,"absoluteapply" , true
                                           )
                                );

                m_guiCameraDefaultSize  = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize;

                GameManager gameManager = EL_Singleton<GameManager>.I;
                if ( gameManager.IsDefender() == true || gameManager.IsSingle3dBattle() == true )
                {
                    m_escapeCameraOrtho = DEFENDER_CAMERA_OUTHO_SIZE;  // 3DGvGは横並びになるので視野を広くする
                }
                else
                {
                    m_escapeCameraOrtho = CAMERA_ORTHO_SIZE;
                }

                iTween.ValueTo(_card.gameObject,
                                iTween.Hash(
                                            "from"      , m_guiCameraDefaultSize
                                           ,"to"        , m_guiCameraDefaultSize*m_escapeCameraOrtho
                                           ,"time"      , 0.5f
                                           ,"easetype"  , iTween.EaseType.easeInQuad
                                           ,"onupdate"  , "OnUpdateUICameraRemove"
                                           ,"absoluteapply"  , true
                                           )
                                );
            }
        }
    }

    /// <summary>
    /// Drives the wait after MoveCardStart. Right and Left defer entirely to the base class.
    /// </summary>
    protected override void UpdateMoveCard()
    {
        if( m_cameraType != CameraType.SSRare && m_cameraType != CameraType.LegendRare )
        {
            base.UpdateMoveCard();
            return;
        }

        // _counter was set by MoveCardStart: LEGEND_ZONE_APPEAR_TIME for LegendRare, or by the
        // base overload for SSRare.
        _counter -= Time.deltaTime;

		if (m_cameraType == CameraType.LegendRare 
			&& _counter <= 0)
		{
			_counter = 1f;

            // Hides the original card and its old magic circle before the zone prefab takes over
            // the view.
            Utils.DeactivateChildren(_card.CardBody.gameObject);
            if( _card.MahoujinEffect != null )
            {
                Object.Destroy(_card.MahoujinEffect);
                _card.MahoujinEffect = null;
            }
            
            m_legendZoneObj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/LGND_SS_DE_Cam"));

            // Puts the card's big texture onto the chara_card renderer inside the zone prefab, so
            // the cut-in shows this card.
            Transform chara_card    = m_legendZoneObj.transform.FindChild("DE_chara/chara_card");
            chara_card.gameObject.GetComponent<Renderer>().material.mainTexture  = _card.param.bigTexture;
           
            m_legendZoneAnim        = m_legendZoneObj.GetComponent<Animation>();

			// The zone's own camera replaces the battle camera until SetupReturnDeck reactivates
			// the battle camera.
			EL_Singleton<DeckManager>.GetInstance().SetLegendCamera(m_legendZoneObj.transform.FindChild("DE_Cam/BattleCamera").gameObject);
			EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(false);

			// カメラにポストエフェクト適用
			Camera cam = m_legendZoneObj.GetComponentInChildren<Camera>();
			// Registers the zone camera with the post-effect controller and strips the special
			// skill layer from its culling mask.
			if (cam != null)
			{
				EL_Singleton<PostEffectController>.I.Register(cam);
				// 昔のが適応されないように調整
				Utils.DisableCullingMaskForSpecialSkillLayer(cam);
			}

            // Creates the two legend effects here. BeginUpdate advances them from its next call
            // on, whatever the phase state is.
            PrepareAttackEffectLegend();

            SetState(State.Mahoujin);
        }

        //召喚に移行
        if ( (m_cameraType == CameraType.SSRare) && _counter <= 0)
        {
            _counter = SS_NEXT_CLUSTER_INTERVAL;

            // オリジナルカード非表示
            Utils.DeactivateChildren(_card.CardBody.gameObject);

            // 魔法陣
            if ((Object)_card.MahoujinEffect != (Object)null)
            {
                Object.Destroy(_card.MahoujinEffect.gameObject);
                _card.MahoujinEffect = null;
            }

            // Only attributes 0 to 2 have a magic circle prefab here. GetMahoujinPos returns (4,
            // -2.7, -13) for SSRare, and the circle is tilted 75 degrees and scaled to 0.035.
            switch( _card.param.attr )
            {
            case 0: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));break;
            case 1: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));break;
            case 2: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));break;
            }
            _card.MahoujinEffect.transform.position      = GetMahoujinPos();
            _card.MahoujinEffect.transform.rotation      = Quaternion.Euler(new Vector3(75f, 0f, 0f));
            _card.MahoujinEffect.transform.localScale    = new Vector3(0.035f, 0.035f, 0.035f);

            SetState(State.Mahoujin);
        }
    }




    /// <summary>
    /// While LegendRare, advances both legend effects on every call, even outside the Mahoujin
    /// state, and then handles the delayed magic circle.
    /// </summary>
    protected override void BeginUpdate()
    {
        base.BeginUpdate();

        if( m_cameraType != CameraType.LegendRare )
            return;

        foreach( AttackEffectLegend i_effect in m_effectLegendList )
        {
            i_effect.Update();
        }

         
        if ( m_cameraType == CameraType.LegendRare
            && _state == State.Mahoujin
			&& !m_isMahoujinAppeared)
		{
            if ( m_mahoujinAppearTime > 0f )    //魔法陣を遅く表示する
            {
                m_mahoujinAppearTime -= Time.deltaTime;
                return;
            }

            switch( _card.param.attr )
            {
            case 0: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));break;
            case 1: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));break;
            case 2: _card.MahoujinEffect = (UnityEngine.GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));break;
            }

            // Forces the sprite renderer on, then parents the circle under the zone's DE_magicc
            // node with a local placement so it follows the zone animation.
            exSprite mahouObj = _card.MahoujinEffect.GetComponent<exSprite>();
            mahouObj.renderer.enabled = true;

            Transform parent_m_legendZoneObj = m_legendZoneObj.transform.FindChild( "DE_magicc" );

		    _card.MahoujinEffect.transform.parent           = parent_m_legendZoneObj;
		    _card.MahoujinEffect.transform.localPosition    = new Vector3( 0f, 0f, 0f );
		    _card.MahoujinEffect.transform.localRotation    = Quaternion.Euler(new Vector3(90f, 0f, 0f));
		    _card.MahoujinEffect.transform.localScale       = new Vector3( 0.04f, 0.04f, 1f );

            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ActionSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

			m_isMahoujinAppeared = true;
		}
    }

    protected override void SetupSummon()
    {
        // ゼロdeカットイン待ち
        if( m_legendZoneAnim != null && m_legendZoneAnim.isPlaying == true )
        {
            return;
        }

        // Once the zone animation has stopped, LegendRare skips the base summon and waits 0.3 s in
        // UpdateSummon. SSRare runs the base summon and then SetupMoveCameraToTarget, which sets a
        // 1 s wait.
        if( m_cameraType == CameraType.LegendRare )
        {
            SetState( State.Summon );
            _counter   = 0.3f;
        }
        else
        {
            base.SetupSummon();

            if( m_cameraType == CameraType.SSRare)
            {
                SetupMoveCameraToTarget();
            }
        }
    }

    protected override void UpdateSummon()
    {
        if( m_cameraType != CameraType.SSRare && m_cameraType != CameraType.LegendRare )
        {
            base.UpdateSummon();
            return;
        }

        // Counts down the wait set in SetupSummon, then runs SetupAction and enters the Attack
        // state.
        _counter -= Time.deltaTime;
        if( _counter <= 0f )
        {
            SetupAction();
            SetState(State.Attack);
        }
    }



    /// <summary>
    /// 必要なデータなどを作成する
    /// </summary>
	protected override void SetupAction()
    {
        //// Legend & Rareのみダメージの処理を別で行う
        if ( m_cameraType == CameraType.LegendRare ) return;

        // Buffs fill m_tmpPercentage and m_tmpValue first; the percent formula then adds the skill
        // bonus on top of the buff percentage.
        _card.GetAttackUpBuff(out m_tmpPercentage, out m_tmpValue);

        // 最終値を計算
        int l_skillParam = SSParam;

        // 発動パラメータ上昇スキルをかけても面白くないので２回目以降は追加されない
        SkillData l_paramUpSkill = _card.CalcSpecialSkillParamUp( SkillData.Type.TwoAttrAttack );
        // Example: SSParam 200 plus a param-up of 50 gives 250. With PARAM_PERCENT that adds (250
        // - 100) / 100 = 1.5 to the buff percentage; with PARAM_VALUE, 250 is used as the damage
        // itself.
        l_skillParam += l_paramUpSkill.param;

        // ダメージ計算式のタイプ
        // (攻撃力/100) × (SSパラメータ) × (属性相性倍率,タイプがDefault固定なのでここでは入れない)
        if ( m_spSkillData.paramType == SkillData.PARAM_PERCENT ) // (攻撃力/100) × (SSパラメータ)　多属性
        {
            m_tmpDamage     = _card.CalcFinalAdvAttack();
            m_tmpPercentage += (float)( l_skillParam - 100 ) / 100f;
        }
        // 攻撃力 × (SSパラメータ)　一点破壊
        else if ( m_spSkillData.paramType == SkillData.PARAM_VALUE ) 
        {
            m_tmpDamage	    = l_skillParam;
        }
        m_tmpAttr       = _card.param.attr;
        // The main hit and the sub hit later read these two attributes.
        m_tmpAttrSub    = _card.param.GetSubAttribute();
  
		if (m_target != null)
		{
			m_target = null;
		}

		// Only all-enemy skills build the list, from enemies alive at this moment. Enemies that
		// die later stay in the list, but Action's IsDead check keeps them from being damaged.
		if (IsAttackAll())
		{
	        foreach (Enemy i_enemy in m_enemyMgr.GetAllEnemy())
	        {
		        if (i_enemy != null && i_enemy.IsDead() == false)
		        {
			        m_targetList.Add(i_enemy);
		        }
            }
		}

		// Fixed size of the sweep. A single-target skill leaves it at 0, so AttackWait finishes
		// after the first main and sub hit.
		m_targetCount = m_targetList.Count;
        
        if (m_targetList.Count > 0)
        {
	        m_target = m_targetList[0];
		}

		// 演出では敵キャラにカメラを向ける
        SetupSSRareActionCamera(SS_ENEMY_ATTENTION_TIME);
    }

    /// <summary>
    /// Polled until it returns true. LegendRare only waits for both legend effects to finish. Other
    /// types step the state machine once each time m_attackCounter runs out.
    /// </summary>
    protected override bool Action()
    {
        if ( m_cameraType == CameraType.LegendRare )
        {
            foreach ( AttackEffectLegend i_effect in m_effectLegendList )
            {
                if ( i_effect.IsFinish == false )
                {
                    return false;
                }
            }

            return true;
        }

        bool isUpdateAttackCounter = false;
        bool isEndAttacking        = false;

        // Clamping to zero lets a step set with counter 0 run on the very next call. Trace for an
        // all-enemy sweep over two enemies: Attack, AttackSub after 0.3 s, AttackWait, then
        // PreAttack after 0.5 s, PreAttackSub, and Attack on the second enemy.
        if (m_attackCounter <= 0f)
        {
            isUpdateAttackCounter = true;
            m_attackCounter = 0.0f;
        }
        else
        {
            m_attackCounter -= Time.deltaTime;
        }

        if (isUpdateAttackCounter)
        {
            // 最終値を計算

            int l_skillParam = SSParam;

            // 発動パラメータ上昇スキルをかけても面白くないので２回目以降は追加されない
            SkillData l_paramUpSkill = _card.CalcSpecialSkillParamUp( SkillData.Type.TwoAttrAttack );
            // Recomputed on every step because the hit calls below take it as an argument.
            l_skillParam += l_paramUpSkill.param;

            switch (m_attackState)
            {
            case AttackState.PreAttack:
                m_attackState = AttackState.PreAttackSub;
                break;
            case AttackState.PreAttackSub:
                m_attackState = AttackState.Attack;
                break;
            case AttackState.Attack:
                // An all-enemy sweep that found no living enemy in SetupAction finishes without
                // hitting.
                if (m_targetCount == 0 && IsAttackAll())
                {
	                m_attackState = AttackState.Finished;
	                break;
                }
                
                m_attackState   = AttackState.AttackSub;
                m_attackCounter = SUB_ATTACK_INTERVAL;
                
                {
				// All-enemy hits reuse m_target. Single-target hits choose a target through
				// GetFinalTarget with the main attribute.
				Enemy target = IsAttackAll() ? m_target : GetFinalTarget(false);

                if( target != null )
                {
                    // A dead target takes no damage but still gets the hit effect.
                    if( target.IsDead() == false )
                    {
                        m_enemyMgr.SetupSpecialSkillAttackSingle(
                                                                _card
                                                                ,target
                                                                ,m_tmpAttr
                                                                ,m_tmpDamage
                                                                ,m_tmpPercentage
                                                                ,m_tmpValue
                                                                ,l_skillParam
                                                                ,SSParam2
                                                                ,(SkillData.Type)m_spSkillData.type
                                                                ,Enemy.Damage.EffectType.MultiAttrATK
                                                                ,false
                                                                );
                    }

                    InvokeSSRareHitEffect( m_tmpAttr, target, m_effectArray[m_attackCount] );
                }
                }

                break;
            case AttackState.AttackSub:
                m_attackState   = AttackState.AttackWait;

				// The sub hit goes to the same sweep target. For single target it reruns
				// GetFinalTarget with isSub true, which can pick a different enemy from the one
				// the main hit chose.
				Enemy enemy = IsAttackAll() ? m_target : GetFinalTarget(true);

                if (enemy != null)
                {
                    if (enemy.IsDead() == false)
                    {
                        m_enemyMgr.SetupSpecialSkillAttackSingle(
                                                                _card
                                                                , enemy
                                                                , m_tmpAttrSub
                                                                , m_tmpDamage
                                                                , m_tmpPercentage
                                                                , m_tmpValue
                                                                , l_skillParam
                                                                , SSParam2
                                                                , (SkillData.Type)m_spSkillData.type
                                                                , Enemy.Damage.EffectType.MultiAttrATK
                                                                , false
                                                                );
                    }
                    InvokeSSRareHitEffect(m_tmpAttrSub, enemy, m_effectArraySub[m_attackCount]);
                }
                break;
            case AttackState.AttackWait:
                // Example with three targets: the count reaches 1 and then 2, each followed by a
                // 0.5 s pause and the next list head; at 3 the sweep finishes.
                ++m_attackCount;
                if (m_targetCount > m_attackCount)
                {
                    m_attackState   = AttackState.PreAttack;
                    m_attackCounter = SS_NEXT_CLUSTER_INTERVAL;
	                // Removing the finished head makes the next target index 0. The list starts
	                // with m_targetCount entries, so a head remains while the count is below that
	                // number.
	                m_targetList.Remove(m_target);
                    m_target = m_targetList[0];
                }
                else
                {
                    m_attackState   = AttackState.Finished;
                }
                break;

            case AttackState.Finished:

                // Ends only once the enemy manager reports its special skill processing finished.
                if ( m_enemyMgr.IsSSkillfinished() )
                {
                    isEndAttacking = true;
                }
                break;
            }
        }
        return isEndAttacking;
    }

    protected override void SetupReturn()
    {
        if( m_cameraType == CameraType.LegendRare )
        {
            _counter = 0.5f;
        }

        base.SetupReturn();
    }

    /// <summary>
    /// Restores the enemy UI in the modes where the constructor hid it. For LegendRare it also
    /// reshows the battle field, swaps the battle camera back in and destroys the zone and
    /// extension prefabs, then calls the base return with false instead of true.
    /// </summary>
    protected override void SetupReturnDeck()
    {
        GameManager gameManager = EL_Singleton<GameManager>.I;
        if (m_cameraType == CameraType.LegendRare)
        {
			if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
			{
				// 3DGvGの防衛側ではQuizManagerが存在しない
				// また、QuizManager内でEnemyUIの破棄・生成処理が施されているため
				// SpecialSkillの演出時にエネミーのUIを非表示にしているので再表示しておく
				EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(true);
			}
            EL_Singleton<BattleField>.GetInstance().ShowBattleField();
            gameManager.BattleCamera.gameObject.SetActive(true);
            Object.Destroy(m_legendZoneObj);
            m_legendZoneObj = null;

            if( m_legendExtEffectObj != null )
            {
                Object.Destroy(m_legendExtEffectObj);
                m_legendExtEffectObj    = null;
            }

            SetupReturnDeck( false );
        }
        else
        {
			if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
			{
				// 3DGvGの防衛側ではQuizManagerが存在しない
				// また、QuizManager内でEnemyUIの破棄・生成処理が施されているため
				// SpecialSkillの演出時にエネミーのUIを非表示にしているので再表示しておく
				EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(true);
			}
            base.SetupReturnDeck( true );
        }

        // Reverses the MoveCameraStart zoom, from the stored size times the ratio back to the
        // stored size. Right and Left never zoomed, so they skip it.
        if( m_cameraType == CameraType.SSRare || m_cameraType == CameraType.LegendRare )
        {
            iTween.ValueTo(_card.gameObject,
                            iTween.Hash(
                                        "from"      , m_guiCameraDefaultSize*m_escapeCameraOrtho
                                       ,"to"        , m_guiCameraDefaultSize
                                       ,"time"      , 0.5f
                                       ,"easetype"  , iTween.EaseType.easeOutQuad
                                       ,"onupdate"  , "OnUpdateUICameraRemove"
                                       ,"absoluteapply"  , true
                                       )
                            );
        }
    }

	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	// 属性の座標と回転を取得する
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
    protected override Vector3 GetMahoujinPos()
    {
        // Indexed by CameraType like the camera arrays. Within this class its only caller is the
        // SSRare branch of UpdateMoveCard, which reads the third entry.
        Vector3[]   positions   = new Vector3[]
                                {
                                    new Vector3(2f,  -0.7f,  -3.5f) // 敵カメラ右上
                                   ,new Vector3(-1.11f, -0.775f, -3.05f)
                                   ,new Vector3(4.0f,  -2.7f, -13.0f)
                                };
        return positions[(int)m_cameraType];
    }

    /// <summary>
    /// 召喚時カードの位置
    /// </summary>
    protected override void SetupCharaBigPos()
    {
        // L,LPの時は行わない
        if ( m_cameraType == CameraType.LegendRare )
        {
            return;
        }

        // Indexed by CameraType. SSRare (2) puts the big card at (3.7, -2.5, -11.9), and it is
        // scaled to 1.5.
        Vector3[]   poss    = new Vector3[]
                            {
                                new Vector3(2, 0, -3.5f)
                               ,new Vector3(0.25f, -1, -2f)
                               ,new Vector3(3.7f,  -2.5f, -11.9f)
                            };

        _card.CardCharaBig.transform.position       = poss[(int)m_cameraType];
        _card.CardCharaBig.transform.localScale     = new Vector3(1.5f, 1.5f, 1.5f);
        if ( m_cameraType == CameraType.SSRare && m_isEnableFlash )
        {
			// Resets the multiply color and completes the running tweens on the card object, so
			// the curtain fade from MoveCameraStart stops writing before the flash starts.
			EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;
			iTween.Complete(_card.gameObject);

			iTween.ValueTo(_card.gameObject,
						iTween.Hash(
									"from"		, new Color( 1f, 1f, 1f )
									,"to"		, EL_Singleton<GameManager>.GetInstance().defaultAddBGColor
									,"time"		, 0.3f
									,"onupdate"	, "OnUpdateSendAddBGColor"
                                    ,"oncomplete"  , "OnCompleteSendDefaultAddBGColor"
									,"absoluteapply"  , true
									,"absolutecomplete", true
									)
						);
		}
    }

    /// <summary>
    /// SSRare用カメラがターゲットを向くように移動
    /// </summary>
    protected virtual void SetupMoveCameraToTarget()
    {
        // Enables BattleCameraRotateXY on the big card and sets the 1 s summon wait. After a 0.3 s
        // delay the camera moves over 0.5 s.
        _card.CardCharaBig.GetComponent<BattleCameraRotateXY>().enabled = true;

        _counter = 1;

        Vector3 camPos = new Vector3(2.8f, 3.32f, -7.02f );
        // When IsViewTheWhole holds, the camera pulls back to x 0.8, z -16.02 and aims at (0, 3,
        // 0) instead of at the target.
        if( IsViewTheWhole() == true )
        {
            camPos.x    = 0.8f;
            camPos.z    = -16.02f;
        }

        iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject,
                       iTween.Hash(
                                    "position"  , camPos
                                   ,"delay"     , 0.3f
                                   ,"time"      , 0.5f
                                   ,"easetype"  , iTween.EaseType.easeInOutQuad
                                   ,"absoluteapply" , true
                                   )
                        );

        Enemy target    = null;
        // All-enemy skills aim at the first living enemy in the manager's order, and fall back to
        // the card's own target choice when none is alive.
        if( _card.param.spSkillData.target == (int)Card.TARGET.ALL )
        {
            foreach( Enemy enemy in m_enemyMgr.enemys )
            {
                if( enemy.IsDead() == false )
                {
                    target  = enemy;
                    break;
                }
            }

            // 見当たらない場合は集中先を探す
            if( target == null )
            {
                target  = _card.GetFinalTarget(-1, null, null);
            }
        }
        else
        {
            target = _card.GetFinalTarget(-1, null, null);
        }
        if( target != null )
        {
			Vector3 delta = target.transform.position - camPos;

			if( IsViewTheWhole() == true )
			{
				delta = new Vector3(0f, 3f, 0f) - camPos;
			}

            // LookRotation turns the direction into Euler angles; z is then forced to 10 for a
            // tilted shot, as in SetupSSRareActionCamera.
            Vector3 rotation = Quaternion.LookRotation(delta).eulerAngles;

            rotation.z = 10f;

            iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject,
                             iTween.Hash(
                                            "rotation"   , rotation
                                           ,"delay"     , 0.3f
                                           ,"time"      , 0.5f
                                           ,"easetype"  , iTween.EaseType.easeInOutQuad
                                           ,"absoluteapply"  , true
                                           )
                            );
        }
    }

    /// <summary>
    /// L,L_LPエフェクト演出をセットアップ
    /// </summary>
    private void PrepareAttackEffectLegend()
    {
        // SetupAction returns early for LegendRare, so the legend path caches its attributes here.
        m_tmpAttr       = _card.param.attr;
        m_tmpAttrSub    = _card.param.GetSubAttribute();



        if ( m_spSkillData.target == (int)Card.TARGET.ALL )
        {
            float delay = LEGEND_SUB_ATTACK_INTERVAL;

            AttackEffectLegend newEffect    = new AttackEffectLegend( this, delay, m_tmpAttr, false );
            m_effectLegendList.Add( newEffect );

            AttackEffectLegend newEffectSub = new AttackEffectLegend( this, delay, m_tmpAttrSub, true );
            m_effectLegendList.Add( newEffectSub );
        }
    }

    /// <summary>
    /// L,L_LPエフェクト発動
    /// </summary>
    private void LegendAttack(int attr)
    {
        // Recomputes the damage inputs from the current buffs at the moment each legend effect
        // lands, with the same formulas as SetupAction. The main and sub effects each compute
        // their own.
        int attrUp      = 0;
        int damage      = 0;
        float percent   = 0f;

        _card.GetAttackUpBuff(out percent, out attrUp);

        // 最終値を計算
        int l_skillParam = SSParam;

        // 発動パラメータ上昇スキルをかけても面白くないので２回目以降は追加されない
        SkillData l_paramUpSkill = _card.CalcSpecialSkillParamUp( SkillData.Type.TwoAttrAttack );
        l_skillParam += l_paramUpSkill.param;

        // ダメージ計算式のタイプ
        // (攻撃力/100) × (SSパラメータ) × (属性相性倍率,タイプがDefault固定なのでここでは入れない)
        if ( m_spSkillData.paramType == SkillData.PARAM_PERCENT ) // (攻撃力/100) × (SSパラメータ)
        {
            damage          = _card.CalcFinalAdvAttack();
            percent         += (float)( l_skillParam - 100 ) / 100f;
        }
        // 攻撃力 × (SSパラメータ)
        else if ( m_spSkillData.paramType == SkillData.PARAM_VALUE ) 
        {
            damage	        = l_skillParam;
        }
        // Hits every enemy at once with the given attribute and the L effect type.
        if(IsAttackAll())
            m_enemyMgr.SetupSpecialSkillAttackAllSameTime( _card, attr, damage, percent, attrUp, l_skillParam, SSParam2, (SkillData.Type)m_spSkillData.type, Enemy.Damage.EffectType.L, false );
    }

    /// <summary>
    /// ターゲットへのカメラ演出作成
    /// </summary>
    private void SetupSSRareActionCamera(float rotateFinishTime = 1.5f)
    {
        // Only SSRare turns the camera; the other types just get a 1 s counter.
        if ( m_cameraType != CameraType.SSRare ) {
            _counter = 1f;
            return;
        }

        Enemy   target  = null;

        // With no break, the loop keeps the last living enemy in the manager's order, while
        // SetupMoveCameraToTarget keeps the first.
        if( m_spSkillData.target == (int)Card.TARGET.ALL )
        {
            foreach( Enemy enemy in m_enemyMgr.enemys )
            {
                if( enemy.IsDead() == false )
                {
                    target  = enemy;
                }
            }
        }
        else
        {
            target = _card.GetFinalTarget(-1, null, null);
        }

		// The rotation is skipped when IsViewTheWhole holds, which leaves the wide view aimed by
		// SetupMoveCameraToTarget. In either case _counter becomes 1.5 s.
		if (target != null && IsViewTheWhole() == false)
		{
			Vector3	angle = Quaternion.LookRotation(target.transform.position - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position).eulerAngles;
			angle.z = 10;

			iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject,
							iTween.Hash(
										"rotation"		, angle
										,"time"			, rotateFinishTime
										,"easetype"		, iTween.EaseType.easeOutQuad
										,"absoluteapply"   , true
										)
						   );
		}
        _counter = 1.5f;
    }

    /// <summary>
    /// SSRareヒットエフェクト発動
    /// </summary>
    private void InvokeSSRareHitEffect(int attr, Enemy target, UnityEngine.GameObject effObj)
    {
        // Attribute 0 to 4 picks the big hit prefab. It is parented to the enemy and offset 2.5
        // below its origin so it moves with the enemy.
        string path = "Prefabs/Battle/Effect/";

        switch( attr )
        {
            case 0:
                path += "superfire_big";
                break;
            case 1:
                path += "superwater_big";
                break;
            case 2:
                path += "superthunder_big";
                break;
            case 3:
                path += "EF_SuperDarkBig_3D_Enemy";
                break;
            case 4:
                path += "EF_SuperLightBig_3D_Enemy";
                break;

        }
        
        effObj  = (UnityEngine.GameObject)Object.Instantiate( Resources.Load( path ) );
        //エネミーのpositionを参照するために親子付け
        effObj.transform.parent         = target.transform;
        effObj.transform.localPosition  = new Vector3( 0f, -2.5f, -0.1f );
    }

    /// <summary>
    /// L,LPエフェクト発動
    /// </summary>
    private void InvokeLegendHitEffect(int attr, UnityEngine.GameObject effObj)
    {
        // Attribute 0 to 4 picks the legend hit prefab, which is placed at the fixed world
        // position (0, 0.2, -0.1) instead of under an enemy.
        string path = "Prefabs/Battle/Effect/";

        switch( attr )
        {
            case 0:
                path += "LGND_SS_DE_Hit_Fire";
                break;
            case 1:
                path += "LGND_SS_DE_Hit_Water";
                break;
            case 2:
                path += "LGND_SS_DE_Hit_Thunder";
                break;
            case 3:
                path += "LGND_SS_DE_Hit_Dark";
                break;
            case 4:
                path += "LGND_SS_DE_Hit_Light";
                break;

        }

        effObj  = (UnityEngine.GameObject)Object.Instantiate( Resources.Load( path ) );
        effObj.transform.position       = new Vector3( 0f, 0.2f, -0.1f );
    }

    private void InvokeLegendExtEffect(int attr)
    {
        // Both legend effects call this; the first call creates the extension prefab and the
        // second returns here.
        if( m_legendExtEffectObj != null )
            return;
        
        string  path    = "Prefabs/Battle/Effect/";
        switch(attr)
        {
        case 0: path += "LGND_SS_eff_ext_Fire";break;
        case 1: path += "LGND_SS_eff_ext_Water";break;
        case 2: path += "LGND_SS_eff_ext_Thunder";break;
        case 3: path += "LGND_SS_eff_ext_Dark";break;
        case 4: path += "LGND_SS_eff_ext_Light";break;
        }

        m_legendExtEffectObj                    = (UnityEngine.GameObject)(Object.Instantiate( Resources.Load(path) ));
        // Parented under the enemy manager with local rotation zeroed and an offset of 8 below it.
        m_legendExtEffectObj.transform.parent    = m_enemyMgr.gameObject.transform ?? EL_Singleton<EnemyManager>.GetInstance().gameObject.transform;

        m_legendExtEffectObj.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
        m_legendExtEffectObj.transform.localPosition = new Vector3( 0f, -8f, -0.1f );
    }
	
	public override bool IsNeedFixCameraPosition()
	{
		return m_cameraType == CameraType.SSRare;
	}

	private bool IsAttackAll()
	{
		return m_spSkillData.target == (int)Card.TARGET.ALL;
	}
	
	/// <summary>
	/// True when the enemy manager reports an extension enemy, when the skill is single-target, or
	/// when the legend view is active. Callers then use a wide, fixed camera aim instead of turning
	/// toward one enemy.
	/// </summary>
	private bool IsViewTheWhole()
	{
        return EL_Singleton<EnemyManager>.GetInstance().IsExtensionEnemy()
		||	IsAttackAll() == false
		||	m_cameraType == CameraType.LegendRare;
	}
	

    /// <summary>
    /// Starts from the card's manual target. It falls back to automatic selection when that target
    /// is missing, is a death construct, cannot take damage, or when the card is not targeting.
    /// </summary>
    private Enemy GetFinalTarget(bool isSub)
    {
        Enemy target    = _card.ManualTarget;
		// タクティクスカードでコピーした先制スキルの対象と、
		// 振り向き特技の対象选定は、分けて判定
		if( _card.param != null && _card.param.IsCopyActionSkill() )
		{ // 振り向き
			target    = _card.ManualTarget;
			if (isSub && _card.ManualSubTarget != null)
			{ // サブ属性に殴る
				target    = _card.ManualSubTarget;
			}
		}
		else
		{
	        // For an ordinary card, a hit whose attribute equals the card's sub attribute goes to
	        // the manual sub target; attribute -1 never matches.
	        int attr        = isSub == false ? m_tmpAttr : m_tmpAttrSub;
	        if ( attr != -1 && attr == _card.GetSubAttr() )
	            target      = _card.ManualSubTarget;
		}
        // 集中攻撃が無効
        if (target == null || target.IsDeathContruct() || target.IsValidDamage() == false || _card.IsTargeting == false )
        {
            target          =  null;


            Enemy[] l_enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();

            // Must be set before the chain runs, because the check methods read it to pick the
            // attribute.
            m_isSubForTarget    = isSub;

            List<Enemy> m_enemys = new List<Enemy>( l_enemys );
            // Runs the Card.Check chain: each check narrows m_enemys through ref and returns the
            // next check, or null to stop. GetKillList leads to GetGoodAishouList, then
            // GetNormalAishouList, then the card's GetMinTurnList.
            for( Card.Check l_check = new Card.Check( GetKillList ); l_check != null; l_check = l_check( ref m_enemys ) ) ;

            // Several survivors are settled by a uniform random pick. An empty list falls back to
            // GetRandomEnemy.
            if( m_enemys.Count > 0 )
            {
                if ( m_enemys.Count > 1 )
                {
                    return m_enemys[ UnityEngine.Random.Range( 0, m_enemys.Count ) ];
                }
                else
                {
                    return m_enemys[0];
                }
            }
            else
            {
	            if (target == null)
	            {
		            target = EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Splits damageable enemies by whether this hit's estimated damage plus the enemy's
    /// contractDamage is greater than its current HP.
    /// </summary>
    private Card.Check GetKillList(ref List<Enemy> enemys)
    {

        //ターゲット集中攻撃
        //集中攻撃が無効

        List<Enemy>     killList        = new List<Enemy>();
        List<Enemy>     noneKillList    = new List<Enemy>();
        int l_attr  = m_isSubForTarget == false ? m_tmpAttr : m_tmpAttrSub;
        for( int i = 0, Max = enemys.Count;  i < Max; ++i )
        {
            Enemy l_enemy   = enemys[i];
            if( l_enemy == null )
                continue;

            if( l_enemy.IsValidDamage() == false )
                continue;

            if( l_enemy.IsDeathContruct() )
                continue;

            int l_final_damage  = Utils.CalculateDamage(    _card.baseAttack
                                                           ,_card.targetCount
                                                           ,_card.attackUpPercentageAS
                                                           ,_card.attackUpPercentageSS
                                                           ,_card.attackUpValueAS
                                                           ,_card.attackUpValueSS
                                                           ,l_attr
                                                           ,l_enemy.GetAttr()
                                                           ,EL_Singleton<QuestManager>.GetInstance().comboNum
                                                           ,0.9f
                                                           ,0f
                                                           ,0
                                                            )
                                + l_enemy.contractDamage;

            // Example: an estimate of 80 and contractDamage 30 give 110. That kills an enemy at
            // 100 HP but not one at 110, because the test is strict.
            if( l_enemy.param.currentHp < l_final_damage )
            {
                killList.Add( l_enemy );
            }
            else
            {
                noneKillList.Add( l_enemy );
            }
        }

        // 誰も倒せないので組み合わせが良い相手を探す。
        if( killList.Count == 0 )
        {
            // When no enemy can be killed, the list becomes the survivors. With more than one,
            // they are ranked by affinity; with zero or one, the chain stops here.
            enemys  = noneKillList;
            // 攻撃対象が決定
            if( noneKillList.Count > 1 )
            {
                return GetGoodAishouList;
            }

            return null;
        }

        // 倒せる敵は1人なので終了
        if( killList.Count == 1 )
        {
            enemys  = killList;
            return null;
        }

        // 倒せる敵が複数の場合、チェンジ後も考慮　そして、組み合わせが良い相手を探す。
        enemys  = killList;
        // When several can be killed, only killable enemies are kept and then ranked by affinity.
        return GetGoodAishouList;
    }
    /// <summary>
    /// 組み合わせが良いを最優先
    /// </summary>
    /// <param name="enemys"></param>
    /// <returns></returns>
    private Card.Check GetGoodAishouList(ref List<Enemy> enemys)
    {
        // 倒せる助け敵がない
        int l_attr  = m_isSubForTarget == false ? m_tmpAttr : m_tmpAttrSub;
        // Keeps enemies whose Consts.AISHOU entry for this hit's attribute and their own attribute
        // equals 1.5, and skips enemies with attribute -1.
        List<Enemy>  noneEaryKillList    = new List<Enemy>();
        for( int i = 0, Max = enemys.Count;  i < Max; ++i )
        {
            Enemy l_enemy   = enemys[i];
            if( l_enemy.param.attr == -1 )
                continue;

            if( Consts.AISHOU[ l_attr, l_enemy.param.attr ] == 1.5f )
            {
                noneEaryKillList.Add( l_enemy );
            }
        }

        // With no match, the unchanged list goes to GetNormalAishouList. One match ends the chain;
        // several go on to the card's GetMinTurnList.
        if( noneEaryKillList.Count == 0 )
        {
            return GetNormalAishouList;
        }
        // ターゲットが決定
        if( noneEaryKillList.Count == 1 )
        {
            enemys  = noneEaryKillList;
            return null;
        }

        enemys  = noneEaryKillList;
        return _card.GetMinTurnList;
    }
    /// <summary>
    /// 通常のあいしょうを最優先
    /// </summary>
    /// <param name="enemys"></param>
    /// <returns></returns>
    private Card.Check GetNormalAishouList(ref List<Enemy> enemys)
    {
        // 倒せる助け敵がないので普通の相性を見る
        int l_attr  = m_isSubForTarget == false ? m_tmpAttr : m_tmpAttrSub;
        // Keeps enemies with attribute -1 or an AISHOU entry of exactly 1. One survivor ends the
        // chain and several replace the list; with none the list stays as it was. Every case
        // except a single survivor continues to the card's GetMinTurnList.
        List<Enemy>  noneKillList    = new List<Enemy>();
        for( int i = 0, Max = enemys.Count;  i < Max; ++i )
        {
            Enemy l_enemy   = enemys[i];
            if( l_enemy.param.attr == -1 ||
                Consts.AISHOU[l_attr, l_enemy.param.attr ] == 1f
                )
            {
                noneKillList.Add( l_enemy );
            }
        }
        // 敵が決定
        if( noneKillList.Count == 1 )
        {
            enemys  = noneKillList;
            return null;
        }
        else if( noneKillList.Count > 1 )
        {
            enemys  = noneKillList;

            return _card.GetMinTurnList;
        }

        return _card.GetMinTurnList;
    }


	/// <summary>
	/// リセット後の初期化
	/// </summary>
	public override void OnSoftwareReset()
	{
	    //各々の派生クラス固有のオブジェクトはここで破棄する
        Object.Destroy( m_legendZoneObj );
        // Both prefabs are cleared to null, so a later SetupReturnDeck finds nothing to destroy
        // and InvokeLegendExtEffect can create a new one.
        m_legendZoneObj = null;

        if( m_legendExtEffectObj != null )
        {
            Object.Destroy( m_legendExtEffectObj );
            m_legendExtEffectObj = null;
        }

		//親クラスのOnSoftwareReset()はここで呼んでほしいです。
		base.OnSoftwareReset();
	}

    /// <summary>
    /// States of the SSRare hit machine in Action. PreAttack and PreAttackSub are pass-through
    /// steps, each taking one call before the next target's Attack.
    /// </summary>
    private enum AttackState
    {
        PreAttack,
        PreAttackSub,
        Attack,
        AttackSub,
        AttackWait,
        Finished,
    }

    /// <summary>
    /// The values double as indices into the three-entry position and rotation arrays, so Right,
    /// Left and SSRare must keep the values 0, 1 and 2.
    /// </summary>
    protected enum CameraType
    {
        Right,
        Left,
        SSRare,
        LegendRare,
        Max,
    }
}
