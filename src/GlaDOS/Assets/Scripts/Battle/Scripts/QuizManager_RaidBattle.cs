/*
 * Raid-battle part of the quiz manager. At the end of a turn it reports this client's results over
 * the raid websocket and copies them into its own member record. It tracks each member's turn-end
 * and finish flags in m_raidSyncList, keyed by member ID, and kicks members who never report. It
 * scores speed points and cumulative answer times, handles the wait for resurrection, and picks a
 * leader by earliest login time. It also drives enemy stun and state changes from
 * m_nextEnemyStateID, sends or applies enemy sync data, and shows the effects for a selected
 * answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// クイズ全体の管理
public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// 行動終了データを送信する
	/// </summary>
	void SendSubmissionData()
	{
		RaidWebSocket rws = m_webSocket;
		// With no socket the method returns before anything is applied or recorded, so the turn's
		// totals stay unsent.
		if ( rws == null ) return;

		RaidManager r = EL_Singleton<RaidManager>.GetInstance();

		if ( r ==  null ) return;

		// ApplyTotalDamage runs before any per-turn totals are read from the RaidManager.
		r.ApplyTotalDamage();

		int totalDmg = r.MaxTotalDamagePerTurn;

		int numEnemyChangeState = r.NumEnemyChangeState;
		int numUsedSpSkill = r.NumUsedSpSkill;
		int totalCorrectAll = r.TotalCorrectAll;

		// The dead count and excellent count stay zero when no QuestManager instance exists.
		int numDead = 0;
		int numExclentPicture = 0;

		QuestManager qm = EL_Singleton<QuestManager>.GetInstance();

		if( qm != null )
		{
			numDead = qm.totalDeadCnt;
			numExclentPicture = qm.GetSmTotalExcellentCnt();
		}

		DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
		int numAliveChar = dm.GetAliveCount();
		// Acts as a flag: 0 only when the overall HP ratio is exactly 1, otherwise 1. For example,
		// a ratio of 0.95 gives 1.
		int numNonHpMax = dm.GetAllHpRatio() == 1 ? 
			0 : 1;
		
		// 当ターン分を自分のクエスト結果にも反映する
		RaidManager.RaidMemberCtrlData raidMember = r.SearchMemberDataByID( m_webSocket.GetMyID() );
		// If this client's member record is missing, the local copy is skipped but the data is
		// still sent below.
		if( raidMember != null )
		{
			raidMember.totalDamagePerTurn = totalDmg; 
			raidMember.numEnemyChangeState = numEnemyChangeState; 
			raidMember.numUsedSpSkill = numUsedSpSkill; 
			raidMember.totalCorrectAll = r.TotalCorrectAll;
			raidMember.numAliveChar = numAliveChar;
			raidMember.numDeadCnt = numDead;
			raidMember.excellentNum = numExclentPicture;
			raidMember.nonHpMaxNum = numNonHpMax;
		}

		// The excellent count and the non-max-HP flag are not part of the sent data; they are kept
		// only in the local member record.
		rws.SendSubmissionData( totalDmg, numAliveChar, numEnemyChangeState, numUsedSpSkill, totalCorrectAll,
                               numDead );
	}

	public bool HasToPlayDamageSE( Enemy enemy )
	{
		// Outside defender and single 3D battles this always returns true. Inside them, a null
		// enemy means "does any raid enemy want it", and an enemy without a RaidEnemyCtrl gets
		// false.
		if( gameMan.IsDefender() || gameMan.IsSingle3dBattle() )
		{
			if( enemy == null )
			{
				foreach( Enemy e in EnemyManager.I.GetRaidEnemys() )
				{
					if( e.RaidEnemyCtrl.HasToPlayDamageSE() )	return true;
				}
				return false;
			}
			if( enemy.RaidEnemyCtrl != null )
			{
				return enemy.RaidEnemyCtrl.HasToPlayDamageSE();
			}
			return false;
		}

		return true;
	}

	//レイドバトルの終了処理
	void FinalizeRaidBattle()
	{
		//WebSocket.HeartbeatDisconnectedのせいでFireWallが動作しない場合があったので除外
		m_webSocket.HeartbeatDisconnected = null;
		// An empty close handler replaces the previous one, so a socket close after finalizing
		// triggers no further handling.
		m_webSocket.SetWSClosed( (int _code ) => { });


		if ( m_loadingObj != null )
		{
			UnityEngine.Object.Destroy( m_loadingObj.gameObject );
			m_loadingObj = null;
		}

		if( m_raidBattleTurnList != null )
		{
			m_raidBattleTurnList.gameObject.SetActive( false );
		}

		// Stops tweens and coroutines on this object so that no queued animation or battle
		// sequence continues after the battle ends.
		iTween.Stop( gameObject );
		StopAllCoroutines();
	}

	/// <summary>
	/// ターンエンドするはずのメンバーからのターンエンド通知がなければキックする
	/// </summary>
	public void KillMemberNotTurnEnd()
	{
		// Every member whose sync entry still has isTurnEnd false is kicked through the socket,
		// one kill message per member.
		foreach( KeyValuePair<long, RaidMemberSyncData> item in m_raidSyncList )
		{
			if( item.Value.isTurnEnd == false )
			{
				m_webSocket.SendKillMember( item.Key );
			}
		}
	}

	public bool IsMemberTurnEnded( long memberID )
	{
		// A missing list or an unknown member ID both count as "not turn-ended".
		if ( m_raidSyncList == null ) return false;

		if ( !m_raidSyncList.ContainsKey( memberID ) ) return false;

		return m_raidSyncList[ memberID ].isTurnEnd;
	}


	// 正解者の早押し獲得ポイントを計算する
	void CalcFastCorrectPt()
	{
		// Only members whose synced answer is correct take part. They are ranked by answer time,
		// and rank i receives m_raidFastPt[i], so that table needs an entry for each rank.
		List<CalcFastData> calc = new List<CalcFastData>();

		foreach ( KeyValuePair<long, RaidMemberSyncData> item in m_raidSyncList )
		{
			if ( IsMemberAnswerCorrect( item.Value.answerData ) == true )
			{
				CalcFastData c = new CalcFastData();
				c.memberID = item.Key;
				c.time = item.Value.answerData.answerTime;
				c.playerNo = EL_Singleton<RaidManager>.GetInstance().GetRaidMemberNumber( c.memberID );

				calc.Add( c );
			}
		}

		if ( calc.Count <= 0 )
		{
			// -1 marks that nobody answered correctly this turn.
			m_curFastMemberID = -1;
			return;
		}
			

		calc.Sort(( CalcFastData A, CalcFastData B ) => 
			{
				// Times are cut to whole milliseconds before comparing. For example, 0.8s becomes
				// 800 and 1.2s becomes 1200, so the 0.8s answerer ranks first. Times in the same
				// millisecond compare equal, and List.Sort does not keep their order.
				return ( int ) ( A.time * 1000 ) - ( int )( B.time * 1000 );
			}
		);

		for( int i = 0; i < calc.Count; ++i )
		{
			calc[ i ].pt = m_raidFastPt[ i ];
		}

		foreach( CalcFastData item in calc )
		{
			foreach( RaidManager.RaidMemberCtrlData raid in EL_Singleton<RaidManager>.GetInstance().MemberDataList )
			{
				// Points go only to the first matching member record, and not to a member who has
				// logged out.
				if( raid.memberID == item.memberID && raid.isLogout == false )
				{
					raid.fastCorrectPt += item.pt;

					break;
				}
			}
		}

		// After sorting, index 0 holds the quickest correct answerer.
		m_curFastMemberID = calc[ 0 ].memberID;
	}

	// 正解者の早押し獲得ポイントを表示する
	void ShowFastCorrectRank( bool isShowAdd )
	{
		List<RaidBattleTurnList.FastCorrectData> rankTable = new List<RaidBattleTurnList.FastCorrectData>();

		foreach( RaidManager.RaidMemberCtrlData item in EL_Singleton<RaidManager>.GetInstance().MemberDataList )
		{
			RaidBattleTurnList.FastCorrectData f = new RaidBattleTurnList.FastCorrectData();
			f.memberID = item.memberID;
			f.playerNo = item.playerNo;
			// totalTime is kept in milliseconds and shown in seconds. For example, 23500 becomes
			// 23.5f. The table is passed in member-list order.
			f.time = item.totalTime / 1000.0f;
			rankTable.Add( f );
		}

		m_raidBattleTurnList.SetFastCorrectRank( rankTable, isShowAdd, QuizNum );
	}

	/// <summary>
	/// 行動終了の人たちの回答時間を加算する
	/// </summary>
	///
	void CalcRaidAnswerTime()
	{
		// Adds each member's time for this question to totalTime in milliseconds. A correct answer
		// adds its real answer time. A wrong answer, no sync entry, or a logged-out member adds
		// the fixed 20.0f seconds, which is 20000.
		foreach( RaidManager.RaidMemberCtrlData member in EL_Singleton<RaidManager>.GetInstance().MemberDataList )
		{
			if ( member.isLogout == false )
			{
				bool result = false;

				foreach( KeyValuePair<long, RaidMemberSyncData> item in m_raidSyncList )
				{
					if ( member.memberID == item.Key )
					{
						if ( IsMemberAnswerCorrect( item.Value.answerData ) == true )
						{
							float checkTime = QuizManager.DefaultQuizTime - item.Value.answerData.answerTime;
							// Counts as excellent when the remaining time, DefaultQuizTime minus
							// answerTime, is greater than the AS limit minus the awake extension.
							if ( checkTime	> GetInvokeASLimitTime() - GetAwakeASExtendTime() )
							{
								member.excellentNum++;
							}
							member.totalTime += ( int ) ( item.Value.answerData.answerTime * 1000 );
						}
						else
						{
							member.totalTime += ( int ) ( 20.0f * 1000 );
						}

						result = true;
						break;
					}
				}

				if ( result == false )
				{
					member.totalTime += ( int ) ( 20.0f * 1000 );
				}
			}
			else
			{
				member.totalTime += ( int ) ( 20.0f * 1000 );
			}
	
		}
	}

	public bool IsOpenResurrectionWaitAtRaid()
	{
		if( !EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			return false;
		}

		// The resurrection wait exists only in defender mode while resurrections remain.
		return m_raidResurrectionCount > 0 ? true : false;

	}

	public bool IsAliveAnyOneAtRaid()
	{
		bool result = false;

		RaidManager rm = EL_Singleton<RaidManager>.GetInstance();
		
		if( rm == null )
		{
			return result;
		}

		int num = rm.GetMemberAliveNum();

		// Returns false when no RaidManager exists, otherwise whether at least one member is
		// alive.
		return ( num > 0 );
	}

	// 蘇生待機に移行する
	void ChangeRaidResurrectionWait()
	{
		// Does nothing unless a resurrection wait is possible and this client is not already
		// waiting in one.
		if ( IsOpenResurrectionWaitAtRaid() == false )
		{
			return;
		}

		if ( IsRaidResurrectionWait() == true )
		{
			return;
		}

		RaidManager r = EL_Singleton<RaidManager>.GetInstance();

		if ( r != null )
		{
			
			int resurrectionCount = m_raidResurrectionCount;
			// After a reconnect, a positive count stored in PlayersStatus replaces the local one.
			// The flag is cleared so this applies only once.
			if ( m_isRaidReconnectForWaitForResurrection == true )
			{
				int count = EL_Singleton<PlayersStatus>.GetInstance().GetRaidResurreectionCount();

				if ( count > 0 )
				{
					resurrectionCount = count;
				}

				m_isRaidReconnectForWaitForResurrection = false;
			}

			// The die info goes to both the RaidManager and this client's own sync entry, and then
			// the party display and turn list mark this client as dead.
			r.SetDieInfo( m_raidDieCount, resurrectionCount );
			SetDieInfoToRaidSyncList( m_webSocket.GetMyID(), true, resurrectionCount );

			if ( m_webSocket != null )
			{	
				long myID = m_webSocket.GetMyID();
				m_partyManager.SetDie( myID );
				m_raidBattleTurnList.SetDie( myID );
				m_raidBattleTurnList.RefreshResurrectionCount();
			}

		}

	}

	/// <summary>
	/// 協力2Pのゲームオーバー中か?レイドの蘇生待機中か?
	/// </summary>
	bool IsResurrectionWaitAtRaidOrCoop2P()
	{
		GameManager g = EL_Singleton<GameManager>.GetInstance();


		// Covers two cases: a cooperative 2P game that is over, and a defender raid where this
		// client is waiting to be resurrected.
		if ( g.IsCoop2P() == true
			 && EL_Singleton<DeckManager>.GetInstance().IsGameOver() == true )
		{
			return true;
		}

		if ( g.IsDefender() == true
			 && IsRaidResurrectionWait() == true )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 蘇生待機中ならtrue
	/// </summary>
	bool IsRaidResurrectionWait()
	{
		if ( IsOpenResurrectionWaitAtRaid() == false )
		{
			return false;
		}


		RaidManager r = EL_Singleton<RaidManager>.GetInstance();

		if( r == null )
		{
			return false;
		}

		// If no member is alive, this is not treated as a resurrection wait, even when this client
		// has died.
		if ( IsAliveAnyOneAtRaid() == false )
		{
			return false;
		}
		
		RaidManager.RaidMemberCtrlData member = r.GetMyData();
		if( member == null )
		{
			return false;
		}

		return member.isDied;

	}

	//　リーダーを取得する
	long GetLeaderID()
	{
		// The leader is the member with the earliest loginTime, with this client as the start
		// value. Because the test is strict, a tie keeps the earlier candidate. Logged-out members
		// in the party list still count here.
		List<RaidBattleParty.MemberInfo> infos = m_partyManager.GetMemberList();

		long min = m_webSocket.LoginTime;
		long leaderId = m_webSocket.GetMyID();

		foreach( RaidBattleParty.MemberInfo item in infos )
		{
			if ( item.loginTime < min )
			{
				min = item.loginTime;
				leaderId = item.memberID;
			}
		}

		return leaderId;
	}

	public long GetLeaderIDWithoutLogOut()
	{
		// Works the same as GetLeaderID, but goes through the RaidManager's member data and skips
		// logged-out members.
		long min = m_webSocket.LoginTime;
		long leaderId = m_webSocket.GetMyID();

		foreach( RaidManager.RaidMemberCtrlData item in EL_Singleton<RaidManager>.I.MemberDataList )
		{

			if( item.isLogout == true )
			{
				continue;
			}

			if ( item.loginTime < min )
			{
				min = item.loginTime;
				leaderId = item.memberID;
			}
		}

		return leaderId;
	}

	// 自分がリーダーか
	public bool isLeader()
	{
		// Without a socket there is no own ID to compare, so this client is not the leader.
		if ( m_webSocket == null ) return false;

		if ( GetLeaderID() == m_webSocket.GetMyID() )
		{
			return true;
		}

		return false;
	}

	void  DisappearGenrePanel ()
	{
		for( int Index = 0; Index < m_genrePanelObj.Length; Index++ )
		{
			// Each panel slides off-screen to x = +1000, or to -1000 if it sits left of the
			// centre. A panel at exactly x = 0 goes right. Its button is disabled first so it
			// cannot be pressed while moving.
			float posX = 1.0f * 1000;
			m_genrePanelObj[ Index ].GetComponent<EX2D_Button>().ButtonEnable = false;

			if ( m_genrePanelObj[ Index ].transform.localPosition.x < 0 )
			{
				posX = -1.0f * 1000;
			}
			// Stopping any running tween first keeps an older move from competing with this one.
			iTween.Stop( m_genrePanelObj[ Index ].gameObject );
			iTween.MoveTo( m_genrePanelObj[ Index ].gameObject, 
				iTween.Hash(
					"x", posX,
					"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
					"easetype", iTween.EaseType.easeInOutQuart,
					"absoluteapply", true 
				) 
			);

		}
	}
	void  SetEnableGenrePanel ( bool isEnable )
	{
		for( int Index = 0; Index < m_genrePanelObj.Length; Index++ )
		{
			m_genrePanelObj[ Index ].GetComponent<EX2D_Button>().ButtonEnable = isEnable;
		}
	}

	public void ClearEnemyAttackData()
	{
		// The enemy attack queue is cleared only in defender and single 3D battles.
		if(gameMan.IsDefender() || gameMan.IsSingle3dBattle())
		{
			m_raidQue.ClearEnemyAttackData();
		}
	}


	// スタン中でなく、ステートIDが0以上ならステート変更シークエンスを始める
	bool CheckRaidEnemyStateChange()
	{

		// Any living stunned enemy blocks a state change. Otherwise a non-negative
		// m_nextEnemyStateID means a change is pending, and the state switches to EnemyChangeState
		// and returns true.
		gameMan = EL_Singleton<GameManager>.GetInstance();

		EnemyManager e = EL_Singleton<EnemyManager>.GetInstance();

		Enemy[] enemies = e.GetRaidEnemys();

		bool isStun = false;

		for ( int i = 0; i < enemies.Length; ++i )
		{
			if ( enemies[ i ].IsRaidEnemyDead() == true )	continue;

			isStun |= enemies[ i ].IsRaidEnemyStun();
		}

		if ( isStun ) return false;

		if( m_nextEnemyStateID >= 0 )
		{	

			SetState( State.EnemyChangeState );
			return true;
		}
		return false;
	}

	public bool CheckRaidEnemyStun( bool isReconnectInit = false )
	{

		// Every living enemy that is ready to stun gets stunned. If at least one does, effectTime
		// is reset, the enemy UI is hidden and the state switches to StunIn.
		EnemyManager e = EL_Singleton<EnemyManager>.GetInstance();

		bool isStun = false;

		Enemy[] enemies = e.GetRaidEnemys();

		for ( int i = 0; i < enemies.Length; ++i )
		{

			Enemy enemy = enemies[ i ];

			if ( enemy.IsRaidEnemyDead() == true )	continue;

			if ( enemy.IsRaidEnemyReadyToStun() == true )
			{

				if ( isReconnectInit == true )
				{
					// On a reconnect, the enemy's attribute is restored at once from the reconnect
					// data with the same index i, so that list must be in the same order as the
					// raid enemies.
					enemy.ChangeAttr( EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_enemyDataList[ i ].attr,
					                 0.0f );
				}

				RaidEnemyStatusStun( i, isReconnectInit );

				isStun = true;
			}
		}

		if ( isStun == true )
		{
			effectTime		= 0.0f;
			m_raidUI.SetActiveEnemyUI( false );

			SetState( State.StunIn );
		}

		return isStun;
	}

	void RaidEnemyStatusStun( int index, bool isReconnectInit = false )
	{
		// Stun setup applies only in defender mode. The same index selects the enemy in
		// EnemyManager.enemys and its UI.
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			EL_Singleton<EnemyManager>.GetInstance().enemys[ index ].SetupStun();
			m_raidUI.GetEnemyUI( index ).ClearStateBuff();
			(( RaidBattleUI )m_raidUI).SetStunMode( index, true, isReconnectInit );
		}
	}

	public void ShowAttackChanceTextAnimation()
	{
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			(( RaidBattleUI )m_raidUI).ShowAttackChanceTextAnimation();
		}
	}

	//レイド仕様
	public void RaidEnemyStunFinish( int index )
	{
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			(( RaidBattleUI )m_raidUI).SetStunMode( index, false, false );

			// When stun mode ends, the angry-mode timing for that enemy is checked.
			RaidCheckAngryModeTiming( index, false );
		}
	}

	public void ChangeEnemyAttr( int index, int attr, float _time )
	{
		m_raidUI.ChangeAttr( index, attr, _time );
	}

	public bool UpdateGenreSelectTimer()
	{
		// The countdown runs only when this client is the selector and the selector label is
		// hidden. It uses unscaled time, so Time.timeScale does not change it.
		if ( CheckSelectorMyself() == true
		     && m_raidBattleTurnList.IsHideGenreSelectorLabel() )
		{
			effectTime -= Time.unscaledDeltaTime;
			// The UI timer appears only under 6 seconds. For example, 6.5 shows nothing, 5.9
			// updates the display, and 0 or less picks the strongest genre automatically and
			// returns true.
			if ( effectTime < 6.0f )
			{
				if ( effectTime <= 0.0f )
				{
					DecideGenre( GetMostPowerGenreId() );
					return true;
				}
				else
				{
					(( RaidBattleUI )m_raidUI).UpdateGenreSelectTimer( effectTime );
				}
			}
		}

		return false;
	}

	// パーティメンバーにダメージ演出を表示する
	public void ShowMemberDamageEffect( float delaySec )
	{
		if ( m_partyManager != null )
		{
			m_partyManager.ShowDamageEffect( delaySec );
		}
	}

	//------------------------------------------------

	public void ShowMemberAll()
	{
		// These party wrappers all do nothing when m_partyManager is null.
		if ( m_partyManager != null )
		{
			m_partyManager.ShowMemberAll();
		}
	}

	public void HideMemberAll()
	{
		if ( m_partyManager != null )
		{
			m_partyManager.HideMemberAll();
		}
	}

	public void SetRaidMemberColor()
	{
		if ( m_partyManager != null )
		{
			m_partyManager.SetupMemberColor();
		}
	}

	public void SetRaidMemberRootTransform()
	{
		if ( m_partyManager != null )
		{
			m_partyManager.SetMemberTransformRoot();
		}
	}

	public void SetRaidMemberAnimationRate( float rate )
	{
		if ( m_partyManager != null )
		{
			m_partyManager.SetupDeltaTimeRate( rate );
		}
	}

	public void SetActiveRaidAvator( bool isActive )
	{
		if( m_partyManager != null )
		{
			m_partyManager.SetActiveAllAvator( isActive );
		}
	}

	/* クイズバトル戦線離脱 */
	public void RetireRaidBattle ()
	{
		// checkLogout stays true only when every member other than this client has logged out.
		bool checkLogout = true;

		foreach( RaidManager.RaidMemberCtrlData item in EL_Singleton<RaidManager>.GetInstance().MemberDataList )
		{
			if ( item.isMe == true || item.isLogout == true )
			{
				continue;
			}

			checkLogout = false;
			break;
		}

		// 他に誰もいない場合
		if ( checkLogout == true )
		{
			// When this client is the last one present, the close data is marked as not cleared
			// and the room is closed before the battle log is sent.
			if ( EL_Singleton<RaidLogManager>.GetInstance() != null )
			{
				EL_Singleton<RaidLogManager>.GetInstance().m_closeData.isClear = false;
			}

			NetworkRequestManager.GetInstance().RequestRaidCloseRoom( OnRaidRetireFinishComplete );
		}
		else
		{
			CallRetireBattleLog();
		}
	}


	//　レイドから撤退選択完了
	void OnRaidRetireFinishComplete( int result, RaidCloseRoomData _data )
	{
		if( result < 0 )
		{
			// A negative result opens a retry dialog. Choosing yes repeats the same close request
			// with this same callback. Any other choice detaches the socket handlers, closes the
			// socket, releases all work and moves to the FATAL scene.
			DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_TITLE, result, ( int _ret ) =>
			{
			    if ( _ret == DialogManager.RESULT_YES )
			    {
			    	NetworkRequestManager.GetInstance().RequestRaidCloseRoom( OnRaidRetireFinishComplete );
			    }
			    else
			    {
			    	m_webSocket.HeartbeatDisconnected = null;
			    	m_webSocket.SetWSClosed( (int _code ) => { });
					m_webSocket.Close();
					WorkManager.GetInstance().ReleaseAllWorks();
			    	GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
			    }
			} );
			
			// The dialog is moved to DialogPosition after it is opened.
			DialogManager.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
		}
		else
		{
			CallRetireBattleLog();
		}
	}

	void CallRetireBattleLog()
	{
		// The battle log is sent with a false flag, this player's quiz log, empty strings, zero
		// and an empty list. Completion is handled by OnCompleteGameOverBattleSend.
		NetworkRequestManager.GetInstance().requestBattleLogSendResult(  false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList ( 0 ),
		                                                                 new NetworkRequestManager.BattleLogSendDelegate( OnCompleteGameOverBattleSend )  );
	}

	public void CloseRaidMemberSkillDialog()
	{
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			m_raidUI.CloseSkillText();
		}
	}

	public void HideAnswerWindow()
	{
		if( AnswerWindow != null )
		{
			AnswerWindow.SetActive( false );
		}
	}

	public void ShowAnswerWindow()
	{
		if( AnswerWindow != null )
		{
			AnswerWindow.SetActive( true );
		}
	}

	public bool IsAllReadyShowSelector()
	{
		return m_isAllReadyShowSelector;
	}
	
	/// <summary>
	/// 敵の同期情報を送信する
	/// </summary>
	void SendSyncEnemyInfo( bool isForDieSync = false )
	{

		// Nothing is sent while the socket is missing or not connected.
		if ( m_webSocket == null || m_webSocket.IsConnect() == false )
		{
			return;
		}

		if ( state == State.Attack ||  state == State.EnemyDamage )
		{
			// これらのステート中は敵が生きているかを判定するのには向いていない
			return;
		}


		List<RaidEnemySyncData> list = new List<RaidEnemySyncData>();
		
		foreach( Enemy enemy in EL_Singleton<EnemyManager>.I.GetRaidEnemys() )
		{
			RaidEnemySyncData enemyData = new RaidEnemySyncData();
			enemyData.HP = enemy.GetHP();
			enemyData.CurrentTurn = enemy.param.currentTurn;
			enemyData.StunValue = enemy.GetStun();
			// Ailment is always sent as 0, and the dead flag is sent as 1 or 0.
			enemyData.Ailment = 0;
			enemyData.DidEnemyDead = enemy.DidRaidDeadProduct ? 1 : 0;
			// Every enemy entry carries the same StateID, taken from the shared
			// m_nextEnemyStateID.
			enemyData.StateID = m_nextEnemyStateID;

			list.Add( enemyData );
		}

		// 通常
		if ( isForDieSync == false )
		{
			// isForDieSync picks the socket message: the normal sync, or the one used for the
			// death sequence.
			m_webSocket.SendSyncEnemyInfo( list.ToArray() );
		}

		// 死亡演出用
		else
		{
			m_webSocket.SendSyncEnemyInfoForDieSync( list.ToArray() );
		}
		
	}

	// ターンエンド時に敵の情報を送られてきたものに更新
	// リーダー以外が使う
	void SyncRaidEnemyData( RaidEnemySyncData [] enemyDataList, bool isSetNextEnemyState = true )
	{
		// Received entries are matched to local raid enemies by index, so both lists must be in
		// the same order and the local list at least as long.
		Enemy [] enemies = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

		for ( int i = 0; i < enemyDataList.Length; ++i )
		{
			RaidEnemySyncData enemyData = enemyDataList[ i ];
			Enemy enemy = enemies[ i ];

			// HP更新
			int enemyHp = enemy.GetHP();
			if ( enemyData.HP != enemyHp )
			{
				enemy.SetHP( enemyData.HP );

				// An enemy going from 0 or less HP back to a positive value is put back into Idle.
				if ( enemyHp <= 0 && enemyData.HP > 0 )
				{
					// 死んだ敵が蘇生したら待機ステートへ
					enemy.SetState( Enemy.State.Idle );
				}
			}

			if ( enemyData.CurrentTurn != enemy.param.currentTurn )
			{
				enemy.param.currentTurn = enemyData.CurrentTurn;
			}

			if ( enemyData.StunValue != enemy.GetStun() )
			{
				enemy.UpdateStun( enemyData.StunValue );
			}

			if ( isSetNextEnemyState )
			{
				// Written on every iteration, so the last entry's StateID remains. The sender puts
				// the same ID in every entry.
				m_nextEnemyStateID = enemyData.StateID;
			}
		}
	}

	bool IsFinishSyncEnd()
	{
		// True when every non-leader entry has isFinish set. An empty list also gives true.
		foreach( KeyValuePair<long, RaidMemberSyncData> item in m_raidSyncList )
		{

			if( item.Key == EL_Singleton<QuizManager>.GetInstance().GetLeaderID() )
			{
				continue;
			}

			if ( item.Value.isFinish == false )
			{
				return false;
			}
 
		}

		return true;
	}

	public void KillMemberNotFinishSyncEnd()
	{
		// Like IsFinishSyncEnd, the leader is skipped, and each non-leader still missing isFinish
		// is kicked.
		foreach( KeyValuePair<long, RaidMemberSyncData> item in m_raidSyncList )
		{
			if ( item.Key == EL_Singleton<QuizManager>.GetInstance().GetLeaderID() )
			{
				continue;
			}

			if ( item.Value.isFinish == false )
			{
				m_webSocket.SendKillMember( item.Key );
			}
		}
	}

	public void UpdateRaidEnemyTurn(  int index )
	{
		Enemy [] enemies = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

		// Refreshes one enemy's attack timer and its remaining state-buff turns from that enemy's
		// current data.
		m_raidUI.SetAttackTimer( index , enemies[ index ].param.currentTurn );

		m_raidUI.GetEnemyUI( index ).SetStateBuffTurn( enemies[ index ].GetCurStateRestTurn( true ) );
	}


	public bool isContainReconnectMemberList( long memberID )
	{
		// A linear search; true if any queued reconnect login has this member ID.
		foreach( RaidBattleQueue.CommandDataLogin item in m_reconnectList )
		{
			if ( item.memberID == memberID )
			{
				return true;
			}
		}

		return false;
	}

	void ShowRaidSelectedAnswer( int answerNo )
	{
		// Quiz types without their own case fall through to the four-answer handling.
		Quiz.Type eQuizType = ( Quiz.Type )GetCurrentQuizType();

		switch ( eQuizType )
		{
		case Quiz.Type.JudgeGroup:
			ShowRaidSelectedAnswer_JudgeGroup( answerNo );
			break;
		case Quiz.Type.SpotPicture:
			// For spot-picture quizzes, the chosen position is read from the question and passed
			// along with the answer number.
			Vector2 pos = (( Quiz.SpotPicture )m_question).GetSelectPosition();
			ShowRaidSelectedAnswer_SpotPicture( answerNo, pos.x,pos.y );
			break;
		case Quiz.Type.Answers4:
		default:
			ShowRaidSelectedAnswer_Answer4( answerNo );
			break;
		}
	}

	private void ShowRaidSelectedAnswer_Answer4 ( int answerNo )
	{
		// answerNo indexes these name arrays, so it must be in the range 0 to 3.
		string[] answerObjName = new string[] { "Answer1", "Answer2", "Answer3", "Answer4" };
		string[] answerNumberObjName = new string[] { "AnswerNumber1", "AnswerNumber2", "AnswerNumber3", "AnswerNumber4" };

		// 左側の選択エフェクト
		Transform target = Utils.TransformFind( AnswerWindow.transform, answerNumberObjName[ answerNo ] );
		// The left glow is parented under the chosen answer number and reset before it is scaled
		// to 1.4.
		raidAnswerGlowLeft = (GameObject)Instantiate( UnityEngine.Resources.Load( "Prefabs/Battle/RaidBattle/RaidSelectedAnswerLeft" ) );
		raidAnswerGlowLeft.transform.parent = target;
		Utils.InitTransform( raidAnswerGlowLeft.transform );
		raidAnswerGlowLeft.transform.localScale = Vector3.one * 1.4f;
		
		// 右側の選択エフェクト
		Transform answerTarget = Utils.TransformFind( AnswerWindow.transform, answerObjName[ answerNo ] );

		raidAnswerGlowRight = (GameObject)Instantiate( UnityEngine.Resources.Load( "Prefabs/Battle/RaidBattle/RaidSelectedAnswerRight" ) );
		raidAnswerGlowRight.transform.parent = answerTarget;
		Utils.InitTransform( raidAnswerGlowRight.transform );
		// The right glow sits under the chosen answer object, at x taken from
		// NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y and z -1.
		raidAnswerGlowRight.transform.localPosition = new Vector3( NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y, 0.0f, -1.0f );
		
		// 他の番号を暗くする
		for ( int i = 0; i < 4; ++i )
		{
			Transform trm = Utils.TransformFind( AnswerWindow.transform, answerNumberObjName[ i ] );

			if ( i != answerNo )
			{
				// ナンバーを暗くする
				exSprite sprite = trm.GetComponent<exSprite>();
				// The other numbers are tinted to 0.4 grey, and Commit applies the color to the
				// sprite.
				sprite.color = new Color( 0.4f, 0.4f, 0.4f );
				sprite.Commit();
			}
		}
		//--------------------------------------------------
		iTween.ScaleTo( target.gameObject, 
		               iTween.Hash(
			"x", 1.0f,
			"y", 1.0f,
			"islocal", true,
			"time", PANEL_SELECT_ACT_INTERVAL,
			"easetype", iTween.EaseType.easeOutQuad,
			"absoluteapply", true
		)
		);

		// After the chosen number scales back to 1, the answer is shown under this client's own ID
		// with the recorded answer time.
		ShowRaidAnswer( m_webSocket.GetMyID(), answerNo, m_raidAnswerTime );
	}

	private void ShowRaidSelectedAnswer_JudgeGroup ( int answerNo )

	{
		GameObject effectPrefab = (GameObject)Resources.Load( "Prefabs/Battle/RaidBattle/Quiz/RaidJudgeGroupSelectedEffect" );
		string[] answerObjName = new string[] { "Answer1", "Answer2", "Answer3", "Answer4" };

		int choicesCount = currentQuiz.GetChoicesCount();
		var judgeGroupQuiz = m_question as Quiz.JudgeGroup;
		// The array is created only on the first call, sized to that question's choice count, and
		// is reused afterwards.
		if( m_raidAnswerGlowEffectObjs == null ) { m_raidAnswerGlowEffectObjs = new GameObject[ choicesCount ]; }

		GameObject obj = null;
		// Every choice gets an effect, has its arrow hidden and has its position locked, not just
		// the selected one. answerNo is used only in the final call.
		for( int Index = 0; Index < choicesCount; Index++ )
		{
			obj = ( GameObject )Instantiate( effectPrefab );
			
			Transform target = Utils.TransformFind( m_question.transform, answerObjName[ Index ] );
			Transform trans  = obj.transform;
			trans.parent = target;
			trans.localPosition = Vector3.back;
			trans.localScale = Vector3.one;
			
			m_raidAnswerGlowEffectObjs[ Index ] = obj;
			
			JudgeGroupPrefabs prefabObj = judgeGroupQuiz.m_judgeGroupPrefabs;
			// 矢印を非表示にする
			prefabObj.SetActiveChoiceObjArrow( Index, false );
			
			// 選択肢の位置を固定する
			prefabObj.SetSoftPositionLocked( Index );
		}
		
		// Shows the chosen answer under this client's own ID with the recorded answer time.
		ShowRaidAnswer( m_webSocket.GetMyID(), answerNo, m_raidAnswerTime );
	}

	private void ShowRaidSelectedAnswer_SpotPicture( int answerNo, float positionX, float positionY )
	{
		ShowRaidAnswer_SpotPicture( m_webSocket.GetMyID(), answerNo, positionX, positionY, m_raidAnswerTime );
	}
	
	void ResetRaidSelectedAnswer()
	{
		// Spot-picture quizzes need no reset here, and any other type uses the four-answer reset.
		Quiz.Type eQuizType = ( Quiz.Type )GetCurrentQuizType();

		switch ( eQuizType )
		{
		case Quiz.Type.JudgeGroup:
			ResetRaidSelectedAnswer_JudgeGroup();
			break;
		case Quiz.Type.SpotPicture:
			// 何もしない
			break;
		case Quiz.Type.Answers4:
		default:
			ResetRaidSelectedAnswer_Answer4();
			break;
		}
	}
}
