using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// タイムアタックの加算/減算秒数の文字 (Prefabs/Battle/Effect/TimeAttackScoreFont, exSpriteFont つき).
/// 出た場所で拡大し, 残り時間の表示へ飛んでから値を反映する(StartAnim). 減算は下がって消える(StartDownAnim).
/// </summary>
public class TimeAttackScoreFont : MonoBehaviour
{
	//!< 拡大の時間.
	private const float POP_TIME = 0.2f;
	//!< 出てから飛ぶまでの時間.
	private const float WAIT_TIME = 0.4f;
	//!< 残り時間の表示へ飛ぶ時間.
	private const float MOVE_TIME = 0.4f;
	//!< 下がって消える時間.
	private const float DOWN_TIME = 0.8f;
	//!< 下がる量(ローカル).
	private const float DOWN_DISTANCE = 30.0f;

	//!< 残り時間の表示の位置(UIカメラのワールド座標).
	private static readonly Vector3 TIME_DISPLAY_POS = new Vector3(39.4f, 2280.0f, -30.0f);

	public static readonly Color PLUS_COLOR = new Color(0.4f, 1.0f, 0.4f);
	public static readonly Color MINUS_COLOR = new Color(1.0f, 0.35f, 0.2f);

	[SerializeField]
	private exSpriteFont m_font = null;

	//!< 残り時間の表示へ飛ぶか.
	private bool m_isMoveToTimeDisplay = true;

	private QuestData.AdditionalEventType m_eventType = QuestData.AdditionalEventType.TimeAttack;
	private float m_plusApplyEffectDestroyTime = 0.3f;
	private Transform m_plusApplyEffectParent = null;

	//!< どのイベントの加算か.
	public QuestData.AdditionalEventType EventType {
		get { return m_eventType; }
		set { m_eventType = value; }
	}

	//!< 反映した後, 消えるまでの時間.
	public float PlusApplyEffectDestroyTime {
		get { return m_plusApplyEffectDestroyTime; }
		set { m_plusApplyEffectDestroyTime = value; }
	}

	//!< 反映先(指定があれば残り時間の表示の代わりにそこへ飛ぶ).
	public Transform PlusApplyEffectParent {
		get { return m_plusApplyEffectParent; }
		set { m_plusApplyEffectParent = value; }
	}

	private exSpriteFont Font {
		get {
			if (m_font == null) {
				m_font = GetComponent<exSpriteFont>();
			}
			return m_font;
		}
	}

	//!< 文字と色. isMove が false なら飛ばない.
	public void SetText(string text, bool isPlus, bool isMove)
	{
		m_isMoveToTimeDisplay = isMove;
		if (Font == null) {
			return;
		}
		Font.text = text;
		Font.topColor = Font.botColor = isPlus ? PLUS_COLOR : MINUS_COLOR;
		Font.Commit();
	}

	//!< 出て, 飛んで, onApply(value) で値を反映して消える.
	public void StartAnim(Action<float> onApply, float value)
	{
		StartCoroutine(_Animate(onApply, value));
	}

	//!< エンドレスバトル用(反映するのは残り時間の換算値).
	public void StartAnimForEB(Action<float> onApply, float value)
	{
		StartCoroutine(_Animate(onApply, value));
	}

	//!< 下がって消える.
	public void StartDownAnim()
	{
		StartCoroutine(_AnimateDown());
	}

	private IEnumerator _Animate(Action<float> onApply, float value)
	{
		yield return StartCoroutine(_Pop());
		yield return new WaitForSeconds(WAIT_TIME);

		if (m_isMoveToTimeDisplay) {
			Vector3 target = (PlusApplyEffectParent != null) ? PlusApplyEffectParent.position : TIME_DISPLAY_POS;
			iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", MOVE_TIME, "easetype", iTween.EaseType.easeInQuad));
			yield return new WaitForSeconds(MOVE_TIME);
		}

		if (onApply != null) {
			onApply(value);
		}
		if (PlusApplyEffectDestroyTime > 0.0f) {
			yield return new WaitForSeconds(PlusApplyEffectDestroyTime);
		}
		Destroy(gameObject);
	}

	private IEnumerator _AnimateDown()
	{
		yield return StartCoroutine(_Pop());
		Vector3 pos = transform.localPosition;
		iTween.MoveTo(gameObject, iTween.Hash("position", pos + Vector3.down * DOWN_DISTANCE, "time", DOWN_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(DOWN_TIME);
		Destroy(gameObject);
	}

	private IEnumerator _Pop()
	{
		Vector3 scale = transform.localScale;
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", POP_TIME, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(POP_TIME);
	}
}
