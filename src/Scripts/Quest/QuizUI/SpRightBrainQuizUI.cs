/*
 * Runs a timed right-brain quiz screen. RequestQuestion loads the quiz prefab, adds the quiz
 * component, places it under the locator and starts the entry coroutine. That coroutine plays the
 * panel's "In" animation and waits one real second before it enables answers and calls onComplete.
 * While m_state is Quiz, the caller must call MainSpQuiz every frame to count m_quizTimeCounter
 * down in unscaled time. The quiz's time-penalty callback can also cut the counter. When the
 * counter drops below zero, time-up is handed to the quiz component and the result is Correct.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 右脳クイズUIクラス
/// </summary>
public class SpRightBrainQuizUI : SpQuizUIBase
{
	#region Editor

	[SerializeField] private SysFontText	m_questionText;			// クイズ文字列
	[SerializeField] private exSprite		m_timeBarSprite;		// タイムゲージ用のスプライト.
	[SerializeField] private exSprite		m_timeBarHiLight;		// タイムゲージ用のスプライト.
	[SerializeField] private GameObject		m_answerWindow;
	[SerializeField] private exSprite		m_leftBGSprite;			// 左背景スプライト.
	[SerializeField] private exSprite		m_rightBGSprite;		// 右背景スプライト.
	[SerializeField] private GameObject		m_panelWindow;
	[SerializeField] private SysFontText	m_timeText;
	[SerializeField] private GameObject		m_scrollRoot;			// 回答をスクロール表示するための箱.
	[SerializeField] private GameObject		m_quizLocator;			// 回答をスクロール表示するための箱.
	

	#endregion

	#region Variables

	/// <summary>
	/// Captured in RequestQuestion before any tween, so MoveSpQuestionUI can only offset from it
	/// after a question has been requested.
	/// </summary>
	private float m_quizLocatorDefalutPosY;
	private QuizData		m_quizData;

	/// <summary>
	/// Added to the freshly loaded prefab; SetRightBrainQuiz picks its concrete type.
	/// </summary>
	private Quiz.RightBrain	m_rightBrainQuiz;

	//! 待機カウンタ.
	private float			m_quizTimeCounter;

	//! 状態番号.
	private State			m_state;

	private Quiz.CorrectState		m_correctState;

	#endregion 

	#region unity function

	private void Awake() {

	}
	#endregion 

	public Quiz.Base RequestQuestion( QuizData quizData, System.Action onComplete )
	{
		m_quizData = quizData;

		// The countdown starts at the full limit and runs in real seconds, so the gauge begins at
		// 300 wide.
		m_quizTimeCounter = m_quizData.timelimit;

		// 位置座標覚えておく
		m_quizLocatorDefalutPosY = m_quizLocator.transform.localPosition.y;

		AdjustWideTabletResolution( m_leftBGSprite, m_rightBGSprite );

		//デッキを完全に消す
		DeckManager dlm = EL_Singleton<DeckManager>.GetInstance();
		dlm.HideMove( DeckManager.DeckHideType.OffScreen, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart );

		//ゲージの長さを戻しておく
		m_timeBarSprite.width = 300f;

		//オブジェクトをロードしてインスタンス化
		GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/" + "Quiz_RightBrain" ) );
		//コンポーネントの追加
		SetRightBrainQuiz( obj );

		//子オブジェクトに追加する
		m_rightBrainQuiz.transform.parent = m_quizLocator.transform;

		// Zeroing the local position makes the quiz follow the locator when MoveSpQuestionUI
		// tweens it.
		m_rightBrainQuiz.transform.localPosition = Vector3.zero;

		m_rightBrainQuiz.Setup( quizData );

		// タイマーを開始する
		m_rightBrainQuiz.SetReduceASTimeCallback( OnReduceASTime );

		// The caller's onComplete runs only at the end of StartEffect, not when this method
		// returns.
		StartCoroutine( StartEffect(onComplete) );

		return m_rightBrainQuiz;
	}

	//右脳クイズのクラスタイプを決定する
	private void SetRightBrainQuiz( GameObject rightBrainObj )
	{
		// With no current quest the plain RightBrain is used; only the NewSuzaku additional event
		// selects RightBrainSynchroPanel.
		QuestData currentQuest = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if( currentQuest == null )
		{
            m_rightBrainQuiz = rightBrainObj.AddComponent<Quiz.RightBrain>();
            return;
		}

		QuestData.AdditionalEventType addEventType = (QuestData.AdditionalEventType)currentQuest.additionalEventType;
		switch( addEventType )
		{
		case QuestData.AdditionalEventType.NewSuzaku:
			m_rightBrainQuiz = rightBrainObj.AddComponent<Quiz.RightBrainSynchroPanel>();
			break;
		default:
			m_rightBrainQuiz = rightBrainObj.AddComponent<Quiz.RightBrain>();
			break;
		}
	}

	//右脳クイズ出現演出
	private IEnumerator StartEffect( System.Action onComplete )
	{
		// The answer window starts collapsed to zero height and grows to full height over 0.5 s;
		// "@@" in the quiz text becomes a line break.
		m_answerWindow.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo( m_answerWindow.gameObject, iTween.Hash(
			"y", 1f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInOutQuad
		) );
		// テキスト変更.
		m_questionText.Text = m_quizData.text.Replace("@@","\n");


		// Stopping leftover tweens and resetting the position keeps a window that moved earlier
		// from playing "In" from the wrong place.
		iTween.Stop(m_panelWindow);
		m_panelWindow.transform.localPosition = Vector3.zero;
		m_panelWindow.SetActive( true );
		m_panelWindow.animation.Play("In");
		while( m_panelWindow.animation.isPlaying ) yield return null;

		// カウントダウン演出
		yield return StartCoroutine( PlayCountDownWork() );

		// Answers are enabled only after the "In" animation and the countdown wait.
		m_rightBrainQuiz.EnterAnswers();
		onComplete();
	}

	// カウントダウン演出.
	IEnumerator PlayCountDownWork()
	{
		// Counts real seconds, so a changed Time.timeScale does not stretch the wait.
		yield return StartCoroutine( Utils.WaitForRealSeconds( 1.0f ) );
	}

	public override void PlayQuizResultAnimation( bool correct )
	{
	}

	public override void HidePanelWindow(MoveType mode)
	{
		// The mode argument is ignored; the panel always plays "Out".
		m_panelWindow.animation.Play("Out");
	}

	public override void MoveSpQuizUI(MoveType mode, float time, float delay)
	{
		float moveY = 0;
		// Only Hide is handled; any other mode leaves the UI in place.
		switch(mode)
		{
			//スクロールの枠ごと下げる（とりあえず簡易画面の外に出す感じで）
			case MoveType.Hide:
			{
				//デッキを完全に消す
				DeckManager dlm = EL_Singleton<DeckManager>.GetInstance();
				dlm.HideMove( DeckManager.DeckHideType.OffQuizUI, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart );
				// Drops the scroll root to local Y -1000 after the given delay.
				moveY = -1000f;
				iTween.MoveTo( m_scrollRoot, iTween.Hash(
					"isLocal", true,
					"y", moveY,
					"time", time,
					"delay", delay,
					"easetype", iTween.EaseType.easeInOutQuart
				));
			}
				break;
		}
	}
    public override void MoveSpQuestionUI(float offset_y, float time, float delay)
    {
        // For example, a remembered Y of 120 and an offset_y of -50 give a target local Y of 70.
        iTween.MoveTo(m_quizLocator, iTween.Hash(
            "isLocal", true,
            "y", m_quizLocatorDefalutPosY + offset_y,
            "time", time,
            "delay", delay,
            "easetype", iTween.EaseType.easeInOutQuart
        ));
    }
	public override bool IsFinishEnter()
	{
		// True once the panel's current animation, such as "In", has stopped.
		return ! m_panelWindow.animation.isPlaying;

	}

	public override void UpdateTimerGauge( float defTime, float currentTime )
	{
		
	}

	public override float GetTimeLimit()
	{
		// float.MaxValue means no outer limit is reported; the real limit is the countdown in
		// m_quizTimeCounter.
		return float.MaxValue;
	}

	// enumのクイズ状態をハンドルするUpdate関数.
	public override void MainSpQuiz()
	{
		// m_state starts as Quiz, its first member, so counting begins at the first call; after
		// End this does nothing.
		switch( m_state )
		{
		case State.Quiz:
			m_quizTimeCounter -= Time.unscaledDeltaTime;
			CheckTimer();
			break;
		}
	}

	private void OnQuizFinished()
	{		
		// Clamped to zero so the gauge is drawn empty; time-up always records Correct.
		m_quizTimeCounter = 0.0f;

		m_state = State.End;
		
		m_correctState = Quiz.CorrectState.Correct;
		m_rightBrainQuiz.OnTimeUp();
	}

	private void UpdateTimer()
	{
		// For example, a timelimit of 10 and a counter of 2.5 give 0.25, so both bars are 75 wide
		// and the text reads "2.50".
		float normalizedCounter = m_quizTimeCounter / m_quizData.timelimit;

		// タイマーを更新する.
		float width = 300f * normalizedCounter;
		m_timeText.Text = m_quizTimeCounter.ToString("f2");
		m_timeBarSprite.width = width;
		m_timeBarHiLight.width = width;
	}

	// 時間切れかを判定する.
	private void CheckTimer()
	{
		// After End, later penalties still lower the counter but no longer redraw or finish again.
		if( m_state == State.Quiz )
		{
			// 終了時間を過ぎているなら終了する.
			if( m_quizTimeCounter < 0 )
			{
				OnQuizFinished();
			}

			UpdateTimer();
		}
	}

	private void OnReduceASTime( float reduceTime )
	{
		// For example, a counter of 3 with a penalty of 5 reaches -2, ends the quiz and shows 0.
		m_quizTimeCounter -= reduceTime;
		CheckTimer();
	}

	// 判定.
	public override Quiz.CorrectState GetCorrectState()
	{
		return m_correctState;
	}

	//finish系は右脳クエストではそもそも出番がないので、、とりあえずオーバーライドしておく
	public override float FinishWaitShowStateTime
	{
		get { return 0.0f; }
	}

	public override float FinishWaitShowQuestionTime
	{
		get { return 0.0f; }
	}
	
	public override float FinishWaitUIHideTime
	{
		// Only the UI hide waits, for one second; the other finish waits are zero.
		get { return 1.0f; }
	}

	public override bool IsEnabledAnswerSE
	{
		get { return false; }
	}

	//ステート定義. 
	private enum State
	{
		Quiz,
		End,
	}

};
