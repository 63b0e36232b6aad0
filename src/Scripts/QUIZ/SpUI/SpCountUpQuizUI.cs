/*
 * Runs a count-up special quiz that measures its own time. RequestQuestion loads the limit, damage
 * rate and text, spawns a CountUpQuiz prefab under the answer window and wires its finish and
 * time-reduction callbacks. It then opens the panel and window. Each MainSpQuiz call counts down
 * in unscaled time, and the quiz ends either when the counter reaches zero (counterDamage set to
 * 0) or when the spawned quiz calls OnQuizFinished (damage scaled by the time bar). Both paths go
 * Quiz → Animation → End through WaitAnimationDelay, and RequestQuestion must run before OnEntry
 * or MainSpQuiz.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpCountUpQuizUI : SpQuizUIBase
{
    /// <summary>
    /// Seconds used both for the deck's off-screen move and for the answer window's vertical
    /// scale-in.
    /// </summary>
    protected const float INVOKE_SCALE_TIME = 0.5f;
    /// <summary>
    /// Local y the quiz frame slides to in MoveSpQuizUI for MoveType.Hide.
    /// </summary>
    protected const float HIDE_DECK_POS_Y = -1000.0f;
    /// <summary>
    /// Real-time seconds the OK or NG effect stays up before the state becomes End.
    /// </summary>
    protected const float WAIT_ANIM_TIME = 1.2f;

    /////////////////////
    //   SerializeField    //
    /////////////////////

    // テキスト
    [SerializeField]
    private SysFontText m_questionText;

    // 答え.
    [SerializeField]
    private GameObject m_answerWindow;

    // 背景
    [SerializeField]
    private exSprite m_leftBGSprite;
    [SerializeField]
    private exSprite m_rightBGSprite;

    // 画面内銀枠
    [SerializeField]
    private GameObject m_panelWindow;

    // 時間制限バー.
    [SerializeField]
    private SeparatorTimeBar m_TimeBar;
  
    // クイズ枠
    [SerializeField]
    private GameObject m_scrollRoot;

    /////////////////////
    //     変数        //
    /////////////////////

    // 押下演出用オブジェクト
    [SerializeField]
    public GameObject Collect;
    [SerializeField]
	public GameObject InCollect;

    // カウントアップクイズクラス
    protected Quiz.CountUpQuiz m_countUpQuiz;

    // クイズ
    protected QuizData m_quizData;

    // クイズ情報
    protected float m_quizDefTime;
    /// <summary>
    /// 移動中は止める.
    /// </summary>
    protected float m_quizTimeCounter;

    // ステートフラグ
    protected State m_state = State.Quiz;

    // ダメージレート
    private bool m_isEnterDelayFinish;
    /// <summary>
    /// Multiplier applied to the base counter damage in OnQuizFinished, copied from the quiz data.
    /// </summary>
    private float m_DamageRate;


    // ステート
    protected enum State
    {
        Quiz,       // クイズ中
        Animation,  // アニメーション中
        End,        // 回答済み
    }


    public SpCountUpQuizUI()
    {

    }

    /////////////////////
    //     初期化処理   //
    /////////////////////

    /// <summary>
    /// クイズ内容を適用
    /// </summary>
    /// <param name="quizData"></param>
    public Quiz.Base RequestQuestion(QuizData quizData)
    {
        // クイズ情報
        m_quizData = quizData;

        // ★制限時間を反映
        // 第一クエスチョンを表示
        m_quizDefTime = m_quizData.timelimit;
        // The counter starts full and only decreases, through MainSpQuiz and OnReduceASTime, while
        // m_quizDefTime keeps the starting value.
        m_quizTimeCounter = m_quizData.timelimit;

        // ダメージレート
        m_DamageRate = m_quizData.damageRate;

        // 問題文
        m_questionText.Text = Utils.ReplaceReturnCodeToLocal(m_quizData.text);

        // 背景横引き伸ばし対応
        base.AdjustWideTabletResolution(m_leftBGSprite, m_rightBGSprite);

        // デッキ表示
        EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.OffScreen, 0f, INVOKE_SCALE_TIME, iTween.EaseType.easeInOutQuart);

        // 制限時間バー
        m_TimeBar.Initialize(m_quizTimeCounter);

        // カウントアップクイズ生成.
        m_countUpQuiz = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_CountUp/CountUpRoot"))).GetComponent<Quiz.CountUpQuiz>();
        m_countUpQuiz.transform.parent = m_answerWindow.transform;
        m_countUpQuiz.transform.localPosition = Vector3.zero;
        // Setup runs before the callbacks are attached, so anything Setup triggers cannot reach
        // OnQuizFinished or OnReduceASTime.
        m_countUpQuiz.Setup(quizData);
        m_countUpQuiz.SetFinishedCallback(OnQuizFinished);
        // The spawned quiz can cut the remaining time, and OnReduceASTime re-checks the timer at
        // once, so a large cut can end the quiz inside the callback.
        m_countUpQuiz.SetReduceASTimeCallback(OnReduceASTime);

        // 窓演出.
        m_panelWindow.SetActive(true);
        m_panelWindow.animation.Play("In");

        // Starting at y scale 0 and tweening to 1 makes the window open vertically. The Stop
        // cancels any earlier tween on it that would fight the new one.
        m_answerWindow.transform.localScale = new Vector3(1f, 0f, 1f);
        iTween.Stop(m_answerWindow.gameObject);

        iTween.ScaleTo(m_answerWindow.gameObject, iTween.Hash("y", 1f, "time", INVOKE_SCALE_TIME));

        // IsFinishEnter stays false until this coroutine sets m_isEnterDelayFinish.
        base.StartCoroutine(this.PanelEnterDelay());

        // No Quiz.Base is handed back; the count-up quiz is driven through OnEntry and its
        // callbacks instead.
        return null;
    }

    /// <summary>
    /// パネルの登場演出が終わったか
    /// </summary>
    /// <returns></returns>
	IEnumerator PanelEnterDelay()
	{
        // 登場演出待機.
        while (m_panelWindow.animation.isPlaying)
        {
            // Polls once per frame until the panel's "In" animation stops.
            yield return null;
        }
        // アイコンボタン起動待機.
        yield return StartCoroutine(Utils.WaitForRealSeconds(1f));

        m_isEnterDelayFinish = true;
		yield break;
	}
    
    /// <summary>
    /// Quizの開始時点で各クイズの動作
    /// </summary>
    public override void OnEntry()
    {
        // Forwards to the spawned quiz, so m_countUpQuiz must already exist from RequestQuestion.
        m_countUpQuiz.OnEntry();
    }
    
    // クイズ中
    public override void MainSpQuiz()
    {
        // Unscaled delta keeps the countdown running regardless of Time.timeScale. It keeps
        // decreasing after the quiz ends, but CheckTimer then ignores it.
        m_quizTimeCounter -= Time.unscaledDeltaTime;

        CheckTimer();
    }

    /// <summary>
    /// タイマーチェック
    /// </summary>
    void CheckTimer()
    {
        // クイズ中なら更新.
        if (m_state == State.Quiz)
        {
            // 0になったらアニメーション
            if (m_quizTimeCounter <= 0)
            {
                // TimeOver moves the state to Animation, so this fires once. Example: counter 0.01
                // minus a 0.02 frame gives -0.01, which TimeOver pins to 0 for the bar.
                TimeOver();
            }
            else
            {
                UpdateTimer();
            }
        }
    }

    /// <summary>
    /// クイズ枠と問題文の一気隠し.
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="time"></param>
    /// <param name="delay"></param>
    public override void MoveSpQuizUI(SpQuizUIBase.MoveType mode, float time, float delay)
    {
        float move_y = 0.0f;

        // デッキ表示
        switch (mode)
        {
            case MoveType.Hide:
                // Only Hide does anything here; every other mode leaves both the deck and the
                // frame in place.
                EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.OffQuizUI, 0f, INVOKE_SCALE_TIME, iTween.EaseType.easeInOutQuart);
                move_y = HIDE_DECK_POS_Y;

                // クイズ枠
                iTween.MoveTo(m_scrollRoot, iTween.Hash(
                  "isLocal", true,
                  "y", move_y,
                  "time", time,
                  "delay", delay,
                  "easetype", iTween.EaseType.easeInOutQuart
                  ));
                break;
        }
    }

    /// <summary>
    /// クイズを隠す演出
    /// </summary>
    /// <param name="mode"></param>
    public override void HidePanelWindow(SpQuizUIBase.MoveType mode)
    {

        // The mode is ignored; the panel always plays "Out".
        m_panelWindow.animation.Play("Out");
    }

    /// <summary>
    /// 制限時間を超えたときの処理
    /// </summary>
    protected void TimeOver()
    {
        // 0で固定
        m_quizTimeCounter = 0f;
        m_TimeBar.UpdateTime(m_quizTimeCounter);

        // デフォのダメージを取得.
        SpQuizData spquiz_data = (EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData());
        // A timeout zeroes the counter damage on the current special quiz data.
        spquiz_data.qteData.counterDamage = 0;
        
        m_countUpQuiz.Finish();
        InCollect.SetActive(true);
        InCollect.animation.Play();

        // 効果音
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        // Leaving State.Quiz stops CheckTimer from calling TimeOver again on later frames.
        m_state = State.Animation;

        StartCoroutine(this.WaitAnimationDelay());
    }

    /// <summary>
    /// タイマー更新.
    /// </summary>
    protected void UpdateTimer()
    {
        m_TimeBar.UpdateTime(m_quizTimeCounter);
    }

    /// <summary>
    /// 正解状態の取得
    /// </summary>
    /// <returns></returns>
    public override Quiz.CorrectState GetCorrectState()
    {
        // End is reached only through WaitAnimationDelay after either a timeout or a finish, and
        // both report Correct; the difference lies in counterDamage. Before that the state is
        // Unsettled.
        if (m_state == State.End)
        {
            return Quiz.CorrectState.Correct;
        }
        else
        {
            return Quiz.CorrectState.Unsettled;
        }
    }

    /// <summary>
    /// ANがたまる時間を削る.
    /// </summary>
    /// <param name="reduceTime"></param>
    void OnReduceASTime(float reduceTime)
    {
        // タイマーから減らす.
        m_quizTimeCounter -= reduceTime;
        // The reduction applies even outside State.Quiz, but CheckTimer only acts while the state
        // is Quiz.
        CheckTimer();
    }

    /// <summary>
    /// クイズ終了時の処理
    /// </summary>
    void OnQuizFinished()
    {
        // 数.
        SpQuizData spquiz_data = (EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData());
        int default_damage = spquiz_data.qteData.counterDamage;

        // 残っているタイム幅.
        float res_width = m_TimeBar.GetCurrentStage();

        // 計算後ダメージ.
        int cul_damage = Mathf.FloorToInt(default_damage * res_width * m_DamageRate);

        // Damage = floor(base × time-bar stage × rate), capped at counterDamageMax. Example: base
        // 1000, stage 0.6, rate 1.5 gives 900, and a max of 800 yields 800.
        spquiz_data.qteData.counterDamage = Mathf.Min(cul_damage, spquiz_data.qteData.counterDamageMax);
        
        Collect.SetActive(true);
        Collect.animation.Play();

        // 効果音
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        m_state = State.Animation;

        // This path does not check m_state first; it enters Animation just as TimeOver does.
        StartCoroutine(this.WaitAnimationDelay());
    }
    
    IEnumerator WaitAnimationDelay()
    {
        // Both effect objects are stopped and hidden afterwards, whichever one was shown.
        yield return StartCoroutine(Utils.WaitForRealSeconds(WAIT_ANIM_TIME));

        // 演出ストップ
        Collect.animation.Stop();
        Collect.SetActive(false);
        InCollect.animation.Stop();
        InCollect.SetActive(false);

        // From here GetCorrectState reports Correct.
        m_state = State.End;

    }

    /// <summary>
    /// 制限時間むし
    /// </summary>
    /// <returns></returns>
    public override float GetTimeLimit()
    {
        // Returning MaxValue keeps any outside limit from running out; this class times itself
        // through m_quizTimeCounter.
        return float.MaxValue;
    }

    /// <summary>
    /// Quiz開始の直前の挙動.
    /// </summary>
    /// <returns></returns>
    public override bool IsFinishEnter()
    {
        return m_isEnterDelayFinish;
    }

    public override void MoveSpQuestionUI(float offset_y, float time, float delay)
    {
        
    }

    /// <summary>
    /// 使ってない
    /// </summary>
    /// <param name="correct"></param>
    public override void PlayQuizResultAnimation(bool correct)
    {
        
    }
    
    public override void UpdateTimerGauge(float defTime, float currentTime)
    {
     
    }

    /// <summary>
    /// Both overridden waits are zero instead of the base's 0.3 and 0.8 seconds.
    /// </summary>
    public override float FinishWaitShowStateTime
    {
        get
        {
            return 0.0f;
        }
    }
    public override float FinishWaitShowQuestionTime
    {
        get
        {
            return 0.0f;
        }
    }
    public override bool IsEnabledAnswerSE
    {
        // Answer sounds are turned off here because this class plays its own OK_1 and NG sounds.
        get { return false; }
    }
}
