/*
 * Parses one friend's follow state. json2Data reads friendId as a string and converts it with
 * Convert.ToInt32, which throws on non-numeric text, then reads three boolean flags. validateData
 * accepts only a positive friendId.
 */
using System;

/**
 *   フレンドフォローステータス
 **/
public class FriendFollowStatusData : AbstractData
{
    /** フレンドユーザID */
    public int friendId;
    /** フォロー中フラグ */
    public bool isFollowing;
    /** フォロワーフラグ */
    public bool isFollower;
    /** 挨拶中フラグ */
    public bool isGreeting;
    public override void json2Data(JSONObject jsonObject)
    {
        friendId = Convert.ToInt32(getJsonStrField(jsonObject, "friendId"));
        // JSONObjectからBoolで取り出したい(暗黙的にStringにキャストされてしまう事がある、管理者画面出力も)
        isFollowing = getJsonBoolField(jsonObject, "isFollowing", false);
        isFollower = getJsonBoolField(jsonObject, "isFollower", false);
        isGreeting = getJsonBoolField(jsonObject, "isGreeting", false);
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        if (friendId > 0) return true;
        return false;
    }
}
