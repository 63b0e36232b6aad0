/*
 * Moves the object along a straight rail in three timed phases: it speeds up from rest, cruises at
 * constant speed, then slows down. SetRail stores both ends and puts the lift in WAIT. Play only
 * runs in WAIT; it works out the accelerations and the cruise time up front, and Update then adds
 * speed into localPosition each frame. With looping on, each finished run waits m_loopWait seconds
 * and then plays back the other way.
 */
using UnityEngine;

public class Lift : MonoBehaviour
{
	private static readonly float MOVE_START_TIME = 3f;
	private static readonly float MOVE_NORMAL_TIME = 25f;
	private static readonly float MOVE_END_TIME = 3f;

	/// <summary>
	/// Planned run length of 31 seconds; the rail distance is split over it in proportion to each
	/// phase's time.
	/// </summary>
	private float MOVE_TOTAL_TIME = MOVE_START_TIME + MOVE_NORMAL_TIME + MOVE_END_TIME;

	private Vector3 m_startPos;
	private Vector3 m_endPos;
	private bool m_isSetRail;
	private bool m_reverse;

	private Vector3 m_moveStart;
	private Vector3 m_moveEnd;

	private float m_moveTime;
	private float m_waitTime;

	private Vector3 m_speed;
	private Vector3 m_startAdd;
	private Vector3 m_endAdd;

	private Vector3 m_normalSpeed;

	private float m_startTime;
	private float m_endTime;

	private enum State
	{
		INIT,
		WAIT,
		RUN,
		LOOP,
		MAX
	}
	/// <summary>
	/// The state starts as INIT, so Play does nothing until SetRail has moved it to WAIT.
	/// </summary>
	private State m_state;

	private bool m_isLoop;
	private float m_loopWait;

	public void Initialize()
	{
	}

	public void SetRail(Vector3 start, Vector3 end)
	{
		m_startPos = start;
		m_endPos = end;
		m_isSetRail = true;
		m_state = State.WAIT;
	}

	public void SetLoop(bool isLoop, float loopWait)
	{
		m_isLoop = isLoop;
		m_loopWait = loopWait;
	}

	/// <summary>
	/// Position is only ever changed by adding offsets to localPosition, so the object must already
	/// stand at the chosen start end.
	/// </summary>
	public void Play(bool reverse = false)
	{
		if(m_state != State.WAIT || !m_isSetRail)
		{
			return;
		}

		if(reverse == false)
		{
			m_moveStart = m_startPos;
			m_moveEnd = m_endPos;
		}
		else
		{
			m_moveStart = m_endPos;
			m_moveEnd = m_startPos;
		}
		m_reverse = reverse;

		m_moveTime = 0.0f;
		m_state = State.RUN;

		// Each phase gets the share of distance its time holds out of 31 s: a rail 31 units long
		// gives 3 units for speeding up, 25 for cruising and 3 for slowing down.
		Vector3 distancePerSecond = (m_moveEnd-m_moveStart)/MOVE_TOTAL_TIME;
		Vector3 startDistance = MOVE_START_TIME * distancePerSecond;
		Vector3 normalDistance = MOVE_NORMAL_TIME * distancePerSecond;
		Vector3 endDistance = MOVE_END_TIME * distancePerSecond;

		//加速
		m_speed = new Vector3 (0, 0, 0);
		// From rest, covering 3 units in 3 s needs acceleration 2/3, which leaves a cruise speed
		// of 2. Slowing from 2 over 3 units in 3 s then needs -2/3, which ends at speed 0. The
		// cruise time is cruise distance over cruise speed, here 25/2 = 12.5 s. Axes with no
		// movement give 0, and the largest axis value is kept.
		m_startAdd = GetAddForce(m_speed, startDistance, MOVE_START_TIME);
		//平均
		m_normalSpeed = m_speed + m_startAdd*MOVE_START_TIME;
		//減速
		m_endAdd = GetAddForce(m_normalSpeed, endDistance, MOVE_END_TIME);

		//等速時間
		m_startTime = Mathf.Max(m_normalSpeed.x != 0.0f ? normalDistance.x/m_normalSpeed.x : 0.0f, m_normalSpeed.y != 0.0f ? normalDistance.y / m_normalSpeed.y : 0.0f, m_normalSpeed.z != 0.0f ? normalDistance.z / m_normalSpeed.z : 0.0f);
	}

	private void Update()
	{
		switch(m_state)
		{
		case State.RUN:
			OnUpdateMove();
			break;
		case State.LOOP:
			if(m_isLoop)
				OnUpdateLoopWait();
			break;
		}
	}

	private void OnUpdateLoopWait()
	{
		m_waitTime-=Time.deltaTime;
		if(m_waitTime<=0.0f)
		{
			m_state = State.WAIT;
			// The state is set back to WAIT first because Play returns early in any other state;
			// the direction flips on every lap.
			Play(m_reverse?false:true);
		}
	}

	private void OnUpdateMove()
	{
		m_moveTime+=Time.deltaTime;
		// The run ends after the start, cruise and end times have passed; the frame that crosses
		// this limit adds no further movement.
		if(m_moveTime>=MOVE_START_TIME+m_startTime+MOVE_END_TIME)
		{
			if(m_isLoop)
			{
				m_waitTime = m_loopWait;
				m_state = State.LOOP;
			}
			else
			{
				m_state = State.WAIT;
			}
			return;
		}
		else if(m_moveTime<=MOVE_START_TIME)
		{
			m_speed+=m_startAdd*Time.deltaTime;
		}
		else if(m_moveTime<=MOVE_START_TIME+m_startTime)
		{
		}
		else
		{
			m_speed+=m_endAdd*Time.deltaTime;
		}

		// Speed is updated for the current phase before it is applied, so position follows the
		// accumulated speed frame by frame.
		gameObject.transform.localPosition+=m_speed*Time.deltaTime;
	}

	private Vector3 GetAddForce(Vector3 curSpeed,Vector3 maxSpeed, Vector3 dist)
	{
		Vector3 nowMax = new Vector3 (maxSpeed.x * maxSpeed.x, maxSpeed.y * maxSpeed.y, maxSpeed.z * maxSpeed.z);
		Vector3 nowCur = new Vector3 (curSpeed.x * curSpeed.x, curSpeed.y* curSpeed.y,curSpeed.z * curSpeed.z);
		Vector3 nowS = nowMax - nowCur;

		Vector3 div = 2.0f * dist;

		return new Vector3(div.x != 0.0f?nowS.x / div.x : 0.0f,div.y != 0.0f?nowS.y/div.y:0.0f,div.z != 0.0f?nowS.z/div.z:0.0f);
	}
	/// <summary>
	/// Solves dist = v·t + a·t²/2 for a, which is the constant acceleration that covers dist in
	/// time seconds starting at curSpeed.
	/// </summary>
	private Vector3 GetAddForce(Vector3 curSpeed, Vector3 dist, float time)
	{
		return (dist - (curSpeed*time)) * (2.0f/(time*time));
	}
}
