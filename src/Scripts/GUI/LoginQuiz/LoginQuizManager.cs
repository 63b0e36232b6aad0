/*
 * Checks whether the login quiz can be played and starts it if so. Setup stores the callbacks and
 * picks the request by loginQuizVer: version 1 or lower uses requestLoginQuizData and the
 * LoginQuizUI prefab, and higher versions use WizQuizStatusAction and the WizQuiz prefab. On
 * error, either handler opens a retry dialog that reruns Setup with the stored arguments. On
 * success it records the hold and playable flags, then starts the quiz or exits. With isVerify
 * set, only the flags are updated and no quiz starts.
 */
using UnityEngine;

public class LoginQuizManager : MonoBehaviour
{
	/// <summary>
	/// The only negative result the legacy handler treats as success.
	/// </summary>
	public const int IGNORE_ERROR_CODE = -3;
	private System.Action m_onStart;
	private System.Action m_onExit;
	private bool m_isVerify;

	public void Setup(System.Action onStart, System.Action onExit, bool isVerify = false)
	{
		m_onStart = onStart;
		m_onExit = onExit;
		m_isVerify = isVerify;

		// Verify mode clears the playable flag up front; the response then sets it again.
		if( m_isVerify ) {
			EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false;
		}

		if(EL_Singleton<PlayersStatus>.GetInstance().loginQuizVer <= 1) 
		{
			NetworkRequestManager.GetInstance().requestLoginQuizData(onLoginQuizDataComplete);
		} else {

			WizQuizStatusAction act = new WizQuizStatusAction();
			act.OnComplete += OnWizQuizStatusComplete;
			act.Connect();
		}
	}

	/// <summary>
	/// Result -3 with non-null data continues as success, while result -1 or null data opens the
	/// retry dialog.
	/// </summary>
	void onLoginQuizDataComplete(int result, LoginQuizData quizData)
	{
		//エラー & IGNORE_ERROR_CODE以外で終了
		if( result < 0 && result != IGNORE_ERROR_CODE ||
		    quizData == null ) 
		{
			// ダイアログ表示
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY, result, (_result) =>
			                                                                   {
				Setup(m_onStart, m_onExit, m_isVerify);
			});
			//retryをかける

		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetHoldLoginQuiz(quizData.IsHold());
			EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = quizData.IsExecutable();

			if(quizData.IsExecutable() && !m_isVerify ) {
				EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false; 	//今日はもうできないように

				OnStart();
				// The quiz UI is a child of this object, and the controller gets OnExit as its
				// finish callback.
				GameObject quizObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizUI"));

				quizObj.transform.parent = transform;
				quizObj.transform.localPosition = Vector3.zero;
				quizObj.GetComponent<LoginQuizController>().Setup(quizData, OnExit);
			}else{
				OnExit();
			}
		}
	}

	void OnWizQuizStatusComplete(int result) 
	{
		WizQuizStatus quizData = EL_Singleton<GameManager>.GetInstance().GetWizQuizStatus();

		// Every negative result opens the retry dialog; no code is ignored on this path.
		if( result < 0) 
		{
			// ダイアログ表示
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY, result, (_result) =>
			{
				Setup(m_onStart, m_onExit, m_isVerify);
			});
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetHoldLoginQuiz(quizData.IsHold());
			EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = quizData.IsExecutable();

			if(quizData.IsExecutable() && !m_isVerify ) {
				EL_Singleton<PlayersStatus>.GetInstance().IsPlayableLoginQuiz = false; 	//今日はもうできないように

				OnStart ();

				// Swiping stays disabled while WizQuiz runs and is enabled again in the exit
				// handler, before OnExit.
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);

				GameObject tmpObject = (GameObject)Instantiate(Resources.Load("Prefabs/LoginQuiz/WizQuiz"));
				tmpObject.transform.parent = transform;
				tmpObject.transform.localPosition = Vector3.zero;

				EL_Singleton<WizQuizManager>.GetInstance().Setup();
				EL_Singleton<WizQuizManager>.GetInstance().OnExit += ()=>
				{
					EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
					OnExit();
				};
			}else{
				OnExit();
			}
		}
	}


	void OnStart()
	{
		if(m_onStart != null)
		{
			m_onStart();
		}
	}

	/// <summary>
	/// Destroys this manager's own GameObject, so each manager runs only once.
	/// </summary>
	void OnExit()
	{
		if(m_onExit != null)
		{
			m_onExit();
		}
		Destroy(this.gameObject);
	}
}
