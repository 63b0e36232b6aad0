/*
 * Holds the header data for an event's top screen, filled from one JSON object by json2Data. It
 * reads the area type, the current and next point, the rule link and title, and two image names,
 * then calls completeImagePath to turn the names into relative png paths. When "psnlRwd" is
 * present it builds a nested EventRewardItem from it. The two texture fields are not set here.
 * Release destroys them and nulls the references.
 */
using UnityEngine;

public class ActScoreEventTopWithRewardItemData : AbstractData
{
	public const string EVENT_AREA_TYPE = "evArType";

	public const string TOP_BANNER_IMG = "backBannerImg";

	public const string CLASS_ICON = "classIcn";

	public const string CURRENT_POINT = "crrntPt";

	public const string NEXT_PT = "nextPt";

	public const string RULE_URL = "ruleUrl";

	public const string RULE_TITLE = "ruleTitle";

	public const string REWARDS_ITEM = "psnlRwd";

	public const string RULE_OPEN = "ruleOpen";

	public int eventAreaType;

	public int currentPoint;

	public int nextPoint;

	public int ruleOpen;

	public ActScoreEventTopWithRewardItemData.EventRewardItem rewardItem;

	public Texture2D topBannerTexture;

	public Texture2D classIconTexture;

	public string topBannerImgPath = string.Empty;

	public string classIconImgPath = string.Empty;

	public string ruleUrl = string.Empty;

	public string ruleTitle = string.Empty;

	public override void json2Data(JSONObject jsonObj)
	{
		this.eventAreaType = AbstractData.getJsonIntField(jsonObj, "evArType", 0);
		this.topBannerImgPath = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "backBannerImg"));
		this.classIconImgPath = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "classIcn"));
		this.currentPoint = AbstractData.getJsonIntField(jsonObj, "crrntPt", 0);
		this.nextPoint = AbstractData.getJsonIntField(jsonObj, "nextPt", 0);
		this.ruleUrl = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "ruleUrl"));
		this.ruleTitle = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "ruleTitle"));
		// Must run after the two names are read and only once per parse, because it prefixes
		// blindly; running it twice would double the folder and extension.
		this.completeImagePath();
		if (jsonObj.HasField("psnlRwd"))
		{
			this.rewardItem = new ActScoreEventTopWithRewardItemData.EventRewardItem();
			this.rewardItem.json2Data(jsonObj.GetField("psnlRwd"));
		}
		// Unlike the other fields, ruleOpen is only written when the key exists, so a reused
		// instance keeps its earlier value rather than falling back to 0.
		if (jsonObj.HasField("ruleOpen"))
		{
			this.ruleOpen = AbstractData.getJsonIntField(jsonObj, "ruleOpen", 0);
		}
	}

	public override bool validateData()
	{
		return true;
	}

	private void completeImagePath()
	{
		// There is no empty check: a name "banner01" becomes "event/questListTop/banner01.png",
		// and an empty name becomes "event/questListTop/.png".
		this.topBannerImgPath = "event/questListTop/" + this.topBannerImgPath + ".png";
		this.classIconImgPath = "event/class/" + this.classIconImgPath + ".png";
	}

	public virtual void Release()
	{
		Utils.DestroyTexture(ref this.topBannerTexture);
		this.topBannerTexture = null;
		Utils.DestroyTexture(ref this.classIconTexture);
		this.classIconTexture = null;
	}

	public class EventRewardItem : AbstractData
	{
		private string KEY_NEXT_POINT = "nxtPt";

		private string KEY_REWARD_TYPE = "tp";

		private string KEY_REWARD_TEXT = "txt";

		public int nextPoint;

		public int rewardType;

		public string rewardText;

		/// <summary>
		/// Each field is overwritten only when its key is present, so missing keys leave 0, 0 and
		/// null on a new instance.
		/// </summary>
		public override void json2Data(JSONObject jsonObject)
		{
			if (jsonObject.HasField(this.KEY_NEXT_POINT))
			{
				this.nextPoint = AbstractData.getJsonIntField(jsonObject, this.KEY_NEXT_POINT, 0);
			}
			if (jsonObject.HasField(this.KEY_REWARD_TYPE))
			{
				this.rewardType = AbstractData.getJsonIntField(jsonObject, this.KEY_REWARD_TYPE, 0);
			}
			if (jsonObject.HasField(this.KEY_REWARD_TEXT))
			{
				this.rewardText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(AbstractData.getJsonStrField(jsonObject, this.KEY_REWARD_TEXT), false);
			}
		}

		public override bool validateData()
		{
			return true;
		}
	}
}
