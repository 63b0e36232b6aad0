/*
 * Holds one friend entry read from a JSON object. json2Data looks up each field under the key
 * strings declared as static fields. Names and appeal comments go through convertJSONUnicode2UTF8,
 * while the leader card image name is stored as read. validateData accepts the entry only when
 * userId is positive, and isBAN reads the status code, so both depend on json2Data having run
 * first.
 */
using System;

// フレンド1件分
public class FriendData : AbstractData
{
    /// <summary>
    /// Key strings that json2Data looks up. SUBATTR and FLASH_ICON_TYPE use short key names that do
    /// not match the field names they fill.
    /// </summary>
    public static string ID = "userId";
    public static string LEVEL = "level";
    public static string NAME = "name";
    public static string COMMENT = "appealComment";
    public static string GREETING = "greetingFlag";
    public static string LEADER_CARD_IMG = "leaderCardImg";
    public static string ATTR = "leaderCardAttr";
    public static string SUBATTR = "lcba";
    public static string RARITY = "leaderCardRarity";
    public static string FLASH_ICON_TYPE = "fIcn";
    public static string IS_FOLLOWING = "isFollowing";
    public static string IS_FOLLOWER = "isFollower";
    public static string NO_READ_NUM = "noReadNum";
    public static string STATUS = "status";

    /** フレンドユーザID */
    public int userId;
    /** プレイヤーレベル */
    public int level;
    /** プレイヤー名 */
    public string name;
    /** アピールコメント */
    public string appealComment;
    /** 挨拶有無 */
    public bool greetingFlag;
    /** リーダーカード画像 */
    public string leaderCardImg;
    /** 属性 */
    public int leaderCardAttr;
    /** サブ属性（nullの場合は-1が設定される） */
    public int leaderCardSubAttr;
    /** レアリティ */
    public int leaderCardRarity;
    /** フラッシュアイコンタイプ */
    public int leaderCardFlashIconType;
    /** フォロー中フラグ */
    public bool isFollowing;
    /** フォロワーフラグ */
    public bool isFollower;
    /** 未読メッセージ数 */
    public int noReadNum;
    /** BAN状態(0:なし、3:BAN) */
    public int banStatus;
    /** フォロー中チーム名 */
    public string teamName;

    public override void json2Data(JSONObject jsonObject)
    {
        userId = getJsonIntField(jsonObject, ID, 0);
        level = getJsonIntField(jsonObject, LEVEL, 0);
        name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, NAME));
        appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, COMMENT));
        // JSONObjectでは値を取り出すときはBool型で取り出したい(暗黙的にStringにキャストされてしまう事がある、管理者画面出力も)
        greetingFlag = getJsonBoolField(jsonObject, GREETING, false);
        leaderCardImg = getJsonStrField(jsonObject, LEADER_CARD_IMG);
        leaderCardAttr = getJsonIntField(jsonObject, ATTR, 0);
        // The sub-attribute key is optional. When it is absent, -1 marks "none", so a real value
        // of 0 can still be told apart from a missing one.
        if (jsonObject.HasField(SUBATTR))
        {
            leaderCardSubAttr = getJsonIntField(jsonObject, SUBATTR, 0);
        }
        else
        {
            leaderCardSubAttr = -1;
        }
        leaderCardRarity = getJsonIntField(jsonObject, RARITY, 0);
        leaderCardFlashIconType = getJsonIntField(jsonObject, FLASH_ICON_TYPE, 0);
        // JSONObjectでは値を取り出すときはBool型で取り出したい(暗黙的にStringにキャストされてしまう事がある、管理者画面出力も)
        isFollowing = getJsonBoolField(jsonObject, IS_FOLLOWING, false);
        isFollower = getJsonBoolField(jsonObject, IS_FOLLOWER, false);

        // noReadNum may arrive as a JSON string or a number. A string goes through
        // Convert.ToInt32, which throws on non-numeric text. A missing key or any other type
        // leaves the field at its previous value, which is 0 on a fresh instance.
        if (jsonObject.HasField(NO_READ_NUM))
        {
            if (jsonObject.GetField(NO_READ_NUM).type == JSONObject.Type.STRING)
            {
                noReadNum = System.Convert.ToInt32(getJsonStrField(jsonObject, NO_READ_NUM));
            }
            else if (jsonObject.GetField(NO_READ_NUM).type == JSONObject.Type.NUMBER)
            {
                noReadNum = getJsonIntField(jsonObject, NO_READ_NUM, 0);
            }
        }
        banStatus = getJsonIntField(jsonObject, STATUS, 0);
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        // Only a positive id counts as valid. A userId of 0, the default passed when reading it,
        // fails.
        if (userId > 0) return true;
        return false;
    }

    public bool isBAN()
    {
        // 3 is the only status treated as banned. Every other value, including unknown codes,
        // reads as not banned.
        return banStatus == 3;
    }
}
