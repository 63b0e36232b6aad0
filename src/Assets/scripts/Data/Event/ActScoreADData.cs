/// <summary>
/// イベントのリザルトで出す広告 (ActScoreQuestData の "rsltClb")
/// </summary>
public class ActScoreADData : AbstractData
{
	public int ID;
	public string popupImg = string.Empty;
	public string buttonImg = string.Empty;
	public string closeImg = string.Empty;
	public string storeUrl = string.Empty;
	public bool isSendGA;

	public override void json2Data(JSONObject jsonObj)
	{
		this.ID = base.getJsonIntField(jsonObj, "id", 0);
		this.popupImg = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObj, "popupImg"));
		this.buttonImg = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObj, "btnImg"));
		this.closeImg = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObj, "closeImg"));
		this.storeUrl = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObj, "storeUrl"));
		this.isSendGA = base.getJsonBoolField(jsonObj, "sendGA", false);
	}

	public override bool validateData()
	{
		return this.ID > 0;
	}
}
