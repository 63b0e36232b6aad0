/*
 * Drives the battle screen's chain counter. It mirrors QuestManager's combo number as up to three
 * digit sprites inside a container, and plays timed effects when a chain is spent on cards, added
 * from a card, reduced by an enemy or broken. Update dispatches on the function state; only the
 * Main state polls the combo number. So each effect entry point first writes the new total to
 * QuestManager, switches state and disables polling, then animates the shown number with an iTween
 * value tween. The tween's step callback redraws the digits and its completion callback returns to
 * Main. The class also places the attribute icons, adjusts the layout per Android aspect, and
 * hides or slides UI groups on request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleUI : CustomBehaviour
{
    /// <summary>
    /// Timing and color of the screen darkening run by InvokeChainFadeEffect. After delaySec the
    /// fader goes to alpha 0.8 over inSec, holds for keepSec, then returns to alpha 0 over inSec
    /// again. With the defaults that is 0.4 + 0.6 + 0.4 = 1.4 s.
    /// </summary>
    public class FadeParameter
    {
        public float delaySec = 0.0f;
        public float outSec = FADE_OUT_FINISH_TIME;
        public float keepSec = FADE_KEEP_TIME;
        public float inSec = FADE_IN_FINISH_TIME;
        public Color color = Color.black;
        /// <summary>
        /// Shared instance used by the parameterless InvokeChainFadeEffect. Its fields are public
        /// and mutable; the add-chain paths build their own FadeParameter with a longer keepSec.
        /// </summary>
        public static readonly FadeParameter DEFAULT = new FadeParameter();
    }

    //===================================================
    //	Animation
    //===================================================
    public enum Function {
        /// <summary>
        /// States for the function dispatch. RequestFunction receives them cast to int, and Update
        /// casts GameFunction back. Only Main does work each frame; the effect states map to empty
        /// handlers, so combo polling is paused while an effect's tweens own the shown number.
        /// </summary>
        None,
        Main,
        EffectResetChain,
        EffectUseChain,
        EffectAddChain,
        EffectReduceChain
    }


    //===================================================
    //数字コンテナオブジェクト関連定数
    //===================================================
    private const float COUNTINUITY_COLLECT_NUM_HIDE_LOCAL_POSITION_X = 600.0f;
	/// <summary>
	/// Local X that the counter container and both attribute icons slide to when HideMoveAllUI
	/// hides them.
	/// </summary>
	private const float ATTRIBUTE_ICON_HIDE_LOCAL_POSITION_X          = 600.0f;
	
	//===================================================
	// Prefabs
	//===================================================
    public GameObject AttributeIcon;
    /// <summary>
    /// Dark/light attribute icon, shown next to AttributeIcon only when the quest data enables it.
    /// HideMoveAttributeSubIcon moves it as the sub icon.
    /// </summary>
    [SerializeField]
    private GameObject m_AttributeIcon_DarkLight;
    /// <summary>
    /// Container of the chain counter. ExpandChainIcon animates its scale; ShowChainIcon,
    /// HideChainIcon and the hide-move helpers set its position.
    /// </summary>
    public GameObject _continuityCollectNum;
    /// <summary>
    /// Ones digit sprite. It is the template that CloneNumberDigitOne copies for tens and hundreds,
    /// and its scale is applied to every digit.
    /// </summary>
    public GameObject _continuityCollectNumber1;
    /// <summary>
    /// Tens digit. The count-up and count-down steps destroy it once the shown count falls below
    /// 10, and SetupChainNumber recreates it as a clone of the ones digit at 10 or more.
    /// </summary>
    public GameObject _continuityCollectNumber10;
    /// <summary>
    /// Hundreds digit, with the same destroy-and-clone cycle at the 100 threshold. It is private
    /// and not serialized, so it starts null until SetupChainNumber clones it.
    /// </summary>
    private GameObject _continuityCollectNumber100;
    private GameObject m_eventUI;

    public GameObject continuityCollectNum
    {
        get { return _continuityCollectNum; }
    }

    public GameObject continuityCollectNumber1
    {
        get { return _continuityCollectNumber1; }
    }

    public GameObject continuityCollectNumber10
    {
        get { return _continuityCollectNumber10; }
    }

    public GameObject EventUI
    {
        get { return m_eventUI; }
    }

    /// <summary>
    /// True between ShowChainIcon and HideChainIcon, while the counter container is meant to be
    /// visible.
    /// </summary>
    public bool IsActive
    {
        get { return _isActive; }
    }

    //===================================================
    //	private 変数
    //===================================================
    private int currentCombo = 0;
    private int prevComboCount = 0;
    
    /// <summary>
    /// Darkening overlay made by InvokeChainFadeEffect. Any existing one is destroyed before a new
    /// one is made, and OnCompleteHalfFadeIn destroys it at the end of the fade chain.
    /// </summary>
    private GameObject m_effectFader = null;

    /// <summary>
    /// Card that gets the icon effect when the first of the single-card trails arrives. It is
    /// cleared there, so the other arrivals only destroy their trail.
    /// </summary>
    private Card m_useChainCard = null;
    /// <summary>
    /// InvokeEffectTrails reads this array, and OnCompleteTrailEffects clears it after firing the
    /// icon effect for every card in it.
    /// </summary>
    private Card[] m_useChainCards = null;            // 複数のカードから同時にとった場合

    [SerializeField]
    private GameObject m_bottomBar = null;
    [SerializeField]
    private GameObject m_leftGuide = null;
    [SerializeField]
    private GameObject m_rightGuide = null;

    /// <summary>
    /// UpdateComboCounter uses this flag to choose between showing the icon, hiding it, or only
    /// renumbering it.
    /// </summary>
    private bool _isActive = false;

    //===================================================
    //	解答コンボ演出用パラメータ
    //===================================================
    private Vector3 m_chainEffectEmittPosition = new Vector3();

    /// <summary>
    /// Set by SetupChainIconWithoutAnim and cleared by ResetChainScale. While it is true,
    /// ShowChainIcon skips its move tween.
    /// </summary>
    private bool _isPlayingSkillEffect = false;
    [SerializeField]
    private Transform m_battleSpeedButtonRoot = null;
    /// <summary>
    /// Created in Start only when the player is not the defender and the time scale may change, so
    /// it can stay null. IsEnabledButton checks for that.
    /// </summary>
    private BattleSpeedButton m_battleSpeedButton = null;
    private EX2D_Button m_menuButton = null;
    
    /// <summary>
    /// Each hide flag records the last state that Utils.UIHorizontalMoveCommonProcess accepted, so
    /// requests for the same state return early. The paired PrevPosX field is passed to that helper
    /// by reference and is the target X when showing again.
    /// </summary>
    private bool m_isHidingContinuityCollectNum = false;

    private float m_hideMoveContinuityCollectNumPrevPosX = 0.0f;

    private bool m_isHidingAttributeIcon = false;

    private float m_hideMoveAttributeIconPrevPosX = 0.0f;
	
	private bool	m_isHidingAttributeSubIcon = false;
	private float	m_hideMoveAttributeSubIconPrevPosX = 0.0f;
	
    /// <summary>
    /// Local position where the counter container rests when shown; PrepareChainEntitiesPosition
    /// chooses it. Add-chain and reduce-chain trails end at transform.position plus this vector.
    /// </summary>
    public Vector3 kEndPos = new Vector3();


    /// <summary>
    /// Base rest positions for the left and right layouts. Awake copies them into m_kEndPosL and
    /// m_kEndPosR.
    /// </summary>
    private readonly Vector3 kEndPosL_Base = new Vector3(138.7f, 359.1f, -200.0f);

    private readonly Vector3 kEndPosR_Base = new Vector3(191.3f, 359.1f, -200.0f);

    private Vector3 m_kEndPosL = new Vector3();

    private Vector3 m_kEndPosR = new Vector3();

    /// <summary>
    /// Extra offset added to the emit position. Awake sets it to zero, so the emit position is the
    /// GUI controller position plus the chosen side's end position.
    /// </summary>
    private Vector3 m_addEmittPos = Vector3.zero;

    /// <summary>
    /// Digit layouts for one, two and three digits, chosen by SetupChainNumber by digit count.
    /// Higher digits sit further left.
    /// </summary>
    private readonly Vector3 DIGIT1_POSITION   = new Vector3( -1.0f,  10.0f, -5.0f);

    private readonly Vector3 DIGIT2_POSITION1  = new Vector3(  7.3f,   7.9f, -5.0f);
    private readonly Vector3 DIGIT2_POSITION10 = new Vector3(-12.2f,   7.9f, -5.0f);

    /// <summary>
    /// In the three-digit layout the tens and hundreds digits have z -4.9 and -4.8, against -5.0
    /// for the ones digit. The one- and two-digit layouts keep every digit at -5.0.
    /// </summary>
    private readonly Vector3 DIGIT3_POSITION1   = new Vector3(12.7f,   7.9f, -5.0f);
    private readonly Vector3 DIGIT3_POSITION10  = new Vector3(-2.6f,   7.9f, -4.9f);
    private readonly Vector3 DIGIT3_POSITION100 = new Vector3(-18.4f,  7.9f, -4.8f);

    /// <summary>
    /// Ones-digit scale for each digit count. UpdateSpriteCountNumber copies the ones digit's scale
    /// to the other digits, so all digits share it. CHAIN3_SCALE is not uniform: y is 0.23 against
    /// 0.21.
    /// </summary>
    private readonly Vector3 CHAIN1_SCALE = new Vector3(0.3f, 0.3f, 0.3f);
    private readonly Vector3 CHAIN2_SCALE = new Vector3(0.25f, 0.25f, 0.25f);
    private readonly Vector3 CHAIN3_SCALE = new Vector3(0.21f, 0.23f, 0.21f);

    /// <summary>
    /// Tint used by ComboCounterGrayOut; ComboCounterDefaultColor restores white.
    /// </summary>
    private readonly Color COMBO_GRAY = new Color(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// Pulse parameters for OnUpdateNumeric: m_chainTmpScale multiplies the whole result and
    /// m_chainScaleRange is the added peak. SetChainScale changes them and ResetChainScale restores
    /// 1.0 and 2.2. m_chainBaseScale stays 1.0 here, so SetChainScale's scale becomes
    /// m_chainTmpScale as given.
    /// </summary>
    private float m_chainBaseScale = 1.0f;

    private float m_chainTmpScale = 1.0f;

    private float m_chainScaleRange = 2.2f;


    /// <summary>
    /// Awake copies the base end positions and computes the emit position before Start runs, so
    /// effects requested early already have a location. A ZOKUSEI config of 0 picks the left
    /// position; any other value picks the right.
    /// </summary>
    private void Awake()
    {
        m_kEndPosL = kEndPosL_Base;
        m_kEndPosR = kEndPosR_Base;
        
		m_addEmittPos = Vector3.zero;
        
        //エフェクトの再生を行う基準となる位置の計算
        //属性アイコンの場所がReaパートと、ReoPartで違うので、属性アイコンごと考慮して調整して使用する
        bool bIsReaPart = (PlayersStatus.I.GetConfigStatus_ZOKUSEI() == 0);
        m_chainEffectEmittPosition = EX2D_GUIController.I.transform.position + m_addEmittPos + (bIsReaPart? m_kEndPosL:m_kEndPosR);
        // Fixed z for all effects spawned at this position. The reduce-chain debuff overrides it
        // to -200 when it copies this position.
        m_chainEffectEmittPosition.z = -300;
    }

    /// <summary>
    /// ボード上での　チェインアイコンと属性アイコンの位置決め
    /// 既に GameManager が初期化されている必要がある
    /// </summary>
    public void PrepareChainEntitiesPosition()
    {
        // Visibility rules: AttributeIcon shows only in the ZOKUSEI 0 layout. The dark/light icon
        // shows only in that layout and only when the quest data enables it. An ex-awake
        // supporter, checked last, hides both and forces the left end position whatever the
        // config. If data is null, the dark/light icon just stays hidden.
        QuestData data = GameManager.I.GetCurrentQuestData();

        bool bIsReaPart = (PlayersStatus.I.GetConfigStatus_ZOKUSEI() == 0);

        if (bIsReaPart)
        {
            AttributeIcon.SetActive( true );
            kEndPos = m_kEndPosL;
        }
        else
        {
            AttributeIcon.SetActive( false );
            kEndPos = m_kEndPosR;
        }
        // Reset first, so the quest check below can only turn it on.
        m_AttributeIcon_DarkLight.SetActive( false );
        
        //  ダークストーリー などが有る場合
        if( data!=null && data.Is_EnableDispDarkLightIcon )
        {
            if (bIsReaPart)
            {
                m_AttributeIcon_DarkLight.SetActive( true );
            }
        }

        // Runs after the config branches so it overrides them. The emit position is recomputed
        // here because Awake used the config side, which may have been the right one.
        if (DeckManager.IsValid() &&
            DeckManager.I.GetExAwakeSupporter () != null)
        {
            AttributeIcon.SetActive( false ); ;
            m_AttributeIcon_DarkLight.SetActive(false);
            kEndPos = m_kEndPosL;

            //エフェクトの再生を行う基準となる位置の計算
            //属性アイコンの場所がReaパートと、ReoPartで違うので、属性アイコンごと考慮して調整して使用する
            m_chainEffectEmittPosition = EX2D_GUIController.I.transform.position + m_addEmittPos + m_kEndPosL;
            m_chainEffectEmittPosition.z = -300;
        }
    }
   
    //===================================================
    //===================================================
    public void Start()
    {
        // Order matters: HideChainIcon places the container relative to kEndPos, so kEndPos must
        // be chosen first. The ones digit starts hidden, and SetupChainNumber reactivates it.
        PrepareChainEntitiesPosition ();
        HideChainIcon();
        _continuityCollectNumber1.SetActive(false);

        if (!GameManager.I.IsDefender() &&
            TimeScaleController.CanChangeTimeScaleBattleState())
        {
            // The button prefab is parented under m_battleSpeedButtonRoot with an identity local
            // transform, so it follows that root's layout, including the 16:9 shift applied below.
            GameObject obj = Instantiate(Resources.Load("Prefabs/Battle/BattleSpeedButton")) as GameObject;
            Transform tf = obj.transform;
            tf.parent = m_battleSpeedButtonRoot;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;
            m_battleSpeedButton = obj.GetComponent<BattleSpeedButton>();
        }

        Transform menuButtonObj = transform.FindChild("QuizManager").FindChild("Menu");

        m_menuButton = menuButtonObj.GetComponent<EX2D_Button>();


        // Per-aspect layout. 4:3 pushes the side guides 45 units outward each. 16:9 moves the
        // bottom bar 28 units left and shifts the menu, retire and speed-button root 30 units
        // down. Transform.Translate defaults to self space, so each object moves along its own
        // axes.
        switch (Utils.getAndroidScreenType())
        {
            case Utils.AndroidScreenType.AndroidScreenType_4_3:
                transform.FindChild("RightGuide").transform.Translate(Vector3.right * 45);
                transform.FindChild("LeftGuide").transform.Translate(Vector3.right * -45);
                break;

            case Utils.AndroidScreenType.AndroidScreenType_16_9:
                transform.FindChild("BottomBar").transform.Translate(Vector3.left * 28);

                Vector3 addAspectYTrans = Vector3.down * 30.0f;

                if (m_menuButton != null)
                {
                    m_menuButton.transform.Translate(addAspectYTrans);
                }

                Transform outputButtonObj = transform.FindChild ("QuizManager").FindChild ("Retire");

                if (outputButtonObj != null)
                {
                    outputButtonObj.transform.Translate(addAspectYTrans);
                }

                m_battleSpeedButtonRoot.Translate(addAspectYTrans);
                break;

            default:
                break;
        }

        //2P(Reoパートを使用する)は、UIのカメラ位置が違うため
        if (GameManager.I.IsCoop2P() && m_menuButton != null)
        {
            // Only z is changed, to -450; the menu button's x and y stay as set above.
            var menu_pos = m_menuButton.transform.localPosition;
            menu_pos.z = -450f;
            m_menuButton.transform.localPosition = menu_pos;
        }

        // Enters Main and enables polling, so the first Update shows the current combo if it is
        // above zero.
        RequestMain();
    }

    public void Init()
    {
    }

    private void Update()
    {
        // GameFunction is cast back to the enum. None and any value without a case do no work this
        // frame.
        Function fun = (Function)GameFunction;

        switch (fun)
        {
            case Function.Main:
                Func_Main();
                break;

            case Function.EffectUseChain:
                Func_EffectUseChain();
                break;

            case Function.EffectAddChain:
                Func_EffectAddChain();
                break;

            case Function.EffectResetChain:
                Func_EffectResetChain();
                break;

            case Function.EffectReduceChain:
                Func_EffectReduceChain();
                break;
        }
    }

    /// <summary>
    /// Func_Main polls only while this flag is set. Every effect entry point clears it and
    /// RequestMain sets it, so the shown number is driven either by QuestManager or by a running
    /// tween.
    /// </summary>
    bool m_isUpdateComboCounter = true;

    public void EnableUpdateComboCounter()
    {
        m_isUpdateComboCounter = true;
    }

    public void DisableUpdateComboCounter()
    {
        m_isUpdateComboCounter = false;
    }

    public bool IsEnabledButton
    {
        // The getter reads only the menu button. The setter applies the same value to the button
        // flag and collider of the menu button, and of the speed button when it exists.
        get { return m_menuButton.ButtonEnable; }
        set
        {
            m_menuButton.ButtonEnable = m_menuButton.collider.enabled = value;
            if (m_battleSpeedButton != null)
            {
                m_battleSpeedButton.IsEnabledButton = m_battleSpeedButton.collider.enabled = value;
            }
        }
    }

    /// <summary>
    /// Return point for every effect; the count-up and count-down completion callbacks call it.
    /// Re-enabling polling means any gap between the tweened value and QuestManager's number is
    /// corrected on the next Main frame.
    /// </summary>
    public void RequestMain()
    {
        EnableUpdateComboCounter();
        RequestFunction((int)Function.Main);
    }

    private void Func_Main()
    {
        if (m_isUpdateComboCounter)
        {
            UpdateComboCounter();
        }
    }



    /// <summary>
    /// UseChain in this class always returns true, so this starts the three-trail effect toward the
    /// card body and returns true. m_useChainCard is set before the coroutine starts, so the first
    /// trail to arrive can fire the card's icon effect.
    /// </summary>
    public bool RequestEffectUseChain(int numUse, Card targetCard)
    {
        bool canUseChain = UseChain(numUse);
        if (!canUseChain)
        {
            return false;
        }

        m_useChainCard = targetCard;

        StartCoroutine( InvokeEffectTrail (ChainEffectEmittPosition, targetCard.CardBody.transform.position));
        return true;
    }

    /// <summary>
    /// Same as the single-card overload but stores the array. InvokeEffectTrails then sends one
    /// trail per card and fires all icon effects together after they land.
    /// </summary>
    public bool RequestEffectUseChain(int numUse, Card[] targetCards)
    {
        bool canUseChain = UseChain(numUse);
        if (!canUseChain)
        {
            return false;
        }

        m_useChainCards = targetCards;
        StartCoroutine(InvokeEffectTrails(ChainEffectEmittPosition));
        return true;
    }

    /// <summary>
    /// 連鎖を使用する
    /// </summary>
    /// <param name="numUse">消費連鎖数</param>
    private bool UseChain(int numUse)
    {
        // Writes the reduced total to QuestManager at once, then tweens the shown number down.
        // Example: comboNum 5 and numUse 7 gives -2, clamped to 0, so the display counts from 5 to
        // 0.
        int startValue = QuestManager.I.comboNum;
        int endValue = startValue - numUse; //現在の連鎖数と使用する連鎖数が同じだった場合には 0になる
        if (endValue < 0)
        {
            endValue = 0;
        }
        QuestManager.I.SetComboNum(endValue, true);

        // The state switch and the polling stop come before the tween is set up. Without them
        // UpdateComboCounter would jump the display to the new total while the countdown is still
        // waiting out its delay.
        this.RequestFunction((int)Function.EffectUseChain);
        DisableUpdateComboCounter();
        InvokeChainFadeEffect();

        // Created inactive and turned on by ActivateEffectCover after USECHAIN_EFFECT_START_TIME
        // (0.2 s).
        GameObject useEffectObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/EffectUseChain")) as GameObject;
        useEffectObj.SetActive(false);
        useEffectObj.transform.position = ChainEffectEmittPosition;    // 第1段階にはここに角ラインが生成される。
        StartCoroutine(ActivateEffectCover(useEffectObj));

        // Timeline from the call: the fade starts at once, the cover effect at 0.2 s and the
        // trails at 0.3 s. The count-down runs from 0.7 s to 1.6 s, then OnCompleteCountDownChain
        // returns to Main.
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", startValue,
                "to", endValue,
                "time", COUNTDOWN_FINISH_TIME,
                "delay", COUNTDOWN_START_TIME,
                "onstart", "OnStartCountDownChain",
                "onupdate", "OnUpdateCountDownChain",
                "oncomplete", "OnCompleteCountDownChain",
                "absoluteapply", true, "absolutecomplete", true
        ));

        SoundManager.I.PlaySE(SoundManager.SE.Gacha10Len_Break);
        return true;
    }

    /// <summary>
    /// UseChainエフェクト
    /// </summary>
    private void Func_EffectUseChain()
    {
    }

    /// <summary>
    /// Delays the use-chain cover. ActivateChildByName then leaves only the PatternE child active,
    /// the same child selection used on trails and icon effects.
    /// </summary>
    private IEnumerator ActivateEffectCover(GameObject effect)
    {
        yield return new WaitForSeconds(USECHAIN_EFFECT_START_TIME);
        effect.SetActive(true);
        ActivateChildByName(effect, EFFECT_OBJECT_NAME);
    }

    /// <summary>
    /// Timings in seconds for the chain effects. Several are delays that add onto each other, so
    /// changing one shifts later phases. For instance the add-chain count-up begins at
    /// ADDCHAIN_EFFECT_START_TIME + ADDCHAIN_TRAIL_ACTION_TIME, plus another
    /// ADDCHAIN_EFFECT_START_TIME of tween delay, 1.2 s after the request.
    /// </summary>
    public const string EFFECT_OBJECT_NAME = "PatternE";
    public const float TOTAL_EFFECT_TIME = 2.0f;
    public const float BREAK_SKILLCOUNTER_IN_TIME = 0.8f;
    public const float BREAK_SKILLCOUNTER_OUT_TIME = 0.1f;
    public const float USECHAIN_EFFECT_START_TIME = 0.2f;
    public const float COUNTDOWN_START_TIME = 0.7f;
    public const float COUNTDOWN_FINISH_TIME = 0.9f;
    public const float FADE_START_TIME = 0.0f;
    public const float FADE_OUT_FINISH_TIME = 0.2f;
    public const float FADE_KEEP_TIME = 0.6f;
    /// <summary>
    /// Defaults for FadeParameter. The fade chain uses the in time for both its first and last
    /// phases.
    /// </summary>
    public const float FADE_IN_FINISH_TIME = 0.4f;
    public const float TRAIL_START_TIME = 0.3f;
    public const float TRAIL_FINISH_TIME = 0.9f;
    public const float TRAILS_FINISH_TIME = 0.6f;
    /// <summary>
    /// Angle step and limit for the single-card trails, which leave at -30, 0 and +30 degrees. The
    /// path rate puts each trail's middle point 40% of the way along the rotated direction.
    /// </summary>
    public const float TRAIL_ANGLE_MAX = 30.0f;
    public const float TRAIL_PATH_POINT_RATE = 0.4f;
    public const int TRAIL_MAX = 3;

    public const int SEID_START = 74;
    public const int SEID_TRAILHIT = 68;

    /// <summary>
    /// Fade hold for the add-chain effect. The multi-value overload adds ADD_CHAIN_INTERVAL for
    /// each value after the first.
    /// </summary>
    public const float ADDCHAIN_FADE_KEEP_SEC = 1.7f;
    public const float ADDCHAIN_EFFECT_START_TIME = 0.2f;
    public const float COUNTUP_START_TIME = 0.2f;
    public const float COUNTUP_ACTION_TIME = 0.9f;
    public const float ADDCHAIN_TRAIL_START_TIME = 0.2f;
    public const float ADDCHAIN_TRAIL_ACTION_TIME = 0.8f;
    public const float ADD_CHAIN_INTERVAL = 0.5f;
    public const float ADDCHAIN_TRAIL_TOTAL_TIME = 1.0f;
    public const int ADDCHAIN_TRAIL_MAX = 1;
    public const int ADDCHAIN_START_SE = 95;
    public const int ADDCHAIN_END_SE = 84;

    public const float REDUCECHAIN_TRAIL_ACTION_TIME = 0.5f;
    public const float REDUCECHAIN_COUNTDOWN_ACTION_TIME = 0.8f;
    public const float ENEMY_PROVOCATION_ACT_EFFECT_TIME = 0.4f;

    /// <summary>
    /// Spawns TRAIL_MAX trails, each bent by a different angle, that all land on the card. Each
    /// takes TOTAL_EFFECT_TIME * 0.45 = 0.9 s, so they arrive together about 1.2 s after the
    /// request.
    /// </summary>
    private IEnumerator InvokeEffectTrail(Vector3 emittPos, Vector3 cardWorldPos)
    {
        yield return new WaitForSeconds(TRAIL_START_TIME);

        UnityEngine.Object baseTrail = Resources.Load("Prefabs/Battle/Effect/EffectUseChainTrail");
        float emittAngle = -TRAIL_ANGLE_MAX;
        float addAngle = TRAIL_ANGLE_MAX;
        int tr = 0;

        while (tr < TRAIL_MAX)
        {
            Vector3 endPos = cardWorldPos;
            // The end point takes the emitter's z, so the rotation about z keeps the whole path in
            // one screen-depth plane.
            endPos.z = emittPos.z;
            Vector3 moveDir = endPos - emittPos;
            // Rotating the full direction and taking 40% of it gives the bend point. With angle 0
            // the path is straight; with ±30 it bows to either side.
            Vector3 rotVec = Quaternion.Euler(0f, 0f, emittAngle) * moveDir;
            Vector3[] path = new Vector3[]
                                {
										emittPos,
										emittPos + rotVec * TRAIL_PATH_POINT_RATE,
									    endPos
                                };
            GameObject trailObj = Instantiate(baseTrail) as GameObject;
            ActivateChildByName(trailObj, EFFECT_OBJECT_NAME);
            trailObj.transform.position = emittPos;

            // Each trail passes itself as the completion parameter, so OnCompleteTrailEffect
            // destroys exactly that object.
            iTween.MoveTo(trailObj, iTween.Hash(
                "path", path,
                "movetopath", true,
                "easetype", iTween.EaseType.easeInOutQuad,
                "time", TOTAL_EFFECT_TIME * 0.45f,
                "oncomplete", "OnCompleteTrailEffect",
                "oncompletetarget", gameObject,
                "oncompleteparams", trailObj,
                "absoluteapply", true, "absolutecomplete", true
            ));

            emittAngle += addAngle;
            tr++;
        }
    }

    /// <summary>
    /// Sends one trail per card after TRAIL_START_TIME. If any trail cannot be created, the
    /// coroutine stops before OnCompleteTrailEffects and no icon effects fire for that call.
    /// Otherwise the icon effects fire TRAILS_FINISH_TIME after the last trail starts, which equals
    /// the trails' travel time.
    /// </summary>
    private IEnumerator InvokeEffectTrails(Vector3 emittPos)
    {
        yield return new WaitForSeconds(TRAIL_START_TIME);

        for (int i = 0; i < m_useChainCards.Length; ++i)
        {
            bool res = InvokeEffectTrailSingle(emittPos, m_useChainCards[i].CardBody.transform.position, TRAILS_FINISH_TIME);

            if (!res)
            {
                yield break;
            }
        }

		yield return new WaitForSeconds(TRAILS_FINISH_TIME);

        OnCompleteTrailEffects();
    }

    /// <summary>
    /// Creates one trail through BattleSkillManager's resource search and moves it straight to
    /// endPos over the given time. Returns false when the manager or the instance is missing. On
    /// completion OnCompleteTrailEffect destroys the trail; it fires a single-card icon effect only
    /// if m_useChainCard is set.
    /// </summary>
    public bool InvokeEffectTrailSingle(Vector3 emittPos, Vector3 endPos, float time)
    {
        BattleSkillManager bsm = BattleSkillManager.I;
        if (bsm == null)
        {
            return false;
        }

        GameObject obj = bsm.SearchSSResourceAndInstantiate("EF_CH_ChainEnhance_Trail_hb0y3khg03");

        if (obj == null)
        {
            return false;
        }

        obj.transform.position = emittPos;
        // endPos is a copied struct, so setting its z to the emitter's z keeps the move flat
        // without changing the caller's vector.
        endPos.z = emittPos.z;
        iTween.MoveTo(obj, iTween.Hash(
            "position", endPos,
            "easetype", iTween.EaseType.easeInOutQuad,
            "time", time,
            "oncomplete", "OnCompleteTrailEffect",
            "oncompletetarget", gameObject,
            "oncompleteparams", obj,
            "absoluteapply", true, "absolutecomplete", true
        ));

        return true;
    }

    /// <summary>
    /// Activates the direct child whose name matches and deactivates every other direct child; if
    /// no child matches, all end up inactive. Deeper descendants are not touched.
    /// </summary>
    private void ActivateChildByName(GameObject targetObj, string targetName)
    {
        int childCount = targetObj.transform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            Transform childTf = targetObj.transform.GetChild(i);
            childTf.gameObject.SetActive((childTf.name == targetName) ? true : false);
        }
    }

    private void OnCompleteTrailEffect(GameObject trailObj)
    {
        Destroy(trailObj);

        // Only the first arrival sees the card. Clearing it means the remaining trails of the same
        // effect only disappear.
        if (m_useChainCard != null)
        {
            GameObject iconEffectObj = m_useChainCard.InvokeUseChainIconEffect();

            ActivateChildByName(iconEffectObj, EFFECT_OBJECT_NAME);
            SoundManager.I.PlaySE(SoundManager.SE.GachaCircle);

            m_useChainCard = null;
        }
    }

    private void OnCompleteTrailEffects()
    {
        // All cards light up at once with a single sound, rather than once per trail.
        if (m_useChainCards != null)
        {
            for (int i = 0; i < m_useChainCards.Length; ++i)
            {
                GameObject iconEffectObj = m_useChainCards[i].InvokeUseChainIconEffect();
                ActivateChildByName(iconEffectObj, EFFECT_OBJECT_NAME);
            }

            SoundManager.I.PlaySE(SoundManager.SE.GachaCircle);
            m_useChainCards = null;
        }
    }

    public void InvokeChainFadeEffect()
    {
        InvokeChainFadeEffect(FadeParameter.DEFAULT);
    }

    /// <summary>
    /// Rebuilds the fader on each call, so a new request destroys a running fade instead of
    /// stacking a second overlay. The sprite starts as transparent black, parented to the GUI
    /// controller at local z 400. The three phases run as a chain of iTween callbacks that pass
    /// fadeParam along.
    /// </summary>
    public void InvokeChainFadeEffect(FadeParameter fadeParam)
    {
        Utils.SafeDestroy(ref m_effectFader);

        m_effectFader = Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_InvokeLegendEffectFilter")) as GameObject;

        exSprite spr = m_effectFader.GetComponent<exSprite>();
        spr.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        spr.renderer.enabled = true;

        Transform objTransform = m_effectFader.transform;
        objTransform.parent = EX2D_GUIController.I.transform;
        objTransform.localRotation = Quaternion.identity;
        objTransform.localPosition = Vector3.forward * 400f;

        // Phase one: from transparent to fadeParam.color at alpha 0.8, after delaySec, taking
        // inSec.
        iTween.ColorTo(spr.gameObject, iTween.Hash(
            "color", fadeParam.color,
            "delay", fadeParam.delaySec,
            "alpha", 0.8f,
            "time", fadeParam.inSec,
            "oncompletetarget", gameObject,
            "oncomplete", "OnCompleteHalfFadeOut",
            "oncompleteparams", fadeParam
        ));
    }

    /// <summary>
    /// Phase two holds alpha 0.8 for keepSec. Tweening to the same color works as a timer whose
    /// completion starts phase three.
    /// </summary>
    private void OnCompleteHalfFadeOut(FadeParameter fadeParam)
    {
        exSprite spr = m_effectFader.GetComponent<exSprite>();
        iTween.ColorTo(spr.gameObject, iTween.Hash(
            "color", fadeParam.color,
            "alpha", 0.8f,
            "time", fadeParam.keepSec,
            "oncompletetarget", gameObject,
            "oncomplete", "OnCompleteKeepHalfFade",
            "oncompleteparams", fadeParam
        ));
    }

    /// <summary>
    /// Phase three brings alpha back to 0 over inSec. Its completion takes no parameter and
    /// destroys the fader.
    /// </summary>
    private void OnCompleteKeepHalfFade(FadeParameter fadeParam)
    {
        exSprite spr = m_effectFader.GetComponent<exSprite>();
        iTween.ColorTo(spr.gameObject, iTween.Hash(
            "color", fadeParam.color,
            "alpha", 0.0f,
            "time", fadeParam.inSec,
            "oncompletetarget", gameObject,
            "oncomplete", "OnCompleteHalfFadeIn"
        ));
    }

    private void OnCompleteHalfFadeIn()
    {
        Utils.SafeDestroy(ref m_effectFader);
    }

    private void OnStartCountDownChain()
    {
    }

    /// <summary>
    /// Called with each value of a count-down tween; repeated values are ignored. Digits the new
    /// count no longer needs are destroyed; for example, going from 12 to 9 destroys the tens
    /// digit. At 0 the icon is hidden; otherwise the digits are redrawn without the sweep and
    /// pulse.
    /// </summary>
    private void OnUpdateCountDownChain(int numChain)
    {
        if (currentCombo == numChain)
        {
            return;
        }

        prevComboCount = currentCombo;
        currentCombo = numChain;

        if (currentCombo < 10)
        {
            Utils.SafeDestroy(ref _continuityCollectNumber10);
        }
        if (currentCombo < 100)
        {
            Utils.SafeDestroy(ref _continuityCollectNumber100);
        }

        if (IsShowChainNum() == false)
        {
            HideChainIcon();
        }
        else
        {
            SetupChainNumber(currentCombo, false);
        }
    }

    /// <summary>
    /// Completion of every count-down tween, and also the direct path when nothing is to be
    /// reduced.
    /// </summary>
    private void OnCompleteCountDownChain()
    {
        RequestMain();
    }

    /// <summary>
    /// Card連鎖増加エフェクト
    /// </summary>
    public bool RequestEffectAddChain(int numAdd, Card targetCard)
    {
        // Without a card this falls back to the card-less overload. That overload still adds the
        // chain and plays its effect, but this method returns false.
        if (targetCard == null)
        {
            RequestEffectAddChain(numAdd);
            return false;
        }

        // The total in QuestManager is raised at once and clamped at 0, so a negative numAdd
        // reduces the count but never below zero. Example: comboNum 3 and numAdd 4 gives 7.
        int nowChain = QuestManager.I.comboNum;
        int numEnd = Mathf.Max(nowChain + numAdd, 0);
        QuestManager.I.SetComboNum(numEnd, true);

        RequestFunction((int)Function.EffectAddChain);
        DisableUpdateComboCounter();

        FadeParameter fadePram = new FadeParameter();
        fadePram.keepSec = ADDCHAIN_FADE_KEEP_SEC;

        InvokeChainFadeEffect(fadePram);
        // Both delayed actions start at 0.2 s: the card's icon effect and a trail from the card to
        // the counter. The trail takes ADDCHAIN_TRAIL_ACTION_TIME, so the third action at 1.0 s
        // fires as it lands.
        DelayExecute(ADDCHAIN_EFFECT_START_TIME, () =>
        {
            targetCard.InvokeAddChainIconEffect();
        });

        DelayExecute(ADDCHAIN_EFFECT_START_TIME, () =>
        {
            InvokeEffectAddChainTrail(targetCard, transform.position + kEndPos);
        });

        DelayExecute(ADDCHAIN_EFFECT_START_TIME + ADDCHAIN_TRAIL_ACTION_TIME, () =>
        {
            ExpandChainIcon();

            GameObject expandObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_AddChain_End")) as GameObject;
            expandObj.transform.position = ChainEffectEmittPosition;
            SoundManager.I.PlaySE(SoundManager.SE.CardDetailSSBig);

            // Counts from the value read before the update to the new total, with its own 0.2 s
            // delay. It therefore spans 1.2 s to 2.1 s after the request.
            iTween.ValueTo(gameObject, iTween.Hash(
                                       "from", nowChain,
                                       "to", numEnd,
                                       "time", COUNTUP_ACTION_TIME,
                                       "delay", ADDCHAIN_EFFECT_START_TIME,
                                       "onstart", "OnStartCountUpChain",
                                       "onupdate", "OnUpdateCountUpChain",
                                       "oncomplete", "OnCompleteCountUpChain",
                                       "absoluteapply", true, "absolutecomplete", true
                                   ));
        });

        SoundManager.I.PlaySE(SoundManager.SE.AnswerSpPanel);
        return true;
    }

    /// <summary>
    /// Card連鎖増加エフェクト
    /// </summary>
    public bool RequestEffectAddChain(int[] numAddChains, Card targetCard)
    {
        // A null array returns false with nothing changed, and a single value goes through the
        // plain overload.
        if (numAddChains == null)
        {
            return false;
        }

        //１つだったら、いつもの
        if (numAddChains.Length == 1)
        {
            return this.RequestEffectAddChain(numAddChains[0], targetCard);
        }

        //２つ以上だったら、累計を再演出
        int totalAddChain = 0;
        // Example with {2, 3, 1}: the total is 6 and the fade hold is 1.7 + 2 × 0.5 = 2.7 s.
        // Trails start at 0.2, 0.7 and 1.2 s, and expand effects fire at 1.0, 1.5 and 2.0 s. The
        // count-up starts at 1.2 s and lasts 0.9 + 1.0 = 1.9 s, ending at 3.1 s.
        int iLoopCountNum = numAddChains.Length;
        for (int index = 0; index < iLoopCountNum; ++index)
        {
            totalAddChain += numAddChains[index];
        }

        if (targetCard == null)
        {
            RequestEffectAddChain(totalAddChain);
            return false;
        }

        int nowChain = QuestManager.I.comboNum;
        int numEnd = Mathf.Max(nowChain + totalAddChain, 0);
        QuestManager.I.SetComboNum(numEnd, true);

        RequestFunction((int)Function.EffectAddChain);
        DisableUpdateComboCounter();

        //	チェイン増加演出のフェードアウト
        FadeParameter fadePram = new FadeParameter();
        fadePram.keepSec = ADDCHAIN_FADE_KEEP_SEC + ((iLoopCountNum - 1) * ADD_CHAIN_INTERVAL);
        InvokeChainFadeEffect(fadePram);
        // 連鎖数が増えたコール
        DelayExecute(ADDCHAIN_EFFECT_START_TIME, () =>
        {
            targetCard.InvokeAddChainIconEffect();
        });

        // １枚消えた
        int i;
        // Each delay is computed when DelayExecute is called, and the lambdas capture only
        // targetCard, so reusing i in both loops does not shift any action.
        for (i = 0; i < iLoopCountNum; ++i)
        {
            DelayExecute(ADDCHAIN_EFFECT_START_TIME + (i * ADD_CHAIN_INTERVAL), () =>
            {
                InvokeEffectAddChainTrail(targetCard, transform.position + kEndPos);
            });
        }

        // 1枚分消えた後
        for ( i = 0; i <iLoopCountNum; ++ i)
        {
            DelayExecute(ADDCHAIN_EFFECT_START_TIME + ADDCHAIN_TRAIL_ACTION_TIME + (i * ADD_CHAIN_INTERVAL), () =>
            {
                ExpandChainIcon();

                GameObject expandObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_AddChain_End")) as GameObject;
                expandObj.transform.position = ChainEffectEmittPosition;  // ドロップの移動は終了しているので直接呼んでしまう。
                SoundManager.I.PlaySE(SoundManager.SE.CardDetailSSBig);
            });

            // This sound plays at once, one time per value, not delayed with the trails.
            SoundManager.I.PlaySE(SoundManager.SE.AnswerSpPanel);
        }

        // 数値増加演出を起動
        DelayExecute(ADDCHAIN_EFFECT_START_TIME + ADDCHAIN_TRAIL_ACTION_TIME, () =>
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                                       "from", nowChain,
                                       "to", numEnd,
                            //各枚数の遅れの分をプラス
                                       "time", COUNTUP_ACTION_TIME + ((iLoopCountNum - 1) * ADD_CHAIN_INTERVAL),
                                       "delay", ADDCHAIN_EFFECT_START_TIME,
                                       "onstart", "OnStartCountUpChain",
                                       "onupdate", "OnUpdateCountUpChain",
                                       "oncomplete", "OnCompleteCountUpChain",
                                       "absoluteapply", true, "absolutecomplete", true
                                   ));
        });
        return true;
    }
	
	/// <summary>
	/// Plays only the end of the add effect. The icon expands and the end effect appears at once;
	/// the count-up starts after 0.2 s, with no fade and no trail. The card overloads use it as
	/// their fallback when no card is given.
	/// </summary>
	public bool RequestEffectAddChain( int numAdd)
    {
        int nowChain = QuestManager.I.comboNum;
        int numEnd = Mathf.Max(nowChain + numAdd, 0);
        QuestManager.I.SetComboNum(numEnd, true);

        RequestFunction( (int)Function.EffectAddChain );
        DisableUpdateComboCounter();

        ExpandChainIcon();

        GameObject expandObj = Instantiate(Resources.Load( "Prefabs/Battle/Effect/EF_AddChain_End") ) as GameObject;
        expandObj.transform.position = ChainEffectEmittPosition;
        SoundManager.I.PlaySE(SoundManager.SE.CardDetailSSBig);

        iTween.ValueTo(gameObject, iTween.Hash( "from", nowChain, "to", numEnd, "time", COUNTUP_ACTION_TIME, "delay", ADDCHAIN_EFFECT_START_TIME, "onstart", "OnStartCountUpChain", "onupdate", "OnUpdateCountUpChain", "oncomplete", "OnCompleteCountUpChain", "absoluteapply", true, "absolutecomplete", true ) );
        return true;
    }

    /// <summary>
    /// AddChainエフェクト
    /// </summary>
    private void Func_EffectAddChain()
    {
    }

    /// <summary>
    /// ドロップ移動エフェクト
    /// </summary>
    private void InvokeEffectAddChainTrail(Card targetCard, Vector3 toPos)
    {
        // Sends a trail from the card body to toPos through a point 40% of the way along. Unlike
        // the use-chain trails it is not bent, so the three points lie on one line. toPos takes
        // the card's z.
        if (targetCard == null)
        {
            return;
        }

        Vector3 cardBodyPosition = targetCard.CardBody.transform.position;

        UnityEngine.Object trailBase = Resources.Load("Prefabs/Battle/Effect/EF_AddChain_Trail");
        Vector3 endPos = toPos;
        endPos.z = cardBodyPosition.z;
        Vector3 moveDir = endPos - cardBodyPosition;
        Vector3[] path = new Vector3[]{ cardBodyPosition,
                                        cardBodyPosition + moveDir * TRAIL_PATH_POINT_RATE,
                                        endPos
                                       };

        GameObject trailObj = Instantiate(trailBase) as GameObject;
        trailObj.transform.position = cardBodyPosition;
        iTween.MoveTo(trailObj, iTween.Hash(
            "path", path,
            "movetopath", true,
            "easetype", iTween.EaseType.easeInOutQuad,
            "time", ADDCHAIN_TRAIL_ACTION_TIME,
            "oncomplete", "OnCompleteAddChainTrailEffect",
            "oncompletetarget", gameObject,
            "oncompleteparams", trailObj
        ));
    }

    /// <summary>
    ///  連鎖数トレイルが到達した
    /// </summary>
    /// <param name="trailObj">トレイル</param>
    private void OnCompleteAddChainTrailEffect(GameObject trailObj)
    {
        Destroy(trailObj);
    }

    /// <summary>
    /// 連鎖数がカウントアップ開始時
    /// </summary>
    private void OnStartCountUpChain()
    {
    }

    /// <summary>
    /// 連鎖数がカウントアップ中
    /// </summary>
    private void OnUpdateCountUpChain(int numChain)
    {
        // Works like the count-down step, but also brings the icon in when counting up from zero.
        // When prevComboCount is 0 or less and the new value is above 0, ShowChainIcon runs before
        // the digits are redrawn.
        if (currentCombo == numChain)
        {
            return;
        }

        prevComboCount = currentCombo;
        currentCombo = numChain;

        if (prevComboCount <= 0 && IsShowChainNum())
        {
            ShowChainIcon();
        }
        if (currentCombo < 10)
        {
            Utils.SafeDestroy(ref _continuityCollectNumber10);
        }
        if (currentCombo < 100)
        {
            Utils.SafeDestroy(ref _continuityCollectNumber100);
        }

        if (IsShowChainNum() == false)
        {
            HideChainIcon();
        }
        else
        {
            SetupChainNumber(currentCombo, false);
        }
    }

    /// <summary>
    /// 連鎖数がカウントアップ終了時
    /// </summary>
    private void OnCompleteCountUpChain()
    {
        RequestMain();
    }

    /// <summary>
    /// Enemy連鎖切断エフェクト
    /// </summary>
    public void RequestEffectChainBreak()
    {
        // Only spawns the break effect at the emit position. It does not change the count or the
        // function state.
        Vector3 effectPos = ChainEffectEmittPosition;

        GameObject effectObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EffectChainBreak")) as GameObject;
        Transform tf = effectObj.transform;
        tf.localPosition = Vector3.zero;
        tf.position = effectPos;
    }

    /// <summary>
    /// チェアン演出後の見えなくする
    /// </summary>
    public void RequestEffectRestChain()
    {
        // チェインアイコンを縮小して見えなくする
        iTween.ScaleTo(_continuityCollectNum,
        iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.4f,
            "easetype", iTween.EaseType.linear
                )
        );
    }

    /// <summary>
    /// Enemy演出後のリセット
    /// </summary>
    private void Func_EffectResetChain()
    {
    }


    //===================================================
    // スキル毎によって分けて呼び出す必要があるもの
    //===================================================
    public bool RequestEffectReduceChain(int numReduce, Enemy targetEnemy)
    {
        // QuestManager is updated and the state is switched before the enemy check. With no enemy
        // it goes straight back to Main, where polling shows the new total without a tween, and
        // returns false.
        int nowChain = QuestManager.I.comboNum;
        int numEnd = Mathf.Max(nowChain - numReduce, 0);
        QuestManager.I.SetComboNum(numEnd, true);

        RequestFunction((int)Function.EffectReduceChain);

        if (targetEnemy == null)
        {
            RequestMain();
            return false;
        }
        
        DisableUpdateComboCounter();
        // The trail from the enemy lands after REDUCECHAIN_TRAIL_ACTION_TIME (0.5 s), and the
        // count-down starts then. With numReduce 0 it returns to Main at that moment instead.
        // Example: a count of 4 with numReduce 6 clamps to 0 and counts 4 to 0 over 0.8 s.
        InvokeEffectReduceChainTrail(targetEnemy, transform.position + kEndPos);

        DelayExecute(REDUCECHAIN_TRAIL_ACTION_TIME, () =>
        {
            if (numReduce == 0)
            {
                OnCompleteCountDownChain();
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                                           "from", nowChain,
                                           "to", numEnd,
                                           "time", REDUCECHAIN_COUNTDOWN_ACTION_TIME,
                                           "onstart", "OnStartCountDownChain",
                                           "onupdate", "OnUpdateCountDownChain",
                                           "oncomplete", "OnCompleteCountDownChain"
                                       ));
            }
        });
        return true;
    }

    /// <summary>
    /// ReduceChainエフェクト
    /// </summary>
    private void Func_EffectReduceChain()
    {
    }

    /// <summary>
    /// Starts the reduce trail where the enemy appears on screen and ends it at the counter,
    /// through a point 40% of the way along.
    /// </summary>
    private void InvokeEffectReduceChainTrail(Enemy targetEnemy, Vector3 toPos)
    {

        if (targetEnemy == null)
        {
            return;
        }

        Vector3 worldPos = Vector3.zero;
        Camera cameraBattle = GameManager.GetInstance().BattleCamera;
        Camera cameraUI = GameManager.GetInstance().UICamera;

        // Converts the enemy position from battle-camera space to UI-camera space through viewport
        // coordinates. If either camera is missing, the start stays at the world origin.
        if (targetEnemy != null && cameraBattle != null && cameraUI != null)
        {
            Vector3 vpPos = cameraBattle.WorldToViewportPoint(targetEnemy.transform.position);
            worldPos = cameraUI.ViewportToWorldPoint(vpPos);
        }

        BattleSkillManager bsm = BattleSkillManager.I;
        if (bsm == null)
        {
            return;
        }

        GameObject trailObj = bsm.SearchAndInstantiate("EF_EN_ChainReduce_Trail");
        Utils.AttachNotifyObject(trailObj, bsm.gameObject, false);

        if (trailObj != null)
        {
            Vector3 endPos = toPos;
            endPos.z = worldPos.z;
            Vector3 moveDir = endPos - worldPos;
            Vector3[] path = new Vector3[]{ worldPos,
                                            worldPos + moveDir * TRAIL_PATH_POINT_RATE,
                                            endPos
                                           };

            trailObj.transform.position = worldPos;

            iTween.MoveTo(trailObj, iTween.Hash(
                "path", path,
                "movetopath", true,
                "easetype", iTween.EaseType.easeInOutQuad,
                "time", REDUCECHAIN_TRAIL_ACTION_TIME,
                "oncomplete", "OnCompleteReduceChainTrailEffect",
                "oncompletetarget", gameObject
            ));
        }
    }


    /// <summary>
    /// Runs when the reduce trail lands. It places the debuff effect on the counter at z -200
    /// instead of the emit position's -300.
    /// </summary>
    private void OnCompleteReduceChainTrailEffect()
    {
        BattleSkillManager bsm = BattleSkillManager.I;
        if (bsm == null)
        {
            return;
        }

        GameObject debuff = bsm.SearchAndInstantiate("EF_EN_ChainReduce_Down");
        Utils.AttachNotifyObject(debuff, bsm.gameObject, false);

        if (debuff != null)
        {
            Vector3 chainIconPos = ChainEffectEmittPosition;
            chainIconPos.z = -200;
            debuff.transform.position = chainIconPos;
        }
    }

    /// <summary>
    /// ReduceChain処理
    /// </summary>
    /// <param name="numStart">開始数</param>
    /// <param name="numEnd">終了数</param>
    public void RequestChainCountDown(int numStart, int numEnd)
    {
        // Animates a reduction that has already been applied: it does not write QuestManager or
        // switch state, it only tweens the display from numStart to numEnd. A difference of zero
        // or less returns to Main at once. Example: 8 to 3 spawns the debuff, shakes the counter
        // 10 units on local x for 0.5 s, and counts down over 0.8 s.
        int reduceValue = numStart - numEnd;

        DisableUpdateComboCounter();

        if (reduceValue <= 0)
        {
            OnCompleteCountDownChain();
            return;
        }

        GameObject debuff = Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_EN_ChainReduce_Down")) as GameObject;
        SoundManager.GetInstance().PlaySE(SoundManager.SE.WeakenAttribute);

        Vector3 chainIconPos = ChainEffectEmittPosition;
        chainIconPos.z = -200;
        debuff.transform.position = chainIconPos;

        //  0になる場合は　カウンタがないため Shake を行っても見えない
        if (numEnd > 1)
        {
            iTween.ShakePosition(continuityCollectNum,
                                 iTween.Hash(
                                 "x", 10.0f,
                                 "time", 0.5f,
                                 "islocal", true));
        }

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", numStart,
            "to", numEnd,
            "time", REDUCECHAIN_COUNTDOWN_ACTION_TIME,
            "onstart", "OnStartCountDownChain",
            "onupdate", "OnUpdateCountDownChain",
            "oncomplete", "OnCompleteCountDownChain"
        ));
    }

    //===================================================
    //	ドロップ内部で使用される主な処理
    //===================================================
    /// <summary>
    /// 連鎖数の数値を更新する
    /// </summary>
    private void UpdateComboCounter()
    {
        // Polled every Main frame, and returns at once while the shown count equals QuestManager's
        // number. If the icon is hidden and the count is above 0, it appears with its digits. If
        // it is shown and the count is 0, it hides and drops the tens and hundreds digits.
        // Otherwise it only redraws. Example: 0 to 3 shows one digit; 3 to 0 hides it.
        if (currentCombo == QuestManager.GetInstance().comboNum)
        {
            return;
        }
        prevComboCount = currentCombo;
        currentCombo = QuestManager.GetInstance().comboNum;

        // 表示状態では無い
        if (!_isActive)
        {
            if (IsShowChainNum())
            {
                ShowChainIcon();
                SetupChainNumber(currentCombo);
            }
        }
        else if (IsShowChainNum() == false)
        {
            HideChainIcon();
            Utils.SafeDestroy(ref _continuityCollectNumber10);
            Utils.SafeDestroy(ref _continuityCollectNumber100);
        }
        else
        {
            SetupChainNumber(currentCombo);
        }
    }

    /// <summary>
    /// 数値アップデートをかける場合に位置情報等更新する
    /// </summary>
    /// <param name="num">0～999</param>
    private void SetupChainNumber(int num, bool isInvokeEffect = true)
    {
        // Clamped to 0–999 because there are three digit objects; for example, 1200 shows as 999.
        num = Mathf.Clamp(num, 0, 999);

        // 数字1の第一層は開いてあるはず
        if (_continuityCollectNumber1 != null)
        {
            _continuityCollectNumber1.SetActive(true);
        }

        // 0～9以外のパターン
        if (num >= 100)
        {
            if (_continuityCollectNumber100 == null)
            {
                _continuityCollectNumber100 = CloneNumberDigitOne();
            }
            if (_continuityCollectNumber10 == null)
            {
                _continuityCollectNumber10 = CloneNumberDigitOne();
            }

            if (_continuityCollectNumber1 != null && _continuityCollectNumber10 != null && _continuityCollectNumber100 != null)
            { // 三桁表示でいい状態にする
                _continuityCollectNumber1.transform.localScale = CHAIN3_SCALE;
                _continuityCollectNumber1.transform.localPosition = DIGIT3_POSITION1;
                _continuityCollectNumber10.transform.localPosition = DIGIT3_POSITION10;
                _continuityCollectNumber100.transform.localPosition = DIGIT3_POSITION100;
            }
        }
        else if (num >= 10)
        {
            if (_continuityCollectNumber10 == null)
            {
                _continuityCollectNumber10 = CloneNumberDigitOne();
            }

            if (_continuityCollectNumber1 != null && _continuityCollectNumber10 != null)
            {  // 二桁表示でいい状態にする
                _continuityCollectNumber1.transform.localPosition = DIGIT2_POSITION1;
                _continuityCollectNumber1.transform.localScale = CHAIN2_SCALE;
                _continuityCollectNumber10.transform.localPosition = DIGIT2_POSITION10;
            }
        }
        else // 一桁以下
        {
            if (_continuityCollectNumber1 != null)
            {
                _continuityCollectNumber1.transform.localPosition = DIGIT1_POSITION;
                _continuityCollectNumber1.transform.localScale = CHAIN1_SCALE;
            }
        }

        // Each digit takes its own place through the modulo 10 in UpdateSpriteCountNumber: for 123
        // the ones digit gets 3, the tens 12 % 10 = 2 and the hundreds 1. Null digits are skipped.
        UpdateSpriteCountNumber(ref _continuityCollectNumber1, num);
        UpdateSpriteCountNumber(ref _continuityCollectNumber10, (num / 10));
        UpdateSpriteCountNumber(ref _continuityCollectNumber100, (num / 100));

        // The sweep is parented under the container at a fixed local offset and renders through
        // the UI camera. The pulse plays only when the previous count was above 0, so a first
        // appearance from zero has no pulse.
        if (isInvokeEffect)
        {
            if (prevComboCount > 0)
            {
                ExpandChainIcon();
            }
            GameObject panelSweep = Instantiate(Resources.Load ("Prefabs/Battle/Effect/PanelSweep")) as GameObject;
            Transform panelTf = panelSweep.transform;
            panelTf.parent = _continuityCollectNum.transform;
            panelTf.localPosition = new Vector3(-1.86f, 2.26f, -10f);
            panelTf.localScale = new Vector3(0.55f, 0.55f, 1.0f);
            panelSweep.GetComponent<exSprite>().renderCamera = GameManager.GetInstance().UICamera;
        }
    }

    /// <summary>
    /// Copies the ones digit, with its current sprite and scale, under the same parent. Returns
    /// null when there is no ones digit, which leaves the higher digit null as well.
    /// </summary>
    private GameObject CloneNumberDigitOne()
    {
        if (_continuityCollectNumber1 == null)
        {
            return null;
        }

        GameObject clonedTargetCounterNumber1 = Instantiate(_continuityCollectNumber1) as GameObject;
        clonedTargetCounterNumber1.transform.parent = _continuityCollectNumber1.transform.parent;

        return clonedTargetCounterNumber1;
    }

    /// <summary>
    /// スプライトの数値更新用
    /// </summary>
    /// <param name="countNumberObject">数字がセットされてあるオブジェクト</param>
    /// <param name="countNumber">連鎖数</param>
    private void UpdateSpriteCountNumber(ref GameObject countNumberObject, int countNumber)
    {
        if (countNumberObject == null)
        {
            return;
        }

        // Looks the sprite up by name in the digit's own atlas, as q followed by the digit. It
        // then copies the ones digit's scale, so a clone made before a layout change still
        // matches.
        exSprite countExSprite = countNumberObject.GetComponent<exSprite>();

        countExSprite.SetSprite(
            countExSprite.atlas,
            countExSprite.atlas.GetIndexByName("q" + (countNumber % 10)),
            false);
        countExSprite.Commit();

        countNumberObject.transform.localScale = _continuityCollectNumber1.transform.localScale;
    }

    /// <summary>
    /// チェインを拡大表示する
    /// </summary>
    private void ExpandChainIcon()
    {
        // Tweens a value from 0 to 180 degrees over TRAIL_START_TIME (0.3 s) into OnUpdateNumeric,
        // giving one sine pulse of the container's scale. A running tween on the container is
        // stopped first only when the icon is active and the previous count was above 1.
        if (_isActive && prevComboCount > 1)
        {
            iTween.Stop(_continuityCollectNum);
        } 
        iTween.ValueTo(_continuityCollectNum, iTween.Hash(
            "from", 0.0f,
            "to", 180.0f,
            "time", TRAIL_START_TIME,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateNumeric",
            "onupdatetarget", gameObject,
            "absoluteapply", true, "absolutecomplete", true
        ));
    }

    /// <summary>
    /// 数値アニメーションを更新する
    /// </summary>
    /// <param name="value"></param>
    private void OnUpdateNumeric(float value)
    {
        // With the default range 2.2 and tmp scale 1: value 0 gives 1.0, 90 gives 3.2, and 180
        // gives 1.0 again, so the pulse ends at normal size. The z scale stays 1.
        float scale = Mathf.Sin(value * Mathf.Deg2Rad) * m_chainScaleRange + 1.0f;
        scale *= m_chainTmpScale;
        _continuityCollectNum.transform.localScale = new Vector3(scale, scale, 1.0f);
    }

    /// <summary>
    /// Sets the pulse multiplier and peak for later ExpandChainIcon calls without changing the
    /// current scale. Example: scale 0.5 with range 2.2 peaks at (2.2 + 1) × 0.5 = 1.6 and settles
    /// at 0.5.
    /// </summary>
    public void SetChainScale(float scale, float range = 2.2f)
    {
        m_chainScaleRange = range;
        m_chainTmpScale = m_chainBaseScale * scale;
    }

    public void ResetChainScale()
    {
        m_chainScaleRange = 2.2f;
        m_chainTmpScale = 1.0f;
        // Also clears the skill-effect flag, so ShowChainIcon animates its move again.
        _isPlayingSkillEffect = false;
    }

    public void PlayAnswerSkill(bool is_in)
    {
        // Plays IN after activating the logo. OUT plays only when the logo is visible; a coroutine
        // started by name with a 2 s argument then deactivates it.
        GameObject AnswerSkill = transform.FindChild("logo_answerskill").gameObject;
        if (is_in)
        {
            AnswerSkill.SetActive(true);
            AnswerSkill.GetComponent<Animation>().Play("IN");
        }
        else
        {
            if (AnswerSkill.activeInHierarchy)
            {
                AnswerSkill.GetComponent<Animation>().Play("OUT");
                StartCoroutine("OnAnswerSkillEnd", 2.0f);
            }
        }
    }

    private IEnumerator OnAnswerSkillEnd(float time)
    {
        yield return new WaitForSeconds(time);

        GameObject AnswerSkill = transform.FindChild("logo_answerskill").gameObject;
        AnswerSkill.SetActive(false);
    }

    public void ComboCounterGrayOut()
    {
        // Tints the container and every digit that still exists. Digits destroyed earlier are
        // skipped.
        if (continuityCollectNum != null)
        {
            continuityCollectNum.GetComponent<exSprite>().color = COMBO_GRAY;
        }
        if (continuityCollectNumber1 != null)
        {
            continuityCollectNumber1.GetComponent<exSprite>().color = COMBO_GRAY;
        }
        if (continuityCollectNumber10 != null)
        {
            continuityCollectNumber10.GetComponent<exSprite>().color = COMBO_GRAY;
        }
        if (_continuityCollectNumber100 != null)
        {
            _continuityCollectNumber100.GetComponent<exSprite>().color = COMBO_GRAY;
        }
    }

    public void ComboCounterDefaultColor()
    {
        if (continuityCollectNum != null)
        {
            continuityCollectNum.GetComponent<exSprite>().color = Color.white;
        }
        if (continuityCollectNumber1 != null)
        {
            continuityCollectNumber1.GetComponent<exSprite>().color = Color.white;
        }
        if (continuityCollectNumber10 != null)
        {
            continuityCollectNumber10.GetComponent<exSprite>().color = Color.white;
        }
        if (_continuityCollectNumber100 != null)
        {
            _continuityCollectNumber100.GetComponent<exSprite>().color = Color.white;
        }
    }

    private void ShowChainIcon()
    {
        // Activates the container and, unless a skill effect has already placed it, slides it in
        // local space to kEndPos over 0.05 s. From the HideChainIcon spot that is a 100-unit move
        // in y.
        _continuityCollectNum.SetActive(true);
        _isActive = true;

        if (_isPlayingSkillEffect == true)
        {
            return;
        }
        iTween.MoveTo(
            _continuityCollectNum,
            iTween.Hash(
                "position", kEndPos,
                "islocal", true,
                "time", 0.05f
                )
        );
    }

    private void HideChainIcon()
    {
        // 初期位置に戻して、サイズも戻す最後にボディ自体を非アクティブにする
        _continuityCollectNum.transform.localPosition = kEndPos + new Vector3(0.0f, 100.0f, 0.0f);
        // Stopping tweens after setting the position cancels any move or pulse still running. The
        // container is left at full scale at the offset spot, ready for the next ShowChainIcon.
        iTween.Stop(_continuityCollectNum);
        _continuityCollectNum.transform.localScale = Vector3.one;
        _continuityCollectNum.SetActive(false);
        _isActive = false;
    }

    public void SetupChainIconWithoutAnim()
    {
        // Places the container at rest directly and sets the flag that makes ShowChainIcon skip
        // its move; ResetChainScale clears it.
        _continuityCollectNum.transform.localPosition = kEndPos;
        _isPlayingSkillEffect = true;
    }

    private void DelayExecute(float delaySec, Action act)
    {
        // Each action gets its own coroutine on this component. Pending actions are dropped if
        // this GameObject is deactivated or destroyed before their delay ends.
        StartCoroutine(_DelayExecuteCore(delaySec, act));
    }

    private IEnumerator _DelayExecuteCore(float delaySec, Action act)
    {
        yield return new WaitForSeconds(delaySec);
        if (act != null)
        {
            act();
        }
    }

    public Vector3 ChainEffectEmittPosition
    {
        get
        {
            return m_chainEffectEmittPosition;
        }
    }

    //===================================================
    //	内部状態を判定
    //===================================================
    private bool IsShowChainNum()
    {
        // The counter is visible exactly when the shown count is above 0.
        return (currentCombo > 0);
    }

    //フェード中に 固定化される演出に対応したシステムが無い為..

    public void SetActiveAllBattleUI( bool isActive )
    {
        // Showing brings the chain icon back only when the count is above 0; hiding always hides
        // it. The attribute icons then follow the same flag.
        if( isActive )
        {
            if( IsShowChainNum() )
            {
                ShowChainIcon();
            }
        }
        else
        {
            HideChainIcon();
        }

        SetActiveAttributeIconOrExAwakeSupporterIcon(isActive);
    }

    private void SetActiveAttributeIconOrExAwakeSupporterIcon(bool isActive)
    {
        //アタッカー側の情報を参照して、属性アイコンのコントロールを変更する
        if (DeckManager.IsValid() &&
            DeckManager.I.GetExAwakeSupporter() != null)
        {
            return;
        }

        // Same visibility rules as PrepareChainEntitiesPosition, each also requiring isActive.
        // This is reached only without an ex-awake supporter; in that case both icons stay as
        // PrepareChainEntitiesPosition left them.
        bool bIsReaPart = (PlayersStatus.I.GetConfigStatus_ZOKUSEI() == 0);
        QuestData data = GameManager.I.GetCurrentQuestData();
        AttributeIcon.SetActive(isActive && bIsReaPart);
        m_AttributeIcon_DarkLight.SetActive(isActive && bIsReaPart && data != null && data.Is_EnableDispDarkLightIcon);
    }

    public void SetActiveEdgeUI( bool isActive )
    {
        // Toggles the drop manager object and the edge controls, skipping any that is missing. It
        // can therefore run before Start has found the menu button.
        DropManager dropManager = DropManager.GetInstance();
        if( dropManager!=null ){
            dropManager.gameObject.SetActive( isActive );
        }

        if( m_bottomBar != null ){
            m_bottomBar.SetActive( isActive );
        }

        if( m_battleSpeedButtonRoot != null ){
            m_battleSpeedButtonRoot.gameObject.SetActive( isActive );
        }

        if( m_menuButton != null ){
            m_menuButton.gameObject.SetActive( isActive );
        }

        if( m_leftGuide != null ){
            m_leftGuide.SetActive( isActive );
        }

        if( m_rightGuide != null ){
            m_rightGuide.SetActive( isActive );
        }
    }

    /// <summary>
    /// UI 全体の表示切り替えを行います
    /// アニメーションで移動させます
    /// </summary>
    /// <param name="isHide">mode</param>
    /// <param name="time">animation time</param>
    public void HideMoveAllUI(bool isHide, float time, float delay=0.0f)
    {
        // The edge UI switches at once, while the counter and attribute icons slide with the given
        // time and delay. IsFinishedCountinuityCollectNumMove and IsFinishedAttributeIconMove
        // report when the slides are done.
        SetActiveEdgeUI( !isHide );

        HideMoveCountinuityCollectNum(isHide, time, delay);

        HideMoveAttributeIcon(isHide, time, delay);
    }

    /// <summary>
    /// 連鎖数コンテナの隠し方を、アニメーションで移動して隠すかどうか
    /// </summary>
    /// <param name="isHide">true の時 tweenで隠す</param>
    public void HideMoveCountinuityCollectNum(bool isHide, float time, float delay=0.0f)
    {
        // A repeat request for the current state returns early, so the helper is not called again
        // with the same target.
        if (m_isHidingContinuityCollectNum == isHide)
        {
            return;
        }

        // 隠したい場合は 大きい値で更新する
        // 戻したい場合は前の値で更新する
        float endPosX = isHide==true ? COUNTINUITY_COLLECT_NUM_HIDE_LOCAL_POSITION_X : m_hideMoveContinuityCollectNumPrevPosX;
        if (Utils.UIHorizontalMoveCommonProcess(
            _continuityCollectNum, 
            endPosX, 
            time, 
            delay, 
            ref m_hideMoveContinuityCollectNumPrevPosX, 
            true, 
            true))
        {
            // 変更が有った
            m_isHidingContinuityCollectNum = isHide;
        }
    }

    /// <summary>
    /// アニメーション終了じのチェック
    /// </summary>
    public bool IsFinishedCountinuityCollectNumMove()
    {
        return IsFinishedTween(_continuityCollectNum);
    }


    public void HideMoveAttributeIcon(bool isHide, float time, float delay=0.0f)
    {
        // The main and sub icons keep separate flags and stored X values, so each slides on its
        // own even if the other is already in the requested state.
        HideMoveAttributeMainIcon(isHide,time,delay);
        HideMoveAttributeSubIcon(isHide,time,delay);
    }

    //	アイコン：メイン
    private void HideMoveAttributeMainIcon(bool isHide, float time, float delay=0.0f)
    {
        if (m_isHidingAttributeIcon == isHide)
        {
            return;
        }

        // 隠したい場合は 大きい値で更新する
        // 戻したい場合は前の値で更新する
        float endPosX = isHide==true ? ATTRIBUTE_ICON_HIDE_LOCAL_POSITION_X : m_hideMoveAttributeIconPrevPosX;
        if (Utils.UIHorizontalMoveCommonProcess(
            AttributeIcon,
            endPosX, 
            time, 
            delay, 
            ref m_hideMoveAttributeIconPrevPosX, 
            true, 
            true)
            )
        {
            // 変更が有った
            m_isHidingAttributeIcon = isHide;
        }
    }

    //	アイコン：サブ
    private void HideMoveAttributeSubIcon(bool isHide, float time, float delay=0.0f)
    {
        if (m_isHidingAttributeSubIcon == isHide)
        {
            return;
        }

        // 隠したい場合は 大きい値で更新する
        // 戻したい場合は前の値で更新する
        float endPosX = isHide==true ? ATTRIBUTE_ICON_HIDE_LOCAL_POSITION_X : m_hideMoveAttributeSubIconPrevPosX;
        if (Utils.UIHorizontalMoveCommonProcess(
            m_AttributeIcon_DarkLight,
            endPosX, 
            time, 
            delay, 
            ref m_hideMoveAttributeSubIconPrevPosX, 
            true, 
            true)
            )
        {
            // 変更が有った
            m_isHidingAttributeSubIcon = isHide;
        }
    }

    /// <summary>
    /// アニメーション終了じのチェック
    /// </summary>
    public bool IsFinishedAttributeIconMove()
    {
        // Both icons must be finished; a missing or inactive icon counts as finished.
        if (! IsFinishedTween(AttributeIcon))
        {
            return	false;
        }
        
        if (! IsFinishedTween(m_AttributeIcon_DarkLight))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// アニメーションが終わったか？
    /// </summary>
    /// <returns><c>true</c>, if finished tween was ised, <c>false</c> otherwise.</returns>
    /// <param name="obj">Object.</param>
    private static bool IsFinishedTween(GameObject obj)
    {
        // An object counts as still moving while it carries any iTween component. iTween adds one
        // per running tween and removes it when the tween ends, so any tween on the object, not
        // only the slide, makes this return false.
        if (obj == null)
        {
            return true;
        }
        if (obj.activeSelf == false)
        {
            return true;
        }
        if (obj.GetComponent<iTween>() == null)
        {
            return true;
        }

        return false;
    }

}
