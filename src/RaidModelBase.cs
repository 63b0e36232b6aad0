/*
 * Builds the envelope that every packet model here ends with. A subclass adds its own fields to a
 * JSONObject and then calls this Serialize, which appends room ID, DB ID, FromID, LoginTime, the
 * recipient list, SeqNo, Promise, packet type and detail, the optional hybrid and ack fields and
 * any extra messages. It returns the whole object as JSON text, so it has to run last, after all
 * subclass fields are in place.
 */
using System.Collections.Generic;

public class RaidModelBase : WebSocketBase
{
    //----------------------------------
    // Variables
    //----------------------------------
    Dictionary<string, string> m_message = new Dictionary<string, string>();


    //----------------------------------
    // Propertyies
    //----------------------------------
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
    public Dictionary<string, string> message 
    {
        get { return m_message; }
        set { m_message = value; }
    } 


    //----------------------------------
    // Functions
    //----------------------------------

    // Serialize関数をオーバーライドをしてデータ構造体を反映させる
    public override string Serialize( JSONObject obj )
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //共通項目： あらゆるパケットをここに追加する

        //ルームID
        obj.AddField("g", RoomID);
        obj.AddField(PKT_K_DB_ID, DBID);

        //送信者IDを追加
        obj.AddField("f", FromID.ToString());
        //送信者の送信時刻も付加
        obj.AddField(PKT_K_FROM_LOGIN_TIME, LoginTime.ToString());

        //送信先。カンマ区切りの連結で表す。かつ、ToIDのn要素目はToに格納されているnとする
        string strToID = string.Empty;
        // ToID [3, 7, 9] becomes "3,7,9"; a single entry gives "3" with no comma, and an empty
        // list sends an empty string.
        for (int i = 0; i < ToID.Count; i++)
        {
            strToID += ToID[i].ToString();
            if (i != ToID.Count-1)
            {
                strToID += ",";
            }
        }
        obj.AddField("t", strToID);

        //シーケンス番号
        obj.AddField("s", SeqNo);

        //約束度
        obj.AddField("p", Promise);

        //大分類
        obj.AddField("c", (int)PacketType);

        //小分類
        obj.AddField("d", (int)PacketDetail);

        //WebSocket/TCPハイブリッド?
        if (IsHybrid)
        {
            // The hybrid flag is only present when set; receivers see no h key otherwise.
            obj.AddField("h", 1);
        }

        //パケット受取確認番号
        if (AckNo > 0)
        {
            // An AckNo of 0 or less leaves the ack field out.
            obj.AddField(PKT_K_ACK_ID, AckNo);
        }

        //その他メッセージ
        if (message.Count > 0)
        {
            // Each message entry becomes a string field of a nested object under PKT_K_MESSAGE, so
            // its keys stay apart from header keys such as g or t.
            JSONObject other = new JSONObject(JSONObject.Type.OBJECT);
            foreach (string key in message.Keys)
            {
                other.AddField(key, message[key]);
            }
            obj.AddField(PKT_K_MESSAGE, other);
        }

        return obj.ToString();
    }
}
