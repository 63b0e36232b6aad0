// Required C# std library
using System;
using System.Collections.Generic;

// Required Unity header
using UnityEngine;

// Required DLL
using EL;

/// <summary>
/// Manager components of QUIZ on battle.
/// </summary>
public class QuizController : MonoBehaviour
{
	/// <summary>
	/// Manager components of quiz.
	/// </summary>
	private QuizManager m_Manager;

	/// <summary>
	///マルチプルクイズすかどうか
	/// </summary>
	static bool m_IsMultipleQuiz;

	/// <summary>
	///マルチプルクイズの時の全体の時間
	/// </summary>
	static float m_totalQuizTime;

	/// <summary>
	/// 現在の問題番号
	/// </summary>
	int m_currentQuizNum;

	/// <summary>
	///最後の問題に正解したかどうか
	/// </summary>
	bool m_isCorrectLastQuestion;

	/// <summary>
	///各マルチプルクイズの答えの時間
	/// </summary>
	float[] m_answerTimeList = new float[4];

	/// <summary>
	/// 4択クイズのパネルのポジション優先順位
	/// </summary>
	readonly List<int> m_quickPanelSelectPriority = new List<int> { PANEL_LEFT_TOP, PANEL_RIGHT_TOP, PANEL_RIGHT_BOTTOM, PANEL_LEFT_BOTTOM };

	#region AccesorOnly
	private const int PANEL_LEFT_TOP = 0;
	private const int PANEL_RIGHT_TOP = 1;
	private const int PANEL_LEFT_BOTTOM = 2;
	private const int PANEL_RIGHT_BOTTOM = 3;
	#endregion

	/// <summary>
	/// Stores the manager that every other method here delegates to, so it must run before any call
	/// that reaches m_Manager, such as DecideGenreProgress, TimeControl or GetQuickQuizData.
	/// </summary>
	public void Initialize(QuizManager manager)
	{
		m_Manager = manager;
	}

	/// <summary>
	///マルチプルクイズに初期化する
	/// </summary>
	public void InitializeMultipleQuiz()
	{
		// m_IsMultipleQuiz and m_totalQuizTime are static, so this switches the mode for every
		// instance and for the static GetDefaultQuizTime until FinishMultipleQuiz clears it.
		m_IsMultipleQuiz = true;
		InitAnswerTimeList();
		// Starts the total limit at one quiz's default time; DecideGenreProgress later multiplies
		// it by the number of quizzes it set up.
		m_totalQuizTime = QuizManager.kDefaultQuizTime;
	}

	/// <summary>
	///クイズの解答時間リストを初期化する
	/// </summary>
	private void InitAnswerTimeList()
	{
		// Recreates the four-slot array if it is null; four slots bound how many per-quiz answer
		// times are kept, and the getters and setter ignore indexes past it.
		if (m_answerTimeList == null)
		{
			m_answerTimeList = new float[4];
		}

		for (int i = 0; i < m_answerTimeList.Length; i++)
		{
			m_answerTimeList[i] = 0;
		}

	}
	
	/// <summary>
	///クイズのターンを始める
	/// </summary>
	public void TurnStartProgress()
	{
		// In single-quiz mode there are no per-quiz times or quiz counter to reset, so a turn
		// start does nothing.
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		InitAnswerTimeList();
		// Points back at the first quiz of the chain, so GetMultipleQuizCurrentQuizData returns
		// the entry at index 0.
		m_currentQuizNum = 0;
	}

	/// <summary>
	///マルチプルクイズをリワインドして始める
	/// </summary>
	public void RewindQuizTurnStartProgress()
	{
		// Rewinding uses exactly the same reset as a normal turn start.
		TurnStartProgress();
	}

	/// <summary>
	///ジャンルパネルを使用した時の処理
	/// </summary>
	/// <param name="isBomber">爆弾かどうか</param>
	public void DecideGenreProgress(int index, bool isBomber = false)
	{
		// Outside multiple-quiz mode only the quiz for the chosen panel is set up, and the time
		// limit is left alone.
		if (!m_IsMultipleQuiz)
		{
			m_Manager.SetupDecideGenreMultipleQuizInfo(index);
			return;
		}

		//4枚クイズ
		List<int> prioritySelectPanelIndexList = GetMultipleQuizSelectPriorityIndexList(index, true);		// 付近の繋がっているジャンルパネルリストを取得
		// The list comes from GetMultipleQuizSelectPriorityIndexList with the tapped panel
		// excluded, so it holds only the connected panels in rotated priority order.
		m_Manager.SetAdditionalMultipleQuizList(prioritySelectPanelIndexList);	// 追加でクイズを取得しておく
		m_Manager.ClearAdditionalCurrentQuizList();						// 一旦クリア

		m_Manager.SetupDecideGenreMultipleQuizInfo(index);					// まずは1つクイズ取得しておく

		// With a bomb only the tapped panel's quiz is set up, and m_totalQuizTime is not rescaled.
		if (isBomber)
		{
			// 爆弾からの問題取得
			return;
		}

		for (int i = 0; i < prioritySelectPanelIndexList.Count; i++)			// つながり一つずつの問題を取得
		{
			m_Manager.SetupDecideGenreMultipleQuizInfo(prioritySelectPanelIndexList[i]);
		}

		// The limit grows by one default time per quiz set up; for example, with two connected
		// panels three quizzes exist and the limit becomes 3 × kDefaultQuizTime.
		m_totalQuizTime = QuizManager.kDefaultQuizTime * (prioritySelectPanelIndexList.Count + 1);	// クイズ取得したので時計を増やしておく
	}

	/// <summary>
	///クイズの残り時間をチェックする
	/// </summary>
	public void TimeControl(QuizData _currentQuiz)
	{
		// Single mode checks the quiz passed in; multiple mode ignores the argument and checks the
		// quiz at m_currentQuizNum.
		if ( !m_IsMultipleQuiz )
		{
			m_Manager.timeControl( _currentQuiz );
			return;
		}

		m_Manager.timeControl( GetMultipleQuizCurrentQuizData() );
	}

	/// <summary>
	///クイズの進行
	/// </summary>
	public void QuizProgress( QuizData _currentQuiz, Quiz.Base _question )
	{
		if (!m_IsMultipleQuiz)
		{
			m_Manager.OnAnswerReaction(_currentQuiz, _question.GetCorrectState() == Quiz.CorrectState.Correct );
			return;
		}

		// When another quiz follows, the continue flow runs without reading the correct state
		// here; only the last quiz of the chain passes its correctness to
		// OnQuickFinishAnswerReaction.
		if (ExistsQuickNextQuizData())
		{
			QuickContinueQuestion( GetMultipleQuizCurrentQuizData(), _question );
		}
		else
		{
			bool isCorrect = _question.GetCorrectState() == Quiz.CorrectState.Correct;
			OnQuickFinishAnswerReaction( GetMultipleQuizCurrentQuizData(), isCorrect);
		}
	}

	/// <summary>
	/// マルチプルクイズのパネルに沿ったクイズの取得優先リストを返す
	/// </summary>
	/// <param name="basePanelIndex">る基準となるパネルのインデックス</param>
	/// <param name="withoutBasePanelIndex">基準となるパネルインデックスを自分を含めた一緒のリストにするかどうか : ONなら基準パネルを含めない</param>
	public List<int> GetMultipleQuizSelectPriorityIndexList(int basePanelIndex, bool withoutBasePanelIndex)
	{
		// The result is empty when the manager has no stick info or the stick has no panels,
		// whatever withoutBasePanelIndex is.
		List<int> result = new List<int>();
		PanelController.MultipleQuizStickInfo multipleQuizStickInfo = m_Manager.GetMultipleQuizStickInfo(basePanelIndex);

		if (multipleQuizStickInfo != null && multipleQuizStickInfo.panelIndexList.Count > 0)
		{
			if (!withoutBasePanelIndex)
			{
				result.Add(basePanelIndex);			// 基準となるパネルは必ず先頭に追加
			}

			// 連なっているパネルのリストを取得
			List<int> panelIndexList = multipleQuizStickInfo.panelIndexList;

			// ソートを掛けておく
			panelIndexList.Sort(new Comparison<int>(CompareFunc));
			
			// After sorting by CompareFunc, the base panel's slot in the sorted list is found; if
			// the base is not in the list, slot 0 is used.
			int basePanelGridIndex = 0;
			for (int i = 0; i < panelIndexList.Count; i++)
			{
				if (panelIndexList[i] == basePanelIndex)
				{
					basePanelGridIndex = i;
					break;
				}
			}

			// 基準となるパネルよりインデックスが後のものを追加
			for (int i = 0; i < panelIndexList.Count; i++)
			{
				// The two passes rotate the sorted order to start just after the base and skip the
				// base itself; for example, sorted [0,1,3,2] with base 3 in slot 2 yields 2, then
				// 0, then 1.
				if (i > basePanelGridIndex)
				{
					result.Add(panelIndexList[i]);
				}
			}

			// 基準となるパネルよりインデックスが手前のものを追加
			for (int i = 0; i < panelIndexList.Count; i++)
			{
				if (i < basePanelGridIndex)
				{
					result.Add(panelIndexList[i]);
				}
			}
		}

		return result;
	}

	/// <summary>
	///クイズリストのインデックスのソート関数
	/// </summary>
	int CompareFunc(int a, int b)
	{
		// Returns -1 only when a comes before b in m_quickPanelSelectPriority (left-top,
		// right-top, right-bottom, left-bottom); equal values or values not in the list give 1.
		if (m_quickPanelSelectPriority == null)
		{
			return 0;
		}

		// aの次にbが来たら-1,前なら1
		for (int i = 0; i < m_quickPanelSelectPriority.Count; i++)
		{
			if (m_quickPanelSelectPriority[i] == a)
			{
				for (int j = i + 1; j < m_quickPanelSelectPriority.Count; j++)
				{
					{
						if ( m_quickPanelSelectPriority[j] == b)
						{
							return -1;
						}
					}

				}
			}
		}

		return 1;

	}

	/// <summary>
	///マルチプルクイズの現在のクイズ答え
	/// </summary>
	public int GetMultipleQuizCurrentQuizNum()
	{
		return m_currentQuizNum;
	}

	/// <summary>
	///現在のマルチプルクイズのデータ
	/// </summary>
	public QuizData GetMultipleQuizCurrentQuizData()
	{
		return GetQuickQuizData( m_currentQuizNum );
	}

	/// <summary>
	///指定したクイズ番号のクイズデータを返す
	/// </summary>
	QuizData GetQuickQuizData(int quizNum)
	{
		// Returns null when quizNum is past the end of the manager's list, which is how callers
		// detect the end of the chain.
		QuizData result = null;
		List<QuizData> quizDataList = m_Manager.GetMultipleQuizAllQuizData();

		if (quizNum < quizDataList.Count )
		{
			result = quizDataList[quizNum];
		}

		return result;
	}

	/// <summary>
	///次のマルチプルクイズが存在するかどうか
	/// </summary>
	public bool ExistsQuickNextQuizData()
	{
		bool result = false;

		if (GetQuickQuizData(m_currentQuizNum + 1) != null)
		{
			result = true;
		}

		return result;
	}

	/// <summary>
	/// 正解時に鳴らす音
	/// </summary>
	public void PlayCorrectSound(QuizManager.TimeState currentTimeState)
	{

		SoundManager.SE se;
		switch (currentTimeState)
		{
			case QuizManager.TimeState.Quick:
				se = SoundManager.SE.OK_1;
				break;
			case QuizManager.TimeState.Normal:
				se = SoundManager.SE.OK_2;
				break;
			case QuizManager.TimeState.Slow:
				se = SoundManager.SE.OK_3;
				break;
			default:
				se = SoundManager.SE.OK_4;
				break;
		}

		EL_Singleton<SoundManager>.GetInstance().PlaySE(se);
		m_Manager.PlayCollectVoice();
	}

	/// <summary>
	///現在のマルチプルクイズの答え時間を計算し記憶しておく
	/// </summary>
	void TimeStampAnswerTime()
	{
		// The current quiz's time is the chain's elapsed time minus what earlier quizzes used:
		// with DefaultQuizTime 30, earlier times 5 and 4, and 18 seconds left, it records 30 − 9 −
		// 18 = 3.
		float currentAnswerTime = QuizManager.DefaultQuizTime - GetTotalPreQuizAnswerTime() - m_Manager.GetQuizRestTime();
		SetCurrentQuizAnswerTime(currentAnswerTime);
	}

	/// <summary>
	///標準のクイズ時の時間を返す
	/// </summary>
	public static float GetDefaultQuizTime()
	{
		// Outside multiple mode this is always kDefaultQuizTime; in multiple mode a total of zero
		// also falls back to it.
		if ( !m_IsMultipleQuiz )
		{
			return QuizManager.kDefaultQuizTime;
		}

		float totalQuizDefaultTime = QuizManager.kDefaultQuizTime;
		if (m_totalQuizTime != 0)
		{
			totalQuizDefaultTime = m_totalQuizTime;
		}

		return totalQuizDefaultTime;
	}

	/// <summary>
	///マルチプルクイズの解答合計時間を返す
	/// </summary>
	public float GetMultipleQuizTotalAnswerTime()
	{
		float result = 0;

		// Sums slots 0 through m_currentQuizNum inclusive and skips any index past the four-slot
		// array.
		for (int i = 0; i <= m_currentQuizNum; i++)
		{
			if (m_answerTimeList != null && i < m_answerTimeList.Length)
			{
				result += m_answerTimeList[i];
			}
		}
		return result;
	}

	/// <summary>
	///前のクイズの合計時間を返す
	/// </summary>
	float GetTotalPreQuizAnswerTime()
	{
		float result = 0;

		// For m_currentQuizNum 2 this reads slots 1 and 0 through GetPrevQuizAnswerTime(2) and
		// (1); for 0 the loop does not run and the result is 0.
		for (int i = m_currentQuizNum; i > 0; i--)
		{
			result += GetPrevQuizAnswerTime(i);
		}

		return result;
	}

	/// <summary>
	///現在のクイズの解答時間を記憶してる場所から取得する
	/// </summary>
	public float GetCurrentQuizAnswerTime()
	{
		if (m_answerTimeList != null && m_currentQuizNum >= 0 && m_currentQuizNum < m_answerTimeList.Length)
		{
			return m_answerTimeList[m_currentQuizNum];
		}

		// An out-of-range index reports the full default time instead of a recorded value.
		return QuizManager.DefaultQuizTime;
	}

	/// <summary>
	///指定したクイズの解答時間を記憶してる場所から取得する
	/// </summary>
	float GetPrevQuizAnswerTime(int quizNum)
	{
		// Quiz n's predecessor is stored in slot n − 1, so quiz 0 has none and gets 0.
		int index = quizNum - 1;
		if (m_answerTimeList != null && index >= 0 && index < m_answerTimeList.Length)
		{
			return m_answerTimeList[index];
		}

		return 0;
	}

	/// <summary>
	///現在のクイズの解答時間を記憶しておく場所に入力する
	/// </summary>
	void SetCurrentQuizAnswerTime(float time)
	{
		// Writes for quizzes past the fourth are dropped.
		if (m_answerTimeList != null && m_currentQuizNum >= 0 && m_currentQuizNum < m_answerTimeList.Length)
		{
			m_answerTimeList[m_currentQuizNum] = time;
		}
	}

	/// <summary>
	///マルチプルクイズの正解時の処理
	/// </summary>
	void QuickContinueQuestion(QuizData quizData, Quiz.Base _question)
	{
		// The time is stamped first so GetCurrentQuizAnswerTime hands the manager this quiz's
		// fresh value.
		TimeStampAnswerTime();
		
		m_Manager.MultipleQuizContinueQuestion(quizData, GetCurrentQuizAnswerTime(), new System.Action(OnFinishContinueQuestion));
	}

	/// <summary>
	///マルチプルクイズの問題に正解した時の処理
	/// </summary>
	private void OnFinishContinueQuestion()
	{
		// Waits one second before QuickNextQuiz asks the manager to move on; the wait runs as a
		// coroutine on this component.
		StartCoroutine(Utils.WaitForSecondsCallback(1.0f, new System.Action(QuickNextQuiz)));
	}

	/// <summary>
	///マルチプルクイズの次のクイズに情報を変更する
	/// </summary>
	private void QuickNextQuiz()
	{
		m_Manager.MultipleQuizNextQuiz();
	}

	/// <summary>
	///クイズに正解したからゲージ足してちょっとしてから的な
	/// </summary>
	public void PreNextQuickQuiz()
	{
		// Increments before fetching, so the manager receives the next quiz, and later reads such
		// as ExistsQuickNextQuizData use the new index.
		m_currentQuizNum++;
		
		m_Manager.PreNextMultipleQuiz(GetMultipleQuizCurrentQuizData());
	}

	/// <summary>
	///マルチプルクイズの正解不正解の処理
	/// </summary>
	public void OnQuickFinishAnswerReaction(QuizData quizData, bool correct)
	{
		// Remembered for IsNeedMoveAnswerWindow.
		m_isCorrectLastQuestion = correct;

		TimeStampAnswerTime();

		// When the manager's reaction finishes, OnCompleteSpecialPanelEffect runs the special
		// panel effect for the current quiz and its index.
		m_Manager.OnMultipleQuizFinishAnswerReaction(quizData, correct, new System.Action(OnCompleteSpecialPanelEffect));
	}

	/// <summary>
	///パネルエフェクトの演出が終わったイベントメソッド
	/// </summary>
	public void OnCompleteSpecialPanelEffect()
	{
		QuizData quizData = GetMultipleQuizCurrentQuizData();
		m_Manager.RunMultipleQuizSpecialPanelEffect(quizData, m_currentQuizNum);
	}

	/// <summary>
	///マルチプルクイズのクイズが正解したかどうか
	/// </summary>
	public bool IsMultipleQuizAllCorrect()
	{
		bool correct = true;

		// クイズが正解しているかチェック
		List<QuizData> allQuizList = m_Manager.GetMultipleQuizAllQuizData();

		// An empty list counts as all correct; any entry with isCollect false makes the result
		// false.
		foreach (QuizData quiz in allQuizList)
		{
			if (!quiz.isCollect)
			{
				correct = false;
			}
		}

		return correct;
	}

	/// <summary>
	///回答した答えを見えるように移動するかどうか
	/// </summary>
	public bool IsNeedMoveAnswerWindow()
	{
		if (!m_IsMultipleQuiz)
		{
			return false;
		}

		// Only a wrong last answer in multiple mode asks for the answer window to move.
		return m_isCorrectLastQuestion ? false : true;
	}

	/// <summary>
	///マルチプルクイズの後始末
	/// </summary>
	public void FinishMultipleQuiz()
	{
		// Clearing the static flag returns GetDefaultQuizTime and every single/multiple branch to
		// single-quiz behaviour.
		m_IsMultipleQuiz = false;
		InitAnswerTimeList();
		m_totalQuizTime = QuizManager.kDefaultQuizTime;
		m_currentQuizNum = 0;
		m_isCorrectLastQuestion = false;
	}

	/// <summary>
	///マルチプルスティックをカウントするかどうか
	/// </summary>
	public bool NeedIncrementTotalMultipleStick()
	{
		// True once at least one quiz of the chain has been passed.
		return m_currentQuizNum > 0 ? true : false;
	}
}
