/*
 * Parses one mission, its texts, progress, reward and optional shout data, from a JSON object. The
 * reward type read from the payload decides how the reward value key is interpreted: as a card CSV
 * string with optional full card data for card rewards, or as a count with a unit otherwise.
 * getRewardType exposes the stored type as the enum, and HasImage and HasShoutImage report whether
 * the optional image fields were filled.
 */
using System;

public class MissionData : AbstractData
{
    public enum Status
    {
        None,
        Incomplete,
        Complete,
        GetReward,
    }

	/// <summary>
	/// Key names are readonly instance fields, not consts, so they cannot be used from static code
	/// or in attribute arguments.
	/// </summary>
	private readonly string ID = "id";
	private readonly string MAIN_TEXT = "mainText";
	private readonly string SUB_TEXT = "subText";
	private readonly string DETAIL_TEXT = "detail";
	private readonly string STATUS = "status";
	private readonly string PROGRESS_COUNT = "progressCount";
	private readonly string MAX_COUNT = "maxCount";
	private readonly string REWARD_TYPE = "rewardType";
	private readonly string REWARD_VALUE = "rewardVal";
	private readonly string REWARD_VALUE_UNIT = "rewardValUnit";
    private readonly string REWARD_CARD_DATA = "rewardCardData";
    private readonly string IS_NEW = "isNew";
    private readonly string LIMIT_DATE = "limitDate";
    private readonly string REWARD_IMAGE = "rewardImg";
    private readonly string SHOUT = "rewardShoutData";
    private readonly string SHOUT_NAME = "name";
    private readonly string SHOUT_IMAGE = "tImg";

    public int id;
	public string mainText;
	public string subText;
	public string detailText;
	public int status;
	public long progressCount;
	public long maxCount;
	public int rewardType;
	public int rewardCount;
    public string rewardValUnit;
    public string cardCsv;
    public CardData rewardCardData;
    public int isNew;
    public string limitDate;
    public string rewardImage;
    public string shoutName;
    public string shoutImage;

    public bool HasImage()
    {
        return (!string.IsNullOrEmpty( rewardImage ));
    }

    public bool HasShoutImage()
    {
        return (!string.IsNullOrEmpty(shoutImage));
    }

    public override void json2Data (JSONObject jsonObject) {

		id = getJsonIntField(jsonObject, this.ID, 0);
		mainText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.MAIN_TEXT), false);
        // The line-ending replacement runs only on non-empty text, so null and empty values pass
        // through unchanged.
        if (!string.IsNullOrEmpty(mainText))
            mainText = Utils.ReplaceReturnCodeToLocal(mainText);
        subText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.SUB_TEXT), false);
        if (!string.IsNullOrEmpty(subText))
            subText = Utils.ReplaceReturnCodeToLocal(subText);
        detailText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.DETAIL_TEXT), false);
        if (!string.IsNullOrEmpty(detailText))
            detailText = Utils.ReplaceReturnCodeToLocal(detailText);
        status = getJsonIntField(jsonObject, this.STATUS, 0);
		progressCount = getJsonLongField(jsonObject, this.PROGRESS_COUNT, 0L);
		maxCount = getJsonLongField(jsonObject, this.MAX_COUNT, 0L);

		rewardType = getJsonIntField(jsonObject, this.REWARD_TYPE, 0);
        // For a card reward the reward value key holds a string kept in cardCsv and rewardCount is
        // not touched; for any other type rewardCount and rewardValUnit are read and the card
        // fields are left alone.
        if (rewardType == (int)Consts.PRESENT_TYPE.CARD) {
            this.cardCsv = getJsonStrField(jsonObject, this.REWARD_VALUE);
            if (jsonObject.HasField(this.REWARD_CARD_DATA)) {
                JSONObject cardDataObject = jsonObject.GetField(this.REWARD_CARD_DATA);
                // Card data is built only when the key holds a JSON object; any other JSON type,
                // such as null, leaves rewardCardData unset.
                if (cardDataObject != null && cardDataObject.type == JSONObject.Type.OBJECT) {
                    this.rewardCardData = new CardData();
                    this.rewardCardData.json2CardData(cardDataObject, false);
                }
            }
        } else {
            this.rewardCount = getJsonIntField(jsonObject, this.REWARD_VALUE, 0);
            this.rewardValUnit = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.REWARD_VALUE_UNIT), false);
        }

        this.isNew = getJsonIntField(jsonObject, this.IS_NEW, 0);
        this.limitDate = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.LIMIT_DATE), false);
        this.rewardImage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, REWARD_IMAGE), false);

        // Without the shout key, shoutName and shoutImage keep earlier values, null on a new
        // instance, so HasShoutImage returns false.
        if( jsonObject.HasField(SHOUT) )
        {
            JSONObject shoutData = jsonObject.GetField(SHOUT);
            shoutName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( shoutData, SHOUT_NAME), false );
            shoutImage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(shoutData, SHOUT_IMAGE), false);
        }
    }

    public void printData () {
        if (this.rewardCardData != null) {
            this.rewardCardData.printCardData();
        }
    }
    
	public override bool validateData () {
        return true;
    }

    /// <summary>
    /// A plain cast: a stored number with no matching enum member still converts, without any
    /// check.
    /// </summary>
    public Consts.PRESENT_TYPE getRewardType() {
        return (Consts.PRESENT_TYPE)this.rewardType;
    }
}
