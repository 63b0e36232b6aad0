using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// EX覚醒の援護キャラの進み具合(成功数ゲージ)を出すトースト.
/// 子: "Button"(押すと情報ダイアログ), "Icon"(援護キャラの絵), "Gauge"(成功数の割合),
///     "Count"(成功数/必要数), "PlusEffect"(成功数が増えたときの演出).
/// </summary>
public class ExAwakeSupporterProgressToast : MonoBehaviour
{
	private const string BUNDLE_BUTTON_NAME = "Button";
	private const string BUNDLE_ICON_NAME = "Icon";
	private const string BUNDLE_GAUGE_NAME = "Gauge";
	private const string BUNDLE_COUNT_NAME = "Count";
	private const string BUNDLE_PLUS_EFFECT_NAME = "PlusEffect";

	//!< 画面外へ出ている位置(ローカルX)との差.
	private const float TOAST_HIDE_OFFSET_X = 400.0f;

	private ExAwakeSupporter m_owner = null;
	private Action m_onPressed = null;

	private EX2D_Button m_button = null;
	private Renderer[] m_iconRenderers = null;
	private Transform m_gauge = null;
	private Vector3 m_gaugeDefaultScale = Vector3.one;
	private exSpriteFont m_countFont = null;
	private GameObject m_plusEffect = null;

	private Vector3 m_shownLocalPos;
	private bool m_isInitialized = false;

	//!< ゲージに出している成功数(リセットで0に戻す).
	private int m_displayCount = 0;

	public ExAwakeSupporter Owner {
		get { return m_owner; }
	}

	private void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		if (m_isInitialized) {
			return;
		}
		m_isInitialized = true;
		m_shownLocalPos = transform.localPosition;

		GameObject obj = GameObjectExtension.FindChildWithAll(gameObject, BUNDLE_BUTTON_NAME, true);
		if (obj != null) {
			m_button = obj.GetComponent<EX2D_Button>();
			if (m_button != null) {
				m_button.CallBackClass = gameObject;
				m_button.MethodToInvoke = "OnPressedToast";
			}
		}
		obj = GameObjectExtension.FindChildWithAll(gameObject, BUNDLE_ICON_NAME, true);
		if (obj != null) {
			m_iconRenderers = obj.GetComponentsInChildren<Renderer>(true);
		}
		obj = GameObjectExtension.FindChildWithAll(gameObject, BUNDLE_GAUGE_NAME, true);
		if (obj != null) {
			m_gauge = obj.transform;
			m_gaugeDefaultScale = m_gauge.localScale;
		}
		obj = GameObjectExtension.FindChildWithAll(gameObject, BUNDLE_COUNT_NAME, true);
		if (obj != null) {
			m_countFont = obj.GetComponent<exSpriteFont>();
		}
		m_plusEffect = GameObjectExtension.FindChildWithAll(gameObject, BUNDLE_PLUS_EFFECT_NAME, true);
		if (m_plusEffect != null) {
			m_plusEffect.SetActive(false);
		}
	}

	/// <summary>
	/// 援護キャラと押したときの処理を設定する.
	/// </summary>
	public void Setup(ExAwakeSupporter owner, Action onPressed)
	{
		Initialize();
		m_owner = owner;
		m_onPressed = onPressed;
		m_displayCount = owner != null ? (int)owner.CurrentSuccessCount : 0;
		UpdateProgress();
	}

	private void OnPressedToast()
	{
		if (m_onPressed != null) {
			m_onPressed();
		}
	}

	/// <summary>
	/// アイコンの表示切替(問題にパネルを出している間は隠す).
	/// </summary>
	public void SetEnableIconRenderer(bool isEnable)
	{
		Initialize();
		if (m_iconRenderers == null) {
			return;
		}
		foreach (var r in m_iconRenderers) {
			if (r != null) {
				r.enabled = isEnable;
			}
		}
	}

	/// <summary>
	/// ゲージを空に戻す(スキル発動・リセット).
	/// </summary>
	public void ResetProgressCountGauge()
	{
		m_displayCount = 0;
	}

	/// <summary>
	/// 援護キャラの成功数をゲージと数字に出す.
	/// </summary>
	public void UpdateProgress()
	{
		Initialize();
		if (m_owner == null) {
			return;
		}
		int current = (int)m_owner.CurrentSuccessCount;
		int require = (int)m_owner.RequireSuccessCount;
		m_displayCount = Mathf.Max(0, current);

		float ratio = require > 0 ? Mathf.Clamp01((float)m_displayCount / require) : 0f;
		if (m_gauge != null) {
			m_gauge.localScale = new Vector3(m_gaugeDefaultScale.x * ratio, m_gaugeDefaultScale.y, m_gaugeDefaultScale.z);
		}
		if (m_countFont != null) {
			m_countFont.text = string.Format("{0}/{1}", Mathf.Min(m_displayCount, require), require);
		}
		if (m_button != null) {
			m_button.ButtonFlashAction = m_owner.CheckEnableSkillAction();
		}
	}

	/// <summary>
	/// 成功数が増えたときの演出.
	/// </summary>
	public void ShowCountPlusEffect()
	{
		if (m_plusEffect == null) {
			return;
		}
		m_plusEffect.SetActive(false);
		m_plusEffect.SetActive(true);
		StartCoroutine(Utils.WaitForSecondsCallback(1.0f, () => {
			if (m_plusEffect != null) {
				m_plusEffect.SetActive(false);
			}
		}));
	}

	/// <summary>
	/// 画面外からトーストを出す.
	/// </summary>
	public void StartToastMoving(float time, Action onComplete)
	{
		Initialize();
		gameObject.SetActive(true);
		transform.localPosition = m_shownLocalPos + new Vector3(TOAST_HIDE_OFFSET_X, 0f, 0f);
		StartCoroutine(_MoveLocal(m_shownLocalPos, time, 0f, onComplete));
	}

	/// <summary>
	/// トーストを画面外へ引っ込める.
	/// </summary>
	/// <param name="time">移動の時間</param>
	/// <param name="delay">引っ込めるまでの待ち</param>
	public void ExitToast(float time, float delay, Action onComplete)
	{
		Initialize();
		StartCoroutine(_MoveLocal(m_shownLocalPos + new Vector3(TOAST_HIDE_OFFSET_X, 0f, 0f), time, delay, () => {
			// 常駐のゲージなので位置は戻しておく
			transform.localPosition = m_shownLocalPos;
			if (onComplete != null) {
				onComplete();
			}
		}));
	}

	private IEnumerator _MoveLocal(Vector3 to, float time, float delay, Action onComplete)
	{
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		Vector3 from = transform.localPosition;
		float t = 0f;
		while (t < time) {
			t += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(from, to, Mathf.Clamp01(time > 0f ? t / time : 1f));
			yield return null;
		}
		transform.localPosition = to;
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// トーストのアイコンから問題のパネルへ光が飛ぶ演出.
	/// In: アイコン上, Trail: アイコン → パネル, Out: パネル上.
	/// </summary>
	public void InvokeEffectPanelChangeTrail(GameObject targetSphere, GameObject targetPanel,
		GameObject effectIn, GameObject effectTrail, GameObject effectOut, Action onComplete)
	{
		StartCoroutine(_InvokeEffectPanelChangeTrail(targetSphere, targetPanel, effectIn, effectTrail, effectOut, onComplete));
	}

	private IEnumerator _InvokeEffectPanelChangeTrail(GameObject targetSphere, GameObject targetPanel,
		GameObject effectIn, GameObject effectTrail, GameObject effectOut, Action onComplete)
	{
		const float IN_TIME = 0.5f;
		const float TRAIL_TIME = 0.5f;
		const float OUT_TIME = 0.5f;

		Vector3 startPos = transform.position;
		GameObject target = targetSphere != null ? targetSphere : targetPanel;
		Vector3 endPos = target != null ? target.transform.position : startPos;

		if (effectIn != null) {
			effectIn.transform.position = startPos;
			effectIn.SetActive(true);
			yield return new WaitForSeconds(IN_TIME);
		}

		if (effectTrail != null) {
			effectTrail.transform.position = startPos;
			effectTrail.SetActive(true);
			float t = 0f;
			while (t < TRAIL_TIME) {
				t += Time.deltaTime;
				effectTrail.transform.position = Vector3.Lerp(startPos, endPos, Mathf.Clamp01(t / TRAIL_TIME));
				yield return null;
			}
			effectTrail.transform.position = endPos;
		}

		// パネルにアイコンを出す
		SetEnableIconRenderer(true);

		if (effectOut != null) {
			effectOut.transform.position = endPos;
			effectOut.SetActive(true);
			yield return new WaitForSeconds(OUT_TIME);
		}

		if (onComplete != null) {
			onComplete();
		}
	}
}
