/*
 * Sends this player's defence damage to the server and polls it for team damage, passing the
 * result once to a stored callback. SendDamage resends whenever a request fails.
 * RequestReceiveTeamDamage stores the callback and starts a coroutine that sends up to three
 * receive requests, about one second apart.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ディフェンスのWebSocket送受信
/// </summary>
public class DefenceWebSocket : MonoBehaviour {

	private Action<DefenceRecvDamageData> m_receiveTeamDamage;

	/// <summary>
	/// ダメージ量を送る
	/// </summary>
	/// <param name="damage">ダメージ量</param>
	public void SendDamage(int damage)
	{
		NetworkRequestManager manager = NetworkRequestManager.GetInstance();
		Action<int> complete = (result) =>
		{
			// A negative result counts as a communication error, and the same amount is sent
			// again.
			if (result < 0)
			{
				// 通信エラー
				SendDamage(damage);
			}
		};
		manager.RequestDefenceSendDamage(damage, complete);
	}
	

	/// <summary>
	/// チームダメージ受信
	/// </summary>
	public void RequestReceiveTeamDamage(Action<DefenceRecvDamageData> onReceive)
	{
		this.m_receiveTeamDamage = onReceive;
		StartCoroutine("ReceiveTeamDamage");
	}


	/// <summary>
	/// 受信待機コルーチン
	/// </summary>
	private IEnumerator ReceiveTeamDamage()
	{
		bool isLoop = true;
		bool isConnect = false;
		float timer = 0.0f;
		int retryCount = 3;
		DefenceRecvDamageData damageData = null;
		
		while (isLoop)
		{
			if (isConnect)
			{
				yield return new WaitForEndOfFrame();
				timer = 1.0f;
				continue;
			}

			if (retryCount <= 0)
			{
				break;
			}

			if (timer > 0.0f)
			{
				timer -= Time.deltaTime;
			}
			else
			{
				retryCount--;
				timer = 1.0f;
				// 受信リクエスト
				NetworkRequestManager manager = NetworkRequestManager.GetInstance();
				// The callback writes the captured locals damageData and isLoop, which the
				// coroutine reads when it next resumes.
				Action<int,DefenceRecvDamageData> complete = (result, damage) =>
				{
					switch (result)
					{
						case 1:
						{
							damageData = damage;
							isLoop = false;
							break;
						}
						
						default:
						{
							if (result >= 0)
							{
								isConnect = false;
							}
							break;
						}
					}
				};
				manager.RequestDefenceRecvDamage(complete);
			}
			yield return new WaitForEndOfFrame();
		}
		
		// The callback runs once, with null if no request returned 1, and is then cleared.
		if (m_receiveTeamDamage != null)
		{
			m_receiveTeamDamage(damageData);
			m_receiveTeamDamage = null;
		}
	}
}
