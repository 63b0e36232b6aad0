/// <summary>
/// 団体戦イベント終了時の会話 (dataRequest / guildInfo の "pvnEvntOlyClsTks")
/// </summary>
public class PvnEventEndingTalk : AbstractData
{
	public string script_1 = null;
	public string images_1 = null;
	public string sounds_1 = null;
	public string ses_1 = null;
	public int uiType_1 = 0;

	public override void json2Data(JSONObject jsonObj)
	{
		script_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText1"));
		images_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg1"));
		sounds_1	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound1"));
		ses_1		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE1"));
		uiType_1	= getJsonIntField(jsonObj, "uiType1");
	}

	public override bool validateData()
	{
		return true;
	}
}
