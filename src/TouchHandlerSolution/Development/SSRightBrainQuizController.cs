/*
 * Drives a timed multiple-choice quiz panel as a per-frame state machine: Init resets the UI and
 * arms STATE_INIT, then Update shows the panel, builds four answer buttons and starts a countdown.
 * OnAnswer turns a button press into PlayCollect or PlayIncorrect. Each of these reshuffles the
 * options through ButtonReset, and its animation callback moves the machine back to answering. The
 * countdown uses unscaled time and shares m_time and m_timeSpawn across states. When m_time
 * reaches zero, or ForceFinish is called, the panel plays "Out" and the registered FINISH callback
 * runs. SetQuizData must supply a non-empty list before the first Update, because button creation
 * reads the current quiz without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///
/// 右脳クイズのUI制御.
///
public class SSRightBrainQuizController : MonoBehaviour
{
    /// <summary>
    /// Tint for the main time bar while the countdown is stopped; SetTimeBarColor switches between
    /// this and white.
    /// </summary>
    private readonly Color COLOR_GREY = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

    ///
    /// アクションタイプ.
    ///
    public enum ActionType {
        /// <summary>
        /// Raised from PlayCollect, either at once or after m_correctDelayTime through a coroutine.
        /// </summary>
        CORRECT = 0,     ///< 正解した.
        /// <summary>
        /// Raised from PlayIncorrect after the penalty has already been taken from m_time.
        /// </summary>
        INCORRECT = 1,   ///< 不正解だった.
        /// <summary>
        /// Raised once the "Out" animation length has elapsed in STATE_OUT.
        /// </summary>
        FINISH = 2,      ///< クイズ終了時.
        /// <summary>
        /// Raised when STATE_PRE ends and the countdown starts.
        /// </summary>
        START = 3,       ///< クイズ開始時. 
        /// <summary>
        /// Not a real action; it only counts the entries above it.
        /// </summary>
        MAX = 4,
    }

    ///
    /// アクション情報.
    ///
    private struct ActionInfo {
        /// <summary>
        /// Key matched by GetAction.
        /// </summary>
        public ActionType type;
        /// <summary>
        /// Callback run with no arguments; it may be null, and callers check for that before
        /// invoking it.
        /// </summary>
        public Action action; 
    }

    /// <summary>
    /// Registrations in the order they were added; entries are never removed, and a type may appear
    /// more than once.
    /// </summary>
    private List<ActionInfo> m_actionList = new List<ActionInfo>();

    ///
    /// コールバックをセットする.
    ///
    public void SetAction( ActionType type, System.Action action )
    {
        // Appends rather than replaces, so a second SetAction for the same type is stored but
        // never reached, because GetAction stops at the first match.
        ActionInfo info = new ActionInfo();
        info.type = type;
        info.action = action;
        m_actionList.Add( info );
    }

    ///
    /// 設定されているコールバックを取得する.
    ///
    private System.Action GetAction( ActionType type )
    {
        // Linear search that returns the earliest registration for the type, or null when none
        // exists; callers treat null as "nothing to call".
        System.Action ret = null;
        for( int i = 0; i < m_actionList.Count; ++ i )
        {
            ActionInfo info = m_actionList[i];
            if( info.type == type ) { 
                ret = m_actionList[i].action;
                break;
            }
        }
        return ret;
    }

    // Quiz UI
    [SerializeField] private GameObject m_panel;
    /// <summary>
    /// Question text; Reset clears it and SetupNowQuizUI fills it from the current QuizData.
    /// </summary>
    [SerializeField] private SysFontText m_questionText;
    [SerializeField] private GameObject m_window;
    [SerializeField] private SysFontText m_genreText;
    /// <summary>
    /// The three bar objects below are each scaled on x by SetTimeBar*Scale to show the remaining
    /// time.
    /// </summary>
    [SerializeField] private GameObject m_timeBar;
    [SerializeField] private GameObject m_timeBarBase;
    [SerializeField] private exSprite m_timeBarExSprite;
    [SerializeField] private exSprite m_timeBarBaseExSprite;
    /// <summary>
    /// Third bar layer, scaled together with the main bar; UpdateCaveatColor changes only its
    /// alpha.
    /// </summary>
    [SerializeField] private GameObject m_timeBarCaveat;
    [SerializeField] private exSprite m_timeBarCaveatExSprite;
    /// <summary>
    /// Shows the remaining seconds, floored to two decimals by UpdateTimeText.
    /// </summary>
    [SerializeField] private SysFontText m_timeDidit;
    [SerializeField] private exSprite m_leftBGSprite;
    [SerializeField] private exSprite m_rightBGSprite;
    [SerializeField] private Transform m_magicIconRoot;
    [SerializeField] private GameObject m_separatorObj;
    [SerializeField] private Transform m_separatorRoot;
    /// <summary>
    /// Anchor for the time-down effect spawned on a wrong answer.
    /// </summary>
    [SerializeField] private Transform m_effectTarget;

    // Quiz
    private State m_state;
    /// <summary>
    /// Shared with the caller: SetQuizData rewrites each entry's text in place.
    /// </summary>
    private List<QuizData> m_quizDataList;
    
    /// <summary>
    /// Authoritative remaining time, clamped at 0; the state machine checks m_time &gt; 0 to decide
    /// between continuing and timing out.
    /// </summary>
    private float m_time;           // クイズのタイム
    /// <summary>
    /// Shown time, normally equal to m_time; DecreaseTime lowers it on its own to animate a
    /// penalty.
    /// </summary>
    private float m_displayTime;    // 表示上のタイム
    /// <summary>
    /// Divisor for every bar rate; STATE_PRE replaces a value of 0 or less with
    /// DEFAULT_QUIZ_LIMIT_TIME, so the division does not happen by zero once the quiz runs.
    /// </summary>
    private float m_timeMax;        // クイズの制限時間
    private float m_penaltyTime;    // 不正解時のペナルティー
    /// <summary>
    /// Countdown shared by several states. STATE_PRE, STATE_ANSWER_TIME_UP and STATE_OUT reduce it
    /// by scaled Time.deltaTime, while the answer-animation waits use unscaled time.
    /// </summary>
    private float m_timeSpawn;      // ステート現在経過時間

    /// <summary>
    /// Index into m_quizDataList read by GetNowQuizData; SetQuizData sets it to 0.
    /// </summary>
    private int m_nowQuizIndex;     // 現在解いているクイズのインデックス

    /// <summary>
    /// Default correct/incorrect effect loaded from Resources in Init; if it fails to load,
    /// CreateCorrectEffect shows no effect at all.
    /// </summary>
    private UnityEngine.Object m_defaultCorrectEffectCacheObject;
    /// <summary>
    /// Optional "Correct" child found under the effect root passed to Init; when set, it is cloned
    /// instead of the default effect.
    /// </summary>
    private GameObject m_assetCorrectEffectCacheObject;
    private GameObject m_assetIncorrectEffectCacheObject;
    private const float INVOKE_STATE_TIME= 0.5f;
    private const float CORRECT_TIME = 0.0f;        // 正解時のディレイ
    private const float INCORRECT_TIME = 0.0f;      // 不正解時のディレイ
    /// <summary>
    /// The delays are divided by REMAIN_QUIZ_TIMESCALE when time remains; with all of them at 0.0,
    /// the wait lasts a single frame whichever divisor applies.
    /// </summary>
    private const float CORRECT_REMAINQUIZ_TIME = 0.0f; // 残りクイズがあるときの正解時のディレイ
    private const float INCORRECT_REMAINQUIZ_TIME = 0.0f;   // 残りクイズがあるときの不正解時のディレイ
    /// <summary>
    /// Pause after a timeout before the panel plays "Out".
    /// </summary>
    private const float RESULT_SHOW_TIME = 1.0f;    // 結果表示
    private const int INVALID_ID = -1;
    private const float INVOKE_SCALE_TIME = 0.5f;

    private const float DEFAULT_QUIZ_LIMIT_TIME = 20f;

    /// <summary>
    /// Divisor applied to the answer delays while m_time &gt; 0, for example 0.0 / 2.0 = 0.0
    /// seconds.
    /// </summary>
    private const float REMAIN_QUIZ_TIMESCALE = 2.0f;

    private readonly string PATH_PREFAB_APPLY_EFFECT = "Prefabs/Battle/Effect/EF_SSQuiz_TimeDown"; // 時間減らすエフェクトのパス
    private readonly string SS_RIGHT_BRAIN_CORRECT_EFFECT = "Correct";
    private readonly string SS_RIGHT_BRAIN_INCORRECT_EFFECT = "InCorrect";
    /// <summary>
    /// When above 0, the CORRECT callback waits this many seconds (WaitForSeconds, so scaled time)
    /// instead of running at once.
    /// </summary>
    private float m_correctDelayTime;
    /// <summary>
    /// Four option descriptors that Shuffle rebuilds; PlayButtonAnimation pairs entry i with
    /// m_buttons[i], so both lists must hold BUTTON_NUM items.
    /// </summary>
    private List<Quiz.RightBrain.SetupDataBase> m_setupDataList = new List<Quiz.RightBrain.SetupDataBase>();
    /// <summary>
    /// Null until CreateButton runs; SetButtonEnable ignores calls while it is null or shorter than
    /// BUTTON_NUM.
    /// </summary>
    private List<Quiz.RightBrainAnswerButton> m_buttons = null;

    /// <summary>
    /// World width that each time-bar layer spans at rate 1, whatever its sprite width.
    /// </summary>
    private const float TIME_BAR_LENGTH = 300f; // タイムバーの長さ.

    /// <summary>
    /// Fixed option count; Shuffle reads answer[0..3] and GetRandomValue reserves room for exactly
    /// four values.
    /// </summary>
    private const int BUTTON_NUM = 4;
    private const float ANIM_ENTRY_TIME = 0.25f;
    private const float ANIM_ENTRY_DELAY = 0.0f;
    private const float ANIM_SHUFFLE_OUT_TIME = 0.025f;
    private const float ANIM_SHUFFLE_OUT_DELEY = 0.05f;
    private const float ANIM_SHUFFLE_IN_TIME = 0.025f;
    private const float ANIM_SHUFFLE_IN_DELEY = 0.0f;
    /// <summary>
    /// Lays out the buttons once in CreateButton and is then disabled.
    /// </summary>
    [SerializeField] private UIGrid m_grid;

    /// <summary>
    /// Update has no case for STATE_MOVING or STATE_FINISH, so it does nothing in those states.
    /// </summary>
    private enum State {
        STATE_INIT,                 ///< 初期化
        STATE_INVOKE,               ///< 登場
        STATE_QUIZ,                 ///< クイズ回答中
        STATE_PRE,                  ///< 問題演出中
        STATE_OUT,                  ///< 退場
        STATE_FINISH,               ///< 終了
        STATE_MOVING,               ///< 回答済み移動中
        STATE_COLLECT_ANIMWAIT,     ///< 正解時のアニメ
        STATE_INCOLLECT_ANIMWAIT,   ///< 不正解時のアニメ
        STATE_ANSWER_TIME_UP,       ///< 回答時間切れ、回答済み移動終わったら退場
        STATE_BUTTON_RESETWAIT,     ///< ボタンのリセット待ち
        STATE_NEXTQUIZ,             ///< 次のステートへ.(ボタンリセット後)
        /// <summary>
        /// Update has an empty case here, which holds the machine until some other code changes
        /// m_state.
        /// </summary>
        STATE_COUNTSTOP,            ///< クイズのカウントダウンを止める
    }

    /// <summary>
    /// Returns the remaining time, clamped to 0 or more.
    /// </summary>
    public float GetTime()
    {
        return m_time;
    }

    /// <summary>
    /// Sets how long PlayCollect delays the CORRECT callback; 0 or less means it runs immediately.
    /// </summary>
    public void SetOnCorrectDelay(float time) {
        m_correctDelayTime = time;
    }

    ///
    /// クイズ初期化.
    /// @param[in] limitTime クイズの表示時間
    /// @param[in] correctEffectRoot エフェクトルートを指定する場合に使用.
    ///
    public void Init( float limitTime, float penaltyTime, GameObject correctEffectRoot = null  )
    {
        // Entry point before each run. It adjusts the wide layout, hides the panel, stops the
        // timer display, takes the limit and penalty, caches the optional effects and arms
        // STATE_INIT so the next Update starts the appearance sequence.
        if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE)
        {
            AdjustWideTabletResolution();
        }

        m_panel.SetActive( false );
        m_window.SetActive( false );

        // At this point m_buttons is normally still null, so only the time bar turns grey.
        SetStopTime( true );
        Reset();
        // May be 0 or negative; STATE_PRE falls back to 20 seconds in that case.
        m_timeMax = limitTime;
        m_penaltyTime = penaltyTime;

        if( correctEffectRoot != null )
        {
            // Looks only at direct children named "Correct" and "InCorrect"; a missing child
            // leaves that cache field unchanged.
            var twoChildTransform = correctEffectRoot.transform.FindChild( SS_RIGHT_BRAIN_CORRECT_EFFECT );
            if( twoChildTransform != null) { 
                m_assetCorrectEffectCacheObject = twoChildTransform.gameObject;
            }
            twoChildTransform = correctEffectRoot.transform.FindChild( SS_RIGHT_BRAIN_INCORRECT_EFFECT );
            if( twoChildTransform != null) { 
                m_assetIncorrectEffectCacheObject = twoChildTransform.gameObject;
            }
        }
        m_defaultCorrectEffectCacheObject = Resources.Load( "Prefabs/Battle/RaidBattle/RaidBrainQte/Effect/CorrectEffect" );

        m_state = State.STATE_INIT;
    }

    /// 表示物をリセットする.
    private void Reset() {
        // Clears only the question text; the buttons stay in place.
        m_questionText.Text = string.Empty;
        DestroyObj();
    }
    /// 生成物を削除する.
    private void DestroyObj() 
    {
    }   
    
    /// 終わり
    private void Release() {
        // Called when the "Out" animation finishes, just before STATE_FINISH.
        DestroyObj();
    }

    /// <summary>
    /// Advances one step per frame. Appearance: INIT, INVOKE, PRE, then QUIZ. An answer: QUIZ, then
    /// an animation wait, then BUTTON_RESETWAIT; OnCompleteResetAnim moves it to NEXTQUIZ and back
    /// to QUIZ. A timeout: ANSWER_TIME_UP, OUT, then FINISH.
    /// </summary>
    private void Update()
    {
        switch( m_state ) {
        case State.STATE_INIT:
            // UI初期化
            InitTimeBar();
            m_state = State.STATE_INVOKE;
            break;
        case State.STATE_INVOKE:
            // 登場
            Invoke();
            // Matches INVOKE_SCALE_TIME, so the countdown begins after the window's 0.5 s
            // scale-in.
            m_timeSpawn = INVOKE_STATE_TIME;
            m_state = State.STATE_PRE;
            break;
        case State.STATE_PRE:
            // 登場完了時に実行する
            m_timeSpawn -= Time.deltaTime;
            if( m_timeSpawn < 0.0f ) {
                // Example: Init(0, 3) leads to a 20-second quiz.
                if( m_timeMax <= 0.0f ) {
                    m_timeMax = DEFAULT_QUIZ_LIMIT_TIME;
                }
                m_time = m_timeMax;
                m_displayTime = m_timeMax;
                // Turns the bar white and enables the buttons, which may already be on if their
                // entry animation has finished.
                SetStopTime( false );
                // The countdown sound is skipped when the quiz manager reports that answer time
                // can be frozen or is frozen right now.
                bool disableSound = EL_Singleton<QuizManager>.GetInstance().FreezableAnswerTime() || EL_Singleton<QuizManager>.GetInstance().IsFreezingAnswerTime;
                if( disableSound == false )
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.RaidQuizCountDown, -1, false, true, true);
                }
                m_state = State.STATE_QUIZ;
                Action action = GetAction( ActionType.START );
                if( action != null ) {
                    action();
                }
            }
            break;
        case State.STATE_QUIZ:
            // Unscaled time keeps the countdown moving even when Time.timeScale is 0. The timeout
            // flag goes unused because UpdateQuizTime already switches to STATE_ANSWER_TIME_UP
            // itself.
            bool isAnswerTimeOut = UpdateQuizTime( Time.unscaledDeltaTime );
            break;
        case State.STATE_OUT:
            m_timeSpawn -= Time.deltaTime;
            // m_timeSpawn holds the "Out" clip length set in STATE_ANSWER_TIME_UP.
            if( m_timeSpawn < 0.0f ) {
                EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
                Release();
                m_state = State.STATE_FINISH;
                Action action = GetAction( ActionType.FINISH );
                if( action != null ) {
                    action();
                }
            }
            break;
        case State.STATE_COLLECT_ANIMWAIT:
            // The quiz clock keeps running during the answer animation; if it expires here,
            // UpdateQuizTime sets STATE_ANSWER_TIME_UP with a 1.0 s wait. The decrement below then
            // leaves that wait positive, so the branch does not fire.
            bool isAnswerTimeOut2 = UpdateQuizTime( Time.unscaledDeltaTime );
            m_timeSpawn -= Time.unscaledDeltaTime;
            if( m_timeSpawn < 0.0f ) {
                // Reached on the frame after PlayCollect, because its wait is 0. With time left it
                // waits for the button reshuffle; otherwise it times out with no extra pause.
                if( m_time > 0  ) {
                    m_state = State.STATE_BUTTON_RESETWAIT;
                }
                else {
                    m_state = State.STATE_ANSWER_TIME_UP;
                    // A zero wait makes STATE_ANSWER_TIME_UP start "Out" on the very next frame.
                    m_timeSpawn = 0.0f;
                }
            }
            break;
        case State.STATE_INCOLLECT_ANIMWAIT:
            bool isAnswerTimeOut3 = UpdateQuizTime( Time.unscaledDeltaTime );
            m_timeSpawn -= Time.unscaledDeltaTime;
            if( m_timeSpawn < 0.0f ) {
                if( m_time > 0  ) {
                    m_state = State.STATE_BUTTON_RESETWAIT;
                }
                else {
                    m_state = State.STATE_ANSWER_TIME_UP;
                    m_timeSpawn = 0.0f;
                }
            }
            break;
        case State.STATE_ANSWER_TIME_UP:
            // The wait is 1.0 s after a natural timeout, 0 after an answer used up the time, or
            // whatever was left over after ForceFinish.
            m_timeSpawn -= Time.deltaTime;
            if( m_timeSpawn < 0.0f ) {
                m_state = State.STATE_OUT;
                m_panel.animation.Play( "Out" );
                // Reuses m_timeSpawn to wait for the full clip before STATE_OUT finishes.
                m_timeSpawn = m_panel.animation["Out"].length;
                m_window.SetActive( false );
            }
            break;
        case State.STATE_BUTTON_RESETWAIT:
            // Keeps the clock running until OnCompleteResetAnim switches to STATE_NEXTQUIZ.
            UpdateQuizTime( Time.unscaledDeltaTime );
            break;
        case State.STATE_NEXTQUIZ:
            // Reloads the question text; the reshuffled options were already applied by
            // ButtonReset.
            SetupNextQuiz();
            SetStopTime( false );
            m_state = State.STATE_QUIZ;
            break;
        case State.STATE_COUNTSTOP:
            break;
        }
    }
    /// タイムバーをリセット
    private void InitTimeBar() {
        // Every layer starts at full length (rate 1), before m_time is set.
        SetTimeBarScale(1.0f);
        SetTimeBarBaseScale(1.0f);
        SetTimeBarCaveatScale(1.0f);

    }
    /// タイムバーの更新.
    private void UpdateTimeBar( float time ) {
        // Example: 12 s left of 20 gives rate 0.6, so each layer shows 0.6 × 300 = 180 units.
        float rate = time / m_timeMax;
        SetTimeBarScale( rate );
        SetTimeBarBaseScale( rate );
        SetTimeBarCaveatScale( rate );
    }
    /// タイムバーの表示を設定する.
    private void SetTimeBarScale( float rate ) {
        // The sprite is held at width 16 and stretched by scale: rate 1 gives x scale 300 / 16 =
        // 18.75.
        float width = 16;
        m_timeBarExSprite.width = width;
        m_timeBar.transform.localScale = new Vector3( rate * ( TIME_BAR_LENGTH / width ), 1f, 1f );
    }
    /// タイムバーベースの表示を設定する.
    private void SetTimeBarBaseScale( float rate ) {
        // A base sprite 32 wide needs half the scale (300 / 32 = 9.375 at rate 1) to match the
        // other layers. DecreaseTime also calls this through iTween's onupdate.
        float width = 32;
        m_timeBarBaseExSprite.width = width;
        m_timeBarBase.transform.localScale = new Vector3( rate * ( TIME_BAR_LENGTH / width ), 1f, 1f );
    }
    /// タイムバーの補助線部分.
    private void SetTimeBarCaveatScale( float rate ) {
        // Same geometry as the main bar: width 16, up to 18.75 on x.
        float width = 16;
        m_timeBarCaveatExSprite.width = width;
        m_timeBarCaveat.transform.localScale = new Vector3( rate * ( TIME_BAR_LENGTH / width ), 1f, 1f );
    }
    /// クイズの時間を更新する. true = 時間切れ、false = 継続中
    private bool UpdateQuizTime( float time ) {
        // While answer time is frozen, the step becomes 0, so the display refreshes but no time
        // passes.
        if(EL_Singleton<QuizManager>.GetInstance().IsFreezingAnswerTime )
        {
            time = 0;
        }

        bool isAnswerTimeOut = false;
        m_time -= time;
        // The timeout fires only when the time goes below 0, for example 0.01 − 0.02; a value of
        // exactly 0 does not trigger it.
        if( m_time < 0.0f ) {
            m_time = 0.0f;
            m_state = State.STATE_ANSWER_TIME_UP;
            m_timeSpawn = RESULT_SHOW_TIME;
            isAnswerTimeOut = true;
        }
        m_displayTime = m_time;
        UpdateTimeText( m_displayTime );
        UpdateTimeBar( m_displayTime );
        return isAnswerTimeOut;
    }

    /// クイズの設定
    public void SetQuizData( List<QuizData> quizDataList )
    {
        // A null or empty list is ignored, and the previous list and index stay as they were.
        if( quizDataList == null || quizDataList.Count == 0 )
        {
            return;
        }
        m_quizDataList = quizDataList;
        for( int i = 0; i < m_quizDataList.Count; i++)
        {
            // Changes the caller's QuizData objects; a second call finds no "@@" left, so
            // repeating it does no harm.
            m_quizDataList[i].text = m_quizDataList[i].text.Replace("@@", "\n"); // Control文字というのがあるらしく、改行文字列として認識しないので置換する
        }
        m_nowQuizIndex = 0; 
    }
    
    /// 正解時演出開始
    private void PlayCollect() {
        // 残りクイズ数時は軽減時間を短く
        float timeScale = 1.0f;
        // Checked before any time is lost, so a correct answer uses the divisor of 2 whenever time
        // remains.
        if( m_time > 0 ) {
            timeScale = REMAIN_QUIZ_TIMESCALE;
        }

        // OnAnswer has already played OK_1 with different flags before calling this.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, true); // サウンド

        // STATE_COLLECT_ANIMWAIT moves on after m_timeSpawn, which is 0 here, so the decision
        // comes on the next frame.
        m_state = State.STATE_COLLECT_ANIMWAIT;
        m_timeSpawn = CORRECT_TIME / timeScale;
        Action action = GetAction( ActionType.CORRECT );
        if( action != null ) {
            if (m_correctDelayTime > 0) {
                // The coroutine is started on this component, so disabling or destroying it would
                // stop the pending callback.
                StartCoroutine( _DoCorrectAction(action) );
            }
            else {
                action();
            }
        }
        // Starts the shuffle-out / shuffle-in sequence, whose last callback sets STATE_NEXTQUIZ.
        ButtonReset();
    }

    /// <summary>
    /// Waits m_correctDelayTime seconds of scaled time, then runs the CORRECT callback.
    /// </summary>
    private IEnumerator _DoCorrectAction(Action action) {
        yield return new WaitForSeconds(m_correctDelayTime);
        action();
    }
    /// 不正解時演出開始
    private void PlayIncorrect( bool isEnd ) {
        // Example: 12.34 s left and a 3 s penalty leave 9.34 s; an 8 s penalty with 5 s left
        // clamps to 0, and the wait state then times out.
        m_time -= m_penaltyTime;
        if( m_time < 0.0f ) {
            m_time = 0.0f;
        }
        if( isEnd == false ) {
            // isEnd true skips both the time-down effect and the animated bar. The penalty above
            // is still applied.
            CreateDecreaseEffect();
        }
        // 残りクイズ数時は軽減時間を短く
        float timeScale = 1.0f;
        // Checked after the penalty, so a penalty that empties the clock keeps the divisor at 1.
        if( m_time > 0 ) {
            timeScale = REMAIN_QUIZ_TIMESCALE;
        }

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, true); // サウンド
        m_state = State.STATE_INCOLLECT_ANIMWAIT;
        m_timeSpawn = INCORRECT_TIME / timeScale;
        Action action = GetAction( ActionType.INCORRECT );
        if( action != null ) {
            action();
        }
        ButtonReset();
    }
    
    /// 正解UIのID取得
    // @return UIのID
    private int GetCorrectId() {
        // Returns INVALID_ID when no quiz is current. When TryParse fails it writes 0 into
        // correctId, so the reset that follows is needed to return -1.
        int correctId = INVALID_ID;
        QuizData quizData = GetNowQuizData();
        if(quizData != null && int.TryParse(quizData.answer[0], out correctId) == false)
        {
            correctId = INVALID_ID;
        }
        return correctId;
    }

    /// 登場＋クイズセットアップ
    private void Invoke() {
        // 登場
        m_panel.SetActive( true );

        // クイズUIセットアップ
        SetupNowQuizUI();
        // Requires current quiz data; CreateButton reads subGenreId without a null check.
        CreateButton();

        m_panel.animation.Play( "In" );
        m_window.SetActive( true );
        // Starts with zero height so the iTween below can grow it to full height in
        // INVOKE_SCALE_TIME.
        m_window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
        iTween.Stop( m_window.gameObject );
        iTween.ScaleTo( m_window.gameObject, iTween.Hash( 
            "y", 1.0f,
            "time", INVOKE_SCALE_TIME,
            "absoluteapply", true ) 
        );
    }
    
    /// クイズ問題をセットアップする
    private void SetupNowQuizUI()
    {
        // Leaves the previous text in place when no quiz is current.
        QuizData nowQuizData = GetNowQuizData();
        if( nowQuizData != null ) {
            m_questionText.Text = nowQuizData.text;
        }
    }
    
    /// 解答ボタンを作成する
    private void CreateButton()
    {
        // A new list every call; any earlier buttons stay as children of the grid.
        m_buttons = new List<Quiz.RightBrainAnswerButton>();
        QuizData nowQuizData = GetNowQuizData();
        const string PREFIX_PATH = "Prefabs/Battle/QuizSkill/";
        for(int i = 0; i < BUTTON_NUM; i++) {
            Quiz.RightBrainAnswerButton button = null;
            string prefabPath = PREFIX_PATH;
            // The genre picks which button prefab to load; an unknown id falls back to the Number
            // prefab.
            switch( (Quiz.RightBrain.GenreType)nowQuizData.subGenreId ) {
            case Quiz.RightBrain.GenreType.Text:    prefabPath += "Quiz_RightBrain_Text";    break;
            case Quiz.RightBrain.GenreType.Number:  prefabPath += "Quiz_RightBrain_Number";  break;
            case Quiz.RightBrain.GenreType.Size:    prefabPath += "Quiz_RightBrain_Size";    break;
            case Quiz.RightBrain.GenreType.Polygon: prefabPath += "Quiz_RightBrain_Polygon"; break;
            case Quiz.RightBrain.GenreType.Angle:   prefabPath += "Quiz_RightBrain_Angle";   break;
            case Quiz.RightBrain.GenreType.Count:   prefabPath += "Quiz_RightBrain_Count";   break;
            case Quiz.RightBrain.GenreType.Long:    prefabPath += "Quiz_RightBrain_Long";    break;
            default:                                prefabPath += "Quiz_RightBrain_Number";  break;
            }
            GameObject answerButtonObj = (GameObject)Instantiate( Resources.Load( prefabPath ) );
            answerButtonObj.name = "Answer" + i;
            button = answerButtonObj.GetComponent<Quiz.RightBrainAnswerButton>();
            button.CachedTransform.parent = m_grid.CachedTransform;
            m_buttons.Add( button );
        }
        // Positions the four buttons once, then disables the grid component so it does not
        // rearrange them again.
        m_grid.Reposition();
        m_grid.enabled = false;

        for( int i = 0; i < BUTTON_NUM; ++i )
        {
            Quiz.RightBrainAnswerButton button = m_buttons[i];
            // Every button reports presses to OnAnswer, which ignores them outside STATE_QUIZ.
            button.Initialize(OnAnswer);
        }

        Shuffle();
        // The same callback goes to each of the four buttons; it enables answering after the entry
        // animation.
        PlayButtonAnimation( Quiz.RightBrainAnswerButton.AninationID.Entry,
            ANIM_ENTRY_TIME,
            ANIM_ENTRY_DELAY,
            () => {
                // リセット演出が終わったらステート更新
                SetButtonEnable( true );
            });
    }

    /// 次のクイズへ.
    private void SetupNextQuiz()
    {
        // The button objects stay; only the question text is cleared and then set again.
        Reset();
        SetupNowQuizUI();
    }
    
    /// 現在のクイズデータを取得する
    private QuizData GetNowQuizData()
    {
        // Returns null when no list has been set or the index has run past its end.
        QuizData quizData = null;
        if( m_quizDataList != null && m_nowQuizIndex < m_quizDataList.Count ) {
            quizData =  m_quizDataList[m_nowQuizIndex];
        }
        return quizData;
    }
    
    /// 回答権の有効設定を行う
    private void SetButtonEnable( bool enable ) {
        // Skipped until CreateButton has made all four buttons, for example during Init.
        if( m_buttons == null || m_buttons.Count < BUTTON_NUM ) {
            return;
        }
        for( int i = 0; i < BUTTON_NUM; ++i )
        {
            Quiz.RightBrainAnswerButton button = m_buttons[i];
            button.IsEnabledButton = enable;
        }
    }
    /// タイムバーの色を白かグレーにする
    private void SetTimeBarColor( bool enable ) {
        // The tint is applied only to the main bar sprite.
        if( enable ) {
            m_timeBarExSprite.color = Color.white;
        }
        else {
            m_timeBarExSprite.color = COLOR_GREY;
        }
        m_timeBarExSprite.Commit();
    }
    
    /// 残りクイズ数を取得する
    private int GetRemainQuizNum() {
        // Returns Count − index, for example 3 − 1 = 2, or 0 when there is no list.
        int remainNum = 0;
        if( m_quizDataList != null && m_quizDataList.Count != 0 ) {
            remainNum = m_quizDataList.Count - m_nowQuizIndex;
        }
        return remainNum;
    }

    /// 並べ変え時のリセットのコールバック
    private void OnCompleteResetAnim() {
        // Sets STATE_NEXTQUIZ whatever the current state is.
        m_state = State.STATE_NEXTQUIZ;
    }

#region ワイドタブレット用の処理.
    /// <summary>
    /// Widens both background sprites by 1.2 and flattens them to 0.7. The right one is mirrored by
    /// its negative x scale, and the offsets place them 194 units either side of the center.
    /// </summary>
    private void AdjustWideTabletResolution()
    {
        m_leftBGSprite.scale = new Vector2( 1.2f, 0.7f );
        m_leftBGSprite.offset = new Vector2( -194.0f, 0.0f );

        m_rightBGSprite.scale = new Vector2( -1.2f, 0.7f );
        m_rightBGSprite.offset = new Vector2( 194.0f, 0.0f );
    }
#endregion

    /// 時間の停止状態を設定する
    private void SetStopTime( bool isStop ) {
        // Stopped means buttons disabled and a grey bar; running means buttons enabled and a white
        // bar.
        SetButtonEnable( !isStop );
        SetTimeBarColor( !isStop );
        bool disableSound = EL_Singleton<QuizManager>.GetInstance().FreezableAnswerTime() || EL_Singleton<QuizManager>.GetInstance().IsFreezingAnswerTime;
    }

    /// <summary>
    /// Stops the countdown sound from STATE_PRE, but only when the SoundManager singleton reports
    /// itself valid during teardown.
    /// </summary>
    private void OnDestroy()
    {
        if( EL_Singleton<SoundManager>.IsValid() )
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
        }
    }

    /// <summary>
    /// Changes only the alpha and keeps the caveat sprite's current RGB.
    /// </summary>
    private void UpdateCaveatColor( float alpha ) {
        if( m_timeBarCaveatExSprite == null ) {
            return;
        }
        m_timeBarCaveatExSprite.color = new Color(
            m_timeBarCaveatExSprite.color.r,
            m_timeBarCaveatExSprite.color.g,
            m_timeBarCaveatExSprite.color.b,
            alpha
        );
        m_timeBarCaveatExSprite.Commit();
    }

    /// 表示上の時間を減らす処理
    private void DecreaseTime( float time ) {
        // m_displayTime still holds the value from before the penalty, so subtracting the penalty
        // here brings it roughly in line with the reduced m_time.
        float beforeDisplayTime = m_displayTime;
        m_displayTime -= time;
        if( m_displayTime < 0.0f ) {
            m_displayTime = 0.0f;
        }
        UpdateTimeText( m_displayTime );

        // Example: 12.34 − 3 = 9.34 of 20 gives rate 0.467. The main and caveat bars jump to 0.467
        // × 300 ≈ 140 units, while the base bar slides down from 0.617 over 0.3 s.
        float rate = m_displayTime / m_timeMax;
        SetTimeBarScale( rate );
        SetTimeBarCaveatScale( rate );

        // iTween passes each interpolated rate to SetTimeBarBaseScale by name, so renaming that
        // method would break this animation.
        iTween.ValueTo( gameObject, iTween.Hash( 
            "from", beforeDisplayTime / m_timeMax,
            "to", m_displayTime / m_timeMax,
            "onupdate", "SetTimeBarBaseScale",
            "time", 0.3f,
            "easeType", iTween.EaseType.easeInQuad,
            "absoluteapply", true	
        ) );
    }

    /// 時間を減らすエフェクトを作成する
    private void CreateDecreaseEffect() {
        // Plays the sound, animates the bar drop, then spawns the time-down prefab 10 units toward
        // the camera from m_effectTarget.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.TIMEDOWN, -1, false, false, false); 
        DecreaseTime( m_penaltyTime );
        GameObject resObj = (GameObject)Instantiate( Resources.Load( PATH_PREFAB_APPLY_EFFECT ) );
        resObj.SetActive( true );
        resObj.transform.position = m_effectTarget.position + (Vector3.back * 10.0f);
    }
    
    /// 表示上のクイズの時間を更新する
    private void UpdateTimeText( float time ) {
        // Floors to hundredths instead of rounding, so 7.999 shows as "7.99" and never as "8.00".
        float onumber = Mathf.Floor( time * 100.0f ) / 100.0f;
        if( m_timeDidit != null ) {
            m_timeDidit.Text = onumber.ToString( "f2" );
        }
    }
    /// 正解ボタンの位置をシャッフルする
    private void Shuffle() {
        // Requires current quiz data; nowQuizData is dereferenced with no null check.
        m_setupDataList.Clear();
        QuizData nowQuizData = GetNowQuizData();
        Quiz.RightBrain.SetupDataBase setupDataBase = null;
        Quiz.RightBrain.GenreType datafoematType = (Quiz.RightBrain.GenreType)nowQuizData.subGenreId;
        switch( datafoematType )
        {
        case Quiz.RightBrain.GenreType.Text:
            for( int i = 0; i < BUTTON_NUM; i++ ) {
                Quiz.RightBrain.SetupTextData setupTextData = new Quiz.RightBrain.SetupTextData();
                // Entry 0 is always the correct option: answer[0] in the Text genre, or the
                // largest generated value otherwise.
                setupTextData.isCollect = i == 0;
                setupTextData.text = nowQuizData.answer[i];
                setupDataBase = setupTextData;
                m_setupDataList.Add( setupDataBase );
            }
            break;

        default:
            int[] values;
            // Every genre except Text uses generated numbers, so a new set of values comes with
            // each reshuffle.
            GetRandomValue( out values, nowQuizData.min, nowQuizData.max, nowQuizData.span );
            for( int i = 0; i < BUTTON_NUM; i++ ) {
                Quiz.RightBrain.SetupValueData setupValueData = new Quiz.RightBrain.SetupValueData();
                setupValueData.isCollect = i == 0;
                setupValueData.value = values[i];
                setupDataBase = setupValueData;
                m_setupDataList.Add( setupDataBase );
            }
            break;
        }
        // Mixes the order so the correct entry can end up at any button index.
        Utils.ShuffleList<Quiz.RightBrain.SetupDataBase>( m_setupDataList );
    }

    /// ランダム値を算出する
    private void GetRandomValue( out int[] values, int min, int max, int span ) {
        // Produces four strictly decreasing values. Each pick leaves (3 − i) × span of room above
        // min for the remaining ones, and it needs max ≥ min + 3 × span. Example: min 0, max 100,
        // span 10 gives [30,100) → 70, [20,60) → 45, [10,35) → 20, [0,10) → 4.
        values= new int[BUTTON_NUM];
        for( int i = 0; i < BUTTON_NUM; i++ )
        {
            int min2 = min + (3 - i) * span;
            int max2 = max;
            // The integer Random.Range excludes its upper bound, and max becomes the pick, so the
            // next value stays below the previous one minus span.
            values[i] = max = UnityEngine.Random.Range(min2, max2);
            max -= span;
        }
    }

    /// 回答が押された時の処理
    private void OnAnswer( Quiz.RightBrainAnswerButton selectButton )
    {
        // Ignores presses during animations, waits and timeouts, so a second press cannot count
        // twice.
        if( m_state != State.STATE_QUIZ )
        {
            return;
        }
        // ボタン全部押し出さないようにする
        SetButtonEnable( false );

        // The effect is placed 50 units closer to the camera than the pressed button.
        Vector3 buttonPosition = selectButton.transform.position;
        Vector3 effectPosition = buttonPosition + (Vector3.back * 50);
        // エフェクトを作成
        CreateCorrectEffect( effectPosition, selectButton.IsCollect );

        // IsCollect comes from the isCollect flag that Shuffle set for the correct entry.
        if( selectButton.IsCollect ) {
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.OK_1, -1, false, false, false);
            PlayCollect();
        }
        else {
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.NG, -1, false, false, false);
            PlayIncorrect( false );
        }
    }

    /// ボタンのアニメーション再生
    private void PlayButtonAnimation( Quiz.RightBrainAnswerButton.AninationID animId, float time, float deley, Action onComplete )
    {
        // Stops any running tween, disables input and applies the current m_setupDataList entry
        // before animating. Callers enable input again from the completion callback.
        for( int i = 0; i < BUTTON_NUM; ++i )
        {
            Quiz.RightBrain.SetupDataBase setupData = m_setupDataList[i];
            Quiz.RightBrainAnswerButton button = m_buttons[i];
            iTween.Stop( button.gameObject );
            button.IsEnabledButton = false;
            button.Setup(setupData);
            button.Play( animId, time, deley, onComplete );
        }
    }
    
    /// <summary>
    /// Returns without an effect when the default prefab failed to load, even if cached effects
    /// exist. Otherwise it prefers the cached asset for the result and falls back to the default
    /// one.
    /// </summary>
    private void CreateCorrectEffect( Vector3 pos, bool isCorrect ) 
    {
        if( m_defaultCorrectEffectCacheObject == null )
        {
            return;
        }
        GameObject cacheObject = !isCorrect ? m_assetIncorrectEffectCacheObject : m_assetCorrectEffectCacheObject;
        if( cacheObject != null ) {
            GameObject effectObject = Instantiate( cacheObject ) as GameObject;
            var effectObjectTransform = effectObject.transform;
            effectObjectTransform.position = pos;
            effectObjectTransform.localScale = Vector3.one;
        }
        else {
            GameObject effectObject = Instantiate( m_defaultCorrectEffectCacheObject ) as GameObject;
            ReplaceAtlasTextureInCorrectEffect( effectObject, isCorrect );
            var effectObjectTransform = effectObject.transform;
            effectObjectTransform.position = pos;
            // The default effect starts at zero size, then grows to full size while fading out
            // over 0.5 s.
            effectObjectTransform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            iTween.ScaleTo( effectObject, iTween.Hash( 
                "x", 1f,
                "y", 1f,
                "easeType", iTween.EaseType.easeOutExpo,
                "time", 0.5f ) );
            iTween.ColorTo( effectObject, iTween.Hash( 
                "a", 0f,
                "easeType", iTween.EaseType.easeOutQuad,
                "time", 0.5f ) );
        }
    }

    /// <summary>
    /// Selects "marubatsu_maru" for a correct answer and "marubatsu_batsu" otherwise from the
    /// sprite's own atlas; nothing changes if the sprite or its atlas is missing.
    /// </summary>
    private void ReplaceAtlasTextureInCorrectEffect( GameObject obj, bool isCorrect ) 
    {
        string textureName ="marubatsu_maru";
        if( !isCorrect )
        {
            textureName = "marubatsu_batsu";
        }
        exSprite exsp = obj.GetComponent<exSprite>();
        if( exsp != null && exsp.atlas != null ) {
            exsp.SetSprite( exsp.atlas, exsp.atlas.GetIndexByName( textureName ), false );
            exsp.Commit();
        }
    }

    /// ボタンのリセット
    private void ButtonReset() {
        // Shuffle runs only after the out-animation, so the buttons pick up the new options while
        // hidden before the in-animation.
        PlayButtonAnimation( Quiz.RightBrainAnswerButton.AninationID.ShuffleOut,
            ANIM_SHUFFLE_OUT_TIME,
            ANIM_SHUFFLE_OUT_DELEY,
            () => {
                Shuffle();
                PlayButtonAnimation( Quiz.RightBrainAnswerButton.AninationID.ShuffleIn,
                    ANIM_SHUFFLE_IN_TIME,
                    ANIM_SHUFFLE_IN_DELEY,
                    OnCompleteResetAnim );
            });
    }

    /// 強制終了.
    public void ForceFinish() 
    {
        // Keeps the current m_timeSpawn, so STATE_ANSWER_TIME_UP may start "Out" on the next frame
        // or after whatever wait is left over.
        m_time = 0;
        m_state = State.STATE_ANSWER_TIME_UP;
    }

}
