/*
 * A singleton watchdog that checks the QuizManager state about once a second and measures how long
 * it has stayed unchanged. Wait states, plus genre select and turn end for the leader, are not
 * timed. If any other state lasts 35 seconds or more, the watchdog asks RaidReconnectManager to
 * reconnect with code -50005 and destroys itself. ResetTimer restarts the measurement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidStatusWatcher : EL_Singleton<RaidStatusWatcher> {
	private const float KILL_MYSELF_TIME = 35.0f;
	private QuizManager.State m_lastState;
	private float m_lastTime;
	private float m_sameStateTime;

	protected override void Initialize()
	{
	}

	void Start(){
		StartCoroutine ("WatchRaidStatus");
	}

	IEnumerator WatchRaidStatus(){
		m_lastTime = Time.realtimeSinceStartup;
		while (true) {
			// The wait is scaled by Time.rawTimeScale, but elapsed time is measured with
			// realtimeSinceStartup.
			yield return new WaitForSeconds(1.0f * Time.rawTimeScale);
			if( EL_Singleton<QuizManager>.GetInstance() != null ) {
				QuizManager.State state = EL_Singleton<QuizManager>.GetInstance().GetState();
				if(!(state == QuizManager.State.RaidWaitMemberReady 
				     || (state == QuizManager.State.GenreSelect && EL_Singleton<QuizManager>.GetInstance().isLeader()) 
				     || state == QuizManager.State.RaidWaitMemberAnswer 
				     || state == QuizManager.State.RaidSyncEnemyInfo
				     || (state == QuizManager.State.TurnEnd && EL_Singleton<QuizManager>.GetInstance().isLeader()) 
				     || state == QuizManager.State.RaidTurnEndWait 
				     || state == QuizManager.State.RaidTutorial 
				     || state == QuizManager.State.RaidFinishWait 
				     || state == QuizManager.State.Defense
				     || state == QuizManager.State.RaidEnemyDieSync
				     )) {
					if(state == m_lastState)
					{
						// Adds the real time since the last check; five checks in the same state
						// add about 5 s.
						m_sameStateTime += Time.realtimeSinceStartup - m_lastTime;
						if(m_sameStateTime >= KILL_MYSELF_TIME && EL_Singleton<RaidReconnectManager>.GetInstance() != null)
						{
							EL_Singleton<RaidReconnectManager>.GetInstance().RequestReconnect(-50005);
							
							Destroy(this.gameObject);
						}
					}
					else
					{
						// A different timed state starts the count from zero.
						m_sameStateTime = 0.0f;
					}
				}
				// Stored even for untimed states, so moving from an untimed state into a timed one
				// starts from zero.
				m_lastState = state;
			}
			m_lastTime = Time.realtimeSinceStartup;
		}
	}

	public void ResetTimer()
	{
		m_sameStateTime = 0.0f;
		m_lastTime = Time.realtimeSinceStartup;
	}
}
