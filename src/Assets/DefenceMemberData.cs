/*
 * Holds one member of a defence room, read from a single JSON object by Json2Data. Numbers come
 * straight from the int helper, and every text field passes through the Unicode conversion before
 * it is stored. validateData returns true for any state.
 */
using UnityEngine;

public class DefenceMemberData : AbstractData {
    public int userID;
    public int level;
    public int point;
    public string name;
    public string comment;
    public string cardIconImage;
    public int cardIconAttr;

    public void Json2Data(JSONObject jsonObject)
    {
        this.userID = getJsonIntField(jsonObject, "userId");
        this.level = getJsonIntField(jsonObject, "level");
        // The point is read from "dayEventPoint", so it holds the day's points rather than a
        // running total.
        this.point = getJsonIntField(jsonObject, "dayEventPoint");
        this.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
        this.comment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "appealComment"));
        // The leader card is kept as an image name plus an int attribute, not as a card object.
        this.cardIconImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "leaderCardImg"));
        this.cardIconAttr = getJsonIntField(jsonObject, "leaderCardAttr");
    }

    public void PrintData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
