/*
 * Runs the multi-quiz mode of the quiz manager, in which one turn chains several quizzes. The mode
 * starts from a card buff (ApplyMultipleQuiz) or from the quest's linked panels
 * (SetupLinkingPanelMode); both call InitialzeMultipleQuiz and start the panel controller.
 * SetAdditionalMultipleQuizList fills additionalCurrentQuizList, which the attack-ratio
 * calculation reads. Each answer goes through MultipleQuizContinueQuestion or
 * OnMultipleQuizFinishAnswerReaction. These record the result, play sound and banners, hide the
 * deck and slide the answer window and UI panel, or switch to the rewind quiz on a wrong answer. A
 * coroutine then replays combo rules over all answered quizzes, applies special panels and
 * notifies the quest manager, and FinishMultipleQuiz and the Destory methods tear the mode down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quiz;

public partial class QuizManager : EL_Singleton<QuizManager> {

	/// <summary>
	/// Linking-panel mode needs at least two linked panels in the current quest; with no quest data
	/// it is off.
	/// </summary>
	private bool IsLinkingPanelMode(){
		QuestData questData = EL_Singleton<GameManager>.GetInstance ().GetCurrentQuestData ();
		if (questData == null)
			return false;
		return questData.linkingPanelNum >= 2;
	}

	/// <summary>
	/// Returns 0 when there is no current quest, which SetupLinkingPanelMode treats as below its
	/// minimum of 2.
	/// </summary>
	private int GetLinkingPanelNum(){
		QuestData questData = EL_Singleton<GameManager>.GetInstance ().GetCurrentQuestData ();
		if (questData == null)
			return 0;
		return questData.linkingPanelNum;
	}

	/// <summary>
	/// Returns a percentage. It returns 100, a 1.0 multiplier, when the game manager or ratio list
	/// is missing or the index is past the end of the list. Callers in this file pass indices from
	/// 0 to 3.
	/// </summary>
	private int GetLinkingPanelAttackRatio(int attackRatioIndex){
		GameManager gm = EL_Singleton<GameManager>.GetInstance ();
		if (gm == null)
			return 100;
		List<int> ratioList = gm.GetLinkingPanelFinalAttackRatioList();
		if (ratioList == null || attackRatioIndex >= ratioList.Count)
			return 100;
		return ratioList[attackRatioIndex];
	}

	/// <summary>
	/// Shows the position of the current quiz within the set as a one-based number, so controller
	/// index 0 shows 1. The number starts flattened to zero height and its y scale tweens up to
	/// 0.75 over 0.3 seconds, so it unfolds vertically.
	/// </summary>
	public void RunNumOpenAnimation() {
		Number quizUINumber = GetTargetQuizUINumber();
		if(quizUINumber == null) {
			return;
		}
		Utils.DeactivateChildren(quizUINumber.gameObject, true);
		
		int multipleQuizCurrentQuizNum = m_quizController.GetMultipleQuizCurrentQuizNum();
		quizUINumber.SetNumber(multipleQuizCurrentQuizNum + 1);
		
		const float LARGE_SCALE = 0.75f;
		// Zero y scale is the starting point of the ScaleTo below, while x is already at its final
		// 0.75.
		quizUINumber.transform.localScale = new Vector3(LARGE_SCALE, 0f, 1f);
		quizUINumber.number1.transform.localScale = new Vector3(LARGE_SCALE, LARGE_SCALE, 1f);
		
		// Keeps the existing z so that only the x and y position change.
		float storeZ = quizUINumber.transform.localPosition.z;
		quizUINumber.transform.localPosition = new Vector3(-88f, EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y, storeZ);
		
		const float duration = 0.3f;
		iTween.ScaleTo(quizUINumber.gameObject, iTween.Hash(
			"y", LARGE_SCALE,
			"islocal", true,
			"time", duration,
			"absoluteapply", true));
	}

	/// <summary>
	/// Undoes the open animation by restoring the counter to local origin and unit scale. It then
	/// stops any running tween, so an unfinished ScaleTo from RunNumOpenAnimation cannot keep
	/// changing the scale after the reset.
	/// </summary>
	public void RunNumCloseAnimation() {
		Number quizUINumber = GetTargetQuizUINumber();
		if(quizUINumber != null) {
			float storeZ = quizUINumber.transform.localPosition.z;
			
			quizUINumber.transform.localPosition = new Vector3(0f, 0f, storeZ);
			quizUINumber.transform.localScale = Vector3.one;
			quizUINumber.number1.transform.localScale = Vector3.one;
									
			iTween.Stop(quizUINumber.gameObject);
		}
	}

	// システム側の都合で、現在解いているクエストデータを取得
	public QuizData GetMultipleQuizCurrentQuizData(){
		return m_quizController.GetMultipleQuizCurrentQuizData ();
	}
	
	// システム側の都合で、現在解いているクエストがMultipleQuizSystem内で
	// 何番目かを取得
	public int GetMultipleQuizCurrentQuizNum(){
		return m_quizController.GetMultipleQuizCurrentQuizNum ();
	}

	/// <summary>
	/// Dispatches the answer reaction only for the four quiz types that IsNeedDelay also lists; any
	/// other quiz type does nothing here.
	/// </summary>
	public void OnAnswerRecationNotOnlyMoveByQuizType(QuizData quizData, bool _isCorrect){

		if (GetCurrentQuizType () == (int)Quiz.Type.LineMatching){
			OnAnswerReaction_At_LineMatchingQuiz (quizData, _isCorrect, true, false);
			return;
		} else if (GetCurrentQuizType () == (int)Quiz.Type.QSMultiAnswers){
			OnAnswerReaction_At_MultiAnswerQuiz (quizData, _isCorrect, true, false);
			return;
		} else if (GetCurrentQuizType () == (int)Quiz.Type.JudgeGroup){
			OnAnswerReaction_At_JudgeGroupQuiz (quizData, _isCorrect, true, false);
			return;
		} else if (GetCurrentQuizType () == (int)Quiz.Type.TraceChara){
			OnAnswerReaction_At_TraceCharaQuiz (quizData, _isCorrect, true, false);
			return;
		}
	}

	// 設計書通りなら1.5秒待機するクイズ
	private bool IsNeedDelay(){
		switch (GetCurrentQuizType ()) {
		case (int)Quiz.Type.QSMultiAnswers:
		case (int)Quiz.Type.LineMatching:
		case (int)Quiz.Type.JudgeGroup:
		case (int)Quiz.Type.TraceChara:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Handles one answer within the set. A wrong answer takes the rewind branch when a rewind quiz
	/// is available, meaning a valid deck manager, a game that is not over, and
	/// CheckValidRewindQuizAwake returning true. That branch marks the quiz wrong, skips the
	/// OnAnswered notification and onComplete, and ends in RewindQuizAnswerIncorrect state. Every
	/// other case runs the common path and passes onComplete on.
	/// </summary>
	public void MultipleQuizContinueQuestion(QuizData quizData, float quizTime, System.Action onComplete){
		
		m_canInvokeSpPanelEffectWhenCorrected = false;
		SetState(State.MultipleQuizContinueQuestion);
		bool needDelay = IsNeedDelay ();
		bool isAnswerCorrect = (m_question.GetCorrectState() == Quiz.CorrectState.Correct);
		bool hasRewindQuiz = (EL_Singleton<DeckManager>.IsValid () && ! EL_Singleton<DeckManager>.I.IsGameOver ()) ? 
				EL_Singleton<DeckManager>.I.CheckValidRewindQuizAwake () :
				false;
		// A correct answer never takes the rewind branch, whatever hasRewindQuiz says.
		bool isInCorrectRewindQuiz = isAnswerCorrect ? false : hasRewindQuiz;
		if (isInCorrectRewindQuiz) {
			
			if(IsFreezingAnswerTime){
				PlayDisableCountStopAnimation(null, false, false);
			}
			MultipleQuizIncorrectRewindQuiz(quizData);
		} else {
			MultipleQuizCommonAnswered (quizData, isAnswerCorrect, onComplete, needDelay);
		}
		
		// These are the default end positions. With a delay, the window ends lower at -510 and
		// every move waits 1.5 seconds. A wrong answer on a type without a delay ends higher: for
		// example, the window stops at -372 and the panel at -128 with no wait.
		float windowEndYpos = -450.0f;
		float panelEndYpos = -192.0f;
		float panelMoveWait = 0.0f;
		if (needDelay) {
			panelMoveWait = 1.5f;
			windowEndYpos = -510.0f;
			panelEndYpos = -192.0f;
		}
		QuestManager questMan = EL_Singleton<QuestManager>.GetInstance ();
		if (questMan != null && !isInCorrectRewindQuiz) {
			questMan.NotifyObserver (new EventData (EventData.Pattern.OnAnswered, quizData)); 
		}
		// サウンド再生
		if (isAnswerCorrect) {
			m_quizController.PlayCorrectSound(timeState);
			// Only time states ordered before Slow play an answer message, which is picked by
			// indexing AnswerMessage with the enum value.
			if (timeState < QuizManager.TimeState.Slow) {
				Utils.DeactivateChildren(AnswerMessage[(int)timeState], true);
				AnswerMessage[(int)timeState].animation.Play();
			}
			// The deck hide uses the same panelMoveWait as WindowAndPanelMove, so the deck and the
			// panels start moving together.
			EL_Singleton<DeckManager>.GetInstance ().HideDeck (DeckManager.DeckHideType.Collect, panelMoveWait);
		} else {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
			EL_Singleton<DeckManager>.GetInstance ().HideDeck (DeckManager.DeckHideType.Incollect, panelMoveWait);
			if(! needDelay){
				windowEndYpos = -372.0f;
				panelEndYpos = -128.0f;
			}
		}
		// The final argument false marks these log entries as non-final;
		// OnMultipleQuizFinishAnswerReaction passes true.
		UpdateQuizLog(quizData, (isAnswerCorrect), false);
		UpdatePvnLog((isAnswerCorrect), quizTime, false);
		isPlaySpecialPanelEffect = false;
		
		// In the rewind case the window slides only when there is no delay. Then effectTime is
		// stamped with Time.time before RewindQuiz and the rewind action list start.
		if (!isInCorrectRewindQuiz) {
			WindowAndPanelMove(windowEndYpos, panelEndYpos, needDelay);
		} else {
			if( ! needDelay){
				WindowAndPanelMove(windowEndYpos, panelEndYpos, needDelay);
			}
			SetState(State.RewindQuizAnswerIncorrect);
			effectTime = Time.time;
			RewindQuiz();
			SetupRewindQuizActionList();
		}
	}

	/// <summary>
	/// Moves AnswerWindow and the target UI panel to the given local y over 0.5 seconds with the
	/// same easing and delay, which is 1.5 seconds when needDelay is set, so both arrive together.
	/// The window tween calls OnUpdateMoveAnswerWindow every frame and OnCompleteMoveAnswerWindow
	/// at the end, both on this object.
	/// </summary>
	private void WindowAndPanelMove(float endWindowYpos, float endPanelYpos, bool needDelay){
		float panelMoveWait = 0.0f;
		if (needDelay) {
			panelMoveWait = 1.5f;
		}
		iTween.MoveTo(AnswerWindow, iTween.Hash(
		"isLocal", true,
		"y", endWindowYpos,
		"time", 0.5f,
		"delay", panelMoveWait,
		"easetype", iTween.EaseType.easeInOutQuart,
		"onupdate", "OnUpdateMoveAnswerWindow",
		"onupdatetarget", gameObject,
		"oncomplete", "OnCompleteMoveAnswerWindow",
		"oncompletetarget", gameObject,
		"absoluteapply", true,
		"absolutecomplete", true));
		
		GameObject uiPanel = GetTargetUIPanel ();
		iTween.MoveTo(uiPanel, iTween.Hash(
			"isLocal", true,
			"y", endPanelYpos,
			"time", 0.5f,
			"delay", panelMoveWait,
			"easetype", iTween.EaseType.easeInOutQuart,
			"absoluteapply", true));
	}

	/// <summary>
	/// Records the result on quizData, with isExcellent taken from timeState, and on the question
	/// unless time ran out, then plays the correct or wrong banner. onComplete is handed to the
	/// multi-quiz UI, which adds its marker at the question's maru position. Without that UI,
	/// onComplete runs at once so the caller is not left waiting.
	/// </summary>
	private void MultipleQuizCommonAnswered(QuizData quizData, bool is_collect, System.Action onComplete,
	                                        bool needDelay){
		if (m_question != null && !isTimeOver) {
			m_question.OnAnswer(is_collect);
		}
		
		quizData.isCollect = is_collect;
		quizData.isExcellent = (timeState == QuizManager.TimeState.Excellent) ? true : false;
		if (is_collect) {
			Utils.DeactivateChildren(Collect, true);
			Collect.animation.Play();
			// The combo badge is hidden here; the special-panel coroutine shows it again if the
			// combo rose.
			GameObject combo = Collect.transform.FindChild("renzoku").gameObject;
			if (combo != null) {
				combo.SetActive(false);
			}
		} else {
			Utils.DeactivateChildren(InCollect, true);
			InCollect.animation.Play();
		}
		if (m_MultipleQuizUI != null) {
			m_MultipleQuizUI.ApplyAdditionalQuizUI (m_quizController.GetMultipleQuizCurrentQuizNum(),
			                                       quizData,
			                                       m_question.GetMaruObjectPosition (), 
			                                       onComplete,
			                                       needDelay);
		} else if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// Does the same bookkeeping as MultipleQuizCommonAnswered with the answer forced to wrong, but
	/// adds no UI marker and calls no onComplete, because the rewind flow takes over.
	/// </summary>
	private void MultipleQuizIncorrectRewindQuiz(QuizData quizData){
		if (m_question != null && !isTimeOver) {
			m_question.OnAnswer(false);
		}
		
		quizData.isCollect = false;
		quizData.isExcellent = (timeState == QuizManager.TimeState.Excellent) ? true : false;
		Utils.DeactivateChildren(InCollect, true);
		InCollect.animation.Play();
	}

	/// <summary>
	/// Clears the finished question and its text, then slides the deck, window and panel back over
	/// 0.5 seconds: the window to pos_AnswerWindow.y and the panel to 0. The text tween is stopped
	/// first so it cannot write into the cleared text. Completion of the window tween calls
	/// OnCompletePanelAnimation.
	/// </summary>
	public void MultipleQuizNextQuiz () {
		if (m_question != null) {
			Object.Destroy (m_question.gameObject);
			m_question = null;
		}

		iTween.StopByName(gameObject, m_questionTextItweenName);
		SetQuestionText(string.Empty);

		EL_Singleton<DeckManager>.GetInstance ().ShowMove (DeckManager.DeckHideType.QuestionStart, 0.0f, 0.5f,
				iTween.EaseType.easeInOutQuart);
		iTween.MoveTo(AnswerWindow, iTween.Hash("y", pos_AnswerWindow.y,
				"time", 0.5f,
				"isLocal", true,
				"easetype", iTween.EaseType.easeInOutQuart,
				"oncomplete", "OnCompletePanelAnimation",
				"oncompletetarget", gameObject,
				"absoluteapply", true,
				"absolutecomplete", true));
		
		GameObject uiPanel = GetTargetUIPanel();
		iTween.MoveTo(uiPanel, iTween.Hash("isLocal", true,
				"y", 0.0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInOutQuart,
				"absoluteapply", true));
	}

	/// <summary>
	/// iTween invokes this by name as the oncomplete of the window tween in MultipleQuizNextQuiz;
	/// it hands control to the quiz controller.
	/// </summary>
	void OnCompletePanelAnimation(){
		m_quizController.PreNextQuickQuiz();
	}

	/// <summary>
	/// Resets the per-question flags, increments QuizNum, builds the next question and puts the
	/// manager into Pre state, with pretime supplied by the panel controller.
	/// </summary>
	public void PreNextMultipleQuiz(QuizData quizData) {
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		if (questManager != null) {
			questManager.NotifyObserver(new EventData(EventData.Pattern.SelectGenrePanelMoved, GetMultipleQuizCurrentQuizData ())); 
		}
		
		effectTime = 0;
		
		isCorrect = false;
		isTimeOver = false;

		QuizNum++;

		// A null quizData builds a type 0 question. SetupQuestion must assign m_question, because
		// EnterAnswers is called on it two lines later.
		SetupQuestion(quizData, ((quizData == null) ? 0 : quizData.type));

		GetTargetQuizTimeGauge().RequestBlink();
		m_question.EnterAnswers();
		
		pretime = m_panelController.SetupNextQuestionInfo();
		
		GetTargetQuizSysFont().Text = string.Empty;
		
		SetState(State.Pre);
	}
	
	/// <summary>
	/// Handles the finishing answer of the set. It follows the same steps as
	/// MultipleQuizContinueQuestion, except that the logs are written before the answer branch with
	/// the final flag true and GetQuizAnswerTime. When time ran out, a wrong answer neither hides
	/// the deck nor slides the window. It also drains the time bars.
	/// </summary>
	public void OnMultipleQuizFinishAnswerReaction(QuizData quizData, bool is_collect, System.Action onComplete) {
		m_canInvokeSpPanelEffectWhenCorrected = false;
		SetState(State.MultipleQuizContinueQuestion);
		bool needDelay = IsNeedDelay ();
		bool hasRewindQuiz = (EL_Singleton<DeckManager>.IsValid () && ! EL_Singleton<DeckManager>.I.IsGameOver ()) ?
				EL_Singleton<DeckManager>.I.CheckValidRewindQuizAwake () :
				false;
		bool isInCorrectRewindQuiz = is_collect ? false : hasRewindQuiz;

		UpdateQuizLog(quizData, (is_collect), true);
		UpdatePvnLog((is_collect), GetQuizAnswerTime(), true);

		if (isInCorrectRewindQuiz) {
			MultipleQuizIncorrectRewindQuiz(quizData);
		} else {
			MultipleQuizCommonAnswered (quizData, is_collect, onComplete, needDelay);
		}

		float windowEndYpos = -450.0f;
		float panelEndYpos = -192.0f;
		float panelMoveWait = 0.0f;
		if (needDelay) {
			panelMoveWait = 1.5f;
			windowEndYpos = -510.0f;
			panelEndYpos = -192.0f;
		}
		QuestManager questMan = EL_Singleton<QuestManager>.GetInstance ();
		if (questMan != null && !isInCorrectRewindQuiz) {
			questMan.NotifyObserver (new EventData (EventData.Pattern.OnAnswered, quizData)); 
		}

		// サウンド再生
		if (is_collect) {
			m_quizController.PlayCorrectSound(timeState);
			if (timeState < QuizManager.TimeState.Slow) {
				Utils.DeactivateChildren(AnswerMessage[(int)timeState], true);
				AnswerMessage[(int)timeState].animation.Play();
			}
		} else {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
		}
		
		
		
		if (!is_collect) {
			if(!isTimeOver){
				EL_Singleton<DeckManager>.GetInstance ().HideDeck (DeckManager.DeckHideType.Incollect, panelMoveWait);
			}
			if(! needDelay){
				windowEndYpos = -372.0f;
				panelEndYpos = -128.0f;
			}
		} else {
			EL_Singleton<DeckManager>.GetInstance ().HideDeck (DeckManager.DeckHideType.Collect, panelMoveWait);
		}
		
		
		// The time bar and its highlight shrink to zero width after the panel wait, over
		// GetQuizRestTime divided by DefaultQuizTime. For example, a rest time of 6 and a default
		// of 20 give a 0.3-second drain.
		iTween.ScaleTo(GetTargetTimeBar(),
		               iTween.Hash("x", 0, "time", GetQuizRestTime() / DefaultQuizTime,
		            		   "delay", panelMoveWait,
		            		   "easetype", iTween.EaseType.linear,
		            		   "absoluteapply", true));
		
		iTween.ScaleTo(GetTargetTimeBarHiLight(),
		               iTween.Hash("x", 0, "time", GetQuizRestTime() / DefaultQuizTime,
		            		   "delay", panelMoveWait,
		            		   "easetype", iTween.EaseType.linear,
		            		   "absoluteapply", true));
		
		if (!isInCorrectRewindQuiz) {
			if(!isTimeOver){
				WindowAndPanelMove(windowEndYpos, panelEndYpos, needDelay);
			}
		} else {
			if( ! isTimeOver && ! needDelay){
				WindowAndPanelMove(windowEndYpos, panelEndYpos, needDelay);
			}
			SetState(State.RewindQuizAnswerIncorrect);
			effectTime = Time.time;
			RewindQuiz();
			SetupRewindQuizActionList();
		}
	}

	public void RunMultipleQuizSpecialPanelEffect(QuizData quizData, int currentQuickQuizNum){
		StartCoroutine (_OnCompleteMultipleQuizSpecialPanelEffect (quizData, currentQuickQuizNum));
	}

	/// <summary>
	/// Replays the combo rules over quizzes 0 through currentQuickQuizNum, then applies the correct
	/// or incorrect outcome once for the whole set. After that it applies special panels, waits for
	/// their stagger, shows the all-correct display or resets the UI, notifies the quest manager
	/// and updates the combo display.
	/// </summary>
	IEnumerator _OnCompleteMultipleQuizSpecialPanelEffect(QuizData quizData, int currentQuickQuizNum){
		QuestManager questMan = EL_Singleton<QuestManager>.GetInstance ();
		int correct_num = GetCorretQuizDataList (true).Count;
		bool isTotalCorrect = correct_num > 0;
		int startComboNum = questMan.comboNum;
		
		List<QuizData> total_quizlist = GetMultipleQuizAllQuizData ();
		// afterComboNum starts from the current combo and is adjusted once per quiz. For example,
		// combo 4 with answers correct, wrong, correct and no buffs goes 5, then 2 by integer
		// halving, then 3.
		int afterComboNum = questMan.comboNum;
		
		// The bound is inclusive, and indices past the end of the quiz list are skipped.
		for (int iCnt=0; iCnt<=currentQuickQuizNum; iCnt++) {
			if (iCnt >= total_quizlist.Count) {
				continue;
			}
			if (total_quizlist [iCnt].isCollect) {
				int addComboCount = 1;
				// Under the ChainStun buff a correct answer still counts toward totalCorrectNum
				// but adds nothing to the combo.
				if(m_fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.ChainStun)){
					addComboCount = 0;
				}
				questMan.totalCorrectNum += 1;
				afterComboNum += addComboCount;
				questMan.negativeComboNum = 0;
			} else {
				FieldBuffManager fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
				// もし護石　チェインプロテクション　があったら、
				bool isChainProtection = fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.ChainProtection);
				// もし護石 覚醒チェインプロテクション　があったら、
				bool isAwakeChainProtection = fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.AwakeChainProtection);
				// Plain ChainProtection always prevents halving. The awake variant prevents it
				// only while questMan.comboNum, the combo from before this loop, is above zero,
				// and each use reduces its count.
				if(isChainProtection || (isAwakeChainProtection && questMan.comboNum > 0)){
					// チェインプロテクションが発動した！
					UnityEngine.GameObject effectChainProtect = fieldBuffMgr.PlaySpSkillEffect("EF_ChainProtection_Guard_iwn355sgif");
					if(effectChainProtect != null){
						effectChainProtect.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();
					}
					if(isAwakeChainProtection){
						fieldBuffMgr.ReduceAwakeChainProtectionCount(effectChainProtect);
					}
				} else {
					afterComboNum /= 2;
				}
				questMan.negativeComboNum += 1;
			}
		}
		
		// The combo is written once, after all quizzes have been replayed.
		questMan.SetComboNum (afterComboNum, true);
		
		// One correct answer is enough for the set to count as correct.
		if (isTotalCorrect) {
			// 全問答えが不正解だった場合、★を表示しない。
			EL_Singleton<DeckManager>.GetInstance ().InitAnswerSkill ();
			AnswerCollect (quizData);
			
			// 無限アサシンのダメージ表示Delay問題
			m_isCorrectDelay = true;
			DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance ();
			deckMan.SetupAnswerSkill (timeState);
			if (deckMan.answerSkillList.Count > 0) {
				EL_Singleton<GameManager>.GetInstance ().battleUI.GetComponent<BattleUI> ().PlayAnswerSkill (true);
			}
		} else {
			
			AnswerIncorrect (quizData, 41.9f, 0.2f);
		}
		
		ApplySpecialPanelFuncByMultipleQuiz ();
		
		// Waits 0.5 seconds for each special panel beyond the first, so three panels give 1.0
		// second, matching the 0.5-second stagger in ApplySpecialPanelFuncByMultipleQuiz.
		m_MultiSpPanelDelay = 0.5f * Mathf.Max(GetCurrentPanelTypes (true).Count - 1, 0);
		yield return new WaitForSeconds (m_MultiSpPanelDelay);
		
		// The all-correct display needs more than one correct answer. Otherwise, after 1 second
		// the next-question info is cleared and the UI is reset.
		if (m_quizController.IsMultipleQuizAllCorrect ()
			&& correct_num > 1) {
			// おめでとう
			m_MultipleQuizUI.ShowAllCorrect ();
		} else {
			StartCoroutine (Utils.WaitForSecondsCallback (1.0f, () => {
				if (m_panelController != null) {
					m_panelController.ClearNextQuestionInfo ();
				}
				
				m_MultipleQuizUI.ResetUI ();
			}));
		}
		if (questMan != null) {
			questMan.NotifyObserver (new EventData (EventData.Pattern.FinishAnswerBeforeCalaBuff, quizData));
		}
		
		EL_Singleton<DeckManager>.GetInstance ().ApplyAttackUpBuff ();
		
		// In multi-quiz mode a wrong quizData is replaced by the first correct quiz when there is
		// one, so FinishAnswer observers receive a correct quiz in that case.
		if (questMan != null) {
			QuizData targetQuizData = quizData;
			if (m_IsMultipleQuiz) {
				if (!quizData.isCollect) {
					List<QuizData> collectList = GetCorretQuizDataList (true);
					if (collectList.Count > 0) {
						targetQuizData = collectList [0];
					}
				}
			}
			questMan.NotifyObserver (new EventData (EventData.Pattern.FinishAnswer, targetQuizData));
		}
		
		// Compares the combo with its value at the start: a rise shows the combo badge and a drop
		// asks the battle UI to count down.
		if (startComboNum < questMan.comboNum) {
			// コンボ数の表示有無
			GameObject combo = Collect.transform.FindChild("renzoku").gameObject;
			// The badge appears only when smComboNum is above 1. It scales in over 0.5 seconds,
			// holds for 1 second, then shrinks over 0.5 seconds and calls OnComboInvisible.
			if (questMan.smComboNum > 1) {
				combo.SetActive(true);
				combo.transform.localScale = Vector3.zero;
				iTween.ScaleTo(combo, iTween.Hash("scale", Vector3.one,
			                                         "islocal", true,
			                                         "time", 0.5f,
			                                         "absoluteapply", true));
				iTween.ScaleTo(combo, iTween.Hash("scale", Vector3.zero,
			                                         "islocal", true, 
			                                         "delay", 1.0f, 
			                                         "time", 0.5f,
			                                         "oncomplete", "OnComboInvisible",
			                                         "oncompletetarget", gameObject,
			                                         "absoluteapply", true,
													 "absolutecomplete", true));
				int num = questMan.smComboNum;
				// オーバーした場合、99で固定させる。
				if(num > 99){
					num = 99;
				}
				GameObject num1 = combo.transform.FindChild("1").gameObject;
				exSprite num1Sprite = num1.GetComponent<exSprite>();
				// Each digit is drawn from the atlas sprite named "q" plus that digit. For
				// example, 37 uses "q7" for the ones and "q3" for the tens, and below 10 the tens
				// digit is hidden.
				num1Sprite.SetSprite(num1Sprite.atlas, num1Sprite.atlas.GetIndexByName("q"+(num%10)), false);
				num1Sprite.Commit();
				GameObject num10 = combo.transform.FindChild("10").gameObject;
				if (num >= 10) {
					int num_value = ((num/10)%10);
					exSprite num10Sprite = num10.GetComponent<exSprite>();
					num10Sprite.SetSprite(num10Sprite.atlas, num10Sprite.atlas.GetIndexByName("q"+(num_value)), false);
					num10Sprite.Commit();
				} else {
					num10.SetActive(false);
				}
			} else {
				combo.SetActive(false);
			}
		} else if(startComboNum > questMan.comboNum) {
			// 「パネル増やし」起動時に混合クイズパターンで、不正解履歴の分だけコンボ減った場合
			EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().RequestChainCountDown(startComboNum, questMan.comboNum);
		}
		
		isPlaySpecialPanelEffect = false;
	}

	/// <summary>
	/// スペシャルパネルを適応させる。
	/// </summary>
	public void ApplySpecialPanelFuncByMultipleQuiz(){
		List<int> typeList = new List<int>();
		typeList = GetCurrentPanelTypes (true);

		for(int cnt = 0 ; cnt < typeList.Count ; cnt++){
			// まるつけ無しタイプのパネルはここではやらない
			SPPANELTYPE spPanel = (SPPANELTYPE)typeList[cnt];
			if(GetSpecialPanelActTiming(spPanel) != SpPanelActTiming.AfterCorrect){
				continue;
			}
			Vector3 iconPosition = m_MultipleQuizUI.GetIconPositionByType(spPanel);
			iconPosition.z = iconPosition.z - 50.0f;
			float delay		= 0.2f + 0.5f * cnt;

			var hash = iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"delay", delay,
				"onstart", "OnStartSpecialPanelEffectByMultipleQuiz",
				"onstartparams", (int)spPanel,
				"onstarttarget", gameObject,
				"onupdate", "OnUpdateSpecialPanelEffect",
				"onupdatetarget", gameObject,
				"absoluteapply", true
			);

			iTween.ValueTo(gameObject, hash);
		}
	}
	
	/// <summary>
	/// Start callback for each scheduled panel. It plays a sound, fires the answer effect at the
	/// panel icon's position and resets the panel UI. DEATON then sends a SpPanelBall from the
	/// panel toward the battle UI's continuity-correct counter, HITORIDE_PANEL does nothing more,
	/// and any other type draws an effect line through the deck manager.
	/// </summary>
	void OnStartSpecialPanelEffectByMultipleQuiz(int spPanelType){
		if (spPanelType == (int)SPPANELTYPE.NOTSET) {
			return;
		}
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if (soundManager != null) {
			soundManager.PlayPitch (SoundManager.SE.AnswerSpPanel, 1);
		}
		
		int spPanelValMax = GetCurrentPanelValueMax (spPanelType);
		int spPanelParamType = GetCurrentPanelParamType (spPanelType);

		DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance ();
		
		// スペシャルパネルによって変わる。
		Vector3 spPanelPosition = 
			m_MultipleQuizUI.GetIconPositionByType((SPPANELTYPE)spPanelType) + Vector3.back * NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y;

			InvokeSpPanelAnswerEffect ((SPPANELTYPE)spPanelType, spPanelPosition);

		m_MultipleQuizUI.ResetPanelEffect((SPPANELTYPE)spPanelType); // 選択済みパネルと非選択済みパネルを処理する
		if (spPanelType == (int)SPPANELTYPE.DEATON) {
			Vector3 offset = Vector3.back * 320f;
			BattleUI battleUI = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>();
			GameObject collectNumObj = battleUI.continuityCollectNum;
			Vector3 numPos = collectNumObj.transform.position + offset;
			// When the battle UI is inactive, the ball's target point is lowered by 100 units.
			if(!battleUI.IsActive){
				numPos.y -= 100;
			}
			Vector3[] paths = new Vector3[]{
				spPanelPosition + offset, numPos
			};
			Object spPanelBallPrefab = Resources.Load("Prefabs/Battle/Effect/SpPanelBall");
			GameObject createdObject = ((GameObject)Object.Instantiate(spPanelBallPrefab));
			SpPanelBall spPanelBall = createdObject.GetComponent<SpPanelBall>();
			if(spPanelBall != null) {
				spPanelBall.Setup(4, paths, 0.4f, (SPPANELTYPE)spPanelType, spPanelParamType, spPanelValMax, true, true);
			}
		} else if (spPanelType != (int)SPPANELTYPE.HITORIDE_PANEL) {
			// ダメージを増加させるスペシャルパネル効果発動
			deckMan.SetSpPanelEffectLine((SPPANELTYPE)spPanelType, spPanelParamType, spPanelValMax, spPanelPosition);
		}
		
	}

	// 数値を、追加クイズリストにセット
	public void SetAdditionalMultipleQuizList(List<int> additionalQuizIndexList){
		if(additionalCurrentQuizList != null){
			additionalCurrentQuizList.Clear();
		}
		if (additionalQuizIndexList == null) {
			return;
		}
		for (int quizInfoListIndex = 0; quizInfoListIndex < additionalQuizIndexList.Count; quizInfoListIndex++) {
			int toModelNumber = additionalQuizIndexList[quizInfoListIndex];
			if(toModelNumber < quizInfoList.Length){
				if(additionalCurrentQuizList == null){
					additionalCurrentQuizList = new List<QuizData>();
				}
				additionalCurrentQuizList.Add(quizInfoList[toModelNumber].data);

				m_panelController.SetSelectPanelIndexListData(quizInfoListIndex+1, toModelNumber);
			}
		}
	}

	/// <summary>
	/// Returns null when the list is missing or empty or the index is out of range.
	/// </summary>
	public QuizManager.QuizInfo GetQuizInfoByIdx(int index){
		if (quizInfoList == null || quizInfoList.Length <= 0)
			return null;
		if (index < 0 || index >= quizInfoList.Length)
			return null;
		return quizInfoList [index];
	}

	public QuizData GetCurrentQuiz() {
		return currentQuiz;
	}

	public bool IsPlayMassiveRaidHelperAttack{get{ return m_isPlayMassiveRaidHelperAttack; } }

	public void SetMultipleQuizTime(){
		m_time = DefaultQuizTime;
	}

	/// <summary>
	/// Marks the chosen quiz as selected and removes it from the stack order: every quiz with a
	/// higher stackId moves down by one, and the chosen one gets -1. For example, with stackIds 0,
	/// 1 and 2, picking 1 turns it to -1 and 2 into 1.
	/// </summary>
	public void SetupDecideGenreMultipleQuizInfo(int index){
		quizInfoList [index].data.state = QuizData.State.Selected;
		foreach(QuizInfo quizInfo in quizInfoList){
			if(quizInfo.stackId > quizInfoList[index].stackId){
				quizInfo.stackId --;
			}
		}
		
		quizInfoList[index].stackId = -1;
	}

	// 最終的なアタック比率を取得
	public float GetMultipleQuizFinalAttackRatio(){
		if (additionalCurrentQuizList == null
		    || additionalCurrentQuizList.Count == 0) {
			return 1.0f;
		}
		int rightCount = GetCorretQuizDataList (true).Count;

		if (IsLinkingPanelMode ()) {
			int attackRatioIndex = Mathf.Clamp (rightCount - 1, 0, 3);
			return GetLinkingPanelAttackRatio (attackRatioIndex) * 0.01f;
		} else {
			float attackRatio = m_MultipleAttackRatio * 0.01f;
			attackRatio *= rightCount; // 正解数で乗算
			return attackRatio;
		}
	}
	
	/// <summary>
	/// Does nothing when the mode is already active. Buff value and value2 go to
	/// InitialzeMultipleQuiz in the same argument positions as the attack ratio and panel count in
	/// SetupLinkingPanelMode.
	/// </summary>
	public void ApplyMultipleQuiz(Card.Buff buff, bool isResume){
		if (m_IsMultipleQuiz) {
			return;
		}
		m_IsMultipleQuiz = true;
		
		InitialzeMultipleQuiz (buff.value, buff.value2);
		m_panelController.StartMultipleQuiz (isResume, true);
	}

	/// <summary>
	/// Requires at least two linked panels and starts from the ratio at index 0. Unlike
	/// ApplyMultipleQuiz, it passes m_isResume and false to the panel controller.
	/// </summary>
	public void SetupLinkingPanelMode(){
		if (m_IsMultipleQuiz)
			return;
		
		int attackRatio = GetLinkingPanelAttackRatio (0);
		int linkingPanelNum = GetLinkingPanelNum ();
		if (linkingPanelNum < 2)
			return;			

		InitialzeMultipleQuiz (attackRatio, linkingPanelNum);
		m_panelController.StartMultipleQuiz (m_isResume, false);
	}

	/// <summary>
	/// Clears the mode flag and sets the ratio back to 1.0; the list object is kept but emptied.
	/// </summary>
	public void ResetMultipleData() { // for m_IsMultipleQuiz
		m_IsMultipleQuiz = false;
		m_MultipleAttackRatio = 1.0f;
		if (additionalCurrentQuizList != null) {
			additionalCurrentQuizList.Clear();
		}
	}

	/// <summary>
	/// Tears the mode down at once only in TurnEndInit state. Otherwise it sets a flag so that
	/// CheckDestoryMulipleBuff runs the tear-down later.
	/// </summary>
	public void FinishMultipleQuiz(){
		if(state == State.TurnEndInit){
			m_WaitDestoryMulipleBuff = false;
			DestoryMulipleBuff();
		} else {
			if(! m_WaitDestoryMulipleBuff){
				m_WaitDestoryMulipleBuff = true;
			}
		}
	}

	/// <summary>
	/// Runs a deferred tear-down at most once per request, because the flag is cleared first.
	/// </summary>
	private void CheckDestoryMulipleBuff(){
		if (m_WaitDestoryMulipleBuff) {
			m_WaitDestoryMulipleBuff = false;
			DestoryMulipleBuff ();
		}
	}
	
	// 倍率バフのかけ終わんの
	public void DestoryMulipleBuff(){
		ResetMultipleData();
		
		RunNumCloseAnimation();

		if (m_MultipleQuizUI != null) {
			m_MultipleQuizUI.ResetUI();
		}

		if (m_panelController != null) {
			m_panelController.FinishMultipleQuiz();
		}
		if (m_quizController != null) {
			m_quizController.FinishMultipleQuiz();
		}
	}

	// すべてリセット。
	// 倍率バフをかけてなくても使う。
	public void DestoryMultipleParts(){
		ResetMultipleData ();
		if (m_panelController != null) {
			m_panelController.DestoryMultipleParts();
		}
		if (m_quizController != null) {
			m_quizController.FinishMultipleQuiz();
		}
		if (m_MultipleQuizUI != null) {
			Object.Destroy(m_MultipleQuizUI.gameObject);
			m_MultipleQuizUI = null;
		}
	}
	
	/// <summary>
	/// Outside multi-quiz mode this is false; inside it, it is true when any correct quiz was
	/// answered in the Excellent time state.
	/// </summary>
	public bool HasExcellentQuizInMultipleQuiz(){
		if (! m_IsMultipleQuiz) {
			return false;
		}
		List<QuizData> collectList = GetCorretQuizDataList (true);
		if (collectList == null || collectList.Count < 0)
			return false;
		for (int cnt = 0; cnt < collectList.Count; cnt++) {
			if(collectList[cnt].isExcellent){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Passes the stored stick info on to the panel controller, if there is one.
	/// </summary>
	public void FromResume(List<PanelController.MultipleQuizStickInfo> list){
		if (m_panelController != null) {
			m_panelController.FromResume ( list);
		}
	}
	
}
