/*
 * Counts a time limit down on a bar and a text, or copies another gauge's time. Update uses a
 * capture target first, otherwise counts down while started, and otherwise waits out a pause
 * before calling Restart. OnTimeup and OnRestart report those moments. Setup must come first,
 * because Startup starts counting only when the total time is above zero.
 */
using System;
using UnityEngine;

public class WizQuizTimeGauge : MonoBehaviour {

	public event Action OnRestart = () => {};
	public event Action OnTimeup = () => {};

	[SerializeField] private exSpriteBorder m_gauge;
	[SerializeField] private SysFontText m_text;
	[SerializeField] private exSprite m_bar;

	private float m_time;						// 残り時間
	private float m_timeMax;					// 総時間
	private bool m_isStart;						// 開始フラグ
	private float m_restartTime;				// 再開残り時間
	private bool m_isRestart;					// 再開フラグ
	private Vector3 m_defaultBarScale = Vector2.zero;	// barのデフォルトスケール
	private WizQuizTimeGauge m_captureTarget;	// ゲージを捕獲するオブジェクト

	private void Update() {

		// 他のゲージの値を捕獲している時(再開、時切れも捕獲する)
		if(m_captureTarget != null) {

			// 時間捕獲
			m_time = m_captureTarget.GetTime();
			UpdateGauge();

		} else if(m_isStart) {
			// 時間経過
			m_time -= Time.deltaTime;
			UpdateGauge();

			// 時間切れ
			if(m_time <= 0.0f) {
				// m_isStart stays true here, so OnTimeup is raised again on each later frame until
				// a caller stops or pauses the gauge.
				m_time = 0.0f;
				UpdateGauge();
				OnTimeup();
			}
		} else if(m_isRestart) {

			// 再開時間経過
			m_restartTime -= Time.deltaTime;

			// 再開
			if(m_restartTime <= 0.0f) {
				Restart();
			}
		}
	}

	void Awake() {
		m_defaultBarScale = m_bar.transform.localScale;
	}

	// 秒数設定
	public void Setup(float timeMax, float time) {
		m_timeMax = timeMax;
		m_time = time;
		UpdateGauge();
	}

	// セットアップ
	public void Setup(WizQuizTimeGauge captureTarget) {
		// ゲージセットアップ
		m_captureTarget = captureTarget;
		m_timeMax = captureTarget.GetTimeMax();
		m_time = captureTarget.GetTime();
		UpdateGauge();
	}

	// 時間計測スタート
	public void Startup() {
		m_isStart = (0 < m_timeMax);
		UpdateGauge();
	}

	// スタート
	public void Restart() {
		// リスタート時間リセット
		m_restartTime = 0.0f;
		m_isRestart = false;
		m_isStart = (0 < m_time);
		UpdateGauge(); 
		OnRestart();
	}

	// ストップ
	public void Stop() {
		m_isStart = false;
		m_isRestart = false;
		UpdateGauge();
	}
	
	// ポーズ
	public void Pause(float time) {
		// リスタートする秒数設定
		m_restartTime = time;
		// A pause of zero or less schedules no restart, but counting is stopped either way.
		m_isRestart = (0 < m_restartTime);
		m_isStart = false;
		UpdateGauge();
	}

	// リセット
	public void Reset() {
		m_time = 0;
		UpdateGauge();
	}

	// 表示更新
	private void UpdateGauge() {
		// m_timeMax が Zero Division でエラーとなるのを回避
		if (m_timeMax <= 0)
		{
			// 時間ゼロ固定で使用してる場合、ここで初期化しておく
			var scale = m_bar.transform.localScale;
			// With no total time, the bar stays at full width and the text shows "--:--".
			scale.x = m_defaultBarScale.x;
			m_bar.transform.localScale = scale;
			m_text.Text = "--:--";
			return;
		}

		// バー
		{
			var scale = m_bar.transform.localScale;
			// The bar width follows the share of time left: 7.5 of 10 seconds scales it to 0.75 of
			// its default and shows "7.50".
			scale.x = m_defaultBarScale.x * (m_time / m_timeMax);
			m_bar.transform.localScale = scale;
		}
		m_text.Text = m_time.ToString("F2");
	}

	// 時間追加
	public void AddTime(float time) {
		// カウント中の時は時間を足す
		if(m_isStart) {
			// While counting, the given seconds are taken off the remaining time, so 10 seconds
			// with AddTime(2) leaves 8.
			m_time -= time;
		} else if(m_isRestart) {	// 再開までカウント中は再開時間に足す
			m_restartTime -= time;

			// リスタートまで終了している場合リスタートさせてからさらに秒数に加算する
			if(m_restartTime <= 0.0f) {
				// Extra seconds carry over: with 1 second of pause left, AddTime(3) restarts the
				// gauge and then takes 2 seconds off the remaining time. If no time was left,
				// Restart does not start counting and those seconds are dropped.
				float tempRestartTime = -m_restartTime;
				Restart();

				AddTime(tempRestartTime);
			}
		}
	}

	// ゲージの秒数取得
	public float GetTimeMax() {
		return m_timeMax;
	}

	// 時間１取得
	public float GetTime() {
		return m_time;
	}

	// 経過した時間取得
	public float GetElapsedTime() {
		return m_timeMax - m_time;
	}

	// 再開までにかかる時間を取得する
	public float GetRestartTime() {
		return m_restartTime;
	}
}
