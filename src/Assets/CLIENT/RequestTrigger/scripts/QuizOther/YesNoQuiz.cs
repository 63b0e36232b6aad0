/*
 * Runs a series of true/false quiz questions as a per-frame state machine driven by the integer
 * state field. The flow goes from the panel intro, through a countdown and the answer check, to a
 * correct or incorrect animation and the closing of the panel. SetQuizData supplies the question
 * list and builds one key icon per question; Init hides the panel and stores the buttons' resting
 * positions, and Update then walks states 0, 1, 3 and 2. Button presses only record a choice in
 * m_selectButtonId, which the state-2 loop checks each frame, logging the outcome to the player
 * status and quest manager. After a correct answer with questions left, chained iTween callbacks
 * shrink and restore the buttons and finally set STATE_NEXTQUIZ; otherwise the panel plays "Out"
 * and isCollect records the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 〇×クイズ管理クラス
/// </summary>
public class YesNoQuizManager : TresureQuizBase
{
    /// <summary>
    /// Seconds counted down on m_timeSpawn with scaled deltaTime; INVOKE_STATE_TIME is the pause in
    /// state 3 before the answer clock starts.
    /// </summary>
    const float INVOKE_STATE_TIME = 0.5f;    // 初期状態キープ時間
    const float INCORRECT_STATE_TIME = 0.0f; // 不正解状態キープ時間
    const float CORRECT_TIME = 0.2f;         // 正解状態キープ時間

    /// <summary>
    /// PlayCollect divides this by the animation speed, so with questions left the wait is 1.0 /
    /// 2.0 = 0.5 s, and on the final question it stays 1.0 s.
    /// </summary>
    const float CORRECT_REMAINQUIZ_TIME = 1.0f;

    /// <summary>
    /// Wait in state 5 before the panel plays its "Out" animation.
    /// </summary>
    const float INCORRECT_TIME = 1.5f;       // 不正解状態キープ時間

    /// <summary>
    /// Returned by GetCorrectId when no answer can be read; it differs from 0 (no choice), MARU_ID
    /// and BATU_ID, so it never matches a selection.
    /// </summary>
    const int INVALID_ID = -1;               // 選択不可ID
    const int MARU_ID = 1;                   // 〇のID
    const int BATU_ID = 2;                   // ×のID

    const float INVOKE_SCALE_TIME = 0.5f;    // パネル拡大時間
    /// <summary>
    /// The reset step chains two 0.1 s tweens, shrink then grow, so the buttons need about 0.2 s
    /// before the next question appears.
    /// </summary>
    const float MOVE_BUTTON_TIME = 0.1f;     // 正解ボタン移動時間
    const float COLOR_BUTTON_TIME = 0.1f;    // 不正解ボタン変色時間
    const float RESET_BUTTON_TIME = 0.1f;    // ボタン縮小時間

    /// <summary>
    /// Replaces a timelimit of zero or less, which also keeps m_timeMax above zero for the time bar
    /// division.
    /// </summary>
    const float DEFAULT_QUIZ_LIMIT_TIME = 20.0f; // デフォルトのクイズ解答時間

    /// <summary>
    /// Speed given to every clip of the correct-answer animation when more questions follow,
    /// halving both the clip length and the wait.
    /// </summary>
    const float REMAIN_QUIZ_SEIKAI_TIMESCALE = 2.0f;    // 正解演出再生倍率

    /// <summary>
    /// SetupKeyIcon starts at -25 per extra icon, half this spacing, so the row of icons is centred
    /// on the root.
    /// </summary>
    const float KEY_OFFSET_X = 50f;          // キーアイコン表示オフセット

    // ステート
    public const int STATE_COLLECT_ANIMWAIT = 11;  // 正解演出終了待ち
    /// <summary>
    /// Left only through the tween callbacks ending in OnCompleteResetAnim; Update does nothing
    /// while here.
    /// </summary>
    public const int STATE_BUTTON_RESETWAIT = 12;  // ボタン初期位置リセット待ち
    /// <summary>
    /// Handled in a single frame: it advances to the next question and restarts the clock in state
    /// 2.
    /// </summary>
    public const int STATE_NEXTQUIZ         = 13;  // 次のクイズ

    // 回答不可ボタンの色
    readonly Color COLOR_ORANGE = new Color(1.0f, 0.8039216f, 0.34509805f, 1f);
    // 選択されていないボタンの色
    readonly Color COLOR_GREY = new Color(0.5f, 0.5f, 0.5f, 1f);

    // クイズエフェクトのパス
    readonly string PATH_PREFAB_CORRECT_EFFECT = "Prefabs/Quest/Quiz_YesNo/CorrectButtonEffect";
    /// <summary>
    /// The key icon prefab is expected to carry an Animation with the clip that OpenKeyIcon plays.
    /// </summary>
    readonly string PATH_PREFAB_KEYICON_OBJ = "Prefabs/Quest/Quiz_YesNo/KeyIcon";

    #region UI
    [SerializeField]
    private GameObject m_panel = null;
    [SerializeField]
    private SysFontText m_questionText = null; // クイズ文
    [SerializeField]
    private GameObject m_window = null; // 画面全体
    [SerializeField]
    private GameObject m_seikai = null; // 正解
    [SerializeField]
    private GameObject m_fuseikai = null; // 不正解

    [SerializeField]
    private SysFontText m_difficultyText = null; // 正答率
    [SerializeField]
    private SysFontText m_genreText = null; // ジャンル

    [SerializeField]
    private GameObject m_timeBar = null; // 時間
    [SerializeField]
    private exSprite m_timeBarExSprite = null; // 時間
    [SerializeField]
    private SysFontText m_timeDidit = null; // 時間

    [SerializeField]
    private BoxCollider m_maruButtonCollider = null;
    [SerializeField]
    private BoxCollider m_batuButtonCollider = null;
    [SerializeField]
    private exSpriteBorder m_maruButtonSprite = null;
    [SerializeField]
    private exSprite m_maruButtonMarkSprite = null;
    [SerializeField]
    private exSprite m_maruButtonHighLightSprite = null;
    [SerializeField]
    private exSpriteBorder m_batuButtonSprite = null;
    [SerializeField]
    private exSprite m_batuButtonMarkSprite = null;
    [SerializeField]
    private exSprite m_batuButtonHighLightSprite = null;

    // 4:3タブレットでは左右の余白にあたる部分に灰色の背景画像を貼る
    [SerializeField]
    private exSprite m_leftBGSprite = null;
    [SerializeField]
    private exSprite m_rightBGSprite = null;

    // キーアイコン
    [SerializeField]
    private Transform m_keyIconRoot = null; // ルート
    #endregion

    // Data
    private List<QuizData> m_quizDataList = null;
    // キーアイコン
    private List<GameObject> m_keyIconList = null;

    /// <summary>
    /// Seconds left, decreased with unscaled time and clamped at 0; m_timeMax keeps the full limit
    /// so UpdateTimeBar can draw the ratio.
    /// </summary>
    private float m_time;    // 解答時間
    private float m_timeMax; // 解答時間
    /// <summary>
    /// One countdown shared by states 3, 4, 5, 6 and STATE_COLLECT_ANIMWAIT; each state that starts
    /// a wait sets it, and the waiting state ends once it drops below zero.
    /// </summary>
    private float m_timeSpawn;

    private int m_nowQuizIndex = 0; // 現在何問目か
    /// <summary>
    /// 0 means nothing chosen yet, otherwise MARU_ID or BATU_ID; IsCorrect compares it with the id
    /// parsed from the current answer.
    /// </summary>
    private int m_selectButtonId = 0; // 選択中の回答ボタンのID

    /// <summary>
    /// When set, the next IsCorrect call replaces the selection with the correct id and clears the
    /// flag, so later calls in the same check still match.
    /// </summary>
    private bool m_isForceCorrect = false;

    // アニメーションで利用するためのインスタンス
    private Vector3 m_defaultMaruButtonPos;
    /// <summary>
    /// Resting positions are written back in OnCompleteCenterButtonScale after the correct-answer
    /// tween has moved the buttons.
    /// </summary>
    private Vector3 m_defaultBatuButtonPos;
    /// <summary>
    /// Holds the button moved to the centre on a correct answer; OnCompleteMoveButton parents the
    /// effect to it and RequestButtonResetAnim shrinks it.
    /// </summary>
    private GameObject m_tempCenterButtonObj = null;
    private GameObject m_tempCorrectEffectObj = null;
    private GameObject m_tempClearEffectObj = null;

    // 初期化
    public override void Init()
    {
        // Android4:3運用端末 (大型サブディスプレイについては3:2端末と同じ)
        if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3)
        {
            // Applies only to devices reported as 4:3, stretching the side background sprites over
            // the wider margins.
            AdjustWideTabletResolution();
        }

        m_panel.SetActive(false);
        m_window.SetActive(false);
        m_seikai.SetActive(false);
        m_fuseikai.SetActive(false);
        // The stopped state disables both button colliders and greys the time bar until state 3
        // finishes its wait.
        SetStopTime(true);

        Reset();

        // ボタン初期値を保存
        Vector3 maruPos = m_maruButtonSprite.transform.localPosition;
        // Captured before any tween moves the buttons, because the reset animation restores the
        // layout from these values.
        m_defaultMaruButtonPos = new Vector3(maruPos.x, maruPos.y, maruPos.z);
        Vector3 batuPos = m_batuButtonSprite.transform.localPosition;
        m_defaultBatuButtonPos = new Vector3(batuPos.x, batuPos.y, batuPos.z);

        // State 0 makes the first Update build the time bar; if no list is set by the time state 1
        // runs, SetupNowQuizUI leaves the question text empty.
        state = 0;
    }

    // 初期化
    private void Reset()
    {
        // Clearing the choice keeps the state-2 check from carrying the previous answer into the
        // next question.
        m_selectButtonId = 0;

        // 空にする
        m_questionText.Text = string.Empty;
        m_difficultyText.Text = string.Empty;

        // ボタンの色は白に戻す
        SetMaruButtonColor(Color.white);
        // White undoes the grey and orange tint that OnUpdateColorButton may have applied.
        SetBatuButtonColor(Color.white);

        // エフェクト削除
        DestroyObj();
    }

    // インスタンスで保存したオブジェクトの削除
    private void DestroyObj()
    {
        if (m_tempCorrectEffectObj != null)
        {
            // Destroy takes effect at the end of the frame, so detaching first removes the effect
            // from its button at once.
            m_tempCorrectEffectObj.transform.parent = null;
            Destroy(m_tempCorrectEffectObj);
            m_tempCorrectEffectObj = null;
        }

        if (m_tempClearEffectObj != null)
        {
            m_tempClearEffectObj.transform.parent = null;
            Destroy(m_tempClearEffectObj);
            m_tempClearEffectObj = null;
        }
    }

    // 後始末
    private void Release()
    {
        // Run from state 6 after the panel's "Out" animation has started; it drops the effect
        // objects and the key icon references.
        DestroyObj();

        if(m_keyIconList != null)
        {
            m_keyIconList.Clear();
            m_keyIconList = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Numeric states run 0, 1, 3, then 2; state 2 leaves to 5 on a wrong answer or timeout, or
        // to STATE_COLLECT_ANIMWAIT on a correct one; 4 and 5 lead to 6 and then 7, which has no
        // case here.
        switch(state)
        {
        case 0: // INIT
            InitTimeBar();
            state = 1;
            break;

        case 1: // INVOKE
            Invoke();
            // Gives the "In" animation and the 0.5 s window scale-up time to play before the clock
            // starts.
            m_timeSpawn = INVOKE_STATE_TIME;
            state = 3;
            break;

        case 3://wait
            {
                m_timeSpawn -= Time.deltaTime;
                if (m_timeSpawn < 0)
                {
                    // The limit is read only now, so the countdown starts after the intro rather
                    // than when the panel appears.
                    m_timeMax = GetLimitTime();
                    m_time = m_timeMax;
                    SetStopTime(false);
                    state = 2;
                }
            }
            break;

        case 2: // CONTROL
            // On timeout UpdateQuizTime has already called PlayIncorrect and returns true, so
            // CheckCorrect is skipped and no quiz log entry is made. While time remains,
            // CheckCorrect runs every frame and acts once a button has been chosen.
            if (! UpdateQuizTime())
            {
                CheckCorrect();
            }
            // Two decimals, e.g. 12.3456 s shows as "12.35".
            m_timeDidit.Text = m_time.ToString("f2");
            UpdateTimeBar();
            break;
        case 4: //finish collect
            {
                // Reached from STATE_COLLECT_ANIMWAIT on the last question with CORRECT_TIME set,
                // a 0.2 s pause before closing.
                m_timeSpawn -= Time.deltaTime;
                if (m_timeSpawn < 0)
                {
                    // m_timeSpawn is already below zero here, so state 6 releases on the following
                    // frame.
                    state = 6;
                    m_panel.animation.Play("Out");
                    m_window.SetActive(false);
                    isCollect = true;
                }
            }
            break;
        case 5: //finish uncollect
            {
                m_timeSpawn -= Time.deltaTime;
                if (m_timeSpawn < 0)
                {
                    // Zeroing it makes state 6 end after a single frame's deltaTime.
                    m_timeSpawn = 0.0f;
                    state = 6;
                    m_panel.animation.Play("Out");
                    m_window.SetActive(false);
                    isCollect = false;
                }
            }
            break;
        case 6: //wait
            {
                m_timeSpawn -= Time.deltaTime;
                if (m_timeSpawn < 0)
                {
                    // No case handles state 7, so the machine stops; isCollect, set in state 4 or
                    // 5, carries the result.
                    Release();
                    state = 7;
                }
            }
            break;
        case STATE_MENU: // リタイアポップアップ待機
            {
                // While the popup is open during answering, the clock keeps running; if it runs
                // out, PlayIncorrect moves state to 5.
                if(state_bk == 2)
                {
                    UpdateQuizTime();
                }

                // リタイアボタンポップアップの終了を確認
                IQuestMenu questMenu = m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
                // If the menu component does not implement IQuestMenu the cast gives null, neither
                // branch runs and the state keeps waiting.
                if (questMenu != null && questMenu.CheckRetired())
                {
                    // Retiring leaves the quiz: the treasure box is destroyed and the scene
                    // changes, to battle loading in a tournament and to the quest map otherwise.
                    state = STATE_RETIRE;
                    // 宝箱インスタンスの削除（続けて新しい宝箱を生成するため）
                    EL_Singleton<QuestManager>.GetInstance().DestroyTreasureBox();
                    // 再度クイズを呼ぶため、遷移させる
                    if (EL_Singleton<GameManager>.GetInstance().IsTournament()){
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.BattleLoad);
					} else {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST_MAP);
					}
                }
                else if (questMenu != null && questMenu.CheckCancelRetired())
                {
                    // Cancelling restores the state saved before the popup, e.g. 2, so answering
                    // resumes with the remaining time.
                    state = state_bk;

                    // メニュー削除
                    Destroy(m_QuestMenu);
                    m_QuestMenu = null;
                }
            }
            break;

        // 正解演出終了待ち
        case YesNoQuizManager.STATE_COLLECT_ANIMWAIT:
            m_timeSpawn -= Time.deltaTime;
            if (m_timeSpawn < 0.0f)
            {
                // m_nowQuizIndex still points at the question just answered; with 3 questions at
                // index 1, two remain, so the box animation and button reset run.
                if (IsRemainQuiz())
                {
                    // 宝箱の演出時間分待ってからクイズボタン初期化して次のクイズに移行する
                    PlayTreasureBoxCorrectAnim();
                    // The reset chain ends in OnCompleteResetAnim setting STATE_NEXTQUIZ, so the
                    // resetwait case only parks the machine.
                    RequestButtonResetAnim();
                    state = STATE_BUTTON_RESETWAIT;
                }
                else
                {
                    // 最終クイズなので宝箱生成
                    state = 4;
                    m_timeSpawn = CORRECT_TIME;
                }
            }
            break;
        // ボタン初期位置リセット待ち
        case YesNoQuizManager.STATE_BUTTON_RESETWAIT:
            // Tween Complete Wait.
            break;
        // 次のクイズ
        case YesNoQuizManager.STATE_NEXTQUIZ:
            // The index advances before the limit is read, so GetLimitTime returns the new
            // question's limit.
            SetupNextQuiz();
            m_timeMax = GetLimitTime();
            m_time = m_timeMax;
            SetStopTime(false);
            state = 2;
            break;
        }
    }

    // 時間の初期化
    private void InitTimeBar()
    {
        m_timeBarExSprite.width = 16;
        // 18.75 is the x scale of a full bar; UpdateTimeBar multiplies it by the fraction of time
        // left.
        m_timeBar.transform.localScale = new Vector3(18.75f, 1f, 1f);
    }
    private void UpdateTimeBar()
    {
        m_timeBarExSprite.width = 16;
        // Example: 5 s left of 20 gives 0.25 × 18.75 = 4.6875. m_timeMax comes from GetLimitTime
        // and is never zero.
        m_timeBar.transform.localScale = new Vector3((m_time/m_timeMax) * 18.75f, 1f, 1f);
    }

    // クイズの時間制限
    private bool UpdateQuizTime()
    {
        bool isTimeEnd = false;

        // Unscaled time keeps the countdown independent of Time.timeScale, while the wait states
        // use scaled deltaTime.
        m_time -= Time.unscaledDeltaTime;
        if(m_time < 0f)
        {
            m_time = 0f;
            PlayIncorrect();
            isTimeEnd = true;
        }

        return isTimeEnd;
    }

    // クイズデータの受け取り
    public override void SetQuizData (List<QuizData> quizDataList)
    {
        // A null or empty list is ignored, leaving any earlier list and index in place and
        // creating no key icons.
        if (quizDataList == null || quizDataList.Count == 0)
            return;

        m_quizDataList = quizDataList;
        for (int i = 0; i <m_quizDataList.Count ; i++) {
            // "@@" in question text marks a line break and is turned into a newline once here,
            // before any display.
            m_quizDataList [i].text = m_quizDataList [i].text.Replace ("@@", "\n");
        }
        // Restarts at the first question; Invoke draws it later.
        m_nowQuizIndex = 0;

        // 最初のUI更新は初期化タイミングですることにした

        // キーアイコン作成
        SetupKeyIcon();
    }

    // 正誤判定、成績保存、次へ表示
    private void CheckCorrect ()
    {
        // SaveResult runs first because IsCorrect may consume m_isForceCorrect; the second
        // IsCorrect call then sees the selection already set to the correct id.
        SaveResult ();
        if(IsCorrect() == true)
        {
            PlayCollect();
        }
        else
        {
            // With no choice yet nothing happens and the state stays 2, so the check repeats next
            // frame.
            if(m_selectButtonId != 0)
            {
                PlayIncorrect();
            }

        }
    }
    // 正誤判定、成績保存
    private void SaveResult ()
    {
        // Result 1 is logged for a correct answer and 0 for a wrong one; with no selection nothing
        // is logged.
        if (IsCorrect() == true)
        {
            QuizData quizData = GetNowQuizData ();
            if (quizData != null) {
                QuizLogData quizLogData = new QuizLogData (AbstractNetworkAction.userId, quizData.id, quizData.type, quizData.genreId, 1);
                PlayersStatus.GetInstance ().quizLog.Add (quizLogData);
            }

            // 3問目正解
            if (GetRemainQuizNum () <= 1)
            {
                // GetRemainQuizNum of 1 or less means the current question is the last, e.g. index
                // 2 of 3; only then is a success entry for step currentStep - 1 added, while a
                // wrong answer adds a failure entry on any question.
                TreasureResultData treasureResult = new TreasureResultData (EL_Singleton <QuestManager>.GetInstance ().currentStep - 1, 1); //data remark
                EL_Singleton <QuestManager>.GetInstance ().treasureArrayList.Add (treasureResult); //送信用の宝箱模様
                PlayersStatus.GetInstance ().SaveAllPlayerStatus (false);
            }
        }
        else
        {
            if (m_selectButtonId != 0)
            {
                QuizData quizData = GetNowQuizData ();
                if (quizData != null)
                {
                    QuizLogData quizLogData = new QuizLogData (AbstractNetworkAction.userId, quizData.id, quizData.type, quizData.genreId, 0);
                    PlayersStatus.GetInstance ().quizLog.Add (quizLogData);

                    TreasureResultData treasureResult = new TreasureResultData (EL_Singleton <QuestManager>.GetInstance ().currentStep - 1, 0); //data remark
                    EL_Singleton <QuestManager>.GetInstance ().treasureArrayList.Add (treasureResult); //送信用の宝箱模様
                    PlayersStatus.GetInstance ().SaveAllPlayerStatus (false);
                }
            }
        }
    }

    // 正解時のアニメーション
    private void PlayCollect()
    {
        // Stopping first disables the buttons, so no further presses change m_selectButtonId
        // during the animations.
        SetStopTime(true);

        RequestCorrectMoveButtonAnim();

        m_seikai.SetActive(true);
        m_seikai.animation.Stop();
        float timeScale = 1.0f;
        if(IsRemainQuiz())
        {
            timeScale = REMAIN_QUIZ_SEIKAI_TIMESCALE;
        }

        // Iterating an Animation yields each AnimationState, so every clip gets the chosen speed.
        foreach(AnimationState stt in m_seikai.animation)
        {
            stt.speed = timeScale;
        }
        m_seikai.animation.Play();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1);
        state = STATE_COLLECT_ANIMWAIT;
        // Example: with questions left, 1.0 / 2.0 = 0.5 s in STATE_COLLECT_ANIMWAIT. OpenKeyIcon
        // then runs while m_nowQuizIndex still points at the answered question, so the matching
        // key opens.
        m_timeSpawn = CORRECT_REMAINQUIZ_TIME / timeScale;

        // 必ずCollect開始時に呼ぶ
        OpenKeyIcon(m_nowQuizIndex);
    }

    // 不正解時のアニメーション
    private void PlayIncorrect()
    {
        // Called both for a wrong choice and from UpdateQuizTime on timeout, when m_selectButtonId
        // is still 0.
        SetStopTime(true);
        RequestIncorrectButtonAnim();

        // State 5 waits INCORRECT_TIME (1.5 s) and then closes the panel with isCollect false, so
        // one wrong answer ends the set.
        state = 5;
        m_fuseikai.SetActive(true);
        m_fuseikai.animation.Stop ();
        m_fuseikai.animation.Play ();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
        m_timeSpawn = INCORRECT_TIME;

        // 前問答えてからタイトル→バトルと戻ってきて直後のクイズ表示で回答した時は
        // デバッグメニューが表示されているのでここで、「アイテムGET、ダイアログ削除」する処理が必要なので追加。
        if(   m_QuestMenu != null
           && EL_Singleton<DialogManager>.GetInstance() != null
           && EL_Singleton<DialogManager>.GetInstance().GetDialog() != null)
        {            
            // Each null check guards the next call; the dialog is closed only when a quest menu
            // exists and a dialog is open.
            EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
        }
    }

    // 正解か
    private bool IsCorrect ()
    {
        // 強制的に正解処理
        if (m_isForceCorrect)
        {
            m_selectButtonId = GetCorrectId();
            m_isForceCorrect = false;
            return true;
        }

        // GetCorrectId gives -1 for a missing or unparsable answer and 0 means no choice, so
        // without a press this is false.
        if (m_selectButtonId == GetCorrectId ())
            return true;
        else
            return false;
    }

    // 正解のボタンIDを取得。見つからなければINVALID_ID。
    private int GetCorrectId()
    {
        int correctId = INVALID_ID;

        QuizData quizData = GetNowQuizData();

        if (quizData != null)
        {
            // answer[0] holds the correct button id as text, e.g. "1" for MARU_ID; TryParse sets
            // correctId to 0 on failure, hence the reset to INVALID_ID.
            if(int.TryParse(quizData.answer[0], out correctId) == false)
            {
                correctId = INVALID_ID;
            }
        }
        return correctId;
    }

    // 表示時のアニメーション
    private void Invoke ()
    {
        m_panel.SetActive (true);
        // The texts are filled before the panel animates in, so the first question is visible as
        // it appears.
        SetupNowQuizUI (); // 最初の問題描画

        m_panel.animation.Play("In");
        m_window.SetActive(true);
        // スケールアップからはじめる
        m_window.transform.localScale = new Vector3(1f, 0f, 1f);

        // The window starts with y scale 0 and grows to 1 over INVOKE_SCALE_TIME; stopping first
        // keeps a leftover tween from fighting the new one.
        iTween.Stop(m_window.gameObject);
        iTween.ScaleTo(m_window.gameObject
                       , iTween.Hash(
                           "y" ,1.0f , "time" , INVOKE_SCALE_TIME
                       ));
    }

    // 画面描画
    private void SetupNowQuizUI ()
    {
        QuizData quizData = GetNowQuizData ();
        if (quizData != null) {
            // Example: an answerRatio of 45 shows as the localised label followed by ":45%".
            m_difficultyText.Text = GameString.GetString ("QUIZ_DIFFCULTY") + ":" + quizData.answerRatio.ToString () + "%";
            m_questionText.Text = quizData.text;
        }
    }

    // 次のクイズ問題へ移行
    private void SetupNextQuiz ()
    {
        m_nowQuizIndex ++;
        // Clears the previous choice, texts, colours and effects before the new question is drawn.
        Reset ();
        SetupNowQuizUI (); // 次の問題描画
    }

    // 現在のクイズデータを取得
    private QuizData GetNowQuizData ()
    {
        QuizData quizData = null;
        // Null past the end of the list or before SetQuizData; callers then skip their UI or use
        // defaults.
        if (m_quizDataList != null && m_nowQuizIndex < m_quizDataList.Count) {
            quizData = m_quizDataList [m_nowQuizIndex];
        }
        return quizData;
    }

    // この問検の制限時間
    private float GetLimitTime()
    {
        float limitTime = 0f;
        QuizData quizData = GetNowQuizData();

        if (quizData != null)
        {
            limitTime = quizData.timelimit;
        }

        // 0以下は不許可。暫定対応でデフォルトの20秒固定。
        if(limitTime <= 0)
        {
            // Example: a timelimit of 0 or -5 becomes 20 s; 15 stays 15.
            limitTime = DEFAULT_QUIZ_LIMIT_TIME;
        }

        return limitTime;
    }



    // ボタンが押された
    private void OnPressedAnswer(EX2D_Button _button)
    {
        // Presses during the intro, the animations or the menu are dropped.
        if (state != 2)//判断中以外はだめ
        {
            return;
        }

        // Matched by GameObject name, so the buttons must be named exactly "ButtonMaru" and
        // "ButtonBatu"; any other name leaves the choice unchanged.
        switch (_button.name)
        {
        case "ButtonMaru":
            {
                m_selectButtonId = MARU_ID;
            }
            break;
        case "ButtonBatu":
            {
                m_selectButtonId = BATU_ID;
            }
            break;
        default:
            {
                break;
            }
        }
    }


    // ボタン有効/無効
    private void SetButtonEnable(bool enable)
    {
        // Disabling the colliders blocks presses; a null collider is skipped.
        if (m_maruButtonCollider != null)
        {
            m_maruButtonCollider.enabled = enable;
        }

        if (m_batuButtonCollider != null)
        {
            m_batuButtonCollider.enabled = enable;
        }
    }

    // 時間カラー
    private void SetTimeBarColor(bool enable)
    {
        if (enable)
        {
            m_timeBarExSprite.color = Color.white;
        }
        else
        {
            m_timeBarExSprite.color = COLOR_GREY;
        }

    }

    // リマインクイズ数取得関数
    private int GetRemainQuizNum ()
    {
        int num = 0;

        if (   m_quizDataList != null
            && m_quizDataList.Count != 0)
        {
            // Counts the current question too: 3 questions at index 0 gives 3, at index 2 gives 1.
            num = m_quizDataList.Count - m_nowQuizIndex;
        }

        return num;
    }

    // 次のクイズ問題があるか
    private bool IsRemainQuiz ()
    {
        bool isRemain = false;

        // More than one remaining means at least one question follows the current one.
        if (GetRemainQuizNum () > 1)
        {
            isRemain = true;
        }

        return isRemain;
    }



    // ボタンの正解アニメ要求
    private void RequestCorrectMoveButtonAnim()
    {
        // Called only after a correct answer, so the chosen button moves to the centre and the
        // other drops; any other id starts no tween.
        switch(m_selectButtonId)
        {
        case BATU_ID:
            SetMoveTween(m_batuButtonSprite.gameObject, m_maruButtonSprite.gameObject);
            break;
        case MARU_ID:
            SetMoveTween(m_maruButtonSprite.gameObject, m_batuButtonSprite.gameObject);
            break;
        }
    }

    // ボタンの不正解アニメ要求
    private void RequestIncorrectButtonAnim()
    {
        SetColorTween();
    }

    // 正解ボタン移動Tween設定
    private void SetMoveTween(GameObject center, GameObject down)
    {
        // Stored so the completion callback and the later reset know which button holds the
        // effect.
        m_tempCenterButtonObj = center;

        iTween.Stop(center);
        // Only the centre tween reports completion; both last MOVE_BUTTON_TIME, so they finish
        // together, x 0 being the local centre and y -400 sending the other button down.
        iTween.MoveTo(center
                       , iTween.Hash(
                            "x" , 0f , "time" , MOVE_BUTTON_TIME , "isLocal" , true ,
                            "easeType", iTween.EaseType.easeInQuad,
                            "oncomplete" , "OnCompleteMoveButton", "oncompletetarget", gameObject
                     ));
        iTween.Stop(down);
        iTween.MoveTo(down
                       , iTween.Hash(
                           "y" , -400f , "time" , MOVE_BUTTON_TIME , "isLocal" , true ,
                           "easeType", iTween.EaseType.easeInQuad
                     ));
    }



    // 正解時の移動処理Completeで呼ばれる
    private void OnCompleteMoveButton()
    {
        // Called by iTween through the oncomplete name on this object; DestroyObj removes the
        // effect later.
        m_tempCorrectEffectObj = GameObject.Instantiate(Resources.Load(PATH_PREFAB_CORRECT_EFFECT)) as GameObject;
        m_tempCorrectEffectObj.transform.parent = m_tempCenterButtonObj.transform;
        // z -3 draws the effect in front of the button.
        m_tempCorrectEffectObj.transform.localPosition = new Vector3(0, 0, -3);
        m_tempCorrectEffectObj.transform.localScale = Vector3.one;
    }

    // 不正解ボタンの変色、変形関数
    private void SetColorTween()
    {
        // Stops any button tweens, then tweens a value on this object from 0 to 1, passing each
        // step to OnUpdateColorButton.
        iTween.Stop(m_maruButtonSprite.gameObject);
        iTween.Stop(m_batuButtonSprite.gameObject);
        iTween.ValueTo(gameObject
                        ,iTween.Hash("from", 0f,
                                     "to", 1f,
                                     "onupdate", "OnUpdateColorButton",
                                     "time", COLOR_BUTTON_TIME,
                                     "easeType", iTween.EaseType.easeInQuad
        ));
    }

    // 変色のUpdate関数
    private void OnUpdateColorButton(float value)
    {
        // The chosen button fades to grey and the other to orange; on timeout, with id 0, the else
        // branch greys ✕ and turns ○ orange. At 0.5 each colour is halfway from white.
        if (m_selectButtonId == MARU_ID)
        {
            SetMaruButtonColor(Color.Lerp(Color.white, COLOR_GREY, value));
            SetBatuButtonColor(Color.Lerp(Color.white, COLOR_ORANGE, value));
        }
        else
        {
            SetBatuButtonColor(Color.Lerp(Color.white, COLOR_GREY, value));
            SetMaruButtonColor(Color.Lerp(Color.white, COLOR_ORANGE, value));
        }
    }



    // ボタンの初期化アニメ要求
    private void RequestButtonResetAnim()
    {
        // The chain continues only when SetMoveTween stored a centre button.
        if (m_tempCenterButtonObj != null)
        {
            iTween.Stop(m_tempCenterButtonObj);
            iTween.ScaleTo(m_tempCenterButtonObj
                            , iTween.Hash(
                             "y" , 0f , "time" , RESET_BUTTON_TIME , "easeType", iTween.EaseType.easeInQuad,
                             "oncomplete" , "OnCompleteCenterButtonScale" , "oncompletetarget" , gameObject
                             ));
        }
    }
    // 正解ボタン縮小Completeで呼ばれる
    private void OnCompleteCenterButtonScale()
    {
        // 回答状態リセット
        Reset();

        // ボタン位置は元通りに
        m_maruButtonSprite.transform.localPosition = m_defaultMaruButtonPos;
        // Reset runs first to clear the choice and effect, then positions return to those saved in
        // Init.
        m_batuButtonSprite.transform.localPosition = m_defaultBatuButtonPos;

        // 縦幅を戻す
        m_maruButtonSprite.transform.localScale = new Vector3(1f, 0f, 1f);
        // Both start flat and grow back over RESET_BUTTON_TIME; only the ○ tween carries the
        // completion callback.
        m_batuButtonSprite.transform.localScale = new Vector3(1f, 0f, 1f);

        iTween.Stop(m_maruButtonSprite.gameObject);
        iTween.ScaleTo(m_maruButtonSprite.gameObject
                        , iTween.Hash(
                            "y" , 1f , "time" , RESET_BUTTON_TIME , "easeType", iTween.EaseType.easeInQuad,
                            "oncomplete" , "OnCompleteResetAnim" , "oncompletetarget" , gameObject
                      ));

        iTween.Stop(m_batuButtonSprite.gameObject);
        iTween.ScaleTo(m_batuButtonSprite.gameObject
                        , iTween.Hash(
                            "y" , 1f , "time" , RESET_BUTTON_TIME , "easeType", iTween.EaseType.easeInQuad
                        ));
    }

    // Reset完了した時に呼ばれる
    private void OnCompleteResetAnim()
    {
        // Ends STATE_BUTTON_RESETWAIT; the next Update loads the next question.
        state = STATE_NEXTQUIZ;
    }

    // Maruを全色をセットする
    private void SetMaruButtonColor(Color color)
    {
        // Frame, mark and highlight share the colour so the button tints as one.
        m_maruButtonSprite.color = color;
        m_maruButtonMarkSprite.color = color;
        m_maruButtonHighLightSprite.color = color;
    }

    // Batuを全色をセットする
    private void SetBatuButtonColor(Color color)
    {
        m_batuButtonSprite.color = color;
        m_batuButtonMarkSprite.color = color;
        m_batuButtonHighLightSprite.color = color;
    }

	// 4:3感度タブレットの解像度補正
	private void AdjustWideTabletResolution()
	{
		// 左右の余白にあたる部分に灰色の背景画像を貼る
		m_leftBGSprite.scale = new Vector2(1.2f, 1f);
		m_leftBGSprite.offset = new Vector2(-194f, 0);

		// A negative x scale mirrors the right sprite; offsets of ±194 place the pair
		// symmetrically at 1.2× width.
		m_rightBGSprite.scale = new Vector2(-1.2f, 1f);
		m_rightBGSprite.offset = new Vector2(194f, 0);
	}

    // 宝箱の演出位置に合わせる
    private Vector3 GetTreasureBoxScreenPos()
    {
        QuestManager quest = EL_Singleton<QuestManager>.GetInstance();
        GameManager game = EL_Singleton<GameManager>.GetInstance();

        if (quest != null && quest.tresureBoxMan != null && game != null &&  game.BattleCamera && game.UICamera != null)
        {
            Transform obj = quest.tresureBoxMan.GetTreasureBoxTransform();
            if (obj != null)
            {
                // Projects the box to screen pixels with the battle camera, then back to world
                // space with the UI camera; any missing piece gives Vector3.zero.
                return game.UICamera.ScreenToWorldPoint(game.BattleCamera.WorldToScreenPoint(obj.position));
            }
        }
        return Vector3.zero;
    }


    // キーアイコンを表示
    private void SetupKeyIcon()
    {
        if ((m_quizDataList != null) && (m_keyIconRoot != null))
        {
            m_keyIconList = new List<GameObject>();
            // Example: 3 questions give x = -50, 0 and 50; 4 give -75, -25, 25 and 75.
            float posStart = -25 * (m_quizDataList.Count - 1);

            for (int i = 0; i < m_quizDataList.Count; i++)
            {
                GameObject keyObj = CreateKeyIcon(new Vector3(posStart + (KEY_OFFSET_X * i), 0, 0));

                if (keyObj != null)
                {
                    // Icons that failed to instantiate are not added to the list.
                    m_keyIconList.Add(keyObj);
                }
            }
        }
    }

    // キーアイコンを生成して指定位置に配置する
    private GameObject CreateKeyIcon(Vector3 pos)
    {
        GameObject keyObj = GameObject.Instantiate(Resources.Load(PATH_PREFAB_KEYICON_OBJ)) as GameObject;
        if (keyObj != null)
        {
            // Placed under m_keyIconRoot at unit scale with z forced to 0.
            keyObj.transform.parent = m_keyIconRoot;
            keyObj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            keyObj.transform.localScale = Vector3.one;
        }
        return keyObj;
    }

    // 現在のQuizインデックスに対応するキーアイコンアニメを再生
    private void OpenKeyIcon(int openIndex)
    {
        // A missing list or an index past its end is ignored.
        if ((m_keyIconList == null) || (openIndex >= m_keyIconList.Count))
        {
            return;
        }

        Animation anim = m_keyIconList[openIndex].GetComponent<Animation>();

        if (anim != null)
        {
            // The coroutine delays the sound 0.8 s after the clip starts.
            anim.Play("Quiz_YesNo_KeyOpenAct");

            // SE再生。少し待ってから再生
            StartCoroutine(PlayKeyOpenSE());
        }
    }

    // SE再生
    private IEnumerator PlayKeyOpenSE()
    {
        yield return new WaitForSeconds(0.8f);

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield);
    }

    // 宝箱演出を開始する
    private void PlayTreasureBoxCorrectAnim()
    {
        QuestManager quest = EL_Singleton<QuestManager>.GetInstance();

        // Skipped when the quest manager or its box manager is absent.
        if (quest != null && quest.tresureBoxMan != null)
        {
            quest.tresureBoxMan.PlayCorrectAnimation();
        }
    }

    /// <summary>
    /// Switches the answer phase as one unit: true disables the buttons, greys the time bar and
    /// stops the countdown loop; false enables them, whitens the bar and starts the countdown sound
    /// again.
    /// </summary>
    private void SetStopTime(bool isStop)
    {
        SetButtonEnable(!isStop);
        SetTimeBarColor(!isStop);

        if (isStop)
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown, -1, false, true, true);
        }
    }

    /// <summary>
    /// Stops the countdown sound if the object goes away mid-question, checking
    /// SoundManager.IsValid first so no instance is requested during teardown.
    /// </summary>
    void OnDestroy()
    {
        if( SoundManager.IsValid() )
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
        }
    }
}
