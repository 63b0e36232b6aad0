/*
 * Runs a two-button (maru/batu) yes/no quiz popup as a state machine advanced by MainSpQuiz, which
 * the host quiz window calls on each update. RequestQuestion prepares the UI and saves the button
 * positions, and OnEntry shows the current question, enables the buttons and starts the gauge. A
 * button press only records an id. The next STATE_QUIZ tick then logs the answer, plays the
 * correct or incorrect effect, moves the gauge and starts a timed wait. After that wait, chained
 * iTween callbacks collapse and regrow the buttons and set STATE_NEXTQUIZ, so the following tick
 * loads the next question. GetCorrectState, polled by the host, ends the quiz once the gauge
 * reports it is finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpYesNoQuizUI : SpQuizUIBase
{
    const float			CORRECT_TIME				= 0.2f;		//正解演出時間
    const float			REMAINQUIZ_TIME				= 1.0f;		//問題残数表示時間
    const int			INVALID_ID					= -1;		//IDが無効
    const int			MARU_ID						= 1;		//maru ID
    const int			BATU_ID						= 2;		//batu ID
    const float			INVOKE_SCALE_TIME			= 0.5f;		//問題文開始Scale演出時間
    const float 		MOVE_BUTTON_TIME			= 0.1f;		//正邪ボタン移動時間
    const float 		COLOR_BUTTON_TIME			= 0.1f;		//正邪ボタン色変更時時間
    const float 		RESET_BUTTON_TIME			= 0.1f;		//正邪ボタンリセット時間
    const float			FINISH_ANIM_TIME			= 0.5f;		//クイズ終了探求アニメーション時間
    /// <summary>
    /// Playback speed for both the correct and incorrect effect animations; the post-answer wait is
    /// REMAINQUIZ_TIME divided by it, so 1.0 / 2.0 = 0.5 seconds.
    /// </summary>
    const float			REMAIN_QUIZ_SEIKAI_TIMESCALE= 2.0f;		//正解時のスケール値
    /// <summary>
    /// Count written into the quiz log for a correct answer; a wrong answer logs 0 instead.
    /// </summary>
    const int 			REQUIRE_ANSWER_COUNT 		= 1;		//回答に必要な数
    /// <summary>
    /// GetTimeLimit returns this, so in this class the gauge, not a timer, decides when the quiz
    /// ends.
    /// </summary>
    const float			DEFAULT_QUIZ_LIMIT_TIME		= float.MaxValue; // 回答時間は無制限にしておく

    /// <summary>
    /// Normal loop is QUIZ, SELECT_ANIMWAIT, BUTTON_RESETWAIT, NEXTQUIZ, then QUIZ again;
    /// GetCorrectState moves to PRE_FINISH, which MainSpQuiz turns into FINISH.
    /// </summary>
    public const int STATE_QUIZ = 1;			// 問題表示
    public const int STATE_PRE_FINISH = 2;		// クイズ終了演出
    public const int STATE_FINISH = 3;			// クイズ終了演出完了(ダメージ演出WAIT)
    public const int STATE_SELECT_ANIMWAIT = 4;	// ボタンアニメーション待機
    public const int STATE_BUTTON_RESETWAIT = 5;// ボタンリセット演出待機
    public const int STATE_NEXTQUIZ = 6;		// 次のクイズに行っていいよ状態

    [SerializeField] private GameObject m_panel;					// 問題パネル
    [SerializeField] private GameObject m_window;					// 問題Window
    [SerializeField] private GameObject m_seikai;					// 正解？エフェクト
    [SerializeField] private GameObject m_fuseikai;					// 不正解？エフェクト
    [SerializeField] private BoxCollider m_maruButtonCollider;		// 正解ボタン
    [SerializeField] private BoxCollider m_batuButtonCollider;		// 不正解ボタン
    [SerializeField] private exSpriteBorder m_maruButtonSprite;		// 正解ボタンsprite
    [SerializeField] private exSprite m_maruButtonMarkSprite;		// 正解ボタンMarkSprite
    [SerializeField] private exSprite m_maruButtonHighLightSprite;	// 正解はイライトSprite
    [SerializeField] private exSpriteBorder m_batuButtonSprite;		// 不正解ボタンsprite
    [SerializeField] private exSprite m_batuButtonMarkSprite;		// 不正解ボタンMarkSprite
    [SerializeField] private exSprite m_batuButtonHighLightSprite;	// 不正解はイライトSprite
    [SerializeField] private SysFontText m_questionText;			// 問題文
    [SerializeField] private SysFontText m_difficultyText;			// 難易度
    [SerializeField] private GameObject m_timeBar;					// 時間制限バー
    [SerializeField] private exSprite m_timeBarExSprite;			// 時間制限バーSprite
    [SerializeField] private SysFontText m_timeDidit;				// 残り時間
    [SerializeField] private exSprite m_leftBGSprite;				// 背景左サイド
    [SerializeField] private exSprite m_rightBGSprite;				// 背景右サイド
    [SerializeField] private GameObject m_scrollRoot;				// スクロール要素RootObject
    [SerializeField] private SpQuizGauge m_quizGauge;  //クイズゲージ

    private int quizCount;
    private List<QuizData> m_quizDataList;				// クライアント用問題データリスト

    /// <summary>
    /// Countdown shared by the post-answer wait and the finish wait; MainSpQuiz subtracts
    /// Time.deltaTime from it.
    /// </summary>
    private float m_timeSpawn;							// クイズ終了演出時の時間
    private int m_nowQuizIndex;							// 現在の問題Index
    /// <summary>
    /// 0 means no answer yet (set by Reset); a press stores MARU_ID or BATU_ID, and CheckCorrect
    /// treats any nonzero value as a submitted answer.
    /// </summary>
    private int m_selectButtonId;						// 選んだボタンのId
    /// <summary>
    /// When set, the next IsCorrect call overwrites the selection with the correct id and clears
    /// the flag, so it affects a single check.
    /// </summary>
    private bool m_isForceCorrect;						// デバッグ用強制正解bool

    /// <summary>
    /// Saved in RequestQuestion and restored after each reset animation, because the correct-answer
    /// tween moves the buttons away from these spots.
    /// </summary>
    private Vector3 m_defaultMaruButtonPos;				// 正解ボタンの初期位置
    private Vector3 m_defaultBatuButtonPos;				// 不正解ボタンの初期位置
    /// <summary>
    /// Set by SetMoveTween; OnCompleteMoveButton parents the glow effect under this button.
    /// </summary>
    private GameObject m_tempCenterButtonObj;			// アニメーション用ボタンTempリファレンス
    private GameObject m_tempCorrectEffectObj;			// 正解ボタンアニメーション中の光エフェクトTemp
    private GameObject m_tempClearEffectObj;			// クリア演出中のTempリファレンス

    /// <summary>
    /// On a wrong answer the chosen button fades to COLOR_GREY and the other button fades to
    /// COLOR_ORANGE.
    /// </summary>
    private readonly Color COLOR_ORANGE = new Color( 1.0f, 0.8039216f, 0.34509805f, 1.0f );					// 正解カラー
    private readonly Color COLOR_GREY = new Color( 0.5f, 0.5f, 0.5f, 1.0f );								// 不正解カラー

    private readonly string PATH_PREFAB_CORRECT_EFFECT = "Prefabs/Quest/Quiz_YesNo/CorrectButtonEffect";	// 正解時のエフェクト

    public int state;

    //コンストラクタ
    public SpYesNoQuizUI() {  }

	/**
	 * @brief 初期設定
	 */
	public override Quiz.Base RequestQuestion( List<QuizData> quizDataList )
	{
		// Held by reference; GetNowQuizData indexes into it with m_nowQuizIndex.
		m_quizDataList = quizDataList;

        AdjustWideTabletResolution( m_leftBGSprite, m_rightBGSprite );

		DeckManager.GetInstance().HideMove( DeckManager.DeckHideType.OffScreen, 0, 0.5f, iTween.EaseType.easeInOutQuart );
		m_seikai.SetActive( false );
		m_fuseikai.SetActive( false );
        m_quizGauge.gameObject.SetActive( false );
        m_window.SetActive( true );
		m_panel.SetActive( true );
		// Buttons stay disabled until OnEntry, so no answer can register during the intro
		// animation.
		SetStopTime( true );

		// Clears any stale selection, texts, tint and temporary effects before the panel is shown.
		Reset();

		// 初期位置保存
		Vector3 pos = m_maruButtonSprite.transform.localPosition;
		m_defaultMaruButtonPos = new Vector3( pos.x, pos.y, pos.z );
		pos = m_batuButtonSprite.transform.localPosition;
		m_defaultBatuButtonPos = new Vector3( pos.x, pos.y, pos.z );

        // 問題文begin演出
        m_panel.animation.Play( "In" );
        // The window starts with zero height and grows to full height over INVOKE_SCALE_TIME;
        // stopping first cancels any earlier tween still running on it.
        m_window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
        iTween.Stop( m_window.gameObject );
        iTween.ScaleTo( m_window.gameObject, iTween.Hash( 
										 "y", 1.0f,
                                         "time", INVOKE_SCALE_TIME ) );

        // クイズ準備完了
        return	null;
	}

    public override void SetGaugeParam( SingleQteData.GaugeParam param )
    {
        m_quizGauge.SetParam( param );
        // Setup runs after SetParam so that it works from the new parameters.
        m_quizGauge.Setup();
    }


    // クイズが表示されたとき
    public override void OnEntry()
    {
        // m_nowQuizIndex starts at 0, so the first entry shows the first question in the list.
        SetupNowQuizUI();
        SetStopTime( false );
        state = STATE_QUIZ;
        m_quizGauge.gameObject.SetActive( true );
        m_quizGauge.StartGauge();
    }


	/**
	 * @brief クイズ更新. SpQuizウィンドウから更新しているので
	 */
	public override void MainSpQuiz()
	{
        switch ( state )
        {
            case STATE_QUIZ:
                // CheckCorrect runs every tick, but with no press (id 0) it only logs or reacts
                // when the forced-correct flag is set.
                CheckCorrect();
                break;
            case STATE_SELECT_ANIMWAIT:     //演出完了待ち
                {
                    // With the 0.5 s wait from Correct/Incorrect, the button reset animation
                    // starts about half a second after the answer.
                    m_timeSpawn -= Time.deltaTime;
                    if (m_timeSpawn< 0) {
                        RequestButtonResetAnim();
                        state = STATE_BUTTON_RESETWAIT;
                    }
                }
                break;
            // Waits here until the iTween callback OnCompleteResetAnim sets STATE_NEXTQUIZ.
            case STATE_BUTTON_RESETWAIT:    //終わったら
                break;
            case STATE_NEXTQUIZ:    //終わったら
                // Loads the next question before re-enabling the buttons, so a press cannot apply
                // to the old question.
                SetupNextQuiz();
                SetStopTime(false);
                state = STATE_QUIZ;
                break;

            case STATE_PRE_FINISH: //クイズ終了演出中
                // Counts down FINISH_ANIM_TIME (0.5 s) and then holds in STATE_FINISH until the
                // host moves on.
                m_timeSpawn -= Time.deltaTime;
                if (m_timeSpawn< 0) {
                    state = STATE_FINISH;
                }
                break;
            case STATE_FINISH: //クイズ終了演出完了
                break;
        }
	}


	/**
	 * @brief クイズ進捗度を返します
	 */
	public override float GetQuizProgressRate()
	{
        return m_quizGauge.GetRate();
	}


	/**
	 * @brief 正解したかどうかを返します
	 * @return 未確定:Unsettled / 不正解:Incorrect / 正解:Correct
	 */
	public override Quiz.CorrectState GetCorrectState()
	{
        // Once the gauge is finished, this call disables the buttons, starts the finish countdown
        // and saves player status, which holds the quiz log entries that SaveResult appended. The
        // outcome comes from IsWin.
        if (m_quizGauge.IsFinished() ) {
            SetStopTime( true );
            m_timeSpawn = FINISH_ANIM_TIME;
            state = STATE_PRE_FINISH;
            PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
            if (m_quizGauge.IsWin() ) {
                return Quiz.CorrectState.Correct;
            } else {
                return Quiz.CorrectState.Incorrect;
            }
        }

        return Quiz.CorrectState.Unsettled;
	}


	/**
	 * @brief SpQuizの不正解演出開始
	 */
	public override void PlayIncorrect()
	{
        //不正解演出
		SetStopTime( true );
		// Stop before Play restarts the effect from its beginning even if it is still playing.
		m_fuseikai.SetActive( true );
		m_fuseikai.animation.Stop();
		m_fuseikai.animation.Play();
	}


	/**
	 * @brief 結果リザルト開始
	 */
	public override void PlayQuizResultAnimation( bool correct )
	{
		;
	}


	/**
	 * @brief スクロール要素を非表示にする
	 * @param　処理モード
	 */
	public override void HidePanelWindow( MoveType mode )
	{
        ;
	}


	/**
	 * @brief スクロール要素を表示・非表示
	 * @param　処理モード
	 * @param	移動時間
	 * @param	移動開始までのディレイ
	 */
	public override void MoveSpQuizUI( MoveType mode, float time, float delay )
	{
		// For any mode other than Hide, moveY stays 0, so the scroll root slides back to local y
		// 0.
		float moveY = 0;

		switch ( mode ) {
			case MoveType.Hide:
				DeckManager.GetInstance().HideMove( DeckManager.DeckHideType.OffQuizUI, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart );
				moveY = -1000.0f;
				break;
		}

		// QuizUIを下にスライド移動させて削除
		iTween.MoveTo( m_scrollRoot, iTween.Hash(
			"isLocal", true,
			"y", moveY,
			"time", time,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutQuart ) );
	}

	/**
	 * @brief スクロール要素を表示・非表示。ゲージのみ
	 * @param デフォルト位置からのオフセットy
	 * @param	移動時間
	 * @param	移動開始までのディレイ
	 */
	public override void MoveSpQuestionUI( float offset_y, float time, float delay  )
	{
	
	}


	public override bool IsFinishEnter()
	{
        // Entry counts as finished once the panel's "In" animation, started in RequestQuestion,
        // stops playing.
        return !m_panel.animation.isPlaying;
	}
    public override void UpdateTimerGauge(float defTime, float currentTime)
    {
    }

	public override float GetTimeLimit()
	{
		return	DEFAULT_QUIZ_LIMIT_TIME;

	}

	private void OnPressedAnswer( EX2D_Button _button )
	{
		// Matches the pressed button's GameObject name; any other name leaves the current
		// selection unchanged.
		switch ( _button.name ) {
			case "ButtonMaru":
				m_selectButtonId = MARU_ID;
				break;
			case "ButtonBatu":
				m_selectButtonId = BATU_ID;
				break;
		}
	}


	/////////////////////////////////////////
	/// 正誤判定
	/////////////////////////////////////////
	void CheckCorrect()
	{
		// SaveResult runs first, so on the forced path its IsCorrect call sets the selection to
		// the correct id and clears the flag. The second IsCorrect call then matches that id and
		// still returns true.
		SaveResult();

		if ( IsCorrect() ) {
			Correct();
		} else {
			// A nonzero id that is not the correct one means a wrong press; id 0 means nothing was
			// pressed, so nothing happens.
			if ( m_selectButtonId != 0 ) {
				Incorrect();
			}
		}
	}


	private void SaveResult()
	{
        if ( IsCorrect() )
        {
            QuizData quiz = GetNowQuizData();
            if (quiz != null)
            {
                // Correct answers are logged with REQUIRE_ANSWER_COUNT; a missing question (null)
                // logs nothing.
                QuizLogData quizLog = new QuizLogData(AbstractNetworkAction.userId, quiz.id, quiz.type, quiz.genreId, REQUIRE_ANSWER_COUNT);
                PlayersStatus.GetInstance().quizLog.Add(quizLog);
            }
        }
        else if ( m_selectButtonId != 0 )
        {
            QuizData quiz = GetNowQuizData();
            if ( quiz != null )
            {
                QuizLogData quizLog = new QuizLogData(AbstractNetworkAction.userId, quiz.id, quiz.type, quiz.genreId, 0);
                PlayersStatus.GetInstance().quizLog.Add(quizLog);
            }
        }
	}


	private bool IsCorrect()
	{
		if ( m_isForceCorrect ) {
			m_selectButtonId = GetCorrectId();
			m_isForceCorrect = false;
			return true;
		}

		if ( m_selectButtonId == GetCorrectId() ) {
			return true;
		}

		return false;
	}

	private int GetCorrectId()
	{
		int correctId = INVALID_ID;
		QuizData quizData = GetNowQuizData();

		if ( quizData != null ) {
            // The first answer string is parsed as an integer to compare with MARU_ID (1) or
            // BATU_ID (2); if parsing fails the result is INVALID_ID (-1), which no button id
            // equals.
            if( int.TryParse( quizData.answer[0], out correctId ) ) {
            } else {
                correctId = INVALID_ID;
            }
		}

		return correctId;
	}


	/////////////////////////////////////////
	/// 正解演出
	/////////////////////////////////////////
	private void Correct()
	{
		// Buttons stay disabled until the reset animation ends and STATE_NEXTQUIZ re-enables them.
		SetStopTime( true );

		RequestCorrectMoveButtonAnim();

		m_seikai.SetActive( true );
		m_seikai.animation.Stop();
		float speedRatio = REMAIN_QUIZ_SEIKAI_TIMESCALE;
		// Speeds every clip on the effect by REMAIN_QUIZ_SEIKAI_TIMESCALE so that it fits the
		// shortened 0.5 s wait.
		foreach ( AnimationState state in m_seikai.animation ) {
			state.speed = REMAIN_QUIZ_SEIKAI_TIMESCALE;
		}
		m_seikai.animation.Play();

		SoundManager.GetInstance().PlaySE( SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		state = STATE_SELECT_ANIMWAIT;
		m_timeSpawn = REMAINQUIZ_TIME / speedRatio;

        // The gauge is updated before the m_onCorrect callback, so a listener already sees the new
        // gauge value.
        m_quizGauge.Add();
		if ( m_onCorrect != null ) {
			m_onCorrect();
		}
	}

	private void RequestCorrectMoveButtonAnim()
	{
		switch ( m_selectButtonId ) {
			case MARU_ID://○
				// The chosen button slides to local x 0 while the other drops to local y -400;
				// only the centred button's tween triggers OnCompleteMoveButton.
				SetMoveTween( m_maruButtonSprite.gameObject, m_batuButtonSprite.gameObject );
				break;
			case BATU_ID://×
				SetMoveTween( m_batuButtonSprite.gameObject, m_maruButtonSprite.gameObject );
				break;
		}
	}


	private void SetMoveTween( GameObject center, GameObject down )
	{
		m_tempCenterButtonObj = center;
		iTween.Stop( center );
		iTween.MoveTo( center, iTween.Hash(
			"x", 0.0f,
			"time", MOVE_BUTTON_TIME,
			"isLocal", true,
			"easeType", iTween.EaseType.easeInQuad,
			"oncomplete", "OnCompleteMoveButton",
			"oncompletetarget", base.gameObject ) );

		iTween.Stop( down );
		iTween.MoveTo( down, iTween.Hash(
			"y", -400.0f,
			"time", MOVE_BUTTON_TIME,
			"isLocal", true,
			"easeType", iTween.EaseType.easeInQuad ) );
	}

	private void OnCompleteMoveButton()
	{
		// Loads the glow prefab from Resources and attaches it just in front (z -3) of the centred
		// button; DestroyObj removes it during Reset.
		m_tempCorrectEffectObj = ( GameObject )Instantiate( Resources.Load( PATH_PREFAB_CORRECT_EFFECT ) );
		m_tempCorrectEffectObj.transform.parent = m_tempCenterButtonObj.transform;
		m_tempCorrectEffectObj.transform.localPosition = new Vector3( 0, 0, -3 );
		m_tempCorrectEffectObj.transform.localScale = Vector3.one;
	}


	/////////////////////////////////////////
	/// 不正解演出
	/////////////////////////////////////////

	private void Incorrect()
	{
		SetStopTime( true );

		RequestIncorrectButtonAnim();

		m_fuseikai.SetActive( true );
		m_fuseikai.animation.Stop();
	    float speedRatio = REMAIN_QUIZ_SEIKAI_TIMESCALE;	
		foreach ( AnimationState state in m_fuseikai.animation ) {
			state.speed = speedRatio;
		}
		m_fuseikai.animation.Play();

		SoundManager.GetInstance().PlaySE( SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		state = STATE_SELECT_ANIMWAIT;
		// Same timing as a correct answer: 1.0 / 2.0 = 0.5 s before the buttons reset.
		m_timeSpawn = REMAINQUIZ_TIME / speedRatio;

		m_quizGauge.Sub();

		if ( m_onIncorrect != null ) {
			m_onIncorrect();
		}
	}

	private void RequestIncorrectButtonAnim()
	{
		SetColorTween();
	}

	private void SetColorTween()
	{
		iTween.Stop( m_maruButtonSprite.gameObject );
		iTween.Stop( m_batuButtonSprite.gameObject );
		// Stops the button tweens, then drives a value from 0 to 1 over COLOR_BUTTON_TIME into
		// OnUpdateColorButton, which blends the tints step by step.
		iTween.ValueTo( base.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
		    "onupdate", "OnUpdateColorButton",
		    "time", COLOR_BUTTON_TIME,
			"easeType", iTween.EaseType.easeInQuad ) );
	}

	private void OnUpdateColorButton( float value )
	{
		// The else branch covers BATU_ID, so the unselected button always ends up orange.
		if ( m_selectButtonId == MARU_ID ) {
			SetMaruButtonColor( Color.Lerp( Color.white, COLOR_GREY, value ) );
			SetBatuButtonColor( Color.Lerp( Color.white, COLOR_ORANGE, value ) );
		} else {
			SetBatuButtonColor( Color.Lerp( Color.white, COLOR_GREY, value ) );
			SetMaruButtonColor( Color.Lerp( Color.white, COLOR_ORANGE, value ) );
		}
	}



	/////////////////////////////////////////
	/// 正誤終了後処理
	/////////////////////////////////////////
	private void SetupNextQuiz()
	{
		// Wraps to the first question, so questions repeat until the gauge finishes; with 3
		// questions the index goes 2, then 0.
		++m_nowQuizIndex;

		if ( m_nowQuizIndex >= m_quizDataList.Count ) {
			m_nowQuizIndex = 0;
		}

		Reset();
		SetupNowQuizUI();
	}


	/////////////////////////////////////////
	/// その他
	/////////////////////////////////////////
	private void SetupNowQuizUI()
	{
		QuizData quizData = GetNowQuizData();

		if ( quizData != null ) {
            // Shows the localized label, a colon and the answer ratio with a percent sign; "@@" in
            // the question text becomes a line break.
            m_difficultyText.Text = GameString.GetString( "QUIZ_DIFFCULTY" ) + ":" + quizData.answerRatio.ToString() + "%";
			m_questionText.Text = quizData.text.Replace( "@@", "\n" );
		}
	}

	private QuizData GetNowQuizData()
	{
		QuizData nowQuiz = null;

		// Returns null when no list is set or the index is out of range; every caller skips its
		// work on null.
		if ( m_quizDataList != null && m_nowQuizIndex < m_quizDataList.Count ) {
			nowQuiz = m_quizDataList[m_nowQuizIndex];
		}

		return nowQuiz;
	}


    /// <summary>
    /// Stopping disables both button colliders, so presses cannot register while effects play.
    /// </summary>
    private void SetStopTime( bool isStop )
    {
        SetButtonEnable(!isStop);
    }

    // ボタンの有効・無効を切り替える
    private void SetButtonEnable( bool enable )
    {
        if (m_maruButtonCollider != null) {
            m_maruButtonCollider.enabled = enable;
        }
        if (m_batuButtonCollider != null) {
            m_batuButtonCollider.enabled = enable;
        }
    }
	/**
	 * @brief 初期化
	 */
	private void Reset()
	{
		// 0 marks "no answer yet" for CheckCorrect and SaveResult.
		m_selectButtonId = 0;
		m_questionText.Text = string.Empty;
		m_difficultyText.Text = string.Empty;

		SetMaruButtonColor( Color.white );
		SetBatuButtonColor( Color.white );

		DestroyObj();
	}


	/**
	 * @brief Tempオブジェクトがあれば破棄
	 */
	private void DestroyObj()
	{
		if ( m_tempCorrectEffectObj != null ) {
			// Each effect is detached from its button before Destroy, and its reference is cleared
			// so it is not destroyed twice.
			m_tempCorrectEffectObj.transform.parent = null;
			Destroy( m_tempCorrectEffectObj ); m_tempCorrectEffectObj = null;
		}

		if ( m_tempClearEffectObj != null ) {
			m_tempClearEffectObj.transform.parent = null;
			Destroy( m_tempClearEffectObj ); m_tempClearEffectObj = null;
		}
	}

	private void RequestButtonResetAnim()
	{
		iTween.Stop( m_maruButtonSprite.gameObject );
		iTween.Stop( m_batuButtonSprite.gameObject );

		// Squashes both buttons' y-scale from 1 to 0 over RESET_BUTTON_TIME via
		// OnUpdateButonResetAnim, then calls OnCompleteButonResetAnim.
		iTween.ValueTo( base.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", RESET_BUTTON_TIME,
			"easetype", iTween.EaseType.easeInQuad,
			"onupdate", "OnUpdateButonResetAnim",
			"oncomplete", "OnCompleteButonResetAnim" ) );
	}

	private void OnUpdateButonResetAnim( float value )
	{
		Vector3 scale = new Vector3( 1.0f, value, 1.0f );

		m_maruButtonSprite.transform.localScale = scale;
		m_batuButtonSprite.transform.localScale = scale;
	}

	private void OnCompleteButonResetAnim()
	{
		// Reset blanks the question text, and SetupNowQuizUI refills it in STATE_NEXTQUIZ. The
		// buttons are then moved back home while collapsed and regrown.
		Reset();

		m_maruButtonSprite.transform.localPosition = m_defaultMaruButtonPos;
		m_batuButtonSprite.transform.localPosition = m_defaultBatuButtonPos;

		m_maruButtonSprite.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		m_batuButtonSprite.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );

		iTween.Stop( m_maruButtonSprite.gameObject );
		// Only the maru tween has an oncomplete, so OnCompleteResetAnim fires once; both tweens
		// use the same duration and end together.
		iTween.ScaleTo( m_maruButtonSprite.gameObject, iTween.Hash(
			"y", 1.0f,
			"time", RESET_BUTTON_TIME,
			"easeType", iTween.EaseType.easeInQuad,
			"oncomplete", "OnCompleteResetAnim",
			"oncompletetarget", base.gameObject ) );

		iTween.Stop( m_batuButtonSprite.gameObject );
		iTween.ScaleTo( m_batuButtonSprite.gameObject, iTween.Hash(
			"y", 1.0f,
			"time", RESET_BUTTON_TIME,
			"easeType", iTween.EaseType.easeInQuad ) );
	}

	private void OnCompleteResetAnim()
	{
		state = STATE_NEXTQUIZ;
	}

	/// <summary>
	/// Tints the border, mark and highlight sprites together so the button changes colour as one.
	/// </summary>
	private void SetMaruButtonColor( Color color )
	{
		m_maruButtonSprite.color = color;
		m_maruButtonMarkSprite.color = color;
		m_maruButtonHighLightSprite.color = color;
	}

	private void SetBatuButtonColor( Color color )
	{
		m_batuButtonSprite.color = color;
		m_batuButtonMarkSprite.color = color;
		m_batuButtonHighLightSprite.color = color;
	}
}
