/*
 * Tracks whether a damage send is in progress: StartAttack stores the damage, sets the RUN state
 * and starts the send step. SendDamage returns the state to IDLE, which IsEndAttack reports as
 * true.
 */
using UnityEngine;
using System.Collections.Generic;
public class DefenceBattleUI : MonoBehaviour
{
	enum State
	{
		IDLE,
		RUN,
	}

	DefenceWebSocket m_defenderWebSocket;
	State m_state;
	int m_damage;
	int m_sendRetryCount;

	DefenceRecvDamageData m_damageData;

	List<DefencePartyTab> m_partyList = new List<DefencePartyTab>();

	/// <summary>
	/// 攻撃が終了したか
	/// </summary>
	public bool IsEndAttack()
	{
		return m_state == State.IDLE;
	}

	public void StartAttack(int damage)
	{
		m_state = State.RUN;
		m_damage = damage;
		StartCoroutine("onSendDamage");
	}

	void onSendDamage()
	{
		int def = (int)(m_damage);
		m_sendRetryCount = 3;
		SendDamage(def);
	}

	void SendDamage(int damage)
	{
        m_state = State.IDLE;
    }
}
