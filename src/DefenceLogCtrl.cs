/*
 * Runs a list of log lines through one text element as a ticker. Each entry slides in from local x
 * 400 to -235 over one second, rests 1.4 s, then scrolls off to the left before the next entry
 * follows. A queue hands out one entry per pass and is refilled from the stored list when it runs
 * dry, so the list repeats until it is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenceLogCtrl : MonoBehaviour {
	/// <summary>
	/// One ticker entry: the text shown plus display and frame type values supplied by the caller.
	/// </summary>
	public class LogData{
		public enum DispType{
			ONCE = 0,
			LOOP,

			MAX
		};

		public enum FrameType{
			NORMAL = 0,

			MAX
		};

		public DispType m_dispType;
		public FrameType m_frameType;
		public string m_logText;
	};

	private enum State{
		IDLE = 0,
		APPEAR_TEXT,
		SLIDE_TEXT,
		NEXT_TEXT
	};
	/// <summary>
	/// Only IDLE is tested when deciding whether to start; the other values mark which stage of an
	/// entry's pass is running.
	/// </summary>
	private State m_state = State.IDLE;

	[SerializeField]
	private SysFontText m_text;

	private List<LogData> m_logList;
	private Queue<LogData> m_logQueue = new Queue<LogData>();


	/// <summary>
	/// ログをセット
	/// </summary>
	public void SetLog(List<LogData> list){
		m_logList = list;
		// Clearing first drops any entries left from the previous list, so the new list starts
		// from its first entry.
		m_logQueue.Clear();
		SetLogQueue ();

		// A new chain starts only from IDLE; if one is already running, the refilled queue is
		// picked up by its next LogAppear call.
		if( (m_state == State.IDLE)&&(m_logList.Count > 0) ){
			m_state = State.APPEAR_TEXT;
			StartCoroutine( "LogAppear" );
		}
	}

	/// <summary>
	/// Logをキューにコピー
	/// </summary>
	private void SetLogQueue(){
		foreach( var log in m_logList ){
			m_logQueue.Enqueue(log);
		}
	}



	/// <summary>
	/// ログ表示
	/// </summary>
	private void LogAppear(){
		if( m_logQueue.Count <= 0 ){
			SetLogQueue();
		}

		// An empty stored list leaves the queue empty even after refilling, which ends the cycle
		// in IDLE.
		if( m_logQueue.Count <= 0 ){
			m_state = State.IDLE;
			return;
		}

		m_text.Text = m_logQueue.Dequeue().m_logText;
		m_text.transform.localPosition = new Vector3(400, m_text.transform.localPosition.y, m_text.transform.localPosition.z);
		iTween.MoveTo( m_text.gameObject, iTween.Hash("x", -235.0f, "islocal", true, "time", 1.0f, "easetype", iTween.EaseType.linear, "oncomplete", "OnLogAppearComplete", "oncompletetarget", this.gameObject) );
	}

	/// <summary>
	/// ログスライド
	/// </summary>
	IEnumerator LogSlide(float time) {
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// ログを移行させる
	/// </summary>
	IEnumerator LogNext(float time) {
		yield return new WaitForSeconds(time);
		// The exit target depends on the text's x scale: with scale 100 it is -235 - (100 + 128) =
		// -463, a 228-unit move that takes 1.14 s at speed 200.
		iTween.MoveTo( m_text.gameObject, iTween.Hash("x", -235.0f - (m_text.transform.localScale.x + 128.0f), "islocal", true, "speed", 200.0f, "easetype", iTween.EaseType.linear, "oncomplete", "OnLogNextComplete", "oncompletetarget", this.gameObject) );
	}



	/// <summary>
	/// ログを出現時にコール
	/// </summary>
	private void OnLogAppearComplete(){
		m_state = State.NEXT_TEXT;
		StartCoroutine( "LogNext", 1.4f );
	}

	/// <summary>
	/// ログをスライド時にコール
	/// </summary>
	private void OnLogSlideComplete(){
	}

	/// <summary>
	/// ログを移行時にコール
	/// </summary>
	private void OnLogNextComplete(){
		m_state = State.APPEAR_TEXT;
		StartCoroutine( "LogAppear" );
	}
}
