/*
 * Parses one class rank-up row: the icons and point thresholds before and after the rank-up, an
 * opening message, and a list of ClassReward entries. Icon names become "event/class/" png paths
 * in completeImagePath, which runs last. ActScoreQuestData keeps a row only when its
 * nextClassPoint exceeds the points held before the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActScroreQuestClassData : AbstractData
{
	public const string NEXT_CLASS_ICON = "nxtClassIcn";

	public const string BEFORE_CLASS_ICON = "bfrClassIcn";

	public const string NEXT_CLASS_POINT = "nxtClassPt";

	public const string BEFORE_CLASS_POINT = "bfrClassPt";

	public const string MESSAGE = "openMsg";

	public const string CLASS_REWARD = "clssUpRwrd";

	public const string TYPE = "tp";

	public const string COUNT = "val";

	public const string CARD = "card";

	public int nextClassPoint;

	public int beforeClassPoint;

	public string nextRankIcon = string.Empty;

	public string beforeRankIcon = string.Empty;

	public string message = string.Empty;

	public List<ActScroreQuestClassData.ClassReward> classRewardList = new List<ActScroreQuestClassData.ClassReward>();

	public override void json2Data(JSONObject jsonObj)
	{
		this.nextRankIcon = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "nxtClassIcn"));
		this.beforeRankIcon = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "bfrClassIcn"));
		this.nextClassPoint = AbstractData.getJsonIntField(jsonObj, "nxtClassPt", 0);
		this.beforeClassPoint = AbstractData.getJsonIntField(jsonObj, "bfrClassPt", 0);
		this.message = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "openMsg"));
		if (!string.IsNullOrEmpty(this.message))
		{
			this.message = Utils.ReplaceReturnCodeToLocal(this.message);
		}
		if (jsonObj.HasField("clssUpRwrd"))
		{
			JSONObject field = jsonObj.GetField("clssUpRwrd");
			// Every entry is appended whatever its type, and an entry whose card is not parsed
			// keeps a null cardData.
			for (int i = 0; i < field.list.Count; i++)
			{
				ActScroreQuestClassData.ClassReward classReward = new ActScroreQuestClassData.ClassReward();
				JSONObject jsonObj2 = (JSONObject)field.list[i];
				classReward.type = AbstractData.getJsonIntField(jsonObj2, "tp", 0);
				classReward.itemCount = AbstractData.getJsonIntField(jsonObj2, "val", 0);
				// A card is parsed only for type 4 with a "card" key present.
				if (classReward.type == 4 && jsonObj2.HasField("card"))
				{
					classReward.cardData = new CardData();
					classReward.cardData.json2CardData(jsonObj2.GetField("card"), false);
				}
				this.classRewardList.Add(classReward);
			}
		}
		this.completeImagePath();
	}

	public override bool validateData()
	{
		return true;
	}

	private void completeImagePath()
	{
		// There is no empty check, so a missing icon becomes "event/class/.png".
		this.nextRankIcon = "event/class/" + this.nextRankIcon + ".png";
		this.beforeRankIcon = "event/class/" + this.beforeRankIcon + ".png";
	}

	/// <summary>
	/// A plain holder. cardData is null unless the entry had type 4 and a card.
	/// </summary>
	public class ClassReward
	{
		public int type;

		public int itemCount;

		public CardData cardData;
	}
}
