/// <summary>
/// 成長完了時の結果データ
/// </summary>
public class GrowUpAvatarResultData : AbstractData
{
    // json parse 用のキー
    public static readonly string KEY_GROWTH_DATA = "growth";
    public static readonly string KEY_DIALOG_TITLE = "cfmDlgTitle";
    public static readonly string KEY_DIALOG_TEXT = "dlgMsg";
    public static readonly string KEY_COMPLETE_FLAG = "isComp";

    //成長データ
    public AvatarData.GrowthData growthData = new AvatarData.GrowthData();

    //ダイアログ
    public string dialogTitle;
    public string dialogText;

    //完成フラグ
    public int isComplete;

    /// <summary>
    /// json を data に変換する.
    /// </summary>
    /// <param name="jsonObj">Json object.</param>
    public override void json2Data(JSONObject jsonObj)
    {
        //成長データ
        growthData.json2Data(jsonObj.GetField(KEY_GROWTH_DATA));

        dialogTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_DIALOG_TITLE), false);
        dialogText = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_DIALOG_TEXT), false));

        isComplete = jsonObj.GetInt(KEY_COMPLETE_FLAG, 0);
    }


    /// <summary>
    /// データのバリデーション.
    /// </summary>
    /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
        return true;
    }
}
