/*
 * Part of the quiz manager that applies raid multiplayer commands and plays raid skill sequences.
 * It drains the asynchronous raid command queue, handling logins, reconnects, logouts and
 * continues, and puts back commands whose member still has a pending party attack so that the
 * attack is handled first. It also tracks which member holds the genre-selection turn, polls and
 * times out member answers, and builds the damage list for a normal or tutorial attack.
 * Panel-change and member special skills run as coroutines that move the camera, fade the screen
 * and show the skill text, then set an end flag when the effect is finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using TypeData    = QuizData.TypeData;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// スキル使用や、ひるみなどにより通常のログインセットタイミングを延長させた場合、ログインセットを優先させる
	/// </summary>
	void CheckRaidAsyncCommand(bool chkLogin = true)
	{
		// Deferred commands are gathered here and re-queued only after the loop; re-queuing inside
		// the loop would dequeue them again in the same pass and never finish.
		Queue<RaidBattleQueue.CommandData> tmpQueue = new Queue<RaidBattleQueue.CommandData>(); // 退避済みコマンドキュー
		RaidBattleQueue.CommandData data = null;
		
		
		// 非同期キューにコマンドが残っていたらループ
		while((data = m_raidQue.DequeAsyncData())!=null){
			// Stays true for every command that is consumed now; only deferred commands set it
			// false and are kept for a later pass.
			bool isEnque = true;
			switch((RaidBattleQueue.CommandType)data.type) {
				// Reconnect commands are consumed and dropped without any effect.
				case RaidBattleQueue.CommandType.Reconnect:
				{
					// 既存メンバーの再接続は処理しない
					break;
				}
				
				// Login and client-reconnect are deferred while this member still has an attack in
				// the party attack list, or when the caller passes chkLogin as false.
				case RaidBattleQueue.CommandType.Login:
				case RaidBattleQueue.CommandType.ClientReconnect:
				{
					//スキル攻撃の同一メンバーのを優先させるには、一度キューを捨てる
					if (CheckAttackLatency(data.memberID) || !chkLogin) {
						isEnque = false;
						break;
					}
					
					// The foreach below removes an older reconnect entry for the same member and
					// breaks straight away, because changing the list during a foreach is only
					// valid if the loop stops; the new login data then replaces it.
					bool isAdd = true;
					RaidBattleQueue.CommandDataLogin loginData = (RaidBattleQueue.CommandDataLogin)data;
					foreach(RaidBattleQueue.CommandDataLogin itm in m_reconnectList) {
						if(itm.memberID == loginData.memberID) {
							m_reconnectList.Remove(itm);
							break;
						}
					}
					if (isAdd) {
						m_reconnectList.Add(loginData);
						//LogManagerが存在しなければ、中止
						if(EL_Singleton<RaidLogManager>.GetInstance() != null) {
							//ログ
							RaidLogManager.HistoryData history = new RaidLogManager.HistoryData();
							// The history entry records the joining member's player number and the
							// current leader's player number, matched by member ID in the raid
							// member list.
							history.isLogin = true;
							foreach (RaidManager.RaidMemberCtrlData m in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
								if (m.memberID == loginData.memberID) {
									//参加メンバーを記録
									history.plNo = m.playerNo;
								}
							}
							//リーダーを記録
							foreach (RaidManager.RaidMemberCtrlData m in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
								if (m.memberID == GetLeaderID()) {
									history.leaderNo = m.playerNo;
								}
							}
							
							//リストにセット
							EL_Singleton<RaidLogManager>.GetInstance().m_historyData.Add(history);
						}
					}
					break;
				}
				// A deferred logout still removes the member's reconnect entry below, so only
				// LogoutMember itself waits for the pending attack to be handled.
				case RaidBattleQueue.CommandType.Logout:
				{	
					//スキル攻撃の同一メンバーのを優先させるには、一度キューを捨てる
					if (CheckAttackLatency(data.memberID)) {
						isEnque = false;
					} else {
						LogoutMember(data.memberID);
					}
					
					foreach(RaidBattleQueue.CommandDataLogin itm in m_reconnectList) {
						if(itm.memberID == data.memberID) {
							m_reconnectList.Remove(itm);
							break;
						}
					}
					break;
				}
				case RaidBattleQueue.CommandType.Continue:
				{
					//死亡メンバーなら、復活・自動回復を優先させる
					DeckManager manager = EL_Singleton<DeckManager>.GetInstance();
					// Recovery and resurrection from another member's continue are skipped only
					// while the local game is over and a raid resurrection is still pending; the
					// member's continue is always passed to the party manager.
					if(!(manager.IsGameOver() && this.IsRaidResurrectionWait())) {
						manager.SetRaidRecoverAndResurrectionByOtherContinue();
						manager.OnCompleteResurrectionAll();
					}
					
					m_partyManager.SetContinue(data.memberID, () => { EL_Singleton<DeckManager>.GetInstance().SetRaidMemberContinue(); });
					break;
				}
			}
			
			//正しい処理順にするため、isEnqueがfalseの場合、処理が遅い非同期キューに一時移動し、後で非同期キューに戻す
			if(!isEnque) {
				// The deferred command goes back to the async queue after the loop, in the same
				// order it was taken out.
				tmpQueue.Enqueue(data);
			}
		}
		
		//退避させていたキューを戻す
		foreach(RaidBattleQueue.CommandData tmpData in tmpQueue) {
			m_raidQue.EnqueAsync(tmpData);
		}
	}
	
	/// <summary>
	/// 攻撃Stackが存在すれば、遅く処理させるために処理を止められるかどうか
	/// </summary>
	/// <returns><c>true</c>, if attack latency was checked, <c>false</c> otherwise.</returns>
	/// <param name="memberID">Member I.</param>
	private bool CheckAttackLatency(long memberID) {
		// True when any entry in the pending party attack list belongs to this member; used to
		// hold back that member's login or logout until the attack has been processed.
		foreach(var data in m_raidQue.GetPartyAttackList()) {
			if (data.memberID == memberID) return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// ルーム閉鎖イベントのコールバックを受け取った時の処理
	/// </summary>
	/// <param name="_result">応答成否</param>
	/// <param name="_data">応答データ</param>
	void OnRoomCloseComplete(int _result, RaidCloseRoomData _data)
	{
		// A negative result opens a retry dialog whose retry sends the close-room request again
		// with this same callback, so a repeated failure shows the dialog again.
		if (_result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				(int)DialogManager.NetMode.RETRY,
				_result,
				(_ret) => NetworkRequestManager.GetInstance().RequestRaidCloseRoom(OnRoomCloseComplete),
				0);
			// When the local player is the defender, the dialog is moved to DialogPosition.
			if( gameMan.IsDefender())
			{
				EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
			}
		} else {
			// On success the room-closed message is sent, the battle is finished and the state
			// switches to Win, with effectTime set to 2.0 seconds.
			m_webSocket.SendRoomClosed();
			
			FinishRaidBattle();
			
			SetState(State.Win);
			effectTime = 2.0f;
		}
	}
	
	/// <summary>
	/// Shoutを表示する
	/// </summary>
	void BootEmotion(RaidBattleQueue.CommandDataShout _shoutData)
	{
		
		// Returns -1 for an unknown or logged-out member, so a shout from such a member shows
		// nothing.
		int r = GetPlayerNoFromMemberID(_shoutData.memberID);
		if (r >= 0) {
			((RaidBattleUI)m_raidUI).SetShout(r, _shoutData.emoType);
		}
	}
	
	/// <summary>
	/// Shoutを表示する(絵文字複数版)
	/// </summary>
	void BootNewShout(RaidBattleQueue.CommandDataNewShout shoutData) {
		int r = GetPlayerNoFromMemberID(shoutData.memberID);
		if (r >= 0) {
			((RaidBattleUI)m_raidUI).SetShoutNew(r, shoutData.shoutID, shoutData.shoutType);
		}
	}
	
	/// <summary>
	/// Returns the first member whose turnNo matches, or null when no member holds that turn.
	/// </summary>
	RaidManager.RaidMemberCtrlData GetSelectorData(int _turnNo)
	{
		// ジャンル選択権執行者（思考者）を取得
		foreach (RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			if (data.turnNo == _turnNo) {
				return data;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Finds the member holding m_genreSelectNo and walks forward through the list, wrapping to
	/// index 0, giving the turn to the first member who is the local player, or who is not logged
	/// out, is in the web socket member list, has a sync entry and is not dead. If no member holds
	/// the current turn, nothing changes.
	/// </summary>
	void NextGenreSelecter()
	{
		List<RaidManager.RaidMemberCtrlData> list = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		for(int i=0; i<list.Count; i++) {
			if(list[i].turnNo == m_genreSelectNo) {
				for(int n=i+1 ; n!=i ; n++) {
					if(n>=list.Count) {
						n = 0;
					}
					if(list[n].isMe) {
						m_genreSelectNo = list[n].turnNo;
						break;
					} else if(!list[n].isLogout && EL_Singleton<RaidManager>.GetInstance().IsIncludeWebSocketMemberList(list[n].memberID) && m_raidSyncList.ContainsKey(list[n].memberID) && m_raidSyncList[list[n].memberID].isDied == false) {
						m_genreSelectNo = list[n].turnNo;
						break;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Logged-out members are skipped, so -1 means either not found or logged out.
	/// </summary>
	int GetPlayerNoFromMemberID(long _memberID)
	{
		foreach (RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			if (data.memberID == _memberID && !data.isLogout) {
				return data.playerNo;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// 現在のMemberID
	/// </summary>
	/// <returns>The turn no from member I.</returns>
	/// <param name="_memberID">Member I.</param>
	int GetTurnNoFromMemberID(long _memberID)
	{
		// Unlike GetPlayerNoFromMemberID, this also matches logged-out members.
		foreach (RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			if (data.memberID == _memberID) {
				return data.turnNo;
			}
		}
		
		return -1;
	}
	
	//メンバーのgenreNoをポーリング
	int pollingGenreSelect()
	{
		return m_raidGenreNo;
	}
	
	//メンバーの回答状態をポーリング 1：生成可能  -1：未受信が存在
	int pollingMemberAnswer()
	{
		// Dead members are skipped; any living member still at answerNo -1 gives -1. An empty sync
		// list gives 1.
		foreach(RaidMemberSyncData value in m_raidSyncList.Values)
		{
			if(value.isDied) { continue; }
			
			if(value.answerData.answerNo == -1) {
				return -1;	// 受信待ちがまだあるのでスルー
			}
		}
		return 1;
	}
	
	//受信待ちメンバーを死亡させるIDを送信
	public void KillMemberNotSelectGenreSelector()
	{
		// The kill is sent only when another member holds the selection turn; the local player
		// never sends a kill for itself here.
		if(!CheckSelectorMyself()) {
			m_webSocket.SendKillMember(GetSelectorData(m_genreSelectNo).memberID, true);
		}
	}
	
	public void KillMemberNotAnswer(float killMemberTimeLimit)
	{
		RaidManager manager = EL_Singleton<RaidManager>.GetInstance();
		// Unscaled time keeps counting while the time scale is changed. Example: with a limit of
		// 10, a last receive at 95 and now at 100, 100 - 95 = 5 < 10, so the member is spared.
		float currentTime = Time.unscaledTime;	// 経過時間をポーズしても時間をキープしておく
        
		foreach(KeyValuePair<long, RaidMemberSyncData> value in m_raidSyncList) {
			long memberID = value.Key;
			
			// 最終受信から猶予時間が未経過ならスキップ
			if(manager != null) {
				// When the raid manager or the member record is missing, the grace check is
				// skipped and a kill is sent if the member has not answered.
				var memberData = manager.SearchMemberDataByID(memberID);
				if(memberData != null) {
					if(currentTime - memberData.lastRecvTime < killMemberTimeLimit) {
						continue;
					}

				}
			}
			
			// Dead members are not skipped here, unlike in pollingMemberAnswer, so any sync entry
			// still at answerNo -1 after its grace time is sent a kill.
			if(value.Value.answerData.answerNo == -1) {
                m_webSocket.SendKillMember(memberID, true);
			}
		}
	}
	
	void LogoutMember(long _memberID)
	{
		// The member's avatar, sync entry and turn-list slot are cleared first. Because the sync
		// entry is gone, NextGenreSelecter can no longer pick this member.
		m_partyManager.DelUser(_memberID);
		
		if(m_raidSyncList.ContainsKey(_memberID)) {
			m_raidSyncList.Remove(_memberID);
		}
		
		m_raidBattleTurnList.SetDie(_memberID);
		
		foreach(RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			if(data.memberID == _memberID) {
				// isLogout is set before the turn is passed on, so the search in NextGenreSelecter
				// skips this member unless it is the local player.
				data.isLogout = true;
				
				if (m_genreSelectNo == data.turnNo) {
					// 選択権執行中なら、次のユーザに選択権を回す
					if (state == State.GenreSelect || state == State.SpecialSkillDialog) {
						// The selection turn moves on only during GenreSelect or
						// SpecialSkillDialog. The turn list is then closed and shown again for the
						// new selector, and the shout UI is force-closed if the new selector is
						// the local player.
						NextGenreSelecter();
						if (CheckSelectorMyself()) {
							((RaidBattleUI)this.m_raidUI).ForceCloseEmo();
						}
						this.m_raidBattleTurnList.close();
						this.m_raidBattleTurnList.show(GetSelectorData(m_genreSelectNo).memberID, false);
					}
				}
			}
		}
		
		// Removes at most one reconnect entry for this member.
		for(int i=0; i<m_reconnectList.Count; i++) {
			if(m_reconnectList[i].memberID == _memberID) {
				m_reconnectList.RemoveAt(i);
				break;
			}
		}
		
		//ログがあれば追加  クエストログ実装時に使用
		if(EL_Singleton<RaidLogManager>.GetInstance() != null) {
			//ログ
			RaidLogManager.HistoryData history = new RaidLogManager.HistoryData();
			// A logout history entry is built the same way as a login entry; the player number is
			// still found because these loops do not filter on isLogout.
			history.isLogin = false;
			foreach (RaidManager.RaidMemberCtrlData m in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
				if (m.memberID == _memberID) {
					//参加メンバーを記録
					history.plNo = m.playerNo;
				}
			}
			//リーダーを記録
			foreach (RaidManager.RaidMemberCtrlData m in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
				if (m.memberID == GetLeaderID()) {
					history.leaderNo = m.playerNo;
				}
			}
			
			//リストにセット
			EL_Singleton<RaidLogManager>.GetInstance().m_historyData.Add(history);
		}
		
		// リザレクション残り回数の更新
		this.m_raidBattleTurnList.RefreshResurrectionCount();
	}
	
	public	bool	DebugIsRaidSelector()
	{
		return CheckSelectorMyself();
	}
	
	/// <summary>
	/// False when no member holds the current turn or there is no web socket; otherwise compares
	/// the selector's member ID with the local ID.
	/// </summary>
	public	bool	CheckSelectorMyself()
	{
		if(GetSelectorData(m_genreSelectNo) == null || m_webSocket == null) {
			return false;
		}
		
		return (GetSelectorData(m_genreSelectNo).memberID == m_webSocket.GetMyID());
	}
	
	/// <summary>
	/// Builds the attack damage list for a normal attack, taking the combo count from the quest
	/// manager as the simulator input.
	/// </summary>
	private	List<RaidDamageInfo>		RaidGetAttackDamages()
	{
		List<RaidDamageInfo>	info = new List<RaidDamageInfo>();

		int spPanelstunValue = 0;
		var quizMgr = EL_Singleton<QuizManager>.GetInstance();
		var quizData = quizMgr.currentQuiz;
		if (quizData != null && quizMgr.IsCorrectQuestion ) {
			var stypes = quizData.spPanelTypes;
			// A NumChainUp special panel on a correctly answered question adds its ratio value to
			// the combo count.
			if (stypes.Contains((int) SPPANELTYPE.NumChainUp)) {
				quizData.spPanelRatioValueDic.TryGetValue((int) SPPANELTYPE.NumChainUp, out spPanelstunValue);
			}
		}


		int wakeUpStun = 1;
		// With the ChainStun field buff, both the +1 wake-up stun and the panel bonus are removed.
		// Example: combo 3 with a NumChainUp value of 2 gives 3 + 1 + 2 = 6 without the buff, and
		// 3 + 0 + 0 = 3 with it.
		if(m_fieldBuffMgr.IsExistsFieldBuff(FieldBuff.BuffType.ChainStun)) {
			wakeUpStun = 0;
			spPanelstunValue = 0;
		}

		int comboNum = EL_Singleton<QuestManager>.GetInstance().comboNum +  wakeUpStun + spPanelstunValue;
		
		RaidDamageSimulator dmgSimulator = new RaidDamageSimulator();
		// The first argument is true only for an Excellent answer time; the element comes from the
		// current quiz.
		RaidDamageSimulator.Damage[] raidDamageInfo = dmgSimulator.SimulateAttack((timeState == TimeState.Excellent),
		                                                                          										comboNum,	//太鼓スキルで使用している値を流用
		                                                                                                        currentQuiz.attr);
		
		foreach(RaidDamageSimulator.Damage damageInfo in raidDamageInfo) {
			RaidDamageInfo tmpInfo = new RaidDamageInfo();
			tmpInfo.attr = damageInfo.attr;
			tmpInfo.damage = damageInfo.damage;
			// Stun and type are always set to 1, and the critical flag is sent as 1 or 0.
			tmpInfo.stun = 1;	//固定
			tmpInfo.type = 1;	//固定
			tmpInfo.card_id = damageInfo.card_id;
            tmpInfo.partsID = damageInfo.partsId;
			tmpInfo.enemyID = damageInfo.enemyId;
			tmpInfo.damageUpRate = damageInfo.damageUpRate;
			tmpInfo.damageUpValue = damageInfo.damageUpValue;
			tmpInfo.isCritical = damageInfo.isCritical ? 1 : 0;
			
			info.Add(tmpInfo);
		}
		
		return info;
	}
	
	/// <summary>
	/// クエスト進行レベルが、ナビチュートリアル中の場合の攻撃ダメージ計算
	/// </summary>
	/// <returns>The raid get tutorial navi attack damages.</returns>
	private	List<RaidDamageInfo> RaidGetTutorialNaviAttackDamages()
	{
		// The tutorial simulation takes the quiz count in place of a combo, and its result copies
		// no part, damage-up or critical fields.
		List<RaidDamageInfo>	info = new List<RaidDamageInfo>();
		
		RaidDamageSimulator dmgSimulator = new RaidDamageSimulator();
		RaidDamageSimulator.Damage[] raidDamageInfo = dmgSimulator.SimulateTutorialNaviAttack(QuizNum, currentQuiz.attr);
		
		foreach(RaidDamageSimulator.Damage damageInfo in raidDamageInfo) {
			RaidDamageInfo tmpInfo = new RaidDamageInfo();
			tmpInfo.attr = damageInfo.attr;
			tmpInfo.damage = damageInfo.damage;
			tmpInfo.enemyID = damageInfo.enemyId;
			tmpInfo.stun = 1;	//固定
			tmpInfo.type = 1;	//固定
			tmpInfo.card_id = damageInfo.card_id;
			
			info.Add(tmpInfo);
		}
		
		return info;
	}
	
	private	void	PlayRaidPanelChangeAnim()
	{
		StartCoroutine("RaidPanelChangeCtrl");
	}
	
	/// <summary>
	/// Runs the panel-change skill for the first entry in m_raidPanelChange, hiding the enemy UI
	/// behind a fade while the camera turns to the caster, and sets m_isRaidPanelChangeEnd when
	/// done.
	/// </summary>
	private System.Collections.IEnumerator RaidPanelChangeCtrl()
	{
		// Cleared at the start so that SendEffectiveMemberSS later in this sequence sends this
		// skill's result.
		m_isSentEffectiveMemberSS = false;
		
		// ボール移動演出中にフェードアウトさせて、動きにくくしておく🙀
		EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU,
		                                                 PANEL_SELECT_ACT_INTERVAL,
		                                                 Color.black);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU,
		                                                PANEL_SELECT_ACT_INTERVAL,
		                                                Color.black);
		
		m_raidUI.SetActiveEnemyUI(false);
		
		long targetMemberID = this.m_raidPanelChange[0].memberID;
		
		// 表示系カウントを進めておく
		RaidIncrementAssistPoint(targetMemberID);
		
		RaidStartAvatarSpSkillEffect(targetMemberID);
		
		// スキル演出開始
		RaidSkillSpecialPanelData spPanelData = this.m_raidPanelChange[0].spPanelData;
		// Special-panel skills get a name chosen by their skill type; other panel changes are
		// named by their change type, with attribute shuffle named separately.
		string skillName = string.Empty;
		// スペシャルパネル系スキルはスペシャルパネル系のスキル名を設定し、
		// それ以外のパネル変更系スキルは共通のスキル名を使う
		if(spPanelData != null){

			switch(spPanelData.skillDataType) {
			case SkillData.Type.UnifiedSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_UNIFIED_SPECIAL_PANEL");
				break;
			case SkillData.Type.MultiAttrSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_MULTI_ATTR_SPECIAL_PANEL");
				break;
			case SkillData.Type.SingleAttrSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_SINGLE_ATTR_SPECIAL_PANEL");
				break;
			default:
				skillName = GameString.GetString("RAID_SS_NAME_SPECIAL_PANEL");
				break;
			}
		}else{
			switch(m_raidPanelChange[0].data.type) {
			case RaidPanelChangeData.Type.AttrShuffle:
				skillName = GameString.GetString("RAID_SS_NAME_SHUFFLE_PANEL");
				break;
			default:
				skillName = GameString.GetString("RAID_SS_NAME_PANEL_CHANGE");
				break;
			}
		}
		// After 0.9 seconds the ball effect starts; its completion calls OnRaidPanelChangeComplete
		// by name, which applies the panel change.
		m_raidUI.OpenSkillText(skillName, 0.0f);
		// 特殊パネルスキル演出
		yield return new WaitForSeconds(0.9f);
		// エフェクフト再生
		this.ChangePanelAnimation("OnRaidPanelChangeComplete");
		
		// 🐙🐙🐙特殊パネル変更結果メッセージ追加🐙🐙🐙
		SendEffectiveMemberSS();
		
		// The camera is reset while the screen is faded out, and the enemy UI returns before the
		// fade-in.
		yield return new WaitForSeconds(1.0f);
		// スキル演出終了
		m_raidUI.CloseSkillText();
		
		// ボール移動演出中にフェードアウトさせて、動きにくくしておく🙀
		EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU,
		                                                 PANEL_SELECT_ACT_INTERVAL,
		                                                 Color.black);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		
		// カメラ戻す
		m_raidCameraController.SetBasePosition(Vector3.zero);
		m_raidCameraController.SetBaseRotation(Quaternion.identity);
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, true, CameraAnimationCtrl.BlendType.Immediate, 0.0f, null, null);
		
		m_raidUI.SetActiveEnemyUI(true);
		
		EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU,
		                                                PANEL_SELECT_ACT_INTERVAL,
		                                                Color.black);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		
		// スキル終了
		m_isRaidPanelChangeEnd = true;
	}
	
	/// <summary>
	/// Plays the caster's special-skill motion and points the skill camera at the caster.
	/// </summary>
	void RaidStartAvatarSpSkillEffect(long targetMemberID)
	{ 
		m_partyManager.SetSpSkill(targetMemberID, 0);
		
		// カメラ位置変更
		var watchPos = m_partyManager.GetMemberPos(targetMemberID);
		var watchRot = m_partyManager.GetMemberRot(targetMemberID);
		// Adding 180 degrees to the caster's Y rotation turns the camera round to face the caster.
		watchRot.y = watchRot.y + 180;
		if( EL_Singleton<BattleField>.IsValid() &&
		    EL_Singleton<BattleField>.I.RaidMapManager != null )
		{
			// When a raid map manager exists, its current camera offset is taken off the caster
			// position.
			watchPos -= EL_Singleton<BattleField>.I.RaidMapManager.GetCurrentCameraOffset();
		}
		m_raidCameraController.SetBasePosition(watchPos);
		
		// カメラ回転値を自身の立ち位に依存しない方法に変更
		m_raidCameraController.SetBaseRotation(Quaternion.Euler(watchRot));
		m_raidCameraController.SetKeepBaseRotation(false);
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.PlayerSkillSS, true, CameraAnimationCtrl.BlendType.Immediate, 0.0f, null, null);
	}
	
	//パネル変更時のアニメーション
	private void ChangePanelAnimation(string onComplete) {
		// ボール作成
		GameObject ball = GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/Ball")) as GameObject;
		// The ball flies from the GUI manager's screen position, turned into a world point by the
		// UI camera, to the answer window pulled 1 unit along -Z.
		GameObject answer = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
		this.m_raidPanelChangeBall = ball.GetComponent<Ball>();
		
		Vector3 screenPoint = EL_Singleton<GameManager>.GetInstance().GuiManager.transform.position;
		screenPoint = new Vector3(screenPoint.x, screenPoint.y, 0);
		Vector3 worldPos =  EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(screenPoint);
		Vector3[] waveArray = new Vector3[]{ worldPos, answer.transform.position + new Vector3(0, 0, -1) };
		// The completion method name is given to the ball together with this game object.
		this.m_raidPanelChangeBall.Setup(Ball.TYPE.ORDINARY_SYS_PARTY, waveArray, PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, onComplete, this.gameObject, this.gameObject, true, 0);
	}
	
	/// <summary>
	/// Applies the change carried by the first m_raidPanelChange entry, then destroys the ball and
	/// clears m_raidPanelChangeBall.
	/// </summary>
	void OnRaidPanelChangeComplete()
	{
		RaidSkillSpecialPanelData spPanelData = this.m_raidPanelChange[0].spPanelData;
		if(spPanelData != null){
			// スペシャルパネル系スキル
			this.m_spPanelResultList = spPanelData.panelResultList;
			
			// スキルで設定するアトリビュート値を入れる前に、もう高倍率のパネルリストをセットしておく
			switch(spPanelData.skillDataType) {
			// The three attribute special-panel types use the skill's rate; a plain SpecialPanel
			// always uses 1.0.
			case SkillData.Type.UnifiedSpecialPanel:
				PrepareSpecialPanelProcess(spPanelData.rate);
				break;
			case SkillData.Type.MultiAttrSpecialPanel:
				PrepareSpecialPanelProcess(spPanelData.rate);
				break;
			case SkillData.Type.SingleAttrSpecialPanel:
				PrepareSpecialPanelProcess(spPanelData.rate);
				break;
			case SkillData.Type.SpecialPanel:
				PrepareSpecialPanelProcess(1.0f);
				break;
			}

            // A special panel that also changes attributes rewrites the quiz attributes; otherwise
            // the character special panel is requested.
            if ( spPanelData.HasPanelChangeAttribute ) {
				RaidChangeQuizAttr(	spPanelData.attr1, spPanelData.attr2,
				                   spPanelData.attr3, spPanelData.attr4);
			} else {
				RequestInvokeCharSpecialPanel();
			}
		} else {
			// パネル変更系スキル
			// スペシャルパネル系の設定値をリセットしておく
			ResetSpecialPanelDataList();
			
			// A plain panel change first resets the special-panel data, so no earlier
			// special-panel rate stays in effect.
			PanelChangeData changeData = this.m_raidPanelChange[0];
			RaidChangeQuizAttr(	changeData.data.attr1, changeData.data.attr2,
			                   changeData.data.attr3, changeData.data.attr4 );
		}

		Destroy(m_raidPanelChangeBall.gameObject);
		m_raidPanelChangeBall = null;
	}
	
	private	void	PlayRaidMemberSkill()
	{
		StartCoroutine("RaidMemberSkillCtrl");
	}
	
	/// <summary>
	/// Runs the first queued member skill: camera and skill text, a wait for the avatar motion, the
	/// effect and point count for the skill type, then the camera is restored and
	/// m_isRaidMemberSkillEnd is set.
	/// </summary>
	private IEnumerator RaidMemberSkillCtrl()
	{
		RaidMemberSkill skill = this.m_raidMemberSkill[0];
		
		m_isSentEffectiveMemberSS = false;
		switch(skill.data.skillType) {
		// The time bomb skips the skill text and camera. It plays the avatar motion, starts the
		// bomb after the motion wait, and sets the end flag at once, so the bomb keeps running
		// after this coroutine has ended.
		case RaidSkillData.SkillType.TimeBom:
		{
			m_partyManager.SetSpSkill(skill.memberID, 0);
			
			StartCoroutine(Utils.WaitForSecondsCallback(
				RAID_MEMBER_SKILL_AVATER_MOTION_WAIT,
				() => {
					StartCoroutine(RaidSSTimeBom(skill));	
				}
			));
			
			m_isRaidMemberSkillEnd = true;
			yield break;
		}
		}
		
		string spSkillName = GetRaidMemberSSName(skill.data);
		if(skill.data.skillType == RaidSkillData.SkillType.Support){
			RaidSkillSupportData supportData = skill.data as RaidSkillSupportData;
			if(supportData != null){
				SkillData tmpSkillData = supportData.skillData;
				if(tmpSkillData != null){
					if(	tmpSkillData.type == (int)SkillData.Type.Resurrection ){
						// A resurrection support skill with param2 above 0 uses the
						// resurrection-and-recover name.
						if(tmpSkillData.param2 > 0){
							spSkillName = GameString.GetString("RAID_SS_NAME_SUPPORT_ResurrectionAndRecover");	
						}
					}
				}
			}
		}
		
		m_raidUI.SetActiveEnemyUI(false);
		
		m_raidUI.OpenSkillText(spSkillName, 0.0f);
		
		switch(skill.data.skillType)
		{
		// 回復スキル
		case RaidSkillData.SkillType.RecoverPercent:
		case RaidSkillData.SkillType.RecoverValue:
		case RaidSkillData.SkillType.Support:
		case RaidSkillData.SkillType.Answer:
		case RaidSkillData.SkillType.RecoverStatus:
		case RaidSkillData.SkillType.PartyATFiled:
		case RaidSkillData.SkillType.FullRecover:
		case RaidSkillData.SkillType.FieldBuff:
			// These types turn the camera to the caster; Attack and EnemyStatus use the look-up
			// camera, and SupportAttack gets no camera step here.
			RaidStartAvatarSpSkillEffect(skill.memberID);
			break;
		case RaidSkillData.SkillType.ExtendASInvokeTime:
			RaidStartAvatarSpSkillEffect(skill.memberID);
			break;
		case RaidSkillData.SkillType.Attack:
		case RaidSkillData.SkillType.EnemyStatus:
			{
				m_partyManager.SetSpSkill(skill.memberID, 0);
	
				// スキル演出
				RaidSetupLookUpCamera(skill.memberID);
			}
			break;
		}

		// Effects wait for the avatar motion so they start after the caster's pose.
		yield return new WaitForSeconds(RAID_MEMBER_SKILL_AVATER_MOTION_WAIT);
		
		switch(skill.data.skillType) {
		case RaidSkillData.SkillType.RecoverPercent:
		case RaidSkillData.SkillType.RecoverValue:
			RaidIncrementHealPoint(skill.memberID);
			RaidSSRecover();
			SyncMyInfo(false);
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.RecoverStatus:
			RaidIncrementHealPoint(skill.memberID);
			RaidSSRecoverStatus();
			SyncMyInfo(false);
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.FullRecover:
			RaidIncrementHealPoint(skill.memberID);
			RaidSSFullRecover();
			SyncMyInfo(false);
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.ExtendASInvokeTime:
			RaidIncrementAssistPoint(skill.memberID);
			RaidSSExtendASInvokeTime();
			yield return new WaitForSeconds(1.5f);
			break;
		case RaidSkillData.SkillType.PartyATFiled:
			RaidIncrementSupportPoint(skill.memberID);
			// Yielding a nested enumerator makes this coroutine wait until that skill's effect
			// coroutine has finished.
			yield return RaidSSPartyATFiled(skill.data as RaidSkillPartyATFiledData);
			break;
		case RaidSkillData.SkillType.Support:
			{
				RaidSkillSupportData suppSkillData = skill.data as RaidSkillSupportData;
				SkillData.Type checkType = (SkillData.Type)suppSkillData.skillData.type;
				// A support skill can add a heal point, a support point, both or neither,
				// depending on its skill data type.
				if(SkillData.IsRaidHealPointSkill(checkType)) {
					RaidIncrementHealPoint(skill.memberID);
				}
				if(SkillData.IsRaidSupportPointSkill(checkType)) {
					RaidIncrementSupportPoint(skill.memberID);
				}
			}
			yield return RaidSSSupport(skill.data as RaidSkillSupportData);
			break;
		case RaidSkillData.SkillType.FieldBuff:
			{
				RaidSkillFieldBuffData fieldBuffSkillData = skill.data as RaidSkillFieldBuffData;
				SkillData.Type checkType = (SkillData.Type)fieldBuffSkillData.skillData.type;
				if(SkillData.IsRaidAssistPointSkill(checkType)) {
					RaidIncrementAssistPoint(skill.memberID);
				}
			}
			yield return RaidSSFieldBuff(skill.data as RaidSkillFieldBuffData);
			break;
		case RaidSkillData.SkillType.Attack:
			yield return RaidSSAttack(skill.data as RaidSkillAttackData);
			break;
		case RaidSkillData.SkillType.SupportAttack:
			RaidIncrementSupportPoint(skill.memberID);
			yield return RaidSSSupportAttack(skill.data as RaidSkillSupportAttackData);
			break;
		case RaidSkillData.SkillType.EnemyStatus:
			RaidSkillEnemyStatusData esSkillData = skill.data as RaidSkillEnemyStatusData;
			// Only Slowly, WeakenAttack and DelayAttack enemy-status skills add a support point.
			if(esSkillData.skillData.type == (int)SkillData.Type.Slowly ||
				esSkillData.skillData.type == (int)SkillData.Type.WeakenAttack ||
				esSkillData.skillData.type == (int)SkillData.Type.DelayAttack) {
				RaidIncrementSupportPoint(skill.memberID);
			}
			yield return RaidSSEnemyStatus(skill.data as RaidSkillEnemyStatusData);
			break;
		case RaidSkillData.SkillType.Answer:
			RaidIncrementAssistPoint(skill.memberID);	// 数値表示系加算
			yield return RaidSSAnswer(skill.data as RaidSkillAnswerData);
			// 順番注意
			// スキル効果を送信（パネル表示用情報）
			SendEffectiveMemberSS();
			break;
		}
		
		UpdateBuffFearState();
		
		m_raidUI.CloseSkillText();
		
		// カメラ戻す
		this.m_raidCameraController.SetBasePosition(Vector3.zero);
		this.m_raidCameraController.SetBaseRotation(Quaternion.identity);
		this.m_raidCameraController.SetKeepBaseRotation(true);
		this.m_raidCameraController.SetAnimationEnable(true);
		// Returning to a quiz plays the last frame of camera motion 2; any other state plays the
		// default motion.
		if	(m_raidSkillState == State.Quiz)
			this.m_raidCameraController.PlayLastFrame( 2, null);
		else
			this.m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, true, CameraAnimationCtrl.BlendType.Immediate, 0.0f, null, null);
		
		// スキル終了
		m_isRaidMemberSkillEnd = true;
	}
	
	/// <summary>
	/// 回復ポイントを増やす。すでに表示に出ている場合は、ここでは表示は増えない。
	/// </summary>
	void RaidIncrementHealPoint(long targetMemberID)
	{
		// 表示系カウントを進めておく
		foreach(RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			// Only the first member with this ID is counted; an unknown ID changes nothing.
			if(data.memberID == targetMemberID) {
				data.healPoint ++;
				break;
			}
		}
	}
	
	/// <summary>
	/// 切り札ポイントを増やす。すでに表示に出ている場合は、ここでは表示は増えない。
	/// </summary>
	void RaidIncrementAssistPoint(long targetMemberID)
	{
		// 表示系カウントを進めておく
		foreach(RaidManager.RaidMemberCtrlData data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
			// Only the first member with this ID is counted; an unknown ID changes nothing.
			if(data.memberID == targetMemberID) {
				data.assistPoint ++;
				break;
			}
		}
	}
}
