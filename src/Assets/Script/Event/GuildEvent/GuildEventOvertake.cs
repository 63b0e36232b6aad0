/*
 * Plays a rank-overtake effect through a state machine stepped in Update. initialize sets the rank
 * number and enters APPEAR. In each state, m_rno step 0 starts that state's tweens or timer
 * exactly once, and step 1 idles. An iTween completion or a coroutine then moves to the next state
 * and resets m_rno: APPEAR → WAIT when the rank spin ends, WAIT → DISAPPEAR after 2.2 s, and
 * DISAPPEAR → END when the last scale-out ends. Callers poll isEnd to learn when the effect is
 * over.
 */
using UnityEngine;
using System.Collections;

public class GuildEventOvertake : MonoBehaviour {
	enum State{
		STATE_IDLE,
		STATE_APPEAR,
		STATE_WAIT,
		STATE_DISAPPEAR,
		STATE_END,
		STATE_MAX
	};

	[SerializeField] GameObject m_bg;
	[SerializeField] GameObject m_rankText;
	[SerializeField] GuildEventRankCtrl m_rank;
	[SerializeField] GameObject m_circle;
	[SerializeField] GameObject m_flactal;

	private State m_state;
	/// <summary>
	/// Step index within the current state; it must be reset to 0 on every state change so the next
	/// state's setup runs.
	/// </summary>
	private int m_rno;

	public bool isEnd()
	{
		return (m_state == State.STATE_END);
	}

	void Awake() {
	}

	void Start () {
	}

	public void initialize(int val)
	{
		m_rno = 0;
		m_rank.initialize(val, GuildEventRankCtrl.Align.ALIGN_CENTER, 1.0f);

		m_rank.transform.localPosition = new Vector3(0, 0, -2);
		
		m_state = State.STATE_APPEAR;
	}
	
	void Update () {
		switch(m_state){
		case State.STATE_APPEAR:
			appear();			
			break;
		case State.STATE_WAIT:
			wait();			
			break;
		case State.STATE_DISAPPEAR:
			disappear();			
			break;
		}
	}

	private void appear()
	{
		switch(m_rno)
		{
		case 0:
			// The circle spins very slowly (one turn in 120 s), so it keeps turning through the
			// whole effect.
			iTween.RotateAdd(m_circle.gameObject, iTween.Hash(
					"y", -360f,
					"time", 120f));

			iTween.ScaleTo(m_bg.gameObject, iTween.Hash(
					"x", 2.4f,
					"y", 2.4f,
					"z", 2.4f,
					"time", 1.3f,
					"oncomplete", "appearRankText",
					"oncompletetarget", this.gameObject));
			
			iTween.ScaleTo(m_rank.gameObject, iTween.Hash(
					"x", 0.89f,
					"y", 1.14f,
					"time", 1.4f));

			// This 1.4 s spin, not the 1.3 s background scale, ends the appear state; the
			// background's completion only slides in the rank text.
			iTween.RotateAdd(m_rank.gameObject, iTween.Hash(
					"z", 360*2.0f,
					"time", 1.4f,
					"oncomplete", "appearComplete",
					"oncompletetarget", this.gameObject));

			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp, false);

			m_rno++;
			break;
		case 1:
			break;
		}
	}

	private void wait()
	{
		switch(m_rno)
		{
		case 0:
			StartCoroutine("waitEffect", 2.2f);
			m_rno++;
			break;
		case 1:			
			break;
		}
	}

	private void disappear()
	{
		switch(m_rno)
		{
		case 0:

			iTween.ScaleTo(m_rank.gameObject, iTween.Hash(
					"x", 0.0f,
					"y", 0.0f,
					"time", 0.4f));
			iTween.ScaleTo(m_rankText.gameObject, iTween.Hash(
					"x", 0.0f,
					"y", 0.0f,
					"time", 0.4f));
			iTween.ScaleTo(m_circle.gameObject, iTween.Hash(
					"x", 0.0f,
					"y", 0.0f,
					"z", 0.0f,
					"time", 0.4f));
			// All four scale-outs last 0.4 s, but only this one reports completion, so END follows
			// this tween.
			iTween.ScaleTo(m_flactal.gameObject, iTween.Hash(
					"y", 0.0f,
					"time", 0.4f,
					"oncomplete", "disappearComplete",
					"oncompletetarget", this.gameObject));

			m_rno++;
			break;
		case 1:
			break;

		}
	}

	private void appearRankText()
	{
		iTween.MoveTo(m_rankText.gameObject, iTween.Hash(
				"x", 120.0f,
				"time", 0.1f));
	}

	IEnumerator waitEffect(float time) 
	{
		yield return new WaitForSeconds(time);
		
		m_state = State.STATE_DISAPPEAR;
		// Resetting to step 0 lets disappear start its tweens on the next Update.
		m_rno = 0;
	}

	private void appearComplete()
	{
		m_state = State.STATE_WAIT;
		m_rno = 0;
	}
	
	private void disappearComplete()
	{
		m_state = State.STATE_END;
	}
}
