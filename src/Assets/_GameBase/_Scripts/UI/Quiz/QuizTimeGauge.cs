/*
 * Drives the effects on a quiz turn's time gauge: an opening scale-in, an alpha blink on the
 * effect bar, a separator marker that moves along the bar, and a main effect that shows the
 * extended time as "+N". Callers pick an effect with a Request method, which calls
 * RequestFunction. LateUpdate then switches on GameFunction and GameState every frame, and iTween
 * completion callbacks, named by string, chain the later steps. Initialize is expected first,
 * since it stores the extend time and hides both bars. m_genTimer is a countdown shared by the
 * separator-move and main effects. m_isSelfDestract decides whether a chain ends by collapsing and
 * destroying the gauge or loops back into blinking.
 */
using UnityEngine;

/// <summary>
/// クイズターンの演出バー
/// </summary>
public class QuizTimeGauge : CustomBehaviour
{
	// 演出パターンを選択する列挙子
	public enum Function
	{
		None			= 0,	// 何もしない 
		Appear			= 1,	// 出現する場合
		Blink			= 2,	// 点滅する場合
		MoveSeparator	= 3,	// セパレータの移動を表示する場合
		BasisEffect		= 4,	// 本演出を表示する場合
	}

	/// <summary>
	/// Func_Blink multiplies unscaled delta time by this to advance the sine phase. At 3.0 the
	/// phase grows 3 radians per real second, so one sine period takes about 2.1 seconds.
	/// </summary>
	public const float BLINK_SPEED			= 3.0f;		// 点滅速度
	/// <summary>
	/// Also used as the first countdown in RequestMoveSeparator, the fade-in time of the bar, each
	/// half of the "+N" text pulse, and the collapse time in CloseBar.
	/// </summary>
	public const float PARTICLE_EMIT_START_TIME = 0.1f; // 発光開始時間

	/// <summary>
	/// Func_Blink sizes the effect bar as (time bar scale X / 18.75) * 300 + 24, so a full bar at
	/// scale 18.75 gives a width of 324.
	/// </summary>
	public const float DEFAULT_BAR_WIDTH = 300.0f; // バーのデフォルトサイズ
	public const float DEFAULT_BAR_WIDTH_EX_AWAKE_SUPPORTER = 284.0f; // バーのデフォルトサイズ
	/// <summary>
	/// ResetTimeBar writes this into the time bar's sprite width, and the bar's length then comes
	/// from its transform scale.
	/// </summary>
	public const float DEFAULT_BAR_SCALE_X = 16.0f; // バーのデフォルトScaleX


	/// <summary>
	/// 回答時スキル「SEPARATOR」
	/// </summary>
	[SerializeField]
	private exSprite m_answerSkillSeparator = null;

	/// <summary>
	/// 回答時スキルの演出「SEPARATOR」
	/// </summary>
	[SerializeField]
	private exSprite m_answerSkillSeparatorEffect = null;

	/// <summary>
	/// クイズターンのエフェクト部分
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_effectBar = null;

	/// <summary>
	/// 演出開始位置
	/// </summary>
	[SerializeField]
	private Transform m_startPoint = null;

	/// <summary>
	/// 演出終了位置
	/// </summary>
	[SerializeField]
	private Transform m_endPoint = null;

	/// <summary>
	/// クイズターンの制限時間を表示するテキスト
	/// </summary>
	[SerializeField]
	private SysFontText m_timeText = null;

	/// <summary>
	/// クイズターンのフラッシュ演出
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_effectFlash = null;


	/// <summary>
	/// 戦闘ゲージの時間ゲージ
	/// </summary>
	private exSprite m_timeBar = null;

	/// <summary>
	/// セパレータのデフォルト位置
	/// </summary>
	private Vector3 m_defaultSeparatorPos;

	/// <summary>
	/// 拡張した時間
	/// </summary>
	private float m_extendTime;

	/// <summary>
	/// クイズターンの光る時刻
	/// </summary>
	private float m_genValue;

	/// <summary>
	/// クイズターンの光るタイマ
	/// </summary>
	private float m_genTimer;

	/// <summary>
	/// 自我消滅を実行するかどうか
	/// </summary>
	private bool m_isSelfDestract;

	/// <summary>
	/// 光るタイマの更新をするかどうか
	/// </summary>
	private bool m_isEnableUpdateGenValue;

	/// <summary>
	/// Caches the separator's local position before any effect moves it, so RequestRemoveEffect and
	/// Func_MoveSeparator can put it back.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (m_answerSkillSeparator != null)
		{
			GameObject gameObject = m_answerSkillSeparator.gameObject;
			m_defaultSeparatorPos = gameObject.transform.localPosition;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(float extendTime)
	{
		// CalcSeparatorPosition reads this value unless told to ignore it, and
		// OnCompleteMoveEffectSeparator shows it truncated to an int.
		m_extendTime = extendTime;

		// The shader is looked up by name and assigned to the first material of both the effect
		// bar and the flash.
		Shader shader = Shader.Find("Mobile/Particles/Additive");
		if (m_effectBar != null)
		{
			GameObject effectBar = m_effectBar.gameObject;
			// 奥に配置する
			Vector3 defaultEffectPos = m_effectBar.transform.localPosition;
			defaultEffectPos.z = -2.0f;
			effectBar.transform.localPosition = defaultEffectPos;
			effectBar.GetComponent<MeshRenderer>().materials[0].shader = shader;
			// Both bars start hidden. RequestBlink and Func_BasisEffect turn them on again when
			// needed.
			effectBar.SetActive(false);
		}
		if (m_effectFlash != null)
		{
			GameObject effectFlash = m_effectFlash.gameObject;
			// 奥に配置しない
			effectFlash.GetComponent<MeshRenderer>().materials[0].shader = shader;
			effectFlash.SetActive(false);
		}
	}

	/// <summary>
	/// [出現]リクエスト
	/// </summary>
	public void RequestAppear()
	{
		// Collapses the gauge to zero width and scales it back to full width over 0.05 s.
		// OnCompleteOpen then starts the main effect with self-destruct set, so the appear path
		// ends by closing and destroying the gauge.
		SetLocalScale(new Vector3(0, 1, 1));
		iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", new Vector3(1.0f, 1.0f, 1.0f),
				"time", 0.05f,
				"islocal", true,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnCompleteOpen",
				"oncompletetarget", gameObject
			));
		if (m_timeText != null)
		{
			// Clears the text so "+N" shows only once the main effect's separator move finishes.
			m_timeText.Text = string.Empty;
		}

		SoundManager soundMgr = SoundManager.GetInstance();
		soundMgr.PlaySE(
			SoundManager.SE.Composition, // 演出SE
			3
			);

		// Func_Appear does no work in state 1, so while this function is current the iTween call
		// above does all the animating.
		RequestFunction((int)Function.Appear);
	}

	/// <summary>
	/// [点滅]リクエスト
	/// </summary>
	public void RequestBlink()
	{
		// 状態を初期化
		m_genValue = 0;
		// Alpha starts at 0, and Func_Blink then sets it from a sine every frame.
		m_effectBar.color = new Color(1, 1, 1, 0);
		m_effectBar.gameObject.SetActive(true);

		// セパレータを表示
		if (m_answerSkillSeparator != null)
		{
			// This position includes m_extendTime, so the separator shows where the extended limit
			// falls.
			Vector3 separatorPos = CalcSeparatorPosition();
			m_answerSkillSeparator.transform.localPosition = separatorPos;
			m_answerSkillSeparator.gameObject.SetActive(true);

			m_answerSkillSeparator.gameObject.SetActive(true);
		}

		// Func_Blink can freeze the phase, and this turns updating back on for each new blink.
		m_isEnableUpdateGenValue = true;

		RequestFunction((int)Function.Blink);
	}

	/// <summary>
	/// Places the separator at the point for the given seconds and starts a ping-pong alpha pulse
	/// on its effect sprite, 0.7 s each way. The pulse ignores time scale, so it keeps running when
	/// the game is slowed or paused.
	/// </summary>
	public void ResetSeparatorPos(float _time, bool isExtend = false)
	{
		if (m_answerSkillSeparator == null || m_answerSkillSeparatorEffect == null)
		{
			return;
		}

		// Negative times become 0. For example, -1 gives 0, which puts the separator at the start
		// point.
		float _useTime = (_time >= 0) ? _time : 0;

		// セパレータを表示
		m_answerSkillSeparatorEffect.gameObject.SetActive(true);
		// Resets to opaque white so the pulse always starts fully visible.
		m_answerSkillSeparatorEffect.color = Color.white;

		// セパレータを初期位置に戻す
		iTween.ColorTo(m_answerSkillSeparatorEffect.gameObject, iTween.Hash(
			"color", new Color(1, 1, 1, 0),
			"looptype", iTween.LoopType.pingPong,
			"time", 0.7f,
			"ignoretimescale", true
			));
		m_answerSkillSeparator.gameObject.SetActive(true);
		Vector3 separatorPos = CalcSeparatorPositionAsTime(_useTime);
		m_answerSkillSeparator.transform.localPosition = separatorPos;
	}

	/// <summary>
	/// [回答スキル]セパレータの光る演出を停止する
	/// </summary>
	public void StopAnswerSkillSeparatorEffect()
	{
		if (m_answerSkillSeparator == null || m_answerSkillSeparatorEffect == null)
		{
			return;
		}

		// Stops the looping pulse that ResetSeparatorPos started before the effect sprite is
		// hidden.
		iTween.Stop(m_answerSkillSeparatorEffect.gameObject);
		m_answerSkillSeparatorEffect.gameObject.SetActive(false);
	}

	/// <summary>
	/// [セパレータ移動]リクエスト
	/// </summary>
	public void RequestMoveSeparator(bool isSelfDestract)
	{
		// 自我消滅を実行するかどうか設定
		m_genTimer = PARTICLE_EMIT_START_TIME;
		// m_genTimer was just set to 0.1, so Func_MoveSeparator waits that long before it hides
		// the separator.
		m_isSelfDestract = isSelfDestract;

		RequestFunction((int)Function.MoveSeparator);
	}

	/// <summary>
	/// [本演出]リクエスト
	/// </summary>
	public void RequestBasisEffect(bool isSelfDestract)
	{
		// エフェクトを削除
		RequestRemoveEffect();

		// 自我消滅を実行するかどうか設定
		m_isSelfDestract = isSelfDestract;

		// RequestRemoveEffect has already hidden the bars, reset the separator and called
		// FinishFunction, so the main effect starts from a clean state.
		RequestFunction((int)Function.BasisEffect);
	}

	/// <summary>
	/// [エフェクト削除]リクエスト
	/// </summary>
	public void RequestRemoveEffect()
	{
		// Neither bar is null-checked here, so both must be assigned in the inspector before this
		// runs.
		m_effectBar.gameObject.SetActive(false);
		m_effectFlash.gameObject.SetActive(false);
		if (m_answerSkillSeparator != null)
		{
			m_answerSkillSeparator.gameObject.SetActive(false);
			// Restores the position captured in Awake.
			m_answerSkillSeparator.transform.localPosition = m_defaultSeparatorPos;
		}

		FinishFunction();
	}

	private void LateUpdate()
	{
		// None and any unlisted value do nothing.
		switch (GameFunction)
		{
			case (int)Function.Appear:
				Func_Appear();
				break;

			case (int)Function.Blink:
				Func_Blink();
				break;

			case (int)Function.MoveSeparator:
				Func_MoveSeparator();
				break;

			case (int)Function.BasisEffect:
				Func_BasisEffect();
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// [演出機能] 出現する
	/// </summary>
	private void Func_Appear() {
	// Nothing happens per frame here, because RequestAppear's tween drives the animation.
	switch (GameState) {
		case 1:
		break;
	}
}

private void OnCompleteOpen() {
	// iTween calls this by name once RequestAppear's scale-in completes.
	RequestBasisEffect(true);
}

/// <summary>
/// [演出機能] 点滅する
/// </summary>
private void Func_Blink()
{
	switch (GameState)
	{
		case 1:
			// 不正な状態は処理を行わない
			QuizManager mgr = QuizManager.GetInstance();
			// With no QuizManager, the code steps on to state 2, which hides the bar and finishes
			// the function.
			if (mgr == null)
			{
				ForwardState();
				break;
			}

			// 状態チェック(回答時のみ点滅を行う)
			if (mgr.NowTimeState != QuizManager.TimeState.Excellent)
			{
				// Blinking happens only in the Excellent time state. Any other state ends the
				// blink the same way.
				ForwardState();
				break;
			}

			// 光る時刻の更新
			if (m_isEnableUpdateGenValue)
			{
				// Unscaled time keeps the blink moving while Time.timeScale is 0. Subtracting 180
				// keeps the phase bounded.
				m_genValue += Time.unscaledDeltaTime * BLINK_SPEED;
				if (m_genValue > 180.0f)
				{
					m_genValue -= 180.0f;
				}
			}

			float value = Mathf.Sin(m_genValue);

			// 問題が解かれておらず、サインの値が0.01以下だった場合は更新をしないようにする
			if (!mgr.IsUnsettledQuestion && value <= 0.01f)
			{
				// Once the question is no longer unsettled, the phase freezes on the first frame
				// whose sine is at or below 0.01. The bar then keeps that near-transparent alpha.
				m_isEnableUpdateGenValue = false;
			}

			// RGBをsinで変化させる
			m_effectBar.color = new Color(1, 1, 1, value);

			// バーのゲージに合わせる
			if (GetTimeBar())
			{
				// Dividing by 18.75 (the normal scale from ResetTimeBar) gives the fill fraction.
				// For example, scale 9.375 gives 0.5 and a width of 0.5 * 300 + 24 = 174.
				float scaleX = m_timeBar.transform.localScale.x / 18.75f;
				m_effectBar.width = scaleX * DEFAULT_BAR_WIDTH + 24.0f;
			}
			break;

		// 点滅の終了を委ねられたら、終了の処理を行う
		case 2:
			// This case is reached from the early exits in case 1.
			m_effectBar.gameObject.SetActive(false);
			FinishFunction();
			break;
	}
}

/// <summary>
/// [演出機能] 戦闘ゲージの時間ゲージを取得する
/// </summary>
private bool GetTimeBar()
{
	// The bar is cached after the first successful lookup, and failed lookups are retried on every
	// call.
	if (m_timeBar != null)
	{
		return true;
	}

	// Looks only for a direct child named "TimeBar".
	Transform timeBarTrans = transform.FindChild("TimeBar");
	if (timeBarTrans == null)
	{
		return false;
	}

	m_timeBar = timeBarTrans.GetComponent<exSprite>();
	if (m_timeBar == null)
	{
		return false;
	}

	return true;
}

/// <summary>
/// [演出機能] セパレータを移動させる演出を行う
/// </summary>
private void Func_MoveSeparator()
{
	switch (GameState)
	{
		case 1:
			// This uses scaled delta time, unlike the blink, so the countdown stops while
			// Time.timeScale is 0.
			m_genTimer -= Time.deltaTime;
			if (m_genTimer > 0)
			{
				break;
			}

			// セパレータを見えなくする
			Vector3 currentSeparatorPos = m_answerSkillSeparator.transform.position;
			m_answerSkillSeparator.gameObject.SetActive(false);

			// The particle prefab is loaded from Resources and instantiated without a parent.
			Object buffBallEffect = Resources.Load("Prefabs/Battle/Effect/eff_SS_extendASTimeParticle");
			GameObject buffBallEffectObj = (GameObject)Instantiate(buffBallEffect);
			buffBallEffectObj.transform.position = currentSeparatorPos;

			// Waits 0.3 s before the separator is put back.
			m_genTimer = 0.3f;

			ForwardState();
			break;

		case 2:
			m_genTimer -= Time.deltaTime;
			if (m_genTimer > 0)
			{
				break;
			}

			Vector3 separatorPos = CalcSeparatorPosition();

			Vector3 localPos = m_defaultSeparatorPos;
			localPos.x = separatorPos.x;

			// セパレータを再表示
			m_answerSkillSeparator.transform.localPosition = localPos;
			m_answerSkillSeparator.gameObject.SetActive(true);
			exSprite separator = m_answerSkillSeparator;
			separator.gameObject.SetActive(true);
			// The separator starts 200 units above its target with zero X scale, then scales and
			// drops into place over 0.05 s. Finishing the move calls OnCompleteInsertSeparator.
			separator.transform.localPosition = separatorPos + Vector3.up * 200;
			separator.transform.localScale = new Vector3(0, 1, 1);
			iTween.ScaleTo(separator.gameObject, iTween.Hash(
				"scale", new Vector3(1, 1, 1),
				"time", 0.05f,
				"islocal", true,
				"easetype", iTween.EaseType.linear
			));
			iTween.MoveTo(separator.gameObject, iTween.Hash(
					"position", separatorPos,
					"time", 0.05f,
					"islocal", true,
					"easetype", iTween.EaseType.linear,
					"oncomplete", "OnCompleteInsertSeparator",
					"oncompletetarget", gameObject    // コールバック先のオブジェクト
				));

			ForwardState();
			break;
	}
}

/// <summary>
/// [演出機能] セパレータ挿入完了
/// </summary>
private void OnCompleteInsertSeparator()
{
	// With self-destruct set, the gauge collapses after a 0.5 s delay over 0.15 s, then finishes
	// and is destroyed. Otherwise it loops into blinking.
	if (m_isSelfDestract)
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", new Vector3(0, 1, 1),
			"delay", 0.5f,
			"time", 0.15f,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnCompleteCloseWhenMovedSeparator",
			"oncompletetarget", gameObject
			));
	}
	else
	{
		RequestBlink();
	}
}

/// <summary>
/// [演出機能] セパレータ移動の演出で開いていた演出を閉じた時に行う関数
/// </summary>
private void OnCompleteCloseWhenMovedSeparator()
{
	// The object is destroyed 2 s later, which leaves time for its effects to play out.
	FinishFunction();

	// 自らを削除
	Destroy(gameObject, 2.0f);
}

/// <summary>
/// [演出機能] 本演出を行う
/// </summary>
private void Func_BasisEffect()
{
	// While there is no separator, this function does nothing each frame.
	if (m_answerSkillSeparator == null)
	{
		return;
	}

	switch (GameState)
	{
		case 1:
			// 目的の場所にLoad時にエフェクト(中)を追加
			Vector3 separatorPos = CalcSeparatorPosition(true);
			Object buffBallEffect = Resources.Load("Prefabs/Battle/Effect/eff_SS_extendASTimeParticle2");
			GameObject buffBallEffectObj = (GameObject)Instantiate(buffBallEffect);
			buffBallEffectObj.transform.parent = transform;
			buffBallEffectObj.transform.localPosition = separatorPos;


			// [エフェクト演出]フラッシュをもとの状態にする
			m_effectFlash.color = new Color(1, 1, 1, 0);
			m_effectFlash.gameObject.SetActive(true);


			// Waits 0.4 s before case 2 starts the separator's move.
			m_genTimer = 0.4f;
			ForwardState();
			break;

		case 2:
			m_genTimer -= Time.deltaTime;
			if (m_genTimer > 0)
			{
				break;
			}

			// デフォルト位置から実行
			Vector3 effectSeparatorStartPos = CalcSeparatorPosition(true);
			exSprite separator = m_answerSkillSeparator;
			separator.gameObject.SetActive(true);
			separator.transform.localPosition = effectSeparatorStartPos;
			// 目的地を計算する
			Vector3 separatorDstPos = CalcSeparatorPosition();
			// どのくらいの距離で何秒その速度かを計算
			float velocity = 370.0f;
			// The move runs at 370 units per second, capped at 0.6 s. For example, a distance of
			// 185 takes 0.5 s, and 370 would take 1.0 s, which is capped to 0.6 s.
			float distance = effectSeparatorStartPos.x - separatorDstPos.x;
			float time = distance / velocity;
			if (time > 0.6f)
			{
				time = 0.6f;
			}

			// The move starts after a 0.5 s delay. Its completion begins the flash fade-in and the
			// "+N" text.
			iTween.MoveTo(separator.gameObject, iTween.Hash(
					"position", separatorDstPos,
					"delay", 0.5f,
					"time", time,
					"islocal", true,
					"easetype", iTween.EaseType.linear,
					"oncomplete", "OnCompleteMoveEffectSeparator",
					"oncompletetarget", gameObject
					));

			ForwardState();
			break;
	}


}

/// <summary>
/// [演出機能] エフェクトセパレータの移動が終了
/// </summary>
private void OnCompleteMoveEffectSeparator()
{
	//本演出が終了する時
	//バーが+1(10秒になったよ)と表示される演出
	ChangeEffectBarAlpha(0.0f, 1.0f, PARTICLE_EMIT_START_TIME, 0.0f, "OnCompleteEffectBarAlphaMax");

	// 拡張時間を次の数字に出す
	if (m_timeText != null)
	{
		// The cast truncates the value, so an extend time of 10.9 shows "+10".
		m_timeText.Text = "+" + (int)m_extendTime;
		m_timeText.UpdateText();

		Vector3 defaultScale = m_timeText.gameObject.transform.localScale;

		Vector3 scale = defaultScale;
		scale.x *= 2.2f;
		scale.y *= 2.2f;

		// 点滅しながら拡大縮小
		iTween.ScaleTo(m_timeText.gameObject, iTween.Hash(
			"scale", scale,
			"time", PARTICLE_EMIT_START_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.linear
			));
		// The first tween grows the text to 2.2x over 0.1 s. This one waits that 0.1 s, then
		// shrinks it back to the captured scale.
		iTween.ScaleTo(m_timeText.gameObject, iTween.Hash(
			"scale", defaultScale,
			"delay", PARTICLE_EMIT_START_TIME,
			"time", PARTICLE_EMIT_START_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.linear
			));
	}
}

/// <summary>
/// [演出機能] バーが拡張時間を反映した時の演出が終わった時
/// </summary>
private void OnCompleteEffectBarAlphaMax()
{
	// バーが消えるところの演出
	ChangeEffectBarAlpha(1.0f, 0.0f, 0.3f, 0.2f, "OnCompleteEffectBarAlphaMin");
	// 本来のセパレーターの位置に表示
	Vector3 separatorPos = CalcSeparatorPosition();
	// Once the flash is fully visible, the separator snaps to its extended-time position while the
	// flash fades out.
	exSprite separator = m_answerSkillSeparator;
	separator.gameObject.SetActive(true);
	separator.transform.localPosition = separatorPos;
}

/// <summary>
/// [演出機能] バーが拡張時間を反映した時の演出が終わった時
/// </summary>
private void OnCompleteEffectBarAlphaMin()
{
	// This is where the main effect's chain ends, either by closing and destroying the gauge or by
	// going back to blinking.
	if (m_isSelfDestract)
	{
		CloseBar("OnCompleteCloseWhenBasisEffect");
	}
	else
	{
		RequestBlink();
	}
}

/// <summary>
/// [演出機能] 本演出を行った時に開いていた演出を閉じた時に行う関数
/// </summary>
private void OnCompleteCloseWhenBasisEffect()
{
	FinishFunction();

	// 自らを削除
	Destroy(gameObject, 2.0f);
}

/// <summary>
/// [演出機能] エフェクトバーの透明度を変更する
/// アイドルトレーニングのQuizOpenGaugeと同じ名前だが中身が違うので注意
/// </summary>
private void ChangeEffectBarAlpha(float srcValue, float dstValue, float finishTime, float delayTime, string callbackName)
{
	// ValueTo tweens a plain float and passes each value to OnUpdateEffectBarAlpha. It calls
	// callbackName by name when it completes.
	iTween.ValueTo(gameObject, iTween.Hash(
		"from", srcValue,
		"to", dstValue,
		"time", finishTime,
		"delay", delayTime,
		"islocal", true,
		"easetype", iTween.EaseType.linear,
		"onupdate", "OnUpdateEffectBarAlpha",
		"onupdatetarget", gameObject,
		"oncomplete", callbackName,
		"oncompletetarget", gameObject
		));
}

/// <summary>
/// [演出機能] エフェクトバーを透明度を更新する
/// </summary>
private void OnUpdateEffectBarAlpha(float alpha)
{
	// Whether the flash or the effect bar receives the alpha depends on the current function, so
	// ChangeEffectBarAlpha fades the flash during the main effect.
	if (GameFunction == (int)Function.BasisEffect)
	{
		m_effectFlash.color = new Color(1, 1, 1, alpha);
	}
	else
	{
		m_effectBar.color = new Color(1, 1, 1, alpha);
	}
}

/// <summary>
/// [演出機能] バーを閉じる
/// </summary>
private void CloseBar(string callbackName)
{
	// Collapses the gauge to zero width after a 0.3 s delay, over 0.1 s.
	iTween.ScaleTo(gameObject, iTween.Hash(
		"scale", new Vector3(0, 1, 1),
		"delay", 0.3f,
		"time", PARTICLE_EMIT_START_TIME,
		"islocal", true,
		"easetype", iTween.EaseType.linear,
		"oncomplete", callbackName,
		"oncompletetarget", gameObject
		));
}

	/// <summary>
	/// セパレータの位置を取得する
	/// </summary>
	private Vector3 CalcSeparatorPosition(bool isIgnoreExtendTime = false)
	{
		Vector3 returnPos;

		QuizManager mngr = QuizManager.GetInstance();
		DeckManager deckMng = DeckManager.GetInstance();
		// The time subtracted from the limit is the stored extension, or 0 when it is ignored,
		// plus the awake-skill time when the deck has that skill.
		float extendTime = m_extendTime;
		if (isIgnoreExtendTime)
		{
			extendTime = 0.0f;
		}
		// 覚醒スキル「制限時間増加」を適用されている場合は、拡張時間に覚醒スキルの時間を追加
		if (deckMng.DeckHasAwakeSkill(SkillData.AwakeType.ExtendASInvokeTime))
		{
			extendTime += mngr.GetAwakeASExtendTime();
		}

		float extendedTime = mngr.GetInvokeASLimitTime() - extendTime;
		// For example, with a limit of 8, an extension of 3 and a default time of 10, the fraction
		// is 5/10 = 0.5, which puts the separator halfway. Ignoring the extension gives 0.8.
		float per = Mathf.Clamp(extendedTime / QuizManager.DefaultQuizTime, 0.0f, 1.0f);
		float startLocalPosX = m_startPoint.localPosition.x;
		float endLocalPosX = m_endPoint.localPosition.x;
		float perLocalPosX = (endLocalPosX - startLocalPosX) * per;
		returnPos = m_startPoint.localPosition;
		returnPos.x += perLocalPosX;
		// Only X moves. Y comes from the start point, and Z keeps the separator's current depth.
		returnPos.z = m_answerSkillSeparator.transform.localPosition.z;

		return returnPos;
	}

	/// <summary>
	/// セパレータの位置を時間から取得する（挙動参考　SubCharacaterUIManager.cs）
	/// </summary>
	private Vector3 CalcSeparatorPositionAsTime(float time)
	{
		Vector3 returnPos;
		// 指定された秒数から割合を計算する(0～10秒の間)
		float per = Mathf.Clamp(time / QuizManager.DefaultQuizTime, 0.0f, 1.0f);
		float startLocalPosX = m_startPoint.localPosition.x;
		float endLocalPosX = m_endPoint.localPosition.x;
		float perLocalPosX = (endLocalPosX - startLocalPosX) * per;
		returnPos = m_startPoint.localPosition;
		returnPos.x += perLocalPosX;
		returnPos.z = m_answerSkillSeparator.transform.localPosition.z;

		return returnPos;
	}

	/// <summary>
	/// 時間ゲージをアニメーション状態にする
	/// </summary>
	public void ResetTimeBar(bool isExAwakeSupporterQuiz = false)
	{
		// With no time bar found, nothing changes.
		if (!GetTimeBar())
		{
			return;
		}

		// 時間ゲージのSpriteを長いバーの画像に変更
		m_timeBar.SetSprite(m_timeBar.atlas, m_timeBar.atlas.GetIndexByName("quiz_time1"));
		// sprite width を適当な値に変更(影響与えないように)
		m_timeBar.width = DEFAULT_BAR_SCALE_X;
		// scale を 300に設定
		// 変形キャラが入っているとき
		if (isExAwakeSupporterQuiz)
		{
			// This scale is 17.75 instead of 18.75, but Func_Blink's width formula still divides
			// by 18.75.
			m_timeBar.transform.localScale = new Vector3(17.75f, 1.0f, 1.0f);
		}
		else
		{
			m_timeBar.transform.localScale = new Vector3(18.75f, 1.0f, 1.0f);
		}
	}
}
