/// <summary>
/// トークスクリプト (イベントダンジョンの "TalkScript"、"prologtalkscript")
/// </summary>
public class TalkScriptData : AbstractData
{
	public int id;
	public string talkText = string.Empty;		// 会話
	public string imgList = string.Empty;		// 話者画像
	public string soundList = string.Empty;		// ボイスキュー
	public string seList = string.Empty;		// SEキュー
	public int uiType;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText"), false);
		imgList = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg"), false);
		soundList = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSound"), false);
		seList = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSE"), false);
		uiType = getJsonIntField(jsonObject, "uiType", 0);
	}

	public override bool validateData()
	{
		return true;
	}
}
