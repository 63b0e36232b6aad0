/// <summary>
/// 入場不可状態のクエストのタップメッセージの情報.
/// </summary>
public class NotEntryQuestData : AbstractData
{
    #region Variables

    /// <summary>
    /// メッセージ.
    /// </summary>
    public string talkText;

    /// <summary>
    /// 画像パス.
    /// </summary>
    public string talkImages;

    /// <summary>
    /// 音声パス.
    /// </summary>
    public string talkSounds;

    /// <summary>
    /// SEパス.
    /// </summary>
    public string talkSEs;

    /// <summary>
    /// 表示タイプ.
    /// </summary>
    public int talkUiType;

    /// <summary>
    /// ダイアログに表示するテキスト.
    /// </summary>
    public string limitDialogText;

    #endregion

    #region Super methods

    /// <summary>
    /// Fills each field from its short JSON key. The four talk strings and the dialog text go
    /// through convertJSONUnicode2UTF8WithoutEncoding, and uiType defaults to 0 when the key is
    /// absent.
    /// </summary>
    public override void json2Data(JSONObject jsonObj) {
        talkText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText"), false);
        talkImages = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg"), false);
        talkSounds = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound"), false);
        talkSEs = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE"), false);
        talkUiType = getJsonIntField(jsonObj, "uiType", 0);
        // Unlike the four talk fields, the dialog text is converted with the flag set to true.
        limitDialogText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "dlgTxt"), true);
    }

    /// <summary>
    /// Every parsed record is accepted, whatever its field values.
    /// </summary>
    public override bool validateData()
    {
        return true;
    }

    #endregion
}
