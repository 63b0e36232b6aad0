/*
 * Holds the follow-friend settings: a top image, a detail URL, a reward count, texts for the
 * Twitter and LINE apps, a copy text, a dialog title, a warning text and a block flag. json2Data
 * fills every field from fixed keys and passes each string through
 * convertJSONUnicode2UTF8WithoutEncoding. It then turns "@@" markers into newlines in three of the
 * texts. validateData accepts any content.
 */
using System;

/**
 *   フレンドフォロー中のデータ
 **/
public class FriendFollowData : AbstractData
{
    private readonly string KEY_TOP_IMAGE = "topImgUrl";
    private readonly string KEY_DETAIL_INFO_URL = "detailInfoUrl";
    private readonly string KEY_REWARD_COUNT = "followFriendRwrdCnt";
    private readonly string KEY_TWITTER_APP_TEXT = "twitterAppTxt";
    private readonly string KEY_LINE_APP_TEXT = "lineAppTxt";
    private readonly string KEY_COPY_TEXT = "copyTxt";
    private readonly string KEY_DIALOG_TITLE = "dlgTitle";
    private readonly string KEY_WARNING_TEXT = "warningTxt";
    private readonly string KEY_FOLLOW_BLOCK_STATUS = "fwblkStatus";

    /// <summary>
    /// The strings start empty so they are non-null before json2Data runs.
    /// </summary>
    public string topImage = string.Empty;
    public string detailInfoUrl = string.Empty;
    public int rewardCount;
    public string twitterAppText = string.Empty;
    public string lineAppText = string.Empty;
    public string copyText = string.Empty;
    public string dialogTitle = string.Empty;
    public string warningText = string.Empty;
    public bool isFollowBlock;

    public override void json2Data(JSONObject jsonObject)
    {
        topImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_TOP_IMAGE));
        detailInfoUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_DETAIL_INFO_URL));
        rewardCount = getJsonIntField(jsonObject, KEY_REWARD_COUNT, 0);
        twitterAppText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_TWITTER_APP_TEXT));
        lineAppText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_LINE_APP_TEXT));
        copyText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_COPY_TEXT));
        dialogTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_DIALOG_TITLE));
        warningText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_WARNING_TEXT));
        // Only status 1 sets the block flag. A status of 0, a missing key or any other number
        // leaves it false.
        isFollowBlock = (getJsonIntField(jsonObject, KEY_FOLLOW_BLOCK_STATUS, 0) == 1);

        // 改行
        lineAppText = lineAppText.Replace("@@", "\n");
        // Only the LINE, Twitter and copy texts get this replacement; dialogTitle and warningText
        // keep a literal "@@". For example, "Follow@@me" becomes "Follow" and "me" on two lines.
        twitterAppText = twitterAppText.Replace("@@", "\n");
        copyText = copyText.Replace("@@", "\n");
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
