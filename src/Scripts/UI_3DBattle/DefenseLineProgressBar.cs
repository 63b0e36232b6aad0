/*
 * Shows a 0–100 progress value as a masked gauge, a number and a small sprite that slides along X.
 * Init caches child objects by name, sets the starting value (the current event point when
 * resuming, otherwise 0) and applies gauge, sprite position and number at once with no animation.
 * SetProgressNum stores a new clamped value and starts iTween animations lasting GAUGE_ANIM_TIME;
 * their update and completion callbacks write the in-between and final values back. Every helper
 * reads the shared m_progressNum, and the callbacks use the cached children, so Init must run
 * before SetProgressNum.
 */
using UnityEngine;
using System;

public class DefenseLineProgressBar : MonoBehaviour
{
	// 表示の最小値・最大値
	public static readonly int PROGRESS_NUM_MIN = 0;
	/// <summary>
	/// Every store into m_progressNum is clamped to this range, so GetProgressRate stays within
	/// 0..1.
	/// </summary>
	public static readonly int PROGRESS_NUM_MAX = 100;
	// ロストマーアニメのオフセット
	private static readonly int SMALL_MOVE_CHARA_X_OFFSET = 2;
	// ロストマーアニメのX軸初期化位置
	private static readonly float MOVE_SMALL_CHARA_ANIM_INIT_POS_X = 50.0f;
	// ロストマーアニメX軸移動最大座標
	private static readonly float MOVE_SMALL_CHARA_ANIM_MAX_POS_X = 274.0f;
	// アニメ速度
	private static readonly float GAUGE_ANIM_TIME = 1.0f;
	// フォントの拡縮率
	private static readonly float FONT_SCALE_VALUE = 1.5f;
	// ロストマーアニメの位置
	private static readonly Vector3 MOVE_SMALL_CHARA_ANIM_INIT_POS = new Vector3 (MOVE_SMALL_CHARA_ANIM_INIT_POS_X, -8.0f, -1.0f);
	// 危険状態の時のフォント色（下部）
	private static readonly Color DANGER_FONT_BOTTOM_COLOR = new Color (1.0f, 0.940f, 0.008f);

	// 子オブジェクト名
	private static readonly string PROGRESS_GAUGE_NORMAL = "Gauge";
	/// <summary>
	/// Init and SetupProgressGauge find children by these names; if a child is renamed in the
	/// prefab, its field stays null.
	/// </summary>
	private static readonly string PROGRESS_GAUGE_DANGER = "GaugeDanger";
	private static readonly string PROGRESS_NUM = "Number";
	private static readonly string LOSTMARE_ANIM = "Lostmare";

	/// <summary>
	/// Shader float that positions each gauge's mask; both gauges get the same 0..1 rate.
	/// </summary>
	private static readonly string MASK_POS_X = "_PositionX";

	/// 現在の進行度
	private int m_progressNum;
	/// 進行状態を表す数字のフォントデータ
	private exSpriteFont m_progressNumFont;
	/// プログレスバーのゲージ
	private GameObject m_progressGaugeNormal;
	private GameObject m_progressGaugeDanger;
	/// ロストマーが進行していく際の動かす部分
	private Transform m_smallMoveChara;

	/// <summary>
	/// 進行度を表す数値をプログレスバーに設定する
	/// </summary>
	/// <param name="data">データインスタンス</param>
	/// <param name="isResume">復帰状態のときは true </param>
	public void Init (Single3dBattleData data, bool isResume)
	{
		// 進行状態を表す数字にフォントデータをセットする
		Transform numberTr = this.transform.FindChild (PROGRESS_NUM);
		if (numberTr != null) {
			exSpriteFont numberFont = numberTr.GetComponent<exSpriteFont> ();
			if (numberFont != null) {
				m_progressNumFont = numberFont;
			}
		}// if

		// 現在のイベントポイントからプログレスバーを初期化し、スモールキャラクターも初期化する
		int initProgressNum = isResume ? data.GetCurrentEventPoint () : PROGRESS_NUM_MIN;
		// Example: resuming with an event point of 130 starts at 100, and a negative point starts
		// at 0.
		m_progressNum = Mathf.Clamp(initProgressNum, PROGRESS_NUM_MIN, PROGRESS_NUM_MAX);
		SetupProgressGauge ();
		Transform moveChara = this.transform.FindChild (LOSTMARE_ANIM);
		if (moveChara != null) {
			m_smallMoveChara = moveChara;
			Vector3 initPos = MOVE_SMALL_CHARA_ANIM_INIT_POS;
			// Only X follows the progress; Y and Z come from the constant start position.
			initPos.x = GetMoveSmallCharaPosX ();
			m_smallMoveChara.localPosition = initPos;
		}// if
		// SetProgressNumFont has no null check, so the Number child with an exSpriteFont must
		// exist.
		SetProgressNumFont (m_progressNum);
	}// Init

	/// <summary>
	/// プログレスバーのゲージをセットアップする
	/// </summary>
	private void SetupProgressGauge ()
	{
		Transform gaugeNormalTr = this.transform.FindChild (PROGRESS_GAUGE_NORMAL);
		if (gaugeNormalTr != null) {
			m_progressGaugeNormal = gaugeNormalTr.gameObject;
		}
		Transform gaugeDangerTr = this.transform.FindChild (PROGRESS_GAUGE_DANGER);
		if (gaugeDangerTr != null) {
			m_progressGaugeDanger = gaugeDangerTr.gameObject;
		}

		// ゲージを更新する
		float progressRate = GetProgressRate ();
		// Sets both masks to the starting rate and picks which gauge is visible.
		SetProgressGaugeMaskPosX (progressRate);
	}// SetupProgressGauge ()

	/// <summary>
	/// ゲージのマスクのX座標をセットする
	/// </summary>
	/// <param name="progressRate">Progress rate.</param>
	private void SetProgressGaugeMaskPosX (float progressRate)
	{
		// Both gauges are written even though only one is visible, so the gauge that becomes
		// visible at the threshold already shows the same fill.
		m_progressGaugeNormal.renderer.material.SetFloat (MASK_POS_X, progressRate);
		m_progressGaugeDanger.renderer.material.SetFloat (MASK_POS_X, progressRate);

		AdjustProgressGaugeSetActive (progressRate);
	}// SetProgressGaugeMaskPosX

	/// <summary>
	/// プログレスゲージの状態に応じたSpriteの表示・非表示を設定する
	/// </summary>
	/// <param name="progressRate">Progress rate.</param>
	private void AdjustProgressGaugeSetActive (float progressRate)
	{
		// A rate of 0.8 equals progress 80, the same threshold IsDangerProgressNum uses, so the
		// gauge and number colors change at the same value.
		if (progressRate >= 0.8f) {
			m_progressGaugeDanger.SetActive (true);
			m_progressGaugeNormal.SetActive (false);
		} else {
			m_progressGaugeNormal.SetActive (true);
			m_progressGaugeDanger.SetActive (false);
		}
	}// AdjustProgressGaugeSetActive

	/// <summary>
	/// 進行速度を更新する
	/// 
	/// 現在の数値をセットし、表示数字・プログレスゲージ等の更新を行う。
	/// 	プログレスゲージは現在の値から設定値にアニメーション移行する
	/// 	表示数字は現在の現在の値から設定値にサイズを変えつつ・カウントアップアニメーションを行う
	/// </summary>
	/// <param name="beforeNum">Previous progress.</param>
	/// <param name="currentNum">Current progress.</param>
	public void SetProgressNum (int beforeNum, int currentNum)
	{
		m_progressNum = Mathf.Clamp (currentNum, PROGRESS_NUM_MIN, PROGRESS_NUM_MAX);
		UpdateProgressGauge ();
		// m_progressNum already holds the new target here, so beforeNum is the only record of
		// where the count-up starts.
		PlayCountUpProgressNum (beforeNum);
		MoveSmallCharaPosX ();
	}// SetProgressNum ()

	// プログレスゲージが指定の状態に変更する
	private void UpdateProgressGauge ()
	{
		if (m_progressGaugeNormal == null) {
			return;
		}
		// Both masks always hold the same value, so reading from the gauge for the new state gives
		// the current fill either way.
		GameObject progressGaugeImage = IsDangerProgressNum (m_progressNum) ? m_progressGaugeDanger : m_progressGaugeNormal;
		float currMaskX = progressGaugeImage.renderer.material.GetFloat (MASK_POS_X);
		float progressRate = GetProgressRate ();
		// Each frame iTween sends the interpolated rate to OnUpdateProgressGauge by name, and the
		// completion callback gets the final rate, so the gauge ends exactly on target.
		iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", currMaskX,
				"to", progressRate, 
				"time", GAUGE_ANIM_TIME, 
				"onupdate", "OnUpdateProgressGauge",
				"oncomplete", "OnCompletedProgressGauge",
				"oncompletetarget", this.gameObject ,
				"oncompleteparams", progressRate, 
				"easeType", iTween.EaseType.linear, 
				"absoluteapply", true));
	}// UpdateProgressGauge ()

	/// <summary>
	/// プログレスゲージの更新中に行われる処理
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnUpdateProgressGauge (float value)
	{
		SetProgressGaugeMaskPosX (value);
	}// OnUpdateProgressGauge

	/// <summary>
	/// プログレスゲージの更新完了に行われる処理
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnCompletedProgressGauge (float value)
	{
		SetProgressGaugeMaskPosX (value);
	}// OnCompletedProgressGauge

	/// <summary>
	/// パーセンテージのフォントのカウントアップアニメーションをする
	/// </summary>
	private void PlayCountUpProgressNum (int beforeNum)
	{
		if (m_progressNumFont == null) {
			return;
		}
		// An unchanged value skips both the count-up and the scale animation.
		if (beforeNum == m_progressNum) {
			return;
		}

		// Stopping tweens on the font object cancels a running count-up and scale, so a quick
		// second call restarts from beforeNum.
		iTween.Stop (m_progressNumFont.gameObject);
		// The tween runs on the font object, but onupdatetarget sends each interpolated value to
		// this object's UpdateCountUpProgressNum.
		iTween.ValueTo(m_progressNumFont.gameObject, iTween.Hash(
												"from", beforeNum, 
												"to", m_progressNum, 
												"time", GAUGE_ANIM_TIME, 
												"onupdate", "UpdateCountUpProgressNum", 
												"onupdatetarget", this.gameObject,
												"oncomplete", "CompleteCountUpProgressNum", 
												"oncompletetarget", this.gameObject,
												"easetype", iTween.EaseType.linear,
												"absolutecomplete", true));
		// 同時にフォントの拡大から縮小アニメーションも行う
		PlayScaleProgressNumFontAnim ();
	}// PlayCountUpProgressNum ()

	/// <summary>
	/// 進行速度フォントのサイズ調整アニメーションを行う。
	/// 				大→小 の順にスケーリングを行う
	/// </summary>
	private void PlayScaleProgressNumFontAnim ()
	{
		if (m_progressNumFont == null) {
			return;
		}

		// Grows to 1.5 over one second; the second tween waits that second and then shrinks back
		// to 1 over half a second, 1.5 seconds in all.
		iTween.ScaleTo (m_progressNumFont.gameObject, iTween.Hash (
				"x", FONT_SCALE_VALUE,
				"y", FONT_SCALE_VALUE,
				"easetype", iTween.EaseType.easeOutQuint, 
				"time", GAUGE_ANIM_TIME));
		iTween.ScaleTo (m_progressNumFont.gameObject, iTween.Hash (
				"x", 1.0f,
				"y", 1.0f,
				"delay",GAUGE_ANIM_TIME,
				"easetype", iTween.EaseType.easeInQuint, 
				"time", GAUGE_ANIM_TIME / 2));
	}// PlayScaleProgressNumFontAnim ()

	/// <summary>
	/// カウントアップの値を数字のフォントに反映する
	/// </summary>
	/// <param name="param">Parameter.</param>
	private void UpdateCountUpProgressNum (int param)
	{
		SetProgressNumFont (param);
	}// UpdateCountUpProgressNum ()

	/// <summary>
	/// カウントアップ完了の処理
	/// 誤差吸収用にセットしておく
	/// </summary>
	private void CompleteCountUpProgressNum ()
	{
		// Writes the exact target, so the number ends on m_progressNum whatever the last
		// interpolated value was.
		SetProgressNumFont (m_progressNum);
	}// CompleteCountUpProgressNum ()

	/// <summary>
	/// 進行速度に基づくパーセンテージをフォントデータに反映する
	/// </summary>
	private void SetProgressNumFont (int progressNum)
	{
		m_progressNumFont.text = progressNum.ToString ();
		// Colors change only at 80 or more; below that they are left as they are.
		if (IsDangerProgressNum (progressNum)) {
			m_progressNumFont.topColor = Color.red;
			m_progressNumFont.botColor = DANGER_FONT_BOTTOM_COLOR;
		}
		m_progressNumFont.Commit ();
	}// SetProgressNumFont ()

	// ロステマーアニメーションの位置を表す値が移動するようにアニメーション調節を行う
	private void MoveSmallCharaPosX ()
	{
		if (m_smallMoveChara == null) {
			return;
		}
		// Stopping first cancels a move still running from an earlier call before the new target
		// is set.
		iTween.Stop (m_smallMoveChara.gameObject);

		float nextMovePosX = GetMoveSmallCharaPosX ();
		// Moves only local X over one second; the completion callback sets the exact X again.
		iTween.MoveTo (m_smallMoveChara.gameObject, iTween.Hash (
			"x", nextMovePosX, 
			"time", GAUGE_ANIM_TIME,
			"oncomplete", "OnCompletedMoveSmallCharaAnimPos",
			"oncompletetarget", this.gameObject ,
			"oncompleteparams", nextMovePosX, 
			"easeType", iTween.EaseType.linear, 
			"absoluteapply", true,
			"islocal", true));
	}// MoveSmallCharaPosX ()

	/// <summary>
	/// ロストマーアニメの移動先 X軸座標を求める
	/// 
	/// 初期座標 + (オフセット値 x 進行度)
	/// </summary>
	/// <returns>The move small chara position x.</returns>
	private float GetMoveSmallCharaPosX ()
	{
		if (m_progressNum == PROGRESS_NUM_MAX) {
			return MOVE_SMALL_CHARA_ANIM_MAX_POS_X;
		}
		// Example: progress 30 gives 50 + 30 * 2 = 110.
		return MOVE_SMALL_CHARA_ANIM_INIT_POS_X + ((float)m_progressNum * SMALL_MOVE_CHARA_X_OFFSET);
	}// GetMoveSmallCharaPosX

	/// <summary>
	/// ロステマーアニメの移動が完了した際のX軸座標のセットアップ
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnCompletedMoveSmallCharaAnimPos(float value)
	{
		Vector3 pos = m_smallMoveChara.transform.localPosition;
		pos.x = value;
		m_smallMoveChara.transform.localPosition = pos;
	}// OnCompletedMoveSmallCharaAnimPos ()

	/// <summary>
	/// 進行度の最大値かどうかを返す
	/// </summary>
	/// <returns><c>true</c>, if max progress was ised, <c>false</c> otherwise.</returns>
	public bool IsMaxProgress ()
	{
		return m_progressNum >= PROGRESS_NUM_MAX;
	}// IsMaxProgress()


	/// <summary>
	/// 危険な状態の値かどうかを返す
	/// </summary>
	/// <returns><c>true</c>, if danger progress num was ised, <c>false</c> otherwise.</returns>
	/// <param name="progressNum">Progress Percentage.</param>
	private bool IsDangerProgressNum (int progressNum)
	{
		// With a maximum of 100, values of 80 and above count as danger.
		return progressNum >= PROGRESS_NUM_MAX - 20;
	}// IsDangerProgressNum ()

	/// <summary>
	/// 進行度からゲージの割合を返す
	/// 
	/// ex)100点満点、現在の獲得ポイントが50点だったら .5f となる
	/// </summary>
	/// <returns>The progress rate.</returns>
	private float GetProgressRate ()
	{
		// Example: progress 50 gives 0.5 and 100 gives 1.
		return ((float)m_progressNum / (float)PROGRESS_NUM_MAX);
	}// GetProgressRate ()
}
