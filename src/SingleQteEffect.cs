/*
 * Runs one QTE effect prefab. Setup, or SetupWithDamageEffectOnly for the damage-only variant,
 * prepares the animator, sounds, cameras and BGM volume settings. StartEffectRoutine then waits
 * for the animator to leave its first state, creates the matching UI and sets the playback speed
 * for the loop type. OnAnswer passes the result to the animator's Counter parameter or, in
 * damage-only mode, shows the effect and waits for the damage point before applying the quiz
 * result. Callers poll isStarted and isFinished to sequence the QTE, while animation events reach
 * EventAppSySData and EventSpAction; m_isApply is shared between these paths to guard
 * ApplySingleQteResult.
 */
using System.Collections;


using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// シングルQTEのエフェクト制御クラス
/// </summary>
public class SingleQteEffect : AEVListenerBase
{

	/// <summary>
	/// QTEのタイプ
	/// </summary>
	public enum LoopType {
		/// <summary>
		/// Only METEOR, BEAM and ChangeSpeed have cases in StartEffectRoutine; NotChangeSpeed
		/// leaves the animator speed as it is.
		/// </summary>
		METEOR,           // 止める
		BEAM,             // 流す
		NotChangeSpeed,   // アニメーション速度は変更しない
		ChangeSpeed,      // アニメーション速度変更
	}

  public enum UICreateTiming
  {
    /// <summary>
    /// The UI is created once the animator has left its initial state, with normal time scaling.
    /// </summary>
    StartActionAfter,
    /// <summary>
    /// The UI is created at once with unscaled time, then destroyed when the animator leaves its
    /// initial state.
    /// </summary>
    StartAction,
  }

	/// <summary>
	/// Added to the quiz time in the METEOR speed formula, stretching the clip over the limit plus
	/// this many seconds.
	/// </summary>
	private const float ANIMATION_SPEED_TIME_OFFSET = 7f;		// アニメーションの速度をQTEの時間にあわせるための補正値

	public static readonly string ASSETKEY_CORRECT_EFFECT = "a";
	public static readonly string ASSETKEY_COMBO_EFFECT = "b";
  public static readonly string ASSETKEY_CUTIN_EFFECT = "c";

	/// <summary>
	/// Set to 1 for a correct answer and 2 for an incorrect one in OnAnswer.
	/// </summary>
	private const string ANSWER_STATE_FLAG_NAME = "Counter";	// 回答時にDoneかFailedにする

	private Animator m_animator;					// アニメーター
	/// <summary>
	/// Hash of the animator state current at setup; StartEffectRoutine waits until the state
	/// differs from it.
	/// </summary>
	private int m_nameHash;						// 名前ハッシュ値
	private string m_uiName;					// エフェクトに合わせたUIオブジェクト名
	private GameObject m_uiObject;				// UIオブジェクトの生成先
	private UICreateTiming m_uiCreateTiming;	// UIオブジェクトの生成タイミング
	private GameObject m_qteEffect;				// qte完了後再生用のエフェクトオブジェクト
	private float m_quizTime = 20.0f;			// このQTEの制限時間
	private bool m_isStarted;					// はじまっているか
	private bool m_isReceiveAnswer;				// 結果が返ってきたか
	private bool m_isApply;						// 結果を適用したか
	private bool m_isStopBGM = true;			// BGM止めるか
	private LoopType m_loopType;				// ループタイプ
	private Transform m_correctEffect;			// 正解時の再生エフェクト
	private Transform m_incorrectEffect;		// 失敗時の再生エフェクト
	private float m_loopSpeed;					// アニメーションのスピード
	private bool m_isChangeBGMVolume;			// 効果音による大きさ調整をしているか
	private float m_changeBgmVolumeRate = 1.0f;	// 変更するBGMの大きさ
	private float m_changeBgmVolumeTime;		// 変更にかける時間
	private float m_changeBgmVolumeDeley;		// 変更を行う前にディレイさせる時間
	private float m_returnBgmVolumeTime = 0.1f;	// 戻す速さ
	private float m_returnBgmVolumeDeley;		// 戻すのをディレイさせる時間
	private bool m_isShowDamageEffect;			// エフェクトに含まれるダメージ表現のみかどうか
	private float m_damageNormalizedTime;		// エフェクト上のダメージ表現を行う位置
	private bool m_isShowCutInEffect;           // キャラクター本体のカットイン表現を行うか
	private bool m_isPlayingCutInEffect;        // カットイン表現を行っているかどうか
	/// <summary>
	/// True for the Setup path, where the end is the Idle state; the damage-only path clears it and
	/// also accepts a single finished clip.
	/// </summary>
	private bool m_checkAnimationEndWithState = true;
	private ABPController m_abpController;


	public Animator GetAnimator() { return m_animator; }
	public bool IsReceiveAnswerl { get { return m_isReceiveAnswer; } }
	public bool IsApplyResult { get { return m_isApply; } }
	public bool IsChangeBGMVolume { get { return m_isChangeBGMVolume; } }
	public float ChangeBgmVolumeRate { get { return m_changeBgmVolumeRate; } }
	public float ChangeBgmVolumeTime { get { return m_changeBgmVolumeTime; } }
	public float ChangeBgmVolumeDeley { get { return m_changeBgmVolumeDeley; } }
	public float ReturnBgmVolumeTime { get { return m_returnBgmVolumeTime; } }
	public float ReturnBgmVolumeDeley { get { return m_returnBgmVolumeDeley; } }
	public bool IsShowCutInEffect {
		get { return m_isShowCutInEffect; }
		set { m_isShowCutInEffect = value; }
	}
	public bool IsPlayingCutInEffect {
		get { return m_isPlayingCutInEffect; }
		set { m_isPlayingCutInEffect = value; }
	}
	public ABPController GetABPController() { return m_abpController; }
	/// <summary>
	/// With an ABPController (the Setup path) the BGM_STOP flag decides, defaulting to true;
	/// otherwise the field, which the damage-only setup sets to false.
	/// </summary>
	public bool IsStopBGM {
		get {
			if(m_abpController == null) {
				return m_isStopBGM;
			}
			return m_abpController.GetBool<ABPUtils.SINGLE_QTE> (m_abpController.gameObject, ABPUtils.SINGLE_QTE.BGM_STOP, true);
		}
	}

	/// <summary>
	/// 破棄処理
	/// </summary>
	protected override void OnDestroy() {
		// バトルカメラを元に戻す
		if (GameManager.GetInstance() != null && GameManager.GetInstance().BattleCamera != null) {
			// Undoes the battle camera being disabled in Setup while the QTE camera was rendering.
			GameManager.GetInstance().BattleCamera.enabled = true;
		}
		base.OnDestroy ();
	}

	/// <summary>
	/// ダメージ部のエフェクトのみ設定する場合に呼ぶ
	/// </summary>
	public void SetupWithDamageEffectOnly(GameObject qteEffect, float damageNormalizedTime, bool isShowCutInEffect = false) {
		m_isStarted = true;
		m_damageNormalizedTime = damageNormalizedTime;

		m_qteEffect = qteEffect;
		if (m_qteEffect != null) {
			m_qteEffect.AddComponent<VoteResultEffAudioCtrl> ();
		}

		// In this mode the animator sits on a child named Root, not on the effect root as in
		// Setup.
		var root = m_qteEffect.transform.FindChild ("Root").gameObject;
		m_animator = root.GetComponent<Animator> ();
		m_nameHash = m_animator.GetCurrentAnimatorStateInfo (0).nameHash;

		SetUnscaledTimeScale (m_qteEffect);
		// Kept hidden until OnAnswer activates it.
		m_qteEffect.SetActive (false);

		m_isStopBGM = false;

		m_checkAnimationEndWithState = false;
		m_isShowDamageEffect = true;

		m_isShowCutInEffect = isShowCutInEffect;
		m_isPlayingCutInEffect = false;
	}
		
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(GameObject qteEffect, string uiName, float quizTime, LoopType loopType, float loopSpeed = 1.0f, UICreateTiming uiCreateTiming = UICreateTiming.StartActionAfter) {
		m_uiName = uiName;
		m_uiCreateTiming = uiCreateTiming;
		// m_Camera is later registered for post effects and has its culling mask edited by
		// SAFE_DATA events.
		m_Camera = qteEffect.GetComponentInChildren<Camera> ();
		m_animator = qteEffect.GetComponent<Animator> ();
		m_nameHash = m_animator.GetCurrentAnimatorStateInfo (0).nameHash;
		m_abpController = qteEffect.AddComponent<ABPController>();
		// The volume-down string has the form rate-time-delay, e.g. "0.5-1.0-0.2" gives rate 0.5,
		// time 1.0 s, delay 0.2 s; because '-' is the separator, negative values can't be written.
		var volumeData = m_abpController.GetString<ABPUtils.SINGLE_QTE>(m_abpController.gameObject, ABPUtils.SINGLE_QTE.BGM_VOLUME_DOWN, string.Empty);
		if (!string.IsNullOrEmpty(volumeData))
		{
			var strList = volumeData.Split('-');
			// Any other part count leaves the defaults and m_isChangeBGMVolume false; a part that
			// fails to parse is stored as 0 by float.TryParse.
			if (strList.Length == 3)
			{
				float.TryParse(strList[0], out m_changeBgmVolumeRate);
				float.TryParse(strList[1], out m_changeBgmVolumeTime);
				float.TryParse(strList[2], out m_changeBgmVolumeDeley);
				m_isChangeBGMVolume = true;
			}

			// The return settings (time-delay) are read only when a volume-down string was
			// present.
			volumeData = m_abpController.GetString<ABPUtils.SINGLE_QTE>(m_abpController.gameObject, ABPUtils.SINGLE_QTE.BGM_VOLUME_RETURN, string.Empty);

			if (!string.IsNullOrEmpty(volumeData))
			{
				var list = volumeData.Split('-');
				if (list.Length == 2)
				{
					float.TryParse(list[0], out m_returnBgmVolumeTime);
					float.TryParse(list[1], out m_returnBgmVolumeDeley);

				}
			}
		}
		SetUnscaledTimeScale (qteEffect);
		// Zero means use the default of 20 seconds.
		if (quizTime != 0.0f) { m_quizTime = quizTime; }
		m_loopType = loopType;
		m_loopSpeed = loopSpeed;
		m_correctEffect = qteEffect.transform.FindChild ("Root/Locator/CorrectLocator/Correct");
		if (m_correctEffect != null) {
			m_correctEffect.gameObject.SetActive (false);
		}
		m_incorrectEffect = qteEffect.transform.FindChild ("Root/Locator/CorrectLocator/InCorrect");
		if (m_incorrectEffect != null) {
			m_incorrectEffect.gameObject.SetActive (false);
		}

		// Sound control is attached to the parent of whichever of the two result effects exists,
		// correct first.
		var seRoot = m_correctEffect != null ? m_correctEffect.parent : 
			(m_incorrectEffect != null ? m_incorrectEffect.parent : null);
		if (seRoot != null) {
			var ctrl = seRoot.gameObject.AddComponent<VoteResultEffAudioCtrl> ();
			if (ctrl != null) {
				ctrl.AdjustVolume ();
			}
		}

		var seRoot2 = qteEffect.transform.FindChild("Sound");
		if(seRoot2 != null) {
			seRoot2.gameObject.AddComponent<VoteResultEffAudioCtrl> ();
		}

		var gameCamera = GameManager.GetInstance ().BattleCamera;
		var qteCamera = qteEffect.GetComponentInChildren<Camera> ();

		// Copies the battle camera's clip planes and field of view so the QTE view matches before
		// the battle camera is switched off.
		qteCamera.nearClipPlane = gameCamera.nearClipPlane;
		qteCamera.farClipPlane = gameCamera.farClipPlane;
		qteCamera.fieldOfView = gameCamera.fieldOfView;

		gameCamera.enabled = false;

		if (m_Camera != null)
		{
			PostEffectController.I.Register(m_Camera);
		}

		StartCoroutine (StartEffectRoutine ());
	}
		
	/// <summary>
	/// 開始
	/// </summary>
	private IEnumerator StartEffectRoutine () {
		if (m_uiCreateTiming == UICreateTiming.StartAction) {
			CreateEffectUI (true);
		}
		// Polls every frame until the animator leaves the state captured in Setup.
		while (m_animator.GetCurrentAnimatorStateInfo (0).nameHash == m_nameHash) {
			yield return 0;
		}
		if (m_uiCreateTiming == UICreateTiming.StartActionAfter) {
			CreateEffectUI (false);
		} else if (m_uiCreateTiming == UICreateTiming.StartAction) {
			Utils.SafeDestroy (ref m_uiObject);
		}

		switch (m_loopType) {
		case LoopType.METEOR:
			if (m_uiObject != null) {
				OneShotEffect oneShotEffect = m_uiObject.GetComponent<OneShotEffect> ();
				if (oneShotEffect != null) {
					// Stretches the limit by the UI's destroy time so the animation covers it too.
					m_quizTime += oneShotEffect.destroy_time;
				}
			}
			// Slows the clip to last the whole limit: a 3 s clip with a 20 s limit gives 3 / (20 +
			// 7) ≈ 0.11.
			m_animator.speed = m_animator.GetCurrentAnimatorStateInfo(0).length / (m_quizTime+ANIMATION_SPEED_TIME_OFFSET);
			break;
		case LoopType.BEAM:
			// BEAM is frozen and driven by hand through SetAnimationRate, starting at the
			// midpoint.
			m_animator.speed = 0.0f;
			SetAnimationRate(0.5f);
			break;
		case LoopType.ChangeSpeed:
			m_animator.speed = m_loopSpeed;
			break;
		}
			
		m_isStarted = true;

		// isStarted stays false while the UI object exists, so callers wait here too.
		while (m_uiObject != null) {
			yield return 0;
		}
	}
		
	/// <summary>
	/// ノーマライズタイムに依存しない形でタイミングが取られているエフェクトの制御
	/// </summary>
	private void SetUnscaledTimeScale(GameObject qteEffect) {
		// Inactive children are included so parts enabled later also ignore Time.timeScale; the
		// components are added only when missing.
		var animations = qteEffect.GetComponentsInChildren<Animation> (true);
		foreach (var animation in animations) {
			var animationGo = animation.gameObject;
			if (animationGo.GetComponent<AnimationUnscaledTimeScale> () == null) {
				animationGo.AddComponent<AnimationUnscaledTimeScale> ();
			}
		}
		var particles = qteEffect.GetComponentsInChildren<ParticleSystem> (true);
		foreach (var particle in particles) {
			var particleGo = particle.gameObject;
			if (particleGo.GetComponent<ParticleSystemUnscaledTimeScale> () == null) {
				particleGo.AddComponent<ParticleSystemUnscaledTimeScale> ();
			}
		}
		var animators = qteEffect.GetComponentsInChildren<Animator> (true);
		foreach (var animator in animators) {
			animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		}
	}

	/// <summary>
	/// エフェクトと同期を取るUI生成
	/// </summary>
	private void CreateEffectUI(bool isUnscaledTimeScale) {
		var skillList = BattleSkillManager.GetInstance().SkillHolderList;
		// No UI is created when the skill holder has no entry under m_uiName.
		if(skillList != null && skillList.ContainsKey(m_uiName)) {
			m_uiObject = (GameObject)Instantiate (skillList[m_uiName].Resource);
		}
		if (m_uiObject != null) {
			if (isUnscaledTimeScale) {
				SetUnscaledTimeScale (m_uiObject);
			}
			m_uiObject.AddComponent<VoteResultEffAudioCtrl> ();
		}
	}

	/// <summary>
	/// クイズが解答された後に結果を適用する
	/// </summary>
	private IEnumerator CheckApplyDamage()
	{
		// Returns at once when the SP_ACTION event has already applied the result.
		if (m_isApply)
		{
            yield break;
        }

        // Waits until the animation reaches the damage point given at setup.
        while (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < m_damageNormalizedTime)
        {
            yield return 0;
        }

        m_isApply = true;
        QuizManager.GetInstance().ApplySingleQteResult();
	}

	/// <summary>
	/// 回答出力
	/// </summary>
	public void OnAnswer(bool isCollect) {
		// UIのみの破棄処理用
		if (m_animator == null) {
			// With no animator only the answer flag is set, so isFinished reports true.
			m_isReceiveAnswer = true;
			return;
		}

		if (m_isShowDamageEffect)
		{
			if (m_qteEffect != null)
            {
				m_qteEffect.SetActive(true);
				// The camera is placed one depth below the UI camera so the effect renders beneath
				// the UI.
				if (m_damageNormalizedTime > 0.0f)
                {
                    var cam = m_qteEffect.GetComponentInChildren<Camera>();
                    if (GameManager.GetInstance().UICamera != null)
                    {
                        cam.depth = GameManager.GetInstance().UICamera.depth - 1;
                    }

                    DeckManager.I.SetExternalCamera(cam);
                    StartCoroutine(CheckApplyDamage());
                }
			}
            m_isReceiveAnswer = true;
			return;
		}

		// The Counter parameter lets the animator controller branch to the correct or incorrect
		// sequence.
		m_animator.SetInteger (ANSWER_STATE_FLAG_NAME, isCollect ? 1 : 2);
		// Undoes any slowdown from METEOR or the frozen BEAM.
		m_animator.speed = 1.0f;
		switch (m_loopType) {
		case LoopType.METEOR:
			break;
		case LoopType.BEAM:
			// Pushes the beam fully one way: rate 1 gives normalized time about 0, rate 0 about 1.
			SetAnimationRate(isCollect ?  1.0f : 0.0f);
			break;
		}
		m_isReceiveAnswer = true;
	}

	/// <summary>
	/// エフェクトが終了出来ているか判定
	/// </summary>
	public bool isFinished() {
		if (m_animator == null) {
			return true;
		}

		// Requires the start routine to have finished as well as the Idle state.
		if (m_checkAnimationEndWithState) {
			return m_isStarted && m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");	// 終わっているか
		}

		var state = m_animator.GetCurrentAnimatorStateInfo(0);
		var nextState = m_animator.GetCurrentAnimationClipState (0);
		// Done when only one clip is playing and it has passed its end; both finishing branches
		// hand the external camera back to DeckManager.
		if (nextState.Length == 1 && state.normalizedTime >= 1.0f) {
			DeckManager.I.ResetExternalCamera();
			return true;
		}
		if (state.IsName("Idle")) {
			DeckManager.I.ResetExternalCamera();
			return true;
		}
		return false;
	}

	/// <summary>
	/// エフェクトが開始出来ているか判定
	/// </summary>
	public bool isStarted() {
		return m_isStarted && m_uiObject == null;			// 始まっているか
	}

	/// <summary>
	/// 流すエフェクトのアニメーションスライダー処理
	/// </summary>
	public void SetAnimationRate(float rate) {
		if (m_animator == null)
			return;
		
		const float DISTRIBUTION_RANGE = 0.02f;
		// Adds jitter in ±0.02, so rate 0.5 lands between 0.48 and 0.52.
		rate += Random.value * DISTRIBUTION_RANGE * 2.0f - DISTRIBUTION_RANGE;
		var name = m_animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Rate is inverted: a higher rate moves the clip toward its start.
		float normalizedTime = 1.0f - rate;
		m_animator.Play(name,0,normalizedTime);
	}

	public void ShotCorrectEffect() {
		if (m_correctEffect == null) {
			return;
		}
		// Deactivating first lets a repeated call restart the effect.
		m_correctEffect.gameObject.SetActive (false);
		m_correctEffect.gameObject.SetActive (true);
	}
	public void ShotIncorrectEffect() {
		if (m_incorrectEffect == null) {
			return;
		}
		m_incorrectEffect.gameObject.SetActive (false);
		m_incorrectEffect.gameObject.SetActive (true);
	}

	/// <summary>
	/// SAFE_DATA
	/// </summary>
	protected override void EventAppSySData(string str)
	{

		// Event strings have the form x-type-argument; arg[1] picks the case and arg[2] is its
		// parameter.
		var arg = str.Split('-');
		var type = int.Parse(arg[1]);

		switch (type)
		{

		// アニメスピード変更
		case 1:

			var speed = float.Parse(arg[2]);
			// Speed changes are ignored once an answer has arrived, so they can't override the
			// speed set by OnAnswer.
			if (m_isReceiveAnswer)
			{
				return;
			}
			m_animator.speed = speed;

			break;

		// 隠し
		case 2:

			int index = int.Parse(arg[2]);
			DeckManager.GetInstance().HideMove((DeckManager.DeckHideType)index, 0f, 0.5f, iTween.EaseType.easeInOutQuart);

			break;

		// 背景消し
		case 3:

			var overlayName = arg[2];
			var windowOverlay = LayerMask.NameToLayer(overlayName);

			if (m_Camera != null) {
				// Removes the named layer from the QTE camera's culling mask; & 31 keeps the shift
				// within a 32-bit mask.
				m_Camera.cullingMask &= ~(1 << (windowOverlay & 31));
			}

			break;

		// 背景表示
		case 4:

			var screenOverlayName = arg[2];
			var screenOverlay = LayerMask.NameToLayer(screenOverlayName);
			if (m_Camera != null) {
				// Adds the named layer back to the culling mask.
				m_Camera.cullingMask |= (1 << (screenOverlay & 31));
			}

			break;
		}

	}


	/// <summary>
	/// SP_ACTION
	/// </summary>
	protected override void EventSpAction (string str)
	{

		var arg = str.Split ('-');
		var type = int.Parse (arg [1]);

		switch (type) {

		case 1:
			// Shares m_isApply with CheckApplyDamage so the result isn't applied again by this
			// event.
			if (m_isApply)
			{
				return;
			}

			// 魔法を適用
			QuizManager.GetInstance ().ApplySingleQteResult ();
			m_isApply = true;
			break;

		case 2:

			// UI非表示
			DeckManager.GetInstance ().HideMove (DeckManager.DeckHideType.OffQuizUI, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
			break;

		case 3:
			// Stops a camera shake started by iTween under the name "shake".
			iTween.Stop (m_Camera.gameObject, "shake");
			break;

		}


	}

	/// <summary>
	/// カットイン演出を開始する
	/// </summary>
	public void PlayCutInEffect(System.Action OnEnd) {
		// OnEnd is called at once when the cut-in asset key is missing, the holder has no entry,
		// or instantiation yields null.
		var qteData = GameManager.GetInstance().GetCurrentSpQuizData();
		if (!qteData.qteData.otherAssetNames.ContainsKey(ASSETKEY_CUTIN_EFFECT)) {
			if(OnEnd != null) {
				OnEnd.Invoke();
			}
			return;
		}
		var cutInEffectName = Utils.MakeSingleQteEffectString(qteData.qteData.otherAssetNames[ASSETKEY_CUTIN_EFFECT]);
		var holderList = BattleSkillManager.GetInstance().SkillHolderList;
		if (!holderList.ContainsKey(cutInEffectName)) {
			if(OnEnd != null) {
				OnEnd.Invoke();
			}
			return;
		}

		var obj = (GameObject)Instantiate(holderList[cutInEffectName].Resource);
		if(obj == null) {
			if(OnEnd != null) {
				OnEnd.Invoke();
			}
			return;
		}

		var questManager = QuestManager.GetInstance();
		if(questManager.IsEventType(QuestData.AdditionalEventType.NewSuzaku)) {
			questManager.SetCutInEffectSynchroPoint(obj);
		}

		AnimationBundleController controller = null;
		var animatorList = obj.GetComponentsInChildren<Animator>(true);
		// Only the first Animator found drives the cut-in; with none, nothing plays and OnEnd is
		// not called.
		if (animatorList != null && animatorList.Length > 0)
		{
			var animator = animatorList[0];
			controller = animator.gameObject.AddComponent<AnimationBundleController>();
			controller.gameObject.SetActive(false);
      Utils.AttachNotifyObject(animator.gameObject, gameObject, true);
		}

		if (controller != null)
		{
			// Time scale control is disabled for the cut-in and restored in the completion
			// callback before OnEnd runs.
			TimeScaleController.I.UpdateSetting(false);
			controller.gameObject.SetActive(true);
			controller.Play(() =>
			{
				TimeScaleController.I.UpdateSetting(true);
				if(OnEnd != null)
        {
					OnEnd.Invoke();
				}
			});
		}
	}

}
