/*
 * Drives a special-skill button that shows a collected count in either a quest layout or a battle
 * layout and, when pressed during a quiz, opens a supporter skill dialog. Init must run first: it
 * finds the button, effect and font children, turns on the item-type variant under each layout
 * root, and records the quest root's baseline height. ChangeViewMode picks the visible layout, and
 * ActiveStartingButton swaps between activation and deactivation coroutines, keeping only one of
 * them in m_activeEffe. SetDisplayCount either writes a count at once or tweens to it through
 * iTween callbacks, which all end in FixDisplayCountFont.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 特別スキルの初動ボタン管理用クラス.
/// </summary>
public class CollectTreasureUseSkillButton : ButtonStartingBase
{
    /// <summary>
    /// Added to the recorded quest-root Y by SetQuestObjectPosition when the treasure layout is
    /// requested.
    /// </summary>
    private const float QUEST_ROOTOBJ_MOVEPOS = 160f;

    /// <summary>
    /// クエスト時専用.
    /// </summary>
    GameObject m_questModeRootObject = null;
    /// <summary>
    /// Captured at the end of Init, after any 16:9 shift, so SetQuestObjectPosition(false) returns
    /// the root to that shifted baseline.
    /// </summary>
    float m_questModeRootObjectPosY = 0f;

    /// <summary>
    /// バトル時専用.
    /// </summary>
    GameObject m_battleModeRootObject = null;

    /// <summary>
    /// クエスト表示用カウントフォント.
    /// </summary>
    exSpriteFont m_questCountFont = null;

    /// <summary>
    /// バトル中表示フォント
    /// </summary>
    exSpriteFont m_battleCountFont = null;

    /// <summary>
    /// Last mode passed to ChangeViewMode; NONE matches neither QUEST nor BATTLE, so both layout
    /// roots are hidden.
    /// </summary>
    QuestEventControllerBase.VIEW_MODE m_viewMode = QuestEventControllerBase.VIEW_MODE.NONE;

    /// <summary>
    /// Value currently drawn on the fonts; it is the start point of a count animation and is
    /// redrawn when the view mode changes.
    /// </summary>
    int m_viewCount = 0;


    readonly string BUNDLE_QUEST_COLLECT_NUM_NAME = "QuestCollectNum";
    readonly string BUNDLE_BATTLE_COLLECT_NUM_NAME = "BattleCollectNum";
    readonly string BUNDLE_QUEST_MODE_ROOT = "QuestRoot";
    readonly string BUNDLE_BATTLE_MODE_ROOT = "BattleRoot";
    /// <summary>
    /// Joined with the item type to name the variant child, e.g. itemType 3 gives "ItemType3".
    /// </summary>
    readonly string SELECT_ITEM = "ItemType";

    CollectTreasureUseSkillController m_ctl = null;

    /// <summary>
    /// Handle of the running activate or deactivate coroutine, stopped before the next one starts
    /// so that an older one cannot apply its tint afterwards.
    /// </summary>
    Coroutine m_activeEffe = null;

    /// <summary>
    /// This empty override replaces the base Awake body; all lookups happen in Init instead.
    /// </summary>
    protected override void Awake()
    {
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init( CollectTreasureUseSkillController _ctl, int itemType)
    {
        // Every child lookup is optional; a missing child leaves its field null and the later null
        // checks skip that part.
        GameObject objButton = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_BUTTON_NAME, true );
        if ( objButton != null )
        {
            m_buttonStarting = objButton.GetComponent<EX2D_Button>();
            m_buttonStartingSprite = objButton.GetComponent<exSprite>();
        }

        GameObject objCharge = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_CHARGE_NAME, true );
        if ( objCharge != null )
        {
            m_buttonStartEffect = objCharge;
            // The charge effect starts hidden; _ActiveEffect shows it when the button becomes
            // active.
            OverrideRenderQueue orq = objCharge.AddComponent<OverrideRenderQueue>();  // エフェクトのRenderQueueを書き換える
            orq.RenderQueue = 3001;
            m_buttonStartEffect.SetActive( false );
        }

        GameObject objLoop = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_LOOP_NAME, true );
        if ( objLoop != null )
        {
            m_buttonActiveEffect = objLoop;
            OverrideRenderQueue orq = objLoop.AddComponent<OverrideRenderQueue>();  // エフェクトのRenderQueueを書き換える
            orq.RenderQueue = 3001;
            m_buttonActiveEffect.SetActive( false );
        }

        GameObject objQuestCountFont = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_QUEST_COLLECT_NUM_NAME, true );
        if ( objQuestCountFont != null )
        {
            m_questCountFont = objQuestCountFont.GetComponent<exSpriteFont>();
        }

        GameObject objBattleCountFont = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_BATTLE_COLLECT_NUM_NAME, true );
        if ( objBattleCountFont != null )
        {
            m_battleCountFont = objBattleCountFont.GetComponent<exSpriteFont>();
        }

        m_questModeRootObject = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_QUEST_MODE_ROOT, true );
        m_battleModeRootObject = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_BATTLE_MODE_ROOT, true );

        // ID取得
        if ( m_questModeRootObject != null ) {
            // Only the child matching itemType is switched on; other variants are left as the
            // prefab set them.
            GameObject subroot = GameObjectExtension.FindChildWithAll( m_questModeRootObject, string.Format( "{0}{1}", SELECT_ITEM, itemType ), true );
            if ( subroot != null ) {
                subroot.SetActive( true );
            }
        }

        // ID取得
        if ( m_battleModeRootObject != null ) {
            GameObject subroot = GameObjectExtension.FindChildWithAll( m_battleModeRootObject, string.Format( "{0}{1}", SELECT_ITEM, itemType ), true );
            if ( subroot != null ) {
                subroot.SetActive( true );
            }
        }

        // The 30-unit upward shift happens before the baseline Y is read, so it becomes part of
        // that baseline.
        if ( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9 && m_questModeRootObject != null ) {
            m_questModeRootObject.transform.Translate( Vector3.up * 30f );
        }

        if ( m_questModeRootObject != null ) {
            m_questModeRootObjectPosY = m_questModeRootObject.transform.localPosition.y;
        }

        // NONE hides both roots, and ChangeViewMode also asks for the inactive state, which does
        // nothing if the button is already inactive.
        m_viewMode = QuestEventControllerBase.VIEW_MODE.NONE;
        ChangeViewMode( m_viewMode );

        // Stored last; OnPressedStartingButton treats a null controller as nothing to do.
        m_ctl = _ctl;
    } // Init()


    /// <summary>
    /// ボタン押下時の処理.
    /// </summary>
    protected override void OnPressedStartingButton()
    {
        // 決定ボタン有効化判定
        if ( m_isMove ) {
            // When m_isMove is set, this press only clears the flag and is otherwise ignored.
            m_isMove = false;
            return;
        }

        if ( !m_isActive ) {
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
        // Only the Quiz and GenreSelect states react to a press; every other state falls to
        // default and does nothing.
        switch ( state )
        {
        case QuizManager.State.Quiz:
        case QuizManager.State.GenreSelect:
            // サポータースキルの取得.
            List<Supporter> supporterList = EL_Singleton<DeckManager>.GetInstance().GetSupporterList();

            if ( supporterList == null || supporterList.Count <= 0 ) {
                break;
            }

            if ( this.m_ctl == null || this.m_ctl.ctusData == null ) {
                break;
            }

            // 決定するタッチ音SE再生
            SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
            if ( soundMgr != null ) {
                soundMgr.PlaySE( SoundManager.SE.Decide );
            }

            // 表示回数がある場合は、押下前に配置した属性のスキルを表示.
            if ( this.m_ctl.ctusData.currentParam > 0 ) {
                Supporter supporter = supporterList[ 0 ];

                QuizManager quizMgr = EL_Singleton<QuizManager>.GetInstance();
                if ( !quizMgr.IsAvailableSupporterSkill() ) {
                    quizMgr.OpenSupporterSkillNotAvailableDialog();
                } else {
                    quizMgr.OpenSupporterSkillDialog( supporter );
                }
            }

            break;

        default:
            break;
        }
    } // OnPressedStartingButton()

    /// <summary>
    /// Shows the root that matches the mode, requests the inactive button state, and redraws the
    /// stored count on both fonts.
    /// </summary>
    public void ChangeViewMode( QuestEventControllerBase.VIEW_MODE mode )
    {

        if ( this.m_questModeRootObject != null ) {
            this.m_questModeRootObject.SetActive( mode == QuestEventControllerBase.VIEW_MODE.QUEST );
        }

        if ( this.m_battleModeRootObject != null ) {
            this.m_battleModeRootObject.SetActive( mode == QuestEventControllerBase.VIEW_MODE.BATTLE );
        }

        // Because ActiveStartingButton returns early when the state is unchanged, this starts
        // deactivation only if the button was active.
        ActiveStartingButton( false );

        FixDisplayCountFont( this.m_viewCount );
        this.m_viewMode = mode;
    }

    /// <summary>
    /// Button活性.
    /// </summary>
    public void SetupEnableButton( bool isActive )
    {
        ActiveStartingButton( isActive );
    }

    IEnumerator _SetupEnableButton( bool isActive )
    {
        // If the state already matches, nothing happens; otherwise it waits 0.5 s and then applies
        // the state.
        if ( m_isActive == isActive ) {
            yield break;
        }

        float delay = 0.5f;
        yield return new WaitForSeconds( delay );    // カードを配置しどんな形になるのか見せる

        ActiveStartingButton( isActive );
    }

    #region 押下エフェクト
    /// <summary>
    /// Shows the charge effect at once, then after waitTime plays the sound, shows the loop effect
    /// and applies the active tint.
    /// </summary>
    protected override IEnumerator _ActiveEffect( float waitTime )
    {
        if ( m_buttonStartEffect != null && !m_buttonStartEffect.activeInHierarchy ) {
            m_buttonStartEffect.SetActive( true );
        }

        yield return new WaitForSeconds( waitTime );

        // SE再生.
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        if ( soundManager != null ) {
            soundManager.PlaySE( SoundManager.SE.Evolution, 6 );
        }

        if ( m_buttonActiveEffect != null && !m_buttonActiveEffect.activeInHierarchy ) {
            m_buttonActiveEffect.SetActive( true );
        }

        // エフェクトが終了したら、ボタンを活性化する.
        if ( m_buttonStartingSprite != null && m_buttonStartingSprite.renderer != null ) {
            // Tints the button through the material's "_MulColor" property.
            m_buttonStartingSprite.renderer.material.SetColor( "_MulColor", COLOR_BUTTON_ACTIVE );
        }

        yield break;
    } // _ActiveEffect()

    /// <summary>
    /// Waits, applies the inactive tint, then stops the flash and the effects.
    /// </summary>
    protected IEnumerator _DeactiveEffect( float waitTime )
    {
        yield return new WaitForSeconds( waitTime );

        // エフェクトが終了したら、ボタンを不活性化する.
        if ( m_buttonStartingSprite != null && m_buttonStartingSprite.renderer != null ) {
            m_buttonStartingSprite.renderer.material.SetColor( "_MulColor", COLOR_BUTTON_DEACTIVE );
        }

        StopFlash();
        StopEffect();

        yield break;
    }

    #endregion

    /// <summary>
    /// ボタンの活性状態を設定.
    /// </summary>
    /// <param name="isActive">活性状態.</param>
    public override void ActiveStartingButton( bool isActive )
    {
        // The early return keeps repeated calls with the same state from restarting the effect
        // coroutines.
        if ( this.m_isActive == isActive ) {
            return;
        }

        this.m_isActive = isActive;

        if ( isActive )
        {
            if ( m_activeEffe != null ) {
                StopCoroutine( m_activeEffe );
            }
            // Both coroutines wait 0.6 s before changing the tint.
            m_activeEffe = StartCoroutine( _ActiveEffect( 0.6f ) );
        }
        else
        {
            if ( m_activeEffe != null ) {
                StopCoroutine( m_activeEffe );
            }
            m_activeEffe = StartCoroutine( _DeactiveEffect( 0.6f ) );
        }
    } // ActiveStartingButton()

    /// <summary>
    /// カウント表示数をセット.
    /// </summary>
    /// <param name="count">カウント表示数.</param>
    public void SetDisplayCount( int count )
    {
        int dispCount = count;
        dispCount = ( count < 0 ) ? 0 : dispCount;
        dispCount = ( dispCount > 99 ) ? 99 : dispCount;

        // Compares against the raw count: a change of more than 1 (e.g. 3 to 7) tweens over 0.5 s,
        // while 3 to 4, or no change, is written at once.
        if ( Mathf.Abs( m_viewCount - count ) > 1 ) {
            CountAnimation( m_viewCount, count );
        }
        else {
            FixDisplayCountFont( count );
        }
    }

    public void FixDisplayCountFont( int count )
    {
        // Both fonts receive the same text; only the one under the visible root can be seen.
        m_viewCount = count;

        if ( m_questCountFont != null ) {
            m_questCountFont.text = count.ToString();
            m_questCountFont.Commit();
        }

        if ( m_battleCountFont != null ) {
            m_battleCountFont.text = count.ToString();
            m_battleCountFont.Commit();
        }
    }


    void CountAnimation( int _from, int _to )
    {
        // iTween interpolates from _from to _to, calls OnUpdateCountAnim on this object on each
        // update and OnCompleteAnim at the end; easeInQuint makes the count change slowly at first
        // and quickly near the end.
        iTween.ValueTo( this.gameObject, iTween.Hash(
            "from", _from,
            "to", _to,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInQuint,
            "onupdate", "OnUpdateCountAnim",
            "onupdatetarget", this.gameObject,
            "oncomplete", "OnCompleteAnim",
            "oncompletetarget", this.gameObject,
            "absoluteapply", true,
            "absolutecomplete", true
        ) );
    }

    void OnUpdateCountAnim( int param )
    {
        m_viewCount = param;
        FixDisplayCountFont( param );
    }

    void OnCompleteAnim()
    {
        // Redraws the last value reached so the fonts match m_viewCount once the tween finishes.
        FixDisplayCountFont( m_viewCount );
    }

    /// <summary>
    /// トレジャーの場合はUIの位置が変わるのでクエスト表示の位置をずらす
    /// </summary>
    public void SetQuestObjectPosition( bool isTreasure )
    {
        // With a baseline Y of -200 and isTreasure true, the root moves to -40; false puts it back
        // at -200. X and Z are kept.
        if ( this.m_questModeRootObject != null ) {
            float localY = this.m_questModeRootObjectPosY;
            if ( isTreasure ) {
                localY = this.m_questModeRootObjectPosY + QUEST_ROOTOBJ_MOVEPOS;
            }

            Vector3 pos = this.m_questModeRootObject.transform.localPosition;
            this.m_questModeRootObject.transform.localPosition = new Vector3( pos.x, localY, pos.z );
        }
    }
}
