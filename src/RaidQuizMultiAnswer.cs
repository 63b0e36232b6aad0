/*
 * Runs one cooperative raid quiz in which members take turns picking answers from a shared list.
 * It ends when five answers have been picked or the timer runs out. RequestMain loads the quiz
 * data, builds the member cursors and answer items, hooks the websocket answer callback and starts
 * the Main function. Update then drives Func_Main through the ActionState sequence: sync with the
 * other members, slow the battle down, take turns answering, judge, then restore speed and bring
 * the deck back. Local clicks and received packets both mark a cursor and select an item, and the
 * first cursor with a negative AnswerIndex is always the one whose turn it is. The judged outcome
 * is read back through GetQuizResult.
 */
using UnityEngine;
using System.Linq;

[SerializeField]
public class RaidQuizMultiAnswer : CustomBehaviour
{
    #region 定数

    /// <summary>
    /// Local Z given to this object after Awake reparents it under the battle UI.
    /// </summary>
    public const float UI_OFFSET_Z            = -30f;

    /// <summary>
    /// Fallback only; RequestMain always overwrites m_timeLimit with its timeLimit argument.
    /// </summary>
    public const float DEFAULT_TIME_LIMIT     = 10f;
    /// <summary>
    /// The bar sprite keeps a fixed width of 16 and is stretched through localScale.x instead, so a
    /// full bar is 300 / 16 = 18.75 in scale.
    /// </summary>
    public const float DEFAULT_TIMEBAR_WIDTH  = 16f;
    public const float SPRITE_TIMEBAR_WIDTH   = 300f;

    /// <summary>
    /// Number of selected items that ends the answer phase, and also the minimum number of
    /// selections CheckCorrectStatus accepts as correct.
    /// </summary>
    public const int CORRECT_WORD_MAX = 5;

    /// <summary>
    /// DisplayWindow fades the BGM to 0.2 volume over 3 seconds and, when enabled, to pitch 0.3
    /// over 1.2 seconds. SyncFinalAnswer resets both values.
    /// </summary>
    public const float BGM_FADEOUT_TIME   = 3f;
    public const float BGM_FADEOUT_VOLUME = 0.2f;
    public const float BGM_FADEIN_TIME    = 1f;
    public const float BGM_CHANGE_PITCH_VALUE = 0.3f;
    public const float BGM_CHANGE_PITCH_TIME  = 1.2f;

    /// <summary>
    /// Speed assigned to every AnimationState of the correct and incorrect effects before they
    /// play.
    /// </summary>
    public const float UI_EFFECT_ANIMATION_SPEED = 1.2f;

    /// <summary>
    /// Wait in PrepareResult, counted in scaled time, between the judgement and restoring the
    /// normal delta rate.
    /// </summary>
    public const float AFTER_SYNCANSWER_WAIT_TIME = 0.5f;

    /// <summary>
    /// Wait after the fifth selection before judging, which gives the answer items time before
    /// FinishAnswerItemAnimation runs.
    /// </summary>
    private const float DEFAULT_FALLOUT_WAIT_TIME = 0.9f;

    /// <summary>
    /// Deck local Y while hidden during the quiz, and the partial Y it returns to right after an
    /// incorrect result.
    /// </summary>
    public const float DECK_HIDE_LOCALPOS_Y       = -550f;
    public const float DECK_INCORRECT_LOCALPOS_Y  = -50f;

    /// <summary>
    /// Default delay between Init and the slow-motion start in DisplayWindow; RequestMain replaces
    /// it.
    /// </summary>
    public const float DEFAULT_START_SLOW_TIME = 1.2f;

    /// <summary>
    /// Default slow-motion rate. PlayQuestionTextAnimation also uses it as the seconds spent per
    /// character of the question text.
    /// </summary>
    public const float DEFAULT_SLOW_RATE = 0.05f;

    /// <summary>
    /// Normalized progress of the main enemy's animation at or after which the screen gray-out
    /// fires.
    /// </summary>
    public const float SCREEN_GRAYOUT_START_RATE = 0.98f;

    /// <summary>
    /// Most unscaled seconds SyncWait waits for the other members before it moves on anyway.
    /// </summary>
    public const float SYNC_START_TIME_LIMIT = 10f;

    private const int CORRECT_MAX_COUNT = 5;

    #endregion

    /// <summary>
    /// Inspector references. Awake calls into several of them without null checks, so all of them
    /// need to be assigned in the prefab.
    /// </summary>
    [SerializeField]
    private GameObject  m_uiPanel         = null;
    [SerializeField]
    private SysFontText m_questionText    = null; // 問題文
    [SerializeField]
    private GameObject  m_window          = null;
    [SerializeField]
    private GameObject  m_effectCorrect   = null;
    [SerializeField]
    private GameObject  m_effectIncorrect = null;
    [SerializeField]
    private GameObject  m_timeBar         = null;
    [SerializeField]
    private SysFontText m_timeDigit       = null;
    [SerializeField]
    private GameObject  m_AnswerRoot      = null; // 回答エリア
    [SerializeField]
    private GameObject  m_MemberList      = null; // メンバー選択エリア
    [SerializeField]
    private GameObject  m_Collider        = null; // コライダ
    [SerializeField]
    private GameObject  m_MessageOther    = null;
    [SerializeField]
    private GameObject  m_MessageYou      = null;

    // 誰のターンかを示すカーソルオブジェクト
    [SerializeField]
    private RaidQuizMemberCusor[]     m_MemberCusorList = null;
    // 回答アイテム
    [SerializeField]
    private RaidQuizMultiAnswerItem[] m_AnswerItemList  = null;

    /// <summary>
    /// Main enemy controller. It is only set when RequestMain receives a non-null enemy, yet
    /// Func_Main calls into it from Init onward.
    /// </summary>
    private RaidEnemy    m_raidEnemy       = null;
    /// <summary>
    /// Additional enemies that mirror the main enemy's actions through the helper loops at the end
    /// of the class; dead ones and ones without a controller are skipped.
    /// </summary>
    private Enemy[]      m_raidOtherEnemys = null;

    private CameraController m_cameraController    = null;
    private RaidQuizEffectBlur m_customBlur        = null;
    private RaidSound        m_raidSound           = null;

    /// <summary>
    /// exSprite of the time bar, cached in Awake. UpdateQuizTime changes its length only through
    /// the transform scale.
    /// </summary>
    private exSprite         m_spriteTimeBar       = null;

    /// <summary>
    /// Sound handles. -1 means not started. PlayCountDownSE tests m_seHandleLoopCountDown against
    /// -1 so its loops start once, and SyncFinalAnswer stops both loops by handle.
    /// </summary>
    private int m_seHandleSlow          = -1;
    private int m_seHandleLoopCountDown = -1;
    private int m_seHandleLoopSlowBass  = -1;

    private Animation m_animPanel      = null;

    private QuizData m_quizData        = null;

    /// <summary>
    /// Deck position saved by HideDeck, so Post can tween the deck back to the same Y.
    /// </summary>
    private Vector3  m_backupDeckPosition = Vector3.zero;

    private float m_slowStartTime       = DEFAULT_START_SLOW_TIME;
    private float m_slowRate            = DEFAULT_SLOW_RATE;
    private float m_timeLimit           = DEFAULT_TIME_LIMIT;
    /// <summary>
    /// Remaining answer time. DisplayWindow sets it to m_timeLimit and UpdateQuizTime counts it
    /// down in unscaled time, so slow motion does not stretch it.
    /// </summary>
    private float m_currentTime         = 0f;

    /// <summary>
    /// Shared countdown reused by several states: the SyncWait timeout, the slow-start delay, the
    /// fallout wait and the post-judgement wait. Each state arms it before moving forward.
    /// </summary>
    private float m_sceneEffectTimer = 0f;
    /// <summary>
    /// Set only by OnCompleteShowDeck; WaitingShowWindow holds the function open until it turns
    /// true.
    /// </summary>
    private bool  m_isShowAnswerWindow    = false;

    /// <summary>
    /// Latch that makes the gray-out and its white flash happen at most once per instance.
    /// </summary>
    private bool  m_isRequestedScreenGrayout = false;

    private int   m_quizIndex = 0;

    private bool  m_isChangeBgmPitch = true;
    private bool  m_isValidPostEffect = false;

    /// <summary>
    /// When false, a correct result leaves the enemies in their post-attack motion instead of
    /// switching them back to Idle in Post.
    /// </summary>
    private bool  m_isEnableIdleMotion = true;

    /// <summary>
    /// Only Correct and Incorrect are ever set in this class; None stays until SyncFinalAnswer
    /// judges.
    /// </summary>
    public enum RESULT
    {
        None = 0,
        Correct,
        Incorrect,
        NotAnswer,
        ERROR = -1
    }

    private RESULT m_quizResult = RESULT.None;

    #region ステート定義

    /// <summary>
    /// Func_Main handles one of these per frame. Answer jumps straight to SyncFinalAnswer on
    /// time-up, while every other transition goes through ForwardState from the state that comes
    /// before it.
    /// </summary>
    public enum ActionState
    {
        None = 0,

        SyncWait,

        Init,

        DisplayWindow,

        StartQuiz,
        
        Answer,

        SyncFinalAnswer,

        PrepareResult,

        Adjust,

        Post,

        WaitingShowWindow,
    }

    /// <summary>
    /// Update dispatches only on Main; None does nothing.
    /// </summary>
    public enum Function
    {
        None = 0,

        Main,
    }

    #endregion

    #region Overide

    /// <summary>
    /// Removes the blur component from the battle camera and destroys the RaidSound object that
    /// Awake created. It also clears the websocket callback so later packets no longer call into
    /// this destroyed instance.
    /// </summary>
    void OnDestroy()
    {
        DetachCustomBlur();

        if(m_raidSound != null)
        {
            Destroy( m_raidSound.gameObject );
            m_raidSound = null;
        }

        var webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null)
        {
            webSocket.OnQuizMaltiAnswerAnswer = null;
        }
    }

    #endregion

    #region UnityMethod

    protected override void Awake()
    {
        base.Awake();

        // Reparents this object under the battle UI and starts with the panel, window and both
        // result effects hidden. They appear later in DisplayWindow and SyncFinalAnswer.
        var battleUI = EL_Singleton<GameManager>.I.battleUI;

        var trans = this.CachedTransform;
        trans.parent         = battleUI.transform;
        trans.localPosition  = new Vector3(0.0f, 0.0f, UI_OFFSET_Z);

        m_uiPanel.SetActive(false);
        m_window.SetActive(false);
        m_effectCorrect.SetActive(false);
        m_effectIncorrect.SetActive(false);
        
        m_spriteTimeBar = m_timeBar.GetComponent<exSprite>();
        m_spriteTimeBar.width = DEFAULT_TIMEBAR_WIDTH;
        // Starts the bar full: 300 / 16 gives an X scale of 18.75.
        m_timeBar.transform.localScale = new Vector3(SPRITE_TIMEBAR_WIDTH/DEFAULT_TIMEBAR_WIDTH, 1f, 1f);
        m_currentTime = 0f;

        m_sceneEffectTimer = 0f;

        m_questionText.Text   = string.Empty;

        m_animPanel = m_uiPanel.animation;

        m_cameraController = EL_Singleton<QuizManager>.I.GetRaidCameraController();

        // This instance owns the new RaidSound GameObject, and OnDestroy destroys it.
        var soundObj = new GameObject("RaidSound");
        m_raidSound  = soundObj.AddComponent<RaidSound>();
    }

    #endregion

    #region Call Method

    /// <summary>
    /// メイン処理
    /// </summary>
    public void RequestMain(Enemy           enemy,
                            Enemy[]         otherEnemys,
                            float           slowStartTime,
                            float           slowRate,
                            int             timeLimit,
                            int             quizIndex,
                            bool            isChangeBgmPitch,
                            bool            isValidPostEffect,
                            bool            isEnableIdleMotion)
    {
        // If enemy is null, the previous m_raidEnemy is kept, and it stays null on a first call.
        if(enemy != null)
        {
            m_raidEnemy = enemy.RaidEnemyCtrl;
        }

        if(otherEnemys != null)
        {
            m_raidOtherEnemys = otherEnemys;
        }

        m_slowStartTime = slowStartTime;
        // A rate of zero or below falls back to 0.05, because SetupDeltaRate silently ignores
        // rates that are not positive.
        m_slowRate      = (slowRate > 0f) ? slowRate : DEFAULT_SLOW_RATE;
        m_timeLimit     = timeLimit;
        m_quizIndex     = quizIndex;
        m_isChangeBgmPitch = isChangeBgmPitch;
        m_isValidPostEffect = isValidPostEffect;

        // Arms the SyncWait timeout, which counts down in unscaled seconds.
        m_sceneEffectTimer  = SYNC_START_TIME_LIMIT;

        m_isEnableIdleMotion = isEnableIdleMotion;

        // Must come before InitializeDispObject, since InitializeAnswerArea reads
        // m_quizData.maAnswerList.
        SetupQuizData();
        InitializeDispObject();

        QuizManager.I.SendStartQteData();

        var webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null)
        {
            // Hooked after the cursors and items are initialized, so a received answer always
            // finds them ready.
            webSocket.OnQuizMaltiAnswerAnswer = OnReceiveMultiAnswerData;
        }

        // From here Update calls Func_Main every frame until FinishFunction ends it in
        // WaitingShowWindow.
        RequestFunction((int)RaidQuizMultiAnswer.Function.Main);
    }

    #endregion

    #region Network

    private void SendAnswerPacket(int answerIndex, long memberId)
    {
        // Without a websocket the answer is applied locally only and nothing is sent.
        var webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null)
        {
            webSocket.SendQuizMultiAnswerAnswer(answerIndex, memberId);
        }
    }

    private void OnReceiveMultiAnswerData( RaidWebSocket.CommonData common, RaidQuizMaltiAnswerAnswer data )
    {
        // Applies a received answer in two independent passes. The first marks a cursor of the
        // sending member; the second selects the item with the sent index, tinted by that member's
        // raid number. The item is selected even when no cursor matched.
        foreach(var memberCursor in m_MemberCusorList)
        {
            // 誰かを判別
            if(data.memberId != memberCursor.MemberID)
            {
                continue;
            }

            // すでに回答しているか
            if(memberCursor.AnswerIndex >= 0)
            {
                // A member can hold several cursors when there are fewer members than cursors.
                // Skipping answered cursors puts the answer on that member's first unanswered
                // slot. For example, with cursors A,B,A,B,A, a second answer from A fills the
                // third cursor.
                continue;
            }

            // 回答
            memberCursor.Answer(data.answerIndex);
            break;
        }

        foreach(var answerItem in m_AnswerItemList)
        {
            if(answerItem.AnswerIndex != data.answerIndex)
            {
                continue;
            }

            int raidMemberNumber = EL_Singleton<RaidManager>.I.GetRaidMemberNumber(data.memberId);
            answerItem.Select(raidMemberNumber);
            break;
        }
    }

    #endregion


    void Update()
    {
        // GameFunction is cast to Function; any value other than Main leaves this object idle.
        var CurFunction      = (Function)GameFunction;        // 現在のファンクション

        switch (CurFunction)
        {
            case Function.Main:
                Func_Main();
                break;
        }
    }

    private void Func_Main()
    {
        var instance       = EL_Singleton<RaidManager>.GetInstance();
        var quizInstance   = EL_Singleton<QuizManager>.GetInstance();

        if(quizInstance != null)
        {
            // The logout check runs every frame before any state handling, whatever the current
            // state.
            quizInstance.CheckLogoutStatusForCoopQuiz();
        }

        switch ((RaidQuizMultiAnswer.ActionState)GameState)
        {
            case RaidQuizMultiAnswer.ActionState.SyncWait:
                {
                    // Unscaled time is used so the timeout still runs if the time scale has been
                    // changed.
                    m_sceneEffectTimer -= Time.unscaledDeltaTime;
                    if(m_sceneEffectTimer <= 0f)
                    {
                        // The start-sync list is reset both on timeout and on success, so it is
                        // clean for the next quiz.
                        EL_Singleton<RaidManager>.I.ResetStartQteSyncList();
                        ForwardState();
                    }
                    else
                    {
                        if(CheckSyncStartQuiz())
                        {
                            EL_Singleton<RaidManager>.I.ResetStartQteSyncList();
                            ForwardState();
                        }
                    }
                }
                break;

            case RaidQuizMultiAnswer.ActionState.Init:
                {
                    // Init runs for a single frame and then moves on.
                    instance.UpdateQuizChangeCharaAnswerSyncList();

                    // The deck tween's completion callback hides the answer window, so the quiz
                    // screen is cleared while the enemy starts its special attack.
                    HideDeck();
                    InvokeUIEffectSpQuizStartLabel();
                    m_raidEnemy.RequestActionSpAtkStart(true);
                    RequestActionOtherEnemysSpAtkStart();
                    // Arms the delay that DisplayWindow waits out before slow motion starts.
                    m_sceneEffectTimer = m_slowStartTime;
                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.DisplayWindow:
                {
                    // m_sceneEffectTimer分待つ
                    m_sceneEffectTimer -= Time.deltaTime;
                    if(m_sceneEffectTimer > 0f)
                    {
                        break;
                    }

                    // The handle lets PlayCountDownSE hold its looping sounds back until this
                    // one-shot slow sound finishes.
                    m_seHandleSlow = m_raidSound.PlaySE( SoundManager.SE.RaidQuizSlow, false, 0f );

                    m_raidSound.ChangeBgmVolume( BGM_FADEOUT_VOLUME, BGM_FADEOUT_TIME );
                    if(m_isChangeBgmPitch)
                    {
                        m_raidSound.ChangeBgmPitch( BGM_CHANGE_PITCH_VALUE, BGM_CHANGE_PITCH_TIME );
                    }
                    // Slows the enemies, camera animation, map effects and member animations to
                    // m_slowRate. PrepareResult resets them to 1.
                    SetupDeltaRate(m_slowRate);

                    AttachCustomBlur();

                    m_uiPanel.SetActive(true);
                    m_window.SetActive(true);
                    m_MemberList.SetActive(true);
                    // StartQuiz waits for this "In" clip to finish before it shows the answers.
                    m_animPanel.Play("In");

                    // The answer timer starts here, before the panel animation finishes, so it
                    // already runs while "In" plays.
                    m_currentTime = m_timeLimit;

                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.StartQuiz:
                // Stays in StartQuiz until the panel's "In" animation has stopped.
                if (!m_animPanel.IsPlaying("In"))
                {
                    // TimeScale変更
                    TimeScaleController.I.UpdateSetting(false);

                    PlayQuestionTextAnimation();
                    m_AnswerRoot.SetActive(true);
                    // The collider is switched on whenever it is another member's turn; Answer
                    // keeps it in step with IsMyTurn every frame.
                    if(!IsMyTurn())
                    {
                        m_Collider.SetActive(true);
                    }

                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.Answer:
                {
                    // Both are called every frame; PlayCountDownSE does nothing once its loops
                    // have started.
                    PlayCountDownSE();
                    UpdateMemberIcon();

                    // 時間経過判定
                    var isTimeUp = UpdateQuizTime();
                    if(isTimeUp)
                    {
                        this.SetState((int)ActionState.SyncFinalAnswer);
                    }
                    else
                    {
                        if(IsMyTurn())
                        {
                            if(m_Collider.activeSelf)
                            {
                                m_Collider.SetActive(false);
                            }

                            if(m_MessageOther.activeSelf)
                            {
                                m_MessageOther.SetActive(false);
                            }

                            if(!m_MessageYou.activeSelf)
                            {
                                m_MessageYou.SetActive(true);
                            }
                        }
                        else
                        {
                            if(!m_Collider.activeSelf)
                            {
                                m_Collider.SetActive(true);
                            }

                            // ターンを取っている人物がいるか
                            var member = GetCurrentTurnMember();
                            if(member != null)
                            {
                                if(!m_MessageOther.activeSelf)
                                {
                                    m_MessageOther.SetActive(true);
                                }

                                if(m_MessageYou.activeSelf)
                                {
                                    m_MessageYou.SetActive(false);
                                }
                            }


                            // 部屋主か
                            var leaderID = QuizManager.I.GetLeaderIDWithoutLogOut();
                            long myMemberID = 0;
                            var ws = EL_Singleton<RaidManager>.I.GetWebSocket();
                            if(ws != null)
                            {
                                myMemberID = ws.GetMyID();
                            }

                            if(leaderID == myMemberID)
                            {
                                // 回答できないメンバーの代わりに自動で回答させる
                                var member2 = GetCurrentTurnMember();
                                if(member2 != null)
                                {
                                    // The matching member entries are read live from
                                    // MemberDataList. An entry whose possibleAnswer is false is
                                    // treated as unable to answer, and the leader picks for it.
                                    var memberData = EL_Singleton<RaidManager>.I.MemberDataList.Where(o => o.memberID == member2.MemberID);
                                    foreach(var data in memberData)
                                    {
                                        if(!data.possibleAnswer)
                                        {
                                            // まだ選ばれていない正解を優先して一つ選択する
                                            var select1 = m_AnswerItemList.Where(o => o.IsSelected == false && m_quizData.maCorrectIndexList.Contains(o.AnswerIndex));
                                            // The leader prefers the first item that is still
                                            // unselected and correct, and otherwise falls back to
                                            // the first item that is still unselected.
                                            // OnClickAnswerItem also sends the packet, so every
                                            // client sees the choice.
                                            var selectionItemList1 = select1.ToList();
                                            if(selectionItemList1.Count > 0)
                                            {
                                                OnClickAnswerItem( selectionItemList1[0] );
                                            }
                                            else
                                            {
                                                var select2 = m_AnswerItemList.Where(o => o.IsSelected == false);
                                                var selectionItemList2 = select2.ToList();
                                                if(selectionItemList2.Count > 0)
                                                {
                                                    OnClickAnswerItem( selectionItemList2[0] );
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        // Called every answer frame until the latch inside it fires.
                        ValidateScreenGrayOut();

                        // 回答終了判定
                        if(this.IsQuizEnd())
                        {
                            // Arms the 0.9-second wait that SyncFinalAnswer counts down before
                            // judging.
                            m_sceneEffectTimer = DEFAULT_FALLOUT_WAIT_TIME;
                            // Lights the cursors whose answers were correct and dims the rest.
                            ActiveCollectMember();
                            // The collider is switched off so no more input reaches the items
                            // after the fifth pick.
                            m_Collider.SetActive(false);
                            ForwardState();
                        }
                    }
                }
                break;

            case RaidQuizMultiAnswer.ActionState.SyncFinalAnswer:
                {
                    // Keeps the countdown sound going while the fallout wait runs.
                    PlayCountDownSE();

                    // m_sceneEffectTimer分待つ
                    m_sceneEffectTimer -= Time.deltaTime;
                    if(m_sceneEffectTimer > 0f)
                    {
                        break;
                    }

                    // TimeScale変更
                    TimeScaleController.I.UpdateSetting(true);

                    // Items whose indices are not in the correct list fall out, and the correct
                    // ones are collected. This runs whether or not the whole answer was right.
                    FinishAnswerItemAnimation();

                    ValidateScreenGrayOut();

                    // The loop handles are not reset to -1 here, so PlayCountDownSE never restarts
                    // the loops on this instance.
                    m_raidSound.StopSE(m_seHandleLoopCountDown);
                    m_raidSound.StopSE(m_seHandleLoopSlowBass);

                    m_raidSound.ResumeBgmVolume(1f);

                    m_raidSound.ChangeBgmPitch(1f, 0f);

                    // 正解かどうか判定
                    var isCorrect = this.CheckCorrectStatus();
                    if(isCorrect)
                    {
                        InvokeUIEffectCorrect();
                        this.SetQuizResult(RESULT.Correct);
                    }
                    else
                    {
                        InvokeUIEffectIncorrect();
                        this.SetQuizResult(RESULT.Incorrect);
                    }
                    
                    // Post waits for this "Out" clip before it restores the deck.
                    m_animPanel.Play("Out");
                    m_sceneEffectTimer = AFTER_SYNCANSWER_WAIT_TIME;
                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.PrepareResult:
                {
                    // m_sceneEffectTimer分待つ
                    m_sceneEffectTimer -= Time.deltaTime;
                    if(m_sceneEffectTimer > 0f)
                    {
                        break;
                    }

                    // Puts the enemies, camera, map effects and member animations back to normal
                    // speed.
                    SetupDeltaRate(1.0f );

                    DetachCustomBlur();

                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.Adjust:
                {
                    // Spスタート演出終わるまで待つ
                    if(m_raidEnemy.IsPlayingSpAtkStartAnimation())
                    {
                        break;
                    }

                    // 正解かどうか判定
                    var isCorrect = this.CheckCorrectStatus();
                    if(isCorrect)
                    {
                        m_raidEnemy.RequestActionSpAtkCorrect(true);
                        RequestActionOtherEnemysSpAtkCorrect();
                    }
                    else
                    {
                        m_raidEnemy.RequestActionSpAtkIncorrect(true);
                        RequestActionOtherEnemysSpAtkIncorrect();
                        // On an incorrect result the deck is quickly raised to a partial Y of -50.
                        // Post then moves it fully back to the saved position.
                        ShowDeck(DECK_INCORRECT_LOCALPOS_Y, 0.1f, "dummy");
                    }

                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.Post:
                {
                    // パネルのOutアニメーション再生中
                    if(m_animPanel.IsPlaying("Out"))
                    {
                        break;
                    }

                    // 正解エフェクト再生中
                    if(IsPlayingAnswerEffect())
                    {
                        break;
                    }

                    if(m_raidEnemy.IsPlayingPostSpAtkEnemyMotion())
                    {
                        break;
                    }

                    // 正解かどうか判定
                    var isCorrect = this.CheckCorrectStatus();
                    // Idle always follows an incorrect result. After a correct result it follows
                    // only when m_isEnableIdleMotion allows it.
                    if(!isCorrect || m_isEnableIdleMotion)
                    {
                        m_raidEnemy.PlayAnimation(RaidEnemy.AnimationType.Idle);
                        RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType.Idle);
                    }

                    // The deck returns to the Y saved by HideDeck over 0.2 seconds. Its completion
                    // callback sets m_isShowAnswerWindow, which WaitingShowWindow waits for.
                    ShowDeck(m_backupDeckPosition.y, 0.2f, "OnCompleteShowDeck");
                    m_window.SetActive(false);

                    RaidManager rm = EL_Singleton<RaidManager>.GetInstance();
                    // Clears both shared sync lists so the next quiz starts its own
                    // synchronization from scratch.
                    rm.ClearQuizChangeCharaAnswerSyncList();
                    rm.ResetStartQteSyncList();

                    ForwardState();
                }
                break;

            case RaidQuizMultiAnswer.ActionState.WaitingShowWindow:
                {
                    // ウィンドウ出すまで待つ
                    if(!m_isShowAnswerWindow)
                    {
                        break;
                    }

                    // Ends the Main function, so Update stops calling Func_Main.
                    FinishFunction();
                }
                break;
        
        }
    }

    private bool CheckSyncStartQuiz()
    {
        // Returns true when there is no RaidManager. Otherwise it refreshes the start-sync list
        // and returns false while any entry is unfinished; an empty list counts as synced.
        var instance = EL_Singleton<RaidManager>.GetInstance();
        if(instance == null)
        {
            return true;
        }
        
        instance.UpdateStartQteSyncList();
        
        var syncList = instance.StartQteSyncList;
        foreach(var data in syncList)
        {
            if(!data.isFinish)
            {
                return false;
            }
        }
        
        return true;
    }

    private void PlayCountDownSE()
    {
        // The loops start only after the slow one-shot has stopped, and only once: the first call
        // that passes stores a handle other than -1.
        if(m_raidSound.IsPlayingSE(m_seHandleSlow))
        {
            return;
        }

        if(m_seHandleLoopCountDown != -1)
        {
            return;
        }

        m_seHandleLoopCountDown = m_raidSound.PlaySE( SoundManager.SE.RaidQuizCountDown, true, 0f );

        m_seHandleLoopSlowBass = m_raidSound.PlaySE( SoundManager.SE.RaidQuizSlowBass, true, 0.5f );
    }

    private void AttachCustomBlur()
    {
        // The blur is added only when post effects are enabled, a battle camera exists and the
        // shader is found. Otherwise m_customBlur stays null, which also keeps
        // ValidateScreenGrayOut from doing anything.
        if(!m_isValidPostEffect)
        {
            return;
        }
        
        var mainCamera = EL_Singleton<GameManager>.I.BattleCamera;
        if(mainCamera != null)
        {
            var shader = Shader.Find("Raid/MotionBlur");
            if(shader != null)
            {
                var blur   = mainCamera.gameObject.AddComponent<RaidQuizEffectBlur>();
                if(blur != null)
                {
                    blur.shader = shader;
                }
                
                m_customBlur  = blur;
            }
        }
    }

    private void DetachCustomBlur()
    {
        // Called from PrepareResult and from OnDestroy; it does nothing when no blur was attached.
        if(m_customBlur != null)
        {
            Destroy(m_customBlur);
        }
    }
        

    private void ValidateScreenGrayOut(float grayOutRate = 1f)
    {
        // Fires once: when the main enemy's current animation is at least 98% through, or its
        // special-attack start animation is no longer playing. It needs the blur component, sets
        // its gray-out rate (1 by default) and triggers a white flash.
        if(m_isRequestedScreenGrayout)
        {
            return;
        }

        if(!m_isValidPostEffect)
        {
            return;
        }

        if(m_raidEnemy.NormalizedNowAnimationLength >= SCREEN_GRAYOUT_START_RATE ||
           !m_raidEnemy.IsPlayingSpAtkStartAnimation())
        {
            if(m_customBlur != null)
            {
                m_customBlur.grayOutRate = grayOutRate;

                InvokeScreenFlash();
                m_isRequestedScreenGrayout = true;
            }
        }
    }

    private void InvokeScreenFlash()
    {
        // Instantiates a fade plane from Resources under the GUI controller and asks its fader for
        // a white flash, passing three timing values.
        GameObject fadePlaneGO = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/InternalFadePlane"));
        Transform transform = fadePlaneGO.transform;
        transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
        transform.localPosition = new Vector3(0f, 0f, 560f);
        transform.localRotation = Quaternion.identity;
        var fader = fadePlaneGO.GetComponent<RaidInternalFader>();
        fader.RequestStartEffect(Color.white, 0.2f, 0.1f, 0.2f);
    }


    private bool UpdateQuizTime()
    {
        bool isTimeUp = false;
        // Worked example with a 10-second limit and 4 seconds elapsed: 6 remain, the text reads
        // "6.00", and the X scale is 6 / 10 * 300 / 16 = 11.25. At zero the time is clamped so the
        // bar and text stop at empty.
        m_currentTime -= Time.unscaledDeltaTime;
        if(m_currentTime <= 0f)
        {
            m_currentTime = 0f;
            isTimeUp      = true;
        }

        m_timeDigit.Text = m_currentTime.ToString("f2");
        m_spriteTimeBar.width = DEFAULT_TIMEBAR_WIDTH;
        m_timeBar.transform.localScale = new Vector3(m_currentTime / m_timeLimit * SPRITE_TIMEBAR_WIDTH/DEFAULT_TIMEBAR_WIDTH, 1f, 1f);

        return isTimeUp;
    }

    private void SetupDeltaRate(float rate)
    {
        // Ignores rates that are not positive and caps the rest at 1. For example, 1.5 becomes 1
        // and 0.05 is used as given.
        if(rate <= 0f)
        {
            return;
        }

        rate = Mathf.Min(rate, 1.0f);

        if(m_raidEnemy != null)
        {
            // The other enemies are updated only inside this check, so they keep their rate when
            // the main enemy is null.
            m_raidEnemy.SetupDeltaTimeRate(rate);
            SetupOtherEnemysDeltaTimeRate(rate);
        }

        if(m_cameraController != null)
        {
            m_cameraController.SetAnimationSpeed(rate);
        }

        var mapInstance = EL_Singleton<BattleField>.GetInstance();
        if(mapInstance != null)
        {
            mapInstance.CurrentRaidMap.SetEffectDeltaRate(rate);
        }

        var quizInstance = EL_Singleton<QuizManager>.GetInstance();
        if(quizInstance != null)
        {
            quizInstance.SetRaidMemberAnimationRate(rate);
        }
    }

    #region UIEffect Matter

    // 特殊クイズ開始時にボスの上に出る「CHANCE」UIのエフェクト
    private void InvokeUIEffectSpQuizStartLabel()
    {
        // Shows the chance effect on the main enemy and plays the flash sound; without a main
        // enemy it does nothing.
        var obj = m_raidEnemy;
        if(obj == null)
        {
            return;
        }

        obj.InvokeCounterChanceUIEffect();
        m_raidSound.PlaySE( SoundManager.SE.RaidQuizFlash, false, 0f );
    }

    // 正解した場合のUIエフェクト
    private void InvokeUIEffectCorrect()
    {
        // The speed is set before activation so the clip starts at 1.2 times speed.
        SetUIEffectAnimationSpeed(m_effectCorrect.animation, UI_EFFECT_ANIMATION_SPEED);
        m_effectCorrect.SetActive(true);
        m_effectCorrect.animation.Play();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    // 不正解の場合のUIエフェクト
    private void InvokeUIEffectIncorrect()
    {
        // Mirrors the correct effect, using the incorrect object and the NG sound.
        SetUIEffectAnimationSpeed(m_effectIncorrect.animation, UI_EFFECT_ANIMATION_SPEED);
        m_effectIncorrect.SetActive(true);
        m_effectIncorrect.animation.Play();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    private void SetUIEffectAnimationSpeed(Animation anim, float speed)
    {
        // Enumerating an Animation yields its AnimationStates, so every clip on it gets the same
        // speed.
        if(anim != null)
        {
            foreach(AnimationState state in anim)
            {
                state.speed = speed;
            }
        }
    }

    private bool IsPlayingAnswerEffect()
    {
        // Only one of the two effects is activated per quiz, so whichever is active decides the
        // result; with neither active it returns false.
        if(m_effectCorrect.activeSelf)
        {
            return m_effectCorrect.animation.isPlaying;
        }

        if(m_effectIncorrect.activeSelf)
        {
            return m_effectIncorrect.animation.isPlaying;
        }

        return false;
    }

    #endregion

    private bool CheckCorrectStatus()
    {
        // Worked example: with 5 selected items, one index outside maCorrectIndexList makes it
        // false. With 4 selected it is false whatever they are, and more than 5 correct picks
        // would still count as correct.
        bool isCorrect = true;

        // 選択内容を取得
        var selectItemArray = m_AnswerItemList.Where(o => o.IsSelected).ToArray();

        // 選択内容が５つ未満なら不正解
        if(selectItemArray.Length < CORRECT_WORD_MAX)
        {
            return false;
        }
        else
        {
            // 正誤判定
            foreach(var item in selectItemArray)
            {
                if(!m_quizData.maCorrectIndexList.Contains(item.AnswerIndex))
                {
                    isCorrect = false;
                    break;
                }
            }
        }

        return isCorrect;
    }

    private bool IsQuizEnd()
    {
        // Counts every selected item, whoever picked it, so remote and auto-answered picks count
        // too.
        var count = 0;
        foreach(var item in m_AnswerItemList)
        {
            if(item.IsSelected)
            {
                count++;
            }
        }

        return (count >= CORRECT_WORD_MAX);
    }

    private void SetupQuizData()
    {
        // Picks the entry at m_quizIndex from the coop multi-answer list and casts it to QuizData.
        var dataList = EL_Singleton<GameManager>.I.GetCoopMultiQuizDataList();

        var quizData = (QuizData)dataList[m_quizIndex];
        m_quizData = quizData;

        // Replaces the "@@" markers in the stored QuizData object itself with newlines, so the
        // list entry keeps the converted text for later use.
        quizData.text = quizData.text.Replace("@@", "\n");
    }

    private void InitializeDispObject()
    {
        InitializeMemberArea();

        InitializeAnswerArea();
    }

    private void InitializeMemberArea()
    {
        // Only members whose possibleAnswer is true get cursors. With none, the cursors are left
        // uninitialized.
        var memberDataArray = EL_Singleton<RaidManager>.I.MemberDataList.Where(o => o.possibleAnswer).ToArray();
        if(memberDataArray == null || memberDataArray.Length <= 0)
        {
            return;
        }

        // オブジェクトの初期化
        int currentTurn = 0;
        // Looks for the current-turn member in the filtered array; if absent, the rotation starts
        // at index 0.
        var memberId    = EL_Singleton<QuizManager>.I.GetCurrentTurnMemberID();
        for(var combIndex = 0; combIndex < memberDataArray.Length; combIndex++)
        {
            if(memberDataArray[combIndex].memberID == memberId)
            {
                currentTurn = combIndex;
            }
        }

        var myMemberID = EL_Singleton<RaidManager>.I.GetWebSocket().GetMyID();

        for(int i = 0; i < m_MemberCusorList.Length; i++)
        {
            var cursor  = m_MemberCusorList[i];
            // Fills the cursors in turn order, starting from the current member and wrapping with
            // the modulo. For example, members A, B, C with B current and 5 cursors give B, C, A,
            // B, C.
            var useIdx  = currentTurn % memberDataArray.Length;

            var remoteMemberID = memberDataArray[useIdx].memberID;
            var memberNumber = EL_Singleton<RaidManager>.I.GetRaidMemberNumber(remoteMemberID);
            cursor.Initialize( memberNumber,
                              remoteMemberID,
                              myMemberID == remoteMemberID);

            currentTurn++;
        }
    }

    private void UpdateMemberIcon()
    {
        // 見つけたターンがあるか
        bool isFind = false;
        // Highlights the cursor of the current member and dims all others. The turn list is shown
        // only when ActiveTurn reports true and the current member is this client.
        var currentMember = GetCurrentTurnMember();
        foreach(var memberIcon in m_MemberCusorList)
        {
            if(currentMember != null && currentMember == memberIcon)
            {
                isFind = currentMember.ActiveTurn();
            }
            else
            {
                memberIcon.DeactiveTurn();
            }
        }

        if(isFind)
        {
            var memberId   = currentMember.MemberID;

            var webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
            if(webSocket != null && currentMember.MemberID == webSocket.GetMyID())
            {
                EL_Singleton<QuizManager>.I.ShowTurnList(memberId, true);
            }
        }
    }

    private void ActiveCollectMember()
    {
        // Called once the answers are complete. It highlights the cursors whose chosen index is in
        // the correct list, so the players see who answered right.
        foreach(var memberIcon in m_MemberCusorList)
        {
            if(m_quizData.maCorrectIndexList.Contains(memberIcon.AnswerIndex))
            {
                memberIcon.ActiveTurn();
            }
            else
            {
                memberIcon.DeactiveTurn();
            }
        }
    }

    private void InitializeAnswerArea()
    {
        // 回答用アイテム
        for(var i = 0; i < m_AnswerItemList.Length; i++)
        {
            // Item i gets answer string i and AnswerIndex i, so maAnswerList needs at least as
            // many entries as there are items.
            var str = m_quizData.maAnswerList[i];
            m_AnswerItemList[i].Initialize(str, i, OnClickAnswerItem);

        }

        // The answers stay hidden until StartQuiz shows them after the panel's "In" animation.
        m_AnswerRoot.SetActive(false);
    }

    private void OnClickAnswerItem(RaidQuizMultiAnswerItem item)
    {
        // Clicks are ignored outside the Answer state, and also when every cursor has already
        // answered.
        if( GameState != ((int)ActionState.Answer) )
        {
            return;
        }

        var member = GetCurrentTurnMember();
        if(member == null)
        {
            return;
        }

        // Marks the current cursor first, which also moves the turn to the next unanswered cursor,
        // then selects the item tinted with that member's raid number and sends the choice.
        member.Answer(item.AnswerIndex);
        int memberNumber = EL_Singleton<RaidManager>.I.GetRaidMemberNumber(member.MemberID);
        item.Select(memberNumber);
        
        // 回答内容を送信
        SendAnswerPacket(item.AnswerIndex, member.MemberID);
    }

    private void FinishAnswerItemAnimation()
    {
        // The delete sound plays once if at least one item falls, not once per item.
        bool isPlayFallEffectSE = false;
        foreach(var item in m_AnswerItemList)
        {
            if(!m_quizData.maCorrectIndexList.Contains(item.AnswerIndex))
            {
                item.FallOutAnimation();
                isPlayFallEffectSE = true;
            }
            else
            {
                item.Collect();
            }
        }

        if(isPlayFallEffectSE)
        {
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.QuizDelete, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    private RaidQuizMemberCusor GetCurrentTurnMember()
    {
        // Turn order is the cursor array order: the first cursor with a negative AnswerIndex owns
        // the turn, and null means every cursor has answered.
        foreach(var memberIcon in m_MemberCusorList)
        {
            if(memberIcon.AnswerIndex < 0)
            {
                return memberIcon;
            }
        }

        return null;
    }

    private bool IsMyTurn()
    {
        // False when no turn is pending or no websocket exists; otherwise it compares the turn
        // owner's ID with this client's ID.
        var member = GetCurrentTurnMember();
        if(member == null)
        {
            return false;
        }

        var webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket == null)
        {
            return false;
        }

        return member.MemberID == webSocket.GetMyID();
    }

    private void HideDeck()
    {
        DeckManager _deckManager = EL_Singleton<DeckManager>.GetInstance();

        // The position is saved before the tween starts, so Post can move the deck back to it.
        m_backupDeckPosition = _deckManager.transform.localPosition;

        Card drawCard = EL_Singleton<DeckManager>.GetInstance().GetEscapeCard();
        if(drawCard != null)
        {
            // The escape card is hidden by scaling it to zero.
            drawCard.transform.localScale = Vector3.zero;
        }

        // Tweens the deck down to -550 and calls OnCompleteHideDeck on this object when it
        // arrives.
        iTween.MoveTo(_deckManager.gameObject, iTween.Hash(
            new object[]
            {
                "y", DECK_HIDE_LOCALPOS_Y,
                "islocal", true,
                "time", BGM_FADEOUT_VOLUME,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "OnCompleteHideDeck",
                "oncompletetarget", this.gameObject
            }));
    }

    private void OnCompleteHideDeck()
    {
        var instance = EL_Singleton<QuizManager>.GetInstance();
        if(instance != null)
        {
            instance.HideAnswerWindow();
        }
    }

    private void ShowDeck(float moveLocalPosY, float finishTime, string callBackMoveComplete = "dummy")
    {
        DeckManager _deckManager = EL_Singleton<DeckManager>.GetInstance();
        // Tweens the deck to the given local Y; iTween then calls the named method on this object.
        iTween.MoveTo(_deckManager.gameObject, iTween.Hash(
            new object[]
            {
                "y", moveLocalPosY,
                "islocal", true,
                "time", finishTime,
                "oncomplete", callBackMoveComplete,
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.linear
            }));
    }

    private void OnCompleteShowDeck()
    {
        var instance = EL_Singleton<QuizManager>.GetInstance();
        if(instance != null)
        {
            // Sets the flag that lets WaitingShowWindow finish the function.
            instance.ShowAnswerWindow();
        }

        m_isShowAnswerWindow = true;
    }

    /// <summary>
    /// 問題文のアニメーション再生
    /// string.Substringで調整するので、一文字ずつ追加されるだけのアニメーション
    /// </summary>
    private void PlayQuestionTextAnimation()
    {
        // Tweens a float from 0 to the text length over length times 0.05 seconds; for example, 40
        // characters take 2 seconds. OnUpdateText receives each value.
        string bufString = m_quizData.text;

        iTween.ValueTo(this.gameObject, iTween.Hash(
            new object[]
            {
                "from", 0,
                "to", bufString.Length,
                "time", bufString.Length * DEFAULT_SLOW_RATE,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnUpdateText",
            }));
    }
    
    /// <summary>
    /// 問題文の更新　PlayQuestionTextAnimationから呼ばれる
    /// </summary>
    /// <param name="val">Value.</param>
    private void OnUpdateText(float val)
    {
        // The cast truncates, so for example 12.7 shows the first 12 characters, and the full text
        // appears once the tween reaches its end value.
        m_questionText.Text = m_quizData.text.Substring(0, (int)val);
    }

    private void RequestActionOtherEnemysSpAtkStart()
    {
        // Each of these helpers returns early when there are no other enemies, and skips dead ones
        // or ones without a controller. The false argument they pass differs from the true passed
        // for the main enemy.
        if(!IsValidRaidOtherEnemysArray())
        {
            return;
        }

        for(int i = 0; i < m_raidOtherEnemys.Length; i++)
        {
            RaidEnemy raidEnemyCtrl = null;
            if(TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidEnemyCtrl))
            {
                raidEnemyCtrl.RequestActionSpAtkStart(false);
            }
        }
    }

    private void RequestActionOtherEnemysSpAtkCorrect()
    {
        if(!IsValidRaidOtherEnemysArray())
        {
            return;
        }

        for(int i = 0; i < m_raidOtherEnemys.Length; i++)
        {
            RaidEnemy raidEnemyCtrl = null;
            if(TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidEnemyCtrl))
            {
                raidEnemyCtrl.RequestActionSpAtkCorrect(false);
            }
        }
    }

    private void RequestActionOtherEnemysSpAtkIncorrect()
    {
        if(!IsValidRaidOtherEnemysArray())
        {
            return;
        }

        for(int i = 0; i < m_raidOtherEnemys.Length; i++)
        {
            RaidEnemy raidEnemyCtrl = null;
            if(TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidEnemyCtrl))
            {
                raidEnemyCtrl.RequestActionSpAtkIncorrect(false);
            }
        }
    }

    private void RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType animType)
    {
        if(!IsValidRaidOtherEnemysArray())
        {
            return;
        }

        for(int i = 0; i < m_raidOtherEnemys.Length; i++)
        {
            RaidEnemy raidEnemyCtrl = null;
            if(TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidEnemyCtrl))
            {
                raidEnemyCtrl.PlayAnimation(animType);
            }
        }
    }

    private void SetupOtherEnemysDeltaTimeRate(float rate)
    {
        if(!IsValidRaidOtherEnemysArray())
        {
            return;
        }
    
        for(int i = 0; i < m_raidOtherEnemys.Length; i++)
        {
            RaidEnemy raidEnemyCtrl = null;
            if(TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidEnemyCtrl))
            {
                raidEnemyCtrl.SetupDeltaTimeRate(rate);
            }
        }
    }

    private bool IsValidRaidOtherEnemysArray()
    {
        // Treats a null array and an empty array alike.
        if(m_raidOtherEnemys == null || m_raidOtherEnemys.Length <= 0)
        {
            return false;
        }

        return true;
    }

    private bool TryGetRaidEnemyController(Enemy enemy, out RaidEnemy raidCtl)
    {
        // raidCtl is null whenever this returns false, so callers only use it on true.
        raidCtl = null;

        if(enemy == null)
        {
            return false;
        }

        if(enemy.IsRaidEnemyDead())
        {
            return false;
        }

        raidCtl = enemy.RaidEnemyCtrl;
        if(raidCtl == null)
        {
            return false;
        }

        return true;
    }

    private void SetQuizResult(RESULT result)
    {
        // Written only in SyncFinalAnswer, with Correct or Incorrect.
        m_quizResult = result;
    }

    public RESULT GetQuizResult()
    {
        // Returns None until SyncFinalAnswer has judged.
        return m_quizResult;
    }
}
