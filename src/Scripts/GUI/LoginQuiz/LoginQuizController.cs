using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ログインクイズ (Prefabs/LoginQuiz/LoginQuizUI).
/// 説明のダイアログの後に問題と回答を出し、回答が決まったら結果を送って(loginquiz/result)、
/// 正解・不正解の印と猫のアニメーションの後に、正解・不正解の報酬のダイアログを出します.
/// </summary>
public class LoginQuizController : EL_Singleton<LoginQuizController>
{
	// 結果の印を見せる時間
	private const float RESULT_WAIT_TIME = 1.5f;

	[SerializeField] private SysFontText m_quizText = null;
	[SerializeField] private Renderer m_quizImage = null;
	[SerializeField] private LoginQuizAnswer[] m_answers = null;
	[SerializeField] private LoginQuizDialog m_dialog = null;
	[SerializeField] private LoginQuizNekoAnimation m_neko = null;

	private LoginQuizData m_quizData = null;
	private Action m_onExit = null;
	private bool m_isAnswerEnable = false;
	private LoginQuizAnswer m_selectAnswer = null;

	public void Setup(LoginQuizData quizData, Action onExit)
	{
		m_quizData = quizData;
		m_onExit = onExit;

		m_quizText.Text = quizData.quizText;
		if (m_quizImage != null)
		{
			m_quizImage.gameObject.SetActive(quizData.image != null);
			if (quizData.image != null)
			{
				m_quizImage.material.mainTexture = quizData.image;
			}
		}
		for (int i = 0; i < m_answers.Length; i++)
		{
			if (i < quizData.answerInfoList.Count)
			{
				m_answers[i].Show();
				m_answers[i].Initialize(quizData.answerInfoList[i]);
			}
			else
			{
				m_answers[i].Hide();
			}
		}

		// 説明を閉じたら回答できる
		m_dialog.InitializeAsExplain(quizData.GetRewards());
		m_dialog.SetOncloseComplete(() => {
			m_isAnswerEnable = true;
		});
		m_dialog.Show(() => { });
	}

	/// <summary>
	/// 回答が決まった時 (LoginQuizAnswerから).
	/// </summary>
	public void RecieveDecide(LoginQuizAnswer answer)
	{
		if (!m_isAnswerEnable)
		{
			return;
		}
		m_isAnswerEnable = false;
		m_selectAnswer = answer;
		RequestResult();
	}

	private void RequestResult()
	{
		NetworkRequestManager.GetInstance().requestLoginQuizResultData(OnResultComplete, m_quizData.CreateResultRequest(m_selectAnswer.IsCorrect, m_selectAnswer.SelectID));
	}

	private void OnResultComplete(int result, LoginQuizResultData resultData)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY_CANCEL, result, (int _result) => {
				if (_result == DialogManager.NETWORK_ERROR_RETRY)
				{
					RequestResult();
				}
				else
				{
					Exit();
				}
			});
			return;
		}
		StartCoroutine(ShowResult(resultData));
	}

	private IEnumerator ShowResult(LoginQuizResultData resultData)
	{
		bool isCorrect = m_selectAnswer.IsCorrect;
		foreach (LoginQuizAnswer answer in m_answers)
		{
			if (!answer.IsHide && (answer == m_selectAnswer || answer.IsCorrect))
			{
				answer.ShowResult();
			}
		}
		if (m_neko != null)
		{
			m_neko.Play(isCorrect ? LoginQuizNekoAnimation.NEKO_ANIM_TYPE.NYAO : LoginQuizNekoAnimation.NEKO_ANIM_TYPE.JITOME);
		}

		yield return new WaitForSeconds(RESULT_WAIT_TIME);

		if (isCorrect)
		{
			m_dialog.InitializeAsCorrect(resultData.m_correctAnswerTotal, m_quizData.GetRewards());
		}
		else
		{
			m_dialog.InitializeAsMiss(m_quizData.GetRewards());
		}
		m_dialog.SetOncloseComplete(Exit);
		m_dialog.Show(() => { });
	}

	private void Exit()
	{
		if (m_onExit != null)
		{
			m_onExit();
			m_onExit = null;
		}
	}
}
