/*
 * Runs a cooperative raid quiz in which each party member fills one blank of a five-letter answer
 * by picking from eight letter buttons, driven once per frame by the state switch in Func_Main.
 * RequestMain stores the settings and starts that loop. It then waits for all members to sync (at
 * most 10 s of real time), hides the deck, starts the enemy's special attack, and applies slow
 * motion, BGM changes and blur. Next it builds the target slots and letter buttons from the quiz
 * data at m_quizIndex and counts down the time limit while answers are sent through the raid
 * websocket. Every member's answer is read back from RaidManager.QuizChangeCharaAnswerList into
 * m_targetCharaList, which SetupQuizData must build before any answer check runs. The result is
 * judged from all five slots, enemy reactions and effects play, the deck is restored, and
 * GetQuizResult exposes the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[SerializeField]
public class RaidQuizChangeChara : CustomBehaviour
{
	/// <summary>
	/// No method below reads these constants; the same values appear as literals (for example -30
	/// in Awake and 0.05 in RequestMain), so editing a constant alone changes nothing.
	/// </summary>
	public const float UI_OFFSET_Z = -30f;

	public const float DEFAULT_TIME_LIMIT = 10f;

	/// <summary>
	/// The time bar sprite keeps this width and is stretched by scale: 16 × 18.75 = 300, the full
	/// bar width below.
	/// </summary>
	public const float DEFAULT_TIMEBAR_WIDTH = 16f;

	public const float SPRITE_TIMEBAR_WIDTH = 300f;

	/// <summary>
	/// Number of answer slots, one per member turn number; InitializeTargetArea creates exactly
	/// five.
	/// </summary>
	public const int CORRECT_WORD_MAX = 5;

	/// <summary>
	/// Number of letter buttons, laid out as two rows of four by InitializeSelectionArea.
	/// </summary>
	public const int SELECTION_WORD_MAX = 8;

	public const float SELECTION_BOX_WIDTH = 95f;

	public const float SELECTION_BOX_HEIGHT = 94f;

	public const float SELECTION_ROOT_POSY = -200f;

	public const float DEFAULT_BOX_WIDTH = 80f;

	public const float BGM_FADEOUT_TIME = 3f;

	public const float BGM_FADEOUT_VOLUME = 0.2f;

	public const float BGM_FADEIN_TIME = 1f;

	public const float BGM_CHANGE_PITCH_VALUE = 0.3f;

	public const float BGM_CHANGE_PITCH_TIME = 1.2f;

	public const float UI_EFFECT_ANIMATION_SPEED = 1.2f;

	public const float AFTER_SYNCANSWER_WAIT_TIME = 0.5f;

	public const float DECK_HIDE_LOCALPOS_Y = -550f;

	public const float DECK_INCORRECT_LOCALPOS_Y = -50f;

	public const float DEFAULT_START_SLOW_TIME = 1.2f;

	public const float DEFAULT_SLOW_RATE = 0.05f;

	public const float SCREEN_GRAYOUT_START_RATE = 0.98f;

	/// <summary>
	/// Applied through m_sceneEffectTimer = 10 in RequestMain and consumed by the SyncWait state.
	/// </summary>
	public const float SYNC_START_TIME_LIMIT = 10f;

	[SerializeField]
	private GameObject m_uiPanel;

	[SerializeField]
	private SysFontText m_questionText;

	[SerializeField]
	private GameObject m_window;

	[SerializeField]
	private GameObject m_effectCorrect;

	[SerializeField]
	private GameObject m_effectIncorrect;

	[SerializeField]
	private GameObject m_timeBar;

	[SerializeField]
	private SysFontText m_timeDigit;

	[SerializeField]
	private TargetArea m_targetArea;

	[SerializeField]
	private TargetArea m_correctAnswerArea;

	[SerializeField]
	private SelectionCharaArea m_selectionCharaArea;

	/// <summary>
	/// Five answer slots indexed by member turnNo; null until SetupQuizData runs in StartQuiz.
	/// </summary>
	private RaidTargetChara[] m_targetCharaList;

	/// <summary>
	/// Deck position saved by HideDeck so the Post state can tween it back to the same y.
	/// </summary>
	private Vector3 m_backupDeckPosition = Vector3.zero;

	/// <summary>
	/// Sound handles use -1 for "not started"; PlayCountDownSE relies on the countdown handle
	/// staying -1 until its loops begin, so they start only once.
	/// </summary>
	private int m_seHandleSlow = -1;

	private int m_seHandleLoopCountDown = -1;

	private int m_seHandleLoopSlowBass = -1;

	private RaidEnemy m_raidEnemy;

	private Enemy[] m_raidOtherEnemys;

	private CameraController m_cameraController;

	private RaidQuizEffectBlur m_customBlur;

	private RaidSound m_raidSound;

	private exSprite m_spriteTimeBar;

	private Animation m_animPanel;

	private QuizData m_quizData;

	private RESULT m_quizResult;

	/// <summary>
	/// A distractor letter chosen in InitializeSelectionArea and sent as the final answer if time
	/// runs out before the player ever picks.
	/// </summary>
	private string m_incorrectWord;

	/// <summary>
	/// Last letter this client sent; resent as the final answer once every answerable member has an
	/// entry.
	/// </summary>
	private string m_selectedChara;

	private string m_myCorrectWord;

	private float m_currentTime;

	/// <summary>
	/// Shared countdown reused by three states: the sync timeout, the delay before slow motion, and
	/// the wait after the final answers.
	/// </summary>
	private float m_sceneEffectTimer;

	private int m_myBlankIndex;

	private float m_slowStartTime = 1.2f;

	private float m_slowRate = 0.05f;

	private float m_timeLimit = 10f;

	private bool m_isChangeBgmPitch = true;

	/// <summary>
	/// Set by the first click; decides whether a timeout sends m_incorrectWord.
	/// </summary>
	private bool m_isAnswerLeastOnce;

	/// <summary>
	/// Set by OnCompleteShowDeck, or directly in Post when the deck stays hidden; WaitingShowWindow
	/// finishes on it.
	/// </summary>
	private bool m_isShowAnswerWindow;

	/// <summary>
	/// Keeps the gray-out and screen flash to a single run per quiz.
	/// </summary>
	private bool m_isRequestedScreenGrayout;

	private bool m_isEnableIdleMotion = true;

	private int m_quizIndex;

	private bool m_isValidPostEffect;

	/// <summary>
	/// True when the enemy has a loop motion for the quiz; such enemies skip the slow motion and
	/// the slow SE in DisplayWindow.
	/// </summary>
	private bool m_isLoopMotionOnQuizState;

	/// <summary>
	/// Func_Main handles these states in declaration order, from SyncWait through
	/// WaitingShowWindow.
	/// </summary>
	public enum ActionState
	{
		None,
		SyncWait,
		Init,
		DisplayWindow,
		StartQuiz,
		MemberAnswer,
		SyncFinalAnswer,
		PrepareResult,
		Adjust,
		Post,
		WaitingShowWindow
	}

	public enum Function
	{
		None,
		Main
	}

	public enum RESULT
	{
		None,
		Correct,
		Incorrect,
		NotAnswer,
		ERROR = -1
	}

	[SerializeField]
	public class AnswerSyncData
	{
		public RaidManager.RaidMemberCtrlData memberData;

		public RaidQuizChangeCharaData answerData;
	}

	/// <summary>
	/// The RaidSound object made in Awake is not parented to this object, so it is destroyed
	/// explicitly; the blur component lives on the battle camera and is removed too.
	/// </summary>
	private void OnDestroy()
	{
		DetachCustomBlur();
		if (m_raidSound != null)
		{
			Destroy(m_raidSound.gameObject);
			m_raidSound = null;
		}
	}

	/// <summary>
	/// Parents the quiz UI to the battle UI in front of it, hides all panels and effects, and sets
	/// the time bar to full length (width 16, x-scale 18.75).
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		GameObject battleUI = GameManager.I.battleUI;
		Transform obj = CachedTransform;
		obj.parent = battleUI.transform;
		obj.localPosition = new Vector3(0f, 0f, -30f);
		m_uiPanel.SetActive(false);
		m_window.SetActive(false);
		m_effectCorrect.SetActive(false);
		m_effectIncorrect.SetActive(false);
		m_spriteTimeBar = m_timeBar.GetComponent<exSprite>();
		m_spriteTimeBar.width = 16f;
		m_timeBar.transform.localScale = new Vector3(18.75f, 1f, 1f);
		m_currentTime = 0f;
		m_sceneEffectTimer = 0f;
		m_questionText.Text = string.Empty;
		m_animPanel = m_uiPanel.animation;
		m_cameraController = QuizManager.I.GetRaidCameraController();
		GameObject obj2 = new GameObject("RaidSound");
		m_raidSound = obj2.AddComponent<RaidSound>();
	}

	/// <summary>
	/// A null enemy keeps the previous m_raidEnemy, but HasSpAtlQuizLoopMotion is called on it
	/// unconditionally, so one must already be set. A slowRate of zero or less falls back to 0.05.
	/// </summary>
	public void RequestMain(Enemy enemy, Enemy[] otherEnemys, float slowStartTime, float slowRate, int timeLimit, int quizIndex, bool isChangeBgmPitch, bool isValidPostEffect, bool isEnableIdleMotion)
	{
		if (enemy != null)
		{
			m_raidEnemy = enemy.RaidEnemyCtrl;
		}
		if (otherEnemys != null)
		{
			m_raidOtherEnemys = otherEnemys;
		}
		m_slowStartTime = slowStartTime;
		m_slowRate = ((!(slowRate > 0f)) ? 0.05f : slowRate);
		m_timeLimit = timeLimit;
		m_quizIndex = quizIndex;
		m_isChangeBgmPitch = isChangeBgmPitch;
		m_isValidPostEffect = isValidPostEffect;
		// Gives SyncWait 10 seconds of real time to receive every member's start signal.
		m_sceneEffectTimer = 10f;
		m_isEnableIdleMotion = isEnableIdleMotion;
		m_isLoopMotionOnQuizState = m_raidEnemy.HasSpAtlQuizLoopMotion();
		QuizManager.I.SendStartQteData();
		RequestFunction(1);
	}

	private void Update()
	{
		Function function = (Function)GameFunction;
		if (function == Function.Main)
		{
			Func_Main();
		}
	}

	/// <summary>
	/// Advances at most one state per frame; several states wait on animations or network lists
	/// before moving on.
	/// </summary>
	private void Func_Main()
	{
		RaidManager instance = EL_Singleton<RaidManager>.GetInstance();
		QuizManager instance2 = QuizManager.GetInstance();
		if (instance2 != null)
		{
			instance2.CheckLogoutStatusForCoopQuiz();
		}
		switch ((ActionState)GameState)
		{
		// Counts in unscaled time, so the timeout holds regardless of time scale. The state moves
		// on when every member has finished or the 10 s run out, and the sync list is reset in
		// both cases.
		case ActionState.SyncWait:
			m_sceneEffectTimer -= Time.unscaledDeltaTime;
			if (!(m_sceneEffectTimer <= 0f))
			{
				if (CheckSyncStartQuiz())
				{
					RaidManager.I.ResetStartQteSyncList();
					ForwardState();
				}
			}
			else
			{
				RaidManager.I.ResetStartQteSyncList();
				ForwardState();
			}
			break;
		// Runs a single frame: snapshots the answer list, hides the deck, shows the start label
		// and starts the special attack on every enemy, then arms the slow-motion delay.
		case ActionState.Init:
			instance.UpdateQuizChangeCharaAnswerSyncList();
			HideDeck();
			InvokeUIEffectSpQuizStartLabel();
			m_raidEnemy.RequestActionSpAtkStart(true);
			RequestActionOtherEnemysSpAtkStart();
			m_sceneEffectTimer = m_slowStartTime;
			ForwardState();
			break;
		// Loop-motion enemies wait for the start animation to end and switch to the loop
		// animation, with no slowdown. Other enemies wait m_slowStartTime of scaled time and then
		// slow down; for example a rate of 0.05 runs their animations at 1/20 speed while the BGM
		// drops to 0.2 volume over 3 s.
		case ActionState.DisplayWindow:
			m_sceneEffectTimer -= Time.deltaTime;
			if (m_isLoopMotionOnQuizState)
			{
				if (m_raidEnemy.IsPlayingSpAtkStartAnimation())
				{
					break;
				}
				m_raidEnemy.RequestActionSpAtkLoopAnim(true);
			}
			else if (m_sceneEffectTimer > 0f)
			{
				break;
			}
			if (!m_isLoopMotionOnQuizState)
			{
				m_seHandleSlow = m_raidSound.PlaySE(SoundManager.SE.RaidQuizSlow);
				m_raidSound.ChangeBgmVolume(0.2f, 3f);
				if (m_isChangeBgmPitch)
				{
					m_raidSound.ChangeBgmPitch(0.3f, 1.2f);
				}
				SetupDeltaRate(m_slowRate);
			}
			AttachCustomBlur();
			m_uiPanel.SetActive(true);
			m_window.SetActive(true);
			m_targetArea.gameObject.SetActive(true);
			m_selectionCharaArea.gameObject.SetActive(true);
			m_animPanel.Play("In");
			m_currentTime = m_timeLimit;
			ForwardState();
			break;
		// Quiz data and slots are built only after the panel's "In" animation ends, so the timer
		// does not run while the panel slides in.
		case ActionState.StartQuiz:
			if (!m_animPanel.IsPlaying("In"))
			{
				TimeScaleController.I.UpdateSetting(false);
				SetupQuizData();
				PlayQuestionTextAnimation();
				ForwardState();
			}
			break;
		// If time expires before any click, the distractor is sent as final, so this player's slot
		// is judged wrong. As soon as every answerable member has any answer entry, this client's
		// own pick is resent as final and the state moves on.
		case ActionState.MemberAnswer:
		{
			PlayCountDownSE();
			ValidateScreenGrayOut();
			bool num = UpdateQuizTime();
			if (num && !m_isAnswerLeastOnce)
			{
				SendAnswerPacket(m_incorrectWord, true);
			}
			UpdateMemberAnswer();
			if (CheckFilling())
			{
				SendAnswerPacket(m_selectedChara, true);
				ForwardState();
			}
			break;
		}
		// Waits until no answerable member has an entry with finishFlag 0, then restores sound and
		// time, fills the slots a last time, and judges all five.
		case ActionState.SyncFinalAnswer:
			PlayCountDownSE();
			ValidateScreenGrayOut();
			if (CheckReceiveMemberFinalAnswer())
			{
				TimeScaleController.I.UpdateSetting(true);
				m_raidSound.StopSE(m_seHandleLoopCountDown);
				m_raidSound.StopSE(m_seHandleLoopSlowBass);
				m_raidSound.ResumeBgmVolume();
				m_raidSound.ChangeBgmPitch(1f, 0f);
				UpdateMemberAnswer();
				bool num2 = CheckCorrectStatus();
				if (num2)
				{
					InvokeUIEffectCorrect();
					SetQuizResult(RESULT.Correct);
				}
				else
				{
					InvokeUIEffectIncorrect();
					SetQuizResult(RESULT.Incorrect);
				}
				m_animPanel.Play("Out");
				m_sceneEffectTimer = 0.5f;
				ForwardState();
			}
			break;
		// Holds for 0.5 s before restoring normal animation speed and removing the blur.
		case ActionState.PrepareResult:
			m_sceneEffectTimer -= Time.deltaTime;
			if (!(m_sceneEffectTimer > 0f))
			{
				SetupDeltaRate(1f);
				DetachCustomBlur();
				ForwardState();
			}
			break;
		// Waits for the enemy's start animation, then plays the correct or incorrect reaction. On
		// a wrong answer the deck rises only to y -50 and the row with the full correct word is
		// shown.
		case ActionState.Adjust:
		{
			if (m_raidEnemy.IsPlayingSpAtkStartAnimation())
			{
				break;
			}
			bool num3 = CheckCorrectStatus();
			if (num3)
			{
				m_raidEnemy.RequestActionSpAtkCorrect(true);
				RequestActionOtherEnemysSpAtkCorrect();
				if (m_raidEnemy.isHideAnswerWindowResultMotion)
				{
					m_window.SetActive(false);
					m_targetArea.gameObject.SetActive(false);
					m_selectionCharaArea.gameObject.SetActive(false);
					m_correctAnswerArea.gameObject.SetActive(false);
				}
			}
			else
			{
				m_raidEnemy.RequestActionSpAtkIncorrect(true);
				RequestActionOtherEnemysSpAtkIncorrect();
				if (!m_raidEnemy.isHideDeckAfterQte)
				{
					ShowDeck(-50f, 0.1f, "dummy");
				}
				m_selectionCharaArea.gameObject.SetActive(false);
				m_correctAnswerArea.gameObject.SetActive(true);
				RaidTargetChara[] targetCharaList = m_targetCharaList;
				foreach (RaidTargetChara raidTargetChara in targetCharaList)
				{
					raidTargetChara.SetupIncorrectEffect();
				}
			}
			ForwardState();
			break;
		}
		// Waits for the panel's "Out" animation, the answer effect and the enemy's post-attack
		// motion. Idle is forced after a wrong answer, or after a correct one only when idle
		// motion is enabled.
		case ActionState.Post:
		{
			if (m_animPanel.IsPlaying("Out") || IsPlayingAnswerEffect() || m_raidEnemy.IsPlayingPostSpAtkEnemyMotion())
			{
				break;
			}
			bool num4 = CheckCorrectStatus();
			if (!num4 || m_isEnableIdleMotion)
			{
				m_raidEnemy.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
				RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType.Idle);
			}
			if (!m_raidEnemy.isHideDeckAfterQte)
			{
				ShowDeck(m_backupDeckPosition.y, 0.2f, "OnCompleteShowDeck");
			}
			else
			{
				m_isShowAnswerWindow = true;
			}
			m_window.SetActive(false);
			m_targetArea.gameObject.SetActive(false);
			m_selectionCharaArea.gameObject.SetActive(false);
			instance.ClearQuizChangeCharaAnswerSyncList();
			instance.ResetStartQteSyncList();
			ForwardState();
			break;
		}
		// Clears the enemy's one-shot hide flags before ending, so they do not carry into the next
		// quiz.
		case ActionState.WaitingShowWindow:
			if (m_isShowAnswerWindow)
			{
				m_raidEnemy.isHideAnswerWindowResultMotion = false;
				m_raidEnemy.isHideDeckAfterQte = false;
				FinishFunction();
			}
			break;
		}
	}

	/// <summary>
	/// Returns true with no raid manager or with an empty list; otherwise every member must have
	/// isFinish set.
	/// </summary>
	private bool CheckSyncStartQuiz()
	{
		RaidManager instance = EL_Singleton<RaidManager>.GetInstance();
		if (instance == null)
		{
			return true;
		}
		instance.UpdateStartQteSyncList();
		List<RaidMemberStartQteData> startQteSyncList = instance.StartQteSyncList;
		foreach (RaidMemberStartQteData item in startQteSyncList)
		{
			if (!item.isFinish)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Starts the looping countdown and bass sounds only after the slow SE has stopped, and only
	/// once, because the countdown handle stops being -1.
	/// </summary>
	private void PlayCountDownSE()
	{
		if (!m_raidSound.IsPlayingSE(m_seHandleSlow) && m_seHandleLoopCountDown == -1)
		{
			m_seHandleLoopCountDown = m_raidSound.PlaySE(SoundManager.SE.RaidQuizCountDown, true);
			m_seHandleLoopSlowBass = m_raidSound.PlaySE(SoundManager.SE.RaidQuizSlowBass, true, 0.5f);
		}
	}

	/// <summary>
	/// Adds the blur only when post effects are enabled and both the battle camera and the
	/// "Raid/MotionBlur" shader are found; otherwise m_customBlur stays unset and the gray-out step
	/// skips.
	/// </summary>
	private void AttachCustomBlur()
	{
		if (m_isValidPostEffect)
		{
			Camera battleCamera = GameManager.I.BattleCamera;
			if (battleCamera != null)
			{
				Shader shader = Shader.Find("Raid/MotionBlur");
				if (shader != null)
				{
					RaidQuizEffectBlur raidQuizEffectBlur = battleCamera.gameObject.AddComponent<RaidQuizEffectBlur>();
					if (raidQuizEffectBlur != null)
					{
						raidQuizEffectBlur.shader = shader;
					}
					m_customBlur = raidQuizEffectBlur;
				}
			}
		}
	}

	private void DetachCustomBlur()
	{
		if (m_customBlur != null)
		{
			Destroy(m_customBlur);
		}
	}

	/// <summary>
	/// Fires once the start animation is at least 98% done or no longer playing, and only if a blur
	/// was attached.
	/// </summary>
	private void ValidateScreenGrayOut(float grayOutRate = 1f)
	{
		if (m_isRequestedScreenGrayout)
		{
			return;
		}
		if (!m_isValidPostEffect)
		{
			return;
		}
		if (m_raidEnemy.NormalizedNowAnimationLength >= 0.98f || !m_raidEnemy.IsPlayingSpAtkStartAnimation())
		{
			if (m_customBlur != null)
			{
				m_customBlur.grayOutRate = grayOutRate;
				InvokeScreenFlash();
				m_isRequestedScreenGrayout = true;
			}
		}
	}

	private void InvokeScreenFlash()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/InternalFadePlane"));
		Transform transform = gameObject.transform;
		transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
		transform.localPosition = new Vector3(0f, 0f, 560f);
		transform.localRotation = Quaternion.identity;
		RaidInternalFader component = gameObject.GetComponent<RaidInternalFader>();
		component.RequestStartEffect(Color.white, 0.2f, 0.1f, 0.2f);
	}

	/// <summary>
	/// Uses unscaled time so slow motion does not stretch the limit. It clamps at zero and returns
	/// true on every frame after expiry. Example: limit 10, 6 s elapsed gives "4.00" and a bar
	/// scale of 0.4 × 18.75 = 7.5, which is 120 of 300 pixels.
	/// </summary>
	private bool UpdateQuizTime()
	{
		bool result = false;
		m_currentTime -= Time.unscaledDeltaTime;
		if (m_currentTime <= 0f)
		{
			m_currentTime = 0f;
			result = true;
		}
		m_timeDigit.Text = m_currentTime.ToString("f2");
		m_spriteTimeBar.width = 16f;
		m_spriteTimeBar.transform.localScale = CalculateCurrentTimeBarScale(m_timeLimit, m_currentTime);
		return result;
	}

	/// <summary>
	/// Linear by default. In power mode the bar moves in steps: limit 10 and interval 1.5 give 6
	/// segments of 3.125; at 4 s left the first i with i × 1.5 &gt; 4 is 3, so x = 9.375.
	/// </summary>
	private Vector3 CalculateCurrentTimeBarScale(float timeLimit, float currentTime, bool isPowerMode = false, float intervalTime = 1.5f)
	{
		Vector3 result = new Vector3(currentTime / timeLimit * 18.75f, 1f, 1f);
		if (isPowerMode && intervalTime != 0f && timeLimit != 0f)
		{
			float num = (int)(timeLimit / intervalTime);
			float num2 = 18.75f / num;
			int num3 = 0;
			for (int i = 0; i <= num; i++)
			{
				if ((float)i * intervalTime > currentTime)
				{
					num3 = i;
					break;
				}
			}
			result.x = num2 * (float)num3;
		}
		return result;
	}

	/// <summary>
	/// Ignores rates of zero or less and caps at 1, so 1 restores normal speed. The rate reaches
	/// the enemies, camera, map effects and party member animations, but not Time.timeScale.
	/// </summary>
	private void SetupDeltaRate(float rate)
	{
		if (rate <= 0f)
		{
			return;
		}
		rate = Mathf.Min(rate, 1f);
		if (m_raidEnemy != null)
		{
			m_raidEnemy.SetupDeltaTimeRate(rate);
			SetupOtherEnemysDeltaTimeRate(rate);
		}
		if (m_cameraController != null)
		{
			m_cameraController.SetAnimationSpeed(rate);
		}
		BattleField instance = EL_Singleton<BattleField>.GetInstance();
		if (instance != null)
		{
			instance.CurrentRaidMap.SetEffectDeltaRate(rate);
		}
		QuizManager instance2 = QuizManager.GetInstance();
		if (instance2 != null)
		{
			instance2.SetRaidMemberAnimationRate(rate);
		}
	}

	private void InvokeUIEffectSpQuizStartLabel()
	{
		RaidEnemy raidEnemy = m_raidEnemy;
		if (!(raidEnemy == null))
		{
			raidEnemy.InvokeCounterChanceUIEffect();
			m_raidSound.PlaySE(SoundManager.SE.RaidQuizFlash);
		}
	}

	private void InvokeUIEffectCorrect()
	{
		SetUIEffectAnimationSpeed(m_effectCorrect.animation, 1.2f);
		m_effectCorrect.SetActive(true);
		m_effectCorrect.animation.Play();
		SoundManager.I.PlaySE(SoundManager.SE.OK_1);
	}

	private void InvokeUIEffectIncorrect()
	{
		SetUIEffectAnimationSpeed(m_effectIncorrect.animation, 1.2f);
		m_effectIncorrect.SetActive(true);
		m_effectIncorrect.animation.Play();
		SoundManager.I.PlaySE(SoundManager.SE.NG);
	}

	/// <summary>
	/// Sets every clip in the Animation, so the correct and incorrect effects play 1.2 times
	/// faster.
	/// </summary>
	private void SetUIEffectAnimationSpeed(Animation anim, float speed)
	{
		if (anim != null)
		{
			foreach (AnimationState item in anim)
			{
				item.speed = speed;
			}
		}
	}

	/// <summary>
	/// The correct effect is checked first; only one of the two is activated per quiz.
	/// </summary>
	private bool IsPlayingAnswerEffect()
	{
		if (m_effectCorrect.activeSelf)
		{
			return m_effectCorrect.animation.isPlaying;
		}
		if (m_effectIncorrect.activeSelf)
		{
			return m_effectIncorrect.animation.isPlaying;
		}
		return false;
	}

	/// <summary>
	/// The quiz counts as correct only if all five slots hold their right letter; one wrong slot
	/// fails the whole party.
	/// </summary>
	private bool CheckCorrectStatus()
	{
		bool result = true;
		int num = m_targetCharaList.Length;
		for (int i = 0; i < num; i++)
		{
			RaidTargetChara raidTargetChara = m_targetCharaList[i];
			if (!raidTargetChara.IsCorrectAnswer)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Also writes the correct letter into the slot of each member who cannot answer. Entries with
	/// null answerData do not block; only an answerable member with an unfinished pick does.
	/// </summary>
	private bool CheckReceiveMemberFinalAnswer()
	{
		string text = m_quizData.answer[0];
		List<AnswerSyncData> quizChangeCharaAnswerList = RaidManager.I.QuizChangeCharaAnswerList;
		foreach (AnswerSyncData item in quizChangeCharaAnswerList)
		{
			if (item == null)
			{
				continue;
			}
			RaidManager.RaidMemberCtrlData memberData = item.memberData;
			if (memberData == null)
			{
				continue;
			}
			if (!memberData.possibleAnswer)
			{
				int turnNo = memberData.turnNo;
				RaidTargetChara raidTargetChara = m_targetCharaList[turnNo];
				raidTargetChara.RequestSetupChara(text[turnNo]);
				continue;
			}
			RaidQuizChangeCharaData answerData = item.answerData;
			if (answerData != null && answerData.finishFlag == 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True once every answerable member has any answer entry, final or not; null entries and
	/// members who cannot answer are skipped.
	/// </summary>
	private bool CheckFilling()
	{
		bool result = true;
		List<AnswerSyncData> quizChangeCharaAnswerList = RaidManager.I.QuizChangeCharaAnswerList;
		foreach (AnswerSyncData item in quizChangeCharaAnswerList)
		{
			if (item == null)
			{
				continue;
			}
			RaidManager.RaidMemberCtrlData memberData = item.memberData;
			if (memberData != null && memberData.possibleAnswer)
			{
				RaidQuizChangeCharaData answerData = item.answerData;
				if (answerData == null)
				{
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Shows the first character of each member's latest pick in that member's slot, and the
	/// correct letter for members who cannot answer.
	/// </summary>
	private void UpdateMemberAnswer()
	{
		string text = m_quizData.answer[0];
		List<AnswerSyncData> quizChangeCharaAnswerList = RaidManager.I.QuizChangeCharaAnswerList;
		foreach (AnswerSyncData item in quizChangeCharaAnswerList)
		{
			if (item == null)
			{
				continue;
			}
			RaidManager.RaidMemberCtrlData memberData = item.memberData;
			if (memberData != null)
			{
				int turnNo = memberData.turnNo;
				RaidTargetChara raidTargetChara = m_targetCharaList[turnNo];
				if (!memberData.possibleAnswer)
				{
					raidTargetChara.RequestSetupChara(text[turnNo]);
					continue;
				}
				RaidQuizChangeCharaData answerData = item.answerData;
				if (answerData != null)
				{
					string selectChara = answerData.selectChara;
					if (!string.IsNullOrEmpty(selectChara))
					{
						raidTargetChara.RequestSetupChara(answerData.selectChara.ToCharArray()[0]);
					}
				}
			}
		}
	}

	/// <summary>
	/// answer[0] is the correct word indexed by turn number, and answer[1] holds the distractor
	/// letters. "@@" in the question becomes a line break; the text is replaced in place on the
	/// shared QuizData.
	/// </summary>
	private void SetupQuizData()
	{
		ArrayList coopQuizDataList = GameManager.I.GetCoopQuizDataList();
		QuizData quizData = (QuizData)coopQuizDataList[m_quizIndex];
		m_quizData = quizData;
		quizData.text = quizData.text.Replace("@@", "\n");
		char[] array = quizData.answer[0].ToCharArray();
		char[] incorrectWords = quizData.answer[1].ToCharArray();
		int myBlankIndex = GetMyBlankIndex();
		m_myBlankIndex = myBlankIndex;
		m_myCorrectWord = array[myBlankIndex].ToString();
		InitializeTargetArea(array, myBlankIndex);
		InitializeSelectionArea(array[myBlankIndex], incorrectWords);
	}

	/// <summary>
	/// Also stores the answer locally under this client's own ID, so CheckFilling sees it without
	/// waiting for the server. Without a websocket, only m_selectedChara changes.
	/// </summary>
	private void SendAnswerPacket(string targetCh, bool isFinalAnswer)
	{
		RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
		if (webSocket != null)
		{
			webSocket.SendAnswerQuizChangeChara(targetCh, m_myBlankIndex, isFinalAnswer);
			EL_Singleton<RaidManager>.I.SetQuizChangeCharaAnswerData(webSocket.GetMyID(), new RaidQuizChangeCharaData { selectChara = targetCh, blankIndex = m_myBlankIndex, finishFlag = isFinalAnswer ? 1 : 0 });
		}
		m_selectedChara = targetCh;
	}

	/// <summary>
	/// With exactly eight distractors, one random slot becomes the correct letter and another index
	/// is drawn until it differs, giving m_incorrectWord.
	/// </summary>
	private void InitializeSelectionArea(char myCorrectWord, char[] incorrectWords)
	{
		List<char> list = new List<char>();
		list.AddRange(incorrectWords);
		int count = list.Count;
		if (count == 8)
		{
			int index = UnityEngine.Random.Range(0, count);
			list[index] = myCorrectWord;
			while (true)
			{
				int index2 = UnityEngine.Random.Range(0, count);
				if (index != index2)
				{
					m_incorrectWord = list[index2].ToString();
					break;
				}
			}
		}
		UnityEngine.Object original = Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidSelectionChara");
		// 142.5 is 1.5 box widths, centering four 95-wide columns at x = -142.5, -47.5, 47.5 and
		// 142.5; items 4–7 move back four columns and down 94 to y = -294.
		float num = 142.5f;
		int num2 = 4;
		for (int i = 0; i < 8; i++)
		{
			float x = 95f * (float)i - num;
			float y = -200f;
			if (i >= num2)
			{
				x -= (float)num2 * 95f;
				y -= 94f;
			}
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
			Transform transform = gameObject.transform;
			transform.parent = m_selectionCharaArea.transform;
			transform.localPosition = new Vector3(x, y, -10f);
			char c = list[i];
			// Flags the button carrying this player's correct letter.
			bool invalidAnserOrFillText = c == myCorrectWord;
			RaidSelectionChara component = gameObject.GetComponent<RaidSelectionChara>();
			component.Init(c, invalidAnserOrFillText, 0, 0, OnClickSelectionChara);
		}
	}

	/// <summary>
	/// Clicks are ignored once time has run out or every answerable slot is filled, so the first
	/// pick per member usually stands.
	/// </summary>
	private void OnClickSelectionChara(RaidSelectionChara selectionChara)
	{
		if (!(m_currentTime <= 0f) && !CheckFilling())
		{
			string text = selectionChara.GetText();
			SendAnswerPacket(text, false);
			m_isAnswerLeastOnce = true;
		}
	}

	/// <summary>
	/// Builds two rows of five. The first row holds this player's slot as an empty tappable blank,
	/// and other slots are pre-filled when their member is missing or cannot answer. The second
	/// row, under m_correctAnswerArea, shows the full correct word and is revealed on a wrong
	/// answer.
	/// </summary>
	private void InitializeTargetArea(char[] correctWords, int myBlankIndex)
	{
		m_targetCharaList = new RaidTargetChara[5];
		UnityEngine.Object original = Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidTargetChara");
		for (int i = 0; i < 5; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
			m_targetCharaList[i] = gameObject.GetComponent<RaidTargetChara>();
			m_targetCharaList[i].transform.parent = m_targetArea.transform;
		}
		RaidManager instance = EL_Singleton<RaidManager>.GetInstance();
		float num = 72f;
		// Centers the row: a five-letter word gives 72 × 2 = 144, so slots sit at x = -144, -72,
		// 0, 72, 144.
		float num2 = num * ((float)correctWords.Length * 0.5f - 0.5f);
		for (int j = 0; j < 5; j++)
		{
			RaidTargetChara raidTargetChara = m_targetCharaList[j];
			raidTargetChara.gameObject.SetActive(true);
			raidTargetChara.transform.localPosition = new Vector3((float)j * num - num2, 0f, -1f);
			string text = correctWords[j].ToString();
			if (j == myBlankIndex)
			{
				raidTargetChara.Initialize(string.Empty, text, true, j, OnClickMyTargetChara, true);
			}
			else
			{
				string correctChara = string.Empty;
				RaidManager.RaidMemberCtrlData raidMemberCtrlData = instance.SearchMemberDataByTurnNo(j);
				if (raidMemberCtrlData == null || !raidMemberCtrlData.possibleAnswer)
				{
					correctChara = text;
				}
				raidTargetChara.Initialize(correctChara, text, true, j, null);
			}
		}
		List<RaidTargetChara> list = new List<RaidTargetChara>();
		for (int k = 0; k < 5; k++)
		{
			GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(original);
			gameObject2.transform.parent = m_correctAnswerArea.transform;
			list.Add(gameObject2.GetComponent<RaidTargetChara>());
		}
		float num3 = 72f;
		float num4 = num3 * ((float)correctWords.Length * 0.5f - 0.5f);
		for (int l = 0; l < 5; l++)
		{
			RaidTargetChara raidTargetChara2 = list[l];
			raidTargetChara2.gameObject.SetActive(true);
			raidTargetChara2.transform.localPosition = new Vector3((float)l * num3 - num4, 0f, -1f);
			string text2 = correctWords[l].ToString();
			raidTargetChara2.Initialize(text2, text2, true, l, null);
			raidTargetChara2.ActivateWordObjectOnly();
		}
	}

	private void OnClickMyTargetChara(RaidTargetChara tgChara)
	{
	}

	private void OnClickOtherTargetChara(RaidTargetChara tgChara)
	{
	}

	/// <summary>
	/// A player's blank is the position equal to their turn number, so each member owns a different
	/// letter.
	/// </summary>
	private int GetMyBlankIndex()
	{
		int result = 0;
		RaidManager instance = EL_Singleton<RaidManager>.GetInstance();
		RaidManager.RaidMemberCtrlData myData = instance.GetMyData();
		result = myData.turnNo;
		return result;
	}

	/// <summary>
	/// Saves the deck position and hides the escape card before sliding the deck down to y -550
	/// over 0.2 s; on completion iTween calls OnCompleteHideDeck by name on this object.
	/// </summary>
	private void HideDeck()
	{
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		m_backupDeckPosition = instance.transform.localPosition;
		Card escapeCard = instance.GetEscapeCard();
		if (escapeCard != null)
		{
			escapeCard.transform.localScale = Vector3.zero;
		}
		iTween.MoveTo(instance.gameObject, iTween.Hash("y", -550f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteHideDeck", "oncompletetarget", base.gameObject));
	}

	private void OnCompleteHideDeck()
	{
		QuizManager instance = QuizManager.GetInstance();
		if (instance != null)
		{
			instance.HideAnswerWindow();
		}
	}

	/// <summary>
	/// The completion callback is passed by method name to iTween, which invokes it on this object.
	/// </summary>
	private void ShowDeck(float moveLocalPosY, float finishTime, string callBackMoveComplete = "dummy")
	{
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		iTween.MoveTo(instance.gameObject, iTween.Hash("y", moveLocalPosY, "islocal", true, "time", finishTime, "oncomplete", callBackMoveComplete, "oncompletetarget", base.gameObject, "easetype", iTween.EaseType.linear));
	}

	private void OnCompleteShowDeck()
	{
		QuizManager instance = QuizManager.GetInstance();
		if (instance != null)
		{
			instance.ShowAnswerWindow();
		}
		m_isShowAnswerWindow = true;
	}

	/// <summary>
	/// Reveals the question at 0.05 s per character, so a 40-character question takes 2 s.
	/// </summary>
	private void PlayQuestionTextAnimation()
	{
		string text = m_quizData.text;
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0, "to", text.Length, "time", (float)text.Length * 0.05f, "easetype", iTween.EaseType.linear, "onupdate", "OnUpdateText"));
	}

	/// <summary>
	/// Truncates the interpolated value, so each frame shows the first floor(val) characters.
	/// </summary>
	private void OnUpdateText(float val)
	{
		m_questionText.Text = m_quizData.text.Substring(0, (int)val);
	}

	/// <summary>
	/// These helpers mirror the main enemy's calls with false, for the other enemies, skipping any
	/// that TryGetRaidEnemyController rejects.
	/// </summary>
	private void RequestActionOtherEnemysSpAtkStart()
	{
		if (!IsValidRaidOtherEnemysArray())
		{
			return;
		}
		for (int i = 0; i < m_raidOtherEnemys.Length; i++)
		{
			RaidEnemy raidCtl = null;
			if (TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidCtl))
			{
				raidCtl.RequestActionSpAtkStart(false);
			}
		}
	}

	private void RequestActionOtherEnemysSpAtkCorrect()
	{
		if (!IsValidRaidOtherEnemysArray())
		{
			return;
		}
		for (int i = 0; i < m_raidOtherEnemys.Length; i++)
		{
			RaidEnemy raidCtl = null;
			if (TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidCtl))
			{
				raidCtl.RequestActionSpAtkCorrect(false);
			}
		}
	}

	private void RequestActionOtherEnemysSpAtkIncorrect()
	{
		if (!IsValidRaidOtherEnemysArray())
		{
			return;
		}
		for (int i = 0; i < m_raidOtherEnemys.Length; i++)
		{
			RaidEnemy raidCtl = null;
			if (TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidCtl))
			{
				raidCtl.RequestActionSpAtkIncorrect(false);
			}
		}
	}

	private void RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType animType)
	{
		if (!IsValidRaidOtherEnemysArray())
		{
			return;
		}
		for (int i = 0; i < m_raidOtherEnemys.Length; i++)
		{
			RaidEnemy raidCtl = null;
			if (TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidCtl))
			{
				raidCtl.PlayAnimation(animType);
			}
		}
	}

	private void SetupOtherEnemysDeltaTimeRate(float rate)
	{
		if (!IsValidRaidOtherEnemysArray())
		{
			return;
		}
		for (int i = 0; i < m_raidOtherEnemys.Length; i++)
		{
			RaidEnemy raidCtl = null;
			if (TryGetRaidEnemyController(m_raidOtherEnemys[i], out raidCtl))
			{
				raidCtl.SetupDeltaTimeRate(rate);
			}
		}
	}

	private bool IsValidRaidOtherEnemysArray()
	{
		if (m_raidOtherEnemys == null || m_raidOtherEnemys.Length <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rejects null enemies, enemies without a raid controller, and enemies already dead, whether
	/// their death sequence ran or they have no death action.
	/// </summary>
	private bool TryGetRaidEnemyController(Enemy enemy, out RaidEnemy raidCtl)
	{
		raidCtl = null;
		if (enemy == null)
		{
			return false;
		}
		raidCtl = enemy.RaidEnemyCtrl;
		if (raidCtl == null)
		{
			return false;
		}
		if (enemy.DidRaidDeadProduct || (!raidCtl.HasDeadAction && enemy.IsRaidEnemyDead()))
		{
			return false;
		}
		return true;
	}

	private void SetQuizResult(RESULT result)
	{
		m_quizResult = result;
	}

	/// <summary>
	/// Returns None until SyncFinalAnswer sets Correct or Incorrect.
	/// </summary>
	public RESULT GetQuizResult()
	{
		return m_quizResult;
	}
}
