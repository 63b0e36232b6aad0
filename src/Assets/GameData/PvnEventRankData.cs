/*
 * Holds one row of a PvN event ranking read from a JSON object. json2Data copies each keyed value
 * into a public field, using the same static key strings that ToString prints as labels. Rows sort
 * by rankOrder in ascending order through CompareTo, so the lowest order comes first. validateData
 * accepts every row.
 */
using System;

public class PvnEventRankData : AbstractData, IComparable<PvnEventRankData>
{
	public static string RANK_ORDER		= "rankOrder";
	public static string USER_ID		= "userId";
	public static string NAME			= "name";
	public static string EVENT_ID		= "pvnEventId";
	public static string EVENT_POINT	= "pvnEventPoint";
	public static string LEVEL			= "lv";
	public static string RANK			= "pvnRank";
	public static string RANK_NAME		= "pvnRankName";
	public static string CARD_IMG		= "leaderCardImg";
	public static string ATTR			= "leaderCardAttr";
	public static string SUBATTR		= "lcba";
	public static string RARITY			= "leaderCardRarity";
    
    public int rankOrder = 0;
	public int userId = 0;
	public string name = string.Empty;
	public int pvnEventId = 0;
	public int pvnEventPoint = 0;
	public int lv = 0;
	public int pvnRank = 0;
	public string pvnRankName = string.Empty;
	public string leaderCardImg = string.Empty;
	public int leaderCardAttr = 0;
	/// <summary>
	/// Defaults to -1, and json2Data keeps -1 when the sub-attribute key is missing, so an absent
	/// value stays apart from attribute 0.
	/// </summary>
	public int leaderCardSubAttr = -1;
	public int leaderCardRarity = 1;

	public override void json2Data(JSONObject jsonObject)
	{
		rankOrder = getJsonIntField(jsonObject, RANK_ORDER);
		userId = getJsonIntField(jsonObject, USER_ID);
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, NAME));

		pvnEventId = getJsonIntField(jsonObject, EVENT_ID);
		pvnEventPoint = getJsonIntField(jsonObject, EVENT_POINT);
		lv = getJsonIntField(jsonObject, LEVEL);
		pvnRank = getJsonIntField(jsonObject, RANK);
		pvnRankName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RANK_NAME));
		leaderCardImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, CARD_IMG));
		leaderCardAttr = getJsonIntField(jsonObject, ATTR);
		// Read with GetInt and an explicit fallback of -1 instead of getJsonIntField, so a missing
		// key yields -1.
		leaderCardSubAttr = jsonObject.GetInt(SUBATTR, -1);
		leaderCardRarity = getJsonIntField(jsonObject, RARITY);
	}

	public override bool validateData()
	{
		return true;
	}

	public override string ToString()
	{
		return ""
		+ " " + RANK_ORDER + ":" + rankOrder
		+ " " + USER_ID + ":" + userId
		+ " " + NAME  + ":" + name
		+ " " + EVENT_ID + ":" + pvnEventId
		+ " " + EVENT_POINT + ":" + pvnEventPoint
		+ " " + LEVEL + ":" + lv
		+ " " + RANK + ":" + pvnRank
		+ " " + RANK_NAME + ":" + pvnRankName
		+ " " + CARD_IMG + ":" + leaderCardImg
		+ " " + ATTR + ":" + leaderCardAttr
		+ " " + SUBATTR + ":" + leaderCardSubAttr
		+ " " +  RARITY + ":" + leaderCardRarity;
	}

	public int CompareTo(PvnEventRankData other)
	{
		// Orders by rankOrder alone, so rows 3 and 1 sort as 1, 3. Rows with equal orders compare
		// as 0. A null other throws when its field is read.
		return rankOrder.CompareTo(other.rankOrder);
	}
}
