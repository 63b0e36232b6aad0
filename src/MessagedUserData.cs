/*
 * Holds a user shown in a message list, with their leader card and unread message count, parsed
 * from JSON.
 */
using UnityEngine;

public class MessagedUserData : AbstractData
{
    public int userId;
    public int level;
    public string name;
    public string appealComment;
    public string leaderCardImg;
    public int leaderCardAttr;
    public int noReadNum;

    public MessagedUserData()
    {
    }

    public override void json2Data(JSONObject jsonObject)
    {
        userId = getJsonIntField(jsonObject, "userId", 0);
        level = getJsonIntField(jsonObject, "level", 0);
        name = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
        appealComment = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "appealComment"));
        // Unlike name and appealComment, the image name is stored as read, without the Unicode
        // conversion.
        leaderCardImg = getJsonStrField(jsonObject, "leaderCardImg");
        leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr", 0);
        noReadNum = getJsonIntField(jsonObject, "noReadNum", 0);
    }

    public override bool validateData()
    {
        // Only a positive userId is valid; 0, the default passed when the key is missing, fails.
        if (userId > 0)
        {
            return true;
        }

        return false;
    }
    public void printData()
    {
    }

}
