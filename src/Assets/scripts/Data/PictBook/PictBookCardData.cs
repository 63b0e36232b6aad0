using UnityEngine;

/// <summary>
/// 図鑑のカード1枚分
/// </summary>
public class PictBookCardData : CardData
{
	public int collectID;				// 図鑑番号
	public bool collectStatus;			// 入手済みか
	public bool isSecret;				// 入手するまで伏せるか
	public int page;
	public int beforePageIndex;
	public int afterPageIndex;
	public int maxLevel;

	public void json2PictBookCardData(JSONObject jsonObject)
	{
		json2CardDataWithId(jsonObject);
		collectID = getJsonIntField(jsonObject, "collectId", 0);
		collectStatus = getJsonBoolField(jsonObject, "collectStatus", false);
		isSecret = getJsonBoolField(jsonObject, "isSecret", false);
		page = getJsonIntField(jsonObject, "page", 0);
		beforePageIndex = getJsonIntField(jsonObject, "bfrPage", 0);
		afterPageIndex = getJsonIntField(jsonObject, "aftPage", 0);
		maxLevel = getJsonIntField(jsonObject, "maxLevel", 0);
	}
}
