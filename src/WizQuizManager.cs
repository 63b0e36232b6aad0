using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログインクイズ(2版) (Prefabs/LoginQuiz/WizQuiz).
/// クイズ(loginquiz2/get)を取得し、全体の制限時間の中で通常問題、続いてクライマックス問題を出します.
/// 間違えるか時間切れで終わり、
/// 結果(loginquiz2/result)を送って、正解数の報酬のスタンプと結果のダイアログを出します.
/// </summary>
public class WizQuizManager : EL_Singleton<WizQuizManager>
{
	/// <summary>
	/// The empty default lets OnExit() be invoked with no subscribers.
	/// </summary>
	public event Action OnExit = () => {};

	[SerializeField] private SysFontText m_quizText = null;
	[SerializeField] private Renderer m_quizImage = null;
	[SerializeField] private LoginQuizAnswer[] m_answers = null;
	[SerializeField] private WizQuizTimeGauge m_timeGauge = null;
	[SerializeField] private WizQuizRewardController m_rewardController = null;

	private WizQuizData m_quizData = null;
	private Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();
	private WizQuizPlayerStatus m_playerStatus = new WizQuizPlayerStatus();
	private bool m_isClimax = false;
	private int m_quizIndex = 0;
	private int m_quizId = 0;
	private bool m_isAnswerEnable = false;

	public WizQuizData QuizData { get { return m_quizData; } }
	public Dictionary<string, Texture2D> Textures { get { return m_textures; } }

	protected override void Initialize()
	{
		// 時間切れで終わる
		m_timeGauge.OnTimeup += () => {
			// Ends only while an answer is pending, so a timeup after an answer or after EndQuiz
			// is ignored.
			if (m_isAnswerEnable)
			{
				EndQuiz();
			}
		};
	}

	/// <summary>
	/// クイズを取得して始めます.
	/// </summary>
	public void Setup()
	{
		WizQuizDataAction act = new WizQuizDataAction();
		act.OnComplete += OnQuizDataComplete;
		act.Connect();
	}

	private void OnQuizDataComplete(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY_CANCEL, result, (int _result) => {
				if (_result == DialogManager.NETWORK_ERROR_RETRY)
				{
					Setup();
				}
				else
				{
					OnExit();
				}
			});
			return;
		}

		m_quizData = EL_Singleton<GameManager>.GetInstance().GetWizQuizData();
		// A missing ability becomes a default instance.
		m_playerStatus.userAbility = m_quizData.userAbility ?? new WizQuizData.UserAbility();

		List<string> pathList = m_quizData.GetTextureList();
		if (pathList.Count <= 0)
		{
			StartQuiz();
			return;
		}
		// Textures are keyed by file name without extension, e.g. "quiz/q01.png" becomes "q01", to
		// match quiz img names. Missing textures are skipped and the quiz starts regardless of
		// texResult.
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int texResult, Texture2D[] textureArray) => {
			for (int i = 0; textureArray != null && i < textureArray.Length && i < pathList.Count; i++)
			{
				if (textureArray[i] != null)
				{
					m_textures[System.IO.Path.GetFileNameWithoutExtension(pathList[i])] = textureArray[i];
				}
			}
			StartQuiz();
		});
	}

	private void StartQuiz()
	{
		// Without quizInfo the whole time is 0.
		float wholeTime = (m_quizData.quizInfo != null) ? m_quizData.quizInfo.wholeQuizTime : 0.0f;
		m_timeGauge.Setup(wholeTime, wholeTime);
		m_timeGauge.Startup();
		m_isClimax = false;
		m_quizIndex = 0;
		ShowQuiz();
	}

	// 次の問題を出す. 出す問題が無ければ終わる.
	private void ShowQuiz()
	{
		int answerMax = (m_quizData.quizInfo == null) ? 0 : (m_isClimax ? m_quizData.quizInfo.climaxQuizAnswer : m_quizData.quizInfo.normalQuizAnswer);
		int progress = m_isClimax ? m_playerStatus.ClimaxProgressCount : m_playerStatus.NormalProgressCount;
		int quizNum = m_isClimax ? (m_quizData.climaxQuiz == null ? 0 : m_quizData.climaxQuiz.Length) : (m_quizData.normalQuiz == null ? 0 : m_quizData.normalQuiz.Length);
		// A phase ends when correct answers reach the phase's answer limit or its quizzes run out.
		// For example, limit 3 with 5 normal quizzes switches to climax after 3 correct answers.
		if (progress >= answerMax || m_quizIndex >= quizNum)
		{
			if (m_isClimax)
			{
				EndQuiz();
				return;
			}
			// This recursion happens at most once, since the climax branch ends the quiz.
			m_isClimax = true;
			m_quizIndex = 0;
			ShowQuiz();
			return;
		}

		string text, img;
		LoginQuizData.AnswerInfo[] answerInfos;
		if (m_isClimax)
		{
			WizQuizData.ClimaxQuiz quiz = m_quizData.climaxQuiz[m_quizIndex];
			m_quizId = quiz.id;
			text = quiz.quizText;
			img = quiz.img;
			answerInfos = quiz.ToAnswerInfoList(true);
		}
		else
		{
			WizQuizData.NormalQuiz quiz = m_quizData.normalQuiz[m_quizIndex];
			m_quizId = quiz.id;
			text = quiz.quizText;
			img = quiz.img;
			answerInfos = quiz.ToAnswerInfoList(true);
		}

		m_quizText.Text = text;
		Texture2D tex;
		// A null img looks up the empty key. The image is hidden when no texture matches.
		m_textures.TryGetValue(img ?? string.Empty, out tex);
		m_quizImage.gameObject.SetActive(tex != null);
		if (tex != null)
		{
			m_quizImage.material.mainTexture = tex;
		}
		for (int i = 0; i < m_answers.Length; i++)
		{
			if (i < answerInfos.Length)
			{
				m_answers[i].Show();
				m_answers[i].Initialize(answerInfos[i]);
			}
			else
			{
				m_answers[i].Hide();
			}
		}
		m_isAnswerEnable = true;
	}

	/// <summary>
	/// 回答が決まった時 (LoginQuizAnswerから).
	/// </summary>
	public void OnRecieveDecide(LoginQuizAnswer answer)
	{
		if (!m_isAnswerEnable)
		{
			return;
		}
		// Cleared first so a second tap or a timeup during the result is ignored.
		m_isAnswerEnable = false;
		answer.ShowResult();

		if (!answer.IsCorrect)
		{
			// A wrong answer is still recorded before the quiz ends.
			AddResult(answer.AnswerInfo.index);
			EndQuiz();
			return;
		}

		AddResult(answer.AnswerInfo.index);
		if (m_isClimax)
		{
			m_playerStatus.climaxAnswerCount++;
		}
		else
		{
			m_playerStatus.normalAnswerCount++;
		}
		NextQuiz();
	}

	private void AddResult(int select)
	{
		if (m_isClimax)
		{
			WizQuizResultPost.ClimaxResult result = new WizQuizResultPost.ClimaxResult();
			result.quizId = m_quizId;
			result.select = select;
			m_playerStatus.climaxResults.Add(result);
		}
		else
		{
			WizQuizResultPost.NormalResult result = new WizQuizResultPost.NormalResult();
			result.quizId = m_quizId;
			result.select = select;
			m_playerStatus.normalResults.Add(result);
		}
	}

	private void NextQuiz()
	{
		m_quizIndex++;
		ShowQuiz();
	}

	/// <summary>
	/// アプリが中断から戻った時、中断していた時間を経過させます.
	/// </summary>
	public void ApplicationPauseFalseAction(float deltaTime)
	{
		// Time spent paused counts against the limit.
		m_timeGauge.AddTime(deltaTime);
	}

	//------------------------------
	// 終了
	//------------------------------
	private void EndQuiz()
	{
		// Cleared before stopping so a late timeup cannot end the quiz twice.
		m_isAnswerEnable = false;
		m_timeGauge.Stop();
		m_playerStatus.answerTime = m_timeGauge.GetElapsedTime();
		SendResult();
	}

	private void SendResult()
	{
		JSONObject normalResults = new JSONObject(JSONObject.Type.ARRAY);
		foreach (WizQuizResultPost.NormalResult result in m_playerStatus.normalResults)
		{
			JSONObject json = new JSONObject();
			json.AddField("quizId", result.quizId);
			json.AddField("select", result.select);
			normalResults.Add(json);
		}
		JSONObject climaxResults = new JSONObject(JSONObject.Type.ARRAY);
		foreach (WizQuizResultPost.ClimaxResult result in m_playerStatus.climaxResults)
		{
			JSONObject json = new JSONObject();
			json.AddField("quizId", result.quizId);
			json.AddField("select", result.select);
			climaxResults.Add(json);
		}
		JSONObject post = new JSONObject();
		post.AddField("Retire", 0);
		post.AddField("NormalQuizResult", normalResults);
		post.AddField("ClimaxQuizResult", climaxResults);

		WizQuizResultAction act = new WizQuizResultAction();
		act.preparePostData(null, post);
		act.OnComplete += (int result) => {
			if (result < 0)
			{
				// Retry only. The post is rebuilt from the player status on each attempt.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY, result, (int _result) => {
					SendResult();
				});
				return;
			}
			StartCoroutine(ShowResult());
		};
		act.Connect();
	}

	private IEnumerator ShowResult()
	{
		WizQuizResult result = EL_Singleton<GameManager>.GetInstance().GetWizQuizResult();
		// The server's correct count takes precedence, with the local count as fallback.
		int correctCount = (result != null && result.quizInfo != null) ? result.quizInfo.totalCorrectCnt : m_playerStatus.AnswerCount;

		// 正解数の報酬のスタンプ
		m_rewardController.Setup();
		yield return StartCoroutine(m_rewardController.InAnimation());
		// Stamps 1..min(correct, points). For example, 5 correct with 3 reward points gives 3
		// stamps.
		for (int i = 1; i <= correctCount && i <= m_rewardController.RewardPoints.Length; i++)
		{
			yield return StartCoroutine(m_rewardController.StampAnimation(i));
		}
		yield return StartCoroutine(m_rewardController.OutAnimation());

		GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/WizQuizResultDialog"));
		dialogObj.transform.parent = transform;
		dialogObj.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
		WizQuizResultDialog dialog = dialogObj.GetComponent<WizQuizResultDialog>();
		WizQuizResultDialog.Description description = new WizQuizResultDialog.Description();
		description.text = (correctCount > 0) ? string.Format(GameString.GetString("LOGIN_QUIZ_CORRECT_WITH_COUNT_REWARD"), correctCount) : string.Empty;
		description.rewards = m_quizData.correctRewards;
		description.correctCount = correctCount;
		description.timeGauge = m_timeGauge;
		dialog.Setup(description);
		dialog.OnPressed += () => { OnExit(); };
		yield return StartCoroutine(dialog.Open());
	}
}
