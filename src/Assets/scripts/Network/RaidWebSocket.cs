using System;
using System.Collections.Generic;

// 討伐(レイド)ルームの WebSocket 送受信
public class RaidWebSocket : QuizWebSocketBase {
    // ---------------------------------------
    // internal class
    // ---------------------------------------
    public class CommonData {
        public long fromID = 0;                     // 送信元ID
        public long loginTime = 0;                  // ログインしたUNIXTIME
    }

    // データ構造体を持たないパケット（項目をそのまま加える）
    class RaidPacketModel : RaidModelBase {
        public JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);

        public override string Serialize(JSONObject obj) {
            if(obj == null) {
                obj = new JSONObject(JSONObject.Type.OBJECT);
            }
            for(int i = 0; i < fields.keys.Count; i++) {
                obj.AddField((string)fields.keys[i], (JSONObject)fields.list[i]);
            }
            return base.Serialize(obj);
        }
    }

    // ---------------------------------------
    // 受信時のコールバック
    // ---------------------------------------
    public Action<CommonData, RaidLoginStatusData> OnLoginStatusChange;
    public Action<CommonData, RaidInitData> OnInitData;
    public Action<CommonData, RaidUserInfoData> OnUserStatusInfo;
    public Action<CommonData, RaidRoomSyncData> OnSyncRoom;
    public Action<CommonData, RaidRoomInfoData, bool> OnRoomReady;
    public Action<CommonData> OnMemberReady;
    public Action<CommonData> OnSelectDeck;
    public Action<CommonData, RaidRoomPublicData> OnValidatePublicRoom;
    public Action<CommonData, RaidMemberFromServerData> OnNodeMemberNum;
    public Action<CommonData> OnRequestReconnectAck;
    public Action<CommonData, RaidReconnectSyncData> OnReconnectSyncData;
    public Action<CommonData, RaidShoutData> OnShout;
    public Action<CommonData, NewShoutData> OnShoutNew;
    public Action<CommonData, RaidQuizYesNoData> OnRaidQuizYesNoData;
    public Action<CommonData, RaidQuizMaltiAnswerAnswer> OnQuizMaltiAnswerAnswer;
    public Action<CommonData, RaidRematchRoomData> OnRematchRoomData;
    public Action<CommonData, RaidRematchReplyData> OnRematchReplyData;
    public Action<PACKET_TYPE_DETAIL, CommonData, JSONObject> OnRecvPacket;		// バトル中のその他のパケット

    // ---------------------------------------
    // public メソッド
    // ---------------------------------------
    public void AttachOwner(RaidManager owner) { m_owner = owner; }

    public void Initialize() {
        m_networkMember.MemberList.Clear();
        m_seqList.Clear();
        m_finishSequences = null;
        m_finishReflectionAttackSequences = null;
        m_finishReflectionSequences = null;
        m_rematchRoomData = null;
    }

    public void SetRoomID(int id) { m_roomId = id; }
    public int GetRoomID() { return m_roomId; }
    public void SetDBID(int id) { m_dbID = id; }
    public int GetDBID() { return m_dbID; }
    public void SetPassCode(string passCode) { m_passCode = passCode; }

    // パスコードで作ったルーム（近くの人・フレンドと遊ぶ）か
    public bool isNearingMode {
        get { return !string.IsNullOrEmpty(m_passCode); }
    }

    public RaidNetworkMember GetMemberList() { return m_networkMember; }

    public bool IsIncludeMemberList(long memberId) {
        return m_networkMember.IsIncludeMemberList(memberId);
    }

    public void SetSendActive(long memberId, bool isEnable) {
        m_networkMember.SetSendActive(memberId, isEnable);
    }

    // 再接続データからメンバーを復元
    public void LoadMemberList(RaidReconnectSyncData data) {
        m_networkMember.MemberList.Clear();
        foreach(RaidReconnectSyncData.RaidSyncMemberData member in data.m_memberList) {
            if(member.memberID == m_fromId || member.isLogout) {
                continue;
            }
            m_networkMember.AddMember(member.memberID, member.loginTime);
        }
    }

    public bool IsExistRematchRoomData {
        get { return m_rematchRoomData != null; }
    }

    public RaidRoomData GetRematchRoomData() {
        if(m_rematchRoomData == null) {
            return null;
        }
        RaidRoomData data = new RaidRoomData();
        data.dbID = m_rematchRoomData.dbID;
        data.roomID = m_rematchRoomData.roomID;
        data.hostAddr = m_rematchRoomData.hostAddr;
        data.port1 = m_rematchRoomData.port1;
        data.port2 = m_rematchRoomData.port2;
        data.endAddr = m_rematchRoomData.endAddr;
        data.memberID = m_rematchRoomData.memberID;
        data.loginTime = m_rematchRoomData.loginTime;
        data.passCode = m_rematchRoomData.passCode;
        return data;
    }

    // リザルトで使うシャウトと再挑戦以外の受信をやめる
    public void ResetReceiveAction() {
        OnLoginStatusChange = null;
        OnInitData = null;
        OnUserStatusInfo = null;
        OnSyncRoom = null;
        OnRoomReady = null;
        OnMemberReady = null;
        OnSelectDeck = null;
        OnValidatePublicRoom = null;
        OnNodeMemberNum = null;
        OnRequestReconnectAck = null;
        OnRaidQuizYesNoData = null;
        OnQuizMaltiAnswerAnswer = null;
        OnRecvPacket = null;
    }

    public override void Connect(string url) {
        if(IsHeartbeatDisconnected) {
            return;
        }
        RaidRegisterModel model = new RaidRegisterModel();
        model.RoomID = m_roomId;
        model.DBID = m_dbID;
        model.FromID = m_fromId;
        model.lt = LoginTime;
        model.PacketType = PACKET_TYPE.REGISTER;
        NativeConnect(url, model.Serialize());
    }

    public override void Close() {
        m_networkMember.MemberList.Clear();
        m_seqList.Clear();
        base.Close();
    }

    public bool IsSendRaidFinishComplete() {
        return IsCompleteSendAll(m_finishSequences);
    }

    public bool IsSendRaidReflectionAttackComplete() {
        return IsCompleteSendAll(m_finishReflectionAttackSequences);
    }

    public bool IsSendRaidReflectionComplete() {
        return IsCompleteSendAll(m_finishReflectionSequences);
    }

    bool IsCompleteSendAll(List<int> sequences) {
        if(sequences == null) {
            return true;
        }
        foreach(int i in sequences) {
            if(!IsCompleteSend(i)) {
                return false;
            }
        }
        return true;
    }

    // パケット共通初期化処理
    void PacketInit(RaidModelBase model, PACKET_TYPE_DETAIL detail) {
        model.DBID = m_dbID;
        model.RoomID = m_roomId;
        model.FromID = m_fromId;
        model.LoginTime = LoginTime;
        model.PacketType = PACKET_TYPE.QUIZ_NETWORK;
        model.PacketDetail = detail;
        model.IsHybrid = false;
    }

    // 共通データのデシリアライズ
    CommonData DeserializeCommonData(JSONObject jsonObj) {
        CommonData data = new CommonData();
        data.fromID = jsonObj.GetLong("f", 0);
        data.loginTime = jsonObj.HasField(WebSocketBase.PKT_K_FROM_LOGIN_TIME) ? jsonObj.GetLong(WebSocketBase.PKT_K_FROM_LOGIN_TIME, 0) : -1;
        return data;
    }

    #region Send系パケット
    // ルームの全メンバーに送る
    List<int> SendBroadCastPacket(RaidModelBase packetModel, PACKET_TYPE_DETAIL detail, bool isPromise) {
        PacketInit(packetModel, detail);
        List<int> idList = new List<int>();
        foreach(RaidNetworkMember.Info member in m_networkMember.MemberList) {
            if(!member.isSend) {
                continue;
            }
            packetModel.ToID.Clear();
            packetModel.ToID.Add(member.memberID);
            idList.Add(Send(packetModel, isPromise));
        }
        return idList;
    }

    // 指定のメンバーに送る
    int SendToMember(RaidModelBase packetModel, PACKET_TYPE_DETAIL detail, long memberId, bool isPromise) {
        PacketInit(packetModel, detail);
        packetModel.ToID.Add(memberId);
        return Send(packetModel, isPromise);
    }

    // サーバーに送る
    void SendToServer(RaidModelBase packetModel, PACKET_TYPE_DETAIL detail) {
        PacketInit(packetModel, detail);
        Send(packetModel, false);
    }

    void SendBroadCastFields(PACKET_TYPE_DETAIL detail, JSONObject fields) {
        RaidPacketModel model = new RaidPacketModel();
        if(fields != null) {
            model.fields = fields;
        }
        SendBroadCastPacket(model, detail, true);
    }

    public void SendOther(PACKET_TYPE_DETAIL detail) {
        SendBroadCastFields(detail, null);
    }

    public void SendInit(List<RaidInitData.Selector> list) {
        RaidInitModel model = new RaidInitModel();
        model.data.genreSelectList = list;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.INIT_DATA, true);
    }

    public void SendUserInfo(List<int> deckAttr, Dictionary<string, string> skillTypeDic) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        string[] keys = { RaidUserInfoData.DECK_ELEM_0, RaidUserInfoData.DECK_ELEM_1, RaidUserInfoData.DECK_ELEM_2, RaidUserInfoData.DECK_ELEM_3, RaidUserInfoData.DECK_ELEM_4 };
        for(int i = 0; i < keys.Length && i < deckAttr.Count; i++) {
            fields.AddField(keys[i], deckAttr[i]);
        }
        JSONObject skillObj = new JSONObject(JSONObject.Type.OBJECT);
        foreach(KeyValuePair<string, string> pair in skillTypeDic) {
            skillObj.AddField(pair.Key, pair.Value);
        }
        fields.AddField(RaidUserInfoData.SKILL_TYPE_KEY, skillObj);
        SendBroadCastFields(PACKET_TYPE_DETAIL.USER_STATUS_INFO, fields);
    }

    public void SendRoomSync(bool isBattleSpeedMode) {
        RaidRoomSyncData model = new RaidRoomSyncData();
        model.battleSpeedMode = isBattleSpeedMode ? 1 : 0;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.SYNC_ROOM, true);
    }

    public void SendRoomReady(RaidRoomInfoData info) {
        RaidRoomReadyModel model = new RaidRoomReadyModel();
        model.data = info;
        model.battleSpeedMode = EL_Singleton<GameManager>.GetInstance().IsRaidSpeedMode ? 1 : 0;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.ROOM_READY, true);
    }

    public void SendMemberReady() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.MEMBER_READY, null);
    }

    public void SendValidatePublicRoom(int tag = 0) {
        RaidRoomPublicData model = new RaidRoomPublicData();
        model.tags = tag;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.VALIDATE_PUBLIC_ROOM, true);
    }

    // ルームのタイムアウト（募集の締め切り）を切り替える
    public void SendChangeTimeOut(bool isChange) {
        RaidChangeTimeOutModel model = new RaidChangeTimeOutModel();
        model.m_isChange = isChange;
        SendToServer(model, PACKET_TYPE_DETAIL.CHANGE_TIME_OUT);
    }

    // ノードの参加人数をサーバーに問い合わせる
    public void RequestNodeMemberNum() {
        RaidMemberFromServerModel model = new RaidMemberFromServerModel();
        model.data.memberNum = m_networkMember.MemberList.Count + 1;
        SendToServer(model, PACKET_TYPE_DETAIL.PARTY_MEMBER_NUM);
    }

    // メンバーを切断させる（isLocal なら他のメンバーにもログアウトを知らせる）
    public void SendKillMember(long memberId, bool isLocal = false) {
        RaidLocalLogoutModel model = new RaidLocalLogoutModel();
        model.data.memberID = memberId;
        SendToServer(model, PACKET_TYPE_DETAIL.KILL_MEMBER);
        if(isLocal) {
            RaidLocalLogoutModel localModel = new RaidLocalLogoutModel();
            localModel.data.memberID = memberId;
            SendBroadCastPacket(localModel, PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL, true);
        }
    }

    public void SendRequestReconnect(long loginTime) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(WebSocketBase.PKT_K_LOGIN_TIME, loginTime.ToString());
        SendBroadCastFields(PACKET_TYPE_DETAIL.REQUEST_RECONNECT, fields);
    }

    public void SendRequestReconnectAck(long memberId) {
        SendToMember(new RaidPacketModel(), PACKET_TYPE_DETAIL.REQUEST_RECONNECT_ACK, memberId, true);
    }

    public void SendReconnectSyncData(long memberId, RaidReconnectSyncData data) {
        RaidReconnectSyncModel model = new RaidReconnectSyncModel();
        model.data = data;
        SendToMember(model, PACKET_TYPE_DETAIL.SYNC_DATA_RECONNECT, memberId, true);
    }

    public void SendShout(RaidShoutData.Type type) {
        RaidShoutModel model = new RaidShoutModel();
        model.data.type = type;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.GROUP_SHOUT, false);
    }

    public void SendShoutNew(int shoutID, int shoutType) {
        RaidNewShoutModel model = new RaidNewShoutModel();
        model.data.shoutID = shoutID;
        model.data.shoutType = shoutType;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.GROUP_SHOUT_NEW, false);
    }

    public void SendGenreSelect(int no) {
        RaidGenreSelectModel model = new RaidGenreSelectModel();
        model.data.genreNo = no;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.GENRE_SELECT, true);
    }

    public void SendTurnStart(List<RaidManager.RaidMemberCtrlData> memberList, int randomSeed, int fieldAttackRandomSeed, int genreSelector) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject memberArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach(RaidManager.RaidMemberCtrlData member in memberList) {
            Coop2PTurnStartData.StartData startData = new Coop2PTurnStartData.StartData();
            startData.id = member.memberID;
            startData.time = member.loginTime;
            memberArray.Add(startData.Serialize());
        }
        fields.AddField(Coop2PTurnStartData.START_MEMBER_DATA, memberArray);
        fields.AddField(Coop2PTurnStartData.START_RANDOM_SEED, randomSeed);
        fields.AddField(Coop2PTurnStartData.START_FIELD_ATTACK_RANDOM_SEED, fieldAttackRandomSeed);
        fields.AddField(Coop2PTurnEndData.SYNC_GENRE_SELECTOR, genreSelector);
        SendBroadCastFields(PACKET_TYPE_DETAIL.TURN_START, fields);
    }

    public void SendTurnEnd(bool isDied, int isDeadAttr, int resurrectionCount) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(RaidTurnEndData.RAID_IS_DIED, isDied);
        fields.AddField(RaidTurnEndData.RAID_IS_DEAD_ATTR, isDeadAttr);
        fields.AddField(RaidDiedData.RESURRECTION_COUNT, resurrectionCount);
        SendBroadCastFields(PACKET_TYPE_DETAIL.TURN_END, fields);
    }

    public void SendMemberAnswer(int no, int quizNo, float time, int curPt, List<RaidDamageInfo> damageList) {
        RaidMemberAnswerModel model = new RaidMemberAnswerModel();
        SetAnswerData(model, no, quizNo, time, curPt, damageList);
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.MEMBER_ANSWER, true);
    }

    public void SendMemberAnswer_SpotPictureQuiz(int no, float posX, float posY, int quizNo, float time, int curPt, List<RaidDamageInfo> damageList) {
        RaidMemberAnswerModel model = new RaidMemberAnswerModel();
        RaidMemberAnswerData_SpotPictureQuiz spotData = new RaidMemberAnswerData_SpotPictureQuiz();
        spotData.answerPosX = posX;
        spotData.answerPosY = posY;
        model.data = spotData;
        SetAnswerData(model, no, quizNo, time, curPt, damageList);
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.MEMBER_ANSWER_QUIZ_SPOTPICTURE, true);
    }

    void SetAnswerData(RaidMemberAnswerModel model, int no, int quizNo, float time, int curPt, List<RaidDamageInfo> damageList) {
        model.data.answerNo = no;
        model.data.quizNo = quizNo;
        model.data.answerTime = time;
        model.data.curPt = curPt;
        if(damageList != null) {
            model.atkData.damageList = damageList;
        }
    }

    public void SendAttackDamage(List<RaidDamageInfo> damageList) {
        RaidAttackModel model = new RaidAttackModel();
        model.data.damageList = damageList;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.ATTACK_DAMAGE, true);
    }

    public void SendBurstAttack(List<RaidDamageInfo> damageList) {
        if(damageList == null || damageList.Count <= 0) {
            return;
        }
        RaidAttackModel model = new RaidAttackModel();
        model.data.damageList = damageList;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.BURST_ATTACK_DAMGE, true);
    }

    public void SendReflectionAttack(List<RaidDamageInfo> damageList) {
        RaidAttackModel model = new RaidAttackModel();
        model.data.damageList = damageList;
        m_finishReflectionAttackSequences = SendBroadCastPacket(model, PACKET_TYPE_DETAIL.REFLECTION_ATTACK_DAMAGE, true);
    }

    public void SendReflectionFinished(bool isFinished) {
        RaidReflectionFinishModel model = new RaidReflectionFinishModel();
        model.data.IsFinishReflectionAttack = isFinished;
        m_finishReflectionSequences = SendBroadCastPacket(model, PACKET_TYPE_DETAIL.REFLECTION_ATTACK_FINISH, true);
    }

    public void SendAttackFinishData(float allHpRatio, int deadCardNum) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(WebSocketBase.PKT_K_MEMBER_ALL_HP_RATIO, allHpRatio);
        fields.AddField(RaidMemberAttackFinishData.DEAD_CARD_NUM, deadCardNum);
        SendBroadCastFields(PACKET_TYPE_DETAIL.MEMBER_ATTACK_FINISH, fields);
    }

    public void SendStartQteData() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.MEMBER_START_QTE, null);
    }

    public void SendDied(int dno, int resurrectionCount) {
        RaidDiedModel model = new RaidDiedModel();
        model.data.dno = dno;
        model.data.resurrectionCount = resurrectionCount;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.DIED, true);
    }

    public void SendContinue(bool isContinue, int dno, bool isTurnWaitResurrect) {
        RaidContinueModel model = new RaidContinueModel();
        model.data.IsContinue = isContinue;
        model.data.dno = dno;
        model.data.isTurnWaitResurrect = isTurnWaitResurrect;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.CONTINUE, true);
    }

    public void SendMemberInfo(float allHpRatio, bool isSyncDiedInfo, bool isDied, int resurrectionCount) {
        RaidMemberInfoModel model = new RaidMemberInfoModel();
        model.data.allHpRatio = allHpRatio;
        model.data.isSyncDiedInfo = isSyncDiedInfo;
        model.data.isDied = isDied;
        model.data.resurrectionCount = resurrectionCount;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.MEMBER_INFO, true);
    }

    public void SendSkillAttack(SkillData skillData, List<RaidDamageInfo> damageList, int enemyIndex) {
        RaidSkillAttackModel model = new RaidSkillAttackModel();
        model.data.skillData = skillData;
        model.data.skillType = RaidSkillData.SkillType.Attack;
        model.data.targetType = (SkillData.Target)skillData.target;
        model.data.enemyId = enemyIndex;
        model.data.damages = new List<RaidDamageSimulator.Damage>();
        foreach(RaidDamageInfo info in damageList) {
            RaidDamageSimulator.Damage damage = new RaidDamageSimulator.Damage();
            damage.attr = info.attr;
            damage.damage = info.damage;
            damage.partsId = info.partsID;
            damage.enemyId = info.enemyID;
            model.data.damages.Add(damage);
        }
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.SS_ATTACK, true);
    }

    public void SendSkillEffected() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SS_EFFECTED, null);
    }

    public void SendSubmissionData(int totalDamageMax, int numAliveChar, int numEnemyChangeState, int numUsedSpSkill, int totalCorrectAll, int charDeadCount) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(RaidSubmissionData.RAID_TOTAL_DAMATE_MAX, totalDamageMax);
        fields.AddField(RaidSubmissionData.RAID_NUM_ALIVE_CHAR, numAliveChar);
        fields.AddField(RaidSubmissionData.RAID_NUM_ENEMY_CHANGE_STATE, numEnemyChangeState);
        fields.AddField(RaidSubmissionData.RAID_NUM_USED_SPSKILL, numUsedSpSkill);
        fields.AddField(RaidSubmissionData.RAID_TOTAL_CORRECT_ALL, totalCorrectAll);
        fields.AddField(RaidSubmissionData.RAID_CHAR_DEAD_COUNT, charDeadCount);
        SendBroadCastFields(PACKET_TYPE_DETAIL.SUBMISSION_DATA, fields);
    }

    public void SendSyncEnemyInfo(RaidEnemySyncData[] enemies) {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_ENEMY, MakeEnemyFields(enemies));
    }

    public void SendSyncEnemyInfoForDieSync(RaidEnemySyncData[] enemies) {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_ENEMY_FOR_DIE_SYNC, MakeEnemyFields(enemies));
    }

    JSONObject MakeEnemyFields(RaidEnemySyncData[] enemies) {
        JSONObject enemyArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach(RaidEnemySyncData enemy in enemies) {
            enemyArray.Add(enemy.Serialize());
        }
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(KEY_ENEMY_LIST, enemyArray);
        return fields;
    }

    // 送られてきた敵の情報（MakeEnemyFieldsの逆）
    public RaidEnemySyncData[] ReadEnemyFields(JSONObject fields) {
        List<RaidEnemySyncData> enemies = new List<RaidEnemySyncData>();
        JSONObject enemyArray = fields.GetField(KEY_ENEMY_LIST);
        if(enemyArray != null && enemyArray.list != null) {
            foreach(JSONObject item in enemyArray.list) {
                RaidEnemySyncData enemy = new RaidEnemySyncData();
                enemy.Deserialize(item);
                enemies.Add(enemy);
            }
        }
        return enemies.ToArray();
    }

    public void SendQuizState(QuizManager.State state) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField("qst", (int)state);
        SendBroadCastFields(PACKET_TYPE_DETAIL.QUIZ_STATE_CHANGE, fields);
    }

    public void SendSyncEnemyInfoComplete() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_ENEMY_COMPLETE, null);
    }

    public void SendEnemyDieSync() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.RAID_ENEMY_DIE_SYNC, null);
    }

    public void SendSyncReady() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_READY, null);
    }

    public void SendSyncGenealWait() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_GENELAL_WAIT, null);
    }

    public void SendCompleteBuffs() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_PROCESS_BUFF, null);
    }

    public void SendCompleteMemberBuffs() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.SYNC_PROCESS_MEMBER_BUFF, null);
    }

    public void SendBattleFinish() {
        m_finishSequences = SendBroadCastPacket(new RaidPacketModel(), PACKET_TYPE_DETAIL.BATTLE_FINISH, true);
    }

    public void SendRoomClosed() {
        SendBroadCastFields(PACKET_TYPE_DETAIL.ROOM_CLOSE, null);
    }

    public void SendQuizYesNoAnser(int correctParam, bool isCorrect, long memberId, bool isFinalAnswer) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(RaidQuizYesNoData.MEMBER_ID, memberId.ToString());
        fields.AddField(RaidQuizYesNoData.CORRECT_PARAM, correctParam);
        fields.AddField(RaidQuizYesNoData.IS_CORRECT, isCorrect ? 1 : 0);
        fields.AddField(RaidQuizYesNoData.FINISH_FLAG, isFinalAnswer ? 1 : 0);
        SendBroadCastFields(PACKET_TYPE_DETAIL.QUIZ_YESNO_ANSWER, fields);
    }

    public void SendQuizMultiAnswerAnswer(int answerIndex, long memberId) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(RaidQuizMaltiAnswerAnswer.ANSWER_INDEX, answerIndex);
        fields.AddField(RaidQuizMaltiAnswerAnswer.MEMBER_ID, memberId.ToString());
        SendBroadCastFields(PACKET_TYPE_DETAIL.QUIZ_MULTIANSWER_ANSWER, fields);
    }

    public void SendAnswerQuizChangeChara(string selectChara, int blankIndex, bool isFinalAnswer) {
        JSONObject fields = new JSONObject(JSONObject.Type.OBJECT);
        fields.AddField(RaidQuizChangeCharaData.SELECT_CHARA, selectChara);
        fields.AddField(RaidQuizChangeCharaData.BLANK_INDEX, blankIndex);
        fields.AddField(RaidQuizChangeCharaData.FINISH_FLAG, isFinalAnswer ? 1 : 0);
        SendBroadCastFields(PACKET_TYPE_DETAIL.MEMBER_ANSWER_QUIZ_CHANGECHARA, fields);
    }

    public void SendRematchRoomData(RaidRoomData roomData) {
        RaidRematchRoomModel model = new RaidRematchRoomModel();
        model.data.dbID = roomData.dbID;
        model.data.roomID = roomData.roomID;
        model.data.hostAddr = roomData.hostAddr;
        model.data.port1 = roomData.port1;
        model.data.port2 = roomData.port2;
        model.data.endAddr = roomData.endAddr;
        model.data.memberID = roomData.memberID;
        model.data.loginTime = roomData.loginTime;
        model.data.passCode = roomData.passCode;
        SendBroadCastPacket(model, PACKET_TYPE_DETAIL.REMATCH_ROOM_DATA, true);
    }
    #endregion // Send系

    #region Receive系パケット
    // メッセージを受け取った
    protected override void ReceivedMessage(PACKET_TYPE packetType, int id, JSONObject jsonObj) {
        if((packetType == PACKET_TYPE.HEARTBEAT) || (packetType == PACKET_TYPE.ACK)) {
            return;
        }

        PACKET_TYPE_DETAIL type = (PACKET_TYPE_DETAIL)jsonObj.GetInt("d", 0);
        int seqNo = jsonObj.HasField("s") ? jsonObj.GetInt("s", 0) : -1;
        long fromID = jsonObj.HasField("f") ? jsonObj.GetLong("f", 0) : -1;

        // 再送されたパケットは一度だけ処理する
        if((seqNo != -1) && (fromID != -1) && (type < PACKET_TYPE_DETAIL.CONFIRM_PACKET)) {
            List<int> seqNoList;
            if(!m_seqList.TryGetValue(fromID, out seqNoList)) {
                seqNoList = new List<int>();
                m_seqList.Add(fromID, seqNoList);
            }
            if(!CheckPacketSequence(seqNoList, seqNo, PacketSeqListSize)) {
                return;
            }
        }

        CommonData commonData = DeserializeCommonData(jsonObj);
        switch(type) {
            case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS:			// メンバー出入り通知
            case PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL:
                ReceiveLoginStatus(commonData, jsonObj, type == PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL);
                break;
            case PACKET_TYPE_DETAIL.INIT_DATA:						// 初期化データ送信
                ReceiveData(OnInitData, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.USER_STATUS_INFO:				// ユーザー状態受け取り
                ReceiveData(OnUserStatusInfo, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.SYNC_ROOM:						// ルーム設定の同期
                if(OnSyncRoom != null) {
                    RaidRoomSyncData syncData = new RaidRoomSyncData();
                    syncData.Deserialize(jsonObj);
                    OnSyncRoom(commonData, syncData);
                }
                break;
            case PACKET_TYPE_DETAIL.ROOM_READY:						// ルーム作成完了
                if(OnRoomReady != null) {
                    RaidRoomReadyModel model = new RaidRoomReadyModel();
                    model.Deserialize(jsonObj);
                    OnRoomReady(commonData, model.data, model.battleSpeedMode > 0);
                }
                break;
            case PACKET_TYPE_DETAIL.MEMBER_READY:					// メンバー作成完了
                if(OnMemberReady != null) OnMemberReady(commonData);
                break;
            case PACKET_TYPE_DETAIL.SELECT_DECK:					// デッキ選択
                if(OnSelectDeck != null) OnSelectDeck(commonData);
                break;
            case PACKET_TYPE_DETAIL.VALIDATE_PUBLIC_ROOM:			// 公開ルーム参加可否
                if(OnValidatePublicRoom != null) {
                    RaidRoomPublicData publicData = new RaidRoomPublicData();
                    publicData.Deserialize(jsonObj);
                    OnValidatePublicRoom(commonData, publicData);
                }
                break;
            case PACKET_TYPE_DETAIL.PARTY_MEMBER_NUM:				// メンバーの数
                ReceiveData(OnNodeMemberNum, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.REQUEST_RECONNECT_ACK:			// 再接続の要求への応答
                if(OnRequestReconnectAck != null) OnRequestReconnectAck(commonData);
                break;
            case PACKET_TYPE_DETAIL.SYNC_DATA_RECONNECT:			// 再接続　データ同期
                ReceiveData(OnReconnectSyncData, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.GROUP_SHOUT:					// ルームメンバー向けシャウト
                ReceiveData(OnShout, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.GROUP_SHOUT_NEW:
                ReceiveData(OnShoutNew, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.QUIZ_YESNO_ANSWER:
                ReceiveData(OnRaidQuizYesNoData, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.QUIZ_MULTIANSWER_ANSWER:
                ReceiveData(OnQuizMaltiAnswerAnswer, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.REMATCH_ROOM_DATA:				// リマッチ
                m_rematchRoomData = new RaidRematchRoomData();
                m_rematchRoomData.Deserialize(jsonObj);
                if(OnRematchRoomData != null) OnRematchRoomData(commonData, m_rematchRoomData);
                break;
            case PACKET_TYPE_DETAIL.REMATCH_REPLY:					// リマッチ
                ReceiveData(OnRematchReplyData, commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.MEMBER_ATTACK_FINISH:			// 攻撃終了の同期
                ReceiveData<RaidMemberAttackFinishData>((common, data) => m_owner.SetAttackFinishSyncData(common.fromID, data), commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.MEMBER_START_QTE:				// 開始QTEの同期
                ReceiveData<RaidMemberStartQteData>((common, data) => m_owner.SetStartQteSyncData(common.fromID, data), commonData, jsonObj);
                break;
            case PACKET_TYPE_DETAIL.MEMBER_ANSWER_QUIZ_CHANGECHARA:	// 文字入れ替えクイズの回答
                ReceiveData<RaidQuizChangeCharaData>((common, data) => m_owner.SetQuizChangeCharaAnswerData(common.fromID, data), commonData, jsonObj);
                break;
            default:
                // バトル中のパケットはクイズに渡す
                if(OnRecvPacket != null) OnRecvPacket(type, commonData, jsonObj);
                break;
        }
    }

    void ReceiveData<T>(Action<CommonData, T> onAction, CommonData commonData, JSONObject jsonObj) where T : ReceiveDataBase, new() {
        if(onAction == null) {
            return;
        }
        T data = new T();
        data.Deserialize(jsonObj);
        onAction(commonData, data);
    }

    void ReceiveLoginStatus(CommonData commonData, JSONObject jsonObj, bool fromClient) {
        RaidLoginStatusData data = new RaidLoginStatusData();
        data.Deserialize(jsonObj);
        bool isChanged = false;

        if(data.IsLogin) {		// ログイン
            bool isNewMember = m_networkMember.AddMember(commonData.fromID, data.loginTime);

            // 新しいメンバーに自分がいることを知らせる
            if(isNewMember && !fromClient) {
                RaidLoginModel model = new RaidLoginModel();
                model.data.IsLogin = true;
                model.data.loginTime = LoginTime;
                SendToMember(model, PACKET_TYPE_DETAIL.MEMBER_LOGIN_STATUS_LOCAL, commonData.fromID, true);
            }
            isChanged = isNewMember;
        } else {
            if(fromClient) {
                RaidLocalLogoutData logoutData = new RaidLocalLogoutData();
                logoutData.Deserialize(jsonObj);
                commonData.fromID = logoutData.memberID;
            }

            if(m_networkMember.DelMember(commonData.fromID)) {
                // ログアウトしていたら、再送待ちキューから削除する。
                RemoveResendQueueFromMemberID(commonData.fromID);
                m_seqList.Remove(commonData.fromID);
                isChanged = true;
            }
        }
        if(isChanged && OnLoginStatusChange != null) {
            OnLoginStatusChange(commonData, data);
        }
    }
    #endregion // Receive系

    // ---------------------------------------
    // private メンバ変数
    // ---------------------------------------
    private const int PacketSeqListSize = 32;
    private const string KEY_ENEMY_LIST = "el";

    RaidManager m_owner = null;
    RaidNetworkMember m_networkMember = new RaidNetworkMember();
    public long LoginTime = 0;
    private int m_roomId = 0;
    private int m_dbID = 0;
    private string m_passCode = string.Empty;
    RaidRematchRoomData m_rematchRoomData = null;

    Dictionary<long, List<int>> m_seqList = new Dictionary<long, List<int>>();

    List<int> m_finishSequences = null;
    List<int> m_finishReflectionAttackSequences = null;
    List<int> m_finishReflectionSequences = null;
}

// ルームのメンバー（協力プレイと同じ管理）
public class RaidNetworkMember : Coop2PWebSocket.Coop2PNetworkMember {
}
