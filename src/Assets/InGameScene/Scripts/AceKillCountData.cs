using System.Collections.Generic;

/// <summary>
/// エース討伐数 (listEventDungeon の "aceKillInfo")
/// </summary>
public class AceKillCountData : AbstractData
{
	/// <summary>
	/// クエストごとの討伐情報
	/// </summary>
	public class QuestInfo : AbstractData
	{
		public int id;							// クエストID
		public string rEnemyImg = string.Empty;	// 敵の画像
		public string medalImg = string.Empty;
		public int crushNum;					// 討伐数
		public string nickName = string.Empty;	// 討伐者の称号
		public string name = string.Empty;		// 討伐者の名前

		public override void json2Data(JSONObject jsonObject)
		{
			id = getJsonIntField(jsonObject, "id", 0);
			rEnemyImg = getJsonStrField(jsonObject, "rEnemyImg");
			medalImg = getJsonStrField(jsonObject, "medalImg");
			crushNum = getJsonIntField(jsonObject, "crushNum", 0);
			nickName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "nickName"));
			name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		}

		public override bool validateData()
		{
			return id > 0;
		}
	}

	public string bannerImagePath = string.Empty;
	public List<QuestInfo> questInfos = new List<QuestInfo>();

	public override void json2Data(JSONObject jsonObject)
	{
		bannerImagePath = getJsonStrField(jsonObject, "bannerImg");
		questInfos = getJsonListField<QuestInfo>(jsonObject, "questInfo");
	}

	public override bool validateData()
	{
		return true;
	}
}
