/*
 * Judges a just-timing tap against an external QTE effect animator and shows no question screen.
 * RequestQuestion reads the success window from animator parameters, attaches hue scrollers and
 * finds the coin objects. If no effect exists, it simply marks the quiz Correct. OnEntry turns on
 * the input button and converts the window and the time limit to real seconds from the current
 * "_Input" clip. A tap compares the state's elapsed time with that window, records the result,
 * raises the quest speed on success and pulses the "Input" animator bool. PlayIncorrect sets
 * m_isTimeup so that later taps are ignored.
 */
using UnityEngine;

/// <summary>SP専用ジャストタイミングクイズUIクラス</summary>
public class SpTimingQuizUI : SpQuizUIBase
{
	#region Editor

	[SerializeField] private EX2D_Button	m_button;

	#endregion

	#region Variables

	private Animator		m_animator;
	private float			m_successTimeMin;
	private float			m_successTimeMax;

	private Quiz.CorrectState		m_correctState;

	/// <summary>
	/// Stays float.MaxValue until OnEntry finds an "_Input" clip.
	/// </summary>
	private float			m_timeLimit = float.MaxValue;

	/// <summary>
	/// Once set, OnClick ignores every later tap.
	/// </summary>
	private bool			m_isTimeup;

	private SpQuizController	m_controller;

	private Animation		m_coinAnimation;
	private Transform		m_coinLocator;

	#endregion 

	public Quiz.Base RequestQuestion( QuizData quizData, SpQuizController contoller )
	{
		SingleQteEffect qteEffect = EL_Singleton<QuizManager>.I.QteEffect;
		// With no QTE effect the quiz counts as passed and nothing else is prepared.
		if( qteEffect == null )
		{
			m_correctState = Quiz.CorrectState.Correct;
			return null;
		}

		m_controller = contoller;

		//デッキを完全に消す
		DeckManager dlm = EL_Singleton<DeckManager>.GetInstance();
		dlm.HideMove( DeckManager.DeckHideType.OffScreen, 0.0f, 0.5f, iTween.EaseType.easeInOutQuart );

		m_animator = qteEffect.GetAnimator();

		// These values are in clip time; OnEntry divides them by the animator speed.
		m_successTimeMin = m_animator.GetFloat( "SuccessTimeMin" );
		m_successTimeMax = m_animator.GetFloat( "SuccessTimeMax" );

		// 色相アニメーションが必要なMaterialがあるなら専用スク.リを付ける
		Shader shader = Shader.Find( "Custom/ColorShift" );
		// Each renderer whose material uses the ColorShift shader gets a ColorShiftScroll, which
		// takes the material's _HueScrollTime.
		if( shader != null ){
			MeshRenderer[] renderers = m_animator.GetComponentsInChildren<MeshRenderer>(true);
			for(int i = 0, max = renderers.Length; i < max; ++i){
				var renderer = renderers[i];
				var mat = renderer.material;
				if ( mat != null && mat.shader != null && mat.shader.name == shader.name ){
					float time = mat.GetFloat( "_HueScrollTime" );

					var scroller = renderer.gameObject.AddComponent<ColorShiftScroll>();
					var hue = scroller.GetHue();
					hue.time = time;
					hue.isUse = true;
				}
			}
		}

		// These may be null; OnClick checks both before using them.
		m_coinAnimation = qteEffect.GetComponentInChildren<Animation>();
		m_coinLocator = Utils.TransformFind(qteEffect.transform, "COINPOS");

		// Every path returns null, so callers get no quiz component from this UI.
		return null;

		//そもそも画面には出ないので、クエスト的な情報のセットや出現演出は不要
	}

	public override void OnEntry()
	{
		if( EL_Singleton<QuizManager>.I.QteEffect == null )
		{
			return;
		}
		
		m_button.gameObject.SetActive( true );

		while( true )
		{
			// If the animator is not yet in QTE_Input, the window and the limit keep their raw
			// values.
			if( ! m_animator.GetCurrentAnimatorStateInfo( 0 ).IsName("QTE_Input") )
			{
				break;
			}

			AnimationInfo[] animinfo = m_animator.GetCurrentAnimationClipState( 0 );
			for ( int i = 0, max = animinfo.Length; i < max; ++i )
			{
				AnimationClip clip = animinfo[ i ].clip;
				if ( clip.name.Contains( "_Input" ) == false )
				{
					continue;
				}

				// For example, a clip 2 s long at speed 2 with a window of 0.8 to 1.2 gives a
				// limit of 1 s and a window of 0.4 to 0.6 s.
				m_successTimeMax = Mathf.Min( m_successTimeMax, clip.length );

				//実時間を取得
				m_timeLimit = clip.length / m_animator.speed;

				//実時間に合わせて変更
				m_successTimeMin /= m_animator.speed;
				m_successTimeMax /= m_animator.speed;

				return;
			}

			return;
		}
	}

	public override void PlayIncorrect()
	{
		// Inputキャンセル
		m_button.gameObject.SetActive( false );

		// アイコン待ちしないように終わったことにする.
		m_isTimeup = true;
	}

	// タップ時の処理.
	private void OnClick()
	{
		if( m_isTimeup == true )
		{
			return;
		}

		// More than one clip state, as in a transition, or leaving QTE_Input counts as timed out
		// and does not change the result.
		if( m_animator.GetCurrentAnimationClipState( 0 ).Length > 1 || 
			! m_animator.GetCurrentAnimatorStateInfo( 0 ).IsName("QTE_Input") )
		{
			m_isTimeup = true;
			return;
		}

		// Inputキャンセル.
		m_button.gameObject.SetActive( false );

		AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo( 0 );
		// normalizedTime is the fraction of the state played; for example, 0.5 with a 1 s limit is
		// 0.5 s, which lies inside a 0.4 to 0.6 window.
		float timeMinutes = state.normalizedTime * m_timeLimit;

		// 成功判定.
		if( m_successTimeMin <= timeMinutes && timeMinutes <= m_successTimeMax )
		{
			m_correctState = Quiz.CorrectState.Correct;

			QuizOverrideOption option = EL_Singleton<GameManager>.I.GetQuizOverrideOption();
			if( option != null )
			{
				// For example, a rate of 140 plus 20 with a limit of 150 caps at 150, so the quest
				// speed is 1.5.
				option.speedRate = Mathf.Min( option.speedRate + option.addSpeedRate, option.speedRateLimit );
				EL_Singleton<QuestManager>.I.SingleQteSpeed = option.speedRate * 0.01f;
			}

			// コインを残していく.
			if( m_coinAnimation != null )
			{
				// A clone keeps playing the coin animation while the original is hidden, under a
				// new "Coin" parent attached to the animator.
				GameObject coin = (GameObject)Instantiate( m_coinAnimation.gameObject );
				m_coinAnimation.gameObject.SetActive( false );

				// コイン用のアニメーターを作る.
				GameObject coinBody = new GameObject("Coin");
				Transform coinLocator = coinBody.transform;
				coinLocator.parent = m_animator.transform;
				coinLocator.localPosition = Vector3.zero;
				coinLocator.localRotation = Quaternion.identity;
				// コインの発光が想像より下にある. なので移動させる
				coin.transform.parent = coinLocator;

				Animation coinAnimation = coin.GetComponent<Animation>();

				// Without a COINPOS locator the coin plays in place and does not rise.
				if( m_coinLocator != null )
				{
					// 反動アニメーション風にする.
					iTween.MoveTo(coinBody, iTween.Hash(
						"y", m_coinLocator.position.y,
						"time", 0.5f,
						"easetype", iTween.EaseType.easeOutQuad,
						"ignoretimescale", true
						));
				}
				coinAnimation.Play();
			}
		}
		else
		{
			m_correctState = Quiz.CorrectState.Incorrect;
		}

		// インタラクション.
		m_controller.ForceUpdate();

		// Held true for only one frame so the animator sees a single input pulse.
		m_animator.SetBool("Input", true);

		// アニメーションの都合上,１フレーム経ったら戻す
		base.StartCoroutine( Utils.WaitForOneFrame( () =>
		{
			m_animator.SetBool("Input", false);
		} ) );
	}

	public override void PlayQuizResultAnimation( bool correct )
	{
		SingleQteEffect qteEffect = EL_Singleton<QuizManager>.I.QteEffect;
		if( qteEffect != null )
		{
			qteEffect.OnAnswer( correct );
		}
	}

	public override void HidePanelWindow(MoveType mode)
	{
	}

	public override void MoveSpQuizUI(MoveType mode, float time, float delay)
	{
		
	}
    public override void MoveSpQuestionUI(float offset_y, float time, float delay)
    {

    }
	public override bool IsFinishEnter()
	{
        
		// True when there is no effect or when the effect reports that it is not finished.
		return EL_Singleton<QuizManager>.I.QteEffect == null || ! EL_Singleton<QuizManager>.I.QteEffect.isFinished();

	}

	public override void UpdateTimerGauge( float defTime, float currentTime )
	{
		
	}

	public override float GetTimeLimit()
	{
		// Real seconds of the input clip, or float.MaxValue if OnEntry never found one.
		return m_timeLimit;
	}

	//finish系: 基本的には簡易クエストでは個別表示は無し
	//但し例外もあり、QTEはクイズ終了後に速度向上演出が入る
	//なのでデフォルトはクエスト側に制御を任せる事にしておく
	public override float FinishWaitShowStateTime
	{
		get { return 0.0f; }	//待ち時間なし
	}

	public override float FinishWaitShowQuestionTime
	{
		get { return 0.0f; }	//待ち時間なし
	}
	
	public override float FinishWaitUIHideTime
	{
		get { return 0.0f; }	//待ち時間なし
	}
	
	public override float FinishWaitShowAnswerTime
	{
		get { return 0.0f; }	//待ち時間なし
	}
	
	public override bool IsEnabledAnswerSE
	{
		get { return false; }
	}

	//判定.
	public override Quiz.CorrectState GetCorrectState()
	{
		return m_correctState;
	}
};
