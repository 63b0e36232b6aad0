/*
 * Base for the cooperative packet models: it writes the routing header into the JSON object that
 * subclasses have already filled with body fields. Each subclass Serialize adds its own fields
 * first and then calls this one. This method appends the header and turns the whole object into
 * the string that is sent.
 */
using System.Collections.Generic;

public class Coop2PModelBase : WebSocketBase
{
	/// <summary>
	/// These body keys are shared by subclasses; the sync notice and reflection send models use two
	/// of them.
	/// </summary>
	public static readonly string PKT_C2_STATE = "c2st";							// 状態
	public static readonly string PKT_C2_RECEIVE_ID = "c2rid";						// 受信者ID
	public static readonly string PKT_C2_ENEMY_INDEX = "c2ei";						// 敵の番号
	public static readonly string PKT_C2_FINISHED_MEMBER_REFLECTION = "c2fmr";		// メンバーの反射攻撃送信完了

	public int RoomID
	{
		get;
		set;
	}

	public int DBID
	{
		get;
		set;
	}

	public PACKET_TYPE_DETAIL PacketDetail
	{
		get;
		set;
	}

	/// <summary>
	/// Optional string pairs, sent as a nested object only when the dictionary is not empty.
	/// </summary>
	private Dictionary<string, string> m_message = new Dictionary<string, string>();
	public Dictionary<string, string> message
	{
		get { return m_message; }
		set { m_message = value; }
	}

	/// <summary>
	/// Runs before every subclass constructor, including the parameterless ones that Deserialize
	/// uses, so PacketInit sees the object before any subclass sets PacketDetail. Without a valid
	/// manager or socket, no initialisation happens.
	/// </summary>
	public Coop2PModelBase()
	{
		if (EL_Singleton<Coop2PManager>.IsValid())
		{
			Coop2PWebSocket webSocket = EL_Singleton<Coop2PManager>.GetInstance().GetWebSocket();
			if (webSocket != null)
			{
				webSocket.PacketInit(this);
			}
		}
	}

	public override string Serialize(JSONObject obj)
	{
		if (null == obj) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField("g", RoomID);
		obj.AddField(PKT_K_DB_ID, DBID);
		obj.AddField("f", FromID.ToString());
		obj.AddField(PKT_K_FROM_LOGIN_TIME, LoginTime.ToString());

		// Recipients are joined with commas and no trailing comma, so 5, 8, 13 becomes "5,8,13".
		// An empty list gives "".
		string toList = string.Empty;
		for (int i = 0; i < ToID.Count; i++)
		{
            toList += ToID[i];
            if(i!=(ToID.Count-1))
            {
			    toList += ",";
            }
		}
		obj.AddField("t", toList);
		obj.AddField("s", SeqNo);
		obj.AddField("p", Promise);
		obj.AddField("c", (int)PacketType);
		obj.AddField("d", (int)PacketDetail);
		// The hybrid key is present only when the flag is set.
		if (IsHybrid)
			obj.AddField("h", 1);

		// The ack number is sent only when it is positive.
		if (AckNo > 0)
		{
			obj.AddField(PKT_K_ACK_ID, AckNo);
		}

		if (message.Count > 0)
		{
			JSONObject messageObj = new JSONObject(JSONObject.Type.OBJECT);
			foreach (string key in message.Keys)
				messageObj.AddField(key, message[key]);
			obj.AddField(PKT_K_MESSAGE, messageObj);
		}

		return obj.ToString();
	}
}
