/*
 * Runs the network side of a two-player co-op battle over a websocket. Each gameplay event is
 * wrapped in a packet model and passed to SendBroadCastPacket, which sends one copy to each
 * tracked member and collects the ids returned by Send; the two reflection checks later poll those
 * ids through IsCompleteSend. Incoming messages go through ReceivedMessage, which ignores
 * heartbeats and acks, applies the optional sender whitelist and the per-sender sequence check,
 * then switches on the "d" detail to handlers that decode CommonData plus a model and hand them to
 * the Coop2PManager singleton. Login and logout packets keep the reference-counted member list
 * that decides who broadcasts reach, and Close clears that list together with the sequence
 * history.
 */
using System;
using System.Collections.Generic;

public class Coop2PWebSocket : QuizWebSocketBase {
	// ---------------------------------------
	// internal class
	// ---------------------------------------
	public class CommonData {
		/// <summary>
		/// Filled from the "f" field by DeserializeCommonData, which leaves 0 when the field is
		/// absent.
		/// </summary>
		public long fromID = 0;                     // 送信元ID
		/// <summary>
		/// Filled from the "ft" field by DeserializeCommonData, which sets -1 when the field is
		/// absent, so handlers never see the 0 default.
		/// </summary>
		public long loginTime = 0;                  // ログインしたUNIXTIME
	}

	/// <summary>
	/// When isEnable is true, ReceivedMessage accepts only senders whose id appears in memberID.
	/// The one exception is a logout notice, so a member outside the list can still be removed.
	/// </summary>
	public class WhiteList {
		/// <summary>
		/// ReceivedMessage iterates this list with no null check once isEnable is true, so
		/// SetWhiteList must supply a list before SetWhiteListEnable(true) is called.
		/// </summary>
		public List<long> memberID = null;          // ホワイトリスト用メンバーID
		public bool isEnable = false;               // ホワイトリスト用フラグ
	}

	// ---------------------------------------
	// public メソッド
	// ---------------------------------------
	public Coop2PWebSocket(
	) : base() {
	}

	// メンバー追加
	public void AddMember(long memberId,long time) {
		// If the id is already tracked, this only increments that member's count; the bool
		// returned by AddMember is not used here.
		m_networkMember.AddMember(memberId,time);
	}

	// メンバー削除
	public void RemoveMember(long memberId) {
		// DelMember decrements the count and removes the entry only when the count reaches 0. A
		// member added twice therefore needs two removals before broadcasts stop reaching it.
		m_networkMember.DelMember(memberId);
	}

	// ホワイトリストのリストを取得
	public List<long> GetWhiteList() {
		// Returns the stored list itself, so any change the caller makes to it changes the filter
		// in ReceivedMessage at once.
		return m_packetWhiteList.memberID;
	}

	// ホワイトリストのリストを設定
	public void SetWhiteList(List<long> _list) {
		// Keeps the caller's list reference instead of copying it; later edits to that list affect
		// filtering.
		m_packetWhiteList.memberID = _list;
	}
	/// <summary>
	/// While this is false, ReceivedMessage skips the whitelist block and every sender gets through
	/// to the sequence check.
	/// </summary>
	public void SetWhiteListEnable(bool isEnable) {
		m_packetWhiteList.isEnable = isEnable;
	}

	/// <summary>
	/// Connect puts the room id into the REGISTER packet and PacketInit stamps it on packets, so it
	/// must be set before either runs.
	/// </summary>
	public void SetRoomID(int id) { m_roomId = id; }
	public int GetRoomID() { return m_roomId; }
	/// <summary>
	/// Like the room id, this value is copied into the REGISTER packet and by PacketInit, so set it
	/// before connecting.
	/// </summary>
	public void SetDBID(int id) { m_dbID = id; }
	public int GetDBID() { return m_dbID; }
	public void SetPassCode(string passCode) { m_passCode = passCode; }
	public string GetPassCode() { return m_passCode; }

	/// <summary>
	/// Does nothing while IsHeartbeatDisconnected is true. Otherwise it builds a REGISTER packet
	/// from the current room id, DB id, sender id and LoginTime, serialises it to JSON and passes
	/// it to NativeConnect together with the url.
	/// </summary>
	public override void Connect(string url) {
		if(IsHeartbeatDisconnected) {
			return;
		}
		Coop2PRegisterModel _model = new Coop2PRegisterModel();
		_model.RoomID = m_roomId;
		_model.DBID = m_dbID;
		_model.FromID = m_fromId;
		_model.lt = LoginTime;
		_model.PacketType = PACKET_TYPE.REGISTER;
		string json = _model.Serialize();
		NativeConnect(url, json);
	}

	public override void Close() {
		// Clears the member list, per-sender sequence history, login queue and reflection send ids
		// before the base close. After a reconnect, broadcasts reach nobody until login packets
		// rebuild the member list.
		m_networkMember.MemberList.Clear();
		m_seqList.Clear();
		m_loginSeqQue.Clear();
		// This list stays null until SendMyReflectionSendFinished has run once, hence the check.
		if(m_finishReflectionSequences != null) {
			m_finishReflectionSequences.Clear();
		}
		base.Close();
	}

	// パケット共通初期化処理
	public void PacketInit(Coop2PModelBase _model) {
		_model.DBID = m_dbID;
		_model.RoomID = m_roomId;
		_model.FromID = m_fromId;
		_model.LoginTime = LoginTime;
		_model.PacketType = PACKET_TYPE.QUIZ_NETWORK;
		_model.IsHybrid = false;
	}

	// 共通データのデシリアライズ
	CommonData DeserializeCommonData(JSONObject jsonObj) {
		CommonData data = new CommonData();

		data.fromID = jsonObj.HasField("f") ? long.Parse(jsonObj.GetString("f", string.Empty)) : 0;
		data.loginTime = jsonObj.HasField("ft") ? long.Parse(jsonObj.GetString("ft", string.Empty)) : -1;

		return data;
	}

	/// <summary>
	/// Returns true if SendReflectionAttack has never run (null list). It also returns true if the
	/// list is empty because no member was eligible. Otherwise every id from the last call must
	/// pass IsCompleteSend. Example: ids [5, 6] with only 5 complete gives false.
	/// </summary>
	public bool IsSendCoop2PReflectionAttackComplete() {
		if(m_finishReflectionAttackSequences == null) {
			return true;
		}
		foreach(int i in m_finishReflectionAttackSequences) {
			if(!IsCompleteSend(i)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same test over the ids stored by the last SendMyReflectionSendFinished. Because Close
	/// empties that list, this returns true right after a Close.
	/// </summary>
	public bool IsSendReflectionComplete() {
		if(m_finishReflectionSequences == null) {
			return true;
		}
		foreach(int i in m_finishReflectionSequences) {
			if(!IsCompleteSend(i)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Empties the member list but keeps the sequence history and login queue, unlike Close.
	/// </summary>
	public void ClearMemberSync() {
		m_networkMember.MemberList.Clear();
	}

	#region Send系パケット
	/// <summary>
	/// Reuses the one model object for every member, rewriting ToID so each copy is addressed to a
	/// single member. Ids come back in member-list order. With isCheckStatus true, members whose
	/// isSend is false are skipped. Example: members A (isSend true) and B (isSend false) give one
	/// send and a one-id list when checking, and two sends when not.
	/// </summary>
	List<int> SendBroadCastPacket<T>(T packetModel,bool isPromise,bool isCheckStatus = true, Action<JSONObject> onFakeOwnRecvNotify = null) where T : Coop2PModelBase {
		List<int> idList = new List<int>();
		//送信対象のメンバーに対してそれぞれパケットを送る
		foreach(Coop2PNetworkMember.Info member in m_networkMember.MemberList) {
			if(isCheckStatus && !member.isSend) {
				continue;
			}
			// ToID is cleared on each pass so each copy carries exactly one recipient and not
			// every member seen so far.
			packetModel.ToID.Clear();
			packetModel.ToID.Add(member.memberID);
			int id = Send(packetModel,isPromise);
			idList.Add(id);
		}

		// Serialises the model and feeds it to a local handler, so this client processes the event
		// the same way peers do. This happens even when the loop sent nothing.
		if(onFakeOwnRecvNotify != null) {
			string json = packetModel.Serialize();
			JSONObject jsonObj = new JSONObject(json);
			onFakeOwnRecvNotify(jsonObj);
		}

		return idList;
	}

	// ユーザ情報送信
	public void SendUserInfo(List<Coop2PUserCardInfoData> cardList,int deckNo) {
		Coop2PUserInfoModel model = new Coop2PUserInfoModel(cardList,deckNo);
		// Goes to every tracked member regardless of isSend, and passes false for isPromise to
		// Send.
		SendBroadCastPacket(model,false, false);
	}

	// クエスト情報送信
	public void SendQuestSyncData(Coop2PSyncQuestData quest) {
		Coop2PSyncQuestModel model = new Coop2PSyncQuestModel(quest);
		// Ignores each member's isSend flag, like SendUserInfo, but passes true for isPromise.
		SendBroadCastPacket(model,true,false);
	}

	// カウンターのダメージ送信（敵の倒した時のカウンダメージを味方に送信）
	public void SendReflectionAttack(List<Coop2PAttackData> damages) {
		Coop2PReflectionModel model = new Coop2PReflectionModel(damages);
		// Replaces the id list that IsSendCoop2PReflectionAttackComplete checks, so only the
		// newest reflection-attack broadcast is tracked.
		m_finishReflectionAttackSequences = SendBroadCastPacket(model,true, true);
	}
	// カウンター攻撃完了
	public void SendMyReflectionSendFinished(bool isFinished) {
		Coop2PReflectionSendModel model = new Coop2PReflectionSendModel(isFinished);
		// Replaces the id list that IsSendReflectionComplete checks; earlier sends are no longer
		// tracked.
		m_finishReflectionSequences = SendBroadCastPacket(model,true, true);
	}
	public void SendReflectionFinished(bool isFinished) {
		Coop2PReflectionFinishModel model = new Coop2PReflectionFinishModel(isFinished);
		SendBroadCastPacket(model,true, true);
	}

	public void SendReconnectSyncData(long memberId,Coop2PReconnectSyncData data) {
		Coop2PReconnectSyncModel model = new Coop2PReconnectSyncModel(memberId,data);
		// Calls Send directly instead of looping over members, so this method never writes ToID
		// itself; the recipient depends on how the model is built from memberId.
		Send(model, true);
	}

	// 状態を送る
	public void SendSyncState(Coop2PManager.State state) {
		Coop2PSyncStateModel model = new Coop2PSyncStateModel(state);
		SendBroadCastPacket(model,true, true);
	}

	public void SendTurnStart(List<Coop2PMemberData> toList,int randomSeed,int fieldAttackRandomSeed) {
		Coop2PTurnStartModel model = new Coop2PTurnStartModel(toList,randomSeed,fieldAttackRandomSeed);
		SendBroadCastPacket(model,true, true);
	}

	public void SendTurnEnd(bool isDied,int isDeadAttr,int resurrectionCnt,Enemy[] enemies,int genreSelector) {
		Coop2PTurnEndModel model = new Coop2PTurnEndModel(isDied,isDeadAttr,resurrectionCnt,enemies,genreSelector);
		SendBroadCastPacket(model,true, true);
	}

	public void SendEnemyInfoWait() {
		Coop2PModelBase model = new Coop2PModelBase();
		model.PacketDetail = PACKET_TYPE_DETAIL.COOP2P_ENEMY_INFO_WAIT;
		Action<JSONObject> onFakeOwn = ReceiveEnemyInfoWait;
		// ReceiveEnemyInfoWait is passed as the loopback handler, so the local Coop2PManager gets
		// the wait notice after the broadcast as well.
		SendBroadCastPacket(model,true, true, onFakeOwn);
	}

	public void SendAllAttackFinished() {
		Coop2PModelBase model = new Coop2PModelBase();
		model.PacketDetail = PACKET_TYPE_DETAIL.COOP2P_ALL_ATTACK_FINISHED;
		SendBroadCastPacket(model,true, true);
	}

	public void SendAllBuffsFinished() {
		Coop2PModelBase model = new Coop2PModelBase();
		model.PacketDetail = PACKET_TYPE_DETAIL.COOP2P_ALL_BUFFS_FINISHED;
		SendBroadCastPacket(model,true, true);
	}

	public void SendQuizState(QuizManager.State state) {
		Coop2PQuizStateModel model = new Coop2PQuizStateModel(state);
		// Skips the isSend check, so members marked inactive still get quiz state changes.
		SendBroadCastPacket(model,true, false);
	}

	public void SendEnemyInfo(Enemy[] enemies) {
		Coop2PEnemyInfoModel model = new Coop2PEnemyInfoModel(enemies);
		SendBroadCastPacket(model,true, true);
	}

	public void SendDeadState(bool isDied, float hpRatio, int resurrectionCnt) {
		Coop2PDeadStateModel model = new Coop2PDeadStateModel(isDied, hpRatio, resurrectionCnt);
		SendBroadCastPacket(model,true, true);
	}

	public void SendAttackDamage(List<Coop2PAttackData> damageList) {
		// A null or empty damage list sends nothing at all, not even an empty packet.
		if(damageList == null || damageList.Count <= 0) {
			return;
		}
		Coop2PAttackModel model = new Coop2PAttackModel(damageList);
		SendBroadCastPacket(model,true, true);
	}

	public void SendMemberAnswer(int no, int quizNo, float time) {
		Coop2PMemberAnswerModel model = new Coop2PMemberAnswerModel(no,quizNo,time);
		SendBroadCastPacket(model,true, true);
	}

	public void SendGenreSelect(int no) {
		Coop2PGenreSelectModel model = new Coop2PGenreSelectModel(no);
		SendBroadCastPacket(model,true, true);
	}

	public void SendSyncNotice(int state) {
		Coop2PSyncNoticeModel model = new Coop2PSyncNoticeModel(state);
		SendBroadCastPacket(model,true, true);
	}

	public void SendMemberInfo(float ratio, bool isDead) {
		Coop2PMemberInfoModel model = new Coop2PMemberInfoModel(ratio, isDead);
		SendBroadCastPacket(model,true, true);
	}

	public void SendRecover(int paramType, int attr, int param) {
		Coop2PRecoverModel model = new Coop2PRecoverModel(paramType, attr, param);
		// Sent to every member regardless of isSend.
		SendBroadCastPacket(model,true, false);
	}

	public void SendPanelChange(
			int _attr1,
			int _attr2,
			int _attr3,
			int _attr4,
			Coop2PPanelChangeData.Type _type = Coop2PPanelChangeData.Type.Default) {
		Coop2PPanelChangeModel model = new Coop2PPanelChangeModel(_attr1,_attr2,_attr3,_attr4,_type);
		SendBroadCastPacket(model,true, true);
	}

	public void SendReconnectReady(long loginTime) {
		Coop2PLoginModel model = new Coop2PLoginModel(loginTime);
		SendBroadCastPacket(model,true, true);
	}

	public void SendRoomQuestInfo(int qid,int eid,int dix,string dtl) {
		Coop2PQuestInfoModel model = new Coop2PQuestInfoModel(qid,eid,dix,dtl);
		SendBroadCastPacket(model,true,true);
	}

	public void SendShout(Coop2PShoutData.Type type) {
		Coop2PShoutModel model = new Coop2PShoutModel(type);
		SendBroadCastPacket(model,true,true);
	}

	public void SendShoutNew(int shoutID, int shoutType) {
		Coop2PNewShoutModel model = new Coop2PNewShoutModel();
		// The model gets its header from PacketInit before the detail and shout fields are filled
		// in.
		PacketInit(model);
		model.PacketDetail = PACKET_TYPE_DETAIL.GROUP_SHOUT_NEW;
		model.data.shoutID = shoutID;
		model.data.shoutType = shoutType;
		SendBroadCastPacket(model, true, true);
	}

	public void SendContinue(bool isContinue, int selector) {
		Coop2PContinueModel model = new Coop2PContinueModel(isContinue,selector);
		SendBroadCastPacket(model,true,true);
	}

	// Quizデータ送信
	public void SendQuizData(Coop2PSyncQuizData data) {
		Coop2PSyncQuizModel model = new Coop2PSyncQuizModel(data);
		SendBroadCastPacket(model,true,true);
	}

	public void SendBattleSyncData(long memberId,Coop2PBattleSyncData data) {
		Coop2PBattleSyncModel model = new Coop2PBattleSyncModel(memberId,data);
		// Unlike SendReconnectSyncData, this goes to each eligible member through the broadcast
		// loop.
		SendBroadCastPacket(model,true,true);
	}

	public void SendMemberAttackData(List<Coop2PAttackData> damageList) {
		Coop2PMemberAttackModel model = new Coop2PMemberAttackModel(damageList);
		SendBroadCastPacket(model,true,true);
	}

	public void SendAnswerInfo(int answerCnt,int correctCnt) {
		Coop2PAnswerInfoModel model = new Coop2PAnswerInfoModel(answerCnt,correctCnt);
		SendBroadCastPacket(model,true,true);
	}

	// バーストアタックダメージ送信
	public void SendBurstAttack(List<Coop2PAttackData> damageList) {
		// Null or empty damage lists are dropped, as in SendAttackDamage.
		if(damageList == null || damageList.Count <= 0) {
			return;
		}
		Coop2PMemberAttackModel model = new Coop2PMemberAttackModel(damageList);
		// Shares the member-attack model but overrides the detail. Receivers therefore route it to
		// ReceiveBurstAttack and the manager's burst callback, not to ReceiveMemberAttackData.
		model.PacketDetail = PACKET_TYPE_DETAIL.BURST_ATTACK_DAMGE;
		SendBroadCastPacket(model,true,true);
	}
	#endregion // Send系

	#region Receive系パレット
	// メッセージを受け取った
	protected override void ReceivedMessage(PACKET_TYPE packetType,int id,JSONObject jsonObj) {
		// Incoming pipeline: ignore heartbeats and acks, read the header, apply the whitelist,
		// check the per-sender sequence, then dispatch on the detail type.
		if((packetType == PACKET_TYPE.HEARTBEAT) ||
			(packetType == PACKET_TYPE.ACK)) {
			return;
		}

		// The detail defaults to 0 when "d" is missing. The sequence number and sender fall back
		// to -1 when "s" or "f" are absent, and those -1 values turn off the sequence check below.
		PACKET_TYPE_DETAIL confirmDetailType = (PACKET_TYPE_DETAIL)jsonObj.GetInt("d",0);
		int seqNo = jsonObj.HasField("s") ? jsonObj.GetInt("s",0) : -1;
		long fromID = jsonObj.HasField("f") ? long.Parse(jsonObj.GetString("f", string.Empty)) : -1;

		// A sender found in memberID clears bMember and passes on. Any other sender is dropped,
		// which includes a missing "f" (-1) unless -1 is listed. The exception is a
		// MEMBER_LOGIN_STATUS whose "ls" equals LOGOUT from a known sender id: it is recorded and
		// handled as a server logout.
		if((m_packetWhiteList != null) && m_packetWhiteList.isEnable) {
			bool bMember = true;
			foreach(long memberID in m_packetWhiteList.memberID) {
				if(memberID == fromID) {
					bMember = false;
					break;
				}
			}
			if(bMember) {
				// ログアウトだけはホワイトリスト対象外
				if((fromID != -1) && (confirmDetailType == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS) && (jsonObj.GetInt("ls",0) == (int)PacketCommonData.PacketStatus.LOGOUT)) {
					m_loginSeqQue.Enqueue(seqNo);
					// The queue is trimmed after enqueueing, so it holds at most 31 entries.
					// Example: 31 entries plus a new one makes 32, and the oldest is then removed.
					if(m_loginSeqQue.Count >= PacketSeqListSize) {
						m_loginSeqQue.Dequeue();
					}

					ReceiveLoginStatus(jsonObj,false);
				}
				return;
			}
		}

		// シーケンス番号チェック
		List<int> seqNoList;
		// Only packets with both "s" and "f" whose detail value sorts below CONFIRM_PACKET are
		// checked. Each sender's history list is created the first time that sender is seen. When
		// CheckPacketSequence rejects the number against the 32-entry window, the packet is
		// dropped before dispatch.
		if((seqNo != -1) && (fromID != -1) && (confirmDetailType < PACKET_TYPE_DETAIL.CONFIRM_PACKET)) {
			if(!m_seqList.ContainsKey(fromID)) {
				seqNoList = new List<int>();
				m_seqList.Add(fromID,seqNoList);
			} else {
				seqNoList = m_seqList[fromID];
			}
			if(!CheckPacketSequence(seqNoList,seqNo,PacketSeqListSize)) {
				return;
			}
		}

		PACKET_TYPE_DETAIL type = confirmDetailType;
		// Several cases call handlers with empty bodies or just break, so those packets are
		// accepted and ignored. SYNC_ENEMY and COOP2P_ENEMY_INFO both go to ReceiveEnemyInfo, and
		// unknown detail values fall to ReceiveOther, which does nothing.
		switch(type) {
			case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS:			// メンバー出入り通知
			case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL:
				m_loginSeqQue.Enqueue(seqNo);
				if(m_loginSeqQue.Count >= PacketSeqListSize) {
					m_loginSeqQue.Dequeue();
				}
				// Passes true for the LOCAL variant, the direct reply one peer sends another;
				// server-relayed notices pass false.
				ReceiveLoginStatus(jsonObj,confirmDetailType == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL);

				break;
			case PACKET_TYPE_DETAIL.ATTACK_DAMAGE:					// 通常攻撃
				ReceiveAttackDamage(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.DIED:							// いずれかのプレイヤーの死亡通知（死亡状態だけでなく、復活状態も送信）
				ReceiveDie(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.CONTINUE:						// いずれかのプレイヤーの続行選択
				ReceiveContinue(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.GROUP_SHOUT:					// ルームメンバー向けシャウト
				ReceiveShout(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.GROUP_SHOUT_NEW:
				ReceiveNewShout(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.ANSWER_RAID_QUIZ:				// レイドクエスト回答時
				break;
			case PACKET_TYPE_DETAIL.SYNC_ENEMY:						// 敵の情報送信
				ReceiveEnemyInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_ENEMY_COMPLETE:			// 敵の受け取りが完了
				ReceiveEnemyInfoComplete(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_RAID_TOTAL_ANSWER:			// 累計回答数送信
				break;
			case PACKET_TYPE_DETAIL.ROOM_CLOSE:						// ルーム解体
				ReceiveRoomClose(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.PLAYER_DAMAGE:					// プレイヤーへのダメージ判定依頼　或はダメージ判定結果送信
				ReceivePlayerDamage(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.MEMBER_REFLECTION_ATTACK_FINISH:			// 攻撃完了
				ReceiveReflectionSendFinished(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.REFLECTION_ATTACK_FINISH:
				ReceiveReflectionFinished(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.INIT_DATA:						// 初期化データ送信
				ReceiveInitData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.GENRE_SELECT:					// ジャンル変更
				ReceiveGenreSelect(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.MEMBER_ANSWER:					// メンバーの回答情報
				ReceiveMemberAnswer(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.MEMBER_INFO:					// メンバー情報送信
				ReceiveMemberInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_PANEL_CHANGE:				// スキルパネル変化
				ReceivePanelChange(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_RECOVER:						// スキル　回復
				ReceiveSkillRecover(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_RECOVER_STATUS:				// スキル　回復　状態異常
				ReceiveSkillRecoverStatus(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_FULL_RECOVER:				// スキル　全回復
				ReceiveSkillFullRecover(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_SUPPORT:						// スキル　補助	
				ReceiveSkillSupport(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_PARTYATFILED:				// スキル　フィールド補助
				ReceiveSkillPartyATFiled(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_ATTACK:						// スキル　攻撃	
				ReceiveSkillAttack(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_SUPPORT_ATTACK:				// スキル　補助付き攻撃	
				ReceiveSkillSupportAttack(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_ENEMY_STATUS:				// スキル　補助系
				ReceiveSkillEnemyStatus(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_ANSWER:						// スキル　回答チェンジ
				ReceiveSkillAnswer(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_EFFECTED:					// スキル　発動
				ReceiveSkillEffected(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.REFLECTION_ATTACK_DAMAGE:		// 攻撃完了　カウンターアタックダメージ
				ReceiveReflectionAttack(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_DATA_RECONNECT:			// 再接続　データ同期
				ReceiveReconnectSyncData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.RECONNECT_READY:				// 再接続　完了
				ReceiveReconnectReady(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.TURN_END:						// ターン終了
				ReceiveTurnEnd(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.COOP2P_ALL_ATTACK_FINISHED:
				ReceiveAllAttackFinished(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.COOP2P_ALL_BUFFS_FINISHED:
				ReceiveAllBuffsFinished(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.COOP2P_ENEMY_INFO_WAIT:			// 敵情報受取り待ち
				ReceiveEnemyInfoWait(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.COOP2P_ENEMY_INFO:				// 敵情報送信
				ReceiveEnemyInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.TURN_START:						// ターン開始
				ReceiveTurnStart(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.USER_STATUS_INFO:			// ユーザー状態受け取り
				ReceiveUserStatusInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.QUIZ_STATE_CHANGE:			// クイズ状態切り替え
				ReceiveQuizState(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.ROOM_READY:						// ルーム作成完了
				ReceiveRoomReady(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.MEMBER_READY:					// メンバー作成完了
				ReceiveMemberReady(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.VALIDATE_PUBLIC_ROOM:			// 公開ルーム参加可否
				ReceiveValidatePublicRoom(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.INVALID_CONNECTION:				// 二重接続
				ReceiveInvalidUser(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SUBMISSION_DATA:				// 再挑戦データ（クエストID情報）
				ReceiveSubmissionData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_EXTEND_AS_INVOKE_TIME:		// 味方防御のACTスキル
				ReceiveSkillExtendASInvokeTime(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_SPECIAL_PANEL:				// 味方の特殊パネルスキル
				ReceiveSkillSpecialPanel(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.REMATCH_ROOM_DATA:				// リマッチ
				ReceiveRematchRoomData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.REMATCH_REPLY:					// リマッチ
				ReceiveRematchReply(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.RECOVER_DATA:					// 継続回復ダメージキューブ用データ
				ReceiveRecoverData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_FIELD_BUFF:					// フィールドスキル
				RecieveFieldBuffData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.COOP2P_STATE:					// 各メンバーの状態
				// Also passes the header sender id, though the handler takes the sender from
				// CommonData.
				ReceiveCoop2PStateData(jsonObj,fromID);
				break;
			case PACKET_TYPE_DETAIL.SYNC_CURRENT:
				ReceiveSyncNotice(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.ROOM_QUEST_INFO:				// フレンド選択からのルーム作成・参加直後にホストからクライアントに送る
				ReceiveRoomQuestInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_QUEST_DATA:				// Quest開始のアニメ終了後のタイミングで送る
				ReceiveSyncQuestData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_QUIZ_DATA:
				ReceiveQuizData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SYNC_BATTLE_DATA:
				ReceiveSyncBattleData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.MEMBER_ATTACK_DATA:
				ReceiveMemberAttackData(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.ANSWER_DATA:
				ReceiveAnswerInfo(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.SS_TIMEBOM:
				// Handled through the generic ReceiveCommonData, with the manager's time-bomb
				// callback bound here.
				ReceiveCommonData<Coop2PSkillTimeBomData>(jsonObj, Coop2PManager.GetInstance().OnTimeBomRecieved);
				break;
			case PACKET_TYPE_DETAIL.BURST_ATTACK_DAMGE:					// バーストアタックダメージ
				ReceiveBurstAttack(jsonObj);
				break;
			case PACKET_TYPE_DETAIL.PARTY_MEMBER_NUM:				// メンバーの数送信
				ReceiveNodeMemberNum(jsonObj);
				break;
			default:
				// 処理をしない
				ReceiveOther(jsonObj);
				break;
		}
	}

	void ReceiveAttackDamage(JSONObject obj) {
	}

	/// <summary>
	/// Like most handlers below, this decodes the header and the typed model from the same JSON
	/// object and forwards both to Coop2PManager.
	/// </summary>
	void ReceiveDie(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PDeadStateModel model = Coop2PDeadStateModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnDeadStateReceived(commonData, model.data);
	}

	void ReceiveContinue(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PContinueModel model = Coop2PContinueModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnContinueReceived(commonData,model.data);
	}

	void ReceiveShout(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PShoutModel model = Coop2PShoutModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnShoutReceive(commonData,model.data);
	}

	void ReceiveNewShout(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PNewShoutModel model = Coop2PNewShoutModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnNewShoutReceive(commonData, model.data);
	}

	/// <summary>
	/// On login, the sender is added to the member list. If that is the first time it was seen and
	/// the notice came from the server, a LOCAL login carrying this client's LoginTime is sent
	/// straight back so the newcomer learns of us. A LOCAL login gets no reply, which ends the
	/// exchange. On logout the member count is decremented.
	/// </summary>
	void ReceiveLoginStatus(JSONObject jsonObj,bool fromClient) {
		CommonData commonData = DeserializeCommonData(jsonObj);
		// Server-side notices always reach the manager. A LOCAL notice is reported only when its
		// logout actually removes the member, so a LOCAL login is never reported.
		bool isRemoveLoginData = !fromClient;
		Coop2PLoginModel model = Coop2PLoginModel.Deserialize(jsonObj);
		Coop2PLoginData data = model.data;

		if(data.IsLogin) {		// ログイン
			// False when the id was already tracked; in that case only its count was incremented.
			bool isNewMember = m_networkMember.AddMember(commonData.fromID,data.loginTime);

			// ローカルで作成して送信
			if(isNewMember && !fromClient) {
				// The reply is addressed only to the new member by adding its id to ToID, and it
				// is sent with Send instead of a broadcast.
				Coop2PLoginModel newModel = new Coop2PLoginModel(LoginTime);
				newModel.PacketDetail = PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL;
				newModel.data.IsLogin = true;
				newModel.data.loginTime = LoginTime;
				newModel.ToID.Add(commonData.fromID);
				Send(newModel,true);
			}
		} else {
			if(fromClient) {
				RaidLocalLogoutData logoutData = new RaidLocalLogoutData();
				logoutData.Deserialize(jsonObj);
				// For a peer's LOCAL logout, the departing member's id comes from the logout
				// payload, not from the packet's sender.
				commonData.fromID = logoutData.memberID;
			}

			// True only when the count reaches 0. Example: a member logged in twice has count 2,
			// so the first logout leaves count 1 and keeps its resend and sequence data.
			if(m_networkMember.DelMember(commonData.fromID)) {
				// ログアウトしていたら、再送待ちキューから削除する。
				RemoveResendQueueFromMemberID(commonData.fromID);
				if(m_seqList.ContainsKey(commonData.fromID)) {
					m_seqList.Remove(commonData.fromID);
				}
				isRemoveLoginData = true;
			}
		}
		if(isRemoveLoginData) {
			Coop2PManager.GetInstance().OnLoginStatusChangeRecieve(commonData,data);
		}
	}

	void ReceiveEnemyInfoComplete(JSONObject obj) {
	}

	void ReceiveRoomClose(JSONObject obj) {
	}

	void ReceivePlayerDamage(JSONObject obj) {
	}

	void ReceiveReflectionFinished(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PReflectionFinishModel model = Coop2PReflectionFinishModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnReflectionFinishedRecieve(commonData,model.data);
	}

	void ReceiveReflectionSendFinished(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PReflectionSendModel model = Coop2PReflectionSendModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnReflectionMemberAttackFinishedRecieve(commonData,model.data);
	}

	void ReceiveInitData(JSONObject obj) {
		// nop
	}

	void ReceiveGenreSelect(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PGenreSelectModel model = Coop2PGenreSelectModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnGenreSelectRecieve(commonData,model.data);
	}

	void ReceiveMemberAnswer(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PMemberAnswerModel model = Coop2PMemberAnswerModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnMemberAnswerRecieve(commonData,model.data);
	}

	void ReceiveMemberInfo(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PMemberInfoModel model = Coop2PMemberInfoModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnMemberInfoRecieve(commonData,model.data);
	}
	void ReceivePanelChange(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PPanelChangeModel model = Coop2PPanelChangeModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnPanelChangeRecieve(commonData,model.data);
	}

	void ReceiveReflectionAttack(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PReflectionModel model = Coop2PReflectionModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnReflectionAttackRecieve(commonData,model.data);
	}

	void ReceiveReconnectSyncData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PReconnectSyncModel model = Coop2PReconnectSyncModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnReconnectSyncDataRecieve(commonData,model.data);
	}

	void ReceiveNodeMemberNum(JSONObject obj) {

	}

	void ReceiveReconnectReady(JSONObject obj) {
		// nop
	}

	void ReceiveTurnEnd(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PTurnEndModel model = Coop2PTurnEndModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnTurnEndRecieve(commonData,model.data);
	}

	void ReceiveEnemyInfoWait(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PManager.GetInstance().OnEnemyInfoWaitRecieve(commonData);
	}

	void ReceiveAllAttackFinished(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PManager.GetInstance().OnAllAttackFinishedRecieve(commonData);
	}

	void ReceiveAllBuffsFinished(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PManager.GetInstance().OnAllBuffsFinishedRecieve(commonData);
	}

	void ReceiveEnemyInfo(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PEnemyInfoModel model = Coop2PEnemyInfoModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnEnemyInfoRecieve(commonData,model.data);
	}

	void ReceiveTurnStart(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PTurnStartModel model = Coop2PTurnStartModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnTurnStartRecieve(commonData,model.data);
	}

	void ReceiveUserStatusInfo(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PUserInfoModel model = Coop2PUserInfoModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnUserInfoReceive(commonData,model.data);
	}

	/// <summary>
	/// The only handler here that builds no CommonData; it forwards just the decoded quiz state.
	/// </summary>
	void ReceiveQuizState(JSONObject obj) {
		Coop2PQuizStateModel model = Coop2PQuizStateModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnQuizState(model.state);
	}

	void ReceiveRoomReady(JSONObject obj) {
		// nop
	}

	void ReceiveMemberReady(JSONObject obj) {
		// nop
	}

	void ReceiveValidatePublicRoom(JSONObject obj) {
		// nop
	}

	void ReceiveInvalidUser(JSONObject obj) {
	}

	void ReceiveSubmissionData(JSONObject obj) {
		// nop
	}

	void ReceiveRematchRoomData(JSONObject obj) {
		// nop
	}

	void ReceiveRematchReply(JSONObject obj) {
		// nop
	}

	void ReceiveRecoverData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PRecoverModel model = Coop2PRecoverModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnRecoverDataRecieve(commonData,model.data);
	}

	void RecieveFieldBuffData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillFieldBuffModel model = Coop2PSkillFieldBuffModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillFieldBuffRecieve(commonData, model.data);
	}

	void ReceiveCoop2PStateData(JSONObject obj,long fromId) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSyncStateModel model = Coop2PSyncStateModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnGetMemberStateRecieve(commonData,model.data);
	}

	void ReceiveSyncNotice(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSyncNoticeModel model = Coop2PSyncNoticeModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSyncNoticeRecieve(commonData,model.data);
	}

	void ReceiveRoomQuestInfo(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PQuestInfoModel model = Coop2PQuestInfoModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnQuestInfoRecieve(commonData,model.data);
	}

	void ReceiveSyncQuestData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSyncQuestModel model = Coop2PSyncQuestModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSyncQuestDataRecieve(commonData,model.data);
	}

	void ReceiveQuizData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSyncQuizModel model = Coop2PSyncQuizModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnQuizDataReceived(commonData,model.data);
	}

	void ReceiveSyncBattleData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PBattleSyncModel model = Coop2PBattleSyncModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSyncBattlDataReceived(commonData,model.data);
	}

	void ReceiveMemberAttackData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PMemberAttackModel model = Coop2PMemberAttackModel.Deserialize(obj);
		// Forwards the model's atkData field rather than a data field.
		Coop2PManager.GetInstance().OnMemberAttackDataReceived(commonData,model.atkData);
	}

	void ReceiveOther(JSONObject obj) {
		// nop
	}

	public void ReceiveAnswerInfo(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PAnswerInfoModel model = Coop2PAnswerInfoModel.Deserialize(obj);
		// Public, unlike the other handlers, and passes the whole decoded model to the manager
		// instead of an inner data object.
		Coop2PManager.GetInstance().OnAnswerInfoReceived(commonData, model);
	}
	// バーストアタック	
	void ReceiveBurstAttack(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PMemberAttackModel model = Coop2PMemberAttackModel.Deserialize(obj);
		// Decodes with the same model as member attack data; only the manager callback differs.
		Coop2PManager.GetInstance().OnBurstAttackReceived(commonData,model.atkData);
	}

	private void PutLog(JSONObject obj) {
	}

	private void PutSendLog(RaidModelBase _model) {
	}
	#endregion // Receive系

	#region スキル送信系

	/// <summary>
	/// スキル送信用：攻撃スキル
	/// </summary>
	public void SendSkillAttack(SkillData skillData, List<Coop2PAttackData> damages) {
		Coop2PSkillAttackModel model = new Coop2PSkillAttackModel(skillData, damages);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：回復スキル
	/// </summary>
	public void SendSkillRecover(RaidSkillData.SkillType type, int attr, int val, SkillData.Target _target) {
		Coop2PSkillRecoverModel model = new Coop2PSkillRecoverModel(type, attr, val, _target);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：回復(ステータス・復活)スキル
	/// </summary>
	public void SendSkillRecoverStatus(RaidSkillData.SkillType recoverType, int attr, int val, int statusBitFlag, SkillData.Target _target) {
		Coop2PSkillRecoverStatusModel model = new Coop2PSkillRecoverStatusModel(recoverType, attr, val, statusBitFlag, _target);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：フル回復スキル
	/// </summary>
	public void SendSkillFullRecover(RaidSkillData.SkillType recoverType, int attr, int recoverValue, int statusBitFlag, int resurrectValue, int recoverAttrFlag, SkillData.Target _target) {
		Coop2PSkillFullRecoverModel model = new Coop2PSkillFullRecoverModel(recoverType, attr, recoverValue, statusBitFlag, resurrectValue, recoverAttrFlag, _target);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：補助スキル
	/// </summary>
	public void SendSkillSupport(SkillData skillData) {
		Coop2PSkillSupportModel model = new Coop2PSkillSupportModel(skillData);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：補助付き攻撃スキル
	/// </summary>
	public void SendSkillSupportAttack(SkillData skillData, List<Coop2PAttackData> damages) {
		Coop2PSkillSupportAttackModel model = new Coop2PSkillSupportAttackModel(skillData, damages);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：敵対補助スキル
	/// </summary>
	public void SendSkillEnemyStatus(SkillData skillData, List<int> targets) {
		Coop2PSkillEnemyStatusModel model = new Coop2PSkillEnemyStatusModel(skillData, targets);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：回答変化スキル
	/// </summary>
	public void SendSkillAnswer(int[] removeIndexes,int attr) {
		Coop2PSkillAnswerModel model = new Coop2PSkillAnswerModel(removeIndexes,attr);
		SendBroadCastPacket(model,true,true);
	}

	/// <summary>
	/// スキル送信用：防御ACT延長スキル
	/// </summary>
	public void SendSkillExtendASInvokeTimeData(float extendTime, int numTurn) {
		Coop2PSkillExtendASInvokeTimeModel model = new Coop2PSkillExtendASInvokeTimeModel(extendTime,numTurn);
		// Ignores each member's isSend flag, like the two special-panel sends below.
		SendBroadCastPacket(model,true,false);
	}

	/// <summary>
	/// スキル送信用：特殊操作パネルスキル
	/// </summary>
	public void SendSkillSpecialPanelData(QuizManager.SpPanelResult[] spPanelResultList, int attr1, int attr2, int attr3, int attr4) {
		Coop2PSkillSpecialPanelModel model = new Coop2PSkillSpecialPanelModel(spPanelResultList,attr1,attr2,attr3,attr4);
		SendBroadCastPacket(model,true,false);
	}
	
	// 参照属性の特殊操作パネルスキル
	public void SendSkillReferAttrSpecialPanelData( QuizManager.SpPanelResult[] spPanelResultList, int attr1, int attr2, int attr3, int attr4, float rate, SkillData.Type skillType ) {
		Coop2PSkillSpecialPanelModel model = new Coop2PSkillSpecialPanelModel( spPanelResultList, attr1, attr2, attr3, attr4, rate, skillType );
		SendBroadCastPacket( model,true,false );
	}

	/// <summary>
	/// スキル送信用：フィールドスキル
	/// </summary>
	public void SendSkillFieldBuff(SkillData skillData, int value = 0, int upValue = 0, int awakeUpRate = 0, int awakeUpVal = 0, long userCardID = -1L) {
		Coop2PSkillFieldBuffModel model = new Coop2PSkillFieldBuffModel(skillData, value, upValue, awakeUpRate, awakeUpVal, userCardID);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：フィールド補助スキル
	/// </summary>
	public void SendSkillPartyATFiled(SkillData skillData) {
		// The model's two extra numeric arguments are always 0 from this method.
		Coop2PSkillPartyATFiledModel model = new Coop2PSkillPartyATFiledModel(skillData, 0, 0);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// スキル送信用：発動通知スキル
	/// </summary>
	public void SendSkillEffected() {
		Coop2PModelBase model = new Coop2PModelBase();
		model.PacketDetail = PACKET_TYPE_DETAIL.SS_EFFECTED;
		// The only skill send that passes false for isPromise.
		SendBroadCastPacket(model, false, true);
	}

	/// <summary>
	/// スキル送信用：タイムボム
	/// </summary>
	public void SendSkillTimeBom(SkillData skillData, List<int> targets, int baseDamage, int fixAdditiveDamage, int buffDamageUpRate, int buffDamageUpValue) {
		Coop2PSkillTimeBomModel model = new Coop2PSkillTimeBomModel();
		model.Initialize(skillData,targets,baseDamage,fixAdditiveDamage,buffDamageUpRate,buffDamageUpValue);
		SendBroadCastPacket(model, true, true);
	}

	/// <summary>
	/// Creates a fresh T, lets it fill itself from the JSON, and passes it with the header to
	/// onAction; when onAction is null the data is decoded and then discarded. In the switch,
	/// Coop2PManager.GetInstance() is evaluated when the delegate is created.
	/// </summary>
	private void ReceiveCommonData<T>(JSONObject obj, Action<CommonData, T> onAction) where T: Coop2PSkillDataBase, new() {
		CommonData commonData = DeserializeCommonData(obj);
		T tmpSkillData = new T();
		tmpSkillData.Deserialize(obj);
		if(onAction != null) {
			onAction(commonData, tmpSkillData);
		}
	}
	#endregion // スキル送信系

	#region スキル受信系
	void ReceiveSkillAttack(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillAttackModel model = Coop2PSkillAttackModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillAttackRecieve(commonData,model.data);
	}

	void ReceiveSkillRecover(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillRecoverModel model = Coop2PSkillRecoverModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillRecoverRecieve(commonData,model.data);
	}

	void ReceiveSkillRecoverStatus(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillRecoverStatusModel model = Coop2PSkillRecoverStatusModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillRecoverStatusRecieve(commonData,model.data);
	}

	void ReceiveSkillFullRecover(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillFullRecoverModel model = Coop2PSkillFullRecoverModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillFullRecoverRecieve(commonData,model.data);
	}

	void ReceiveSkillSupport(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillSupportModel model = Coop2PSkillSupportModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillSupportRecieve(commonData,model.data);
	}

	void ReceiveSkillSupportAttack(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillSupportAttackModel model = Coop2PSkillSupportAttackModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillSupportAttackRecieve(commonData,model.data);
	}

	void ReceiveSkillEnemyStatus(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillEnemyStatusModel model = Coop2PSkillEnemyStatusModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillEnemyStatusRecieve(commonData,model.data);
	}

	void ReceiveSkillAnswer(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillAnswerModel model = Coop2PSkillAnswerModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillAnswerRecieve(commonData,model.data);
	}

	void ReceiveSkillExtendASInvokeTime(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillExtendASInvokeTimeModel model = Coop2PSkillExtendASInvokeTimeModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillExtendASInvokeTimeRecieve(commonData, model.data);
	}

	void ReceiveSkillSpecialPanel(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillSpecialPanelModel model = Coop2PSkillSpecialPanelModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillSpecialPanelRecieve(commonData, model.panelData);
	}

	void RecieveSkillFieldBuffData(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillFieldBuffModel model = Coop2PSkillFieldBuffModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillFieldBuffRecieve(commonData, model.data);
	}

	void ReceiveSkillPartyATFiled(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PSkillPartyATFiledModel model = Coop2PSkillPartyATFiledModel.Deserialize(obj);
		Coop2PManager.GetInstance().OnSkillPartyATFiledRecieve(commonData, model.data);
	}

	void ReceiveSkillEffected(JSONObject obj) {
		CommonData commonData = DeserializeCommonData(obj);
		Coop2PManager.GetInstance().OnSkillEffectedRecieve(commonData);
	}
	#endregion // スキル受信系

	// ---------------------------------------
	// private メンバ変数
	// ---------------------------------------
	private const int PacketSeqListSize = 32;
	/// <summary>
	/// Members that broadcasts go to. Login packets, AddMember and RemoveMember change it; Close
	/// and ClearMemberSync empty it.
	/// </summary>
	Coop2PNetworkMember m_networkMember = new Coop2PNetworkMember();
	/// <summary>
	/// This client's login time. It goes into the REGISTER packet, into packets prepared by
	/// PacketInit, and into the LOCAL login reply.
	/// </summary>
	public long LoginTime = 0;
	public int m_roomId = 0;
	private int m_dbID = 0;
	private string m_passCode = string.Empty;
	WhiteList m_packetWhiteList = new WhiteList();

	/// <summary>
	/// Sequence history for each sender id. Entries are added the first time a sender is seen,
	/// removed when that member's last login ends, and all cleared on Close.
	/// </summary>
	Dictionary<long,List<int>> m_seqList = new Dictionary<long, List<int>>();
	/// <summary>
	/// Gets the sequence number of each handled login-status packet and is trimmed to 31 entries;
	/// in this class it is only written and cleared.
	/// </summary>
	Queue<int> m_loginSeqQue = new Queue<int>();

	/// <summary>
	/// Ids from the last SendReflectionAttack broadcast, checked by
	/// IsSendCoop2PReflectionAttackComplete.
	/// </summary>
	List<int> m_finishReflectionAttackSequences = null;
	/// <summary>
	/// Ids from the last SendMyReflectionSendFinished broadcast, checked by
	/// IsSendReflectionComplete.
	/// </summary>
	List<int> m_finishReflectionSequences = null;

	/// <summary>
	/// Reference-counted member list: repeated adds of the same id raise a count rather than
	/// duplicating the entry, and the entry goes away only when the count returns to 0.
	/// </summary>
	public class Coop2PNetworkMember {
		public class Info {
			public long memberID = 0;       // メンバーID
			public long time = 0;           // 入場時間
			public int cnt = 0;             // カウント（複数端末からの同時ログインなどもありうるので）
			public float receive_time = 0.0f;
			/// <summary>
			/// Starts true. SetSendActive changes it, and broadcasts made with isCheckStatus true
			/// skip members set to false.
			/// </summary>
			public bool isSend = true;
		}

		private List<Info> m_memberList = new List<Info>();

		public Coop2PNetworkMember() {
		}

		/// <summary>
		/// Returns the live list itself; callers such as Close clear it directly.
		/// </summary>
		public List<Info> MemberList {
			get {
				return m_memberList;
			}
		}

		/// <summary>
		/// Returns true only when a new entry is created with count 1. Example: adding id 7 twice
		/// gives one entry with count 2, and the second call returns false.
		/// </summary>
		public bool AddMember(long _memberID,long _time) {

			foreach(Info info in m_memberList) {        // メンバーリストにいるかどうかを調べて…
				if(info.memberID == _memberID) {
					++info.cnt;
					return false;
				}
			}

			Info newInfo = new Info();
			newInfo.memberID = _memberID;
			newInfo.time = _time;
			newInfo.cnt = 1;

			m_memberList.Add(newInfo);
			return true;
		}

		/// <summary>
		/// Removing inside the foreach is safe here only because the method returns at once. False
		/// means the id is absent or its count is still above 0. Example: count 2 becomes 1 and
		/// returns false; the next call removes it and returns true.
		/// </summary>
		public bool DelMember(long _memberID) {
			foreach(Info info in m_memberList) {
				if(info.memberID == _memberID) {
					--info.cnt;
					if(info.cnt <= 0) {
						m_memberList.Remove(info);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks by index over a count taken before the loop.
		/// </summary>
		public bool IsIncludeMemberList(long _memberID) {
			int len = m_memberList.Count;
			for(int i = 0; i < len; ++i) {       //Listの中身が全て消された場合にirregurarexceptionが発生
				if(m_memberList[i].memberID == _memberID) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Changes only the first entry with the given id, and an unknown id does nothing. An entry
		/// created again by AddMember after removal starts with isSend true.
		/// </summary>
		public void SetSendActive(long _memberID, bool isEnable) {
			foreach(Info info in m_memberList) {
				if(info.memberID == _memberID) {
					info.isSend = isEnable;
					break;
				}
			}
		}
	}
}
