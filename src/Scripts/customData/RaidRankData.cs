/*
 * Holds one raid ranking row parsed from a JSON object. IComparable orders rows by rankOrder, so
 * sorting a List<RaidRankData> puts them in ascending rank.
 */
using UnityEngine;


public class RaidRankData : AbstractData, System.IComparable<RaidRankData> {


	// レスポンスDATA
	public int 		rankOrder;
	public int		userId;
	
	public int 		eventId;
	public string 	eventDamage  = string.Empty;

	// ユーザー情報
	public string 	name = string.Empty;
	public int 		lv;
	public string 	leaderCardImg = string.Empty;
	public int 		leaderCardAttr;
	public int 		leaderCardRarity = 1;
	public string 	appealComment = string.Empty;
	public string 	rankingBannerImg = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		// The JSON key "order" maps to rankOrder.
		rankOrder = getJsonIntField(jsonObject, "order");
		userId	 = getJsonIntField(jsonObject, "userId");
		// The name, appeal comment and leader card image pass through
		// convertJSONUnicode2UTF8WithoutEncoding, while "evDm" is stored as a raw string.
		name	 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		appealComment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "appealComment"));
		eventId  = getJsonIntField(jsonObject, "eventId");
		eventDamage 	 = getJsonStrField(jsonObject, "evDm");
		lv	 = getJsonIntField(jsonObject, "lv");
		leaderCardImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "leaderCardImg"));
		leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
		leaderCardRarity = getJsonIntField(jsonObject, "leaderCardRarity");
	}

	public override bool validateData()
	{
		// Every instance passes validation.
		return true;
	}
	
	public override string ToString()
	{
		// This is a debug string listing the parsed fields.
		return " rankOrder:" + rankOrder + " userId:" + userId + " name:" + name + " appealComment:"
			 + appealComment + " eventId:" + eventId + " eventDamage:" + eventDamage + " lv:" + lv + " leaderCardImg:" + leaderCardImg + " leaderCardAttr" + leaderCardAttr;
	}

	/// <summary>
	/// For example, rankOrder 3 compared with 5 gives a negative value, so 3 sorts first. A null
	/// other throws NullReferenceException.
	/// </summary>
	public int CompareTo(RaidRankData other)
	{
		return this.rankOrder.CompareTo(other.rankOrder);
	}
}
