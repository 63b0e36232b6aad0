using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// スコアアタックの加算/減算スコアの文字 (Prefabs/Battle/Effect/ScoreAttackScoreFont, exSpriteFont つき).
/// 出た場所で拡大し, スコアの表示へ飛んでから値を反映する(StartAnimWithBall). 敵スキルで奪われた分は下がって消える.
/// </summary>
public class ScoreAttackScoreFont : MonoBehaviour
{
	//!< 拡大の時間.
	private const float POP_TIME = 0.2f;
	//!< 出てから飛ぶまでの時間.
	private const float WAIT_TIME = 0.4f;
	//!< スコアの表示へ飛ぶ時間.
	private const float MOVE_TIME = 0.4f;
	//!< 下がって消える時間.
	private const float DOWN_TIME = 0.8f;
	//!< 下がる量(ローカル).
	private const float DOWN_DISTANCE = 30.0f;
	//!< 文字を大きくする時の倍率.
	private const float CHANGE_FONT_SCALE = 1.3f;

	//!< スコアの表示の位置(UIカメラのワールド座標).
	private static readonly Vector3 SCORE_DISPLAY_POS = new Vector3(39.4f, 2280.0f, -30.0f);

	public static readonly Color PLUS_COLOR = new Color(0.4f, 1.0f, 0.4f);
	public static readonly Color MINUS_COLOR = new Color(1.0f, 0.35f, 0.2f);
	public static readonly Color BONUS_COLOR = new Color(1.0f, 0.85f, 0.2f);

	[SerializeField]
	private exSpriteFont m_font = null;

	private exSpriteFont Font {
		get {
			if (m_font == null) {
				m_font = GetComponent<exSpriteFont>();
			}
			return m_font;
		}
	}

	//!< 文字と色. isChangeScoreFont なら大きい文字にする.
	public void SetText(string text, bool isPlus, int score, bool isChangeScoreFont, bool isBonus)
	{
		if (isChangeScoreFont) {
			transform.localScale *= CHANGE_FONT_SCALE;
		}
		if (Font == null) {
			return;
		}
		Font.text = text;
		Color c = isBonus ? BONUS_COLOR : (isPlus ? PLUS_COLOR : MINUS_COLOR);
		Font.topColor = Font.botColor = c;
		Font.Commit();
	}

	//!< 出て, スコアの表示へ飛んで, onApply(score, true) で反映して消える.
	public void StartAnimWithBall(Action<int, bool> onApply, bool isPlus, int score, bool isBonus)
	{
		StartCoroutine(_Animate(onApply, score));
	}

	//!< 敵スキルに奪われた: 下がって消える.
	public void StartEnemySkillSnatchAnim()
	{
		StartCoroutine(_AnimateDown());
	}

	private IEnumerator _Animate(Action<int, bool> onApply, int score)
	{
		yield return StartCoroutine(_Pop());
		yield return new WaitForSeconds(WAIT_TIME);
		iTween.MoveTo(gameObject, iTween.Hash("position", SCORE_DISPLAY_POS, "time", MOVE_TIME, "easetype", iTween.EaseType.easeInQuad));
		yield return new WaitForSeconds(MOVE_TIME);
		if (onApply != null) {
			onApply(score, true);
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
