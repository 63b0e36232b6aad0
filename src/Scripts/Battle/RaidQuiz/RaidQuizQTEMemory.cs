/*
 * Runs a cooperative memory quiz during a raid special attack: each round shows a random sequence
 * of arrow effects, and the player must repeat it on the arrow buttons before the round's time
 * runs out. Func_Main drives a state machine over ActionState that repeats the loop of question
 * display, answer, correct or incorrect, and the enemy loop motion until m_totalTime expires or
 * the shared score reaches the threshold early. Each answer adds or removes points in
 * m_currentCorrectParam and sends the running total over the raid web socket. Totals from other
 * members arrive through OnReceiveYesNoAnswerData into m_memberDataList. The gauge and the final
 * result both come from CalcResultCorrectParam, and the ending waits for every still-connected
 * member's final answer before playing the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaidQuizQTEMemory : RaidQuizQTEBase {
    /// <summary>
    /// States of Func_Main, cast to int for SetState and GameState. Transitions set by SetState in
    /// this class run MotionWait, LoopWait, DisplayWindow, StartQuiz, then Correct or InCorrect,
    /// AnswerPost, NextQuiz and back to LoopWait, and TimeUp to SyncFinalAnswer. The remaining
    /// steps are left through ForwardState.
    /// </summary>
    public enum ActionState
    {
        None = 0,
        SyncWait,           //同期待ち
        Init,               //初期化
        MotionWait,         //モーション終了待ち
        DisplayWindow,      //ウィンドウ表示
        StartQuiz,          //クイズ開始
        Answer,             //回答
        Correct,            //正解
        InCorrect,          //不正解
        NextQuiz,           //次の問題
        AnswerPost,         //回答後待機
        LoopWait,           //ループ後待機
        TimeUp,             //時間切れ
        SyncFinalAnswer,    //同席者の最終回答を待つ
        PrepareResult,      //結果演出 準備
        Adjust,             //結果待機
        Post,               //画面を閉じる
        WaitingShowWindow,  //カードの表示を待つ
    };

    /// <summary>
    /// Settings for one question. m_currentQuizIndex picks the entry; it moves forward only after a
    /// correct answer and is held on the last entry once the list is used up, so the final entry
    /// repeats.
    /// </summary>
    public class MemoryQuizData
    {
        public float quizTime;         //回答可能時間
        public int   length;           //クイズ長

        public float displayTime;      //矢印の表示時間
        public float intervalTime;     //矢印の表示間隔
        
        public int   correctPoint;     //正解時のポイント
        public int   incorrectPoint;   //不正解時のポイント

        public int   effectDamageValue;  //正解時の演出に与えるダメージ量

        public string quizText;       //問題テキスト
    }

    /// <summary>
    /// Values double as indexes into m_arrowObjectList and are compared with EX2D_Button.ButtonID
    /// in OnPressArrow. The serialized arrow list and the button IDs must therefore follow this UP,
    /// DOWN, LEFT, RIGHT order.
    /// </summary>
    enum ARROW_INDEX
    {
        UP = 0,
        DOWN,
        LEFT,
        RIGHT,
    };

    /// <summary>
    /// Local copy of one member's quiz state: the last point total reported, whether they logged
    /// out, and whether their final answer has arrived. Entries are created in InitializeMemberArea
    /// and changed only through UpdateParam.
    /// </summary>
    private class RaidQuizMemberData
    {
        private long m_memberId;
        public long   memberId{ get{ return m_memberId; } }      //メンバーが変更させる対象ID
        
        private int   m_internalParam;
        public int internalParam{ get{ return m_internalParam; } } //メンバーの内部的なパラメーター

        private bool m_isMe;
        public bool isMe{ get { return m_isMe; } }

        private bool m_isLogOut;
        public bool isLogOut{ get{ return m_isLogOut; } }

        private bool m_isFianlAnsered;
        public bool isFianlAnsered{ get { return m_isFianlAnsered; } }

        public RaidQuizMemberData(long _memberId, bool _isMe)
        {
            m_memberId = _memberId;
            m_isMe = _isMe;
        }

        /// <summary>
        /// While logged in, only the final-answer flag follows the argument. A logout marks the
        /// member both logged out and final-answered, so CheckReceiveMemberFinalAnswer stops
        /// waiting for them. In every case m_internalParam ends equal to param, so logout callers
        /// pass 0. isCorrect is not stored.
        /// </summary>
        public void UpdateParam(
                int param,
                bool isCorrect, 
                bool _isFinalAnswered,
                bool _isLogOut = false){
            if(_isLogOut == false){
                m_isFianlAnsered = _isFinalAnswered;
            }
            else{
                m_internalParam = 0;
                m_isLogOut = true;
                m_isFianlAnsered = true;
            }

            m_internalParam = param;
        }
    };

    /// <summary>
    /// Target alpha of m_fadeSprite while the arrows are shown; PlayFade returns it to 0
    /// afterwards.
    /// </summary>
    private const float MASK_FADE_ALPHA = 0.7148f;               //フェイド時のマスクのアルファ値
    /// <summary>
    /// Divided by DEFAULT_ANIMTION_TIMESCALE in PlayCorrect and PlayIncorrect, so Correct and
    /// InCorrect last 1 / 2 = 0.5 seconds of unscaled time.
    /// </summary>
    private const float DEFAULT_CORRECT_ANIMTION_TIME = 1f;      //正解演出の流れ
    private const float DEFAULT_ANIMTION_TIMESCALE = 2f;         //UIアニメーションの進行度

    [SerializeField]
    private exSprite                        m_fadeSprite;               //フェードする
    [SerializeField]
    private List<GameObject>                m_arrowObjectList;          //カードの矢印
    [SerializeField]
    GameObject                              m_MemberListRoot;           //メンバーリストのルート

    /// <summary>
    /// Filled once in InitializeMemberArea with the members logged in at that time. Members who log
    /// out later stay in the list but are skipped when summing and when waiting for final answers.
    /// </summary>
    private List<RaidQuizMemberData>        m_memberDataList = new List<RaidQuizMemberData>();
    private RaidQuizQTEMemoryGauge          m_gaugeCtl;                 //ゲージ管理
    private int                             m_currentQuizIndex;         //クイズの現在インデックス
    private List<MemoryQuizData>            m_memoryQuizDataList;       //クイズの情報
    /// <summary>
    /// Arrow IDs pressed so far this round. OnPressArrow only appends presses that match
    /// m_quizIndexData at the same position.
    /// </summary>
    private List<int>                       m_answerIndexData;          //回答の情報
    /// <summary>
    /// Random arrow sequence for the current round, rebuilt by CreateMemoryQuizData each time a
    /// question is shown.
    /// </summary>
    private List<int>                       m_quizIndexData;           //問題の情報
    /// <summary>
    /// Set when a correct or incorrect enemy motion starts and cleared by that motion's end
    /// callback; AnswerPost waits for it.
    /// </summary>
    private bool                            m_isPlayingAnsweredMotion;  //回答後のモーションを再生中
    /// <summary>
    /// Which of the four enemy loop motions plays next, from 0 to 3.
    /// </summary>
    private int                             m_currentPlayLoopIndex;     //現在の再生位置
    private GameObject                      m_arrowEffectObj;           //矢印エフェクト
    /// <summary>
    /// False while the question text and arrows are being shown. It becomes true only at the end of
    /// _PlayQuestionButtonAnimation, so neither Answer nor OnPressArrow accepts input before then.
    /// </summary>
    private bool                            m_isAllowAnswer;            //回答可能か
    private int                             m_correctThreshold;         //正解閾値
    /// <summary>
    /// Local player's running total, never below 0. This total is what gets sent, not the
    /// per-answer change.
    /// </summary>
    private int                             m_currentCorrectParam;      //現在の正解値パラメーター
    /// <summary>
    /// Time left for the whole quiz in seconds, counted down by UpdateTime. It is separate from the
    /// per-question m_currentTime and m_timeLimit.
    /// </summary>
    private float                           m_totalTime;                //回答可能時間
    private int                             m_uiShowFrame;              //UIの開始遅れフレーム数
    /// <summary>
    /// Set by the first PlayQuestionTextAnimation and cleared when UpdateTime reports time up.
    /// </summary>
    private bool                            m_isStartCountDownTotalTime;//タイマーを始めるか
    private bool                            m_isPlayQuizTextAnim;       //クイズの問題文アニメーションを再生中か
    /// <summary>
    /// Read only by the early-result check in Func_Main, so that check moves to TimeUp at most
    /// once.
    /// </summary>
    private bool                            m_isAlreadySetTimeUp;       //時間切れ処理に移行済みか
    /// <summary>
    /// Kept so Func_Main can stop the arrow display when time runs out mid-sequence.
    /// </summary>
    private Coroutine                       m_arrowButtonEffectCoroutine;//矢印演出のコルーチン

    private static readonly string          ARROW_EFFECT_PATH = "Prefabs/Battle/RaidBattle/RaidBrainQte/Effect/ArrowEffect";

    /// <summary>
    /// Local position of the gauge under m_MemberListRoot.
    /// </summary>
    private static readonly Vector3         GAUGE_UI_POSITION = new Vector3( 21f, -20f, 0f);

    /// <summary>
    /// Destroys the raid sound object and clears the socket's quiz callback, so later messages no
    /// longer reach OnReceiveYesNoAnswerData on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if(m_raidSound != null){
            Destroy(m_raidSound.gameObject);
            m_raidSound = null;
        }

        RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null){
            webSocket.OnRaidQuizYesNoData = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Loaded once here; InstantiateArrowEffect instantiates a copy for every shown or pressed
        // arrow.
        m_arrowEffectObj = Resources.Load(ARROW_EFFECT_PATH) as GameObject;
    }

    /// <summary>
    /// Stores the question list and times, and lets the base start the QTE with the full time
    /// limit. It then repositions the UI, hooks the web socket so other members' answers arrive
    /// through OnReceiveYesNoAnswerData, and starts in SyncWait. quizDataList needs at least one
    /// entry, since PlayQuestionTextAnimation indexes into it.
    /// </summary>
    public void RequestMain(
            Enemy enemy,
            Enemy[] otherEnemys,
            int  timeLimit,
            int  uiShowFrame,
            List<MemoryQuizData> quizDataList,
            bool isChangeBgmPitch,
            bool isValidPostEffect,
            bool isEnableIdleMotion,
            int  correctThreshold)
    {
        m_totalTime = timeLimit;
        m_memoryQuizDataList = quizDataList;               //問題情報をセット
        m_uiShowFrame = uiShowFrame;

        base.RequestMain(enemy, otherEnemys, 0f, 100f, timeLimit, 0, isChangeBgmPitch, isValidPostEffect, isEnableIdleMotion);

        InitializeDispObject();

        m_correctThreshold = correctThreshold;

        RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null){
            webSocket.OnRaidQuizYesNoData = OnReceiveYesNoAnswerData;
        }

        RequestFunction((int)ActionState.SyncWait);
    }

    protected override void Update ()
    {
        base.Update();
    }

    protected override void Func_Main()
    {
        RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
        
        QuizManager manager = EL_Singleton<QuizManager>.GetInstance();
        // Logout flags are refreshed every frame, so a member who drops is marked final-answered
        // and stops blocking SyncFinalAnswer.
        if(manager != null) {
            manager.CheckLogoutStatusForCoopQuiz();
            UpdateMemberLogOut();
        }

        //クイズ時間計測開始
        if(m_isStartCountDownTotalTime){
            // Once the first question is shown, the overall timer runs in every state. When it
            // expires, any running arrow coroutine is stopped and the quiz jumps to TimeUp,
            // whatever step it was in.
            bool isTimeUp = UpdateTime();
            if(isTimeUp){
                m_isStartCountDownTotalTime = false;
                m_isAlreadySetTimeUp = true;
                SetState((int)ActionState.TimeUp);
                
                if(m_arrowButtonEffectCoroutine != null){
                    StopCoroutine(m_arrowButtonEffectCoroutine);
                    m_arrowButtonEffectCoroutine = null;
                }
                return;
            }
        }

        // A Correct result can be set before time runs out: RefreshUIParam calls
        // CalcResultCorrectParam(false) on every gauge change, and that call sets Correct once the
        // threshold is reached. In the listed states this ends the quiz early. Other states keep
        // running until they reach one of these states or the timer expires.
        if(GetQuizResult() != RESULT.None && m_isAlreadySetTimeUp == false){
            //時間切れで結果に移行
            if( GameState == (int)ActionState.DisplayWindow ||
                GameState == (int)ActionState.StartQuiz     ||
                GameState == (int)ActionState.Answer        ||
                GameState == (int)ActionState.LoopWait      )
            {
                m_isAlreadySetTimeUp = true;
                SetState((int)ActionState.TimeUp);
                
                if(m_arrowButtonEffectCoroutine != null){
                    StopCoroutine(m_arrowButtonEffectCoroutine);
                    m_arrowButtonEffectCoroutine = null;
                }
                
                return;
            }
        }

        switch ((ActionState)GameState){
            case ActionState.SyncWait:
            {
                // Waits until every member is ready or this timer runs out, whichever comes first.
                // Both paths clear the sync list.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer <= 0f){
                    EL_Singleton<RaidManager>.I.ResetStartQteSyncList();
                    ForwardState();
                    return;
                }
                
                if(CheckSyncStartQuiz() == true){
                    EL_Singleton<RaidManager>.I.ResetStartQteSyncList();
                    ForwardState();
                    return;
                }
            }break;
            
            //初期化
            case ActionState.Init:
            {
                // Runs once. It hides the deck, starts the label and the special attack motions,
                // builds the member list and gauge, and then hands over to MotionWait.
                HideDeck();

                InvokeUIEffectSpQuizStartLabel();

                // SP攻撃演出
                m_raidEnemy.RequestActionSpAtkStart(true);
                RequestActionOtherEnemysSpAtkStart();
                
                // Must run before StartGaugeAnimation, which uses the m_gaugeCtl created here.
                InitializeMemberArea();

                StartGaugeAnimation(m_uiShowFrame);

                SetState((int)ActionState.MotionWait);
                return;
            }
            
            //起動モーション再生待機
            case ActionState.MotionWait:
            {
                if(m_raidEnemy.IsPlayingSpAtkStartYesNoEnemyMotion()){
                    break;
                }
                
                // After the start motion, the enemy loop motions begin and keep cycling behind
                // every question.
                SetState((int)ActionState.LoopWait);
                PlayLoopMotion();
                return;
            }
            
            //ウィンドウ表示待機
            case ActionState.DisplayWindow:
            {
                // The 0.5 s set in LoopWait passes before the window opens.
                // PlayQuestionTextAnimation then picks the question, starts typing its text and
                // builds the arrow sequence.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }
                
                AttachCustomBlur();
                ActiveQuizUI(true);
                PlayQuestionTextAnimation();
                SetState((int)ActionState.StartQuiz);
                // BGM_CHANGE_PITCH_VALUE is used here as a delay in seconds before the arrows
                // start.
                m_sceneEffectTimer = BGM_CHANGE_PITCH_VALUE;
                return;
            }
            
            //クイズ開始
            case ActionState.StartQuiz:
            {
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }
                
                // The arrows wait for the panel's In animation, started in ActiveQuizUI, to
                // finish.
                if(m_animPanel.IsPlaying("In")){
                    break;
                }

                TimeScaleController.I.UpdateSetting(false);
                // The coroutine shows the arrows and only then sets m_isAllowAnswer.
                PlayQuestionButtonAnimation();
                ForwardState();
                return;
            }
            
            //回答待機
            case ActionState.Answer:
            {
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }

                if(m_isAllowAnswer == false){
                    break;
                }

                // The countdown sound and the per-question timer start only after all arrows have
                // been shown.
                PlayCountDownSE();

                UpdateQuizTime();
                // Running out of per-question time counts as an incorrect answer.
                bool isTimeUp = CheckTimeUp();
                if(isTimeUp == true)
                {
                    PlayIncorrect();
                    return;
                }

                // Wrong presses are handled at once in OnPressArrow, so reaching the full length
                // here normally means every press matched. CheckCorrectStatus still compares the
                // two lists.
                if(CheckAnswerFinish() == true)
                {
                    //正解
                    if(CheckCorrectStatus() == true)
                    {
                        PlayCorrect();
                    }
                    else
                    {
                        PlayIncorrect();
                    }
                }
                ValidateScreenGrayOut( 1f );
            }break;
            
            //正解
            case ActionState.Correct:
            {
                // Lasts the 0.5 s set in PlayCorrect. The enemy motion may still be playing;
                // AnswerPost waits for it.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer < 0f){
                    ResetUI();
                    SetState(( int )ActionState.AnswerPost);
                    return;
                }
            }break;
            
            //不正解
            case ActionState.InCorrect:
            {
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer < 0f){
                    ResetUI();
                    SetState((int)ActionState.AnswerPost);
                    return;
                }
            }break;
            
            //次の設問
            case ActionState.NextQuiz:
            {
                // Restarts the enemy loop motion before the next question, from an
                // m_currentPlayLoopIndex that the correct motion may have changed.
                SetState((int)ActionState.LoopWait);
                PlayLoopMotion();
                return;
            }
            
            //回答後待機
            case ActionState.AnswerPost:
            {
                // The timer already ran out in Correct or InCorrect, so this step mainly waits for
                // m_isPlayingAnsweredMotion to clear.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }

                if(m_isPlayingAnsweredMotion){
                    break;
                }

                SetupDeltaRate( 1f );
                ResetUI();
                SetState((int)ActionState.NextQuiz);
                return;
            }
            
            case ActionState.LoopWait:
            {
                if(m_raidEnemy.IsPlayingSpAtkStartYesNoEnemyMotion()){
                    break;
                }
                
                // Short pause before DisplayWindow opens the question window.
                m_sceneEffectTimer = 0.5f;
                SetState((int)ActionState.DisplayWindow);
                return;
            }
            
            //回答時間切れ
            case ActionState.TimeUp:
            {
                // m_sceneEffectTimer still holds whatever was left from the interrupted state, so
                // this wait varies. Afterwards the local total is sent with the final flag, and
                // the same flag goes to RefreshUIParam for the local member.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer < 0f){
                    UpdateMemberLogOut();
                    
                    m_animPanel.Play("Out");
                    ResetUI();
                    SendAnswerPacket(m_currentCorrectParam, false, true);
                    RefreshUIParam(-1, m_currentCorrectParam, false, true);
                
                    SetState((int)ActionState.SyncFinalAnswer);
                    return;
                }
            }break;

            //メンバーの回答を待つ
            case ActionState.SyncFinalAnswer:
            {
                // Waits until every member still logged in has a final answer. Members who log out
                // are marked final by UpdateMemberLogOut, so they do not block this step.
                if(CheckReceiveMemberFinalAnswer() == false){
                    break;
                }

                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }
            
                // Undoes UpdateSetting(false) from StartQuiz and restores BGM volume and pitch.
                TimeScaleController.I.UpdateSetting(true);
                ValidateScreenGrayOut( 1f );

                m_raidSound.ResumeBgmVolume( 1f );
                m_raidSound.ChangeBgmPitch( 1f, 0f );

                if(m_gaugeCtl != null){
                    m_gaugeCtl.StartFadeAnimation(0.5f, false);
                }

                m_sceneEffectTimer = 0.5f;
                ForwardState();
                return;
            }

            //結果演出 準備
            case ActionState.PrepareResult:
            {
                // The result is fixed only here: CalcResultCorrectParam(true) sets Correct or
                // Incorrect from every member's last total.
                m_sceneEffectTimer -= Time.unscaledDeltaTime;
                if(m_sceneEffectTimer > 0f){
                    break;
                }

                m_raidEnemy.RequestStopSpAtkMemoryLoop();
                
                CalcResultCorrectParam(true);
                DetachCustomBlur();
                ForwardState();
            }break;
            
            //結果待機
            case ActionState.Adjust:
            {
                // Plays the enemy result motion for the result just set in PrepareResult.
                RequestResultAction();
                ForwardState();
            }break;
            
            case ActionState.Post:
            {
                // Waits for the panel's Out animation and the enemy post motion before restoring
                // idle motions and the deck.
                if(m_animPanel.IsPlaying("Out")){
                    break;
                }

                if(m_raidEnemy.IsPlayingPostSpAtkEnemyMotion()){
                    break;
                }
                
                if(m_isEnableIdleMotion){
                    m_raidEnemy.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
                    RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType.Idle);
                }

                if(m_raidEnemy.isHideDeckAfterQte == false){
                    ShowDeck(m_backupDeckPosition.y, BGM_FADEOUT_VOLUME, "OnCompleteShowDeck");
                }

                m_window.SetActive(false);

                raidMgr.ResetStartQteSyncList();
                ForwardState();
            }break;
            
            case ActionState.WaitingShowWindow:
            {
                // Clears the enemy's QTE flags and ends this function.
                m_raidEnemy.isHideAnswerWindowResultMotion = false;
                m_raidEnemy.isHideDeckAfterQte = false;
                FinishFunction();
            }break;
        }
    }

    /// <summary>
    /// クイズの解答が完了したかを返却する
    /// </summary>
    private bool CheckAnswerFinish()
    {
        if(m_quizIndexData == null ||
           m_answerIndexData == null)
        {
            return false;
        }

        // Finished once as many answers as arrows have been given; for example, 3 arrows and 3
        // answers returns true. Returns false while either list is missing.
        if(m_quizIndexData.Count > m_answerIndexData.Count){
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when every answer given so far matches the arrow at the same position, so an empty
    /// answer list is true. More answers than arrows, or a missing list, gives false.
    /// </summary>
    private bool CheckAnswerHalfway()
    {
        if(m_quizIndexData == null ||
           m_answerIndexData == null)
        {
            return false;
        }

        for(int i = 0; i < m_answerIndexData.Count; ++i){
            if(m_quizIndexData.Count <= i){
                return false;
            }

            if(m_answerIndexData[i] != m_quizIndexData[i]){
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Correct only when both lists have the same length and match element by element. For example,
    /// arrows 2, 0, 3 with answers 2, 0, 3 is correct; answers 2, 0 is not.
    /// </summary>
    protected override bool CheckCorrectStatus()
    {
        if(m_quizIndexData == null ||
           m_answerIndexData == null)
        {
            return false;
        }

        if(m_quizIndexData.Count != m_answerIndexData.Count){
            return false;
        }

        for(int i = 0; i < m_quizIndexData.Count; ++i){
            if(m_quizIndexData[i] != m_answerIndexData[i]){
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// クイズ全体の時間を計測する
    /// </summary>
    private bool UpdateTime()
    {
        // Unscaled time is unaffected by Time.timeScale. The remaining value can fall below zero
        // on the last frame and is passed to the gauge as is.
        m_totalTime -= Time.unscaledDeltaTime;
        
        if(m_gaugeCtl != null){
            m_gaugeCtl.UpdateRemainTime(m_totalTime);
        }
        
        if(m_totalTime <= 0f){
            return true;
        }

        return false;
    }

    protected override void SetupQuizData()
    {
        // Only resets the question index; PlayQuestionTextAnimation builds the arrow sequence for
        // each question.
        m_currentQuizIndex = 0;
    }

    /// <summary>
    /// ウィンドウの初期表示時に移動するObjectの移動を行う
    /// </summary>
    /// <returns></returns>
    protected override void InitializeDispObject()
    {
        base.InitializeDispObject();

        //16:10端末の場合、初期位置を増減
        if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_10){
            // On 16:10 Android screens, the whole QTE and the member list root move to fixed
            // positions.
            gameObject.transform.localPosition =   new Vector3( 0f, 28f, -30f);
            m_MemberListRoot.transform.localPosition = new Vector3(-112f, 235f, -300f);
        }
    }


    private void Reset()
    {
        // Clears the question text typed by OnUpdateMemoryQuizText.
        m_questionText.Text = string.Empty;
    }

    private void CreateMemoryQuizData(int quizLength)
    {
        // Random.Range with int arguments excludes its upper bound, so each arrow is 0 to 3, one
        // of the four directions. A length of 0 gives empty lists, which CheckAnswerFinish treats
        // as already finished.
        m_answerIndexData = new List<int>(quizLength);
        m_quizIndexData = new List<int>(quizLength);

        for (int i = 0; i < quizLength; ++i){
            m_quizIndexData.Add(UnityEngine.Random.Range(((int)ARROW_INDEX.UP), ((int)ARROW_INDEX.RIGHT + 1)));
        }
    }

    protected override void PlayQuestionTextAnimation()
    {
        //クイズの残り時間のゲージ計測開始
        m_isStartCountDownTotalTime = true;

        // Keeps the index on the last entry once correct answers have moved past the end. For
        // example, with 3 entries an index of 3 becomes 2, so the last question repeats.
        if(m_currentQuizIndex >= m_memoryQuizDataList.Count){
            m_currentQuizIndex -= 1;
        }

        m_isAllowAnswer = false;
        
        string quizText = m_memoryQuizDataList[m_currentQuizIndex].quizText;

        if(!string.IsNullOrEmpty(quizText))
        {
            m_isPlayQuizTextAnim = true;
            
            quizText = quizText.Replace("@@", "\n");
            
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Greeting, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

            // The converted text is stored back into the entry. Later rounds on the same entry
            // skip the replacement, and each line break counts as one character when typing.
            m_memoryQuizDataList[m_currentQuizIndex].quizText = quizText;

            // Types the text at 0.1 s per character through OnUpdateMemoryQuizText; for example,
            // 20 characters take 2 s. The arrow coroutine waits this long plus 1 s.
            iTween.ValueTo(
                    gameObject,
                    iTween.Hash
                    (
                            "from", 0,
                            "to", quizText.Length,
                            "time", quizText.Length * 0.1f,
                            "easetype", iTween.EaseType.linear,
                            "onupdate", "OnUpdateMemoryQuizText"
                    )
            );
        }

        // Per-question time for the base countdown, separate from the overall m_totalTime.
        m_currentTime = m_memoryQuizDataList[m_currentQuizIndex].quizTime;
        m_timeLimit = m_memoryQuizDataList[m_currentQuizIndex].quizTime;
        
        CreateMemoryQuizData(m_memoryQuizDataList[m_currentQuizIndex].length);
        RefreshQuizTime();
    }

    protected void OnUpdateMemoryQuizText(float val)
    {
        // Receives the tween's float value and shows that many leading characters, truncated
        // toward zero.
        m_questionText.Text = m_memoryQuizDataList[m_currentQuizIndex].quizText.Substring(0, (int)val);
    }

    /// <summary>
    /// 矢印の登場演出を開始する
    /// </summary>
    private void PlayQuestionButtonAnimation()
    {
        m_arrowButtonEffectCoroutine = StartCoroutine(_PlayQuestionButtonAnimation());
    }

    private System.Collections.IEnumerator _PlayQuestionButtonAnimation()
    {
        // Waits for the typed text plus 1 s. It then dims the screen, spawns each arrow in order
        // spaced by intervalTime, each living for displayTime, clears the mask and allows input.
        // Every wait is multiplied by Time.rawTimeScale.
        if(m_isPlayQuizTextAnim) {
            yield return new WaitForSeconds((m_memoryQuizDataList[m_currentQuizIndex].quizText.Length * 0.1f + 1f) * Time.rawTimeScale);
            m_isPlayQuizTextAnim = false;
        }

        PlayFade(0.1f * Time.rawTimeScale, false);
        yield return new WaitForSeconds(0.1f * Time.rawTimeScale);

        MemoryQuizData currentQuiz =  m_memoryQuizDataList[m_currentQuizIndex];
        for (int i = 0; i < m_quizIndexData.Count; ++i)
        {
            InstantiateArrowEffect((ARROW_INDEX)m_quizIndexData[i], (currentQuiz.displayTime * Time.rawTimeScale), true);
            yield return new WaitForSeconds(currentQuiz.intervalTime * Time.rawTimeScale);
        }

        PlayFade(0.1f * Time.rawTimeScale, true);

        m_isAllowAnswer = true;
    }

    /// <summary>
    /// 敵のループモーションを再生する
    /// NOTE:1ループ4モーションあり
    /// </summary>
    private void PlayLoopMotion()
    {
        // Brings a large index back into range; for example, 5 from the correct motion becomes 5 %
        // 3 = 2. OnEndPerLoopMotion is passed as the end callback, so each loop motion requests
        // the next one.
        if(m_currentPlayLoopIndex > 3){
            m_currentPlayLoopIndex = m_currentPlayLoopIndex % 3;
        }
        
        m_raidEnemy.RequestActionSpAtkMemoryLoop( m_currentPlayLoopIndex, OnEndPerLoopMotion );
    }

    private void OnEndPerLoopMotion()
    {
        // Steps through 0, 1, 2, 3 and wraps to 0 after 3.
        m_currentPlayLoopIndex += 1;

        if(m_currentPlayLoopIndex > 3){
            m_currentPlayLoopIndex = 0;
        }

        PlayLoopMotion();
    }

    /// <summary>
    /// 敵の正解モーションを再生する
    /// </summary>
    /// <param name="onEnd">モーション終了時に呼ばれるコールバック</param>
    private float RequestCorrectMotion(int effectDamageValue, Action onEnd)
    {
        float retTime = 0f;
        
        m_raidEnemy.RequestStopSpAtkMemoryLoop();
        // The returned motion length lets PlayCorrect delay the gauge update. The enemy also
        // writes the loop index to resume from into m_currentPlayLoopIndex.
        retTime = m_raidEnemy.RequestActionSpAtkAnswerCorrect(effectDamageValue, onEnd, out m_currentPlayLoopIndex);
        
        return retTime;
    }

    /// <summary>
    /// 敵の不正解モーションを再生する
    /// </summary>
    /// <param name="onEnd">モーション終了時に呼ばれるコールバック</param>
    private void RequestIncorrectMotion(Action onEnd)
    {
        m_raidEnemy.RequestStopSpAtkMemoryLoop();
        m_raidEnemy.RequestActionSpAtkInCorrect(onEnd);
    }

    /// <summary>
    /// 結果モーションを再生する
    /// </summary>
    private void RequestResultAction()
    {
        if(GetQuizResult() == RESULT.Correct){
            m_raidEnemy.RequestActionSpAtkCorrect(true);
        }
        else{
            m_raidEnemy.RequestActionSpAtkIncorrect(true);
        }
    }

    /// <summary>
    /// クイズ画面の表示切替
    /// </summary>
    private void ActiveQuizUI(bool isActive)
    {
        m_uiPanel.SetActive(isActive);
        m_window.SetActive(isActive);
        
        //UIアニメーションを2倍速にする
        float timeScale = DEFAULT_ANIMTION_TIMESCALE;
        // Applies to every AnimationState, so In and Out both play at double speed.
        foreach(AnimationState ani in m_animPanel.animation){
            ani.speed = timeScale;
        }

        if(isActive){
            m_animPanel.Play("In");

            // Opening the window force-closes the battle UI's emote display.
            RaidBattleUI raidBattleUI = (RaidBattleUI)EL_Singleton<QuizManager>.I.GetRaidBattleUI();
            if(raidBattleUI != null){
                raidBattleUI.ForceCloseEmo();
            }
            
            return;
        }
        
        m_animPanel.Play("Out");
    }

    private void ResetUI()
    {
        // Hides both answer effects and closes the window with the Out animation.
        m_effectIncorrect.SetActive(false);
        m_effectCorrect.SetActive(false);
        ActiveQuizUI(false);
    }

    private void InitializeMemberArea()
    {
        List<RaidManager.RaidMemberCtrlData> memberDataList = EL_Singleton<RaidManager>.I.MemberDataList;
        for( int i = 0; i < memberDataList.Count; ++i )
        {
            // Members who are null or already logged out at this point get no entry and are never
            // counted.
            if( memberDataList[ i ] == null ) continue;
            
            if( memberDataList[ i ].isLogout == true ) {
                continue;
            }

            RaidQuizMemberData memberData = new RaidQuizMemberData( memberDataList[ i ].memberID, memberDataList[i].isMe );
            m_memberDataList.Add( memberData );
        }
        
        // The gauge is created hidden and shown later by _GaugeAnimation. It is set up with the
        // threshold and the full time limit.
        GameObject instantiateGo = Instantiate(Resources.Load( "Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEMemoryGauge") ) as GameObject;
        Transform instantiateTransform = instantiateGo.transform;
        instantiateTransform.parent = m_MemberListRoot.transform;
        Utils.InitTransform( instantiateTransform );
        instantiateTransform.localPosition = GAUGE_UI_POSITION;
        
        m_gaugeCtl = instantiateGo.GetComponent<RaidQuizQTEMemoryGauge>();
        m_gaugeCtl.Setup(m_correctThreshold, m_totalTime);
        m_gaugeCtl.gameObject.SetActive(false);
    }

    private void StartGaugeAnimation(int delayFrame)
    {
        StartCoroutine(_GaugeAnimation(delayFrame));
    }

    private System.Collections.IEnumerator _GaugeAnimation(int delayFrame)
    {
        // Treats delayFrame as frames at 30 per second; for example, 15 gives 0.5 s.
        yield return new WaitForSeconds(delayFrame / 30f);

        m_gaugeCtl.gameObject.SetActive(true);
        m_gaugeCtl.PlayStartAnimation();
    }

    /// <summary>
    /// memberId -1 stands for the local player. That entry is found by isMe and updated only inside
    /// the delayed callback, and only while it is not yet final-answered. Other members are matched
    /// by memberId and updated at once; an unknown id changes nothing. While the gauge is hidden,
    /// the local entry is not updated at all.
    /// </summary>
    private void RefreshUIParam(
        long memberId,
        int param,
        bool isCorrect,
        bool _isFinalAnswered,
        float refreshDelayTime = 0f,
        bool isLogOut = false)
    {
        bool _isMe = memberId == -1;
        
        RaidQuizMemberData myData = null;
        foreach( RaidQuizMemberData memberData in m_memberDataList )
        {
            if(_isMe == true && memberData.isMe){
                myData = memberData;
                break;
            }
            if( memberData.memberId != memberId ) continue;

            memberData.UpdateParam(param, isCorrect, _isFinalAnswered, isLogOut);
            break;
        }
        
        if(m_gaugeCtl != null){
            if(m_gaugeCtl.gameObject.activeSelf == true){
                StartCoroutine(Utils.WaitForSecondsCallback(refreshDelayTime, 
                        ()=>{
                            if(_isMe == true && myData.isFianlAnsered == false){
                                myData.UpdateParam(param, isCorrect, _isFinalAnswered);
                            }
                            // Recomputes the shared total, which can also set the Correct result
                            // that ends the quiz early in Func_Main.
                            m_gaugeCtl.UpdateParam(( float )CalcResultCorrectParam(false));
                        }));
            }
        }
    }

    protected override void InvokeUIEffectCorrect()
    {
        // Enters the Correct state before the base effect runs.
        SetState((int)ActionState.Correct);
        base.InvokeUIEffectCorrect();
    }
    
    protected void UpdateAnswerResult(bool isCorrect, float delayTime = 0f)
    {
        // A correct answer adds correctPoint and moves to the next entry. An incorrect one
        // subtracts incorrectPoint and keeps the entry. The total is clamped at 0; for example, 3
        // minus 5 gives 0.
        int correctParam = 0;
        if(isCorrect == false){
            correctParam = -m_memoryQuizDataList[m_currentQuizIndex].incorrectPoint;
        }
        else{
            correctParam = m_memoryQuizDataList[m_currentQuizIndex].correctPoint;
            m_currentQuizIndex += 1;
        }

        m_currentCorrectParam += correctParam;
        if(m_currentCorrectParam < 0){
            m_currentCorrectParam = 0;
        }

        //ポイントの増減を更新/反映する演出を再生する
        RefreshUIParam(-1, m_currentCorrectParam, isCorrect, false ,delayTime);

        // Sends the running total rather than the change, so receivers overwrite their copy.
        SendAnswerPacket(m_currentCorrectParam, isCorrect, false);
    }

    protected void SendAnswerPacket(int _currentParam, bool isCorrect, bool isFinalAnswer = false)
    {
        // Does nothing when no socket exists. The id sent is the socket's own member id.
        RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if(webSocket != null){
            long memberId = EL_Singleton<RaidManager>.I.GetWebSocket().GetMyID();
            webSocket.SendQuizYesNoAnser(_currentParam, isCorrect, memberId, isFinalAnswer);
        }
    }

    private void OnReceiveYesNoAnswerData(RaidWebSocket.CommonData common, RaidQuizYesNoData data)
    {
         // Integer flags equal to 1 become true before they are applied to the sender's entry.
         RefreshUIParam(data.memberId, data.correctParam, data.isCorrect == 1, data.finishFlag == 1);
    }

    private void UpdateMemberLogOut()
    {
        foreach(RaidManager.RaidMemberCtrlData c in EL_Singleton<RaidManager>.I.MemberDataList) {
            if(c == null) {
                continue;
            }

            // Each newly logged-out member is set to 0 points and marked final-answered once.
            // Entries already marked are skipped.
            if(c.isLogout) {
                foreach( RaidQuizMemberData memberData in m_memberDataList ) {
                    if(memberData.memberId == c.memberID && memberData.isLogOut == false) {
                        RefreshUIParam(c.memberID, 0, true, true, 0f, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 同席者の最終回答が返ってきているかを確認する
    /// </summary>
    /// <returns></returns>
    protected override bool CheckReceiveMemberFinalAnswer()
    {
        // True when every entry not logged out has its final flag set. An empty list, or one where
        // everyone has logged out, returns true at once.
        foreach( RaidQuizMemberData memberData in m_memberDataList ){
            if(memberData == null){
                continue;
            }

            if(memberData.isLogOut){
                continue;
            }

            if(memberData.isFianlAnsered == false){
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// カウントダウン音を止める
    /// </summary>
    private void StopCountDownSE()
    {
        m_raidSound.StopSE(m_seHandleLoopCountDown);
        m_raidSound.StopSE(m_seHandleLoopSlowBass);
        
        // Only the countdown handle is reset to -1; the slow bass handle keeps its value.
        m_seHandleLoopCountDown = -1;
    }

    /// <summary>
    /// 正解演出
    /// </summary>
    private void PlayCorrect()
    {
        //タイマー演出を止める
        StopCountDownSE();

        // Read before UpdateAnswerResult moves the index, so the damage value belongs to the
        // question just answered.
        int correctValue = m_memoryQuizDataList[m_currentQuizIndex].effectDamageValue;

        // 正解SE 再生
        m_effectCorrect.SetActive( true );
        m_effectCorrect.animation.Stop();

        float timeScale = DEFAULT_ANIMTION_TIMESCALE;
        foreach ( AnimationState ani in m_effectCorrect.animation ){
            ani.speed = timeScale;
        }
        
        m_effectCorrect.animation.Play();

        EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.OK_1, -1, false, false, true, OneShotSE.SE_TYPE.NORMAL );
        SetState((int)ActionState.Correct);
        // With the constants this gives 1 / 2 = 0.5 s.
        m_sceneEffectTimer = DEFAULT_CORRECT_ANIMTION_TIME / timeScale;
        m_isPlayingAnsweredMotion = true;

        float animationTime = RequestCorrectMotion( correctValue, 
                delegate(){
                    m_isPlayingAnsweredMotion = false;
                });
        
        // The gauge update waits for the length returned by the correct motion.
        UpdateAnswerResult(true, animationTime);
    }

    /// <summary>
    /// 不正解演出
    /// </summary>
    private void PlayIncorrect()
    {
        //タイマー演出を止める
        StopCountDownSE();
        
        // An incorrect answer keeps the index, so the next round reuses this entry's settings with
        // a new random sequence.
        UpdateAnswerResult(false, 0f);

        // 不正解SE 再生
        m_effectIncorrect.SetActive( true );
        m_effectIncorrect.animation.Stop();
        float timeScale = DEFAULT_ANIMTION_TIMESCALE;
        foreach ( AnimationState ani in m_effectIncorrect.animation ){
            ani.speed = timeScale;
        }
        
        m_effectIncorrect.animation.Play();

        EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.NG, -1, false, false, true, OneShotSE.SE_TYPE.NORMAL );
        SetState((int)ActionState.InCorrect);
        
        m_sceneEffectTimer = DEFAULT_CORRECT_ANIMTION_TIME / timeScale;
        m_isPlayingAnsweredMotion = true;
        RequestIncorrectMotion( delegate(){
            m_isPlayingAnsweredMotion = false;
        });
    }

    /// <summary>
    /// 結果の正解値を算出する
    /// </summary>
    private float CalcResultCorrectParam(bool setQuizResult)
    {
        // Sums the totals of members not logged out and scales them as if five members had played
        // when fewer did. For example, two members with 30 and 20 give 50 × 5 / 2 = 125. With no
        // active members the count is raised to 1 and the sum stays 0.
        float tmpTotalMemberParam = 0f;
        
        int count = 0;
        foreach( RaidQuizMemberData memberData in m_memberDataList)
        {
            if(memberData == null){
                continue;
            }

            if(memberData.isLogOut){
                continue;
            }

            count++;
            tmpTotalMemberParam += memberData.internalParam;
        }

        //1人~4人の場合は値を補正する
        if(count < 5){
            count = Mathf.Max(1, count);
            tmpTotalMemberParam *= (5f / ( float )count);
        }

        // The rounded-up sum is compared with m_correctThreshold; for example, a threshold of 125
        // is met by 124.2.
        bool isCorrect = Mathf.CeilToInt(tmpTotalMemberParam) >= m_correctThreshold;
        // A final call sets either result. A gauge refresh only ever sets Correct, so an unmet
        // threshold mid-quiz leaves the result as it was.
        if(setQuizResult == true)
        {
            SetQuizResult(isCorrect == false ? RESULT.Incorrect : RESULT.Correct);
        }
        else
        {
            if(isCorrect == true){
                SetQuizResult(RESULT.Correct);                
            }
        }

        // Returns the rounded-up, scaled total that the gauge displays.
        return Mathf.CeilToInt(tmpTotalMemberParam);
    }

    /// <summary>
    /// 画面全体の画面を隠す
    /// </summary>
    /// <param name="time">時間</param>
    private void PlayFade(float time, bool isFadeIn)
    {
        if(m_fadeSprite == null){
            return;
        }

        // Fading out tweens the mask from its current alpha to MASK_FADE_ALPHA. Fading in tweens
        // it to 0 and then hides the sprite in OnCompletFadeIn.
        m_fadeSprite.gameObject.SetActive(true);

        iTween.ValueTo(
                gameObject,
                iTween.Hash
                (
                        "from", m_fadeSprite.color.a,
                        "to", (!isFadeIn ? MASK_FADE_ALPHA : 0f),
                        "time", time,
                        "onupdate", "OnUpdateFadeValueTo",
                        "onupdatetarget", gameObject,
                        "oncompletetarget", gameObject,
                        "oncomplete", !isFadeIn ? "OnCompletFadeOut" : "OnCompletFadeIn"
                )
        );
    }
    
    /// <summary>
    /// フェードスプライトのアルファ値を更新する
    /// </summary>
    /// <param name="alpha"></param>
    private void OnUpdateFadeValueTo(float alpha)
    {
        // The colour stays black; only alpha follows the tween.
        Color alphaColor = new Color(0f, 0f, 0f, 1f);
        alphaColor.a = alpha;
        m_fadeSprite.color = alphaColor;
    }
    
    /// <summary>
    /// フェードイン完了時のプロセス
    /// </summary>
    private void OnCompletFadeIn()
    {
        m_fadeSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// フェードアウト完了時のプロセス
    /// </summary>
    private void OnCompletFadeOut()
    {
    }

    private void InstantiateArrowEffect(ARROW_INDEX index, float displayTime, bool isPlaySE)
    {
        // The effect copies the position and rotation of the arrow object for index, moved 150
        // units along negative z.
        Vector3 position = m_arrowObjectList[(int)index].transform.position;
        Quaternion rotation = m_arrowObjectList[(int)index].transform.rotation;

        GameObject effect = Instantiate(m_arrowEffectObj) as GameObject;
        effect.SetActive(false);

        effect.transform.position = position + (Vector3.back * 150f);
        effect.transform.rotation = rotation;

        PlayArrowEffect(effect, displayTime);
            
        if(isPlaySE){
            EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
        }
    }

    private void PlayArrowEffect(GameObject obj, float displayTime)
    {
        obj.SetActive(true);

        ParticleSystem[] particleSystems = obj.GetComponentsInChildren<ParticleSystem>(true);
        if(particleSystems != null){
            for(int i = 0; i < particleSystems.Length; ++i){
                // Every particle system, inactive ones included, gets displayTime as its lifetime.
                // The object is destroyed after the same time.
                particleSystems[i].startLifetime = displayTime;
                particleSystems[i].Play();
            }
        }
        
        GameObject.Destroy(obj, displayTime);
    }

    private void OnPressArrow(EX2D_Button button)
    {
        // Ignores input outside the Answer state or before the arrows have finished.
        if(button == null){
            return;
        }
        if(m_answerIndexData == null){
            return;
        }
        if(GameState != (int)ActionState.Answer){
            return;
        }
        if(m_isAllowAnswer == false){
            return;
        }
        
        //全ての問題が解ききれない状態で入力された
        int inputNum = m_answerIndexData.Count;
        // Pressing beyond the sequence length counts as incorrect.
        if(m_quizIndexData.Count <= inputNum){
            PlayIncorrect();
            return;
        }

        // The press must match the next expected arrow. For example, with arrows 2, 0, 3 and one
        // answer given, only button 0 is accepted; any mismatch ends the round as incorrect.
        if(m_quizIndexData[inputNum] != button.ButtonID){
            PlayIncorrect();
            return;
        }

        EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.OK_1, -1, false, false, true, OneShotSE.SE_TYPE.NORMAL );
        // Only matching presses are stored, so the answer list is always a correct prefix of the
        // sequence.
        m_answerIndexData.Add(button.ButtonID);
        InstantiateArrowEffect((ARROW_INDEX)button.ButtonID, 0.5f, false);
    }
};
