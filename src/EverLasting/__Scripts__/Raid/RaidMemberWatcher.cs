/*
 * Singleton that removes raid members when the quiz stalls. Its coroutine ticks about once a
 * second. While this client is leader and both managers exist, it adds up the unscaled time
 * QuizManager stays in the same state. After 90 s in one state it calls the matching removal
 * method. It then resets RaidStatusWatcher's timer and its own. m_lastTime is updated every tick,
 * so time counts only while the checks pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidMemberWatcher : EL_Singleton<RaidMemberWatcher>
{
	public const float KILL_MEMBER_TIME = 90f;

	private QuizManager.State m_lastState;
	private float m_lastTime;
	private float m_sameStateTime;

	protected override void Initialize()
	{
	}

	void Start()
	{
		StartCoroutine ( "WatchRaidMember" );
	}

	IEnumerator WatchRaidMember()
	{
		m_lastTime = Time.unscaledTime;

		while( true )
		{
			yield return new WaitForSeconds ( 1f * Time.rawTimeScale );

			if( EL_Singleton<QuizManager>.GetInstance () != null && EL_Singleton<RaidManager>.GetInstance() != null &&
				EL_Singleton<QuizManager>.GetInstance().isLeader () == true )
			{
				// The first state seen is compared against m_lastState's default value.
				QuizManager.State _state = EL_Singleton<QuizManager> .GetInstance().GetState();

				if( m_lastState == _state )
				{
					// Example: with ticks about 1 s apart, an unchanged state reaches 90 after
					// about 90 ticks.
					m_sameStateTime += Time.unscaledTime - m_lastTime;
				}
				else
				{
					// A state change restarts the count from zero at that tick.
					m_sameStateTime = 0f;
					m_lastState = _state;
				}

				//KILL_MEMBER_TIME 秒間現在のステートが変わらなかったらメンバーを追い出す
				if( KILL_MEMBER_TIME <= m_sameStateTime )
				{
					switch( _state )
					{
						//バトルスタンバイ
						case QuizManager.State.RaidWaitMemberReady:
							EL_Singleton<RaidManager>.GetInstance().KillMemberNotReadyToBattle();
							ResetStatusWatcherTimer();
							break;
						//敵情報同期
						case QuizManager.State.RaidSyncEnemyInfo:
							EL_Singleton<RaidManager>.GetInstance().KillMemberNotSyncEnemyInfo();
							ResetStatusWatcherTimer();
							break;
						//選択中
						case QuizManager.State.GenreSelect:
							EL_Singleton<QuizManager>.GetInstance().KillMemberNotSelectGenreSelector();
							ResetStatusWatcherTimer();
							break;
						//回答中
						case QuizManager.State.RaidWaitMemberAnswer:
							// Receives the same 90 s limit used for the stall check.
							EL_Singleton<QuizManager>.GetInstance().KillMemberNotAnswer( KILL_MEMBER_TIME );
							ResetStatusWatcherTimer();
							break;
						//回答終了
						case QuizManager.State.RaidTurnEndWait:
							EL_Singleton<QuizManager>.GetInstance().KillMemberNotTurnEnd();
							ResetStatusWatcherTimer();
							break;
						//終了
						case QuizManager.State.RaidFinishWait:
							EL_Singleton<QuizManager>.GetInstance().KillMemberNotFinishSyncEnd();
							ResetStatusWatcherTimer();
							break;
					}

					// The count resets even for states not listed, so those states just start
					// another 90 s window.
					m_sameStateTime = 0f;
				}
			}

			// Updated even when not leader, so time spent as non-leader is never added.
			m_lastTime = Time.unscaledTime;
		}
	}

	/// <summary>
	/// タイマーのリセット
	/// </summary>
	public void ResetTimer()
	{
		// Lets other code restart the 90 s count.
		m_sameStateTime = 0f;
	}

	/// <summary>
	/// ステータス監視のタイマーの方もリセットする
	/// </summary>
	private void ResetStatusWatcherTimer()
	{
		if( EL_Singleton<RaidStatusWatcher>.GetInstance () != null )
		{
			EL_Singleton<RaidStatusWatcher>.GetInstance().ResetTimer();
		}
	}
}
