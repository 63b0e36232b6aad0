/*
 * Drives a battle start button: Awake finds named children (button, sprite, charge and loop
 * effects, gauge, turn text, icon group), then forces the button inactive and shows turn 0.
 * Turning the button active runs a timed coroutine that shows the charge effect, plays a sound,
 * schedules the gauge flash, shows the glow effect and finally restores full sprite color; turning
 * it inactive greys the sprite and stops effects and flashing. The gauge fill is a material float
 * "_PositionX" that iTween animates by calling UpdateGaugeMaskPositionX by name. A press opens a
 * supporter skill dialog only in the Quiz or GenreSelect state, unless a swipe reported through
 * OnMove swallows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonStartingBase : MonoBehaviour {
    /// <summary>
    /// Gauge step per count above one; with BASE_GAUGE_WIDTH, CalcGaugeMaskPositionX(3) gives 0.04
    /// * 2 + 0.074 = 0.154.
    /// </summary>
    protected const float RATE_GAUGE_WIDTH = 0.04f;
    protected const float BASE_GAUGE_WIDTH = 0.074f;

    protected readonly static Color COLOR_BUTTON_ACTIVE = new Color( 1.0f, 1.0f, 1.0f );
    protected readonly static Color COLOR_BUTTON_DEACTIVE = new Color( 0.5f, 0.5f, 0.5f );

    protected readonly static string BUNDLE_BUTTON_NAME = "Button";
    protected readonly static string BUNDLE_BUTTON_IMG_NAME = "ButtonImage";
    protected readonly static string BUNDLE_CHARGE_NAME = "Charge";
    protected readonly static string BUNDLE_LOOP_NAME = "Loop";
    protected readonly static string BUNDLE_GAUGE_NAME = "Gauge";
    protected readonly static string BUNDLE_TURN_NUM_NAME = "TurnNum";
    protected readonly static string BUNDLE_ICON_NAME = "Icon";
    protected const string RESOURCE_BATTLE_RESOURCE_PREFIX = "spt_";
    protected const string RESOURCE_UIP_RESOURCE_PREFIX = "uip_";

    /// <summary>
    /// ターン表示テキスト.
    /// </summary>
    public exSpriteFont TurnFont
    {
        get { return m_turnFont; }
    }

    /// <summary>
    /// EX2D_Button.
    /// </summary>
    protected EX2D_Button m_buttonStarting = null;

    /// <summary>
    /// ボタン押下エフェクト.
    /// </summary>
    protected GameObject m_buttonStartEffect = null;

    /// <summary>
    /// Glow エフェクト.
    /// </summary>
    protected GameObject m_buttonActiveEffect = null;

    /// <summary>
    /// ボタンスプライト.
    /// </summary>
    protected exSprite m_buttonStartingSprite = null;

    /// <summary>
    /// ゲージスプライト.
    /// </summary>
    protected Renderer m_gaugeRenderer = null;

    /// <summary>
    /// ターン表示テキスト.
    /// </summary>
    protected exSpriteFont m_turnFont = null;

    protected Vector3 m_defaultButtonStartingScale = Vector3.one;   // m_buttonStartingの初期scale情報

    protected List<Supporter> m_supporterList = new List<Supporter>();  // 表示スキルリスト
    protected bool m_isActive = true;                                   // 活性フラグ（true: 有効）
    /// <summary>
    /// Set by OnMove and cleared by the next press, so exactly one press after a swipe is ignored.
    /// </summary>
    protected bool m_isMove = false;                                    // フリック移動フラグ(true:スワイプ移動した場合, false:ボタンを押下した場合）
    /// <summary>
    /// Handle of the running flash coroutine; StartFlash uses it to refuse a second flash, and
    /// StopFlash uses it to stop the flash.
    /// </summary>
    protected Coroutine m_activeFlash = null;                           // ボタン明滅実行用.


    /// <summary>
    /// m_isActive starts true, so ActiveStartingButton(false) gets past its equality guard here and
    /// really greys the sprite; that path reads the sprite and both effects without null checks, so
    /// those children must exist.
    /// </summary>
    protected virtual void Awake()
    {
        Initialized();
        ActiveStartingButton( false );
        CalcGaugeMaskPositionX( 0 );
        SetDisplayTurn( 0 );
    }

    protected virtual void Initialized()
    {
        // Scale情報を記録しておく.
        GameObject objButton = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_BUTTON_NAME, true );
        if ( objButton != null )
        {
            m_buttonStarting = objButton.GetComponent<EX2D_Button>();
            m_defaultButtonStartingScale = m_buttonStarting.transform.localScale;

            // The sprite may sit on the button object itself or on its "ButtonImage" child; the
            // child is only checked when the button has none.
            m_buttonStartingSprite = objButton.GetComponent<exSprite>();
            if ( m_buttonStartingSprite == null )
            {
                Transform imgTransform = objButton.transform.FindChild( BUNDLE_BUTTON_IMG_NAME );
                if ( imgTransform != null )
                {
                    m_buttonStartingSprite = imgTransform.GetComponent<exSprite>();
                }
            }
        }

        GameObject objCharge = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_CHARGE_NAME, true );
        if ( objCharge != null )
        {
            m_buttonStartEffect = objCharge;
            OverrideRenderQueue orq = objCharge.AddComponent<OverrideRenderQueue>(); // エフェクトのRenderQueueを書き換える
            orq.RenderQueue = 3001;
            // Effects start hidden; _ActiveEffect shows them during activation and StopEffect
            // hides them again.
            m_buttonStartEffect.SetActive( false );
        }

        GameObject objLoop = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_LOOP_NAME, true );
        if ( objLoop != null )
        {
            m_buttonActiveEffect = objLoop;
            OverrideRenderQueue orq = objLoop.AddComponent<OverrideRenderQueue>(); // エフェクトのRenderQueueを書き換える
            orq.RenderQueue = 3001;
            m_buttonActiveEffect.SetActive( false );
        }

        GameObject objGauge = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_GAUGE_NAME, true );
        if ( objGauge != null )
        {
            m_gaugeRenderer = objGauge.GetComponent<MeshRenderer>();
        }

        GameObject objTurnFont = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_TURN_NUM_NAME, true );
        if ( objTurnFont != null )
        {
            m_turnFont = objTurnFont.GetComponent<exSpriteFont>();
        }

        // Eve固有のアイコン切り替え処理
        SelectActiveEveIcon();
    } // Initialized()


    /// <summary>
    /// Eve固有のアイコン切り替え処理
    /// </summary>
    protected virtual void SelectActiveEveIcon()
    {
        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        if ( gameMgr == null ) {
            return;
        }
        QuestStepData qsd = gameMgr.GetCurrentQuestStepData();
        if ( qsd == null ) {
            return;
        }
        // Compared as a string against child object names, so the icon children must be named by
        // the number, e.g. "2".
        int eventType = qsd.eventInfo.currentUiType;

        GameObject objIcon = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_ICON_NAME, true );
        if ( objIcon == null ) {
            return;
        }

        // アイコンの切り替え
        Transform[] children = objIcon.GetComponentsInChildren<Transform>( true );
        foreach ( Transform iconObj in children )
        {
            // Skips the icon root (and any descendant sharing its name) so the root is never
            // hidden; every other object is active only if its name equals eventType.
            if ( iconObj.name == objIcon.name ) {
                continue;
            }
            bool isActive = ( iconObj.gameObject.name == eventType.ToString() );
            iconObj.gameObject.SetActive( isActive );
        }
    }

    /// <summary>
    /// Clears the flash handle and resets the gauge color, so a later StartFlash is not blocked by
    /// a stale handle.
    /// </summary>
    protected void OnDisable()
    {
        StopFlash();
    }

    /// <summary>
    /// スワイプ移動フラグセット.
    /// </summary>
    protected void OnMove()
    {
        m_isMove = true;
    }

    protected virtual void OnPressedStartingButton()
    {
        // 決定ボタン有効化判定
        if ( m_isMove )
        {
            m_isMove = false;
            return;
        }

        if ( EL_Singleton<QuizManager>.GetInstance() == null ) {
            return;
        }
        if ( EL_Singleton<DeckManager>.GetInstance() == null ) {
            return;
        }

        // 戦闘中かつクイズ開始前は、押下前にセットされた属性のスキルを表示.
        QuizManager.State state = EL_Singleton<QuizManager>.GetInstance().GetState();
        switch ( state )
        {
        case QuizManager.State.Quiz:
        case QuizManager.State.GenreSelect:
            // The supporter list is fetched from DeckManager only while the cached list is null or
            // empty; once filled it is reused on later presses.
            if ( m_supporterList == null || m_supporterList.Count <= 0 ) {
                // サポータースキルの取得.
                m_supporterList = EL_Singleton<DeckManager>.GetInstance().GetSupporterList();
            }

            // サポータースキルが未設定な場合は、何もしない
            if ( m_supporterList == null || m_supporterList.Count <= 0 ) {
                break;
            }

            // 決定するタッチ音SE再生
            SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
            if ( soundMgr != null ) {
                soundMgr.PlaySE( SoundManager.SE.Decide );
            }

            OpenSupporterDialog();
            break;

        default:
            break;
        }
    } // OnPressedStartingButton()


    /// <summary>
    /// Callers must ensure m_supporterList is non-empty; only its first entry is used.
    /// </summary>
    protected virtual void OpenSupporterDialog()
    {
        // 配置した属性のスキルを表示.
        Supporter supporter = m_supporterList[ 0 ];

        QuizManager quizMgr = EL_Singleton<QuizManager>.GetInstance();
        if ( !quizMgr.IsAvailableSupporterSkill() ) {
            quizMgr.OpenSupporterSkillNotAvailableDialog();
            return;
        }

        // With the special skill active the skill dialog opens directly; otherwise
        // CallSupporterSkillDialog is used for the same supporter.
        if ( supporter.IsSpSkillActive() ) {
            quizMgr.OpenSupporterSkillDialog( supporter );
        }
        else
        {
            quizMgr.CallSupporterSkillDialog( supporter );
        }
    }

    /// <summary>
    /// ボタンの活性状態を設定.
    /// </summary>
    /// <param name="isActive">活性状態.</param>
    public virtual void ActiveStartingButton( bool isActive )
    {
        // Repeated calls with the same value do nothing, so the activation sequence is not
        // restarted each time.
        if ( this.m_isActive == isActive ) {
            return;
        }

        this.m_isActive = isActive;
        if ( isActive )
        {
            // The sequence waits 0.5 + 0.25 + 0.6 + 0.4 = 1.75 seconds before the sprite returns
            // to full color.
            StartCoroutine( _ActiveEffect( 0.5f ) );
        }
        else
        {
            m_buttonStartingSprite.renderer.material.SetColor( "_MulColor", COLOR_BUTTON_DEACTIVE );
            StopEffect();
            StopFlash();
        }
    } // ActiveStartingButton()


    /// <summary>
    /// エフェクトを停止する.
    /// </summary>
    protected virtual void StopEffect()
    {
        m_buttonStartEffect.SetActive( false );
        m_buttonActiveEffect.SetActive( false );
    }

    /// <summary>
    /// ゲージの表示値をセットする.
    /// </summary>
    /// <param name="x">ゲージの表示値.</param>
    public void SetGaugeMaskPositionX( int x )
    {
        // Tweens from the material's current value rather than a stored one, so a new call
        // mid-tween restarts from wherever the gauge is now.
        float start = GetGaugeMaskPositionX();
        float end = CalcGaugeMaskPositionX( x );
        // Over 0.5 seconds iTween sends each interpolated float to UpdateGaugeMaskPositionX by
        // method name; renaming that method silently stops the gauge moving.
        iTween.ValueTo( this.gameObject, iTween.Hash(
            "from", start,
            "to", end,
            "time", 0.5f,
            "onupdate", "UpdateGaugeMaskPositionX"
        ) );
    } // SetGaugeMaskPositionX()

    /// <summary>
    /// ゲージのマスク位置を取得する.
    /// </summary>
    /// <returns>マスク位置.</returns>
    protected float GetGaugeMaskPositionX()
    {
        return m_gaugeRenderer.material.GetFloat( "_PositionX" );
    }

    /// <summary>
    /// ゲージの表示情報を更新する.
    /// </summary>
    /// <param name="rate">表示用の比率.</param>
    protected void UpdateGaugeMaskPositionX( float rate )
    {
        m_gaugeRenderer.material.SetFloat( "_PositionX", rate );
    }

    /// <summary>
    /// ターン表示数を変更する.
    /// </summary>
    /// <param name="turn">ターン表示数.</param>
    public void SetDisplayTurn( int turn )
    {
        if ( m_turnFont == null ) {
            return;
        }

        int dispTurn = turn;
        // Clamps to 0..99 before display: -3 shows "0" and 150 shows "99".
        dispTurn = ( turn < 0 ) ? 0 : dispTurn;
        dispTurn = ( dispTurn > 99 ) ? 99 : dispTurn;
        m_turnFont.text = dispTurn.ToString();
    } // SetDisplayTurn()

    /// <summary>
    /// 決定ボタンの有効・無効化を設定.
    /// </summary>
    /// <param name="isEnabled">有効化TRUE.</param>
    public void SetButtonEnabled( bool isEnabled )
    {
        if ( m_buttonStarting != null )
        {
            m_buttonStarting.ButtonEnable = isEnabled;
        }
    }

    /// <summary>
    /// ゲージ位置の値を算出する.
    /// @memo 本来は x - 1 で良いのですが、ITweenが 0 に寄せた挙動になるのと、
    /// 0→1の遷移で0がないと挙動がおかしくなるので、無理矢理調整しています.
    /// </summary>
    /// <param name="x">dispTurn.</param>
    protected float CalcGaugeMaskPositionX( int x )
    {
        // Zero and negatives give an empty gauge; from 1 the value jumps to BASE_GAUGE_WIDTH
        // (0.074) and then rises 0.04 per step, e.g. 2 gives 0.114.
        if ( x <= 0 ) {
            return 0.0f;
        }
        return ( RATE_GAUGE_WIDTH * ( x - 1 ) + BASE_GAUGE_WIDTH );
    } // CalcGaugeMaskPositionX()


    #region Flash.
    /// <summary>
    /// 指定した時間後ボタンの明滅を開始する.
    /// </summary>
    /// <param name="waitTime">開始までの時間.</param>
    protected void StartFlash( float waitTime )
    {
        if ( m_activeFlash != null ) {
            return;
        }
        m_activeFlash = StartCoroutine( _ActiveFlash( waitTime ) );
    }

    /// <summary>
    /// ボタンの明滅を停止する.
    /// </summary>
    protected void StopFlash()
    {
        if ( m_activeFlash != null ) {
            StopCoroutine( m_activeFlash );
            m_activeFlash = null;
        }

        // Returns the gauge tint to black, the low end of the flash range, so no half-lit color is
        // left behind.
        if ( m_gaugeRenderer != null && m_gaugeRenderer.material != null ) {
            m_gaugeRenderer.material.SetColor( "_Color", Color.black );
        }
    }


    protected IEnumerator _ActiveFlash( float waitTime )
    {
        yield return new WaitForSeconds( waitTime );

        while ( true )
        {
            // 3s - 4s³ equals sin(3·Time.time), so t swings over [0, 1] with a period of about
            // 2.09 seconds; at Time.time = 0, t = 0.5.
            float sinTime = Mathf.Sin( Time.time );
            float t = 3.0f * sinTime - 4.0f * sinTime * sinTime * sinTime;
            t = t * 0.5f + 0.5f;

            // The gauge tint moves between black and gray; the loop never ends on its own and is
            // only stopped through StopFlash.
            m_gaugeRenderer.material.SetColor( "_Color", Color.Lerp( Color.black, Color.gray, t ) );

            yield return null;
        }
    }
    #endregion // 明滅処理


    #region 押下エフェクト
    protected virtual IEnumerator _ActiveEffect( float waitTime )
    {
        yield return new WaitForSeconds( waitTime );

        // Shows the charge effect only if it is not already visible in the hierarchy.
        if ( !m_buttonStartEffect.activeInHierarchy ) {
            m_buttonStartEffect.SetActive( true );
        }

        yield return new WaitForSeconds( 0.25f );

        // SE再生.
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        if ( soundManager != null ) {
            soundManager.PlaySE( SoundManager.SE.SpecialSkill );
        }
        // 明滅開始.
        StartFlash( 1.0f );

        yield return new WaitForSeconds( 0.6f );

        // The glow effect follows 0.6 seconds after the sound and stays visible until StopEffect
        // hides it.
        if ( !m_buttonActiveEffect.activeInHierarchy ) {
            m_buttonActiveEffect.SetActive( true );
        }

        yield return new WaitForSeconds( 0.4f );

        // エフェクトが終了したら、ボタンを活性化する.
        m_buttonStartingSprite.renderer.material.SetColor( "_MulColor", COLOR_BUTTON_ACTIVE );

        yield break;
    } // _ActiveEffect()

    #endregion
}
