/*
 * Runs a timed yes/no quiz mini-game as a Unity component. Init and SetQuizData prepare it, then
 * Update drives a state machine that opens the panel, counts down a time budget shared by all
 * questions, judges the chosen button, plays correct or incorrect animations, and then either
 * moves to the next question or closes the panel. m_time is that single pool for the whole set:
 * each wrong answer subtracts a penalty, and reaching zero ends the game after the current result
 * animation. Between questions, iTween completion callbacks (OnCompleteButtonResetAnim, then
 * OnCompleteResetAnim) advance the state, so the button tweens and m_state must stay in step.
 * Callers hook in through SetAction for start, correct, incorrect and finish events, while a
 * segmented time bar, a per-question icon row and a looping countdown sound show progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class SSQuizController : MonoBehaviour {
	/// <summary>
	/// Seconds counted down in STATE_PRE after the panel opens, before the clock starts and the
	/// START action fires.
	/// </summary>
	private const float INVOKE_STATE_TIME = 0.5f;						// クイズ呼び出し演出時間
	private const float CORRECT_TIME = 0.2f;							// 正解演出後の待ち時間
	private const float INCORRECT_TIME = 0.2f;							// 不正解演出後の待ち時間
	private const float CORRECT_REMAINQUIZ_TIME = 1.0f;					// 残りクイズ有り正解演出時間
	private const float INCORRECT_REMAINQUIZ_TIME = 1.0f;				// 残りクイズ有り不正解演出時間
	private const int INVALID_ID = -1;
	private const int MARU_ID = 1;
	private const int BATU_ID = 2;
	private const float INVOKE_SCALE_TIME = 0.5f;						// 呼び出し演出時間
	private const float MOVE_BUTTON_TIME = 0.1f;						// ボタン移動演出時間
	private const float COLOR_BUTTON_TIME = 0.1f;						// ボタン色変更演出時間
	private const float RESET_BUTTON_TIME = 0.1f;						// ボタンリセット演出時間
	private const float DEFAULT_QUIZ_LIMIT_TIME = 20.0f;				// 未設定時のクイズ制限時間
	/// <summary>
	/// Animation speed used when time remains and another question follows; the wait before moving
	/// on is divided by it, e.g. 1.0 / 2.0 = 0.5 seconds.
	/// </summary>
	private const float REMAIN_QUIZ_TIMESCALE = 2.0f;					// 残りクイズの演出倍速時間
	public const float ANSWER_EFFECT_DELAY = 0.5f;						// 問題正解不正解時、次問出題演出までの遅延
	/// <summary>
	/// Horizontal spacing between per-question icons; SetupKeyIcon centres the row around x 0 with
	/// this step.
	/// </summary>
	private const float MAGICICON_OFFSET_X = 64;						// 解答状況の左右差

	[SerializeField]
	private GameObject m_panel;
	[SerializeField]
	private SysFontText m_questionText;
	[SerializeField]
	private GameObject m_window;
	[SerializeField]
	private GameObject m_seikai;
	[SerializeField]
	private GameObject m_fuseikai;
	[SerializeField]
	private SysFontText m_difficultyText;
	[SerializeField]
	private SysFontText m_genreText;
	[SerializeField]
	private GameObject m_timeBar;
	[SerializeField]
	private GameObject m_timeBarBase;
	[SerializeField]
	private exSprite m_timeBarExSprite;
	[SerializeField]
	private exSprite m_timeBarBaseExSprite;
	[SerializeField]
	private GameObject m_timeBarCaveat;
	[SerializeField]
	private exSprite m_timeBarCaveatExSprite;
	[SerializeField]
	private SysFontText m_timeDidit;
	[SerializeField]
	private BoxCollider m_maruButtonCollider;
	[SerializeField]
	private BoxCollider m_batuButtonCollider;
	[SerializeField]
	private exSpriteBorder m_maruButtonSprite;
	[SerializeField]
	private exSprite m_maruButtonMarkSprite;
	[SerializeField]
	private exSprite m_maruButtonHighLightSprite;
	[SerializeField]
	private exSpriteBorder m_batuButtonSprite;
	[SerializeField]
	private exSprite m_batuButtonMarkSprite;
	[SerializeField]
	private exSprite m_batuButtonHighLightSprite;
	[SerializeField]
	private exSprite m_leftBGSprite;
	[SerializeField]
	private exSprite m_rightBGSprite;
	[SerializeField]
	private Transform m_magicIconRoot;
	[SerializeField]
	private GameObject m_separatorObj;
	[SerializeField]
	private Transform m_separatorRoot;
	[SerializeField]
	private Transform m_effectTarget;

	private readonly Color COLOR_ORANGE = new Color(1.0f, 0.803921568f, 0.345098039f, 1.0f);
	private readonly Color COLOR_GREY = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	private readonly string PATH_PREFAB_CORRECT_EFFECT = "Prefabs/Quest/Quiz_YesNo/CorrectButtonEffect";
	private readonly string PATH_PREFAB_MAGICICON_OBJ = "Prefabs/Quest/Quiz_YesNo/MagicIcon";
	private readonly string PATH_PREFAB_APPLY_EFFECT = "Prefabs/Battle/Effect/EF_SSQuiz_TimeDown";
	/// <summary>
	/// アクションタイプ
	/// </summary>
	public enum ActionType : int
	{
		CORRECT = 0,
		INCORRECT,
		FINISH,
		START,
		MAX
	}

	/// <summary>
	/// アクション情報
	/// </summary>
	struct ActionInfo
	{
		public ActionType type;
		public System.Action action;
	}
	/// <summary>
	/// SetAction appends and GetAction searches front to back, so only the first action registered
	/// for a type is ever run.
	/// </summary>
	private List<ActionInfo> m_actionList = new List<ActionInfo>();				// アクションリスト

	/// <summary>
	/// コマンドパーツ種別
	/// </summary>
	private enum MAGIC_PARTS_TYPE : int
	{
		UNANSWER = 0,							// 未解答
		CORRECT,								// 回答済
		INCORRECT,								// 回答済
		ACTEFFECT,								// 演出
		MAX
	}
	/// <summary>
	/// Indexed by casting MAGIC_PARTS_TYPE to int, so the order here must match the enum order.
	/// </summary>
	private ReadOnlyCollection<string> MAGIC_PARTS_NAMELIST = Array.AsReadOnly(new string[]{
		"Unanswer", "Correct", "Incorrect", "ActEffect" 
	});
	/// <summary>
	/// Indexed by the count computed in SetTimeBarSprite: index 0 in the last time segment and
	/// higher indices while more segments remain, e.g. index 3 at full time with four segments.
	/// </summary>
	private ReadOnlyCollection<string> TIMEBAR_TEX_NAMELIST = Array.AsReadOnly(new string[]{
		"quiz_time5", "quiz_time4", "quiz_time6", "quiz_time2"	// タイムバー
	});

	/// <summary>
	/// 制御ステート
	/// </summary>
	private enum State : int
	{
		STATE_INIT = 0,					// 初期化
		STATE_INVOKE,					// 発動
		STATE_QUIZ,						// クイズ回答
		STATE_PRE,						// クイズ準備
		STATE_OUT,						// クイズ終了
		STATE_FINISH,					// ミニゲーム終了
		STATE_MOVING,					// 動作中
		STATE_COLLECT,					// 正解
		STATE_INCOLLECT,				// 不正解
		STATE_COLLECT_ANIMWAIT,			// 始動アニメウェイト
		STATE_INCOLLECT_ANIMWAIT,		// 始動アニメウェイト
		STATE_BUTTON_RESETWAIT,			// ボタンリセットウェイト
		STATE_NEXTQUIZ,					// 次のクイズ
	}

	private State m_state;
	private List<QuizData> m_quizDataList = null;
	private List<GameObject> m_magicIconList = null;
	/// <summary>
	/// Remaining seconds shared by every question of the set; lowered each quiz frame and by
	/// penalties, and tested against zero to decide whether another question follows.
	/// </summary>
	private float m_time = 0;
	/// <summary>
	/// Value shown on the text and bar; DecreaseTime lowers it at once for a penalty, and the next
	/// UpdateQuizTime sets it back to m_time.
	/// </summary>
	private float m_displayTime = 0;
	private float m_timeMax = 0;
	private float m_penaltyTime = 0;
	/// <summary>
	/// Countdown reused by the timed states (PRE, the two answer waits, COLLECT, INCOLLECT and
	/// OUT); each state sets it on entry and leaves once it drops below zero.
	/// </summary>
	private float m_timeSpawn = 0;
	private int m_nowQuizIndex = 0;
	/// <summary>
	/// 0 means no choice yet; OnPressedAnswer sets MARU_ID or BATU_ID.
	/// </summary>
	private int m_selectButtonId = 0;
	private Vector3 m_defaultMaruButtonPos;
	private Vector3 m_defaultBatuButtonPos;
	/// <summary>
	/// Number of equal segments the time bar is divided into; 0 or less means no separators and no
	/// segment tracking.
	/// </summary>
	private int m_evaluateNum = 0;
	/// <summary>
	/// Index of the separator currently pulsing; a negative value means the bar is in its last
	/// segment, which is when the caveat flashing plays.
	/// </summary>
	private int m_nowSeparatorEffIndex = 0;
	private float m_correctDelayTime = 0.0f;

	/// <summary>
	/// 時間制限取得
	/// </summary>
	public float GetTime() { 
		// Returns the logical remaining time, not the displayed value.
		return m_time;
	}

	/// <summary>
	/// 正解時遅延設定
	/// </summary>
	public void SetOnCorrectDelay(float time) { 
		// A value above zero makes PlayCollect run the CORRECT action through a coroutine after
		// this many seconds instead of at once.
		m_correctDelayTime = time;
	}

	/// <summary>
	/// Button that slid to the centre on a correct answer; the correct effect is parented to it and
	/// RequestCorrectButtonResetAnim shrinks it.
	/// </summary>
	GameObject m_tempCenterButtonObj = null;
	GameObject m_tempCorrectEffectObj = null;
	GameObject m_tempClearEffectObj = null;
	private List<GameObject> m_separatorEffectList = null;							// 交点エフェクト
	private List<exSprite> m_separatorSpriteList = null;							// 交点エフェクトスプライト
	#region PublicMethod

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Init(float limitTime, float penaltyTime, int evaluateNum)
	{
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE)
		{
			AdjustWideTabletResolution();
		}

		m_panel.SetActive(false);
		m_window.SetActive(false);
		m_seikai.SetActive(false);
		m_fuseikai.SetActive(false);
		// Disables the button colliders and greys the bar until STATE_PRE starts the clock.
		SetStopTime(true);
		Reset();
		
		// Captured before any tween moves the buttons, so OnCompleteButtonResetAnim can put them
		// back between questions.
		Vector3 v = m_maruButtonSprite.transform.localPosition;
		m_defaultMaruButtonPos = new Vector3(v.x, v.y, v.z);
		v = m_batuButtonSprite.transform.localPosition;
		m_defaultBatuButtonPos = new Vector3(v.x, v.y, v.z);

		m_timeMax = limitTime;
		m_penaltyTime = penaltyTime;
		m_evaluateNum = evaluateNum;
		// Must follow the m_evaluateNum assignment, which it reads to place the separators.
		SetupSeparator();

		// Update acts on this from the next frame; the quiz data should be set by then, because
		// STATE_INVOKE fills the question text from it.
		m_state = State.STATE_INIT;
	}

	/// <summary>
	/// Clears the selection, texts and button colors and removes the temporary effects; button
	/// positions and scales are restored separately by OnCompleteButtonResetAnim.
	/// </summary>
	private void Reset()
	{
		m_selectButtonId = 0;
		m_questionText.Text = string.Empty;
		m_difficultyText.Text = string.Empty;
		SetMaruButtonColor(Color.white);
		SetBatuButtonColor(Color.white);
		DestroyObj();
	}

	private void DestroyObj()
	{
		if (m_tempCorrectEffectObj != null)
		{
			// Detached first because Destroy only takes effect at the end of the frame, so the
			// object would otherwise stay under its parent until then.
			m_tempCorrectEffectObj.transform.parent = null;
			GameObject.Destroy(m_tempCorrectEffectObj);
			m_tempCorrectEffectObj = null;
		}
		if (m_tempClearEffectObj != null)
		{
			m_tempClearEffectObj.transform.parent = null;
			GameObject.Destroy(m_tempClearEffectObj);
			m_tempClearEffectObj = null;
		}
	}

	/// <summary>
	/// Runs once the Out animation finishes; pending icon coroutines then find a null list and do
	/// nothing.
	/// </summary>
	private void Release()
	{
		DestroyObj();
		if (m_magicIconList != null)
		{
			m_magicIconList.Clear();
			m_magicIconList = null;
		}
	}

	/// <summary>
	/// クイズ設定
	/// </summary>
	public void SetQuizData(List<QuizData> quizDataList)
	{
		// A null or empty list is ignored, and any earlier quiz data stays in place.
		if ((quizDataList == null) || (quizDataList.Count == 0))
		{
			return;
		}

		m_quizDataList = quizDataList;

		// 改行文字を置き換え
		for (int i = 0; i < m_quizDataList.Count; ++i)
		{
			// Edits the caller's QuizData objects in place; running it again finds no "@@" left
			// and changes nothing.
			m_quizDataList[i].text = m_quizDataList[i].text.Replace("@@", "\n");
		}

		m_nowQuizIndex = 0;
		// Builds one icon per question, so it relies on the list just stored.
		SetupKeyIcon();
	}

	/// <summary>
	/// 正解判定
	/// </summary>
	private void CheckCorrect()
	{
		// Called every STATE_QUIZ frame while time remains; with no button chosen the incorrect
		// branch is skipped, so the question stays open.
		SaveResult();
		if (IsCorrect())
		{
			PlayCollect();
		}
		else
		{
			if (m_selectButtonId != 0)
			{
				PlayIncorrect(false);
			}
		}
	}

	/// <summary>
	/// 回答履歴
	/// </summary>
	private void SaveResult()
	{
		// Logs 1 for a correct choice and 0 for a wrong one, and nothing when no choice exists. It
		// is reached only through CheckCorrect, so a timeout does not add a log entry here.
		bool isAnswer = false;	
		int result = -1;
		if (IsCorrect())
		{
			isAnswer = true;
			result = 1;
		}
		else
		{
			if (m_selectButtonId != 0)
			{
				isAnswer = true;
				result = 0;
			}
		}
		if (isAnswer)
		{
			QuizData data = GetNowQuizData();
			if (data != null)
			{
				QuizLogData log = new QuizLogData(AbstractNetworkAction.userId, data.id, data.type, data.genreId, result);
				EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(log);
			}
			// クイズゲーム終了時はログを詰めて送信
			if (GetRemainQuizNum() <= 1)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			}
		}
	}

	#endregion


	#region PrivateMethod

	/// <summary>
	/// 制御
	/// </summary>
	private void Update()
	{
		// Normal path: INIT, INVOKE, PRE, QUIZ, then an ANIMWAIT state, then either
		// BUTTON_RESETWAIT and NEXTQUIZ back to QUIZ, or COLLECT/INCOLLECT, OUT and FINISH.
		switch(m_state)
		{
		case State.STATE_INIT:						// 初期化
			{
				InitTimeBar();
				m_state = State.STATE_INVOKE;
				break;
			}
		case State.STATE_INVOKE:					// 発動
			{
				Invoke();
				m_timeSpawn = INVOKE_STATE_TIME;
				m_state = State.STATE_PRE;
				break;
			}
		case State.STATE_PRE:						// 開始準備
			{
				// Scaled time here, while STATE_QUIZ and the answer waits use unscaled time, so
				// the quiz clock keeps running whatever Time.timeScale is.
				m_timeSpawn -= Time.deltaTime;
				if (m_timeSpawn < 0)
				{
					// Also guards UpdateTimeBar and UpdateSeparatorEffect, which divide by
					// m_timeMax.
					if (m_timeMax <= 0)
					{
						// 制限時間未設定の場合はデフォルト値使用
						m_timeMax = DEFAULT_QUIZ_LIMIT_TIME;
					}
					m_time = m_timeMax;
					m_displayTime = m_timeMax;
					SetStopTime(false);
					m_state = State.STATE_QUIZ;
					// 開始アクション
					System.Action action = GetAction(ActionType.START);
					if (action != null)
					{
						action();
					}
				}
				break;
			}
		case State.STATE_QUIZ:						// クイズ
			{
				// UpdateQuizTime returns true on the frame time ran out, having already started
				// the incorrect play, so judging is skipped on that frame.
				if (!UpdateQuizTime(Time.unscaledDeltaTime))
				{
					CheckCorrect();
				}
				break;
			}
		case State.STATE_COLLECT:					// 正解
			{
				// After the final result: plays the panel's Out clip and waits its full length in
				// STATE_OUT.
				m_timeSpawn -= Time.deltaTime;
				if (m_timeSpawn < 0)
				{
					m_state = State.STATE_OUT;
					m_panel.animation.Play("Out");
					m_timeSpawn = m_panel.animation["Out"].length;
					m_window.SetActive(false);
				}
				break;
			}
		case State.STATE_INCOLLECT:					// 不正解
			{
				m_timeSpawn -= Time.deltaTime;
				if (m_timeSpawn < 0)
				{
					m_state = State.STATE_OUT;
					m_panel.animation.Play("Out");
					m_timeSpawn = m_panel.animation["Out"].length;
					m_window.SetActive(false);
				}
				break;
			}
		case State.STATE_OUT:						// 終了
			{
				m_timeSpawn -= Time.deltaTime;
				if (m_timeSpawn < 0)
				{
					// Clears temporary effects and the icon list before the FINISH action runs.
					Release();
					m_state = State.STATE_FINISH;
					// 終了アクション
					System.Action action = GetAction(ActionType.FINISH);
					if (action != null)
					{
						action();
					}
				}
				break;
			}
		case State.STATE_COLLECT_ANIMWAIT:			// 始動アニメウェイト
			{
				m_timeSpawn -= Time.unscaledDeltaTime;
				if (m_timeSpawn < 0)
				{
					// Another question follows only if shared time is left and IsRemainQuiz is
					// true. E.g. with 3 questions and 4 seconds left, index 1 resets the buttons,
					// while index 2 closes the game.
					if ((m_time > 0) && IsRemainQuiz())
					{
						// The state stays in STATE_BUTTON_RESETWAIT until this tween's oncomplete
						// chain reaches OnCompleteResetAnim.
						RequestCorrectButtonResetAnim();
						m_state = State.STATE_BUTTON_RESETWAIT;
					}
					else
					{
						m_state = State.STATE_COLLECT;
						m_timeSpawn = CORRECT_TIME;
					}
				}
				break;
			}
		case State.STATE_INCOLLECT_ANIMWAIT:			// 始動アニメウェイト
			{
				m_timeSpawn -= Time.unscaledDeltaTime;
				if (m_timeSpawn < 0)
				{
					if ((m_time > 0) && IsRemainQuiz())
					{
						RequestIncorrectButtonResetAnim();
						m_state = State.STATE_BUTTON_RESETWAIT;
					}
					else
					{
						m_state = State.STATE_INCOLLECT;
						m_timeSpawn = INCORRECT_TIME;
					}
				}
				break;
			}
		case State.STATE_BUTTON_RESETWAIT:			// ボタンリセット演出ウェイト
			{
				// Nothing to do here: OnCompleteResetAnim changes the state when the button tweens
				// finish.
				break;
			}
		case State.STATE_NEXTQUIZ:				// 次のクイズ
			{
				// Advances m_nowQuizIndex, clears the old question and shows the new one before
				// the clock resumes.
				SetupNextQuiz();
				SetStopTime(false);
				m_state = State.STATE_QUIZ;
				break;
			}
		}
	}

	/// <summary>
	/// タイマー設定
	/// </summary>
	private void InitTimeBar()
	{
		SetTimeBarScale(1.0f);
		SetTimeBarBaseScale(1.0f);
		SetTimeBarCaveatScale(1.0f);
	}

	/// <summary>
	/// タイマー更新
	/// </summary>
	private void UpdateTimeBar(float time)
	{
		// Fraction of the full limit, e.g. 5 of 20 seconds gives 0.25.
		float rate = time / m_timeMax;
		SetTimeBarScale(rate);
		SetTimeBarBaseScale(rate);
		SetTimeBarCaveatScale(rate);
	}

	private void SetTimeBarScale(float rate)
	{
		float width = 16.0f;
		m_timeBarExSprite.width = width;
		// The sprite is fixed at 16 wide and stretched on x so a full bar spans TIME_BAR_LENGTH:
		// 300 / 16 = 18.75 at rate 1, and 9.375 at rate 0.5.
		m_timeBar.transform.localScale = new Vector3(rate * (TIME_BAR_LENGTH / width), 1.0f, 1.0f);
	}
	private const float TIME_BAR_LENGTH = 300.0f;
	private void SetTimeBarBaseScale(float rate)
	{
		float width = 32.0f;
		m_timeBarBaseExSprite.width = width;
		// Same 300-unit span from a 32-wide sprite, so the scale is rate * 9.375; DecreaseTime
		// also tweens this method by name to animate the base after a penalty.
		m_timeBarBase.transform.localScale = new Vector3(rate * (TIME_BAR_LENGTH / width), 1.0f, 1.0f);
	}
	private void SetTimeBarCaveatScale(float rate)
	{
		float width = 16.0f;
		m_timeBarCaveatExSprite.width = width;
		m_timeBarCaveat.transform.localScale = new Vector3(rate * (TIME_BAR_LENGTH / width), 1.0f, 1.0f);
	}

	/// <summary>
	/// Subtracts the frame time from m_time, clamps at zero and starts the timeout play there,
	/// otherwise updates the separator highlight; it returns true only on the timeout frame.
	/// </summary>
	private bool UpdateQuizTime(float time)
	{
		// 時間凍結中?
		var infinity = EL_Singleton<QuizManager>.GetInstance();
		// While frozen, the frame still refreshes the text and bar but removes no time.
		if ( infinity.IsFreezingAnswerTime ) {
			time = 0.0f;
		}
		bool isPlayIncorrect = false;
		m_time -= time;
		if (m_time < 0)
		{
			m_time = 0;
			// Passing true skips the decrease effect; the penalty cannot take m_time below the
			// zero it already holds.
			PlayIncorrect(true);
			isPlayIncorrect = true;
		}
		else
		{
			UpdateSeparatorEffect(m_time);
		}
		m_displayTime = m_time;
		UpdateTimeText(m_displayTime);
		UpdateTimeBar(m_displayTime);
		return isPlayIncorrect;
	}

	/// <summary>
	/// 正解演出開始
	/// </summary>
	private void PlayCollect()
	{
		SetStopTime(true);
		
		// ボタンを上にスライドさせてから縮小
		RequestCorrectMoveButtonAnim();

		m_seikai.SetActive(true);
		m_seikai.animation.Stop();
		float timeScale = 1.0f;
		// Double speed only when this answer is not the end of the game, so the final result plays
		// at normal speed.
		if ((m_time > 0) && IsRemainQuiz())
		{
			timeScale = REMAIN_QUIZ_TIMESCALE;
		}
		foreach(AnimationState anim in m_seikai.animation)
		{
			anim.speed = timeScale;
		}
		m_seikai.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1);
		m_state = State.STATE_COLLECT_ANIMWAIT;
		// Wait before STATE_COLLECT_ANIMWAIT decides what follows: 1.0 second, or 0.5 at double
		// speed.
		m_timeSpawn = INCORRECT_REMAINQUIZ_TIME / timeScale;
		// Marks the icon for the current question; the change itself is delayed by
		// ANSWER_EFFECT_DELAY.
		CorrectMagicIcon(m_nowQuizIndex);

		System.Action action = GetAction(ActionType.CORRECT);
		if (action != null)
		{
			if (m_correctDelayTime > 0.0f)
			{
				StartCoroutine(_DoCorrectAction(action));
			}
			else
			{
				action();
			}
		}
	}

	/// <summary>
	/// 遅延正解アクション実行
	/// </summary>
	private IEnumerator _DoCorrectAction(System.Action action)
	{
		// Waits in scaled time, so a Time.timeScale of 0 holds the action back.
		yield return new WaitForSeconds(m_correctDelayTime);
		action();
	}

	/// <summary>
	/// 不正解演出開始
	/// </summary>
	/// <param name="isEnd">タイムアップ</param>
	private void PlayIncorrect(bool isEnd)
	{
		// Penalty comes out of the shared pool and is clamped, e.g. 8 seconds with a 3-second
		// penalty leaves 5, and 2 with 3 leaves 0.
		m_time -= m_penaltyTime;
		if (m_time < 0)
		{
			m_time = 0;
		}

		// On a timeout the clock is already at zero, so the decrease sound and effect play only
		// for a chosen wrong answer.
		if (!isEnd)
		{
			CreateDecreaseEffect();
		}

		SetStopTime(true);

		// ボタンを上下にスライドさせてから縮小
		RequestIncorrectButtonAnim();

		m_fuseikai.SetActive(true);
		m_fuseikai.animation.Stop();
		float timeScale = 1.0f;
		if ((m_time > 0) && IsRemainQuiz())
		{
			timeScale = REMAIN_QUIZ_TIMESCALE;
		}
		foreach (AnimationState anim in m_fuseikai.animation)
		{
			anim.speed = timeScale;
		}
		m_fuseikai.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
		m_state = State.STATE_INCOLLECT_ANIMWAIT;
		m_timeSpawn = INCORRECT_REMAINQUIZ_TIME / timeScale;
		IncorrectMagicIcon(m_nowQuizIndex);

		System.Action action = GetAction(ActionType.INCORRECT);
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// アクション設定
	/// </summary>
	public void SetAction(ActionType type, System.Action action)
	{
		// Appends without replacing, so registering the same type twice leaves the first action in
		// effect.
		ActionInfo info = new ActionInfo();
		info.type = type;
		info.action = action;
				
		m_actionList.Add(info);
	}

	/// <summary>
	/// アクション取得
	/// </summary>
	private System.Action GetAction(ActionType type)
	{
		System.Action action = null;
		
		for (int i = 0; i < m_actionList.Count; ++i)
		{
			ActionInfo info = m_actionList[i];
			if (info.type == type)
			{
				action = m_actionList[i].action;
				break;
			}
		}

		return action;
	}

	/// <summary>
	/// 正解判定
	/// </summary>
	private bool IsCorrect()
	{
		if (m_selectButtonId == GetCorrectId())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 正解ID取得
	/// </summary>
	/// <returns>正解ID</returns>
	private int GetCorrectId()
	{
		int id = INVALID_ID;
		QuizData quizData = GetNowQuizData();
		// Parses the first answer entry as the id; a missing quiz or unparsable text gives
		// INVALID_ID, which no button id matches.
		if ((quizData == null) || !int.TryParse(quizData.answer[0], out id))
		{
			id = INVALID_ID;
		}
		return id;
	}

	/// <summary>
	/// ミニゲーム呼び出し
	/// </summary>
	private void Invoke()
	{
		// Opens the panel with its In clip and grows the window from zero height to full over
		// INVOKE_SCALE_TIME.
		m_panel.SetActive(true);
		
		SetupNowQuizUI();
		m_panel.animation.Play("In");

		m_window.SetActive(true);
		m_window.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// Stopping first keeps an earlier scale tween from competing with the new one.
		iTween.Stop(m_window.gameObject);
		iTween.ScaleTo(m_window.gameObject, iTween.Hash("y", 1.0f, "time", INVOKE_SCALE_TIME, "absoluteapply", true));
	}

	/// <summary>
	/// UI設定
	/// </summary>
	private void SetupNowQuizUI()
	{
		QuizData data = GetNowQuizData();
		if (data != null)
		{
			m_difficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + data.answerRatio + "%";
			m_questionText.Text = data.text;
		}
	}

	private void SetupNextQuiz()
	{
		++m_nowQuizIndex;
		Reset();
		SetupNowQuizUI();
	}
	/// <summary>
	/// 現在のクイズデータ取得
	/// </summary>
	private QuizData GetNowQuizData()
	{
		QuizData data = null;
		// Returns null once the index passes the end of the list, which GetCorrectId, SaveResult
		// and SetupNowQuizUI all handle.
		if ((m_quizDataList != null) && (m_nowQuizIndex < m_quizDataList.Count))
		{
			data = m_quizDataList[m_nowQuizIndex];
		}
		return data;
	}

	/// <summary>
	/// 回答ボタン押下イベント
	/// </summary>
	private void OnPressedAnswer(EX2D_Button _button)
	{
		// Presses outside STATE_QUIZ are dropped; a stored id is judged by CheckCorrect on the
		// next Update.
		if (m_state != State.STATE_QUIZ)
		{
			return;
		}
		
		// Any other button name leaves the selection unchanged.
		switch (_button.name)
		{
			case "ButtonMaru": m_selectButtonId = MARU_ID; break;
			case "ButtonBatu": m_selectButtonId = BATU_ID; break;
		}
	}
	/// <summary>
	/// ボタン有効無効設定
	/// </summary>
	/// <param name="enable">true:有効</param>
	private void SetButtonEnable(bool enable)
	{
		if (m_maruButtonCollider != null)
		{
			m_maruButtonCollider.enabled = enable;
		}
		if (m_batuButtonCollider != null)
		{
			m_batuButtonCollider.enabled = enable;
		}
	}

	/// <summary>
	/// タイムカウント設定
	/// </summary>
	/// <param name="enable">true:カウント有効（時間切れで不正解にはならない）</param>
	private void SetTimeBarColor(bool enable)
	{
		// White while the clock runs, grey while stopped, as driven by SetStopTime.
		if (enable)
		{
			m_timeBarExSprite.color = Color.white;
		}
		else
		{
			m_timeBarExSprite.color = COLOR_GREY;
		}
		m_timeBarExSprite.Commit();
	}

	/// <summary>
	/// 残りクイズ取得
	/// </summary>
	/// <returns>残りクイズ数（現在プレイ中のものは含まない）</returns>
	private int GetRemainQuizNum()
	{
		int restQuizNum = 0;
		if ((m_quizDataList != null) && (m_quizDataList.Count != 0))
		{
			// Includes the current question: 3 questions at index 1 gives 2.
			restQuizNum = m_quizDataList.Count - m_nowQuizIndex;
		}
		return restQuizNum;
	}

	/// <summary>
	/// 未解答クイズ存在チェック
	/// </summary>
	/// <returns>true:存在する</returns>
	private bool IsRemainQuiz()
	{
		bool isRemain = false;
		// More than one means at least one question follows the current one.
		if (GetRemainQuizNum() > 1)	// 現在未プレイのクイズが残っている場合は
		{
			isRemain = true;
		}
		return isRemain;
	}

	/// <summary>
	/// 正解ボタン演出開始リクエスト
	/// </summary>
	private void RequestCorrectMoveButtonAnim()
	{
		switch(m_selectButtonId)
		{
		case MARU_ID:
			SetMoveTween(m_maruButtonSprite.gameObject, m_batuButtonSprite.gameObject);
			break;
		case BATU_ID:
			SetMoveTween(m_batuButtonSprite.gameObject, m_maruButtonSprite.gameObject);
			break;
		}
	}
	/// <summary>
	/// 不正解ボタン演出開始リクエスト
	/// </summary>
	private void RequestIncorrectButtonAnim()
	{
		SetColorTween();
	}

	/// <summary>
	/// 移動演出設定
	/// </summary>
	private void SetMoveTween(GameObject center, GameObject down)
	{
		m_tempCenterButtonObj = center;
		iTween.Stop(center);
		// The chosen button slides to local x 0 and its completion adds the correct effect; the
		// other button drops to local y -400.
		iTween.MoveTo(center, iTween.Hash("x", 0.0f, "time", MOVE_BUTTON_TIME, "isLocal", true, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteMoveButton", "oncompletetarget", gameObject, "absoluteapply", true, "absolutecomplete", true));
		iTween.Stop(down);
		iTween.MoveTo(down, iTween.Hash("y", -400.0f, "time", MOVE_BUTTON_TIME, "isLocal", true, "easeType", iTween.EaseType.easeInQuad, "absoluteapply", true));
	}
	/// <summary>
	/// 移動演出完了
	/// </summary>
	private void OnCompleteMoveButton()
	{
		// Parented to the centred button at local z -3 so it sits in front of it; DestroyObj
		// removes it on the next Reset.
		m_tempCorrectEffectObj = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_CORRECT_EFFECT));
		m_tempCorrectEffectObj.transform.parent = m_tempCenterButtonObj.transform;
		m_tempCorrectEffectObj.transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);
		m_tempCorrectEffectObj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 色演出設定
	/// </summary>
	private void SetColorTween()
	{
		iTween.Stop(m_maruButtonSprite.gameObject);
		iTween.Stop(m_batuButtonSprite.gameObject);
		// Drives OnUpdateColorButton from 0 to 1 over COLOR_BUTTON_TIME.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "OnUpdateColorButton", "time", COLOR_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "absoluteapply", true));
	}
	/// <summary>
	/// 色演出更新
	/// </summary>
	private void OnUpdateColorButton(float value)
	{
		// Greys the chosen button and turns the other orange; when MARU_ID is not the selection,
		// including a timeout with no choice, the else branch greys Batu and colors Maru.
		if (m_selectButtonId == MARU_ID)
		{
			SetMaruButtonColor(Color.Lerp(Color.white, COLOR_GREY, value));
			SetBatuButtonColor(Color.Lerp(Color.white, COLOR_ORANGE, value));
		}
		else
		{
			SetBatuButtonColor(Color.Lerp(Color.white, COLOR_GREY, value));
			SetMaruButtonColor(Color.Lerp(Color.white, COLOR_ORANGE, value));
		}
	}

	/// <summary>
	/// ボタンリセット演出開始リクエスト
	/// </summary>
	private void RequestCorrectButtonResetAnim()
	{
		// Without a centred button no tween runs and no completion callback follows.
		if (m_tempCenterButtonObj != null)
		{
			iTween.Stop(m_tempCenterButtonObj);
			iTween.ScaleTo(m_tempCenterButtonObj, iTween.Hash("y", 0.0f, "time", RESET_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteButtonResetAnim", "oncompletetarget", gameObject, "absoluteapply", true, "absolutecomplete", true));
		}
	}
	/// <summary>
	/// ボタンリセット演出開始リクエスト
	/// </summary>
	private void RequestIncorrectButtonResetAnim()
	{
		iTween.Stop(m_maruButtonSprite.gameObject);
		// Only the Maru tween carries the oncomplete callback, so OnCompleteButtonResetAnim runs
		// once even though both buttons shrink.
		iTween.ScaleTo(m_maruButtonSprite.gameObject, iTween.Hash("y", 0.0f, "time", RESET_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteButtonResetAnim", "oncompletetarget", gameObject, "absoluteapply", true, "absolutecomplete", true));
		iTween.Stop(m_batuButtonSprite.gameObject);
		iTween.ScaleTo(m_batuButtonSprite.gameObject, iTween.Hash("y", 0.0f, "time", RESET_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "absoluteapply", true));
	}
	/// <summary>
	/// ボタンリセット演出開始
	/// </summary>
	private void OnCompleteButtonResetAnim()
	{
		// Runs while both buttons are flat: it clears the selection and effects, restores the
		// saved positions and grows the buttons back to full height.
		Reset();
		m_maruButtonSprite.transform.localPosition = m_defaultMaruButtonPos;
		m_batuButtonSprite.transform.localPosition = m_defaultBatuButtonPos;
		m_maruButtonSprite.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		m_batuButtonSprite.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		iTween.Stop(m_maruButtonSprite.gameObject);
		iTween.ScaleTo(m_maruButtonSprite.gameObject, iTween.Hash("y", 1.0f, "time", RESET_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteResetAnim", "oncompletetarget", gameObject, "absoluteapply", true, "absolutecomplete", true));
		iTween.Stop(m_batuButtonSprite.gameObject);
		iTween.ScaleTo(m_batuButtonSprite.gameObject, iTween.Hash("y", 1.0f, "time", RESET_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad, "absoluteapply", true));
	}

	/// <summary>
	/// ボタンリセット演出完了
	/// </summary>
	private void OnCompleteResetAnim()
	{
		// Only the Maru grow tween calls this, and Update then loads the next question.
		m_state = State.STATE_NEXTQUIZ;
	}
	/// <summary>
	/// 〇ボタン色変更
	/// </summary>
	private void SetMaruButtonColor(Color color)
	{
		m_maruButtonSprite.color = color;
		m_maruButtonMarkSprite.color = color;
		m_maruButtonHighLightSprite.color = color;
		m_maruButtonSprite.Commit();
		m_maruButtonMarkSprite.Commit();
		m_maruButtonHighLightSprite.Commit();
	}
	/// <summary>
	/// ×ボタン色変更
	/// </summary>
	private void SetBatuButtonColor(Color color)
	{
		m_batuButtonSprite.color = color;
		m_batuButtonMarkSprite.color = color;
		m_batuButtonHighLightSprite.color = color;
		m_batuButtonSprite.Commit();
		m_batuButtonMarkSprite.Commit();
		m_batuButtonHighLightSprite.Commit();
	}

	/// <summary>
	/// タブレットのワイド解像度端末のUIバランス微調整
	/// </summary>
	private void AdjustWideTabletResolution()
	{
		// 横のばし 
		m_leftBGSprite.scale  = new Vector2(1.2f, 0.7f);
		m_leftBGSprite.offset = new Vector2(-194f, 0f);
		
		// Negative x scale mirrors the right background; its offset is the left one's negated.
		m_rightBGSprite.scale  = new Vector2(-1.2f, 0.7f);
		m_rightBGSprite.offset = new Vector2(194f,0f);
	}

	/// <summary>
	/// 問題数分の鍵アイコン初期化
	/// </summary>
	private void SetupKeyIcon()
	{
		if( (m_quizDataList!=null) && m_magicIconRoot!=null) {
			m_magicIconList = new List<GameObject>();
			// Centres the row, e.g. 5 questions give a start of -32 * 4 = -128 and icons at -128,
			// -64, 0, 64 and 128.
			float posX = -MAGICICON_OFFSET_X*0.5f* (m_quizDataList.Count-1);
			for ( int i=0; i<m_quizDataList.Count; ++i ) {
				var iconObj = CreateMagicIcon( new Vector3(posX+(MAGICICON_OFFSET_X*i),0,0) );	// アイコン生成
				if ( iconObj!=null ) {
					m_magicIconList.Add(iconObj);	// リストに登録
				}
			}
		}
	}
	
	/// <summary>
	/// 魔法アイコン生成
	/// </summary>
	private GameObject CreateMagicIcon( Vector3 pos )
	{
		// Placed under m_magicIconRoot at z 0 with unit scale.
		GameObject obj = (GameObject)Instantiate( Resources.Load(PATH_PREFAB_MAGICICON_OBJ) );
		if ( obj!=null ) {
			obj.transform.parent = m_magicIconRoot;
			obj.transform.localPosition = new Vector3( pos.x, pos.y, 0 );
			obj.transform.localScale = Vector3.one;
		}
		return obj;
	}

	/// <summary>
	/// 指定した位置のアイコンを正解にする
	/// </summary>
	private void CorrectMagicIcon( int targetIndex )
	{
		// Checked at call time; the coroutine checks the list again after its delay.
		if ( (m_magicIconList==null) || (targetIndex>=m_magicIconList.Count) ) {	// 存在しないときは即リターン
			return;
		}
		
		StartCoroutine( _CorrectMagicIcon(targetIndex) );
	}

	/// <summary>
	/// 指定した位置のアイコンを正解にする
	/// </summary>
	private IEnumerator _CorrectMagicIcon( int targetIndex )
	{
		// The delay runs in scaled time, and Release may clear the list meanwhile, which the null
		// check covers.
		yield return new WaitForSeconds(ANSWER_EFFECT_DELAY);	// 遅延
		
		if ( (m_magicIconList!=null) && (m_magicIconList.Count>0) ) {
			// The icon is changed only if all three child parts are found.
			GameObject correctObj 	= GameObjectExtension.FindChildWithAll( m_magicIconList[targetIndex], MAGIC_PARTS_NAMELIST[(int)MAGIC_PARTS_TYPE.CORRECT] );
			GameObject unanswerObj 	= GameObjectExtension.FindChildWithAll( m_magicIconList[targetIndex], MAGIC_PARTS_NAMELIST[(int)MAGIC_PARTS_TYPE.UNANSWER] );
			GameObject actEffObj	= GameObjectExtension.FindChildWithAll( m_magicIconList[targetIndex], MAGIC_PARTS_NAMELIST[(int)MAGIC_PARTS_TYPE.ACTEFFECT] );
			if ( (correctObj!=null) && (unanswerObj!=null) && (actEffObj!=null) ) {
				unanswerObj.SetActive(false);
				correctObj.SetActive(true);
				actEffObj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 指定した位置のアイコンを不正解にする
	/// </summary>
	private void IncorrectMagicIcon( int targetIndex )
	{
		if ( (m_magicIconList==null) || (targetIndex>=m_magicIconList.Count) ) {	// 存在しないときは即リターン
			return;
		}
		
		StartCoroutine( _IncorrectMagicIcon(targetIndex) );
	}

	/// <summary>
	/// 指定した位置のアイコンを不正解にする
	/// </summary>
	private IEnumerator _IncorrectMagicIcon( int targetIndex )
	{
		yield return new WaitForSeconds(ANSWER_EFFECT_DELAY);	// 遅延
		
		if ( (m_magicIconList!=null) && (m_magicIconList.Count>0) ) {
			GameObject incorrectObj = GameObjectExtension.FindChildWithAll( m_magicIconList[targetIndex], MAGIC_PARTS_NAMELIST[(int)MAGIC_PARTS_TYPE.INCORRECT] );
			GameObject unanswerObj 	= GameObjectExtension.FindChildWithAll( m_magicIconList[targetIndex], MAGIC_PARTS_NAMELIST[(int)MAGIC_PARTS_TYPE.UNANSWER] );

			// The incorrect path needs only two parts and has no action effect.
			if ( (incorrectObj!=null) && (unanswerObj!=null) ) {
				unanswerObj.SetActive(false);
				incorrectObj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 停止管理
	/// </summary>
	private void SetStopTime( bool isStop )
	{
		// Running enables the buttons and whitens the bar; stopped disables the buttons and greys
		// the bar.
		SetButtonEnable(!isStop);
		SetTimeBarColor(!isStop);
		
		// 滅びの呪縛等による時間凍結チェック
		var infinity = EL_Singleton<QuizManager>.GetInstance();
		// A freeze that is active or allowed silences the countdown sound and caveat even while
		// the clock runs.
		bool isFreeze = infinity.FreezableAnswerTime() || infinity.IsFreezingAnswerTime;
		
		if( isStop || isFreeze ) {
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
			StopCaveat();
		}
		else {
			// 終了時に鳴り止まないので再生時にループ指定
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown, -1, false, true, true);
			PlayCaveat();
		}
	}

	private void OnDestroy()
	{
		// Stops the looping countdown sound if the sound manager still exists when this object is
		// destroyed.
		if (EL_Singleton<SoundManager>.IsValid())
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
		}
	}

	/// <summary>
	/// タイムバーの区切り箇所セットアップ
	/// </summary>
	private void SetupSeparator()
	{
		// 0は何もしない
		if (m_evaluateNum <= 0)
		{
			return;
		}
		if (m_separatorObj != null)
		{
			// Separators sit at segment boundaries, excluding both ends, e.g. 4 segments give
			// lineLength 75 and separators at 75, 150 and 225.
			float lineLength = TIME_BAR_LENGTH / m_evaluateNum;
			m_separatorEffectList = new List<GameObject>();
			m_separatorSpriteList = new List<exSprite>();
			for (int i = 1;i < m_evaluateNum;++i)
			{
				GameObject obj = (GameObject)(GameObject.Instantiate(m_separatorObj));
				obj.transform.parent = m_separatorRoot;
				obj.transform.localPosition = new Vector3(lineLength * i, 0, 0);
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				GameObject eff = GameObjectExtension.FindChildWithAll(obj, "TimeSeparatorEffect");
				if (eff != null)
				{
					m_separatorEffectList.Add(eff);
					m_separatorSpriteList.Add(eff.GetComponent<exSprite>());
					// Ends as the last separator's index, the one shown while time is in the first
					// segment from full; with four segments it is 2.
					m_nowSeparatorEffIndex = m_separatorEffectList.Count - 1;
				}
			}

			// Highlights the full-time separator and sets the bar texture for the full-time
			// segment before the clock starts.
			SetEffectSeparator(m_nowSeparatorEffIndex);
			// かかる時間を見て時間に応じたタイムバースプライトを常時発光するので、点滅中のものは一旦リセット
			SetTimeBarSprite(m_evaluateNum);
		}
	}

	/// <summary>
	/// 強調を行う交点を指定する
	/// </summary>
	private void SetEffectSeparator(int sepaIndex)
	{
		if (m_separatorEffectList == null)
		{
			return;
		}
		// とりあえず点滅中のものを全て非表示
		for (int i = 0;i < m_separatorEffectList.Count;++i)
		{
			GameObject eff = m_separatorEffectList[i];
			// Stops every pulse before hiding it, so an index out of range leaves none shown.
			iTween.Stop(eff);
			eff.SetActive(false);
		}
		// 指定された場所を設定
		if (sepaIndex >= 0 && sepaIndex < m_separatorEffectList.Count)
		{
			GameObject showEff = m_separatorEffectList[sepaIndex];
			showEff.SetActive(true);
			// Pulses alpha between 1.0 and 0.7 through UpdateSeparatorColor on this object,
			// ignoring timescale.
			iTween.ValueTo(showEff, iTween.Hash("from", 1.0f, "to", 0.7f, "time", INVOKE_SCALE_TIME, "easetype", iTween.EaseType.easeInQuad
				, "onupdate", "UpdateSeparatorColor", "onupdatetarget", gameObject, "looptype", iTween.LoopType.pingPong, "ignoretimescale", true));
		}
	}

	/// <summary>
	/// 経過時間に応じた残り時間を強調させるためEvaluateNumに指定した数字に応じたタイムバーテクスチャを設定する
	/// </summary>
	private void SetTimeBarSprite(int evaluateNum)
	{
		// Clamps into 0..m_evaluateNum before mapping to a texture.
		if (evaluateNum < 0)
		{
			evaluateNum = 0;
		}
		else if (evaluateNum > m_evaluateNum)
		{
			evaluateNum = m_evaluateNum;
		}
		int maxColorIndex = TIMEBAR_TEX_NAMELIST.Count - 1;
		// With 4 segments, evaluateNum 4 gives count 3, 3 gives 2, 2 gives 1, and 1 or 0 gives 0;
		// larger m_evaluateNum values clamp to count 0 sooner.
		int pickColorIndex = m_evaluateNum - evaluateNum;				// 0から始まるインデックスのため
		pickColorIndex = System.Math.Max(pickColorIndex, 0);
		pickColorIndex = System.Math.Min(pickColorIndex, maxColorIndex);
		int count = System.Math.Max(maxColorIndex - pickColorIndex, 0);			// テクスチャリストの逆順(受け取る数は経過時間による通知数なため0から始まる)
		if (count < 0 || count >= TIMEBAR_TEX_NAMELIST.Count)
		{
			return;
		}
		if (m_timeBarExSprite != null)
		{
			m_timeBarExSprite.SetSprite(m_timeBarExSprite.atlas, m_timeBarExSprite.atlas.GetIndexByName(TIMEBAR_TEX_NAMELIST[count]));
			m_timeBarExSprite.Commit();
		}
	}

	/// <summary>
	/// 交点エフェクト色
	/// </summary>
	private void UpdateSeparatorColor(float alpha)
	{
		// Follows m_nowSeparatorEffIndex, so it colors whichever separator is current, not the one
		// the tween was started on.
		if (m_separatorSpriteList == null || m_nowSeparatorEffIndex >= m_separatorSpriteList.Count)
		{
			return;
		}
		exSprite sprite = m_separatorSpriteList[m_nowSeparatorEffIndex];
		if (sprite != null)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			sprite.Commit();
		}
	}
	/// <summary>
	/// タイムバー警告色
	/// </summary>
	private void UpdateCaveatColor(float alpha)
	{
		if (m_timeBarCaveatExSprite == null)
		{
			return;
		}
		m_timeBarCaveatExSprite.color = new Color(m_timeBarCaveatExSprite.color.r, m_timeBarCaveatExSprite.color.g, m_timeBarCaveatExSprite.color.b, alpha);
		m_timeBarCaveatExSprite.Commit();
	}
	/// <summary>
	/// 時間を減算して表示する
	/// </summary>
	private void DecreaseTime(float time)
	{
		// Moves only the display for a penalty; the text, bar and caveat bar jump at once while
		// the base bar animates down.
		float beforeTime = m_displayTime;
		m_displayTime -= time;
		if (m_displayTime < 0)
		{
			m_displayTime = 0;
		}
		UpdateTimeText(m_displayTime);

		float rate = m_displayTime / m_timeMax;
		SetTimeBarScale(rate);
		SetTimeBarCaveatScale(rate);
		UpdateSeparatorEffect(m_displayTime);
		// Tweens the base bar from the old fraction to the new one over 0.3 seconds, e.g. 0.4 to
		// 0.25 for 8 to 5 seconds out of 20.
		iTween.ValueTo(gameObject, iTween.Hash("from", beforeTime / m_timeMax, "to", m_displayTime / m_timeMax, "onupdate", "SetTimeBarBaseScale", "time",
						0.3f, "easeType", iTween.EaseType.easeInQuad, "absoluteapply", true));
	}

	/// <summary>
	/// タイムを減らすエフェクト生成
	/// </summary>
	private void CreateDecreaseEffect()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.TIMEDOWN);
		DecreaseTime(m_penaltyTime);

		GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load(PATH_PREFAB_APPLY_EFFECT)));
		obj.SetActive(true);
		// Placed 10 units along negative z from the target, in front of it.
		obj.transform.position = m_effectTarget.position + Vector3.back * 10.0f;
	}

	/// <summary>
	/// 交点エフェクト更新
	/// </summary>
	/// <param name="time">現在の表示時間</param>
	private void UpdateSeparatorEffect(float time)
	{
		if (m_evaluateNum > 0)
		{
			// E.g. limit 20, 4 segments, time 12.34: 1234 - 1 = 1233, giving 12.33; 12.33 / 5
			// floors to 2, so pick is 3 and the index is 1. At exactly 15.00 the subtraction gives
			// 14.99, so pick stays 3 instead of jumping to 4.
			float convertTime = time * 100;
			convertTime = Mathf.Floor(convertTime - 1) / 100;			// マジックナンバー的だが、ピッタリ区切れた時にひとつ後ろの数字が大きくなってしまうため2σ目は表示しない
			int pick = Mathf.FloorToInt(convertTime / (m_timeMax / m_evaluateNum)) + 1;
			// Pick 1, the last segment, maps to -1, which hides every separator and lets
			// PlayCaveat start the flashing.
			int setEffIndex = pick - 2;
			if (setEffIndex != m_nowSeparatorEffIndex)
			{
				SetEffectSeparator(setEffIndex);
				SetTimeBarSprite(pick);
				m_nowSeparatorEffIndex = setEffIndex;
				PlayCaveat();
			}
		}
	}
	/// <summary>
	/// 最終ノード時にスクロールをキャッチイベントを開始する
	/// </summary>
	private void PlayCaveat()
	{
		// Starts only in the last segment; it is also called when the clock resumes, so a new
		// question keeps the flashing if time is already low.
		if (m_nowSeparatorEffIndex < 0 && m_timeBarCaveat != null)
		{
			// アニメーション開始前に現在の演出を止める
			StopCaveat();
			m_timeBarCaveat.SetActive(true);
			iTween.ValueTo(m_timeBarCaveat, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad
			, "onupdate", "UpdateCaveatColor", "onupdatetarget", gameObject, "looptype", iTween.LoopType.pingPong, "ignoretimescale", true));
		}
	}
	/// <summary>
	/// キャッチイベントを停止する
	/// </summary>
	private void StopCaveat()
	{
		if (m_timeBarCaveat != null)
		{
			iTween.Stop(m_timeBarCaveat);
			m_timeBarCaveat.SetActive(false);
		}
	}
	/// <summary>
	/// 時間表示設定
	/// </summary>
	private void UpdateTimeText(float time)
	{
		// Truncates rather than rounds, e.g. 12.349 shows as "12.34".
		float convertTime = Mathf.Floor(time * 100) / 100;			// 有効数字2桁
		if (m_timeDidit != null)
		{
			m_timeDidit.Text = convertTime.ToString("f2");
		}
	}

	#endregion
}
