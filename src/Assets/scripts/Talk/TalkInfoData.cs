/// <summary>
/// 会話の情報 ( 会話スクリプトとそのダウンロード物 )
/// </summary>
public class TalkInfoData : AbstractData
{
    public string talkText;     // 会話
    public string talkImg;      // 話者画像
    public string talkSound;    // ボイスキュー
    public string talkSE;       // SEキュー

    public override void json2Data(JSONObject jsonObj)
    {
        talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText"), false);
        talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg"), false);
        talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound"), false);
        talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE"), false);
    }

    public override bool validateData()
    {
        return true;
    }

    public static bool IsNullOrEmpty(TalkInfoData talkData)
    {
        if (talkData == null)
        {
            return true;
        }

        if (string.IsNullOrEmpty(talkData.talkText))
        {
            return true;
        }

        return false;
    }
}
