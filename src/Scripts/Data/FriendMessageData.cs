/*
 * Parses one message from another user, together with the sender's name, level and leader card
 * details. json2Data accepts fromUserId as either a number or a string, and it parses fromTime
 * only when that key is present. The sub-attribute falls back to -1 when its key is absent.
 * validateData accepts any content.
 */
using System;

/**
 *   フレンドメッセージ
 **/
public class FriendMessageData : AbstractData
{
    public static string SUBATTRIBUTE = "lcba";

    /** 送信ユーザID */
    public int fromUserId;
    /** 送信ユーザ名 */
    public string fromName;
    /** 送信ユーザレベル */
    public int fromLevel;
    /** メッセージ */
    public string fromMessage;
    /** 送信日時（日時表示はしないが一応持っておく） */
    public DateTime fromTime;
    /** 送信ユーザデッキリーダーカード画像 */
    public string leaderCardImg;
    /** 属性 */
    public int leaderCardAttr;
    /** サブ属性（nullの場合は-1が設定される） */
    public int leaderCardSubAttr;
    /** レアリティ */
    public int leaderCardRarity;

    public override void json2Data(JSONObject jsonObject)
    {
        // A fromUserId that is not a number, such as "123", goes through Convert.ToInt32, which
        // throws on non-numeric text.
        if (jsonObject.GetField("fromUserId").type == JSONObject.Type.NUMBER)
        {
            fromUserId = getJsonIntField(jsonObject, "fromUserId", 0);
        }
        else
        {
            fromUserId = Convert.ToInt32(getJsonStrField(jsonObject, "fromUserId"));
        }

        fromName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromName"));
        fromLevel = getJsonIntField(jsonObject, "fromLevel", 0);
        fromMessage = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "fromMessage"));

        if (jsonObject.HasField("fromTime"))
        {
            string val = getJsonStrField(jsonObject, "fromTime");
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read. When the key is absent, fromTime keeps its previous value, which is
            // DateTime.MinValue on a fresh instance.
            fromTime = DateTime.Parse(val);
        }

        leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
        leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr", 0);

        if (jsonObject.HasField(SUBATTRIBUTE))
        {
            leaderCardSubAttr = getJsonIntField(jsonObject, SUBATTRIBUTE, 0);
        }
        else
        {
            leaderCardSubAttr = -1;
        }

        leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity", 0);
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
