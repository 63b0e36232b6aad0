/*
 * Runs one special quiz as a per-frame state machine, from the request through setup, entry,
 * answering and result to the exit animation. RequestSpQuiz only arms the machine. Update then
 * builds the matching UI, waits for its entry, counts down the time limit and judges the answer.
 * The judgment comes from the returned Quiz.Base when there is one, and from the UI otherwise. The
 * finish step plays the exit in a coroutine and parks the machine in Waiting. The coroutine
 * destroys the UI and raises IsFinish, which the caller polls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpQuizController : MonoBehaviour
{
	public const float WAIT_SHOW_ANSWER_TIME = 0.4f;
	private const float WAIT_UI_HIDE_TIME = 0.3f;

	enum State
	{
		Waiting = 0,
		Setup,
		Enter,
		QuizMain,
		Result,
		Finish,
		Max
	}
	/// <summary>
	/// Starts as Waiting (0), so Update does nothing until RequestSpQuiz sets Setup.
	/// </summary>
	State m_state;

	List<QuizData> m_quizDataList;
	SingleQteData.GaugeParam m_gaugeParam;

	/// <summary>
	/// Countdown length in seconds. A non-zero UI time limit replaces it in EnterSpQuiz, and that
	/// value stays for later quizzes on this controller.
	/// </summary>
	private float m_defTime = 20.0f;
	private SpQuizUIBase m_spQuizUI;
	private AnimationBundleEventListener m_animListener;

	private float m_resumeTime;

	private bool m_isFinish;
	/// <summary>
	/// Set only when the exit routine ends, after the UI object is destroyed.
	/// </summary>
	public bool IsFinish{get{return m_isFinish;}}
	private bool m_isCorrect;
	public bool IsCorrect{get{return m_isCorrect;}}

	private Quiz.Base m_question;
	private bool m_isTimeout;
	private float m_currentTime;

	void SetState(State state)
	{
		m_state = state;
	}



	void Start()
	{
		
	}

	public void Initialize()
	{
	}

	public void OnApplicationPause(bool pause)
	{
		// Only a pause during QuizMain counts. The paused time is charged to the countdown: with
		// 12 s left and a 30 s pause the time clamps to 0, and the next TimeControl step then
		// times out.
		if(m_state == State.QuizMain) {
			if(pause) {
				m_resumeTime = Time.realtimeSinceStartup;
			}
			else {
				float interval = Time.realtimeSinceStartup - m_resumeTime;

				m_currentTime -= interval;
				if(m_currentTime < 0.0f) {
					m_currentTime = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Records the input and resets the result flags; the UI is built on the next Update.
	/// </summary>
	public void RequestSpQuiz(List<QuizData> data, SingleQteData.GaugeParam gaugeParam)
	{
		m_quizDataList = data;
		m_gaugeParam = gaugeParam;
		m_isFinish = false;
		m_isCorrect = false;
		m_isTimeout = false;

		SetState(State.Setup);
	}

	public float GetQuizProgressRate()
	{
		// Only the yes/no UI reports progress; -1 tells callers there is none.
		if(m_spQuizUI is SpYesNoQuizUI) {
			return m_spQuizUI.GetQuizProgressRate();
		}

		return -1.0f;
	}

	void Update()
	{
		// Runs one step per frame, and each handler advances the state only when its condition
		// holds.
		switch(m_state) {
			case State.Setup:
				SetupSpQuiz();
				break;
			
			case State.Enter:
				EnterSpQuiz();
				break;

			case State.QuizMain:

				MainSpQuiz();
				break;

			case State.Result:
				ResultSpQuiz();
				break;

			case State.Finish:
				FinishSpQuiz();
				break;
		}
	}

	public void ForceUpdate()
	{
		// Runs the same single state step outside Unity's own Update call.
		Update();
	}

	void SetupSpQuiz()
	{
		// The quiz type comes from GameManager, not from the requested list; each case spawns its
		// own UI prefab under this object.
		SpQuizData data = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();

		// SPクイズが特別な物の場合 
		switch(data.SpType)
		{
			case SpQuizData.SpQuizType.YesNoSingleQTE:
				// YesNo表示Viewを特種にする
				GameObject yesNoQuizUI_goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/SpYesNoQuizUI")) as GameObject;
				yesNoQuizUI_goPrefab.transform.parent = transform;
				yesNoQuizUI_goPrefab.transform.localPosition = Vector3.zero;	

				m_spQuizUI = yesNoQuizUI_goPrefab.GetComponent<SpQuizUIBase>();
				m_spQuizUI.RequestQuestion(m_quizDataList);
				m_spQuizUI.SetGaugeParam(m_gaugeParam);
				m_spQuizUI.SetOnAnswerCallback(OnCorrectQuestion, OnIncorrectQuestion);
				m_question = null;
				
				SetState(State.Enter);
			break;

			case SpQuizData.SpQuizType.RightBrainPanelQTE:
			{
				GameObject rightBrainQuizUI_goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/SpRightBrainQuizUI")) as GameObject;
				rightBrainQuizUI_goPrefab.transform.parent = transform;
				rightBrainQuizUI_goPrefab.transform.localPosition = Vector3.zero;
				
				SpRightBrainQuizUI spQuizUI = rightBrainQuizUI_goPrefab.GetComponent<SpRightBrainQuizUI>();
				m_spQuizUI = spQuizUI;

				// Parks the machine until the right-brain UI runs the callback, which moves it to
				// Enter.
				SetState(State.Waiting);

				// The returned quiz is used only by DebugForcePlay.
				m_quizRightBrain = spQuizUI.RequestQuestion(m_quizDataList[0], ()=>
				{
					SetState(State.Enter);
				});

				m_question = null;
				break;
			}

			case SpQuizData.SpQuizType.CountUpPanelQTE:
			{
				GameObject countUpQuizUI_goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/SpCountUpQuizUI")) as GameObject;
				countUpQuizUI_goPrefab.transform.parent = transform;
				countUpQuizUI_goPrefab.transform.localPosition = Vector3.zero;

				SpCountUpQuizUI spQuizUI = countUpQuizUI_goPrefab.GetComponent<SpCountUpQuizUI>();
				m_spQuizUI = spQuizUI;

				spQuizUI.RequestQuestion(m_quizDataList[0]);

				m_question = null;
				SetState(State.Enter);
			}
			break;

			case SpQuizData.SpQuizType.TimingPanelQTE:
			{
				GameObject timingQuizUI_goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/SpTimingQuizUI")) as GameObject;
				timingQuizUI_goPrefab.transform.parent = transform;
				timingQuizUI_goPrefab.transform.localPosition = Vector3.zero;

				SpTimingQuizUI spQuizUI = timingQuizUI_goPrefab.GetComponent<SpTimingQuizUI>();
				m_spQuizUI = spQuizUI;

				// Timing quizzes give this controller to the UI and are judged through the
				// returned quiz.
				m_question = spQuizUI.RequestQuestion(m_quizDataList[0], this);

				SetState(State.Enter);
			}
			break;

			default:
				GameObject goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/SpQuizUI")) as GameObject;
				goPrefab.transform.parent = transform;
				goPrefab.transform.localPosition = Vector3.zero;

				m_spQuizUI = goPrefab.GetComponent<SpQuizUIBase>();

				m_question = m_spQuizUI.RequestQuestion(m_quizDataList);
				// Routes the generic UI's cancel button to OnCancelPressed.
				m_spQuizUI.SetCancelCallback(OnCancelPressed);
				SetState(State.Enter);
				break;
		}
	}

	void EnterSpQuiz()
	{
		// Polled each frame until the UI's entry reports done.
		if(m_spQuizUI.IsFinishEnter() == false) {
			return;
		}

		if(m_question != null) {
			m_question.OnEntry();
		}
		else {
			m_spQuizUI.OnEntry();
		}

		float timeLimit = m_spQuizUI.GetTimeLimit();
		if(timeLimit != 0.0f) {
			m_defTime = timeLimit;
		}

		// The countdown always restarts from the full limit.
		m_currentTime = m_defTime;
				
		SetState(State.QuizMain);
	}

	void MainSpQuiz()
	{
		TimeControl();

		if(m_isTimeout) {
			// A timeout is judged incorrect, whatever the UI shows.
			m_isCorrect = false;
			SetState(State.Result);
			return;
		}

		m_spQuizUI.MainSpQuiz();

		if(m_question != null) {
			// 定義
			Quiz.CorrectState state = m_question.GetCorrectState();
			// 判定
			if(state != Quiz.CorrectState.NoAnswer) {
				// 正解判定
				m_isCorrect = (m_question.GetCorrectState() == Quiz.CorrectState.Correct);

				SetState(State.Result);
			} else {
				// 判定処理をスキップ
			}
		}
		else {
			Quiz.CorrectState state = m_spQuizUI.GetCorrectState();

			if(state != Quiz.CorrectState.NoAnswer) {
				m_isCorrect = (state == Quiz.CorrectState.Correct);

				// 超集中型QTE用に1Updateをまたぐ演出を可能にする処理
				// ※判定結果中に判定が更新され得る場合は、QuizFinishやNext処理に移行するまで
				// rescalcを含むスコア計算を行えない可能性がある
				if(m_spQuizUI is SpTimingQuizUI) {
					// Runs the result step in this same frame, leaving the machine in Finish.
					ResultSpQuiz();
				}
				else {
					SetState(State.Result);
				}

			} else {
				// 判定処理をスキップ
			}
		}
	}

	void ResultSpQuiz()
	{	
		OnAnswer();

		SetState(State.Finish);
	}

	void FinishSpQuiz()
	{
		StartCoroutine(finishSpQuizRoutine());
		// Moving to Waiting right away keeps later frames from starting the coroutine again.
		SetState(State.Waiting);
	}

	IEnumerator finishSpQuizRoutine()
	{
		if(m_spQuizUI == null) {
			m_isFinish = true;
			yield break;
		}

		/// < 問題が解かれた タイミング / 処理
		

		m_spQuizUI.SetCancelCallback(null);

		// 演出待ち：答え then 表示処理
		if(m_spQuizUI.FinishWaitShowStateTime > 0.0f) {
			// WaitForSeconds follows Time.timeScale, unlike the countdown, which uses unscaled
			// time.
			yield return new WaitForSeconds(m_spQuizUI.FinishWaitShowStateTime);
		}

		// 判定処理
		if(m_question != null) {
			if(m_isTimeout) {
				// A timed-out question gets OnTimeUp instead of an answer.
				m_question.OnTimeUp();
			}
			else {
				m_question.OnAnswer(m_isCorrect);
			}
		}
		
		// 演出待ち：答え then 表示処理
		if(m_spQuizUI.FinishWaitShowQuestionTime > 0) {
			yield return new WaitForSeconds(m_spQuizUI.FinishWaitShowQuestionTime);
		}

		if(m_isCorrect) {
			// A timeout hides the window the same way as a correct answer; only a wrong answer
			// uses InCollect.
			m_spQuizUI.HidePanelWindow(SpQuizUIBase.MoveType.Collect);
		} else if(m_isTimeout) {
			m_spQuizUI.HidePanelWindow(SpQuizUIBase.MoveType.Collect);
		} else {
			m_spQuizUI.HidePanelWindow(SpQuizUIBase.MoveType.InCollect);
		}

		// 演出待ち：答え then 表示処理
		if(m_spQuizUI.FinishWaitShowAnswerTime > 0) {
			yield return new WaitForSeconds(m_spQuizUI.FinishWaitShowAnswerTime);
		}

		m_spQuizUI.MoveSpQuizUI(SpQuizUIBase.MoveType.Hide, 0.8f, 0.0f);
		m_spQuizUI.MoveSpQuestionUI(-880, 0.8f, 0.0f);


		/// 演出が終わり、UIのAnimationが終わる事を待ってから、正解・不正解情報を伝える
		if(m_spQuizUI.FinishWaitUIHideTime > 0) {
			yield return new WaitForSeconds(m_spQuizUI.FinishWaitUIHideTime);
		}

		if(m_spQuizUI != null) {
			// The UI is destroyed before m_isFinish is raised, so a caller never sees IsFinish
			// while the UI still exists.
			Destroy(m_spQuizUI.gameObject);
		}
				
		m_isFinish = true;
	}

	void OnAnswer()
	{
		m_spQuizUI.PlayQuizResultAnimation(m_isCorrect);

		MoveQuestionOnAnswerUI();
	}

	void MoveQuestionOnAnswerUI()
	{
		float adjDstY = 0f;
		// MARK：クイズの種類によって、判定結果でのUI位置調整の値が違います
		// ※全部分かるわけではないので適時、調整がかかっています
		Quiz.Type type = (Quiz.Type)m_quizDataList[0].type;
		switch(type) {
		case Quiz.Type.ChangeChara:
			if(m_isCorrect) {
				adjDstY = -215;
			}
			else if(m_isTimeout) {
				adjDstY = -215;
			}
			else {
				adjDstY = -150;
			}
			break;
		}

		if(adjDstY != 0f) {
			m_spQuizUI.MoveSpQuestionUI(adjDstY, 0.6f, 0.0f);
		}

		// m_isCorrect is false on a timeout, so the order is correct, then timeout, then wrong
		// answer.
		if(m_isCorrect) {
			if(m_spQuizUI.IsEnabledAnswerSE) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1);
			}

			m_spQuizUI.MoveSpQuizUI(SpQuizUIBase.MoveType.Collect, 0.6f, 0.0f);
		} else if(m_isTimeout) {
			if(m_spQuizUI.IsEnabledAnswerSE) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
			}

			m_spQuizUI.MoveSpQuizUI(SpQuizUIBase.MoveType.TimeOut, 0.6f, 0.0f);
		} else {
			if(m_spQuizUI.IsEnabledAnswerSE) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
			}

			m_spQuizUI.MoveSpQuizUI(SpQuizUIBase.MoveType.InCollect, 0.6f, 0.0f);
		}
	}

	void TimeControl()
	{
		// The countdown ignores Time.timeScale. Example: with m_defTime 20 and 5 unscaled seconds
		// gone, the gauge gets (20, 15).
		m_currentTime -= Time.unscaledDeltaTime;

		// タイミングQTEは入力演出の終了をタイムアウトとする
		if(m_spQuizUI is SpTimingQuizUI) {
			SingleQteEffect QteEffect = EL_Singleton<QuizManager>.I.QteEffect;

			if(QteEffect != null) {
				var animator = QteEffect.GetAnimator();

				// Animatorのステートを取得..
				if(animator != null) {
					AnimatorStateInfo animState = animator.GetCurrentAnimatorStateInfo(0);
					// 入力演出中でない、または演出が終了していればタイムアウト
					if(!animState.IsName("QTE_Input") || animState.normalizedTime >= 1.0f) {
						m_currentTime = -1f;				//強制的に0以下へ
					}
				}
			}
		}

		// MainSpQuiz leaves QuizMain right after a timeout, so this branch runs once per quiz.
		if(m_currentTime < 0) {
			// タイムアウト：自動で不正解にしておく
			if(m_question != null) {
				m_question.SelectIncorrectID();
			}
			else {
				m_spQuizUI.PlayIncorrect();
			}

			m_isTimeout = true;

			m_spQuizUI.UpdateTimerGauge(m_defTime, 0);
		} else {
			m_spQuizUI.UpdateTimerGauge(m_defTime, m_currentTime);
		}
	}

	System.Action m_onCorrect;
	System.Action m_onIncorrect;
	/// <summary>
	/// Only the yes/no UI is wired to these, through OnCorrectQuestion and OnIncorrectQuestion,
	/// which skip unset callbacks.
	/// </summary>
	public void SetAnswerCallback(System.Action onCorrect, System.Action onIncorrect)
	{
		m_onCorrect = onCorrect;
		m_onIncorrect = onIncorrect;
	}

	void OnCorrectQuestion()
	{
		if(m_onCorrect != null) {
			m_onCorrect();
		}
	}

	void OnIncorrectQuestion()
	{
		if(m_onIncorrect != null) {
			m_onIncorrect();
		}
	}

	Quiz.Base m_quizRightBrain;

	void OnCancelPressed()
	{
		// GetType equality admits Quiz.ChangeChara itself, not subclasses.
		if(m_question == null || m_question.GetType() != typeof(Quiz.ChangeChara)) { 
			return;
		}

		Quiz.ChangeChara chara = (Quiz.ChangeChara)m_question;

		// 正解判定されていたら処理しない
		Quiz.CorrectState state = m_question.GetCorrectState();
		if(state != Quiz.CorrectState.NoAnswer) {
			return;
		}

		TargetArea target_area = chara.GetComponentInChildren<TargetArea>();
		TargetChara[] targetCharas = chara.GetComponentsInChildren<TargetChara>();

		// Each matching child restarts and clears all target effects; after the loop the next
		// target effect is turned on.
		foreach(TargetChara child in targetCharas) {
		// 1番目から埋まっていて、自分が埋まっている場合
		if(child.GetBlankAtFirst() && !child.GetBlank()) {
			child.Restart();
			target_area.DeactivateAllTargetEff();
		}
	}
		target_area.ActivateNextTargetEff();

		chara.OnCancelPressed();
	}

	public void DebugForcePlay(bool correct)
	{
		// Acts only while the quiz is running; yes/no quizzes ignore it.
		if(m_state == State.QuizMain) {
			SpQuizData data = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();
			if(data == null) {
				return;
			}

			switch(data.SpType) {
				case SpQuizData.SpQuizType.YesNoSingleQTE:
					break;

				case SpQuizData.SpQuizType.RightBrainPanelQTE:
				case SpQuizData.SpQuizType.TimingPanelQTE:
					// m_quizRightBrain is assigned only in the right-brain setup case.
					if(m_quizRightBrain != null) {
						if(correct) {
							m_quizRightBrain.Correct();
						}
						else {
							m_quizRightBrain.Incorrect();
						}
					}
					break;

				default:
    				// Sets the verdict directly and jumps to Result, bypassing the UI's own
    				// judgment.
    				m_isCorrect = correct;
					SetState(State.Result);
					break;
			}
		}
	}
}
