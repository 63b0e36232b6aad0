/*
 * Base class for a Unity WebSocket client built on BestHTTP that sends JSON packets and resends
 * any it marks as needing delivery until the peer acknowledges them. NativeConnect opens the
 * socket and queues incoming text. Update drains that queue on each frame, splits it at '|' and
 * runs each JSON packet through the handler chain on ReceivePacketAction: heartbeat check,
 * resend-queue removal, ACK reply, then the subclass's ReceivedMessage. Two coroutines run while
 * connected: one resends unacknowledged packets every RESEND_INTERVAL, the other sends heartbeats
 * and closes the connection when replies stop or the app was paused too long. Close stops both
 * coroutines, drops every handler and clears all pending state.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using System.Text;

using PACKET_INFO = JSONObject;

public abstract class QuizWebSocketBase
: MonoBehaviour
{
    enum CONNECTION_STATUS
    {
        NONE,
        CONNECTED,
        OPENING,
        CLOSED,
        ERROR,
    }

    /// <summary>
    /// Used two ways: as the divisor for the heartbeat send interval (15 / 5 = 3 seconds) and as
    /// the number of consecutive negative "lt" heartbeat replies that count as a disconnect.
    /// </summary>
    private readonly int DEFAULT_SYSTEM_TIMEOUT_COUNTER = 5;
    /// <summary>
    /// Seconds without a heartbeat reply, or of app pause, after which the connection is treated as
    /// lost.
    /// </summary>
    private float m_heartbeatTimeout = DEFAULT_HEARTBEAT_TIMEOUT;

    public const int DISPLAY_WARNING_PACKET_SIZE = 1024 * 2;
    public const char PACKET_SEPARATE_SYMBOL = '|';
    public const float DEFAULT_HEARTBEAT_TIMEOUT = 15f;
    public const int MAX_CONNECT_FAILED = 10;
    public const float RESEND_INTERVAL = 5f;

    public Action<PACKET_TYPE, int, PACKET_INFO> ReceivePacketAction;

    /// <summary>
    /// Set to the length of the last app pause on resume; SendHeartbeats compares it with the
    /// heartbeat timeout.
    /// </summary>
    protected float m_passTime;
    /// <summary>
    /// Counts down from DEFAULT_SYSTEM_TIMEOUT_COUNTER in CheckDisconnectedWhileSleep; reaching
    /// zero triggers the heartbeat timeout.
    /// </summary>
    private int m_timeoutCount = 0;
    private int m_packetUniqueID = 0;
    protected BestHTTP.WebSocket.WebSocket m_Sock;

    private bool m_heartbeatDisconnected = false;
    /// <summary>
    /// Unscaled seconds since the last heartbeat reply; reset by ReceiveHeartbeatReplys.
    /// </summary>
    private float m_hbCount = 0;
    private DateTime m_pauseTimer = DateTime.Now;
    /// <summary>
    /// Reconnect attempts since the last successful open; OnOpen resets it to zero.
    /// </summary>
    private int m_ConnectFailed = 0;

    protected string m_url;
    protected string m_myToken = string.Empty;
    /// <summary>
    /// Sender ID of the last packet this client acknowledged; while it is above zero, negative "lt"
    /// values count toward a disconnect.
    /// </summary>
    protected long m_fromId;
    protected long m_toId;
    private bool m_IsConnect = false;
    private bool m_isResume = false;
    private Action<int> m_wsClosed = null;

    private List<Exception> _errorList = new List<Exception>();
    private List<string> m_sendList = new List<string>();

    /// <summary>
    /// Packets sent with a delivery promise, keyed by sequence number, waiting for an ACK whose
    /// "ack" field matches the key.
    /// </summary>
    private Dictionary<int, ResendPacketStruct> m_ResendPacket = new Dictionary<int, ResendPacketStruct>();
    /// <summary>
    /// Raw messages from OnMessage are held here until Update hands them to ReceivePacket during
    /// the frame.
    /// </summary>
    private Queue<string> m_TemporaryQueue = new Queue<string>();

    [SerializeField]
    private Dictionary<int, int> sentPacketNumMap = new Dictionary<int, int>();

    [SerializeField]
    private Dictionary<int, int> sentAckNumMap = new Dictionary<int, int>();

    private int m_sequence = 0;

    public Action HeartbeatDisconnected;
    public Action<Exception> ErrorOccurred;

    private CONNECTION_STATUS m_CurrentConnectionStatus = CONNECTION_STATUS.NONE;


	//----------------------------------------------------------------------------------
	// System Packet：HEARTBEAT
	//----------------------------------------------------------------------------------
	private class HeatBeatPacket : WebSocketBase
	{
		/// <summary>
		/// Writes "f", "p" and "c" always, "s" only when Promise is 1, and the ACK field only for a
		/// positive AckNo. Heartbeats are sent without a promise, so they carry no "s".
		/// </summary>
		public override string Serialize(JSONObject postingJson) {
			if (null == postingJson) {
				postingJson = new JSONObject( JSONObject.Type.OBJECT );
			}
			postingJson.AddField("f", FromID.ToString());
			postingJson.AddField("p", Promise);
			postingJson.AddField("c", (int)PacketType);
			if (1 == Promise) {
				postingJson.AddField("s", SeqNo);
			}
			if ( 0 < AckNo) {
				postingJson.AddField(PKT_K_ACK_ID, AckNo);
			}
			return (postingJson.ToString());
		}
	}

    //----------------------------------------------------------------------------------
    // ResendPacketStruct：
    //----------------------------------------------------------------------------------
    private class ResendPacketStruct
    {
        private float m_SendTime = 0;
        private int m_Sequence = 0;
        private int m_resendCount = 0;
        private string m_stream = string.Empty;
        /// <summary>
        /// Recipients of the packet; RemoveResendQueueFromMemberID uses this list to drop pending
        /// packets meant for a member.
        /// </summary>
        public List<long> toIDList = new List<long>();

        public float SendTime {
            get { return m_SendTime; }
            set { m_SendTime = value; }
        }
        public int Sequence {
            get { return m_Sequence; }
            set { m_Sequence = value; }
        }
        public int ResendCount {
            get { return m_resendCount; }
            set { m_resendCount = value; }
        }
        public string Stream {
            get { return m_stream; }
            set { m_stream = value; }
        }
    }

    public abstract void Connect(string url);
    protected abstract void ReceivedMessage(PACKET_TYPE packetType, int id, PACKET_INFO packetJsonObj);

    public string GetUrl()
    {
        return m_url;
    }

    public bool IsResume
    {
        get {
            return m_isResume;
        }
    }

    public void SetMyID(long id)
    {
        m_fromId = id;
    }

    public long GetMyID ()
    {
        return m_fromId;
    }

    public void SetWSClosed(Action<int> _act)
    {
        m_wsClosed = _act;
    }

    public void ResetPassedTime()
    {
        m_passTime = 0.0f;
    }

    //タイムアウトの秒数をデフォルトに戻します
    public void ResetTimeoutSec()
    {
        m_heartbeatTimeout = DEFAULT_HEARTBEAT_TIMEOUT;
    }

    //タイムアウトの秒数を指定します
    public void SetTimeoutSec(float sec)
    {
        m_heartbeatTimeout = sec;
    }

    private CONNECTION_STATUS CurrentConnectionStatus
    {
        get {
            return m_CurrentConnectionStatus;
        }
        set
        {
            m_CurrentConnectionStatus = value;
        }
    }

    public bool IsConnect()
    {
        return (CurrentConnectionStatus == CONNECTION_STATUS.CONNECTED);
    }

    private bool m_ErrorCheck
    {
        get { return false; }
    }

    /// <summary>
    /// Drains every queued message in one frame, but only while connected and not
    /// heartbeat-disconnected; otherwise messages stay queued until Close or ResetData clears them.
    /// </summary>
    private void Update()
    {
        while (IsConnected() && !IsHeartbeatDisconnected && 0 < m_TemporaryQueue.Count)
        {
            ReceivePacket(m_TemporaryQueue.Dequeue());
        }
    }

    private void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// DateTime.Now is wall-clock time, so the measured pause includes time the device slept. A
    /// pause of at least m_heartbeatTimeout (15 s by default) ends the connection at the next check
    /// in SendHeartbeats.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (isPause) {
            m_pauseTimer = DateTime.Now;
            m_isResume = false;
            return;
        }

        //アプリが再開（復帰）
        TimeSpan t = DateTime.Now - m_pauseTimer;
        m_passTime = (float)t.TotalSeconds;
        m_isResume = true;
    }

    public bool IsConnected()
    {
        return m_IsConnect;
    }

    public bool IsHeartbeatDisconnected
    {
        get { return m_heartbeatDisconnected; }
    }

    public int HeartBeatFaildCount
    {
        // Number of consecutive negative "lt" replies seen so far: 5 minus the remaining count, so
        // after 2 such replies it returns 2.
        get { return DEFAULT_SYSTEM_TIMEOUT_COUNTER - m_timeoutCount; }
    }

    /// <summary>
    /// m_ErrorCheck returns false, so the exception reaches only ErrorOccurred subscribers and is
    /// not kept in _errorList.
    /// </summary>
    protected virtual void OnErrorOccurred(EventArgs e, Exception ex)
    {
        if (ErrorOccurred != null)
        {
            ErrorOccurred(ex);
        }
        //Closeを送った時のエラーは無視する
        if(m_ErrorCheck == true)_errorList.Add(ex);
    }

    protected void ReceivePacket(string receivePackets)
    {
        if (null == receivePackets || 0 == receivePackets.Length ){
            return;
        }

        //ひとまとめに送られてきた可能性のあるパケットを分離する
        string[] splitReceivePackets = receivePackets.Split(PACKET_SEPARATE_SYMBOL);

        // The server may batch several JSON packets into one message, joined by
        // PACKET_SEPARATE_SYMBOL; each part is parsed and dispatched separately, in order.
        foreach( string jsonStr in splitReceivePackets )
        {
            PACKET_INFO packetJsonObj = new PACKET_INFO(jsonStr);

            if (null != packetJsonObj)
            {
				PACKET_TYPE packetType = (PACKET_TYPE)packetJsonObj.GetInt ("c", 0);
				// The id passed to every handler is always 0; handlers must read anything they
				// need from the JSON itself.
				int id = 0;

                DebugOnReceiveDequeuedPacket(packetType, jsonStr);

                //データの格納・処理
                if( ReceivePacketAction != null)
                {//Receiveしたパケットが格納されているアクション
                    ReceivePacketAction(packetType, id, packetJsonObj);
                }
            }
        }
    }

    /// <summary>
    /// The stream argument is the first packet sent once the socket opens. m_url is kept so
    /// Reconnect can call Connect with the same address.
    /// </summary>
    protected void NativeConnect(string wsURL, string stream)
    {
        m_url = wsURL;
        m_timeoutCount = DEFAULT_SYSTEM_TIMEOUT_COUNTER;

        m_Sock = new BestHTTP.WebSocket.WebSocket(new Uri(wsURL));
        m_Sock.OnOpen += (BestHTTP.WebSocket.WebSocket ws) =>
        {
            //Connecting WebSocket.
            CurrentConnectionStatus = CONNECTION_STATUS.CONNECTED;
            NativeSend(stream);

            m_IsConnect = true;

            // Handlers are added on each open, and Close sets the action to null, so a reopen
            // after Close does not stack duplicates. The order matters: heartbeat and ACK
            // bookkeeping run before the subclass sees the packet.
            ReceivePacketAction += ReceiveHeartbeatReplys;
            ReceivePacketAction += RemoveResendQueue;
            ReceivePacketAction += CheckAndSendAck;
            ReceivePacketAction += ReceivedMessage;

            // Coroutines are started by name, so renaming ResendPacket or SendHeartbeats breaks
            // these calls without a compile error.
            StartCoroutine("ResendPacket");
            StartCoroutine("SendHeartbeats");

            m_ConnectFailed = 0;

        };

        m_Sock.OnMessage += (BestHTTP.WebSocket.WebSocket ws, string message) =>
        {
            //Got message from the server:msg
            m_TemporaryQueue.Enqueue(message);
        };

        m_Sock.OnClosed += (BestHTTP.WebSocket.WebSocket ws, UInt16 code, string message) =>
        {
            //Closed WebSocket.
            CurrentConnectionStatus = CONNECTION_STATUS.CLOSED;
            m_IsConnect =false;
            // The close code from the socket is passed to the callback registered with
            // SetWSClosed.
            if(m_wsClosed != null)m_wsClosed((int)code);
        };

        m_Sock.OnError += (BestHTTP.WebSocket.WebSocket ws, Exception ex) =>
        {
            // Error
            CurrentConnectionStatus = CONNECTION_STATUS.ERROR;
            OnErrorOccurred(System.EventArgs.Empty, ex);
            m_IsConnect = false;
        };

        // Status stays OPENING until OnOpen, OnClosed or OnError changes it; IsConnect reports
        // true only for CONNECTED.
        CurrentConnectionStatus = CONNECTION_STATUS.OPENING;
        m_Sock.Open();
    }

    /// <summary>
    /// Checks once per frame and calls Reconnect as soon as the connected flag goes false.
    /// </summary>
    private System.Collections.IEnumerator MonitorConnection()
    {        
        while (IsConnected())
            yield return null;

        Reconnect();
    }

    /// <summary>
    /// Waits two seconds before reconnecting.
    /// </summary>
    private System.Collections.IEnumerator ReConnectingAfterSleeping()
    {
        yield return new WaitForSeconds(2f);
        Reconnect();
    }

    private void Reconnect()
    {
        // Post-increment compare: calls made while the counter is 0 to 9 reconnect, so the
        // eleventh call without a successful open shows the network error dialog instead, and its
        // OK button moves to the FATAL scene.
        if(m_ConnectFailed++ >= MAX_CONNECT_FAILED)
        {
            //接続できません
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_OK,-100000,
                (int _ret)=>{
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                },
                0);
            return;
        }

        Connect(m_url);
    }

    private System.Collections.IEnumerator SendHeartbeats()
    {
        HeatBeatPacket hbPacket = new HeatBeatPacket();
        hbPacket.PacketType = PACKET_TYPE.HEARTBEAT;

        float lastTime = Time.realtimeSinceStartup;
        // With the defaults, 15 / 5 gives a heartbeat every 3 seconds of real time, measured from
        // Time.realtimeSinceStartup.
        float hbDefTime = DEFAULT_HEARTBEAT_TIMEOUT / DEFAULT_SYSTEM_TIMEOUT_COUNTER,hbTime = hbDefTime;
        m_hbCount = 0f;
        m_passTime = 0f;

        while(IsConnected() && !IsHeartbeatDisconnected){
            hbTime -= (Time.realtimeSinceStartup - lastTime);

            // HeartBeat送信
            if (hbTime <= 0) {
				hbPacket.FromID = m_fromId;
                Send<HeatBeatPacket>(hbPacket, false);

                //reset sendHeartBeat time
                hbTime = hbDefTime;

                DebugOnSendHeartBeatPacket(hbDefTime, Time.realtimeSinceStartup);
            }

            //ハートビートの受信タイムアウト計測
            m_hbCount += Time.unscaledDeltaTime;

            lastTime = Time.realtimeSinceStartup;
            yield return null;

            // Checked after the yield, so a timeout fires at most one frame late; either a missing
            // reply or a long app pause closes the connection.
            if (m_hbCount >= m_heartbeatTimeout || m_passTime >= m_heartbeatTimeout)
            {
                OnHeartbeatTimeout();
            }
        }
    }

    private void ReceiveHeartbeatReplys(PACKET_TYPE packetType, int id, PACKET_INFO packetJsonObj)
    {
        if( packetType == PACKET_TYPE.HEARTBEAT)
        {
            if(m_heartbeatDisconnected) return;

            //最大遅延時間 lt = lastReceivedTime
            float lastTime = packetJsonObj.GetFloat("lt", 0);
            // A reported delay ("lt") at or above the timeout ends the connection at once.
            // Otherwise CheckDisconnectedWhileSleep must see five negative values in a row before
            // it does.
            if(lastTime >= m_heartbeatTimeout || CheckDisconnectedWhileSleep(lastTime)){
                OnHeartbeatTimeout();
            }

            // Any heartbeat reply restarts the reply-timeout measurement in SendHeartbeats.
            m_hbCount = 0f;
        }
    }

    private void OnHeartbeatTimeout()
    {
        m_heartbeatDisconnected = true;

        // Close is called before the event is raised, so subscribers see a socket already closing
        // with its coroutines and handlers removed.
        Close();
        OnHeartbeatDisconnected(System.EventArgs.Empty);
    }

    private bool CheckDisconnectedWhileSleep(float lasttime)
    {
        // Example: with a peer set, "lt" of -1 five times running takes the count 5→0 and returns
        // true; any other reply between them resets it to 5.
        if (m_toId > 0 && lasttime < 0) {
            m_timeoutCount--;
        } else {
            m_timeoutCount = DEFAULT_SYSTEM_TIMEOUT_COUNTER;
        }

        return m_timeoutCount == 0 ? true : false;

    }

    protected virtual void OnHeartbeatDisconnected(EventArgs e)
    {
        if (HeartbeatDisconnected != null)
        {
            HeartbeatDisconnected();
        }
    }

    public virtual void Close()
    {
        StopAllCoroutines();
        // Clearing the action also removes handlers added from outside this class.
        ReceivePacketAction = null;

        ResetData();
        
        if (m_Sock != null)
        {
            m_Sock.Close();
        }
    }

    /// <summary>
    /// Clears queued incoming messages and pending resends, so packets still unacknowledged at this
    /// point are never resent.
    /// </summary>
    public virtual void ResetData()
    {
        m_TemporaryQueue.Clear();
        m_ResendPacket.Clear();
        m_heartbeatDisconnected = false;
        m_timeoutCount = DEFAULT_SYSTEM_TIMEOUT_COUNTER;
        m_passTime = 0f;
        sentPacketNumMap.Clear();
        sentAckNumMap.Clear();
    }

    public int Send<T>(T model, bool promise = true) where T : WebSocketBase
    {
        return Send(model, typeof(T), promise);
    }

    /// <summary>
    /// Unique ID and sequence numbers come from per-instance counters. Packets without a promise
    /// get SeqNo -1 and are never stored, so IsCompleteSend(-1) is always true.
    /// </summary>
    public int Send(WebSocketBase model, System.Type type, bool promise = true)
    {
        model.Version = NetworkNative.getNativeVersionName();
        model.ClientType = WebSocketBase.GetClientType();
        model.UniqueID = m_packetUniqueID++;

        if (promise == true)
        {
            // Wraps within seven digits: when m_sequence reaches 10000000 the packet gets 0, then
            // 1, and so on.
            model.SeqNo = (++m_sequence)%10000000;
        }
        else
        {
            model.SeqNo = -1;
        }
        model.Promise = (promise == true) ? 1 : 0;

        string requestBodyString = model.Serialize(null);
        DebugOnBeforeNativeSend(model.PacketType, requestBodyString);

        NativeSend(requestBodyString);

        //保証が必要ならば配送待ちパケットへ登録
        if(promise == true)
        {
            ResendPacketStruct storeData = new ResendPacketStruct();
            model.Resent = true;
            storeData.Stream = requestBodyString;
            storeData.SendTime = Time.unscaledTime;
            storeData.Sequence = model.SeqNo;
            foreach (long toID in model.ToID) {
                storeData.toIDList.Add (toID);
            }
            // Dictionary.Add throws if this sequence number is still pending, which can happen
            // after the counter wraps.
            m_ResendPacket.Add(model.SeqNo, storeData);
        }

        if (sentPacketInspection && model.PacketType != PACKET_TYPE.ACK)
        {
            AddSentPacketMap(model.PacketType);
        }

        return model.SeqNo;
    }

    //指定時間内に返事が来なかったパケットを再送する受信処理
    private System.Collections.IEnumerator ResendPacket()
    {
        // Yields first, so each pass runs at most once per frame; every packet older than 5
        // seconds is sent again, its timer restarts and its ResendCount rises.
        while (IsConnected() && !IsHeartbeatDisconnected)
        {
            //無駄に走らせとくと遅延するので、一度一周まわる
            yield return null;

            float currentTime = Time.unscaledTime;
            foreach (int sequence in m_ResendPacket.Keys)
            {
                ResendPacketStruct tempData = m_ResendPacket[sequence];
                if (RESEND_INTERVAL <= (currentTime - tempData.SendTime))
                {
                    NativeSend(tempData.Stream);
                    tempData.SendTime = currentTime;
                    tempData.ResendCount++;
                }
            }
        }
    }
    /// <summary>
    /// Only the "ack" field selects the entry; an unknown sequence number is ignored by
    /// Dictionary.Remove.
    /// </summary>
    private void RemoveResendQueue(PACKET_TYPE packetType, int id, PACKET_INFO packetJsonObj)
    {
        if (packetType == PACKET_TYPE.ACK)
        {
			int fromId = packetJsonObj.GetInt ("d", 0);
			int ackSeq = packetJsonObj.GetInt ("ack", 0);
            //プレイヤーのデータをキューから削除
            m_ResendPacket.Remove(ackSeq);
        }
    }

    /// <summary>
    /// Keys are gathered first and removed afterwards, because a dictionary cannot be changed while
    /// it is being enumerated.
    /// </summary>
    protected void RemoveResendQueueFromMemberID(long mid)
    {
        List<int> removeseqList = new List<int>();
        foreach (int key in m_ResendPacket.Keys) {
            foreach (long toID in m_ResendPacket[key].toIDList) {
                if (mid == toID) {
                    removeseqList.Add (key);
                    break;
                }
            }
        }

        foreach (int key in removeseqList) {
            m_ResendPacket.Remove(key);
        }
    }

    // 再送されたパケットか (受け取った順番の番号を覚えておく)
    protected bool CheckPacketSequence(List<int> _list, int _seqNo, int size)
    {
        // Keeps a sliding window of recent sequence numbers. With size 3 and list [4,5,6], 7
        // evicts 4 and returns true; 5 returns false as a repeat.
        foreach(int it in _list) {
            if(it == _seqNo) {
                return false;
            }
        }
        if(_list.Count >= size) {
            _list.RemoveAt(0);
        }
        _list.Add(_seqNo);
        return true;
    }

    protected void DebugPutSendSize()
    {
        foreach (var text in m_sendList)
        {
        }
    }

    /// <summary>
    /// m_Sock is created by NativeConnect, so sending before it has run fails.
    /// </summary>
    protected void NativeSend(string stream)
    {
        DebugOnNativeSend(stream);
        m_Sock.Send(stream);
    }

    protected virtual void DebugOnBeforeNativeSend(PACKET_TYPE packetType, string stream){}
    protected virtual void DebugOnNativeSend(string stream){}
    protected virtual void DebugOnSendHeartBeatPacket(float sendDeltaTime, float sendSystemTime){}
    protected virtual void DebugOnReceivePacket(string message){}
    protected virtual void DebugOnReceiveDequeuedPacket(PACKET_TYPE packetType, string stream){}

    protected void DisplayLog(string msg)
    {
    }

    /// <summary>
    /// True once the ACK removed the sequence number, and also after Close or ResetData cleared the
    /// resend queue.
    /// </summary>
    public bool IsCompleteSend(int sequence)
    {
        return m_ResendPacket.ContainsKey(sequence) == false;
    }

    /// <summary>
    /// ACKs are never acknowledged back, which keeps the two sides from acknowledging each other
    /// without end.
    /// </summary>
    private void CheckAndSendAck(PACKET_TYPE packetType, int id, PACKET_INFO packetJsonObj)
    {
        if (packetType == PACKET_TYPE.ACK) {
            return;
        }

        int promise = packetJsonObj.GetInt ("p", 0);
        if (promise == 1)
        {
            SendAck(packetJsonObj);
        }
    }

    private void SendAck(PACKET_INFO packetJsonObj)
    {
        PACKET_TYPE packetType;
        if (sentPacketInspection)
        {
            packetType = (PACKET_TYPE)packetJsonObj.GetInt("c", 0);
            AddResentPacketMap(packetType);
        }

        WebSocketBase model = new WebSocketBase();

        // A promised packet without an "f" sender field gets no ACK, so the sender keeps resending
        // it.
        if (packetJsonObj.HasField ("f") == false)
        {
            return;
        }

        // long.Parse throws if "f" is not a whole number; the parsed sender also becomes m_toId
        // for the heartbeat check.
        m_toId = long.Parse( packetJsonObj.GetString("f", string.Empty) );

        model.PacketType = PACKET_TYPE.ACK;
        model.AckNo = packetJsonObj.GetInt("s", 0);
        model.ToID.Clear ();
        model.ToID.Add (m_toId);
        model.FromID = m_fromId;
        Send<WebSocketBase>(model, false);
    }

    private void AddSentPacketMap(PACKET_TYPE packetType)
    {
        if (sentPacketNumMap.ContainsKey((int) packetType))
        {
            ++sentPacketNumMap[(int) packetType];
            return;
        }

        sentPacketNumMap[(int) packetType] = 1;
    }

    private void AddResentPacketMap(PACKET_TYPE packetType)
    {
        if (sentAckNumMap.ContainsKey((int) packetType))
        {
            ++sentAckNumMap[(int) packetType];
            return;
        }

        sentAckNumMap[(int) packetType] = 1;
    }

    private bool sentPacketInspection
    {
        get { return false; }
    }

    /// <summary>
    /// Builds "TYPE:count" pairs joined by commas, sent counts first, then '|' and ACK counts; it
    /// returns an empty string while sentPacketInspection returns false.
    /// </summary>
    public string GeneratePacketInspection()
    {
        if (sentPacketInspection == false )
        {
            return string.Empty;
        }

        var literalPackets = new List<string>();
        foreach (var packetType in sentPacketNumMap.Keys)
        {
            literalPackets.Add(((PACKET_TYPE) packetType) + ":" + sentPacketNumMap[packetType]);
        }

        var ackPackets = new List<string>();
        foreach (var packetType in sentAckNumMap.Keys)
        {
            ackPackets.Add(((PACKET_TYPE) packetType) + ":" + sentAckNumMap[packetType]);
        }

        return string.Join(",", literalPackets.ToArray()) + "|" + string.Join(",", ackPackets.ToArray());
    }
}
