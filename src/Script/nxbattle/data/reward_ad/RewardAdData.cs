/*
 * Parses an ad entry's id, clear count, banner image and store link from JSON, plus an optional
 * set of three dialog images.
 */
using UnityEngine;

public class RewardAdData : AbstractData
{
	public int ID;

	public string bannerImgStr = string.Empty;

	public string marketStr = string.Empty;

	public int clearNum;

	public bool isSendGA;

	public AdDialogData subData;

	public RewardAdData()
	{
	}

	public virtual void parseJson(JSONObject jsonObject)
	{
		this.ID = base.getJsonIntField(jsonObject, "collaboId", 0);
		this.clearNum = base.getJsonIntField(jsonObject, "clearCount", 0);
		this.bannerImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "bannerImg"));
		this.marketStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "storeUrl"));
		// subData is created only when all three dialog image keys exist. Otherwise it keeps its
		// earlier value, which is null on a fresh object.
		if (jsonObject.HasField("popupImg") && jsonObject.HasField("buttonImg") && jsonObject.HasField("closeImg"))
		{
			this.subData = new AdDialogData();
			this.subData.dialogImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "popupImg"));
			this.subData.buttonImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "buttonImg"));
			this.subData.closeImgStr = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "closeImg"));
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public virtual void printReward()
	{
	}

	/// <summary>
	/// Holds the three dialog image names; each stays an empty string until parseJson fills it.
	/// </summary>
	public class AdDialogData
	{
		public string dialogImgStr = string.Empty;

		public string buttonImgStr = string.Empty;

		public string closeImgStr = string.Empty;

		public AdDialogData()
		{
		}
	}
}
